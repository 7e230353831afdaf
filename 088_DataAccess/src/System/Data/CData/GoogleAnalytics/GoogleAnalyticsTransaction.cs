/*
 * Tracks one pending transaction on a GoogleAnalyticsConnection with an open flag. Commit calls
 * the connection's U and Rollback calls its n, and either one clears the flag, so a second call
 * throws InvalidOperationException. Disposing an unfinished transaction rolls it back.
 */
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.GoogleAnalytics {
  public class GoogleAnalyticsTransaction : DbTransaction {
    private GoogleAnalyticsConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// Defaults the isolation level to ReadCommitted; the level is only stored and reported here.
    /// </summary>
    public GoogleAnalyticsTransaction(GoogleAnalyticsConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) { }

    public GoogleAnalyticsTransaction(GoogleAnalyticsConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      open = true;
      this.isolationLevel = isolationLevel;
    }
    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }

    public override void Commit() {
      if (!open) {
        throw new InvalidOperationException(DataAccess.ErrorFactory.a("Transaction has already been committed or is not pending"));
      }
      // A null connection skips the call but still ends the transaction.
      if (connection != null) {
        connection.U();
      }
      open = false;
    }

    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(DataAccess.ErrorFactory.a("Transaction has already been committed or is not pending"));
      }
      if (connection != null) {
        connection.n();
      }
      open = false;
    }

    protected override DbConnection DbConnection {
      get { return connection; }
    }

    public new GoogleAnalyticsConnection Connection {
      get { return connection; }
    }

    /// <summary>
    /// Rolls back only when disposing is true, the transaction is still open and a connection
    /// exists; disposing after Commit or Rollback does nothing.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (open) {
          if (Connection != null) {
            Rollback();
          }
        }
      }
    }
  }
}
