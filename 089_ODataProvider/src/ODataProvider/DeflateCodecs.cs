// The compressor and decompressor of XMPP stream compression, whose one caller is DeflateCodec2 (XmppAgent
// makes one after choosing the method "zlib"), over System.IO.Compression. DeflateWriter writes to a ByteSink: W(true)
// as the first call, the stream zlib-wrapped (false: raw deflate), as the "zlib" method asks; i the compression level
// (0-9, DeflateCodec2's 4), taken when the first bytes are written; Write compresses; IJ a sync flush, so that what was
// written so far can be inflated (DeflateCodec2 hands out each call's bytes at once); hV ends the stream and closes the
// sink. InflateReader reads a ByteSink that DeflateCodec2 keeps feeding: v the same wrapper flag; Read gives what the
// input fed so far inflates to, 0 when it is used up (a later Read goes on with newly fed input); hV closes the input.
// m(true), called once beside v(true), is read at no call site: reading as fed is what that call needs, so it
// switches nothing.
using System.IO;
using System.IO.Compression;

namespace ODataProvider {
    internal sealed class DeflateWriter {
        private readonly ByteSink output;
        private bool zlib;
        private int level = -1;
        private Stream deflater;

        public DeflateWriter(ByteSink output) { this.output = output; }

        public void W(bool zlibWrapped) { zlib = zlibWrapped; }

        public void i(int value) { level = value; }

        public void Write(byte[] data, int offset, int count) { Deflater().Write(data, offset, count); }

        public void IJ() { Deflater().Flush(); }

        public void hV() {
            Deflater().Dispose();
            output.Close();
        }

        private Stream Deflater() {
            if (deflater == null) {
                var options = new ZLibCompressionOptions { CompressionLevel = level };
                var sink = new ByteSinkAdapter(output);
                deflater = zlib ? new ZLibStream(sink, options, true) : new System.IO.Compression.DeflateStream(sink, options, true);
            }
            return deflater;
        }
    }

    internal sealed class InflateReader {
        private readonly ByteSink input;
        private bool zlib;
        private Stream inflater;

        public InflateReader(ByteSink input) { this.input = input; }

        public void v(bool zlibWrapped) { zlib = zlibWrapped; }

        public void m(bool value) { }

        public int Read(byte[] data, int offset, int count) {
            if (inflater == null) {
                var source = new ByteSinkAdapter(input);
                inflater = zlib ? new ZLibStream(source, CompressionMode.Decompress, true) : new System.IO.Compression.DeflateStream(source, CompressionMode.Decompress, true);
            }
            return inflater.Read(data, offset, count);
        }

        public void hV() {
            if (inflater != null) inflater.Dispose();
            input.Close();
        }
    }

    /// <summary>A ByteSink as the .NET stream that the compressors read and write.</summary>
    internal sealed class ByteSinkAdapter : Stream {
        private readonly ByteSink sink;

        public ByteSinkAdapter(ByteSink sink) { this.sink = sink; }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) { return System.Math.Max(0, sink.Read(buffer, offset, count)); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { sink.Write(buffer, offset, count); }
    }
}
