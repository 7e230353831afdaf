/*
 * Rewrites the WHERE clause of a statement so that comparisons on any of the given column names
 * disappear, using StringUtil2.kC to match names. The expression visitor returns null for a
 * matching column, and the condition visitor turns those nulls into pruned nodes. In a
 * SqlCondition that loses one side, the surviving side replaces the whole node. A SqlCriteria that
 * loses either side is dropped. Nodes whose sides come back as the same references are returned
 * unchanged.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
  internal sealed class CriteriaColumnFilter : SqlModifier
  {
    public CriteriaColumnFilter(string[] columnNames)
    {
      this.columnNames = columnNames;
    }

    protected override SqlExpression Visit(SqlExpression expression)
    {
      // Only expressions visited while the current clause is CRITERIA are matched; select lists
      // and other clauses are left alone.
      if (CLAUSE_TYPE.CRITERIA == _clause && expression is SqlGeneralColumn)
      {
        string columnName = ((SqlGeneralColumn)(object)expression).GetColumnName();
        foreach (string name in columnNames)
        {
          if (StringUtil2.kC(name, columnName))
          {
            // this is a match, drop it from the criteria
            return null;
          }
        }
      }
      return base.Visit(expression);
    }
    protected override SqlConditionNode Visit(SqlConditionNode node)
    {
      if (node is SqlCondition)
      {
        SqlCondition condition = (SqlCondition)(object)node;
        SqlExpression left = Visit(condition.GetLeft());
        SqlExpression right = Visit(condition.GetRight());
        // Changes are detected by reference, so a subtree is rebuilt only when one of its sides
        // was replaced or removed.
        if (left != condition.GetLeft() ||
            right != condition.GetRight())
        {
          if (left != null && right != null)
          {
            return new SqlCondition(left, condition.GetLogicOp(), right);
          }
          else if (left != null)
          {
            // Example: when the left side of a condition is removed and the right side comes back
            // unchanged, the right side alone takes the condition's place.
            return (SqlConditionNode)(object)left;
          }
          else if (right != null)
          {
            return (SqlConditionNode)(object)right;
          }
          else
          {
            // With both sides gone, null propagates the removal to the parent node.
            return null;
          }
        }
        return condition;
      }
      else if (node is SqlCriteria)
      {
        SqlCriteria criteria = (SqlCriteria)(object)node;
        SqlExpression left = Visit(criteria.GetLeft());
        SqlExpression right = Visit(criteria.GetRight());
        if (left != criteria.GetLeft() ||
            right != criteria.GetRight())
        {
          if (left != null && right != null)
          {
            return new SqlCriteria(left, criteria.GetOperator(), right);
          }
          else
          {
            // A comparison missing either operand cannot stand, so the whole criteria is removed.
            return null;
          }
        }
        return criteria;
      }
      return base.Visit(node);
    }

    private string[] columnNames;
  }
}
