/*
 * Wraps another stream and passes every written or read byte through Transform, together with that
 * byte's absolute stream position. Seeking, length, flushing and the capability flags all go
 * straight to the inner stream, which is set through SetStream and fetched through GetStream.
 */
using System;
using System.IO;

internal sealed partial class TransformStream : Stream
{
    private readonly int _offset;
    private Stream _stream;

    public TransformStream(Stream stream, int offset)
    {
        SetStream(stream);
        _offset = offset;
    }

    public override bool CanRead => GetStream().CanRead;

    public override bool CanSeek => GetStream().CanSeek;

    public override bool CanWrite => GetStream().CanWrite;

    public override void Flush()
    {
        GetStream().Flush();
    }

    public override long Length => GetStream().Length;

    public override long Position
    {
        get => GetStream().Position;
        set => GetStream().Position = value;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // The bytes are copied first so that the caller's buffer is never changed.
        byte[] transformed = new byte[count];
        Buffer.BlockCopy(buffer, offset, transformed, 0, count);
        // The position is taken before writing, so byte i is transformed with start + i.
        long start = Position;
        for (int index = 0; index < count; index++)
        {
            transformed[index] = Transform(transformed[index], start + index);
        }
        GetStream().Write(transformed, 0, count);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        long start = Position;
        // Only the bytes actually read are transformed, and the rest of the caller's buffer is
        // left untouched.
        byte[] raw = new byte[count];
        int read = GetStream().Read(raw, 0, count);
        for (int index = 0; index < read; index++)
        {
            buffer[index + offset] = Transform(raw[index], start + index);
        }
        return read;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        // After a seek, the next read or write uses the new position for its transform.
        return GetStream().Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        GetStream().SetLength(value);
    }
}
