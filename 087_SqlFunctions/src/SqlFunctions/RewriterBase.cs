/*
 * Rewrites a SELECT statement from a query plan so that the work the source can run stays in an
 * inner query and the rest moves to an outer query that reads from it. RewriterBase holds static
 * helpers that work together: CollectSimpleColumns finds the columns an expression needs,
 * BuildAliasMap matches each one to an inner select-list column (adding a hidden cloned column
 * when nothing matches), and SubstituteColumns rebuilds the expression to use those aliases.
 * JoinRemover splits a join chain into a nested table plus at most one remaining join, moving
 * unsupported conjuncts of inner-join conditions into WHERE. GroupingRewriter and HavingRewriter
 * build inner and outer pairs for GROUP BY and HAVING, and GroupingRewriter falls back to
 * JoinRemover's BuildQuery through base. Every BuildQuery override returns null when it does not
 * handle the statement's shape.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    /// <summary>
    /// Base of the rewriter chain RewriterBase → JoinRemover → RewriterLayer → GroupingRewriter →
    /// HavingRewriter. Its static helpers take the plan and the column lists as arguments and share
    /// no instance state.
    /// </summary>
    internal class RewriterBase : QueryStatementBuilder {
        public RewriterBase(QueryPlan plan) 
            : base(plan) {
        }

        /// <summary>
        /// A null result means this builder produces no rewritten query. Subclasses override this
        /// to do the real work.
        /// </summary>
        protected override SqlQueryStatement BuildQuery(QueryPlan plan) {
            return null;
        }

        /// <summary>
        /// Adds to columns each maximal subexpression that can be moved as a whole. A node is not
        /// simple when checkUnsupported is set and it references an item in unsupported, or when it
        /// is a formula whose function does not resolve or is not server-side. A simple SqlColumn,
        /// including a simple formula, is added and not descended into. Otherwise the method
        /// recurses into the children and checks them only when this node was not simple. Example:
        /// HAVING SUM(x) &gt; 5 with SUM(x) unsupported: the criteria and SUM(x) both reference the
        /// item, so the method recurses down to x, which is added; the literal 5 is skipped.
        /// </summary>
        protected static void CollectSimpleColumns(SqlExpression expression, ItemList<Object> unsupported, SqlCollection<SqlColumn> columns, QueryPlan plan, bool checkUnsupported) {
            // Literal values and subqueries never add columns, so they are skipped before any
            // other check.
            if (expression is SqlValueExpression || expression is SqlSubQueryExpression) {
                return;
            }

            bool isSimple = true;
            // A null unsupported list leaves the node simple. A non-column top node then recurses
            // with checking turned off.
            if (checkUnsupported && unsupported != null) {
                foreach (object item in unsupported) {
                    if (QueryPlan.FindReference(expression, item) != ComparisonResult.NotFound) {
                        isSimple = false;
                        break;
                    }
                }
            }

            // A formula the source cannot run (no resolved function, or not server-side) must be
            // split, even if no unsupported item references it.
            if (expression is SqlFormulaColumn) {
                IFunction function = ResolveFunction((SqlFormulaColumn)expression, plan);
                if (function == null || !function.IsServerSideFunction()) {
                    isSimple = false;
                }
            }

            if (isSimple && expression is SqlColumn) {
                columns.Add((SqlColumn)expression);
                return;
            }

            if (expression is SqlFormulaColumn) {
                foreach (SqlExpression parameter in ((SqlFormulaColumn)expression).GetParameters()) {
                    // !isSimple turns checking on under a rejected node, so its parts are tested
                    // one by one. Under a simple non-column node such as an AND, checking is off.
                    CollectSimpleColumns(parameter, unsupported, columns, plan, !isSimple);
                }
            } else if (expression is SqlCondition) {
                SqlCondition condition = (SqlCondition)expression;
                CollectSimpleColumns(condition.GetLeft(), unsupported, columns, plan, !isSimple);
                CollectSimpleColumns(condition.GetRight(), unsupported, columns, plan, !isSimple);
            } else if (expression is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)expression;
                CollectSimpleColumns(criteria.GetLeft(), unsupported, columns, plan, !isSimple);
                CollectSimpleColumns(criteria.GetRight(), unsupported, columns, plan, !isSimple);
            } else if (expression is SqlConditionNot) {
                CollectSimpleColumns(((SqlConditionNot)expression).GetCondition(), unsupported, columns, plan, !isSimple);
            } else if (expression is SqlExpressionList) {
                foreach (SqlExpression item in ((SqlExpressionList)expression).GetExprList()) {
                    CollectSimpleColumns(item, unsupported, columns, plan, !isSimple);
                }
            }
        }

        /// <summary>
        /// Returns a copy of expression in which every column found in replacements is swapped for
        /// its mapped column. Formula, condition, criteria, NOT and list nodes are rebuilt as new
        /// objects, so the input tree is not changed by this method. Values, subqueries and node
        /// kinds not listed here are returned as they are.
        /// </summary>
        protected static SqlExpression SubstituteColumns(SqlExpression expression, TypedHashtable<SqlColumn, SqlColumn> replacements) {
            // The map lookup comes first, so a mapped formula column is replaced as a whole rather
            // than rebuilt parameter by parameter.
            if (expression is SqlColumn && replacements.ContainsKey((SqlColumn)expression)) {
                return replacements.Get((SqlColumn)expression);
            }
            if (expression is SqlValueExpression || expression is SqlSubQueryExpression) {
                return expression;
            } else if (expression is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)expression;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                foreach (SqlExpression parameter in formula.GetParameters()) {
                    SqlExpression substituted = SubstituteColumns(parameter, replacements);
                    parameters.Add(substituted);
                }
                // The rebuilt formula keeps only the name, the alias and the substituted
                // parameters.
                return new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
            } else if (expression is SqlCondition) {
                SqlCondition condition = (SqlCondition)expression;
                SqlExpression left = SubstituteColumns(condition.GetLeft(), replacements);
                SqlExpression right = SubstituteColumns(condition.GetRight(), replacements);
                return new SqlCondition(left, condition.GetLogicOp(), right);
            } else if (expression is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)expression;
                SqlExpression left = SubstituteColumns(criteria.GetLeft(), replacements);
                SqlExpression right = SubstituteColumns(criteria.GetRight(), replacements);
                return new SqlCriteria(left, criteria.GetOperator(), right);
            } else if (expression is SqlConditionNot) {
                return new SqlConditionNot(SubstituteColumns(((SqlConditionNot)expression).GetCondition(), replacements));
            } else if (expression is SqlExpressionList) {
                SqlExpressionList list = (SqlExpressionList)expression;
                // The new array has the same length as the original, so item positions in the list
                // are preserved.
                SqlExpression[] items = new SqlExpression[list.GetExprList().Length];
                int index = 0;
                foreach (SqlExpression item in list.GetExprList()) {
                    SqlExpression substituted = SubstituteColumns(item, replacements);
                    items[index++] = substituted;
                }
                return new SqlExpressionList(items);
            }
            return expression;
        }

        /// <summary>
        /// Returns the first candidate, in list order, that matches column, or null when none does.
        /// A candidate matches when its alias equals column's name, unless both are formula
        /// columns, or when ExpressionsEqual finds them structurally equal. Example: a HAVING
        /// reference to total matches an inner column SUM(x) AS total by alias. Because each
        /// candidate is tested both ways before the next one, an earlier structural match wins over
        /// a later alias match.
        /// </summary>
        private static SqlColumn FindAliasedColumn(SqlColumn column, SqlCollection<SqlColumn> candidates) {
            foreach (SqlColumn candidate in candidates) {
                if (StringUtil.NamesEqual(candidate.GetAlias(), column.GetColumnName())) {
                    // Two formulas are never matched by alias alone; they must pass the structural
                    // comparison below.
                    if (!(candidate is SqlFormulaColumn) || !(column is SqlFormulaColumn)) {
                        return candidate;
                    }
                }
                if (ExpressionsEqual(candidate, column)) {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares two expressions structurally and returns true only when both have the same kind
        /// and their parts are equal. Names are compared with StringUtil.NamesEqual. Operand order
        /// matters, so a = b and b = a are not equal. Any pair of different kinds, or kinds not
        /// listed, gives false.
        /// </summary>
        private static bool ExpressionsEqual(SqlExpression left, SqlExpression right) {
            // General columns are compared by column name only; their tables and aliases are not
            // looked at.
            if (left is SqlGeneralColumn && right is SqlGeneralColumn) {
                return StringUtil.NamesEqual(((SqlGeneralColumn)left).GetColumnName(), ((SqlGeneralColumn)right).GetColumnName());
            } else if (left is SqlFormulaColumn && right is SqlFormulaColumn) {
                SqlFormulaColumn leftFormula = (SqlFormulaColumn)left;
                SqlFormulaColumn rightFormula = (SqlFormulaColumn)right;
                if (!StringUtil.NamesEqual(leftFormula.GetColumnName(), rightFormula.GetColumnName())) {
                    return false;
                }

                SqlCollection<SqlExpression> leftParameters = leftFormula.GetParameters();
                SqlCollection<SqlExpression> rightParameters = rightFormula.GetParameters();
                // A differing parameter count means different calls, so the count is checked
                // before comparing parameters by position.
                if (leftParameters.Size() != rightParameters.Size()) {
                    return false;
                }

                for (int index = 0; index < leftParameters.Size(); index++) {
                    if (!ExpressionsEqual(leftParameters.Get(index), rightParameters.Get(index))) {
                        return false;
                    }
                }
                return true;
            } else if (left is SqlConstantColumn && right is SqlConstantColumn) {
                return ExpressionsEqual(((SqlConstantColumn)left).GetExpr(), ((SqlConstantColumn)right).GetExpr());
            } else if (left is SqlValueExpression && right is SqlValueExpression) {
                SqlValueExpression leftValue = (SqlValueExpression)left;
                SqlValueExpression rightValue = (SqlValueExpression)right;
                // Bound parameters must agree on data type, name and value. Other value
                // expressions are evaluated, and their results must agree on value type and
                // original value.
                if (leftValue.IsParameter() && rightValue.IsParameter()) {
                    if (leftValue.GetParameterDataType() != rightValue.GetParameterDataType()) {
                        return false;
                    }

                    if (!StringUtil.NamesEqual(leftValue.GetParameterName(), rightValue.GetParameterName())) {
                        return false;
                    }
                    return (leftValue.GetParameterValue() == null && rightValue.GetParameterValue() == null) || leftValue.GetParameterValue().Equals(rightValue.GetParameterValue());
                } else {
                    SqlValue leftResult = leftValue.Evaluate();
                    SqlValue rightResult = rightValue.Evaluate();

                    return leftResult.GetValueType() == rightResult.GetValueType() && ((leftResult.GetOriginalValue() == null && rightResult.GetOriginalValue() == null) || (leftResult.GetOriginalValue() != null && leftResult.GetOriginalValue().Equals(rightResult.GetOriginalValue())));
                }
            } else if (left is SqlCondition && right is SqlCondition) {
                // Logical conditions need the same operator and equal left and right sides,
                // compared in order.
                return ((SqlCondition)left).GetLogicOp() == ((SqlCondition)right).GetLogicOp()
                       && ExpressionsEqual(((SqlCondition)left).GetLeft(), ((SqlCondition)right).GetLeft())
                       && ExpressionsEqual(((SqlCondition)left).GetRight(), ((SqlCondition)right).GetRight());
            } else if (left is SqlCriteria && right is SqlCriteria) {
                return ((SqlCriteria)left).GetOperator() == ((SqlCriteria)right).GetOperator()
                       && ExpressionsEqual(((SqlCriteria)left).GetLeft(), ((SqlCriteria)right).GetLeft())
                       && ExpressionsEqual(((SqlCriteria)left).GetRight(), ((SqlCriteria)right).GetRight());
            } else if (left is SqlConditionNot && right is SqlConditionNot) {
                SqlConditionNot leftNot = (SqlConditionNot)left;
                SqlConditionNot rightNot = (SqlConditionNot)right;
                return ExpressionsEqual(leftNot.GetCondition(), rightNot.GetCondition());
            } else if (left is SqlExpressionList && right is SqlExpressionList) {
                SqlExpressionList leftList = (SqlExpressionList)left;
                SqlExpressionList rightList = (SqlExpressionList)right;
                if (leftList.GetExprList().Length != rightList.GetExprList().Length) {
                    return false;
                }

                for (int index = 0; index < leftList.GetExprList().Length; index++) {
                    if (!ExpressionsEqual(leftList.GetExprList()[index], rightList.GetExprList()[index])) {
                        return false;
                    }
                }
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Makes a copy of column under a new name from NextUniqueName with the prefix that
        /// GroupingRewriter.BuildQuery later filters out of the final select list. A formula copy
        /// keeps a cloned parameter collection and the OVER clause, and a general column keeps its
        /// table and value expression. Other column kinds are cloned as they are and keep their
        /// existing alias.
        /// </summary>
        private static SqlColumn CloneWithUniqueAlias(SqlColumn column) {
            string alias = QueryStatementBuilder.NextUniqueName("HPC0123456789");

            if (column is SqlFormulaColumn) {
                return new SqlFormulaColumn(column.GetColumnName(), alias, (SqlCollection<SqlExpression>)((SqlFormulaColumn)column).GetParameters().Clone(), true, ((SqlFormulaColumn)column).GetOverClause());
            } else if (column is SqlGeneralColumn) {
                return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias, column.GetValueExpr(), true);
            }
            return (SqlColumn)column.Clone();
        }

        /// <summary>
        /// Looks the formula's function up through the function resolver of the plan's source
        /// connection for the current statement. A null result is treated by the callers as a
        /// function the source cannot handle.
        /// </summary>
        private static IFunction ResolveFunction(SqlFormulaColumn column, QueryPlan plan) {
            SqlStatement statement = plan.GetStatement2();
            return ((IDataConnection)plan.GetSourceContext()).GetFunctionResolver(statement).ResolveFunction(column);
        }

        /// <summary>
        /// Puts one select-list column into the inner and outer column lists, or returns false when
        /// the rewrite cannot proceed. It fails when a formula's function does not resolve, or in
        /// grouping mode (aggregateMap non-null) when an aggregate is not server-side or is not in
        /// the map. Server-side columns join innerColumns when that list is given. A visible column
        /// gets an outer column that refers to it.
        /// </summary>
        protected static bool ProcessColumn(QueryPlan plan, SqlColumn column, bool hidden, TypedHashtable<string, string> aggregateMap, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, bool hasWildcard, SqlCollection<SqlColumn> aggregates) {
            SqlColumn outerColumn = null;
            bool serverSide = true;
            if (column is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                IFunction function = ResolveFunction(formula, plan);
                if (function == null) {
                    return false;
                }
                if (!function.IsServerSideFunction()) {
                    serverSide = false;
                }
                if (function.IsAggregateFunction()) {
                    // A hidden aggregate is always recorded in aggregates. A visible aggregate is
                    // recorded only in grouping mode, where collectAggregate is set below.
                    bool collectAggregate = hidden;
                    if (aggregateMap != null) {
                        if (!serverSide) {
                            return false;
                        }

                        // The map keys are upper case, so the name is upper-cased before lookup.
                        // Example: count(x) is looked up as COUNT and becomes SUM.
                        string functionName = function.GetName().ToUpper();
                        if (!aggregateMap.ContainsKey(functionName)) {
                            return false;
                        }

                        functionName = aggregateMap.Get(functionName);
                        string alias = QueryStatementBuilder.NextUniqueName("HPC0123456789");
                        // The outer aggregate reads the inner result through a column named by the
                        // formula's alias. Example: COUNT(x) AS c stays in the inner query, and
                        // the outer query gets SUM(c) AS c, which adds up the partial counts.
                        SqlColumn innerReference = new SqlGeneralColumn(table, formula.GetAlias(), alias, null, false);
                        SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                        parameters.Add(innerReference);
                        outerColumn = new SqlFormulaColumn(functionName, formula.GetAlias(), parameters);
                        collectAggregate = true;
                        // The outer re-aggregation must appear in the outer select list, so a
                        // hidden aggregate becomes visible here.
                        hidden = false;
                    }

                    if (collectAggregate && aggregates != null) {
                        aggregates.Add(formula);
                    }
                }
            }

            // A column that is not server-side never goes to the inner query. Only its outer
            // reference is kept.
            if (serverSide && innerColumns != null) {
                innerColumns.Add(column);
            }

            if (!hidden) {
                if (outerColumn == null) {
                    // A column aliased * becomes a wildcard over table. When the select list has a
                    // wildcard, other plain columns get no outer column of their own; otherwise
                    // the outer column refers to the inner column by its alias.
                    outerColumn = StringUtil.NamesEqual(column.GetAlias(), "*") ? new SqlWildcardColumn(table) : (hasWildcard ? null : new SqlGeneralColumn(table, column.GetAlias()));
                }

                if (outerColumn != null) {
                    outerColumns.Add(outerColumn);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs ProcessColumn on each select-list column in order and stops at the first failure,
        /// so on false the output lists may already be partly filled.
        /// </summary>
        protected static bool ProcessSelectList(QueryPlan plan, SqlCollection<SqlColumn> columns, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, SqlCollection<SqlColumn> aggregates) {
            // Items in unsupported are matched to columns by reference. An unsupported column is
            // still processed but with a null inner list, so it gets an outer entry but no inner
            // one.
            ItemList<Object> unsupported = plan.GetUnsupportedAt(OperationRank.SelectListItem);
            bool hasWildcard = false;
            foreach (SqlColumn column in columns) {
                // The wildcard test here uses the column name, while ProcessColumn tests the alias
                // for *.
                if (StringUtil.NamesEqual(column.GetColumnName(), "*")) {
                    hasWildcard = true;
                    break;
                }
            }

            foreach (SqlColumn column in columns) {
                bool supported = true;
                if (unsupported != null) {
                    foreach (Object item in unsupported) {
                        if (item == column) {
                            supported = false;
                            break;
                        }
                    }
                }

                if (!ProcessColumn(plan, column, false, aggregateMap, table, outerColumns, supported ? innerColumns : null, hasWildcard, aggregates)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a map from each column in columns to a table-less general column whose name and
        /// alias are the matching inner alias. Columns with no match get a hidden inner clone
        /// through ProcessColumn, which appends to innerColumns and, for a grouped aggregate, to
        /// outerColumns. Columns left without an alias are not mapped, so SubstituteColumns leaves
        /// them unchanged. A null result means a clone was rejected and the caller must give up.
        /// </summary>
        protected static TypedHashtable<SqlColumn, SqlColumn> BuildAliasMap(QueryPlan plan, SqlCollection<SqlColumn> columns, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, SqlCollection<SqlColumn> aggregates) {
            bool hasWildcard = false;
            foreach (SqlColumn column in innerColumns) {
                if (StringUtil.NamesEqual(column.GetColumnName(), "*")) {
                    hasWildcard = true;
                    break;
                }
            }
            // duplicateOf holds the 1-based index of an earlier equal column, and 0 means no
            // duplicate. Later pairs overwrite earlier ones: for three equal columns at 0, 1 and
            // 2, entry 1 becomes 1 and entry 2 becomes 2, so column 2 points to column 1 and
            // column 1 points to column 0.
            int[] duplicateOf = new int[columns.Size()];
            for (int first = 0; first < columns.Size(); first++) {
                for (int second = first + 1; second < columns.Size(); second++) {
                    if (ExpressionsEqual(columns.Get(first), columns.Get(second))) {
                        duplicateOf[second] = first + 1;
                    }
                }
            }

            // Aliases are filled in index order, so a duplicate always reads an entry that is
            // already set. Example: aliases[2] copies aliases[1], which copied aliases[0].
            string[] aliases = new string[columns.Size()];
            for (int index = 0; index < columns.Size(); index++) {
                SqlColumn column = columns.Get(index);
                if (duplicateOf[index] > 0) {
                    aliases[index] = aliases[duplicateOf[index] - 1];
                } else {
                    string alias;
                    SqlColumn match = FindAliasedColumn(column, innerColumns);
                    if (match == null) {
                        // With an inner wildcard, a plain column is assumed to be available
                        // through the wildcard and is left unmapped. Formulas still need their own
                        // inner column.
                        if (hasWildcard && !(column is SqlFormulaColumn)) {
                            alias = null;
                        } else {
                            SqlColumn clone = CloneWithUniqueAlias(column);
                            alias = clone.GetAlias();
                            // A clone that ProcessColumn rejects has no inner column, so the
                            // whole map fails.
                            if (!ProcessColumn(plan, clone, true, aggregateMap, table, outerColumns, innerColumns, hasWildcard, aggregates)) {
                                return null;
                            }
                        }
                    } else {
                        alias = match.GetAlias();
                    }
                    aliases[index] = alias;
                }
            }

            // Only columns with a non-null alias enter the map. Keys are the column objects taken
            // from the expression itself, which SubstituteColumns later looks up.
            TypedHashtable<SqlColumn, SqlColumn> aliasMap = new TypedHashtable<SqlColumn, SqlColumn>();
            for (int index = 0; index < columns.Size(); index++) {
                string alias = aliases[index];
                if (alias != null) {
                    SqlColumn column = columns.Get(index);
                    aliasMap.Put(column, new SqlGeneralColumn(null, alias, alias, null, false));
                }
            }
            return aliasMap;
        }
    }

    /// <summary>
    /// Moves the joins of a SELECT into a nested table that sits under a generated wrapper table,
    /// stopping at the first join it cannot move. For an inner join whose condition contains an
    /// unsupported item as a conjunct, that conjunct is taken out of the join and ANDed onto the
    /// WHERE clause.
    /// </summary>
    internal class JoinRemover : RewriterBase {
        public JoinRemover(QueryPlan plan)
            : base(plan) {
        }

        /// <summary>
        /// Walks the join chain from the statement's first table and collects each join that can be
        /// moved. Then it rebuilds those joins as a nested table and attaches the first join that
        /// cannot be moved, with everything chained after it, to the wrapper. Returns null for a
        /// non-select statement, a missing table, or when not even the first join can be moved.
        /// </summary>
        protected override SqlQueryStatement BuildQuery(QueryPlan plan) {
            SqlStatement statement = plan.GetStatement2();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }

            ItemList<Object> unsupported = plan.GetUnsupportedAt(OperationRank.Join);
            SqlTable table = statement.GetTable();

            if (table == null) {
                return null;
            }

            SqlSelectStatement result = (SqlSelectStatement)statement.Clone();
            SqlCollection<SqlJoin> joins = null;
            ItemList<SqlConditionNode> conditions = null;

            SqlConditionNode pushedCriteria = null;
            SqlTable remainingTable = null;
            JoinType remainingType = JoinType.NONE;
            SqlConditionNode remainingCondition = null;
            while (table != null && table.GetJoin() != null) {
                SqlJoin join = table.GetJoin();
                // The nested join is read from the table that owns this join before table is moved
                // on to the join's target.
                SqlTable nestedJoin = table.GetNestedJoin();
                table = join.GetTable();
                bool pushable = true;
                SqlConditionNode condition = join.GetCondition();
                
                if (unsupported != null) {
                    foreach (Object item in unsupported) {
                        if (item != null) {
                            if (item == join || item == condition) {
                                pushable = false;
                                break;
                            }
                            if (nestedJoin != null) {
                                if (item == nestedJoin || item == nestedJoin.GetJoin()) {
                                    pushable = false;
                                    break;
                                }
                            }
                            // A reference deeper inside the condition can be split out only for an
                            // INNER join; for any other join type, moving the conjunct to WHERE
                            // would change the result, so the walk stops.
                            if (QueryPlan.FindReference(condition, item) == ComparisonResult.Found) {
                                if (join.GetJoinType() != JoinType.INNER) {
                                    pushable = false;
                                    break;
                                }
                                SqlConditionNode[] parts = SplitCondition(condition, item);
                                if (parts == null) {
                                    pushable = false;
                                    break;
                                } else {
                                    pushedCriteria = pushedCriteria == null ? parts[0] : new SqlCondition(pushedCriteria, SqlLogicalOperator.And, parts[0]);
                                    // The reduced condition replaces the original, so later
                                    // unsupported items are searched for in what is left.
                                    condition = parts[1];
                                }
                            }
                        }
                    }
                }

                if (!pushable) {
                    // remainingTable keeps its own further joins, so the rest of the chain stays
                    // attached to the remaining join unchanged.
                    remainingTable = table;
                    remainingCondition = condition;
                    remainingType = join.GetJoinType();
                    break;
                }

                if (joins == null) {
                    joins = new SqlCollection<SqlJoin>();
                }

                if (conditions == null) {
                    conditions = new ItemList<SqlConditionNode>();
                }

                joins.Add(join);
                conditions.Add(condition);
            }

            if (joins == null) {
                return null;
            }

            SqlJoin joinChain = null;
            // Joins are rebuilt from last to first so that each one wraps the one after it.
            // Example: for A JOIN B JOIN C, C is rebuilt with no join, then B is rebuilt joined to
            // C, and A is given the B join.
            for (int index = joins.Size() - 1; index >= 0; index--) {
                SqlTable joinTable = WithJoin(joins.Get(index).GetTable(), joinChain);
                SqlConditionNode joinCondition = conditions.Get(index);
                joinChain = new SqlJoin(joins.Get(index).GetJoinType(), joinTable, joinCondition);
            }

            SqlTable nestedTable = WithJoin(result.GetTable(), joinChain);
            SqlJoin remainingJoin = remainingTable == null ? null : new SqlJoin(remainingType, remainingTable, remainingCondition);
            string alias = QueryStatementBuilder.NextUniqueName("mj1234567890");
            // The wrapper table has no source name of its own; it carries the remaining join and
            // holds the rebuilt chain as its nested join.
            SqlTable wrapperTable = new SqlTable(null, null, alias, alias, remainingJoin, nestedTable, null, null);
            result.SetTable(wrapperTable);

            SqlConditionNode criteria = result.GetCriteria();
            if (pushedCriteria != null) {
                if (criteria != null) {
                    // Pushed conjuncts are ANDed after any existing WHERE criteria.
                    result.SetCriteria(new SqlCondition(criteria, SqlLogicalOperator.And, pushedCriteria));
                } else {
                    result.SetCriteria(pushedCriteria);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies table with its join replaced by join, keeping every other part. A null join cuts
        /// the chain at this table.
        /// </summary>
        public static SqlTable WithJoin(SqlTable table, SqlJoin join) {
            return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
        }

        /// <summary>
        /// Splits an AND tree into two parts: the conjunct that is target itself (compared by
        /// reference), and the rest of the condition. Returns null when target is not a direct
        /// conjunct of some AND reached through AND nodes, for example under OR or when the whole
        /// condition is target. Example: for a AND (b AND t) with target t, the inner call returns
        /// [t, b] and the outer call returns [t, b AND a]. The rest may therefore change operand
        /// order.
        /// </summary>
        private SqlConditionNode[] SplitCondition(SqlConditionNode condition, object target) {
            if (condition is SqlCondition) {
                SqlCondition logical = (SqlCondition)condition;
                if (logical.GetLogicOp() != SqlLogicalOperator.And) {
                    return null;
                }

                SqlExpression leftExpression = logical.GetLeft();
                if (!(leftExpression is SqlConditionNode)) {
                    return null;
                }

                SqlConditionNode left = (SqlConditionNode)leftExpression;
                SqlExpression rightExpression = logical.GetRight();
                if (!(rightExpression is SqlConditionNode)) {
                    return null;
                }

                SqlConditionNode right = (SqlConditionNode)rightExpression;
                if (left == target) {
                    return new SqlConditionNode[] { left, right };
                } else if (right == target) {
                    return new SqlConditionNode[] { right, left };
                } else if (QueryPlan.FindReference(left, target) == ComparisonResult.Found) {
                    SqlConditionNode[] parts = SplitCondition(left, target);
                    if (parts == null) {
                        return null;
                    } else {
                        return new SqlConditionNode[] { parts[0], new SqlCondition(parts[1], SqlLogicalOperator.And, right) };
                    }
                } else if (QueryPlan.FindReference(right, target) == ComparisonResult.Found) {
                    SqlConditionNode[] parts = SplitCondition(right, target);
                    if (parts == null) {
                        return null;
                    } else {
                        return new SqlConditionNode[] { parts[0], new SqlCondition(parts[1], SqlLogicalOperator.And, left) };
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Adds nothing to JoinRemover and only passes the plan to its base.
    /// </summary>
    internal class RewriterLayer : JoinRemover {
        public RewriterLayer(QueryPlan plan)
            : base(plan) {
        }
    }

    internal class GroupingRewriter : RewriterLayer {
        /// <summary>
        /// Maps each aggregate that can be computed in two steps to the function that combines the
        /// inner results. Partial counts are combined with SUM, and partial sums, minimums and
        /// maximums with the same function. In grouping mode any other aggregate makes
        /// ProcessColumn fail.
        /// </summary>
        private static TypedHashtable<string, string> AggregateMap;

        static GroupingRewriter() {
            AggregateMap = new TypedHashtable<string, string>();
            AggregateMap.Put("COUNT", "SUM");
            AggregateMap.Put("SUM", "SUM");
            AggregateMap.Put("MIN", "MIN");
            AggregateMap.Put("MAX", "MAX");
        }

        public GroupingRewriter(QueryPlan plan)
            : base(plan) {
        }

        public override bool IsEnabled() {
            return false;
        }

        /// <summary>
        /// Wraps statement as an inner query under an outer query. The inner query keeps WHERE and
        /// grouping and drops LIMIT, OFFSET and HAVING. The outer query keeps LIMIT and OFFSET,
        /// drops WHERE and HAVING, and reads from the inner query under the original table name and
        /// alias. Select list, ORDER BY and HAVING are rebound to inner aliases; any failure
        /// returns null. In grouped mode aggregates are combined again in the outer query;
        /// otherwise the outer query does not group.
        /// </summary>
        private static SelectSnapshot BuildSubquery(QueryPlan plan, SqlSelectStatement statement, bool grouped) {
            SqlConditionNode having = statement.GetHavingClause();

            SelectSnapshot outer = new SelectSnapshot(statement); 
            SqlSelectStatement inner = new SelectSnapshot(statement);
            inner.SetLimitExpr(null);
            inner.SetOffsetExpr(null);
            inner.SetHavingClause(null);
            outer.SetCriteria(null);
            outer.SetHavingClause(null);

            string tableName = statement.GetTableName();
            string tableAlias = statement.GetTable().GetAlias();

            SqlTable innerTable = new SqlTable(inner, tableName, tableAlias);
            outer.SetTable(innerTable);

            // The original select list is read before inner.SetColumns replaces it with a new list
            // that ProcessSelectList fills.
            SqlCollection<SqlColumn> selectColumns = inner.GetColumns();
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            outer.SetColumns(outerColumns);

            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            inner.SetColumns(innerColumns); 

            if (!RewriterBase.ProcessSelectList(plan, selectColumns, innerTable, outerColumns, innerColumns, grouped ? AggregateMap : null, outer.GetColumns())) {
                return null;
            }

            SqlCollection<SqlOrderSpec> orderBy = SubqueryOrderRewriter.RebindOrderBy(plan, inner.GetOrderBy(), innerTable, outerColumns, innerColumns, grouped ? AggregateMap : null, outer.GetColumns());
            if (orderBy == null) {
                return null;
            }
            outer.SetOrderBy(orderBy);

            if (grouped) {
                SqlCollection<SqlExpression> groupBy = inner.GetGroupBy();
                SqlCollection<SqlExpression> newGroupBy = new SqlCollection<SqlExpression>();
                // GROUP BY columns not found among the inner aliases are added to the inner select
                // list unless it has a wildcard. The outer query then groups by a column named by
                // the item's alias. Other kinds of grouping expressions are copied unchanged.
                foreach (SqlExpression item in groupBy) {
                    if (!(item is SqlColumn)) {
                        newGroupBy.Add(item);
                    } else {
                        bool found = false;
                        bool hasWildcard = false;
                        SqlColumn groupColumn = (SqlColumn)item;
                        foreach (SqlColumn column in innerColumns) {
                            if (!found && StringUtil.NamesEqual(column.GetAlias(), groupColumn.GetColumnName())) {
                                found = true;
                            }
                            if (!hasWildcard && StringUtil.NamesEqual(column.GetColumnName(), "*")) {
                                hasWildcard = true;
                            }
                        }
                        if (!found) {
                            if (!hasWildcard) {
                                innerColumns.Add((SqlColumn)groupColumn.Clone());
                            }
                            newGroupBy.Add(new SqlGeneralColumn(groupColumn.GetAlias()));
                        } else {
                            newGroupBy.Add(groupColumn);
                        }
                    }
                }

                outer.SetGroupByClause(newGroupBy, inner.GetEachGroupBy()); 
            } else {
                outer.SetGroupByClause(new SqlCollection<SqlExpression>(), false); 
            }

            if (having == null) {
                return outer;
            }

            // HAVING columns are mapped to inner aliases. Any needed column not already selected
            // is added to the inner list as a hidden column.
            SqlConditionNode newCriteria = HavingRewriter.RewriteHaving(plan, having, innerTable, outerColumns, innerColumns, grouped ? AggregateMap : null, outer.GetColumns());
            if (newCriteria == null) {
                return null;
            }

            if (grouped) {
                outer.SetHavingClause(newCriteria);
            } else {
                // A non-grouped outer query has no groups, so the rewritten HAVING becomes its
                // WHERE clause.
                outer.SetCriteria(newCriteria); 
            }

            return outer;
        }

        /// <summary>
        /// Rewrites grouping only when every unsupported Grouping item is
        /// ExtendedQueryEvaluation.ReservedKey. Example: [ReservedKey] proceeds, while
        /// [ReservedKey, x] or an empty list falls back to the join rewrite in base. It needs
        /// exactly one table without joins. The first pass groups; when the statement has HAVING or
        /// ORDER BY, a second non-grouped pass wraps the result. The final step drops the hidden
        /// columns added along the way.
        /// </summary>
        protected override SqlQueryStatement BuildQuery(QueryPlan plan) {
            SqlStatement statement = plan.GetStatement2();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }

            // Statements that are already SelectSnapshot instances, such as those BuildSubquery
            // returns, are not rewritten.
            if (statement is SelectSnapshot) {
                return null;
            }

            ItemList<Object> unsupported = plan.GetUnsupportedAt(OperationRank.Grouping);
            if (unsupported == null || unsupported.Count() == 0) {
                return base.BuildQuery(plan);
            } else {
                foreach (Object item in unsupported) {

                    if (item != ExtendedQueryEvaluation.ReservedKey) {
                        return base.BuildQuery(plan);
                    }
                }
            }

            SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
            SqlTable table = tables.Size() > 0 ? tables.Get(0) : null;
            if (tables.Size() > 1 || table == null || table.HasJoin()) {
                return null;
            }

            SelectSnapshot result = BuildSubquery(plan, (SqlSelectStatement)statement, true);
            if (result == null) {
                return null;
            }

            if (((SqlSelectStatement)statement).GetHavingClause() != null || ((SqlSelectStatement)statement).GetOrderBy().Size() > 0) {
                // The second pass wraps the grouped result. Its rebinding turns the grouped
                // query's HAVING into an outer WHERE and rebinds ORDER BY to the grouped columns.
                result = BuildSubquery(plan, result, false);
                if (result == null) {
                    return null;
                }
            }

            SqlCollection<SqlColumn> hiddenColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in result.GetColumns()) {
                // Columns with the hidden-alias prefix are dropped from the final select list.
                // Every other column is kept.
                if (column.GetAlias() == null || !column.GetAlias().StartsWith("HPC0123456789")) {
                    hiddenColumns.Add(column);
                }
            }
            result.GetColumns().Clear();
            result.GetColumns().AddAll(hiddenColumns);
            return result;
        }
    }

    /// <summary>
    /// Rewrites the HAVING clause of a SELECT statement
    /// </summary>
    internal class HavingRewriter : GroupingRewriter {
        public HavingRewriter(QueryPlan plan)
            : base(plan) {
        }

        /// <summary>
        /// SubstituteColumns rebuilds condition, criteria and NOT nodes with the same node kind, so
        /// the result is cast back to a condition node.
        /// </summary>
        private static SqlConditionNode ReplaceColumns(SqlConditionNode condition, TypedHashtable<SqlColumn, SqlColumn> aliasMap) {
            return (SqlConditionNode)SubstituteColumns(condition, aliasMap);
        }

        /// <summary>
        /// Rebinds having to the inner query's aliases: it collects the columns having needs, maps
        /// them with BuildAliasMap (which may add hidden inner columns), and substitutes them.
        /// Returns null for a null having or when any column cannot be mapped.
        /// </summary>
        public static SqlConditionNode RewriteHaving(QueryPlan plan, SqlConditionNode having, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, SqlCollection<SqlColumn> aggregates) {
            if (having == null) {
                return null;
            }

            ItemList<Object> unsupported = plan.GetUnsupportedAt(OperationRank.Having);

            SqlCollection<SqlColumn> havingColumns = new SqlCollection<SqlColumn>();
            CollectSimpleColumns(having, unsupported, havingColumns, plan, true);

            TypedHashtable<SqlColumn, SqlColumn> aliasMap = BuildAliasMap(plan, havingColumns, table, outerColumns, innerColumns, aggregateMap, aggregates);
            if (aliasMap == null) {
                return null;
            }

            return ReplaceColumns(having, aliasMap);
        }

        /// <summary>
        /// Turns HAVING into a WHERE clause on an outer query that reads from the original query
        /// without its HAVING. Example: SELECT g, COUNT(*) AS n FROM t GROUP BY g HAVING SUM(x)
        /// &gt; 10, with SUM server-side, becomes an inner query that also selects SUM(x) under a
        /// generated alias, and an outer query SELECT g, n whose WHERE tests that alias &gt; 10.
        /// Returns null when there is more than one table, a join, or a HAVING column that cannot
        /// be mapped.
        /// </summary>
        protected override SqlQueryStatement BuildQuery(QueryPlan plan) {
            SqlStatement statement = plan.GetStatement2();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }

            SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
            if (tables == null || tables.Size() > 1 || tables.Get(0).HasJoin()) {
                return null;
            }

            SqlSelectStatement inner = (SqlSelectStatement)statement.Clone();
            // The outer query is cloned before the inner query's clauses are cleared, so the outer
            // query keeps ORDER BY, LIMIT, OFFSET and HAVING while the inner query loses them.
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
            // Each outer column names the inner column by its alias, so the outer select list
            // mirrors the original one.
            foreach (SqlColumn column in innerColumns) {
                outerColumns.Add(new SqlGeneralColumn(column.GetAlias(), column.GetAlias()));
            }
            outer.SetColumns(outerColumns);

            SqlConditionNode having = outer.GetHavingClause();

            ItemList<Object> unsupported = plan.GetUnsupportedAt(OperationRank.Having);
            SqlCollection<SqlColumn> havingColumns = new SqlCollection<SqlColumn>();

            CollectSimpleColumns(having, unsupported, havingColumns, plan, true);

            string tableAlias = tables.Get(0).GetAlias();
            string tableName = tables.Get(0).GetName();

            SqlTable innerTable = new SqlTable(inner, tableName, tableAlias);
            outer.SetTable(innerTable);

            // No aggregate map is passed, so hidden HAVING columns go only to the inner list and
            // never appear in the outer select list.
            TypedHashtable<SqlColumn, SqlColumn> aliasMap = BuildAliasMap(plan, havingColumns, innerTable, outerColumns, innerColumns, null, new SqlCollection<SqlColumn>());
            if (aliasMap == null) {
                return null;
            }
            // innerColumns may have grown with hidden clones during BuildAliasMap, and it is set
            // on the inner query afterwards.
            inner.SetColumns(innerColumns);

            SqlConditionNode criteria = ReplaceColumns(having, aliasMap);
            outer.SetCriteria(criteria);

            outer.SetHavingClause(null);
            return outer;
        }
    }
}
