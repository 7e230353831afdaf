namespace SqlFunctions
{
	/// <summary>
	/// The crypto layer's factory of algorithms by name: the size of a hash, random bytes, the RSA parameters' lengths and an algorithm's key size.
	/// </summary>
	internal static partial class AlgorithmFactory
	{
		/// <summary>The size in bits of the digest of a hash algorithm by name (the SHA kinds that BCryptHmac opens).</summary>
		public static int GetHashSize(string algorithm)
		{
			switch (algorithm)
			{
				case "SHA1":
					return 160;
				case "SHA256":
					return 256;
				case "SHA384":
					return 384;
				case "SHA512":
					return 512;
			}
			throw new CngException(1005, "Hash algorithm " + algorithm + " is not supported.");
		}

		/// <summary>Fills count bytes of a buffer from offset with cryptographically strong random bytes (ISO 10126 padding).</summary>
		public static void FillRandom(byte[] buffer, int offset, int count)
		{
			System.Security.Cryptography.RandomNumberGenerator.Fill(new System.Span<byte>(buffer, offset, count));
		}
	
		/// <summary>
		/// Brings RSA parameters read from a key to the lengths that RSA.ImportParameters asks for: the modulus without
		/// the leading zero byte of its DER form, D as long as the modulus, P, Q, DP, DQ and InverseQ half as long
		/// (zero bytes in front). Components left unset stay unset.
		/// </summary>
		public static void RW(ref System.Security.Cryptography.RSAParameters parameters)
		{
			if (parameters.Modulus == null)
			{
				return;
			}
			int start = 0;
			while (start < parameters.Modulus.Length - 1 && parameters.Modulus[start] == 0)
			{
				start++;
			}
			if (start > 0)
			{
				parameters.Modulus = ByteCodec.CopyRange(parameters.Modulus, start, parameters.Modulus.Length - start);
			}
			int size = parameters.Modulus.Length;
			int half = (size + 1) / 2;
			parameters.D = PadLeft(parameters.D, size);
			parameters.P = PadLeft(parameters.P, half);
			parameters.Q = PadLeft(parameters.Q, half);
			parameters.DP = PadLeft(parameters.DP, half);
			parameters.DQ = PadLeft(parameters.DQ, half);
			parameters.InverseQ = PadLeft(parameters.InverseQ, half);
		}

		/// <summary>A big-endian number at the given length: zero bytes put in front, or leading zero bytes dropped.</summary>
		private static byte[] PadLeft(byte[] value, int size)
		{
			if (value == null || value.Length == size)
			{
				return value;
			}
			byte[] result = new byte[size];
			if (value.Length < size)
			{
				System.Array.Copy(value, 0, result, size - value.Length, value.Length);
			}
			else
			{
				System.Array.Copy(value, value.Length - size, result, 0, size);
			}
			return result;
		}
	
		/// <summary>The key size in bits of an asymmetric algorithm.</summary>
		public static int GetKeySize(System.Security.Cryptography.AsymmetricAlgorithm algorithm)
		{
			try
			{
				return algorithm.KeySize;
			}
			catch (System.Security.Cryptography.CryptographicException e)
			{
				throw new AlgorithmException(e.Message, e);
			}
		}
	}
}
