/*
 * Wraps another IDataAccess and forwards calls to it, first making sure OAuth authentication is
 * current. Most methods authenticate with a Metadata or Query flag and then run the inner call. If
 * that call fails with a ProviderException caused by an expired token while the OAuth mode is
 * nonzero, the method requests a token refresh and calls itself again; other failures propagate.
 * With no inner access, methods return a neutral default instead of failing. ExecuteQuery
 * registers this object as a page watcher on the result sets it returns, so authentication can be
 * rechecked between pages.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed partial class RetryingDataAccess2 : OAuthManager, IDataAccess, INextPageWatcher, IRelationalDataAccess
	{
		/// <summary>
		/// May be null; each forwarding method checks it before use.
		/// </summary>
		private IDataAccess innerAccess;

		public RetryingDataAccess2(IDataConnection connection, IDataAccess dataAccess) : base(connection)
		{
			innerAccess = dataAccess;
		}

		public bool GetAutoCommit()
		{
			// Metadata-type calls authenticate with the Metadata flag; query execution and
			// connection tests use Query.
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetAutoCommit();
				}
			}
			catch (ProviderException ex)
			{
				// When the OAuth mode is 0, or the failure has any other cause, the exception is
				// rethrown unchanged.
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					// The retry re-enters the method from the top, so Authenticate runs again
					// before the inner call is repeated.
					return GetAutoCommit();
				}
				else
				{
					throw;
				}
			}
			// Reached only when innerAccess is null; auto-commit is then reported as on.
			return true;
		}

		public void SetAutoCommit(bool value)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.SetAutoCommit(value);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					SetAutoCommit(value);
				}
				else
				{
					throw;
				}
			}
		}

		public void BeginTransaction()
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.BeginTransaction();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					BeginTransaction();
				}
				else
				{
					throw;
				}
			}
		}

		public void CommitTransaction()
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.CommitTransaction();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					CommitTransaction();
				}
				else
				{
					throw;
				}
			}
		}

		public void RollbackTransaction()
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.RollbackTransaction();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					RollbackTransaction();
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the wrapped access as is, without authenticating.
		/// </summary>
		public IDataAccess GetNext()
		{
			return innerAccess;
		}

		public int GetIsolationLevel()
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetIsolationLevel();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetIsolationLevel();
				}
				else
				{
					throw;
				}
			}
			// With no inner access, the isolation level is reported as -1.
			return -1;
		}

		public void SetIsolationLevel(int level)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.SetIsolationLevel(level);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					SetIsolationLevel(level);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Cancelling skips both authentication and the expired-token retry.
		/// </summary>
		public void CancelQuery(IDataStatement statement)
		{
			if (innerAccess != null)
			{
				innerAccess.CancelQuery(statement);
			}
		}

		/// <summary>
		/// Does nothing; the call is not forwarded to the inner access.
		/// </summary>
		public void Reset()
		{
		}

		public CatalogInfo[] GetCatalogs()
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetCatalogs();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetCatalogs();
				}
				else
				{
					throw;
				}
			}
			// An empty array, not null, is returned when there is no inner access. The later
			// metadata listings follow the same rule, except primary and foreign keys, which
			// return null.
			return new CatalogInfo[0];
		}

		public SchemaInfo[] GetSchemas(string catalog)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetSchemas(catalog);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetSchemas(catalog);
				}
				else
				{
					throw;
				}
			}
			return new SchemaInfo[0];
		}

		/// <summary>
		/// The filter arguments go to the inner access unchanged; this layer does no filtering of
		/// its own.
		/// </summary>
		public TableInfo[] GetTables(string catalog, string sc, string nm, string[] tableTypes)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetTables(catalog, sc, nm, tableTypes);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetTables(catalog, sc, nm, tableTypes);
				}
				else
				{
					throw;
				}
			}
			return new TableInfo[0];
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetColumns(catalog, schema, table);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetColumns(catalog, schema, table);
				}
				else
				{
					throw;
				}
			}
			return new ColumnInfo[0];
		}

		/// <summary>
		/// Primary and foreign keys are forwarded without authentication or retry.
		/// </summary>
		public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			if (innerAccess != null)
			{
				return innerAccess.GetPrimaryKeys(catalog, schema, table);
			}
			return null;
		}

		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind)
		{
			if (innerAccess != null)
			{
				return innerAccess.GetForeignKeys(catalog, schema, table, kind);
			}
			return null;
		}

		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetIndexes(catalog, schema, table);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetIndexes(catalog, schema, table);
				}
				else
				{
					throw;
				}
			}
			return new IndexInfo[0];
		}

		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetProcedures(catalog, schema, procedure);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetProcedures(catalog, schema, procedure);
				}
				else
				{
					throw;
				}
			}
			return new SpInfo[0];
		}

		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			Authenticate(ExecuteFlags.Metadata);
	
			try
			{
				if (innerAccess != null)
				{
					return innerAccess.GetProcedureParameters(catalog, schema, procedure);
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					return GetProcedureParameters(catalog, schema, procedure);
				}
				else
				{
					throw;
				}
			}
			return new SpParameterInfo[0];
		}

		public IDataStatement CreateStatement(SQLQuery query)
		{
			// Statement creation and preparation are plain pass-throughs; authentication waits
			// until ExecuteQuery.
			if (innerAccess != null)
			{
				return innerAccess.CreateStatement(query);
			}
			return null;
		}

		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			if (innerAccess != null)
			{
				return innerAccess.PrepareQuery(statement);
			}
			return null;
		}

		/// <summary>
		/// Parameters and maxRows are passed through unchanged, including on the retry.
		/// </summary>
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows)
		{
			Authenticate(ExecuteFlags.Query);
	
			try
			{
				if (innerAccess != null)
				{
					IResultSet result = innerAccess.ExecuteQuery(statement, parameters, maxRows);
					if (result != null)
					{
						// Registers this object to receive the result set's page notifications
						// through OnNextPage and OnPageEnd.
						result.AddNextPageWatcher(this);
					}
					return result;
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					// Only the retried query's result set gets the watcher; the failed attempt
					// produced none.
					return ExecuteQuery(statement, parameters, maxRows);
				}
				else
				{
					throw;
				}
			}
			// No inner access means no result set, so null is returned.
			return null;
		}

		public void TestConnection()
		{
			// A connection test runs with the Query flag and gets the same expired-token retry as
			// the metadata calls.
			Authenticate(ExecuteFlags.Query);
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.TestConnection();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					TestConnection();
				}
				else
				{
					throw;
				}
			}
		}

		public void Connect()
		{
			// Connect calls RefreshIfNeeded rather than Authenticate before reaching the inner
			// access.
			RefreshIfNeeded();
	
			try
			{
				if (innerAccess != null)
				{
					innerAccess.Connect();
				}
			}
			catch (ProviderException ex)
			{
				if (StringUtil2.IsCausedBy(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
				{
					RequestRefresh();
					Connect();
				}
				else
				{
					throw;
				}
			}
		}

		public void Disconnect()
		{
			// Disconnect is forwarded without authenticating first.
			if (innerAccess != null)
			{
				innerAccess.Disconnect();
			}
		}

		public void OnNextPage(object sender)
		{
			// Authentication is rechecked on each new page unless the _nextpage_ensureoauth
			// setting converts to false; true is passed to ToBoolean as the default.
			if (StringUtil2.ToBoolean(GetSetting("_nextpage_ensureoauth"), true))
			{
				EnsureAuthenticated();
			}
		}

		/// <summary>
		/// Page ends need no action here.
		/// </summary>
		public void OnPageEnd(PageInfo page)
		{
		}

		public IResultSet GetRelationalCatalogs(string pattern)
		{
			Authenticate(ExecuteFlags.Query);
	
			// Relational calls authenticate but have no expired-token retry. They return null when
			// the inner access does not implement IRelationalDataAccess.
			if (innerAccess is IRelationalDataAccess)
			{
				return ((IRelationalDataAccess)innerAccess).GetRelationalCatalogs(pattern);
			}
			
			return null;
		}

		public IResultSet GetRelationalUsers(string pattern)
		{
			Authenticate(ExecuteFlags.Query);
	
			if (innerAccess is IRelationalDataAccess)
			{
				return ((IRelationalDataAccess)innerAccess).GetRelationalUsers(pattern);
			}
			
			return null;
		}

		public void ChangeCatalog(string catalog)
		{
			Authenticate(ExecuteFlags.Query);
	
			// Changing the catalog is silently skipped when the inner access is not relational.
			if (innerAccess is IRelationalDataAccess)
			{
				((IRelationalDataAccess)innerAccess).ChangeCatalog(catalog);
			}
		}
	}
}
