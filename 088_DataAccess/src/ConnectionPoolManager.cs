using System;
using System.Collections.Generic;
using System.Data.Common;

namespace DataAccess
{
	/// <summary>
	/// The pools of engine connections, one per connection string: GoogleAnalyticsConnection looks its pool up by its
	/// string (GetPool, ConnString's builder), clears one or all, and DataConnectionBase takes and gives back its
	/// connection through it. It follows 087's twin ConnectionPoolManager over 088's ConnectionPool: a pool is made on the
	/// first open with the connection's properties Use Connection Pooling, Pool Min Size, Pool Max Size, Pool Idle Timeout,
	/// Pool Wait Time and Connection Life Time (seconds); without pooling each open makes a connection of no pool, which
	/// its close closes.
	/// </summary>
	internal sealed class ConnectionPoolManager
	{
		private static readonly ConnectionPoolManager instance = new ConnectionPoolManager();

		private readonly Dictionary<string, ConnectionPool> pools = new Dictionary<string, ConnectionPool>(StringComparer.Ordinal);

		// GoogleAnalyticsConnection reaches the one manager so (ConnString, Open, ClearPool, ClearAllPools).
		public static ConnectionPoolManager GetInstance()
		{
			return instance;
		}

		// GoogleAnalyticsConnection.ConnString and Open: the pool of a connection string, or null before its first pooled open.
		public ConnectionPool GetPool(string connectionString)
		{
			lock (this.pools)
			{
				ConnectionPool pool;
				return this.pools.TryGetValue(connectionString ?? "", out pool) ? pool : null;
			}
		}

		// DataConnectionBase.Open (087's AdoConnectionBase.Open acquires through its manager the same way); the log sink is set before a new connection opens, as its logger is made then.
		public Sql Acquire(string providerName, string connectionString, ColumnIndex properties, DbConnectionStringBuilder builder, IProgressListener sink)
		{
			if (!StringUtil.ToBoolean((string)properties.Get(StringUtil.aw("UseConnectionPooling")), false))
			{
				Sql connection = new Sql(providerName);
				connection.Configure(properties);
				connection.SetLogSink(sink);
				connection.OpenConnection();
				return connection;
			}
			ConnectionPool pool;
			lock (this.pools)
			{
				string key = connectionString ?? "";
				if (!this.pools.TryGetValue(key, out pool) || pool.IsDisposed())
				{
					pool = new ConnectionPool(providerName, null, null, properties, ReadSettings(properties), null);
					pool.SetConnectionStringBuilder(builder);
					this.pools[key] = pool;
				}
			}
			Sql pooled = pool.GetConnection();
			pooled.SetLogSink(sink);
			return pooled;
		}

		// DataConnectionBase.Close: a connection goes back to the pool it came from; one of no pool is closed.
		public void Release(Sql connection)
		{
			ConnectionPool pool = connection.GetPool();
			if (pool != null)
			{
				pool.ReturnConnection(connection);
			}
			else
			{
				connection.CloseConnection();
			}
		}

		// GoogleAnalyticsConnection.ClearPool: the pool ends and its idle connections close; connections in use close when they come back.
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
			pool.Dispose();
			pool.ClearIdleConnections();
		}

		// GoogleAnalyticsConnection.ClearAllPools.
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

		// 087's ReadSettings: the pool's sizes and times from the connection's properties (seconds to Clock's milliseconds).
		private static PoolSettings ReadSettings(ColumnIndex properties)
		{
			int maxSize = ReadInt(properties, "PoolMaxSize", 100);
			int minSize = ReadInt(properties, "PoolMinSize", 1);
			int idleTimeout = ReadInt(properties, "PoolIdleTimeout", 60);
			int waitTime = ReadInt(properties, "PoolWaitTime", 60);
			int lifetime = ReadInt(properties, "ConnectionLifeTime", 0);
			if (maxSize <= 0)
			{
				maxSize = int.MaxValue;
			}
			return new PoolSettings(Math.Min(Math.Max(minSize, 0), maxSize), maxSize, lifetime <= 0 ? int.MaxValue : lifetime * 1000, idleTimeout * 1000, waitTime * 1000, true, false);
		}

		private static int ReadInt(ColumnIndex properties, string name, int defaultValue)
		{
			int result;
			object value = properties.Get(StringUtil.aw(name));
			return value != null && int.TryParse(value.ToString(), out result) ? result : defaultValue;
		}
	}
}
