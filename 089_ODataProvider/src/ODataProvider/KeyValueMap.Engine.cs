// The way back of Collections.Engine.cs's copy: a driver's map handed to the engine where it keeps its own
// (ProcedureStatement gives its statement's query a settings map, its own or a new one) is a copy of its entries; and
// the engine's lists by rank (IQueryEvaluationResult.GetUnsupportedOperations), which PushdownAnalyzer keeps as the
// driver's map of the driver's lists, a copy with each list read as an ItemList2 (the map's values are those lists).
using System.Collections;
using System.Collections.Generic;

namespace ODataProvider {
    public partial class KeyValueMap<K, V> {
        public static implicit operator SqlFunctions.TypedHashtable<K, V>(KeyValueMap<K, V> map) {
            if (map == null) return null;
            SqlFunctions.TypedHashtable<K, V> copy = new SqlFunctions.TypedHashtable<K, V>();
            foreach (KeyValuePair<K, V> entry in map) copy[entry.Key] = entry.Value;
            return copy;
        }

        public static implicit operator KeyValueMap<K, V>(SqlFunctions.TypedHashtable<K, SqlFunctions.ItemList<object>> map) {
            if (map == null) return null;
            KeyValueMap<K, V> copy = new KeyValueMap<K, V>();
            foreach (DictionaryEntry entry in (Hashtable)map) copy[(K)entry.Key] = (V)(object)(ItemList2<object>)(SqlFunctions.ItemList<object>)entry.Value;
            return copy;
        }
    }
}
