/*
 * Turns integers, floats and strings into bytes and hands them to the subclass through the
 * abstract Write, which together with the other abstract members owns the length, the array and
 * flushing. Integer writers fill a reused scratch buffer and write its first 1, 2, 3, 4 or 8
 * bytes. The plain forms put the least significant byte first and the BigEndian forms the most
 * significant first. Float writers use BitConverter's bytes, reversed for the BigEndian forms.
 */
using System;
using System.IO;
using System.Text;
namespace SqlFunctions
{
  internal abstract class ValueWriter : IValueWriter
  {
    /// <summary>
    /// 255-byte scratch array shared by every integer write; each call overwrites its leading bytes
    /// before Write reads them, so a Write implementation must consume them before returning.
    /// </summary>
    private byte[] buffer;

    public abstract void Write(byte[] p0, int p1, int p2);

    public abstract int GetLength();

    public abstract byte[] ToArray();

    public abstract void Flush();

    protected ValueWriter()
    {
      this.buffer = new byte[(int) byte.MaxValue];
    }

    public void WriteByte(int a)
    {
      // Only the low 8 bits are kept: 0x1FF writes 0xFF.
      this.buffer[0] = (byte) ((int) byte.MaxValue & a);
      this.Write(this.buffer, 0, 1);
    }

    public void WriteUInt16BigEndian(int a)
    {
      // High byte first: 0x1234 writes 12 34.
      this.buffer[1] = (byte) ((int) byte.MaxValue & a);
      this.buffer[0] = (byte) ((int) byte.MaxValue & a >> 8);
      this.Write(this.buffer, 0, 2);
    }

    public void WriteInt24BigEndian(int a)
    {
      this.buffer[2] = (byte) ((int) byte.MaxValue & a);
      this.buffer[1] = (byte) ((int) byte.MaxValue & a >> 8);
      this.buffer[0] = (byte) ((int) byte.MaxValue & a >> 16);
      this.Write(this.buffer, 0, 3);
    }

    public void WriteInt32BigEndian(int a)
    {
      this.buffer[3] = (byte) ((int) byte.MaxValue & a);
      this.buffer[2] = (byte) ((int) byte.MaxValue & a >> 8);
      this.buffer[1] = (byte) ((int) byte.MaxValue & a >> 16);
      this.buffer[0] = (byte) ((int) byte.MaxValue & a >> 24);
      this.Write(this.buffer, 0, 4);
    }

    public void WriteInt64BigEndian(long a)
    {
      this.buffer[7] = (byte) (255L & a);
      this.buffer[6] = (byte) (255L & a >> 8);
      this.buffer[5] = (byte) (255L & a >> 16);
      this.buffer[4] = (byte) (255L & a >> 24);
      this.buffer[3] = (byte) (255L & a >> 32);
      this.buffer[2] = (byte) (255L & a >> 40);
      this.buffer[1] = (byte) (255L & a >> 48);
      this.buffer[0] = (byte) (255L & a >> 56);
      this.Write(this.buffer, 0, 8);
    }

    public void WriteUInt16(int a)
    {
      // Low byte first: 0x1234 writes 34 12.
      this.buffer[0] = (byte) ((int) byte.MaxValue & a);
      this.buffer[1] = (byte) ((int) byte.MaxValue & a >> 8);
      this.Write(this.buffer, 0, 2);
    }

    public void WriteInt24(int a)
    {
      this.buffer[0] = (byte) ((int) byte.MaxValue & a);
      this.buffer[1] = (byte) ((int) byte.MaxValue & a >> 8);
      this.buffer[2] = (byte) ((int) byte.MaxValue & a >> 16);
      this.Write(this.buffer, 0, 3);
    }

    public void WriteInt32(int a)
    {
      this.buffer[0] = (byte) ((int) byte.MaxValue & a);
      this.buffer[1] = (byte) ((int) byte.MaxValue & a >> 8);
      this.buffer[2] = (byte) ((int) byte.MaxValue & a >> 16);
      this.buffer[3] = (byte) ((int) byte.MaxValue & a >> 24);
      this.Write(this.buffer, 0, 4);
    }

    public void WriteInt64(long a)
    {
      this.buffer[0] = (byte) (255L & a);
      this.buffer[1] = (byte) (255L & a >> 8);
      this.buffer[2] = (byte) (255L & a >> 16);
      this.buffer[3] = (byte) (255L & a >> 24);
      this.buffer[4] = (byte) (255L & a >> 32);
      this.buffer[5] = (byte) (255L & a >> 40);
      this.buffer[6] = (byte) (255L & a >> 48);
      this.buffer[7] = (byte) (255L & a >> 56);
      this.Write(this.buffer, 0, 8);
    }

    public void WriteBytes(byte[] a)
    {
      this.Write(a, 0, a.Length);
    }

    public int WriteString(string a, Encoding b)
    {
      // Returns the number of encoded bytes, which can differ from the string's length; 'é' in
      // UTF-8 takes 2.
      byte[] a1 = ValueWriter.EncodeString(a, b);
      this.WriteBytes(a1);
      return a1.Length;
    }

    public void WriteSingleBigEndian(float a)
    {
      byte[] a1 = ValueWriter.GetSingleBytes(a);
      // BitConverter gives the machine's byte order; reversing turns the little-endian bytes of
      // common platforms into big-endian.
      byte[] a2 = ValueWriter.Reverse(a1);
      this.WriteBytes(a2);
    }

    public void WriteSingle(float a)
    {
      byte[] a1 = ValueWriter.GetSingleBytes(a);
      this.WriteBytes(a1);
    }

    public void WriteDoubleBigEndian(double a)
    {
      byte[] numArray1 = ValueWriter.GetDoubleBytes(a);
      byte[] numArray2 = ValueWriter.Reverse(numArray1);
      this.WriteBytes(numArray2);
    }

    public void WriteDouble(double a)
    {
      byte[] a1 = ValueWriter.GetDoubleBytes(a);
      this.WriteBytes(a1);
    }

    public static byte[] GetSingleBytes(float a)
    {
      return BitConverter.GetBytes(a);
    }

    public static byte[] GetDoubleBytes(double a)
    {
      return BitConverter.GetBytes(a);
    }

    public static byte[] EncodeString(string a, Encoding b)
    {
      // A null string yields null; encoding failures are rethrown as IOException with no message
      // of their own.
      if (a == null)
        return (byte[]) null;
      try
      {
        return b.GetBytes(a);
      }
      catch (Exception ex)
      {
        throw new IOException((string) null, ex);
      }
    }

    protected void ThrowWriteError(Exception a)
    {
      // Always throws: the given exception's message is reused, or a fixed message is used when
      // none is given; the original exception is not attached as the inner exception.
      if (a != null)
        throw new IOException(a.Message);
      throw new IOException("Cannot write bytes to the stream.");
    }

    /// <summary>
    /// Returns a new array with the bytes in reverse order, leaving the input unchanged.
    /// </summary>
    public static byte[] Reverse(byte[] a)
    {
      byte[] numArray = new byte[a.Length];
      int index = a.Length - 1;
      foreach (byte num in a)
        numArray[index--] = num;
      return numArray;
    }
  }
}
