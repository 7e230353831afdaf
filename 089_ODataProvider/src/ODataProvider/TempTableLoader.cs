// TempTableLoader, the statement handle that the driver's statements hand to a data access's ExecuteQuery
// (the engine's IDataStatement), whose readable twin is 087's CachingStatement: its
// connection and query, a statement id from a process-wide counter, the parameters, time-out, threading flag
// and the connection's QueryPassthrough; Attach gives it the driver statement that runs it (a procedure call
// attaches itself), GetInnerStatement gives that statement back.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class TempTableLoader : IDataStatement {
        private static long statementCounter = -1L;
        private IDataConnection connection;
        private SQLQuery query;
        private QueryParameterCollection parameters;
        private string statementId;
        private int timeout;
        private bool queryPassthrough;
        private bool disableThreading;
        private StatementBase innerStatement;

        public TempTableLoader(IDataConnection connection, SQLQuery query) {
            this.connection = connection;
            this.query = query;
            long id = System.Threading.Interlocked.Increment(ref statementCounter);
            if (id >= int.MaxValue) {
                System.Threading.Interlocked.Exchange(ref statementCounter, 0L);
                id = 0L;
            }
            statementId = id.ToString();
            bool passthrough;
            queryPassthrough = connection != null && bool.TryParse(connection.GetConnectionProperty("QueryPassthrough"), out passthrough) && passthrough;
        }

        public void Attach(StatementBase statement) {
            innerStatement = statement;
        }

        public StatementBase GetInnerStatement() {
            return innerStatement;
        }

        public IDataConnection GetConnection() { return connection; }
        public string GetUserStatementId() { return statementId; }
        public virtual void Close() { }
        public void SetDisableThreading(bool flag) { disableThreading = flag; }
        public bool GetDisableThreading() { return disableThreading; }
        public SQLQuery GetQuery() { return query; }
        public void SetQuery(SQLQuery query) { this.query = query; }
        public QueryParameterCollection GetQueryParameters() { return parameters; }
        public void SetQueryParameters(QueryParameterCollection parameters) { this.parameters = parameters; }
        public int GetTimeout() { return timeout; }
        public void SetTimeout(int timeout) { this.timeout = timeout; }
        public bool GetQueryPassThrough() { return queryPassthrough; }
        public void SetQueryPassThrough(bool value) { queryPassthrough = value; }
    }
}
