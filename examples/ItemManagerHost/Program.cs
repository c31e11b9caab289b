// Example host for the CYRAREX ItemManager components: creates the lists of the default schema on the site
// through Microsoft Graph (the address in appsettings.json, the SharePoint stand-in) and shows ItemList for each.
using CYRAREX.Shared;
using ItemManagerHost;
using Microsoft.Graph;
using ListInfo = Microsoft.Graph.Models.ListInfo;
using Microsoft.Kiota.Abstractions.Authentication;

// Starts an interactive Blazor server app that first creates on the configured site one list for
// each list definition of the default schema, through a Graph client that adds no credentials. It
// then registers that client and the configuration as singletons for the components. List creation
// is awaited before Build and Run, so a failing Graph call stops startup before anything is
// served.
WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
// Requests go to whatever server the "Graph:BaseUrl" setting names.
GraphServiceClient graphClient = new GraphServiceClient(new HttpClient(), new AnonymousAuthenticationProvider(), builder.Configuration["Graph:BaseUrl"]);
Configuration configuration = new Configuration
{
    CRMSiteId = builder.Configuration["Graph:SiteId"],
    ThisSchema = CYRAREXSchemaOperations.DefaultSchema
};
// Runs on every start and records each new list's id on the definitions of the schema passed in.
await SchemaLists.CreateAsync(graphClient, configuration.CRMSiteId, configuration.ThisSchema);
builder.Services.AddSingleton(graphClient);
builder.Services.AddSingleton(configuration);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

WebApplication app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

namespace ItemManagerHost
{
    public static class SchemaLists
    {
        public static async Task CreateAsync(GraphServiceClient graphClient, string siteId, CYRAREXSchema schema)
        {
            // Lists are posted one at a time in ascending CreateOrder, each awaited before the
            // next.
            foreach (SharePointListDefinition definition in schema.Lists.OrderBy(a => a.CreateOrder))
            {
                Microsoft.Graph.Models.List created = await graphClient.Sites[siteId].Lists.PostAsync(new Microsoft.Graph.Models.List
                {
                    DisplayName = definition.DisplayName,
                    Columns = definition.List.Columns.Select(a => a.GetColumnDefinition()).ToList(),
                    ListProp = new ListInfo { Template = definition.List.Template }
                });
                // Stores the id the server returned for this list on its definition.
                definition.Id = created.Id;
            }
        }
    }
}
