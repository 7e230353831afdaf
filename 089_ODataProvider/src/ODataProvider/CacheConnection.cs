namespace ODataProvider
{
    /// <summary>A connection to the cache database, as ConnectionPool makes and keeps it: a data access (every caller
    /// connects, disconnects and reads it as one), as 087's CacheConnection is. Its implementer is ChangeCaptureAccess
    /// (087's RealDbDataAccessBase), the base of the cache data accesses.</summary>
    internal partial interface CacheConnection : EvdeFen.Sql.IDataAccess
    {
        /// <summary>What the cache database can do (ReplicateStatementExecutor reads it of the connection it keeps).</summary>
        ConnectionOptions Ma();
    }
}
