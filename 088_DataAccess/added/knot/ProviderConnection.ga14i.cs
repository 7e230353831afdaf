namespace DataAccess
{
	partial class ProviderConnection
	{
		// CacheReplicator reads a source table's columns (catalog, schema, table, true): ListColumnsWithOptions, the one member of that shape.
		public ColumnInfoCollection S(string catalog, string schema, string table, bool includeHidden) => ListColumnsWithOptions(catalog, schema, table, includeHidden);
		// The input parser of the values InsertCommand2 bulk-inserts: ColumnValueConverter(ry(), rN(), ...) takes it second, as ValueConverter.GetParser takes GetTraceSink.
		public CoreTypeConverter rN() => GetTraceSink();
	}
}
