namespace DataAccess
{
	// Collection operations under the names that the Google Analytics request code calls.
	public partial class ColumnIndex
	{
		/// <summary>Maps a JSON path to the column name it fills.</summary>
		public object AddMapping(object path, object name) { return Put(path, name); }
		public DictionaryEnumerator GetKeyEnumerator() { return GetCursor(); }
	}

	public partial class KeyValueMap<TKey, TValue>
	{
		public TValue GetEntry(TKey key) { return Get(key); }
	}

	internal partial class ItemList<T>
	{
		public void AddItem(T item) { Add(item); }
	}
}
