/*
 * Applies ImplicitTableSource to queries that have both columns and a table, using the rule's
 * metadata and error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class EquiInnerJoinRule : NormalizationRule
  {
    public EquiInnerJoinRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.EquiInnerJoin, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      ImplicitTableSource visitor = new ImplicitTableSource(null, Errors);
      // The cast holds because HasColumnsAndTable admits only query statements.
      visitor.Run((SqlQueryStatement) statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
