/*
 * Keeps a map from string keys to IFlushable values. Register, Lookup and Unregister work on
 * single keys, and ClearAll flushes the registered values before emptying the map. Every access
 * holds the same private lock, so calls from several threads are serialized.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal class StatementCache : INamedLocks
  {
    private TypedHashtable<string, IFlushable> m_storedResultSet;
    private EvdeFen.Sql.ILogger m_logger;
    private readonly object _xLock = new object();

    public StatementCache(EvdeFen.Sql.ILogger logger)
    {
      m_storedResultSet = new TypedHashtable<string, IFlushable>();
      m_logger = logger;
    }

    public void Register(string key, IFlushable value) {
      lock (_xLock) {
        m_storedResultSet.Put(key, value);
      }
    }

    public IFlushable Lookup(string key) {
      lock (_xLock) {
        // A key that is not registered gives null rather than an exception.
        if (m_storedResultSet.ContainsKey(key)) {
          return (IFlushable)m_storedResultSet.Get(key);
        }
        return null;
      }
    }

    public void Unregister(string key) {
      lock (_xLock) {
        m_storedResultSet.Take(key);
      }
    }

    public void ClearAll()
    {
      lock (_xLock)
      {
        ItemEnumerator hs = m_storedResultSet.GetKeyReader();
        while (hs.lA())
        {
          IFlushable hry = (IFlushable)m_storedResultSet.Get((string)hs.lV());
          // A failing flush is logged at level 4 when a logger is set and is not rethrown. The
          // remaining values are still flushed and the map is still cleared.
          try
          {
            hry.Flush();
          }
          catch (System.Exception ex)
          {
            if (m_logger != null)
            {
              m_logger.Log(4, "", ProviderException2.GetExceptionMessage(ex));
            }
          }
        }
        m_storedResultSet.Clear();
      }
    }
  } // Class

  internal class FormulaHelper
  {
  }
}
