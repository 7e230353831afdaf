/*
 * An ADO.NET connection that keeps its connection string as ConnectionKey and does its work
 * through a lazily created provider session, ProviderConnection. The string is parsed into an
 * ODataConnectionStringBuilder, taken from a pool entry when one exists. Open, Close and
 * BeginTransaction record the state before calling the base class and raise StateChange only when
 * it changes. A runtime key or OEMKey found in the constructor, or later in ValidateLicense, sets
 * rtk_pass, which lets later checks be skipped. Most failures are rethrown through
 * ExceptionMapper.ConvertException so callers see provider exceptions.
 */
namespace System.Data.CData.OData {
    using System;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using global::EvdeFen.Sql;
    using ODataProvider;

    #region ODataConnection

    /// <summary>
    /// Describes a connection to a(n) OData data source.
    /// </summary>
    [System.ComponentModel.Designer("System.Data.CData.OData.ODataConnectionDesigner, System.Data.CData.OData.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [System.ComponentModel.ToolboxItem("System.Data.CData.OData.ODataConnectionToolboxItem, System.Data.CData.OData.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class ODataConnection : AdoConnection, IDbConnection, IDisposable, ICloneable {
        /// <summary>
        /// Cached builder for ConnectionKey; the ConnString getter fills it on first use and
        /// replaces it on each later read.
        /// </summary>
        internal ODataConnectionStringBuilder connString = null;
        /// <summary>
        /// Runtime license key; it can come from the constructor, the RuntimeLicense setter, the
        /// builder's RTK, the session's "rtk" property or LicenseChecker.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Becomes true once a license is accepted; ValidateLicense does nothing while it is true.
        /// </summary>
        private bool rtk_pass;
        /// <summary>
        /// Most recent transaction from BeginTransaction; Close disposes it and clears the
        /// reference.
        /// </summary>
        private ODataTransaction _transaction;
        static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Runs once per process, before any instance exists, so every error built by ErrorBuilder
        /// uses the same language.
        /// </summary>
        static ODataConnection() {
            ErrorBuilder.SetLanguage("en");
        }

        /// <summary>
        /// The event raised when the provider writes log messages.
        /// </summary>
        public event AdoConnection.InfoMessageHandler Log {
            add {
                this.InfoHandler += value;
            }

            remove {
                this.InfoHandler -= value;
                // When the last handler goes, the session's log sink is cleared so the session
                // stops producing log output; this only happens if a session has already been
                // created.
                if (this.InfoHandler == null)
                    if (this.ProviderConnection != null)
                        this.ProviderConnection.SetLogSink(null);
            }
        }
        /// <summary>
        /// The event raised during schema discovery so that the customizations can be applied to the schema.
        /// </summary>
        public event SyncTransformEventHandler SyncTransformSchema {
            add {
                // Delegate.Combine and Delegate.Remove accept a null delegate, so the first add
                // works and removing the last handler sets TransformHandler back to null.
                this.TransformHandler = Delegate.Combine(this.TransformHandler, value);
            }
            remove {
                this.TransformHandler = Delegate.Remove(this.TransformHandler, value);
            }
        }
        /// <summary>
        /// Contains the runtime license key. This can be used to specify the runtime license without needing to have a "licenses.lic" file.
        /// </summary>
        [System.ComponentModel.Category("OData")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            get {
                // A cached non-empty key is returned without asking LicenseChecker again; a null
                // or empty key triggers a lookup.
                if (this.rtk != null && this.rtk.Length > 0)
                    return rtk;
                // Exceptions from the lookup are swallowed, so the getter returns "" instead of
                // throwing when no key can be derived.
                try {
                    int dl = 0;
                    this.rtk = LicenseChecker.GetLicenseStatus(14, typeof(ODataConnection), ref dl);
                } catch (System.Exception) {
                }
                if (this.rtk != null)
                    return this.rtk;
                return "";
            }
            set {
                // A null or empty value is ignored and the current key stays. "-" is non-empty, so
                // it is first stored and then cleared to null by the next check.
                if (value != null && value.Length > 0)
                {
                    this.rtk = value;
                }
                if ("-".Equals(value))
                {
                    this.rtk = null;
                }
            }
        }

        public bool CheckRuntimeLicense {
            get {
                // True only when ValidateKeyCode returns 0 for the key currently held in rtk.
                if (LicenseChecker.ValidateKeyCode(14, this.rtk) == 0)
                {
                    return true;
                }
                return false;
            }
        }

        internal override DbConnectionStringBuilder ConnString {
            get {
                // On first use the pool entry for ConnectionKey is tried, so pooled connections
                // share that entry's builder; without one, ConnectionKey is parsed.
                if (this.connString == null) {
                    ConnectionPoolEntry poolEntry = ConnectionPoolManager.GetInstance().Create(this.ConnectionKey);
                    if (poolEntry != null && poolEntry.ConnectionStringBuilder != null) {
                        this.connString = (ODataConnectionStringBuilder)poolEntry.ConnectionStringBuilder;
                        return this.connString;
                    }
                    this.connString = new ODataConnectionStringBuilder(this.ConnectionKey);
                    return this.connString;
                }
                // Once connString is set, every later read builds a new builder from ConnectionKey
                // instead of reusing the cached one.
                this.connString = new ODataConnectionStringBuilder(this.ConnectionKey);
                return this.connString;
            }
        }

        public override string ConnectionString {
            get {
                // Returns the builder's string, which can differ in form from the raw text stored
                // in ConnectionKey.
                return this.ConnString.ConnectionString;
            }
            set {
                // The open-state check runs before ConnectionKey is replaced; the new text is
                // parsed only when ConnString is next read.
                this.ThrowIfOpen();
                this.ConnectionKey = value;
            }
        }

        /// <summary>
        /// Filled by reference by LicenseChecker.ValidateLicenseKey; it stays -1 until a validation
        /// runs.
        /// </summary>
        private int daysLeft;
        public ODataConnection()
            : this("") {
        }
        public ODataConnection(ODataConnectionStringBuilder settings)
            : this(settings.ConnectionString, null) {
        }

        public ODataConnection(ODataConnectionStringBuilder settings, string rtk)
            : this(settings.ConnectionString, rtk) {
        }
        public ODataConnection(string connectionString)
            : this(connectionString, null) {
        }
        public ODataConnection(string connectionString, string rtk) {
            // -1 marks that no license validation has filled daysLeft yet.
            this.daysLeft = -1;
            this.ConnectionKey = connectionString;
            bool lbFound = false;
            try {
               // The pair scan only runs when "OEMKey" appears somewhere in the string, ignoring
               // case. The whole scan sits inside a catch-all, so parse or logging failures never
               // stop construction.
               if (!StringUtil.IsNullOrEmpty(connectionString) && connectionString.IndexOf("OEMKey", System.StringComparison.CurrentCultureIgnoreCase) > -1) {
                    ConnectionStringParser csm = new ConnectionStringParser(connectionString);
                    ConnectionStringPair pair;
                    while((pair = csm.Next()) != null) {
                        // Only the first pair named OEMKey is used; every branch below leaves the
                        // loop.
                        if (StringUtil.ASCII7BitOnly_IgnoreCaseCompare("OEMKey", pair.Name)) {
                           string oemk = pair.Value;
                           // A null value ends the scan without marking the key as found.
                           if (oemk == null) {
                               break;
                           }
                           lbFound = true;
                           // An authorized OEM key accepts the license and returns at once, so any
                           // rtk argument is ignored.
                           if (LicenseChecker.IsCallerAuthorized(oemk)) {
                               this.rtk_pass = true;
                               return;
                           }
                           else if (!StringUtil.IsNullOrEmpty(this.DataConnection.GetConnectionProperty("logfile"))) {
                               try {
                                   LogWriter.GetTrace(this.DataConnection.GetConnectionProperty("logfile")).Write(0, "Error validating license: " + System.Environment.StackTrace);
                               }
                               catch (System.Exception) {

                               }
                           }
                           break;
                        }
                    }
                }
            }
            catch (System.Exception) { }
            // This runs outside the try, so an exception from ValidateLicenseKey escapes the
            // constructor. With no rtk and no accepted OEM key, rtk_pass stays false and
            // ValidateLicense decides later.
            if (rtk != null) {
                this.rtk = rtk;
                LicenseChecker.ValidateLicenseKey(14, typeof(ODataConnection), rtk, lbFound, ref daysLeft);
                this.rtk_pass = true;
                return;
            }
        }
        internal override ODataConnection2 DataConnection {
            get {
                // The session is created on first access through Initialize, which also fills
                // Properties from the builder.
                if (this.ProviderConnection == null)
                    this.Initialize();
                return this.ProviderConnection;
            }
        }

        /// <summary>
        /// Gets the connection timeout.
        /// </summary>
        public override int ConnectionTimeout {
            get {
                return this.DataConnection.GetTimeout2();
            }
        }
        /// <summary>
        /// Gets the name of the database of the connection.
        /// </summary>
        public override string Database {
            get {
                return this.DataConnection.GetCatalogName();
            }
        }
        /// <summary>
        /// Gets the name of the data source of connected. This will return a constant string value.
        /// </summary>
        public override string DataSource {
            get {
				// Returns ProviderInfo.ProviderName whatever the connection string holds.
				return ProviderInfo.ProviderName;
            }
        }

        /// <summary>
        /// Get the provider instance.
        /// </summary>
        protected override DbProviderFactory DbProviderFactory {
            get {
                return ProviderFactory;
            }
        }

        /// <summary>
        /// Get the provider instance.
        /// </summary>
        public ODataProviderFactory ProviderFactory {
            get {
                return ODataProviderFactory.Instance;
            }
        }

        #region ICloneable

        public object Clone() {
            // Only the connection string and key are copied; open state, handlers, transaction and
            // session are not, so the clone starts closed.
            return new ODataConnection(this.ConnectionString, this.rtk);
        }
        #endregion

        /// <summary>
        /// Returns the build version of the provider.
        /// </summary>
        public override string ServerVersion {
            get {
                // A fixed build string; no server is contacted.
                return "24.0.8973.0";
            }
        }
        /// <summary>
        /// Gets the connection state of the data source.
        /// </summary>
        public override ConnectionState State {
            get {
                // Reports Closed both when no session has been created and when the session says
                // it is not open.
                if (this.ProviderConnection == null || !this.ProviderConnection.IsOpen())
                    return ConnectionState.Closed;
                return ConnectionState.Open;
            }
        }

        #region Connection Management and Actions
        /// <summary>
        /// Starts a database transaction with the specified isolation level.
        /// </summary>
        /// <returns>A DbTransaction that represents the database transaction.</returns>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            // Lets DbConnection.BeginTransaction reach the typed overload below.
            return this.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Registers a function with the provider.
        /// </summary>
        /// <param name="function">The function to register.</param>
        public static void RegisterFunction(IFunction function) {
            // FunctionResolver.AddBuiltIn is a static registration, not tied to any one connection
            // instance.
            FunctionResolver.AddBuiltIn(function);
        }

        /// <summary>
        /// Begins a database transaction.
        /// </summary>
        /// <param name="isolationLevel"></param>
        /// <returns>A DbTransaction that represents the database transaction.</returns>
        public ODataTransaction BeginTransaction(IsolationLevel isolationLevel) {
            try {
                // A closed connection is opened implicitly before a transaction starts.
                if (this.State != ConnectionState.Open) {
                    this.Open();
                }
                // When the session does not report SupportTransaction (false is the default if
                // unset), a transaction object is returned without starting a provider transaction
                // or applying the isolation level.
                if (this.ProviderConnection.GetBoolOption(global::EvdeFen.Sql.DbOptions.SupportTransaction, false))
                {
                    this.ProviderConnection.SetIsolationLevel((int)isolationLevel);
                    this.ProviderConnection.BeginTransaction2();
                    // This replaces any earlier _transaction reference without disposing the
                    // earlier one.
                    this._transaction = new ODataTransaction(this, isolationLevel);
                }
                else
                {
                    this._transaction = new ODataTransaction(this);
                }
            }
            catch (Exception e) {
                throw ExceptionMapper.ConvertException(e);
            }
            return this._transaction;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override void EnlistTransaction(System.Transactions.Transaction transaction) {
            //no-op
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override void ChangeDatabase(string databaseName) {
            //no-op
        }

        /// <summary>
        /// Closes the connection and rolls back any pending transactions.
        /// </summary>
        public override void Close() {
            try {
                // The transaction is disposed before base.Close, while the session may still be
                // open for the rollback.
                if (this._transaction != null) {
                    this._transaction.Dispose();
                    this._transaction = null;
                }
                // The state is captured first so that StateChange fires only when base.Close
                // really changes it; closing an already closed connection raises nothing.
                ConnectionState s = this.State;
                base.Close();
                ConnectionState old_state = s;
                if (old_state != this.State)
                    this.OnStateChange(new StateChangeEventArgs(old_state, this.State));
            }
            catch (Exception e) {
                throw ExceptionMapper.ConvertException(e);
            }
        }

        /// <summary>
        /// Creates a DbCommand object associated with the current connection.
        /// </summary>
        protected override DbCommand CreateDbCommand() {
            // Command text starts empty; the caller sets it before executing.
            return new ODataCommand("", this);
        }

        /// <summary>
        /// Creates a Command object associated with the current connection.
        /// </summary>
        public ODataCommand CreateCommand() {
            return new ODataCommand("", this);
        }
        /// <summary>
        /// Opens the ODataConnection.
        /// </summary>
        public override void Open() {
            // An already open connection returns early, so no StateChange is raised.
            if (this.State == ConnectionState.Open) return;
            try {
                // Properties are built from the builder only when no pool entry exists for
                // ConnectionKey.
                if(ConnectionPoolManager.GetInstance().Create(this.ConnectionKey) == null) {
                    this.InitializeProperties();
                }
                ConnectionState s = this.State;
                base.Open();
                ConnectionState old_state = s;
                if (old_state != this.State)
                    this.OnStateChange(new StateChangeEventArgs(old_state, this.State));
            }
            catch (System.ArgumentException) {
                throw;
            }
            catch (System.Data.Common.DbException) {
                throw;
            }
            catch (Exception e) {
                throw ExceptionMapper.ConvertException(e);
            }
        }

        /// <summary>
        /// Initializes the underlying connection session.
        /// </summary>
        internal override void Initialize() {
            // Properties must be filled before the session is created, since ApplyProperties
            // copies them into it. Calling this again replaces any existing session.
            this.InitializeProperties();
            this.ProviderConnection = new NativeConnectionSession(ProviderInfo.Configuration);
            this.ProviderConnection.ApplyProperties(this.Properties);
        }

        internal void ValidateLicense() {
            // Needs connString and ProviderConnection to be set, since both are dereferenced. Key
            // priority: the existing rtk, then the builder's RTK, then the session's "rtk"
            // property.
            if (!rtk_pass) {
                if (!string.IsNullOrEmpty(this.connString.RTK) && string.IsNullOrEmpty(this.rtk)) {
                    this.rtk = this.connString.RTK;
                }
                if (string.IsNullOrEmpty(this.rtk)) {
                    this.rtk = this.ProviderConnection.GetConnectionProperty("rtk");
                }
                bool lbFound = false;
                // The OEMKey is read from the session's properties here, not from the raw string
                // as in the constructor.
                string oemk = this.ProviderConnection.GetConnectionProperty("OEMKey");
                lbFound = !StringUtil.IsNullOrEmpty(oemk);
                if (lbFound) {
                    if (LicenseChecker.IsCallerAuthorized(oemk)) {
                        this.rtk_pass = true;
                        // For OEM keys with this prefix, defaultTimeout is overwritten with the
                        // integer property read here; its current value is the fallback when the
                        // property is absent.
                        if (StringUtil.StartsWith(oemk, "DataSync_", false)) {
                            this.ProviderConnection.defaultTimeout = this.ProviderConnection.GetIntProperty("TrialVersionRowsLimit", this.ProviderConnection.defaultTimeout);
                        }
                        return;
                    }
                    else {
                        // An OEM key that is not authorized is logged with a stack trace, then
                        // checking falls through to key validation with lbFound set to true.
                        string log = this.ProviderConnection.GetConnectionProperty("logfile");
                        if (!StringUtil.IsNullOrEmpty(log)) {
                            try {
                                LogWriter.GetTrace(log).Write(0, "Error validating license: " + System.Environment.StackTrace);
                            }
                            catch (System.Exception) {
                                
                            }
                        }
                    }
                }

                // Runs when no OEM key was found, or when the found key was not authorized.
                if (!this.rtk_pass) {
                    try {
                        LicenseChecker.ValidateLicenseKey(14, typeof(ODataConnection), rtk, lbFound, ref daysLeft);
                        this.rtk_pass = true;
                    }
                    catch (System.Exception e) {
                        // The failure is written to the log file if one is configured; errors
                        // while logging are ignored.
                        string log = this.ProviderConnection.GetConnectionProperty("logfile");
                        if (!StringUtil.IsNullOrEmpty(log)) {
                            try {
                                LogWriter.GetTrace(log).Write(0, "Error validating license: " + e.Message);
                            }
                            catch (System.Exception) {
                                
                            }
                        }
                        // Rethrows the original exception with its stack trace, so rtk_pass stays
                        // false.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the result of the last executed query, if available from the provider.
        /// </summary>
        public System.Collections.Hashtable GetLastResult() {
            // Returns the values from the base class's GetSchemaValues.
            return this.GetSchemaValues();
        }

        /// <summary>
        /// Tests a connection to the service.
        /// </summary>
        public void TestConnection() {
            this.TestConnection2();
        }
        /// <summary>
        /// Sets connection properties during design time, where it is not permitted to call Open().
        /// </summary>
        public void SetConnectionProperty(string name, object value) {
            // The name is trimmed at the end before it is stored. The "_modify_" prefix test uses
            // the untrimmed name.
            this.Properties.SetMemberProperty(StringUtil.StringTrimEnd(name), value);
            // Only "_modify_" properties are pushed into a session that already exists; the rest
            // reach the session when it is created.
            if (this.ProviderConnection != null & name.StartsWith("_modify_")) { // instance has already been created
                this.ProviderConnection.SetConnectionProperty(StringUtil.StringTrimEnd(name), value + "");
            }
        }

        /// <summary>
        /// Gets the schema metadata for the connection's data source.
        /// </summary>
        /// <returns>The schema metadata.</returns>
        public override DataTable GetSchema() {
            // With no collection named, the list of available metadata collections is returned.
            return GetSchema(SchemaCollections.MetaDataCollections);
        }
        /// <summary>
        /// Gets the schema metadata for the connection's data source.
        /// </summary>
        /// <param name="collection">The schema collection to retrieve.</param>
        /// <returns>The schema metadata.</returns>
        public override DataTable GetSchema(string collection) {
            // Null restrictions mean the collection is not filtered.
            return GetSchema(collection, null);
        }
        /// <summary>
        /// Returns schema information for the data source of this DbConnection using the specified string for the schema name and the specified string array for the restriction values.
        /// </summary>
        /// <param name="collection">The fully-qualified collection name.</param>
        /// <param name="restrictions">An array of values that correspond to columns restricting the result of the schema query in terms of the collection.</param>
        /// <returns>A System.Data.DataTable that contains schema information from the data source.</returns>
        public override System.Data.DataTable GetSchema(string collection, string[] restrictions) {
            try {
                // DbException passes through unchanged; other exceptions are converted so callers
                // catch one family.
                return GetSchema2(collection, restrictions);
            }
            catch (System.Data.Common.DbException) {
                throw;
            }
            catch (System.Exception e) {
                throw ExceptionMapper.ConvertException(e);
            }
        }

        /// <summary>
        /// Handles configuration commands from the user.
        /// </summary>
        /// <param name="config">The user-passed configuration command.</param>
        public string Config(string config) {
            // The raw command is parsed first, then handled by the base class's
            // ConnectionProperty.
            ConfigStringParser c = new ConfigStringParser(config);
            return this.ConnectionProperty(c);
        }

        /// <summary>
        /// Clears the connection pool associated with the connection.
        /// </summary>
        public static void ClearPool(ODataConnection connection) {
            // A null connection is ignored; otherwise only the pool for its ConnectionKey is
            // cleared.
            if (connection != null)
                ConnectionPoolManager.GetInstance().ClearPool(connection.ConnectionKey);
        }
        /// <summary>
        /// Clears all connection pools.
        /// </summary>
        public static void ClearAllPools() {
            ConnectionPoolManager.GetInstance().ClearAll();
        }

        /// <summary>
        /// Uses ProviderConnection directly, not DataConnection, so the session must already exist.
        /// Passing null removes any connection events.
        /// </summary>
        public void SetSchemaDefinition(ISchemaDefinition schemaDefinition) {
            if (schemaDefinition == null) {
                this.ProviderConnection.SetConnectionEvents(null);
            }
            else {
                this.ProviderConnection.SetConnectionEvents(new SchemaDefinitionAdapter(schemaDefinition));
            }
        }

        /// <summary>
        /// Any other object is wrapped in SchemaMetadataProvider. An argument typed as
        /// ISchemaDefinition binds to the overload above.
        /// </summary>
        public void SetSchemaDefinition(object schemaDefinition) {
            if (schemaDefinition == null) {
                this.ProviderConnection.SetConnectionEvents(null);
            }
            else {
                this.ProviderConnection.SetConnectionEvents(new SchemaMetadataProvider(schemaDefinition));
            }
        }

        public void SetCustomLogger(object customLogger) {
            // Stored on the base class as CustomLog.
            this.CustomLog = customLogger;
        }
        #endregion

        public List<global::EvdeFen.Sql.SQLWarning> GetWarnings() {
            // Returns null, not an empty list, so callers must check for null.
            return null;
        }

        public void ClearWarnings() {
        }

        public static void SetTokenStoreFactory(object factory) {
            // The factory is set through ODataConnection2's static setter, not on this instance.
            // Null is rejected before it is wrapped.
            if (factory == null)
                throw new ArgumentNullException("Cannot assign null token store factory on connection");
            ODataConnection2.SetTokenStoreFactory(new TokenStoreFactory(factory));
        }

        public static void SetOAuthTokenRefresh(object refresher) {
            // Like the token store factory, the refresher is set through a static setter on
            // ODataConnection2, and null is rejected.
            if (refresher == null)
                throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
            ODataConnection2.SetOAuthRefresher(new RefreshTokenProxy(refresher));
        }

        private void InitializeProperties() {
            // Reading ConnString here can rebuild the builder from ConnectionKey.
            ODataConnectionStringBuilder bld = (ODataConnectionStringBuilder)this.ConnString;
            // ConnectionOptions is taken from the builder only when unset, so later calls keep the
            // first set.
            if (this.ConnectionOptions == null) {
                this.ConnectionOptions = bld.UserInputProperties;
            }
            bld.PropertyManagerInternal.InitPropsFromBuilderProps(this.Properties);
            // Undocumented builder properties are added after the documented ones, with their keys
            // passed through PadString.
            foreach (KeyValuePair<string, string> pair in bld.UndocumentedProperties) {
                this.Properties.SetMemberProperty(StringUtil.PadString(pair.Key), pair.Value);
            }
        }
    }
    #endregion
}
