namespace EvdeFen.Sql
{
	/// <summary>
	/// Builders of the tables that stand for a nested join or a nested query, as the OData driver's
	/// table collection (NestedTableMatcher) copies them: the same nested part under the alias set.
	/// </summary>
	public partial class SqlTable
	{
		public static SqlNestedTableBuilder CreateNestedJoinBuilder(SqlTable nestedJoin)
		{
			return new SqlNestedTableBuilder(nestedJoin, null);
		}

		public static SqlNestedTableBuilder CreateNestedQueryBuilder(SqlQueryStatement query)
		{
			return new SqlNestedTableBuilder(null, query);
		}
	}

	public class SqlNestedTableBuilder
	{
		private readonly SqlTable nestedJoin;
		private readonly SqlQueryStatement query;
		private string alias;

		public SqlNestedTableBuilder(SqlTable nestedJoin, SqlQueryStatement query)
		{
			this.nestedJoin = nestedJoin;
			this.query = query;
		}

		public SqlNestedTableBuilder SetAlias(string alias)
		{
			this.alias = alias;
			return this;
		}

		public SqlTable Build()
		{
			return query != null ? new SqlTable(query, alias) : new SqlTable(nestedJoin, alias);
		}
	}
}
