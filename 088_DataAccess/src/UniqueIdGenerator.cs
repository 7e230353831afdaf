namespace DataAccess {
    /// <summary>
    /// Utility functions.
    /// </summary>
    class UniqueIdGenerator {

        /// <summary>
        /// Return a short hexadecimal identifier.
        /// </summary>
        public static string NewId() {
            // Only the 32-bit hash of a new GUID is used, so ids can repeat. The output has at
            // most 8 hex digits, with no zero padding.
            return System.Guid.NewGuid().GetHashCode().ToString("x");
        }
    }
}
