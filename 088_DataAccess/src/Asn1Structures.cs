/*
 * Maps hash, signature, key-encryption and cipher object identifiers to names and key sizes, and
 * defines the ASN.1 element types for distinguished names, algorithm identifiers, encrypted
 * content and cipher parameters. Each structure sets its expected tag in its constructor. Encode
 * writes its fields in order into a scratch Asn1Reader and passes the result to the caller's
 * output. Decoding runs the same fields in the same order through DecodeFrom. If a field comes
 * back incomplete, the decode stops and returns the offset reached, so a later call can carry on;
 * once every field is complete, DecodeEndOfContents closes the element. Types deriving from
 * Asn1Constructed supply a child factory for decoding and refuse children of any other type when
 * encoding.
 */
using System;

namespace DataAccess
{
	/// <summary>
	/// Static lookups between algorithm object identifiers and names or key sizes. Lookups keyed by
	/// oid use exact, ordinal string equality, so a null oid throws NullReferenceException. The
	/// methods differ when nothing matches: GetHashName and GetHashOid throw EdiException, the two
	/// scheme lookups fall back to a default name, and GetCipherKeySize returns -1.
	/// </summary>
	internal sealed class HashOids
	{
		// Returns the hash name for an algorithm oid, or an empty string if the oid is unknown

		public static string TryGetHashName(string oid)
		{
			// Every exception is caught, so both the EdiException for an unknown oid and the
			// NullReferenceException from a null oid end in the empty result.
			try
			{
				return GetHashName(oid);
			}
			catch (Exception)
			{
				return "";
			}
		}

		// Returns the hash name for an algorithm oid

		public static string GetHashName(string oid)
		{
			// Several oids map to one name: for example, 1.2.840.113549.1.1.11 and
			// 2.16.840.1.101.3.4.2.1 both give sha256. The comparison is case-sensitive.
			if (oid.Equals("1.2.840.113549.2.5"))
			{
				return "md5";
			}
			if (oid.Equals("1.3.14.3.2.26") || oid.Equals("1.2.840.113549.1.1.5"))
			{
				return "sha1";
			}
			if (oid.Equals("2.16.840.1.101.3.4.2.1") || oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.3.2"))
			{
				return "sha256";
			}
			if (oid.Equals("2.16.840.1.101.3.4.2.2") || oid.Equals("1.2.840.113549.1.1.12"))
			{
				return "sha384";
			}
			if (oid.Equals("2.16.840.1.101.3.4.2.3") || oid.Equals("1.2.840.113549.1.1.13"))
			{
				return "sha512";
			}
			if (oid.Equals("2.16.840.1.101.3.4.2.4") || oid.Equals("1.2.840.113549.1.1.14"))
			{
				return "sha224";
			}
			throw new EdiException("Unknown hash oid:" + oid);
		}

		// Returns the oid of a hash algorithm name

		public static string GetHashOid(string name)
		{
			// Names are matched through StringUtil2.Gd, with or without the hyphen. The result is
			// always the first oid GetHashName lists for that name, never one of the extra oids it
			// also accepts. For example, sha-256 gives 2.16.840.1.101.3.4.2.1, which GetHashName
			// turns back into sha256.
			if (StringUtil2.Gd(name, "md5"))
			{
				return "1.2.840.113549.2.5";
			}
			if (StringUtil2.Gd(name, "sha1") || StringUtil2.Gd(name, "sha-1"))
			{
				return "1.3.14.3.2.26";
			}
			if (StringUtil2.Gd(name, "sha256") || StringUtil2.Gd(name, "sha-256"))
			{
				return "2.16.840.1.101.3.4.2.1";
			}
			if (StringUtil2.Gd(name, "sha384") || StringUtil2.Gd(name, "sha-384"))
			{
				return "2.16.840.1.101.3.4.2.2";
			}
			if (StringUtil2.Gd(name, "sha512") || StringUtil2.Gd(name, "sha-512"))
			{
				return "2.16.840.1.101.3.4.2.3";
			}
			if (StringUtil2.Gd(name, "sha224") || StringUtil2.Gd(name, "sha-224"))
			{
				return "2.16.840.1.101.3.4.2.4";
			}
			throw new EdiException("Unknown hash oid:" + name);
		}

		// Returns the key encryption scheme name for an algorithm oid

		public static string GetKeyEncryptionName(string oid)
		{
			// Only this oid gives OAEP. Every other non-null oid, known or not, gives the PKCS#1
			// v1.5 name, so this method never reports an oid as unknown.
			if (oid.Equals("1.2.840.113549.1.1.7"))
			{
				return "RSAES-OAEP";
			}
			return "RSAES-PKCS1-v1_5";
		}

		// Returns the signature scheme name for an algorithm oid

		public static string GetSignatureName(string oid)
		{
			// Works like GetKeyEncryptionName: only this oid gives PSS, and every other non-null
			// oid falls back to the PKCS#1 v1.5 name.
			if (oid.Equals("1.2.840.113549.1.1.10"))
			{
				return "RSASSA-PSS";
			}
			return "RSASSA-PKCS1-v1_5";
		}

		// This method returns the PBES key length of an PKCS#5 or PKCS#12 algorithm oid specified in the headers of a .p12 or .pfx file

		public static int GetCipherKeySize(string oid)
		{
			// Sizes are in bits. An unlisted oid gives -1 rather than an exception, so callers
			// must treat a negative result as unknown. Different oids can share a size; three
			// entries return 128.
			if (oid.Equals("1.2.840.113549.3.2"))
			{
				return 128;
			}
			if (oid.Equals("1.2.840.113549.3.7"))
			{
				return 192;
			}
			if (oid.Equals("1.3.14.3.2.7"))
			{
				return 64;
			}
			if (oid.Equals("1.2.840.113549.3.4"))
			{
				return 128;
			}
			if (oid.Equals("2.16.840.1.101.3.4.1.2"))
			{
				return 128;
			}
			if (oid.Equals("2.16.840.1.101.3.4.1.22"))
			{
				return 192;
			}
			if (oid.Equals("2.16.840.1.101.3.4.1.42"))
			{
				return 256;
			}
			return -1;
		}
	}
	internal sealed class OidNode : Asn1ObjectIdentifier
	{
		public OidNode()
		{
		}
	}
	/// <summary>
	/// A SEQUENCE (tag 48) of an oid followed by one value of any type. The value's tag is not
	/// checked on decode, and AdoptParsedTag is applied to the value once it is complete, before
	/// the end of contents is read.
	/// </summary>
	internal sealed class RelativeDistinguishedName : Asn1Element
	{
		internal OidNode attributeType = new OidNode();
		internal Asn1Element attributeValues = new Asn1Element();
		public RelativeDistinguishedName()
		{
			ExpectedTag = 48;
			this.attributeValues.SetValidateTag(false);
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.attributeType.Encode(content);
			this.attributeValues.Encode(content);
			content.pK();
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.attributeType.DecodeFrom(data, offset);
			if (!this.attributeType.Complete)
			{
				return offset;
			}
			offset = this.attributeValues.DecodeFrom(data, offset);
			if (!this.attributeValues.Complete)
			{
				return offset;
			}
			this.attributeValues.AdoptParsedTag();
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// A SET (tag 49) whose children decode as generic Asn1Element objects, so members of any type
	/// are accepted.
	/// </summary>
	internal sealed class AttributeValueSet : Asn1Constructed
	{
		public AttributeValueSet()
		{
			ExpectedTag = 49;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				// A child of the wrong type throws code 222 before anything reaches output,
				// because children go only to the scratch content reader until the final output.T
				// call.
				if (!(Children[i] is Asn1Element))
				{
					throw new EdiException(222, "Type validation error in SetOfAttributeValues.");
				}
				((Asn1Element)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new Asn1Element();
		}
	}
	/// <summary>
	/// A SEQUENCE of an attribute oid and a SET of values. It is not sealed because BagAttribute
	/// derives from it.
	/// </summary>
	internal class AttributeTypeAndValue : Asn1Element
	{
		internal OidNode attributeType = new OidNode();
		internal AttributeValueSet attributeValue = new AttributeValueSet();
		public AttributeTypeAndValue()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.attributeType.Encode(content);
			this.attributeValue.Encode(content);
			content.pK();
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.attributeType.DecodeFrom(data, offset);
			if (!this.attributeType.Complete)
			{
				return offset;
			}
			offset = this.attributeValue.DecodeFrom(data, offset);
			if (!this.attributeValue.Complete)
			{
				return offset;
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// A SET (tag 49) of AttributeTypeAndValue children. It also keeps the set's own header bytes
	/// in rawBytes and its content bytes in Content.
	/// </summary>
	internal sealed class RawAttributeSet : Asn1Constructed
	{
		internal byte[] rawBytes;
		public RawAttributeSet()
		{
			ExpectedTag = 49;
		}
		public override int DecodeFrom(byte[] data, int offset)
		{
			// The base decode runs first. The header is captured only once, on the first call
			// where HeaderParsed is true, reading from the offset at which that call started.
			int result = base.DecodeFrom(data, offset);
			if (this.HeaderParsed && this.rawBytes == null)
			{
				// The second byte is the first length byte. In short form (bit 7 clear), the
				// header is 2 bytes. In long form, rawBytes holds the tag, the length byte and as
				// many further bytes as the length byte's low bits name. For example, 31 82 01 20
				// gives 0x82 with bit 7 cleared = 2, so rawBytes is 4 bytes, while 31 10 gives 2
				// bytes.
				int length = (int)data[offset + 1] & 255;
				if ((length & 128) > 0)
				{
					// -129 has every bit set except bit 7, so this clears the long-form flag and
					// leaves the count of length bytes.
					length &= -129;
					this.rawBytes = new byte[2 + length];
					for (int i = 0; i < this.rawBytes.Length; i++)
					{
						this.rawBytes[i] = data[offset + i];
					}
				}
				else
				{
					this.rawBytes = new byte[]{data[offset], data[offset + 1]};
				}
			}
			return result;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is AttributeTypeAndValue))
				{
					throw new EdiException(222, "Type validation error in SetOfAttributeValues.");
				}
				((AttributeTypeAndValue)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// Content is filled from the ContentLength bytes at offset before the base class
			// parses those same bytes as children.
			this.Content = StringUtil2.a(data, offset, this.ContentLength);
			return base.DecodeContent(data, offset);
		}
		protected internal override Asn1Element CreateChild()
		{
			return new AttributeTypeAndValue();
		}
	}
	/// <summary>
	/// A SET (tag 49) of RelativeDistinguishedName children. RdnSequenceList holds these sets in a
	/// SEQUENCE, giving a distinguished name its SEQUENCE OF SET OF SEQUENCE nesting.
	/// </summary>
	internal sealed class RdnSequenceSet : Asn1Constructed
	{
		public RdnSequenceSet()
		{
			ExpectedTag = 49;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is RelativeDistinguishedName))
				{
					throw new EdiException(222, "Type validation error in RDNSequence.");
				}
				((RelativeDistinguishedName)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new RelativeDistinguishedName();
		}
	}
	/// <summary>
	/// The outer SEQUENCE (tag 48) of a name. Decoding creates an RdnSequenceSet for each child,
	/// and encoding accepts no other child type.
	/// </summary>
	internal sealed class RdnSequenceList : Asn1Constructed
	{
		public RdnSequenceList()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is RdnSequenceSet))
				{
					throw new EdiException(222, "Type validation error in RDNSequence.");
				}
				((RdnSequenceSet)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new RdnSequenceSet();
		}
	}
	/// <summary>
	/// A SEQUENCE (tag 48) of AlgorithmIdentifier children. Encoding rejects any other child type
	/// with code 222.
	/// </summary>
	internal sealed class NameSequenceList : Asn1Constructed
	{
		public NameSequenceList()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is AlgorithmIdentifier))
				{
					throw new EdiException(222, "Type validation error in RDNSequence.");
				}
				((AlgorithmIdentifier)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new AlgorithmIdentifier();
		}
	}
	internal sealed partial class ContentInfoData : Asn1Element
	{
		/// <summary>
		/// Decoding always goes through segments, but Encode uses segments only when data is null.
		/// </summary>
		internal RdnSequenceList segments = new RdnSequenceList();
		internal byte[] data;
		/// <summary>
		/// After a decode, the bytes captured in data go to output.z and segments is not encoded
		/// again. Changes made to segments after decoding therefore do not reach the output.
		/// </summary>
		public override void Encode(Asn1Reader output)
		{
			if (this.data != null)
			{
				output.z(this.data);
				return;
			}
			this.segments.Encode(output);
		}
		/// <summary>
		/// Once complete, the element ignores further calls and returns offset unchanged. Complete
		/// mirrors segments.Complete, so it becomes true only with the last piece of input.
		/// </summary>
		public override int DecodeFrom(byte[] buffer, int offset)
		{
			if (this.Complete)
			{
				return offset;
			}
			// Each call keeps exactly the bytes segments consumed in that call, from start to the
			// new offset, and appends them to what earlier calls kept. For example, partial calls
			// consuming 10 bytes and then 6 bytes leave 16 bytes in data.
			int start = offset;
			offset = this.segments.DecodeFrom(buffer, offset);
			if (this.data == null)
			{
				this.data = StringUtil2.a(buffer, start, offset - start);
			}
			else
			{
				byte[] combined = new byte[this.data.Length + (offset - start)];
				DictionaryUtil.C(this.data, 0, combined, 0, this.data.Length);
				DictionaryUtil.C(buffer, start, combined, this.data.Length, offset - start);
				this.data = combined;
			}
			this.Complete = this.segments.Complete;
			return offset;
		}
	}
	internal sealed class OctetContent : Asn1BigInteger
	{
		/// <summary>
		/// Content bytes captured by decoding. When set, Encode passes them to output.S with
		/// ExpectedTag in place of the base number encoding.
		/// </summary>
		internal byte[] rawContent;
		public override void Encode(Asn1Reader output)
		{
			if (this.rawContent != null)
			{
				output.S(this.rawContent, ExpectedTag);
				return;
			}
			base.Encode(output);
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// Empty content is not stored, so encoding then falls back to the base encoder; content not yet all read waits for the next call, as the base does.
			if (this.ContentLength > 0 && this.ContentLength <= data.Length - offset)
			{
				this.rawContent = StringUtil2.a(data, offset, this.ContentLength);
			}
			return base.DecodeContent(data, offset);
		}
	}
	internal sealed partial class EncryptedContentSequence : Asn1Element
	{
		/// <summary>
		/// The content type decodes as ContentInfoData and the payload as OctetContent; both keep
		/// the bytes they read and use them when encoding.
		/// </summary>
		internal ContentInfoData contentType = new ContentInfoData();
		internal OctetContent encryptedContent = new OctetContent();
		public EncryptedContentSequence()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.contentType.Encode(content);
			this.encryptedContent.Encode(content);
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.contentType.DecodeFrom(data, offset);
			if (!this.contentType.Complete)
			{
				return offset;
			}
			offset = this.encryptedContent.DecodeFrom(data, offset);
			if (!this.encryptedContent.Complete)
			{
				return offset;
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// A SEQUENCE of an integer version and an octet-string iv. The key size in bits is stored only
	/// as that version number, converted by SetKeySize and GetKeySize.
	/// </summary>
	internal sealed class Rc2Params : Asn1Element
	{
		internal Asn1Integer keyVersion = new Asn1Integer();
		internal Asn1OctetString iv = new Asn1OctetString();
		public Rc2Params()
		{
			ExpectedTag = 48;
		}
		/// <summary>
		/// Three sizes are supported: 40 gives 160, 64 gives 120 and 128 gives 58. Any other size
		/// throws code 223 and leaves the version unchanged.
		/// </summary>
		public void SetKeySize(int keySize)
		{
			switch (keySize)
			{
			case 40:
				this.keyVersion.IntegerValue = 160;
				return;
			case 64:
				this.keyVersion.IntegerValue = 120;
				return;
			case 128:
				this.keyVersion.IntegerValue = 58;
				return;
			default:
				throw new EdiException(223, "Unsupported key size for RC2.");
			}
		}
		/// <summary>
		/// The inverse of SetKeySize; for example, a decoded version of 58 gives 128. DecodeContent
		/// does not check the version, so an unlisted value throws code 223 here instead.
		/// </summary>
		public int GetKeySize()
		{
			int version = this.keyVersion.IntegerValue;
			switch (version)
			{
			case 120:
				return 64;
			case 58:
				return 128;
			}
			if (version == 160)
			{
				return 40;
			}
			throw new EdiException(223, "Unsupported key size for RC2.");
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.keyVersion.Encode(content);
			this.iv.Encode(content);
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.keyVersion.DecodeFrom(data, offset);
			if (!this.keyVersion.Complete)
			{
				return offset;
			}
			offset = this.iv.DecodeFrom(data, offset);
			if (!this.iv.Complete)
			{
				return offset;
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// A SEQUENCE of an octet-string salt followed by an integer iteration count.
	/// AlgorithmIdentifier picks this type as the parameter for three oids.
	/// </summary>
	internal sealed class EncryptionParams : Asn1Element
	{
		internal Asn1OctetString salt = new Asn1OctetString();
		internal Asn1Integer iterations = new Asn1Integer();
		public EncryptionParams()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.salt.Encode(content);
			this.iterations.Encode(content);
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.salt.DecodeFrom(data, offset);
			if (!this.salt.Complete)
			{
				return offset;
			}
			offset = this.iterations.DecodeFrom(data, offset);
			if (!this.iterations.Complete)
			{
				return offset;
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// The parameter structure AlgorithmIdentifier uses for the oid that GetKeyEncryptionName names
	/// RSAES-OAEP. It is a SEQUENCE of three optional fields under context tags [0], [1] and [2]
	/// (160, 161 and 162), even though the class derives from Asn1ObjectIdentifier.
	/// </summary>
	internal sealed class PrivateKeyAlgorithm : Asn1ObjectIdentifier
	{
		internal AlgorithmIdentifier keyAlgorithm = new AlgorithmIdentifier();
		internal MaskGenAlgorithm parameters = new MaskGenAlgorithm();
		internal AlgorithmIdentifier publicKeyAlgorithm = new AlgorithmIdentifier();
		public PrivateKeyAlgorithm()
		{
			((Asn1Element)this).ExpectedTag = 48;
			// The [0] field defaults to the oid that HashOids maps to sha1. Encode omits this
			// field while it still holds that oid.
			this.keyAlgorithm.algorithmOid.OidValue = "1.3.14.3.2.26";
		}
		/// <summary>
		/// The override is empty, so the base class's post-decode step does not run for this type.
		/// </summary>
		protected internal override void OnDecoded()
		{
		}
		/// <summary>
		/// Each field is read only when the next byte carries its tag. The tagged element is
		/// decoded generically, and its Content is then decoded into a new field object; an absent
		/// field keeps its default. Unlike the other decoders here, Complete is set at the end of
		/// the call regardless of what was read.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			if (ReadByte(data, offset) == 160)
			{
				Asn1Element element = new Asn1Element();
				element.SetExpectedTag(160);
				offset = element.DecodeFrom(data, offset);
				this.keyAlgorithm = new AlgorithmIdentifier();
				this.keyAlgorithm.Decode(element.Content);
			}
			if (ReadByte(data, offset) == 161)
			{
				Asn1Element element = new Asn1Element();
				element.SetExpectedTag(161);
				offset = element.DecodeFrom(data, offset);
				this.parameters = new MaskGenAlgorithm();
				this.parameters.Decode(element.Content);
			}
			if (ReadByte(data, offset) == 162)
			{
				Asn1Element element = new Asn1Element();
				element.SetExpectedTag(162);
				offset = element.DecodeFrom(data, offset);
				this.publicKeyAlgorithm = new AlgorithmIdentifier();
				this.publicKeyAlgorithm.Decode(element.Content);
			}
			base.Complete = true;
			return offset;
		}
		/// <summary>
		/// Fields [0] and [1] are omitted while their oid is the sha1 default, but [2] is always
		/// written. Each field is encoded into its own reader and given its context tag with k
		/// before being added to content.
		/// </summary>
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			if (!this.keyAlgorithm.algorithmOid.OidValue.Equals("1.3.14.3.2.26"))
			{
				Asn1Reader tagged = new Asn1Reader();
				this.keyAlgorithm.Encode(tagged);
				tagged.k(160);
				content.T(tagged.pF());
			}
			// For [1], the default check uses the oid reached through parameters.Y.
			if (!this.parameters.Y.algorithmOid.OidValue.Equals("1.3.14.3.2.26"))
			{
				Asn1Reader tagged = new Asn1Reader();
				this.parameters.Encode(tagged);
				tagged.k(161);
				content.T(tagged.pF());
			}
			Asn1Reader last = new Asn1Reader();
			this.publicKeyAlgorithm.Encode(last);
			last.k(162);
			content.T(last.pF());
			content.k(((Asn1Element)this).ExpectedTag);
			output.T(content.pF());
		}
	}
	internal partial class AlgorithmIdentifier : Asn1Element
	{
		/// <summary>
		/// Set once CheckParameterNull has run, so whether parameters are present is decided only
		/// once, even when decoding spans several calls.
		/// </summary>
		private bool parametersChecked;
		internal Asn1ObjectIdentifier algorithmOid = new Asn1ObjectIdentifier();
		/// <summary>
		/// Starts as a generic, enabled element with tag validation off. Decoding may disable it or
		/// replace it with a type chosen by the oid.
		/// </summary>
		public Asn1Element parameterValue = new Asn1Element();
		public AlgorithmIdentifier()
		{
			ExpectedTag = 48;
			this.parameterValue.SetValidateTag(false);
			this.parameterValue.SetEnabled(true);
		}
		/// <summary>
		/// Parameters are encoded only while enabled, so an identifier decoded with nothing after
		/// its oid encodes as the oid alone.
		/// </summary>
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.algorithmOid.Encode(content);
			if (this.parameterValue.IsEnabled())
			{
				this.parameterValue.Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.algorithmOid.DecodeFrom(data, offset);
			// Stops early while the oid is incomplete. It also stops when the length is indefinite
			// and fewer than two bytes follow the oid, which is too few to test for the
			// end-of-contents pair.
			if (!this.algorithmOid.Complete || (this.Indefinite && offset + 1 >= data.Length))
			{
				return offset;
			}
			if (!this.parametersChecked)
			{
				// The first argument is the full size of the oid element, header plus content,
				// which is compared with this element's content length.
				this.CheckParameterNull(this.algorithmOid.HeaderLength + this.algorithmOid.ContentLength, data, offset);
			}
			// The parameter type is chosen from the identifier; unknown ones keep a generic
			// element. One already begun in an earlier call is resumed, not made anew.
			if (this.parameterValue.IsEnabled())
			{
				if (this.parameterValue.HeaderParsed)
				{
				}
				else if (this.algorithmOid.OidValue.Equals("1.2.840.113549.1.1.10"))
				{
					// This is the oid that GetSignatureName names RSASSA-PSS.
					this.parameterValue = new RsaPssParameters();
				}
				else if (this.algorithmOid.OidValue.Equals("1.2.840.10045.2.1"))
				{
					this.parameterValue = new Asn1ObjectIdentifier();
				}
				else if (this.algorithmOid.OidValue.Equals("1.2.840.113549.1.1.7"))
				{
					// This is the oid that GetKeyEncryptionName names RSAES-OAEP.
					this.parameterValue = new PrivateKeyAlgorithm();
				}
				else if (this.algorithmOid.OidValue.Equals("1.2.840.113549.1.1.9"))
				{
					this.parameterValue = new Asn1OctetString();
				}
				else if (this.algorithmOid.OidValue.Equals("1.2.840.113549.3.2"))
				{
					// This is one of the oids that GetCipherKeySize gives as 128 bits; its
					// parameters hold a version and an iv.
					this.parameterValue = new Rc2Params();
				}
				else if (this.algorithmOid.OidValue.Equals("2.16.840.1.101.3.4.1.6") || this.algorithmOid.OidValue.Equals("2.16.840.1.101.3.4.1.26") || this.algorithmOid.OidValue.Equals("2.16.840.1.101.3.4.1.46"))
				{
					this.parameterValue = new EncryptionParams();
				}
				offset = this.parameterValue.DecodeFrom(data, offset);
				if (!this.parameterValue.Complete)
				{
					return offset;
				}
				this.parameterValue.AdoptParsedTag();
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
		/// <summary>
		/// Decides whether parameters follow the oid. With indefinite length, they are disabled
		/// when the next two bytes are both zero, the end-of-contents marker. With definite length,
		/// they are disabled when the oid used all the content. For example, an oid with a 2-byte
		/// header and 9 content bytes uses 11 bytes and fills a content length of 11, while a
		/// trailing 2-byte NULL makes the length 13 and keeps parameters enabled.
		/// </summary>
		protected internal void CheckParameterNull(int consumed, byte[] data, int offset)
		{
			if (this.Indefinite)
			{
				if (ReadByte(data, offset) == 0 && ReadByte(data, offset + 1) == 0)
				{
					this.parameterValue.SetEnabled(false);
				}
			}
			else if (consumed >= this.ContentLength)
			{
				this.parameterValue.SetEnabled(false);
			}
			this.parametersChecked = true;
		}
	}
	internal sealed class DigestAlgorithmId : AlgorithmIdentifier
	{
		public DigestAlgorithmId()
		{
		}
	}
	internal sealed class SignatureAlgorithmId : AlgorithmIdentifier
	{
		public SignatureAlgorithmId()
		{
		}
	}
	internal sealed class IntegerValue : Asn1OctetString
	{
		public IntegerValue()
		{
		}
	}
	internal sealed class PfxVersion : Asn1Integer
	{
		public PfxVersion()
		{
		}
	}
	/// <summary>
	/// An octet string expected under tag 128 (0x80), the context-specific primitive tag [0].
	/// </summary>
	internal sealed class TaggedInteger : Asn1OctetString
	{
		public TaggedInteger()
		{
			ExpectedTag = 128;
		}
	}
}
