namespace DataAccess {
    /// <summary>
    /// Has no members beyond a default constructor.
    /// </summary>
    internal class ProviderDefaults {
        /// <summary>Initializes a new instance of the class.</summary>
        public ProviderDefaults() {
        }
    }
}
