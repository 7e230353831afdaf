/*
 * Keeps the three 32-bit keys of traditional PKWARE ZIP encryption: Initialize resets them and
 * feeds the password through UpdateKeys, then GetKeyStreamByte derives each stream byte from key2.
 */
namespace SqlFunctions
{
	internal sealed partial class ZipCryptoKeys
	{
		private uint key0 = 0u;

		private uint key1 = 0u;

		private uint key2 = 0u;

		public ZipCryptoKeys()
		{
		}

		public ZipCryptoKeys(byte[] password)
		{
			Initialize(password);
		}

		public void Initialize(byte[] password)
		{
			// The parameterless constructor leaves all keys at 0, so Initialize must run before
			// the key stream is used.
			key0 = 0x12345678u;
			key1 = 591751049u;
			key2 = 878082192u;
			UpdateKeysWithBytes(password);
		}

		public byte GetKeyStreamByte()
		{
			uint temp = (key2 & 0xFFFFu) | 2u;
			return (byte)(temp * (temp ^ 1) >> 8);
		}

		public void UpdateKeys(byte value)
		{
			key0 = Crc32Hash.n(key0, value);
			key1 += (byte)key0;
			key1 = key1 * 134775813 + 1;
			key2 = Crc32Hash.n(key2, (byte)(key1 >> 24));
		}

		public void UpdateKeysWithBytes(byte[] values)
		{
			int length = values.Length;
			for (int i = 0; i < length; i++)
			{
				UpdateKeys(values[i]);
			}
		}
	}
}
