/*
 * Folds conditions whose parts can be evaluated without data, inside a SqlModifier walk. Simplify
 * uses two markers: null stands for a condition that is always true and can be dropped, and the
 * shared FalseCondition stands for one that is always false. AND and OR short-circuit on a side
 * that can be evaluated, and NOT flips an operand that can be evaluated. A comparison is rebuilt
 * from its visited operands and is replaced by its value once it can be evaluated. The Visit
 * overrides send condition nodes found in expressions, formula parameters and condition positions
 * through Simplify.
 */
using EvdeFen.Sql;
using System.Collections;

namespace SqlFunctions
{
    internal sealed class ConditionSimplifier: SqlModifier
    {
        /// <summary>
        /// One shared always-false node with no operands, so every always-false result is this same
        /// instance.
        /// </summary>
        private static SqlConditionNode FalseCondition=new SqlCriteria ((SqlExpression)null, EvdeFen.Sql.ComparisonType.FALSE, (SqlExpression)null);
        /// <summary>
        /// Any condition node met as a plain expression is simplified here. The result can be null
        /// when the condition reduced to always true.
        /// </summary>
        protected override SqlExpression Visit (SqlExpression expression)
        {
            if (expression is SqlConditionNode) {
                return Simplify (expression);
            } else {
                return base.Visit (expression);
            }
        }
        /// <summary>
        /// Formula parameters are visited one by one. The formula is rebuilt, keeping its name,
        /// alias, alias flag and OVER clause, only when some parameter came back as a different
        /// non-null object.
        /// </summary>
        protected override SqlColumn Visit (SqlColumn column)
        {
            if (column is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                SqlCollection<SqlExpression> parameters=formula.GetParameters ();
                SqlCollection<SqlExpression> newParameters = new SqlCollection<SqlExpression> ();
                bool changed=false;
                IEnumerator enumerator = parameters.GetEnumerator ();
                while (enumerator.MoveNext ()) {
                    SqlExpression parameter = (SqlExpression)enumerator.Current;
                    SqlExpression visited = Visit(parameter);
                    // A null result from visiting a parameter keeps the original parameter in the
                    // list, and it does not count as a change.
                    if (visited != parameter && visited != null)
                    {
                        changed = true;
                    }
                    newParameters.Add(visited ?? parameter);
                }
                if (changed)
                    return new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), newParameters, formula.HasAlias(), formula.GetOverClause());
                else
                    return column;
            } else {
                return base.Visit (column);
            }
        }
        /// <summary>
        /// Maps Simplify's result back to a condition node. A node is returned as it is, and a
        /// non-null expression that evaluates to false becomes FalseCondition. Null, or a value
        /// that evaluates to true, yields null, the always-true marker.
        /// </summary>
        protected override SqlConditionNode Visit (SqlConditionNode condition)
        {
            SqlExpression simplified = Simplify (condition);
            if (simplified is SqlConditionNode)
                return (SqlConditionNode)simplified;
            else if (simplified != null && !simplified.Evaluate().GetValueAsBool(true))
                return FalseCondition;
            else
                return null;
        }
        private SqlExpression Simplify(SqlExpression expression)
        {
            SqlExpression result = expression;
            if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)expression;
                SqlExpression left=condition.GetLeft();
                SqlExpression right=condition.GetRight();
                // AND: a side that evaluates to true drops out and the other side is simplified
                // alone, while a side that evaluates to false makes the whole AND FalseCondition.
                // For example, with an evaluatable left side that is true, L AND x > 3 reduces to
                // the simplified x > 3.
                if (EvdeFen.Sql.SqlLogicalOperator.And ==condition.GetLogicOp()) {
                    if (left.IsEvaluatable())
                    {
                        if (left.Evaluate().GetValueAsBool(true))
                            result = Simplify (right);
                        else
                            result = FalseCondition;
                    }
                    else if (right.IsEvaluatable())
                    {
                        if (right.Evaluate().GetValueAsBool(true))
                            result = Simplify (left);
                        else
                            result = FalseCondition;
                    }
                    else
                    {
                        // When neither side can be evaluated, a side that simplified to null
                        // (always true) is dropped. If both sides did, the result is null.
                        SqlExpression simplifiedLeft = Simplify (left);
                        SqlExpression simplifiedRight = Simplify(right);
                        if (simplifiedLeft != null && simplifiedRight != null)
                            result = new SqlCondition (simplifiedLeft, EvdeFen.Sql.SqlLogicalOperator.And, simplifiedRight);
                        else if (simplifiedLeft != null)
                            result = simplifiedLeft;
                        else
                            result = simplifiedRight;
                    }

                }
                    else if (EvdeFen.Sql.SqlLogicalOperator.Or ==condition.GetLogicOp()) {
                    // OR: a side that evaluates to true makes the whole OR null (always true), and
                    // a side that evaluates to false leaves only the other side, simplified.
                    if (left.IsEvaluatable())
                    {
                        if (left.Evaluate().GetValueAsBool(false))
                            result = null;
                        else
                            result = Simplify(right);
                    }
                    else if (right.IsEvaluatable())
                    {
                        if (right.Evaluate().GetValueAsBool(false))
                            result = null;
                        else
                            result = Simplify (left);
                    }
                    else
                    {
                        SqlExpression simplifiedLeft = Simplify(left);
                        SqlExpression simplifiedRight=Simplify(right);
                        // A null side was simplified to always true, so the whole OR is always
                        // true, which is represented by null.
                        if (simplifiedLeft != null && simplifiedRight != null)
                            result = new SqlCondition(simplifiedLeft, EvdeFen.Sql.SqlLogicalOperator.Or, simplifiedRight);
                        else
                            result = null;
                    }

                }
            }
                else if (expression is SqlConditionNot) {
                SqlConditionNot inode = (SqlConditionNot)expression;
                SqlExpression cond=inode.GetCondition ();
                // NOT of an operand that evaluates to true is always false. NOT of a false operand
                // is always true, so the result is null.
                if (cond.IsEvaluatable())
                {
                    if (cond.Evaluate().GetValueAsBool(true))
                        result = FalseCondition;
                    else
                        result = null;
                }
                else {
                    // Otherwise the NOT is rebuilt only around a new non-null operand. If the
                    // operand simplified to null, the original NOT node is kept unchanged.
                    SqlExpression simplifiedCond = Simplify(cond);
                    if (simplifiedCond != cond && simplifiedCond != null)
                        result = new SqlConditionNot(simplifiedCond);
                }
            }
                else if (expression is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)expression;
                SqlExpression criteriaLeft=criteria.GetLeft();
                SqlExpression criteriaRight=criteria.GetRight();
                // Comparison operands go through Visit, so conditions and formula columns inside
                // them are simplified too. The criteria is rebuilt with the same operator only
                // when an operand changed by reference.
                SqlExpression visitedLeft=Visit(criteriaLeft);
                SqlExpression visitedRight=Visit(criteriaRight);
                if (criteriaLeft!= visitedLeft || criteriaRight!= visitedRight)
                {
                    criteria = new SqlCriteria(visitedLeft, criteria.GetOperator(), visitedRight);
                    result = criteria;
                }
                // If the comparison, possibly rebuilt, can now be evaluated, it is replaced by a
                // value expression that holds its result. Visit(SqlConditionNode) then turns that
                // value into FalseCondition or null.
                if (criteria.IsEvaluatable())
                    result = new SqlValueExpression(criteria.Evaluate());
            }
            return result;
        }
    }
}
