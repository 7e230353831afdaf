// The base of the driver's data access layers that stand between the connection and the next
// access (RdsConnection runs the script of a table, CredentialRetryConnection renews the access
// token), written from them: each IDataAccess call goes to the next access unless the layer
// overrides it (the engine's ProxyIDataAccess does that passing); the layer also hears when a
// result proceeds to its next page, and runs the script queries of the connection.
using EvdeFen.Sql;

namespace ODataProvider
{
    internal abstract partial class DataConnectionBase : ProxyIDataAccess
    {
        protected DataConnectionBase(IDataConnection2 connection, IDataAccess next)
            : base((IDataConnection)connection, next)
        {
        }

        /// <summary>The connection that the layer serves.</summary>
        protected internal IDataConnection2 Connection
        {
            get { return (IDataConnection2)_connObj; }
        }

        /// <summary>The next access of the chain.</summary>
        protected internal IDataAccess NextAccess
        {
            get { return _next; }
        }

        protected internal IDataAccess innerConnection
        {
            get { return _next; }
        }

        /// <summary>A result of this access proceeds to its next page; the next layer hears it too.</summary>
        public virtual void OnNextPage(object page)
        {
            INextPageWatcher watcher = _next as INextPageWatcher;
            if (watcher != null)
                watcher.OnNextPage(page);
        }

        /// <summary>Runs a query through a script of the source; a layer without scripts gives it to the next layer.</summary>
        protected virtual IResultSet ExecuteScriptQuery(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int maxRows, string script, ArgumentList arguments)
        {
            DataConnectionBase next = _next as DataConnectionBase;
            if (next != null)
                return next.ExecuteScriptQuery(statement, query, parameters, maxRows, script, arguments);
            return _next.ExecuteQuery(statement, parameters, maxRows);
        }
    }
}
