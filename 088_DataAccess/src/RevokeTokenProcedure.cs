/*
 * Revokes an OAuth token by posting to Google's revoke endpoint, authenticating with the current
 * token. It writes Success as true once the post returns.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal class RevokeTokenProcedure : CacheHandlerBase {

	private string revokeUrl = "https://oauth2.googleapis.com/revoke?token=";

	public string GetDescription() {
		return null;
	}

	public void Execute(CacheContext context) {
		HttpRequestConfig requestConfig = new HttpRequestConfig(context.PH(), ProviderHelpers.GetConnectionLogger(context));

		requestConfig.SetAuthHeader("Bearer " + context.dN("token"));
		requestConfig.SetContentType("application/json");

		requestConfig.GetErrorMessagePaths().b(0, "/json/error");
		requestConfig.GetErrorMessagePaths().b(1, "/json/error_description");

		string tokenToRevoke = context.dN("tokenToRevoke");

		if (!StringUtil.IsNullOrEmpty(tokenToRevoke)) {
			// The value thistoken means the bearer token itself is revoked; any other value is
			// appended as the token to revoke.
			if (StringUtil.Iq(tokenToRevoke, "thistoken")) {
				requestConfig.SetUrl(revokeUrl + context.dN("token"));
			} else {
				requestConfig.SetUrl(revokeUrl + tokenToRevoke);
			}
		} else {
			throw GoogleAuthMessages.CreateException("RevokeTokenException", "The attribute TokenToRevoke is required.", System.Array.Empty<object>());
		}

		new HttpRequest(requestConfig).Post();

		context.WA("Success", "true");

		context.Pu();
	}
}

}
