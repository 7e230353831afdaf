using System.Collections.Generic;
using System;

namespace OAuthClient
{
	/// <summary>
	/// A list of metadata items (columns, schemas, procedures, parameters) reachable by index or by name
	/// (the key of each item, case-insensitive), that can be sorted and filtered by catalog and schema.
	/// Subclasses give the order, the key and the named fields of their items, and the errors for a bad
	/// index or name.
	/// </summary>
	internal abstract partial class IndexedList<T>
	{
		protected internal ItemList<T> izg;

		protected internal IndexedList(T[] items)
		{
			this.izg = new ItemList<T>(items);
		}

		protected internal ItemList<T> Items { get { return this.izg; } }

		public abstract int Compare(T left, T right);

		protected internal abstract string GetKey(T item);

		protected internal virtual string GetField(T item, string field)
		{
			return null;
		}

		protected internal virtual void ThrowInvalidIndex(int index)
		{
			throw new IndexOutOfRangeException(ErrorFactory.c("Invalid index [{0}].", new object[] { index }));
		}

		protected internal virtual void ThrowInvalidName(string name)
		{
			throw new ArgumentException(ErrorFactory.c("Invalid name '{0}'.", new object[] { name }));
		}

		/// <summary>
		/// The base rule: an item is kept when its catalog and schema (its fields CatalogName and SchemaName)
		/// match the given ones, a null catalog or schema matching any.
		/// </summary>
		protected internal virtual bool JJ(T item, int kind, string catalog, string schema)
		{
			return (catalog == null || string.Equals(catalog, this.GetField(item, "CatalogName"), StringComparison.OrdinalIgnoreCase))
				&& (schema == null || string.Equals(schema, this.GetField(item, "SchemaName"), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The items (their count: yC).</summary>
		public ItemList<T> o() { return this.izg; }

		/// <summary>The number of items.</summary>
		public int D()
		{
			return this.izg.Count;
		}

		/// <summary>The item at the index; a bad index raises the subclass's error.</summary>
		public T S(int index)
		{
			if (index < 0 || index >= this.izg.Count)
			{
				this.ThrowInvalidIndex(index);
			}
			return this.izg[index];
		}

		/// <summary>The item whose key is the name (case-insensitive), through the name index; an unknown name raises the subclass's error.</summary>
		public T N(string name)
		{
			if (this.names == null)
			{
				Dictionary<string, T> index = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
				foreach (T item in this.izg)
				{
					string key = this.GetKey(item);
					if (key != null && !index.ContainsKey(key))
					{
						index[key] = item;
					}
				}
				this.names = index;
			}
			T found;
			if (name != null && this.names.TryGetValue(name, out found))
			{
				return found;
			}
			this.ThrowInvalidName(name);
			return default(T);
		}

		/// <summary>The items changed: the name index is made again on the next lookup.</summary>
		public void W()
		{
			this.names = null;
		}

		private Dictionary<string, T> names;

		/// <summary>Adds an item at the end.</summary>
		public void u(T item)
		{
			this.izg.Add(item);
			this.names = null;
		}

		/// <summary>Orders the items (the callers' name of Sort).</summary>
		public void u()
		{
			this.Sort();
		}

		/// <summary>Orders the items by the subclass's comparison.</summary>
		public void Sort()
		{
			this.izg.Sort(this.Compare);
			this.names = null;
		}

		/// <summary>Keeps only the items that the visibility rule of the kind accepts.</summary>
		public void Filter(int kind, string catalog, string schema)
		{
			this.izg.RemoveAll(item => !this.JJ(item, kind, catalog, schema));
			this.names = null;
		}

		/// <summary>Compares two names, case-insensitive, a null name first.</summary>
		protected internal int r(string left, string right)
		{
			if (left == null)
			{
				return right == null ? 0 : -1;
			}
			if (right == null)
			{
				return 1;
			}
			return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
		}
	}
}
