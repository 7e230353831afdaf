using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Blowfish as the transforms call it: ExpandKey keys, Encipher enciphers a block of 8 bytes in place, Decipher deciphers it
	/// (EvdeFen.Sql's BlowfishEngines, over BouncyCastle's BlowfishEngine).
	/// </summary>
	internal static class BlowfishCore
	{
		public static void ExpandKey(byte[] key, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3) => BlowfishEngines.Key(key, p);

		public static void Encipher(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3) => BlowfishEngines.Encipher(block, p);

		public static void Decipher(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3) => BlowfishEngines.Decipher(block, p);
	}
}
