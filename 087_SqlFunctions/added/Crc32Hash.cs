namespace SqlFunctions
{
	/// <summary>The CRC-32 of zip (polynomial 0xEDB88320), one byte at a time.</summary>
	internal static class Crc32Hash
	{
		private static readonly uint[] table = Build();

		private static uint[] Build()
		{
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				t[i] = c;
			}
			return t;
		}

		/// <summary>The running CRC after one more byte.</summary>
		public static uint n(uint crc, byte value)
		{
			return table[(crc ^ value) & 0xFF] ^ (crc >> 8);
		}
	}
}
