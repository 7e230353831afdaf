// A copy of StreamHasher of src/mscoree.d.dll.cs (out of the build), which ConnectionPool.cs hashes its pool keys with:
// to delete when that file builds.
namespace OAuthClient {
    using System;
    /// <summary>
    /// MurmurHash3 (x64, 128-bit) hasher.
    /// </summary>
    internal class StreamHasher : OAuthClient.IRangeWriter {
        
        /// <summary>
        /// A pair of hash values used to generate the result of each iteration.
        /// </summary>
        private ulong hash1;
        
        private ulong hash2;
        
        /// <summary>
        /// Counter of how many bytes have been written to this Hasher.
        /// </summary>
        private int length;
        
        private OAuthClient.StreamEncoder encoder;
        
        private byte[] buffer = new byte[8];
        
        /// <summary>
        /// Constructs a new MurmurHash3 object.
        /// </summary>
        public StreamHasher() {
            // Strings are encoded as UTF-8 and passed back through WriteRange, so strings and raw
            // bytes share one hash state.
            this.encoder = new OAuthClient.StreamEncoder("utf-8", this);
            // Both halves start from the same 32-bit seed, and the mask keeps only its low 32
            // bits.
            this.hash1 = (OAuthClient.StreamHasher.seed & 4294967295UL);
            this.hash2 = (OAuthClient.StreamHasher.seed & 4294967295UL);
        }
        
        /// <summary>
        /// Writes a string to the hash function.
        /// </summary>
        /// <param name="value">The string to be added to this hash computation.</param>
        public void WriteString(string value) {
            this.encoder.Encode(value);
        }
        
        /// <summary>
        /// Writes a series of bytes to the hash function.
        /// </summary>
        /// <param name="value">The byte array containing the source of data to be hashed.</param>
        /// <param name="start">The starting position in 'value' of the data to be hashed.</param>
        /// <param name="length">The number of bytes from 'value' to be hashed.</param>
        public void ProcessBytes(byte[] value, int start, int length) {
            ulong c1 = 9782798678568883157UL;
            ulong c2 = 5545529020109919103UL;
            ulong k1 = 0UL;
            ulong k2 = 0UL;
            // Masking clears the low 4 bits, so only whole 16-byte blocks go through the loop. For
            // example, a length of 37 gives 32 bytes in two blocks and a tail of 5.
            int blockEnd = (start + (int)((length & 4294967280L)));
            // Each 16-byte block is read as two little-endian 64-bit words by BitConverter. This
            // assumes the platform is little-endian.
            for (int pos = start; (pos < blockEnd); pos = (pos + 16)) {
                // Blocks are mixed into the running hash1 and hash2 state on each call. As a
                // result, the split of data across calls changes the result whenever a call's
                // length is not a multiple of 16.
                k1 = OAuthClient.StreamHasher.ReadUInt64(value, pos);
                k2 = OAuthClient.StreamHasher.ReadUInt64(value, (pos + 8));
                k1 = (k1 * c1);
                k1 = ((k1 << 31) 
                            | (k1 >> 33));
                k1 = (k1 * c2);
                this.hash1 = (this.hash1 ^ k1);
                this.hash1 = ((this.hash1 << 27) 
                            | (this.hash1 >> 37));
                this.hash1 = (this.hash1 + this.hash2);
                this.hash1 = ((this.hash1 * 5) 
                            + 1390208809);
                k2 = (k2 * c2);
                k2 = ((k2 << 33) 
                            | (k2 >> 31));
                k2 = (k2 * c1);
                this.hash2 = (this.hash2 ^ k2);
                this.hash2 = ((this.hash2 << 31) 
                            | (this.hash2 >> 33));
                this.hash2 = (this.hash2 + this.hash1);
                this.hash2 = ((this.hash2 * 5) 
                            + 944331445);
            }
            k2 = 0UL;
            k1 = 0UL;
            // The tail holds 0 to 15 bytes. Bytes 8 to 14 fill k2 and bytes 0 to 7 fill k1. Each
            // check deliberately continues into the lower ones, so a tail of 10 sets bytes 9, 8
            // and then 7 through 0.
            int tail = (length & 15);
            if ((tail >= 15)) {
                k2 = ((value[(blockEnd + 14)] & 255UL) 
                            << 48);
            }
            if ((tail >= 14)) {
                k2 = (k2 
                            | ((value[(blockEnd + 13)] & 255UL) 
                            << 40));
            }
            if ((tail >= 13)) {
                k2 = (k2 
                            | ((value[(blockEnd + 12)] & 255UL) 
                            << 32));
            }
            if ((tail >= 12)) {
                k2 = (k2 
                            | ((value[(blockEnd + 11)] & 255UL) 
                            << 24));
            }
            if ((tail >= 11)) {
                k2 = (k2 
                            | ((value[(blockEnd + 10)] & 255UL) 
                            << 16));
            }
            if ((tail >= 10)) {
                k2 = (k2 
                            | ((value[(blockEnd + 9)] & 255UL) 
                            << 8));
            }
            if ((tail >= 9)) {
                k2 = (k2 
                            | (value[(blockEnd + 8)] & 255UL));
                // k2 is mixed into hash2 only when the tail reaches past 8 bytes. The rotate and
                // multiply order is the mirror of the k1 path.
                k2 = (k2 * c2);
                k2 = ((k2 << 33) 
                            | (k2 >> 31));
                k2 = (k2 * c1);
                this.hash2 = (this.hash2 ^ k2);
            }
            if ((tail >= 8)) {
                k1 = (((ulong)(value[(blockEnd + 7)])) 
                            << 56);
            }
            if ((tail >= 7)) {
                k1 = (k1 
                            | ((value[(blockEnd + 6)] & 255UL) 
                            << 48));
            }
            if ((tail >= 6)) {
                k1 = (k1 
                            | ((value[(blockEnd + 5)] & 255UL) 
                            << 40));
            }
            if ((tail >= 5)) {
                k1 = (k1 
                            | ((value[(blockEnd + 4)] & 255UL) 
                            << 32));
            }
            if ((tail >= 4)) {
                k1 = (k1 
                            | ((value[(blockEnd + 3)] & 255UL) 
                            << 24));
            }
            if ((tail >= 3)) {
                k1 = (k1 
                            | ((value[(blockEnd + 2)] & 255UL) 
                            << 16));
            }
            if ((tail >= 2)) {
                k1 = (k1 
                            | ((value[(blockEnd + 1)] & 255UL) 
                            << 8));
            }
            if ((tail >= 1)) {
                k1 = (k1 
                            | (value[blockEnd] & 255UL));
                // k1 is mixed into hash1 only when at least one tail byte exists, so a tail of
                // zero leaves the state untouched.
                k1 = (k1 * c1);
                k1 = ((k1 << 31) 
                            | (k1 >> 33));
                k1 = (k1 * c2);
                this.hash1 = (this.hash1 ^ k1);
            }
            // The total length accumulates across calls and is folded into both halves during
            // finalization.
            this.length = (this.length + length);
        }
        
        /// <summary>
        /// Returns the result of the current MurmurHash computation.
        /// </summary>
        /// <returns>A string holding the decimal digits of both 64-bit halves of the MurmurHash3 of the data written to this Hasher.</returns>
        public string ComputeHash() {
            // The encoder is reset first, presumably so that buffered character bytes are handed
            // to WriteRange before the length is folded in.
            encoder.ResetEncoder();
            // Finalization changes hash1 and hash2 in place, so calling ComputeHash twice, or
            // writing after it, does not give the hash of the same data.
            this.hash1 = (this.hash1 ^ ((ulong)(length)));
            this.hash2 = (this.hash2 ^ ((ulong)(length)));
            this.hash1 = (this.hash1 + this.hash2);
            this.hash2 = (this.hash2 + this.hash1);
            this.hash1 = OAuthClient.StreamHasher.FinalMix(this.hash1);
            this.hash2 = OAuthClient.StreamHasher.FinalMix(this.hash2);
            this.hash1 = (this.hash1 + this.hash2);
            this.hash2 = (this.hash2 + this.hash1);
            // The two 64-bit halves are joined as decimal digits with no separator, so the
            // resulting string length varies.
            return string.Concat(this.hash1, this.hash2);
        }
        
        /// <summary>
        /// A 64-bit finalization mix of xor-shifts and multiplications. The multiplications wrap
        /// modulo 2^64 because the code is unchecked by default.
        /// </summary>
        private static ulong FinalMix(ulong k) {
            k = (k ^ (k >> 33));
            k = (k * 18397679294719823053UL);
            k = (k ^ (k >> 33));
            k = (k * 14181476777654086739UL);
            k = (k ^ (k >> 33));
            return k;
        }
        
        public static ulong ReadUInt64(byte[] data, int offset) {
            return System.BitConverter.ToUInt64(data, offset);
        }
        
        public void WriteRange(byte[] data, int start, int length) {
            this.ProcessBytes(data, start, length);
        }
        
        private static ulong seed = 3782874213u;
    }
}
