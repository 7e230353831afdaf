/*
 * Inspects a parsed query and records, by OperationRank, each element this provider cannot run.
 * The elements checked are nested or function-valued tables, joins, WHERE conditions outside the
 * allowed operators, GROUP BY, HAVING, ORDER BY, LIMIT and OFFSET. The constructor runs the whole
 * analysis, so the result is fixed once the object exists. GetResultInfo and
 * GetUnsupportedOperations then report that result.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
    internal sealed partial class QueryCapabilityResult : IQueryEvaluationResult {
        private ResultInfo resultInfo = ResultInfo.Partial;
        /// <summary>
        /// Maps each rank to the elements found for it. A rank is present even when its list is
        /// empty, which happens for Where and Having.
        /// </summary>
        internal KeyValueMap<OperationRank, ItemList2<Object>> unsupportedOperations = new KeyValueMap<OperationRank, ItemList2<Object>>();
        public QueryCapabilityResult(SQLQuery query) {
            Analyze(query);
        }

        public ResultInfo GetResultInfo() {
            return resultInfo;
        }

        public SQLQuery GetExecutableQuery() {
            return null;
        }

        public ItemList2<Object> GetUnsupportedElements() {
            return null;
        }

        public KeyValueMap<object, object> GetExecutionTips() {
            return null;
        }

        public KeyValueMap<OperationRank, ItemList2<Object>> GetUnsupportedOperations() {
            return unsupportedOperations;
        }

        void Analyze(SQLQuery query) {
            SqlParser parser = query.GetQuery();
            // Nothing is recorded when the query has no SELECT part.
            if (query != null && parser.GetSelect() != null) {
                SqlQueryStatement statement = parser.GetSelect();
                if (statement is SqlSelectStatement) {
                    // A select statement can name several tables and each one is checked;
                    // otherwise only the statement's single table is checked.
                    foreach (SqlTable table in ((SqlSelectStatement)statement).GetTables()) {
                        if (!IsSimpleTable(table)) {
                            UpdateResultInfo(ResultInfo.None);
                            AddUnsupported(table, OperationRank.SubSelect);
                        }
                    }
                }
                else if (!IsSimpleTable(statement.GetTable())) {

                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(statement.GetTable(), OperationRank.SubSelect);
                }

                // Every join is recorded as unsupported, one list entry per join.
                foreach (SqlJoin join in statement.GetJoins()) {
                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(join, OperationRank.Join);
                }

                // The condition tree is checked as a whole; one disallowed criteria anywhere marks
                // the entire Where rank, with no element stored.
                if (statement.GetCriteria() != null && !IsSupportedCondition(statement.GetCriteria())) {
                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(null, OperationRank.Where);
                }

                if (statement.GetGroupBy() != null) {
                    // Each GROUP BY expression and each ORDER BY spec below is added separately
                    // under its rank.
                    foreach (SqlExpression groupBy in statement.GetGroupBy()) {
                        UpdateResultInfo(ResultInfo.None);
                        AddUnsupported(groupBy, OperationRank.Grouping);
                    }
                }

                if ((statement is SqlSelectStatement) && (((SqlSelectStatement)statement).GetHavingClause() != null)) {
                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(null, OperationRank.Having);
                }

                if (statement.GetOrderBy() != null) {
                    foreach (SqlOrderSpec orderBy in statement.GetOrderBy()) {
                        UpdateResultInfo(ResultInfo.None);
                        AddUnsupported(orderBy, OperationRank.OrderBy);
                    }
                }

                if (statement.GetLimitExpr() != null) {
                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(statement.GetLimitExpr(), OperationRank.Limit);
                }

                if (statement.GetOffsetExpr() != null) {
                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(statement.GetOffsetExpr(), OperationRank.Offset);
                }
            }
        }

        /// <summary>
        /// A table counts as simple unless it is a nested query or a function-valued table.
        /// </summary>
        bool IsSimpleTable(SqlTable table) {
            if (table.IsNestedQueryTable()) {
                return false;
            }
            if (table.IsFunctionValueTable()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recurses through condition nodes: a SqlCondition is allowed only when every side that is
        /// itself a condition node is allowed. A SqlCriteria is allowed only for EQUAL, LIKE and
        /// IN, or for the custom operator "PREDICT TRUE". For example, a compound condition with
        /// one side using "&gt;" returns false. Node types other than these two return true.
        /// </summary>
        bool IsSupportedCondition(SqlConditionNode node) {
            if (node is SqlCondition) {
                SqlCondition condition = (SqlCondition)node;
                SqlExpression left = condition.GetLeft();
                if ((left is SqlConditionNode) && !IsSupportedCondition((SqlConditionNode)left)) {
                    return false;
                }

                SqlExpression right = condition.GetRight();
                if ((right is SqlConditionNode) && !IsSupportedCondition((SqlConditionNode)right)) {
                    return false;
                }
            }
            else if (node is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)node;

                if ((ComparisonType.EQUAL != criteria.GetOperator()) && (ComparisonType.LIKE != criteria.GetOperator()) && (ComparisonType.IN != criteria.GetOperator()) && !"PREDICT TRUE".Equals(criteria.GetCustomOp())) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Partial never replaces None. None is ignored when the current value is already None or
        /// Partial. Any other value is stored as given.
        /// </summary>
        void UpdateResultInfo(ResultInfo value) {
            if (value == ResultInfo.Partial) {
                if (resultInfo == ResultInfo.None) {
                    return;
                }
            } else if (value == ResultInfo.None) {
                if (resultInfo == ResultInfo.None || resultInfo == ResultInfo.Partial) {
                    return;
                }
            }
            resultInfo = value;
        }

        void AddUnsupported(Object element, OperationRank rank) {
            ItemList2<Object> elements;

            // The first element for a rank creates its list. Later ones append to it through the
            // lookup in the else branch.
            if (!unsupportedOperations.ContainsKey(rank)) {
                elements = new ItemList2<Object>();
                unsupportedOperations.x(rank, elements);
            }
            else {
                elements = unsupportedOperations.J(rank);
            }

            // A null element still registers the rank key but adds nothing to its list.
            if (element != null) {
                elements.Add(element);
            }
        }
    }
}
