/*
 * Carries a single push id as the whole payload of an HTTP/3 frame of type 3: BeforeWrite encodes
 * it into the payload, and AfterRead reads it back after parsing.
 */
using System.Text;
namespace DataAccess
{
	sealed class CancelPushFrame : Http3Frame
	{
		/// <summary>
		/// Stays -1 when the frame is parsed with an empty payload, because ReadPayload then skips
		/// AfterRead.
		/// </summary>
		private long pushId = -1;
		public CancelPushFrame()
		{
			frameType = 3L;
		}
		protected internal override void BeforeWrite()
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			buffer.WriteVarInt(pushId);
			SetPayload(buffer.ToArray());
		}
		protected internal override void AfterRead()
		{
			PacketBuffer2 reader;
			reader = new PacketBuffer2(payload);
			pushId = reader.GetDataLength();
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.CancelPush] Length(" + payload.Length + "), PushId(" + pushId + ")");
			return text.ToString();
		}
	}
}
