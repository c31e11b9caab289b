/*
 * Holds SPSiteCreate, a request body whose DisplayName is written to JSON as "displayName" by
 * Newtonsoft.Json.
 */
using System.IO;
using Binaron.Serializer;
using Binaron.Serializer.CustomObject;
using Microsoft.Graph;
using Newtonsoft.Json;
using File = System.IO.File;

namespace CYRAREX.Shared
{
    public static class Classes
    {
        public class SPSiteCreate
        {
            [JsonProperty("displayName")] public string DisplayName { get; set; }
        }
    }
}
