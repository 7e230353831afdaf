// The access DelegatingDataAccess hands each call to (087's ForwardingDataAccess2
// field), given with the connection as its readable twin RetryingDataAccess is made.
namespace ODataProvider
{
    internal sealed partial class DelegatingDataAccess
    {
        protected internal EvdeFen.Sql.IDataAccess NextAccess;

        public DelegatingDataAccess(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess next)
            : base(connection)
        {
            NextAccess = next;
        }
    }
}
