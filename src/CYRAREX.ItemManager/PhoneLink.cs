/*
 * Renders a string as a tel link, or as a telephone input when Edit is true, whose changes update
 * Value and raise ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRAREX.ItemManager
{
    public class PhoneLink : ComponentBase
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
                builder.OpenElement(0, "a");
                // Value is concatenated as is, so a null Value gives a bare tel: href.
                builder.AddAttribute(1, "href", "tel:" + Value);
                builder.AddContent(2, Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(3, "input");
                builder.AddAttribute(4, "type", "tel");
                builder.AddAttribute(5, "value", BindConverter.FormatValue(Value));
                // The task returned by ValueChanged.InvokeAsync is passed back, so event handling
                // awaits the parent's callback after Value has been set.
                builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, value => { Value = value; return ValueChanged.InvokeAsync(Value); }, Value));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
        }
    }
}
