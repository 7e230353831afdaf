/*
 * Encodes and decodes one PKCS#12 safe bag: a SEQUENCE of a bag-type oid, a value under explicit
 * tag [0] and an optional SET of attributes. The oid decides whether the [0] value is decoded as a
 * ShroudedKeyBag, SecretBag or KeyBag. With any other oid, no value is decoded and decoding moves
 * on to the attributes. BagAttributeSet holds BagAttribute children, which are oid and value-set
 * pairs.
 */
using System;

namespace DataAccess
{
	internal sealed class SafeBag : Asn1Element
	{
		private bool attributesChecked;
		internal BagTypeOid bagId = new BagTypeOid();
		/// <summary>
		/// 160 is 0xA0, the context-specific constructed tag [0].
		/// </summary>
		internal Asn1ExplicitTag bagValue = new Asn1ExplicitTag(160);
		internal BagAttributeSet bagAttributes = new BagAttributeSet();
		public SafeBag()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.bagId.Encode(content);
			this.bagValue.Encode(content);
			if (this.bagAttributes.IsEnabled())
			{
				// The set's tag is forced to 49 before encoding, whatever tag it was decoded with.
				this.bagAttributes.SetExpectedTag(49);
				this.bagAttributes.Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.bagId.DecodeFrom(data, offset);
			if (!this.bagId.Complete)
			{
				return offset;
			}
			if (this.bagId.OidValue.Equals("1.2.840.113549.1.12.10.1.2"))
			{
				offset = this.bagValue.b(data, offset, new ShroudedKeyBag());
				if (!this.bagValue.Complete)
				{
					return offset;
				}
			}
			else if (this.bagId.OidValue.Equals("1.2.840.113549.1.12.10.1.3"))
			{
				offset = this.bagValue.b(data, offset, new SecretBag());
				if (!this.bagValue.Complete)
				{
					return offset;
				}
			}
			else if (this.bagId.OidValue.Equals("1.2.840.113549.1.12.10.1.1"))
			{
				offset = this.bagValue.b(data, offset, new KeyBag());
				if (!this.bagValue.Complete)
				{
					return offset;
				}
			}
			else
			{
				new EdiException(224, "Unrecognized Content-Type object identifier " + this.bagId.OidValue);
			}
			// Attributes are looked for only when input remains after the value, and whether they
			// are present is decided once per bag.
			if (offset < data.Length)
			{
				if (!this.attributesChecked)
				{
					this.DetectAttributes(data, offset);
				}
				if (this.bagAttributes.IsEnabled())
				{
					offset = this.bagAttributes.DecodeFrom(data, offset);
				}
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
		private void DetectAttributes(byte[] data, int offset)
		{
			// Attributes are enabled when the next byte is 49, the SET tag, and disabled
			// otherwise.
			if (ReadByte(data, offset) == 49)
			{
				this.bagAttributes.SetEnabled(true);
			}
			else
			{
				this.bagAttributes.SetEnabled(false);
			}
			this.attributesChecked = true;
		}
	}
	internal sealed class BagTypeOid : Asn1ObjectIdentifier
	{
		public BagTypeOid()
		{
		}
	}
	internal sealed class BagAttribute : AttributeTypeAndValue
	{
		public BagAttribute()
		{
		}
	}
	internal sealed class BagAttributeSet : Asn1Constructed
	{
		public BagAttributeSet()
		{
			ExpectedTag = 49;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is BagAttribute))
				{
					throw new EdiException(222, "Type validation error in PKCS12AttrSet.");
				}
				((BagAttribute)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new BagAttribute();
		}
	}
	internal sealed class KeyBag : SignedPayload
	{
		public KeyBag()
		{
		}
	}
	internal sealed class ShroudedKeyBag : KeyIdentifierSequence
	{
		public ShroudedKeyBag()
		{
		}
	}
}
