// The driver's growing byte buffer, written from its callers: H appends an array, Ma a part of
// one, K(data, length) the first length bytes of one, C(other) the bytes of another buffer; K()
// gives a copy of what the buffer holds.
namespace ODataProvider {
    internal sealed class ByteBuffer {
        private byte[] data = new byte[0];
        private int length;

        public ByteBuffer() { }

        public ByteBuffer Ma(byte[] bytes, int offset, int count) {
            if (length + count > data.Length) System.Array.Resize(ref data, System.Math.Max(length + count, data.Length * 2));
            System.Array.Copy(bytes, offset, data, length, count);
            length += count;
            return this;
        }

        public ByteBuffer H(byte[] bytes) { return Ma(bytes, 0, bytes.Length); }

        public ByteBuffer K(byte[] bytes, int count) { return Ma(bytes, 0, count); }

        public ByteBuffer C(ByteBuffer other) { return Ma(other.data, 0, other.length); }

        public byte[] K() {
            byte[] copy = new byte[length];
            System.Array.Copy(data, copy, length);
            return copy;
        }
    }
}
