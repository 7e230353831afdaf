/*
 * Wraps an OrderedDictionary, which keeps entries in insertion order, and locks that dictionary
 * around each single operation. GetEnumerator returns the dictionary's enumerator without taking a
 * lock. Clone copies the entries under the lock into a new store, so a caller can build a changed
 * copy and swap it in.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace DataAccess
{
	internal sealed class OrderedStore
	{
		private OrderedDictionary entries;

		public OrderedStore()
		{
			entries = new OrderedDictionary();
		}

        public OrderedStore(OrderedDictionary dictionary)
        {
            entries = dictionary;
        }

        public bool Contains(object key)
        {
            lock (entries)
            {
                return entries.Contains(key);
            }
        }

        public object Get(string key)
        {
            lock (entries)
            {
                // The indexer yields null for a missing key, so callers check Contains first.
                return entries[key];
            }
        }

        public void Add(object key, object value)
        {
            lock (entries)
            {
                // OrderedDictionary.Add throws on a duplicate key, so callers Remove first, which
                // also moves the replaced entry to the end of the order.
                entries.Add(key, value);
            }
        }

        public void Remove(object key)
        {
            lock (entries)
            {
                entries.Remove(key);
            }
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        public OrderedStore Clone()
        {
            lock (entries)
            {
                // The copy is shallow: keys and values are the same objects as in the original.
                OrderedDictionary orderedDictionary = new OrderedDictionary(entries.Count);
                IDictionaryEnumerator dictionaryEnumerator = entries.GetEnumerator();
                while (dictionaryEnumerator.MoveNext())
                {
                    orderedDictionary.Add(dictionaryEnumerator.Key, dictionaryEnumerator.Value);
                }
                return new OrderedStore(orderedDictionary);
            }
        }
	}
}
