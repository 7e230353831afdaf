namespace SqlFunctions
{
	// Small members that the knot's callers name and the classes hold under another name or through their base.
	internal abstract partial class ComparableList<T>
	{
		/// <summary>The items as an array (the metadata providers hand a list over as TableInfo[]).</summary>
		public T[] ToArray() { return this.items.ToArray(); }

		/// <summary>The names' order that the subclasses' CompareItems sort by (CompareNames).</summary>
		protected internal int r(string first, string second) { return this.CompareNames(first, second); }

		/// <summary>Whether the list is empty (a statement builds its select list only from a list that is not).</summary>
		public bool r() { return this.GetCount() == 0; }
	}

	internal partial class ComparerBackedMap<TKey, TValue>
	{
		/// <summary>The value of a key (the map's own get, which NullKeyMap's GetValue hides).</summary>
		protected TValue Lookup(TKey key) { return base.GetValue(key); }
	}
}
