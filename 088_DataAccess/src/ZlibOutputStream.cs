/*
 * Wraps an output stream, writing a two-byte header and a checksum trailer through the wrapped
 * stream and passing each write on to the base filter.
 */
using System.IO.Compression;

namespace DataAccess
{
    internal sealed class ZlibOutputStream : FilterStreamBase
    {
        private static byte[] Header = new byte[] { 120, 156 };
        
        private Adler32Checksum checksum;

        public ZlibOutputStream(DataStream output) : base(output)
        {
            this.checksum = new Adler32Checksum();
            return;
        }

        protected internal override void WriteHeader()
        {
            this.Output.WriteBytes(ZlibOutputStream.Header, 0, 2);
        }

        protected internal override void WriteTrailer()
        {
            byte[] trailer = this.checksum.GetBytes();
            this.Output.WriteBytes(trailer, 0, trailer.Length);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The checksum is updated after the base write with the same caller bytes, so the
            // trailer covers everything the caller wrote.
            base.Write(buffer, offset, count);
            this.checksum.Update(buffer, offset, count);
            return;
        }
    }
}
