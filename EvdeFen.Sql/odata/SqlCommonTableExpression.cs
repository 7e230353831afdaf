namespace EvdeFen.Sql
{
	/// <summary>
	/// One named query of a WITH clause (a common table expression): the name that the statement's
	/// tables use and the query it stands for. The parser does not read WITH.
	/// </summary>
	public class SqlCommonTableExpression : ISqlCloneable
	{
		private readonly string name;
		private readonly SqlQueryStatement query;

		public SqlCommonTableExpression(string name, SqlQueryStatement query)
		{
			this.name = name;
			this.query = query;
		}

		public string GetName()
		{
			return name;
		}

		public SqlQueryStatement GetQuery()
		{
			return query;
		}

		public object Clone()
		{
			return new SqlCommonTableExpression(name, query == null ? null : (SqlQueryStatement)query.Clone());
		}
	}
}
