/*
 * Builds a compressed stream in pieces. CompressRange returns the output made so far for each
 * block of input, Flush forces out pending output, and Finish ends the stream and adds the
 * checksum trailer. headerWritten makes CompressRange write the two-byte header only ahead of its
 * first output. The checksum runs over every byte given to CompressRange, so one instance serves
 * one stream and Finish is its last call.
 */
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
    internal sealed class ZlibCompressor
    {
        /// <summary>
        /// Scratch area of 4096 bytes that each deflate call fills and DrainOutput copies out.
        /// </summary>
        private byte[] buffer;
        
        private Deflater deflater;
        
        private bool headerWritten;
        
        private Adler32Checksum checksum = new Adler32Checksum();
        
        private static byte[] Header = new byte[] { 120, 156 };

        public ZlibCompressor()
        {
            this.buffer = new byte[4096];
            this.deflater = new DefaultDeflater();
            return;
        }

        /// <summary>
        /// Returns how many bytes one deflate call produced, which is 0 when none were ready.
        /// </summary>
        private int DrainOutput(ByteBuilder output)
        {
            int count = this.deflater.Deflate(this.buffer, 0, this.buffer.Length);
            if (count > 0)
            {
                output.Append(this.buffer, 0, count);
            }
            return count;
        }

        public byte[] Compress(byte[] data)
        {
            return this.CompressRange(data, 0, data.Length);
        }

        public byte[] CompressRange(byte[] data, int offset, int length)
        {
            ByteBuilder output = new ByteBuilder();
            if (!this.headerWritten)
            {
                this.WriteHeader(output);
                this.headerWritten = true;
            }
            // The checksum is updated with the whole range at once, before the range is split into
            // chunks.
            this.checksum.Update(data, offset, length);
            while (length > 0)
            {
                // Input goes to the deflater in chunks of at most 1000 bytes, so 2500 bytes go as
                // 1000, 1000 and 500.
                int chunk = (length >= 1000 ? 1000 : length);
                this.deflater.SetInput(data, offset, chunk);
                while (!this.deflater.NeedsInput())
                {
                    // Drains until the deflater has taken the whole chunk. A call that yields
                    // nothing while input is still waiting would otherwise loop forever, so it
                    // throws instead.
                    if (DrainOutput(output) <= 0 && !this.deflater.NeedsInput())
                    {
                        throw new IOException("Failed to deflate input.");
                    }
                }
                offset = offset + chunk;
                length -= chunk;
            }
            return output.ToArray();
        }

        public byte[] Finish()
        {
            ByteBuilder output = new ByteBuilder();
            if (!this.headerWritten)
            {
                this.WriteHeader(output);
            }
            // Pending output is flushed first, so it comes before the final block and the trailer.
            output.Append(this.Flush());
            this.deflater.Finish();
            while (!this.deflater.IsFinished())
            {
                DrainOutput(output);
            }
            this.WriteTrailer(output);
            return output.ToArray();
        }

        public byte[] Flush()
        {
            ByteBuilder output = new ByteBuilder();
            this.deflater.Flush();
            while (!this.deflater.IsFlushed())
            {
                if (DrainOutput(output) <= 0 && !this.deflater.IsFlushed())
                {
                    throw new EdiException(199, "Unable to deflate all input.");
                }
            }
            // After the flush loop, whatever the deflater still holds is copied out in one call of
            // up to 4096 bytes.
            int num = this.deflater.DeflatePending(this.buffer, 0, this.buffer.Length);
            output.Append(this.buffer, 0, num);
            return output.ToArray();
        }

        private void WriteHeader(ByteBuilder output)
        {
            output.Append(ZlibCompressor.Header, 0, 2);
        }

        private void WriteTrailer(ByteBuilder output)
        {
            byte[] trailer = this.checksum.GetBytes();
            output.Append(trailer, 0, trailer.Length);
        }
    }
}
