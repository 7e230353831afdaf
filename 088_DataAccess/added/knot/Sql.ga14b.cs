namespace DataAccess
{
	/// <summary>
	/// The engine connection that the ADO.NET connection holds (GoogleAnalyticsConnection's econ) and that ConnectionPool
	/// makes, hands out and takes back (ga14b): a ProviderConnection (the pool validates it as one) that the pool marks idle,
	/// in use, stale or broken, with the time its lifetime ends, the time it was made, the pool it came from and the pool's
	/// shared copy of its settings. Written after 087's twin DefaultConnectionHolder (087's added/DefaultConnectionHolder.cs),
	/// the same object of 087's ConnectionPool, whose state numbers and times it keeps.
	/// </summary>
	internal class Sql : ProviderConnection
	{
		public static int StateIdle = 0;
		public static int StateActive = 1;
		public static int StateStale = 2;
		public static int StateBroken = 3;

		private int state = StateIdle;

		/// <summary>When the connection was made (Unix milliseconds): 087's ConnectionPool counts the idle timeout from
		/// there (GetCreatedAt) at the step where 088's reads GetLastUsedTime.</summary>
		private readonly long createdAt = Clock.GetTime();

		private long expiryTime;

		private ConnectionPool pool;

		public Sql(string name) : base(name)
		{
		}

		public int GetState()
		{
			return state;
		}

		public void SetState(int state)
		{
			this.state = state;
		}

		public long GetLastUsedTime()
		{
			return createdAt;
		}

		public long GetExpiryTime()
		{
			return expiryTime;
		}

		public void SetExpiryTime(long time)
		{
			expiryTime = time;
		}

		/// <summary>The pool that made the connection, to which it goes back.</summary>
		public ConnectionPool GetPool()
		{
			return pool;
		}

		public void SetPool(ConnectionPool pool)
		{
			this.pool = pool;
		}

		/// <summary>The connection's properties by name, which the first connection of a pool gives as the pool's shared
		/// copy (087's GetProperties).</summary>
		public ColumnIndex GetSettings()
		{
			ColumnIndex settings = new ColumnIndex();
			foreach (string name in ListConnectionPropertyNames())
			{
				settings.Put(name, GetRawProperty(name));
			}
			return settings;
		}

		/// <summary>Sets each of the pool's shared properties on the connection (087's SetProperties).</summary>
		public void SetSettings(ColumnIndex settings)
		{
			foreach (System.Collections.DictionaryEntry entry in settings)
			{
				SetConnectionPropertyValue((string)entry.Key, entry.Value);
			}
		}

		/// <summary>Whether the connection is open, as GoogleAnalyticsConnection asks its econ where 087's AdoConnectionBase
		/// asks its holder IsOpen.</summary>
		public bool IsConnected()
		{
			return IsOpen();
		}
	}
}
