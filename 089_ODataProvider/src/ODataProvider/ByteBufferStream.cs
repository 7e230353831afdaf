namespace ODataProvider {
using System;
/// <summary>
/// Growable in-memory byte stream written after its existing bytes and read one byte at a time.
/// </summary>
internal sealed class ByteBufferStream: ByteSink {
internal byte[] buffer;
internal int readPosition;
public ByteBufferStream(byte[] data) {
buffer = data;
}
public override void WriteAll(byte[] data) {
Write(data, 0, data.Length);
return ;
}
public override void Write(byte[] data, int offset, int count) {
// Grows the buffer by count, keeping existing bytes, and appends after them.
var end = buffer.Length;
if (count > 0) {
Array.Resize (ref buffer, end + count);
}
Array.Copy (data, offset, buffer, end, count);
return ;
}
public override int ReadByte() {
// Once more than 65536 bytes are consumed, the unread tail is moved to a fresh array so memory
// does not keep growing.
if (readPosition > 65536) {
var remaining = new byte[buffer.Length-readPosition];
Array.Copy (buffer, readPosition, remaining, 0, buffer.Length -readPosition);
buffer = remaining;
readPosition = 0;
}
if (readPosition >= buffer.Length) {
return -1;
}
return buffer[readPosition++] &255;
}
public override int ReadAll(byte[] data) {
return Read(data, 0, data.Length);
}
public override int Read(byte[] data, int offset, int count) {
var copied = 0;
var value = -1;
for (; copied < count; copied++) {
value = this.ReadByte ();
if (value ==-1) {
break;
}
// A null target just skips bytes while still counting them.
if (data!= null) {
data[offset + copied] = (byte)value;
}
}
return copied;
}
}
}
