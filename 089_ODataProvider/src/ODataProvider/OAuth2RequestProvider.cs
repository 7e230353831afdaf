/*
 * Extends the base authenticator's settings with an OAuth 2.0 endpoint version and a callback
 * flag, and copies a scope into them. A scope given in the stream context wins over the
 * connection's scope property. Client id and secret are both returned empty.
 */
namespace ODataProvider
{
	internal class OAuth2RequestProvider : AzureAuthenticatorBase
	{
		protected internal string AuthEndpointKey = "AuthURL";

		public OAuth2RequestProvider()
		{
		}

		public OAuth2RequestProvider(string authEndpointKey)
			: this()
		{
			AuthEndpointKey = authEndpointKey;
		}

		public override DataRow2 CreateSettings(IStreamContext context)
		{
			DataRow2 settings = base.CreateSettings(context);
			EvdeFen.Sql.IDataConnection dataConnection = (EvdeFen.Sql.IDataConnection)context.DV("connection");
			dataConnection.GetConnectionProperty("oauthgranttype");
			settings.Lc("useEvdeFenCallback", "true");
			settings.Lc("oauthendpointversion", "2.0");
			// The connection's scope is used only when StringUtil.Nm rejects the context's value.
			if (!StringUtil.Nm(context.pp("scope")))
			{
				settings.Lc("scope", context.pp("scope"));
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty("scope")))
			{
				settings.Lc("scope", dataConnection.GetConnectionProperty("scope"));
			}
			return settings;
		}

		public override string GetClientId()
		{
			return "";
		}

		public override string GetClientSecret()
		{
			return "";
		}
	}
}
