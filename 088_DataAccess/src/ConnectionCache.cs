/*
 * Top level of a connection's metadata cache: catalog caches keyed by catalog name hold schema
 * caches, which in turn hold table and procedure caches. Store routes each item down by catalog
 * and schema, creating any missing level, and records a time on the first store. IsExpired
 * compares the time elapsed since then with a limit. Notify invalidates at the level that kind
 * names. Fetch returns null whenever cached data cannot be shown to be complete, so null means the
 * caller must look the data up at its source.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class ConnectionCache
	{
		/// <summary>
		/// Holds -1 until the first Store after construction or ResetTimestamp, and after that
		/// holds the Clock.Y() reading taken at that store.
		/// </summary>
		private long timestamp;

		private ConnectionSettings2 settings;

		private OrderedStore catalogs;

		public CacheScope State;

		public ConnectionCache(ConnectionSettings2 connectionSettings)
		{
			State = CacheScope.None;
			settings = connectionSettings;
			timestamp = -1L;
			catalogs = new OrderedStore();
		}

		public void Notify(MetadataKind kind, string catalog, string schema, string name)
		{
			if (kind == MetadataKind.Catalog)
			{
				if (catalog == null)
				{
					// Dropping every catalog also resets the states in the shared settings, which
					// the Fetch methods at each level read.
					settings.ResetStates();
					catalogs = new OrderedStore();
					State = CacheScope.None;
				}
				else
				{
					string key = SchemaCache2.ToUpperOrEmpty(catalog);
					if (catalogs.Contains(key))
					{
						OrderedStore copy = catalogs.Clone();
						copy.Remove(key);
						catalogs = copy;
						State = CacheScope.Partial;
					}
				}
			}
			else if (catalog == null)
			{
				using ItemEnumerator<CatalogCache> enumerator = GetCatalogs().i();
				while (enumerator.MoveNext())
				{
					enumerator.Current.Apply(kind, schema, name);
				}
			}
			else
			{
				// GetCatalog returns null for an uncached catalog, which has nothing to drop.
				GetCatalog(catalog)?.Apply(kind, schema, name);
			}
		}

		public void ResetTimestamp()
		{
			timestamp = -1L;
		}

		public CatalogCache GetCatalog(string catalog)
		{
			CatalogCache result = null;
			string key = SchemaCache2.ToUpperOrEmpty(catalog);
			if (catalogs.Contains(key))
			{
				result = (CatalogCache)catalogs.Get(key);
			}
			return result;
		}

		public ItemList2<CatalogCache> GetCatalogs()
		{
			ItemList2<CatalogCache> list = new ItemList2<CatalogCache>();
			lock (catalogs)
			{
				IDictionaryEnumerator dictionaryEnumerator = catalogs.GetEnumerator();
				while (dictionaryEnumerator.MoveNext())
				{
					list.Add((CatalogCache)dictionaryEnumerator.Value);
				}
				return list;
			}
		}

		/// <summary>
		/// Catalog kind expects value to be a CatalogCache and replaces any cache under the same
		/// key.
		/// </summary>
		public void Store(MetadataKind kind, string catalog, string schema, string name, object value)
		{
			string key = SchemaCache2.ToUpperOrEmpty(catalog);
			if (timestamp < 0)
			{
				timestamp = Clock.Y();
			}
			if (kind == MetadataKind.Catalog)
			{
				if (catalogs.Contains(key))
				{
					catalogs.Remove(key);
				}
				catalogs.Add(key, (CatalogCache)value);
				return;
			}
			if (catalogs.Contains(key))
			{
				CatalogCache existing = (CatalogCache)catalogs.Get(key);
				existing.Store(kind, schema, name, value);
				return;
			}
			// A missing catalog gets a new cache whose info carries the given catalog name.
			CatalogCache created = new CatalogCache(new CatalogInfo(catalog, null), settings);
			created.Store(kind, schema, name, value);
			catalogs.Add(key, created);
		}

		public ItemList2<object> Fetch(MetadataKind kind, string catalog, string schema, string name, string[] tableTypes)
		{
			ItemList2<CatalogCache> caches = new ItemList2<CatalogCache>();
            CatalogCache cache;
            ItemList2<object> results;
		    if (catalog == null)
		    {
		        caches.Y(GetCatalogs());
		    }
		    else
		    {
		        cache = GetCatalog(catalog);
		        if (cache != null)
		        {
		            caches.Add(cache);
		        }
		    }
		    if (kind == MetadataKind.Catalog)
			{
			    if (catalog == null && State != CacheScope.Complete)
			    {
			        return null;
			    }
			    if (caches.tG() == 0 && State != CacheScope.Complete)
			    {
			        return null;
			    }

			    results = new ItemList2<object>();
                using (ItemEnumerator<CatalogCache> enumerator = caches.i())
                {
                    while (enumerator.MoveNext())
                    {
                        CatalogCache current = enumerator.Current;
                        results.Add(current.GetCatalogInfo());
                    }
                }

                return results;
			}

			if (settings.CatalogState != CacheScope.Complete || kind != MetadataKind.Table)
			{
				if (catalog == null && State != CacheScope.Complete)
				{
					return null;
				}
				// At this level an empty match returns null whatever State is.
				if (caches.tG() == 0)
				{
					return null;
				}
			}
            results = new ItemList2<object>();
		    using (ItemEnumerator<CatalogCache> enumerator = caches.i())
		    {
		        while (enumerator.MoveNext())
		        {
		            ItemList2<object> items = enumerator.Current.Fetch(kind, schema, name, tableTypes);
		            if (items == null)
		            {
		                return null;
		            }

		            results.Y(items);
		        }
            }
            return results;
		}

		public bool IsExpired(int seconds)
		{
			if (timestamp < 0 || seconds < 0)
			{
				return false;
			}
			// seconds is multiplied by 1000 before the comparison, so 30 gives a limit of 30000
			// Clock.Y() units. A negative limit or an unset timestamp counts as not expired.
			return Clock.Y() - timestamp > seconds * 1000;
		}
	}
}
