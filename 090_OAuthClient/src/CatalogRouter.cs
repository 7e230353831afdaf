/*
 * Top level of the metadata cache: maps catalog keys to CatalogEntry objects and routes
 * invalidations (Apply), inserts (Update) and lookups (Fetch) down to them, creating catalog
 * entries on demand. It uses the same copy-on-write map swaps and completeness rules as the lower
 * levels, and records when data was first stored so IsStale can age the cache.
 */
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class CatalogRouter
	{
		public CatalogRouter(ConnectionSettings settings)
		{
			this.State = CacheScope.None;
			this.settings = settings;
			// -1 means nothing has been stored since construction or the last ResetRefreshTime.
			this.loadTime = -1L;
			this.catalogs = new OrderedMap();
		}

		public void Apply(ObjectKind kind, string catalog, string schema, string name)
		{
			if (kind != ObjectKind.Catalog)
			{
				if (catalog == null)
				{
					foreach (CatalogEntry entry in this.SnapshotCatalogs())
					{
						entry.ApplyAction(kind, schema, name);
					}
					return;
				}
				// Returns null when the catalog is not cached, so a catalog that is not in the
				// cache has nothing to invalidate.
				CatalogEntry found = this.FindCatalog(catalog);
				if (found != null)
				{
					found.ApplyAction(kind, schema, name);
				}
				return;
			}
			else
			{
				if (catalog == null)
				{
					// Clearing all catalogs also resets the shared ConnectionSettings scopes,
					// whose CatalogState Fetch at this level and in CatalogEntry consults.
					this.settings.ResetStates();
					this.catalogs = new OrderedMap();
					this.State = CacheScope.None;
					return;
				}
				string text = MetadataContainer.Y(catalog);
				if (!this.catalogs.ContainsKey(text))
				{
					return;
				}
				OrderedMap map = this.catalogs.Clone();
				map.RemoveKey(text);
				this.catalogs = map;
				this.State = CacheScope.Partial;
				return;
			}
		}

		public void ResetRefreshTime()
		{
			// IsStale then reports false until the next Update stamps a new time.
			this.loadTime = -1L;
		}

		public CatalogEntry FindCatalog(string catalog)
		{
			CatalogEntry result = null;
			string text = MetadataContainer.Y(catalog);
			if (this.catalogs.ContainsKey(text))
			{
				result = (CatalogEntry)this.catalogs.GetValue(text);
			}
			return result;
		}

		public ItemList<CatalogEntry> SnapshotCatalogs()
		{
			ItemList<CatalogEntry> result = new ItemList<CatalogEntry>();
			lock (this.catalogs)
			{
				System.Collections.IDictionaryEnumerator enumerator = this.catalogs.GetEnumerator();
				while (enumerator.MoveNext())
				{
					result.Add((CatalogEntry)enumerator.Value);
				}
			}
			return result;
		}

		public void Update(ObjectKind kind, string catalog, string schema, string name, object value)
		{
			string text = MetadataContainer.Y(catalog);
			// Only the first Update after a reset stamps loadTime, so age is measured from that
			// first insert, not the latest.
			if (this.loadTime < 0L)
			{
				this.loadTime = BufferCopy.V();
			}
			if (kind == ObjectKind.Catalog)
			{
				OrderedMap map = this.catalogs.Clone();
				if (map.ContainsKey(text))
				{
					map.RemoveKey(text);
				}
				// A catalog value must be a CatalogEntry and replaces any cached entry for that
				// key.
				map.AddEntry(text, (CatalogEntry)value);
				this.catalogs = map;
				return;
			}
			CatalogEntry entry = null;
			if (this.catalogs.ContainsKey(text))
			{
				entry = (CatalogEntry)this.catalogs.GetValue(text);
				entry.Register(kind, schema, name, value);
				return;
			}
			// An uncached catalog gets a new entry named by the given catalog before the object is
			// registered in it.
			entry = new CatalogEntry(new CatalogInfo(catalog, null), this.settings);
			entry.Register(kind, schema, name, value);
			OrderedMap added = this.catalogs.Clone();
			added.AddEntry(text, entry);
			this.catalogs = added;
		}

		public ItemList<object> Fetch(ObjectKind kind, string catalog, string schema, string name, string[] types)
		{
			ItemList<object> result;
			ItemList<CatalogEntry> entries = new ItemList<CatalogEntry>();
			if (catalog == null)
			{
				entries.B(this.SnapshotCatalogs());
			}
			else
			{
				CatalogEntry entry = this.FindCatalog(catalog);
				if (entry != null)
				{
					entries.Add(entry);
				}
			}
			if (kind == ObjectKind.Catalog)
			{
				// The catalog list is answered from cache only when State is Complete; otherwise
				// null.
				if (catalog == null && this.State != CacheScope.Complete)
				{
					result = null;
					return result;
				}
				if (entries.yC() == 0 && this.State != CacheScope.Complete)
				{
					result = null;
					return result;
				}
				ItemList<object> infos = new ItemList<object>();
				foreach (CatalogEntry entry2 in entries)
				{
					infos.Add(entry2.GetCatalogInfo());
				}
				result = infos;
			}
			else
			{
				// For other kinds a table request skips these checks when settings.CatalogState is
				// Complete; otherwise listing all catalogs needs State Complete and a named
				// catalog that is not cached gives null.
				if ((this.settings.CatalogState != CacheScope.Complete || kind != ObjectKind.Table) && catalog == null && this.State != CacheScope.Complete)
				{
					result = null;
				}
				else if ((this.settings.CatalogState != CacheScope.Complete || kind != ObjectKind.Table) && entries.yC() == 0)
				{
					result = null;
				}
				else
				{
					ItemList<object> items = new ItemList<object>();
					foreach (CatalogEntry entry3 in entries)
					{
						ItemList<object> found = entry3.Fetch(kind, schema, name, types);
						if (found == null)
						{
							result = null;
							return result;
						}
						items.B(found);
					}
					result = items;
				}
			}
			return result;
		}

		public bool IsStale(int seconds)
		{
			bool result = false;
			if (this.loadTime >= 0L && seconds >= 0)
			{
				// Example: seconds = 60 counts as stale once V() has moved more than 60000 past
				// loadTime; a negative seconds or an unset loadTime is never stale.
				result = BufferCopy.V() - this.loadTime > seconds * 1000;
			}
			return result;
		}

		public CacheScope State;

		private long loadTime;

		private ConnectionSettings settings;

		private OrderedMap catalogs;
	}
}
