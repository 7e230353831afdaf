namespace DataAccess {
    using EvdeFen.Sql;
    
    /// <summary>
    /// Key resolver that resolves no keys.
    /// </summary>
    internal class EmptyValueProvider : IKeyResolver {

        /// <summary>
        /// Returns an empty key list.
        /// </summary>
        public string[] ResolveKeys(string catalog, string schema, string tableName) {
            // A new empty array is returned on every call.
            return new string[0];
        }
    }
}
