/*
 * Wraps a DeflateWriter and an InflateReader for chunked use, each created on first use and kept
 * until Finish. CompressRange writes into a reusable MemoryStream, calls deflater.IJ, returns what
 * was produced and empties the buffer, so each call returns only its own output. Decompress
 * appends input to one growing ByteBufferStream and reads everything the inflater yields, in
 * 2000-byte chunks. level is applied only when the deflater is created, so later
 * SetCompressionLevel calls do not change an existing one.
 */
namespace ODataProvider {
using System.IO;
internal sealed class DeflateCodec2 {
public DeflateCodec2() {
}
MemoryStream output;
ByteBufferStream input;
DeflateWriter deflater;
InflateReader inflater;
int level = 4;
public byte[] Compress(byte[] data) {
return CompressRange(data, 0, data.Length);
}
public byte[] CompressRange(byte[] data, int offset, int count) {
try {
if (output == null) {
output = new MemoryStream ();
deflater = new DeflateWriter ((ByteSink)(Stream)output);
deflater.W (true);
deflater.i (level);
}
deflater.Write (data, offset, count);
deflater.IJ ();
var result = output.ToArray ();
output.SetLength (0L);
return result;
}
catch (IOException ex) {
throw new ProtocolException (ex);
}
}
public byte[] Decompress(byte[] data, int offset, int count) {
FeedInput(data, offset, count);
var chunk = new byte[2000];
var result = new ByteBuffer ();
int read;
while ((read = ReadOutput(chunk, 0, chunk.Length))>0) {
result.Ma (chunk, 0, read);
}
return result.K ();
}
public void FeedInput(byte[] data, int offset, int count) {
try {
if (this.input == null) {
this.input = new ByteBufferStream (StringHelper.FD (data, offset, count));
inflater = new InflateReader (this.input);
inflater.v (true);
inflater.m (true);
}
else {
this.input.Write (data, offset, count);
}
}
catch (IOException ex) {
throw new ProtocolException (ex);
}
}
public int ReadOutput(byte[] data, int offset, int count) {
try {
return inflater.Read (data, offset, count);
}
catch (IOException ex) {
throw new ProtocolException (ex);
}
}
public void Finish() {
try {
if (deflater!= null) {
deflater.hV ();
}
if (inflater!= null) {
inflater.hV ();
}
}
catch (IOException ex) {
throw new ProtocolException (ex);
}
}
public void SetCompressionLevel(int value) {
level = value;
}
}
}
