/*
 * Shows the items of one SharePoint list through Microsoft Graph and lets the user add, edit and
 * delete them. OnInitializedAsync must run first: it finds the list's definition in ThisSchema,
 * loads the default view's field names, the Graph list, its column definitions and the items, then
 * listens on a web socket and reloads the items on every message. The fields array is shared by
 * RefreshList, which selects only those fields, and by BuildRenderTree, which shows them. Each
 * SchemaColumns entry's Value holds one form value: AddNew or AlterInPlaceEditMode fill it, the
 * inputs bind to it, and Save sends it to Graph.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CYRAREX.Components.Shared;
using CYRAREX.Shared;

namespace CYRAREX.ItemManager
{
    public class ItemList: ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component renders, including the
        /// ones inside literal markup strings, so the component's scoped styles apply to them.
        /// </summary>
        private const string CssScope = "b-1woy7eyoqz";

        [Parameter] public GraphServiceClient GraphClient { get; set; }
        [Parameter] public string ThisSiteId { get; set; }
        [Parameter] public string ThisListId { get; set; }
        [Parameter] public CYRAREXSchema ThisSchema { get; set; }
        /// <summary>
        /// Assigned in OnInitializedAsync from the schema list definition. The runtime type of each
        /// entry picks its display component and its form input, and its Value holds the current
        /// form value.
        /// </summary>
        public List<SharePointColumn> SchemaColumns { get; set; }

        public ListItem NewItem { get; set; }
        private bool IsLoading { get; set; } = false;
        private string ErrorMessage { get; set; } = null;
        public bool EditMode { get; set; } = false;
        public ListItem editItem { get; set; } = null;
        public SharePointListDefinition thisTable { get; set; }
        public string ThisView { get; set; } = "";
        /// <summary>
        /// Names of the fields in the selected view. The first name is the title shown in each card
        /// header. The array starts as a single empty string until OnInitializedAsync replaces it
        /// with the default view's attributes.
        /// </summary>
        string[] fields = new string[] { "" };
        List<SharePointColumn> AllFields = new List<SharePointColumn>();
        public List<ColumnDefinition> Columns { get; set; }
        public List<ListItem> Items { get; set; } = new List<ListItem>();
        /// <summary>
        /// Holds the iterator that walks every page of column definitions into Columns.
        /// </summary>
        public PageIterator<ColumnDefinition, ColumnDefinitionCollectionResponse> colIterator;
        public List ThisList { get; set; }
        public bool InPlaceEdit { get; set; } = false;
        /// <summary>
        /// Tells Save whether to create an item (POST) or update editItem (PATCH).
        /// </summary>
        public bool New { get; set; } = false;

        /// <summary>
        /// Always renders the error banner, and a loading bar while IsLoading is set. It then
        /// renders either the item list (EditMode false) or the edit form (EditMode true). Both
        /// need ThisList, so before Graph answers only the banner and the loading bar appear.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CYRAREX.Components.Shared.ErrorMessage>(0);
            builder.AddAttribute(1, "Message", ErrorMessage);
            builder.CloseComponent();

            if (IsLoading)
            {
                builder.OpenComponent<LoadingBar>(2);
                builder.AddAttribute(3, "LoadingText", "Loading Items...");
                builder.CloseComponent();
            }

            if (!EditMode && ThisList != null && SchemaColumns != null)
            {
                OpenScopedElement(builder, 4, "div", "card no-transition");
                OpenScopedElement(builder, 7, "div", "card-header");
                builder.AddMarkupContent(10, $"<p {CssScope}>Choose View</p>");
                if (ThisSchema.Lists != null)
                {
                    builder.OpenElement(11, "select");
                    builder.AddAttribute(12, "class", "form-control");
                    builder.AddAttribute(13, "value", BindConverter.FormatValue(ThisView));
                    // A new view changes which fields are selected and shown, so the items are
                    // fetched again with a query that matches. First throws if no view of
                    // thisTable has the chosen name.
                    builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, async (string value) =>
                    {
                        ThisView = value;
                        fields = thisTable.Views.Where(a => a.Name == value).First().Attributes;
                        await RefreshList();
                    }, ThisView));
                    // Tells the renderer that this binder updates the "value" attribute, so the
                    // rendered value stays in step with ThisView.
                    builder.SetUpdatesAttributeName("value");
                    builder.AddAttribute(15, CssScope);
                    foreach (var view in ThisSchema.Lists.Where(a => a.Id == ThisListId).First().Views)
                    {
                        builder.OpenElement(16, "option");
                        builder.AddAttribute(17, "value", view.Name);
                        builder.AddAttribute(18, CssScope);
                        builder.AddContent(19, view.Name);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(20, "\n\n        ");

                builder.OpenElement(21, "button");
                builder.AddAttribute(22, "type", "button");
                builder.AddAttribute(23, "class", "btn btn-blue btn-lg btn-md btn-sm");
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddNew()));
                builder.AddAttribute(25, CssScope);
                builder.AddContent(26, "+");
                builder.CloseElement();

                foreach (ListItem item in Items)
                {
                    OpenScopedElement(builder, 27, "div", "card no-transition");
                    OpenScopedElement(builder, 30, "div", "card-header");
                    builder.OpenElement(33, "h4");
                    builder.AddAttribute(34, CssScope);
                    // TryGetValue lets an item that lacks the title field show an empty header
                    // instead of throwing.
                    builder.AddContent(35, item.Fields.AdditionalData.TryGetValue(fields[0], out object title) ? title?.ToString() : null);
                    builder.AddMarkupContent(36, "\n                        ");

                    builder.OpenElement(37, "button");
                    builder.AddAttribute(38, "class", "float-right");
                    // Each lambda captures the item of its own loop pass, so a button deletes or
                    // edits only its own card's item.
                    builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(item.Id)));
                    builder.AddAttribute(40, CssScope);
                    builder.AddContent(41, "X");
                    builder.CloseElement();
                    builder.AddMarkupContent(42, "\n                        ");

                    builder.OpenElement(43, "button");
                    builder.AddAttribute(44, "class", "float-right");
                    builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AlterInPlaceEditMode(item)));
                    builder.AddAttribute(46, CssScope);
                    builder.AddMarkupContent(47, $"<i class=\"fa fa-pencil-square-o\" aria-hidden=\"true\" {CssScope}></i>");
                    builder.CloseElement();
                    builder.AddMarkupContent(48, "&nbsp;\n                    ");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(49, "\n                ");

                    OpenScopedElement(builder, 50, "div", "card-body");
                    foreach (string field in fields)
                    {
                        builder.OpenElement(53, "p");
                        builder.AddAttribute(54, CssScope);
                        // An absent field leaves an empty paragraph. Number columns and any type
                        // other than the four checked below also give no content.
                        if (item.Fields.AdditionalData.ContainsKey(field))
                        {
                            Console.WriteLine("Looking for " + field);
                            // First throws if a view field name matches no schema column.
                            Type columnType = SchemaColumns.Where(a => a.Name == field).First().GetType();
                            object value = item.Fields.AdditionalData[field];
                            if (columnType == typeof(CYRAREX.Shared.MultipleLinesOfText))
                            {
                                // The sequences 55, 58, 61 and 64 are three apart because
                                // AddFieldLink uses sequence through sequence+2.
                                AddFieldLink<MultipleLinesOfTextLink>(builder, 55, value);
                            }
                            if (columnType == typeof(CYRAREX.Shared.SingleLineOfText))
                            {
                                AddFieldLink<SingleLineOfTextLink>(builder, 58, value);
                            }
                            if (columnType == typeof(CYRAREX.Shared.EmailAddress))
                            {
                                AddFieldLink<MailLink>(builder, 61, value);
                            }
                            if (columnType == typeof(CYRAREX.Shared.PhoneNumber))
                            {
                                AddFieldLink<PhoneLink>(builder, 64, value);
                            }
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            if (EditMode && ThisList != null)
            {
                OpenScopedElement(builder, 67, "div", "card no-transition");
                OpenScopedElement(builder, 70, "div", "card-body");
                // The form waits until Columns is loaded from Graph, but its inputs come from
                // SchemaColumns.
                if (Columns != null)
                {
                    foreach (SharePointColumn column in SchemaColumns)
                    {
                        OpenScopedElement(builder, 73, "div", "row");
                        OpenScopedElement(builder, 76, "div", "col");
                        OpenScopedElement(builder, 79, "div", "form-group");
                        builder.OpenElement(82, "label");
                        builder.AddAttribute(83, "for", column?.ToString() + ".");
                        builder.AddAttribute(84, CssScope);
                        builder.AddContent(85, column.Name);
                        builder.CloseElement();

                        // A column of any other type than the five checked below gets only its
                        // label and no input.
                        Type columnType = SchemaColumns.Where(a => a.Name == column.Name).First().GetType();
                        if (columnType == typeof(CYRAREX.Shared.SingleLineOfText))
                        {
                            AddColumnInput(builder, 86, "input", "text", column, null);
                        }
                        if (columnType == typeof(CYRAREX.Shared.EmailAddress))
                        {
                            AddColumnInput(builder, 93, "input", "email", column, null);
                        }
                        if (columnType == typeof(CYRAREX.Shared.PhoneNumber))
                        {
                            AddColumnInput(builder, 100, "input", "tel", column, null);
                        }
                        if (columnType == typeof(CYRAREX.Shared.MultipleLinesOfText))
                        {
                            AddColumnInput(builder, 107, "textarea", null, column, null);
                        }
                        if (columnType == typeof(CYRAREX.Shared.Number))
                        {
                            // Only the Number input passes a culture (InvariantCulture) to the
                            // format and bind conversion.
                            AddColumnInput(builder, 114, "input", "number", column, CultureInfo.InvariantCulture);
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }

                OpenScopedElement(builder, 130, "div", "row");
                OpenScopedElement(builder, 133, "div", "col-md-12");
                builder.OpenElement(136, "button");
                builder.AddAttribute(137, "class", "btn btn-success");
                // Save writes the form values to Graph and returns to the list view.
                builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
                builder.AddAttribute(139, CssScope);
                builder.AddContent(140, "Save");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Uses the three sequence numbers sequence, sequence+1 and sequence+2, so callers step by
        /// three (4, 7; 27, 30). The caller must close the element.
        /// </summary>
        private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string element, string cssClass)
        {
            builder.OpenElement(sequence, element);
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// Value must be a string or null, because the cast throws for any other type. The Edit
        /// parameter passes on the current InPlaceEdit flag.
        /// </summary>
        private void AddFieldLink<TComponent>(RenderTreeBuilder builder, int sequence, object value) where TComponent : IComponent
        {
            builder.OpenComponent<TComponent>(sequence);
            builder.AddAttribute(sequence + 1, "Value", (string)value);
            builder.AddAttribute(sequence + 2, "Edit", InPlaceEdit);
            builder.CloseComponent();
        }

        /// <summary>
        /// Takes seven sequence slots, sequence through sequence+6. That is why the callers use 86,
        /// 93, 100, 107 and 114. A null inputType (textarea) leaves out the type attribute. The
        /// input is two-way bound to column.Value, and its id is the column name.
        /// </summary>
        private void AddColumnInput(RenderTreeBuilder builder, int sequence, string element, string inputType, SharePointColumn column, CultureInfo culture)
        {
            builder.OpenElement(sequence, element);
            if (inputType != null)
            {
                builder.AddAttribute(sequence + 1, "type", inputType);
            }
            builder.AddAttribute(sequence + 2, "class", "form-control");
            builder.AddAttribute(sequence + 3, "id", column.Name);
            builder.AddAttribute(sequence + 4, "value", BindConverter.FormatValue(column.Value, culture));
            builder.AddAttribute(sequence + 5, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => column.Value = value, column.Value, culture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(sequence + 6, CssScope);
            builder.CloseElement();
        }

        /// <summary>
        /// Sets IsLoading and re-renders first, so the loading bar shows during the Graph calls.
        /// First throws if ThisSchema has no list whose Id equals ThisListId.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            StateHasChanged();
            Console.WriteLine($"Called with {ThisListId}, {ThisSiteId}");
            thisTable = ThisSchema.Lists.Where(a => a.Id == ThisListId).First();

            ThisView = thisTable.DefaultView.Name;
            Console.WriteLine($"Working with View {ThisListId}");
            fields = thisTable.DefaultView.Attributes;
            Console.WriteLine($"Fields are {fields.Length}");

            // The whole body of the render waits on ThisList.
            ThisList = await GraphClient.Sites[ThisSiteId].Lists[ThisListId].GetAsync();
            AllFields = thisTable.List.Columns;
            Console.WriteLine($"We have {AllFields.Count} Columns");
            var columns = await GraphClient.Sites[ThisSiteId].Lists[ThisListId].Columns.GetAsync();
            Columns = new List<Microsoft.Graph.Models.ColumnDefinition>();
            // The callback appends each column definition and returns true, so the iterator
            // follows every next page.
            colIterator = PageIterator<ColumnDefinition, ColumnDefinitionCollectionResponse>.CreatePageIterator(GraphClient, columns, (m) =>
            {
                Columns.Add(m);
                return true;
            });

            await colIterator.IterateAsync();
            Console.WriteLine("Getting Schema Columns");
            // This is the same list object as AllFields. Changes to its entries' Value are visible
            // through both.
            SchemaColumns = thisTable.List.Columns;

            Console.WriteLine($"We have {SchemaColumns.Count} items");
            foreach (SharePointColumn col in SchemaColumns)
            {
                Console.WriteLine("Column: " + col.Name + " Type:" + col.GetType().FullName);
            }
            await RefreshList();
            // The notification URL of the subscription with id "socketIo" becomes the web socket
            // address that ConnectAsync uses.
            var subscription = await this.GraphClient.Sites[ThisSiteId].Lists[ThisListId].Subscriptions["socketIo"].GetAsync();
            webSocketUrl = new Uri(subscription.NotificationUrl);
            // Runs in the background without being awaited. Each message reloads the items and
            // re-renders through InvokeAsync, which runs the work on the component's dispatcher.
            // The loop ends when Dispose cancels socketCancellation.
            _ = Task.Run(async () =>
            {
                await foreach (string message in ConnectAsync(socketCancellation.Token))
                {
                    Console.WriteLine(message);
                    await InvokeAsync(RefreshList);
                    await InvokeAsync(StateHasChanged);
                }
            });
            IsLoading = false;
            StateHasChanged();
        }
        /// <summary>
        /// One socket per component instance. Dispose disposes it.
        /// </summary>
        private readonly ClientWebSocket webSocket = new ClientWebSocket();
        private readonly CancellationTokenSource socketCancellation = new CancellationTokenSource();
        private Uri webSocketUrl;
        /// <summary>
        /// Connects, then reads each message in 2048-byte chunks until EndOfMessage and yields the
        /// whole message as UTF-8 text. For example, a 5000-byte message arrives as reads of 2048,
        /// 2048 and 904 bytes. A close frame is yielded too, and then the loop stops.
        /// EnumeratorCancellation lets a token given through WithCancellation reach this method.
        /// </summary>
        public async IAsyncEnumerable<string> ConnectAsync([System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            await webSocket.ConnectAsync(webSocketUrl, cancellationToken);

            var buffer = new ArraySegment<byte>(new byte[2048]);

            while (!cancellationToken.IsCancellationRequested)
            {
                using var ms = new MemoryStream();

                WebSocketReceiveResult result;
                do
                {
                    // A cancelled token makes ReceiveAsync throw rather than end the loop quietly.
                    result = await webSocket.ReceiveAsync(buffer, cancellationToken);
                    ms.Write(buffer.Array, buffer.Offset, result.Count);
                }
                while (!result.EndOfMessage);

                ms.Seek(0, SeekOrigin.Begin);

                yield return Encoding.UTF8.GetString(ms.ToArray());

                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Cancelling first stops the background listener loop, and then the socket is released.
        /// </summary>
        public void Dispose()
        {
            socketCancellation.Cancel();
            webSocket.Dispose();
        }

        /// <summary>
        /// Joins fields into the select list. For example, ["Title","Email","Phone"] gives
        /// "Title,Email,Phone" and expands fields(select=Title,Email,Phone). It does not re-render
        /// by itself. Its callers rely on the event handler finishing or on an explicit
        /// StateHasChanged.
        /// </summary>
        public async Task RefreshList()
        {
            String queryList = fields[0];
            if (fields.Length > 1)
            {
                for (int i = 1; i < fields.Length; i++)
                {
                    queryList += "," + fields[i];
                }

            }
            Console.WriteLine("QueryList is " + queryList);

            ListItemCollectionResponse listitems = await GraphClient.Sites[ThisSiteId].Lists[ThisListId].Items.GetAsync((queryOptions) =>
            {
                queryOptions.QueryParameters.Expand = new string[] { "fields(select=" + queryList + ")" };
            });
            // Items is replaced, not cleared, and then filled from every page.
            Items = new List<ListItem>();
            await PageIterator<ListItem, ListItemCollectionResponse>.CreatePageIterator(GraphClient, listitems, (m) =>
            {
                Items.Add(m);
                return true;
            }).IterateAsync();
        }

        /// <summary>
        /// Deletes on Graph, then reloads so the card disappears.
        /// </summary>
        public async Task Delete(String itemId)
        {
            await GraphClient.Sites[ThisSiteId].Lists[ThisListId].Items[itemId].DeleteAsync();
            await RefreshList();
        }
        /// <summary>
        /// Resets every form value: Number columns to "0", all others to the empty string. This
        /// loops over thisTable.List.Columns, the same list as SchemaColumns. The empty field set
        /// on editItem is overwritten by Save.
        /// </summary>
        public async Task AddNew()
        {

            editItem = new ListItem();
            var columnList = new FieldValueSet();
            columnList.AdditionalData = new Dictionary<string, object>();
            foreach (SharePointColumn column in thisTable.List.Columns)
            {
                if (column.GetType() == typeof(CYRAREX.Shared.Number))
                {
                    column.Value = "0";
                }
                else
                {
                    column.Value = "";
                }

            }

            editItem.Fields = columnList;
            InPlaceEdit = true;
            // Setting New makes Save create an item rather than patch one.
            EditMode = true;
            New = true;

        }
        /// <summary>
        /// Builds the field set from every schema column's name and its string value.
        /// Dictionary.Add throws on two columns with the same name. If the Graph call throws,
        /// EditMode and InPlaceEdit stay true and the form remains.
        /// </summary>
        public async Task Save()
        {

            Dictionary<string, object> tempFields = new Dictionary<string, object>();
            foreach (SharePointColumn column in SchemaColumns)
            {
                tempFields.Add(column.Name, column.Value);
            }
            editItem.Fields = new FieldValueSet { AdditionalData = tempFields };
            Console.WriteLine(System.Text.Json.JsonSerializer.Serialize(tempFields));
            // New selects POST. Otherwise editItem.Id, set by AlterInPlaceEditMode, picks the item
            // to patch.
            if (New)
            {
                await GraphClient.Sites[ThisSiteId]
                    .Lists[ThisList.Id]
                    .Items
                    .PostAsync(editItem);
                await RefreshList();
                EditMode = false;
            }
            else
            {
                await GraphClient.Sites[ThisSiteId]
                    .Lists[ThisList.Id]
                    .Items[editItem.Id]
                    .PatchAsync(editItem);
                await RefreshList();
                EditMode = false;

            }
            InPlaceEdit = false;
        }
        /// <summary>
        /// Fetches the item again with every schema column selected, not only the view's fields. It
        /// then copies each value as a string into its column. A column absent from the response
        /// gets null, because Value is cleared before the match search.
        /// </summary>
        public async Task AlterInPlaceEditMode(ListItem item)
        {
            InPlaceEdit = true;
            editItem = item;
            ListItem storedItem = await GraphClient.Sites[ThisSiteId].Lists[ThisListId].Items[item.Id].GetAsync((queryOptions) =>
            {
                queryOptions.QueryParameters.Expand = new string[] { "fields(select=" + string.Join(",", SchemaColumns.Select(a => a.Name)) + ")" };
            });
            foreach (SharePointColumn column in SchemaColumns)
            {
                column.Value = null;
                foreach (KeyValuePair<String, Object> field in storedItem.Fields.AdditionalData)
                {
                    if (column.Name == field.Key)
                    {
                        column.Value = field.Value?.ToString();
                    }
                }
            }

            EditMode = true;
            // Clearing New makes Save patch this item instead of creating one.
            New = false;
        }
    }

}
