using System;
using System.IO;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// CryptoService's provider of id 53, which no part holds, is UMAC (RFC 4418), as its one user SshTransport drives it
	/// for the umac-64/umac-128 MACs: x(key, bits) sets the 16-byte key and the tag size (AddRandomSeed(macKey, 64 or
	/// 128)), o(data, offset, count) takes the packet (AddRandomEntropy), C(nonce) the 8-byte sequence number
	/// (ReseedRandom), f() gives the tag and starts the next message (GetRandomBytes, once per packet). The word order is
	/// OpenSSH's umac.c: NH reads the message's words little-endian, the key's and all other numbers big-endian.
	/// </summary>
	internal class RandomProvider
	{
		private const ulong P64 = 0xFFFFFFFFFFFFFFC5UL;
		private const ulong P36 = 0x0000000FFFFFFFFBUL;
		private byte[] l1Key;
		private byte[] l2Key;
		private byte[] l3Key1;
		private byte[] l3Key2;
		private Aes pdf;
		private int tagLength;
		private byte[] nonce = new byte[8];
		private MemoryStream message = new MemoryStream();

		public void x(byte[] seed, int length)
		{
			tagLength = length / 8;
			int streams = tagLength / 4;
			using (Aes key = Aes.Create())
			{
				key.Key = StringUtil2.a(seed, 0, 16);
				l1Key = Kdf(key, 1, 1024 + (streams - 1) * 16);
				l2Key = Kdf(key, 2, streams * 24);
				l3Key1 = Kdf(key, 3, streams * 64);
				l3Key2 = Kdf(key, 4, streams * 4);
				pdf?.Dispose();
				pdf = Aes.Create();
				pdf.Key = Kdf(key, 0, 16);
			}
			message.SetLength(0);
		}

		public void o(byte[] data, int offset, int count)
		{
			message.Write(data, offset, count);
		}

		public void C(byte[] seed)
		{
			nonce = seed;
		}

		public byte[] f()
		{
			byte[] data = message.ToArray();
			message.SetLength(0);
			byte[] tag = new byte[tagLength];
			for (int stream = 0; stream < tagLength / 4; stream++)
			{
				uint value = Uhash(data, stream);
				tag[stream * 4] = (byte)(value >> 24);
				tag[stream * 4 + 1] = (byte)(value >> 16);
				tag[stream * 4 + 2] = (byte)(value >> 8);
				tag[stream * 4 + 3] = (byte)value;
			}
			byte[] pad = Pdf();
			for (int i = 0; i < tagLength; i++)
			{
				tag[i] ^= pad[i];
			}
			return tag;
		}

		// RFC 4418 3.2: AES in counter mode, the index in byte 7 and the counter (from 1) in the last bytes of the block.
		private static byte[] Kdf(Aes key, int index, int length)
		{
			byte[] result = new byte[length];
			byte[] block = new byte[16];
			block[7] = (byte)index;
			for (ulong counter = 1, done = 0; (int)done < length; counter++, done += 16)
			{
				for (int i = 0; i < 8; i++)
				{
					block[15 - i] = (byte)(counter >> (8 * i));
				}
				byte[] output = key.EncryptEcb(block, PaddingMode.None);
				Array.Copy(output, 0, result, (int)done, Math.Min(16, length - (int)done));
			}
			return result;
		}

		// RFC 4418 3.3: the nonce's block (its low bit chosen out for 8-byte tags), encrypted, the chosen half.
		private byte[] Pdf()
		{
			byte[] block = new byte[16];
			Array.Copy(nonce, 0, block, 0, Math.Min(nonce.Length, 16));
			int index = 0;
			if (tagLength == 8)
			{
				index = block[nonce.Length - 1] & 1;
				block[nonce.Length - 1] &= 0xFE;
			}
			byte[] output = pdf.EncryptEcb(block, PaddingMode.None);
			return StringUtil2.a(output, index * tagLength, tagLength);
		}

		// RFC 4418 4: one stream of UHASH (L1 NH per 1024-byte chunk, L2 POLY64 when longer than one chunk, L3).
		private uint Uhash(byte[] data, int stream)
		{
			int chunks = Math.Max((data.Length + 1023) / 1024, 1);
			ulong[] level1 = new ulong[chunks];
			for (int chunk = 0; chunk < chunks; chunk++)
			{
				int start = chunk * 1024;
				int length = Math.Min(1024, data.Length - start);
				level1[chunk] = Nh(data, start, length, stream * 16) + (ulong)length * 8;
			}
			ulong level2;
			if (data.Length <= 1024)
			{
				level2 = level1[0];
			}
			else
			{
				ulong key = ReadBig64(l2Key, stream * 24) & 0x01FFFFFF01FFFFFFUL;
				ulong y = 1;
				foreach (ulong word in level1)
				{
					if (word >= 0xFFFFFFFF00000000UL)
					{
						y = Poly(key, y, P64 - 1);
						y = Poly(key, y, word - 59);
					}
					else
					{
						y = Poly(key, y, word);
					}
				}
				level2 = y;
			}
			// L3 over 0^8 || level2: only the last four 16-bit pieces and their keys count.
			ulong sum = 0;
			for (int j = 0; j < 4; j++)
			{
				ulong piece = (level2 >> (48 - 16 * j)) & 0xFFFF;
				sum += piece * (ReadBig64(l3Key1, stream * 64 + 32 + 8 * j) % P36);
			}
			uint result = (uint)(sum % P36);
			return result ^ (uint)ReadBig32(l3Key2, stream * 4);
		}

		private ulong Nh(byte[] data, int start, int length, int keyOffset)
		{
			int padded = Math.Max((length + 31) / 32 * 32, 32);
			byte[] block = new byte[padded];
			Array.Copy(data, start, block, 0, length);
			ulong y = 0;
			for (int i = 0; i < padded / 4; i += 8)
			{
				for (int j = 0; j < 4; j++)
				{
					uint a = (uint)(ReadLittle32(block, 4 * (i + j)) + ReadBig32(l1Key, keyOffset + 4 * (i + j)));
					uint b = (uint)(ReadLittle32(block, 4 * (i + j + 4)) + ReadBig32(l1Key, keyOffset + 4 * (i + j + 4)));
					y += (ulong)a * b;
				}
			}
			return y;
		}

		private static ulong Poly(ulong key, ulong y, ulong word)
		{
			return (ulong)(((UInt128)key * y + word) % P64);
		}

		private static uint ReadLittle32(byte[] data, int offset)
		{
			return (uint)(data[offset] | data[offset + 1] << 8 | data[offset + 2] << 16 | data[offset + 3] << 24);
		}

		private static uint ReadBig32(byte[] data, int offset)
		{
			return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
		}

		private static ulong ReadBig64(byte[] data, int offset)
		{
			return (ulong)ReadBig32(data, offset) << 32 | ReadBig32(data, offset + 4);
		}
	}
}
