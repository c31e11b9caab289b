/*
 * Describes a lookup column and turns it into a Graph column definition. The constructor fills the
 * name, type, group and lookup list name. GetColumnDefinition then copies the base settings and
 * ListId, PrimaryLookupColumnId and ColumnName into the result.
 */
using Microsoft.Graph;

namespace CYRAREX.Shared
{
    public class Lookup : SharePointColumn
    {
        public Lookup() { }

        /// <summary>
        /// Sets ColumnType to "Lookup" and Value to an empty string. ListId and
        /// PrimaryLookupColumnId stay null until they are assigned.
        /// </summary>
        public Lookup(string columnName, string lookupListName)
        {
            Name = columnName;
            ColumnType = "Lookup";
            ColumnGroup = "Custom Columns";
            Value = "";
            LookupListName = lookupListName;
        }   
        public bool AllowMultipleValues { get; set; }
        public bool AllowUnlimitedLength { get; set; }
        public string ColumnName { get; set; }
        public string ListId { get; set; }
        public string LookupColumnName { get; set; }
        public string LookupListName { get; set; }
        public string PrimaryLookupColumnId { get; set; }

        /// <summary>
        /// Unlike DateAndTime, this copies Id. The nested lookup takes the ColumnName property
        /// rather than Name, so the two can differ.
        /// </summary>
        public override Microsoft.Graph.Models.ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                Id = Id,
                ColumnGroup = ColumnGroup,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Hidden = Hidden,
                Required = Required,
                EnforceUniqueValues = EnforceUniqueValues,
                ReadOnly = ReadOnly,
                Indexed = Indexed,
                Lookup = new Microsoft.Graph.Models.LookupColumn
                {
                    ListId = ListId,
                    PrimaryLookupColumnId = PrimaryLookupColumnId,
                    ColumnName = ColumnName
                }
            };
        }
    }
}
