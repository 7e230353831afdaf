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

namespace ODataProvider
{
    internal partial class BatchOperationManager
    {
        public void AddBatch(EvdeFen.Sql.SqlParser sql)
        {
            AddBatch(null, sql);
        }

        public void AddBatch(EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            AddBatch(null, sql, parameters);
        }
    }

    internal partial class BatchOperationManager2
    {
        public void AddBatch(EvdeFen.Sql.SqlParser parser)
        {
            AddBatch(null, parser);
        }

        public void AddBatch(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            AddBatch(null, parser, parameters);
        }
    }
}
