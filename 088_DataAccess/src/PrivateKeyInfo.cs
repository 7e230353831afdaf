/*
 * A SEQUENCE of an octet-string salt followed by an integer iteration count, encoded and decoded
 * in that order. Like EncryptionParams, a partial decode returns the offset reached so a later
 * call can continue.
 */
namespace DataAccess
{
	internal sealed class PrivateKeyInfo : Asn1Element
	{
		internal Asn1OctetString salt = new Asn1OctetString();
		internal Asn1Integer iterations = new Asn1Integer();
		public PrivateKeyInfo()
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
}
