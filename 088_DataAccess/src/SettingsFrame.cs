/*
 * Frame of type 4 whose payload is a list of setting id and value pairs. BeforeWrite emits max
 * field section size (id 6) only when it is not negative, and QPACK table capacity (id 1) and
 * blocked streams (id 7) only when they are positive. AfterRead reads every pair and keeps ids 6,
 * 1 and 7.
 */
using System.Text;
namespace DataAccess
{
	sealed class SettingsFrame : Http3Frame
	{
		private long qpackMaxTableCapacity = 0;
		/// <summary>
		/// -1 means not present: BeforeWrite leaves it out, and a parsed frame without id 6 reports
		/// -1.
		/// </summary>
		private long maxFieldSectionSize = -1;
		/// <summary>
		/// Defaults to 10, so a peer SETTINGS frame that omits id 7 still reports 10, while an
		/// omitted table capacity reports 0.
		/// </summary>
		private long qpackMaxBlockedStreams = 10;
		public SettingsFrame()
		{
			frameType = 4L;
		}
		public long GetMaxFieldSectionSize()
		{
			return maxFieldSectionSize;
		}
		public long GetQpackMaxTableCapacity()
		{
			return qpackMaxTableCapacity;
		}
		public void SetQpackMaxTableCapacity(long capacity)
		{
			qpackMaxTableCapacity = capacity;
		}
		public long GetQpackMaxBlockedStreams()
		{
			return qpackMaxBlockedStreams;
		}
		public void SetQpackMaxBlockedStreams(long count)
		{
			qpackMaxBlockedStreams = count;
		}
		protected internal override void BeforeWrite()
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			if (maxFieldSectionSize >= 0)
			{
				buffer.WriteVarInt(6L);
				buffer.WriteVarInt(maxFieldSectionSize);
			}
			if (qpackMaxTableCapacity > 0)
			{
				buffer.WriteVarInt(1L);
				buffer.WriteVarInt(qpackMaxTableCapacity);
			}
			if (qpackMaxBlockedStreams > 0)
			{
				buffer.WriteVarInt(7L);
				buffer.WriteVarInt(qpackMaxBlockedStreams);
			}
			SetPayload(buffer.ToArray());
		}
		protected internal override void AfterRead()
		{
			PacketBuffer2 reader;
			reader = new PacketBuffer2(payload);
			long id;
			while (reader.GetRemaining() > 0)
			{
				id = reader.GetDataLength();
				if (id == 6)
				{
					maxFieldSectionSize = reader.GetDataLength();
				}
				else if (id == 1)
				{
					qpackMaxTableCapacity = reader.GetDataLength();
				}
				else if (id == 7)
				{
					qpackMaxBlockedStreams = reader.GetDataLength();
				}
				else
				{
					// The value of an unknown id is read and discarded so the next pair stays
					// aligned.
					reader.GetDataLength();
				}
			}
		}
		public override string ToString()
		{
			StringBuilder text;
			text = new StringBuilder();
			text.Append("[Http3.Settings] Length(" + payload.Length + "), MaxFieldSectionSize(" + maxFieldSectionSize + "), ");
			text.Append("QPackMaxTableCapacity(" + qpackMaxTableCapacity + "), QPackMaxBlockedStreams(" + qpackMaxBlockedStreams + ")");
			return text.ToString();
		}
	}
}
