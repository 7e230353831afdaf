/*
 * Caches metadata for one schema. Procedures live in one store, and tables live in one TableCache
 * per table or view type that settings.TableTypeProvider lists, keyed by upper-cased type name.
 * Store files each table under its table type and rejects unknown types. Fetch gathers results
 * from the chosen caches and returns null when any of them is incomplete. ApplyChange and
 * SetTableStates change the contents and completeness states as CatalogCache forwards calls to
 * them.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class SchemaCache
	{
		private CacheScope procedureState;

		private SchemaInfo schemaInfo;

		private ConnectionSettings2 settings;

		private OrderedStore procedures;

		private OrderedStore tableTypes;

		internal static int[] sharedCodes;

		internal SchemaCache(SchemaInfo info, ConnectionSettings2 connectionSettings)
		{
			schemaInfo = info;
			settings = connectionSettings;
			procedureState = CacheScope.None;
			procedures = new OrderedStore();
			tableTypes = new OrderedStore();
			ITableTypeExtension tableTypeExtension = settings.TableTypeProvider;
			// Every listed type starts with an empty cache. A view type whose upper-case form
			// equals a table type makes the second Add throw.
			string[] typeNames = tableTypeExtension.GetTableTypes();
			for (int i = 0; i < typeNames.Length; i++)
			{
				tableTypes.Add(typeNames[i].ToUpper(), new TableCache(typeNames[i], settings));
			}
			typeNames = tableTypeExtension.GetViewTypes();
			for (int j = 0; j < typeNames.Length; j++)
			{
				tableTypes.Add(typeNames[j].ToUpper(), new TableCache(typeNames[j], settings));
			}
		}

		/// <summary>
		/// A request for all items, or a name that is not found, returns null unless scope is
		/// Complete. For example, scope Partial with name null gives null even when items are
		/// cached.
		/// </summary>
		private static ItemList2<object> CollectItems(CacheScope scope, string name, OrderedStore store)
		{
			ItemList2<object> list = new ItemList2<object>();
			if (name == null)
			{
			    lock (store)
			    {
			        IDictionaryEnumerator dictionaryEnumerator = store.GetEnumerator();
			        while (dictionaryEnumerator.MoveNext())
			        {
			            list.Add(dictionaryEnumerator.Value);
			        }
		        }
			}
			else
			{
				string key = SchemaCache2.ToUpperOrEmpty(name);
				if (store.Contains(key))
				{
					list.Add(store.Get(key));
				}
			}
			if (name == null && scope != CacheScope.Complete)
			{
				return null;
			}
			if (list.tG() == 0 && scope != CacheScope.Complete)
			{
				return null;
			}
			return list;
		}

		public SchemaInfo GetInfo()
		{
			return schemaInfo;
		}

		public void ApplyChange(MetadataKind kind, string name)
		{
			if (kind == MetadataKind.Table)
			{
				// Only the type caches keyed exactly TABLE and VIEW are invalidated by these two
				// kinds.
				if (tableTypes.Contains("TABLE"))
				{
					((TableCache)tableTypes.Get("TABLE")).SetFilter(name);
				}
			}
			else if (kind == MetadataKind.View)
			{
				if (tableTypes.Contains("VIEW"))
				{
					((TableCache)tableTypes.Get("VIEW")).SetFilter(name);
				}
			}
			else if (kind == MetadataKind.Procedure)
			{
				if (name != null)
				{
					string key = SchemaCache2.ToUpperOrEmpty(name);
					// Removing the name from a clone and swapping the clone in leaves the old
					// store unchanged for anything still reading it, and marks the procedure list
					// Partial.
					OrderedStore copy = procedures.Clone();
					copy.Remove(key);
					procedures = copy;
					procedureState = CacheScope.Partial;
				}
				else
				{
					procedures = new OrderedStore();
					procedureState = CacheScope.None;
				}
			}
		}

		public void SetTableStates(MetadataKind kind, CacheScope scope, string[] typeNames)
		{
		    if (kind == MetadataKind.Table)
		    {
		        using (ItemEnumerator<TableCache> enumerator = GetTableCaches(typeNames).i())
		        {
		            while (enumerator.MoveNext())
		            {
		                TableCache current = enumerator.Current;
		                // A Complete cache keeps its state here, so lowering it takes an
		                // invalidation through ApplyChange.
		                if (current.State != CacheScope.Complete)
		                {
		                    current.State = scope;
		                }
		            }
		        }
		    }
		    else if (kind == MetadataKind.Procedure && procedureState != CacheScope.Complete)
		    {
		        procedureState = scope;
		    }
		}

		public void Store(MetadataKind kind, string name, object value)
		{
			if (kind == MetadataKind.Table)
			{
				TableCache tableCache = null;
				string tableType = ((TableInfo)value).GetTableType();
				// A null table type counts as TABLE, and other types are upper-cased, so 'view'
				// becomes 'VIEW'.
				tableType = (tableType == null ? "TABLE" : tableType.ToUpper());
				if (tableTypes.Contains(tableType))
				{
					tableCache = (TableCache)tableTypes.Get(tableType);
				}
				else
				{
					throw new ArgumentException("The table type '" + tableType + "' is not supported!");
				}
				tableCache.Store(name, value);
			}
			else if (kind == MetadataKind.Procedure)
			{
				string metaName = SchemaCache2.ToUpperOrEmpty(name);
				if (procedures.Contains(metaName))
				{
					procedures.Remove(metaName);
					procedures.Add(metaName, value);
				}
				else
				{
					procedures.Add(metaName, value);
				}
			}
		}

		public ItemList2<object> Fetch(MetadataKind kind, string name, string[] typeNames)
		{
			if (kind == MetadataKind.Procedure)
			{
				return FetchProcedures(name);
			}
			if (kind == MetadataKind.Table)
			{
				return FetchTables(name, typeNames);
			}
			return null;
		}

		private ItemList2<TableCache> GetTableCaches(string[] typeNames)
		{
			ItemList2<TableCache> list = new ItemList2<TableCache>();
			// A null array, or a null first entry, selects every type cache.
			if (typeNames == null || typeNames[0] == null)
			{
				lock (tableTypes)
				{
					IDictionaryEnumerator dictionaryEnumerator = tableTypes.GetEnumerator();
					while (dictionaryEnumerator.MoveNext())
					{
						list.Add((TableCache)dictionaryEnumerator.Value);
					}
				}
				return list;
			}
			for (int i = 0; i < typeNames.Length; i++)
			{
				string typeName = typeNames[i].ToUpper();
				if (tableTypes.Contains(typeName))
				{
					list.Add((TableCache)tableTypes.Get(typeName));
				}
			}
			return list;
		}

		private ItemList2<object> FetchProcedures(string name)
		{
			return CollectItems(procedureState, name, procedures);
		}

		private ItemList2<object> FetchTables(string name, string[] typeNames)
		{
			ItemList2<object> results = new ItemList2<object>();
			ItemList2<string> keys = new ItemList2<string>();
			// The Length check makes an empty array select no types, which yields an empty list
			// rather than null.
			if (typeNames == null || (typeNames.Length > 0 && typeNames[0] == null))
			{
			    lock (tableTypes)
			    {
			        IDictionaryEnumerator dictionaryEnumerator = tableTypes.GetEnumerator();
			        while (dictionaryEnumerator.MoveNext())
			        {
			            keys.Add((string)dictionaryEnumerator.Key);
			        }
			    }
			}
			else
			{
				for (int i = 0; i < typeNames.Length; i++)
				{
					keys.Add(typeNames[i].ToUpper());
				}
			}
			for (int j = 0; j < keys.tG(); j++)
			{
				string key = keys.yG(j);
				if (tableTypes.Contains(key))
				{
					ItemList2<object> items = ((TableCache)tableTypes.Get(key)).Fetch(name);
					// One incomplete type cache makes the whole answer null.
					if (items == null)
					{
						return null;
					}
					results.Y(items);
				}
			}
			return results;
		}
	}
}
