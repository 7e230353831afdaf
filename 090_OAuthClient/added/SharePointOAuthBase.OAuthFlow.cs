namespace OAuthClient
{
	internal abstract partial class SharePointOAuthBase
	{
		/// <summary>
		/// How a storage's OAuth settings are applied: OAuth 2 (OAuth) or OAuth 1 (OAuthAlt) settings with their URLs, the SSO
		/// properties (Custom), or the flows whose item carries only the callback flag (AuthorizationCode, ClientCredentials).
		/// </summary>
		internal enum OAuthFlow
		{
			OAuth,
			OAuthAlt,
			Custom,
			AuthorizationCode,
			ClientCredentials
		}
	}
}
