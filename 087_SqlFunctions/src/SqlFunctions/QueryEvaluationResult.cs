/*
 * Decides how much of a parsed SELECT can be handed on as is, by walking its tables, joins, WHERE
 * tree, grouping, HAVING, ordering, limit and offset once, in the constructor. Each clause found
 * unpushable is filed under its OperationRank in UnsupportedOperations and lowers resultInfo
 * through LowerResultInfo, where None outranks Partial. Callers read the outcome afterwards
 * through GetResultInfo and GetUnsupportedOperations; nothing changes after construction.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class QueryEvaluationResult : IQueryEvaluationResult {
		
		/// <summary>
		/// Starts at Partial and can only move to None, so with the values passed in this class it
		/// ends as None if any table or join was unpushable, and as Partial otherwise.
		/// </summary>
		private ResultInfo resultInfo = ResultInfo.Partial;
        
		/// <summary>
		/// Maps each OperationRank to the elements found for it; a rank can be present with an
		/// empty list when AddUnsupported got a null element, as for a whole WHERE or HAVING
		/// clause.
		/// </summary>
		internal TypedHashtable<OperationRank, ItemList<object>> UnsupportedOperations = new TypedHashtable<OperationRank, ItemList<object>>();
		
		public QueryEvaluationResult(SQLQuery query) {
			init(query);
		}
		
		public ResultInfo GetResultInfo() {
			return resultInfo;
		}
		
		public SQLQuery GetExecutableQuery() {
			return null;
		}
		
		public ItemList<object> GetUnsupportedElements() {
			return null;
		}

		public TypedHashtable<object, object> GetExecutionTips() {
			return null;
		}

		public TypedHashtable<OperationRank, ItemList<object>> GetUnsupportedOperations() {
			return UnsupportedOperations;
		}
		
		private void init(SQLQuery query) {
			SqlParser sqlStatement = query.GetQuery();

			if (query != null && sqlStatement.GetSelect() != null) {
				SqlQueryStatement select = sqlStatement.GetSelect();

				if (select is SqlSelectStatement) {
					foreach (SqlTable table in ((SqlSelectStatement) select).GetTables()) {
						if (!IsPushableTable(table)) {
							LowerResultInfo(ResultInfo.None);
							AddUnsupported(table, OperationRank.SubSelect);
						}
					}
				} else if (!IsPushableTable(select.GetTable())) {
					LowerResultInfo(ResultInfo.None);
					AddUnsupported(select.GetTable(), OperationRank.SubSelect);
				}

				// Every join is counted as unsupported, whatever its kind or condition.
				foreach (SqlJoin sqlJoin in select.GetJoins()) {
					LowerResultInfo(ResultInfo.None);
					AddUnsupported(sqlJoin, OperationRank.Join);
				}
				
				// A partly pushable WHERE tree is not reported here: IsPushableCondition files the
				// failing side itself and returns true, so this null entry appears only when the
				// tree as a whole fails.
				if (select.GetCriteria() != null && !IsPushableCondition(select.GetCriteria())) {
					LowerResultInfo(ResultInfo.Partial);
					AddUnsupported(null, OperationRank.Where);
				}

				if (select.GetGroupBy() != null) {
					foreach (SqlExpression se in select.GetGroupBy()) {
						LowerResultInfo(ResultInfo.Partial);
						AddUnsupported(se, OperationRank.Grouping);
					}
				}

				if (select is SqlSelectStatement && ((SqlSelectStatement) select).GetHavingClause() != null) {
					LowerResultInfo(ResultInfo.Partial);
					AddUnsupported(null, OperationRank.Having);
				}

				if (select.GetOrderBy() != null) {
					foreach (SqlOrderSpec oby in select.GetOrderBy()) {
						LowerResultInfo(ResultInfo.Partial);
						AddUnsupported(oby, OperationRank.OrderBy);
					}
				}

				if (select.GetLimitExpr() != null) {
					LowerResultInfo(ResultInfo.Partial);
					AddUnsupported(select.GetLimitExpr(), OperationRank.Limit);
				}

				if (select.GetOffsetExpr() != null) {
					LowerResultInfo(ResultInfo.Partial);
					AddUnsupported(select.GetOffsetExpr(), OperationRank.Offset);
				}
			}
		}
		
		/// <summary>
		/// Nested-query and function-value tables are the only kinds rejected; any other table
		/// passes.
		/// </summary>
		private bool IsPushableTable(SqlTable sqlTable) {
			if (sqlTable.IsNestedQueryTable()) {
				return false;
			}
			
			if (sqlTable.IsFunctionValueTable()) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns false for a non-AND condition, for a condition whose two sides both fail, or for
		/// a criterion other than EQUAL, LIKE or the custom op 'PREDICT TRUE'; other node types
		/// pass. If only the right side of an AND fails, that right expression is filed under
		/// Where, Partial is set and true comes back, so the caller adds no null Where entry.
		/// </summary>
		private bool IsPushableCondition(SqlConditionNode node) {
			if (node is SqlCondition) {
				SqlCondition condition = (SqlCondition) node;

				if (SqlLogicalOperator.And != condition.GetLogicOp()) {
					return false;
				}

				bool left = true;
				bool right = true;

				SqlExpression leftEx = condition.GetLeft();

				if (leftEx is SqlConditionNode) {
					left = IsPushableCondition((SqlConditionNode) leftEx);
				}

				SqlExpression rightEx = condition.GetRight();

				if (rightEx is SqlConditionNode) {
					right = IsPushableCondition((SqlConditionNode) rightEx);
				}

				if (!left && !right) {
					return false;
				}
				
				if (!left) {
					AddUnsupported(leftEx, OperationRank.Where);
					LowerResultInfo(ResultInfo.Partial);

				} else if (!right) {
					AddUnsupported(rightEx, OperationRank.Where);
					LowerResultInfo(ResultInfo.Partial);
				}

			} else if (node is SqlCriteria) {
				SqlCriteria criterion = (SqlCriteria) node;

				if (ComparisonType.EQUAL != criterion.GetOperator() && ComparisonType.LIKE != criterion.GetOperator() && !"PREDICT TRUE".Equals(criterion.GetCustomOp())) {
					return false;
				}
			}

			return true;
		}

		private void LowerResultInfo(ResultInfo to) {
			if (to == ResultInfo.Partial) {
				if (resultInfo == ResultInfo.None) {
					return;
				}

			} else if (to == ResultInfo.None) {
				if (resultInfo == ResultInfo.None) {
					return;
				}
			}
			
			resultInfo = to;
		}

		/// <summary>
		/// The list is created on first use of a rank, so even a null element registers the rank as
		/// a key.
		/// </summary>
		private void AddUnsupported(object element, OperationRank opr) {
			ItemList<object> el;

			if (!UnsupportedOperations.ContainsKey(opr)) {
				el = new ItemList<object>();
				UnsupportedOperations.Put(opr, el);
			} else {
				el = UnsupportedOperations.Get(opr);
			}
		
			if (element != null) {
				el.Add(element);
			}
		}
	}
}
