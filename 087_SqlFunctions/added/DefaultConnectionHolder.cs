namespace SqlFunctions
{
	/// <summary>
	/// The engine connection that the ADO.NET connection holds and that ConnectionPool hands out; the
	/// pool marks it idle, in use, stale or broken.
	/// </summary>
	internal class DefaultConnectionHolder : ProviderConnection2
	{
		public static int StateIdle = 0;
		public static int StateInUse = 1;
		public static int StateStale = 2;
		public static int StateBroken = 3;

		private int state = StateIdle;

		public DefaultConnectionHolder(string name) : base(name)
		{
		}

		public int GetState()
		{
			return this.state;
		}

		public void SetState(int state)
		{
			this.state = state;
		}

		/// <summary>When the connection was made (Unix milliseconds): its idle timeout counts from there.</summary>
		private readonly long createdAt = SystemHelpers.NowUnixMillis();

		/// <summary>When its lifetime ends (Unix milliseconds), counted again at each acquire and release.</summary>
		private long expiresAt;

		private ConnectionPool pool;

		public long GetCreatedAt()
		{
			return this.createdAt;
		}

		public long GetExpiresAt()
		{
			return this.expiresAt;
		}

		public void SetExpiresAt(long expiresAt)
		{
			this.expiresAt = expiresAt;
		}

		/// <summary>The pool that handed the connection out, to which it goes back on release.</summary>
		public ConnectionPool GetPool()
		{
			return this.pool;
		}

		public void SetPool(ConnectionPool pool)
		{
			this.pool = pool;
		}

		/// <summary>The pool, under the name AdoConnectionBase.Open gives it the connection's string builder by (v().f).</summary>
		public ConnectionPool v()
		{
			return this.GetPool();
		}

		/// <summary>The connection's properties by name, as the pool keeps them for its next connections.</summary>
		public SynchronizedHashtable GetProperties()
		{
			SynchronizedHashtable result = new SynchronizedHashtable();
			foreach (string name in this.ListConnectionPropertyNames())
			{
				result.Put(name, this.FindPropertyValue(name));
			}
			return result;
		}

		/// <summary>Sets each of the given properties (the options of the ADO.NET connection string).</summary>
		public void SetProperties(SynchronizedHashtable properties)
		{
			foreach (System.Collections.DictionaryEntry entry in properties)
			{
				this.StoreProperty((string)entry.Key, entry.Value);
			}
		}
	}
}
