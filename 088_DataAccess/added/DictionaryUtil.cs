using System;
using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// Table and array helpers: h puts a value under a key, Y reads it (null when absent),
	/// C copies an array range.
	/// </summary>
	internal static partial class DictionaryUtil
	{
		public static void h(IDictionary a, object key, object value) { a[key] = value; }
		/// <summary>The keys of a table, walked in the table's order (HeaderCollection writes each key's values so).</summary>
		public static IEnumerator h(IDictionary a) { return a.Keys.GetEnumerator(); }

		public static object Y(IDictionary a, object key) { return a[key]; }
		/// <summary>Wakes the threads waiting on the lock object.</summary>
		public static void Y(object syncRoot) { LockHelper.f(syncRoot); }
		public static object Get(IDictionary a, object key) { return a[key]; }
		public static void Set(IDictionary a, object key, object value) { a[key] = value; }
		/// <summary>The number of entries.</summary>
		public static int k(ICollection a) { return a.Count; }

		public static void C(Array a, int b, Array c, int d, int e) { Array.Copy(a, b, c, d, e); }
	}
}
