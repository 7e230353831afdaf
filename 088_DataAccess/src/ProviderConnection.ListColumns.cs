namespace DataAccess
{
	partial class ProviderConnection
	{
		// CacheReplicator reads a source table's columns (catalog, schema, table, true): ListColumnsWithOptions, the one member of that shape.
		public ColumnInfoCollection S(string catalog, string schema, string table, bool includeHidden) => ListColumnsWithOptions(catalog, schema, table, includeHidden);
	}
}
