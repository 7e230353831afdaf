/*
 * Holds the TLS handshake state for one connection, in either role, and performs the crypto steps
 * that depend on role and version. ProtocolVersion, and MinorVersion as set by SelectMinorVersion,
 * choose the handshake hash, the PRF and the signing hash. IsClient decides which of ReadState and
 * WriteState gets client or server keys, and which label or context counts as local. Certificate
 * helpers turn the keys of LocalCertificate and PeerCertificate into .NET RSA or DSA parameter
 * structs, or into ECC keys, for signing, verifying and RSA encryption. One temporary RSA
 * parameter set is shared by all instances and is built lazily under a lock.
 */
using System;

namespace SqlFunctions
{
	internal sealed class TlsHandshakeState
	{
		public TlsHandshakeState()
		{
		}

		private static object syncRoot = new object();

		/// <summary>
		/// Set only after temporaryRsaParameters is filled inside the lock in
		/// GetTemporaryRsaParameters, and read first without the lock so later calls skip locking.
		/// </summary>
		private static bool temporaryKeyReady = false;

		public bool SessionResumed;

		/// <summary>
		/// Defaults to the client role, so a server must set it to false before using any key,
		/// label, certificate or bit-length helper, because all of them branch on it.
		/// </summary>
		public bool IsClient = true;

		public short ProtocolVersion;

		public short RecordVersion;

		public byte[] ClientRandom;

		public byte[] ServerRandom;

		public byte[] SessionId;

		public byte[] PskIdentity;

		public Certificate PeerCertificate;

		/// <summary>
		/// Index chosen by SelectMinorVersion: 0, 1 and 2 select MD5SHA1, SHA256 and SHA384 in
		/// ComputeHandshakeHash and SignHash, and they also select the function in ComputePrf.
		/// </summary>
		public int MinorVersion;

		public Certificate LocalCertificate;

		private System.Security.Cryptography.RSAParameters rsaParameters;

		/// <summary>
		/// True once SetRsaParameters has run, after which GetRsaPublicParameters returns
		/// rsaParameters for any certificate whose HV() is 1 instead of reading that certificate's
		/// key.
		/// </summary>
		private bool hasRsaParameters;

		public CipherContext ReadState = new CipherContext();

		public CipherContext WriteState = new CipherContext();

		public KeyAgreement ExternalKeyProvider;

		public byte[] ServerPreMasterSecret;

		public byte[] HandshakeHash;

		public byte[] MasterSecret;

		public byte[] ExpectedVerifyData;

		public byte[] PeerVerifyData;

		public byte[] EarlySecret;

		/// <summary>
		/// Used for the peer's signature by VerifySignature and by ComputeCertificateVerify with
		/// forLocal false, while CurrentSignatureScheme does the same job for local signing.
		/// </summary>
		public int SignatureScheme;

		public byte[] ClientPreMasterSecret;

		public int CurrentSignatureScheme;

		public bool IsPostHandshake;

		public int PendingGroup;

		public byte[] PendingSecret;

		private static System.Security.Cryptography.RSAParameters temporaryRsaParameters;

		public bool IsSsl3()
		{
			// Versions are compared as the two TLS wire bytes packed into one short: 768 is
			// 0x0300, 769 is 0x0301, 770 is 0x0302, 771 is 0x0303 and 772 is 0x0304.
			return ProtocolVersion == 768;
		}

		public bool IsAtLeastTls10()
		{
			// The check is an ordered comparison, so a TLS 1.3 value of 772 also passes this test
			// and IsAtLeastTls11.
			return ProtocolVersion >= 769;
		}

		public bool IsAtLeastTls11()
		{
			return ProtocolVersion >= 770;
		}

		public bool IsTls12()
		{
			return ProtocolVersion == 771;
		}

		public bool IsTls13()
		{
			return TlsHandshakeState.IsTls13Version((int)ProtocolVersion);
		}

		public CipherSuite GetRecordProfile(bool write)
		{
			if (write)
			{
				return WriteState.D;
			}
			return ReadState.D;
		}

		public bool IsWriteActive()
		{
			return WriteState.u();
		}

		public bool IsReadActive()
		{
			return ReadState.u();
		}

		public void SetRsaParameters(System.Security.Cryptography.RSAParameters parameters)
		{
			this.rsaParameters = parameters;
			this.hasRsaParameters = true;
		}

		/// <summary>
		/// Takes the size from the first source that applies: the external key provider, then 512
		/// when a temporary RSA key will be used, then the RSA modulus of the peer certificate for
		/// a client or of the local certificate for a server. Any exception while reading that key,
		/// including a missing certificate, gives 0.
		/// </summary>
		public int GetKeyBitLength()
		{
			if (this.ExternalKeyProvider != null)
			{
				return this.ExternalKeyProvider.a();
			}
			if (this.NeedsTemporaryRsaKey())
			{
				return 512;
			}
			try
			{
				System.Security.Cryptography.RSAParameters parameters = this.IsClient ? this.GetRsaPublicParameters(this.PeerCertificate) : this.GetRsaPrivateParameters(this.LocalCertificate);
				return new PositiveInteger(1, parameters.Modulus).H();
			}
			catch (Exception)
			{
			}
			return 0;
		}

		/// <summary>
		/// The same key and IV go to a client's WriteState and to a server's ReadState, so both
		/// ends attach them to the same direction. ApplyReadKeys uses the mirror mapping.
		/// </summary>
		public void ApplyWriteKeys(byte[] key, byte[] iv)
		{
			if (this.IsClient)
			{
				this.WriteState.c(key, iv);
				return;
			}
			this.ReadState.c(key, iv);
		}

		public void ApplyReadKeys(byte[] key, byte[] iv)
		{
			if (this.IsClient)
			{
				this.ReadState.c(key, iv);
				return;
			}
			this.WriteState.c(key, iv);
		}

		/// <summary>
		/// Secrets are routed by role so that both ends use one secret per direction: the client
		/// writes with clientSecret and reads with serverSecret, and the server does the reverse.
		/// InitializeDecryption routes them the same way through j.
		/// </summary>
		public void InitializeEncryption(byte[] clientSecret, byte[] serverSecret)
		{
			if (this.IsClient)
			{
				this.ReadState.f(serverSecret);
				this.WriteState.f(clientSecret);
				return;
			}
			this.ReadState.f(clientSecret);
			this.WriteState.f(serverSecret);
		}

		public void InitializeDecryption(byte[] clientSecret, byte[] serverSecret)
		{
			if (this.IsClient)
			{
				this.ReadState.j(serverSecret);
				this.WriteState.j(clientSecret);
				return;
			}
			this.ReadState.j(clientSecret);
			this.WriteState.j(serverSecret);
		}

		public static bool IsTls13Version(int version)
		{
			return version == 772;
		}

		/// <summary>
		/// Must run once ProtocolVersion and the ReadState suite are known, and before
		/// ComputeHandshakeHash, ComputePrf or SignHash, since all three branch on MinorVersion.
		/// </summary>
		public void SelectMinorVersion()
		{
			this.MinorVersion = this.ReadState.D.d(this.ProtocolVersion);
		}

		public byte[] ComputeHandshakeHash(byte[] data)
		{
			// Before SelectMinorVersion runs, the field is 0 and MD5SHA1 is used. Any value other
			// than 0, 1 or 2 throws.
			switch (this.MinorVersion)
			{
			case 0:
				return AlgorithmFactory.RR("MD5SHA1").ComputeHash(data);
			case 1:
				return AlgorithmFactory.Rj("SHA256").ComputeHash(data);
			case 2:
				return AlgorithmFactory.Rj("SHA384").ComputeHash(data);
			default:
				throw new CngException(276, "Unsupported TLS version.");
			}
		}

		/// <summary>
		/// Builds the signed content of a TLS 1.3 CertificateVerify: 64 bytes of 0x20, the context
		/// string of the signer's role, a zero byte and the transcript hash. With forLocal true it
		/// uses the local role's context and CurrentSignatureScheme; otherwise it uses the peer's
		/// context and SignatureScheme, so a client checking a server uses the server context.
		/// </summary>
		public byte[] ComputeCertificateVerify(byte[] handshakeMessages, bool forLocal)
		{
			byte[] array = this.ComputeHandshakeHash(handshakeMessages);
			ParameterSet2 buffer = new ParameterSet2();
			for (int i = 0; i < 64; i++)
			{
				buffer.m((byte)32);
			}
			if (this.IsClient)
			{
				if (forLocal)
				{
					buffer.k(TlsUtilities.ClientCertificateVerifyContext);
				}
				else
				{
					buffer.k(TlsUtilities.ServerCertificateVerifyContext);
				}
			}
			else if (forLocal)
			{
				buffer.k(TlsUtilities.ServerCertificateVerifyContext);
			}
			else
			{
				buffer.k(TlsUtilities.ClientCertificateVerifyContext);
			}
			buffer.m((byte)0);
			buffer.k(array);
			int scheme = forLocal ? this.CurrentSignatureScheme : this.SignatureScheme;
			// Schemes 2055 and 2056 (ed25519 and ed448 in TlsUtilities) get the content unhashed,
			// matching the empty hash name that SignatureHashName gives them. Other schemes are
			// hashed with their scheme's hash, and SignatureHashName throws for unknown ones.
			if (scheme == 2055 || scheme == 2056)
			{
				return buffer.e();
			}
			return AlgorithmFactory.Rj(TlsUtilities.SignatureHashName(scheme)).ComputeHash(buffer.e());
		}

		/// <summary>
		/// With local true it returns the label of this side's own Finished message, and with false
		/// the label the peer uses. SSL 3.0 uses the four-byte sender tags in place of the finished
		/// labels.
		/// </summary>
		public byte[] GetFinishedLabel(bool local)
		{
			if (local)
			{
				if (this.IsSsl3())
				{
					if (this.IsClient)
					{
						return TlsUtilities.ClientSenderTag;
					}
					return TlsUtilities.ServerSenderTag;
				}
				else
				{
					if (this.IsClient)
					{
						return TlsUtilities.ClientFinishedLabel;
					}
					return TlsUtilities.ServerFinishedLabel;
				}
			}
			else
			{
				if (this.IsSsl3())
				{
					if (this.IsClient)
					{
						return TlsUtilities.ServerSenderTag;
					}
					return TlsUtilities.ClientSenderTag;
				}
				else
				{
					if (this.IsClient)
					{
						return TlsUtilities.ServerFinishedLabel;
					}
					return TlsUtilities.ClientFinishedLabel;
				}
			}
		}

		public ConnectionSecrets CreateConnectionSecrets()
		{
			return new ConnectionSecrets(this.ClientRandom, this.ServerRandom);
		}

		/// <summary>
		/// Copies only the session-level fields, so cipher states, secrets, IsClient and the
		/// signature schemes keep their own values. Arrays and certificates are shared by
		/// reference, not duplicated.
		/// </summary>
		public void CopyFrom(TlsHandshakeState other)
		{
			this.SessionId = other.SessionId;
			this.RecordVersion = other.RecordVersion;
			this.SessionResumed = other.SessionResumed;
			this.ServerRandom = other.ServerRandom;
			this.rsaParameters = other.rsaParameters;
			this.hasRsaParameters = other.hasRsaParameters;
			this.LocalCertificate = other.LocalCertificate;
			this.PeerCertificate = other.PeerCertificate;
			this.ProtocolVersion = other.ProtocolVersion;
			this.PskIdentity = other.PskIdentity;
			this.ClientRandom = other.ClientRandom;
			this.MinorVersion = other.MinorVersion;
		}

		/// <summary>
		/// Returns false whenever Na() on the read suite is false. Otherwise a temporary key is
		/// needed when there is no local certificate, when its RSA modulus is longer than 512 bits,
		/// or when reading its key throws AlgorithmException. For example, a 1024-bit certificate
		/// gives true and a 512-bit one gives false; other exception types propagate.
		/// </summary>
		public bool NeedsTemporaryRsaKey()
		{
			if (!this.ReadState.D.Na())
			{
				return false;
			}
			if (this.LocalCertificate == null)
			{
				return true;
			}
			try
			{
				System.Security.Cryptography.RSAParameters parameters = this.GetRsaPrivateParameters(this.LocalCertificate);
				return new PositiveInteger(1, parameters.Modulus).H() > 512;
			}
			catch (AlgorithmException)
			{
				return true;
			}
		}

		public static System.Security.Cryptography.RSAParameters GetTemporaryRsaParameters()
		{
			// Double-checked locking: the flag is tested again inside the lock, so concurrent
			// first callers build the parameters only once and every later call and instance gets
			// the same set.
			if (!TlsHandshakeState.temporaryKeyReady)
			{
				lock (TlsHandshakeState.syncRoot)
				{
					if (!TlsHandshakeState.temporaryKeyReady)
					{
						System.Security.Cryptography.AsymmetricAlgorithm algorithm = AlgorithmFactory.Rn("RSA");
						AlgorithmFactory.z(algorithm, 512);
						TlsHandshakeState.temporaryRsaParameters = (System.Security.Cryptography.RSAParameters)AlgorithmFactory.xn(algorithm, true);
						TlsHandshakeState.temporaryKeyReady = true;
					}
				}
			}
			return TlsHandshakeState.temporaryRsaParameters;
		}

		public byte[] ComputePrfWithLabel(byte[] secret, byte[] label, byte[] seed, int length)
		{
			// An empty label leaves the seed unchanged; otherwise the label is put in front of it.
			// For example, a 13-byte label and a 64-byte seed give a 77-byte PRF seed.
			byte[] array = seed;
			if (label.Length != 0)
			{
				array = TlsUtilities.ConcatTwo(label, seed);
			}
			return this.ComputePrf(secret, array, length);
		}

		/// <summary>
		/// SSL 3.0 is tested first, so it overrides MinorVersion. MinorVersion 1 and 2 each have
		/// their own function, and every other value, including 0, falls through to HkdfHelper.G.
		/// </summary>
		public byte[] ComputePrf(byte[] secret, byte[] seed, int length)
		{
			if (this.IsSsl3())
			{
				return HkdfHelper.v(secret, seed, length);
			}
			if (this.MinorVersion == 1)
			{
				return HkdfHelper.m(secret, seed, length);
			}
			if (this.MinorVersion == 2)
			{
				return HkdfHelper.i(secret, seed, length);
			}
			return HkdfHelper.G(secret, seed, length);
		}

		/// <summary>
		/// Only an HV() of 1 reaches the RSA path; any other value throws. output.P(length) is
		/// called only from TLS 1.0 on. Because length equals the array length, the offset passed
		/// to output.a is 0 and the whole ciphertext is written.
		/// </summary>
		public void EncryptPreMasterSecret(byte[] preMasterSecret, DataBuffer output)
		{
			Certificate certificate = this.PeerCertificate;
			byte[] array = null;
			if (certificate.HV() == 1)
			{
				array = AlgorithmFactory.H(this.GetRsaPublicParameters(certificate), preMasterSecret, false);
				int length = array.Length;
				if (this.IsAtLeastTls10())
				{
					output.P(length);
				}
				output.a(array, array.Length - length, length);
				return;
			}
			throw new CngException(278, "Public Key Encryption only supported with RSA certificates");
		}

		public byte[] EncryptRsa(byte[] data)
		{
			Certificate certificate = this.LocalCertificate;
			if (certificate.HV() == 1)
			{
				// Uses the shared temporary parameters whenever NeedsTemporaryRsaKey holds,
				// otherwise the certificate's private parameters, and drops at most one leading
				// zero byte from the result.
				return TlsHandshakeState.StripLeadingZero(AlgorithmFactory.O((!this.NeedsTemporaryRsaKey()) ? this.GetRsaPrivateParameters(certificate) : TlsHandshakeState.GetTemporaryRsaParameters(), data, false));
			}
			throw new CngException(278, "Public Key Encryption only supported with RSA certificates");
		}

		public bool VerifySignature(byte[] data, byte[] signature, string hashAlgorithm)
		{
			return this.VerifyWithCertificate(this.PeerCertificate, data, signature, hashAlgorithm, this.IsRsaPssScheme(this.SignatureScheme));
		}

		public bool VerifySignatureRaw(byte[] data, byte[] signature, string hashAlgorithm, bool usePss)
		{
			return this.VerifyWithCertificate(this.PeerCertificate, data, signature, hashAlgorithm, usePss);
		}

		/// <summary>
		/// Branches on HV(). A value of 1 uses the RSA parameters with PSS as passed, 3 and 4 use
		/// the ECC key (4 with an empty hash name), and every other value goes to the DSA call,
		/// where GetDsaPublicParameters throws unless HV() is 2.
		/// </summary>
		private bool VerifyWithCertificate(Certificate certificate, byte[] data, byte[] signature, string hashAlgorithm, bool usePss)
		{
			if (certificate.HV() == 1)
			{
				return AlgorithmFactory.X(this.GetRsaPublicParameters(certificate), signature, data, hashAlgorithm, usePss, hashAlgorithm, -1);
			}
			if (certificate.HV() == 3)
			{
				return AlgorithmFactory.s(this.GetEccKey(certificate), signature, data, hashAlgorithm);
			}
			if (certificate.HV() == 4)
			{
				return AlgorithmFactory.A(this.GetEccKey(certificate), signature, data, "");
			}
			return AlgorithmFactory.s(this.GetDsaPublicParameters(certificate), signature, data, hashAlgorithm);
		}

		/// <summary>
		/// The hash name follows MinorVersion (1 gives SHA256, 2 gives SHA384, any other value
		/// MD5SHA1), except under TLS 1.3, where CurrentSignatureScheme decides it and can also
		/// turn on PSS for RSA. An HV() of 4 is signed as ECC only under TLS 1.3; otherwise, like
		/// any other unmatched value, it goes to the DSA path.
		/// </summary>
		public byte[] SignHash(byte[] data)
		{
			Certificate certificate = this.LocalCertificate;
			if (certificate.HV() == 1)
			{
				string alg = "MD5SHA1";
				if (this.MinorVersion == 1)
				{
					alg = "SHA256";
				}
				if (this.MinorVersion == 2)
				{
					alg = "SHA384";
				}
				return AlgorithmFactory.G(this.GetRsaPrivateParameters(certificate), data, this.IsTls13() ? TlsUtilities.SignatureHashName(this.CurrentSignatureScheme) : alg, this.IsRsaPssScheme(this.CurrentSignatureScheme));
			}
			if (certificate.HV() == 3)
			{
				string alg2 = "MD5SHA1";
				if (this.MinorVersion == 1)
				{
					alg2 = "SHA256";
				}
				if (this.MinorVersion == 2)
				{
					alg2 = "SHA384";
				}
				return AlgorithmFactory.F(this.GetEccKey(certificate), data, this.IsTls13() ? TlsUtilities.SignatureHashName(this.CurrentSignatureScheme) : alg2, false, null, 0, true);
			}
			if (this.IsTls13() && certificate.HV() == 4)
			{
				return AlgorithmFactory.s(this.GetEccKey(certificate), data, "");
			}
			// The DSA result is split into its first 20 bytes and the rest before being passed to
			// AlgorithmFactory.xq, so 40 bytes become two 20-byte parts. A result shorter than 20
			// bytes makes the second size negative and throws.
			byte[] array = AlgorithmFactory.r(this.GetDsaPrivateParameters(certificate), data, "SHA1");
			byte[] array2 = new byte[20];
			byte[] array3 = new byte[array.Length - array2.Length];
			ArrayHelper.b(array, 0, array2, 0, array2.Length);
			ArrayHelper.b(array, array2.Length, array3, 0, array3.Length);
			return AlgorithmFactory.xq(array2, array3);
		}

		/// <summary>
		/// Removes at most one zero byte, so [0, 0, 5] becomes [0, 5]. An empty array throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static byte[] StripLeadingZero(byte[] value)
		{
			if (value[0] == 0)
			{
				byte[] array = new byte[value.Length - 1];
				ArrayHelper.b(value, 1, array, 0, array.Length);
				return array;
			}
			return value;
		}

		/// <summary>
		/// Modulus and D are always filled, but Exponent, P, Q, DP, DQ and InverseQ only when the
		/// key is an RsaPrivateKey; otherwise they stay null. The cast throws if Hg() returns
		/// anything other than an RsaKeyBase.
		/// </summary>
		private System.Security.Cryptography.RSAParameters GetRsaPrivateParameters(Certificate certificate)
		{
			if (certificate == null)
			{
				throw new CngException(278, "Have no Certificate to get private keys from");
			}
			System.Security.Cryptography.RSAParameters result = default(System.Security.Cryptography.RSAParameters);
			RsaKeyBase key = (RsaKeyBase)certificate.Hg();
			result.Modulus = this.ToUnsignedBytes(key.KN());
			result.D = this.ToUnsignedBytes(key.KB());
			if (key is RsaPrivateKey)
			{
				RsaPrivateKey privateKey = (RsaPrivateKey)key;
				result.Exponent = this.ToUnsignedBytes(privateKey.Kg());
				result.P = this.ToUnsignedBytes(privateKey.KI());
				result.Q = this.ToUnsignedBytes(privateKey.Kq());
				result.DP = this.ToUnsignedBytes(privateKey.KW());
				result.DQ = this.ToUnsignedBytes(privateKey.Ko());
				result.InverseQ = this.ToUnsignedBytes(privateKey.Kl());
			}
			return result;
		}

		/// <summary>
		/// A value given through SetRsaParameters overrides the certificate. A null public key
		/// gives a struct whose Modulus and Exponent are null, not an error.
		/// </summary>
		private System.Security.Cryptography.RSAParameters GetRsaPublicParameters(Certificate certificate)
		{
			if (certificate != null && certificate.HV() == 1)
			{
				if (this.hasRsaParameters)
				{
					return this.rsaParameters;
				}
				RsaPublicKey publicKey = (RsaPublicKey)certificate.HT();
				System.Security.Cryptography.RSAParameters result;
				result = default(System.Security.Cryptography.RSAParameters);
				if (publicKey != null)
				{
					result.Modulus = this.ToUnsignedBytes(publicKey.KN());
					result.Exponent = this.ToUnsignedBytes(publicKey.KU());
				}
				return result;
			}
			throw new CngException(278, "No RSA Public Key Available");
		}

		/// <summary>
		/// If the private key or its parameter set is null, the matching fields stay null instead
		/// of throwing.
		/// </summary>
		private System.Security.Cryptography.DSAParameters GetDsaPrivateParameters(Certificate certificate)
		{
			if (certificate == null)
			{
				throw new CngException(278, "Have no Certificate to get private keys from");
			}
			DsaPrivateKey privateKey = (DsaPrivateKey)certificate.Hg();
			System.Security.Cryptography.DSAParameters result;
			result = default(System.Security.Cryptography.DSAParameters);
			DsaParameters dsaParameters = null;
			if (privateKey != null)
			{
				result.X = this.ToUnsignedBytes(privateKey.DR());
				dsaParameters = privateKey.KZ();
			}
			if (dsaParameters != null)
			{
				result.P = this.ToUnsignedBytes(dsaParameters.KE());
				result.G = this.ToUnsignedBytes(dsaParameters.KA());
				result.Q = this.ToUnsignedBytes(dsaParameters.KV());
			}
			return result;
		}

		private System.Security.Cryptography.DSAParameters GetDsaPublicParameters(Certificate certificate)
		{
			if (certificate != null && certificate.HV() == 2)
			{
				DsaPublicKey publicKey = (DsaPublicKey)certificate.HT();
				if (publicKey != null)
				{
					System.Security.Cryptography.DSAParameters result;
					result = default(System.Security.Cryptography.DSAParameters);
					DsaParameters dsaParameters = null;
					if (publicKey != null)
					{
						result.Y = this.ToUnsignedBytes(publicKey.DJ());
						dsaParameters = publicKey.KZ();
					}
					if (dsaParameters != null)
					{
						result.P = this.ToUnsignedBytes(dsaParameters.KE());
						result.G = this.ToUnsignedBytes(dsaParameters.KA());
						result.Q = this.ToUnsignedBytes(dsaParameters.KV());
					}
					return result;
				}
			}
			throw new CngException(278, "No DSA Public Key Available");
		}

		private EccKeyData GetEccKey(Certificate certificate)
		{
			if (certificate.HV() == 4)
			{
				return (EccKeyData)CertificateFactory.a(certificate);
			}
			return (EccKeyData)CertificateFactory.w(certificate);
		}

		/// <summary>
		/// Null in gives null out. Otherwise the value is wrapped again with PositiveInteger(1, …)
		/// and one leading zero byte, if present, is dropped, so bytes [0, 0x80] become [0x80].
		/// </summary>
		private byte[] ToUnsignedBytes(PositiveInteger value)
		{
			if (value == null)
			{
				return null;
			}
			return TlsHandshakeState.StripLeadingZero(new PositiveInteger(1, value.e()).e());
		}

		/// <summary>
		/// PSS is chosen only under TLS 1.3, and only for 2052 to 2054, which are the rsa_pss
		/// schemes in TlsUtilities.
		/// </summary>
		private bool IsRsaPssScheme(int scheme)
		{
			return this.IsTls13() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
		}
	}
}
