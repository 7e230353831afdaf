/*
 * Maps a public store name to a property catalog through two parallel arrays: FindStore finds the
 * name's index in StoreNames, takes the internal key at that index in storeKeys, resolves it with
 * GetSource and wraps the result in a new RowReader.
 */
using System;

namespace DataAccess
{
    internal class StoreRegistry
    {
        public static readonly string[] StoreNames = new string[8] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };

        /// <summary>
        /// Index-aligned with StoreNames, so reordering one array without the other pairs names
        /// with the wrong catalogs; for example "cloudhub" at index 1 maps to "datahubh" and so to
        /// ConnectionPropertyCatalog4.Instance.
        /// </summary>
        private static readonly string[] storeKeys = new string[8] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

        public static RowReader FindStore(string a)
        {
            int num = -1;
            INameListSource source;
            for (int i = 0; i < StoreNames.Length; i++)
            {
                // Culture-aware, case-ignoring match; a null name never equals any entry, so it
                // leaves num at -1 and returns null.
                if (StoreNames[i].Equals(a, StringComparison.CurrentCultureIgnoreCase))
                {
                    num = i;
                    break;
                }
            }
            if (num == -1)
            {
                return null;
            }
            source = GetSource(storeKeys[num]);
            // Only reached for a key with no branch in GetSource; each of the eight current keys
            // has one.
            if (source == null)
            {
                return null;
            }
            return new RowReader(source);
        }

        private static INameListSource GetSource(string a)
        {
            // Each key returns a static Instance or Default member of a catalog class; unknown
            // keys fall through to null.
            if ("ado".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog3.Instance;
            }
            if ("datahubh".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog4.Instance;
            }
            if ("odatah".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog.Default;
            }
            if ("synch".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return GoogleAnalyticsProperties.Default;
            }
            if ("connector".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionProperties.Instance;
            }
            if ("xls".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog2.Instance;
            }
            if ("rssis".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return GoogleAnalyticsSettings.Instance;
            }
            if ("bt".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog5.Instance;
            }
            return null;
        }
    }
}
