using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC.Rfc7748;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace OAuthClient
{
	/// <summary>
	/// What PublicKeyEncryptedSessionPacket calls of the crypto code, 088's twins under 090's names: RSA (PKCS #1 v1.5) of a
	/// session key (088's CryptoService.InitializeRsa, RsaEncrypt, RsaDecrypt), ECDH (RFC 6637: the shared secret, X25519's
	/// or the x of d·Q, and the KDF over it; 088's EdDsaEngine.G and CreateEdDsa), ElGamal (088's ElGamalCipher) and AES key
	/// wrap (088's AesKeyWrap), the last two over BouncyCastle.
	/// </summary>
	internal partial class CryptoAlgorithm
	{
		private RSAParameters rsaKey;
		private EcKeyParameters ecKey;

		public CryptoAlgorithm() : this(HashAlgorithmName.SHA1) { }

		// 088's CryptoService.InitializeRsa
		public void S(RSAParameters key) { this.rsaKey = key; }

		// 088's CryptoService.RsaEncrypt (PKCS #1 v1.5)
		public byte[] i(byte[] data)
		{
			using (RSA rsa = RSA.Create(this.rsaKey))
			{
				return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
			}
		}

		// 088's CryptoService.RsaDecrypt (PKCS #1 v1.5; an MPI shorter than the modulus is padded with zeros first)
		public byte[] q(byte[] data)
		{
			using (RSA rsa = RSA.Create(this.rsaKey))
			{
				return rsa.Decrypt(EcKeyParameters.Sized(data, this.rsaKey.Modulus.Length), RSAEncryptionPadding.Pkcs1);
			}
		}

		// 088's CryptoService.InitializeEdDsa (the key whose secret meets the peer's point)
		public void P(EcKeyParameters key) { this.ecKey = key; }

		// 088's EdDsaEngine.G: RFC 6637 7's KDF, the hash of 00 00 00 01, the shared secret and the parameter fields
		public byte[] g(EcKeyParameters peer, string hashName, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5)
		{
			using (IncrementalHash hash = IncrementalHash.CreateHash(new HashAlgorithmName(string.IsNullOrEmpty(hashName) ? "SHA256" : hashName)))
			{
				hash.AppendData(new byte[] { 0, 0, 0, 1 });
				hash.AppendData(this.Agreement(peer));
				foreach (byte[] input in new[] { input1, input2, input3, input4, input5 })
				{
					hash.AppendData(input ?? new byte[0]);
				}
				return hash.GetHashAndReset();
			}
		}

		// 088's EdDsaEngine.Agreement: X25519's or X448's u, else the x coordinate of d·Q
		private byte[] Agreement(EcKeyParameters peer)
		{
			if (this.ecKey.bii == 5)
			{
				byte[] result = new byte[X25519.PointSize];
				X25519.CalculateAgreement(this.ecKey.T, 0, peer.d, 0, result, 0);
				return result;
			}
			if (this.ecKey.bii == 6)
			{
				byte[] result = new byte[X448.PointSize];
				X448.CalculateAgreement(this.ecKey.T, 0, peer.d, 0, result, 0);
				return result;
			}
			Org.BouncyCastle.Asn1.X9.X9ECParameters curve = this.ecKey.Curve();
			Org.BouncyCastle.Math.EC.ECPoint q = curve.Curve.CreatePoint(new BigInteger(1, peer.big), new BigInteger(1, peer.U));
			Org.BouncyCastle.Math.EC.ECPoint shared = q.Multiply(new BigInteger(1, this.ecKey.C)).Normalize();
			return EcKeyParameters.Sized(shared.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), (curve.Curve.FieldSize + 7) / 8);
		}

		// 088's CryptoService.CreateEdDsa: a new key on the curve (the ephemeral key of an ECDH session key)
		public static EcKeyParameters yg(int curve)
		{
			EcKeyParameters key = new EcKeyParameters();
			key.bii = curve;
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			if (curve == 5)
			{
				key.T = new byte[X25519.ScalarSize];
				X25519.GeneratePrivateKey(random, key.T);
				key.d = new byte[X25519.PointSize];
				X25519.GeneratePublicKey(key.T, 0, key.d, 0);
				return key;
			}
			if (curve == 6)
			{
				key.T = new byte[X448.ScalarSize];
				X448.GeneratePrivateKey(random, key.T);
				key.d = new byte[X448.PointSize];
				X448.GeneratePublicKey(key.T, 0, key.d, 0);
				return key;
			}
			Org.BouncyCastle.Asn1.X9.X9ECParameters parameters = key.Curve();
			BigInteger secret;
			do
			{
				secret = new BigInteger(parameters.N.BitLength, random);
			}
			while (secret.SignValue == 0 || secret.CompareTo(parameters.N) >= 0);
			int size = (parameters.Curve.FieldSize + 7) / 8;
			Org.BouncyCastle.Math.EC.ECPoint point = parameters.G.Multiply(secret).Normalize();
			key.C = EcKeyParameters.Sized(secret.ToByteArrayUnsigned(), (parameters.N.BitLength + 7) / 8);
			key.big = EcKeyParameters.Sized(point.AffineXCoord.GetEncoded(), size);
			key.U = EcKeyParameters.Sized(point.AffineYCoord.GetEncoded(), size);
			return key;
		}
	}

	/// <summary>
	/// ElGamal encryption of OpenPGP session keys (RFC 4880 5.1: EME-PKCS1-v1_5 in ElGamal), 088's ElGamalCipher: Uh takes the
	/// key, Uf encrypts into the two values (c1, c2), Us decrypts them.
	/// </summary>
	internal sealed class ElGamalEngine
	{
		private ElGamalParameters key;

		// 088's ElGamalCipher.Hm
		public void Uh(ElGamalParameters value) { this.key = value; }

		// 088's ElGamalCipher.HG
		public byte[][] Uf(byte[] data)
		{
			Pkcs1Encoding cipher = new Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.ElGamalEngine());
			cipher.Init(true, new ParametersWithRandom(new ElGamalPublicKeyParameters(Number(this.key.O), this.Group()), new Org.BouncyCastle.Security.SecureRandom()));
			byte[] output = cipher.ProcessBlock(data, 0, data.Length);
			int half = output.Length / 2;
			byte[] first = new byte[half];
			byte[] second = new byte[output.Length - half];
			Array.Copy(output, 0, first, 0, half);
			Array.Copy(output, half, second, 0, second.Length);
			return new byte[][] { first, second };
		}

		// 088's ElGamalCipher.Hj
		public byte[] Us(byte[][] values)
		{
			int size = (this.Group().P.BitLength + 7) / 8;
			byte[] input = new byte[2 * size];
			for (int i = 0; i < 2; i++)
			{
				Array.Copy(EcKeyParameters.Sized(values[i], size), 0, input, i * size, size);
			}
			Pkcs1Encoding cipher = new Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.ElGamalEngine());
			cipher.Init(false, new ElGamalPrivateKeyParameters(Number(this.key.n), this.Group()));
			return cipher.ProcessBlock(input, 0, input.Length);
		}

		private Org.BouncyCastle.Crypto.Parameters.ElGamalParameters Group() { return new Org.BouncyCastle.Crypto.Parameters.ElGamalParameters(Number(this.key.d), Number(this.key.S)); }

		private static BigInteger Number(byte[] value) { return new BigInteger(1, value); }
	}

	internal partial class ElGamalParameters
	{
		// 088's ElGamalKey.f: the secret x
		public byte[] n;
	}

	/// <summary>AES key wrap (RFC 3394), 088's AesKeyWrap: P wraps and t unwraps count bytes from offset under the key-encryption key.</summary>
	internal sealed class AesKeyWrapper
	{
		public byte[] P(byte[] kek, byte[] data, int offset, int count)
		{
			AesWrapEngine engine = new AesWrapEngine();
			engine.Init(true, new KeyParameter(kek));
			return engine.Wrap(data, offset, count);
		}

		public byte[] t(byte[] kek, byte[] data, int offset, int count)
		{
			AesWrapEngine engine = new AesWrapEngine();
			engine.Init(false, new KeyParameter(kek));
			return engine.Unwrap(data, offset, count);
		}
	}

	internal static partial class CryptoUtil
	{
		// 088's CryptoFactory.LK, for the one name 090's files ask ("ElGamal")
		public static object kk(string name)
		{
			if (string.Equals(name, "ElGamal", StringComparison.OrdinalIgnoreCase))
			{
				return new ElGamalEngine();
			}
			throw new CryptographicException("Unsupported algorithm: " + name);
		}
	}

	internal static partial class ByteDefaults
	{
		// 088's EmptyBytes.hmj: no bytes
		public static readonly byte[] n = new byte[0];
	}

	internal static partial class StringUtil
	{
		// 088's StringUtil2.xW: a text's bytes (ASCII)
		public static byte[] aa(string text) { return Encoding.ASCII.GetBytes(text ?? ""); }
	}

	internal partial class ByteQueue
	{
		// 088's DigestState equality: the same bytes
		public bool M(byte[] value, int length)
		{
			if (value == null || length != this.data.Length)
			{
				return false;
			}
			for (int i = 0; i < length; i++)
			{
				if (value[i] != this.data[i])
				{
					return false;
				}
			}
			return true;
		}

		// 088's DigestState.Pt: the first length bytes kept
		public void g(byte[] value, int length)
		{
			this.data = new byte[length];
			Array.Copy(value, this.data, length);
		}
	}

	internal static partial class PgpUtilities
	{
		// 088's OpenPgpUtil.fipsMode (SetFipsMode sets it there; nothing in 090's build does)
		private static bool fipsMode;

		// 088's OpenPgpUtil.IsFipsMode
		public static bool i() { return fipsMode; }

		// 088's OpenPgpUtil.IsRsaAlgorithm (1 to 3)
		public static bool Ep(int algorithm) { return algorithm == 1 || algorithm == 2 || algorithm == 3; }

		// 088's OpenPgpUtil.GetErrorMessage (the codes the packets raise through it)
		public static string Ek(int code)
		{
			switch (code)
			{
				case 113: return "Secret data was not encrypted.";
				case 122: return "Invalid passphrase.";
			}
			return "";
		}

		// 088's OpenPgpUtil.GetSymmetricAlgorithmName
		public static string Jk(int algorithm)
		{
			switch (algorithm)
			{
				case 0: return "Plaintext";
				case 1: return "IDEA";
				case 2: return "TripleDES";
				case 3: return "CAST5";
				case 4: return "Blowfish";
				case 7: return "AES128";
				case 8: return "AES192";
				case 9: return "AES256";
				case 10: return "Twofish";
			}
			return "UNKNOWN Symmetric-Key Algorithm!!!";
		}

		// 088's OpenPgpUtil.GetHashAlgorithmName
		public static string JD(int algorithm)
		{
			switch (algorithm)
			{
				case 1: return "MD5";
				case 2: return "SHA1";
				case 3: return "RIPEMD160";
				case 8: return "SHA256";
				case 9: return "SHA384";
				case 10: return "SHA512";
				case 11: return "SHA224";
			}
			return "Unsupported Hash Algorithm!!!";
		}

		// 088's OpenPgpUtil.GetSymmetricKeyBits
		public static int Em(int algorithm)
		{
			switch (algorithm)
			{
				case 1: case 3: case 4: case 7: return 128;
				case 2: case 8: return 192;
				case 9: case 10: return 256;
			}
			return 0;
		}

		// 088's OpenPgpUtil.AppendChecksum16: the sum of the bytes modulo 65536, high byte first
		public static void l(byte[] data, int length, ByteBuffer output)
		{
			int sum = 0;
			for (int index = 0; data != null && index < length; index++)
			{
				sum = (sum + data[index]) % 0x10000;
			}
			output.F((byte)(sum >> 8));
			output.F((byte)sum);
		}
	}

	internal partial class PacketPrinter
	{
		// 088's ContainedPacket.WriteKeyId (8 bytes)
		protected internal static void i(ByteBuffer output, byte[] keyId, int length)
		{
			if (keyId == null || length != 8)
			{
				throw new CryptoException(106, "Invalid key id.");
			}
			output.r(keyId, length);
		}

		// 088's ContainedPacket.ReadKeyId
		protected internal void M(ByteBuffer output) { this.E(output, 8); }
	}

	internal static partial class PacketByteBufferNames
	{
		// a text with its %s, %d and %lld places filled in turn (PublicKeyEncryptedSessionPacket's wrap error, CipherProcessor's options)
		public static void H(this ByteBuffer buffer, string format, object[] args)
		{
			StringBuilder text = new StringBuilder();
			int next = 0;
			for (int i = 0; i < format.Length; i++)
			{
				int end = i + 1;
				while (end < format.Length && format[end] == 'l')
				{
					end++;
				}
				if (format[i] == '%' && end < format.Length && (format[end] == 's' || format[end] == 'd') && next < args.Length)
				{
					text.Append(Convert.ToString(args[next++], System.Globalization.CultureInfo.InvariantCulture));
					i = end;
				}
				else
				{
					text.Append(format[i]);
				}
			}
			buffer.S(text.ToString());
		}
	}
}
