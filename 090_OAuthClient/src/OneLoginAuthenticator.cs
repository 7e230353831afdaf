/*
 * Gets a SAML assertion from OneLogin in two requests on one shared HttpRequestSettings.
 * GetSSOLoginToken exchanges the OAuth client id and secret for an access token through a
 * client_credentials grant. GetSamlAssertion then posts the user's name, password, app id and
 * subdomain to the SSO login URL with that token and returns the value found at /json/data. The
 * token request must come first because the second call needs its result.
 */
namespace OAuthClient
{
    //
    // First an OAuth access token is requested with client credentials, then the SAML assertion
    // is requested with that bearer token.
    //
    class OneLoginAuthenticator : AuthenticatorBase {
        private readonly string ssoLoginUrl;
        private readonly string oauthTokenUrl;
        private readonly string username_or_email;
        private readonly string password;
        private readonly string app_id;
        private readonly string subDomain;
        private readonly string oauthClientId;
        private readonly string oauthClientSecret;
        private readonly IConnection dataConnection;

        public string GetAuthorizationValue(MelmeTro.MIRORELContext mirorelContext) {
            // Build wrapper and run the authentication.
            HttpRequestSettings httpSettings = generateReqWrapper();

            // Send request to retrieve SAML Assertion.
            return GetSamlAssertion(httpSettings, GetSSOLoginToken(httpSettings));
        }
        private HttpRequestSettings generateReqWrapper() {
            HttpRequestSettings httpSettings = ProviderUtilities.CreateHttpSettings(dataConnection);
            // access_token and refresh_token are marked sensitive in responses, and both sensitive
            // post data and sensitive attributes are set to be encoded.
            httpSettings.GetSensitiveResponseAttributes().B((System.Collections.Generic.ICollection<string>) StringUtil2.Uq("access_token", "refresh_token"));
            httpSettings.SetEncodeSensitivePostData(true);
            httpSettings.SetEncodeSensitiveAttributes(true);
            VariableDictionary<string, string[]> _h = new VariableDictionary<string, string[]>();
            // OneLogin errors may sit at either of two places, so both message paths and both code
            // paths are given to ConfigureRetryFromMap.
            _h.S("errormessagepath", new string[] { "/json/message", "/json/status/message" });
            _h.S("errorcodepath", new string[] { "/json/statusCode", "/json/status/code" });
            httpSettings.ConfigureRetryFromMap(_h);
            return httpSettings;
        }

        private string GetSamlAssertion(HttpRequestSettings httpSettings, string ssoLoginToken) {
            httpSettings.SetUrl(ssoLoginUrl);
            httpSettings.SetContentType("application/json");
            httpSettings.SetAccept("application/json");
            // Replaces the Basic client credentials that GetSSOLoginToken left on the shared
            // settings; the header value has the form bearer:<token>, with no space.
            httpSettings.SetAuthorization("bearer:"+ssoLoginToken);
            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings);
            try {
                JsonPathWriter body = new JsonPathWriter();

                body.SetKeepEmpty(false);
                body.AddPathWithType("/json/username_or_email", username_or_email, JsonNodeKind<EmptyMarker>.F);
                body.AddPathWithType("/json/password", password, JsonNodeKind<EmptyMarker>.F);
                body.AddPathWithType("/json/app_id", app_id, JsonNodeKind<EmptyMarker>.F);
                body.AddPathWithType("/json/subdomain", subDomain, JsonNodeKind<EmptyMarker>.F);
                request.P(body.ToString());
                var response = new EventAdapter().Y(request);
                FormattedFileParser dic = new FormattedFileParser();
                dic.u(true);
                dic.E(response);
                dic.x();
                // Unlike the other providers here, the value at /json/data is returned through
                // StringUtil2.LV without going through SsoHelper.DecodeSamlResponse.
                dic.OU("/json/data");
                string jsonSAML = StringUtil2.LV(dic.dp(), true);
                return jsonSAML;
            }
            finally {
                // The processor's Y call is in finally so it runs whether the request or the
                // parsing throws.
                request.Y();
            }
        }

        private string GetSSOLoginToken(HttpRequestSettings httpSettings) {
            // The client id and secret are joined as id:secret and passed to StringUtil2.Ef for
            // the Basic header.
            httpSettings.SetAuthorization("Basic "+StringUtil2.Ef(oauthClientId+":"+oauthClientSecret));
            httpSettings.SetContentType("application/json");
            httpSettings.SetAccept("application/json");
            httpSettings.SetUrl(oauthTokenUrl);

            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings);
            try{
                // Fixed JSON body requesting the client_credentials grant; the token is then read
                // from /json/access_token.
                request.P("{\"grant_type\":\"client_credentials\"}");
                var response = new EventAdapter().Y(request);
                FormattedFileParser dic = new FormattedFileParser();
                dic.u(true);
                dic.E(response);
                dic.x();
                dic.OU("/json/access_token");
                string tokenValue = StringUtil2.LV(dic.dp(), true);
                return tokenValue;
            }
            finally {
                request.Y();
            }
        }

    }
}
