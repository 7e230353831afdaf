/*
 * Resolves object names by handing the statement to an ObjectNameResolver along with the rule's
 * metadata and error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class ResolveObjectNamesRule : NormalizationRule
  {
    public ResolveObjectNamesRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.ResolveObjectNames, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      ObjectNameResolver visitor = new ObjectNameResolver(null, Errors);
      visitor.Run(statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      // Queries with columns and a table qualify directly; otherwise only insert, update or delete
      // statements that pass IsDataModification are processed.
      if (!HasColumnsAndTable(statement))
      {
        return NormalizationRule.IsDataModification(statement);
      }
      return true;
    }
  }
}
