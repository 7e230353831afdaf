using System;

namespace OAuthClient
{
	/// <summary>
	/// A simple LRU Cache Class.
	/// </summary>
	/// <remarks>Default size is 20 if not specified.</remarks>
	internal class LruCache<TKey, TValue>
	{
		/// <summary>
		/// keys and values are parallel queues: index 0 is the most recently used entry, and the
		/// last index is the next to be evicted.
		/// </summary>
		private int capacity;
		private ItemQueue<TKey> keys;
		private ItemQueue<TValue> values;

		//init
		public LruCache() : this(20) { }

		public LruCache(int size)
		{
			capacity = size;
			keys = new ItemQueue<TKey>(size);
			values = new ItemQueue<TValue>(size);
		}

		/// <summary>
		/// Check if key is already in cache.
		/// </summary>
		/// <param name="key"></param>
		public bool ContainsKey(TKey key)
		{
			// Every method locks on the keys queue, which guards both queues.
			lock (keys)
			{
				return keys.Contains((object)key);
			}
		}

		/// <summary>
		/// Get value from cache.
		/// </summary>
		/// <param name="key"></param>
		public TValue Get(TKey key)
		{
			lock (keys)
			{
				int i = keys.IndexOf((object)key);
				if (i < 0)
					throw new MelmeTro.MIRORELException("LRUCache", "Invalid key.");

				// The value is read before the entries are removed, because removing shifts the
				// indexes.
				TValue found = values.P(i);

				//manage using a LRU algo
				keys.B(i);
				// The pair is moved to the front, making it the most recently used.
				values.B(i);

				keys.r(key, 0);
				values.r(found, 0);

				return found;
			}
		}

		/// <summary>
		/// Put in cache.  Updates LRU list.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void Put(TKey key, TValue value)
		{
			lock (keys)
			{
				int i = keys.IndexOf((object)key);
				// An existing key is removed first, so a key never appears twice.
				if (i >= 0)
				{
					keys.B(i);
					values.B(i);
				}
				else if (keys.H() == capacity)
				{
					keys.B(keys.H() - 1);
					values.B(values.H() - 1);
				}

				//blindly overwrite/put the entry as LRU first.
				keys.r(key, 0);
				values.r(value, 0);
			}
		}

		/// <summary>
		/// Force get a value, but doesn't throw exceptions.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="returnValue"></param>
		public bool TryGet(TKey key, TValue[] returnValue)
		{
			// returnValue works as an out slot: element 0 receives the value.
			if (returnValue == null || returnValue.Length < 1)
				throw new MelmeTro.MIRORELException("LRUCache", "No space to return value.");

			//check if the item is in the cache.
			if (!ContainsKey(key))
				return false;

			lock (keys)
			{
				// The check runs again under the lock because another thread could have evicted
				// the key after the first check. Nested locks are allowed because lock is
				// re-entrant.
				if (!ContainsKey(key))
					return false;
				returnValue[0] = Get(key);
			}
			return true;
		}
	}
}
