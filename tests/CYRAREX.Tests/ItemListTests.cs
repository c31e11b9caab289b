/*
 * Tests ItemList against a real HTTP server. Each test starts the in-process SharePointStandIn app
 * and builds a Graph client on its bound URL. It then renders ItemList with bUnit for the first
 * list of the default schema and drives its markup. Results are checked both in the rendered cards
 * and in what the server stores. Helpers add items through Graph, read stored fields back, and
 * wait for ItemList's asynchronous renders with one shared timeout. One test holds every request
 * to see the loading state, and another reads ItemList's private socket to check live updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Bunit;
using CYRAREX.ItemManager;
using CYRAREX.Shared;
using ItemManagerHost;
using WebApplication = Microsoft.AspNetCore.Builder.WebApplication;
using Microsoft.Graph;
using Microsoft.Kiota.Abstractions.Authentication;

namespace CYRAREX.Tests
{
    // ItemList against the SharePoint stand-in, started in this process on a free loopback port, with the
    // lists of the default schema created through Graph as the example host creates them.
    public class ItemListTests : BunitContext, IAsyncLifetime
    {
        /// <summary>
        /// Any value works here, because the server's routes take the site segment without using
        /// it.
        /// </summary>
        private const string SiteId = "crm";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private WebApplication standIn;
        private GraphServiceClient graphClient;
        /// <summary>
        /// The helpers, the created lists and the rendered ItemList all share this one schema
        /// object, so a view added in a test is seen by the ItemList rendered after it.
        /// </summary>
        private readonly CYRAREXSchema schema = CYRAREXSchemaOperations.DefaultSchema;

        /// <summary>
        /// SharedTests asserts that the first list of the default schema is Contacts.
        /// </summary>
        private SharePointListDefinition Contacts => schema.Lists[0];

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system pick a free port, and the bound address is read
            // back from standIn.Urls once the server has started. Raising the log level keeps
            // request logs out of test output.
            standIn = SharePointStandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await standIn.StartAsync();
            graphClient = NewGraphClient();
            // A new server is built for each test, so its in-memory lists start empty and item ids
            // start again at 1.
            await SchemaLists.CreateAsync(graphClient, SiteId, schema);
        }

        /// <summary>
        /// Rendered components are disposed first, while the server still answers, and only then is
        /// the server stopped.
        /// </summary>
        async Task IAsyncLifetime.DisposeAsync()
        {
            await base.DisposeAsync();
            await standIn.StopAsync();
        }

        /// <summary>
        /// The base URL is the server's first bound address plus /v1.0, matching its routes.
        /// AnonymousAuthenticationProvider adds no token. The optional handler lets a test slow
        /// requests down with HeldHandler.
        /// </summary>
        private GraphServiceClient NewGraphClient(HttpMessageHandler handler = null) =>
            new GraphServiceClient(new HttpClient(handler ?? new HttpClientHandler()), new AnonymousAuthenticationProvider(), standIn.Urls.First() + "/v1.0");

        // Holds every request until the test releases it, so that the test sees ItemList while it loads.
        private class HeldHandler : DelegatingHandler
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps SetResult from running the held requests on the
            /// test's own thread.
            /// </summary>
            public readonly TaskCompletionSource Released = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

            public HeldHandler() : base(new HttpClientHandler())
            {
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Every request through a client built on this handler waits here until Released
                // completes.
                await Released.Task;
                return await base.SendAsync(request, cancellationToken);
            }
        }

        /// <summary>
        /// Ann has a JobTitle and Bob has none, which the view and edit tests rely on.
        /// </summary>
        private static readonly Dictionary<string, object> Ann = new Dictionary<string, object>
        {
            ["Title"] = "Ms Ann Lee", ["Email"] = "ann@example.org", ["Phone"] = "0400 111 222", ["JobTitle"] = "Director"
        };
        private static readonly Dictionary<string, object> Bob = new Dictionary<string, object>
        {
            ["Title"] = "Mr Bob Day", ["Email"] = "bob@example.org", ["Phone"] = "0400 333 444"
        };

        /// <summary>
        /// The client is a parameter, so a test can add an item as another client than the one
        /// ItemList uses.
        /// </summary>
        private Task<ListItem> AddContact(GraphServiceClient client, Dictionary<string, object> fields) =>
            client.Sites[SiteId].Lists[Contacts.Id].Items.PostAsync(new ListItem { Fields = new FieldValueSet { AdditionalData = fields } });

        /// <summary>
        /// Phone is not selected, so it is absent from the result. The result is null when no
        /// stored item has that id.
        /// </summary>
        private async Task<Dictionary<string, object>> StoredFields(string itemId) =>
            (await graphClient.Sites[SiteId].Lists[Contacts.Id].Items.GetAsync(c => c.QueryParameters.Expand = new[] { "fields(select=Title,Email,JobTitle)" }))
                .Value.Where(a => a.Id == itemId).Select(a => a.Fields.AdditionalData.ToDictionary()).SingleOrDefault();

        private IRenderedComponent<ItemList> RenderContacts(GraphServiceClient client) =>
            Render<ItemList>(p => p
                .Add(a => a.GraphClient, client)
                .Add(a => a.ThisSiteId, SiteId)
                .Add(a => a.ThisListId, Contacts.Id)
                .Add(a => a.ThisSchema, schema));

        /// <summary>
        /// The first load is over once no progress element remains.
        /// </summary>
        private IRenderedComponent<ItemList> RenderLoadedContacts()
        {
            IRenderedComponent<ItemList> cut = RenderContacts(graphClient);
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("progress")), Timeout);
            return cut;
        }

        // ItemList renders once more after its loading ends, so an action is tried again on a handler that a render replaced.
        private static void Act(IRenderedComponent<ItemList> cut, Action action) => cut.WaitForAssertion(action, Timeout);

        private static void Click(IRenderedComponent<ItemList> cut, string text) =>
            Act(cut, () => cut.FindAll("button").First(a => a.TextContent == text).Click());

        /// <summary>
        /// A card's title is the trimmed text of its h4's first child, so an item without a Title
        /// gives an empty string.
        /// </summary>
        private static IEnumerable<string> Titles(IRenderedComponent<ItemList> cut) =>
            cut.FindAll("h4").Select(a => a.FirstChild.TextContent.Trim());

        [Fact]
        public async Task ShowsACardForEachItemWithItsFieldLinks()
        {
            await AddContact(graphClient, Ann);
            await AddContact(graphClient, Bob);
            // This item has no Title.
            await AddContact(graphClient, new Dictionary<string, object> { ["Email"] = "untitled@example.org" });
            HeldHandler held = new HeldHandler();

            // Every request waits in HeldHandler, so the label can only come from the loading
            // markup.
            IRenderedComponent<ItemList> cut = RenderContacts(NewGraphClient(held));
            Assert.Equal("Loading Items...", cut.Find("label").TextContent);
            held.Released.SetResult();
            // The cards follow item ids 1, 2 and 3, because the server keeps items in a sorted
            // dictionary.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Ms Ann Lee", "Mr Bob Day", "" }, Titles(cut)), Timeout);

            Assert.Equal("0400 333 444", cut.Find("a[href='tel:0400 333 444']").TextContent);
            Assert.Equal("ann@example.org", cut.Find("a[href='mailto:ann@example.org']").TextContent);
            // An item with no title still gets its card.
            Assert.Equal("untitled@example.org", cut.Find("a[href='mailto:untitled@example.org']").TextContent);
        }

        [Fact]
        public async Task AddsAnItemFromTheForm()
        {
            IRenderedComponent<ItemList> cut = RenderLoadedContacts();

            Click(cut, "+");
            cut.Find("#Title").Change("Ms Ann Lee");
            cut.Find("#Email").Change("ann@example.org");
            Click(cut, "Save");

            cut.WaitForAssertion(() => Assert.Equal(new[] { "Ms Ann Lee" }, Titles(cut)), Timeout);
            // Item id 1 is certain, because this test's server has numbered no other item.
            Assert.Equal("ann@example.org", (await StoredFields("1"))["Email"]);
        }

        [Fact]
        public async Task EditsAnItemThroughThePencil()
        {
            ListItem added = await AddContact(graphClient, Ann);
            IRenderedComponent<ItemList> cut = RenderLoadedContacts();

            // The pencil is an i element, so the click goes to its parent.
            Act(cut, () => cut.Find("i.fa-pencil-square-o").ParentElement.Click());
            // Editing only starts once the form holds the stored values, so the change below is
            // not overwritten by a later load.
            cut.WaitForAssertion(() => Assert.Equal(("ann@example.org", "Director"), (cut.Find("#Email").GetAttribute("value"), cut.Find("#JobTitle").GetAttribute("value"))), Timeout);
            cut.Find("#Email").Change("ann.lee@example.org");
            Click(cut, "Save");

            cut.WaitForAssertion(() => Assert.Equal("ann.lee@example.org", cut.Find("a[href^=mailto]").TextContent), Timeout);
            // JobTitle, outside the view, keeps its value.
            Dictionary<string, object> stored = await StoredFields(added.Id);
            Assert.Equal(("ann.lee@example.org", "Director"), ((string)stored["Email"], (string)stored["JobTitle"]));
        }

        [Fact]
        public async Task DeletesAnItemThroughItsX()
        {
            ListItem added = await AddContact(graphClient, Ann);
            IRenderedComponent<ItemList> cut = RenderLoadedContacts();

            Click(cut, "X");

            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("h4")), Timeout);
            // A null result means no stored item has that id any more.
            Assert.Null(await StoredFields(added.Id));
        }

        [Fact]
        public async Task ShowsAnItemThatAnotherClientAdds()
        {
            IRenderedComponent<ItemList> cut = RenderLoadedContacts();
            // The socket is read by reflection from the private webSocket field, so renaming that
            // field breaks this test.
            ClientWebSocket socket = (ClientWebSocket)typeof(ItemList).GetField("webSocket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cut.Instance);
            // The server pushes only to sockets that are open at the moment of a change, so the
            // add below has to wait for this.
            Assert.True(SpinWait.SpinUntil(() => socket.State == WebSocketState.Open, Timeout));

            // A separate client without HeldHandler adds the item, so ItemList can learn of it
            // only through its socket.
            await AddContact(NewGraphClient(), Bob);

            cut.WaitForAssertion(() => Assert.Equal(new[] { "Mr Bob Day" }, Titles(cut)), Timeout);

            // Removing the list closes its socket.
            await DisposeComponentsAsync();
            Assert.NotEqual(WebSocketState.Open, socket.State);
        }

        [Fact]
        public async Task ChoosingAViewShowsThatViewsFields()
        {
            // The view is added to the shared schema before rendering. Its attributes swap Email
            // for JobTitle.
            Contacts.Views.Add(new View { Name = "Jobs", Attributes = new[] { "Title", "JobTitle" } });
            await AddContact(graphClient, Ann);
            IRenderedComponent<ItemList> cut = RenderLoadedContacts();
            // The default view does not show JobTitle.
            Assert.DoesNotContain("Director", cut.Find(".card-body").TextContent);

            // The view is chosen by its Name through the select element.
            Act(cut, () => cut.Find("select").Change("Jobs"));

            cut.WaitForAssertion(() => Assert.Contains("Director", cut.Find(".card-body").TextContent), Timeout);
            Assert.Empty(cut.FindAll("a[href^=mailto]"));
        }
    }
}
