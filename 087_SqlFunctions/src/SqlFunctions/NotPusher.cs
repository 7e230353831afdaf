/*
 * Pushes NOT operators down a condition tree so that negations end up on the innermost comparisons
 * where an inverse exists. PushNot rebuilds AND/OR nodes around pushed children and hands the
 * operand of each NOT to Negate. Negate applies De Morgan's laws to AND/OR, cancels double
 * negation and swaps comparison operators for their opposites. The two methods call each other
 * until the leaves are reached. IN-subquery tests, EXISTS tests and comparisons without an inverse
 * keep an explicit NOT.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class NotPusher : SqlModifier
    {
        /// <summary>
        /// Every condition node that the SqlModifier walk meets is replaced by its pushed form.
        /// </summary>
        protected override SqlConditionNode Visit(SqlConditionNode condition)
        {
            return PushNot(condition);
        }

        private static SqlConditionNode PushNot(SqlConditionNode condition)
        {
            SqlConditionNode sqlConditionNode = condition;
            // An AND/OR node is always rebuilt as a new SqlCondition, even when neither side
            // changed. Only sides that are condition nodes are pushed.
            if (condition is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)condition;
                SqlExpression left = sqlCondition.GetLeft();
                SqlExpression right = sqlCondition.GetRight();
                if (left is SqlConditionNode)
                    left = PushNot((SqlConditionNode)left);
                if (right is SqlConditionNode)
                    right = PushNot((SqlConditionNode)right);
                sqlConditionNode = new SqlCondition(left, sqlCondition.GetLogicOp(), right);
            }
            else if (condition is SqlConditionNot)
            {
                SqlExpression cond = ((SqlConditionNot)condition).GetCondition();
                // A NOT over an expression that is not a condition node is returned unchanged.
                if (cond is SqlConditionNode)
                {
                    sqlConditionNode = Negate((SqlConditionNode)cond);
                }
            }
            return sqlConditionNode;
        }

        /// <summary>
        /// Returns a node equivalent to NOT condition, without a NOT at its top wherever an inverse
        /// operator is available.
        /// </summary>
        private static SqlConditionNode Negate(SqlConditionNode condition)
        {
            SqlConditionNode sqlConditionNode = condition;
            // Subquery tests have no operator to flip here, so they are wrapped in NOT instead.
            if (condition is SqlConditionInSelect)
                sqlConditionNode = new SqlConditionNot(condition);
            else if (condition is SqlConditionExists)
                sqlConditionNode = new SqlConditionNot(condition);
            else if (condition is SqlCondition)
            {
                SqlCondition logical = (SqlCondition)condition;
                SqlExpression left = logical.GetLeft();
                SqlExpression right = logical.GetRight();
                EvdeFen.Sql.SqlLogicalOperator logicOp;
                // De Morgan: NOT (a AND b) becomes NOT a OR NOT b, and NOT (a OR b) becomes NOT a
                // AND NOT b. PushNot then pushes the new NOTs further, so NOT (x = 1 AND y < 2)
                // ends as x NOT_EQUAL 1 OR y BIGGER_EQUAL 2.
                if (logical.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And)
                    logicOp = EvdeFen.Sql.SqlLogicalOperator.Or;
                else
                    logicOp =EvdeFen. Sql.SqlLogicalOperator.And;
                sqlConditionNode = PushNot(new SqlCondition(new SqlConditionNot(left), logicOp, new SqlConditionNot(right)));
            }
            else if (condition is SqlConditionNot)
                sqlConditionNode = PushNot((SqlConditionNode)(condition as SqlConditionNot).GetCondition());
            else if (condition is SqlCriteria)
            {
                SqlCriteria sqlCriteria = (SqlCriteria)condition;
                // Each comparison is swapped for its complement, and each pair works in both
                // directions: EQUAL with NOT_EQUAL, BIGGER_EQUAL with SMALLER, BIGGER with
                // SMALLER_EQUAL, IN with NOT_IN, and IS with IS_NOT.
                switch (sqlCriteria.GetOperator())
                {
                    case EvdeFen.Sql.ComparisonType.EQUAL:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.NOT_EQUAL, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.SMALLER, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.BIGGER:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.BIGGER, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.SMALLER:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.NOT_EQUAL:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.EQUAL, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.LIKE:
                    // LIKE, FALSE and custom operators have no inverse operator here, so they stay
                    // wrapped in NOT.
                    case EvdeFen.Sql.ComparisonType.FALSE:
                    case EvdeFen.Sql.ComparisonType.CUSTOM:
                        sqlConditionNode = new SqlConditionNot((SqlCriteria)condition);
                        break;
                    case EvdeFen.Sql.ComparisonType.IS_NOT:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.IS, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.NOT_IN:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.IN, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.IN:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.NOT_IN, sqlCriteria.GetRight());
                        break;
                    case EvdeFen.Sql.ComparisonType.IS:
                        sqlConditionNode = new SqlCriteria(sqlCriteria.GetLeft(), EvdeFen.Sql.ComparisonType.IS_NOT, sqlCriteria.GetRight());
                        break;
                }
            }
            return sqlConditionNode;
        }

    }
}
