namespace DataAccess
{
	partial class PseudoTableMetadataAccess
	{
		// BulkRowsTable.ReadRows returns this table's rows: GetTableRows.
		public ConnectionProperties2[] f(EvdeFen.Sql.SqlTable table) => GetTableRows(table);
		// BulkRowsTable.OpenReader wraps the table's ColumnMap (not created when absent) in a RowSetReader: GetTable(table, create).
		public ColumnMap D(EvdeFen.Sql.SqlTable table, bool create) => GetTable(table, create);
		// BulkRowsTable.DropTable drops the routed table's map: RemoveTable(map).
		public bool V(ColumnMap map) => RemoveTable(map);
		// CacheSettings2.ReleaseAll releases the local tables beside the other connections: ClearTables.
		public void D() => ClearTables();
	}
}
