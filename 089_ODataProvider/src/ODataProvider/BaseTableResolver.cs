/*
 * Rebases a column taken from a nested query's select list onto that query's alias while the
 * nested query is merged into its parent. Matches accepts general columns. RewriteColumn looks a
 * column up by alias among the inner columns. It hands formula columns to a NestedQueryResolver
 * for the same table and rebuilds other columns with a table made from the alias.
 */
using EvdeFen.Sql;

namespace ODataProvider {
	internal sealed class BaseTableResolver : ExpressionMatcherBase
	{
		private readonly SqlTable table;
		private NestedQueryResolver nestedResolver;

		public BaseTableResolver(SqlTable table)
		{
			this.table = table;
		}

		public override bool Matches(SqlExpression e, SqlExpression p) { return MatchesColumn(e, p); }
		public override SqlExpression Rewrite(SqlExpression e, SqlExpression p) { return RewriteColumn(e, p); }
		public bool MatchesColumn(SqlExpression expression, SqlExpression parent)
		{
			// A wildcard whose parent formula column name is tested against COUNT by StringUtil.TL
			// is excluded. Every other general column matches.
			return (!(expression is SqlWildcardColumn) || !(parent is SqlFormulaColumn) || !StringUtil.TL("COUNT", (parent as SqlFormulaColumn).GetColumnName())) && expression is SqlGeneralColumn;
		}

		public SqlExpression RewriteColumn(SqlExpression expression, SqlExpression parent)
		{
			// When the inner query has joins, it keeps its own qualifiers, so the column is
			// returned unchanged.
			if (this.table.GetQuery().GetJoins().Size() > 0)
			{
				return expression;
			}
			SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
			string alias = this.table.GetAlias();
			// Inside another expression the column is only requalified with the alias table. The
			// alias lookup below applies only to top-level columns.
			if (parent != null)
			{
				return new ColumnRefBuilder().l(expression).P(SqlTable.CreateBuilder(alias).Build()).P();
			}
			foreach (SqlColumn sqlColumn in this.table.GetQuery().GetColumns())
			{
				if (StringUtil.TL(sqlGeneralColumn.GetAlias(), sqlColumn.GetAlias()))
				{
					if (sqlColumn is SqlFormulaColumn)
					{
						// The resolver is created on the first formula match and reused for every
						// later one.
						if (this.nestedResolver == null)
						{
							this.nestedResolver = new NestedQueryResolver(this.table);
						}
						return ExpressionRewriter.H(expression, parent, this.nestedResolver);
					}
					return new ColumnRefBuilder().l(sqlColumn).P(SqlTable.CreateBuilder(alias).Build()).P();
				}
			}
			return new ColumnRefBuilder().l(expression).P(SqlTable.CreateBuilder(alias).Build()).P();
		}
	}
}
