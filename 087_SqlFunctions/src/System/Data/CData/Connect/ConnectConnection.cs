using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.ComponentModel;
using System.IO;
using SqlFunctions;
using System.Transactions;
using System.Collections;
using EvdeFen.Sql;

namespace System.Data.CData.Connect
{
    /// <summary>
    /// ConnectConnection objects represent a unique a network connection to a Connect source.
    ///
    /// ## Connection Strings
    /// The ConnectionString property defines the information used to establish a connection to a Connect source. The connection is defined by key-value pairs separated by semicolons: <i>Key</i> = <i>Value</i>;<i>Key</i> = <i>Value</i>;...
    ///
    /// You can create a connection using both standard ADO.NET properties and driver-specific properties. The standard properties supported by all ADO.NET data providers are shown below. The Connect-specific properties are available in the <see cref="ConnectConnectionStringBuilder"/>.
    /// You can use the <see cref="ConnectConnectionStringBuilder"/> class to generate valid connection strings
    /// at runtime. See the Connection String Options section below for more information about the options available to construct a connection string for the Connect ADO.NET Provider.
    /// <list type = "table">
    /// <listheader>
    /// <term>Standard Property</term><description>Description</description>
    /// </listheader>
    /// <item>
    /// <term><see cref="ConnectionString"/></term>
    /// <description>Use this property to provide a semicolon-separated list of connection properties. See <see cref="ConnectConnectionStringBuilder"/> for more information.</description>
    /// </item>
    /// </list>
    ///
    /// ## Connection Lifecycle
    /// The connection object is used to establish a channel for communication between the underlying ADO.NET Provider and Connect. Connections cannot be re-opened once they are closed. Set up the connection, and leave it around as long as necessary, and then call 'close' when finished. If you open and close the connection too often, you may impact performance. Each individual connection to Connect is called a session.
    /// </summary>
    [System.ComponentModel.Designer("System.Data.CData.Connect.ConnectConnectionDesigner, System.Data.CData.Connect.Designer, Version=22.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [System.ComponentModel.ToolboxItem("System.Data.CData.Connect.ConnectConnectionToolboxItem, System.Data.CData.Connect.Designer, Version=22.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class ConnectConnection : AdoConnectionBase, IDbConnection, IDisposable, ICloneable
    {
        static ConnectConnection() {
            licenseManagerLock = new object();
            Localizer.SetCulture("en");
        }

        // internal connection string builder will cache and can be used rather
        // than generate it again from connection string
        internal ConnectConnectionStringBuilder connString;

        // RTK
        #region RTK handling
        string rtk;
        bool rtk_pass;

        private static readonly object licenseManagerLock;
        #endregion

        // current transaction
        ConnectTransaction _transaction;

        /// <summary>
        /// Initializes a new instance of the ConnectConnection class.
        /// </summary>
        public ConnectConnection() : this("") {
        }

        /// <summary>
        /// Initializes a new instance of the ConnectConnection class with the specified ConnectConnectionStringBuilder.
        /// </summary>
        /// <param name="settings">A ConnectConnectionStringBuilder (although a string instance also works since the string type will be automatically cast to ConnectConnectionStringBuilder) that contains connection string settings.</param>
        public ConnectConnection(ConnectConnectionStringBuilder settings) : this(settings.ConnectionString, null) {
        }

        /// <summary>
        /// Initializes a new instance of the ConnectConnection class with the specified ConnectConnectionStringBuilder and runtime license key.
        /// </summary>
        /// <param name="settings">A ConnectConnectionStringBuilder (although a string instance also works since the string type will be automatically cast to ConnectConnectionStringBuilder) that contains connection string settings.</param>
        /// <param name="rtk">The runtime license key.</param>
        public ConnectConnection(ConnectConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
        }

        /// <summary>
        /// Initializes a new instance of the ConnectConnection class with the specified connection string.
        /// </summary>
        public ConnectConnection(string connectionString) : this(connectionString, null) {
        }

        private int daysLeft = -1;

        /// <summary>
        /// Initializes a new instance of the ConnectConnection class using the specified connection string and runtime license key.
        /// </summary>
        public ConnectConnection(string connectionString, string rtk) {
            this.connectionString = connectionString;
            // check for OEM key

            try {
                if (!StringUtil2.IsNullOrEmpty(connectionString) && connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1) {
                    ConnectionStringParser connectionStringParser = new ConnectionStringParser(connectionString);

                    while (true) {
                        IdentifierParts entry = connectionStringParser.ParseNextPair();
                        if (entry == null)
                            break;

                        if (StringUtil2.EqualsIgnoreCase("OEMKey", entry.CatalogName)) {
                            string sOEMKey = entry.TableName;

                            if (sOEMKey == null)
                                break;

                            if (LicenseValidator.IsCallerAllowed(sOEMKey)) {
                                rtk_pass = true;
                                return;
                            }
                            else {
                                if (!StringUtil2.IsNullOrEmpty(innerConnection.GetConnectionProperty("logfile"))) {
                                    try {
                                        LogChannel.Create(innerConnection.GetConnectionProperty("logfile")).LogEvent(0, "Error validating license: " + Environment.StackTrace);
                                    }
                                    catch (Exception) {
                                    }
                                }

                                break;
                            }
                        }

                    }
                }
            }
            catch (Exception) {
            }

            if (rtk != null) {
                this.rtk = rtk;

                LicenseValidator.CheckReserved(15, typeof(ConnectConnection), rtk, ref daysLeft);

                rtk_pass = true;
                return;
            }

        }

        /// <summary>
        /// Occurs when a ConnectConnection event occurs.
        /// </summary>
        /// <remarks>
        /// MIROREL and ADO.NET connections support logging using the Connection.Log event.
        /// Before registering an instance of <see cref="AdoConnectionBase.ConnectionEventHandler">ConnectionEventHandler</see>, turn logging on:<code>
        /// connection.SetConnectionProperty("LogFile", @"C:\cdata.connect.log");
        /// connection.SetConnectionProperty("Verbosity", @"1");
        /// </code>
        /// </remarks>
        public event ConnectionEventHandler Log {
            add { logSink += value; }
            remove {
                logSink -= value; if (logSink == null && innerConnection != null) {
                    innerConnection.SetLogSink(null);
                }
            }
        }

        /// <summary>
        /// Occurs when the schema is built.
        /// This event occurs for each non-composite Table Object in Schema.
        /// </summary>
        public event SyncTransformEventHandler SyncTransformSchema {
            add { transformHandler = Delegate.Combine(transformHandler, value); }
            remove { transformHandler = Delegate.Remove(transformHandler, value); }
        }

        /// <summary>
        /// Gets or sets a Runtime license key that unlocks full product functionality in applications redistributed to customers.
        /// </summary>
        /// <remarks>
        /// You will receive a license file when you obtain a product.
        /// For testing purposes, your license file allows you to evaluate pre-selected development environments.
        /// For example, if you are testing Connect on your development machine, you are entirely covered by your license file.
        /// Once you roll into production or wish to distribute your application to customer machines, you will need to purchase a pre-configured Deployment License and use the RuntimeLicense property to unlock that license in your applications.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Connect")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                else {
                    try {
                        int daysLeft = 0;
                        rtk = LicenseValidator.ReadLicenseInfo(15, typeof(ConnectConnection), ref daysLeft);
                    }
                    catch (Exception) {
                    }
                }

                if (rtk != null)
                    return rtk;

                return "";
            }
            set {

                if (value != null && value.Length > 0)
                    rtk = value;

                if ("-".Equals(value)) {
                    rtk = null;
                }

            }
        }

        /// <summary>
        /// Gets the response indicating whether the runtime license key passes the license key format validation.
        /// </summary>
        public bool CheckRuntimeLicense {
            get {
                switch (LicenseValidator.QueryLicenseCode(15, rtk)) {
                    case 0:
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the internal connection string builder for the connection object.
        /// </summary>
        internal override DbConnectionStringBuilder ConnString {
            get {
                if (connString == null) {
                    ConnectionPool pool = ConnectionPoolManager.GetInstance().FindPool(connectionString);

                    if (pool != null && pool.builder != null) {
                        connString = (ConnectConnectionStringBuilder)pool.builder;
                    }
                    else {
                        connString = new ConnectConnectionStringBuilder(connectionString);
                    }
                }
                else {
                    connString = new ConnectConnectionStringBuilder(connectionString);
                }

                return connString;
            }
        }

        /// <summary>
        /// Gets or sets the string used to connect to a Connect source.
        /// </summary>
        public override string ConnectionString {
            get {
                return ((ConnectConnectionStringBuilder)ConnString).ConnectionString;
            }

            set {
                ValidateConnectionStringModifiable();
                connectionString = value;
            }
        }

        /// <summary>
        /// Gets the underlying Connect connection.  When creating a custom function for the Connect ADO.NET Provider, this property may be accessed from the IFunction implementation in order to retrieve the ConnectConnection object used to make the ADO.NET call.
        /// </summary>
        internal override ProviderConnection2 DataConnection {
            get {
                if (innerConnection == null)
                    Initialize();
                return innerConnection;
            }
        }

        /// <summary>
        /// Gets the time in seconds to wait to establish a connection before terminating the attempt and raising an error (0 = indefinitely).
        /// </summary>
        public override int ConnectionTimeout {
            get {
                return DataConnection.GetTimeoutSeconds();
            }
        }

        /// <summary>
        /// Gets the default database for the ConnectConnection connection.
        /// </summary>
        public override string Database {
            get {
                return DataConnection.GetCatalogName();
            }
        }

        /// <summary>
        /// Gets the default schema for the ConnectConnection connection.
        /// </summary>
        public override string DataSource {
            get {
                return ConnectionDefaults.DataSourceName;
            }
        }

        /// <summary>
        /// Gets the DbProviderFactory for this DbConnection.
        /// </summary>
        protected override DbProviderFactory DbProviderFactory {
            get { return this.ProviderFactory; }
        }

        /// <summary>
        /// Gets an instance of the ConnectProviderFactory class.
        /// </summary>
        public ConnectProviderFactory ProviderFactory {
            get { return ConnectProviderFactory.Instance; }
        }

        /// <summary>
        /// Gets the version of the Connect server.
        /// </summary>
        public override string ServerVersion {
            get {
                // there is no version. Return main version.
                return "22.0.8389.0";
            }
        }

        /// <summary>
        /// Gets a string that describes the connection's current state.
        /// </summary>
        public override ConnectionState State {
            get {
                if ((innerConnection == null) || (!innerConnection.IsOpen())) {
                    return ConnectionState.Closed;
                }
                else
                    return ConnectionState.Open;
            }
        }

        /// <summary>
        /// Starts a database transaction.
        /// </summary> 
        /// <returns>An IDbTransaction object representing the new transaction. </returns>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            return BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Registers an IFunction for the ConnectConnection.
        /// </summary>
        /// <param name="function">The IFunction object being registered.</param>
        public static void RegisterFunction(IFunction function) {
            FunctionResolver.RegisterGlobalFunction(function);
        }

        ///<summary>
        /// Begins a database transaction with the specified isolation level.
        ///</summary>  
        public ConnectTransaction BeginTransaction(IsolationLevel isolationLevel) {
            try {
                // automatically open Connection
                if (State != ConnectionState.Open)
                    Open();

                if (innerConnection.GetBoolOptionFor(DbOptions.SupportTransaction, false)) {
                    innerConnection.SetIsolation((int)isolationLevel);
                    innerConnection.StartTransaction();

                    _transaction = new ConnectTransaction(this, isolationLevel);
                }
                else {
                    _transaction = new ConnectTransaction(this);
                }

            }
            catch (Exception ex) {
                throw ErrorFactory.ConvertException(ex);
            }

            return (_transaction);
        }

        ///<summary>
        /// Enlists in the specified transaction.
        ///</summary>
        ///<param name="transaction">A reference to an existing System.Transactions.Transaction in which to enlist.</param>
        public override void EnlistTransaction(Transaction transaction) {
        }

        /// <summary>
        /// Changes the current database for an open ConnectConnection object.
        /// </summary>
        /// <param name="databaseName">The name of the database to use in place of the current database.</param>
        public override void ChangeDatabase(string databaseName) {
        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        /// <remarks>
        /// This is the preferred method of closing any open connection.
        /// </remarks>
        public override void Close() {
            try {
                if (_transaction != null) {
                    _transaction.Dispose();
                    _transaction = null;
                }

                ConnectionState old = State;

                base.Close();

                if (old != State)
                    OnStateChange(new StateChangeEventArgs(old, State));

            }
            catch (Exception ex) {
                throw ErrorFactory.ConvertException(ex);
            }
        }

        /// <summary>
        /// Creates and returns a ConnectCommand object associated with the ConnectConnection.
        /// </summary>
        /// <returns>A ConnectCommand object.</returns>
        protected override DbCommand CreateDbCommand() {
            return new ConnectCommand("", this);
        }

        /// <summary>
        /// Creates and returns a ConnectCommand object associated with the ConnectConnection.
        /// </summary>
        /// <returns>A ConnectCommand object.</returns>
        public ConnectCommand CreateCommand() {
            return new ConnectCommand("", this);
        }

        /// <summary>
        /// Establishes a connection to a Connect source using the current connection settings.
        /// </summary>
        /// <remarks>
        /// Using the Open method to explicitly open connections is a best practice for any long-running application.
        /// The Open method allows you to optimize performance by controlling the lifetime of one or more connections
        /// rather than relying on implicitly opened and closed connections.
        /// </remarks>
        public override void Open() {
            if (State == ConnectionState.Open)
                return;

            try {
                if (ConnectionPoolManager.GetInstance().FindPool(connectionString) == null) // update initial properties before open if it's the first.
                    InitializeProperties();

                ConnectionState old = State;

                base.Open();

                if (old != State)
                    OnStateChange(new StateChangeEventArgs(old, State));

            }
            catch (ArgumentException) {
                throw;
            }
            catch (System.Data.Common.DbException) {
                throw;
            }
            catch (Exception ex) {
                throw ErrorFactory.ConvertException(ex);
            }
        }


        #region Internal methods
        internal override void Initialize() {
            // initialize properties
            InitializeProperties();

            innerConnection = new DefaultConnectionHolder(ConnectionDefaults.ProviderInfo);
            innerConnection.SetProperties(connectionOptions);
        }

        // when an RTK key is present, validate it
        internal new void GetLastRowValues() {
            if (!rtk_pass) {
                if (!string.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk))
                    rtk = connString.RTK;

                if (string.IsNullOrEmpty(rtk)) {
                    rtk = innerConnection.GetConnectionProperty("rtk");
                }

                string sOEMKey = innerConnection.GetConnectionProperty("OEMKey");

                // check OEMKey
                if (!StringUtil2.IsNullOrEmpty(sOEMKey)) {
                    if (LicenseValidator.IsCallerAllowed(sOEMKey)) {
                        rtk_pass = true;

                        if (StringUtil2.StartsWith(sOEMKey, "DataSync_", false)) {
                            innerConnection.ConnectionIndex = innerConnection.GetIntOption("TrialVersionRowsLimit", innerConnection.ConnectionIndex);
                        }
                    }
                    else {
                        string sLogFile = innerConnection.GetConnectionProperty("logfile");

                        if (!StringUtil2.IsNullOrEmpty(sLogFile)) {
                            try {
                                LogChannel.Create(sLogFile).LogEvent(0, "Error validating license: " + Environment.StackTrace);
                            }
                            catch (Exception) {
                            }
                        }
                    }
                }

                if (!rtk_pass) {
                    try {
                        // use settings
                        LicenseValidator.CheckReserved(15, typeof(ConnectConnection), rtk, ref daysLeft);
                        rtk_pass = true;
                    }
                    catch (Exception ex) {
                        string sLogFile = innerConnection.GetConnectionProperty("logfile");

                        if (!StringUtil2.IsNullOrEmpty(sLogFile)) {
                            try {
                                LogChannel.Create(sLogFile).LogEvent(0, "Error validating license: " + ex.Message);
                            }
                            catch (Exception) {
                            }
                        }

                        throw;
                    }

                }
            }
        }
        #endregion

        #region Custom API
        /// <summary>
        /// Returns a Hashtable representing the last result of a query. If this query contains multiple result sets, the Hashtable represents only the last result set.
        /// </summary>
        /// <returns>The result of a query, as a Hashtable.</returns>
        public System.Collections.Hashtable GetLastResult() {
            return base.GetLastRowValues();
        }


        /// <summary>
        /// Tests a Connect connection using the connection properties specified.
        /// </summary>
        public void TestConnection() {
            TestConnection2();
        }

        /// <summary>
        /// Assigns a connection property.
        /// </summary>
        public void SetConnectionProperty(string name, object value) {
            // do not deal with case sensitive properties
            connectionOptions.Put(StringUtil2.ToUpperInvariant(name), value);
            
            if (innerConnection != null && name.StartsWith("_modify_")) {
                innerConnection.SetConnectionProperty(StringUtil2.ToUpperInvariant(name), string.Concat(value));
            }
        }

        /// <summary>
        /// Returns schema information for the data source of this ConnectConnection.
        /// </summary>
        public override DataTable GetSchema() {
            return GetSchema(SchemaCollections.Tables);
        }

        /// <summary>
        /// Returns schema information for the data source of this ConnectConnection using the specified string for the schema name.
        /// </summary>
        public override DataTable GetSchema(string collection) {
            return GetSchema(collection, null);
        }

        /// <summary>
        /// Returns schema information for the data source of this ConnectConnection using the specified string for the schema name.
        /// </summary>
        public override DataTable GetSchema(string collection, string[] restrictions) {
            try {
                return GetSchema2(collection, restrictions);
            }
            catch (System.Data.Common.DbException) {
                throw;
            }
            catch (Exception ex) {
                throw ErrorFactory.ConvertException(ex);
            }
        }

        /// <summary>
        /// Retrieves the provider configuration in the currently selected API Server's configuration.
        /// </summary>
        public string Config(String config) {
            ConfigEntry ce = new ConfigEntry(config);
            return GetSetConnectionProperty(ce);
        }

        /// <summary>
        /// This method can be used to clear the connection pool for a particular <see cref="ConnectConnection"/> object.
        /// </summary>
        /// <param name="connection">The ConnectConnection to be cleared from the connection pool.</param>
        public static void ClearPool(ConnectConnection connection) {
            if (connection != null) {
                ConnectionPoolManager.GetInstance().ClearPool(connection.connectionString);
            }
        }

        /// <summary>
        /// This method can be used to clear out all connection pools of the ConnectConnection.
        /// </summary>
        public static void ClearAllPools() {
            ConnectionPoolManager.GetInstance().ClearAll();
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Returns a copy of the current instance of the ConnectConnection.
        /// </summary>
        /// <returns>A copy of the current instance of the ConnectConnection.</returns>
        public object Clone() {
            return new ConnectConnection(ConnectionString, rtk);
        }

        #endregion

        #region SchemaDefinition

        /// <summary>
        /// Sets a merged schema definition
        /// </summary>
        public void SetSchemaDefinition(ISchemaDefinition schemaDefinition) {
            if (schemaDefinition == null) {
                innerConnection.SetAuthOptions(null);
            }
            else {
                innerConnection.SetAuthOptions(new SchemaDefinitionAdapter(schemaDefinition));
            }
        }

        /// <summary>
        /// Sets a schema definition by object type
        /// </summary>
        public void SetSchemaDefinition(object schemaDefinition) {
            if (schemaDefinition == null) {
                innerConnection.SetAuthOptions(null);
            }
            else {
                innerConnection.SetAuthOptions(new SchemaMetadataProvider(schemaDefinition));
            }
        }

        #endregion

        #region CustomLogger
        /// <summary>
        /// Sets a custom logger object.
        /// </summary>
        /// <param name="customLogger"> A custom logger object.</param>
        public void SetCustomLogger(object customLogger) {
            customLog = customLogger;
        }
        #endregion

        #region Messaging

        /// <summary>
        /// Gets all SQLWarnings that generated on this ConnectConnection. The SQLWarnings contain the SQLState and Message of all warnings.
        /// </summary>
        /// <returns>A List of SQLWarnings.</returns>
        public List<SQLWarning> GetWarnings() {
            return null;
        }

        /// <summary>
        /// Clears all the warnings for the ConnectConnection object.
        /// </summary>
        public void ClearWarnings()
        {
        }

        #endregion

        #region AWSTokenStoreFactory

        /// <summary>
        /// Sets the AWSTokenStoreFactory for AWSSSO adventured connection.
        /// </summary>
        /// <param name="factory">The token store factory.</param>
        public static void SetTokenStoreFactory(object factory) {
            if (factory == null) {
                throw new ArgumentNullException("Cannot assign null token store factory on connection");
            }

            ProviderConnection2.SetTokenStoreProvider(new ReflectedTokenStoreFactory(factory));
        }

        #endregion

        #region Init
        private void InitializeProperties() {
            ConnectConnectionStringBuilder cs = (ConnectConnectionStringBuilder)ConnString;
			
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("AuthScheme"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("AuthScheme"), cs.AuthScheme.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("BatchSize"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("BatchSize"), cs.BatchSize.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("CallbackURL"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("CallbackURL"), cs.CallbackURL.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ConnectionLifeTime"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ConnectionLifeTime"), cs.ConnectionLifeTime.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("DefaultCatalog"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("DefaultCatalog"), cs.DefaultCatalog.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("DefaultSchema"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("DefaultSchema"), cs.DefaultSchema.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("FirewallPassword"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("FirewallPassword"), cs.FirewallPassword.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("FirewallPort"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("FirewallPort"), cs.FirewallPort.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("FirewallServer"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("FirewallServer"), cs.FirewallServer.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("FirewallType"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("FirewallType"), cs.FirewallType.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("FirewallUser"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("FirewallUser"), cs.FirewallUser.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("InitiateOAuth"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("InitiateOAuth"), cs.InitiateOAuth.ToString());
			}
			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("Logfile"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("Logfile"), cs.Logfile.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("LogModules"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("LogModules"), cs.LogModules.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("MaxLogFileCount"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("MaxLogFileCount"), cs.MaxLogFileCount.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("MaxLogFileSize"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("MaxLogFileSize"), cs.MaxLogFileSize.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("MaxRows"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("MaxRows"), cs.MaxRows.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("OAuthAccessToken"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("OAuthAccessToken"), cs.OAuthAccessToken.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("OAuthRefreshToken"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("OAuthRefreshToken"), cs.OAuthRefreshToken.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("OAuthSettingsLocation"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("OAuthSettingsLocation"), cs.OAuthSettingsLocation.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("Other"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("Other"), cs.Other.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("Password"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("Password"), cs.Password.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("PoolIdleTimeout"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("PoolIdleTimeout"), cs.PoolIdleTimeout.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("PoolMaxSize"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("PoolMaxSize"), cs.PoolMaxSize.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("PoolMinSize"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("PoolMinSize"), cs.PoolMinSize.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("PoolWaitTime"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("PoolWaitTime"), cs.PoolWaitTime.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyAuthScheme"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyAuthScheme"), cs.ProxyAuthScheme.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyAutoDetect"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyAutoDetect"), cs.ProxyAutoDetect.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyExceptions"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyExceptions"), cs.ProxyExceptions.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyPassword"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyPassword"), cs.ProxyPassword.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyPort"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyPort"), cs.ProxyPort.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyServer"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyServer"), cs.ProxyServer.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxySSLType"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxySSLType"), cs.ProxySSLType.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("ProxyUser"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("ProxyUser"), cs.ProxyUser.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("PseudoColumns"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("PseudoColumns"), cs.PseudoColumns.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("QUERYPASSTHROUGH"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey(""), cs.QueryPassthrough.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("RTK"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("RTK"), cs.RTK.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("SSLServerCert"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("SSLServerCert"), cs.SSLServerCert.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("Timeout"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("Timeout"), cs.Timeout.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("URL"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("URL"), cs.URL.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("UseConnectionPooling"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("UseConnectionPooling"), cs.UseConnectionPooling.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("User"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("User"), cs.User.ToString());
			}

			if (!connectionOptions.ContainsKey(StringUtil2.ToUpperInvariant("Verbosity"))) {
                connectionOptions.Put(StringUtil2.NormalizeKey("Verbosity"), cs.Verbosity.ToString());
			}


			foreach (KeyValuePair<string, string> e in cs.UndocumentedProperties) {
                connectionOptions.Put(StringUtil2.NormalizeKey(e.Key), e.Value);
			}
        }
        #endregion
    }
}
