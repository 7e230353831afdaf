// The sign-in steps of the OAuth operations (OAuthValidator, OAuthAuthorizer; AccessTokenFetcher and
// LegacyAccessTokenFetcher of ODataProvider.OAuthTokenFetchers.cs); their readable twins are 090's OAuthSignatureBuilder, whose
// operations call it at the same places (GetAuthorizationUrlOperation3: q/GetAuthorizationUrl, GetAccessTokenOperation:
// u/MapJwtProperties, B/GetAccessToken, k/Authenticate), and its OAuth client 090's OAuthComponent (the requests:
// 089's own OAuth client is OAuthClient.cs). The answers' parameters are the settings' CustomParameters, which
// the callers read back ("expires_in", "refresh_token", the rest as "OAuthParam:").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace ODataProvider {
    internal static partial class AuthHelper {
        /// <summary>Gives the settings the JWT sign-in's names when the connection signs in by a JWT (090's
        /// MapJwtProperties, which GetAccessTokenOperation calls where AccessTokenFetcher calls Q).</summary>
        public static bool Q(DataRow2 settings) {
            bool useJwt = StringUtil.Tx(settings.Dq("oauthusejwt"), false) || !StringUtil.Nm(settings.Dq("OAuthJWTCert"))
                || !StringUtil.Nm(settings.Dq("OAuthJWTEncryptionKey")) || StringUtil.Tx(settings.Dq("oauth_use_jwt"), false);
            if (useJwt) {
                string[] names = { "jwt_audience", "OAuthJWTAudience", "jwt_issuer", "OAuthJWTIssuer", "jwt_subject", "OAuthJWTSubject",
                    "jwt_validity_time", "OAuthJWTValidityTime", "jwt_signature_key", "OAuthJWTEncryptionKey", "jwt_cert_subject", "OAuthJWTCertSubject",
                    "jwt_cert_store", "OAuthJWTCert", "jwt_cert_store_type", "OAuthJWTCertType", "jwt_cert_store_password", "OAuthJWTCertPassword" };
                settings.Lc("oauth_use_jwt", "true");
                settings.Lc("oauth_use_jwt_cert_store", "true");
                settings.Lc("jwt_signature_algorithm", StringUtil.Tf(settings.Dq("OAuthJWTEncryption"), "RS256"));
                for (int i = 0; i < names.Length; i += 2) {
                    if (!StringUtil.Nm(settings.Dq(names[i + 1]))) {
                        settings.Lc(names[i], settings.Dq(names[i + 1]));
                    }
                }
                if (!StringUtil.Nm(settings.Dq("OAuthJWTHeaders"))) {
                    string[] headers = settings.Dq("OAuthJWTHeaders").Split(',');
                    for (int i = 0; i < headers.Length; i++) {
                        string[] pair = headers[i].Split('=');
                        settings.Mw("jwt_extraHeaderParams", pair[0], i);
                        settings.Mw("jwt_extraHeaderParamsValue", pair[1], i);
                    }
                }
                if (!StringUtil.Nm(settings.Dq("Scope"))) {
                    settings.Lc("jwt_scope", settings.Dq("Scope"));
                }
            }
            return useJwt;
        }

        /// <summary>The URL where the user grants access (090's GetAuthorizationUrl): for OAuth 1.0 after a request token
        /// (kept in the settings), for 2.0 with the client id, the callback, the parameters and the PKCE challenge; an
        /// outside call (OAuthValidator) also writes it, and the request token, as the operation's row.</summary>
        public static string W(OAuthSettings settings, IStreamContext context, bool internalCall) {
            string version = StringUtil.Tf(settings.OAuthVersion(), "1.0");
            List<KeyValuePair<string, string>> query = new List<KeyValuePair<string, string>>();
            if (version.Equals("1.0")) {
                List<KeyValuePair<string, string>> oauth = OAuth1Params(settings, false);
                if (!StringUtil.Nm(settings.CallbackUrl())) {
                    oauth.Add(new KeyValuePair<string, string>("oauth_callback", settings.CallbackUrl()));
                }
                bool failed = true;
                try {
                    List<KeyValuePair<string, string>> answer = Exchange(settings, settings.RequestTokenUrl(), null, Sign(settings, "POST", settings.RequestTokenUrl(), oauth, ""));
                    failed = false;
                    foreach (KeyValuePair<string, string> pair in answer) {
                        if (pair.Key == "oauth_token") {
                            settings.Token(pair.Value);
                        } else if (pair.Key == "oauth_token_secret") {
                            settings.TokenSecret(pair.Value);
                        } else if (internalCall) {
                            settings.CustomParameters().S("param:" + pair.Key, pair.Value);
                        } else if (context != null) {
                            context.hz("param:" + pair.Key, pair.Value);
                        }
                    }
                    if (!internalCall && context != null) {
                        context.hz("token", settings.Token());
                        context.hz("token_secret", settings.TokenSecret());
                    }
                } finally {
                    if (failed && !internalCall && context != null) {
                        context.hz("ERROR", "");
                        context.pY();
                    }
                }
                query.Add(new KeyValuePair<string, string>("oauth_token", settings.Token()));
            } else {
                string grantType = settings.GrantType() ?? "";
                query.Add(new KeyValuePair<string, string>("response_type", StringUtil.TL(grantType, "implicit") ? "token" : "code"));
                query.Add(new KeyValuePair<string, string>("client_id", settings.ClientId()));
                if (settings.IncludeCallbackUrl() && !StringUtil.Nm(settings.CallbackUrl())) {
                    query.Add(new KeyValuePair<string, string>("redirect_uri", settings.CallbackUrl()));
                }
                AddAll(query, settings.CustomParameters());
                if (settings.RequiresAuthorization()) {
                    if (StringUtil.Nm(settings.CodeVerifier())) {
                        settings.CodeVerifier(PkceHelper.GenerateVerifier(false));
                    }
                    query.Add(new KeyValuePair<string, string>("code_challenge", PkceHelper.ComputeChallenge(settings)));
                    query.Add(new KeyValuePair<string, string>("code_challenge_method", PkceHelper.Method(settings)));
                }
            }
            AddAll(query, settings.UrlParameters2());
            string authorizeUrl = settings.AuthorizeUrl() ?? "";
            string url = authorizeUrl + (authorizeUrl.Contains("?") ? "&" : "?") + FormEncode(query);
            if (!internalCall && context != null) {
                context.hz("url", url);
                context.pY();
            }
            return url;
        }

        /// <summary>Gets the access token (090's GetAccessToken): OAuth 1.0 for the verifier, signed with the request
        /// token; 2.0 by the grant (a code and its PKCE verifier, a refresh token, the client's credentials, a JWT
        /// assertion of OAuthClient.JwtAssertion.cs's JwtAssertionBuilder, ...). The
        /// token goes into the settings, the answer's other parameters into CustomParameters (an outside call writes them
        /// as the operation's row).</summary>
        public static void i(OAuthSettings settings, IStreamContext context, bool internalCall) {
            string version = StringUtil.Tf(settings.OAuthVersion(), "1.0");
            List<KeyValuePair<string, string>> answer;
            bool failed = true;
            try {
                if (version.Equals("1.0")) {
                    List<KeyValuePair<string, string>> oauth = OAuth1Params(settings, true);
                    if (!StringUtil.Nm(settings.Verifier())) {
                        oauth.Add(new KeyValuePair<string, string>("oauth_verifier", settings.Verifier()));
                    }
                    answer = Exchange(settings, settings.AccessTokenUrl(), null, Sign(settings, "POST", settings.AccessTokenUrl(), oauth, settings.TokenSecret()));
                } else {
                    string grantType = settings.GrantType() ?? "";
                    List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
                    string assertion = settings.OAuthUseJwt() || settings.JwtSignatureAlgorithm2() ? JwtAssertionBuilder.BuildAssertion(settings) : "";
                    if (settings.OAuthUseJwt() || assertion.Length > 0 && StringUtil.Nm(grantType)) {
                        form.Add(new KeyValuePair<string, string>("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer"));
                        form.Add(new KeyValuePair<string, string>(StringUtil.Tf(settings.JwtAssertionName(), "assertion"), assertion));
                    } else if (StringUtil.TL(grantType, "refresh")) {
                        form.Add(new KeyValuePair<string, string>("grant_type", "refresh_token"));
                        form.Add(new KeyValuePair<string, string>("refresh_token", settings.RefreshToken() ?? ""));
                    } else if (StringUtil.TL(grantType, "client")) {
                        form.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
                    } else if (StringUtil.TL(grantType, "password")) {
                        form.Add(new KeyValuePair<string, string>("grant_type", "password"));
                    } else if (StringUtil.Nm(grantType) || StringUtil.TL(grantType, "code")) {
                        form.Add(new KeyValuePair<string, string>("grant_type", "authorization_code"));
                        form.Add(new KeyValuePair<string, string>("code", settings.Verifier() ?? ""));
                        if (settings.IncludeCallbackUrl() && !StringUtil.Nm(settings.CallbackUrl())) {
                            form.Add(new KeyValuePair<string, string>("redirect_uri", settings.CallbackUrl()));
                        }
                    } else {
                        form.Add(new KeyValuePair<string, string>("grant_type", grantType.ToLowerInvariant()));
                    }
                    if (settings.RequiresAuthorization() && !StringUtil.Nm(settings.CodeVerifier())) {
                        form.Add(new KeyValuePair<string, string>("code_verifier", settings.CodeVerifier()));
                    }
                    string otherOptions = settings.OtherOptions() ?? "";
                    answer = RequestToken(settings, form, otherOptions.Equals("useBasicAuthToGetToken"), !StringUtil.TL(otherOptions, "notIncludeCredentials"));
                }
                failed = false;
            } finally {
                if (failed && !internalCall && context != null) {
                    context.hz("ERROR", "");
                    context.pY();
                }
            }
            foreach (KeyValuePair<string, string> pair in answer) {
                if (pair.Key == "oauth_token" || pair.Key == "access_token") {
                    settings.Token(pair.Value);
                } else if (pair.Key == "oauth_token_secret") {
                    settings.TokenSecret(pair.Value);
                } else {
                    if (pair.Key == "refresh_token") {
                        settings.RefreshToken(pair.Value);
                    }
                    if (!internalCall && context != null) {
                        context.hz("param:" + pair.Key, pair.Value ?? "");
                    } else {
                        settings.CustomParameters().S(pair.Key, pair.Value ?? "");
                    }
                }
            }
            if (!internalCall && context != null) {
                context.hz("token", settings.Token());
                context.hz("token_secret", settings.TokenSecret());
                context.pY();
            }
        }

        /// <summary>Signs in (090's Authenticate): mode 3 or the password grant by the user's name and password, mode 1 by
        /// the browser (the user grants access, the callback brings the code), else with the verifier given.</summary>
        public static void bk(OAuthSettings settings, IStreamContext context, bool internalCall, int mode) {
            if (mode == 3 || StringUtil.TL(settings.GrantType(), "password")) {
                if (StringUtil.Nm(settings.User()) || StringUtil.Nm(settings.Password())) {
                    throw new HttpRequestException("The User and Password are required for the Password grant type.");
                }
                List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
                form.Add(new KeyValuePair<string, string>("grant_type", "password"));
                form.Add(new KeyValuePair<string, string>("username", settings.User()));
                form.Add(new KeyValuePair<string, string>("password", settings.Password()));
                if (!StringUtil.Nm(settings.Scope())) {
                    form.Add(new KeyValuePair<string, string>("scope", settings.Scope()));
                }
                ArgumentList answerParams = new ArgumentList();
                foreach (KeyValuePair<string, string> pair in RequestToken(settings, form, "useBasicAuthToGetToken".Equals(settings.OtherOptions()), true)) {
                    answerParams.S(pair.Key, pair.Value);
                }
                settings.CustomParameters(answerParams);
                settings.Token((string)answerParams.B("access_token"));
                if (answerParams.ContainsKey("refresh_token")) {
                    settings.RefreshToken((string)answerParams.B("refresh_token"));
                }
                return;
            }
            if (mode == 1 && StringUtil.Nm(settings.Verifier())) {
                Authorize(settings, context);
                if (settings.OAuthVersion() == "2.0" && (StringUtil.TL(settings.GrantType(), "implicit") || StringUtil.TL(settings.GrantType(), "unknown"))) {
                    return;
                }
            } else {
                DecodeVerifier(settings);
            }
            i(settings, context, internalCall);
        }

        /// <summary>A verifier that came through the relay callback is base64 text (090's DecodeVerifier); the relay
        /// URLs are 089's own (OAuthRequestParams' and OAuthSettings.ApplyCallbackState's).</summary>
        private static void DecodeVerifier(OAuthSettings settings) {
            string verifier = settings.Verifier();
            if (StringUtil.Nm(verifier) || !(settings.CallbackUrl() == "https://oauth.example/oauth/" || settings.CallbackUrl() == "https://oauth.provider.example/oauth/")) {
                return;
            }
            try {
                string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(verifier));
                foreach (char ch in decoded) {
                    if (ch < 32 || ch > 126) {
                        return;
                    }
                }
                settings.Verifier(decoded);
            } catch (FormatException) {
            }
        }

        /// <summary>The browser's part of the sign-in (090's RunBrowserAuthorization): listens on the callback (on a free
        /// port if it names none), opens the authorization URL, and keeps the code (or OAuth 1.0 verifier) the callback
        /// brings; an error in the callback ends the sign-in with it.</summary>
        private static void Authorize(OAuthSettings settings, IStreamContext context) {
            string callback = StringUtil.Tf(settings.CallbackUrl(), "http://127.0.0.1/");
            int scheme = callback.IndexOf("://");
            if (scheme < 0) {
                throw new ConnectorException("OAuthException", "Invalid CallbackURL '" + callback + "'. Protocol scheme must be specified.");
            }
            int path = callback.IndexOf('/', scheme + 3);
            string authority = path < 0 ? callback.Substring(scheme + 3) : callback.Substring(scheme + 3, path - scheme - 3);
            if (authority.IndexOf(':') < 0) {
                System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                authority += ":" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                callback = callback.Substring(0, scheme + 3) + authority + (path < 0 ? "/" : callback.Substring(path));
            }
            settings.CallbackUrl(callback);
            using (HttpListener listener = new HttpListener()) {
                string prefix = callback.Substring(0, scheme + 3) + authority + "/";
                listener.Prefixes.Add(prefix);
                listener.Start();
                string url = W(settings, context, true);
                if (!settings.SkipBrowserLaunch()) {
                    if (StringUtil.Nm(settings.LaunchBrowserCommand())) {
                        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    } else {
                        Process.Start(new ProcessStartInfo(settings.LaunchBrowserCommand(), "\"" + url + "\"") { UseShellExecute = false });
                    }
                }
                System.Threading.Tasks.Task<HttpListenerContext> waiting = listener.GetContextAsync();
                if (!waiting.Wait(TimeSpan.FromSeconds(settings.WebServerTimeout() > 0 ? settings.WebServerTimeout() : 120))) {
                    throw new ConnectorException("OAuthException", "Timed out waiting for the OAuth callback.");
                }
                HttpListenerContext call = waiting.Result;
                System.Collections.Specialized.NameValueCollection answer = call.Request.QueryString;
                string code = answer["code"] ?? answer["oauth_verifier"];
                byte[] page = Encoding.UTF8.GetBytes("<html><body>" + (code != null ? settings.SuccessMessage() : settings.FailureMessage()) + "</body></html>");
                call.Response.ContentType = "text/html";
                call.Response.OutputStream.Write(page, 0, page.Length);
                call.Response.Close();
                if (code == null) {
                    ThrowTokenError(answer["error"], answer["error_description"], answer["error_uri"]);
                }
                settings.Verifier(code);
            }
        }

        /// <summary>Posts a token request (090's OAuthComponent.RequestToken): the client's id and secret as basic
        /// authorization or in the form, then the settings' parameters and post data parameters, which replace the
        /// form's values of the same name.</summary>
        private static List<KeyValuePair<string, string>> RequestToken(OAuthSettings settings, List<KeyValuePair<string, string>> form, bool useBasicAuth, bool includeCredentials) {
            string authorization = null;
            if (useBasicAuth) {
                authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(settings.ClientId() + ":" + settings.ClientSecret()));
            } else if (includeCredentials) {
                form.Add(new KeyValuePair<string, string>("client_id", settings.ClientId()));
                if (!StringUtil.Nm(settings.ClientSecret())) {
                    form.Add(new KeyValuePair<string, string>("client_secret", settings.ClientSecret()));
                }
            }
            // The parameters given replace the form's own (ServicePrincipalAuthenticator gives param:grant_type and
            // param:client_id for a signed client assertion).
            foreach (ArgumentList values in new[] { settings.CustomParameters(), settings.PostDataParameters() }) {
                foreach (KeyValuePair<object, object> entry in values ?? new ArgumentList()) {
                    form.RemoveAll(pair => pair.Key == Convert.ToString(entry.Key));
                    form.Add(new KeyValuePair<string, string>(Convert.ToString(entry.Key), Convert.ToString(entry.Value)));
                }
            }
            return Exchange(settings, settings.AccessTokenUrl(), StringUtil.Nm(settings.PostData()) ? FormEncode(form) : settings.PostData(), authorization);
        }

        /// <summary>Posts the body to the URL and reads the answer's parameters, a JSON object's members or a form's
        /// (090's OAuthComponent.Exchange, ReadTokenAnswer and ReadFormAnswer); an answer in error ends in its error and
        /// error_description (090's ThrowTokenError).</summary>
        private static List<KeyValuePair<string, string>> Exchange(OAuthSettings settings, string url, string body, string authorization) {
            using (HttpClient client = new HttpClient())
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)) {
                request.Content = new StringContent(body ?? "", Encoding.UTF8, "application/x-www-form-urlencoded");
                request.Headers.TryAddWithoutValidation("Accept", "application/json, application/x-www-form-urlencoded, */*");
                if (!StringUtil.Nm(authorization)) {
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                }
                using (HttpResponseMessage response = client.Send(request)) {
                    string text = new System.IO.StreamReader(response.Content.ReadAsStream()).ReadToEnd().Trim();
                    settings.ResponseBody(text);
                    List<KeyValuePair<string, string>> answer = new List<KeyValuePair<string, string>>();
                    if (text.StartsWith("{")) {
                        using (JsonDocument document = JsonDocument.Parse(text)) {
                            foreach (JsonProperty member in document.RootElement.EnumerateObject()) {
                                answer.Add(new KeyValuePair<string, string>(member.Name, member.Value.ValueKind == JsonValueKind.String ? member.Value.GetString() : member.Value.ValueKind == JsonValueKind.Null ? "" : member.Value.GetRawText()));
                            }
                        }
                    } else {
                        foreach (string part in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
                            int eq = part.IndexOf('=');
                            answer.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq)), eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '))));
                        }
                    }
                    if (!response.IsSuccessStatusCode) {
                        string error = answer.Find(pair => pair.Key == "error").Value;
                        if (StringUtil.Nm(error)) {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        ThrowTokenError(error, answer.Find(pair => pair.Key == "error_description").Value, answer.Find(pair => pair.Key == "error_uri").Value);
                    }
                    return answer;
                }
            }
        }

        /// <summary>The error of a failed sign-in, its code, description and link (090's ThrowTokenError).</summary>
        private static void ThrowTokenError(string code, string description, string uri) {
            string details = (code ?? "") + (!StringUtil.Nm(code) && !StringUtil.Nm(description) ? ": " : "") + (description ?? "");
            if (!StringUtil.Nm(uri)) {
                details += " (more details at " + uri + ")";
            }
            throw new ConnectorException("OAuthException", "Failed to retrieve OAuth token information." + (StringUtil.Nm(details) ? "" : " " + details));
        }

        private static void AddAll(List<KeyValuePair<string, string>> target, ArgumentList values) {
            if (values == null) {
                return;
            }
            foreach (KeyValuePair<object, object> entry in values) {
                string name = Convert.ToString(entry.Key);
                if (!target.Exists(pair => pair.Key == name)) {
                    target.Add(new KeyValuePair<string, string>(name, Convert.ToString(entry.Value)));
                }
            }
        }

        private static string FormEncode(List<KeyValuePair<string, string>> pairs) {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in pairs) {
                text.Append(text.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? ""));
            }
            return text.ToString();
        }
    }
}
