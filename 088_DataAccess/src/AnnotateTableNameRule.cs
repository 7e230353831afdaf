/*
 * Qualifies the names of the tables a statement uses by handing the statement to a
 * DefaultSchemaQualifier. The qualifier gets the rule's metadata, and errors go to the shared
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class AnnotateTableNameRule : NormalizationRule
  {
    public AnnotateTableNameRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.AnnotateTableName, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      DefaultSchemaQualifier visitor = new DefaultSchemaQualifier(null, Errors);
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
