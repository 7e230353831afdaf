namespace DataAccess
{
	/// <summary>
	/// A map kept in the order of its keys by a comparer, held by no part: ValueSet (ValueSet.cs), the values of an IN or
	/// EXISTS sub-query, derives from it with its ValueComparer and calls it an IDictionary that cannot hold null values (hence
	/// its marker value); it asks ContainsKey and GetCount and stores with Put, and RowListSubQuery walks its Keys.
	/// </summary>
	internal class OrderedMap<K, V> : System.Collections.Generic.SortedDictionary<K, V>
	{
		public OrderedMap(System.Collections.Generic.IComparer<K> comparer) : base(comparer)
		{
		}

		public void Put(K key, V value) { this[key] = value; }

		public int GetCount() { return Count; }
	}
}
