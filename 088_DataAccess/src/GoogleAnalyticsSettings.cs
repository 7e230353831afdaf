namespace DataAccess
{
	/// <summary>
	/// The "rssis" store's catalog of connection properties. Its own rows are not in this driver's source; in 090 the rssis
	/// catalog (ConnectionPropertyCatalog4) holds the bt catalog's properties but two, so this one gives the entries of the bt
	/// catalog here, ConnectionPropertyCatalog5.
	/// </summary>
	internal sealed class GoogleAnalyticsSettings : INameListSource
	{
		// 090's rssis catalog GetNames: the nearest catalog's (bt) rows
		public string[] GetNames() { return ConnectionPropertyCatalog5.Instance.GetNames(); }

		// the shared instance StoreRegistry hands out (as ConnectionPropertyCatalog2/3/5.Instance)
		public static GoogleAnalyticsSettings Instance = new GoogleAnalyticsSettings();
	}
}
