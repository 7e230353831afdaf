namespace DataAccess
{
	using System.Collections.Generic;

	/// <summary>
	/// The rows of an ORDER BY kept by their order key until they are emitted (JoinCursorBase, SqlHelpers' join): a
	/// row stored under its key (Put, and XB, which JoinCursorBase calls at the same step), a row read back by its key, the
	/// keys and rows in key order, and cleared. Implemented by ComparableDictionary (and so ExpressionMap), whose keys
	/// are ordered by row comparison: a key stored again replaces its row (SortedTable.SetValue).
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

	internal partial class ComparableDictionary<TKey, TValue>
	{
		public void Put(TKey key, TValue value) { SetValue(key, value); }

		public TValue Get(TKey key) { return GetValue(key); }

		public void XB(TKey key, TValue value) { Put(key, value); }
	}
}
