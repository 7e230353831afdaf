/*
 * Runs OAuth 1.0 and 2.0 token flows for a connection. It builds an authorization URL, can open a
 * browser and run a local callback listener to collect a verifier, and then exchanges that
 * verifier for an access token. Each flow copies settings from an OAuthContext into a new
 * OAuthSession2 and calls it once. It then writes tokens, the response body and the returned
 * parameters back to the context, and also to ConnectionProperties (saved afterwards) when
 * inMemory is false. RequestTokenByGrantType chooses between the password, browser-authorize and
 * direct-exchange paths. The row helpers copy connection keys onto lower-case keys in the same
 * row.
 */
using System;

namespace SqlFunctions {
    /// <summary>
    /// Stateless static helpers. All state travels in the OAuthContext and ConnectionProperties
    /// arguments, and the methods change them in place.
    /// </summary>
    internal class OAuthHelper {

        /// <summary>
        /// Returns the URL the user must visit to authorize. For version 1.0 it first makes a
        /// request-token round trip, so it makes a network call and can throw. For 2.0 it only sets
        /// the grant type and, when the enable flag is on, a PKCE challenge. When inMemory is false
        /// and properties is non-null, it persists the tokens, the returned params and the URL,
        /// then saves properties. When inMemory is true, the returned params go to the context
        /// instead.
        /// </summary>
        public static string BuildAuthorizationUrl(OAuthContext context, ConnectionProperties properties, bool inMemory) {
            OAuthSession2 session;
            // A provider on the context takes precedence. Otherwise the session is built from the
            // connection properties.
            if (context.GetProvider() != null) {
                session = new OAuthSession2(context.GetProvider());
            } else {
                session = new OAuthSession2(properties);
            }
            bool failed = false;
            // A missing or empty version counts as 1.0. The two branches below exclude each other,
            // so any other value, such as 1.1, skips both and only builds the URL.
            string version = StringUtil2.DefaultIfEmpty(context.GetVersion(), "1.0");
            session.SetOAuthVersion(version);
            // Redirect URI choice: a non-empty state wins. Otherwise, when the callback is the
            // fixed hosted relay URL, RedirectWithState first checks the state parameter and may
            // rewrite the callback URL that is then read on the next line.
            if (!StringUtil2.IsNullOrEmpty(context.GetState())) {
                session.SetRedirectUri(context.GetState());
            } else if ("https://oauth.vendor.example/oauth/".Equals(context.GetCallbackUrl())) {
                RedirectWithState(context);
                session.SetRedirectUri(context.GetCallbackUrl());
            } else {
                session.SetRedirectUri(context.GetCallbackUrl());
            }
            session.SetClientId(context.GetClientId());
            session.SetClientSecret(context.GetClientSecret());
            session.SetRealm(context.GetOtherOptions());
            session.SetLogFile(context.GetLogFile());
            session.SetVerbosity(context.GetVerbosity());
            session.SetUseRedirectUri(context.GetIncludeCallbackUrl());
            session.SetConsumerSecret(context.GetConsumerKey());
            session.SetUserName(!StringUtil2.IsNullOrEmpty(context.GetRealm()) ? context.GetRealm() : "");
            session.SetRequestToken(context.GetConsumerSecret());
            session.SetPassword(context.GetNonce());
            // Proxy, firewall and client certificate settings reach the session before any request
            // is sent.
            ApplyConnectionSettings(session, context);
            string url;
            if (version.Equals("1.0")) {
                session.SetSignatureMethod(context.GetSignMethod());
                AddParamHeaders(context, session);
                try {
                    // failed is raised before the call and cleared only after it returns. This
                    // lets the finally block tell a thrown request from a successful one without
                    // catching the exception.
                    failed = true;
                    session.RequestRequestToken(context.GetRequestTokenUrl());
                    failed = false;
                    // Tokens are persisted only outside in-memory mode. The context always
                    // receives them once the request succeeds.
                    if (!inMemory && properties != null) {
                        properties.SetValue("token", session.GetAccessToken());
                        properties.SetValue("token_secret", session.GetTokenSecret());
                    }
                    context.SetToken(session.GetAccessToken());
                    context.SetTokenSecret(session.GetTokenSecret());
                } finally {
                    // Runs on success and on failure, so the response body and snapshot stay on
                    // the context for error reporting even when the request throws.
                    context.SetAuthState(session.GetResponseBody());
                    context.SetCallbackPath(session.GetResponseSnapshot());
                    // Returned parameters other than the two token names stored above are copied
                    // under a param: prefix. Names are compared lower-cased but stored with their
                    // original case. For example, oauth_callback_confirmed becomes
                    // param:oauth_callback_confirmed.
                    if (properties != null) {
                        SynchronizedHashtable paramHeaders = new SynchronizedHashtable();
                        for (int index = 0; index < session.GetParameterCount(); ++index) {
                            string name = session.GetParameterName(index).ToLower();
                            if (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret")) {
                                if (inMemory) {
                                    paramHeaders.Put("param:" + session.GetParameterName(index), session.GetParameterValue(index));
                                } else {
                                    properties.SetValue("param:" + session.GetParameterName(index), session.GetParameterValue(index));
                                }
                            }
                        }
                        // In memory, the collected params replace the context's param headers as a
                        // whole. Otherwise a failed request also sets an ERROR flag. The exception
                        // still propagates, so the Save further down is skipped.
                        if (inMemory) {
                            context.SetParamHeaders(paramHeaders);
                        } else if (failed) {
                            properties.SetFlag("ERROR", "");
                        }
                    }
                }
            } else if (version.Equals("2.0")) {
                // For 2.0 no network call happens here. Only the values that go into the URL are
                // set.
                session.SetGrantType(StringUtil2.DefaultIfEmpty(context.GetGrantType(), ""));
                AddParamHeaders(context, session);
                // PKCE: a code verifier is generated only when none is stored, and it is kept in
                // the context's signature-secret slot. RequestAccessToken later sends that same
                // value as the code verifier, so it must survive between the two calls.
                if (context.GetEnableFlag()) {
                    if (StringUtil2.IsNullOrEmpty(context.GetSignatureSecret())) {
                        context.SetSignatureSecret(PkceHelper.GenerateCodeVerifier());
                    }

                    session.SetCodeChallengeMethod(PkceHelper.GetChallengeMethod(context));
                    session.SetCodeChallenge(PkceHelper.GetCodeChallenge(context));
                }
            }
            // Param headers were already added to the session by AddParamHeaders. The context's
            // URL params are passed separately here.
            url = session.BuildAuthorizationUrl(context.GetAuthorizeUrl(), context.GetUrlParams());
            // One Save persists everything set above. For 1.0 that includes the token, token
            // secret and param: entries.
            if (!inMemory && properties != null) {
                properties.SetValue("url", url);
                properties.Save();
            }
            return url;
        }

        /// <summary>
        /// Exchanges a verifier, refresh token or assertion for an access token at the access-token
        /// URL. Session setup mirrors BuildAuthorizationUrl, plus credentials that depend on the
        /// version. After the request, expires_in and refresh_token from the response are copied
        /// onto the context. AuthorizeAndRequestToken calls this once the verifier is on the
        /// context.
        /// </summary>
        public static void RequestAccessToken(OAuthContext context, ConnectionProperties properties, bool inMemory) {
            OAuthSession2 session;
            if (context.GetProvider() != null) {
                session = new OAuthSession2(context.GetProvider());
            } else {
                session = new OAuthSession2(properties);
            }
            bool failed = false;
            string version = StringUtil2.DefaultIfEmpty(context.GetVersion(), "1.0");
            session.SetOAuthVersion(version);
            // Unlike BuildAuthorizationUrl, there is no state handling here. The callback URL the
            // context holds now is used as is, including any URL that AuthorizeViaBrowser rewrote
            // with a port.
            session.SetRedirectUri(context.GetCallbackUrl());
            session.SetClientId(context.GetClientId());
            session.SetClientSecret(context.GetClientSecret());
            session.SetIncludeClientCredentials(context.IsSecure());
            session.SetAssertionParameter(context.GetJwtAssertionName());
            session.SetUseRedirectUri(context.GetIncludeCallbackUrl());
            session.SetRealm(context.GetOtherOptions());
            session.SetLogFile(context.GetLogFile());
            session.SetVerbosity(context.GetVerbosity());
            session.SetHideRequestFromLog(context.GetHideRequestFromLog());
            ApplyConnectionSettings(session, context);
            // 1.0 signs with the token and token secret that BuildAuthorizationUrl stored on the
            // context after the request-token call.
            if (version.Equals("1.0")) {
                session.SetAccessToken(context.GetToken());
                session.SetTokenSecret(context.GetTokenSecret());
                session.SetSignatureMethod(context.GetSignMethod());
            } else if (version.Equals("2.0")) {
                // For 2.0, either JWT flag builds an assertion from the context. The grant type
                // and PKCE verifier are set only when the JWT bearer flag is off, so a JWT bearer
                // exchange ignores the configured grant type.
                session.SetUseJwtBearer(context.GetUseJwt());
                session.SetSendAssertion(context.GetUseJwtCertStore());
                if (context.GetUseJwtCertStore() || context.GetUseJwt()) {
                    session.SetAssertion(JwtAssertionBuilder.Build(context));
                }

                if (!context.GetUseJwt()) {
                    session.SetGrantType(StringUtil2.DefaultIfEmpty(context.GetGrantType(), ""));
                    if (context.GetEnableFlag()) {
                        // The same value BuildAuthorizationUrl generated and turned into the
                        // challenge.
                        session.SetCodeVerifier(context.GetSignatureSecret());
                    }
                }
            }

            AddParamHeaders(context, session);
            // A non-empty post data string becomes the raw request body, sent as form-encoded.
            string postData = context.GetPostData();
            if (!StringUtil2.IsNullOrEmpty(postData)) {
                session.SetRequestBody(postData);
                session.SetContentType("application/x-www-form-urlencoded");
            }

            try {
                failed = true;
                string otherOptions = context.GetOtherOptions();
                bool encryptSecret = false;
                bool useBasicAuth = false;
                bool includeCredentials = true;
                // Each flag changes only when the whole option string equals one keyword, so at
                // most one flag differs from its default per call. sendAuthViaPostData only
                // restates the default. notIncludeCredentials is matched ignoring case; the other
                // keywords must match exactly.
                if (!StringUtil2.IsNullOrEmpty(otherOptions)) {
                    if (otherOptions.Equals("shouldEncryptSecret")) {
                        encryptSecret = true;
                    }

                    if (otherOptions.Equals("useBasicAuthToGetToken")) {
                        useBasicAuth = true;
                    }

                    if (otherOptions.Equals("sendAuthViaPostData")) {
                        useBasicAuth = false;
                    }

                    if (StringUtil2.EqualsIgnoreCase(otherOptions, "notIncludeCredentials")) {
                        includeCredentials = false;
                    }
                }

                session.SetConsumerSecret(context.GetConsumerKey());
                session.SetUserName(!StringUtil2.IsNullOrEmpty(context.GetRealm()) ? context.GetRealm() : "");
                session.SetRequestToken(context.GetConsumerSecret());
                session.SetPassword(context.GetNonce());
                // The single network exchange. It receives the verifier, the refresh token, the
                // three option flags and three parameter collections from the context.
                session.RequestAccessToken(context.GetAccessTokenUrl(), context.GetVerifier(), context.GetRefreshToken(), encryptSecret, useBasicAuth, includeCredentials, context.GetExtraParams(), context.GetParamHeaders(), context.GetPostDataParams());
                failed = false;
                context.SetToken(session.GetAccessToken());
                context.SetTokenSecret(session.GetTokenSecret());
                if (!inMemory && properties != null) {
                    properties.SetValue("token", session.GetAccessToken());
                    properties.SetValue("token_secret", session.GetTokenSecret());
                }
            } finally {
                // As in BuildAuthorizationUrl, this block runs whether or not the request threw,
                // so partial responses are still recorded.
                context.SetAuthState(session.GetResponseBody());
                context.SetCallbackPath(session.GetResponseSnapshot());

                for (int index = 0; index < session.GetParameterCount(); ++index) {
                    string name = session.GetParameterName(index).ToLower();
                    // expires_in falls back to -1 when it does not parse as an integer. For
                    // example, "3600" gives 3600.
                    if (name.Equals("expires_in")) {
                        context.SetExpiresIn(StringUtil2.ParseInt(session.GetParameterValue(index), -1));
                    } else if (name.Equals("refresh_token")) {
                        context.SetRefreshToken(session.GetParameterValue(index));
                    }

                    // Excluding the three token names, parameters are persisted with a param:
                    // prefix. When in memory or without properties, they are added unprefixed to
                    // the context's existing param headers, which must be non-null.
                    // AddParamHeaders sends these headers on the next request.
                    if (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret") && !name.Equals("access_token")) {
                        if (!inMemory && properties != null) {
                            properties.SetValue("param:" + session.GetParameterName(index), session.GetParameterValue(index));
                        } else {
                            context.GetParamHeaders().Put(session.GetParameterName(index), session.GetParameterValue(index));
                        }
                    }
                }

                // The error flag is written only in persistent mode. The exception then keeps
                // propagating, and Save below is not reached.
                if (failed && !inMemory && properties != null) {
                    properties.SetFlag("ERROR", "");
                }

            }

            // Reached only when the exchange succeeded.
            if (!inMemory && properties != null) {
                properties.Save();
            }
        }

        /// <summary>
        /// Mode 3, or a grant type of password in any case, takes the password path. Mode 1 runs
        /// browser authorization and then the exchange. Every other mode goes straight to the
        /// exchange. Unless mode is 3, the grant type must be non-null, because it is lower-cased
        /// before mode 1 is checked.
        /// </summary>
        public static void RequestTokenByGrantType(OAuthContext context, ConnectionProperties properties, bool inMemory, int mode) {
            if (mode == 3 || context.GetGrantType().ToLower().Equals("password")) {
                RequestPasswordToken(context, properties, inMemory);
                return;
            }
            if (mode == 1) {
                AuthorizeAndRequestToken(context, properties, inMemory);
                return;
            }
            RequestTokenDirect(context, properties, inMemory);
        }

        /// <summary>
        /// Copies the user-facing keys onto lower-case keys in the same row, through SetIfNotEmpty.
        /// grant_type is written from ResponseType first and from GrantType second, so GrantType
        /// takes effect whenever that second write happens.
        /// </summary>
        public static void CopyOAuthSettings(DataRow2 row) {
            StringUtil2.SetIfNotEmpty(row, "token", row.GetValue("OAuthAccessToken"));
            StringUtil2.SetIfNotEmpty(row, "token_secret", row.GetValue("OAuthAccessTokenSecret"));
            StringUtil2.SetIfNotEmpty(row, "authorize_url", row.GetValue("OAuthAuthorizationUrl"));
            StringUtil2.SetIfNotEmpty(row, "access_token_url", row.GetValue("OAuthAccessTokenUrl"));
            StringUtil2.SetIfNotEmpty(row, "callback_url", row.GetValue("CallbackUrl"));
            StringUtil2.SetIfNotEmpty(row, "include_callback_url", row.GetValue("IncludeCallbackURL"));
            StringUtil2.SetIfNotEmpty(row, "client_id", row.GetValue("OAuthClientId"));
            StringUtil2.SetIfNotEmpty(row, "client_secret", row.GetValue("OAuthClientSecret"));
            StringUtil2.SetIfNotEmpty(row, "grant_type", row.GetValue("ResponseType"));
            StringUtil2.SetIfNotEmpty(row, "grant_type", row.GetValue("GrantType"));
            StringUtil2.SetIfNotEmpty(row, "other_options", row.GetValue("OtherOptions"));
            StringUtil2.SetIfNotEmpty(row, "post_data", row.GetValue("PostData"));
            StringUtil2.SetIfNotEmpty(row, "refresh_token", row.GetValue("OAuthRefreshToken"));
            StringUtil2.SetIfNotEmpty(row, "request_token_url", row.GetValue("OAuthRequestTokenUrl"));
            StringUtil2.SetIfNotEmpty(row, "sign_method", row.GetValue("SignMethod"));
            StringUtil2.SetIfNotEmpty(row, "version", row.GetValue("OAuthVersion"));
            // Each OAuthParam: entry has its 11-character prefix cut off. For example,
            // OAuthParam:scope becomes param:scope.
            foreach (string key in row.GetMatchingKeys("OAuthParam:*")) {
                StringUtil2.SetIfNotEmpty(row, "param:" + StringHelper.Substring(key, 11), row.GetValue(key));
            }
        }

        /// <summary>
        /// JWT is on when either boolean flag parses true or a JWT certificate is given.
        /// Unparseable flags count as false. Only then are the JWT options copied onto lower-case
        /// keys, both JWT switches set to true and RS256 forced as the algorithm. Returns whether
        /// JWT is in use.
        /// </summary>
        public static bool ApplyJwtSettings(DataRow2 row) {
            bool useJwt = StringUtil2.ParseBool(row.GetValue("oauthusejwt"), false) || !StringUtil2.IsNullOrEmpty(row.GetValue("OAuthJWTCert")) || StringUtil2.ParseBool(row.GetValue("oauth_use_jwt"), false);
            if (useJwt) {
                StringUtil2.SetIfNotEmpty(row, "oauth_use_jwt", "true");
                StringUtil2.SetIfNotEmpty(row, "oauth_use_jwt_cert_store", "true");
                StringUtil2.SetIfNotEmpty(row, "jwt_audience", row.GetValue("OAuthJWTAudience"));
                StringUtil2.SetIfNotEmpty(row, "jwt_issuer", row.GetValue("OAuthJWTIssuer"));
                StringUtil2.SetIfNotEmpty(row, "jwt_subject", row.GetValue("OAuthJWTSubject"));
                StringUtil2.SetIfNotEmpty(row, "jwt_validity_time", row.GetValue("OAuthJWTValidityTime"));
                // Set directly rather than through SetIfNotEmpty, so any existing algorithm value
                // in the row is overwritten.
                row.SetValue("jwt_signature_algorithm", "RS256");
                StringUtil2.SetIfNotEmpty(row, "jwt_cert_subject", row.GetValue("OAuthJWTCertSubject"));
                StringUtil2.SetIfNotEmpty(row, "jwt_cert_store", row.GetValue("OAuthJWTCert"));
                StringUtil2.SetIfNotEmpty(row, "jwt_cert_store_type", row.GetValue("OAuthJWTCertType"));
                StringUtil2.SetIfNotEmpty(row, "jwt_cert_store_password", row.GetValue("OAuthJWTCertPassword"));
                StringUtil2.SetIfNotEmpty(row, "jwt_scope", row.GetValue("Scope"));
            }

            return useJwt;
        }

        /// <summary>
        /// Copies proxy, firewall, client certificate and recording settings as named config
        /// values. Every token flow calls this before its request.
        /// </summary>
        private static void ApplyConnectionSettings(OAuthSession2 session, OAuthContext context) {
            session.SetConfigValue("SSLCert", context.GetSslCert());
            session.SetConfigValue("firewall_server", context.GetFirewallServer());
            session.SetConfigValue("firewall_type", context.GetFirewallType());
            session.SetConfigValue("firewall_user", context.GetFirewallUser());
            session.SetConfigValue("firewall_password", context.GetFirewallPassword());
            session.SetConfigValue("firewall_port", context.GetFirewallPort());
            session.SetConfigValue("proxy_auto", context.GetProxyAuto());
            session.SetConfigValue("proxy_authscheme", context.GetProxyMode());
            session.SetConfigValue("proxy_ssltype", context.GetProxySslType());
            session.SetConfigValue("proxy_server", context.GetProxyServer());
            session.SetConfigValue("proxy_user", context.GetProxyUser());
            session.SetConfigValue("proxy_password", context.GetProxyPassword());
            session.SetConfigValue("proxy_port", context.GetProxyPort());
            session.SetConfigValue("recordtofile", context.GetRecordToFile());
        }

        /// <summary>
        /// Exchange without a browser step. The context must already hold whatever verifier,
        /// refresh token or assertion inputs the exchange needs.
        /// </summary>
        private static void RequestTokenDirect(OAuthContext context, ConnectionProperties properties, bool inMemory) {
            RequestAccessToken(context, properties, inMemory);
        }

        /// <summary>
        /// If no verifier is set, AuthorizeViaBrowser obtains one. A supplied verifier is
        /// URL-decoded when the hosted relay callback is in use, and the raw value is kept if
        /// decoding throws. On that branch the callback URL must be non-null. properties must also
        /// be non-null, because its store is read after authorization.
        /// </summary>
        private static void AuthorizeAndRequestToken(OAuthContext context, ConnectionProperties properties, bool inMemory) {
            bool authorized = true;
            if (StringUtil2.IsNullOrEmpty(context.GetVerifier())) {
                authorized = AuthorizeViaBrowser(context, properties);
            } else if (context.GetCallbackUrl().Equals("https://oauth.vendor.example/oauth/")) {
                try {
                    context.SetVerifier(StringUtil2.UrlDecode(context.GetVerifier()));
                } catch (Exception) {
                }
            }
            if (authorized) {
                // Replaces the context's param headers with every param: entry from the store.
                // With the saml_1 grant, the context scope is added unless a scope entry is
                // already present.
                context.SetParamHeaders(StringUtil2.GetMatchingValues(properties.GetStore(), "param:*"));
                if (!context.GetParamHeaders().Contains("scope") && !StringUtil2.IsNullOrEmpty(context.GetScope()) && StringUtil2.EqualsIgnoreCase(context.GetGrantType(), "saml_1")) {
                    context.GetParamHeaders().Put("scope", context.GetScope());
                }
                // A registered signature-info hook is told that the access-token request is about
                // to start.
                if (context.GetSignatureInfo() != null) {
                    context.GetSignatureInfo().OnAuthStage(context, AuthStage.BeforeAccessToken);
                }
                // && binds tighter than ||, so the exchange runs unless the version is 2.0 and the
                // grant type is implicit or unknown in any case. Every other version always
                // exchanges. The version must be non-null here, since it is not defaulted as in
                // the other methods.
                if (!context.GetVersion().Equals("2.0") || !StringUtil2.EqualsIgnoreCase(context.GetGrantType(), "implicit") && !StringUtil2.EqualsIgnoreCase(context.GetGrantType(), "unknown")) {
                    RequestAccessToken(context, properties, inMemory);
                }
            } else {
                // Builds a multi-line message, adding the error code, description and URI lines
                // only when each is non-empty. For example, a code of invalid_grant with no
                // description or URI gives the base message plus one Error Code line.
                string message = "Failed to retrieve OAuth token information.";
                string errorCode = StringUtil2.DefaultIfEmpty(context.GetError(), "");
                string description = StringUtil2.DefaultIfEmpty(context.GetErrorDescription(), "");
                string errorUri = StringUtil2.DefaultIfEmpty(context.GetErrorUri(), "");
                if (!errorCode.Equals("")) {
                    message = message + "\nError Code: " + errorCode;
                }

                if (!description.Equals("")) {
                    message = message + "\nDescription: " + description;
                }

                if (!errorUri.Equals("")) {
                    message = message + "\nMore information available at: " + errorUri;
                }

                throw OAuthMessages.CreateException("OAuthException", message);
            }
        }

        /// <summary>
        /// Runs the interactive step. It prepares success and failure pages, starts a local
        /// callback listener for the callback URL, builds the authorization URL in memory, and
        /// opens the browser. It then waits until the listener stops listening or the web server
        /// timeout passes, and returns whether the listener reports that it sent a page. A replay
        /// branch fetches the verifier without a browser and returns true. The finally block stops
        /// a running listener on every exit path.
        /// </summary>
        public static bool AuthorizeViaBrowser(OAuthContext context, ConnectionProperties properties) {
            bool pageSent = false;
            CheckBrowserAvailable();
            // A boolean option selects whether the generated status pages carry branding. It
            // defaults to false.
            bool showBranding = StringUtil2.ParseBool(properties.GetOption("IsEvdeFenOAuth"), false);
            OAuthCallbackListener listener = new OAuthCallbackListener(context);
            // A custom page from the options is decoded and served as given. Otherwise a page is
            // generated from the context's message.
            if (!StringUtil2.IsNullOrEmpty(properties.GetOption("OEMOAuthSuccess"))) {
                listener.SetSuccessPage(StringUtil2.DecodeValue(properties.GetOption("OEMOAuthSuccess")));
            } else {
                listener.SetSuccessPage(BuildStatusPage(context.GetAuthSuccessMessage(), showBranding, "You may now close this window."));
            }

            if (!StringUtil2.IsNullOrEmpty(properties.GetOption("OEMOAuthFailure"))) {
                listener.SetFailurePage(StringUtil2.DecodeValue(properties.GetOption("OEMOAuthFailure")));
            } else {
                listener.SetFailurePage(BuildStatusPage(context.GetAuthFailureMessage(), showBranding, "Please check your user and connection details and try again.<br>If issues persist, please contact support@vendor.example.<br><br>You may now close this window."));
            }

            string authorizationUrl;
            // The value read here, defaulting to true, is written back in the finally block after
            // the next call sets it to false.
            bool usePlatformSecurity = StringUtil2.ParseBool(listener.GetRequestValue("UsePlatformSecurityAPI"), true);
            string testOptions;
            HttpTestOptions testSettings;
            try {
                listener.GetRequestValue("UsePlatformSecurityAPI=false");
                string callbackUrl = context.GetCallbackUrl();
                bool hosted = false;
                // No callback URL: the listener is started if needed, and the callback becomes a
                // loopback URL with the listener's GetTimeout value as the port.
                if (StringUtil2.IsNullOrEmpty(callbackUrl)) {
                    if (!listener.IsServerRunning() && StringUtil2.IsNullOrEmpty(properties.GetOption(""))) {
                        listener.Start();
                    }

                    callbackUrl = "http://127.0.0.1:" + listener.GetTimeout() + "/";
                } else {
                    if (callbackUrl.Equals("https://oauth.vendor.example/oauth/")) {
                        hosted = true;
                        callbackUrl = TryUrlDecode((string)context.GetParamHeaders().GetValue("state"));
                        if (StringUtil2.IsNullOrEmpty(callbackUrl) || !callbackUrl.ToLower().StartsWith("http://localhost") && !callbackUrl.ToLower().StartsWith("http://127.0.0.1")) {
                            throw OAuthMessages.CreateException("OAuthException", "Invalid URL. When using oauth.vendor.example, the state parameter must be specified as the actual callback and must be a localhost address.");
                        }
                    }

                    // An https callback sets the listener's verbosity to 1 and loads its embedded
                    // page.
                    if (callbackUrl.StartsWith("https://")) {
                        listener.SetVerbosity(1);
                        listener.LoadEmbeddedPage();
                    }

                    int schemeEnd = callbackUrl.IndexOf("://");
                    int portStart = callbackUrl.IndexOf(":", schemeEnd == -1 ? 0 : schemeEnd + 3);
                    int pathStart = callbackUrl.IndexOf("/", schemeEnd == -1 ? 0 : schemeEnd + 3);
                    // Checked only after the searches. Without a scheme they fell back to position
                    // 0, but the throw discards those values.
                    if (schemeEnd == -1) {
                        throw OAuthMessages.CreateException("OAuthException", "Invalid CallbackURL '{0}'. Protocol scheme must be specified.", callbackUrl);
                    }

                    string host;
                    if (portStart == -1) {
                        if (pathStart == -1) {
                            host = StringHelper.Substring(callbackUrl, schemeEnd + 3);
                        } else {
                            host = StringHelper.Substring(callbackUrl, schemeEnd + 3, pathStart);
                        }
                    } else {
                        host = StringHelper.Substring(callbackUrl, schemeEnd + 3, portStart);
                    }

                    listener.SetLogFile(host);
                    // An explicit port replaces the listener's value only when it parses to a
                    // non-zero number. Non-numeric text parses as 0 and leaves the value
                    // unchanged.
                    if (portStart != -1) {
                        int port = StringUtil2.ParseInt(StringHelper.Substring(callbackUrl, portStart + 1, pathStart == -1 ? callbackUrl.Length : pathStart), 0);
                        if (port != 0) {
                            listener.SetTimeout(port);
                        }

                        if (!listener.IsServerRunning() && StringUtil2.IsNullOrEmpty(properties.GetOption(""))) {
                            listener.Start();
                        }
                    } else {
                        if (!listener.IsServerRunning() && StringUtil2.IsNullOrEmpty(properties.GetOption(""))) {
                            listener.Start();
                        }

                        if (pathStart == -1) {
                            callbackUrl = callbackUrl + ":" + listener.GetTimeout() + "/";
                        } else {
                            string prefix = StringHelper.Substring(callbackUrl, 0, pathStart);
                            string path = StringHelper.Substring(callbackUrl, pathStart);
                            callbackUrl = prefix + ":" + listener.GetTimeout() + path;
                        }
                    }
                }

                if (!StringUtil2.IsNullOrEmpty(context.GetLogFile())) {
                    LogChannel.GetLogger(context.GetLogFile()).LogMessage(3, "[OAuth] Listening on: " + listener.GetLogText() + ":" + listener.GetTimeout(), "AUTH", "Messag");
                }

                // With the hosted relay, the context keeps the relay callback. Otherwise the
                // rewritten URL, with its port, is stored so BuildAuthorizationUrl and the later
                // exchange both use it.
                if (!hosted) {
                    context.SetCallbackUrl(callbackUrl);
                }

                // inMemory is true, so nothing is persisted here. For 1.0, the returned params go
                // to the context's param headers.
                authorizationUrl = BuildAuthorizationUrl(context, properties, true);
                // Replay branch: when the provider carries post data or the option checked here is
                // set, OfflineTestReplayer fetches the verifier instead of a browser. The listener
                // is stopped, and true is returned without the verification step at the end.
                if (context.GetProvider() != null && !StringUtil2.IsNullOrEmpty(context.GetProvider().GetPostData()) || !StringUtil2.IsNullOrEmpty(properties.GetOption(""))) {
                    try {
                        ConnectionSettings3 settings = context.GetProvider();
                        if (settings == null) {
                            settings = new ConnectionSettings3(properties.GetStore());
                        }

                        string verifier = OfflineTestReplayer.FetchVerifier(settings, authorizationUrl, listener.GetLogText(), listener.GetTimeout());
                        context.SetVerifier(verifier);
                    } finally {
                        if (listener.IsServerRunning()) {
                            listener.Stop();
                        }

                    }

                    return true;
                }

                // Only http and https authorization URLs are opened. A parse failure or any other
                // scheme stops the listener and throws.
                ParsedUri parsedUrl;
                try {
                    parsedUrl = new ParsedUri(authorizationUrl);
                } catch (Exception) {
                    if (listener.IsServerRunning()) {
                        listener.Stop();
                    }

                    throw OAuthMessages.CreateException("OAuthException", "Invalid URL. URL: {0}", authorizationUrl);
                }

                if (parsedUrl == null || !StringUtil2.EqualsIgnoreCase(parsedUrl.GetScheme(), "http") && !StringUtil2.EqualsIgnoreCase(parsedUrl.GetScheme(), "https")) {
                    if (listener.IsServerRunning()) {
                        listener.Stop();
                    }

                    throw OAuthMessages.CreateException("OAuthException", "Invalid URL. URL: {0}", authorizationUrl);
                }

                // The browser opens only after the listener is running, so the redirect back to
                // the callback can be caught.
                LaunchBrowser(context, authorizationUrl);
                if (listener.IsServerRunning()) {
                    // The deadline is now plus the web server timeout in seconds. For example, 120
                    // puts it two minutes after launch.
                    System.DateTime deadline = StringUtil2.AddSeconds(StringUtil2.Now(), context.GetWebServerTimeout());

                    bool timedOut;
                    // timedOut is recomputed after each pass. The loop ends when the listener
                    // stops listening or the current time compares later than the deadline.
                    for (timedOut = false; listener.IsListening() && !timedOut; timedOut = StringUtil2.Compare(StringUtil2.Now(), deadline) == 1) {
                        listener.Abort();
                    }

                    listener.Stop();
                    // pageSent becomes the return value, which AuthorizeAndRequestToken reads as
                    // authorized.
                    pageSent = listener.IsPageSent();
                    if (timedOut) {
                        throw OAuthMessages.CreateException("OAuthException", "Timeout. Please try again.");
                    }
                } else {
                    // Reached when no listener was started, so no redirect can arrive and a
                    // verifier must be supplied in advance.
                    throw OAuthMessages.CreateException("OAuthException", "The verifier property must be set before calling this method.");
                }
            } finally {
                // Runs on every exit, including the exceptions above, so no listener is left
                // running and the saved setting is restored.
                if (listener.IsServerRunning()) {
                    listener.Stop();
                }
                listener.GetRequestValue("UsePlatformSecurityAPI=" + usePlatformSecurity);
            }

            // After a normal browser wait, host settings from the provider (or else options parsed
            // here) trigger a verification request with the authorization URL and the verifier
            // obtained.
            testOptions = properties.GetOption("");
            testSettings = null;
            if (context.GetProvider() != null && context.GetProvider().GetHostSettings() != null) {
                testSettings = context.GetProvider().GetHostSettings();
            } else if (!StringUtil2.IsNullOrEmpty(testOptions)) {
                testSettings = HttpTestOptions.ParseOptions(testOptions, properties.GetOption(""));
            }

            if (testSettings != null) {
                ValidationLogBuilder.SendVerificationRequest(testSettings, authorizationUrl, context.GetVerifier(), listener.GetLogText(), listener.GetTimeout());
            }

            return pageSent;
        }

        public static void RedirectWithState(OAuthContext context) {
            bool isHostedApp = context.IsEvdeFenApp();
            string state = TryUrlDecode((string)context.GetParamHeaders().GetValue("state"));
            if (StringUtil2.IsNullOrEmpty(state) || !isHostedApp && !state.ToLower().StartsWith("http://localhost") && !state.ToLower().StartsWith("http://127.0.0.1")) {
                throw OAuthMessages.CreateException("OAuthException", "Invalid URL. When using oauth.vendor.example, the state parameter must be specified as the actual callback and must be a localhost address.");
            }

            if (context.GetAutoStart()) {
                context.GetParamHeaders().Put("state", StringUtil2.UrlEncode(state));
            } else {
                context.SetCallbackUrl("https://oauth.vendor.example/oauth/?state=" + StringUtil2.UrlEncode(state));
                context.GetParamHeaders().Remove("state");
            }
        }

        /// <summary>
        /// Returns the input unchanged when decoding throws.
        /// </summary>
        private static string TryUrlDecode(string value) {
            try {
                value = StringUtil2.UrlDecode(value);
            } catch (Exception) {
            }

            return value;
        }

        /// <summary>
        /// Building a Uri throws for a malformed URL before anything starts. Shell execute hands
        /// the URL to the system's default handler.
        /// </summary>
        private static void OpenUri(string url) {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(new Uri(url).ToString()) { UseShellExecute = true });
        }

        /// <summary>
        /// On Mono, the URL is opened through the shell. Otherwise a configured launch command is
        /// preferred over the OS default, and nothing runs if the command is empty. On Mono the
        /// logged command stays empty. The logged URL has the provider's sensitive parameters
        /// masked.
        /// </summary>
        private static void LaunchBrowser(OAuthContext context, string url) {
            string command = "";

            if (System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription.ToLower().StartsWith("mono")) {
                OpenUri(url);
            } else {
                if (!StringUtil2.IsNullOrEmpty(context.GetLaunchBrowserCmd())) {
                    command = context.GetLaunchBrowserCmd();
                } else {
                    command = GetDefaultBrowserCommand();
                }

                if (!StringUtil2.IsNullOrEmpty(command)) {
                    RunBrowserCommand(command, url);
                }
            }
            ItemList<string> sensitiveParams = new ItemList<string>();
            if (context.GetProvider() != null) {
                sensitiveParams = context.GetProvider().GetSensitiveUrlParams();
            }

            if (!StringUtil2.IsNullOrEmpty(context.GetLogFile())) {
                LogChannel.GetLogger(context.GetLogFile()).LogMessage(3, "[OAuth] Browser Command: " + command, "AUTH", "Messag");
                LogChannel.GetLogger(context.GetLogFile()).LogMessage(3, "[OAuth] Browser URL: " + StringUtil2.MaskUrlParams(sensitiveParams, url), "AUTH", "Messag");
            }

        }

        /// <summary>
        /// Resource-owner password grant. It is always version 2.0 and always builds the session
        /// from properties, ignoring any provider. User and password must both be non-empty. On
        /// success, every returned parameter replaces the context's param headers, and expires_in
        /// and refresh_token are copied when present. Nothing is written to properties.
        /// </summary>
        private static void RequestPasswordToken(OAuthContext context, ConnectionProperties properties, bool inMemory) {
            if (StringUtil2.IsNullOrEmpty(context.GetUser()) || StringUtil2.IsNullOrEmpty(context.GetPassword())) {
                throw new LocalizedException("The User and Password are required for the Password grant type.");
            }

            OAuthSession2 session = new OAuthSession2(properties);
            session.SetOAuthVersion("2.0");
            session.SetHideRequestFromLog(context.GetHideRequestFromLog());
            ApplyConnectionSettings(session, context);
            string otherOptions = context.GetOtherOptions();
            bool useBasicAuth = false;
            // Only the exact useBasicAuthToGetToken option switches to basic auth. Every other
            // value keeps the default.
            if (!StringUtil2.IsNullOrEmpty(otherOptions) && otherOptions.Equals("useBasicAuthToGetToken")) {
                useBasicAuth = true;
            }

            session.SetClientId(context.GetClientId());
            session.SetClientSecret(context.GetClientSecret());

            try {
                session.RequestPasswordAccessToken(context.GetAccessTokenUrl(), context.GetUser(), context.GetPassword(), context.GetScope(), context.GetParamHeaders(), useBasicAuth);
            } finally {
                context.SetAuthState(session.GetResponseBody());
                context.SetCallbackPath(session.GetResponseSnapshot());

            }

            SynchronizedHashtable parameters = new SynchronizedHashtable();

            // Each returned item is cast to NameValuePair and stored under its original name, with
            // no filtering of token names.
            foreach (var item in session.GetParameters()) {
                NameValuePair pair = (NameValuePair)item;
                parameters.Put(pair.GetName(), pair.GetValue());
            }

            context.SetParamHeaders(parameters);
            context.SetToken(session.GetAccessToken());
            context.SetTokenSecret(session.GetTokenSecret());
            // A missing or unparseable expires_in leaves the previous value, or sets -1
            // respectively.
            if (parameters.ContainsKey("expires_in")) {
                context.SetExpiresIn(StringUtil2.ParseInt((string)parameters.GetValue("expires_in"), -1));
            }

            if (parameters.ContainsKey("refresh_token")) {
                context.SetRefreshToken((string)parameters.GetValue("refresh_token"));
            }
        }

        /// <summary>
        /// Windows uses cmd start, Mac uses open, and every other OS name uses xdg-open.
        /// </summary>
        private static string GetDefaultBrowserCommand() {
            string os = StringUtil2.GetOSName();
            return "Windows".Equals(os) ? "cmd.exe /C start" : ("Mac".Equals(os) ? "open" : "xdg-open");
        }

        /// <summary>
        /// Splits the full command line at its first space. The program is the text before the
        /// space, and the argument string is the rest, which keeps its leading space and includes
        /// the URL. For example, cmd.exe /C start plus a URL runs cmd.exe with /C start and the
        /// URL. Start failures are rethrown with the command appended.
        /// </summary>
        private static void RunBrowserCommand(string command, string url) {
            string platform = "win";
            platform = Environment.OSVersion.Platform.ToString().ToLower();
            try {
                // On Windows, ^ & | < > are caret-escaped so cmd does not read them as operators.
                // ^ is doubled first, so the carets added afterwards are not escaped again.
                if (platform.IndexOf("win") >= 0) {
                    url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
                }
                command = command + " " + url;
                url = command.Substring(command.IndexOf(' '));
                command = command.Substring(0, command.IndexOf(' '));
                System.Diagnostics.Process.Start(command, url);

            } catch (Exception ex) {
                throw new ProviderException("", ex.Message + " - " + command, ex);
            }

        }

        /// <summary>
        /// Copies every param header into the session as a request parameter. A null or empty table
        /// adds nothing. Keys and values are cast to string.
        /// </summary>
        private static void AddParamHeaders(OAuthContext context, OAuthSession2 session) {
            SynchronizedHashtable headers = context.GetParamHeaders();
            if (headers != null && headers.GetCount() > 0) {
                ItemEnumerator keys = headers.GetKeyReader();

                while (keys.MoveNext()) {
                    string key = (string)keys.GetCurrent();
                    session.SetParameter(key, (string)headers.GetValue(key));
                }
            }

        }

        private static string BuildStatusPage(string title, bool showBranding, string message) {
            TextBuilder page = new TextBuilder();
            page.Append("");
            page.Append("<head>\n");
            page.Append("\t<title>OAuth status</title>\n");
            page.Append("</head>\n");
            page.Append("\n");
            page.Append("<body style='margin: 0px; padding: 0px;'>\n");
            page.Append("  <table style=\n");
            page.Append("  'background-image: background-repeat: repeat-x; height:100%;' bgcolor=\"whitesmoke\"  width=\"100%\" summary=''>\n");
            page.Append("    <tr>\n");
            page.Append("      <td align='center' valign=top>\n");
            page.Append("");
            page.Append("        <table width='700' border='0' cellpadding='0' cellspacing='0' style=\n");
            page.Append("        'border:1px solid gainsboro;' summary=''>\n");
            page.Append("          <tr>\n");
            page.Append("            <td valign='top' align='center' colspan=\"3\" bgcolor=\"white\">\n");
            page.Append("              <table width='100%' border='0' cellspacing='0' cellpadding='0' summary='' style='height:62px;'>\n");
            page.Append("                <tr>\n");
            page.Append("                  <td align='left' valign='middle' bgcolor='#FFFFFF' style=\n");
            page.Append("                  'color: #e3e3e3; font-family: Helvetica, sans-serif; font-size: 12px; letter-spacing: 0px; padding-left: 20px;'>\n");
            page.Append("");
            page.Append("\n");
            page.Append("                  <td align='right' valign='middle' bgcolor='#FFFFFF' style=\n");
            if (showBranding) {
                page.Append("                  \"color: #00A0FF; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \n");
                page.Append("\t\t\t\t  height:62px;\">\n");
                page.Append("                  <a href='http://www.vendor.example' style='color: #3185c4;text-decoration: none;' target=\n");
                page.Append("                  \"_blank\">\n");
                page.Append("\t\t\t\t  \n");
                page.Append("\t\t\t\t  <svg  version=\"1.0\" id=\"Layer_1\" xmlns=\"&ns_svg;\" xmlns:xlink=\"&ns_xlink;\" width=\"99\" height=\"22\" viewBox=\"0 0 1669 388\"\n");
                page.Append("\t\t\t\t\t\t overflow=\"visible\" enable-background=\"new 0 0 1669 388\" xml:space=\"preserve\">\n");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("");
                page.Append("\t\t\t\t  \n");
                page.Append("");
                page.Append("\t\t\t\t  \n");
            }

            page.Append("");
            page.Append("");
            page.Append("              </table>\n");
            page.Append("");
            page.Append("");
            page.Append("\n");
            page.Append("          <tr>\n");
            page.Append("            <td valign='top' align='center' style=\n");
            page.Append("            'border-top:1px solid gainsboro; padding:0px;' bgcolor=\"white\">\n");
            page.Append("\n");
            page.Append("\n");
            page.Append("\n");
            page.Append("<table style='background-color:#00A0FF; border-top: solid 1px gainsboro; border-bottom: solid 1px gainsboro; width:100%;'>\n");
            page.Append("<tr>\n");
            page.Append("\t<td width=10%></td>\n");
            page.Append("\t<td width=80%>\n");
            page.Append("\t<center>\n");
            page.Append("");
            page.Append("\t<p style=\"padding: 0px; margin: 0px; color:white; font-size: 28px; letter-spacing: -0px; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \">\n");
            page.Append("       " + title + "\n");
            page.Append("\t</p>\n");
            page.Append("\t<div style='border-bottom:1px solid black;margin:10px 0;'></div>\n");
            page.Append("\t<br>\n");
            page.Append("\t<p style=\"font-size: 16px; line-height:1.5em; margin-bottom:1em; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; color:white;\">\n");
            page.Append("\t\t" + message + "\n");
            page.Append("\t</p>\n");
            page.Append("\t<br>\t\t\t\n");
            page.Append("\t</center>\n");
            page.Append("");
            page.Append("");
            page.Append("\t<td width=10%></td>\n");
            page.Append("");
            page.Append("</table>\n");
            page.Append("");
            page.Append("");
            page.Append("        </table>\n");
            page.Append("\n");
            page.Append("        <table width=\"670\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" summary=''>\n");
            page.Append("          <tr>\n");
            page.Append("            <td width=\"615\" height=\"5\" style='padding-top:10px;'><span style=\n");
            page.Append("            \"font-family: 'Segoe UI', Arial, Verdana, Tahoma; font-size: 16px; color: black; line-height: 18px; font-size: 7pt;\">\n");
            if (showBranding) {
                page.Append("            Copyright &copy; 2022 EvdeFen Software Inc.</span><br />\n");
            }

            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("");
            page.Append("        </table>\n");
            page.Append("");
            page.Append("");
            page.Append("  </table>\n");
            page.Append("</body>\n");
            page.Append("");
            return page.ToString();
        }

        /// <summary>
        /// On Unix with no XDG_CURRENT_DESKTOP set, the browser flow is refused before any listener
        /// starts, and the error points to headless OAuth.
        /// </summary>
        private static void CheckBrowserAvailable() {
            string os = StringUtil2.GetOSName();
            if ("Unix".Equals(os) && StringUtil2.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP"))) {
                throw OAuthMessages.CreateException("OAuthException", "Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.");
            }
        }
    }
}
