/*
 * Computes a 128-bit hash over bytes given to ProcessBytes, either directly, through WriteBytes,
 * or as text through WriteString, whose encoder was built with this hasher as its byte target. Two
 * 64-bit state words are mixed block by block, and the running byte count is kept alongside them.
 * GetDigestString folds the count in, finalizes both words and returns them as one decimal string.
 * ProviderError, also here, is a thin ProviderException.
 */
using System;
using System.Runtime.CompilerServices;
namespace DataAccess
{
	
	internal class Hasher128 : IByteSink
	{
		/// <summary>
		/// Only the low 32 bits of this seed start the two state words.
		/// </summary>
		private static ulong seed = 3782874213uL;

		private ulong state1;

		private ulong state2;

		private int totalLength = 0;

		private TextEncoderSink encoder;

		private byte[] buffer = new byte[8];
		public Hasher128()
		{
			encoder = new TextEncoderSink("utf-8", this);
			state1 = seed & 0xFFFFFFFF;
			state2 = seed & 0xFFFFFFFF;
		}
		public void WriteString(string a)
		{
			encoder.Write(a);
		}
		public void ProcessBytes(byte[] data, int offset, int length)
		{
			ulong c1 = 9782798678568883157uL;
			ulong c2 = 5545529020109919103uL;
			ulong k1 = 0uL;
			ulong k2 = 0uL;
			// end marks the end of the last whole 16-byte block. For length 37 it rounds down to
			// 32, so two blocks are mixed in this loop and 5 bytes are left for the tail code.
			int end = offset + (int)(length & 0xFFFFFFF0L);
			int pos = offset;
			while (pos < end)
			{
				k1 = ReadUInt64At(data, pos);
				k2 = ReadUInt64At(data, pos + 8);
				k1 *= c1;
				k1 = (k1 << 31) | (k1 >> 33);
				k1 *= c2;
				state1 ^= k1;
				state1 = (state1 << 27) | (state1 >> 37);
				state1 += state2;
				state1 = state1 * 5 + 1390208809;
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> 31);
				k2 *= c1;
				state2 ^= k2;
				state2 = (state2 << 31) | (state2 >> 33);
				state2 += state1;
				state2 = state2 * 5 + 944331445;
				pos += 16;
			}
			k2 = 0uL;
			k1 = 0uL;
			// The 0 to 15 leftover bytes are read from end onwards, and each if also runs every
			// lower one. With remainder 4, bytes end to end+3 are packed into k1 with the first
			// byte lowest, and k2 stays zero.
			int remainder = length & 0xF;
			if (remainder >= 15)
			{
				k2 = (ulong)((long)(data[end + 14] & 0xFF) << 48);
			}
			if (remainder >= 14)
			{
				k2 |= (ulong)((long)(data[end + 13] & 0xFF) << 40);
			}
			if (remainder >= 13)
			{
				k2 |= (ulong)((long)(data[end + 12] & 0xFF) << 32);
			}
			if (remainder >= 12)
			{
				k2 |= (ulong)((long)(data[end + 11] & 0xFF) << 24);
			}
			if (remainder >= 11)
			{
				k2 |= (ulong)((long)(data[end + 10] & 0xFF) << 16);
			}
			if (remainder >= 10)
			{
				k2 |= (ulong)((long)(data[end + 9] & 0xFF) << 8);
			}
			if (remainder >= 9)
			{
				k2 |= (ulong)(data[end + 8] & 0xFF);
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> 31);
				k2 *= c1;
				state2 ^= k2;
			}
			if (remainder >= 8)
			{
				k1 |= (ulong)((long)data[end + 7] << 56);
			}
			if (remainder >= 7)
			{
				k1 |= (ulong)((long)(data[end + 6] & 0xFF) << 48);
			}
			if (remainder >= 6)
			{
				k1 |= (ulong)((long)(data[end + 5] & 0xFF) << 40);
			}
			if (remainder >= 5)
			{
				k1 |= (ulong)((long)(data[end + 4] & 0xFF) << 32);
			}
			if (remainder >= 4)
			{
				k1 |= (ulong)((long)(data[end + 3] & 0xFF) << 24);
			}
			if (remainder >= 3)
			{
				k1 |= (ulong)((long)(data[end + 2] & 0xFF) << 16);
			}
			if (remainder >= 2)
			{
				k1 |= (ulong)((long)(data[end + 1] & 0xFF) << 8);
			}
			if (remainder >= 1)
			{
				k1 |= (ulong)(data[end] & 0xFF);
				k1 *= c1;
				k1 = (k1 << 31) | (k1 >> 33);
				k1 *= c2;
				state1 ^= k1;
			}
			// The tail bytes are mixed in at the end of every call and are not held back for the
			// next call. The same bytes split differently across calls can therefore give a
			// different digest.
			totalLength += length;
		}
		/// <summary>
		/// Finalization works on the live state, so a second call finalizes it again and returns a
		/// different string. The result is two unpadded decimal numbers joined together, 2 to 40
		/// digits long.
		/// </summary>
		public string GetDigestString()
		{
			encoder.Reset();
			state1 ^= (ulong)totalLength;
			state2 ^= (ulong)totalLength;

			state1 += state2;
			state2 += state1;

			state1 = Mix(state1);
			state2 = Mix(state2);

			state1 += state2;
			state2 += state1;

			return state1.ToString() + state2.ToString();
		}
		private static ulong Mix(ulong a)
		{
			a ^= a >> 33;
			a *= 18397679294719823053uL;
			a ^= a >> 33;
			a *= 14181476777654086739uL;
			a ^= a >> 33;
			return a;
		}
		public static ulong ReadUInt64At(byte[] data, int offset)
		{
			return BitConverter.ToUInt64(data, offset);
		}
		public void WriteBytes(byte[] data, int offset, int length)
		{
			ProcessBytes(data, offset, length);
		}
	}
	internal class ProviderError : ProviderException
	{
		public ProviderError(string a) : base("", a)
		{
		}
	}
}
