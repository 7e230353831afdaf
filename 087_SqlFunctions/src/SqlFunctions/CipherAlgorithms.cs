using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace SqlFunctions
{
	// SymmetricCipher's TEA settings: a sets the XTEA rounds, i the XTEA variant
	internal interface ITeaAlgorithm { void a(int rounds); void i(int variant); }

	// SymmetricCipher's TEA rounds
	internal interface IRoundsConfigurable { void O(int rounds); }

	// SymmetricCipher's Salsa20 settings: m the variant (0 Salsa20, 1 XSalsa20, as GetIvSize reads it), d the rounds
	internal interface ISalsaAlgorithm { void m(int variant); void d(int rounds); }

	// SymmetricCipher's ChaCha20 initial block counter
	internal interface IInitialCounterAlgorithm { void X(long counter); }

	// SymmetricCipher's ChaCha20-Poly1305 initial block counter
	internal interface IChaChaAlgorithm { void O(long counter); }

	// SymmetricCipher's AEAD calls (090's CryptoAlgorithm.a(iv, tag, aad)): i checks and sets the IV, b the additional
	// data, n the expected tag, Q the tag length in bits
	internal interface IAeadAlgorithm
	{
		bool i(byte[] iv);
		void b(byte[] associatedData);
		void n(byte[] tag);
		void Q(int tagBits);
		ICryptoTransform CreateEncryptor();
		ICryptoTransform CreateDecryptor();
	}

	// SymmetricCipher's AEAD transform calls: pB the expected tag (cut from the input), KR the tag made by encryption
	internal partial interface IAuthTagTransform : ICryptoTransform
	{
		void pB(byte[] tag);
		byte[] KR();
	}

	// SymmetricCipher's XTS cast targets (the data-unit length and initial tweak); no 087 transform is one, because
	// XTS has no provider and AlgorithmFactory.f refuses it, as 089's and 090's CipherProcessor twins do
	internal interface XtsCipherTransform { void L(int dataUnitLength); void w(long tweak); }

	internal interface XtsStreamTransform { void w(int dataUnitLength); void L(long tweak); }

	/// <summary>A SymmetricAlgorithm over a BouncyCastle engine (089's HashTransform.a / 090's CryptoAlgorithm, with their
	/// key and block size tables), so that SymmetricCipher can set its mode, padding, sizes, key and IV.</summary>
	internal class BcSymmetricAlgorithm : SymmetricAlgorithm, ITeaAlgorithm, IRoundsConfigurable, ISalsaAlgorithm, IInitialCounterAlgorithm
	{
		private readonly string name;
		private int rounds;
		private int salsaVariant;
		private long counter;

		public BcSymmetricAlgorithm(string name)
		{
			this.name = name.ToLowerInvariant();
			int[] keys = KeyRange(this.name), blocks = BlockRange(this.name);
			LegalKeySizesValue = new[] { new KeySizes(keys[0], keys[1], keys[2]) };
			LegalBlockSizesValue = new[] { new KeySizes(blocks[0], blocks[1], blocks[2]) };
			KeySizeValue = DefaultKeySize(this.name);
			BlockSizeValue = DefaultBlockSize(this.name);
			FeedbackSizeValue = BlockSizeValue;
			rounds = this.name == "salsa20" ? 20 : 64;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.PKCS7;
		}

		public override int KeySize
		{
			get { return KeySizeValue; }
			set { if (!ValidKeySize(value)) throw new AlgorithmException("Key size is not valid for this algorithm."); KeySizeValue = value; KeyValue = null; }
		}

		public override int BlockSize
		{
			get { return BlockSizeValue; }
			set
			{
				if (!Fits(value, LegalBlockSizesValue[0])) throw new AlgorithmException("Block size is not valid for this algorithm.");
				BlockSizeValue = value;
				IVValue = null;
			}
		}

		// stream ciphers take nonces of their own length (ChaCha20 8 or 12 bytes, Salsa20 8, XSalsa20 24)
		public override byte[] IV
		{
			get { if (IVValue == null) GenerateIV(); return (byte[])IVValue.Clone(); }
			set { IVValue = (byte[])value.Clone(); }
		}

		public override void GenerateIV() { IVValue = RandomNumberGenerator.GetBytes(BlockSizeValue / 8); }

		public override void GenerateKey() { KeyValue = RandomNumberGenerator.GetBytes(KeySizeValue / 8); }

		// AlgorithmFactory.f: any mode number (6 CTR too, which SymmetricAlgorithm's setter refuses), checked when the
		// transform is made
		public override CipherMode Mode
		{
			get { return ModeValue; }
			set { ModeValue = value; }
		}

		// AlgorithmFactory.m: any padding number, unchecked as the mode (an unknown one pads nothing)
		public override PaddingMode Padding
		{
			get { return PaddingValue; }
			set { PaddingValue = value; }
		}

		public void a(int value) { rounds = value; }

		// only the standard XTEA (0) is known
		public void i(int variant) { if (variant != 0) throw new AlgorithmException("Unsupported XTEA algorithm."); }

		public void O(int value) { rounds = value; }

		public void m(int variant) { salsaVariant = variant; }

		public void d(int value)
		{
			if (value != 8 && value != 12 && value != 20) throw new AlgorithmException("The number of rounds must be 8, 12, or 20.");
			rounds = value;
		}

		public void X(long value) { counter = value; }

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return Create(true, rgbKey, rgbIV); }

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return Create(false, rgbKey, rgbIV); }

		private ICryptoTransform Create(bool encrypt, byte[] key, byte[] iv)
		{
			ICipherParameters parameters = new KeyParameter(key);
			IBufferedCipher cipher;
			int blockBytes = BlockSizeValue / 8;
			switch (name)
			{
				case "rc4":
					cipher = new BufferedStreamCipher(new RC4Engine());
					break;
				case "chacha20":
					cipher = new BufferedStreamCipher(iv.Length == 12 ? new ChaCha7539Engine() : new ChaChaEngine());
					parameters = new ParametersWithIV(parameters, iv);
					break;
				case "salsa20":
					if (salsaVariant == 1 && rounds != 20) throw new AlgorithmException("XSalsa20 has 20 rounds.");
					cipher = new BufferedStreamCipher(salsaVariant == 1 ? new XSalsa20Engine() : new Salsa20Engine(rounds));
					parameters = new ParametersWithIV(parameters, iv);
					break;
				default:
					IBlockCipher block = Engine();
					if (ModeValue != CipherMode.ECB) parameters = new ParametersWithIV(parameters, iv, 0, block.GetBlockSize());
					cipher = WithMode(block);
					break;
			}
			cipher.Init(encrypt, parameters);
			// the ChaCha20 keystream moved on to the initial block counter
			if (name == "chacha20" && counter > 0)
			{
				byte[] skip = new byte[64];
				for (long n = 0; n < counter; n++) cipher.ProcessBytes(skip, 0, 64, skip, 0);
			}
			return new BcCryptoTransform(cipher, blockBytes);
		}

		private IBlockCipher Engine()
		{
			switch (name)
			{
				case "aes": return AesUtilities.CreateEngine();
				case "3des": case "tripledes": return new DesEdeEngine();
				case "des": return new DesEngine();
				case "rc2": return new RC2Engine();
				case "cast5": return new Cast5Engine();
				case "blowfish": return new BlowfishEngine();
				case "twofish": return new TwofishEngine();
				case "idea": return new IdeaEngine();
				case "tea": return new TeaFamilyEngine(false, rounds);
				case "xtea": return new TeaFamilyEngine(true, rounds);
				case "xxtea": return new XxteaEngine(BlockSizeValue / 8);
				case "rijndael": return new RijndaelEngine(BlockSizeValue);
				default: throw new AlgorithmException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
			}
		}

		// 089's HashTransform.Mode and Padded (WithMode here: Mode is the property)
		private IBufferedCipher WithMode(IBlockCipher block)
		{
			int feedback = FeedbackSizeValue;
			switch ((int)ModeValue)
			{
				case (int)CipherMode.CBC: return Padded(new CbcBlockCipher(block));
				case (int)CipherMode.ECB: return Padded(block);
				case (int)CipherMode.OFB: return new BufferedBlockCipher(new OfbBlockCipher(block, feedback));
				case (int)CipherMode.CFB: return new BufferedBlockCipher(new CfbBlockCipher(block, feedback));
				case (int)CipherMode.CTS: return new CtsBlockCipher(new CbcBlockCipher(block));
				case 6: return new BufferedBlockCipher(new SicBlockCipher(block));
				default: throw new AlgorithmException("Unsupported cipher mode.");
			}
		}

		private IBufferedCipher Padded(IBlockCipher mode)
		{
			switch (PaddingValue)
			{
				case PaddingMode.PKCS7: return new PaddedBufferedBlockCipher(mode, new Pkcs7Padding());
				case PaddingMode.Zeros: return new PaddedBufferedBlockCipher(mode, new ZeroBytePadding());
				case PaddingMode.ANSIX923: return new PaddedBufferedBlockCipher(mode, new X923Padding());
				case PaddingMode.ISO10126: return new PaddedBufferedBlockCipher(mode, new ISO10126d2Padding());
				default: return new BufferedBlockCipher(mode);
			}
		}

		private static bool Fits(int size, KeySizes range) { return size >= range.MinSize && size <= range.MaxSize && (range.SkipSize == 0 || (size - range.MinSize) % range.SkipSize == 0); }

		// 089's HashTransform.Jp: bits
		private static int DefaultBlockSize(string name)
		{
			switch (name)
			{
				case "aes": case "twofish": case "rijndael": return 128;
				case "chacha20": case "salsa20": return 512;
				default: return 64;
			}
		}

		// 089's HashTransform.Jk: bits
		private static int DefaultKeySize(string name)
		{
			switch (name)
			{
				case "aes": case "twofish": case "rijndael": case "chacha20": case "salsa20": return 256;
				case "des": case "rc2": return 64;
				default: return 128;
			}
		}

		// 089's HashTransform.rS: min, max and step of the key in bits
		private static int[] KeyRange(string name)
		{
			switch (name)
			{
				case "aes": case "rijndael": return new[] { 128, 256, 64 };
				case "des": return new[] { 64, 64, 0 };
				case "idea": case "tea": case "xtea": case "xxtea": return new[] { 128, 128, 0 };
				case "rc2": case "cast5": return new[] { 112, 128, 8 };
				case "rc4": return new[] { 112, 2048, 8 };
				case "3des": case "tripledes": return new[] { 128, 192, 64 };
				case "blowfish": return new[] { 112, 448, 1 };
				case "twofish": return new[] { 128, 256, 8 };
				case "chacha20": return new[] { 256, 256, 0 };
				case "salsa20": return new[] { 128, 256, 128 };
				default: throw new AlgorithmException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
			}
		}

		// 089's HashTransform.rv: min, max and step of the block in bits
		private static int[] BlockRange(string name)
		{
			switch (name)
			{
				case "aes": case "twofish": return new[] { 128, 128, 0 };
				case "rc4": return new[] { 8, 2048, 8 };
				case "xxtea": return new[] { 64, int.MaxValue - 31, 32 };
				case "rijndael": return new[] { 128, 256, 64 };
				case "chacha20": case "salsa20": return new[] { 512, 512, 0 };
				default: return new[] { 64, 64, 0 };
			}
		}
	}

	// SymmetricCipher's FIPS-mode AES (CipherMode 3, or 7 with padding mode 2): AES over the BouncyCastle engine
	internal sealed class LegacyAesAlgorithm : BcSymmetricAlgorithm
	{
		public LegacyAesAlgorithm() : base("aes") { }
	}

	/// <summary>An ICryptoTransform over a BouncyCastle buffered cipher (089's HashTransform.Symmetric).</summary>
	internal sealed class BcCryptoTransform : ICryptoTransform
	{
		private readonly IBufferedCipher cipher;
		private readonly int blockBytes;

		public BcCryptoTransform(IBufferedCipher cipher, int blockBytes) { this.cipher = cipher; this.blockBytes = blockBytes; }

		public int InputBlockSize { get { return blockBytes; } }
		public int OutputBlockSize { get { return blockBytes; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public bool CanReuseTransform { get { return false; } }

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			try { return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset); }
			catch (CryptoException ex) { throw new CryptographicException(ex.Message, ex); }
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			try { return cipher.DoFinal(inputBuffer, inputOffset, inputCount); }
			catch (CryptoException ex) { throw new CryptographicException(ex.Message, ex); }
		}

		public void Dispose() { }
	}
}
