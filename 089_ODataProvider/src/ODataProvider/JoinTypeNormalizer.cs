using System;
using EvdeFen.Sql;
using System.Collections.Generic;

namespace ODataProvider
{
  /// <summary>
  /// A utility class to turn the tables listed in a FROM clause into a chain of joins of one join type.
  /// </summary>
  internal sealed class JoinTypeNormalizer : SqlRewriterBase
  {
    private JoinType joinType;

    /// <summary>
    /// Creates a new correlated join rewriter. If the type is RIGHT, LEFT or FULL, the join order is opposite to the FROM
    /// clause order. If the type is INNER, the tables in the FROM clause are commutative so it doesn't matter. For the FULL
    /// case, this is invoked internally. So the normal use case is when both the join type is RIGHT and LEFT.
    /// </summary>
    /// <param name="next">the next visitor in the visitor chain.</param>
    /// <param name="exceptions">the collection of exceptions that may have occurred while rewriting.</param>
    /// <param name="type">the join type.</param>
    public JoinTypeNormalizer(SqlRewriterBase next, IList<Exception> exceptions, JoinType type) : base(next, exceptions)
    {
      joinType = type;
    }

    /// <summary>
    /// {@inheritDoc}
    ///
    /// This method rewrites the given statement by joining the tables of the FROM clause with the join type.
    /// </summary>
    public override void Rewrite(SqlStatement stmt, IDataMetadata metadata)
    {
      if (!(stmt is SqlQueryStatement))
      {
        return;
      }

      if (stmt is SqlSelectUnionStatement)
      {
        Rewrite(((SqlSelectUnionStatement)stmt).GetLeft(), metadata);
        Rewrite(((SqlSelectUnionStatement)stmt).GetRight(), metadata);

        return;
      }

      SqlSelectStatement select = (SqlSelectStatement)stmt;

      SubQueryTraverser modifier = new SubQueryTraverser(this, jiw, metadata);
      select.Accept(modifier);

      // Statements this check rejects are left unchanged.
      if (!CollectionUtils.H(select))
      {
        return;
      }

      SqlCollection<SqlTable> tables = select.GetTables();
      // WHERE is saved here and set again after the tables are replaced.
      SqlConditionNode criteria = stmt.GetCriteria();

      // from the last table expression
      SqlTable joinTreeTable = tables.Get(tables.Size() - 1);

      // putting the RIGHT table expression
      // at the left side of the table expression
      for (int i = tables.Size() - 1; i >= 1; i--)
      {
        SqlTable rightTreeTable = tables.Get(i - 1);

        // check whether to convert the joinTreeTable to nested join and
        // the order of the tables.
        // if and only if the order is switched AND the joinTreeTable has join clause,
        // the left table of the join tree table need to be nested in new join tree.
        bool shouldSwap = joinType == JoinType.INNER || joinType == JoinType.RIGHT || joinType == JoinType.FULL;

        if (joinTreeTable.HasJoin() && shouldSwap)
        {
          joinTreeTable = SqlTable.CreateNestedJoinBuilder(joinTreeTable).Build();
        }

        // The earlier table becomes the left side; no condition is given, so the join is only
        // based on the table list.
        joinTreeTable = ExpressionRewriter.H(rightTreeTable, joinTreeTable, joinType, false, false, null);
      }

      SqlCollection<SqlTable> newTableExprList = new SqlCollection<SqlTable>();
      newTableExprList.Add(joinTreeTable);

      // set the join treeTable as the table of the stmt
      select.SetTables(newTableExprList);
      select.SetCriteria(criteria);
    }
  }

  internal sealed class ConditionSimplifier : SqlModifier
  {
    /// <summary>
    /// Shared node used for every condition that simplifies to false.
    /// </summary>
    private static SqlConditionNode FalseCondition = new SqlCriteria(null, ComparisonType.FALSE, (SqlExpression)null);

    protected override SqlExpression Visit(SqlExpression expression)
    {
      if (expression is SqlConditionNode)
      {
        return Simplify(expression);
      }

      return base.Visit(expression);
    }

    /// {@inheritDoc}
    protected override SqlColumn Visit(SqlColumn expression)
    {
      if (expression is SqlFormulaColumn)
      {
        SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expression;
        SqlCollection<SqlExpression> functionParams = formulaColumn.GetParameters();
        SqlCollection<SqlExpression> visitedParams = new SqlCollection<SqlExpression>();

        bool changed = false;
        foreach (SqlExpression param in functionParams)
        {
          SqlExpression visitedParam = Visit(param);
          // A new formula is built only when some parameter actually changed; otherwise the
          // original object is returned.
          if (!ReferenceEquals(visitedParam, param) && visitedParam != null)
          {
            changed = true;
          }

          visitedParams.Add(visitedParam);
        }

        if (changed)
        {
          return new SqlFormulaColumn(formulaColumn.GetColumnName(), formulaColumn.GetAlias(), visitedParams, formulaColumn.HasAlias(), formulaColumn.GetOverClause());
        }
        else
        {
          return expression;
        }
      }

      return base.Visit(expression);
    }

    /// {@inheritDoc}
    protected override SqlConditionNode Visit(SqlConditionNode expression)
    {
      SqlExpression visited = Simplify(expression);

      if (visited is SqlConditionNode)
      {
        return (SqlConditionNode)visited;
      }
      else if (visited != null)
      {
        // A constant that is false or NULL becomes FalseCondition; a constant that is true becomes
        // null, meaning no condition.
        if (!visited.Evaluate().GetValueAsBool(true) || visited.Evaluate().IsNull())
        {
          return FalseCondition;
        }
      }

      return null;
    }

    private SqlExpression Simplify(SqlExpression expression)
    {
      SqlExpression result = expression;

      if (expression is SqlCondition)
      {
        SqlCondition condition = (SqlCondition)expression;
        SqlExpression left = condition.GetLeft();
        SqlExpression right = condition.GetRight();

        if (SqlLogicalOperator.And == condition.GetLogicOp())
        {
          if (left.IsEvaluatable())
          {
            // TRUE AND x simplifies to x; FALSE AND x simplifies to false.
            if (!left.Evaluate().IsNull() && left.Evaluate().GetValueAsBool(true))
            {
              result = Simplify(right);
            }
            else
            {
              result = FalseCondition;
            }
          }
          else if (right.IsEvaluatable())
          {
            if (!right.Evaluate().IsNull() && right.Evaluate().GetValueAsBool(true))
            {
              result = Simplify(left);
            }
            else
            {
              result = FalseCondition;
            }
          }
          else
          {
            SqlExpression simpLeft = Simplify(left);
            SqlExpression simpRight = Simplify(right);
            SqlExpression left3 = simpLeft;
            SqlExpression right3 = simpRight;

            // A side that simplified to null means always true and is dropped from the AND.
            if (left3 != null && right3 != null)
            {
              result = new SqlCondition(simpLeft, SqlLogicalOperator.And, simpRight);
            }
            else if (left3 != null)
            {
              result = left3;
            }
            else
            {
              result = right3;
            }
          }
        }
        else if (SqlLogicalOperator.Or == condition.GetLogicOp())
        {
          if (left.IsEvaluatable())
          {
            // TRUE OR x simplifies to null, meaning always true; FALSE OR x simplifies to x.
            if (left.Evaluate().GetValueAsBool(false))
            {
              result = null;
            }
            else
            {
              result = Simplify(right);
            }
          }
          else if (right.IsEvaluatable())
          {
            if (right.Evaluate().GetValueAsBool(false))
            {
              result = null;
            }
            else
            {
              result = Simplify(left);
            }
          }
          else
          {
            SqlExpression simpLeft = Simplify(left);
            SqlExpression simpRight = Simplify(right);
            SqlExpression left3 = simpLeft;
            SqlExpression right3 = simpRight;

            if (left3 != null && right3 != null)
            {
              result = new SqlCondition(simpLeft, SqlLogicalOperator.Or, simpRight);
            }
            else if (left3 != null)
            {
              result = left3;
            }
            else if (right3 != null)
            {
              result = right3;
            }
            else
            {
              // Both sides always true, so the OR is always true as well.
              result = null;
            }
          }
        }
      }
      else if (expression is SqlConditionNot)
      {
        SqlExpression inner = ((SqlConditionNot)expression).GetCondition();

        if (inner.IsEvaluatable())
        {
          // NOT of a constant becomes false or null, which means always true.
          if (inner.Evaluate().GetValueAsBool(true))
          {
            result = FalseCondition;
          }
          else
          {
            result = null;
          }
        }
        else
        {
          SqlExpression ex2 = Simplify(inner);

          // The NOT is rebuilt only when the inner part changed and did not vanish.
          if (!ReferenceEquals(ex2, inner) && ex2 != null)
          {
            result = new SqlConditionNot(ex2);
          }
        }
      }
      else if (expression is SqlCriteria)
      {
        SqlCriteria criteria = (SqlCriteria)expression;
        SqlExpression oleft = criteria.GetLeft();
        SqlExpression oright = criteria.GetRight();
        SqlExpression left = Visit(oleft);
        SqlExpression right = Visit(oright);

        if (!ReferenceEquals(oleft, left) || !ReferenceEquals(oright, right))
        {
          criteria = new SqlCriteria(left, criteria.GetOperator(), right);
          result = criteria;
        }

        // when the criteria is evaluatable,
        // convert it into a simple expression.
        if (criteria.IsEvaluatable())
        {
          // A comparison of constants is replaced by its value.
          result = new SqlValueExpression(criteria.Evaluate());
        }
      }

      return result;
    }
  }
}
