// The base of the driver's data access layers that stand between the connection and the next
// access (RdsConnection runs the script of a table, CredentialRetryConnection renews the access
// token): each IDataAccess call goes to the next access unless the layer
// overrides it (the engine's ProxyIDataAccess does that passing); the layer also hears when a
// result proceeds to its next page, and runs the script queries of the connection
// (ExecuteScriptQuery, src/ODataProvider/DataConnectionBase.Statement.cs).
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

        /// <summary>A table's columns asked in the three-argument form (Pdn and DebugLog pass it on so) are the layer's
        /// four-argument ones, which QPP, RdsConnection and CredentialRetryConnection override.</summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return GetColumns(catalog, schema, table, null);
        }

        /// <summary>A result of this access proceeds to its next page; the next layer hears it too.</summary>
        public virtual void OnNextPage(object page)
        {
            INextPageWatcher watcher = _next as INextPageWatcher;
            if (watcher != null)
                watcher.OnNextPage(page);
        }
    }
}
