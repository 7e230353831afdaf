namespace DataAccess
{
	/// <summary>
	/// The digests of the driver's helpers by their names: ComputeHash gives the digest of bytes under a name such as
	/// "SHA-256" (PkceHelper's S256 code challenge, RFC 7636). V and D, which DataAccess.5.cs, ParserFCe,
	/// FileUtilitiesOptions and OAuthRedirectHandler call to decrypt the driver's embedded client ids, secrets and keys,
	/// are not written: they would decode what the code hides, and no caller or twin shows their algorithm or key.
	/// </summary>
	internal static class CryptoHashing
	{
		public static byte[] ComputeHash(string algorithm, byte[] data) { return CryptoFactory.Le(algorithm, data); }
	}
}
