namespace DataAccess
{
	// The callers' names of ResultSetState's members (JarProfileReader.cs, not partial), by the calls' shapes.
	internal static class ResultSetStateNames
	{
		// BatchOperationManager reads the rows the statement just stored.
		public static ItemList2<ConnectionProperties2> GetRows(this ResultSetState state) => state.GetLastResults();
		// StatementFactory's hand-over of the executed table, parser and wrapped result set: Capture.
		public static void OnExecuted(this ResultSetState state, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.IResultSet results) => state.Capture(table, parser, results);
	}
}
