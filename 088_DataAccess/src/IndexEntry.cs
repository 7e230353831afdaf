namespace DataAccess
{
    /// <summary>
    /// Container for all possible indexes of a given field.
    /// </summary>
    internal sealed class IndexEntry
    {
        /// <summary>
        /// Stays null for the placeholder entry the cache stores under the empty name.
        /// </summary>
        private string name;
        /// <summary>
        /// Kept in step with items, so each name in indexMap gives a position in items.
        /// </summary>
        private KeyValueMap<string, int> indexMap = new KeyValueMap<string, int>();
        private ItemList<IndexItem> items = new ItemList<IndexItem>();

        /// <summary>
        /// Creates an IndexEntry instance.
        /// </summary>
        /// <param name="n">name of column</param>
        public IndexEntry(string n)
        {
            name = n;
        }
    }
}
