namespace DataAccess
{
	/// <summary>
	/// The options of a cache or replication run (CacheOptions of the statement executors, the settings that
	/// CacheReplicator and CacheTableSynchronizer read), under the field names that the replication code uses; Y()
	/// (Copy, Clone) is a copy whose fields can be changed on their own. They are the fields of 087's readable twin
	/// ParseOptions, in its order: the replicator's ApplyOptions fills the short names where 087's ReplicateCommand
	/// fills ParseOptions, and StatementFactory the long names where 087's CacheStatementExecutor fills the same
	/// fields, so each long name reads and writes the short field in its place (the types agree field by field).
	/// The flag tests are ParseOptions' four: b/HasMode/IsEnabled/ReadOnlyColumnFlags the statement kind O
	/// (1 schema, 2 data, 4 deleted rows; Mode), C/HasFlag/HasOption the schema changes N (1 drop, 2 add columns,
	/// 4 drop columns, 8 rename, 16 size, 32 type; SchemaFlags, Flags, readonlyColumnFlags: the back-ends' MapRow
	/// overrides clear them under either name), a the data handling X (DataFlags: 1 truncate, 2 strings, 4 dates,
	/// 8 binary), D the warnings treated as errors e (1 data truncation).
	/// </summary>
	internal class ConnectionSettings
	{
		public int B;
		public int H;
		public string I;
		public int K;
		public bool L;
		public bool M;
		public int N;
		public int O;
		public bool R;
		public string T;
		public bool V;
		public int W;
		public int X;
		public bool arw;
		public bool arx;
		public string ary;
		public string arz;
		public string asb;
		public bool asc;
		public int asd;
		public bool ase;
		public bool asf;
		public string asg;
		public int ash;
		public bool ask;
		public int c;
		public int e;
		public bool i;
		public bool j;
		public bool o;
		public bool q;
		public int r;
		public int t;
		public bool u;
		public int v;
		public bool x;
		public int y;

		public string arv;
		public bool asa;
		public string[] asi;
		public int Q;
		public string[] ColumnNames;
		public bool Replicate;
		public bool GenerateKey;
		public bool MissingKey;
		public string KeyColumnName;
		public bool SyncColumns;
		public bool IncrementalCheck;
		public bool ContinueOnError;
		public int KeepNullsMode;
		public int UpdateExistingMode;
		public string ModifiedColumn;
		public string DeletedColumn;
		public bool IgnoreCase;
		public string VersionValue;
		public string[] KeyColumns;
		public string[] MergeKeyColumns;
		public int MergeKeyMode;
		public bool UseGlobalTempTable;
		public int waitingTimeMinutes;
		public bool useBatchImportingUnexactDMLParameter;

		public bool b(int flag) { return (O & flag) > 0; }
		public bool C(int flag) { return (N & flag) > 0; }
		public bool a(int flag) { return (X & flag) > 0; }
		public bool D(int flag) { return (e & flag) > 0; }
		public bool HasMode(int flag) { return b(flag); }
		public bool IsEnabled(int flag) { return b(flag); }
		public bool ReadOnlyColumnFlags(int flag) { return b(flag); }
		public bool HasFlag(int flag) { return C(flag); }
		public bool HasOption(int flag) { return C(flag); }

		public int Mode { get { return O; } set { O = value; } }
		public int SchemaFlags { get { return N; } set { N = value; } }
		public int Flags { get { return N; } set { N = value; } }
		public int readonlyColumnFlags { get { return N; } set { N = value; } }
		public int DataFlags { get { return X; } set { X = value; } }
		public int MergeMode { get { return y; } set { y = value; } }
		public bool SyncAll { get { return x; } set { x = value; } }
		public int BatchSize { get { return t; } set { t = value; } }
		public int TransactionSize { get { return B; } set { B = value; } }
		public int Timeout { get { return K; } set { K = value; } }
		public int CommandTimeout { get { return K; } set { K = value; } }
		public string TempTableName { get { return arv; } set { arv = value; } }
		public bool TruncateNames { get { return u; } set { u = value; } }
		public int MaxNameLength { get { return Q; } set { Q = value; } }
		public bool OwnTransaction { get { return q; } set { q = value; } }
		public int StopOnError { get { return H; } set { H = value; } }
		public int DefaultLength { get { return r; } set { r = value; } }
		public int DefaultScale { get { return c; } set { c = value; } }
		public int UseBulkCopy { get { return v; } set { v = value; } }
		public bool IsCache { get { return arx; } set { arx = value; } }
		public string TempTablePrefix { get { return ary; } set { ary = value; } }
		public bool AddColumns { get { return o; } set { o = value; } }
		public string UseIndexes { get { return arz; } set { arz = value; } }
		public string AutoCreate { get { return T; } set { T = value; } }
		public bool LowerCaseNames { get { return asa; } set { asa = value; } }
		public string ReplicateOption { get { return asb; } set { asb = value; } }
		public string[] primaryKeys { get { return asi; } set { asi = value; } }
		// The merge writers' names of the replicated (history) and generated-key switches (087's twins read
		// compact and quoted there).
		public bool IsHistory { get { return Replicate; } }
		public bool TrackHistory { get { return Replicate; } }
		public bool ListColumns { get { return GenerateKey; } }
		public bool UseColumnList { get { return GenerateKey; } }

		public ConnectionSettings Y() { return (ConnectionSettings) MemberwiseClone(); }
		public ConnectionSettings Copy() { return Y(); }
		public ConnectionSettings Clone() { return Y(); }
	}
}
