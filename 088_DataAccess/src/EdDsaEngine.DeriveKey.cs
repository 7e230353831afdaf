using System.Security.Cryptography;

namespace DataAccess
{
	internal sealed partial class EdDsaEngine
	{
		// 087's CngEccKey.DeriveKey (managed path): the ECDH secret with the peer key through the KDF kdf names (0-3 SHA-1/256/384/512,
		// 6 MD5, 7-11 their HMACs keyed with hmacKey over prepend|secret|append, 12 the TLS 1.2 PRF with label prepend and 64-byte seed
		// append, 99 the raw secret)
		public byte[] D(SshKeyBlob peer, int kdf, byte[] prepend, byte[] append, byte[] hmacKey)
		{
			if (kdf == 12 && (prepend == null || prepend.Length == 0 || append == null || append.Length != 64))
			{
				throw new CryptographicException("TLSLabel must be set and TLSSeed must be 64 bytes long.");
			}
			byte[] secret = Agreement(peer);
			if (kdf == 99)
			{
				return secret;
			}
			if (kdf == 12)
			{
				return PrfAlgorithms.Y(secret, Org.BouncyCastle.Utilities.Arrays.Concatenate(prepend, append), 48);
			}
			HashAlgorithm hash;
			switch (kdf)
			{
				case 1: hash = SHA256.Create(); break;
				case 2: hash = SHA384.Create(); break;
				case 3: hash = SHA512.Create(); break;
				case 6: hash = MD5.Create(); break;
				case 7: hash = new HMACSHA1(hmacKey); break;
				case 8: hash = new HMACSHA256(hmacKey); break;
				case 9: hash = new HMACSHA384(hmacKey); break;
				case 10: hash = new HMACSHA512(hmacKey); break;
				case 11: hash = new HMACMD5(hmacKey); break;
				case 4:
				case 5: throw new CryptographicException("MD2 and MD4 are not supported.");
				default: hash = SHA1.Create(); break;
			}
			using (hash)
			{
				return hash.ComputeHash(Org.BouncyCastle.Utilities.Arrays.ConcatenateAll(prepend, secret, append));
			}
		}
	}
}
