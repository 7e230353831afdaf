/*
 * Write-only, non-seekable stream that gathers bytes in an 8192-byte buffer and encrypts each
 * chunk with a BlockCipher configured like DecryptingStream's, writing the ciphertext to the inner
 * stream. Flush encrypts whatever is buffered as a non-final chunk. Close encrypts the remainder
 * as the final chunk and then closes the inner stream, and only its first call does this.
 */
using System;
using System.IO;

namespace DataAccess
{
  internal sealed class EncryptingStream : Stream
  {
    private BlockCipher cipher;
    private Stream inner;
    private byte[] buffer;
    private int count;
    private bool closed;

    public EncryptingStream(Stream stream, byte[] key)
    {
      this.inner = stream;
      this.cipher = new BlockCipher();
      this.cipher.SetMode("CBC");
      this.cipher.SetPadding("PKCS7");
      this.cipher.AppendData(key);
      this.cipher.ProcessString("IncludeIV=true");
      this.buffer = new byte[8192];
      this.count = 0;
    }

    private void FlushBuffer(bool final)
    {
      byte[] array;
      if (this.count < this.buffer.Length)
      {
        // A partly filled buffer is copied to an exact-size array so ComputeFinal sees only the
        // pending bytes.
        byte[] pending = new byte[this.count];
        Clock.CopyArray(this.buffer, 0, pending, 0, this.count);
        array = this.cipher.ComputeFinal(pending, final);
      }
      else
        array = this.cipher.ComputeFinal(this.buffer, final);
      // Resetting count afterwards lets the buffer be refilled from the start.
      this.inner.Write(array, 0, array.Length);
      this.count = 0;
    }

    public override void Write(byte[] data, int offset, int length)
    {
      int num = 0;
      while (num < length)
      {
        // A full buffer is encrypted only when more data arrives, so the last full chunk stays
        // buffered and can still be marked final by Close.
        if (this.count == this.buffer.Length)
          this.FlushBuffer(false);
        // Example: with 8000 bytes buffered, a 500-byte Write copies 192, flushes the full buffer
        // on the next pass, then copies the remaining 308.
        int chunk = Math.Min(this.buffer.Length - this.count, length - num);
        Clock.CopyArray(data, offset + num, this.buffer, this.count, chunk);
        this.count += chunk;
        num += chunk;
      }
    }

    public override void Flush()
    {
      // Each Flush encrypts the buffered bytes, even zero of them, as a non-final chunk before
      // flushing the inner stream.
      this.FlushBuffer(false);
      this.inner.Flush();
    }

    public override void Close()
    {
      // The guard keeps a second Close from encrypting and writing another final chunk to an
      // already closed inner stream.
      if (this.closed)
        return;
      this.closed = true;
      this.FlushBuffer(true);
      this.inner.Close();
      base.Close();
    }

    public override bool CanRead
    {
      get
      {
        return false;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return true;
      }
    }

    public override long Length
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    public override long Position
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    public override int Read(byte[] data, int offset, int length)
    {
      throw new NotSupportedException();
    }
  }
}
