using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace DataAccess
{
	// A TLS key exchange (HandshakeContext's KeyBitsProvider), which TlsHandshake calls (087's twin is out on the
	// same type): finite-field Diffie-Hellman here (RFC 5246 8.1.2 and 7.4.3 for DHE, RFC 8446 4.2.8.1 and RFC 7919's
	// ffdhe groups for TLS 1.3), elliptic curves in EcdhKeyExchange; BouncyCastle does the arithmetic.
	internal class KeyExchange
	{
		protected int groupId;
		private DHParameters parameters;
		private BigInteger p;
		private BigInteger g;
		private AsymmetricCipherKeyPair pair;
		private BigInteger peer;
		private BigInteger agreed;
		protected byte[] secret;

		// an elliptic-curve exchange
		public static KeyExchange J() { return new EcdhKeyExchange(); }

		// a Diffie-Hellman exchange (the server's DHE parameters, TLS 1.3's ffdhe shares)
		public static KeyExchange x() { return new KeyExchange(); }

		// a Diffie-Hellman exchange (the client's side: the server's parameters come in through i and Y)
		public static KeyExchange E() { return new KeyExchange(); }

		// the group: TLS 1.3's ffdhe group id (tls13), else a DHE prime of keySize bits (RFC 3526/2409 MODP); the key pair
		public void Y(bool export, int keySize, bool tls13)
		{
			if (export)
			{
				throw new EdiException(278, "Export Diffie-Hellman keys are not supported");
			}
			if (tls13)
			{
				groupId = keySize;
				parameters = keySize == 256 ? DHStandardGroups.rfc7919_ffdhe2048 : keySize == 257 ? DHStandardGroups.rfc7919_ffdhe3072 : keySize == 258 ? DHStandardGroups.rfc7919_ffdhe4096
					: keySize == 259 ? DHStandardGroups.rfc7919_ffdhe6144 : keySize == 260 ? DHStandardGroups.rfc7919_ffdhe8192 : null;
			}
			else
			{
				parameters = keySize <= 1024 ? DHStandardGroups.rfc2409_1024 : keySize <= 1536 ? DHStandardGroups.rfc3526_1536 : keySize <= 2048 ? DHStandardGroups.rfc3526_2048
					: keySize <= 3072 ? DHStandardGroups.rfc3526_3072 : keySize <= 4096 ? DHStandardGroups.rfc3526_4096 : keySize <= 6144 ? DHStandardGroups.rfc3526_6144 : DHStandardGroups.rfc3526_8192;
			}
			if (parameters == null)
			{
				throw new EdiException(278, "Unsupported Diffie-Hellman group: " + keySize);
			}
			p = parameters.P;
			g = parameters.G;
			Generate();
		}

		// the prime and generator the server sent (ServerKeyExchange's dh_p, dh_g)
		public void i(byte[] prime) { p = new BigInteger(1, prime); }

		public void Y(byte[] generator) { g = new BigInteger(1, generator); }

		// the peer's public value (dh_Ys / dh_Yc / the key share)
		public virtual void uG(byte[] publicKey) { peer = new BigInteger(1, publicKey); }

		// the prime and generator
		public byte[] U() { return p.ToByteArrayUnsigned(); }

		public byte[] i() { return g.ToByteArrayUnsigned(); }

		// the group id (TLS 1.3's key share)
		public int Y() { return groupId; }

		// the key pair, made now unless made before (the client's side, after ServerKeyExchange)
		public virtual void q()
		{
			if (pair == null)
			{
				Generate();
			}
		}

		// the own public value, and the same padded to the prime's length (RFC 8446 4.2.8.1)
		public virtual byte[] LI() { return ((DHPublicKeyParameters)pair.Public).Y.ToByteArrayUnsigned(); }

		public virtual byte[] Lm() { return BigIntegers.AsUnsignedByteArray((p.BitLength + 7) / 8, ((DHPublicKeyParameters)pair.Public).Y); }

		// the shared secret without its leading zeros (TLS 1.2, RFC 5246 8.1.2)
		public virtual byte[] Lj()
		{
			LF();
			return agreed.ToByteArrayUnsigned();
		}

		// computes the shared secret (TLS 1.3: padded to the prime's length, RFC 8446 7.4.1), LG returns it
		public virtual void LF()
		{
			q();
			DHBasicAgreement agreement = new DHBasicAgreement();
			agreement.Init(pair.Private);
			DHParameters group = ((DHPrivateKeyParameters)pair.Private).Parameters;
			agreed = agreement.CalculateAgreement(new DHPublicKeyParameters(peer, group));
			secret = BigIntegers.AsUnsignedByteArray((p.BitLength + 7) / 8, agreed);
		}

		public virtual byte[] LG()
		{
			if (secret == null)
			{
				LF();
			}
			return secret;
		}

		// the key strength in bits
		public virtual int V() { return p == null ? 0 : p.BitLength; }

		private void Generate()
		{
			DHKeyPairGenerator generator = new DHKeyPairGenerator();
			generator.Init(new DHKeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), new DHParameters(p, g)));
			pair = generator.GenerateKeyPair();
		}
	}

	// TLS's elliptic-curve Diffie-Hellman (RFC 8422 for ECDHE, RFC 8446 4.2.8.2 for TLS 1.3's shares): the NIST curves
	// secp256r1/384r1/521r1 (groups 23-25, uncompressed points) and X25519/X448 (29, 30, RFC 7748).
	internal sealed class EcdhKeyExchange : KeyExchange
	{
		private ECDomainParameters domain;
		private AsymmetricKeyParameter privateKey;
		private byte[] publicKey;
		private AsymmetricKeyParameter peerKey;

		// the TLS group of an elliptic-curve key's curve (SshKeyBlob's codes 0-2: P-256, P-384, P-521)
		public static int q(int curve)
		{
			switch (curve)
			{
				case 0: return 23;
				case 1: return 24;
				case 2: return 25;
				default: throw new EdiException(278, "Unsupported certificate curve for ECDH");
			}
		}

		// the group (the key pair comes with Y() or q())
		public void Y(int group, bool tls13)
		{
			groupId = group;
			if (group >= 23 && group <= 25)
			{
				X9ECParameters curve = ECNamedCurveTable.GetByName(group == 23 ? "secp256r1" : group == 24 ? "secp384r1" : "secp521r1");
				domain = new ECDomainParameters(curve);
			}
			else if (group != 29 && group != 30)
			{
				throw new EdiException(278, "Unsupported elliptic curve group: " + group);
			}
		}

		// makes the key pair
		public new void Y()
		{
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			if (groupId == 29)
			{
				X25519PrivateKeyParameters key = new X25519PrivateKeyParameters(random);
				privateKey = key;
				publicKey = key.GeneratePublicKey().GetEncoded();
			}
			else if (groupId == 30)
			{
				X448PrivateKeyParameters key = new X448PrivateKeyParameters(random);
				privateKey = key;
				publicKey = key.GeneratePublicKey().GetEncoded();
			}
			else
			{
				ECKeyPairGenerator generator = new ECKeyPairGenerator();
				generator.Init(new ECKeyGenerationParameters(domain, random));
				AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
				privateKey = pair.Private;
				publicKey = ((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false);
			}
		}

		// the group id
		public new int i() { return groupId; }

		// the peer's static key from its certificate (ECDH_ECDSA / ECDH_RSA)
		public void i(SshKeyBlob key)
		{
			Y(q(key.bmw), false);
			peerKey = new ECPublicKeyParameters(domain.Curve.CreatePoint(new BigInteger(1, key.f), new BigInteger(1, key.L)), domain);
		}

		// the own static key from the certificate
		public void Y(SshKeyBlob key)
		{
			Y(q(key.bmw), false);
			privateKey = new ECPrivateKeyParameters(new BigInteger(1, key.m), domain);
		}

		public override void uG(byte[] key)
		{
			if (groupId == 29)
			{
				peerKey = new X25519PublicKeyParameters(key, 0);
			}
			else if (groupId == 30)
			{
				peerKey = new X448PublicKeyParameters(key, 0);
			}
			else
			{
				peerKey = new ECPublicKeyParameters(domain.Curve.DecodePoint(key), domain);
			}
		}

		public override void q()
		{
			if (privateKey == null)
			{
				Y();
			}
		}

		public override byte[] LI() { return publicKey; }

		public override byte[] Lm() { return publicKey; }

		// the x coordinate at its full length (RFC 8422 5.10), as TLS 1.3 (LG)
		public override byte[] Lj()
		{
			LF();
			return secret;
		}

		// the shared secret: the x coordinate (RFC 8422 5.10) or the X25519/X448 output
		public override void LF()
		{
			q();
			if (groupId == 29 || groupId == 30)
			{
				IRawAgreement agreement = groupId == 29 ? new X25519Agreement() : (IRawAgreement)new X448Agreement();
				agreement.Init(privateKey);
				secret = new byte[agreement.AgreementSize];
				agreement.CalculateAgreement(peerKey, secret, 0);
				return;
			}
			ECDHBasicAgreement basic = new ECDHBasicAgreement();
			basic.Init(privateKey);
			secret = BigIntegers.AsUnsignedByteArray(basic.GetFieldSize(), basic.CalculateAgreement(peerKey));
		}

		public override int V() { return groupId == 29 ? 255 : groupId == 30 ? 448 : domain.Curve.FieldSize; }
	}
}
