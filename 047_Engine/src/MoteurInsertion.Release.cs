internal sealed partial class DatabaseIterators
{
    private sealed class InsertContext
    {
        public DatabaseIterators Owner;
        public ProgressionState State;
    }

    private sealed partial class BulkCopyContext
    {
        /// <summary>
        /// Table written in logs, given to BulkCopyAsync and used for each single-row insert.
        /// </summary>
        public string TargetTable;
        public DatabaseIterators Parent;
    }
}
