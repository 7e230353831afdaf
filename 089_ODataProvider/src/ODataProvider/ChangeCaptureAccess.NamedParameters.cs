// anz: the engine connection that a cache data access hands
// its change-capture sources (DataAccessBase.GetDataAccessor), DataConnection (087's MySqlDataAccess passes
// this.DataConnection, 088's base.dataConnection at the same place). SupportsNamedParameters(name), the access's
// answer whether the cache database takes a named parameter, that OracleDatabaseMetadata overrides with false: true
// for the other accesses, as 087's DataProvider.SupportsNamedParameters answers for every dialect but SQLite (the
// accesses write "@name" parameters through GetValueAsNamedParameter); no 089 file asks it.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal IDataConnection anz { get { return DataConnection; } }

        protected internal virtual bool SupportsNamedParameters(string name) {
            return true;
        }
    }
}
