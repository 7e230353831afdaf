/*
 * Picks a connection's metadata cache: a layered cache over database-backed storage when the
 * cachemetadata property is set, otherwise in-memory storage.
 */
namespace SqlFunctions
{
#pragma warning disable 1591
	sealed internal class MetaCacheFactory
#pragma warning restore 1591
	{
		public MetaCache Create(IDataContext a)
		{
			MetaCache cache;
			if (StringUtil2.cS(a.GetConnectionProperty("cachemetadata"), false))
			{
				string SchemaCachePrefix = a.GetConnectionProperty("SchemaCachePrefix");

				// The layered cache holds table and column lookups itself and passes every other
				// call through to this storage.
				cache = new LayeredMetaCache(new DbMetadataStorage(a, SchemaCachePrefix), a);
			}
			else
			{
				cache = new MemoryMetadataStorage(a);
			}
			return cache;
		}
	}
}
