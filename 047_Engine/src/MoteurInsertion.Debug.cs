internal sealed partial class DatabaseIterators
{
    private sealed partial class BulkCopyState
    {
        /// <summary>
        /// Holds the sp counter value read just before BulkCopyAsync starts; the context supplies
        /// the target table.
        /// </summary>
        public int ProcessedCount;
        public BulkCopyContext Context;
    }

    private sealed partial class InsertLogContext
    {
        public string TableName;
        public DatabaseIterators Owner;
    }
}
