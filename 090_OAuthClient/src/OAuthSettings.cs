using System;

namespace OAuthClient
{
	/// <summary>
	/// The settings of an OAuth sign-in (held by no part of 090; it has 22 callers, and its readable twin is 088's
	/// OAuthSettings: the same fields, defaults and configuration names): each value is read by its name and set by the
	/// same name with a value. CreateFromContext reads them from a script's inputs, CreateFromItem from an item's
	/// attributes, under 088's names (access_token_url, client_id, callback_url, grant_type, jwt_*, proxy_*, firewall_*,
	/// ...); the "param:*", "postdataparam:*" and "urlparam:*" inputs or attributes fill the token, post-data and URL
	/// parameters. The rest (the response of a token request, the state of a flow) is set by the flow as it runs.
	/// </summary>
	internal sealed partial class OAuthSettings
	{
		private string accessTokenUrl = "";

		public string AccessTokenUrl() { return this.accessTokenUrl; }

		public void AccessTokenUrl(string value) { this.accessTokenUrl = value ?? ""; }

		private string requestTokenUrl = "";

		public string RequestTokenUrl() { return this.requestTokenUrl; }

		public void RequestTokenUrl(string value) { this.requestTokenUrl = value ?? ""; }

		private string authorizeUrl = "";

		public string AuthorizeUrl() { return this.authorizeUrl; }

		public void AuthorizeUrl(string value) { this.authorizeUrl = value ?? ""; }

		private string verifier = "";

		public string Verifier() { return this.verifier; }

		public void Verifier(string value) { this.verifier = value ?? ""; }

		private string _version = "1.0";

		public string Version() { return this._version; }

		public void Version(string value) { this._version = value ?? ""; }

		private string _user = "";

		public string User() { return this._user; }

		public void User(string value) { this._user = value ?? ""; }

		private string _password = "";

		public string Password() { return this._password; }

		public void Password(string value) { this._password = value ?? ""; }

		private string _scope = "";

		public string Scope() { return this._scope; }

		public void Scope(string value) { this._scope = value ?? ""; }

		private string clientId = "";

		public string ClientId() { return this.clientId; }

		public void ClientId(string value) { this.clientId = value ?? ""; }

		private string clientSecret = "";

		public string ClientSecret() { return this.clientSecret; }

		public void ClientSecret(string value) { this.clientSecret = value ?? ""; }

		private string launchBrowserCommand = "";

		public string LaunchBrowserCommand() { return this.launchBrowserCommand; }

		public void LaunchBrowserCommand(string value) { this.launchBrowserCommand = value ?? ""; }

		private string callbackUrl = "";

		public string CallbackUrl() { return this.callbackUrl; }

		public void CallbackUrl(string value) { this.callbackUrl = value ?? ""; }

		private string _token = "";

		public string Token() { return this._token; }

		public void Token(string value) { this._token = value ?? ""; }

		private string tokenSecret = "";

		public string TokenSecret() { return this.tokenSecret; }

		public void TokenSecret(string value) { this.tokenSecret = value ?? ""; }

		private string signatureMethod = "HMAC-SHA1";

		public string SignatureMethod() { return this.signatureMethod; }

		public void SignatureMethod(string value) { this.signatureMethod = value ?? ""; }

		private string grantType = "";

		public string GrantType() { return this.grantType; }

		public void GrantType(string value) { this.grantType = value ?? ""; }

		private string postData = "";

		public string PostData() { return this.postData; }

		public void PostData(string value) { this.postData = value ?? ""; }

		private string otherOptions = "";

		public string OtherOptions() { return this.otherOptions; }

		public void OtherOptions(string value) { this.otherOptions = value ?? ""; }

		private string refreshToken = "";

		public string RefreshToken() { return this.refreshToken; }

		public void RefreshToken(string value) { this.refreshToken = value ?? ""; }

		private string logFile = "";

		public string LogFile() { return this.logFile; }

		public void LogFile(string value) { this.logFile = value ?? ""; }

		private string verbosity = "";

		public string Verbosity() { return this.verbosity; }

		public void Verbosity(string value) { this.verbosity = value ?? ""; }

		private string jwtIssuer = "";

		public string JwtIssuer() { return this.jwtIssuer; }

		public void JwtIssuer(string value) { this.jwtIssuer = value ?? ""; }

		private string jwtSubject = "";

		public string JwtSubject() { return this.jwtSubject; }

		public void JwtSubject(string value) { this.jwtSubject = value ?? ""; }

		private string jwtAudience = "";

		public string JwtAudience() { return this.jwtAudience; }

		public void JwtAudience(string value) { this.jwtAudience = value ?? ""; }

		private string jwtScope = "";

		public string JwtScope() { return this.jwtScope; }

		public void JwtScope(string value) { this.jwtScope = value ?? ""; }

		private string jwtSignatureAlgorithm = "";

		public string JwtSignatureAlgorithm() { return this.jwtSignatureAlgorithm; }

		public void JwtSignatureAlgorithm(string value) { this.jwtSignatureAlgorithm = value ?? ""; }

		private string jwtCertStore = "";

		public string JwtCertStore() { return this.jwtCertStore; }

		public void JwtCertStore(string value) { this.jwtCertStore = value ?? ""; }

		private string jwtCertStorePassword = "";

		public string JwtCertStorePassword() { return this.jwtCertStorePassword; }

		public void JwtCertStorePassword(string value) { this.jwtCertStorePassword = value ?? ""; }

		private string jwtCertSubject = "";

		public string JwtCertSubject() { return this.jwtCertSubject; }

		public void JwtCertSubject(string value) { this.jwtCertSubject = value ?? ""; }

		private string jwtAssertionName = "";

		public string JwtAssertionName() { return this.jwtAssertionName; }

		public void JwtAssertionName(string value) { this.jwtAssertionName = value ?? ""; }

		private string sslCert = "";

		public string SslCert() { return this.sslCert; }

		public void SslCert(string value) { this.sslCert = value ?? ""; }

		private string firewallServer = "";

		public string FirewallServer() { return this.firewallServer; }

		public void FirewallServer(string value) { this.firewallServer = value ?? ""; }

		private string firewallType = "";

		public string FirewallType() { return this.firewallType; }

		public void FirewallType(string value) { this.firewallType = value ?? ""; }

		private string firewallUser = "";

		public string FirewallUser() { return this.firewallUser; }

		public void FirewallUser(string value) { this.firewallUser = value ?? ""; }

		private string firewallPassword = "";

		public string FirewallPassword() { return this.firewallPassword; }

		public void FirewallPassword(string value) { this.firewallPassword = value ?? ""; }

		private string firewallPort = "";

		public string FirewallPort() { return this.firewallPort; }

		public void FirewallPort(string value) { this.firewallPort = value ?? ""; }

		private string proxyAuto = "";

		public string ProxyAuto() { return this.proxyAuto; }

		public void ProxyAuto(string value) { this.proxyAuto = value ?? ""; }

		private string proxyAuthScheme = "";

		public string ProxyAuthScheme() { return this.proxyAuthScheme; }

		public void ProxyAuthScheme(string value) { this.proxyAuthScheme = value ?? ""; }

		private string proxySslType = "";

		public string ProxySslType() { return this.proxySslType; }

		public void ProxySslType(string value) { this.proxySslType = value ?? ""; }

		private string proxyServer = "";

		public string ProxyServer() { return this.proxyServer; }

		public void ProxyServer(string value) { this.proxyServer = value ?? ""; }

		private string proxyUser = "";

		public string ProxyUser() { return this.proxyUser; }

		public void ProxyUser(string value) { this.proxyUser = value ?? ""; }

		private string proxyPassword = "";

		public string ProxyPassword() { return this.proxyPassword; }

		public void ProxyPassword(string value) { this.proxyPassword = value ?? ""; }

		private string proxyPort = "";

		public string ProxyPort() { return this.proxyPort; }

		public void ProxyPort(string value) { this.proxyPort = value ?? ""; }

		private string recordToFile = "";

		public string RecordToFile() { return this.recordToFile; }

		public void RecordToFile(string value) { this.recordToFile = value ?? ""; }

		private string successMessage = "OAuth Authorization Successful!";

		public string SuccessMessage() { return this.successMessage; }

		public void SuccessMessage(string value) { this.successMessage = value ?? ""; }

		private string failureMessage = "OAuth Authorization Failed!";

		public string FailureMessage() { return this.failureMessage; }

		public void FailureMessage(string value) { this.failureMessage = value ?? ""; }

		private string extraData = "";

		public string ExtraData() { return this.extraData; }

		public void ExtraData(string value) { this.extraData = value ?? ""; }

		private string storedValue = "";

		public string StoredValue() { return this.storedValue; }

		public void StoredValue(string value) { this.storedValue = value ?? ""; }

		private string pendingValue = "";

		public string PendingValue() { return this.pendingValue; }

		public void PendingValue(string value) { this.pendingValue = value ?? ""; }

		private string sessionKey = "";

		public string SessionKey() { return this.sessionKey; }

		public void SessionKey(string value) { this.sessionKey = value ?? ""; }

		private string responseBody = "";

		public string ResponseBody() { return this.responseBody; }

		public void ResponseBody(string value) { this.responseBody = value ?? ""; }

		private string responseText = "";

		public string ResponseText() { return this.responseText; }

		public void ResponseText(string value) { this.responseText = value ?? ""; }

		private string responseData = "";

		public string ResponseData() { return this.responseData; }

		public void ResponseData(string value) { this.responseData = value ?? ""; }

		private string rawResponse = "";

		public string RawResponse() { return this.rawResponse; }

		public void RawResponse(string value) { this.rawResponse = value ?? ""; }

		private string rawData = "";

		public string RawData() { return this.rawData; }

		public void RawData(string value) { this.rawData = value ?? ""; }

		private string errorMessage = "";

		public string ErrorMessage() { return this.errorMessage; }

		public void ErrorMessage(string value) { this.errorMessage = value ?? ""; }

		private string responseHeaders = "";

		public string ResponseHeaders() { return this.responseHeaders; }

		public void ResponseHeaders(string value) { this.responseHeaders = value ?? ""; }

		private string customData = "";

		public string CustomData() { return this.customData; }

		public void CustomData(string value) { this.customData = value ?? ""; }

		private string extraQuery = "";

		public string ExtraQuery() { return this.extraQuery; }

		public void ExtraQuery(string value) { this.extraQuery = value ?? ""; }

		private string extraHeaders = "";

		public string ExtraHeaders() { return this.extraHeaders; }

		public void ExtraHeaders(string value) { this.extraHeaders = value ?? ""; }

		private string pkceMethod = "";

		public string PkceMethod() { return this.pkceMethod; }

		public void PkceMethod(string value) { this.pkceMethod = value ?? ""; }

		private bool includeCallbackUrl = true;

		public bool IncludeCallbackUrl() { return this.includeCallbackUrl; }

		public void IncludeCallbackUrl(bool value) { this.includeCallbackUrl = value; }

		private bool hideRequestFromLog = false;

		public bool HideRequestFromLog() { return this.hideRequestFromLog; }

		public void HideRequestFromLog(bool value) { this.hideRequestFromLog = value; }

		private bool useJwt = false;

		public bool UseJwt() { return this.useJwt; }

		public void UseJwt(bool value) { this.useJwt = value; }

		private bool useJwtCertStore = false;

		public bool UseJwtCertStore() { return this.useJwtCertStore; }

		public void UseJwtCertStore(bool value) { this.useJwtCertStore = value; }

		private bool isEvdeFenApp = false;

		public bool IsEvdeFenApp() { return this.isEvdeFenApp; }

		public void IsEvdeFenApp(bool value) { this.isEvdeFenApp = value; }

		private bool isActive = false;

		public bool IsActive() { return this.isActive; }

		public void IsActive(bool value) { this.isActive = value; }

		private bool isEnabled = true;

		public bool IsEnabled() { return this.isEnabled; }

		public void IsEnabled(bool value) { this.isEnabled = value; }

		private bool isRefreshing = false;

		public bool IsRefreshing() { return this.isRefreshing; }

		public void IsRefreshing(bool value) { this.isRefreshing = value; }

		private bool isCacheEnabled = false;

		public bool IsCacheEnabled() { return this.isCacheEnabled; }

		public void IsCacheEnabled(bool value) { this.isCacheEnabled = value; }

		private int jwtValidityTime = 3600;

		public int JwtValidityTime() { return this.jwtValidityTime; }

		public void JwtValidityTime(int value) { this.jwtValidityTime = value; }

		private int webServerTimeout = 120;

		public int WebServerTimeout() { return this.webServerTimeout; }

		public void WebServerTimeout(int value) { this.webServerTimeout = value; }

		private int selectedIndex = -1;

		public int SelectedIndex() { return this.selectedIndex; }

		public void SelectedIndex(int value) { this.selectedIndex = value; }

		private long jwtIssuedAt = 0;

		public long JwtIssuedAt() { return this.jwtIssuedAt; }

		public void JwtIssuedAt(long value) { this.jwtIssuedAt = value; }

		private HeaderCollection tokenParams = new HeaderCollection();

		public HeaderCollection TokenParams() { return this.tokenParams; }

		public void TokenParams(HeaderCollection value) { this.tokenParams = value; }

		private HeaderCollection postDataParams = new HeaderCollection();

		public HeaderCollection PostDataParams() { return this.postDataParams; }

		public void PostDataParams(HeaderCollection value) { this.postDataParams = value; }

		private HeaderCollection urlParams = new HeaderCollection();

		public HeaderCollection UrlParams() { return this.urlParams; }

		public void UrlParams(HeaderCollection value) { this.urlParams = value; }

		private HeaderCollection defaultParams = new HeaderCollection();

		public HeaderCollection DefaultParams() { return this.defaultParams; }

		public void DefaultParams(HeaderCollection value) { this.defaultParams = value; }

		private HeaderCollection jwtClaims = new HeaderCollection();

		public HeaderCollection JwtClaims() { return this.jwtClaims; }

		public void JwtClaims(HeaderCollection value) { this.jwtClaims = value; }

		private HeaderCollection jwtHeaders = new HeaderCollection();

		public HeaderCollection JwtHeaders() { return this.jwtHeaders; }

		public void JwtHeaders(HeaderCollection value) { this.jwtHeaders = value; }

		private MelmeTro.MIRORELContext _context = null;

		public MelmeTro.MIRORELContext Context() { return this._context; }

		public void Context(MelmeTro.MIRORELContext value) { this._context = value; }

		private HttpRequestSettings _transport = null;

		public HttpRequestSettings Transport() { return this._transport; }

		public void Transport(HttpRequestSettings value) { this._transport = value; }

		/// <summary>The certificate store type given as a number (JwtCertStoreType also takes its name).</summary>
		public void JwtCertStoreType(int value) { this.jwtCertStoreType = value.ToString(); }

		private string jwtCertStoreType = "";

		public string JwtCertStoreType() { return this.jwtCertStoreType; }

		public void JwtCertStoreType(string value) { this.jwtCertStoreType = value ?? ""; }

		public static OAuthSettings CreateFromContext(MelmeTro.MIRORELContext context)
		{
			OAuthSettings settings = Create(context.GetInput, context.GetInputItem());
			settings.Context(context);
			return settings;
		}

		public static OAuthSettings CreateFromItem(MelmeTro.MIRORELItem item)
		{
			return Create(item.GetAttr, item);
		}

		private static OAuthSettings Create(Func<string, string> read, MelmeTro.MIRORELItem item)
		{
			OAuthSettings settings = new OAuthSettings();
			settings.AccessTokenUrl(read("access_token_url") ?? "");
			settings.RequestTokenUrl(read("request_token_url") ?? "");
			settings.AuthorizeUrl(read("authorize_url") ?? "");
			settings.Verifier(read("verifier") ?? "");
			settings.Version(read("version") ?? "1.0");
			settings.User(read("user") ?? "");
			settings.Password(read("password") ?? "");
			settings.Scope(read("scope") ?? "");
			settings.ClientId(read("client_id") ?? "");
			settings.ClientSecret(read("client_secret") ?? "");
			settings.LaunchBrowserCommand(read("launch_browser_cmd") ?? "");
			settings.CallbackUrl(read("callback_url") ?? "");
			settings.Token(read("token") ?? "");
			settings.TokenSecret(read("token_secret") ?? "");
			settings.SignatureMethod(read("sign_method") ?? "HMAC-SHA1");
			settings.GrantType(read("grant_type") ?? "");
			settings.PostData(read("post_data") ?? "");
			settings.OtherOptions(read("other_options") ?? "");
			settings.RefreshToken(read("refresh_token") ?? "");
			settings.LogFile(read("logfile") ?? "");
			settings.Verbosity(read("verbosity") ?? "");
			settings.JwtIssuer(read("jwt_issuer") ?? "");
			settings.JwtSubject(read("jwt_subject") ?? "");
			settings.JwtAudience(read("jwt_audience") ?? "");
			settings.JwtScope(read("jwt_scope") ?? "");
			settings.JwtSignatureAlgorithm(read("jwt_signature_algorithm") ?? "");
			settings.JwtCertStore(read("jwt_cert_store") ?? "");
			settings.JwtCertStorePassword(read("jwt_cert_store_password") ?? "");
			settings.JwtCertSubject(read("jwt_cert_subject") ?? "");
			settings.SslCert(read("SSLCert") ?? "");
			settings.FirewallServer(read("firewall_server") ?? "");
			settings.FirewallType(read("firewall_type") ?? "");
			settings.FirewallUser(read("firewall_user") ?? "");
			settings.FirewallPassword(read("firewall_password") ?? "");
			settings.FirewallPort(read("firewall_port") ?? "");
			settings.ProxyAuto(read("proxy_auto") ?? "");
			settings.ProxyAuthScheme(read("proxy_authscheme") ?? "");
			settings.ProxySslType(read("proxy_ssltype") ?? "");
			settings.ProxyServer(read("proxy_server") ?? "");
			settings.ProxyUser(read("proxy_user") ?? "");
			settings.ProxyPassword(read("proxy_password") ?? "");
			settings.ProxyPort(read("proxy_port") ?? "");
			settings.RecordToFile(read("recordtofile") ?? "");
			settings.IncludeCallbackUrl(StringUtil2.kd(read("include_callback_url"), true));
			settings.HideRequestFromLog(StringUtil2.kd(read("hiderequestfromlogfile"), false));
			settings.UseJwt(StringUtil2.kd(read("oauth_use_jwt"), false));
			settings.UseJwtCertStore(StringUtil2.kd(read("oauth_use_jwt_cert_store"), false));
			settings.IsEvdeFenApp(StringUtil2.kd(read("iscdataapp"), false));
			settings.JwtValidityTime(StringUtil2.kW(read("jwt_validity_time"), 3600));
			settings.WebServerTimeout(StringUtil2.kW(read("webservertimeout"), 120));
			settings.JwtCertStoreType(read("jwt_cert_store_type") ?? "");
			if (item != null)
			{
				CopyPrefixed(item, "param:", settings.TokenParams());
				CopyPrefixed(item, "postdataparam:", settings.PostDataParams());
				CopyPrefixed(item, "urlparam:", settings.UrlParams());
			}
			return settings;
		}

		/// <summary>The attributes of the item whose names start with the prefix, under their names without it.</summary>
		private static void CopyPrefixed(MelmeTro.MIRORELItem item, string prefix, HeaderCollection target)
		{
			string[] names = item.ListAttrs();
			if (names == null)
			{
				return;
			}
			foreach (string name in names)
			{
				if (name != null && name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.Length > prefix.Length)
				{
					target.t(name.Substring(prefix.Length), item.GetAttr(name));
				}
			}
		}
	}
}
