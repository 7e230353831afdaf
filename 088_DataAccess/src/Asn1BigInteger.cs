/*
 * Element with ExpectedTag 2 that encodes its raw Content through writer.l.
 */
namespace DataAccess
{
	internal partial class Asn1BigInteger : Asn1Element
	{
		public Asn1BigInteger()
		{
			base.ExpectedTag = 2;
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.l(this.Content, this.ExpectedTag);
		}
	}
}
