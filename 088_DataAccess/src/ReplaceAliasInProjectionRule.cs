/*
 * Runs an AliasLengthLimiter with the rule's metadata over queries that have both columns and a
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class ReplaceAliasInProjectionRule : NormalizationRule
  {
    public ReplaceAliasInProjectionRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.ReplaceAliasInProjection, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      AliasLengthLimiter visitor = new AliasLengthLimiter(null, Errors);
      // Errors from the limiter go to the rule's shared list.
      visitor.Run(statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
