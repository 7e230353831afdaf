namespace DataAccess
{
	/// <summary>
	/// The "cloudhub" store's catalog of connection properties (StoreRegistry's key "datahubh"). Its own rows are not in this
	/// driver's source; 090's datahubh catalog (its ConnectionPropertyCatalog3) lists the same properties as its synch one, so
	/// this one gives the entries of the synch catalog here, GoogleAnalyticsProperties.
	/// </summary>
	internal sealed class ConnectionPropertyCatalog4 : INameListSource
	{
		// 090's datahubh catalog GetNames: the synch catalog's rows
		public string[] GetNames() { return GoogleAnalyticsProperties.Default.GetNames(); }

		// the shared instance StoreRegistry hands out (as ConnectionPropertyCatalog2/3/5.Instance)
		public static ConnectionPropertyCatalog4 Instance = new ConnectionPropertyCatalog4();
	}
}
