namespace SqlFunctions
{
    using System.Collections;
    using System.Collections.Specialized;

    /// <summary>
    /// Wraps an OrderedDictionary so single lookups, adds and removes each run under a lock on the
    /// inner dictionary; keys keep insertion order.
    /// </summary>
    sealed class SafeOrderedMap
    {
        private OrderedDictionary dictionary;

        public SafeOrderedMap()
        {
            this.dictionary = new OrderedDictionary();
        }

        public SafeOrderedMap(OrderedDictionary items)
        {
            this.dictionary = items;
        }

        public bool ContainsKey(object key)
        {
            lock (this.dictionary)
            {
                return this.dictionary.Contains(key);
            }
        }

        public object GetValue(string key)
        {
            lock (this.dictionary)
            {
                return this.dictionary[key];
            }
        }

        public void AddItem(object key, object value)
        {
            lock (this.dictionary)
            {
                this.dictionary.Add(key, value);
            }
        }

        public void RemoveItem(object key)
        {
            lock (this.dictionary)
            {
                this.dictionary.Remove(key);
            }
        }

        /// <summary>
        /// Enumerates a copy of the entries taken under the lock on the inner dictionary, so
        /// callers that lock the map itself, as CatalogNode.GetSchemas does, still see a consistent
        /// set.
        /// </summary>
        public IDictionaryEnumerator GetEnumerator()
        {
            return this.Clone().dictionary.GetEnumerator();
        }

        /// <summary>
        /// Copies entries in order under the lock, so invalidation can drop a key from the copy
        /// and swap it in while readers keep the old map.
        /// </summary>
        public SafeOrderedMap Clone()
        {
            lock (this.dictionary)
            {
                OrderedDictionary copy = new OrderedDictionary(this.dictionary.Count);
                IDictionaryEnumerator enumerator = this.dictionary.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    copy.Add(enumerator.Key, enumerator.Value);
                }
                return new SafeOrderedMap(copy);
            }
        }
    }
}
