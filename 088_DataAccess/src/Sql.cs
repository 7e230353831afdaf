namespace DataAccess
{
	/// <summary>
	/// The driver's engine connection as the ADO.NET connection makes it (new Sql(ProviderSettings.EditionName),
	/// GoogleAnalyticsConnection.Initialize) and as ConnectionPool hands it out, marks it and takes it back; 087's twin
	/// DefaultConnectionHolder (a ProviderConnection2 with its pool state, expiry and pool).
	/// </summary>
	internal partial class Sql : ProviderConnection
	{
		// The pool states ConnectionPool sets and tests (087's DefaultConnectionHolder: idle, in use, stale, broken).
		public static int StateIdle = 0;
		public static int StateActive = 1;
		public static int StateStale = 2;
		public static int StateBroken = 3;

		private int state = StateIdle;

		private long expiryTime;

		private long lastUsedTime = Clock.GetTime();

		private ConnectionPool pool;

		// Made by GoogleAnalyticsConnection.Initialize, GoogleAnalyticsCommand's default connection and ConnectionPool with an edition name.
		public Sql(string name) : base(name)
		{
		}

		// ConnectionPool tests the state of a connection it takes or gets back (stale: replaced, broken: destroyed).
		public int GetState()
		{
			return this.state;
		}

		// ConnectionPool sets the state at each hand-out and return; IsExpired counts the idle timeout from the last of them.
		public void SetState(int state)
		{
			this.state = state;
			this.lastUsedTime = Clock.GetTime();
		}

		// ConnectionPool.PruneIdleConnections drops an idle connection past its expiry (Clock milliseconds).
		public long GetExpiryTime()
		{
			return this.expiryTime;
		}

		// ConnectionPool sets the expiry at each hand-out and return (lifetime + now).
		public void SetExpiryTime(long expiryTime)
		{
			this.expiryTime = expiryTime;
		}

		// ConnectionPool.IsExpired: the time the connection was last handed out or given back.
		public long GetLastUsedTime()
		{
			return this.lastUsedTime;
		}

		// The pool that made the connection (ConnectionPool.CreateConnection), to which ConnectionPoolManager.Release gives it back.
		public ConnectionPool GetPool()
		{
			return this.pool;
		}

		// ConnectionPool.CreateConnection marks the connection as its own.
		public void SetPool(ConnectionPool pool)
		{
			this.pool = pool;
		}

		// ConnectionPool: the first connection's properties become the pool's shared copy, which the later ones take (087's
		// DefaultConnectionHolder.GetProperties/SetProperties at the same places).
		public ColumnIndex GetSettings()
		{
			ColumnIndex result = new ColumnIndex();
			foreach (string name in this.ListConnectionPropertyNames())
			{
				result.Put(name, this.GetRawProperty(name));
			}
			return result;
		}

		// ConnectionPool gives the later connections the shared copy.
		public void SetSettings(ColumnIndex settings)
		{
			this.Configure(settings);
		}

		// GoogleAnalyticsConnection.Initialize hands it the connection's properties, as ConnectionPool.ApplySettings does, one by one.
		public void Configure(ColumnIndex properties)
		{
			DictionaryEnumerator keys = properties.GetKeyEnumerator();
			while (keys.MoveNext())
			{
				string name = (string)keys.GetCurrent();
				this.SetConnectionPropertyValue(name, properties.Get(name));
			}
		}
	}
}
