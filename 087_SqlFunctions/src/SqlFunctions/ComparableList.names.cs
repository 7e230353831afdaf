namespace SqlFunctions
{
	/// <summary>The names that callers of the metadata lists (columns, tables, schemas, catalogs, procedures and their
	/// parameters) use for ComparableList's members, one line each.</summary>
	internal abstract partial class ComparableList<T>
	{
		public void Q(T item) { this.AddItem(item); }

		public void Add(T item) { this.AddItem(item); }

		public void P(T[] newItems) { this.AddRange(newItems); }

		public int a() { return this.GetCount(); }

		public T Y(int index) { return this.GetItem(index); }

		public void n(int index, T item) { this.SetItem(index, item); }

		public bool m(string name) { return this.ContainsName(name); }

		public T X(string name) { return this.GetItemByName(name); }

		public int w(T item) { return this.IndexOfItem(item); }

		public void d(T item) { this.RemoveItem(item); }

		public void k(ItemList<LikePattern> patterns) { this.FilterBy(patterns); }

		public ItemList<T> GetList() { return this.GetItemList(); }

		/// <summary>The items sorted by the list's comparison (Sort), as the metadata lists and the hashtable comparer ask.</summary>
		public void i() { this.Sort(); }

		/// <summary>The items of another list added (AddCollection), as the table list takes the configured tables.</summary>
		public void b(ComparableList<T> other) { this.AddCollection(other); }

		/// <summary>The list's items, under the name its subclasses (the foreign-key and hashtable comparers) read them by.</summary>
		protected internal ItemList<T> doy { get { return this.items; } }

		public ItemList<T> GetItems() { return this.GetItemList(); }

		public bool ContainsColumn(string name) { return this.ContainsName(name); }

		protected internal int CompareStrings(string first, string second) { return this.CompareNames(first, second); }

		public T GetColumnInfoAt(int index) { return this.GetItem(index); }
	}
}

namespace SqlFunctions
{
	internal partial class TableInfoCollection
	{
		public EvdeFen.Sql.TableInfo GetTableAt(int index) { return this.GetAt(index); }
	}
}
