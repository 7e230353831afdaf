namespace DataAccess
{
	/// <summary>
	/// The digests of the driver's helpers by their names: ComputeHash gives the digest of bytes under a name such as
	/// "SHA-256" (PkceHelper's S256 code challenge, RFC 7636). V and D, the hider of the embedded client ids, secrets and
	/// keys, have their called signatures only: CryptoHashing.Hider.cs.
	/// </summary>
	internal static partial class CryptoHashing
	{
		public static byte[] ComputeHash(string algorithm, byte[] data) { return CryptoFactory.Le(algorithm, data); }
	}
}
