/*
 * Flattens a SELECT whose FROM table, or a table joined to it, is a derived table by merging the
 * inner query into the outer one. Apply first visits nested queries so inner levels are already
 * normalized, then gathers the outer clauses into a ClauseSet. MergeSubQuery rewrites and extends
 * that set for each derived table that can be merged, and the set is written back to the statement
 * at the end. EnsureMergeable throws when a merge is unsupported: for the FROM table this ends
 * Apply, but for a joined table the error is recorded and the table is skipped.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class QueryNormalizer : ChainedNormalizer
	{
		public QueryNormalizer(ChainedNormalizer c, IList<Exception> d) : base(c, d)
		{
		}

		public override void Apply(SqlStatement c, IDataMetadata d)
		{
			// Statements that are not queries are left alone; a union is normalized one side at a
			// time.
			if (!(c is SqlQueryStatement))
			{
				return;
			}
			if (c is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement)c).GetLeft(), d);
				Apply(((SqlSelectUnionStatement)c).GetRight(), d);
				return;
			}
			SqlQueryStatement SqlQueryStatement = (SqlQueryStatement)c;
			// Nested queries are normalized first, so a derived table's body is already flat when
			// it is merged here.
			NestedQueryVisitor visitor = new NestedQueryVisitor(this, base.Errors, d);
			SqlQueryStatement.Accept(visitor);
			SqlTable Table = SqlQueryStatement.GetTable();
			if (Table == null)
			{
				return;
			}
			// Pivoted tables are never merged.
			if (Table.GetPivot() != null)
			{
				return;
			}
			QueryNormalizer.ClauseSet clauses;
			// All outer clauses are gathered in one ClauseSet that MergeSubQuery edits; the
			// statement is only written to at the end.
			clauses = QueryNormalizer.ClauseSet.FromSelect((SqlSelectStatement)SqlQueryStatement);
			SqlTable SqlTable;
			if (Table.IsNestedQueryTable())
			{
				// Not caught, so an unsupported FROM derived table ends Apply before the statement
				// is changed.
				QueryNormalizer.EnsureMergeable(SqlQueryStatement, Table.GetQuery());
				if (Table.GetQuery().GetTable() == null)
				{
					// A FROM-less inner query gets a placeholder table, since MergeSubQuery reads
					// catalog, schema and name from the inner table.
					Table.GetQuery().SetTable(new SqlTable("NO_TABLE_QUERY_TABLE"));
				}
				SqlTable SqlTable2 = MergeSubQuery(clauses, Table.GetQuery(), Table.GetAlias());
				// The merged table takes over the derived table's join chain. Each join condition
				// is then rewritten so references to the derived table's select aliases become the
				// inner expressions.
				if (Table.HasJoin())
				{
					SubQueryColumnRewriter rewriter = new SubQueryColumnRewriter(new SqlTable(Table.GetQuery(), Table.GetAlias()));
					Table = SqlRewriteHelpers.AddJoin(SqlTable2, Table.GetJoin().GetTable(), Table.GetJoin().GetJoinType(), Table.GetJoin().HasOuter(), Table.GetJoin().IsEach(), Table.GetJoin().GetCondition());
					SqlTable SqlTable3 = Table;
					// The walk reads the next join from the original join table, while ReplaceJoin
					// applies each rebuilt join to the current chain.
					while (SqlTable3.HasJoin())
					{
						SqlJoin SqlJoin = SqlTable3.GetJoin();
						SqlConditionNode SqlConditionNode = (SqlConditionNode)SqlRewriteHelpers.RewriteExpression(SqlJoin.GetCondition(), null, rewriter);
						SqlJoin SqlJoin2 = new SqlJoin(SqlJoin.GetJoinType(), SqlJoin.GetTable(), SqlConditionNode, SqlJoin.IsEach(), SqlJoin.HasOuter());
						Table = SqlRewriteHelpers.ReplaceJoin(Table, SqlJoin, SqlJoin2);
						SqlTable3 = SqlJoin.GetTable();
					}
				}
				else
				{
					Table = SqlTable2;
				}
			}
			SqlTable = Table;
			// A second pass merges joined derived tables whose query has no joins; the first join
			// table examined is the one after the FROM table.
			while (SqlTable.HasJoin())
			{
				SqlJoin SqlJoin3 = SqlTable.GetJoin();
				SqlTable = SqlJoin3.GetTable();
				if (SqlTable.IsNestedQueryTable() && !SqlJoin3.GetTable().GetQuery().IsJoinQuery())
				{
					try
					{
						QueryNormalizer.EnsureMergeable(SqlQueryStatement, SqlJoin3.GetTable().GetQuery());
					}
					catch (Exception ex)
					{
						base.Errors.Add(ex);
						// The unsupported join is left as it was, and the loop goes on from the
						// already advanced table.
						continue;
					}
					SqlTable SqlTable4 = MergeSubQuery(clauses, SqlTable.GetQuery(), SqlJoin3.GetTable().GetAlias());
					if (SqlTable.HasJoin())
					{
						// The merged table inherits the joins that followed the derived table.
						SqlTable4 = SqlRewriteHelpers.AddJoin(SqlTable4, SqlTable.GetJoin().GetTable(), SqlTable.GetJoin().GetJoinType(), SqlTable.GetJoin().HasOuter(), SqlTable.GetJoin().IsEach(), SqlTable.GetJoin().GetCondition());
					}
					// The join's condition is rewritten against the derived table's select aliases
					// before the join is rebuilt around the merged table.
					SqlConditionNode SqlConditionNode2 = (SqlConditionNode)SqlRewriteHelpers.RewriteExpression(SqlJoin3.GetCondition(), null, new SubQueryColumnRewriter(new SqlTable(SqlTable.GetQuery(), SqlTable.GetAlias())));
					SqlJoin SqlJoin5 = new SqlJoin(SqlJoin3.GetJoinType(), SqlTable4, SqlConditionNode2, SqlJoin3.IsEach(), SqlJoin3.HasOuter());
					Table = SqlRewriteHelpers.ReplaceJoin(Table, SqlJoin3, SqlJoin5);
				}
			}
			// All clause changes take effect here, together with the rebuilt table chain.
			SqlQueryStatement.SetTable(Table);
			SqlQueryStatement.SetColumns(clauses.Columns);
			((SqlSelectStatement)SqlQueryStatement).SetHavingClause(clauses.HavingClause);
			SqlQueryStatement.SetCriteria(clauses.WhereClause);
			SqlQueryStatement.SetOrderBy(clauses.OrderByList);
			((SqlSelectStatement)SqlQueryStatement).SetGroupByClause(clauses.GroupByList, SqlQueryStatement.GetEachGroupBy());
			SqlQueryStatement.SetLimitExpr(clauses.LimitExpr);
			SqlQueryStatement.SetOffsetExpr(clauses.OffsetExpr);
		}

		/// <summary>
		/// Merges inner query d, aliased e, into clause set c and returns the table that replaces
		/// the derived table. The outer clauses are rewritten through inner aliases first; the
		/// inner clauses are then requalified and added.
		/// </summary>
		private SqlTable MergeSubQuery(QueryNormalizer.ClauseSet c, SqlQueryStatement d, string e)
		{
			// When the inner select aggregates, outer WHERE conditions act on aggregated values
			// and so move into HAVING. For example, outer WHERE total > 10 over inner SUM(x) AS
			// total ends up in HAVING with total rewritten to the inner SUM(x).
			if (QueryAnalyzer.ContainsAggregate(d.GetColumns()))
			{
				c.HavingClause = (SqlConditionNode)SqlRewriteHelpers.CombineConditions(c.HavingClause, c.WhereClause);
				c.WhereClause = null;
			}
			int num = c.Columns.Size();
			SubQueryColumnRewriter rewriter = new SubQueryColumnRewriter(new SqlTable(d, e));
			for (int i = 0; i < num; i++)
			{
				SqlColumn SqlColumn = c.Columns.Get(i);
				// Only non-wildcard columns that are unqualified or qualified with e are
				// rewritten; columns of other joined tables keep their form.
				if (!(SqlColumn is SqlWildcardColumn) && (SqlColumn.GetTable() == null || StringUtil2.ch(SqlColumn.GetTable().GetAlias(), e)))
				{
					SqlColumn SqlColumn2 = (SqlColumn)SqlRewriteHelpers.RewriteExpression(SqlColumn, null, rewriter);
					c.Columns.Set(i, SqlColumn2);
				}
			}
			OuterColumnRewriter outerRewriter = new OuterColumnRewriter(new SqlTable(d, e));
			// The outer WHERE is first rewritten through inner aliases and then combined with the
			// inner WHERE, which is requalified with e.
			c.WhereClause = (SqlConditionNode)SqlRewriteHelpers.RewriteExpression(c.WhereClause, null, rewriter);
			c.WhereClause = (SqlConditionNode)SqlRewriteHelpers.CombineConditions(c.WhereClause, SqlRewriteHelpers.RewriteExpression(d.GetCriteria(), null, outerRewriter));
			c.HavingClause = (SqlConditionNode)SqlRewriteHelpers.RewriteExpression(c.HavingClause, null, rewriter);
			c.HavingClause = (SqlConditionNode)SqlRewriteHelpers.CombineConditions(c.HavingClause, SqlRewriteHelpers.RewriteExpression(((SqlSelectStatement)d).GetHavingClause(), null, outerRewriter));
			for (int j = 0; j < c.OrderByList.Size(); j++)
			{
				SqlOrderSpec SqlOrderSpec = c.OrderByList.Get(j);
				SqlExpression SqlExpression = SqlOrderSpec.GetExpr();
				if (SqlExpression is SqlGeneralColumn)
				{
					SqlColumn SqlColumn3 = (SqlColumn)SqlRewriteHelpers.RewriteExpression(SqlExpression, null, rewriter);
					// Reference comparison: only entries the rewriter actually changed are
					// rebuilt. An alias carried over from the inner column is reapplied through
					// WithAliasAndDistinct with false.
					if (SqlColumn3 != SqlExpression)
					{
						if (SqlColumn3.HasAlias())
						{
							SqlColumn3 = (SqlColumn)new ColumnBuilder().WithExpression(SqlColumn3).WithAliasAndDistinct(SqlColumn3.GetAlias(), false).Build();
						}
						SqlOrderSpec = new SqlOrderSpec(SqlColumn3, SqlOrderSpec.GetOrder(), SqlOrderSpec.IsNullsFirst(), SqlOrderSpec.HasNulls());
						c.OrderByList.Set(j, SqlOrderSpec);
					}
				}
			}
			// Inner ORDER BY keys are appended after the outer ones.
			for (int k = 0; k < d.GetOrderBy().Size(); k++)
			{
				SqlOrderSpec SqlOrderSpec2 = d.GetOrderBy().Get(k);
				SqlExpression SqlExpression2 = SqlRewriteHelpers.RewriteExpression(SqlOrderSpec2.GetExpr(), null, outerRewriter);
				if (SqlExpression2 != SqlOrderSpec2.GetExpr())
				{
					SqlOrderSpec2 = new SqlOrderSpec(SqlExpression2, SqlOrderSpec2.GetOrder(), SqlOrderSpec2.IsNullsFirst(), SqlOrderSpec2.HasNulls());
				}
				c.OrderByList.Add(SqlOrderSpec2);
			}
			for (int l = 0; l < c.GroupByList.Size(); l++)
			{
				SqlExpression SqlExpression3 = c.GroupByList.Get(l);
				SqlExpression SqlExpression4 = SqlRewriteHelpers.RewriteExpression(SqlExpression3, null, rewriter);
				if (SqlExpression4 != SqlExpression3)
				{
					if (SqlExpression4 is SqlColumn && ((SqlColumn)SqlExpression4).HasAlias())
					{
						c.GroupByList.Set(l, new ColumnBuilder().WithExpression(SqlExpression4).WithAliasAndDistinct(((SqlColumn)SqlExpression4).GetAlias(), false).Build());
					}
					else
					{
						c.GroupByList.Set(l, SqlExpression4);
					}
				}
			}
			foreach (SqlExpression SqlExpression5 in d.GetGroupBy())
			{
				c.GroupByList.Add(SqlRewriteHelpers.RewriteExpression(SqlExpression5, null, outerRewriter));
			}
			// Inner LIMIT and OFFSET replace the outer values. EnsureMergeable rejects limits or
			// offsets on both sides, so nothing set on the outer side is lost.
			if (d.GetLimitExpr() != null)
			{
				c.LimitExpr = d.GetLimitExpr();
			}
			if (d.GetOffsetExpr() != null)
			{
				c.OffsetExpr = d.GetOffsetExpr();
			}
			// An inner query with joins supplies its own table and chain. Otherwise a copy of the
			// inner table is built under alias e with no join, and the caller attaches the outer
			// join chain.
			if (d.GetJoins().Size() > 0)
			{
				return d.GetTable();
			}
			return new SqlTable(d.GetTable().GetCatalog(), d.GetTable().GetSchema(), d.GetTable().GetName(), e, null, d.GetTable().GetNestedJoin(), d.GetTable().GetQuery(), d.GetTable().GetTableValueFunction(), d.GetTable().GetCrossApply(), d.GetTable().GetPivot());
		}

		/// <summary>
		/// Rejects merging when the inner query is a union or selects a subquery column. It also
		/// rejects an outer GROUP BY over inner columns that reference sibling aliases, and an
		/// outer join when the inner query has WHERE or HAVING.
		/// </summary>
		private static bool CanMergeClauses(SqlQueryStatement c, SqlQueryStatement d)
		{
			if (d is SqlSelectUnionStatement)
			{
				return false;
			}
			SqlSelectStatement SqlSelectStatement = (SqlSelectStatement)d;
			bool flag = false;
			foreach (SqlColumn column in SqlSelectStatement.GetColumns())
			{
				if (column is SqlSubQueryColumn)
				{
					flag = true;
					break;
				}
			}
			bool flag2 = QueryNormalizer.ReferencesSelectAlias(d.GetColumns()) && c.GetGroupBy().Size() > 0;
			return (c.GetJoins().Size() <= 0 || (SqlSelectStatement.GetCriteria() == null && SqlSelectStatement.GetHavingClause() == null)) && !flag && !flag2;
		}

		private static bool HasWindowFunction(SqlCollection<SqlColumn> c)
		{
			foreach (SqlColumn current in c)
			{
				// A formula column with an OVER clause counts as a window function.
				if (current is SqlFormulaColumn && ((SqlFormulaColumn)current).GetOverClause() != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Throws unless outer query c can absorb inner query d. The inner query must be a
		/// single-table plain select, with no DISTINCT or window function and a * only as its sole
		/// column. ORDER BY may be on one side only, and LIMIT or OFFSET not on both. Aggregation
		/// is allowed when neither side aggregates, or only the outer side does. When only the
		/// inner side aggregates, the outer table must be unjoined and the outer criteria absent or
		/// EXISTS.
		/// </summary>
		private static void EnsureMergeable(SqlQueryStatement c, SqlQueryStatement d)
		{
			bool flag = d is SqlSelectStatement;
			bool flag2 = c.GetCriteria() == null || c.GetCriteria() is SqlConditionExists;
			bool flag3 = d.GetJoins().Size() == 0;
			bool flag4 = !c.GetTable().HasJoin();
			bool flag5 = flag3 || flag4;
			bool flag6 = !QueryAnalyzer.ContainsAggregate(c.GetColumns()) && c.GetGroupBy().Size() == 0;
			bool flag7 = !QueryAnalyzer.ContainsAggregate(d.GetColumns()) && d.GetGroupBy().Size() == 0;
			bool flag8 = !QueryNormalizer.HasWindowFunction(d.GetColumns());
			// For example, SELECT * FROM t passes, but SELECT *, x or a join with * fails.
			bool flag9 = !d.IsAsteriskQuery() || (d.IsAsteriskQuery() && !d.IsJoinQuery() && d.GetColumns().Size() == 1);
			bool flag10 = false;
			bool flag11 = true;
			bool flag12 = d.GetLimitExpr() != null || d.GetOffsetExpr() != null;
			bool flag13 = (c.GetOffsetExpr() != null || c.GetLimitExpr() != null) && (d.GetOffsetExpr() != null || d.GetLimitExpr() != null);
			// Inner LIMIT or OFFSET would change meaning under an outer join or outer aggregation,
			// so that combination is refused.
			bool flag14 = flag12 && (c.IsJoinQuery() || !flag6);
			bool flag15 = d.IsDistinct();
			// A FROM-less inner query is allowed only under an unjoined, non-aggregating outer
			// query whose criteria are absent or EXISTS.
			bool flag16 = d.GetTable() != null || (d.GetTable() == null && flag4 && flag6 && flag2);
			if (d is SqlSelectStatement)
			{
				flag11 = ((SqlSelectStatement)d).GetTables().Size() <= 1;
			}
			if (flag6 && flag7)
			{
				flag10 = true;
			}
			else if (flag6)
			{
				if (flag4 && flag2)
				{
					flag10 = true;
				}
			}
			else if (flag7)
			{
				flag10 = true;
			}
			bool flag17 = c.GetOrderBy() == null || c.GetOrderBy().Size() == 0 || d.GetOrderBy() == null || d.GetOrderBy().Size() == 0;
			if (!QueryNormalizer.CanMergeClauses(c, d) || !flag || !flag5 || !flag10 || flag13 || !flag11 || flag14 || flag15 || !flag9 || !flag8 || !flag16 || !flag17)
			{
				throw ErrorFactory.a("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { c.ToString() });
			}
		}

		/// <summary>
		/// Reports whether any select column refers to another column's alias in the same list. For
		/// SELECT price AS p, ROUND(p) AS r, the parameter p of ROUND matches the alias p, so the
		/// result is true.
		/// </summary>
		private static bool ReferencesSelectAlias(SqlCollection<SqlColumn> c)
		{
			ItemList<string> aliases = new ItemList<string>();
			foreach (SqlColumn current in c)
			{
				if (current.HasAlias())
				{
					aliases.Add(current.GetAlias());
				}
			}
			foreach (SqlColumn c2 in c)
			{
				if (QueryNormalizer.ReferencesAlias(aliases, c2))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Recurses through formula parameters and both sides of conditions and criteria; only
		/// unaliased general columns are compared against the alias list.
		/// </summary>
		private static bool ReferencesAlias(ItemList<string> c, SqlExpression d)
		{
			if (d is SqlFormulaColumn)
			{
				foreach (SqlExpression d2 in ((SqlFormulaColumn)d).GetParameters())
				{
					if (QueryNormalizer.ReferencesAlias(c, d2))
					{
						return true;
					}
				}
			}
			else if (d is SqlCondition)
			{
				if (QueryNormalizer.ReferencesAlias(c, ((SqlCondition)d).GetLeft()))
				{
					return true;
				}
				if (QueryNormalizer.ReferencesAlias(c, ((SqlCondition)d).GetRight()))
				{
					return true;
				}
			}
			else if (d is SqlCriteria)
			{
				if (QueryNormalizer.ReferencesAlias(c, ((SqlCriteria)d).GetLeft()))
				{
					return true;
				}
				if (QueryNormalizer.ReferencesAlias(c, ((SqlCriteria)d).GetRight()))
				{
					return true;
				}
			}
			else if (d is SqlGeneralColumn)
			{
				SqlGeneralColumn SqlGeneralColumn = (SqlGeneralColumn)d;
				if (SqlGeneralColumn.HasAlias())
				{
					return false;
				}
				// Reached only when the column has no alias, so the name compared is its own
				// name (GetAlias gives it).
				using (ItemEnumerator2<string> enumerator = c.i())
				{
					while (enumerator.MoveNext())
					{
						if (StringUtil2.ch(enumerator.Current, SqlGeneralColumn.GetAlias()))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mutable holder for the outer query's clauses while one or more derived tables are merged
		/// into them.
		/// </summary>
		private sealed class ClauseSet
		{
			public SqlCollection<SqlColumn> Columns;

			public SqlConditionNode WhereClause;

			public SqlConditionNode HavingClause;

			public SqlCollection<SqlExpression> GroupByList;

			public SqlCollection<SqlOrderSpec> OrderByList;

			public SqlExpression LimitExpr;

			public SqlExpression OffsetExpr;

			public static QueryNormalizer.ClauseSet FromSelect(SqlSelectStatement c)
			{
				QueryNormalizer.ClauseSet clauses = new QueryNormalizer.ClauseSet();
				clauses.Columns = c.GetColumns();
				clauses.GroupByList = c.GetGroupBy();
				clauses.OrderByList = c.GetOrderBy();
				clauses.WhereClause = c.GetCriteria();
				clauses.HavingClause = c.GetHavingClause();
				clauses.LimitExpr = c.GetLimitExpr();
				clauses.OffsetExpr = c.GetOffsetExpr();
				return clauses;
			}
		}
	}
}
