// The engine (EvdeFen.Sql, 087's collections) hands out its own lists and maps where 089's callers
// keep the driver's: an engine list read as an ItemList2 and an engine map read as a KeyValueMap are
// copies of their items (IQueryEvaluationResult's unsupported elements and execution tips, the
// connection property names), which the callers only read.
using System.Collections;

namespace ODataProvider {
    public partial class ItemList2<T> {
        public static implicit operator ItemList2<T>(SqlFunctions.ItemList<T> list) {
            return list == null ? null : new ItemList2<T>(list);
        }
    }

    public partial class KeyValueMap<K, V> {
        public static implicit operator KeyValueMap<K, V>(SqlFunctions.TypedHashtable<K, V> map) {
            if (map == null) return null;
            KeyValueMap<K, V> copy = new KeyValueMap<K, V>();
            foreach (DictionaryEntry entry in (Hashtable)map) copy[(K)entry.Key] = (V)entry.Value;
            return copy;
        }
    }
}
