// The way back of Collections.Engine.cs's copy (odata8): a driver's map handed to the engine where it keeps its own
// (ProcedureStatement gives its statement's query a settings map, its own or a new one) is a copy of its entries.
using System.Collections.Generic;

namespace ODataProvider {
    public partial class KeyValueMap<K, V> {
        public static implicit operator SqlFunctions.TypedHashtable<K, V>(KeyValueMap<K, V> map) {
            if (map == null) return null;
            SqlFunctions.TypedHashtable<K, V> copy = new SqlFunctions.TypedHashtable<K, V>();
            foreach (KeyValuePair<K, V> entry in map) copy[entry.Key] = entry.Value;
            return copy;
        }
    }
}
