/*
 * Obtains a SAML assertion from AD FS for the relying party given to the constructor. The
 * constructor reads the login URL and credentials from SsoSettings, and GetAuthorizationValue then
 * picks one of two request paths. Both paths target the IdP-initiated sign-on URL built by
 * getAdfsTokenUrl: one posts the credentials as a form and the other relies on Negotiate. Either
 * result goes through SsoHelper.DecodeSamlResponse, and the call throws when that yields no
 * assertion.
 */
namespace OAuthClient {
    // Username/Password or integrated Authentication with AD FS
    class AdfsAuthenticator : AuthenticatorBase {
        private readonly string username;
        private readonly string password;
        private readonly string adfsUrl;
        private readonly string adfsRelyingParty;
        private readonly IConnection dataConnection;
        public AdfsAuthenticator(IConnection conn, string adfsRelyingParty) {
            this.dataConnection = conn;
            this.adfsRelyingParty = adfsRelyingParty;
            // The relying party is checked first, so a failing check throws before any SSO
            // settings are read.
            if (StringUtil2.Tk(adfsRelyingParty)) {
                throw new TimeParseException("[ADFS] Login failed: You must provide a relyingParty for authenticating with ADFS.");
            }
            SsoSettings sSOProperties = new SsoSettings(conn);
            this.adfsUrl = sSOProperties.GetLoginUrl(AuthSchemeKind.ADFS);
            this.username = sSOProperties.GetUserName();
            this.password = sSOProperties.GetPassword();
        }
        public string GetAuthorizationValue(MelmeTro.MIRORELContext mirorelContext) {
            // The integrated (Negotiate) path is used only when StringUtil2.Tk holds for both the
            // username and the password; in every other case the credentials are posted as a form.
            if (StringUtil2.Tk(username) && StringUtil2.Tk(password)) {
                return getAssertion_IntegratedAuth();
            } else {
                return getAssertionWithUsername_Password();
            }
        }
        private string getAssertionWithUsername_Password() {
            HttpRequestSettings httpSettings = ProviderUtilities.CreateHttpSettings(dataConnection);
            // Authorization is cleared so no header from the connection's settings goes with the
            // form post; the credentials travel only in the body.
            httpSettings.SetAuthorization(null);
            httpSettings.SetContentType("application/x-www-form-urlencoded");
            httpSettings.SetUrl(getAdfsTokenUrl());
            httpSettings.SetFollowRedirects(1);
            httpSettings.SetEncodeSensitivePostData(true);
            // Password is listed as a sensitive parameter so that this form field is covered when
            // sensitive post data is encoded.
            httpSettings.GetSensitiveUrlParams().Add("Password");
            HttpRequestProcessor wrapper = new HttpRequestProcessor(httpSettings, false);
            wrapper.D("UserName", username);
            wrapper.D("Password", password);
            wrapper.D("AuthMethod", "FormsAuthentication");
            string res;
            try {
                res = new EventAdapter().Y(wrapper);
            } finally {
                // The processor's Y call sits in finally so it runs whether or not the request
                // throws.
                wrapper.Y();
            }
            var assertion = SsoHelper.DecodeSamlResponse(res);
            if (StringUtil2.Tk(assertion)) {
                throw new MelmeTro.MIRORELException("", "Failed to parse SAML assertion response.");
            }
            return assertion;
        }
        private string getAssertion_IntegratedAuth() {
            HttpRequestSettings httpSettings = ProviderUtilities.CreateHttpSettings(dataConnection);
            httpSettings.SetUrl(getAdfsTokenUrl());
            var assertion = SsoHelper.DecodeSamlResponse(getAdfsResponse(httpSettings));
            if (StringUtil2.Tk(assertion)) {
                throw new MelmeTro.MIRORELException("", "Failed to parse SAML assertion response.");
            }
            return assertion;
        }
        private string getAdfsTokenUrl() {
            // The relying party is passed through StringUtil2.Tq before being appended as the
            // loginToRp query value, after the fixed AD FS path on adfsUrl.
            return adfsUrl + "/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + StringUtil2.Tq(adfsRelyingParty);
        }
        private string getAdfsResponse(HttpRequestSettings httpSettings) {
            httpSettings.SetFollowRedirects(1);
            // Integrated sign-in is requested through the Negotiate scheme, a browser-style user
            // agent and PreAuthenticate=true; UsePlatformSecurityAPI follows the connection
            // property, with true given to StringUtil2.kd as its default.
            httpSettings.SetAuthScheme("Negotiate");
            httpSettings.SetUserAgent("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 10.0; WOW64; Trident/7.0; .NET4.0C; .NET4.0E)");
            httpSettings.AddInternalConfig("UsePlatformSecurityAPI=" + StringUtil2.Tc(StringUtil2.kd(dataConnection.GetConnectionProperty("UsePlatformSecurityAPI"), true)));
            httpSettings.AddInternalConfig("PreAuthenticate=true");
            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings, false);
            try {
                return new EventAdapter().x(request);
            } finally {
                request.Y();
            }
        }
    }
}
