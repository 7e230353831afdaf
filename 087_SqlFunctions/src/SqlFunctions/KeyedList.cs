using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// Collection of objects that have unique names.
    /// </summary>
    internal class KeyedList<T>
    {
        /// <summary>
        /// Adds the item unless an item with the same key was added before.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="t"></param>
        public void AddIfAbsent(string key, T t)
        {
            if (!features.ContainsKey(key))
            {
                // Only the key matters; the shared placeholder value is never read.
                features.Add(key, lock_t);
                ordered.Add(t);
            }
        }

        public ItemList<T> GetItems()
        {
            return ordered;
        }

        // dictionary indexed by strings.
        private Dictionary<string, object> features = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // list, used so that the order that they are added is preserved.
        private ItemList<T> ordered = new ItemList<T>();

        /// <summary>
        /// lock_t: used to put as the value in the features map.
        /// </summary>
        private static readonly object lock_t = new object();
    }
}
