// CacheOptions under the names the cache data accesses call (CDataODataAccess, Databricks, Oracle, Redshift), each at a place
// where 087's twins (ReplicationDataAccess, DatabricksDataAccess, OracleConnector, SynapseProvider over ParseOptions) read the
// field or test that this class holds under its short name (CacheOptions.Statement.cs: a is 087's parseFlags, n its
// validationFlags, S its resolveFlags, w retries, aqf timeout, m isStrict, W suffix, aqt the key columns, j offset, e compact,
// o quoted): N/HasOption a parse flag (Mode the flags), C/HasFlag/IsEnabled a validation flag (Flags the flags: Databricks
// clears HasFlag(32) from Flags as 087 clears validation flag 32; OracleDatabaseMetadata's three HasFlag(4) stand where 087's
// OracleConnector tests parse flag 4: the two files disagree, the reading of the field it clears is kept), d/IsRequested a resolve flag, f an extra flag (aqj, 087's extraFlags: Manager's
// bulk writer tests d(2), d(4) and f(1) where 087's BulkTransferBase tests HasResolveFlag(2), (4) and HasExtraFlag(1)), BackupManager, TransactionMode, IgnoreCase,
// ExcludedColumn, Keys/KeyColumns, ClassifyMode (087's SynapseProvider sets offset from 0 to 1 for a keyed result as
// Databricks sets it), ReplicateDeleted/TrackHistory and HasOperationFields/KeepLatest (087's compact and quoted, tested
// together at the same places); N()/Copy/Clone a shallow copy, arrays shared, as 087's Clone.
namespace ODataProvider {
    internal partial class CacheOptions {
        public CacheOptions N() { return (CacheOptions)MemberwiseClone(); }
        public CacheOptions Copy() { return N(); }
        public CacheOptions Clone() { return N(); }

        public bool N(int flag) { return (a & flag) > 0; }
        public bool HasOption(int flag) { return N(flag); }
        public int Mode { get { return a; } set { a = value; } }

        public bool C(int flag) { return (n & flag) > 0; }
        public bool HasFlag(int flag) { return C(flag); }
        public bool IsEnabled(int flag) { return C(flag); }
        public int Flags { get { return n; } set { n = value; } }

        public bool d(int flag) { return (S & flag) > 0; }
        public bool IsRequested(int flag) { return d(flag); }

        public bool f(int flag) { return (aqj & flag) > 0; }

        public int BackupManager { get { return w; } set { w = value; } }
        public int TransactionMode { get { return aqf; } set { aqf = value; } }
        public bool IgnoreCase { get { return m; } set { m = value; } }
        public string ExcludedColumn { get { return W; } set { W = value; } }
        public string[] Keys { get { return aqt; } set { aqt = value; } }
        public string[] KeyColumns { get { return aqt; } set { aqt = value; } }
        public int ClassifyMode { get { return j; } set { j = value; } }
        public bool ReplicateDeleted { get { return e; } set { e = value; } }
        public bool TrackHistory { get { return e; } set { e = value; } }
        public bool HasOperationFields { get { return o; } set { o = value; } }
        public bool KeepLatest { get { return o; } set { o = value; } }
    }
}
