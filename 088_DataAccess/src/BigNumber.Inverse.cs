using System.Numerics;

namespace DataAccess
{
	internal partial class BigNumber
	{
		/// <summary>
		/// The inverse of this integer modulo the modulus (0 to modulus - 1), ArithmeticException when there is none: SecretKeyPacket's
		/// ComputeCoefficient derives OpenPGP's RSA u (p^-1 mod q) with it.
		/// </summary>
		public BigNumber U(BigNumber modulus)
		{
			BigInteger m = modulus.WholeDigits();
			BigInteger r0 = m, r1 = ((WholeDigits() % m) + m) % m, t0 = 0, t1 = 1;
			while (r1 != 0)
			{
				BigInteger q = r0 / r1;
				(r0, r1) = (r1, r0 - q * r1);
				(t0, t1) = (t1, t0 - q * t1);
			}
			if (r0 != 1)
			{
				throw new System.ArithmeticException("BigInteger not invertible.");
			}
			return new BigNumber(t0 < 0 ? t0 + m : t0, 0);
		}
	}
}
