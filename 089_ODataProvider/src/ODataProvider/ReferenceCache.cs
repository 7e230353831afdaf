/*
 * Keeps one reference-counted SyncTokenHolder per key. The entry is created on the first Acquire,
 * retained on every Acquire, and removed when Release brings its count to zero. Every access locks
 * the map itself.
 */
using EvdeFen.Sql;
namespace ODataProvider
{
	internal sealed class ReferenceCache
	{
		public RefCountedLock Acquire(string key)
		{
			lock(locks)
			{
				if(!locks.ContainsKey(key))
				{
					locks.N(key, new SyncTokenHolder());
				}

				RefCountedLock entry = locks.N(key);
				entry.Retain();
				return entry;
			}
		}

		public void Release(string key)
		{
			lock(locks)
			{
				RefCountedLock entry = locks.N(key);
				if(entry != null && entry.Release() == 0)
				{
					locks.C(key);
				}
			}
		}

		private KeyValueMap<string, RefCountedLock> locks = new KeyValueMap<string, RefCountedLock>();
	}
}
