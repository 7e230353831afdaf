using System;
using System.Security.Cryptography;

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

		/// <summary>
		/// DSA parameters brought to the lengths of the CNG key blob that NativeDsaAlgorithm builds from them ("normalized
		/// before their lengths decide the blob layout"): the blob holds G and Y in as many bytes as P, and X in as many as
		/// Q, so a shorter G, Y or X (a big-endian number read without its leading zeros) gets leading zeros.
		/// </summary>
		public static void LN(ref DSAParameters parameters)
		{
			if (parameters.P == null)
			{
				return;
			}
			int keyLength = parameters.P.Length;
			if (parameters.G != null && parameters.G.Length < keyLength)
			{
				parameters.G = LY(keyLength, parameters.G);
			}
			if (parameters.Y != null && parameters.Y.Length < keyLength)
			{
				parameters.Y = LY(keyLength, parameters.Y);
			}
			if (parameters.X != null && parameters.X.Length != 0 && parameters.Q != null && parameters.X.Length < parameters.Q.Length)
			{
				parameters.X = LY(parameters.Q.Length, parameters.X);
			}
		}
	}
}
