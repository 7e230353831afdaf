// What MetadataCache2 keeps of its connection and of what it has cached, under the names it reads:
// the table-type extension (s), the kinds QueryFullMetadata lists (a), whether the source has several
// schemas (w) or catalogs (I), and how much of the tables (jaz), primary keys (O), exported (r) and
// imported (V) foreign keys the cache holds (CacheScope.Full: all of them, so a missing entry is none).
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class CacheOptions {
        public ITableTypeExtension s;
        public string[] a;
        public bool w;
        public bool I;
        public CacheScope jaz;
        public CacheScope O;
        public CacheScope r;
        public CacheScope V;
    }
}
