/*
 * Caches table metadata for one table type, keyed by upper-cased name, and uses State to record
 * whether the cached set is complete. Fetch returns null for a full listing, or for a name that is
 * not cached, unless State is Complete. SetFilter invalidates one name, which makes State Partial,
 * or everything, which makes it None.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class TableCache
	{
		public CacheScope State;

		private string tableType;

		private ConnectionSettings2 settings;

		private OrderedStore tables;

		public TableCache(string type, ConnectionSettings2 connectionSettings)
		{
			tableType = type;
			tables = new OrderedStore();
			settings = connectionSettings;
			State = CacheScope.None;
		}

		public void Store(string name, object value)
		{
			string key = SchemaCache2.ToUpperOrEmpty(name);
			lock (tables)
			{
				if (tables.Contains(key))
				{
					// Removing and re-adding moves a replaced entry to the end of the order.
					tables.Remove(key);
					tables.Add(key, value);
				}
				else
				{
					tables.Add(key, value);
				}
			}
		}

		public ItemList2<object> Fetch(string name)
		{
			ItemList2<object> list = new ItemList2<object>();
			if (name == null)
			{
			    lock (tables)
			    {
			        IDictionaryEnumerator dictionaryEnumerator = tables.GetEnumerator();
			        while (dictionaryEnumerator.MoveNext())
			        {
			            list.Add(dictionaryEnumerator.Value);
			        }
			    }
			}
			else
			{
				string key = SchemaCache2.ToUpperOrEmpty(name);
				if (tables.Contains(key))
				{
					list.Add(tables.Get(key));
				}
			}
			if (name == null && State != CacheScope.Complete)
			{
				return null;
			}
			// For example, a name that is not cached while State is Partial gives null rather than
			// an empty list.
			if (list.tG() == 0 && State != CacheScope.Complete)
			{
				return null;
			}
			return list;
		}

		public void SetFilter(string name)
		{
			if (name == null)
			{
				tables = new OrderedStore();
				State = CacheScope.None;
			}
			else
			{
				string key = SchemaCache2.ToUpperOrEmpty(name);
				// The name is removed from a clone that is then swapped in, leaving the old store
				// unchanged for any enumeration still running.
				OrderedStore copy = tables.Clone();
				copy.Remove(key);
				tables = copy;
				State = CacheScope.Partial;
			}
		}
	}
}
