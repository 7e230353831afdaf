using System.Numerics;
using System.Security.Cryptography;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		/// <summary>
		/// RSA parameters made whole for RSA.ImportParameters, the RSA twin of LN: SecretKeyPacket hands it a GnuPG key's n, e, d,
		/// p, q and u (ProtectedKeyImporter sets no DP or DQ, and its u is OpenPGP's p^-1 mod q), C7x's signer a certificate's or
		/// its own parts; with D, P and Q, DP = D mod (P - 1), DQ = D mod (Q - 1) and InverseQ = Q^-1 mod P are derived, and D
		/// takes the modulus' length, the CRT values half of it (leading zeros). Public parameters stay as they are.
		/// </summary>
		public static void Lg(ref RSAParameters parameters)
		{
			if (parameters.Modulus == null || parameters.D == null || parameters.D.Length == 0 || parameters.P == null || parameters.Q == null)
			{
				return;
			}
			BigInteger d = new BigInteger(parameters.D, true, true);
			BigInteger p = new BigInteger(parameters.P, true, true);
			BigInteger q = new BigInteger(parameters.Q, true, true);
			int length = parameters.Modulus.Length;
			int half = (length + 1) / 2;
			parameters.D = LY(length, parameters.D);
			parameters.DP = LY(half, (d % (p - 1)).ToByteArray(true, true));
			parameters.DQ = LY(half, (d % (q - 1)).ToByteArray(true, true));
			parameters.InverseQ = LY(half, new BigNumber(1, parameters.Q).U(new BigNumber(1, parameters.P)).k());
			parameters.P = LY(half, parameters.P);
			parameters.Q = LY(half, parameters.Q);
		}
	}
}
