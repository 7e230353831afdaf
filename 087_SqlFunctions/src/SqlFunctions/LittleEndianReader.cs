/*
 * Reads fixed-size numbers and text from a byte source that a subclass supplies through ReadBytes,
 * with marking, skipping and positioning also left to the subclass. Each read method asks Fill for
 * its width and assembles the bytes. ReadLength, ReadOffset, ReadCount, ReadInt64 and the
 * ToUInt16, ToInt32 and ToInt64 helpers take the least significant byte first. ReadIndex,
 * ReadKind, ReadFlags, ReadTicks and the BigEndian helpers take the most significant first.
 * ReadSingle and ReadDouble hand the bytes to BitConverter unchanged, and ReadRatio and ReadScore
 * reverse them first.
 */
using System;
using System.IO;
using System.Text;
namespace SqlFunctions
{
  internal abstract partial class LittleEndianReader : IValueReader
  {
    private readonly int bufferSize = 128;

    /// <summary>
    /// Scratch array that Fill returns for reads of up to 128 bytes; the next read overwrites it,
    /// so callers must take their bytes out first.
    /// </summary>
    private byte[] buffer;

    public abstract void Mark();

    public abstract void Reset();

    public abstract void Skip(int p0);

    public abstract int GetRemaining();

    public abstract bool ReadBoolean();

    public abstract void SetPosition(int p0);

    public abstract int ReadBytes(byte[] p0, int p1, int p2);

    protected LittleEndianReader()
    {
      this.buffer = new byte[this.bufferSize];
    }

    public int ReadInto(byte[] b, int c)
    {
      return this.ReadBytes(b, 0, c);
    }

    public virtual int ReadInt32()
    {
      byte[] array = this.Fill(1);
      // Reads one byte and returns it as 0 to 255.
      return (int)(byte)((int) byte.MaxValue & (int) array[0]);
    }

    public int ReadLength()
    {
      byte[] array = this.Fill(2);
      // Two bytes, low first: 0x34, 0x12 give 0x1234 (4660).
      return (int)(ushort)((int) ushort.MaxValue & (int) array[1] << 8 | (int) byte.MaxValue & (int) array[0]);
    }

    public int ReadOffset()
    {
      byte[] array = this.Fill(3);
      return (int) array[2] << 16 & 16711680 | (int) array[1] << 8 & 65280 | (int) byte.MaxValue & (int) array[0];
    }

    public int ReadCount()
    {
      byte[] array = this.Fill(4);
      // Four bytes, low first; the top byte lands in the sign bit, so FF FF FF FF yields -1.
      return (int) (4278190080L & (long) array[3] << 24) | (int) array[2] << 16 & 16711680 | (int) array[1] << 8 & 65280 | (int) byte.MaxValue & (int) array[0];
    }

    public long ReadInt64()
    {
      byte[] array = this.Fill(8);
      return (long) ((long) array[7] << 56 & -72057594037927936L | (long) array[6] << 48 & 71776119061217280L | (long) array[5] << 40 & 280375465082880L | (long) array[4] << 32 & 1095216660480L | (long) array[3] << 24 & 4278190080L | (long) array[2] << 16 & 16711680L | (long) array[1] << 8 & 65280L | (long) byte.MaxValue & (long) array[0]);
    }

    public float ReadSingle()
    {
      return LittleEndianReader.ToSingle(this.Fill(4), 0);
    }

    public double ReadDouble()
    {
      return LittleEndianReader.ToDouble(this.Fill(8), 0);
    }

    public int ReadIndex()
    {
      byte[] array = this.Fill(2);
      // The same two bytes as ReadLength, but high first: 0x12, 0x34 give 0x1234.
      return (int)(ushort)((int) array[0] << 8 & 65280 | (int) byte.MaxValue & (int) array[1]);
    }

    public int ReadKind()
    {
      byte[] array = this.Fill(3);
      return (int) array[0] << 16 & 16711680 | (int) array[1] << 8 & 65280 | (int) byte.MaxValue & (int) array[2];
    }

    public int ReadFlags()
    {
      byte[] array = this.Fill(4);
      return (int) (4278190080L & (long) array[0] << 24) | (int) array[1] << 16 & 16711680 | (int) array[2] << 8 & 65280 | (int) byte.MaxValue & (int) array[3];
    }

    public long ReadTicks()
    {
      byte[] array = this.Fill(8);
      return (long) ((long) array[0] << 56 & -72057594037927936L | (long) array[1] << 48 & 71776119061217280L | (long) array[2] << 40 & 280375465082880L | (long) array[3] << 32 & 1095216660480L | (long) array[4] << 24 & 4278190080L | (long) array[5] << 16 & 16711680L | (long) array[6] << 8 & 65280L | (long) byte.MaxValue & (long) array[7]);
    }

    public float ReadRatio()
    {
      // Reverses the four bytes before BitConverter, so the value is read in the opposite order
      // from ReadSingle.
      return LittleEndianReader.ToSingleReversed(this.Fill(4), 0);
    }

    public double ReadScore()
    {
      return LittleEndianReader.ToDoubleReversed(this.Fill(8), 0);
    }

    public byte[] ReadBytes(int b)
    {
      byte[] numArray = new byte[b];
      this.ReadInto(numArray, b);
      return numArray;
    }

    public virtual string ReadText(int b, Encoding c)
    {
      // Decodes b bytes with the given encoding; up to 128 of them come from the shared buffer.
      return LittleEndianReader.DecodeString(this.Fill(b), 0, b, c);
    }

    public static float ToSingle(byte[] b, int c)
    {
      // BitConverter uses the machine's byte order, which is little-endian on common platforms.
      return BitConverter.ToSingle(b, c);
    }

    public static float ToSingleReversed(byte[] b, int c)
    {
      byte[] numArray = LittleEndianReader.Reverse(b, c, 4);
      return BitConverter.ToSingle(numArray, 0);
    }

    public static double ToDouble(byte[] b, int c)
    {
      return BitConverter.ToDouble(b, c);
    }

    public static double ToDoubleReversed(byte[] b, int c)
    {
      byte[] numArray = LittleEndianReader.Reverse(b, c, 8);
      return BitConverter.ToDouble(numArray, 0);
    }

    public static int ToUInt8(byte[] b, int c)
    {
      return (int)(byte)((int) byte.MaxValue & (int) b[c]);
    }

    public static int ToUInt16(byte[] b, int c)
    {
      return (int)(ushort)((int) byte.MaxValue & (int) b[c]) | ((int) ushort.MaxValue & (int) b[1 + c]) << 8;
    }

    public static int ToInt32(byte[] b, int c)
    {
      return (int) (4278190080L & (long) b[3 + c] << 24) | (int) b[2 + c] << 16 & 16711680 | (int) b[1 + c] << 8 & 65280 | (int) byte.MaxValue & (int) b[c];
    }

    public static long ToInt64(byte[] b, int c)
    {
      return (long) ((long) b[7 + c] << 56 & -72057594037927936L | (long) b[6 + c] << 48 & 71776119061217280L | (long) b[5 + c] << 40 & 280375465082880L | (long) b[4 + c] << 32 & 1095216660480L | (long) b[3 + c] << 24 & 4278190080L | (long) b[2 + c] << 16 & 16711680L | (long) b[1 + c] << 8 & 65280L | (long) byte.MaxValue & (long) b[c]);
    }

    public static int ToUInt16BigEndian(byte[] b, int c)
    {
      return (int)(ushort)((int) ushort.MaxValue & (int) b[c] << 8 | (int) byte.MaxValue & (int) b[1 + c]);
    }

    public static int ToInt24BigEndian(byte[] b, int c)
    {
      return (int) b[c] << 16 & 16711680 | (int) b[1 + c] << 8 & 65280 | (int) byte.MaxValue & (int) b[2 + c];
    }

    public static int ToInt32BigEndian(byte[] b, int c)
    {
      return (int) (4278190080L & (long) b[c] << 24) | (int) b[1 + c] << 16 & 16711680 | (int) b[2 + c] << 8 & 65280 | (int) byte.MaxValue & (int) b[3 + c];
    }

    /// <summary>
    /// Returns null for a null array and wraps any decoding exception in an IOException with no
    /// message.
    /// </summary>
    public static string DecodeString(byte[] b, int c, int d, Encoding e)
    {
      if (b == null)
        return (string) null;
      try
      {
        return e.GetString(b, c, d);
      }
      catch (Exception ex)
      {
        throw new IOException((string) null, ex);
      }
    }

    /// <summary>
    /// Copies d bytes starting at c into a new array in reverse order, leaving the source
    /// unchanged.
    /// </summary>
    public static byte[] Reverse(byte[] b, int c, int d)
    {
      byte[] numArray = new byte[d];
      for (int index = 0; index < d; ++index)
        numArray[index] = b[c + d - 1 - index];
      return numArray;
    }

    protected byte[] Fill(int b)
    {
      // Up to bufferSize bytes are read into the reused buffer; larger reads allocate a new array
      // of exactly b bytes.
      if (b <= this.bufferSize)
      {
        this.ReadInto(this.buffer, b);
        return this.buffer;
      }
      return this.ReadBytes(b);
    }
  }
}
