/*
 * Wraps another IDataAccess and, before most calls, authenticates through the inherited token
 * manager in either metadata or query mode, then forwards the call to the wrapped object. A
 * forwarded call can throw a ProviderException that contains a WrappedException while
 * GetInitiateMode() is nonzero. In that case the method marks a refresh pending and calls itself
 * again, which repeats the authentication step before forwarding. Result sets returned by
 * ExecuteQuery register this object as their next-page watcher, so later pages can authenticate
 * again. Without a wrapped object, calls return fixed defaults such as true, -1, empty arrays or
 * null.
 */
using EvdeFen.Sql;
namespace DataAccess {
    internal sealed partial class RetryingDataAccess : OAuthTokenManager, IDataAccess, INextPageWatcher, IRelationalDataAccess {
        /// <summary>
        /// The wrapped data access that receives every forwarded call; it may be null, so each
        /// forwarding method checks it before use.
        /// </summary>
        private IDataAccess inner;
        /// <summary>
        /// The connection goes to the token-manager base, which supplies the authentication,
        /// settings and refresh state used below, while the next object becomes the wrapped target.
        /// </summary>
        public RetryingDataAccess(IDataConnection connection, IDataAccess next) : base(connection) {
            inner = next;
        }
        public bool GetAutoCommit() {
            // Transaction, auto-commit, isolation and catalog lookups authenticate in Metadata
            // mode; query execution, connection tests and relational calls use Query mode instead.
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetAutoCommit();
                }
            } catch (ProviderException ex) {
                // Only this combination is retried. For example, a ProviderException wrapping a
                // WrappedException with GetInitiateMode() returning 1 marks a refresh and
                // recurses. The same exception with GetInitiateMode() returning 0, or any other
                // ProviderException, is rethrown unchanged.
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    // The retry is a full recursive call, so it authenticates again and its result
                    // becomes this call's result.
                    return GetAutoCommit();
                }
                throw;
            }
            // Reached only when there is no wrapped object, so auto-commit is reported as on by
            // default.
            return true;
        }
        public void SetAutoCommit(bool autoCommit) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    inner.SetAutoCommit(autoCommit);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    // Because this is a void method, the retry's outcome is not checked here; any
                    // exception from the retry propagates to the caller.
                    SetAutoCommit(autoCommit);
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Transaction control follows the same authenticate, forward and retry pattern, with
        /// nothing done when there is no wrapped object.
        /// </summary>
        public void BeginTransaction() {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    inner.BeginTransaction();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    BeginTransaction();
                } else {
                    throw;
                }
            }
        }
        public void CommitTransaction() {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    inner.CommitTransaction();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    CommitTransaction();
                } else {
                    throw;
                }
            }
        }
        public void RollbackTransaction() {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    inner.RollbackTransaction();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    RollbackTransaction();
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Exposes the wrapped object directly, including a null one, without authenticating.
        /// </summary>
        public IDataAccess GetNext() {
            return inner;
        }
        public int GetIsolationLevel() {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetIsolationLevel();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetIsolationLevel();
                }
                throw;
            }
            // -1 stands for an unknown isolation level when nothing is wrapped.
            return -1;
        }
        public void SetIsolationLevel(int level) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    inner.SetIsolationLevel(level);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    SetIsolationLevel(level);
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Cancellation is forwarded without authenticating first and without the retry handling.
        /// </summary>
        public void CancelQuery(IDataStatement statement) {
            if (inner != null) {
                inner.CancelQuery(statement);
            }
        }
        /// <summary>
        /// Reset has no effect here and is not forwarded to the wrapped object.
        /// </summary>
        public void Reset() {
        }
        public CatalogInfo[] GetCatalogs() {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetCatalogs();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetCatalogs();
                }
                throw;
            }
            // Metadata lookups return an empty array rather than null when nothing is wrapped, so
            // callers can iterate the result without a null check.
            return new CatalogInfo[0];
        }
        public SchemaInfo[] GetSchemas(string catalog) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetSchemas(catalog);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetSchemas(catalog);
                }
                throw;
            }
            return new SchemaInfo[0];
        }
        public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetTables(catalog, schema, table, types);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetTables(catalog, schema, table, types);
                }
                throw;
            }
            return new TableInfo[0];
        }
        public ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetColumns(catalog, schema, table, column);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetColumns(catalog, schema, table, column);
                }
                throw;
            }
            return new ColumnInfo[0];
        }
        /// <summary>
        /// Unlike the other metadata lookups, primary and foreign keys skip authentication and
        /// retry, and they return null rather than an empty array when nothing is wrapped.
        /// </summary>
        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            if (inner != null) {
                return inner.GetPrimaryKeys(catalog, schema, table);
            }
            return null;
        }
        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
            if (inner != null) {
                return inner.GetForeignKeys(catalog, schema, table, keyType);
            }
            return null;
        }
        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetIndexes(catalog, schema, table);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetIndexes(catalog, schema, table);
                }
                throw;
            }
            return new IndexInfo[0];
        }
        public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetProcedures(catalog, schema, procedure);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetProcedures(catalog, schema, procedure);
                }
                throw;
            }
            return new SpInfo[0];
        }
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            AuthenticateWithMode(AuthMode.Metadata);
            try {
                if (inner != null) {
                    return inner.GetProcedureParameters(catalog, schema, procedure);
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    return GetProcedureParameters(catalog, schema, procedure);
                }
                throw;
            }
            return new SpParameterInfo[0];
        }
        /// <summary>
        /// Statement creation and preparation are plain forwards with no authentication or retry,
        /// and they return null when nothing is wrapped.
        /// </summary>
        public IDataStatement CreateStatement(SQLQuery query) {
            if (inner != null) {
                return inner.CreateStatement(query);
            }
            return null;
        }
        public PreparedResult PrepareQuery(IDataStatement statement) {
            if (inner != null) {
                return inner.PrepareQuery(statement);
            }
            return null;
        }
        public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows) {
            // Execution authenticates in Query mode, unlike the metadata calls above.
            AuthenticateWithMode(AuthMode.Query);
            try {
                if (inner != null) {
                    IResultSet result = inner.ExecuteQuery(statement, parameters, maxRows);
                    if (result != null) {
                        // Registering this object lets the result set call OnNextPage as it
                        // fetches later pages, which can authenticate again before the fetch.
                        result.AddNextPageWatcher(this);
                    }
                    return result;
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    // A retry runs the whole query again with the same statement, parameters and
                    // row limit, and it registers the watcher on the new result set.
                    return ExecuteQuery(statement, parameters, maxRows);
                }
                throw;
            }
            return null;
        }
        public void TestConnection() {
            // Used as a connectivity check, so it authenticates in Query mode and retries like a
            // real query.
            AuthenticateWithMode(AuthMode.Query);
            try {
                if (inner != null) {
                    inner.TestConnection();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    TestConnection();
                } else {
                    throw;
                }
            }
        }
        public void Connect() {
            // Connect authenticates through AuthenticateIfNeeded instead of a mode-specific call,
            // but otherwise keeps the same retry rule.
            this.AuthenticateIfNeeded();
            try {
                if (inner != null) {
                    inner.Connect();
                }
            } catch (ProviderException ex) {
                if (StringUtil.ContainsException(ex, typeof(WrappedException)) && GetInitiateMode() != 0) {
                    this.MarkRefreshPending();
                    Connect();
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Disconnect forwards without authenticating or retrying.
        /// </summary>
        public void Disconnect() {
            if (inner != null) {
                inner.Disconnect();
            }
        }
        /// <summary>
        /// Called by result sets that registered this object in ExecuteQuery; the state argument is
        /// not used.
        /// </summary>
        public void OnNextPage(object state) {
            // Authenticates before a page fetch when the _nextpage_ensureoauth setting parses as
            // true, and ParseBool falls back to true as its default. Setting it to false skips
            // authentication for later pages.
            if (StringUtil.ParseBool(GetSetting("_nextpage_ensureoauth"), true)) {
                this.Authenticate();
            }
        }
        /// <summary>
        /// Nothing needs to happen when a page ends.
        /// </summary>
        public void OnPageEnd(PageInfo page) {
        }
        public IResultSet GetRelationalCatalogs(string catalog) {
            AuthenticateWithMode(AuthMode.Query);
            // Relational calls work only when the wrapped object also implements
            // IRelationalDataAccess; otherwise they return null. They authenticate first but have
            // no retry handling.
            if ((object)inner is IRelationalDataAccess) {
                return ((IRelationalDataAccess)(object)inner).GetRelationalCatalogs(catalog);
            }
            return null;
        }
        public IResultSet GetRelationalUsers(string catalog) {
            AuthenticateWithMode(AuthMode.Query);
            if ((object)inner is IRelationalDataAccess) {
                return ((IRelationalDataAccess)(object)inner).GetRelationalUsers(catalog);
            }
            return null;
        }
        /// <summary>
        /// When the wrapped object is not relational, or there is none, the catalog change does
        /// nothing and reports no error.
        /// </summary>
        public void ChangeCatalog(string catalog) {
            AuthenticateWithMode(AuthMode.Query);
            if ((object)inner is IRelationalDataAccess) {
                ((IRelationalDataAccess)(object)inner).ChangeCatalog(catalog);
            }
        }
    }
}
