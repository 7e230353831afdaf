/*
 * Element with ExpectedTag 3 that can be built from given content and encodes through writer.vv.
 */
namespace DataAccess
{
	internal sealed class Asn1BitString : Asn1Element
	{
		public Asn1BitString()
		{
			ExpectedTag = 3;
		}

		public Asn1BitString(byte[] content)
		{
			ExpectedTag = 3;
			Content = content;
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.vv(this.Content, this.ExpectedTag);
		}
	}
}
