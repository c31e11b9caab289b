using Microsoft.AspNetCore.Components;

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

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (!Edit)
            {
                __builder.OpenElement(0, "p");
                __builder.AddContent(1, Value);
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(2, "textarea");
                __builder.AddAttribute(3, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(Value));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(4, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => { Value = __value; return ValueChanged.InvokeAsync(Value); }, Value));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
            }
        }
    }
}
