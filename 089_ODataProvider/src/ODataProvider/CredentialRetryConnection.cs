using System;
using System.Collections;
using System.Threading;
using EvdeFen.Sql;

namespace ODataProvider{
	/// <summary>
/// Action to obtain and refresh an Access Token.
/// </summary>
internal partial class CredentialRetryConnection : DataConnectionBase, INextPageWatcher
{
	// Thread lock
	private static object SyncRoot;
	/// <summary>
	/// WaitLock is only a monitor to sleep on while another connection finishes a refresh; nothing
	/// is ever signalled on it, so each wait ends by its 50 ms timeout.
	/// </summary>
	private static object WaitLock;
	/// <summary>
	/// Created in the static constructor and shared by every instance.
	/// </summary>
	private static KeyValueMap<string, string> PersistedSettings;
	/// <summary>
	/// Depth of expiry retries on the current thread; a retry is made only at depth 0.
	/// </summary>
	[ThreadStatic]
	private static int ExpiryRetryDepth;

	/// <summary>
	/// Gets the current auto-commit state.<para/>It is backed by an attribute which must be specifically configured by the parent connection instance.
	/// </summary>
	/// <returns>True if auto-commit mode is on, false otherwise.</returns>
	public override bool GetAutoCommit()
	{
		// Credentials are checked before the call so a token that is about to expire is renewed
		// first, rather than waiting for a failure.
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetAutoCommit();
			}
		}
		catch (ConnectorException e)
		{
			// Only an expiry under token authentication is retried; any other error, or the same
			// one under another auth mode, is rethrown unchanged.
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				// Setting the expiry span to one second makes GetTokenStatus report Expired on the
				// next refresh, so the retried call forces a new token. The retry is made once, so
				// a source that keeps rejecting fresh tokens gets the error.
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetAutoCommit());
			}
			throw;
		}
		// With no next layer, auto-commit is reported as on.
		return true;
	}

	/// <summary>
	/// Configures the auto-commit behavior.<para/>
	/// True - The data source is to commit each individual SQL statement as it completes.
	/// False - The driver will begin transactions and the transactions must terminated explicitly.<para/>
	/// </summary>
	/// <param name="useAutoCommit">A boolean that determines whether to put the driver in auto-commit mode.</param>
	public override void SetAutoCommit(bool useAutoCommit)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				NextAccess.SetAutoCommit(useAutoCommit);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => SetAutoCommit(useAutoCommit));
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Begins a new transaction.
	/// </summary>
	public override void BeginTransaction()
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				NextAccess.BeginTransaction();
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => BeginTransaction());
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Commits the current batch.
	/// </summary>
	public override void CommitTransaction()
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				NextAccess.CommitTransaction();
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => CommitTransaction());
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Rolls-back the current batch operation.
	/// </summary>
	public override void RollbackTransaction()
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				NextAccess.RollbackTransaction();
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => RollbackTransaction());
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Reads the isolation level of the transaction currently being processed.
	/// </summary>
	/// <returns>The IsolationLevel attribute.
	/// Can have the following values:<para/>
	/// 0 - Isolation level cannot be specified.<para/>
	/// 1 - Dirty reads, non repeatable reads and phantom reads can occur.<para/>
	/// 2 - Dirty reads are prevented; non repeatable reads and phantom reads can occur.<para/>
	/// 3 - Dirty reads and non repeatable reads are prevented; phantom reads can occur.<para/>
	/// 4 - Dirty reads, non repeatable reads and phantom reads are prevented.<para/>
	/// </returns>
	public override int GetIsolationLevel()
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetIsolationLevel();
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetIsolationLevel());
			}
			throw;
		}
		// -1 means there is no next layer; it lies outside the 0 to 4 range documented above.
		return -1;
	}

	/// <summary>
	/// Specifies the isolation level for the transaction.<para/>
	/// 0 - Isolation level cannot be specified.<para/>
	/// 1 - Dirty reads, non repeatable reads and phantom reads can occur.<para/>
	/// 2 - Dirty reads are prevented; non repeatable reads and phantom reads can occur.<para/>
	/// 3 - Dirty reads and non repeatable reads are prevented; phantom reads can occur.<para/>
	/// 4 - Dirty reads, non repeatable reads and phantom reads are prevented.<para/>
	/// </summary>
	/// <param name="requestedLevel">The transaction level.</param>
	public override void SetIsolationLevel(int requestedLevel)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				NextAccess.SetIsolationLevel(requestedLevel);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => SetIsolationLevel(requestedLevel));
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Executes a command to reset a session to its default settings.
	/// </summary>
	public override void Reset()
	{
	}

	/// <summary>
	/// Gets any catalogs accessible using the current connection.
	/// </summary>
	/// <returns>A DataTable containing information about the available catalogs.</returns>
	public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		if (NextAccess != null)
		{
			return NextAccess.GetCatalogs();
		}
		// Without a next layer an empty array is returned rather than null, unlike GetPrimaryKeys
		// and GetForeignKeys.
		return new EvdeFen.Sql.CatalogInfo[0];
	}

	/// <summary>
	/// Gets any database schemas accessible using the current connection.
	/// </summary>
	/// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <returns>A DataTable with information about the available schemas.</returns>
	public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		if (NextAccess != null)
		{
			return NextAccess.GetSchemas(catalog);
		}
		return new EvdeFen.Sql.SchemaInfo[0];
	}

	/// <summary>
	/// Gets any tables accessible using the current connection.
	/// </summary>
	/// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="tableName">The table name to use to filter tables to retrieve or NULL (or empty) for all.</param>
	/// <param name="tableType">The table type to use to filter tables to retrieve or NULL (or empty) for all types.</param>
	/// <returns>A DataTable with information about the available tables.</returns>
	public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schemaName, string tableName, string[] tableType)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetTables(catalog, schemaName, tableName, tableType);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetTables(catalog, schemaName, tableName, tableType));
			}
			throw;
		}
		return new EvdeFen.Sql.TableInfo[0];
	}

	/// <summary>
	/// Gets the columns of a table.
	/// </summary>
	/// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="tableName">The table name to use to filter tables to retrieve.</param>
	/// <param name="columnName">The column name to use to filter columns to retrieve or NULL (or empty) for all.</param>
	/// <returns>A DataTable with information about the available columns.</returns>
	public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schemaName, string tableName, string columnName)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetColumns(catalog, schemaName, tableName, columnName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetColumns(catalog, schemaName, tableName, columnName));
			}
			throw;
		}
		return new EvdeFen.Sql.ColumnInfo[0];
	}

	/// <summary>
	/// Gets the primary keys of a table.
	/// </summary>
	/// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="tableName">The table name to use to filter tables to retrieve.</param>
	/// <returns>A DataTable with information about the available primary keys.</returns>
	public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schemaName, string tableName)
	{
		// Credentials are refreshed first, and an expiry is retried once with a new token.
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetPrimaryKeys(catalog, schemaName, tableName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetPrimaryKeys(catalog, schemaName, tableName));
			}
			throw;
		}
		// Returns null, not an empty array, when there is no next layer.
		return null;
	}

	/// <summary>
	/// Gets the foreign keys of a table.
	/// </summary>
	/// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="tableName">The table name to use to filter tables to retrieve.</param>
	/// <param name="type">The kind of foreign keys to retrieve.</param>
	/// <returns>A DataTable with information about the available foreign keys.</returns>
	public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schemaName, string tableName, int type)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetForeignKeys(catalog, schemaName, tableName, type);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetForeignKeys(catalog, schemaName, tableName, type));
			}
			throw;
		}
		return null;
	}

	/// <summary>
	/// Gets the indexes of a table.
	/// </summary>
	/// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
	/// <param name="tableName">The table name to use to filter tables to retrieve.</param>
	/// <returns>A DataTable with information about the available indexes.</returns>
	public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schemaName, string tableName)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetIndexes(catalog, schemaName, tableName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetIndexes(catalog, schemaName, tableName));
			}
			throw;
		}
		return new EvdeFen.Sql.IndexInfo[0];
	}

	/// <summary>
	/// Gets any procedures accessible within the specific connection.
	/// </summary>
	/// <param name="catalog">A string containing the needed catalog or NULL (or empty) for any catalog.</param>
	/// <param name="schemaName">A string containing a database schema name to use to filter stored procedures to retrieve or NULL (or empty) for all.</param>
	/// <param name="procName">A string containing the Stored Procedure to retrieve or NULL (or empty) for all.</param>
	/// <returns>A DataTable object containing information about the available procedures.</returns>
	public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schemaName, string procName)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetProcedures(catalog, schemaName, procName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetProcedures(catalog, schemaName, procName));
			}
			throw;
		}
		return new EvdeFen.Sql.SpInfo[0];
	}

	/// <summary>
	/// Obtains information about any existing parameters within any given stored procedure, within the specific connection.
	/// </summary>
	/// <param name="catalog">The catalog the stored procedure resides in.</param>
	/// <param name="schemaName">The database schema the stored procedure resides in.</param>
	/// <param name="procName">The stored procedure or NULL or empty if there are none.</param>
	/// <returns>A DataTable object containing parameter information for the requested procedure.</returns>
	public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schemaName, string procName)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetProcedureParameters(catalog, schemaName, procName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetProcedureParameters(catalog, schemaName, procName));
			}
			throw;
		}
		return new EvdeFen.Sql.SpParameterInfo[0];
	}

	/// <summary>
	/// Gets any Stored Functions accessible within the specific connection.
	/// </summary>
	/// <param name="catalog">A string containing the needed catalog or NULL (or empty) for any catalog.</param>
	/// <param name="schemaName">A string containing a database schema name to use to filter Stored Functions to retrieve or NULL (or empty) for all.</param>
	/// <param name="procName">A string containing the Stored Function to retrieve or NULL (or empty) for all.</param>
	/// <returns>A DataTable object containing information about the available Stored Functions.</returns>
	public override EvdeFen.Sql.SpInfo[] GetFunctions(string catalog, string schemaName, string procName)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetFunctions(catalog, schemaName, procName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetFunctions(catalog, schemaName, procName));
			}
			throw;
		}
		return new EvdeFen.Sql.SpInfo[0];
	}

	/// <summary>
	/// Obtains information about any existing parameters within any given Function, within the specific connection.
	/// </summary>
	/// <param name="catalog">The catalog the stored function resides in.</param>
	/// <param name="schemaName">The database schema the stored function resides in.</param>
	/// <param name="procName">The stored function or NULL or empty if there are none.</param>
	/// <returns>A DataTable object containing parameter information for the requested Function.</returns>
	public override EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters(string catalog, string schemaName, string procName)
	{
		this.RefreshCredentialsFor(ConnectionStage.Metadata);
		try
		{
			if (NextAccess != null)
			{
				return NextAccess.GetFunctionParameters(catalog, schemaName, procName);
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => GetFunctionParameters(catalog, schemaName, procName));
			}
			throw;
		}
		return new EvdeFen.Sql.SpParameterInfo[0];
	}

	/// <summary>
	/// Executes any given statement and returns an IResultSet object which holds data about the result-set.
	/// </summary>
	/// <param name="stmt">The Statement to execute.</param>
	/// <param name="parameters">Any Parameters to use</param>
	/// <param name="maxRows">The maximum number of rows to return</param>
	/// <returns>A ADataReader which contains the query data.</returns>
	public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int maxRows)
	{
		// Query stage, so the refresh always runs under token authentication.
		this.RefreshCredentialsFor(ConnectionStage.Query);
		try
		{
			if (NextAccess != null)
			{
				EvdeFen.Sql.IResultSet resultSet = NextAccess.ExecuteQuery(stmt, parameters, maxRows);
				// Registers this wrapper so each new page of the result set calls OnNextPage and
				// renews the token between page fetches.
				resultSet.AddNextPageWatcher(this);
				return resultSet;
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				return RetryAfterExpiry(() => ExecuteQuery(stmt, parameters, maxRows));
			}
			throw;
		}
		return null;
	}

	/// <summary>
	/// Tests the connection and checks validity of the connection parameters specified.
	/// </summary>
	public override void TestConnection()
	{
		this.RefreshCredentialsFor(ConnectionStage.Query);
		try
		{
			if (NextAccess != null)
			{
				NextAccess.TestConnection();
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => TestConnection());
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Opens the database connection and performs user specified actions, depending on the connection property settings.
	/// </summary>
	public override void Connect()
	{
		// Connect refreshes whenever NeedsRefresh says so, without any stage filter.
		this.EnsureCredentials();
		try
		{
			if (NextAccess != null)
			{
				NextAccess.Connect();
			}
		}
		catch (ConnectorException e)
		{
			if (StringUtil.IsCausedBy(e, typeof(CredentialExpiredException)) && TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection) && ExpiryRetryDepth == 0)
			{
				Connection.SetProperty("credentialsexpiresin", "1");
				RetryActionAfterExpiry(() => Connect());
			}
			else
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Disconnects the driver from the data source, releasing any held resources.
	/// </summary>
	public override void Disconnect()
	{
		// Disconnect does not touch credentials, so an expired token never blocks releasing
		// resources.
		if (NextAccess != null)
		{
			NextAccess.Disconnect();
		}
	}

	public void EnsureCredentials()
	{
		if (NeedsRefresh())
		{
			RefreshCredentials();
		}
	}

	/// <summary>
	/// Event raised when IResultSet object proceeds to next data page.
	/// This check and refresh if accessToken is needed.
	/// </summary>
	public override void OnNextPage(object page)
	{
		// The base handler runs first, and the token is refreshed after it for every page under
		// token authentication.
		base.OnNextPage(page);
		if (TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection))
		{
			RefreshCredentials();
		}
	}

	public void OnPageEnd(EvdeFen.Sql.PageInfo page)
	{
	}

	public void RefreshCredentialsFor(ConnectionStage stage)
	{
		// Idle is never refreshed. Every other stage refreshes only when NeedsRefresh is true.
		if (stage != ConnectionStage.Idle && NeedsRefresh())
		{
			RefreshCredentials();
		}
	}

	protected internal virtual bool NeedsRefresh()
	{
		// Overridable. As shown, any connection that uses token authentication counts as needing a
		// refresh check, and GetTokenStatus then decides whether a fetch is actually made.
		return TokenSource.IsTokenAuth((EvdeFen.Sql.IDataConnection)Connection);
	}

	/// <summary>
	/// Method designed to wrap concurrent access to the persisted credentials file.
	/// </summary>
	/// <param name="store"></param>
	private void ReadStoredCredentials(IPropertyStore store)
	{
		// A store without a "credentials" entry is treated as having nothing persisted, and the
		// call does nothing.
		if (store == null || !store.HasProperty("credentials"))
		{
			return;
		}
		string credentials = null;
		try
		{
			long startTime = Clock.CurrentTimeMillis();
			credentials = store.GetProperty("credentials");
			long getTime = Clock.CurrentTimeMillis();
			Connection.Log(4, LogModules.DataIntegration, "readToken operation took {0} ms", (getTime - startTime));
		}
		catch (Exception e)
		{
			// Read failures are dropped unless StrictTokenUpdate is set. The connection then
			// carries on with the properties it already holds.
			if (StrictTokenUpdate)
			{
				throw ErrorFactory.GetException("CredentialFileException", "An error was encountered when reading the credentials file: [{0}]", e, StringUtil.GetStackTraceException(e));
			}
		}

		if (!StringUtil.IsNullOrEmpty(credentials))
		{
			string key = this.GetRequiredProperty("OAuthEncryptKey");
			// This one-element array is passed to the parser as an argument and is not read again
			// here.
			string[] tokenNames = new string[1];
			KeyValueMap<string, string> savedProps = OAuthManager.ParseEncryptedSettings(credentials, key, tokenNames);
			KeyEnumerator it = savedProps.GetKeys();
			while (it.MoveNext())
			{
				string tokenName = (string)it.GetCurrent();
				// Each saved setting overwrites the connection property of the same name, so the
				// stored copy wins over what this connection held before.
				Connection.SetProperty(tokenName, savedProps.Get(tokenName));
			}
		}
	}

	private void WriteStoredCredentials(IPropertyStore store)
	{
		if (store == null || !store.HasProperty("credentials"))
		{
			return;
		}
		string key = this.GetRequiredProperty("OAuthEncryptKey");
		Encryptor enCrypt = null;
		// An encryptor is built when ModernEncryption is on or a key is set; otherwise the value
		// is written as plain text.
		if (ModernEncryption || !StringUtil.IsNullOrEmpty(key))
		{
			enCrypt = OAuthManager.CreateEncryptor("AES256PKNEW", key);
		}

		string credentialsValue = this.BuildCredentialsValue();
		if (enCrypt != null)
		{
			try
			{
				// The stored format is "encrypted:" + certificate + ":" + ciphertext.
				credentialsValue = "encrypted:" + enCrypt.GetPublicCertificateBase64() + ":" + enCrypt.Encrypt(credentialsValue);
			}
			finally
			{
				// The encryptor is disposed even if encryption throws.
				enCrypt.Dispose();
			}
		}

		try
		{
			// An empty value is never written, so a connection with no credential fields set
			// leaves the stored entry unchanged.
			if (credentialsValue.Length > 0)
			{
				long startTime = Clock.CurrentTimeMillis();
				store.SetProperty("credentials", credentialsValue);
				long putTime = Clock.CurrentTimeMillis();
				Connection.Log(4, LogModules.DataIntegration, "writeToken operation took {0} ms", (putTime - startTime));
			}
		}
		catch (Exception e)
		{
			if (StrictTokenUpdate)
			{
				throw ErrorFactory.GetException("CredentialFileException", "An error was encountered when writing the credentials file to disk: [{0}]", e, StringUtil.GetStackTraceException(e));
			}
		}
	}

	private string BuildCredentialsValue()
	{
		SqlStringBuilder writer = new SqlStringBuilder();
		string newLine = Environment.NewLine;
		KeyEnumerator en = CredentialFields.GetKeys();
		while (en.MoveNext())
		{
			string key = (string)en.GetCurrent();
			// Only non-empty fields are written, one "name=value" line each, with the platform
			// newline between them.
			if (!StringUtil.IsNullOrEmpty(this.GetRequiredProperty(key)))
			{
				writer.Append(key);
				writer.Append("=");
				writer.Append(this.GetRequiredProperty(key));
				writer.Append(newLine);
			}
		}
		return writer.ToString();
	}
	/// <summary>
	/// Fetch and update the Access Token before each request.
	/// </summary>
	public void RefreshCredentials()
	{
		// A single static lock serialises refreshes across all instances in this process. The
		// store lease below coordinates with other processes.
		lock (SyncRoot)
		{
			IPropertyStore tokenFile = Connection.GetCredentialStore();
			// The store is read before the status check, so a token that another connection
			// already renewed is picked up without a new request.
			this.ReadStoredCredentials(tokenFile);
			TokenStatus status = this.GetTokenStatus();
			if (status != TokenStatus.Current)
			{
				// With no shared store entry there is nothing to lease, so the token is updated
				// directly.
				if (tokenFile == null || !tokenFile.HasProperty("credentials"))
				{
					this.UpdateToken(status, tokenFile);
					return;
				}
				// The lock timeout is in seconds. For example, 30 gives a 30000 ms lease.
				int maxLockLife = Connection.GetLockTimeout() * 1000;
				// The wait defaults to 2000 ms when the property is empty or not a number.
				int tryToWaitMillis = StringUtil.ToInt(this.GetRequiredProperty("CredentialFileLeaseTime"), 2000);
				// Acquire a lock to update the credentials file.
				long asyncStart = Clock.CurrentTimeMillis();
				// Writing an integer to the "credentials" entry takes the lease. RemoveProperty in
				// the finally block releases it.
				tokenFile.SetIntProperty("credentials", maxLockLife);
				long asyncEnd = Clock.CurrentTimeMillis();
				Connection.Log(4, LogModules.DataIntegration, "acquireLock operation took {0} ms", (asyncEnd - asyncStart));
				try
				{
					// The store is read a second time under the lease, because another holder may
					// have refreshed the token while this one waited.
					this.ReadStoredCredentials(tokenFile);
					status = this.GetTokenStatus();
					// When the token is only expiring or its status is unknown, this connection
					// waits about tryToWaitMillis. The status is not checked again after the wait.
					if (status == TokenStatus.Expiring || status == TokenStatus.NotDetermine)
					{
						// Try to wait
						if (tryToWaitMillis > 0)
						{
							long startTime = Clock.CurrentTimeMillis();
							while ((Clock.CurrentTimeMillis() - startTime) < tryToWaitMillis)
							{
								StringUtil.WaitOn(WaitLock, 50, true);
							}
						}
					}

					// The status from the last read decides here, so a token that is still Current
					// after the second read is kept.
					if (status != TokenStatus.Current)
					{
						// The threshold of when the access token expires has met, refresh the token
						this.UpdateToken(status, tokenFile);
					}
				} // try
				finally
				{
					long releaseStart = Clock.CurrentTimeMillis();
					// The lease is released even when the update throws, so other connections are
					// not blocked until it times out.
					tokenFile.RemoveProperty("credentials");
					long releaseTime = Clock.CurrentTimeMillis();
					Connection.Log(4, LogModules.DataIntegration, "releaseLock operation took {0} ms", (releaseTime - releaseStart));
				} // finally
			}
			// update any settings in the credentials store that target
			// connection properties
			String loadReplaceProps = this.GetRequiredProperty("_persist_credentialstoken");
			// Each "name=value" entry in the persisted token becomes a connection property. Text
			// before the first '=' is the name, text after it is the value.
			if (loadReplaceProps.Length > 0)
			{
				IEnumerator en = StringUtil.ParseTokens(loadReplaceProps, true, ';').GetEnumerator();
				while (en.MoveNext())
				{
					string keyvalue = (string)en.Current;
					string key = StringUtil2.Substring(keyvalue, 0, keyvalue.IndexOf('='));
					string value = StringUtil2.Substring(keyvalue, keyvalue.IndexOf('=') + 1);
					Connection.SetProperty(key, value);
				}
			}
		}
	}

	private void UpdateToken(TokenStatus status, IPropertyStore store)
	{
		switch (status)
		{
			// Missing: no token is stored, so a new one is requested.
			case TokenStatus.Missing:
				this.RequestNewToken();
				break;
			case TokenStatus.Expiring:
			case TokenStatus.Expired:
				// With a refresh command the access token is renewed; without one a fresh token
				// has to be requested.
				if (TokenSource.GetRefreshCommand() != null)
				{
					// if we have a refresh_token we can get a new access_token
					this.RefreshAccessToken();
				}
				else
				{
					// without a refresh token a new access_token has to be requested
					this.RequestNewToken();
				}
				break;
			case TokenStatus.NotDetermine:
				// NotDetermine returns before the write, so nothing is persisted when the status
				// cannot be worked out.
				return;
		}
		// Every other status persists the new token to the shared store.
		this.WriteStoredCredentials(store);
	}

	/// <summary>
	/// Refresh Access Token.
	/// </summary>
	private void RefreshAccessToken()
	{
		try
		{
			this.RefreshToken();
		}
		catch (Exception e)
		{
			Connection.LogException(e, 1);
			Connection.Log(1, LogModules.DataIntegration, "Failed refreshing access token, attempting to get a new token.");
			// Any failure of the refresh falls back to a full token request. The first error is
			// only logged.
			this.RequestNewToken();
		}
	}

	/// <summary>
	/// Stored credentials.
	/// </summary>
	/// <encoding>String</encoding>
	private string GetStoredToken()
	{
		return this.GetRequiredProperty("_persist_credentialstoken");
	}

	/// <summary>
	/// Returns the time in seconds until the Access Token expires.
	/// </summary>
	/// <encoding>String</encoding>
	private string GetExpiresIn()
	{
		string expiresIn = this.GetRequiredProperty("credentialsexpiresin");
		// When no expiry span is set yet, the persisted one is used and cached on the connection.
		if (expiresIn.Length <= 0)
		{
			expiresIn = this.GetRequiredProperty("_persist_expiresin");
			Connection.SetProperty("credentialsexpiresin", expiresIn);
		}
		return expiresIn;
	}

	/// <summary>
	/// Returns a required property.
	/// </summary>
	/// <encoding>String</encoding>
	private string GetRequiredProperty(string name)
	{
		string value = Connection.GetConnectionProperty(name);
		if (value != null)
		{
			return value;
		}
		return "";
	}

	private static T RetryAfterExpiry<T>(Func<T> call)
	{
		ExpiryRetryDepth++;
		try
		{
			return call();
		}
		finally
		{
			ExpiryRetryDepth--;
		}
	}

	private static void RetryActionAfterExpiry(Action call)
	{
		RetryAfterExpiry(() => { call(); return true; });
	}

	private void RequestNewToken()
	{
		this.ExecuteTokenCommand(TokenSource.GetRequestCommand());
	}

	private void RefreshToken()
	{
		this.ExecuteTokenCommand(TokenSource.GetRefreshCommand());
	}

	private void ExecuteTokenCommand(CommandBase command)
	{
		ArgumentList properties = new ArgumentList();
		ItemList2<DataRow2> rows = null;
		// The timestamp is taken before the request, so the token's age is counted from just
		// before it was requested.
		Connection.SetConnectionProperty("_persist_credentials_timestamp", Clock.CurrentTimeMillis() + "");
		rows = this.ExecuteCommand(null, null, null, 0, command, properties, 0, ConnectionStage.Query);
		// When the command returns no rows, the existing properties stay as they are.
		if (rows.Count() > 0)
		{
			this.StoreTokenRow(rows.Get(0));
		}
	}

	private void StoreTokenRow(DataRow2 row)
	{
		KeyEnumerator en = CredentialFields.GetKeys();
		while (en.MoveNext())
		{
			string key = (string)en.GetCurrent();
			string columnName = CredentialFields.Get(key);
			string value = row.GetString(columnName);
			if (!StringUtil.IsNullOrEmpty(value))
			{
				Connection.SetProperty(key, value);
				// Most fields are also stored under their column name. The "credentialstoken"
				// column is instead split on ';' into name=value properties.
				if (!"credentialstoken".Equals(columnName))
				{
					Connection.SetProperty(columnName, value);
				}
				else
				{
					IEnumerator it = StringUtil.ParseTokens(value, true, ';').GetEnumerator();
					// post-process array into name=value pairs to keep as connection property values
					while (it.MoveNext())
					{
						string keyvalue = (string)it.Current;
						string key2 = StringUtil2.Substring(keyvalue, 0, keyvalue.IndexOf('='));
						string value2 = StringUtil2.Substring(keyvalue, keyvalue.IndexOf('=') + 1);
						Connection.SetProperty(key2, value2);
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks the stored set of credentials to see if they are expired, and transitioning to expired.
	/// </summary>
	/// <returns>A value from the TokenStatus enum to indicate the state of the stored token.</returns>
	protected internal virtual TokenStatus GetTokenStatus()
	{
		if (this.GetStoredToken().Length <= 0)
		{
			return TokenStatus.Missing;
		}
		string credentialSpan = this.GetExpiresIn();
		string storedTokenTimestamp = this.GetRequiredProperty("_persist_credentials_timestamp");
		if (credentialSpan.Length <= 0 || storedTokenTimestamp.Length <= 0)
		{
			return TokenStatus.NotDetermine;
		}
		// long.Parse throws on text that is not a number, so a corrupt span fails the status check
		// rather than forcing a refresh.
		long credentialSpanSeconds = long.Parse(credentialSpan);
		// An expiry span of -1 means the token never expires.
		if (credentialSpanSeconds == -1)
		{
			return TokenStatus.Current;
		}
		else
		{
			long storedTokenTimestampMillis = long.Parse(storedTokenTimestamp);
			// Represents how long since the credentials were stored.
			long fileAgeMillis = Clock.CurrentTimeMillis() - storedTokenTimestampMillis;
			// When must a token be renewed, based on expires_in
			long replacementTimeMillis = (credentialSpanSeconds * 1000);

			// If more than 90% of the token lifetime has passed, or less than 10 seconds remain, renew the access token
			if ((fileAgeMillis > (replacementTimeMillis * 0.9)) || ((replacementTimeMillis - fileAgeMillis) < 10000))
			{
				// A token is Expired only once it is 2 s past its full lifetime. Up to then it
				// counts as Expiring.
				if (fileAgeMillis >= (replacementTimeMillis + 2000))
				{
					return TokenStatus.Expired;
				}
				else
				{
					// Has not yet crossed the expiration threshold of the token
					return TokenStatus.Expiring;
				}
			}
			else
			{
				// Token is considered active and valid
				return TokenStatus.Current;
			}
		}
	}

	static CredentialRetryConnection()
	{
		WaitLock = new object();
		PersistedSettings = new KeyValueMap<string, string>();
		SyncRoot = new object();
	}
}
}
