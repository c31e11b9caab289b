/*
 * Groups a SharePoint list's metadata with two ways of describing columns: ready-made Graph
 * ColumnDefinitions and SharePointField objects, each of which can produce one through
 * GetColumnDefinition.
 */
using Microsoft.Graph;
using System.Collections.Generic;

namespace CYRAREX.Shared
{
    public class SharePointItem
    {
        public string DisplayName { get; set; }
        public string ColumnGroup { get; set; }

        public bool EnforceUniqueValues { get; set; }
        public bool Hidden { get; set; }
        public string Id { get; set; }
        public List<ColumnDefinition> Columns { get; set; }
        public string Name { get; set; }
        public List<SharePointField> Fields {get;set;}
    }
}
