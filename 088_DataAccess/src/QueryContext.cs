namespace DataAccess
{
	/// <summary>
	/// QueryContext (EvaluationContext, its alias): the engine's query executor as a data access of the connection's
	/// chain, which the sub-queries look for along the chain (SubQueryValueExpression) and the pushed joins and sliced
	/// queries run on: 087's IDataSession (ssl.cs; its implementer is 087's ExecModel, whose twin is DataAccessBase3
	/// (DataAccessBase3.cs)), as 089's ExecutionScope, under 088's callers' names, each paired by its arguments and result:
	/// B CreateJoin, t Compile (the root statement, the parser, null at every call, the conditions), I ExecuteReader (089's
	/// Execute), ys GetContext (the connection, which StatementOperationAnalyzer takes as its IConnectionHost), yO RunQuery,
	/// yG GetAccess (the access of a semi-join), yX Submit and yj GetStatistics (its QueryOptionsBase). ExecuteQuery is
	/// IDataAccess's own. GetOptions is yj too and GetFetchLimit its -1 field, GetMaxRows: 089's twin SubQueryValueSet reads
	/// its page limit at the same place as Vx().j(), its GetStatistics' -1 field (QueryOptions.ShortNames.cs).
	/// </summary>
	internal interface QueryContext : EvdeFen.Sql.IDataAccess
	{
		IJoinSession B(EvdeFen.Sql.SqlStatement statement, IQueryContext context, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType);

		FormulaQuery t(FormulaQuery root, EvdeFen.Sql.SqlParser parser, object unsettled, ConditionBatch conditions);

		EvdeFen.Sql.IResultSet I(FormulaQuery query, int behavior, bool evaluate);

		IConnectionHost ys();

		EvdeFen.Sql.IQueryEvaluationResult yO(EvdeFen.Sql.SQLQuery query);

		EvdeFen.Sql.IDataAccess yG();

		void yX(FormulaQuery query);

		QueryOptionsBase yj();
	}

	internal static class QueryContextNames
	{
		public static QueryOptionsBase GetOptions(this QueryContext context) { return context.yj(); }

		public static int GetFetchLimit(this QueryOptionsBase options) { return options.GetMaxRows(); }
	}
}
