/*
 * A SEQUENCE of a secret-type oid and a value under explicit tag [0]. The value is decoded as
 * SecretBagValue, an octet string, only for one oid; with any other oid, decoding goes straight to
 * the end of contents. SafeBag uses this type for bags whose oid marks a secret bag.
 */
using System;

namespace DataAccess
{
	internal sealed class SecretBag : Asn1Element
	{
		internal SecretBagOid secretTypeId = new SecretBagOid();
		internal Asn1ExplicitTag secretValue = new Asn1ExplicitTag(160);
		public SecretBag()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.secretTypeId.Encode(content);
			this.secretValue.Encode(content);
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.secretTypeId.DecodeFrom(data, offset);
			if (!this.secretTypeId.Complete)
			{
				return offset;
			}
			if (this.secretTypeId.OidValue.Equals("1.2.840.113549.1.9.22.1"))
			{
				offset = this.secretValue.b(data, offset, new SecretBagValue());
				if (!this.secretValue.Complete)
				{
					return offset;
				}
			}
			else
			{
				new EdiException(224, "Unrecognized Content-Type object identifier " + this.secretTypeId.OidValue);
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
	}
	internal sealed class SecretBagOid : Asn1ObjectIdentifier
	{
		public SecretBagOid()
		{
		}
	}
	internal sealed class SecretBagValue : Asn1OctetString
	{
		public SecretBagValue()
		{
		}
	}
}
