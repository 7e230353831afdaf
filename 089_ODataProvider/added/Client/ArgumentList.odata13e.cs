namespace ODataProvider {
    internal static class ArgumentListKeys {
        // Contains(key): a key held, as Hashtable.Contains (RecordReader puts each parent path as a key with "" and asks it).
        public static bool Contains(this ArgumentList map, object key) { return map.ContainsKey(key); }
    }
}
