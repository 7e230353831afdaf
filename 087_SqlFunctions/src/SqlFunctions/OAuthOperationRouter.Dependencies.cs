using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// What OAuthOperationRouter builds its authenticators' settings with: no part or twin holds these helpers;
	/// each matches the router's call and the readers of the row it fills: the connection's OAuth properties
	/// under their connection names (T), the client's parameters with a local callback URL (OAuthParameterBuilder), and the
	/// operation's own input over them, mapped to the names OAuthContext.CreateFromSettings reads (OAuthConnectionMerger,
	/// over OAuthHelper.CopyOAuthSettings and ApplyJwtSettings, which nothing else calls); InvokeWithItem runs an authenticator with
	/// the row as its input (OperationContext.InvokeWithItem).
	/// </summary>
	internal static partial class QueryRewriter
	{
		// The connection property names that OAuthHelper.CopyOAuthSettings and ApplyJwtSettings read from the row
		private static readonly string[] OAuthPropertyNames = { "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthAuthorizationUrl", "OAuthAccessTokenUrl", "CallbackUrl", "IncludeCallbackURL", "OAuthClientId", "OAuthClientSecret", "ResponseType", "GrantType", "OtherOptions", "PostData", "OAuthRefreshToken", "OAuthRequestTokenUrl", "SignMethod", "OAuthVersion", "oauthusejwt", "OAuthJWTCert", "OAuthJWTAudience", "OAuthJWTIssuer", "OAuthJWTSubject", "OAuthJWTValidityTime", "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthJWTCertPassword", "Scope" };

		// OAuthOperationRouter: the connection's OAuth properties that are set, into the row under their names (the router's call settles it)
		public static void T(DataRow2 row, IDataContext connection)
		{
			foreach (string name in OAuthPropertyNames)
			{
				string value = connection.GetConnectionProperty(name);
				if (!string.IsNullOrEmpty(value))
				{
					row.pU(name, value);
				}
			}
		}
	}

	internal static class OAuthParameterBuilder
	{
		// the local callback the authenticators fall back on (OAuthAccessTokenAuthenticator's default state)
		public const string DefaultLocalCallbackUrl = "http://localhost:33333";

		// OAuthOperationRouter: a client id and secret when given (the router gives none: the connection's stay), and the
		// default callback URL when the connection sets none
		public static void SetClientParameters(IDataContext connection, DataRow2 settings, string clientId, string clientSecret, string defaultCallbackUrl)
		{
			if (!string.IsNullOrEmpty(clientId))
			{
				settings.pU("OAuthClientId", clientId);
			}
			if (!string.IsNullOrEmpty(clientSecret))
			{
				settings.pU("OAuthClientSecret", clientSecret);
			}
			if (string.IsNullOrEmpty(settings.UM("CallbackUrl")))
			{
				settings.pU("CallbackUrl", defaultCallbackUrl);
			}
		}
	}

	internal static class OAuthConnectionMerger
	{
		// OAuthOperationRouter: the operation's input over the connection's values, then the OAuth names mapped
		public static void MergeOAuthSettings(ConnectionProperties properties, DataRow2 settings)
		{
			StringUtil2.oy(properties.BB(), settings, true);
			OAuthHelper.CopyOAuthSettings(settings);
			OAuthHelper.ApplyJwtSettings(settings);
		}
	}

	internal partial interface ConnectionProperties
	{
		// OAuthOperationRouter: an authenticator run with the settings as its input item
		void InvokeWithItem(OperationBase operation, DataRow2 inputItem);
	}
}
