/*
 * Runs OAuth 1.0 and 2.0 authorization flows by filling an OAuthClient from an OAuthSettings
 * object, sending the request and copying the resulting tokens and response parameters back.
 * ExecuteGrant is the entry point: it picks the password grant, the interactive
 * authorize-then-token flow, or a code exchange. The interactive flow starts a local redirect
 * listener, builds the authorization URL with BuildAuthorizationUrl, opens a browser and waits for
 * the callback before RequestToken runs. OAuthSettings carries state between the steps. When
 * isUpdate is false and a CacheContext is given, tokens, response parameters and the URL are
 * written to the cache as "token", "token_secret", "param:<name>" and "url", and the cache is then
 * saved.
 */
using System;
using EvdeFen.Sql;
using System.Runtime.InteropServices;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields of its own. Every method is static and keeps all state in the OAuthSettings
    /// and CacheContext arguments, so the order of calls decides what each step sees.
    /// </summary>
    internal class OAuthFlow
	{
		/// <summary>
		/// Configures a client from the settings and returns the URL the user must visit. For OAuth
		/// 1.0 it first fetches a request token; for 2.0 it may add a PKCE challenge. It is called
		/// with isUpdate true from the listener flow, which keeps cache writes out of that path and
		/// sends 1.0 response parameters into SavedParameters instead.
		/// </summary>
		public static string BuildAuthorizationUrl(OAuthSettings oauthAccess, CacheContext props, bool isUpdate)
		{
			OAuthClient req;

			// A configured HttpConfig takes precedence over the cache for building the client. The
			// same choice is made in RequestToken.
			if (oauthAccess.HttpConfig() != null)
			{
				req = new OAuthClient(oauthAccess.HttpConfig());
			}
			else
			{
				req = new OAuthClient(props);
			}

			// Tracks whether the 1.0 request-token call threw, so the finally block can flag the
			// cache entry as an error.
			bool isError = false;

            // A missing version is treated as OAuth 1.0, which leads to the request-token round
            // trip below.
            string version = StringUtil.Coalesce(oauthAccess.OAuthVersion(), "1.0");
			req.SetOAuthVersion(version);

			// A callback already resolved by the listener or by ConfigureEvdefenState wins over
			// the configured one.
			if (!StringUtil.IsNullOrEmpty(oauthAccess.ActualCallbackUrl()))
			{
				req.SetCallbackUrl(oauthAccess.ActualCallbackUrl());
			}
			else
			{
				// For the fixed hosted callback URL, the state parameter is checked and may be
				// folded into ActualCallbackUrl. That value is not read back here; the configured
				// callback is still what gets set.
				if ("https://oauth.vendor.example/oauth/".Equals(oauthAccess.CallbackUrl()))
				{
					ConfigureEvdefenState(oauthAccess);
				}

				req.SetCallbackUrl(oauthAccess.CallbackUrl());
			}

			req.SetClientId(oauthAccess.ClientId());
			req.SetClientSecret(oauthAccess.ClientSecret());
			req.SetScope(oauthAccess.AuthScheme());
			req.SetLogFile(oauthAccess.LogFile());
			req.SetVerbosity(oauthAccess.Verbosity());
            req.SetUseRedirectUri(oauthAccess.UseRedirectUri());
            req.SetSubject(oauthAccess.Subject());
            // The audience is taken from CachedRedirectUrl and the request scope from
            // CachedRefreshUrl. RequestToken sets the same pair so both requests agree.
            req.SetAudience(!StringUtil.IsNullOrEmpty(oauthAccess.CachedRedirectUrl()) ? oauthAccess.CachedRedirectUrl() : "");
            req.SetIssuer(oauthAccess.Issuer());
            req.SetRequestScope(oauthAccess.CachedRefreshUrl());

			// Proxy, firewall and certificate settings must be applied before any network call
			// below.
			ApplyConnectionSettings(req, oauthAccess);

			// Only the exact strings "1.0" and "2.0" are handled. Any other version goes straight
			// to URL building with no token request and no PKCE.
			if (version.Equals("1.0"))
			{
				req.SetSignatureMethod(oauthAccess.SignatureMethod());
				ApplyExtraParameters(oauthAccess, req);

				try
				{
					// Set just before the network call, so it stays true only if
					// RequestRequestToken throws.
					isError = true;
					req.RequestRequestToken(oauthAccess.RequestTokenUrl());
					isError = false;

					// The cache gets the temporary 1.0 token only on a first run. Updates keep it
					// in the settings only.
					if (!isUpdate && props != null)
					{
						props.Put("token", req.GetToken());
						props.Put("token_secret", req.GetTokenSecret());
					}

					oauthAccess.SetToken(req.GetToken());
					oauthAccess.SetTokenSecret(req.GetTokenSecret());
				}
				finally
				{
					// Runs even when the request fails, so the last request and response stay
					// available for error reporting.
					oauthAccess.SetLastResponse(req.GetLastResponse());
					oauthAccess.SetLastRequest(req.GetLastRequestBody());
					if (props != null)
					{
						ColumnIndex additionalParams = new ColumnIndex();
						for (int j = 0; j < req.GetParameterCount(); j++)
						{
							// Names are compared in lower case but stored under their original
							// case. The token and secret are skipped because they are stored
							// separately.
							string param = req.GetParameterName(j).ToLower();
							if (!param.Equals("oauth_token") && !param.Equals("oauth_token_secret"))
							{
								if (isUpdate)
								{
									additionalParams.Put("param:" + req.GetParameterName(j), req.GetParameterValue(j));
								}
								else
								{
									props.Put("param:" + req.GetParameterName(j), req.GetParameterValue(j));
								}
							}
						}

						// On update, the collected parameters replace SavedParameters. On a first
						// run a failure is flagged in the cache instead, and the flag is never set
						// during updates.
						if (isUpdate)
						{
							oauthAccess.SetSavedParameters(additionalParams);
						}
						else if (isError)
						{
							props.PutFlag("ERROR", "");
						}
					}
				}
			}
			else if (version.Equals("2.0"))
			{
                // A missing grant type is sent as an empty string rather than left unset.
                req.SetGrantType(StringUtil.Coalesce(oauthAccess.GrantType(), ""));
                ApplyExtraParameters(oauthAccess, req);
                if (oauthAccess.UsePkce())
                {
                    // A verifier is generated only once. An existing one is reused so the later
                    // token request can present the same value.
                    if (StringUtil.IsNullOrEmpty(oauthAccess.CodeVerifier()))
                    {
                        var oem_client_id = StringUtil.Coalesce(props.GetString("OEMOAuthClientId"), props.GetString("OEMClientId"));
                        var oem_client_secret = "";

                        if (oauthAccess.HttpConfig() != null)
                        {
                            oem_client_secret = oauthAccess.HttpConfig().GetTestFilePath();
                        }

                        // The generator is told to use OEM mode when either an OEM client id is
                        // cached or HttpConfig reports a test file path.
                        bool useOEM = !StringUtil.IsNullOrEmpty(oem_client_id) || !StringUtil.IsNullOrEmpty(oem_client_secret);

                        oauthAccess.SetCodeVerifier(PkceHelper.GenerateVerifier(useOEM));
                    }

                    // Method and challenge are both derived from the settings' stored verifier,
                    // which RequestToken later sends as the code verifier.
                    req.SetCodeChallengeMethod(PkceHelper.GetMethodName(oauthAccess));
                    req.SetCodeChallenge(PkceHelper.ComputeChallenge(oauthAccess));
                }
			}

			// For 1.0 the client has the request token by this point, and for 2.0 any PKCE values
			// are already set.
			string url = req.BuildAuthorizationUrl(oauthAccess.AuthorizationUrl(), oauthAccess.AuthorizationParameters());

			// The URL and all earlier Put calls are persisted in a single Save at the end.
			if (!isUpdate && props != null)
			{
				props.Put("url", url);
				props.Save();
			}

			return url;
		}

		/// <summary>
		/// Exchanges a verifier, refresh token or assertion for an access token and writes the
		/// token, expiry and refresh token back to the settings. On a first run with a cache, the
		/// other response parameters go to the cache; otherwise they are merged into
		/// ExtraParameters.
		/// </summary>
		public static void RequestToken(OAuthSettings oauthAccess, CacheContext props, bool isUpdate)
		{
			OAuthClient req;

			if (oauthAccess.HttpConfig() != null)
			{
				req = new OAuthClient(oauthAccess.HttpConfig());
			}
			else
			{
				req = new OAuthClient(props);
			}

			bool isError = false;

			string version = StringUtil.Coalesce(oauthAccess.OAuthVersion(), "1.0");
			req.SetOAuthVersion(version);

			// The configured CallbackUrl is used here, not ActualCallbackUrl, so the redirect sent
			// with the token request matches the configured value.
			req.SetCallbackUrl(oauthAccess.CallbackUrl());
			req.SetClientId(oauthAccess.ClientId());
			req.SetClientSecret(oauthAccess.ClientSecret());
			req.SetSendClientCredentials(oauthAccess.SendClientCredentials());
			req.SetAssertionType(oauthAccess.AssertionType());
            req.SetUseRedirectUri(oauthAccess.UseRedirectUri());
			req.SetScope(oauthAccess.AuthScheme());
			req.SetLogFile(oauthAccess.LogFile());
			req.SetVerbosity(oauthAccess.Verbosity());
            req.SetHideRequestFromLogFile(oauthAccess.HideRequestFromLogFile());
            
			ApplyConnectionSettings(req, oauthAccess);

			// OAuth 1.0 signs with the request token obtained in BuildAuthorizationUrl. 2.0 uses
			// assertions, grant types or PKCE instead.
			if (version.Equals("1.0"))
			{
				req.SetToken(oauthAccess.Token());
				req.SetTokenSecret(oauthAccess.TokenSecret());
				req.SetSignatureMethod(oauthAccess.SignatureMethod());
			}
			else if (version.Equals("2.0"))
			{
				req.SetUseJwtBearer(oauthAccess.UseJwtBearer());

				req.SetUseAssertion(oauthAccess.UseAssertion());

                // Either assertion mode replaces the client secret flow with a JWT built from the
                // settings.
                if (oauthAccess.UseAssertion() || oauthAccess.UseJwtBearer())
                {
                    // A private key given as an S3 location is downloaded and passed to the signer
                    // directly. Before that, the settings' own key is replaced with a value built
                    // from an empty string.
                    if (S3ObjectDownloader.S3Location.IsS3Url(oauthAccess.PrivateKeyLocation()))
                    {
                        S3ObjectDownloader info = new S3ObjectDownloader(props, oauthAccess.PrivateKeyLocation());
                        oauthAccess.SetPrivateKey(StringUtil.FromString(""));
                        req.SetAssertion(JwtAssertionBuilder.CreateSignedAssertion(oauthAccess, info.Download()));
                    }
                    else
                    {
                 	    req.SetAssertion(JwtAssertionBuilder.CreateAssertion(oauthAccess));
                    }
                } 
                
				// The JWT bearer flow sends no explicit grant type or PKCE verifier from here.
				if (!oauthAccess.UseJwtBearer())
				{
					req.SetGrantType(StringUtil.Coalesce(oauthAccess.GrantType(), ""));
                    if (oauthAccess.UsePkce())
                    {
                        req.SetCodeVerifier(oauthAccess.CodeVerifier());
                    }
				}
			}

			ApplyExtraParameters(oauthAccess, req);
			// Any raw post data becomes the request body with the form content type.
			string encData = oauthAccess.PostData();
            if (!StringUtil.IsNullOrEmpty(encData))
            {
                req.SetRequestBody(encData);
				req.SetContentType("application/x-www-form-urlencoded");
            }

            try
			{
				// Stays true if anything up to RequestAccessToken throws, which drives the ERROR
				// flag in the finally block.
				isError = true;

				//interpret values
				string authType = oauthAccess.AuthScheme();

				bool shouldEncryptSecret = false;
				bool useBasicAuthToGetToken = false;
				bool useSecClientIdClientSecretAuth = true;

				// AuthScheme is read as a single keyword, so at most one flag changes. For
				// example, "useBasicAuthToGetToken" gives basic auth true, encryption false and
				// credentials included. "sendAuthViaPostData" only restates the default.
				if (!StringUtil.IsNullOrEmpty(authType))
				{
					if (authType.Equals("shouldEncryptSecret"))
					{
						shouldEncryptSecret = true;
					}

					if (authType.Equals("useBasicAuthToGetToken"))
					{
						useBasicAuthToGetToken = true;
					}

					if (authType.Equals("sendAuthViaPostData"))
					{
						useBasicAuthToGetToken = false;
					}

					// This keyword is the only one matched without regard to case.
					if (StringUtil.EqualsIgnoreCase(authType, "notIncludeCredentials"))
					{
						useSecClientIdClientSecretAuth = false;
					}
				}

                req.SetGrantTypeIncluded(oauthAccess.GrantTypeIncluded());
                req.SetSubject(oauthAccess.Subject());
                req.SetAudience(!StringUtil.IsNullOrEmpty(oauthAccess.CachedRedirectUrl()) ? oauthAccess.CachedRedirectUrl() : "");
                req.SetIssuer(oauthAccess.Issuer());
                req.SetRequestScope(oauthAccess.CachedRefreshUrl());

                // The verifier, refresh token, saved parameters from the authorization step, extra
                // parameters and request parameters are all handed to the client, which chooses
                // what to send.
                req.RequestAccessToken(oauthAccess.TokenUrl(), oauthAccess.Verifier(), oauthAccess.RefreshToken(), shouldEncryptSecret,
					useBasicAuthToGetToken, useSecClientIdClientSecretAuth, oauthAccess.SavedParameters(), oauthAccess.ExtraParameters(),
						oauthAccess.RequestParameters());

				isError = false;

				oauthAccess.SetToken(req.GetToken());
				oauthAccess.SetTokenSecret(req.GetTokenSecret());

				if (!isUpdate && props != null)
				{
					props.Put("token", req.GetToken());
					props.Put("token_secret", req.GetTokenSecret());
				}
			}
			finally
			{
				// Response parameters are processed even after a failure, so partial data such as
				// an error description still reaches the settings and cache.
				oauthAccess.SetLastResponse(req.GetLastResponse());
				oauthAccess.SetLastRequest(req.GetLastRequestBody());

				for (int j = 0; j < req.GetParameterCount(); j++)
				{
					string param = req.GetParameterName(j).ToLower();

					// expires_in falls back to -1 when it is not an integer: "3600" gives 3600,
					// "abc" gives -1.
					if (param.Equals("expires_in"))
					{
						oauthAccess.SetExpiresIn(StringUtil.ToInt(req.GetParameterValue(j), -1));
					}
					else if (param.Equals("refresh_token"))
					{
						oauthAccess.SetRefreshToken(req.GetParameterValue(j));
					}

					// Token values are stored separately. Other parameters, refresh_token and
					// expires_in included, become cache "param:" entries or extra parameters that
					// a later ApplyExtraParameters call will send.
					if (!param.Equals("oauth_token") && !param.Equals("oauth_token_secret") && !param.Equals("access_token"))
					{
						if (!isUpdate && props != null)
						{
							props.Put("param:" + req.GetParameterName(j), StringUtil.Coalesce(req.GetParameterValue(j), ""));
						}
						else
						{
                            oauthAccess.ExtraParameters().Put(req.GetParameterName(j), StringUtil.Coalesce(req.GetParameterValue(j), ""));
						}
					}
				}

				// The ERROR flag is written only for first runs with a cache. Updates just let the
				// exception propagate.
				if (isError && !isUpdate && props != null)
				{
					props.PutFlag("ERROR", "");
				}
			}

			// The save comes after the finally block, so a failed request leaves the flagged cache
			// unsaved.
			if (!isUpdate && props != null)
			{
				props.Save();
			}
		}

		/// <summary>
		/// Profile 3 or a "password" grant type selects the password grant; profile 1 selects the
		/// interactive flow; anything else only exchanges an existing verifier. The grant type is
		/// read only when the profile is not 3.
		/// </summary>
		public static void ExecuteGrant(OAuthSettings oauthAccess, CacheContext props, bool isUpdate, int app_profile)
		{
			if ((app_profile == 3) || oauthAccess.GrantType().ToLower().Equals("password"))
			{
				RequestPasswordGrantToken(oauthAccess, props, isUpdate);
			}
			else if (app_profile == 1)
			{
				AuthorizeAndRequestToken(oauthAccess, props, isUpdate);
			}
			else
			{
				ExchangeCode(oauthAccess, props, isUpdate);
			}
		}

        /// <summary>
        /// Copies each connection setting into the client's configuration under a fixed key. All
        /// three request builders call this before their first network call.
        /// </summary>
        private static void ApplyConnectionSettings(OAuthClient request, OAuthSettings oauthAccess)
        {
            request.SetConfigValue("SSLCert", oauthAccess.SslCert());
            request.SetConfigValue("firewall_server", oauthAccess.FirewallServer());
            request.SetConfigValue("firewall_type", oauthAccess.FirewallType());
            request.SetConfigValue("firewall_user", oauthAccess.FirewallUser());
            request.SetConfigValue("firewall_password", oauthAccess.FirewallPassword());
            request.SetConfigValue("firewall_port", oauthAccess.FirewallPort());
            request.SetConfigValue("proxy_auto", oauthAccess.ProxyAuto());
            request.SetConfigValue("proxy_authscheme", oauthAccess.ProxyAuthScheme());
            request.SetConfigValue("proxy_ssltype", oauthAccess.ProxySslType());
            request.SetConfigValue("proxy_server", oauthAccess.ProxyServer());
            request.SetConfigValue("proxy_user", oauthAccess.ProxyUser());
            request.SetConfigValue("proxy_password", oauthAccess.ProxyPassword());
            request.SetConfigValue("proxy_port", oauthAccess.ProxyPort());
            request.SetConfigValue("recordtofile", oauthAccess.RecordToFile());
        }

		/// <summary>
		/// Always throws. The message is the fixed prefix plus the error details, and the
		/// exception's own message is used only when no details are given.
		/// </summary>
		public static void ThrowOAuthError(Exception er, string error, string errorDesc, string errorInfo)
		{
			string msg = "Failed to retrieve OAuth token information.";
			string extra = "";

			string ec = StringUtil.Coalesce(error, "");
			string ed = StringUtil.Coalesce(errorDesc, "");
			string ei = StringUtil.Coalesce(errorInfo, "");

			// Example: "invalid_grant", "expired" and an empty info give "invalid_grant: expired".
			// Adding info "x" appends " (more details at x)".
			if (!ec.Equals(""))
			{
				extra = extra + ec;
			}

			if (!ed.Equals(""))
			{
				if (!ec.Equals(""))
				{
					extra = extra + ": ";
				}

				extra = extra + ed;
			}

			if (!ei.Equals(""))
			{
				extra = extra + " (more details at " + ei + ")";
			}

			if (!StringUtil.IsNullOrEmpty(extra))
			{
				msg = msg + " " + extra;
			}
			else if (er != null)
			{
				msg = msg + " " + StringUtil.GetMessage(er);
			}

			// The cause is attached only when one was passed.
			if (er == null)
			{
				throw OAuthErrors.CreateException("OAuthException", msg);
			}

			throw OAuthErrors.CreateException("OAuthException", msg, er);
		}

		/// <summary>
		/// Code exchange without a browser: the verifier supplied by the caller is normalized, then
		/// traded for a token.
		/// </summary>
		private static void ExchangeCode(OAuthSettings oauthAccess, CacheContext props, bool isUpdate)
		{
			DecodeVerifier(oauthAccess);

			RequestToken(oauthAccess, props, isUpdate);
		}

		/// <summary>
		/// Obtains a verifier interactively unless one is already set. It then restores the saved
		/// parameters from the cache and requests the token when the grant type needs one.
		/// </summary>
		private static void AuthorizeAndRequestToken(OAuthSettings oauthAccess, CacheContext props, bool isUpdate)
		{
			bool verified = true;

			// Without a verifier the listener flow runs, and its result decides whether a token is
			// requested.
			if (StringUtil.IsNullOrEmpty(oauthAccess.Verifier()))
			{
				verified = AuthorizeViaLocalListener(oauthAccess, props);
			}
			else
			{
				DecodeVerifier(oauthAccess);
			}

			if (verified)
			{
				// Reloads the "param:*" entries that the authorization step wrote to the cache, so
				// RequestToken can send them back.
				oauthAccess.SetSavedParameters(StringUtil.SelectMatching(props.GetProperties(), "param:*"));

				// Only saml_1 gets the configured scope added, and only when no explicit scope
				// extra parameter exists.
				if (!oauthAccess.ExtraParameters().Contains("scope") && !StringUtil.IsNullOrEmpty(oauthAccess.Scope()) && StringUtil.EqualsIgnoreCase(oauthAccess.GrantType(), "saml_1"))
				{
					oauthAccess.ExtraParameters().Put("scope", oauthAccess.Scope());
				}

                if (oauthAccess.TokenProvider() != null)
                {
				    oauthAccess.TokenProvider().Notify(oauthAccess, OAuthEvent.Authorized);
                }

				// Implicit and "unknown" 2.0 grants stop here, since the token arrives with the
				// redirect. All 1.0 flows and other 2.0 grants continue to the token request.
				if (!oauthAccess.OAuthVersion().Equals("2.0") || (!StringUtil.EqualsIgnoreCase(oauthAccess.GrantType(), "implicit") && !StringUtil.EqualsIgnoreCase(oauthAccess.GrantType(), "unknown")))
				{
					RequestToken(oauthAccess, props, isUpdate);
				}
			}
			else
			{
				// The session state, key and scope values are passed as error code, description
				// and info for the message.
				ThrowOAuthError(null, oauthAccess.SessionState(), oauthAccess.SessionKey(), oauthAccess.SessionScope());
			}
		}

		/// <summary>
		/// Runs the browser-based authorization. It works out the callback host and port, starts
		/// the redirect listener, builds the URL, then either fetches the verifier headlessly or
		/// opens a browser and waits. It returns whether the listener sent a response.
		/// </summary>
		public static bool AuthorizeViaLocalListener(OAuthSettings oauthAccess, CacheContext props)
		{
			bool oauthVerified = false;

			// Fails early on a desktop-less Unix system, before any listener is started.
			EnsureBrowserAvailable();

			bool evdefenOAuth = StringUtil.ToBool(props.GetString("IsEvdeFenOAuth"), false);

			OAuthRedirectHandler cb = new OAuthRedirectHandler(oauthAccess);

			// Page content from the cache entries takes precedence over the built-in status pages.
			if (!StringUtil.IsNullOrEmpty(props.GetString("OEMOAuthSuccess")))
			{
				cb.SetSuccessPage(StringUtil.LoadContent(props.GetString("OEMOAuthSuccess")));
			}
			else
			{
				cb.SetSuccessPage(BuildStatusPage(oauthAccess.SuccessTitle(), evdefenOAuth, "You may now close this window."));
			}

			if (!StringUtil.IsNullOrEmpty(props.GetString("OEMOAuthFailure")))
			{
				cb.SetErrorPage(StringUtil.LoadContent(props.GetString("OEMOAuthFailure")));
			}
			else
			{
				cb.SetErrorPage(BuildStatusPage(oauthAccess.FailureTitle(), evdefenOAuth, "Please check your user and connection details and try again."
					+ "<br>If issues persist, please contact support@vendor.example.<br><br>You may now close this window."));
			}

			// The current resource value is read first (true when unparsable) so that the finally
			// block can restore it after it is forced to false.
			bool orig_platform_setting = StringUtil.ToBool(cb.ReadResource("UsePlatformSecurityAPI"), true);

			string authorizationRequest;

			try
			{
				cb.ReadResource("UsePlatformSecurityAPI" + "=false");
				
				string url = oauthAccess.CallbackUrl();

				bool evdefenCallback = false;

				// With no callback URL configured, a loopback URL is built from the listener's
				// GetTimeout value, used as the port.
				if (StringUtil.IsNullOrEmpty(url))
				{
					if (!cb.IsRunning() && StringUtil.IsNullOrEmpty(props.GetString("")))
					{
						cb.Start();
					}

					// The listener is started only when it is not already running and the cache
					// entry read by GetString("") is empty.
					url = "http://127.0.0.1:" + cb.GetTimeout() + "/";
				}
				else
				{
					// For the hosted callback, the real target comes from the decoded state
					// parameter and must be a plain http loopback address. The flag keeps the
					// hosted URL as the callback.
					if (url.Equals("https://oauth.vendor.example/oauth/"))
					{
						evdefenCallback = true;

						url = TryDecode((string)oauthAccess.ExtraParameters().Get("state"));

						if (StringUtil.IsNullOrEmpty(url) || (!url.ToLower().StartsWith("http://localhost") && !url.ToLower().StartsWith("http://127.0.0.1")))
						{
							throw OAuthErrors.CreateException("OAuthException", "Invalid URL. When using oauth.vendor.example, the "
								+ "state parameter must be specified as the actual callback and must be a "
								+ "localhost address.");
						}
					}

					// An https callback makes the listener load protected data and use a backlog
					// of 1.
					if (url.StartsWith("https://"))
					{
						cb.SetBacklog(1);
						cb.LoadProtectedData();
					}

					// The port and path are searched after "://". With no scheme the searches
					// start at 0, but an error is thrown right after.
					int s = url.IndexOf("://");
					int portIndex = url.IndexOf(":", (s == -1) ? 0 : s + 3);
					int pathIndex = url.IndexOf("/", (s == -1) ? 0 : s + 3);

					if (s == -1)
					{
						throw OAuthErrors.CreateException("OAuthException", "Invalid CallbackURL '{0}'. Protocol scheme must be specified.", url);
					}

					string host;
					if (portIndex == -1)
					{
						if (pathIndex == -1)
						{
							host = StringSlicer.Slice(url, s + 3);
						}
						else
						{
							host = StringSlicer.Slice(url, s + 3, pathIndex);
						}
					}
					else
					{
						host = StringSlicer.Slice(url, s + 3, portIndex);
					}

					cb.SetHost(host);

					// An explicit, numeric, non-zero port overrides the listener's value. A value
					// that does not parse keeps the default.
					if (portIndex != -1)
					{
						int newport = StringUtil.ToInt(StringSlicer.Slice(url, portIndex + 1, ((pathIndex == -1) ? url.Length : pathIndex)), 0);
						if (newport != 0)
						{
							cb.SetTimeout(newport);
						}

						if (!cb.IsRunning() && StringUtil.IsNullOrEmpty(props.GetString("")))
						{
							cb.Start();
						}
					}
					else
					{
						if (!cb.IsRunning() && StringUtil.IsNullOrEmpty(props.GetString("")))
						{
							cb.Start();
						}

						if (pathIndex == -1)
						{
							url = url + ":" + cb.GetTimeout() + "/";
						}
						else
						{
							string f1 = StringSlicer.Slice(url, 0, pathIndex);
							string f2 = StringSlicer.Slice(url, pathIndex);
							url = f1 + ":" + cb.GetTimeout() + f2;
						}
					}
				}

				// The logger is optional, and every log call checks it for null.
				EvdeFen.Sql.ILogger logger = (EvdeFen.Sql.ILogger)props.GetObject("logger");

				if (logger != null)
				{
					logger.Log(3, (EvdeFen.Sql.ILogModule)LogEntry2.AuthMessage,
						"[OAuth] Listening on: {0}:{1}", cb.GetHost(), cb.GetTimeout());
				}

				// ActualCallbackUrl is not overwritten for the hosted callback, so
				// BuildAuthorizationUrl still uses the hosted address.
				if (!evdefenCallback)
				{
					oauthAccess.SetActualCallbackUrl(url);
				}

				// Built with isUpdate true, so no cache entries are written by this call.
				authorizationRequest = BuildAuthorizationUrl(oauthAccess, props, true);

				// Headless path: when HttpConfig reports a test file path, or the cache entry is
				// set, the verifier is fetched without a browser and the method returns true at
				// once.
				if (oauthAccess.HttpConfig() != null && !StringUtil.IsNullOrEmpty(oauthAccess.HttpConfig().GetTestFilePath())
					|| !StringUtil.IsNullOrEmpty(props.GetString("")))
				{
					try
					{
						HttpRequestConfig connection = oauthAccess.HttpConfig();

						if (connection == null)
						{
							connection = new HttpRequestConfig(props.GetProperties(), ProviderHelpers.GetConnectionLogger(props));
						}

						connection.SetLogger(logger);
						string verifier = RequestValidator.FetchVerifier(connection, authorizationRequest, cb.GetHost(), cb.GetTimeout());

						oauthAccess.SetVerifier(verifier);
					}
					finally
					{
						if (cb.IsRunning())
						{
							cb.Stop();
						}
					}

					// Returning here skips the browser launch, the wait loop and the response
					// validation step after the finally block.
					return true;
				}

				// The authorization URL is parsed before launch. A parse failure stops the
				// listener and raises an error naming the URL.
				ParsedUri authSecureListedUri;
				try
				{
					authSecureListedUri = new ParsedUri(authorizationRequest);
				}
				catch (Exception)
				{
					if (cb.IsRunning())
					{
						cb.Stop();
					}
					throw OAuthErrors.CreateException("OAuthException", "Invalid URL. URL: {0}", authorizationRequest);
				}

				// Only http and https URLs are handed to the browser launch; any other scheme ends
				// with an error.
				if (authSecureListedUri == null || (!StringUtil.EqualsIgnoreCase(authSecureListedUri.GetScheme(), "http") && !StringUtil.EqualsIgnoreCase(authSecureListedUri.GetScheme(), "https")))
				{
					if (cb.IsRunning())
					{
						cb.Stop();
					}

					throw OAuthErrors.CreateException("OAuthException", "Invalid URL. URL: {0}", authorizationRequest);
				}

				// When the listener is running, the browser opens before the wait loop so that the
				// redirect can reach it.
				LaunchBrowser(oauthAccess, authorizationRequest, logger);

				if (cb.IsRunning())
				{
					// The deadline is now plus Timeout() seconds. The loop calls Close on each
					// pass while the listener is active and ends when a date comparison returns 1.
					DateTime start = StringUtil.AddSeconds(StringUtil.Now(), oauthAccess.Timeout());
					bool timeout = false;
					while (cb.IsActive() && !timeout)
					{
						cb.Close();

						timeout = StringUtil.CompareDates(StringUtil.Now(), start) == 1;
					}

					cb.Stop();

					// The result reflects whether the listener sent a response page, not whether
					// the redirect carried a verifier.
					oauthVerified = cb.HasResponseSent();

					if (timeout)
					{
						throw OAuthErrors.CreateException("OAuthException", "Timeout. Please try again.");
					}
				}
				else
				{
					throw OAuthErrors.CreateException("OAuthException", "The verifier property must be set before calling this method.");
				}
			}
			finally
			{
				// Always stops the listener and restores the saved resource value, even after
				// errors or the headless return.
				if (cb.IsRunning())
				{
					cb.Stop();
				}

				cb.ReadResource("UsePlatformSecurityAPI" + "=" + orig_platform_setting);
			}

			string s1 = props.GetString("");
			string s2 = props.GetString("");

			// HttpConfig validation options take precedence over options parsed from cache
			// entries. When neither is present, no verification request is sent.
			ResponseValidationOptions info = null;

			if (oauthAccess.HttpConfig() != null && oauthAccess.HttpConfig().GetResponseValidation() != null)
			{
				info = oauthAccess.HttpConfig().GetResponseValidation();
			}
			else if (!StringUtil.IsNullOrEmpty(s1))
			{
				info = ResponseValidationOptions.Parse(s1, s2, props.GetString(""));
			}

			if (info != null)
			{
				ValidationRecorder.SendVerificationRequest(info, authorizationRequest, oauthAccess.Verifier(), cb.GetHost(), cb.GetTimeout());
			}

			return oauthVerified;
		}

		/// <summary>
		/// Normalizes a verifier only for the hosted callback. It decodes the code and keeps the
		/// decoded text unless that text has non-printable characters or, for SAML grants, markup.
		/// </summary>
		private static void DecodeVerifier(OAuthSettings oauthAccess)
		{
			string code = oauthAccess.Verifier();
			if (StringUtil.IsNullOrEmpty(code))
			{
				return;
			}

			if (oauthAccess.CallbackUrl().Equals("https://oauth.vendor.example/oauth/"))
			{
				try
				{
					string dec = StringUtil.Decode(code);

					char[] chars = dec.ToCharArray();
					foreach (char ch in chars)
					{
						// Any character outside printable ASCII (32 to 126) means the code was not
						// encoded text, so the raw code is kept.
						if (ch < 32 || ch > 126)
						{
							//this is OK
							return;
						}
					}

					// For saml_1 and saml_2, decoded text containing '<' is treated as an
					// assertion, and the raw code is kept.
					if ((StringUtil.EqualsIgnoreCase(oauthAccess.GrantType(), "saml_1")
						|| StringUtil.EqualsIgnoreCase(oauthAccess.GrantType(), "saml_2")) && dec.Contains("<"))
					{
						dec = code;
					}

					oauthAccess.SetVerifier(dec);
				}
				catch (Exception)
				{
					//any decoding issues mean we can use the code
				}
			}
		}

		/// <summary>
		/// Checks the state parameter used with the hosted callback and rewrites it. With default
		/// settings it is re-encoded in place; otherwise it becomes the query of ActualCallbackUrl
		/// and is removed from the extra parameters.
		/// </summary>
		public static void ConfigureEvdefenState(OAuthSettings oauthAccess)
		{
			bool isAndroid = oauthAccess.IsEvdeFenApp();

			string url = TryDecode((string)oauthAccess.ExtraParameters().Get("state"));

			// The state must decode to a non-empty value. The loopback requirement is waived only
			// when IsEvdeFenApp() is true.
			if (StringUtil.IsNullOrEmpty(url) || (!isAndroid && 
				(!url.ToLower().StartsWith("http://localhost") 
				 && !url.ToLower().StartsWith("http://127.0.0.1"))))
			{
				throw OAuthErrors.CreateException("OAuthException", "Invalid URL. When using oauth.vendor.example, the "
					+ "state parameter must be specified as the actual callback and must be a "
					+ "localhost address.");
			}

			if (oauthAccess.UseDefaultSettings())
			{
				oauthAccess.ExtraParameters().Put("state", StringUtil.Encode(url));
			}
			else
			{
				// The state is removed from the extra parameters because it now travels in the
				// callback URL and would otherwise be sent twice.
				oauthAccess.SetActualCallbackUrl("https://oauth.vendor.example/oauth/?state=" + StringUtil.Encode(url));
				oauthAccess.ExtraParameters().Remove("state");
			}
		}

		/// <summary>
		/// Returns the decoded value, or the input unchanged when decoding throws.
		/// </summary>
		private static string TryDecode(string url)
		{
			try
			{
				url = StringUtil.Decode(url);
			}
			catch (Exception)
			{
			}

			return url;
		}

		/// <summary>
		/// Passing the text through Uri first makes a malformed URL throw UriFormatException before
		/// any process starts.
		/// </summary>
		private static void OpenUri(string url)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(new Uri(url).ToString()) { UseShellExecute = true });
		}

		/// <summary>
		/// Opens the authorization URL and logs it. On Mono the URI is opened directly; otherwise a
		/// command is chosen and StartBrowser launches the URL.
		/// </summary>
		private static void LaunchBrowser(OAuthSettings accessInfo, string url, EvdeFen.Sql.ILogger logger)
		{
			string launchCommand = "";

			// The framework description is checked for a "mono" prefix, ignoring case.
			if (RuntimeInformation.FrameworkDescription.ToLower().StartsWith("mono"))
			{
				//on Mono, let Mono spawn handler.
				OpenUri(url);
			}
			else
			{
				if (!StringUtil.IsNullOrEmpty(accessInfo.BrowserCommand()))
				{
					launchCommand = accessInfo.BrowserCommand();
				}
				else
				{
					launchCommand = GetDefaultBrowserCommand();
				}

				if (!StringUtil.IsNullOrEmpty(launchCommand))
				{
					StartBrowser(launchCommand, url, logger);
				}
			}

			// The sensitive parameter list from HttpConfig, which is empty without one, is passed
			// with the URL to the helper whose result is logged.
			ItemList2<string> recentConnections = new ItemList2<string>();
			if (accessInfo.HttpConfig() != null)
			{
				recentConnections = accessInfo.HttpConfig().GetSensitiveUrlParams();
			}

			if (logger != null)
			{
				logger.Log(3, (EvdeFen.Sql.ILogModule)LogEntry2.AuthMessage,
					"[OAuth] Browser URL: {0}", StringUtil.IsNullOrEmpty(recentConnections, url));
			}
		}

		/// <summary>
		/// Requests a token with the resource owner password grant. It always uses OAuth 2.0 and a
		/// cache-built client, and copies every response parameter into SavedParameters.
		/// </summary>
		private static void RequestPasswordGrantToken(OAuthSettings oauthAccess, CacheContext props, bool isUpdate)
		{
			// The user and password are checked before any client is built or request is sent.
			if (StringUtil.IsNullOrEmpty(oauthAccess.User()) || StringUtil.IsNullOrEmpty(oauthAccess.Password()))
			{
				throw new TimeParseException("The User and Password are required for the Password grant type.");
			}

			// Unlike the other flows, HttpConfig is ignored here and the client is always built
			// from the cache.
			OAuthClient req = new OAuthClient(props);

			req.SetOAuthVersion("2.0");
            req.SetHideRequestFromLogFile(oauthAccess.HideRequestFromLogFile());
            
            ApplyConnectionSettings(req, oauthAccess);

            string authType = oauthAccess.AuthScheme();

			bool useBasicAuthToGetToken = false;
			if (!StringUtil.IsNullOrEmpty(authType) && authType.Equals("useBasicAuthToGetToken"))
			{
				useBasicAuthToGetToken = true;
			}
				
			req.SetClientId(oauthAccess.ClientId());
			req.SetClientSecret(oauthAccess.ClientSecret());

			try
			{
				// The last request and response are recorded even when this call throws.
				req.RequestPasswordToken(oauthAccess.TokenUrl(), oauthAccess.User(), oauthAccess.Password(), oauthAccess.Scope(), oauthAccess.ExtraParameters(), useBasicAuthToGetToken);
			}
			finally
			{
				oauthAccess.SetLastResponse(req.GetLastResponse());
				oauthAccess.SetLastRequest(req.GetLastRequestBody());
			}

			// Every response parameter, including the token, is kept in SavedParameters. Nothing
			// is written to the cache.
			ColumnIndex responseResults = new ColumnIndex();
			foreach (OAuthParameter nvc in req.GetParameters())
			{
				responseResults.Put(nvc.Name(), nvc.Value());
			}

			oauthAccess.SetSavedParameters(responseResults);

			oauthAccess.SetToken(req.GetToken());
			oauthAccess.SetTokenSecret(req.GetTokenSecret());

			// expires_in uses the same -1 fallback as RequestToken.
			if (responseResults.ContainsKey("expires_in"))
			{
				oauthAccess.SetExpiresIn(StringUtil.ToInt((string)responseResults.Get("expires_in"), -1));
			}

			if (responseResults.ContainsKey("refresh_token"))
			{
				oauthAccess.SetRefreshToken((string)responseResults.Get("refresh_token"));
			}
		}

		/// <summary>
		/// Picks a launch command by platform name: "Windows", then "Mac", with xdg-open for
		/// everything else.
		/// </summary>
		private static string GetDefaultBrowserCommand()
		{
			string p = StringUtil.GetPlatform();

			if ("Windows".Equals(p))
			{
				return "cmd.exe /C start";
			}

			if ("Mac".Equals(p))
			{
				return "open";
			}

			return "xdg-open";
		}

		/// <summary>
		/// Starts the URL through the shell. On failure the chosen command is appended to the
		/// message, so the error shows which command was in effect.
		/// </summary>
		private static void StartBrowser(string browserCommand, string url, EvdeFen.Sql.ILogger logger)
		{
			System.Environment.OSVersion.Platform.ToString().ToLower();

			try
			{
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
			catch (Exception e)
			{
				throw new ProviderException("", e.Message + " - " + browserCommand, e);
			}
		}

		/// <summary>
		/// Copies every extra parameter onto the client as a request parameter. Keys and values are
		/// cast to string, and a null or empty collection adds nothing.
		/// </summary>
		private static void ApplyExtraParameters(OAuthSettings oauthAccess, OAuthClient request)
		{
			ColumnIndex extraParams = oauthAccess.ExtraParameters();

			if (extraParams != null && extraParams.GetCount() > 0)
			{
				DictionaryEnumerator keys = extraParams.GetKeys();
				while (keys.MoveNext())
				{
					string key = (string)keys.Current();
					request.SetParameter(key, (string)extraParams.Get(key));
				}
			}
		}

		/// <summary>
		/// Builds the HTML page the listener shows after the redirect. The title and instructions
		/// are inserted as raw HTML, which is why the instructions can contain line breaks.
		/// </summary>
		private static string BuildStatusPage(string location, bool evdefenOAuth, string instructions)
		{
			TextBuffer z = new TextBuffer();

			z.Append("<html>\n");
			z.Append("<head>\n");
			z.Append("\t<title>OAuth status</title>\n");
			z.Append("</head>\n");
			z.Append("\n");
			z.Append("<body style='margin: 0px; padding: 0px;'>\n");
			z.Append("  <table style=\n");
			z.Append("  'background-image: background-repeat: repeat-x; height:100%;' bgcolor=\"whitesmoke\"  width=\"100%\" summary=''>\n");
			z.Append("    <tr>\n");
			z.Append("      <td align='center' valign=top>\n");
			z.Append("\t\t<br><br>\n");
			z.Append("        <table width='700' border='0' cellpadding='0' cellspacing='0' style=\n");
			z.Append("        'border:1px solid gainsboro;' summary=''>\n");
			z.Append("          <tr>\n");
			z.Append("            <td valign='top' align='center' colspan=\"3\" bgcolor=\"white\">\n");
			z.Append("              <table width='100%' border='0' cellspacing='0' cellpadding='0' summary='' style='height:62px;'>\n");
			z.Append("                <tr>\n");
			z.Append("                  <td align='left' valign='middle' bgcolor='#FFFFFF' style=\n");
			z.Append("                  'color: #e3e3e3; font-family: Helvetica, sans-serif; font-size: 12px; letter-spacing: 0px; padding-left: 20px;'>\n");
			z.Append("                  </td>\n");
			z.Append("\n");
			z.Append("                  <td align='right' valign='middle' bgcolor='#FFFFFF' style=\n");

			if (evdefenOAuth)
			{
				z.Append("                  \"color: #00A0FF; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \n");
				z.Append("\t\t\t\t  height:62px;\">\n");
				z.Append("                  <a href='http://www.vendor.example' style='color: #3185c4;text-decoration: none;' target=\n");
				z.Append("                  \"_blank\">\n");
				z.Append("\t\t\t\t  \n");

				z.Append("\t\t\t\t  <svg  version=\"1.0\" id=\"Layer_1\" xmlns=\"&ns_svg;\" xmlns:xlink=\"&ns_xlink;\" width=\"99\" height=\"22\" viewBox=\"0 0 1669 388\"\n");
                z.Append("\t\t\t\t\t\t overflow=\"visible\" enable-background=\"new 0 0 1669 388\" xml:space=\"preserve\">\n");
                z.Append("\t\t\t\t\t<path fill=\"#00A0FF\" d=\"M678.072,388h-220.49c-81.002,0-114.06-68.506-116.481-114.54c-0.037-0.654-0.101-1.329-0.101-1.987V196.59\n");
                z.Append("\t\t\t\t\t\tc0-39.92,16.847-64.448,30.937-77.818C404.174,88.188,449.038,88,458.301,88h109.125l73.204,75H457.582\n");
                z.Append("\t\t\t\t\t\tc-0.658,0-1.312,0.138-1.966,0.101c-5.16-0.049-23.083,1.41-32.24,10.287c-1.828,1.767-7.376,7.231-7.376,23.202v73.571\n");
                z.Append("\t\t\t\t\t\tc1,13.202,7.459,42.839,41.582,42.839H641V0h75v350.517C716,371.196,698.751,388,678.072,388\"/>\n");
                z.Append("\t\t\t\t\t<path fill=\"#00A0FF\" d=\"M1039.329,388H856.281c-81.002,0-113.909-68.506-116.332-114.54c-0.036-0.654,0.05-1.329,0.05-1.987V196.59\n");
                z.Append("\t\t\t\t\t\tc0-39.92,16.697-64.448,30.786-77.818C803.019,88.188,847.704,88,857,88h219.771c20.68,0,37.229,17.187,37.229,37.866V388h-75V163\n");
                z.Append("\t\t\t\t\t\tH856.281c-0.659,0-1.313,0.138-1.968,0.101c-5.216-0.049-22.936,1.41-32.089,10.287c-1.828,1.767-7.225,7.231-7.225,23.202v73.571\n");
                z.Append("\t\t\t\t\t\tc1,13.202,7.158,42.839,41.281,42.839h106.844L1039.329,388z\"/>\n");
                z.Append("\t\t\t\t\t<path fill=\"#00A0FF\" d=\"M1594.037,388h-183.048c-81.002,0-113.764-68.506-116.186-114.54c-0.035-0.654,0.196-1.329,0.196-1.987\n");
                z.Append("\t\t\t\t\t\tV196.59c0-39.92,16.551-64.448,30.64-77.818C1357.869,88.196,1402.376,88,1411.712,88h219.768c20.679,0,37.521,17.187,37.521,37.866\n");
                z.Append("\t\t\t\t\t\tV388h-75V163h-183.011c-0.659,0-1.317,0.138-1.967,0.101c-5.347-0.081-23.286,1.414-32.443,10.287\n");
                z.Append("\t\t\t\t\t\tc-1.828,1.767-7.579,7.231-7.579,23.202v73.571c1,13.202,7.87,42.839,41.989,42.839h107.844L1594.037,388z\"/>\n");
                z.Append("\t\t\t\t\t<path fill=\"#00A0FF\" d=\"M1256,313h-10.021c-16.944,0-22.338-7.679-24.134-9.526c-7.889-8.134-9.175-25.602-9.053-29.925\n");
                z.Append("\t\t\t\t\t\tc0.037-0.691,0.208-1.385,0.208-2.076V127h53V53h-53V0h-75v270.75c0,9.152,0.009,53.107,29.288,84.057\n");
                z.Append("\t\t\t\t\t\tc13.416,14.183,37.886,33.193,78.69,33.193H1331L1256,313z\"/>\n");
                z.Append("\t\t\t\t\t<path fill=\"#00A0FF\" d=\"M373.417,388H116.485C35.483,388,2.474,319.495,0.053,273.46C0.016,272.806,0,272.131,0,271.473V196.59\n");
                z.Append("\t\t\t\t\t\tc0-39.92,16.799-64.448,30.888-77.818C63.122,88.188,107.889,88,117.208,88h254.209l-75.204,75H116.485\n");
                z.Append("\t\t\t\t\t\tc-0.658,0-1.312,0.138-1.966,0.101c-5.2-0.049-23.034,1.414-32.191,10.287C80.499,175.155,75,180.619,75,196.59v73.571\n");
                z.Append("\t\t\t\t\t\tC76,283.364,82.363,313,116.485,313h179.728L373.417,388z\"/>\n");
                z.Append("\t\t\t\t\t<polygon fill=\"#00A0FF\" points=\"221.288,238.192 296,313.075 296,238.192 296,162.8 \"/>\n");
                z.Append("\t\t\t\t\t</svg>\n");
				z.Append("\t\t\t\t  \n");

				z.Append("\t\t\t\t\t</a>&nbsp;&nbsp;&nbsp;\n");
				z.Append("\t\t\t\t  \n");
			}

			z.Append("\t\t\t\t  </td>\n");
			z.Append("                </tr>\n");
			z.Append("              </table>\n");
			z.Append("            </td>\n");
			z.Append("          </tr>\n");
			z.Append("\n");
			z.Append("          <tr>\n");
			z.Append("            <td valign='top' align='center' style=\n");
			z.Append("            'border-top:1px solid gainsboro; padding:0px;' bgcolor=\"white\">\n");
			z.Append("\n");
			z.Append("\n");
			z.Append("\n");
			z.Append("<table style='background-color:#00A0FF; border-top: solid 1px gainsboro; border-bottom: solid 1px gainsboro; width:100%;'>\n");
			z.Append("<tr>\n");
			z.Append("\t<td width=10%></td>\n");
			z.Append("\t<td width=80%>\n");
			z.Append("\t<center>\n");
			z.Append("\t<br><br>\n");
			z.Append("\t<p style=\"padding: 0px; margin: 0px; color:white; font-size: 28px; letter-spacing: -0px; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \">\n");
			// The title argument is placed unescaped inside the heading paragraph.
			z.Append("       " + location + "\n");
			z.Append("\t</p>\n");
			z.Append("\t<div style='border-bottom:1px solid black;margin:10px 0;'></div>\n");
			z.Append("\t<br>\n");
			z.Append("\t<p style=\"font-size: 16px; line-height:1.5em; margin-bottom:1em; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; color:white;\">\n");
			z.Append("\t\t" + instructions + "\n");
			z.Append("\t</p>\n");
			z.Append("\t<br>\t\t\t\n");
			z.Append("\t</center>\n");
			z.Append("\t<br><br><br>\n");
			z.Append("\t</td>\t\n");
			z.Append("\t<td width=10%></td>\n");
			z.Append("</tr>\n");
			z.Append("</table>\n");
			z.Append("</td>\n");
			z.Append("          </tr>\n");
			z.Append("        </table>\n");
			z.Append("\n");
			z.Append("        <table width=\"670\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" summary=''>\n");
			z.Append("          <tr>\n");
			z.Append("            <td width=\"615\" height=\"5\" style='padding-top:10px;'><span style=\n");
			z.Append("            \"font-family: 'Segoe UI', Arial, Verdana, Tahoma; font-size: 16px; color: black; line-height: 18px; font-size: 7pt;\">\n");
			if (evdefenOAuth)
			{
                z.Append("            Copyright &copy; 2022 EvdeFen Software Inc.</span><br />\n");
			}
			z.Append("            <br />\n");
			z.Append("            <br />\n");
			z.Append("            <br />\n");
			z.Append("            <br />\n");
			z.Append("            <br />\n");
			z.Append("            <br />\n");
			z.Append("            <br />\n");
			z.Append("            <br /></td>\n");
			z.Append("          </tr>\n");
			z.Append("        </table>\n");
			z.Append("      </td>\n");
			z.Append("    </tr>\n");
			z.Append("  </table>\n");
			z.Append("</body>\n");
			z.Append("</html>\n");

			return z.ToString();
		}

		/// <summary>
		/// Throws on the "Unix" platform when XDG_CURRENT_DESKTOP is unset or empty, since a
		/// browser launch could not complete the flow there.
		/// </summary>
		private static void EnsureBrowserAvailable()
		{
			string p = StringUtil.GetPlatform();

			//bail if linux and no Desktop.
			if ("Unix".Equals(p) && StringUtil.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP")))
			{
                throw OAuthErrors.CreateException("OAuthException", "Unable to launch a browser to complete the OAuth process. "
                    + "Please see documentation for using Headless OAuth.");
			}
		}
    }
}
