global using CredentialsExpiredException = SqlFunctions.ExpiredTokenException;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// What OAuthConnection names and no part holds (its twins 089's CredentialRetryConnection and 090's CredentialAwareConnection
	/// are out and name the same members unset), as its calls use them: CredentialsExpiredException is ExpiredTokenException,
	/// which 087's in-build RetryingDataAccess2 tests at the same places; the credential provider (089's TokenSource) tells
	/// whether the connection uses OAuth (IsTokenAuth; RetryingDataAccess2's GetOAuthMode() != 0 there) and gives the operations
	/// that get a new token and refresh one (GetRequestCommand, GetRefreshCommand); the credential columns map each connection
	/// property to the token row's column it is read from; the two flags and these come with the constructor (DataAccessBase's).
	/// </summary>
	internal partial class OAuthConnection
	{
		// GetTokenState's answers (089's TokenStatus): no token, no expiry or timestamp, valid, expiring soon, expired
		protected internal enum TokenState
		{
			Missing,
			Incomplete,
			Valid,
			ExpiringSoon,
			Expired
		}

		// 089's TokenSource
		private readonly IOAuthTokenSource credentialProvider;

		// 089's CredentialFields: connection property name -> token row column
		private readonly TypedHashtable<string, string> credentialColumns;

		// 089's ModernEncryption: the stored credentials are encrypted even without an OAuthEncryptKey
		private readonly bool encryptCredentials;

		// 089's StrictTokenUpdate: a failure to read or write the credentials file is raised, not skipped
		private readonly bool throwOnCredentialFileError;

		// 089's SyncRoot, WaitLock and PersistedSettings (assigned by the static constructor)
		private static object tokenLock;
		private static object sleepMonitor;
		private static TypedHashtable<string, string> tokenProperties;

		// DataAccessBase's constructor with what the token handling reads
		internal OAuthConnection(IDataContext context, IDataAccess next, IOAuthTokenSource provider, TypedHashtable<string, string> columns, bool encrypt, bool throwOnFileError) : base(context, next)
		{
			this.credentialProvider = provider;
			this.credentialColumns = columns;
			this.encryptCredentials = encrypt;
			this.throwOnCredentialFileError = throwOnFileError;
		}
	}

	/// <summary>OAuthConnection's credential provider, under its names (089's TokenSource).</summary>
	internal interface IOAuthTokenSource
	{
		// 089's IsTokenAuth: whether the connection authenticates with OAuth tokens
		bool IsTokenAuth(ProviderConnection2 connection);

		// 089's GetRequestCommand: the operation that gets a new token
		OperationBase GetRequestCommand();

		// 089's GetRefreshCommand: the operation that refreshes the token (null when there is none)
		OperationBase GetRefreshCommand();
	}

	internal partial class ProviderConnection2
	{
		// the token store, the timeout in seconds
		public IConfigStore m() { return this.GetTokenStore(); }

		public int vo() { return this.GetTimeoutSeconds(); }
	}
}
