/*
 * Records whether a statement contains EXISTS conditions, IN-subquery conditions or DISTINCT
 * queries; the semi and anti join rules read these flags in ShouldApply. Nested queries and CTEs
 * are fed back into this same instance, so the flags also cover them, and a flag once set is never
 * cleared.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class SubqueryFeatureVisitor : ISqlQueryVisitor
  {
    private bool hasExists = false;

    private bool hasInSelect = false;

    private bool hasDistinct = false;

    public void Visit(SqlTable table)
    {
      if (table == null)
      {
        return;
      }
      if (table.IsNestedQueryTable())
      {
        try
        {
          table.GetQuery().Accept(this);
        }
        catch (Exception innerException)
        {
          // A failure inside a nested query is rethrown as a ProviderException with the original
          // exception as its inner exception.
          throw new ProviderException(null, null, innerException);
        }
      }

      if (table.IsNestedJoinTable())
      {
        Visit(table.GetNestedJoin());
      }

      // Each joined table is visited, and that call walks the joined table's own joins too, so
      // later tables in a chain are visited more than once; repeats only set the same flags again.
      while (table.HasJoin())
      {
        SqlJoin join = table.GetJoin();
        Visit(join.GetTable());
        table = join.GetTable();
      }
    }

    public void Visit(SqlStatement statement)
    {
      if (statement is SqlQueryStatement && ((SqlQueryStatement) statement).IsDistinct())
      {
        hasDistinct = true;
      }
    }

    public void Visit(SqlColumn column)
    {
    }

    public void Visit(SqlConditionNode condition)
    {
      if (condition is SqlConditionExists)
      {
        hasExists = true;
      }

      if (condition is SqlConditionInSelect)
      {
        hasInSelect = true;
      }
    }

    /// <summary>
    /// A CTE is wrapped as a nested query table so its query is scanned by this same visitor.
    /// </summary>
    public void Visit(SqlCommonTableExpression cte)
    {
      Visit(new SqlTable(cte.GetQuery(), cte.GetName()));
    }

    public bool HasExists()
    {
      return hasExists;
    }

    public bool HasInSelect()
    {
      return hasInSelect;
    }

    public bool HasDistinct()
    {
      return hasDistinct;
    }
  }
}
