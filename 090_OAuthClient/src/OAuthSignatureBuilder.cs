/*
 * Runs OAuth 1.0 and 2.0 flows by setting up a new OAuthComponent from an OAuthSettings object for
 * each step, then copying results back into the settings and, for outside calls, into context
 * outputs. Authenticate picks the path: a password grant, a browser flow that builds the
 * authorization URL, waits on a local redirect listener for the verifier and then exchanges it, or
 * a direct exchange of a verifier that is already known. OAuthSettings is the shared state, so
 * token, secret, refresh token, token parameters and callback URL written by one step are read by
 * the next. The internalCall flag decides whether results go to the context or stay in the
 * settings.
 */
using System;
using System.Diagnostics;


using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
    internal partial class OAuthSignatureBuilder
    {
        /// <summary>
        /// Builds the URL the user opens to grant access. For version 1.0 it first fetches a
        /// request token, whose token and secret are kept in settings for the later exchange. For
        /// 2.0 it may add a PKCE challenge whose verifier is kept in ExtraData. Outside calls
        /// (internalCall false) publish the URL and tokens as context outputs; internal calls from
        /// RunBrowserAuthorization only return the URL and leave the rest in settings.
        /// </summary>
        public static string GetAuthorizationUrl(OAuthSettings settings, MIRORELContext context, bool internalCall)
        {
            // A configured transport takes priority over the context as the component's HTTP
            // source, and GetAccessToken makes the same choice.
            OAuthComponent oauth;
            if (settings.Transport() != null)
            {
                oauth = new OAuthComponent(settings.Transport());
            }
            else
            {
                oauth = new OAuthComponent(context);
            }
            // Set to true just before the network call and back to false right after it, so the
            // finally block can tell a throw from a success without catching the exception.
            bool failed = false;
            // A missing version counts as 1.0. Any value other than "1.0" or "2.0" skips both
            // branches below, so only the common settings and the final GetAuthorizationUrl call
            // apply.
            string version = StringUtil2.Coalesce(settings.Version(), "1.0");
            oauth.SetVersion(version);
            // A stored value takes precedence as the callback. Only when it is empty is the
            // configured callback used, and possibly rewritten first.
            if (StringUtil2.IsNullOrEmpty(settings.StoredValue()))
            {
                // An exact match on the relay callback lets UseRelayCallback rewrite
                // settings.CallbackUrl, or move the state into the token parameters, so the
                // callback must be read from settings after this call and not before.
                if ("https://oauth.evdefen.com/oauth/".Equals(settings.CallbackUrl()))
                {
                    UseRelayCallback(settings);
                }
                oauth.SetCallbackUrl(settings.CallbackUrl());
            }
            else
            {
                oauth.SetCallbackUrl(settings.StoredValue());
            }
            oauth.SetClientId(settings.ClientId());
            oauth.SetClientSecret(settings.ClientSecret());
            oauth.SetOtherOptions(settings.OtherOptions());
            oauth.SetLogFile(settings.LogFile());
            oauth.SetVerbosity(settings.Verbosity());
            oauth.SetIncludeCallbackUrl(settings.IncludeCallbackUrl());
            oauth.SetRawResponse(settings.RawResponse());
            // Null or empty response data is passed on as an empty string.
            oauth.SetResponseData((!StringUtil2.IsNullOrEmpty(settings.ResponseData())) ? settings.ResponseData() : "");
            oauth.SetErrorMessage(settings.ErrorMessage());
            oauth.SetResponseHeaders(settings.ResponseHeaders());
            // Proxy, firewall and SSL configuration must be applied before GetRequestToken below,
            // which is the first network call.
            ApplyProxySettings(oauth, settings);
            string url;
            if (version.Equals("1.0"))
            {
                // OAuth 1.0 needs a signed request token before the authorization URL can be
                // built, so the signature method and token parameters go in first.
                oauth.SetSignatureMethod(settings.SignatureMethod());
                AddTokenParams(settings, oauth);
                try
                {
                    // If GetRequestToken throws, failed stays true. The finally block still
                    // records the response and, for outside calls, pushes an ERROR item, and then
                    // the exception propagates.
                    failed = true;
                    oauth.GetRequestToken(settings.RequestTokenUrl());
                    failed = false;

                    if (!internalCall && context != null)
                    {
                        context.SetOutput("token", oauth.GetToken());
                        context.SetOutput("token_secret", oauth.GetTokenSecret());
                    }

                    // GetAccessToken's 1.0 branch reads these back, so a later exchange depends on
                    // this step having stored them.
                    settings.Token(oauth.GetToken());
                    settings.TokenSecret(oauth.GetTokenSecret());
                }
                finally
                {
                    // Runs on success and on failure, so the raw response stays available for
                    // error reporting either way.
                    settings.ResponseBody(oauth.GetResponseBody());
                    settings.ResponseText(oauth.GetResponseText());
                    if (context != null)
                    {
                        HeaderCollection tokenParams = new HeaderCollection();
                        // Every response parameter except the request token and its secret is
                        // kept. Internal calls gather them with a "param:" prefix into a new
                        // collection that replaces settings.TokenParams; outside calls write each
                        // one as a context output instead.
                        for (int index = 0; index < oauth.GetParamCount(); index++)
                        {
                            string name = oauth.GetParamName(index).ToLower();
                            if (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret"))
                            {
                                if (internalCall)
                                {
                                    tokenParams.Put("param:" + oauth.GetParamName(index), oauth.GetParamValue(index));
                                }
                                else
                                {
                                    context.SetOutput("param:" + oauth.GetParamName(index), oauth.GetParamValue(index));
                                }
                            }
                        }
                        if (internalCall)
                        {
                            settings.TokenParams(tokenParams);
                        }
                        else
                        {
                            // Outside calls get an ERROR item only when the request token call
                            // threw. Internal calls rely on the propagating exception alone.
                            if (failed)
                            {
                                context.PushItem("ERROR", "");
                            }
                        }
                    }
                }
            }
            else
            {
                if (version.Equals("2.0"))
                {
                    // An unset grant type is sent as an empty string.
                    oauth.SetGrantType(StringUtil2.Coalesce(settings.GrantType(), ""));
                    AddTokenParams(settings, oauth);
                    // When IsActive is true, PKCE is used. The code verifier lives in
                    // settings.ExtraData and is only generated when empty, so a verifier created
                    // here survives until GetAccessToken sends it as the code verifier.
                    if (settings.IsActive())
                    {
                        if (StringUtil2.IsNullOrEmpty(settings.ExtraData()))
                        {
                            // Any test file input, whether from the context or from the transport,
                            // switches the verifier generator into its test-file mode through the
                            // flag passed below.
                            String testFile = StringUtil2.Coalesce(context.GetInput("__httptestfile"), context.GetInput("__genhttptestfile"));
                            String transportTestFile = "";
                            if (settings.Transport() != null)
                            {
                                transportTestFile = settings.Transport().GetTestFile();
                            }
                            bool useTestFile = !StringUtil2.IsNullOrEmpty(testFile) || !StringUtil2.IsNullOrEmpty(transportTestFile);

                            settings.ExtraData(PkceHelper.GenerateCodeVerifier(useTestFile));
                        }

                        // The method and challenge are derived from settings, which by now hold
                        // the verifier set just above or one stored earlier.
                        oauth.SetCodeChallengeMethod(PkceHelper.GetChallengeMethod(settings));
                        oauth.SetCodeChallenge(PkceHelper.GetCodeChallenge(settings));
                    }
                }
            }
            // Both versions end here: the component combines the authorize URL with UrlParams and
            // its own state, which holds the request token for 1.0 or the challenge for 2.0.
            url = oauth.GetAuthorizationUrl(settings.AuthorizeUrl(), settings.UrlParams());
            // Only outside calls publish the URL and push the output item; internal callers use
            // the return value.
            if (!internalCall && context != null)
            {
                context.SetOutput("url", url);
                context.PushItem();
            }
            return url;
        }

        /// <summary>
        /// Exchanges a verifier, authorization code, refresh token or JWT assertion for an access
        /// token at AccessTokenUrl. The new token and secret replace those in settings, expires_in
        /// is stored through SelectedIndex and refresh_token through RefreshToken, and other
        /// response parameters become outputs or token parameters depending on internalCall.
        /// </summary>
        public static void GetAccessToken(OAuthSettings settings, MIRORELContext context, bool internalCall)
        {
            OAuthComponent oauth;
            if (settings.Transport() != null)
            {
                oauth = new OAuthComponent(settings.Transport());
            }
            else
            {
                oauth = new OAuthComponent(context);
            }
            bool failed = false;
            string version = StringUtil2.Coalesce(settings.Version(), "1.0");
            oauth.SetVersion(version);
            // The callback is read from settings as it is now, which includes any relay rewrite
            // that UseRelayCallback made while the authorization URL was built.
            oauth.SetCallbackUrl(settings.CallbackUrl());
            oauth.SetClientId(settings.ClientId());
            oauth.SetClientSecret(settings.ClientSecret());
            oauth.SetRefreshing(settings.IsRefreshing());
            oauth.SetJwtAssertionName(settings.JwtAssertionName());
            oauth.SetIncludeCallbackUrl(settings.IncludeCallbackUrl());
            oauth.SetOtherOptions(settings.OtherOptions());
            oauth.SetLogFile(settings.LogFile());
            oauth.SetVerbosity(settings.Verbosity());
            oauth.SetHideRequestFromLog(settings.HideRequestFromLog());
            ApplyProxySettings(oauth, settings);
            // The 1.0 exchange signs with the request token and secret that GetAuthorizationUrl
            // stored in settings.
            if (version.Equals("1.0"))
            {
                oauth.SetToken(settings.Token());
                oauth.SetTokenSecret(settings.TokenSecret());
                oauth.SetSignatureMethod(settings.SignatureMethod());
            }
            else
            {
                if (version.Equals("2.0"))
                {
                    oauth.SetUseJwt(settings.UseJwt());
                    oauth.SetUseJwtCertStore(settings.UseJwtCertStore());
                    // The JWT path first resolves the certificate store. An S3 location is
                    // downloaded and its bytes are encoded back into JwtCertStore, so later code
                    // sees certificate content and no longer the URL. A store type that parses to
                    // -1 leaves the existing setting unchanged.
                    if (settings.UseJwtCertStore() || settings.UseJwt())
                    {
                        if (S3Downloader.S3Path.IsS3Url(settings.JwtCertStore()))
                        {
                            S3Downloader downloader = new S3Downloader(context, settings.JwtCertStore());
                            int certStoreType = StringUtil2.ParseCertStoreType(settings.JwtCertStoreType());
                            if (certStoreType != -1)
                            {
                                settings.JwtCertStoreType(certStoreType);
                            }
                            byte[] certBytes = downloader.DownloadBytes();
                            settings.JwtCertStore(StringUtil2.EncodeBytes(certBytes));
                        }
                        // The assertion is built from settings after the certificate store has
                        // been resolved, which is why the download comes first.
                        oauth.SetJwtAssertion(JwtAssertionBuilder.Build(settings));
                    }
                    // Without a JWT, the grant type is sent, and PKCE flows add the verifier that
                    // GetAuthorizationUrl kept in ExtraData.
                    if (!settings.UseJwt())
                    {
                        oauth.SetGrantType(StringUtil2.Coalesce(settings.GrantType(), ""));
                        if (settings.IsActive())
                        {
                            oauth.SetCodeVerifier(settings.ExtraData());
                        }
                    }
                }
            }
            // Token parameters are added for every version, after the version-specific settings.
            AddTokenParams(settings, oauth);
            string postData = settings.PostData();
            // Explicit post data is sent as a form-encoded body. Without it, no content type is
            // set here.
            if (!StringUtil2.IsNullOrEmpty(postData))
            {
                oauth.SetPostData(postData);
                oauth.SetContentType("application/x-www-form-urlencoded");
            }
            try
            {
                failed = true;
                string otherOptions = settings.OtherOptions();
                bool encryptSecret = false;
                bool useBasicAuth = false;
                bool includeCredentials = true;
                // Options match only when the whole value is equal. For example,
                // "useBasicAuthToGetToken" turns on basic auth, but a value holding two option
                // names matches none of them. "sendAuthViaPostData" leaves basic auth off, which
                // is already the default, and only "notIncludeCredentials" is compared ignoring
                // case.
                if (!StringUtil2.IsNullOrEmpty(otherOptions))
                {
                    if (otherOptions.Equals("shouldEncryptSecret"))
                    {
                        encryptSecret = true;
                    }
                    if (otherOptions.Equals("useBasicAuthToGetToken"))
                    {
                        useBasicAuth = true;
                    }
                    if (otherOptions.Equals("sendAuthViaPostData"))
                    {
                        useBasicAuth = false;
                    }
                    if (StringUtil2.EqualsIgnoreCase(otherOptions, "notIncludeCredentials"))
                    {
                        includeCredentials = false;
                    }
                }
                oauth.SetEnabled(settings.IsEnabled());
                oauth.SetRawResponse(settings.RawResponse());
                oauth.SetResponseData((!StringUtil2.IsNullOrEmpty(settings.ResponseData())) ? settings.ResponseData() : "");
                oauth.SetErrorMessage(settings.ErrorMessage());
                oauth.SetResponseHeaders(settings.ResponseHeaders());
                // A single call carries the verifier, refresh token, the three option flags and
                // the default, token and post-data parameter sets. On a non-success this throws
                // and failed stays true.
                oauth.RequestAccessToken(settings.AccessTokenUrl(), settings.Verifier(), settings.RefreshToken(), encryptSecret, useBasicAuth, includeCredentials, settings.DefaultParams(), settings.TokenParams(), settings.PostDataParams());
                failed = false;
                // These overwrite the 1.0 request token and secret stored earlier, so after a
                // successful exchange the settings hold the access credentials.
                settings.Token(oauth.GetToken());
                settings.TokenSecret(oauth.GetTokenSecret());
                if (!internalCall && context != null)
                {
                    context.SetOutput("token", oauth.GetToken());
                    context.SetOutput("token_secret", oauth.GetTokenSecret());
                }
            }
            finally
            {
                settings.ResponseBody(oauth.GetResponseBody());
                settings.ResponseText(oauth.GetResponseText());
                // Runs even after a failed exchange, so error responses still have their
                // parameters recorded. For example, expires_in "3600" is stored as 3600, while a
                // value that isn't an integer is stored as -1.
                for (int index = 0; index < oauth.GetParamCount(); index++)
                {
                    string name = oauth.GetParamName(index).ToLower();
                    if (name.Equals("expires_in"))
                    {
                        settings.SelectedIndex(StringUtil2.ParseInt(oauth.GetParamValue(index), -1));
                    }
                    else
                    {
                        if (name.Equals("refresh_token"))
                        {
                            settings.RefreshToken(oauth.GetParamValue(index));
                        }
                    }
                    // Token values are left out because they are already in settings and outputs.
                    // Internal calls put the rest into the existing TokenParams without a prefix,
                    // unlike the "param:" names GetAuthorizationUrl uses.
                    if (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret") && !name.Equals("access_token"))
                    {
                        if (!internalCall && context != null)
                        {
                            context.SetOutput("param:" + oauth.GetParamName(index), StringUtil2.Coalesce(oauth.GetParamValue(index), ""));
                        }
                        else
                        {
                            settings.TokenParams().Put(oauth.GetParamName(index), StringUtil2.Coalesce(oauth.GetParamValue(index), ""));
                        }
                    }
                }
                // An ERROR item is pushed only for outside calls whose exchange threw.
                if (failed && !internalCall && context != null)
                {
                    context.PushItem("ERROR", "");
                }
            }
            // Reached only on success, because an exception leaves the method from the finally
            // block, so each outside call pushes exactly one item.
            if (!internalCall && context != null)
            {
                context.PushItem();
            }
        }

        /// <summary>
        /// Produces the Authorization value for a request to url with method, signed from the
        /// client credentials, token and secret in settings. Unlike the flow methods, it builds the
        /// component on settings.Context() and makes no version default.
        /// </summary>
        public static string GetAuthorizationString(OAuthSettings settings, string url, string method)
        {
            OAuthComponent oauth = new OAuthComponent(settings.Context());
            oauth.SetClientId(settings.ClientId());
            oauth.SetClientSecret(settings.ClientSecret());
            oauth.SetSignatureMethod(settings.SignatureMethod());
            oauth.SetCallbackUrl(settings.CallbackUrl());
            oauth.SetContentType(settings.SessionKey());
            oauth.SetVersion(settings.Version());
            oauth.SetOtherOptions(settings.OtherOptions());
            oauth.SetLogFile(settings.LogFile());
            oauth.SetVerbosity(settings.Verbosity());
            oauth.SetRawData(settings.RawData());
            oauth.SetRawResponse(settings.RawResponse());
            oauth.SetErrorMessage(settings.ErrorMessage());
            // Response data is read back from the raw data just set on the component, and response
            // headers come from the component itself, not from settings.
            oauth.SetResponseData(oauth.GetRawData());
            oauth.SetResponseHeaders(oauth.GetResponseHeaders());
            ApplyProxySettings(oauth, settings);
            // Any exception from setting the post data is rethrown wrapped in TimeParseException,
            // so callers see that type in its place.
            try
            {
                oauth.SetPostData(settings.PostData());
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            oauth.SetToken(settings.Token());
            oauth.SetTokenSecret(settings.TokenSecret());
            oauth.SetPendingValue(settings.PendingValue());
            return oauth.GetAuthorizationString(url, method);
        }

        /// <summary>
        /// Picks the flow. Mode 3 or a "password" grant type uses the password grant; this test
        /// comes first, so mode 1 with grant type "password" still takes it. Mode 1 otherwise runs
        /// the browser flow, and any other mode exchanges the verifier already in settings.
        /// </summary>
        public static void Authenticate(OAuthSettings settings, MIRORELContext context, bool internalCall, int mode)
        {
            if (mode == 3 || settings.GrantType().ToLower().Equals("password"))
            {
                GetPasswordGrantToken(settings, context, internalCall);
                return;
            }
            if (mode == 1)
            {
                AuthorizeAndGetToken(settings, context, internalCall);
                return;
            }
            GetTokenFromVerifier(settings, context, internalCall);
        }

        /// <summary>
        /// Copies connection-style attribute names on the item to the lowercase names the flow
        /// reads.
        /// </summary>
        public static void MapConnectionProperties(MIRORELItem item)
        {
            StringUtil2.CopyAttr(item, "token", item.GetAttr("OAuthAccessToken"));
            StringUtil2.CopyAttr(item, "token_secret", item.GetAttr("OAuthAccessTokenSecret"));
            StringUtil2.CopyAttr(item, "authorize_url", item.GetAttr("OAuthAuthorizationUrl"));
            StringUtil2.CopyAttr(item, "access_token_url", item.GetAttr("OAuthAccessTokenUrl"));
            StringUtil2.CopyAttr(item, "callback_url", item.GetAttr("CallbackUrl"));
            StringUtil2.CopyAttr(item, "include_callback_url", item.GetAttr("IncludeCallbackURL"));
            StringUtil2.CopyAttr(item, "client_id", item.GetAttr("OAuthClientId"));
            StringUtil2.CopyAttr(item, "client_secret", item.GetAttr("OAuthClientSecret"));
            // ResponseType and GrantType both feed grant_type, and GrantType is copied second.
            StringUtil2.CopyAttr(item, "grant_type", item.GetAttr("ResponseType"));
            StringUtil2.CopyAttr(item, "grant_type", item.GetAttr("GrantType"));
            StringUtil2.CopyAttr(item, "other_options", item.GetAttr("OtherOptions"));
            StringUtil2.CopyAttr(item, "post_data", item.GetAttr("PostData"));
            StringUtil2.CopyAttr(item, "refresh_token", item.GetAttr("OAuthRefreshToken"));
            StringUtil2.CopyAttr(item, "request_token_url", item.GetAttr("OAuthRequestTokenUrl"));
            StringUtil2.CopyAttr(item, "sign_method", item.GetAttr("SignMethod"));
            StringUtil2.CopyAttr(item, "version", item.GetAttr("OAuthVersion"));
            // The prefix "OAuthParam:" is 11 characters long, so the substring keeps only the
            // parameter name: "OAuthParam:scope" becomes "param:scope".
            foreach (string attrName in item.ListAttrs("OAuthParam:*"))
            {
                StringUtil2.CopyAttr(item, "param:" + StringHelper.Substring(attrName, 11), item.GetAttr(attrName));
            }
        }

        /// <summary>
        /// Turns on JWT bearer settings when any JWT input is present and copies the JWT attributes
        /// to internal names. It returns whether JWT is in use, and nothing is copied when it
        /// returns false.
        /// </summary>
        public static bool MapJwtProperties(MIRORELItem item)
        {
            // Any one of four signals turns JWT on: either boolean flag parsing as true, or a
            // non-empty certificate or signing key.
            bool useJwt = StringUtil2.ParseBool(item.GetAttr("oauthusejwt"), false) || !StringUtil2.IsNullOrEmpty(item.GetAttr("OAuthJWTCert")) 
                || !StringUtil2.IsNullOrEmpty(item.GetAttr("OAuthJWTEncryptionKey")) || StringUtil2.ParseBool(item.GetAttr("oauth_use_jwt"), false);
            if (useJwt)
            {
                // Once JWT is on, both the JWT flag and the certificate-store flag are forced to
                // true, whatever the inputs said.
                StringUtil2.CopyAttr(item, "oauth_use_jwt", "true");
                StringUtil2.CopyAttr(item, "oauth_use_jwt_cert_store", "true");
                StringUtil2.CopyAttr(item, "jwt_audience", item.GetAttr("OAuthJWTAudience"));
                StringUtil2.CopyAttr(item, "jwt_issuer", item.GetAttr("OAuthJWTIssuer"));
                StringUtil2.CopyAttr(item, "jwt_subject", item.GetAttr("OAuthJWTSubject"));
                StringUtil2.CopyAttr(item, "jwt_validity_time", item.GetAttr("OAuthJWTValidityTime"));
                // The signature algorithm defaults to RS256 when no encryption value is given.
                StringUtil2.CopyAttr(item, "jwt_signature_algorithm", StringUtil2.Coalesce(item.GetAttr("OAuthJWTEncryption"), "RS256"));
                StringUtil2.CopyAttr(item, "jwt_signature_key", item.GetAttr("OAuthJWTEncryptionKey"));
                StringUtil2.CopyAttr(item, "jwt_cert_subject", item.GetAttr("OAuthJWTCertSubject"));
                StringUtil2.CopyAttr(item, "jwt_cert_store", item.GetAttr("OAuthJWTCert"));
                StringUtil2.CopyAttr(item, "jwt_cert_store_type", item.GetAttr("OAuthJWTCertType"));
                StringUtil2.CopyAttr(item, "jwt_cert_store_password", item.GetAttr("OAuthJWTCertPassword"));
                // Headers use comma-separated name=value pairs. For example, "kid=1,typ=JWT" sets
                // jwt_extraHeaderParams at index 0 to "kid" with value "1", and at index 1 to
                // "typ" with "JWT".
                if (!StringUtil2.IsNullOrEmpty(item.GetAttr("OAuthJWTHeaders")))
                {
                    string[] arr = StringUtil2.Split(item.GetAttr("OAuthJWTHeaders"), ",");
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string[] s = StringUtil2.Split(arr[i], "=");
                        item.SetAttr("jwt_extraHeaderParams", s[0], i);
                        item.SetAttr("jwt_extraHeaderParamsValue", s[1], i);
                    }
                }
                StringUtil2.CopyAttr(item, "jwt_scope", item.GetAttr("Scope"));
            }
            return useJwt;
        }

        /// <summary>
        /// Copies SSL, firewall, proxy and recording settings into the component's config. Every
        /// flow method calls this before its first request, so the connection options apply to each
        /// token call.
        /// </summary>
        private static void ApplyProxySettings(OAuthComponent oauth, OAuthSettings parameters)
        {
            oauth.SetConfig("SSLCert", parameters.SslCert());
            oauth.SetConfig("firewall_server", parameters.FirewallServer());
            oauth.SetConfig("firewall_type", parameters.FirewallType());
            oauth.SetConfig("firewall_user", parameters.FirewallUser());
            oauth.SetConfig("firewall_password", parameters.FirewallPassword());
            oauth.SetConfig("firewall_port", parameters.FirewallPort());
            oauth.SetConfig("proxy_auto", parameters.ProxyAuto());
            oauth.SetConfig("proxy_authscheme", parameters.ProxyAuthScheme());
            oauth.SetConfig("proxy_ssltype", parameters.ProxySslType());
            oauth.SetConfig("proxy_server", parameters.ProxyServer());
            oauth.SetConfig("proxy_user", parameters.ProxyUser());
            oauth.SetConfig("proxy_password", parameters.ProxyPassword());
            oauth.SetConfig("proxy_port", parameters.ProxyPort());
            oauth.SetConfig("recordtofile", parameters.RecordToFile());
        }

        /// <summary>
        /// Always throws an OAuthException. It builds "code: description (more details at uri)"
        /// from whichever parts are non-empty. For example, code "invalid_grant" with description
        /// "expired" and uri U gives "Failed to retrieve OAuth token information. invalid_grant:
        /// expired (more details at U)".
        /// </summary>
        public static void ThrowTokenError(Exception error, HttpRequestProcessor response, string errorCode, string description, string errorUri)
        {
            string message = "Failed to retrieve OAuth token information.";
            string details = "";
            string code = StringUtil2.Coalesce(errorCode, "");
            string text = StringUtil2.Coalesce(description, "");
            string uri = StringUtil2.Coalesce(errorUri, "");
            if (!code.Equals(""))
            {
                details += code;
            }
            if (!text.Equals(""))
            {
                // The separator appears only when both a code and a description exist, so a
                // description alone is appended without a leading colon.
                if (!code.Equals(""))
                {
                    details += ": ";
                }
                details += text;
            }
            if (!uri.Equals(""))
            {
                details = details + " (more details at " + uri + ")";
            }
            // The exception's own message is used only when no detail part was given, and then
            // only if an exception exists.
            if (!StringUtil2.IsNullOrEmpty(details))
            {
                message = message + " " + details;
            }
            else
            {
                if (error != null)
                {
                    message = message + " " + StringUtil2.GetMessage(error);
                }
            }
            // The original exception is passed as a message argument only when present, so a null
            // error gives an empty argument array.
            if (error == null)
            {
                throw OAuthMessages.CreateException("OAuthException", message, new object[] { });
            }
            throw OAuthMessages.CreateException("OAuthException", message, new object[] { error });
        }

        /// <summary>
        /// A verifier already in settings is decoded if the relay callback is used, then exchanged
        /// directly.
        /// </summary>
        private static void GetTokenFromVerifier(OAuthSettings settings, MIRORELContext context, bool internalCall)
        {
            DecodeVerifier(settings);
            GetAccessToken(settings, context, internalCall);
        }

        /// <summary>
        /// Gets a verifier, from the browser listener or from settings, and then exchanges it. When
        /// the browser step reports false, the error fields in settings become the code,
        /// description and uri of the thrown token error.
        /// </summary>
        private static void AuthorizeAndGetToken(OAuthSettings settings, MIRORELContext context, bool internalCall)
        {
            bool authorized = true;
            if (StringUtil2.IsNullOrEmpty(settings.Verifier()))
            {
                authorized = RunBrowserAuthorization(settings, context);
            }
            else
            {
                DecodeVerifier(settings);
            }
            if (authorized)
            {
                // Token parameters are replaced with the input item's "param:*" attributes. This
                // drops anything the internal GetAuthorizationUrl call stored there.
                settings.TokenParams(StringUtil2.CollectAttrs(context.GetInputItem(), "param:*"));
                // Only the saml_1 grant type gets a missing scope filled in from settings.Scope.
                if (!settings.TokenParams().Contains("scope") && !StringUtil2.IsNullOrEmpty(settings.Scope()) && StringUtil2.EqualsIgnoreCase(settings.GrantType(), "saml_1"))
                {
                    settings.TokenParams().Put("scope", settings.Scope());
                }
                // The cache is updated before the exchange, so its initial state is written even
                // when the exchange later fails.
                if (settings.TokenCache() != null)
                {
                    settings.TokenCache().Update(settings, TokenCacheState.Initial);
                }
                // With && binding tighter than ||, every version other than 2.0 exchanges. Version
                // 2.0 exchanges unless the grant type is implicit or unknown, and in those cases
                // the method simply returns after authorization.
                if (!settings.Version().Equals("2.0") || !StringUtil2.EqualsIgnoreCase(settings.GrantType(), "implicit") && !StringUtil2.EqualsIgnoreCase(settings.GrantType(), "unknown"))
                {
                    GetAccessToken(settings, context, internalCall);
                    return;
                }
            }
            else
            {
                ThrowTokenError(null, null, settings.CustomData(), settings.ExtraQuery(), settings.ExtraHeaders());
            }
        }

        /// <summary>
        /// Opens the authorization URL in a browser and waits for the redirect on a local listener,
        /// or fetches the verifier offline when a test file is configured. It may rewrite
        /// settings.CallbackUrl to the address actually listened on. It returns true on the offline
        /// path and otherwise whether the listener sent its response page.
        /// </summary>
        public static bool RunBrowserAuthorization(OAuthSettings settings, MIRORELContext context)
        {
            bool responseSent = false;
            // Checked before anything starts, so a Unix system with no desktop fails before a
            // listener is opened.
            EnsureBrowserAvailable();
            bool brandedPage = StringUtil2.ParseBool(context.GetInput("IsEvdeFenOAuth"), false);
            OAuthRedirectListener listener = new OAuthRedirectListener(settings);
            // Custom success and failure pages from the inputs are decoded and used as they are;
            // otherwise status pages are built from the settings messages.
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("OEMOAuthSuccess")))
            {
                listener.SetSuccessBody(StringUtil2.DecodeText(context.GetInput("OEMOAuthSuccess")));
            }
            else
            {
                listener.SetSuccessBody(BuildStatusPage(settings.SuccessMessage(), brandedPage, "You may now close this window."));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("OEMOAuthFailure")))
            {
                listener.SetErrorBody(StringUtil2.DecodeText(context.GetInput("OEMOAuthFailure")));
            }
            else
            {
                listener.SetErrorBody(BuildStatusPage(settings.FailureMessage(), brandedPage, "Please check your user and connection details and try again.<br>If issues persist, please contact support@evdefen.com.<br><br>You may now close this window."));
            }
            String authorizationUrl;
            // The current value is read, defaulting to true, then overridden for the flow and
            // restored in the finally block, so the override does not outlive this call.
            bool usePlatformSecurityApi = StringUtil2.ParseBool(listener.ReadRequestValue("UsePlatformSecurityAPI"), true);
            try
            {
                listener.ReadRequestValue("UsePlatformSecurityAPI=false");
                string callbackUrl = settings.CallbackUrl();
                bool useRelay = false;
                if (StringUtil2.IsNullOrEmpty(callbackUrl))
                {
                    if (!listener.IsServerRunning() && StringUtil2.IsNullOrEmpty(context.GetInput("__httptestfile")))
                    {
                        listener.StartListening();
                    }
                    callbackUrl = "http://127.0.0.1:" + listener.GetMaxConnections() + "/";
                }
                else
                {
                    // With the relay callback, the real callback is the decoded state parameter,
                    // and it must point at localhost or the loopback address, or the method
                    // throws.
                    if (callbackUrl.Equals("https://oauth.evdefen.com/oauth/"))
                    {
                        useRelay = true;
                        callbackUrl = TryDecode((string)settings.TokenParams().Get("state"));
                        if (StringUtil2.IsNullOrEmpty(callbackUrl) || !callbackUrl.ToLower().StartsWith("http://localhost")
                                && !callbackUrl.ToLower().StartsWith("http://127.0.0.1"))
                        {
                            throw OAuthMessages.CreateException("OAuthException", "Invalid URL. When using oauth.evdefen.com, the state parameter must be specified as the actual callback and must be a localhost address.", new Object[] { });
                        }
                    }
                    // An https callback makes the listener load its embedded data and sets its
                    // timeout to 1.
                    if (callbackUrl.StartsWith("https://"))
                    {
                        listener.SetTimeout(1);
                        listener.LoadEmbeddedData();
                    }
                    int schemeIndex = callbackUrl.IndexOf("://");
                    int portIndex = callbackUrl.IndexOf(":", (schemeIndex == -1) ? 0 : (schemeIndex + 3));
                    int pathIndex = callbackUrl.IndexOf("/", (schemeIndex == -1) ? 0 : (schemeIndex + 3));
                    if (schemeIndex == -1)
                    {
                        throw OAuthMessages.CreateException("OAuthException", "Invalid CallbackURL '{0}'. Protocol scheme must be specified.", new Object[] { callbackUrl });
                    }
                    string host;
                    // Without a port, the host ends at the first slash, or at the end of the URL
                    // when there is no path.
                    if (portIndex == -1)
                    {
                        if (pathIndex == -1)
                        {
                            host = StringHelper.Substring(callbackUrl, schemeIndex + 3);
                        }
                        else
                        {
                            host = StringHelper.Substring(callbackUrl, schemeIndex + 3, pathIndex);
                        }
                    }
                    else
                    {
                        host = StringHelper.Substring(callbackUrl, schemeIndex + 3, portIndex);
                    }
                    listener.SetListenerPrefix(host);
                    // An explicit port replaces the listener's port unless it parses to 0.
                    if (portIndex != -1)
                    {
                        int port = StringUtil2.ParseInt(StringHelper.Substring(callbackUrl, portIndex + 1, (pathIndex == -1) ? callbackUrl.Length : pathIndex), 0);
                        if (port != 0)
                        {
                            listener.SetMaxConnections(port);
                        }
                        if (!listener.IsServerRunning() && StringUtil2.IsNullOrEmpty(context.GetInput("__httptestfile")))
                        {
                            listener.StartListening();
                        }
                    }
                    else
                    {
                        if (!listener.IsServerRunning() && StringUtil2.IsNullOrEmpty(context.GetInput("__httptestfile")))
                        {
                            listener.StartListening();
                        }
                        if (pathIndex == -1)
                        {
                            callbackUrl = callbackUrl + ":" + listener.GetMaxConnections() + "/";
                        }
                        else
                        {
                            string prefix = StringHelper.Substring(callbackUrl, 0, pathIndex);
                            string suffix = StringHelper.Substring(callbackUrl, pathIndex);
                            callbackUrl = prefix + ":" + listener.GetMaxConnections() + suffix;
                        }
                    }
                }
                // The logger is optional, so logging is skipped when the context holds none.
                ILogger logger = (ILogger)context.GetObject("logger");
                if (logger != null)
                {
                    logger.Log(LoggingLevel.INFO, LogCategory.AuthMessage, "[OAuth] Listening on: {0}:{1}", new object[] { listener.GetListenerPrefix(), listener.GetMaxConnections() });
                }
                // With the relay, settings keep the relay URL so that GetAuthorizationUrl rewrites
                // it through UseRelayCallback; otherwise the resolved local callback is stored.
                if (!useRelay)
                {
                    settings.CallbackUrl(callbackUrl);
                }
                // Called as internal, so the URL is only returned and request-token parameters
                // stay in settings.
                authorizationUrl = GetAuthorizationUrl(settings, context, true);
                // An offline test file from either the transport or the input replaces the real
                // browser round trip.
                if (settings.Transport() != null && !StringUtil2.IsNullOrEmpty(settings.Transport().GetTestFile()) || 
                    !StringUtil2.IsNullOrEmpty(context.GetInput("__httptestfile")))
                {
                    try
                    {
                        HttpRequestSettings requestSettings = settings.Transport();
                        if (requestSettings == null)
                        {
                            requestSettings = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
                        }
                        requestSettings.SetLogger(logger);
                        // The verifier comes from the offline handler, which is given the
                        // listener's prefix and port.
                        string verifier = OfflineHandler.FetchVerifier(requestSettings, authorizationUrl, listener.GetListenerPrefix(), listener.GetMaxConnections());
                        settings.Verifier(verifier);
                    }
                    finally
                    {
                        if (listener.IsServerRunning())
                        {
                            listener.StopListening();
                        }
                    }
                    // Returning here still runs the outer finally block but skips the test-file
                    // recording after it.
                    return true;
                }
                else
                {
                    UriInfo parsedUrl;
                    try
                    {
                        // A URL that fails to parse, or that has a scheme other than http or
                        // https, stops the listener before the exception, so no port is left open.
                        parsedUrl = new UriInfo(authorizationUrl);
                    }
                    catch (Exception)
                    {
                        if (listener.IsServerRunning())
                        {
                            listener.StopListening();
                        }
                        throw OAuthMessages.CreateException("OAuthException", "Invalid URL. URL: {0}", new Object[] { authorizationUrl });
                    }
                    if (parsedUrl == null || (!StringUtil2.EqualsIgnoreCase(parsedUrl.Scheme(), "http") && !StringUtil2.EqualsIgnoreCase(parsedUrl.Scheme(), "https")))
                    {
                        if (listener.IsServerRunning())
                        {
                            listener.StopListening();
                        }
                        throw OAuthMessages.CreateException("OAuthException", "Invalid URL. URL: {0}", new Object[] { authorizationUrl });
                    }
                    // The browser is launched only after the URL has been validated.
                    LaunchBrowser(settings, authorizationUrl, logger);
                    if (listener.IsServerRunning())
                    {
                        // Polls until the listener stops or the WebServerTimeout (in seconds) has
                        // passed. Compare returns 1 once the current time is later than the
                        // deadline, and each pass calls ResetServer.
                        DateTime deadline = StringUtil2.AddSeconds(StringUtil2.Now(), settings.WebServerTimeout());
                        bool timedOut = false;
                        while (listener.IsListening() && !timedOut)
                        {
                            listener.ResetServer();
                            timedOut = StringUtil2.Compare(StringUtil2.Now(), deadline) == 1;
                        }
                        listener.StopListening();
                        // Captured after stopping, so a timeout still records whether a page was
                        // sent before the exception is thrown.
                        responseSent = listener.IsResponseSent();
                        if (timedOut)
                        {
                            throw OAuthMessages.CreateException("OAuthException", "Timeout. Please try again.", new Object[] { });
                        }
                    }
                    else
                    {
                        // Reached when no listener is running, for example when an HTTP test file
                        // input blocked StartListening but no offline test file matched above.
                        throw OAuthMessages.CreateException("OAuthException", "The verifier property must be set before calling this method.", new Object[] { });
                    }
                }
            }
            finally
            {
                // Stops the listener on every exit, including the early return and any exception,
                // and restores the saved setting.
                if (listener.IsServerRunning())
                {
                    listener.StopListening();
                }
                listener.ReadRequestValue("UsePlatformSecurityAPI=" + usePlatformSecurityApi.ToString());
            }
            // A generated-test-file configuration from the transport takes precedence over the
            // input parameters. When either is present, the authorization request and verifier are
            // recorded.
            string genTestFile = context.GetInput("__genhttptestfile");
            string streamDir = context.GetInput("__genhttptestfilestreamdir");
            TestOptions testOptions = null;

            if (settings.Transport() != null && settings.Transport().GetGeneratedTestFile() != null)
            {
                testOptions = settings.Transport().GetGeneratedTestFile();
            }
            else if (!StringUtil2.IsNullOrEmpty(genTestFile))
            {
                testOptions = TestOptions.Parse(genTestFile, streamDir, context.GetInput("__genhttptestfileparams"));
            }
            if (testOptions != null)
            {
                ValidationRecorder.SendVerifierRequest(testOptions, authorizationUrl, settings.Verifier(), listener.GetListenerPrefix(), listener.GetMaxConnections());
            }

            return responseSent;
        }

        /// <summary>
        /// Only verifiers that came through the relay callback are decoded. The original value is
        /// kept when decoding throws, when any decoded character falls outside printable ASCII (32
        /// to 126), or when a saml_1 or saml_2 grant decodes to text containing '&lt;'.
        /// </summary>
        private static void DecodeVerifier(OAuthSettings settings)
        {
            string verifier = settings.Verifier();
            if (StringUtil2.IsNullOrEmpty(verifier))
            {
                return;
            }
            if (settings.CallbackUrl().Equals("https://oauth.evdefen.com/oauth/"))
            {
                try
                {
                    string decoded = StringUtil2.Base64Decode(verifier);
                    foreach (char ch in decoded.ToCharArray())
                    {
                        if (ch < 32 || ch > 126)
                        {
                            return;
                        }
                    }
                    if ((StringUtil2.EqualsIgnoreCase(settings.GrantType(), "saml_1") || StringUtil2.EqualsIgnoreCase(settings.GrantType(), "saml_2")) && decoded.Contains("<"))
                    {
                        decoded = verifier;
                    }
                    settings.Verifier(decoded);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Checks that the state parameter, after decoding when it is base64, names a localhost or
        /// loopback callback; this check is skipped when the settings app flag is set. With caching
        /// on, the state is stored back base64-encoded in the token parameters; otherwise it moves
        /// into the callback URL as a "state" query value and is removed from the parameters.
        /// </summary>
        public static void UseRelayCallback(OAuthSettings settings)
        {
            bool isEvdeFenApp = settings.IsEvdeFenApp();
            string state = TryDecode((string)settings.TokenParams().Get("state"));
            if (StringUtil2.IsNullOrEmpty(state) || 
                (!isEvdeFenApp && (!state.ToLower().StartsWith("http://localhost") && 
                                !state.ToLower().StartsWith("http://127.0.0.1"))))
            {
                throw OAuthMessages.CreateException("OAuthException", "Invalid URL. When using oauth.evdefen.com, the state parameter must be specified as the actual callback and must be a localhost address.", new Object[] { });
            }
            if (settings.IsCacheEnabled())
            {
                settings.TokenParams().Put("state", StringUtil2.Base64Encode(state));
                return;
            }
            settings.CallbackUrl("https://oauth.evdefen.com/oauth/?state=" + StringUtil2.Base64Encode(state));
            settings.TokenParams().Remove("state");
        }

        /// <summary>
        /// Returns the base64-decoded value, or the input unchanged when decoding throws, so plain
        /// and encoded state values are both accepted.
        /// </summary>
        private static string TryDecode(string value)
        {
            try
            {
                value = StringUtil2.Base64Decode(value);
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Uses the configured launch command, or the platform default when none is configured. It
        /// then logs the URL with the transport's sensitive parameters redacted as key-value pairs.
        /// </summary>
        private static void LaunchBrowser(OAuthSettings settings, string url, ILogger logger)
        {
            string command = "";
            if (!StringUtil2.IsNullOrEmpty(settings.LaunchBrowserCommand()))
            {
                command = settings.LaunchBrowserCommand();
            }
            else
            {
                command = GetDefaultBrowserCommand();
            }
            if (!StringUtil2.IsNullOrEmpty(command))
            {
                StartBrowser(command, url, logger);
            }
            // Without a transport, the list stays empty and the URL is logged unredacted.
            ItemList<string> sensitiveParams = new ItemList<string>();
            if (settings.Transport() != null)
            {
                sensitiveParams = settings.Transport().GetSensitiveUrlParams();
            }
            if (logger != null)
            {
                Redactor redactor = new Redactor();
                redactor.AddKeys(sensitiveParams);
                logger.Log(LoggingLevel.INFO, LogCategory.AuthMessage, "[OAuth] Browser URL: {0}", new object[] { redactor.Redact(url, "key_value") });
            }
        }

        /// <summary>
        /// Sends a resource-owner password request with the user, password, scope and token
        /// parameters. The settings' token parameters are then replaced by every response
        /// parameter, and token, secret, expiry and refresh token are updated. User and password
        /// must both be non-empty, or the method throws before any request.
        /// </summary>
        private static void GetPasswordGrantToken(OAuthSettings settings, MIRORELContext context, bool internalCall)
        {
            if (StringUtil2.IsNullOrEmpty(settings.User()) || StringUtil2.IsNullOrEmpty(settings.Password()))
            {
                throw new TimeParseException("The User and Password are required for the Password grant type.");
            }
            OAuthComponent oauth = new OAuthComponent(context);
            oauth.SetVersion("2.0");
            oauth.SetHideRequestFromLog(settings.HideRequestFromLog());
            ApplyProxySettings(oauth, settings);
            string otherOptions = settings.OtherOptions();
            bool useBasicAuth = false;
            // Basic auth is used only when the options value is exactly "useBasicAuthToGetToken".
            if (!StringUtil2.IsNullOrEmpty(otherOptions) && otherOptions.Equals("useBasicAuthToGetToken"))
            {
                useBasicAuth = true;
            }
            oauth.SetClientId(settings.ClientId());
            oauth.SetClientSecret(settings.ClientSecret());
            try
            {
                oauth.RequestPasswordToken(settings.AccessTokenUrl(), settings.User(), settings.Password(), settings.Scope(), settings.TokenParams(), useBasicAuth);
            }
            finally
            {
                settings.ResponseBody(oauth.GetResponseBody());
                settings.ResponseText(oauth.GetResponseText());
            }
            HeaderCollection tokenParams = new HeaderCollection();
            foreach (NameValuePair2 pair in oauth.GetParams())
            {
                tokenParams.Put(pair.Name(), pair.Value());
            }
            settings.TokenParams(tokenParams);
            settings.Token(oauth.GetToken());
            settings.TokenSecret(oauth.GetTokenSecret());
            if (tokenParams.ContainsKey("expires_in"))
            {
                // An expires_in value that isn't an integer is stored as -1, as in GetAccessToken.
                settings.SelectedIndex(StringUtil2.ParseInt((string)tokenParams.Get("expires_in"), -1));
            }
            if (tokenParams.ContainsKey("refresh_token"))
            {
                settings.RefreshToken((string)tokenParams.Get("refresh_token"));
            }
        }

        /// <summary>
        /// Windows and Mac get their own commands, and any other platform value gets xdg-open.
        /// </summary>
        private static string GetDefaultBrowserCommand()
        {
            string platform = StringUtil2.GetPlatform();
            if ("Windows".Equals(platform))
            {
                return "cmd.exe /C start";
            }
            else
            {
                if ("Mac".Equals(platform))
                {
                    return "open";
                }
                return "xdg-open";
            }
        }

        /// <summary>
        /// Opens the URL through the shell. The command string appears only in the message of the
        /// wrapping MIRORELException when the launch fails.
        /// </summary>
        private static void StartBrowser(string command, string url, ILogger logger)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                throw new MIRORELException("", ex.Message + " - " + command, ex);
            }
        }

        /// <summary>
        /// Adds each token parameter to the component as a request parameter. A null or empty
        /// collection adds nothing.
        /// </summary>
        private static void AddTokenParams(OAuthSettings settings, OAuthComponent oauth)
        {
            HeaderCollection tokenParams = settings.TokenParams();
            if (tokenParams != null && tokenParams.Count() > 0)
            {
                AttributeEnumerator keys = tokenParams.GetKeyEnumerator();
                while (keys.MoveNext())
                {
                    string key = (string)keys.CurrentKey();
                    oauth.AddParam(key, (string)tokenParams.Get(key));
                }
            }
        }

        /// <summary>
        /// Builds the HTML status page that the listener serves after the redirect. The title and
        /// message are inserted as given, so they may contain markup, as the built-in failure
        /// message does with its line breaks.
        /// </summary>
        private static string BuildStatusPage(string title, bool branded, string message)
        {
            TextBuilder2 page = new TextBuilder2();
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
            // Only branded pages get the right-hand cell with the linked logo markup.
            if (branded)
            {
                page.Append("                  \"color: #00A0FF; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \n");
                page.Append("\t\t\t\t  height:62px;\">\n");
                page.Append("                  <a href='http://www.evdefen.com' style='color: #3185c4;text-decoration: none;' target=\n");
                page.Append("                  \"_blank\">\n");
                page.Append("\t\t\t\t  \n");
                page.Append("\t\t\t\t  <svg  version=\"1.0\" id=\"Layer_1\" xmlns=\"&ns_svg;\" xmlns:xlink=\"&ns_xlink;\" width=\"99\" height=\"22\" viewBox=\"0 0 1669 388\"\n");
                page.Append("\t\t\t\t\t\t overflow=\"visible\" enable-background=\"new 0 0 1669 388\" xml:space=\"preserve\">\n");
                page.Append("                    <g> <path id=\"Combined-Shape_1_\" fill=\"#3284c3\" d=\"M255.8,146.7c8.9,8.8,16.3,19.9,21.7,32.1l-34.1,15 c-5.3-11.8-13.7-21.9-24.1-29.6c-11-8.1-24.9-12.8-41.3-12.8c-17.8,0-30.9,5.4-39.6,16c-8.4,10.2-12.9,26.6-12.9,47.2 c0,21.1,4.5,37.3,13.2,47.7c8.8,10.4,21.9,15.7,39.2,15.7c16.9,0,30.6-5.1,40.5-15s16.8-23.7,19.8-41.4l-63.4-2.9l10.6-38.6 l103.6,4.6l0.8,4.3c3.8,20.4,3,40.7-2.3,58.9c-5.1,17.6-14.3,33.4-27.3,46.9c-12.9,13.5-29,23.6-47.8,29.9 c-18.6,6.2-40.1,9.4-63.9,9.4c-27.7,0-51.5-3.2-70.7-9.6c-18.7-6.2-36-16.2-51.3-29.8c-15.3-13.8-25.8-29.3-31.3-46.2 c-5.4-16.5-8.2-38.1-8.2-64.2c0-26,2.9-47.5,8.7-63.8c5.7-16.2,16.2-31.7,31.2-46.1c15-14.4,31.6-25.2,49.3-32.1 c18-6.9,40.5-10.4,67.2-10.4c33.9,0,62.3,6.3,84.4,18.8C228.3,126.3,243.8,134.7,255.8,146.7z\"/> <path id=\"Combined-Shape_2_\"\n");
                page.Append("\t\t\t\t\t\t fill=\"#3284c3\" d=\"M396.2,145.2l15.2,37.6c-5.5-4.3-12.6-8-20.6-11.1c-9.4-3.7-20-5.4-31.1-5.1 c-16.5,0.5-31.6,4.7-44.6,12.3c-13.1,7.7-24.3,18.5-33.2,32.4l-0.1,5.5c0.3,3.8,0.5,7.3,0.5,10.1c0,11.7-0.7,23.2-2,34 c-1.3,10.7-3.8,20.8-7.5,29.9L271.9,355c5.4-16.7,9.2-33.9,11.3-51c2.1-17.3,3.1-34.2,3.1-50.6c0-5.1-0.1-10.3-0.3-15.4 c9.7-14.7,23-26.4,39.8-35.1c17.2-8.9,35.1-13.5,53.2-13.5C379.2,139.9,388,141.7,396.2,145.2z\"/> <path id=\"Combined-Shape_3_\" fill=\"#3284c3\" d=\"M500.8,146.7 c8.9,8.8,16.3,19.9,21.7,32.1l-34.1,15c-5.3-11.8-13.7-21.9-24.1-29.6c-11-8.1-24.9-12.8-41.3-12.8c-17.8,0-30.9,5.4-39.6,16 c-8.4,10.2-12.9,26.6-12.9,47.2c0,21.1,4.5,37.3,13.2,47.7c8.8,10.4,21.9,15.7,39.2,15.7c16.9,0,30.6-5.1,40.5-15 c9.8-9.8,16.8-23.7,19.8-41.4l-63.4-2.9l10.6-38.6l103.6,4.6l0.8,4.3c3.8,20.4,3,40.7-2.3,58.9c-5.1,17.6-14.3,33.4-27.3,46.9 c-12.9,13.5-29,23.6-47.8,29.9c-18.6,6.2-40.1,9.4-63.9,9.4c-27.7,0-51.5-3.2-70.7-9.6c-18.7-6.2-36-16.2-51.3-29.8 c-15.3-13.8-25.8-29.3-31.3-46.2c-5.4-16.5-8.2-38.1-8.2-64.2c0-26,2.9-47.5,8.7-63.8c5.7-16.2,16.2-31.7,31.2-46.1 c15-14.4,31.6-25.2,49.3-32.1c18-6.9,40.5-10.4,67.2-10.4c33.9,0,62.3,6.3,84.4,18.8C473.2,126.4,488.7,134.7,500.8,146.7z\"/> <path id=\"Combined-Shape_4_\" fill=\"#3284c3\" d=\"M601.1,322.9l0.4,22.1 c-7.2,2.2-14.8,4.2-22.8,5.8c-9.3,1.8-19.6,2.9-30.6,3.2c-18.8,0.5-35.8-2.4-50.7-8.5c-15.6-6.4-28.2-16.4-37.5-29.7 c-6.4-9.2-10.6-20.7-12.6-34l-7.7-54.6l-27.3,8.8l-10.6-38.6l38.5-14.4c0.2-13.7,1-26.9,2.6-39.5c7.8-3.5,15.6-7.1,23.5-10.6 l2.1,14.6c1.1,8,2.3,16,3.5,23.9l69.8-2.9l-7.3,37.4h-60.5l8.6,67.3c0.8,7.3,1.9,14.7,3.1,22.2c1,5.7,2.5,11.9,4.4,18.8 c6.5,1.8,15.1,2.8,25.9,2.8C579.2,326.2,589.9,325.1,601.1,322.9z\"/> <path id=\"Combined-Shape_5_\" fill=\"#3284c3\" d=\"M781.8,146.6 c15.3,13.4,27,29.9,34.8,49.2s11.6,39.8,11.6,61.5c0,23-4.8,43.5-14.3,60.9c-9.5,17.4-23.6,31.2-41.9,41.1 c-17.2,9.5-36.4,14.3-57.5,14.3c-19.9,0-37.9-4.1-53.4-12.3c-13.1-6.6-25-17-35.7-30.8c-14.2-17.7-23.4-39.8-27.5-65.7 c-3.9-24.5-3-48.1,2.7-70c5.6-21.9,15-41.1,27.8-57.5c12.9-16.5,28.3-29.8,45.6-39.6s34.8-15.2,53.1-16.4 C749.7,131.8,767.8,136.7,781.8,146.6z M743.9,307.7c8.3-11,13.2-24.8,14.7-41.2c1.4-15-0.1-30.8-4.6-47c-4.6-16.5-11.6-30.1-21-40 c-8.6-9.1-18.8-16.5-30.2-22.1c-11.5-5.7-24.4-8.6-38.2-8.6c-16.8,0-33.1,5.5-48.6,16.2s-28.3,27.2-38.2,49.5 c-8.7,19.7-11.7,40-9,60.3c2.6,19.3,9.6,36.4,20.9,50.8c11.2,14.2,26.9,21.7,46.5,22.3C716.1,321.9,730.8,317.7,743.9,307.7z\"/> <path id=\"Combined-Shape_6_\" fill=\"#3284c3\" d=\"M1164.8,1.7c15.9,14.5,28.1,32.4,36.2,53.2 c8.1,20.9,12.2,44.9,12.2,71.5c0,26.7-4.2,50.7-12.5,71.3c-8.3,20.7-20.4,38.2-36,52.1s-34.4,24.7-56.8,31.6 c-21.2,6.5-45.5,9.8-72.4,9.8c-18.2,0-35.3-1.6-51.7-4.8c-17-3.3-32.4-8.5-46.2-15.6c-13.5-6.9-25.2-15.4-35.2-25.3 c-9.3-9.2-16.5-19.6-21.5-30.8l34.9-17.1c6.2,11.8,14.5,22.1,24.9,30.9c10.2,8.7,21.9,15.3,34.9,19.7 c13.5,4.5,27.8,6.8,42.6,6.8c18.6,0,35.9-3.3,51.2-9.8c14.8-6.2,27.2-16.7,36.8-31.1c9.6-14.3,14.5-33.9,14.5-58.3 c0-24.5-4.9-44.2-14.7-58.5c-9.6-14-22-24.3-36.9-30.3c-15.3-6.2-32.6-9.3-51.5-9.3c-18.2,0-30.9,1.3-38.7,4l-15.8,70.5h86.1 l-16.4,38.3H1017V1.7H1164.8z\"/> <path id=\"Combined-Shape_7_\" fill=\"#3284c3\" d=\"M1429.7,42.9l25.5,39 c-20,8.1-36.2,20-48.6,35.2c-12.1,14.8-20.8,32-26.1,51.5c-5.1,18.8-7.7,36.6-7.7,52.7c0,17.7,2.7,34.9,8.2,51.3 c5.2,15.9,13.8,29.7,25.4,41c11.4,11.1,26.6,20.5,45.1,28.2l-22.2,38.3c-21-8.5-38.3-20.3-51.9-35.1 c-14.2-15.6-24.5-33.9-30.8-54.2c-6.4-20.5-9.6-43.2-9.6-67.7c0-24.5,3.2-47.8,9.6-69.3s16.7-40.6,31.3-57.5 c14.4-16.7,32.1-30,52.8-39.6C1407.9,44.1,1419.2,41.2,1429.7,42.9z\"/> <path id=\"Combined-Shape_8_\" fill=\"#3284c3\" d=\"M1562.8,41.9 l25.5,39c-20,8.1-36.2,20-48.6,35.2c-12.1,14.8-20.8,32-26.1,51.5c-5.1,18.7-7.7,36.6-7.7,52.7c0,17.7,2.7,34.9,8.2,51.3 c5.2,15.9,13.8,29.7,25.4,41c11.4,11.1,26.6,20.5,45.1,28.2l-22.2,38.3c-21-8.5-38.3-20.3-51.9-35.1 c-14.2-15.6-24.5-33.9-30.8-54.2c-6.4-20.5-9.6-43.2-9.6-67.7c0-24.5,3.2-47.8,9.6-69.3s16.7-40.6,31.3-57.5 c14.4-16.7,32.1-30,52.8-39.6C1541,43.1,1552.2,40.2,1562.8,41.9z\"/> </g>\n");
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
            if (branded)
            {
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
        /// Throws before any browser launch when the platform is Unix and XDG_CURRENT_DESKTOP is
        /// unset or empty.
        /// </summary>
        private static void EnsureBrowserAvailable()
        {
            string platform = StringUtil2.GetPlatform();
            if ("Unix".Equals(platform) && StringUtil2.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP")))
            {
                throw OAuthMessages.CreateException("OAuthException", "Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", new Object[] { });
            }
        }
    }
}
