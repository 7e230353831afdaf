/*
 * Holds the secret half of an OpenPGP key packet on top of PublicKeyPacket. DecodeBody reads the
 * S2K usage byte, the symmetric algorithm and the S2K specifier, and keeps the rest as
 * encryptedSecret; EncodeBody writes them back. UnlockSecretMaterial turns encryptedSecret, or a
 * key bound through BindKeyData, into the per-algorithm MPI buffers, with separate paths for
 * version 3 and version 4 packets, and EncryptSecretMaterial does the reverse. SetKeyParameters
 * and DecryptKeyParameters move secret values between those buffers and RSAParameters,
 * DSAParameters, ElGamalKey or SshKeyBlob. Getters call EnsureDecoded first, and setters mark the
 * packet dirty.
 */
using System.Runtime.CompilerServices;

namespace DataAccess
{
	internal class SecretKeyPacket : PublicKeyPacket
	{
		/// <summary>
		/// Zero means the secret part is stored unencrypted. 254 and 255 mean a symmetric algorithm
		/// byte and an S2K specifier follow. DecodeBody reads any other value as the symmetric
		/// algorithm itself.
		/// </summary>
		private int s2kUsage;

		/// <summary>
		/// Symmetric cipher for the secret part, returned by GetEncoded. DecodeBody sets it to 0
		/// for an unencrypted key, and to s2kUsage when the usage byte doubles as the algorithm.
		/// </summary>
		private int symmetricAlgorithm;

		/// <summary>
		/// Offset in the encoded body where the secret fields begin, right after the public-key
		/// fields. Both EncodeBody and DecodeBody set it, and GetBodyLength returns it.
		/// </summary>
		private int bodyStart;

		/// <summary>
		/// When non-null, UnlockSecretMaterial decrypts through this importer instead of
		/// encryptedSecret, and EncodeBody accepts an empty encryptedSecret.
		/// </summary>
		private ProtectedKeyImporter importedKey;

		private S2kSpecifier s2k = new S2kSpecifier();

		/// <summary>
		/// Everything after the S2K fields, as stored. This is either plain MPIs plus a check
		/// value, or IV plus ciphertext for version 4, or the layout built by EncryptVersion3 for
		/// version 3.
		/// </summary>
		private ByteBuffer2 encryptedSecret = new ByteBuffer2();

		/// <summary>
		/// RSA private exponent d, which DecryptKeyParameters copies to RSAParameters.D.
		/// </summary>
		private ByteBuffer2 mpiD = new ByteBuffer2();

		/// <summary>
		/// RSA coefficient u, filled from ComputeCoefficient in SetKeyParameters.
		/// </summary>
		private ByteBuffer2 mpiU = new ByteBuffer2();

		/// <summary>
		/// Secret x for algorithms 16 and 17, moved to and from ElGamalKey.f and DSAParameters.X.
		/// </summary>
		private ByteBuffer2 mpiX = new ByteBuffer2();

		/// <summary>
		/// Secret value for algorithms 18, 19 and 22, held in the SshKeyBlob fields bmv or m.
		/// </summary>
		private ByteBuffer2 mpiSk = new ByteBuffer2();

		public SecretKeyPacket()
			: base()
		{
			// SecretSubkeyPacket overrides tag 5 with 7. New packets default to usage 254, so
			// EncryptSecretMaterial uses the S2K specifier unless the passphrase is empty.
			SetTag(5);
			s2kUsage = 254;
			symmetricAlgorithm = 3;
			bodyStart = 0;
			importedKey = null;
		}

		/// <summary>
		/// Getters call EnsureDecoded first, so a packet built from encoded bytes has its fields
		/// parsed before they are read.
		/// </summary>
		public int GetS2kUsage()
		{
			((ContainedPacket)this).EnsureDecoded();
			return s2kUsage;
		}

		public void SetS2kUsage(int usage)
		{
			if (s2kUsage != usage)
			{
				s2kUsage = usage;
				((ContainedPacket)this).MarkDirty();
			}
		}

		/// <summary>
		/// Returns the id of the symmetric cipher that protects the secret part, not encoded bytes.
		/// </summary>
		public int GetEncoded()
		{
			((ContainedPacket)this).EnsureDecoded();
			return symmetricAlgorithm;
		}

		public S2kSpecifier GetTag()
		{
			((ContainedPacket)this).EnsureDecoded();
			return s2k;
		}

		/// <summary>
		/// IsSubpacket and IsCritical return the bytes and length of d held in mpiD. The getter and
		/// setter pairs that follow do the same for mpiU, mpiX and mpiSk.
		/// </summary>
		public byte[] IsSubpacket()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiD.M();
		}

		public int IsCritical()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiD.k();
		}

		/// <summary>
		/// Stores d in mpiD. Unlike the getters, setters do not call EnsureDecoded before writing.
		/// </summary>
		public void AppendBody(byte[] value, int length)
		{
			mpiD.a(value, length);
			((ContainedPacket)this).MarkDirty();
		}

		public byte[] MarkClean()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiU.M();
		}

		public int GetMpiULength()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiU.k();
		}

		public void SetGenerator(byte[] value, int length)
		{
			mpiU.a(value, length);
			((ContainedPacket)this).MarkDirty();
		}

		public byte[] GetGenerator()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiX.M();
		}

		public int GetPrimeQ()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiX.k();
		}

		public void SetMpiX(byte[] value, int length)
		{
			mpiX.a(value, length);
			((ContainedPacket)this).MarkDirty();
		}

		public byte[] GetMpiSk()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiSk.M();
		}

		public int GetMpiSkLength()
		{
			((ContainedPacket)this).EnsureDecoded();
			return mpiSk.k();
		}

		public void SetMpiSk(byte[] value, int length)
		{
			mpiSk.a(value, length);
			((ContainedPacket)this).MarkDirty();
		}

		/// <summary>
		/// Returns bodyStart, the offset of the secret fields, not a body length. The base class is
		/// asked for its encoding first, so that an EncodeBody pass can have updated it.
		/// </summary>
		public override int GetBodyLength()
		{
			((ContainedPacket)this).GetEncoded();
			((ContainedPacket)this).EnsureDecoded();
			return bodyStart;
		}

		/// <summary>
		/// True when RSA d and u are both present, or x is present, or sk is present. For example,
		/// a 128-byte d with u, x and sk empty gives false, so DecryptKeyParameters unlocks first.
		/// </summary>
		public bool HasSecretMaterial()
		{
			if (IsCritical() > 0 && GetMpiULength() > 0)
			{
				return true;
			}
			if (GetPrimeQ() <= 0)
			{
				return GetMpiSkLength() > 0;
			}
			return true;
		}

		/// <summary>
		/// Starts from the base class's public parameters, unlocks with the passphrase if no secret
		/// values are loaded yet, then writes the secret values into the parameter type for the
		/// packet's algorithm. The unboxing cast throws if GetKeyParameters returned a different
		/// type.
		/// </summary>
		public object DecryptKeyParameters(string passphrase)
		{
			object parameters = GetKeyParameters();
			if (!HasSecretMaterial())
			{
				UnlockSecretMaterial(passphrase);
			}
			// Only versions 3 and 4 pass, and this is checked even when nothing needed unlocking.
			CheckVersion(base.IsCritical());
			switch (GetAlgorithm())
			{
			case 1:
			case 2:
			case 3:
			{
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)parameters;
				// d comes from mpiD, while P and Q come from the base class's prime buffers.
				rsaParameters.D = IsSubpacket();
				rsaParameters.P = base.GetEncoded();
				rsaParameters.Q = base.GetPrimeQ();
				return rsaParameters;
			}
			case 16:
			{
				// When EmptyBytes.hmp is set, error 109 is thrown before any ElGamal secret is
				// handed out.
				if (EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elGamalKey = (ElGamalKey)parameters;
				elGamalKey.f = GetGenerator();
				return elGamalKey;
			}
			case 17:
			{
				System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)parameters;
				dsaParameters.X = GetGenerator();
				return dsaParameters;
			}
			case 18:
			{
				SshKeyBlob eccKey = (SshKeyBlob)parameters;
				// For a blob where n() is true, the stored sk goes through StringUtil2.n and then
				// an in-place StringUtil2.Tn before landing in bmv. These are the same steps
				// SetKeyParameters applies when storing. Otherwise the value goes to m unchanged.
				if (eccKey.n())
				{
					eccKey.bmv = StringUtil2.n(GetMpiSk());
					StringUtil2.Tn(eccKey.bmv);
				}
				else
				{
					eccKey.m = GetMpiSk();
				}
				return eccKey;
			}
			case 19:
			{
				SshKeyBlob eccKey = (SshKeyBlob)parameters;
				eccKey.m = GetMpiSk();
				return eccKey;
			}
			case 22:
			{
				SshKeyBlob eccKey = (SshKeyBlob)parameters;
				eccKey.bmv = GetMpiSk();
				return eccKey;
			}
			default:
			{
				// Any other algorithm id is rejected, with its name in the message.
				ByteBuffer2 message = new ByteBuffer2();
				message.M("Unsupport public-key algorithms: ");
				message.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
				throw new EdiException(109, message.f());
			}
			}
		}

		/// <summary>
		/// Lets the base class store the public values first, then records the secret values by
		/// parameter type and sets the matching algorithm id. RSA parameters always become
		/// algorithm 1, even if the packet said 2 or 3.
		/// </summary>
		public override void SetKeyParameters(object parameters)
		{
			base.SetKeyParameters(parameters);
			if (parameters is System.Security.Cryptography.RSAParameters)
			{
				System.Security.Cryptography.RSAParameters rSAParameters = (System.Security.Cryptography.RSAParameters)parameters;
				ByteBuffer2 coefficient = new ByteBuffer2();
				AppendBody(rSAParameters.D, rSAParameters.D.Length);
				SetPrimeP(rSAParameters.P, rSAParameters.P.Length);
				SetPrimeQ(rSAParameters.Q, rSAParameters.Q.Length);
				// u is derived from P and Q here rather than taken from RSAParameters. The
				// argument order matters: EncryptSecretMaterial passes (Q, P) when it writes Q
				// first.
				ComputeCoefficient(PrimeP, base.PrimeQ, coefficient);
				SetGenerator(coefficient.M(), coefficient.k());
				SetAlgorithm(1);
			}
			else if (parameters is System.Security.Cryptography.DSAParameters)
			{
				System.Security.Cryptography.DSAParameters dSAParameters = (System.Security.Cryptography.DSAParameters)parameters;
				SetMpiX(dSAParameters.X, dSAParameters.X.Length);
				SetAlgorithm(17);
			}
			else if (parameters is ElGamalKey)
			{
				if (EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elGamalKey = (ElGamalKey)parameters;
				SetMpiX(elGamalKey.f, elGamalKey.f.Length);
				SetAlgorithm(16);
			}
			else if (parameters is SshKeyBlob)
			{
				SshKeyBlob eccKey = (SshKeyBlob)parameters;
				// CC() is tested before n(), so a blob for which both are true is stored as
				// algorithm 22 without the StringUtil2 steps.
				if (eccKey.CC())
				{
					SetMpiSk(eccKey.bmv, eccKey.bmv.Length);
					SetAlgorithm(22);
				}
				else if (eccKey.n())
				{
					byte[] array = StringUtil2.n(eccKey.bmv);
					StringUtil2.Tn(array);
					SetMpiSk(array, array.Length);
					SetAlgorithm(18);
				}
				else
				{
					SetMpiSk(eccKey.m, eccKey.m.Length);
					SetAlgorithm(19);
				}
			}
			else
			{
				// The message names the packet's current algorithm, not the unsupported parameter
				// type.
				ByteBuffer2 message = new ByteBuffer2();
				message.M("Unsupport public-key algorithms: ");
				message.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
				throw new EdiException(109, message.f());
			}
		}

		/// <summary>
		/// Builds encryptedSecret from the loaded secret values, and version 3 packets go to
		/// EncryptVersion3. Otherwise an empty passphrase switches the packet to unencrypted (usage
		/// 0), and a passphrase on an unencrypted packet switches it to 254.
		/// </summary>
		private void EncryptSecretMaterial(string passphrase)
		{
			if (base.IsCritical() == 3)
			{
				if (OpenPgpUtil.IsNullOrEmpty(passphrase) && GetS2kUsage() != 0)
				{
					throw new EdiException(122, OpenPgpUtil.GetErrorMessage(122));
				}
				EncryptVersion3(passphrase);
			}
			else
			{
				if (OpenPgpUtil.IsNullOrEmpty(passphrase))
				{
					SetS2kUsage(0);
				}
				else if (GetS2kUsage() == 0)
				{
					SetS2kUsage(254);
				}

				// plain collects the secret MPIs and then the check value; when encrypting, it is
				// replaced by IV plus ciphertext.
				ByteBuffer2 plain = new ByteBuffer2();
				try
				{
					switch (GetAlgorithm())
					{
					case 1:
					case 2:
					case 3:
						ContainedPacket.WriteMpi(plain, IsSubpacket(), IsCritical());
						// When P < Q, d, P, Q and the stored u are written as they are. Otherwise
						// Q is written before P, and a fresh coefficient is computed from (Q, P)
						// to match the swapped order. For example, P=11 and Q=7 writes d, 7, 11
						// and ComputeCoefficient(Q, P).
						if (IsPrimePSmaller())
						{
							ContainedPacket.WriteMpi(plain, base.GetEncoded(), MarkDirty());
							ContainedPacket.WriteMpi(plain, base.GetPrimeQ(), base.MarkClean());
							ContainedPacket.WriteMpi(plain, MarkClean(), GetMpiULength());
						}
						else
						{
							ByteBuffer2 coefficient = new ByteBuffer2();
							ContainedPacket.WriteMpi(plain, base.GetPrimeQ(), base.MarkClean());
							ContainedPacket.WriteMpi(plain, base.GetEncoded(), MarkDirty());
							ComputeCoefficient(base.PrimeQ, PrimeP, coefficient);
							ContainedPacket.WriteMpi(plain, coefficient.M(), coefficient.k());
						}
						break;
					case 16:
					case 17:
						ContainedPacket.WriteMpi(plain, GetGenerator(), GetPrimeQ());
						break;
					case 18:
					case 19:
					case 22:
						ContainedPacket.WriteMpi(plain, GetMpiSk(), GetMpiSkLength());
						break;
					default:
					{
						ByteBuffer2 message = new ByteBuffer2();
						message.M("Unsupport public-key algorithms: ");
						message.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
						throw new EdiException(109, message.f());
					}
					}
					// Usage 254 appends a hash of the plaintext MPIs; any other usage, including
					// 0, appends the 16-bit checksum.
					if (GetS2kUsage() == 254)
					{
						CryptoService hash = OpenPgpUtil.CreateHash(2);
						OpenPgpUtil.FinishHash(hash, plain.M(), plain.k());
						OpenPgpUtil.CopyResult(hash, plain);
					}
					else
					{
						OpenPgpUtil.AppendChecksum16(plain.M(), plain.k(), plain);
					}
					if (GetS2kUsage() != 0)
					{
						DigestState key = new DigestState();
						// Usages 254 and 255 derive the key through the S2K specifier, using the
						// key size of the chosen cipher. Other non-zero usages use a plain hash of
						// the passphrase.
						if (GetS2kUsage() == 254 || GetS2kUsage() == 255)
						{
							GetTag().GenerateKey(key, passphrase, OpenPgpUtil.GetSymmetricKeyBits(GetEncoded()));
						}
						else
						{
							ByteBuffer2 passphraseBytes = new ByteBuffer2();
							OpenPgpUtil.AppendDecodedString(passphraseBytes, passphrase);
							CryptoService passphraseHash = OpenPgpUtil.CreateHash(1);
							OpenPgpUtil.FinishHash(passphraseHash, passphraseBytes.M(), passphraseBytes.k());
							OpenPgpUtil.CopyResultToArray(passphraseHash, key);
						}
						ByteBuffer2 iv = new ByteBuffer2();
						// The block size comes back in bits, so dividing by 8 gives the IV length
						// in bytes; a 128-bit block gives a 16-byte IV.
						OpenPgpUtil.AppendRandomBytes(iv, OpenPgpUtil.GetSymmetricBlockSize(GetEncoded()) / 8);
						CryptoService cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), iv.M(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
						ByteBuffer2 encrypted = new ByteBuffer2();
						encrypted.b(cipher.SymmetricEncrypt(plain.M(), 0, plain.k(), true));
						// plain is cleared and rebuilt as the IV followed by the ciphertext.
						plain.l();
						plain.n(iv.M(), iv.k());
						plain.n(encrypted.M(), encrypted.k());
					}
					encryptedSecret.a(plain.M(), plain.k());
					((ContainedPacket)this).MarkDirty();
				}
				catch (System.Exception inner)
				{
					// Every failure, including the unsupported-algorithm error, is rewrapped as
					// error 123 carrying the inner message.
					throw new EdiException(inner, 123, OpenPgpUtil.FormatErrorMessage(123, EdiException.J(inner)));
				}
			}
		}

		/// <summary>
		/// Fills the secret buffers from the stored or imported key, and a bound importer takes
		/// priority over encryptedSecret. An empty passphrase is refused unless usage is 0.
		/// </summary>
		public void UnlockSecretMaterial(string passphrase)
		{
			CheckVersion(base.IsCritical());
			if (HasImportedKey())
			{
				ApplyImportedKey(passphrase, false);
			}
			else
			{
				if (encryptedSecret.k() <= 0)
				{
					throw new EdiException(508, "No secret key data, should not happen!");
				}
				if (OpenPgpUtil.IsNullOrEmpty(passphrase) && GetS2kUsage() != 0)
				{
					throw new EdiException(122, OpenPgpUtil.GetErrorMessage(122));
				}
				if (base.IsCritical() == 3)
				{
					DecryptVersion3(passphrase);
				}
				else
				{
					ByteBuffer2 plain = new ByteBuffer2();
					try
					{
						// DecryptProtectedSecret uses the cipher, the usage and the S2K specifier
						// to put plaintext MPIs in plain. For RSA, the first prime read goes to
						// PrimeP, so a key written with Q first comes back with the smaller prime
						// in PrimeP.
						ProtectedKeyImporter.DecryptProtectedSecret(GetEncoded(), GetS2kUsage(), passphrase, GetTag(), encryptedSecret.M(), encryptedSecret.k(), plain);
						ContainedPacket reader = new ContainedPacket();
						reader.AppendBody(plain.M(), plain.k());
						switch (GetAlgorithm())
						{
						case 1:
						case 2:
						case 3:
							// The buffers are cleared so each ReadMpi fills its buffer from empty.
							mpiD.l();
							PrimeP.l();
							base.PrimeQ.l();
							mpiU.l();
							reader.ReadMpi(mpiD);
							reader.ReadMpi(PrimeP);
							reader.ReadMpi(base.PrimeQ);
							reader.ReadMpi(mpiU);
							break;
						case 16:
						case 17:
							mpiX.l();
							reader.ReadMpi(mpiX);
							break;
						case 18:
						case 19:
						case 22:
							mpiSk.l();
							reader.ReadMpi(mpiSk);
							break;
						default:
						{
							ByteBuffer2 message = new ByteBuffer2();
							message.M("Unsupport public-key algorithms: ");
							message.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
							throw new EdiException(109, message.f());
						}
						}
					}
					catch (System.Exception inner)
					{
						// Any failure becomes error 122, whether it is a wrong passphrase,
						// malformed data or an unsupported algorithm.
						throw new EdiException(inner, 122, OpenPgpUtil.GetErrorMessage(122));
					}
				}
			}
		}

		/// <summary>
		/// Replaces any previous importer with one parsed from keyText. From then on,
		/// UnlockSecretMaterial goes through it and EncodeBody no longer requires encryptedSecret.
		/// </summary>
		public void BindKeyData(string keyText)
		{
			importedKey = new ProtectedKeyImporter();
			importedKey.ImportKeyText(keyText);
			((ContainedPacket)this).MarkClean();
		}

		/// <summary>
		/// Reverses EncryptVersion3. encryptedSecret is split into an IV of block size/8 bytes, a
		/// body and a trailing 2-byte checksum. For example, a 100-byte secret with a 64-bit block
		/// gives an 8-byte IV, a 90-byte body and a 2-byte checksum.
		/// </summary>
		private void DecryptVersion3(string passphrase)
		{
			if (GetAlgorithm() != 1)
			{
				throw new EdiException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				ByteBuffer2 iv = new ByteBuffer2();
				ByteBuffer2 body = new ByteBuffer2();
				ByteBuffer2 checksum = new ByteBuffer2();
				iv.a(encryptedSecret.M(), OpenPgpUtil.GetSymmetricBlockSize(GetEncoded()) / 8);
				body.a(encryptedSecret.qx(iv.k()), encryptedSecret.k() - iv.k() - 2);
				checksum.a(encryptedSecret.qx(iv.k() + body.k()), 2);
				ContainedPacket reader = new ContainedPacket();
				reader.AppendBody(body.M(), body.k());
				ByteBuffer2 valueD = new ByteBuffer2();
				ByteBuffer2 valueP = new ByteBuffer2();
				ByteBuffer2 valueQ = new ByteBuffer2();
				ByteBuffer2 valueU = new ByteBuffer2();
				ByteBuffer2 decrypted = new ByteBuffer2();
				// Bit counts are stored in the clear and only the value bytes are encrypted, so
				// the four MPIs can be parsed before decryption.
				reader.ReadMpiWithFlag(valueD, false);
				reader.ReadMpiWithFlag(valueP, false);
				reader.ReadMpiWithFlag(valueQ, false);
				reader.ReadMpiWithFlag(valueU, false);
				// The key is a hash of the passphrase, with no S2K specifier involved.
				DigestState key = new DigestState();
				ByteBuffer2 passphraseBytes = new ByteBuffer2();
				OpenPgpUtil.AppendDecodedString(passphraseBytes, passphrase);
				CryptoService hash = OpenPgpUtil.CreateHash(1);
				OpenPgpUtil.FinishHash(hash, passphraseBytes.M(), passphraseBytes.k());
				OpenPgpUtil.CopyResultToArray(hash, key);
				CryptoService cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), iv.M(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				decrypted.l();
				decrypted.b(cipher.SymmetricDecrypt(valueD.M(), 0, valueD.k(), true));
				// The next IV is the last IV-length bytes of this value's ciphertext. It must be
				// taken before valueD is overwritten with plaintext, because it chains the four
				// separate CFB runs the way EncryptVersion3 built them.
				iv.a(valueD.qx(valueD.k() - iv.k()), iv.k());
				valueD.ub(decrypted);
				cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), iv.M(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				decrypted.l();
				decrypted.b(cipher.SymmetricDecrypt(valueP.M(), 0, valueP.k(), true));
				iv.a(valueP.qx(valueP.k() - iv.k()), iv.k());
				valueP.ub(decrypted);
				cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), iv.M(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				decrypted.l();
				decrypted.b(cipher.SymmetricDecrypt(valueQ.M(), 0, valueQ.k(), true));
				iv.a(valueQ.qx(valueQ.k() - iv.k()), iv.k());
				valueQ.ub(decrypted);
				cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), iv.M(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				decrypted.l();
				decrypted.b(cipher.SymmetricDecrypt(valueU.M(), 0, valueU.k(), true));
				valueU.ub(decrypted);
				// The plaintext MPIs are rebuilt so the 16-bit checksum can be recomputed over
				// them.
				body.l();
				ContainedPacket.WriteMpi(body, valueD.M(), valueD.k());
				ContainedPacket.WriteMpi(body, valueP.M(), valueP.k());
				ContainedPacket.WriteMpi(body, valueQ.M(), valueQ.k());
				ContainedPacket.WriteMpi(body, valueU.M(), valueU.k());
				ByteBuffer2 computedChecksum = new ByteBuffer2();
				OpenPgpUtil.AppendChecksum16(body.M(), body.k(), computedChecksum);
				if (!checksum.T(computedChecksum.M(), computedChecksum.k()))
				{
					// On a checksum mismatch, the key is still accepted if d's byte length is not
					// a multiple of 8 and d round-trips a sample through RSA with the public
					// modulus and exponent. In that case p, q and u are discarded; otherwise error
					// 122 is thrown.
					if (valueD.k() % 8 != 0 && VerifyRsaPrivateExponent(valueD.M()))
					{
						valueP.l();
						valueQ.l();
						valueU.l();
					}
					else
					{
						throw new EdiException(122, OpenPgpUtil.GetErrorMessage(122));
					}
				}
				// The fields are written only after every check passes, so a failure leaves the
				// previous secret values in place.
				PrimeP.ub(valueP);
				base.PrimeQ.ub(valueQ);
				mpiU.ub(valueU);
				mpiD.ub(valueD);
			}
			catch (System.Exception inner)
			{
				throw new EdiException(inner, 122, OpenPgpUtil.GetErrorMessage(122));
			}
		}

		/// <summary>
		/// Decrypts the bound importer with the passphrase and loads its key through
		/// SetKeyParameters by type: 1 RSA, 2 DSA, 3 SshKeyBlob, 4 ElGamal. Any other type loads
		/// nothing. With encrypt set, it then rebuilds encryptedSecret.
		/// </summary>
		private void ApplyImportedKey(string passphrase, bool encrypt)
		{
			importedKey.DecryptProtectedKey(passphrase);
			int keyType = importedKey.GetKeyType();
			if (keyType == 1)
			{
				System.Security.Cryptography.RSAParameters rSAParameters = default(System.Security.Cryptography.RSAParameters);
				importedKey.CopyRsaParameters(ref rSAParameters);
				CryptoFactory.Lg(ref rSAParameters);
				SetKeyParameters(rSAParameters);
			}
			else if (keyType == 2)
			{
				System.Security.Cryptography.DSAParameters dSAParameters = default(System.Security.Cryptography.DSAParameters);
				importedKey.CopyDsaParameters(ref dSAParameters);
				CryptoFactory.LN(ref dSAParameters);
				SetKeyParameters(dSAParameters);
			}
			else if (keyType == 3)
			{
				// SetKeyParameters picks 18, 19 or 22 from the blob, but a packet already marked
				// 18 or 19 keeps its own id.
				byte algorithm = GetAlgorithm();
				SshKeyBlob eccKey = new SshKeyBlob();
				importedKey.CopyEccKey(ref eccKey);
				SetKeyParameters(eccKey);
				if (algorithm == 18 || algorithm == 19)
				{
					SetAlgorithm(algorithm);
				}
			}
			else if (keyType == 4)
			{
				if (EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elGamalKey = new ElGamalKey();
				importedKey.CopyElGamalKey(ref elGamalKey);
				SetKeyParameters(elGamalKey);
			}
			if (encrypt)
			{
				EncryptSecretMaterial(passphrase);
			}
		}

		/// <summary>
		/// Returns true when an RSA key built from the candidate d and the public modulus and
		/// exponent decrypts its own encryption of a fixed sample. Only CryptographicException maps
		/// to false; other exceptions propagate to the caller.
		/// </summary>
		private bool VerifyRsaPrivateExponent(byte[] privateExponent)
		{
			try
			{
				CryptoService rsa = new CryptoService();
				rsa.InitializeRsa(new System.Security.Cryptography.RSAParameters
				{
					D = privateExponent,
					Exponent = GetEncodedLength(),
					Modulus = GetModulus()
				});
				ByteBuffer2 sample = new ByteBuffer2();
				sample.M("Hello Kitty");
				byte[] inputBuffer = rsa.RsaEncrypt(sample.M());
				byte[] rgb = rsa.RsaDecrypt(inputBuffer);
				return sample.uR(rgb);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				return false;
			}
		}

		/// <summary>
		/// The usage byte becomes the symmetric algorithm id and the key is a hash of the
		/// passphrase. d, p, q and u are each CFB-encrypted in their own run, and each run's IV is
		/// the last IV-length bytes of the previous ciphertext.
		/// </summary>
		private void EncryptVersion3(string passphrase)
		{
			if (GetAlgorithm() != 1)
			{
				throw new EdiException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			// A usage other than 0, 254 and 255 makes EncodeBody write only the algorithm byte,
			// which DecodeBody reads back as the algorithm.
			SetS2kUsage(GetEncoded());
			try
			{
				DigestState key = new DigestState();
				ByteBuffer2 passphraseBytes = new ByteBuffer2();
				OpenPgpUtil.AppendDecodedString(passphraseBytes, passphrase);
				CryptoService hash = OpenPgpUtil.CreateHash(1);
				OpenPgpUtil.FinishHash(hash, passphraseBytes.M(), passphraseBytes.k());
				OpenPgpUtil.CopyResultToArray(hash, key);
				ByteBuffer2 iv = new ByteBuffer2();
				ByteBuffer2 feedback = new ByteBuffer2();
				OpenPgpUtil.AppendRandomBytes(iv, OpenPgpUtil.GetSymmetricBlockSize(GetEncoded()) / 8);
				CryptoService cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), iv.M(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				ByteBuffer2 encryptedD = new ByteBuffer2();
				encryptedD.b(cipher.SymmetricEncrypt(IsSubpacket(), 0, IsCritical(), true));
				feedback.a(encryptedD.qx(encryptedD.k() - iv.k()), iv.k());
				ByteBuffer2 encryptedP = new ByteBuffer2();
				cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), feedback.M(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				encryptedP.b(cipher.SymmetricEncrypt(base.GetEncoded(), 0, MarkDirty(), true));
				feedback.a(encryptedP.qx(encryptedP.k() - iv.k()), iv.k());
				ByteBuffer2 encryptedQ = new ByteBuffer2();
				cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), feedback.M(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				encryptedQ.b(cipher.SymmetricEncrypt(base.GetPrimeQ(), 0, base.MarkClean(), true));
				feedback.a(encryptedQ.qx(encryptedQ.k() - iv.k()), iv.k());
				ByteBuffer2 encryptedU = new ByteBuffer2();
				cipher = OpenPgpUtil.CreateSymmetricCipher(GetEncoded(), key.i(), feedback.M(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				encryptedU.b(cipher.SymmetricEncrypt(MarkClean(), 0, GetMpiULength(), true));
				// The output order is the IV, then for each of d, p, q and u its clear bit count
				// followed by its ciphertext, then a 16-bit checksum of the plaintext MPIs.
				// DecryptVersion3 parses exactly this order.
				encryptedSecret.l();
				encryptedSecret.n(iv.M(), iv.k());
				ContainedPacket.WriteMpiBitCount(encryptedSecret, IsSubpacket(), IsCritical());
				encryptedSecret.n(encryptedD.M(), encryptedD.k());
				ContainedPacket.WriteMpiBitCount(encryptedSecret, base.GetEncoded(), MarkDirty());
				encryptedSecret.n(encryptedP.M(), encryptedP.k());
				ContainedPacket.WriteMpiBitCount(encryptedSecret, base.GetPrimeQ(), base.MarkClean());
				encryptedSecret.n(encryptedQ.M(), encryptedQ.k());
				ContainedPacket.WriteMpiBitCount(encryptedSecret, MarkClean(), GetMpiULength());
				encryptedSecret.n(encryptedU.M(), encryptedU.k());
				ByteBuffer2 plain = new ByteBuffer2();
				ContainedPacket.WriteMpi(plain, IsSubpacket(), IsCritical());
				ContainedPacket.WriteMpi(plain, base.GetEncoded(), MarkDirty());
				ContainedPacket.WriteMpi(plain, base.GetPrimeQ(), base.MarkClean());
				ContainedPacket.WriteMpi(plain, MarkClean(), GetMpiULength());
				OpenPgpUtil.AppendChecksum16(plain.M(), plain.k(), encryptedSecret);
				((ContainedPacket)this).MarkDirty();
			}
			catch (System.Exception inner)
			{
				throw new EdiException(inner, 123, OpenPgpUtil.GetErrorMessage(123));
			}
		}

		/// <summary>
		/// Anything other than version 3 or 4 is error 108, with the version in the message.
		/// </summary>
		private void CheckVersion(int version)
		{
			if (version != 3 && version != 4)
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.M("Do not support version ");
				message.R(version);
				message.x(" secret key or secret-subkey packet");
				throw new EdiException(108, message.f());
			}
		}

		/// <summary>
		/// BigNumber(1, bytes) reads each prime as a positive number before comparing; for example,
		/// P=11 and Q=7 gives false.
		/// </summary>
		private bool IsPrimePSmaller()
		{
			BigNumber primeP = new BigNumber(1, PrimeP.M());
			BigNumber primeQ = new BigNumber(1, base.PrimeQ.M());
			return primeP.ip(primeQ) < 0;
		}

		/// <summary>
		/// result gets the bytes ExportEcPoint produces from first.U(second), so callers pass the
		/// primes in the order they will be written.
		/// </summary>
		private void ComputeCoefficient(ByteBuffer2 first, ByteBuffer2 second, ByteBuffer2 result)
		{
			result.b(OpenPgpUtil.ExportEcPoint(new BigNumber(1, first.M()).U(new BigNumber(1, second.M()))));
		}

		/// <summary>
		/// bodyStart is taken after the public fields. Usage 0 writes just that byte, and 254 or
		/// 255 writes the usage, the cipher and the S2K specifier. Any other usage writes only the
		/// cipher byte, which DecodeBody reads as both. The stored secret follows as raw bytes.
		/// </summary>
		protected internal override void EncodeBody(ByteBuffer2 output)
		{
			base.EncodeBody(output);
			bodyStart = output.k();
			if (s2kUsage == 0)
			{
				ContainedPacket.WriteUnsignedInt(output, s2kUsage, 1);
			}
			else if (s2kUsage == 254 || s2kUsage == 255)
			{
				ContainedPacket.WriteUnsignedInt(output, s2kUsage, 1);
				ContainedPacket.WriteUnsignedInt(output, symmetricAlgorithm, 1);
				ContainedPacket.WriteElement(output, s2k);
			}
			else
			{
				ContainedPacket.WriteUnsignedInt(output, symmetricAlgorithm, 1);
			}
			// An empty stored secret is error 113 unless an importer is bound, in which case
			// nothing follows the S2K fields.
			if (encryptedSecret.k() <= 0 && !HasImportedKey())
			{
				throw new EdiException(113, OpenPgpUtil.GetErrorMessage(113));
			}
			output.n(encryptedSecret.M(), encryptedSecret.k());
		}

		/// <summary>
		/// Mirrors EncodeBody. The secret fields are not parsed here; UnlockSecretMaterial does
		/// that later from encryptedSecret.
		/// </summary>
		protected internal override void DecodeBody()
		{
			base.DecodeBody();
			bodyStart = GetPosition();
			s2kUsage = ReadUnsignedInt(1);
			if (s2kUsage == 0)
			{
				symmetricAlgorithm = 0;
			}
			else if (s2kUsage == 254 || s2kUsage == 255)
			{
				symmetricAlgorithm = ReadUnsignedInt(1);
				ReadElement(s2k);
			}
			else
			{
				// Any usage other than 0, 254 and 255 is itself the cipher id.
				symmetricAlgorithm = s2kUsage;
			}
			encryptedSecret.l();
			ReadRawBytes(encryptedSecret, -1);
		}

		private bool HasImportedKey()
		{
			return importedKey != null;
		}

		/// <summary>
		/// Appends to the DescriptionBuffer that base.ToString filled. Secret values are shown when
		/// d or x is loaded; otherwise only the stored secret's length is shown. Algorithms 18, 19
		/// and 22 also get the length only, since sk is not checked.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\tS2K Usage: ");
			DescriptionBuffer.R(GetS2kUsage());
			DescriptionBuffer.x("\r\n\tSecret-Key Encryption: ");
			if (GetS2kUsage() == 0)
			{
				DescriptionBuffer.x("Unencrypted");
			}
			else if (GetS2kUsage() == 254 || GetS2kUsage() == 255)
			{
				DescriptionBuffer.x("\r\n\t\tSymmetric Alg: ");
				DescriptionBuffer.x(OpenPgpUtil.GetSymmetricAlgorithmName(GetEncoded()));
				DescriptionBuffer.x("\r\n\t\tS2K: ");
				DescriptionBuffer.x(s2k.ToString());
			}
			else
			{
				DescriptionBuffer.x("\r\n\t\tSymmetric Alg: ");
				DescriptionBuffer.x(OpenPgpUtil.GetSymmetricAlgorithmName(GetEncoded()));
			}
			if (IsCritical() > 0 || GetPrimeQ() > 0)
			{
				switch (GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					DescriptionBuffer.x("\r\n\td: ");
					OpenPgpUtil.AppendChecksumBytes(IsSubpacket(), IsCritical(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tp: ");
					OpenPgpUtil.AppendChecksumBytes(base.GetEncoded(), MarkDirty(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tq: ");
					OpenPgpUtil.AppendChecksumBytes(base.GetPrimeQ(), base.MarkClean(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tu: ");
					OpenPgpUtil.AppendChecksumBytes(MarkClean(), GetMpiULength(), DescriptionBuffer);
					break;
				case 16:
				case 17:
					DescriptionBuffer.x("\r\n\tx: ");
					OpenPgpUtil.AppendChecksumBytes(GetGenerator(), GetPrimeQ(), DescriptionBuffer);
					break;
				case 18:
				case 19:
				case 22:
					DescriptionBuffer.x("\r\n\tsk: ");
					OpenPgpUtil.AppendChecksumBytes(GetMpiSk(), GetMpiSkLength(), DescriptionBuffer);
					break;
				default:
					DescriptionBuffer.x("\r\n\tUnsupported public-key algorithm!!!");
					break;
				}
			}
			else
			{
				DescriptionBuffer.x("\r\n\t[Encrypted Data] len: ");
				DescriptionBuffer.R(encryptedSecret.k());
			}
			return DescriptionBuffer.f();
		}

		/// <summary>
		/// Copies the public fields through the base class. When the source carries tag 7 or 5, it
		/// is cast to SecretKeyPacket and all of its secret state is copied too. A bound importer
		/// goes into a new ProtectedKeyImporter, so the two packets do not share one.
		/// </summary>
		public override void CopyAllFrom(PublicKeyPacket source)
		{
			base.CopyAllFrom(source);
			if (source.GetTag() == 7 || source.GetTag() == 5)
			{
				SecretKeyPacket other = (SecretKeyPacket)source;
				s2kUsage = other.s2kUsage;
				symmetricAlgorithm = other.symmetricAlgorithm;
				s2k.CopyFrom(other.s2k);
				encryptedSecret.ub(other.encryptedSecret);
				mpiD.ub(other.mpiD);
				mpiU.ub(other.mpiU);
				mpiX.ub(other.mpiX);
				mpiSk.ub(other.mpiSk);
				bodyStart = other.bodyStart;
				if (other.importedKey != null)
				{
					importedKey = new ProtectedKeyImporter();
					importedKey.CopyFrom(other.importedKey);
				}
				else
				{
					importedKey = null;
				}
			}
		}
	}
}
