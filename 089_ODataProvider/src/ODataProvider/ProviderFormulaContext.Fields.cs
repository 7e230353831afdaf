namespace ODataProvider
{
    // The two fields that ProviderFormulaContext.cs reads and the first commit does not declare.
    partial class ProviderFormulaContext
    {
        private bool _acceptSourceDateTimeString;
        private SqlFunctions.TypedHashtable<string, object> _preEvaluateValues;
    }

    internal static class TypedHashtableNoms
    {
        /// <summary>N, the driver's short name of a map's Put (as KeyValueMap.N).</summary>
        public static V N<K, V>(this SqlFunctions.TypedHashtable<K, V> map, K key, V value) { return map.Put(key, value); }

        /// <summary>N with the key alone, the map's get (as KeyValueMap.N): the value, or the default when none.</summary>
        public static V N<K, V>(this SqlFunctions.TypedHashtable<K, V> map, K key) {
            object value = ((System.Collections.Hashtable)map)[key];
            return value == null ? default(V) : (V)value;
        }
    }
}
