using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// AlgorithmFactory's hashes as HashComputer asks for them by name and provider: .NET's algorithms for every
	/// provider (1 managed, 2 FIPS, 3 the platform's: .NET has one implementation of each); SHA-3 as Sha3Hash, MD5SHA1 as
	/// Md5Sha1Hash (088's twin); the names .NET does not give (sha224, SHA512/224, SHA512/256, md2, md4, ripemd160,
	/// hmacsha224, hmacripemd160) raise AlgorithmException, which HashComputer reports as an unsupported algorithm.
	/// </summary>
	internal static partial class AlgorithmFactory
	{
		// HashComputer.CreateHasher: a hash by name
		public static HashAlgorithm CreateHashAlgorithm(string name, int provider)
		{
			switch (name)
			{
				case "sha1": return SHA1.Create();
				case "sha256": return SHA256.Create();
				case "sha384": return SHA384.Create();
				case "sha512": return SHA512.Create();
				case "md5": return MD5.Create();
				case "md5sha1": return new Md5Sha1Hash();
				case "sha3_256": return new Sha3Hash(256);
				case "sha3_384": return new Sha3Hash(384);
				case "sha3_512": return new Sha3Hash(512);
			}
			throw new AlgorithmException("Hash algorithm " + name + " is not supported.");
		}

		// HashComputer.CreateHasher: an HMAC by name (its key set by SetKey)
		public static KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
		{
			switch (name)
			{
				case "hmacmd5": return new HMACMD5();
				case "hmacsha1": return new HMACSHA1();
				case "hmacsha256": return new HMACSHA256();
				case "hmacsha384": return new HMACSHA384();
				case "hmacsha512": return new HMACSHA512();
			}
			throw new AlgorithmException("Hash algorithm " + name + " is not supported.");
		}

		// HashComputer.GetHashSize: the digest's size in bits
		public static int GetHashSize(HashAlgorithm algorithm)
		{
			return algorithm.HashSize;
		}

		// HashComputer.ProcessBlock: the digest of a finished hash
		public static byte[] GetHashValue(HashAlgorithm algorithm)
		{
			return algorithm.Hash;
		}

		// HashComputer.ProcessBlock: the HMAC's key, once per hash
		public static void SetKey(KeyedHashAlgorithm algorithm, byte[] key)
		{
			algorithm.Key = key;
		}
	}

	/// <summary>SHA-3 (FIPS 202) of 256, 384 or 512 bits over .NET's SHA3 classes, as HashComputer casts its
	/// hasher for algorithms 17-20; SHA3-224, which .NET does not give, is not made.</summary>
	internal sealed class Sha3Hash : HashAlgorithm
	{
		private readonly IncrementalHash inner;

		public Sha3Hash(int bits)
		{
			if (!SHA3_256.IsSupported)
			{
				throw new AlgorithmException("SHA-3 is not supported on this platform.");
			}
			this.inner = IncrementalHash.CreateHash(bits == 256 ? HashAlgorithmName.SHA3_256 : bits == 384 ? HashAlgorithmName.SHA3_384 : HashAlgorithmName.SHA3_512);
			this.HashSizeValue = bits;
		}

		// HashComputer's "SHA3Version" setting, 1 by default: FIPS 202, the only version .NET gives (the caller settles the
		// default; another version is refused)
		public void SetVersion(int version)
		{
			if (version != 1)
			{
				throw new CngException(101, "Unsupported SHA-3 version.");
			}
		}

		public override void Initialize() { }

		protected override void HashCore(byte[] array, int ibStart, int cbSize) { this.inner.AppendData(array, ibStart, cbSize); }

		protected override byte[] HashFinal() { return this.inner.GetHashAndReset(); }
	}

	/// <summary>MD5 and SHA-1 of the same data side by side, 36 bytes (as 088's Md5Sha1Hash), HashComputer's "md5sha1".</summary>
	internal sealed class Md5Sha1Hash : HashAlgorithm
	{
		private readonly IncrementalHash md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
		private readonly IncrementalHash sha1 = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);

		public Md5Sha1Hash() { HashSizeValue = 288; }

		public override void Initialize() { }

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			md5.AppendData(array, ibStart, cbSize);
			sha1.AppendData(array, ibStart, cbSize);
		}

		protected override byte[] HashFinal()
		{
			byte[] result = new byte[36];
			md5.GetHashAndReset().CopyTo(result, 0);
			sha1.GetHashAndReset().CopyTo(result, 16);
			return result;
		}
	}
}
