/*
 * Requests a SAML token from a PingFederate WS-Trust endpoint with a SOAP RequestSecurityToken
 * that carries a username token. The constructor gathers the IdP URL, user credentials, auth
 * scheme and optional SSL client certificate settings, accepting each under a short or an
 * IdPSystem-prefixed name. GetAuthorizationValue fills the envelope, configures the request, sends
 * it through SendSoapRequest and reads the BinarySecurityToken from the response. A failed request
 * or a missing token becomes a MIRORELException tagged PingFederate.
 */
using System;

namespace OAuthClient {
    internal class PingFederateAuthenticator : AuthenticatorBase {
        private readonly string idpUrl;
        private readonly string userName;
        private readonly string password;
        private readonly string relyingPartyUrl;
        private readonly IConnection dataConnection;
        private readonly string authscheme;
        private readonly string systemSSLClientCert;
        private readonly string systemSSLClientCertType;
        private readonly string systemSSLClientCertSubject;
        private readonly string systemSSLClientCertPassword;

        public PingFederateAuthenticator(IConnection conn, string relyingPartyUrl) {
            this.dataConnection = conn;
            this.relyingPartyUrl = relyingPartyUrl;
            var sSOProperties = new SsoSettings(conn);
            this.idpUrl = sSOProperties.GetLoginUrl(AuthSchemeKind.IDP);
            // Each GetAnySetting call tries the short name before the IdPSystem-prefixed one and
            // reads only SSOProperties, not the connection properties.
            this.authscheme = sSOProperties.GetAnySetting(new string[] { "authscheme", "IdPSystemScheme" });
            this.systemSSLClientCert = sSOProperties.GetAnySetting(new string[] { "SSLClientCert", "IdPSystemSSLClientCert" });
            this.systemSSLClientCertType = sSOProperties.GetAnySetting(new string[] { "SSLClientCertType", "IdPSystemSSLClientCertType" });
            this.systemSSLClientCertSubject = sSOProperties.GetAnySetting(new string[] { "SSLClientCertSubject", "IdPSystemSSLClientCertSubject" });
            this.systemSSLClientCertPassword = sSOProperties.GetAnySetting(new string[] { "SSLClientCertPassword", "IdPSystemSSLClientCertPassword" });
            // Unlike the settings above, the user name and password also fall back to connection
            // properties, and finally to the user and password properties.
            this.userName = sSOProperties.GetUserName();
            this.password = sSOProperties.GetPassword();
        }

        public string GetAuthorizationValue(MelmeTro.MIRORELContext mirorelContext) {
            // Sent as the wst:TokenType value ({7}) of the request.
            var embededMode = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser";
            var timeStrings = CreateSoapTimestamps();
            // When StringUtil2.Tk holds for HTTPTestFile, the envelope gets real timestamps and a
            // fresh message id from StringUtil2.q(); otherwise fixed times and a fixed id are
            // used.
            var testMode = StringUtil2.Tk(this.dataConnection.GetConnectionProperty("HTTPTestFile"));
            // {0} and {1} are the created and expiry times, and the template appends Z to each.
            // {2} and {3} are the user name and password escaped with SecurityElement.Escape, so
            // characters such as < and & cannot break the markup. {4} is relyingPartyUrl as the
            // AppliesTo address, {5} the message id, {6} idpUrl as wsa:To and {7} the token type.
            var wsSoapEnvelope = String.Format(
     @"<?xml version=""1.0"" encoding=""UTF-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:wsa=""http://www.w3.org/2005/08/addressing"">
  <soap:Header>
    <wsa:Action xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""iF2x9uA9W1rO8zVxnV_6X4bWGckk"">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</wsa:Action>
    <wsa:MessageID>urn:uuid:{5}</wsa:MessageID>
    <wsa:To soap:mustUnderstand=""1"">{6}</wsa:To>
    <wsse:Security xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"" soap:mustUnderstand=""1"">
      <wsu:Timestamp xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""iHHqo9RfGQqZXBhuXUxTZGZoEvlc"">
        <wsu:Created>{0}Z</wsu:Created>
        <wsu:Expires>{1}Z</wsu:Expires>
      </wsu:Timestamp>
      <wsse:UsernameToken xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""iA7TPCWEdE5l38Q0z1SNSU8z_zSg"">
        <wsse:Username>{2}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText"">{3}</wsse:Password>
      </wsse:UsernameToken>
    </wsse:Security>
  </soap:Header>
  <soap:Body xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""i8ZlrxQI7mKby70RpUUoo6JDA8rk"">
    <wst:RequestSecurityToken xmlns:wst=""http://docs.oasis-open.org/ws-sx/ws-trust/200512/"">
      <wst:TokenType>{7}</wst:TokenType>
      <wst:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</wst:RequestType>
      <wsp:AppliesTo xmlns:wsp=""http://schemas.xmlsoap.org/ws/2004/09/policy"">
        <wsa:EndpointReference xmlns:wsa=""http://www.w3.org/2005/08/addressing"">
          <wsa:Address>{4}</wsa:Address>
        </wsa:EndpointReference>
      </wsp:AppliesTo>
      <wst:OnBehalfOf>
        <wsse:SecurityTokenReference xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
          <wsse:Reference URI=""#iA7TPCWEdE5l38Q0z1SNSU8z_zSg"" ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#UsernameToken"" />
        </wsse:SecurityTokenReference>
      </wst:OnBehalfOf>
    </wst:RequestSecurityToken>
  </soap:Body>
</soap:Envelope>", testMode ? timeStrings[0] : "1970-01-01T00:00:00.000", // Test mode override
                                testMode ? timeStrings[1] : "1970-01-01T00:05:00.000", // Test mode override
                                System.Security.SecurityElement.Escape(this.userName), System.Security.SecurityElement.Escape(this.password), this.relyingPartyUrl, testMode ? StringUtil2.q() : "00000000-0000-0000-0000-000000000000", this.idpUrl, embededMode); // Test mode override

            var requestor = ProviderUtilities.CreateHttpSettings(dataConnection);
            requestor.SetUrl(this.idpUrl);
            requestor.SetContentType("application/soap+xml");
            requestor.SetEncodeSensitivePostData(true);
            // Basic credentials are sent only when authscheme matches Basic under StringUtil2.kC;
            // otherwise authorization is cleared and the None scheme is used.
            if (StringUtil2.kC(this.authscheme, "Basic")) {
                requestor.SetAuthScheme("Basic");
                requestor.SetAuthorization("Basic " + StringUtil2.Ef(this.userName + ":" + this.password));
            }
            else {
                requestor.SetAuthScheme("None");
                requestor.SetAuthorization(null);
            }
            // The client certificate is applied only when SSLClientCert is set, and a missing
            // subject becomes "*".
            if (!StringUtil2.Tk(systemSSLClientCert)) {
                requestor.SetSslClientCertificate(systemSSLClientCert);
                requestor.SetSslClientCertificatePassword(this.systemSSLClientCertPassword);
                requestor.SetSslClientCertificateSubject(StringUtil2.Tk(systemSSLClientCertSubject) ? "*" : systemSSLClientCertSubject);
                requestor.SetSslClientCertificateType(systemSSLClientCertType);
            }
            string postResponse = null;
            String samlResponse = "";
            try {
                postResponse = SendSoapRequest(wsSoapEnvelope, requestor);
                var xmlParser = new StreamClient();
                xmlParser.Append(postResponse);
                // The token is read only when the full BinarySecurityToken path exists; otherwise
                // samlResponse keeps its empty value and the check after the try throws.
                if (xmlParser.Contains("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken")) {
                    xmlParser.SetTitle("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken");
                    samlResponse = xmlParser.GetHint();
                }
            }
            catch (Exception e) {
                var errorDescription = "";
                // If no response text was captured, for example because SendSoapRequest threw, the
                // text from StringUtil2.wZ on the exception is reported; otherwise the SOAP fault
                // code and reason are read, and the description stays empty when no fault is
                // present.
                if (StringUtil2.Tk(postResponse)) {
                    errorDescription = StringUtil2.wZ(e);
                } else {
                    var xmlParser = new StreamClient();
                    xmlParser.Append(postResponse);
                    if(xmlParser.Contains("/Envelope/Body/Fault/Code/Value")) {
                        xmlParser.SetTitle("/Envelope/Body/Fault/Code/Value");
                        errorDescription = "Code: " + xmlParser.GetHint();
                        xmlParser.SetTitle("/Envelope/Body/Fault/Reason/Text");
                        errorDescription += ", Message:"  + xmlParser.GetHint();
                    }
                }
                throw new MelmeTro.MIRORELException("PingFederate", "Failed to get SAMLResponse Assertion: '" + errorDescription + "'");
            }
            // Also covers a response that parsed but lacked the token path, since samlResponse
            // then keeps its empty initial value.
            if (StringUtil2.Tk(samlResponse)) {
                throw new MelmeTro.MIRORELException("PingFederate", "Failed to get SAMLResponse Assertion: 'Assertion is null.'");
            } else {
                return samlResponse;
            }
        }
        protected internal static String[] CreateSoapTimestamps() {
            String[] values = new String[2];

            DateParser currentTime = DateParser.D();
            // The expiry is currentTime.N() plus TIMEOUT_SECOND_ADDON; both stamps are formatted
            // with milliseconds and no zone suffix, which the envelope template adds.
            DateParser expiryTime = new DateParser(currentTime.N() + TIMEOUT_SECOND_ADDON, false, false).zf();
            // 1. Generate Time
            values[0] = currentTime.nQp("yyyy-MM-dd'T'HH:mm:ss.fff");
            values[1] = expiryTime.nQp("yyyy-MM-dd'T'HH:mm:ss.fff");
            return values;
        }

        /// <summary>
        /// Added to currentTime.N() to derive the expiry stamp; a single static value shared by all
        /// instances.
        /// </summary>
        private static long TIMEOUT_SECOND_ADDON = 3000000000;

        protected internal string SendSoapRequest(string body, HttpRequestSettings httpSettings) {
            // The processor's Y call sits in finally; if the request throws, the exception reaches
            // GetAuthorizationValue with no response captured.
            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings, false);

            String requestMessage = body;
            String responseMessage = null;
            try {
                request.P(requestMessage);
                responseMessage = new EventAdapter().Y(request);
            }finally {
                request.Y();
            }
            return responseMessage;
        }
    }
}
