/*
 * Pools PooledConnection objects up to options.MaxSize. allConnections and totalCount track every
 * live connection, idleQueue holds idle ones, and the semaphore counts them. AcquireConnection
 * creates a connection when none is idle and there is room, and otherwise waits for a permit.
 * ReleaseConnection queues the connection again, or destroys it when pooling is off, the pool is
 * closed, it is disposed, or it is stale. The first connection created applies and then captures
 * the context values that later connections restore. Close only sets a flag, which waits and
 * releases check afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class ConnectionPool2 {
		/// <summary>
		/// Random instances are not thread-safe, so GetRandom lazily creates one per thread in this
		/// ThreadStatic field.
		/// </summary>
		[ThreadStatic]
		private static Random threadRandom;

		private String providerName;

		private String connectionOptions;

		private String connectionString;

		private PoolOptions options;

		/// <summary>
		/// Starts with no permits and a ceiling of MaxSize; each enqueue releases one permit and
		/// each successful wait must dequeue one item.
		/// </summary>
		private Semaphore available;

		private Int32 idleCount;

		private Int32 totalCount;

		private Boolean closed;

		private IQueryFactory connectionFactory;

		internal DbConnectionStringBuilder ConnectionStringBuilder;

		/// <summary>
		/// Starts as a copy of the constructor's values and is replaced by what the first created
		/// connection captures.
		/// </summary>
		private HeaderCollection contextValues = new HeaderCollection();

		private Object acquireLock = new Object();

		private ItemQueue<PooledConnection> allConnections = new ItemQueue<PooledConnection>();

		private Queue<PooledConnection> idleQueue = new Queue<PooledConnection>();

		public ConnectionPool2(String name, String connectionString, String connectionOptions, HeaderCollection values, PoolOptions options, IQueryFactory factory) {
			this.options = options;
			connectionFactory = factory;
			if (!StringUtil2.Tk(name)) {
				providerName = name;
			}
			else {
				providerName = "Data Provider";
			}
			this.connectionOptions = connectionOptions;
			this.connectionString = connectionString;
			AttributeEnumerator enumerator = values.E();
			while (enumerator.nwb()) {
				String str = (String)enumerator.nwm();
				contextValues.t(str, values.k(str));
			}
			idleCount = 0;
			totalCount = 0;
			available = new Semaphore(0, options.MaxSize);
			closed = false;
			InitializePool();
		}

		public PooledConnection AcquireConnection() {
			if (closed) {
				return null;
			}
			PooledConnection connection = null;
			do {
				// The whole create-or-wait decision, including the wait, runs under acquireLock,
				// so other acquirers queue on the lock meanwhile.
				lock (acquireLock) {
					if (idleCount == 0 && totalCount < options.MaxSize) {
						connection = CreateConnection();
						break;
					}
					connection = WaitForIdle(options.WaitTimeout);
				}
			}
			while (connection == null && !closed);
			if (closed) {
				if (connection != null) {
					DestroyConnection(connection);
				}
				return null;
			}
			// A connection left pending return is swapped for a fresh one before it is handed out.
			if (connection != null && connection.GetPoolState() == PooledConnection.StatePendingReturn) {
				connection = ReplaceConnection(connection);
			}
			if (connection == null) {
				throw new MIRORELException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
			}
			connection.SetPoolState(PooledConnection.StateActive);
			// The idle-since field stores an expiry point: Lifetime added to the current
			// BufferCopy.V(). RemoveExpiredConnections compares that point with V() again.
			connection.SetIdleSince((Int64)options.Lifetime + BufferCopy.V());
			return connection;
		}

		public void ReleaseConnection(PooledConnection connection) {
			if (closed) {
				DestroyConnection(connection);
				return;
			}
			if (options.Pooling) {
				if (connection.GetPoolState() != PooledConnection.StateDisposed) {
					// The age check runs only for a positive StaleThreshold, which also keeps
					// Random.Next's argument non-negative.
					if (options.StaleThreshold <= 0 || !IsStale(connection, options.StaleThreshold)) {
						connection.SetIdleSince((Int64)options.Lifetime + BufferCopy.V());
						connection.SetPoolState(PooledConnection.StateIdle);
						connection.Uf().Reset();
						// The item is queued and counted before the permit is released, so a
						// waiter that obtains a permit always finds something to dequeue.
						lock (idleQueue) {
							idleQueue.Enqueue(connection);
							Interlocked.Increment(ref idleCount);
						}
						available.Release();
						return;
					}
					else {
						DestroyConnection(connection);
						return;
					}
				}
				else {
					DestroyConnection(connection);
					return;
				}
			}
			else {
				DestroyConnection(connection);
				return;
			}
		}

		public Boolean IsClosed() {
			return closed;
		}

		public void Close() {
			closed = true;
		}

		public void CloseIdleConnections() {
			lock (idleQueue) {
				foreach (PooledConnection connection in idleQueue) {
					// Takes one permit per destroyed idle connection without waiting, so the
					// semaphore count follows the emptied queue.
					available.WaitOne(0);
					try {
						DestroyConnection(connection);
					}
					catch (System.Exception) {
					}
				}
				idleQueue.Clear();
				Interlocked.Exchange(ref idleCount, 0);
			}
		}

		/// <summary>
		/// Returns 0 when Lifetime is 0 or less, pooling is off, or nothing is idle. Otherwise each
		/// of the idle connections counted at the start is taken with a 1 ms wait. Expired ones are
		/// destroyed and the rest go to the back of the queue. With 3 idle and one expired, 2 are
		/// queued again and 2 is returned, if nothing else touches the pool.
		/// </summary>
		public Int32 RemoveExpiredConnections() {
			if (options.Lifetime <= 0) {
				return 0;
			}
			Int32 count = idleCount;
			if (options == null || !options.Pooling || count == 0) {
				return 0;
			}
			for (Int32 j = 0; j < count; j++) {
				if (idleCount <= 0) {
					continue;
				}
				try {
					PooledConnection connection = WaitForIdle(1);
					if (connection != null) {
						if (connection.GetIdleSince() < BufferCopy.V()) {
							DestroyConnection(connection);
						}
						else {
							ReturnToIdle(connection);
						}
					}
				}
				catch (System.Exception) {
				}
			}
			return idleCount;
		}

		private static Boolean IsStale(PooledConnection connection, Int32 threshold) {
			// Jitter adds 0 up to one less than 20% of the threshold. A threshold of 100 gives 100
			// to 119, while a threshold under 5 gives 0 jitter because the truncated bound is 0.
			Int32 num = threshold + GetRandom().Next((Int32)(threshold * 0.2));
			return (connection.GetCreatedAt() + (Int64)num) < BufferCopy.V();
		}

		private static Random GetRandom() {
			if (ConnectionPool2.threadRandom == null) {
				ConnectionPool2.threadRandom = new Random();
			}
			return ConnectionPool2.threadRandom;
		}

		private void ReturnToIdle(PooledConnection connection) {
			lock (idleQueue) {
				idleQueue.Enqueue(connection);
				Interlocked.Increment(ref idleCount);
			}
			available.Release();
		}

		private PooledConnection WaitForIdle(Int32 timeout) {
			Boolean flag = false;
			PooledConnection connection = null;
			Int64 deadline = (Int64)timeout + BufferCopy.V();
			// A timeout of 0 or less waits in 20 ms steps until a permit, a close or room for a new
			// connection; a positive one stops at the deadline.
			while ((timeout <= 0 || timeout > 0 && deadline > BufferCopy.V()) && !closed) {
				try {
					if (timeout <= 0) {
						flag = available.WaitOne(20);
					}
					else {
						flag = available.WaitOne(timeout);
					}
					if (flag) {
						break;
					}
					// With no deadline, the wait also ends once nothing is idle and there is room,
					// so AcquireConnection can create a connection instead.
					if (timeout <= 0 && idleCount == 0 && totalCount < options.MaxSize) {
						break;
					}
				}
				catch (ThreadInterruptedException) {
				}
			}
			if (closed) {
				return null;
			}
			if (flag) {
				lock (idleQueue) {
					Interlocked.Decrement(ref idleCount);
					connection = idleQueue.Dequeue();
				}
				// A connection whose g() call throws is marked disposed and destroyed, and null
				// comes back, so AcquireConnection loops again.
				if (options.ValidateOnAcquire && connection != null) {
					try {
						connection.g();
					}
					catch (System.Exception) {
						connection.SetPoolState(PooledConnection.StateDisposed);
						DestroyConnection(connection);
						connection = null;
					}
				}
			}
			return connection;
		}

		private PooledConnection CreateConnection() {
			Boolean flag = false;
			PooledConnection connection = null;
			lock (allConnections) {
				// totalCount is raised under the lock before the slow setup, so concurrent
				// creators cannot pass MaxSize. Null means the pool is already full.
				if (totalCount < options.MaxSize) {
					// flag marks the first connection the pool has ever counted, which supplies
					// contextValues for all later ones.
					if (Interlocked.Increment(ref totalCount) == 1) {
						flag = true;
					}
					if (connectionFactory == null) {
						connection = new PooledConnection(providerName);
					}
					else {
						connection = connectionFactory.CreateQuery(providerName);
					}
					allConnections.Add(connection);
				}
				else {
					return null;
				}
			}
			try {
				connection.SO(connectionString);
				connection.SetIdleSince((Int64)options.Lifetime + BufferCopy.V());
				connection.SetOwningPool(this);
				connection.SS(connectionOptions);
				if (StringUtil2.kd((String)contextValues.k("DriverConfigOnly".ToLower()), false)) {
					connection.yH().nmK(true);
				}
				if (flag) {
					ApplyContextValues(connection);
					contextValues = connection.CaptureContextValues();
				}
				else {
					connection.RestoreContextValues(contextValues);
				}
				connection.nQQ();
			}
			catch (System.Exception) {
				// A failed setup is destroyed, giving its slot back, before the error propagates.
				DestroyConnection(connection);
				throw;
			}
			return connection;
		}

		private void DestroyConnection(PooledConnection connection) {
			try {
				// Close errors are ignored, so the bookkeeping below always runs.
				connection.nQm();
			}
			catch (System.Exception) {
			}
			lock (allConnections) {
				allConnections.Remove(connection);
				Interlocked.Decrement(ref totalCount);
			}
		}

		private PooledConnection ReplaceConnection(PooledConnection old) {
			PooledConnection connection = null;
			if (connectionFactory == null) {
				connection = new PooledConnection(providerName);
			}
			else {
				connection = connectionFactory.CreateQuery(providerName);
			}
			connection.SO(connectionString);
			connection.SetIdleSince((Int64)options.Lifetime + BufferCopy.V());
			connection.SetOwningPool(this);
			connection.SS(connectionOptions);
			// The replacement takes the pool's captured context values and copies old.yH().Y()
			// into nmK before it is set up.
			connection.RestoreContextValues(contextValues);
			connection.yH().nmK(old.yH().Y());
			connection.nQQ();
			// DestroyConnection locks allConnections again, which is allowed because Monitor locks
			// are reentrant. Its decrement and the increment here leave totalCount unchanged.
			lock (allConnections) {
				DestroyConnection(old);
				allConnections.Add(connection);
				Interlocked.Increment(ref totalCount);
			}
			return connection;
		}

		private void InitializePool() {
			for (Int32 j = 0; j < options.InitialSize; j++) {
				PooledConnection connection = CreateConnection();
				if (connection != null) {
					// With pooling off, ReleaseConnection destroys these, so nothing is prefilled.
					ReleaseConnection(connection);
				}
			}
		}

		private void ApplyContextValues(PooledConnection connection) {
			AttributeEnumerator enumerator = contextValues.E();
			while (enumerator.nwb()) {
				String str = (String)enumerator.nwm();
				connection.q(str, contextValues.k(str));
			}
		}

		/// <summary>
		/// Tops the pool up toward InitialSize, ignoring creation errors. It returns the number
		/// attempted: with InitialSize 5 and 2 live connections, 3 attempts are made and 3 is
		/// returned even if some fail.
		/// </summary>
		public Int32 FillPool() {
			if (options.InitialSize <= 0) {
				return 0;
			}
			if (totalCount >= options.InitialSize) {
				return 0;
			}
			Int32 num = options.InitialSize - totalCount;
			for (Int32 j = 0; j < num; j++) {
				try {
					PooledConnection connection = CreateConnection();
					if (connection != null) {
						ReleaseConnection(connection);
					}
				}
				catch (System.Exception) {
				}
			}
			return num;
		}

		internal void SetConnectionStringBuilder(DbConnectionStringBuilder builder) {
			// Only the first builder given is kept.
			if (ConnectionStringBuilder == null) {
				ConnectionStringBuilder = builder;
			}
		}
	}
}
