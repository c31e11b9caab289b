/*
 * Models SharePoint column kinds that each turn into a Microsoft Graph ColumnDefinition. The base
 * class builds a text column from Name, and Currency overrides this to build a currency column
 * carrying its locale, which its constructor sets to en-AU. Location, YesNo, PersonorGroup,
 * Hyperlink and Image add nothing, so they produce text columns.
 */
using Microsoft.Graph;

namespace CYRAREX.Shared
{
    /// <summary>
    /// Describes a SharePoint field, see official documentation https://docs.microsoft.com/en-us/sharepoint/dev/general-development/field-and-content-type-schema-xml-reference 
    /// </summary>
    public class SharePointField
    {
        public string FormatString { get
            {
                return "";
            } }
        public string Name { get; set; }
        /// <summary>
        /// Virtual so a subclass can pick a different column type. Name is copied into the
        /// definition unchanged, even when it is null.
        /// </summary>
        public virtual ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                Name = Name,
                Text = new TextColumn()
            };
        }
    }

    public class Location : SharePointField
    {

    }

    public class YesNo : SharePointField
    {

    }

    /// <summary>
    /// Contact https://docs.microsoft.com/en-us/sharepoint/dev/schema/a-guide-to-field-types-in-sharepoint-2013
    /// </summary>
    public class PersonorGroup : SharePointField
    {

    }    
    

    public class Hyperlink : SharePointField
    {

    }

    public class Currency : SharePointField
    {
        public string locale {get;set;}
        public decimal Value { get; set; }
        /// <summary>
        /// Only the locale reaches the column definition. Value is kept on the object but not read
        /// by GetColumnDefinition.
        /// </summary>
        public Currency(decimal value)
        {
            locale = "en-AU";
            Value = value;
        }

        public override ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                Name = Name,
                Currency = new CurrencyColumn
                {
                    Locale = locale
                }
            };
        }
    }

    public class Image : SharePointField
    {

    }
}
