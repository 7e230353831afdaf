/*
 * Holds the OAuth settings shared by the authenticators and runs a token request in a fixed order.
 * ExecuteOAuth2 and ExecuteOAuth1 each call the overridable LoadConnectionSettings and then
 * ApplyRequestParameters, copy GrantType into the settings row, check the required URLs, forward
 * per-call values from the context, call ValidateCredentials and finally pass the operation and
 * row to context.LO. AuthenticateOAuth1 and AuthenticateOAuth2 choose the operation object, and
 * subclasses adjust the flow by overriding the three virtual methods.
 */
using System;

namespace ODataProvider
{
	internal class OAuthAuthenticatorBase
	{
		public string CallbackUrl;

		public string ClientId;

		public string ClientSecret;

		/// <summary>
		/// Set in LoadConnectionSettings, possibly replaced in ApplyRequestParameters, then written
		/// to the row as granttype before validation.
		/// </summary>
		public string GrantType;

		public string OAuthVersion;

		public string AuthorizationUrl;

		public string AccessTokenUrl;

		public string RequestTokenUrl;

		public string RefreshTokenUrl;

		public string TenantName;

		public string Scope;

		/// <summary>
		/// Passed as the last argument to OAuthRequestParams.AddOAuthParameters.
		/// </summary>
		public string DefaultEndpointVersion = OAuthRequestParams.LocalRedirectUrl;

		public string JwtCertificate;

		public bool UseEvdeFenCallback;

		public void AuthenticateOAuth1(IStreamContext context, DataRow2 settings)
		{
			ExecuteOAuth1(context, settings, new AccessTokenFetcher());
		}

		public void AuthenticateOAuth2(IStreamContext context, DataRow2 settings)
		{
			ExecuteOAuth2(context, settings, new OAuthAuthorizer());
		}

		/// <summary>
		/// Each value is taken from a connection property only when StringUtil.Nm does not hold for
		/// it; otherwise the current field value, such as a URL a subclass already formatted, is
		/// kept.
		/// </summary>
		protected internal virtual void LoadConnectionSettings(IStreamContext context, DataRow2 settings)
		{
			EvdeFen.Sql.IDataConnection dataConnection = (EvdeFen.Sql.IDataConnection)context.DV("connection");
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("OAuthVersion")))
			{
				OAuthVersion = dataConnection.GetConnectionProperty("OAuthVersion");
			}
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("OAuthAuthorizationUrl")))
			{
				AuthorizationUrl = dataConnection.GetConnectionProperty("OAuthAuthorizationUrl");
			}
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("OAuthAccessTokenUrl")))
			{
				AccessTokenUrl = dataConnection.GetConnectionProperty("OAuthAccessTokenUrl");
			}
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("OAuthRequestTokenUrl")))
			{
				RequestTokenUrl = dataConnection.GetConnectionProperty("OAuthRequestTokenUrl");
			}
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("OAuthRefreshTokenURL")))
			{
				RefreshTokenUrl = dataConnection.GetConnectionProperty("OAuthRefreshTokenURL");
			}
			// The authscheme branches are tested in order and the first match wins; OAuthGrantType
			// is read only when authscheme matches none of them, and if nothing matches, GrantType
			// keeps its current value.
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("authscheme")) && (StringUtil.TL("AzurePassword", dataConnection.GetConnectionProperty("authscheme")) || StringUtil.TL("OAuthPassword", dataConnection.GetConnectionProperty("authscheme"))))
			{
				GrantType = "Password";
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty("authscheme")) && StringUtil.TL("OAuthClient", dataConnection.GetConnectionProperty("authscheme")))
			{
				GrantType = "Client";
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty("authscheme")) && StringUtil.TL("OAuthImplicit", dataConnection.GetConnectionProperty("authscheme")))
			{
				GrantType = "Implicit";
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty("authscheme")) && StringUtil.TL("OAuthSAML1", dataConnection.GetConnectionProperty("authscheme")))
			{
				GrantType = "SAML_1";
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty("authscheme")) && StringUtil.TL("OAuthSAML2", dataConnection.GetConnectionProperty("authscheme")))
			{
				GrantType = "SAML_2";
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty("OAuthGrantType")))
			{
				GrantType = dataConnection.GetConnectionProperty("OAuthGrantType");
			}
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("oauthjwtcert")))
			{
				JwtCertificate = dataConnection.GetConnectionProperty("oauthjwtcert");
			}
		}

		/// <summary>
		/// URLs and version are written to the row before AddOAuthParameters, and client_id,
		/// client_secret and callback_url are read back from the row afterwards, so the client
		/// values reflect that call's changes.
		/// </summary>
		protected internal virtual void ApplyRequestParameters(IStreamContext context, DataRow2 settings)
		{
			settings.Lc("version", OAuthVersion);
			settings.Lc("OAuthAuthorizationUrl", AuthorizationUrl);
			settings.Lc("OAuthAccessTokenUrl", AccessTokenUrl);
			settings.Lc("oauthversion", OAuthVersion);
			settings.Lc("useEvdeFenCallback", UseEvdeFenCallback.ToString());
			OAuthRequestParams.AddOAuthParameters((EvdeFen.Sql.IDataConnection)context.DV("connection"), settings, Scope, TenantName, DefaultEndpointVersion);
			ClientId = settings.Dq("client_id");
			ClientSecret = settings.Dq("client_secret");
			CallbackUrl = settings.Dq("callback_url");
			settings.Lc("callbackurl", CallbackUrl);
			// A granttype from the context beats the settings value, and either replaces the grant
			// type from LoadConnectionSettings.
			if (!StringUtil.Nm(context.pp("granttype")))
			{
				GrantType = context.pp("granttype");
				return;
			}
			if (!StringUtil.Nm(settings.Dq("granttype")))
			{
				GrantType = settings.Dq("granttype");
			}
		}

		/// <summary>
		/// The order matters: URLs are checked only after both configuration steps, and
		/// ValidateCredentials runs after ApplyRequestParameters has filled ClientId and
		/// ClientSecret.
		/// </summary>
		protected internal void ExecuteOAuth2(IStreamContext context, DataRow2 settings, CommandBase operation)
		{
			LoadConnectionSettings(context, settings);
			ApplyRequestParameters(context, settings);
			settings.Lc("granttype", GrantType);
			if (!StringUtil.Nm(OAuthVersion) && OAuthVersion.Equals("1.0") && StringUtil.Nm(RequestTokenUrl))
			{
				throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", Array.Empty<object>());
			}
			if (StringUtil.Nm(AccessTokenUrl))
			{
				throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", Array.Empty<object>());
			}
			// For a refresh grant, the access token URL already written to the row is overwritten
			// with RefreshTokenUrl when one is set.
			if (StringUtil.TL("REFRESH", GrantType) && !StringUtil.Nm(RefreshTokenUrl))
			{
				settings.Lc("OAuthAccessTokenUrl", RefreshTokenUrl);
			}
			if (!StringUtil.Nm(context.pp("AuthToken")))
			{
				settings.Lc("AuthToken", context.pp("AuthToken"));
			}
			if (!StringUtil.Nm(context.pp("AuthSecret")))
			{
				settings.Lc("AuthSecret", context.pp("AuthSecret"));
			}
			if (!StringUtil.Nm(context.pp("OAuthVersion")))
			{
				settings.Lc("OAuthVersion", context.pp("OAuthVersion"));
			}
			ValidateCredentials();
			context.LO(operation, settings);
		}

		/// <summary>
		/// Follows the same sequence as ExecuteOAuth2 and additionally forwards authmode, Verifier
		/// and State from the context.
		/// </summary>
		protected internal void ExecuteOAuth1(IStreamContext context, DataRow2 settings, CommandBase operation)
		{
			LoadConnectionSettings(context, settings);
			ApplyRequestParameters(context, settings);
			settings.Lc("granttype", GrantType);
			if (!StringUtil.Nm(OAuthVersion) && OAuthVersion.Equals("1.0") && StringUtil.Nm(RequestTokenUrl))
			{
				throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", Array.Empty<object>());
			}
			if (StringUtil.Nm(AccessTokenUrl))
			{
				throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", Array.Empty<object>());
			}
			// String.Equals is exact here, so only the upper-case "REFRESH" swaps in the refresh
			// URL.
			if ("REFRESH".Equals(GrantType) && !StringUtil.Nm(RefreshTokenUrl))
			{
				settings.Lc("OAuthAccessTokenUrl", RefreshTokenUrl);
			}
			if (!StringUtil.Nm(context.pp("authmode")))
			{
				// Any authmode other than "web" in any letter case becomes App.
				if (context.pp("authmode").ToLower().Equals("web"))
				{
					settings.Lc("authmode", "Web");
				}
				else
				{
					settings.Lc("authmode", "App");
				}
			}
			if (!StringUtil.Nm(context.pp("Verifier")))
			{
				settings.Lc("verifier", context.pp("Verifier"));
			}
			if (!StringUtil.Nm(context.pp("AuthToken")))
			{
				settings.Lc("AuthToken", context.pp("AuthToken"));
			}
			if (!StringUtil.Nm(context.pp("AuthSecret")))
			{
				settings.Lc("AuthSecret", context.pp("AuthSecret"));
			}
			if (!StringUtil.Nm(context.pp("State")))
			{
				settings.Lc("State", context.pp("State"));
			}
			if (!StringUtil.Nm(context.pp("OAuthVersion")))
			{
				settings.Lc("OAuthVersion", context.pp("OAuthVersion"));
			}
			ValidateCredentials();
			context.LO(operation, settings);
		}

		/// <summary>
		/// Without a JWT certificate, every grant except PASSWORD and SAML_1 needs both a client id
		/// and a client secret.
		/// </summary>
		protected internal virtual void ValidateCredentials()
		{
			if (StringUtil.Nm(JwtCertificate) && !StringUtil.TL(GrantType, "PASSWORD") && !StringUtil.TL(GrantType, "SAML_1") && (StringUtil.Nm(ClientId) || StringUtil.Nm(ClientSecret)))
			{
				throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", Array.Empty<object>());
			}
		}
	}
}
