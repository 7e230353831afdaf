using System.Security.Cryptography;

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
		public static byte[] ComputeHash(string algorithm, byte[] data)
		{
			switch ((algorithm ?? "").Replace("-", "").ToUpperInvariant())
			{
			case "SHA1":
				return SHA1.HashData(data);
			case "SHA256":
				return SHA256.HashData(data);
			case "SHA384":
				return SHA384.HashData(data);
			case "SHA512":
				return SHA512.HashData(data);
			case "MD5":
				return MD5.HashData(data);
			default:
				throw new ProviderException("hash", "Unknown digest algorithm: " + algorithm);
			}
		}
	}
}
