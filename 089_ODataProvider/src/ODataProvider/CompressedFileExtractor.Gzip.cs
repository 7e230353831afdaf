using System;
using System.IO;
using System.Text;

// CompressedFileExtractor's gzip reader, like its twin 088's GzipStream (GzipStreams.cs), which calls its reader
// GzipDecompressStream (088's src/GzipDecompressStream.cs, over DecompressionDecoder's raw inflate) at the same
// steps: the header is read (file name and comment in the charset given, Latin-1 by default as RFC 1952 has it), reads give
// the inflated data, the compressed bytes read are counted. One member is one entry. The trailer's CRC is not checked.
namespace ODataProvider {
    // 088's IGzipEventSink (GzipStream's listener): the archive events ArchiveProcessor raises on its callbacks
    internal interface IGzipEventSink : ICommandBase {
    }

    internal sealed partial class IPassthroughStream {
        private readonly CountingInput counter;
        private Encoding encoding = Encoding.Latin1;
        private string fileName = "";
        private string comment = "";
        private long headerLength;
        private bool entryDone;
        private bool finished;

        // 088's GzipDecompressStream(DataStream): the reader over the archive's bytes
        public IPassthroughStream(ByteSink input) : this(new CountingInput(input)) {
        }

        private IPassthroughStream(CountingInput counter) : base(new System.IO.Compression.DeflateStream(counter, System.IO.Compression.CompressionMode.Decompress)) {
            this.counter = counter;
        }

        // 088's DecompressionDecoder.Read: inflated bytes, 0 at the end (which marks the data finished)
        public override int Read(byte[] data, int offset, int count) {
            int n = base.Read(data, offset, count);
            if (n <= 0 && count > 0) {
                finished = true;
                return 0;
            }
            return n;
        }

        // 088's DecompressionDecoder.IsFinished: nothing is left to read
        public bool A() { return finished; }

        // 088's GzipDecompressStream.SetCloseInput: whether closing closes the input (closeStreamAfterExtract for a caller's stream)
        public void m(bool value) { counter.CloseInput = value; }

        // 088's GzipDecompressStream.SetCharset: the charset of the header's name and comment ("" keeps Latin-1)
        public void m(string name) {
            if (!string.IsNullOrEmpty(name)) {
                encoding = Encoding.GetEncoding(name);
            }
        }

        // 088's GzipDecompressStream.ReadHeader: magic 31 139, method 8, flags, time, extra field, name, comment, header CRC
        public void X() {
            if (counter.ReadByte() != 31 || counter.ReadByte() != 139 || counter.ReadByte() != 8) {
                throw new IOException("Not in GZIP format");
            }
            int flags = ReadByteOrFail();
            for (int i = 0; i < 6; i++) {
                ReadByteOrFail();
            }
            if ((flags & 4) != 0) {
                int length = ReadByteOrFail() | (ReadByteOrFail() << 8);
                for (int i = 0; i < length; i++) {
                    ReadByteOrFail();
                }
            }
            if ((flags & 8) != 0) {
                fileName = ReadZeroTerminated();
            }
            if ((flags & 16) != 0) {
                comment = ReadZeroTerminated();
            }
            if ((flags & 2) != 0) {
                ReadByteOrFail();
                ReadByteOrFail();
            }
            headerLength = counter.Count;
        }

        private int ReadByteOrFail() {
            int b = counter.ReadByte();
            if (b < 0) {
                throw new EndOfStreamException("Unexpected end of GZIP header");
            }
            return b;
        }

        private string ReadZeroTerminated() {
            MemoryStream bytes = new MemoryStream();
            int b;
            while ((b = ReadByteOrFail()) != 0) {
                bytes.WriteByte((byte)b);
            }
            return encoding.GetString(bytes.ToArray());
        }

        // 088's GzipDecompressStream.GetFileName
        public string i() { return fileName; }

        // 088's GzipDecompressStream.GetComment
        public string W() { return comment; }

        // 088's GzipDecompressStream.GetCompressedLength: the input's size less the header and the 8-byte trailer; -1 when it has none
        public long y() {
            try {
                return ((Stream)counter.Input).Length - headerLength - 8;
            } catch (Exception) {
                return -1L;
            }
        }

        // 088's GzipDecompressStream.GetUncompressedSize: the trailer's ISIZE of a seekable input; -1 otherwise
        public long B() {
            Stream stream = (Stream)counter.Input;
            if (stream == null || !stream.CanSeek || stream.Length < 8) {
                return -1L;
            }
            long position = stream.Position;
            byte[] size = new byte[4];
            stream.Position = stream.Length - 4;
            int read = stream.Read(size, 0, 4);
            stream.Position = position;
            return read == 4 ? BitConverter.ToUInt32(size, 0) : -1L;
        }

        // 088's GzipDecompressStream.GetBytesRead: the compressed bytes read
        public long xw() { return counter.Count; }

        // 088's GzipDecompressStream.HasEntry: true until the entry is ended
        public bool g() { return !entryDone; }

        // 088's GzipDecompressStream.SkipRemaining: reads the rest of the member's data
        public void kJ() {
            byte[] buffer = new byte[ArchiveProcessor.bufferSize];
            while (Read(buffer, 0, buffer.Length) > 0) {
            }
        }

        // 088's GzipDecompressStream.EndEntry
        public void P() { entryDone = true; }

        // 088's GzipDecompressStream.CountingInput: the input as read, counted; closed with the reader unless m(false)
        private sealed class CountingInput : ReadOnlyStream {
            internal readonly ByteSink Input;
            internal long Count;
            internal bool CloseInput = true;

            public CountingInput(ByteSink input) { Input = input; }

            public override int Read(byte[] buffer, int offset, int count) {
                int n = Input.Read(buffer, offset, count);
                if (n > 0) {
                    Count += n;
                    return n;
                }
                return 0;
            }

            public override int ReadByte() {
                int b = Input.ReadByte();
                if (b >= 0) {
                    Count++;
                }
                return b;
            }

            protected override void Dispose(bool disposing) {
                if (disposing && CloseInput) {
                    Input.hV();
                }
                base.Dispose(disposing);
            }

        }
    }

    internal sealed partial class SchemaPath {
        // 088's TempFile.MakeDirectories (GzipStream's output folder): makes the folder and its parents; false when it was there
        public bool uN() {
            if (Directory.Exists(path)) {
                return false;
            }
            Directory.CreateDirectory(path);
            return true;
        }
    }

    // A .NET stream that is only read (CountingInput here, InflateDecoder's input): what it cannot do refused
    internal abstract class ReadOnlyStream : Stream {
        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
