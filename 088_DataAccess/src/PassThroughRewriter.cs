/*
 * Provides the rewriter that yields no statement, plus shared helpers for building a nested query:
 * an inner select of server-computed columns and an outer select reading them back through
 * aliases. ProcessSelectList and ProcessColumn split a select list between the two levels,
 * optionally re-aggregating aggregates through a function-name map. BuildColumnAliases names each
 * expression in the inner list, reusing a match or adding an aliased clone. It returns a column
 * map that SubstituteColumns applies to other expressions. ExpressionsEqual supplies the
 * structural comparison used for matching and duplicate detection.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
    internal class PassThroughRewriter : QueryRewriter
    {
        public PassThroughRewriter(StatementOperationAnalyzer analyzer) : base(analyzer)
        {
        }
        /// <summary>
        /// Returns null, so GetStatement yields no rewritten statement for this rewriter.
        /// </summary>
        protected override SqlQueryStatement BuildStatement(StatementOperationAnalyzer analyzer, FormulaQuery query)
        {
            return null;
        }
        /// <summary>
        /// Rebuilds an expression tree with mapped columns swapped in; a column found in the map is
        /// replaced whole, even a formula column, before its parameters are examined. Literals and
        /// subqueries are kept as they are. Formulas, conditions, criteria, NOT nodes and lists are
        /// rebuilt with substituted children, and any other expression is returned unchanged.
        /// </summary>
        protected static SqlExpression SubstituteColumns(SqlExpression expression, KeyValueMap<SqlColumn, SqlColumn> replacements)
        {
            if (expression is SqlColumn && replacements.ContainsKey(expression))
            {
                return replacements.J((SqlColumn)expression);
            }
            if (expression is SqlValueExpression || expression is SqlSubQueryExpression)
            {
                return expression;
            }
            if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)expression;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                foreach (SqlExpression parameter in formula.GetParameters())
                {
                    SqlExpression substituted = SubstituteColumns(parameter, replacements);
                    parameters.Add(substituted);
                }
                return new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
            }
            if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)expression;
                SqlExpression left = SubstituteColumns(condition.GetLeft(), replacements);
                SqlExpression right = SubstituteColumns(condition.GetRight(), replacements);
                return new SqlCondition(left, condition.GetLogicOp(), right);
            }
            if (expression is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)expression;
                SqlExpression left = SubstituteColumns(criteria.GetLeft(), replacements);
                SqlExpression right = SubstituteColumns(criteria.GetRight(), replacements);
                return new SqlCriteria(left, criteria.GetOperator(), right);
            }
            if (expression is SqlConditionNot)
            {
                return new SqlConditionNot(SubstituteColumns(((SqlConditionNot)expression).GetCondition(), replacements));
            }
            if (expression is SqlExpressionList)
            {
                SqlExpressionList list = (SqlExpressionList)expression;
                SqlExpression[] items = new SqlExpression[list.GetExprList().Length];
                int index = 0;
                foreach (SqlExpression item in list.GetExprList())
                {
                    SqlExpression substituted = SubstituteColumns(item, replacements);
                    items[index++] = substituted;
                }
                return new SqlExpressionList(items);
            }
            return expression;
        }
        /// <summary>
        /// Returns the first candidate that is structurally equal to the column, or whose alias
        /// equals the column's name unless both are formula columns; null when none matches.
        /// </summary>
        private static SqlColumn FindMatchingColumn(SqlColumn column, SqlCollection<SqlColumn> columns)
        {
            foreach (SqlColumn candidate in columns)
            {
                if (SqlNames.NamesEqual(candidate.GetAlias(), column.GetColumnName()))
                {
                    if (!(candidate is SqlFormulaColumn) || !(column is SqlFormulaColumn))
                    {
                        return candidate;
                    }
                }
                if (ExpressionsEqual(candidate, column))
                {
                    return candidate;
                }
            }
            return null;
        }
        /// <summary>
        /// Structural equality over the expression kinds below; pairs of differing kinds, and kinds
        /// not listed, compare as false. General columns compare by name only, so same-named
        /// columns of different tables are equal.
        /// </summary>
        private static bool ExpressionsEqual(SqlExpression left, SqlExpression right)
        {
            if (left is SqlGeneralColumn && right is SqlGeneralColumn)
            {
                return SqlNames.NamesEqual(((SqlGeneralColumn)left).GetColumnName(), ((SqlGeneralColumn)right).GetColumnName());
            }
            if (left is SqlFormulaColumn && right is SqlFormulaColumn)
            {
                SqlFormulaColumn leftFormula = (SqlFormulaColumn)left;
                SqlFormulaColumn rightFormula = (SqlFormulaColumn)right;
                if (!SqlNames.NamesEqual(leftFormula.GetColumnName(), rightFormula.GetColumnName()))
                {
                    return false;
                }
                SqlCollection<SqlExpression> leftParameters = leftFormula.GetParameters();
                SqlCollection<SqlExpression> rightParameters = rightFormula.GetParameters();
                if (leftParameters.Size() != rightParameters.Size())
                {
                    return false;
                }
                for (int index = 0; index < leftParameters.Size(); index++)
                {
                    if (!ExpressionsEqual(leftParameters.Get(index), rightParameters.Get(index)))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (left is SqlConstantColumn && right is SqlConstantColumn)
            {
                return ExpressionsEqual(((SqlConstantColumn)left).GetExpr(), ((SqlConstantColumn)right).GetExpr());
            }
            if (left is SqlValueExpression && right is SqlValueExpression)
            {
                SqlValueExpression leftValue = (SqlValueExpression)left;
                SqlValueExpression rightValue = (SqlValueExpression)right;
                // Two parameters match on data type, name and bound value; otherwise both values
                // are evaluated and compared by value type and original value.
                if (leftValue.IsParameter() && rightValue.IsParameter())
                {
                    if (leftValue.GetParameterDataType() != rightValue.GetParameterDataType())
                    {
                        return false;
                    }
                    if (!SqlNames.NamesEqual(leftValue.GetParameterName(), rightValue.GetParameterName()))
                    {
                        return false;
                    }
                    return object.Equals(leftValue.GetParameterValue(), rightValue.GetParameterValue());
                }
                SqlValue leftResult = leftValue.Evaluate();
                SqlValue rightResult = rightValue.Evaluate();
                return leftResult.GetValueType() == rightResult.GetValueType() && object.Equals(leftResult.GetOriginalValue(), rightResult.GetOriginalValue());
            }
            if (left is SqlCondition && right is SqlCondition)
            {
                return ((SqlCondition)left).GetLogicOp() == ((SqlCondition)right).GetLogicOp() && ExpressionsEqual(((SqlCondition)left).GetLeft(), ((SqlCondition)right).GetLeft()) && ExpressionsEqual(((SqlCondition)left).GetRight(), ((SqlCondition)right).GetRight());
            }
            if (left is SqlCriteria && right is SqlCriteria)
            {
                return ((SqlCriteria)left).GetOperator() == ((SqlCriteria)right).GetOperator() && ExpressionsEqual(((SqlCriteria)left).GetLeft(), ((SqlCriteria)right).GetLeft()) && ExpressionsEqual(((SqlCriteria)left).GetRight(), ((SqlCriteria)right).GetRight());
            }
            if (left is SqlConditionNot && right is SqlConditionNot)
            {
                SqlConditionNot leftNot = (SqlConditionNot)left;
                SqlConditionNot rightNot = (SqlConditionNot)right;
                return ExpressionsEqual(leftNot.GetCondition(), rightNot.GetCondition());
            }
            if (left is SqlExpressionList && right is SqlExpressionList)
            {
                SqlExpressionList leftList = (SqlExpressionList)left;
                SqlExpressionList rightList = (SqlExpressionList)right;
                if (leftList.GetExprList().Length != rightList.GetExprList().Length)
                {
                    return false;
                }
                for (int index = 0; index < leftList.GetExprList().Length; index++)
                {
                    if (!ExpressionsEqual(leftList.GetExprList()[index], rightList.GetExprList()[index]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Copies a column under a freshly generated alias. A formula keeps its name, a cloned
        /// parameter list and its OVER clause; a general column keeps its table, name and value
        /// expression. Other column kinds are cloned with their alias unchanged.
        /// </summary>
        private static SqlColumn CloneWithNewAlias(SqlColumn column)
        {
            string alias = QueryRewriter.GenerateAlias("HPC0123456789");
            if (column is SqlFormulaColumn)
            {
                return new SqlFormulaColumn(column.GetColumnName(), alias, (SqlCollection<SqlExpression>)((SqlFormulaColumn)column).GetParameters().Clone(), true, ((SqlFormulaColumn)column).GetOverClause());
            }
            if (column is SqlGeneralColumn)
            {
                return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias, column.GetValueExpr(), true);
            }
            return (SqlColumn)column.Clone();
        }
        /// <summary>
        /// Places one select column in the inner and outer lists. Returns false when the column
        /// can't be handled: an unresolvable formula, or, with an aggregate map, a client-side
        /// aggregate or one the map lacks. Server-side columns go to innerColumns when that list is
        /// given. Unless innerOnly, the outer list gets a reference to the inner column by its
        /// alias, a wildcard for a '*' alias, or nothing when the select already has a wildcard.
        /// </summary>
        internal static bool ProcessColumn(StatementOperationAnalyzer analyzer, SqlColumn column, bool innerOnly, KeyValueMap<string, string> aggregateMap, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, bool hasWildcard, SqlCollection<SqlColumn> aggregateColumns)
        {
            SqlColumn outerColumn = null;
            bool isServerSide = true;
            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                IFunction function = QueryRewriter.ResolveFormulaFunction(formula, analyzer);
                if (function == null)
                {
                    return false;
                }
                if (!function.IsServerSideFunction())
                {
                    isServerSide = false;
                }
                // An aggregate is recorded in aggregateColumns when the column is inner-only or
                // when it is re-aggregated through the map.
                if (function.IsAggregateFunction())
                {
                    bool recordAggregate = innerOnly;
                    if (aggregateMap != null)
                    {
                        if (!isServerSide)
                        {
                            return false;
                        }
                        // With a hypothetical map entry SUM to SUM, SUM(x) AS s stays in the inner
                        // list and the outer list gets SUM over a column named s of the inner
                        // table, aliased s, so the aggregate is applied again over the nested
                        // result. innerOnly is cleared so that this outer column is added.
                        string functionName = function.GetName().ToUpper();
                        if (!aggregateMap.ContainsKey(functionName))
                        {
                            return false;
                        }
                        functionName = aggregateMap.J(functionName);
                        string alias = QueryRewriter.GenerateAlias("HPC0123456789");
                        SqlColumn innerColumn = new SqlGeneralColumn(table, formula.GetAlias(), alias, null, false);
                        SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                        parameters.Add(innerColumn);
                        outerColumn = new SqlFormulaColumn(functionName, formula.GetAlias(), parameters);
                        recordAggregate = true;
                        innerOnly = false;
                    }
                    if (recordAggregate && aggregateColumns != null)
                    {
                        aggregateColumns.Add((SqlColumn)formula);
                    }
                }
            }
            if (isServerSide && innerColumns != null)
            {
                innerColumns.Add(column);
            }
            if (!innerOnly)
            {
                if (outerColumn == null)
                {
                    // The outer reference names the inner column by its alias. A wildcard in the
                    // select already exposes every inner column, so no separate reference is
                    // added.
                    outerColumn = SqlNames.NamesEqual(column.GetAlias(), "*") ? new SqlWildcardColumn(table) : hasWildcard ? null : new SqlGeneralColumn(table, column.GetAlias());
                }
                if (outerColumn != null)
                {
                    outerColumns.Add(outerColumn);
                }
            }
            return true;
        }
        /// <summary>
        /// Splits a whole select list through ProcessColumn and stops at the first column it
        /// rejects; hasWildcard is set when any column's name is '*'.
        /// </summary>
        protected static bool ProcessSelectList(StatementOperationAnalyzer analyzer, SqlCollection<SqlColumn> columns, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, KeyValueMap<string, string> aggregateMap, SqlCollection<SqlColumn> aggregateColumns)
        {
            ItemList2<object> selectListOperations = analyzer.GetOperations(EvdeFen.Sql.OperationRank.SelectListItem);
            bool hasWildcard = false;
            foreach (SqlColumn column in columns)
            {
                if (SqlNames.NamesEqual(column.GetColumnName(), "*"))
                {
                    hasWildcard = true;
                    break;
                }
            }
            foreach (SqlColumn column in columns)
            {
                bool pushable = true;
                if (selectListOperations != null)
                {
                    using (ItemEnumerator<object> enumerator = selectListOperations.i())
                    {
                        while (enumerator.MoveNext())
                        {
                            // A column that is itself a SelectListItem operation is kept out of
                            // the inner list (a null inner list is passed) but still gets its
                            // outer entry.
                            if (enumerator.Current == column)
                            {
                                pushable = false;
                                break;
                            }
                        }
                    }
                }
                if (!ProcessColumn(analyzer, column, false, aggregateMap, table, outerColumns, pushable ? innerColumns : null, hasWildcard, aggregateColumns))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Maps each expression to a general column named by its alias in the inner list, so
        /// SubstituteColumns can rewrite it against the nested query; returns null when
        /// ProcessColumn rejects an added column. Expressions matched by FindMatchingColumn reuse
        /// the match's alias. Others are cloned with a new alias and added inner-only, except
        /// non-formula expressions when the inner list has a wildcard, which get no entry.
        /// </summary>
        protected static KeyValueMap<SqlColumn, SqlColumn> BuildColumnAliases(StatementOperationAnalyzer analyzer, SqlCollection<SqlColumn> expressions, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, KeyValueMap<string, string> aggregateMap, SqlCollection<SqlColumn> aggregateColumns)
        {
            bool hasWildcard = false;
            foreach (SqlColumn column in innerColumns)
            {
                if (SqlNames.NamesEqual(column.GetColumnName(), "*"))
                {
                    hasWildcard = true;
                    break;
                }
            }
            // duplicateOf holds, one-based, an earlier equal index, with 0 meaning none. For three
            // equal expressions the loops leave [0, 1, 2], so index 2 copies index 1's alias,
            // which was already copied from index 0. Aliases are filled in index order, which
            // makes that chain resolve.
            int[] duplicateOf = new int[expressions.Size()];
            for (int first = 0; first < expressions.Size(); first++)
            {
                for (int second = first + 1; second < expressions.Size(); second++)
                {
                    if (ExpressionsEqual(expressions.Get(first), expressions.Get(second)))
                    {
                        duplicateOf[second] = first + 1;
                    }
                }
            }
            string[] aliases = new string[expressions.Size()];
            for (int index = 0; index < expressions.Size(); index++)
            {
                SqlColumn column = expressions.Get(index);
                if (duplicateOf[index] > 0)
                {
                    aliases[index] = aliases[duplicateOf[index] - 1];
                    continue;
                }
                string alias;
                // innerColumns grows as clones are added, so later expressions are also matched
                // against them.
                SqlColumn match = FindMatchingColumn(column, innerColumns);
                if (match == null)
                {
                    if (hasWildcard && !(column is SqlFormulaColumn))
                    {
                        alias = null;
                    }
                    else
                    {
                        SqlColumn clone = CloneWithNewAlias(column);
                        alias = clone.GetAlias();
                        if (!ProcessColumn(analyzer, clone, true, aggregateMap, table, outerColumns, innerColumns, hasWildcard, aggregateColumns))
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    alias = match.GetAlias();
                }
                aliases[index] = alias;
            }
            KeyValueMap<SqlColumn, SqlColumn> replacements = new KeyValueMap<SqlColumn, SqlColumn>();
            for (int index = 0; index < expressions.Size(); index++)
            {
                string alias = aliases[index];
                if (alias != null)
                {
                    SqlColumn column = expressions.Get(index);
                    // The replacement has no table, so it refers to the alias as a bare name.
                    replacements.x(column, new SqlGeneralColumn(null, alias, alias, null, false));
                }
            }
            return replacements;
        }
    }
}
