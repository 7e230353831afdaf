/*
 * Obtains a Google OAuth access token along one of three paths and writes the results to the
 * context. With oauth_use_jwt set, a service-account JWT is exchanged at the token endpoint. With
 * the GCPInstanceAccount scheme, the token is read from the instance metadata server and the
 * method returns early. Otherwise a grant runs, either as an app flow that builds its own
 * authorization request or as a web flow that passes the caller's code, refreshToken and
 * redirect_uri to the settings. Tokens and expiry are written as authtoken, refresh_token and
 * expires_in.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal class GoogleOAuthProcedure : GoogleJwtOperation, CacheHandlerBase {

	public string GetDescription() {
		return null;
	}

	public void Execute(CacheContext context) {
		Connection = context;
		string accessToken, refreshToken;
		bool useJwt = StringUtil.Id(context.dN("oauth_use_jwt"), false);
		string authScheme = context.dN("AuthScheme");
		ProviderConnection connection = (ProviderConnection)context.dH("connection");
		bool usePkce = StringUtil.Iq(authScheme, "OAuthPKCE");
		// The client id and secret are demanded on every non-JWT path, including the instance
		// metadata path, which never sends them.
		if ((StringUtil.IsNullOrEmpty(context.dN("client_id")) || StringUtil.IsNullOrEmpty(context.dN("client_secret"))) && !useJwt) {
			throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.", System.Array.Empty<object>());
		}

		if (StringUtil.V()) {
			StringUtil.aY(context, null);
		}

		OAuthSettings settings = OAuthSettings.CreateFromConfig(Connection);
		settings.q("2.0");
		settings.xl("Google Authorization Successful!");
		settings.xC("Google Authorization Failed!");
		if (StringUtil.Id(context.dN("hiderequestfromlogfile"), true)) {
			settings.xh(true);
		}

		ColumnIndex responseParams;
		if (useJwt) {
			// 3600 seconds is passed as the fallback when jwt_validity_time is absent.
			int validityTime = StringUtil.Kh(context.dN("jwt_validity_time"), 3600);
			settings.xx(validityTime);
			settings.xU(context.dN("jwt_cert_store_password"));
			settings.xq(context.dN("jwt_cert_subject"));
			settings.mo(context.dN("jwt_subject"));
			settings.x("https://www.googleapis.com/oauth2/v3/token");
			settings.mz("https://www.googleapis.com/oauth2/v3/token");
			settings.xm("RSA-SHA256");
			settings.xN(connection.GetIntSetting("OfflineTestJWTTick", 0));
			string scope = connection.GetConnectionProperty("scope");
			if (StringUtil.IsNullOrEmpty(scope)) {
				scope = context.dN("scope");
			}

			if (!StringUtil.IsNullOrEmpty(scope)) {
				settings.xt(scope);
			}

			// A Google JSON key is handled by JwtCertificateLoader, which sets the private key and
			// client email on the settings. With PEMKEY_BLOB, that key is the text itself.
			// Otherwise the store type and store are passed through unchanged.
			if (StringUtil.Id(context.dN("use_google_json_key"), false)) {
				bool isKeyBlob = StringUtil.Iq(context.dN("jwt_cert_store_type"), "PEMKEY_BLOB");
				JwtCertificateLoader loader = new JwtCertificateLoader(settings, context.dN("jwt_cert_store"), isKeyBlob);
				loader.LoadCertificate();
			} else {
				settings.xK(context.dN("jwt_cert_store_type"));
				settings.xR(context.dN("jwt_cert_store"));
			}

			OAuthFlow.RequestToken(settings, context, true);
		} else {
			if (StringUtil.Iq(authScheme, "GCPInstanceAccount")) {
				HttpRequestConfig requestConfig = new HttpRequestConfig(context.PH(), ProviderHelpers.GetConnectionLogger(context));
				requestConfig.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
				requestConfig.SetContentType("application/json");
				requestConfig.SetAccept("application/json");
				requestConfig.AddHeader("Metadata-Flavor", "Google");
				requestConfig.SetEncodeSensitiveAttributes(true);
				requestConfig.SetSensitiveResponseAttributes("access_token,refresh_token");
				HttpRequest request = new HttpRequest(requestConfig, true);

				// Only access_token and expires_in are kept from the metadata response.
				// FilterException passes through unchanged, and any other failure is wrapped as a
				// CoreException. The request is reset either way, and errors from the reset are
				// ignored.
				try {
					string response = new RequestSubscriber().Y(request);
					JsonDocument json = new JsonDocument();
					json.b(true);
					json.R(response);
					json.J();
					json.J("/json/access_token");
					accessToken = StringUtil.Iv(json.E(), true);
					json.J("/json/expires_in");
					string expiresIn = StringUtil.Iv(json.E(), true);
					context.WA("authtoken", accessToken);
					context.WA("expires_in", expiresIn);
					context.WP("Google authentication", null);
					return;
				} catch (FilterException) {
					throw;
				} catch (Exception ex) {
					throw new ProviderException("CoreException", StringUtil.sw(ex));
				} finally {
					try {
						request.Reset();
					} catch (Exception) {
					}
				}
			}

			settings.x("https://accounts.google.com/o/oauth2/token");
			// The mode is upper-cased and defaults to Web; only APP selects the flow with a
			// callback URL, which falls back to the loopback address when callback_url is empty.
			string authMode = StringUtil.II(context.dN("authmode"), "Web").ToUpper();
			if (usePkce) {
				settings.mx(true);
				settings.mg("SHA256");
			}

			if (authMode.Equals("APP")) {
				GoogleAuthorizationUrlBuilder.BuildAuthorizationParameters(settings, context);
				string callbackUrl = context.dN("callback_url");
				if (StringUtil.IsNullOrEmpty(callbackUrl)) {
					callbackUrl = "http://127.0.0.1/";
				}

				settings.J(callbackUrl);
				OAuthFlow.ExecuteGrant(settings, context, true, 1);
			} else {
				settings.U(context.dN("code"));
				settings.xD(context.dN("refreshToken"));
				settings.J(context.dN("redirect_uri"));
				// In the web flow with PKCE, an empty verifier stops the procedure before the
				// grant is sent.
				if (usePkce) {
					settings.mR(context.dN("PKCEVerifier"));
					if (StringUtil.IsNullOrEmpty(settings.mg())) {
						throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "A PKCEVerifier is required when calling the GetOAuthAccessToken procedure with the OAuthPKCE AuthScheme.", System.Array.Empty<object>());
					}
				}

				OAuthFlow.ExecuteGrant(settings, context, true, 0);
			}
		}

		accessToken = settings.V();
		refreshToken = settings.xA();
		responseParams = settings.mC();
		// refresh_token and expires_in from the grant response are written before the access token
		// is.
		if (responseParams != null && responseParams.b() > 0) {
			DictionaryEnumerator keys = responseParams.C();
			while (keys.XtN()) {
				string key = (string)keys.XtX();
				key = key.ToLower();
				if (key.Equals("refresh_token")) {
					context.WA("refresh_token", (string)responseParams.T(key));
				}

				if (key.Equals("expires_in")) {
					context.WA("expires_in", (string)responseParams.T(key));
				}
			}
		}

		// A missing access token is an error only on the JWT path; on the other paths the empty
		// value is still written as authtoken.
		if (StringUtil.IsNullOrEmpty(accessToken) & useJwt) {
			throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "No access token received. Check that your scopes correct and space-separated. Current scopes: \'{0}\'", new object[] { settings.xR() });
		}

		context.WA("authtoken", accessToken);
		if (!StringUtil.IsNullOrEmpty(refreshToken)) {
			context.WA("refresh_token", refreshToken);
		}

		context.WP("Google authentication", null);
	}
}

}
