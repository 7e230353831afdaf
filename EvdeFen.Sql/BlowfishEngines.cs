using System.Runtime.CompilerServices;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The Blowfish of the drivers' transforms (087, 089, 090), handed to BouncyCastle's BlowfishEngine: Key keys an engine
	/// each way for the transform whose P-array is p (the engines hold the subkeys and S-boxes), Encipher and Decipher run
	/// on a block of 8 bytes in place.
	/// </summary>
	public static class BlowfishEngines
	{
		private static readonly ConditionalWeakTable<uint[], BlowfishEngine[]> engines = new ConditionalWeakTable<uint[], BlowfishEngine[]>();

		public static void Key(byte[] key, uint[] p)
		{
			BlowfishEngine encrypting = new BlowfishEngine(), decrypting = new BlowfishEngine();
			encrypting.Init(true, new KeyParameter(key));
			decrypting.Init(false, new KeyParameter(key));
			engines.AddOrUpdate(p, new[] { encrypting, decrypting });
		}

		public static void Encipher(byte[] block, uint[] p)
		{
			engines.TryGetValue(p, out BlowfishEngine[] pair);
			pair[0].ProcessBlock(block, 0, block, 0);
		}

		public static void Decipher(byte[] block, uint[] p)
		{
			engines.TryGetValue(p, out BlowfishEngine[] pair);
			pair[1].ProcessBlock(block, 0, block, 0);
		}
	}
}
