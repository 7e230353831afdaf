/*
 * Rewrites a single-table SELECT into an outer query that reads from a copy of the original,
 * wrapped as a derived table. Grouping, HAVING, ORDER BY, LIMIT and OFFSET are split between the
 * two levels. It also supplies the per-query execution state and a row buffer used while the
 * result runs. Five rewriter classes form one inheritance chain from GroupByRewriter down to
 * LimitAdjuster, and each overrides BuildStatement. Their static helpers (RewriteOrderBy,
 * RewriteHaving and PassThroughRewriter.ProcessSelectList) share the same inner and outer column
 * lists. RowBuffer keeps rows in a plain list, or, when join predicates are given, groups them by
 * key in a JoinKeyIndex that can probe for matches and render the buffered keys as an EQUAL or IN
 * filter.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
#pragma warning disable 219

	/// <summary>
	/// Handles single-table grouped selects by building one or two wrapping levels with
	/// serializeOneGroupByLevel. It falls back to the WhereRewriter build when grouping operations
	/// exist that this rule does not take over.
	/// </summary>
	internal class GroupByRewriter: WhereRewriter
	{
		/// <summary>
		/// Shared by every instance and filled once in the static constructor. It is passed as the
		/// function map to the select-list, ORDER BY and HAVING rewriting only when a level is
		/// built with callGroupBy set.
		/// </summary>
		private static KeyValueMap<string, string> AggregateFunctions;

		/// <summary>
		/// The pairs given are COUNT with SUM, SUM with SUM, MIN with MIN and MAX with MAX. These
		/// are the only aggregate names offered to the grouping level.
		/// </summary>
		static GroupByRewriter()
		{
			AggregateFunctions = new KeyValueMap<string, string>();
			AggregateFunctions.x("COUNT", "SUM");
			AggregateFunctions.x("SUM", "SUM");
			AggregateFunctions.x("MIN", "MIN");
			AggregateFunctions.x("MAX", "MAX");
		}

		public GroupByRewriter(StatementOperationAnalyzer analyzer): base(analyzer)
		{
		}

		public override bool NeedsNestedQuery()
		{
			return false;
		}

		/*
		 * on callGroupBy = true it creates a query that make the big
		 * group by query.
		 */
		private static TrackedSelectStatement serializeOneGroupByLevel(StatementOperationAnalyzer analyzer, EvdeFen.Sql.SqlSelectStatement statement, bool callGroupBy, bool plainInner)
		{
			// the incoming query
			EvdeFen.Sql.SqlConditionNode having = statement.GetHavingClause();

			// the main query
			TrackedSelectStatement outer = new TrackedSelectStatement(statement, false, TrackedSelectStatement.SubqueryMode.AllTablesAndFormula);
			// the inner query
			TrackedSelectStatement inner = new TrackedSelectStatement(statement, false, (plainInner? TrackedSelectStatement.SubqueryMode.None : TrackedSelectStatement.SubqueryMode.AllTablesAndFormula));
			// The inner copy loses limit, offset and HAVING so these are applied only on the outer
			// query. The original HAVING was already captured in having above, before the clear.
			inner.SetLimitExpr(null);
			inner.SetOffsetExpr(null);
			inner.SetHavingClause(null);

			// The inner copy keeps the WHERE, so the outer one drops it. Outer HAVING is cleared
			// here and set again at the end only after it has been rewritten against the inner
			// columns.
			outer.SetCriteria(null);
			outer.SetHavingClause(null);

			// The inner query becomes the outer query's only table and keeps the original table
			// name and alias.
			string tableName = statement.GetTableName();
			string alias = statement.GetTable().GetAlias();
			EvdeFen.Sql.SqlTable innerTable = new EvdeFen.Sql.SqlTable((EvdeFen.Sql.SqlQueryStatement)inner, tableName, alias);
			outer.SetTable(innerTable);

			// set the properties of the normalized query after fixing the 
			// gr columns and order bys.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> originalColumns = inner.GetColumns();
			// Both column lists start empty. ProcessSelectList fills them from the inner copy's
			// original select list, and a false result means the rewrite cannot be done, so null
			// is returned.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			outer.SetColumns(outerColumns);

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			inner.SetColumns(innerColumns);
			{
				if (!PassThroughRewriter.ProcessSelectList(analyzer, originalColumns, innerTable, outerColumns, innerColumns, callGroupBy? AggregateFunctions: null, outer.GetColumns()))
				{
					return null;
				}
			}

			// RewriteOrderBy empties the collection it is given, here the one read from inner. The
			// rewritten specs go on the outer query instead, and a null result means the ORDER BY
			// columns could not be mapped.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy = OrderByRewriter.RewriteOrderBy(analyzer, inner.GetOrderBy(), innerTable, outerColumns, innerColumns, callGroupBy? AggregateFunctions: null, outer.GetColumns());
			if (orderBy == null)
			{
				return null;
			}
			outer.SetOrderBy(orderBy);

			if (callGroupBy)
			{
				// Builds the outer GROUP BY. Non-column expressions are copied as they are. A
				// column is kept as is when some inner column's alias equals its name; otherwise
				// the outer query groups by a general column built from its alias.
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = inner.GetGroupBy();

				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> newGroupBy = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				foreach (EvdeFen.Sql.SqlExpression expression in groupBy)
				{
					if (!(expression is EvdeFen.Sql.SqlColumn))
					{
						newGroupBy.Add(expression);
					}
					else
					{
						bool found = false;
						bool hasStar = false;
						EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)expression;
						// The scan goes on after a match so that hasStar also reflects any later
						// '*' in the inner select list.
						foreach (EvdeFen.Sql.SqlColumn innerColumn in innerColumns)
						{
							if (!found && SqlNames.NamesEqual(innerColumn.GetAlias(), column.GetColumnName()))
							{
								found = true;
							}
							if (!hasStar && SqlNames.NamesEqual(innerColumn.GetColumnName(), "*"))
							{
								hasStar = true;
							}
						}

						// Example: GROUP BY region where no inner column is aliased region and no
						// '*' is selected. A clone of region is added to the inner select list,
						// and the outer query groups by a general column made from region's alias.
						if (!found)
						{
							if (!hasStar)
							{
								innerColumns.Add((EvdeFen.Sql.SqlColumn)column.Clone());
							}
							newGroupBy.Add(new EvdeFen.Sql.SqlGeneralColumn(column.GetAlias()));
						}
						else
						{
							newGroupBy.Add(column);
						}
					}
				}

				// The outer query takes the rebuilt list and the inner copy's each-group-by flag.
				outer.SetGroupByClause(newGroupBy, inner.GetEachGroupBy());
			}
			else
			{
				// A non-grouping level gets an empty GROUP BY, so the second pass over an already
				// grouped result does not regroup it.
				outer.SetGroupByClause(new SqlCollection<SqlExpression>(), false);
			}

			if (having == null)
			{
				return outer;
			}

			// The having captured from the incoming statement is rewritten against innerTable. At
			// the grouping level it stays a HAVING; at the plain level the incoming statement is
			// the grouped first level, so its HAVING becomes a WHERE filtering the grouped rows.
			EvdeFen.Sql.SqlConditionNode condition = HavingRewriter.RewriteHaving(analyzer, having, innerTable, outerColumns, innerColumns, callGroupBy? AggregateFunctions: null, outer.GetColumns());
			if (condition == null)
			{
				return null;
			}
			if (callGroupBy)
			{
				outer.SetHavingClause(condition);
			}
			else
			{
				outer.SetCriteria(condition);
			}

			return outer;
		}

		/// <summary>
		/// Returns null when the rule cannot apply, defers to the base build when grouping
		/// operations need it, and otherwise returns one or two nested grouping levels.
		/// </summary>
		protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(StatementOperationAnalyzer contextParameter, FormulaQuery buildData)
		{
			EvdeFen.Sql.SqlStatement statement = contextParameter.GetStatement2();
			if (!(statement is EvdeFen.Sql.SqlSelectStatement))
			{
				return null;
			}
			// A statement that is already a TrackedSelectStatement is rejected as well as any
			// non-SELECT.
			if (statement is TrackedSelectStatement)
			{
				return null;
			}

			// With no grouping operations the statement goes to the WhereRewriter build unchanged.
			ItemList2<object> operations = contextParameter.GetOperations(EvdeFen.Sql.OperationRank.Grouping);
			//no grouping? rule inapplicable
			if (operations == null || operations.tG() == 0)
			{
				return base.BuildStatement(contextParameter, buildData);
			}
			// This rule continues only if every grouping operation is SqlQueryEvaluator2.Sentinel;
			// the first other value sends the statement to the base build.
			using (ItemEnumerator<object> enumerator = operations.i())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current != SqlQueryEvaluator2.Sentinel)
					{
						return base.BuildStatement(contextParameter, buildData);
					}
				}
			}

			// Only one table without a join is accepted; zero tables leave firstTable null and
			// also return null.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
			EvdeFen.Sql.SqlTable firstTable;
			if (tables.Size() > 0)
			{
				firstTable = tables.Get(0);
			}
			else
			{
				firstTable = null;
			}
			if (tables.Size() > 1 || firstTable == null || firstTable.HasJoin())
			{
				return null;
			}

			//serialize the 'double' query.

			TrackedSelectStatement result = serializeOneGroupByLevel(contextParameter, (EvdeFen.Sql.SqlSelectStatement)statement, true, true);

			// The first level groups with the aggregate function map, and its inner query is built
			// with SubqueryMode.None.
			if (result == null)
			{
				return null;
			}
			// A second, non-grouping level is added only when the original has HAVING or ORDER BY.
			// It is built over the first result, with HAVING turned into a WHERE and the ORDER BY
			// lifted to the outermost query.
			if (((EvdeFen.Sql.SqlSelectStatement)statement).GetHavingClause() != null ||
				((EvdeFen.Sql.SqlSelectStatement)statement).GetOrderBy().Size() > 0)
			{
				result = serializeOneGroupByLevel(contextParameter, result, false, false);
				if (result == null)
				{
					return null;
				}
			}

			// Only result columns whose alias starts with the given prefix are kept; columns with
			// a null alias are dropped.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> kept = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			foreach (EvdeFen.Sql.SqlColumn column in result.GetColumns())
			{
				if (column.GetAlias() != null && column.GetAlias().StartsWith("HPC0123456789"))
				{
					kept.Add(column);
				}
			}

			// The statement's own column collection is emptied and refilled, so the kept columns
			// stay in the same collection object the result holds.
			result.GetColumns().Clear();
			result.GetColumns().AddAll(kept);

			return result;
		}
	}

	/// <summary>
	/// Splits a single-table statement with HAVING into an inner query without HAVING, ORDER BY,
	/// limit or offset, and an outer query that applies the rewritten HAVING as its WHERE.
	/// </summary>
	internal class HavingRewriter: GroupByRewriter
	{
		public HavingRewriter(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
		/// <summary>
		/// SubstituteColumns works on general expressions, so its result is cast back to a
		/// condition node.
		/// </summary>
		private static EvdeFen.Sql.SqlConditionNode ReplaceColumns(EvdeFen.Sql.SqlConditionNode condition, KeyValueMap<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> columnMap)
		{
			return (EvdeFen.Sql.SqlConditionNode)PassThroughRewriter.SubstituteColumns(condition, columnMap);
		}

		/// <summary>
		/// Used by serializeOneGroupByLevel as well as this class. Columns referenced by the HAVING
		/// under the Having-rank operations are collected and mapped to the inner and outer column
		/// lists, then substituted. Null comes back for a null HAVING or when the columns cannot be
		/// mapped, and callers treat null as failure.
		/// </summary>
		public static EvdeFen.Sql.SqlConditionNode RewriteHaving(StatementOperationAnalyzer analyzer, EvdeFen.Sql.SqlConditionNode having, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns, KeyValueMap<string, string> functionMap, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> resultColumns)
		{
			if (having == null)
			{
				return null;
			}

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			ItemList2<object> operations = analyzer.GetOperations(EvdeFen.Sql.OperationRank.Having);
			QueryRewriter.CollectServerSideColumns(having, operations, columns, analyzer, true);
			KeyValueMap<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> columnMap = PassThroughRewriter.BuildColumnAliases(analyzer, columns, table, outerColumns, innerColumns, functionMap, resultColumns);
			if (columnMap == null)
			{
				return null;
			}
			return ReplaceColumns(having, columnMap);
		}
		/// <summary>
		/// Both levels start as clones of the statement: inner keeps WHERE and GROUP BY, and outer
		/// receives the select list, the rewritten HAVING as its WHERE, and the ORDER BY, limit and
		/// offset.
		/// </summary>
		protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(StatementOperationAnalyzer contextParameter, FormulaQuery buildData)
		{
			EvdeFen.Sql.SqlStatement statement = contextParameter.GetStatement2();
			if (!(statement is EvdeFen.Sql.SqlSelectStatement))
			{
				return null;
			}

			//can handle only one table queries.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
			// Returns null for a null table list, for more than one table, or when the first table
			// has a join.
			if (tables == null || tables.Size() > 1 || tables.Get(0).HasJoin())
			{
				return null;
			}

			// the original one
			EvdeFen.Sql.SqlSelectStatement inner = (EvdeFen.Sql.SqlSelectStatement)statement.Clone();
			// the new one
			EvdeFen.Sql.SqlSelectStatement outer = (EvdeFen.Sql.SqlSelectStatement)inner.Clone();

			// The outer query loses its WHERE, table and GROUP BY; its table is set to the derived
			// inner query further down.
			outer.SetCriteria(null);
			outer.SetTable(null);
			outer.SetGroupByClause(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>(), inner.GetEachGroupBy());
			outer.SetTables(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>());

			// The inner query keeps its WHERE and GROUP BY but gives up limit, offset, ORDER BY
			// and HAVING.
			inner.SetLimitExpr(null);
			inner.SetOffsetExpr(null);
			inner.SetOrderBy(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>());
			inner.SetHavingClause(null);

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns = inner.GetColumns();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			// Each outer column is built from the inner column's alias, passed as both arguments.
			// Example: an inner column SUM(x) aliased total gives an outer column built from
			// total.
			foreach (EvdeFen.Sql.SqlColumn column in innerColumns)
			{
				outerColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(column.GetAlias(), column.GetAlias()));
			}
			outer.SetColumns(outerColumns);

			// Read from outer, because only the inner copy had its HAVING cleared; the outer clone
			// still carries the original condition.
			EvdeFen.Sql.SqlConditionNode having = outer.GetHavingClause();
			ItemList2<object> operations = contextParameter.GetOperations(EvdeFen.Sql.OperationRank.Having);
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			QueryRewriter.CollectServerSideColumns(having, operations, columns, contextParameter, true);

			string alias = tables.Get(0).GetAlias();
			string name = tables.Get(0).GetName();
			EvdeFen.Sql.SqlTable innerTable = new EvdeFen.Sql.SqlTable((EvdeFen.Sql.SqlQueryStatement)inner, name, alias);
			outer.SetTable(innerTable);

			// No aggregate function map is given, and a fresh empty collection serves as the
			// result column list.
			KeyValueMap<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> columnMap = PassThroughRewriter.BuildColumnAliases(contextParameter, columns, innerTable, outerColumns, innerColumns, null, new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>());
			if (columnMap == null)
			{
				return null;
			}
			// The inner column collection is set back on inner after the alias map is built from
			// it.
			inner.SetColumns(innerColumns);
			EvdeFen.Sql.SqlConditionNode criteria = ReplaceColumns(having, columnMap);
			outer.SetCriteria(criteria);
			outer.SetHavingClause(null);

			return outer;
		}
	}

	/// <summary>
	/// Wraps a single-table statement so that ORDER BY, limit and offset are applied by an outer
	/// query over the inner copy.
	/// </summary>
	internal class OrderByRewriter: HavingRewriter
	{

		public OrderByRewriter(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
	
		public override bool NeedsNestedQuery()
		{
			return false;
		}

		/// <summary>
		/// Always returns a non-null collection for an empty or null ORDER BY, so null from this
		/// method only means the referenced columns could not be mapped. Columns are collected from
		/// every spec under the OrderBy-rank operations before the single alias map is built.
		/// </summary>
		public static EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> RewriteOrderBy(StatementOperationAnalyzer analyzer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns, KeyValueMap<string, string> functionMap, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> resultColumns)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> result = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>();
			if (orderBy == null || orderBy.Size() == 0)
			{
				return result;
			}

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			ItemList2<object> operations = analyzer.GetOperations(EvdeFen.Sql.OperationRank.OrderBy);
			foreach (EvdeFen.Sql.SqlOrderSpec spec in orderBy)
			{
				QueryRewriter.CollectServerSideColumns(spec.GetExpr(), operations, columns, analyzer, true);
			}

			KeyValueMap<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> columnMap = PassThroughRewriter.BuildColumnAliases(analyzer, columns, table, outerColumns, innerColumns, functionMap, resultColumns);
			if (columnMap == null)
			{
				return null;
			}

			// Each new spec keeps the original direction and both null-ordering flags; only the
			// expression is substituted.
			foreach (EvdeFen.Sql.SqlOrderSpec spec in orderBy)
			{
				EvdeFen.Sql.SqlOrderSpec newSpec = new EvdeFen.Sql.SqlOrderSpec(PassThroughRewriter.SubstituteColumns(spec.GetExpr(), columnMap), spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls());
				result.Add(newSpec);
			}
			// The caller's collection is emptied after the copies are made, which removes the
			// ORDER BY from the statement it was read from.
			orderBy.Clear();

			return result;
		}

		/// <summary>
		/// Builds an outer query that keeps ORDER BY, limit and offset, over an inner copy that
		/// keeps WHERE, GROUP BY and HAVING; the select list is split by ProcessSelectList without
		/// a function map.
		/// </summary>
		protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(StatementOperationAnalyzer contextParameter, FormulaQuery buildData)
		{
			EvdeFen.Sql.SqlStatement statement = contextParameter.GetStatement2();
			if (!(statement is EvdeFen.Sql.SqlSelectStatement))
			{
				return null;
			}

			//can handle only one table queries.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
			EvdeFen.Sql.SqlTable firstTable;
			if (tables.Size() > 0)
			{
				firstTable = tables.Get(0);
			}
			else
			{
				firstTable = null;
			}
			if (tables.Size() > 1 || firstTable == null || firstTable.HasJoin())
			{
				return null;
			}

			EvdeFen.Sql.SqlTable table = statement.GetTable();

			// The execution tip for the table decides how the inner copy is constructed.
			object tip = contextParameter.GetExecutionTip(table);

			// the new one
			TrackedSelectStatement outer = new TrackedSelectStatement((EvdeFen.Sql.SqlSelectStatement)statement);

			// the inner one
			TrackedSelectStatement inner;
			// For a QuantifierState in four mode the inner copy uses the three-argument
			// constructor with AllTablesAndFormula; otherwise the single-argument constructor is
			// used, as for outer.
			if (tip is QuantifierState && ((QuantifierState)tip).IsFourMode())
			{
				inner = new TrackedSelectStatement((EvdeFen.Sql.SqlSelectStatement)statement, true, TrackedSelectStatement.SubqueryMode.AllTablesAndFormula);
			}
			else
			{
				inner = new TrackedSelectStatement((EvdeFen.Sql.SqlSelectStatement)statement);
			}

			// Limit and offset stay on outer only, so the inner copy returns all matching rows.
			inner.SetLimitExpr(null);
			inner.SetOffsetExpr(null);

			// WHERE and HAVING are left to the inner copy, and the outer query gets an empty GROUP
			// BY with the inner each-group-by flag.
			outer.SetCriteria(null);
			outer.SetHavingClause(null);

			outer.SetGroupByClause(new SqlCollection<SqlExpression>(), inner.GetEachGroupBy());

			string tableName = statement.GetTableName();
			string alias = statement.GetTable().GetAlias();
			EvdeFen.Sql.SqlTable innerTable = new EvdeFen.Sql.SqlTable((EvdeFen.Sql.SqlQueryStatement)inner, tableName, alias);
			outer.SetTable(innerTable);

			// set the properties of the normalized query after fixing the 
			// gr columns and order bys.

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> originalColumns = inner.GetColumns();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			outer.SetColumns(outerColumns);

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			inner.SetColumns(innerColumns);
			{
				if (!PassThroughRewriter.ProcessSelectList(contextParameter, originalColumns, innerTable, outerColumns, innerColumns, null, outer.GetColumns()))
				{
					return null;
				}
			}

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy = RewriteOrderBy(contextParameter, inner.GetOrderBy(), innerTable, outerColumns, innerColumns, null, outer.GetColumns());
			if (orderBy == null)
			{
				return null;
			}
			outer.SetOrderBy(orderBy);

			return outer;
		}
	}
#pragma warning restore 219

	/// <summary>
	/// Wraps a clone of the statement in a select-all query that carries the limit, and decides
	/// whether the offset stays inside or moves to the outer query.
	/// </summary>
	internal class OffsetLimitRewriter: OrderByRewriter
	{
		public OffsetLimitRewriter(StatementOperationAnalyzer contextParameter): base(contextParameter)
		{
		}

		/// <summary>
		/// Recurses only into parameters that are themselves formula columns. Example:
		/// ROUND(SUM(x), 2) returns true because its first parameter SUM(x) is an aggregate, while
		/// a plain column parameter is never inspected.
		/// </summary>
		private static bool ContainsAggregate(EvdeFen.Sql.SqlFormulaColumn formula)
		{
			if (SelectBinder.IsAggregateFunction(formula.GetColumnName()))
			{
				return true;
			}

			foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters())
			{
				if (parameter is EvdeFen.Sql.SqlFormulaColumn && ContainsAggregate((EvdeFen.Sql.SqlFormulaColumn)parameter))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True only when no formula column in the list contains an aggregate at any nesting depth.
		/// </summary>
		private static bool HasNoAggregates(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
		{
			foreach (EvdeFen.Sql.SqlColumn column in columns)
			{
				if (column is EvdeFen.Sql.SqlFormulaColumn && ContainsAggregate((EvdeFen.Sql.SqlFormulaColumn)column))
				{
					return false;
				}
			}

			return true;
		}

		public override bool NeedsNestedQuery()
		{
			return false;
		}

		/// <summary>
		/// The limit always moves from the inner clone to the outer wrapper. The offset stays
		/// inside when one exists and there are no Offset-rank operations; otherwise it goes to the
		/// wrapper as well.
		/// </summary>
		protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(StatementOperationAnalyzer contextParameter, FormulaQuery pui)
		{
			EvdeFen.Sql.SqlStatement statement = contextParameter.GetStatement2();
			if (!(statement is EvdeFen.Sql.SqlSelectStatement))
			{
				return null;
			}

			EvdeFen.Sql.SqlSelectStatement inner = (EvdeFen.Sql.SqlSelectStatement)contextParameter.GetStatement2().Clone();
			EvdeFen.Sql.SqlExpression offset = inner.GetOffsetExpr();
			EvdeFen.Sql.SqlExpression limit = inner.GetLimitExpr();

			/* otherwise push all down to provider engine */
			bool offsetStaysInside = offset != null && contextParameter.GetOperations(EvdeFen.Sql.OperationRank.Offset) == null;

			// Cleared before the offset decision, so the inner clone never keeps a limit.
			inner.SetLimitExpr(null);

			string alias;
			EvdeFen.Sql.SqlSelectStatement outer;
			if (!offsetStaysInside)
			{
				inner.SetOffsetExpr(null);
				EvdeFen.Sql.SqlTable table = statement.GetTable();
				object tip = contextParameter.GetExecutionTip(table);
				// In four mode, a plain inner query is turned into a TrackedSelectStatement and
				// pui receives a clone of the limit for its table. Plain here means no join,
				// offset, GROUP BY, ORDER BY, WHERE or HAVING, and no aggregate in the select
				// list.
				if (tip is QuantifierState && ((QuantifierState)tip).IsFourMode())
				{
					if (!(inner.IsJoinQuery() || offset != null || 
						(inner.GetGroupBy() != null && inner.GetGroupBy().Size() != 0) || 
						(inner.GetOrderBy() != null && inner.GetOrderBy().Size() != 0) ||
						(inner.GetCriteria() != null || inner.GetHavingClause() != null)) &&
						HasNoAggregates(inner.GetColumns()))
					{
						inner = new TrackedSelectStatement(inner, true, TrackedSelectStatement.SubqueryMode.AllTablesAndFormula);

						pui.SetExpression(inner.GetTable(), (EvdeFen.Sql.SqlExpression)limit.Clone());
					}
				}
			}
			// The wrapper gets a generated alias and the saved limit.
			alias = QueryRewriter.GenerateAlias("mq1234567890");
			outer = QueryRewriter.WrapInSelectAll(inner, alias, limit);

			// The offset goes on the wrapper only in the case where it was removed from the inner
			// clone above.
			if (!offsetStaysInside)
			{
				outer.SetOffsetExpr(offset);
			}

			return outer;
		}
	}

#pragma warning disable 219
	/// <summary>
	/// it calculates the limit of the view from the query and the top rule on it.
	/// if offset is involved the effective limit plus the offset of the current query.
	/// </summary>
	internal sealed class LimitAdjuster: OffsetLimitRewriter
	{
		public LimitAdjuster(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
		
		/// <summary>
		/// Runs the OffsetLimitRewriter build, then, when the outer limit is a literal and there
		/// are no Limit-rank operations, raises the inner query's limit by the offset. Example:
		/// LIMIT 10 OFFSET 20 gives the inner query a limit of 30, and the outer query still skips
		/// 20 and returns 10.
		/// </summary>
		protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(StatementOperationAnalyzer contextParameter, FormulaQuery epld)
		{
			EvdeFen.Sql.SqlSelectStatement statement = (EvdeFen.Sql.SqlSelectStatement)base.BuildStatement(contextParameter, epld);
			if (statement == null)
			{
				return null;
			}

			if (statement.GetLimitExpr() is EvdeFen.Sql.SqlValueExpression &&
				contextParameter.GetOperations(EvdeFen.Sql.OperationRank.Limit) == null)
			{
				int offset = statement.GetOffset();
				int limit = statement.GetLimit();
				// A limit of -1 or below, or an offset of 0 or less, leaves the inner query
				// untouched.
				if (limit > -1 && offset > 0)
				{
					limit += offset;
					EvdeFen.Sql.SqlValueExpression limitExpression = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.NUMBER, limit));

					((EvdeFen.Sql.SqlSelectStatement)statement.GetTable().GetQuery()).SetLimitExpr(limitExpression);
				}
			}
			return statement;
		}
	}
#pragma warning restore 219

	/// <exclude/>
	internal sealed class PassRewriter: PassThroughRewriter
	{
		/// <summary>
		/// Only forwards the analyzer to PassThroughRewriter; the class adds no behaviour of its
		/// own.
		/// </summary>
		public PassRewriter(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
	}

	/// <exclude/>
	internal sealed partial class SelectRewriter: PassThroughRewriter
	{
		/// <summary>
		/// In this part only the constructor is defined, forwarding the analyzer to
		/// PassThroughRewriter.
		/// </summary>
		public SelectRewriter(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
	}

	/// <exclude/>
	internal sealed class JoinRewriter: PassThroughRewriter
	{
		/// <summary>
		/// Only forwards the analyzer to PassThroughRewriter.
		/// </summary>
		public JoinRewriter(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
	}

	/// <exclude/>
	internal sealed class UnionRewriter: PassThroughRewriter
	{
		/// <summary>
		/// Only forwards the analyzer to PassThroughRewriter.
		/// </summary>
		public UnionRewriter(StatementOperationAnalyzer contextParameter)
			: base(contextParameter)
		{
		}
	}

	/// <exclude/>
	internal class QueryExecutionState: IQueryContext
	{
		private FormulaQuery query;
		private EvdeFen.Sql.QueryParameterCollection parameters;
		private StatementOperationAnalyzer analyzer;
		/// <summary>
		/// Holds the vqlimit given to the constructor. GetDepth and GetParameter test flags on it
		/// through FlagTests.
		/// </summary>
		private int queryLimit;
		/// <summary>
		/// Null until SetVisitedTables is called; the getter returns whatever set was last
		/// assigned.
		/// </summary>
		private System.Collections.Generic.HashSet<EvdeFen.Sql.SqlTable> visitedTables;

		private ConditionBatch aliasMap;
		private EvdeFen.Sql.SqlTable currentTable;
		/// <summary>
		/// Read once from the host option and returned by IsCorrelated.
		/// </summary>
		private bool useMirorelTime;
		/// <summary>
		/// Written only by SetDistinct and returned by HasGroupBy.
		/// </summary>
		private bool hasGroupBy;
		private CacheFactory comparerFactory;
		private IKeyComparer keyComparer;

		private IConnectionHost host;
		private EvdeFen.Sql.IValueConverter logConverter;
		private EvdeFen.Sql.IValueConverter traceConverter;
		/// <summary>
		/// Read from the QueryEngineCaseSensitive setting; HasWhere returns its negation.
		/// </summary>
		private bool caseSensitive;
		/// <summary>
		/// Created on the first AddSubQuery call; IsAggregate and IsOrdered return false while it
		/// is null.
		/// </summary>
		private SubqueryTracker subqueries;
		/// <summary>
		/// These two are created on first request in GetEvaluator and then reused.
		/// </summary>
		private CoreTypeConverter logEvaluator;
		private CoreTypeConverter traceEvaluator;

		public static void WriteLog(int level, string str, EvdeFen.Sql.ILogger logger)
		{
			// Each message is logged under the SQL message entry with the payload "EM" and no
			// extra arguments.
			logger.Log(level, LogEntry2.SqlMessage.WithPayload("EM"), str, new object[]{ });
		}

		public static void LogError(string str, EvdeFen.Sql.ILogger logger)
		{
			// Errors go out at level 6.
			WriteLog(6, str, logger);
		}

		/// <summary>
		/// The connection must be an IConnectionHost, because the cast fails otherwise. Both value
		/// converters are wrapped around the host's log and trace sinks here, while the evaluators
		/// are left for GetEvaluator to create.
		/// </summary>
		public QueryExecutionState(FormulaQuery pui, int vqlimit, StatementOperationAnalyzer contextParameter)
		{
			query = pui;
			analyzer = contextParameter;
			parameters = pui.GetQueryParameters();
			queryLimit = vqlimit;

			aliasMap = pui.GetAlias();
			currentTable = pui.GetTable();
			comparerFactory = new ColumnReference.ColumnReferenceComparer(this);
			keyComparer = new Criteria2.CriteriaOrder(this);

			host = (IConnectionHost)pui.GetConnection();
			useMirorelTime = host.GetBoolOption(EvdeFen.Sql.DbOptions.UseMIRORELTime, false);
			this.caseSensitive = host.GetBoolSetting("QueryEngineCaseSensitive", false);

			logConverter = new ValueConverterAdapter(host.GetLogSink());
			traceConverter = new ValueConverterAdapter(host.GetTraceSink());
		}

		public IConnectionHost GetConnectionHost()
		{
			return host;
		}

		/// <summary>
		/// Each flag value gets its own clone of the matching sink, made on the first call and
		/// returned on every later call, so callers share one evaluator per sink.
		/// </summary>
		public CoreTypeConverter GetEvaluator(bool useLogSink)
		{
			if (useLogSink)
			{
				if (logEvaluator == null)
				{
					logEvaluator = host.GetLogSink().Clone();
				}
				return logEvaluator;
			}
			else
			{
				if (traceEvaluator == null)
				{
					traceEvaluator = host.GetTraceSink().Clone();
				}
				return traceEvaluator;
			}
		}

		public EvdeFen.Sql.IValueConverter GetValueConverter(bool useLogSink)
		{
			return useLogSink? logConverter: traceConverter;
		}

		public bool IsCorrelated()
		{
			return useMirorelTime;
		}

		public bool HasGroupBy()
		{
			return hasGroupBy;
		}

		public void SetDistinct(bool value)
		{
			hasGroupBy = value;
		}
		
		/// <summary>
		/// Creates the tracker on first use; see SubqueryTracker.Track for duplicate keys.
		/// </summary>
		public void AddSubQuery(EvdeFen.Sql.SqlSubQueryExpression key, ValueListSubQuery value)
		{
			if (subqueries == null)
			{
				subqueries = new SubqueryTracker();
			}
			subqueries.Track(key, value);
		}

		/// <summary>
		/// Starts resolution at the first tracked subquery.
		/// </summary>
		public bool IsAggregate()
		{
			return subqueries != null && subqueries.TryResolveFrom(0);
		}

		public bool IsOrdered()
		{
			return subqueries != null && subqueries.HasCompletedAny();
		}
		
		public CacheFactory GetOuterContext()
		{
			return comparerFactory;
		}

		public IKeyComparer GetOrdering()
		{
			return keyComparer;
		}

		public bool HasWhere()
		{
			return !this.caseSensitive;
		}

		public StatementOperationAnalyzer GetScope()
		{
			return analyzer;
		}

		public EvdeFen.Sql.QueryParameterCollection GetParameters()
		{
			return parameters;
		}

		/// <summary>
		/// A queryLimit of 0 or with FlagTests.HasFlag2 set comes back unchanged. With HasFlag8
		/// set, it is replaced by 0 whenever the root select has a WHERE, a join, DISTINCT, GROUP
		/// BY, ORDER BY or an aggregate formula column.
		/// </summary>
		public int GetDepth()
		{
			if (queryLimit == 0 || FlagTests.HasFlag2(queryLimit))
			{
				return queryLimit;
			}

			if (FlagTests.HasFlag8(queryLimit))
			{
				EvdeFen.Sql.SqlQueryStatement select = query.GetQuery().GetQuery().GetSelect();
				if (select.GetCriteria() != null)
				{
					return 0;
				}
				if (select.IsJoinQuery())
				{
					return 0;
				}
				if (select.IsDistinct())
				{
					return 0;
				}
				if (select.GetGroupBy().Size() > 0)
				{
					return 0;
				}
				if (select.GetOrderBy().Size() > 0)
				{
					return 0;
				}
				foreach (EvdeFen.Sql.SqlColumn column in select.GetColumns())
				{
					// Only the column's own function name is tested here, not nested parameters as
					// ContainsAggregate does.
					if (column is EvdeFen.Sql.SqlFormulaColumn && SelectBinder.IsAggregateFunction(column.GetColumnName()))
					{
						return 0;
					}
				}
			}
			return queryLimit;
		}

		public ConditionBatch GetAliasMap()
		{
			return aliasMap;
		}

		public EvdeFen.Sql.SqlTable GetCurrentTable()
		{
			return currentTable;
		}

		public ColumnMetaCache GetResultSink()
		{
			return analyzer.GetAdapter();
		}

		public QueryOptionsBase GetJoinState()
		{
			return analyzer.GetContext();
		}

		public System.Collections.Generic.HashSet<EvdeFen.Sql.SqlTable> GetVisitedTables()
		{
			return this.visitedTables;
		}

		public void SetVisitedTables(System.Collections.Generic.HashSet<EvdeFen.Sql.SqlTable> value)
		{
			this.visitedTables = value;
		}

		public FormulaQuery GetRootNode()
		{
			return this.query;
		}

		/// <summary>
		/// With no parameters assigned, a placeholder parameter named str with value "0" is
		/// returned when HasFlag2 is set; otherwise an exception is raised.
		/// </summary>
		public EvdeFen.Sql.QueryParameter GetParameter(string str)
		{
			EvdeFen.Sql.QueryParameterCollection collection = GetParameters();
			if (collection == null || collection.Count == 0)
			{
				if (FlagTests.HasFlag2(queryLimit))
				{
					return new EvdeFen.Sql.QueryParameter(str, 16, "0");
				}
				throw new Exception("Parameters not assigned");
			}

			// A leading '@', or a '?' followed by more characters, goes through StringSlicer.T
			// with 1; a lone "?" is left as it is.
			if (str[0] == '@' || (str[0] == '?' && str.Length > 1))
			{
				str = StringSlicer.T(str, 1);
			}

			foreach (EvdeFen.Sql.QueryParameter parameter in collection)
			{
				string name = parameter.GetName();
				// Stored names get the same prefix rule, so both sides are compared in the same
				// form. The first match wins, and no match raises an exception naming the
				// parameter.
				if (name[0] == '@' || (name[0] == '?' && name.Length > 1))
				{
					name = StringSlicer.T(name, 1);
				}

				if (SqlNames.NamesEqual(str, name))
				{
					return parameter;
				}
			}

			throw new Exception("Parameter '" + str + "' not found");
		}

		/// <exclude/>
		private sealed class SubqueryTracker
		{
			/// <summary>
			/// Pairs each subquery expression with its subquery; order records the expressions in
			/// the sequence they were first tracked.
			/// </summary>
			private KeyValueMap<EvdeFen.Sql.SqlSubQueryExpression, ValueListSubQuery> subqueries = new KeyValueMap<EvdeFen.Sql.SqlSubQueryExpression, ValueListSubQuery>();
			private ItemList2<EvdeFen.Sql.SqlSubQueryExpression> order = new ItemList2<EvdeFen.Sql.SqlSubQueryExpression>();

			public void Track(EvdeFen.Sql.SqlSubQueryExpression expression, ValueListSubQuery subquery)
			{
				// A key tracked again does not get a second entry in order, so its position stays
				// that of its first Track call.
				if (!subqueries.ContainsKey(expression))
				{
					order.Add(expression);
				}
				subqueries.x(expression, subquery);
			}

			/// <summary>
			/// Walks order from index. If ResetPending(false) on the subquery at index returns
			/// true, resolution stops there. Otherwise the later subqueries are tried recursively,
			/// and if one succeeds this one gets ResetPending(true). Example with A, B, C where
			/// only C returns true: C answers, then B and A each get ResetPending(true), and the
			/// result is true.
			/// </summary>
			public bool TryResolveFrom(int index)
			{
				if (index >= order.tG())
				{
					return false;
				}

				EvdeFen.Sql.SqlSubQueryExpression expression = order.yG(index);
				ValueListSubQuery subquery = subqueries.J(expression);
				if (subquery.ResetPending(false))
				{
					return true;
				}
				if (TryResolveFrom(index + 1))
				{
					subquery.ResetPending(true);
					return true;
				}
				return false;
			}

			/// <summary>
			/// True as soon as any tracked subquery, in tracking order, reports KeepsResultOpen.
			/// </summary>
			public bool HasCompletedAny()
			{
				using (ItemEnumerator<EvdeFen.Sql.SqlSubQueryExpression> enumerator = order.i())
				{
					while (enumerator.MoveNext())
					{
						EvdeFen.Sql.SqlSubQueryExpression expression = enumerator.Current;
						if (subqueries.J(expression).KeepsResultOpen())
						{
							return true;
						}
					}
				}
				return false;
			}
		}
	}

	/// <exclude/>
	internal class RowBuffer: ItemList2<IRowList>
	{
		/// <summary>
		/// Starts at 1 and is only changed by SetCapacity with a positive value. TryAddRow reports
		/// whether another row still fits.
		/// </summary>
		private int capacity = 1;
		private int position;
		private ISequenceBuffer keyIndex;

		/// <summary>
		/// A JoinKeyIndex is built only when predicates is non-null and predicates.x() is positive;
		/// without it the buffer works as a plain list scanned by position.
		/// </summary>
		public RowBuffer(PredicateMap predicates, EvdeFen.Sql.ColumnInfo[] refColumns, EvdeFen.Sql.ColumnInfo[] columns)
		{
			if (predicates != null && predicates.x() > 0)
			{
				keyIndex = new JoinKeyIndex(predicates, refColumns, columns);
			}
		}

		/// <summary>
		/// Without a key index no filter exists and null is returned.
		/// </summary>
		public string ComputeKey(int columnIndex, string functionName, EvdeFen.Sql.IDataConnection connection)
		{
			if (keyIndex == null)
			{
				return null;
			}
			return ((JoinKeyIndex)keyIndex).BuildFilter(new ColumnFunction(columnIndex, functionName, connection));
		}

		/// <summary>
		/// In indexed mode the probe row selects the matching key group for NextRow; the list
		/// position is reset in both modes.
		/// </summary>
		public void BeginScan(IRowList row)
		{
			if (keyIndex != null)
			{
				keyIndex.Prepend(row);
			}
			position = 0;
		}

		/// <summary>
		/// In indexed mode rows come from the group chosen by BeginScan; in list mode position
		/// walks forward and null is returned once it passes tG().
		/// </summary>
		public IRowList NextRow()
		{
			if (keyIndex != null)
			{
				return keyIndex.GetSequence();
			}
			if (position + 1 > tG())
			{
				return null;
			}
			return yG(position++);
		}

		/// <summary>
		/// A null row is refused. Otherwise the row is stored and the result says whether the count
		/// is still below capacity; with capacity 3, the third row is stored but false is returned.
		/// </summary>
		public bool TryAddRow(IRowList row)
		{
			if (row == null)
			{
				return false;
			}
			if (keyIndex != null)
			{
				keyIndex.Append(row);
				return keyIndex.GetLength() < capacity;
			}
			Add(row);
			return tG() < capacity;
		}

		public void SetCapacity(int value)
		{
			if (value > 0)
			{
				capacity = value;
			}
		}

		public int GetRowCount()
		{
			if (keyIndex == null)
			{
				return tG();
			}
			return keyIndex.GetLength();
		}

		/// <summary>
		/// Clears the index groups and counter before the underlying list, so both modes are
		/// emptied.
		/// </summary>
		public override void Clear()
		{
			if (keyIndex != null)
			{
				keyIndex.Clear2();
			}
			base.Clear();
		}

		/// <summary>
		/// Cells added with AddCell form the key held by the ExpressionList base, and the rows
		/// sharing that key sit in a separate list read through a cursor.
		/// </summary>
		private sealed class RowCursor: ExpressionList, IRowGroup, IRowList, System.Collections.Generic.IList<IRowItem>, System.Collections.Generic.ICollection<IRowItem>, System.Collections.Generic.IEnumerable<IRowItem>, System.Collections.IEnumerable
		{
			private ItemList2<IRowList> rows = new ItemList2<IRowList>();
			private int position;


			/// <summary>
			/// position starts at 0, so ResetCursor must be called before the first ReadNext to
			/// start at the first row; Prepend does this.
			/// </summary>
			public RowCursor(int cnt): base(cnt)
			{
			}

			/// <summary>
			/// Setting -1 makes the next ReadNext return the row at index 0.
			/// </summary>
			public void ResetCursor()
			{
				position = -1;
			}

			public IRowList ReadNext()
			{
				position++;
				if (position < rows.tG())
				{
					return rows.yG(position);
				}
				return null;
			}

			public void AddRow(IRowList row)
			{
				rows.Add(row);
			}

			public void AddCell(IRowItem cell)
			{
				InsertRow(cell);
			}
			/// <summary>
			/// Uses the ExpressionList hash, which JoinKeyIndex uses as the map key for the group.
			/// </summary>
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}

		/// <summary>
		/// Maps the hash code of each key to the group of buffered rows with that key. The boundary
		/// side builds keys from probe rows through the predicates, and the key side builds them
		/// from buffered rows through the key columns.
		/// </summary>
		private sealed class JoinKeyIndex: KeyValueMap<int, IRowGroup>, ISequenceBuffer
		{
			private int rowCount;
			/// <summary>
			/// Filled per key position from sample rows: keyTypes and keyLengths from the reference
			/// columns, boundaryTypes and boundaryLengths from this side's columns.
			/// </summary>
			private int[] keyTypes, keyLengths;
			private int[] boundaryTypes, boundaryLengths;
			/// <summary>
			/// The key columns in the order axis.Keys enumerated them; every key is built in this
			/// order.
			/// </summary>
			private ItemList2<ColumnReference> keys;
			private PredicateMap predicates; private IRowGroup current;

			/// <summary>
			/// keys and predicates must be set before InitializeConversions, because it builds
			/// sample keys from both.
			/// </summary>
			public JoinKeyIndex(PredicateMap axis, EvdeFen.Sql.ColumnInfo[] refcols, EvdeFen.Sql.ColumnInfo[] thiscols)
			{
				ItemList2<ColumnReference> columns = new ItemList2<ColumnReference>();
				foreach (ColumnReference column in axis.Keys)
				{
					columns.Add(column);
				}
				this.keys = columns;
				predicates = axis;
				InitializeConversions(refcols, thiscols);
			}
			/// <summary>
			/// Builds one sample key on each side from rows of type-based values and asserts the
			/// two have the same cell count. It then records each position's hash part and length,
			/// which the build methods later use to convert cells.
			/// </summary>
			private void InitializeConversions(EvdeFen.Sql.ColumnInfo[] refcols, EvdeFen.Sql.ColumnInfo[] thiscols)
			{

				IRowList sample = this.CreateSampleRow(thiscols);
				IRowList refSample = this.CreateSampleRow(refcols);

				IRowGroup boundaryKey = this.BuildBoundaryKey(sample);
				IRowGroup key = this.BuildKey(refSample);

				AssertHelper.Assert(boundaryKey.Count == key.Count);

				int count = boundaryKey.Count;
				this.keyTypes = new int[count];
				this.keyLengths = new int[count];
				this.boundaryTypes = new int[count];
				this.boundaryLengths = new int[count];
				for (int index = 0; index < count; index++)
				{
					IRowItem boundaryItem = boundaryKey.GetRowAt(index);
					this.boundaryTypes[index] = boundaryItem.GetHashPart();
					this.boundaryLengths[index] = boundaryItem.GetLength();

					IRowItem keyItem = key.GetRowAt(index);
					this.keyTypes[index] = keyItem.GetHashPart();
					this.keyLengths[index] = keyItem.GetLength();

				}


			}
			/// <summary>
			/// Fills one cell per column from ColumnValueHelper.Y on the column's data type and the
			/// predicates' context.
			/// </summary>
			private IRowList CreateSampleRow(EvdeFen.Sql.ColumnInfo[] cols)
			{
				IRowList row = new ExpressionList(0);
				foreach (EvdeFen.Sql.ColumnInfo column in cols)
				{
					IRowItem value = ColumnValueHelper.Y(column.GetDataType(), predicates.GetContext());
					row.InsertRow(value);
				}
				return row;
			}
			/// <summary>
			/// For each key column only the first criterion of the first group in its disjunction
			/// is used; its boundary must have a value expression or a non-negative value index.
			/// </summary>
			private IRowGroup BuildBoundaryKey(IRowList row)
			{
				RowBuffer.RowCursor key = new RowBuffer.RowCursor(0);
				int index = 0;
				using (ItemEnumerator<ColumnReference> columns = this.keys.i())
				{
					while (columns.MoveNext())
					{
						ColumnReference column = columns.Current;
						using (ItemEnumerator<CriteriaGroup> groups = predicates.yj(column).i())
						{
							if (groups.MoveNext())
							{
								using (ItemEnumerator<Criteria2> criteria = groups.Current.i())
								{
									if (criteria.MoveNext())
									{
										BoundarySpec boundary = ((ValueHolder<BoundarySpec>)criteria.Current.GetColumn()).GetValue();
										AssertHelper.AssertWithMessage(boundary != null && (boundary.HasValueExpression() || !(boundary.GetValueIndex() < 0)), "Incorrect boundaries");
										IRowItem value = ((BoundaryEvaluator)boundary).LoadValue(row);
										// During InitializeConversions keyTypes is still null, so
										// the sample keys are built without conversion; after
										// that, each boundary cell is converted to the boundary
										// type, the same type the stored key cells use.
										if (keyTypes != null)
										{
											value = ColumnValueHelper.S(value, this.boundaryTypes[index], this.boundaryLengths[index], predicates.GetContext());
											index++;
										}
										key.AddCell(value);
									}
								}
							}
						}
					}
				}
				return key;
			}
			/// <summary>
			/// Each key column carries its own BoundarySpec, which must have a non-negative value
			/// index, and one cell is loaded per column. Once boundaryTypes exists, each cell is
			/// converted to the boundary type at its position.
			/// </summary>
			private IRowGroup BuildKey(IRowList row)
			{
				RowBuffer.RowCursor key = new RowBuffer.RowCursor(0);
				int index = 0;
				using (ItemEnumerator<ColumnReference> columns = this.keys.i())
				{
					while (columns.MoveNext())
					{
						ColumnReference column = columns.Current;
						BoundarySpec boundary = ((ValueHolder<BoundarySpec>)column).GetValue();
						AssertHelper.AssertWithMessage(boundary != null && !(boundary.GetValueIndex() < 0), "Incorrect keys");
						IRowItem value = ((BoundaryEvaluator)((ValueHolder<BoundarySpec>)column).GetValue()).LoadValue(row);
						if (this.boundaryTypes != null)
						{
							value = ColumnValueHelper.S(value, this.boundaryTypes[index], this.boundaryLengths[index], predicates.GetContext());
							index++;
						}
						key.AddCell(value);
					}
				}
				return key;
			}
			/// <summary>
			/// Rows whose keys have the same hash code go into one group, the first such row
			/// creating it. rowCount counts every appended row, not the groups.
			/// </summary>
			public void Append(IRowList row)
			{
				IRowGroup group = this.BuildKey(row);
				int hash = group.GetHashCode();
				if (!ContainsKey(hash))
				{
					base.x(hash, group);
				}
				else
				{
					group = this.J(hash);
				}

				group.AddRow(row);
				rowCount++;
			}
			public void Prepend(IRowList row)
			{
				// With nothing buffered there is no group to match, so current is reset and
				// GetSequence returns no rows.
				if (GetLength() == 0)
				{
					this.current = null;
					return;
				}
				// A probe whose boundary key hash matches a group makes that group current and
				// rewinds its cursor; a miss leaves current null, so GetSequence returns null.
				int hash = this.BuildBoundaryKey(row).GetHashCode();
				if (ContainsKey(hash))
				{
					this.current = this.J(hash);
					this.current.ResetCursor();
				}
				else
				{
					this.current = null;
				}
			}
			public IRowList GetSequence()
			{
				if (this.current == null)
				{
					return null;
				}
				else
				{
					return this.current.ReadNext();
				}
			}
			/// <summary>
			/// Each group is emptied before the map itself, and the row count goes back to 0.
			/// </summary>
			public void Clear2()
			{
				foreach (object value in Values)
				{
					IRowGroup group = (IRowGroup)value;
					group.Clear();
				}
				Clear();
				rowCount = 0;
			}
			public int GetLength()
			{
				return rowCount;
			}
			/// <summary>
			/// Returns null when the column index is non-negative and f() exceeds it. Otherwise
			/// every buffered key becomes one value tuple. A single key column with a single group
			/// gives an EQUAL criterion, and anything else gives an IN of the column list against
			/// the tuple list, wrapped in parentheses.
			/// </summary>
			public string BuildFilter(ColumnFunction function)
			{
				if (function.GetColumnIndex() >= 0 && f() > function.GetColumnIndex())
				{
					return null;
				}
				ItemList2<EvdeFen.Sql.SqlExpression> expressions = new ItemList2<EvdeFen.Sql.SqlExpression>();
				int[] positions = new int[this.keys.tG()];
				int index = 0;
				using (ItemEnumerator<ColumnReference> columns = this.keys.i())
				{
					while (columns.MoveNext())
					{
						ColumnReference column = columns.Current;
						CriteriaDisjunction disjunction = predicates.yj(column);
						// Key columns whose boundary has a value expression keep position -1 and
						// are left out of the filter; the others contribute their main expression
						// and record their boundary type.
						positions[index] = -1;
						using (ItemEnumerator<CriteriaGroup> groups = disjunction.i())
						{
							if (groups.MoveNext())
							{
								using (ItemEnumerator<Criteria2> entries = groups.Current.i())
								{
									if (entries.MoveNext())
									{
										BoundarySpec boundary = ((ValueHolder<BoundarySpec>)entries.Current.GetColumn()).GetValue();
										AssertHelper.AssertWithMessage(boundary != null && (boundary.HasValueExpression() || !(boundary.GetValueIndex() < 0)), "Incorrect boundaries");
										if (!boundary.HasValueExpression())
										{
											expressions.Add(boundary.GetMainExpression());
											positions[index] = this.boundaryTypes[index];
										}
									}
								}
							}
						}
						index++;
					}
				}

				EvdeFen.Sql.SqlExpression[] columnExpressions = expressions.T(typeof(EvdeFen.Sql.SqlExpression));
				ItemList2<ItemList2<EvdeFen.Sql.SqlExpression>> rows = new ItemList2<ItemList2<EvdeFen.Sql.SqlExpression>>();
				foreach (IRowGroup group in Values)
				{
					ItemList2<EvdeFen.Sql.SqlExpression> row = new ItemList2<EvdeFen.Sql.SqlExpression>();
					for (int column = 0; column < group.tG(); column++)
					{
						if (positions[column] >= 0)
						{
							IRowItem value = group.GetRowAt(column);
							if (this.boundaryTypes != null)
							{
								value = ColumnValueHelper.S(value, this.boundaryTypes[column], this.boundaryLengths[column], predicates.GetContext());
							}
							// Each value is converted to the boundary type and formatted as text
							// by the context's evaluator, then wrapped as a string literal. The
							// function is applied to it only for positions of the type tested
							// here.
							string text = predicates.GetContext().GetEvaluator(false).FormatForOutput(value.GetValue());
							EvdeFen.Sql.SqlExpression literal = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, text));
							EvdeFen.Sql.SqlExpression item = function.HasFunction() && positions[column] == SessionContext.DataTypeCodes.B.Y() ? function.Apply(literal) : literal;
							row.Add(item);
						}
					}
					rows.Add(row);
				}

				EvdeFen.Sql.SqlExpressionList[] lists = new EvdeFen.Sql.SqlExpressionList[rows.tG()];
				for (int rowIndex = 0; rowIndex < rows.tG(); rowIndex++)
				{
					EvdeFen.Sql.SqlExpression[] values = rows.yG(rowIndex).T(typeof(EvdeFen.Sql.SqlExpression));
					lists[rowIndex] = new EvdeFen.Sql.SqlExpressionList(values);
				}

				// When a function is present, each selected column expression is wrapped in a
				// formula with the function's name. expressionIndex follows only the positions
				// that were kept, so it stays aligned with columnExpressions.
				if (function.HasFunction())
				{
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
					int expressionIndex = 0;
					for (int positionIndex = 0; positionIndex < positions.Length; positionIndex++)
					{
						if (positions[positionIndex] >= 0)
						{
							arguments.Clear();
							arguments.Add(columnExpressions[expressionIndex]);
							EvdeFen.Sql.SqlFormulaColumn formula = new EvdeFen.Sql.SqlFormulaColumn(function.GetFunctionName(), arguments);
							columnExpressions[expressionIndex] = formula;
							expressionIndex++;
						}
					}
				}

				EvdeFen.Sql.SqlCriteria criteria;
				// Example: one key column and one buffered group give column = (value). Two groups
				// give (column) IN ((value1), (value2)).
				if (columnExpressions.Length == 1 && lists.Length == 1)
				{
					criteria = new EvdeFen.Sql.SqlCriteria(columnExpressions[0], EvdeFen.Sql.ComparisonType.EQUAL, lists[0]);
				}
				else
				{
					EvdeFen.Sql.SqlExpressionList valueList;
					EvdeFen.Sql.SqlExpression[] items = lists;
					valueList = new EvdeFen.Sql.SqlExpressionList(items);
					criteria = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlExpressionList(columnExpressions), EvdeFen.Sql.ComparisonType.IN, valueList);
				}

				return "(" + EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(criteria) + ")";
			}
		}
	}
}
