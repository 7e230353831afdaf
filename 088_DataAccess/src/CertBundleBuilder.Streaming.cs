using System.IO;

namespace DataAccess
{
	internal sealed partial class CertBundleBuilder
	{
		// EncodedContentStream's streaming form of the ContentInfo it builds with an empty content (the caller settles it):
		// the DER encoding again with every constructed value in BER's indefinite length (tag, 0x80, ..., 00 00) and the
		// empty OCTET STRING where the content goes as a constructed one (24 80 ... 00 00); V is the offset inside it, where
		// the caller puts its OCTET STRING chunks (the bytes before V are its header, the rest its footer).
		public SignedCms R()
		{
			MemoryStream output = new MemoryStream();
			int contentOffset = -1;
			Reencode(GetEncoded(), 0, GetEncoded().Length, output, ref contentOffset);
			return new SignedCms(output.ToArray(), contentOffset);
		}

		private static void Reencode(byte[] der, int start, int end, MemoryStream output, ref int contentOffset)
		{
			int position = start;
			while (position < end)
			{
				int tag = der[position++];
				int length = der[position++];
				if ((length & 0x80) != 0)
				{
					int lengthBytes = length & 0x7F;
					length = 0;
					for (int k = 0; k < lengthBytes; k++)
					{
						length = (length << 8) | der[position++];
					}
				}
				if ((tag & 0x20) != 0)
				{
					output.WriteByte((byte)tag);
					output.WriteByte(0x80);
					Reencode(der, position, position + length, output, ref contentOffset);
					output.WriteByte(0);
					output.WriteByte(0);
				}
				else if (tag == 4 && length == 0 && contentOffset < 0)
				{
					output.WriteByte(0x24);
					output.WriteByte(0x80);
					contentOffset = (int)output.Length;
					output.WriteByte(0);
					output.WriteByte(0);
				}
				else
				{
					output.Write(der, position - HeaderLengthOf(length) - 1, HeaderLengthOf(length) + 1 + length);
				}
				position += length;
			}
		}

		// the bytes of a DER length field for a length
		private static int HeaderLengthOf(int length)
		{
			if (length < 128)
			{
				return 1;
			}
			int bytes = 0;
			for (int rest = length; rest > 0; rest >>= 8)
			{
				bytes++;
			}
			return 1 + bytes;
		}
	}

	internal static class Asn1ElementNames
	{
		// EncodedContentStream turns the compression algorithm's parameters off with g(false) (CmsElements.cs: "turns
		// its parameters f off"): Asn1Element's SetEnabled
		public static void g(this Asn1Element element, bool enabled) { element.SetEnabled(enabled); }
	}
}
