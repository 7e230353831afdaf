namespace DataAccess
{
	internal static partial class TypeNames
	{
		// TypeNames.k(catalog, schema, table): the driver's sys_ tables, which DataAccess.AggregatesAndModifiers hands to DataSourceQuery as ProviderConnection routes them to its system tables
		public static bool IsDataSourceTable(string catalog, string schema, string tableName) => k(catalog, schema, tableName);
	}

	internal partial class ProviderConnection
	{
		// IsConnected: an executor's table is resolved at once on a live connection, else only when it needs none (bit 2 of its flags), as GoogleAnalyticsCommand resolves it again after opening
		public bool ResolveOnCreate() => IsConnected();
	}
}
