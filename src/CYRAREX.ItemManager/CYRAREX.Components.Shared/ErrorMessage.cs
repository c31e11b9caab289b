/*
 * Shows Message in a Bootstrap danger alert with role alert. A null or empty Message renders
 * nothing, so a parent can place it without checking first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRAREX.Components.Shared
{
    public class ErrorMessage : ComponentBase
    {
        [Parameter]
        public string Message { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!string.IsNullOrEmpty(Message))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "alert alert-danger");
                builder.AddAttribute(2, "role", "alert");
                builder.AddContent(3, Message);
                builder.CloseElement();
            }
        }
    }
}
