using System;
using System.Data.Common;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Fixed-size pool. The semaphore counts idle connections and totalCount counts every live
    /// connection, so totalCount never goes above maxSize.
    /// </summary>
    internal class ConnectionPool
    {
        private string providerName;

        private string databaseLocation;

        private string temporaryPath;

        private PoolSettings settings;

        private System.Threading.Semaphore available;

        private int idleCount;

        private int totalCount;

        private bool disposed;

        private IProviderSource providerSource;

        internal DbConnectionStringBuilder builder;

        private SynchronizedHashtable properties = new SynchronizedHashtable();

        private object syncRoot = new object();

        private TypedList<DefaultConnectionHolder> connections = new TypedList<DefaultConnectionHolder>();

        private Queue<DefaultConnectionHolder> idle = new Queue<DefaultConnectionHolder>();

    public ConnectionPool(string providerName, string temporaryPath, string databaseLocation, SynchronizedHashtable properties, PoolSettings settings, IProviderSource providerSource)
    {
      this.settings = settings;
      this.providerSource = providerSource;
      if (StringUtil2.IsNullOrEmpty(providerName))
        this.providerName = "Data Provider";
      else
        this.providerName = providerName;
      this.databaseLocation = databaseLocation;
      this.temporaryPath = temporaryPath;
      // Copies the settings so later changes by the caller do not affect the pool.
      ItemEnumerator keys = properties.GetKeyReader();
      while (keys.HasNext())
      {
        string key = (string) keys.Next();
        this.properties.Put(key, properties.GetValue((object) key));
      }
      this.idleCount = 0;
      this.totalCount = 0;
      // Starts at zero and is released once per connection that becomes idle.
      this.available = new System.Threading.Semaphore(0, settings.maxSize);
      this.disposed = false;
      // Prefill runs in the constructor, so connection failures while filling show up as
      // constructor failures.
      this.Prefill();
    }

        /// <summary>
        /// Returns null once the pool is shut down. Otherwise it creates a connection while there
        /// is room or waits for an idle one, retrying until one is obtained.
        /// </summary>
        public DefaultConnectionHolder Acquire()
        {
            bool isDisposed = this.disposed;
            DefaultConnectionHolder result;
            if (isDisposed)
            {
                result = null;
            }
            else
            {
                DefaultConnectionHolder connection = null;
                do
                {
                    object obj = this.syncRoot;
                    lock (obj)
                    {
                        bool canCreate = this.CanCreate();
                        if (canCreate)
                        {
                            connection = this.CreateConnection();
                            break;
                        }
                        // A wait that times out returns null, and the loop retries, so a timeout
                        // here does not end the call.
                        connection = this.WaitForIdle(this.settings.waitTimeout);
                    }
                }
                while (connection == null && !this.disposed);
                bool disposedMeanwhile = this.disposed;
                if (disposedMeanwhile)
                {
                    bool hasConnection = connection != null;
                    if (hasConnection)
                    {
                        this.Destroy(connection);
                    }
                    result = null;
                }
                else
                {
                    bool isStale = connection != null && connection.GetState() == DefaultConnectionHolder.StateStale;
                    if (isStale)
                    {
                        // A stale connection is replaced with a newly opened one before it is
                        // handed out.
                        connection = this.Replace(connection);
                    }
                    bool noConnection = connection == null;
                    if (noConnection)
                    {
                        throw new ProviderException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
                    }
                    connection.SetState(DefaultConnectionHolder.StateInUse);
                    // Lifetime is counted from the time of each acquire, not from the time of
                    // creation.
                    connection.SetExpiresAt((long)this.settings.lifetime + SystemHelpers.NowUnixMillis());
                    result = connection;
                }
            }
            return result;
        }

        /// <summary>
        /// A shut-down pool destroys returned connections. Broken connections and those past
        /// idleTimeout since creation are destroyed. The rest are reset and queued, and a waiter is
        /// signalled.
        /// </summary>
        public void Release(DefaultConnectionHolder connection)
        {
            bool isDisposed = this.disposed;
            if (isDisposed)
            {
                this.Destroy(connection);
            }
            else
            {
                bool pooling = this.settings.pooling;
                if (pooling)
                {
                    bool isBroken = connection.GetState() == DefaultConnectionHolder.StateBroken;
                    if (isBroken)
                    {
                        this.Destroy(connection);
                    }
                    else
                    {
                        bool timedOut = this.settings.idleTimeout > 0 && connection.GetCreatedAt() + (long)this.settings.idleTimeout < SystemHelpers.NowUnixMillis();
                        if (timedOut)
                        {
                            this.Destroy(connection);
                        }
                        else
                        {
                            connection.SetExpiresAt((long)this.settings.lifetime + SystemHelpers.NowUnixMillis());
                            connection.SetState(DefaultConnectionHolder.StateIdle);
                            connection.GetReadAccess().Reset();
                            this.EnqueueIdle(connection);
                        }
                    }
                }
                else
                {
                    this.Destroy(connection);
                }
            }
        }

        public bool IsDisposed()
        {
            return this.disposed;
        }

        public void Shutdown()
        {
            this.disposed = true;
        }

    /// <summary>
    /// Destroys every queued connection whose semaphore permit is free, and takes those permits
    /// so the semaphore count stays matched to the queue.
    /// </summary>
    public void ClearIdle()
    {
      Queue<DefaultConnectionHolder> queue = this.idle;
      lock (queue)
      {
        // Connections whose permit is already taken are left for the waiter that holds it.
        int cleared = 0;
        while (cleared < this.idle.Count && this.available.WaitOne(0))
        {
          cleared++;
        }
        for (int i = 0; i < cleared; i++)
        {
          DefaultConnectionHolder connection = this.idle.Dequeue();
          try
          {
            this.Destroy(connection);
          }
          catch (Exception)
          {
          }
        }
        System.Threading.Interlocked.Add(ref this.idleCount, -cleared);
      }
    }

        /// <summary>
        /// Checks each queued connection once, waiting 1 ms for each. Expired ones are destroyed
        /// and live ones re-queued. It returns the idle count left.
        /// </summary>
        public int Prune()
        {
            bool noLifetime = this.settings.lifetime <= 0;
            int result;
            if (noLifetime)
            {
                result = 0;
            }
            else
            {
                int count = this.idleCount;
                bool nothingToDo = this.settings == null || !this.settings.pooling || count == 0;
                if (nothingToDo)
                {
                    result = 0;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        bool hasIdle = this.idleCount > 0;
                        if (hasIdle)
                        {
                            try
                            {
                                DefaultConnectionHolder connection = this.WaitForIdle(1);
                                bool hasConnection = connection != null;
                                if (hasConnection)
                                {
                                    bool expired = connection.GetExpiresAt() < SystemHelpers.NowUnixMillis();
                                    if (expired)
                                    {
                                        this.Destroy(connection);
                                    }
                                    else
                                    {
                                        // Re-queued directly so the expiry is left as it was.
                                        this.EnqueueIdle(connection);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    result = this.idleCount;
                }
            }
            return result;
        }

        private void EnqueueIdle(DefaultConnectionHolder connection)
        {
            Queue<DefaultConnectionHolder> queue = this.idle;
            lock (queue)
            {
                this.idle.Enqueue(connection);
                System.Threading.Interlocked.Increment(ref this.idleCount);
            }
            // The semaphore is released only after the enqueue, so a woken waiter
            // always finds a queued item.
            this.available.Release();
        }

        /// <summary>
        /// True when no connection is idle and the pool is below its maximum size, so a new
        /// connection may be created.
        /// </summary>
        private bool CanCreate()
        {
            return this.idleCount == 0 && this.totalCount < this.settings.maxSize;
        }

        private DefaultConnectionHolder WaitForIdle(int timeout)
        {
            bool signaled = false;
            DefaultConnectionHolder result = null;
            long deadline = (long)timeout + SystemHelpers.NowUnixMillis();
            // A timeout of zero or less polls every 20 ms with no deadline, until shutdown or until
            // there is room to create a connection.
            while (!this.disposed && (timeout <= 0 || deadline > SystemHelpers.NowUnixMillis()))
            {
                try
                {
                    bool noTimeout = timeout <= 0;
                    if (noTimeout)
                    {
                        signaled = this.available.WaitOne(20);
                    }
                    else
                    {
                        signaled = this.available.WaitOne(timeout);
                    }
                    bool done = signaled;
                    if (done)
                    {
                        break;
                    }
                    if (noTimeout && this.CanCreate())
                    {
                        break;
                    }
                }
                catch (System.Threading.ThreadInterruptedException)
                {
                }
            }
            bool isDisposed = this.disposed;
            if (isDisposed)
            {
                result = null;
            }
            else
            {
                bool gotSignal = signaled;
                if (gotSignal)
                {
                    Queue<DefaultConnectionHolder> queue = this.idle;
                    lock (queue)
                    {
                        // A semaphore signal means at least one connection is queued.
                        System.Threading.Interlocked.Decrement(ref this.idleCount);
                        result = this.idle.Dequeue();
                    }
                    // If validation fails, the connection is destroyed and null is returned, so
                    // the caller waits again.
                    bool validate = this.settings.validateOnAcquire && result != null;
                    if (validate)
                    {
                        try
                        {
                            ((ProviderConnection2)result).VerifyConnection();
                        }
                        catch (Exception)
                        {
                            result.SetState(DefaultConnectionHolder.StateBroken);
                            this.Destroy(result);
                            result = null;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks room under the list lock and reserves the slot. The first connection created sets
        /// the shared property set.
        /// </summary>
        private DefaultConnectionHolder CreateConnection()
        {
            bool isFirst = false;
            DefaultConnectionHolder result = null;
            TypedList<DefaultConnectionHolder> list = this.connections;
            lock (list)
            {
                bool full = this.totalCount >= this.settings.maxSize;
                if (full)
                {
                    return null;
                }
                bool firstCreated = System.Threading.Interlocked.Increment(ref this.totalCount) == 1;
                if (firstCreated)
                {
                    isFirst = true;
                }
                bool noSource = this.providerSource == null;
                if (noSource)
                {
                    result = new DefaultConnectionHolder(this.providerName);
                }
                else
                {
                    result = this.providerSource.CreateSource();
                }
                this.connections.Add(result);
            }
            try
            {
                result.SetTemporaryPath(this.temporaryPath);
                result.SetExpiresAt((long)this.settings.lifetime + SystemHelpers.NowUnixMillis());
                result.SetPool(this);
                result.SetDatabaseLocation(this.databaseLocation);
                bool first = isFirst;
                if (first)
                {
                    this.CopyProperties(result);
                    this.properties = result.GetProperties();
                }
                else
                {
                    result.SetProperties(this.properties);
                }
                result.Open();
            }
            catch (Exception ex)
            {
                // The slot reserved above is returned before the error is rethrown.
                this.Destroy(result);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Close errors are ignored so that the slot is always freed.
        /// </summary>
        private void Destroy(DefaultConnectionHolder connection)
        {
            try
            {
                connection.Close2();
            }
            catch (Exception)
            {
            }
            lock (this.connections)
            {
                this.connections.Remove(connection);
                System.Threading.Interlocked.Decrement(ref this.totalCount);
            }
        }

        /// <summary>
        /// Opens the replacement before destroying the old connection. totalCount is decremented
        /// for the old connection and incremented for the replacement.
        /// </summary>
        private DefaultConnectionHolder Replace(DefaultConnectionHolder connection)
        {
            DefaultConnectionHolder replacement = null;
            bool noSource = this.providerSource == null;
            if (noSource)
            {
                replacement = new DefaultConnectionHolder(this.providerName);
            }
            else
            {
                replacement = this.providerSource.CreateSource();
            }
            replacement.SetTemporaryPath(this.temporaryPath);
            replacement.SetExpiresAt((long)this.settings.lifetime + SystemHelpers.NowUnixMillis());
            replacement.SetPool(this);
            replacement.SetDatabaseLocation(this.databaseLocation);
            replacement.SetProperties(this.properties);
            try
            {
                replacement.Open();
            }
            catch (Exception)
            {
                this.Destroy(connection);
                throw;
            }
            lock (this.connections)
            {
                this.Destroy(connection);
                this.connections.Add(replacement);
                System.Threading.Interlocked.Increment(ref this.totalCount);
            }
            return replacement;
        }

        private void Prefill()
        {
            for (int i = 0; i < this.settings.initialSize; i++)
            {
                DefaultConnectionHolder connection = this.CreateConnection();
                bool created = connection != null;
                if (created)
                {
                    this.Release(connection);
                }
            }
        }

    private void CopyProperties(DefaultConnectionHolder connection)
    {
      ItemEnumerator keys = this.properties.GetKeyReader();
      while (keys.HasNext())
      {
        string key = (string) keys.Next();
        connection.StoreProperty(key, this.properties.GetValue((object) key));
      }
    }

    /// <summary>
    /// Only the first builder given is kept, and later calls do nothing.
    /// </summary>
    internal void SetBuilder(DbConnectionStringBuilder value)
    {
      bool notSet = this.builder == null;
      if (!notSet)
        return;
      this.builder = value;
    }
  }
}
