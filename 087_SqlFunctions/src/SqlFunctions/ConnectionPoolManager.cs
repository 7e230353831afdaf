using System;
using System.Collections.Generic;
using System.Data.Common;

namespace SqlFunctions
{
	/// <summary>
	/// The pools of engine connections, one per connection string (ConnectConnection looks its pool up by its
	/// string; AdoConnectionBase acquires and releases through it). A pool is made on the first acquire with the
	/// connection's options: Use Connection Pooling, Pool Min Size (the connections it opens at once, with pooling
	/// only), Pool Max Size, Pool Idle Timeout and Pool Wait Time (seconds). Without pooling each acquire opens a
	/// connection of no pool, which its release closes, and no pool is kept.
	/// </summary>
	internal sealed class ConnectionPoolManager
	{
		private static readonly ConnectionPoolManager instance = new ConnectionPoolManager();

		private readonly Dictionary<string, ConnectionPool> pools = new Dictionary<string, ConnectionPool>(StringComparer.Ordinal);

		public static ConnectionPoolManager GetInstance()
		{
			return instance;
		}

		public static ConnectionPoolManager f()
		{
			return instance;
		}

		/// <summary>The pool of a connection string, or null before its first connection.</summary>
		public ConnectionPool FindPool(string connectionString)
		{
			lock (this.pools)
			{
				ConnectionPool pool;
				return this.pools.TryGetValue(connectionString ?? "", out pool) ? pool : null;
			}
		}

		/// <summary>An open connection of the connection string's pool, the pool made first if there is none.</summary>
		public object Acquire(string providerName, string connectionString, SynchronizedHashtable options)
		{
			PoolSettings settings = ReadSettings(options);
			if (!settings.pooling)
			{
				// Without pooling a connection belongs to no pool: it is opened here and closed on release.
				DefaultConnectionHolder connection = new DefaultConnectionHolder(providerName);
				connection.SetProperties(options);
				connection.Open();
				return connection;
			}
			ConnectionPool pool;
			lock (this.pools)
			{
				string key = connectionString ?? "";
				if (!this.pools.TryGetValue(key, out pool) || pool.IsDisposed())
				{
					pool = new ConnectionPool(providerName, null, null, options, settings, new HolderSource(providerName));
					DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
					builder.ConnectionString = key;
					pool.SetBuilder(builder);
					this.pools[key] = pool;
				}
			}
			return pool.Acquire();
		}

		/// <summary>Gives a connection back to the pool it came from; one from no pool is closed.</summary>
		public void ReleaseConn(DefaultConnectionHolder connection)
		{
			ConnectionPool pool = connection.GetPool();
			if (pool != null)
			{
				pool.Release(connection);
			}
			else
			{
				connection.Close2();
			}
		}

		/// <summary>Closes the idle connections of a connection string's pool and ends it: the next connection
		/// makes a new one; connections in use are closed when they come back.</summary>
		public void ClearPool(string connectionString)
		{
			ConnectionPool pool;
			lock (this.pools)
			{
				string key = connectionString ?? "";
				if (!this.pools.TryGetValue(key, out pool))
				{
					return;
				}
				this.pools.Remove(key);
			}
			pool.Shutdown();
			pool.ClearIdle();
		}

		public void ClearAll()
		{
			List<string> keys;
			lock (this.pools)
			{
				keys = new List<string>(this.pools.Keys);
			}
			foreach (string key in keys)
			{
				this.ClearPool(key);
			}
		}

		private static PoolSettings ReadSettings(SynchronizedHashtable options)
		{
			bool pooling = StringUtil2.EqualsIgnoreCase(Read(options, "UseConnectionPooling", "False"), "True");
			int maxSize = ReadInt(options, "PoolMaxSize", 100);
			int minSize = ReadInt(options, "PoolMinSize", 1);
			int idleTimeout = ReadInt(options, "PoolIdleTimeout", 60);
			int waitTime = ReadInt(options, "PoolWaitTime", 60);
			if (maxSize <= 0)
			{
				maxSize = int.MaxValue;
			}
			return new PoolSettings(Math.Min(Math.Max(minSize, 0), maxSize), maxSize, 0, idleTimeout * 1000, waitTime * 1000, pooling, false);
		}

		private static string Read(SynchronizedHashtable options, string name, string defaultValue)
		{
			object value = options == null ? null : options.GetValue(StringUtil2.NormalizeKey(name));
			return value == null || value.ToString().Length == 0 ? defaultValue : value.ToString();
		}

		private static int ReadInt(SynchronizedHashtable options, string name, int defaultValue)
		{
			int result;
			return int.TryParse(Read(options, name, null), out result) ? result : defaultValue;
		}

		/// <summary>Makes the pool's connections.</summary>
		private sealed class HolderSource : IProviderSource
		{
			private readonly string providerName;

			public HolderSource(string providerName)
			{
				this.providerName = providerName;
			}

			public DefaultConnectionHolder CreateSource()
			{
				return new DefaultConnectionHolder(this.providerName);
			}
		}
	}
}
