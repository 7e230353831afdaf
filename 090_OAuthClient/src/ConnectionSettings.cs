/*
 * Settings object passed to each cache level of a connection, holding restriction options, the
 * table type provider and a completeness scope per metadata kind.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class ConnectionSettings
	{
		public void ResetStates()
		{
			// CatalogRouter calls this when all catalogs are dropped, so no scope keeps claiming
			// completeness.
			this.CatalogState = CacheScope.None;
			this.SchemaState = CacheScope.None;
			this.TableState = CacheScope.None;
			this.ColumnState = CacheScope.None;
		}

		public string[] restrictions;

		public bool useSchemaFilter;

		public bool includeViews;

		public ITableTypeExtension TableTypeProvider;

		public CacheScope CatalogState;

		public CacheScope SchemaState;

		public CacheScope TableState;

		public CacheScope ColumnState;
	}
}
