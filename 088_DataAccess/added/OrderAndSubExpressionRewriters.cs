using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The StrExprOrderBy rewrite (StrExprOrderByRule): an ORDER BY term that evaluates to a constant text orders
	/// nothing and is dropped. A term naming a select column by its alias stands for that column's expression when
	/// exactly one column matches (a wildcard column matches any alias) and it can be evaluated; otherwise the term
	/// is kept. The engine's Connect twin is 087's StringOrderSpecFilter.
	/// </summary>
	internal sealed class StrExprOrderByRewriter : SqlModifier
	{
		private sealed class AliasMatcher : ISqlElementComparable<SqlColumn>
		{
			private readonly string alias;

			public AliasMatcher(string alias)
			{
				this.alias = alias;
			}

			public int CompareTo(SqlColumn other)
			{
				if (other == null)
				{
					return -1;
				}
				return StringUtil.Iq(alias, other.GetAlias()) || other is SqlWildcardColumn ? 0 : -1;
			}
		}

		protected override SqlOrderSpec Visit(SqlOrderSpec orderBy)
		{
			SqlExpression expr = orderBy.GetExpr();
			if (expr is SqlGeneralColumn)
			{
				SqlCollection<SqlColumn> matches = new SqlCollection<SqlColumn>();
				SqlUtilities.FetchElement<SqlColumn>(_statement.GetColumns(), matches, new AliasMatcher(((SqlGeneralColumn)expr).GetAlias()));
				if (matches.Size() != 1 || !matches.Get(0).IsEvaluatable())
				{
					return orderBy;
				}
				expr = matches.Get(0).GetExpr();
			}
			if (expr.IsEvaluatable() && expr.Evaluate().GetValueType() == SqlValueType.STRING)
			{
				return null;
			}
			return orderBy;
		}
	}

	/// <summary>
	/// The WrapSubExpr rewrite (WrapSubExpressionRule): a sub-query standing as an expression in the select list
	/// becomes a sub-query column named after its SQL text. The engine's Connect twin is 087's SubQueryColumnWrapper.
	/// </summary>
	internal sealed class WrapSubExpressionRewriter : SqlModifier
	{
		protected override SqlExpression Visit(SqlExpression expr)
		{
			if (expr is SqlSubQueryExpression && _clause == CLAUSE_TYPE.COLUMNS)
			{
				SqlSubQueryExpression subQuery = (SqlSubQueryExpression)expr;
				return new SqlSubQueryColumn(SqlBuilder.CreateBuilder().Build(subQuery.GetQuery()), false, subQuery);
			}
			return base.Visit(expr);
		}
	}
}
