using CYRAREX.ItemManager;
using CYRAREX.Shared;
using Microsoft.AspNetCore.Components;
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

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "nav");
            foreach (SharePointListDefinition definition in Configuration.ThisSchema.Lists)
            {
                __builder.OpenElement(1, "a");
                __builder.AddAttribute(2, "href", "?list=" + definition.Id);
                __builder.AddContent(3, definition.DisplayName);
                __builder.CloseElement();
                __builder.AddContent(4, " ");
            }
            __builder.CloseElement();
            if (!string.IsNullOrEmpty(List))
            {
                __builder.OpenComponent<ItemList>(5);
                __builder.AddAttribute(6, "GraphClient", GraphClient);
                __builder.AddAttribute(7, "ThisSiteId", Configuration.CRMSiteId);
                __builder.AddAttribute(8, "ThisListId", List);
                __builder.AddAttribute(9, "ThisSchema", Configuration.ThisSchema);
                __builder.SetKey(List);
                __builder.CloseComponent();
            }
        }
    }
}
