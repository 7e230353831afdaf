/*
 * Hands out data connections. When the merged settings turn pooling on, it keeps one
 * ConnectionPool2 per pool key; otherwise it builds a fresh connection with no pool. The pool map
 * is copy-on-write: readers check it without a lock, while AcquireConnection and ClearPool build a
 * new map under syncRoot and swap the reference. The key is the connection string plus a hash of
 * the plain string properties, so the same string with different properties gets its own pool. A
 * shared timer, started by EnsureCleanupTimer on pooled acquires and releases, runs
 * CleanupIdlePools every 3000 ms and disposes itself once the pools report no remaining work.
 */
using System.Threading;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal partial class ConnectionPool: IConnectionPool
	{
		/// <summary>
		/// ParsePoolSettings looks up these names in the merged settings. ParseConnectionString
		/// removes spaces from names, so "pool max size" in a connection string reaches
		/// poolmaxsize.
		/// </summary>
		public static readonly string UseConnectionPoolingKey = "useconnectionpooling";

		public static readonly string PoolMaxSizeKey = "poolmaxsize";

		public static readonly string PoolMinSizeKey = "poolminsize";

		public static readonly string PoolWaitTimeKey = "poolwaittime";

		public static readonly string ConnectionLifetimeKey = "connectionlifetime";

		public static readonly string PoolIdleTimeoutKey = "poolidletimeout";

		public static readonly string TestPooledConnectionKey = "testpooledconnection";

		/// <summary>
		/// When set, it creates the unpooled connections and is passed to every new pool.
		/// </summary>
		private IQueryFactory factory;

		/// <summary>
		/// Shared by all instances; it is null while no cleanup is scheduled and is recreated by
		/// EnsureCleanupTimer.
		/// </summary>
		private static Timer cleanupTimer;

		private static readonly int CleanupInterval = 3000;

		private static ConnectionPool instance = new ConnectionPool();

		private static object syncRoot = new object();

		/// <summary>
		/// The map is replaced as a whole rather than edited, so a reader holding the old map still
		/// sees a consistent snapshot.
		/// </summary>
		private static VariableDictionary<string, ConnectionPool2> pools = new VariableDictionary<string, ConnectionPool2>();

		public ConnectionPool()
		{
		}

		public static ConnectionPool GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Returns null for a null or unknown key rather than throwing.
		/// </summary>
		public ConnectionPool2 FindPool(string key)
		{
			ConnectionPool2 result = null;
			if (key != null && pools.ContainsKey(key))
			{
				result = pools.N(key);
			}
			return result;
		}

		public IDataConnection Acquire(string name, string connectionString)
		{
			return Acquire(name, connectionString, null);
		}

		public IDataConnection Acquire(string name, string connectionString, HeaderCollection properties)
		{
			return AcquireConnection(name, connectionString, properties, null);
		}

		public IDataConnection AcquireConnection(string name, string connectionString, HeaderCollection properties, HeaderCollection contextValues)
		{
			string key = BuildPoolKey(connectionString, properties);
			ConnectionPool2 pool = null;
			// This lock-free check is repeated under syncRoot because another thread may add the
			// pool in between.
			if (pools.ContainsKey(key))
			{
				pool = pools.N(key);
			}
			else
			{
				lock (syncRoot)
				{
					if (pools.ContainsKey(key))
					{
						pool = pools.N(key);
					}
					else
					{
						// Connection-string settings win over properties of the same name, and the
						// pooling options come from the merged result.
						HeaderCollection settings = ParseConnectionString(connectionString);
						settings = MergeProperties(settings, properties);
						PoolOptions options = ParsePoolSettings(settings);
						// With pooling off no pool is stored, so every call for this key falls
						// through to the unpooled path and parses the settings again.
						if (options.Pooling)
						{
							pool = new ConnectionPool2(name, key, connectionString, settings, options, factory);
							// Every existing entry is copied into a new map and this pool is added
							// before the map is published, so lock-free readers never see a
							// half-built map.
							VariableDictionary<string, ConnectionPool2> newPools = new VariableDictionary<string, ConnectionPool2>();
							AttributeEnumerator enumerator = pools.W();
							while (enumerator.nwb())
							{
								string existingKey = (string)enumerator.nwm();
								newPools.S(existingKey, pools.N(existingKey));
							}
							newPools.S(key, pool);
							pools = newPools;
						}
					}
				}
			}
			// A sink stored under "_logsinkevent" is attached to the returned connection; its
			// underscore name keeps it out of the pool key.
			IKeyValueSink logSink = null;
			if (properties != null && properties.ContainsKey("_logsinkevent"))
			{
				object sinkObject = properties.k("_logsinkevent");
				if (sinkObject != null && sinkObject is IKeyValueSink)
				{
					logSink = (IKeyValueSink)sinkObject;
				}
			}
			// On the unpooled path a new connection receives the connection string, the pool key,
			// each merged setting and then the caller's context values.
			if (pool == null)
			{
				HeaderCollection connectionSettings = ParseConnectionString(connectionString);
				connectionSettings = MergeProperties(connectionSettings, properties);
				PooledConnection connection = null;
				connection = ((factory != null) ? factory.CreateQuery(name) : new PooledConnection(name));
				if (logSink != null)
				{
					connection.j(logSink);
				}
				connection.SS(connectionString);
				connection.SO(key);
				if (StringUtil2.kd((string)connectionSettings.k("DriverConfigOnly".ToLower()), false))
				{
					connection.yH().nmK(true);
				}
				AttributeEnumerator settingsEnumerator = connectionSettings.E();
				while (settingsEnumerator.nwb())
				{
					string settingName = (string)settingsEnumerator.nwm();
					object value = connectionSettings.k(settingName);
					connection.q(settingName, value);
				}
				connection.SB(contextValues);
				connection.nQQ();
				return connection;
			}
			// Starting the timer here lets cleanup resume after the timer has stopped itself
			// during an idle period.
			EnsureCleanupTimer();
			PooledConnection pooledConnection = null;
			if (!pool.IsClosed())
			{
				pooledConnection = pool.AcquireConnection();
			}
			// ClearPool has already removed a closed pool from the map, so the retry finds or
			// builds a new pool for the same key. A null from an open pool is returned as is.
			if (pooledConnection == null && pool.IsClosed())
			{
				return Acquire(name, connectionString, properties);
			}
			if (logSink != null && pooledConnection != null)
			{
				pooledConnection.j(logSink);
			}
			return pooledConnection;
		}

		public void ReleaseConn(IDataConnection dataConnection)
		{
			PooledConnection connection = (PooledConnection)dataConnection;
			if (connection != null)
			{
				// A connection with no owning pool was built on the unpooled path, so it is
				// disposed instead of being returned to a pool.
				ConnectionPool2 pool = connection.GetOwningPool();
				if (pool != null)
				{
					EnsureCleanupTimer();
					pool.ReleaseConnection(connection);
				}
				else if (connection.GetPoolState() != PooledConnection.StateDisposed)
				{
					// nQm, as overridden in PooledConnection, sets the state to StateDisposed, so
					// releasing the same connection again does nothing.
					connection.nQm();
				}
			}
		}

		/// <summary>
		/// Each key is passed to ClearPool, which takes syncRoot itself.
		/// </summary>
		public void ClearAll()
		{
			lock (pools)
			{
				AttributeEnumerator enumerator = pools.W();
				while (enumerator.nwb())
				{
					string key = (string)enumerator.nwm();
					ClearPool(key);
				}
			}
		}

		public void ClearPool(string key)
		{
			if (key == null)
			{
				return;
			}
			lock (syncRoot)
			{
				if (pools.ContainsKey(key))
				{
					ConnectionPool2 pool = pools.N(key);
					// The pool is closed before it leaves the map, so a caller that already
					// fetched it sees IsClosed and retries through Acquire.
					pool.Close();
					VariableDictionary<string, ConnectionPool2> newPools = new VariableDictionary<string, ConnectionPool2>();
					AttributeEnumerator enumerator = pools.W();
					while (enumerator.nwb())
					{
						string existingKey = (string)enumerator.nwm();
						if (!existingKey.Equals(key))
						{
							newPools.S(existingKey, pools.N(existingKey));
						}
					}
					pools = newPools;
					// Idle connections are closed only after the new map has been published.
					pool.CloseIdleConnections();
				}
			}
		}

		/// <summary>
		/// Timer callback that adds up what RemoveExpiredConnections and FillPool report for every
		/// pool. With no pools, or with every pool reporting 0, the sum is 0 and the timer is
		/// disposed until the next EnsureCleanupTimer call.
		/// </summary>
		public static void CleanupIdlePools(object state)
		{
			lock (pools)
			{
				int remaining = 0;
				if (pools.Count != 0)
				{
					foreach (object value in pools.Values)
					{
						remaining += ((ConnectionPool2)value).RemoveExpiredConnections();
						remaining += ((ConnectionPool2)value).FillPool();
					}
				}
				if (remaining == 0 && cleanupTimer != null)
				{
					cleanupTimer.Dispose();
					cleanupTimer = null;
				}
			}
		}

		/// <summary>
		/// Without properties the key is just the connection string. Otherwise each property whose
		/// value is a non-empty string and whose name does not start with "_" adds its name and
		/// value to a hash, and the hash is appended to the string. Example: for {user: "a",
		/// _logsinkevent: sink}, only "user" and "a" are hashed, so changing the sink never splits
		/// a pool.
		/// </summary>
		private static string BuildPoolKey(string connectionString, HeaderCollection properties)
		{
			if (properties == null || properties.c() == 0)
			{
				return connectionString;
			}
			StreamHasher hasher = new StreamHasher();
			AttributeEnumerator enumerator = properties.E();
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				object value = properties.k(text);
				if (value != null && !"".Equals(value) && !text.StartsWith("_") && value is string)
				{
					hasher.WriteString(text);
					hasher.WriteString((string)value);
				}
			}
			return connectionString + hasher.ComputeHash();
		}

		/// <summary>
		/// Pooling is on only when useconnectionpooling reads as true; otherwise the options are
		/// fixed at size 1 with zero times and pooling off.
		/// </summary>
		internal static PoolOptions ParsePoolSettings(HeaderCollection settings)
		{
			if (StringUtil2.kd((string)settings.k(UseConnectionPoolingKey), false))
			{
				int minSize = StringUtil2.kW((string)settings.k(PoolMinSizeKey), 1);
				int maxSize = StringUtil2.kW((string)settings.k(PoolMaxSizeKey), 100);
				// The lifetime, idle timeout and wait time values are multiplied by 1000, so a
				// value of 60 becomes 60000.
				int lifetime = StringUtil2.kW((string)settings.k(ConnectionLifetimeKey), 0) * 1000;
				int idleTimeout = StringUtil2.kW((string)settings.k(PoolIdleTimeoutKey), 60) * 1000;
				int waitTime = StringUtil2.kW((string)settings.k(PoolWaitTimeKey), 60) * 1000;
				bool testConnection = StringUtil2.kd((string)settings.k(TestPooledConnectionKey), false);
				// A minimum above the maximum is lowered to the maximum: min 10 and max 5 give min
				// 5 and max 5.
				if (minSize > maxSize)
				{
					minSize = maxSize;
				}
				return new PoolOptions(minSize, maxSize, idleTimeout, lifetime, waitTime, true, testConnection);
			}
			return new PoolOptions(1, 1, 0, 0, 0, false, false);
		}

		/// <summary>
		/// Properties only fill in names the connection string lacks: poolmaxsize=5 in the string
		/// and 10 in the properties keeps 5. With null properties the settings object itself is
		/// returned.
		/// </summary>
		private HeaderCollection MergeProperties(HeaderCollection settings, HeaderCollection properties)
		{
			if (properties == null)
			{
				return settings;
			}
			AttributeEnumerator enumerator = properties.E();
			HeaderCollection result = new HeaderCollection(settings);
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				if (!settings.ContainsKey(text))
				{
					result.t(text, properties.k(text));
				}
			}
			return result;
		}

		private static HeaderCollection ParseConnectionString(string connectionString)
		{
			HeaderCollection settings = new HeaderCollection();
			HeaderCollection parsed = ProviderUtilities.ParseKeyValuesExpanding(connectionString, true);
			AttributeEnumerator enumerator = parsed.E();
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				object value = parsed.k(text);
				// Spaces are removed from each name, so "Pool Wait Time" is stored as
				// "PoolWaitTime".
				text = text.Replace(" ", string.Empty);
				settings.t(text, value);
			}
			return settings;
		}

		/// <summary>
		/// The lock keeps two first callers from both creating a timer.
		/// </summary>
		private void EnsureCleanupTimer()
		{
			lock (pools)
			{
				if (cleanupTimer == null)
				{
					cleanupTimer = new Timer(CleanupIdlePools, null, CleanupInterval, CleanupInterval);
				}
			}
		}
	}
}
