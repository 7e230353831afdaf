/*
 * Rewrites aggregate functions with OVER (PARTITION BY …) into joins with grouped subqueries. For
 * each such column, a clone of the statement selecting that aggregate plus the partition columns,
 * grouped by them, becomes a derived table. The select column is replaced by a reference into that
 * table, which is inner-joined on equality of the partition columns. Example: SELECT SUM(x) OVER
 * (PARTITION BY g) AS s FROM t becomes t joined to (SELECT SUM(x) AS s, g FROM t GROUP BY g),
 * matching on g. Returns null for non-aggregate OVER, ORDER BY or a frame in OVER, non-column
 * partition items, or FROM tables not linked by ON. GROUP BY with OVER throws.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	sealed class OverClauseRewriter : TableStatementResolver {

		public OverClauseRewriter(IDataStatement rtst, IFunctionResolver res) : base(rtst, res) {
		}

		protected override SqlQueryStatement BuildQuery(IDataStatement rtst) {
			SqlQueryStatement statement = rtst.GetQuery().GetQuery().GetSelect();
			if(!(statement is SqlSelectStatement)) {
				return null;
			}
			SqlCollection<SqlColumn> columns = statement.GetColumns();
			ItemList<SqlFormulaColumn> overColumns = null;
			foreach(SqlColumn col in columns) {
				if(col is SqlFormulaColumn) {
					SqlFormulaColumn func = (SqlFormulaColumn)col;
					if(func.GetOverClause() != null) {
						if(overColumns == null) {
							overColumns = new ItemList<SqlFormulaColumn>();
						}
						// Any non-aggregate function with an OVER clause abandons the rewrite for
						// the whole statement.
						if(!SelectPlanner.IsAggregateName(func.GetColumnName())) {
							return null;
						}
						overColumns.Add(func);
					}
				}
			}
			if(overColumns == null) {
				return null;
			}
			SqlCollection<SqlExpression> groupBy = statement.GetGroupBy();
			if(groupBy != null && groupBy.Size() > 0) {
				throw new Exception("Cannot use GROUP BY in a query containing OVER clause.");
			}
			SqlSelectStatement newStatement = (SqlSelectStatement)statement.Clone();
			SqlCollection<SqlColumn> newColumns = newStatement.GetColumns();
			ItemList<SqlTable> partitionTables = new ItemList<SqlTable>();
			ItemList<SqlConditionNode> partitionConditions = new ItemList<SqlConditionNode>();
			using(var enumerator = overColumns.i()) {
				while(enumerator.MoveNext()) {
					SqlFormulaColumn formulaCol = enumerator.Current;
					SqlOverClause overClause = formulaCol.GetOverClause();
					SqlCollection<SqlExpression> partitionExprs = overClause.GetPartitionClause();
					SqlCollection<SqlOrderSpec> orderSpecs = overClause.GetOrderClause();
					if(orderSpecs != null && orderSpecs.Size() > 0) {
						return null; // ORDER BY in OVER clause is not implemented.
					}
					if(overClause.GetFrameClause() != null) {
						return null;
					}
					string alias = formulaCol.GetAlias();
					// A unique name keeps derived tables apart when the same aggregate appears
					// more than once.
					string refAlias = QueryStatementBuilder.NextUniqueName(formulaCol.GetColumnName()) + "_partition";
					SqlFormulaColumn func = new SqlFormulaColumn(formulaCol.GetColumnName(), alias, formulaCol.GetParameters());
					SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
					cols.Add(func);
					SqlSelectStatement subStmt = (SqlSelectStatement)statement.Clone();
					subStmt.SetColumns(cols);
					// With an empty partition list the subquery is grouped over nothing, and its
					// join condition stays null.
					subStmt.SetGroupByClause(partitionExprs, false);
					subStmt.SetOrderBy(new SqlCollection<SqlOrderSpec>());
					SqlTable subTable = new SqlTable(subStmt, refAlias, refAlias);
					// The reference comparison finds this exact column object. Its replacement
					// goes at the same index in the clone's column list.
					for(int i = 0; i < columns.Size(); i++) {
						if(columns.Get(i) == formulaCol) {
							SqlColumn newCol = new SqlGeneralColumn(subTable, alias);
							newColumns.RemoveAt(i);
							newColumns.Add(i, newCol);
							break;
						}
					}
					ItemList<SqlCriteria> list = new ItemList<SqlCriteria>();
					foreach(SqlExpression expr in partitionExprs) {
						if(!(expr is SqlColumn)) {
							return null; // A constant or function or something is in PARTITION BY clause.
						}
						// Each partition column is also selected by the subquery, so the outer
						// side can be compared with it.
						SqlColumn pcol = (SqlColumn)expr.Clone();
						SqlColumn stmtCol = (SqlColumn)expr.Clone();
						cols.Add(stmtCol);
						list.Add(new SqlCriteria(pcol, ComparisonType.EQUAL, new SqlGeneralColumn(subTable, pcol.GetAlias())));
					}
					// Two or more equality tests are combined by nesting each new one into an
					// EQUAL SqlCriteria with the node built so far.
					SqlConditionNode node = null;
					if(list.CM() > 0) {
						node = list.hx(0);
						for(int i = 1; i < list.CM(); i++) {
							node = new SqlCriteria((SqlExpression)node, ComparisonType.EQUAL, (SqlExpression)list.hx(i));
						}
					}
					partitionTables.Add(subTable);
					partitionConditions.Add(node);
				}
			}
			SqlJoin join = null;
			// Working from the last partition table back, each one carries the join built so far.
			// The first partition table ends up outermost.
			for(int i = partitionTables.CM() - 1; i >= 0; i--) {
				SqlTable table = JoinRemover.WithJoin(partitionTables.hx(i), join);
				SqlConditionNode node = partitionConditions.hx(i);
				join = new SqlJoin(JoinType.INNER, table, node);
			}
			var tables = newStatement.GetTables();
			bool single = tables.Size() == 1;
			// The existing FROM tables are relinked from last to second. Each takes the join chain
			// built so far and is joined using its predecessor's join type and ON condition.
			for(int i = tables.Size() - 1; i >= 1; i--) {
				var table = JoinRemover.WithJoin(tables.Get(i), join);
				var pjoin = tables.Get(i - 1).GetJoin();
				if(pjoin == null) {
					return null; // JOIN is not connected each other using ON clause.
				}
				join = new SqlJoin(pjoin.GetJoinType(), table, pjoin.GetCondition());
			}
			var newTable = JoinRemover.WithJoin(tables.Get(0), join);
			newStatement.SetColumns(newColumns);
			newStatement.SetTable(newTable);
			if(single) {
				this.SetTable(newTable);
			}
			return newStatement;
		}

	}
}
