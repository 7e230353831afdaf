/*
 * Rewrites a single plain-table SELECT whose columns are all COUNT(1) or SUM(1) and whose HAVING
 * is one comparison between such an aggregate and a number. The result is an inner query computing
 * COUNT(*) AS COUNT_ALL without HAVING, and an outer query over it. The outer query tests
 * COUNT_ALL in its WHERE and returns COUNT_ALL under each original column's alias. Example: SELECT
 * COUNT(1) AS c FROM t HAVING COUNT(1) > 5 becomes SELECT COUNT_ALL AS c FROM (SELECT COUNT(*) AS
 * COUNT_ALL FROM t) WHERE COUNT_ALL > 5. IsCountOrSum also fills pushableColumns as a side effect,
 * and BuildQuery reads that afterwards.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	sealed class HavingCountRewriter : TableStatementResolver {

		private static String SumName = "SUM";
		private static String CountName = "COUNT";

		/// <summary>
		/// Receives each matching aggregate that IsPushable accepts, from every IsCountOrSum call,
		/// including the calls made while checking HAVING.
		/// </summary>
		private ItemList<SqlFormulaColumn> pushableColumns = new ItemList<SqlFormulaColumn>();

		private SqlFormulaColumn countAll;

		public HavingCountRewriter(IDataStatement rtst, IFunctionResolver res) : base(rtst, res) {
		}

		private SqlFormulaColumn CreateCountAll() {
			SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
			parameters.Add(new SqlWildcardColumn());
			return new SqlFormulaColumn(CountName, parameters);
		}

		/// <summary>
		/// Created once, so every reference shares the same COUNT(*) column and its COUNT_ALL
		/// alias.
		/// </summary>
		private SqlFormulaColumn GetCountAll() {
			if(countAll == null) {
				countAll = CreateCountAll();
				countAll.SetAlias("COUNT_ALL");
			}
			return countAll;
		}

		/// <summary>
		/// The expression must evaluate to a NUMBER. With requireOne set, its integer value must
		/// also be exactly 1.
		/// </summary>
		private bool IsNumericLiteral(SqlExpression expr, bool requireOne) {
			SqlValue value = expr.Evaluate();
			if (value != null && value.GetValueType() == SqlValueType.NUMBER) {
				if(!requireOne || value.GetValueAsInt(-1000) == 1) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only for a COUNT or SUM aggregate with exactly one argument that is the literal 1,
		/// such as COUNT(1) or SUM(1). COUNT(x) and SUM(2) give false.
		/// </summary>
		private bool IsCountOrSum(SqlExpression expr) {
			IFunction func = base.FindAggregate(expr);
			if(func == null) {
				return false;
			}
			if(StringUtil.NamesEqual(func.GetName(), CountName) || StringUtil.NamesEqual(func.GetName(), SumName)) {
				SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)expr).GetParameters();
				if(parameters != null && parameters.Size() == 1) {
					if(IsNumericLiteral(parameters.Get(0), true)) {
						if (base.IsPushable(func)) {
							pushableColumns.Add((SqlFormulaColumn)expr);
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only a single SqlCriteria node is handled, and a null or other node gives null. The
		/// aggregate may be on either side. The operator and the numeric literal are kept, and the
		/// aggregate side is replaced by a column named COUNT_ALL.
		/// </summary>
		private SqlCriteria RewriteHaving(SqlConditionNode node) {
			if (!(node is SqlCriteria)) {
				return null;
			}
			SqlCriteria criteria = (SqlCriteria)node;
			if (IsCountOrSum(criteria.GetLeft()) && IsNumericLiteral(criteria.GetRight(), false)) {
				return new SqlCriteria(new SqlGeneralColumn(GetCountAll().GetAlias()), criteria.GetOperator(), criteria.GetRight());
			} else if (IsCountOrSum(criteria.GetRight()) && IsNumericLiteral(criteria.GetLeft(), false)) {
				return new SqlCriteria(criteria.GetLeft(), criteria.GetOperator(), new SqlGeneralColumn(GetCountAll().GetAlias()));
			}
			return null;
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
			SqlTable table = statement.GetTable();
			// Joins, nested queries, nested joins and function tables are left alone, so COUNT(*)
			// is only taken over one plain table.
			if(table.HasJoin() || table.IsNestedQueryTable() || table.IsNestedJoinTable() || table.IsFunctionValueTable()) {
				return null;
			}
			foreach(SqlColumn column in statement.GetColumns()) {
				if(!IsCountOrSum(column)) {
					return null;
				}
			}
			SqlCriteria criteria = RewriteHaving(((SqlSelectStatement)statement).GetHavingClause());
			if(criteria == null) {
				return null;
			}
			if(pushableColumns.CM() == 0) {
				return null;
			}
			// The inner clone keeps the original WHERE and table, so rows are filtered before
			// counting. Only its HAVING and column list are replaced.
			SqlSelectStatement innerStatement = (SqlSelectStatement)statement.Clone();
			SqlTable nt = new SqlTable(innerStatement, statement.GetTableName(), statement.GetTable().GetAlias());
			SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
			foreach(SqlColumn column in statement.GetColumns()) {
				SqlColumn newColumn = new SqlGeneralColumn(nt, GetCountAll().GetAlias(), column.GetAlias());
				outerColumns.Add(newColumn);
			}
			SqlSelectStatement outerStatement = (SqlSelectStatement)statement.Clone();
			outerStatement.SetHavingClause(null);
			SqlCollection<SqlColumn> temp = new SqlCollection<SqlColumn>();
			temp.Add(GetCountAll());
			innerStatement.SetHavingClause(null);
			innerStatement.SetColumns(temp);
			outerStatement.SetTable(nt);
			// The outer clone's WHERE becomes the rewritten HAVING test against COUNT_ALL.
			outerStatement.SetCriteria(criteria);
			outerStatement.SetColumns(outerColumns);
			return outerStatement;
		}
	}
}
