/*
 * Collects parsed queries, optionally with parameters, into one batch, runs them together, and
 * reports affected rows and errors for each entry by index.
 */
using System;
using SqlFunctions;
namespace EvdeFen.Sql
{
    public partial interface IBatchOperationMgr {
        void AddBatch(SqlParser query);
        void AddBatch(SqlParser query, QueryParameterCollection parameters);
        void ClearBatch();
        int[] ExecuteBatch();
        int GetBatchAffectedRows(int index);
        System.Exception GetBatchError(int index);
        int GetBatchCount();
    }
}
