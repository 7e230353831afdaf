namespace DataAccess
{
	// The names LastResultInfoTable calls on BulkRowsTable and ResultSetState (neither partial), by the calls' shapes.
	internal static class LastResultInfoNames
	{
		// BulkRowsTable.GetResultColumns: the five status columns and the extra ones, the columns of sys_lastresultinfo
		public static ItemList2<EvdeFen.Sql.ColumnInfo> J(this BulkRowsTable table) => table.GetResultColumns();
		// ResultSetState.LoadLastResults: the last results, else those stored in the LastResultInfo table
		public static ItemList2<ConnectionProperties2> l(this ResultSetState state) => state.LoadLastResults();
	}
}
