/*
 * Models an OpenPGP signature packet and the subpackets it carries. The packet can be parsed from
 * bytes, built up in memory, written back out, signed with a secret key, or checked against a
 * public key. ReadBody and WriteBody define the body layout, which differs between versions 3 and
 * 4. The signing and verification methods feed a hash with the hashed part of that body plus a
 * trailer. Version 4 signatures keep most of their attributes in a hashed and an unhashed
 * subpacket list, and FindSubpacket searches both of them. ValuePacket gives the many simple
 * subpacket types typed access to one raw value.
 */
using System;
using System.Text;
using System.Data;
using ODataProvider;
namespace ODataProvider {
/// <summary>
/// Fields hold the parsed or assigned state; getters call EnsureRead first so that a packet built
/// from bytes is parsed lazily before any field is read.
/// </summary>
internal sealed class SignaturePacket : Packet2 {
private int version;
private int signatureType;
private int publicKeyAlgorithm;
private int hashAlgorithm;
private long creationTime;
/// <summary>
/// Count of body bytes, from the start of the body through the end of the hashed subpacket list,
/// that go into the signature hash; set only by WriteBody and ReadBody.
/// </summary>
private int hashedLength;
private ObjectList2 hashedSubpackets = new ObjectList2();
private ObjectList2 unhashedSubpackets = new ObjectList2();
/// <summary>
/// First two bytes of the digest, stored in the packet so a verifier can reject a wrong hash before
/// any public-key work.
/// </summary>
private ByteBuffer2 leftHash = new ByteBuffer2();
/// <summary>
/// signedData1 and signedData2 hold the signature as one or two multiprecision integers;
/// signedData2 stays empty for algorithms whose signature is a single value.
/// </summary>
private ByteBuffer2 signedData1 = new ByteBuffer2();
private ByteBuffer2 signedData2 = new ByteBuffer2();
/// <summary>
/// Only used for version 3, where the issuer key id sits in the fixed body rather than in a
/// subpacket.
/// </summary>
private ByteBuffer2 issuerKeyId = new ByteBuffer2();
/// <summary>
/// New packets default to version 4 and are stamped with the current time.
/// </summary>
public SignaturePacket() {this.SetTag(2);
version = 4;
this.signatureType = 0;
publicKeyAlgorithm = 1;
hashAlgorithm = 2;
hashedLength = 0;
creationTime = PgpNames.GetCurrentTime();
}
public int GetVersion() {
EnsureRead();
return version;
}
/// <summary>
/// Only values 3 and 4 pass CheckVersion; moving to 3 or lower also switches to the old packet
/// format. Setting the same value is a no-op and does not mark the packet modified.
/// </summary>
public void SetVersion(int value) {
if (version != value) {
CheckVersion(value);
version = value;
if (version <= 3) {
SetNewFormat(false);
}
MarkModified();
}
}
public int GetSignatureType() {
EnsureRead();
return this.signatureType;
}
public void SetSignatureType(int value) {
if (this.signatureType != value) {
this.signatureType = value;
MarkModified();
}
}
public int GetPublicKeyAlgorithm() {
EnsureRead();
return publicKeyAlgorithm;
}
public void SetPublicKeyAlgorithm(int value) {
if (publicKeyAlgorithm != value) {
publicKeyAlgorithm = value;
MarkModified();
}
}
public int GetHashAlgorithm() {
EnsureRead();
return hashAlgorithm;
}
public void SetHashAlgorithm(int value) {
if (hashAlgorithm != value) {
hashAlgorithm = value;
MarkModified();
}
}
public ObjectList2 GetHashedSubpackets() {
EnsureRead();
return hashedSubpackets;
}
public ObjectList2 GetUnhashedSubpackets() {
EnsureRead();
return unhashedSubpackets;
}
public byte[] GetLeftHash() {
EnsureRead();
return leftHash.GetBytes();
}
public int GetLeftHashLength() {
EnsureRead();
return leftHash.GetLength();
}
/// <summary>
/// Sign stores only the first 2 bytes of the digest here.
/// </summary>
public void SetLeftHash(byte[] data, int length) {
leftHash.SetBytes(data, length);
MarkModified();
}
public byte[] GetFirstSignedData() {
EnsureRead();
return signedData1.GetBytes();
}
public int GetFirstSignedDataLength() {
EnsureRead();
return signedData1.GetLength();
}
public byte[] GetSecondSignedData() {
EnsureRead();
return signedData2.GetBytes();
}
public int GetSecondSignedDataLength() {
EnsureRead();
return signedData2.GetLength();
}
/// <summary>
/// hashedLength is assigned only inside WriteBody and ReadBody, so it is read after EnsureRead and
/// GetData rather than straight from the field.
/// </summary>
public int GetHashedLength() {
EnsureRead();
GetData();
return hashedLength;
}
/// <summary>
/// Always adds a hashed creation time. Only for algorithm ids 16 to 19 does it also add preference
/// lists, a features byte and a key server preferences byte. In FIPS mode, every preferred
/// symmetric or hash id must appear in the matching default list, or the method throws before that
/// subpacket is filled.
/// </summary>
public void AddDefaultSubpackets(int algorithm) {
SignatureCreationTime creation = (SignatureCreationTime)(CreateSubpacket(2, false));
creation.SetTime(PgpNames.GetCurrentTime());
hashedSubpackets.Add(creation);
if (algorithm <= 19 && algorithm >= 16) {
PreferredSymmetricAlgorithms symmetric = (PreferredSymmetricAlgorithms)(CreateSubpacket(11, false));
if (Buffers.FipsMode) {byte[] symmetricIds = PgpNames.GetPreferredSymmetricAlgorithms();
for (int i = 0; i < symmetricIds.Length; i++) {
if (!PgpNames.Contains(PgpNames.GetDefaultSymmetricAlgorithms(), symmetricIds[i])) {
throw new ProtocolException(125, PgpNames.GetSymmetricAlgorithmName(symmetricIds[i]) + " is not a FIPS compliant algorithm.");
}
}
}
symmetric.SetData(PgpNames.GetPreferredSymmetricAlgorithms(), PgpNames.GetPreferredSymmetricCount());
hashedSubpackets.Add(symmetric);
PreferredHashAlgorithms hashes = (PreferredHashAlgorithms)(CreateSubpacket(21, false));
if (Buffers.FipsMode) {byte[] hashIds = PgpNames.GetPreferredHashAlgorithms();
for (int i = 0; i < hashIds.Length; i++) {
if (!PgpNames.Contains(PgpNames.GetDefaultHashAlgorithms(), hashIds[i])) {
throw new ProtocolException(126, PgpNames.GetHashAlgorithmName(hashIds[i]) + " is not a FIPS compliant algorithm.");
}
}
}
hashes.SetData(PgpNames.GetPreferredHashAlgorithms(), PgpNames.GetPreferredHashCount());
hashedSubpackets.Add(hashes);
PreferredCompressionAlgorithms compression = (PreferredCompressionAlgorithms)(CreateSubpacket(22, false));
compression.SetData(PgpNames.GetPreferredCompressionAlgorithms(), PgpNames.GetPreferredCompressionCount());
hashedSubpackets.Add(compression);
Features features = (Features)(CreateSubpacket(30, false));
// The features subpacket gets the single flag byte 1, and the key server preferences subpacket
// below gets 128. The same one-byte array carries both values.
byte[] flags = new byte[1];
flags[0] = 1;
features.SetData(flags, 1);
hashedSubpackets.Add(features);
KeyServerPreferences serverPreferences = (KeyServerPreferences)(CreateSubpacket(23, false));
flags[0] = 128;
serverPreferences.SetData(flags, 1);
hashedSubpackets.Add(serverPreferences);
}
}
/// <summary>
/// The caller supplies a hash already fed with the signed content; ComputeHash adds the signature's
/// own trailer before VerifyDigest compares it.
/// </summary>
public bool VerifyHash(KeyPacketBase key, HashTransform hash) {
ByteBuffer digest = new ByteBuffer();
this.ComputeHash(hash, digest);
return VerifyDigest(key, digest.GetBytes(), digest.GetLength());
}
/// <summary>
/// Unlike VerifyHash, this builds its own hash from the packet's hash algorithm over the key and
/// the certified subject.
/// </summary>
public bool VerifyCertification(KeyPacketBase key, Packet2 subject) {
ByteBuffer digest = new ByteBuffer();
this.ComputeCertificationHash(key, subject, digest);
return VerifyDigest(key, digest.GetBytes(), digest.GetLength());
}
/// <summary>
/// The version is fixed before hashing because ComputeHash picks the version 3 or version 4 trailer
/// from it. A key whose version is not 3 or 4 makes SetVersion throw.
/// </summary>
public void Sign(SecretKeyPacket key, string password, bool useVersion3, HashTransform hash) {
ByteBuffer digest = new ByteBuffer();
if (useVersion3) {
SetVersion(3);
} else {
SetVersion(key.GetVersion());
}
this.ComputeHash(hash, digest);
this.SignDigest(key, password, digest.GetBytes(), digest.GetLength());
}
/// <summary>
/// Version 3 reads the key id from the fixed body field; version 4 looks for subpacket 16 in either
/// list and returns an empty array when there is none.
/// </summary>
public byte[] GetIssuerKeyId() {
if (GetVersion() == 3) {
return issuerKeyId.GetBytes();
}
IssuerKeyId issuer = (IssuerKeyId)(FindSubpacket(16));
if (issuer != null) {
return issuer.GetKeyId();
}
return EmptyBytes.Value;
}
/// <summary>
/// A new issuer subpacket goes into the unhashed list, so adding it after hashing, as SignDigest
/// does, does not change the digest. The field copy keeps version 3 output in step.
/// </summary>
public void SetIssuerKeyId(byte[] keyId, int length) {
IssuerKeyId issuer = (IssuerKeyId)(FindSubpacket(16));
if (issuer == null) {
IssuerKeyId created = (IssuerKeyId)(CreateSubpacket(16, false));
created.SetKeyId(keyId, length);
GetUnhashedSubpackets().Add(created);
} else {
issuer.SetKeyId(keyId, length);
}
issuerKeyId.SetBytes(keyId, length);
MarkModified();
}
/// <summary>
/// Returns 0 for a version 4 packet with no creation time subpacket, rather than the constructor's
/// timestamp.
/// </summary>
public long GetCreationTime() {
if (GetVersion() == 3) {
return creationTime;
}
SignatureCreationTime creation = (SignatureCreationTime)(FindSubpacket(2));
if (creation != null) {
return creation.GetTime();
}
return 0L;
}
/// <summary>
/// 0 means no expiration subpacket, or a version 3 packet, which has no subpackets.
/// </summary>
public uint GetKeyExpirationTime() {
if (GetVersion() == 3) {
return 0u;
}
KeyExpirationTime expiration = (KeyExpirationTime)(FindSubpacket(9));
if (expiration != null) {
return expiration.GetSeconds();
}
return 0u;
}
public bool HasKeyFlags() {
return GetVersion() != 3 && FindSubpacket(27) != null;
}
/// <summary>
/// Falls back to 15 both for version 3 and when no key flags subpacket exists. Only the first byte
/// of the subpacket is used, masked to 0 to 255.
/// </summary>
public int GetKeyFlags() {
if (GetVersion() == 3) {
return 15;
}
KeyFlags2 flags = (KeyFlags2)(FindSubpacket(27));
if (flags == null) {
return 15;
}
return flags.GetBytes()[0] & 255;
}
/// <summary>
/// Has no version check: on a version 3 packet both subpacket lists stay empty after ReadBody, so
/// the result is 0.
/// </summary>
public int GetFeatures() {
Features features = (Features)(FindSubpacket(30));
if (features == null) {
return 0;
}
return features.GetBytes()[0] & 255;
}
public byte[] GetRevocationFingerprint() {
if (GetVersion() == 3) {
return EmptyBytes.Value;
}
RevocationKey revocationKey = (RevocationKey)(FindSubpacket(12));
if (revocationKey != null) {
return revocationKey.GetFingerprint();
}
return EmptyBytes.Value;
}
public int GetRevocationCode() {
if (GetVersion() == 3) {
return 0;
}
RevocationReason reason = (RevocationReason)(FindSubpacket(29));
if (reason != null) {
return reason.GetCode();
}
return 0;
}
public string GetRevocationReason() {
if (GetVersion() == 3) {
return "";
}
RevocationReason reason = (RevocationReason)(FindSubpacket(29));
if (reason != null) {
return reason.GetReason();
}
return "";
}
/// <summary>
/// Appends rather than replaces, so the caller should pass an empty buffer. Version 3 packets and
/// packets without the subpacket yield the library defaults.
/// </summary>
public void FillPreferredSymmetric(ByteBuffer2 output) {
if (GetVersion() == 3) {
output.AppendAll(PgpNames.GetDefaultSymmetricAlgorithms());
return;
}
PreferredSymmetricAlgorithms preferred = (PreferredSymmetricAlgorithms)(FindSubpacket(11));
if (preferred == null) {
output.AppendAll(PgpNames.GetDefaultSymmetricAlgorithms());
return;
}
output.Append(preferred.GetBytes(), preferred.GetLength());
}
public void FillPreferredHash(ByteBuffer2 output) {
if (GetVersion() == 3) {
output.AppendAll(PgpNames.GetDefaultHashAlgorithms());
return;
}
PreferredHashAlgorithms preferred = (PreferredHashAlgorithms)(FindSubpacket(21));
if (preferred == null) {
output.AppendAll(PgpNames.GetDefaultHashAlgorithms());
return;
}
output.Append(preferred.GetBytes(), preferred.GetLength());
}
/// <summary>
/// Same fallback rule as the symmetric and hash variants, but the default is a fixed 4-byte table.
/// </summary>
public void FillPreferredCompression(ByteBuffer2 output) {
if (GetVersion() == 3) {
output.Append(PacketConstants.DefaultCompressionAlgorithms, 4);
return;
}
PreferredCompressionAlgorithms preferred = (PreferredCompressionAlgorithms)(FindSubpacket(22));
if (preferred == null) {
output.Append(PacketConstants.DefaultCompressionAlgorithms, 4);
return;
}
output.Append(preferred.GetBytes(), preferred.GetLength());
}
/// <summary>
/// Versions 3 and 4 are the only layouts ReadBody, WriteBody and the hash routines handle; any
/// other value throws error 108.
/// </summary>
private void CheckVersion(int value) {
if (value != 3 && value != 4) {
ByteBuffer2 message = new ByteBuffer2();
message.SetText("Do not support version ");
message.AppendInt(value);
message.AppendText("  signature packet");
throw new ProtocolException(108, message.GetText());
}
}
/// <summary>
/// Hashed subpackets are searched before unhashed ones, and the first tag match wins, so a hashed
/// entry hides an unhashed one with the same tag.
/// </summary>
private Packet2 FindSubpacket(int tag) {
ObjectList2 list = GetHashedSubpackets();
for (int i = 0; i < list.Count; i++) {
Packet2 subpacket = (Packet2)(list[i]);
if (subpacket.GetTag() == tag) {
return subpacket;
}
}
list = GetUnhashedSubpackets();
for (int i = 0; i < list.Count; i++) {
Packet2 subpacket = (Packet2)(list[i]);
if (subpacket.GetTag() == tag) {
return subpacket;
}
}
return null;
}
/// <summary>
/// A digest shorter than 2 bytes, or a stored left hash that is not exactly 2 bytes, fails at once.
/// The two-byte prefix must match before the public-key check runs, with the hash algorithm passed
/// by name.
/// </summary>
private bool VerifyDigest(KeyPacketBase key, byte[] digest, int digestLength) {
CheckVersion(GetVersion());
if (digestLength < 2 || GetLeftHashLength() != 2) {
return false;
}
if (digest[0] != GetLeftHash()[0] || digest[1] != GetLeftHash()[1]) {
return false;
}
return PgpNames.VerifySignature(key.GetPublicKey(), GetFirstSignedData(), GetFirstSignedDataLength(), GetSecondSignedData(), GetSecondSignedDataLength(), digest, digestLength, PgpNames.GetHashAlgorithmName(GetHashAlgorithm()));
}
/// <summary>
/// Order matters. The left hash is taken from the digest, then the signature values are filled,
/// then the issuer key id is set. A CryptographicException from key extraction or signing becomes
/// ProtocolException 120, and in that case no issuer is set.
/// </summary>
private void SignDigest(SecretKeyPacket key, string password, byte[] digest, int digestLength) {
CheckVersion(GetVersion());
SetLeftHash(digest, 2);
ByteBuffer2 keyId;
try {
object keyParameters = key.ExtractKeyParameters(password);
int algorithm = GetPublicKeyAlgorithm();
ByteBuffer2 signature = new ByteBuffer2();
PgpNames.CreateSignature(keyParameters, digest, digestLength, PgpNames.GetHashAlgorithmName(GetHashAlgorithm()), signature);
// For these algorithm ids the raw signature is two equal-width values concatenated. A 64-byte
// result gives half = 32, so bytes 0 to 31 go to signedData1 and bytes 32 to 63 to signedData2; an
// odd length leaves the extra byte in the second half.
if (algorithm == 17 || algorithm == 19 || algorithm == 22) {
int half = signature.GetLength() / 2;
signedData1.SetBytes(signature.GetBytes(), half);
signedData2.SetBytes(signature.GetBytesFrom(half), signature.GetLength() - half);
} else {
signedData1.SetBytes(signature.GetBytes(), signature.GetLength());
signedData2.Clear();
}
} 
 catch (System.Security.Cryptography.CryptographicException ex) {throw new ProtocolException(ex, 120, PgpNames.GetErrorMessage(120));
} 

keyId = new ByteBuffer2();
key.GetKeyId(keyId);
SetIssuerKeyId(keyId.GetBytes(), keyId.GetLength());
}
/// <summary>
/// Version 4 feeds the hashed body prefix, then 4, 255, then the prefix length as 4 bytes. For
/// example, 10 bytes of hashed subpackets give 1+1+1+1+2+10 = 16, so the trailer ends 00 00 00 10.
/// Version 3 feeds only the signature type byte and the creation time.
/// </summary>
private void ComputeHash(HashTransform hash, ByteBuffer output) {
if (hash == null) {
throw new ProtocolException(508, "hash is null.");
}
CheckVersion(GetVersion());
byte[] trailer = new byte[2];
try {
ByteBuffer2 buffer = new ByteBuffer2();
if (GetVersion() == 4) {
trailer[0] = 4;
trailer[1] = 255;
PgpNames.UpdateHash(hash, GetData(), 0, GetHashedLength());
PgpNames.UpdateHash(hash, trailer, 2);
Packet2.WriteInt(buffer, GetHashedLength(), 4);
} else if (GetVersion() == 3) {
Packet2.WriteInt(buffer, GetSignatureType(), 1);
Packet2.WriteTime(buffer, GetCreationTime());
}
// FinishHash takes the last trailer bytes in the same call that completes the hash; GetHashValue
// then copies the digest into output.
PgpNames.FinishHash(hash, buffer.GetBytes(), buffer.GetLength());
PgpNames.GetHashValue(hash, output);
} 
 catch (System.Security.Cryptography.CryptographicException ex) {throw new ProtocolException(ex);
} 

}
/// <summary>
/// Every subject except tag 11 starts by hashing the signing key as a header byte, a 2-byte public
/// body length and the public body. What follows depends on the subject tag, and an unknown tag
/// throws error 112.
/// </summary>
private void ComputeCertificationHash(KeyPacketBase key, Packet2 subject, ByteBuffer output) {
CheckVersion(GetVersion());
Packet2 packet = subject;
ByteBuffer2 buffer = new ByteBuffer2();
try {
// Holds up to five signature types allowed for this subject; the count passed to
// CheckSignatureType limits how many entries are compared.
int[] allowedTypes = new int[5];
byte[] header = new byte[2];
HashTransform hash = PgpNames.CreateHash(GetHashAlgorithm());
if (packet.GetTag() != 11) {
header[0] = 153;
PgpNames.UpdateHash(hash, header, 1);
buffer.Clear();
Packet2.WriteInt(buffer, key.GetPublicBodyLength(), 2);
PgpNames.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
PgpNames.UpdateHash(hash, key.GetData(), key.GetPublicBodyLength());
}
// For tag 13 subjects, only types 16 to 19 are accepted. Version 4 adds the header byte and a
// 4-byte length before the subject data, while version 3 hashes the raw data alone.
if (packet.GetTag() == 13) {
allowedTypes[0] = 16;
allowedTypes[1] = 17;
allowedTypes[2] = 18;
allowedTypes[3] = 19;
header[0] = 180;
this.CheckSignatureType(allowedTypes, 4);
if (GetVersion() == 4) {
PgpNames.UpdateHash(hash, header, 1);
buffer.Clear();
Packet2.WriteInt(buffer, packet.GetDataLength(), 4);
PgpNames.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
}
PgpNames.UpdateHash(hash, packet.GetData(), packet.GetDataLength());
} else if (packet.GetTag() == 6 || packet.GetTag() == 14 || packet.GetTag() == 5 || packet.GetTag() == 7) {
allowedTypes[0] = 24;
allowedTypes[1] = 25;
allowedTypes[2] = 40;
allowedTypes[3] = 32;
allowedTypes[4] = 31;
this.CheckSignatureType(allowedTypes, 5);
if (GetSignatureType() == 24 || GetSignatureType() == 25 || GetSignatureType() == 40) {
header[0] = 153;
KeyPacketBase subKey = (KeyPacketBase)(packet);
PgpNames.UpdateHash(hash, header, 1);
buffer.Clear();
Packet2.WriteInt(buffer, subKey.GetPublicBodyLength(), 2);
PgpNames.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
PgpNames.UpdateHash(hash, subKey.GetData(), subKey.GetPublicBodyLength());
}
} else if (packet.GetTag() == 11) {
allowedTypes[0] = 0;
allowedTypes[1] = 1;
SignedSubject signed = (SignedSubject)(packet);
this.CheckSignatureType(allowedTypes, 2);
PgpNames.UpdateHash(hash, signed.GetSignedData(), signed.GetSignedDataLength());
} else {
throw new ProtocolException(112, "Unsupported signature type.");
}
// Same trailer as in ComputeHash, so certification and data signatures end their hash input in the
// same way.
if (GetVersion() == 4) {
header[0] = 4;
header[1] = 255;
PgpNames.UpdateHash(hash, GetData(), GetHashedLength());
PgpNames.UpdateHash(hash, header, 2);
buffer.Clear();
Packet2.WriteInt(buffer, GetHashedLength(), 4);
} else if (GetVersion() == 3) {
buffer.Clear();
Packet2.WriteInt(buffer, GetSignatureType(), 1);
Packet2.WriteTime(buffer, GetCreationTime());
}
PgpNames.FinishHash(hash, buffer.GetBytes(), buffer.GetLength());
PgpNames.GetHashValue(hash, output);
} 
 catch (System.Security.Cryptography.CryptographicException ex) {throw new ProtocolException(ex);
} 

}
/// <summary>
/// A null list or a type outside the first count entries throws error 111.
/// </summary>
private void CheckSignatureType(int[] allowedTypes, int count) {
if (allowedTypes != null) {
for (int i = 0; i < count; i++) {
if (GetSignatureType() == allowedTypes[i]) {
return;
}
}
}
throw new ProtocolException(111, "Unexpected signature type.");
}
/// <summary>
/// Version 3 writes a constant 5 after the version byte, then the creation time and issuer key id
/// inside the fixed fields. Version 4 writes the two subpacket lists instead.
/// </summary>
protected internal override void WriteBody(ByteBuffer2 output) {
CheckVersion(version);
Packet2.WriteInt(output, version, 1);
if (version == 3) {
Packet2.WriteInt(output, 5, 1);
}
Packet2.WriteInt(output, this.signatureType, 1);
if (version == 3) {
Packet2.WriteTime(output, creationTime);
Packet2.WriteKeyId(output, issuerKeyId.GetBytes(), issuerKeyId.GetLength());
}
Packet2.WriteInt(output, publicKeyAlgorithm, 1);
Packet2.WriteInt(output, hashAlgorithm, 1);
if (version == 4) {
WriteSubpackets(output, hashedSubpackets);
// Recording the output length right after the hashed list gives the hash routines the exact prefix
// to hash; this assumes output was empty when WriteBody began.
hashedLength = output.GetLength();
WriteSubpackets(output, unhashedSubpackets);
}
output.Append(leftHash.GetBytes(), leftHash.GetLength());
// Empty signature values are left out, so an unsigned packet ends after the left hash.
if (signedData1.GetLength() > 0) {
Packet2.WriteMpi(output, signedData1.GetBytes(), signedData1.GetLength());
}
if (signedData2.GetLength() > 0) {
Packet2.WriteMpi(output, signedData2.GetBytes(), signedData2.GetLength());
}
}
/// <summary>
/// Mirrors WriteBody. A version 3 body whose second byte is not 5 is rejected with error 105, and
/// each list or buffer is cleared before it is refilled so a re-read does not append duplicates.
/// </summary>
protected internal override void ReadBody() {
version = base.ReadInt(1);
CheckVersion(version);
if (version == 3 && base.ReadInt(1) != 5) {
throw new ProtocolException(105, "Unexpected data.");
}
this.signatureType = base.ReadInt(1);
if (version == 3) {
creationTime = this.ReadTime();
issuerKeyId.Clear();
ReadKeyId(issuerKeyId);
}
publicKeyAlgorithm = base.ReadInt(1);
hashAlgorithm = base.ReadInt(1);
if (version == 4) {
hashedSubpackets.Clear();
ReadSubpackets(hashedSubpackets);
// The offset after the hashed list equals the hashed prefix length that ComputeHash later hashes.
hashedLength = this.GetOffset();
unhashedSubpackets.Clear();
ReadSubpackets(unhashedSubpackets);
}
leftHash.Clear();
base.ReadBytes(leftHash, 2);
signedData1.Clear();
// Each signature value is optional and read only while body bytes remain.
if (this.HasMoreData()) {
this.ReadMpi(signedData1);
}
signedData2.Clear();
if (this.HasMoreData()) {
this.ReadMpi(signedData2);
}
}
/// <summary>
/// The list is preceded by a 2-byte total byte count, and the loop stops at that end offset. A
/// subpacket length counts its type byte, which is why one is taken off before slicing the data.
/// </summary>
private void ReadSubpackets(ObjectList2 list) {
this.EnsureAvailable(2);
int totalLength = base.ReadInt(2);
if (totalLength > 0) {
this.EnsureAvailable(totalLength);
int end = Offset + totalLength;
while (Offset < end) {
int length = GetData()[Offset++] & 255;
// Two-byte form: first byte 192 and second byte 108 give (0 << 8) + 108 + 192 = 300. A first byte
// of 255 means a 4-byte big-endian length follows.
if (length >= 192 && length <= 223) {
length = (length - 192 << 8) + (GetData()[Offset++] & 255) + 192;
} else if (length == 255) {
length = PgpNames.ReadBigEndian(GetData(), Offset, 4);
Offset += 4;
}
byte type = GetData()[Offset++];
// The type byte's high bit is the critical flag; the low 7 bits choose the subpacket class.
Packet2 subpacket = CreateSubpacket(type & 127, PgpNames.IsBitSet(type, 7));
length--;
subpacket.SetData(StringHelper.SubArray(GetData(), Offset, length), length);
Offset += length;
list.Add(subpacket);
}
}
}
/// <summary>
/// Encodes every subpacket before writing, because the list must be prefixed with its total encoded
/// size as 2 bytes. Any subpacket that fails IsValid aborts with error 106.
/// </summary>
private static void WriteSubpackets(ByteBuffer2 output, ObjectList2 list) {
ByteBuffer2 encoded = new ByteBuffer2();
ByteBuffer2 body = new ByteBuffer2();
for (int i = 0; list != null && i < list.Count; i++) {
Packet2 subpacket = (Packet2)(list[i]);
if (!subpacket.IsValid()) {
throw new ProtocolException(106, PgpNames.GetErrorMessage(106));
}
body.SetBytes(subpacket.GetData(), subpacket.GetDataLength());
// The length includes the type byte. 8383 is the largest value the two-byte form can hold: (223 -
// 192) << 8 plus 255 plus 192.
int length = body.GetLength() + 1;
byte type;
if (length > 8383) {
encoded.AppendByte((byte)255);
PgpNames.WriteBigEndian(encoded, (long)length, 4);
} else if (length >= 192) {
// Inverse of the reader's decoding: length 300 gives rest 108, written as 192 then 108.
int rest = length - 192;
encoded.AppendByte((byte)((rest >> 8) + 192));
encoded.AppendByte((byte)(rest & 255));
} else {
encoded.AppendByte((byte)(length & 255));
}
// The tag is written with bit 7 set when the subpacket is critical.
type = (byte)(subpacket.GetTag() & 255);
if (subpacket.IsCritical()) {
type |= 128;
}
encoded.AppendByte(type);
encoded.Append(body.GetBytes(), body.GetLength());
}
Packet2.WriteInt(output, encoded.GetLength(), 2);
output.Append(encoded.GetBytes(), encoded.GetLength());
}
/// <summary>
/// Known tags get a typed class, and anything else becomes a plain Packet2 that keeps the raw tag.
/// The critical flag is applied after the switch because the typed constructors always register as
/// non-critical.
/// </summary>
private static Packet2 CreateSubpacket(int type, bool critical) {
Packet2 subpacket = null;
switch (type) {
case 2: 
subpacket = new SignatureCreationTime();
break;
case 3: 
subpacket = new SignatureExpirationTime();
break;
case 4: 
subpacket = new Exportable();
break;
case 5: 
subpacket = new TrustSubpacket();
break;
case 6: 
subpacket = new RegularExpression();
break;
case 7: 
subpacket = new Revocable();
break;
case 9: 
subpacket = new KeyExpirationTime();
break;
case 10: 
subpacket = new Placeholder();
break;
case 11: 
subpacket = new PreferredSymmetricAlgorithms();
break;
case 12: 
subpacket = new RevocationKey();
break;
case 16: 
subpacket = new IssuerKeyId();
break;
case 20: 
subpacket = new NotationData();
break;
case 21: 
subpacket = new PreferredHashAlgorithms();
break;
case 22: 
subpacket = new PreferredCompressionAlgorithms();
break;
case 23: 
subpacket = new KeyServerPreferences();
break;
case 24: 
subpacket = new PreferredKeyServer();
break;
case 25: 
subpacket = new PrimaryUserId();
break;
case 26: 
subpacket = new PolicyUri();
break;
case 27: 
subpacket = new KeyFlags2();
break;
case 28: 
subpacket = new SignersUserId();
break;
case 29: 
subpacket = new RevocationReason();
break;
case 30: 
subpacket = new Features();
break;
case 31: 
subpacket = new SignatureTarget();
break;
case 32: 
subpacket = new EmbeddedSignature();
break;
case 33: 
subpacket = new IssuerFingerprint();
break;
default: 
subpacket = new Packet2();
subpacket.SetTag(type, critical);
break;
}
if (critical) {
subpacket.SetTag(type, true);
}
return subpacket;
}
/// <summary>
/// base.ToString fills Dump with the common header, and this appends the signature fields. Version
/// 4 lists both subpacket lists, while version 3 shows the fixed creation time and issuer id.
/// </summary>
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n\tVersion: ");
Dump.AppendInt(GetVersion());
Dump.AppendText("\r\n\tSignature Type: ");
Dump.AppendInt(GetSignatureType());
Dump.AppendText(", ");
Dump.AppendText(PgpNames.GetSignatureTypeName(GetSignatureType()));
Dump.AppendText("\r\n\tPublic-key Algorithm: ");
Dump.AppendText(PgpNames.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
Dump.AppendText("\r\n\tHash Algorithm: ");
Dump.AppendText(PgpNames.GetHashAlgorithmName(GetHashAlgorithm()));
if (GetVersion() == 4) {
Packet2.DumpSubpackets("Hashed Subpacket", GetHashedSubpackets(), Dump);
Packet2.DumpSubpackets("Unhashed Subpacket", GetUnhashedSubpackets(), Dump);
} else if (GetVersion() == 3) {
Dump.AppendText("\r\n\tCreation Time: ");
PgpNames.AppendTime(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", Dump);
Dump.AppendText("\r\n\tIssuer KeyId: ");
PgpNames.AppendHex(GetIssuerKeyId(), 8, Dump);
}
Dump.AppendText("\r\n\tLeft 16 bits Hash: ");
PgpNames.AppendHex(GetLeftHash(), GetLeftHashLength(), Dump);
if (GetFirstSignedDataLength() > 0) {
Dump.AppendText("\r\n\tSigned Data1: ");
PgpNames.AppendHex(GetFirstSignedData(), GetFirstSignedDataLength(), Dump);
}
if (GetSecondSignedDataLength() > 0) {
Dump.AppendText("\r\n\tSigned Data2: ");
PgpNames.AppendHex(GetSecondSignedData(), GetSecondSignedDataLength(), Dump);
}
return Dump.GetText();
}
}
/// <summary>
/// Base for subpackets whose body is a single value. valueType selects the kind: 1 string, 2 time,
/// 3 key id, 4 bytes, 5 bool, 6 seconds. Every typed accessor throws error 111 when asked for a
/// different kind.
/// </summary>
internal class ValuePacket : Packet2 {
private int valueType;
/// <summary>
/// Number of tab characters ToString writes before the value line; the subpacket subclasses set 3.
/// </summary>
protected internal int IndentLevel;
private ByteBuffer2 stringBuffer = new ByteBuffer2();
public ValuePacket() {
valueType = 0;
IndentLevel = 1;
}
public void SetValueType(int tag, int type) {
this.SetTag(tag);
valueType = type;
}
public void Initialize(int tag, int type, bool critical) {
SetTag(tag, critical);
valueType = type;
}
/// <summary>
/// Decodes the whole body as UTF-8 into a reused buffer.
/// </summary>
public string GetString() {
this.CheckValueType(1);
stringBuffer.Clear();
PgpNames.AppendUtf8(stringBuffer, this.GetData(), 0, GetDataLength());
return stringBuffer.GetText();
}
/// <summary>
/// An empty body yields the current time rather than an error. The reader is reset first so
/// repeated calls read from the start.
/// </summary>
public long GetTime() {
this.CheckValueType(2);
this.ResetReader();
if (!this.HasMoreData()) {
return PgpNames.GetCurrentTime();
}
return this.ReadTime();
}
public void SetTime(long time) {
ByteBuffer2 buffer = new ByteBuffer2();
this.CheckValueType(2);
Packet2.WriteTime(buffer, time);
base.SetData(buffer.GetBytes(), buffer.GetLength());
// Each setter commits the new bytes right after storing them.
CommitData();
}
/// <summary>
/// Reads the first 4 bytes as an unsigned count of seconds.
/// </summary>
public uint GetSeconds() {
this.CheckValueType(6);
this.ResetReader();
return (uint)this.ReadInt(4);
}
public byte[] GetKeyId() {
this.CheckValueType(3);
return this.GetData();
}
public void SetKeyId(byte[] keyId, int length) {
this.CheckValueType(3);
base.SetData(keyId, length);
CommitData();
}
public byte[] GetBytes() {
this.CheckValueType(4);
return this.GetData();
}
public int GetLength() {
this.CheckValueType(4);
return GetDataLength();
}
public void SetData(byte[] data, int length) {
this.CheckValueType(4);
base.SetData(data, length);
CommitData();
}
/// <summary>
/// True only when the body has at least one byte and the first byte is nonzero; an empty body is
/// false.
/// </summary>
public bool GetBool() {
this.CheckValueType(5);
return GetDataLength() >= 1 && this.GetData()[0] > 0;
}
private void CheckValueType(int type) {
if (type != valueType) {
throw new ProtocolException(111, "The value type is not match.");
}
}
/// <summary>
/// Formats the value according to valueType, so a subclass whose valueType does not match a case
/// prints "Unknown value type".
/// </summary>
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n");
int indent = IndentLevel;
while (indent-- > 0) {
Dump.AppendChar('\t');
}
switch (valueType) {
case 1: 
Dump.AppendText("String: ");
Dump.AppendText(GetString());
break;
case 2: 
Dump.AppendText("Time: ");
PgpNames.AppendTime(GetTime(), "dd-MMM-yyyy HH:mm:ss", Dump);
break;
case 6: 
Dump.AppendText("Time(seconds): ");
Dump.AppendLong(GetSeconds());
break;
case 3: 
Dump.AppendText("KeyId: ");
PgpNames.AppendHex(GetKeyId(), 8, Dump);
break;
case 4: 
Dump.AppendText("Bytes: ");
PgpNames.AppendHex(GetBytes(), GetLength(), Dump);
break;
case 5: 
Dump.AppendText("Bool: ");
Dump.AppendText(GetBool() ? "True" : "False");
break;
default: 
Dump.AppendText("Unknown value type");
break;
}
return Dump.GetText();
}
}
/// <summary>
/// Body is exactly two one-byte fields, level then amount.
/// </summary>
internal sealed class TrustSubpacket : Packet2 {
private int level;
private int amount;
public TrustSubpacket() {
SetTag(5, false);
level = 0;
amount = 0;
}
public int GetLevel() {
EnsureRead();
return level;
}
public int GetAmount() {
EnsureRead();
return amount;
}
protected internal override void WriteBody(ByteBuffer2 output) {
Packet2.WriteInt(output, level, 1);
Packet2.WriteInt(output, amount, 1);
}
protected internal override void ReadBody() {
level = this.ReadInt(1);
amount = this.ReadInt(1);
}
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n\t\t\tLevel: ");
Dump.AppendInt(GetLevel());
Dump.AppendText("\r\n\t\t\tAmount: ");
Dump.AppendInt(this.GetAmount());
return Dump.GetText();
}
}
/// <summary>
/// Body is a class byte, an algorithm byte and a fingerprint; ReadBody always takes 20 fingerprint
/// bytes, while WriteBody writes whatever length is held.
/// </summary>
internal sealed class RevocationKey : Packet2 {
private int revocationClass;
private int algorithm;
private ByteBuffer2 fingerprint = new ByteBuffer2();
public RevocationKey() {
SetTag(12, false);
revocationClass = 0;
algorithm = 0;
}
public int GetClass() {
EnsureRead();
return revocationClass;
}
public int GetAlgorithm() {
EnsureRead();
return algorithm;
}
public byte[] GetFingerprint() {
EnsureRead();
return fingerprint.GetBytes();
}
public int GetFingerprintLength() {
EnsureRead();
return fingerprint.GetLength();
}
protected internal override void WriteBody(ByteBuffer2 output) {
Packet2.WriteInt(output, revocationClass, 1);
Packet2.WriteInt(output, algorithm, 1);
output.Append(fingerprint.GetBytes(), fingerprint.GetLength());
}
protected internal override void ReadBody() {
revocationClass = this.ReadInt(1);
algorithm = this.ReadInt(1);
fingerprint.Clear();
ReadBytes(fingerprint, 20);
}
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n\t\t\tClass: ");
Dump.AppendInt(this.GetClass());
Dump.AppendText("\r\n\t\t\tPublic-key Algorithm: ");
Dump.AppendText(PgpNames.GetPublicKeyAlgorithmName(GetAlgorithm()));
Dump.AppendText("\r\n\t\t\tFingerprint: ");
PgpNames.AppendHex(GetFingerprint(), GetFingerprintLength(), Dump);
return Dump.GetText();
}
}
/// <summary>
/// Body is 4 bytes of flags, then 2-byte name and value lengths, then the name and the value.
/// </summary>
internal sealed class NotationData : Packet2 {
private int flags;
private ByteBuffer2 notationName = new ByteBuffer2();
private ByteBuffer2 notationValue = new ByteBuffer2();
public NotationData() {
SetTag(20, false);
flags = 0;
}
public int GetFlags() {
EnsureRead();
return flags;
}
public string GetName() {
EnsureRead();
return notationName.GetText();
}
public string GetValue() {
EnsureRead();
return notationValue.GetText();
}
/// <summary>
/// Both strings are encoded first so their byte lengths can be written ahead of them.
/// </summary>
protected internal override void WriteBody(ByteBuffer2 output) {
ByteBuffer2 nameBytes = new ByteBuffer2();
ByteBuffer2 valueBytes = new ByteBuffer2();
Packet2.WriteString(nameBytes, notationName.GetText());
Packet2.WriteString(valueBytes, notationValue.GetText());
Packet2.WriteInt(output, flags, 4);
Packet2.WriteInt(output, nameBytes.GetLength(), 2);
Packet2.WriteInt(output, valueBytes.GetLength(), 2);
output.Append(nameBytes.GetBytes(), nameBytes.GetLength());
output.Append(valueBytes.GetBytes(), valueBytes.GetLength());
}
protected internal override void ReadBody() {
flags = this.ReadInt(4);
int nameLength = this.ReadInt(2);
int valueLength = this.ReadInt(2);
notationName.Clear();
this.ReadString(notationName, nameLength);
notationValue.Clear();
this.ReadString(notationValue, valueLength);
}
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n\t\t\tFlags: ");
Dump.AppendInt(GetFlags());
Dump.AppendText("\r\n\t\t\tName: ");
Dump.AppendText(GetName());
Dump.AppendText("\r\n\t\t\tValue: ");
Dump.AppendText(this.GetValue());
return Dump.GetText();
}
}
internal sealed class RevocationReason : Packet2 {
private int code;
private ByteBuffer2 reason = new ByteBuffer2();
public RevocationReason() {
SetTag(29, false);
code = 0;
}
public int GetCode() {
EnsureRead();
return code;
}
public string GetReason() {
EnsureRead();
return reason.GetText();
}
protected internal override void WriteBody(ByteBuffer2 output) {
Packet2.WriteInt(output, code, 1);
Packet2.WriteString(output, reason.GetText());
}
/// <summary>
/// The reason text has no length field and runs to the end of the body; -1 is passed to ReadString
/// instead of a count.
/// </summary>
protected internal override void ReadBody() {
code = this.ReadInt(1);
reason.Clear();
this.ReadString(reason, -1);
}
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n\t\t\tCode: ");
Dump.AppendInt(this.GetCode());
Dump.AppendText("\r\n\t\t\tReason: ");
Dump.AppendText(GetReason());
return Dump.GetText();
}
}
/// <summary>
/// Two algorithm bytes are followed by the hash, which has no length field and fills the rest of
/// the body.
/// </summary>
internal sealed class SignatureTarget : Packet2 {
private int publicKeyAlgorithm;
private int hashAlgorithm;
private ByteBuffer2 hash = new ByteBuffer2();
public SignatureTarget() {
SetTag(31, false);
publicKeyAlgorithm = 0;
this.hashAlgorithm = 0;
}
public int GetPublicKeyAlgorithm() {
EnsureRead();
return publicKeyAlgorithm;
}
public int GetHashAlgorithm() {
EnsureRead();
return this.hashAlgorithm;
}
public byte[] GetHash() {
EnsureRead();
return hash.GetBytes();
}
public int GetHashLength() {
EnsureRead();
return hash.GetLength();
}
protected internal override void WriteBody(ByteBuffer2 output) {
Packet2.WriteInt(output, publicKeyAlgorithm, 1);
Packet2.WriteInt(output, this.hashAlgorithm, 1);
output.Append(hash.GetBytes(), hash.GetLength());
}
/// <summary>
/// ReadBytes gets -1 instead of a count because nothing in the body gives the hash length.
/// </summary>
protected internal override void ReadBody() {
publicKeyAlgorithm = this.ReadInt(1);
this.hashAlgorithm = this.ReadInt(1);
hash.Clear();
ReadBytes(hash, -1);
}
public override string ToString() {
base.ToString();
Dump.AppendText("\r\n\t\t\tPublic-key Algorithm: ");
Dump.AppendText(PgpNames.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
Dump.AppendText("\r\n\t\t\tHash Algorithm: ");
Dump.AppendText(PgpNames.GetHashAlgorithmName(GetHashAlgorithm()));
Dump.AppendText("\r\n\t\t\tHash: ");
PgpNames.AppendHex(this.GetHash(), GetHashLength(), Dump);
return Dump.GetText();
}
}
/// <summary>
/// The preference list classes keep their ids as raw bytes (value kind 4) and append each id's
/// algorithm name after the hex dump.
/// </summary>
internal sealed class PreferredSymmetricAlgorithms : ValuePacket {
public PreferredSymmetricAlgorithms() {
Initialize(11, 4, false);
IndentLevel = 3;
}
public override string ToString() {
base.ToString();
byte[] algorithms = GetBytes();
for (int i = 0; i < GetLength(); i++) {
Dump.AppendText(", ");
Dump.AppendText(PgpNames.GetSymmetricAlgorithmName(algorithms[i]));
}
return Dump.GetText();
}
}
internal sealed class PreferredHashAlgorithms : ValuePacket {
public PreferredHashAlgorithms() {
Initialize(21, 4, false);
IndentLevel = 3;
}
public override string ToString() {
base.ToString();
byte[] algorithms = GetBytes();
for (int i = 0; i < GetLength(); i++) {
Dump.AppendText(", ");
Dump.AppendText(PgpNames.GetHashAlgorithmName(algorithms[i]));
}
return Dump.GetText();
}
}
internal sealed class PreferredCompressionAlgorithms : ValuePacket {
public PreferredCompressionAlgorithms() {
Initialize(22, 4, false);
IndentLevel = 3;
}
public override string ToString() {
base.ToString();
byte[] algorithms = GetBytes();
for (int i = 0; i < GetLength(); i++) {
Dump.AppendText(", ");
Dump.AppendText(PgpNames.GetCompressionAlgorithmName(algorithms[i]));
}
return Dump.GetText();
}
}
/// <summary>
/// The classes from here on only bind a subpacket tag to a value kind and set the dump indent to 3;
/// all reading and writing comes from ValuePacket.
/// </summary>
internal sealed class SignatureCreationTime : ValuePacket {
public SignatureCreationTime() {
Initialize(2, 2, false);
IndentLevel = 3;
}
}
internal sealed class SignatureExpirationTime : ValuePacket {
public SignatureExpirationTime() {
Initialize(3, 6, false);
IndentLevel = 3;
}
}
internal sealed class Exportable : ValuePacket {
public Exportable() {
Initialize(4, 5, false);
IndentLevel = 3;
}
}
internal sealed class RegularExpression : ValuePacket {
public RegularExpression() {
Initialize(6, 1, false);
IndentLevel = 3;
}
}
internal sealed class Revocable : ValuePacket {
public Revocable() {
Initialize(7, 5, false);
IndentLevel = 3;
}
}
internal sealed class KeyExpirationTime : ValuePacket {
public KeyExpirationTime() {
Initialize(9, 6, false);
IndentLevel = 3;
}
}
internal sealed class Placeholder : ValuePacket {
public Placeholder() {
Initialize(10, 4, false);
IndentLevel = 3;
}
}
internal sealed class EmbeddedSignature : ValuePacket {
public EmbeddedSignature() {
Initialize(32, 4, false);
IndentLevel = 3;
}
}
/// <summary>
/// Holds the key id as its body bytes, which GetIssuerKeyId and SetIssuerKeyId on the signature
/// read and replace.
/// </summary>
internal sealed class IssuerKeyId : ValuePacket {
public IssuerKeyId() {
Initialize(16, 3, false);
IndentLevel = 3;
}
}
internal sealed class KeyServerPreferences : ValuePacket {
public KeyServerPreferences() {
Initialize(23, 4, false);
IndentLevel = 3;
}
}
internal sealed class PreferredKeyServer : ValuePacket {
public PreferredKeyServer() {
Initialize(24, 1, false);
IndentLevel = 3;
}
}
internal sealed class PrimaryUserId : ValuePacket {
public PrimaryUserId() {
Initialize(25, 5, false);
IndentLevel = 3;
}
}
internal sealed class PolicyUri : ValuePacket {
public PolicyUri() {
Initialize(26, 1, false);
IndentLevel = 3;
}
}
/// <summary>
/// GetKeyFlags on the signature reads only the first byte of this body.
/// </summary>
internal sealed class KeyFlags2 : ValuePacket {
public KeyFlags2() {
Initialize(27, 4, false);
IndentLevel = 3;
}
}
internal sealed class SignersUserId : ValuePacket {
public SignersUserId() {
Initialize(28, 1, false);
IndentLevel = 3;
}
}
internal sealed class Features : ValuePacket {
public Features() {
Initialize(30, 4, false);
IndentLevel = 3;
}
}
}
