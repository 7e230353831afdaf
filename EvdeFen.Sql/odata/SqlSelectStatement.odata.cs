namespace EvdeFen.Sql
{
	/// <summary>
	/// A SELECT made of all its parts at once, as the OData driver's DistinctRewriter makes its nested query, and the
	/// parameters that the statement was made with (the engine's parser binds parameters by name when it evaluates
	/// and fills no list, so a parsed statement's list is empty).
	/// </summary>
	public partial class SqlSelectStatement
	{
		private SqlCollection<SqlValueExpression> parameterList = new SqlCollection<SqlValueExpression>();

		public SqlSelectStatement(SqlCollection<SqlColumn> columns, SqlConditionNode having, SqlConditionNode criteria, SqlCollection<SqlOrderSpec> orderBy, SqlCollection<SqlExpression> groupBy, bool eachGroupBy, SqlTable table, SqlCollection<SqlValueExpression> parameterList, bool fromLast, SqlExpression limitExpr, SqlExpression offsetExpr, bool distinct, Dialect dialectProcessor)
			: this(dialectProcessor)
		{
			SetColumns(columns);
			SetHavingClause(having);
			SetCriteria(criteria);
			SetOrderBy(orderBy);
			SetGroupByClause(groupBy, eachGroupBy);
			SetTable(table);
			this.parameterList = parameterList ?? new SqlCollection<SqlValueExpression>();
			SetFromLast(fromLast);
			SetLimitExpr(limitExpr);
			SetOffsetExpr(offsetExpr);
			SetDistinct(distinct);
		}

		public SqlCollection<SqlValueExpression> GetParameterList()
		{
			return parameterList;
		}
	}
}
