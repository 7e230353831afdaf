/*
 * Holds a single id as the payload of an HTTP/3 frame of type 7; BeforeWrite encodes it and
 * AfterRead decodes it, and the log text calls it a push or stream id.
 */
using System.Text;
namespace DataAccess
{
	sealed class GoAwayFrame : Http3Frame
	{
		/// <summary>
		/// Remains -1 for a frame parsed with an empty payload, since AfterRead runs only for
		/// non-empty payloads.
		/// </summary>
		private long id = -1;
		public GoAwayFrame()
		{
			frameType = 7L;
		}
		protected internal override void BeforeWrite()
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			buffer.WriteVarInt(id);
			SetPayload(buffer.ToArray());
		}
		protected internal override void AfterRead()
		{
			PacketBuffer2 reader;
			reader = new PacketBuffer2(payload);
			id = reader.GetDataLength();
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.Goaway] Length(" + payload.Length + "), PushId/StreamId(" + id + ")");
			return text.ToString();
		}
	}
}
