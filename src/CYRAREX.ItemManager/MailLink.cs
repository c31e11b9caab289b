using Microsoft.AspNetCore.Components;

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

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (Edit)
            {
                __builder.OpenElement(0, "input");
                __builder.AddAttribute(1, "type", "email");
                __builder.AddAttribute(2, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(Value));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(3, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => { Value = __value; return ValueChanged.InvokeAsync(Value); }, Value));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(4, "a");
                __builder.AddAttribute(5, "href", "mailto:" + Value);
                __builder.AddContent(6, Value);
                __builder.CloseElement();
            }
        }
    }
}
