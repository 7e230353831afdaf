/*
 * Reads unsigned integers of one to eight bytes, big- or little-endian, and raw byte runs from a
 * byte array, moving one mutable position past each read. Callers can save the position with
 * GetPosition and restore it with Seek, then read the same bytes again; DecimalCodec and JsonValue
 * both do this.
 */
namespace OAuthClient
{
    internal class ByteCursor
    {
        private readonly byte[] buffer;

        private readonly int end;

        private int position;

        /// <summary>
        /// The array is kept by reference, not copied, so several cursors can view one buffer at
        /// different offsets.
        /// </summary>
        protected internal ByteCursor(byte[] bytes, int offset, int length)
        {
            buffer = bytes;
            position = offset;
            end = position + length;
        }


        /// <summary>
        /// Seek takes an absolute index into the whole array, not one relative to the constructor's
        /// offset.
        /// </summary>
        protected internal void Seek(int offset)
        {
            position = offset;
        }


        protected internal int GetPosition()
        {
            return position;
        }


        protected internal byte[] GetBytes()
        {
            return buffer;
        }


        protected internal int ReadByteAsInt()
        {
            return buffer[position++];
        }


        /// <summary>
        /// Example: bytes 0x01 0x02 give 258 here and 513 from ReadUInt16LE.
        /// </summary>
        protected internal int ReadUInt16BE()
        {
            int value = ((buffer[position] & 0xFF) << 8) | (buffer[position + 1] & 0xFF);
            position += 2;
            return value;
        }


        protected internal int ReadUInt16LE()
        {
            int value = (buffer[position] & 0xFF) | ((buffer[position + 1] & 0xFF) << 8);
            position += 2;
            return value;
        }


        protected internal int ReadUInt24BE()
        {
            int value = ((buffer[position] & 0xFF) << 16) | ((buffer[position + 1] & 0xFF) << 8) | (buffer[position + 2] & 0xFF);
            position += 3;
            return value;
        }


        /// <summary>
        /// The result is an int, so a first byte of 0x80 or more gives a negative value.
        /// </summary>
        protected internal int ReadUInt32BE()
        {
            int value = ((buffer[position] & 0xFF) << 24) | ((buffer[position + 1] & 0xFF) << 16) | ((buffer[position + 2] & 0xFF) << 8) | (buffer[position + 3] & 0xFF);
            position += 4;
            return value;
        }


        protected internal int ReadUInt32LE()
        {
            int value = (buffer[position] & 0xFF) | ((buffer[position + 1] & 0xFF) << 8) | ((buffer[position + 2] & 0xFF) << 16) | ((buffer[position + 3] & 0xFF) << 24);
            position += 4;
            return value;
        }


        /// <summary>
        /// Byte i is shifted left by 8*i, so the last byte supplies the sign bit of the long.
        /// </summary>
        protected internal long ReadUInt64LE()
        {
            long value = 0L;
            for (int i = 0; i < 8; i++)
            {
                value |= ((long)(buffer[position + i] & 0xFF)) << 8 * i;
            }
            position += 8;
            return value;
        }


        protected internal byte ReadByte()
        {
            return buffer[position++];
        }


        protected internal byte[] ReadBytes(int count)
        {
            // Allocates count bytes, passes them with the current position to BufferCopy.a, then
            // advances by count.
            byte[] array = new byte[count];
            BufferCopy.a(buffer, position, array, 0, count);
            position += count;
            return array;
        }


        protected internal void Skip(int count)
        {
            position += count;
        }
    }
}
