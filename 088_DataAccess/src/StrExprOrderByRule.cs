/*
 * Rewrites string expressions in ORDER BY for queries with columns and a table, running a
 * StrExprOrderByRewriter over a SqlParser built from the statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class StrExprOrderByRule : NormalizationRule
  {
    public StrExprOrderByRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.StrExprOrderBy, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      try
      {
        StrExprOrderByRewriter visitor = new StrExprOrderByRewriter();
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
