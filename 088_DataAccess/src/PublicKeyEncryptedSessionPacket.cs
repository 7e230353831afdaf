/*
 * Holds the packet with tag 1 that carries a session key encrypted to a recipient's public key,
 * and converts between its fields, its body bytes and a plain session key. DecodeBody fills
 * version, key id, algorithm and one or two algorithm-specific fields, and EncodeBody writes them
 * back in the same order. EncryptSessionKey packs the symmetric algorithm byte, the session key
 * and a 16-bit checksum, then encrypts that with ElGamal (16), an RSA algorithm, or the key-wrap
 * path for 18 through WrapOrUnwrapSessionKey. DecryptSessionKey reverses each path and checks the
 * checksum. Setters mark the packet dirty so it is re-encoded, and most getters decode first.
 */
using System;

namespace DataAccess
{
	internal sealed class PublicKeyEncryptedSessionPacket : ContainedPacket
	{
		/// <summary>
		/// Read back through IsCritical; DecodeBody accepts only 3.
		/// </summary>
		private int version;
		private int publicKeyAlgorithm;
		/// <summary>
		/// Not part of the encoded body: EncodeBody never writes it, DecryptSessionKey sets it from
		/// the first decrypted byte, and EncryptSessionKey puts it first in the plaintext.
		/// </summary>
		private byte symmetricKeyAlgorithm;
		private ByteBuffer2 keyId = new ByteBuffer2();
		/// <summary>
		/// First algorithm field: the RSA or ElGamal primary value, or the ephemeral point for
		/// algorithm 18. EncodeBody throws 113 while its k() is not positive.
		/// </summary>
		private ByteBuffer2 publicKeyData = new ByteBuffer2();
		/// <summary>
		/// Second field: the second ElGamal value, or for algorithm 18 a one-byte count followed by
		/// the wrapped key, stored raw and written without MPI framing.
		/// </summary>
		private ByteBuffer2 secondaryData = new ByteBuffer2();
		/// <summary>
		/// Plain session key, filled by SetSessionKey or DecryptSessionKey and read by
		/// EncryptSessionKey.
		/// </summary>
		private DigestState sessionKey = new DigestState();
		/// <summary>
		/// Defaults are tag 1, version 3, public-key algorithm 1 and symmetric algorithm 3; a
		/// decode overwrites version and public-key algorithm.
		/// </summary>
		public PublicKeyEncryptedSessionPacket()
		{
			SetTag(1);
			version = 3;
			publicKeyAlgorithm = 1;
			symmetricKeyAlgorithm = 3;
		}
		/// <summary>
		/// Hides the base member of this name and returns the version after decoding.
		/// </summary>
		public new int IsCritical()
		{
			EnsureDecoded();
			return version;
		}
		public byte[] GetKeyId()
		{
			EnsureDecoded();
			return keyId.M();
		}
		/// <summary>
		/// The buffer is replaced and the packet marked dirty only when keyId.T returns false for
		/// the given bytes, so such a call can leave the encoding untouched.
		/// </summary>
		public void SetKeyId(byte[] keyId, int len)
		{
			if (!this.keyId.T(keyId, len))
			{
				this.keyId.a(keyId, len);
				MarkDirty();
			}
		}
		/// <summary>
		/// Hides the base member and returns the public-key algorithm number after decoding; the
		/// encrypt, decrypt and ToString paths all branch on it.
		/// </summary>
		public new int ClearBody()
		{
			EnsureDecoded();
			return publicKeyAlgorithm;
		}
		public void SetAlgorithm(int publicKeyAlgorithm)
		{
			if (this.publicKeyAlgorithm != publicKeyAlgorithm)
			{
				this.publicKeyAlgorithm = publicKeyAlgorithm;
				MarkDirty();
			}
		}
		public byte[] GetPrimaryMpi()
		{
			EnsureDecoded();
			return publicKeyData.M();
		}
		public int GetPrimaryMpiLength()
		{
			EnsureDecoded();
			return publicKeyData.k();
		}
		/// <summary>
		/// Unlike SetKeyId, this and SetSecondaryMpi mark the packet dirty on every call.
		/// </summary>
		public void SetPrimaryMpi(byte[] publicKeyData, int len)
		{
			this.publicKeyData.a(publicKeyData, len);
			MarkDirty();
		}
		public byte[] GetSecondaryMpi()
		{
			EnsureDecoded();
			return secondaryData.M();
		}
		/// <summary>
		/// Hides the base member and returns secondaryData.k(); DecryptSessionKey uses it to size
		/// the wrapped key for algorithm 18.
		/// </summary>
		public new int GetEncodedLength()
		{
			EnsureDecoded();
			return secondaryData.k();
		}
		public void SetSecondaryMpi(byte[] data, int len)
		{
			secondaryData.a(data, len);
			MarkDirty();
		}
		/// <summary>
		/// Does not decode first, since the symmetric algorithm never comes from the body.
		/// </summary>
		public byte GetSymmetricAlgorithm()
		{
			return symmetricKeyAlgorithm;
		}
		public void SetSymmetricAlgorithm(byte symmetricKeyAlgorithm)
		{
			if (this.symmetricKeyAlgorithm != symmetricKeyAlgorithm)
			{
				this.symmetricKeyAlgorithm = symmetricKeyAlgorithm;
				MarkDirty();
			}
		}
		/// <summary>
		/// Hides the base member and returns the session key bytes from sessionKey.i().
		/// </summary>
		public new byte[] IsNewFormat()
		{
			return sessionKey.i();
		}
		public int GetSessionKeyLength()
		{
			return sessionKey.R();
		}
		public void SetSessionKey(byte[] key, int len)
		{
			if (!sessionKey.n(key, len))
			{
				sessionKey.S(key, len);
				MarkDirty();
			}
		}
		/// <summary>
		/// Needs a key object matching the algorithm: ElGamalKey for 16, RSAParameters for an RSA
		/// algorithm, SshKeyBlob for 18; a wrong type throws 508, and ElGamal throws 109 in FIPS
		/// mode. The decrypted block must be at least 3 bytes and laid out as EncryptSessionKey
		/// builds it: algorithm byte, key, two checksum bytes. For a 19-byte block the checksum is
		/// read at qx(17) and 16 key bytes at qx(1); a mismatch throws 130 and sessionKey is left
		/// unchanged.
		/// </summary>
		public void DecryptSessionKey(object publicKey, ByteBuffer2 fingerprint, ByteBuffer2 kdfParameters)
		{
			ByteBuffer2 sessionkeydata = new ByteBuffer2();
			DigestState checksum;
			DigestState keyData;
			ByteBuffer2 computedChecksum;
			if (ClearBody() == 16)
			{
				if (OpenPgpUtil.IsFipsMode() || EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(publicKey is ElGamalKey))
				{
					throw new EdiException(508, "Mismatch key and algorithm, should not happen!");
				}
				ElGamalCipher elGamal = (ElGamalCipher)(object)CryptoFactory.LK("ElGamal");
				elGamal.Hm((ElGamalKey)publicKey);
				sessionkeydata.b(elGamal.Hj(new byte[][]
				{
					GetPrimaryMpi(),
					GetSecondaryMpi()
				}));
			}
			else if (OpenPgpUtil.IsRsaAlgorithm(ClearBody()))
			{
				if (!(publicKey is System.Security.Cryptography.RSAParameters))
				{
					throw new EdiException(508, "Mismatch key and algorithm, should not happen!");
				}
				CryptoService rsa = new CryptoService();
				rsa.InitializeRsa((System.Security.Cryptography.RSAParameters)publicKey);
				sessionkeydata.b(rsa.RsaDecrypt(GetPrimaryMpi()));
			}
			else if (ClearBody() == 18)
			{
				if (!(publicKey is SshKeyBlob))
				{
					throw new EdiException(508, "Mismatch key and algorithm, should not happen!");
				}
				SshKeyBlob ecKey = (SshKeyBlob)publicKey;
				// The ephemeral key takes the recipient's curve id, so the wrap derives the same
				// curve OID on both sides; n() on it decides whether the stored point carries a
				// prefix to strip.
				SshKeyBlob ephemeralKey = new SshKeyBlob();
				ephemeralKey.bmw = ecKey.bmw;
				if (ephemeralKey.n())
				{
					ephemeralKey.bmu = OpenPgpUtil.StripEdPointPrefix(GetPrimaryMpi());
				}
				else
				{
					ephemeralKey.n(GetPrimaryMpi());
				}
				// The secondary field starts with its length byte, which is not part of the wrapped key.
				byte[] wrappedKey = new byte[GetEncodedLength() - 1];
				Array.Copy(GetSecondaryMpi(), 1, wrappedKey, 0, wrappedKey.Length);
				// The recipient key fills the cus slot and the ephemeral key the peus slot, the
				// reverse of EncryptSessionKey.
				WrapOrUnwrapSessionKey(sessionkeydata, false, wrappedKey, ecKey, ephemeralKey, fingerprint, kdfParameters);
			}
			else
			{
				throw new EdiException(508, "Unsupported asymmetric algorithm, should not happen!");
			}
			// Three bytes is the least that fits: one algorithm byte plus two checksum bytes
			// around an empty key.
			if (sessionkeydata.k() < 3)
			{
				throw new EdiException(508, "Invalid session key data, should not happen!");
			}
			// Set before the checksum test, so a failing checksum still leaves this field changed.
			symmetricKeyAlgorithm = sessionkeydata.M()[0];
			checksum = new DigestState();
			keyData = new DigestState();
			computedChecksum = new ByteBuffer2();
			checksum.S(sessionkeydata.qx(sessionkeydata.k() - 2), 2);
			keyData.S(sessionkeydata.qx(1), sessionkeydata.k() - 3);
			OpenPgpUtil.AppendChecksum16(keyData.i(), keyData.R(), computedChecksum);
			if (!computedChecksum.T(checksum.i(), checksum.R()))
			{
				throw new EdiException(130, "Invalid public key session key.");
			}
			sessionKey.Pu(keyData);
		}
		/// <summary>
		/// Set the session key, symmetric algorithm and public-key algorithm before calling. The
		/// plaintext is the algorithm byte, the session key, then AppendChecksum16 over the key;
		/// the encrypted result goes into the primary and secondary fields, which marks the packet
		/// dirty. Key type checks and error codes match DecryptSessionKey.
		/// </summary>
		public void EncryptSessionKey(object publicKey, ByteBuffer2 fingerprint, ByteBuffer2 kdfParameters)
		{
			ByteBuffer2 byteMemory = new ByteBuffer2();
			byteMemory.g(GetSymmetricAlgorithm());
			byteMemory.n(sessionKey.i(), sessionKey.R());
			OpenPgpUtil.AppendChecksum16(sessionKey.i(), sessionKey.R(), byteMemory);
			if (ClearBody() == 16)
			{
				if (OpenPgpUtil.IsFipsMode() || EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(publicKey is ElGamalKey))
				{
					throw new EdiException(508, "Mismatch key and algorithm, should not happen!");
				}
				ElGamalCipher elGamal = (ElGamalCipher)(object)CryptoFactory.LK("ElGamal");
				elGamal.Hm((ElGamalKey)publicKey);
				byte[][] array = elGamal.HG(byteMemory.M());
				SetPrimaryMpi(array[0], array[0].Length);
				SetSecondaryMpi(array[1], array[1].Length);
				return;
			}
			if (OpenPgpUtil.IsRsaAlgorithm(ClearBody()))
			{
				if (!(publicKey is System.Security.Cryptography.RSAParameters))
				{
					throw new EdiException(508, "Mismatch key and algorithm, should not happen!");
				}
				CryptoService rsa = new CryptoService();
				rsa.InitializeRsa((System.Security.Cryptography.RSAParameters)publicKey);
				ByteBuffer2 byteMemory2 = new ByteBuffer2();
				byteMemory2.b(rsa.RsaEncrypt(byteMemory.M()));
				SetPrimaryMpi(byteMemory2.M(), byteMemory2.k());
				// RSA yields a single value, so the secondary field is set with a length of 0.
				SetSecondaryMpi(ByteConstants.f, 0);
				return;
			}
			if (ClearBody() == 18)
			{
				if (!(publicKey is SshKeyBlob))
				{
					throw new EdiException(508, "Mismatch key and algorithm, should not happen!");
				}
				SshKeyBlob ecKey = (SshKeyBlob)publicKey;
				SshKeyBlob ephemeralKey;
				ByteBuffer2 byteMemory2 = new ByteBuffer2();
				// A fresh ephemeral key on the recipient's curve; here it is the cus side of the
				// wrap and the recipient the peus side.
				ephemeralKey = CryptoService.CreateEdDsa(ecKey.bmw);
				WrapOrUnwrapSessionKey(byteMemory2, true, byteMemory.M(), ephemeralKey, ecKey, fingerprint, kdfParameters);
				byte[] point;
				if (ephemeralKey.n())
				{
					point = OpenPgpUtil.AddEdPointPrefix(ephemeralKey.bmu);
				}
				else
				{
					point = ephemeralKey.R(false);
				}
				SetPrimaryMpi(point, point.Length);
				// byteMemory is rebuilt as a one-byte count of the wrapped bytes followed by those
				// bytes, the layout DecodeBody stores and DecryptSessionKey skips past.
				byteMemory.l();
				ContainedPacket.WriteUnsignedInt(byteMemory, byteMemory2.k(), 1);
				byteMemory.n(byteMemory2.M(), byteMemory2.k());
				SetSecondaryMpi(byteMemory.M(), byteMemory.k());
				return;
			}
			throw new EdiException(508, "Unsupported asymmetric algorithm, should not happen!");
		}
		/// <summary>
		/// Writes version, key id and algorithm, then the fields per algorithm: one MPI for RSA,
		/// two for 16, and for 18 one MPI plus the secondary bytes raw, since they already hold
		/// their count byte. Any other algorithm throws 109 naming it, after the first bytes are
		/// already in b.
		/// </summary>
		protected internal override void EncodeBody(ByteBuffer2 b)
		{
			ContainedPacket.WriteUnsignedInt(b, version, 1);
			ContainedPacket.WriteKeyId(b, keyId.M(), keyId.k());
			ContainedPacket.WriteUnsignedInt(b, publicKeyAlgorithm, 1);
			if (publicKeyData.k() <= 0)
			{
				throw new EdiException(113, OpenPgpUtil.GetErrorMessage(113));
			}
			if (OpenPgpUtil.IsRsaAlgorithm(publicKeyAlgorithm))
			{
				ContainedPacket.WriteMpi(b, publicKeyData.M(), publicKeyData.k());
				return;
			}
			if (publicKeyAlgorithm == 16)
			{
				ContainedPacket.WriteMpi(b, publicKeyData.M(), publicKeyData.k());
				ContainedPacket.WriteMpi(b, secondaryData.M(), secondaryData.k());
				return;
			}
			if (publicKeyAlgorithm == 18)
			{
				ContainedPacket.WriteMpi(b, publicKeyData.M(), publicKeyData.k());
				b.n(secondaryData.M(), secondaryData.k());
				return;
			}
			ByteBuffer2 byteMemory = new ByteBuffer2();
			byteMemory.M("Unsupport public-key algorithms: ");
			byteMemory.x(OpenPgpUtil.GetPublicKeyAlgorithmName(publicKeyAlgorithm));
			throw new EdiException(109, byteMemory.f());
		}
		/// <summary>
		/// Reads fields in the order EncodeBody writes them; any version but 3 throws 108. An
		/// algorithm other than RSA, 16 or 18 gets no field reads and raises no error here.
		/// </summary>
		protected internal override void DecodeBody()
		{
			version = ReadUnsignedInt(1);
			if (version != 3)
			{
				throw new EdiException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			keyId.l();
			ReadKeyId(keyId);
			publicKeyAlgorithm = ReadUnsignedInt(1);
			publicKeyData.l();
			secondaryData.l();
			if (OpenPgpUtil.IsRsaAlgorithm(publicKeyAlgorithm))
			{
				ReadMpi(publicKeyData);
				return;
			}
			if (publicKeyAlgorithm == 16)
			{
				ReadMpi(publicKeyData);
				ReadMpi(secondaryData);
				return;
			}
			if (publicKeyAlgorithm == 18)
			{
				ReadMpi(publicKeyData);
				// The count byte is kept as the first byte of secondaryData so EncodeBody can
				// write the field back raw; a count of 40 leaves the count followed by 40 raw
				// bytes.
				int wrappedLength = ReadUnsignedInt(1);
				ContainedPacket.WriteUnsignedInt(secondaryData, wrappedLength, 1);
				ReadRawBytes(secondaryData, wrappedLength);
			}
		}
		/// <summary>
		/// Only RSA and 16 get field dumps; other algorithms print an unsupported note. The key id
		/// is printed with a fixed length of 8.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\tVersion: ");
			DescriptionBuffer.R(IsCritical());
			DescriptionBuffer.x("\r\n\tKeyId: ");
			OpenPgpUtil.AppendChecksumBytes(GetKeyId(), 8, DescriptionBuffer);
			DescriptionBuffer.x("\r\n\tPublic-key algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetPublicKeyAlgorithmName(ClearBody()));
			DescriptionBuffer.x("\r\n\tSymmetric algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetSymmetricAlgorithmName(GetSymmetricAlgorithm()));
			if (OpenPgpUtil.IsRsaAlgorithm(ClearBody()))
			{
				DescriptionBuffer.x("\r\n\tField1: ");
				OpenPgpUtil.AppendChecksumBytes(GetPrimaryMpi(), GetPrimaryMpiLength(), DescriptionBuffer);
			}
			else
			{
				if (ClearBody() == 16)
				{
					DescriptionBuffer.x("\r\n\tField1: ");
					OpenPgpUtil.AppendChecksumBytes(GetPrimaryMpi(), GetPrimaryMpiLength(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tField2: ");
					OpenPgpUtil.AppendChecksumBytes(GetSecondaryMpi(), GetEncodedLength(), DescriptionBuffer);
				}
				else
				{
					DescriptionBuffer.x("\r\nUnsupported public-key algorithm!!!");
				}
			}
			return DescriptionBuffer.f();
		}
		/// <summary>
		/// Derives a key-wrap key from cus and peus and runs the wrap or unwrap over plainText,
		/// putting the result into sessionKey. kdfParameters.qu(2) picks the hash (8, 9 or 10
		/// accepted) and qu(3) the symmetric algorithm (7, 8 or 9); other values throw 123 when
		/// wrapping and 130 when unwrapping.
		/// </summary>
		public static void WrapOrUnwrapSessionKey(ByteBuffer2 sessionKey, bool encrypt, byte[] plainText, SshKeyBlob cus, SshKeyBlob peus, ByteBuffer2 fingerprint, ByteBuffer2 kdfParameters)
		{
			ByteBuffer2 byteMemory = new ByteBuffer2();
			int num = plainText.Length;
			int code = (encrypt ? 123 : 130);
			int num2 = kdfParameters.qu(2);
			int num3 = kdfParameters.qu(3);
			if (num3 != 7 && num3 != 8 && num3 != 9)
			{
				throw new EdiException(code, "Unsupported KDF symmetric algorithm.");
			}
			if (num2 != 8 && num2 != 9 && num2 != 10)
			{
				throw new EdiException(code, "Unsupported KDF Hash algorithm.");
			}
			// The curve OID comes from peus and is written length-prefixed; it is passed to
			// EdDsaSignWithHash with the single byte 18, the KDF parameters, the 20-character
			// sender text and the fingerprint, and that result is the derived material.
			byte[] v = OpenPgpUtil.GetEccOidBytes(peus.bmw);
			ContainedPacket.WriteLengthPrefixed(byteMemory, v);
			byte[] blockKeyFlags = new byte[]
			{
				18
			};
			byte[] anonymousSender = StringUtil2.xW("Anonymous Sender    ");
			string name = OpenPgpUtil.GetHashAlgorithmName(num2);
			ByteBuffer2 byteMemory2 = new ByteBuffer2();
			CryptoService agreement = new CryptoService();
			agreement.InitializeEdDsa(cus);
			byteMemory2.b(agreement.EdDsaSignWithHash(peus, name, byteMemory.M(), blockKeyFlags, kdfParameters.M(), anonymousSender, fingerprint.M()));
			// The derived bytes go to qq with the symmetric key size in bytes, e.g. 256 bits gives
			// 32.
			byteMemory2.qq(OpenPgpUtil.GetSymmetricKeyBits(num3) / 8);
			if (encrypt)
			{
				// Padding brings the length to a multiple of 8 with at least one byte, each byte
				// equal to the pad count: 19 bytes get 5 bytes of value 5 (24 total), 16 bytes get
				// 8 bytes of value 8.
				int num4 = 8 - num % 8;
				byteMemory.a(plainText, num);
				for (int i = 0; i < num4; i++)
				{
					byteMemory.V((char)num4);
				}
				plainText = byteMemory.M();
				num = byteMemory.k();
			}
			AesKeyWrap keyWrap = new AesKeyWrap();
			ByteBuffer2 byteMemory3 = new ByteBuffer2();
			try
			{
				if (encrypt)
				{
					byteMemory3.b(keyWrap.R(byteMemory2.M(), plainText, 0, num));
				}
				else
				{
					byteMemory3.b(keyWrap.n(byteMemory2.M(), plainText, 0, num));
				}
			}
			catch (Exception)
			{
				// Any failure of the wrap becomes an EdiException with the same 123 or 130 code,
				// and the caught exception is not passed on.
				byteMemory.l();
				byteMemory.l("Failed to %s AES cipher", new object[]
				{
					encrypt ? "wrap" : "unwrap"
				});
				throw new EdiException(code, byteMemory.f());
			}
			int num5 = byteMemory3.k();
			// Unwrapping reads the last byte as the pad count and throws 508 for results of 8
			// bytes or fewer, or a count above 16 or above the length; 24 bytes ending in 5 keep
			// 19.
			if (!encrypt)
			{
				if (num5 <= 8 || byteMemory3.qu(num5 - 1) > 16 || byteMemory3.qu(num5 - 1) > num5)
				{
					throw new EdiException(508, "Invalid padded session key, should not happen!");
				}
				num5 -= byteMemory3.qu(num5 - 1);
			}
			sessionKey.a(byteMemory3.M(), num5);
		}
	}
}
