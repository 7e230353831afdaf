/*
 * Fills OAuth settings with the values an authorization request needs and turns them into a URL
 * through OAuthFlow. The parameter step is public so that GoogleOAuthProcedure can reuse it in its
 * app mode.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal class GoogleAuthorizationUrlBuilder : CacheHandlerBase {

	public string GetDescription() {
		return null;
	}

	public void Execute(CacheContext context) {
		GoogleJwtOperation.ApplyGoogleCertType(context, new GetOAuthAuthorizationUrlProcedure());
	}

	public static void BuildAuthorizationParameters(OAuthSettings settings, CacheContext context) {
		ProviderConnection connection = (ProviderConnection) context.dH("connection");
		settings.q("2.0");
		settings.g("https://accounts.google.com/o/oauth2/auth");
		settings.J(context.dN("redirect_uri"));
		// An absent response_type counts as "code"; any other value selects the implicit flow.
		if (StringUtil.II(context.dN("response_type"), "code").ToLower().Equals("code")) {
			settings.mU("code");
		} else {
			settings.mU("implicit");
		}

		// A scope set on the connection wins over one passed with the request.
		string scope = connection.GetConnectionProperty("scope");
		if (StringUtil.IsNullOrEmpty(scope)) {
			scope = context.dN("scope");
		}

		if (!StringUtil.IsNullOrEmpty(scope)) {
			settings.mC().Y("scope", scope);
		}

		string prompt = StringUtil.II(context.dN("prompt"), "select_account").ToLower();
		// Both the default and an explicit select_account are sent as "select_account consent".
		// Other prompts are sent lower-cased, as given.
		if (prompt.Equals("select_account")) {
			prompt += " consent";
		}

		settings.mC().Y("access_type", StringUtil.II(context.dN("access_type"), "online").ToLower());
		settings.mC().Y("prompt", prompt);
	}

	public static string BuildAuthorizationUrl(OAuthSettings settings, CacheContext context) {
		BuildAuthorizationParameters(settings, context);
		return OAuthFlow.BuildAuthorizationUrl(settings, context, true);
	}
}

}
