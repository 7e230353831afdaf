// Written on 2026-12-14 (odata12o) for the connection knot.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class AppConfig {
        /// <summary>The data access of a connection whose options name no access type (ODataConnection2.CreateDataAccessWith),
        /// layered as 087's twin ConfigHost.O and as 089's CatalogQuerySource layers its own: the scripts (QPP, no source
        /// under it), the query engine for enhanced SQL (DebugLog), the wrapper outside (Pdn).</summary>
        public static IDataAccess H(IDataConnection connection, DataAccessOptions options) {
            IDataAccess access = new QPP(connection, null);
            if (options == DataAccessOptions.EnhancedQuery) {
                access = new DebugLog(connection, access);
            }
            return new Pdn(connection, access);
        }
    }
}
