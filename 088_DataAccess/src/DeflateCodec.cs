/*
 * Compresses outgoing bytes through a FilterStreamBase that writes into a DeflateOutputBuffer, and
 * adds or strips the four Trailer bytes at message edges. Compress pushes data into the encoder,
 * which writes into the shared output buffer, and TakeBytes then hands back what was collected.
 * RemoveTrailer is used on compressed data before it is sent, and AddTrailer on received data
 * before it is inflated.
 */
using System;
using System.IO;


namespace DataAccess
{
    internal sealed class DeflateCodec
    {
        private static byte[] Trailer = { 0, 0, (byte)255, (byte)255 };

        private DeflateOutputBuffer output;
        private FilterStreamBase encoder;

        public DeflateCodec()
        {
            output = new DeflateOutputBuffer();
            encoder = new FilterStreamBase(output);
        }

        /// <summary>
        /// Any failure in the encoder or in the output buffer is rethrown as EdiException code 0
        /// with the cause text. This includes the IOException the buffer raises once it is closed.
        /// </summary>
        public byte[] Compress(byte[] data, int offset, int count, bool finish)
        {
            try
            {
                encoder.Nu(data, offset, count);
                // finish chooses uZ over LB on the encoder; either way the result is what reached
                // output during this call.
                if (finish)
                    encoder.uZ();
                else
                    encoder.LB();

                return output.TakeBytes();
            }
            catch (Exception exc)
            {
                throw new EdiException(0, "Failed to compress the data: " + EdiException.J(exc));
            }
        }

        // Strips the trailing empty deflate block from outgoing compressed data.
        public static byte[] RemoveTrailer(byte[] data)
        {
            if (data == null || data.Length == 0)
                return data;

            if (ByteBuilder.n(data, Trailer))
            {
                data = StringUtil2.a(data, 0, data.Length - 4);
                return data;
            }

            // When the Trailer check fails, a single zero byte is appended instead, so a 10-byte
            // input comes back as 11 bytes ending in 0.
            byte[] result = new byte[data.Length + 1];

            Array.Copy(data, 0, result, 0, data.Length);
            result[data.Length] = 0;

            return result;
        }

        // Restores the trailing empty deflate block before decompressing incoming data.
        public static byte[] AddTrailer(byte[] data)
        {
            if (data == null || ByteBuilder.n(data, Trailer))
                return data;

            // Otherwise the four Trailer bytes are appended, so a 6-byte input becomes 10 bytes.
            byte[] result = new byte[data.Length + 4];

            Array.Copy(data, 0, result, 0, data.Length);
            Array.Copy(Trailer, 0, result, data.Length, 4);

            return result;
        }
    }

    internal sealed class DeflateOutputBuffer : DataStream
    {
        private ByteBuilder buffer = new ByteBuilder();
        private bool closed;

        public override void Nu(byte[] a, int b, int d)
        {
            if (closed)
                throw new IOException("Output stream was already closed.");
            buffer.S(a, b, d);
        }

        public override void uZ()
        {
            closed = true;
        }

        public byte[] TakeBytes()
        {
            byte[] bytes = this.buffer.g();
            this.buffer.x();
            return bytes;
        }
    }
}
