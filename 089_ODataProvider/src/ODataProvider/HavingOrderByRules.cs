// The Having and OrderBy rules of PushdownStrategy.CreateStrategy, whose readable twins are 088's first-commit
// HavingRewriter and OrderByRewriter (AggregateViewRule.cs), with the select-list helpers of 088's PassThroughRewriter
// they build on (ColumnSplitter: SubstituteColumns, FindMatchingColumn, ExpressionsEqual, CloneWithNewAlias, ProcessColumn,
// ProcessSelectList, BuildColumnAliases). HavingRule: a one-table query runs without its HAVING, ORDER BY, OFFSET and LIMIT
// as a nested query and its HAVING becomes a WHERE over the nested query's aliased columns. OrderByRule: a one-table query
// runs without its OFFSET and LIMIT as a nested query, its select list split into what the nested query returns and what the
// outer query computes, its ORDER BY rewritten over the nested query's aliases. Both are RequiresClientEvaluation false, as
// 088's NeedsNestedQuery. 088's TrackedSelectStatement copies are plain SELECT copies here (their mode only marks the
// execution tip's kind, which 089's analyzer does not name); names compare without case, as 088's SqlNames.NamesEqual.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal class HavingRule : WhereRule {
        public HavingRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        public override bool RequiresClientEvaluation() { return false; }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) {
            SqlStatement statement = analyzer.GetStatement3();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }
            SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
            if (tables == null || tables.Size() != 1 || tables.Get(0).HasJoin()) {
                return null;
            }
            SqlSelectStatement inner = (SqlSelectStatement)statement.Clone();
            SqlSelectStatement outer = (SqlSelectStatement)inner.Clone();
            outer.SetCriteria(null);
            outer.SetTable(null);
            outer.SetGroupByClause(new SqlCollection<SqlExpression>(), inner.GetEachGroupBy());
            outer.SetTables(new SqlCollection<SqlTable>());
            inner.SetLimitExpr(null);
            inner.SetOffsetExpr(null);
            inner.SetOrderBy(new SqlCollection<SqlOrderSpec>());
            inner.SetHavingClause(null);
            SqlCollection<SqlColumn> innerColumns = inner.GetColumns();
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in innerColumns) {
                outerColumns.Add(new SqlGeneralColumn(column.GetAlias(), column.GetAlias()));
            }
            outer.SetColumns(outerColumns);
            SqlConditionNode having = outer.GetHavingClause();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            CollectServerColumns(having, analyzer.GetRankedItems(OperationRank.Having), columns, analyzer, true);
            SqlTable innerTable = new SqlTable(null, null, tables.Get(0).GetName(), tables.Get(0).GetAlias(), null, null, inner, null, null, null);
            outer.SetTable(innerTable);
            KeyValueMap<SqlColumn, SqlColumn> columnMap = ColumnSplitter.BuildColumnAliases(analyzer, columns, innerTable, outerColumns, innerColumns, null, new SqlCollection<SqlColumn>());
            inner.SetColumns(innerColumns);
            outer.SetCriteria((SqlConditionNode)ColumnSplitter.SubstituteColumns(having, columnMap));
            outer.SetHavingClause(null);
            return outer;
        }
    }

    internal class OrderByRule : HavingRule {
        public OrderByRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        /// <summary>The ORDER BY over the nested query's aliases (the expressions the nested query lacks added to it); the caller's list is cleared.</summary>
        public static SqlCollection<SqlOrderSpec> RewriteOrderBy(PushdownAnalyzer analyzer, SqlCollection<SqlOrderSpec> orderBy, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, KeyValueMap<string, string> functionMap, SqlCollection<SqlColumn> resultColumns) {
            SqlCollection<SqlOrderSpec> result = new SqlCollection<SqlOrderSpec>();
            if (orderBy == null || orderBy.Size() == 0) {
                return result;
            }
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            ItemList2<object> operations = analyzer.GetRankedItems(OperationRank.OrderBy);
            foreach (SqlOrderSpec spec in orderBy) {
                CollectServerColumns(spec.GetExpr(), operations, columns, analyzer, true);
            }
            KeyValueMap<SqlColumn, SqlColumn> columnMap = ColumnSplitter.BuildColumnAliases(analyzer, columns, table, outerColumns, innerColumns, functionMap, resultColumns);
            foreach (SqlOrderSpec spec in orderBy) {
                result.Add(new SqlOrderSpec(ColumnSplitter.SubstituteColumns(spec.GetExpr(), columnMap), spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls()));
            }
            orderBy.Clear();
            return result;
        }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) {
            SqlStatement statement = analyzer.GetStatement3();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }
            SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
            SqlTable firstTable = tables.Size() > 0 ? tables.Get(0) : null;
            if (tables.Size() > 1 || firstTable == null || firstTable.HasJoin()) {
                return null;
            }
            SqlSelectStatement outer = (SqlSelectStatement)statement.Clone();
            SqlSelectStatement inner = (SqlSelectStatement)statement.Clone();
            inner.SetLimitExpr(null);
            inner.SetOffsetExpr(null);
            outer.SetCriteria(null);
            outer.SetHavingClause(null);
            outer.SetGroupByClause(new SqlCollection<SqlExpression>(), inner.GetEachGroupBy());
            SqlTable innerTable = new SqlTable(null, null, statement.GetTableName(), statement.GetTable().GetAlias(), null, null, inner, null, null, null);
            outer.SetTable(innerTable);
            SqlCollection<SqlColumn> originalColumns = inner.GetColumns();
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            outer.SetColumns(outerColumns);
            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            inner.SetColumns(innerColumns);
            if (!ColumnSplitter.ProcessSelectList(analyzer, originalColumns, innerTable, outerColumns, innerColumns, null, outer.GetColumns())) {
                return null;
            }
            outer.SetOrderBy(RewriteOrderBy(analyzer, inner.GetOrderBy(), innerTable, outerColumns, innerColumns, null, outer.GetColumns()));
            return outer;
        }
    }

    /// <summary>088's PassThroughRewriter helpers: a select list split into a nested query's columns and the outer query's.</summary>
    internal abstract class ColumnSplitter : DefaultRule {
        private ColumnSplitter(PushdownAnalyzer analyzer) : base(analyzer) { }

        private static bool NamesEqual(string left, string right) { return string.Equals(left, right, StringComparison.OrdinalIgnoreCase); }

        /// <summary>A copy of the expression with each mapped column replaced; values, sub-queries and other nodes stand as they are.</summary>
        internal static SqlExpression SubstituteColumns(SqlExpression expression, KeyValueMap<SqlColumn, SqlColumn> replacements) {
            if (expression is SqlColumn && replacements.ContainsKey((SqlColumn)expression)) {
                return replacements.N((SqlColumn)expression);
            }
            if (expression is SqlValueExpression || expression is SqlSubQueryExpression) {
                return expression;
            }
            if (expression is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)expression;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                foreach (SqlExpression parameter in formula.GetParameters()) {
                    parameters.Add(SubstituteColumns(parameter, replacements));
                }
                return new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
            }
            if (expression is SqlCondition) {
                SqlCondition condition = (SqlCondition)expression;
                return new SqlCondition((SqlConditionNode)SubstituteColumns(condition.GetLeft(), replacements), condition.GetLogicOp(), (SqlConditionNode)SubstituteColumns(condition.GetRight(), replacements));
            }
            if (expression is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)expression;
                return new SqlCriteria(SubstituteColumns(criteria.GetLeft(), replacements), criteria.GetOperator(), SubstituteColumns(criteria.GetRight(), replacements));
            }
            if (expression is SqlConditionNot) {
                return new SqlConditionNot((SqlConditionNode)SubstituteColumns(((SqlConditionNot)expression).GetCondition(), replacements));
            }
            if (expression is SqlExpressionList) {
                SqlExpression[] list = ((SqlExpressionList)expression).GetExprList();
                SqlExpression[] items = new SqlExpression[list.Length];
                for (int n = 0; n < list.Length; n++) {
                    items[n] = SubstituteColumns(list[n], replacements);
                }
                return new SqlExpressionList(items);
            }
            return expression;
        }

        /// <summary>An inner column that already gives this column's value: by alias against its name (not for two formulas), or equal in structure.</summary>
        private static SqlColumn FindMatchingColumn(SqlColumn column, SqlCollection<SqlColumn> columns) {
            foreach (SqlColumn candidate in columns) {
                if (NamesEqual(candidate.GetAlias(), column.GetColumnName()) && (!(candidate is SqlFormulaColumn) || !(column is SqlFormulaColumn))) {
                    return candidate;
                }
                if (ExpressionsEqual(candidate, column)) {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>Equal in structure: the same kind on both sides; parameters by type, name and value, literals by evaluated type and original value.</summary>
        private static bool ExpressionsEqual(SqlExpression left, SqlExpression right) {
            if (left is SqlGeneralColumn && right is SqlGeneralColumn) {
                return NamesEqual(((SqlGeneralColumn)left).GetColumnName(), ((SqlGeneralColumn)right).GetColumnName());
            }
            if (left is SqlFormulaColumn && right is SqlFormulaColumn) {
                SqlFormulaColumn leftFormula = (SqlFormulaColumn)left;
                SqlFormulaColumn rightFormula = (SqlFormulaColumn)right;
                if (!NamesEqual(leftFormula.GetColumnName(), rightFormula.GetColumnName())) {
                    return false;
                }
                SqlCollection<SqlExpression> leftParameters = leftFormula.GetParameters();
                SqlCollection<SqlExpression> rightParameters = rightFormula.GetParameters();
                if (leftParameters.Size() != rightParameters.Size()) {
                    return false;
                }
                for (int n = 0; n < leftParameters.Size(); n++) {
                    if (!ExpressionsEqual(leftParameters.Get(n), rightParameters.Get(n))) {
                        return false;
                    }
                }
                return true;
            }
            if (left is SqlConstantColumn && right is SqlConstantColumn) {
                return ExpressionsEqual(((SqlConstantColumn)left).GetExpr(), ((SqlConstantColumn)right).GetExpr());
            }
            if (left is SqlValueExpression && right is SqlValueExpression) {
                SqlValueExpression leftValue = (SqlValueExpression)left;
                SqlValueExpression rightValue = (SqlValueExpression)right;
                if (leftValue.IsParameter() && rightValue.IsParameter()) {
                    return leftValue.GetParameterDataType() == rightValue.GetParameterDataType() && NamesEqual(leftValue.GetParameterName(), rightValue.GetParameterName()) && object.Equals(leftValue.GetParameterValue(), rightValue.GetParameterValue());
                }
                SqlValue leftResult = leftValue.Evaluate();
                SqlValue rightResult = rightValue.Evaluate();
                return leftResult.GetValueType() == rightResult.GetValueType() && object.Equals(leftResult.GetOriginalValue(), rightResult.GetOriginalValue());
            }
            if (left is SqlCondition && right is SqlCondition) {
                return ((SqlCondition)left).GetLogicOp() == ((SqlCondition)right).GetLogicOp() && ExpressionsEqual(((SqlCondition)left).GetLeft(), ((SqlCondition)right).GetLeft()) && ExpressionsEqual(((SqlCondition)left).GetRight(), ((SqlCondition)right).GetRight());
            }
            if (left is SqlCriteria && right is SqlCriteria) {
                return ((SqlCriteria)left).GetOperator() == ((SqlCriteria)right).GetOperator() && ExpressionsEqual(((SqlCriteria)left).GetLeft(), ((SqlCriteria)right).GetLeft()) && ExpressionsEqual(((SqlCriteria)left).GetRight(), ((SqlCriteria)right).GetRight());
            }
            if (left is SqlConditionNot && right is SqlConditionNot) {
                return ExpressionsEqual(((SqlConditionNot)left).GetCondition(), ((SqlConditionNot)right).GetCondition());
            }
            if (left is SqlExpressionList && right is SqlExpressionList) {
                SqlExpression[] leftList = ((SqlExpressionList)left).GetExprList();
                SqlExpression[] rightList = ((SqlExpressionList)right).GetExprList();
                if (leftList.Length != rightList.Length) {
                    return false;
                }
                for (int n = 0; n < leftList.Length; n++) {
                    if (!ExpressionsEqual(leftList[n], rightList[n])) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>The column under a fresh generated alias; other kinds keep theirs.</summary>
        private static SqlColumn CloneWithNewAlias(SqlColumn column) {
            string alias = MakeUniqueAlias("HPC0123456789");
            if (column is SqlFormulaColumn) {
                return new SqlFormulaColumn(column.GetColumnName(), alias, (SqlCollection<SqlExpression>)((SqlFormulaColumn)column).GetParameters().Clone(), true, ((SqlFormulaColumn)column).GetOverClause());
            }
            if (column is SqlGeneralColumn) {
                return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias, column.GetValueExpr(), true);
            }
            return (SqlColumn)column.Clone();
        }

        /// <summary>One select item to the inner list, the outer list or both; false when its function is unknown or an aggregate cannot go through the map.</summary>
        internal static bool ProcessColumn(PushdownAnalyzer analyzer, SqlColumn column, bool innerOnly, KeyValueMap<string, string> aggregateMap, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, bool hasWildcard, SqlCollection<SqlColumn> aggregateColumns) {
            SqlColumn outerColumn = null;
            bool isServerSide = true;
            if (column is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                IFunction function = ResolveFormulaFunction(formula, analyzer);
                if (function == null) {
                    return false;
                }
                if (!function.IsServerSideFunction()) {
                    isServerSide = false;
                }
                if (function.IsAggregateFunction()) {
                    bool recordAggregate = innerOnly;
                    if (aggregateMap != null) {
                        if (!isServerSide) {
                            return false;
                        }
                        string functionName = function.GetName().ToUpper();
                        if (!aggregateMap.ContainsKey(functionName)) {
                            return false;
                        }
                        functionName = aggregateMap.N(functionName);
                        string alias = MakeUniqueAlias("HPC0123456789");
                        SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                        parameters.Add(new SqlGeneralColumn(table, formula.GetAlias(), alias, null, false));
                        outerColumn = new SqlFormulaColumn(functionName, formula.GetAlias(), parameters);
                        recordAggregate = true;
                        innerOnly = false;
                    }
                    if (recordAggregate && aggregateColumns != null) {
                        aggregateColumns.Add(formula);
                    }
                }
            }
            if (isServerSide && innerColumns != null) {
                innerColumns.Add(column);
            }
            if (!innerOnly) {
                if (outerColumn == null) {
                    outerColumn = NamesEqual(column.GetAlias(), "*") ? new SqlWildcardColumn(table) : hasWildcard ? null : new SqlGeneralColumn(table, column.GetAlias());
                }
                if (outerColumn != null) {
                    outerColumns.Add(outerColumn);
                }
            }
            return true;
        }

        /// <summary>The select list split: the items the analysis ranks as select-list operations stay out of the inner query, the outer one still shows them.</summary>
        internal static bool ProcessSelectList(PushdownAnalyzer analyzer, SqlCollection<SqlColumn> columns, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, KeyValueMap<string, string> aggregateMap, SqlCollection<SqlColumn> aggregateColumns) {
            ItemList2<object> selectListOperations = analyzer.GetRankedItems(OperationRank.SelectListItem);
            bool hasWildcard = false;
            foreach (SqlColumn column in columns) {
                if (NamesEqual(column.GetColumnName(), "*")) {
                    hasWildcard = true;
                    break;
                }
            }
            foreach (SqlColumn column in columns) {
                bool pushable = true;
                if (selectListOperations != null) {
                    foreach (object operation in selectListOperations) {
                        if (operation == column) {
                            pushable = false;
                            break;
                        }
                    }
                }
                if (!ProcessColumn(analyzer, column, false, aggregateMap, table, outerColumns, pushable ? innerColumns : null, hasWildcard, aggregateColumns)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Each expression mapped to a plain column of its alias in the inner query, inner columns added where none gives it; equal expressions share one alias.</summary>
        internal static KeyValueMap<SqlColumn, SqlColumn> BuildColumnAliases(PushdownAnalyzer analyzer, SqlCollection<SqlColumn> expressions, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, KeyValueMap<string, string> aggregateMap, SqlCollection<SqlColumn> aggregateColumns) {
            bool hasWildcard = false;
            foreach (SqlColumn column in innerColumns) {
                if (NamesEqual(column.GetColumnName(), "*")) {
                    hasWildcard = true;
                    break;
                }
            }
            int[] duplicateOf = new int[expressions.Size()];
            for (int first = 0; first < expressions.Size(); first++) {
                for (int second = first + 1; second < expressions.Size(); second++) {
                    if (ExpressionsEqual(expressions.Get(first), expressions.Get(second))) {
                        duplicateOf[second] = first + 1;
                    }
                }
            }
            string[] aliases = new string[expressions.Size()];
            for (int n = 0; n < expressions.Size(); n++) {
                SqlColumn column = expressions.Get(n);
                if (duplicateOf[n] > 0) {
                    aliases[n] = aliases[duplicateOf[n] - 1];
                    continue;
                }
                SqlColumn match = FindMatchingColumn(column, innerColumns);
                if (match != null) {
                    aliases[n] = match.GetAlias();
                }
                else if (!hasWildcard || column is SqlFormulaColumn) {
                    SqlColumn clone = CloneWithNewAlias(column);
                    aliases[n] = clone.GetAlias();
                    ProcessColumn(analyzer, clone, true, aggregateMap, table, outerColumns, innerColumns, hasWildcard, aggregateColumns);
                }
            }
            KeyValueMap<SqlColumn, SqlColumn> replacements = new KeyValueMap<SqlColumn, SqlColumn>();
            for (int n = 0; n < expressions.Size(); n++) {
                if (aliases[n] != null) {
                    replacements.N(expressions.Get(n), new SqlGeneralColumn(null, aliases[n], aliases[n], null, false));
                }
            }
            return replacements;
        }
    }
}
