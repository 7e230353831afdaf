using System.Collections;

namespace DataAccess
{
	/// <summary>Table helpers of the MIME and mail code: Put/Get a value by key, NotifyAll wakes every thread waiting on a lock object.</summary>
	internal static class DictionaryHelper
	{
		public static void Put(IDictionary table, object key, object value) { DictionaryUtil.h(table, key, value); }

		public static object Get(IDictionary table, object key) { return DictionaryUtil.Y(table, key); }

		public static void NotifyAll(object syncRoot) { LockHelper.f(syncRoot); }
	}
}
