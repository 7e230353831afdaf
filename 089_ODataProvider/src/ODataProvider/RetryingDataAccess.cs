/*
 * Wraps another data access and forwards calls to it, signing in before most of them. The
 * transaction and catalog calls authenticate for the Metadata stage, and queries and connection
 * tests for the Query stage. If the inner call throws a ConnectorException that passes the Ix
 * check against ConcurrencyException while the initiate mode is non-zero, the wrapper forces a
 * refresh, authenticates again and repeats the call once. Query results get this object as their
 * next-page watcher so later pages can authenticate again. With no inner access, calls skip
 * forwarding and return a default or do nothing.
 */
namespace ODataProvider;

using EvdeFen.Sql;

internal sealed partial class RetryingDataAccess : OAuthManager, IDataAccess, INextPageWatcher, IRelationalDataAccess {
    /// <summary>
    /// May be null, so each forwarding call checks it first. The retry paths skip that check
    /// because they are reached only after the inner call itself threw.
    /// </summary>
    private IDataAccess inner;
    
    /// <summary>
    /// The connection is handed to the base class, and inner is kept as the target of all
    /// forwarding.
    /// </summary>
    public RetryingDataAccess(IDataConnection connection, IDataAccess inner) : 
            base(connection) {
        this.inner = inner;
    }
    
    /// <summary>
    /// Authenticates for the Metadata stage before reading. With no inner access it reports true,
    /// so auto-commit reads as on.
    /// </summary>
    public bool GetAutoCommit() {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetAutoCommit();
            }
        }
        catch (ConnectorException ex) {
            // A retry happens only when the exception passes the Ix check against
            // ConcurrencyException and the initiate mode is not 0. Any other ConnectorException,
            // or a match while the mode is 0, is rethrown unchanged, and exceptions of other types
            // are not caught here at all.
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                // The steps run in order: refresh, then authenticate for the same Metadata stage
                // as the first attempt, then call inner again outside any try.
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                // The retry signs in again, which refreshes the token, and calls the inner access once
                // more; a second failure is rethrown.
                return this.inner.GetAutoCommit();
            }
            throw;
        }
        // Reached only when inner is null.
        return true;
    }
    
    /// <summary>
    /// Has the same retry shape as GetAutoCommit, but with nothing to return, the write is simply
    /// skipped when inner is null.
    /// </summary>
    public void SetAutoCommit(bool autoCommit) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                this.inner.SetAutoCommit(autoCommit);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                // A failure here propagates out of the catch block, because there is no second
                // retry.
                this.inner.SetAutoCommit(autoCommit);
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// The transaction calls follow the same pattern. With no inner access, begin, commit and
    /// rollback are all silent no-ops.
    /// </summary>
    public void BeginTransaction() {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                this.inner.BeginTransaction();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                this.inner.BeginTransaction();
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// Authenticates for Metadata rather than Query, like the other transaction calls.
    /// </summary>
    public void CommitTransaction() {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                this.inner.CommitTransaction();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                this.inner.CommitTransaction();
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// Retried like commit. A rollback that fails twice with the matching exception passes the
    /// second exception to the caller.
    /// </summary>
    public void RollbackTransaction() {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                this.inner.RollbackTransaction();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                this.inner.RollbackTransaction();
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// Returns the wrapped access itself, so calls made on the result bypass this wrapper's
    /// authentication and retry.
    /// </summary>
    public IDataAccess GetNext() {
        return inner;
    }
    
    /// <summary>
    /// Returns -1 when inner is null; otherwise it returns the inner level, retried once as above.
    /// </summary>
    public int GetIsolationLevel() {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetIsolationLevel();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetIsolationLevel();
            }
            throw;
        }
        return -1;
    }
    
    /// <summary>
    /// The level is passed through unchanged, with no range check here.
    /// </summary>
    public void SetIsolationLevel(int level) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                this.inner.SetIsolationLevel(level);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                this.inner.SetIsolationLevel(level);
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// Forwarded with no authentication and no retry; nothing happens when inner is null.
    /// </summary>
    public void CancelQuery(IDataStatement statement) {
        if ((this.inner != null)) {
            this.inner.CancelQuery(statement);
        }
    }
    
    public void Reset() {
    }
    
    /// <summary>
    /// The metadata lookups authenticate for the Metadata stage and return an empty array, not
    /// null, when inner is null. For example, with no inner access GetCatalogs returns a
    /// CatalogInfo array of length 0.
    /// </summary>
    public CatalogInfo[] GetCatalogs() {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetCatalogs();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetCatalogs();
            }
            throw;
        }
        return new CatalogInfo[0];
    }
    
    /// <summary>
    /// The catalog argument is passed on as given, null included, on both the first attempt and the
    /// retry.
    /// </summary>
    public SchemaInfo[] GetSchemas(string catalog) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetSchemas(catalog);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetSchemas(catalog);
            }
            throw;
        }
        return new SchemaInfo[0];
    }
    
    /// <summary>
    /// All four filters, including the types array, go to the inner access unchanged on both
    /// attempts.
    /// </summary>
    public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetTables(catalog, schema, table, types);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetTables(catalog, schema, table, types);
            }
            throw;
        }
        return new TableInfo[0];
    }
    
    /// <summary>
    /// Follows the same pattern as GetTables and returns an empty ColumnInfo array when inner is
    /// null.
    /// </summary>
    public ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetColumns(catalog, schema, table, column);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetColumns(catalog, schema, table, column);
            }
            throw;
        }
        return new ColumnInfo[0];
    }
    
    /// <summary>
    /// Unlike the other metadata calls, the key lookups neither authenticate nor retry, and they
    /// return null rather than an empty array when inner is null.
    /// </summary>
    public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
        if ((this.inner != null)) {
            return this.inner.GetPrimaryKeys(catalog, schema, table);
        }
        return null;
    }
    
    /// <summary>
    /// The kind value is forwarded unchanged. As with primary keys, null comes back when there is
    /// no inner access.
    /// </summary>
    public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
        if ((this.inner != null)) {
            return this.inner.GetForeignKeys(catalog, schema, table, kind);
        }
        return null;
    }
    
    /// <summary>
    /// Authenticated and retried like the other Metadata calls; returns an empty IndexInfo array
    /// when inner is null.
    /// </summary>
    public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetIndexes(catalog, schema, table);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetIndexes(catalog, schema, table);
            }
            throw;
        }
        return new IndexInfo[0];
    }
    
    /// <summary>
    /// The procedure and function lookups and their parameter lookups all share this pattern. Each
    /// returns an empty array of its own type when inner is null.
    /// </summary>
    public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetProcedures(catalog, schema, procedure);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetProcedures(catalog, schema, procedure);
            }
            throw;
        }
        return new SpInfo[0];
    }
    
    public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetProcedureParameters(catalog, schema, procedure);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetProcedureParameters(catalog, schema, procedure);
            }
            throw;
        }
        return new SpParameterInfo[0];
    }
    
    public SpInfo[] GetFunctions(string catalog, string schema, string function) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetFunctions(catalog, schema, function);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetFunctions(catalog, schema, function);
            }
            throw;
        }
        return new SpInfo[0];
    }
    
    public SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) {
        this.AuthenticateWith(ConnectionStage.Metadata);
        try {
            if ((this.inner != null)) {
                return this.inner.GetFunctionParameters(catalog, schema, function);
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Metadata);
                return this.inner.GetFunctionParameters(catalog, schema, function);
            }
            throw;
        }
        return new SpParameterInfo[0];
    }
    
    /// <summary>
    /// Statement creation and preparation are plain pass-throughs with no authentication, and both
    /// return null when inner is null.
    /// </summary>
    public IDataStatement CreateStatement(SQLQuery query) {
        if ((this.inner != null)) {
            return this.inner.CreateStatement(query);
        }
        return null;
    }
    
    public PreparedResult PrepareQuery(IDataStatement statement) {
        if ((this.inner != null)) {
            return this.inner.PrepareQuery(statement);
        }
        return null;
    }
    
    /// <summary>
    /// Authenticates for the Query stage, then registers this object as next-page watcher on any
    /// non-null result, so its OnNextPage can be reached from that result set. A null result is
    /// returned as it is, without registration.
    /// </summary>
    public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows) {
        this.AuthenticateWith(ConnectionStage.Query);
        try {
            if ((this.inner != null)) {
                IResultSet resultSet = this.inner.ExecuteQuery(statement, parameters, maxRows);
                if ((resultSet != null)) {
                    resultSet.AddNextPageWatcher(this);
                }
                return resultSet;
            }
        }
        catch (ConnectorException ex) {
            // The retried query's result is registered the same way; otherwise this object would
            // not watch its later pages.
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Query);
                IResultSet resultSet = this.inner.ExecuteQuery(statement, parameters, maxRows);
                if ((resultSet != null)) {
                    resultSet.AddNextPageWatcher(this);
                }
                return resultSet;
            }
            throw;
        }
        // Also returns null when inner is null.
        return null;
    }
    
    /// <summary>
    /// Uses the Query stage, so a test goes through the same sign-in as a real query.
    /// </summary>
    public void TestConnection() {
        this.AuthenticateWith(ConnectionStage.Query);
        try {
            if ((this.inner != null)) {
                this.inner.TestConnection();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateWith(ConnectionStage.Query);
                this.inner.TestConnection();
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// Uses AuthenticateIfRequired instead of a fixed stage, both before the first attempt and
    /// before the retry.
    /// </summary>
    public void Connect() {
        this.AuthenticateIfRequired();
        try {
            if ((this.inner != null)) {
                this.inner.Connect();
            }
        }
        catch (ConnectorException ex) {
            if ((StringUtil.Ix(ex, typeof(ConcurrencyException)) 
                        && (this.GetInitiateMode() != 0))) {
                this.ForceRefresh2();
                this.AuthenticateIfRequired();
                this.inner.Connect();
            }
            else {
                throw;
            }
        }
    }
    
    /// <summary>
    /// Makes no authentication call of its own before forwarding.
    /// </summary>
    public void Disconnect() {
        if ((this.inner != null)) {
            this.inner.Disconnect();
        }
    }
    
    /// <summary>
    /// Reached through the registration made in ExecuteQuery. Whether it authenticates again
    /// depends on the Tx check of the _nextpage_ensureoauth setting with true; the state argument
    /// is ignored.
    /// </summary>
    public void OnNextPage(object state) {
        if (StringUtil.Tx(this.GetSetting("_nextpage_ensureoauth"), true)) {
            this.Authenticate();
        }
    }
    
    public void OnPageEnd(PageInfo pageInfo) {
    }
    
    /// <summary>
    /// The relational calls authenticate for the Query stage but are not retried. When inner does
    /// not implement IRelationalDataAccess, including when it is null, they return null.
    /// </summary>
    public IResultSet GetRelationalCatalogs(string filter) {
        this.AuthenticateWith(ConnectionStage.Query);
        if ((this.inner is IRelationalDataAccess)) {
            return ((IRelationalDataAccess)(this.inner)).GetRelationalCatalogs(filter);
        }
        return null;
    }
    
    public IResultSet GetRelationalUsers(string filter) {
        this.AuthenticateWith(ConnectionStage.Query);
        if ((this.inner is IRelationalDataAccess)) {
            return ((IRelationalDataAccess)(this.inner)).GetRelationalUsers(filter);
        }
        return null;
    }
    
    /// <summary>
    /// After authenticating, does nothing if inner lacks the relational interface.
    /// </summary>
    public void ChangeCatalog(string catalog) {
        this.AuthenticateWith(ConnectionStage.Query);
        if ((this.inner is IRelationalDataAccess)) {
            ((IRelationalDataAccess)(this.inner)).ChangeCatalog(catalog);
        }
    }
}
