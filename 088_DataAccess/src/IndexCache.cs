namespace DataAccess
{
    /// <summary>
    /// Container for a table of all possible column names with their potential column indexes.
    /// </summary>
    internal class IndexCache
    {
        /// <summary>
        /// Column names map to positions in entries, so the empty-string key added by the
        /// constructor points at slot zero.
        /// </summary>
        private KeyValueMap<string, int> columnIndexes = new KeyValueMap<string, int>();
        private ItemList<IndexEntry> entries = new ItemList<IndexEntry>();

        /// <summary>
        /// Creates an IndexCache instance.  Add the empty string as a column. It's the default return for indexOf.
        /// </summary>
        public IndexCache()
        {
            // Registered before the Add below, so the key takes the index of the entry about to be
            // stored.
            columnIndexes.x("", this.entries.Y());
            this.entries.Add(new IndexEntry(null));
        }
    }
}
