namespace DataAccess
{
	/// <summary>Computes an Adler-32 checksum.</summary>
	internal sealed class Adler32Checksum : ChecksumBase
	{
		/// <summary>This is the a variable used in the algorithm.</summary>
		internal int SumA;
		/// <summary>This is the b variable used in the algorithm.</summary>
		internal int SumB;
		/// <summary>This is the modulo variable used in the algorithm.</summary>
		internal int Modulus = 65521;

		/// <summary>Initialises a new instance of the Adler32Checksum class.</summary>
		public Adler32Checksum()
		{
			SumA = 1;
			SumB = 0;
		}

		/// <summary>
		/// Updates the checksum with the given bytes.
		/// </summary>
		/// <param name="buffer">Source.</param>
		/// <param name="offset">Start position to start in Source.</param>
		/// <param name="count">Number of values in Source to Include.</param>
		public void Update(byte[] buffer, int offset, int count)
		{
			for (int index = offset; index < offset + count; index++)
			{
				SumA = (SumA + (buffer[index] & 0xFF)) % Modulus;
				SumB = (SumB + SumA) % Modulus;
			}
		}

		/// <summary>Returns a value representing the current state of the checksum.</summary>
		/// <returns>Value representing the current state of the checksum.</returns>
		public long GetValue()
		{
			// Example: for the single byte 0x61, SumA is 0x62 and SumB is 0x62, giving 0x00620062.
			return ((long)SumB << 16) + SumA;
		}

		/// <summary>
		/// Gets the checksum as four big-endian bytes.
		/// </summary>
		/// <returns>The checksum bytes.</returns>
		public byte[] GetBytes()
		{
			long value = GetValue();
			byte[] result = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				// Puts the most significant byte first, so the value 0x00620062 becomes 00 62 00
				// 62.
				result[i] = (byte)(value >> 24 - 8 * i & 0xFF);
			}
			return result;
		}
	}
}
