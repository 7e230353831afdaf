/*
 * Wraps an inner data access object and keeps an OAuth token in the connection properties current
 * before it forwards calls. Most wrapped calls sync credentials, forward to innerDataAccess and
 * retry once on credential expiry. SyncCredentials works under a static lock shared by all
 * instances. It reads the stored token from the IConfigStore given by connection.m() and
 * classifies it with GetTokenState. When the token is not Valid, it marks the store entry, reads
 * again, may wait out a lease, and then refreshes or requests a token and writes it back. Token
 * values move between the store, the connection properties and query result rows.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class OAuthConnection : DataAccessBase, EvdeFen.Sql.INextPageWatcher
	{
		/// <summary>
		/// Depth of expiry retries on the current thread; a retry is made only at depth 0.
		/// </summary>
		[ThreadStatic]
		private static int expiryRetryDepth;

		/// <summary>
		/// Every wrapped call follows the same pattern. Credentials are synced first. On a
		/// credentials-expired error with OAuth in use, "credentialsexpiresin" is set to 1 so that
		/// the next sync sees the token as expiring, and the call is repeated once; a second
		/// expiry reaches the caller.
		/// </summary>
		public override bool GetAutoCommit()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetAutoCommit();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetAutoCommit());
				}
				throw;
			}
			// With no inner data access, auto-commit is reported as true.
			return true;
		}

		public override void SetAutoCommit(bool autoCommit)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.SetAutoCommit(autoCommit);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.SetAutoCommit(autoCommit));
				}
				else
				{
					throw;
				}
			}
		}

		public override void BeginTransaction()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.BeginTransaction();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.BeginTransaction());
				}
				else
				{
					throw;
				}
			}
		}

		public override void CommitTransaction()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.CommitTransaction();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.CommitTransaction());
				}
				else
				{
					throw;
				}
			}
		}

		public override void RollbackTransaction()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.RollbackTransaction();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.RollbackTransaction());
				}
				else
				{
					throw;
				}
			}
		}

		public override int GetIsolationLevel()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetIsolationLevel();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetIsolationLevel());
				}
				throw;
			}
			// -1 is returned when there is no inner data access.
			return -1;
		}

		public override void SetIsolationLevel(int level)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.SetIsolationLevel(level);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.SetIsolationLevel(level));
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Empty: resetting clears nothing here.
		/// </summary>
		public override void Reset()
		{
		}

		/// <summary>
		/// The catalog and schema lookups sync first but have no expiry catch, so a
		/// CredentialsExpiredException reaches the caller directly.
		/// </summary>
		public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetCatalogs();
			}
			return new EvdeFen.Sql.CatalogInfo[0];
		}

		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetSchemas(catalog);
			}
			return new EvdeFen.Sql.SchemaInfo[0];
		}

		public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetTables(catalog, schema, tableName, types);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetTables(catalog, schema, tableName, types));
				}
				throw;
			}
			return new EvdeFen.Sql.TableInfo[0];
		}

		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetColumns(catalog, schema, tableName);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetColumns(catalog, schema, tableName));
				}
				throw;
			}
			return new EvdeFen.Sql.ColumnInfo[0];
		}

		/// <summary>
		/// Key lookups return null instead of an empty array.
		/// </summary>
		public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetPrimaryKeys(catalog, schema, tableName);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetPrimaryKeys(catalog, schema, tableName));
				}
				throw;
			}
			return null;
		}

		public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int direction)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetForeignKeys(catalog, schema, tableName, direction);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetForeignKeys(catalog, schema, tableName, direction));
				}
				throw;
			}
			return null;
		}

		public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetIndexes(catalog, schema, tableName);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetIndexes(catalog, schema, tableName));
				}
				throw;
			}
			return new EvdeFen.Sql.IndexInfo[0];
		}

		public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procName)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetProcedures(catalog, schema, procName);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetProcedures(catalog, schema, procName));
				}
				throw;
			}
			return new EvdeFen.Sql.SpInfo[0];
		}

		public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procName)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeCommandExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					return this.innerDataAccess.GetProcedureParameters(catalog, schema, procName);
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.GetProcedureParameters(catalog, schema, procName));
				}
				throw;
			}
			return new EvdeFen.Sql.SpParameterInfo[0];
		}

		public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int timeout)
		{
			this.RefreshBeforeCall(ExecuteFlags.FeQueryExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					EvdeFen.Sql.IResultSet resultSet = this.innerDataAccess.ExecuteQuery(statement, parameters, timeout);
					// Registering this object as a page watcher means OnNextPage syncs credentials
					// again while later pages are fetched.
					resultSet.AddNextPageWatcher(this);
					return resultSet;
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					return OAuthConnection.RetryAfterExpiry(() => this.ExecuteQuery(statement, parameters, timeout));
				}
				throw;
			}
			return null;
		}

		public override void TestConnection()
		{
			this.RefreshBeforeCall(ExecuteFlags.FeQueryExecute);
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.TestConnection();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.TestConnection());
				}
				else
				{
					throw;
				}
			}
		}

		public override void Connect()
		{
			// Connect syncs through GetSchemaFileOptions, which makes the same token check as
			// RefreshBeforeCall but without a mode.
			this.GetSchemaFileOptions();
			try
			{
				if (this.innerDataAccess != null)
				{
					this.innerDataAccess.Connect();
				}
			}
			catch (ProviderException e)
			{
				if (StringUtil2.QP(e, typeof(CredentialsExpiredException)) && this.credentialProvider.IsTokenAuth(this.connection) && OAuthConnection.expiryRetryDepth == 0)
				{
					this.connection.a("credentialsexpiresin", "1");
					OAuthConnection.RetryActionAfterExpiry(() => this.Connect());
				}
				else
				{
					throw;
				}
			}
		}

		public override void Disconnect()
		{
			// Disconnecting neither syncs nor retries.
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.Disconnect();
			}
		}

		public void GetSchemaFileOptions()
		{
			if (this.UsesOAuth())
			{
				this.SyncCredentials();
			}
		}

		public override void OnNextPage(object obj)
		{
			base.OnNextPage(obj);
			if (this.credentialProvider.IsTokenAuth(this.connection))
			{
				this.SyncCredentials();
			}
		}

		public void OnPageEnd(EvdeFen.Sql.PageInfo page)
		{
		}

		public void RefreshBeforeCall(ExecuteFlags mode)
		{
			// FeFetchFields is the only mode that skips the sync. Every caller shown passes
			// FeCommandExecute or FeQueryExecute.
			if (mode != ExecuteFlags.FeFetchFields && this.UsesOAuth())
			{
				this.SyncCredentials();
			}
		}

		protected internal virtual bool UsesOAuth()
		{
			return this.credentialProvider.IsTokenAuth(this.connection);
		}

		private void ReadToken(IConfigStore persistentToken)
		{
			// Acts only when the store holds a "credentials" entry. A read error is swallowed
			// unless throwOnCredentialFileError is set. The text is then decrypted with the
			// OAuthEncryptKey property, and each parsed pair is copied into the connection
			// properties.
			if (persistentToken != null && persistentToken.Contains("credentials"))
			{
				string tokenText = null;
				try
				{
					long tickCount = SystemHelpers.NowUnixMillis();
					tokenText = persistentToken.GetValue("credentials");
					long tickCount2 = SystemHelpers.NowUnixMillis();
					this.connection.l("readToken operation took " + (tickCount2 - tickCount) + " ms", 4, "AUTH", "Messag");
				}
				catch (Exception ex)
				{
					if (this.throwOnCredentialFileError)
					{
						throw ErrorFactory2.c("CredentialFileException", "An error was encountered when reading the credentials file: [{0}]", ex, new object[]
						{
							StringUtil2.QA(ex)
						});
					}
				}
				if (!StringUtil2.ge(tokenText))
				{
					string encryptKey = this.GetProperty("OAuthEncryptKey");
					string[] array = new string[1];
					TypedHashtable<string, string> values = OAuthManager.DecryptAndParse(tokenText, encryptKey, array);
					ItemEnumerator enumerator = values.GetKeyReader();
					while (enumerator.lA())
					{
						string key = (string)enumerator.lV();
						this.connection.a(key, values.Get(key));
					}
				}
			}
		}

		private void WriteToken(IConfigStore persistentToken)
		{
			// A cipher is created when encryptCredentials is true, or when ge does not hold for
			// the key. The stored form is then "encrypted:" + cipher type name + ":" + ciphertext.
			// cipher.Reset() runs even if Encrypt throws, and an empty serialization is never
			// written.
			if (persistentToken != null && persistentToken.Contains("credentials"))
			{
				string text = this.GetProperty("OAuthEncryptKey");
				EncryptionProvider cipher = null;
				if (this.encryptCredentials || !StringUtil2.ge(text))
				{
					cipher = OAuthManager.CreateCipher("AES256PKNEW", text);
				}
				string text2 = this.SerializeCredentials();
				if (cipher != null)
				{
					try
					{
						text2 = string.Concat(new string[]
						{
							"encrypted:",
							cipher.GetTypeName(),
							":",
							cipher.Encrypt(text2)
						});
					}
					finally
					{
						cipher.Reset();
					}
				}
				try
				{
					if (text2.Length > 0)
					{
						long tickCount = SystemHelpers.NowUnixMillis();
						persistentToken.SetValue("credentials", text2);
						long tickCount2 = SystemHelpers.NowUnixMillis();
						this.connection.l("writeToken operation took " + (tickCount2 - tickCount) + " ms", 4, "AUTH", "Messag");
					}
				}
				catch (Exception ex)
				{
					if (this.throwOnCredentialFileError)
					{
						throw ErrorFactory2.c("CredentialFileException", "An error was encountered when writing the credentials file to disk: [{0}]", ex, new object[]
						{
							StringUtil2.QA(ex)
						});
					}
				}
			}
		}

		private string SerializeCredentials()
		{
			// Builds one "name=value" line, ended by Environment.NewLine, for each
			// credentialColumns key whose property fails the ge check. For example, two set
			// properties give "a=1" and "b=2" on separate lines.
			TextBuilder builder = new TextBuilder();
			string new_line = Environment.NewLine;
			ItemEnumerator enumerator = this.credentialColumns.GetKeyReader();
			while (enumerator.lA())
			{
				string text = (string)enumerator.lV();
				if (!StringUtil2.ge(this.GetProperty(text)))
				{
					builder.oS(text).oS("=").oS(this.GetProperty(text)).oS(new_line);
				}
			}
			return builder.ToString();
		}

		public void SyncCredentials()
		{
			object obj = OAuthConnection.tokenLock;
			lock (obj)
			{
				IConfigStore persistentToken = this.connection.m();
				this.ReadToken(persistentToken);
				OAuthConnection.TokenState state = this.GetTokenState();
				// A Valid token needs no store work. Without a store or a "credentials" entry, the
				// state is handled directly and the method returns before the persisted-token
				// pairs below are applied.
				if (state != OAuthConnection.TokenState.Valid)
				{
					if (persistentToken == null || !persistentToken.Contains("credentials"))
					{
						this.ApplyTokenState(state, persistentToken);
						return;
					}
					// SetNumber receives vo() multiplied by 1000. CredentialFileLeaseTime is read
					// in milliseconds, and 2000 is passed as the fallback when it can't be parsed.
					int num = this.connection.vo() * 1000;
					int leaseTime = StringUtil2.z(this.GetProperty("CredentialFileLeaseTime"), 2000);
					long tickCount = SystemHelpers.NowUnixMillis();
					persistentToken.SetNumber("credentials", num);
					long tickCount2 = SystemHelpers.NowUnixMillis();
					this.connection.l("acquireLock operation took " + (tickCount2 - tickCount) + " ms", 4, "AUTH", "Messag");
					try
					{
						// The token is read again after SetNumber, so a token written by someone
						// else since the first read is seen before any renewal.
						this.ReadToken(persistentToken);
						state = this.GetTokenState();
						// For ExpiringSoon or Incomplete, StringUtil2.G(sleepMonitor, 50, true) is
						// called in a loop until leaseTime ms have passed. For example, 2000 ms
						// means roughly 40 calls. The state is not read again after the loop.
						if (state == OAuthConnection.TokenState.ExpiringSoon || state == OAuthConnection.TokenState.Incomplete)
						{
							if (leaseTime > 0)
							{
								long tickCount3 = SystemHelpers.NowUnixMillis();
								while (SystemHelpers.NowUnixMillis() - tickCount3 < (long)leaseTime)
								{
									StringUtil2.G(OAuthConnection.sleepMonitor, 50, true);
								}
							}
						}
						if (state != OAuthConnection.TokenState.Valid)
						{
							this.ApplyTokenState(state, persistentToken);
						}
					}
					finally
					{
						// The store entry is removed in finally, so it is released even when the
						// refresh or request throws.
						long tickCount4 = SystemHelpers.NowUnixMillis();
						persistentToken.Remove("credentials");
						long tickCount5 = SystemHelpers.NowUnixMillis();
						this.connection.l("releaseLock operation took " + (tickCount5 - tickCount4) + " ms", 4, "AUTH", "Messag");
					}
				}
				// The persisted token string is split on ';' into name=value pairs, which become
				// connection properties. For example, "a=1;b=2" sets a to "1" and b to "2".
				string text = this.GetProperty("_persist_credentialstoken");
				if (text.Length > 0)
				{
					foreach (string text2 in StringUtil2.ou(text, true, ';'))
					{
						string name = StringHelper.e(text2, 0, text2.IndexOf('='));
						string value = StringHelper.Y(text2, text2.IndexOf('=') + 1);
						this.connection.a(name, value);
					}
				}
			}
		}

		private void ApplyTokenState(OAuthConnection.TokenState state, IConfigStore persistentToken)
		{
			// Missing always requests a new token. Expired and ExpiringSoon refresh when a refresh
			// command exists and request otherwise. Incomplete returns without writing; every
			// other state ends in WriteToken.
			if (state == OAuthConnection.TokenState.Missing)
			{
				this.RequestNewToken();
			}
			else if (state == OAuthConnection.TokenState.Expired || state == OAuthConnection.TokenState.ExpiringSoon)
			{
				if (this.credentialProvider.GetRefreshCommand() != null)
				{
					this.RefreshOrRenewToken();
				}
				else
				{
					this.RequestNewToken();
				}
			}
			else if (state == OAuthConnection.TokenState.Incomplete)
			{
				return;
			}
			this.WriteToken(persistentToken);
		}

		private void RefreshOrRenewToken()
		{
			// A failed refresh is logged at level 1 and falls back to a new request. A failure
			// there reaches the caller.
			try
			{
				this.RefreshToken();
			}
			catch (Exception ex)
			{
				this.connection.yA(ex, 1);
				this.connection.l("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
				this.RequestNewToken();
			}
		}

		private string GetPersistedToken()
		{
			return this.GetProperty("_persist_credentialstoken");
		}

		private string GetExpiresIn()
		{
			// When credentialsexpiresin is empty, the value is taken from _persist_expiresin and
			// cached under it. Because of this, the retry path's "1" takes precedence over the
			// persisted value.
			string text = this.GetProperty("credentialsexpiresin");
			if (text.Length <= 0)
			{
				text = this.GetProperty("_persist_expiresin");
				this.connection.a("credentialsexpiresin", text);
			}
			return text;
		}

		private string GetProperty(string name)
		{
			// A missing property reads as "", so callers can test Length without a null check.
			string connectionProperty = this.connection.GetConnectionProperty(name);
			if (connectionProperty != null)
			{
				return connectionProperty;
			}
			return "";
		}

		private static T RetryAfterExpiry<T>(Func<T> call)
		{
			// The finally block restores the depth even when the repeated call throws, so a failed
			// retry doesn't block retries on later calls from the same thread.
			OAuthConnection.expiryRetryDepth++;
			try
			{
				return call();
			}
			finally
			{
				OAuthConnection.expiryRetryDepth--;
			}
		}

		private static void RetryActionAfterExpiry(Action call)
		{
			// Adapts a void call to RetryAfterExpiry, so both shapes share the same depth
			// handling.
			OAuthConnection.RetryAfterExpiry(() => { call(); return true; });
		}

		private void RequestNewToken()
		{
			this.ExecuteTokenOperation(this.credentialProvider.GetRequestCommand());
		}

		private void RefreshToken()
		{
			this.ExecuteTokenOperation(this.credentialProvider.GetRefreshCommand());
		}

		private void ExecuteTokenOperation(OperationBase operation)
		{
			ItemList<DataRow2> rows = null;
			// The timestamp is set before the token query runs, so GetTokenState measures the age
			// of the token from the moment it was requested. Only the first returned row is
			// applied.
			this.connection.SetConnectionProperty("_persist_credentials_timestamp", "" + SystemHelpers.NowUnixMillis());
			rows = this.RunQuery(null, null, null, 0, operation, new SynchronizedHashtable(), 0, ExecuteFlags.FeQueryExecute);
			if (rows.CM() > 0)
			{
				this.ApplyTokenRow(rows.hx(0));
			}
		}

		private void ApplyTokenRow(DataRow2 row)
		{
			// credentialColumns maps property names to result columns. Each value for which ge
			// does not hold is stored under the property name and also under the column name. The
			// exception is "credentialstoken", whose value is split on ';' into separate
			// name=value properties instead.
			ItemEnumerator enumerator = this.credentialColumns.GetKeyReader();
			while (enumerator.lA())
			{
				string text = (string)enumerator.lV();
				string column = this.credentialColumns.Get(text);
				string text2 = row.UM(column);
				if (!StringUtil2.ge(text2))
				{
					this.connection.a(text, text2);
					if (!"credentialstoken".Equals(column))
					{
						this.connection.a(column, text2);
					}
					else
					{
						foreach (string text3 in StringUtil2.ou(text2, true, ';'))
						{
							string name = StringHelper.e(text3, 0, text3.IndexOf('='));
							string value = StringHelper.Y(text3, text3.IndexOf('=') + 1);
							this.connection.a(name, value);
						}
					}
				}
			}
		}

		protected internal virtual OAuthConnection.TokenState GetTokenState()
		{
			// The expiry value is in seconds and the timestamp in milliseconds, and -1 means the
			// token never expires. For example, with 3600 the token is Valid until 3,240,000 ms
			// have passed (90%), ExpiringSoon until 3,602,000 ms, and Expired after that. After a
			// retry sets the value to "1", fewer than 10,000 ms always remain, so the token is
			// ExpiringSoon at once and Expired from 3000 ms.
			if (this.GetPersistedToken().Length <= 0)
			{
				return OAuthConnection.TokenState.Missing;
			}
			string text = this.GetExpiresIn();
			string text2 = this.GetProperty("_persist_credentials_timestamp");
			if (text.Length <= 0 || text2.Length <= 0)
			{
				return OAuthConnection.TokenState.Incomplete;
			}
			long num = long.Parse(text);
			if (num == -1L)
			{
				return OAuthConnection.TokenState.Valid;
			}
			long num2 = long.Parse(text2);
			long num3 = SystemHelpers.NowUnixMillis() - num2;
			long num4 = num * 1000L;
			if (num3 > num4 * 0.9 || num4 - num3 < 10000L)
			{
				if (num3 >= num4 + 2000L)
				{
					return OAuthConnection.TokenState.Expired;
				}
				return OAuthConnection.TokenState.ExpiringSoon;
			}
			else
			{
				return OAuthConnection.TokenState.Valid;
			}
		}

		static OAuthConnection()
		{
			// sleepMonitor and tokenLock are static, so every instance waits and locks on the same
			// objects.
			OAuthConnection.sleepMonitor = new object();
			OAuthConnection.tokenProperties = new TypedHashtable<string, string>();
			OAuthConnection.tokenLock = new object();
		}
	}
}
