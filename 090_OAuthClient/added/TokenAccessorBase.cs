// The refresh of an OAuth access token (written from its callers): the refresher that the program gives the process
// (RESTConnection.SetOAuthTokenRefresh: RefreshTokenAccessor, IConnection.M). Its reader, OAuthHandler
// (src/SharePoint_Online_List.cs), is out of the build, so no member of the refresher is called yet.

namespace OAuthClient
{
	internal partial interface TokenAccessorBase
	{
	}

	/// <summary>Copies of the token sources of OAuthHandler (src/SharePoint_Online_List.cs), which RefreshTokenAccessor
	/// reads; to delete when that file builds.</summary>
	internal partial class OAuthHandler
	{
		public sealed class DictionaryTokenSource : OAuthHandler.ITokenSource {
			private System.Collections.IDictionary values;
			public DictionaryTokenSource(System.Collections.IDictionary source) {
				values = source;
			}
			public string GetTokenValue(string name) {
				return (string)values[name];
			}
		}
		public interface ITokenSource {
			string GetTokenValue(string name);
		}
	}

	internal abstract partial class IConnection
	{
		private static TokenAccessorBase tokenAccessor;

		/// <summary>Sets the refresher of OAuth tokens of every connection of the process.</summary>
		public static void M(TokenAccessorBase accessor) { tokenAccessor = accessor; }
	}
}
