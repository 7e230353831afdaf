// Runtime collections of the OData driver.
using System.Collections.Generic;

namespace ODataProvider {
    /// <summary>A map kept in key order by the comparer it is made with (function names, table names); a missing key reads as the default value.</summary>
    public partial class FunctionMap<K, V> : SortedDictionary<K, V> {
        public FunctionMap() { }

        public FunctionMap(IComparer<K> comparer) : base(comparer) { }

        public V Get(K key) {
            V value;
            return key != null && TryGetValue(key, out value) ? value : default(V);
        }

        /// <summary>Stores value under key and returns the value held before.</summary>
        public V Put(K key, V value) {
            V old = Get(key);
            this[key] = value;
            return old;
        }
    }
}
