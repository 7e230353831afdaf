namespace DataAccess
{
	internal static class ResultSetStateCapture
	{
		// Capture under the name CacheQueryStatement.WrapResultSet and QueryExecutor3.WrapResultSet call it by
		public static void T(this ResultSetState state, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.IResultSet results) => state.Capture(table, parser, results);
	}
}
