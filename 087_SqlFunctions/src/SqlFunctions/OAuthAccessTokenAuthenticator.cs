/*
 * Obtains OAuth 2.0 tokens for a connection and writes them back into the properties. It fills an
 * OAuthContext from the settings and supplies the client credentials stored for the server
 * version. It then sets the authorize and token endpoints plus state, scope and audience, and asks
 * OAuthHelper for a token. Credential decryption failures and authorization errors reported by the
 * server are turned into ProviderException.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class OAuthAccessTokenAuthenticator : OperationBase
	{
		public void Authenticate(ConnectionProperties properties)
		{
            OAuthContext context = OAuthContext.CreateFromSettings(properties);
			string serverVersion = properties.No("ServerVersion");
			EncryptionProvider encryptor = null;
			try
			{
				// The cipher is reset in finally whether or not decryption succeeds. If
				// CreateCipher returns null, the client id and secret stay unset, and any
				// exception is wrapped with the original as its inner exception.
				encryptor = OAuthManager.CreateCipher("PASSWORD", StringUtil2.Qh(EncryptionProvider.DefaultSalt));
				if (encryptor != null)
				{
					context.SetClientId(encryptor.Decrypt(ConnectionHelper.GetApiKey(serverVersion)));
					context.SetClientSecret(encryptor.Decrypt(ConnectionHelper.GetClientSecret(serverVersion)));
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("Encryptor", StringUtil2.QA(ex), ex);
			}
			finally
			{
				if (encryptor != null)
				{
					encryptor.Reset();
				}
			}
			context.SetAuthorizeUrl(ConnectionHelper.GetAuthorizeUrl(serverVersion));
			context.SetAccessTokenUrl(ConnectionHelper.GetTokenUrl(serverVersion));
			context.SetCallbackUrl("https://oauth.provider.example/oauth/");
			context.SetVersion("2.0");
			// The state parameter carries the CallbackUrl property, or a fixed local address when
			// that property is absent. Scope defaults to offline_access, and audience is sent only
			// when it is configured.
			if (!StringUtil2.ge(properties.No("CallbackUrl")))
			{
				context.GetParamHeaders().a("state", properties.No("CallbackUrl"));
			}
			else
			{
				context.GetParamHeaders().a("state", "http://localhost:33333");
			}
			if (!StringUtil2.ge(properties.No("scope")))
			{
				context.GetParamHeaders().a("scope", properties.No("scope"));
			}
			else
			{
				context.GetParamHeaders().a("scope", "offline_access");
			}
			if (!StringUtil2.ge(properties.No("audience")))
			{
				context.GetParamHeaders().a("audience", properties.No("audience"));
			}
			string authMode = properties.No("AuthMode");
			try
			{
				// An AuthMode that StringUtil2.ch matches to WEB requests with grant argument 0;
				// every other or missing mode uses 1.
				if (!StringUtil2.ge(authMode) && StringUtil2.ch(authMode, "WEB"))
				{
					OAuthHelper.RequestTokenByGrantType(context, properties, true, 0);
				}
				else
				{
					OAuthHelper.RequestTokenByGrantType(context, properties, true, 1);
				}
			}
			catch (ProviderException)
			{
				// When the callback returned an error and no verifier was obtained, the error and
				// the optional description become the message of a new ProviderException with code
				// 500. Otherwise the original exception is rethrown unchanged.
				string name = StringUtil2.cB(properties.No("errorDescriptionParameterName"), "error");
				string error = (string)context.GetUrlParams().f("error");
				if (!StringUtil2.ge(error) && StringUtil2.ge(context.GetVerifier()))
				{
					string message = StringUtil2.oN(error);
					string description = (string)context.GetUrlParams().f(name);
					if (!StringUtil2.ge(description))
					{
						message = message + " : " + StringUtil2.oN(description);
					}
					throw new ProviderException("500", message);
				}
				throw;
			}
			this.SaveTokens(properties, context);
		}

		public string GetRedirectUrl()
		{
			return null;
		}

		/// <summary>
		/// The expiry is stored as text through string.Concat alongside both tokens.
		/// </summary>
		public void SaveTokens(ConnectionProperties properties, OAuthContext context)
		{
			properties.py("OAuthAccessToken", context.GetToken());
			properties.py("OAuthRefreshToken", context.GetRefreshToken());
			properties.py("ExpiresIn", string.Concat(context.GetExpiresIn()));
			properties.BW();
		}
	}
}
