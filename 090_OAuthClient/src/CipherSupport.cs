using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace OAuthClient
{
	/// <summary>
	/// What CipherProcessor (src/OAuthClient.CipherProcessor.cs, 089's CipherProcessor) calls of its engine, like 088's
	/// CryptoService and its managed symmetric provider (src/SymmetricProviders.cs, SymmetricProvider.cs)
	/// over BouncyCastle: q(name, key, iv, decrypt, mode, padding, provider, options) sets the cipher up (.NET's CipherMode,
	/// 6 counter mode; "FeedbackSize=n" the CFB/OFB segment), S and i encrypt and decrypt a piece (final ends the message),
	/// a(iv, tag bytes, additional data) starts AES-GCM or ChaCha20-Poly1305, q and a (data) encrypt and decrypt their
	/// pieces; the sizes of 088's GetSymmetricKeySize, GetSymmetricBlockSize, IsKeySizeAllowed and IsKeySizeSupported, and
	/// PBKDF2 (DeriveKeyPbkdf2). XTS (mode 7) has no provider there and is refused.
	/// </summary>
	internal partial class CryptoAlgorithm
	{
		private IBufferedCipher cipher;
		private string aeadName;
		private byte[] aeadKey;
		private bool aeadEncrypt;
		private IAeadCipher aead;

		// 088's CryptoService.InitializeSymmetric (the flag is set when decrypting, as CipherProcessor and the PGP packets pass it)
		public void q(string algorithm, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, int providerType, string options)
		{
			string name = algorithm.ToLowerInvariant();
			ICipherParameters parameters = new KeyParameter(key);
			switch (name)
			{
				case "aes-gcm":
				case "chacha20-poly1305":
					this.aeadName = name;
					this.aeadKey = key;
					this.aeadEncrypt = !decrypt;
					return;
				case "rc4":
					this.cipher = new BufferedStreamCipher(new RC4Engine());
					break;
				case "chacha20":
					this.cipher = new BufferedStreamCipher(iv.Length == 12 ? new ChaCha7539Engine() : new ChaChaEngine());
					parameters = new ParametersWithIV(parameters, iv);
					break;
				case "salsa20":
					this.cipher = new BufferedStreamCipher(new Salsa20Engine());
					parameters = new ParametersWithIV(parameters, iv);
					break;
				default:
					IBlockCipher engine = Engine(name, iv);
					if (mode != CipherMode.ECB)
					{
						parameters = new ParametersWithIV(parameters, iv, 0, engine.GetBlockSize());
					}
					this.cipher = Mode(engine, mode, padding, FeedbackSize(options, engine.GetBlockSize() * 8));
					break;
			}
			this.cipher.Init(!decrypt, parameters);
		}

		// 088's CryptoService.SetSymmetricIv: the AEAD's IV, tag length (bytes) and additional data
		public void a(byte[] iv, int tagSize, byte[] associatedData)
		{
			if (this.aeadName == null)
			{
				throw new CryptographicException("The symmetric algorithm is not an AEAD algorithm.");
			}
			this.aead = this.aeadName == "aes-gcm" ? new GcmBlockCipher(AesUtilities.CreateEngine()) : new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305();
			this.aead.Init(this.aeadEncrypt, new AeadParameters(new KeyParameter(this.aeadKey), (tagSize > 0 ? tagSize : 16) * 8, iv, associatedData));
		}

		// 088's CryptoService.SymmetricEncryptFinal (AEAD; final appends the tag)
		public byte[] q(byte[] data, int offset, int count, bool final) { return this.ProcessAead(data, offset, count, final); }

		// 088's CryptoService.SymmetricDecryptFinal (AEAD; final checks the tag)
		public byte[] a(byte[] data, int offset, int count, bool final) { return this.ProcessAead(data, offset, count, final); }

		private byte[] ProcessAead(byte[] data, int offset, int count, bool final)
		{
			if (this.aead == null)
			{
				throw new CryptographicException("The AEAD IV is not set.");
			}
			try
			{
				byte[] output = new byte[final ? this.aead.GetOutputSize(count) : this.aead.GetUpdateOutputSize(count)];
				int length = this.aead.ProcessBytes(data, offset, count, output, 0);
				if (final)
				{
					length += this.aead.DoFinal(output, length);
				}
				return StringUtil.P(output, 0, length);
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
			catch (DataLengthException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
		}

		// 088's ManagedSymmetricProvider.Process (a piece, or the last one with its padding)
		private byte[] Stream(byte[] data, int offset, int count, bool final)
		{
			try
			{
				return final ? this.cipher.DoFinal(data, offset, count) : this.cipher.ProcessBytes(data, offset, count) ?? new byte[0];
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
			catch (DataLengthException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
		}

		private static IBlockCipher Engine(string name, byte[] iv)
		{
			switch (name)
			{
				case "aes": return AesUtilities.CreateEngine();
				case "3des": case "tripledes": return new DesEdeEngine();
				case "des": return new DesEngine();
				case "rc2": return new RC2Engine();
				case "cast5": case "cast128": return new Cast5Engine();
				case "blowfish": return new BlowfishEngine();
				case "twofish": return new TwofishEngine();
				case "idea": return new IdeaEngine();
				case "tea": return new TeaEngine();
				case "xtea": case "blocktea": return new XteaEngine();
				case "rijndael": return new RijndaelEngine(iv != null && iv.Length > 0 ? iv.Length * 8 : 128);
				default: throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
			}
		}

		private static IBufferedCipher Mode(IBlockCipher engine, CipherMode mode, PaddingMode padding, int feedbackBits)
		{
			switch ((int)mode)
			{
				case (int)CipherMode.CBC: return Padded(new CbcBlockCipher(engine), padding);
				case (int)CipherMode.ECB: return Padded(engine, padding);
				case (int)CipherMode.OFB: return new BufferedBlockCipher(new OfbBlockCipher(engine, feedbackBits));
				case (int)CipherMode.CFB: return new BufferedBlockCipher(new CfbBlockCipher(engine, feedbackBits));
				case (int)CipherMode.CTS: return new CtsBlockCipher(new CbcBlockCipher(engine));
				case 6: return new BufferedBlockCipher(new SicBlockCipher(engine));
				default: throw new CryptographicException("Unsupported cipher mode.");
			}
		}

		private static IBufferedCipher Padded(IBlockCipher mode, PaddingMode padding)
		{
			switch (padding)
			{
				case PaddingMode.PKCS7: return new PaddedBufferedBlockCipher(mode, new Pkcs7Padding());
				case PaddingMode.Zeros: return new PaddedBufferedBlockCipher(mode, new ZeroBytePadding());
				case PaddingMode.ANSIX923: return new PaddedBufferedBlockCipher(mode, new X923Padding());
				case PaddingMode.ISO10126: return new PaddedBufferedBlockCipher(mode, new ISO10126d2Padding());
				default: return new BufferedBlockCipher(mode);
			}
		}

		private static int FeedbackSize(string options, int blockBits)
		{
			const string key = "FeedbackSize=";
			int start = options == null ? -1 : options.IndexOf(key, StringComparison.OrdinalIgnoreCase);
			if (start < 0)
			{
				return blockBits;
			}
			start += key.Length;
			int end = start;
			while (end < options.Length && char.IsDigit(options[end]))
			{
				end++;
			}
			return int.Parse(options.Substring(start, end - start), System.Globalization.CultureInfo.InvariantCulture);
		}

		// 088's CryptoService.GetSymmetricBlockSize (bits)
		public static int yZ(string algorithm)
		{
			switch (algorithm.ToLowerInvariant())
			{
				case "aes": case "aes-ccm": case "aes-ocb": case "twofish": case "rijndael": case "aes-gcm": case "chacha20-poly1305": return 128;
				case "3des": case "tripledes": case "des": case "rc2": case "cast5": case "cast128": case "blowfish": case "idea": case "rc4": case "arcfour": case "tea": case "xtea": case "blocktea": case "xxtea": case "correctedblocktea": return 64;
				case "chacha20": case "salsa20": return 512;
			}
			return -1;
		}

		// 088's CryptoService.GetSymmetricKeySize (bits)
		public static int yP(string algorithm)
		{
			switch (algorithm.ToLowerInvariant())
			{
				case "aes": case "aes-ccm": case "aes-ocb": case "twofish": case "rijndael": case "chacha20": case "salsa20": case "aes-gcm": case "chacha20-poly1305": return 256;
				case "3des": case "tripledes": case "cast5": case "cast128": case "blowfish": case "idea": case "rc4": case "arcfour": case "tea": case "xtea": case "blocktea": case "xxtea": case "correctedblocktea": return 128;
				case "des": case "rc2": return 64;
			}
			return -1;
		}

		// 088's CryptoService.IsKeySizeAllowed: min, max and step of the key in bits
		public static bool YE(string algorithm, int keySize)
		{
			int[] range;
			switch (algorithm.ToLowerInvariant())
			{
				case "aes": case "rijndael": range = new[] { 128, 256, 64 }; break;
				case "aes-gcm": range = new[] { 128, 256, 8 }; break;
				case "des": range = new[] { 64, 64, 0 }; break;
				case "idea": case "tea": range = new[] { 128, 128, 0 }; break;
				case "rc2": case "cast5": case "cast128": range = new[] { 112, 128, 8 }; break;
				case "rc4": case "arcfour": range = new[] { 112, 2048, 8 }; break;
				case "3des": case "tripledes": range = new[] { 128, 192, 64 }; break;
				case "blowfish": range = new[] { 112, 448, 1 }; break;
				case "twofish": range = new[] { 128, 256, 8 }; break;
				case "chacha20": case "chacha20-poly1305": range = new[] { 256, 256, 0 }; break;
				case "salsa20": range = new[] { 128, 256, 128 }; break;
				default: range = new[] { 0, 0, 0 }; break;
			}
			return InRange(keySize, range);
		}

		// 088's CryptoService.IsKeySizeSupported: min, max and step of the block in bits
		public static bool YQ(string algorithm, int blockSize)
		{
			int[] range;
			switch (algorithm.ToLowerInvariant())
			{
				case "aes": case "aes-gcm": case "twofish": range = new[] { 128, 128, 0 }; break;
				case "rc4": case "arcfour": range = new[] { 8, 2048, 8 }; break;
				case "xxtea": case "correctedblocktea": range = new[] { 64, int.MaxValue, 32 }; break;
				case "rijndael": range = new[] { 128, 256, 64 }; break;
				case "chacha20": case "chacha20-poly1305": case "salsa20": range = new[] { 512, 512, 0 }; break;
				case "des": case "idea": case "rc2": case "3des": case "tripledes": case "blowfish": case "cast5": case "cast128": case "tea": case "xtea": case "blocktea": range = new[] { 64, 64, 0 }; break;
				default: range = new[] { 0, 0, 0 }; break;
			}
			return InRange(blockSize, range);
		}

		private static bool InRange(int size, int[] range) { return size >= range[0] && size <= range[1] && (range[2] == 0 || size % range[2] == 0); }

		// whether the FIPS mode lets a cipher through besides AES (CryptoService's ids: 2 is 3DES)
		public static bool yS(int id) { return id == 0 || id == 2; }

		// 088's CryptoService.DeriveKeyPbkdf2 (the name "HMACSHA1" .. "HMACSHA512", as CipherProcessor writes it)
		public static byte[] q(string hmacName, byte[] password, byte[] salt, int iterations, int length)
		{
			string hash = hmacName.ToUpperInvariant().Replace("HMAC", "");
			return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, new HashAlgorithmName(hash == "RIPEMD160" ? "SHA1" : hash), length);
		}
	}

	/// <summary>
	/// PBKDF1 of the cipher's KeyPassword when its algorithm is a plain hash (SHA1, MD5), which no part holds: .NET's
	/// PasswordDeriveBytes (PBKDF1 with its extension past one hash) gives the key and then the IV.
	/// </summary>
	internal sealed class Pbkdf1Generator
	{
		private byte[] salt = new byte[0];
		private string hashName = "SHA1";
		private string password = "";

		public void M(byte[] value) { this.salt = value ?? new byte[0]; }

		public void S(string name) { this.hashName = name; }

		public void g(string value) { this.password = value ?? ""; }

		public void c(int iterations, byte[] key, byte[] iv)
		{
#pragma warning disable SYSLIB0041
			using (PasswordDeriveBytes deriver = new PasswordDeriveBytes(this.password, this.salt, this.hashName, iterations))
#pragma warning restore SYSLIB0041
			{
				Array.Copy(deriver.GetBytes(key.Length), key, key.Length);
				Array.Copy(deriver.GetBytes(iv.Length), iv, iv.Length);
			}
		}
	}

	internal partial class ConfigBase
	{
		// 089's Buffers(context): a component made with its settings object (no member of the base reads it)
		public ConfigBase(object config) { }

		// 089's Buffers.FL: a setting asked ("Name") or set ("Name=value"); the base knows UseFIPSCompliantAPI
		protected internal virtual string ProcessProperty(SettingReader setting)
		{
			if (setting.a("UseFIPSCompliantAPI"))
			{
				if (setting.P())
				{
					return SecurityConfig.UseFipsCompliantApi.ToString();
				}
				SecurityConfig.UseFipsCompliantApi = setting.l();
			}
			return "";
		}

		// 089's Buffers.ReportError: the component's error event; the base does nothing
		public virtual void ReportMessage(int code, string message) { }
	}

	/// <summary>The owner of a CipherProcessor that hears its events: Kp an error (code, message), KI the progress (bytes, percent).</summary>
	internal interface ILinkSink
	{
		void Kp(int code, string message);

		void KI(long bytesProcessed, int percent);
	}

	internal static class CipherUtil
	{
		// the bytes as hex text appended
		public static void E(byte[] data, int length, ByteBuffer output) { output.S(Convert.ToHexString(data, 0, length)); }

		// hex text decoded and appended
		public static void o(string hex, ByteBuffer output) { output.H(Convert.FromHexString(hex ?? "")); }

		// whether the text is hex
		public static bool i(string text)
		{
			if (string.IsNullOrEmpty(text) || text.Length % 2 != 0)
			{
				return false;
			}
			foreach (char c in text)
			{
				if (!B(c))
				{
					return false;
				}
			}
			return true;
		}

		// whether a character is a hex digit
		public static bool B(char c) { return Uri.IsHexDigit(c); }

		// whether a file is there
		public static bool P(string path) { return File.Exists(path); }

		// a file's length
		public static long V(string path) { return new FileInfo(path).Length; }

		// random bytes appended (a new IV)
		public static void a(ByteBuffer output, int count) { output.H(RandomNumberGenerator.GetBytes(count)); }

		// the error of a cipher the FIPS mode refuses
		public static void W(string algorithm) { throw new CryptoException(501, algorithm + " is not a FIPS compliant algorithm."); }

		// a piece of output in the cipher's EncryptedDataEncoding (1 Base64, 2 hex, 3 base64url; 0 as it is)
		public static byte[] q(int encoding, byte[] data, int offset, int length)
		{
			byte[] part = StringUtil.P(data, offset, length);
			switch (encoding)
			{
				case 1: return Encoding.ASCII.GetBytes(Convert.ToBase64String(part));
				case 2: return Encoding.ASCII.GetBytes(Convert.ToHexString(part));
				case 3: return Encoding.ASCII.GetBytes(PkceHelper.Base64Url(part));
			}
			return part;
		}

		// a piece of input decoded from the cipher's EncryptedDataEncoding
		public static byte[] P(int encoding, byte[] data, int offset, int length)
		{
			string text = Encoding.ASCII.GetString(data, offset, length).Trim();
			switch (encoding)
			{
				case 1: return Convert.FromBase64String(text);
				case 2: return Convert.FromHexString(text);
				case 3:
					text = text.Replace('-', '+').Replace('_', '/');
					return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
			}
			return StringUtil.P(data, offset, length);
		}
	}

	internal static partial class StringUtil
	{
		// 088's StringUtil2.V: bytes decoded from a coding (1 Base64, Pkcs12Container's store; 8 hex text)
		public static byte[] r(int kind, byte[] data)
		{
			if (kind == 1)
			{
				return Convert.FromBase64String(Encoding.ASCII.GetString(data));
			}
			if (kind != 8)
			{
				throw new ArgumentOutOfRangeException("kind", kind, "Unknown byte encoding.");
			}
			return Convert.FromHexString(Encoding.ASCII.GetString(data).Trim());
		}
	}

	internal static partial class PacketByteBufferNames
	{
		// the text put in lower case (CipherProcessor's KeyPasswordAlgorithm before its checks)
		public static void B(this ByteBuffer buffer) { buffer.B(buffer.P().ToLowerInvariant()); }
	}

	internal partial class ByteQueue
	{
		// the first count bytes dropped
		public void mE(int count) { this.data = StringUtil.P(this.data, count, this.data.Length - count); }

		// all the bytes of an array appended
		public void j(byte[] value) { this.F(value, value.Length); }
	}

	internal abstract partial class DataStream
	{
		// a buffer read (the count, 0 or less at the end)
		public int Tf(byte[] data) { return this.ReadBuffer(data); }

		// a range written
		public void ms(byte[] data, int offset, int count) { this.AppendBytes(data, offset, count); }

		// an array written
		public void KJ(byte[] data) { this.WriteAll(data); }

		// the length of the stream, -1 when it has none
		public virtual long vz() { return -1; }

		// closed
		public virtual void An() { }
	}

	/// <summary>A stream over a .NET stream (the file streams of CipherProcessor).</summary>
	internal abstract class WrappedDataStream : DataStream
	{
		protected readonly Stream stream;

		protected WrappedDataStream(Stream stream) { this.stream = stream; }

		public override int ReadNextByte() { return stream.ReadByte(); }

		public override int ReadBuffer(byte[] data) { return stream.Read(data, 0, data.Length); }

		public override int ReadBlock(byte[] data, int offset, int count) { return stream.Read(data, offset, count); }

		public override void WriteAll(byte[] data) { stream.Write(data, 0, data.Length); }

		public override void AppendBytes(byte[] data, int offset, int count) { stream.Write(data, offset, count); }

		public override long vz() { return stream.CanSeek ? stream.Length : -1; }

		public override void An() { stream.Dispose(); }
	}

	/// <summary>A file read (CipherProcessor's InputFile).</summary>
	internal sealed partial class FileReaderStream : WrappedDataStream
	{
		public FileReaderStream(string path) : base(File.OpenRead(path)) { }
	}

	/// <summary>A file written anew (CipherProcessor's OutputFile).</summary>
	internal sealed partial class FileByteSink : WrappedDataStream
	{
		public FileByteSink(string path) : base(File.Create(path)) { }
	}

	/// <summary>Bytes read (CipherProcessor's InputMessage).</summary>
	internal sealed class ByteArraySource : WrappedDataStream
	{
		public ByteArraySource(byte[] data) : base(new MemoryStream(data ?? new byte[0], false)) { }
	}

	/// <summary>Bytes written in memory (CipherProcessor's OutputMessage): F the bytes written.</summary>
	internal sealed class MemorySink : WrappedDataStream
	{
		public MemorySink() : base(new MemoryStream()) { }

		public byte[] F() { return ((MemoryStream)stream).ToArray(); }
	}
}
