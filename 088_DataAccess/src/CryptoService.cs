/*
 * Puts hash, keyed-hash, RSA, DSA, EdDSA, symmetric and random-number back ends behind one object.
 * That object's whole state is an integer algorithm id and one untyped provider reference. Each
 * initializer lower-cases or checks the algorithm name and runs a validator that throws
 * CryptographicException for names, modes or provider types refused under FIPS mode. It then
 * records the id and creates the provider class chosen by FIPS mode and providerType. Later
 * operations cast the provider to their expected type, so they only work after the matching
 * initializer. Static helpers map names to ids and sizes and check key lengths against two tables.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace DataAccess {

	/// <summary>
	/// An instance holds one operation at a time: every initializer overwrites the id and provider,
	/// so switching families on the same instance discards the earlier provider.
	/// </summary>
	internal sealed class CryptoService
	{
		/// <summary>
		/// Stays -1 until an initializer runs. Values set in this class: 0–16 symmetric (from
		/// GetSymmetricAlgorithmId), 17 RSA, 18 DSA, 22 EdDSA, 23–45 hash, 46–52 keyed hash, 53
		/// seeded RandomProvider, 54 set by SetRandomProvider. FinishOperation and SetSymmetricIv
		/// branch on it.
		/// </summary>
		private int algorithmId = -1;
		/// <summary>
		/// Holds whichever provider object the last initializer created; it is typed as object, so
		/// the private accessors below cast it to the family being used.
		/// </summary>
		private object provider = null;

		/// <summary>
		/// Each accessor is a plain C# cast. A provider of another family throws
		/// InvalidCastException, and a null provider yields null, so the member call that follows
		/// throws NullReferenceException.
		/// </summary>
		private HashProvider HashImpl() { return (HashProvider)this.provider; }
		private KeyedHashProvider KeyedHashImpl() { return (KeyedHashProvider)this.provider; }
		private RsaProvider RsaImpl() { return (RsaProvider)this.provider; }
		private DsaProvider DsaImpl() { return (DsaProvider)this.provider; }
		private EdDsaProvider EdDsaImpl() { return (EdDsaProvider)this.provider; }
		private SymmetricProvider SymmetricImpl() { return (SymmetricProvider)this.provider; }
		private RandomProvider RandomImpl() { return (RandomProvider)this.provider; }
		private System.Security.Cryptography.RandomNumberGenerator SystemRandom() { return (System.Security.Cryptography.RandomNumberGenerator)this.provider; }

		public CryptoService()
		{
			this.algorithmId = -1;
			this.provider = null;
		}

		public bool IsUninitialized()
		{
			// True only before any initializer, SetRandomProvider or AddRandomSeed has set an id.
			return (this.algorithmId == -1);
		}

        public void FinishOperation()
		{
			try
			{
				// Dispatch goes by id range. Symmetric ids 0–16, random ids 53–54 and an
				// uninitialized instance match no branch, so nothing is called. The catch below
				// silently drops a CryptographicException from the provider call.
				if (this.algorithmId == 17)
					this.RsaImpl().er();
				else if (this.algorithmId == 18)
					this.DsaImpl().ev();
				else if (this.algorithmId == 22)
					this.EdDsaImpl().eu();
				else if (this.algorithmId >= 23 && this.algorithmId <= 45)
					this.HashImpl().ey();
				else if (this.algorithmId >= 46 && this.algorithmId <= 52)
					this.KeyedHashImpl().eK();
			}
			catch (CryptographicException) {}
		}

        public static bool IsFipsMode()
        {
            // Defaults.hmp is the single FIPS switch; every FIPS branch in this class reads it
            // through this method.
            return Defaults.hmp;
        }

		public byte[] GetHashValue()
		{
			// Requires an earlier InitializeHash or InitializeHashProvider, since the cast to
			// HashProvider fails otherwise.
			return this.HashImpl().et();
		}

		public void InitializeHash(string algorithm)
		{
			this.InitializeHashProvider(algorithm, 0);
		}

		public void InitializeHashProvider(string algorithm, int providerType)
		{
			// GetHashAlgorithmId compares against lower-case literals and does not lower-case by
			// itself, so this step is what lets "SHA-256" map to 25.
			string name = algorithm.ToLower(CultureInfo.InvariantCulture);
			// Validation runs before any field changes, so a rejected name throws and leaves the
			// previous id and provider in place.
			this.ValidateHashAlgorithm(name, providerType);
			this.algorithmId = CryptoService.GetHashAlgorithmId(name);
			// In FIPS mode providerType only decides whether x(true) is set on FipsHashProvider.
			// Outside FIPS, 2 picks CngHashProvider and 0 picks ManagedHashProvider; 1 and any
			// other value throw "Unsupported provider.".
			if (CryptoService.IsFipsMode())
			{
				this.provider = new FipsHashProvider();
				if (providerType == 1)
					((FipsHashProvider)this.provider).x(true);
			}
			else if (providerType == 2)
				this.provider = new CngHashProvider();
			else if (providerType == 0)
				this.provider = new ManagedHashProvider();
			else
				throw new CryptographicException("Unsupported provider.");
			// HF receives the lower-cased name, not the caller's spelling.
			this.HashImpl().HF(name);
		}
		
		public void AppendHashData(byte[] data, bool final)
		{
			// Covers the whole array; a null array throws at data.Length before reaching the
			// provider.
			this.AppendHashDataRange(data, 0, data.Length, final);
		}

		public void AppendHashDataRange(byte[] data, int offset, int count, bool final)
		{
			this.HashImpl().XL(data, offset, count, final);
		}

		public CryptoService Clone()
		{
			// Works only on hash state, because HashImpl() throws for any other provider. The
			// clone gets its provider from eB() on the current hash provider instead of sharing
			// this instance's reference.
			return new CryptoService { algorithmId = this.algorithmId, provider = this.HashImpl().eB() };
		}

		private void ValidateHashAlgorithm(string algorithm, int providerType)
		{
			int id = CryptoService.GetHashAlgorithmId(algorithm);
			if (id == -1)
				throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
			// Under FIPS only ids 23, 25, 30 and 27 pass; GetHashAlgorithmId gives these for sha1,
			// sha256, sha384 and sha512, with or without the hyphen. Outside FIPS, providerType 2
			// also allows 24 (md5). For example "sha3-256" maps to 36 and throws in both cases,
			// while other provider types accept any known name.
			if (CryptoService.IsFipsMode())
			{
				switch (id)
				{
					case 23:
					case 25:
					case 30:
					case 27:
						break;
					default:
						throw new CryptographicException("Hash algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
				}
			}
			else if (providerType == 2 && id != 23 && id != 25 && id != 30 && id != 27 && id != 24)
				throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
		}

		public byte[] GetKeyedHashValue()
		{
			// Requires InitializeKeyedHash or InitializeKeyedHashProvider first.
			return this.KeyedHashImpl().eQ();
		}
		
		public void InitializeKeyedHash(string algorithm, byte[] key)
		{
			this.InitializeKeyedHashProvider(algorithm, key, 0);
		}

		public void InitializeKeyedHashProvider(string algorithm, byte[] key, int providerType)
		{
			string name = algorithm.ToLower(CultureInfo.InvariantCulture);
			// Validation comes before any field changes, so a refused name leaves the earlier
			// state in place.
			this.ValidateKeyedHashAlgorithm(name, providerType);
			this.algorithmId = CryptoService.GetKeyedHashAlgorithmId(name);
			// FIPS mode and providerType 2 both pick FipsKeyedHashProvider, 0 picks the managed
			// one, and 1 or any other value throws. The key is then passed to yL together with the
			// caller's original algorithm string, not the lower-cased name.
			if (CryptoService.IsFipsMode() || providerType == 2)
				this.provider = new FipsKeyedHashProvider();
			else if (providerType == 0)
				this.provider = new ManagedKeyedHashProvider();
			else
				throw new CryptographicException("Unsupported provider.");

			// set the key
			this.KeyedHashImpl().yL(algorithm, key);
		}

		public void AppendKeyedHashData(byte[] data, bool final)
		{
			// Takes the whole array; unlike the plain hash path there is no offset/count variant
			// here.
			this.KeyedHashImpl().ys(data, final);
		}

		private void ValidateKeyedHashAlgorithm(string algorithm, int providerType)
		{
			// GetKeyedHashAlgorithmId lower-cases and strips hyphens, so "HMAC-SHA-256" becomes
			// "hmacsha256" and maps to 48.
			int id = CryptoService.GetKeyedHashAlgorithmId(algorithm);
			if (id == -1)
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");

			// Check for FIPS mode or the CNG provider
			if (CryptoService.IsFipsMode() || providerType == 2)
			{
				// Only HMACSHA1, HMACSHA256, HMACSHA384 and HMACSHA512 are allowed here
				switch (id)
				{
					case 46: // HMACSHA1
					case 48: // HMACSHA256
					case 51: // HMACSHA384
					case 50: // HMACSHA512
						break;
					default:
						throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
				}

				// On Windows versions older than Vista, or on Windows CE, the SHA-2 based HMACs are rejected
				if (Defaults.x() && !(System.Environment.OSVersion.Version.Major > 5 && System.Environment.OSVersion.Platform != System.PlatformID.WinCE))
				{
					// Once this gate applies, HMACSHA1 (46) is the only id that survives both
					// switches.
					switch (id)
					{
						case 48: // HMACSHA256
						case 51: // HMACSHA384
						case 50: // HMACSHA512
							throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
						default:
							break;
					}
				}
			}
		}

		// RSA

		public void InitializeRsaFromHandle(IntPtr handle)
		{
			// Forwards an empty name.
			this.InitializeRsaFromNamedHandle(handle, "");
		}

		public void InitializeRsaFromNamedHandle(IntPtr handle, string name)
		{
			// The provider and id are set before f(handle, name) runs, so if f throws they remain
			// on the instance.
			this.provider = new CngRsaProvider();
			this.algorithmId = 17;
			((CngRsaProvider)this.provider).f(handle, name);
		}

		public void InitializeRsa(RSAParameters parameters)
		{
			// The id is set before the provider is chosen, and HA then loads the parameters into
			// whichever provider was picked.
			this.algorithmId = 17;
			if (CryptoService.IsFipsMode())
			{
				// Under FIPS, a private key that has P and Q but lacks any of DP, DQ or InverseQ
				// goes to CngRsaProvider. Every other parameter set, including a public key with P
				// or Q null, goes to FipsRsaProvider.
				if (parameters.P != null && parameters.Q != null && (parameters.DP == null || parameters.DQ == null || parameters.InverseQ == null))
					this.provider = new CngRsaProvider();
				else
					this.provider = new FipsRsaProvider();
			}
			else
				this.provider = new ManagedRsaProvider();
			this.RsaImpl().HA(parameters);
		}

		public byte[] RsaEncrypt(byte[] data)
		{
			// With useOaep false the FIPS block is skipped, and the null OAEP arguments reach the
			// provider unchanged.
			return this.RsaEncryptOaep(data, false, null, null, null);
		}
		
		public byte[] RsaEncryptOaep(byte[] data, bool useOaep, byte[] oaepParameters, string hashAlgorithm, string mgfHashAlgorithm)
		{
			// In FIPS mode, OAEP parameters and a hash algorithm other than SHA1
			// are only possible with the CNG RSA provider
			if (CryptoService.IsFipsMode() && useOaep)
			{
				// Under FIPS with OAEP, both names must pass ValidateHashName. A non-empty label
				// or any non-SHA1 hash then requires a switch to the CNG provider. If the switch
				// is refused, a non-empty label produces the label error even when a hash is also
				// non-default.
				CryptoService.ValidateHashName(hashAlgorithm);
				CryptoService.ValidateHashName(mgfHashAlgorithm);
				if (oaepParameters.Length != 0 || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1") || !mgfHashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					// Make sure the CNG RSA provider is used, otherwise the FIPS exception will occur
					if (!EnsureCngRsaProvider())
					{
						// OAEP parameters are not default
						if (oaepParameters.Length != 0)
							throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
						// Hash algorithm is not default in OAEP
						else
							throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			// The provider receives the caller's hash names as given, not upper-cased.
			return this.RsaImpl().m(data, useOaep, oaepParameters, hashAlgorithm, mgfHashAlgorithm);
		}

		public byte[] RsaDecrypt(byte[] data)
		{
			// Plain decryption turns OAEP off, so the FIPS checks below are skipped.
			return this.RsaDecryptOaep(data, false, null, null, null);
		}

		public byte[] RsaDecryptOaep(byte[] data, bool useOaep, byte[] oaepParameters, string hashAlgorithm, string mgfHashAlgorithm)
		{
			// In FIPS mode, OAEP parameters and a hash algorithm other than SHA1
			// are only possible with the CNG RSA provider
			if (CryptoService.IsFipsMode() && useOaep)
			{
				// Applies the same FIPS rules and the same provider switch as encryption.
				CryptoService.ValidateHashName(hashAlgorithm);
				CryptoService.ValidateHashName(mgfHashAlgorithm);
				if (oaepParameters.Length != 0 || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1") || !mgfHashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					// Make sure the CNG RSA provider is used, otherwise the FIPS exception will occur
					if (!EnsureCngRsaProvider())
					{
						// OAEP parameters are not default
						if (oaepParameters.Length != 0)
							throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
						// Hash algorithm is not default in OAEP
						else
							throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.RsaImpl().F(data, useOaep, oaepParameters, hashAlgorithm, mgfHashAlgorithm);
		}

		public byte[] RsaSignHash(byte[] hash, string hashAlgorithm)
		{
			// Plain signing turns PSS off, reuses hashAlgorithm as the MGF hash and passes
			// saltLength -1.
			return this.RsaSignWithPadding(hash, hashAlgorithm, false, hashAlgorithm, -1);
		}

		public byte[] RsaSignWithPadding(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength)
		{
			// If we're in FIPS mode
			if (CryptoService.IsFipsMode())
			{
				// FIPS mode requires a modulus of at least 2048 bits for signing
				if (this.GetRsaKeySize() < 2048)
					throw new CryptographicException("RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + this.GetRsaKeySize() + " bits.");

				CryptoService.ValidateHashName(hashAlgorithm);
				// Under FIPS, a PSS request or any hash other than SHA1 needs the CNG provider. If
				// EnsureCngRsaProvider refuses, usePss decides which of the two errors is thrown.
				if (usePss || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					// Make sure the CNG RSA provider is used, otherwise the FIPS exception will occur
					if (!EnsureCngRsaProvider())
					{
						// PSS is not allowed in FIPS mode
						if (usePss)
							throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
						// Hash algorithm is not supported
						else
							throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.RsaImpl().A(hash, hashAlgorithm, usePss, mgfHashAlgorithm, saltLength);
		}

		public bool RsaVerifyHash(byte[] hash, byte[] signature, string hashAlgorithm)
		{
			// Verification checks the salt length, with saltLength -1 and the MGF hash set to
			// hashAlgorithm.
			return this.RsaVerifyWithPadding(hash, signature, hashAlgorithm, false, hashAlgorithm, -1, true);
		}

		public bool RsaVerifyWithPadding(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool checkSaltLength)
		{
			// If we're in FIPS mode
			if (CryptoService.IsFipsMode())
			{
				// Unlike signing, verification has no modulus-size check under FIPS; only the hash
				// and PSS rules apply.
				CryptoService.ValidateHashName(hashAlgorithm);
				if (usePss || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					// Make sure the CNG RSA provider is used, otherwise the FIPS exception will occur
					if (!EnsureCngRsaProvider())
					{
						// PSS is not allowed in FIPS mode
						if (usePss)
							throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
						// Hash algorithm is not supported
						else
							throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.RsaImpl().B(hash, signature, hashAlgorithm, usePss, mgfHashAlgorithm, saltLength, checkSaltLength);
		}

		public static int GetModulusBitLength(RSAParameters parameters)
		{
			// The loop subtracts the number of leading zero bytes and stops at the first non-zero
			// byte; an all-zero modulus keeps its full length. The byte count is then rounded up
			// to a multiple of 8 bytes and converted to bits. So 256 bytes gives 2048, 257 bytes
			// with one leading zero also gives 2048, and 129 bytes gives (129+7)/8 = 17, then
			// 17*8*8 = 1088.
			int length = parameters.Modulus.Length;
			for (int i = 0; i < length; i++)
			{
				if (parameters.Modulus[i] != 0)
				{
					length -= i;
					break;
				}
			}
			return (length + 7) / 8 * 8 * 8;
		}

		public int GetRsaKeySize()
		{
			// Reads the modulus from eH() on the current RSA provider, so RSA must already be
			// initialized.
			return CryptoService.GetModulusBitLength(this.RsaImpl().eH());
		}
		
		// Switches the RSA object to the CNG RSA provider if we're on Windows.
		// Returns false if the switch is not possible.
		private bool EnsureCngRsaProvider()
		{
			// Needs an initialized RSA provider, because eH() on the current provider supplies the
			// key copied into the new one. It returns false only when Defaults.x() is false; after
			// a switch, every later RSA call on this instance uses the CNG provider.
			if (this.provider is CngRsaProvider)
				return true;
			if (Defaults.x())
			{
				CngRsaProvider cng = new CngRsaProvider();
				cng.HA(this.RsaImpl().eH()); // Copy the key into the CNG provider
				
				// Switch out object
				this.provider = cng;
				return true;
			}
			return false;
		}

		// Validate a hash algorithm
		public static void ValidateHashName(string hashAlgorithm)
		{
			// Null or empty names pass. Other names are compared after invariant upper-casing, so
			// "sha256" passes and "MD5" throws.
			if (hashAlgorithm == null || hashAlgorithm.Length == 0)
				return;

			hashAlgorithm = hashAlgorithm.ToUpper(CultureInfo.InvariantCulture);
			if (hashAlgorithm.Equals("SHA1") || hashAlgorithm.Equals("SHA256") || hashAlgorithm.Equals("SHA384") || hashAlgorithm.Equals("SHA512") || hashAlgorithm.Equals("RAW"))
				return;
			else
				throw new CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + hashAlgorithm);
		}

		// DSA

		public void InitializeDsa(DSAParameters parameters)
		{
			this.algorithmId = 18;
			// In FIPS mode the key goes to NativeDsaAlgorithm and otherwise to ManagedDsaProvider;
			// HZ then loads the parameters into it.
			if (CryptoService.IsFipsMode())
				this.provider = new NativeDsaAlgorithm();
			else
				this.provider = new ManagedDsaProvider();
			this.DsaImpl().HZ(parameters);
		}
		
		public byte[] DsaSignHash(byte[] hash, string hashAlgorithm)
		{
			// Signs with signatureFormat 0.
			return this.DsaSign(hash, hashAlgorithm, 0);
		}

		public byte[] DsaSign(byte[] hash, string hashAlgorithm, int signatureFormat)
		{
			// Under FIPS, signing accepts only key sizes of 2048 or 3072 bits as computed by
			// GetDsaKeySize.
			if (CryptoService.IsFipsMode() && this.GetDsaKeySize() != 2048 && this.GetDsaKeySize() != 3072)
				throw new CryptographicException("DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is " + this.GetDsaKeySize() + " bits.");

			return this.DsaImpl().NN(hash, hashAlgorithm, signatureFormat);
		}
		
		public bool DsaVerify(byte[] hash, byte[] signature, string hashAlgorithm)
		{
			// Verification under FIPS also accepts 1024-bit keys, which signing refuses.
			if (CryptoService.IsFipsMode() && this.GetDsaKeySize() != 1024 && this.GetDsaKeySize() != 2048 && this.GetDsaKeySize() != 3072)
				throw new CryptographicException("DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is " + this.GetDsaKeySize() + " bits.");

			return this.DsaImpl().Ny(hash, signature, hashAlgorithm);
		}

		/// <summary>
		/// Worked values: a 128-byte P gives (1024+8)/64*64 = 1024, a 127-byte P gives
		/// (1016+8)/64*64 = 1024, a 256-byte P gives 2048 and a 384-byte P gives 3072.
		/// </summary>
		public int GetDsaKeySize()
		{
			// Size of the DSA prime P in bits, rounded to a multiple of 64.
			return ((this.DsaImpl().ee().P.Length * 8) + 8) / 64 * 64;
		}

		// EdDSA

		public void InitializeEdDsaFromHandle(IntPtr handle)
		{
			// Forwards an empty name.
			this.InitializeEdDsaFromNamedHandle(handle, "");
		}

		public void InitializeEdDsaFromNamedHandle(IntPtr handle, string name)
		{
			// The provider and id are set before Y(handle, name), as on the RSA handle path.
			this.provider = new CngEdDsaProvider();
			this.algorithmId = 22;
			((CngEdDsaProvider)this.provider).Y(handle, name);
		}

		public void InitializeEdDsa(EccKey key)
		{
			this.InitializeEdDsaWithMode(key, 0);
		}

		public void InitializeEdDsaWithMode(EccKey key, int providerType)
		{
			this.algorithmId = 22;
			if (CryptoService.IsFipsMode())
			{
				// key.bmw values 3 and 4 are refused under FIPS and for providerType 1. In this
				// method 1 selects CngEdDsaProvider, whereas the hash and symmetric paths use 2
				// for their CNG classes. Any other non-FIPS value silently falls back to
				// ManagedEdDsaProvider.
				if (key.bmw == 3 || key.bmw == 4)
					throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
				this.provider = new CngEdDsaProvider();
			}
			else if (providerType == 1)
			{
				if (key.bmw == 3 || key.bmw == 4)
					throw new CryptographicException("EdDSA is unsupported in CNG.");
				this.provider = new CngEdDsaProvider();
			}
			else
				this.provider = new ManagedEdDsaProvider();

			// rX loads the key into whichever provider was chosen above.
			this.EdDsaImpl().rX(key);
		}

		public EccKey GetEdDsaKey()
		{
			return this.EdDsaImpl().eW();
		}

		public byte[] EdDsaSign(byte[] data)
		{
			return this.EdDsaSignWithContext(data, 0);
		}

		public byte[] EdDsaSignWithContext(byte[] data, int context)
		{
			// The context goes to the provider through ry first, then rt signs, as two separate
			// calls on the same provider.
			this.EdDsaImpl().ry(context);
			return this.EdDsaImpl().rt(data);
		}

		public bool EdDsaVerify(byte[] data, byte[] signature)
		{
			return this.EdDsaImpl().yj(data, signature);
		}

		public byte[] EdDsaSignMessage(byte[] data)
		{
			// Signs without prehash and with an empty context array.
			return this.EdDsaSignWithPrehash(data, false, new byte[0]);
		}

		public byte[] EdDsaSignWithPrehash(byte[] data, bool prehash, byte[] context)
		{
			return this.EdDsaImpl().Nt(data, prehash, context);
		}

		public bool EdDsaVerifyMessage(byte[] data, byte[] signature) {
			// Verifies without prehash and with an empty context array.
			return this.EdDsaVerifyWithPrehash(data, signature, false, new byte[0]);
		}

		public bool EdDsaVerifyWithPrehash(byte[] data, byte[] signature, bool prehash, byte[] context) {
			return this.EdDsaImpl().Xs(data, signature, prehash, context);
		}

		public byte[] EdDsaSignWithKey(EccKey key, int mode, byte[] input1, byte[] input2, byte[] input3)
		{
			return this.EdDsaImpl().P(key, mode, input1, input2, input3);
		}

		public byte[] EdDsaSignWithHash(EccKey key, string hashAlgorithm, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5) {
			// A null or empty hash name is replaced by "SHA256" before the provider call.
			if (hashAlgorithm == null || hashAlgorithm.Length == 0)
				hashAlgorithm = "SHA256";
			return this.EdDsaImpl().K(key, hashAlgorithm, input1, input2, input3, input4, input5);
		}

		public static EccKey CreateEdDsa(int curve)
		{
			return CryptoService.CreateEdDsaWithProvider(curve, 0);
		}

		public static EccKey CreateEdDsaWithProvider(int curve, int providerType)
		{
			// Follows the same curve and provider rules as InitializeEdDsaWithMode, but builds a
			// throwaway provider and returns only the new key. Being static, it never touches an
			// instance's state. The managed branch calls ManagedEdDsaProvider.GenerateKey(curve).
			if (CryptoService.IsFipsMode())
			{
				if (curve == 3 || curve == 4)
					throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
				CngEdDsaProvider cng = new CngEdDsaProvider();
				return cng.rN(curve);
			}
			else if (providerType == 1)
			{
				if (curve == 3 || curve == 4)
					throw new CryptographicException("EdDSA is unsupported in CNG.");
				CngEdDsaProvider cng = new CngEdDsaProvider();
				return cng.rN(curve);
			}
			else
			{
				ManagedEdDsaProvider managed = new ManagedEdDsaProvider();
				return managed.GenerateKey(curve);
			}
		}

		// Symmetric Encryption

		public void InitializeSymmetric(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, int providerType, string options)
		{
			string name = algorithm.ToLower(CultureInfo.InvariantCulture);
			// Validation runs before the id or provider changes, so an error here leaves the
			// earlier state intact.
			this.ValidateSymmetricAlgorithm(name, providerType, mode, padding, options); // Check FIPS
			this.algorithmId = CryptoService.GetSymmetricAlgorithmId(name);
			// FIPS mode ignores providerType. Otherwise 2 picks CNG, 0 picks managed and 1 picks
			// CAPI; any other value throws after the name has already passed validation.
			if (CryptoService.IsFipsMode())
			{
				this.provider = new FipsSymmetricProvider();
			}
			else if (providerType == 2)
			{
				this.provider = new CngSymmetricProvider();
			}
			else if (providerType == 0)
			{
				this.provider = new ManagedSymmetricProvider();
			}
			else if (providerType == 1)
			{
				this.provider = new CapiSymmetricProvider();
			}
			else
				throw new CryptographicException("Unsupported provider.");
			// t receives the lower-cased name together with key, IV, direction, mode, padding and
			// options.
			this.SymmetricImpl().t(name, key, iv, encrypt, mode, padding, options);
		}

		public byte[] SymmetricEncrypt(byte[] data, int offset, int count, bool final)
		{
			// Encryption and decryption, and their Final variants, each call a different provider
			// method with the same offset/count/final arguments; all need InitializeSymmetric
			// first.
			return this.SymmetricImpl().Xe(data, offset, count, final);
		}

		public byte[] SymmetricDecrypt(byte[] data, int offset, int count, bool final)
		{
			return this.SymmetricImpl().Xu(data, offset, count, final);
		}

		/// <summary>
		/// The 12-byte IV rule applies only when the provider is FipsSymmetricProvider and the id
		/// is 15 ("aes-gcm"), so a 16-byte GCM IV throws in FIPS mode. Every other case passes the
		/// IV straight to NO.
		/// </summary>
		public void SetSymmetricIv(byte[] iv, int tagSize, byte[] associatedData)
		{
			// Implementation of AES-GCM in CNG has the requirement that the IV size must be 96 bit
			if ((this.SymmetricImpl() is FipsSymmetricProvider) && this.algorithmId == 15 && iv.Length != 12)
				throw new CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");

			this.SymmetricImpl().NO(iv, tagSize, associatedData);
		}

		public byte[] SymmetricDecryptFinal(byte[] data, int offset, int count, bool final)
		{
			return this.SymmetricImpl().XW(data, offset, count, final);
		}

		public byte[] SymmetricEncryptFinal(byte[] data, int offset, int count, bool final)
		{
			return this.SymmetricImpl().Xc(data, offset, count, final);
		}

		// Validate the symmetric algorithm is FIPS-140 compliant (exception if not)
		private void ValidateSymmetricAlgorithm(string algorithm, int providerType, CipherMode mode, PaddingMode padding, string options)
		{
			// An unknown name such as "serpent" gives -1 and throws before any mode checks.
			int id = CryptoService.GetSymmetricAlgorithmId(algorithm);
			if (id == -1)
				throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
			if (CryptoService.IsFipsMode())
			{
				// Under FIPS only ids 0 ("aes", "aes-ccm", "aes-ocb"), 2 and 15 pass, and CTS and
				// OFB modes are refused. The FeedbackSize=8 test comes first, so its message wins
				// when options contain that text.
				switch (id)
				{
					case 0: // AES
					case 2: // 3DES
					case 15: // AES-GCM

						// In .NET, for FIPS compliance, CipherMode CTS must not be used. Ciphertext Stealing is not supported 
						// by the current FIPS standard for AES and TDES.
						if (mode == CipherMode.CTS)
							throw new CryptographicException("CipherMode CTS is not supported in FIPS compliance mode.");

						// In .NET, for FIPS compliance, CipherMode OFB with FeedbackSize = 8 is not supported
						if (mode == CipherMode.OFB && options.Contains("FeedbackSize=8"))
							throw new CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");

						// In .NET, OFB must not be allowed at all for FIPS compliance (even with FeedbackSize = 64)
						if (mode == CipherMode.OFB)
							throw new CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
						break;
					default:
						throw new CryptographicException("Symmetric algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
				}
			}
			else if (providerType == 2)
			{
				// Outside FIPS, providerType 2 refuses ids 5, 6 and 9–14 (twofish, idea, tea,
				// xtea, xxtea, rijndael, chacha20, salsa20). Other provider types get no checks
				// beyond the name lookup.
				switch (id)
				{
					case (0): // AES
					case (1): // DES
					case (2): // 3DES
					case (3): // Cast
					case (4): // Blowfish
					case (7): // RC4
					case (8): // RC2
					case (15): // AES-GCM
					case (16): // CHACHA20-POLY1305
						break;
					default:
						throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
				}
			}
		}

		public static BigNumber[] BlindOperands(BigNumber generator, BigNumber prime, int bits)
		{
			// Under FIPS both values come from DiffieHellmanKeys.GenerateKeyPair. Otherwise the
			// first is built from bits/8 random bytes, so 1024 gives 128 bytes and 1020 truncates
			// to 127. Those bytes come from the non-zero filler, so none of them is 0. The second
			// value is generator.a applied to the first and the prime.
			if (CryptoService.IsFipsMode())
				return DiffieHellmanKeys.GenerateKeyPair(generator, prime, bits);
			BigNumber[] result = new BigNumber[2];
			result[0] = new BigNumber(1, CryptoService.GenerateRandomBytes(bits / 8));
			result[1] = generator.a(result[0], prime);
			return result;
		}

		public static BigNumber ComputeModularResult(BigNumber value, BigNumber exponent, BigNumber modulus, BigNumber generator)
		{
			// Under FIPS the derived bytes are wrapped in a new BigNumber; outside FIPS generator
			// is unused and value.a(exponent, modulus) is returned.
			if (CryptoService.IsFipsMode())
				return new BigNumber(1, DiffieHellmanKeys.DeriveSecretFromKeys(value, exponent, modulus, generator));
			return value.a(exponent, modulus);
		}

		public void FillNonZeroRandomBytes(byte[] buffer, int offset, int count)
		{
			// Clamps the count to the room left after offset: a buffer of 10, offset 4 and count 8
			// fills 6 bytes.
			count = Math.Min(count, buffer.Length - offset);
			byte[] data = new byte[count];
			// With a null provider nothing is written and the buffer keeps its contents; otherwise
			// GetNonZeroBytes guarantees no written byte is 0.
			if (this.SystemRandom() != null)
			{
				this.SystemRandom().GetNonZeroBytes(data);
				System.Array.Copy(data, 0, buffer, offset, count);
			}
		}

		public void UseDefaultRandomProvider()
		{
			// Defaults.t equal to 2 picks the DRBG; any other value picks the system RNG.
			this.SetRandomProvider((Defaults.t == 2) ? "hash_drbg" : "rng");
		}

		public void SetRandomProvider(string name)
		{
			// The id becomes 54 even for an unrecognized name, in which case the provider is left
			// as it was.
			this.algorithmId = 54;
			string lowered = name.ToLower(CultureInfo.InvariantCulture);
			if (CryptoService.IsFipsMode())
			{
				// FIPS mode ignores the requested name and keeps or creates an
				// RNGCryptoServiceProvider.
				if (this.provider == null || !(this.provider is System.Security.Cryptography.RNGCryptoServiceProvider))
				{
					this.provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
				}
			}
			else if (lowered.Equals("hash_drbg"))
			{
				// An existing HashDrbgProvider is reused, so repeated calls keep the same
				// instance.
				if (this.provider == null || !(this.provider is HashDrbgProvider))
				{
					try
					{
						// If HashDrbgProvider construction throws, the system RNG is used instead.
						this.provider = new HashDrbgProvider();
					}
					catch (CryptographicException)
					{
						this.provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
					}
				}
			}
			else if (lowered.Equals("rng"))
			{
				// An existing RNGCryptoServiceProvider is reused rather than replaced.
				if (this.provider == null || !(this.provider is System.Security.Cryptography.RNGCryptoServiceProvider))
				{
					this.provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
				}
			}
		}

		public static byte[] GenerateRandomBytes(int length)
		{
			byte[] result = new byte[length];
			// A length of 0 returns an empty array.
			CryptoService.FillRandomBytes(result, 0, length);
			return result;
		}

		public static void FillRandomBytes(byte[] buffer, int offset, int count)
		{
			// Each call builds a fresh instance with the default provider, so no random state
			// carries over between calls, and the bytes produced are never zero.
			CryptoService service = new CryptoService();
			service.UseDefaultRandomProvider();
			service.FillNonZeroRandomBytes(buffer, offset, count);
		}

		public static byte[] DeriveKeyPbkdf2(string hashAlgorithm, byte[] password, byte[] salt, int iterations, int keyLength)
		{
			if (CryptoService.IsFipsMode())
			{
				// Under FIPS a salt shorter than 16 bytes throws, so an 8-byte salt is rejected.
				// If Defaults.x() is false the call throws even with a valid salt.
				if (salt.Length < 16)
					throw new CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + salt.Length + " bytes.");
				if (Defaults.x())
					return CngPbkdf2Provider.a(iterations, hashAlgorithm, password, salt, keyLength);
				throw new CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
			}
			Pbkdf2Provider pbkdf2 = new Pbkdf2Provider();
			pbkdf2.w(hashAlgorithm);
			// The key length is passed in bits, so a 32-byte request passes 256.
			pbkdf2.J(keyLength * 8);
			pbkdf2.V(password);
			pbkdf2.R(iterations);
			pbkdf2.Y(salt);
			// k runs only after hash, length, password, iterations and salt have all been set.
			return pbkdf2.k();
		}

		public byte[] GetRandomBytes()
		{
			// Needs the RandomProvider created by AddRandomSeed; after SetRandomProvider the cast
			// fails.
			return this.RandomImpl().f();
		}

		public void AddRandomSeed(byte[] seed, int length)
		{
			// Only the first seed after another mode creates a fresh RandomProvider; later seeds
			// while the id is already 53 go to the same provider.
			if (this.algorithmId != 53)
				this.provider = new RandomProvider();
			this.algorithmId = 53;
			this.RandomImpl().x(seed, length);
		}

		public void AddRandomEntropy(byte[] data, int offset, int count)
		{
			// Like ReseedRandom below, this needs a prior AddRandomSeed so the provider is a
			// RandomProvider.
			this.RandomImpl().o(data, offset, count);
		}

		public void ReseedRandom(byte[] seed)
		{
			this.RandomImpl().C(seed);
		}

        /// <summary>
        /// Expects an already lower-cased name and returns -1 for anything unknown. Hyphenated and
        /// plain spellings share ids, for example "sha-512/224" and "sha512/224" both give 28, and
        /// "md160" gives 31.
        /// </summary>
        private static int GetHashAlgorithmId(string name)
        {
            if (name.Equals("sha1") || name.Equals("sha-1"))
                return 23;
            if (name.Equals("md5"))
                return 24;
            if (name.Equals("sha256") || name.Equals("sha-256"))
                return 25;
            if (name.Equals("sha224") || name.Equals("sha-224"))
                return 26;
            if (name.Equals("sha512") || name.Equals("sha-512"))
                return 27;
            if (name.Equals("sha512/224") || name.Equals("sha-512/224"))
                return 28;
            if (name.Equals("sha512/256") || name.Equals("sha-512/256"))
                return 29;
            if (name.Equals("sha384") || name.Equals("sha-384"))
                return 30;
            if (name.Equals("sha3_224") || name.Equals("sha3-224"))
                return 35;
            if (name.Equals("sha3_256") || name.Equals("sha3-256"))
                return 36;
            if (name.Equals("sha3_384") || name.Equals("sha3-384"))
                return 37;
            if (name.Equals("sha3_512") || name.Equals("sha3-512"))
                return 38;
            if (name.Equals("keccak224"))
                return 41;
            if (name.Equals("keccak256"))
                return 42;
            if (name.Equals("keccak384"))
                return 43;
            if (name.Equals("keccak512"))
                return 44;
            if (name.Equals("shake128"))
                return 39;
            if (name.Equals("shake256"))
                return 40;
            if (name.Equals("md4"))
                return 32;
            if (name.Equals("md2"))
                return 33;
            if (name.Equals("md5sha1"))
                return 34;
            if (name.Equals("blake2b"))
                return 45;
            if (name.Equals("ripemd160") || name.Equals("ripemd-160") || name.Equals("md160"))
                return 31;
            return -1;
        }

        private static int GetKeyedHashAlgorithmId(string algorithm)
        {
            // Lower-casing and hyphen removal make "HMAC-SHA-1", "hmacsha1" and "HmacSha1" all
            // give 46.
            string name = algorithm.ToLower(CultureInfo.InvariantCulture);
            name = name.Replace("-", "");
            if (name.Equals("hmacsha1"))
                return 46;
            if (name.Equals("hmacmd5"))
                return 47;
            if (name.Equals("hmacsha256"))
                return 48;
            if (name.Equals("hmacsha224"))
                return 49;
            if (name.Equals("hmacsha384"))
                return 51;
            if (name.Equals("hmacsha512"))
                return 50;
            if (name.Equals("hmacripemd160"))
                return 52;
            return -1;
        }

        private static int GetSymmetricAlgorithmId(string algorithm)
        {
            string name = algorithm.ToLower(CultureInfo.InvariantCulture);
            // "aes-ccm" and "aes-ocb" share id 0 with "aes", so validation and key-size checks
            // treat them as AES, while "aes-gcm" has its own id 15.
            if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb"))
                return 0;
            if (name.Equals("3des") || name.Equals("tripledes"))
                return 2;
            if (name.Equals("des"))
                return 1;
            if (name.Equals("rc2"))
                return 8;
            if (name.Equals("cast5") || name.Equals("cast128"))
                return 3;
            if (name.Equals("blowfish"))
                return 4;
            if (name.Equals("twofish"))
                return 5;
            if (name.Equals("idea"))
                return 6;
            if (name.Equals("rc4") || name.Equals("arcfour"))
                return 7;
            if (name.Equals("tea"))
                return 9;
            if (name.Equals("xtea") || name.Equals("blocktea"))
                return 10;
            if (name.Equals("xxtea") || name.Equals("correctedblocktea"))
                return 11;
            if (name.Equals("rijndael"))
                return 12;
            if (name.Equals("chacha20"))
                return 13;
            if (name.Equals("salsa20"))
                return 14;
            if (name.Equals("aes-gcm"))
                return 15;
            if (name.Equals("chacha20-poly1305"))
                return 16;
            return -1;
        }

        /// <summary>
        /// Default key length in bits for each name, or -1 when unknown; for example "TripleDES"
        /// lower-cases to "tripledes" and gives 128.
        /// </summary>
        public static int GetSymmetricKeySize(string algorithm)
        {
            string name = algorithm.ToLower(CultureInfo.InvariantCulture);
            if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb"))
                return 256;
            if (name.Equals("3des") || name.Equals("tripledes"))
                return 128;
            if (name.Equals("des"))
                return 64;
            if (name.Equals("rc2"))
                return 64;
            if (name.Equals("cast5") || name.Equals("cast128"))
                return 128;
            if (name.Equals("blowfish"))
                return 128;
            if (name.Equals("twofish"))
                return 256;
            if (name.Equals("idea"))
                return 128;
            if (name.Equals("rc4") || name.Equals("arcfour"))
                return 128;
            if (name.Equals("tea"))
                return 128;
            if (name.Equals("xtea") || name.Equals("blocktea"))
                return 128;
            if (name.Equals("xxtea") || name.Equals("correctedblocktea"))
                return 128;
            if (name.Equals("rijndael"))
                return 256;
            if (name.Equals("chacha20"))
                return 256;
            if (name.Equals("salsa20"))
                return 256;
            if (name.Equals("aes-gcm"))
                return 256;
            if (name.Equals("chacha20-poly1305"))
                return 256;
            return -1;
        }

        /// <summary>
        /// Block length in bits, or -1 when unknown; chacha20 and salsa20 report 512.
        /// </summary>
        public static int GetSymmetricBlockSize(string algorithm)
        {
            string name = algorithm.ToLower(CultureInfo.InvariantCulture);
            if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb"))
                return 128;
            if (name.Equals("3des") || name.Equals("tripledes"))
                return 64;
            if (name.Equals("des"))
                return 64;
            if (name.Equals("rc2"))
                return 64;
            if (name.Equals("cast5") || name.Equals("cast128"))
                return 64;
            if (name.Equals("blowfish"))
                return 64;
            if (name.Equals("twofish"))
                return 128;
            if (name.Equals("idea"))
                return 64;
            if (name.Equals("rc4") || name.Equals("arcfour"))
                return 64;
            if (name.Equals("tea"))
                return 64;
            if (name.Equals("xtea") || name.Equals("blocktea"))
                return 64;
            if (name.Equals("xxtea") || name.Equals("correctedblocktea"))
                return 64;
            if (name.Equals("rijndael"))
                return 128;
            if (name.Equals("chacha20"))
                return 512;
            if (name.Equals("salsa20"))
                return 512;
            if (name.Equals("aes-gcm"))
                return 128;
            if (name.Equals("chacha20-poly1305"))
                return 128;
            return -1;
        }

        public static bool IsKeySizeSupported(string algorithm, int keySize)
        {
            // An unknown name gives id -1, which the table below treats as min = max = 0.
            return CryptoService.IsKeySizeSupportedById(CryptoService.GetSymmetricAlgorithmId(algorithm), keySize);
        }

        public static bool IsKeySizeSupportedById(int id, int keySize)
        {
            // With no matching branch, min, max and mod stay 0, so only a keySize of 0 passes; id
            // -1 from an unknown name ends here.
            int min = 0, max = 0, mod = 0;
            if (id == 0 || id == 15) // AES, AES-GCM
            {
                min = 128; max = 128; mod = 0;
            }
            else if (id == 1) // DES
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 6) // IDEA
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 8) // RC2
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 7) // RC4
            {
                min = 8; max = 2048; mod = 8;
            }
            else if (id == 2) // 3DES
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 4) // Blowfish
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 5) // Twofish
            {
                min = 128; max = 128; mod = 0;
            }
            else if (id == 3) // CAST5
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 9) // TEA
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 10) // XTEA
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 11) // XXTEA
            {
                min = 64; max = int.MaxValue; mod = 32;
            }
            else if (id == 12) // Rijndael
            {
                min = 128; max = 256; mod = 64;
            }
            else if (id == 13) // ChaCha20
            {
                min = 512; max = 512; mod = 0;
            }
            else if (id == 16) // ChaCha20-Poly1305
            {
                min = 512; max = 512; mod = 0;
            }
            else if (id == 14) // Salsa20
            {
                min = 512; max = 512; mod = 0;
            }
            // A mod of 0 skips the step test. XXTEA (min 64, step 32) accepts 96 and refuses 80;
            // Rijndael accepts 192 (192 % 64 = 0) and refuses 160.
            if (keySize < min || keySize > max || (mod != 0 && keySize % mod != 0))
                return false;
            return true;
        }

        public static bool IsKeySizeAllowed(string algorithm, int keySize)
        {
            return CryptoService.IsKeySizeAllowedById(CryptoService.GetSymmetricAlgorithmId(algorithm), keySize);
        }

        /// <summary>
        /// This second table is wider than the one above. Defaults.hmr lowers the minimum for RC2,
        /// RC4, Blowfish and CAST5, and ids 10 and 11 have no branch, so for them only 0 passes.
        /// </summary>
        public static bool IsKeySizeAllowedById(int id, int keySize)
        {
            int min = 0, max = 0, mod = 0;
            if (id == 0 || id == 12) // AES, Rijndael
            {
                min = 128; max = 256; mod = 64;
            }
            else if (id == 15) // AES-GCM
            {
                min = 128; max = 256; mod = 8;
            }
            else if (id == 1) // DES
            {
                min = 64; max = 64; mod = 0;
            }
            else if (id == 6) // IDEA
            {
                min = 128; max = 128; mod = 0;
            }
            else if (id == 8) // RC2
            {
                // With Defaults.hmr false, RC2 needs at least 112 bits, so 64 is refused and 112
                // or 128 pass.
                min = ((Defaults.hmr) ? 8 : 112); max = 128; mod = 8;
            }
            else if (id == 7) // RC4
            {
                min = ((Defaults.hmr) ? 8 : 112); max = 2048; mod = 8;
            }
            else if (id == 2) // 3DES
            {
                min = 128; max = 192; mod = 64;
            }
            else if (id == 4) // Blowfish
            {
                // A step of 1 lets Blowfish take any whole bit count from its minimum up to 448.
                min = ((Defaults.hmr) ? 32 : 112); max = 448; mod = 1;
            }
            else if (id == 5) // Twofish
            {
                min = 128; max = 256; mod = 8;
            }
            else if (id == 3) // CAST5
            {
                min = ((Defaults.hmr) ? 40 : 112); max = 128; mod = 8;
            }
            else if (id == 9) // TEA
            {
                min = 128; max = 128; mod = 0;
            }
            else if (id == 13 || id == 16) // ChaCha20, ChaCha20-Poly1305
            {
                min = 256; max = 256; mod = 0;
            }
            else if (id == 14) // Salsa20
            {
                // Salsa20 passes only 128 or 256, because of the 128 step.
                min = 128; max = 256; mod = 128;
            }
            if (keySize < min || keySize > max || (mod != 0 && keySize % mod != 0))
                return false;
            return true;
        }
	}
}
