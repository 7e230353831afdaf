/*
 * Pool contract: Acquire yields an IDataConnection for an edition and connection string,
 * ReleaseConn returns it, and ClearPool and ClearAll discard pooled entries.
 */
using ODataProvider;

namespace EvdeFen.Sql {
    public interface IConnectionPool {
        IDataConnection Acquire(string edition, string connectionString);
        IDataConnection Acquire(string edition, string connectionString, ArgumentList properties);
        void ReleaseConn(IDataConnection conn);
        void ClearPool(string connectionString);
        void ClearAll();
    }
}
