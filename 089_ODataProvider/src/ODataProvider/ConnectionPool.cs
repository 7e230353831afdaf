using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace ODataProvider
{
    internal class ConnectionPool
    {
        protected internal IDataConnection DataConnection;

        // Used the connection string as the key.
        private KeyValueMap<string, CacheConnection> connections = new KeyValueMap<string, CacheConnection>();

        private static readonly string[] KnownProviders = new string[]
        {
            "System.Data.SqlClient.SqlConnection", "System.Data.SqlClient",
            "Microsoft.Data.SqlClient.SqlConnection", "Microsoft.Data.SqlClient",
            "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client",
            "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient",
            "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client",
            "Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client",
            "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite",
            "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL",
            "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB",
            "System.Data.CData.AzureSynapse.AzureSynapseConnection", "System.Data.CData.AzureSynapse",
            "System.Data.CData.AlloyDB.AlloyDBConnection", "System.Data.CData.AlloyDB",
            "System.Data.CData.SingleStore.SingleStoreConnection", "System.Data.CData.SingleStore",
            "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL",
            "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift",
            "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2",
            "System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2",
            "Vertica.Data.VerticaClient.VerticaConnection", "Vertica.Data.VerticaClient",
            "Sap.Data.SQLAnywhere.SAConnection", "Sap.Data.SQLAnywhere",
            "System.Data.CData.ApacheKafka.ApacheKafkaConnection", "System.Data.CData.ApacheKafka",
            "System.Data.CData.Dynamics365.Dynamics365Connection", "System.Data.CData.Dynamics365",
            "System.Data.CData.CDS.CDSConnection", "System.Data.CData.CDS",
            "System.Data.CData.GoogleBigQuery.GoogleBigQueryConnection", "System.Data.CData.GoogleBigQuery",
            "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection",
        };

        public ConnectionPool(IDataConnection connection)
        {
            DataConnection = connection;
        }

        public CacheConnection GetOrCreateConnection(string providerName, ArgumentList properties)
        {
            string text = ConnectionPool.BuildCacheKey(providerName, properties);
            CacheConnection result;
            lock (this.connections)
            {
                if (this.connections.ContainsKey(text))
                {
                    result = this.connections.Get(text);
                }
                else
                {
                    CacheConnection created = this.CreateConnection(providerName, properties);
                    created.Connect();
                    this.connections.Put(text, created);
                    result = created;
                }
            }
            return result;
        }

        public virtual CacheConnection CreateConnection(string providerName, ArgumentList properties)
        {
            string originalProvider = null;
            string text = (string)properties.Get("connectionstring");
            if (StringUtil.StartsWith(text, "pooling://", true))
            {
                originalProvider = providerName;
                int num = text.IndexOf("/", "pooling://".Length);
                if (num > -1)
                {
                    providerName = StringUtil2.Substring(text, "pooling://".Length, num);
                    text = StringUtil2.Substring(text, num + 1);
                }
                else
                {
                    providerName = StringUtil2.Substring(text, "pooling://".Length);
                }
                properties.Set("connectionstring", text);
            }
            IDataConnection connection = new ConnectionWrapper(properties, DataConnection);
            ChangeCaptureAccess access;
#if CACHE_AUTRES_PILOTES
            if (DefaultSourceAdapter.IsSupportedProvider(providerName))
            {
                access = new DefaultSourceAdapter(connection);
            }
            else
#endif
            if (OracleDatabaseMetadata.IsOracleProvider(providerName))
            {
                if (!properties.ContainsKey("storesuppercaseidentifiers"))
                {
                    properties.Set("storesuppercaseidentifiers", "true");
                    connection = new ConnectionWrapper(properties, this.DataConnection);
                }
                access = new OracleDatabaseMetadata(connection, providerName);
            }
#if CACHE_AUTRES_PILOTES
            else if (FlatFileAdapter.IsSupportedProvider(providerName))
            {
                access = new FlatFileAdapter(connection);
            }
#endif
            else if (DataAccessBase.IsSupportedProvider(providerName))
            {
                access = new DataAccessBase(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (CdcConnection.IsSupportedProvider(providerName))
            {
                access = new CdcConnection(connection);
            }
#endif
            else if (RedshiftDataAccess.IsRedshiftConnection(providerName))
            {
                access = new RedshiftDataAccess(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (ODataAdapter.IsSupportedProvider(providerName))
            {
                access = new ODataAdapter(connection);
            }
            else if (RestAdapter.IsSupportedProvider(providerName))
            {
                access = new RestAdapter(connection);
            }
            else if (SqlRebuildBase.IsSupportedProvider(providerName))
            {
                access = new SqlRebuildBase(connection);
            }
            else if (GoogleSheetsAdapter.IsSupportedProvider(providerName))
            {
                access = new GoogleSheetsAdapter(connection);
            }
            else if (DynamoAdapter.IsSupportedProvider(providerName))
            {
                access = new DynamoAdapter(connection);
            }
            else if (ElasticAdapter.IsSupportedProvider(providerName))
            {
                access = new ElasticAdapter(connection);
            }
#endif
            else if (StringUtil.MatchesPrefix(providerName, "System.Data.CData.Snowflake"))
            {
                access = new SnowflakeDataAccess(connection);
            }
            else if (SingleStoreProvider.IsSingleStoreProvider(providerName))
            {
                access = new SingleStoreProvider(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (HubSpotAdapter.IsSupportedProvider(providerName))
            {
                access = new HubSpotAdapter(connection);
            }
            else if (ZendeskAdapter.IsSupportedProvider(providerName))
            {
                access = new ZendeskAdapter(connection);
            }
            else if (JiraAdapter.IsSupportedProvider(providerName))
            {
                access = new JiraAdapter(connection);
            }
#endif
            else if (OracleConnector.IsOracleOciProvider(providerName))
            {
                access = new OracleConnector(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (StripeAdapter.IsSupportedProvider(providerName))
            {
                access = new StripeAdapter(connection);
            }
            else if (ShopifyAdapter.IsSupportedProvider(providerName))
            {
                access = new ShopifyAdapter(connection);
            }
#endif
            else if (DatabricksDataAccess.IsDatabricksName(providerName))
            {
                access = new DatabricksDataAccess(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (QuickBooksAdapter.IsSupportedProvider(providerName))
            {
                access = new QuickBooksAdapter(connection);
            }
            else if (DynamicsAdapter.IsSupportedProvider(providerName))
            {
                access = new DynamicsAdapter(connection);
            }
#endif
            else if (VerticaDataAccess.IsVerticaProviderName(providerName))
            {
                access = new VerticaDataAccess(connection);
            }
            else if (SqlAnywhereProvider.IsSqlAnywhereProvider(providerName))
            {
                access = new SqlAnywhereProvider(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (AvroAdapter.IsSupportedProvider(providerName))
            {
                access = new AvroAdapter(connection);
            }
            else if (OrcAdapter.IsSupportedProvider(providerName))
            {
                access = new OrcAdapter(connection);
            }
#endif
            else if (AlloyDBDataAccess.IsAlloyDbName(providerName))
            {
                access = new AlloyDBDataAccess(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (ThriftAdapter.IsSupportedProvider(providerName))
            {
                access = new ThriftAdapter(connection);
            }
#endif
            else if (Dynamics365DataAccess.IsDynamics365Provider(providerName))
            {
                access = new Dynamics365DataAccess(connection);
            }
            else if (CdsDataAccess.IsCdsName(providerName))
            {
                access = new CdsDataAccess(connection);
            }
            else if (providerName.StartsWith("System.Data.CData."))
            {
                access = new DriverDataAccess(connection);
            }
#if CACHE_AUTRES_PILOTES
            else if (ParameterizedAdapter.IsSupportedProvider(providerName))
            {
                access = new ParameterizedAdapter(connection, properties);
            }
            else if (LegacyAdapter.IsSupportedProvider(providerName))
            {
                access = LegacyAdapter.Create(connection);
            }
#endif
            else
            {
#if CACHE_AUTRES_PILOTES
                access = new SqlDataAccessBase(connection);
#else
                throw new NotSupportedException(providerName);
#endif
            }
            if (originalProvider != null)
            {
                access.SetOriginalProviderName(originalProvider);
            }
            return access;
        }

        public virtual IDataAccess CreateDataAccess(DbConnection connection, ArgumentList properties)
        {
            string text2 = null;
            string text3 = null;
            string text = this.DataConnection.GetConnectionProperty("_userconnection");
            if (StringUtil.IsNullOrEmpty(text))
            {
                text = "";
                text2 = "";
                if (DataConnection != null && DataConnection.GetLogger() != null)
                {
                    DataConnection.GetLogger().Log(2, LogModules.Default.WithConnection(text).WithSource("RealDbDataContextFactory"),
                        "Retrieving the userConnectionId is failed. ConnectionType:" + text2);
                }
            }

            try
            {
                text3 = connection.ConnectionString;
                text2 = connection.GetType().FullName;
            }
            catch (Exception)
            {
                if (DataConnection != null && DataConnection.GetLogger() != null)
                {
                    DataConnection.GetLogger().Log(2, LogModules.Default.WithConnection(text).WithSource("RealDbDataContextFactory"),
                        "Creating the RealDb data context is failed.");
                }
            }

            if (StringUtil.IsNullOrEmpty(text3))
            {
                if (DataConnection != null && DataConnection.GetLogger() != null)
                {
                    DataConnection.GetLogger().Log(2, LogModules.Default.WithConnection(text).WithSource("RealDbDataContextFactory"),
                        "The connection string is null or empty.");
                }

                return null;
            }

            if (StringUtil.IsNullOrEmpty(text2))
            {
                if (DataConnection != null && DataConnection.GetLogger() != null)
                {
                    DataConnection.GetLogger().Log(2, LogModules.Default.WithConnection(text).WithSource("RealDbDataContextFactory"),
                        "The providerName is not found. Connection Type: " + text2);
                }

                return null;
            }
            
            properties.Set("connectionstring", text3);
            string text4 = null;
            for (int i = 0; i < ConnectionPool.KnownProviders.Length; i += 2)
            {
                if (StringUtil.EqualsIgnoreCase(text2, ConnectionPool.KnownProviders[i]))
                {
                    text4 = ConnectionPool.KnownProviders[i + 1];
                    break;
                }
            }
            if (StringUtil.IsNullOrEmpty(text4))
            {
                int num = text2.LastIndexOf(".");
                if (num > 0)
                {
                    text4 = text2.Substring(0, num);
                }
            }
            if (StringUtil.IsNullOrEmpty(text4))
            {
                if (DataConnection != null && DataConnection.GetLogger() != null)
                {
                    DataConnection.GetLogger().Log(2, LogModules.Default.WithConnection(text).WithSource("RealDbDataContextFactory"),
                        "Retrieving the ProviderName is failed. ConnectionType:" + text2);
                }

                return null;
            }

            properties.Set("userconnectionid", text);
            properties.Set("providername", text4);
            return this.CreateConnection(text4, properties);
        }

        public void DisconnectAll()
        {
            lock (this.connections)
            {
                KeyEnumerator keys = this.connections.GetKeys();
                while (keys.MoveNext())
                {
                    string key = (string)keys.GetCurrent();
                    IDataAccess access = this.connections.Get(key);
                    try
                    {
                        access.Disconnect();
                    }
                    catch (Exception)
                    {
                    }
                }

                this.connections.Clear();
            }
        }

        private static string BuildCacheKey(string providerName, ArgumentList properties)
        {
            SqlStringBuilder key = new SqlStringBuilder();
            if (!StringUtil.IsNullOrEmpty(providerName))
            {
                key.Append(providerName);
            }
            SqlStringBuilder options = new SqlStringBuilder();
            if (properties != null)
            {
                ItemList2<string> names = new ItemList2<string>();
                KeyEnumerator keys = properties.GetKeys();
                while (keys.MoveNext())
                {
                    names.Add((string)keys.GetCurrent());
                }
                foreach (string name in StringUtil.Sort(names.ToArray()))
                {
                    options.Append(name)
                        .Append("='")
                        .Append((string)properties.Get(name))
                        .Append("';");
                }
            }
            if (options.Length() > 0)
            {
                if (key.Length() > 0)
                {
                    key.Append(";");
                }

                key.Append(options.ToString());
            }
            return StringUtil.Normalize(key.ToString());
        }
    }
}
