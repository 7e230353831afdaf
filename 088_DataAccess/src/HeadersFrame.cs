/*
 * Carries a QPACK-encoded field section as the payload of an HTTP/3 frame of type 1;
 * Http3Connection encodes and decodes the section, and this class only holds its bytes.
 */
using System.Text;
namespace DataAccess
{
	sealed class HeadersFrame : Http3Frame
	{
		public HeadersFrame()
		{
			frameType = 1L;
		}
		public byte[] GetFieldSection()
		{
			return payload;
		}
		public void SetFieldSection(byte[] fieldSection)
		{
			SetPayload(fieldSection);
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.Headers] Length(" + payload.Length + "), EncodedFieldSection(" + StringUtil2.xd(payload) + ")");
			return text.ToString();
		}
	}
}
