// Small bases and helpers of the driver's protocol code: Packet2, the
// base of the PGP packets (l sets the packet's tag, f reads it); ByteWriter, the growing byte
// buffer that the block classes serialize into (Sp writes a 32-bit integer, Z a 16-bit one (the
// names of AmqpBuffer, whose B reads it back), most significant byte first, C the bytes of an
// array, W gives what was written); EdiFileWriterBase, the base of
// the EDI file writers (its first argument, the standard's tag and the default file name);
// IXmlSink, the listener that the driver's XML readers call (its implementers are out of the build
// with ComponentWrapper, the caller of its members).
namespace ODataProvider {
    internal partial class Packet2 {
        private int tag;

        protected void l(int tag) { this.tag = tag; state = 1; }

        public int f() { return tag; }
    }

    internal sealed class ByteWriter {
        private readonly System.IO.MemoryStream stream = new System.IO.MemoryStream();

        public void Sp(int value) {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        public void Z(int value) {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        public void C(byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }

        public byte[] W() { return stream.ToArray(); }
    }

    internal abstract class EdiFileWriterBase {
        protected readonly string name;
        protected readonly string standard;
        protected readonly string defaultFileName;

        protected EdiFileWriterBase(string name, string standard, string defaultFileName) {
            this.name = name;
            this.standard = standard;
            this.defaultFileName = defaultFileName;
        }
    }

    internal partial interface IXmlSink {
    }
}

namespace ODataProvider {
    /// <summary>
    /// The driver's access to files by path (the members that its file provider, HttpFileProvider,
    /// implements): open or create a stream, move, delete, create a folder, the file's name and its
    /// last change.
    /// </summary>
    internal interface IFileAccess {
        System.IO.Stream OpenFile(string path, string mode, bool bReadOnly);
        void MoveFile(string oldPath, string newName);
        void DeleteFile(string path);
        void CreateDirectory(string path);
        string GetFileName(string path);
        long GetLastModified2(string path);
        System.IO.Stream CreateFileStream(string path, string mode, bool bReadOnly);
    }
}
