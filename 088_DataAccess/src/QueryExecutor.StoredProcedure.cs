using EvdeFen.Sql;

namespace DataAccess
{
	// ExecSpTableFunction's calls on its StoredProcedureStatement; 087's twin (Dcs.cs) makes the same calls as
	// Initialize(Connection), SetParser, SetCommandTimeout(1), RefreshTable, ExecuteQuery2(parameters).
	internal abstract partial class QueryExecutor
	{
		public void J(ProviderConnection connection) => Attach(connection);
		public void XOF(SqlParser query) => SetParser(query);
		// 087's SetCommandTimeout sets the field that 088 keeps as Timeout (read beside IsStoredProcedure in ModifyQuery): SetTimeout.
		public void k(int timeout) => SetTimeout(timeout);
		public void ZP() => RefreshTable();
		public IResultSet XOP(QueryParameterCollection parameters) => Execute(parameters);
		// CacheStatementExecutor's flag under which the sys_connection permission is checked: Initialized, as ivg (QueryExecutor.Names.cs) and 087's MDTable's IsInitialized.
		protected internal bool RequirePermission { get { return Initialized; } set { Initialized = value; } }
	}
}
