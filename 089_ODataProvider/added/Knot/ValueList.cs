// A growing buffer of bytes, written from its callers (the profile archive reader and the manifest
// parser of MelmeTro.COREOPS.JarProfile.cs, the response buffers): i appends an array, y a byte, zc
// gives the count, zq the bytes held (a copy), zJ empties it.
using System.Collections.Generic;

namespace ODataProvider {
    internal sealed class ValueList {
        private readonly List<byte> bytes = new List<byte>();

        public void i(byte[] data) { bytes.AddRange(data); }

        public void y(byte value) { bytes.Add(value); }

        public int zc() { return bytes.Count; }

        public byte[] zq() { return bytes.ToArray(); }

        public void zJ() { bytes.Clear(); }
    }
}
