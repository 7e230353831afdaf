namespace ODataProvider
{
    /// <summary>
    /// Provides a factory for default <see cref="DataRow2"/> instances.
    /// </summary>
    internal class DefaultSourceFactory
    {
        /// <summary>
        /// Creates a new <see cref="DataRow2"/> backed by an empty entry document.
        /// </summary>
        /// <returns>The newly created instance.</returns>
        public static DataRow2 CreateDefaultSource()
        {
            // The reader wraps an empty entry document, so the returned row starts with no fields.
            ODataEntryReader result = new ODataEntryReader(new ODataEntryDocument());
            result.OUz(true);
            return result;
        }
    }
}
