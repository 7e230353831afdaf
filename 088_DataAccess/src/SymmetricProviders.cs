using System;
using System.Globalization;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>
	/// The symmetric providers of CryptoService (ids 0-16), which no part holds, under the names CryptoService calls them
	/// by: t(name, key, iv, encrypt, mode, padding, options) sets the cipher up (CryptoService's lowercased name; the mode
	/// .NET's CipherMode, 6 counter mode as TlsHandshake's ticket cipher uses it with no padding in both directions and
	/// TripleDesCipher builds it on ECB; options "FeedbackSize=n" the CFB/OFB segment in bits, as ValidateSymmetricAlgorithm
	/// reads it), Xe and Xu encrypt and decrypt a piece (final ends the message and handles the padding). The AEAD calls
	/// (SetSymmetricIv's NO, SymmetricEncryptFinal's Xc, SymmetricDecryptFinal's XW) are in SymmetricProvider.cs.
	/// </summary>
	internal abstract partial class SymmetricProvider
	{
		public abstract void t(string name, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options);
		public abstract byte[] Xe(byte[] data, int offset, int count, bool final);
		public abstract byte[] Xu(byte[] data, int offset, int count, bool final);
	}

	/// <summary>The managed symmetric provider (provider type 0): the block and stream ciphers of GetSymmetricAlgorithmId over BouncyCastle's engines.</summary>
	internal partial class ManagedSymmetricProvider : SymmetricProvider
	{
		private IBufferedCipher cipher;

		public override void t(string name, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options)
		{
			ICipherParameters parameters = new KeyParameter(key);
			switch (name)
			{
				case "aes-gcm": case "chacha20-poly1305":
					SetAead(name, key, encrypt);
					return;
				case "rc4": case "arcfour":
					cipher = new BufferedStreamCipher(new RC4Engine());
					break;
				case "chacha20":
					cipher = new BufferedStreamCipher(iv.Length == 12 ? new ChaCha7539Engine() : new ChaChaEngine());
					parameters = new ParametersWithIV(parameters, iv);
					break;
				case "salsa20":
					cipher = new BufferedStreamCipher(new Salsa20Engine());
					parameters = new ParametersWithIV(parameters, iv);
					break;
				default:
					IBlockCipher engine = Engine(name, iv);
					if (mode != CipherMode.ECB)
					{
						parameters = new ParametersWithIV(parameters, iv, 0, engine.GetBlockSize());
					}
					cipher = Mode(engine, mode, padding, FeedbackSize(options, engine.GetBlockSize() * 8));
					break;
			}
			cipher.Init(encrypt, parameters);
		}

		public override byte[] Xe(byte[] data, int offset, int count, bool final)
		{
			return Process(data, offset, count, final);
		}

		public override byte[] Xu(byte[] data, int offset, int count, bool final)
		{
			return Process(data, offset, count, final);
		}

		private byte[] Process(byte[] data, int offset, int count, bool final)
		{
			try
			{
				return final ? cipher.DoFinal(data, offset, count) : cipher.ProcessBytes(data, offset, count) ?? new byte[0];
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
			return int.Parse(options.Substring(start, end - start), CultureInfo.InvariantCulture);
		}
	}

	/// <summary>The FIPS symmetric provider (FIPS mode): the ciphers ValidateSymmetricAlgorithm lets through there (AES, 3DES without CTS or OFB).</summary>
	internal sealed class FipsSymmetricProvider : ManagedSymmetricProvider
	{
	}

	/// <summary>The CNG symmetric provider (provider type 2): the ciphers ValidateSymmetricAlgorithm lets through for CNG.</summary>
	internal sealed class CngSymmetricProvider : ManagedSymmetricProvider
	{
	}

	/// <summary>The CryptoAPI symmetric provider (provider type 1, OpenPgpUtil's legacy AES): the same ciphers; its padding helpers are in src/CapiSymmetricProvider.cs.</summary>
	internal partial class CapiSymmetricProvider : ManagedSymmetricProvider
	{
	}
}
