/*
 * Drives a Crowd SAML sign-in through three HTTP calls made in a fixed order on one shared
 * HttpRequestSettings. getCookieName checks the application credentials and asks Crowd's config
 * endpoint for the SSO cookie name. getToken opens a user session and records its expiry.
 * GetHtmlSAMLResponse then builds a SAML AuthnRequest, sends it to the login URL with the session
 * token as that cookie and decodes the SAML response. Because the settings object is reused, each
 * step overwrites the URL and authorization left by the step before it.
 */
using System;

namespace OAuthClient {
    //
    // Atlassian's Crowd services support SAML SSO. Crowd provides token-based authentication via REST API.
    // Imitating the SAML SSO sequence based on the documentation : https://confluence.atlassian.com/crowdkb/crowd-and-saml-based-single-sign-on-279974366.html
    //
    // List of required ssoProperties:
    // AppName: The name of the application in Crowd that is authorized to login the directory.
    // AppPassword: The password of the application in Crowd that is authorized to login the directory.
    // SSOLoginUrl: Crowd running url.
    // SSOExchangeUrl: Service Provider target URL which will be processing the SAML request and generate the SAML response.
    //
    internal class CrowdAuthenticator : AuthenticatorBase {
        private readonly IConnection dataConnection;
        private readonly MelmeTro.MIRORELContext mirorelContext;
        private readonly MelmeTro.MIRORELItem mirorelItem;
        private HttpRequestSettings httpSettings;
        private HeaderCollection responseHeaders;
        private Int64 tokenExpiry;
        public string GetAuthorizationValue(MelmeTro.MIRORELContext mirorelContext) {
            // The cookie name is fetched before the token because getCookieName is where AppName
            // and AppPassword are validated; getToken uses the same credentials without checking
            // them.
            string cookieName = getCookieName();
            string token = getToken();
            return StringUtil2.Eh(GetHtmlSAMLResponse(cookieName, token));
        }

        private string GetHtmlSAMLResponse(string cookieName, string token) {
            // valid xml namespace for Version=2.0
            var samlTempate = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" ID=\"_{0}\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
            var currentTime = DateParser.D().nQp("yyyy-MM-dd'T'HH:mm:ssZ");
            // IssueInstant is chosen by StringUtil2.kq from the SamlInstant attribute and the
            // freshly formatted current time.
            currentTime = StringUtil2.kq(mirorelItem.GetAttr("SamlInstant"), currentTime);

            // Placeholders are filled as follows: {0} is an id from StringUtil2.q() after the
            // underscore and {1} the instant. {2} is SSOLoginUrl as Destination, and {3} the
            // consumer URL chosen by StringUtil2.kq from the SSOExchangeUrl property and the
            // ACSUrl attribute. {4} is the url attribute as Issuer.
            var samlRequest = StringUtil2.ut(samlTempate, StringUtil2.q(), currentTime, mirorelItem.GetAttr("SSOLoginUrl"), StringUtil2.kq(dataConnection.GetConnectionProperty("SSOExchangeUrl"), mirorelItem.GetAttr("ACSUrl")), mirorelItem.GetAttr("url"));
            // Encoding
            DataEncoder2 encoder = new DataEncoder2();
            encoder.SetBlockSize(0);
            encoder.WriteText(samlRequest);
            // Finish is called after all the text is written and before the bytes are read; the
            // bytes are then turned into a string by StringUtil2.EL and passed through
            // StringUtil2.Tq for the query string.
            encoder.Finish();
            var encodedSamlRequest = StringUtil2.EL(encoder.GetBytes());

            // Make SAML Login url
            var samlLoginUrl = mirorelItem.GetAttr("SSOLoginUrl") + "?SAMLRequest=" + StringUtil2.Tq(encodedSamlRequest);
            
            // Invoke Crowd Login URL
            httpSettings.SetUrl(samlLoginUrl);
            // Clears the Basic application credentials that getCookieName and getToken left on the
            // shared settings, so this request carries only the session cookie.
            httpSettings.SetAuthorization(null);
            httpSettings.AddCookie(cookieName, token);
            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings);
            var response = new ReceiverAdapter().x(request);
            responseHeaders = request.N();
            return SsoHelper.DecodeSamlResponse(response);
        }

        private string getToken() {
            JsonPathWriter body = new JsonPathWriter();
            body.AddPathWithType("/json/username", mirorelItem.GetAttr("SSOUser"), JsonNodeKind<EmptyMarker>.F);
            body.AddPathWithType("/json/password", mirorelItem.GetAttr("SSOPassword"), JsonNodeKind<EmptyMarker>.F);
            httpSettings.SetUrl(getBaseUrl(mirorelItem.GetAttr("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
            // The application authenticates with Basic credentials, taking AppName and AppPassword
            // from the item attributes or the SSOAppName/SSOAppPassword connection properties via
            // StringUtil2.kq; the user's own credentials go in the JSON body.
            httpSettings.SetAuthorization("Basic " + StringUtil2.Ef(StringUtil2.kq(mirorelItem.GetAttr("AppName"), dataConnection.GetConnectionProperty("SSOAppName")) + ":" + StringUtil2.kq(mirorelItem.GetAttr("AppPassword"), dataConnection.GetConnectionProperty("SSOAppPassword"))));
            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings);
            request.P(body.ToString());
            var response = new ReceiverAdapter().Y(request);
            // Int64.Parse throws if expiry-date is missing, is not a whole number or does not fit
            // in 64 bits, which ends the sign-in before the token is read.
            tokenExpiry = Int64.Parse(getResponseValue(response, "expiry-date"));
            return getResponseValue(response, "token");
        }

        private string getCookieName() {
            var appName = StringUtil2.kq(mirorelItem.GetAttr("AppName"), dataConnection.GetConnectionProperty("SSOAppName"));
            var appPassword = StringUtil2.kq(mirorelItem.GetAttr("AppPassword"), dataConnection.GetConnectionProperty("SSOAppPassword"));
            // Both application settings are required, and the checks run before any HTTP call, so
            // a missing one fails with a CROWD error without contacting the server.
            if (StringUtil2.Tk(appName)) {
                throw SsoMessages.CreateError("CROWD", "AppName is required in SSOProperties when using CROWD auth scheme!");
            }
            if (StringUtil2.Tk(appPassword)) {
                throw SsoMessages.CreateError("CROWD", "AppPassword is required in SSOProperties when using CROWD auth scheme!");
            }
            httpSettings.SetUrl(getBaseUrl(mirorelItem.GetAttr("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
            httpSettings.SetAuthorization("Basic " + StringUtil2.Ef(appName + ":" + appPassword));
            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings);
            var response = new ReceiverAdapter().x(request);
            return getResponseValue(response, "name");
        }

        private string getResponseValue(string response, string reference) {
            // Each call builds a new parser over the whole response under the /json schema path
            // and reads the named attribute from the item given by GetItems().bf(0); this lets
            // getToken query one response twice, once for expiry-date and once for token.
            JsonItemParser parser = new JsonItemParser(mirorelContext);
            parser.SetUseVectorItems(true);
            parser.ApplySchemaPath(null, "/json", true);
            parser.ParseText(response);
            MelmeTro.MIRORELItem item = parser.GetItems().bf(0);
            return item.GetAttr(reference);
        }

        private static string getBaseUrl(string url) {
            var responseBeginningPart = "";
            try {
                UriInfo uri = new UriInfo(url);
                responseBeginningPart = uri.Scheme() + "://" + uri.Host() + ":" + uri.Port();
            } catch (Exception) {
            }
            return responseBeginningPart;
        }


    }
}
