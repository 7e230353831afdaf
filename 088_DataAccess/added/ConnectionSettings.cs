namespace DataAccess
{
	/// <summary>
	/// The options of a cache or replication run (CacheOptions of the statement executors, the settings that
	/// CacheReplicator and CacheTableSynchronizer read), under the field names that the replication code uses; Y()
	/// (Copy, Clone) is a copy whose fields can be changed on their own. Other files name the same options otherwise
	/// (DataFlags, TempTableName, Mode, BatchSize, ...) and test flags through a/b/C/D and HasFlag/HasMode: which field
	/// each of those is is not shown, so they are not declared yet.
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

		public ConnectionSettings Y() { return (ConnectionSettings) MemberwiseClone(); }
		public ConnectionSettings Copy() { return Y(); }
		public ConnectionSettings Clone() { return Y(); }
	}
}
