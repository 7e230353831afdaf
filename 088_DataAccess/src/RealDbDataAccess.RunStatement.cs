namespace DataAccess
{
	internal abstract partial class RealDbDataAccess
	{
		// RunStatement under its subclasses' names: RealDbDataAccess runs a text as RunStatement(new SQLQuery(new SqlParser(sql,
		// null, UNKNOWN), 1), null, 0), and SqlServerDataAccess and SqliteProvider (Execute), OracleProvider (ExecuteSql) and
		// MySqlDataAccess (ExecuteQuery), Db2Provider (ExecuteUpdate) and GoogleBigQueryAccess (ExecuteInternal) run their DDL,
		// PRAGMA and MERGE texts in the same form, as statements.
		protected internal void Execute(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) { RunStatement(query, parameters, behavior); }

		protected internal void ExecuteSql(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) { RunStatement(query, parameters, behavior); }

		protected internal void ExecuteUpdate(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) { RunStatement(query, parameters, behavior); }

		protected internal void ExecuteInternal(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) { RunStatement(query, parameters, behavior); }

		protected internal void ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) { RunStatement(query, parameters, behavior); }
	
		// WriteLog under the name Db2Provider and OracleProvider log "The column data type alteration is disabled." by: 087's twins
		// MySqlDataAccess and PostgreSqlProvider write the same line through WriteLog(level, module, text, args).
		protected internal void LogWithModule(int level, EvdeFen.Sql.ILogModule module, string format, params object[] args) { WriteLog(level, module, format, args); }
	}
}
