/*
 * Forwards IDataAccess calls to the wrapped _next instance, so a subclass can override only the
 * calls it intercepts. The forwarding methods check _next for null first and otherwise fall back
 * to a fixed result. Void calls then do nothing, GetAutoCommit gives true, GetIsolationLevel gives
 * 0, and most metadata getters give empty arrays. GetPrimaryKeys, GetForeignKeys and the
 * statement, prepare and query calls give null instead. Reset is never forwarded, and Close
 * reaches _next only when it implements ISupportClose.
 */
namespace EvdeFen.Sql
{
    /// <summary>
    /// Proxy class that wraps an IDataAccess instance. Override only methods you want to
    /// intercept, the rest will be simply forwarded to overlying IDataAccess.
    /// </summary>
    public abstract class ProxyIDataAccess : IDataAccess, ISupportClose
    {
        /// <summary>
        /// Next layer in the chain, exposed through GetNext; when it is null the defaults below
        /// apply.
        /// </summary>
        protected IDataAccess _next ;
        protected IDataConnection _connObj ;

        /// <summary>
        /// Stores both arguments without checks; a null next turns every forwarding call into its
        /// default.
        /// </summary>
        public ProxyIDataAccess(IDataConnection connection, IDataAccess next)
        {
            _connObj = connection ;
            _next = next ;
        }

        public virtual bool GetAutoCommit()
        {
            return _next == null ? true : _next.GetAutoCommit() ;
        }

        public virtual void SetAutoCommit(bool commitOption)
        {
            if (_next != null) {
                _next.SetAutoCommit(commitOption) ;
            }
        }

        public virtual void BeginTransaction()
        {
            if (_next != null) {
                _next.BeginTransaction() ;
            }
        }

        public virtual void CommitTransaction()
        {
            if (_next != null) {
                _next.CommitTransaction() ;
            }
        }

        public virtual void RollbackTransaction()
        {
            if (_next != null) {
                _next.RollbackTransaction() ;
            }
        }

        public virtual int GetIsolationLevel()
        {
            return _next == null ? 0 : _next.GetIsolationLevel() ;
        }

        public virtual void SetIsolationLevel(int level)
        {
            if (_next != null) {
                _next.SetIsolationLevel(level) ;
            }
        }

        /// <summary>
        /// Empty and not forwarded, so a reset never reaches _next unless a subclass overrides
        /// this.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual CatalogInfo[] GetCatalogs()
        {
            // Empty arrays let callers loop without a null check when there is no next layer.
            return _next == null ? new CatalogInfo[0] : _next.GetCatalogs();
        }

        public virtual SchemaInfo[] GetSchemas(string catalog)
        {
            return _next == null ? new SchemaInfo[0] : _next.GetSchemas(catalog) ;
        }

        public virtual TableInfo[] GetTables(
                string catalog,
                string schema,
                string table,
                string[] types)
        {
            return _next == null ? new TableInfo[0]
                    : _next.GetTables(catalog, schema, table, types);
        }

        public virtual ColumnInfo[] GetColumns(
                string catalog,
                string schema,
                string table,
                string column)
        {
            return _next == null ? new ColumnInfo[0]
                    : _next.GetColumns(catalog, schema, table, column);
        }

        public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            return _next == null ? new IndexInfo[0]
                    : _next.GetIndexes(catalog, schema, table) ;
        }

        public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            // Unlike most metadata getters, this returns null rather than an empty array when
            // there is no next layer, so callers must check for null.
            return _next == null ? null
                    : _next.GetPrimaryKeys(catalog, schema, table) ;
        }

        public virtual ForeignKeyInfo[] GetForeignKeys(
                string catalog,
                string schema,
                string table,
                int keyType)
        {
            // Null without a next layer, as for primary keys.
            return _next == null ? null
                    : _next.GetForeignKeys(catalog, schema, table, keyType) ;
        }

        public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            return _next == null ? new SpInfo[0]
                    : _next.GetProcedures(catalog, schema, procedure) ;
        }

        public virtual SpParameterInfo[] GetProcedureParameters(
                string catalog,
                string schema,
                string procedure)
        {
            return _next == null ? new SpParameterInfo[0]
                    : _next.GetProcedureParameters(catalog, schema, procedure) ;
        }

        public virtual IDataStatement CreateStatement(SQLQuery query)
        {
            // The statement, prepare and query calls all return null when there is no next layer.
            return _next == null ? null : _next.CreateStatement(query);
        }

        public virtual PreparedResult PrepareQuery(IDataStatement statement)
        {
            return _next == null ? null : _next.PrepareQuery(statement);
        }

        public virtual IResultSet ExecuteQuery(
                IDataStatement statement,
                QueryParameterCollection commandParameters,
                int behavior)
        {
            return _next == null ? null
                    : _next.ExecuteQuery(statement, commandParameters, behavior);
        }

        public virtual void TestConnection()
        {
            if (_next != null) {
                _next.TestConnection() ;
            }
        }

        public virtual void Connect()
        {
            if (_next != null) {
                _next.Connect() ;
            }
        }

        public virtual void Disconnect()
        {
            if (_next != null) {
                _next.Disconnect() ;
            }
        }

        /// <summary>
        /// Lets callers walk down the chain of proxies one layer at a time.
        /// </summary>
        public virtual IDataAccess GetNext()
        {
            return _next;
        }

        public virtual void CancelQuery(IDataStatement statement)
        {
            if (_next != null) {
                _next.CancelQuery(statement);
            }
        }

        public virtual void Close()
        {
            // The type test also covers null: a missing _next, or one that does not implement
            // ISupportClose, is not closed.
            if (_next is ISupportClose) {
                ((ISupportClose)_next).Close();
            }
        }
    }
}
