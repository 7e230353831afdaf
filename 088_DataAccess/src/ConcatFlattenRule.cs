/*
 * Applies ConcatFlattener to queries that have both columns and a table, passing the rule's
 * metadata and error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class ConcatFlattenRule : NormalizationRule
  {
    public ConcatFlattenRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.ConcatFlatten, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      ConcatFlattener visitor = new ConcatFlattener(null, Errors);
      // The cast holds because ShouldApply only accepts query statements through
      // HasColumnsAndTable.
      visitor.Run((SqlQueryStatement) statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
