namespace DataAccess
{
	internal partial class ConnectionSettings
	{
		public string arv;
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
		public bool ModifiedColumn;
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
	}
}
