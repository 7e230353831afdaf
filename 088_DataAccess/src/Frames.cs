/*
 * Encodes and decodes QUIC control frames for stream and data limits, blocking signals, connection
 * IDs, path validation, connection close and handshake completion. Each class stores its type code
 * in frameType from the constructor. WriteTo emits the type byte, then the fields in order as
 * variable-length integers or raw bytes. ReadFrom fills the same fields in the same order but does
 * not read the type byte, so the buffer must already be positioned past it. ToString gives a
 * one-line description for logs.
 */
using System.Text;

namespace DataAccess {
	internal sealed class MaxStreamDataFrame : Frame {
		public long StreamId;
		public long MaxStreamData;

		public MaxStreamDataFrame() : base() {
			frameType = 0x11;
		}

		public MaxStreamDataFrame(long d, long e) : base() {
			frameType = 0x11;
			StreamId = d;
			MaxStreamData = e;
		}

		/// <summary>
		/// Both values are read in the order WriteTo writes them, so swapping these lines would
		/// swap stream ID and limit on every received frame.
		/// </summary>
		public override void ReadFrom(PacketBuffer2 d) {
			StreamId = d.GetDataLength();
			MaxStreamData = d.GetDataLength();
		}
		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x11);
			d.WriteVarInt(StreamId);
			d.WriteVarInt(MaxStreamData);
		}
		public override string ToString() {
			return "MAX_STREAM_DATA: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")";
		}
	}

	internal sealed class MaxStreamsFrame : Frame {
		public long MaxStreams;

		public MaxStreamsFrame() : base() {
			frameType = 0x12;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			this.MaxStreams = d.GetDataLength();
		}

		/// <summary>
		/// Unlike the sibling frames, the type byte comes from frameType rather than a literal, so
		/// it is always the value the constructor set.
		/// </summary>
		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(frameType);
			d.WriteVarInt(this.MaxStreams);
		}

		public override string ToString() {
			return "MAX_STREAMS: (MaxStreams: " + this.MaxStreams + ")";
		}
	}

	internal sealed class DataBlockedFrame : Frame {
		public long MaximumData;

		public DataBlockedFrame() : base() {
			frameType = 0x14;
		}

		public DataBlockedFrame(long d) : base() {
			frameType = 0x14;
			this.MaximumData = d;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			this.MaximumData = d.GetDataLength();
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x14);
			d.WriteVarInt(this.MaximumData);
		}

		public override string ToString() {
			return "DATA_BLOCKED: (Maximum Data: " + MaximumData + ")";
		}
	}

	internal sealed class StreamDataBlockedFrame : Frame {
		public long StreamId;
		public long MaxStreamData;

		public StreamDataBlockedFrame() : base() {
			frameType = 0x15;
		}

		public StreamDataBlockedFrame(long d, long e) : base() {
			frameType = 0x15;
			StreamId = d;
			MaxStreamData = e;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			StreamId = d.GetDataLength();
			MaxStreamData = d.GetDataLength();
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x15);
			d.WriteVarInt(StreamId);
			d.WriteVarInt(MaxStreamData);
		}

		public override string ToString() {
			return "STREAM_DATA_BLOCKED: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")";
		}
	}

	internal sealed class StreamsBlockedFrame : Frame {
		public long MaxStreams;

		public StreamsBlockedFrame() : base() {
			frameType = 0x16;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			this.MaxStreams = d.GetDataLength();
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x16);
			d.WriteVarInt(this.MaxStreams);
		}

		public override string ToString() {
			// The constructor always sets frameType to 0x16, so Bidirectional prints True unless
			// frameType is changed elsewhere.
			return "STREAMS_BLOCKED: (MaxStreams: " + MaxStreams + ", Bidirectional: " + (frameType == 0x16).ToString() + ")";
		}
	}

	internal sealed class NewConnectionIdFrame : Frame {
		public long SequenceNumber;
		public long RetirePriorTo;
		public byte[] ConnectionId;
		public byte[] StatelessResetToken;

		public NewConnectionIdFrame() : base() {
			frameType = 0x18;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			SequenceNumber = d.GetDataLength();
			RetirePriorTo = d.GetDataLength();
			// The connection ID length is a single byte masked to 0..255, unlike the
			// variable-length fields before it.
			int e = d.ReadByte() & 0xFF;
			ConnectionId = d.ReadBytes(e);
			// The reset token has no length prefix and is always exactly 16 bytes, so WriteTo must
			// be given a 16-byte token for the frame to read back correctly.
			StatelessResetToken = d.ReadBytes(16);
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x18);
			d.WriteVarInt(SequenceNumber);
			d.WriteVarInt(RetirePriorTo);
			d.WriteInt8(ConnectionId.Length);
			d.WriteBytes(ConnectionId);
			// Written raw with no length, so the receiver's fixed 16-byte read depends on the
			// array length.
			d.WriteBytes(StatelessResetToken);
		}

		public override string ToString() {
			return "NEW_CONN_ID: (SeqNum: " + SequenceNumber + ", RetirePriorTo: " + RetirePriorTo + ", ConnId: " + RandomHex.ToHex(ConnectionId) + ")";
		}
	}

	internal sealed class RetireConnectionIdFrame : Frame {
		public long SequenceNumber;

		public RetireConnectionIdFrame() : base() {
			frameType = 0x19;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			this.SequenceNumber = d.GetDataLength();
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x19);
			d.WriteVarInt(this.SequenceNumber);
		}

		public override string ToString() {
			return "RETIRE_CONN_ID: (PkNum: " + this.SequenceNumber + ")";
		}
	}

	internal sealed class PathChallengeFrame : Frame {
		public byte[] Data;

		public PathChallengeFrame() : base() {
			frameType = 0x1A;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			// Path data is a fixed 8 bytes with no length prefix, so Data must hold exactly 8
			// bytes when written.
			Data = d.ReadBytes(8);
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x1A);
			d.WriteBytes(Data);
		}

		public override string ToString() {
			return "PATH_CHALLENGE: (Data: " + RandomHex.ToHex(Data) + ")";
		}
	}

	internal sealed class PathResponseFrame : Frame {
		public byte[] Data;

		public PathResponseFrame() : base() {
			frameType = 0x1B;
		}

		public override void ReadFrom(PacketBuffer2 d) {
			Data = d.ReadBytes(8);
		}

		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x1B);
			d.WriteBytes(this.Data);
		}

		public override string ToString() {
			return "PATH_RESPONSE: (Data: " + RandomHex.ToHex(this.Data) + ")";
		}
	}

	internal sealed class ConnectionCloseFrame : Frame {
		public long ErrorCode;
		public int FrameType;
		public byte[] ReasonBytes;

		/// <summary>
		/// The type code passed in selects the layout: 0x1C carries a FrameType field, while other
		/// codes do not.
		/// </summary>
		public ConnectionCloseFrame(int d) : base() {
			this.frameType = d;
		}

		public ConnectionCloseFrame(int d, long e, string f, int g) : base() {
			this.frameType = d;
			ErrorCode = e;
			FrameType = g;
			ReasonBytes = StringUtil2.GetBytes(f);
		}

		public override void ReadFrom(PacketBuffer2 d) {
			ErrorCode = d.GetDataLength();
			// Only the 0x1C variant carries the triggering frame type, so for any other code
			// FrameType keeps its default of 0.
			if (this.frameType == 0x1C) {
				FrameType = (int)d.GetDataLength();
			}
			long e = d.GetDataLength();
			// The declared reason length is checked against the unread bytes before allocating,
			// for example a length of 10 with 6 bytes left throws instead of over-reading.
			if (e < 0 || e > d.GetRemaining()) {
				throw new EdiException("Invalid reason phrase length: " + e);
			}
			ReasonBytes = d.ReadBytes((int)e);
		}

		public override void WriteTo(PacketBuffer2 d) {
			// Any frameType other than 0x1D is written with the 0x1C layout.
			if (this.frameType == 0x1D) {
				d.WriteInt8(0x1D);
				d.WriteVarInt(ErrorCode);
				d.WriteBytes2(ReasonBytes);
			}
			else {
				d.WriteInt8(0x1C);
				d.WriteVarInt(ErrorCode);
				d.WriteVarInt(FrameType);
				d.WriteBytes2(ReasonBytes);
			}
		}

		/// <summary>
		/// Marked as not ack-eliciting, so packets carrying only this frame do not count toward
		/// bytes in flight when acknowledged.
		/// </summary>
		public override bool IsAckEliciting() {
			return false;
		}

		public string GetDescription() {
			// A non-empty reason phrase takes priority over any code lookup.
			if ((ReasonBytes != null) && (ReasonBytes.Length > 0)) {
				return StringUtil2.GetString(ReasonBytes);
			}
			// Application closes have no standard code table, so only the 0x1C variant is decoded
			// further.
			if (this.frameType != 0x1C) {
				return "No error description";
			}
			// Codes 0x100 to 0x1FF carry a TLS alert in the low byte, for example 0x128 passes
			// 0x28 to the alert lookup.
			if ((ErrorCode >= 0x100) && (ErrorCode <= 0x1FF)) {
				return TlsHelper.AlertName((int)(ErrorCode - 0x100), true);
			}
			if (ErrorCode == 0) {
				return "No error";
			}
			if (ErrorCode == 1) {
				return "Implementation error";
			}
			if (ErrorCode == 2) {
				return "Server refuses a connection";
			}
			if (ErrorCode == 3) {
				return "Flow control error";
			}
			if (ErrorCode == 4) {
				return "Too many streams opened";
			}
			if (ErrorCode == 5) {
				return "Frame received in invalid stream state";
			}
			if (ErrorCode == 6) {
				return "Change to final size";
			}
			if (ErrorCode == 7) {
				return "Frame encoding error";
			}
			if (ErrorCode == 8) {
				return "Error in transport parameters";
			}
			if (ErrorCode == 9) {
				return "Too many connection IDs received";
			}
			if (ErrorCode == 10) {
				return "Generic protocol violation";
			}
			if (ErrorCode == 11) {
				return "Invalid Token received";
			}
			if (ErrorCode == 12) {
				return "Application error";
			}
			if (ErrorCode == 13) {
				return "CRYPTO data buffer overflowed";
			}
			if (ErrorCode == 14) {
				return "Invalid packet protection update";
			}
			if (ErrorCode == 15) {
				return "Excessive use of packet protection keys";
			}
			if (ErrorCode == 16) {
				return "No viable network path exists";
			}
			// Reached for codes above 16 outside the alert range, and also for negative codes.
			return "Unknown QUIC error";
		}

		public override string ToString() {
			string str = "CONN_CLOSE(" + (this.frameType == 0x1C ? "QUIC" : "Application") + "): (ErrCode: " + ErrorCode;
			// A FrameType of 0 is left out of the text, and so is the field on every application
			// close.
			if (FrameType > 0) {
				str += ", FrameType: " + FrameType;
			}
			if ((ReasonBytes != null) && (ReasonBytes.Length > 0)) {
				str = str + ", Reason: " + StringUtil2.GetString(ReasonBytes);
			}
			else {
				str = str + " Description: " + GetDescription();
			}
			str += ")";
			return str;
		}
	}

	internal sealed class HandshakeDoneFrame : Frame {
		public HandshakeDoneFrame() : base() {
			frameType = 0x1E;
		}

		/// <summary>
		/// The frame has no fields, so only the type byte is written and nothing needs reading
		/// back.
		/// </summary>
		public override void WriteTo(PacketBuffer2 d) {
			d.WriteInt8(0x1E);
		}

		public override string ToString() {
			return "HANDSHAKE_DONE: ";
		}
	}
}
