/*
 * Combines OR conditions into IN clauses for queries with columns and a table, running an
 * OrConditionCombiner over a SqlParser built from the statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class OrToInClauseRule : NormalizationRule
  {
    public OrToInClauseRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.ReplaceOrLogicalOperatorWithInClause, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      try
      {
        OrConditionCombiner visitor = new OrConditionCombiner();
        SqlParser parser = new SqlParser(statement);
        visitor.Modify(parser);
      }
      catch (Exception e)
      {
        // A failure is added to Errors instead of propagating out of Process.
        Errors.Add(e);
      }
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
