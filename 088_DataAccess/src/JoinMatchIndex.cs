namespace DataAccess
{
	using System.Collections.Generic;

	/// <summary>
	/// The rows of an ORDER BY kept by their order key until they are emitted (JoinCursorBase, SqlHelpers' join): a
	/// row stored under its key (Put, and XB, which JoinCursorBase calls at the same step), a row read back by its key, the
	/// keys and rows in key order, and cleared. Implemented by ComparableDictionary (and so ExpressionMap), whose keys
	/// are ordered by row comparison, through GroupedDictionary's map names below: a key stored again replaces its row.
	/// </summary>
	internal interface JoinMatchIndex<TKey, TValue>
	{
		void Clear();
		ICollection<TKey> GetKeys();
		ICollection<TValue> GetValues();
		void Put(TKey key, TValue value);
		TValue Get(TKey key);
		void XB(TKey key, TValue value);
	}

	/// <summary>
	/// The map of SortedTable under the names its callers use it by as a Java map: Put and XB store a value under its key
	/// (replacing one stored before, SortedTable.SetValue), Get and yj read it (SqlFunctionResolver's functions by name,
	/// SqlMetadataCache's columns by table, SelectBinder's groups, the ORDER BY rows of JoinCursorBase and SqlHelpers).
	/// ComparableDictionary and ExpressionMap inherit them, and so implement JoinMatchIndex.
	/// </summary>
	internal partial class GroupedDictionary<TKey, TValue>
	{
		public void Put(TKey key, TValue value) { SetValue(key, value); }

		public TValue Get(TKey key) { return GetValue(key); }

		public void XB(TKey key, TValue value) { Put(key, value); }

		public TValue yj(TKey key) { return Get(key); }
	}
}
