/*
 * Element with ExpectedTag 4 whose Content can be given at construction and is encoded through
 * writer.S.
 */
namespace DataAccess
{
	internal partial class Asn1OctetString : Asn1Element
	{
		public Asn1OctetString()
		{
			ExpectedTag = 4;
		}

		public Asn1OctetString(byte[] content)
		{
			ExpectedTag = 4;
			Content = content;
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.S(this.Content, this.ExpectedTag);
		}
	}
}
