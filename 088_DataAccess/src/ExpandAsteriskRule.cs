/*
 * Applies a SubqueryRewriter built around a ConditionWrapper to queries that have both columns and
 * a table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class ExpandAsteriskRule : NormalizationRule
  {
    public ExpandAsteriskRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.ExpandAsterisk, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      // The ConditionWrapper is created with true as its third argument, and both stages share
      // Errors.
      SubqueryRewriter visitor = new SubqueryRewriter(new ConditionWrapper(null, Errors, true), Errors);
      visitor.Run((SqlQueryStatement) statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
