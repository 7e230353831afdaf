using System;

namespace EvdeFen.Sql {
    ///<summary>
    ///Interface for manager of the batch operations on data connection.
    ///since: 8.0.3
    ///</summary>
    public interface IBatchOperationMgr {
        ///<summary>
        ///Add a statement with parameters to be batched on backend database.
        ///since: 8.0.3
        ///</summary>
        void AddBatch(IDataStatement dataStatement, SqlParser query);
        ///<summary>
        ///Add a statement with the given parameters to be batched on backend database.
        ///</summary>
        void AddBatch(IDataStatement dataStatement, SqlParser query, QueryParameterCollection parameters);
        ///<summary>
        ///Clear all the current statements in the batch queue.
        ///since: 8.0.3
        ///</summary>
        void ClearBatch();
        ///<summary>
        ///Execute all the statements in the batch queue and return data changed count of each statement.
        ///since: 8.0.3
        ///</summary>
        int[] ExecuteBatch();
        /// <summary>
        /// The index selects one statement of the batch in the order it was added with AddBatch.
        /// Read these after ExecuteBatch has run.
        /// </summary>
        int GetBatchAffectedRows(int index);
        Exception GetBatchError(int index);
        int GetBatchCount();

        /// <summary>
        /// Values are strings, so the caller formats any other value before setting it.
        /// </summary>
        void SetContextVariable(string variableName, string variableValue);
    }
}
