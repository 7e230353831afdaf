/*
 * Signs in to Okta's authentication API with a user name and password and exchanges the resulting
 * session token for a SAML assertion from the app's SSO login URL. GetAuthorizationValue first
 * looks for a SAML response cached in the connection's state store. Without one, it posts the
 * credentials to /api/v1/authn. If no session token comes back, it parses the listed MFA factors
 * and policy into an AuthState, picks the factor matching MFAType and verifies it with the
 * configured pass code. All requests share one HttpRequestSettings from generateReqWrapper and go
 * through WebRequestHelper.
 */
using System;

namespace OAuthClient {
    //
    // Imitating the Okta TOTP MFA  sequence based on the documentation
    // https://developer.okta.com/docs/reference/api/authn/#factor-requires-multifactor-authentication-three-step-process
    //
    internal class OktaAuthenticator : AuthenticatorBase {
        private readonly String oktaDomain;
        private readonly String apiToken;
        private readonly String ssoLoginUrl;
        private readonly String userName;
        private readonly String password;
        private readonly String strMFAType;
        private readonly IConnection dataConnection;
        private readonly String mfaPassCode;
        private readonly bool allowRememberDevice;
        DateParser expiresAt;
        /// <summary>
        /// Reads the login URL through SsoSettings.GetLoginUrl for OKTA and hands it to the main
        /// constructor, which builds its own SsoSettings.
        /// </summary>
        public OktaAuthenticator(IConnection dataConnection) : this(new SsoSettings(dataConnection).GetLoginUrl(AuthSchemeKind.OKTA), dataConnection) {
        }
        public OktaAuthenticator(String ssoLoginUrl, IConnection dataConnection) {
            this.dataConnection = dataConnection;
            SsoSettings sSOProperties = new SsoSettings(dataConnection);
            this.ssoLoginUrl = ssoLoginUrl;
            // Checks run in order: the login URL, its authority, then the user and the password; a
            // failing check throws before the later settings are read.
            if (StringUtil2.Tk(this.ssoLoginUrl)) {
                throw new MelmeTro.MIRORELException("OKTA", "The SSO Login URL must be specified when using OKTA.");
            }
            try {
                // The authority of the login URL becomes the host for the /api/v1/authn call; a
                // URL that UriInfo cannot parse is rethrown as TimeParseException with text built
                // by StringUtil2.wZ from the caught exception.
                this.oktaDomain = new UriInfo(ssoLoginUrl).Authority();
            } catch (Exception ex) {
                throw new TimeParseException(StringUtil2.wZ(ex));
            }
            // OktaApiToken is tried before APIToken; when one is found, WebRequestHelper sends it
            // as an SSWS authorization header.
            this.apiToken = sSOProperties.GetAnySetting(new string[] { "OktaApiToken", "APIToken" });
            this.userName = sSOProperties.GetUserName();
            this.password = sSOProperties.GetPassword();
            if (StringUtil2.Tk(userName)) {
                throw SsoMessages.CreateError("OKTA", "User is required when using OKTA authentication scheme!");
            }
            if (StringUtil2.Tk(password)) {
                throw SsoMessages.CreateError("OKTA", "Password is required when using OKTA authentication scheme!");
            }
            // MFAType defaults to OktaVerify; FindFactor maps the name to a factor type and
            // provider.
            this.strMFAType = sSOProperties.GetSettingOrDefault("MFAType", "OktaVerify");
            // The pass code may come from SSOProperties or from the connection's MFAPassCode
            // property, and it falls back to an empty string.
            this.mfaPassCode = sSOProperties.GetMfaPassCode();
            this.allowRememberDevice = sSOProperties.GetRememberDevice();
        }

        /// <summary>
        /// Result of the first authn call: getSessionToken fills sessionToken when sign-in
        /// completes without MFA, or stateToken together with factors and policy when it falls
        /// through to the MFA branch.
        /// </summary>
        internal sealed class AuthState {
            public readonly String stateToken;
            public readonly String sessionToken;
            // Holds each individual factor in the list of factors
            public ItemList<MfaFactor> factors;
            // Policy values returned with the MFA challenge
            public VariableDictionary<String, String> policy;

            public AuthState(String stateToken, String sessionToken) {
                this.stateToken = stateToken;
                this.sessionToken = sessionToken;
                this.factors = new ItemList<MfaFactor>();
                this.policy = new VariableDictionary<String, String>();
            }
        }

        internal sealed class MfaFactor {
            public readonly String provider;
            public readonly String factorType;

            /// <summary>
            /// Not readonly because SetupIdandDevice may append rememberDevice=true before the
            /// verify request.
            /// </summary>
            public String verifyUrl;

            public MfaFactor(String provider, String factorType, String verifyUrl) {
                this.provider = provider;
                this.factorType = factorType;
                this.verifyUrl = verifyUrl;
            }

        }

        public string GetAuthorizationValue(MelmeTro.MIRORELContext mirorelContext) {
            // When StringUtil2.Tk holds for the cached value, the full sign-in runs; otherwise the
            // cached value is returned without any request.
            var okta_original_saml_response = (string)getSSOAttribute(dataConnection.gH(), "OKTA_SAML_RESPONSE");
            if (StringUtil2.Tk(okta_original_saml_response)) {
                bool reAuthenticate = false;
                var reqWrapper = generateReqWrapper();


                // 1. Get the Session Token
                var tokenParseState = getSessionToken(reqWrapper);
                String sessionToken;
                // getSessionToken builds an AuthState with a null sessionToken only on its MFA
                // branch, so this path verifies a factor using the state token first.
                if (tokenParseState.sessionToken == null) {
                    sessionToken = GetTheSamlAssertion(reqWrapper, tokenParseState);
                    reAuthenticate = true;
                }
                else { // JSON protocol when MFA is not needed
                    sessionToken = tokenParseState.sessionToken;
                }

                // 2. Retrieve the SAML assertion from the URL indicated in the session.
                var samlAssertion = StringUtil2.Eh(getSamlResponse(reqWrapper, sessionToken, ssoLoginUrl));

                // The assertion, after StringUtil2.Eh, is cached only on the MFA path, so a later
                // call on the same connection can reuse it instead of running the pass code
                // verification again.
                if (reAuthenticate) {
                    setSSOAttribute(dataConnection.gH(), "OKTA_SAML_RESPONSE", samlAssertion);
                }

                return samlAssertion;
            }
            return getSSOAttribute(dataConnection.gH(), "OKTA_SAML_RESPONSE") as string;
        }

        /// <summary>
        /// The state store holds CachedValueHolder objects by name; a missing entry yields null,
        /// and an entry of another type fails the cast.
        /// </summary>
        private static object getSSOAttribute(StateStore stateStore, string name) {
            var obj = (CachedValueHolder)stateStore.nmz(name);
            if (obj != null)
                return obj.Value;
            else
                return null;
        }
        /// <summary>
        /// An existing holder is updated and stored again under the same name; otherwise a new
        /// holder is created first.
        /// </summary>
        private static void setSSOAttribute(StateStore stateStore, string name, object value) {
            var obj = (CachedValueHolder)stateStore.nmz(name);
            if (obj == null)
                obj = new CachedValueHolder();

            obj.Value = value;
            stateStore.fd(name, obj);

        }

        /// <summary>
        /// Minimal IStorage wrapper so an arbitrary value can live in the connection's state store;
        /// ClearValue resets it to null.
        /// </summary>
        private sealed class CachedValueHolder : IStorage {
            public object Value;
            public void ClearValue() {
                Value = null;
            }
        }
        private AuthState getSessionToken(HttpRequestSettings httpSettings) {
            AuthState parseState;
            // Posts the credentials body to the authn endpoint on the Okta domain, using the
            // shared settings whose error paths were set in generateReqWrapper.
            String tokenResponse = WebRequestHelper("https://" + oktaDomain + "/api/v1/authn", getBodyMFASig() , "POST", httpSettings);
            FormattedFileParser dic = new FormattedFileParser();
            dic.u(true);
            dic.E(tokenResponse);
            dic.x();
            // Any exception while reading sessionToken or expiresAt is swallowed and handled as
            // the MFA case, which reads stateToken and the factor list from the same parsed
            // response.
            try {
                dic.OU("/json/sessionToken");
                var sessionToken = StringUtil2.LV(dic.dp(),true);

                dic.OU("/json/expiresAt");
                // expiresAt is parsed only when StringUtil2.Tk does not hold for the value read
                // from /json/expiresAt.
                if (!StringUtil2.Tk(StringUtil2.LV(dic.dp(), true)))
                    expiresAt = DateParser.F(StringUtil2.LV(dic.dp(), true));
                return new AuthState(null, sessionToken);
            } catch (Exception) {
            }
            dic.OU("/json/stateToken");
            parseState = new AuthState(StringUtil2.LV(dic.dp(),true), null);
            // Factors are read before policies; constructFactorsList throws when the count is
            // zero, so the MFA path never continues with an empty factor list.
            constructFactorsList(parseState, dic);
            extractMFAPolicies(parseState, dic);
            return parseState;
        }

        private String getBodyMFASig() {
            JsonPathWriter writer = new JsonPathWriter();
            writer.SetKeepEmpty(false);
            writer.AddPathWithType("/json/username", userName, JsonNodeKind<EmptyMarker>.F);
            writer.AddPathWithType("/json/password", password, JsonNodeKind<EmptyMarker>.F);
            writer.AddPathWithType("/json/options/multiOptionalFactorEnroll", "true", JsonNodeKind<EmptyMarker>.m);
            writer.AddPathWithType("/json/options/warnBeforePasswordExpired", "true", JsonNodeKind<EmptyMarker>.m);
            // A device token is sent only when the MFARememberDevice setting allows it, and
            // SsoSettings defaults that setting to true.
            if (allowRememberDevice) {
                writer.AddPathWithType("/json/context/deviceToken", DeviceToken_InfoFrom(), JsonNodeKind<EmptyMarker>.F);
            }
            return writer.ToString();
        }

        /// <summary>
        /// When StringUtil2.Tk does not hold for HTTPTestFile, the fixed literal is returned
        /// unhashed. Otherwise the machine name is hashed with LicenseKeyCodec.HashSeed, and if
        /// reading the name throws, the literal is hashed instead.
        /// </summary>
        private string DeviceToken_InfoFrom() {
            string v = "00000000";
            if (!StringUtil2.Tk(dataConnection.GetConnectionProperty("HTTPTestFile"))) {
                return v;
            }
            try {
                v = LicenseKeyCodec.GetMachineName();
            } catch (System.Exception) {
            }
            return LicenseKeyCodec.HashSeed(v);
        }

        //Parse results to get a list of factors
        private void constructFactorsList(AuthState parseState, FormattedFileParser oktaResponseParser) {

            oktaResponseParser.OU("/json/_embedded/factors");
            //Get length of the array list, if the length is 0 then report to user to add MFA on Okta, otherwise proceed.
            int arraylistLength = oktaResponseParser.S();
            if (arraylistLength == 0) {
                throw new MelmeTro.MIRORELException("[OKTA MFA Login]", "No factor is enrolled in OKTA.");
            }

            // Create a list of factor items
            for (int i = 1; i < arraylistLength + 1; i++) {
                // Paths use 1-based indices, so with a count of 3 the loop reads factors [1], [2]
                // and [3]; each factor keeps its provider, factorType and verify link, in response
                // order.
                oktaResponseParser.OU("/json/_embedded/factors/[" + i + "]/provider");
                var provider = StringUtil2.LV(oktaResponseParser.dp(), true);
                oktaResponseParser.OU("/json/_embedded/factors/[" + i + "]/factorType");
                var factorType = StringUtil2.LV(oktaResponseParser.dp(), true);
                oktaResponseParser.OU("/json/_embedded/factors/[" + i + "]/_links/verify/href");
                var verifyUrl = StringUtil2.LV(oktaResponseParser.dp(), true);
                parseState.factors.Add(new MfaFactor(provider, factorType, verifyUrl));
            }
        }

        private void extractMFAPolicies(AuthState parseState, FormattedFileParser oParser) {
            // A response without an embedded policy returns here and leaves state.policy empty.
            if (!oParser.OT("/json/_embedded/policy")) {
                return;
            }


            oParser.OU("/json/_embedded/policy");
            int policyCount = oParser.S();
            // Each 1-based entry under policy becomes one key/value pair in state.policy.
            for (int i = 1; i < policyCount + 1; i++) {
                oParser.OU("/json/_embedded/policy/[" + i + "]/");
                var key = oParser.dX();
                var value = StringUtil2.LV(oParser.dp(), true);
                parseState.policy.S(key, value);
            }
        }

        // Note that state is modified by this method.
        private String GetTheSamlAssertion(HttpRequestSettings httpSettings, AuthState state) {

            String sessionId = null;

            // Find the factor from the list of factors returned that matches the factor indicated in the connection 
            // properties.
            MfaFactor selectedFactor = FindFactor(state);

            if (selectedFactor == null) {
                throw new MelmeTro.MIRORELException("[OKTA MFA Login]", "Unable to find the specified MFAType:" + strMFAType);
            }

            // Make MFA challenge
            String mfaChallenge = "";

            // Must run before the verify request so that any rememberDevice parameter is already
            // on verifyUrl.
            SetupIdandDevice(selectedFactor, state);
            try {
                mfaChallenge = WebRequestHelper(selectedFactor.verifyUrl, getBodyVerifiedMFA(state, mfaPassCode), "POST", httpSettings);
            } catch (MelmeTro.MIRORELException ex) {
                // When the error message contains E0000068, the verify call is repeated once with
                // an empty pass code; any other error propagates unchanged.
                if (ex.GetMessage().Contains("E0000068")) {
                    mfaChallenge = WebRequestHelper(selectedFactor.verifyUrl, getBodyVerifiedMFA(state, ""), "POST", httpSettings);
                }
                else {
                    throw;
                }
            }

            var _parser = new FormattedFileParser();
            try {
                _parser.u(true);
                _parser.E(mfaChallenge);
                _parser.x();
                // The challenge response is checked in order: an MFA_CHALLENGE status throws and
                // asks the user to supply MFAPassCode; otherwise a sessionToken, if present,
                // becomes the result.
                if (_parser.t("/json/status")) {
                    if (StringUtil2.kC(StringUtil2.LV(_parser.dp(), true) , "MFA_CHALLENGE")) {
                        throw SsoMessages.CreateError("[OKTA MFA Login]", "MFA challenge initiated. We could not retrieve an access token, but we have executed a request for your MFA code. Please check your MFA device, extract the pass code and re-initiate the connection with pass code provided via MFAPassCode connection property.");
                    }
                    if (_parser.t("/json/sessionToken")) {
                        sessionId = StringUtil2.LV(_parser.dp(),true);
                    }
                }

                // Also reached when no status field exists, in which case sessionId is still null
                // when checked here.
                if (StringUtil2.Tk(sessionId)) {
                    throw new MelmeTro.MIRORELException("[OKTA MFA Login]", "Unable to initiate MFA challenge.");
                }
            }
            finally {
                // The parser is disposed in finally, including when one of the errors above is
                // thrown.
                _parser.Dispose();

            }

            return sessionId;
        }

        // Asks Okta to remember the device when both the connection and the policy allow it.
        private void SetupIdandDevice(MfaFactor selectedFactor, AuthState state) {
            // Remembering the device needs both the connection setting and the policy's
            // allowRememberDevice, with false given to StringUtil2.kd as the policy default.
            bool allowRememberDevice = StringUtil2.kd(state.policy.N("allowRememberDevice"), false); // Defaults false as per documentation.
            if (this.allowRememberDevice & allowRememberDevice) {
                // The separator is "&" when StringUtil2.En matches "?" in verifyUrl and "?"
                // otherwise, so the flag joins any query string already present.
                selectedFactor.verifyUrl = selectedFactor.verifyUrl + (StringUtil2.En(selectedFactor.verifyUrl, "?", true) ? "&" : "?") + "rememberDevice=true";
            }

        }

        // Traverse the list of factors in the state object, looking for the specified factorType.
        private MfaFactor FindFactor(AuthState state) {

            String normalizedMFATypeString = "";
            String factorType = "";
            // OktaVerify and GoogleAuthenticator both look for token:software:totp, from provider
            // OKTA or GOOGLE respectively; Email and SMS look for email or sms from OKTA. An
            // unlisted MFAType leaves both strings empty.
            if (StringUtil2.kC(strMFAType, "OktaVerify")) {
                normalizedMFATypeString = "token:software:totp";
                factorType = "OKTA";
            }
            else if (StringUtil2.kC(strMFAType, "GoogleAuthenticator")) {
                normalizedMFATypeString = "token:software:totp";
                factorType = "GOOGLE";
            }
            else if (StringUtil2.kC(strMFAType, "Email")) {
                normalizedMFATypeString = "email";
                factorType = "OKTA";
            }

            else if (StringUtil2.kC(strMFAType, "SMS")) {
                normalizedMFATypeString = "sms";
                factorType = "OKTA";

            }

            // The first factor whose type and provider both match wins, in the order Okta listed
            // them; no match returns null, and the caller turns that into an error naming MFAType.
            for (int i = 0; i < state.factors.yC(); i++) {
                MfaFactor factor = state.factors.bf(i);
                if (StringUtil2.kC(normalizedMFATypeString, factor.factorType) && StringUtil2.kC(factor.provider, factorType)) {
                    return factor;
                }
            }
            return null;
        }

        private String getBodyVerifiedMFA(AuthState state, String passCode)
        {
            JsonPathWriter writer = new JsonPathWriter();
            writer.SetKeepEmpty(false);
            // The state token from getSessionToken ties this verify call to the authn transaction
            // that returned the factor list.
            writer.AddPathWithType("/json/stateToken", state.stateToken, JsonNodeKind<EmptyMarker>.F);
            writer.AddPathWithType("/json/passCode", passCode, JsonNodeKind<EmptyMarker>.F);
            return writer.ToString();
        }

        private String getSamlResponse(HttpRequestSettings httpSettings, String token, String tokenURI)
        {
            // Builds tokenURI?sessionToken=token and sends it as a GET with no body.
            String rawResult = WebRequestHelper(StringUtil2.ut("{0}?{1}={2}", tokenURI, "sessionToken", token), (String) null, "GET", httpSettings);
            return SsoHelper.DecodeSamlResponse(rawResult);
        }

        private String WebRequestHelper(string url, string body, string method, HttpRequestSettings httpSettings)
        {

            // httpSettings is shared by every request in one sign-in, so the URL, authorization
            // and content type set here stay on it for the next call.
            httpSettings.SetUrl(url);
            httpSettings.SetAuthScheme("None");
            // The SSWS header is added only when an API token is configured; otherwise whatever
            // authorization the settings already held is left in place.
            if (!StringUtil2.Tk(this.apiToken))
                httpSettings.SetAuthorization("SSWS " + this.apiToken);

            HttpRequestProcessor request = new HttpRequestProcessor(httpSettings, true);
            // A body, and with it the JSON content type, is attached only when StringUtil2.Tk does
            // not hold for it; the GET in getSamlResponse passes null.
            if (!StringUtil2.Tk(body)) {
                request.P(body);
                httpSettings.SetContentType("application/json");
            }

            try {
                var result = new EventAdapter().c(request, method);
                return result;
            }
            finally {
                // Errors from the processor's Y call in finally are swallowed so they cannot
                // replace the request's own result or exception.
                try {
                    request.Y();
                }
                catch (System.Exception) {
                }
            }
        }

        private HttpRequestSettings generateReqWrapper()
        {

            HttpRequestSettings httpSettings = ProviderUtilities.CreateHttpSettings(dataConnection);
            VariableDictionary<string, string[]> _h = new VariableDictionary<string, string[]>();
            // Okta error text and codes are read from errorSummary and errorCode through
            // ConfigureRetryFromMap.
            _h.S("errormessagepath", new string[] { "/json/errorSummary" });
            _h.S("errorcodepath", new string[] { "/json/errorCode" });
            httpSettings.ConfigureRetryFromMap(_h);
            // These names cover the tokens exchanged in this flow; the same list is applied to
            // both sensitive response attributes and sensitive URL parameters.
            String[] swp = new String[] { "sessionToken", "JSESSIONID", "stateToken", "X-UserToken", "deviceToken" }; 
            StringUtil2.um<string>(httpSettings.GetSensitiveResponseAttributes(), swp);
            StringUtil2.um<string>(httpSettings.GetSensitiveUrlParams(), swp);
            httpSettings.SetEncodeSensitivePostData(true);
            httpSettings.SetEncodeSensitiveAttributes(true);
            return httpSettings;
        }
    }
}
