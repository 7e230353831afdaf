/*
 * Exchanges a stored refresh token for new OAuth tokens. It sets the token endpoint, decrypts the
 * client credentials for the server version, and applies the refresh token and the refresh grant
 * type. It then requests the token and saves the access token, refresh token and expiry back into
 * the properties.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class OAuthRefreshTokenAuthenticator : OperationBase
	{
		public void Authenticate(ConnectionProperties properties)
		{
            OAuthContext context = OAuthContext.CreateFromSettings(properties);
			string serverVersion = properties.No("ServerVersion");
			context.SetAccessTokenUrl(ConnectionHelper.GetTokenUrl(serverVersion));
			EncryptionProvider encryptor = null;
			try
			{
				// Decryption works as in the access-token flow: the cipher is reset in finally and
				// any failure is wrapped in a ProviderException.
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
			// Without an oauthrefreshtoken property, the context keeps whatever refresh token
			// CreateFromSettings gave it.
			if (!StringUtil2.ge(properties.No("oauthrefreshtoken")))
			{
				context.SetRefreshToken(properties.No("oauthrefreshtoken"));
			}
			context.SetVersion("2.0");
			context.SetGrantType("refresh");
			OAuthHelper.RequestTokenByGrantType(context, properties, true, 0);
			this.SaveTokens(properties, context);
		}

		public string GetRedirectUrl()
		{
			return null;
		}

		public void SaveTokens(ConnectionProperties properties, OAuthContext context)
		{
			properties.py("OAuthAccessToken", context.GetToken());
			properties.py("OAuthRefreshToken", context.GetRefreshToken());
			properties.py("ExpiresIn", string.Concat(context.GetExpiresIn()));
			properties.BW();
		}
	}
}
