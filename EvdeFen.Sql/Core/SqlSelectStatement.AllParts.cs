namespace EvdeFen.Sql
{
	public partial class SqlSelectStatement
	{
		/// <summary>The SELECT made of all its parts with its FROM tables given as GetTables gives them (088's WildcardExpander
		/// rebuilds a statement from another's GetTables()); the tables are taken as SetTables takes them.</summary>
		public SqlSelectStatement(SqlCollection<SqlColumn> columns, SqlConditionNode having, SqlConditionNode criteria, SqlCollection<SqlOrderSpec> orderBy, SqlCollection<SqlExpression> groupBy, bool eachGroupBy, SqlCollection<SqlTable> tables, SqlCollection<SqlValueExpression> parameterList, bool fromLast, SqlExpression limitExpr, SqlExpression offsetExpr, bool distinct, Dialect dialectProcessor)
			: this(columns, having, criteria, orderBy, groupBy, eachGroupBy, (SqlTable)null, parameterList, fromLast, limitExpr, offsetExpr, distinct, dialectProcessor)
		{
			SetTables(tables);
		}
	}
}
