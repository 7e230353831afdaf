namespace DataAccess
{
	// 087's ISwitchNotifier, the fourth interface of 087's ClusterConnection (ClusterDataConnection's twin): nothing is called through it.
	internal interface gqX
	{
	}

	// The engine's IDataConnection gives the names as its ItemList; the wrappers keep their ItemList2 form and hand the engine
	// a copy, as ProviderConnection and DataConnectionAdapter do (ConnectionPropertyNames.ga14b.cs).
	internal partial class ClusterDataConnection
	{
		SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
	}

	internal partial class DataConnectionWrapper
	{
		SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
	}

	public partial class ItemList2<T>
	{
		// The engine's list (an inner host's ListConnectionPropertyNames through IDataConnection) as the driver's list, a copy,
		// beside the List<T> conversions of ItemList2.cs: the wrappers return their inner host's names so.
		public static implicit operator ItemList2<T>(SqlFunctions.ItemList<T> d) { return d == null ? null : new ItemList2<T>(d); }
	}
}
