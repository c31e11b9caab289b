/*
 * Defines the in-memory model of a CRM schema: a schema holds list definitions, each with views
 * and a SharePointList whose Columns are SharePointColumn subclasses for text, number, person,
 * boolean and choice columns. Each column subclass keeps its type-specific settings and overrides
 * GetColumnDefinition to build a Microsoft Graph ColumnDefinition, copying the shared flags plus
 * one facet object such as TextColumn or NumberColumn. Columns is typed as the base class, so
 * Binaron needs the provider and factory pair defined here. When writing, the provider tags each
 * column with its runtime type name; when reading, the factory turns that name back into the
 * matching subclass.
 */
using System;
using System.Collections.Generic;
using Binaron.Serializer.CustomObject;
using Microsoft.Graph;

namespace CYRAREX.Shared
{
    /// <summary>
    /// Root of the schema graph; CYRAREXSchemaOperations.DefaultSchema builds a filled-in example
    /// of it.
    /// </summary>
    public class CYRAREXSchema
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Not initialized here, so a new CYRAREXSchema has a null Lists until a caller assigns
        /// one, as DefaultSchema does before its first Add.
        /// </summary>
        public List<SharePointListDefinition> Lists { get; set; }
    }

    public class View
    {
        /// <summary>
        /// Holds column names as plain strings; in DefaultSchema each entry matches the Name of a
        /// column in the same list, e.g. "LookupContact" in the Clients view is the Name of the
        /// Lookup column.
        /// </summary>
        public string[] Attributes { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class SharePointListDefinition
    {
        /// <summary>
        /// Only LookupLinkedLists is created here, so Add on it works on a fresh instance, while
        /// Views, DefaultView and List stay null until assigned.
        /// </summary>
        public SharePointListDefinition()
        {
            LookupLinkedLists = new List<SharePointListDefinition>();
        }
        public string Id { get; set; }
        /// <summary>
        /// DefaultSchema gives Contacts 1 and Clients 2; the Clients lookup column and
        /// LookupLinkedLists both refer to Contacts, which carries the lower value.
        /// </summary>
        public int CreateOrder { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string WebUrl { get; set; }
        /// <summary>
        /// In DefaultSchema this is the same View instance that was added to Views, not a separate
        /// copy.
        /// </summary>
        public View DefaultView { get; set; }
        public List<View> Views { get; set; }

        public SharePointList List { get; set; }

        /// <summary>
        /// Holds other definitions by reference; in DefaultSchema Clients holds the very Contacts
        /// object that also sits in schema.Lists.
        /// </summary>
        public List<SharePointListDefinition> LookupLinkedLists { get; set; }
    }

    /// <summary>
    /// Registered in Helpers.WriteToBinaryFile for values declared as SharePointColumn; for a
    /// PhoneNumber column it yields "PhoneNumber", the key SharePointColumnFactory switches on when
    /// reading.
    /// </summary>
    public class SharePointColumnProvider : CustomObjectIdentifierProvider<SharePointColumn>
    {
        public override object GetIdentifier(Type objectType)
        {
            // Type.Name has no namespace, so renaming a subclass changes its identifier, and data
            // written under the old name no longer matches its case in the factory switch.
            return objectType.Name;
        }
    }

    public class SharePointColumnFactory : CustomObjectFactory<SharePointColumn>
    {
        /// <summary>
        /// Registered in Helpers.ReadFromBase64Data; the identifier is the type-name string
        /// produced by SharePointColumnProvider, and each case uses a parameterless constructor,
        /// which sets nothing beyond field and property defaults.
        /// </summary>
        public override object Create(object identifier)
        {
            // "as string" yields null for a non-string identifier, and null matches no case, so it
            // falls to default.
            switch (identifier as string)
            {
                case "SingleLineOfText":
                    return new SingleLineOfText();

                case "MultipleLinesOfText":
                    return new MultipleLinesOfText();

                case "PhoneNumber":
                    return new PhoneNumber();

                case "EmailAddress":
                    return new EmailAddress();

                case "Number":
                    return new Number();

                case "PersonOrGroup":
                    return new PersonOrGroup();

                case "DateAndTime":
                    return new DateAndTime();

                case "Boolean":
                    return new Boolean();

                case "Choice":
                    return new Choice();

                case "Lookup":
                    return new Lookup();

                // Any name not listed, including "SharePointColumn" itself, yields a plain base
                // instance, so values that exist only on an unlisted subclass have nowhere to go.
                default:
                    return new SharePointColumn();
            }
        }
    }

    public class SharePointList
    {
        public bool ContentTypesEnabled { get; set; }
        public bool Hidden { get; set; }
        public string Template { get; set; }

        /// <summary>
        /// Declared as the base type so one list can mix column subclasses; this is why
        /// serialization goes through the provider and factory above.
        /// </summary>
        public List<SharePointColumn> Columns { get; set; }
    }

    /// <summary>
    /// ColumnType is a free string set by subclass constructors ("Text", "Number", "PersonOrGroup")
    /// and is separate from the runtime type name the serializer records.
    /// </summary>
    public class SharePointColumn
    {
        public SharePointColumn()
        {
        }

        public string ColumnType { get; set; }

        public string ColumnGroup { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public bool EnforceUniqueValues { get; set; }

        public bool Hidden { get; set; }

        /// <summary>
        /// Text constructors set this to "" and Number(string) to "0"; no GetColumnDefinition
        /// override here passes it into the Graph definition.
        /// </summary>
        public string Value { get; set; }

        public string Id { get; set; }

        public bool Indexed { get; set; }

        public string Name { get; set; }

        public bool ReadOnly { get; set; }

        public bool Required { get; set; }

        /// <summary>
        /// The base returns null, so a plain SharePointColumn, such as one the factory builds for
        /// an unknown name, gives callers a null definition to handle.
        /// </summary>
        public virtual ColumnDefinition GetColumnDefinition()
        {
            return null;
        }
    }

    public class SingleLineOfText : SharePointColumn
    {
        /// <summary>
        /// A public field rather than a property, with default 255 under either constructor;
        /// Helpers.ProcessTextColumn overwrites it from the Graph column.
        /// </summary>
        public int MaxLength = 255;
        public string TextType { get; set; } = "Plain";

        public SingleLineOfText()
        {
        }

        /// <summary>
        /// Named constructor used by DefaultSchema: ColumnType "Text", group "Custom Columns", one
        /// editing line and empty Value; DisplayName stays null.
        /// </summary>
        public SingleLineOfText(string columnName)
        {
            Name = columnName;
            ColumnType = "Text";
            ColumnGroup = "Custom Columns";
            AllowMultipleLines = false;
            AppendChangesToExistingText = false;
            LinesForEditing = 1;
            Value = "";
        }

        public bool AllowMultipleLines { get; set; }

        public bool AppendChangesToExistingText { get; set; }

        public int LinesForEditing { get; set; }


        /// <summary>
        /// Copies the shared flags and Id and packs the text settings into a TextColumn facet; Text
        /// is the only facet set, which is what makes the result a text column.
        /// </summary>
        public override ColumnDefinition GetColumnDefinition()
        {
            ColumnDefinition column = new ColumnDefinition
            {
                ColumnGroup = ColumnGroup,
                Id = Id,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Text = new TextColumn()
                {
                    AllowMultipleLines = AllowMultipleLines,
                    AppendChangesToExistingText = AppendChangesToExistingText,
                    LinesForEditing = LinesForEditing,
                    MaxLength = MaxLength,
                    TextType = TextType
                }
            };

            return column;
        }
    }

    /// <summary>
    /// Has the same settings and defaults as SingleLineOfText and also yields a Graph TextColumn;
    /// as a separate type it is written as "PhoneNumber" and rebuilt as PhoneNumber by the factory.
    /// </summary>
    public class PhoneNumber : SharePointColumn
    {
        public int MaxLength = 255;
        public string TextType { get; set; } = "Plain";

        public PhoneNumber()
        {
        }

        public PhoneNumber(string ColumnName)
        {
            Name = ColumnName;
            ColumnType = "Text";
            ColumnGroup = "Custom Columns";
            AllowMultipleLines = false;
            AppendChangesToExistingText = false;
            LinesForEditing = 1;
            Value = "";
        }

        public bool AllowMultipleLines { get; set; }

        public bool AppendChangesToExistingText { get; set; }

        public int LinesForEditing { get; set; }

        public override ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Text = new TextColumn()
                {
                    AllowMultipleLines = AllowMultipleLines,
                    AppendChangesToExistingText = AppendChangesToExistingText,
                    LinesForEditing = LinesForEditing,
                    MaxLength = MaxLength,
                    TextType = TextType
                }
            };
        }
    }

    /// <summary>
    /// Same shape and defaults as PhoneNumber; it serializes under "EmailAddress" but still maps to
    /// a plain Graph TextColumn.
    /// </summary>
    public class EmailAddress : SharePointColumn
    {
        public int MaxLength = 255;
        public string TextType { get; set; } = "Plain";

        public EmailAddress()
        {
        }

        public EmailAddress(string ColumnName)
        {
            Name = ColumnName;
            ColumnType = "Text";
            ColumnGroup = "Custom Columns";
            AllowMultipleLines = false;
            AppendChangesToExistingText = false;
            LinesForEditing = 1;
            Value = "";
        }

        public bool AllowMultipleLines { get; set; }

        public bool AppendChangesToExistingText { get; set; }

        public int LinesForEditing { get; set; }

        public override ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Text = new TextColumn()
                {
                    AllowMultipleLines = AllowMultipleLines,
                    AppendChangesToExistingText = AppendChangesToExistingText,
                    LinesForEditing = LinesForEditing,
                    MaxLength = MaxLength,
                    TextType = TextType
                }
            };
        }
    }

    public class MultipleLinesOfText : SharePointColumn
    {
        /// <summary>
        /// Defaults to 4096 instead of the 255 used by the single-line types.
        /// </summary>
        public int MaxLength = 4096;
        public string TextType { get; set; } = "Plain";

        public MultipleLinesOfText()
        {
        }

        /// <summary>
        /// Differs from the single-line constructors only in AllowMultipleLines true and four
        /// editing lines.
        /// </summary>
        public MultipleLinesOfText(string ColumnName)
        {
            Name = ColumnName;
            ColumnType = "Text";
            ColumnGroup = "Custom Columns";
            AllowMultipleLines = true;
            AppendChangesToExistingText = false;
            LinesForEditing = 4;
            Value = "";
        }

        public bool AllowMultipleLines { get; set; }

        public bool AppendChangesToExistingText { get; set; }

        public int LinesForEditing { get; set; }

        public override ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Text = new TextColumn()
                {
                    AllowMultipleLines = AllowMultipleLines,
                    AppendChangesToExistingText = AppendChangesToExistingText,
                    LinesForEditing = LinesForEditing,
                    MaxLength = MaxLength,
                    TextType = TextType
                }
            };
        }
    }

    public class Number : SharePointColumn
    {
        public Number()
        {
        }

        /// <summary>
        /// Named constructor sets DecimalPlaces "automatic", Value "0" and bounds spanning every
        /// finite double.
        /// </summary>
        public Number(string ColumnName)
        {
            Name = ColumnName;
            ColumnType = "Number";
            ColumnGroup = "Custom Columns";
            DecimalPlaces = "automatic";
            Maximum = Double.MaxValue;
            // Double.MinValue is the most negative finite double (about -1.797E+308), not the
            // smallest positive value, so together with MaxValue the default range is all finite
            // doubles.
            Minimum = Double.MinValue;
            Value = "0";
        }

        public string DecimalPlaces { get; set; }

        public string DisplayAs { get; set; }

        public double? Maximum { get; set; }

        public double? Minimum { get; set; }

        /// <summary>
        /// Passes DecimalPlaces, DisplayAs and the nullable bounds through unchanged; DisplayAs
        /// stays null when built with the named constructor.
        /// </summary>
        public override ColumnDefinition GetColumnDefinition()
        {
            ColumnDefinition column = new ColumnDefinition
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Number = new NumberColumn()
                {
                    DecimalPlaces = DecimalPlaces,
                    DisplayAs = DisplayAs,
                    Minimum = Minimum,
                    Maximum = Maximum
                }
            };

            return column;
        }
    }

    public class PersonOrGroup : SharePointColumn
    {
        public PersonOrGroup()
        {
        }

        public bool AllowMultipleSelection { get; set; }
        public string ChooseFromType { get; set; }

        public string DisplayAs { get; set; }


        /// <summary>
        /// Defaults to a single selection limited to people, shown as name with presence.
        /// </summary>
        public PersonOrGroup(string columnName)
        {
            Name = columnName;
            ColumnType = "PersonOrGroup";
            AllowMultipleSelection = false;
            ChooseFromType = "peopleOnly";
            DisplayAs = "nameWithPresence";
            ColumnGroup = "Custom Columns";
        }

        public override ColumnDefinition GetColumnDefinition()
        {
            ColumnDefinition column = new ColumnDefinition()
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                PersonOrGroup = new PersonOrGroupColumn()
                {
                    DisplayAs = DisplayAs,
                    AllowMultipleSelection = AllowMultipleSelection,
                    ChooseFromType = ChooseFromType
                }
            };

            return column;
        }
    }

    /// <summary>
    /// Inside namespace CYRAREX.Shared the name Boolean resolves to this class rather than
    /// System.Boolean, because types in the enclosing namespace take precedence over using
    /// directives; the bool keyword still means System.Boolean.
    /// </summary>
    public class Boolean : SharePointColumn
    {
        public Boolean()
        {
        }

        /// <summary>
        /// Not read by GetColumnDefinition, which builds an empty BooleanColumn.
        /// </summary>
        public string Choice { get; set; }

        public Boolean(string columnName)
        {
            Name = columnName;
            ColumnGroup = "CustomColumns";
            DisplayName = columnName;
        }

        /// <summary>
        /// BooleanColumn carries no settings; its presence alone marks the Graph definition as a
        /// boolean column.
        /// </summary>
        public override ColumnDefinition GetColumnDefinition()
        {
            ColumnDefinition column = new ColumnDefinition()
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Boolean = new BooleanColumn()
            };

            return column;
        }
    }

    public class Choice : SharePointColumn
    {
        public Choice()
        {
        }

        public bool AllowTextEntry { get; set; }

        public List<string> Choices { get; set; }
        public string DisplayAs { get; set; }

        /// <summary>
        /// Seeds three placeholder options shown as a drop-down; ColumnGroup is not set, so it
        /// stays null.
        /// </summary>
        public Choice(string columnName)
        {
            DisplayName = columnName;
            Name = columnName;
            Choices = new List<string>
            {
                "Choice 1",
                "Choice 2",
                "Choice 3"
            };
            DisplayAs = "dropDownMenu";
            AllowTextEntry = false;
        }

        /// <summary>
        /// Choices is handed over as the same List reference, so later changes to this column's
        /// list also show up in the returned ChoiceColumn.
        /// </summary>
        public override ColumnDefinition GetColumnDefinition()
        {
            ColumnDefinition column = new ColumnDefinition()
            {
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Choice = new ChoiceColumn()
                {
                    AllowTextEntry = AllowTextEntry,
                    Choices = Choices,
                    DisplayAs = DisplayAs
                }
            };

            return column;
        }
    }
}
