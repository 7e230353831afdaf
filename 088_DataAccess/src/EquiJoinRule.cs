/*
 * Applies JoinEquivalenceRewriter to queries that have both columns and a table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class EquiJoinRule : NormalizationRule
  {
    /// <summary>
    /// Registers under the same EquiInnerJoin option as EquiInnerJoinRule, so GetOptions returns
    /// the same value for both.
    /// </summary>
    public EquiJoinRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.EquiInnerJoin, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      JoinEquivalenceRewriter visitor = new JoinEquivalenceRewriter(null, Errors);
      visitor.Run(statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
