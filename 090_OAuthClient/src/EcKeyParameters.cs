using System;
using Org.BouncyCastle.Asn1.X9;

namespace OAuthClient
{
	/// <summary>
	/// An elliptic-curve key of the OpenPGP packets, 088's SshKeyBlob under 090's names: bii the curve (PgpUtilities' ids:
	/// 0 P-256, 1 P-384, 2 P-521, 3 Ed25519, 4 Ed448, 5 Curve25519, 6 Curve448, 10 secp256k1, 14/16/17 brainpool), d the
	/// raw public key of an Edwards or Montgomery curve (T its secret), the point of the others (big X, U Y; C the secret).
	/// </summary>
	internal partial class EcKeyParameters
	{
		public int bii;
		public byte[] d;

		// 088's SshKeyBlob.f and L: the point's X and Y
		public byte[] big;
		public byte[] U;

		// 088's SshKeyBlob.bmv: the raw secret of an Edwards or Montgomery key
		public byte[] T;

		// 088's SshKeyBlob.m: the secret scalar of the other curves
		public byte[] C;

		// 088's SshKeyBlob.CC: an EdDSA curve (Ed25519, Ed448)
		public bool B() { return bii == 3 || bii == 4; }

		// 088's SshKeyBlob.n: a Montgomery curve (Curve25519, Curve448)
		public bool F() { return bii == 5 || bii == 6; }

		// 088's SshKeyBlob.Cy: the 25519 curves, whose OpenPGP point carries the 0x40 prefix
		public bool M() { return bii == 3 || bii == 5; }

		// 088's SshKeyBlob.n(point): an encoded point (04 X Y, or 02/03 X) into X and Y
		public void t(byte[] point)
		{
			X9ECParameters curve = Curve();
			Org.BouncyCastle.Math.EC.ECPoint q = curve.Curve.DecodePoint(point).Normalize();
			int size = (curve.Curve.FieldSize + 7) / 8;
			big = Sized(q.AffineXCoord.GetEncoded(), size);
			U = Sized(q.AffineYCoord.GetEncoded(), size);
		}

		// 088's SshKeyBlob.R(compressed): the point as SEC 1 encodes it
		public byte[] P(bool compressed)
		{
			int size = (Curve().Curve.FieldSize + 7) / 8;
			byte[] x = Sized(big, size);
			if (compressed)
			{
				byte[] result = new byte[1 + size];
				result[0] = (byte)((U[U.Length - 1] & 1) == 0 ? 2 : 3);
				Array.Copy(x, 0, result, 1, size);
				return result;
			}
			byte[] encoded = new byte[1 + 2 * size];
			encoded[0] = 4;
			Array.Copy(x, 0, encoded, 1, size);
			Array.Copy(Sized(U, size), 0, encoded, 1 + size, size);
			return encoded;
		}

		internal X9ECParameters Curve()
		{
			string name;
			switch (bii)
			{
				case 0: name = "secp256r1"; break;
				case 1: name = "secp384r1"; break;
				case 2: name = "secp521r1"; break;
				case 10: name = "secp256k1"; break;
				case 14: name = "brainpoolP256r1"; break;
				case 16: name = "brainpoolP384r1"; break;
				case 17: name = "brainpoolP512r1"; break;
				default: throw new CryptoException(144, "Unknown ecc algorithm: " + bii + ".");
			}
			return ECNamedCurveTable.GetByName(name);
		}

		// 088's SshKeyBlob.yj: a big-endian number as exactly size bytes
		internal static byte[] Sized(byte[] value, int size)
		{
			int start = 0;
			while (start < value.Length - size && value[start] == 0)
			{
				start++;
			}
			byte[] result = new byte[size];
			int length = Math.Min(size, value.Length - start);
			Array.Copy(value, value.Length - length, result, size - length, length);
			return result;
		}
	}
}
