namespace SqlFunctions
{
	// ConnectionHelper's app credentials and endpoints, which the three OAuth authenticators call.
	internal static partial class ConnectionHelper
	{
		/// <summary>The app credentials and OAuth endpoints of a server version: the product's values are not in the
		/// code, so none is given (empty), and the OAuth steps ask for the connection's own.</summary>
		public static string GetApiKey(string serverVersion)
		{
			return string.Empty;
		}

		public static string GetClientSecret(string serverVersion)
		{
			return string.Empty;
		}

		public static string GetAuthorizeUrl(string serverVersion)
		{
			return string.Empty;
		}

		public static string GetTokenUrl(string serverVersion)
		{
			return string.Empty;
		}
	}
}
