using Microsoft.AspNetCore.Components;

namespace CYRAREX.Components.Shared
{
    public class LoadingBar : ComponentBase
    {
        [Parameter]
        public string LoadingText { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "label");
            __builder.AddContent(1, LoadingText);
            __builder.OpenElement(2, "progress");
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
