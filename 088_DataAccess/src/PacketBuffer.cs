/*
 * Growable byte buffer used both to build outgoing packets and to read numbers and blocks back out
 * of them. Writes go to Position and advance it together with WrittenLength, and EnsureCapacity
 * grows Buffer to exactly the length needed. Text fields are padded to fixed widths and rejected
 * with EdiException 202 when too long. Numbers are zero-padded, and binary integers are
 * big-endian. Passing true to the constructor reserves a four-byte header, which WriteHeaderLength
 * fills once the packet is complete.
 */
using System;
using System.Security.Cryptography;

namespace DataAccess
{
    sealed class PacketBuffer
    {
        /// <summary>
        /// Created once by the static constructor; if CryptoFactory.CreateRandom throws, the
        /// exception is dropped and this stays null.
        /// </summary>
        protected internal static RandomNumberGenerator RandomGenerator = null;
        protected internal int WrittenLength;
        protected internal int Position;
        public static int JoinBytes(byte a, byte d)
        {
            // Combines two bytes into a 16-bit value, high byte first: 0x01 and 0x2C give 300.
            return (a & 255) << 8 | d & 255;
        }
        //-------------------------------------------------------------------------------
        static PacketBuffer()
        {
            try
            {
                RandomGenerator = CryptoFactory.CreateRandom();
            }
            catch (Exception)
            {
            }
        }
        //-------------------------------------------------------------------------------
        protected internal byte[] Buffer = EmptyBytes.Empty;
        internal PacketBuffer(bool a)
        {
            if (a)
            {
                // Four zero bytes hold the place of the header that WriteHeaderLength writes
                // later; GetPayloadLength subtracts them.
                WriteBytes(new byte[4]);
            }
            else
            {
                Buffer = EmptyBytes.Empty;
            }
        }
        //-------------------------------------------------------------------------------
        public byte[] GetBuffer()
        {
            return Buffer;
        }
        //-------------------------------------------------------------------------------
        public int GetPayloadLength()
        {
            return WrittenLength - 4;
        }
        //-------------------------------------------------------------------------------
        public byte[] ToArray()
        {
            // When every byte of Buffer has been written the array itself is returned; otherwise
            // the result is a copy of the first WrittenLength bytes.
            if (WrittenLength == Buffer.Length)
            {
                return Buffer;
            }
            return StringUtil2.CopyRange(Buffer, 0, WrittenLength);
        }
        public void WriteHeaderLength()
        {
            // Overwrites the four reserved bytes with the value 16 followed by Buffer.Length as a
            // 24-bit big-endian number. It must run after the last write and only on a buffer
            // built with true. The length includes these four bytes, so a 104-byte buffer gets 16,
            // 0, 0, 104.
            var a = new byte[]
            {
                16, (byte)((Buffer.Length & 16711680) >> 16), (byte)((Buffer.Length & 65280) >> 8),
                (byte)(Buffer.Length & 255)
            };
            for (var b = 0; b < a.Length; b++)
            {
                Buffer[b] = a[b];
            }
        }
        //-------------------------------------------------------------------------------
        protected internal void EnsureCapacity(int a)
        {
            // d is how many bytes the current array lacks; the new array is sized to WrittenLength
            // + a exactly, with no spare room, so every write that extends the packet copies it.
            var d = WrittenLength + a - Buffer.Length;
            if (d > 0)
            {
                var b = new byte[WrittenLength + d];
                ArrayUtil.Copy(Buffer, 0, b, 0,
                    WrittenLength);
                Buffer = b;
            }
        }
        public void WriteBytes(byte[] a)
        {
            WriteBytesRange(a, 0, a.Length);
        }
        public void WriteBytesRange(byte[] a, int d, int e)
        {
            EnsureCapacity(e);
            ArrayUtil.Copy(a, d, Buffer, Position, e);
            Position += e;
            WrittenLength += e;
        }
        public void WriteString(string a)
        {
            var d = StringUtil2.GetBytes(a);
            EnsureCapacity(d.Length);
            WriteBytes(d);
        }
        public void WriteFixedString(string a, int d, string e)
        {
            // Longer text throws; shorter text is padded on the right with spaces, so "AB" with
            // width 4 is written as "AB  ".
            if (a.Length > d)
            {
                throw new EdiException(202,
                    e + " is too long.  Must be no larger than " + d + " characters.");
            }
            while (a.Length < d)
            {
                a += " ";
            }
            WriteString(a);
        }
        public void WriteFixedNumber(long a, int d, string e)
        {
            // Writes the decimal digits zero-padded on the left: 7 in width 3 becomes 007, while
            // 1234 in width 3 throws.
            var text = string.Concat(a);
            if (text.Length > d)
            {
                throw new EdiException(202, e + " value is too large.");
            }

            while (text.Length < d)
            {
                text = "0" + text;
            }

            WriteString(text);
        }
        public void WriteByteAsInt(int a)
        {
            WriteByte((byte)a);
        }
        public void WriteByte(byte a)
        {
            EnsureCapacity(1);
            Buffer[Position++] = a;
            WrittenLength++;
        }
        public void WriteInt32(int a)
        {
            WriteNumber(a, 4);
        }
        void WriteNumber(long a, int d)
        {
            EnsureCapacity(d);
            WriteBigEndian(a, Buffer, Position, d);
            Position += d;
            WrittenLength += d;
        }
        //-------------------------------------------------------------------------------
        public static void WriteBigEndian(long a, byte[] d, int e, int h)
        {
            // Fills h bytes from the last one backwards, taking the low eight bits each time, so
            // 300 in two bytes is 0x01, 0x2C; higher bits that do not fit are discarded.
            var num = e + h - 1;
            while (num >= e)
            {
                d[num] = (byte)(a & 255L);
                num--;
                a >>= 8;
            }
        }

        public void WriteBlock(byte[] a)
        {
            WriteBlockRange(a, 0, a.Length);
        }

        public void WriteBlockRange(byte[] a, int d, int e)
        {
            // A block is a four-byte big-endian length followed by the bytes; ReadBlock reads it
            // back in the same order.
            EnsureCapacity(e + 4);
            WriteInt32(e);
            WriteBytesRange(a, d, e);
        }
        //-------------------------------------------------------------------------------
        protected internal void EnsureAvailable(int a)
        {
            // Reads are checked against WrittenLength, not Buffer.Length, and fail with
            // EdiException 0 when fewer than a bytes remain.
            var flag = Position + a > WrittenLength;
            if (flag)
            {
                throw new EdiException(0, "Packet too short.");
            }
        }
        public byte[] ReadBytes(int a)
        {
            EnsureAvailable(a);
            var array = new byte[a];
            ReadInto(array, 0, a);
            return array;
        }
        //-------------------------------------------------------------------------------
        public int ReadInto(byte[] a, int d, int e)
        {
            // Copies at most the remaining bytes and returns how many were copied, so unlike
            // ReadBytes it never throws on a short buffer.
            e = Math.Min(WrittenLength - Position, e);
            ArrayUtil.Copy(Buffer, Position, a, d, e);
            Position += e;
            return e;
        }
        long ReadNumber(int a)
        {
            EnsureAvailable(a);
            var result = StringUtil2.ReadBigEndian(Buffer, Position, a);
            Position += a;
            return result;
        }
        //-------------------------------------------------------------------------------
        public int ReadInt32()
        {
            return (int)ReadNumber(4);
        }
        public byte[] ReadBlock()
        {
            return ReadBytes(ReadInt32());
        }
    }
}
