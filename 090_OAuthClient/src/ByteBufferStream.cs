namespace OAuthClient
{
    /// <summary>
    /// <para>Represents a stream backed by an in-memory byte buffer.</para>
    /// </summary>
    internal sealed class ByteBufferStream : DataStream
    {
        /// <summary>
        /// the current position
        /// </summary>
        internal int readPosition = 0;

        /// <summary>
        /// the underlying data
        /// </summary>
        internal byte[] buffer = null;

        public ByteBufferStream(byte[] data)
        {
            buffer = data;
        }

        public override void WriteAll(byte[] data)
        {
            AppendBytes(data, 0, data.Length);
        }

        public override void AppendBytes(byte[] data, int offset, int count)
        {
            // The buffer is grown by exactly count bytes, keeping its old bytes.
            int end = buffer.Length;
            if (count > 0)
            {
                System.Array.Resize(ref buffer, end + count);
            }
            // Writing starts after the existing data, and readPosition does not advance, so each
            // append adds after earlier writes and leaves unread data intact.
            BufferCopier.H(data, offset, buffer, end, count);
        }

        public override int ReadNextByte()
        {
            // Once more than 65536 bytes have been read they are dropped and the unread tail is
            // moved to the front, which bounds the memory held by consumed data.
            if (readPosition > 65536)
            {
                byte[] remaining = new byte[buffer.Length - readPosition];
                BufferCopier.H(buffer, readPosition, remaining, 0, buffer.Length - readPosition);
                buffer = remaining;
                readPosition = 0;
            }
            if (readPosition >= buffer.Length)
            {
                return -1;
            }
            // Masking with 255 keeps the result in 0..255, so -1 can only mean end of data.
            return buffer[readPosition++] & 255;
        }

        /// <summary>
        /// Reads some number of bytes from the input stream and stores them into the buffer array b.
        /// </summary>
        /// <param name="data">The buffer into which the data is read.</param>
        /// <returns>The total number of bytes read into the buffer.</returns>
        public override int ReadBuffer(byte[] data)
        {
            return ReadBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Reads len bytes from the input stream into an array of bytes.
        /// </summary>
        /// <param name="data">The buffer into which the data is read.</param>
        /// <param name="offset">The start index of where to start reading from.</param>
        /// <param name="count">The maximum number of bytes to read.</param>
        /// <returns>The total number of bytes read into the buffer.</returns>
        public override int ReadBlock(byte[] data, int offset, int count)
        {
            int m = 0;
            int value = -1;
            for (; m < count; ++m)
            {
                value = ReadNextByte();
                if (value == -1)
                {
                    break;
                }
                // When data is null the bytes are still consumed and counted, which lets a caller
                // skip input.
                if (data != null)
                {
                    data[offset + m] = (byte)value;
                }
            }
            return m;
        }
    }
}
