/*
 * Wraps raw body bytes as an HTTP/3 frame of type 0; the payload is the data itself, with no extra
 * encoding step.
 */
using System.Text;
namespace DataAccess
{
	sealed class DataFrame : Http3Frame
	{
		public DataFrame()
		{
			frameType = 0L;
		}
		public byte[] GetData()
		{
			return payload;
		}
		public void SetData(byte[] data)
		{
			SetPayload(data);
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.Data] Length(" + payload.Length + "), Payload(" + StringUtil2.xd(payload) + ")");
			return text.ToString();
		}
	}
}
