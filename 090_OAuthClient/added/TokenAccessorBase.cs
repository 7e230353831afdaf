// The refresh of an OAuth access token: the refresher that the program gives the process
// (RESTConnection.SetOAuthTokenRefresh: RefreshTokenAccessor, IConnection.M), read by OAuthHandler
// (src/SharePoint_Online_List.cs).

namespace OAuthClient
{
	internal partial interface TokenAccessorBase
	{
	}

	internal abstract partial class IConnection
	{
		private static TokenAccessorBase tokenAccessor;

		/// <summary>Sets the refresher of OAuth tokens of every connection of the process.</summary>
		public static void M(TokenAccessorBase accessor) { tokenAccessor = accessor; }
	}
}
