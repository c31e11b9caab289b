/*
 * Renders a label holding LoadingText, followed by a progress element that has no value, which
 * browsers draw as indeterminate.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRAREX.Components.Shared
{
    public class LoadingBar : ComponentBase
    {
        [Parameter]
        public string LoadingText { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddContent(1, LoadingText);
            builder.OpenElement(2, "progress");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
