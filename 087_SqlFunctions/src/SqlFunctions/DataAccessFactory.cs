/*
 * Builds and caches per-provider data access objects. GetOrCreateDataAccess derives a key from the
 * provider name and properties. Under a lock it either returns the cached object or creates,
 * connects and stores a new one. DisconnectAll disconnects and empties that cache.
 * CreateDataAccess picks the implementation through an ordered chain of provider-name checks. The
 * DbConnection overload first derives the provider name and connection string from a live
 * connection. Each created object gets a new ProviderConnection over the properties and the parent
 * Connection.
 */
using EvdeFen.Sql;
using SqlFunctions;
using System;
using System.Data.Common;

namespace SqlFunctions
{
internal class DataAccessFactory
{
	/// <summary>
	/// Flat list of pairs: each even index holds a connection type's full name, and the next index
	/// holds the provider name it maps to. The lookup loop therefore steps by two.
	/// </summary>
	private static readonly string[] ConnectionTypeProviders = new string[36]
	{
		"System.Data.SqlClient.SqlConnection", "System.Data.SqlClient", "Microsoft.Data.SqlClient.SqlConnection", "Microsoft.Data.SqlClient", "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client", "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient", "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client",
		"Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client", "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite", "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL", "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB", "System.Data.CData.AzureSynapse.AzureSynapseConnection", "System.Data.CData.AzureSynapse",
		"System.Data.CData.SingleStore.SingleStoreConnection", "System.Data.CData.SingleStore", "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL", "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift", "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2", "System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2",
		"Vertica.Data.VerticaClient.VerticaConnection", "Vertica.Data.VerticaClient", "Sap.Data.SQLAnywhere.SAConnection", "Sap.Data.SQLAnywhere", "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection"
	};

	/// <summary>
	/// Parent connection given to every ProviderConnection; it also supplies the logger and the
	/// _userconnection property.
	/// </summary>
	protected internal IDataConnection Connection;

	/// <summary>
	/// Keyed by BuildCacheKey and locked on itself for every access, so creating, connecting and
	/// disconnecting entries never overlap.
	/// </summary>
	private TypedHashtable<string, CacheConnection> dataAccessCache = new TypedHashtable<string, CacheConnection>();

	public DataAccessFactory(IDataConnection connection)
	{
		Connection = connection;
	}

	public CacheConnection GetOrCreateDataAccess(string providerName, SynchronizedHashtable properties)
	{
		string key = BuildCacheKey(providerName, properties);
		lock (dataAccessCache)
		{
			if (dataAccessCache.ContainsKey(key))
			{
				return dataAccessCache.Get(key);
			}
			CacheConnection dataAccess = this.CreateDataAccess(providerName, properties);
			// Connect runs before the object is stored. If it throws, nothing is cached and the
			// next call tries again.
			dataAccess.Connect();
			dataAccessCache.Put(key, dataAccess);
			return dataAccess;
		}
	}

	public virtual CacheConnection CreateDataAccess(string providerName, SynchronizedHashtable properties)
	{
		IDataConnection dataConnection = new ProviderConnection(properties, Connection);
		CacheConnection result;
		// Checks run in order and the first match wins. The System.Data.CData. prefix check
		// follows all specific checks, so a specific check that accepts a name is the one used.
		// The test check and the GenericMetaDataProvider fallback come last.
		if (SqlServerDataAccess.IsSqlServerProvider(providerName))
		{
			result = new SqlServerDataAccess(dataConnection);
		}
		else if (OracleConnector.IsOracleProvider(providerName))
		{
			// Sets storesuppercaseidentifiers to true unless the caller supplied it. This modifies
			// the caller's own properties table, and a new ProviderConnection is then built over
			// it.
			if (!properties.ContainsKey("storesuppercaseidentifiers"))
			{
				properties.Put("storesuppercaseidentifiers", "true");
				dataConnection = new ProviderConnection(properties, Connection);
			}
			result = new OracleConnector(dataConnection, providerName);
		}
		else if (SqliteMetadataProvider.NormalizeIdentifier(providerName))
		{
			result = new SqliteMetadataProvider(dataConnection);
		}
		else if (MySqlDataAccess.IsMySqlProvider(providerName))
		{
			result = new MySqlDataAccess(dataConnection);
		}
		else if (PostgreSqlProvider.IsProviderName(providerName))
		{
			result = new PostgreSqlProvider(dataConnection);
		}
		else if (RedshiftMetadata.IsRedshiftConnection(providerName))
		{
			result = new RedshiftMetadata(dataConnection);
		}
		else if (Db2DataContext.IsDb2Name(providerName))
		{
			result = new Db2DataContext(dataConnection);
		}
		else if (Db2MetadataAdapter.IsDb2ProviderName(providerName))
		{
			result = new Db2MetadataAdapter(dataConnection);
		}
		else if (OdbcDialect.CreateException(providerName))
		{
			result = new OdbcDialect(dataConnection);
		}
		else if (SqlServerMetaDataProvider.GetParameterDirection(providerName))
		{
			result = new SqlServerMetaDataProvider(dataConnection);
		}
		else if (FileMakerDialect.IsFileMakerProvider(providerName))
		{
			result = new FileMakerDialect(dataConnection);
		}
		else if (FirebirdDialect.CreateException(providerName))
		{
			result = new FirebirdDialect(dataConnection);
		}
		else if (StringUtil2.cF(providerName, "System.Data.CData.Snowflake"))
		{
			result = new OracleCdcDestination(dataConnection);
		}
		else if (SingleStoreProvider.GetParameterDirection(providerName))
		{
			result = new SingleStoreProvider(dataConnection);
		}
		else if (SqliteDialect.IsSqliteProvider(providerName))
		{
			result = new SqliteDialect(dataConnection);
		}
		else if (SqliteDatabaseProvider.IsSqliteName(providerName))
		{
			result = new SqliteDatabaseProvider(dataConnection);
		}
		else if (MariaDbDataAccess.CreateException(providerName))
		{
			result = new MariaDbDataAccess(dataConnection);
		}
		else if (OracleDatabase.IsOracleProvider(providerName))
		{
			result = new OracleDatabase(dataConnection);
		}
		else if (SqlServerDataProvider.IsSqlProviderName(providerName))
		{
			result = new SqlServerDataProvider(dataConnection);
		}
		else if (TeradataProvider.IsTeradataProvider(providerName))
		{
			result = new TeradataProvider(dataConnection);
		}
		else if (DatabricksDataAccess.IsDatabricksProvider(providerName))
		{
			result = new DatabricksDataAccess(dataConnection);
		}
		else if (SynapseProvider.IsSynapseProvider(providerName))
		{
			result = new SynapseProvider(dataConnection);
		}
		else if (VerticaMetadataProvider.IsVerticaProvider(providerName))
		{
			result = new VerticaMetadataProvider(dataConnection);
		}
		else if (SqlAnywhereProvider.IsSqlAnywhereProvider(providerName))
		{
			result = new SqlAnywhereProvider(dataConnection);
		}
		else if (providerName.StartsWith("System.Data.CData."))
		{
			result = new ReplicationDataAccess(dataConnection);
		}
		else if (MockMetaDataProvider.IsTestConnection(providerName))
		{
			result = MockMetaDataProvider.GetOrCreateForConnection(dataConnection);
		}
		else
		{
			result = new GenericMetaDataProvider(dataConnection);
		}
		return result;
	}

	public virtual IDataAccess CreateDataAccess(DbConnection connection, SynchronizedHashtable properties)
	{
		// Stores connectionstring, userconnectionid and providername into properties, then hands
		// over to the provider-name overload. This path neither consults the cache nor calls
		// Connect. It returns null, logging the reason when a logger exists, if the connection
		// string, type or provider name cannot be obtained.
		string connectionString = null;
		string connectionType = null;
		string userConnectionId = Connection.GetConnectionProperty("_userconnection");
		if (StringUtil2.ge(userConnectionId))
		{
			userConnectionId = "";
			if (Connection != null && Connection.GetLogger() != null)
			{
				Connection.GetLogger().Log(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Retrieving the userConnectionId is failed. ConnectionType:" + connectionType, "INFO", "Connec");
			}
		}
		try
		{
			// Reading these may throw; the exception is only logged, and the values stay null so
			// the checks below return null.
			connectionString = connection.ConnectionString;
			connectionType = connection.GetType().FullName;
		}
		catch (Exception)
		{
			if (Connection != null && Connection.GetLogger() != null)
			{
				Connection.GetLogger().Log(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Creating the RealDb data context is failed.", "INFO", "Connec");
			}
		}
		if (StringUtil2.ge(connectionString))
		{
			if (Connection != null && Connection.GetLogger() != null)
			{
				Connection.GetLogger().Log(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "The connection string is null or empty.", "INFO", "Connec");
			}
			return null;
		}
		if (StringUtil2.ge(connectionType))
		{
			if (Connection != null && Connection.GetLogger() != null)
			{
				Connection.GetLogger().Log(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "The providerName is not found. Connection Type: " + connectionType, "INFO", "Connec");
			}
			return null;
		}
		properties.Put("connectionstring", connectionString);
		string providerName = null;
		// Example: when StringUtil2.ch matches System.Data.SqlClient.SqlConnection at index 0,
		// providerName becomes System.Data.SqlClient from index 1.
		for (int i = 0; i < ConnectionTypeProviders.Length; i += 2)
		{
			if (StringUtil2.ch(connectionType, ConnectionTypeProviders[i]))
			{
				providerName = ConnectionTypeProviders[i + 1];
				break;
			}
		}
		if (StringUtil2.ge(providerName))
		{
			// Types not in the list fall back to their namespace, so Foo.Data.FooConnection gives
			// Foo.Data. A type name with no dot after its first character yields no provider.
			int index = connectionType.LastIndexOf(".");
			if (index > 0)
			{
				providerName = connectionType.Substring(0, index);
			}
		}
		if (StringUtil2.ge(providerName))
		{
			if (Connection != null && Connection.GetLogger() != null)
			{
				Connection.GetLogger().Log(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Retrieving the ProviderName is failed. ConnectionType:" + connectionType, "INFO", "Connec");
			}
			return null;
		}
		properties.Put("userconnectionid", userConnectionId);
		properties.Put("providername", providerName);
		return this.CreateDataAccess(providerName, properties);
	}

	public void DisconnectAll()
	{
		lock (dataAccessCache)
		{
			// Disconnect exceptions are swallowed so that one failure doesn't stop the rest, and
			// the cache is then cleared.
			ItemEnumerator enumerator = dataAccessCache.GetKeyReader();
			while (enumerator.lA())
			{
				string key = (string)enumerator.lV();
				IDataAccess dataAccess = dataAccessCache.Get(key);
				try
				{
					dataAccess.Disconnect();
				}
				catch (Exception)
				{
				}
			}
			dataAccessCache.Clear();
		}
	}

	private static string BuildCacheKey(string providerName, SynchronizedHashtable properties)
	{
		// The key is built from the provider name (used only when StringUtil2.ge is false for it),
		// then a semicolon, then name='value'; for each property in the order StringUtil2.Qo
		// gives. The result is passed through StringUtil2.gx. Example before gx: provider A with
		// x=1 gives A;x='1';. Each value is cast to string.
		TextBuilder keyBuilder = new TextBuilder();
		if (!StringUtil2.ge(providerName))
		{
			keyBuilder.oS(providerName);
		}
		TextBuilder propertyBuilder = new TextBuilder();
		if (properties != null)
		{
			ItemList<string> names = new ItemList<string>();
			ItemEnumerator enumerator = properties.GetKeyReader();
			while (enumerator.lA())
			{
				names.Add((string)enumerator.lV());
			}
			string[] array = StringUtil2.Qo(names.n());
			foreach (string text in array)
			{
				propertyBuilder.oS(text).oS("='").oS((string)properties.GetValue(text))
					.oS("';");
			}
		}
		if (propertyBuilder.P() > 0)
		{
			if (keyBuilder.P() > 0)
			{
				keyBuilder.oS(";");
			}
			keyBuilder.oS(propertyBuilder.ToString());
		}
		return StringUtil2.gx(keyBuilder.ToString());
	}
}
}
