// What MetadataCache2 keeps of its connection and of what it has cached, under the names it reads:
// the table-type extension (s), the kinds QueryFullMetadata lists (a), whether the source has several
// schemas (w) or catalogs (I), and how much of the tables (jaz), primary keys (O), exported (r) and
// imported (V) foreign keys the cache holds (CacheScope.Full: all of them, so a missing entry is none).
// The first commit names this class CacheOptions, as it names the options of the cache and replication
// statements (087's ParseOptions is their twin), which read other fields under the same short names (s a
// cache key, a a number, V a size, ...): two classes under one name, so MetadataCache2.cs names this one
// MetadataCacheOptions (three lines).
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class MetadataCacheOptions {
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
