namespace DataAccess
{
	internal static class SqlCommonTableExpressionNames
	{
		// The explicit column names of a WITH query (ProviderConnection renames a CTE's columns by them): the engine's
		// common table expression is a name over a query and carries none, as 087's WITH tables (ProviderConnection2)
		public static ItemList2<string> GetColumns(this EvdeFen.Sql.SqlCommonTableExpression cte) { return null; }
	}
}
