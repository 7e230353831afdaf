using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>
	/// An ElGamal key's values as unsigned big-endian bytes, kept as RSAParameters and DSAParameters are beside it (ProtectedKeyImporter
	/// reads "p" into B, "g" into C, "x" into f and "y" into k; PublicKeyPacket builds it of its prime, generator and public value).
	/// </summary>
	internal struct ElGamalKey
	{
		public byte[] B;
		public byte[] C;
		public byte[] f;
		public byte[] k;
	}

	/// <summary>
	/// ElGamal encryption of OpenPGP session keys (PublicKeyEncryptedSessionPacket, algorithm 16; RFC 4880 5.1: EME-PKCS1-v1_5 in
	/// ElGamal), over BouncyCastle, as .NET holds none: Hm takes the key, HG encrypts into the two values (c1, c2), Hj decrypts them.
	/// </summary>
	internal sealed class ElGamalCipher : AsymmetricAlgorithm
	{
		private ElGamalKey key;

		public void Hm(ElGamalKey value)
		{
			key = value;
			KeySizeValue = Parameters().P.BitLength;
		}

		public byte[][] HG(byte[] data)
		{
			Pkcs1Encoding cipher = new Pkcs1Encoding(new ElGamalEngine());
			cipher.Init(true, new ParametersWithRandom(new ElGamalPublicKeyParameters(Number(key.k), Parameters()), new Org.BouncyCastle.Security.SecureRandom()));
			byte[] output = cipher.ProcessBlock(data, 0, data.Length);
			int half = output.Length / 2;
			return new byte[][] { StringUtil2.a(output, 0, half), StringUtil2.a(output, half, half) };
		}

		public byte[] Hj(byte[][] values)
		{
			int size = (Parameters().P.BitLength + 7) / 8;
			byte[] input = new byte[2 * size];
			for (int i = 0; i < 2; i++)
			{
				byte[] value = SshKeyBlob.yj(values[i], size);
				Array.Copy(value, 0, input, i * size, size);
			}
			Pkcs1Encoding cipher = new Pkcs1Encoding(new ElGamalEngine());
			cipher.Init(false, new ElGamalPrivateKeyParameters(Number(key.f), Parameters()));
			return cipher.ProcessBlock(input, 0, input.Length);
		}

		// The key's group (p, g) and numbers of its unsigned bytes.
		private ElGamalParameters Parameters() { return new ElGamalParameters(Number(key.B), Number(key.C)); }

		private static Org.BouncyCastle.Math.BigInteger Number(byte[] value) { return new Org.BouncyCastle.Math.BigInteger(1, value); }
	}

	internal static partial class CryptoFactory
	{
		/// <summary>An asymmetric algorithm by name: "RSA" (PortableCoreLib's default RSA key), "DSA", "ElGamal" (PublicKeyEncryptedSessionPacket's session keys).</summary>
		public static AsymmetricAlgorithm LK(string name)
		{
			switch (name.ToUpperInvariant())
			{
				case "RSA": return RSA.Create();
				case "DSA": return DSA.Create();
				case "ELGAMAL": return new ElGamalCipher();
				default: throw new CryptographicException("Unsupported algorithm: " + name);
			}
		}

		/// <summary>Sets an asymmetric algorithm's key size in bits (PortableCoreLib asks for a 512-bit default RSA key).</summary>
		public static void S(ref AsymmetricAlgorithm algorithm, int bits) { algorithm.KeySize = bits; }

		/// <summary>An RSA or DSA algorithm's key as RSAParameters or DSAParameters, the private values when asked (PortableCoreLib casts it to RSAParameters).</summary>
		public static object a(AsymmetricAlgorithm algorithm, bool includePrivate)
		{
			if (algorithm is RSA rsa) return rsa.ExportParameters(includePrivate);
			if (algorithm is DSA dsa) return dsa.ExportParameters(includePrivate);
			throw new CryptographicException("Unsupported algorithm: " + algorithm.GetType().Name);
		}
	}
}
