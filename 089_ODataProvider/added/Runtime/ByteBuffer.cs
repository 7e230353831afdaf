// The driver's growing byte buffer: H appends an array, Ma a part of
// one, K(data, length) the first length bytes of one, C(other) the bytes of another buffer; K()
// and C() give a copy of what the buffer holds, VE(from) the bytes from a position on, E its
// length; H(pattern, from) and MV(pattern, from, to) find a byte pattern (-1 when absent);
// K(start, count) drops bytes and i empties the buffer; the static A(data, suffix) tells whether
// data ends with suffix.
namespace ODataProvider {
    internal sealed partial class ByteBuffer {
        private byte[] data = new byte[0];
        private int length;

        public ByteBuffer() { }

        /// <summary>Whether data ends with the bytes of suffix.</summary>
        public static bool A(byte[] data, byte[] suffix) {
            if (data == null || suffix == null || data.Length < suffix.Length) return false;
            for (int i = 0; i < suffix.Length; i++)
                if (data[data.Length - suffix.Length + i] != suffix[i]) return false;
            return true;
        }

        public ByteBuffer Ma(byte[] bytes, int offset, int count) {
            if (length + count > data.Length) System.Array.Resize(ref data, System.Math.Max(length + count, data.Length * 2));
            System.Array.Copy(bytes, offset, data, length, count);
            length += count;
            return this;
        }

        public ByteBuffer H(byte[] bytes) { return Ma(bytes, 0, bytes.Length); }

        public ByteBuffer K(byte[] bytes, int count) { return Ma(bytes, 0, count); }

        public ByteBuffer C(ByteBuffer other) { return Ma(other.data, 0, other.length); }

        public int E() { return length; }

        public void i() { length = 0; }

        public byte[] C() { return K(); }

        public byte[] VE(int from) {
            byte[] rest = new byte[length - from];
            System.Array.Copy(data, from, rest, 0, rest.Length);
            return rest;
        }

        public int H(byte[] pattern, int from) { return MV(pattern, from, length); }

        /// <summary>Where pattern starts at or after from, ending before to; -1 when it does not.</summary>
        public int MV(byte[] pattern, int from, int to) {
            to = System.Math.Min(to, length);
            for (int i = from; i + pattern.Length <= to; i++) {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>Drops count bytes from start.</summary>
        public void K(int start, int count) {
            System.Array.Copy(data, start + count, data, start, length - start - count);
            length -= count;
        }

        public byte[] K() {
            byte[] copy = new byte[length];
            System.Array.Copy(data, copy, length);
            return copy;
        }
    }
}
