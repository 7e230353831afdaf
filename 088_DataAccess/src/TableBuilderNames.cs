namespace DataAccess
{
	// DirectInsertWriter's/TempTableInsertWriter's short names of ITableBuilder's members (DataAccess.StructsAndInterfaces.cs), by the calls' shapes:
	// the base table, the selected columns, the table name logged, the caller's transaction, the batch DataTable.
	internal static class TableBuilderNames
	{
		public static void Qu(this ITableBuilder builder, EvdeFen.Sql.SqlTable table) => builder.AddTable(table);
		public static void QW(this ITableBuilder builder, EvdeFen.Sql.ColumnInfo[] columns) => builder.SetColumns(columns);
		public static string rA(this ITableBuilder builder) => builder.GetTableName();
		public static void QL(this ITableBuilder builder, System.Data.Common.DbTransaction transaction) => builder.SetTransaction(transaction);
		public static void Qc(this ITableBuilder builder, System.Data.DataTable table) => builder.LoadTable(table);
	}
}
