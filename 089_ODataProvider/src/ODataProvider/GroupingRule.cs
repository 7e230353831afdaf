// The Grouping rule of PushdownStrategy.CreateStrategy, whose readable twin is 088's first-commit GroupByRewriter
// (AggregateViewRule.cs, the rule 088's CreateRewriter gives the same rank), over the select-list helpers shared with
// the Having and OrderBy rules (ColumnSplitter, OrderByRule.RewriteOrderBy): when every Grouping item is the evaluator's
// marker (QueryExecutorBase.S, 088's SqlQueryEvaluator2.Sentinel), a one-table query is run as a nested query grouped as
// written, whose aggregates the outer query combines by its GROUP BY (COUNT partials added up by SUM, SUM, MIN, MAX);
// a HAVING or ORDER BY adds a second level; only the columns of the generated aliases stay in the final list. Else it is
// the Where rule. 088's TrackedSelectStatement copies are plain SELECT copies here, as in HavingOrderByRules.cs.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class GroupingRule : WhereRule {
        private static KeyValueMap<string, string> AggregateFunctions = new KeyValueMap<string, string>();

        static GroupingRule() {
            AggregateFunctions.Put("COUNT", "SUM");
            AggregateFunctions.Put("SUM", "SUM");
            AggregateFunctions.Put("MIN", "MIN");
            AggregateFunctions.Put("MAX", "MAX");
        }

        public GroupingRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        public override bool RequiresClientEvaluation() { return false; }

        private static SqlSelectStatement BuildLevel(PushdownAnalyzer analyzer, SqlSelectStatement statement, bool grouped) {
            SqlConditionNode having = statement.GetHavingClause();
            SqlSelectStatement outer = (SqlSelectStatement)statement.Clone();
            SqlSelectStatement inner = (SqlSelectStatement)statement.Clone();
            // Limit, offset and having belong to the outer query: they apply after its level is evaluated.
            inner.SetLimitExpr(null);
            inner.SetOffsetExpr(null);
            inner.SetHavingClause(null);
            outer.SetCriteria(null);
            outer.SetHavingClause(null);
            SqlTable innerTable = new SqlTable(null, null, statement.GetTableName(), statement.GetTable().GetAlias(), null, null, inner, null, null, null);
            outer.SetTable(innerTable);
            SqlCollection<SqlColumn> originalColumns = inner.GetColumns();
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            outer.SetColumns(outerColumns);
            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            inner.SetColumns(innerColumns);
            KeyValueMap<string, string> functions = grouped ? AggregateFunctions : null;
            if (!ColumnSplitter.ProcessSelectList(analyzer, originalColumns, innerTable, outerColumns, innerColumns, functions, outer.GetColumns())) {
                return null;
            }
            outer.SetOrderBy(OrderByRule.RewriteOrderBy(analyzer, inner.GetOrderBy(), innerTable, outerColumns, innerColumns, functions, outer.GetColumns()));
            if (grouped) {
                SqlCollection<SqlExpression> groupBy = new SqlCollection<SqlExpression>();
                foreach (SqlExpression expression in inner.GetGroupBy()) {
                    SqlColumn column = expression as SqlColumn;
                    if (column == null) {
                        groupBy.Add(expression);
                        continue;
                    }
                    bool found = false;
                    bool hasStar = false;
                    foreach (SqlColumn innerColumn in innerColumns) {
                        found = found || NameComparer.K(innerColumn.GetAlias(), column.GetColumnName());
                        hasStar = hasStar || NameComparer.K(innerColumn.GetColumnName(), "*");
                    }
                    // A column not selected by the nested query is added to it (unless it selects *) and grouped by its alias.
                    if (found) {
                        groupBy.Add(column);
                    } else {
                        if (!hasStar) {
                            innerColumns.Add((SqlColumn)column.Clone());
                        }
                        groupBy.Add(new SqlGeneralColumn(column.GetAlias()));
                    }
                }
                outer.SetGroupByClause(groupBy, inner.GetEachGroupBy());
            } else {
                outer.SetGroupByClause(new SqlCollection<SqlExpression>(), false);
            }
            if (having == null) {
                return outer;
            }
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            CollectServerColumns(having, analyzer.GetRankedItems(OperationRank.Having), columns, analyzer, true);
            KeyValueMap<SqlColumn, SqlColumn> columnMap = ColumnSplitter.BuildColumnAliases(analyzer, columns, innerTable, outerColumns, innerColumns, functions, outer.GetColumns());
            SqlConditionNode condition = (SqlConditionNode)ColumnSplitter.SubstituteColumns(having, columnMap);
            // With grouping in the outer query the condition stays a HAVING; without it, it is a WHERE.
            if (grouped) {
                outer.SetHavingClause(condition);
            } else {
                outer.SetCriteria(condition);
            }
            return outer;
        }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) {
            SqlStatement statement = analyzer.GetStatement3();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }
            ItemList2<object> operations = analyzer.GetRankedItems(OperationRank.Grouping);
            if (operations == null || operations.Ux() == 0) {
                return base.BuildQuery(analyzer, request);
            }
            foreach (object operation in operations) {
                if (operation != QueryExecutorBase.S) {
                    return base.BuildQuery(analyzer, request);
                }
            }
            SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
            SqlTable firstTable = tables.Size() > 0 ? tables.Get(0) : null;
            if (tables.Size() > 1 || firstTable == null || firstTable.HasJoin()) {
                return null;
            }
            SqlSelectStatement result = BuildLevel(analyzer, (SqlSelectStatement)statement, true);
            if (result == null) {
                return null;
            }
            // A HAVING or ORDER BY needs a second level that filters and sorts the grouped rows.
            if (((SqlSelectStatement)statement).GetHavingClause() != null || ((SqlSelectStatement)statement).GetOrderBy().Size() > 0) {
                result = BuildLevel(analyzer, result, false);
                if (result == null) {
                    return null;
                }
            }
            SqlCollection<SqlColumn> kept = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in result.GetColumns()) {
                if (column.GetAlias() != null && column.GetAlias().StartsWith("HPC0123456789")) {
                    kept.Add(column);
                }
            }
            result.GetColumns().Clear();
            result.GetColumns().AddRange(kept);
            return result;
        }
    }
}
