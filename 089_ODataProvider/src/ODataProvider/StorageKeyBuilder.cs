// The key of a text (a connection string for its metadata storage and its own printed form, the
// location of a downloaded profile for its temporary file); its
// readable twin is 090's StreamHasher (MurmurHash3, x64, 128 bits, seed 3782874213): H writes a text as
// UTF-8 (in chunks of 4096 bytes, each mixed with its own tail as the twin's encoder hands them over),
// Q gives the two 64-bit halves as decimal digits one after the other.
using System;
using System.Text;

namespace ODataProvider {
    internal sealed class StorageKeyBuilder {
        private const ulong C1 = 9782798678568883157UL;
        private const ulong C2 = 5545529020109919103UL;
        private ulong hash1 = 3782874213u;
        private ulong hash2 = 3782874213u;
        private int length;

        public void H(string text) {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            for (int start = 0; start < bytes.Length; start += 4096) {
                Mix(bytes, start, Math.Min(4096, bytes.Length - start));
            }
        }

        private static ulong Rotl(ulong x, int r) { return (x << r) | (x >> (64 - r)); }

        private void Mix(byte[] data, int start, int count) {
            int blockEnd = start + (count & ~15);
            for (int pos = start; pos < blockEnd; pos += 16) {
                ulong k1 = BitConverter.ToUInt64(data, pos) * C1;
                ulong k2 = BitConverter.ToUInt64(data, pos + 8) * C2;
                hash1 ^= Rotl(k1, 31) * C2;
                hash1 = (Rotl(hash1, 27) + hash2) * 5 + 1390208809;
                hash2 ^= Rotl(k2, 33) * C1;
                hash2 = (Rotl(hash2, 31) + hash1) * 5 + 944331445;
            }
            int tail = count & 15;
            if (tail > 8) {
                ulong k2 = 0;
                for (int i = tail - 1; i >= 8; i--) k2 |= (ulong)data[blockEnd + i] << (8 * (i - 8));
                hash2 ^= Rotl(k2 * C2, 33) * C1;
            }
            if (tail > 0) {
                ulong k1 = 0;
                for (int i = Math.Min(tail, 8) - 1; i >= 0; i--) k1 |= (ulong)data[blockEnd + i] << (8 * i);
                hash1 ^= Rotl(k1 * C1, 31) * C2;
            }
            length += count;
        }

        private static ulong FinalMix(ulong k) {
            k = (k ^ (k >> 33)) * 18397679294719823053UL;
            k = (k ^ (k >> 33)) * 14181476777654086739UL;
            return k ^ (k >> 33);
        }

        public string Q() {
            hash1 ^= (ulong)length;
            hash2 ^= (ulong)length;
            hash1 += hash2;
            hash2 += hash1;
            hash1 = FinalMix(hash1);
            hash2 = FinalMix(hash2);
            hash1 += hash2;
            hash2 += hash1;
            return string.Concat(hash1, hash2);
        }
    }
}
