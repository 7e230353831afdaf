namespace SqlFunctions
{
	/// <summary>
	/// The crypto layer's factory of algorithms by name. Written so far: the size of a hash and random bytes.
	/// </summary>
	internal static partial class AlgorithmFactory
	{
		/// <summary>The size in bits of the digest of a hash algorithm by name (SHA256, HMACSHA256, sha3_256, ...).</summary>
		public static int GetHashSize(string algorithm)
		{
			string name = algorithm.ToUpperInvariant().Replace("-", "").Replace("_", "");
			if (name.StartsWith("HMAC"))
			{
				name = name.Substring(4);
			}
			switch (name)
			{
				case "MD2":
				case "MD4":
				case "MD5":
					return 128;
				case "SHA1":
				case "RIPEMD160":
					return 160;
				case "SHA224":
				case "SHA3224":
				case "SHA512/224":
					return 224;
				case "SHA256":
				case "SHA3256":
				case "SHA512/256":
					return 256;
				case "MD5SHA1":
					return 288;
				case "SHA384":
				case "SHA3384":
					return 384;
				case "SHA512":
				case "SHA3512":
					return 512;
			}
			throw new CngException(1005, "Hash algorithm " + algorithm + " is not supported.");
		}

		/// <summary>Fills count bytes of a buffer from offset with cryptographically strong random bytes (ISO 10126 padding).</summary>
		public static void FillRandom(byte[] buffer, int offset, int count)
		{
			System.Security.Cryptography.RandomNumberGenerator.Fill(new System.Span<byte>(buffer, offset, count));
		}
	}
}
