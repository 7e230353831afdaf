global using llH = DataAccess.AlgorithmIdentifier;

namespace DataAccess
{
	/// <summary>
	/// The receiver of a CMS content's bytes as the parser reads them, which no part declares: CmsDecryptor and
	/// MimeContentDecoder implement it with Write(data, offset, length) and hand themselves to their CertBundleBuilder.
	/// </summary>
	internal interface ContentSink
	{
		void Write(byte[] data, int offset, int length);
	}

	/// <summary>
	/// llH is the AlgorithmIdentifier (one type, a global using alias): CompressedData's compressionAlgorithm
	/// (EncodedContentStream sets its B.Y to the zlib OID and turns its parameters f off), EncryptedContentInfo's
	/// algorithm (PfxCertificateStore reads q.B.Y and q.f); B and f are its algorithmOid and parameterValue.
	/// </summary>
	internal partial class AlgorithmIdentifier
	{
		internal Asn1ObjectIdentifier B { get { return algorithmOid; } }

		internal Asn1Element f { get { return parameterValue; } }
	}

	/// <summary>
	/// The data content (id-data, 1.2.840.113549.1.7.1): an OCTET STRING whose bytes are Y (PfxCertificateStore decodes a PKCS#12
	/// authSafe's and safe contents' bytes from it; EncodedContentStream puts an empty one in its CompressedData).
	/// </summary>
	internal sealed class NullContent : Asn1OctetString
	{
	}

	/// <summary>
	/// A CMS ContentInfo (RFC 5652 3) and EncapsulatedContentInfo: the content type f and the [0] EXPLICIT content T,
	/// whose element follows the type: data (NullContent), encryptedData (VersionedSequence: version and
	/// EncryptedContentInfo, as PfxCertificateStore reads PKCS#12's encrypted safe contents), compressedData (TbsCertificate: version,
	/// compression algorithm and encapsulated content, as EncodedContentStream builds it), envelopedData (EnvelopedDataStructure,
	/// as the CMS decryptors read it) and authEnvelopedData (AuthenticatedEnvelope), any other type a generic element.
	/// Made with a ContentSink, it hands the data content's bytes to it once read (TbsCertificate passes its sink here).
	/// </summary>
	internal sealed partial class CertBundleBuilder : Asn1Element
	{
		internal Asn1ObjectIdentifier f = new Asn1ObjectIdentifier();
		internal Asn1ExplicitTag T = new Asn1ExplicitTag(160);
		private ContentSink sink;

		public CertBundleBuilder()
		{
			this.ExpectedTag = 48;
		}

		public CertBundleBuilder(ContentSink sink)
		{
			this.ExpectedTag = 48;
			this.sink = sink;
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.f.Encode(writer);
			this.T.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.f.DecodeFrom(octets, position);
			if (!this.f.Complete)
			{
				return position;
			}
			if (!this.T.Complete)
			{
				position = this.T.b(octets, position, this.T.A ?? this.CreateContent(this.f.Y));
				if (!this.T.Complete)
				{
					return position;
				}
				if (this.sink != null && this.T.A is NullContent data)
				{
					this.sink.Write(data.Y, 0, data.Y.Length);
				}
			}
			position = base.DecodeEndOfContents(octets, position);
			return position;
		}

		private Asn1Element CreateContent(string contentType)
		{
			switch (contentType)
			{
				case "1.2.840.113549.1.7.1":
					return new NullContent();
				case "1.2.840.113549.1.7.6":
					return new VersionedSequence();
				case "1.2.840.113549.1.7.3":
					return new EnvelopedDataStructure(this.sink);
				case "1.2.840.113549.1.9.16.1.23":
					return new AuthenticatedEnvelope(this.sink);
				case "1.2.840.113549.1.9.16.1.9":
					return this.sink != null ? new TbsCertificate(this.sink) : new TbsCertificate();
				default:
					Asn1Element any = new Asn1Element();
					any.SetValidateTag(false);
					return any;
			}
		}
	}

	/// <summary>
	/// EncryptedContentInfo (RFC 5652 6.1), VersionedSequence's Payload: the content type, the content-encryption
	/// algorithm q and the [0] IMPLICIT encrypted content V, whose bytes PfxCertificateStore decrypts (q.B.Y, q.f, V.Y).
	/// </summary>
	internal sealed class EncryptedContentInfo : Asn1Element
	{
		internal Asn1ObjectIdentifier ContentType = new Asn1ObjectIdentifier();
		internal llH q = new llH();
		internal TaggedInteger V = new TaggedInteger();

		public EncryptedContentInfo()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.ContentType.Encode(writer);
			this.q.Encode(writer);
			this.V.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.ContentType.DecodeFrom(octets, position);
			if (!this.ContentType.Complete)
			{
				return position;
			}
			position = this.q.DecodeFrom(octets, position);
			if (!this.q.Complete)
			{
				return position;
			}
			position = this.V.DecodeFrom(octets, position);
			if (!this.V.Complete)
			{
				return position;
			}
			position = base.DecodeEndOfContents(octets, position);
			return position;
		}
	}

	/// <summary>
	/// SubjectPublicKeyInfo (RFC 5280 4.1), the third field of ParameterSequence, which is PKCS#10's
	/// CertificationRequestInfo (version, subject, subjectPKInfo, [0] attributes): the algorithm and the key's bits.
	/// </summary>
	internal sealed class CsrPublicKeyInfo : Asn1Element
	{
		internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
		internal Asn1BitString PublicKey = new Asn1BitString();

		public CsrPublicKeyInfo()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.Algorithm.Encode(writer);
			this.PublicKey.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.Algorithm.DecodeFrom(octets, position);
			if (!this.Algorithm.Complete)
			{
				return position;
			}
			position = this.PublicKey.DecodeFrom(octets, position);
			if (!this.PublicKey.Complete)
			{
				return position;
			}
			position = base.DecodeEndOfContents(octets, position);
			return position;
		}
	}

	/// <summary>
	/// DigestInfo, the first field of AuthSafeSequence, which is PKCS#12's MacData (mac, macSalt, iterations, RFC 7292
	/// 4): the digest algorithm and the digest.
	/// </summary>
	internal sealed class MacDigestInfo : Asn1Element
	{
		internal AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();
		internal Asn1OctetString Digest = new Asn1OctetString();

		public MacDigestInfo()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.DigestAlgorithm.Encode(writer);
			this.Digest.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.DigestAlgorithm.DecodeFrom(octets, position);
			if (!this.DigestAlgorithm.Complete)
			{
				return position;
			}
			position = this.Digest.DecodeFrom(octets, position);
			if (!this.Digest.Complete)
			{
				return position;
			}
			position = base.DecodeEndOfContents(octets, position);
			return position;
		}
	}
}
