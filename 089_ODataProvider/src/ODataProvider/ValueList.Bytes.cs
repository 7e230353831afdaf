// ValueList's members (callers: the profile archive reader and the manifest parser of
// MelmeTro.COREOPS.JarProfile.cs, the response buffers): i appends an array, y a byte, zc gives the count,
// zq the bytes held (a copy), zJ empties it; kept in the driver's ByteBuffer.

namespace ODataProvider {
    internal sealed partial class ValueList {
        private readonly ByteBuffer bytes = new ByteBuffer();

        public void i(byte[] data) { bytes.H(data); }

        public void y(byte value) { bytes.Ma(new[] { value }, 0, 1); }

        public int zc() { return bytes.E(); }

        public byte[] zq() { return bytes.K(); }

        public void zJ() { bytes.i(); }
    }
}
