/*
 * Element with ExpectedTag 12 that encodes its Content through writer.S.
 */
namespace DataAccess
{
	internal sealed class Asn1Utf8String : Asn1Element
	{
		public Asn1Utf8String()
		{
			ExpectedTag = 12;
		}
		public override void Encode(Asn1Reader writer)
		{
			writer.S(this.Content, this.ExpectedTag);
		}
	}
}
