/*
 * Builds a sample schema with four list definitions, Contacts, Clients, Leads and Groups. Each
 * gets one view, which also serves as its default view, a "genericList" template and columns made
 * with the named column constructors. Clients is tied to Contacts in two ways: its
 * LookupLinkedLists holds the Contacts definition, and it has a Lookup column naming "Contacts".
 * The getter rebuilds the whole graph on every read, so each caller gets an independent schema and
 * editing one leaves the next read untouched.
 */
using System;
using System.Collections.Generic;

namespace CYRAREX.Shared
{
    public static class CYRAREXSchemaOperations
    {
        public static CYRAREXSchema DefaultSchema
        {
            get
            {
                // Lists must be created here because CYRAREXSchema leaves it null and the Add
                // calls below need it.
                CYRAREXSchema schema = new CYRAREXSchema()
                {
                    Name = "Default Schema",
                    Version = "1.0",
                    Date = new DateTime(2021, 1, 8),
                    Description = "Default Schema for Testing",
                    Lists = new List<SharePointListDefinition>()
                };

                SharePointListDefinition ContactsList = new SharePointListDefinition()
                {
                    DisplayName = "Contacts",
                    Description = "Contains people",
                    CreateOrder = 1
                };

                // Each attribute names a column added to Contacts below, so the view only refers
                // to existing columns.
                View ContactsListView = new View()
                {
                    Attributes = new string[]
                    {
                        "Title",
                        "FirstName",
                        "Surname",
                        "Email",
                        "Phone" 
                    },
                    Name = "Contacts",
                    Description = "A simple list of Contacts"
                };

                // Views must be created explicitly since the definition's constructor only
                // initializes LookupLinkedLists; Add on a null Views would throw
                // NullReferenceException.
                ContactsList.Views = new List<View>();
                ContactsList.Views.Add(ContactsListView);
                ContactsList.DefaultView = ContactsListView;

                ContactsList.List = new SharePointList
                {
                    Template = "genericList"
                };

                // Columns also starts null in SharePointList. The named constructors give each
                // column its ColumnType, group "Custom Columns" and an empty Value, but leave
                // DisplayName null.
                ContactsList.List.Columns = new List<SharePointColumn>();
                ContactsList.List.Columns.Add(new SingleLineOfText("Title"));
                ContactsList.List.Columns.Add(new SingleLineOfText("FirstName"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Surname"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Salutation"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Addressee"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Mobile"));
                // Email and Phone use EmailAddress and PhoneNumber, so they keep those type names
                // when serialized even though both produce Graph text columns.
                ContactsList.List.Columns.Add(new EmailAddress("Email"));
                ContactsList.List.Columns.Add(new PhoneNumber("Phone"));
                ContactsList.List.Columns.Add(new SingleLineOfText("JobTitle"));
                ContactsList.List.Columns.Add(new SingleLineOfText("DateofBirth"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Twitter"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Facebook"));
                ContactsList.List.Columns.Add(new SingleLineOfText("LinkedIn"));
                ContactsList.List.Columns.Add(new SingleLineOfText("Instagram"));

                schema.Lists.Add(ContactsList);

                SharePointListDefinition ClientsList = new SharePointListDefinition()
                {
                    DisplayName = "Clients",
                    Description =
                        "This stores clients of the business including people and entities.",
                    CreateOrder = 2
                };

                // Adds the Contacts object itself, the same one already in schema.Lists, so a
                // change made through either path affects one object.
                ClientsList.LookupLinkedLists.Add(ContactsList);

                // "LookupContact" matches the Name of the Lookup column added last, and
                // "AccountManager" matches a text column, so every attribute refers to a Clients
                // column.
                View ClientsListView = new View()
                {
                    Name = "Client List",
                    Description = "Simple list of Clients",
                    Attributes = new string []
                    {
                        "Title",
                        "Name",
                        "Email",
                        "Phone",
                        "AccountManager",
                        "Description",
                        "LookupContact"
                    }
                };

                ClientsList.Views = new List<View>();
                ClientsList.Views.Add(ClientsListView);
                ClientsList.DefaultView = ClientsListView;

                // Property assignment instead of an initializer; the result matches the other
                // lists.
                ClientsList.List = new SharePointList();
                ClientsList.List.Template = "genericList";

                ClientsList.List.Columns = new List<SharePointColumn>();

                ClientsList.List.Columns.Add(new SingleLineOfText("Title"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Name"));
                ClientsList.List.Columns.Add(new EmailAddress("Email"));
                // Gets bounds spanning all finite doubles, DecimalPlaces "automatic" and Value "0"
                // from the named constructor.
                ClientsList.List.Columns.Add(new Number("NumberColumn"));
                // Multi-line text with four editing lines and MaxLength 4096.
                ClientsList.List.Columns.Add(new MultipleLinesOfText("Description"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Address"));
                ClientsList.List.Columns.Add(new SingleLineOfText("PostalAddress"));
                ClientsList.List.Columns.Add(new PhoneNumber("Phone"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Fax"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Website"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Referrer"));
                ClientsList.List.Columns.Add(new SingleLineOfText("AccountManager"));
                ClientsList.List.Columns.Add(new SingleLineOfText("BillingClient"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Partner"));
                ClientsList.List.Columns.Add(new SingleLineOfText("PrimaryContact"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Group"));
                ClientsList.List.Columns.Add(new SingleLineOfText("Type"));
                // The second argument, "Contacts", equals the DisplayName of the first definition,
                // mirroring the LookupLinkedLists entry added above.
                ClientsList.List.Columns.Add(new Lookup("LookupContact","Contacts"));

                schema.Lists.Add(ClientsList);

                // Uses only single-line text columns, Client and Contact included, and has no
                // LookupLinkedLists entries.
                SharePointListDefinition LeadsList = new SharePointListDefinition()
                {
                    DisplayName = "Leads",
                    Description =
                        "Contains sales leads.",
                    CreateOrder = 4
                };

                View LeadsListView = new View()
                {
                    Attributes = new String[]
                    {
                        "Name",
                        "State",
                        "EstimatedValue",
                        "Category"
                    },
                    Name = "Leads",
                    Description = "A simple list of leads"
                };

                LeadsList.Views = new List<View>();
                LeadsList.Views.Add(LeadsListView);
                LeadsList.DefaultView = LeadsListView;

                LeadsList.List = new SharePointList
                {
                    Template = "genericList"
                };

                LeadsList.List.Columns = new List<SharePointColumn>();
                LeadsList.List.Columns.Add(new SingleLineOfText("Name"));
                LeadsList.List.Columns.Add(new SingleLineOfText("Description"));
                LeadsList.List.Columns.Add(new SingleLineOfText("State"));
                LeadsList.List.Columns.Add(new SingleLineOfText("EstimatedValue"));
                LeadsList.List.Columns.Add(new SingleLineOfText("DateClosed"));
                LeadsList.List.Columns.Add(new SingleLineOfText("Category"));
                LeadsList.List.Columns.Add(new SingleLineOfText("Client"));
                LeadsList.List.Columns.Add(new SingleLineOfText("Contact"));
                LeadsList.List.Columns.Add(new SingleLineOfText("LineOfBusiness"));
                LeadsList.List.Columns.Add(new SingleLineOfText("Owner"));

                schema.Lists.Add(LeadsList);

                // Has a single Name column, which its view also shows.
                SharePointListDefinition Groups = new SharePointListDefinition()
                {
                    DisplayName = "Groups",
                    Description =
                        "Contains collections of Clients, Contacts and Leads",
                    CreateOrder = 5
                };

                View GroupListView = new View()
                {
                    Attributes = new String[]
                    {
                        "Name"
                    },
                    Name = "Groups",
                    Description = "A simple list of Groups"
                };

                Groups.Views = new List<View>();
                Groups.Views.Add(GroupListView);
                Groups.DefaultView = GroupListView;

                Groups.List = new SharePointList
                {
                    Template = "genericList"
                };

                Groups.List.Columns = new List<SharePointColumn>();
                Groups.List.Columns.Add(new SingleLineOfText("Name"));

                schema.Lists.Add(Groups);

                // The four definitions sit in the order added, which is also ascending CreateOrder
                // (1, 2, 4, 5).
                return schema;
            }
        }
    }
}
