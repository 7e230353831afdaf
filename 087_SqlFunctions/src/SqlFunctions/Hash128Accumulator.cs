/*
 * Computes a 128-bit hash over text. The EncodingWriter is built with utf-8 and with this instance
 * as its IByteWriter, and WriteBytes passes whatever it receives to ProcessBlock. ProcessBlock
 * mixes whole 16-byte blocks into two 64-bit halves, then folds in the trailing bytes of that same
 * call and adds the length to a running total. ComputeHashString folds in the total length,
 * finalizes both halves and returns them as two decimal numbers joined without a separator.
 * Nothing resets the halves, so a second call continues from the already finalized state.
 */
using System;
namespace SqlFunctions {
	internal class Hash128Accumulator : IByteWriter {
		/// <summary>
		/// The hash value parts.
		/// </summary>
		private ulong part1;
		/// <summary>
		/// The hash value parts.
		/// </summary>
		private ulong part2;
		/// <summary>
		/// The pushed data length.
		/// </summary>
		private int totalLength;
		private EncodingWriter writer;
		private byte[] buffer = new byte[8];
		public Hash128Accumulator() {
			this.writer = new EncodingWriter("utf-8", this);
			// Seed fits in 32 bits, so the mask leaves it unchanged and both halves start from the
			// same value.
			this.part1 = Seed & 4294967295ul;
			this.part2 = Seed & 4294967295ul;
		}
		public void WriteString(string text) {
			this.writer.s(text);
		}
		public void ProcessBlock(byte[] data, int offset, int length) {
			ulong c1 = 9782798678568883157L;
			ulong c2 = 5545529020109919103L;
			ulong k1 = 0L;
			ulong k2 = 0L;
			// Clearing the low four bits rounds length down to a multiple of 16. For length 20,
			// one block covers bytes 0–15 and 4 bytes remain for the tail.
			int blockEnd = offset + (int)(length & 4294967280L);
			for (int p = offset; p < blockEnd; p += 16) {
				// BitConverter reads each 8-byte word in the machine's byte order.
				k1 = Hash128Accumulator.ReadUInt64(data, p);
				k2 = Hash128Accumulator.ReadUInt64(data, p + 8);
				k1 *= c1;
				k1 = (k1 << 31) | (k1 >> 33);
				k1 *= c2;
				this.part1 ^= k1;
				this.part1 = (this.part1 << 27) | (this.part1 >> 37);
				this.part1 += this.part2;
				this.part1 = (this.part1 * 5) + 1390208809ul;
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> 31);
				k2 *= c1;
				this.part2 ^= k2;
				this.part2 = (this.part2 << 31) | (this.part2 >> 33);
				this.part2 += this.part1;
				this.part2 = (this.part2 * 5) + 944331445ul;
			}
			long zero = 0L;
			k2 = (ulong)zero;
			k1 = (ulong)zero;
			// The tail of each call is mixed in here at once rather than carried over to the next
			// call. The cascading ifs place tail byte i at bit 8i of k1 for i from 0 to 7, and at
			// bit 8(i−8) of k2 for i from 8 to 14.
			int remaining = length & 15;
			if (remaining >= 15) {
				k2 = ((ulong)(data[blockEnd + 14] & 255)) << 48;
			}
			if (remaining >= 14) {
				k2 |= ((ulong)(data[blockEnd + 13] & 255)) << 40;
			}
			if (remaining >= 13) {
				k2 |= ((ulong)(data[blockEnd + 12] & 255)) << 32;
			}
			if (remaining >= 12) {
				k2 |= ((ulong)(data[blockEnd + 11] & 255)) << 24;
			}
			if (remaining >= 11) {
				k2 |= ((ulong)(data[blockEnd + 10] & 255)) << 16;
			}
			if (remaining >= 10) {
				k2 |= ((ulong)(data[blockEnd + 9] & 255)) << 8;
			}
			if (remaining >= 9) {
				k2 |= (ulong)(data[blockEnd + 8] & 255);
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> 31);
				k2 *= c1;
				this.part2 ^= k2;
			}
			if (remaining >= 8) {
				k1 = ((ulong)data[blockEnd + 7]) << 56;
			}
			if (remaining >= 7) {
				k1 |= ((ulong)(data[blockEnd + 6] & 255)) << 48;
			}
			if (remaining >= 6) {
				k1 |= ((ulong)(data[blockEnd + 5] & 255)) << 40;
			}
			if (remaining >= 5) {
				k1 |= ((ulong)(data[blockEnd + 4] & 255)) << 32;
			}
			if (remaining >= 4) {
				k1 |= ((ulong)(data[blockEnd + 3] & 255)) << 24;
			}
			if (remaining >= 3) {
				k1 |= ((ulong)(data[blockEnd + 2] & 255)) << 16;
			}
			if (remaining >= 2) {
				k1 |= ((ulong)(data[blockEnd + 1] & 255)) << 8;
			}
			if (remaining >= 1) {
				k1 |= (ulong)(data[blockEnd] & 255);
				k1 *= c1;
				k1 = (k1 << 31) | (k1 >> 33);
				k1 *= c2;
				this.part1 ^= k1;
			}
			this.totalLength += length;
		}
		/// <summary>
		/// The result is the decimal text of part1 followed directly by that of part2, so its
		/// length varies from 2 to 40 characters.
		/// </summary>
		public string ComputeHashString() {
			this.writer.Q();
			this.part1 ^= (ulong)this.totalLength;
			this.part2 ^= (ulong)this.totalLength;
			this.part1 += this.part2;
			this.part2 += this.part1;
			this.part1 = Hash128Accumulator.Mix(this.part1);
			this.part2 = Hash128Accumulator.Mix(this.part2);
			this.part1 += this.part2;
			this.part2 += this.part1;
			return Convert.ToString(this.part1) + Convert.ToString(this.part2);
		}
		/// <summary>
		/// Spreads high bits into low bits and back through alternating shift-XOR and multiply
		/// steps.
		/// </summary>
		private static ulong Mix(ulong value) {
			value ^= value >> 33;
			value *= 18397679294719823053L;
			value ^= value >> 33;
			value *= 14181476777654086739L;
			value ^= value >> 33;
			return value;
		}
		public static ulong ReadUInt64(byte[] data, int offset) {
			return BitConverter.ToUInt64(data, offset);
		}
		public void WriteBytes(byte[] data, int offset, int length) {
			this.ProcessBlock(data, offset, length);
		}
		/// <summary>
		/// Static, so it is initialized before the constructor reads it, even though it is declared
		/// last.
		/// </summary>
		private static ulong Seed = 3782874213L;
	}
}
