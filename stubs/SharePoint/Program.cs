// Stand-in for SharePoint Online's Microsoft Graph list endpoints (v1.0), in memory: only the requests that
// ItemList and the example host send. A WebSocket on a list's socketIo notificationUrl gets one text message
// for each item of that list that is added, changed or deleted.
// Start: dotnet run --project stubs/SharePoint --urls http://127.0.0.1:5100
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

SharePointStandIn.Build(args).Run();

public static class SharePointStandIn
{
    private class StoredList
    {
        public JsonObject Definition;
        public SortedDictionary<int, JsonObject> Items = new SortedDictionary<int, JsonObject>();
        public int NextItemId = 1;
        public List<WebSocket> Sockets = new List<WebSocket>();
    }

    public static WebApplication Build(string[] args)
    {
        // No request is checked for a token here, unlike Microsoft Graph, which refuses
        // unauthenticated calls.
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        app.UseWebSockets();
        ConcurrentDictionary<string, StoredList> lists = new ConcurrentDictionary<string, StoredList>();
        SemaphoreSlim socketGate = new SemaphoreSlim(1);
        // The {site} segment is never read, so any site id reaches the same lists. In Microsoft
        // Graph, lists belong to a site.
        const string listRoute = "/v1.0/sites/{site}/lists/{list}";

        JsonObject ItemJson(int id, JsonObject fields) => new JsonObject { ["id"] = id.ToString(), ["fields"] = fields.DeepClone() };

        // The field names that the request's $expand=fields(select=…) asks for.
        string[] SelectedNames(HttpRequest request)
        {
            Match select = Regex.Match(request.Query["$expand"].ToString(), @"fields\(select=([^)]*)\)");
            // With no fields(select=…) clause no names are chosen, and every item comes back with
            // empty fields, whereas Graph's $expand=fields returns all of them.
            return select.Success ? select.Groups[1].Value.Split(',') : new string[0];
        }

        JsonObject SelectedFields(JsonObject fields, string[] names)
        {
            JsonObject selected = new JsonObject();
            foreach (string name in names.Where(fields.ContainsKey))
            {
                selected[name] = fields[name]?.DeepClone();
            }
            return selected;
        }

        async Task Notify(string listId, StoredList stored, string changeType, int itemId)
        {
            byte[] message = Encoding.UTF8.GetBytes(new JsonObject { ["changeType"] = changeType, ["resource"] = $"lists/{listId}/items/{itemId}" }.ToJsonString());
            await socketGate.WaitAsync();
            try
            {
                foreach (WebSocket socket in stored.Sockets.Where(s => s.State == WebSocketState.Open))
                {
                    await socket.SendAsync(message, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            finally
            {
                socketGate.Release();
            }
        }

        app.MapPost("/v1.0/sites/{site}/lists", (JsonObject body) =>
        {
            string id = Guid.NewGuid().ToString();
            body["id"] = id;
            lists[id] = new StoredList { Definition = body };
            return Results.Created($"lists/{id}", body);
        });

        app.MapGet(listRoute, (string list) =>
            lists.TryGetValue(list, out StoredList stored) ? Results.Json(stored.Definition) : Results.NotFound());

        app.MapGet(listRoute + "/columns", (string list) =>
            lists.TryGetValue(list, out StoredList stored)
                ? Results.Json(new JsonObject { ["value"] = stored.Definition["columns"]?.DeepClone() ?? new JsonArray() })
                : Results.NotFound());

        app.MapGet(listRoute + "/items", (string list, HttpRequest request) =>
        {
            if (!lists.TryGetValue(list, out StoredList stored))
            {
                return Results.NotFound();
            }
            string[] names = SelectedNames(request);
            lock (stored)
            {
                JsonArray value = new JsonArray();
                foreach (KeyValuePair<int, JsonObject> item in stored.Items)
                {
                    value.Add(new JsonObject { ["id"] = item.Key.ToString(), ["fields"] = SelectedFields(item.Value, names) });
                }
                // All items come back in one response with no @odata.nextLink, unlike Graph, which
                // pages list items.
                return Results.Json(new JsonObject { ["value"] = value });
            }
        });

        app.MapGet(listRoute + "/items/{item:int}", (string list, int item, HttpRequest request) =>
        {
            if (!lists.TryGetValue(list, out StoredList stored))
            {
                return Results.NotFound();
            }
            lock (stored)
            {
                return stored.Items.TryGetValue(item, out JsonObject fields)
                    ? Results.Json(new JsonObject { ["id"] = item.ToString(), ["fields"] = SelectedFields(fields, SelectedNames(request)) })
                    : Results.NotFound();
            }
        });

        app.MapPost(listRoute + "/items", async (string list, JsonObject body) =>
        {
            if (!lists.TryGetValue(list, out StoredList stored))
            {
                return Results.NotFound();
            }
            JsonObject created;
            int id;
            lock (stored)
            {
                id = stored.NextItemId++;
                stored.Items[id] = (JsonObject)(body["fields"]?.DeepClone() ?? new JsonObject());
                created = ItemJson(id, stored.Items[id]);
            }
            await Notify(list, stored, "created", id);
            return Results.Created($"items/{id}", created);
        });

        app.MapPatch(listRoute + "/items/{item:int}", async (string list, int item, JsonObject body) =>
        {
            if (!lists.TryGetValue(list, out StoredList stored))
            {
                return Results.NotFound();
            }
            JsonObject changed;
            lock (stored)
            {
                if (!stored.Items.TryGetValue(item, out JsonObject fields))
                {
                    return Results.NotFound();
                }
                foreach (KeyValuePair<string, JsonNode> field in body["fields"]?.AsObject() ?? new JsonObject())
                {
                    fields[field.Key] = field.Value?.DeepClone();
                }
                changed = ItemJson(item, fields);
            }
            await Notify(list, stored, "updated", item);
            return Results.Json(changed);
        });

        app.MapDelete(listRoute + "/items/{item:int}", async (string list, int item) =>
        {
            if (!lists.TryGetValue(list, out StoredList stored))
            {
                return Results.NotFound();
            }
            lock (stored)
            {
                if (!stored.Items.Remove(item))
                {
                    return Results.NotFound();
                }
            }
            await Notify(list, stored, "deleted", item);
            return Results.NoContent();
        });

        app.MapGet(listRoute + "/subscriptions/socketIo", (string list, HttpRequest request) =>
            lists.ContainsKey(list)
                ? Results.Json(new JsonObject { ["id"] = "socketIo", ["notificationUrl"] = $"ws://{request.Host}/v1.0/sockets/{list}" })
                : Results.NotFound());

        app.Map("/v1.0/sockets/{list}", async (HttpContext context, string list) =>
        {
            if (!lists.TryGetValue(list, out StoredList stored) || !context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            WebSocket socket;
            await socketGate.WaitAsync();
            try
            {
                socket = await context.WebSockets.AcceptWebSocketAsync();
                stored.Sockets.Add(socket);
            }
            finally
            {
                socketGate.Release();
            }
            try
            {
                await socket.ReceiveAsync(new byte[16], app.Lifetime.ApplicationStopping);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                await socketGate.WaitAsync();
                stored.Sockets.Remove(socket);
                socketGate.Release();
                socket.Dispose();
            }
        });

        return app;
    }
}
