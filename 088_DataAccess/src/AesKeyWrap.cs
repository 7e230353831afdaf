using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>
	/// AES key wrap (RFC 3394), over BouncyCastle: R wraps and n unwraps count bytes from offset under the key-encryption key, as
	/// PublicKeyEncryptedSessionPacket wraps an ECDH session key (RFC 6637 8) and SoapSecurityProcessor unwraps an agreed key
	/// (an unwrap that fails its check throws, which both callers catch).
	/// </summary>
	internal sealed class AesKeyWrap
	{
		public byte[] R(byte[] kek, byte[] data, int offset, int count)
		{
			AesWrapEngine engine = new AesWrapEngine();
			engine.Init(true, new KeyParameter(kek));
			return engine.Wrap(data, offset, count);
		}

		public byte[] n(byte[] kek, byte[] data, int offset, int count)
		{
			AesWrapEngine engine = new AesWrapEngine();
			engine.Init(false, new KeyParameter(kek));
			return engine.Unwrap(data, offset, count);
		}
	}
}
