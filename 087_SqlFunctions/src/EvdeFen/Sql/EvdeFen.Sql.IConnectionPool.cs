/*
 * Hands out data connections requested by edition and connection string, with optional properties,
 * takes them back through ReleaseConn, and clears one pool or all of them.
 */
using SqlFunctions;
namespace EvdeFen.Sql
{
    public interface IConnectionPool {
        IDataConnection Acquire( string edition, string connectionString );
        IDataConnection Acquire( string edition, string connectionString, SynchronizedHashtable properties );
        void ReleaseConn(IDataConnection conn);
        void ClearPool( string connectionString );
        void ClearAll();
    }
}
