// MetadataCacheOptions.B, which MetadataCache2 calls after a change to its catalog tree: every scope the
// options keep is dropped, so completeness must be established by a fresh full load (087's
// SchemaMetadataCache makes a new ObjectStates at the same place).
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class MetadataCacheOptions {
        public void B() {
            jaz = CacheScope.None;
            O = CacheScope.None;
            r = CacheScope.None;
            V = CacheScope.None;
        }
    }
}
