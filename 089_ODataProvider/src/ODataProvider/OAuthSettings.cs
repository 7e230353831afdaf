/*
 * Holds OAuth, JWT, proxy and firewall options as private fields, read and written through paired
 * methods of the same name: a one-argument call sets and a no-argument call gets. Most string
 * setters turn null into an empty string, and the list setters turn it into a new empty
 * ArgumentList, so those getters return non-null values. FromSettings and FromConfig each fill a
 * new instance from a key-value source, and the context version also keeps the context for
 * BuildClaims to read overrides from. A few setters translate their input, such as signature
 * method names into codes and JWT algorithm names into short forms.
 */
using System.Security.Cryptography.X509Certificates;


namespace ODataProvider {
internal class OAuthSettings {
private string scopeHint;
private bool oauthUseJwt;
private bool oauthUseJwtCertStore;
private bool isEvdefenApp;
private int jwtCertType;
private long jwtAssertionTime;
/// <summary>
/// Codes assigned by SignatureMethod(string): 0 for HMAC-SHA1, 1 for RSA-SHA1, 2 for PLAINTEXT and
/// 3 for HMAC-SHA256.
/// </summary>
private int signatureMethod;
private bool requiresAuthorization;
/// <summary>
/// Context the settings were read from, set by FromSettings. A non-null value lets BuildClaims take
/// iat and exp from its properties.
/// </summary>
private IStreamContext settingsSource;
private byte[] rawSignature;
private string responseBody;
private string responseUrl;
private string responseText;
private string errorText;
private bool hideRequestFromLogFile;
private bool skipBrowserLaunch;
private RequestConfig requestHandler;
private OAuthConnection connection;
public string AccessTokenUrl2() {
return accessTokenUrl2; 
}
public string AccessTokenUrl() {
return accessTokenUrl; 
}
/// <summary>
/// Null becomes an empty string, as in the other setters built on this pattern, so callers can test
/// the value with Equals or IsNullOrEmpty without a null check.
/// </summary>
public void AccessTokenUrl(string value) {
if (value == null){ 
value = ""; 
} 
accessTokenUrl = value; 
}
public string RequestTokenUrl() {
return requestTokenUrl; 
}
public void RequestTokenUrl(string value) {
if (value == null){ 
value = ""; 
} 
requestTokenUrl = value; 
}
public string AuthorizeUrl() {
return authorizeUrl; 
}
public void AuthorizeUrl(string value) {
if (value == null){ 
value = ""; 
} 
authorizeUrl = value; 
}
public string Verifier() {
return verifier; 
}
public void Verifier(string value) {
if (value == null){ 
value = ""; 
} 
verifier = value; 
}
/// <summary>
/// An explicit response type wins. Otherwise version "1.0" gives "oauth_verifier" and any other
/// version gives "code", so the default 1.0 returns "oauth_verifier" and "2.0" returns "code".
/// </summary>
public string ResponseTypeParameter() {
if (!responseTypeParameter.Equals("")) {
return responseTypeParameter; 
} 
if (oauthVersion.Equals("1.0")) {
return "oauth_verifier"; 
}
return "code"; 
}
public string OAuthVersion() {
return oauthVersion; 
}
/// <summary>
/// Null resets the version to "1.0" rather than to empty, matching the field default that
/// ResponseTypeParameter compares against.
/// </summary>
public void OAuthVersion(string value) {
if (value == null){ 
value = "1.0"; 
} 
oauthVersion = value; 
}
public void User(string value) {
if (value == null){ 
value = ""; 
} 
user = value; 
}
public string User() {
return user; 
}
public void Password(string value) {
if (value == null){ 
value = ""; 
} 
password = value; 
}
public string Password() {
return password; 
}
public void Scope(string value) {
if (value == null){ 
value = ""; 
} 
scope = value; 
}
public string Scope() {
return scope; 
}
public string ClientId() {
return clientId; 
}
public void ClientId(string value) {
if (value == null){ 
value = ""; 
} 
clientId = value; 
}
public string ClientSecret() {
return clientSecret; 
}
public void ClientSecret(string value) {
if (value == null){ 
value = ""; 
} 
clientSecret = value; 
}
public string LaunchBrowserCommand() {
return this.launchBrowserCommand; 
}
public void LaunchBrowserCommand(string value) {
if (value == null){ 
value = ""; 
} 
this.launchBrowserCommand = value; 
}
public string CallbackUrl() {
return callbackUrl; 
}
public void CallbackUrl(string value) {
if (value == null){ 
value = ""; 
} 
callbackUrl = value; 
}
/// <summary>
/// Must run after CustomParameters has installed its list, because both branches may write a
/// "state" entry into it. When the app marker matches and the callback is not already the fixed
/// redirect address, the given callback is carried in "state" and the callback is forced to that
/// address. Otherwise the callback goes through its setter and a non-empty state is added.
/// </summary>
public void ApplyCallbackState(DataRow2 config) {
string callback = StringUtil.IfEmpty(config.Get("callback_url"), ""); 
string state = StringUtil.IfEmpty(config.Get("state"), ""); 
if (StringUtil.Matches(config.Get("EvdeFenApp"), "CloudHub") && !StringUtil.Matches(callback, "https://oauth.provider.example/oauth/")) {
customParameters.Set("state", callback); 
callbackUrl = "https://oauth.provider.example/oauth/";
}
 else {
CallbackUrl(callback); 
if (!StringUtil.IsNullOrEmpty(state)) {
customParameters.Set("state", state);
}
}
}
public string Token() {
return this.token; 
}
public void Token(string value) {
if (value == null){ 
value = ""; 
} 
this.token = value; 
}
public string TokenSecret() {
return tokenSecret; 
}
public void TokenSecret(string value) {
if (value == null){ 
value = ""; 
} 
tokenSecret = value; 
}
public string ScopeHint() {
return this.scopeHint; 
}
/// <summary>
/// Returns the numeric code chosen by the string setter, which is 0 until a name is recognized.
/// </summary>
public int SignatureMethod() {
return signatureMethod; 
}
/// <summary>
/// Null or empty input leaves the current code untouched, and so does an unrecognized name. Names
/// are compared after uppercasing, so "hmac-sha256" sets 3 and "plaintext" sets 2.
/// </summary>
public void SignatureMethod(string value) {
if (value == null){ 
value = ""; 
} 
if (!StringUtil.IsNullOrEmpty(value)) {
value = value.ToUpper(); 
if (value.Equals("HMAC-SHA1")) {
signatureMethod = 0;
} 
else if (value.Equals("HMAC-SHA256")) {
signatureMethod = 3;
} 
else if (value.Equals("RSA-SHA1")) {
signatureMethod = 1;
} 
else if (value.Equals("PLAINTEXT")) {
signatureMethod = 2;
}
}
}
public bool RequiresAuthorization() {
return requiresAuthorization; 
}
public void RequiresAuthorization(bool value) {
requiresAuthorization = value; 
}
public string CodeVerifier() {
return codeVerifier; 
}
public void CodeVerifier(string value) {
codeVerifier = value;
}
/// <summary>
/// Starts at 1, which PkceHelper treats as S256; no method in this class assigns the number.
/// </summary>
public int CodeChallengeMethod() {
return codeChallengeMethod; 
}
public string GrantType() {
return grantType; 
}
public void GrantType(string value) {
if (value == null){ 
value = ""; 
} 
grantType = value; 
}
public string PostData() {
return this.postData; 
}
public void PostData(string value) {
if (value == null){ 
value = ""; 
} 
this.postData = value; 
}
/// <summary>
/// Stores only the text form; CodeChallengeMethod keeps its numeric default.
/// </summary>
public void CodeChallengeMethodText(string value) {
if (value == null){ 
value = ""; 
} 
this.codeChallengeMethodText = value; 
}
public void ResponseBody(string value) {
if (value == null){ 
value = ""; 
} 
responseBodyValue = value; 
}
/// <summary>
/// Holds the param:* entries from the factories plus any state value added by ApplyCallbackState.
/// </summary>
public ArgumentList CustomParameters() {
return customParameters; 
}
/// <summary>
/// Replaces the whole list, so anything added earlier, such as a state entry, is discarded.
/// </summary>
public void CustomParameters(ArgumentList value) {
if (value == null){ 
value = new ArgumentList(); 
} 
customParameters = value; 
}
public ArgumentList UrlParameters() {
return urlParameters; 
}
public ArgumentList PostDataParameters() {
return postDataParameters; 
}
public void PostDataParameters(ArgumentList value) {
if (value == null){ 
value = new ArgumentList(); 
} 
postDataParameters = value; 
}
public void JwtAssertionName(string value) {
jwtAssertionName = value; 
}
public string JwtAssertionName() {
return jwtAssertionName; 
}
public bool SkipBrowserLaunch() {
return skipBrowserLaunch; 
}
/// <summary>
/// Defaults to true, both as a field and as the fallback that both factories pass for
/// include_callback_url.
/// </summary>
public void IncludeCallbackUrl(bool value) {
includeCallbackUrl = value; 
}
public bool IncludeCallbackUrl() {
return includeCallbackUrl; 
}
public ArgumentList UrlParameters2() {
return this.urlParameters2; 
}
public void UrlParameters(ArgumentList value) {
if (value == null) {
value = new ArgumentList(); 
} 
this.urlParameters2 = value; 
}
public string ClaimsText() {
return this.claimsText; 
}
public void ClaimsText(string value) {
if (value == null){ 
value = ""; 
} 
this.claimsText = value; 
}
/// <summary>
/// Only stored here; both factories read it with false as the fallback.
/// </summary>
public bool OAuthUseJwt() {
return oauthUseJwt; 
}
public void OAuthUseJwt(bool value) {
oauthUseJwt = value; 
}
/// <summary>
/// BuildClaims throws when the issuer is empty, so the null-to-empty rule turns an unset issuer
/// into that error.
/// </summary>
public string JwtIssuer() {
return jwtIssuer; 
}
public void JwtIssuer(string value) {
if (value == null){ 
value = ""; 
} 
jwtIssuer = value; 
}
/// <summary>
/// An empty subject leaves sub out of the claims, because AppendProperty skips empty strings.
/// </summary>
public string JwtSubject() {
return jwtSubject; 
}
public void JwtSubject(string value) {
if (value == null){ 
value = ""; 
} 
jwtSubject = value; 
}
/// <summary>
/// These claims are appended after the standard ones; FromConfig builds the list from paired name
/// and value lists.
/// </summary>
public ArgumentList JwtExtraClaims() {
return jwtExtraClaims; 
}
public void JwtExtraClaims(ArgumentList value) {
if (value == null){ 
value = new ArgumentList(); 
} 
jwtExtraClaims = value; 
}
public ArgumentList JwtExtraHeaders() {
return jwtExtraHeaders; 
}
public void JwtExtraHeaders(ArgumentList value) {
if (value == null){ 
value = new ArgumentList(); 
} 
jwtExtraHeaders = value;
}
public bool JwtSignatureAlgorithm2() {
return oauthUseJwtCertStore; 
}
public void OAuthUseJwtCertStore(bool value) {
oauthUseJwtCertStore = value; 
}
/// <summary>
/// The audience and scope are written as the aud and scope claims only when non-empty.
/// </summary>
public string JwtAudience() {
return jwtAudience; 
}
public void JwtAudience(string value) {
if (value == null){ 
value = ""; 
} 
jwtAudience = value; 
}
public string JwtScope() {
return jwtScope; 
}
public void JwtScope(string value) {
if (value == null){ 
value = ""; 
} 
jwtScope = value; 
}
public string JwtSignatureAlgorithm() {
return this.jwtSignatureAlgorithm; 
}
/// <summary>
/// Uppercases the name and rewrites RSA-SHA256 to RS256, so "rsa-sha256" and "rs256" both store
/// RS256, the form JwtAssertionBuilder looks up in its algorithm list. Null becomes empty, which is
/// not in that list.
/// </summary>
public void JwtSignatureAlgorithm(string value) {
if (value == null){ 
value = ""; 
} 
value = value.ToUpper(); 
if (value.Equals("RSA-SHA256")) {
this.jwtSignatureAlgorithm = "RS256";
}
 else {
this.jwtSignatureAlgorithm = value;
}
}
/// <summary>
/// Required for HS256, HS384 and HS512; Build throws when the key is empty for any of them.
/// </summary>
public string JwtSigningKey() {
return jwtSigningKey; 
}
public void JwtSigningKey(string value) {
if (value == null){ 
value = ""; 
}
jwtSigningKey = value; 
}
/// <summary>
/// Seconds added to the issued-at time to get exp.
/// </summary>
public int JwtValidityTime() {
return jwtValidityTime; 
}
public void JwtValidityTime(int value) {
jwtValidityTime = value;
}
/// <summary>
/// A positive value replaces the current time as the issued-at base in BuildClaims.
/// </summary>
public long JwtAssertionTime() {
return jwtAssertionTime; 
}
/// <summary>
/// Build requires this value and JwtCertSubject for the RSA and ECDSA algorithms.
/// </summary>
public string JwtCertStore() {
return jwtCertStore; 
}
public void JwtCertStore(string value) {
if (value == null){ 
value = ""; 
} 
jwtCertStore = value; 
}
/// <summary>
/// Certificate store type code. Build rejects a negative value for RSA and ECDSA signing, and the
/// field starts at 0.
/// </summary>
public int JwtCertType() {
return jwtCertType; 
}
public void JwtCertType(int value) {
jwtCertType = value; 
}
/// <summary>
/// Parses a textual store type and stores its code; an unrecognized value, reported as -1, raises
/// an OAuthContextException naming the value.
/// </summary>
public void JwtCertStoreType(string value) {
int type = StringUtil.ParseCertStoreType(value); 
if (value == null) {
return;
 } 
if (type == -1) {
throw OAuthMessages.CreateError("OAuthContextException", "The OAuthJWTCertType value '" + value + "' is invalid.", new object[0]); 
}
JwtCertType(type); 
}
public string JwtCertStorePassword() {
return jwtCertStorePassword; 
}
/// <summary>
/// An empty password sends both certificate signers down their option-based loading path.
/// </summary>
public void JwtCertStorePassword(string value) {
if (value == null) {
value = ""; 
} 
jwtCertStorePassword = value; 
}
public string JwtCertSubject() {
return jwtCertSubject; 
}
public void JwtCertSubject(string value) {
if (value == null){ 
value = ""; 
} 
jwtCertSubject = value; 
}
/// <summary>
/// These are fixed texts; no method in this class changes them.
/// </summary>
public string SuccessMessage() {
return successMessage; 
}
public string FailureMessage() {
return this.failureMessage; 
}
public string OtherOptions() {
return otherOptions; 
}
/// <summary>
/// OtherOptions and the setters below it, through RecordToFile, store their value as given, null
/// included, unlike the null-to-empty setters above.
/// </summary>
public void OtherOptions(string value) {
otherOptions = value; 
}
public string RefreshToken() {
return refreshToken; 
}
public void RefreshToken(string value) {
refreshToken = value; 
}
public void ErrorCode(int value) {
errorCode = value; 
}
public string LogFile() {
return logFile; 
}
public void LogFile(string value) {
logFile = value; 
}
public string Verbosity() {
return verbosity; 
}
public void Verbosity(string value) {
verbosity = value; 
}
public bool HideRequestFromLogFile() {
return hideRequestFromLogFile; 
}
public void HideRequestFromLogFile(bool value) {
hideRequestFromLogFile = value; 
}
public int WebServerTimeout() {
return webServerTimeout;
}
public void WebServerTimeout(int value) {
webServerTimeout = value; 
}
public string SslCertificate() {
return sslCertificate; 
}
public void SslCertificate(string value) {
sslCertificate = value; 
}
public string FirewallServer() {
return this.firewallServer; 
}
public void FirewallServer(string value) {
this.firewallServer = value; 
}
public string ProxyAuto2() {
return firewallType; 
}
public void FirewallType(string value) {
firewallType = value; 
}
public string FirewallUser() {
return firewallUser; 
}
public void FirewallUser(string value) {
firewallUser = value; 
}
public string FirewallPassword() {
return firewallPassword; 
}
public void FirewallPassword(string value) {
firewallPassword = value; 
}
public string FirewallPort() {
return firewallPort; 
}
public void FirewallPort(string value) {
firewallPort = value; 
}
public string ProxyAuto() {
return proxyAuto; 
}
public void ProxyAuto(string value) {
proxyAuto = value; 
}
public string BlankSetting() {
return this.proxySsl; 
}
public void BlankSetting(string value) {
this.proxySsl = value; 
}
public string ProxySslType() {
return proxySslType; 
}
public void ProxySslType(string value) {
proxySslType = value; 
}
public string ProxyServer() {
return this.proxyServer; 
}
public void ProxyServer(string value) {
this.proxyServer = value; 
}
public string ProxyUser() {
return proxyUser; 
}
public void ProxyUser(string value) {
proxyUser = value; 
}
public string ProxyPassword() {
return proxyPassword; 
}
public void ProxyPassword(string value) {
proxyPassword = value; 
}
public string ProxyPort() {
return proxyPort; 
}
public void ProxyPort(string value) {
proxyPort = value; 
}
public string RecordToFile() {
return recordToFile; 
}
public void RecordToFile(string value) {
recordToFile = value; 
}
public RequestConfig RequestHandler() {
return requestHandler; 
}
public bool UseSsl() {
return useSsl; 
}
/// <summary>
/// Reads options from the context's properties and the prefixed parameter groups from its config.
/// Fallbacks passed to ToBool and ToInt are true for include_callback_url, 3600 for
/// jwt_validity_time and 120 for webservertimeout.
/// </summary>
public static OAuthSettings FromSettings(IStreamContext context) {
OAuthSettings settings = new OAuthSettings();
settings.AccessTokenUrl(context.GetProperty("access_token_url")); 
settings.Verifier(context.GetProperty("verifier")); 
settings.OAuthVersion(context.GetProperty("version")); 
settings.User(context.GetProperty("user")); 
settings.Password(context.GetProperty("password")); 
settings.Scope(context.GetProperty("scope")); 
settings.ClientId(context.GetProperty("client_id")); 
settings.ClientSecret(context.GetProperty("client_secret")); 
settings.LaunchBrowserCommand(context.GetProperty("launch_browser_cmd")); 
settings.IncludeCallbackUrl(StringUtil.ToBool(context.GetProperty("include_callback_url"), true)); 
settings.Token(context.GetProperty("token")); 
settings.TokenSecret(context.GetProperty("token_secret")); 
settings.SignatureMethod(context.GetProperty("sign_method")); 
settings.GrantType(context.GetProperty("grant_type")); 
settings.PostData(context.GetProperty("post_data")); 
settings.CustomParameters(StringUtil.GetMatchingParameters(context.GetConfig(), "param:*")); 
settings.PostDataParameters(StringUtil.GetMatchingParameters(context.GetConfig(), "postdataparam:*")); 
settings.UrlParameters(StringUtil.GetMatchingParameters(context.GetConfig(), "urlparam:*")); 
// The three parameter groups are installed first because this call adds to the custom group.
settings.ApplyCallbackState(context.GetConfig()); 
settings.AuthorizeUrl(context.GetProperty("authorize_url")); 
settings.RequestTokenUrl(context.GetProperty("request_token_url")); 
settings.OtherOptions(context.GetProperty("other_options"));
settings.RefreshToken(context.GetProperty("refresh_token")); 
settings.LogFile(context.GetProperty("logfile")); 
settings.Verbosity(context.GetProperty("verbosity")); 
settings.HideRequestFromLogFile(StringUtil.ToBool(context.GetProperty("hiderequestfromlogfile"), false)); 
settings.OAuthUseJwt(StringUtil.ToBool(context.GetProperty("oauth_use_jwt"), false)); 
settings.JwtIssuer(context.GetProperty("jwt_issuer")); 
settings.JwtSubject(context.GetProperty("jwt_subject")); 
settings.JwtAudience(context.GetProperty("jwt_audience")); 
settings.JwtScope(context.GetProperty("jwt_scope")); 
settings.JwtSignatureAlgorithm(context.GetProperty("jwt_signature_algorithm")); 
settings.JwtSigningKey(context.GetProperty("jwt_signature_key")); 
// An unrecognized store type name throws here, before the remaining settings are read.
settings.JwtCertStoreType(context.GetProperty("jwt_cert_store_type")); 
settings.JwtCertStore(context.GetProperty("jwt_cert_store")); 
settings.OAuthUseJwtCertStore(StringUtil.ToBool(context.GetProperty("oauth_use_jwt_cert_store"), false)); 
settings.JwtCertStorePassword(context.GetProperty("jwt_cert_store_password")); 
settings.JwtCertSubject(context.GetProperty("jwt_cert_subject")); 
settings.JwtValidityTime(StringUtil.ToInt(context.GetProperty("jwt_validity_time"), 3600)); 
settings.WebServerTimeout(StringUtil.ToInt(context.GetProperty("webservertimeout"), 120)); 
settings.SslCertificate(context.GetProperty("SSLCert")); 
settings.FirewallServer(context.GetProperty("firewall_server")); 
settings.FirewallType(context.GetProperty("firewall_type")); 
settings.FirewallUser(context.GetProperty("firewall_user")); 
settings.FirewallPassword(context.GetProperty("firewall_password")); 
settings.FirewallPort(context.GetProperty("firewall_port")); 
settings.ProxyAuto(context.GetProperty("proxy_auto")); 
settings.BlankSetting(context.GetProperty("proxy_ssl"));
 settings.ProxySslType(context.GetProperty("proxy_ssltype")); 
settings.ProxyServer(context.GetProperty("proxy_server")); 
settings.ProxyUser(context.GetProperty("proxy_user")); 
settings.ProxyPassword(context.GetProperty("proxy_password")); 
settings.ProxyPort(context.GetProperty("proxy_port")); 
settings.RecordToFile(context.GetProperty("recordtofile")); 
settings.IsEvdefenApp(StringUtil.ToBool(context.GetProperty("iscdataapp"), false)); 
// Keeping the context lets BuildClaims apply its OAuthJWTIssuedAt and OAuthJWTExpiration
// overrides.
settings.SettingsSource(context); 
return settings;
}
/// <summary>
/// Uses the same mapping as FromSettings but reads from a config row. It adds steps for the JWT
/// assertion name, the extra headers and claims, and a cert store type given as a number or a name.
/// </summary>
public static OAuthSettings FromConfig(DataRow2 config) {
OAuthSettings settings = new OAuthSettings();
settings.AccessTokenUrl(config.Get("access_token_url")); 
settings.Verifier(config.Get("verifier"));
settings.OAuthVersion(config.Get("version"));
settings.User(config.Get("user"));
settings.Password(config.Get("password"));
settings.Scope(config.Get("scope"));
settings.ClientId(config.Get("client_id"));
settings.ClientSecret(config.Get("client_secret"));
settings.LaunchBrowserCommand(config.Get("launch_browser_cmd"));
settings.IncludeCallbackUrl(StringUtil.ToBool(config.Get("include_callback_url"), true));
settings.Token(config.Get("token"));
settings.TokenSecret(config.Get("token_secret"));
settings.SignatureMethod(config.Get("sign_method"));
settings.GrantType(config.Get("grant_type"));
settings.PostData(config.Get("post_data"));
settings.CustomParameters(StringUtil.GetMatchingParameters(config, "param:*"));
settings.PostDataParameters(StringUtil.GetMatchingParameters(config, "postdataparam:*"));
settings.UrlParameters(StringUtil.GetMatchingParameters(config, "urlparam:*"));
settings.ApplyCallbackState(config);
settings.AuthorizeUrl(config.Get("authorize_url"));
settings.RequestTokenUrl(config.Get("request_token_url"));
settings.OtherOptions(config.Get("other_options"));
settings.RefreshToken(config.Get("refresh_token"));
settings.LogFile(config.Get("logfile"));
settings.Verbosity(config.Get("verbosity"));
settings.HideRequestFromLogFile(StringUtil.ToBool(config.Get("hiderequestfromlogfile"), false));
settings.OAuthUseJwt(StringUtil.ToBool(config.Get("oauth_use_jwt"), false));
settings.JwtIssuer(config.Get("jwt_issuer"));
settings.JwtSubject(config.Get("jwt_subject"));
settings.JwtAudience(config.Get("jwt_audience"));
settings.JwtScope(config.Get("jwt_scope"));
settings.JwtSignatureAlgorithm(config.Get("jwt_signature_algorithm"));
settings.JwtSigningKey(config.Get("jwt_signature_key"));
if (!StringUtil.IsNullOrEmpty(config.Get("jwt_assertion_name"))) {
settings.JwtAssertionName(config.Get("jwt_assertion_name"));
}
ArgumentList extraHeaders = new ArgumentList();
 // Header names and values come from two parallel lists read at the same index, so the value at
 // position i belongs to the name at position i. The loop count comes from the name list only.
 for (int i = 0; i < config.Count("jwt_extraHeaderParams"); i++) {
string
 name = config.GetAt("jwt_extraHeaderParams",
 i); 
string value = config.GetAt("jwt_extraHeaderParamsValue", i); 
extraHeaders.Set(name, value);
}
settings.JwtExtraHeaders(extraHeaders);
ArgumentList extraClaims; 
extraClaims = new ArgumentList();
// Extra claims are paired the same way from their own name and value lists.
for (int j = 0; j < config.Count("jwt_extraClaimParams"); j++) {
string claimName = config.GetAt("jwt_extraClaimParams", j), claimValue = config.GetAt("jwt_extraClaimParamsValue", j); 
extraClaims.Set(claimName, claimValue);
}
settings.JwtExtraClaims(extraClaims);
// An empty type counts as "0". Digits are used as the code directly, so "2" gives 2, and any other
// text is parsed by JwtCertStoreType, which throws when it is unknown.
string certStoreType = StringUtil.IfEmpty(config.Get("jwt_cert_store_type"), "0"); 
if (StringUtil.IsNumeric(certStoreType)) {
settings.JwtCertType(StringUtil.ToInt(certStoreType, 0));
}
 else {
settings.JwtCertStoreType(certStoreType);
}
settings.JwtCertStore(config.Get("jwt_cert_store"));
settings.OAuthUseJwtCertStore(StringUtil.ToBool(config.Get("oauth_use_jwt_cert_store"), false));
settings.JwtCertStorePassword(config.Get("jwt_cert_store_password"));
settings.JwtCertSubject(config.Get("jwt_cert_subject"));
settings.JwtValidityTime(StringUtil.ToInt(config.Get("jwt_validity_time"), 3600));
settings.WebServerTimeout(StringUtil.ToInt(config.Get("webservertimeout"), 120));
settings.SslCertificate(config.Get("SSLCert"));
settings.FirewallServer(config.Get("firewall_server"));
settings.FirewallType(config.Get("firewall_type"));
settings.FirewallUser(config.Get("firewall_user"));
settings.FirewallPassword(config.Get("firewall_password"));
settings.FirewallPort(config.Get("firewall_port"));
settings.ProxyAuto(config.Get("proxy_auto"));
settings.BlankSetting(config.Get("proxy_ssl"));
settings.ProxySslType(config.Get("proxy_ssltype"));
settings.ProxyServer(config.Get("proxy_server"));
settings.ProxyUser(config.Get("proxy_user"));
settings.ProxyPassword(config.Get("proxy_password"));
settings.ProxyPort(config.Get("proxy_port"));
settings.RecordToFile(config.Get("recordtofile"));
settings.IsEvdefenApp(StringUtil.ToBool(config.Get("iscdataapp"), false)); 
return settings;
}
public byte[] RawSignature() {
return rawSignature; 
}
public string ResponseBody() {
return responseBody; 
}
public string ResponseUrl() {
return this.responseUrl; 
}
public string ResponseText() {
return responseText; 
}
public string ErrorText() {
return errorText;
 }
public IStreamContext SettingsSource() {
return settingsSource; 
}
public void SettingsSource(IStreamContext value) {
settingsSource = value; 
}
/// <summary>
/// Returns true, since the field starts true and nothing in this class assigns it.
/// </summary>
public bool IsEnabled() {
return isEnabled; 
}
public OAuthConnection Connection() {
return connection; 
}
public bool IsEvdefenApp() {
return this.isEvdefenApp; 
}
public void IsEvdefenApp(bool value) {
this.isEvdefenApp = value; 
}
/// <summary>
/// The custom header name, header value and footer follow the same null-to-empty rule as the other
/// string setters.
/// </summary>
public void CustomHeader(string value) {
if (value == null){ 
value = ""; 
}
customHeader = value; 
}
public string CustomHeader() {
return customHeader; 
}
public void CustomHeaderValue(string value) {
if (value == null){ 
value = ""; 
}
customHeaderValue = value; 
}
public string CustomHeaderValue() {
return customHeaderValue; 
}
public void CustomFooter(string value) {
if (value == null){ 
value = "";
 } 
customFooter = value; 
}
public string CustomFooter() {
return customFooter; 
}
public OAuthSettings() {
}
/// <summary>
/// These defaults are what an instance holds before a factory fills it, and what remains for any
/// setting the factory leaves alone.
/// </summary>
private string accessTokenUrl = "";  private string requestTokenUrl = "";  private string authorizeUrl = "";
private string verifier = ""; 
private string responseTypeParameter = ""; 
/// <summary>
/// Default version that makes ResponseTypeParameter answer "oauth_verifier".
/// </summary>
private string oauthVersion = "1.0"; 
private string user = ""; 
private string password = "";
private string scope = "";
private string  clientId = ""; 
private string clientSecret = ""; 
private string callbackUrl = ""; 
private string token = "";
private string tokenSecret = ""; 
private bool isEnabled = true;
private string jwtIssuer = ""; 
private string jwtSubject = ""; 
private string jwtAudience = ""; 
private string jwtScope = ""; 
private string jwtCertStore = ""; 
private string jwtCertStorePassword = ""; 
private string jwtCertSubject = ""; 
private string jwtSigningKey = "";
private string jwtSignatureAlgorithm = ""; 
/// <summary>
/// Default lifetime in seconds; both factories pass the same 3600 as their fallback.
/// </summary>
private int jwtValidityTime = 3600;
private string codeVerifier = ""; 
/// <summary>
/// 1 selects S256 in PkceHelper, and any other value selects plain.
/// </summary>
private int codeChallengeMethod = 1; 
private string grantType = "";
private string postData = "";
/// <summary>
/// List fields start empty so their getters return a list even before a factory runs.
/// </summary>
private ArgumentList customParameters = new ArgumentList(); 
private ArgumentList urlParameters = new ArgumentList(); 
private ArgumentList postDataParameters = new ArgumentList();
private ArgumentList jwtExtraClaims = new ArgumentList(); 
private ArgumentList jwtExtraHeaders = new ArgumentList(); 
private ArgumentList urlParameters2 = new ArgumentList(); 
private string claimsText = ""; 
private string successMessage = "OAuth Authorization Successful!";
private string failureMessage = "OAuth Authorization Failed!"; 
private string otherOptions = ""; 
private string refreshToken = ""; 
private string logFile = ""; 
private string verbosity = ""; 
private int errorCode = -1; 
private string launchBrowserCommand = "";
private string accessTokenUrl2 = "";
private string codeChallengeMethodText = ""; 
private string responseBodyValue = ""; 
/// <summary>
/// Default of 120, which is also the fallback both factories pass for webservertimeout.
/// </summary>
private int webServerTimeout = 120;
private bool useSsl = true;
private string sslCertificate = ""; 
private string firewallServer = ""; 
private string firewallType = ""; 
private string firewallUser = ""; 
private string firewallPassword = ""; 
private string firewallPort = "";
private string proxyAuto = "";
private string proxySsl = ""; 
private string proxySslType = ""; 
private string proxyServer = ""; 
private string proxyUser = ""; 
private string proxyPassword = ""; 
private string proxyPort = ""; 
private string recordToFile = "";
private bool includeCallbackUrl = true;
/// <summary>
/// Default name for the assertion; FromConfig overrides it only with a non-empty value.
/// </summary>
private string jwtAssertionName = "assertion";
private string customHeader = ""; 
private string customHeaderValue = ""; 
private string customFooter = "";
}
}
