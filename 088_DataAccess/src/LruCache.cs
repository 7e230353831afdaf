/*
 * Maps keys to values through two parallel ItemList instances. Each change applies the same call
 * at the same index to both, so key i always pairs with value i. All access locks on the key list;
 * the lock is reentrant, so TryGetValue can call ContainsKey and Get while already holding it.
 * Capacity defaults to 20.
 */
using System;

namespace DataAccess
{

internal class LruCache <TKey, TValue>
{
    private int capacity;

    private ItemList<TKey> keys;
    private ItemList<TValue> values;

    public LruCache() : this(20)
    {
    }

    public LruCache(int size)
    {
        this.capacity = size;
        this.keys = new ItemList<TKey>(size);
        this.values = new ItemList<TValue>(size);
    }

    public bool ContainsKey(TKey key)
    {
        lock (this.keys)
        {
            return this.keys.Contains(key);
        }
    }

    public TValue Get(TKey key)
    {
        lock (this.keys)
        {

            int index = this.keys.IndexOf(key);

            if (index < 0) {
                // A missing key throws rather than returning a default; TryGetValue is the path
                // that does not throw.
                throw new ProviderException("LRUCache", "Invalid key.");
            }

            TValue value = this.values.S(index);
            this.keys.a(index);
            this.values.a(index);
            this.keys.a(key, 0);
            this.values.a(value, 0);

            return value;
        }
    }

    public void Put(TKey key, TValue value)
    {
        lock (this.keys)
        {
            int index = this.keys.IndexOf(key);
            if (index >= 0) {
                this.keys.a(index);
                this.values.a(index);
            }else if (this.keys.Y() == this.capacity) {
                this.keys.a(this.keys.Y() - 1);
                this.values.a(this.values.Y() - 1);
            }

            this.keys.a(key, 0);
            this.values.a(value, 0);
        }
    }

    public bool TryGetValue(TKey key, TValue[] result)
    {
        // The value comes back through the first slot of the caller's array, which must have at
        // least one element.
        if (result == null || result.Length < 1) {
            throw new ProviderException("LRUCache", "No space to return value.");
        }
        if (!this.ContainsKey(key)) {
            return false;
        }
        lock (this.keys)
        {
            if (!this.ContainsKey(key)) {
                return false;
            }
            result[0] = this.Get(key);
        }
        return true;
    }
}

}
