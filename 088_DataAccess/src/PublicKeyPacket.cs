/*
 * Holds a public key in the packet form with tag 6: version, creation time, validity days for old
 * versions, algorithm and that algorithm's key values. DecodeBody and EncodeBody convert between
 * body bytes and the fields, GetKeyParameters and SetKeyParameters convert between the fields and
 * key objects, and ComputeFingerprint and WriteKeyId derive identifiers from the encoded body or
 * the modulus. Getters decode through base.EnsureDecoded and setters call base.MarkDirty, because
 * several members hide base members and return key fields, so unqualified EnsureDecoded,
 * MarkDirty, GetEncoded or GetEncodedLength here reach those getters instead. The fingerprint is
 * cached until the base reports pending encoding.
 */
namespace DataAccess
{
	internal class PublicKeyPacket : ContainedPacket
	{
		private int version;
		private long creationTime;
		private int validDays;
		/// <summary>
		/// Public-key algorithm number; the switches in this class handle 1 to 3, 16, 17, 18, 19
		/// and 22.
		/// </summary>
		protected internal byte Algorithm;
		/// <summary>
		/// -1 until SetCurveId, SetKeyParameters or DecodeBody sets it; only the curve algorithms
		/// 18, 19 and 22 use it.
		/// </summary>
		protected internal int CurveId;
		/// <summary>
		/// Cached fingerprint; ComputeFingerprint fills it and reuses it while it is non-empty and
		/// base.NeedsEncoding() is false.
		/// </summary>
		private DigestState fingerPrint = new DigestState();
		protected internal ByteBuffer2 Modulus = new ByteBuffer2();
		protected internal ByteBuffer2 Exponent = new ByteBuffer2();
		protected internal ByteBuffer2 PrimeP = new ByteBuffer2();
		protected internal ByteBuffer2 PrimeQ = new ByteBuffer2();
		protected internal ByteBuffer2 Generator = new ByteBuffer2();
		protected internal ByteBuffer2 PublicValue = new ByteBuffer2();
		protected internal ByteBuffer2 EcPoint = new ByteBuffer2();
		/// <summary>
		/// Used only for algorithm 18: DecodeBody stores a count byte plus that many bytes and
		/// requires a total of 4, and EncodeBody writes them, or a fixed default when k() is not 4.
		/// </summary>
		protected internal ByteBuffer2 KdfParams = new ByteBuffer2();
		/// <summary>
		/// New keys default to tag 6, version 4, a creation time from GetUnixTimestamp, algorithm
		/// 1, zero validity days and no curve.
		/// </summary>
		public PublicKeyPacket()
		{
			SetTag(6);
			version = 4;
			creationTime = OpenPgpUtil.GetUnixTimestamp();
			Algorithm = 1;
			validDays = 0;
			CurveId = -1;
		}
		public new int IsCritical()
		{
			base.EnsureDecoded();
			return version;
		}
		/// <summary>
		/// Hides the base EnsureDecoded: it decodes through the base and returns the creation time,
		/// which ToString passes to the date formatter.
		/// </summary>
		public new long EnsureDecoded()
		{
			base.EnsureDecoded();
			return creationTime;
		}
		public int GetValidityDays()
		{
			base.EnsureDecoded();
			return validDays;
		}
		public byte GetAlgorithm()
		{
			base.EnsureDecoded();
			return Algorithm;
		}
		/// <summary>
		/// Marks dirty only when the value changes, through base.MarkDirty, since the unqualified
		/// name here is the hiding getter for PrimeP.
		/// </summary>
		public void SetAlgorithm(byte w)
		{
			if (Algorithm != w)
			{
				Algorithm = w;
				base.MarkDirty();
			}
		}
		public byte[] GetModulus()
		{
			base.EnsureDecoded();
			return Modulus.M();
		}
		/// <summary>
		/// Hides the base member and returns Modulus.k() after decoding; ComputeFingerprint and
		/// ToString use it as the modulus length.
		/// </summary>
		public new int MarkNeedsDecoding()
		{
			base.EnsureDecoded();
			return Modulus.k();
		}
		public void SetModulus(byte[] nBytes, int len)
		{
			Modulus.a(nBytes, len);
			base.MarkDirty();
		}
		/// <summary>
		/// Hides the base member and returns the exponent bytes, not a length; GetKeyParameters,
		/// ComputeFingerprint and ToString use it that way.
		/// </summary>
		public new byte[] GetEncodedLength()
		{
			base.EnsureDecoded();
			return Exponent.M();
		}
		public int GetExponentLength()
		{
			base.EnsureDecoded();
			return Exponent.k();
		}
		public void SetExponent(byte[] eBytes, int len)
		{
			Exponent.a(eBytes, len);
			base.MarkDirty();
		}
		/// <summary>
		/// Hides the base GetEncoded and returns PrimeP bytes; ComputeFingerprint hashes
		/// base.GetEncoded, not this.
		/// </summary>
		public new byte[] GetEncoded()
		{
			base.EnsureDecoded();
			return PrimeP.M();
		}
		/// <summary>
		/// Hides the base MarkDirty and returns PrimeP.k() without marking anything dirty.
		/// </summary>
		public new int MarkDirty()
		{
			base.EnsureDecoded();
			return PrimeP.k();
		}
		public void SetPrimeP(byte[] pBytes, int len)
		{
			PrimeP.a(pBytes, len);
			base.MarkDirty();
		}
		public byte[] GetPrimeQ()
		{
			base.EnsureDecoded();
			return PrimeQ.M();
		}
		/// <summary>
		/// Hides the base member and returns PrimeQ.k() after decoding.
		/// </summary>
		public new int MarkClean()
		{
			base.EnsureDecoded();
			return PrimeQ.k();
		}
		public void SetPrimeQ(byte[] qBytes, int len)
		{
			PrimeQ.a(qBytes, len);
			base.MarkDirty();
		}
		public byte[] GetGenerator()
		{
			base.EnsureDecoded();
			return Generator.M();
		}
		public int GetGeneratorLength()
		{
			base.EnsureDecoded();
			return Generator.k();
		}
		public void SetGenerator(byte[] gBytes, int len)
		{
			Generator.a(gBytes, len);
			base.MarkDirty();
		}
		public byte[] GetPublicValue()
		{
			base.EnsureDecoded();
			return PublicValue.M();
		}
		/// <summary>
		/// Hides the base member and returns PublicValue.k(); ComputeFingerprint calls
		/// base.NeedsEncoding instead.
		/// </summary>
		public new int NeedsEncoding()
		{
			base.EnsureDecoded();
			return PublicValue.k();
		}
		public void SetPublicValue(byte[] yBytes, int len)
		{
			PublicValue.a(yBytes, len);
			base.MarkDirty();
		}
		public int GetCurveId()
		{
			base.EnsureDecoded();
			return CurveId;
		}
		/// <summary>
		/// Marks dirty on every call, even when the id is unchanged.
		/// </summary>
		public void SetCurveId(int curveOID)
		{
			CurveId = curveOID;
			base.MarkDirty();
		}
		public byte[] GetEcPoint()
		{
			base.EnsureDecoded();
			return EcPoint.M();
		}
		public int GetEcPointLength()
		{
			base.EnsureDecoded();
			return EcPoint.k();
		}
		public void SetEcPoint(byte[] pointBytes, int len)
		{
			EcPoint.a(pointBytes, len);
			base.MarkDirty();
		}
		public byte[] GetKdfParams()
		{
			base.EnsureDecoded();
			return KdfParams.M();
		}
		public int GetKdfParamsLength()
		{
			base.EnsureDecoded();
			return KdfParams.k();
		}
		/// <summary>
		/// Body length from the base; virtual so a subclass can change the length that
		/// ComputeFingerprint and CopyFrom use.
		/// </summary>
		public virtual int GetBodyLength()
		{
			return base.GetEncodedLength();
		}
		/// <summary>
		/// Turns the decoded fields into a key object: RSAParameters for 1 to 3, DSAParameters for
		/// 17, ElGamalKey for 16 (109 when EmptyBytes.hmp is set), SshKeyBlob for 18, 19 and 22.
		/// Unsupported versions throw 108 and other algorithms 109.
		/// </summary>
		public object GetKeyParameters()
		{
			ValidateVersion(IsCritical());
			switch (GetAlgorithm())
			{
				case 1:
				case 2:
				case 3:
					return new System.Security.Cryptography.RSAParameters
					{
						Modulus = GetModulus(),
						Exponent = GetEncodedLength()
					};
				case 17:
					return new System.Security.Cryptography.DSAParameters
					{
						Y = GetPublicValue(),
						P = GetEncoded(),
						G = GetGenerator(),
						Q = GetPrimeQ()
					};
				case 16:
					if (EmptyBytes.hmp)
					{
						throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
					}
					return new ElGamalKey
					{
						B = GetEncoded(),
						C = GetGenerator(),
						k = GetPublicValue()
					};
				case 18:
				case 19:
				case 22:
				{
					SshKeyBlob ecKey = new SshKeyBlob();
					ecKey.bmw = GetCurveId();
					// When Cy() is true the stored point carries a prefix that is stripped into
					// bmu; otherwise the point bytes go to n().
					if (ecKey.Cy())
					{
						ecKey.bmu = OpenPgpUtil.StripEdPointPrefix(GetEcPoint());
					}
					else
					{
						ecKey.n(GetEcPoint());
					}
					return ecKey;
				}
				default:
				{
					ByteBuffer2 byteMemory = new ByteBuffer2();
					byteMemory.M("Unsupport public-key algorithms: ");
					byteMemory.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
					throw new EdiException(109, byteMemory.f());
				}
			}
		}
		/// <summary>
		/// Reverse of GetKeyParameters: stores the object's values and sets the matching algorithm,
		/// which is 1 for every RSAParameters. Any other object type throws 109 naming the current
		/// algorithm, not the argument.
		/// </summary>
		public virtual void SetKeyParameters(object keyParameters)
		{
			if (keyParameters is System.Security.Cryptography.RSAParameters)
			{
				System.Security.Cryptography.RSAParameters rsa = (System.Security.Cryptography.RSAParameters)keyParameters;
				// Drops leading zero bytes one at a time, so a 257-byte modulus starting with 0
				// becomes 256 bytes. rsa is an unboxed copy of the struct, so the caller's value
				// keeps its own array.
				while (rsa.Modulus[0] == 0)
				{
					byte[] trimmed = new byte[rsa.Modulus.Length - 1];
					DictionaryUtil.C(rsa.Modulus, 1, trimmed, 0, trimmed.Length);
					rsa.Modulus = trimmed;
				}
				SetModulus(rsa.Modulus, rsa.Modulus.Length);
				SetExponent(rsa.Exponent, rsa.Exponent.Length);
				SetAlgorithm(1);
				return;
			}
			if (keyParameters is System.Security.Cryptography.DSAParameters)
			{
				System.Security.Cryptography.DSAParameters dsa = (System.Security.Cryptography.DSAParameters)keyParameters;
				SetPublicValue(dsa.Y, dsa.Y.Length);
				SetPrimeP(dsa.P, dsa.P.Length);
				SetGenerator(dsa.G, dsa.G.Length);
				SetPrimeQ(dsa.Q, dsa.Q.Length);
				SetAlgorithm(17);
				return;
			}
			if (keyParameters is ElGamalKey)
			{
				if (EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elGamal = (ElGamalKey)keyParameters;
				SetPrimeP(elGamal.B, elGamal.B.Length);
				SetGenerator(elGamal.C, elGamal.C.Length);
				SetPublicValue(elGamal.k, elGamal.k.Length);
				SetAlgorithm(16);
				return;
			}
			if (keyParameters is SshKeyBlob)
			{
				SshKeyBlob ecKey = (SshKeyBlob)keyParameters;
				// Some curves store a prefixed point. Which algorithm is set depends on n(): 18
				// when it is true, 22 otherwise. This branch also sets the curve id.
				if (ecKey.CC() || ecKey.n())
				{
					SetCurveId(ecKey.bmw);
					byte[] point = OpenPgpUtil.AddEdPointPrefix(ecKey.bmu);
					SetEcPoint(point, point.Length);
					SetAlgorithm(ecKey.n() ? (byte)18 : (byte)22);
					return;
				}
				SetCurveId(ecKey.bmw);
				byte[] encoded = ecKey.R(false);
				SetEcPoint(encoded, encoded.Length);
				SetAlgorithm(19);
				return;
			}
			ByteBuffer2 byteMemory = new ByteBuffer2();
			byteMemory.M("Unsupport public-key algorithms: ");
			byteMemory.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
			throw new EdiException(109, byteMemory.f());
		}
		/// <summary>
		/// Appends an eight-byte key id to keyid. Version 4 computes the fingerprint and takes 8
		/// bytes after qR(k() - 8), e.g. qR(12) when k() is 20; versions 2 and 3 copy 8 bytes of
		/// the modulus from qx(k() - 8), e.g. qx(248) when k() is 256.
		/// </summary>
		public void WriteKeyId(ByteBuffer2 keyid)
		{
			ValidateVersion(IsCritical());
			ByteBuffer2 byteMemory = new ByteBuffer2();
			if (IsCritical() == 4)
			{
				ComputeFingerprint(byteMemory);
				byteMemory.qR(byteMemory.k() - 8);
				keyid.n(byteMemory.M(), 8);
				return;
			}
			base.EnsureDecoded();
			keyid.n(Modulus.qx(Modulus.k() - 8), 8);
		}
		/// <summary>
		/// The file name is the encoded key parameters plus .key, combined with directory into
		/// path.
		/// </summary>
		public void SaveKeyToFile(string directory, ByteBuffer2 path)
		{
			ByteBuffer2 name = new ByteBuffer2();
			EncodeKeyParameters(name);
			name.x(".key");
			OpenPgpUtil.CombinePathParts(directory, name.f(), path);
		}
		public void EncodeKeyParameters(ByteBuffer2 b)
		{
			KeyParameterEncoder.b(GetKeyParameters(), b);
		}
		/// <summary>
		/// Appends the fingerprint to b, computing it when the cache is empty or
		/// base.NeedsEncoding() is true. Version 4 hashes the byte 153, a two-byte body length and
		/// the encoded body with hash id 2; versions 2 and 3 hash modulus then exponent bytes with
		/// hash id 1. A CryptographicException is rethrown as EdiException.
		/// </summary>
		public void ComputeFingerprint(ByteBuffer2 b)
		{
			ValidateVersion(IsCritical());
			if (fingerPrint.R() <= 0 || base.NeedsEncoding())
			{
				ByteBuffer2 byteMemory = new ByteBuffer2();
				if (IsCritical() == 4)
				{
					byteMemory.g((byte)153);
					ContainedPacket.WriteUnsignedInt(byteMemory, GetBodyLength(), 2);
				}
				CryptoService hash = OpenPgpUtil.CreateHash((IsCritical() == 4) ? 2 : 1);
				try
				{
					if (IsCritical() == 4)
					{
						byteMemory.n(base.GetEncoded(), GetBodyLength());
					}
					else if (IsCritical() == 2 || IsCritical() == 3)
					{
						byteMemory.n(GetModulus(), MarkNeedsDecoding());
						byteMemory.n(GetEncodedLength(), GetExponentLength());
					}
					OpenPgpUtil.FinishHash(hash, byteMemory.M(), byteMemory.k());
					OpenPgpUtil.CopyResultToArray(hash, fingerPrint);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new EdiException(ex);
				}
			}
			b.n(fingerPrint.i(), fingerPrint.R());
		}
		private void ValidateVersion(int packetVersion)
		{
			if (packetVersion != 2 && packetVersion != 3 && packetVersion != 4)
			{
				ByteBuffer2 byteMemory = new ByteBuffer2();
				byteMemory.M("Do not support version ");
				byteMemory.R(packetVersion);
				byteMemory.x(" public key or public-subkey packet");
				throw new EdiException(108, byteMemory.f());
			}
		}
		/// <summary>
		/// Writes version, creation time, validity days (version 3 only, while DecodeBody reads
		/// them for 2 and 3), the algorithm byte, then the algorithm's values as MPIs in the order
		/// DecodeBody reads them. Curve algorithms write the length-prefixed OID and the point, and
		/// only 18 adds four KDF bytes. Unknown algorithms throw 109 after the header bytes are
		/// written.
		/// </summary>
		protected internal override void EncodeBody(ByteBuffer2 b)
		{
			ValidateVersion(version);
			ContainedPacket.WriteUnsignedInt(b, version, 1);
			ContainedPacket.WriteTimestamp(b, creationTime);
			if (version == 3)
			{
				ContainedPacket.WriteUnsignedInt(b, validDays, 2);
			}
			ContainedPacket.WriteUnsignedInt(b, Algorithm, 1);
			switch (Algorithm)
			{
				case 1:
				case 2:
				case 3:
					ContainedPacket.WriteMpi(b, Modulus.M(), Modulus.k());
					ContainedPacket.WriteMpi(b, Exponent.M(), Exponent.k());
					return;
				case 17:
					ContainedPacket.WriteMpi(b, PrimeP.M(), PrimeP.k());
					ContainedPacket.WriteMpi(b, PrimeQ.M(), PrimeQ.k());
					ContainedPacket.WriteMpi(b, Generator.M(), Generator.k());
					ContainedPacket.WriteMpi(b, PublicValue.M(), PublicValue.k());
					return;
				case 16:
					ContainedPacket.WriteMpi(b, PrimeP.M(), PrimeP.k());
					ContainedPacket.WriteMpi(b, Generator.M(), Generator.k());
					ContainedPacket.WriteMpi(b, PublicValue.M(), PublicValue.k());
					return;
				case 18:
				case 19:
				case 22:
				{
					byte[] data = OpenPgpUtil.GetEccOidBytes(GetCurveId());
					ContainedPacket.WriteLengthPrefixed(b, data);
					ContainedPacket.WriteMpi(b, EcPoint.M(), EcPoint.k());
					if (Algorithm != 18)
					{
						return;
					}
					// Decoded parameters total 4, so they are written as they are; otherwise a
					// fixed four-byte default is used.
					if (KdfParams.k() == 4)
					{
						b.n(KdfParams.M(), 4);
						return;
					}
					byte[] buf = new byte[]
					{
						3,
						1,
						8,
						9
					};
					b.n(buf, 4);
					return;
				}
				default:
				{
					ByteBuffer2 byteMemory = new ByteBuffer2();
					byteMemory.x("Unsupport public-key algorithms: ");
					byteMemory.x(OpenPgpUtil.GetPublicKeyAlgorithmName(Algorithm));
					throw new EdiException(109, byteMemory.f());
				}
			}
		}
		/// <summary>
		/// Reads the body in EncodeBody's order; an unsupported version throws 108, while an
		/// unknown algorithm returns after the algorithm byte with no key values read.
		/// </summary>
		protected internal override void DecodeBody()
		{
			version = ReadUnsignedInt(1);
			ValidateVersion(version);
			creationTime = ReadTimestampMillis();
			if (version == 2 || version == 3)
			{
				validDays = ReadUnsignedInt(2);
			}
			Algorithm = (byte)ReadUnsignedInt(1);
			switch (Algorithm)
			{
				case 1:
				case 2:
				case 3:
					Modulus.l();
					Exponent.l();
					ReadMpi(Modulus);
					ReadMpi(Exponent);
					return;
				case 17:
					PrimeP.l();
					PrimeQ.l();
					Generator.l();
					PublicValue.l();
					ReadMpi(PrimeP);
					ReadMpi(PrimeQ);
					ReadMpi(Generator);
					ReadMpi(PublicValue);
					return;
				case 16:
					PrimeP.l();
					Generator.l();
					PublicValue.l();
					ReadMpi(PrimeP);
					ReadMpi(Generator);
					ReadMpi(PublicValue);
					return;
				case 18:
				case 19:
				case 22:
				{
					ByteBuffer2 byteMemory = new ByteBuffer2();
					EcPoint.l();
					ReadLengthPrefixed(byteMemory);
					ReadMpi(EcPoint);
					CurveId = OpenPgpUtil.GetEccAlgorithmId(byteMemory.M());
					if (Algorithm == 18)
					{
						// The count byte is kept in KdfParams ahead of the bytes it counts, so
						// only a count of 3 reaches the required total of 4.
						int num = ReadUnsignedInt(1);
						KdfParams.l();
						KdfParams.V((char)num);
						ReadRawBytes(KdfParams, num);
						if (KdfParams.k() != 4)
						{
							throw new EdiException(145, "Invalid KDF parameters.");
						}
					}
					return;
				}
				default:
					return;
			}
		}
		/// <summary>
		/// Starts with key id and fingerprint, so it computes and caches the fingerprint, then adds
		/// version, creation date, validity days for versions 2 and 3, and the algorithm's values.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\tKeyId: ");
			ByteBuffer2 byteMemory = new ByteBuffer2();
			WriteKeyId(byteMemory);
			OpenPgpUtil.AppendChecksumBytes(byteMemory.M(), byteMemory.k(), DescriptionBuffer);
			DescriptionBuffer.x("\r\n\tFingerPrint: ");
			byteMemory.l();
			ComputeFingerprint(byteMemory);
			OpenPgpUtil.AppendChecksumBytes(byteMemory.M(), byteMemory.k(), DescriptionBuffer);
			DescriptionBuffer.x("\r\n\tVersion: ");
			DescriptionBuffer.R(IsCritical());
			DescriptionBuffer.x("\r\n\tCreated Time: ");
			OpenPgpUtil.AppendFormattedDate(EnsureDecoded(), "dd-MMM-yyyy HH:mm:ss", DescriptionBuffer);
			if (IsCritical() == 2 || IsCritical() == 3)
			{
				DescriptionBuffer.x("\r\n\tExpire Days: ");
				DescriptionBuffer.R(GetValidityDays());
			}
			DescriptionBuffer.x("\r\n\tAlgorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
			switch (GetAlgorithm())
			{
				case 1:
				case 2:
				case 3:
					DescriptionBuffer.x("\r\n\tn: ");
					OpenPgpUtil.AppendChecksumBytes(GetModulus(), MarkNeedsDecoding(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\te: ");
					OpenPgpUtil.AppendChecksumBytes(GetEncodedLength(), GetExponentLength(), DescriptionBuffer);
					break;
				case 17:
					DescriptionBuffer.x("\r\n\tp: ");
					OpenPgpUtil.AppendChecksumBytes(GetEncoded(), MarkDirty(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tq: ");
					OpenPgpUtil.AppendChecksumBytes(GetPrimeQ(), MarkClean(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tg: ");
					OpenPgpUtil.AppendChecksumBytes(GetGenerator(), GetGeneratorLength(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\ty: ");
					OpenPgpUtil.AppendChecksumBytes(GetPublicValue(), NeedsEncoding(), DescriptionBuffer);
					break;
				case 16:
					DescriptionBuffer.x("\r\n\tp: ");
					OpenPgpUtil.AppendChecksumBytes(GetEncoded(), MarkDirty(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\tg: ");
					OpenPgpUtil.AppendChecksumBytes(GetGenerator(), GetGeneratorLength(), DescriptionBuffer);
					DescriptionBuffer.x("\r\n\ty: ");
					OpenPgpUtil.AppendChecksumBytes(GetPublicValue(), NeedsEncoding(), DescriptionBuffer);
					break;
				case 18:
				case 19:
				case 22:
					DescriptionBuffer.x("\r\n\tCurve name: ");
					DescriptionBuffer.x(OpenPgpUtil.GetCurveName(GetCurveId()));
					DescriptionBuffer.x("\r\n\tEC point: ");
					OpenPgpUtil.AppendChecksumBytes(GetEcPoint(), GetEcPointLength(), DescriptionBuffer);
					break;
				default:
					DescriptionBuffer.x("\r\n\tUnsupported public-key algorithm!!!");
					break;
			}
			return DescriptionBuffer.f();
		}
		/// <summary>
		/// Copies every field from that, including the cached fingerprint. For tags 7 and 5 the
		/// base copy gets that.GetBodyLength(); for any other tag it gets -1.
		/// </summary>
		public void CopyFrom(PublicKeyPacket that)
		{
			if (that.GetTag() == 7 || that.GetTag() == 5)
			{
				base.CopyState(that, that.GetBodyLength());
			}
			else
			{
				base.CopyState(that, -1);
			}
			version = that.version;
			creationTime = that.creationTime;
			validDays = that.validDays;
			Algorithm = that.Algorithm;
			fingerPrint.Pu(that.fingerPrint);
			Modulus.ub(that.Modulus);
			Exponent.ub(that.Exponent);
			PrimeP.ub(that.PrimeP);
			PrimeQ.ub(that.PrimeQ);
			Generator.ub(that.Generator);
			PublicValue.ub(that.PublicValue);
			CurveId = that.CurveId;
			EcPoint.ub(that.EcPoint);
			KdfParams.ub(that.KdfParams);
		}
		/// <summary>
		/// Same field copy as CopyFrom, but the base state comes from base.CopyFrom with no tag
		/// check.
		/// </summary>
		public virtual void CopyAllFrom(PublicKeyPacket that)
		{
			base.CopyFrom(that);
			version = that.version;
			creationTime = that.creationTime;
			validDays = that.validDays;
			Algorithm = that.Algorithm;
			fingerPrint.Pu(that.fingerPrint);
			Modulus.ub(that.Modulus);
			Exponent.ub(that.Exponent);
			PrimeP.ub(that.PrimeP);
			PrimeQ.ub(that.PrimeQ);
			Generator.ub(that.Generator);
			PublicValue.ub(that.PublicValue);
			CurveId = that.CurveId;
			EcPoint.ub(that.EcPoint);
			KdfParams.ub(that.KdfParams);
		}
	}
}
