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
	internal partial class ConnectionSettings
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
		public bool asa;

		public ConnectionSettings Y() { return (ConnectionSettings) MemberwiseClone(); }
		public ConnectionSettings Copy() { return Y(); }
		public ConnectionSettings Clone() { return Y(); }
	}
}
