using Microsoft.AspNetCore.Components;

namespace CYRAREX.Components.Shared
{
    public class ErrorMessage : ComponentBase
    {
        [Parameter]
        public string Message { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (!string.IsNullOrEmpty(Message))
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "alert alert-danger");
                __builder.AddAttribute(2, "role", "alert");
                __builder.AddContent(3, Message);
                __builder.CloseElement();
            }
        }
    }
}
