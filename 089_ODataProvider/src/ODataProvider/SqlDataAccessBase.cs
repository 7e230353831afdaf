// SqlDataAccessBase, the data access of a cache database that has no dialect of its own here (SqlAnywhereProvider's base,
// and ConnectionPool's last resort under CACHE_AUTRES_PILOTES), like 087's GenericMetaDataProvider, only what its subclass
// leaves to it: no catalogs, and the names of an index lookup normalized as the cache database stores them before the base's.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class SqlDataAccessBase : ChangeCaptureAccess {
        public SqlDataAccessBase(IDataConnection connection) : base(connection) {
        }

        public override CatalogInfo[] GetCatalogs() {
            MY();
            v("Invoking getCatalogs()", ano);
            return new CatalogInfo[0];
        }

        public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            return base.GetIndexes(Z(catalog), Z(schema), Z(table));
        }
    }
}
