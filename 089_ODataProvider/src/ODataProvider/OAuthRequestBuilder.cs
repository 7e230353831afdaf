/*
 * Gathers OAuth settings from the connection, copies them into the request Payload, checks the
 * required values, then adds values from the session. GetOAuthAccessToken is the entry point. It
 * calls LoadSettings before ApplyParameters because ApplyParameters reads the fields that
 * LoadSettings fills. Subclasses can override LoadSettings. ApplyExtraParameters runs last, so an
 * override can replace any Payload entry set before it.
 */
using System;

namespace ODataProvider
{
	internal class OAuthRequestBuilder : ODataRequestBuilder
	{
		public string AzureResource;
		public string AzureTenant;
		public string CallbackUrl;
		public string ClientId;
		public string ClientSecret;
		public string GrantType;
		public string OAuthVersion;
		public string AuthorizationUrl;
		public string AccessTokenUrl;
		public string RequestTokenUrl;
		public string RefreshTokenUrl;

		protected internal virtual void LoadSettings()
		{
			this.OAuthVersion = Connection.GetConnectionProperty("OAuthVersion");
			AuthorizationUrl = Connection.GetConnectionProperty("OAuthAuthorizationUrl");
			AccessTokenUrl = Connection.GetConnectionProperty("OAuthAccessTokenUrl");
			this.RequestTokenUrl = Connection.GetConnectionProperty("OAuthRequestTokenUrl");
			RefreshTokenUrl = Connection.GetConnectionProperty("OAuthRefreshTokenURL");
			// Each Azure property falls back to its "AzureAD" variant when StringUtil.Nm is true
			// for the first value.
			string text = Connection.GetConnectionProperty("AzureResource");
			if (StringUtil.Nm(text))
			{
				text = Connection.GetConnectionProperty("AzureADResource");
			}
			AzureResource = text;
			string text2 = Connection.GetConnectionProperty("AzureTenant");
			if (StringUtil.Nm(text2))
			{
				text2 = Connection.GetConnectionProperty("AzureADTenant");
			}
			// AzureTenant is assigned only when a value passes the check. Otherwise it keeps
			// whatever it already held.
			if (!StringUtil.Nm(text2))
			{
				AzureTenant = text2;
			}
			GrantType = StringUtil.Tf(Payload.Dq("OAuthGrantType"), Connection.GetConnectionProperty("OAuthGrantType"));
			ClientId = Connection.GetConnectionProperty("oauthclientid");
			ClientSecret = Connection.GetConnectionProperty("oauthclientsecret");
			if (!StringUtil.Nm(Connection.GetConnectionProperty("CallbackUrl")))
			{
				this.CallbackUrl = Connection.GetConnectionProperty("CallbackUrl");
			}
		}

		protected internal void ApplyParameters()
		{
			Payload.Lc("version", this.OAuthVersion);
			Payload.Lc("OAuthAuthorizationUrl", AuthorizationUrl);
			Payload.Lc("OAuthAccessTokenUrl", AccessTokenUrl);
			if (!StringUtil.Nm(AzureResource))
			{
				Payload.Lc("param:resource", AzureResource);
				if (!StringUtil.Nm(AzureTenant))
				{
					// With both a resource and a tenant present, the tenant overwrites the
					// "version" entry set at the top of this method.
					Payload.Lc("version", AzureTenant);
				}
			}
			Payload.Lc("callbackurl", this.CallbackUrl);
			Payload.Lc("oauthversion", this.OAuthVersion);
		}

		protected internal void GetOAuthAccessToken(IStreamContext context)
		{
			LoadSettings();
			ApplyParameters();
			// The connection's scope is used only when the Payload has none yet.
			if (StringUtil.Nm(Payload.Dq("scope")) && !StringUtil.Nm(Connection.GetConnectionProperty("scope")))
			{
				Payload.Lc("scope", Connection.GetConnectionProperty("scope"));
			}
			// A granttype in the stream context replaces the one loaded from the Payload or
			// connection.
			if (!StringUtil.Nm(context.pp("granttype")))
			{
				GrantType = context.pp("granttype");
			}
			Payload.Lc("granttype", GrantType);
			// OAuth 1.0 also needs a request token URL. An access token URL is required for every
			// version.
			if (!StringUtil.Nm(this.OAuthVersion) && this.OAuthVersion.Equals("1.0") && StringUtil.Nm(this.RequestTokenUrl))
			{
				throw LocalizedMessages.CreateError("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", Array.Empty<object>());
			}
			if (StringUtil.Nm(AccessTokenUrl))
			{
				throw LocalizedMessages.CreateError("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", Array.Empty<object>());
			}
			// An exact, upper-case "REFRESH" grant points the access token URL entry at the
			// refresh URL. This happens only after the non-empty check above has already passed.
			if ("REFRESH".Equals(GrantType) && !StringUtil.Nm(RefreshTokenUrl))
			{
				Payload.Lc("OAuthAccessTokenUrl", RefreshTokenUrl);
			}
			// Client id and secret are required unless StringUtil.TL matches the grant type to
			// "PASSWORD".
			if (!StringUtil.TL(GrantType, "PASSWORD") && (StringUtil.Nm(ClientId) || StringUtil.Nm(ClientSecret)))
			{
				throw LocalizedMessages.CreateError("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", Array.Empty<object>());
			}
			if (!StringUtil.Nm(context.pp("authmode")))
			{
				// "web" in any letter case selects Web. Any other non-empty authmode selects App.
				if (context.pp("authmode").ToLower().Equals("web"))
				{
					Payload.Lc("authmode", "Web");
				}
				else
				{
					Payload.Lc("authmode", "App");
				}
			}
			if (!StringUtil.Nm(Session.pp("AuthToken")))
			{
				Payload.Lc("AuthToken", Session.pp("AuthToken"));
			}
			if (!StringUtil.Nm(Session.pp("AuthSecret")))
			{
				Payload.Lc("AuthSecret", Session.pp("AuthSecret"));
			}
			if (!StringUtil.Nm(Session.pp("CallbackUrl")))
			{
				Payload.Lc("CallbackUrl", Session.pp("CallbackUrl"));
			}
			ApplyExtraParameters();
		}

		protected internal virtual void ApplyExtraParameters()
		{
		}
	}
}
