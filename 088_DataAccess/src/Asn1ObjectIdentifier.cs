/*
 * Object identifier element. After decoding, Content is split into base-128 subidentifiers and
 * rendered as a dotted string in OidValue, which Encode passes to writer.D.
 */
using System.Text;

namespace DataAccess
{
	internal partial class Asn1ObjectIdentifier : Asn1Element
	{
		public Asn1ObjectIdentifier()
		{
			base.ExpectedTag = 6;
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.D(this.OidValue, base.ExpectedTag);
		}

		protected internal override void OnDecoded()
		{
			this.OidValue = Asn1ObjectIdentifier.FormatOid(this.ParseSubidentifiers());
		}

		private int[] ParseSubidentifiers()
		{
			// Slot 0 is left free so that the first encoded value, stored at index 1, can later be
			// split into two arcs. At most 254 subidentifiers fit.
			int count = 1;
			int[] buffer = new int[255];
			if (this.ContentLength == 0)
			{
				throw new EdiException(446, "Error decoding.");
			}
			int position = 0;
			int remaining = this.ContentLength;
			while (remaining > 0)
			{
				int value = 0;
				int current;
				do
				{
					if (remaining <= 0 || position >= base.Content.Length)
					{
						throw new EdiException(446, "Error decoding.");
					}
					current = ((int)base.Content[position++] & 255);
					// Seven more bits are about to be shifted in, so any set bit from bit 25
					// upward would overflow 32 bits.
					if ((value & -33554432) != 0)
					{
						throw new EdiException(446, "Error decoding: subidentifier too loong.");
					}
					value = (value << 7) + (current & -129);
					remaining--;
				}
				while ((current & 128) != 0);
				if (count == 255)
				{
					throw new EdiException(446, "Error decoding: MaxObjID value (255) has been reached.");
				}
				buffer[count++] = value;
			}
			int[] result = new int[count];
			ArrayUtil.C(buffer, 0, result, 0, count);
			// The first encoded value v becomes v / 40 and v % 40. For example, the content 2A 86
			// 48 yields 42 and 840, which gives 1.2.840.
			int firstPair = result[1];
			result[0] = firstPair / 40;
			result[1] = firstPair % 40;
			return result;
		}

		private static string FormatOid(int[] parts)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int length = parts.Length;
			for (int i = 0; i < length; i++)
			{
				// The mask prints a value with bit 31 set as a positive number.
				stringBuilder.Append(0xFFFFFFFFL & (long)parts[i]);
				if (i < length - 1)
				{
					stringBuilder.Append('.');
				}
			}
			return stringBuilder.ToString();
		}

		internal string OidValue;
	}
}
