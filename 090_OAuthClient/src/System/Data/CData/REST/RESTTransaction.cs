using System.Data.Common;

namespace System.Data.CData.REST {
  /// <summary>
  /// Represents an REST database transaction made against a data source.
  /// </summary>
  public class RESTTransaction : DbTransaction {
    /// <summary>
    /// The <see cref="System.Data.CData.REST.RESTConnection"/> object representing the connection to a data source.	
    /// </summary>
    private RESTConnection connection;
    /// <summary>
    /// A Boolean value that shows whether a transaction that has begun has not quit yet.
    /// </summary>
    private bool open;
    /// <summary>
    /// One of the <see cref="System.Data.IsolationLevel"/> values.
    /// </summary>
    private IsolationLevel isolationLevel;

    /// <summary>
    /// Initializes a new instance of the <see cref="RESTTransaction"/> class.
    /// </summary>
    /// <param name="connection">The <see cref="RESTConnection"/> to create an instance of <see cref="RESTTransaction"/> for.</param>
    public RESTTransaction(RESTConnection connection)
      : this(connection, System.Data.IsolationLevel.ReadCommitted) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RESTTransaction"/> class.
    /// </summary>
    /// <param name="connection">The <see cref=" System.Data.CData.REST.RESTConnection"/> 
    /// that represents the connection to a data source.</param>
    /// <param name="isolationLevel">One of the <see cref="System.Data.IsolationLevel"/>values.</param>
    public RESTTransaction(RESTConnection connection, IsolationLevel isolationLevel)
      : base() {
      this.connection = connection;
      // A transaction starts pending. Commit, Rollback and Dispose check this flag so the
      // connection is told about the end of the transaction at most once.
      open = true;
      this.isolationLevel = isolationLevel;
    }

    /// <summary>
    /// Gets the <see cref="System.Data.IsolationLevel"/> for this transaction.
    /// </summary>
    public override IsolationLevel IsolationLevel {
      get {
        return isolationLevel;
      }
    }

    /// <summary>
    /// Commits the database transaction.
    /// </summary>
    public override void Commit() {
      // A second Commit, or a Commit after Rollback, throws rather than silently committing on the
      // connection again.
      if (!open) {
        throw new InvalidOperationException(OAuthClient.ErrorFactory.FormatMessage("Transaction has already been committed or is not pending", Array.Empty<object>()));
      }

      // With a null connection the transaction is still marked finished, so a later Commit or
      // Rollback throws even though nothing was sent.
      if (null != connection)
        connection.CommitTransaction();

      // Cleared only after the connection call returns. If CommitTransaction throws, the
      // transaction stays pending and can still be rolled back or disposed.
      open = false;
    }

    /// <summary>
    /// Rolls back a transaction from a pending state.
    /// </summary>
    public override void Rollback() {
      // Same guard as Commit: a rollback after the transaction has finished throws instead of
      // reaching the connection.
      if (!open) {
        throw new InvalidOperationException(OAuthClient.ErrorFactory.FormatMessage("Transaction has already been committed or is not pending", Array.Empty<object>()));
      }

      if (null != connection)
        connection.RollbackTransaction();

      // Cleared only after the connection call returns. If RollbackTransaction throws, the
      // transaction is still treated as pending.
      open = false;
    }

    /// <summary>
    /// Gets the <see cref="System.Data.CData.REST.RESTConnection"/> object 
    /// associated with the transaction, or a null reference if the transaction 
    /// is no longer valid.
    /// </summary>
    protected override DbConnection DbConnection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Gets the <see cref="System.Data.CData.REST.RESTConnection"/> object 
    /// associated with this instance of the <see cref="System.Data.CData.REST.RESTTransaction"/>.
    /// </summary>
    public RESTConnection Connection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Disposes of the database transaction without committing it. Any changes 
    /// should be rolled back.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // Disposing a pending transaction rolls it back, while disposing one that already finished
      // does nothing. The open check keeps Dispose from reaching Rollback's exception, and the
      // finalizer path (disposing false) never touches the connection.
      if (disposing && open && this.Connection != null) {
        this.Rollback();
      }
    }
  }
}
