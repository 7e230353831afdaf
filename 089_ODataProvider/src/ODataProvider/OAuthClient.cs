/*
 * Obtains OAuth 2.0 access tokens for the connection through several flows: authorization code
 * with a local redirect web server, implicit, password, client credentials, device code, JWT
 * assertion and admin consent. GetToken first checks an in-memory token cache, which is loaded
 * from an optional file that is guarded by a lock file. On a cache miss it calls
 * GetAuthorizationHeader, which picks a flow from authType and responseType. Browser flows build
 * an authorization URL and launch a browser. They then wait while the embedded server is
 * listening, and HandleRedirect captures the code or token from the redirect request. Token
 * requests go through PostForm, which posts a form-encoded body, parses the JSON reply into
 * formParams and copies access_token, refresh_token, token_type and expires_in into fields. FL
 * exposes the remaining settings by name, and the overrides at the end forward notifications to
 * the owner when it implements IMessageEvents.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using ODataProvider;
namespace ODataProvider {
/// <summary>
/// All flows share these fields, so one instance runs one OAuth session at a time. GetToken and
/// WaitForResponseHandler take the lock on s. ResetState, called by the constructor and by qh,
/// restores the per-session defaults between sessions.
/// </summary>
internal class OAuthClient : AuthenticatorBase {
private IMessageEvents events;
private string accessToken = "";
private string authCode = "";
private string scope = "";
private string authorizationUrl = "";
/// <summary>
/// When true, AuthorizeInBrowser, GetTokenImplicit and GetTokenWithSuppliedCode rebuild
/// authorizationUrl before using it. Writing a non-empty AuthorizationURL through FL clears this
/// flag. Each of those methods sets it back to true after one use, so a caller-supplied URL serves
/// a single launch.
/// </summary>
private bool autoAuthorizationUrl = true;
private string clientId;
/// <summary>
/// Selects the outer branch of GetAuthorizationHeader. Values 0 and 3 defer to responseType, 1
/// needs a supplied code, 2 runs the device flow and 4 the JWT flow. Value 3 also starts the
/// browser command empty, so only the LaunchBrowser handler can open a browser.
/// </summary>
private int authType;
private string username = "";
private string clientSecret;
/// <summary>
/// Holds two kinds of entries told apart by a flag. AddQueryParam adds parameters for the
/// authorization URL, while PostForm and HandleRedirect add the fields of the latest response. Both
/// of those methods clear the whole list before filling it, so query parameters added earlier do
/// not survive a response.
/// </summary>
private ObjectList2 formParams = new ObjectList2();
private string refreshToken = "";
private string redirectUri = "";
private bool reuseWebServer = true;
private bool launchBrowserAllowed = true;
private string webServerHost = "localhost";
private string successPage = "";
private string failurePage = "";
private string serverAuthUrl;
private string serverTokenUrl;
/// <summary>
/// Seconds between device-token polls; the "interval" field of the device code response overwrites
/// it.
/// </summary>
private int pollingInterval = 5;
/// <summary>
/// Seconds. PollDeviceToken uses this value as a polling budget and lowers it by pollingInterval on
/// every pass.
/// </summary>
private int expiresIn = 1000;
private LocalWebServer webServer;
private ResponseHandler responseHandler;
/// <summary>
/// Set by the qs override and read by every wait loop (WaitSeconds, PollDeviceToken, the browser
/// loops). GetAuthorizationHeader clears it at the start of each call.
/// </summary>
private bool interrupted = false;
/// <summary>
/// Kept within 0 to 4 by SetResponseType. In GetAuthorizationHeader, 0 and any other value run the
/// code flow, 1 implicit, 2 password, 3 client credentials and 4 admin consent.
/// </summary>
private int responseType;
private string state = "";
private string responseTypeValue = "";
private string jwtAssertion = "";
private int jwtCertStoreType;
private string tokenInfoUrl = "";
private ObjectList2 tokenInfoNames = new ObjectList2();
private ObjectList2 tokenInfoValues = new ObjectList2();
private int jwtServiceProvider = 0;
private string jwtPayload = "";
private string jwtCertStore = "";
private string jwtCertStorePassword = "";
private string jwtCertSubject = "*";
private string jwtSubject = "";
private string jwtIssuer = "";
private string jwtAudience = "";
private string jwtSignatureAlgorithm = "";
/// <summary>
/// Reused for every JSON reply (token responses, Office 365 discovery, tokeninfo). Each use resets
/// and reconfigures it before parsing.
/// </summary>
private X12Parser responseParser;
/// <summary>
/// Holds the decoded middle segment of an access token that has three dot-separated parts. The
/// JWTX* settings in FL read from it.
/// </summary>
private X12Parser jwtParser;
private int jwtValidityTime = 3600;
private string serviceAccountJson = "";
/// <summary>
/// Extra form variables appended to token requests, kept in two collections that share an index. A
/// variable named "grant_type" suppresses the grant_type each request would otherwise add.
/// </summary>
private AudienceCollection formVarNames = new AudienceCollection();
private AudienceCollection formVarValues = new AudienceCollection();
private string office365Capability = "";
private string office365ApiVersion = "";
private string office365Endpoint = "";
private int tokenType;
private bool adminConsentGranted = false;
private string adminConsentTenant = "";
private string adminConsentError = "";
private string adminConsentErrorDesc = "";
private bool includeEmptyRedirect = true;
private int browserTimeout;
/// <summary>
/// Absolute Clock2.Now2 value after which the browser wait loops throw a timeout. It is computed
/// only when browserTimeout is above zero.
/// </summary>
private long browserDeadline;
private bool tokenRequired = true;
private int authMethod;
/// <summary>
/// 0 disables PKCE. With 1 the verifier itself is sent as code_challenge; with 2 a SHA256 challenge
/// is sent with code_challenge_method S256.
/// </summary>
private int pkceMethod;
private bool customRedirect;
private bool resetFlag = false;
private string pkceVerifier = "";
private string tokenCacheFile = "";
/// <summary>
/// Flat cache whose entries hold four values per key in cacheValues: token, refresh token,
/// timestamp and expires. The entry for key index i therefore occupies positions i*4 to i*4+3.
/// </summary>
private System.Collections.Generic.IList<string> cacheKeys = new System.Collections.Generic.List<string>();
private System.Collections.Generic.IList<string> cacheValues = new System.Collections.Generic.List<string>();
private bool createNoWindow = true;
/// <summary>
/// Sent unencoded as grant_type on every device-token poll; the DeviceGrantType setting can replace
/// it.
/// </summary>
private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
/// <summary>
/// When true, GetAuthorizationHeader passes the token through StringHelper.B(3, ...) before
/// prefixing "Bearer ".
/// </summary>
private bool encodeBearerToken = true;
private string successHeading = "";
private string successMessage = "";
private string failureHeading = "";
private string failureMessage = "";
private string helpUrl = "";
private string licenseUrl = "";
private string productUrl = "";
private string companyUrl = "";
private string productImage = "";
private string companyImage = "";
private bool includeClientCredsInBody;
/// <summary>
/// Only an owner implementing IMessageEvents receives forwarded notifications. With any other
/// owner, events stays null and every forwarding override below does nothing.
/// </summary>
public OAuthClient(object owner, object context) : base(owner, context) {
if (owner is IMessageEvents) {
events = (IMessageEvents)owner;
}
webServer = new LocalWebServer(this, context);
responseHandler = new ResponseHandler(this, context);
responseParser = new X12Parser(this, context);
jwtParser = new X12Parser(this, context);
HH(1);
successHeading = "Authorization Successful";
successMessage = "Access to your account was successfully authorized. You may now close this window.";
failureHeading = "Authorization Failed";
failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
// The pages are built from the default texts here because ResetState leaves pages, headings and
// messages untouched. Later changes through the Response* settings blank a page, and
// HandleRedirect then rebuilds it on demand.
successPage = BuildResponsePage(successHeading, successMessage);
failurePage = BuildResponsePage(failureHeading, failureMessage);
ResetState();
}
public string GetAccessToken() {
return accessToken;
}
public void SetAccessToken(string value) {
accessToken = value;
}
public int GetExpiresIn() {
return GetExpiresInSeconds();
}
public string GetAuthCode() {
return authCode;
}
public void SetAuthCode(string value) {
authCode = value;
}
public string GetScope() {
return scope;
}
public void SetScope(string value) {
scope = value;
}
public string GetClientId() {
return clientId;
}
public void SetClientId(string value) {
clientId = value;
}
public int GetAuthType() {
return authType;
}
public void SetAuthType(int value) {
authType = value;
}
public string GetPkceVerifier() {
return pkceVerifier;
}
public void SetPkceVerifier(string value) {
pkceVerifier = value;
}
public string GetClientSecret() {
return clientSecret;
}
public void SetClientSecret(string value) {
clientSecret = value;
}
public virtual int GetResponseType() {
return responseType;
}
/// <summary>
/// Out-of-range values fall back to 0; for example, 7 or -1 both store 0.
/// </summary>
public virtual void SetResponseType(int value) {
responseType = value;
if (responseType < 0 || responseType > 4) {
responseType = 0;
}
}
public ObjectList2 GetFormParams() {
return formParams;
}
public string GetRefreshToken() {
return refreshToken;
}
public void SetRefreshToken(string value) {
refreshToken = value;
}
public string GetRedirectUri() {
return redirectUri;
}
public void SetRedirectUri(string value) {
redirectUri = value;
}
public string GetServerAuthUrl() {
return serverAuthUrl;
}
public void SetServerAuthUrl(string value) {
serverAuthUrl = value;
}
public string GetServerTokenUrl() {
return serverTokenUrl;
}
public void SetServerTokenUrl(string value) {
serverTokenUrl = value;
}
/// <summary>
/// The comparison is case-insensitive, so "BEARER" gives 0. A string other than bearer or mac
/// leaves the previous tokenType in place, and GetAuthorizationHeader later rejects any type other
/// than 0.
/// </summary>
public void SetTokenType(string value) {
value = value.ToLower(CultureInfo.InvariantCulture);
if (value.Equals("bearer")) {
tokenType = 0;
return;
}
if (value.Equals("mac")) {
tokenType = 1;
}
}
public string GetTokenTypeName() {
switch (tokenType) {
case 0:
return "Bearer";
case 1:
return "MAC";
default:
return "Unknown";
}
}
public int GetExpiresInSeconds() {
return expiresIn;
}
/// <summary>
/// Blank values keep the previous expiresIn, so a reply without expires_in does not zero the
/// polling budget or the cache lifetime.
/// </summary>
private void SetExpiresIn(string value) {
if (!IsEmpty(value)) {
expiresIn = K(value);
}
}
public string GetServiceAccountJson() {
return serviceAccountJson;
}
/// <summary>
/// Accepts either a path or the JSON text itself. When SchemaPath reports that the path exists, the
/// file content replaces the text before parsing. The raw argument is kept for
/// GetServiceAccountJson either way.
/// </summary>
public void LoadServiceAccountJson(string value) {
serviceAccountJson = value;
string json = value;
FileInputStream stream = null;
// Any exception while reading or parsing is swallowed. Fields assigned before the failure keep
// their new values, and the rest stay as they were.
try {
SchemaPath file = new SchemaPath(json);
bool exists = file.N();
if (exists) {
stream = new FileInputStream(file);
byte[] buffer = new byte[ stream.hO()];
stream.rJ(buffer, 0, buffer.Length);
json = StringHelper.DecodeUtf8(buffer);
}
X12Parser parser = new X12Parser(null, new object());
parser.K(true);
parser.A(true);
parser.IX(json);
string privateKey = GetJsonValue(parser, "/json/private_key");
// Each field is copied only when non-empty, so a partial JSON updates only what it contains. The
// private key becomes the JWT certificate store, with any subject and no password.
if (privateKey.Length > 0) {
jwtCertStore = privateKey;
jwtCertStoreType = 7;
jwtCertStorePassword = "";
jwtCertSubject = "*";
}
string clientEmail = GetJsonValue(parser, "/json/client_email");
if (clientEmail.Length > 0) {
jwtIssuer = clientEmail;
}
string jsonClientId = GetJsonValue(parser, "/json/client_id");
if (jsonClientId.Length > 0) {
clientId = jsonClientId;
}
string tokenUri = GetJsonValue(parser, "/json/token_uri");
// token_uri feeds two settings: the endpoint token requests are posted to and the aud claim of the
// JWT that CreateJwt builds.
if (tokenUri.Length > 0) {
serverTokenUrl = tokenUri;
jwtAudience = tokenUri;
}
string authUri = GetJsonValue(parser, "/json/auth_uri");
if (authUri.Length > 0) {
serverAuthUrl = authUri;
}
}
catch (System.Exception) {
}
finally {
if ((stream!= null)) {
try {
stream.hV();
}
catch (System.Exception) {
}
stream = null;
}
}
}
public bool UsesHttps() {
return webServer.TG();
}
public void SetUsesHttps(bool value) {
webServer.He(value);
}
public int GetWebServerPort() {
return webServer.Lp();
}
public void SetWebServerPort(int value) {
webServer.cn(value);
}
public void SetWebServerCertificate(Envelope value) {
webServer.Hr(value);
}
public void SetState(string value) {
state = value;
}
public virtual string GetResponseTypeValue() {
return responseTypeValue;
}
public virtual void SetResponseTypeValue(string value) {
responseTypeValue = value;
}
public bool IsTokenRequired() {
return tokenRequired;
}
public string GetSuccessPage() {
return successPage;
}
public void SetSuccessPage(string value) {
successPage = value;
}
public string GetFailurePage() {
return failurePage;
}
public void SetFailurePage(string value) {
failurePage = value;
}
public string GetProductImageHtml() {
return BuildImageHtml(productImage);
}
public string GetCompanyImageHtml() {
return BuildImageHtml(companyImage);
}
public bool IsPkceEnabled() {
return pkceMethod != 0;
}
public void SetPkceEnabled(bool value) {
pkceMethod = value ? 2 : 0;
}
protected internal int GetBrowserTimeout() {
return browserTimeout;
}
protected internal void SetBrowserTimeout(int value) {
browserTimeout = value;
}
protected internal bool GetIncludeEmptyRedirect() {
return includeEmptyRedirect;
}
protected internal void SetIncludeEmptyRedirect(bool value) {
includeEmptyRedirect = value;
}
protected internal string GetJwtPayload() {
return jwtPayload;
}
protected internal string GetJwtXText() {
return jwtParser.pv();
}
protected internal string GetJwtXPath() {
return jwtParser.pY();
}
protected internal void SetJwtXPath(string value) {
jwtParser.IT(value);
}
protected internal int GetJwtXChildCount() {
return jwtParser.pm();
}
protected internal string GetJwtXChildName(int index) {
return ((JsonNode)jwtParser.pb()[index]).E();
}
protected internal string GetJwtXChildXText(int index) {
return ((JsonNode)jwtParser.pb()[index]).t();
}
protected internal string GetJwtXElement() {
return jwtParser.pW();
}
protected internal string GetJwtXParent() {
return jwtParser.pt();
}
protected internal string GetJwtXSubTree() {
return jwtParser.ph();
}
protected internal string GetUsername() {
return username;
}
protected internal void SetUsername(string value) {
username = value;
}
protected internal int GetPkceMethod() {
return pkceMethod;
}
protected internal void SetPkceMethod(int value) {
pkceMethod = value;
}
protected internal bool GetReuseWebServer() {
return reuseWebServer;
}
protected internal void SetReuseWebServer(bool value) {
reuseWebServer = value;
}
protected internal string GetWebServerHost() {
return webServerHost;
}
protected internal void SetWebServerHost(string value) {
webServerHost = value;
}
protected internal bool IsWebServerListening() {
return webServer.IsListening();
}
/// <summary>
/// Produces markup for the response pages. An http or https address becomes an img tag that points
/// at it. An existing local file is read in 64 KB chunks: a name ending in ".svg" (case-sensitive)
/// is inlined as UTF-8 text, and anything else becomes a base64 data URI labelled image/png. A path
/// that is neither a URL nor an existing file yields null. A read error throws 305 naming the file.
/// </summary>
public string BuildImageHtml(string path) {
if (path.StartsWith("http://", StringComparison.Ordinal) || path.StartsWith("https://", StringComparison.Ordinal)) {
return "<img src=\"" + path + "\" />";
}
SchemaPath file = new SchemaPath(path);
bool exists = file.N();
if (exists) {
ByteBuffer content = new ByteBuffer();
byte[] buffer = new byte[ 65536];
int count = 0;
FileInputStream stream = null;
try {
stream = new FileInputStream(file);
while (0 < ( count = stream.JI(buffer))) {
content.Ma(buffer, 0, count);
}
stream.hV();
}
catch (System.Exception) {
throw new ProtocolException(305, "Could not read file (" + file.K() + ").");
}
finally {
if ((stream!= null)) {
try {
stream.hV();
}
catch (System.Exception) {
}
}
}
if (path.EndsWith(".svg", StringComparison.Ordinal)) {
return StringHelper.DecodeUtf8(content.K());
}
string encoded = StringHelper.j(content.K());
return "<img src=\"data:image/png;base64," + encoded + "\" />";
}
return null;
}
/// <summary>
/// Restores per-session state: tokens, codes, response fields, cache lists, JWT settings, PKCE and
/// form variables. Client id, secret, endpoint URLs, authType, username, polling values and the
/// response page texts are left as they are.
/// </summary>
private void ResetState() {
accessToken = "";
authCode = "";
scope = "";
authorizationUrl = "";
autoAuthorizationUrl = true;
formParams.Clear();
refreshToken = "";
redirectUri = "";
interrupted = false;
browserTimeout = 0;
browserDeadline = 0L;
tokenInfoNames.Clear();
tokenInfoValues.Clear();
tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
deviceGrantType = "http://oauth.net/grant_type/device/1.0";
createNoWindow = true;
jwtCertStore = "";
jwtCertStoreType = 0;
jwtCertStorePassword = "";
jwtCertSubject = "*";
jwtSubject = "";
jwtIssuer = "";
jwtAudience = "";
jwtValidityTime = 3600;
jwtSignatureAlgorithm = "RS256";
jwtPayload = "";
jwtAssertion = "";
jwtServiceProvider = 0;
formVarNames.t();
formVarValues.t();
office365Capability = "";
office365ApiVersion = "";
office365Endpoint = "";
responseType = 0;
state = "";
responseTypeValue = "";
resetFlag = false;
tokenRequired = true;
encodeBearerToken = true;
launchBrowserAllowed = true;
pkceMethod = 0;
pkceVerifier = "";
tokenCacheFile = "";
cacheKeys.Clear();
cacheValues.Clear();
}
/// <summary>
/// Both conditions must hold. For example, authType 1 with responseType 1 gives false, so
/// BuildAuthorizationUrl asks for response_type "code" rather than "token".
/// </summary>
private bool IsResponseType(int value) {
return value == responseType && (authType == 0 || authType == 3);
}
private static bool IsEmpty(string value) {
return (value == null || !(value.Length > 0));
}
/// <summary>
/// Returns false whenever either side is null or empty, even when both are empty. This is why
/// PollDeviceToken's loop ends once the reply carries no error field.
/// </summary>
private static bool EqualsIgnoreCase(string first, string second) {
if (IsEmpty(first) || IsEmpty(second)) {
return false;
}
else {
return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
}
}
/// <summary>
/// Looks only at response entries (isQueryParam false). A missing field yields "" rather than null,
/// which callers test with IsEmpty.
/// </summary>
private string GetResponseParam(string name) {
int index = FindParam(name, false);
if (index < 0) {
return "";
}
else {
return ((FormParam)formParams[index]).t();
}
}
/// <summary>
/// Only the searched name is lowercased; stored names are compared with plain Equals. An entry
/// therefore matches only when it was stored in lower case, as the standard OAuth field names are.
/// Returns -1 when no entry matches.
/// </summary>
private int FindParam(string name, bool isQueryParam) {
name = name.ToLower(CultureInfo.InvariantCulture);
{
int index = 0;
for (; index < formParams.Count; index++) {
FormParam param = (FormParam)formParams[index];
if (param.K() == isQueryParam && param.i().Equals(name)) {
return index;
}
}
}
return -1;
}
/// <summary>
/// Adds nothing when a query entry with that name already exists or the value is empty. A parameter
/// placed in formParams earlier wins over the computed one, and an empty scope or state is left out
/// of the URL.
/// </summary>
private void AddQueryParam(string name, string value) {
if ((FindParam(name, true) < 0) && !IsEmpty(value)) {
formParams.Add(new FormParam(name, value));
}
}
/// <summary>
/// Platform Unix with both /Applications and /System present counts as mac; other Unix systems
/// count as linux, and everything else as Windows.
/// </summary>
private static void RunCommand(string command, string arguments, bool waitForExit, bool noWindow) {
string os = "win";
if (Environment.OSVersion.Platform == PlatformID.Unix) {
if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
os = "mac";
}
else {
os = "linux";
}
}
try {
if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
// Caret-escapes the cmd.exe metacharacters in the URL. The caret itself is doubled first so the
// carets added afterwards are not doubled again; for example "a&b" becomes "a^&b".
arguments = arguments.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
}
// Joins and resplits at the first space, so a multi-word command moves its extra words into the
// arguments. For example "cmd.exe /C start" plus a URL becomes FileName "cmd.exe" and Arguments "
// /C start <url>".
command = command + " " + arguments;
arguments = command.Substring(command.IndexOf(' '));
command = command.Substring(0, command.IndexOf(' '));
// The waiting branch redirects stderr into an ErrorCollector and treats any collected text as
// failure, throwing it as an exception after the process exits. The other branch starts the
// process and returns at once.
if (waitForExit) {
ErrorCollector collector = new ErrorCollector();
Process process = new Process();
collector.Output = new StringBuilder();
process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
process.StartInfo.UseShellExecute = false;
process.StartInfo.FileName = command;
process.StartInfo.CreateNoWindow = noWindow;
process.StartInfo.RedirectStandardError = true;
process.StartInfo.Arguments = arguments;
process.ErrorDataReceived += new DataReceivedEventHandler(collector.OnErrorData);
process.Start();
process.BeginErrorReadLine();
process.WaitForExit();
process.Close();
if (collector.Output.ToString() != "") {
throw new System.Exception(collector.Output.ToString());
}
}
else {
Process.Start(command, arguments);
}
}
catch (IOException ex) {
throw new ProtocolException(ex);
}
}
/// <summary>
/// Uses the same platform test as RunCommand and returns "cmd.exe /C start" on Windows, "open" on
/// mac and "xdg-open" otherwise. The result is later split at its first space by RunCommand.
/// </summary>
private static string GetBrowserCommand() {
string os = "win";
if (Environment.OSVersion.Platform == PlatformID.Unix) {
if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
os = "mac";
}
else {
os = "linux";
}
}
if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
return "cmd.exe /C start";
}
else if (os.IndexOf("mac", StringComparison.Ordinal) >= 0) {
return "open";
}
else {
return "xdg-open";
}
}
private void SplitInto(string text, string separator, AudienceCollection target) {
QueryParser parser = new QueryParser(text, separator, false);
while (parser.f()) {
target.A(parser.C());
}
}
/// <summary>
/// Returns when the deadline set seconds ahead has passed or as soon as interrupted is set. ha() is
/// called on every pass in the meantime.
/// </summary>
private void WaitSeconds(int seconds) {
DateFormatter deadline = (new DateFormatter()).d(seconds);
while (!interrupted && deadline.t(DateFormatter.m()) > 0) {
ha();
}
}
/// <summary>
/// Requests a device code by posting client_id and the optional scope to serverAuthUrl; error
/// replies throw. device_code is stored in authCode because PollDeviceToken sends it as code.
/// expires_in and interval then set the polling budget and spacing.
/// </summary>
private void RequestDeviceCode() {
if (IsEmpty(clientId)) {
throw new ProtocolException(803, "The ClientId property must be set before calling this method.");
}
if (IsEmpty(serverAuthUrl)) {
throw new ProtocolException(802, "The ServerAuthURL property must be set before calling this method.");
}
ByteBuffer2 request = new ByteBuffer2();
request.N("client_id=");
request.Nf(clientId);
if (!IsEmpty(scope)) {
request.N("&scope=");
request.Nf(scope);
}
PostForm(serverAuthUrl, request.N(), true);
authCode = GetResponseParam("device_code");
SetExpiresIn(GetResponseParam("expires_in"));
string interval = GetResponseParam("interval");
if (!IsEmpty(interval)) {
pollingInterval = K(interval);
}
}
/// <summary>
/// Polls the token endpoint with a body built once and reused for every attempt. Each pass waits
/// first, then deducts the interval from expiresIn. For example, expires_in 1800 with interval 5
/// allows at most 360 polls.
/// </summary>
private void PollDeviceToken() {
if (IsEmpty(clientId)) {
throw new ProtocolException(803, "The ClientId property must be set before calling this method.");
}
if (IsEmpty(serverTokenUrl)) {
throw new ProtocolException(810, "The ServerTokenURL property must be set before calling this method.");
}
if (IsEmpty(authCode)) {
throw new ProtocolException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
}
ByteBuffer2 request = new ByteBuffer2();
request.N("code=");
request.Nf(authCode);
request.N("&client_id=");
request.Nf(clientId);
if (!IsEmpty(clientSecret)) {
request.N("&client_secret=");
request.Nf(clientSecret);
}
request.N("&grant_type=");
request.N(deviceGrantType);
string error = "authorization_pending";
// Continues only while not interrupted, budget remains, no token has arrived and the last error
// was authorization_pending. Any other error, such as slow_down or access_denied, ends the loop.
while (!interrupted && expiresIn > 0 && (IsEmpty(accessToken) && EqualsIgnoreCase(error, "authorization_pending"))) {
WaitSeconds(pollingInterval);
expiresIn -= pollingInterval;
// throwOnError is false so that an error reply does not throw inside PostForm and its "error"
// field can drive the loop instead.
PostForm(serverTokenUrl, request.N(), false);
error = GetResponseParam("error");
}
// A leftover error is thrown as 811. This includes "authorization_pending" when the budget runs
// out or the wait was interrupted before the user approved.
if (!IsEmpty(error)) {
throw new ProtocolException(811, "Error: " + error);
}
}
/// <summary>
/// Builds and posts a token request for the JWT, refresh or authorization-code grant. The client id
/// and code checks are skipped for authType 4, which needs only the token URL.
/// </summary>
private void RequestToken(bool refresh) {
if (authType != 4) {
if (IsEmpty(clientId)) {
throw new ProtocolException(803, "The ClientId property must be set before calling this method.");
}
if (!refresh && IsEmpty(authCode)) {
throw new ProtocolException(809, "No AuthorizationCode specified.");
}
}
if (IsEmpty(serverTokenUrl)) {
throw new ProtocolException(810, "The ServerTokenURL property must be set before calling this method.");
}
ByteBuffer2 request = new ByteBuffer2();
if (authType == 4) {
// Provider 1 authenticates with a client assertion and defaults to the client_credentials grant.
// Provider 0 sends the assertion as the grant itself with the jwt-bearer grant type. Any other
// provider value adds no fields here, leaving the body to the form variables.
if (jwtServiceProvider == 1) {
request.N("scope=");
request.Nf(scope);
request.N("&client_id=");
request.Nf(clientId);
request.N("&client_assertion_type=");
request.Nf("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
request.N("&client_assertion=");
request.Nf(jwtAssertion);
if (!HasFormVar("grant_type")) {
request.N("&grant_type=client_credentials");
}
}
else if (jwtServiceProvider == 0) {
request.N("assertion=");
request.Nf(jwtAssertion);
if (!HasFormVar("grant_type")) {
request.N("&grant_type=");
request.Nf("urn:ietf:params:oauth:grant-type:jwt-bearer");
}
}
}
else {
if (refresh) {
request.N("refresh_token=");
request.Nf(refreshToken);
}
else {
request.N("code=");
request.Nf(authCode);
// redirect_uri is sent even when empty unless IncludeEmptyRedirectURI was turned off. Servers that
// compare it with the authorization request therefore receive the same value.
if (redirectUri.Length > 0 || includeEmptyRedirect) {
request.N("&redirect_uri=");
request.Nf(redirectUri);
}
}
// With authMethod 1, client_id and client_secret stay out of the body and are handed to qz and ca
// instead.
if (authMethod == 1) {
Gm(0);
qz(clientId);
ca(clientSecret);
}
else {
request.N("&client_id=");
request.Nf(clientId);
if (!IsEmpty(clientSecret)) {
request.N("&client_secret=");
request.Nf(clientSecret);
}
else if (jwtServiceProvider == 1 && !StringHelper.ia(jwtCertStore)) {
string assertion = "";
try {
assertion = CreateJwt();
}
catch (System.Exception) {
}
if (assertion.Length > 0) {
jwtAssertion = assertion;
request.N("&client_assertion_type=");
request.Nf("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
request.N("&client_assertion=");
request.Nf(assertion);
}
}
}
// The verifier created by CreateCodeChallenge is sent for responseType 0 whenever PKCE is on, on
// refresh requests as well as code exchanges.
if (responseType == 0 && pkceMethod != 0) {
request.N("&code_verifier=");
request.Nf(pkceVerifier);
}
if (!HasFormVar("grant_type")) {
request.N("&grant_type=" + (refresh ? "refresh_token" : "authorization_code"));
}
}
// Setting the discovery resource here, before the form-variable loop, is what puts it in this
// body. It only happens when no resource was chosen and both Office 365 filters are set.
if (!IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion) && IsEmpty(GetResource())) {
SetResource("https://api.office.com/discovery/");
}
{
int index = 0;
for (; index < formVarNames.i(); index++) {
request.N("&");
request.N(formVarNames.j(index));
request.N("=");
request.Nf(formVarValues.j(index));
}
}
PostForm(serverTokenUrl, request.N(), true);
// After a successful first code exchange with Office 365 filters set, discovery runs. It finishes
// with a refresh request for the discovered resource, so accessToken ends up scoped to that
// service.
if (!refresh && !IsEmpty(accessToken) && !IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion)) {
DiscoverOffice365Service();
}
}
/// <summary>
/// Queries the Office 365 discovery service with the new token. The value read from qT is given
/// back to Fw in finally, so the Bearer value used for this call does not outlive it, even on
/// failure.
/// </summary>
private void DiscoverOffice365Service() {
ProtocolException error = null;
string savedAuthorization = qT();
string resourceId = null;
try {
LO();
Fw("Bearer " + StringHelper.B(3, accessToken));
Ku("https://api.office.com/discovery/v2.0/me/services");
qD(1);
}
catch (ProtocolException ex) {
error = ex;
}
finally {
Fw(savedAuthorization);
}
string response = ResponseDecoder.l(IR());
// A failed call is rethrown at once only when no body came back. Otherwise the body is parsed
// first, and the stored error is thrown after the search.
if (error!= null && IsEmpty(response)) {
throw error;
}
response = response.Trim();
if (response.StartsWith("{", StringComparison.Ordinal)) {
responseParser.E();
responseParser.K(true);
responseParser.A(true);
responseParser.IX(response);
{
string valuePath = "/json/value";
if (responseParser.IG(valuePath)) {
responseParser.IT(valuePath);
{
string apiVersion;
int count = responseParser.pm();
// Items are addressed one-based as /json/value/[1], [2] and so on. The first item whose capability
// and serviceApiVersion match, compared through StringHelper.SQ, supplies the endpoint and
// resource id.
int index = 1;
for (; index <= count; index++) {
string itemPath = valuePath + "/[" + index + "]";
responseParser.IT(itemPath);
string capability = GetChildText("capability");
apiVersion = GetChildText("serviceApiVersion");
if (StringHelper.SQ(capability, office365Capability) && StringHelper.SQ(apiVersion, office365ApiVersion)) {
office365Endpoint = GetChildText("serviceEndpointUri");
resourceId = GetChildText("serviceResourceId");
break;
}
}
}
}
}
}
else {
throw new ProtocolException(811, "Unexpected response: " + response);
}
if (error!= null) {
throw error;
}
// A match triggers RequestToken(true), a refresh-token grant that now carries the discovered
// resource. No match throws 812 even when the token itself was obtained.
if (!IsEmpty(resourceId)) {
SetResource(resourceId);
RequestToken(true);
}
else {
throw new ProtocolException(812, "An Office 365 service matching the specified capability and API version could not be found.");
}
}
/// <summary>
/// A missing child yields "". The ".." step after reading keeps successive calls relative to the
/// same array item, which DiscoverOffice365Service relies on when it reads three fields in a row.
/// </summary>
private string GetChildText(string name) {
string text = "";
if (responseParser.IG(name)) {
responseParser.IT(name);
text = responseParser.pv();
responseParser.IT("..");
}
return text;
}
/// <summary>
/// Posts body as a UTF-8 form-encoded request and turns the JSON reply into response entries. A
/// transport error is kept rather than thrown so that an error body from the server can still be
/// read.
/// </summary>
private void PostForm(string url, string body, bool throwOnError) {
ProtocolException error = null;
try {
Ka(StringHelper.EncodeUtf8(body));
Jb("application/x-www-form-urlencoded");
Ku(url);
qD(2);
}
catch (ProtocolException ex) {
error = ex;
}
string response = ResponseDecoder.l(IR());
if (error!= null && IsEmpty(response)) {
throw error;
}
// Clearing here drops query parameters too, so GetResponseParam afterwards sees only this reply's
// fields. A reply that does not start with "{" throws 811 even when throwOnError is false.
formParams.Clear();
response = response.Trim();
if (response.StartsWith("{", StringComparison.Ordinal)) {
responseParser.E();
responseParser.K(true);
responseParser.A(true);
responseParser.IX(response);
responseParser.IT("/");
for (JsonNode node = responseParser.r.W(); node!= null; node = node.P()) {
formParams.Add(new FormParam(node.E(), node.t(), false));
}
}
else {
throw new ProtocolException(811, "Unexpected response: " + response);
}
{
int index = 0;
for (; index < formParams.Count; index++) {
FormParam param = (FormParam)formParams[index];
if (!param.K()) {
string name = param.i().ToLower(CultureInfo.InvariantCulture);
if (name.Equals("access_token")) {
this.SetAccessToken(param.t());
string[] parts = StringHelper.SS(accessToken, ".");
// An access token with three dot-separated parts, whose middle part passes StringHelper.Wh on its
// bytes, is treated as a JWT. Its middle part is decoded and loaded into jwtParser for the JWTX*
// settings.
if (parts.Length == 3 && StringHelper.Wh(StringHelper.WT(parts[1]))) {
// Restores the base64 padding that JWT segments omit. A segment of 22 characters (22 mod 4 = 2)
// gets "==" to reach 24, and one of 23 characters gets "=".
if (parts[1].Length % 4 == 2) {
parts[1] += "==";
}
else if (parts[1].Length % 4 == 3) {
parts[1] += "=";
}
try {
jwtPayload = StringHelper.Wj(StringHelper.l(parts[1]));
}
catch (System.Exception) {
// An undecodable payload skips only the JWT parsing. The access token has already been stored, and
// the loop moves on to the next field.
continue;
}
jwtParser.E();
jwtParser.K(true);
jwtParser.A(true);
jwtParser.IX(jwtPayload);
}
}
else if (name.Equals("refresh_token")) {
SetRefreshToken(param.t());
}
else if (name.Equals("token_type")) {
SetTokenType(param.t());
}
else if (name.Equals("expires_in")) {
SetExpiresIn(param.t());
}
}
}
}
// With throwOnError, the stored transport error takes precedence. Otherwise an "error" field
// throws 811, and only for responseType 4 is error_description appended to the message.
if (throwOnError) {
if (error!= null) {
throw error;
}
string errorCode = GetResponseParam("error");
if (!IsEmpty(errorCode)) {
if (responseType == 4) {
string description = GetResponseParam("error_description");
throw new ProtocolException(811, "Error: " + errorCode + (description.Length > 0 ? ", description: " + description : ""));
}
else {
throw new ProtocolException(811, "Error: " + errorCode);
}
}
}
}
private void AuthorizeInBrowser(bool codeOptional, bool forceWebServer) {
if (!IsLaunchBrowserAllowed()) {
throw new ProtocolException(816, "AllowLaunchBrowser is false, launch browser failed.");
}
if (IsEmpty(redirectUri) || forceWebServer) {
if (!webServer.IsListening()) {
PrepareWebServer();
}
if (IsEmpty(redirectUri)) {
redirectUri = (UsesHttps() ? "https" : "http") + "://" + webServerHost + ":" + webServer.Lp();
}
}
if (autoAuthorizationUrl) {
authorizationUrl = BuildAuthorizationUrl();
}
autoAuthorizationUrl = true;
// Single-element arrays let the LaunchBrowser handler replace the URL or blank the command. The
// values are read back afterwards, and a blank command means no process is started.
string[] command = new string[]{GetBrowserCommand()};
if (authType == 3) {
command[0] = "";
}
string[] url = new string[]{authorizationUrl};
LaunchBrowser(url, command);
authorizationUrl = url[0];
if (!IsEmpty(command[0])) {
Hw("Launching a browser with the authorization URL: " + authorizationUrl);
// Waits for the browser command to exit, so any stderr output it produces throws. GetTokenImplicit
// starts the command without waiting.
RunCommand(command[0], authorizationUrl, true, createNoWindow);
}
if (webServer.IsListening()) {
webServer.B(true);
if (browserTimeout > 0) {
browserDeadline = Clock2.Now2() + browserTimeout * ( ((ConnectionBase)this).V);
}
// Exits when HandleRedirect stops the server after a handled request or when interrupted is set.
// On timeout the server is stopped and ProtocolException 201 is thrown.
while (webServer.IsListening() && !interrupted) {
ha();
webServer.ha();
if (interrupted) {
webServer.B(false);
}
if (browserTimeout > 0 && Clock2.Now2() > browserDeadline) {
webServer.B(false);
StopWebServer();
throw new ProtocolException(201, "Timeout.");
}
}
if (!reuseWebServer) {
StopWebServer();
}
}
else {
// Without a listening server nothing can capture the code. Since every caller passes codeOptional
// false, this throws 809 and expects the code to be supplied.
if (!codeOptional) {
throw new ProtocolException(809, "The AuthorizationCode property must be set before calling this method.");
}
}
}
/// <summary>
/// An existing access token short-circuits the flow. Otherwise the browser runs only when no code
/// is known yet, and the code is then exchanged for tokens.
/// </summary>
private void GetTokenByAuthorizationCode() {
if (!IsEmpty(accessToken)) {
return;
}
if (IsEmpty(authCode)) {
AuthorizeInBrowser(false, false);
}
RequestToken(false);
}
/// <summary>
/// Never opens a browser. When the code is missing, the authorization URL is still rebuilt so the
/// caller can read it through the AuthorizationURL setting before 809 is thrown.
/// </summary>
private void GetTokenWithSuppliedCode() {
if (!IsEmpty(accessToken)) {
return;
}
if (IsEmpty(authCode)) {
if (autoAuthorizationUrl) {
authorizationUrl = BuildAuthorizationUrl();
}
autoAuthorizationUrl = true;
throw new ProtocolException(809, "The AuthorizationCode property must be set before calling this method.");
}
RequestToken(false);
}
private void GetTokenByJwt() {
if (!IsEmpty(accessToken)) {
return;
}
// A fresh assertion is built for every request, so its iat and exp claims follow the current time.
jwtAssertion = CreateJwt();
RequestToken(false);
}
/// <summary>
/// Builds a signed JWT as three dot-joined parts: header {typ, alg, and x5t for provider 1}, claims
/// {iss, scope, aud, iat, exp, sub}, and the signature. Empty claims are left out. For provider 1,
/// a blank issuer or subject falls back to clientId.
/// </summary>
private string CreateJwt() {
string issuer = jwtIssuer;
string subject = jwtSubject;
if (jwtServiceProvider == 1) {
if (StringHelper.ia(issuer)) {
issuer = clientId;
}
if (StringHelper.ia(subject)) {
subject = clientId;
}
}
string jwt = "";
EdiValueSink json = new EdiValueSink();
BeginJsonObject(json);
AppendJsonProperty("typ", "JWT", json);
AppendJsonProperty("alg", jwtSignatureAlgorithm, json);
if (jwtServiceProvider == 1) {
Envelope certificate = new Envelope(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
AppendJsonProperty("x5t", StringHelper.WriteBigEndian(StringHelper.Wl(certificate.xg())), json);
}
EndJsonObject(json);
jwt = StringHelper.B(14, json.pq());
long issuedAt = DateFormatter.m().f() / 1000;
json = new EdiValueSink();
BeginJsonObject(json);
AppendJsonProperty("iss", issuer, json);
AppendJsonProperty("scope", scope, json);
AppendJsonProperty("aud", jwtAudience, json);
AppendJsonProperty("iat", issuedAt, json);
// exp is iat plus jwtValidityTime; with the default 3600 and an iat of 1000, exp is 4600.
AppendJsonProperty("exp", issuedAt + jwtValidityTime, json);
AppendJsonProperty("sub", subject, json);
EndJsonObject(json);
jwt = jwt + "." + StringHelper.B(14, json.pq());
// Only RS256, compared through StringHelper.SQ, is signed; SignJwt signs the "header.claims" text
// with SHA-256. Any other algorithm throws 814 after both parts have been built.
if (!IsEmpty(jwtSignatureAlgorithm) && StringHelper.SQ(jwtSignatureAlgorithm, "RS256")) {
jwt = jwt + "." + StringHelper.DecodeUtf8(StringHelper.d(14, SignJwt(jwt, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
}
else {
throw new ProtocolException(814, "Invalid JWT signature algorithm.");
}
return jwt;
}
/// <summary>
/// Browser part of the implicit flow. A redirect URI is derived only when none is set. The browser
/// command is not awaited, and the token itself arrives through HandleRedirect. When no server is
/// listening the method just returns, and GetAuthorizationHeader reports the missing token.
/// </summary>
private void GetTokenImplicit() {
if (!IsEmpty(accessToken)) {
return;
}
if (!IsLaunchBrowserAllowed()) {
throw new ProtocolException(816, "AllowLaunchBrowser is false, launch browser failed.");
}
if (IsEmpty(redirectUri)) {
if (!webServer.IsListening()) {
PrepareWebServer();
}
redirectUri = (UsesHttps() ? "https" : "http") + "://" + webServerHost + ":" + webServer.Lp();
}
if (autoAuthorizationUrl) {
authorizationUrl = BuildAuthorizationUrl();
}
autoAuthorizationUrl = true;
string[] command = new string[]{GetBrowserCommand()};
if (authType == 3) {
command[0] = "";
}
string[] url = new string[]{authorizationUrl};
LaunchBrowser(url, command);
authorizationUrl = url[0];
if (!IsEmpty(command[0])) {
Hw("Launching a browser with the authorization URL: " + authorizationUrl);
RunCommand(command[0], authorizationUrl, false, createNoWindow);
}
if (webServer.IsListening()) {
webServer.B(true);
if (browserTimeout > 0) {
browserDeadline = Clock2.Now2() + browserTimeout * ( ((ConnectionBase)this).V);
}
while (webServer.IsListening() && !interrupted) {
ha();
webServer.ha();
if (interrupted) {
webServer.B(false);
}
if (browserTimeout > 0 && Clock2.Now2() > browserDeadline) {
webServer.B(false);
StopWebServer();
throw new ProtocolException(201, "Timeout.");
}
}
if (!reuseWebServer) {
StopWebServer();
}
}
}
/// <summary>
/// With a username set, client_id and username are sent separately. Otherwise clientId is sent as
/// the username. Either way clientSecret is sent as the password.
/// </summary>
private void GetTokenByPassword() {
ByteBuffer2 request = new ByteBuffer2();
if (username.Length > 0) {
request.N("client_id=");
request.Nf(clientId);
request.N("&username=");
request.Nf(username);
}
else {
request.N("username=");
request.Nf(clientId);
}
request.N("&password=");
request.Nf(clientSecret);
if (scope.Length > 0) {
request.N("&scope=");
request.Nf(scope);
}
if (!HasFormVar("grant_type")) {
request.N("&grant_type=password");
}
{
int index = 0;
for (; index < formVarNames.i(); index++) {
request.N("&");
request.N(formVarNames.j(index));
request.N("=");
request.Nf(formVarValues.j(index));
}
}
// qz and ca receive the user name and secret only for this post. The finally block resets both to
// "" even when PostForm throws.
try {
qz(username.Length > 0 ? username : clientId);
ca(clientSecret);
PostForm(serverTokenUrl, request.N(), true);
}
finally {
qz("");
ca("");
}
}
private void GetTokenByClientCredentials() {
ByteBuffer2 request = new ByteBuffer2();
if (!HasFormVar("grant_type")) {
request.N("grant_type=client_credentials");
}
if (scope.Length > 0) {
// The "&" separator is written only after something is already in the body. This keeps the body
// from starting with "&" when a grant_type form variable suppresses the default.
if (request.f() > 0) {
request.N("&");
}
request.N("scope=");
request.Nf(scope);
}
{
int index = 0;
for (; index < formVarNames.i(); index++) {
if (request.f() > 0) {
request.N("&");
}
request.N(formVarNames.j(index));
request.N("=");
request.Nf(formVarValues.j(index));
}
}
try {
// IncludeClientCredsInBody chooses between body fields and qz/ca. The finally block resets qz and
// ca in both cases.
if (includeClientCredsInBody) {
request.N("&client_id=");
request.Nf(clientId);
request.N("&client_secret=");
request.Nf(clientSecret);
}
else {
qz(clientId);
ca(clientSecret);
}
PostForm(serverTokenUrl, request.N(), true);
}
finally {
qz("");
ca("");
}
}
/// <summary>
/// Uses an exact, case-sensitive match, so a variable named "Grant_Type" does not suppress the
/// default grant_type.
/// </summary>
private bool HasFormVar(string name) {
{
int index = 0;
for (; index < formVarNames.i(); index++) {
if (formVarNames.j(index).Equals(name)) {
return true;
}
}
}
return false;
}
/// <summary>
/// Builds the admin consent URL and runs the browser with a forced local server.
/// autoAuthorizationUrl is cleared so AuthorizeInBrowser uses this URL rather than rebuilding it.
/// Throws 812 when HandleRedirect did not record a tenant.
/// </summary>
private void RequestAdminConsent() {
authorizationUrl = BuildAuthorizationUrl();
bool savedAutoUrl = autoAuthorizationUrl;
try {
autoAuthorizationUrl = false;
AuthorizeInBrowser(false, true);
}
finally {
autoAuthorizationUrl = savedAutoUrl;
}
if (adminConsentTenant.Length == 0) {
throw new ProtocolException(812, "Failed to get tenant");
}
}
/// <summary>
/// Any signing failure, including a bad certificate store, is rethrown as 815 with the inner
/// message appended.
/// </summary>
private static byte[] SignJwt(string data, int certStoreType, string certStore, string certStorePassword, string certSubject) {
byte[] signature = null;
try {
signature = RandomBytes.o(CertificateHelper.o(new Envelope(certStoreType, certStore, certStorePassword, certSubject)), StringHelper.EncodeUtf8(data), "sha256");
}
catch (System.Exception ex) {
throw new ProtocolException(ex, 815, "The JWT signature operation failed: " + ProtocolException.K(ex));
}
return signature;
}
/// <summary>
/// Skips null values and empty strings, so unset claims disappear. Strings are quoted and other
/// values written unquoted; for example ("iat", 1000L) appends "iat":1000, with a trailing comma.
/// </summary>
private static void AppendJsonProperty(string name, object value, EdiValueSink json) {
if (null == value || value is string && "".Equals(value)) {
return;
}
json.pa("\"").pa(name).pa("\":");
if (value is string) {
json.pa("\"");
}
json.pa(EscapeJson(null == value ? "" : value.ToString()));
if (value is string) {
json.pa("\"");
}
json.pa(",");
}
private static void BeginJsonObject(EdiValueSink json) {
json.pa("{");
}
/// <summary>
/// Drops one trailing comma before closing. For example {"typ":"JWT", becomes {"typ":"JWT"}, and an
/// object with no properties ends up as {}.
/// </summary>
private static void EndJsonObject(EdiValueSink json) {
if (json.pM() > 0 && json.t(json.pM() - 1) == ',') {
json.K(json.pM() - 1);
}
json.pa("}");
}
/// <summary>
/// Escapes the quote, backslash, slash, \n, \r, \t, \b and \f; other characters are copied as they
/// are. For example a/"b becomes a\/\"b.
/// </summary>
private static string EscapeJson(string text) {
string escaped = "";
{
int index = 0;
for (; index < text.Length; index++) {
char ch = text[index];
if (ch == '"') {
escaped += "\\\"";
}
else if (ch == '\n') {
escaped += "\\n";
}
else if (ch == '\r') {
escaped += "\\r";
}
else if (ch == '\t') {
escaped += "\\t";
}
else if (ch == '\b') {
escaped += "\\b";
}
else if (ch == '\f') {
escaped += "\\f";
}
else if (ch == '/') {
escaped += "\\/";
}
else if (ch == '\\') {
escaped += "\\\\";
}
else {
escaped += ch;
}
}
}
return escaped;
}
/// <summary>
/// Returns "" when the path is absent or the parser throws, so callers only have to test Length.
/// </summary>
private static string GetJsonValue(X12Parser parser, string path) {
try {
if (parser.IG( path)) {
parser.IT( path);
return parser.pv();
}
}
catch (System.Exception) {
}
return "";
}
/// <summary>
/// The algorithm is stored as RS256 but reported under the name RSA-SHA256.
/// SetJwtSignatureAlgorithm maps that name back, case-insensitively, and stores any other value
/// unchanged.
/// </summary>
private string GetJwtSignatureAlgorithm() {
if (EqualsIgnoreCase(jwtSignatureAlgorithm, "RS256")) {
return "RSA-SHA256";
}
else {
return jwtSignatureAlgorithm;
}
}
private void SetJwtSignatureAlgorithm(string value) {
if (EqualsIgnoreCase(value, "RSA-SHA256")) {
jwtSignatureAlgorithm = "RS256";
}
else {
jwtSignatureAlgorithm = value;
}
}
/// <summary>
/// Polling needs the device code, which BuildAuthorizationUrl stores in authCode through
/// RequestDeviceCode. Without it, the URL is built here, which fetches the code, and 809 is thrown.
/// The caller can then show the verification URL and DeviceUserCode and call again to poll.
/// </summary>
private void GetTokenByDeviceCode() {
if (!IsEmpty(accessToken)) {
return;
}
if (IsEmpty(authCode)) {
authorizationUrl = BuildAuthorizationUrl();
throw new ProtocolException(809, "DeviceUserCode must be set before calling this method.");
}
PollDeviceToken();
}
/// <summary>
/// Keeps one "resource" form variable, updated in place when present. RequestToken appends all form
/// variables, so the value reaches the token endpoint as resource=.
/// </summary>
private void SetResource(string value) {
int index = formVarNames.E("resource");
if (index > -1) {
formVarValues.W(index, value);
}
else {
formVarNames.A("resource");
formVarValues.A(value);
}
}
private string GetResource() {
int index = formVarNames.E("resource");
if (index > -1) {
return formVarValues.j(index);
}
return "";
}
/// <summary>
/// Creates a new verifier on every call, overwriting pkceVerifier, which RequestToken later sends
/// as code_verifier. The text from the first "=" on is cut off, and "+" and "/" are replaced by "-"
/// and "_".
/// </summary>
private string CreateCodeChallenge() {
pkceVerifier = StringHelper.WriteBigEndian(RandomBytes.Nj(32));
pkceVerifier = StringHelper.SS(pkceVerifier, "=")[0];
pkceVerifier = pkceVerifier.Replace("+", "-");
pkceVerifier = pkceVerifier.Replace("/", "_");
if (pkceMethod == 1) {
return pkceVerifier;
}
else if (pkceMethod == 2) {
string challenge = "";
try {
// A hashing failure leaves the challenge empty, and AddQueryParam then omits code_challenge from
// the URL.
challenge = StringHelper.WriteBigEndian(RandomBytes.Ig("SHA256", StringHelper.WM(pkceVerifier)));
}
catch (System.Exception) {
}
return challenge;
}
else {
return "";
}
}
/// <summary>
/// Runs the flow selected by authType and responseType and returns the Authorization header value.
/// A known refresh token always wins, taking the refresh grant whatever authType says.
/// </summary>
public virtual string GetAuthorizationHeader() {
interrupted = false;
if (IsEmpty(refreshToken)) {
switch (authType) {
case 0:
case 3:
switch (responseType) {
case 0:
default:
GetTokenByAuthorizationCode();
break;

case 1:
GetTokenImplicit();
break;

case 2:
GetTokenByPassword();
break;

case 3:
GetTokenByClientCredentials();
break;

// Admin consent yields no token, so "" is returned before the token checks below.
case 4:
RequestAdminConsent();
return "";

}
break;

case 1:
GetTokenWithSuppliedCode();
break;

case 2:
GetTokenByDeviceCode();
break;

case 4:
GetTokenByJwt();
break;

}
}
else {
RequestToken(true);
}
// An authType outside the handled cases obtains nothing, and this check then throws 801 unless
// IsTokenRequired is false.
if (IsTokenRequired() && IsEmpty(accessToken)) {
throw new ProtocolException(801, "The server did not return an access token.");
}
if (tokenType != 0) {
throw new ProtocolException(806, "Unsupported token type. Only the Bearer token type is allowed.");
}
return "Bearer " + (encodeBearerToken ? StringHelper.B(3, accessToken) : accessToken);
}
/// <summary>
/// The admin consent URL (responseType 4) is built before the ServerAuthURL check and needs only
/// the client id. Every query entry is written followed by "&amp;", and the last character of the
/// buffer is dropped at the end.
/// </summary>
public string BuildAuthorizationUrl() {
if (IsEmpty(clientId)) {
throw new ProtocolException(803, "The ClientId property must be set before calling this method.");
}
ByteBuffer2 url = new ByteBuffer2();
if (responseType == 4) {
url.H("https://login.microsoftonline.com/common/adminconsent?");
AddQueryParam("client_id", clientId);
AddQueryParam("redirect_uri", redirectUri);
AddQueryParam("state", state);
{
int index = 0;
for (; index < formParams.Count; index++) {
FormParam param = (FormParam)formParams[index];
if (param.K()) {
url.Nf(param.i());
url.Z('=');
url.Nf(param.t());
url.Z('&');
}
}
}
url.Nx(url.f() - 1);
return url.N();
}
if (IsEmpty(serverAuthUrl)) {
throw new ProtocolException(802, "The ServerAuthURL property must be set before calling this method.");
}
// In the device flow this sends the device code request and returns the verification address.
// verification_uri is used when StringHelper.ia rejects verification_url.
if (authType == 2) {
RequestDeviceCode();
if (StringHelper.ia(GetResponseParam("verification_url"))) {
return GetResponseParam("verification_uri");
}
else {
return GetResponseParam("verification_url");
}
}
else {
url.H(serverAuthUrl);
// Chooses the separator from the endpoint: an auth URL that already has a query string, such as
// one ending in ?tenant=x, is continued with "&".
if (serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0) {
url.Z('?');
}
else {
url.Z('&');
}
AddQueryParam("client_id", clientId);
// responseTypeValue, when set, replaces the computed response_type. Otherwise it is "token" for
// the implicit flow and "code" for everything else.
if (StringHelper.ia(responseTypeValue)) {
AddQueryParam("response_type", IsResponseType(1) ? "token" : "code");
}
else {
AddQueryParam("response_type", responseTypeValue);
}
AddQueryParam("redirect_uri", redirectUri);
AddQueryParam("scope", scope);
AddQueryParam("state", state);
if (responseType == 0 && pkceMethod != 0) {
AddQueryParam("code_challenge", CreateCodeChallenge());
if (pkceMethod == 2) {
AddQueryParam("code_challenge_method", "S256");
}
}
{
int index = 0;
for (; index < formParams.Count; index++) {
FormParam param = (FormParam)formParams[index];
if (param.K()) {
url.Nf(param.i());
url.Z('=');
url.Nf(param.t());
url.Z('&');
}
}
}
url.Nx(url.f() - 1);
return url.N();
}
}
public bool IsCustomRedirectUsed() {
return customRedirect;
}
public bool IsLaunchBrowserAllowed() {
return launchBrowserAllowed;
}
public void SetLaunchBrowserAllowed(bool value) {
launchBrowserAllowed = value;
}
/// <summary>
/// Returns a token string without the "Bearer " prefix, serialized on s. The cache is consulted
/// first, and OnTokenLookup can replace any of the four looked-up values through its single-element
/// arrays.
/// </summary>
public string GetToken(bool useWebServer) {
lock (s)
{
string[] cachedToken = new string[]{""};
string[] cachedRefreshToken = new string[]{""};
long[] timestamp = new long[]{(long)(0)};
long[] expires = new long[]{(long)(0)};
LookupCachedToken(cachedToken, cachedRefreshToken, timestamp, expires);
OnTokenLookup(GetResponseType(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope(), cachedToken, cachedRefreshToken, timestamp, expires);
// A cached token is reused until 90% of its lifetime has passed. For example, with timestamp 0 and
// expires 3600 it is used while Clock2.Now2() is below 3600 * 1000 * 0.9 = 3,240,000.
if (cachedToken[0].Length > 0 && Clock2.Now2() < timestamp[0] + expires[0] * 1000L * 0.9) {
return cachedToken[0];
}
if (useWebServer) {
if (IsCustomRedirectUsed()) {
SetRedirectUri("https://oauth.nsoftware.com/oauth");
PrepareWebServer();
string customState = StringHelper.j(StringHelper.EncodeUtf8("http://localhost:" + GetWebServerPort()));
SetState(customState);
}
else if (!GetRedirectUri().Equals("")) {
PrepareWebServer();
string localState = StringHelper.j(StringHelper.EncodeUtf8("http://localhost:" + GetWebServerPort()));
SetState(localState);
}
}
// A stale or missing token with a cached refresh token loads that refresh token, which makes
// GetAuthorizationHeader take the refresh grant.
if (cachedRefreshToken[0].Length > 0 && (cachedToken[0].Length == 0 || Clock2.Now2() >= timestamp[0] + expires[0] * 1000L * 0.9)) {
Hw("Refreshing OAuth token.");
SetRefreshToken(cachedRefreshToken[0]);
}
else {
Hw("Getting OAuth token.");
}
string token = GetAuthorizationHeader();
if (token.StartsWith("Bearer ", StringComparison.Ordinal)) {
token = StringHelper.Sy(token, "Bearer ".Length);
}
// The stored timestamp is taken after the token arrives, and the expiry comes from the reply's
// expires_in or the previous value.
timestamp[0] = Clock2.Now2();
expires[0] = GetExpiresInSeconds();
string message = ByteBuffer2.TL("OAuth token obtained. (timestamp=%lld, expire=%lld)", timestamp[0], expires[0]);
Hw(message);
StoreToken(GetCacheKey(), token, GetRefreshToken(), timestamp[0], expires[0], true);
OnTokenStored(GetResponseType(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope(), token, GetRefreshToken(), timestamp[0], expires[0]);
if (useWebServer && webServer.IsListening() == true) {
StopWebServer();
}
return token;
}
}
/// <summary>
/// Replaces any entry for key with a new one at the end. The four old values are removed from the
/// highest index down so that earlier removals do not shift the later ones; for key index 1,
/// positions 7, 6, 5 and 4 go.
/// </summary>
private void StoreToken(string key, string token, string refresh, long timestamp, long expires, bool writeFile) {
int index = cacheKeys.IndexOf(key);
if (index >= 0) {
cacheKeys.RemoveAt(index);
cacheValues.RemoveAt(index * 4 + 3);
cacheValues.RemoveAt(index * 4 + 2);
cacheValues.RemoveAt(index * 4 + 1);
cacheValues.RemoveAt(index * 4);
}
cacheKeys.Add(key);
cacheValues.Add(token);
cacheValues.Add(refresh);
cacheValues.Add("" + timestamp);
cacheValues.Add("" + expires);
if (writeFile) {
WriteTokenCache(key);
}
}
/// <summary>
/// Writes only the entry for key: the six key lines followed by four Oauth* value lines. The file
/// therefore holds one entry. Without a cache file name it does nothing, and failures throw 304.
/// </summary>
private void WriteTokenCache(string key) {
if (tokenCacheFile.Length == 0) {
return;
}
bool locked = false;
Hw("Writing OAuth token information to file '" + tokenCacheFile + "'.");
try {
int index = cacheKeys.IndexOf(key);
string content = key + "OauthToken=" + cacheValues[index * 4] + "\r\n" + "OauthRefreshToken=" + cacheValues[index * 4 + 1] + "\r\n" + "OauthTokenTimestamp=" + cacheValues[index * 4 + 2] + "\r\n" + "OauthTokenExpiresIn=" + cacheValues[index * 4 + 3];
LockFile(tokenCacheFile);
locked = true;
WriteFile(StringHelper.WT(content), tokenCacheFile);
UnlockFile(tokenCacheFile);
locked = false;
}
catch (System.Exception ex) {
throw new ProtocolException(304, "Failed to write OAuth token information to file '" + tokenCacheFile + "'. " + ProtocolException.K(ex));
}
finally {
// Releases the lock when the write failed after locking; on success locked was already cleared.
if (locked) {
UnlockFile(tokenCacheFile);
}
}
}
/// <summary>
/// Failures while opening or writing are wrapped in ProtocolException, and an IOException while
/// closing is ignored.
/// </summary>
private static void WriteFile(byte[] data, string path) {
FileStreamWriter writer = null;
try {
SchemaPath file = new SchemaPath(path);
if (file.N()) {
file.v();
}
writer = new FileStreamWriter(path, "w");
writer.v(data, 0, data.Length);
}
catch (System.Exception ex) {
throw new ProtocolException(ex);
}
finally {
if ((writer!= null)) {
try {
writer.d();
}
catch (System.IO.IOException) {
}
}
}
}
/// <summary>
/// The lock is a sibling file named path + ".lock", retried over a 2000-unit window of Clock2.Now2.
/// A lock older than that window is passed to v(), the call UnlockFile uses to release a lock. A
/// missing one is created through R(). Only the first failure message is kept, and the fallback
/// message names another process.
/// </summary>
private void LockFile(string path) {
string lockPath = path + ".lock";
long deadline = Clock2.Now2() + 2000L;
string error = null;
while (Clock2.Now2() < deadline) {
SchemaPath lockFile = new SchemaPath(lockPath);
if (lockFile.N()) {
if (lockFile.X() < Clock2.Now2() - 2000L) {
try {
lockFile.v();
}
catch (System.Exception) {
}
}
}
else {
try {
if (lockFile.R()) {
Hw("Locked file '" + path + "' successfully.");
return;
}
if (null == error) {
error = "Lock file '" + path + "' failed.";
}
}
catch (System.IO.IOException ex) {
if (null == error) {
error = ProtocolException.K(ex);
}
}
}
ha();
}
if (null == error) {
error = "The file '" + path + "' is already locked by another process.";
}
throw new ProtocolException(0, error);
}
/// <summary>
/// A missing lock file counts as already unlocked. Otherwise release is retried for the same
/// 2000-unit window, and the first error seen is thrown when time runs out.
/// </summary>
private void UnlockFile(string path) {
string lockPath = path + ".lock";
string error = null;
long deadline = Clock2.Now2() + 2000L;
while (Clock2.Now2() < deadline) {
SchemaPath lockFile = new SchemaPath(lockPath);
if (lockFile.N()) {
try {
if (lockFile.v()) {
Hw("Unlocked file '" + path + "' successfully.");
return;
}
}
catch (System.Exception ex) {
if (null == error) {
error = ProtocolException.K(ex);
}
}
}
else {
return;
}
ha();
}
if (null == error) {
error = "Unlocking file '" + path + "' failed.";
}
throw new ProtocolException(0, error);
}
private string GetCacheKey() {
return BuildCacheKey(GetResponseType(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope());
}
/// <summary>
/// The key is six "Name=value\r\n" lines. For example grant type 0, client "a", secret "s", two
/// URLs and an empty scope give six lines ending with "OauthAuthorizationScope=\r\n". Any change to
/// these settings selects a different cache entry.
/// </summary>
private string BuildCacheKey(int grantType, string keyClientId, string keyClientSecret, string authUrl, string tokenUrl, string keyScope) {
return "OauthGrantType=" + grantType + "\r\n" + "OauthClientID=" + keyClientId + "\r\n" + "OauthClientSecret=" + keyClientSecret + "\r\n" + "OauthServerAuthURL=" + authUrl + "\r\n" + "OauthServerTokenURL=" + tokenUrl + "\r\n" + "OauthAuthorizationScope=" + keyScope + "\r\n";
}
/// <summary>
/// The file is read only when the in-memory cache is empty. A missing key leaves the caller's
/// arrays at their defaults ("" and 0), which GetToken treats as no cached token.
/// </summary>
private void LookupCachedToken(string[] token, string[] refresh, long[] timestamp, long[] expires) {
if (0 == cacheKeys.Count) {
ReadTokenCache();
}
int index = cacheKeys.IndexOf(GetCacheKey());
if (index < 0) {
return;
}
token[0] = cacheValues[index * 4];
refresh[0] = cacheValues[index * 4 + 1];
timestamp[0] = long.Parse(cacheValues[index * 4 + 2]);
expires[0] = long.Parse(cacheValues[index * 4 + 3]);
}
/// <summary>
/// Rebuilds the in-memory cache from the file, holding the lock only while the bytes are read. All
/// lines feed one set of fields, so the file yields at most one entry, and a repeated name keeps
/// its last value.
/// </summary>
private void ReadTokenCache() {
cacheKeys.Clear();
cacheValues.Clear();
if (tokenCacheFile.Length == 0) {
return;
}
bool locked = false;
Hw("Reading OAuth token information from file '" + tokenCacheFile + "'.");
try {
SchemaPath file = new SchemaPath(tokenCacheFile);
if (!file.N() || !file.uh()) {
Hw("File '" + tokenCacheFile + "' doesn't exist.");
return;
}
LockFile(tokenCacheFile);
locked = true;
byte[] data = CertificateHelper.qq(tokenCacheFile);
UnlockFile(tokenCacheFile);
locked = false;
string content = StringHelper.Wj(data);
string grantType = "";
string cachedClientId = "";
string cachedClientSecret = "";
string cachedAuthUrl = "";
string cachedTokenUrl = "";
string cachedScope = "";
string cachedToken = "";
string cachedRefreshToken = "";
string cachedTimestamp = "";
string cachedExpiresIn = "";
string[] lines = StringHelper.MF(content, "\r\n", true);
{
int index = 0;
for (; index < lines.Length; index++) {
string line = lines[index];
// A line ending in "=" gets a trailing space before the split. An empty value, such as a blank
// scope, then still yields two parts instead of being ignored as invalid.
if (lines[index].Length > 0 && line.EndsWith("=", StringComparison.Ordinal)) {
lines[index] = line + " ";
}
string[] pair = StringHelper.X(lines[index], "=", true, true);
if (pair.Length != 2) {
Hw("Invalid OAuth cache file line '" + lines[index] + "', ignoring it.");
continue;
}
if (pair[0].Equals("OauthGrantType")) {
grantType = pair[1];
}
if (pair[0].Equals("OauthClientID")) {
cachedClientId = pair[1];
}
if (pair[0].Equals("OauthClientSecret")) {
cachedClientSecret = pair[1];
}
if (pair[0].Equals("OauthServerAuthURL")) {
cachedAuthUrl = pair[1];
}
if (pair[0].Equals("OauthServerTokenURL")) {
cachedTokenUrl = pair[1];
}
if (pair[0].Equals("OauthAuthorizationScope")) {
cachedScope = pair[1];
}
if (pair[0].Equals("OauthToken")) {
cachedToken = pair[1];
}
if (pair[0].Equals("OauthRefreshToken")) {
cachedRefreshToken = pair[1];
}
if (pair[0].Equals("OauthTokenTimestamp")) {
cachedTimestamp = pair[1];
}
if (pair[0].Equals("OauthTokenExpiresIn")) {
cachedExpiresIn = pair[1];
}
}
}
if (grantType.Length == 0) {
throw new System.Exception("'OauthGrantType' is missing.");
}
if (cachedClientId.Length == 0) {
throw new System.Exception("'OauthClientID' is missing.");
}
if (cachedClientSecret.Length == 0) {
throw new System.Exception("'OauthClientSecret' is missing.");
}
if (cachedAuthUrl.Length == 0) {
throw new System.Exception("'OauthServerAuthURL' is missing.");
}
if (cachedTokenUrl.Length == 0) {
throw new System.Exception("'OauthServerTokenURL' is missing.");
}
if (cachedTimestamp.Length == 0) {
throw new System.Exception("'OauthTokenTimestamp' is missing.");
}
if (cachedExpiresIn.Length == 0) {
throw new System.Exception("'OauthTokenExpiresIn' is missing.");
}
// The scope may be empty, but at least one of token and refresh token must be present for the
// entry to be usable.
if (cachedToken.Length == 0 && cachedRefreshToken.Length == 0) {
throw new System.Exception("'OauthToken' and'OauthRefreshToken' is missing.");
}
string key = BuildCacheKey(int.Parse(grantType), cachedClientId, cachedClientSecret, cachedAuthUrl, cachedTokenUrl, cachedScope);
StoreToken(key, cachedToken, cachedRefreshToken, long.Parse(cachedTimestamp), long.Parse(cachedExpiresIn), false);
Hw("Loaded OAuth cache file '" + tokenCacheFile + "' successfully.");
}
catch (System.Exception ex) {
// Any failure is passed to VL, which the override below forwards to the owner, instead of being
// thrown. GetToken then continues with an empty cache.
VL(305, "Failed to read OAuth token information from file '" + tokenCacheFile + "'. " + ProtocolException.K(ex));
}
finally {
if (locked) {
UnlockFile(tokenCacheFile);
}
}
}
/// <summary>
/// Default hooks do nothing. An override of OnTokenLookup can fill or change the arrays to supply a
/// token from elsewhere, and OnTokenStored sees every newly obtained token.
/// </summary>
public virtual void OnTokenLookup(int grantType, string lookupClientId, string lookupClientSecret, string authUrl, string tokenUrl, string lookupScope, string[] token, string[] refresh, long[] timestamp, long[] expires) {
}
public virtual void OnTokenStored(int grantType, string storedClientId, string storedClientSecret, string authUrl, string tokenUrl, string storedScope, string token, string refresh, long timestamp, long expires) {
}
public void PrepareWebServer() {
webServer.y(webServerHost, GetWebServerPort());
}
public void StopWebServer() {
webServer.C();
}
public override void qh() {
// The OAuth fields are reset before the base logic runs, so no token, code or cached entry from
// the previous session remains.
ResetState();
Ka(Buffers.Empty2);
base.qD(4);
}
public override void qs() {
// Setting interrupted before delegating makes every wait loop in this class stop at its next
// check.
interrupted = true;
base.qs();
}
/// <summary>
/// Queries tokenInfoUrl for the current access token and collects each top-level field with a
/// lowercased name for the TokenInfoField* settings. A failed call with a body is rethrown with the
/// original error code and the reply's "error" text.
/// </summary>
public void ValidateTokenRemote() {
tokenInfoValues.Clear();
tokenInfoNames.Clear();
ProtocolException error = null;
try {
Ka(Buffers.Empty2);
Ku(tokenInfoUrl + "?access_token=" + GetAccessToken());
qD(1);
}
catch (ProtocolException ex) {
error = ex;
}
string response = ResponseDecoder.l(IR());
if (error!= null && IsEmpty(response)) {
throw error;
}
string errorText = "";
response = response.Trim();
if (response.StartsWith("{", StringComparison.Ordinal)) {
responseParser.E();
responseParser.K(true);
responseParser.A(true);
responseParser.IX(response);
responseParser.IT("/");
for (JsonNode node = responseParser.r.W(); node!= null; node = node.P()) {
string name = node.E().ToLower(CultureInfo.InvariantCulture);
string value = node.t();
if (name.Equals("error")) {
errorText = value;
}
tokenInfoNames.Add(name);
tokenInfoValues.Add(value);
}
}
else {
throw new ProtocolException(811, "Unexpected response: " + response);
}
if (error!= null) {
throw new ProtocolException(error.m(), errorText);
}
}
/// <summary>
/// Reads or writes a named setting. In each branch the pM() path returns the stored value and the
/// other path assigns from pq, pe, ph or pc. Write paths fall through to the final return "", and
/// unknown names go to the base class.
/// </summary>
protected internal override string FL(ArgumentReader request) {
if (request.pa("AuthorizationURL")) {
if (request.pM()) {
return authorizationUrl;
}
else {
authorizationUrl = request.pq();
// An empty URL turns automatic building back on. A non-empty one is used as-is for the next
// browser launch only.
autoAuthorizationUrl = IsEmpty(authorizationUrl);
}
}
else if (request.pa("WebServerHost")) {
if (request.pM()) {
return webServerHost;
}
else {
webServerHost = request.pq();
}
}
else if (request.pa("ReUseWebServer")) {
if (request.pM()) {
return reuseWebServer.ToString();
}
else {
reuseWebServer = request.pe();
}
}
else if (request.pa("AuthorizationTokenType")) {
if (request.pM()) {
return GetTokenTypeName();
}
else {
SetTokenType(request.pq());
}
}
else if (request.pa("WebServerResponse")) {
if (request.pM()) {
return GetSuccessPage();
}
else {
SetSuccessPage(request.pq());
}
}
else if (request.pa("WebServerFailedResponse")) {
if (request.pM()) {
return GetFailurePage();
}
else {
SetFailurePage(request.pq());
}
}
else if (request.pa("PollingInterval")) {
if (request.pM()) {
return "" + pollingInterval;
}
else {
pollingInterval = request.ph();
}
}
else if (request.pa("BrowserResponseTimeout")) {
if (request.pM()) {
return "" + browserTimeout;
}
else {
browserTimeout = request.ph();
}
}
else if (request.pa("DeviceUserCode") && request.pM()) {
// Valid after BuildAuthorizationUrl has requested a device code. Any later PostForm replaces
// formParams, after which this returns "".
return GetResponseParam("user_code");
}
else if (request.pa("TokenInfoURL")) {
if (request.pM()) {
return tokenInfoUrl ?? "";
}
else {
tokenInfoUrl = request.pc();
}
}
else if (request.pa("ValidateToken")) {
// Runs the remote check on any access to this name, whether read or write.
ValidateTokenRemote();
}
else if (request.pa("TokenInfoFieldCount")) {
if (request.pM()) {
return "" + tokenInfoNames.Count;
}
}
else if (request.pa("TokenInfoFieldName")) {
if (request.pM()) {
return "" + tokenInfoNames[request.pb()];
}
}
else if (request.pa("TokenInfoFieldValue")) {
if (request.pM()) {
return "" + tokenInfoValues[request.pb()];
}
}
else if (request.pa("JWTCertStoreType")) {
if (request.pM()) {
return "" + jwtCertStoreType;
}
else {
jwtCertStoreType = request.ph();
}
}
else if (request.pa("JWTCertStore")) {
if (request.pM()) {
return jwtCertStore;
}
else {
jwtCertStore = request.pq();
}
}
else if (request.pa("JWTCertStorePassword")) {
if (request.pM()) {
return jwtCertStorePassword;
}
else {
jwtCertStorePassword = request.pq();
}
}
else if (request.pa("JWTCertSubject")) {
if (request.pM()) {
return jwtCertSubject;
}
else {
jwtCertSubject = request.pq();
}
}
else if (request.pa("JWTIssuer")) {
if (request.pM()) {
return jwtIssuer;
}
else {
jwtIssuer = request.pq();
}
}
else if (request.pa("JWTAudience")) {
if (request.pM()) {
return jwtAudience;
}
else {
jwtAudience = request.pq();
}
}
else if (request.pa("JWTSubject")) {
if (request.pM()) {
return jwtSubject;
}
else {
jwtSubject = request.pq();
}
}
else if (request.pa("JWTSignatureAlgorithm")) {
if (request.pM()) {
return GetJwtSignatureAlgorithm();
}
else {
SetJwtSignatureAlgorithm(request.pq());
}
}
else if (request.pa("JWTValidityTime")) {
if (request.pM()) {
return "" + jwtValidityTime;
}
else {
jwtValidityTime = request.ph();
}
}
else if (request.pa("JWTHeader")) {
if (request.pM()) {
return GetServiceAccountJson();
}
else {
// Writing this name loads service-account JSON (text or file path) through LoadServiceAccountJson,
// and reading returns the raw value given.
LoadServiceAccountJson(request.pq());
}
}
else if (request.pa("JWTServiceProvider")) {
if (request.pM()) {
return "" + jwtServiceProvider;
}
else {
jwtServiceProvider = request.ph();
}
}
else if (request.pa("JWTPayload")) {
if (request.pM()) {
return jwtPayload;
}
}
else if (request.pa("JWTXPath")) {
if (request.pM()) {
return jwtParser.pY();
}
else {
jwtParser.IT(request.pq());
}
}
else if (request.pa("JWTXText")) {
if (request.pM()) {
return jwtParser.pv();
}
}
else if (request.pa("JWTXChildCount")) {
if (request.pM()) {
return "" + jwtParser.pm();
}
}
else if (request.pa("JWTXChildName")) {
if (request.pM()) {
int index = request.pb();
// An index outside the current child range returns "" rather than throwing.
if (index >= 0 && index < jwtParser.pm()) {
return ((JsonNode)jwtParser.pb()[index]).E();
}
}
}
else if (request.pa("JWTXChildXText")) {
if (request.pM()) {
int index = request.pb();
if (index >= 0 && index < jwtParser.pm()) {
return ((JsonNode)jwtParser.pb()[index]).t();
}
}
}
else if (request.pa("JWTXElement")) {
if (request.pM()) {
return jwtParser.pW();
}
}
else if (request.pa("JWTXParent")) {
if (request.pM()) {
return jwtParser.pt();
}
}
else if (request.pa("JWTXSubTree")) {
if (request.pM()) {
return jwtParser.ph();
}
}
else if (request.pa("FormVarCount")) {
if (request.pM()) {
return "" + formVarNames.i();
}
else {
// The same count is given to both collections so names and values stay index-aligned.
int count = request.ph();
formVarNames.o(count);
formVarValues.o(count);
}
}
else if (request.pa("FormVarValue")) {
int index = request.pb();
// An index past the end returns "" for reads and writes alike. A valid write returns "" directly
// without reaching the final return.
if (index >= formVarValues.i()) {
return "";
}
if (request.pM()) {
return formVarValues.j(index);
}
formVarValues.W(index, request.pq());
return "";
}
else if (request.pa("FormVarName")) {
int index = request.pb();
if (index >= formVarNames.i()) {
return "";
}
if (request.pM()) {
return formVarNames.j(index);
}
formVarNames.W(index, request.pq());
return "";
}
else if (request.pa("Office365Resource")) {
if (request.pM()) {
return GetResource();
}
else {
SetResource(request.pq());
return "";
}
}
else if (request.pa("Office365ServiceCapability")) {
if (request.pM()) {
return office365Capability;
}
else {
office365Capability = request.pq();
return "";
}
}
else if (request.pa("Office365ServiceAPIVersion")) {
if (request.pM()) {
return office365ApiVersion;
}
else {
office365ApiVersion = request.pq();
return "";
}
}
else if (request.pa("Office365ServiceEndpoint")) {
if (request.pM()) {
return office365Endpoint;
}
else {
// Writes are ignored; the endpoint is set only by DiscoverOffice365Service.
return "";
}
}
else if (request.pa("IncludeEmptyRedirectURI")) {
if (request.pM()) {
if (!includeEmptyRedirect) {
return "False";
}
else {
return "True";
}
}
else {
includeEmptyRedirect = request.pe();
}
}
else if (request.pa("AccessTokenExp") && request.pM()) {
return "" + GetExpiresInSeconds();
}
else if (request.pa("AuthMethod")) {
if (request.pM()) {
return "" + authMethod;
}
else {
authMethod = request.ph();
}
}
else if (request.pa("CodeChallengeMethod") || request.pa("PKCEChallengeEncoding")) {
if (request.pM()) {
return "" + pkceMethod;
}
else {
pkceMethod = request.ph();
}
}
else if (request.pa("DeviceGrantType")) {
if (request.pM()) {
return deviceGrantType;
}
else {
deviceGrantType = request.pq();
}
}
else if (request.pa("CreateNoWindow")) {
if (request.pM()) {
return createNoWindow.ToString();
}
else {
createNoWindow = request.pe();
}
}
else if (request.pa("EncodeBearerToken")) {
if (request.pM()) {
if (!encodeBearerToken) {
return "False";
}
else {
return "True";
}
}
else {
encodeBearerToken = request.pe();
}
}
else if (request.pa("ResponseSuccessHeading")) {
if (request.pM()) {
return successHeading;
}
else {
successHeading = request.pc();
// Blanking the page makes HandleRedirect rebuild it from the current texts on the next redirect.
successPage = "";
}
}
else if (request.pa("ResponseSuccessMessage")) {
if (request.pM()) {
return successMessage;
}
else {
successMessage = request.pc();
successPage = "";
}
}
else if (request.pa("ResponseFailureHeading")) {
if (request.pM()) {
return failureHeading;
}
else {
failureHeading = request.pc();
failurePage = "";
}
}
else if (request.pa("ResponseFailureMessage")) {
if (request.pM()) {
return failureMessage;
}
else {
failureMessage = request.pc();
failurePage = "";
}
}
else if (request.pa("ResponseHelpURL")) {
if (request.pM()) {
return helpUrl;
}
else {
helpUrl = request.pc();
// URLs and images appear on both pages, so both are blanked for rebuilding.
ResetResponsePages();
}
}
else if (request.pa("ResponseLicenseURL")) {
if (request.pM()) {
return licenseUrl;
}
else {
licenseUrl = request.pc();
ResetResponsePages();
}
}
else if (request.pa("ResponseCompanyURL")) {
if (request.pM()) {
return companyUrl;
}
else {
companyUrl = request.pc();
ResetResponsePages();
}
}
else if (request.pa("ResponseProductURL")) {
if (request.pM()) {
return productUrl;
}
else {
productUrl = request.pc();
ResetResponsePages();
}
}
else if (request.pa("ResponseProductImage")) {
if (request.pM()) {
return productImage;
}
else {
productImage = request.pc();
ResetResponsePages();
}
}
else if (request.pa("ResponseCompanyImage")) {
if (request.pM()) {
return companyImage;
}
else {
companyImage = request.pc();
ResetResponsePages();
}
}
else if (request.pa("Microsoft365AdminConsentTenant") && request.pM()) {
return adminConsentTenant;
}
else if (request.pa("Microsoft365AdminConsentError") && request.pM()) {
return adminConsentError;
}
else if (request.pa("Microsoft365AdminConsentErrorDesc") && request.pM()) {
return adminConsentErrorDesc;
}
else if (request.pa("Username") || request.pa("PasswordGrantUsername")) {
if (request.pM()) {
return username;
}
else {
username = request.pc();
}
}
else if (request.pa("IncludeClientCredsInBody")) {
if (request.pM()) {
return includeClientCredsInBody.ToString();
}
else {
includeClientCredsInBody = request.pe();
}
}
else if (request.pa("PKCEVerifier")) {
if (request.pM()) {
return GetPkceVerifier();
}
else {
SetPkceVerifier(request.pq());
}
}
else {
return base.FL(request);
}
return "";
}
/// <summary>
/// The finally block runs even when base.JL throws. responseHandler.j() is called only when
/// CollectionHelper.j() is bro and responseHandler.K() is false.
/// </summary>
internal override void JL(int code) {
try {
base.JL(code);
}
finally {
if (object.ReferenceEquals(CollectionHelper.j(), bro) && !responseHandler.K()) {
responseHandler.j();
}
}
}
/// <summary>
/// Holds the lock on s while calling CollectionHelper.t(s, 20) until responseHandler.K() is true.
/// HandleRedirect relies on this to block a request taken on another thread until the handler
/// finishes.
/// </summary>
private void WaitForResponseHandler() {
lock (s)
{
CollectionHelper.W(s);
while (!responseHandler.K()) {
CollectionHelper.t(s, 20);
}
CollectionHelper.W(s);
}
}
private void ResetResponsePages() {
successPage = "";
failurePage = "";
}
/// <summary>
/// The heading appears in both the title and the result header, and the message in the body.
/// Product and company blocks appear only when an image is configured, and help and license links
/// only when their URLs are non-empty. A missing image file contributes nothing, because
/// concatenating null adds no text.
/// </summary>
private string BuildResponsePage(string heading, string message) {
string productHtml = "";
string companyHtml = "";
string helpHtml = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
string licenseHtml = licenseUrl.Length > 0 ? "            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n" : "";
if (productImage.Length > 0) {
productHtml = "            <div class=\"product-icon\">\n" + "              <a href=\"" + productUrl + "\">\n" + "                " + GetProductImageHtml() + "\n" + "              </a>\n" + "            </div>\n";
}
if (companyImage.Length > 0) {
companyHtml = "            <div class=\"logo\">\n" + "              <a href=\"" + companyUrl + "\">\n" + "                " + GetCompanyImageHtml() + "\n" + "              </a>\n" + "            </div>\n";
}
return "<!DOCTYPE html>\n" + "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n" + "<head>\n" + "  <title>" + heading + "</title>\n" + "  <style>\n" + "      body {\n" + "        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n" + "        color: #373f43;\n" + "        margin: 0;\n" + "        padding: 0;\n" + "        width: 100%;\n" + "        height: 100%;\n" + "      }\n" + "      img {\n" + "        width: 100%;\n" + "      }\n" + "      #header_container {\n" + "        height: 70px;\n" + "        position: fixed;\n" + "        top: 0;\n" + "        border-bottom: solid 1px gainsboro;\n" + "        background-color: #fff;\n" + "        z-index: 900;\n" + "      }\n" + "      #main .container {\n" + "        width: 100vw;\n" + "        height: 100vh;\n" + "        text-align: center;\n" + "      }\n" + "      .menu-row {\n" + "        display: flex;\n" + "        align-items: center;\n" + "        justify-content: space-between;\n" + "        flex-flow: wrap;\n" + "        min-height: 70px;\n" + "        padding: 0 15px;\n" + "        position: relative;\n" + "      }\n" + "      .row *,\n" + "      .row ::after,\n" + "      .row ::before {\n" + "        -webkit-box-sizing: border-box;\n" + "        -moz-box-sizing: border-box;\n" + "        box-sizing: border-box;\n" + "      }\n" + "      .section-menu {\n" + "        width: 100%;\n" + "      }\n" + "      .section-menu .row,\n" + "      #submenu_container .row {\n" + "        margin: 0;\n" + "      }\n" + "      .menu-logo-column {\n" + "        width: 20% \\9;\n" + "      }\n" + "      a {\n" + "        color: #177cb8;\n" + "        text-decoration: none;\n" + "      }\n" + "      #footer {\n" + "        position: absolute;\n" + "        bottom: 0;\n" + "        width: 100%;\n" + "        height: 2.5rem;\n" + "      }\n" + "      .fixed-footer {\n" + "        width: 100%;\n" + "        position: fixed;\n" + "        bottom: 0;\n" + "        border-top: solid 1px #f1f1f1;\n" + "        padding: 1em 0;\n" + "      }\n" + "      .result {\n" + "        width: calc(100% - 40px);\n" + "        max-width: 500px;\n" + "        left: 0;\n" + "        right: 0;\n" + "        margin-left: auto;\n" + "        margin-right: auto;\n" + "        position: absolute;\n" + "        top: calc(50% - 50px);\n" + "        -ms-transform: translateY(-50%);\n" + "        transform: translateY(-50%);\n" + "        padding: 20px;\n" + "      }\n" + "      @media screen and (max-width: 901px) {\n" + "        .result {\n" + "          top: 50%;\n" + "        }\n" + "      }\n" + "      .result-container {\n" + "        width: 100%;\n" + "        height: 100%;\n" + "        border-radius: 5px;\n" + "        border: 1px #cecece solid;\n" + "      }\n" + "      .result-header {\n" + "        padding: 15px 30px;\n" + "        border-bottom: 1px #cecece solid;\n" + "        text-align: center;\n" + "        font-weight: bolder;\n" + "      }\n" + "      .result-body {\n" + "        padding: 50px 30px 30px;\n" + "      }\n" + "      .product-icon {\n" + "        width: 150px;\n" + "        height: auto;\n" + "        margin: 30px auto 60px;\n" + "      }\n" + "      .result-body p {\n" + "        font-size: 15px;\n" + "        text-align: center;\n" + "        margin: 0 0 5px 0;\n" + "      }\n" + "      .result-legal {\n" + "        padding: 10px;\n" + "        font-size: 13px;\n" + "      }\n" + "      .result-legal .left {\n" + "        float: left;\n" + "      }\n" + "      .result-legal .left .logo {\n" + "        width: 120px;\n" + "        display: block;\n" + "      }\n" + "      .result-legal .left .logo > svg {\n" + "        width: 100%;\n" + "      }\n" + "      .result-legal .right {\n" + "        text-align: right;\n" + "      }\n" + "      .result-legal .right a {\n" + "        color: #aeaeae;\n" + "        margin: 0 5px;\n" + "      }\n" + "    </style>\n" + "</head>\n" + "<body>\n" + "  <div id=\"main\">\n" + "    <div class=\"container\">\n" + "      <div class=\"result\">\n" + "        <div class=\"result-container\">\n" + "          <div class=\"result-header\">" + heading + "</div>\n" + "          <div class=\"result-body\">\n" + productHtml + "            <div class=\"result-text\">\n" + "              <p>" + message + "</p>\n" + "            </div>\n" + "          </div>\n" + "        </div>\n" + "        <div class=\"result-legal\">\n" + "          <div class=\"left\">\n" + companyHtml + "          </div>\n" + "          <div class=\"right\">\n" + helpHtml + licenseHtml + "          </div>\n" + "        </div>\n" + "      </div>\n" + "    </div>\n" + "  </div>\n" + "</body>\n" + "</html>";
}
/// <summary>
/// Handles one request to the embedded server. A request arriving on a thread other than bro is
/// handed to responseHandler and waited on. Otherwise the query, split at the first "?", is parsed
/// into formParams; only pairs with exactly a name and a value are kept, with values passed through
/// StringHelper.Ws.
/// </summary>
internal void HandleRedirect(string connectionId, string requestPath) {
if ((bro != null ) && !object.ReferenceEquals(CollectionHelper.j(), bro)) {
responseHandler.A(connectionId, requestPath);
WaitForResponseHandler();
return;
}
string path = requestPath;
string query = "";
int queryStart = requestPath.IndexOf("?", StringComparison.Ordinal);
if (queryStart > 0) {
path = StringHelper.Mc(requestPath, 0, queryStart);
query = StringHelper.Sy(requestPath, queryStart + 1);
}
bool success = false;
AudienceCollection pairs = new AudienceCollection();
SplitInto(query, "&", pairs);
formParams.Clear();
AudienceCollection pair = new AudienceCollection();
{
int index = 0;
for (; index < pairs.i(); index++) {
pair.t();
SplitInto(pairs.j(index), "=", pair);
if (pair.i() == 2) {
pair.W(1, StringHelper.Ws(pair.j(1)));
formParams.Add(new FormParam(pair.j(0), pair.j(1), false));
}
}
}
// For admin consent, success depends only on admin_consent being "true". The tenant, error and
// description are stored for the Microsoft365AdminConsent* settings.
if (responseType == 4) {
{
int index = 0;
for (; index < formParams.Count; index++) {
string name = ((FormParam)formParams[index]).i().ToLower(CultureInfo.InvariantCulture);
string value = ((FormParam)formParams[index]).t();
if (name.Equals("tenant")) {
adminConsentTenant = value;
}
else if (name.Equals("admin_consent")) {
success = StringHelper.SQ(value, "true");
adminConsentGranted = success;
}
else if (name.Equals("error")) {
adminConsentError = value;
}
else if (name.Equals("error_description")) {
adminConsentErrorDesc = value;
}
}
}
}
else if (IsResponseType(1)) {
// Browsers do not send the fragment that carries an implicit-flow token. The first request
// therefore gets a script page that re-requests the resolver path with the fragment as its query,
// and returning here keeps the server listening for that second request.
if (!path.Equals("/nsoftwareURLFragmentResolver")) {
string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (webServer.TG() ? "https://" : "http://") + webServer.Lk() + ":" + webServer.Lp() + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
string response = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nContent-Type: text/html\r\n";
response = response + "\r\n" + page;
webServer.m(connectionId, StringHelper.WT(response));
return;
}
// The resolver request is treated as the root so it gets the normal success or failure page
// instead of 404.
path = "/";
{
int index = 0;
for (; index < formParams.Count; index++) {
string name = ((FormParam)formParams[index]).i().ToLower(CultureInfo.InvariantCulture);
string value = ((FormParam)formParams[index]).t();
if (name.Equals("access_token")) {
this.SetAccessToken(value);
success = true;
}
else if (name.Equals("refresh_token")) {
SetRefreshToken(value);
}
else if (name.Equals("token_type")) {
SetTokenType(value);
}
else if (name.Equals("expires_in")) {
SetExpiresIn(value);
}
else if (name.Equals("code")) {
SetAuthCode(value);
}
}
}
}
else {
// Any other flow succeeds as soon as a "code" parameter, matched case-insensitively, is found, and
// the first one wins.
int index = 0;
for (; index < formParams.Count; index++) {
if (EqualsIgnoreCase(((FormParam)formParams[index]).i(), "code")) {
authCode = ((FormParam)formParams[index]).t();
success = true;
break;
}
}
}
bool notFound = false;
// Requests for any path other than "/" get 404 and leave the server running, so a stray request
// does not end the authorization wait.
if (path!= null && !path.Equals("/")) {
notFound = true;
}
if (successPage.Length == 0) {
successPage = BuildResponsePage(successHeading, successMessage);
}
if (failurePage.Length == 0) {
failurePage = BuildResponsePage(failureHeading, failureMessage);
}
string[] headers = new string[]{"Content-Type: text/html\r\n"};
string[] body = new string[]{success ? successPage : failurePage};
if (notFound) {
headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
body[0] = "Not Found";
}
Hw("Redirecting to the embedded web server.");
// The handler may replace headers[0] and body[0]. The reply is normalized afterwards: a status
// line is added if missing, a final CRLF ensured, and a Content-Length in UTF-8 bytes added if
// absent. For example, the body "Not Found" gets Content-Length: 9.
SendWebResponse(path, query, headers, body);
string reply = headers[0];
if (!reply.StartsWith("HTTP/", StringComparison.Ordinal)) {
reply = "HTTP/1.1 200 OK\r\n" + reply;
}
if (!reply.EndsWith("\r\n", StringComparison.Ordinal)) {
reply = reply + "\r\n";
}
if (reply.IndexOf("Content-Length", StringComparison.Ordinal) < 0) {
reply = reply + "Content-Length: " + StringHelper.EncodeUtf8(body[0]).Length + "\r\n";
}
reply = reply + "\r\n" + body[0];
webServer.m(connectionId, StringHelper.EncodeUtf8(reply));
webServer.A(connectionId);
// Only a handled request stops the server, which is what lets the browser wait loops, keyed on
// IsListening(), finish.
if (!notFound) {
webServer.B(false);
webServer.Stop();
}
}
/// <summary>
/// The arrays are passed through unchanged, so an event handler can rewrite the headers and body
/// that HandleRedirect then sends.
/// </summary>
public virtual void SendWebResponse(string path, string query, string[] headers, string[] body) {
if (events != null) {
events.NotifyListPair(path, query, headers, body);
}
}
/// <summary>
/// AuthorizeInBrowser and GetTokenImplicit read url[0] and command[0] back after this call. A
/// handler can therefore change the URL or blank the command to suppress the launch.
/// </summary>
public virtual void LaunchBrowser(string[] url, string[] command) {
if (events != null) {
events.NotifyListPairOnly(url, command);
}
}
public override void Vz(int code, string text) {
if (events != null) {
events.NotifyTextId(code, text);
}
}
public override void OY(string name, int count, string text, string extra) {
if (events != null) {
events.NotifyNamedCount(name, count, text);
}
}
public override void UO(string name, bool[] flags) {
if (events != null) {
events.NotifyFlagList(name, flags);
}
}
/// <summary>
/// The base behaviour runs before the owner is notified.
/// </summary>
public override void Ua(int code, string text) {
base.Ua(code, text);
if (events != null) {
events.NotifyIdText(code, text);
}
}
public override void VI(string first, string second) {
if (events != null) {
events.NotifyPairText(first, second);
}
}
public override void c(string first, string second, string third, string fourth, string fifth, bool flag) {
if (events != null) {
events.NotifyMessageFull(first, second, third, fourth, fifth, flag);
}
}
/// <summary>
/// Only code 1 is forwarded to the owner, here and in the two overrides after this one; other codes
/// are dropped.
/// </summary>
public override void Fk(int code) {
if (code == 1 && events != null) {
events.NotifyMessageCode(code);
}
}
public override void OV(int code, long position, int length, byte[] data) {
if (code == 1 && events != null) {
events.NotifyMessageData(code, position, length, data);
}
}
public override void Fs(int code) {
if (code == 1 && events != null) {
events.NotifyCode(code);
}
}
public override void VL(int code, string text) {
if (events != null) {
events.NotifyIdTextAlt(code, text);
}
}
public override void rM(string name, int count, string text) {
if (events != null) {
events.NotifyMessageCount(name, count, text);
}
}
public override void OD(int code, string first, string second) {
if (events != null) {
events.NotifyMessageTriple(code, first, second);
}
}
/// <summary>
/// Collects a process's stderr lines, each followed by a newline. Empty lines are skipped, so
/// whitespace-free blank output does not make RunCommand throw.
/// </summary>
private sealed class ErrorCollector {
public System.Text.StringBuilder Output;
public ErrorCollector() {
}
internal void OnErrorData(object sender, DataReceivedEventArgs e) {
if (!string.IsNullOrEmpty(e.Data)) {
Output.Append(e.Data + System.Environment.NewLine);
}
}
}
}
}
