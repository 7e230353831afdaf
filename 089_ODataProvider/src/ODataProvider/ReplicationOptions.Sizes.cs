// The two sizes of a replication's options that the cache and replicate executors copy into their CacheOptions
// (QueryNormalization, ReplicateStatementExecutor: B and X, the long text and binary sizes of a cache table, as
// 087's ParseOptions is set at the same places): jkc is LongTextSize and jkd LongBinarySize.
namespace ODataProvider {
    partial class ReplicationOptions {
        public int jkc { get { return LongTextSize; } }

        public int jkd { get { return LongBinarySize; } }
    }
}
