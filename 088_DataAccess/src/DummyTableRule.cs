/*
 * Applies DummyTableRewriter to any query statement; unlike the other rules it takes no metadata
 * and passes null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class DummyTableRule : NormalizationRule
  {
    public DummyTableRule(IList<Exception> exceptions) : base(NormalizationOptions.DummyTable, null, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      DummyTableRewriter visitor = new DummyTableRewriter(null, Errors);
      visitor.Run(statement, null);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      // Accepts any query statement, even one with no columns or no table.
      return statement is SqlQueryStatement;
    }
  }
}
