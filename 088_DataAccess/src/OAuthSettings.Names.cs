namespace DataAccess
{
    /// <summary>
    /// OAuthSettings' values under the names that the OAuth flow (getters without "Get") and the Google procedures
    /// (short setters, each next to the value it sets: the token and authorization endpoints, the verifier, the JWT
    /// issuer, subject, audience, algorithm, scope, ...) use, one line each.
    /// </summary>
    partial class OAuthSettings
    {
        // The callback page's titles, its wait in seconds and whether the redirect_uri goes with the request.
        public string SuccessTitle() => GetSuccessMessage();
        public string FailureTitle() => GetFailureMessage();
        public int Timeout() => GetWebServerTimeout();
        public bool UseRedirectUri() => GetIncludeCallbackUrl();
        public string GrantType() => GetGrantType();
        public string ClientId() => GetClientId();
        public string ClientSecret() => GetClientSecret();
        public string CallbackUrl() => GetCallbackUrl();
        public string Verifier() => GetVerifier();
        public string Scope() => GetScope();
        public string OAuthVersion() => GetVersion();
        public string C() => GetVersion();
        public string RefreshToken() => GetRefreshToken();
        public string xA() => GetRefreshToken();
        public ColumnIndex ExtraParameters() => GetExtraParams();
        public string CodeVerifier() => GetCodeVerifier();
        public string LogFile() => GetLogFile();
        public string Verbosity() => GetVerbosity();
        public bool HideRequestFromLogFile() => GetHideRequestFromLog();
        public int SignatureMethod() => GetSignatureMethod();
        public string Subject() => GetJwtSubject();
        public string Issuer() => GetJwtIssuer();
        public string TokenUrl() => GetAccessTokenUrl();
        public string RequestTokenUrl() => GetRequestTokenUrl();
        public string AuthorizationUrl() => GetAuthorizeUrl();
        public string BrowserCommand() => GetLaunchBrowserCommand();
        public string User() => GetUser();
        public string Password() => GetPassword();
        public string Token() => GetToken();
        public string V() => GetToken();
        public string TokenSecret() => GetTokenSecret();
        public string PostData() => GetPostData();

        public void q(string value) => SetVersion(value);
        public void x(string value) => SetAccessTokenUrl(value);
        public void g(string value) => SetAuthorizeUrl(value);
        public void U(string value) => SetVerifier(value);
        public void xD(string value) => SetRefreshToken(value);
        public void xK(string value) => SetJwtCertStoreTypeName(value);
        public void J(string value) => SetCallbackUrl(value);
        public void mg(string value) => SetCodeChallengeMethod(value);
        public void mR(string value) => SetCodeVerifier(value);
        public void xl(string value) => SetSuccessMessage(value);
        public void xC(string value) => SetFailureMessage(value);
        public void xx(int value) => SetJwtValidityTime(value);
        public void xU(string value) => SetJwtCertStorePassword(value);
        public void xq(string value) => SetJwtCertSubject(value);
        public void mo(string value) => SetJwtSubject(value);
        public void mY(string value) => SetJwtIssuer(value);
        public void mz(string value) => SetJwtAudience(value);
        public void xm(string value) => SetJwtAlgorithm(value);
        public void xN(long value) => SetJwtTimestamp(value);
        public void xt(string value) => SetJwtScope(value);
        public HttpRequestConfig HttpConfig() => GetRequestConfig();
        public string SslCert() => GetSslCert();
        public string FirewallServer() => GetFirewallServer();
        public string FirewallType() => GetFirewallType();
        public string FirewallUser() => GetFirewallUser();
        public string FirewallPassword() => GetFirewallPassword();
        public string FirewallPort() => GetFirewallPort();
        public string ProxyAuto() => GetProxyAuto();
        public string ProxySslType() => GetProxySslType();
        public string ProxyServer() => GetProxyServer();
        public string ProxyUser() => GetProxyUser();
        public string ProxyPassword() => GetProxyPassword();
        public string ProxyPort() => GetProxyPort();
        public string RecordToFile() => GetRecordToFile();
        public ColumnIndex SavedParameters() => GetParams();
        public void SetSavedParameters(ColumnIndex value) => SetParams(value);
    }
}
