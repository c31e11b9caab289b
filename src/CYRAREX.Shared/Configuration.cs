/*
 * Shared settings object that raises OnChange whenever ThisSchema is replaced or UpdateSchema is
 * called. Edits made inside the current schema never pass the setter, so callers invoke
 * UpdateSchema afterwards.
 */
using System;
using Binaron.Serializer;
using static Binaron.Serializer.BinaronConvert;
using File = System.IO.File;

namespace CYRAREX.Shared
{
    public class Configuration
    {
        public event Action OnChange;

        private void NotifyStateChanged() => OnChange?.Invoke();

        private CYRAREXSchema _thisSchema;

        public string CRMSiteId { get; set; }

        /// <summary>
        /// The true flag makes any use of this property a compile-time error rather than a warning.
        /// </summary>
        [Obsolete("Please use the Schema in the configuration instead",true)] public string LeadsListId { get; set; }

        public CYRAREXSchema ThisSchema
        {
            get => _thisSchema;
            set
            {
                _thisSchema = value;
                NotifyStateChanged();
            }
        }

        public void UpdateSchema()
        {
            NotifyStateChanged();
        }
    }
}
