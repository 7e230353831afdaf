namespace DataAccess
{
	/// <summary>
	/// The engine's statement kinds under the names 088's statement dispatch calls (StatementFactory in DataAccess.AggregatesAndModifiers.cs,
	/// the handlers of System.Data.EvdeFen.GoogleAnalytics.StatementHandlers.cs, QueryExecutionBase): files that name the engine's types in
	/// full and so do not see EvdeFen.Sql's own extensions (SqlParserStatementKinds, SqlStatementJoins) reach them here.
	/// </summary>
	internal static class SqlParserKinds
	{
		// CREATE VIEW handler, ScopeIdentityHandler's operation name (087's Statement.cs asks the same at the same place).
		public static EvdeFen.Sql.SqlCreateViewStatement GetCreateView(this EvdeFen.Sql.SqlParser parser) => EvdeFen.Sql.SqlParserStatementKinds.GetCreateView(parser);

		// As GetCreateView (087's Statement.cs).
		public static EvdeFen.Sql.SqlAlterViewStatement GetAlterView(this EvdeFen.Sql.SqlParser parser) => EvdeFen.Sql.SqlParserStatementKinds.GetAlterView(parser);

		// QueryExecutionBase's autocache test (087's zJD.cs at the same place).
		public static EvdeFen.Sql.SqlGetDeletedStatement GetGetDeleted(this EvdeFen.Sql.SqlParser parser) => EvdeFen.Sql.SqlParserStatementKinds.GetGetDeleted(parser);

		// StatementFactory's MERGE branch: the parsed statement as the engine's SqlMergeStatement, as GetDrop/GetCache read theirs.
		public static EvdeFen.Sql.SqlMergeStatement GetMerge(this EvdeFen.Sql.SqlParser parser) => parser.GetStatement() as EvdeFen.Sql.SqlMergeStatement;

		// StatementFactory and CacheTableStatement.cs's checker (087's CacheChecker, 087_SqlFunctions/src/SqlFunctions/CacheChecker.Dependencies.cs, reads it the same way).
		public static EvdeFen.Sql.SqlCheckCacheStatement GetCheckCache(this EvdeFen.Sql.SqlParser parser) => parser.GetStatement() as EvdeFen.Sql.SqlCheckCacheStatement;

		// StatementFactory's COMMIT branch: the engine has no commit statement class, only the kind StatementType.COMMIT.
		public static EvdeFen.Sql.SqlStatement GetCommit(this EvdeFen.Sql.SqlParser parser) => parser.GetStatementType() == EvdeFen.Sql.StatementType.COMMIT ? parser.GetStatement() : null;

		// QueryExecutionBase's nullable override (087's zJD.cs: SetNullableOverride(parser.GetStatement().IsJoinQuery())).
		public static bool IsJoinQuery(this EvdeFen.Sql.SqlStatement statement) => EvdeFen.Sql.SqlStatementJoins.IsJoinQuery(statement);

		// ScopeIdentityHandler: 087's Statement.cs resolves SCOPE_IDENTITY by GetFunction where the interface names it ResolveFunction.
		public static EvdeFen.Sql.IFunction GetFunction(this EvdeFen.Sql.IFunctionResolver resolver, EvdeFen.Sql.SqlFormulaColumn formula) => resolver.ResolveFunction(formula);
	}

	internal partial class GroupedDictionary<TKey, TValue>
	{
		// PredicateMap.PruneEmpty (QueryPlanner.cs): "when every column would be removed" compares the removed count with x(), the map's size.
		public int x() => Count;
	}
}
