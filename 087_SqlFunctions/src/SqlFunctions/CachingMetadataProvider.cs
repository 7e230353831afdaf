namespace SqlFunctions
{
    /// <summary>
    /// Adds a per-key column cache. This class never reads or writes it.
    /// </summary>
    internal sealed class CachingMetadataProvider : MetadataProvider
    {
        private readonly TypedHashtable<string, ColumnInfoCollection> cache;

        public CachingMetadataProvider(ProviderConnection2 connection) : base(connection)
        {
            this.cache = new TypedHashtable<string, ColumnInfoCollection>();
        }
    }
}
