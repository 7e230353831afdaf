using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>
	/// The hash providers of CryptoService (ids 23-45), which no part holds, under the names CryptoService calls them by:
	/// HF(name) chooses the algorithm by CryptoService's lowercased name, XL(data, offset, count, final) appends (final
	/// ends the hash), et() gives the value, eB() a copy in the same state (Clone), ey() frees the state (FinishOperation).
	/// </summary>
	internal abstract class HashProvider
	{
		public abstract void HF(string name);
		public abstract void XL(byte[] data, int offset, int count, bool final);
		public abstract byte[] et();
		public abstract HashProvider eB();
		public abstract void ey();
	}

	/// <summary>
	/// The managed hash provider (provider type 0): every name of CryptoService's hash id table, over BouncyCastle's digests
	/// (md5sha1 is the MD5 and SHA-1 values side by side, as TLS 1.0 signs them).
	/// </summary>
	internal class ManagedHashProvider : HashProvider
	{
		private IDigest digest;
		private IDigest second;
		private byte[] value;

		public override void HF(string name)
		{
			second = null;
			value = null;
			switch (name)
			{
				case "sha1": case "sha-1": digest = new Sha1Digest(); break;
				case "md5": digest = new MD5Digest(); break;
				case "sha256": case "sha-256": digest = new Sha256Digest(); break;
				case "sha224": case "sha-224": digest = new Sha224Digest(); break;
				case "sha512": case "sha-512": digest = new Sha512Digest(); break;
				case "sha512/224": case "sha-512/224": digest = new Sha512tDigest(224); break;
				case "sha512/256": case "sha-512/256": digest = new Sha512tDigest(256); break;
				case "sha384": case "sha-384": digest = new Sha384Digest(); break;
				case "sha3_224": case "sha3-224": digest = new Sha3Digest(224); break;
				case "sha3_256": case "sha3-256": digest = new Sha3Digest(256); break;
				case "sha3_384": case "sha3-384": digest = new Sha3Digest(384); break;
				case "sha3_512": case "sha3-512": digest = new Sha3Digest(512); break;
				case "keccak224": digest = new KeccakDigest(224); break;
				case "keccak256": digest = new KeccakDigest(256); break;
				case "keccak384": digest = new KeccakDigest(384); break;
				case "keccak512": digest = new KeccakDigest(512); break;
				case "shake128": digest = new ShakeDigest(128); break;
				case "shake256": digest = new ShakeDigest(256); break;
				case "md4": digest = new MD4Digest(); break;
				case "md2": digest = new MD2Digest(); break;
				case "md5sha1": digest = new MD5Digest(); second = new Sha1Digest(); break;
				case "blake2b": digest = new Blake2bDigest(512); break;
				case "ripemd160": case "ripemd-160": case "md160": digest = new RipeMD160Digest(); break;
				default: throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
			}
		}

		public override void XL(byte[] data, int offset, int count, bool final)
		{
			value = null;
			digest.BlockUpdate(data, offset, count);
			if (second != null)
			{
				second.BlockUpdate(data, offset, count);
			}
			if (final)
			{
				value = Finish();
			}
		}

		public override byte[] et()
		{
			if (value == null)
			{
				value = Finish();
			}
			return value;
		}

		public override HashProvider eB()
		{
			ManagedHashProvider copy = new ManagedHashProvider();
			copy.digest = Copy(digest);
			copy.second = second == null ? null : Copy(second);
			copy.value = value == null ? null : (byte[])value.Clone();
			return copy;
		}

		public override void ey()
		{
			digest?.Reset();
			second?.Reset();
			value = null;
		}

		private byte[] Finish()
		{
			byte[] result = new byte[digest.GetDigestSize() + (second == null ? 0 : second.GetDigestSize())];
			int length = digest.DoFinal(result, 0);
			if (second != null)
			{
				second.DoFinal(result, length);
			}
			return result;
		}

		private static IDigest Copy(IDigest source)
		{
			return (IDigest)((Org.BouncyCastle.Utilities.IMemoable)source).Copy();
		}
	}

	/// <summary>
	/// The FIPS hash provider (FIPS mode): the platform's hashes (.NET's, CNG on Windows), which ValidateHashAlgorithm
	/// limits to SHA-1, SHA-256, SHA-384 and SHA-512 there; x(flag) is provider type 1's flag (InitializeHashProvider).
	/// </summary>
	internal class FipsHashProvider : HashProvider
	{
		private IncrementalHash hash;
		private byte[] value;
		private bool flag;

		public void x(bool value) { flag = value; }

		public override void HF(string name)
		{
			value = null;
			hash = IncrementalHash.CreateHash(HashName(name));
		}

		public override void XL(byte[] data, int offset, int count, bool final)
		{
			value = null;
			hash.AppendData(data, offset, count);
			if (final)
			{
				value = hash.GetHashAndReset();
			}
		}

		public override byte[] et()
		{
			if (value == null)
			{
				value = hash.GetHashAndReset();
			}
			return value;
		}

		public override HashProvider eB()
		{
			FipsHashProvider copy = (FipsHashProvider)MemberwiseClone();
			copy.hash = hash.Clone();
			copy.value = value == null ? null : (byte[])value.Clone();
			return copy;
		}

		public override void ey()
		{
			hash?.Dispose();
			hash = null;
			value = null;
		}

		/// <summary>The platform name of a CryptoService hash name (sha1, md5, sha256, sha384, sha512 and their hyphenated forms).</summary>
		internal static HashAlgorithmName HashName(string name)
		{
			switch (name.Replace("-", "").ToLowerInvariant())
			{
				case "sha1": return HashAlgorithmName.SHA1;
				case "md5": return HashAlgorithmName.MD5;
				case "sha256": return HashAlgorithmName.SHA256;
				case "sha384": return HashAlgorithmName.SHA384;
				case "sha512": return HashAlgorithmName.SHA512;
				default: throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
			}
		}
	}

	/// <summary>The CNG hash provider (provider type 2): the platform's hashes, which accept MD5 besides FIPS's four (ValidateHashAlgorithm).</summary>
	internal sealed class CngHashProvider : FipsHashProvider
	{
	}

	/// <summary>
	/// The keyed hash providers of CryptoService (ids 46-52) under its names: yL(algorithm, key) chooses the HMAC by name
	/// (CryptoService's own spelling: hyphens and case do not count, as GetKeyedHashAlgorithmId reads it) and sets the key,
	/// ys(data, final) appends, eQ() gives the value, eK() frees the state.
	/// </summary>
	internal abstract class KeyedHashProvider
	{
		public abstract void yL(string algorithm, byte[] key);
		public abstract void ys(byte[] data, bool final);
		public abstract byte[] eQ();
		public abstract void eK();

		protected static string KeyedHashName(string algorithm)
		{
			return algorithm.ToLowerInvariant().Replace("-", "");
		}
	}

	/// <summary>The managed keyed hash provider (provider type 0): the seven HMACs of GetKeyedHashAlgorithmId over BouncyCastle's HMac.</summary>
	internal sealed class ManagedKeyedHashProvider : KeyedHashProvider
	{
		private HMac mac;
		private byte[] value;

		public override void yL(string algorithm, byte[] key)
		{
			IDigest digest;
			switch (KeyedHashName(algorithm))
			{
				case "hmacsha1": digest = new Sha1Digest(); break;
				case "hmacmd5": digest = new MD5Digest(); break;
				case "hmacsha256": digest = new Sha256Digest(); break;
				case "hmacsha224": digest = new Sha224Digest(); break;
				case "hmacsha384": digest = new Sha384Digest(); break;
				case "hmacsha512": digest = new Sha512Digest(); break;
				case "hmacripemd160": digest = new RipeMD160Digest(); break;
				default: throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
			}
			mac = new HMac(digest);
			mac.Init(new KeyParameter(key));
			value = null;
		}

		public override void ys(byte[] data, bool final)
		{
			value = null;
			mac.BlockUpdate(data, 0, data.Length);
			if (final)
			{
				value = Finish();
			}
		}

		public override byte[] eQ()
		{
			if (value == null)
			{
				value = Finish();
			}
			return value;
		}

		public override void eK()
		{
			mac?.Reset();
			value = null;
		}

		private byte[] Finish()
		{
			byte[] result = new byte[mac.GetMacSize()];
			mac.DoFinal(result, 0);
			return result;
		}
	}

	/// <summary>The FIPS keyed hash provider (FIPS mode or provider type 2): the platform's HMAC-SHA1/256/384/512, the four ValidateKeyedHashAlgorithm lets through.</summary>
	internal sealed class FipsKeyedHashProvider : KeyedHashProvider
	{
		private IncrementalHash mac;
		private byte[] value;

		public override void yL(string algorithm, byte[] key)
		{
			string name = KeyedHashName(algorithm);
			mac = IncrementalHash.CreateHMAC(FipsHashProvider.HashName(name.StartsWith("hmac", StringComparison.Ordinal) ? name.Substring(4) : name), key);
			value = null;
		}

		public override void ys(byte[] data, bool final)
		{
			value = null;
			mac.AppendData(data);
			if (final)
			{
				value = mac.GetHashAndReset();
			}
		}

		public override byte[] eQ()
		{
			if (value == null)
			{
				value = mac.GetHashAndReset();
			}
			return value;
		}

		public override void eK()
		{
			mac?.Dispose();
			mac = null;
			value = null;
		}
	}
}
