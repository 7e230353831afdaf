namespace ODataProvider
{
    // The engine's IBatchOperationMgr also batches a parsed query without its data statement.
    internal partial class BatchManager
    {
        public void AddBatch(EvdeFen.Sql.SqlParser sqlStmt)
        {
            AddBatch(null, sqlStmt);
        }

        public void AddBatch(EvdeFen.Sql.SqlParser sqlStmt, EvdeFen.Sql.QueryParameterCollection parms)
        {
            AddBatch(null, sqlStmt, parms);
        }
    }
}
