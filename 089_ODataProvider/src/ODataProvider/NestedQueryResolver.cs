/*
 * Replaces outer references to a nested query's output columns with the inner expressions they
 * name. MatchesColumn accepts a general column that is unqualified or qualified by the resolver's
 * alias and whose name matches an inner column alias. RewriteColumn finds that inner column and
 * rebases it through a BaseTableResolver on the same table. It then attaches a table and alias
 * chosen from the inner query's shape.
 */
using EvdeFen.Sql;

namespace ODataProvider {
	internal sealed class NestedQueryResolver : ExpressionMatcherBase
	{
		private readonly SqlTable table;

		public NestedQueryResolver(SqlTable table)
		{
			this.table = table;
		}

		public override bool Matches(SqlExpression e, SqlExpression p) { return MatchesColumn(e, p); }
		public override SqlExpression Rewrite(SqlExpression e, SqlExpression p) { return RewriteColumn(e, p); }
		public bool MatchesColumn(SqlExpression expression, SqlExpression parent)
		{
			if (!(expression is SqlGeneralColumn))
			{
				return false;
			}
			SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
			if (sqlGeneralColumn.GetTable() != null && !StringUtil.TL(sqlGeneralColumn.GetTable().GetAlias(), this.table.GetAlias()))
			{
				return false;
			}
			foreach (SqlColumn sqlColumn in this.table.GetQuery().GetColumns())
			{
				if (StringUtil.TL(sqlGeneralColumn.GetColumnName(), sqlColumn.GetAlias()))
				{
					return true;
				}
			}
			return false;
		}

		public SqlExpression RewriteColumn(SqlExpression expression, SqlExpression parent)
		{
			if (!(expression is SqlGeneralColumn))
			{
				return expression;
			}
			SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
			SqlColumn sqlColumn = null;
			SqlQueryStatement query = this.table.GetQuery();
			foreach (SqlColumn sqlColumn2 in query.GetColumns())
			{
				if (StringUtil.TL(sqlGeneralColumn.GetColumnName(), sqlColumn2.GetAlias()))
				{
					sqlColumn = sqlColumn2;
					break;
				}
			}
			if (sqlColumn == null)
			{
				// A name that matches no inner alias is returned unchanged.
				return expression;
			}
			SqlColumn sqlColumn3 = (SqlColumn)ExpressionRewriter.H(sqlColumn, null, new BaseTableResolver(this.table));
			SqlTable sqlTable;
			// With inner joins, the inner column's own table is kept. Otherwise an outer qualifier
			// becomes a table with the inner table's catalog, schema and name and the outer alias.
			// For example, x.total over (SELECT amount AS total FROM orders) x becomes amount on
			// orders aliased x.
			if (query.GetJoins().Size() > 0)
			{
				sqlTable = sqlColumn.GetTable();
			}
			else
			{
				sqlTable = ((SqlGeneralColumn)expression).GetTable();
				if (sqlTable != null)
				{
					SqlTable table = query.GetTable();
					sqlTable = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(sqlTable.GetAlias()).Build();
				}
			}
			// The outer alias survives only for a top-level column and is dropped inside another
			// expression.
			string alias = (parent == null) ? sqlGeneralColumn.GetAlias() : null;
			return new ColumnRefBuilder().l(sqlColumn3).P(sqlTable).t(alias).P();
		}
	}
}
