/*
 * Signs, verifies and derives shared secrets with elliptic-curve keys, either through the Windows
 * CNG functions in ncrypt.dll or in managed big-number and curve code, chosen by the useCng flag.
 * Key material sits in one EccKeyData instance, keyData, which the instance operations read and
 * which ImportKeyMaterial, ImportEccBlob and GenerateCngKey overwrite. Each CNG operation rebuilds
 * a native key blob from keyData, imports it, uses the handle and frees every handle in finally
 * blocks, so no native object outlives a call. SignData and VerifyData hash with SHA-256 for ECDSA
 * keys or go to the managed Ed25519 and Ed448 routines. DeriveKey turns a numeric kdf code into a
 * CNG KDF name or into managed hashing, HMAC or a TLS-style PRF over the agreed secret.
 */
using System;
using System.Security.Cryptography;
	
namespace SqlFunctions {
	internal sealed class CngEccKey : AsymmetricAlgorithm {
		public static string EcPublicKeyOid = "1.2.840.10045.2.1";
		/// <summary>
		/// KDF identifiers passed as the pwszKDF argument of NCryptDeriveKey; DeriveKey picks one
		/// from the numeric kdf code, and DeriveKeyCng compares against them by string equality to
		/// decide the parameter buffers.
		/// </summary>
		public static string KdfHash = "HASH";
		public static string KdfHmac = "HMAC";
		public static string KdfTlsPrf = "TLS_PRF";
		public static string KdfSp800Concat = "SP800_56A_CONCAT";
		public static string KdfTruncate = "TRUNCATE";
		/// <summary>
		/// CNG algorithm names for curve ids 0, 1 and 2 (see GetCngAlgorithmName); any other id
		/// falls back to AlgorithmEcdsa, which then needs a curve name property.
		/// </summary>
		private static string AlgorithmP256 = "ECDSA_P256";
		private static string AlgorithmP384 = "ECDSA_P384";
		private static string AlgorithmP521 = "ECDSA_P521";
		private static string AlgorithmEcdsa = "ECDSA";
		/// <summary>
		/// Curve names that GetCurveName returns for curve ids 7 to 10, written into the
		/// ECCCurveName property when a key is generated with the generic ECDSA algorithm.
		/// </summary>
		private static string CurveSecP160k1 = "secP160k1";
		private static string CurveSecP192k1 = "secP192k1";
		private static string CurveSecP224k1 = "secP224k1";
		private static string CurveSecP256k1 = "secP256k1";
		private static string CurveNameProperty = "ECCCurveName";
		/// <summary>
		/// Provider name handed to NCryptOpenStorageProvider by OpenStorageProvider for every CNG
		/// operation in this class.
		/// </summary>
		private static string KeyStorageProvider = "Microsoft Software Key Storage Provider";
		private static int ExportPolicyValue = 2;
		private static byte[] EmptyContext = new byte[0];
		/// <summary>
		/// Messages thrown by the static EdDSA helpers when a key, signature, hash or context
		/// argument has the wrong length.
		/// </summary>
		private static string BadKeyLength = "Bad key parameter length";
		private static string BadPublicKeyLength = "Bad public key parameter length";
		private static string BadSecretKeyLength = "Bad secret key parameter length";
		private static string BadSignatureLength = "Bad signature parameter length";
		private static string BadHashLength = "Bad message hash length";
		private static string BadContextLength = "Bad context parameter length";
		/// <summary>
		/// Fixed prefixes fed to the hash before the context length and context: the Ctx prefix in
		/// SignEd25519Ctx and VerifyEd25519Ctx, the Ph prefix in the Ed25519 prehash pair; the two
		/// Ed448 prefixes open every Ed448 hash.
		/// </summary>
		private static byte[] Ed25519CtxPrefix = new byte[] {
			83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 0
		};
		private static byte[] Ed25519PhPrefix = new byte[] {
			83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 1
		};
		private static byte[] Ed448Prefix = new byte[] {
			83, 105, 103, 69, 100, 52, 52, 56, 0
		};
		private static byte[] Ed448PhPrefix = new byte[] {
			83, 105, 103, 69, 100, 52, 52, 56, 1
		};
		private static byte[] DerivePkLabel = new byte[] {
			100, 101, 114, 105, 118, 101, 112, 107
		};
		private static byte[] SignNonceLabel = new byte[] {
			115, 105, 103, 110, 111, 110, 99, 101
		};
		/// <summary>
		/// Marshalled by reference into NCryptDeriveKey as the parameter list; field order is the
		/// native layout, so reordering fields breaks the call.
		/// </summary>
		internal struct BufferDescriptor {
			public int Version;
			public int BufferCount;
			public IntPtr Buffers;
		}
		/// <summary>
		/// One native parameter entry: byte size, type code and a pointer to unmanaged data.
		/// DeriveKeyCng fills an array of these and pins it.
		/// </summary>
		internal struct CngBuffer {
			public int Size;
			public int BufferType;
			public IntPtr Data;
		}
		/// <summary>
		/// Selects the CNG path over the managed one in ExportKeyMaterial, SignHash, VerifyHash and
		/// DeriveKey; the EdDSA methods throw when it is true.
		/// </summary>
		private bool useCng;
		/// <summary>
		/// 0 gives raw r then s in SignHashManaged; 1 makes SignHashCng convert its raw output with
		/// ConvertP1363ToDer, and any nonzero value makes SignHashManaged encode through
		/// AlgorithmFactory.xq.
		/// </summary>
		private int signatureFormat;
		private bool strictValidation;
		private bool reduceHash;
		/// <summary>
		/// When true, the EdDSA paths use the prehash variants and SignHash and VerifyHash accept
		/// EdDSA keys; when false those two methods throw for EdDSA keys.
		/// </summary>
		private bool prehashed;
		/// <summary>
		/// Every NCrypt import returns a status where 0 is success; callers pass nonzero values to
		/// CheckStatus, which throws. String arguments are marshalled as UTF-16 because of
		/// CharSet.Unicode.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptOpenStorageProvider")] private extern static uint NCryptOpenStorageProvider(out IntPtr hProvider, String pszProviderName, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptCreatePersistedKey")] private extern static uint NCryptCreatePersistedKey(IntPtr hProvider, out IntPtr hKey, String pszAlgId, String pszKeyName, int dwFlags, int dwFlags2);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptSetProperty")] private extern static uint NCryptSetProperty(IntPtr hObject, String pszProperty, byte[] pbInput, int cbInput, uint dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptFinalizeKey")] private extern static uint NCryptFinalizeKey(IntPtr hKey, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptExportKey")] private extern static uint NCryptExportKey(IntPtr hKey, IntPtr hExportKey, String pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptSignHash")] private extern static uint NCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, out int pcbResult, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptVerifySignature")] private extern static uint NCryptVerifySignature(IntPtr hKey, IntPtr pPaddingInfo, byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptImportKey")] private extern static uint NCryptImportKey(IntPtr hProvider, IntPtr hImportKey, String pszBlobType, IntPtr pParameterList, out IntPtr hKey, byte[] pbData, int cbData, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptSecretAgreement")] private extern static uint NCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, out IntPtr phAgreedSecret, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptDeriveKey")] private extern static uint NCryptDeriveKey(IntPtr hSharedSecret, String pwszKDF, ref CngEccKey.BufferDescriptor pParameterList, byte[] pbDerivedKey, int cbDerivedKey, out int pcbResult, int dwFlags);
		[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptFreeObject")] private extern static uint NCryptFreeObject(IntPtr hObject);
		/// <summary>
		/// The single store of curve id (apt), public coordinates (g, o) and private value (apr)
		/// that the instance operations read; replaced by EccKeyData.L or ImportEccBlob when a key
		/// is generated.
		/// </summary>
		private EccKeyData keyData = new EccKeyData();
		private int keySize = 256;
		private System.Security.Cryptography.PaddingMode paddingMode = System.Security.Cryptography.PaddingMode.PKCS7;
		private bool isEnabled = true;
		/// <summary>
		/// Context bytes for EdDSA; an empty context selects plain Ed25519 signing, while the Ed448
		/// and prehash variants hash it even when empty.
		/// </summary>
		private byte[] context = CngEccKey.EmptyContext;
		public CngEccKey() {
			this.useCng = false;
		}
		/// <summary>
		/// Affects only later calls; keyData is not touched, so a key generated in one mode stays
		/// in place after switching.
		/// </summary>
		public void SetUseCng(bool value) {
			this.useCng = value;
		}
		public void SetSignatureFormat(int format) {
			this.signatureFormat = format;
		}
		/// <summary>
		/// Writes the curve id straight into keyData. Ids 0 to 2 are the ones BuildEccBlob accepts
		/// for CNG operations; 7 to 10 are the ids ImportGenericEccBlob assigns.
		/// </summary>
		public void SetCurve(int curve) {
			this.keyData.apt = curve;
		}
		public bool IsPrehashed() {
			return this.prehashed;
		}
		public override void FromXmlString(string xml) {
		}
		public override string ToXmlString(bool includePrivateParameters) {
			return "";
		}
		/// <summary>
		/// Generates a key only when keyData.v() is false, then returns a new EccKeyData filled
		/// from keyData, so callers never receive the internal instance itself.
		/// </summary>
		public EccKeyData ExportKeyMaterial(bool includePrivate) {
			if (!this.keyData.v()) {
				// On the CNG path generation is allowed only when keyData.m() holds; otherwise it
				// throws instead of falling back to managed generation.
				if (this.useCng) {
					if (this.keyData.m()) {
						this.GenerateCngKey();
					} else {
						throw new CngException("Cannot create key with CNG.");
					}
				} else {
					// The managed path replaces keyData wholesale with a key for the current curve
					// id.
					this.keyData = EccKeyData.L(this.keyData.apt);
				}
			}
			EccKeyData result = new EccKeyData();
			result.b(this.keyData, includePrivate);
			return result;
		}
		/// <summary>
		/// Validation via P(strictValidation) runs first, so invalid input throws before keyData is
		/// changed.
		/// </summary>
		public void ImportKeyMaterial(EccKeyData key) {
			if (!key.P(this.strictValidation)) {
				throw new AlgorithmException("Specified ECC parameters are invalid.");
			}
			this.keyData.b(key, true);
		}
		/// <summary>
		/// EdDSA keys (keyData.b()) sign the raw data; every other key signs a SHA-256 digest
		/// through SignHash, so all SignHash checks apply.
		/// </summary>
		public byte[] SignData(byte[] data) {
			if (this.keyData.b()) {
				return this.SignEdDsa(data);
			}
			// A new hash object per call keeps concurrent calls from sharing hash state.
			System.Security.Cryptography.HashAlgorithm hash = new Sha256Algorithm();
			return this.SignHash(hash.ComputeHash(data));
		}
		public bool VerifyData(byte[] data, byte[] signature) {
			if (this.keyData.b()) {
				return this.VerifyEdDsa(data, signature);
			}
			System.Security.Cryptography.HashAlgorithm hash = new Sha256Algorithm();
			return this.VerifyHash(hash.ComputeHash(data), signature);
		}
		/// <summary>
		/// Check order matters: EdDSA keys branch off first, then a null hash, missing public
		/// coordinates and a missing private value each throw before any signing starts.
		/// </summary>
		public byte[] SignHash(byte[] hash) {
			if (this.keyData.b()) {
				// Only prehashed EdDSA accepts a ready digest here; pure EdDSA needs the whole
				// message and is reached through SignData.
				if (this.IsPrehashed()) {
					return this.SignEdDsa(hash);
				}
				throw new CngException("PureEdDSA is not supported by signHash.");
			}
			if (hash == null) {
				throw new System.ArgumentNullException("rgbHash");
			}
			if (this.keyData.g == null || this.keyData.o == null) {
				throw new AlgorithmException("Specified ECC parameters are invalid.");
			}
			if (this.keyData.apr == null) {
				throw new AlgorithmException("Cannot sign without a private key.");
			}
			if (this.useCng) {
				return this.SignHashCng(hash);
			}
			return this.SignHashManaged(hash);
		}
		/// <summary>
		/// Same ordering as SignHash, but no private value is required; a null signature throws
		/// here rather than returning false.
		/// </summary>
		public bool VerifyHash(byte[] hash, byte[] signature) {
			if (this.keyData.b()) {
				if (this.IsPrehashed()) {
					return this.VerifyEdDsa(hash, signature);
				}
				throw new CngException("PureEdDSA is not supported by signHash.");
			}
			if (hash == null) {
				throw new System.ArgumentNullException("rgbHash");
			}
			if (signature == null) {
				throw new System.ArgumentNullException("rgbSignature");
			}
			if (this.keyData.g == null || this.keyData.o == null) {
				throw new AlgorithmException("Specified ECC parameters are invalid.");
			}
			if (this.useCng) {
				return this.VerifyHashCng(hash, signature);
			}
			return this.VerifyHashManaged(hash, signature);
		}
		/// <summary>
		/// DeriveKeyCng and DeriveKeyManaged both check the private and public keys through
		/// CheckAgreementKeys; only the CNG path rejects X25519/X448 keys up front.
		/// </summary>
		public byte[] DeriveKey(EccKeyData publicKey, int kdf, byte[] secretPrepend, byte[] secretAppend, byte[] hmacKey) {
			if (this.useCng) {
				if (this.keyData.n() || this.keyData.P()) {
					throw new AlgorithmException("X25519/X448 is not supported by CNG.");
				}
				// Code mapping: 7 to 11 select HMAC, 12 TLS_PRF, 99 TRUNCATE, and every other
				// value, including 0 to 6 and unknown codes, stays on HASH. For example kdf 8
				// gives HMAC, whose digest name GetHashAlgorithmName maps to SHA256.
				string kdfName = CngEccKey.KdfHash;
				if (kdf >= 7 && kdf <= 11) {
					kdfName = CngEccKey.KdfHmac;
				} else {
					if (kdf == 12) {
						kdfName = CngEccKey.KdfTlsPrf;
					} else {
						if (kdf == 99) {
							kdfName = CngEccKey.KdfTruncate;
						}
					}
				}
				return this.DeriveKeyCng(publicKey, kdfName, kdf, secretPrepend, secretAppend, hmacKey);
			}
			return this.DeriveKeyManaged(publicKey, kdf, secretPrepend, secretAppend, hmacKey);
		}
		/// <summary>
		/// Plain and HMAC codes share a digest name: 0 and 7 give SHA1, 3 and 10 SHA512. Code 12
		/// and unknown codes yield an empty name.
		/// </summary>
		private static string GetHashAlgorithmName(int kdf) {
			switch (kdf) {
			case 0:
			case 7:
				return "SHA1";
			case 1:
			case 8:
				return "SHA256";
			case 2:
			case 9:
				return "SHA384";
			case 3:
			case 10:
				return "SHA512";
			case 4:
				return "MD2";
			case 5:
				return "MD4";
			case 6:
			case 11:
				return "MD5";
			case 12:
				return "";
			default:
				return "";
			}
		}
		/// <summary>
		/// Requires a private key in keyData, a set public key and identical curve ids; a mismatch
		/// in any throws before native or managed work begins.
		/// </summary>
		private void CheckAgreementKeys(EccKeyData publicKey) {
			if (!this.keyData.w()) {
				throw new AlgorithmException("Cannot compute agreement without a private key.");
			}
			if (publicKey == null || !publicKey.v()) {
				throw new AlgorithmException("ECDH public key not set.");
			}
			if (this.keyData.apt != publicKey.apt) {
				throw new AlgorithmException("This operation must be performed with the same curve.");
			}
		}
		/// <summary>
		/// Validates the TLS inputs, opens a CNG secret agreement, lays out the KDF parameter
		/// buffers in unmanaged memory and calls NCryptDeriveKey twice, once for the size and once
		/// for the bytes.
		/// </summary>
		private byte[] DeriveKeyCng(EccKeyData publicKey, string kdfName, int kdf, byte[] secretPrepend, byte[] secretAppend, byte[] hmacKey) {
			this.CheckAgreementKeys(publicKey);
			if (kdfName == CngEccKey.KdfTlsPrf) {
				if (secretPrepend == null || secretAppend == null || secretAppend.Length == 0 || secretPrepend.Length == 0) {
					throw new AlgorithmException("TLSSeed and TLSLabel must be set.");
				}
			}
			// The earlier check guarantees secretAppend is non-null for TLS_PRF, so Length is
			// safe; for other KDFs the && stops before Length is read.
			if (kdfName == CngEccKey.KdfTlsPrf && secretAppend.Length != 64) {
				throw new AlgorithmException("TLSSeed must be 64 bytes long.");
			}
			if (kdfName == CngEccKey.KdfTlsPrf) {
				if (secretPrepend == null || secretPrepend.Length == 0) {
					throw new AlgorithmException("TLSLabel must be specified.");
				}
			}
			// Computed for every KDF but only written into a buffer for HASH and HMAC.
			string hashName = CngEccKey.GetHashAlgorithmName(kdf);
			byte[] derived = null;
			uint status = 0u;
			System.IntPtr secretHandle = System.IntPtr.Zero;
			System.IntPtr prependPtr = System.IntPtr.Zero;
			System.IntPtr appendPtr = System.IntPtr.Zero;
			System.IntPtr hmacKeyPtr = System.IntPtr.Zero;
			System.IntPtr hashNamePtr = System.IntPtr.Zero;
			System.Runtime.InteropServices.GCHandle buffersHandle = default(System.Runtime.InteropServices.GCHandle);
			try {
				secretHandle = this.CreateSecretAgreement(publicKey);
				CngEccKey.CngBuffer[] buffers = null;
				CngEccKey.BufferDescriptor descriptor = default(CngEccKey.BufferDescriptor);
				// Buffer counts follow the entries written below: HASH has name, prepend and
				// append (3); HMAC adds the key (4); TLS_PRF has only label and seed (2). TRUNCATE
				// gets no array.
				if (kdfName == CngEccKey.KdfHash) {
					buffers = new CngEccKey.CngBuffer[3];
				} else {
					if (kdfName == CngEccKey.KdfHmac) {
						buffers = new CngEccKey.CngBuffer[4];
					} else {
						if (kdfName == CngEccKey.KdfTlsPrf) {
							buffers = new CngEccKey.CngBuffer[2];
						}
					}
				}
				int resultSize;
				// TRUNCATE skips the whole block, so descriptor stays default: zero count and a
				// zero buffer pointer.
				if (kdfName != CngEccKey.KdfTruncate) {
					int index = 0;
					if (kdfName != CngEccKey.KdfTlsPrf) {
						buffers[index].BufferType = 0;
						// Size is in bytes, including the terminator: "SHA256" gives (6 + 1) * 2 =
						// 14, and an empty name from an unknown code still gives 2.
						buffers[index].Size = (hashName.Length + 1) * 2;
						hashNamePtr = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(hashName);
						buffers[index].Data = hashNamePtr;
						index++;
					}
					if (kdfName == CngEccKey.KdfHmac) {
						buffers[index].BufferType = 3;
						// CngBuffer is a struct, so an entry is copied out, changed and stored
						// back; changing only the copy would leave the array entry as it was.
						CngEccKey.CngBuffer hmacEntry = buffers[index];
						hmacEntry.Size = ((hmacKey == null) ? 0 : hmacKey.Length);
						buffers[index] = hmacEntry;
						// A null or empty HMAC key leaves Size 0 and Data as a zero pointer rather
						// than allocating zero bytes.
						if (hmacKey != null && hmacKey.Length != 0) {
							hmacKeyPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(hmacKey.Length);
							System.Runtime.InteropServices.Marshal.Copy(hmacKey, 0, hmacKeyPtr, hmacKey.Length);
						}
						buffers[index].Data = hmacKeyPtr;
						index++;
					}
					CngEccKey.CngBuffer prependTypeEntry = buffers[index];
					// The same slot carries type 4 for TLS_PRF (label) and 1 otherwise (prepend);
					// the append slot below uses 5 or 2 the same way.
					prependTypeEntry.BufferType = ((kdfName == CngEccKey.KdfTlsPrf) ? 4 : 1);
					buffers[index] = prependTypeEntry;
					CngEccKey.CngBuffer prependSizeEntry = buffers[index];
					prependSizeEntry.Size = ((secretPrepend == null) ? 0 : secretPrepend.Length);
					buffers[index] = prependSizeEntry;
					// Managed bytes are copied into HGlobal memory because the native call needs
					// stable addresses; each allocation is recorded so the finally block can free
					// it.
					if (secretPrepend != null) {
						if (secretPrepend.Length != 0) {
							prependPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(secretPrepend.Length);
							System.Runtime.InteropServices.Marshal.Copy(secretPrepend, 0, prependPtr, secretPrepend.Length);
						}
					}
					buffers[index].Data = prependPtr;
					index++;
					CngEccKey.CngBuffer appendTypeEntry = buffers[index];
					appendTypeEntry.BufferType = ((kdfName == CngEccKey.KdfTlsPrf) ? 5 : 2);
					buffers[index] = appendTypeEntry;
					CngEccKey.CngBuffer appendSizeEntry = buffers[index];
					appendSizeEntry.Size = ((secretAppend == null) ? 0 : secretAppend.Length);
					buffers[index] = appendSizeEntry;
					if (secretAppend != null && secretAppend.Length != 0) {
						appendPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(secretAppend.Length);
						System.Runtime.InteropServices.Marshal.Copy(secretAppend, 0, appendPtr, secretAppend.Length);
					}
					buffers[index].Data = appendPtr;
					index++;
					// Pinning keeps the struct array from moving while its address sits in
					// descriptor; the pointer from UnsafeAddrOfPinnedArrayElement is valid only
					// until the handle is freed.
					buffersHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffers, System.Runtime.InteropServices.GCHandleType.Pinned);
					descriptor.BufferCount = buffers.Length;
					descriptor.Buffers = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
					descriptor.Version = 0;
				}
				resultSize = 0;
				// First call passes no output buffer to learn the size; the second fills an array
				// of exactly that size.
				status = CngEccKey.NCryptDeriveKey(secretHandle, kdfName, ref descriptor, null, 0, out resultSize, 0);
				if (status != 0) {
					this.CheckStatus(status);
				}
				derived = new byte[resultSize];
				status = CngEccKey.NCryptDeriveKey(secretHandle, kdfName, ref descriptor, derived, derived.Length, out resultSize, 0);
				if (status != 0) {
					this.CheckStatus(status);
				}
			} finally {
				// Runs on success and on any exception, releasing every unmanaged copy, the pin
				// and finally the agreed-secret handle, so nothing from this call survives it.
				if (hashNamePtr != System.IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(hashNamePtr);
				}
				if (appendPtr != System.IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal(appendPtr);
				}
				if (prependPtr != System.IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal(prependPtr);
				}
				if (hmacKeyPtr != System.IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal(hmacKeyPtr);
				}
				if (buffersHandle.IsAllocated) {
					buffersHandle.Free();
				}
				this.FreeHandle(ref secretHandle);
			}
			// TRUNCATE output is passed through ByteUtility.vw after the native call and before it
			// is returned.
			if (kdfName == CngEccKey.KdfTruncate) {
				ByteUtility.vw(derived);
			}
			return derived;
		}
		/// <summary>
		/// Imports the held private key and the peer public key into one provider, agrees a secret
		/// and returns its handle, which the caller must free; provider and key handles are freed
		/// here.
		/// </summary>
		private System.IntPtr CreateSecretAgreement(EccKeyData publicKey) {
			System.IntPtr secret = System.IntPtr.Zero;
			System.IntPtr privateHandle = System.IntPtr.Zero;
			System.IntPtr publicHandle = System.IntPtr.Zero;
			System.IntPtr provider = System.IntPtr.Zero;
			try {
				// provider starts at zero, so the first import opens it and the second reuses it;
				// both keys are imported as agreement blobs.
				this.ImportCngKey(this.keyData.g, this.keyData.o, this.keyData.apr, true, true, ref privateHandle, ref provider);
				// Only the public coordinates go in; with isPrivate false the blob carries no
				// private value.
				this.ImportCngKey(publicKey.g, publicKey.o, null, false, true, ref publicHandle, ref provider);
				uint status = CngEccKey.NCryptSecretAgreement(privateHandle, publicHandle, out secret, 0);
				if (status != 0u) {
					this.CheckStatus(status);
				}
				return secret;
			} finally {
				this.FreeHandle(ref provider);
				this.FreeHandle(ref publicHandle);
				this.FreeHandle(ref privateHandle);
			}
		}
		/// <summary>
		/// Parses an exported key blob into keyData: 8 header bytes, then X, Y and, for private
		/// blobs, the private value, each the same size.
		/// </summary>
		public void ImportEccBlob(byte[] blob) {
			// Blobs whose first four bytes match the generic-curve marker (fourth byte 80 or 86)
			// go to ImportGenericEccBlob; all others are read as named-curve blobs.
			if (blob[0] == 69 && blob[1] == 67 && blob[2] == 68) {
				if (blob[3] == 80 || blob[3] == 86) {
					this.ImportGenericEccBlob(blob);
					return;
				}
			}
			// An even fourth byte marks a private blob with three parts; an odd one a public blob
			// with two.
			bool isPrivate = blob[3] % 2 == 0;
			int parts = isPrivate ? 3 : 2;
			// Examples: a 104-byte private blob gives (104 - 8) / 3 = 32, curve 0; a 152-byte one
			// gives 48, curve 1; 206 gives 66, curve 2. Integer division drops trailing bytes, so
			// 105 still gives 32; any other size throws.
			int size = (blob.Length - 8) / parts;
			switch (size) {
			case 32:
				this.keyData.apt = 0;
				break;
			case 48:
				this.keyData.apt = 1;
				break;
			case 66:
				this.keyData.apt = 2;
				break;
			default:
				throw new CngException("Invalid CNGKey");
			}
			// New arrays replace the previous coordinates; for a public blob apr is left as it
			// was.
			this.keyData.g = new byte[size];
			this.keyData.o = new byte[size];
			int offset = 8;
			System.Array.Copy(blob, offset, this.keyData.g, 0, this.keyData.g.Length);
			offset += size;
			System.Array.Copy(blob, offset, this.keyData.o, 0, this.keyData.o.Length);
			if (isPrivate) {
				this.keyData.apr = new byte[size];
				offset += size;
				System.Array.Copy(blob, offset, this.keyData.apr, 0, this.keyData.apr.Length);
			}
		}
		/// <summary>
		/// Writes the marker, a letter for agreement (K) or signing (S), a curve and visibility
		/// digit, the size, then X, Y and optionally the private value, in the order
		/// NCryptImportKey reads them.
		/// </summary>
		private byte[] BuildEccBlob(byte[] publicX, byte[] publicY, byte[] privateValue, bool isPrivate, bool isEcdh) {
			BlobWriter writer = new BlobWriter();
			writer.NJ("EC");
			writer.NJ(isEcdh ? 'K' : 'S');
			// The size comes from keyData, not from the arguments, so a peer key is written at
			// this instance's size; CheckAgreementKeys makes sure both share a curve before that
			// happens.
			int size = this.keyData.O();
			// Only curve ids 0, 1 and 2 have a digit; any other id throws code 702, so CNG
			// signing, verifying and derivation work only for those three curves.
			if (this.keyData.apt == 0) {
				writer.NJ(isPrivate ? "2" : "1");
			}
			else {
				if (this.keyData.apt == 1) {
					writer.NJ(isPrivate ? "4" : "3");
				}
				else {
					if (this.keyData.apt == 2) {
						writer.NJ(isPrivate ? "6" : "5");
					}
					else {
						throw new CngException(702, "Not supported curve.");
					}
				}
			}
			writer.NJ(ByteUtility.QA(size, 4));
			// X and Y each go through ByteUtility.e and then EccKeyData.f with the same size; the
			// private value skips ByteUtility.e.
			writer.NJ(EccKeyData.f(ByteUtility.e(publicX), size));
			writer.NJ(EccKeyData.f(ByteUtility.e(publicY), size));
			if (isPrivate) {
				writer.NJ(EccKeyData.f(privateValue, size));
			}
			return writer.f();
		}
		/// <summary>
		/// Used only by GenerateCngKey; the fallback name makes that method also set a curve name
		/// property.
		/// </summary>
		private string GetCngAlgorithmName() {
			if (this.keyData.apt == 0) {
				return CngEccKey.AlgorithmP256;
			}
			if (this.keyData.apt == 1) {
				return CngEccKey.AlgorithmP384;
			}
			if (this.keyData.apt == 2) {
				return CngEccKey.AlgorithmP521;
			}
			return CngEccKey.AlgorithmEcdsa;
		}
		/// <summary>
		/// Returns an empty name for ids outside 7 to 10; GenerateCngKey then writes just the
		/// terminator into the property.
		/// </summary>
		private string GetCurveName() {
			if (this.keyData.apt == 7) {
				return CngEccKey.CurveSecP160k1;
			}
			if (this.keyData.apt == 8) {
				return CngEccKey.CurveSecP192k1;
			}
			if (this.keyData.apt == 9) {
				return CngEccKey.CurveSecP224k1;
			}
			if (this.keyData.apt == 10) {
				return CngEccKey.CurveSecP256k1;
			}
			return "";
		}
		/// <summary>
		/// Opens the provider only when the handle is zero, so one handle is shared across several
		/// imports; the caller frees it.
		/// </summary>
		private void OpenStorageProvider(ref System.IntPtr provider) {
			uint status = 0u;
			if (provider.Equals(System.IntPtr.Zero)) {
				status = CngEccKey.NCryptOpenStorageProvider(out provider, CngEccKey.KeyStorageProvider, 0);
				if (status != 0u) {
					this.CheckStatus(status);
				}
			}
		}
		/// <summary>
		/// Four status values get fixed messages; any other nonzero status is reported as lowercase
		/// hex without padding. Zero returns, though callers already skip the call on zero.
		/// </summary>
		private void CheckStatus(uint status) {
			if (status == 0u) {
				return;
			}
			if (status == 2148073510u) {
				throw new CngException("Inner Error: The supplied handle is invalid.");
			}
			if (status == 2148073512u) {
				throw new CngException("Inner Error: The buffer supplied to a function was too small.");
			}
			if (status == 2148073513u) {
				throw new CngException("Inner Error: The requested operation is not supported.");
			}
			if (status == 2148073511u) {
				throw new CngException("Inner Error: The parameter is incorrect.");
			}
			throw new CngException("Inner Error: 0x" + System.Convert.ToString((long)((ulong)status), 16));
		}
		/// <summary>
		/// Imports the private key as a signing blob, signs with the two-call size pattern and
		/// optionally converts the raw signature; both handles are freed in finally.
		/// </summary>
		private byte[] SignHashCng(byte[] hash) {
			byte[] signature = null;
			System.IntPtr provider = System.IntPtr.Zero;
			System.IntPtr key = System.IntPtr.Zero;
			this.ImportCngKey(this.keyData.g, this.keyData.o, this.keyData.apr, true, false, ref key, ref provider);
			uint status = 0u;
			int size = 0;
			try {
				status = CngEccKey.NCryptSignHash(key, System.IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
				if (status != 0u) {
					this.CheckStatus(status);
				}
				signature = new byte[size];
				status = CngEccKey.NCryptSignHash(key, System.IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
				if (status != 0u) {
					this.CheckStatus(status);
				}
				// CNG returns r then s at equal length; format 1 turns that into the encoding
				// ConvertP1363ToDer produces, any other format keeps the raw bytes.
				if (this.signatureFormat == 1) {
					signature = CngEccKey.ConvertP1363ToDer(signature);
				}
			} finally {
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
			return signature;
		}
		/// <summary>
		/// Any nonzero status from NCryptVerifySignature, including an error, makes this return
		/// false instead of throwing.
		/// </summary>
		private bool VerifyHashCng(byte[] hash, byte[] signature) {
			// CNG verifies raw r then s, so an encoded signature is unpacked first; input that
			// AlgorithmFactory.xv cannot parse is passed through unchanged.
			signature = CngEccKey.ConvertDerToP1363(signature, this.keyData.apt);
			System.IntPtr provider = System.IntPtr.Zero;
			System.IntPtr key = System.IntPtr.Zero;
			try {
				// isPrivate is false, so only the public coordinates enter the blob even though
				// apr is passed.
				this.ImportCngKey(this.keyData.g, this.keyData.o, this.keyData.apr, false, false, ref key, ref provider);
				return CngEccKey.NCryptVerifySignature(key, System.IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0) == 0u;
			} finally {
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
		}
		/// <summary>
		/// Creates a key in CNG, sets its properties, finalizes it, exports the private blob and
		/// parses it back into keyData through ImportEccBlob; the CNG handle is then freed, so
		/// later operations work from keyData alone.
		/// </summary>
		private void GenerateCngKey() {
			uint status = 0u;
			System.IntPtr provider = System.IntPtr.Zero;
			System.IntPtr key = System.IntPtr.Zero;
			try {
				this.OpenStorageProvider(ref provider);
				string algorithm = this.GetCngAlgorithmName();
				status = CngEccKey.NCryptCreatePersistedKey(provider, out key, algorithm, null, 0, 0);
				if (status != 0u) {
					this.CheckStatus(status);
				}
				// The generic ECDSA algorithm needs a curve; the name is written as UTF-16 with a
				// trailing null character.
				if (algorithm == CngEccKey.AlgorithmEcdsa) {
					byte[] curveName = System.Text.Encoding.Unicode.GetBytes(this.GetCurveName() + "\0");
					status = CngEccKey.NCryptSetProperty(key, CngEccKey.CurveNameProperty, curveName, curveName.Length, 0u);
					if (status != 0u) {
						this.CheckStatus(status);
					}
				}
				// The export policy is set before NCryptFinalizeKey; without it the private blob
				// export further down could not run in that order.
				byte[] policy = System.BitConverter.GetBytes(CngEccKey.ExportPolicyValue);
				status = CngEccKey.NCryptSetProperty(key, "Export Policy", policy, policy.Length, 2147483648u);
				if (status != 0u) {
					this.CheckStatus(status);
				}
				status = CngEccKey.NCryptFinalizeKey(key, 0);
				if (status != 0u) {
					this.CheckStatus(status);
				} else {
					int size = 0;
					// Same two-call pattern: size query with a null buffer, then the real export
					// into an array of that size.
					status = CngEccKey.NCryptExportKey(key, System.IntPtr.Zero, "ECCPRIVATEBLOB", System.IntPtr.Zero, null, 0, out size, 0);
					if (status != 0u) {
						this.CheckStatus(status);
					}
					byte[] blob = new byte[size];
					status = CngEccKey.NCryptExportKey(key, System.IntPtr.Zero, "ECCPRIVATEBLOB", System.IntPtr.Zero, blob, blob.Length, out size, 0);
					if (status != 0u) {
						this.CheckStatus(status);
					}
					// The exported blob keeps the 8-byte header layout that ImportEccBlob expects,
					// so curve id and all three parts come from CNG's output.
					this.ImportEccBlob(blob);
				}
			} finally {
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
		}
		/// <summary>
		/// Builds the blob, opens the provider if needed and imports into key, choosing the private
		/// or public blob type from isPrivate.
		/// </summary>
		private void ImportCngKey(byte[] publicX, byte[] publicY, byte[] privateValue, bool isPrivate, bool isEcdh, ref System.IntPtr key, ref System.IntPtr provider) {
			byte[] blob = this.BuildEccBlob(publicX, publicY, privateValue, isPrivate, isEcdh);
			this.OpenStorageProvider(ref provider);
			// Any handle already held in key is released before NCryptImportKey overwrites it, so
			// reusing a key variable does not leak the old handle.
			this.FreeHandle(ref key);
			uint status = CngEccKey.NCryptImportKey(provider, System.IntPtr.Zero, isPrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", System.IntPtr.Zero, out key, blob, blob.Length, 0);
			if (status != 0u) {
				this.CheckStatus(status);
			}
		}
		/// <summary>
		/// Reads blobs for curves 7 to 10. For the 21- and 29-byte part sizes the value length is
		/// one less and the offsets skip extra bytes, shown below.
		/// </summary>
		private void ImportGenericEccBlob(byte[] blob) {
			if (blob[3] == 86 || blob[3] == 80) {
				bool isPrivate = blob[3] == 86;
				bool padded = false;
				int parts = isPrivate ? 3 : 2;
				int size = (blob.Length - 8) / parts;
				// Examples: a 24-byte part size sets curve 8 with no skipping; a public blob of 8
				// + 2 * 29 = 66 bytes sets curve 9 and keeps 28-byte values.
				switch (size) {
				case 32:
					this.keyData.apt = 10;
					break;
				case 29:
					this.keyData.apt = 9;
					padded = true;
					size = 28;
					break;
				case 24:
					this.keyData.apt = 8;
					break;
				case 21:
					this.keyData.apt = 7;
					padded = true;
					size = 20;
					break;
				default:
					throw new CngException("Invalid CNGKey");
				}
				this.keyData.g = new byte[size];
				this.keyData.o = new byte[size];
				int offset = 8;
				System.Array.Copy(blob, offset, this.keyData.g, 0, this.keyData.g.Length);
				offset += size;
				// For part size 29: X is read from offset 8, one byte is skipped, Y starts at 37,
				// and the private value starts at 37 + 28 + 2 = 67.
				if (padded) {
					offset++;
				}
				System.Array.Copy(blob, offset, this.keyData.o, 0, this.keyData.o.Length);
				if (isPrivate) {
					this.keyData.apr = new byte[size];
					offset += size;
					if (padded) {
						offset += 2;
					}
					System.Array.Copy(blob, offset, this.keyData.apr, 0, this.keyData.apr.Length);
					return;
				}
			}
			else {
				throw new CngException("Invalid CNGKey type.");
			}
		}
		/// <summary>
		/// Zeroes the handle after freeing it, so a second call on the same variable does nothing;
		/// this is what lets the finally blocks call it unconditionally.
		/// </summary>
		private void FreeHandle(ref System.IntPtr handle) {
			if (handle != System.IntPtr.Zero) {
				CngEccKey.NCryptFreeObject(handle);
				handle = System.IntPtr.Zero;
			}
		}
		public override string SignatureAlgorithm {
			get {
				return "ECDsa";
			}
		}
		public override string KeyExchangeAlgorithm {
			get {
				return null;
			}
		}

		~CngEccKey() {
		}
		protected override void Dispose(bool disposing) {
		}
		/// <summary>
		/// Checks both the curve from keyData.r() and the key itself; the managed sign, verify and
		/// derive paths call this before any arithmetic.
		/// </summary>
		private void ValidateKey() {
			if (this.keyData.r() == null || !this.keyData.r().m()) {
				throw new AlgorithmException("Invalid curve parameters");
			}
			if (!this.keyData.P(this.strictValidation)) {
				throw new AlgorithmException("The key is invalid");
			}
		}
		/// <summary>
		/// Managed ECDSA: loads the curve and key as big numbers, shapes the hash, draws a nonce
		/// until rValue passes the check, combines everything into sValue and encodes r and s.
		/// </summary>
		private byte[] SignHashManaged(byte[] hash) {
			EccCurve curve = this.keyData.r();
			byte[] order = curve.t;
			byte[] prime = curve.aqz;
			byte[] privateKey = this.keyData.apr;
			byte[] coefA = curve.ara;
			byte[] coefB = curve.arb;
			byte[] baseX = curve.d;
			byte[] baseY = curve.x;
			int fieldParam = curve.are;
			int fieldType = curve.U;
			// Each curve and key input must be non-null and non-empty, else the method throws
			// before any big-number work.
			if (order == null || order.Length == 0 || prime == null || prime.Length == 0 || privateKey == null || privateKey.Length == 0 || coefA == null || coefA.Length == 0 || coefB == null || coefB.Length == 0 || baseX == null || baseX.Length == 0 || baseY == null || baseY.Length == 0) {
				throw new AlgorithmException("Bad key material.");
			}
			this.ValidateKey();
			BigNumber hashValue = new BigNumber();
			BigNumber gx = new BigNumber();
			BigNumber gy = new BigNumber();
			BigNumber aNum = new BigNumber();
			BigNumber bNum = new BigNumber();
			BigNumber orderNum = new BigNumber();
			BigNumber primeNum = new BigNumber();
			BigNumber privateNum = new BigNumber();
			BigNumber rValue = new BigNumber();
			BigNumber sValue = new BigNumber();
			BigNumber pointX = new BigNumber();
			BigNumber work = new BigNumber();
			BigNumber nonce = new BigNumber();
			BigNumber nonceInverse = new BigNumber();
			BigNumber remainder = new BigNumber();
			BigNumber.j(prime, 0, prime.Length, primeNum);
			BigNumber.j(order, 0, order.Length, orderNum);
			EccCurve.b(baseX, primeNum, ref gx);
			EccCurve.b(baseY, primeNum, ref gy);
			EccCurve.b(coefA, primeNum, ref aNum);
			EccCurve.b(coefB, primeNum, ref bNum);
			// Byte length of the order, rounding up: if BigNumber.v gives 384, (384 + 7) >> 3 =
			// 48. Both halves of the signature use this length.
			int orderLength = BigNumber.v(orderNum) + 7 >> 3;
			BigNumber.j(hash, 0, hash.Length, hashValue);
			BigNumber.j(privateKey, 0, privateKey.Length, privateNum);
			byte[] rBytes;
			byte[] sBytes;
			byte[] signature;
			// Reduction by the order applies only with format 1 and reduceHash; every other case
			// instead shifts the hash when it has more bits than the order.
			if (this.signatureFormat == 1 && this.reduceHash) {
				if (BigNumber.v(hashValue, orderNum)) {
					BigNumber.T(hashValue, orderNum, ref remainder);
					BigNumber.f(ref hashValue, remainder);
				}
			} else {
				// Example: a 64-byte hash against an order for which BigNumber.v gives 256 gives
				// 512 - 256 = 256, so the shift runs; a 32-byte hash gives 0 and is left as is.
				int shift = (hash.Length << 3) - BigNumber.v(orderNum);
				if (shift > 0) {
					BigNumber.a(hashValue, shift);
				}
			}
			do {
				// The count passed is the order length in 4-byte words: 48 bytes give (48 + 3) >>
				// 2 = 12.
				BigNumber.T(nonce, orderLength + 3 >> 2);
				BigNumber.T(nonce, orderNum, ref remainder);
				if (BigNumber.r(remainder)) {
					BigNumber.n(remainder, 1u, nonce);
				} else {
					BigNumber.f(ref nonce, remainder);
				}
				// The curve's U value picks between two point routines (24577 or 24578); any other
				// value throws on the first pass, so the loop never spins on an unsupported field.
				if (fieldType == 24577) {
					PointArithmetic.P(gx, gy, primeNum, aNum, nonce, fieldParam, ref pointX, ref work);
				} else {
					if (fieldType != 24578) {
						throw new AlgorithmException("Unsupported field");
					}
					PointArithmetic.Y(gx, gy, aNum, bNum, primeNum, nonce, fieldParam, ref pointX, ref work);
				}
				BigNumber.T(pointX, orderNum, ref rValue);
			} while (BigNumber.r(rValue));
			// From here sValue is built from nonceInverse, privateNum, rValue and hashValue and
			// reduced by the order; pointX is reused as scratch, so its point value is gone after
			// this step.
			BigNumber.A(nonce, orderNum, ref remainder, ref nonceInverse);
			BigNumber.Q(privateNum, rValue, ref work);
			BigNumber.w(work, hashValue, pointX);
			BigNumber.Q(pointX, nonceInverse, ref work);
			BigNumber.T(work, orderNum, ref sValue);
			rBytes = PointArithmetic.j(rValue, orderLength);
			sBytes = PointArithmetic.j(sValue, orderLength);
			// Format 0 concatenates r and s at orderLength each, e.g. 48 + 48 = 96 bytes; every
			// other format encodes through AlgorithmFactory.xq.
			if (this.signatureFormat == 0) {
				signature = new byte[rBytes.Length + sBytes.Length];
				System.Array.Copy(rBytes, 0, signature, 0, rBytes.Length);
				System.Array.Copy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
			} else {
				signature = AlgorithmFactory.xq(rBytes, sBytes);
			}
			return signature;
		}
		/// <summary>
		/// Managed ECDSA verification: reads r and s from an encoded or raw signature, shapes the
		/// hash, range-checks r and s, combines two point products and compares the reduced x with
		/// r.
		/// </summary>
		private bool VerifyHashManaged(byte[] hash, byte[] signature) {
			EccCurve curve = this.keyData.r();
			this.ValidateKey();
			SignatureComponents components = new SignatureComponents();
			// Input that AlgorithmFactory.xv cannot parse is split in half instead: a 65-byte
			// signature gives 32 bytes for r and 33 for s. Only an empty signature returns false
			// here.
			bool isDer = AlgorithmFactory.xv(signature, components);
			if (!isDer) {
				int half = signature.Length >> 1;
				int rest = signature.Length - half;
				if (rest <= 0) {
					return false;
				}
				components.C = new byte[half];
				components.N = new byte[rest];
				System.Array.Copy(signature, 0, components.C, 0, half);
				System.Array.Copy(signature, half, components.N, 0, rest);
			}
			byte[] order = curve.t;
			byte[] prime = curve.aqz;
			byte[] coefA = curve.ara;
			byte[] coefB = curve.arb;
			byte[] baseX = curve.d;
			byte[] baseY = curve.x;
			byte[] publicX = this.keyData.g;
			byte[] publicY = this.keyData.o;
			int fieldParam = curve.are;
			int fieldType = curve.U;
			// Missing curve or public-key material throws, while malformed signatures and
			// oversized coordinates further down return false.
			if (order == null || order.Length == 0 || prime == null || prime.Length == 0 || coefA == null || coefA.Length == 0 || coefB == null || coefB.Length == 0 || baseX == null || baseX.Length == 0 || baseY == null || baseY.Length == 0 || publicX == null || publicX.Length == 0 || publicY == null || publicY.Length == 0) {
				throw new AlgorithmException("Bad key material.");
			}
			BigNumber hashValue = new BigNumber();
			BigNumber pointX = new BigNumber();
			BigNumber pointY = new BigNumber();
			BigNumber aNum = new BigNumber();
			BigNumber bNum = new BigNumber();
			BigNumber orderNum = new BigNumber();
			BigNumber primeNum = new BigNumber();
			BigNumber qx = new BigNumber();
			BigNumber qy = new BigNumber();
			BigNumber rValue = new BigNumber();
			BigNumber sValue = new BigNumber();
			BigNumber sInverse = new BigNumber();
			BigNumber p1x = new BigNumber();
			BigNumber p1y = new BigNumber();
			BigNumber p2x = new BigNumber();
			BigNumber p2y = new BigNumber();
			BigNumber u1 = new BigNumber();
			BigNumber u2 = new BigNumber();
			BigNumber work = new BigNumber();
			BigNumber.j(prime, 0, prime.Length, primeNum);
			BigNumber.j(order, 0, order.Length, orderNum);
			EccCurve.b(baseX, primeNum, ref pointX);
			EccCurve.b(baseY, primeNum, ref pointY);
			EccCurve.b(coefA, primeNum, ref aNum);
			EccCurve.b(coefB, primeNum, ref bNum);
			// Coordinates longer than the field's byte length are rejected, so they are never
			// reduced into some other point.
			int byteLength = BigNumber.v(primeNum) + 7 >> 3;
			if (publicX.Length > byteLength || publicY.Length > byteLength) {
				return false;
			}
			EccCurve.b(publicX, primeNum, ref qx);
			EccCurve.b(publicY, primeNum, ref qy);
			BigNumber.j(hash, 0, hash.Length, hashValue);
			BigNumber.j(components.C, 0, components.C.Length, rValue);
			BigNumber.j(components.N, 0, components.N.Length, sValue);
			// Raw signatures with reduceHash reduce the hash by the order; parsed signatures, or
			// reduceHash off, use the shift as in SignHashManaged.
			if (!isDer && this.reduceHash) {
				if (BigNumber.v(hashValue, orderNum)) {
					BigNumber.T(hashValue, orderNum, ref work);
					BigNumber.f(ref hashValue, work);
				}
			} else {
				int shift = (hash.Length << 3) - BigNumber.v(orderNum);
				if (shift > 0) {
					BigNumber.a(hashValue, shift);
				}
			}
			// Signatures whose r or s fails the order comparison or the BigNumber.r test are
			// rejected before any inversion is attempted.
			if (BigNumber.v(rValue, orderNum) || BigNumber.v(sValue, orderNum) || BigNumber.r(rValue) || BigNumber.r(sValue)) {
				return false;
			}
			// u1 is built from sInverse and the hash, u2 from sInverse and r, each reduced by the
			// order; they scale the base point and the public point.
			BigNumber.A(sValue, orderNum, ref work, ref sInverse);
			BigNumber.Q(sInverse, hashValue, ref work);
			BigNumber.T(work, orderNum, ref u1);
			BigNumber.Q(sInverse, rValue, ref work);
			BigNumber.T(work, orderNum, ref u2);
			if (fieldType == 24577) {
				PointArithmetic.P(pointX, pointY, primeNum, aNum, u1, fieldParam, ref p1x, ref p1y);
				PointArithmetic.P(qx, qy, primeNum, aNum, u2, fieldParam, ref p2x, ref p2y);
				PointArithmetic.h(p1x, p1y, p2x, p2y, primeNum, aNum, fieldParam, ref pointX, ref pointY);
			} else {
				if (fieldType != 24578) {
					throw new AlgorithmException("Unsupported field");
				}
				PointArithmetic.Y(pointX, pointY, aNum, bNum, primeNum, u1, fieldParam, ref p1x, ref p1y);
				PointArithmetic.Y(qx, qy, aNum, bNum, primeNum, u2, fieldParam, ref p2x, ref p2y);
				PointArithmetic.T(p1x, p1y, p2x, p2y, aNum, primeNum, fieldParam, ref pointX, ref pointY);
			}
			// A result x with a zero word count fails verification at once; otherwise its
			// reduction by the order must equal r.
			if (pointX.atu == 0) {
				return false;
			}
			BigNumber.T(pointX, orderNum, ref work);
			return BigNumber.i(work, rValue);
		}
		/// <summary>
		/// Managed key agreement: checks TLS inputs, validates both keys, computes the shared
		/// secret and feeds it to the KDF chosen by the code.
		/// </summary>
		private byte[] DeriveKeyManaged(EccKeyData publicKey, int kdf, byte[] secretPrepend, byte[] secretAppend, byte[] hmacKey) {
			if (kdf == 12) {
				if (secretPrepend == null || secretAppend == null || secretAppend.Length == 0 || secretPrepend.Length == 0) {
					throw new AlgorithmException("TLSSeed and TLSLabel must be set.");
				}
				if (secretAppend.Length != 64) {
					throw new AlgorithmException("TLSSeed must be 64 bytes long.");
				}
				if (secretPrepend == null || secretPrepend.Length == 0) {
					throw new AlgorithmException("TLSLabel must be specified.");
				}
			}
			this.ValidateKey();
			this.CheckAgreementKeys(publicKey);
			byte[] sharedSecret;
			// keyData.m() decides whether apr or y serves as the private scalar for the agreement.
			if (this.keyData.m()) {
				sharedSecret = CngEccKey.ComputeSharedSecret(this.keyData.apr, publicKey, false);
			} else {
				sharedSecret = CngEccKey.ComputeSharedSecret(this.keyData.y, publicKey, false);
			}
			byte[] result;
			// TLS_PRF always yields 48 bytes; code 99 returns the agreed secret unchanged; all
			// other codes go through ComputeKdfHash.
			if (kdf == 12) {
				result = CngEccKey.ComputeTlsPrf(sharedSecret, secretPrepend, secretAppend, 48);
			} else {
				if (kdf == 99) {
					result = sharedSecret;
				} else {
					result = CngEccKey.ComputeKdfHash(kdf, secretPrepend, sharedSecret, secretAppend, hmacKey);
				}
			}
			return result;
		}
		/// <summary>
		/// Hashes prepend, secret and append with the algorithm picked by CreateHashAlgorithm and
		/// returns the digest read back through AlgorithmFactory.O.
		/// </summary>
		protected static byte[] ComputeKdfHash(int kdf, byte[] secretPrepend, byte[] secret, byte[] secretAppend, byte[] hmacKey) {
			System.Security.Cryptography.HashAlgorithm hash = CngEccKey.CreateHashAlgorithm(kdf);
			// Only codes 7 to 11 create keyed algorithms, so only they receive hmacKey; for plain
			// hash codes it is ignored.
			if (kdf >= 7 && kdf <= 11) {
				((System.Security.Cryptography.KeyedHashAlgorithm)hash).Key = hmacKey;
			}
			// The digest covers prepend, secret, then append, in that order. A null prepend or
			// append is treated as empty.
			if (secretPrepend == null) {
				secretPrepend = CngEccKey.EmptyContext;
			}
			if (secretAppend == null) {
				secretAppend = CngEccKey.EmptyContext;
			}
			hash.TransformBlock(secretPrepend, 0, secretPrepend.Length, secretPrepend, 0);
			hash.TransformBlock(secret, 0, secret.Length, secret, 0);
			hash.TransformFinalBlock(secretAppend, 0, secretAppend.Length);
			return AlgorithmFactory.O(hash);
		}
		/// <summary>
		/// Joins label and seed and passes them with the secret and output length to HkdfHelper.G.
		/// </summary>
		private static byte[] ComputeTlsPrf(byte[] secret, byte[] label, byte[] seed, int length) {
			byte[] labelAndSeed = seed;
			// A null or empty label leaves the seed alone; otherwise label comes first: a 13-byte
			// label and 64-byte seed give 77 bytes.
			if (label != null) {
				if (label.Length != 0) {
					labelAndSeed = new byte[seed.Length + label.Length];
					System.Array.Copy(label, 0, labelAndSeed, 0, label.Length);
					System.Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);
				}
			}
			return HkdfHelper.G(secret, labelAndSeed, length);
		}
		/// <summary>
		/// Static, so it uses only its arguments; the curve comes from the public key, not from any
		/// instance.
		/// </summary>
		public static byte[] ComputeSharedSecret(byte[] privateKey, EccKeyData publicKey, bool useCofactor) {
			// The two special key kinds return fixed sizes, 32 and 56 bytes, and skip all
			// Weierstrass-curve arithmetic below.
			if (publicKey.n()) {
				byte[] x25519Secret = new byte[32];
				CurveMath.e(privateKey, publicKey.I, x25519Secret);
				return x25519Secret;
			}
			if (publicKey.P()) {
				byte[] x448Secret = new byte[56];
				CurveMath.RQ(privateKey, publicKey.I, x448Secret);
				return x448Secret;
			}
			EccCurve curve = publicKey.r();
			byte[] publicX = publicKey.g;
			byte[] publicY = publicKey.o;
			byte[] scalar = privateKey;
			byte[] order = curve.t;
			byte[] prime = curve.aqz;
			byte[] coefA = curve.ara;
			byte[] coefB = curve.arb;
			int fieldParam = curve.are;
			int fieldType = curve.U;
			BigNumber qx = new BigNumber();
			BigNumber qy = new BigNumber();
			BigNumber aNum = new BigNumber();
			BigNumber bNum = new BigNumber();
			BigNumber orderNum = new BigNumber();
			BigNumber primeNum = new BigNumber();
			BigNumber scalarNum = new BigNumber();
			BigNumber resultX = new BigNumber();
			BigNumber resultY = new BigNumber();
			BigNumber.j(publicX, 0, publicX.Length, qx);
			BigNumber.j(publicY, 0, publicY.Length, qy);
			BigNumber.j(order, 0, order.Length, orderNum);
			BigNumber.j(scalar, 0, scalar.Length, scalarNum);
			BigNumber.j(prime, 0, prime.Length, primeNum);
			BigNumber.j(coefA, 0, coefA.Length, aNum);
			BigNumber.j(coefB, 0, coefB.Length, bNum);
			// With useCofactor and a curve V of 4, the loop runs for i = 2 and 3, two calls
			// combining baseScalar into scalarNum. DeriveKeyManaged passes false in both of its
			// calls.
			if (useCofactor && curve.V > 1) {
				BigNumber baseScalar = new BigNumber();
				BigNumber.f(ref baseScalar, scalarNum);
				for (int i = 2; i < curve.V; i++) {
					BigNumber.w(scalarNum, baseScalar, scalarNum);
				}
			}
			if (fieldType == 24577) {
				PointArithmetic.P(qx, qy, primeNum, aNum, scalarNum, fieldParam, ref resultX, ref resultY);
			} else {
				if (fieldType != 24578) {
					throw new AlgorithmException("Unsupported field");
				}
				PointArithmetic.Y(qx, qy, aNum, bNum, primeNum, scalarNum, fieldParam, ref resultX, ref resultY);
			}
			// The x-coordinate is written at full word width (4 bytes per word), but never shorter
			// than the field size, and then cut to the field size by dropping leading bytes. For
			// example, a 521-bit field gives (521 + 7) >> 3 = 66 bytes.
			int fieldBytes = curve.u();
			fieldBytes = fieldBytes + 7 >> 3;
			int size = System.Math.Max(resultX.atu * 4, fieldBytes);
			byte[] secret = PointArithmetic.j(resultX, size);
			// Example: a result of 17 words is written as 68 bytes; with a 66-byte field the first
			// 2 bytes are dropped.
			if (secret.Length > fieldBytes) {
				byte[] trimmed = new byte[fieldBytes];
				System.Array.Copy(secret, secret.Length - fieldBytes, trimmed, 0, fieldBytes);
				return trimmed;
			}
			return secret;
		}
		/// <summary>
		/// Maps the same codes as GetHashAlgorithmName to concrete objects: 0 to 6 plain digests, 7
		/// to 11 HMAC variants.
		/// </summary>
		private static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(int kdf) {
			switch (kdf) {
			case 0:
				return AlgorithmFactory.Rj("SHA1");
			case 7:
				return AlgorithmFactory.Ry("HMACSHA1");
			case 1:
				return AlgorithmFactory.Rj("SHA256");
			case 8:
				return AlgorithmFactory.Ry("HMACSHA256");
			case 2:
				return AlgorithmFactory.Rj("SHA384");
			case 9:
				return AlgorithmFactory.Ry("HMACSHA384");
			case 3:
				return AlgorithmFactory.Rj("SHA512");
			case 10:
				return AlgorithmFactory.Ry("HMACSHA512");
			case 4:
				return AlgorithmFactory.Rj("MD2");
			case 5:
				return AlgorithmFactory.Rj("MD4");
			case 6:
				return AlgorithmFactory.Rj("MD5");
			case 11:
				return AlgorithmFactory.Ry("HMACMD5");
			// Unknown codes fall back to SHA1 here, while the CNG path sends them as HASH with an
			// empty digest name.
			default:
				return AlgorithmFactory.Rj("SHA1");
			}
		}
		/// <summary>
		/// Chooses the Ed25519 path when keyData.T() holds and the Ed448 path when keyData.j()
		/// holds; within each, prehashed and context select the variant.
		/// </summary>
		public byte[] SignEdDsa(byte[] message) {
			if (this.useCng) {
				throw new AlgorithmException("EdDSA is not available in CNG.");
			}
			if (this.keyData.y == null || this.keyData.I == null || this.keyData.y.Length != this.keyData.I.Length) {
				throw new AlgorithmException("Bad key material.");
			}
			byte[] signature;
			if (this.keyData.T()) {
				signature = new byte[64];
				if (this.prehashed) {
					CngEccKey.SignEd25519Ph(message, 0, message.Length, true, this.context, this.keyData.I, this.keyData.y, signature);
				} else {
					// A null or empty context picks plain Ed25519; a non-empty one picks the
					// context variant, which rejects an empty context itself.
					if (this.context == null || this.context.Length == 0) {
						CngEccKey.SignEd25519(message, 0, message.Length, this.keyData.I, this.keyData.y, signature);
					} else {
						CngEccKey.SignEd25519Ctx(message, 0, message.Length, this.context, this.keyData.I, this.keyData.y, signature);
					}
				}
			} else {
				if (!this.keyData.j()) {
					throw new AlgorithmException("Bad key material.");
				}
				signature = new byte[114];
				if (this.prehashed) {
					CngEccKey.SignEd448Ph(message, 0, message.Length, true, this.context, this.keyData.I, this.keyData.y, signature);
				} else {
					// Ed448 always hashes the context, so an empty context is valid here.
					CngEccKey.SignEd448(message, 0, message.Length, this.context, this.keyData.I, this.keyData.y, signature);
				}
			}
			return signature;
		}
		public bool VerifyEdDsa(byte[] message, byte[] signature) {
			if (this.useCng) {
				throw new AlgorithmException("EdDSA is not available in CNG.");
			}
			// The public key length must match keyData.O(); otherwise verification returns false
			// rather than throwing.
			if (this.keyData.I == null || this.keyData.I.Length != this.keyData.O()) {
				return false;
			}
			if (this.keyData.T()) {
				// Checking the length here returns false for a wrong-size signature, where the
				// helper would throw.
				if (signature.Length != 64) {
					return false;
				}
				if (this.prehashed) {
					return CngEccKey.VerifyEd25519Ph(message, 0, message.Length, true, this.context, this.keyData.I, signature);
				}
				if (this.context == null || this.context.Length == 0) {
					return CngEccKey.VerifyEd25519(message, 0, message.Length, this.keyData.I, signature);
				}
				return CngEccKey.VerifyEd25519Ctx(message, 0, message.Length, this.context, this.keyData.I, signature);
			} else {
				if (!this.keyData.j()) {
					return false;
				}
				if (signature.Length != 114) {
					return false;
				}
				if (this.IsPrehashed()) {
					return CngEccKey.VerifyEd448Ph(message, 0, message.Length, true, this.context, this.keyData.I, signature);
				}
				return CngEccKey.VerifyEd448(message, 0, message.Length, this.context, this.keyData.I, signature);
			}
		}
		/// <summary>
		/// Unpacks an encoded signature into r then s, each resized by EccKeyData.f to the size
		/// EccKeyData.f gives for the curve; unparseable input is returned untouched.
		/// </summary>
		protected static byte[] ConvertDerToP1363(byte[] signature, int curve) {
			SignatureComponents components = new SignatureComponents();
			if (!AlgorithmFactory.xv(signature, components)) {
				return signature;
			}
			int size = EccKeyData.f(curve);
			components.C = EccKeyData.f(components.C, size);
			components.N = EccKeyData.f(components.N, size);
			byte[] result = new byte[components.C.Length + components.N.Length];
			System.Array.Copy(components.C, 0, result, 0, components.C.Length);
			System.Array.Copy(components.N, 0, result, components.C.Length, components.N.Length);
			return result;
		}
		/// <summary>
		/// Splits at the midpoint and encodes through AlgorithmFactory.xq; with an odd length the
		/// last byte goes into neither half.
		/// </summary>
		protected static byte[] ConvertP1363ToDer(byte[] signature) {
			byte[] rBytes = new byte[signature.Length / 2];
			byte[] sBytes = new byte[rBytes.Length];
			System.Array.Copy(signature, 0, rBytes, 0, rBytes.Length);
			System.Array.Copy(signature, rBytes.Length, sBytes, 0, sBytes.Length);
			return AlgorithmFactory.xq(rBytes, sBytes);
		}
		/// <summary>
		/// Ed25519 signing: expands the secret with SHA-512, derives the nonce from the second half
		/// of the expansion and the message, writes R, then computes S from the challenge.
		/// </summary>
		private static void SignEd25519(byte[] message, int offset, int length, byte[] publicKey, byte[] secretKey, byte[] signature) {
			if (secretKey.Length != 32 || publicKey.Length != 32) {
				throw new AlgorithmException(CngEccKey.BadKeyLength);
			}
			if (signature.Length < 64) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			EdPrivateScalar point = new EdPrivateScalar();
			System.Security.Cryptography.HashAlgorithm hash = AlgorithmFactory.Rj("SHA512");
			byte[] expandedKey = hash.ComputeHash(secretKey, 0, secretKey.Length);
			// Clamping: byte 0 loses its low three bits and byte 31 loses its top bit and gains
			// the next one; an all-ones key gives 0xF8 and 0x7F.
			expandedKey[0] = (byte)(expandedKey[0] & 248);
			expandedKey[31] = (byte)(expandedKey[31] & 63 | 64);
			// ComputeHash left the hash finished, so it is reset before streaming the nonce input.
			hash.Initialize();
			hash.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
			hash.TransformFinalBlock(message, offset, length);
			byte[] nonce = AlgorithmFactory.O(hash);
			CurveMath.z(nonce);
			CurveMath.kd(ref point, nonce);
			// The challenge hash reads the first 32 bytes of signature, which CurveMath.n has just
			// been handed; these steps must stay in this order.
			CurveMath.n(signature, point);
			hash.Initialize();
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(message, offset, length);
			byte[] challenge = AlgorithmFactory.O(hash);
			CurveMath.z(challenge);
			// S goes into signature from offset 32, made from the challenge, the first half of the
			// expanded key and the nonce.
			CurveMath.Y(signature, 32, challenge, expandedKey, nonce);
		}
		/// <summary>
		/// Same flow as SignEd25519, with the Ctx prefix, the context length from ByteUtility.X and
		/// the context placed ahead of both the nonce and challenge inputs.
		/// </summary>
		private static void SignEd25519Ctx(byte[] message, int offset, int length, byte[] ctx, byte[] publicKey, byte[] secretKey, byte[] signature) {
			if (secretKey.Length != 32 || publicKey.Length != 32) {
				throw new AlgorithmException(CngEccKey.BadKeyLength);
			}
			// The context must be 1 to 255 bytes; an empty context belongs to the plain variant.
			if (ctx.Length == 0 || ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			if (signature.Length < 64) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			EdPrivateScalar point = new EdPrivateScalar();
			System.Security.Cryptography.HashAlgorithm hash = AlgorithmFactory.Rj("SHA512");
			byte[] expandedKey = hash.ComputeHash(secretKey);
			expandedKey[0] = (byte)(expandedKey[0] & 248);
			expandedKey[31] = (byte)(expandedKey[31] & 63 | 64);
			hash.Initialize();
			hash.TransformBlock(CngEccKey.Ed25519CtxPrefix, 0, CngEccKey.Ed25519CtxPrefix.Length, CngEccKey.Ed25519CtxPrefix, 0);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			hash.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
			hash.TransformFinalBlock(message, offset, length);
			byte[] nonce = AlgorithmFactory.O(hash);
			CurveMath.z(nonce);
			CurveMath.kd(ref point, nonce);
			CurveMath.n(signature, point);
			// The challenge gets the same prefix, length and context as the nonce hash, so
			// verification can rebuild it.
			hash.Initialize();
			hash.TransformBlock(CngEccKey.Ed25519CtxPrefix, 0, CngEccKey.Ed25519CtxPrefix.Length, CngEccKey.Ed25519CtxPrefix, 0);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(message, offset, length);
			byte[] challenge = AlgorithmFactory.O(hash);
			CurveMath.z(challenge);
			CurveMath.Y(signature, 32, challenge, expandedKey, nonce);
		}
		/// <summary>
		/// Prehash variant: the message is first reduced to a 64-byte SHA-512 digest, or taken as
		/// already being one, and that digest replaces the message in both hashes.
		/// </summary>
		private static void SignEd25519Ph(byte[] message, int offset, int length, bool isPrehashed, byte[] ctx, byte[] publicKey, byte[] secretKey, byte[] signature) {
			if (secretKey.Length != 32 || publicKey.Length != 32) {
				throw new AlgorithmException(CngEccKey.BadKeyLength);
			}
			// Unlike the Ctx variant, an empty context is allowed here; only lengths above 255
			// throw.
			if (ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			if (signature.Length < 64) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			EdPrivateScalar point = new EdPrivateScalar();
			byte[] expandedKey;
			byte[] prehash;
			System.Security.Cryptography.HashAlgorithm hash = AlgorithmFactory.Rj("SHA512");
			// A supplied prehash must be exactly 64 bytes and is copied, so later changes to
			// message do not affect signing.
			if (isPrehashed) {
				if (length != 64) {
					throw new AlgorithmException(CngEccKey.BadHashLength);
				}
				prehash = new byte[length];
				System.Array.Copy(message, offset, prehash, 0, length);
			} else {
				prehash = hash.ComputeHash(message, offset, length);
				hash.Initialize();
			}
			// ComputeHash starts from a reset state, so the key expansion is independent of the
			// prehash step above.
			expandedKey = hash.ComputeHash(secretKey, 0, secretKey.Length);
			expandedKey[0] = (byte)(expandedKey[0] & 248);
			expandedKey[31] = (byte)(expandedKey[31] & 63 | 64);
			hash.Initialize();
			hash.TransformBlock(CngEccKey.Ed25519PhPrefix, 0, CngEccKey.Ed25519PhPrefix.Length, CngEccKey.Ed25519PhPrefix, 0);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			hash.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
			hash.TransformFinalBlock(prehash, 0, prehash.Length);
			byte[] nonce = AlgorithmFactory.O(hash);
			CurveMath.z(nonce);
			CurveMath.kd(ref point, nonce);
			CurveMath.n(signature, point);
			hash.Initialize();
			hash.TransformBlock(CngEccKey.Ed25519PhPrefix, 0, CngEccKey.Ed25519PhPrefix.Length, CngEccKey.Ed25519PhPrefix, 0);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(prehash, 0, prehash.Length);
			byte[] challenge = AlgorithmFactory.O(hash);
			CurveMath.z(challenge);
			CurveMath.Y(signature, 32, challenge, expandedKey, nonce);
		}
		/// <summary>
		/// Checks S's top bits and decodes the public key, rebuilds the challenge from R, the key
		/// and the message, computes a check point from S and compares its encoding with R.
		/// </summary>
		private static bool VerifyEd25519(byte[] message, int offset, int length, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 32) {
				throw new AlgorithmException(CngEccKey.BadPublicKeyLength);
			}
			if (signature.Length != 64) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			EdPrivateScalar publicPoint = new EdPrivateScalar();
			EdSignatureScalar checkPoint = new EdSignatureScalar();
			System.Security.Cryptography.HashAlgorithm hash = AlgorithmFactory.Rj("SHA512");
			// Signatures whose last byte has any of its top three bits set, or whose public key
			// fails to decode, are rejected before hashing.
			if ((signature[63] & 224) != 0 || !CurveMath.kQ(ref publicPoint, publicKey)) {
				return false;
			}
			byte[] sBytes = new byte[32];
			System.Array.Copy(signature, 32, sBytes, 0, 32);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(message, offset, length);
			byte[] challenge = AlgorithmFactory.O(hash);
			CurveMath.z(challenge);
			CurveMath.e(ref checkPoint, challenge, publicPoint, sBytes);
			byte[] computedR = new byte[32];
			CurveMath.j(computedR, checkPoint);
			// All 32 bytes of the computed encoding must equal R; the first difference returns
			// false.
			for (int i = 0; i < 32; i++) {
				if (computedR[i] != signature[i]) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Same checks as VerifyEd25519, with the Ctx prefix, context length and context hashed
		/// first; the context must be 1 to 255 bytes.
		/// </summary>
		private static bool VerifyEd25519Ctx(byte[] message, int offset, int length, byte[] ctx, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 32) {
				throw new AlgorithmException(CngEccKey.BadPublicKeyLength);
			}
			if (signature.Length != 64) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			if (ctx.Length == 0 || ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			EdPrivateScalar publicPoint = new EdPrivateScalar();
			EdSignatureScalar checkPoint = new EdSignatureScalar();
			System.Security.Cryptography.HashAlgorithm hash = AlgorithmFactory.Rj("SHA512");
			if ((signature[63] & 224) != 0 || !CurveMath.kQ(ref publicPoint, publicKey)) {
				return false;
			}
			byte[] sBytes = new byte[32];
			System.Array.Copy(signature, 32, sBytes, 0, 32);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			hash.TransformBlock(CngEccKey.Ed25519CtxPrefix, 0, CngEccKey.Ed25519CtxPrefix.Length, CngEccKey.Ed25519CtxPrefix, 0);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(message, offset, length);
			byte[] challenge = AlgorithmFactory.O(hash);
			CurveMath.z(challenge);
			CurveMath.e(ref checkPoint, challenge, publicPoint, sBytes);
			byte[] computedR = new byte[32];
			CurveMath.j(computedR, checkPoint);
			for (int i = 0; i < 32; i++) {
				if (computedR[i] != signature[i]) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Prehash form of verification: the challenge ends with the 64-byte digest instead of the
		/// message, mirroring SignEd25519Ph.
		/// </summary>
		private static bool VerifyEd25519Ph(byte[] message, int offset, int length, bool isPrehashed, byte[] ctx, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 32) {
				throw new AlgorithmException(CngEccKey.BadPublicKeyLength);
			}
			if (signature.Length != 64) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			if (ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			EdPrivateScalar publicPoint = new EdPrivateScalar();
			EdSignatureScalar checkPoint = new EdSignatureScalar();
			if ((signature[63] & 224) != 0 || !CurveMath.kQ(ref publicPoint, publicKey)) {
				return false;
			}
			byte[] prehash;
			System.Security.Cryptography.HashAlgorithm hash = AlgorithmFactory.Rj("SHA512");
			// The S and key checks above run first, so a bad signature returns false before a
			// wrong hash length can throw.
			if (isPrehashed) {
				if (length != 64) {
					throw new AlgorithmException(CngEccKey.BadHashLength);
				}
				prehash = new byte[length];
				System.Array.Copy(message, offset, prehash, 0, length);
			} else {
				prehash = hash.ComputeHash(message, offset, length);
				hash.Initialize();
			}
			byte[] sBytes = new byte[32];
			System.Array.Copy(signature, 32, sBytes, 0, 32);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			hash.TransformBlock(CngEccKey.Ed25519PhPrefix, 0, CngEccKey.Ed25519PhPrefix.Length, CngEccKey.Ed25519PhPrefix, 0);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(prehash, 0, prehash.Length);
			byte[] challenge = AlgorithmFactory.O(hash);
			CurveMath.z(challenge);
			CurveMath.e(ref checkPoint, challenge, publicPoint, sBytes);
			byte[] computedR = new byte[32];
			CurveMath.j(computedR, checkPoint);
			for (int i = 0; i < 32; i++) {
				if (computedR[i] != signature[i]) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Ed448 signing with SHAKE256: expands the 57-byte secret, derives a 14-word nonce scalar,
		/// writes R into the first 57 bytes and S into the next 56.
		/// </summary>
		private static void SignEd448(byte[] message, int offset, int length, byte[] ctx, byte[] publicKey, byte[] secretKey, byte[] signature) {
			if (secretKey.Length != 57 || publicKey.Length != 57) {
				throw new AlgorithmException(CngEccKey.BadKeyLength);
			}
			if (ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			if (signature.Length != 114) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			// Scalars are held as 14 32-bit words, i.e. 448 bits.
			uint[] scalar = new uint[14];
			Ed448Encoding point = new Ed448Encoding();
			Shake256Hash shake = new Shake256Hash();
			shake.H(912);
			byte[] expandedKey = shake.ComputeHash(secretKey, 0, 57);
			// Clamping: byte 0 loses its low two bits and byte 55 gets its top bit set, e.g. 0xFF
			// becomes 0xFC and 0x01 becomes 0x81.
			expandedKey[0] = (byte)(expandedKey[0] & 252);
			expandedKey[55] = (byte)(expandedKey[55] | 128);
			CurveMath.bw(ref scalar, expandedKey);
			shake.Initialize();
			shake.H(912);
			shake.TransformBlock(CngEccKey.Ed448Prefix, 0, CngEccKey.Ed448Prefix.Length, CngEccKey.Ed448Prefix, 0);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			// The second 57 bytes of the expanded key feed the nonce; the first half became scalar
			// above.
			shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
			shake.TransformFinalBlock(message, offset, length);
			byte[] nonceHash = AlgorithmFactory.O(shake);
			uint[] nonce = new uint[14];
			CurveMath.RM(ref nonce, nonceHash, nonceHash.Length);
			CurveMath.bg(point, nonce);
			CurveMath.ks(signature, point);
			shake.Initialize();
			shake.H(912);
			shake.TransformBlock(CngEccKey.Ed448Prefix, 0, CngEccKey.Ed448Prefix.Length, CngEccKey.Ed448Prefix, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, length);
			byte[] challengeHash = AlgorithmFactory.O(shake);
			uint[] challenge = new uint[14];
			CurveMath.RM(ref challenge, challengeHash, challengeHash.Length);
			// The nonce words are updated in place from challenge and scalar; the result is then
			// written as the 56 bytes of S.
			CurveMath.g(ref nonce, 14, challenge, 14, scalar, 14, -1);
			byte[] sBytes = new byte[56];
			CurveMath.RA(ref sBytes, nonce, 56);
			// S fills bytes 57 to 112 and byte 113 is set to zero, which VerifyEd448 requires.
			System.Array.Copy(sBytes, 0, signature, 57, 56);
			signature[113] = 0;
		}
		/// <summary>
		/// Prehash form of SignEd448: a 64-byte digest, supplied or computed with SHAKE256,
		/// replaces the message in both the nonce and challenge hashes.
		/// </summary>
		private static void SignEd448Ph(byte[] message, int offset, int length, bool isPrehashed, byte[] ctx, byte[] publicKey, byte[] secretKey, byte[] signature) {
			if (secretKey.Length != 57 || publicKey.Length != 57) {
				throw new AlgorithmException(CngEccKey.BadKeyLength);
			}
			if (ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			if (signature.Length != 114) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			uint[] scalar = new uint[14];
			Ed448Encoding point = new Ed448Encoding();
			byte[] prehash;
			Shake256Hash shake = new Shake256Hash();
			if (isPrehashed) {
				if (length != 64) {
					throw new AlgorithmException(CngEccKey.BadHashLength);
				}
				prehash = new byte[length];
				System.Array.Copy(message, offset, prehash, 0, length);
			} else {
				shake.H(512);
				prehash = shake.ComputeHash(message, offset, length);
			}
			// The hash is reset and set up again so the key expansion does not continue the
			// prehash state.
			shake.Initialize();
			shake.H(912);
			byte[] expandedKey = shake.ComputeHash(secretKey, 0, 57);
			expandedKey[0] = (byte)(expandedKey[0] & 252);
			expandedKey[55] = (byte)(expandedKey[55] | 128);
			CurveMath.bw(ref scalar, expandedKey);
			shake.Initialize();
			shake.H(912);
			shake.TransformBlock(CngEccKey.Ed448PhPrefix, 0, CngEccKey.Ed448PhPrefix.Length, CngEccKey.Ed448PhPrefix, 0);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
			shake.TransformFinalBlock(prehash, 0, prehash.Length);
			byte[] nonceHash = AlgorithmFactory.O(shake);
			uint[] nonce = new uint[14];
			CurveMath.RM(ref nonce, nonceHash, nonceHash.Length);
			CurveMath.bg(point, nonce);
			CurveMath.ks(signature, point);
			shake.Initialize();
			shake.H(912);
			shake.TransformBlock(CngEccKey.Ed448PhPrefix, 0, CngEccKey.Ed448PhPrefix.Length, CngEccKey.Ed448PhPrefix, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(prehash, 0, prehash.Length);
			byte[] challengeHash = AlgorithmFactory.O(shake);
			uint[] challenge = new uint[14];
			CurveMath.RM(ref challenge, challengeHash, challengeHash.Length);
			CurveMath.g(ref nonce, 14, challenge, 14, scalar, 14, -1);
			byte[] sBytes = new byte[56];
			CurveMath.RA(ref sBytes, nonce, 56);
			System.Array.Copy(sBytes, 0, signature, 57, 56);
			signature[113] = 0;
		}
		/// <summary>
		/// Requires byte 113 to be zero, decodes the public key and R, reads S, rebuilds the
		/// challenge, and compares the point from S with the sum built from the public key,
		/// challenge and R.
		/// </summary>
		private static bool VerifyEd448(byte[] message, int offset, int length, byte[] ctx, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 57) {
				throw new AlgorithmException(CngEccKey.BadPublicKeyLength);
			}
			if (signature.Length != 114) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			if (ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			Ed448Point sumPoint = new Ed448Point();
			Ed448Point rPoint = new Ed448Point();
			Ed448Point sPoint = new Ed448Point();
			Ed448Coefficient rCoefficient = new Ed448Coefficient();
			Ed448Encoding publicPoint = new Ed448Encoding();
			Ed448Encoding rEncoding = new Ed448Encoding();
			if (signature[113] != 0 || !CurveMath.kF(ref publicPoint, publicKey) || !CurveMath.kF(ref rEncoding, signature)) {
				return false;
			}
			byte[] sBytes = new byte[57];
			uint[] sScalar = new uint[14];
			System.Array.Copy(signature, 57, sBytes, 0, 57);
			// S is read from bytes 57 to 113; a zero result from CurveMath.bw rejects the
			// signature.
			if (CurveMath.bw(ref sScalar, sBytes) == 0u) {
				return false;
			}
			// The challenge input matches SignEd448: prefix, context length, context, R, public
			// key, message.
			Shake256Hash shake = new Shake256Hash();
			shake.H(912);
			shake.TransformBlock(CngEccKey.Ed448Prefix, 0, CngEccKey.Ed448Prefix.Length, CngEccKey.Ed448Prefix, 0);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, length);
			byte[] challengeHash = AlgorithmFactory.O(shake);
			uint[] challenge = new uint[14];
			CurveMath.RM(ref challenge, challengeHash, challengeHash.Length);
			uint[] rScalar = new uint[14];
			CurveMath.bw(ref rScalar, signature);
			CurveMath.RU(ref sPoint, sScalar, 448);
			CurveMath.bU(ref sumPoint, publicPoint);
			CurveMath.bc(ref sumPoint, challenge);
			CurveMath.bU(ref rPoint, rEncoding);
			CurveMath.bQ(ref rCoefficient, rPoint);
			CurveMath.bk(ref sumPoint, rCoefficient);
			CurveMath.xl(sPoint);
			CurveMath.xl(sumPoint);
			// Both points go through CurveMath.xl before the comparison, so bY sees them in the
			// same form.
			return CurveMath.bY(sumPoint, sPoint);
		}
		/// <summary>
		/// Prehash form of VerifyEd448; its checks on byte 113, the key, R and S match VerifyEd448
		/// and all run before the prehash length is checked.
		/// </summary>
		private static bool VerifyEd448Ph(byte[] message, int offset, int length, bool isPrehashed, byte[] ctx, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 57) {
				throw new AlgorithmException(CngEccKey.BadPublicKeyLength);
			}
			if (signature.Length != 114) {
				throw new AlgorithmException(CngEccKey.BadSignatureLength);
			}
			if (ctx.Length > 255) {
				throw new AlgorithmException(CngEccKey.BadContextLength);
			}
			Ed448Point sumPoint = new Ed448Point();
			Ed448Point rPoint = new Ed448Point();
			Ed448Point sPoint = new Ed448Point();
			Ed448Coefficient rCoefficient = new Ed448Coefficient();
			Ed448Encoding publicPoint = new Ed448Encoding();
			Ed448Encoding rEncoding = new Ed448Encoding();
			if (signature[113] != 0 || !CurveMath.kF(ref publicPoint, publicKey) || !CurveMath.kF(ref rEncoding, signature)) {
				return false;
			}
			byte[] sBytes = new byte[57];
			uint[] sScalar = new uint[14];
			System.Array.Copy(signature, 57, sBytes, 0, 57);
			if (CurveMath.bw(ref sScalar, sBytes) == 0u) {
				return false;
			}
			// The prehash is computed with its own SHAKE256 setup, then the object is reset and
			// set up again for the challenge.
			Shake256Hash shake = new Shake256Hash();
			byte[] prehash;
			if (isPrehashed) {
				if (length != 64) {
					throw new AlgorithmException(CngEccKey.BadHashLength);
				}
				prehash = new byte[length];
				System.Array.Copy(message, offset, prehash, 0, length);
			} else {
				shake.H(512);
				prehash = shake.ComputeHash(message, offset, length);
			}
			shake.Initialize();
			shake.H(912);
			shake.TransformBlock(CngEccKey.Ed448PhPrefix, 0, CngEccKey.Ed448PhPrefix.Length, CngEccKey.Ed448PhPrefix, 0);
			byte[] contextLength = ByteUtility.X(ctx.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(prehash, 0, prehash.Length);
			byte[] challengeHash = AlgorithmFactory.O(shake);
			uint[] challenge = new uint[14];
			uint[] rScalar = new uint[14];
			CurveMath.RM(ref challenge, challengeHash, challengeHash.Length);
			CurveMath.bw(ref rScalar, signature);
			CurveMath.RU(ref sPoint, sScalar, 448);
			CurveMath.bU(ref sumPoint, publicPoint);
			CurveMath.bc(ref sumPoint, challenge);
			CurveMath.bU(ref rPoint, rEncoding);
			CurveMath.bQ(ref rCoefficient, rPoint);
			CurveMath.bk(ref sumPoint, rCoefficient);
			CurveMath.xl(sPoint);
			CurveMath.xl(sumPoint);
			return CurveMath.bY(sumPoint, sPoint);
		}
	}
}
