using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace ItemManagerHost
{
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<!DOCTYPE html>");
            __builder.OpenElement(1, "html");
            __builder.AddMarkupContent(2, "<head><meta charset=\"utf-8\"><base href=\"/\"><title>CYRAREX ItemManager</title>"
                + "<style>.fa-pencil-square-o::before { content: \"\\270E\"; }</style></head>");
            __builder.OpenElement(3, "body");
            __builder.OpenComponent<Home>(4);
            __builder.AddComponentRenderMode(new InteractiveServerRenderMode(prerender: false));
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "<script src=\"_framework/blazor.web.js\"></script>");
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
