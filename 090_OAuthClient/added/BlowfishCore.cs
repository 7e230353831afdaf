using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Blowfish under the names the transforms call: d keys, c enciphers a block of 8 bytes in place, E deciphers it
	/// (EvdeFen.Sql's BlowfishEngines, over BouncyCastle's BlowfishEngine).
	/// </summary>
	internal static class BlowfishCore
	{
		public static void d(byte[] key, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3) => BlowfishEngines.Key(key, p);

		public static void c(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3) => BlowfishEngines.Encipher(block, p);

		public static void E(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3) => BlowfishEngines.Decipher(block, p);
	}
}
