using System;

namespace OAuthClient
{
	/// <summary>
	/// A list of metadata items (columns, schemas, procedures, parameters) reachable by index or by name
	/// (the key of each item, case-insensitive), that can be sorted and filtered by catalog and schema.
	/// Subclasses give the order, the key and the named fields of their items, and the errors for a bad
	/// index or name.
	/// </summary>
	internal abstract class IndexedList<T>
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

		/// <summary>The item whose key is the name (case-insensitive); an unknown name raises the subclass's error.</summary>
		public T N(string name)
		{
			foreach (T item in this.izg)
			{
				if (string.Equals(this.GetKey(item), name, StringComparison.OrdinalIgnoreCase))
				{
					return item;
				}
			}
			this.ThrowInvalidName(name);
			return default(T);
		}

		/// <summary>Adds an item at the end.</summary>
		public void u(T item)
		{
			this.izg.Add(item);
		}

		/// <summary>Orders the items by the subclass's comparison.</summary>
		public void Sort()
		{
			this.izg.Sort(this.Compare);
		}

		/// <summary>Keeps only the items that the visibility rule of the kind accepts.</summary>
		public void Filter(int kind, string catalog, string schema)
		{
			this.izg.RemoveAll(item => !this.JJ(item, kind, catalog, schema));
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
