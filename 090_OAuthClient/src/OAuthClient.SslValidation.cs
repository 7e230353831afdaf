/*
 * Holds four groups of code: test options parsed from and written back to comma-separated text, a
 * session wrapped around one HttpExchange, SSL server-certificate checks with their logging, and a
 * configurator that passes settings to many component types. On a certificate callback,
 * CertificateValidator.OnSslCertificate either re-checks a rejected certificate through
 * ValidateContext and ValidateServerCertificate, or only logs it. The pluggable sslValidator runs
 * last on every callback and can override the decision. SslConfigurator.SetSslServerCert loads a
 * configured server certificate into a component through type-switch dispatchers, and those
 * dispatchers throw for types they do not list.
 */
namespace OAuthClient{
internal partial class TestOptions {
public System.Nullable<bool> OptionalFlag;
public System.Nullable<bool> OptionalFlagTwo;
public bool CheckStatusCode;
public bool CheckResponseHeaders;
public bool CheckRequestHeaders;
public bool CompareResponseLines;
public bool CompareRequestLines;
public bool ValidateUrl;
public bool ValidateHttpMethod;
public bool CaseInsensitive;
public bool IgnoreOrder;
public bool ValidateRequestHeaders;
public bool EncodeRequest;
public bool EncodeResponse;
public bool ResetConnection;
public bool Interrupted;
public string SkipHeaders;
public string SkipUrlParameters;
public string SkipRequestElements;
public string LineSeparator;
public string HttpTestFile;
public string TestName;
public string Note;
public string ReservedSetting;
public string ReservedSettingTwo;
/// <summary>
/// Builds options for one test from the test file path, a test name and a comma-separated option
/// string. The file content is read only to choose the line separator. Each option token sets at
/// most one field, because only the first matching branch in the chain runs. Tokens that match no
/// branch are ignored.
/// </summary>
public static TestOptions Parse(string file,string name,string options){
// The result of PathSeparatorHolder(file).r() decides whether the file is read. When it is false,
// content stays null, and the exists check placed first on the next line keeps Contains from being
// called on null.
string content=null;TestOptions result=new TestOptions( );bool exists=new PathSeparatorHolder(file).r( );if (exists){
// The separator defaults to CRLF and switches to LF only when the content has an LF but no CRLF.
// For example, "a\nb" gives "\n", while "a\r\nb" and "a\r\nb\nc" both keep "\r\n".
content=StringUtil2.q(file,"utf-8");}result.LineSeparator="\r\n";if (exists && !content.Contains("\r\n") && content.Contains("\n")){
// HttpTestFile and TestName are assigned before this early exit, so they survive it. When
// StringUtil2.Tk accepts options, both line comparisons are switched on and every other flag keeps
// its default.
result.LineSeparator="\n";}result.HttpTestFile = file;result.TestName = name;if (StringUtil2.Tk(options)){
result.CompareRequestLines=true;result.CompareResponseLines=true;return result;}
foreach(string option in StringUtil2.LN(options,",")){
if (StringUtil2.kC(option,"StatusCode")){
result.CheckStatusCode=true;}else if (StringUtil2.kC(option,"RequestHeaders")){
result.CheckRequestHeaders=true;}else if (StringUtil2.kC(option,"ResponseHeaders")){
result.CheckResponseHeaders=true;}else if (StringUtil2.kC(option,"RequestLines")){
result.CompareRequestLines=true;}else if (StringUtil2.kC(option,"ResponseLines")){
result.CompareResponseLines=true;}else if (StringUtil2.kC(option,"ValidateUrl")){
result.ValidateUrl=true;}else if (StringUtil2.kC(option,"ValidateHttpMethod")){
result.ValidateHttpMethod=true;}else if (StringUtil2.kC(option,"ValidateRequestHeaders")){
result.ValidateRequestHeaders=true;}else if (StringUtil2.kC(option,"IgnoreOrder")){
result.IgnoreOrder=true;}else if (StringUtil2.kC(option,"CaseInsensitive")){
result.CaseInsensitive=true;}else if (StringUtil2.kC(option,"EncodeRequest")){
result.EncodeRequest=true;}else if (StringUtil2.kC(option,"EncodeResponse")){
// The token tested here is "RessetConnection", and ToString writes the same text. Parse and
// ToString must therefore keep the same spelling for ResetConnection to round-trip.
result.EncodeResponse=true;}else if (StringUtil2.kC(option,"RessetConnection")){
result.ResetConnection=true;}else if (StringUtil2.kC(option,"Interrupted")){
// The number passed next to each prefix equals that prefix's length: "SkipURLParameters=" is 18
// characters, "SkipRequestElements=" is 20 and "SkipHeaders=" is 12. If a prefix changes, its
// number must change with it.
result.Interrupted=true;}else if (StringUtil2.Ef(option,"SkipURLParameters=",true)){
result.SkipUrlParameters=StringHelper.S(option,18);}else if (StringUtil2.Ef(option,"SkipRequestElements=",true)){
result.SkipRequestElements=StringHelper.S(option,20);}else if (StringUtil2.Ef(option,"SkipHeaders=",true)){
result.SkipHeaders=StringHelper.S(option,12);}}
return result;
}
/// <summary>
/// Writes the set flags in a fixed order, then the non-skipped text fields as key=value entries.
/// TestName, Note and the nullable flags are never written. The LineSeparator and HttpTestFile
/// entries have no matching branch in Parse, so re-parsing this text drops them. For example, with
/// only CheckStatusCode and IgnoreOrder set and every text field passed over by Tk, the output is
/// "StatusCode,IgnoreOrder".
/// </summary>
public override string ToString(){
// StatusCode is always the first entry when present, so it is the only one written without calling
// AppendSeparator first.
TextBuilder2 builder=new TextBuilder2( );if (CheckStatusCode){
builder.nwd("StatusCode");}if (CheckRequestHeaders){
this.AppendSeparator(builder);builder.nwd("RequestHeaders");}if (CheckResponseHeaders){
this.AppendSeparator(builder);builder.nwd("ResponseHeaders");}if (CompareRequestLines){
this.AppendSeparator(builder);builder.nwd("RequestLines");}if (this.CompareResponseLines){
this.AppendSeparator(builder);builder.nwd("ResponseLines");}if (ValidateUrl){
this.AppendSeparator(builder);builder.nwd("ValidateUrl");}if (ValidateHttpMethod){
this.AppendSeparator(builder);builder.nwd("ValidateHttpMethod");}if (this.IgnoreOrder){
this.AppendSeparator(builder);builder.nwd("IgnoreOrder");}if (ValidateRequestHeaders){
this.AppendSeparator(builder);builder.nwd("ValidateRequestHeaders");}if (this.CaseInsensitive){
this.AppendSeparator(builder);builder.nwd("CaseInsensitive");}if (this.EncodeRequest){
this.AppendSeparator(builder);builder.nwd("EncodeRequest");}if (this.EncodeResponse){
this.AppendSeparator(builder);builder.nwd("EncodeResponse");}if (ResetConnection){
this.AppendSeparator(builder);builder.nwd("RessetConnection");}if (this.Interrupted){
this.AppendSeparator(builder);builder.nwd("Interrupted");}if (!StringUtil2.Tk(LineSeparator)){
this.AppendSeparator(builder);builder.nwd("LineSeparator=").nwd(LineSeparator);}if (!StringUtil2.Tk(HttpTestFile)){
this.AppendSeparator(builder);builder.nwd("HttpTestFile=").nwd(HttpTestFile);}if (!StringUtil2.Tk(SkipHeaders)){
this.AppendSeparator(builder);builder.nwd("SkipHeaders=").nwd(SkipHeaders);}if (!StringUtil2.Tk(SkipUrlParameters)){
this.AppendSeparator(builder);builder.nwd("SkipURLParameters=").nwd(SkipUrlParameters);}if (!StringUtil2.Tk(SkipRequestElements)){
this.AppendSeparator(builder);builder.nwd("SkipRequestElements=").nwd(SkipRequestElements);}return builder.ToString( );
}
/// <summary>
/// Called before every entry except StatusCode. It writes a comma only when builder.t() is above
/// zero.
/// </summary>
private void AppendSeparator(TextBuilder2 builder){
if (builder.t( ) > 0){
builder.nwd(",");}
}
public ByteBuffer2 Output=new ByteBuffer2( );
public TestOptions(){
}
}
/// <summary>
/// Wraps one HttpExchange for its whole lifetime and tracks the transferred position, a finished
/// flag and whether a persistent-auth entry was seen. The exchange starts with no output stream
/// attached.
/// </summary>
internal class RequestSession {
private string url;
private long transferred;
private int id;
private bool finished;
private bool persistentAuth;
private HttpExchange exchange;
public RequestSession(string url,int id){
// For a non-empty url, the two keep-alive settings go through exchange.re, the same call
// SslConfigurator.SetConfigValue makes for an HttpExchange. A null or empty url skips them.
this.url=url;exchange=new HttpExchange((IOutputStream )null);this.id=id;
if (this.url != null && this.url.Length > 0){
exchange.re("KeepAlive=True");exchange.re("PreserveConnection=true");}
finished=false;
}
public bool IsFinished( ){
return finished;}
public string GetUrl( ){
return url;}
public long GetTransferred( ){
return transferred;}
public bool IsReady( ){
// True only when exchange.D() and exchange.o() both return true. The && stops at the first false
// result.
return exchange.D( ) && exchange.o( );
}
public bool IsPersistentReady( ){
// persistentAuth becomes true only inside ResetTransfer, so before the first reset this returns
// false even when IsReady is true.
return this.IsReady( ) && this.persistentAuth;
}
public string GetHeaders( ){
return exchange.ED( );}
public string GetBody( ){
return exchange.Et( );}
public string GetMessage( ){
return exchange.Z( );}
public void SetUrl(string address){
// ApplyUri runs first, and System.Uri throws UriFormatException for a relative or malformed
// address. In that case exchange.rc is never reached, and host and scheme stay as they were.
ApplyUri(address);exchange.rc(address);
}
public void AddRule(string rule){
exchange.rT(rule);
}
public void AddOption(string option){
exchange.rs(option);
}
public HttpExchange ApplyContext(IOutputStream output){
// Attaches the given stream and returns the session's own exchange, not a copy, so the caller and
// the session share its state.
exchange.N(output);return exchange;
}
public void ResetTransfer(long position){
// A negative position leaves transferred unchanged. For example, ResetTransfer(-1) keeps the old
// count, while Reset passes 0. The output stream is detached before the reset setting is sent.
if (position >= 0)transferred=position;exchange.N((IOutputStream )null);exchange.re("ResetTransferredData");bool persistent=false;for (
int index=0;index < exchange.S( );index++){
// string.Equals compares the entry name ordinally and case-sensitively, so "persistent-auth" does
// not match.
if (exchange.rP(index).Equals("Persistent-Auth")){
persistent=StringHelper.i(exchange.rb(index),"true");}}
// persistentAuth is only ever set to true. A later reset that finds no Persistent-Auth entry
// leaves an earlier true in place.
exchange.q( );exchange.Eq( );if (persistent){
exchange.re("PostDataAfterNegotiate=false");this.persistentAuth=true;}
}
internal void Reset( ){
ResetTransfer(0L);}
internal void MarkFinished( ){
finished=true;}
internal void ClearSession( ){
// Only AdapterException is swallowed. Any other exception from detaching the stream or from
// exchange.P(false) reaches the caller.
try {
{
exchange.N((IOutputStream )null);exchange.P(false);}
}
catch(AdapterException ){
};}
private void ApplyUri(string address){
// Forwards only the host and the scheme. Port, path and query go on to the exchange through rc in
// SetUrl.
System.Uri uri=new System.Uri(address);exchange.ry(uri.Host);exchange.rL(uri.Scheme);
}
}
/// <summary>
/// An ILogWriter that writes nothing and reports IsLogOpen as false. With it installed,
/// OnSslCertificate re-checks rejected certificates through ValidateContext. The constructor is
/// private, so Instance is the only object of this type.
/// </summary>
internal class NoOpSslValidator:ILogWriter {
private NoOpSslValidator( ){
}
public void WriteLog(EvdeFen.Sql.ILogger logger,byte[] certificate,object state,bool[] accept){
}
public bool IsLogOpen( ){
return false;}
public static NoOpSslValidator Instance=new NoOpSslValidator( );
}
internal partial class CertificateValidator {
/// <summary>
/// Read by OnSslCertificate and OnLogMessage and must be set before either runs. The catch in
/// OnLogMessage only covers MIRORELException.
/// </summary>
protected internal MelmeTro.MIRORELContext context ;
/// <summary>
/// Assigned only after ValidateContext returns without throwing inside OnSslCertificate. A
/// certificate that is already accepted never updates it.
/// </summary>
protected internal byte[] lastCertificate ;
public object state;
/// <summary>
/// Any exception, including a failed cast of the "logger" object, is swallowed, so logging can
/// never abort a certificate callback.
/// </summary>
public static void TryLogCertificate(MelmeTro.MIRORELContext ctx,string sslCert,byte[] certificate,bool accepted){
try {
LogCertificate((EvdeFen.Sql.ILogger )ctx.GetObject("logger"),sslCert,certificate,accepted);}
catch(System.Exception ){
};}
public static void LogValidationResult(string connectionId,EvdeFen.Sql.ILogger logger,string description,bool accepted){
try {
if (logger != null){
// Logged at level 2 under the connection label, without a separate enabled check.
logger.Log(2,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate.WithLabel(connectionId),"Certificate validation complete. Server Certificate: [{0}] Accepted: {1}",
new object[]{description,StringUtil2.Tc(accepted)});}
}
catch(System.Exception ){
};}
public static void LogCertificate(EvdeFen.Sql.ILogger logger,string sslCert,byte[] certificate,bool accepted){
// Passes a null connection id, so the entry has no connection label.
LogUserAuthorization(null,logger,sslCert,certificate,accepted);}
public static void LogUserAuthorization(string connectionId,EvdeFen.Sql.ILogger logger,string sslCert,byte[] certificate,bool accepted){
try {
// The level 4 enabled check runs before the arguments are built, so StringUtil2.EL(certificate) is
// computed only when the entry will actually be written.
if (logger != null && logger.IsEnabled(4,LogCategory.SslCertificate)){
logger.Log(4,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate.WithLabel(connectionId),"Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}",
new object[]{sslCert,StringUtil2.EL(certificate),StringUtil2.Tc(accepted)});}
}
catch(System.Exception ){
};}
/// <summary>
/// Writes the whole chain as a single level 5 entry: a header, then one line per certificate. index
/// + "" puts the zero-based index right after "Server Cert" or "Client Cert". The entry carries no
/// connection label, and a null list or a disabled level writes nothing.
/// </summary>
public static void LogCertificateChain(EvdeFen.Sql.ILogger logger,ItemList<byte[]> certificates,bool server){
try {
if (logger != null && logger.IsEnabled(5,LogCategory.SslCertificate) && certificates != null){
TextBuilder2 builder=new TextBuilder2( );if (server){
builder.nwd("Server Certs:\r\n");}else {
builder.nwd("Client Certs:\r\n");}for (int index=0;index < certificates.yC( );index++){
if (server){
builder.nwd("Server Cert");}else {
builder.nwd("Client Cert");}builder.nwd(StringUtil2.ut("{0}: [{1}]\r\n",new string[]{index + "",StringUtil2.EL(certificates.bf(index)
)}));}
logger.Log(5,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,builder.ToString( ),System.Array.Empty<object>( ));}
}
catch(System.Exception ){
};}
public static bool ValidateContext(MelmeTro.MIRORELContext ctx,byte[] certificate,bool accepted){
// The (object) cast makes this a reference null check that ignores any == operator the context
// type defines. A null context returns the caller's decision unchanged and logs nothing.
bool result=accepted;if ((object )ctx == null){
return result;}
// The expected certificate comes from the "sslcert" input, and the logger from the "logger" object
// stored in the context.
string sslCert=ctx.GetInput("sslcert");EvdeFen.Sql.ILogger logger=(EvdeFen.Sql.ILogger )ctx.GetObject("logger");
return ValidateServerCertificate(null,sslCert,logger,certificate,accepted);
}
/// <summary>
/// Same check as ValidateContext, but with the sslcert value and the logger given directly and no
/// connection label.
/// </summary>
public static bool ValidateWithConfig(string sslCert,EvdeFen.Sql.ILogger logger,byte[] certificate,bool accepted){
return ValidateServerCertificate(null,sslCert,logger,certificate,accepted);
}
/// <summary>
/// Decides the certificate case by case, in this order. An empty, null or "trusted" sslCert keeps
/// the caller's decision. "*" accepts. Otherwise fingerprints are matched against every chain
/// entry, and then, for an RSA public key block, key bytes are compared. If none of these matches,
/// or anything throws, the result is false, whatever accepted was.
/// </summary>
public static bool ValidateServerCertificate(string connectionId,string sslCert,EvdeFen.Sql.ILogger logger,byte[] certificate,bool accepted){
bool result=false;
string expected=sslCert;
ItemList<byte[]> chain=null;
try {
{
// The comparison with "trusted" lowercases sslCert first, so "TRUSTED" and "Trusted" also take
// this path.
string normalized;EcdsaKeyFactory parser;string[] fingerprints;if (expected == null || expected.Length <= 0 || expected.ToLower( ).Equals("trusted")){
if (!accepted){
// The chain is parsed only to log the descriptions of a rejected certificate. If the collector
// receives no certificate, GetCertificates returns null, chain.yC() throws, and the outer catch
// turns the call into false.
CertificateValidator.CertificateCollector collector=new CertificateValidator.CertificateCollector( );EcdsaKeyFactory reader=new EcdsaKeyFactory((ICertificateCallbacks )collector);reader.P(9);reader.M(certificate);reader.B( );chain=collector.GetCertificates( );for (int index=0;index
 < chain.yC( );index++){
reader.g(chain.bf(index));string description=DescribeCertificate(reader);LogValidationResult(connectionId,logger,description,accepted);}
}
// Returns accepted unchanged. For example, an empty sslCert with accepted false returns false
// after logging each certificate in the chain.
LogUserAuthorization(connectionId,logger,expected,certificate,accepted);return accepted;}
if (expected.Equals("*")){
LogUserAuthorization(connectionId,logger,expected,certificate,true);return true;}
// The chain is built before any fingerprint is tried. A certificate that yields no chain entries
// throws on the null list and ends in false.
CertificateValidator.CertificateCollector chainCollector=new CertificateValidator.CertificateCollector( );EcdsaKeyFactory chainReader=new EcdsaKeyFactory((ICertificateCallbacks )chainCollector);chainReader.P(9);chainReader.M(certificate);chainReader.B( );chain=chainCollector.GetCertificates( );
// Spaces and colons are removed, then ";" splits the list. For example, "AB:CD EF;12:34" becomes
// "ABCDEF;1234", giving the fingerprints "ABCDEF" and "1234".
normalized="";normalized=expected.Replace(" ","").Replace(":","");parser=new EcdsaKeyFactory( );if (normalized.IndexOf(";") > -1){
fingerprints=StringHelper.H(normalized,";");}else {
fingerprints=new string[1]{normalized};}
// Each fingerprint is tried against every chain entry before the next fingerprint, and the first
// match returns true. A successful return skips the chain log at the end.
foreach(string fingerprint in fingerprints){
for (int index=0;index < chain.yC( );index++){
parser.r( );parser.g(chain.bf(index));string description=DescribeCertificate(parser);if (!accepted){
// For a rejected certificate, descriptions are logged once per fingerprint for each entry. With 2
// fingerprints and 3 chain entries, that is up to 6 level 2 entries.
LogValidationResult(connectionId,logger,description,accepted);}if (StringHelper.i(fingerprint,parser.o( ))){
LogUserAuthorization(connectionId,logger,expected,certificate,true);return true;}if (StringHelper.i(fingerprint,parser.j( ))){
LogUserAuthorization(connectionId,logger,expected,certificate,true);return true;}}
}
// Reached only when no fingerprint matched. The key is parsed from the original expected text, not
// the copy with spaces and colons removed.
if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----")){
CertificateValidator.CertificateCollector keyCollector=new CertificateValidator.CertificateCollector( );parser.r( );parser.S((ICertificateCallbacks )keyCollector);parser.P(9);parser.c(expected);parser.B( );ItemList<byte[]> keys=keyCollector.GetCertificates(
);for (int chainIndex=0;chainIndex < chain.yC( );chainIndex++){
for (int keyIndex=0;keyIndex < keys.yC( );keyIndex++){
// A match is logged through LogCertificate, so, unlike the other accept paths, it carries no
// connection label.
if (StringUtil2.Ef(chain.bf(chainIndex),keys.bf(keyIndex))){
LogCertificate(logger,expected,certificate,true);return true;}
}
}
}
}
}
catch(System.Exception ){
// Any failure during parsing or matching rejects the certificate.
result=false;}
// The chain is logged only on paths that reach this point, meaning no match or an exception, and
// only if it was built before that point.
if (chain != null){
LogCertificateChain(logger,chain,true);}
return result;
}
public static string DescribeCertificate(EcdsaKeyFactory certificate){
// The four slots are filled from certificate.i(), M(), F() and H(), in that order.
return StringUtil2.ut("Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}",new string[]{certificate.i( ),certificate.M( ),certificate.F( ),certificate.H( )}
);
}
public void OnStatusText(string name,string value){
}
public void OnProgress(int value){
}
public void OnPhase(int phase){
}
public void AddMessage(int code,string message){
// The code argument is ignored; only the text is kept in Messages.
Messages.Add(message);}
/// <summary>
/// accept is a one-element array used as both input and output. A rejection with a validator whose
/// IsLogOpen is false is re-checked against sslcert. In every other case the current decision is
/// only logged. If ValidateContext throws, accept[0] and lastCertificate stay as they were.
/// </summary>
public void OnSslCertificate(byte[] certificate,string subject,string issuer,string status,bool[] accept){
if (!sslValidator.IsLogOpen() && !accept[0]){
try {
accept[0]=ValidateContext(context ,certificate,accept[0]);lastCertificate=certificate;}
catch(System.Exception ){
}
}
else {
try {
TryLogCertificate(context,context.GetInput("sslcert"),certificate,accept[0]);}
catch(System.Exception ){
}
}
try {
// Runs after the decision on every callback, so the installed validator has the last word.
// MisconfiguredSslValidator always forces a rejection here.
sslValidator.WriteLog((EvdeFen.Sql.ILogger )context.GetObject("logger"),certificate,state,accept);}
catch(System.Exception ){
}
}
public void OnLogMessage(string message){
// The message is added to Logs before the logger is looked up, so it is kept even when the logger
// call fails.
this.Logs.Add(message);try {
{
EvdeFen.Sql.ILogger logger=(EvdeFen.Sql.ILogger )context.GetObject("logger");if (logger != null){
logger.Log(5,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate.WithLabel(context.GetInput("connectionid")),message,System.Array.Empty<object>( ));}
}
}
catch(MelmeTro.MIRORELException ){
}
}
public void InitializeValidation(MelmeTro.MIRORELContext ctx){
// Delegates to the virtual OnInitialize. The base version does nothing, so subclasses supply any
// setup.
OnInitialize(ctx);}
protected virtual void OnInitialize(MelmeTro.MIRORELContext ctx){
}
/// <summary>
/// sslValidator defaults to the no-op validator, which leaves re-checking of rejected certificates
/// switched on in OnSslCertificate.
/// </summary>
protected internal ItemList2 Logs=new ItemList2( );protected internal ItemList2 Messages=new ItemList2( );protected internal
 bool ValidationEnabled=true;public ILogWriter sslValidator=NoOpSslValidator.Instance;public CertificateValidator( ){
}
/// <summary>
/// Callback sink that keeps only the OnCertificate payloads, in arrival order. Its list is created
/// on the first certificate, so GetCertificates returns null until one arrives.
/// </summary>
private sealed class CertificateCollector:ICertificateCallbacks {
private ItemList<byte[]> certificates ;public ItemList<byte[]> GetCertificates( ){
return certificates;}
public void OnDataChunk(byte[] data,string subject,string issuer,string status,int offset,int length){
}
public void OnCertificate(byte[] certificate,string subject,string issuer,string status,bool accepted){
if (certificates == null){
certificates=new ItemList<byte[]>( );}certificates.Add(certificate);}
public void OnStatus(int code,string description){
}
public void OnError(string source,int code,string description,int detail){
}
public void OnMessage(string message){
}
public void OnDetail(int code,string name,string value){
}
public CertificateCollector( ){
}
}
}
internal abstract class ConfigurableBase {
/// <summary>
/// The constructor is protected and the class has no members, so only subclasses can create it.
/// </summary>
protected ConfigurableBase( ){
}
}
/// <summary>
/// An ILogWriter that rejects every certificate it sees and reports IsLogOpen as true, which keeps
/// OnSslCertificate from re-checking.
/// </summary>
internal class MisconfiguredSslValidator:ILogWriter {
private MisconfiguredSslValidator( ){
}
public void WriteLog(EvdeFen.Sql.ILogger logger,byte[] certificate,object state,bool[] accept){
// accept[0] is cleared before the logger is used, so the rejection holds even when a null logger
// makes the Log call throw. OnSslCertificate swallows that exception.
accept[0]=false;logger.Log(1,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,"Cannot validate SSL connection due to configuration error. See the log for details.",
System.Array.Empty<object>( ));
}
public bool IsLogOpen( ){
return true;}
public static MisconfiguredSslValidator Instance=new MisconfiguredSslValidator( );
}
internal class SslConfigurator {
/// <summary>
/// Writes two level 1 entries, a fixed message and then the exception itself. Nothing is written
/// when logger is null.
/// </summary>
public static void LogInitFailure(EvdeFen.Sql.ILogger logger,System.Exception error){
if (logger != null){
logger.Log(1,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,"Failed to initialize platform SSL validator.",System.Array.Empty<object>( )
);logger.Log(1,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,error);}
}
/// <summary>
/// Sends one setting string to whichever listed type the component is and returns that component's
/// reply. The first matching is-test wins, so if one listed type derives from another, the branch
/// listed earlier handles it. A null component matches nothing and throws.
/// </summary>
public static string SetConfigValue(object component,string setting){
if (component is HttpExchange ){
return ((HttpExchange )component).re(setting);}else if (component is SecurityConfig ){
return ((SecurityConfig )component).j(setting);}else if (component is DmD ){
return ((DmD )component).B(setting);}else if (component is OptionsAdapter ){
return ((OptionsAdapter )component).AddOption(setting);}else if (component is DLu ){
return ((DLu )component).dd(setting);}else if (component is ApiClientBase ){
return ((ApiClientBase )component).dd(setting);}else if (component is DuZ ){
return ((DuZ )component).o(setting);}else if (component is DmC ){
return ((DmC )component).k(setting);}else if (component is BlockCipher ){
return ((BlockCipher )component).V(setting);}else if (component is DGk ){
return ((DGk )component).r(setting);}else if (component is DGC ){
return ((DGC )component).B(setting);}else if (component is DGv ){
return ((DGv )component).E(setting);}else if (component is DGZ ){
return ((DGZ )component).D(setting);}else if (component is DLh ){
return ((DLh )component).g(setting);}else if (component is DLD ){
return ((DLD )component).k(setting);}else if (component is DLX ){
return ((DLX )component).P(setting);}else if (component is DLG ){
return ((DLG )component).E(setting);}else if (component is DLW ){
return ((DLW )component).t(setting);}else if (component is DLT ){
return ((DLT )component).H(setting);}else if (component is EcdsaKeyFactory ){
return ((EcdsaKeyFactory )component).H(setting);}else if (component is SessionAdapter ){
return ((SessionAdapter )component).Query(setting);}else if (component is PemKeyAdapter ){
return ((PemKeyAdapter )component).Transform(setting);}else if (component is LinkAdapter ){
return ((LinkAdapter )component).Read(setting);}else if (component is TransferAdapter ){
return ((TransferAdapter )component).Fetch(setting);}else if (component is CallbackAdapter ){
return ((CallbackAdapter )component).Pull(setting);}else if (component is StreamAdapter ){
return ((StreamAdapter )component).Read(setting);}else if (component is KdfCipherAdapter ){
return ((KdfCipherAdapter )component).Decrypt(setting);}else if (component is DataAdapter ){
return ((DataAdapter )component).Read(setting);}else if (component is ChannelAdapter ){
return ((ChannelAdapter )component).Open(setting);}else if (component is SignalAdapter ){
return ((SignalAdapter )component).Poll(setting);}else if (component is FileAdapter ){
return ((FileAdapter )component).Load(setting);}else if (component is BufferAdapter ){
return ((BufferAdapter )component).Peek(setting);}else if (component is ListAdapter ){
return ((ListAdapter )component).Read(setting);}else if (component is ValueAdapter ){
return ((ValueAdapter )component).Evaluate(setting);}else if (component is Duv ){
return ((Duv )component).u(setting);}else if (component is DIh ){
return ((DIh )component).P(setting);}else if (component is GzipArchiveReader ){
return ((GzipArchiveReader )component).g(setting);}else if (component is HmacSigner ){
return ((HmacSigner )component).x(setting);}else if (component is DIG ){
return ((DIG )component).q(setting);}else if (component is DIu ){
return ((DIu )component).N(setting);}else if (component is DIm ){
return ((DIm )component).E(setting);}else if (component is DIT ){
return ((DIT )component).k(setting);}else if (component is JarArchiveReader ){
return ((JarArchiveReader )component).a(setting);}else if (component is FormattedFileParser ){
return ((FormattedFileParser )component).B(setting);}else if (component is DIv ){
return ((DIv )component).q(setting);}else if (component is DIZ ){
return ((DIZ )component).c(setting);}else if (component is Dmh ){
return ((Dmh )component).q(setting);}else if (component is MultipartReader ){
return ((MultipartReader )component).u(setting);}else if (component is DmG ){
return ((DmG )component).g(setting);}else if (component is Dmu ){
return ((Dmu )component).l(setting);}else if (component is Dmm ){
return ((Dmm )component).u(setting);}else if (component is ByteEncoder ){
return ((ByteEncoder )component).M(setting);}else if (component is DmT ){
return ((DmT )component).Y(setting);}else if (component is Dmo ){
return ((Dmo )component).g(setting);}else if (component is Dmk ){
return ((Dmk )component).x(setting);}else if (component is Dmv ){
return ((Dmv )component).S(setting);}else if (component is DmZ ){
return ((DmZ )component).r(setting);}else if (component is DAh ){
return ((DAh )component).j(setting);}else if (component is DAD ){
return ((DAD )component).E(setting);}else if (component is DAX ){
return ((DAX )component).D(setting);}else if (component is RsaSigner ){
return ((RsaSigner )component).Op(setting);}else if (component is DAu ){
return ((DAu )component).c(setting);}else if (component is DAm ){
return ((DAm )component).dd(setting);}else if (component is DAW ){
return ((DAW )component).E(setting);}else if (component is DAT ){
return ((DAT )component).S(setting);}else if (component is DAo ){
return ((DAo )component).H(setting);}else if (component is DAk ){
return ((DAk )component).j(setting);}else if (component is DAC ){
return ((DAC )component).dd(setting);}else if (component is DAv ){
return ((DAv )component).l(setting);}else if (component is DAZ ){
return ((DAZ )component).x(setting);}else if (component is DWh ){
return ((DWh )component).u(setting);}else if (component is DWD ){
return ((DWD )component).Of(setting);}else if (component is DWX ){
return ((DWX )component).E(setting);}else if (component is DWG ){
return ((DWG )component).H(setting);}else if (component is DWu ){
return ((DWu )component).c(setting);}else if (component is DWm ){
return ((DWm )component).S(setting);}else if (component is DWW ){
return ((DWW )component).P(setting);}else if (component is DWT ){
return ((DWT )component).F(setting);}else if (component is DWo ){
return ((DWo )component).H(setting);}else if (component is DWk ){
return ((DWk )component).S(setting);}else if (component is DWC ){
return ((DWC )component).D(setting);}else if (component is DWv ){
return ((DWv )component).P(setting);}else if (component is DWZ ){
return ((DWZ )component).P(setting);}else if (component is TarArchiveReader ){
return ((TarArchiveReader )component).j(setting);}else if (component is DjD ){
return ((DjD )component).x(setting);}else if (component is DjX ){
return ((DjX )component).c(setting);}else if (component is DjG ){
return ((DjG )component).j(setting);}else if (component is Dju ){
return ((Dju )component).c(setting);}else if (component is Djm ){
return ((Djm )component).S(setting);}else if (component is DjW ){
return ((DjW )component).V(setting);}else if (component is DjT ){
return ((DjT )component).F(setting);}else if (component is Djo ){
return ((Djo )component).g(setting);}else if (component is Djk ){
return ((Djk )component).c(setting);}else if (component is DjC ){
return ((DjC )component).W(setting);}else if (component is Djv ){
return ((Djv )component).k(setting);}else if (component is ProtocolClient ){
return ((ProtocolClient )component).Lookup(setting);}else if (component is StreamClient ){
return ((StreamClient )component).Resolve(setting);}else if (component is ConnectionMonitor ){
return ((ConnectionMonitor )component).ReadValue(setting);}else if (component is TextSession ){
return ((TextSession )component).Translate(setting);}else if (component is XmppClient ){
return ((XmppClient )component).Lookup(setting);}else if (component is UploadClient ){
return ((UploadClient )component).Resolve(setting);}else if (component is ArchiveWriter ){
return ((ArchiveWriter )component).Resolve(setting);}else if (component is DataEncoder2 ){
return ((DataEncoder2 )component).Translate(setting);}
// The component's ToString text goes into the message. For null it contributes nothing, which
// leaves a double space.
throw new System.Exception("Object "+component+" is not a configurable component");}
/// <summary>
/// Covers fewer types than SetConfigValue. For example, a BlockCipher accepted there throws here.
/// </summary>
public static void SetSslOption(object component,string certificate){
if (component is HttpExchange ){
((HttpExchange )component).rx(certificate);}else if (component is SecurityConfig ){
((SecurityConfig )component).r(certificate);}else if (component is DmD ){
((DmD )component).q(certificate);}else if (component is OptionsAdapter ){
((OptionsAdapter )component).LoadCertificateFile(certificate);}else if (component is DLu ){
((DLu )component).dI(certificate);}else if (component is ApiClientBase ){
((ApiClientBase )component).dI(certificate);}else if (component is DuZ ){
((DuZ )component).a(certificate);}else if (component is DmC ){
((DmC )component).j(certificate);}else if (component is DGk ){
((DGk )component).N(certificate);}else if (component is DGC ){
((DGC )component).q(certificate);}else if (component is DGv ){
((DGv )component).c(certificate);}else if (component is DGZ ){
((DGZ )component).F(certificate);}else if (component is DLh ){
((DLh )component).H(certificate);}else if (component is DLD ){
((DLD )component).j(certificate);}else if (component is DLG ){
((DLG )component).c(certificate);}else if (component is DLW ){
((DLW )component).k(certificate);}else if (component is SessionAdapter ){
((SessionAdapter )component).Send(certificate);}else if (component is CallbackAdapter ){
((CallbackAdapter )component).Push(certificate);}else if (component is Duv ){
((Duv )component).k(certificate);}else if (component is DIh ){
((DIh )component).W(certificate);}else if (component is DmG ){
((DmG )component).S(certificate);}else if (component is Dmm ){
((Dmm )component).D(certificate);}else if (component is Dmo ){
((Dmo )component).S(certificate);}else if (component is DAX ){
((DAX )component).F(certificate);}else if (component is DAu ){
((DAu )component).E(certificate);}else if (component is DAm ){
((DAm )component).dI(certificate);}else if (component is DAW ){
((DAW )component).c(certificate);}else if (component is DAZ ){
((DAZ )component).Y(certificate);}else if (component is DWh ){
((DWh )component).D(certificate);}else if (component is DWX ){
((DWX )component).c(certificate);}else if (component is DWu ){
((DWu )component).E(certificate);}else if (component is DWW ){
((DWW )component).W(certificate);}else if (component is DWv ){
((DWv )component).x(certificate);}else if (component is DWZ ){
((DWZ )component).W(certificate);}else if (component is Djo ){
((Djo )component).S(certificate);}else if (component is XmppClient ){
((XmppClient )component).SendRaw(certificate);}else {
// SetSslServerCert catches this and falls back to SetSslParameters.
throw new System.Exception("Object "+component+" is not an SSL-enabled component");}
}
/// <summary>
/// Same set of types as SetSslOption. The four values are forwarded in the order received.
/// </summary>
public static void SetSslParameters(object component,int storeType,string store,string password,string subject){
if (component is HttpExchange ){
((HttpExchange )component).x(storeType,store,password,subject);}else if (component is SecurityConfig ){
((SecurityConfig )component).H(storeType,store,password,subject);}else if (component is DmD ){
((DmD )component).Y(storeType,store,password,subject);}else if (component is OptionsAdapter ){
((OptionsAdapter )component).SetServerCertificate(storeType,store,password,subject);}else if (component is DLu ){
((DLu )component).wA(storeType,store,password,subject);}else if (component is ApiClientBase ){
((ApiClientBase )component).wA(storeType,store,password,subject);}else if (component is DuZ ){
((DuZ )component).S(storeType,store,password,subject);}else if (component is DmC ){
((DmC )component).S(storeType,store,password,subject);}else if (component is DGk ){
((DGk )component).q(storeType,store,password,subject);}else if (component is DGC ){
((DGC )component).q(storeType,store,password,subject);}else if (component is DGv ){
((DGv )component).x(storeType,store,password,subject);}else if (component is DGZ ){
((DGZ )component).Y(storeType,store,password,subject);}else if (component is DLh ){
((DLh )component).V(storeType,store,password,subject);}else if (component is DLD ){
((DLD )component).W(storeType,store,password,subject);}else if (component is DLG ){
((DLG )component).j(storeType,store,password,subject);}else if (component is DLW ){
((DLW )component).S(storeType,store,password,subject);}else if (component is SessionAdapter ){
((SessionAdapter )component).SendRecord(storeType,store,password,subject);}else if (component is CallbackAdapter ){
((CallbackAdapter )component).PushRecord(storeType,store,password,subject);}else if (component is Duv ){
((Duv )component).V(storeType,store,password,subject);}else if (component is DIh ){
((DIh )component).c(storeType,store,password,subject);}else if (component is DmG ){
((DmG )component).H(storeType,store,password,subject);}else if (component is Dmm ){
((Dmm )component).N(storeType,store,password,subject);}else if (component is Dmo ){
((Dmo )component).S(storeType,store,password,subject);}else if (component is DAX ){
((DAX )component).Y(storeType,store,password,subject);}else if (component is DAu ){
((DAu )component).S(storeType,store,password,subject);}else if (component is DAm ){
((DAm )component).wA(storeType,store,password,subject);}else if (component is DAW ){
((DAW )component).l(storeType,store,password,subject);}else if (component is DAZ ){
((DAZ )component).V(storeType,store,password,subject);}else if (component is DWh ){
((DWh )component).S(storeType,store,password,subject);}else if (component is DWX ){
((DWX )component).Y(storeType,store,password,subject);}else if (component is DWu ){
((DWu )component).H(storeType,store,password,subject);}else if (component is DWW ){
((DWW )component).x(storeType,store,password,subject);}else if (component is DWv ){
((DWv )component).S(storeType,store,password,subject);}else if (component is DWZ ){
((DWZ )component).c(storeType,store,password,subject);}else if (component is Djo ){
((Djo )component).F(storeType,store,password,subject);}else if (component is XmppClient ){
((XmppClient )component).SendMessage(storeType,store,password,subject);}else {
throw new System.Exception("Object "+component+" is not an SSL-enabled component");}
}
public static void ApplyFromConnection(object component,EvdeFen.Sql.IDataConnection connection){
// "SSLServerCert" is preferred. "SSLCert" is read only when StringUtil2.Tk rejects the first
// value.
string serverCert=connection.GetConnectionProperty("SSLServerCert");if (StringUtil2.Tk(serverCert)){
serverCert=connection.GetConnectionProperty("SSLCert");}SetSslServerCert(component,serverCert,connection.GetLogger( ));
}
/// <summary>
/// Applies the certificate in up to three stages: load through SetSslOption when StringUtil2.cT
/// accepts the value, otherwise or on failure through SetSslParameters, and then set it as the CA
/// list. Each stage logs its own failure at level 4 and never throws, so the later stages still
/// run.
/// </summary>
public static void SetSslServerCert(object component,string serverCert,EvdeFen.Sql.ILogger logger){
if (StringUtil2.Tk(serverCert)){
// When StringUtil2.kC matches the value against "*", both load stages are skipped, but the CA
// stage below still runs.
return;}bool acceptAll=StringUtil2.kC("*",serverCert);bool loaded=false;
if (!acceptAll){
if (StringUtil2.cT(serverCert)){
try {
{
SetSslOption(component,serverCert);loaded=true;}
}
catch(System.Exception fileError){
if (logger != null){
logger.Log(4,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,"SSLServerCert File: {0}",new object[]{StringUtil2.wZ(fileError)});}
}
}
if (!loaded){
try {
{
// Called when the file stage was skipped or threw: store type 9, the value converted by kL, an
// empty password and subject "*".
SetSslParameters(component,9,StringUtil2.kL(serverCert,false),"","*");}
}
catch(System.Exception encodedError){
if (logger != null){
logger.Log(4,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,"SSLServerCert Encoded: {0}",new object[]{StringUtil2.wZ(encodedError)});}
}
}
}
try {
{
// Runs for every value that passed the early return, including "*" and after a successful load.
SetConfigValue(component,"SSLServerCACerts="+StringUtil2.kL(serverCert,false));}
}
catch(System.Exception caError){
if (logger != null){
logger.Log(4,(EvdeFen.Sql.ILogModule )LogCategory.SslCertificate,"SSLServerCACert: {0}",new object[]{StringUtil2.wZ(caError)});}
}
}
public static ILogWriter GetValidatorForItem(MelmeTro.MIRORELItem item){
// Ignores item and returns the shared no-op validator, so rejected certificates get re-checked
// against sslcert.
return NoOpSslValidator.Instance;}
public static ILogWriter GetValidatorFromConnection(EvdeFen.Sql.IDataConnection connection){
// Ignores connection and returns the same shared no-op validator as GetValidatorForItem.
return NoOpSslValidator.Instance;}
public SslConfigurator( ){
}
}
}
