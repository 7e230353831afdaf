namespace DataAccess
{
	/// <summary>
	/// OAuthSettings' values under the names that OAuthFlow and the Google procedures call, one line each; each is
	/// paired by 087's twin OAuthHelper (the same steps over OAuthContext's readable getters, in the same order) or by
	/// 090's twin of the Google procedures (QoF.cs: OAuthAccessTokenExecutor, OAuthAuthorizationUrlHelper, GetOAuthAuthorizationUrl).
	/// </summary>
	partial class OAuthSettings
	{
		// The PKCE flag: 090's IsActive(true) / IsActive() beside PkceMethod("SHA256"); 087's EnableFlag, at the place of StateFlag.
		public void mx(bool value) => SetStateFlag(value);
		public bool UsePkce() => GetStateFlag();
		// The PKCE verifier read back: 090's ExtraData() (context.SetOutput("pkceverifier", ...)), set by mR.
		public string mg() => GetCodeVerifier();
		// The response type "code" or "implicit": 090's GrantType(...) at the same step.
		public void mU(string value) => SetGrantType(value);
		// The request's extra parameters, then the token answer's: 090's TokenParams() at both places; OAuthFlow sends ExtraParameters()
		// with each request (ApplyExtraParameters) and puts the answer's parameters there (RequestToken, isUpdate).
		public ColumnIndex mC() => ExtraParameters();
		// 090's HideRequestFromLog(true).
		public void xh(bool value) => SetHideRequestFromLog(value);
		// 090's JwtCertStore(context.GetInput("jwt_cert_store")).
		public void xR(string value) => SetJwtCertStore(value);
		// The scopes shown when no token came: 090's settings.JwtScope() in the same message.
		public string xR() => GetJwtScope();
		// OtherOptions: 087 passes GetOtherOptions() where OAuthFlow passes AuthScheme(), then reads "useBasicAuthToGetToken" etc. from it.
		public string AuthScheme() => GetOtherOptions();
		// 087's BuildAuthorizationUrl(GetAuthorizeUrl(), GetUrlParams()).
		public ColumnIndex AuthorizationParameters() => GetUrlParams();
		// 087's SetIncludeClientCredentials(context.IsSecure()), IsSecure at SecondaryFlag's place.
		public bool SendClientCredentials() => GetSecondaryFlag();
		// 087's SetAssertionParameter(context.GetJwtAssertionName()).
		public string AssertionType() => GetAssertionName();
		// 087's SetUseJwtBearer(GetUseJwt()) and SetSendAssertion(GetUseJwtCertStore()).
		public bool UseJwtBearer() => GetUseJwt();
		public bool UseAssertion() => GetUseJwtCertStore();
		// 090's twin tests S3 on settings.JwtCertStore() and downloads the key from there.
		public string PrivateKeyLocation() => GetJwtCertStore();
		// 090's twin stores the downloaded key as the cert store (JwtCertStore(EncodeBytes(bytes))); OAuthFlow hands the bytes to the builder and stores "".
		public void SetPrivateKey(byte[] value) => SetJwtCertStore(value == null ? null : StringUtil2.xR(value));
		// 087's RequestAccessToken(..., GetPostDataParams()), the third parameter list.
		public ColumnIndex RequestParameters() => GetPostDataParams();
		// 087's SetConfigValue("proxy_authscheme", GetProxyMode()), ProxyMode at ProxySetting's place.
		public string ProxyAuthScheme() => GetProxySetting();
		// OAuthClient's grantTypeIncluded defaults to true, as EnabledFlag, the settings' one other flag set true and read by no one else.
		public bool GrantTypeIncluded() => GetEnabledFlag();
	}
}
