/*
 * Serves the root page. It renders a nav with one link for each list in the configured schema.
 * Each link sets the list query parameter to that list's id, and when the parameter is present an
 * ItemList for that list on the configured site is shown below. The Graph client and Configuration
 * come from dependency injection, and List is bound from the query string.
 */
using CYRAREX.ItemManager;
using CYRAREX.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Graph;

namespace ItemManagerHost
{
    [Route("/")]
    public class Home : ComponentBase
    {
        [Inject]
        public GraphServiceClient GraphClient { get; set; }

        [Inject]
        public Configuration Configuration { get; set; }

        [SupplyParameterFromQuery]
        public string List { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            foreach (SharePointListDefinition definition in Configuration.ThisSchema.Lists)
            {
                builder.OpenElement(1, "a");
                // A relative href made only of a query keeps the current path and replaces the
                // query, so every link stays on this page.
                builder.AddAttribute(2, "href", "?list=" + definition.Id);
                builder.AddContent(3, definition.DisplayName);
                builder.CloseElement();
                builder.AddContent(4, " ");
            }
            builder.CloseElement();
            // When ?list= is missing or empty, only the nav is rendered.
            if (!string.IsNullOrEmpty(List))
            {
                builder.OpenComponent<ItemList>(5);
                builder.AddAttribute(6, "GraphClient", GraphClient);
                builder.AddAttribute(7, "ThisSiteId", Configuration.CRMSiteId);
                builder.AddAttribute(8, "ThisListId", List);
                builder.AddAttribute(9, "ThisSchema", Configuration.ThisSchema);
                // Keying on the list id makes Blazor dispose the old ItemList and create a new one
                // when another list is chosen, instead of handing new parameters to the same
                // instance.
                builder.SetKey(List);
                builder.CloseComponent();
            }
        }
    }
}
