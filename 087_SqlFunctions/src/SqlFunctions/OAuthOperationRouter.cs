/*
 * Dispatches a connection's OAuth operations. It builds a settings session from the connection and
 * adds client parameters, merged properties, the server version and the audience. It then runs the
 * authenticator matching OperationName with those settings. Operation names other than the three
 * handled return without running any authenticator.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class OAuthOperationRouter : OperationBase
	{
		public void Authenticate(ConnectionProperties properties)
		{
			IDataContext connection = (IDataContext)properties.UR("connection");
			DataRow2 settings = SessionFactory.CreateSession();
			QueryRewriter.T(settings, connection);
			OAuthParameterBuilder.SetClientParameters(connection, settings, null, null, OAuthParameterBuilder.DefaultLocalCallbackUrl);
			OAuthConnectionMerger.MergeOAuthSettings(properties, settings);
			if (!StringUtil2.ge(connection.GetConnectionProperty("ServerVersion")))
			{
				settings.pU("ServerVersion", connection.GetConnectionProperty("ServerVersion"));
			}
			// audience is the connection's URL property when set, otherwise the same base URL the
			// data access layer uses.
			if (!StringUtil2.ge(connection.GetConnectionProperty("URL")))
			{
				settings.pU("audience", connection.GetConnectionProperty("URL"));
			}
			else
			{
				settings.pU("audience", ConnectionHelper.GetBaseUrl(connection));
			}
			string operationName = properties.No("OperationName");
			if (StringUtil2.co("GetOAuthAccessToken", operationName))
			{
				properties.InvokeWithItem(new OAuthAccessTokenAuthenticator(), settings);
				return;
			}
			if (StringUtil2.co("GetOAuthAuthorizationUrl", operationName))
			{
				// Only callbackurl and clientid parameters with values are copied, so empty values
				// keep whatever the settings already held. Other parameters are ignored.
				QueryParameterCollection queryParameterCollection = (QueryParameterCollection)properties.UR("parameters");
				for (int i = 0; i < queryParameterCollection.Size(); i++)
				{
					QueryParameter queryParameter = queryParameterCollection.Get(i);
					if (StringUtil2.ch("callbackurl", queryParameter.GetName()))
					{
						if (!StringUtil2.ge(queryParameter.GetValueAsString()))
						{
							settings.pU("callbackurl", queryParameter.GetValueAsString());
						}
					}
					else if (StringUtil2.ch("clientid", queryParameter.GetName()))
					{
						if (!StringUtil2.ge(queryParameter.GetValueAsString()))
						{
							settings.pU("clientid", queryParameter.GetValueAsString());
						}
					}
				}
				properties.InvokeWithItem(new OAuthAuthorizationUrlAuthenticator(), settings);
				return;
			}
			if (!StringUtil2.co("RefreshOAuthAccessToken", operationName))
			{
				return;
			}
			// A refresh token passed to the operation overrides any value already in the settings.
			if (!StringUtil2.ge(properties.No("oauthrefreshtoken")))
			{
				settings.pU("oauthrefreshtoken", properties.No("oauthrefreshtoken"));
			}
			properties.InvokeWithItem(new OAuthRefreshTokenAuthenticator(), settings);
		}

		public string GetRedirectUrl()
		{
			return null;
		}
	}
}
