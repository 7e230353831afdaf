/*
 * Plain settings object shared by the cache levels of one connection: flags, the table type
 * provider and four completeness states, which ResetStates sets back to None.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class ConnectionSettings2
	{
		public bool UseCache;

		public bool AllowFallback;

		public string[] SupportedNames;

		public ITableTypeExtension TableTypeProvider;

        public CacheScope CatalogState;

        public CacheScope SchemaState;

        public CacheScope TableState;

        public CacheScope ColumnState;

        public void ResetStates()
        {
            CatalogState = CacheScope.None;
            SchemaState = CacheScope.None;
            TableState = CacheScope.None;
            ColumnState = CacheScope.None;
        }
	}
}
