/*
 * Builds the OAuth parameter set for fetching access tokens from connection properties and a
 * per-request settings row, and runs the token request. OAuthRequestParams maps connection
 * properties to lowercase settings keys: AddOAuthParameters calls AddClientParameters, which calls
 * AddJwtParameters. OAuthConnectionSettings takes values from the "_connection" row held by the
 * context's language service into a settings row, and merges OAuthParam: entries into an
 * OAuthSettings. AccessTokenFetcher runs those steps in a fixed order, validates the enumerated
 * options, calls AuthHelper and writes the results back to the context. LegacyAccessTokenFetcher
 * validates older underscore-style parameter names and calls AuthHelper directly.
 */
using System;
using System.Text;
using EvdeFen;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// Static helpers with no state of their own. AddOAuthParameters already chains into the other
    /// two, so callers normally need only that one call.
    /// </summary>
    internal class OAuthRequestParams {
        /// <summary>
        /// Entry point of the chain. The token keys come first, then a fixed version, then
        /// AddClientParameters with the same arguments, which in turn calls AddJwtParameters.
        /// </summary>
        public static void AddOAuthParameters(IDataConnection connection, DataRow2 settings, string encryptedClientId, string encryptedClientSecret, string defaultCallbackUrl) {
            // For each token, the settings row's own OAuthAccessToken or OAuthRefreshToken takes
            // precedence. The connection property is read only in the else branch. When Nm holds
            // for both, no token key is passed at all.
            if (!StringUtil.Nm(settings.Dq("OAuthAccessToken"))) {
                settings.Lc("token", settings.Dq("OAuthAccessToken"));
            }
            else if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthAccessToken"))) {
                settings.Lc("token", connection.GetConnectionProperty("OAuthAccessToken"));
            }
            if (!StringUtil.Nm(settings.Dq("OAuthRefreshToken"))) {
                settings.Lc("refresh_token", settings.Dq("OAuthRefreshToken"));
            }
            else  if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthRefreshToken"))) {
                settings.Lc("refresh_token", connection.GetConnectionProperty("OAuthRefreshToken"));
            }
            // version is always passed as 2.0 here, whatever OAuthVersion the settings row
            // carries.
            settings.Lc("version", "2.0");
            AddClientParameters(connection, settings, encryptedClientId, encryptedClientSecret, defaultCallbackUrl);
        }
        
        /// <summary>
        /// Passes the scope, browser command, callback, client credential and auth scheme keys,
        /// then calls AddJwtParameters. Client credentials take one of three paths: explicit
        /// oauthclientid/oauthclientsecret properties, embedded credentials when Nm holds for both
        /// of those, or the CloudHub callback path.
        /// </summary>
        public static void AddClientParameters(IDataConnection connection, DataRow2 settings, string encryptedClientId, string encryptedClientSecret, string defaultCallbackUrl) {
            // The connection scope is used only when Nm holds for the settings scope, so a scope
            // already in settings is kept.
            if (StringUtil.Nm(settings.Dq("scope"))) {
                if (!StringUtil.Nm(connection.GetConnectionProperty("scope"))) {
                    settings.Lc("scope", connection.GetConnectionProperty("scope"));
                }
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthLaunchBrowserCmd"))) {
                settings.Lc("launch_browser_cmd", connection.GetConnectionProperty("OAuthLaunchBrowserCmd"));
            }
            // Callback precedence is settings CallbackUrl, then connection CallbackUrl, then
            // defaultCallbackUrl. The final else ensures a callback_url key is always passed, and
            // the branches below hand settings.Dq("callback_url") on as state.
            if (!StringUtil.Nm(settings.Dq("CallbackUrl"))) {
                settings.Lc("callback_url", settings.Dq("CallbackUrl"));
            }
            else  if (!StringUtil.Nm(connection.GetConnectionProperty("CallbackUrl"))) {
                settings.Lc("callback_url", connection.GetConnectionProperty("CallbackUrl"));
            }
            else  {
                settings.Lc("callback_url", defaultCallbackUrl);
            }
            // Id and secret are each passed on their own. A connection with only one of them set
            // still skips the embedded branch below, because that branch needs Nm to hold for
            // both.
            if (!StringUtil.Nm(connection.GetConnectionProperty("oauthclientid"))) {
                settings.Lc("client_id", connection.GetConnectionProperty("oauthclientid"));
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("oauthclientsecret"))) {
                settings.Lc("client_secret", connection.GetConnectionProperty("oauthclientsecret"));
            }
            // Embedded-credential branch. Under the CloudHub app without UseEvdeFenCallback it
            // throws instead, so CloudHub callers must supply their own credentials unless that
            // flag is set.
            if (StringUtil.Nm(connection.GetConnectionProperty("oauthclientid")) && StringUtil.Nm(connection.GetConnectionProperty("oauthclientsecret"))) {
                if (StringUtil.TL(connection.GetConnectionProperty("EvdeFenApp"), "CloudHub") && !StringUtil.Tx(settings.Dq("UseEvdeFenCallback"), false)) {
                    throw new ConnectorException("OAuthException", "Custom OAuth credentials must be specified.");
                }
                // Results of an earlier call are cached on the connection as _embedded_clientid
                // and _embedded_clientsecret. When Nm fails for the cached id, both cached values
                // are reused and the encrypted inputs are not processed again.
                string embeddedClientId = connection.GetConnectionProperty("_embedded_clientid");
                string embeddedClientSecret = connection.GetConnectionProperty("_embedded_clientsecret");
                // The key bytes come from the ASCII encoding of a constant and go through
                // StringUtil.GZ before CryptoUtil.C on each encrypted input.
                byte[] key = Encoding.ASCII.GetBytes("YOUR_EMBEDDED_KEY");
                // When Nm holds for encryptedClientId, neither inner branch runs, and these empty
                // strings are what get passed as client_id and client_secret.
                string clientId = "";
                string clientSecret = "";
                if (!StringUtil.Nm(encryptedClientId)) {
                    if (StringUtil.Nm(embeddedClientId)) {
                        try {
                            clientId = StringUtil.GZ(CryptoUtil.C(StringUtil.GZ(key), encryptedClientId));
                            // The secret is processed only when Nm fails for
                            // encryptedClientSecret. Otherwise clientSecret stays empty, and that
                            // empty value is cached too.
                            if (!StringUtil.Nm(encryptedClientSecret)) {
                                clientSecret = StringUtil.GZ(CryptoUtil.C(StringUtil.GZ(key), encryptedClientSecret));
                            }
                            // Caching happens only after both values were processed without an
                            // exception, so a failure above leaves the cached properties as they
                            // were.
                            connection.SetConnectionProperty("_embedded_clientid", clientId);
                            connection.SetConnectionProperty("_embedded_clientsecret", clientSecret);
                        }
                        catch (Exception ex) {
                            // Any exception from processing or caching becomes a
                            // ConnectorException whose message comes from StringUtil.CJ(ex). The
                            // original exception object is not handed to the constructor.
                            throw new ConnectorException("", StringUtil.CJ(ex));
                        }
                    }
                    else {
                        clientId = embeddedClientId;
                        clientSecret = embeddedClientSecret;
                    }
                }
                settings.Lc("client_id", clientId);
                settings.Lc("client_secret", clientSecret);
                // IsEvdeFenOAuth is passed as true on this embedded path. Under CloudHub it is
                // also passed when explicit credentials are given. In every other case it is not
                // touched.
                settings.Lc("IsEvdeFenOAuth", "true");
                // With UseEvdeFenCallback, the caller's callback_url is moved into state and
                // callback_url is replaced by a fixed redirect address. State must be taken first,
                // or the caller's value would be lost.
                if (StringUtil.Tx(settings.Dq("UseEvdeFenCallback"), false)) {
                    settings.Lc("state", settings.Dq("callback_url"));
                    settings.Lc("callback_url", "https://oauth.example/oauth/");
                }
            }
            else  if (StringUtil.TL(connection.GetConnectionProperty("EvdeFenApp"), "CloudHub")) {
                settings.Lc("IsEvdeFenOAuth", "true");
                settings.Lc("state", settings.Dq("callback_url"));
                settings.Lc("callback_url", "https://oauth.example/oauth/");
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("authscheme"))) {
                settings.Lc("authscheme", connection.GetConnectionProperty("authscheme"));
            }
            // JWT keys are added last. AddJwtParameters reads authscheme from the connection
            // itself, not from the settings row.
            AddJwtParameters(connection, settings);
        }
        
        /// <summary>
        /// Maps the JWT and certificate connection properties to their jwt_ keys and sets the two
        /// JWT flags from authscheme and the certificate store. It only reads the connection, so it
        /// also works when called on its own.
        /// </summary>
        public static void AddJwtParameters(IDataConnection connection, DataRow2 settings) {
            if (!StringUtil.Nm(connection.GetConnectionProperty("oauthusejwt"))) {
                settings.Lc("oauth_use_jwt", connection.GetConnectionProperty("oauthusejwt"));
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthJWTIssuer"))) {
                settings.Lc("jwt_issuer", connection.GetConnectionProperty("OAuthJWTIssuer"));
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthJWTSubject"))) {
                settings.Lc("jwt_subject", connection.GetConnectionProperty("OAuthJWTSubject"));
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthJWTValidityTime"))) {
                settings.Lc("jwt_validity_time", connection.GetConnectionProperty("OAuthJWTValidityTime"));
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthJWTCertType"))) {
                settings.Lc("jwt_cert_store_type", connection.GetConnectionProperty("OAuthJWTCertType"));
            }
            // Held in a local because it feeds both the jwt_cert_store key and the scheme decision
            // below.
            string certStore = connection.GetConnectionProperty("OAuthJWTCert");
            if (!StringUtil.Nm(certStore)) {
                settings.Lc("jwt_cert_store", certStore);
            }
            string authScheme = connection.GetConnectionProperty("authscheme");
            // OAuthJWT, or auto with a certificate store, passes both oauth_use_jwt and
            // oauth_use_jwt_cert_store as true, after any oauthusejwt value from above.
            // AzureServicePrincipalCert, or AzureServicePrincipal with a certificate store, passes
            // only the cert-store flag. For example, authscheme auto with Nm holding for
            // OAuthJWTCert matches neither branch, so only an explicit oauthusejwt reaches
            // oauth_use_jwt.
            if (StringUtil.TL(authScheme, "OAuthJWT") || (StringUtil.TL(authScheme, "auto") && !StringUtil.Nm(certStore))) {
                settings.Lc("oauth_use_jwt", "true");
                settings.Lc("oauth_use_jwt_cert_store", "true");
            }
            else if (StringUtil.TL(authScheme, "AzureServicePrincipalCert") || (StringUtil.TL(authScheme, "AzureServicePrincipal") && !StringUtil.Nm(certStore))) {
                settings.Lc("oauth_use_jwt_cert_store", "true");
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthJWTCertPassword"))) {
                settings.Lc("jwt_cert_store_password", connection.GetConnectionProperty("OAuthJWTCertPassword"));
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("OAuthJWTCertSubject"))) {
                settings.Lc("jwt_cert_subject", connection.GetConnectionProperty("OAuthJWTCertSubject"));
            }
        }

        public static string LocalRedirectUrl = "http://localhost:33333";
    }

    /// <summary>
    /// Takes connection-level OAuth values into a request's settings row, then combines OAuthParam:
    /// entries with an OAuthSettings' custom parameters.
    /// </summary>
    internal class OAuthConnectionSettings {
       /// <summary>
       /// Nothing happens when the _connection row from the language.service container is null.
       /// Otherwise each listed key is taken from the connection only when Nm holds for the
       /// settings value and fails for the connection value, so request values win for every key
       /// except connectionobject. AccessTokenFetcher.Execute calls this before any of these keys
       /// are validated.
       /// </summary>
       public static void ApplyConnectionDefaults(IStreamContext context, DataRow2 settings) {
            // A null from za passes the cast and is handled by the null test below.
            DataRow2 connection = (DataRow2) ((ServiceContainer) context.Dr("language.service")).za("_connection");
            if (connection != null) {
                // connectionobject is passed unconditionally, whatever the request held.
                settings.Lc("connectionobject", connection.Dq("connectionobject"));
                // OAuthVersion falls back first to the connection value, then to 1.0. For example,
                // Nm holding for the request value with connection 2.0 gives 2.0, Nm holding for
                // both gives 1.0, and a request value of 2.0 is kept regardless of the connection.
                if (StringUtil.Nm(settings.Dq("OAuthVersion")) && !StringUtil.Nm(connection.Dq("OAuthVersion"))) {
                    settings.Lc("OAuthVersion", connection.Dq("OAuthVersion"));
                }
                else if (StringUtil.Nm(settings.Dq("OAuthVersion"))) {
                    settings.Lc("OAuthVersion", "1.0");
                }
                if (StringUtil.Nm(settings.Dq("OAuthAccessToken"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthAccessToken"))) {
                        settings.Lc("OAuthAccessToken", connection.Dq("OAuthAccessToken"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthRefreshToken"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthRefreshToken"))) {
                        settings.Lc("OAuthRefreshToken", connection.Dq("OAuthRefreshToken"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthAccessTokenSecret"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthAccessTokenSecret"))) {
                        settings.Lc("OAuthAccessTokenSecret", connection.Dq("OAuthAccessTokenSecret"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthClientId"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthClientId"))) {
                        settings.Lc("OAuthClientId", connection.Dq("OAuthClientId"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthClientSecret"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthClientSecret"))) {
                        settings.Lc("OAuthClientSecret", connection.Dq("OAuthClientSecret"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("CallbackUrl"))) {
                    if (!StringUtil.Nm(connection.Dq("CallbackUrl"))) {
                        settings.Lc("CallbackUrl", connection.Dq("CallbackUrl"));
                    }
                }
                // Unlike the keys around it, this one is read from a connection key with a
                // different name, OAuthIncludeCallbackURL.
                if (StringUtil.Nm(settings.Dq("IncludeCallbackURL"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthIncludeCallbackURL"))) {
                        settings.Lc("IncludeCallbackURL", connection.Dq("OAuthIncludeCallbackURL"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthAuthorizationUrl"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthAuthorizationUrl"))) {
                        settings.Lc("OAuthAuthorizationUrl", connection.Dq("OAuthAuthorizationUrl"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthAccessTokenUrl"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthAccessTokenUrl"))) {
                        settings.Lc("OAuthAccessTokenUrl", connection.Dq("OAuthAccessTokenUrl"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthRefreshTokenUrl"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthRefreshTokenUrl"))) {
                        settings.Lc("OAuthRefreshTokenUrl", connection.Dq("OAuthRefreshTokenUrl"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthRequestTokenUrl"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthRequestTokenUrl"))) {
                        settings.Lc("OAuthRequestTokenUrl", connection.Dq("OAuthRequestTokenUrl"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTAudience"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTAudience"))) {
                        settings.Lc("OAuthJWTAudience", connection.Dq("OAuthJWTAudience"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTIssuer"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTIssuer"))) {
                        settings.Lc("OAuthJWTIssuer", connection.Dq("OAuthJWTIssuer"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTSubject"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTSubject"))) {
                        settings.Lc("OAuthJWTSubject", connection.Dq("OAuthJWTSubject"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTValidityTime"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTValidityTime"))) {
                        settings.Lc("OAuthJWTValidityTime", connection.Dq("OAuthJWTValidityTime"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTCert"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTCert"))) {
                        settings.Lc("OAuthJWTCert", connection.Dq("OAuthJWTCert"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTCertType"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTCertType"))) {
                        settings.Lc("OAuthJWTCertType", connection.Dq("OAuthJWTCertType"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTCertPassword"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTCertPassword"))) {
                        settings.Lc("OAuthJWTCertPassword", connection.Dq("OAuthJWTCertPassword"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTCertSubject"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTCertSubject"))) {
                        settings.Lc("OAuthJWTCertSubject", connection.Dq("OAuthJWTCertSubject"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTEncryption"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTEncryption"))) {
                        settings.Lc("OAuthJWTEncryption", connection.Dq("OAuthJWTEncryption"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTHeaders"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTHeaders"))) {
                        settings.Lc("OAuthJWTHeaders", connection.Dq("OAuthJWTHeaders"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("OAuthJWTEncryptionKey"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthJWTEncryptionKey"))) {
                        settings.Lc("OAuthJWTEncryptionKey", connection.Dq("OAuthJWTEncryptionKey"));
                    }
                }
                if (StringUtil.Nm(settings.Dq("Scope"))) {
                    if (!StringUtil.Nm(connection.Dq("Scope"))) {
                        settings.Lc("Scope", connection.Dq("Scope"));
                    }
                }
                // Carried over so that Execute can pass it to CodeVerifier when PKCE is in use.
                if (StringUtil.Nm(settings.Dq("PKCEVerifier"))) {
                    if (!StringUtil.Nm(connection.Dq("PKCEVerifier"))) {
                        settings.Lc("PKCEVerifier", connection.Dq("PKCEVerifier"));
                    }
                }
                // OAuthParams goes to StringUtil.NU with a comma separator. Each piece must
                // contain = and must not end with it, or the whole call throws. For example, x=
                // has = at index 1, which equals Length-1, so it throws, while =x has = at index 0
                // and passes. Each OAuthParam:name key is passed only when Nm holds for it in
                // settings, so request values win.
                if (!StringUtil.Nm(connection.Dq("OAuthParams"))) {
                    string[] pairs = StringUtil.NU(connection.Dq("OAuthParams"), ",");
                    for (int i = 0; i < pairs.Length; i++) {
                        if ((pairs[i].IndexOf("=") == -1) || (pairs[i].IndexOf("=") == pairs[i].Length - 1)) {
                            throw new ConnectorException("OAuthConnection", "Invalid OAuth parameter. Use the syntax paramname=value.");
                        }
                        string pair = pairs[i];
                        string name = StringUtil2.d(pair, 0, pairs[i].IndexOf("="));
                        string value = StringUtil2.d(pair, pairs[i].IndexOf("=") + 1, pairs[i].Length);
                        if (StringUtil.Nm(settings.Dq("OAuthParam:" + name))) {
                            settings.Lc("OAuthParam:" + name, value);
                        }
                    }
                }
                string grantType = settings.Dq("GrantType");
                string authScheme = connection.Dq("AuthScheme");
                
                // UsePKCE is passed as true for the AzureADPKCE and OAuthPKCE schemes, whatever
                // the grant type.
                if (StringUtil.TA(new string[] {"AzureADPKCE", "OAuthPKCE"}, authScheme)) {
                    settings.Lc("UsePKCE", "true");
                }
                
                // A grant type is derived only when Nm holds for the request's GrantType:
                // OAuthClient gives CLIENT, OAuthPassword gives PASSWORD, and otherwise the
                // connection's OAuthGrantType is upper-cased, so refresh becomes REFRESH.
                if (StringUtil.Nm(grantType)) {
                    if (StringUtil.TL(authScheme, "OAuthClient")) {
                        settings.Lc("GrantType", "CLIENT");
                    }
                    else if (StringUtil.TL(authScheme, "OAuthPassword")) {
                        settings.Lc("GrantType", "PASSWORD");
                    }
                    else if (!StringUtil.Nm(connection.Dq("OAuthGrantType"))) {
                        grantType = connection.Dq("OAuthGrantType");
                        settings.Lc("GrantType", grantType.ToUpper());
                    }
                }
                // Re-read from settings so the password fallback also sees a grant type derived
                // just above.
                grantType = settings.Dq("GrantType");
                // For a PASSWORD grant, user and password come from the connection's User and
                // Password, but only when Nm holds for the request's own lowercase keys.
                if (!StringUtil.Nm(grantType) && StringUtil2.f(grantType, "PASSWORD")) {
                    if (StringUtil.Nm(settings.Dq("user"))) {
                        if (!StringUtil.Nm(connection.Dq("User"))) {
                            settings.Lc("user", connection.Dq("User"));
                        }
                    }
                    if (StringUtil.Nm(settings.Dq("password"))) {
                        if (!StringUtil.Nm(connection.Dq("Password"))) {
                            settings.Lc("password", connection.Dq("Password"));
                        }
                    }
                }
                if (StringUtil.Nm(settings.Dq("otheroptions"))) {
                    if (!StringUtil.Nm(connection.Dq("OAuthOptions"))) {
                        settings.Lc("otheroptions", connection.Dq("OAuthOptions"));
                    }
                }
                StringUtil.Ir(settings, connection);
            }
        }

       /// <summary>
       /// Starts from the OAuthParam:* entries that StringUtil.IN returns for settings. It adds
       /// each existing custom parameter of oauth whose key is not already present, adds scope if
       /// still missing, and passes the result back through CustomParameters(merged). Settings
       /// entries therefore win over oauth's own parameters for the same key.
       /// </summary>
       public static void MergeOAuthParams(OAuthSettings oauth, DataRow2 settings) {
           ArgumentList customParams = oauth.CustomParameters();
           ArgumentList merged = StringUtil.IN(settings, "OAuthParam:*");
           for (KeyEnumerator keys = customParams.m(); keys.OUI();) {
               // The code allows IN to return null, so the list is created lazily. If oauth has no
               // custom parameters and no scope applies, merged stays null and null is passed
               // back.
               if (merged == null) {
                   merged = new ArgumentList();
               }
               object key = keys.OUL();
               if (!merged.ContainsKey(key)) {
                   merged.S(key, customParams.B(key));
               }
           }
           string scope = settings.Dq("scope");
           bool scopeMissing = merged == null || !merged.ContainsKey("scope");
           // Scope is read from the lowercase scope key and added only when Nm fails for it and no
           // scope entry exists yet. The & evaluates both booleans, which has no side effects
           // here.
           if (!StringUtil.Nm(scope) & scopeMissing) {
               if (merged == null) {
                   merged = new ArgumentList();
               }
               merged.S("scope", scope);
           }
           oauth.CustomParameters(merged);
        }
    }

    /// <summary>
    /// Resolves settings, validates them, builds an OAuthSettings and hands it to AuthHelper. It
    /// then publishes the token, the secret and the returned custom parameters to the context.
    /// </summary>
    internal class AccessTokenFetcher : CommandBase {
        public string GetResultText() {
            return "";
        }
        
        /// <summary>
        /// The order is fixed: NI with pe, connection defaults, validation and defaults,
        /// AuthHelper.A and Q on settings, then OAuthSettings.FromConfig. This way every check sees
        /// values already taken from the connection.
        /// </summary>
        public void Execute(IStreamContext context) {
            DataRow2 settings = context.pI();
            StringUtil.NI(context.pe(), settings, false);
            OAuthConnectionSettings.ApplyConnectionDefaults(context, settings);
            // Each enumerated option is validated when Nm fails for it and given a default when Nm
            // holds; allowed values are tested with StringUtil.TL.
            if (!StringUtil.Nm(settings.Dq("OAuthVersion"))) {
                if (!StringUtil.TL(settings.Dq("OAuthVersion"), "1.0") && !StringUtil.TL(settings.Dq("OAuthVersion"), "2.0")) {
                    throw new HttpRequestException("OAuthVersion should be set to one of these values: 1.0,2.0");
                }
            }
            if (StringUtil.Nm(settings.Dq("SignMethod"))) {
                settings.Lc("SignMethod", "HMAC-SHA1");
            }
            else if (!StringUtil.Nm(settings.Dq("SignMethod"))) {
                if ((!StringUtil.TL(settings.Dq("SignMethod"), "HMAC-SHA1") && !StringUtil.TL(settings.Dq("SignMethod"), "HMAC-SHA256")) && !StringUtil.TL(settings.Dq("SignMethod"), "RSA-SHA1") && !StringUtil.TL(settings.Dq("SignMethod"), "PLAINTEXT")) {
                    throw new HttpRequestException("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
                }
            }
            // GrantType may already hold a value derived in ApplyConnectionDefaults, so an
            // unsupported OAuthGrantType on the connection is rejected here as well.
            if (!StringUtil.Nm(settings.Dq("GrantType"))) {
                if ((((!StringUtil.TL(settings.Dq("GrantType"), "CODE") && !StringUtil.TL(settings.Dq("GrantType"), "PASSWORD")) && !StringUtil.TL(settings.Dq("GrantType"), "CLIENT")) && !StringUtil.TL(settings.Dq("GrantType"), "REFRESH")) && !StringUtil.TL(settings.Dq("GrantType"), "SAML_1")) {
                    throw new HttpRequestException("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");
                }
            }
            // Defaults are stored as strings like every other setting, so timeout becomes "60".
            if (StringUtil.Nm(settings.Dq("timeout"))) {
                settings.Lc("timeout", "60");
            }
            if (StringUtil.Nm(settings.Dq("proxy_auto"))) {
                settings.Lc("proxy_auto", "FALSE");
            }
            else if (!StringUtil.Nm(settings.Dq("proxy_auto")) && !StringUtil.TL(settings.Dq("proxy_auto"), "TRUE") && !StringUtil.TL(settings.Dq("proxy_auto"), "FALSE")) {
                throw new HttpRequestException("proxy_auto should be set to one of these values: TRUE,FALSE");
            }
            if (StringUtil.Nm(settings.Dq(""))) {
                settings.Lc("proxy_authscheme", "BASIC");
            }
            else if (!StringUtil.Nm(settings.Dq("")) && ((((!StringUtil.TL(settings.Dq(""), "BASIC") && !StringUtil.TL(settings.Dq(""), "DIGEST")) && !StringUtil.TL(settings.Dq(""), "PROPRIETARY")) && !StringUtil.TL(settings.Dq(""), "NONE")) && !StringUtil.TL(settings.Dq(""), "NTLM") && !StringUtil.TL(settings.Dq(""), "NEGOTIATE"))) {
                throw new HttpRequestException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            }
            if (StringUtil.Nm(settings.Dq("proxy_ssltype"))) {
                settings.Lc("proxy_ssltype", "AUTO");
            }
            else {
                if (!StringUtil.Nm(settings.Dq("proxy_ssltype"))) {
                    if (((!StringUtil.TL(settings.Dq("proxy_ssltype"), "AUTO") && !StringUtil.TL(settings.Dq("proxy_ssltype"), "ALWAYS")) && !StringUtil.TL(settings.Dq("proxy_ssltype"), "NEVER")) && !StringUtil.TL(settings.Dq("proxy_ssltype"), "TUNNEL")) {
                        throw new HttpRequestException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
                    }
                }
            }
            if (StringUtil.Nm(settings.Dq("firewall_type"))) {
                settings.Lc("firewall_type", "NONE");
            }
            else {
                if (!StringUtil.Nm(settings.Dq("firewall_type"))) {
                    if (((!StringUtil.TL(settings.Dq("firewall_type"), "NONE") && !StringUtil.TL(settings.Dq("firewall_type"), "TUNNEL")) && !StringUtil.TL(settings.Dq("firewall_type"), "SOCKS4")) && !StringUtil.TL(settings.Dq("firewall_type"), "SOCKS5")) {
                        throw new HttpRequestException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
                    }
                }
            }
            if (StringUtil.Nm(settings.Dq("granttype"))) {
                settings.Lc("granttype", "CODE");
            }
            // Q runs after A, and its result decides below whether AuthHelper.i or AuthHelper.bk
            // is called.
            AuthHelper.A(settings);
            bool useAlternateFlow = AuthHelper.Q(settings);
            // Checked only after ApplyConnectionDefaults, so a connection-level
            // OAuthAccessTokenUrl satisfies it.
            if (StringUtil.Nm(settings.Dq("OAuthAccessTokenUrl"))) {
                throw new HttpRequestException("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");
            }
            OAuthSettings oauth = OAuthSettings.FromConfig(settings);
            // Token, token secret and verifier fall back to the context's authtoken, authkey and
            // oauthverifier, but only where Nm holds for the OAuthSettings' own value.
            if (StringUtil.Nm(oauth.Token())) {
                if (!StringUtil.Nm(context.pp("authtoken"))) {
                    oauth.Token(context.pp("authtoken"));
                }
            }
            if (StringUtil.Nm(oauth.TokenSecret())) {
                if (!StringUtil.Nm(context.pp("authkey"))) {
                    oauth.TokenSecret(context.pp("authkey"));
                }
            }
            if (StringUtil.Nm(oauth.Verifier())) {
                if (!StringUtil.Nm(context.pp("oauthverifier"))) {
                    oauth.Verifier(context.pp("oauthverifier"));
                }
            }
            oauth.SettingsSource(context);
            // Merging happens after the settings source is attached, so MergeOAuthParams starts
            // from the custom parameters oauth holds at that point.
            OAuthConnectionSettings.MergeOAuthParams(oauth, settings);
            string grantType = oauth.GrantType();
            // For a client grant with Nm holding for both User and OtherOptions, OtherOptions
            // becomes useBasicAuthToGetToken. An existing OtherOptions value is never replaced.
            if (StringUtil2.f(grantType, "client") && StringUtil.Nm(oauth.User()) && StringUtil.Nm(oauth.OtherOptions())) {
                oauth.OtherOptions("useBasicAuthToGetToken");
            }
            // For a refresh grant, the token URL is taken from StringUtil.Tf with the settings
            // OAuthRefreshTokenURL first and the current access token URL second.
            if (StringUtil.TL(grantType, "refresh")) {
                string refreshUrl = StringUtil.Tf(settings.Dq("OAuthRefreshTokenURL"), oauth.AccessTokenUrl());
                oauth.AccessTokenUrl(refreshUrl);
            }
            // Upper-cased after Tf with APP as the second argument, so web and WEB compare equal
            // below.
            string authMode = StringUtil.Tf(context.pp("AuthMode"), "APP").ToUpper();
            // PKCE applies to every grant except refresh. In WEB mode a verifier is required and
            // its absence throws. In other modes it is passed only when Nm fails for it.
            if (StringUtil.Tx(settings.Dq("UsePKCE"), false) && !StringUtil.TL(grantType, "refresh")) {
                oauth.RequiresAuthorization(true);
                string verifier = settings.Dq("PKCEVerifier");
                if (authMode.Equals("WEB")) {
                    if (StringUtil.Nm(verifier)) {
                        throw new HttpRequestException("PKCEVerifier is required when getting access tokens with UsePKCE=true");
                    }

                    oauth.CodeVerifier(verifier);
                }
                else if (!StringUtil.Nm(verifier)) {
                    oauth.CodeVerifier(verifier);
                }
            }
            // There are three paths. The alternate flow reported by Q calls AuthHelper.i. APP mode
            // with a non-client grant calls bk with 1 and, unless the grant is password, refuses
            // to run inside an HTTP context. Everything else calls bk with 0; for example,
            // AuthMode WEB with grant CODE takes this last path.
            if (useAlternateFlow) {
                AuthHelper.i(oauth, context, true);
            }
            else if (authMode.Equals("APP") && !StringUtil2.f(grantType, "client")) {
                if (!StringUtil2.f(grantType, "password") && HasHttpContext()) {
                    throw new ConnectorException("OAuth", "HTTP context should be null when App mode is set.");
                }
                AuthHelper.bk(oauth, context, true, 1);
            }
            else {
                AuthHelper.bk(oauth, context, true, 0);
            }
            // Results are published under the connection-level names that ApplyConnectionDefaults
            // reads, and only when Nm fails for them.
            if (!StringUtil.Nm(oauth.Token())) {
                context.hz("OAuthAccessToken", oauth.Token());
            }
            if (!StringUtil.Nm(oauth.TokenSecret())) {
                context.hz("OAuthAccessTokenSecret", oauth.TokenSecret());
            }
            // Each custom parameter left on oauth is published: expires_in as ExpiresIn,
            // refresh_token as OAuthRefreshToken, and any other key under the OAuthParam: prefix
            // that ApplyConnectionDefaults and MergeOAuthParams also use.
            for (KeyEnumerator keys = oauth.CustomParameters().m(); keys.OUI();) {
                string key = (string) keys.OUL();
                if (StringUtil2.f(key, "expires_in")) {
                    context.hz("ExpiresIn", (string) oauth.CustomParameters().B(key));
                }
                else if (StringUtil2.f(key, "refresh_token")) {
                    context.hz("OAuthRefreshToken", (string) oauth.CustomParameters().B(key));
                }
                else {
                    context.hz("OAuthParam:" + key, (string) oauth.CustomParameters().B(key));
                }
            }
            context.pY();
        }

        /// <summary>
        /// Loads System.Web by partial name, formats its public key token as hex and builds an
        /// assembly-qualified name for System.Web.HttpContext using the running runtime's major and
        /// minor version. It then reads the static Current property. Any exception, including a
        /// null assembly or type, ends in the catch and returns false.
        /// </summary>
        private bool HasHttpContext() {
            try {
                byte[] token = System.Reflection.Assembly.LoadWithPartialName("System.Web").GetName().GetPublicKeyToken();
                StringBuilder tokenHex = new StringBuilder();
                // Each byte becomes two lowercase hex digits, so an 8-byte token gives 16
                // characters and a byte 0x0a contributes 0a.
                for (int i = 0; i < token.Length; ++i) {
                    tokenHex.Append(token[i].ToString("x2"));
                }
                // With runtime version 4.0 the name carries Version=4.0.0.0. The result is true
                // only when Current returns a non-null context.
                return System.Type.GetType("System.Web.HttpContext, System.Web, Version=" + System.Environment.Version.Major + "." + System.Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + tokenHex).GetProperty("Current").GetValue(null, null) != null;
            }
            catch (Exception) {
                return false;
            }
        }
    }

    /// <summary>
    /// Older command that reads lowercase underscore parameter names straight from the context. It
    /// validates them, builds OAuthSettings from the context, applies defaults on it and calls
    /// AuthHelper.bk. It has none of AccessTokenFetcher's connection fallbacks, PKCE handling or
    /// result publishing.
    /// </summary>
    internal class LegacyAccessTokenFetcher : CommandBase {
        public string GetResultText() {
            return "";
        }
        
        /// <summary>
        /// access_token_url is checked first. This command only validates values; the defaults are
        /// applied afterwards on the OAuthSettings object rather than on a settings row.
        /// </summary>
        public void Execute(IStreamContext context) {
            if (StringUtil.Nm(context.pp("access_token_url"))) {
                throw new HttpRequestException("access_token_url is required");
            }
            if (!StringUtil.Nm(context.pp("version"))) {
                if (!StringUtil.TL(context.pp("version"), "1.0") && !StringUtil.TL(context.pp("version"), "2.0")) {
                    throw new HttpRequestException("version should be set to one of these values: 1.0,2.0");
                }
            }
            // sign_method accepts only HMAC-SHA1 and PLAINTEXT, fewer values than SignMethod in
            // AccessTokenFetcher, and grant_type below has no SAML_1.
            if (!StringUtil.Nm(context.pp("sign_method"))) {
                if (!StringUtil.TL(context.pp("sign_method"), "HMAC-SHA1") && !StringUtil.TL(context.pp("sign_method"), "PLAINTEXT")) {
                    throw new HttpRequestException("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
                }
            }
            if (!StringUtil.Nm(context.pp("grant_type"))) {
                if (((!StringUtil.TL(context.pp("grant_type"), "CODE") && !StringUtil.TL(context.pp("grant_type"), "PASSWORD")) && !StringUtil.TL(context.pp("grant_type"), "CLIENT")) && !StringUtil.TL(context.pp("grant_type"), "REFRESH")) {
                    throw new HttpRequestException("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
                }
            }
            if (!StringUtil.Nm(context.pp("proxy_auto"))) {
                if (!StringUtil.TL(context.pp("proxy_auto"), "TRUE") && !StringUtil.TL(context.pp("proxy_auto"), "FALSE")) {
                    throw new HttpRequestException("proxy_auto should be set to one of these values: TRUE,FALSE");
                }
            }
            if (!StringUtil.Nm(context.pp(""))) {
                if ((((!StringUtil.TL(context.pp(""), "BASIC") && !StringUtil.TL(context.pp(""), "DIGEST")) && !StringUtil.TL(context.pp(""), "PROPRIETARY")) && !StringUtil.TL(context.pp(""), "NONE")) && !StringUtil.TL(context.pp(""), "NTLM") && !StringUtil.TL(context.pp(""), "NEGOTIATE")) {
                    throw new HttpRequestException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
                }
            }
            if (!StringUtil.Nm(context.pp("proxy_ssltype"))) {
                if (((!StringUtil.TL(context.pp("proxy_ssltype"), "AUTO") && !StringUtil.TL(context.pp("proxy_ssltype"), "ALWAYS")) && !StringUtil.TL(context.pp("proxy_ssltype"), "NEVER")) && !StringUtil.TL(context.pp("proxy_ssltype"), "TUNNEL")) {
                    throw new HttpRequestException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
                }
            }
            if (!StringUtil.Nm(context.pp("firewall_type"))) {
                if (((!StringUtil.TL(context.pp("firewall_type"), "NONE") && !StringUtil.TL(context.pp("firewall_type"), "TUNNEL")) && !StringUtil.TL(context.pp("firewall_type"), "SOCKS4")) && !StringUtil.TL(context.pp("firewall_type"), "SOCKS5")) {
                    throw new HttpRequestException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
                }
            }
            // Defaults go onto oauth after construction: version 1.0, grant CODE, proxy auto FALSE
            // and proxy SSL AUTO.
            OAuthSettings oauth = OAuthSettings.FromSettings(context);
            if (StringUtil.Nm(oauth.OAuthVersion())) {
                oauth.OAuthVersion("1.0");
            }
            if (StringUtil.Nm(oauth.GrantType())) {
                oauth.GrantType("CODE");
            }
            if (StringUtil.Nm(oauth.ProxyAuto())) {
                oauth.ProxyAuto("FALSE");
            }
            if (StringUtil.Nm(oauth.BlankSetting())) {
                oauth.BlankSetting("BASIC");
            }
            if (StringUtil.Nm(oauth.ProxySslType())) {
                oauth.ProxySslType("AUTO");
            }
            if (StringUtil.Nm(oauth.ProxyAuto2())) {
                oauth.FirewallType("NONE");
            }
            // authmode defaults to APP. In APP mode an HTTP context is refused for every grant
            // type, and bk gets false as its third argument where AccessTokenFetcher passes true.
            if (StringUtil.Tf(context.pp("authmode"), "APP").ToUpper().Equals("APP")) {
                if (HasHttpContext()) {
                    throw new ConnectorException("OAuth", "HTTP context should be null when App mode is set.");
                }
                AuthHelper.bk(oauth, context, false, 1);
            }
            else {
                AuthHelper.bk(oauth, context, false, 0);
            }
        }

        /// <summary>
        /// Same reflection-based HttpContext.Current check as in AccessTokenFetcher; any exception
        /// returns false.
        /// </summary>
        private bool HasHttpContext() {
            try {
                byte[] token = System.Reflection.Assembly.LoadWithPartialName("System.Web").GetName().GetPublicKeyToken();
                StringBuilder tokenHex = new StringBuilder();
                for (int i = 0; i < token.Length; ++i) {
                    tokenHex.Append(token[i].ToString("x2"));
                }
                return System.Type.GetType("System.Web.HttpContext, System.Web, Version=" + System.Environment.Version.Major + "." + System.Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + tokenHex).GetProperty("Current").GetValue(null, null) != null;
            }
            catch (Exception) {
                return false;
            }
        }
    }
}
