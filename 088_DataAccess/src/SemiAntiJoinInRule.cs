/*
 * Rewrites IN subqueries into semi or anti joins, but only when a SubqueryFeatureVisitor finds an
 * IN-subquery condition in the statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class SemiAntiJoinInRule : NormalizationRule
  {
    public SemiAntiJoinInRule(IDataMetadata dataMetadata, IList<Exception> exceptions) : base(NormalizationOptions.SemiAntiJoinIN, dataMetadata, exceptions)
    {
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      // Builds a chain in which SubqueryRewriter wraps a ConditionWrapper. That in turn wraps a
      // SemiJoinRewriter around a CriteriaSubQueryRewriter set to the IN option, and all of them
      // share Errors.
      SubqueryRewriter visitor = new SubqueryRewriter(new ConditionWrapper(new SemiJoinRewriter(new CriteriaSubQueryRewriter(NormalizationOptions.SemiAntiJoinIN, null, Errors), Errors), Errors), Errors);
      visitor.Run((SqlQueryStatement) statement, Metadata);
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      SubqueryFeatureVisitor visitor = new SubqueryFeatureVisitor();
      try
      {
        statement.Accept(visitor);
      }
      catch (Exception e)
      {
        Errors.Add(e);
      }
      // If the scan throws, the exception is recorded and the flags gathered before the failure
      // decide the result.
      return visitor.HasInSelect();
    }
  }
}
