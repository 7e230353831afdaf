/*
 * Element with ExpectedTag 2 that decodes 1 to 4 content bytes into a signed IntegerValue and
 * encodes that value.
 */
namespace DataAccess
{
	internal class Asn1Integer : Asn1Element
	{
		public Asn1Integer()
		{
            base.ExpectedTag = 2;
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.b(this.IntegerValue, base.ExpectedTag);
		}

		protected internal override void OnDecoded()
		{
			if (this.ContentLength == 0 || this.ContentLength > 4 || this.Content.Length < this.ContentLength)
			{
				throw new EdiException(446, "Error decoding.");
			}
			// The value starts sign-extended from the first byte; for example, FF 38 gives -200.
			this.IntegerValue = (((this.Content[0] & 128) != 0) ? -1 : 0);
			for (int i = 0; i < this.ContentLength; i++)
			{
				this.IntegerValue = (this.IntegerValue << 8 | (int)this.Content[i] & 255);
			}
		}

		internal int IntegerValue;
	}
}
