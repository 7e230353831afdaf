/*
 * Provides DER encoding and decoding of the PKCS #12 and CMS structures built on Asn1Value and
 * Asn1Collection, together with small hash and cipher helpers that refuse MD-family hashes and RC2
 * in FIPS mode. Each structure encodes its children in order into a fresh AsnEncoder, wraps that
 * buffer with its own tag (48 is SEQUENCE, 49 is SET, 160 is context [0] constructed) and writes
 * the bytes to the caller's encoder. DecodeContent runs the other way, decoding each child from
 * the returned offset and stopping early, with the offset reached, as soon as a child reports it
 * is not decoded. Optional fields are found by peeking at the next tag, and OIDs select the
 * concrete type of nested values.
 */
using System;
using System.Globalization;
namespace SqlFunctions
{
	internal sealed class HashHelper
	{
		/// <summary>
		/// Returns null for a null or empty name. The name is upper-cased with the invariant
		/// culture, so "md5" becomes "MD5", which FIPS mode refuses because it starts with "MD"; a
		/// name such as "sha256" reaches AlgorithmFactory.ComputeDigest as "SHA256".
		/// </summary>
		public static byte[] ComputeHash(string algorithm, byte[] data)
		{
			if (algorithm == null || algorithm.Length <= 0)
			{
				return null;
			}
			string text = algorithm.ToUpper(CultureInfo.InvariantCulture);
			if (ChannelBase.FipsMode && text.StartsWith("MD", StringComparison.Ordinal))
			{
				throw new AlgorithmException("Hash algorithm \"" + text + "\" is not supported in FIPS compliance mode.");
			}
			return AlgorithmFactory.ComputeDigest(text, data);
		}
	}
	internal sealed class Rc2Encryptor
	{
		/// <summary>
		/// Refuses RC2 in FIPS mode, otherwise encrypts the whole buffer in one call with PKCS7
		/// padding. KeySize is set before CreateEncryptor so the encryptor is built for the
		/// requested key size; data must not be null because its Length is read.
		/// </summary>
		public static byte[] EncryptRc2(byte[] data, byte[] key, byte[] iv, int keySize)
		{
			if (ChannelBase.FipsMode)
			{
				throw new AlgorithmException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			Rc2Algorithm rc2 = new Rc2Algorithm();
			rc2.KeySize = keySize;
			rc2.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			return rc2.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
		}
	}
	internal sealed class Rc4Cipher
	{
		/// <summary>
		/// Both methods throw unconditionally with the same message and never touch their
		/// arguments.
		/// </summary>
		public static byte[] Rc4Encrypt(byte[] data, byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
		public static byte[] Rc4Decrypt(byte[] data, byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
	}
	/// <summary>
	/// Top-level PFX SEQUENCE: a version, the authenticated content and an optional MAC block.
	/// </summary>
	internal sealed class Pkcs12Container : Asn1Value
	{
		internal VersionNumber Version = new VersionNumber();
		internal ContentInfoParser AuthSafe = new ContentInfoParser();
		internal MacDataSet MacData = new MacDataSet();
		private bool macDataChecked;
		public Pkcs12Container()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.Version.Encode(encoder);
			this.AuthSafe.Encode(encoder);
			if (this.MacData.IsPresent())
			{
				this.MacData.Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Version.Decode(data, offset);
			if (!this.Version.IsDecoded)
			{
				return offset;
			}
			offset = this.AuthSafe.Decode(data, offset);
			if (!this.AuthSafe.IsDecoded)
			{
				return offset;
			}
			// The MAC block is looked for only once. When the input ends right after the content,
			// the method returns before macDataChecked is set, so a later call with more bytes
			// still performs the check.
			if (!this.macDataChecked)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				this.DetectMacData(data, offset);
			}
			if (this.MacData.IsPresent())
			{
				offset = this.MacData.Decode(data, offset);
			}
			offset = base.FinishDecode(data, offset);
			return offset;
		}
		private void DetectMacData(byte[] data, int offset)
		{
			// A SEQUENCE tag after the content means MAC data follows; any other tag leaves
			// MacData with the presence it already had.
			if (this.PeekTag(data, offset) == 48)
			{
				this.MacData.SetPresent(true);
			}
			this.macDataChecked = true;
		}
	}
	/// <summary>
	/// MAC data SEQUENCE: digest info, salt octets and an optional iteration count that is written
	/// only when marked present.
	/// </summary>
	internal sealed class MacDataSet : Asn1Value
	{
		private bool iterationChecked;
		internal MacDigestInfo DigestInfo = new MacDigestInfo();
		internal DigestAttribute MacSalt = new DigestAttribute();
		internal Asn1Integer IterationCount = new Asn1Integer();
		public MacDataSet()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.DigestInfo.Encode(encoder);
			this.MacSalt.Encode(encoder);
			if (this.IterationCount.IsPresent())
			{
				this.IterationCount.Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.DigestInfo.Decode(data, offset);
			if (!this.DigestInfo.IsDecoded)
			{
				return offset;
			}
			offset = this.MacSalt.Decode(data, offset);
			if (!this.MacSalt.IsDecoded)
			{
				return offset;
			}
			if (!this.iterationChecked)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				this.DetectIterationCount(data, offset);
			}
			if (this.IterationCount.IsPresent())
			{
				offset = this.IterationCount.Decode(data, offset);
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
		/// <summary>
		/// Unlike DetectMacData this sets presence both ways: an INTEGER tag (2) marks the count
		/// present, any other tag marks it absent.
		/// </summary>
		private void DetectIterationCount(byte[] data, int offset)
		{
			this.IterationCount.SetPresent(this.PeekTag(data, offset) == 2);
			this.iterationChecked = true;
		}
	}
	internal sealed class ContentInfoList : Asn1Collection
	{
		public ContentInfoList()
		{
			this.Tag = 48;
		}
		/// <summary>
		/// Every item must be a ContentInfoParser; the first item of another type aborts encoding
		/// with error 222 before anything reaches output. The other collection classes below follow
		/// the same pattern with their own element type.
		/// </summary>
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is ContentInfoParser))
				{
					throw new CngException(222, "Type validation error in ContentInfos.");
				}
				((ContentInfoParser) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		/// <summary>
		/// Factory for one element of this collection, giving decoded items their concrete type.
		/// </summary>
		protected internal override Asn1Value CreateItem()
		{
			return new ContentInfoParser();
		}
	}
	internal sealed class SafeContentsList : Asn1Collection
	{
		public SafeContentsList()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is SafeBag))
				{
					throw new CngException(222, "Type validation error in SafeContents.");
				}
				((SafeBag) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override Asn1Value CreateItem()
		{
			return new SafeBag();
		}
	}
	/// <summary>
	/// One PKCS #12 bag: its type OID, the value inside an explicit [0] wrapper, and an optional
	/// SET of attributes.
	/// </summary>
	internal sealed class SafeBag : Asn1Value
	{
		internal BagTypeId BagId = new BagTypeId();
		internal ExplicitTaggedValue BagValue = new ExplicitTaggedValue(160);
		internal BagAttributeSet BagAttributes = new BagAttributeSet();
		private bool attributesChecked;
		public SafeBag()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.BagId.Encode(encoder);
			this.BagValue.Encode(encoder);
			if (this.BagAttributes.IsPresent())
			{
				// Forces the SET tag onto the attributes before writing, whatever tag the object
				// holds at that point.
				this.BagAttributes.SetTag(49);
				this.BagAttributes.Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.BagId.Decode(data, offset);
			if (!this.BagId.IsDecoded)
			{
				return offset;
			}
			// The bag OID picks the type that ReadExplicit decodes inside the [0] wrapper: the
			// PKCS #12 shrouded key bag, cert bag and key bag identifiers map to
			// ShroudedKeyBagType, CertBag and KeyBagType.
			if (this.BagId.Oid.Equals("1.2.840.113549.1.12.10.1.2"))
			{
				offset = this.BagValue.ReadExplicit(data, offset, new ShroudedKeyBagType());
				if (!this.BagValue.IsDecoded)
				{
					return offset;
				}
			}
			else if (this.BagId.Oid.Equals("1.2.840.113549.1.12.10.1.3"))
			{
				offset = this.BagValue.ReadExplicit(data, offset, new CertBag());
				if (!this.BagValue.IsDecoded)
				{
					return offset;
				}
			}
			else if (this.BagId.Oid.Equals("1.2.840.113549.1.12.10.1.1"))
			{
				offset = this.BagValue.ReadExplicit(data, offset, new KeyBagType());
				if (!this.BagValue.IsDecoded)
				{
					return offset;
				}
			}
			else
			{
				new CngException(224, "Unrecognized Content-Type object identifier " + this.BagId.Oid);
			}
			// Attributes are looked for only when bytes remain after the value; a SET tag (49)
			// there marks them present, anything else marks them absent.
			if (offset < data.Length)
			{
				if (!this.attributesChecked)
				{
					this.DetectAttributes(data, offset);
				}
				if (this.BagAttributes.IsPresent())
				{
					offset = this.BagAttributes.Decode(data, offset);
				}
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
		private void DetectAttributes(byte[] data, int offset)
		{
			if (this.PeekTag(data, offset) == 49)
			{
				this.BagAttributes.SetPresent(true);
			}
			else
			{
				this.BagAttributes.SetPresent(false);
			}
			this.attributesChecked = true;
		}
	}
	internal sealed class BagTypeId : EcPublicKeyParams
	{
	}
	internal sealed class BagAttribute : Attribute2
	{
	}
	internal sealed class BagAttributeSet : Asn1Collection
	{
		public BagAttributeSet()
		{
			this.Tag = 49;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is BagAttribute))
				{
					throw new CngException(222, "Type validation error in PKCS12AttrSet.");
				}
				((BagAttribute) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override Asn1Value CreateItem()
		{
			return new BagAttribute();
		}
	}
	internal sealed class KeyBagType : PrivateKeyInfo
	{
	}
	internal sealed class ShroudedKeyBagType : EncryptedPrivateKeyInfo
	{
	}
	/// <summary>
	/// SEQUENCE of key octets followed by a version INTEGER; both are required and are handled in
	/// that order.
	/// </summary>
	internal sealed class VersionedKey : Asn1Value
	{
		internal DigestAttribute KeyData = new DigestAttribute();
		internal Asn1Integer KeyVersion = new Asn1Integer();
		public VersionedKey()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.KeyData.Encode(encoder);
			this.KeyVersion.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.KeyData.Decode(data, offset);
			if (!this.KeyData.IsDecoded)
			{
				return offset;
			}
			offset = this.KeyVersion.Decode(data, offset);
			if (!this.KeyVersion.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	internal sealed class CertBag : Asn1Value
	{
		internal CertBagOid CertBagId = new CertBagOid();
		internal ExplicitTaggedValue CertValue = new ExplicitTaggedValue(160);
		public CertBag()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.CertBagId.Encode(encoder);
			this.CertValue.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.CertBagId.Decode(data, offset);
			if (!this.CertBagId.IsDecoded)
			{
				return offset;
			}
			// Only the x509Certificate type OID gets a typed inner value, X509CertificateData,
			// read from the [0] wrapper.
			if (this.CertBagId.Oid.Equals("1.2.840.113549.1.9.22.1"))
			{
				offset = this.CertValue.ReadExplicit(data, offset, new X509CertificateData());
				if (!this.CertValue.IsDecoded)
				{
					return offset;
				}
			}
			else
			{
				new CngException(224, "Unrecognized Content-Type object identifier " + this.CertBagId.Oid);
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	internal sealed class CertBagOid : EcPublicKeyParams
	{
	}
	internal sealed class X509CertificateData : DigestAttribute
	{
	}
	internal sealed class HashOidMapper
	{
		/// <summary>
		/// Returns an empty string instead of throwing: an unlisted OID, for which GetHashName
		/// throws CngException, and a null OID, which fails on oid.Equals, both yield an empty
		/// string.
		/// </summary>
		public static string TryGetHashName(string oid)
		{
			string result;
			try
			{
				result = HashOidMapper.GetHashName(oid);
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Maps both plain digest OIDs and RSA signature OIDs to one lower-case hash name; for
		/// example 1.3.14.3.2.26 and 1.2.840.113549.1.1.5 both give "sha1". The SHA-224 pair is
		/// tested last, and any OID not listed throws CngException.
		/// </summary>
		public static string GetHashName(string oid)
		{
			string result;
			if (oid.Equals("1.2.840.113549.2.5"))
			{
				result = "md5";
			}
			else if (oid.Equals("1.3.14.3.2.26") || oid.Equals("1.2.840.113549.1.1.5"))
			{
				result = "sha1";
			}
			else if (oid.Equals("2.16.840.1.101.3.4.2.1") || oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.3.2"))
			{
				result = "sha256";
			}
			else if (oid.Equals("2.16.840.1.101.3.4.2.2") || oid.Equals("1.2.840.113549.1.1.12"))
			{
				result = "sha384";
			}
			else if (oid.Equals("2.16.840.1.101.3.4.2.3") || oid.Equals("1.2.840.113549.1.1.13"))
			{
				result = "sha512";
			}
			else
			{
				if (!oid.Equals("2.16.840.1.101.3.4.2.4") && !oid.Equals("1.2.840.113549.1.1.14"))
				{
					throw new CngException("Unknown hash oid:" + oid);
				}
				result = "sha224";
			}
			return result;
		}
		/// <summary>
		/// Only the RSASSA-PSS OID yields "RSASSA-PSS"; every other value, listed or not, is
		/// reported as "RSASSA-PKCS1-v1_5".
		/// </summary>
		public static string GetSignatureAlgorithmName(string oid)
		{
			string result;
			if (oid.Equals("1.2.840.113549.1.1.10"))
			{
				result = "RSASSA-PSS";
			}
			else
			{
				result = "RSASSA-PKCS1-v1_5";
			}
			return result;
		}
	}
	internal sealed class AttributeTypeOid : EcPublicKeyParams
	{
	}
	/// <summary>
	/// The value is decoded with tag checking off, so any ASN.1 type is accepted after the type
	/// OID.
	/// </summary>
	internal sealed class AttributeTypeAndValue : Asn1Value
	{
		internal AttributeTypeOid AttributeType = new AttributeTypeOid();
		internal Asn1Value AttributeValue = new Asn1Value();
		public AttributeTypeAndValue()
		{
			this.Tag = 48;
			this.AttributeValue.SetCheckTag(false);
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.AttributeType.Encode(encoder);
			this.AttributeValue.Encode(encoder);
			encoder.WrapAsSequence();
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.AttributeType.Decode(data, offset);
			if (!this.AttributeType.IsDecoded)
			{
				return offset;
			}
			offset = this.AttributeValue.Decode(data, offset);
			if (!this.AttributeValue.IsDecoded)
			{
				return offset;
			}
			// CaptureRaw is reached only after the value has decoded completely.
			this.AttributeValue.CaptureRaw();
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	internal sealed class AttributeValueSet : Asn1Collection
	{
		public AttributeValueSet()
		{
			this.Tag = 49;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is Asn1Value))
				{
					throw new CngException(222, "Type validation error in SetOfAttributeValues.");
				}
				((Asn1Value) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override Asn1Value CreateItem()
		{
			return new Asn1Value();
		}
	}
	internal class Attribute2 : Asn1Value
	{
		internal AttributeTypeOid AttributeTypeId = new AttributeTypeOid();
		internal AttributeValueSet AttributeValues = new AttributeValueSet();
		public Attribute2()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.AttributeTypeId.Encode(encoder);
			this.AttributeValues.Encode(encoder);
			encoder.WrapAsSequence();
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.AttributeTypeId.Decode(data, offset);
			if (!this.AttributeTypeId.IsDecoded)
			{
				return offset;
			}
			offset = this.AttributeValues.Decode(data, offset);
			if (!this.AttributeValues.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	internal sealed class AttributeSet : Asn1Collection
	{
		public AttributeSet()
		{
			this.Tag = 49;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is Attribute2))
				{
					throw new CngException(222, "Type validation error in SetOfAttributeValues.");
				}
				((Attribute2) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		/// <summary>
		/// Records the raw content bytes of the set, this.Length bytes starting at offset, before
		/// the base collection decodes the items from the same position.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			this.RawValue = ByteUtility.Slice(data, offset, this.Length);
			return base.DecodeContent(data, offset);
		}
		protected internal override Asn1Value CreateItem()
		{
			return new Attribute2();
		}
	}
	internal sealed class RelativeDistinguishedName : Asn1Collection
	{
		public RelativeDistinguishedName()
		{
			this.Tag = 49;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is AttributeTypeAndValue))
				{
					throw new CngException(222, "Type validation error in RDNSequence.");
				}
				((AttributeTypeAndValue) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override Asn1Value CreateItem()
		{
			return new AttributeTypeAndValue();
		}
	}
	internal sealed class RdnSequence : Asn1Collection
	{
		public RdnSequence()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is RelativeDistinguishedName))
				{
					throw new CngException(222, "Type validation error in RDNSequence.");
				}
				((RelativeDistinguishedName) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override Asn1Value CreateItem()
		{
			return new RelativeDistinguishedName();
		}
	}
	/// <summary>
	/// Decodes its bytes through an RdnSequence while also keeping the raw bytes consumed, so
	/// Encode can write them back unchanged.
	/// </summary>
	internal sealed class ChunkedOctetString : Asn1Value
	{
		internal byte[] Content;
		internal RdnSequence Chunks = new RdnSequence();
		public override void Encode(AsnEncoder output)
		{
			// Captured raw bytes take priority; the chunks are re-encoded only when nothing was
			// captured.
			if (this.Content != null)
			{
				output.WriteRaw(this.Content);
				return;
			}
			this.Chunks.Encode(output);
		}
		/// <summary>
		/// Returns at once if already decoded. Each call appends the bytes the chunk decoder
		/// consumed to Content: if a first call consumes 10 bytes and a second 5 more, Content
		/// holds 15 bytes in input order. IsDecoded follows the chunk decoder, so a call that stops
		/// early leaves the instance open for another call.
		/// </summary>
		public override int Decode(byte[] data, int offset)
		{
			if (base.IsDecoded)
			{
				return offset;
			}
			int start = offset;
			offset = this.Chunks.Decode(data, offset);
			if (this.Content == null)
			{
				this.Content = ByteUtility.Slice(data, start, offset - start);
			}
			else
			{
				byte[] array = new byte[this.Content.Length + (offset - start)];
				ArrayUtility.Copy(this.Content, 0, array, 0, this.Content.Length);
				ArrayUtility.Copy(data, start, array, this.Content.Length, offset - start);
				this.Content = array;
			}
			base.IsDecoded = this.Chunks.IsDecoded;
			return offset;
		}
	}
	internal sealed class PrimitiveOctetString : Asn1OctetString
	{
		internal byte[] PrimitiveContent;
		public override void Encode(AsnEncoder output)
		{
			if (this.PrimitiveContent != null)
			{
				output.WriteTagged(this.PrimitiveContent, this.Tag);
				return;
			}
			base.Encode(output);
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// Content bytes are kept only for a non-zero length; with them, Encode writes the
			// captured bytes under this tag instead of using the base encoding.
			if (this.Length > 0)
			{
				this.PrimitiveContent = ByteUtility.Slice(data, offset, this.Length);
			}
			return base.DecodeContent(data, offset);
		}
	}
	internal sealed class EncapsulatedContent : Asn1Value
	{
		internal ChunkedOctetString ChunkedPart = new ChunkedOctetString();
		internal PrimitiveOctetString PrimitivePart = new PrimitiveOctetString();
		public EncapsulatedContent()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.ChunkedPart.Encode(encoder);
			this.PrimitivePart.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.ChunkedPart.Decode(data, offset);
			if (!this.ChunkedPart.IsDecoded)
			{
				return offset;
			}
			offset = this.PrimitivePart.Decode(data, offset);
			if (!this.PrimitivePart.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	internal sealed class CipherParameters : Asn1Value
	{
		internal Asn1Integer Version = new Asn1Integer();
		internal DigestAttribute IvBytes = new DigestAttribute();
		public CipherParameters()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.Version.Encode(encoder);
			this.IvBytes.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Version.Decode(data, offset);
			if (!this.Version.IsDecoded)
			{
				return offset;
			}
			offset = this.IvBytes.Decode(data, offset);
			if (!this.IvBytes.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// Parameters made of three optional context-tagged algorithms, [0], [1] and [2], with [0]
	/// defaulting to SHA-1. The empty DecodeOid turns off the base class's OID decoding, since this
	/// value is read as a SEQUENCE of tagged fields.
	/// </summary>
	internal sealed class TaggedAlgorithms : EcPublicKeyParams
	{
		internal AlgorithmIdentifier TagZeroAlgorithm = new AlgorithmIdentifier();
		internal MaskGenAlgorithm TagOneAlgorithm = new MaskGenAlgorithm();
		internal AlgorithmIdentifier TagTwoAlgorithm = new AlgorithmIdentifier();
		public TaggedAlgorithms()
		{
			this.Tag = 48;
			this.TagZeroAlgorithm.AlgorithmOid.Oid = "1.3.14.3.2.26";
		}
		protected internal override void DecodeOid()
		{
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// The fields are tried in tag order [0], [1], [2], each only if its tag comes next. A
			// present field is read as a generic value with that tag and its raw contents are
			// parsed into a fresh typed object; an absent field keeps its default.
			if (this.PeekTag(data, offset) == 160)
			{
				Asn1Value tagZero = new Asn1Value();
				tagZero.SetTag(160);
				offset = tagZero.Decode(data, offset);
				this.TagZeroAlgorithm = new AlgorithmIdentifier();
				this.TagZeroAlgorithm.DecodeFrom(tagZero.RawValue);
			}
			if (this.PeekTag(data, offset) == 161)
			{
				Asn1Value tagOne = new Asn1Value();
				tagOne.SetTag(161);
				offset = tagOne.Decode(data, offset);
				this.TagOneAlgorithm = new MaskGenAlgorithm();
				this.TagOneAlgorithm.DecodeFrom(tagOne.RawValue);
			}
			if (this.PeekTag(data, offset) == 162)
			{
				Asn1Value tagTwo = new Asn1Value();
				tagTwo.SetTag(162);
				offset = tagTwo.Decode(data, offset);
				this.TagTwoAlgorithm = new AlgorithmIdentifier();
				this.TagTwoAlgorithm.DecodeFrom(tagTwo.RawValue);
			}
			// Marks the value decoded directly, whether or not any of the three fields was
			// present.
			this.IsDecoded = true;
			return offset;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			// DER leaves out fields equal to their default, so [0] and [1] are written only when
			// their hash is not SHA-1; [2] is always written.
			if (!this.TagZeroAlgorithm.AlgorithmOid.Oid.Equals("1.3.14.3.2.26"))
			{
				AsnEncoder tagZero = new AsnEncoder();
				this.TagZeroAlgorithm.Encode(tagZero);
				tagZero.WrapWithTag(160);
				encoder.Write(tagZero.ToArray());
			}
			if (!this.TagOneAlgorithm.HashAlgorithm.AlgorithmOid.Oid.Equals("1.3.14.3.2.26"))
			{
				AsnEncoder tagOne = new AsnEncoder();
				this.TagOneAlgorithm.Encode(tagOne);
				tagOne.WrapWithTag(161);
				encoder.Write(tagOne.ToArray());
			}
			AsnEncoder tagTwo = new AsnEncoder();
			this.TagTwoAlgorithm.Encode(tagTwo);
			tagTwo.WrapWithTag(162);
			encoder.Write(tagTwo.ToArray());
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
	}
	/// <summary>
	/// Algorithm OID with optional parameters. Parameters start present with tag checking off, so
	/// any type is accepted, until decoding decides otherwise.
	/// </summary>
	internal class AlgorithmIdentifier : Asn1Value
	{
		public Asn1Value Parameters = new Asn1Value();
		internal EcPublicKeyParams AlgorithmOid = new EcPublicKeyParams();
		private bool parametersChecked;
		public AlgorithmIdentifier()
		{
			this.Tag = 48;
			this.Parameters.SetCheckTag(false);
			this.Parameters.SetPresent(true);
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.AlgorithmOid.Encode(encoder);
			if (this.Parameters.IsPresent())
			{
				this.Parameters.Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.AlgorithmOid.Decode(data, offset);
			// Stops after the OID if it did not decode, or when an indefinite-length value has at
			// most one byte left after it.
			if (!this.AlgorithmOid.IsDecoded || (this.IndefiniteLength && offset + 1 >= data.Length))
			{
				return offset;
			}
			if (!this.parametersChecked)
			{
				this.CheckParameters(this.AlgorithmOid.ValueOffset + this.AlgorithmOid.Length, data, offset);
			}
			if (this.Parameters.IsPresent())
			{
				// Well-known OIDs select typed parameters: RSASSA-PSS, EC public key, RSAES-OAEP,
				// the OAEP pSpecified source and RC2-CBC. Any other OID keeps the generic value,
				// which accepts any tag.
				if (this.AlgorithmOid.Oid.Equals("1.2.840.113549.1.1.10"))
				{
					this.Parameters = new PssParameters();
				}
				else if (this.AlgorithmOid.Oid.Equals("1.2.840.10045.2.1"))
				{
					this.Parameters = new EcPublicKeyParams();
				}
				else if (this.AlgorithmOid.Oid.Equals("1.2.840.113549.1.1.7"))
				{
					this.Parameters = new TaggedAlgorithms();
				}
				else if (this.AlgorithmOid.Oid.Equals("1.2.840.113549.1.1.9"))
				{
					this.Parameters = new DigestAttribute();
				}
				else if (this.AlgorithmOid.Oid.Equals("1.2.840.113549.3.2"))
				{
					this.Parameters = new CipherParameters();
				}
				offset = this.Parameters.Decode(data, offset);
				if (!this.Parameters.IsDecoded)
				{
					return offset;
				}
				this.Parameters.CaptureRaw();
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
		/// <summary>
		/// Decides once whether parameters follow the OID. For an indefinite length they are absent
		/// when the next two bytes are zero, the end-of-contents marker; for a definite length they
		/// are absent when consumed, the OID's ValueOffset plus its Length, is at least this
		/// element's Length. Otherwise presence stays as it was.
		/// </summary>
		protected internal void CheckParameters(int consumed, byte[] data, int offset)
		{
			if (this.IndefiniteLength)
			{
				if (this.PeekTag(data, offset) == 0 && this.PeekTag(data, offset + 1) == 0)
				{
					this.Parameters.SetPresent(false);
				}
			}
			else if (consumed >= this.Length)
			{
				this.Parameters.SetPresent(false);
			}
			this.parametersChecked = true;
		}
	}
	internal sealed class DigestAlgorithmIdentifier : AlgorithmIdentifier
	{
	}
	internal sealed class SignatureAlgorithmIdentifier : AlgorithmIdentifier
	{
	}
	internal sealed class NullParameters : DigestAttribute
	{
	}
	internal sealed class VersionNumber : Asn1Integer
	{
	}
	/// <summary>
	/// Tag 128 is a context-specific [0] primitive value.
	/// </summary>
	internal sealed class ContextTaggedSequence : DigestAttribute
	{
		public ContextTaggedSequence()
		{
			this.Tag = 128;
		}
	}
	/// <summary>
	/// SEQUENCE whose second field depends on the version: 0 uses the nested TagZeroContent, 2 uses
	/// the [0] primitive TagTwoContent, and any other version has neither, going straight to the
	/// digest algorithm and the trailing value. Encode and DecodeContent apply the same rule, so
	/// they stay symmetric.
	/// </summary>
	internal sealed class ContentEncryptionInfo : Asn1Value
	{
		internal VersionNumber Version = new VersionNumber();
		internal EncapsulatedContent TagZeroContent = new EncapsulatedContent();
		internal ContextTaggedSequence TagTwoContent = new ContextTaggedSequence();
		internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();
		internal NullParameters NullParams = new NullParameters();
		public ContentEncryptionInfo()
		{
			this.Tag = 48;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.Version.Encode(encoder);
			if (this.Version.Value == 0)
			{
				this.TagZeroContent.Encode(encoder);
			}
			else if (this.Version.Value == 2)
			{
				this.TagTwoContent.Encode(encoder);
			}
			this.DigestAlgorithm.Encode(encoder);
			this.NullParams.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Version.Decode(data, offset);
			if (!this.Version.IsDecoded)
			{
				return offset;
			}
			if (this.Version.Value == 0)
			{
				offset = this.TagZeroContent.Decode(data, offset);
				if (!this.TagZeroContent.IsDecoded)
				{
					return offset;
				}
			}
			else if (this.Version.Value == 2)
			{
				offset = this.TagTwoContent.Decode(data, offset);
				if (!this.TagTwoContent.IsDecoded)
				{
					return offset;
				}
			}
			offset = this.DigestAlgorithm.Decode(data, offset);
			if (!this.DigestAlgorithm.IsDecoded)
			{
				return offset;
			}
			offset = this.NullParams.Decode(data, offset);
			if (!this.NullParams.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	internal sealed class DigestAlgorithmId : EcPublicKeyParams
	{
	}
	internal sealed class ContentEncryptionInfoSet : Asn1Collection
	{
		public ContentEncryptionInfoSet()
		{
			this.Tag = 49;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			for (int i = 0; i < this.Items.Size(); i++)
			{
				if (!(this.Items.Get(i) is ContentEncryptionInfo))
				{
					throw new CngException(222, "Type validation error in RDNSequence.");
				}
				((ContentEncryptionInfo) this.Items.Get(i)).Encode(encoder);
			}
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override Asn1Value CreateItem()
		{
			return new ContentEncryptionInfo();
		}
	}
	internal sealed class SignerDigestInfo : Asn1Value
	{
		internal DigestAlgorithmId DigestAlgorithm = new DigestAlgorithmId();
		internal SignatureAlgorithmIdentifier SignatureAlgorithm = new SignatureAlgorithmIdentifier();
		internal TaggedContent TaggedValue;
		/// <summary>
		/// Without a handler the tagged value uses tag 128 (primitive [0]); with a handler it uses
		/// tag 160 (constructed [0]). The choice is fixed at construction.
		/// </summary>
		public SignerDigestInfo()
		{
			this.Tag = 48;
			this.TaggedValue = new TaggedContent();
			this.TaggedValue.SetTag(128);
		}
		public SignerDigestInfo(CmsContentHandler handler)
		{
			this.Tag = 48;
			this.TaggedValue = new TaggedContent(handler);
			this.TaggedValue.SetTag(160);
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.DigestAlgorithm.Encode(encoder);
			this.SignatureAlgorithm.Encode(encoder);
			this.TaggedValue.Encode(encoder);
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
			offset = this.SignatureAlgorithm.Decode(data, offset);
			if (!this.SignatureAlgorithm.IsDecoded)
			{
				return offset;
			}
			offset = this.TaggedValue.Decode(data, offset);
			if (!this.TaggedValue.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// SEQUENCE of version, a set of ContentEncryptionInfo entries and one SignerDigestInfo; the
	/// constructor taking a handler passes it down to the signer's tagged value.
	/// </summary>
	internal sealed class SignedDataInfo : Asn1Value
	{
		internal VersionNumber Version = new VersionNumber();
		internal ContentEncryptionInfoSet DigestAlgorithms = new ContentEncryptionInfoSet();
		internal SignerDigestInfo SignerInfo;
		public SignedDataInfo()
		{
			this.Tag = 48;
			this.SignerInfo = new SignerDigestInfo();
		}
		public SignedDataInfo(CmsContentHandler handler)
		{
			this.Tag = 48;
			this.SignerInfo = new SignerDigestInfo(handler);
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.Version.Encode(encoder);
			this.DigestAlgorithms.Encode(encoder);
			this.SignerInfo.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Version.Decode(data, offset);
			if (!this.Version.IsDecoded)
			{
				return offset;
			}
			offset = this.DigestAlgorithms.Decode(data, offset);
			if (!this.DigestAlgorithms.IsDecoded)
			{
				return offset;
			}
			offset = this.SignerInfo.Decode(data, offset);
			if (!this.SignerInfo.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
	}
	/// <summary>
	/// Explicit context wrapper holding one inner value; the default tag is 160, context [0]
	/// constructed.
	/// </summary>
	internal sealed class ExplicitTaggedValue : Asn1Value
	{
		internal Asn1Value InnerValue;
		public ExplicitTaggedValue()
		{
			this.Tag = 160;
		}
		public ExplicitTaggedValue(int tag)
		{
			this.Tag = tag;
		}
		public override void Encode(AsnEncoder output)
		{
			AsnEncoder encoder = new AsnEncoder();
			this.InnerValue.Encode(encoder);
			encoder.WrapWithTag(this.Tag);
			output.Write(encoder.ToArray());
		}
		/// <summary>
		/// Already decoded values return the offset untouched. base.Decode reads this wrapper, and
		/// since DecodeContent here returns the offset unchanged, the inner bytes are left for
		/// InnerValue, which defaults to a generic value when none was set.
		/// </summary>
		public override int Decode(byte[] data, int offset)
		{
			if (this.IsDecoded)
			{
				return offset;
			}
			offset = base.Decode(data, offset);
			if (this.InnerValue == null)
			{
				this.InnerValue = new Asn1Value();
			}
			offset = this.InnerValue.Decode(data, offset);
			if (!this.InnerValue.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
		/// <summary>
		/// Like Decode but lets the caller choose the inner type. The given value is used only
		/// while InnerValue is still null, so on a repeated call the first inner value is kept and
		/// the new one ignored. Unlike Decode it does not check IsDecoded first.
		/// </summary>
		public int ReadExplicit(byte[] data, int offset, Asn1Value value)
		{
			offset = base.Decode(data, offset);
			if (this.InnerValue == null)
			{
				this.InnerValue = value;
			}
			offset = this.InnerValue.Decode(data, offset);
			if (!this.InnerValue.IsDecoded)
			{
				return offset;
			}
			offset = FinishDecode(data, offset);
			return offset;
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			return offset;
		}
	}
}
