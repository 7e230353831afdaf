/*
 * Builds a signed JWT assertion from OAuthSettings and supplies the localized error texts its
 * failures use. BuildAssertion validates the settings for the chosen algorithm and writes the
 * header and claims as JSON text by hand. It base64url-encodes each part and signs the
 * header.claims string with an HMAC, RSA or ECDSA signer, picked by the algorithm's position in a
 * fixed list. Errors go through OAuthMessages, which swaps in a Japanese translation of the
 * English message when that language is requested.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ODataProvider {
/// <exclude/>
internal class OAuthMessages : IStringResolver {
/// <summary>
/// Shared resolver that the static helpers below hand to ErrorBuilder; it is created once by the
/// static constructor.
/// </summary>
public static OAuthMessages Instance;
private KeyValueMap<string, string> messages;
static OAuthMessages() {
Instance = new OAuthMessages();
}
protected internal OAuthMessages() {
// The English message text is the lookup key, so the text passed to ResolveString must equal a key
// to be translated.
messages = new KeyValueMap<string, string>(); 
messages.Put("Timeout. Please try again.", "タイムアウトしました。再度試してください。"); 
messages.Put("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。"); 
messages.Put("Unknown signature method.", "不明な署名方法。"); 
messages.Put("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
messages.Put("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
 messages.Put("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
 messages.Put("No access token URL specified.", "アクセストークンURLは指定されていません。"); 
messages.Put("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
messages.Put("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。"); 
messages.Put("Invalid authorization grant type.", "無効な承認許可タイプ。");
messages.Put("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
 messages.Put("No request token URL specified.", "リクエストトークンURLは指定されていません。"); 
messages.Put("No authorization URL specified.", "承認URLは指定されていません。");
messages.Put("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。"); 
messages.Put("Invalid URL.", "無効なURL。");
messages.Put("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。"); 
messages.Put("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。"); 
messages.Put("The OAuthJWTIssuer property must be specified.", "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。"); 
messages.Put("The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.", "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。"); 
messages.Put("Invalid URL.", "無効なURL。");
messages.Put("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
messages.Put("Unable to set the oauth signature.", "OAuth署名を設定できません。"); 
messages.Put("No AuthorizationCode specified.", "No AuthorizationCode specified."); 
messages.Put("Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", "The DISPLAY environment is need for OAuth process."); 
messages.Put("Invalid URL. URL: {0}", "Invalid URL. URL: {0}"); 
} 
/// <summary>
/// Returns the message unchanged for any other language, for a message with no entry and for an
/// empty translation. For example, Japanese with "Invalid URL." yields its Japanese entry, while
/// Japanese with an unlisted message returns it as is.
/// </summary>
public string ResolveString(string language, string message) {
string result = message;
if (language.Equals(ErrorBuilder.Japanese)) {
string translated = messages.Get(message);
if (!StringUtil.IsNullOrEmpty(translated)) {
result = translated;
}
}
return result;
}
public static string Format(string message, params object[] args) {
return ErrorBuilder.Format(Instance, message, args);
}
public static ConnectorException CreateError(string code, string message, params object[] args) {
return ErrorBuilder.CreateError(Instance, code, message, args);
}
public static ConnectorException CreateErrorFromException(System.Exception cause, string code, string message, params object[] args) {
return ErrorBuilder.CreateError(Instance, code, message, cause, args);
}
} /// <exclude/>
internal class JwtAssertionBuilder {
/// <summary>
/// The position in this list is the algorithm index used throughout Build: 0 to 2 are HMAC, 3 to 5
/// RSA and 6 to 8 ECDSA, so reordering the list changes which signer runs.
/// </summary>
private static string[] Algorithms = {"HS256", "HS384", "HS512", "RS256", "RS384", "RS512", "ES256",
 "ES384", "ES512"};
/// <summary>
/// A name not in the list, such as an empty algorithm setting, throws an OAuthException, so Build
/// stops before any header or claims are produced.
/// </summary>
private static int GetAlgorithmIndex(string algorithm) {
int index = StringUtil.IndexOf(Algorithms, algorithm); 
if (index == -1) {
throw OAuthMessages.CreateError("OAuthException", "Unknown JWT signature algorithm.", new object[0]); 
} 
return index; 
}
private JwtAssertionBuilder(OAuthSettings settings) {
this.settings = settings; }
private OAuthSettings settings;
public static string BuildAssertion(OAuthSettings settings) {
JwtAssertionBuilder builder = new JwtAssertionBuilder(settings);
return builder.Build();
}
/// <summary>
/// Index 0, 1 or 2 is translated into the HMAC signer's own algorithm codes, and the key text is
/// turned into bytes by StringUtil.KeyToBytes. Any failure is wrapped in an OAuthException that
/// carries the cause's message.
/// </summary>
private byte[] SignHmac(string input, string key, int algorithm) {
try {
HmacSigner signer = new HmacSigner(); 
if (algorithm == 0) {
signer.SetAlgorithm(13);
} else if (algorithm == 1) {
signer.SetAlgorithm(14);
} else if (algorithm == 2) {
signer.SetAlgorithm(15);
}
signer.SetEncode(false);
signer.SetKey(StringUtil.KeyToBytes(key)); 
signer.SetInput(input); 
signer.Compute(); 
return signer.GetHash(); 
} catch (System.Exception ex) {
throw OAuthMessages.CreateErrorFromException(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[]{StringUtil.GetMessage(ex)}); 
} 
}
/// <summary>
/// Signs with the certificate's key for indexes 3 to 5, which are mapped onto the builder's own
/// algorithm codes.
/// </summary>
private byte[] SignRsa(string input, int certType, string certStore, string certPassword, string certSubject, int algorithm) {
try {
JwtBuilder builder = new JwtBuilder(null, new object()); 
if (algorithm == 3) {
builder.SetAlgorithm(2);
} else if (algorithm == 4) {
builder.SetAlgorithm(3);
} else if (algorithm == 5) {
builder.SetAlgorithm(4);
}
// An empty store password loads the certificate with an empty password plus an extra option; a
// non-empty password is passed straight through.
if (StringUtil.IsNullOrEmpty(certPassword)) {
builder.SetCertificateWithOptions(certType, certStore, "", certSubject, "UseInternalSecurityAPI=true");
}
 else {
builder.SetCertificate(certType, certStore, certPassword, certSubject);
}
builder.SetInput(input); 
builder.Sign(); 
return builder.GetSignature(); 
} catch (System.Exception ex) {
throw OAuthMessages.CreateErrorFromException(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[]{StringUtil.GetMessage(ex)}); 
} 
}
/// <summary>
/// ECDSA path for indexes 6 to 8. The certificate is loaded first so its key can be handed to the
/// signer, and it follows the same empty-password rule as SignRsa.
/// </summary>
private byte[] SignEcdsa(string input, int certType, string certStore, string certPassword, string certSubject, int algorithm) {
try {
SigningCertificate certificate = new SigningCertificate();
if (StringUtil.IsNullOrEmpty(certPassword)) {
certificate.LoadWithOptions(certType, certStore, "", certSubject, "UseInternalSecurityAPI=true");
}
 else {
certificate.Load(certType, certStore, certPassword, certSubject);
}
EcdsaSigner signer = new EcdsaSigner(); 
if (algorithm == 6) {
signer.SetHashAlgorithm(2);
} else if (algorithm == 7) {
signer.SetHashAlgorithm(3);
} else if (algorithm == 8) {
signer.SetHashAlgorithm(4);
}
signer.SetKey(certificate.GetKey());
signer.SetInput(input); 
signer.Sign(); 
return signer.GetSignature(); 
} catch (System.Exception ex) {
throw OAuthMessages.CreateErrorFromException(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[]{StringUtil.GetMessage(ex)}); 
} 
}
/// <summary>
/// Produces JSON such as {"typ":"JWT","alg":"RS256"}, followed by any extra headers in the key
/// order that StringUtil.GetKeys returns.
/// </summary>
private string BuildHeader() {
SqlStringBuilder builder = new SqlStringBuilder(); 
BeginObject(builder); 
this.AppendProperty(builder, "typ", "JWT"); 
this.AppendProperty(builder, "alg", settings.JwtSignatureAlgorithm());
 ArgumentList headers = settings.JwtExtraHeaders(); 
foreach (string name in StringUtil.GetKeys(headers, true)) {
this.AppendProperty(builder, name, headers.Get(name));
} 
EndObject(builder); 
return builder.ToString(); 
}
/// <summary>
/// Claims are written in the order scope, aud, iss, iat, exp, sub, then the extra claims. An empty
/// scope or audience is skipped here, and an empty subject is dropped by AppendProperty.
/// </summary>
private string BuildClaims() {
SqlStringBuilder builder = new SqlStringBuilder(); 
BeginObject(builder); 
int validity = settings.JwtValidityTime(); 
System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc
); 
// Whole seconds since the Unix epoch in UTC, truncated; a positive JwtAssertionTime replaces this
// value.
System.DateTime now = System.DateTime.Now.ToUniversalTime();
long issuedAt = (long)(now.Subtract(epoch).TotalSeconds); 
if (settings.JwtAssertionTime() > 0) {
issuedAt = settings.JwtAssertionTime();
}
 // The issuer is the one claim whose absence throws, and it is checked before anything is
 // appended.
 if (StringUtil.IsNullOrEmpty(settings.JwtIssuer())) {
throw OAuthMessages.CreateError("OAuthException", "The OAuthJWTIssuer property must be specified.", new object[0]); 
}
 if (!StringUtil.IsNullOrEmpty(settings.JwtScope())) {
this.AppendProperty(builder, "scope", settings.JwtScope());
} 
if (!StringUtil.IsNullOrEmpty(settings.JwtAudience())) {
this.AppendProperty(builder, "aud", settings.JwtAudience());
} 
// Expiry is issued-at plus the validity time, so 1000 + 3600 gives exp 4600. When the settings
// came from a context, its OAuthJWTIssuedAt and OAuthJWTExpiration properties replace these
// values, with the computed value passed to ToLong as the fallback.
long iat = issuedAt, exp = issuedAt + validity; 
if (settings.SettingsSource() != null) {
iat = StringUtil.ToLong(settings.SettingsSource().GetProperty("OAuthJWTIssuedAt"), iat); 
exp = StringUtil.ToLong(settings.SettingsSource().GetProperty("OAuthJWTExpiration"), exp); 
} 
this.AppendProperty(builder, "iss", settings.JwtIssuer()); 
this.AppendProperty(builder, "iat", iat); 
this.AppendProperty(builder, "exp", exp); 
this.AppendProperty(builder, "sub", settings.JwtSubject()); 
ArgumentList claims = settings.JwtExtraClaims(); 
foreach (string name in StringUtil.GetKeys(claims, true)) {
this.AppendProperty(builder, name, claims.Get(name));
} 
EndObject(builder); 
return builder.ToString();
}
private void BeginObject(SqlStringBuilder builder) {
builder.Append("{"); 
}
/// <summary>
/// Writes "name":value followed by a comma for EndObject to trim. Null values and empty strings are
/// skipped, values pass through StringUtil.AppendEscaped, only strings are quoted, and bools are
/// lowercased. For example, a long 1700 becomes "iat":1700, and true becomes true rather than True.
/// </summary>
private void AppendProperty(SqlStringBuilder builder, string name, object value) {
if (value == null || (value is string && StringUtil.IsNullOrEmpty(value.ToString()))) {
return; 
}
builder.Append("\"").Append(name).Append("\":"); 
if (value is string) {
builder.Append("\"");
}
if (value is bool) {
StringUtil.AppendEscaped(value.ToString().ToLower(), false, builder); 
} else {
StringUtil.AppendEscaped(value.ToString(), false, builder);
}
if (value is string) {
builder.Append("\"");
}
builder.Append(","); 
}
/// <summary>
/// Drops a trailing comma and closes the object unless it already ends with a brace, so an object
/// with no properties, "{", becomes "{}".
/// </summary>
private string EndObject(SqlStringBuilder builder) {
if (StringUtil2.Substring(builder, builder.GetLength() - 1).Equals(",")) {
builder.Delete(builder.GetLength() - 1, builder.GetLength());
}
if (!StringUtil2.Substring(builder, builder.GetLength() - 1).Equals("}")) {
builder.Append("}");
}
return builder.ToString(); 
}
/// <summary>
/// Checks run before anything is encoded: HMAC indexes need a signing key, and the others need a
/// non-negative certificate type plus a store and a subject.
/// </summary>
private string Build() {
int certType = settings.JwtCertType();
string certStore = settings.JwtCertStore();
 string certPassword = settings.JwtCertStorePassword();
string certSubject = settings.JwtCertSubject(); 
int algorithm = GetAlgorithmIndex(settings.JwtSignatureAlgorithm()); 
string signingKey = settings.JwtSigningKey(); 
if (algorithm == 0 || algorithm == 1 || algorithm == 2) {
if (StringUtil.IsNullOrEmpty(signingKey)) {
throw OAuthMessages.CreateError("OAuthException", "The OAuthJWTEncryptionKey must be specified when using an HMAC signature.", new object[0]); 
} 
} else {
if (certType < 0) {
throw OAuthMessages.CreateError("OAuthException", "The OAuthJWTCertType must be specified.", new object[0]); 
} 
if (StringUtil.IsNullOrEmpty(certStore) || StringUtil.IsNullOrEmpty(certSubject)) {
throw OAuthMessages.CreateError("OAuthException", "The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.", new object[0]); 
}
}
string header = StringUtil.Base64UrlEncodeText(this.BuildHeader(
)); 
string claims = StringUtil.Base64UrlEncodeText(this.BuildClaims()); 
// The signing input is the base64url header and claims joined by a dot; the base64url signature
// bytes are then appended as a third dot-separated part.
string signingInput = header + "." + claims; 
string signature; 
byte[] signatureBytes = null; 
switch (algorithm) {
case 3:
case 4:
case 5: {
signatureBytes = SignRsa(signingInput, certType, certStore, certPassword, certSubject, algorithm); 
break; }
case 6:
case 7:
case 8: {
signatureBytes = this.SignEcdsa(signingInput, certType, certStore, certPassword, certSubject, algorithm); 
break; }
case 0:
case 1:
case 2: {
signatureBytes = this.SignHmac(signingInput, signingKey, algorithm); 
break; }
}
signature = StringUtil.Base64UrlEncode(signatureBytes); 
return header + "." + claims + "." + signature; 
}
}
}
