// The metadata store that CachedMetadataProxy.Connect takes (u), like 087's MetaCacheFactory.Create: the connection's
// in-memory store. 087 puts a database store under it when CacheMetadata is set (LayeredMetaCache over
// DbMetadataStorage); 089 holds no layered store, so its DbMetadataStorage is not put under it.
namespace ODataProvider {
    internal sealed class MetadataStoreFactory {
        public MetadataCacheBase u(IDataConnection2 connection) {
            return new MetadataCache(connection);
        }
    }
}
