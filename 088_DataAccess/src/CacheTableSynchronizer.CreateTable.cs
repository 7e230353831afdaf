using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class CacheTableSynchronizer
	{
		// TempTableInsertWriter: "The temporary table {0} was created." after V(table, columns, settings): CreateTable, the one member of that shape.
		protected internal SqlTable V(SqlTable table, ColumnInfo[] columns, ConnectionSettings settings) => CreateTable(table, columns, settings);
		// TempTableInsertWriter's "schema alignment against the old columns": SyncSchema(table, columns, existing, settings).
		protected internal bool n(SqlTable table, ColumnInfo[] columns, ColumnInfo[] existing, ConnectionSettings settings) => SyncSchema(table, columns, existing, settings);
	}
}
