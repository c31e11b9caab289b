/*
 * Describes a date-and-time column and turns it into a Microsoft Graph column definition. The
 * shared column settings come from the SharePointColumn base, and this class adds only how the
 * value is shown and what format it has.
 */
using Newtonsoft.Json;
using System;

namespace CYRAREX.Shared
{
		public class DateAndTime : SharePointColumn
		{
				public DateAndTime() { }

				public string DisplayAs { get; set; }

				public string Format
				{
						get;
						set;
				}

				/// <summary>
				/// Sets DisplayAs to "friendly", Format to "dateTime" and the group to "Custom
				/// Columns"; the parameterless constructor leaves DisplayAs and Format null.
				/// </summary>
				public DateAndTime(string columnName)
				{
                    DisplayAs = "friendly";
                    Format = "dateTime";
                    Name = columnName;
                    ColumnGroup = "Custom Columns";
                }

				/// <summary>
				/// Builds a new definition on each call, copying the base settings and nesting
				/// DisplayAs and Format in a DateTimeColumn.
				/// </summary>
				public override Microsoft.Graph.Models.ColumnDefinition GetColumnDefinition()
				{
						return new Microsoft.Graph.Models.ColumnDefinition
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
								DateTime = new Microsoft.Graph.Models.DateTimeColumn
								{
										DisplayAs = DisplayAs,
										Format = Format
								}
						};
				}
		}
}
