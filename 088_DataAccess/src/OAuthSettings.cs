/*
 * Holds every OAuth, JWT, PKCE, firewall and proxy option in one mutable object, which
 * CreateFromConfig builds from a CacheContext and helpers such as JwtAssertionBuilder and
 * PkceHelper read. Most string setters turn null into an empty string, while others, such as the
 * proxy, firewall and message setters, store null as given. Name-based setters for the signature
 * method, challenge method, JWT algorithm and certificate store type translate text into the codes
 * and forms the readers compare against. CreateFromConfig also keeps the CacheContext itself, so
 * later JWT building can consult it for overrides.
 */
namespace DataAccess {
    using System;
    
    
    partial class OAuthSettings {
        
        /// <summary>
        /// Codes stored in signatureMethod by SetSignatureMethod.
        /// </summary>
        internal const int SignatureHmacSha1 = 0;
        
        internal const int SignatureRsaSha1 = 1;
        
        internal const int SignaturePlaintext = 2;
        
        internal const int SignatureHmacSha256 = 3;
        
        /// <summary>
        /// Codes for codeChallengeMethod; PkceHelper compares against ChallengeS256 to decide
        /// whether to hash.
        /// </summary>
        internal const int ChallengePlain = 0;
        
        internal const int ChallengeS256 = 1;
        
        private bool useJwt;
        
        private bool useJwtCertStore;
        
        private bool isEvdeFenApp;
        
        /// <summary>
        /// Left at the int default of 0 unless set; JwtAssertionBuilder rejects only negative
        /// values.
        /// </summary>
        private int jwtCertStoreType;
        
        /// <summary>
        /// Zero means the clock is used; only a positive value replaces the issued-at time in
        /// JwtAssertionBuilder.BuildPayload.
        /// </summary>
        private long jwtTimestamp = 0;
        
        /// <summary>
        /// Starts at SignatureHmacSha1, which stays in force when the configured name is empty or
        /// unknown.
        /// </summary>
        private int signatureMethod = 0;
        
        private bool stateFlag = false;
        
        /// <summary>
        /// Null until SetConfigSource runs; JwtAssertionBuilder reads the issued-at and expiration
        /// overrides from it only when it is set.
        /// </summary>
        private CacheContext configSource = null;
        
        private string authSuccessText;
        
        private string authFailureText;
        
        private string cachedRedirectUrl;
        
        private string cachedRefreshUrl;
        
        private bool hideRequestFromLog;
        
        private bool secondaryFlag;
        
        private HttpRequestConfig requestConfig;
        
        private IMergeHandler tokenProvider;

        /// <summary>
        /// URL, credential and JWT strings start empty rather than null, and their setters keep
        /// them that way.
        /// </summary>
        private string accessTokenUrl = "";
        
        private string requestTokenUrl = "";
        
        private string authorizeUrl = "";
        
        private string verifier = "";
        
        private string verifierParamName = "";
        
        /// <summary>
        /// "1.0" makes GetVerifierParamName fall back to oauth_verifier; any other value gives
        /// code.
        /// </summary>
        private string version = "1.0";
        
        private string user = "";
        
        private string password = "";
        
        private string scope = "";
        
        private string clientId = "";
        
        private string clientSecret = "";
        
        private string callbackUrl = "";
        
        private string token = "";
        
        private string tokenSecret = "";
        
        private bool useDefaultSettings = true;
        
        private string jwtIssuer = "";
        
        private string jwtSubject = "";
        
        private string jwtAudience = "";
        
        private string jwtScope = "";
        
        private string jwtCertStore = "";
        
        private string jwtCertStorePassword = "";
        
        private string jwtCertSubject = "";
        
        private string jwtAlgorithm = "";
        
        /// <summary>
        /// Seconds added to the issued-at time to form the JWT exp claim, so 3600 after iat 1000
        /// gives 4600.
        /// </summary>
        private int jwtValidityTime = 3600;
        
        private string codeVerifier = "";
        
        /// <summary>
        /// Defaults to the S256 method, which hashes the verifier in PkceHelper.
        /// </summary>
        private int codeChallengeMethod = ChallengeS256;
        
        private string grantType = "";
        
        private string postData = "";
        
        /// <summary>
        /// These name-value indexes start empty, and their setters below swap a null argument for a
        /// fresh empty index.
        /// </summary>
        private ColumnIndex parameters = new ColumnIndex();
        
        private ColumnIndex extraParams = new ColumnIndex();
        
        private ColumnIndex postDataParams = new ColumnIndex();
        
        /// <summary>
        /// Extra JWT claims and headers, written after the standard ones by JwtAssertionBuilder;
        /// callers add entries to the index returned by the getter.
        /// </summary>
        private ColumnIndex jwtClaims = new ColumnIndex();
        
        private ColumnIndex jwtHeaders = new ColumnIndex();
        
        private ColumnIndex urlParams = new ColumnIndex();
        
        private string extra = "";
        
        /// <summary>
        /// Default texts, which SetSuccessMessage and SetFailureMessage replace as given, null
        /// included.
        /// </summary>
        private string successMessage = "OAuth Authorization Successful!";
        
        private string failureMessage = "OAuth Authorization Failed!";
        
        private string otherOptions = "";
        
        private string refreshToken = "";
        
        private string logFile = "";
        
        private string verbosity = "";
        
        private int numericOption = -1;
        
        private string launchBrowserCommand = "";
        
        private string extraUrl = "";
        
        private string extraText = "";
        
        private string extraText2 = "";
        
        private int webServerTimeout = 120;
        
        private bool enabledFlag = true;
        
        private string sslCert = "";
        
        private string firewallServer = "";
        
        private string firewallType = "";
        
        private string firewallUser = "";
        
        private string firewallPassword = "";
        
        private string firewallPort = "";
        
        private string proxyAuto = "";
        
        private string proxySetting = "";
        
        private string proxySslType = "";
        
        private string proxyServer = "";
        
        private string proxyUser = "";
        
        private string proxyPassword = "";
        
        private string proxyPort = "";
        
        private string recordToFile = "";
        
        private bool includeCallbackUrl = true;
        
        private string assertionName = "assertion";
        
        private string sessionState = "";
        
        private string sessionKey = "";
        
        private string sessionScope = "";
        
        public string GetExtraUrl() {
            return extraUrl;
        }
        
        public string GetAccessTokenUrl() {
            return accessTokenUrl;
        }
        
        /// <summary>
        /// As in most string setters here, null is stored as an empty string, so the getter returns
        /// "" instead of null.
        /// </summary>
        public void SetAccessTokenUrl(string value) {
            if ((value == null)) {
                value = "";
            }
            accessTokenUrl = value;
        }
        
        public string GetRequestTokenUrl() {
            return requestTokenUrl;
        }
        
        public void SetRequestTokenUrl(string value) {
            if ((value == null)) {
                value = "";
            }
            requestTokenUrl = value;
        }
        
        public string GetAuthorizeUrl() {
            return authorizeUrl;
        }
        
        public void SetAuthorizeUrl(string value) {
            if ((value == null)) {
                value = "";
            }
            authorizeUrl = value;
        }
        
        public string GetVerifier() {
            return verifier;
        }
        
        public void SetVerifier(string value) {
            if ((value == null)) {
                value = "";
            }
            verifier = value;
        }
        
        /// <summary>
        /// An explicitly stored name wins. Otherwise the name follows version, so "1.0" gives
        /// oauth_verifier and "2.0" gives code; the comparison is exact, so "1.0a" also gives code.
        /// </summary>
        public string GetVerifierParamName() {
            if (!verifierParamName.Equals("")) {
                return verifierParamName;
            }
            else {
                if (version.Equals("1.0")) {
                    return "oauth_verifier";
                }
                else {
                    return "code";
                }
            }
        }
        
        public string GetVersion() {
            return version;
        }
        
        /// <summary>
        /// Null resets to the default "1.0", not to an empty string, so the verifier-name fallback
        /// above still sees version 1.0.
        /// </summary>
        public void SetVersion(string value) {
            if ((value == null)) {
                value = "1.0";
            }
            version = value;
        }
        
        public void SetUser(string value) {
            if ((value == null)) {
                value = "";
            }
            user = value;
        }
        
        public string GetUser() {
            return user;
        }
        
        public void SetPassword(string value) {
            if ((value == null)) {
                value = "";
            }
            password = value;
        }
        
        public string GetPassword() {
            return password;
        }
        
        public void SetScope(string value) {
            if ((value == null)) {
                value = "";
            }
            this.scope = value;
        }
        
        public string GetScope() {
            return this.scope;
        }
        
        public string GetClientId() {
            return this.clientId;
        }
        
        public void SetClientId(string value) {
            if ((value == null)) {
                value = "";
            }
            this.clientId = value;
        }
        
        public string GetClientSecret() {
            return this.clientSecret;
        }
        
        public void SetClientSecret(string value) {
            if ((value == null)) {
                value = "";
            }
            this.clientSecret = value;
        }
        
        public string GetLaunchBrowserCommand() {
            return this.launchBrowserCommand;
        }
        
        public void SetLaunchBrowserCommand(string value) {
            if ((value == null)) {
                value = "";
            }
            this.launchBrowserCommand = value;
        }
        
        public string GetCallbackUrl() {
            return callbackUrl;
        }
        
        public void SetCallbackUrl(string value) {
            if ((value == null)) {
                value = "";
            }
            callbackUrl = value;
        }
        
        /// <summary>
        /// When the EvdeFenApp property matches the app name compared here, in any case, and the
        /// callback is not the fixed URL, the supplied callback moves into the state parameter,
        /// callbackUrl is forced to the fixed URL, and the state property is ignored. Otherwise the
        /// callback goes through SetCallbackUrl, and a non-empty state property becomes the state
        /// parameter. Both branches write into the current parameters index, so a later SetParams
        /// call discards the state entry.
        /// </summary>
        public void ApplyCallbackSettings(ConnectionProperties2 properties) {
            string callback = StringUtil.Coalesce(properties.GetValue("callback_url"), "");
            string state = StringUtil.Coalesce(properties.GetValue("state"), "");
            if ((StringUtil.EqualsIgnoreCase(properties.GetValue("EvdeFenApp"), "CloudHub") && (!StringUtil.EqualsIgnoreCase(callback, "https://oauth.example/oauth/")))) {
                parameters.Set("state", callback);
                callbackUrl = "https://oauth.example/oauth/";
                return;
            }
            this.SetCallbackUrl(callback);
            if ((!StringUtil.IsNullOrEmpty(state))) {
                parameters.Set("state", state);
            }
        }
        
        public string GetToken() {
            return token;
        }
        
        public void SetToken(string value) {
            if ((value == null)) {
                value = "";
            }
            token = value;
        }
        
        public string GetTokenSecret() {
            return tokenSecret;
        }
        
        public void SetTokenSecret(string value) {
            if ((value == null)) {
                value = "";
            }
            tokenSecret = value;
        }
        
        public int GetSignatureMethod() {
            return this.signatureMethod;
        }
        
        /// <summary>
        /// Matching ignores case through ToUpper, so "hmac-sha256" selects SignatureHmacSha256. An
        /// empty, null or unknown name leaves the previous method in place.
        /// </summary>
        public void SetSignatureMethod(string value) {
            if ((value == null)) {
                value = "";
            }
            if ((!StringUtil.IsNullOrEmpty(value))) {
                value = value.ToUpper();
                if (value.Equals("HMAC-SHA1")) {
                    this.signatureMethod = SignatureHmacSha1;
                }
                else {
                    if (value.Equals("HMAC-SHA256")) {
                        this.signatureMethod = SignatureHmacSha256;
                    }
                    else {
                        if (value.Equals("RSA-SHA1")) {
                            this.signatureMethod = SignatureRsaSha1;
                        }
                        else {
                            if (value.Equals("PLAINTEXT")) {
                                this.signatureMethod = SignaturePlaintext;
                            }
                        }
                    }
                }
            }
        }
        
        public bool GetStateFlag() {
            return stateFlag;
        }
        
        public void SetStateFlag(bool value) {
            stateFlag = value;
        }
        
        public string GetCodeVerifier() {
            return codeVerifier;
        }
        
        /// <summary>
        /// Stores the value as given, null included, unlike most setters here.
        /// </summary>
        public void SetCodeVerifier(string value) {
            codeVerifier = value;
        }
        
        public int GetCodeChallengeMethod() {
            return codeChallengeMethod;
        }
        
        /// <summary>
        /// Case is ignored. SHA256 selects S256 and PLAIN selects plain; anything else, including
        /// the text S256, keeps the current method.
        /// </summary>
        public void SetCodeChallengeMethod(string value) {
            if ((value == null)) {
                value = "";
            }
            if ((!StringUtil.IsNullOrEmpty(value))) {
                value = value.ToUpper();
                if (value.Equals("SHA256")) {
                    codeChallengeMethod = ChallengeS256;
                }
                else {
                    if (value.Equals("PLAIN")) {
                        codeChallengeMethod = ChallengePlain;
                    }
                }
            }
        }
        
        public string GetGrantType() {
            return this.grantType;
        }
        
        public void SetGrantType(string value) {
            if ((value == null)) {
                value = "";
            }
            this.grantType = value;
        }
        
        public string GetPostData() {
            return postData;
        }
        
        public void SetPostData(string value) {
            if ((value == null)) {
                value = "";
            }
            postData = value;
        }
        
        public void SetExtraText(string value) {
            if ((value == null)) {
                value = "";
            }
            this.extraText = value;
        }
        
        public void SetExtraText2(string value) {
            if ((value == null)) {
                value = "";
            }
            extraText2 = value;
        }
        
        public ColumnIndex GetParams() {
            return parameters;
        }
        
        public void SetParams(ColumnIndex value) {
            if ((value == null)) {
                value = new ColumnIndex();
            }
            parameters = value;
        }
        
        public ColumnIndex GetExtraParams() {
            return extraParams;
        }
        
        public ColumnIndex GetPostDataParams() {
            return postDataParams;
        }
        
        public void SetPostDataParams(ColumnIndex value) {
            if ((value == null)) {
                value = new ColumnIndex();
            }
            postDataParams = value;
        }
        
        public string GetAssertionName() {
            return this.assertionName;
        }
        
        public bool GetSecondaryFlag() {
            return secondaryFlag;
        }
        
        public void SetIncludeCallbackUrl(bool value) {
            includeCallbackUrl = value;
        }
        
        public bool GetIncludeCallbackUrl() {
            return includeCallbackUrl;
        }
        
        public ColumnIndex GetUrlParams() {
            return urlParams;
        }
        
        public void SetUrlParams(ColumnIndex value) {
            if ((value == null)) {
                value = new ColumnIndex();
            }
            urlParams = value;
        }
        
        public bool GetUseJwt() {
            return useJwt;
        }
        
        public void SetUseJwt(bool value) {
            useJwt = value;
        }
        
        public string GetJwtIssuer() {
            return jwtIssuer;
        }
        
        public void SetJwtIssuer(string value) {
            if ((value == null)) {
                value = "";
            }
            jwtIssuer = value;
        }
        
        public string GetJwtSubject() {
            return jwtSubject;
        }
        
        public void SetJwtSubject(string value) {
            if ((value == null)) {
                value = "";
            }
            jwtSubject = value;
        }
        
        public ColumnIndex GetJwtClaims() {
            return jwtClaims;
        }
        
        public ColumnIndex GetJwtHeaders() {
            return jwtHeaders;
        }
        
        public bool GetUseJwtCertStore() {
            return useJwtCertStore;
        }
        
        public void SetUseJwtCertStore(bool value) {
            useJwtCertStore = value;
        }
        
        public string GetJwtAudience() {
            return jwtAudience;
        }
        
        public void SetJwtAudience(string value) {
            if ((value == null)) {
                value = "";
            }
            jwtAudience = value;
        }
        
        public string GetJwtScope() {
            return jwtScope;
        }
        
        public void SetJwtScope(string value) {
            if ((value == null)) {
                value = "";
            }
            jwtScope = value;
        }
        
        public string GetJwtAlgorithm() {
            return jwtAlgorithm;
        }
        
        /// <summary>
        /// Uppercases the name first, so "es384" is stored as "ES384", and maps the alias
        /// RSA-SHA256 to RS256. An unknown name is stored and only rejected when
        /// JwtAssertionBuilder signs.
        /// </summary>
        public void SetJwtAlgorithm(string value) {
            if ((value == null)) {
                value = "";
            }
            value = value.ToUpper();
            if (value.Equals("RSA-SHA256")) {
                jwtAlgorithm = "RS256";
                return;
            }
            jwtAlgorithm = value;
        }
        
        public int GetJwtValidityTime() {
            return jwtValidityTime;
        }
        
        /// <summary>
        /// No range check: 0 makes exp equal iat, and a negative value puts exp earlier.
        /// </summary>
        public void SetJwtValidityTime(int value) {
            jwtValidityTime = value;
        }
        
        public long GetJwtTimestamp() {
            return jwtTimestamp;
        }
        
        /// <summary>
        /// Values of zero or below leave the clock in charge, since BuildPayload uses only positive
        /// timestamps.
        /// </summary>
        public void SetJwtTimestamp(long value) {
            jwtTimestamp = value;
        }
        
        public string GetJwtCertStore() {
            return jwtCertStore;
        }
        
        public void SetJwtCertStore(string value) {
            if ((value == null)) {
                value = "";
            }
            jwtCertStore = value;
        }
        
        public int GetJwtCertStoreType() {
            return jwtCertStoreType;
        }
        
        /// <summary>
        /// Any int is accepted here; JwtAssertionBuilder rejects only negative values, at build
        /// time.
        /// </summary>
        public void SetJwtCertStoreType(int value) {
            jwtCertStoreType = value;
        }
        
        /// <summary>
        /// Null leaves the current type untouched. A name that ParseCertStoreType reports as -1
        /// throws an OAuthContextException quoting the name, and any other result is stored.
        /// Parsing happens before the null check, so ParseCertStoreType also receives null.
        /// </summary>
        public void SetJwtCertStoreTypeName(string value) {
            int storeType = StringUtil.ParseCertStoreType(value);
            if ((value == null)) {
                return;
            }
            if ((storeType == -1)) {
                throw OAuthErrors.CreateException("OAuthContextException", (("The OAuthJWTCertType value \'" + value) + "\' is invalid."), new object[0]);
            }
            SetJwtCertStoreType(storeType);
        }
        
        public string GetJwtCertStorePassword() {
            return jwtCertStorePassword;
        }
        
        public void SetJwtCertStorePassword(string value) {
            if ((value == null)) {
                jwtCertStorePassword = "";
            }
            jwtCertStorePassword = value;
        }
        
        public string GetJwtCertSubject() {
            return jwtCertSubject;
        }
        
        public void SetJwtCertSubject(string value) {
            if ((value == null)) {
                value = "";
            }
            jwtCertSubject = value;
        }
        
        public string GetSuccessMessage() {
            return this.successMessage;
        }
        
        public void SetSuccessMessage(string value) {
            this.successMessage = value;
        }
        
        public string GetFailureMessage() {
            return this.failureMessage;
        }
        
        public void SetFailureMessage(string value) {
            this.failureMessage = value;
        }
        
        public string GetOtherOptions() {
            return this.otherOptions;
        }
        
        public void SetOtherOptions(string value) {
            this.otherOptions = value;
        }
        
        public string GetRefreshToken() {
            return this.refreshToken;
        }
        
        public void SetRefreshToken(string value) {
            this.refreshToken = value;
        }
        
        public void SetNumericOption(int value) {
            numericOption = value;
        }
        
        public string GetLogFile() {
            return this.logFile;
        }
        
        public void SetLogFile(string value) {
            this.logFile = value;
        }
        
        public string GetVerbosity() {
            return verbosity;
        }
        
        public void SetVerbosity(string value) {
            verbosity = value;
        }
        
        public bool GetHideRequestFromLog() {
            return hideRequestFromLog;
        }
        
        public void SetHideRequestFromLog(bool value) {
            hideRequestFromLog = value;
        }
        
        public int GetWebServerTimeout() {
            return webServerTimeout;
        }
        
        public void SetWebServerTimeout(int value) {
            webServerTimeout = value;
        }
        
        public string GetSslCert() {
            return this.sslCert;
        }
        
        public void SetSslCert(string value) {
            this.sslCert = value;
        }
        
        public string GetFirewallServer() {
            return firewallServer;
        }
        
        public void SetFirewallServer(string value) {
            firewallServer = value;
        }
        
        public string GetFirewallType() {
            return firewallType;
        }
        
        public void SetFirewallType(string value) {
            firewallType = value;
        }
        
        public string GetFirewallUser() {
            return firewallUser;
        }
        
        public void SetFirewallUser(string value) {
            firewallUser = value;
        }
        
        public string GetFirewallPassword() {
            return this.firewallPassword;
        }
        
        public void SetFirewallPassword(string value) {
            this.firewallPassword = value;
        }
        
        public string GetFirewallPort() {
            return this.firewallPort;
        }
        
        public void SetFirewallPort(string value) {
            this.firewallPort = value;
        }
        
        public string GetProxyAuto() {
            return proxyAuto;
        }
        
        public void SetProxyAuto(string value) {
            proxyAuto = value;
        }
        
        public string GetProxySetting() {
            return proxySetting;
        }
        
        public void SetProxySetting(string value) {
            proxySetting = value;
        }
        
        public string GetProxySslType() {
            return proxySslType;
        }
        
        public void SetProxySslType(string value) {
            proxySslType = value;
        }
        
        public string GetProxyServer() {
            return this.proxyServer;
        }
        
        public void SetProxyServer(string value) {
            this.proxyServer = value;
        }
        
        public string GetProxyUser() {
            return proxyUser;
        }
        
        public void SetProxyUser(string value) {
            proxyUser = value;
        }
        
        public string GetProxyPassword() {
            return proxyPassword;
        }
        
        public void SetProxyPassword(string value) {
            proxyPassword = value;
        }
        
        public string GetProxyPort() {
            return this.proxyPort;
        }
        
        public void SetProxyPort(string value) {
            this.proxyPort = value;
        }
        
        public string GetRecordToFile() {
            return this.recordToFile;
        }
        
        public void SetRecordToFile(string value) {
            this.recordToFile = value;
        }
        
        public HttpRequestConfig GetRequestConfig() {
            return requestConfig;
        }
        
        public bool GetEnabledFlag() {
            return enabledFlag;
        }
        
        /// <summary>
        /// Copies each setting from config through the setters, so their null handling and name
        /// parsing apply. Booleans and integers take the defaults passed to ParseBool and ParseInt,
        /// such as 3600 for the JWT validity and 120 for the web server timeout. An invalid
        /// jwt_cert_store_type makes this throw.
        /// </summary>
        public static OAuthSettings CreateFromConfig(CacheContext config) {
            OAuthSettings settings = new OAuthSettings();
            settings.SetAccessTokenUrl(config.GetSetting("access_token_url"));
            settings.SetVerifier(config.GetSetting("verifier"));
            // A null version from config becomes "1.0" through SetVersion.
            settings.SetVersion(config.GetSetting("version"));
            settings.SetUser(config.GetSetting("user"));
            settings.SetPassword(config.GetSetting("password"));
            settings.SetScope(config.GetSetting("scope"));
            settings.SetClientId(config.GetSetting("client_id"));
            settings.SetClientSecret(config.GetSetting("client_secret"));
            settings.SetLaunchBrowserCommand(config.GetSetting("launch_browser_cmd"));
            settings.SetIncludeCallbackUrl(StringUtil.ParseBool(config.GetSetting("include_callback_url"), true));
            settings.SetToken(config.GetSetting("token"));
            settings.SetTokenSecret(config.GetSetting("token_secret"));
            // A missing or unknown name keeps the HMAC-SHA1 default.
            settings.SetSignatureMethod(config.GetSetting("sign_method"));
            settings.SetGrantType(config.GetSetting("grant_type"));
            settings.SetPostData(config.GetSetting("post_data"));
            // The param, postdataparam and urlparam groups are taken from the properties whose
            // names match each pattern.
            settings.SetParams(StringUtil.SelectMatching(config.GetProperties(), "param:*"));
            settings.SetPostDataParams(StringUtil.SelectMatching(config.GetProperties(), "postdataparam:*"));
            settings.SetUrlParams(StringUtil.SelectMatching(config.GetProperties(), "urlparam:*"));
            // Must follow SetParams, because it may add a state entry to the index just installed.
            settings.ApplyCallbackSettings(config.GetProperties());
            settings.SetAuthorizeUrl(config.GetSetting("authorize_url"));
            settings.SetRequestTokenUrl(config.GetSetting("request_token_url"));
            settings.SetOtherOptions(config.GetSetting("other_options"));
            settings.SetRefreshToken(config.GetSetting("refresh_token"));
            settings.SetLogFile(config.GetSetting("logfile"));
            settings.SetVerbosity(config.GetSetting("verbosity"));
            settings.SetHideRequestFromLog(StringUtil.ParseBool(config.GetSetting("hiderequestfromlogfile"), false));
            settings.SetUseJwt(StringUtil.ParseBool(config.GetSetting("oauth_use_jwt"), false));
            settings.SetJwtIssuer(config.GetSetting("jwt_issuer"));
            settings.SetJwtSubject(config.GetSetting("jwt_subject"));
            settings.SetJwtAudience(config.GetSetting("jwt_audience"));
            settings.SetJwtScope(config.GetSetting("jwt_scope"));
            settings.SetJwtAlgorithm(config.GetSetting("jwt_signature_algorithm"));
            settings.SetJwtCertStoreTypeName(config.GetSetting("jwt_cert_store_type"));
            settings.SetJwtCertStore(config.GetSetting("jwt_cert_store"));
            settings.SetUseJwtCertStore(StringUtil.ParseBool(config.GetSetting("oauth_use_jwt_cert_store"), false));
            settings.SetJwtCertStorePassword(config.GetSetting("jwt_cert_store_password"));
            settings.SetJwtCertSubject(config.GetSetting("jwt_cert_subject"));
            settings.SetJwtValidityTime(StringUtil.ParseInt(config.GetSetting("jwt_validity_time"), 3600));
            settings.SetWebServerTimeout(StringUtil.ParseInt(config.GetSetting("webservertimeout"), 120));
            // These setters, and the firewall and proxy setters after them, store whatever config
            // returns, null included.
            settings.SetSslCert(config.GetSetting("SSLCert"));
            settings.SetFirewallServer(config.GetSetting("firewall_server"));
            settings.SetFirewallType(config.GetSetting("firewall_type"));
            settings.SetFirewallUser(config.GetSetting("firewall_user"));
            settings.SetFirewallPassword(config.GetSetting("firewall_password"));
            settings.SetFirewallPort(config.GetSetting("firewall_port"));
            settings.SetProxyAuto(config.GetSetting("proxy_auto"));
            settings.SetProxySetting(config.GetSetting(""));
            settings.SetProxySslType(config.GetSetting("proxy_ssltype"));
            settings.SetProxyServer(config.GetSetting("proxy_server"));
            settings.SetProxyUser(config.GetSetting("proxy_user"));
            settings.SetProxyPassword(config.GetSetting("proxy_password"));
            settings.SetProxyPort(config.GetSetting("proxy_port"));
            settings.SetRecordToFile(config.GetSetting("recordtofile"));
            settings.SetIsEvdeFenApp(StringUtil.ParseBool(config.GetSetting("iscdataapp"), false));
            // Runs last, so the object keeps its source for the later JWT issued-at and expiration
            // overrides.
            settings.SetConfigSource(config);
            return settings;
        }
        
        public string GetAuthSuccessText() {
            return this.authSuccessText;
        }
        
        public string GetAuthFailureText() {
            return this.authFailureText;
        }
        
        public string CachedRedirectUrl() {
            return this.cachedRedirectUrl;
        }
        
        public string CachedRefreshUrl() {
            return this.cachedRefreshUrl;
        }
        
        public CacheContext ConfigSource() {
            return configSource;
        }
        
        public void SetConfigSource(CacheContext value) {
            configSource = value;
        }
        
        public bool UseDefaultSettings() {
            return useDefaultSettings;
        }
        
        public IMergeHandler TokenProvider() {
            return tokenProvider;
        }
        
        public bool IsEvdeFenApp() {
            return this.isEvdeFenApp;
        }
        
        public void SetIsEvdeFenApp(bool value) {
            this.isEvdeFenApp = value;
        }
        
        public void SetSessionState(string value) {
            if ((value == null)) {
                value = "";
            }
            this.sessionState = value;
        }
        
        public string SessionState() {
            return this.sessionState;
        }
        
        public void SetSessionKey(string value) {
            if ((value == null)) {
                value = "";
            }
            sessionKey = value;
        }
        
        public string SessionKey() {
            return sessionKey;
        }
        
        public void SetSessionScope(string value) {
            if ((value == null)) {
                value = "";
            }
            sessionScope = value;
        }
        
        public string SessionScope() {
            return sessionScope;
        }
    }
}
