// What the OData driver knows of itself: its product and provider
// names, and j(name), the provider settings (RealDB, Version, Edition, DefaultLocation, ...) that
// the driver reads by name. No part holds the resource these settings came from: the table starts
// empty, so each setting reads as null (its default) until the driver sets it.
using System.Collections.Generic;

namespace ODataProvider {
    internal static partial class ProviderInfo {
        public const string ProductName = "OData";
        public const string ProviderName = "OData";

        private static readonly Dictionary<string, string> settings = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>The edition that the driver's sessions run as (the provider setting Edition).</summary>
        public static string kfi {
            get { return j("Edition"); }
        }

        public static string Configuration {
            get { return kfi; }
        }

        public static string j(string name) {
            string value;
            lock (settings) return settings.TryGetValue(name, out value) ? value : null;
        }
    }
}
