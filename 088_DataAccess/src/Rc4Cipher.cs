using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>RC4 over BouncyCastle's engine: i(data, key) runs the key stream over the data, which both encrypts and decrypts (PfxCertificateStore decrypts pbeWithSHAAnd128BitRC4 and ...40BitRC4 bags with it).</summary>
	internal static class Rc4Cipher
	{
		public static byte[] i(byte[] data, byte[] key)
		{
			RC4Engine engine = new RC4Engine();
			engine.Init(false, new KeyParameter(key));
			byte[] output = new byte[data.Length];
			engine.ProcessBytes(data, 0, data.Length, output, 0);
			return output;
		}
	}
}
