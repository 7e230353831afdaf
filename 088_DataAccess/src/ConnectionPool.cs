/*
 * Keeps a bounded set of Sql connections for one provider and one set of settings. GetConnection
 * hands them out and ReturnConnection takes them back. The semaphore's count follows the idle
 * queue: each enqueue is followed by Release, and each dequeue is preceded by a successful
 * WaitOne. totalCount follows allConnections and is capped at MaxSize. The first connection
 * created applies the configured settings, and its resulting settings are then copied onto later
 * ones. Dispose only sets a flag; after that, returned connections are destroyed and GetConnection
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class ConnectionPool
	{
		internal DbConnectionStringBuilder connectionStringBuilder;

		/// <summary>
		/// Private copy of the constructor's settings; after the first connection opens, it is
		/// replaced by that connection's settings.
		/// </summary>
		private ColumnIndex settings = new ColumnIndex();

		private string providerName;

		private string sourceDirectory;

		private string sourceFile;

		private PoolSettings poolSettings;

		private Semaphore semaphore;

		private int idleCount;

		private int totalCount;

		private bool disposed;

		private ISqlBuilder sqlBuilder;

		private object syncRoot = new object();

		private ItemList<Sql> allConnections = new ItemList<Sql>();

		private Queue<Sql> idleQueue = new Queue<Sql>();

		/// <summary>
		/// ThreadStatic gives each thread its own Random; the field starts null on every thread, so
		/// GetRandom creates it lazily.
		/// </summary>
		[ThreadStatic]
		private static Random random;

		public ConnectionPool(string providerName, string sourceFile, string sourceDirectory, ColumnIndex settings, PoolSettings poolSettings, ISqlBuilder sqlBuilder)
		{
			this.poolSettings = poolSettings;
			this.sqlBuilder = sqlBuilder;
			if (StringUtil.IsNullOrEmpty(providerName))
			{
				this.providerName = "Data Provider";
			}
			else
			{
				this.providerName = providerName;
			}
			this.sourceDirectory = sourceDirectory;
			this.sourceFile = sourceFile;
			DictionaryEnumerator keys = settings.GetKeyEnumerator();
			while (keys.MoveNext())
			{
				string text = (string)keys.GetCurrent();
				this.settings.Put(text, settings.Get(text));
			}
			idleCount = 0;
			totalCount = 0;
			// Starts at zero because no connection is idle yet; its maximum of MaxSize matches the
			// cap on total connections.
			semaphore = new Semaphore(0, poolSettings.MaxSize);
			disposed = false;
			FillInitial();
		}

		public Sql GetConnection()
		{
			if (disposed)
			{
				return null;
			}
			Sql sql;
			// With a ConnectionTimeout of zero or less, the deadline test below is skipped, and
			// the loop runs until a connection is obtained or the pool is disposed.
			long deadline = poolSettings.ConnectionTimeout + Clock.GetTime();
			while (true)
			{
				lock (syncRoot)
				{
					// A new connection is created only when none is idle and the pool is below
					// MaxSize. Otherwise the thread waits for an idle one, looping until it gets
					// one or the timeout passes.
					if (HasRoomForNew())
					{
						sql = CreateConnection();
						break;
					}
					sql = TakeIdle(poolSettings.ConnectionTimeout);
				}
				if (sql != null || disposed || (poolSettings.ConnectionTimeout > 0 && deadline <= Clock.GetTime()))
				{
					break;
				}
			}
			// A connection obtained while the pool was being disposed is closed instead of handed
			// out.
			if (disposed)
			{
				if (sql != null)
				{
					DestroyConnection(sql);
				}
				return null;
			}
			// A stale connection is swapped for a newly opened one before use.
			if (sql != null && sql.GetState() == Sql.StateStale)
			{
				sql = ReplaceConnection(sql);
			}
			// Null here means the wait timed out or CreateConnection found the pool full.
			if (sql == null)
			{
				throw new ProviderException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
			}
			sql.SetState(Sql.StateActive);
			// Each checkout restarts the lifetime; PruneIdleConnections compares this expiry with
			// the clock.
			sql.SetExpiryTime(poolSettings.ConnectionLifetime + Clock.GetTime());
			return sql;
		}

		public void ReturnConnection(Sql sql)
		{
			if (disposed)
			{
				DestroyConnection(sql);
			}
			else if (poolSettings.ValidateOnReturn)
			{
				if (sql.GetState() == Sql.StateBroken)
				{
					DestroyConnection(sql);
				}
				else if (poolSettings.IdleTimeout > 0 && IsExpired(sql, poolSettings.IdleTimeout))
				{
					DestroyConnection(sql);
				}
				else
				{
					sql.SetExpiryTime(poolSettings.ConnectionLifetime + Clock.GetTime());
					sql.SetState(Sql.StateIdle);
					sql.GetPrimaryAccess().Reset();
					// The connection is enqueued before Release, so a thread woken by the
					// semaphore always finds a connection in the queue.
					lock (idleQueue)
					{
						idleQueue.Enqueue(sql);
						Interlocked.Increment(ref idleCount);
					}
					semaphore.Release();
				}
			}
			else
			{
				// Without ValidateOnReturn, every returned connection is closed instead of pooled.
				DestroyConnection(sql);
			}
		}

		public bool IsDisposed()
		{
			return disposed;
		}

		public void Dispose()
		{
			disposed = true;
		}

		public void ClearIdleConnections()
		{
			lock (idleQueue)
			{
				// Each WaitOne(0) removes one count from the semaphore per destroyed connection,
				// so after Clear the count again matches the queue length.
				foreach (Sql item in idleQueue)
				{
					semaphore.WaitOne(0);
					try
					{
						DestroyConnection(item);
					}
					catch (Exception)
					{
					}
				}
				idleQueue.Clear();
				Interlocked.Exchange(ref idleCount, 0);
			}
		}

		public int PruneIdleConnections()
		{
			if (poolSettings.ConnectionLifetime <= 0)
			{
				return 0;
			}
			// A snapshot of the idle count; live connections are requeued at the back, so each
			// connection present now is examined about once.
			int count = idleCount;
			if (poolSettings == null || !poolSettings.ValidateOnReturn || count == 0)
			{
				return 0;
			}
			for (int j = 0; j < count; j++)
			{
				if (idleCount <= 0)
				{
					continue;
				}
				try
				{
					// A wait of 1 returns quickly when another thread has already taken the
					// connection.
					Sql sql = TakeIdle(1);
					if (sql != null)
					{
						if (sql.GetExpiryTime() < Clock.GetTime())
						{
							DestroyConnection(sql);
						}
						else
						{
							Requeue(sql);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			// Returns how many connections are idle after pruning.
			return idleCount;
		}

		private static bool IsExpired(Sql sql, int idleTimeout)
		{
			// Adds up to 20% random jitter so connections returned together do not all expire
			// together; with idleTimeout 1000, the limit is 1000 to 1199 after the last use.
			int timeout = idleTimeout + GetRandom().Next((int)(idleTimeout * 0.2));
			return sql.GetLastUsedTime() + timeout < Clock.GetTime();
		}

		private static Random GetRandom()
		{
			if (random == null)
			{
				random = new Random();
			}
			return random;
		}

		private void Requeue(Sql sql)
		{
			lock (idleQueue)
			{
				idleQueue.Enqueue(sql);
				Interlocked.Increment(ref idleCount);
			}
			semaphore.Release();
		}

		/// <summary>
		/// True when no connection is idle and the pool is below MaxSize, so a new one may be created.
		/// </summary>
		private bool HasRoomForNew()
		{
			return idleCount == 0 && totalCount < poolSettings.MaxSize;
		}

		/// <summary>
		/// A timeout of zero or less polls in 20 ms steps until a connection is released or there is
		/// room for a new one.
		/// </summary>
		private Sql TakeIdle(int timeout)
		{
			bool flag = false;
			Sql sql = null;
			long deadline = timeout + Clock.GetTime();
			// A positive timeout waits in a single WaitOne call and stops at the deadline or on
			// disposal; interrupts are swallowed and the wait starts again.
			while (timeout <= 0 || (timeout > 0 && deadline > Clock.GetTime() && !disposed))
			{
				try
				{
					if (timeout <= 0)
					{
						flag = semaphore.WaitOne(20);
					}
					else
					{
						flag = semaphore.WaitOne(timeout);
					}
					if (flag)
					{
						break;
					}
					if (timeout <= 0 && HasRoomForNew())
					{
						break;
					}
				}
				catch (ThreadInterruptedException)
				{
				}
			}
			if (disposed)
			{
				return null;
			}
			if (flag)
			{
				lock (idleQueue)
				{
					Interlocked.Decrement(ref idleCount);
					sql = idleQueue.Dequeue();
				}
				// With ResetOnGet, the dequeued connection is validated; one that fails is marked
				// broken and destroyed, and null is returned so GetConnection tries again.
				if (poolSettings.ResetOnGet && sql != null)
				{
					try
					{
						((ProviderConnection)sql).Validate();
					}
					catch (Exception)
					{
						sql.SetState(Sql.StateBroken);
						DestroyConnection(sql);
						sql = null;
					}
				}
			}
			return sql;
		}

		private Sql CreateConnection()
		{
			bool flag = false;
			Sql sql = null;
			lock (allConnections)
			{
				// Checked under the allConnections lock, which FillInitial and FillToMinimum reach
				// without holding syncRoot.
				if (totalCount >= poolSettings.MaxSize)
				{
					return null;
				}
				// totalCount rising from 0 to 1 marks a first connection; this happens again
				// whenever every connection has been destroyed.
				if (Interlocked.Increment(ref totalCount) == 1)
				{
					flag = true;
				}
				if (sqlBuilder == null)
				{
					sql = new Sql(providerName);
				}
				else
				{
					sql = sqlBuilder.BuildSql(providerName);
				}
				allConnections.Add(sql);
			}
			try
			{
				sql.SetSourceFile(sourceFile);
				sql.SetExpiryTime(poolSettings.ConnectionLifetime + Clock.GetTime());
				sql.SetPool(this);
				sql.SetSourceDirectory(sourceDirectory);
				if (StringUtil.ToBoolean((string)settings.Get("DriverConfigOnly".ToLower()), false))
				{
					sql.GetConnectionSettings().SetDriverConfigOnly(true);
				}
				// The first connection receives every configured property, and its settings become
				// the template that later connections copy.
				if (flag)
				{
					ApplySettings(sql);
					settings = sql.GetSettings();
				}
				else
				{
					sql.SetSettings(settings);
				}
				sql.OpenConnection();
			}
			catch (Exception)
			{
				// DestroyConnection removes the list entry and the count added above before the
				// error propagates.
				DestroyConnection(sql);
				throw;
			}
			return sql;
		}

		private void DestroyConnection(Sql sql)
		{
			try
			{
				sql.CloseConnection();
			}
			catch (Exception)
			{
			}
			lock (allConnections)
			{
				allConnections.Remove(sql);
				Interlocked.Decrement(ref totalCount);
			}
		}

		private Sql ReplaceConnection(Sql stale)
		{
			Sql sql = null;
			if (sqlBuilder == null)
			{
				sql = new Sql(providerName);
			}
			else
			{
				sql = sqlBuilder.BuildSql(providerName);
			}
			sql.SetSourceFile(sourceFile);
			sql.SetExpiryTime(poolSettings.ConnectionLifetime + Clock.GetTime());
			sql.SetPool(this);
			sql.SetSourceDirectory(sourceDirectory);
			sql.SetSettings(settings);
			sql.GetConnectionSettings().SetDriverConfigOnly(stale.GetConnectionSettings().GetDriverConfigOnly());
			sql.OpenConnection();
			// Monitor locks are reentrant, so DestroyConnection can take allConnections again
			// here; removing the stale connection and adding the new one leaves totalCount
			// unchanged.
			lock (allConnections)
			{
				DestroyConnection(stale);
				allConnections.Add(sql);
				Interlocked.Increment(ref totalCount);
			}
			return sql;
		}

		private void FillInitial()
		{
			for (int i = 0; i < poolSettings.MinSize; i++)
			{
				Sql sql = CreateConnection();
				if (sql != null)
				{
					// ReturnConnection puts these connections in the idle queue only when
					// ValidateOnReturn is set; otherwise they are closed at once.
					ReturnConnection(sql);
				}
			}
		}

		private void ApplySettings(Sql sql)
		{
			DictionaryEnumerator keys = settings.GetKeyEnumerator();
			while (keys.MoveNext())
			{
				string text = (string)keys.GetCurrent();
				sql.SetConnectionPropertyValue(text, settings.Get(text));
			}
		}

		public int FillToMinimum()
		{
			if (poolSettings.MinSize <= 0)
			{
				return 0;
			}
			if (totalCount >= poolSettings.MinSize)
			{
				return 0;
			}
			// Example: MinSize 5 with 2 open gives 3 attempts; failures are ignored, and 3 is
			// returned either way.
			int num = poolSettings.MinSize - totalCount;
			int num2 = 0;
			while (num2 < num)
			{
				try
				{
					Sql sql = CreateConnection();
					if (sql != null)
					{
						ReturnConnection(sql);
					}
				}
				catch (Exception)
				{
				}
				num2++;
			}
			return num;
		}

		internal void SetConnectionStringBuilder(DbConnectionStringBuilder builder)
		{
			// Only the first builder set is kept.
			if (connectionStringBuilder == null)
			{
				connectionStringBuilder = builder;
			}
		}
	}
}
