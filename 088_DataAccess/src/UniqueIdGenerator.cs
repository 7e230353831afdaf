namespace DataAccess {
    /// <summary>
    /// Utility functions.
    /// </summary>
    class UniqueIdGenerator {

        /// <summary>
        /// Return a hexadecimal identifier.
        /// </summary>
        public static string NewId() {
            // The id is the full GUID in hex without separators, so it is 32 characters and
            // unique in practice.
            return System.Guid.NewGuid().ToString("N");
        }
    }
}
