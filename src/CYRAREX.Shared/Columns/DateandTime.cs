/*
 * Describes a date-and-time column and maps its settings onto a Microsoft Graph ColumnDefinition,
 * copying the shared column properties and putting the display and format choices in its DateTime
 * facet.
 */
using Microsoft.Graph;
namespace CYRAREX.Shared
{
    public class DateandTime : SharePointColumn
    {
        /// <summary>
        /// Sets no defaults here, so DisplayAs and Format stay null until assigned.
        /// </summary>
        public DateandTime()
        {
        }
        public string DisplayAs { get; set; }
        public string Format { get; set; }
        /// <summary>
        /// Defaults to friendly display of both date and time, in the Custom Columns group.
        /// </summary>
        public DateandTime(string columnName)
        {
            DisplayAs = "friendly";
            Format = "dateTime";
            this.Name = columnName;
            this.ColumnGroup = "Custom Columns";
        }
        public override ColumnDefinition GetColumnDefinition()
        {
            return new ColumnDefinition
            {
                ColumnGroup = this.ColumnGroup,
                Name = this.Name,
                DisplayName = this.DisplayName,
                Description = this.Description,
                Hidden = this.Hidden,
                Required = this.Required,
                EnforceUniqueValues = this.EnforceUniqueValues,
                ReadOnly = this.ReadOnly,
                Indexed = this.Indexed,
                DateTime = new DateTimeColumn()
                {
                    DisplayAs = this.DisplayAs,
                    Format = this.Format
                }
            };
        }
    }
}
