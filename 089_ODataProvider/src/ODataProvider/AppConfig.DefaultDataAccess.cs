using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class AppConfig {
        /// <summary>The data access of a connection whose options name no access type (ODataConnection2.CreateDataAccessWith),
        /// layered as 090's first-commit twin DataAccessFactory.CreateDataAccess layers it (ScriptDataAccess over RsdConnection,
        /// RdsConnection's twin; 087's written ConfigHost.O leaves MetadataConnection's next empty, as 087 makes SchemaConnection
        /// only for AliasColumnResolver's columns): the scripts (QPP over the .rsd scripts' source, RdsConnection), the query
        /// engine for enhanced SQL (DebugLog), the wrapper outside (Pdn).</summary>
        public static IDataAccess H(IDataConnection connection, DataAccessOptions options) {
            IDataAccess access = new QPP(connection, new RdsConnection(connection, null));
            if (options == DataAccessOptions.EnhancedQuery) {
                access = new DebugLog(connection, access);
            }
            return new Pdn(connection, access);
        }
    }
}
