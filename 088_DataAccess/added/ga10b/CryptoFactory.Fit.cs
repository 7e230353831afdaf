using System;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		/// <summary>
		/// A big-endian number in exactly length bytes, as the Diffie-Hellman key blobs take prime, generator and keys
		/// (DiffieHellmanKeys): a shorter value gets leading zeros, a longer one (BigNumber.k's sign byte) loses its
		/// leading bytes.
		/// </summary>
		public static byte[] LY(int length, byte[] value)
		{
			byte[] result = new byte[length];
			int count = Math.Min(length, value.Length);
			Array.Copy(value, value.Length - count, result, length - count, count);
			return result;
		}
	}
}
