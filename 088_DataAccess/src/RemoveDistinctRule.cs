/*
 * Removes DISTINCT and redundant GROUP BY from queries with columns and a table by running a
 * DistinctKeyVisitor over the statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class RemoveDistinctRule : NormalizationRule
  {
    public RemoveDistinctRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.RemoveDistinctIfColumnUnique, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      DistinctKeyVisitor visitor = new DistinctKeyVisitor(Metadata);
      try
      {
        statement.Accept(visitor);
      }
      catch (Exception e)
      {
        // Exceptions from the visit are added to Errors instead of propagating out of Process.
        Errors.Add(e);
      }
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
