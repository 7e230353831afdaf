/*
 * Implements an ADO.NET-style connection that adds license checks, connection-pool lookups and
 * property setup on top of DataConnectionBase. Constructors only record the connection string and
 * try to settle licensing early, either through an OEMKey found in the string or an explicitly
 * supplied runtime key; otherwise ValidateLicense decides later. The provider connection in econ
 * is created lazily by Initialize when DataConnection is first read, after InitializeProperties
 * copies the parsed builder's settings into the property manager. Open, Close and BeginTransaction
 * go through the base class and raise StateChange only when State differs before and after the
 * call.
 */
using DataAccess;

namespace System.Data.CData.GoogleAnalytics
{
    using System;
    using System.Data;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.ComponentModel;
    using global::EvdeFen.Sql;

    [Designer("System.Data.CData.GoogleAnalytics.GoogleAnalyticsConnectionDesigner, System.Data.CData.GoogleAnalytics.Designer, Version=23.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [ToolboxItem("System.Data.CData.GoogleAnalytics.GoogleAnalyticsConnectionToolboxItem, System.Data.CData.GoogleAnalytics.Designer, Version=23.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class GoogleAnalyticsConnection : DataConnectionBase, IDbConnection, IDisposable, ICloneable
    {
        /// <summary>
        /// Builder cache filled by ConnString; InitializeProperties reads ConnString, so after
        /// Initialize this field is set, which ValidateLicense relies on.
        /// </summary>
        internal GoogleAnalyticsConnectionStringBuilder connString;

        /// <summary>
        /// Runs once, before any instance or static member is used, setting the culture of Messages
        /// to "en".
        /// </summary>
        static GoogleAnalyticsConnection()
        {
            Messages.SetCulture("en");
        }

        /// <summary>
        /// An empty string skips the OEMKey scan and records no runtime key, so licensing is
        /// settled later in ValidateLicense.
        /// </summary>
        public GoogleAnalyticsConnection() : this("")
        {
        }

        /// <summary>
        /// Only the builder's serialized string is kept, not the builder instance, so ConnString
        /// parses it again later.
        /// </summary>
        public GoogleAnalyticsConnection(GoogleAnalyticsConnectionStringBuilder settings) : this(settings.ConnectionString, null)
        {
        }

        public GoogleAnalyticsConnection(GoogleAnalyticsConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk)
        {
        }

        public GoogleAnalyticsConnection(string connectionString) : this(connectionString, null)
        {
        }

        /// <summary>
        /// Filled by LicenseValidator.Validate through ref; it stays -1 until a validation runs.
        /// </summary>
        private int daysLeft = -1;
        public GoogleAnalyticsConnection(string connectionString, string rtk)
        {
            this.connectionString = connectionString;
            try 
            {
                // Both operands are evaluated because & does not short-circuit; any exception
                // raised during the scan is swallowed by the outer catch, leaving licensing to
                // later checks.
                if (!StringUtil.IsNullOrEmpty(connectionString) & (connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1))
                {
                    ConnectionStringParser lex = new ConnectionStringParser(connectionString);
                    ProviderInfo2 t;
                    // ReadPair returns null when the string is exhausted; only the first OEMKey
                    // pair is acted on, because every branch inside breaks or returns.
                    while ((t = lex.ReadPair()) != null)
                    {
                        if (StringUtil.EqualsIgnoreCase("OEMKey", t.Name))
                        {
                            string k = t.Location;
                            // A null value ends the scan without setting rtk_pass.
                            if (k == null)
                            {
                                break;
                            }
                            // A valid OEM key marks the license as passed and returns at once, so
                            // the rtk argument is ignored in that case.
                            if (LicenseValidator.IsValidOemKey(k))
                            {
                                rtk_pass = true;
                                return;
                            }
                            // Without a configured log file the failure is dropped silently;
                            // otherwise the stack trace is written at level 0 and any logging
                            // error is swallowed.
                            if (StringUtil.IsNullOrEmpty(econ.GetConnectionProperty("logfile")))
                            {
                                break;
                            }
                            try { LogHandle.Peek(econ.GetConnectionProperty("logfile")).Emit(0, "Error validating license: " + Environment.StackTrace); }
                            catch (Exception) { }
                            break;
                        }
                    }
                }
            }
            catch (Exception) { }
            // An explicit runtime key is validated immediately; unlike the OEM path, a failure
            // here is not caught and propagates out of the constructor.
            if (rtk != null)
            {
                this.rtk = rtk;
                LicenseValidator.Validate(13, typeof(GoogleAnalyticsConnection), rtk, ref daysLeft);
                rtk_pass = true;
                return;
            }

        }

        /// <summary>
        /// Hides the base Log event and keeps subscribers in logHandler.
        /// </summary>
        public new event DataConnectionBase.LogEventHandler Log
        {
            add
            {
                logHandler += value;
            }
            remove
            {
                logHandler -= value;
                // When the last subscriber leaves and a provider connection exists, the provider's
                // log sink is set to null.
                if (logHandler == null && econ != null)
                {
                    econ.SetLogSink((IProgressListener)null);
                }
            }
            
        }

        public event SyncTransformEventHandler SyncTransformSchema
        {
            add
            {
                // Delegate.Combine and Remove keep schemaTransformEventHandler a multicast chain;
                // removing the last handler leaves it null.
                schemaTransformEventHandler = (SyncTransformEventHandler)Delegate.Combine(schemaTransformEventHandler, value);
            }
            remove
            {
                schemaTransformEventHandler = (SyncTransformEventHandler)Delegate.Remove(schemaTransformEventHandler, value);
            }
        }
        
        /// <summary>
        /// Runtime key in use; rtk_pass below records that a license check already succeeded, so
        /// ValidateLicense can return at once.
        /// </summary>
        private string rtk = null;
        private bool rtk_pass;
        [global::System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        [global::System.ComponentModel.Category("GoogleAnalytics")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DefaultValue("")]
        public string RuntimeLicense
        {
            get
            {
                // A stored non-empty key is returned directly; otherwise LicenseValidator is asked
                // and any non-null result is cached in rtk, so later reads reuse it.
                if (rtk != null && rtk.Length > 0)
                {
                    return rtk;
                }
                try 
                {
                    int days = 0;
                    rtk = LicenseValidator.GetRuntimeKey(13, typeof(GoogleAnalyticsConnection), ref days);
                }
                catch (Exception) { }
                if (rtk != null)
                {
                    return rtk;
                }
                // Reached when lookup threw or returned null, so callers get an empty string
                // rather than null.
                return "";
            }
            set
            {
                // Null or empty values keep the current key; "-" clears it. Example: assigning "-"
                // first stores "-" in rtk, then the second check resets it to null, so the next
                // get queries LicenseValidator again.
                if (value != null && value.Length > 0)
                {
                    rtk = value;
                }
                if ("-".Equals(value))
                {
                    rtk = null;
                }
            }
        }

        public bool CheckRuntimeLicense
        {
            get
            {
                // A zero code from CheckRuntimeKey means the stored rtk passes; any other code
                // gives false.
                if (0 == LicenseValidator.CheckRuntimeKey(13, rtk))
                {
                    return true;
                }
                return false;
            }
        }

        
        internal override DbConnectionStringBuilder ConnString
        {
            get
            {
                if (connString == null)
                {
                    // On first access, a pool registered under the exact connection string
                    // supplies its builder, and that same builder object is cached rather than a
                    // new one being parsed.
                    ConnectionPool sr = ConnectionPoolManager.GetInstance().GetPool(this.connectionString);
                    if (sr != null && sr.connectionStringBuilder != null)
                    {
                        connString = (GoogleAnalyticsConnectionStringBuilder)sr.connectionStringBuilder;
                        return connString;
                    }
                    connString = new GoogleAnalyticsConnectionStringBuilder(this.connectionString);
                    return connString;
                }
                // Once connString is set, each access parses connectionString into a new builder,
                // so the result follows later ConnectionString assignments.
                connString = new GoogleAnalyticsConnectionStringBuilder(this.connectionString);
                return connString;
            }
        }

        public override string ConnectionString
        {
            get
            {
                // The value comes from the builder, not from the raw stored string.
                return ((GoogleAnalyticsConnectionStringBuilder)ConnString).ConnectionString;
            }
            set
            {
                // ResetConnection runs while the old string is still stored; the new string is not
                // parsed until ConnString is next read.
                ResetConnection();
                this.connectionString = value;
            }
        }

        internal override ProviderConnection DataConnection
        {
            get
            {
                // Reading DataConnection is what creates econ, so ConnectionTimeout and Database
                // build the provider connection even on a connection that was never opened.
                if (econ == null)
                    Initialize();
                return econ;
            }
        }

        public override int ConnectionTimeout
        {
            get
            {
                return DataConnection.GetTimeoutSeconds();
            }
        }

        public override string Database
        {
            get
            {
                return DataConnection.GetCatalogName();
            }
        }

        public override string DataSource
        {
            get
            {
                return ProviderSettings.ProductName;
            }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get
            {
                return ProviderFactory;
            }
        }

        public GoogleAnalyticsProviderFactory ProviderFactory
        {
            get
            {
                return GoogleAnalyticsProviderFactory.Instance;
            }
        }

        public override string ServerVersion
        {
            get
            {
                return "23.0.8839.0";
            }
        }

        public override ConnectionState State
        {
            get
            {
                // Closed both when no provider connection exists yet and when it exists but
                // reports not connected.
                if (econ == null || !econ.IsConnected())
                {
                    return ConnectionState.Closed;
                }
                return ConnectionState.Open;
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Forwards to the typed BeginTransaction so the DbConnection entry point behaves
            // identically.
            return BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Registers a user-defined function for use in queries.
        /// </summary>
        /// <param name="function">Instance of a user-provided implementation of <see cref="IFunction"/></param>
        public static void RegisterFunction(global::EvdeFen.Sql.IFunction function)
        {
            // Static: the function is handed to SqlFunctionResolver.AddGlobalFunction and no
            // instance keeps a reference to it.
            SqlFunctionResolver.AddGlobalFunction(function);
        }

        /// <summary>
        /// Starts a database transaction.
        /// </summary>
        /// <param name="isolationLevel">Specifies the transaction locking behavior for the connection.</param>
        /// <returns>A <see cref="GoogleAnalyticsTransaction"/> object representing the new transaction.</returns>
        public GoogleAnalyticsTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                // Opens first when needed, so a transaction can be begun on a closed connection.
                if (State != ConnectionState.Open)
                    Open();
                // Only when the provider reports SupportTransaction, defaulting to false, are the
                // isolation level passed down and a provider transaction started; otherwise a
                // transaction object is created without calling the provider.
                if (econ.GetBoolOption(DbOptions.SupportTransaction, false))
                {
                    econ.SetIsolationLevel((int)isolationLevel);
                    econ.BeginTransaction();
                    _transaction = new GoogleAnalyticsTransaction(this, isolationLevel);
                }
                else
                {
                    _transaction = new GoogleAnalyticsTransaction(this);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one from Open, is rewrapped by ExceptionFactory.
                throw ExceptionFactory.Wrap(ex);
            }
            return _transaction;
        }

        public override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
        }

        public override void ChangeDatabase(string databaseName)
        {
        }

        /// <summary>
        /// Releases the connection.
        /// </summary>
        public override void Close()
        {
            try
            {
                // The transaction is disposed and cleared before the base close, so the next
                // BeginTransaction starts from null.
                if (this._transaction != null)
                {
                    this._transaction.Dispose();
                    this._transaction = null;
                }
                // State is sampled before and after base.Close, so StateChange fires only on a
                // real transition; closing an already closed connection raises nothing.
                ConnectionState state = this.State;
                base.Close();
                if (state != this.State)
                {
                    this.OnStateChange(new StateChangeEventArgs(state, this.State));
                }
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.Wrap(ex);
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            // Commands start with empty text and are bound to this connection.
            return new GoogleAnalyticsCommand("", this);
        }

        public GoogleAnalyticsCommand CreateCommand()
        {
            return new GoogleAnalyticsCommand("", this);
        }

        public override void Open()
        {

            // An open connection returns without re-reading properties or raising events.
            if (this.State == ConnectionState.Open)
                return;
            try
            {
                // Properties are copied from the builder only when no pool exists for this exact
                // string; a pooled string skips this step.
                if (ConnectionPoolManager.GetInstance().GetPool(this.connectionString) == null)
                {
                    InitializeProperties();
                }

                ConnectionState state = this.State;
                base.Open();
                if (state != this.State)
                {
                    this.OnStateChange(new StateChangeEventArgs(state, this.State));
                }
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DbException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.Wrap(ex);
            }
        }

        internal override void Initialize()
        {
            // InitializeProperties runs first so the new provider connection is configured from a
            // filled property manager; ProviderSettings.EditionName selects what is passed to the
            // Sql constructor.
            InitializeProperties();
            econ = new DataAccess.Sql(ProviderSettings.EditionName);
            econ.Configure(PropertyManagerInternal);
        }

        /// <summary>
        /// Requires econ and connString, both set by Initialize. The runtime key is taken from an
        /// already stored rtk, then the builder's RTK, then the provider's rtk property; a valid
        /// OEM key skips the runtime-key check entirely.
        /// </summary>
        internal void ValidateLicense()
        {
            if (rtk_pass)
            {
                return;
            }
            if ((!string.IsNullOrEmpty(connString.RTK)) && string.IsNullOrEmpty(rtk))
            {
                rtk = connString.RTK;
            }
            if (string.IsNullOrEmpty(rtk))
            {
                rtk = econ.GetConnectionProperty("rtk");
            }
            string key = econ.GetConnectionProperty("OEMKey");
            if (!StringUtil.IsNullOrEmpty(key))
            {
                if (LicenseValidator.IsValidOemKey(key))
                {
                    rtk_pass = true;
                    // For OEM keys starting with DataSync_, connectionIndex is replaced by the
                    // TrialVersionRowsLimit setting, which falls back to the current value.
                    if (StringUtil.StartsWith(key, "DataSync_", false))
                    {
                        econ.connectionIndex = econ.GetIntSetting("TrialVersionRowsLimit", econ.connectionIndex);
                    }
                }
                else
                {
                    // An invalid OEM key is only logged; control falls through to the runtime-key
                    // check below.
                    string file = econ.GetConnectionProperty("logfile");
                    if (!StringUtil.IsNullOrEmpty(file))
                    {
                        try { LogHandle.Peek(file).Emit(0, "Error validating license: " + Environment.StackTrace); }
                        catch (Exception) { }
                    }
                }
            }
            if (!rtk_pass)
            {
                try
                {
                    // On failure the message is logged and the exception rethrown unchanged;
                    // rtk_pass stays false, so the next call validates again.
                    LicenseValidator.Validate(13, typeof(GoogleAnalyticsConnection), rtk, ref daysLeft);
                    rtk_pass = true;
                }
                catch (Exception ex)
                {
                    string file = econ.GetConnectionProperty("logfile");
                    if (!StringUtil.IsNullOrEmpty(file))
                    {
                        try { LogHandle.Peek(file).Emit(0, "Error validating license: " + ex.Message); }
                        catch (Exception) { }
                    }
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Returns the last result set from the batch execution of <see cref="GoogleAnalyticsCommand"/>.
        /// </summary>
        /// <returns>The result set of the last statement of batches that the data provider executed.</returns>
        public Hashtable GetLastResult()
        {
            return GetLastResultInternal();
        }

        /// <summary>
        /// Checks if the connection can successfully connect.
        /// </summary>
        public void TestConnection()
        {
            TestConnectionInternal();
        }

        /// <summary> Sets a connection property's value. </summary>
        /// <param name="name">The connection property's name.</param>
        /// <param name="value">The value the given connection property will be assigned.</param>
        public void SetConnectionProperty(string name, object value)
        {
            // The name is normalized by ToPropertyName before storing. Only names beginning with
            // _modify_ are also pushed to an existing provider connection, converted by
            // string.Concat; for example, value 5 becomes "5". Other names stay in the property
            // manager that Initialize passes to Configure.
            PropertyManagerInternal.Y(StringUtil.ToPropertyName(name), value);
            if (econ != null & name.StartsWith("_modify_"))
            {
                econ.SetConnectionProperty(StringUtil.ToPropertyName(name), string.Concat(value));
            }
        }

        public override DataTable GetSchema()
        {
            // No argument means the MetaDataCollections collection.
            return GetSchema(SchemaCollectionNames.MetaDataCollections);
        }

        public override DataTable GetSchema(string collection)
        {
            return GetSchema(collection, null);
        }

        public override DataTable GetSchema(string collection, string[] restrictions)
        {
            try
            {
                // DbException passes through unchanged; any other exception is wrapped.
                return GetSchemaInternal(collection, restrictions);
            }
            catch (DbException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.Wrap(ex);
            }
        }
        
        /// <summary>
        /// Configures the connection using the given semicolon-separated list of properties in the form "Key=Value;Key=Value;...".
        /// </summary>
        /// <param name="config">List of semicolon-separated properties to set.</param>
        public string Config(string config)
        {
            // Parses the semicolon-separated string and returns whatever ApplyConfiguration
            // reports.
            ConfigurationReader cb = new ConfigurationReader(config);
            return ApplyConfiguration(cb);
        }

        /// <summary>
        /// Explicitly clears the connection pool associated with the given connection.
        /// </summary>
        /// <param name="connection">The connection associated with the connection pool to be cleared.</param>
        public static void ClearPool(GoogleAnalyticsConnection connection)
        {
            // A null connection is ignored; pools are keyed by the raw connection string, so only
            // the pool for the identical string is cleared.
            if (connection != null)
            {
                ConnectionPoolManager.GetInstance().ClearPool(connection.connectionString);
            }
        }

        /// <summary>
        /// Explicitly clears the entire connection pool (all connections).
        /// </summary>
        public static void ClearAllPools()
        {
            ConnectionPoolManager.GetInstance().ClearAll();
        }

        public object Clone() 
        { 
            // The clone receives the builder's ConnectionString and the current rtk; a non-null
            // rtk is validated again in the new instance's constructor, while econ and the
            // transaction are not carried over.
            return new GoogleAnalyticsConnection(ConnectionString, rtk); 
        }

        /// <summary>
        /// Sets the schema definition to be used by SELECT queries.
        /// </summary>
        /// <param name="schemaDefinition"> Instance of a user-provided implementation of <see cref="ISchemaDefinition"/>.</param>
        public void SetSchemaDefinition(ISchemaDefinition schemaDefinition)
        {
            // Uses econ directly, so DataConnection or Open must have created it first; null
            // clears the context state.
            if (schemaDefinition == null)
            {
                econ.SetContextState(null);
                return;
            }
            econ.SetContextState(new SchemaDefinitionAdapter(schemaDefinition));
        }

        public void SetSchemaDefinition(object schemaDefinition)
        {
            if (schemaDefinition == null)
            {
                econ.SetContextState(null);
                return;
            }
            // An untyped object is wrapped in SchemaProvider rather than SchemaDefinitionAdapter.
            econ.SetContextState(new SchemaProvider(schemaDefinition));
        }

        public void SetCustomLogger(object customLogger)
        {
            // Only stored here; nothing is passed to econ.
            this.customLogger = customLogger;
        }

        public List<global::EvdeFen.Sql.SQLWarning> GetWarnings()
        {
            return null;
        }

        public void ClearWarnings()
        { }

        public static void SetTokenStoreFactory(object factory)
        {
            // Null is rejected; the wrapped factory becomes a static default on
            // ProviderConnection, not a per-connection setting.
            if (factory == null)
            {
                throw new ArgumentNullException("Cannot assign null token store factory on connection");
            }
            ProviderConnection.SetDefaultTokenStore(new TokenStoreFactory2(factory));
        }

        #region Private Fields

        private GoogleAnalyticsTransaction _transaction;
        private static readonly object licenseManagerLock = new object();
        #endregion

        private void InitializeProperties()
        {
            // Reading ConnString here fetches or parses the builder and caches it in connString.
            GoogleAnalyticsConnectionStringBuilder connectionStringConfig = (GoogleAnalyticsConnectionStringBuilder)ConnString;
            // User input properties are captured only once; later calls keep the first set even
            // after the connection string changes.
            if (userProperties == null)
            {
                userProperties = connectionStringConfig.UserInputProperties;
            }
            // Documented properties are copied first, then each undocumented pair is stored under
            // the name produced by ToUndocumentedPropertyName.
            connectionStringConfig.PropertyManagerInternal.CopyTo(PropertyManagerInternal);
            foreach (KeyValuePair<string, string> pair in connectionStringConfig.UndocumentedProperties)
            {
                PropertyManagerInternal.Y(StringUtil.ToUndocumentedPropertyName(pair.Key), pair.Value);
            }
        }
    }
}
