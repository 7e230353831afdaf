/*
 * Drives an SMTP client session. Public calls such as Connect, Disconnect and SendMailCommand go
 * through StartAction, which lets only one action run at a time. It may call OpenSession, runs the
 * action and then calls ForceDisconnect, unless sQ() reported a connection beforehand or the
 * action was Connect. Sending builds headers from the message fields, then issues MAIL (or SAML,
 * SOML, SEND) FROM, RCPT TO for each recipient and DATA, followed by headers, body and a final
 * dot. When queueStream is set, commands are written to that stream and no reply is read. Events
 * are forwarded to an SmtpListener owner.
 */
using OAuthClient;
using System;
using OAuthClient;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591
#pragma warning disable 1574
#pragma warning disable 1573
namespace OAuthClient {
internal class SmtpSession : FtpConnectionBase {
/// <summary>
/// Line width used for header folding when foldHeaders is on; SetMaxHeaderLength turns zero and
/// negative values into 0.
/// </summary>
private int maxHeaderLength = 72;
private bool useEhlo = true;
private bool stopOnToErrors = true;
private bool stopOnCcErrors = true;
private string sender = "";
private string replyTo = "";
private string subject = "";
private string otherHeaders = "";
private string messageText = "";
private string hello = "";
private string rawCommand = "";
private string user = "";
private string password = "";
private string returnPath = "";
/// <summary>
/// Code of the running action; 0 means idle, and StartAction refuses a new action while this is
/// non-zero.
/// </summary>
private int currentAction;
private bool stopOnBccErrors = false;
/// <summary>
/// When set, envelope and data commands are written to this stream instead of the connection, send
/// actions skip OpenSession, and RSET is not sent.
/// </summary>
private DataStream queueStream = null;
private bool keepQueue = false;
private byte[] messageBytes = ConfigBase.Q;
private string returnReceiptTo = "";
private string dispositionNotificationTo = "";
private int priority = 0;
private int importance = 0;
private int sensitivity = 0;
/// <summary>
/// "*" means BuildHeaders supplies a generated Date; any other value is used as given, and an empty
/// value suppresses the header.
/// </summary>
private string dateHeader = "*";
private string generatedDate = "";
/// <summary>
/// Same convention as dateHeader, applied to Message-Id.
/// </summary>
private string messageIdHeader = "*";
private string generatedMessageId = "";
private bool allowEmptyTo = false;
/// <summary>
/// Holds the To, Cc and Bcc entries together, tagged 0, 1 and 2 through HeaderStore.F.
/// </summary>
private DirEntryList recipients = new DirEntryList();
private DirEntryList parsedHeaders = new DirEntryList();
private string headerText = "";
private bool foldHeaders = true;
private bool sendRset = true;
private bool suppressQueue = false;
private bool addBccHeader = false;
private string authorizationIdentity = "";
private string messageIdAlgorithm = "SHA1";
private SmtpListener listener = null;
/// <summary>
/// The last chunk passed to OnDataChunk, readable through the TransferText setting.
/// </summary>
protected internal byte[] transferBytes = ConfigBase.Q;

/**
* Creates a new component; when the owner is a listener, events are
* forwarded to it.
 */
public SmtpSession(object owner, object sync) : base(owner, sync) {
listener = null;
// Only an SmtpListener owner receives forwarded events; otherwise listener stays null and the
// forwarding handlers do nothing.
if (owner is SmtpListener) {
listener = (SmtpListener)owner;
}
ResetState();
}/**
* This resets the component to its original state.  All properties that
* have not been set to persist will be reset to their default value.
 */public override void Reset() {
ResetState();
}private void ResetState() {
currentAction = 0;
maxHeaderLength = 72;
useEhlo = true;
stopOnToErrors = true;
stopOnCcErrors = true;
stopOnBccErrors = false;
sender = "";
replyTo = "";
subject = "";
otherHeaders = "";
messageText = "";
hello = "";
rawCommand = "";
user = "";
password = "";
returnPath = "";
queueStream = null;
keepQueue = false;
messageBytes = ConfigBase.Q;
returnReceiptTo = "";
dispositionNotificationTo = "";
priority = 0;
importance = 0;
sensitivity = 0;
dateHeader = "*";
generatedDate = "";
messageIdHeader = "*";
generatedMessageId = "";
allowEmptyTo = false;
recipients = new DirEntryList();
parsedHeaders = new DirEntryList();
headerText = "";
foldHeaders = true;
sendRset = true;
addBccHeader = false;
authorizationIdentity = "";
messageIdAlgorithm = "SHA1";
na(ConfigBase.b);
// A CryptoException from these setup calls is ignored, so the reset still finishes.
try {
KQ(4096);
nq(25);
}
catch (CryptoException) {
}
ResetMessage();
cgo = 25;
}public override void OnStatusChange(int status) {
if (status == 6) {
base.T = true;
}
base.OnStatusChange(status);
}protected internal override string AccessProperty(SettingReader setting) {
if (setting.a("KeepQueue")) {
if (setting.P()) {
return keepQueue.ToString() ?? "";
} else {
keepQueue = (setting.l() == true);
}
}else if (setting.a("MaxHeaderLength")) {
if (setting.P()) {
return GetMaxHeaderLength() + "";
} else {
SetMaxHeaderLength(setting.E());
}
}else if (setting.a("AllowEmptyTo")) {
if (setting.P()) {
return GetAllowEmptyTo().ToString() ?? "";
} else {
SetAllowEmptyTo(setting.l());
}
} else if (setting.a("Hello")) {
if (setting.P()) {
return GetHello() ?? "";
} else {
SetHello(setting.x());
}
} else if (setting.a("StopOnBccErrors")) {
if (setting.P()) {
return stopOnBccErrors.ToString() ?? "";
} else {
stopOnBccErrors = setting.l();
}
} else if (setting.a("StopOnToErrors")) {
if (setting.P()) {
return stopOnToErrors.ToString() ?? "";
} else {
stopOnToErrors = setting.l();
}
} else if (setting.a("StopOnCcErrors")) {
if (setting.P()) {
return stopOnCcErrors.ToString() ?? "";
} else {
stopOnCcErrors = setting.l();
}
}else if (setting.a("OtherHeaders")) {
if (setting.P()) {
return GetOtherHeaders();
} else {
SetOtherHeaders(setting.H());
}
}else if (setting.a("ReturnPath")) {
if (setting.P()) {
return GetReturnPath();
} else {
SetReturnPath(setting.H());
}
}else if (setting.a("FoldHeaders")) {
if (setting.P()) {
return foldHeaders.ToString() ?? "";
} else {
foldHeaders = setting.l();
}
}else if (setting.a("AuthorizationIdentity")) {
if (setting.P()) {
return authorizationIdentity ?? "";
} else {
authorizationIdentity = setting.x();
}
}else if (setting.a("MessageIdAlgorithm")) {
if (setting.P()) {
return messageIdAlgorithm;
} else {
messageIdAlgorithm = setting.x();
}
} else if (setting.a("SendRSET")) {
if (setting.P()) {
return sendRset.ToString() ?? "";
} else {
sendRset = setting.l();
}
}else if (setting.a("MessageHeadersString") && setting.P()) {
return GetMessageHeaders();
}else if (setting.a("TransferText") && setting.P()) {
return StringUtil.bW(transferBytes);
}else if (setting.a("AddBCcHeader")) {
if (setting.P()) {
return addBccHeader.ToString() ?? "";
} else {
addBccHeader = setting.l();
}
} else
{
return base.AccessProperty(setting);
}
return "";
}/**
* Connects and logs in to the mail server.
*/public override void Connect() {
StartAction(1);
}/**
* Disconnect from the server and reset connection information  properties.
*/public override void Disconnect() {
StartAction(2);
}/**
* Sends the current message; disconnects afterwards when no connection was open before.
*/public virtual void SendMailCommand() {
StartAction(3);
}private void SendRaw(string line) {
// Unlike SendCommandAndReadReply, this does no reply classification and raises no protocol error.
OnLogMessage(0, line);
k(line, "\r\n");
OnLogMessage(1, this.w);
}internal void SendCommand(string command) {
SendCommandAndReadReply(command, null);
}internal void SendCommandAndReadReply(string command, DataStream queue) {
if (command != null) {
OnLogMessage(0, command);
}
// With a queue, the command plus CRLF is written to the stream and no reply is read; suppressQueue
// drops the command instead. An IOException becomes CryptoException 304.
if (queue != null) {
if (suppressQueue) {
return;
}
try {
queue.KJ(StringUtil.aC(command + "\r\n"));
} catch (System.IO.IOException ex) {
throw new CryptoException(304, ex.Message);
}
} else {
k(command, "\r\n");
bool failed = false;
// Loops over w: a leading '1', or a leading '2' with '-' as the fourth character, calls sK() and
// checks w again. Any other '2' line, or any '3' line, returns. A '4' or '5' line, any other first
// character, or an empty w throws error 161. For example, "250-SIZE" keeps looping and "250 OK"
// returns.
while (true) {
OnLogMessage(1, this.w);
int length = this.w.Length;
if (length > 0) {
switch (this.w[0]) {
case (char)0x31:
break;
case (char)0x32:
if (length > 3) {
// During EXPN (action 5), the text after the first four characters is also reported through
// OnServerMessage.
if (currentAction == 5) {
OnServerMessage(StringUtil.hi(this.w, 4));
}
if (this.w[3] == (char)0x2D) {
break;
}
}
return;
case (char)0x33:
return;
case (char)0x34:
case (char)0x35:
default:
failed = true;
break;
}
} else {
failed = true;
}
if (failed) {
throw new CryptoException(161, "SMTP protocol error. " + this.w + ".");
}
sK();
}
}
}private void SendHello(string host) {
// If EHLO throws any exception, HELO is sent instead.
if (this.useEhlo) {
try {
SendCommand("EHLO " + host);
} catch (System.Exception) {
SendCommand("HELO " + host);
}
}else {
SendCommand("HELO " + host);
}
}private string ExtractAddress(string address) {
// Takes the text between '<' and '>'. Without '<' the start is 0, without '>' the end is the
// string's end, and the result is capped at 256 characters; for example, "x <y>" gives "y".
int start = address.IndexOf('<') + 1;
int end = address.IndexOf('>');
if (end == -1) {
end = address.Length;
}
if (end - start > 256) {
end = start + 256;
}
address = StringUtil.c(address, start, end);
return address;
}private DirEntryList ParseHeaders(string headers) {
DirEntryList result = new DirEntryList();
HeaderFormatter.V(result, headers);
return result;
}/**
* Returns the headers from the message that will be formed from the
* current messsage properties.  If MessageHeadersString has been set
* then those headers will be returned.
 */public string GetMessageHeaders() {
BuildHeaders(false);
return headerText;
}private string FormatHeader(string name, string value, bool encode) {
// Turning folding off passes int.MaxValue as the line length; encode chooses j.g with name and
// value apart, and otherwise j.E is called on the joined text.
int lineLength = foldHeaders ? maxHeaderLength : int.MaxValue;
if (encode) {
return j.g(name, value, lineLength);
} else {
return j.E(name + value, lineLength);
}
}private string GenerateMessageId() {
// Code 7 is the default; "md5" and "sha256", compared through StringUtil.hm, select 6 and 15. The
// result is wrapped in angle brackets.
int algorithm = 7;
if (StringUtil.hm("md5", messageIdAlgorithm)) {
algorithm = 6;
} else if (StringUtil.hm("sha256", messageIdAlgorithm)) {
algorithm = 15;
}
return "<" + MessageIdGenerator.E(MessageIdGenerator.c(this, algorithm), sender) + ">";
}/**
* Builds the message headers from the current message properties.  When
* the argument is true a new Date and Message-Id are generated.  Other
* headers starting with a line break replace the generated headers.
 */public void BuildHeaders(bool generate) {
// OtherHeaders starting with CRLF replaces the whole generated block: the text after those two
// characters becomes headerText.
if (GetOtherHeaders().StartsWith("\r\n", System.StringComparison.Ordinal)) {
headerText = StringUtil.hi(GetOtherHeaders(), 2);
parsedHeaders = ParseHeaders(headerText);
return;
}
HeaderWriter writer = new HeaderWriter();
string to = GetToAddresses();
if (to.Length > 0) {
writer.dQ(FormatHeader("To: ", to, true) + "\r\n");
}
if (sender.Length > 0) {
writer.dQ(FormatHeader("From: ", sender, true) + "\r\n");
}
// A Content-Type is added only when j.D() is non-empty and OtherHeaders has no case-insensitive
// content-type header at its start or right after a CRLF.
if (j.D().Length > 0) {
int contentType = GetOtherHeaders().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
if (contentType == -1 || (contentType > 0 && GetOtherHeaders().LastIndexOf("\r\n", contentType, System.StringComparison.Ordinal) + 2 != contentType)) {
writer.dQ(FormatHeader("Content-Type: ", "text/plain; charset=" + j.D(), false) + "\r\n");
}
}
if (subject.Length > 0) {
writer.dQ(FormatHeader("Subject: ", subject, true) + "\r\n");
}
if (replyTo.Length > 0) {
writer.dQ(FormatHeader("Reply-To: ", replyTo, true) + "\r\n");
}
String date = "";
if (dateHeader.Equals("*")) {
// PerformSend passes true, while GetMessageHeaders passes false and so reuses the last generated
// Date and Message-Id.
if (generate) {
generatedDate = DateFormatter.E();
}
if (generatedDate.Length > 0) {
date = generatedDate;
}
} else {
date = dateHeader;
}
if (date.Length > 0) {
writer.dQ(FormatHeader("Date: ", date, false) + "\r\n");
}
String messageId = "";
if (messageIdHeader.Equals("*")) {
if (generate) {
generatedMessageId = GenerateMessageId();
}
if (generatedMessageId.Length > 0) {
messageId = generatedMessageId;
}
} else {
messageId = messageIdHeader;
}
if (messageId.Length > 0) {
writer.dQ(FormatHeader("Message-Id: ", messageId, false) + "\r\n");
}
string cc = GetCcAddresses();
if (cc.Length > 0) {
writer.dQ(FormatHeader("Cc: ", cc, true) + "\r\n");
}
if (addBccHeader) {
String bcc = GetBccAddresses();
if (bcc.Length > 0) {
writer.dQ(FormatHeader("Bcc: ", bcc, true) + "\r\n");
}
}
// These two headers are written without folding or encoding.
if (returnReceiptTo.Length > 0) {
writer.dQ("Return-Receipt-To: " + returnReceiptTo + "\r\n");
}
if (dispositionNotificationTo.Length > 0) {
writer.dQ("Disposition-Notification-To: " + dispositionNotificationTo + "\r\n");
}
// Values outside 1 to 3 add no Priority, Importance or Sensitivity header.
switch (priority) {
case 1:
writer.dQ("Priority: Normal\r\n");
break;
case 2:
writer.dQ("Priority: Urgent\r\n");
break;
case 3:
writer.dQ("Priority: Non-Urgent\r\n");
break;
}
switch (importance) {
case 1:
writer.dQ("Importance: High\r\n");
break;
case 2:
writer.dQ("Importance: Normal\r\n");
break;
case 3:
writer.dQ("Importance: Low\r\n");
break;
}
switch (sensitivity) {
case 1:
writer.dQ("Sensitivity: Personal\r\n");
break;
case 2:
writer.dQ("Sensitivity: Private\r\n");
break;
case 3:
writer.dQ("Sensitivity: Company-Confidential\r\n");
break;
}
// OtherHeaders is appended last, exactly as stored.
if (GetOtherHeaders().Length > 0) {
writer.dQ(GetOtherHeaders());
}
headerText = writer.V();
parsedHeaders = ParseHeaders(headerText);
}private void TransmitMessage(string command) {
// A sender is required, and so is at least one To (tag 0) recipient unless allowEmptyTo is set.
if (sender.Length == 0) {
throw new CryptoException(164, "Please specify a sender (From).");
}
bool hasTo = false;
byte[] body;
long fileLength, total;
bool hasStream;
for (int i = 0; i < recipients.Count; i++) {
if (GetRecipient(i).D() == 0) {
hasTo = true;
break;
}
}
if (!hasTo && !allowEmptyTo) {
throw new CryptoException(165, "Please specify a recepient (To).");
}
// RSET is sent only without a queue stream and when sendRset is on.
if (queueStream == null && sendRset) {
SendCommand("RSET");
}
// When returnPath is set, it replaces the sender in the envelope FROM address.
SendCommandAndReadReply(command + " FROM:<" + ExtractAddress((returnPath.Length > 0 ? returnPath : sender)) + ">", queueStream);
for (int i = 0; i < recipients.Count; i++) {
Recipient recipient = GetRecipient(i);
// Entries with an empty c() are skipped. A failed RCPT is passed to GX and sending continues when
// the StopOn flag for that entry's list is off; otherwise the exception is rethrown.
if (recipient.c().Length != 0) {
try {
string parameters = (recipient.E().Length > 0 ? " " + recipient.E() : "");
SendCommandAndReadReply("RCPT TO:<" + recipient.c() + ">" + parameters, queueStream);
} catch (CryptoException ex) {
if (((recipient.D() == 0 && !stopOnToErrors) || (recipient.D() == 1 && !stopOnCcErrors) || (recipient.D() == 2 && !stopOnBccErrors))) {
GX(ex);
} else {
throw ex;
}
}
}
}
SendCommandAndReadReply("DATA", queueStream);
// The headers are followed by a blank line before the body.
E(GetMessageHeaders() + "\r\n", queueStream);
body = GetBodyBytes();
fileLength = base.S();
total = fileLength + body.Length;
// Set when there is no file length but cgh.R is a readable stream; exceptions from that stream
// branch are ignored.
hasStream = fileLength == 0 && cgh != null && cgh.R != null && cgh.R.CanRead;
// The body goes through DataEncoder.k before being sent; base.h[0].h receives the body length plus
// the file length.
if (total != 0 || hasStream) {
base.h[0].h = total;
cgn = 0;
OnPhaseChanged(0);
MemoryBuffer buffer = new MemoryBuffer().B(body);
B(DataEncoder.k(buffer).t(), 2, queueStream);
if (fileLength != 0) {
D(cgi, 2, 1, false, queueStream);
}
if (hasStream) {
try {
r(cgh, 2, 1, false, queueStream);
} catch (System.Exception) {
}
}
OnPhaseEnd(0);
}
// A closing CRLF and a lone dot end the DATA section.
E("\r\n", queueStream);
SendCommandAndReadReply(".", queueStream);
}private void PerformSend(int action) {
BuildHeaders(true);
// Action 8 uses SOML, 7 uses SAML and 9 uses SEND; any other action, including 3, uses MAIL.
switch (action) {
case 8:
TransmitMessage("SOML");
break;
case 7:
TransmitMessage("SAML");
break;
case 9:
TransmitMessage("SEND");
break;
default:
TransmitMessage("MAIL");
break;
}
}private void Expand() {
// The To list is folded to maxHeaderLength into the command.
SendCommand(j.g("EXPN " , GetToAddresses(), maxHeaderLength));
}private void Verify() {
SendCommand(j.g("VRFY " , GetToAddresses(), maxHeaderLength));
// After VRFY, recipients is replaced by a single To entry built from w.
recipients.Clear();
recipients.Add(new Recipient("", w, "", 0));
}/**
* Clears all message oriented properties.
 */protected internal virtual void ResetMessage() {
// Clears the message fields, including cgi, and restores "*" for Date and Message-Id; settings
// such as the stop flags and sendRset are kept.
sender = replyTo = subject = otherHeaders = messageText = cgi = dispositionNotificationTo = returnReceiptTo = returnPath = generatedDate = generatedMessageId = "";
dateHeader = messageIdHeader = "*";
sensitivity = importance = priority = 0;
recipients.Clear();
}internal override void SetDisconnectedState() {
ciy = 3;
}private void OpenSession() {
// Does nothing when sQ() is true; the greeting host is hello, or ArrayHelper.S() when hello is
// empty.
if (!sQ()) {
string host = hello;
if (hello.Length == 0) {
host = ArrayHelper.S();
}
OnLogMessage(2, "Connecting to mail server.");
sv();
bool greeted = false;
try {
// A mode of 0 on port 25 or 587 becomes mode 2. Mode 2 runs SendCommand(null), sends a hello and
// an empty command, then calls xL(); greeted prevents a second SendCommand(null). A hello is sent
// again after the switch in every mode.
int mode = xo();
if (mode == 0 && (CD() == 25 || CD() == 587)) {
mode = 2;
}
switch (mode) {
case 0:
xL();
break;
case 2:
SendCommand(null);
greeted = true;
SendHello(host);
SendCommand("");
xL();
break;
case 1:
xL();
break;
default:
break;
}
if (!greeted) {
SendCommand(null);
}
SendHello(host);
CipherTransform encoder = new CipherTransform(null, this.gwt);
encoder.Z(1);
encoder.gg(false);
// cgm selects authentication. 0 sends LOGIN with the encoded user and password, only when both are
// non-empty. 1 answers CRAM-MD5 using the text after the first space of w. 2 runs NTLM in two
// rounds. 6 uses GSSAPI with sX(), or SMTP/se() when that is empty, as the name. 7 uses XOAUTH2
// and 4 uses PLAIN; other values skip authentication.
switch (this.cgm) {
case 0:
if (user.Length > 0 && password.Length > 0) {
SendCommand("AUTH LOGIN");
encoder.i(StringUtil.aC(user));
encoder.gH(2);
SendCommand(StringUtil.bW(encoder.N()));
encoder.i(StringUtil.aC(password));
encoder.gH(2);
SendCommand(StringUtil.bW(encoder.N()));
}
break;
case 1:
SendCommand("AUTH CRAM-MD5");
String challenge = StringUtil.hi(this.w, this.w.IndexOf(" ", System.StringComparison.Ordinal) + 1);
string reply = StringUtil.bW(W(StringUtil.aC(challenge), user, password));
SendCommand(reply);
break;
case 2:
SendCommand("AUTH NTLM " + k("NTLM", user, password, se(), ""));
SendCommand(k("NTLM", user, password, se(), StringUtil.hi(this.w, this.w.IndexOf(" ", System.StringComparison.Ordinal))));
break;
case 6:
String spn = sX();
if (spn == null || spn.Length == 0) {
spn = "SMTP/" + se();
}
SendCommand("AUTH GSSAPI " + k("Kerberos", user, password, spn, ""));
SendCommand(o(StringUtil.hi(this.w,this.w.IndexOf(" ", System.StringComparison.Ordinal)+1), user));
break;
case 7:
XOAuth2Sasl oauth = new XOAuth2Sasl();
oauth.H(1);
SendCommand("AUTH XOAUTH2 " + oauth.BuildResponse(user, password, authorizationIdentity));
// NOTE: not in SMTP RFC -- server returns "334 Resp. ...", but client should only expect "235" as a successful authentication status, followed by an error response if not 235.
if (this.w.StartsWith("334 ", System.StringComparison.Ordinal)) {
// The detail after the first four characters is trimmed and passed through StringUtil.V for the
// error text, and a bare CRLF line is sent before throwing.
String detail = StringUtil.hi(this.w, 4);
detail = detail.Trim();
detail = StringUtil.bW(StringUtil.V(detail));
SendRaw("\r\n");
throw new CryptoException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
}
break;
case 4:
PlainSasl response = new PlainSasl();
response.H(1);
SendCommand("AUTH PLAIN " + response.BuildResponse(user, password, authorizationIdentity));
break;
}
}catch (CryptoException ex) {
// Any CryptoException during setup forces a disconnect and is then rethrown.
ForceDisconnect();
throw ex;
}
}
}private void ForceDisconnect() {
// QUIT and Km(false) each swallow their own exceptions, so the second is attempted even if the
// first fails.
if (sQ()) {
try {
OnLogMessage(2, "Forcing disconnection from SMTP server.");
SendCommand("QUIT");
} catch (System.Exception) { }
try {
Km(false);
} catch (System.Exception) { }
}
}internal override void ClearPending() {
base.ClearPending();
}/**
* Returns true if paladin component is ready to process next operation.
 */public virtual bool IsIdle() {
return currentAction == 0;
}protected internal void StartAction(int action) {
// Action 0 calls vI() and returns without claiming the busy slot.
if (action == 0) {
vI();
return;
}
bool wasConnected;
// Checking and setting currentAction under gwt means two callers cannot both start an action.
lock (gwt) {
if (currentAction != 0) {
throw new CryptoException(166, "Busy performing current action.");
}
ClearPending();
currentAction = action;
}
// Connect counts as already connected, so the finally block does not undo it.
wasConnected = sQ() || action == 1;
try {
switch (action) {
case 3:
case 7:
case 8:
case 9:
// With a queue stream, no session is opened before sending.
if (queueStream == null) {
OpenSession();
}
PerformSend(action);
break;
case 1:
OpenSession();
break;
case 2:
ForceDisconnect();
break;
case 4:
ResetMessage();
break;
case 5:
OpenSession();
Expand();
break;
case 6:
OpenSession();
Verify();
break;
case 10:
OpenSession();
if (rawCommand.Length > 0) {
SendCommand(rawCommand);
}
break;
default:
break;
}
} finally {
// gwp is read before any disconnect. If it is set, it is rethrown, with Km(false) first for code
// 201, and currentAction returns to 0 either way; P() runs only when nothing is rethrown.
CryptoException pending = gwp;
if (!wasConnected) {
ForceDisconnect();
}
lock (gwt) {
try {
if (pending != null) {
if (pending.H() == 201) {
Km(false);
}
throw pending;
}
} finally {
currentAction = 0;
}
}
P();
}
}/**
* Returns the current component operation mode.
 */public virtual int GetState() {
return currentAction;
}internal void EnsureRecipient(int index) {
// Out-of-range indexes throw error 202, and a null slot is filled with an empty Recipient.
if (index < 0 || index >= recipients.Count) {
throw new CryptoException(202, "Invalid MessageRecipientIndex");
}
if (recipients[index] == null) {
recipients.M(new Recipient(), index);
}
}/**
* Returns the message recipient at the specified index.
 */public Recipient GetRecipient(int index) {
EnsureRecipient(index);
return (Recipient)recipients[index];
}public void Send(string message) {
try {
TO(message);
} catch (CryptoException ex) {
throw (ex);
}
}/**
* Sets the sender's e-mail address.
 */public void SetSender(string value) {
sender = (value != null ? value : "");
}/**
* Sets the To recipients.
 */public void SetToAddresses(string value) {
// A null value counts as empty; the entries are stored with tag 0 through HeaderStore.F.
HeaderStore.F(recipients, (value != null ? value : ""), 0);
}/**
* Returns the list of message recipients.
 */public string GetToAddresses() {
return HeaderStore.S(recipients, 0);
}/**
* Sets the cc'ed recipients.
 */public void SetCcAddresses(string value) {
HeaderStore.F(recipients, (value != null ? value : ""), 1);
}/**
* Returns the list of cc'ed recipients.
 */public string GetCcAddresses() {
return HeaderStore.S(recipients, 1);
}/**
* Sets the bcc'ed recipients.
 */public void SetBccAddresses(string value) {
HeaderStore.F(recipients, (value != null ? value : ""), 2);
}/**
* Returns the list of bcc'ed recipients.
 */public string GetBccAddresses() {
return HeaderStore.S(recipients, 2);
}/**
* Returns the envelope only return path for the message.
 */public string GetReturnPath() {
return returnPath;
}/**
* Sets the envelope only return path for the message.
 */public void SetReturnPath(string value) {
returnPath = StringUtil.g(value);
}/**
* Sets the reply-to address for the message.
 */public void SetReplyTo(string value) {
replyTo = (value != null ? value : "");
}/**
* Sets the subject of the message.
 */public void SetSubject(string value) {
subject = (value != null ? value : "");
}public virtual string GetOtherHeaders() {
return otherHeaders;
}public void SetOtherHeaders(string value) {
SetOtherHeadersRaw(value);
}protected internal String GetOtherHeadersRaw() {
return otherHeaders;
}protected internal void SetOtherHeadersRaw(string value) {
otherHeaders = FtpConnectionBase.l(value);
}/**
* Returns the text of the message in byte array format.
 */public byte[] GetBodyBytes() {
// When messageBytes is null, it is rebuilt from messageText through j.V; a CryptoException leaves
// it as ConfigBase.Q.
if (messageBytes == null) {
try {
messageBytes = j.V(messageText);
} catch (CryptoException) {
messageBytes = ConfigBase.Q;
}
}
return messageBytes;
}/**
* Returns the text of the message.
 */public virtual string GetBodyText() {
String text;
// Stored bytes are decoded with the j.D() charset, falling back to StringUtil.bW on a
// CryptoException.
if (messageBytes != null) {
try {
text = StringUtil.hN(messageBytes, j.D());
} catch (CryptoException) {
text = StringUtil.bW(messageBytes);
}
}else {
return messageText;
}
return text;
}public virtual void SetBodyPath(string value) {
messageText = (value != null ? value : "");
// Clearing messageBytes makes GetBodyBytes rebuild them from the new text.
messageBytes = null;
}/**
* Returns the sender's desired Hello.
 */public string GetHello() {
return hello;
}/**
* Sets the sender's desired Hello.
 */public void SetHello(string value) {
hello = (value != null ? value : "");
}public bool GetAllowEmptyTo() {
return allowEmptyTo;
}public void SetAllowEmptyTo(bool value) {
allowEmptyTo = value;
}public int GetMaxHeaderLength() {
return maxHeaderLength;
}public void SetMaxHeaderLength(int value) {
maxHeaderLength = (value > 0 ? value : 0);
}public void SetPriority(int value) {
priority = value;
}public void SetSensitivity(int value) {
sensitivity = value;
}public void SetReturnReceiptTo(string value) {
returnReceiptTo = StringUtil.g(value);
}public void SetImportance(int value) {
importance = value;
}public void SetDispositionNotificationTo(String value) {
dispositionNotificationTo = StringUtil.g(value);
}public override void OnConnectionInfo(string host, int port, string description, string detail) {
if (listener != null) {
listener.yA(host, port, description);
}
}public override void OnConnected(int code, string description) {
// A non-zero code becomes error 162, which is passed to GX.
if (code == 0) {
OnLogMessage(2, "Connected.");
} else {
GX(new CryptoException(162, "Error communicating with server."));
}
}public override void OnDisconnected(int code, string description) {
if (code == 0) {
OnLogMessage(2, "Disconnected.");
} else {
GX(new CryptoException(162, "Error communicating with server."));
}
}public override void OnPhaseChanged(int direction) {
if (listener != null) {
listener.sC(direction);
}
}public override void OnDataChunk(int direction, long transferred, byte[] data) {
// Stored even without a listener, so TransferText can still return it.
transferBytes = data;
if (listener != null) {
listener.mR(direction, transferred, base.h[direction].a(transferred), data);
}
}public override void OnPhaseEnd(int direction) {
if (listener != null) {
listener.sp(direction);
}
}public override void OnCommandText(int code, string text) {
if (listener != null) {
listener.JI(code, text);
}
}public override void OnLogMessage(int level, string message) {
if (listener != null) {
listener.Jp(level, message);
}
}public virtual void OnServerMessage(string message) {
if (listener != null) {
listener.sX(message);
}
}/** 220 */protected internal static byte[] ServiceReadyBytes = StringUtil.ab(((char)0x32) + "" + ((char)0x32) + "" + ((char)0x30));/** 250 */protected internal static byte[] OkBytes = StringUtil.ab(((char)0x32) + "" + ((char)0x35) + "" + ((char)0x30));/** blank */protected internal static byte[] EmptyBytes = StringUtil.ab("");}}
