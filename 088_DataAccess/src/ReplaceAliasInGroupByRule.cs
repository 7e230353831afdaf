/*
 * Runs a ClauseAliasResolver over queries with columns and a table, targeting GROUP BY or ORDER BY
 * according to the option passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class ReplaceAliasInGroupByRule : NormalizationRule
  {
    public ReplaceAliasInGroupByRule(IDataMetadata dataMetadata, IList<Exception> exceptions, NormalizationOptions normalizationOptions) : base(normalizationOptions, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      // Only ReplaceAliasInGroupBy selects GROUP BY; any other option passed to the constructor
      // selects ORDER BY.
      ClauseAliasResolver visitor = new ClauseAliasResolver(null, Errors, Options == NormalizationOptions.ReplaceAliasInGroupBy ? CLAUSE_TYPE.GROUPBY : CLAUSE_TYPE.ORDERBY);
      visitor.Run(statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
