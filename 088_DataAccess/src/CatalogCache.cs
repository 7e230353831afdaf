/*
 * Caches metadata for one catalog as per-schema caches keyed through SchemaCache2.ToUpperOrEmpty,
 * and uses State to record whether the set of schemas is complete. Store creates schema caches on
 * demand and forwards non-schema items to them. Apply invalidates at the level that kind names.
 * Fetch answers only when the cached data can be shown to be complete, and returns null otherwise
 * so that the caller looks elsewhere. Dropping a single schema swaps in a clone of the store
 * without that entry, rather than editing the store in place.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class CatalogCache
	{
		/// <summary>
		/// Starts as None. Apply sets it to None or Partial, and Fetch treats anything other than
		/// Complete as not knowing the full list of schemas.
		/// </summary>
		public CacheScope State;

        private ConnectionSettings2 settings;

		private CatalogInfo catalogInfo;

		private OrderedStore schemas;

		public CatalogCache(CatalogInfo catalog, ConnectionSettings2 connectionSettings)
		{
			catalogInfo = catalog;
			settings = connectionSettings;
			State = CacheScope.None;
			schemas = new OrderedStore();
		}

		public CatalogInfo GetCatalogInfo()
		{
			return catalogInfo;
		}

		public void Apply(MetadataKind kind, string schema, string name)
		{
			if (kind == MetadataKind.Schema)
			{
				if (schema == null)
				{
					schemas = new OrderedStore();
					State = CacheScope.None;
				}
				else
				{
					// Uses the same key function as Store and GetSchema, so the lookups line up. A
					// schema that is not cached leaves State unchanged.
					string key = SchemaCache2.ToUpperOrEmpty(schema);
					if (schemas.Contains(key))
					{
						OrderedStore copy = schemas.Clone();
						copy.Remove(key);
						schemas = copy;
						State = CacheScope.Partial;
					}
				}
			}
			else if (schema == null)
			{
				using ItemEnumerator<SchemaCache> enumerator = GetSchemaCaches().i();
				while (enumerator.MoveNext())
				{
					enumerator.Current.ApplyChange(kind, name);
				}
			}
			else
			{
				// Ignored if the schema is not cached, since GetSchema returns null.
				GetSchema(schema)?.ApplyChange(kind, name);
			}
		}

		public SchemaCache GetSchema(string schema)
		{
			SchemaCache result = null;
			string key = SchemaCache2.ToUpperOrEmpty(schema);
			if (schemas.Contains(key))
			{
				result = (SchemaCache)schemas.Get(key);
			}
			return result;
		}

		private ItemList2<SchemaCache> GetSchemaCaches()
		{
			ItemList2<SchemaCache> list = new ItemList2<SchemaCache>();
			// Copies the values into a new list, so callers loop over a snapshot rather than the
			// store itself.
			lock (schemas)
			{
				IDictionaryEnumerator dictionaryEnumerator = schemas.GetEnumerator();
				while (dictionaryEnumerator.MoveNext())
				{
					list.Add((SchemaCache)dictionaryEnumerator.Value);
				}
				return list;
			}
		}

		/// <summary>
		/// Sets the state of the table caches of the given types, in one schema or in every schema
		/// when schema is null. A cache that is already Complete keeps that state.
		/// </summary>
		public void ResetTables(string schema, string[] tableTypes, CacheScope scope)
		{
			UpdateStates(MetadataKind.Table, scope, schema, tableTypes);
		}

		/// <summary>
		/// Affects only procedure state, in one schema or in all schemas when schema is null.
		/// </summary>
		public void SetState(string schema, CacheScope scope)
		{
			UpdateStates(MetadataKind.Procedure, scope, schema, null);
		}

		/// <summary>
		/// Schema kind replaces any cached schema under name with a fresh, empty SchemaCache built
		/// from value. Other kinds go into the schema's cache.
		/// </summary>
		public void Store(MetadataKind kind, string schema, string name, object value)
		{
			if (kind == MetadataKind.Schema)
			{
				string key = SchemaCache2.ToUpperOrEmpty(name);
				if (!schemas.Contains(key))
				{
					schemas.Add(key, new SchemaCache((SchemaInfo)value, settings));
					return;
				}
				schemas.Remove(key);
				schemas.Add(key, new SchemaCache((SchemaInfo)value, settings));
				return;
			}
			SchemaCache schemaCache = null;
			string schemaKey = SchemaCache2.ToUpperOrEmpty(schema);
			if (schemas.Contains(schemaKey))
			{
				schemaCache = (SchemaCache)schemas.Get(schemaKey);
				schemaCache.Store(kind, name, value);
				return;
			}
			// A missing schema gets a new cache named after this catalog, or with no catalog name
			// when catalogInfo is null.
			schemaCache = new SchemaCache(new SchemaInfo(catalogInfo == null ? null : catalogInfo.GetCatalogName(), schema, null), settings);
			schemaCache.Store(kind, name, value);
			schemas.Add(schemaKey, schemaCache);
		}

		/// <summary>
		/// Returns null when all schemas, or a schema that is not cached, are asked for while State
		/// is not Complete, and also when any schema cache returns null. For example, schema null
		/// with State Partial gives null even though some schemas are cached.
		/// </summary>
		public ItemList2<object> Fetch(MetadataKind kind, string schema, string name, string[] tableTypes)
		{
			ItemList2<SchemaCache> caches = new ItemList2<SchemaCache>();
            SchemaCache cache;
            ItemList2<object> results;
		    if (schema == null)
		    {
		        caches.Y(GetSchemaCaches());
		    }
		    else
		    {
		        cache = GetSchema(schema);
		        if (cache != null)
		        {
		            caches.Add(cache);
		        }
		    }
		    if (MetadataKind.Schema == kind)
			{
			    if (schema == null && State != CacheScope.Complete)
			    {
			        return null;
			    }
			    if (caches.tG() == 0 && State != CacheScope.Complete)
			    {
			        return null;
			    }

			    results = new ItemList2<object>();
                using (ItemEnumerator<SchemaCache> enumerator = caches.i())
                {
                    while (enumerator.MoveNext())
                    {
                        SchemaCache current = enumerator.Current;
                        results.Add(current.GetInfo());
                    }
                }

                return results;
			}
			// When settings.CatalogState is Complete, table lookups skip these checks and rely on
			// each schema's table caches to report completeness.
			if (settings.CatalogState != CacheScope.Complete || kind != MetadataKind.Table)
			{
				if (schema == null && State != CacheScope.Complete)
				{
					return null;
				}
				if (caches.tG() == 0 && State != CacheScope.Complete)
				{
					return null;
				}
			}
            results = new ItemList2<object>();
            using (ItemEnumerator<SchemaCache> enumerator = caches.i())
            {
                while (enumerator.MoveNext())
                {
                    SchemaCache current = enumerator.Current;
                    ItemList2<object> items = current.Fetch(kind, name, tableTypes);
                    if (items == null)
                    {
                        return null;
                    }

                    results.Y(items);
                }
            }
            return results;
		}

		private void UpdateStates(MetadataKind kind, CacheScope scope, string schema, string[] tableTypes)
		{
		    if (schema == null)
		    {
		        using (ItemEnumerator<SchemaCache> enumerator = GetSchemaCaches().i())
		        {
		            while (enumerator.MoveNext())
		            {
		                enumerator.Current.SetTableStates(kind, scope, tableTypes);
		            }
		        }
		    }
		    else
		    {
		        SchemaCache schemaCache = GetSchema(schema);
		        if (schemaCache != null)
		        {
		            schemaCache.SetTableStates(kind, scope, tableTypes);
		        }
		    }
		}
	}
}
