global using EccKey = DataAccess.SshKeyBlob;

using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math.EC.Rfc7748;
using Org.BouncyCastle.Math.EC.Rfc8032;

namespace DataAccess
{
	/// <summary>
	/// An elliptic-curve key, which no part holds; CryptoService's EdDSA calls name it EccKey (one type, a global using
	/// alias: PublicKeyEncryptedSessionPacket passes an SshKeyBlob to InitializeEdDsa(EccKey) and gets one from CreateEdDsa).
	/// bmw is the curve by ProtectedKeyImporter's and OpenPgpUtil's codes (0 P-256, 1 P-384, 2 P-521, 3 Ed25519, 4 Ed448,
	/// 5 Curve25519, 6 Curve448, 7 secp160k1, 8 secp192k1, 9 secp224k1, 10 secp256k1, 14/16/17 brainpoolP256r1/P384r1/P512r1);
	/// Edwards and Montgomery keys are raw bytes (bmu public, bmv secret), the others a point (f X, L Y) and a scalar (m),
	/// as CopyEcc copies them.
	/// </summary>
	internal sealed class SshKeyBlob
	{
		public int bmw;
		public byte[] bmu;
		public byte[] bmv;
		public byte[] f;
		public byte[] L;
		public byte[] m;

		// An EdDSA curve (Ed25519, Ed448): OpenPgpUtil signs and verifies the message itself for these, SecretKeyPacket
		// gives them algorithm 22.
		public bool CC() { return bmw == 3 || bmw == 4; }

		// A Montgomery curve (Curve25519, Curve448): ECDH's keys whose point is the raw u (PublicKeyEncryptedSessionPacket,
		// SecretKeyPacket's algorithm 18).
		public bool n() { return bmw == 5 || bmw == 6; }

		// The 25519 curves, whose OpenPGP point carries the 0x40 prefix (PublicKeyPacket strips it under Cy alone), and the
		// 448 curves; with Cy they are the raw-byte keys (CopyEcc, LoadEccPoint).
		public bool Cy() { return bmw == 3 || bmw == 5; }

		public bool Ci() { return bmw == 4 || bmw == 6; }

		// Whether the key holds its secret: PortableCoreLib and SshTransport sign with the store's key handle when not.
		public bool R()
		{
			return (Cy() || Ci()) ? bmv != null && bmv.Length > 0 : m != null && m.Length > 0;
		}

		// The size in bytes of a coordinate, or of a raw key (LoadEccPoint: a prefixed point is one byte longer).
		public int x()
		{
			switch (bmw)
			{
				case 3: return Ed25519.PublicKeySize;
				case 4: return Ed448.PublicKeySize;
				case 5: return X25519.PointSize;
				case 6: return X448.PointSize;
				default: return (Curve().Curve.FieldSize + 7) / 8;
			}
		}

		// The curve's OID (DataAccess_ASN1's ECPrivateKey after id-ecPublicKey; SoapSecurityProcessor's urn:oid).
		public string w()
		{
			switch (bmw)
			{
				case 3: return "1.3.101.112";
				case 4: return "1.3.101.113";
				case 5: return "1.3.101.110";
				case 6: return "1.3.101.111";
				default: return ECNamedCurveTable.GetOid(CurveName()).Id;
			}
		}

		// The curve of an algorithm OID (PfxCertificateStore reads a PKCS#8 key's algorithm, 1.3.101.112 or 1.3.101.113, this way before its secret).
		public void l(string oid)
		{
			for (int code = 0; code <= 17; code++)
			{
				SshKeyBlob probe = new SshKeyBlob { bmw = code };
				if (probe.Known() && probe.w() == oid)
				{
					bmw = code;
					return;
				}
			}
			throw new CryptographicException("Unsupported curve: " + oid);
		}

		// The public key from the secret (PfxCertificateStore writes bmu after it sets bmv).
		public void J()
		{
			switch (bmw)
			{
				case 3: bmu = new byte[Ed25519.PublicKeySize]; Ed25519.GeneratePublicKey(bmv, 0, bmu, 0); break;
				case 4: bmu = new byte[Ed448.PublicKeySize]; Ed448.GeneratePublicKey(bmv, 0, bmu, 0); break;
				case 5: bmu = new byte[X25519.PointSize]; X25519.GeneratePublicKey(bmv, 0, bmu, 0); break;
				case 6: bmu = new byte[X448.PointSize]; X448.GeneratePublicKey(bmv, 0, bmu, 0); break;
				default:
					Org.BouncyCastle.Math.EC.ECPoint q = Curve().G.Multiply(new Org.BouncyCastle.Math.BigInteger(1, m)).Normalize();
					f = yj(q.AffineXCoord.GetEncoded(), x());
					L = yj(q.AffineYCoord.GetEncoded(), x());
					break;
			}
		}

		// The point as SEC 1 2.3.3 encodes it: 04 X Y, or 02/03 X compressed.
		public byte[] R(bool compressed)
		{
			int size = x();
			byte[] xs = yj(f, size);
			if (compressed)
			{
				byte[] result = new byte[1 + size];
				result[0] = (byte)((L[L.Length - 1] & 1) == 0 ? 2 : 3);
				Array.Copy(xs, 0, result, 1, size);
				return result;
			}
			byte[] point = new byte[1 + 2 * size];
			point[0] = 4;
			Array.Copy(xs, 0, point, 1, size);
			Array.Copy(yj(L, size), 0, point, 1 + size, size);
			return point;
		}

		// An encoded point into f and L (PublicKeyPacket, PublicKeyEncryptedSessionPacket, LoadEccPoint).
		public void n(byte[] point)
		{
			Org.BouncyCastle.Math.EC.ECPoint q = Curve().Curve.DecodePoint(point).Normalize();
			f = yj(q.AffineXCoord.GetEncoded(), x());
			L = yj(q.AffineYCoord.GetEncoded(), x());
		}

		// The secret wiped once the provider is done with it (ManagedEdDsaProvider.FinishKey, FinishOperation's release).
		public void C()
		{
			if (bmv != null)
			{
				Array.Clear(bmv, 0, bmv.Length);
			}
			if (m != null)
			{
				Array.Clear(m, 0, m.Length);
			}
		}

		// A big-endian number as exactly size bytes: leading zeros dropped or added (CertificateHandle sizes X and Y by x()).
		public static byte[] yj(byte[] value, int size)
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

		internal SshKeyBlob Copy()
		{
			SshKeyBlob copy = (SshKeyBlob)MemberwiseClone();
			copy.bmu = StringUtil2.n(bmu);
			copy.bmv = StringUtil2.n(bmv);
			copy.f = StringUtil2.n(f);
			copy.L = StringUtil2.n(L);
			copy.m = StringUtil2.n(m);
			return copy;
		}

		internal X9ECParameters Curve()
		{
			return ECNamedCurveTable.GetByName(CurveName());
		}

		private bool Known()
		{
			return (bmw >= 0 && bmw <= 10) || bmw == 14 || bmw == 16 || bmw == 17;
		}

		private string CurveName()
		{
			switch (bmw)
			{
				case 0: return "secp256r1";
				case 1: return "secp384r1";
				case 2: return "secp521r1";
				case 7: return "secp160k1";
				case 8: return "secp192k1";
				case 9: return "secp224k1";
				case 10: return "secp256k1";
				case 14: return "brainpoolP256r1";
				case 16: return "brainpoolP384r1";
				case 17: return "brainpoolP512r1";
				default: throw new CryptographicException("Unsupported curve: " + bmw);
			}
		}
	}
}
