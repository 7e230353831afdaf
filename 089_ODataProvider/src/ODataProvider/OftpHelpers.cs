// The small helpers OftpSession and OftpSession2 call, each like the twin member its comment names (088's OftpSession,
// OftpSession2 and src/OftpSession.Names.cs call the same at the same places).
using System.IO;
using System.Security.Cryptography;

namespace ODataProvider {
    internal sealed partial class SchemaPath {
        // 088's TempFile.GetParent (h): the folder of the file
        public string y() { return Path.GetDirectoryName(Z()) ?? ""; }

        // 088's TempFile.GetFullPath
        public string uu() { return Z(); }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.ReadNumber (k): the big-endian number in count bytes (the OFTP packet's length), as PgpNames.ReadBigEndian
        public static int MV(byte[] data, int offset, int count) { return PgpNames.ReadBigEndian(data, offset, count); }
    }

    internal static partial class RandomBytes {
        // 088's CryptoFactory.FillRandom: random bytes (the authentication challenge)
        public static void NS(byte[] data) { RandomNumberGenerator.Fill(data); }
    }

    internal sealed partial class ByteBuffer {
        // 088's OftpSession: two byte arrays equal (the challenge's answer, the receipt's hash)
        public static bool Q(byte[] a, byte[] b) { return a != null && b != null && CryptographicOperations.FixedTimeEquals(a, b); }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.qC: the bytes appended as hex, 16 to a line (a packet's dump in the log)
        public void Nb(byte[] bytes) {
            for (int index = 0; index < bytes.Length; index++) {
                N(bytes[index].ToString("X2") + " ");
                if (index % 16 == 15 || index == bytes.Length - 1) {
                    N("\r\n");
                }
            }
        }
    }

    internal static partial class CollectionHelper {
        // 088's DictionaryUtil.MoveFile: renames a file, false when it cannot
        public static bool B(string from, string to) {
            try {
                File.Move(from, to);
                return true;
            }
            catch (IOException) {
                return false;
            }
            catch (System.UnauthorizedAccessException) {
                return false;
            }
        }
    }

    // ByteSink.JI (088's DataStream.ReadChunk) and rL (088's DataStream.Write) are CipherProcessor.Engine.cs's

    internal abstract partial class ByteSink {
        // The rest of the input, read in 64 KB blocks until a read gives nothing (ChunkSink.u, CompressingStream and
        // CmsEnvelope.LoadInput read their input whole so)
        internal byte[] ReadToEnd() {
            MemoryStream buffer = new MemoryStream();
            byte[] block = new byte[65536];
            int read;
            while ((read = Read(block, 0, block.Length)) > 0) {
                buffer.Write(block, 0, read);
            }
            return buffer.ToArray();
        }
    }

    // 088's BufferedInputStream (src/OftpSession.Names.cs): the upload stream read one byte ahead, so a block
    // sent knows whether another follows (N)
    internal sealed class ChunkedReadStream : ByteSink {
        private readonly ByteSink source;
        private int ahead = -2;

        public ChunkedReadStream(ByteSink source) { this.source = source; }

        // 088's BufferedInputStream.HasMore: whether a byte is left
        public bool N() {
            if (ahead == -2) {
                ahead = source.ReadByte();
            }
            return ahead >= 0;
        }

        public override int ReadByte() {
            if (ahead != -2) {
                int value = ahead;
                ahead = -2;
                return value;
            }
            return source.ReadByte();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            if (count == 0) {
                return 0;
            }
            if (ahead == -2) {
                // -1 at the end, as the sessions' read loops (">= 0") expect of 088's stream; a .NET stream gives 0
                int read = source.Read(buffer, offset, count);
                return read == 0 ? -1 : read;
            }
            if (ahead < 0) {
                return -1;
            }
            buffer[offset] = (byte)ahead;
            ahead = -2;
            int more = count > 1 ? source.Read(buffer, offset + 1, count - 1) : 0;
            return 1 + (more > 0 ? more : 0);
        }

        public override void Close() { source.Close(); }
    }
}
