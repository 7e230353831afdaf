/*
 * Removes a GROUP BY that holds nothing but one empty expression list. It works on each side of a
 * union, after a NestedQueryVisitor built from this normalizer has walked the statement.
 */
using System;
using EvdeFen.Sql;
using System.Collections;

namespace SqlFunctions
{
    internal sealed class EmptyGroupByRemover: ChainedNormalizer
    {
        public EmptyGroupByRemover (ChainedNormalizer next, System.Collections.Generic.IList<System.Exception> errors):base (next, errors) {

        }
        public override void Apply (SqlStatement statement, IDataMetadata metadata)
        {
            if (!(statement is SqlQueryStatement))
                return;
            if (statement is SqlSelectUnionStatement) {
                this.Apply ((statement as SqlSelectUnionStatement).GetLeft (), metadata);
                this.Apply ((statement as SqlSelectUnionStatement).GetRight (), metadata);
                return;
            }
            SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
            NestedQueryVisitor SSRAndUpdate = new NestedQueryVisitor(this, Errors, metadata);
            sqlSelectStatement.Accept(SSRAndUpdate);
            // The GROUP BY is cleared only when it exists, has exactly one entry, and that entry
            // is an SqlExpressionList with an empty expression array. Any other GROUP BY,
            // including a null one, is left as it was.
            if (sqlSelectStatement.GetGroupBy() == null || sqlSelectStatement.GetGroupBy().Size() != 1 || !(sqlSelectStatement.GetGroupBy().Get(0) is SqlExpressionList) || (sqlSelectStatement.GetGroupBy().Get(0) as SqlExpressionList).GetExprList().Length != 0)
                return;
            sqlSelectStatement.GetGroupBy().Clear();
        }
    }
}
