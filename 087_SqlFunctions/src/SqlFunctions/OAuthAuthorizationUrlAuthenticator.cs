/*
 * Produces the authorization URL a user must visit, instead of fetching tokens. It configures the
 * context with the authorize endpoint, scope, state, audience and a client id, builds the URL
 * through OAuthHelper and stores it in the properties under url.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class OAuthAuthorizationUrlAuthenticator : OperationBase
	{
		public void Authenticate(ConnectionProperties properties)
		{
            OAuthContext context = OAuthContext.CreateFromSettings(properties);
			string serverVersion = properties.No("ServerVersion");
			context.SetAuthorizeUrl(ConnectionHelper.GetAuthorizeUrl(serverVersion));
			if (!StringUtil2.ge(properties.No("scope")))
			{
				context.GetParamHeaders().a("scope", properties.No("scope"));
			}
			else
			{
				context.GetParamHeaders().a("scope", "offline_access");
			}
			context.SetCallbackUrl("https://oauth.provider.example/oauth/");
			if (!StringUtil2.ge(properties.No("CallbackUrl")))
			{
				context.GetParamHeaders().a("state", properties.No("CallbackUrl"));
			}
			else
			{
				context.GetParamHeaders().a("state", "http://localhost:33333");
			}
			context.SetVersion("2.0");
			if (!StringUtil2.ge(properties.No("audience")))
			{
				context.GetParamHeaders().a("audience", properties.No("audience"));
			}
			// A clientid property takes precedence; otherwise the value GetApiKey returns for the
			// server version is used as given.
			if (!StringUtil2.ge(properties.No("clientid")))
			{
				context.SetClientId(properties.No("clientid"));
			}
			else
			{
				context.SetClientId(ConnectionHelper.GetApiKey(serverVersion));
			}
			string url = OAuthHelper.BuildAuthorizationUrl(context, properties, true);
			this.SaveAuthorizationUrl(properties, url);
		}

		public string GetRedirectUrl()
		{
			return null;
		}

		public void SaveAuthorizationUrl(ConnectionProperties properties, string url)
		{
			properties.py("url", url);
			properties.BW();
		}
	}
}
