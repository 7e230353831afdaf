/*
 * Maps a provider family name to a TokenCursor over its connection-property resolver. FindSchema
 * matches the name against ProviderNames, ignoring case under the current culture, and takes the
 * entry at the same position in values. GetResolver turns that entry into a resolver. An unknown
 * name at either step gives null.
 */
using System;

namespace OAuthClient
{
    internal class SchemaRegistry
	{
		public static TokenCursor FindSchema(string C)
		{
            var num = -1;
            // The first match wins. Example: Sync is found at index 3, whose values entry synch
            // selects ConnectionPropertyCatalog2.Instance.
            for (var i = 0; i < ProviderNames.Length; i++)
            {
                if (ProviderNames[i].Equals(C, StringComparison.CurrentCultureIgnoreCase))
                {
                    num = i;
                    break;
                }
            }
            if (num == -1)
            {
                return null;
            }
            ISchemaResolver resolver = GetResolver(values[num]);
            if (resolver == null)
            {
                return null;
            }
            return new TokenCursor(resolver);
        }

		/// <summary>
		/// Compares D ignoring case; a value with no branch returns null, so FindSchema returns
		/// null too.
		/// </summary>
		private static ISchemaResolver GetResolver(string D)
		{
            if ("ado".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyList.Default;
            }
            if ("datahubh".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog3.Instance;
            }
            if ("odatah".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ProviderSettings2.Default;
            }
            if ("synch".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog2.Instance;
            }
            if ("connector".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return PropertyCatalog.Instance;
            }
            if ("xls".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog.Instance;
            }
            if ("rssis".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog4.Instance;
            }
            if ("bt".Equals(D, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog5.Instance;
            }
            return null;
        }

		/// <summary>
		/// ProviderNames and values are parallel arrays of eight entries each, so a new name must
		/// go at the same index in both.
		/// </summary>
		public static readonly string[] 
		   ProviderNames
            = new[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };

        private static readonly string[] 
			values
            = new[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };
    }
}
