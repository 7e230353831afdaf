namespace SqlFunctions
{
	/// <summary>The statement's parameters under the names AdoConnectionBase and MultipleResultSet call (v before the query
	/// runs, n handed to ExecuteQuery2): SetParameters and GetParameters, the only members of SqlStatementExecutor with those
	/// parameters and results.</summary>
	internal abstract partial class SqlStatementExecutor
	{
		public void v(EvdeFen.Sql.QueryParameterCollection list) { this.SetParameters(list); }

		public EvdeFen.Sql.QueryParameterCollection n() { return this.GetParameters(); }
	}
}
