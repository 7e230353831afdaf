// The driver's deflate compressor (DeflateCodec compresses the messages
// of permessage-deflate with it, GzipTransform a whole stream): rL compresses bytes, IJ flushes
// what is compressed so far (a sync flush, which ends on the four bytes 00 00 FF FF), hV ends the
// stream and closes the output. The compression is System.IO.Compression's raw deflate.
using System.IO;
using System.IO.Compression;

namespace ODataProvider {
    internal sealed class DeflateStream {
        private readonly ByteSink output;
        private readonly System.IO.Compression.DeflateStream deflater;

        public DeflateStream(ByteSink output) {
            this.output = output;
            this.deflater = new System.IO.Compression.DeflateStream(new SinkStream(output), CompressionLevel.Optimal, true);
        }

        public void rL(byte[] buffer, int offset, int count) {
            deflater.Write(buffer, offset, count);
        }

        public void IJ() {
            deflater.Flush();
        }

        public void hV() {
            deflater.Dispose();
            output.Close();
        }

        /// <summary>The output sink as the stream that the compressor writes to.</summary>
        private sealed class SinkStream : Stream {
            private readonly ByteSink sink;

            public SinkStream(ByteSink sink) { this.sink = sink; }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { sink.Write(buffer, offset, count); }
        }
    }
}
