/*
 * Computes a digest-style SASL exchange. ProcessChallenge parses the server's comma-separated
 * challenge fields, chooses a qop and derives a client nonce. BuildResponse then hashes the
 * credentials together with those fields into a response string. A second ProcessChallenge call
 * records the server's rspauth value, which ServerAuthResponse returns. Every encode, decode and
 * hash step goes through one static CipherTransform under a lock and is selected by an integer
 * algorithm code. When ddc is not -1, the incoming challenge is decoded with that code and the
 * outgoing response is encoded with it.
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
internal sealed class DigestMd5Session : AuthMechanismBase {
/// <summary>
/// Counts ProcessChallenge calls that had a non-empty challenge: step 1 reads the challenge fields,
/// step 2 reads rspauth, and later calls only increment it.
/// </summary>
private int challengeStep = 1;
static private byte[] Colon = StringUtil.ab(":");
/// <summary>
/// Shared by every instance; Decode and Encode lock on it so that one thread's sequence of
/// configure, feed and run calls is never interleaved with another's.
/// </summary>
private static CipherTransform transform;
private string authMethod = "AUTHENTICATE";
private string digestUri = "";
private string realm = "";
private string nonce = "";
private string opaque = "";
private string algorithm = "MD5";
private string qop = "";
/// <summary>
/// A leading '*' marks a value set through SetRequestPath that ProcessChallenge keeps instead of
/// replacing; BuildResponse strips the '*' before use.
/// </summary>
private string cnonce = "";
private string charset = "utf-8";
/// <summary>
/// Incremented on each BuildResponse call and reset to 1 whenever SetRequestPath sets a new client
/// nonce.
/// </summary>
private int nonceCounter = 1;
/// <summary>
/// Appended to the second hashed part only when qop is auth-int or auth-conf.
/// </summary>
private string entityHash = "00000000000000000000000000000000";
private string responseAuth = "";

static DigestMd5Session() {
transform = new CipherTransform(null, new object());
transform.yu(false);
}/**
* Base constructor.
*/public DigestMd5Session() {
}private static string DecodeString(int algorithm, string key, string encoding) {
byte[] keyBytes = StringUtil.hQ(key, encoding);
return DecodeToString(algorithm, keyBytes, encoding);
}private static string DecodeToString(int algorithm, byte[] keyBytes, string encoding) {
keyBytes = Decode(algorithm, keyBytes);
return StringUtil.hN(keyBytes, encoding);
}private static byte[] Decode(int algorithm, byte[] keyBytes) {
lock (transform) {
transform.Z(algorithm);
transform.q(keyBytes);
transform.gH(1);
return transform.V();
}
}private static string EncodeToString(int algorithm, byte[] keyBytes, string encoding) {
keyBytes = Encode(algorithm, keyBytes);
return StringUtil.hN(keyBytes, encoding);
}private static byte[] Encode(int algorithm, byte[] keyBytes) {
lock (transform) {
transform.Z(algorithm);
transform.i(keyBytes);
transform.gH(2);
return transform.N();
}
}private static byte[] ToHex(byte[] data) {
return Encode(8, data);
}private static byte[] Hash(int algorithm, byte[] data) {
return Encode(algorithm, data);
}public string ServerAuthResponse() {
return responseAuth;
}public void SetRequestPath(string value) {
cnonce = value;
nonceCounter = 1;
}public void SetDigestUri(string uri) {
digestUri = uri;
}public void ProcessChallenge(string challenge) {
// An empty challenge returns here, before challengeStep is incremented.
if (challenge.Length == 0) { return; }
if (this.ddc != -1) {
challenge = DecodeString(this.ddc, challenge, this.charset);
}
DirEntryList fields = HeaderParser.Y(challenge, ',');
if (challengeStep == 1) {
this.charset = HeaderParser.i(fields, "charset");
this.qop = HeaderParser.i(fields, "qop");
algorithm = HeaderParser.i(fields, "algorithm");
if (algorithm.Length == 0) { algorithm = "MD5"; }
realm = HeaderParser.i(fields, "realm");
nonce = HeaderParser.i(fields, "nonce");
opaque = HeaderParser.i(fields, "opaque");
if (this.qop.Length > 0) {
// The first option equal to auth or auth-int wins: "auth-int,auth" gives "auth-int", while
// "auth-conf" alone leaves qop empty.
String[] qopOptions = StringUtil.q(this.qop, ",", true);
this.qop = "";
for (int i = 0; i < qopOptions.Length; i++) {
if (qopOptions[i].Equals("auth") || qopOptions[i].Equals("auth-int")) {
this.qop = qopOptions[i];
break;
}
}
}
// With no usable qop and an algorithm starting with md5, auth is assumed, so qop stays empty only
// for other algorithms.
if (this.qop.Length == 0 && algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", System.StringComparison.Ordinal)) {
this.qop = "auth";
}
// Unless a '*'-marked nonce was preset, the client nonce is a hash of the challenge fields plus
// the output of BufferCopier.Y(), encoded with code 1.
if (this.qop.Length > 0 && !cnonce.StartsWith("*", System.StringComparison.Ordinal)) {
MemoryBuffer seed = new MemoryBuffer();
seed.P(this.charset);
seed.V(this.qop);
seed.V(algorithm);
seed.V(realm);
seed.V(nonce);
seed.V(opaque);
seed.E(BufferCopier.Y());
this.SetRequestPath(EncodeToString(1, Hash(6, seed.t()), this.charset));
}
} else if (challengeStep == 2) {
responseAuth = HeaderParser.i(fields, "rspauth");
}
challengeStep++;
}/**
* Creates a responses for the specified MD5 algorithm challenge.
*
* @param user The user name
* @param password The user's password
* @param authzid The authorization identity, used with md5-sess
* @return The response to the challenge
*/public override string BuildResponse(string user, string password, string authzid) {
String clientNonce = cnonce;
if (clientNonce.StartsWith("*", System.StringComparison.Ordinal)) {
clientNonce = StringUtil.hi(clientNonce, 1);
}
byte[] nonceCount = Encode(8, StringUtil.hA(nonceCounter++, 4));
// Stays -1 when the algorithm does not start with MD5.
int hashAlgorithm = -1;
if (algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", System.StringComparison.Ordinal)) {
hashAlgorithm = 6;
}
MemoryBuffer buffer = new MemoryBuffer();
buffer.P(charset);
buffer.V(user);
buffer.Y(Colon);
buffer.V(realm);
buffer.Y(Colon);
buffer.V(password);
// For md5-sess, the hash of user:realm:password goes into the buffer, followed by nonce, client
// nonce and, if present, authzid; the result is captured as a1.
if (StringUtil.hm(algorithm, "md5-sess")) {
buffer.B(Hash(hashAlgorithm, buffer.t()));
buffer.Y(Colon);
buffer.V(nonce);
buffer.Y(Colon);
buffer.V(clientNonce);
if (authzid != null && authzid.Length > 0) {
buffer.Y(Colon);
buffer.V(authzid);
}
}
byte[] a1 = buffer.t();
buffer.i(authMethod);
buffer.Y(Colon);
buffer.V(digestUri);
if (StringUtil.hm(this.qop, "auth-int") || StringUtil.hm(this.qop, "auth-conf")) {
buffer.Y(Colon);
buffer.V(entityHash);
}
byte[] a2 = buffer.t();
buffer.B(ToHex(Hash(hashAlgorithm, a1)));
buffer.Y(Colon);
buffer.V(nonce);
buffer.Y(Colon);
buffer.Y(nonceCount);
buffer.Y(Colon);
buffer.V(clientNonce);
buffer.Y(Colon);
buffer.V(this.qop);
buffer.Y(Colon);
buffer.Y(ToHex(Hash(hashAlgorithm, a2)));
// The response is the hex hash of hex(H(a1)):nonce:nc:cnonce:qop:hex(H(a2)), built in the same
// buffer.
byte[] response = ToHex(Hash(hashAlgorithm, buffer.t()));
// The field list reuses the buffer; nc and response are written as raw bytes, and the whole list
// is encoded with ddc when it is set.
buffer.i("username=\"" + user + "\"");
buffer.V(",realm=\"" + realm + "\"");
buffer.V(",nonce=\"" + nonce + "\"");
buffer.V(",cnonce=\"" + clientNonce + "\"");
buffer.V(",nc=").Y(nonceCount);
if (this.qop.Length > 0) { buffer.V(",qop=" + this.qop); }
if (digestUri.Length > 0) { buffer.V(",digest-uri=\"" + digestUri + "\""); }
buffer.V(",response=").Y(response);
buffer.V(",charset=" + charset);
if (ddc != -1) { buffer.B(Encode(ddc, buffer.t())); }
return StringUtil.hN(buffer.S(), charset);
}}
}
