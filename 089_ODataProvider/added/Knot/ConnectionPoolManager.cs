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
    internal class ConnectionPoolEntry
    {
        internal readonly List<NativeConnectionSession> Idle = new List<NativeConnectionSession>();
        internal int Active;
        internal int MaxSize;
        internal int WaitTime;

        public DbConnectionStringBuilder ConnectionStringBuilder;
    }

    /// <summary>
    /// Hands the ADO.NET connections their sessions. With "Use Connection Pooling" on, the
    /// sessions of one connection string are kept open when the connection closes and given to the
    /// next connection that opens with it (at most "Pool Max Size" at a time, waiting "Pool Wait
    /// Time" seconds for one to come back); without it, every open makes a session and every close
    /// ends it.
    /// </summary>
    internal class ConnectionPoolManager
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

        /// <summary>An open session for the connection string: an idle one of its pool, or a new one.</summary>
        public ODataConnection2 R(string edition, string connectionKey, ArgumentList properties, ArgumentList options)
        {
            if (!GetBool(options, "useconnectionpooling"))
            {
                return OpenSession(edition, properties);
            }
            ConnectionPoolEntry entry;
            lock (pools)
            {
                if (!pools.TryGetValue(connectionKey ?? "", out entry))
                {
                    entry = new ConnectionPoolEntry();
                    entry.ConnectionStringBuilder = new System.Data.CData.OData.ODataConnectionStringBuilder(connectionKey);
                    entry.MaxSize = GetInt(options, "poolmaxsize", 100);
                    entry.WaitTime = GetInt(options, "poolwaittime", 60);
                    pools[connectionKey ?? ""] = entry;
                }
            }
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
                if (entry.Idle.Count > 0)
                {
                    NativeConnectionSession idle = entry.Idle[entry.Idle.Count - 1];
                    entry.Idle.RemoveAt(entry.Idle.Count - 1);
                    return idle;
                }
            }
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

        private static bool GetBool(ArgumentList options, string name)
        {
            object value = options == null ? null : options.Get(name);
            return value != null && StringUtil.ToBool(Convert.ToString(value), false);
        }

        private static int GetInt(ArgumentList options, string name, int defaultValue)
        {
            object value = options == null ? null : options.Get(name);
            int n;
            return value != null && int.TryParse(Convert.ToString(value), out n) ? n : defaultValue;
        }
    }
}
