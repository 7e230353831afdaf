/*
 * Caches the objects of one table type keyed by MetadataContainer.Y of their names, with State
 * telling GetItems whether a miss or a full listing can be trusted.
 */
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class TypeGroup
	{
		public TypeGroup(string typeName, ConnectionSettings settings)
		{
			this.typeName = typeName;
			this.items = new OrderedMap();
			this.settings = settings;
			this.State = CacheScope.None;
		}

		public void AddItem(string name, object value)
		{
			string text = MetadataContainer.Y(name);
			// Remove then add replaces the value and moves it to the end of the insertion order.
			if (this.items.ContainsKey(text))
			{
				this.items.RemoveKey(text);
				this.items.AddEntry(text, value);
				return;
			}
			this.items.AddEntry(text, value);
		}

		public ItemList<object> GetItems(string name)
		{
			ItemList<object> result;
			ItemList<object> found = new ItemList<object>();
			if (name == null)
			{
				lock (this.items)
				{
					System.Collections.IDictionaryEnumerator enumerator = this.items.GetEnumerator();
					while (enumerator.MoveNext())
					{
						found.Add(enumerator.Value);
					}
				}
			}
			else
			{
				string text = MetadataContainer.Y(name);
				if (this.items.ContainsKey(text))
				{
					found.Add(this.items.GetValue(text));
				}
			}
			// Listing all needs Complete; a named miss is an answer only when Complete, giving an
			// empty list, and is null otherwise.
			if (name == null && this.State != CacheScope.Complete)
			{
				result = null;
			}
			else if (found.yC() == 0 && this.State != CacheScope.Complete)
			{
				result = null;
			}
			else
			{
				result = found;
			}
			return result;
		}

		public void SetFilter(string name)
		{
			if (name == null)
			{
				// A null name drops every item and returns to None; a single name is removed from
				// a copy that replaces the map, leaving the group Partial.
				this.items = new OrderedMap();
				this.State = CacheScope.None;
				return;
			}
			string text = MetadataContainer.Y(name);
			OrderedMap map = this.items.Clone();
			map.RemoveKey(text);
			this.items = map;
			this.State = CacheScope.Partial;
		}

		public CacheScope State;

		private string typeName;

		private ConnectionSettings settings;

		private OrderedMap items;
	}
}
