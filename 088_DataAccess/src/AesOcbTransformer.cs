using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Engines;

namespace DataAccess
{
	// ProtectedKeyImporter's AES-OCB key decryption (CryptoFactory.a("aes-ocb")): AesGcmTransformer on BouncyCastle's OCB mode
	internal sealed class AesOcbTransformer : AesGcmTransformer
	{
		protected override IAeadCipher CreateAead() { return new OcbBlockCipher(AesUtilities.CreateEngine(), AesUtilities.CreateEngine()); }
	}

	internal partial class AesGcmTransformer
	{
		// ProtectedKeyImporter's tag size in bits (SetTagSize)
		public void U(int bits) { SetTagSize(bits); }
	}
}
