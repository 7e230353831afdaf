/*
 * Frame of type 13 whose payload is a single push id limit; Connect sends one on the control
 * stream when the connection's limit is positive.
 */
using System.Text;
namespace DataAccess
{
	sealed class MaxPushIdFrame : Http3Frame
	{
		/// <summary>
		/// -1 until set or read; BeforeWrite encodes whatever value it holds.
		/// </summary>
		private long maxPushId = -1;
		public MaxPushIdFrame()
		{
			frameType = 13L;
		}
		public void SetMaxPushId(long pushId)
		{
			maxPushId = pushId;
		}
		protected internal override void BeforeWrite()
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			buffer.WriteVarInt(maxPushId);
			SetPayload(buffer.ToArray());
		}
		protected internal override void AfterRead()
		{
			PacketBuffer2 reader;
			reader = new PacketBuffer2(payload);
			maxPushId = reader.GetDataLength();
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.MaxPushId] Length(" + payload.Length + "), PushId(" + maxPushId + ")");
			return text.ToString();
		}
	}
}
