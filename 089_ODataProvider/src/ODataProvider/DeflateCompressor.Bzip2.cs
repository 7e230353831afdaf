using Org.BouncyCastle.Utilities.Bzip2;

namespace ODataProvider {
    // 088's CompressionWriter (ConditionalStreamCopy's, the twin of DeflateCompressor; method id 0x040202 is BZip2): BZip2 at
    // the block size level (1-9) over BouncyCastle's CBZip2OutputStream, written to a ByteSink; the block writer is unused
    internal sealed class CompressorWriter {
        private readonly ByteSink output;
        private readonly CBZip2OutputStream bzip2;
        private bool finished;

        public CompressorWriter(ByteSink output, int level, IBlockWriter2 blockWriter) {
            this.output = output;
            bzip2 = new CBZip2OutputStream(new ByteSinkAdapter(output), level < 1 ? 1 : (level > 9 ? 9 : level));
        }

        // 088's CompressionWriter.n: writes count bytes from offset
        public void t(byte[] data, int offset, int count) { bzip2.Write(data, offset, count); }

        // 088's CompressionWriter.p: finishes the compressed stream and closes the output
        public void K() {
            if (finished) return;
            finished = true;
            bzip2.Dispose();
            output.hV();
        }
    }

    internal sealed partial class ArchiveInputReader {
        private readonly ByteSink input;
        private System.IO.Stream bzip2;

        // 088's DecompressionReader(DataStream): the BZip2 reader over a ByteSink
        public ArchiveInputReader(ByteSink input) { this.input = input; }

        // 088's DecompressionReader.x: opens the BZip2 stream (reads its "BZh" header), once
        public void W() {
            if (bzip2 == null) bzip2 = new CBZip2InputStream(new ByteSinkAdapter(input));
        }

        // 088's DecompressionReader.Read: decompressed bytes, 0 at the end
        public override int Read(byte[] data, int offset, int count) {
            W();
            return System.Math.Max(0, bzip2.Read(data, offset, count));
        }

        // 088's DecompressionReader.Close: the BZip2 stream and its input
        public override void Close() {
            if (bzip2 != null) bzip2.Dispose();
            input.hV();
        }
    }
}
