using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace OAuthClient
{
	/// <summary>
	/// The S2K specifier of a secret key (RFC 4880 3.7), 089's S2kSpecifier under 090's names: the type (0 simple, 1 salted,
	/// 3 iterated and salted, 101 GNU dummy), the hash, the coded count and the salt; l sets them, E derives a key from a
	/// passphrase, S tells the GNU dummy, P copies another.
	/// </summary>
	internal sealed class OpenPgpCipher
	{
		private int s2kType = 3;
		private int hashAlgorithm = 2;
		private int encodedCount = 96;
		private byte[] salt = RandomNumberGenerator.GetBytes(8);

		// 089's S2kSpecifier.Parse: the octets it takes
		public int Parse(byte[] data, int offset)
		{
			if (data == null || data.Length < offset + 2)
			{
				throw new CryptoException(105, "Packet data is truncated.");
			}
			int start = offset;
			s2kType = data[offset++];
			hashAlgorithm = data[offset++];
			if (s2kType == 101)
			{
				if (offset + 3 < data.Length && data[offset] == 71 && data[offset + 1] == 78 && data[offset + 2] == 85 && data[offset + 3] == 1)
				{
					return offset + 4 - start;
				}
				throw new CryptoException(112, "Unknown S2K Extension.");
			}
			if (s2kType >= 1)
			{
				if (data.Length - offset < 8)
				{
					throw new CryptoException(105, "Packet data is truncated.");
				}
				salt = StringUtil.P(data, offset, 8);
				offset += 8;
			}
			if (s2kType == 3)
			{
				if (offset >= data.Length)
				{
					throw new CryptoException(105, "Packet data is truncated.");
				}
				encodedCount = data[offset++];
			}
			return offset - start;
		}

		// 089's S2kSpecifier.Write
		public void Write(ByteBuffer output)
		{
			output.F((byte)s2kType);
			output.F((byte)hashAlgorithm);
			if (s2kType == 101)
			{
				output.S("GNU");
				output.F(1);
				return;
			}
			if (s2kType >= 1)
			{
				output.H(salt);
			}
			if (s2kType == 3)
			{
				output.F((byte)encodedCount);
			}
		}

		// 089's S2kSpecifier.Set
		public void l(int type, int hash, int count, byte[] saltBytes, int saltLength)
		{
			s2kType = type;
			hashAlgorithm = hash;
			encodedCount = count;
			salt = StringUtil.P(saltBytes, 0, saltLength);
		}

		// 089's S2kSpecifier.IsGnuDummy
		public bool S() { return s2kType == 101; }

		// 089's S2kSpecifier.DeriveKey: rounds of the hash, each after one more zero octet, over the (salted) passphrase
		public void E(ByteQueue key, string passphrase, int keyBits)
		{
			ByteBuffer input = new ByteBuffer();
			if (s2kType >= 1)
			{
				input.H(salt);
			}
			PgpUtilities.Ec(input, passphrase);
			byte[] data = input.u();
			ByteBuffer keyBytes = new ByteBuffer();
			for (int round = 0; keyBytes.N() * 8 < keyBits; round++)
			{
				using (IncrementalHash hash = IncrementalHash.CreateHash(PgpUtilities.HashName(hashAlgorithm)))
				{
					hash.AppendData(new byte[round]);
					hash.AppendData(data);
					if (s2kType == 3)
					{
						for (long remaining = IterationCount() - data.Length; remaining > 0; remaining -= data.Length)
						{
							hash.AppendData(data, 0, (int)Math.Min(data.Length, remaining));
						}
					}
					keyBytes.H(hash.GetHashAndReset());
				}
			}
			key.g(keyBytes.u(), (keyBits + 7) / 8);
		}

		// 089's S2kSpecifier.GetIterationCount: a coded count, or the count itself from 256 up
		private long IterationCount()
		{
			if (encodedCount >= 256)
			{
				return encodedCount;
			}
			return (16L + (encodedCount & 15)) << ((encodedCount >> 4) + 6);
		}

		// 089's S2kSpecifier.ToString
		public override string ToString()
		{
			string text;
			switch (s2kType)
			{
				case 0: text = "Type: Simple S2K"; break;
				case 1: text = "Type: Salted S2K"; break;
				case 3: text = "Type: Iterated and Salted S2K"; break;
				case 101: return "Type: GNU dummy S2K";
				default: return "Unknown S2K";
			}
			text += ", Hash: " + PgpUtilities.JD(hashAlgorithm);
			if (s2kType >= 1)
			{
				text += ", Salt: " + Convert.ToHexString(salt);
			}
			if (s2kType == 3)
			{
				text += ", Count: " + encodedCount + ", real is: " + IterationCount();
			}
			return text;
		}

		// 089's S2kSpecifier.CopyFrom
		public void P(OpenPgpCipher other)
		{
			s2kType = other.s2kType;
			hashAlgorithm = other.hashAlgorithm;
			encodedCount = other.encodedCount;
			salt = (byte[])other.salt.Clone();
		}
	}

	internal partial class PacketPrinter
	{
		// 088's ContainedPacket.WriteElement
		protected internal static void i(ByteBuffer output, OpenPgpCipher specifier)
		{
			if (specifier == null)
			{
				throw new CryptoException(106, "Invalid field data.");
			}
			specifier.Write(output);
		}

		// 088's ContainedPacket.ReadElement
		protected internal void k(OpenPgpCipher specifier)
		{
			this.Require(2);
			this.position += specifier.Parse(this.body.u(), this.position);
		}

		// 088's ContainedPacket.GetPosition
		protected internal int lG() { return this.position; }

		// 088's ContainedPacket.AppendBody: raw bytes, read by the next getter
		public void k(byte[] data, int length)
		{
			this.body.r(data, length);
			this.state = 2;
		}

		// 088's ContainedPacket.ReadMpiWithFlag
		protected internal void o(ByteBuffer output, bool stripLeadingZeros)
		{
			if (stripLeadingZeros)
			{
				this.E(output);
				return;
			}
			int length = (this.P(2) + 7) / 8;
			this.E(output, length);
		}

		// 088's ContainedPacket.WriteMpiBitCount: the bit count alone (version 3 keys write the encrypted value after it)
		protected internal static void g(ByteBuffer output, byte[] data, int length)
		{
			ByteBuffer mpi = new ByteBuffer();
			S(mpi, data, length);
			output.r(mpi.u(), 2);
		}

		// 088's SecretKeyPacket after LoadKeyDecoder (089's Packet2.Z): the body is to be encoded again
		protected internal void u() { this.state = 1; }
	}

	internal static partial class PgpUtilities
	{
		// 088's OpenPgpUtil.IsNullOrEmpty
		public static bool EN(string text) { return string.IsNullOrEmpty(text); }

		// 088's OpenPgpUtil.CopyResult: the digest appended
		public static void t(CryptoAlgorithm hash, ByteBuffer output) { output.H(hash.Result()); }

		// 088's OpenPgpUtil.AppendStringBytes: the passphrase's UTF-8 bytes
		public static void Ec(ByteBuffer output, string text) { output.H(Encoding.UTF8.GetBytes(text ?? "")); }

		// 088's OpenPgpUtil.GetSymmetricBlockSize (bits)
		public static int F(int algorithm) { return algorithm >= 7 && algorithm <= 10 ? 128 : 64; }

		// 088's OpenPgpUtil.AppendRandomBytes
		public static void k(ByteBuffer output, int count) { output.H(RandomNumberGenerator.GetBytes(count)); }

		// 088's OpenPgpUtil.CreateSymmetricCipher (OpenPGP's cipher ids; the flag tells nothing more: i decrypts, S encrypts)
		public static CryptoAlgorithm x(int algorithm, byte[] key, byte[] iv, bool flag, CipherMode mode, PaddingMode padding)
		{
			if (Em(algorithm) == 0)
			{
				throw new CryptoException(109, "Unsupported symmetric algorithm: " + Jk(algorithm));
			}
			return new CryptoAlgorithm(algorithm, key.Length > Em(algorithm) / 8 ? StringUtil.P(key, 0, Em(algorithm) / 8) : key, iv, mode);
		}

		// 088's OpenPgpUtil.FormatErrorMessage
		public static string Z(int code, string detail) { return Ek(code) + " " + detail; }

		// 088's OpenPgpUtil.ParseSymmetricAlgorithm
		public static int EZ(string name)
		{
			switch ((name ?? "").ToUpperInvariant())
			{
				case "PLAINTEXT": return 0;
				case "IDEA": return 1;
				case "TRIPLEDES": case "3DES": return 2;
				case "CAST5": case "CAST": return 3;
				case "BLOWFISH": return 4;
				case "AES": case "AES128": return 7;
				case "AES192": return 8;
				case "AES256": return 9;
				case "TWOFISH": return 10;
			}
			throw new CryptoException(109, "Unknown symmetric algorithm: " + name + ".");
		}

		// 088's OpenPgpUtil.ParseHashAlgorithm
		public static int Eo(string name)
		{
			switch ((name ?? "").ToUpperInvariant())
			{
				case "MD5": return 1;
				case "SHA1": return 2;
				case "RIPEMD160": return 3;
				case "SHA256": return 8;
				case "SHA384": return 9;
				case "SHA512": return 10;
				case "SHA224": return 11;
			}
			throw new CryptoException(126, "Unknown hash: " + name + ".");
		}

		// OpenPGP's hash ids as .NET names (N's hashes and the S2K's), the others refused
		internal static HashAlgorithmName HashName(int algorithm)
		{
			switch (algorithm)
			{
				case 1: return HashAlgorithmName.MD5;
				case 2: return HashAlgorithmName.SHA1;
				case 8: return HashAlgorithmName.SHA256;
				case 9: return HashAlgorithmName.SHA384;
				case 10: return HashAlgorithmName.SHA512;
			}
			throw new CryptoException(126, "Unsupported Hash Algorithm!!!");
		}

		// 088's OpenPgpUtil.ReadFileInto
		public static void o(string path, ByteBuffer output) { output.H(File.ReadAllBytes(path)); }

		// a number's unsigned big-endian bytes (088's BigNumber.k)
		public static byte[] o(BigNumber2 value) { return value.Value.ToByteArray(true, true); }
	}

	internal partial class CryptoAlgorithm
	{
		private int cipherAlgorithm;
		private byte[] cipherKey;
		private byte[] cipherIv;
		private CipherMode cipherMode;

		// 088's CryptoService as a symmetric cipher (OpenPgpUtil.CreateSymmetricCipher)
		public CryptoAlgorithm(int algorithm, byte[] key, byte[] iv, CipherMode mode) : this()
		{
			this.cipherAlgorithm = algorithm;
			this.cipherKey = key;
			this.cipherIv = iv;
			this.cipherMode = mode;
		}

		// 088's CryptoService.SymmetricDecrypt (the cipher set up by q, else the OpenPGP cipher of the constructor)
		public byte[] i(byte[] data, int offset, int length, bool final) { return this.cipher != null ? this.Stream(data, offset, length, final) : this.Run(false, data, offset, length); }

		// 088's CryptoService.SymmetricEncrypt (the cipher set up by q, else the OpenPGP cipher of the constructor)
		public byte[] S(byte[] data, int offset, int length, bool final) { return this.cipher != null ? this.Stream(data, offset, length, final) : this.Run(true, data, offset, length); }

		private byte[] Run(bool encrypt, byte[] data, int offset, int length)
		{
			IBlockCipher engine;
			switch (this.cipherAlgorithm)
			{
				case 1: engine = new IdeaEngine(); break;
				case 2: engine = new DesEdeEngine(); break;
				case 3: engine = new Cast5Engine(); break;
				case 4: engine = new BlowfishEngine(); break;
				case 10: engine = new TwofishEngine(); break;
				default: engine = AesUtilities.CreateEngine(); break;
			}
			IBlockCipherMode mode = this.cipherMode == CipherMode.CBC ? (IBlockCipherMode)new CbcBlockCipher(engine) : new CfbBlockCipher(engine, engine.GetBlockSize() * 8);
			BufferedBlockCipher cipher = new BufferedBlockCipher(mode);
			cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(this.cipherKey), this.cipherIv, 0, engine.GetBlockSize()));
			return cipher.DoFinal(data, offset, length);
		}
	}

	/// <summary>A big number of the secret key's checks (088's BigNumber): AC compares, AV the inverse modulo another.</summary>
	internal sealed partial class BigNumber2
	{
		public readonly System.Numerics.BigInteger Value;

		public BigNumber2(int sign, byte[] magnitude)
		{
			System.Numerics.BigInteger value = new System.Numerics.BigInteger(magnitude ?? new byte[0], true, true);
			this.Value = sign < 0 ? -value : value;
		}

		private BigNumber2(System.Numerics.BigInteger value) { this.Value = value; }

		public int AC(BigNumber2 other) { return this.Value.CompareTo(other.Value); }

		public BigNumber2 AV(BigNumber2 modulus)
		{
			System.Numerics.BigInteger m = modulus.Value, a = ((this.Value % m) + m) % m, t = 0, newT = 1, r = m, newR = a;
			while (newR != 0)
			{
				System.Numerics.BigInteger quotient = r / newR;
				(t, newT) = (newT, t - quotient * newT);
				(r, newR) = (newR, r - quotient * newR);
			}
			if (r > 1)
			{
				throw new ArithmeticException("The number is not invertible.");
			}
			return new BigNumber2(t < 0 ? t + m : t);
		}
	}

	internal static partial class StringUtil
	{
		// 088's StringUtil2.n: a copy (null stays null)
		public static byte[] o(byte[] value) { return value == null ? null : (byte[])value.Clone(); }

		// the bytes reversed in place (OpenPGP's Curve25519 secret is big-endian, X25519's little-endian)
		public static void an(byte[] value) { if (value != null) Array.Reverse(value); }

		// 088's StringUtil2.a: length bytes from offset
		public static byte[] P(byte[] value, int offset, int length)
		{
			byte[] result = new byte[length];
			Array.Copy(value, offset, result, 0, length);
			return result;
		}

		// the text of length bytes from offset
		public static string g(byte[] value, int offset, int length) { return Encoding.UTF8.GetString(value, offset, length); }

		// hex text to bytes
		public static byte[] bt(string hex) { return Convert.FromHexString(hex); }

		// a decimal number
		public static int u(string text) { return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }
	}

	internal static partial class CryptoUtil
	{
		// 088's CryptoFactory.Lg: the CRT values of an RSA key of d, p and q (.NET's InverseQ is q^-1 mod p)
		public static void kp(ref RSAParameters parameters)
		{
			if (parameters.Modulus == null || parameters.D == null || parameters.D.Length == 0 || parameters.P == null || parameters.Q == null)
			{
				return;
			}
			System.Numerics.BigInteger d = new System.Numerics.BigInteger(parameters.D, true, true);
			System.Numerics.BigInteger p = new System.Numerics.BigInteger(parameters.P, true, true);
			System.Numerics.BigInteger q = new System.Numerics.BigInteger(parameters.Q, true, true);
			int length = parameters.Modulus.Length;
			int half = (length + 1) / 2;
			parameters.D = EcKeyParameters.Sized(parameters.D, length);
			parameters.DP = EcKeyParameters.Sized((d % (p - 1)).ToByteArray(true, true), half);
			parameters.DQ = EcKeyParameters.Sized((d % (q - 1)).ToByteArray(true, true), half);
			parameters.InverseQ = EcKeyParameters.Sized(PgpUtilities.o(new BigNumber2(1, parameters.Q).AV(new BigNumber2(1, parameters.P))), half);
			parameters.P = EcKeyParameters.Sized(parameters.P, half);
			parameters.Q = EcKeyParameters.Sized(parameters.Q, half);
		}

		// 088's CryptoFactory.LN: G and Y as long as P, X as long as Q
		public static void ko(ref DSAParameters parameters)
		{
			if (parameters.P == null)
			{
				return;
			}
			int length = parameters.P.Length;
			if (parameters.G != null && parameters.G.Length < length) parameters.G = EcKeyParameters.Sized(parameters.G, length);
			if (parameters.Y != null && parameters.Y.Length < length) parameters.Y = EcKeyParameters.Sized(parameters.Y, length);
			if (parameters.X != null && parameters.X.Length != 0 && parameters.Q != null && parameters.X.Length < parameters.Q.Length) parameters.X = EcKeyParameters.Sized(parameters.X, parameters.Q.Length);
		}

		// 088's CryptoFactory.a: a cipher by name ("aes-ocb", ProtectedKey's OCB keys; "3des" and "rc2", Pkcs12Container's;
		// those and "des", "aes" and "aes-gcm", CmsDecryptor's)
		public static SymmetricAlgorithm i(string name)
		{
			if (string.Equals(name, "aes-ocb", StringComparison.OrdinalIgnoreCase))
			{
				return new AeadAlgorithm();
			}
			if (name == "3des") return TripleDES.Create();
			if (name == "rc2") return RC2.Create();
			if (name == "des") return DES.Create();
			if (name == "aes") return Aes.Create();
			if (name == "aes-gcm") return new AeadAlgorithm { gcm = true };
			throw new CryptographicException("Unsupported algorithm: " + name);
		}
	}

	/// <summary>AES-OCB (RFC 7253) over BouncyCastle: a sets the tag size in bits, nU the key, nonce, associated data and tag of a decryption (AES-GCM, CmsDecryptor's, when made as "aes-gcm").</summary>
	internal sealed partial class AeadAlgorithm
	{
		private int tagBits = 128;

		public void a(int bits) { tagBits = bits; }

		public ICryptoTransform nU(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag) { return gcm ? GcmDecryptor(key, nonce) : new OcbDecryptor(key, nonce, associatedData, tag, tagBits); }

		private sealed class OcbDecryptor : ICryptoTransform
		{
			private readonly OcbBlockCipher cipher = new OcbBlockCipher(AesUtilities.CreateEngine(), AesUtilities.CreateEngine());
			private readonly byte[] tag;

			public OcbDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, int tagBits)
			{
				this.tag = tag;
				cipher.Init(false, new AeadParameters(new KeyParameter(key), tagBits, nonce, associatedData));
			}

			public bool CanReuseTransform { get { return false; } }
			public bool CanTransformMultipleBlocks { get { return true; } }
			public int InputBlockSize { get { return 16; } }
			public int OutputBlockSize { get { return 16; } }

			public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
			{
				return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			// the ciphertext and then the tag; a tag that does not match throws
			public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] input = new byte[inputCount + tag.Length];
				Array.Copy(inputBuffer, inputOffset, input, 0, inputCount);
				Array.Copy(tag, 0, input, inputCount, tag.Length);
				byte[] output = new byte[cipher.GetOutputSize(input.Length)];
				int written = cipher.ProcessBytes(input, 0, input.Length, output, 0);
				written += cipher.DoFinal(output, written);
				return StringUtil.P(output, 0, written);
			}

			public void Dispose() { }
		}
	}

	internal partial class ByteQueue
	{
		private void Append(byte[] value, int offset, int length)
		{
			byte[] joined = new byte[this.data.Length + length];
			Array.Copy(this.data, joined, this.data.Length);
			Array.Copy(value, offset, joined, this.data.Length, length);
			this.data = joined;
		}

		// 088's DigestState as a token: one byte appended
		public void P(byte value) { this.Append(new[] { value }, 0, 1); }

		// a character appended
		public void W(char value) { this.P((byte)value); }

		// bytes appended
		public void F(byte[] value, int length) { this.Append(value, 0, length); }

		// a text appended
		public void E(string text) { byte[] bytes = Encoding.UTF8.GetBytes(text ?? ""); this.Append(bytes, 0, bytes.Length); }

		// the first length bytes of a text appended
		public void H(string text, int length) { byte[] bytes = Encoding.UTF8.GetBytes(text ?? ""); this.Append(bytes, 0, Math.Min(length, bytes.Length)); }

		// a number appended as decimal text
		public void Y(int value) { this.E(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		// the bytes as text
		public string H() { return Encoding.UTF8.GetString(this.data); }

		// the token's number (a length prefix before ':'), -1 when it is none
		public int D()
		{
			int value;
			return int.TryParse(this.H(), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : -1;
		}

		// the token replaced by length bytes of data from offset
		public void D(byte[] value, int offset, int length) { this.data = StringUtil.P(value, offset, length); }

		// the token trimmed of spaces before it is compared
		public void a() { this.data = Encoding.UTF8.GetBytes(this.H().Trim()); }

		// the text the same as another, whatever the case
		public bool IE(string text) { return string.Equals(this.H(), text, StringComparison.OrdinalIgnoreCase); }

		// emptied
		public void i() { this.data = new byte[0]; }

		// the bytes set
		public void N(byte[] value) { this.data = StringUtil.o(value) ?? new byte[0]; }

		// the byte at an index, as a character
		public char IW(int index) { return (char)this.data[index]; }
	}

	/// <summary>A list of texts (088's StringList: ProtectedKey's extra names and values): E empties it, B adds, c counts, Y one text, W its length in bytes.</summary>
	internal sealed partial class PathSegments
	{
		private readonly List<string> items = new List<string>();

		public void E() { items.Clear(); }

		public void B(string text) { items.Add(text ?? ""); }

		public int c() { return items.Count; }

		public string Y(int index) { return items[index]; }

		public int W(int index) { return Encoding.UTF8.GetByteCount(items[index]); }
	}

	internal partial class EcKeyParameters
	{
		// 088's SshKeyBlob.Ci: the 448 curves (Ed448, Curve448)
		public bool Z() { return bii == 4 || bii == 6; }

		// 088's SshKeyBlob.x: the size of a raw key
		public int r()
		{
			switch (bii)
			{
				case 3: return 32;
				case 4: return 57;
				case 5: return 32;
				case 6: return 56;
				default: return (Curve().Curve.FieldSize + 7) / 8;
			}
		}
	}

	internal static partial class PacketByteBufferNames
	{
		// all the bytes of an array appended (ProtectedKey's message and point)
		public static void r(this ByteBuffer buffer, byte[] value) { buffer.H(value); }

		// the same bytes as an array
		public static bool Sr(this ByteBuffer buffer, byte[] value) { return value != null && buffer.c(value, value.Length); }
	}
}
