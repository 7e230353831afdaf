/*
 * Rewrites a comparison written as value-operator-column into column-operator-value, mirroring the
 * operator when the sides swap. Visit hands each condition node to Normalize, which rebuilds
 * AND/OR nodes from normalized children and flips the qualifying comparisons beneath them.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// 値の比較を整形するModifier
    /// </summary>
    internal sealed class CriteriaNormalizer : SqlModifier {
        protected override SqlConditionNode Visit(SqlConditionNode item) {
            return Normalize(item);
        }
        private static SqlConditionNode Normalize(SqlConditionNode node) {
            // Nodes that are neither logical conditions nor qualifying comparisons are returned as
            // the same object.
            SqlConditionNode newNode = node;
            if (node is SqlCondition) {
                SqlCondition cond = (SqlCondition)node;
                SqlExpression left = cond.GetLeft();
                SqlExpression right = cond.GetRight();
                if (left is SqlConditionNode) {
                    left = Normalize((SqlConditionNode)left);
                }
                if (right is SqlConditionNode) {
                    right = Normalize((SqlConditionNode)right);
                }
                // A new logical node is built even when neither child changed.
                newNode = new SqlCondition(left, cond.GetLogicOp(), right);
            } else if (node is SqlCriteria) {
                SqlCriteria cri = (SqlCriteria)node;
                // Only a literal-versus-column comparison is flipped; column-versus-column and
                // literal-versus-literal comparisons keep their order.
                if ((cri.GetRight() is SqlGeneralColumn) && (cri.GetLeft() is SqlValueExpression)) {
                    switch (cri.GetOperator()) {
                        case ComparisonType.EQUAL:
                            newNode = new SqlCriteria(cri.GetRight(), ComparisonType.EQUAL, cri.GetLeft());
                            break;
                        // Swapping sides mirrors the direction: 5 >= col becomes col <= 5, and 5 >
                        // col becomes col < 5.
                        case ComparisonType.BIGGER_EQUAL:
                            newNode = new SqlCriteria(cri.GetRight(), ComparisonType.SMALLER_EQUAL, cri.GetLeft());
                            break;
                        case ComparisonType.BIGGER:
                            newNode = new SqlCriteria(cri.GetRight(), ComparisonType.SMALLER, cri.GetLeft());
                            break;
                        case ComparisonType.SMALLER_EQUAL:
                            newNode = new SqlCriteria(cri.GetRight(), ComparisonType.BIGGER_EQUAL, cri.GetLeft());
                            break;
                        case ComparisonType.SMALLER:
                            newNode = new SqlCriteria(cri.GetRight(), ComparisonType.BIGGER, cri.GetLeft());
                            break;
                        // Equality and inequality read the same either way, so they keep their
                        // operator; any operator not listed keeps the original node.
                        case ComparisonType.NOT_EQUAL:
                            newNode = new SqlCriteria(cri.GetRight(), ComparisonType.NOT_EQUAL, cri.GetLeft());
                            break;
                    }
                }
            }
            return newNode;
        }
    }
}
