/*
 * Read-only, non-seekable stream that decrypts an inner stream with a BlockCipher set to CBC mode,
 * PKCS7 padding and the given key. Read first serves bytes left over from the last decrypted
 * chunk. It then repeatedly fills an 8192-byte buffer from the inner stream and passes it to
 * ComputeBlock, flagging the chunk as final once the inner stream reports its end. Closing this
 * stream closes the inner stream too.
 */
using System;
using System.IO;

namespace DataAccess
{
  internal sealed class DecryptingStream : Stream
  {
    private BlockCipher cipher;
    private Stream inner;
    private bool endOfStream;
    private byte[] readBuffer;
    private byte[] decrypted;
    private int readCount;
    private int decryptedPosition;

    public DecryptingStream(Stream stream, byte[] key)
    {
      this.inner = stream;
      this.cipher = new BlockCipher();
      this.cipher.SetMode("CBC");
      this.cipher.SetPadding("PKCS7");
      this.cipher.AppendData(key);
      // The cipher is configured exactly as in EncryptingStream, so data written by it can be read
      // back here with the same key.
      this.cipher.ProcessString("IncludeIV=true");
      this.readBuffer = new byte[8192];
    }

    private void FillBuffer()
    {
      this.readCount = 0;
      // A single inner Read may return fewer bytes than asked, so this loops until the buffer is
      // full or the stream ends. For example, reads of 5000 and then 3192 bytes give readCount
      // 8192 with endOfStream still false.
      while (this.readCount < this.readBuffer.Length)
      {
        int num = this.inner.Read(this.readBuffer, this.readCount, this.readBuffer.Length - this.readCount);
        if (num <= 0)
        {
          this.endOfStream = true;
          break;
        }
        this.readCount += num;
      }
    }

    private void DecryptBuffer()
    {
      // A short chunk is copied to an exact-size array so ComputeBlock sees only the bytes
      // actually read; for example, 300 bytes read yield a 300-byte array.
      if (this.readCount < this.readBuffer.Length)
      {
        byte[] array = new byte[this.readCount];
        Clock.CopyArray(this.readBuffer, 0, array, 0, this.readCount);
        // endOfStream tells the cipher whether this is the last chunk.
        this.decrypted = this.cipher.ComputeBlock(array, this.endOfStream);
      }
      else
        this.decrypted = this.cipher.ComputeBlock(this.readBuffer, this.endOfStream);
      this.decryptedPosition = 0;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      // A zero count returns before `decrypted` is touched, so it works even before the first
      // chunk is decrypted.
      if (count == 0)
        return 0;
      // endOfStream is set only inside FillBuffer, which Read always follows with DecryptBuffer,
      // so `decrypted` is non-null whenever this test reads its length.
      if (this.endOfStream && this.decryptedPosition == this.decrypted.Length)
        return 0;
      int num1 = 0;
      if (this.decrypted != null && this.decryptedPosition < this.decrypted.Length)
      {
        num1 = Math.Min(this.decrypted.Length - this.decryptedPosition, count - num1);
        Clock.CopyArray(this.decrypted, this.decryptedPosition, buffer, offset, num1);
        this.decryptedPosition += num1;
      }
      // Each pass decrypts one new chunk, and the loop runs only while more is wanted and the
      // inner stream has not ended.
      while (num1 < count && !this.endOfStream)
      {
        this.FillBuffer();
        this.DecryptBuffer();
        // Copying starts at index 0 of each new chunk, and decryptedPosition records how much was
        // taken so the next Read serves the rest. For example, count 100 against an 8192-byte
        // chunk copies 100 and leaves decryptedPosition at 100.
        int length = Math.Min(this.decrypted.Length, count - num1);
        Clock.CopyArray(this.decrypted, 0, buffer, offset + num1, length);
        this.decryptedPosition = length;
        num1 += length;
      }
      // Fewer than count bytes are returned only when the inner stream has ended.
      return num1;
    }

    public override void Close()
    {
      this.inner.Close();
      base.Close();
    }

    public override bool CanRead
    {
      get
      {
        return true;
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
        return false;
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

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException();
    }

    public override void Flush()
    {
    }
  }
}
