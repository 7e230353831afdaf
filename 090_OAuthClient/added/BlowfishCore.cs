using System.Runtime.CompilerServices;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace OAuthClient
{
	/// <summary>
	/// Blowfish under the names the transforms call (BlowfishEncryptor, BlowfishDecryptor; after 087's EF), handed to
	/// BouncyCastle's BlowfishEngine: d keys an engine each way for the transform whose subkey array is p (the engines hold
	/// the subkeys and S-boxes), c enciphers a block of 8 bytes in place, E deciphers it.
	/// </summary>
	internal static class BlowfishCore
	{
		private static readonly ConditionalWeakTable<uint[], BlowfishEngine[]> engines = new ConditionalWeakTable<uint[], BlowfishEngine[]>();

		public static void d(byte[] key, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			BlowfishEngine encrypting = new BlowfishEngine(), decrypting = new BlowfishEngine();
			encrypting.Init(true, new KeyParameter(key));
			decrypting.Init(false, new KeyParameter(key));
			engines.AddOrUpdate(p, new[] { encrypting, decrypting });
		}

		public static void c(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			engines.TryGetValue(p, out BlowfishEngine[] pair);
			pair[0].ProcessBlock(block, 0, block, 0);
		}

		public static void E(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			engines.TryGetValue(p, out BlowfishEngine[] pair);
			pair[1].ProcessBlock(block, 0, block, 0);
		}
	}
}
