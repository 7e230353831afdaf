/*
 * Element with ExpectedTag 5 that encodes through writer.GW.
 */
namespace DataAccess
{
	internal sealed class Asn1Null : Asn1Element
	{
		public Asn1Null()
		{
			ExpectedTag = 5;
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.GW(ExpectedTag);
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// DecodeFrom finishes zero-length elements before reaching this method, so a nonzero
			// length here means the element carries content.
			if (ContentLength != 0)
			{
				throw new EdiException(446, "Error decoding: malformed NULL.");
			}
			return offset;
		}
	}
}
