using System.Security.Cryptography;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		/// <summary>Sets a cipher's padding (PfxCertificateStore, CmsDecryptor and TransferClient set PKCS7 or none with it next to Y, the mode).</summary>
		public static void g(SymmetricAlgorithm algorithm, PaddingMode padding) { algorithm.Padding = padding; }

		/// <summary>Sets a cipher's key size in bits (PfxCertificateStore's RC2-40/128, TransferClient's RC2 128, RC4 2048, 3DES 192).</summary>
		public static void M(SymmetricAlgorithm algorithm, int bits) { algorithm.KeySize = bits; }
	}
}
