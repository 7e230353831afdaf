// The refresh of an OAuth access token (written from its callers): OAuthHandler (src/SharePoint_Online_List.cs)
// refreshes by its own script unless the program gave the process a refresher (RESTConnection.SetOAuthTokenRefresh:
// RefreshTokenAccessor, IConnection.M), which then exchanges the refresh token; both implement ExchangeRefreshToken.
using System.Collections;

namespace OAuthClient
{
	internal interface TokenAccessorBase
	{
		/// <summary>The token values that the refresh token and context in values give.</summary>
		OAuthHandler.ITokenSource ExchangeRefreshToken(IDictionary values);
	}

	/// <summary>The program's refresher under the name its base calls (the class got the word partial).</summary>
	internal partial class RefreshTokenAccessor
	{
		public OAuthHandler.ITokenSource ExchangeRefreshToken(IDictionary values) { return this.ReadRefreshToken(values); }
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

		/// <summary>The refresher that the program set, or null.</summary>
		public TokenAccessorBase GetTokenAccessor() { return tokenAccessor; }
	}
}
