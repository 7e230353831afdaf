/*
 * Replaces an outer reference to a derived table's select alias with the inner expression behind
 * that alias, ready for the merged query. Matches picks general columns that are unqualified or
 * qualified with the derived table's alias and whose name matches some inner column alias through
 * StringUtil2.ch. Replace finds the first such inner column and passes it through
 * OuterColumnRewriter so its own references carry the alias. It then wraps the result with a table
 * and, at top level only, the outer column's alias.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SubQueryColumnRewriter : ExpressionRewriter2
	{
		bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return Matches(expression, parent); }
		EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return Replace(expression, parent); }
		public SubQueryColumnRewriter(SqlTable b)
		{
			this.table = b;
		}

		public bool Matches(SqlExpression b, SqlExpression c)
		{
			if (!(b is SqlGeneralColumn))
			{
				return false;
			}
			SqlGeneralColumn SqlGeneralColumn = (SqlGeneralColumn)b;
			// A column qualified with a different table's alias belongs to another table and is
			// not touched.
			if (SqlGeneralColumn.GetTable() != null && !StringUtil2.ch(SqlGeneralColumn.GetTable().GetAlias(), this.table.GetAlias()))
			{
				return false;
			}
			foreach (SqlColumn column in this.table.GetQuery().GetColumns())
			{
				if (StringUtil2.ch(((SqlGeneralColumn)b).GetColumnName(), column.GetAlias()))
				{
					return true;
				}
			}
			return false;
		}

		public SqlExpression Replace(SqlExpression b, SqlExpression c)
		{
			if (!(b is SqlGeneralColumn))
			{
				return b;
			}
			SqlGeneralColumn SqlGeneralColumn = (SqlGeneralColumn)b;
			SqlColumn SqlColumn = null;
			foreach (SqlColumn SqlColumn2 in this.table.GetQuery().GetColumns())
			{
				if (StringUtil2.ch(SqlGeneralColumn.GetColumnName(), SqlColumn2.GetAlias()))
				{
					SqlColumn = SqlColumn2;
					break;
				}
			}
			// Without a matching inner column the reference is returned as is, which also covers a
			// call without a prior Matches.
			if (SqlColumn == null)
			{
				return b;
			}
			SqlColumn SqlColumn3 = (SqlColumn)SqlRewriteHelpers.RewriteExpression(SqlColumn, null, new OuterColumnRewriter(this.table));
			SqlGeneralColumn SqlGeneralColumn2 = (SqlGeneralColumn)b;
			SqlTable SqlTable;
			// With inner joins the inner column keeps its own table, since the merged query keeps
			// the inner join chain. Otherwise the outer reference's table is reused.
			if (this.table.GetQuery().GetJoins().Size() > 0)
			{
				SqlTable = SqlColumn.GetTable();
			}
			else
			{
				SqlTable = SqlGeneralColumn2.GetTable();
			}
			string text;
			// The alias is kept only at top level, so a select-list reference keeps its output
			// name; inside a parent expression such as a condition, no alias is added.
			if (c != null)
			{
				text = null;
			}
			else
			{
				text = SqlGeneralColumn.GetAlias();
			}
			return new ColumnBuilder().WithExpression(SqlColumn3).WithTable(SqlTable).WithAlias(text).Build();
		}

		private readonly SqlTable table;
	}
}
