/*
 * Shows a string as a paragraph, or as a textarea when Edit is true, writing changes back to Value
 * and reporting them through ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRAREX.ItemManager
{
    public class MultipleLinesOfTextLink : ComponentBase
    {
        [Parameter]
        public bool Edit { get; set; }

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Edit)
            {
                builder.OpenElement(0, "p");
                builder.AddContent(1, Value);
                builder.CloseElement();
            }
            else
            {
                // The two branches use distinct sequence numbers, so toggling Edit replaces the
                // element instead of patching a p into a textarea.
                builder.OpenElement(2, "textarea");
                builder.AddAttribute(3, "value", BindConverter.FormatValue(Value));
                builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder(this, value => { Value = value; return ValueChanged.InvokeAsync(Value); }, Value));
                // Tells the renderer that onchange updates value, so its copy follows what the
                // user typed.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
        }
    }
}
