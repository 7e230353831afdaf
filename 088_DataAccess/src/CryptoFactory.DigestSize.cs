namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		/// <summary>
		/// The digest size in bits of a hash or HMAC name as DigestProcessor names them (GetDigestSize divides it by 8 to get
		/// the raw digest's bytes); an HMAC's is its hash's, md5sha1 the 36 bytes of both.
		/// </summary>
		public static int M(string name)
		{
			string hash = name.StartsWith("hmac", System.StringComparison.Ordinal) ? name.Substring(4) : name;
			switch (hash)
			{
				case "md2": case "md4": case "md5": return 128;
				case "sha1": case "ripemd160": return 160;
				case "md5sha1": return 288;
				case "sha224": case "sha512_224": case "sha3_224": return 224;
				case "sha256": case "sha512_256": case "sha3_256": return 256;
				case "sha384": case "sha3_384": return 384;
				case "sha512": case "sha3_512": return 512;
				default: throw new EdiException(101, "Unsupported algorithm");
			}
		}
	}
}
