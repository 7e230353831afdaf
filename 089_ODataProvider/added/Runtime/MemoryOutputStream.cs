// MemoryOutputStream, the driver's byte sink in memory (FilterParser gathers a filter value in it; CipherProcessor,
// GISB and EDI code write their output to one): qb adds a byte, i gives the bytes written so far.
namespace ODataProvider {
    internal sealed class MemoryOutputStream : ByteSink {
        private readonly System.IO.MemoryStream bytes;

        public MemoryOutputStream() : this(new System.IO.MemoryStream()) { }

        private MemoryOutputStream(System.IO.MemoryStream bytes) : base(bytes) { this.bytes = bytes; }

        public void qb(byte value) { WriteByte(value); }

        public byte[] i() { return bytes.ToArray(); }
    }
}
