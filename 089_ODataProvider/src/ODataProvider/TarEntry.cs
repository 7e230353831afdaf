/*
 * Holds the metadata of one tar entry (names, ownership, mode, timestamps, link data and sizes)
 * plus in-memory data or a stream for its contents. Mode is stored as an 8-byte field built by
 * FormatOctalBytes, while checksum and timestamp stay raw bytes. The data offset and declared size
 * start at -1, and once an offset is set GetEffectiveSize trusts the declared size instead of the
 * file system. Clone is a shallow MemberwiseClone, so clones share byte arrays and streams.
 */
namespace ODataProvider {
internal class TarEntry: AmqpObject {
int deviceNumber =-1;
string userName = "";
string linkName = "";
string fileName = "";
string linkTarget = "";
string magic = "";
string comment = "";
bool symbolicLink;
long dataOffset = -1;
long declaredSize = -1;
bool paxHeader;
public static byte[] ToOctalBytes(byte[] digits) {
var result = new byte[8];
FormatOctalBytes(digits, result);
return result;
}
/// <summary>
/// Writes '0','1','0','0', then the first three bytes of digits, then a zero byte. Example: digits
/// "644" give "0100644" followed by 0. digits must hold at least three bytes.
/// </summary>
public static void FormatOctalBytes(byte[] digits, byte[] result) {
result[0] = (byte)'0';
result[1] = (byte)'1';
result[2] = (byte)'0';
result[3] = (byte)'0';
result[4] = digits[0];
result[5] = digits[1];
result[6] = digits[2];
result[7] = (byte)0x00;
}
int userId;
long modifiedTime;
long size;
byte[] data = EmptyBytes.I;
int entryType;
byte[] modeBytes;
byte[] checksumBytes;
bool valid = true;
ByteSink dataStream;
byte[] timestampBytes = EmptyBytes.I;
public TarEntry() {
this.SetMode ("644");
}
public bool IsValid() {
return valid;
}
public bool IsSymbolicLink() {
return symbolicLink;
}
public int GetUserId() {
return userId;
}
public string GetUserName() {
return userName;
}
public long GetModifiedTime() {
return modifiedTime;
}
public string GetLinkName() {
return linkName;
}
public long GetDataOffset() {
return dataOffset;
}
public int GetDeviceNumber() {
return deviceNumber;
}
public long GetSize() {
return size;
}
public string GetFileName() {
return fileName;
}
/// <summary>
/// Returns -1 when no offset was set and SchemaPath.N is false for fileName.
/// </summary>
public long GetEffectiveSize() {
if (dataOffset!=-1) {
return declaredSize;
}
if (new SchemaPath (fileName).N ()) {
return new SchemaPath (fileName).m ();
}
return -1;
}
public int GetEntryType() {
return entryType;
}
public string GetLinkTarget() {
return linkTarget;
}
public ByteSink GetDataStream() {
return dataStream;
}
public string GetMagic() {
return magic;
}
public void SetStreaming(bool value) {
streaming = value;
}
public bool HasPaxHeader() {
return paxHeader;
}
public byte[] GetModeBytes() {
return modeBytes;
}
public byte[] GetChecksumBytes() {
return checksumBytes;
}
public string GetComment() {
return comment;
}
public void SetSymbolicLink(bool value) {
symbolicLink = value;
}
public void SetUserId(int value) {
userId = value;
}
public void SetUserName(string value) {
userName = value;
}
public void SetModifiedTime(long value) {
modifiedTime = value;
}
public void SetLinkName(string value) {
linkName = value;
}
public void SetDataOffset(long value) {
dataOffset = value;
}
public void SetDeviceNumber(int value) {
deviceNumber = value;
}
public void SetSize(long value) {
size = value;
}
public void SetFileName(string value) {
fileName = value;
}
public void SetDeclaredSize(long value) {
declaredSize = value;
}
/// <summary>
/// Type 1 clears the link flag, and types 2 and 3 set it; any other type leaves it unchanged.
/// </summary>
public void SetEntryType(int value) {
entryType = value;
if (value == 1) {
symbolicLink = false;
}
if (value == 2) {
symbolicLink = true;
}
if (value == 3) {
symbolicLink = true;
}
}
public void SetLinkTarget(string value) {
linkTarget = value;
}
public void SetMagic(string value) {
magic = value == null ? "" : value;
}
public void SetPaxHeader(bool value) {
paxHeader = value;
}
public void SetModeBytes(byte[] value) {
modeBytes = value;
}
/// <summary>
/// The text must convert through StringHelper.WM to exactly three bytes, each from 48 to 55 (ASCII
/// '0' to '7'). For example "755" passes, while "75" and "758" raise code 129.
/// </summary>
public void SetMode(string mode) {
var digits = StringHelper.WM (mode);
if (digits.Length !=3) {
throw new ProtocolException (129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
}
for (var index = 0; index < 3; index++) {
if ((digits[index] < 48)||(digits[index] > 55)) {
throw new ProtocolException (129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
}
}
modeBytes = ToOctalBytes(digits);
}
public void SetChecksumBytes(byte[] value) {
checksumBytes = value;
}
public void SetComment(string value) {
comment = value;
}
/// <summary>
/// A null value is ignored and the previous bytes are kept.
/// </summary>
public void SetTimestampBytes(byte[] value) {
if (value!=null) {
timestampBytes = value;
}
}
public string GetTimestampText() {
return StringHelper.Wj (StringHelper.d (8, timestampBytes));
}
public override object Clone() {
return MemberwiseClone ();
}
/// <summary>
/// Empty data falls back to the assigned stream; otherwise data is wrapped once and the same
/// ByteArrayStream is returned on later calls.
/// </summary>
internal ByteSink ResolveDataStream() {
if ((data == null)||(data.Length == 0)) {
return GetDataStream ();
}
if (cachedDataStream==null) {
cachedDataStream = new ByteArrayStream (data);
}
return cachedDataStream;
}
ByteSink cachedDataStream;
ByteSink sourceStream;
public ByteSink GetSourceStream() {
return sourceStream;
}
bool streaming;
}
}
