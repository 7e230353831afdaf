namespace DataAccess
{
	// 087's ISwitchNotifier, the fourth interface of 087's ClusterConnection (ClusterDataConnection's twin): nothing is called through it.
	internal interface ISwitchNotifier
	{
	}

	// The engine's IDataConnection gives the names as its ItemList; the wrappers keep their ItemList2 form and hand the engine
	// a copy, as ProviderConnection and DataConnectionAdapter do (ConnectionPropertyNames.cs).
	internal partial class ClusterDataConnection
	{
		SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
	}

	internal partial class DataConnectionWrapper
	{
		SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
	}

	// The inner host's names come back as the engine's list; the ItemList2 conversion (FunctionRegistry.cs) makes the copy
	// the wrappers return.
}
