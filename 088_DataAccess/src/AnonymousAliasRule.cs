/*
 * Applies anonymous-alias handling to queries that have both columns and a table, using an
 * AnonymousAliasAssigner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class AnonymousAliasRule : NormalizationRule
  {
    public AnonymousAliasRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.AnonymousAlias, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      // The assigner is built with a FormulaColumnAliaser as its first argument, and both share
      // the rule's error list.
      AnonymousAliasAssigner visitor = new AnonymousAliasAssigner(new FormulaColumnAliaser(null, Errors), Errors);
      visitor.Run(statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      return HasColumnsAndTable(statement);
    }
  }
}
