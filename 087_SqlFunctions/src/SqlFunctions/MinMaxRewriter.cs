/*
 * Rewrites SELECT MIN(col) or MAX(col) over one plain table into an inner query sorted on col,
 * ascending for MIN or descending for MAX, with LIMIT 1. An outer select then reapplies the
 * aggregate to the inner column's alias. Example: SELECT MAX(price) AS m FROM t becomes SELECT
 * MAX(m) FROM (SELECT t.price AS m FROM t ORDER BY t.price DESC LIMIT 1). BuildQuery gives up on
 * GROUP BY, ORDER BY, HAVING, more than one table, or any column that is not MIN/MAX over a column
 * reference. CreateExecution then runs the query through the session and returns null unless the
 * plan can use that order.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	sealed class MinMaxRewriter : TableStatementResolver {

		/// <summary>
		/// IsMinOrMax adds only the aggregates that IsPushable rejects.
		/// </summary>
		private ItemList<SqlFormulaColumn> unpushedColumns = new ItemList<SqlFormulaColumn>();
		private static String MinName = "MIN";
		private static String MaxName = "MAX";

		public MinMaxRewriter(IDataStatement rtst, IFunctionResolver res) : base(rtst, res) {
		}

		private bool IsMinOrMax(SqlExpression expr) {
			IFunction func = base.FindAggregate(expr);
			if(func == null) {
				return false;
			}
			if (StringUtil.NamesEqual(func.GetName(), MinName) || StringUtil.NamesEqual(func.GetName(), MaxName)) {
				SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)expr).GetParameters();
				if(parameters != null && parameters.Size() == 1 && (parameters.Get(0)) is SqlGeneralColumn) {
					if (!base.IsPushable(func)) {
						unpushedColumns.Add((SqlFormulaColumn)expr);
					}
					return true;
				}
			}
			return false;
		}

		protected override SqlQueryStatement BuildQuery(IDataStatement rtst) {
			SqlQueryStatement statement = rtst.GetQuery().GetQuery().GetSelect();
			if(!(statement is SqlSelectStatement)) {
				return null;
			}
			if(statement.GetGroupBy() != null && statement.GetGroupBy().Size() > 0) {
				return null;
			}
			if(statement.GetOrderBy() != null && statement.GetOrderBy().Size() > 0) {
				return null;
			}
			SqlSelectStatement selectStatement = (SqlSelectStatement)statement;
			if(selectStatement.GetHavingClause() != null) {
				return null;
			}
			SqlCollection<SqlTable> tables = selectStatement.GetTables();
			if(tables == null || tables.Size() != 1) {
				return null;
			}
			SqlTable table = statement.GetTable();
			if(table.HasJoin() || table.IsNestedQueryTable() || table.IsNestedJoinTable() || table.IsFunctionValueTable()) {
				return null;
			}
			foreach(SqlColumn column in statement.GetColumns()) {
				if(!IsMinOrMax(column)) {
					return null;
				}
			}
			SqlGeneralColumn colRef = null;
			SqlFormulaColumn func = null;
			SqlCollection<SqlColumn> cols = null;
			using(var enumerator = unpushedColumns.i()) {
				while(enumerator.MoveNext()) {
					SqlFormulaColumn formulaCol = enumerator.Current;
					SqlCollection<SqlExpression> parameters = formulaCol.GetParameters();
					if(parameters == null || parameters.Size() > 1) {
						return null;
					}
					SqlExpression param = parameters.Get(0);
					if(!(param is SqlGeneralColumn)) {
						return null;
					}
					SqlGeneralColumn paramCol = (SqlGeneralColumn)param;
					// The first aggregate fixes the column and the function. A later one with
					// another column or another function, such as MIN(a) with MAX(a), or MIN(a)
					// with MIN(b), abandons the rewrite.
					if (colRef == null) {
						colRef = paramCol;
						func = formulaCol;
					} else if (!StringUtil.NamesEqual(colRef.GetColumnName(), paramCol.GetColumnName()) || !StringUtil.NamesEqual(func.GetColumnName(), formulaCol.GetColumnName())) {
						return null;
					}
					SqlColumn col = new SqlGeneralColumn((SqlTable)table.Clone(), paramCol.GetColumnName(), formulaCol.GetAlias());
					if(cols == null) {
						cols = new SqlCollection<SqlColumn>();
					}
					cols.Add(col);
				}
			}
			// Pushable aggregates never reach cols, so the column count matches only when none of
			// the selected aggregates is pushable.
			if(colRef == null || cols.Size() != statement.GetColumns().Size()) {
				return null;
			}
			bool isMin = StringUtil.NamesEqual(func.GetColumnName(), MinName);
			SqlSelectStatement innerStatement = (SqlSelectStatement)statement.Clone();
			innerStatement.SetColumns(cols);
			SqlOrderSpec order = new SqlOrderSpec(new SqlGeneralColumn((SqlTable)table.Clone(), colRef.GetColumnName()), isMin ? SortOrder.Asc : SortOrder.Desc, true, false);
			SqlCollection<SqlOrderSpec> orderList = new SqlCollection<SqlOrderSpec>();
			orderList.Add(order);
			innerStatement.SetOrderBy(orderList);
			// One row is enough, because the sort puts the minimum or maximum first.
			innerStatement.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "1"));
			SqlCollection<SqlColumn> newCols = new SqlCollection<SqlColumn>();
			foreach(SqlColumn col in cols) {
				SqlCollection<SqlExpression> newParams = new SqlCollection<SqlExpression>();
				// The outer aggregate refers to the inner column by its alias. Over the single
				// inner row it returns the same value.
				newParams.Add(new SqlGeneralColumn(col.GetAlias()));
				SqlFormulaColumn newCol = new SqlFormulaColumn(isMin ? MinName : MaxName, newParams);
				newCols.Add(newCol);
			}
			// The outer statement is built fresh, so WHERE and any other clause exist only in the
			// inner query.
			SqlTable outerTable = new SqlTable(innerStatement, table.GetAlias());
			var newStatement = new SqlSelectStatement(statement.GetDialectProcessor());
			newStatement.SetTable(outerTable);
			newStatement.SetColumns(newCols);
			return newStatement;
		}
		/// <summary>
		/// A None result from RunQuery declines the rewrite. A Partial result declines it unless
		/// the analyzed plan can use top-level order. A full result goes straight to the base
		/// execution.
		/// </summary>
		protected override QueryExecutor CreateExecution(IDataSession session, IStatementContext context, bool deferred) {
			SQLQuery query = context.GetQuery();
			IQueryEvaluationResult evaluation = session.RunQuery(query);
			ResultInfo resultInfo = evaluation.GetResultInfo();
			if (resultInfo != ResultInfo.None) {
				if (resultInfo == ResultInfo.Partial) {
					QueryPlan plan = new QueryPlan(query.GetQuery().GetStatement(), session.GetContext(), session.GetStatistics());
					plan.Analyze(evaluation, false);
					if (!plan.CanUseTopLevelOrder()) {
						return null;
					}
				}
			} else {
				return null;
			}
			return base.CreateExecution(session, context, deferred);
		}
	}
}
