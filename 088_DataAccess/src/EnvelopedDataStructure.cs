namespace DataAccess
{
	/// <summary>
	/// A CMS EnvelopedData (RFC 5652 6.1), the content CertBundleBuilder makes for id-envelopedData (1.2.840.113549.1.7.3):
	/// the version, an optional [0] originatorInfo (kept, not read), the recipients r (RecipientInfos) and the encrypted
	/// content info B, as CmsDecryptor2 reads them (r complete, then B.o the content type and B.q the cipher). Made with a
	/// ContentSink, it hands the encrypted content's bytes to it as they are read (CmsDecryptor decrypts them so).
	/// </summary>
	internal class EnvelopedDataStructure : Asn1Element
	{
		internal Asn1Integer version = new Asn1Integer();
		internal Asn1Element originatorInfo = new Asn1Element();
		internal RecipientInfoSet r = new RecipientInfoSet();
		internal EnvelopedContentInfo B;

		public EnvelopedDataStructure() : this(null)
		{
		}

		public EnvelopedDataStructure(ContentSink sink)
		{
			this.ExpectedTag = 48;
			this.originatorInfo.ExpectedTag = 160;
			this.B = new EnvelopedContentInfo(sink);
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.version.Encode(writer);
			if (this.originatorInfo.Complete)
			{
				this.originatorInfo.Encode(writer);
			}
			this.r.Encode(writer);
			this.B.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.version.DecodeFrom(octets, position);
			if (!this.version.Complete)
			{
				return position;
			}
			if (!this.r.HeaderParsed && !this.originatorInfo.Complete)
			{
				// the optional [0] originatorInfo: decoded only when its tag comes next
				if (!this.originatorInfo.HeaderParsed && position >= octets.Length)
				{
					return position;
				}
				if (this.originatorInfo.HeaderParsed || (octets[position] & 0xDF) == 0x80)
				{
					position = this.originatorInfo.DecodeFrom(octets, position);
					if (!this.originatorInfo.Complete)
					{
						return position;
					}
				}
			}
			position = this.r.DecodeFrom(octets, position);
			if (!this.r.Complete)
			{
				return position;
			}
			position = this.B.DecodeFrom(octets, position);
			if (!this.B.Complete)
			{
				return position;
			}
			return DecodeAfterContent(octets, position);
		}

		// what follows the encrypted content info: nothing here (AuthenticatedEnvelope reads its attributes and MAC)
		protected virtual int DecodeAfterContent(byte[] octets, int position)
		{
			return base.DecodeEndOfContents(octets, position);
		}
	}

	/// <summary>The RecipientInfos SET: each child a key-transport RecipientInfoStructure; U() and rr(j) are CmsDecryptor's count and item.</summary>
	internal sealed class RecipientInfoSet : Asn1Constructed
	{
		public RecipientInfoSet()
		{
			this.ExpectedTag = 49;
		}

		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				((Asn1Element)this.Children[i]).Encode(content);
			}
			content.k(this.ExpectedTag);
			output.T(content.pF());
		}

		protected internal override Asn1Element CreateChild()
		{
			return new RecipientInfoStructure();
		}

		public int U() { return ChildCount(); }

		public Asn1Element rr(int index) { return GetChild(index); }
	}

	/// <summary>
	/// A KeyTransRecipientInfo (RFC 5652 6.2.1): the version E, the recipient as issuer and serial number G
	/// (EncryptedContentSequence: the name and the number) or as [0] subject key identifier R (empty when G is used), the
	/// key-encryption algorithm w and the encrypted key F, the names CmsDecryptor and CmsDecryptor2 read them by.
	/// </summary>
	internal sealed class RecipientInfoStructure : Asn1Element
	{
		internal CmsVersion E = new CmsVersion();
		internal EncryptedContentSequence G = new EncryptedContentSequence();
		internal Asn1OctetString R = new Asn1OctetString();
		internal llH w = new llH();
		internal Asn1OctetString F = new Asn1OctetString();

		public RecipientInfoStructure()
		{
			this.ExpectedTag = 48;
			this.R.ExpectedTag = 128;
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.E.Encode(writer);
			if (this.R.Complete)
			{
				this.R.Encode(writer);
			}
			else
			{
				this.G.Encode(writer);
			}
			this.w.Encode(writer);
			this.F.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.E.DecodeFrom(octets, position);
			if (!this.E.Complete)
			{
				return position;
			}
			if (!this.G.Complete && !this.R.Complete)
			{
				// the recipient identifier: [0] subjectKeyIdentifier or the issuerAndSerialNumber SEQUENCE
				bool byKeyId = this.R.HeaderParsed || (!this.G.HeaderParsed && position < octets.Length && (octets[position] & 0xDF) == 0x80);
				if (!byKeyId && !this.G.HeaderParsed && position >= octets.Length)
				{
					return position;
				}
				position = byKeyId ? this.R.DecodeFrom(octets, position) : this.G.DecodeFrom(octets, position);
				if (!this.G.Complete && !this.R.Complete)
				{
					return position;
				}
			}
			position = this.w.DecodeFrom(octets, position);
			if (!this.w.Complete)
			{
				return position;
			}
			position = this.F.DecodeFrom(octets, position);
			if (!this.F.Complete)
			{
				return position;
			}
			return base.DecodeEndOfContents(octets, position);
		}
	}

	/// <summary>A CMS version INTEGER read as f (CmsDecryptor logs a recipient's "CMSVersion" so).</summary>
	internal sealed class CmsVersion : Asn1Integer
	{
		internal int f { get { return IntegerValue; } }
	}

	/// <summary>
	/// The EncryptedContentInfo of an EnvelopedData: the content type o, the content-encryption algorithm q (B.Y its OID,
	/// f its parameters) and the optional [0] IMPLICIT encrypted content V, whose bytes go to the sink as they are read.
	/// </summary>
	internal sealed class EnvelopedContentInfo : Asn1Element
	{
		internal Asn1ObjectIdentifier o = new Asn1ObjectIdentifier();
		internal llH q = new llH();
		internal EncryptedContentChunks V;

		public EnvelopedContentInfo(ContentSink sink)
		{
			this.ExpectedTag = 48;
			this.V = new EncryptedContentChunks(sink);
		}

		public override void Encode(Asn1Reader octetWriter)
		{
			Asn1Reader writer = new Asn1Reader();
			this.o.Encode(writer);
			this.q.Encode(writer);
			writer.k(this.ExpectedTag);
			octetWriter.T(writer.pF());
		}

		protected internal override int DecodeContent(byte[] octets, int position)
		{
			position = this.o.DecodeFrom(octets, position);
			if (!this.o.Complete)
			{
				return position;
			}
			position = this.q.DecodeFrom(octets, position);
			if (!this.q.Complete)
			{
				return position;
			}
			if (!this.V.HeaderParsed)
			{
				// the content is optional: without it the info ends after the algorithm
				bool ended = this.Indefinite ? position + 1 < octets.Length && octets[position] == 0 && octets[position + 1] == 0 : this.ContentLength <= this.o.HeaderLength + this.o.ContentLength + this.q.HeaderLength + this.q.ContentLength;
				if (ended)
				{
					return base.DecodeEndOfContents(octets, position);
				}
				if (position >= octets.Length)
				{
					return position;
				}
			}
			position = this.V.DecodeFrom(octets, position);
			if (!this.V.Complete)
			{
				return position;
			}
			return base.DecodeEndOfContents(octets, position);
		}
	}

	/// <summary>
	/// The [0] IMPLICIT encrypted content, primitive (one run of bytes) or constructed (OCTET STRING pieces, definite or
	/// indefinite): each byte read goes to the sink at once, none is kept.
	/// </summary>
	internal sealed class EncryptedContentChunks : Asn1Constructed
	{
		private readonly ContentSink sink;
		private int remaining = -1;

		public EncryptedContentChunks(ContentSink sink)
		{
			this.ExpectedTag = 128;
			this.sink = sink;
		}

		public override void Encode(Asn1Reader output)
		{
		}

		protected internal override Asn1Element CreateChild()
		{
			return new Asn1OctetString();
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			if ((this.TagByte & 32) == 0)
			{
				if (this.remaining < 0)
				{
					this.remaining = this.ContentLength;
				}
				int count = System.Math.Min(this.remaining, data.Length - offset);
				if (count > 0 && this.sink != null)
				{
					this.sink.Write(data, offset, count);
				}
				this.remaining -= count;
				offset += count;
				if (this.remaining == 0)
				{
					this.Complete = true;
				}
				return offset;
			}
			offset = base.DecodeContent(data, offset);
			// the finished pieces go to the sink and are dropped; an unfinished last one stays to be resumed
			while (this.Children.Count > 0 && ((Asn1Element)this.Children[0]).Complete)
			{
				Asn1Element piece = (Asn1Element)this.Children[0];
				if (this.sink != null && piece.Content.Length > 0)
				{
					this.sink.Write(piece.Content, 0, piece.Content.Length);
				}
				this.Children.RemoveAt(0);
			}
			return offset;
		}
	}

	internal sealed partial class EncryptedContentSequence
	{
		// CmsDecryptor2's names for the issuer name (contentType) and the serial number (encryptedContent)
		internal ContentInfoData J { get { return contentType; } }
		internal OctetContent c { get { return encryptedContent; } }
	}

	internal sealed partial class ContentInfoData
	{
		// CmsDecryptor2's name for the name's RDN sequence (segments)
		internal RdnSequenceList a { get { return segments; } }
	}
}
