namespace DataAccess
{
	// The engine's IDataConnection (087's form, which EvdeFen.Sql compiles) gives the connection property names as its
	// ItemList; the driver's connections keep them in an ItemList2 (their own ListConnectionPropertyNames, which
	// RealDbDataAccess and ProviderHelpers walk by i()) and hand the engine a copy, as 089's connections do
	// (089's src/ODataProvider/DataConnection.PropertyNames.cs).

	internal static class ConnectionPropertyNames
	{
		internal static SqlFunctions.ItemList<string> ToEngine(ItemList2<string> names)
		{
			return names == null ? null : new SqlFunctions.ItemList<string>(names);
		}
	}

	partial class ProviderConnection
	{
		SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
	}

	internal partial class DataConnectionAdapter
	{
		SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
	}

	internal sealed partial class DataSourceQuery
	{
		private sealed partial class ConnectionAdapter
		{
			SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() { return ConnectionPropertyNames.ToEngine(ListConnectionPropertyNames()); }
		}
	}
}
