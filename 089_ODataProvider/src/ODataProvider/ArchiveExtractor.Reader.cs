using System;
using System.IO;

// ArchiveExtractor's pieces, like its twin 088's Bzip2Compressor (RSSBridge.cs) and the BZip2 DecompressionReader it reads
// (088's src/GzipDecompressStream.cs): each BZip2 stream of a concatenated file is one entry.
namespace ODataProvider {
    // 088's ProgressReporter (Bzip2Compressor's listener): the archive events ArchiveProcessor raises on its callbacks
    internal interface ExtractionCallbacksProvider : ICommandBase {
    }

    internal sealed partial class ArchiveInputReader {
        private long inputLength;
        private bool closeInput = true;
        private bool streamDone;

        // 088's DecompressionReader(input, length): the reader over a named file and the file's length (the progress total, A)
        public ArchiveInputReader(ByteSink input, long length) : this(input) { inputLength = length; }

        // 088's DecompressionReader.l: the length given at making, 0 for a caller's stream
        public long A() { return inputLength; }

        // 088's DecompressionReader.V: whether hV closes the input (CloseStreamAfterExtract for a caller's stream)
        public void C(bool value) { closeInput = value; }

        // 088's DecompressionReader.o: whether a stream is there to read, the current one, else the next one after the last
        public bool y() {
            if (streamDone) {
                streamDone = false;
                bzip2 = null;
            }
            if (bzip2 == null) {
                try {
                    W();
                } catch (Exception) {
                    bzip2 = null;
                    return false;
                }
            }
            return true;
        }

        // 088's DecompressionReader.C: opens the stream (reads its "BZh" header)
        public void N() { W(); }

        // 088's DecompressionReader.D: false makes the entry this one stream, so the next y() looks for the stream after it
        public void N(bool value) { streamDone = !value; }

        // 088's DecompressionReader.ReadByte: one decompressed byte, -1 at the end
        public override int ReadByte() {
            W();
            return bzip2.ReadByte();
        }

        // 088's DecompressionReader.uZ: closes the reader, and the input unless C(false)
        public new void hV() {
            if (closeInput) {
                Close();
            } else if (bzip2 != null) {
                bzip2.Dispose();
            }
        }
    }

    // 088's FileReadStream2: a file opened for reading (others may still write it)
    internal sealed partial class FileInputStream : ByteSink {
        public FileInputStream(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
        }
    }

    internal static partial class DateTimeTicks {
        // 088's DateUtil.V: local ticks as a time since 1970, in the milliseconds SchemaPath.W sets a file's time with
        public static long X(long ticks) { return (long)(new DateTime(ticks, DateTimeKind.Local).ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds; }
    }
}
