/*
 * Renders the whole HTML page: a fixed head, then a body holding Home as an interactive server
 * component, then the Blazor script that makes it interactive.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ItemManagerHost
{
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<!DOCTYPE html>");
            builder.OpenElement(1, "html");
            // The inline style gives elements with the fa-pencil-square-o class a ::before glyph,
            // so they show a mark even when no icon font is loaded.
            builder.AddMarkupContent(2, "<head><meta charset=\"utf-8\"><base href=\"/\"><title>CYRAREX ItemManager</title>"
                + "<style>.fa-pencil-square-o::before { content: \"\\270E\"; }</style></head>");
            builder.OpenElement(3, "body");
            builder.OpenComponent<Home>(4);
            // With prerender off, Home gets no static first render and renders only once
            // blazor.web.js has opened the interactive connection.
            builder.AddComponentRenderMode(new InteractiveServerRenderMode(prerender: false));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "<script src=\"_framework/blazor.web.js\"></script>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
