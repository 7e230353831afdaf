/*
 * Replays recorded HTTP exchanges from a test file instead of sending real requests. The test data
 * from the connection settings is split into lines, and one directive line is chosen per call.
 * ReadDirectives picks that line, using the static nextDataCount to step through chained blocks
 * across calls. ApplyDirectives turns its entries into a TestDirectives record of line ranges and
 * flags. ProcessRequest then checks the submitted URL, method, headers and body against the file,
 * and writes the recorded request and response bytes to the sink or the response stream.
 */
using System;
using System.Text;
namespace SqlFunctions {
internal class OfflineTestReplayer {
/// <summary>
/// Index of the directive line chosen by the latest ReadDirectives call. ApplyDirectives adds it to
/// every relative line range, so ReadDirectives must run first.
/// </summary>
private int workingLine;
/// <summary>
/// Reset at the start of each ProcessRequest and set by RequestInterrupt, so only an interrupt
/// during the current replay satisfies an Interrupted directive.
/// </summary>
private bool interruptCalled;
private readonly ConnectionSettings3 settings;
private readonly string testData;
public OfflineTestReplayer(ConnectionSettings3 connectionSettings) {
this.settings = connectionSettings;
this.testData = connectionSettings.GetPostData();
}
/// <summary>
/// Shared by every instance: how many nextdata jumps the next ReadDirectives call makes, so
/// successive requests replay successive blocks of one file.
/// </summary>
static int nextDataCount = 0;
/// <summary>
/// Test data seen by the last UpdateFileTracking call; used to notice when a different test file is
/// in use.
/// </summary>
static string lastTestData = "";
/// <summary>
/// Restarts block stepping at the first directive line whenever the test data differs from the
/// previous call's.
/// </summary>
public void UpdateFileTracking() {
if(!this.testData.Equals(OfflineTestReplayer.lastTestData)) {
OfflineTestReplayer.ResetNextDataCount();
}
OfflineTestReplayer.lastTestData = this.testData;
}
public static string FetchVerifier(ConnectionSettings3 connectionSettings, string url, string host, int port) {
try {
connectionSettings.SetUrl(url);
RequestExecutor executor = new RequestExecutor(connectionSettings);
string response = new PayloadListener().Execute(executor, "POST");
JsonNavigator json = new JsonNavigator();
json.G(response);
((IJsonNavigator)json).G("/");
// An object with no children means the response held nothing to check against.
if(json.X()==0) {
throw new ProviderException("", "There is a problem with the test file.");
}
TypedHashtable<string,string> values = new TypedHashtable<string,string>();
for(int index = 0;index<json.X();index++) {
values.Put(json.c(index).ToLower(),StringUtil2.oT(json.r(index),"\"",""));
}
string expectedHost = values.Get("localhost");
int expectedPort = StringUtil2.z(values.Get("localport"),0);
if("localhost".Equals(host)) {
host = "127.0.0.1";
}
if("localhost".Equals(expectedHost)) {
expectedHost = "127.0.0.1";
}
if(!host.Equals(expectedHost)) {
throw new ProviderException("", "A different localhost was expected");
}
else if(port!=expectedPort) {
throw new ProviderException("", "A different port was expected");
}
return values.Get("verifier");
}
catch(ProviderException ex) {
OfflineTestReplayer.ResetNextDataCount();
throw new ProviderException("", StringUtil2.QA(ex));
}
}
public static void ResetNextDataCount() {
OfflineTestReplayer.nextDataCount = 0;
}
public void RequestInterrupt() {
this.interruptCalled = true;
}
/// <summary>
/// Replays one exchange. The order is: parse directives, check the URL, method and request headers,
/// then emit status and response headers, choose the response source, check and write the request
/// body, write the response, and finally enforce an expected interrupt. Checks that throw stop the
/// replay before any body bytes are written.
/// </summary>
public void ProcessRequest(TimedLogSink sink, string method, object postData) {
this.interruptCalled = false;
string charset = this.settings.GetCharset();
string content = (!StringUtil2.w(this.testData, "base64://", true))?StringUtil2.u(this.testData, "utf-8"): StringUtil2.oN(StringHelper.Y(this.testData, 9));
// CRLF is the default line separator. Text data without CRLF falls back to LF, or to an empty
// separator when it has no newlines at all. Byte data always keeps CRLF.
string separator = "\r\n";
if(!this.settings.IsByteData() && !content.Contains("\r\n")) {
if(content.Contains("\n")) {
separator = "\n";
}
else {
separator = "";
}
}
TestDirectives directives = new TestDirectives();
string[] lines = StringUtil2.a(content, false, separator, false);
directives.Lines = lines;
try {
// With an empty separator no directive line is parsed, so every directive keeps its default from
// TestDirectives.
if(separator.Length>0) {
string[] directiveParts = this.ReadDirectives(lines);
this.ApplyDirectives(directives, directiveParts);
}
string requestText = "";
string responseText = "";
FileByteStream responseStream = null;
if(!StringUtil2.ge(directives.ExpectedUrl)) {
this.ValidateExpectedUrl(directives);
}
string expectedMethod = directives.GetExpectedMethod();
if(!StringUtil2.ge(expectedMethod) && !StringHelper.n(expectedMethod, method)) {
throw new LocalizedException("The submitted method does not match the expected method. Submitted " + method + ". Expected " + expectedMethod + ".\r\nLines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart);
}
if(directives.HasRequestHeaderChecks()) {
this.ValidateRequestHeaders(directives, sink);
}
if(directives.HasRequestLines()) {
requestText = this.GetRequestLines(directives);
}
if(!StringUtil2.ge(directives.StatusCode)) {
sink.AddCount(0);
}
// A FireDisconnect directive emits a warning and returns before any request or response body is
// written. It also takes priority over the connection-reset directive.
if(directives.FireDisconnect) {
sink.AddWarning(1, "Disconnect error");
return;
}
else if(directives.ResetConnection) {
throw new LocalizedException("Cannot conclude ssl handshake. Cause: Connection reset.");
}
// The status line is sent as HTTP 1.1, using the StatusCode directive value and 200 as the
// fallback passed to z.
if(!StringUtil2.ge(directives.StatusCode)) {
sink.AddCode("1.1", StringUtil2.z(directives.StatusCode,200), "");
}
if(directives.HasResponseHeaders()) {
this.ApplyResponseHeaders(directives, sink);
}
if(!StringUtil2.ge(directives.StatusCode)) {
sink.AddCount(1);
}
// Inline response lines win over a streamresponse file when both are given. With neither, the
// response text stays empty and an empty body is written.
if(directives.HasResponseLines()) {
responseText = this.GetResponseLines(directives);
}
else if(!StringUtil2.ge(directives.ResponseStreamPath)) {
try {
responseStream = new FileByteStream(directives.ResponseStreamPath);
}
catch(System.Exception accessError) {
throw new ProviderException("HttpOfflineTestReader", "Could not access " + directives.ResponseStreamPath + ": " + StringUtil2.QA(accessError), accessError);
}
}
try {
// The body check and the request-bytes write happen only when the file declares request lines.
if(!StringUtil2.ge(requestText)) {
this.ValidateRequestBody(requestText, postData, directives);
byte[] requestBytes = directives.EncodeRequest?StringUtil2.oR(requestText):StringUtil2.QS(requestText, charset);
// Request bytes go to sink slot 0 with no output stream. Response bytes use slot 1 and are copied
// to the settings' response stream when it is non-null.
this.WriteBytes(sink, requestBytes, null, 0, this.settings.GetTransferDataLimit());
}
if(responseStream==null) {
byte[] responseBytes = directives.EncodeResponse?StringUtil2.oR(responseText):StringUtil2.QS(responseText, charset);
this.WriteBytes(sink, responseBytes, this.settings.GetResponseStream(), 1, this.settings.GetTransferDataLimit());
}
else {
this.CopyStream(sink, responseStream, this.settings.GetResponseStream(), 1, this.settings.GetTransferDataLimit());
}
}
catch(System.Exception writeError) {
throw new ProviderException("HttpOfflineTestReader", StringUtil2.QA(writeError), writeError);
}
// The Interrupted directive demands that RequestInterrupt was called while this replay ran. It
// then ends the call with an "Interrupted." error, even after a successful write.
if(directives.Interrupted) {
if(!this.interruptCalled) {
throw new ProviderException("HttpOfflineTestReader", "Expected the connection to be interrupted, but interrupt() was not called");
}
throw new LocalizedException("Interrupted.");
}
}
catch(ExecutionError executionError) {
throw executionError;
}
catch(ProviderException) {
OfflineTestReplayer.ResetNextDataCount();
throw;
}
}
string[] ReadDirectives(string[] fileLines) {
int skipped = 0;
string[] parts;
this.workingLine = 0;
do {
if(this.workingLine>=fileLines.Length) {
// A nextdata offset that lands past the end of the file fails here.
throw new LocalizedException("The working line: " + this.workingLine + " is greater than file lines.");
}
parts = StringUtil2.SG(fileLines[this.workingLine], "|");
for(int index = 0;index<parts.Length;index++) {
parts[index] = StringUtil2.oT(parts[index],"%7C","|");
parts[index] = StringUtil2.oT(parts[index]," =","=");
}
bool jumped = false;
if(OfflineTestReplayer.nextDataCount>0 && skipped!=OfflineTestReplayer.nextDataCount && fileLines[this.workingLine].ToLower().Contains("nextdata=")) {
foreach(string part in parts) {
if(part.ToLower().StartsWith("nextdata=")) {
this.workingLine+=StringUtil2.gU(StringHelper.Y(part, 9));
skipped++;
jumped = true;
break;
}
}
}
if(!jumped) {
break;
}
}
while (true);
if(skipped==OfflineTestReplayer.nextDataCount && fileLines[this.workingLine].ToLower().Contains("nextdata=")) {
OfflineTestReplayer.nextDataCount++;
}
else {
OfflineTestReplayer.ResetNextDataCount();
}
return parts;
}
/// <summary>
/// Parses each '|'-separated entry case-insensitively. Range values are "start,end" offsets
/// relative to the directive line. Offset 1 means the line just after it. With the directive on
/// line index 3, RequestLines=1,3 becomes 5..7, which the readers use as array indices 4..6. An
/// entry with no comma after its first character leaves that range at -1.
/// </summary>
void ApplyDirectives(TestDirectives directives, string[] parts) {
foreach(string entry in parts) {
string value = entry.Trim();
string lower = value.ToLower();
if(lower.StartsWith("requestheaders=")) {
value = StringHelper.Y(value, 15);
if(value.IndexOf(",")>0) {
directives.RequestHeadersStart = StringUtil2.gU(StringHelper.e(value, 0, value.IndexOf(",")).Trim());
// The adjustment is skipped for -1, so an unset end keeps its sentinel.
if(directives.RequestHeadersStart!=-1 && directives.RequestHeadersStart+this.workingLine+1>0) {
directives.RequestHeadersStart = directives.RequestHeadersStart+this.workingLine+1;
}
directives.RequestHeadersEnd = StringUtil2.gU(StringHelper.Y(value, value.IndexOf(",")+1).Trim());
if(directives.RequestHeadersEnd!=-1 && directives.RequestHeadersEnd+this.workingLine+1>0) {
directives.RequestHeadersEnd = directives.RequestHeadersEnd+this.workingLine+1;
}
}
}
else if(lower.StartsWith("requestlines=")) {
value = StringHelper.Y(value, 13);
if(value.IndexOf(",")>0) {
directives.RequestLinesStart = StringUtil2.gU(StringHelper.e(value, 0, value.IndexOf(",")).Trim());
if(directives.RequestLinesStart!=-1 && directives.RequestLinesStart+this.workingLine+1>0) {
directives.RequestLinesStart = directives.RequestLinesStart+this.workingLine+1;
}
directives.RequestLinesEnd = StringUtil2.gU(StringHelper.Y(value, value.IndexOf(",")+1).Trim());
if(directives.RequestLinesEnd!=-1 && directives.RequestLinesEnd+this.workingLine+1>0) {
directives.RequestLinesEnd = directives.RequestLinesEnd+this.workingLine+1;
}
}
}
else if(lower.StartsWith("responselines=")) {
value = StringHelper.Y(value, 14);
if(value.IndexOf(",")>0) {
directives.ResponseLinesStart = StringUtil2.gU(StringHelper.e(value, 0, value.IndexOf(",")).Trim());
if(directives.ResponseLinesStart!=-1 && directives.ResponseLinesStart+this.workingLine+1>0) {
directives.ResponseLinesStart = directives.ResponseLinesStart+this.workingLine+1;
}
directives.ResponseLinesEnd = StringUtil2.gU(StringHelper.Y(value, value.IndexOf(",")+1).Trim());
if(directives.ResponseLinesEnd!=-1 && directives.ResponseLinesEnd+this.workingLine+1>0) {
directives.ResponseLinesEnd = directives.ResponseLinesEnd+this.workingLine+1;
}
}
}
else if(lower.StartsWith("responseheaders=")) {
value = StringHelper.Y(value, 16);
if(value.IndexOf(",")>0) {
directives.ResponseHeadersStart = StringUtil2.gU(StringHelper.e(value, 0, value.IndexOf(",")).Trim());
if(directives.ResponseHeadersStart!=-1 && directives.ResponseHeadersStart+this.workingLine+1>0) {
directives.ResponseHeadersStart = directives.ResponseHeadersStart+this.workingLine+1;
}
directives.ResponseHeadersEnd = StringUtil2.gU(StringHelper.Y(value, value.IndexOf(",")+1).Trim());
if(directives.ResponseHeadersEnd!=-1 && directives.ResponseHeadersEnd+this.workingLine+1>0) {
directives.ResponseHeadersEnd = directives.ResponseHeadersEnd+this.workingLine+1;
}
}
}
else if(lower.StartsWith("validaterequest=")) {
// Sets how ValidateRequestBody compares the request body: url, xml, json, the JSON-lines variants
// or text.
directives.RequestType = StringHelper.Y(value, 16).Trim();
}
else if(lower.Equals("caseinsensitive")) {
directives.CaseSensitive = false;
}
else if(lower.Equals("ignoreorder")) {
directives.IgnoreOrder = true;
}
else if(lower.Equals("validaterequestheaders")) {
directives.ValidateRequestHeadersEnabled = true;
}
else if(lower.Equals("encoderequest")) {
directives.EncodeRequest = true;
}
else if(lower.Equals("encoderesponse")) {
directives.EncodeResponse = true;
}
else if(lower.StartsWith("statuscode=")) {
directives.StatusCode = StringHelper.Y(value, 11).Trim();
}
else if(lower.StartsWith("validateurl=")) {
directives.ExpectedUrl = StringHelper.Y(value, 12).Trim();
}
else if(lower.StartsWith("validatehttpmethod=")) {
directives.SetExpectedMethod(StringHelper.Y(value, 19).Trim());
}
else if(lower.Equals("firedisconnect")) {
directives.FireDisconnect = true;
}
else if(lower.Equals("normalizenewlines")) {
directives.NormalizeNewlines = true;
}
else if(lower.Equals("ressetconnection")) {
// The directive key is matched only in exactly this spelling.
directives.ResetConnection = true;
}
else if(lower.Equals("interrupted")) {
directives.Interrupted = true;
}
else if(lower.StartsWith("skipheaders=")) {
// The skip lists are taken from the lower-cased entry, so their values compare in lower case.
// Headers are split on ',', URL parameters and request elements on '+'.
directives.SkipHeaders = StringUtil2.SG(StringHelper.Y(lower, 12), ",");
}
else if(lower.StartsWith("skipurlparameters=")) {
directives.SkipUrlParameters = StringUtil2.SG(StringHelper.Y(lower, 18), "+");
}
else if(lower.StartsWith("skiprequestelements=")) {
directives.SkipRequestElements = StringUtil2.SG(StringHelper.Y(lower, 20), "+");
}
else if(lower.StartsWith("streamresponse=")) {
// The stream file path is built by combining a folder value taken from the test data with the
// lower-cased name given in the directive.
string folder = StringUtil2.f(this.testData);
directives.ResponseStreamPath = StringUtil2.k(folder, StringHelper.Y(lower, 15));
}
}
}
void ValidateExpectedUrl(TestDirectives directives) {
OfflineTestReplayer.ValidateUrl(directives, directives.ExpectedUrl, this.settings.GetUrl());
}
/// <summary>
/// Compares a submitted URL with an expected one by the part before '?' and by the set of query
/// parameters. Empty parameters and those whose text starts with a SkipUrlParameters prefix are
/// dropped from both sides before comparing. With null directives nothing is skipped and messages
/// carry no line numbers. Parameter order does not matter. For example, "a=1&amp;b=2" matches
/// "b=2&amp;a=1".
/// </summary>
public static void ValidateUrl(object directivesObject, string expectedUrl, string submittedUrl) {
TestDirectives directives = (TestDirectives)directivesObject;
TypedList<string> submittedParams = new TypedList<string>();
TypedList<string> expectedParams = new TypedList<string>();
string expectedBase = expectedUrl;
string submittedBase = submittedUrl;
if(expectedUrl.IndexOf('?')>0 && expectedUrl.Length>expectedUrl.IndexOf('?')) {
expectedParams = StringUtil2.oB(StringUtil2.SG(StringHelper.Y(expectedUrl, expectedUrl.IndexOf('?') + 1), "&"));
for(int index = 0;index<expectedParams.GetCount();index++) {
if(!StringUtil2.ge(expectedParams.ItemAt(index))) {
if(directives==null || !OfflineTestReplayer.MatchesAnyPrefix(directives.SkipUrlParameters, expectedParams.ItemAt(index))) {
expectedParams.SetAt(StringUtil2.gf((string)expectedParams[index]), index);
continue;
}
}
// Removes the dropped parameter and steps the index back so the entry shifted into this slot is
// also examined.
expectedParams.TakeAt(index);
index--;
}
expectedBase = StringHelper.e(expectedUrl, 0, expectedUrl.IndexOf('?'));
}
if(submittedUrl.IndexOf('?')>0 && submittedUrl.Length>submittedUrl.IndexOf('?')) {
submittedParams = StringUtil2.oB(StringUtil2.SG(StringHelper.Y(submittedUrl, submittedUrl.IndexOf('?') + 1), "&"));
for(int index = 0;index<submittedParams.GetCount();index++) {
if(!StringUtil2.ge(submittedParams.ItemAt(index))) {
if(directives==null || !OfflineTestReplayer.MatchesAnyPrefix(directives.SkipUrlParameters, submittedParams.ItemAt(index))) {
submittedParams.SetAt(StringUtil2.gf((string)submittedParams[index]), index);
continue;
}
}
submittedParams.TakeAt(index);
index--;
}
submittedBase = StringHelper.e(submittedUrl, 0, submittedUrl.IndexOf('?'));
}
if(!StringUtil2.gf(submittedBase).Equals(StringUtil2.gf(expectedBase))) {
throw new LocalizedException("The submitted url does not match the expected url.\r\nSubmitted " + submittedUrl + (".\r\nExpected " + expectedUrl) + ((directives!=null)?(".\r\nLines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart):""));
}
// Counts are compared before membership. Each expected parameter must then appear somewhere in the
// submitted list. Because membership is only checked one way, a repeated expected parameter is
// satisfied by a single submitted copy as long as the counts agree.
if(submittedParams.GetCount()!=expectedParams.GetCount()) {
throw new LocalizedException("The number of submitted parameters does not match the expected parameters.\r\nSubmitted " + submittedUrl + ((directives!=null)?(".\r\nExpected " + expectedUrl + ".\r\nLines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart):""));
}
TextBuilder missing = new TextBuilder();
foreach(string param in expectedParams) {
if(!submittedParams.Contains(param)) {
missing.oS(((missing.P()>0)?"&":"") + param);
}
}
if(missing.P()>0) {
throw new LocalizedException("The submitted parameters do not match the expected parameters.\r\nMissing parameters include " + missing.ToString() + ((directives!=null)?(".\r\nLines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart):""));
}
}
/// <summary>
/// True when value starts with any of the prefixes, with matching delegated to w. An empty prefix
/// array always gives false.
/// </summary>
static bool MatchesAnyPrefix(string[] prefixes, string value) {
foreach(string prefix in prefixes) {
if(StringUtil2.w(value, prefix, true)) {
return true;
}
}
return false;
}
/// <summary>
/// Checks the header lines in the file's RequestHeaders range against headers the settings would
/// send. expectedCount is end minus start, one less than the number of lines in the range. For
/// example, range 5..9 holds five lines but needs four matches. Skipped headers lower the target.
/// Header names absent from the built headers neither match nor fail.
/// </summary>
void ValidateRequestHeaders(TestDirectives directives, TimedLogSink sink) {
int expectedCount = 0;
if(directives.RequestHeadersEnd>directives.RequestHeadersStart-1 && directives.RequestHeadersStart-1>-1 && directives.RequestHeadersEnd<=directives.Lines.Length) {
SynchronizedHashtable headers = this.settings.BuildRequestHeaders();
int matched = 0;
expectedCount = directives.RequestHeadersEnd-directives.RequestHeadersStart;
for(int lineIndex = directives.RequestHeadersStart - 1;lineIndex<directives.RequestHeadersEnd;lineIndex++) {
// Once skips bring the target to zero, nothing else in the range is checked.
if(expectedCount==0) {
return;
}
string line = directives.Lines[lineIndex];
// Lines starting with ':' are ignored. A line with no colon is accepted only if it contains
// "HTTP", which allows a request line to sit in the range.
if(!line.StartsWith(":")) {
if(line.IndexOf(':')<0) {
if(!line.Contains("HTTP")) {
throw new LocalizedException("The request header (" + line + ") is not valid.");
}
}
else {
string name = StringHelper.e(line, 0, line.IndexOf(":"));
string value = StringHelper.Y(line, line.IndexOf(":") + 1).Trim();
// Every header line is recorded in the sink under a lower-cased name, before any skip or match
// decision.
sink.AddText("HttpOfflineTestRequestHeaders:" + name.ToLower(), value);
if(StringUtil2.cY(directives.SkipHeaders, name.ToLower())) {
expectedCount--;
}
else if(StringUtil2.ch(name, "Host") || StringUtil2.ch(name, "User-Agent") || StringUtil2.ch(name, "Content-Length")) {
matched++;
}
else if(StringUtil2.ch(name, "Accept-Encoding") && StringUtil2.ch(value, "gzip, deflate")) {
matched++;
}
else if(headers.ContainsKey(name)) {
string actual = (string)headers.GetValue(name);
// OAuth Authorization headers are compared only after per-request timestamp, nonce and signature
// values are replaced with fixed placeholders.
if(name.Equals("Authorization")&& value.Contains("OAuth")) {
value = this.NormalizeOAuthHeader(value);
actual = this.NormalizeOAuthHeader(actual);
}
else if(StringUtil2.ch((string)headers.GetValue("Authorization"), value)) {
matched++;
continue;
}
if(!actual.Equals(value)) {
throw new LocalizedException("The request header (" + name + ") value does not match: " + ("\r\nExpected: " + value) + ("\r\nActual: " + actual));
}
matched++;
}
}
}
}
if(matched<expectedCount) {
throw new LocalizedException("There is a problem with the test. Please make sure all the RequestHeaders are set properly.");
}
}
else {
throw new LocalizedException("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
}
}
/// <summary>
/// Joins the RequestLines range, inclusive and 1-based after adjustment, into one string. Text data
/// gets CRLF after every line, including the last. Byte data gets no separators.
/// </summary>
string GetRequestLines(TestDirectives directives) {
TextBuilder builder = new TextBuilder();
if(directives.RequestLinesEnd>directives.RequestLinesStart-1 && directives.RequestLinesStart-1>-1 && directives.RequestLinesEnd<=directives.Lines.Length) {
for(int index = directives.RequestLinesStart - 1;index<directives.RequestLinesEnd;index++) {
builder.oS(directives.Lines[index]);
if(!this.settings.IsByteData()) {
builder.oS("\r\n");
}
}
}
else {
throw new LocalizedException("There is a problem with the test. Please make sure the RequestLines are set properly.");
}
return builder.ToString();
}
/// <summary>
/// Emits each header line in the ResponseHeaders range to the sink. Each header is split at ": " by
/// default. A line starting with ':' is not a header. It switches the delimiter to ":" for the
/// lines after it.
/// </summary>
void ApplyResponseHeaders(TestDirectives directives, TimedLogSink sink) {
string delimiter = ": ";
if(directives.ResponseHeadersEnd>directives.ResponseHeadersStart-1 && directives.ResponseHeadersStart-1>-1 && directives.ResponseHeadersEnd<=directives.Lines.Length) {
for(int index = directives.ResponseHeadersStart - 1;index<directives.ResponseHeadersEnd;index++) {
string line = directives.Lines[index];
if(line.StartsWith(":")) {
delimiter = ":";
}
else {
try {
int position = line.IndexOf(delimiter);
string name = StringHelper.e(line, 0, position);
string value = StringHelper.Y(line, position + delimiter.Length);
// A Set-Cookie header is also recorded as a cookie, split at the first '=' into name and value.
if(StringUtil2.ch(name, "Set-Cookie")) {
int equalsIndex = value.IndexOf("=");
string cookieName = StringHelper.e(value, 0, equalsIndex);
sink.AddRecord(cookieName, StringHelper.Y(value, equalsIndex + 1), null, null, null, false);
}
sink.AddText("HttpOfflineTestResponseHeaders:" + name.ToLower(), value);
}
catch(System.Exception) {
throw new LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
}
}
}
}
else {
throw new LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
}
}
/// <summary>
/// Same joining rules as GetRequestLines, applied to the ResponseLines range.
/// </summary>
string GetResponseLines(TestDirectives directives) {
TextBuilder builder = new TextBuilder();
if(directives.ResponseLinesEnd>directives.ResponseLinesStart-1 && directives.ResponseLinesStart-1>-1 && directives.ResponseLinesEnd<=directives.Lines.Length) {
for(int index = directives.ResponseLinesStart - 1;index<directives.ResponseLinesEnd;index++) {
builder.oS(directives.Lines[index]);
if(!this.settings.IsByteData()) {
builder.oS("\r\n");
}
}
}
else {
throw new LocalizedException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
}
return builder.ToString();
}
/// <summary>
/// Checks the submitted body against the file's request text using the RequestType directive, which
/// defaults to xml. CaseSensitive, IgnoreOrder and SkipRequestElements carry through to the
/// structural comparisons. A null submission fails immediately because request text was declared.
/// </summary>
void ValidateRequestBody(string expected, object submitted, TestDirectives directives) {
if(submitted==null) {
throw new LocalizedException("Component failed to submit postdata when postdata was expected.");
}
byte[] submittedBytes = ((submitted is byte[])?(byte[])submitted:null);
string submittedText = ((submitted is string)?(string)submitted:StringUtil2.Qh(submittedBytes));
string requestType = directives.RequestType.ToLower();
if(requestType.Equals("url")) {
// Both bodies get the same "URL?" prefix, so ValidateUrl compares them only as parameter sets.
OfflineTestReplayer.ValidateUrl(directives, "URL?" + (directives.EncodeRequest?StringUtil2.oN(expected).Trim():expected.Trim()), "URL?" + submittedText.Trim());
}
else if(requestType.Equals("xml")) {
XmlNavigator submittedXml = new XmlNavigator();
XmlNavigator expectedXml = new XmlNavigator();
submittedXml.tk("ResolveXPathOnSet=false");
expectedXml.tk("ResolveXPathOnSet=false");
submittedXml.tG(submittedText);
expectedXml.tG(expected);
// Both documents are positioned on their first top-level element before the recursive comparison.
submittedXml.tv("/[1]");
expectedXml.tv("/[1]");
try {
this.CompareXml(submittedXml, expectedXml, directives.CaseSensitive, directives.IgnoreOrder, directives.SkipRequestElements);
}
catch(ProviderException ex) {
// Comparison errors are re-raised with the directive line ranges so the failing block in the test
// file can be located.
throw new ProviderException("", ex.P() + " Lines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart + ".");
}
}
else if(requestType.Equals("json")) {
JsonNavigator submittedJson = new JsonNavigator();
JsonNavigator expectedJson = new JsonNavigator();
submittedJson.G(submittedText);
expectedJson.G(expected);
((IJsonNavigator)submittedJson).G("/");
((IJsonNavigator)expectedJson).G("/");
try {
this.CompareJson(submittedJson, expectedJson, directives.CaseSensitive, directives.IgnoreOrder, directives.SkipRequestElements);
}
catch(ProviderException ex) {
throw new ProviderException("", ex.P() + " Lines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart + ".");
}
}
else if(requestType.Equals("ndjson") || requestType.Equals("ldjson") || requestType.Equals("jsonlines") || requestType.Equals("jsonl")) {
// JSON-lines bodies are split on '\n'. Each line pair is compared as its own JSON document. The
// error includes the failing index.
string[] submittedLines = StringUtil2.ox(submittedText, true, "\n");
string[] expectedLines = StringUtil2.ox(expected, true, "\n");
if(submittedLines.Length!=expectedLines.Length) {
throw new LocalizedException("Unable to validate " + directives.RequestType + " request.  The number of submitted lines does not match the number of lines in the file.");
}
for(int index = 0;index<submittedLines.Length;index++) {
JsonNavigator submittedJson = new JsonNavigator();
JsonNavigator expectedJson = new JsonNavigator();
submittedJson.G(submittedLines[index]);
expectedJson.G(expectedLines[index]);
((IJsonNavigator)submittedJson).G("/");
((IJsonNavigator)expectedJson).G("/");
try {
this.CompareJson(submittedJson, expectedJson, directives.CaseSensitive, directives.IgnoreOrder, directives.SkipRequestElements);
}
catch(ProviderException ex) {
throw new ProviderException("", ex.P() + " Lines: " + directives.RequestLinesStart + "-" + directives.ResponseLinesStart + "; Index: " + index + ".");
}
}
}
else if(requestType.Equals("text")) {
// For text bodies without EncodeRequest, the submitted bytes are decoded with the configured
// charset. The trimmed submitted string is used when that result fails the ge check.
string actualText = null;
if(directives.EncodeRequest) {
if(submittedBytes!=null) {
actualText = StringUtil2.oY(submittedBytes);
}
else {
actualText = StringUtil2.oI(submittedText.Trim());
}
}
else {
actualText = StringUtil2.QQ(submittedBytes, this.settings.GetCharset());
if(StringUtil2.ge(actualText)) {
actualText = submittedText.Trim();
}
}
string expectedText = expected;
// Expected text is trimmed only for text data, because byte data keeps its exact bytes.
if(!this.settings.IsByteData()) {
expectedText = expectedText.Trim();
}
// NormalizeNewlines turns CRLF into LF on both sides. It then trims only the submitted text.
if(directives.NormalizeNewlines) {
actualText = actualText.Replace("\r\n", "\n");
expectedText = expectedText.Replace("\r\n", "\n");
actualText = actualText.Trim();
}
// Case-sensitive mode needs exact equality. Otherwise the two strings are compared with ch.
if(!(directives.CaseSensitive && expectedText.Equals(actualText) || !directives.CaseSensitive && StringUtil2.ch(expectedText, actualText))) {
throw new LocalizedException("The submitted request text does not match the expected request text." + ("\r\nSubmitted: " + actualText + ".") + ("\r\nExpected: " + expected.Trim()));
}
}
else {
throw new LocalizedException("Unable to validate a request of type " + directives.RequestType + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
}
}
/// <summary>
/// Recursively compares the element each navigator is positioned on. The order is name, prefix,
/// child count and attribute count, then attributes looked up by name and prefix regardless of
/// position, then the element value, then the children. Both navigators hold a current position
/// that the recursion moves and restores, so callers must position them first.
/// </summary>
void CompareXml(XmlNavigator submitted, XmlNavigator expected, bool caseSensitive, bool ignoreOrder, string[] skipElements) {
if((!caseSensitive && !expected.Q().ToLower().Equals(submitted.Q().ToLower()) || caseSensitive && !expected.Q().Equals(submitted.Q()))) {
throw new LocalizedException("Element names do not match. Expected " + expected.Q() + " but found " + submitted.Q());
}
else if((!caseSensitive && !expected.w().ToLower().Equals(submitted.w().ToLower()) || caseSensitive && !expected.w().Equals(submitted.w()))) {
throw new LocalizedException("Prefixes do not match. For element " + expected.Q() + " expected prefix " + expected.w() + " but found " + submitted.w());
}
else if(expected.P()!=submitted.P()) {
throw new LocalizedException("Children count does not match for element " + expected.Q() + ".");
}
else if(expected.b()!=submitted.b()) {
throw new LocalizedException("Attribute count does not match for element " + expected.Q() + ".");
}
for(int attr = 0;attr<expected.b();attr++) {
string attrName = expected.k(attr);
string attrPrefix = expected.G(attr);
string attrValue = expected.L(attr);
string foundName = null;
string foundPrefix = null;
string foundValue = null;
for(int candidate = 0;candidate<submitted.b();candidate++) {
if(StringUtil2.ch(attrName, submitted.k(candidate)) && StringUtil2.ch(attrPrefix, submitted.G(candidate))) {
foundName = submitted.k(candidate);
foundPrefix = submitted.G(candidate);
foundValue = submitted.L(candidate);
break;
}
}
if(foundName==null) {
throw new LocalizedException("Provider missing attribute [" + attrName + "] for element [" + expected.Q() + "]");
}
else if(caseSensitive && !attrName.Equals(foundName)) {
throw new LocalizedException("Attributes do not match for element " + expected.Q() + ". Expected attribute named " + expected.k(attr) + " but instead found " + submitted.k(attr) + ".");
}
else if(caseSensitive && !attrPrefix.Equals(foundPrefix) || !caseSensitive && !StringUtil2.ch(attrPrefix, foundPrefix)) {
throw new LocalizedException("Attribute prefixes do not match for element " + expected.Q() + " attribute " + expected.k(attr) + ". Expected prefix " + expected.G(attr) + " but instead found " + submitted.G(attr) + ".");
}
else if(!attrValue.Equals(foundValue)) {
throw new LocalizedException("Attribute values do not match for element " + expected.Q() + " attribute " + expected.k(attr) + ". Expected value " + expected.L(attr) + " but instead found " + submitted.L(attr) + ".");
}
}
// An expected value of "*" or an element name matching a skip prefix allows any submitted value.
if(!OfflineTestReplayer.MatchesAnyPrefix(skipElements, expected.Q()) && !expected.c().Equals("*") && !expected.c().Equals(submitted.c())) {
throw new LocalizedException("Element values do not match. Expected element " + expected.Q() + " to have value " + expected.c() + ", but instead found " + submitted.c() + ".");
}
int childCount = expected.P();
for(int child = 0;child<childCount;child++) {
string expectedPath = expected.Y();
string submittedPath = submitted.Y();
expected.tv(expectedPath + "/[" + (child + 1) + "]");
int submittedCount = submitted.P();
submitted.tv(submittedPath + "/[" + (child + 1) + "]");
// With IgnoreOrder, a positional child whose name differs triggers a search of all submitted
// children for the first one with the expected name. The navigator stays on the found child. For
// example, expected <a/><b/> against submitted <b/><a/> pairs a with the second submitted child.
if(ignoreOrder && !StringUtil2.ch(submitted.Q(), expected.Q())) {
bool found = false;
for(int candidate = 0;candidate<submittedCount;candidate++) {
submitted.tv(submittedPath + "/[" + (candidate + 1) + "]");
if(StringUtil2.ch(submitted.Q(), expected.Q())) {
found = true;
break;
}
}
if(!found) {
throw new LocalizedException("Element name not found in submitted xml. Expected " + expected.Q() + " but could not find it.");
}
}
this.CompareXml(submitted, expected, caseSensitive, ignoreOrder, skipElements);
// Restoring both positions after recursion is required so the next child path is built from the
// parent element.
expected.tv(expectedPath);
submitted.tv(submittedPath);
}
}
/// <summary>
/// Recursive counterpart of CompareXml for JSON. It compares name, child count and value (unless
/// skipped), then each child by position. Children are addressed as path + "/[n]" and both
/// navigators return to path after each recursion.
/// </summary>
void CompareJson(JsonNavigator submitted, JsonNavigator expected, bool caseSensitive, bool ignoreOrder, string[] skipElements) {
if((!caseSensitive && !expected.f().ToLower().Equals(submitted.f().ToLower()) || caseSensitive && !expected.f().Equals(submitted.f()))) {
throw new LocalizedException("Element names do not match. Expected " + expected.f() + " but found " + submitted.f());
}
else if(expected.X()!=submitted.X()) {
throw new LocalizedException("Children count does not match for element " + expected.f() + ".");
}
else if(!OfflineTestReplayer.MatchesAnyPrefix(skipElements, expected.f()) && !expected.O().Equals(submitted.O())) {
throw new LocalizedException("Element values do not match. Expected element " + expected.f() + " to have value " + expected.O() + ", but instead found " + submitted.O() + ".");
}
int childCount = expected.X();
for(int child = 0;child<childCount;child++) {
string path = expected.H();
((IJsonNavigator)expected).G(path + "/[" + (child + 1) + "]");
((IJsonNavigator)submitted).G(path + "/[" + (child + 1) + "]");
if(ignoreOrder) {
// With IgnoreOrder, a child is searched for by name when the names differ, or when both children
// are unnamed and their values differ. A name match has its value checked unless skipped. If no
// name matches, the submitted navigator is left on the parent path when the recursion starts.
if(!TextUtil.EqualsIgnoreCase(submitted.f(), expected.f()) || (submitted.f().Equals("") && expected.f().Equals("") && !StringUtil2.ch(submitted.O(), expected.O()))) {
((IJsonNavigator)submitted).G(path);
int submittedCount = submitted.X();
for(int candidate = 0;candidate<submittedCount;candidate++) {
((IJsonNavigator)submitted).G(path + "/[" + (candidate + 1) + "]");
if(TextUtil.EqualsIgnoreCase(submitted.f(), expected.f())) {
if(!OfflineTestReplayer.MatchesAnyPrefix(skipElements, expected.f()) && !StringUtil2.ch(submitted.O(), expected.O())) {
throw new LocalizedException("Element values do not match. Expected element " + expected.f() + " to have value " + expected.O() + ", but instead found " + submitted.O() + ".");
}
break;
}
((IJsonNavigator)submitted).G(path);
}
}
}
this.CompareJson(submitted, expected, caseSensitive, ignoreOrder, skipElements);
((IJsonNavigator)expected).G(path);
((IJsonNavigator)submitted).G(path);
}
}
/// <summary>
/// Replaces oauth_timestamp, oauth_nonce and oauth_signature values with fixed placeholders. Two
/// headers that differ only in these per-request values then compare equal.
/// </summary>
string NormalizeOAuthHeader(string header) {
string timestamp = "oauth_timestamp=\"TIMESTAMP\"";
string nonce = "oauth_nonce=\"NONCE\"";
string signature = "oauth_signature=\"CONSTANT_SIGNATURE\"";
header = StringUtil2.oI(header, "oauth_timestamp=\"\\d*?\"", timestamp);
header = StringUtil2.oI(header, "oauth_nonce=\".*?\"", nonce);
header = StringUtil2.oI(header, "oauth_signature=\".*?\"", signature);
return header;
}
/// <summary>
/// Null data still goes through CopyStream so the sink slot is reset.
/// </summary>
void WriteBytes(TimedLogSink sink, byte[] data, DataStream output, int slot, int bufferSize) {
if(data==null) {
this.CopyStream(sink, null, output, slot, bufferSize);
return;
}
ByteArrayStream input = new ByteArrayStream(data);
this.CopyStream(sink, input, output, slot, bufferSize);
return;
}
/// <summary>
/// Copies input to output in chunks of bufferSize, using 102400 when the limit is below 1. With no
/// output, each chunk is sent to the sink slot instead. A short final read is copied into an
/// exact-size array first. Input ends when O returns -1. The slot is reset after copying. Both
/// streams get lI in the finally block, even when copying fails.
/// </summary>
void CopyStream(TimedLogSink sink, DataStream input, DataStream output, int slot, int bufferSize) {
try {
if(input!=null) {
if(bufferSize<1) {
bufferSize = 102400;
}
byte[] buffer = new byte[bufferSize];
do {
int read = input.O(buffer);
if(read==-1) {
break;
}
if(output!=null) {
output.e(buffer, 0, read);
}
else {
byte[] chunk = buffer;
if(read<buffer.Length) {
chunk = new byte[read];
SystemHelpers.CopyArray(buffer, 0, chunk, 0, read);
}
sink.AddBinary(slot, read, 10, chunk);
}
}
while (true);
}
sink.Reset(slot);
}
finally {
if(input!=null) {
input.lI();
}
if(output!=null) {
output.lI();
}
}
}
}
/// <summary>
/// Directive values parsed from one directive line. Line ranges use -1 for unset, and become
/// 1-based absolute line numbers after ApplyDirectives. A range counts as present when either bound
/// is set, so a half-set range reaches the range checks and fails there.
/// </summary>
internal sealed class TestDirectives {
internal bool IgnoreOrder;
internal string[] Lines;
internal string ResponseStreamPath;
internal bool EncodeRequest;
internal bool EncodeResponse;
internal bool FireDisconnect;
internal bool NormalizeNewlines;
internal bool ValidateRequestHeadersEnabled;
internal bool ResetConnection;
internal bool Interrupted;
internal string RequestType = "xml";
internal int RequestHeadersStart = -1;
internal int RequestHeadersEnd = -1;
internal int RequestLinesStart = -1;
internal int RequestLinesEnd = -1;
internal int ResponseHeadersStart = -1;
internal int ResponseHeadersEnd = -1;
internal int ResponseLinesStart = -1;
internal int ResponseLinesEnd = -1;
internal string StatusCode = "";
internal string ExpectedUrl = "";
private string expectedMethod = "";
internal bool CaseSensitive = true;
internal string[] SkipHeaders = new string[0];
internal string[] SkipUrlParameters = new string[0];
internal string[] SkipRequestElements = new string[0];
internal bool HasRequestHeaderChecks() {
// Header validation also needs the validaterequestheaders flag, so a range alone only records
// nothing and is ignored.
return(this.RequestHeadersStart>-1 || this.RequestHeadersEnd>-1) && this.ValidateRequestHeadersEnabled;
}
internal bool HasRequestLines() {
return this.RequestLinesStart>-1 || this.RequestLinesEnd>-1;
}
internal bool HasResponseHeaders() {
return this.ResponseHeadersStart>-1 || this.ResponseHeadersEnd>-1;
}
internal bool HasResponseLines() {
return this.ResponseLinesStart>-1 || this.ResponseLinesEnd>-1;
}
public string GetExpectedMethod() {
return expectedMethod;
}
public void SetExpectedMethod(string method) {
expectedMethod = method;
}
}
}
