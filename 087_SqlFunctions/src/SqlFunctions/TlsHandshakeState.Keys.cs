global using RsaKeyBase = SqlFunctions.KeyPairBase;
global using RsaPrivateKey = SqlFunctions.RsaPrivateKeyParams;
global using RsaPublicKey = SqlFunctions.TwoPartKey;

using System;
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography;

namespace SqlFunctions
{
	// The key classes TlsHandshakeState reads a certificate's keys by (088's HandshakeContext reads RsaPrivateKey, RsaCrtKey and
	// RsaKey at the same places): RsaKeyBase is KeyPairBase (modulus, private exponent), RsaPrivateKey is RsaPrivateKeyParams
	// (the CRT form over it) and RsaPublicKey is TwoPartKey (modulus, public exponent); nothing else constructs them.
	internal partial class KeyPairBase
	{
		// 088's RsaPrivateKey.eG: the modulus
		public PositiveInteger KN() { return GetFirstKey(); }

		// 088's RsaPrivateKey.em: the private exponent
		public PositiveInteger KB() { return GetSecondKey(); }
	}

	internal sealed partial class RsaPrivateKeyParams
	{
		// 088's RsaCrtKey.eF: the public exponent
		public PositiveInteger Kg() { return GetExponent(); }

		// 088's RsaCrtKey.eA: P
		public PositiveInteger KI() { return GetPrime1(); }

		// 088's RsaCrtKey.eP: Q
		public PositiveInteger Kq() { return GetPrime2(); }

		// 088's RsaCrtKey.ed: DP
		public PositiveInteger KW() { return GetExponent1(); }

		// 088's RsaCrtKey.eZ: DQ
		public PositiveInteger Ko() { return GetExponent2(); }

		// 088's RsaCrtKey.uO: the coefficient (InverseQ)
		public PositiveInteger Kl() { return GetFirstKey(); }
	}

	internal sealed partial class TwoPartKey
	{
		// 088's RsaKey.eG: the modulus
		public PositiveInteger KN() { return GetPrimary(); }

		// 088's RsaKey.eI: the public exponent
		public PositiveInteger KU() { return GetSecondary(); }
	}

	/// <summary>DSA domain parameters, like 088's DsaParameterSet (uX p, uy g, uN q).</summary>
	internal sealed class DsaParameters : KeyParameters
	{
		private readonly PositiveInteger p;
		private readonly PositiveInteger q;
		private readonly PositiveInteger g;

		public DsaParameters(PositiveInteger p, PositiveInteger q, PositiveInteger g)
		{
			this.p = p;
			this.q = q;
			this.g = g;
		}

		// 088's DsaParameterSet.uX
		public PositiveInteger KE() { return p; }

		// 088's DsaParameterSet.uy
		public PositiveInteger KA() { return g; }

		// 088's DsaParameterSet.uN
		public PositiveInteger KV() { return q; }
	}

	/// <summary>A DSA public key, like 088's DsaKey (uK y, ut the parameters).</summary>
	internal sealed class DsaPublicKey : KeyParameters
	{
		private readonly PositiveInteger y;
		private readonly DsaParameters parameters;

		public DsaPublicKey(PositiveInteger y, DsaParameters parameters)
		{
			this.y = y;
			this.parameters = parameters;
		}

		// 088's DsaKey.uK
		public PositiveInteger DJ() { return y; }

		// 088's DsaKey.ut
		public DsaParameters KZ() { return parameters; }
	}

	/// <summary>A DSA private key, like 088's DsaPrivateKey (uB x, ut the parameters).</summary>
	internal sealed class DsaPrivateKey : KeyParameters
	{
		private readonly PositiveInteger x;
		private readonly DsaParameters parameters;

		public DsaPrivateKey(PositiveInteger x, DsaParameters parameters)
		{
			this.x = x;
			this.parameters = parameters;
		}

		// 088's DsaPrivateKey.uB
		public PositiveInteger DR() { return x; }

		// 088's DsaPrivateKey.ut
		public DsaParameters KZ() { return parameters; }
	}

	/// <summary>An elliptic-curve key (ECDSA's curve, point and scalar), like 088's SshKeyBlob as its CryptoFactory signs with it.</summary>
	internal sealed partial class EccKeyData
	{
		public ECParameters Parameters;
	}

	internal sealed partial class Certificate
	{
		// 088's CertificateHandle.AZ: the key type (1 RSA, 2 DSA, 3 ECDSA, 4 EdDSA); this certificate holds an RSA key
		public int HV() { return 1; }

		// 088's CertificateHandle.GetKeyObject: the public key
		public object HT()
		{
			RSAParameters parameters = this.key.ExportParameters(false);
			return new TwoPartKey(new PositiveInteger(1, parameters.Modulus), new PositiveInteger(1, parameters.Exponent));
		}

		// 088's CertificateHandle.GetPublicKeyInfo: the private key, in its CRT form
		public object Hg()
		{
			RSAParameters p = this.key.ExportParameters(true);
			return new RsaPrivateKeyParams(Big(p.Modulus), Big(p.Exponent), Big(p.D), Big(p.P), Big(p.Q), Big(p.DP), Big(p.DQ), Big(p.InverseQ));
		}

		private static PositiveInteger Big(byte[] value) { return value == null ? null : new PositiveInteger(1, value); }
	}

	internal static partial class CertificateFactory
	{
		// 088's CertificateHelper.x: the certificate's EdDSA key (a Certificate holds an RSA key only)
		public static object a(Certificate certificate) { throw new CngException(278, "No EdDSA Key Available"); }

		// 088's CertificateHelper.p: the certificate's ECDSA key (a Certificate holds an RSA key only)
		public static object w(Certificate certificate) { throw new CngException(278, "No ECDSA Key Available"); }
	}

	internal sealed partial class ParameterSet2
	{
		// 088's ByteBuilder.f: one byte
		public void m(byte value) { Append(new byte[] { value }); }

		// 088's ByteBuilder.C: bytes
		public void k(byte[] bytes) { Append(bytes); }

		// 088's ByteBuilder.g: the bytes written
		public byte[] e()
		{
			byte[] result = new byte[GetLength()];
			Buffer.BlockCopy(GetBuffer(), 0, result, 0, result.Length);
			return result;
		}
	}

	// TlsHandshakeState's signatures and RSA encryption, like 088's CryptoFactory and CryptoService: the data
	// signed or verified is a hash TlsHandshakeState already took; RSA under TLS 1.0/1.1 signs MD5+SHA-1 without a DigestInfo.
	internal static partial class AlgorithmFactory
	{
		// 088's CryptoFactory.Lf: a hash by name, MD5SHA1 too
		public static HashAlgorithm RR(string name) { return CreateHashAlgorithm(name.ToLowerInvariant(), 1); }

		// 088's CryptoFactory.i: a hash by name
		public static HashAlgorithm Rj(string name) { return CreateHash(name); }

		// 088's CryptoFactory.S: a fresh key of the given size
		public static void z(AsymmetricAlgorithm algorithm, int bits)
		{
			if (algorithm is RSA rsa)
			{
				using (RSA fresh = RSA.Create(bits)) rsa.ImportParameters(fresh.ExportParameters(true));
				return;
			}
			algorithm.KeySize = bits;
		}

		// 088's CryptoFactory.a: the key's parameters
		public static object xn(AsymmetricAlgorithm algorithm, bool includePrivate)
		{
			if (algorithm is DSA dsa) return dsa.ExportParameters(includePrivate);
			return ((RSA)algorithm).ExportParameters(includePrivate);
		}

		// 088's CryptoFactory.V(RSAParameters): encryption with the public key (the client's premaster secret)
		public static byte[] H(RSAParameters key, byte[] data, bool oaep)
		{
			using (RSA rsa = RSA.Create(key)) return rsa.Encrypt(data, oaep ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
		}

		// 088's CryptoFactory.E(RSAParameters): decryption with the private key (the server opens the premaster secret)
		public static byte[] O(RSAParameters key, byte[] data, bool oaep)
		{
			using (RSA rsa = RSA.Create(key)) return rsa.Decrypt(data, oaep ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
		}

		// 088's CryptoService.RsaVerifyWithPadding: an RSA signature of a hash, PKCS#1 v1.5 or PSS (.NET's PSS: MGF1 over the hash, salt as long)
		public static bool X(RSAParameters key, byte[] signature, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength)
		{
			if (IsMd5Sha1(hashName))
			{
				return RawRsa(key.Exponent, key.Modulus, signature).AsSpan().SequenceEqual(Pkcs1Type1(hash, key.Modulus.Length));
			}
			using (RSA rsa = RSA.Create(key)) return rsa.VerifyHash(hash, signature, new HashAlgorithmName(hashName), usePss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
		}

		// 088's CryptoService.RsaSignWithPadding: an RSA signature of a hash
		public static byte[] G(RSAParameters key, byte[] hash, string hashName, bool usePss)
		{
			if (IsMd5Sha1(hashName))
			{
				return RawRsa(key.D, key.Modulus, Pkcs1Type1(hash, key.Modulus.Length));
			}
			using (RSA rsa = RSA.Create(key)) return rsa.SignHash(hash, new HashAlgorithmName(hashName), usePss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
		}

		// 088's CryptoFactory.E(DSAParameters): a DER DSA signature of a hash
		public static bool s(DSAParameters key, byte[] signature, byte[] hash, string hashName)
		{
			using (DSA dsa = DSA.Create(key)) return dsa.VerifySignature(hash, signature, DSASignatureFormat.Rfc3279DerSequence);
		}

		// 088's CryptoFactory.E(SshKeyBlob): a DER ECDSA signature of a hash
		public static bool s(EccKeyData key, byte[] signature, byte[] hash, string hashName)
		{
			using (ECDsa ecdsa = ECDsa.Create(key.Parameters)) return ecdsa.VerifyHash(hash, signature, DSASignatureFormat.Rfc3279DerSequence);
		}

		// 088's TlsHandshake.Helpers' CryptoFactory.Y: an ECDSA signature of a hash, DER or r||s
		public static byte[] F(EccKeyData key, byte[] hash, string hashName, bool unused1, string unused2, int unused3, bool der)
		{
			using (ECDsa ecdsa = ECDsa.Create(key.Parameters)) return ecdsa.SignHash(hash, der ? DSASignatureFormat.Rfc3279DerSequence : DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
		}

		// 088's CryptoFactory.U(SshKeyBlob): an EdDSA signature; .NET has no EdDSA, so the algorithm is unsupported here
		public static byte[] s(EccKeyData key, byte[] data, string context) { throw new AlgorithmException("EdDSA is not supported."); }

		// 088's CryptoFactory.V(SshKeyBlob): an EdDSA signature's check, unsupported as s above
		public static bool A(EccKeyData key, byte[] signature, byte[] data, string context) { throw new AlgorithmException("EdDSA is not supported."); }

		// 088's CryptoFactory.q: a raw DSA signature (r||s) of a hash
		public static byte[] r(DSAParameters key, byte[] hash, string hashName)
		{
			using (DSA dsa = DSA.Create(key)) return dsa.CreateSignature(hash, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
		}

		// 088's CryptoFactory.Lw: the DER SEQUENCE of r and s (RFC 3279)
		public static byte[] xq(byte[] r, byte[] s)
		{
			AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
			writer.PushSequence();
			writer.WriteInteger(new BigInteger(r, true, true));
			writer.WriteInteger(new BigInteger(s, true, true));
			writer.PopSequence();
			return writer.Encode();
		}

		private static bool IsMd5Sha1(string hashName) { return string.Equals(hashName, "MD5SHA1", StringComparison.OrdinalIgnoreCase); }

		// EMSA-PKCS1-v1_5 without a DigestInfo (RFC 2246 7.4.3): 00 01 FF..FF 00 hash, as long as the modulus
		private static byte[] Pkcs1Type1(byte[] hash, int length)
		{
			byte[] block = new byte[length];
			block[1] = 1;
			for (int i = 2; i < length - hash.Length - 1; i++) block[i] = 0xFF;
			Buffer.BlockCopy(hash, 0, block, length - hash.Length, hash.Length);
			return block;
		}

		// value^exponent mod modulus, as many bytes as the modulus
		private static byte[] RawRsa(byte[] exponent, byte[] modulus, byte[] value)
		{
			BigInteger result = BigInteger.ModPow(new BigInteger(value, true, true), new BigInteger(exponent, true, true), new BigInteger(modulus, true, true));
			byte[] bytes = result.ToByteArray(true, true);
			byte[] padded = new byte[modulus.Length];
			Buffer.BlockCopy(bytes, 0, padded, padded.Length - bytes.Length, bytes.Length);
			return padded;
		}
	}
}
