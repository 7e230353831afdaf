/*
 * Serves as the base of the normalization rules. Each rule holds its option, the metadata and an
 * exception list shared with the caller. Process runs ApplyRule only when the subclass's
 * ShouldApply accepts the statement. HasColumnsAndTable and IsDataModification are the common
 * acceptance tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal abstract class NormalizationRule
  {
    protected internal readonly NormalizationOptions Options;

    protected internal readonly IDataMetadata Metadata;

    /// <summary>
    /// Shared with the caller; several subclasses add caught exceptions here instead of letting
    /// them propagate out of Process.
    /// </summary>
    protected internal readonly IList<Exception> Errors;

    protected internal NormalizationRule(NormalizationOptions normalizationOptions, IDataMetadata dataMetadata, IList<Exception> exceptions)
    {
      Options = normalizationOptions;
      Metadata = dataMetadata;
      Errors = exceptions;
    }

    protected internal abstract void ApplyRule(SqlStatement statement);

    protected internal abstract bool ShouldApply(SqlStatement statement);

    public void Process(SqlStatement statement)
    {
      if (!ShouldApply(statement))
      {
        return;
      }
      ApplyRule(statement);
    }

    /// <summary>
    /// True only for a query statement with at least one column and a non-null table.
    /// </summary>
    protected internal static bool HasColumnsAndTable(SqlStatement statement)
    {
      if (!(statement is SqlQueryStatement))
      {
        return false;
      }
      bool valid = true;
      if (statement.GetColumns().Size() == 0)
      {
        valid = false;
      }
      if (statement.GetTable() == null)
      {
        valid = false;
      }
      return valid;
    }

    /// <summary>
    /// Insert, update and delete statements need a table; insert and update also need at least one
    /// column, while a delete passes with no columns.
    /// </summary>
    protected internal static bool IsDataModification(SqlStatement statement)
    {
      if (!(statement is SqlXsertStatement || statement is SqlUpdateStatement || statement is SqlDeleteStatement))
      {
        return false;
      }
      return (statement.GetColumns().Size() != 0 || statement is SqlDeleteStatement) && statement.GetTable() != null;
    }

    public NormalizationOptions GetOptions()
    {
      return Options;
    }
  }
}
