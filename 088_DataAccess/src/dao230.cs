/*
 * Models signature packets and their subpackets: SignaturePacket parses (DecodeBody) and writes
 * (EncodeBody) version 3 and 4 signature bodies, computes a digest over the signed data plus a
 * trailer, and signs or checks that digest through OpenPgpUtil. Public getters call EnsureDecoded
 * before reading a field, and setters call MarkDirty when a value changes. In version 4,
 * ReadSubpackets turns the hashed and unhashed subpacket areas into objects through
 * CreateSubpacket, and WriteSubpackets does the reverse. Each subpacket class either decodes its
 * own fields or derives from ScalarPacket, whose value type decides which single accessor may be
 * used.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// Holds one signature body whose layout depends on the version. Version 3 keeps creation time
	/// and issuer key ID as fields, and version 4 keeps them in subpackets, so most getters below
	/// branch on GetVersion().
	/// </summary>
	internal sealed class SignaturePacket : ContainedPacket
	{
		/// <summary>
		/// Only 3 or 4 pass ValidateVersion, which encoding, decoding, hashing and signing all
		/// call.
		/// </summary>
		private int version;

		private int signatureType;

		private int publicKeyAlgorithm;

		private int hashAlgorithm;

		/// <summary>
		/// Used by the version 3 layout and hashing; version 4 reads creation time from subpacket 2
		/// instead.
		/// </summary>
		private long creationTime;

		/// <summary>
		/// Written inside the hashed area in version 4 and so covered by the digest;
		/// unhashedSubpackets are written after hashedLength and are not covered.
		/// </summary>
		private ObjectList3 hashedSubpackets = new ObjectList3();

		private ObjectList3 unhashedSubpackets = new ObjectList3();

		/// <summary>
		/// Holds the first two digest bytes; SignHash fills it and VerifyHash compares it with a
		/// fresh digest before the full check.
		/// </summary>
		private ByteBuffer2 leftHash = new ByteBuffer2();

		/// <summary>
		/// The signature value as one or two MPIs; SignHash fills signedData2 only for algorithms
		/// 17, 19 and 22.
		/// </summary>
		private ByteBuffer2 signedData1 = new ByteBuffer2();

		private ByteBuffer2 signedData2 = new ByteBuffer2();

		/// <summary>
		/// Signer key ID for the version 3 layout; AddTrailer also copies it into subpacket 16.
		/// </summary>
		private ByteBuffer2 issuerKeyId = new ByteBuffer2();

		/// <summary>
		/// Offset in the encoded body just past the hashed subpackets, set by EncodeBody and
		/// DecodeBody. ComputeHash hashes the bytes from 0 up to it and then writes it in the
		/// trailer.
		/// </summary>
		private int hashedLength;

		/// <summary>
		/// Defaults are version 4, signature type 0, public-key algorithm 1, hash algorithm 2 and
		/// the current Unix time, with packet tag 2.
		/// </summary>
		public SignaturePacket()
		{
			SetTag(2);
			version = 4;
			signatureType = 0;
			publicKeyAlgorithm = 1;
			hashAlgorithm = 2;
			hashedLength = 0;
			creationTime = OpenPgpUtil.GetUnixTimestamp();
		}

		public int GetVersion()
		{
			this.EnsureDecoded();
			return version;
		}

		/// <summary>
		/// Acts only on a different value, so repeated calls do not mark the packet dirty.
		/// ValidateVersion throws before the assignment, so a rejected value such as 5 leaves the
		/// old version in place.
		/// </summary>
		public void SetVersion(int value)
		{
			if (version != value)
			{
				ValidateVersion(value);
				version = value;
				if (version <= 3)
				{
					SetNewFormat(false);
				}
				MarkDirty();
			}
		}

		/// <summary>
		/// Returns the signature type after decoding; ComputePacketHash and CheckSignatureType use
		/// it to choose which data is hashed.
		/// </summary>
		public int MarkNeedsDecoding()
		{
			this.EnsureDecoded();
			return signatureType;
		}

		public void SetSignatureType(int value)
		{
			if (signatureType != value)
			{
				signatureType = value;
				MarkDirty();
			}
		}

		public int GetPublicKeyAlgorithm()
		{
			this.EnsureDecoded();
			return publicKeyAlgorithm;
		}

		public void SetPublicKeyAlgorithm(int value)
		{
			if (publicKeyAlgorithm != value)
			{
				publicKeyAlgorithm = value;
				MarkDirty();
			}
		}

		/// <summary>
		/// Returns the hash algorithm ID. ComputePacketHash passes it to OpenPgpUtil.CreateHash,
		/// and VerifyHash and SignHash turn it into a name.
		/// </summary>
		public int GetTag()
		{
			this.EnsureDecoded();
			return hashAlgorithm;
		}

		public void SetHashAlgorithm(int value)
		{
			if (hashAlgorithm != value)
			{
				hashAlgorithm = value;
				MarkDirty();
			}
		}

		public ObjectList3 GetHashedSubpackets()
		{
			this.EnsureDecoded();
			return hashedSubpackets;
		}

		public ObjectList3 GetUnhashedSubpackets()
		{
			this.EnsureDecoded();
			return unhashedSubpackets;
		}

		public byte[] GetLeftHashBits()
		{
			this.EnsureDecoded();
			return leftHash.M();
		}

		/// <summary>
		/// Returns leftHash.k(); VerifyHash requires it to be 2.
		/// </summary>
		public int IsSubpacket()
		{
			this.EnsureDecoded();
			return leftHash.k();
		}

		/// <summary>
		/// Adds to leftHash without decoding first, then marks the packet dirty; SignHash passes
		/// the digest with a count of 2.
		/// </summary>
		public void AppendLeftHash(byte[] data, int length)
		{
			leftHash.a(data, length);
			MarkDirty();
		}

		public byte[] GetSignedData1()
		{
			this.EnsureDecoded();
			return signedData1.M();
		}

		/// <summary>
		/// Returns signedData1.k(); ToString lists the first MPI only when this is above zero.
		/// </summary>
		public int MarkClean()
		{
			this.EnsureDecoded();
			return signedData1.k();
		}

		public byte[] GetSignedData2()
		{
			this.EnsureDecoded();
			return signedData2.M();
		}

		public int IsCritical()
		{
			this.EnsureDecoded();
			return signedData2.k();
		}

		/// <summary>
		/// Calls GetEncoded before returning hashedLength, a value that only EncodeBody and
		/// DecodeBody set.
		/// </summary>
		public int ClearBody()
		{
			this.EnsureDecoded();
			this.GetEncoded();
			return hashedLength;
		}

		/// <summary>
		/// Every call adds a creation-time subpacket set to now. Only key algorithms 16 to 19
		/// inclusive also get symmetric, hash and compression preferences, features (1) and
		/// key-server preferences (128). For example, keyAlgorithm 17 adds five subpackets and
		/// keyAlgorithm 1 adds one. A second call adds duplicates, and FindSubpacket then returns
		/// the first match.
		/// </summary>
		public void AddDefaultSubpackets(int keyAlgorithm)
		{
			SignatureCreationTimePacket creationTimePacket = (SignatureCreationTimePacket)CreateSubpacket(2, false);
			creationTimePacket.SetTime(OpenPgpUtil.GetUnixTimestamp());
			hashedSubpackets.Add(creationTimePacket);
			if (keyAlgorithm <= 19 && keyAlgorithm >= 16)
			{
				PreferredSymmetricAlgorithmsPacket symmetricAlgorithms = (PreferredSymmetricAlgorithmsPacket)CreateSubpacket(11, false);
				// When EmptyBytes.hmp is set, each preferred symmetric algorithm must appear in
				// OpenPgpUtil.GetPublicKeyTemplate(). Otherwise EdiException 125 names the first
				// one that fails, and nothing is appended.
				if (EmptyBytes.hmp)
				{
					byte[] algorithms = OpenPgpUtil.GetPublicKeyData();
					foreach (byte algorithm in algorithms)
					{
						if (!OpenPgpUtil.ContainsByte(OpenPgpUtil.GetPublicKeyTemplate(), algorithm))
						{
							throw new EdiException(125, OpenPgpUtil.GetSymmetricAlgorithmName(algorithm) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				symmetricAlgorithms.AppendBody(OpenPgpUtil.GetPublicKeyData(), OpenPgpUtil.GetPublicKeyLength());
				hashedSubpackets.Add(symmetricAlgorithms);
				PreferredHashAlgorithmsPacket hashAlgorithms = (PreferredHashAlgorithmsPacket)CreateSubpacket(21, false);
				// Applies the same check to hash preferences against GetPrivateKeyTemplate(),
				// failing with EdiException 126.
				if (EmptyBytes.hmp)
				{
					byte[] algorithms2 = OpenPgpUtil.GetPrivateKeyData();
					foreach (byte algorithm2 in algorithms2)
					{
						if (!OpenPgpUtil.ContainsByte(OpenPgpUtil.GetPrivateKeyTemplate(), algorithm2))
						{
							throw new EdiException(126, OpenPgpUtil.GetHashAlgorithmName(algorithm2) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				hashAlgorithms.AppendBody(OpenPgpUtil.GetPrivateKeyData(), OpenPgpUtil.GetPrivateKeyLength());
				hashedSubpackets.Add(hashAlgorithms);
				// Compression preferences are written without any FIPS check.
				PreferredCompressionAlgorithmsPacket compressionAlgorithms = (PreferredCompressionAlgorithmsPacket)CreateSubpacket(22, false);
				compressionAlgorithms.AppendBody(OpenPgpUtil.GetSecretData(), OpenPgpUtil.GetSecretLength());
				hashedSubpackets.Add(compressionAlgorithms);
				FeaturesPacket features = (FeaturesPacket)CreateSubpacket(30, false);
				byte[] flags = new byte[1] { 1 };
				features.AppendBody(flags, 1);
				hashedSubpackets.Add(features);
				KeyServerPreferencesPacket keyServerPreferences = (KeyServerPreferencesPacket)CreateSubpacket(23, false);
				// The same one-byte array is reused: the features subpacket was given 1, and the
				// key-server preferences get 128.
				flags[0] = 128;
				keyServerPreferences.AppendBody(flags, 1);
				hashedSubpackets.Add(keyServerPreferences);
			}
		}

		/// <summary>
		/// The caller's hash receives only this signature's trailer here, so the signed content
		/// must already be in it. The finished digest is then checked against leftHash and the
		/// stored MPIs.
		/// </summary>
		public bool Verify(PublicKeyPacket publicKey, CryptoService hash)
		{
			DigestState digest = new DigestState();
			ComputeHash(hash, digest);
			return VerifyHash(publicKey, digest.i(), digest.R());
		}

		/// <summary>
		/// Builds a fresh hash over publicKey and packet as ComputePacketHash lays out, then runs
		/// the same check as Verify.
		/// </summary>
		public bool VerifyPacket(PublicKeyPacket publicKey, ContainedPacket packet)
		{
			DigestState digest = new DigestState();
			ComputePacketHash(publicKey, packet, digest);
			return VerifyHash(publicKey, digest.i(), digest.R());
		}

		/// <summary>
		/// Sets the version before hashing, because ComputeHash picks the trailer from it. The
		/// non-legacy path takes the version from the key's IsCritical(), which must be 3 or 4 or
		/// SetVersion throws 108. The hash must already hold the data being signed.
		/// </summary>
		public void Sign(SecretKeyPacket secretKey, string passphrase, bool legacyVersion, CryptoService hash)
		{
			DigestState digest = new DigestState();
			if (legacyVersion)
			{
				SetVersion(3);
			}
			else
			{
				SetVersion(((PublicKeyPacket)secretKey).IsCritical());
			}
			ComputeHash(hash, digest);
			SignHash(secretKey, passphrase, digest.i(), digest.R());
		}

		/// <summary>
		/// Returns the issuer key ID: the version 3 field, else subpacket 16 from either list, else
		/// ByteConstants.f.
		/// </summary>
		public byte[] NeedsEncoding()
		{
			if (GetVersion() == 3)
			{
				return issuerKeyId.M();
			}
			IssuerKeyIdPacket issuer = (IssuerKeyIdPacket)FindSubpacket(16);
			if (issuer != null)
			{
				return issuer.GetKeyId();
			}
			return ByteConstants.f;
		}

		/// <summary>
		/// Stores the key ID both as subpacket 16 and in issuerKeyId, so the version 3 and 4
		/// layouts agree. A new subpacket goes into the unhashed list, so adding it after SignHash
		/// has computed the digest does not change what was signed. An existing subpacket 16 in
		/// either list is updated in place.
		/// </summary>
		public void AddTrailer(byte[] keyId, int length)
		{
			IssuerKeyIdPacket issuer = (IssuerKeyIdPacket)FindSubpacket(16);
			if (issuer == null)
			{
				IssuerKeyIdPacket created = (IssuerKeyIdPacket)CreateSubpacket(16, false);
				created.SetKeyId(keyId, length);
				GetUnhashedSubpackets().Add(created);
			}
			else
			{
				issuer.SetKeyId(keyId, length);
			}
			issuerKeyId.a(keyId, length);
			MarkDirty();
		}

		/// <summary>
		/// For version 4, reads subpacket 2 and returns 0 when it is missing, rather than the time
		/// set by the constructor.
		/// </summary>
		public long GetCreationTime()
		{
			if (GetVersion() == 3)
			{
				return creationTime;
			}
			SignatureCreationTimePacket packet = (SignatureCreationTimePacket)FindSubpacket(2);
			if (packet != null)
			{
				return packet.GetTime();
			}
			return 0L;
		}

		/// <summary>
		/// Returns the four-byte value of subpacket 9, or 0 when it is absent or the version is 3.
		/// </summary>
		public uint GetKeyExpirationTime()
		{
			if (GetVersion() == 3)
			{
				return 0u;
			}
			KeyExpirationTimePacket packet = (KeyExpirationTimePacket)FindSubpacket(9);
			if (packet != null)
			{
				return packet.ClearBody();
			}
			return 0u;
		}

		public bool HasKeyFlags()
		{
			if (GetVersion() != 3)
			{
				return FindSubpacket(27) != null;
			}
			return false;
		}

		/// <summary>
		/// Returns 15 for version 3 and when subpacket 27 is missing, otherwise the first byte of
		/// its body. HasKeyFlags tells these cases apart.
		/// </summary>
		public int GetKeyFlags()
		{
			if (GetVersion() == 3)
			{
				return 15;
			}
			KeyFlagsPacket packet = (KeyFlagsPacket)FindSubpacket(27);
			if (packet == null)
			{
				return 15;
			}
			return packet.GetBytes()[0] & 0xFF;
		}

		/// <summary>
		/// Searches for subpacket 30 whatever the version; returns 0 when it is absent.
		/// </summary>
		public int GetFeatures()
		{
			FeaturesPacket packet = (FeaturesPacket)FindSubpacket(30);
			if (packet == null)
			{
				return 0;
			}
			return packet.GetBytes()[0] & 0xFF;
		}

		/// <summary>
		/// Reads the fingerprint from subpacket 12, falling back to ByteConstants.f.
		/// </summary>
		public byte[] GetFingerprint()
		{
			if (GetVersion() == 3)
			{
				return ByteConstants.f;
			}
			FingerprintPacket packet = (FingerprintPacket)FindSubpacket(12);
			if (packet != null)
			{
				return packet.GetTag();
			}
			return ByteConstants.f;
		}

		/// <summary>
		/// Code and reason both come from subpacket 29; they are 0 and an empty string when it is
		/// absent or the version is 3.
		/// </summary>
		public int GetRevocationCode()
		{
			if (GetVersion() == 3)
			{
				return 0;
			}
			RevocationReasonPacket packet = (RevocationReasonPacket)FindSubpacket(29);
			if (packet != null)
			{
				return packet.ClearBody();
			}
			return 0;
		}

		public string GetRevocationReason()
		{
			if (GetVersion() == 3)
			{
				return "";
			}
			RevocationReasonPacket packet = (RevocationReasonPacket)FindSubpacket(29);
			if (packet != null)
			{
				return packet.GetReason();
			}
			return "";
		}

		/// <summary>
		/// Writes the bytes of subpacket 11 into output, or GetPublicKeyTemplate() when there is no
		/// such subpacket.
		/// </summary>
		public void ReadPreferredSymmetricAlgorithms(ByteBuffer2 output)
		{
			if (GetVersion() == 3)
			{
				output.q(OpenPgpUtil.GetPublicKeyTemplate());
			}
			PreferredSymmetricAlgorithmsPacket packet = (PreferredSymmetricAlgorithmsPacket)FindSubpacket(11);
			if (packet == null)
			{
				output.q(OpenPgpUtil.GetPublicKeyTemplate());
			}
			else
			{
				output.n(packet.GetBytes(), packet.GetLength());
			}
		}

		/// <summary>
		/// Same as above for subpacket 21, with GetPrivateKeyTemplate() as the fallback.
		/// </summary>
		public void ReadPreferredHashAlgorithms(ByteBuffer2 output)
		{
			if (GetVersion() == 3)
			{
				output.q(OpenPgpUtil.GetPrivateKeyTemplate());
			}
			PreferredHashAlgorithmsPacket packet = (PreferredHashAlgorithmsPacket)FindSubpacket(21);
			if (packet == null)
			{
				output.q(OpenPgpUtil.GetPrivateKeyTemplate());
			}
			else
			{
				output.n(packet.GetBytes(), packet.GetLength());
			}
		}

		/// <summary>
		/// Same as above for subpacket 22, with PgpPlaceholders.y and a count of 4 as the fallback.
		/// </summary>
		public void ReadPreferredCompressionAlgorithms(ByteBuffer2 output)
		{
			if (GetVersion() == 3)
			{
				output.n(PgpPlaceholders.y, 4);
			}
			PreferredCompressionAlgorithmsPacket packet = (PreferredCompressionAlgorithmsPacket)FindSubpacket(22);
			if (packet == null)
			{
				output.n(PgpPlaceholders.y, 4);
			}
			else
			{
				output.n(packet.GetBytes(), packet.GetLength());
			}
		}

		/// <summary>
		/// Only 3 and 4 pass; any other value throws EdiException 108, whose message includes that
		/// value.
		/// </summary>
		private void ValidateVersion(int value)
		{
			if (value != 3 && value != 4)
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.M("Do not support version ");
				message.R(value);
				message.x("  signature packet");
				throw new EdiException(108, message.f());
			}
		}

		/// <summary>
		/// The hashed list is searched before the unhashed one. When a tag occurs in both, the
		/// hashed copy is returned.
		/// </summary>
		private ContainedPacket FindSubpacket(int tag)
		{
			// Both lists are read through the getters, so the body is decoded before the search.
			ObjectList3 list = GetHashedSubpackets();
			for (int i = 0; i < list.Count; i++)
			{
				ContainedPacket packet = (ContainedPacket)list[i];
				if (packet.GetTag() == tag)
				{
					return packet;
				}
			}
			list = GetUnhashedSubpackets();
			for (int j = 0; j < list.Count; j++)
			{
				ContainedPacket packet2 = (ContainedPacket)list[j];
				if (packet2.GetTag() == tag)
				{
					return packet2;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs the quick checks first. Fewer than 2 digest bytes, an IsSubpacket() other than 2,
		/// or a mismatch in the first two bytes returns false without calling
		/// OpenPgpUtil.VerifySignature. For example, a digest starting 0x3A 0x91 against a stored
		/// 0x3A 0x90 fails at the second byte.
		/// </summary>
		private bool VerifyHash(PublicKeyPacket publicKey, byte[] digest, int length)
		{
			ValidateVersion(GetVersion());
			if (length < 2 || IsSubpacket() != 2)
			{
				return false;
			}
			if (digest[0] != GetLeftHashBits()[0] || digest[1] != GetLeftHashBits()[1])
			{
				return false;
			}
			// The hash name comes from the algorithm ID stored in this packet, not from the hash
			// object that produced the digest.
			return OpenPgpUtil.VerifySignature(publicKey.GetKeyParameters(), GetSignedData1(), MarkClean(), GetSignedData2(), IsCritical(), digest, length, OpenPgpUtil.GetHashAlgorithmName(GetTag()));
		}

		/// <summary>
		/// Stores the first two digest bytes, decrypts the secret key with the passphrase, signs,
		/// then records the signer key ID through AddTrailer. A CryptographicException from
		/// decryption or signing is rethrown as EdiException 120.
		/// </summary>
		private void SignHash(SecretKeyPacket secretKey, string passphrase, byte[] digest, int length)
		{
			ValidateVersion(GetVersion());
			AppendLeftHash(digest, 2);
			try
			{
				object key = secretKey.DecryptKeyParameters(passphrase);
				int algorithm = GetPublicKeyAlgorithm();
				ByteBuffer2 signature = new ByteBuffer2();
				OpenPgpUtil.CreateSignature(key, digest, length, OpenPgpUtil.GetHashAlgorithmName(GetTag()), signature);
				// Algorithms 17, 19 and 22 produce two values, so the output is split at half of
				// signature.k(). With 64, signedData1 gets the first 32 and signedData2 the other
				// 32. Every other algorithm puts the whole output in signedData1.
				switch (algorithm)
				{
				case 17:
				case 19:
				case 22:
				{
					int half = signature.k() / 2;
					signedData1.a(signature.M(), half);
					signedData2.a(signature.qx(half), signature.k() - half);
					break;
				}
				default:
					signedData1.a(signature.M(), signature.k());
					signedData2.l();
					break;
				}
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex, 120, OpenPgpUtil.GetErrorMessage(120));
			}
			ByteBuffer2 keyId = new ByteBuffer2();
			secretKey.WriteKeyId(keyId);
			AddTrailer(keyId.M(), keyId.k());
		}

		/// <summary>
		/// Adds only this signature's trailer to hash and finishes it. Version 4 feeds the encoded
		/// body up to hashedLength, then 0x04 0xFF, then finishes with hashedLength as four bytes.
		/// Version 3 finishes with the one-byte signature type and the creation time. A null hash
		/// throws EdiException 508, and a CryptographicException is wrapped in EdiException.
		/// </summary>
		private void ComputeHash(CryptoService hash, DigestState digest)
		{
			if (hash == null)
			{
				throw new EdiException(508, "hash is null, should not happen!");
			}
			ValidateVersion(GetVersion());
			byte[] trailer = new byte[2];
			try
			{
				ByteBuffer2 buffer = new ByteBuffer2();
				if (GetVersion() == 4)
				{
					trailer[0] = 4;
					trailer[1] = byte.MaxValue;
					// Bytes 0 to hashedLength cover the version, type, both algorithm IDs and the
					// hashed subpacket area with its two-byte count, as EncodeBody lays them out.
					OpenPgpUtil.FeedRange(hash, GetEncoded(), 0, ClearBody());
					OpenPgpUtil.FeedData(hash, trailer, 2);
					ContainedPacket.WriteUnsignedInt(buffer, ClearBody(), 4);
				}
				else if (GetVersion() == 3)
				{
					ContainedPacket.WriteUnsignedInt(buffer, MarkNeedsDecoding(), 1);
					ContainedPacket.WriteTimestamp(buffer, GetCreationTime());
				}
				OpenPgpUtil.FinishHash(hash, buffer.M(), buffer.k());
				OpenPgpUtil.CopyResultToArray(hash, digest);
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// Creates its own hash from the stored hash algorithm, feeds the data that the signature
		/// type covers, then adds the same trailer as ComputeHash. For every packet except tag 11,
		/// publicKey is hashed first as 0x99 (153), a two-byte body length and the body.
		/// </summary>
		private void ComputePacketHash(PublicKeyPacket publicKey, ContainedPacket packet, DigestState digest)
		{
			ValidateVersion(GetVersion());
			ContainedPacket current = packet;
			ByteBuffer2 buffer = new ByteBuffer2();
			try
			{
				// Sized for the longest list of five types; CheckSignatureType reads only the
				// first count entries.
				int[] allowedTypes = new int[5];
				byte[] header = new byte[2];
				CryptoService hash = OpenPgpUtil.CreateHash(GetTag());
				if (current.GetTag() != 11)
				{
					header[0] = 153;
					OpenPgpUtil.FeedData(hash, header, 1);
					buffer.l();
					ContainedPacket.WriteUnsignedInt(buffer, publicKey.GetBodyLength(), 2);
					OpenPgpUtil.FeedData(hash, buffer.M(), buffer.k());
					OpenPgpUtil.FeedData(hash, ((ContainedPacket)publicKey).GetEncoded(), publicKey.GetBodyLength());
				}
				// Tag 13 packets accept signature types 16 to 19. Version 4 prefixes them with
				// 0xB4 (180) and a four-byte length, while version 3 hashes the bytes with no
				// prefix.
				if (current.GetTag() == 13)
				{
					allowedTypes[0] = 16;
					allowedTypes[1] = 17;
					allowedTypes[2] = 18;
					allowedTypes[3] = 19;
					header[0] = 180;
					CheckSignatureType(allowedTypes, 4);
					if (GetVersion() == 4)
					{
						OpenPgpUtil.FeedData(hash, header, 1);
						buffer.l();
						ContainedPacket.WriteUnsignedInt(buffer, current.GetEncodedLength(), 4);
						OpenPgpUtil.FeedData(hash, buffer.M(), buffer.k());
					}
					OpenPgpUtil.FeedData(hash, current.GetEncoded(), current.GetEncodedLength());
				}
				else if (current.GetTag() == 6 || current.GetTag() == 14 || current.GetTag() == 5 || current.GetTag() == 7)
				{
					allowedTypes[0] = 24;
					allowedTypes[1] = 25;
					allowedTypes[2] = 40;
					allowedTypes[3] = 32;
					allowedTypes[4] = 31;
					CheckSignatureType(allowedTypes, 5);
					if (MarkNeedsDecoding() == 24 || MarkNeedsDecoding() == 25 || MarkNeedsDecoding() == 40)
					{
						header[0] = 153;
						PublicKeyPacket key = (PublicKeyPacket)current;
						OpenPgpUtil.FeedData(hash, header, 1);
						buffer.l();
						ContainedPacket.WriteUnsignedInt(buffer, key.GetBodyLength(), 2);
						OpenPgpUtil.FeedData(hash, buffer.M(), buffer.k());
						OpenPgpUtil.FeedData(hash, ((ContainedPacket)key).GetEncoded(), key.GetBodyLength());
					}
				}
				else
				{
					// Any tag other than 11 throws EdiException 112. Tag 11 accepts types 0 and 1
					// and hashes the data taken from SignatureValue.
					if (current.GetTag() != 11)
					{
						throw new EdiException(112, "Unsupported signature type.");
					}
					allowedTypes[0] = 0;
					allowedTypes[1] = 1;
					SignatureValue literal = (SignatureValue)current;
					CheckSignatureType(allowedTypes, 2);
					OpenPgpUtil.FeedData(hash, literal.D(), literal.J());
				}
				// Version 4 reuses the two-byte header array for the 0x04 0xFF trailer marker.
				if (GetVersion() == 4)
				{
					header[0] = 4;
					header[1] = byte.MaxValue;
					OpenPgpUtil.FeedData(hash, GetEncoded(), ClearBody());
					OpenPgpUtil.FeedData(hash, header, 2);
					buffer.l();
					ContainedPacket.WriteUnsignedInt(buffer, ClearBody(), 4);
				}
				else if (GetVersion() == 3)
				{
					buffer.l();
					ContainedPacket.WriteUnsignedInt(buffer, MarkNeedsDecoding(), 1);
					ContainedPacket.WriteTimestamp(buffer, GetCreationTime());
				}
				OpenPgpUtil.FinishHash(hash, buffer.M(), buffer.k());
				OpenPgpUtil.CopyResultToArray(hash, digest);
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// Passes when the signature type equals one of the first count entries; a null list or no
		/// match throws EdiException 111.
		/// </summary>
		private void CheckSignatureType(int[] allowedTypes, int count)
		{
			if (allowedTypes != null)
			{
				for (int i = 0; i < count; i++)
				{
					if (MarkNeedsDecoding() == allowedTypes[i])
					{
						return;
					}
				}
			}
			throw new EdiException(111, "Unexpected signature type.");
		}

		/// <summary>
		/// Version 3 writes the version, the constant 5, type, creation time, issuer key ID, then
		/// both algorithm IDs. Version 4 writes the version, type, both algorithm IDs, then the
		/// hashed and unhashed subpacket areas. Both layouts end with the left hash and up to two
		/// MPIs.
		/// </summary>
		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			ValidateVersion(version);
			ContainedPacket.WriteUnsignedInt(buffer, version, 1);
			if (version == 3)
			{
				// DecodeBody rejects any other value in this byte with EdiException 105.
				ContainedPacket.WriteUnsignedInt(buffer, 5, 1);
			}
			ContainedPacket.WriteUnsignedInt(buffer, signatureType, 1);
			if (version == 3)
			{
				ContainedPacket.WriteTimestamp(buffer, creationTime);
				ContainedPacket.WriteKeyId(buffer, issuerKeyId.M(), issuerKeyId.k());
			}
			ContainedPacket.WriteUnsignedInt(buffer, publicKeyAlgorithm, 1);
			ContainedPacket.WriteUnsignedInt(buffer, hashAlgorithm, 1);
			if (version == 4)
			{
				WriteSubpackets(buffer, hashedSubpackets);
				// Recorded between the two areas so that ComputeHash hashes exactly the part
				// ending with the hashed subpackets.
				hashedLength = buffer.k();
				WriteSubpackets(buffer, unhashedSubpackets);
			}
			buffer.n(leftHash.M(), leftHash.k());
			// Each MPI is written only when its k() is above zero. DecodeBody reads each one only
			// while HasMoreData(), so a signature with one MPI round-trips.
			if (signedData1.k() > 0)
			{
				ContainedPacket.WriteMpi(buffer, signedData1.M(), signedData1.k());
			}
			if (signedData2.k() > 0)
			{
				ContainedPacket.WriteMpi(buffer, signedData2.M(), signedData2.k());
			}
		}

		/// <summary>
		/// Mirrors EncodeBody field by field. The subpacket lists are emptied with Clear() first,
		/// so decoding twice does not append to earlier results.
		/// </summary>
		protected internal override void DecodeBody()
		{
			version = ReadUnsignedInt(1);
			ValidateVersion(version);
			if (version == 3 && ReadUnsignedInt(1) != 5)
			{
				throw new EdiException(105, "Unexpected data.");
			}
			signatureType = ReadUnsignedInt(1);
			if (version == 3)
			{
				creationTime = ReadTimestampMillis();
				issuerKeyId.l();
				ReadKeyId(issuerKeyId);
			}
			publicKeyAlgorithm = ReadUnsignedInt(1);
			hashAlgorithm = ReadUnsignedInt(1);
			if (version == 4)
			{
				hashedSubpackets.Clear();
				ReadSubpackets(hashedSubpackets);
				// Position just past the hashed area, the counterpart of hashedLength in
				// EncodeBody.
				hashedLength = GetPosition();
				unhashedSubpackets.Clear();
				ReadSubpackets(unhashedSubpackets);
			}
			leftHash.l();
			ReadRawBytes(leftHash, 2);
			signedData1.l();
			if (HasMoreData())
			{
				ReadMpi(signedData1);
			}
			signedData2.l();
			if (HasMoreData())
			{
				ReadMpi(signedData2);
			}
		}

		/// <summary>
		/// Reads a two-byte total, then subpackets until that many bytes are used up; a total of 0
		/// yields no subpackets. Each subpacket is a size, a type byte and then size minus one body
		/// bytes.
		/// </summary>
		private void ReadSubpackets(ObjectList3 list)
		{
			EnsureAvailable(2);
			int length = ReadUnsignedInt(2);
			if (length > 0)
			{
				EnsureAvailable(length);
				int end = Position + length;
				while (Position < end)
				{
					// The size takes two bytes when the first is 192 to 223, four more bytes when
					// it is 255, and is the byte itself otherwise. For example, 200 then 10 gives
					// ((200-192)<<8)+10+192 = 2250.
					int size = GetEncoded()[Position++] & 0xFF;
					if (size >= 192 && size <= 223)
					{
						CheckSubpacketBound(1, end);
						size = ((size - 192 << 8) + (GetEncoded()[Position++] & 0xFF) + 192);
					}
					else if (size == 255)
					{
						CheckSubpacketBound(4, end);
						size = OpenPgpUtil.ReadBigEndianInt(GetEncoded(), Position, 4);
						Position += 4;
					}
					// The size counts the type byte, so it must be at least 1 and must fit before
					// end.
					CheckSubpacketBound(size, end);
					// The low seven bits are the tag and bit 7 marks the subpacket critical, so
					// 0x82 becomes tag 2, critical.
					byte type = GetEncoded()[Position++];
					ContainedPacket subpacket = CreateSubpacket(type & 0x7F, OpenPgpUtil.IsBitSet(type, 7));
					size--;
					subpacket.AppendBody(StringUtil2.a(GetEncoded(), Position, size), size);
					Position += size;
					list.Add(subpacket);
				}
			}
		}

		/// <summary>
		/// Throws EdiException 105 unless 1 &lt;= count &lt;= end - Position, so no read crosses
		/// the declared subpacket area and a zero count fails.
		/// </summary>
		private void CheckSubpacketBound(int count, int end)
		{
			if (count < 1 || count > end - Position)
			{
				throw new EdiException(105, "Unexpected data.");
			}
		}

		/// <summary>
		/// Each subpacket must report IsSubpacket(), or EdiException 106 is thrown. Each entry is
		/// written as size, type byte (with 0x80 when critical) and body, and the whole area is
		/// preceded by a two-byte count. A null list is handled like an empty one.
		/// </summary>
		private static void WriteSubpackets(ByteBuffer2 buffer, ObjectList3 list)
		{
			ByteBuffer2 output = new ByteBuffer2();
			ByteBuffer2 body = new ByteBuffer2();
			for (int i = 0; list != null && i < list.Count; i++)
			{
				ContainedPacket subpacket = (ContainedPacket)list[i];
				if (!subpacket.IsSubpacket())
				{
					throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
				}
				body.a(subpacket.GetEncoded(), subpacket.GetEncodedLength());
				// The size counts the type byte, the inverse of size-- in ReadSubpackets. Values
				// 192 to 8383 take two bytes, so 2250 becomes 2058 and is written as 200 and 10.
				// 8383 is the largest two-byte value, ((223-192)<<8)+255+192; anything above it
				// uses 255 plus four bytes.
				int num = body.k() + 1;
				if (num > 8383)
				{
					output.g(byte.MaxValue);
					OpenPgpUtil.AppendLongValue(output, num, 4);
				}
				else if (num >= 192)
				{
					num -= 192;
					output.g((byte)((num >> 8) + 192));
					output.g((byte)(num & 0xFF));
				}
				else
				{
					output.g((byte)(num & 0xFF));
				}
				byte type = (byte)(subpacket.GetTag() & 0xFF);
				if (subpacket.IsCritical())
				{
					type = (byte)(type | 0x80u);
				}
				output.g(type);
				output.n(body.M(), body.k());
			}
			ContainedPacket.WriteUnsignedInt(buffer, output.k(), 2);
			buffer.n(output.M(), output.k());
		}

		/// <summary>
		/// Maps a subpacket tag to its class. A critical argument marks known and unknown tags
		/// alike as critical.
		/// </summary>
		private static ContainedPacket CreateSubpacket(int tag, bool critical)
		{
			ContainedPacket packet = null;
			switch (tag)
			{
			case 2:
				packet = new SignatureCreationTimePacket();
				break;
			case 3:
				packet = new SignatureExpirationTimePacket();
				break;
			case 4:
				packet = new ExportablePacket();
				break;
			case 5:
				packet = new TrustPacket2();
				break;
			case 6:
				packet = new RevocablePacket();
				break;
			case 7:
				packet = new ReservedPacket();
				break;
			case 9:
				packet = new KeyExpirationTimePacket();
				break;
			case 10:
				packet = new PlaceholderPacket();
				break;
			case 11:
				packet = new PreferredSymmetricAlgorithmsPacket();
				break;
			case 12:
				packet = new FingerprintPacket();
				break;
			case 16:
				packet = new IssuerKeyIdPacket();
				break;
			case 20:
				packet = new NotationDataPacket();
				break;
			case 21:
				packet = new PreferredHashAlgorithmsPacket();
				break;
			case 22:
				packet = new PreferredCompressionAlgorithmsPacket();
				break;
			case 23:
				packet = new KeyServerPreferencesPacket();
				break;
			case 24:
				packet = new PolicyUriPacket();
				break;
			case 25:
				packet = new PrimaryUserIdPacket();
				break;
			case 26:
				packet = new TrustSignaturePacket();
				break;
			case 27:
				packet = new KeyFlagsPacket();
				break;
			case 28:
				packet = new SignerUserIdPacket();
				break;
			case 29:
				packet = new RevocationReasonPacket();
				break;
			case 30:
				packet = new FeaturesPacket();
				break;
			case 31:
				packet = new HashDigestPacket();
				break;
			case 32:
				packet = new EmbeddedSignaturePacket();
				break;
			case 33:
				packet = new IssuerFingerprintPacket();
				break;
			// Tags 0, 1, 8, 13 to 15, 17 to 19 and above 33 land here as a plain ContainedPacket
			// carrying the raw tag.
			default:
				packet = new ContainedPacket();
				packet.SetSubpacketTag(tag, critical);
				break;
			}
			if (critical)
			{
				packet.SetSubpacketTag(tag, true);
			}
			return packet;
		}

		/// <summary>
		/// Appends to DescriptionBuffer after base.ToString(). Version 4 lists both subpacket
		/// areas, version 3 shows the creation time and issuer key ID, and each MPI appears only
		/// when its count is above zero.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\tVersion: ");
			DescriptionBuffer.R(GetVersion());
			DescriptionBuffer.x("\r\n\tSignature Type: ");
			DescriptionBuffer.R(MarkNeedsDecoding());
			DescriptionBuffer.x(", ");
			DescriptionBuffer.x(OpenPgpUtil.DescribeSignatureType(MarkNeedsDecoding()));
			DescriptionBuffer.x("\r\n\tPublic-key Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
			DescriptionBuffer.x("\r\n\tHash Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetHashAlgorithmName(GetTag()));
			if (GetVersion() == 4)
			{
				ContainedPacket.WriteSubpacketList("Hashed Subpacket", GetHashedSubpackets(), DescriptionBuffer);
				ContainedPacket.WriteSubpacketList("Unhashed Subpacket", GetUnhashedSubpackets(), DescriptionBuffer);
			}
			else if (GetVersion() == 3)
			{
				DescriptionBuffer.x("\r\n\tCreation Time: ");
				OpenPgpUtil.AppendFormattedDate(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", DescriptionBuffer);
				DescriptionBuffer.x("\r\n\tIssuer KeyId: ");
				OpenPgpUtil.AppendChecksumBytes(NeedsEncoding(), 8, DescriptionBuffer);
			}
			DescriptionBuffer.x("\r\n\tLeft 16 bits Hash: ");
			OpenPgpUtil.AppendChecksumBytes(GetLeftHashBits(), IsSubpacket(), DescriptionBuffer);
			if (MarkClean() > 0)
			{
				DescriptionBuffer.x("\r\n\tSigned Data1: ");
				OpenPgpUtil.AppendChecksumBytes(GetSignedData1(), MarkClean(), DescriptionBuffer);
			}
			if (IsCritical() > 0)
			{
				DescriptionBuffer.x("\r\n\tSigned Data2: ");
				OpenPgpUtil.AppendChecksumBytes(GetSignedData2(), IsCritical(), DescriptionBuffer);
			}
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Generic subpacket whose valueType picks one accessor: 1 string, 2 timestamp, 3 key ID, 4 raw
	/// bytes, 5 bool, 6 four-byte unsigned. Every accessor calls CheckValueType first, so GetBytes
	/// on a type-6 KeyExpirationTimePacket throws EdiException 111.
	/// </summary>
	internal class ScalarPacket : ContainedPacket
	{
		private int valueType;

		/// <summary>
		/// Number of tabs ToString writes before the value; the subclasses below set it to 3.
		/// </summary>
		protected internal int indentLevel;

		private ByteBuffer2 text = new ByteBuffer2();

		public ScalarPacket()
		{
			valueType = 0;
			indentLevel = 1;
		}

		/// <summary>
		/// Uses SetTag, whereas Configure uses SetSubpacketTag with a critical flag.
		/// </summary>
		public void InitializeScalar(int tag, int type)
		{
			SetTag(tag);
			valueType = type;
		}

		public void Configure(int tag, int type, bool critical)
		{
			SetSubpacketTag(tag, critical);
			valueType = type;
		}

		/// <summary>
		/// Type 1 only: returns the whole body as a string, built in text through
		/// OpenPgpUtil.AppendSubArray.
		/// </summary>
		public string IsCritical()
		{
			CheckValueType(1);
			text.l();
			OpenPgpUtil.AppendSubArray(text, GetEncoded(), 0, base.GetEncodedLength());
			return text.f();
		}

		/// <summary>
		/// Calls ResetPosition first so repeated calls read from the start. An empty body yields
		/// the current Unix timestamp instead of failing.
		/// </summary>
		public long GetTime()
		{
			CheckValueType(2);
			ResetPosition();
			if (!HasMoreData())
			{
				return OpenPgpUtil.GetUnixTimestamp();
			}
			return ReadTimestampMillis();
		}

		/// <summary>
		/// Type 2 only: the timestamp goes through a temporary buffer with WriteTimestamp, then is
		/// appended as the body.
		/// </summary>
		public void SetTime(long time)
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			CheckValueType(2);
			ContainedPacket.WriteTimestamp(buffer, time);
			base.AppendBody(buffer.M(), buffer.k());
			MarkClean();
		}

		/// <summary>
		/// Type 6 only: reads four bytes from the start as an unsigned value.
		/// </summary>
		public uint ClearBody()
		{
			CheckValueType(6);
			ResetPosition();
			return (uint)ReadUnsignedInt(4);
		}

		/// <summary>
		/// GetKeyId and GetBytes return GetEncoded() directly, for types 3 and 4 respectively.
		/// </summary>
		public byte[] GetKeyId()
		{
			CheckValueType(3);
			return GetEncoded();
		}

		public void SetKeyId(byte[] keyId, int length)
		{
			CheckValueType(3);
			base.AppendBody(keyId, length);
			MarkClean();
		}

		public byte[] GetBytes()
		{
			CheckValueType(4);
			return GetEncoded();
		}

		public int GetLength()
		{
			CheckValueType(4);
			return base.GetEncodedLength();
		}

		public void AppendBody(byte[] data, int length)
		{
			CheckValueType(4);
			base.AppendBody(data, length);
			MarkClean();
		}

		/// <summary>
		/// Type 5: true when the first body byte is nonzero, false for an empty body.
		/// </summary>
		public bool GetEncodedLength()
		{
			CheckValueType(5);
			if (base.GetEncodedLength() >= 1)
			{
				return GetEncoded()[0] > 0;
			}
			return false;
		}

		private void CheckValueType(int type)
		{
			if (type != valueType)
			{
				throw new EdiException(111, "The value type is not match.");
			}
		}

		/// <summary>
		/// Writes indentLevel tabs, then the value through the accessor that matches valueType; an
		/// unknown type prints a marker instead.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n");
			int tabs = indentLevel;
			while (tabs-- > 0)
			{
				DescriptionBuffer.V('\t');
			}
			switch (valueType)
			{
			case 1:
				DescriptionBuffer.x("String: ");
				DescriptionBuffer.x(IsCritical());
				break;
			case 2:
				DescriptionBuffer.x("Time: ");
				OpenPgpUtil.AppendFormattedDate(GetTime(), "dd-MMM-yyyy HH:mm:ss", DescriptionBuffer);
				break;
			case 6:
				DescriptionBuffer.x("Time(seconds): ");
				DescriptionBuffer.o((long)ClearBody());
				break;
			case 3:
				DescriptionBuffer.x("KeyId: ");
				OpenPgpUtil.AppendChecksumBytes(GetKeyId(), 8, DescriptionBuffer);
				break;
			case 4:
				DescriptionBuffer.x("Bytes: ");
				OpenPgpUtil.AppendChecksumBytes(GetBytes(), GetLength(), DescriptionBuffer);
				break;
			case 5:
				DescriptionBuffer.x("Bool: ");
				DescriptionBuffer.x(GetEncodedLength() ? "True" : "False");
				break;
			default:
				DescriptionBuffer.x("Unknown value type!!!");
				break;
			}
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 5 with two one-byte fields, level then amount, each returned after decoding.
	/// </summary>
	internal sealed class TrustPacket2 : ContainedPacket
	{
		private int level;

		private int amount;

		public TrustPacket2()
		{
			SetSubpacketTag(5, false);
			level = 0;
			amount = 0;
		}

		public int IsNewFormat()
		{
			EnsureDecoded();
			return level;
		}

		public int MarkClean()
		{
			EnsureDecoded();
			return amount;
		}

		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			ContainedPacket.WriteUnsignedInt(buffer, level, 1);
			ContainedPacket.WriteUnsignedInt(buffer, amount, 1);
		}

		protected internal override void DecodeBody()
		{
			level = ReadUnsignedInt(1);
			amount = ReadUnsignedInt(1);
		}

		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\t\t\tLevel: ");
			DescriptionBuffer.R(IsNewFormat());
			DescriptionBuffer.x("\r\n\t\t\tAmount: ");
			DescriptionBuffer.R(MarkClean());
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 12: a class byte, a public-key algorithm byte and a fingerprint, which DecodeBody
	/// reads as exactly 20 raw bytes.
	/// </summary>
	internal sealed class FingerprintPacket : ContainedPacket
	{
		private int signatureClass;

		private int publicKeyAlgorithm;

		private ByteBuffer2 fingerprint = new ByteBuffer2();

		public FingerprintPacket()
		{
			SetSubpacketTag(12, false);
			signatureClass = 0;
			publicKeyAlgorithm = 0;
		}

		public int IsSubpacket()
		{
			EnsureDecoded();
			return signatureClass;
		}

		public int GetPublicKeyAlgorithm()
		{
			EnsureDecoded();
			return publicKeyAlgorithm;
		}

		public byte[] GetTag()
		{
			EnsureDecoded();
			return fingerprint.M();
		}

		public int IsNewFormat()
		{
			EnsureDecoded();
			return fingerprint.k();
		}

		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			ContainedPacket.WriteUnsignedInt(buffer, signatureClass, 1);
			ContainedPacket.WriteUnsignedInt(buffer, publicKeyAlgorithm, 1);
			buffer.n(fingerprint.M(), fingerprint.k());
		}

		protected internal override void DecodeBody()
		{
			signatureClass = ReadUnsignedInt(1);
			publicKeyAlgorithm = ReadUnsignedInt(1);
			fingerprint.l();
			ReadRawBytes(fingerprint, 20);
		}

		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\t\t\tClass: ");
			DescriptionBuffer.R(IsSubpacket());
			DescriptionBuffer.x("\r\n\t\t\tPublic-key Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
			DescriptionBuffer.x("\r\n\t\t\tFingerprint: ");
			OpenPgpUtil.AppendChecksumBytes(GetTag(), IsNewFormat(), DescriptionBuffer);
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 20: four-byte flags, two-byte name and value lengths, then the name and the value.
	/// </summary>
	internal sealed class NotationDataPacket : ContainedPacket
	{
		private int flags;

		private ByteBuffer2 notationName = new ByteBuffer2();

		private ByteBuffer2 notationValue = new ByteBuffer2();

		public NotationDataPacket()
		{
			SetSubpacketTag(20, false);
			flags = 0;
		}

		public int IsNewFormat()
		{
			EnsureDecoded();
			return flags;
		}

		public string GetTag()
		{
			EnsureDecoded();
			return notationName.f();
		}

		public string IsCritical()
		{
			EnsureDecoded();
			return notationValue.f();
		}

		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			// Name and value are encoded into their own buffers first so their lengths can be
			// written ahead of them.
			ByteBuffer2 nameBytes = new ByteBuffer2();
			ByteBuffer2 valueBytes = new ByteBuffer2();
			ContainedPacket.WriteString(nameBytes, notationName.f());
			ContainedPacket.WriteString(valueBytes, notationValue.f());
			ContainedPacket.WriteUnsignedInt(buffer, flags, 4);
			ContainedPacket.WriteUnsignedInt(buffer, nameBytes.k(), 2);
			ContainedPacket.WriteUnsignedInt(buffer, valueBytes.k(), 2);
			buffer.n(nameBytes.M(), nameBytes.k());
			buffer.n(valueBytes.M(), valueBytes.k());
		}

		protected internal override void DecodeBody()
		{
			flags = ReadUnsignedInt(4);
			int nameLength = ReadUnsignedInt(2);
			int valueLength = ReadUnsignedInt(2);
			notationName.l();
			ReadBodyBytes(notationName, nameLength);
			notationValue.l();
			ReadBodyBytes(notationValue, valueLength);
		}

		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\t\t\tFlags: ");
			DescriptionBuffer.R(IsNewFormat());
			DescriptionBuffer.x("\r\n\t\t\tName: ");
			DescriptionBuffer.x(GetTag());
			DescriptionBuffer.x("\r\n\t\t\tValue: ");
			DescriptionBuffer.x(IsCritical());
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 29: a one-byte code followed by the reason string with no length prefix, which
	/// DecodeBody reads with a length argument of -1.
	/// </summary>
	internal sealed class RevocationReasonPacket : ContainedPacket
	{
		private int code;

		private ByteBuffer2 reason = new ByteBuffer2();

		public RevocationReasonPacket()
		{
			SetSubpacketTag(29, false);
			code = 0;
		}

		public int ClearBody()
		{
			EnsureDecoded();
			return code;
		}

		public string GetReason()
		{
			EnsureDecoded();
			return reason.f();
		}

		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			ContainedPacket.WriteUnsignedInt(buffer, code, 1);
			ContainedPacket.WriteString(buffer, reason.f());
		}

		protected internal override void DecodeBody()
		{
			code = ReadUnsignedInt(1);
			reason.l();
			ReadBodyBytes(reason, -1);
		}

		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\t\t\tCode: ");
			DescriptionBuffer.R(ClearBody());
			DescriptionBuffer.x("\r\n\t\t\tReason: ");
			DescriptionBuffer.x(GetReason());
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 31: a key algorithm byte, a hash algorithm byte, then hash bytes read with a
	/// length argument of -1.
	/// </summary>
	internal sealed class HashDigestPacket : ContainedPacket
	{
		private int keyAlgorithm;

		private int hashAlgorithm;

		private ByteBuffer2 hash = new ByteBuffer2();

		public HashDigestPacket()
		{
			SetSubpacketTag(31, false);
			keyAlgorithm = 0;
			hashAlgorithm = 0;
		}

		public int GetEncoded()
		{
			EnsureDecoded();
			return keyAlgorithm;
		}

		public int GetHashAlgorithm()
		{
			EnsureDecoded();
			return hashAlgorithm;
		}

		public byte[] GetHash()
		{
			EnsureDecoded();
			return hash.M();
		}

		public int MarkDirty()
		{
			EnsureDecoded();
			return hash.k();
		}

		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			ContainedPacket.WriteUnsignedInt(buffer, keyAlgorithm, 1);
			ContainedPacket.WriteUnsignedInt(buffer, hashAlgorithm, 1);
			buffer.n(hash.M(), hash.k());
		}

		protected internal override void DecodeBody()
		{
			keyAlgorithm = ReadUnsignedInt(1);
			hashAlgorithm = ReadUnsignedInt(1);
			hash.l();
			ReadRawBytes(hash, -1);
		}

		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\t\t\tPublic-key Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetEncoded()));
			DescriptionBuffer.x("\r\n\t\t\tHash Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetHashAlgorithmName(GetHashAlgorithm()));
			DescriptionBuffer.x("\r\n\t\t\tHash: ");
			OpenPgpUtil.AppendChecksumBytes(GetHash(), MarkDirty(), DescriptionBuffer);
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 33, configured as value type 4 but overriding encoding and decoding with a version
	/// byte, masked to eight bits, followed by the fingerprint.
	/// </summary>
	internal sealed class IssuerFingerprintPacket : ScalarPacket
	{
		private int version;

		private ByteBuffer2 fingerprint = new ByteBuffer2();

		public IssuerFingerprintPacket()
		{
			Configure(33, 4, false);
			version = 4;
			indentLevel = 3;
		}

		public byte[] ClearBody()
		{
			return fingerprint.M();
		}

		public int GetFingerprintLength()
		{
			return fingerprint.k();
		}

		protected internal override void EncodeBody(ByteBuffer2 buffer)
		{
			buffer.V((char)(version & 0xFF));
			buffer.n(fingerprint.M(), fingerprint.k());
		}

		protected internal override void DecodeBody()
		{
			version = ReadUnsignedInt(1);
			fingerprint.l();
			ReadRawBytes(fingerprint, -1);
		}

		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\t\t\tVersion: ");
			DescriptionBuffer.R(version);
			DescriptionBuffer.x("\r\n\t\t\tIssuer Fingerprint: ");
			OpenPgpUtil.AppendChecksumBytes(ClearBody(), GetFingerprintLength(), DescriptionBuffer);
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 11 stored as raw bytes; ToString adds the symmetric algorithm name for each byte
	/// after the base output.
	/// </summary>
	internal sealed class PreferredSymmetricAlgorithmsPacket : ScalarPacket
	{
		public PreferredSymmetricAlgorithmsPacket()
		{
			Configure(11, 4, false);
			indentLevel = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = GetBytes();
			for (int i = 0; i < GetLength(); i++)
			{
				DescriptionBuffer.x(", ");
				DescriptionBuffer.x(OpenPgpUtil.GetSymmetricAlgorithmName(algorithms[i]));
			}
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 21 stored as raw bytes, printed with one hash algorithm name per byte.
	/// </summary>
	internal sealed class PreferredHashAlgorithmsPacket : ScalarPacket
	{
		public PreferredHashAlgorithmsPacket()
		{
			Configure(21, 4, false);
			indentLevel = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = GetBytes();
			for (int i = 0; i < GetLength(); i++)
			{
				DescriptionBuffer.x(", ");
				DescriptionBuffer.x(OpenPgpUtil.GetHashAlgorithmName(algorithms[i]));
			}
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Subpacket 22 stored as raw bytes, printed with one compression algorithm name per byte.
	/// </summary>
	internal sealed class PreferredCompressionAlgorithmsPacket : ScalarPacket
	{
		public PreferredCompressionAlgorithmsPacket()
		{
			Configure(22, 4, false);
			indentLevel = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = GetBytes();
			for (int i = 0; i < GetLength(); i++)
			{
				DescriptionBuffer.x(", ");
				DescriptionBuffer.x(OpenPgpUtil.GetCompressionAlgorithmName(algorithms[i]));
			}
			return DescriptionBuffer.f();
		}
	}

	/// <summary>
	/// Value type 2, so GetTime and SetTime apply; GetCreationTime and AddDefaultSubpackets use it.
	/// </summary>
	internal sealed class SignatureCreationTimePacket : ScalarPacket
	{
		public SignatureCreationTimePacket()
		{
			Configure(2, 2, false);
			indentLevel = 3;
		}
	}

	/// <summary>
	/// Value type 6, a four-byte value read through ClearBody.
	/// </summary>
	internal sealed class SignatureExpirationTimePacket : ScalarPacket
	{
		public SignatureExpirationTimePacket()
		{
			Configure(3, 6, false);
			indentLevel = 3;
		}
	}

	/// <summary>
	/// Value type 5, a bool taken from the first byte.
	/// </summary>
	internal sealed class ExportablePacket : ScalarPacket
	{
		public ExportablePacket()
		{
			Configure(4, 5, false);
			indentLevel = 3;
		}
	}

	internal sealed class RevocablePacket : ScalarPacket
	{
		public RevocablePacket()
		{
			Configure(6, 1, false);
			indentLevel = 3;
		}
	}

	internal sealed class ReservedPacket : ScalarPacket
	{
		public ReservedPacket()
		{
			Configure(7, 5, false);
			indentLevel = 3;
		}
	}

	/// <summary>
	/// Value type 6; GetKeyExpirationTime reads it through ClearBody.
	/// </summary>
	internal sealed class KeyExpirationTimePacket : ScalarPacket
	{
		public KeyExpirationTimePacket()
		{
			Configure(9, 6, false);
			indentLevel = 3;
		}
	}

	internal sealed class PlaceholderPacket : ScalarPacket
	{
		public PlaceholderPacket()
		{
			Configure(10, 4, false);
			indentLevel = 3;
		}
	}

	internal sealed class EmbeddedSignaturePacket : ScalarPacket
	{
		public EmbeddedSignaturePacket()
		{
			Configure(32, 4, false);
			indentLevel = 3;
		}
	}

	/// <summary>
	/// Value type 3, so SetKeyId and GetKeyId apply; AddTrailer and NeedsEncoding use it.
	/// </summary>
	internal sealed class IssuerKeyIdPacket : ScalarPacket
	{
		public IssuerKeyIdPacket()
		{
			Configure(16, 3, false);
			indentLevel = 3;
		}
	}

	internal sealed class KeyServerPreferencesPacket : ScalarPacket
	{
		public KeyServerPreferencesPacket()
		{
			Configure(23, 4, false);
			indentLevel = 3;
		}
	}

	internal sealed class PolicyUriPacket : ScalarPacket
	{
		public PolicyUriPacket()
		{
			Configure(24, 1, false);
			indentLevel = 3;
		}
	}

	internal sealed class PrimaryUserIdPacket : ScalarPacket
	{
		public PrimaryUserIdPacket()
		{
			Configure(25, 5, false);
			indentLevel = 3;
		}
	}

	internal sealed class TrustSignaturePacket : ScalarPacket
	{
		public TrustSignaturePacket()
		{
			Configure(26, 1, false);
			indentLevel = 3;
		}
	}

	/// <summary>
	/// Value type 4; GetKeyFlags returns its first byte.
	/// </summary>
	internal sealed class KeyFlagsPacket : ScalarPacket
	{
		public KeyFlagsPacket()
		{
			Configure(27, 4, false);
			indentLevel = 3;
		}
	}

	internal sealed class SignerUserIdPacket : ScalarPacket
	{
		public SignerUserIdPacket()
		{
			Configure(28, 1, false);
			indentLevel = 3;
		}
	}

	/// <summary>
	/// Value type 4; AddDefaultSubpackets writes the byte 1 and GetFeatures reads the first byte.
	/// </summary>
	internal sealed class FeaturesPacket : ScalarPacket
	{
		public FeaturesPacket()
		{
			Configure(30, 4, false);
			indentLevel = 3;
		}
	}
}
