using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// The rewriters' tools over expressions, conditions and join chains:
    /// H(expression or condition, parent, matcher) puts the matcher's replacement for every part it
    /// matches (a matched part is not walked into; the parent of an operand is the formula, operation or
    /// condition that holds it, null for the expression given); H(left, right, kind, outer, each, condition) joins
    /// a table to the end of a join chain; B ANDs two conditions (either may be null); Q splits a WHERE
    /// into the criteria that compare columns of two different tables and the other terms of its
    /// AND chain; S puts a join in place of another in a table's chain; A tells a correlated sub-query
    /// condition; H(condition) whether a join condition stays in its ON.
    /// </summary>
    internal static class ExpressionRewriter {
        public static SqlExpression H(SqlExpression expression, SqlExpression parent, ExpressionMatcherBase matcher) {
            if (expression == null) {
                return null;
            }
            if (matcher.Matches(expression, parent)) {
                return matcher.Rewrite(expression, parent);
            }
            if (expression is SqlConditionNode) {
                return H((SqlConditionNode)expression, parent, matcher);
            }
            if (expression is SqlFormulaColumn) {
                SqlFormulaColumn f = (SqlFormulaColumn)expression;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                bool changed = false;
                foreach (SqlExpression p in f.GetParameters()) {
                    SqlExpression r = H(p, expression, matcher);
                    changed |= r != p;
                    parameters.Add(r);
                }
                return changed ? new SqlFormulaColumn(f.GetColumnName(), f.GetAlias(), parameters, f.GetOverClause()) : expression;
            }
            if (expression is SqlOperationColumn) {
                SqlOperationColumn c = (SqlOperationColumn)expression;
                SqlExpression r = H(c.GetExpr(), expression, matcher);
                return r != c.GetExpr() ? new SqlOperationColumn(c.GetAlias(), (SqlOperationExpression)r) : expression;
            }
            if (expression is SqlOperationExpression) {
                SqlOperationExpression o = (SqlOperationExpression)expression;
                SqlExpression left = H(o.GetLeft(), expression, matcher);
                SqlExpression right = H(o.GetRight(), expression, matcher);
                return left != o.GetLeft() || right != o.GetRight() ? new SqlOperationExpression(o.GetOperator(), left, right) : expression;
            }
            return expression;
        }

        public static SqlConditionNode H(SqlConditionNode node, SqlExpression parent, ExpressionMatcherBase matcher) {
            if (node is SqlCondition) {
                SqlCondition c = (SqlCondition)node;
                SqlConditionNode left = H(c.GetLeft(), node, matcher);
                SqlConditionNode right = H(c.GetRight(), node, matcher);
                return left != c.GetLeft() || right != c.GetRight() ? new SqlCondition(left, c.GetLogicOp(), right) : node;
            }
            if (node is SqlConditionNot) {
                SqlConditionNode inner = H(((SqlConditionNot)node).GetCondition(), node, matcher);
                return inner != ((SqlConditionNot)node).GetCondition() ? new SqlConditionNot(inner) : node;
            }
            if (node is SqlCriteria) {
                SqlCriteria c = (SqlCriteria)node;
                SqlExpression left = H(c.GetLeft(), node, matcher);
                if (c.GetValues() != null) {
                    SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
                    bool changed = left != c.GetLeft();
                    foreach (SqlExpression v in c.GetValues()) {
                        SqlExpression r = H(v, node, matcher);
                        changed |= r != v;
                        values.Add(r);
                    }
                    return changed ? new SqlCriteria(left, c.GetOperator(), values) : node;
                }
                SqlExpression right = H(c.GetRight(), node, matcher);
                return left != c.GetLeft() || right != c.GetRight() ? new SqlCriteria(left, c.GetOperator(), right) : node;
            }
            if (node is SqlConditionInSelect) {
                SqlConditionInSelect c = (SqlConditionInSelect)node;
                SqlExpression left = H(c.GetLeft(), node, matcher);
                return left != c.GetLeft() ? new SqlConditionInSelect(left, c.GetRightQuery(), c.IsAll(), c.GetOperator()) : node;
            }
            return node;
        }

        /// <summary>A copy of the left table's chain with the right table joined at its end.</summary>
        public static SqlTable H(SqlTable left, SqlTable right, JoinType type, bool outer, bool each, SqlConditionNode condition) {
            SqlTable result = (SqlTable)left.Clone();
            SqlTable last = result;
            while (last.GetJoin() != null) {
                last = last.GetJoin().GetTable();
            }
            last.SetJoin(new SqlJoin(type, right, condition, each, outer));
            return result;
        }

        /// <summary>
        /// Whether a sub-query's condition correlates it with the outer query: every qualified column
        /// names a table of the scope (by alias, else name) and one names the first, the outer table.
        /// </summary>
        public static bool A(SqlConditionNode criteria, SqlCollection<SqlTable> scope) {
            bool outer = false, known = true;
            Columns(criteria, c => {
                if (c.GetTable() == null) {
                    return;
                }
                string name = c.GetTable().GetValueName();
                bool inScope = scope.Exists(t => string.Equals(t.GetValueName(), name, System.StringComparison.OrdinalIgnoreCase));
                known &= inScope;
                outer |= scope.Count > 0 && string.Equals(scope[0].GetValueName(), name, System.StringComparison.OrdinalIgnoreCase);
            });
            return criteria != null && known && outer;
        }

        private static void Columns(SqlConditionNode node, System.Action<SqlColumn> each) {
            if (node is SqlCondition) {
                Columns(((SqlCondition)node).GetLeft(), each);
                Columns(((SqlCondition)node).GetRight(), each);
            } else if (node is SqlConditionNot) {
                Columns(((SqlConditionNot)node).GetCondition(), each);
            } else if (node is SqlCriteria) {
                SqlCriteria c = (SqlCriteria)node;
                Columns(c.GetLeft(), each);
                Columns(c.GetRight(), each);
                if (c.GetValues() != null) {
                    c.GetValues().ForEach(v => Columns(v, each));
                }
            }
        }

        private static void Columns(SqlExpression e, System.Action<SqlColumn> each) {
            if (e is SqlGeneralColumn) {
                each((SqlColumn)e);
            } else if (e is SqlFormulaColumn) {
                ((SqlFormulaColumn)e).GetParameters().ForEach(p => Columns(p, each));
            } else if (e is SqlOperationColumn) {
                Columns(((SqlOperationColumn)e).GetExpr(), each);
            } else if (e is SqlOperationExpression) {
                Columns(((SqlOperationExpression)e).GetLeft(), each);
                Columns(((SqlOperationExpression)e).GetRight(), each);
            }
        }

        /// <summary>Whether a join condition stays in its ON: none, or one criterion that compares columns of two tables (a filter goes to WHERE).</summary>
        public static bool H(SqlConditionNode condition) {
            return condition == null || IsJoinCriterion(condition as SqlCriteria);
        }

        private static bool IsJoinCriterion(SqlCriteria criteria) {
            SqlColumn left = criteria == null ? null : criteria.GetLeft() as SqlColumn;
            SqlColumn right = criteria == null ? null : criteria.GetRight() as SqlColumn;
            return left is SqlGeneralColumn && right is SqlGeneralColumn && left.GetTable() != null && right.GetTable() != null
                && !string.Equals(left.GetTable().GetValueName(), right.GetTable().GetValueName(), System.StringComparison.OrdinalIgnoreCase);
        }

        public static SqlConditionNode B(SqlConditionNode a, SqlConditionNode b) {
            return a == null ? b : b == null ? a : new SqlCondition(a, SqlLogicalOperator.And, b);
        }

        public static void Q(SqlConditionNode where, SqlCollection<SqlCriteria> joinCriteria, SqlCollection<SqlConditionNode> others) {
            if (where == null) {
                return;
            }
            SqlCondition c = where as SqlCondition;
            if (c != null && c.GetLogicOp() == SqlLogicalOperator.And) {
                Q(c.GetLeft(), joinCriteria, others);
                Q(c.GetRight(), joinCriteria, others);
                return;
            }
            SqlCriteria criteria = where as SqlCriteria;
            if (IsJoinCriterion(criteria)) {
                joinCriteria.Add(criteria);
            } else {
                others.Add(where);
            }
        }

        public static SqlTable S(SqlTable table, SqlJoin old, SqlJoin replacement) {
            for (SqlTable t = table; t != null; t = t.GetJoin() == null ? null : t.GetJoin().GetTable()) {
                if (t.GetJoin() == old) {
                    t.SetJoin(replacement);
                    break;
                }
            }
            return table;
        }
    }
}
