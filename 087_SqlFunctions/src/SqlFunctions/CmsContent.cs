using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>The receiver of a CMS content's bytes as they are read (088's ContentSink.Write); SignedMessageVerifier
	/// implements it (ProcessContent) and hands itself to its ContentInfoParser.</summary>
	internal interface CmsContentHandler
	{
		void ProcessContent(byte[] data, int offset, int count);
	}

	/// <summary>
	/// A CMS ContentInfo (RFC 5652 3), like 088's CertBundleBuilder: the content type and the [0] EXPLICIT content, whose
	/// value follows the type: data an OCTET STRING (DigestAttribute), envelopedData SignedDataInfo (HashHelper's
	/// EnvelopedData: version, recipients, encrypted content info), any other a value of any tag. Made with a handler,
	/// it hands the data content's bytes to it once read, and the enveloped content's encrypted bytes as they are read.
	/// </summary>
	internal sealed class ContentInfoParser : Asn1Value
	{
		internal EcPublicKeyParams ContentType = new EcPublicKeyParams();

		internal ExplicitTaggedValue Content = new ExplicitTaggedValue(160);

		private readonly CmsContentHandler handler;

		public ContentInfoParser()
		{
			this.Tag = 48;
		}

		public ContentInfoParser(CmsContentHandler handler) : this()
		{
			this.handler = handler;
		}

		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.ContentType.Encode(encoder);
			this.Content.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.ContentType.Decode(data, offset);
			if (!this.ContentType.IsDecoded)
			{
				return offset;
			}
			if (!this.Content.IsDecoded)
			{
				offset = this.Content.ReadExplicit(data, offset, this.Content.InnerValue ?? this.CreateContent(this.ContentType.Oid));
				if (!this.Content.IsDecoded)
				{
					return offset;
				}
				DigestAttribute content = this.Content.InnerValue as DigestAttribute;
				if (this.handler != null && content != null)
				{
					this.handler.ProcessContent(content.RawValue, 0, content.RawValue.Length);
				}
			}
			return this.FinishDecode(data, offset);
		}

		private Asn1Value CreateContent(string contentType)
		{
			switch (contentType)
			{
				case "1.2.840.113549.1.7.1":
					return new DigestAttribute();
				case "1.2.840.113549.1.7.3":
					return new SignedDataInfo(this.handler);
				default:
					Asn1Value any = new Asn1Value();
					any.SetCheckTag(false);
					return any;
			}
		}
	}

	/// <summary>
	/// The [0] IMPLICIT encrypted content of an EncryptedContentInfo (HashHelper's SignerDigestInfo), like 088's
	/// EncryptedContentChunks: primitive (one run of bytes) or constructed (OCTET STRING pieces); each byte read goes to
	/// the handler at once and none is kept, so nothing is written back.
	/// </summary>
	internal sealed class TaggedContent : Asn1Collection
	{
		private readonly CmsContentHandler handler;

		private int remaining = -1;

		public TaggedContent() : this(null)
		{
		}

		public TaggedContent(CmsContentHandler handler)
		{
			this.Tag = 128;
			this.handler = handler;
		}

		public override void Encode(AsnEncoder output)
		{
		}

		protected internal override Asn1Value CreateItem()
		{
			return new DigestAttribute();
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			if ((this.ParsedTag & 32) == 0)
			{
				if (this.remaining < 0)
				{
					this.remaining = this.Length;
				}
				int count = System.Math.Min(this.remaining, data.Length - offset);
				if (count > 0 && this.handler != null)
				{
					this.handler.ProcessContent(data, offset, count);
				}
				this.remaining -= count;
				offset += count;
				this.IsDecoded = this.remaining == 0;
				return offset;
			}
			offset = base.DecodeContent(data, offset);
			while (this.Items.Count > 0 && this.Items.Get(0).IsDecoded)
			{
				Asn1Value piece = this.Items.Get(0);
				if (this.handler != null && piece.RawValue.Length > 0)
				{
					this.handler.ProcessContent(piece.RawValue, 0, piece.RawValue.Length);
				}
				this.Items.RemoveAt(0);
			}
			return offset;
		}
	}

	/// <summary>A PKCS#8 PrivateKeyInfo (PKCS#12's keyBag), like 088's SignedPayload (088's KeyBag): the version, the
	/// key's algorithm, the key's bytes and the optional [0] attributes; bytes after them are kept as they are.</summary>
	internal class PrivateKeyInfo : Asn1Value
	{
		internal Asn1Integer Version = new Asn1Integer();

		internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();

		internal DigestAttribute PrivateKey = new DigestAttribute();

		internal AttributeSet Attributes = new AttributeSet();

		internal byte[] Trailing;

		private bool attributesChecked;

		public PrivateKeyInfo()
		{
			this.Tag = 48;
			this.Attributes.SetPresent(false);
			this.Attributes.SetTag(160);
		}

		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.Version.Encode(encoder);
			this.Algorithm.Encode(encoder);
			this.PrivateKey.Encode(encoder);
			if (this.Attributes.IsPresent())
			{
				this.Attributes.SetTag(160);
				this.Attributes.Encode(encoder);
			}
			if (this.Trailing != null)
			{
				encoder.WriteRaw(this.Trailing);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			int end = offset + this.Length;
			offset = this.Version.Decode(data, offset);
			if (!this.Version.IsDecoded)
			{
				return offset;
			}
			offset = this.Algorithm.Decode(data, offset);
			if (!this.Algorithm.IsDecoded)
			{
				return offset;
			}
			offset = this.PrivateKey.Decode(data, offset);
			if (!this.PrivateKey.IsDecoded)
			{
				return offset;
			}
			if (offset == end)
			{
				return this.FinishDecode(data, offset);
			}
			if (!this.attributesChecked)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				this.Attributes.SetPresent(this.PeekTag(data, offset) == 160);
				this.attributesChecked = true;
			}
			if (this.Attributes.IsPresent())
			{
				offset = this.Attributes.Decode(data, offset);
			}
			if (offset < end && end <= data.Length)
			{
				this.Trailing = ByteUtility.Slice(data, offset, end - offset);
				offset = end;
			}
			return this.FinishDecode(data, offset);
		}
	}

	/// <summary>A PKCS#8 EncryptedPrivateKeyInfo (PKCS#12's pkcs8ShroudedKeyBag), like 088's KeyIdentifierSequence (088's
	/// ShroudedKeyBag): the encryption algorithm and the encrypted key's bytes.</summary>
	internal class EncryptedPrivateKeyInfo : Asn1Value
	{
		internal AlgorithmIdentifier EncryptionAlgorithm = new AlgorithmIdentifier();

		internal DigestAttribute EncryptedData = new DigestAttribute();

		public EncryptedPrivateKeyInfo()
		{
			this.Tag = 48;
		}

		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.EncryptionAlgorithm.Encode(encoder);
			this.EncryptedData.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.EncryptionAlgorithm.Decode(data, offset);
			if (!this.EncryptionAlgorithm.IsDecoded)
			{
				return offset;
			}
			offset = this.EncryptedData.Decode(data, offset);
			if (!this.EncryptedData.IsDecoded)
			{
				return offset;
			}
			return this.FinishDecode(data, offset);
		}
	}

	/// <summary>A DigestInfo (PKCS#12's MacData mac), like 088's llX: the digest algorithm and the digest.</summary>
	internal sealed class MacDigestInfo : Asn1Value
	{
		internal AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();

		internal DigestAttribute Digest = new DigestAttribute();

		public MacDigestInfo()
		{
			this.Tag = 48;
		}

		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.DigestAlgorithm.Encode(encoder);
			this.Digest.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.DigestAlgorithm.Decode(data, offset);
			if (!this.DigestAlgorithm.IsDecoded)
			{
				return offset;
			}
			offset = this.Digest.Decode(data, offset);
			if (!this.Digest.IsDecoded)
			{
				return offset;
			}
			return this.FinishDecode(data, offset);
		}
	}

	/// <summary>The mask generation algorithm of RSA OAEP and PSS (RFC 8017), like 088's loU: its OID and the hash
	/// algorithm; MGF1 with SHA-1 by default.</summary>
	internal sealed class MaskGenAlgorithm : Asn1Value
	{
		internal EcPublicKeyParams AlgorithmOid = new EcPublicKeyParams();

		internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();

		public MaskGenAlgorithm()
		{
			this.Tag = 48;
			this.AlgorithmOid.Oid = "1.2.840.113549.1.1.8";
			this.HashAlgorithm.AlgorithmOid.Oid = "1.3.14.3.2.26";
		}

		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.AlgorithmOid.Encode(encoder);
			this.HashAlgorithm.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.AlgorithmOid.Decode(data, offset);
			if (!this.AlgorithmOid.IsDecoded)
			{
				return offset;
			}
			offset = this.HashAlgorithm.Decode(data, offset);
			if (!this.HashAlgorithm.IsDecoded)
			{
				return offset;
			}
			return this.FinishDecode(data, offset);
		}
	}

	/// <summary>
	/// The RSASSA-PSS parameters (RFC 8017), like 088's loz: [0] the hash algorithm, [1] the mask generation algorithm,
	/// [2] the salt length and [3] the trailer field, each optional, SHA-1, MGF1-SHA-1, 20 and 1 by default.
	/// </summary>
	internal sealed class PssParameters : Asn1Value
	{
		internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();

		internal MaskGenAlgorithm MaskGen = new MaskGenAlgorithm();

		internal int SaltLength = 20;

		internal int TrailerField = 1;

		public PssParameters()
		{
			this.Tag = 48;
			this.HashAlgorithm.AlgorithmOid.Oid = "1.3.14.3.2.26";
		}

		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			if (!this.HashAlgorithm.AlgorithmOid.Oid.Equals("1.3.14.3.2.26"))
			{
				WriteTagged(encoder, this.HashAlgorithm, 160);
			}
			if (!this.MaskGen.HashAlgorithm.AlgorithmOid.Oid.Equals("1.3.14.3.2.26"))
			{
				WriteTagged(encoder, this.MaskGen, 161);
			}
			if (this.SaltLength != 20)
			{
				WriteTagged(encoder, new Asn1Integer { Value = this.SaltLength }, 162);
			}
			if (this.TrailerField != 1)
			{
				WriteTagged(encoder, new Asn1Integer { Value = this.TrailerField }, 163);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			if (offset < data.Length && this.PeekTag(data, offset) == 160)
			{
				this.HashAlgorithm = new AlgorithmIdentifier();
				this.HashAlgorithm.DecodeFrom(ReadTagged(data, ref offset, 160));
			}
			if (offset < data.Length && this.PeekTag(data, offset) == 161)
			{
				this.MaskGen = new MaskGenAlgorithm();
				this.MaskGen.DecodeFrom(ReadTagged(data, ref offset, 161));
			}
			if (offset < data.Length && this.PeekTag(data, offset) == 162)
			{
				Asn1Integer value = new Asn1Integer();
				value.DecodeFrom(ReadTagged(data, ref offset, 162));
				this.SaltLength = value.Value;
			}
			if (offset < data.Length && this.PeekTag(data, offset) == 163)
			{
				Asn1Integer value = new Asn1Integer();
				value.DecodeFrom(ReadTagged(data, ref offset, 163));
				this.TrailerField = value.Value;
			}
			return this.FinishDecode(data, offset);
		}

		private static void WriteTagged(AsnEncoder encoder, Asn1Value value, int tag)
		{
			AsnEncoder tagged = new AsnEncoder();
			value.Encode(tagged);
			tagged.WrapWithTag(tag);
			encoder.Write(tagged.ToArray());
		}

		private static byte[] ReadTagged(byte[] data, ref int offset, int tag)
		{
			Asn1Value value = new Asn1Value();
			value.SetTag(tag);
			offset = value.Decode(data, offset);
			return value.RawValue;
		}
	}

	/// <summary>HashHelper's RC2 (Rc2Encryptor): .NET's RC2 under the members it sets and calls.</summary>
	internal sealed class Rc2Algorithm
	{
		private readonly RC2 rc2 = RC2.Create();

		public int KeySize
		{
			get { return this.rc2.KeySize; }
			set { this.rc2.KeySize = value; }
		}

		public PaddingMode Padding
		{
			get { return this.rc2.Padding; }
			set { this.rc2.Padding = value; }
		}

		public ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return this.rc2.CreateEncryptor(key, iv);
		}
	}
}

namespace SqlFunctions
{
	internal static partial class AlgorithmFactory
	{
		// HashHelper.ComputeHash: the digest of the data by the upper-cased name, with or without a dash ("SHA-256",
		// "SHA1", "MD5"); a name CreateHash does not give (SHA-224) raises AlgorithmException
		public static byte[] ComputeDigest(string name, byte[] data)
		{
			using (HashAlgorithm hash = CreateHash(name.Replace("-", "")))
			{
				return hash.ComputeHash(data);
			}
		}
	}
}
