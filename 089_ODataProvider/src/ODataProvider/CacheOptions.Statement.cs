// The options of a cache or replication statement (CacheStatementExecutor of QueryNormalization.cs,
// ReplicateStatementExecutor, the cache writers and result sets), whose callers
// set and read them under these short names; 087's ParseOptions, set at the same places of 087's
// CacheStatementExecutor, is their readable twin. What the statement is (a: 3 a query, 4 deleted rows,
// 1 schema only, 0 other), the schema changes allowed (n: 1 drop the table first, 2|8|16|32 alter it),
// the row handling (S: 1 truncate, 2 truncate long strings, 4 invalid dates as null, 8 truncate long
// binaries), the identifier case of the cache (k: 1 upper, 2 lower), strictness (m), the batch and
// transaction sizes (H, aqf), the command time-out (V), the running query's key (s), column names
// without vowels (v) and their longest length (Q), whether the statement runs outside a named
// transaction (u), whether a backup is kept (w), the long text and binary sizes (B, X), the bytes of
// a character (aqh), tracing (aqi), the temporary table's suffix (i), merging always (I), the culture
// (aql), the deletion behavior (O: SoftDelete, ...), the temporary table used (aqp), local date times
// (aqw) and their time zone (aqx), the collation (c), merging by the source key and creating without
// primary key (j, aqs: 0 unset, 1 yes, 2 no), the source's schema in a merge (aqn), an upper bound
// given (R), the key columns (aqt), the time column (W), the version value (aqu), the change-capture
// flags of the result (T, aqv, J, o, aqq, e) and the other flags the executors toggle (g, aqj).
namespace ODataProvider {
    internal partial class CacheOptions {
        public int a;
        public int n;
        public int S;
        public int k;
        public bool m;
        public int H;
        public int aqf;
        public int V;
        public string s;
        public bool v;
        public int Q;
        public bool u;
        public int w;
        public int B;
        public int X;
        public int aqh;
        public bool aqi;
        public string i;
        public bool I;
        public string aql;
        public string O;
        public bool aqp;
        public bool aqw;
        public string aqx;
        public string c;
        public int j;
        public int aqs;
        public bool aqn;
        public bool R;
        public string[] aqt;
        public string W;
        public string aqu;
        public bool T;
        public bool aqv;
        public bool J;
        public bool o;
        public bool aqq;
        public bool e;
        public int g;
        public int aqj;
    }
}

namespace ODataProvider {
    internal partial class CacheOptions {
        /// <summary>The change-capture operation column's name (Manager.cs's CdcTransfer finds it among the staging columns;
        /// SoftDeleteResultSet adds it to the captured rows).</summary>
        public string U;
    }
}
