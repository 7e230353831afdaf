/*
 * Forms the base of the HTTP/3 frames: a frame is a type plus a payload, written as a
 * variable-length type followed by the payload. Subclasses turn their fields into the payload in
 * BeforeWrite and read them back in AfterRead. Parse takes one frame off the front of a receive
 * buffer and removes its bytes, or restores the position and returns null when the frame is not
 * yet complete.
 */
using System;
namespace DataAccess
{
	class Http3Frame
	{
		protected internal long frameType = 0;
		public long GetFrameType()
		{
			return frameType;
		}
		protected internal byte[] payload = EmptyBytes.hmj;
		public void WriteTo(PacketBuffer2 buffer)
		{
			BeforeWrite();
			buffer.WriteVarInt(frameType);
			buffer.WriteBytes2(payload);
		}
		/// <summary>
		/// AfterRead runs only for a non-empty payload, so subclass fields otherwise keep their
		/// defaults.
		/// </summary>
		public void ReadPayload(byte[] data)
		{
			payload = StringUtil2.n(data);
			if (payload.Length > 0)
			{
				AfterRead();
			}
		}
		protected internal virtual void BeforeWrite()
		{
		}
		protected internal virtual void AfterRead()
		{
		}
		protected internal void SetPayload(byte[] data)
		{
			if (data == null)
			{
				payload = EmptyBytes.hmj;
			}
			payload = StringUtil2.n(data);
		}
		/// <summary>
		/// Needs at least two bytes for the type and length. A length outside int range throws
		/// EdiException 514. Unknown types are skipped whole, and parsing recurses on the remaining
		/// bytes. Consumed bytes are removed and the buffer is rewound, so the next call starts at
		/// position 0.
		/// </summary>
		public static Http3Frame Parse(PacketBuffer2 buffer)
		{
			if (((PacketBuffer3)buffer).GetDataLength() < 2)
			{
				return null;
			}
			int type;
			type = -1;
			int length;
			length = -1;
			long frameLength;
			int start;
			start = ((PacketBuffer3)buffer).GetPosition();
			Http3Frame frame;
			frame = null;
			try
			{
				type = (int) buffer.GetDataLength();
				frameLength = buffer.GetDataLength();
			}
			catch (Exception)
			{
				buffer.SetPosition(start);
				return null;
			}
			if (frameLength < 0 || frameLength > int.MaxValue)
			{
				throw new EdiException(514, "Invalid frame length: " + frameLength);
			}
			length = (int) frameLength;
			if (buffer.GetRemaining() < length)
			{
				buffer.SetPosition(start);
				return null;
			}
			switch (type)
			{
			case 0:
				frame = (new DataFrame());
				break;
			case 1:
				frame = (new HeadersFrame());
				break;
			case 3:
				frame = (new CancelPushFrame());
				break;
			case 4:
				frame = (new SettingsFrame());
				break;
			case 5:
				frame = (new PushPromiseFrame());
				break;
			case 7:
				frame = (new GoAwayFrame());
				break;
			case 13:
				frame = (new MaxPushIdFrame());
				break;
			default:
				if (length > 0)
				{
					buffer.ReadBytes(length);
				}
				buffer.RemoveRange(0, ((PacketBuffer3)buffer).GetPosition());
				buffer.Rewind();
				return Parse(buffer);
			}
			frame.ReadPayload(buffer.ReadBytes(length));
			buffer.RemoveRange(0, ((PacketBuffer3)buffer).GetPosition());
			buffer.Rewind();
			return frame;
		}
	}
}
