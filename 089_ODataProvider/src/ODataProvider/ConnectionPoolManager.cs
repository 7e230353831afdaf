using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;

namespace ODataProvider
{
    /// <summary>
    /// The pool of one connection string: the builder read from it, and the sessions that are
    /// open and idle.
    /// </summary>
    internal partial class ConnectionPoolEntry
    {
        internal readonly List<NativeConnectionSession> Idle = new List<NativeConnectionSession>();
        internal int Active;
        internal int MaxSize;
        internal int WaitTime;
        internal int IdleTimeout;
        internal readonly List<DateTime> IdleSince = new List<DateTime>();

        public DbConnectionStringBuilder ConnectionStringBuilder;
    }

    /// <summary>
    /// Hands the ADO.NET connections their sessions. With "Use Connection Pooling" on, the
    /// sessions of one connection string are kept open when the connection closes and given to the
    /// next connection that opens with it (at most "Pool Max Size" at a time, waiting "Pool Wait
    /// Time" seconds for one to come back, an idle one closed after "Pool Idle Timeout" seconds);
    /// without it, every open makes a session and every close ends it.
    /// </summary>
    internal partial class ConnectionPoolManager
    {
        private static readonly ConnectionPoolManager instance = new ConnectionPoolManager();

        private readonly Dictionary<string, ConnectionPoolEntry> pools = new Dictionary<string, ConnectionPoolEntry>();
        private readonly Dictionary<NativeConnectionSession, ConnectionPoolEntry> owners = new Dictionary<NativeConnectionSession, ConnectionPoolEntry>();

        public static ConnectionPoolManager GetInstance()
        {
            return instance;
        }

        public static ConnectionPoolManager t()
        {
            return instance;
        }

        /// <summary>The pool of the connection string, or null when no connection opened a pooled session with it.</summary>
        public ConnectionPoolEntry Create(string connectionKey)
        {
            lock (pools)
            {
                ConnectionPoolEntry entry;
                return pools.TryGetValue(connectionKey ?? "", out entry) ? entry : null;
            }
        }

        /// <summary>
        /// An open session for the connection string: an idle one of its pool (closing those idle
        /// longer than Pool Idle Timeout seconds), or a new one. The pool's settings are those of the
        /// connection string, read once when its pool is made.
        /// </summary>
        public ODataConnection2 R(string edition, string connectionKey, ArgumentList properties, ArgumentList options)
        {
            ConnectionPoolEntry entry;
            lock (pools)
            {
                if (!pools.TryGetValue(connectionKey ?? "", out entry))
                {
                    System.Data.CData.OData.ODataConnectionStringBuilder builder = new System.Data.CData.OData.ODataConnectionStringBuilder(connectionKey);
                    if (!builder.UseConnectionPooling)
                        entry = null;
                    else
                    {
                        entry = new ConnectionPoolEntry();
                        entry.ConnectionStringBuilder = builder;
                        entry.MaxSize = builder.PoolMaxSize;
                        entry.WaitTime = builder.PoolWaitTime;
                        entry.IdleTimeout = builder.PoolIdleTimeout;
                        pools[connectionKey ?? ""] = entry;
                    }
                }
            }
            if (entry == null)
                return OpenSession(edition, properties);
            List<NativeConnectionSession> expired = new List<NativeConnectionSession>();
            NativeConnectionSession idle = null;
            lock (entry)
            {
                DateTime until = DateTime.Now.AddSeconds(entry.WaitTime);
                while (entry.MaxSize > 0 && entry.Active >= entry.MaxSize && entry.Idle.Count == 0)
                {
                    TimeSpan left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(entry, left))
                        throw new ConnectorException("ConnectionException", "Timed out waiting for a free connection of the pool.");
                }
                entry.Active++;
                while (idle == null && entry.Idle.Count > 0)
                {
                    NativeConnectionSession last = entry.Idle[entry.Idle.Count - 1];
                    DateTime since = entry.IdleSince[entry.Idle.Count - 1];
                    entry.Idle.RemoveAt(entry.Idle.Count - 1);
                    entry.IdleSince.RemoveAt(entry.IdleSince.Count - 1);
                    if (entry.IdleTimeout > 0 && (DateTime.Now - since).TotalSeconds > entry.IdleTimeout)
                        expired.Add(last);
                    else
                        idle = last;
                }
            }
            foreach (NativeConnectionSession old in expired)
            {
                lock (owners)
                    owners.Remove(old);
                old.CloseConnection();
            }
            if (idle != null)
                return idle;
            try
            {
                NativeConnectionSession session = OpenSession(edition, properties);
                lock (owners)
                    owners[session] = entry;
                return session;
            }
            catch
            {
                lock (entry)
                {
                    entry.Active--;
                    Monitor.PulseAll(entry);
                }
                throw;
            }
        }

        /// <summary>Gives the session back to its pool, or closes it when it has none.</summary>
        public void ReleaseConn(ODataConnection2 session)
        {
            ConnectionPoolEntry entry = null;
            NativeConnectionSession pooled = session as NativeConnectionSession;
            lock (owners)
            {
                if (pooled != null)
                    owners.TryGetValue(pooled, out entry);
            }
            if (entry == null)
            {
                session.CloseConnection();
                return;
            }
            lock (entry)
            {
                entry.Active--;
                entry.Idle.Add(pooled);
                entry.IdleSince.Add(DateTime.Now);
                Monitor.PulseAll(entry);
            }
        }

        /// <summary>Closes the idle sessions of the connection string and forgets its pool.</summary>
        public void ClearPool(string connectionKey)
        {
            ConnectionPoolEntry entry;
            lock (pools)
            {
                if (!pools.TryGetValue(connectionKey ?? "", out entry))
                    return;
                pools.Remove(connectionKey ?? "");
            }
            CloseIdle(entry);
        }

        public void ClearAll()
        {
            List<ConnectionPoolEntry> entries;
            lock (pools)
            {
                entries = new List<ConnectionPoolEntry>(pools.Values);
                pools.Clear();
            }
            foreach (ConnectionPoolEntry entry in entries)
                CloseIdle(entry);
        }

        private void CloseIdle(ConnectionPoolEntry entry)
        {
            List<NativeConnectionSession> idle;
            lock (entry)
            {
                idle = new List<NativeConnectionSession>(entry.Idle);
                entry.Idle.Clear();
                entry.IdleSince.Clear();
            }
            foreach (NativeConnectionSession session in idle)
            {
                lock (owners)
                    owners.Remove(session);
                session.CloseConnection();
            }
        }

        private static NativeConnectionSession OpenSession(string edition, ArgumentList properties)
        {
            NativeConnectionSession session = new NativeConnectionSession(edition);
            session.ApplyProperties(properties);
            session.OpenConnection();
            return session;
        }


    }
}
