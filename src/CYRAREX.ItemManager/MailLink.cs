/*
 * Renders a string as a mailto link, or as an email input when Edit is true; edits write back to
 * Value and raise ValueChanged, the pair that lets a parent use @bind-Value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRAREX.ItemManager
{
    public class MailLink : ComponentBase
    {
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public bool Edit { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Edit)
            {
                builder.OpenElement(0, "input");
                builder.AddAttribute(1, "type", "email");
                builder.AddAttribute(2, "value", BindConverter.FormatValue(Value));
                // The binder stores the changed text in Value before invoking the callback, so
                // Value already holds the new text when ValueChanged runs.
                builder.AddAttribute(3, "onchange", EventCallback.Factory.CreateBinder(this, value => { Value = value; return ValueChanged.InvokeAsync(Value); }, Value));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(4, "a");
                // A null Value yields a bare mailto: href and an empty link text.
                builder.AddAttribute(5, "href", "mailto:" + Value);
                builder.AddContent(6, Value);
                builder.CloseElement();
            }
        }
    }
}
