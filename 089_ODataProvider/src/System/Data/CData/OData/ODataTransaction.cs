// The OData driver's transaction; ODataConnection makes it (BeginTransaction,
// with an isolation level when the source supports transactions and without one when it does not)
// and disposes it on Close; the Google Analytics driver (088) holds the same class.
using System.Data.Common;

namespace System.Data.CData.OData {
    /// <summary>
    /// Once committed or rolled back, the transaction cannot be reused; a second Commit or Rollback
    /// throws. A transaction made without an isolation level started nothing at the source, so its
    /// Commit and Rollback only end it.
    /// </summary>
    public sealed class ODataTransaction : DbTransaction {
        private ODataConnection connection;
        private bool open;
        private readonly bool started;
        private IsolationLevel isolationLevel;

        internal ODataTransaction(ODataConnection connection) {
            this.connection = connection;
            this.open = true;
            this.isolationLevel = IsolationLevel.Unspecified;
        }

        internal ODataTransaction(ODataConnection connection, IsolationLevel isolationLevel) : this(connection) {
            this.started = true;
            this.isolationLevel = isolationLevel;
        }

        public override IsolationLevel IsolationLevel {
            get { return isolationLevel; }
        }

        public override void Commit() {
            if (!open)
                throw new InvalidOperationException("Transaction has already been committed or is not pending");
            if (started && connection != null)
                connection.ExecuteCommand();
            open = false;
        }

        public override void Rollback() {
            if (!open)
                throw new InvalidOperationException("Transaction has already been committed or is not pending");
            if (started && connection != null)
                connection.Cancel();
            open = false;
        }

        protected override DbConnection DbConnection {
            get { return connection; }
        }

        public new ODataConnection Connection {
            get { return connection; }
        }

        /// <summary>Disposing a pending transaction rolls it back.</summary>
        protected override void Dispose(bool disposing) {
            if (disposing && open && connection != null)
                Rollback();
        }
    }
}
