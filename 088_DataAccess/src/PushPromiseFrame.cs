/*
 * Frame of type 5 whose payload is a push id followed by a QPACK field section; AfterRead splits
 * the two, taking every byte after the id as the section, and Http3Connection decodes that
 * section.
 */
using System.Text;
namespace DataAccess
{
	sealed class PushPromiseFrame : Http3Frame
	{
		private long pushId = -1;
		/// <summary>
		/// Filled only by AfterRead, so a frame with an empty payload keeps the initial value.
		/// </summary>
		private byte[] fieldSection = EmptyBytes.hmj;
		public PushPromiseFrame()
		{
			frameType = 5L;
		}
		public byte[] GetFieldSection()
		{
			return fieldSection;
		}
		protected internal override void BeforeWrite()
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			buffer.WriteVarInt(pushId);
			buffer.WriteBytes2(fieldSection);
			SetPayload(buffer.ToArray());
		}
		protected internal override void AfterRead()
		{
			PacketBuffer2 reader;
			reader = new PacketBuffer2(payload);
			pushId = reader.GetDataLength();
			fieldSection = reader.ReadBytes(reader.GetRemaining());
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.PushPromiseFrame] Length(" + payload.Length + "), PushId(" + pushId + "), EncodedFieldSection(" + StringUtil2.xd(fieldSection) + ")");
			return text.ToString();
		}
	}
}
