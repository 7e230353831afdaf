using System.Security.Cryptography;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		/// <summary>A hash by name, "MD5SHA1" the TLS 1.0/1.1 handshake hash (PortableCoreLib's hash index 0), else as i names them.</summary>
		public static HashAlgorithm Lf(string name) { return name.ToUpperInvariant() == "MD5SHA1" ? new Md5Sha1Hash() : i(name); }
	}

	/// <summary>MD5 and SHA-1 of the same data side by side, 36 bytes (RFC 2246 7.4.3's signed hash), as CryptoFactory.Lf("MD5SHA1") gives it.</summary>
	internal sealed class Md5Sha1Hash : HashAlgorithm
	{
		private readonly IncrementalHash md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
		private readonly IncrementalHash sha1 = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);

		public Md5Sha1Hash() { HashSizeValue = 288; }

		public override void Initialize() { }

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			md5.AppendData(array, ibStart, cbSize);
			sha1.AppendData(array, ibStart, cbSize);
		}

		protected override byte[] HashFinal()
		{
			byte[] result = new byte[36];
			md5.GetHashAndReset().CopyTo(result, 0);
			sha1.GetHashAndReset().CopyTo(result, 16);
			return result;
		}
	}
}
