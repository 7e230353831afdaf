/*
 * Builds and caches session-access objects for secondary connections, each wired to the parent
 * data connection through a DataConnectionAdapter. GetOrCreateConnection derives a key from the
 * type name and every property name/value pair. Under a lock on the cache, it either returns the
 * stored entry for that key or creates an object with CreateConnection, calls Connect on it and
 * stores it. The name-based CreateConnection picks the provider class by testing the provider name
 * against a fixed chain of checks, and SqlServerStandardMetadata takes any name that no check
 * accepts. The DbConnection overload derives a provider name from the runtime connection type,
 * records the connection string and ids in the properties, and hands off to the name-based
 * overload. DisconnectAll disconnects each cached object and then empties the cache.
 */
namespace DataAccess {
    /// <summary>Creates and caches data access objects for secondary connections.</summary>
    internal class ConnectionFactory {
        /// <summary>The parent data connection.</summary>
        protected internal EvdeFen.Sql.IDataConnection connection;

        /// <summary>A collection of cached DataAccess objects keyed by their type and connection properties.</summary>
        private KeyValueMap<string, ISessionAccess> cache = new KeyValueMap<string, ISessionAccess>();

        /// <summary>Initializes a new instance of the class </summary>
        /// <param name="parentConnection">The specified parent connection.</param>
        public ConnectionFactory(EvdeFen.Sql.IDataConnection parentConnection) {
            // The parent is kept for two uses: every adapter built in CreateConnection is attached
            // to it, and the DbConnection overload reads its _userconnection property and its
            // logger.
            this.connection = parentConnection;
        }

        /// <summary>Returns a connected DataAccess object for the provider that's appropriate for the specified connection properties</summary>
        /// <param name="type">The DataAccess class name</param>
        /// <param name="connectionProperties">The connection properties of the secondary data connection.</param>
        /// <returns>A cached or newly created and connected DataAccess object.</returns>
        public ISessionAccess GetOrCreateConnection(string type, ColumnIndex connectionProperties) {
            // The key depends only on the arguments, so it is built before taking the lock.
            // Example: type "T" with the single property host=h gives "T;host='h';" before the
            // final StringUtil.av step.
            string key = BuildCacheKey(type, connectionProperties);
            // The whole check, create, connect and store sequence holds the cache lock, so two
            // callers with the same key cannot both create and connect an object. The cost is that
            // a slow Connect also blocks other callers and DisconnectAll.
            lock (cache) {
                if (cache.ContainsKey(key)) {
                    return cache.J(key);
                }
                // If CreateConnection or Connect throws, the exception leaves the lock before
                // anything is stored, so nothing is cached for the key and the next call tries
                // again from scratch.
                ISessionAccess access = CreateConnection(type, connectionProperties);
                access.Connect();
                // Only objects that have completed Connect reach the cache, which is what
                // DisconnectAll later relies on when it calls Disconnect on each entry.
                cache.x(key, access);
                return access;
            }
        }

        /// <summary>
        /// The checks run in order and the first one that accepts providerName decides the class,
        /// so a name accepted by two checks goes to the earlier one. This method never calls
        /// Connect; only GetOrCreateConnection does that.
        /// </summary>
        public virtual ISessionAccess CreateConnection(string providerName, ColumnIndex connectionProperties) {
            ISessionAccess access;
            // The adapter stores the caller's property collection itself together with the parent
            // connection, so the new access object reads its settings from that same collection.
            EvdeFen.Sql.IDataConnection context = new DataConnectionAdapter(connectionProperties, this.connection);
            if (SqlServerDataAccess.IsSqlServerProvider(providerName)) {
                access = new SqlServerDataAccess(context);
            } else if (OracleSchemaProvider.IsOracleProvider(providerName)) {
                // For Oracle names, storesuppercaseidentifiers is set to "true" only when the
                // caller supplied no value, so an explicit setting is kept. The adapter is then
                // rebuilt over the updated properties before the provider is constructed.
                if (!connectionProperties.ContainsKey("storesuppercaseidentifiers")) {
                    connectionProperties.Y("storesuppercaseidentifiers", "true");
                    context = new DataConnectionAdapter(connectionProperties, this.connection);
                }
                access = new OracleSchemaProvider(context, providerName);
            } else if (SqliteDataAccess.IsSqliteConnectionString(providerName)) {
                access = new SqliteDataAccess(context);
            } else if (MySqlDataAccess.GetConnectionProperty(providerName)) {
                access = new MySqlDataAccess(context);
            } else if (PostgreSqlDataAccess.IsPostgreSqlProvider(providerName)) {
                access = new PostgreSqlDataAccess(context);
            } else if (RedshiftProvider.IsRedshiftName(providerName)) {
                access = new RedshiftProvider(context);
            } else if (Db2Provider.IsDb2ConnectionString(providerName)) {
                access = new Db2Provider(context);
            } else if (Ml.w(providerName)) {
                access = new Ml(context);
            } else if (OdbcProvider.IsOdbcConnection(providerName)) {
                access = new OdbcProvider(context);
            } else if (SqlServerOdbcMetadata.IsSqlServerOdbc(providerName)) {
                access = new SqlServerOdbcMetadata(context);
            } else if (MS.f(providerName)) {
                access = new MS(context);
            } else if (MV.f(providerName)) {
                access = new MV(context);
            } else if (StringUtil.IL(providerName, "System.Data.CData.Snowflake")) {
                access = new SnowflakeAccess(context);
            } else if (SingleStoreProvider.IsSingleStoreName(providerName)) {
                access = new SingleStoreProvider(context);
            } else if (Mg.f(providerName)) {
                access = new Mg(context);
            } else if (SqliteProvider.IsSqliteConnection(providerName)) {
                access = new SqliteProvider(context);
            } else if (MariaDBAccess.MatchesProviderName(providerName)) {
                access = new MariaDBAccess(context);
            } else if (OracleProvider.IsOciDriver(providerName)) {
                access = new OracleProvider(context);
            } else if (SqlServerDataAccess2.IsSupportedConnectionString(providerName)) {
                access = new SqlServerDataAccess2(context);
            } else if (TeradataDataAccess.ParseParameterDirection(providerName)) {
                access = new TeradataDataAccess(context);
            } else if (DatabricksDataAccess.IsDatabricksName(providerName)) {
                access = new DatabricksDataAccess(context);
            } else if (SalesforceDataProvider.IsSalesforceConnection(providerName)) {
                access = new SalesforceDataProvider(context);
            } else if (SynapseDataAccess.IsSynapseProvider(providerName)) {
                access = new SynapseDataAccess(context);
            } else if (Rt.f(providerName)) {
                access = new Rt(context);
            } else if (SqlAnywhereProvider.IsSqlAnywhereName(providerName)) {
                access = new SqlAnywhereProvider(context);
            } else if (KafkaAccess.MatchesProviderName(providerName)) {
                access = new KafkaAccess(context);
            } else if (GoogleBigQueryAccess.MatchesProviderName(providerName)) {
                access = new GoogleBigQueryAccess(context);
            } else if (AlloyDbDataAccess.IsAlloyDbName(providerName)) {
                access = new AlloyDbDataAccess(context);
            } else if (SybaseDataAccess.IsSybaseConnection(providerName)) {
                access = new SybaseDataAccess(context);
            } else if (providerName.StartsWith("System.Data.CData.")) {
                access = new DriverDataAccess(context);
            } else if (MockDataAccess.IsMockConnection(providerName)) {
                // Mock access comes from MockDataAccess.GetOrCreate rather than a constructor,
                // unlike every other branch.
                access = MockDataAccess.GetOrCreate(context);
            } else {
                // Any name that no check accepts falls through to SqlServerStandardMetadata, so an
                // unrecognised provider gets an object instead of an error.
                access = new SqlServerStandardMetadata(context);
            }
            return access;
        }

        /// <summary>
        /// Returns null, after logging at level 2 when a logger exists, in three cases: the
        /// connection string is unreadable or empty, the connection's type name is unreadable or
        /// empty, or no provider name can be derived. Otherwise it writes connectionstring,
        /// userconnectionid and providername into connectionProperties and delegates to the
        /// name-based overload, which returns an object that is neither connected nor cached.
        /// </summary>
        public virtual EvdeFen.Sql.IDataAccess CreateConnection(System.Data.Common.DbConnection dbConnection, ColumnIndex connectionProperties) {
            string connectionString = null;
            string connectionType = null;
            string userConnectionId = this.connection.GetConnectionProperty("_userconnection");
            // A missing user connection id becomes an empty string. The log entry reports an empty
            // connection type because the DbConnection has not been read yet.
            if (StringUtil.IsNullOrEmpty(userConnectionId)) {
                userConnectionId = "";
                connectionType = "";
                if (this.connection != null && this.connection.GetLogger() != null) {
                    this.connection.GetLogger().Log(2, (EvdeFen.Sql.ILogModule)LogEntry2.InfoConnect.WithChannel(userConnectionId).WithPayload("RealDbDataContextFactory"), "Retrieving the userConnectionId is failed. ConnectionType:" + connectionType, System.Array.Empty<object>());
                }
            }
            // Reading the connection string or runtime type can throw. The failure is logged, and
            // any value not yet assigned stays null or empty, which the checks below turn into a
            // null result.
            try {
                connectionString = dbConnection.ConnectionString;
                connectionType = dbConnection.GetType().FullName;
            } catch (System.Exception) {
                if (this.connection != null && this.connection.GetLogger() != null) {
                    this.connection.GetLogger().Log(2, (EvdeFen.Sql.ILogModule)LogEntry2.InfoConnect.WithChannel(userConnectionId).WithPayload("RealDbDataContextFactory"), "Creating the RealDb data context is failed.", System.Array.Empty<object>());
                }
            }
            if (StringUtil.IsNullOrEmpty(connectionString)) {
                if (this.connection != null && this.connection.GetLogger() != null) {
                    this.connection.GetLogger().Log(2, (EvdeFen.Sql.ILogModule)LogEntry2.InfoConnect.WithChannel(userConnectionId).WithPayload("RealDbDataContextFactory"), "The connection string is null or empty.", System.Array.Empty<object>());
                }
                return null;
            }
            if (StringUtil.IsNullOrEmpty(connectionType)) {
                if (this.connection != null && this.connection.GetLogger() != null) {
                    this.connection.GetLogger().Log(2, (EvdeFen.Sql.ILogModule)LogEntry2.InfoConnect.WithChannel(userConnectionId).WithPayload("RealDbDataContextFactory"), "The providerName is not found. Connection Type: " + connectionType, System.Array.Empty<object>());
                }
                return null;
            }
            // The connection string is written before the provider name is resolved, so it stays
            // in the caller's collection even when the method later returns null.
            connectionProperties.Y("connectionstring", connectionString);
            string providerName = null;
            // ProviderNamespaces holds pairs, with a connection type name at the even index and
            // its provider name at the next index, hence the step of 2. Example:
            // "System.Data.SqlClient.SqlConnection" yields "System.Data.SqlClient"; the first pair
            // that StringUtil.Iq matches wins.
            for (int i = 0; i < ProviderNamespaces.Length; i += 2) {
                if (StringUtil.Iq(connectionType, ProviderNamespaces[i])) {
                    providerName = ProviderNamespaces[i + 1];
                    break;
                }
            }
            if (StringUtil.IsNullOrEmpty(providerName)) {
                // For a type not in the table, the provider name is the namespace part:
                // "Vendor.Client.VendorConnection" gives "Vendor.Client". A name with no dot, or
                // whose only dot is at index 0, leaves the provider name empty, so the method
                // returns null.
                int dotIndex = connectionType.LastIndexOf(".");
                if (dotIndex > 0) {
                    providerName = connectionType.Substring(0, dotIndex);
                }
            }
            if (StringUtil.IsNullOrEmpty(providerName)) {
                if (this.connection != null && this.connection.GetLogger() != null) {
                    this.connection.GetLogger().Log(2, (EvdeFen.Sql.ILogModule)LogEntry2.InfoConnect.WithChannel(userConnectionId).WithPayload("RealDbDataContextFactory"), "Retrieving the ProviderName is failed. ConnectionType:" + connectionType, System.Array.Empty<object>());
                }
                return null;
            }
            connectionProperties.Y("userconnectionid", userConnectionId);
            connectionProperties.Y("providername", providerName);
            return CreateConnection(providerName, connectionProperties);
        }

        /// <summary>Disconnects and deletes all the cached data access objects.</summary>
        public void DisconnectAll() {
            // DisconnectAll takes the same lock as GetOrCreateConnection, so no object can be
            // created or stored while the cache is being emptied.
            lock (cache) {
                DictionaryEnumerator keys = cache.R();
                while (keys.XtN()) {
                    string key = (string)keys.XtX();
                    EvdeFen.Sql.IDataAccess access = cache.J(key);
                    // A failing Disconnect is swallowed so that the remaining objects are still
                    // disconnected and the cache is still cleared.
                    try {
                        access.Disconnect();
                    } catch (System.Exception) {
                    }
                }
                // Clearing happens only after the enumeration loop has finished walking the keys.
                cache.Clear();
            }
        }

        /// <summary>Generates a unique string from the specified type and connection properties.</summary>
        /// <param name="type">The DataAccess class name.</param>
        /// <param name="connectionProperties">The connection properties of the secondary data connection.</param>
        /// <returns>The generated unique string from the specified type and connection properties.</returns>
        private static string BuildCacheKey(string type, ColumnIndex connectionProperties) {
            // Key layout: the type, then ";" when both parts are non-empty, then name='value'; for
            // each property in the order StringUtil.MU returns the names, all passed through
            // StringUtil.av. A null or empty type with null properties gives av of an empty
            // string.
            TextBuffer key = new TextBuffer();
            if (!StringUtil.IsNullOrEmpty(type)) {
                key.Append(type);
            }
            TextBuffer properties = new TextBuffer();
            if (connectionProperties != null) {
                ItemList2<string> names = new ItemList2<string>();
                DictionaryEnumerator keys = connectionProperties.C();
                while (keys.XtN()) {
                    names.Add((string)keys.XtX());
                }
                // The names are first collected from the enumerator into a list so they can be
                // passed through StringUtil.MU before the values are appended.
                foreach (string name in StringUtil.MU(names.T())) {
                    properties.Append(name).Append("='").Append((string)connectionProperties.T(name)).Append("';");
                }
            }
            // The separator appears only when both parts exist. A type alone gives "T", and
            // properties alone give "host='h';".
            if (properties.GetLength() > 0) {
                if (key.GetLength() > 0) {
                    key.Append(";");
                }
                key.Append(properties.ToString());
            }
            return StringUtil.av(key.ToString());
        }

        /// <summary>Pairs of connection type names and the provider names they map to.</summary>
        private static readonly string[] ProviderNamespaces = new string[]{"System.Data.SqlClient.SqlConnection", "System.Data.SqlClient", "Microsoft.Data.SqlClient.SqlConnection", "Microsoft.Data.SqlClient", "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client", "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient", "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client", "Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client", "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite", "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL", "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB", "System.Data.CData.AzureSynapse.AzureSynapseConnection", "System.Data.CData.AzureSynapse", "System.Data.CData.AlloyDB.AlloyDBConnection", "System.Data.CData.AlloyDB", "System.Data.CData.SingleStore.SingleStoreConnection", "System.Data.CData.SingleStore", "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL", "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift", "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2", "System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2", "Vertica.Data.VerticaClient.VerticaConnection", "Vertica.Data.VerticaClient", "Sap.Data.SQLAnywhere.SAConnection", "Sap.Data.SQLAnywhere", "System.Data.CData.ApacheKafka.ApacheKafkaConnection", "System.Data.CData.ApacheKafka", "System.Data.CData.GoogleBigQuery.GoogleBigQueryConnection", "System.Data.CData.GoogleBigQuery", "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection"};
    }
}
