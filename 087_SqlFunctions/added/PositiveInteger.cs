using System.Numerics;

namespace SqlFunctions
{
	/// <summary>The key material of the signature algorithms (RSA and DSA parameters) that KeyPairBase, TwoPartKey and RsaPrivateKeyParams hold.</summary>
	internal abstract class KeyParameters
	{
	}

	/// <summary>A non-negative big integer of key material, read from its big-endian bytes.</summary>
	internal sealed class PositiveInteger
	{
		private readonly BigInteger value;

		/// <summary>sign 1 (or 0 for zero) and the unsigned big-endian magnitude.</summary>
		public PositiveInteger(int sign, byte[] magnitude)
		{
			value = sign == 0 || magnitude == null ? BigInteger.Zero : new BigInteger(magnitude, true, true);
		}

		/// <summary>The number of significant bits (a 1024-bit modulus gives 1024).</summary>
		public int H()
		{
			return (int)value.GetBitLength();
		}

		/// <summary>The value as unsigned big-endian bytes.</summary>
		public byte[] e()
		{
			return value.ToByteArray(true, true);
		}
	}
}
