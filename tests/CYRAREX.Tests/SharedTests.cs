/*
 * Tests CYRAREX.Shared without any server. The tests cover the default schema's lists and views, a
 * round trip through the Base64 helpers, and importing Graph column definitions into the column
 * classes. They also cover refusing a definition of another kind, exporting each column class back
 * to a Graph definition, and Configuration's change event.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYRAREX.Shared;
using Newtonsoft.Json;
using EmailAddress = CYRAREX.Shared.EmailAddress;

namespace CYRAREX.Tests
{
    public class SharedTests
    {
        [Fact]
        public void DefaultSchemaHoldsTheFourListsWithViewsOfTheirOwnColumns()
        {
            CYRAREXSchema schema = CYRAREXSchemaOperations.DefaultSchema;

            // The order matters: ItemListTests uses Lists[0] as Contacts.
            Assert.Equal(new[] { "Contacts", "Clients", "Leads", "Groups" }, schema.Lists.Select(a => a.DisplayName));
            foreach (SharePointListDefinition list in schema.Lists)
            {
                // Each default view must be one of the list's own views and name only columns that
                // the list has.
                Assert.Contains(list.DefaultView, list.Views);
                Assert.All(list.DefaultView.Attributes, attribute => Assert.Contains(attribute, list.List.Columns.Select(a => a.Name)));
            }
        }

        [Fact]
        public void SchemaSavedAsBase64ReadsBackWithEachColumnInItsOwnClass()
        {
            CYRAREXSchema schema = CYRAREXSchemaOperations.DefaultSchema;
            ((SingleLineOfText)schema.Lists[0].List.Columns[0]).MaxLength = 100;

            // The text from WriteToBinaryFile is handed straight to ReadFromBase64Data.
            CYRAREXSchema read = Helpers.ReadFromBase64Data<CYRAREXSchema>(Helpers.WriteToBinaryFile(schema));

            // Comparing the JSON text of both schemas checks every public value without relying on
            // Equals.
            Assert.Equal(JsonConvert.SerializeObject(schema), JsonConvert.SerializeObject(read));
            // The JSON comparison does not show the class of each column, so the runtime types are
            // compared one by one, in order.
            Assert.Equal(schema.Lists.SelectMany(a => a.List.Columns).Select(a => a.GetType()), read.Lists.SelectMany(a => a.List.Columns).Select(a => a.GetType()));
            // Lists[1] is Clients. Leaving out its SingleLineOfText columns leaves these five
            // classes in their declared order.
            Assert.Equal(new[] { typeof(EmailAddress), typeof(Number), typeof(MultipleLinesOfText), typeof(PhoneNumber), typeof(Lookup) },
                read.Lists[1].List.Columns.Select(a => a.GetType()).Where(a => a != typeof(SingleLineOfText)));
        }

        [Fact]
        public void GraphColumnsImportIntoTheSchemasColumnClasses()
        {
            // One TextColumn serves both the Title and Notes imports, and each import is checked
            // on the setting it keeps.
            TextColumn text = new TextColumn { MaxLength = 100, AllowMultipleLines = true, LinesForEditing = 6, TextType = "richText" };

            Assert.Equal(100, Helpers.ProcessTextColumn(new ColumnDefinition { Name = "Title", Text = text }).MaxLength);
            Assert.Equal(6, Helpers.ProcessMultiLineColumn(new ColumnDefinition { Name = "Notes", Text = text }).LinesForEditing);
            Assert.Equal(9, Helpers.ProcessNumberColumn(new ColumnDefinition { Name = "Amount", Number = new NumberColumn { Maximum = 9 } }).Maximum);
            Assert.Equal("groupsOnly", Helpers.ProcessPersonOrGroupColumn(new ColumnDefinition { PersonOrGroup = new PersonOrGroupColumn { ChooseFromType = "groupsOnly" } }).ChooseFromType);
            Assert.Equal("dateOnly", Helpers.ProcessDateandTimeColumn(new ColumnDefinition { DateTime = new DateTimeColumn { Format = "dateOnly" } }).Format);
            Assert.Equal("Done", Helpers.ProcessBooleanColumn(new ColumnDefinition { Name = "Done", Boolean = new BooleanColumn() }).Name);
            Assert.Equal(new[] { "A", "B" }, Helpers.ProcessChoiceColumn(new ColumnDefinition { Choice = new ChoiceColumn { Choices = new List<string> { "A", "B" } } }).Choices);
            // The Graph ColumnName arrives as LookupColumnName.
            Lookup lookup = Helpers.ProcessLookupColumn(new ColumnDefinition { Lookup = new LookupColumn { ListId = "contacts", ColumnName = "Title" } });
            Assert.Equal(("contacts", "Title"), (lookup.ListId, lookup.LookupColumnName));
        }

        [Fact]
        public void GraphColumnsOfAnotherKindAreRefused()
        {
            // A plain text definition fits none of the kinds below, so each import must throw
            // InvalidDataException.
            ColumnDefinition text = new ColumnDefinition { Name = "Title", Text = new TextColumn() };

            // The multi-line import gets a number definition instead of the text one, since text
            // is the kind it accepts.
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessMultiLineColumn(new ColumnDefinition { Number = new NumberColumn() }));
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessNumberColumn(text));
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessPersonOrGroupColumn(text));
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessDateandTimeColumn(text));
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessBooleanColumn(text));
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessChoiceColumn(text));
            Assert.Throws<InvalidDataException>(() => Helpers.ProcessLookupColumn(text));
        }

        [Fact]
        public void ColumnClassesExportTheirGraphColumnDefinitions()
        {
            // A single line of text exports with a MaxLength of 255 when none is set.
            Assert.Equal(255, new SingleLineOfText("Title").GetColumnDefinition().Text.MaxLength);
            TextColumn notes = new MultipleLinesOfText("Notes").GetColumnDefinition().Text;
            // A multiple-lines column exports as a text column that allows multiple lines, with
            // four lines for editing by default.
            Assert.Equal((true, 4), (notes.AllowMultipleLines, notes.LinesForEditing));
            Assert.Equal("Email", new EmailAddress("Email").GetColumnDefinition().Name);
            Assert.NotNull(new PhoneNumber("Phone").GetColumnDefinition().Text);
            Assert.Equal("automatic", new Number("Amount").GetColumnDefinition().Number.DecimalPlaces);
            ColumnDefinition fee = new Number("Fee") { Minimum = 0, Maximum = 100, Description = "Fee in dollars", Required = true }.GetColumnDefinition();
            // The casts give the expected tuple the same nullable element types as the actual one,
            // so Assert.Equal compares like with like.
            Assert.Equal(((double?)0, (double?)100, "Fee in dollars", (bool?)true), (fee.Number.Minimum, fee.Number.Maximum, fee.Description, fee.Required));
            Assert.Equal("peopleOnly", new PersonOrGroup("Owner").GetColumnDefinition().PersonOrGroup.ChooseFromType);
            Assert.Equal("dateTime", new DateAndTime("Closed").GetColumnDefinition().DateTime.Format);
            // DateAndTime and DateandTime are separate classes, and each is checked on its own
            // setting.
            Assert.Equal("friendly", new DateandTime("Closed").GetColumnDefinition().DateTime.DisplayAs);
            ColumnDefinition done = new Boolean("Done") { Required = true }.GetColumnDefinition();
            // The name given to the constructor also becomes DisplayName, and a boolean column
            // must export a Boolean part.
            Assert.Equal(("Done", (bool?)true, true), (done.DisplayName, done.Required, done.Boolean != null));
            Assert.Equal(3, new Choice("Stage").GetColumnDefinition().Choice.Choices.Count);
            Assert.Equal("Contact", new Lookup("Contact", "Contacts") { ColumnName = "Title" }.GetColumnDefinition().Name);
            // Currency is built from a decimal, with Name set afterwards.
            Assert.Equal("en-AU", new Currency(5m) { Name = "Value" }.GetColumnDefinition().Currency.Locale);
            // A plain SharePointField exports as a text column.
            Assert.NotNull(new SharePointField { Name = "Notes" }.GetColumnDefinition().Text);
        }

        [Fact]
        public void ConfigurationRaisesOnChangeWhenItsSchemaChanges()
        {
            Configuration configuration = new Configuration { CRMSiteId = "site" };
            int changes = 0;
            configuration.OnChange += () => changes++;

            configuration.ThisSchema = CYRAREXSchemaOperations.DefaultSchema;
            configuration.UpdateSchema();

            // The assignment and UpdateSchema together are expected to raise OnChange twice.
            Assert.Equal(2, changes);
            // The assigned default schema is the one kept.
            Assert.Equal("Default Schema", configuration.ThisSchema.Name);
        }
    }
}
