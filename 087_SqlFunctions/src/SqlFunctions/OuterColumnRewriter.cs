/*
 * Rewrites column references inside a derived table's own clauses so they point at the alias the
 * derived table has in the outer query. QueryNormalizer uses it when merging the inner WHERE,
 * HAVING, ORDER BY and GROUP BY, and SubQueryColumnRewriter uses it on the inner select expression
 * it substitutes. A reference matching an inner formula column is passed on to a
 * SubQueryColumnRewriter instead.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class OuterColumnRewriter : ExpressionRewriter2
	{
		bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return Matches(expression, parent); }
		EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return Replace(expression, parent); }
		public OuterColumnRewriter(SqlTable a)
		{
			this.table = a;
		}

		/// <summary>
		/// Accepts any SqlGeneralColumn except a wildcard whose parent is a formula column for
		/// which StringUtil2.ch holds with "COUNT"; such a wildcard is left untouched.
		/// </summary>
		public bool Matches(SqlExpression a, SqlExpression b)
		{
			return (!(a is SqlWildcardColumn) || !(b is SqlFormulaColumn) || !StringUtil2.ch("COUNT", ((SqlFormulaColumn)b).GetColumnName())) && a is SqlGeneralColumn;
		}

		public SqlExpression Replace(SqlExpression a, SqlExpression b)
		{
			// When the derived table's query has joins, its columns are returned unchanged.
			if (this.table.GetQuery().GetJoins().Size() > 0)
			{
				return a;
			}
			SqlGeneralColumn SqlGeneralColumn = (SqlGeneralColumn)a;
			// Inside a parent expression the column is only requalified with the derived table's
			// alias, never swapped for a select-list entry.
			if (b != null)
			{
				return new ColumnBuilder().WithExpression(a).WithTable(new SqlTable(this.table.GetAlias())).Build();
			}
			// At top level the column is matched by alias against the inner select list, and the
			// first match wins.
			foreach (SqlColumn SqlColumn in this.table.GetQuery().GetColumns())
			{
				if (StringUtil2.ch(SqlGeneralColumn.GetAlias(), SqlColumn.GetAlias()))
				{
					if (SqlColumn is SqlFormulaColumn)
					{
						// Created on first need and reused for later columns of the same table.
						if (this.subQueryRewriter == null)
						{
							this.subQueryRewriter = new SubQueryColumnRewriter(this.table);
						}
						return SqlRewriteHelpers.RewriteExpression(a, b, this.subQueryRewriter);
					}
					return new ColumnBuilder().WithExpression(SqlColumn).WithTable(new SqlTable(this.table.GetAlias())).Build();
				}
			}
			// With no alias match, the column is simply requalified with the alias.
			return new ColumnBuilder().WithExpression(a).WithTable(new SqlTable(this.table.GetAlias())).Build();
		}

		private readonly SqlTable table;

		private SubQueryColumnRewriter subQueryRewriter;
	}
}
