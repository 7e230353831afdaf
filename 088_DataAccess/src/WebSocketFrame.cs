using System;

namespace DataAccess
{
	/// <summary>
	/// WebSocketFrame (held by no part; 089's WebSocketClient names it too): an RFC 6455 frame of WebSocketClient,
	/// as its calls use it. Made to send: (13, the RFC 6455 version; opcode; masked, as a client's frames are; the
	/// data; its offset and count; the largest frame or -1), the frame carrying at most that many bytes and Y(i) the i()
	/// continuation frames after it (opcode 0, the last one final), which SendFrame sends after z(), the frame's bytes;
	/// V sets RSV1 (a per-message-deflate message's first frame), D the final flag (a message sent in parts). J(13, code,
	/// reason, masked) is a close frame, q(code) the text of a close code, n(data, offset, count) whether bytes are UTF-8
	/// text (opcode 1, else 2), l the big-endian number in bytes (a close frame's code). To read: i(buffer, offset) takes one
	/// whole frame from the buffer and gives the bytes it used (0 while the frame is incomplete); n() tells a final frame
	/// read, q() a fragment read; U() is the message's opcode (a control frame's own), k() the message's payload gathered
	/// since the last J() or a(), M() the last frame's, b() whether the message is compressed (RSV1 of its first frame);
	/// J() readies the next fragment (the message's opcode and compression kept), a() a new message.
	/// </summary>
	internal sealed class WebSocketFrame
	{
		private int opcode;
		private bool fin = true;
		private bool rsv1;
		private bool mask;
		private byte[] payload = EmptyBytes.hmj;
		private readonly System.Collections.Generic.List<WebSocketFrame> fragments = new System.Collections.Generic.List<WebSocketFrame>();

		// The reading side.
		private bool complete;
		private int messageOpcode = -1;
		private bool messageCompressed;
		private readonly ByteBuilder message = new ByteBuilder();

		public WebSocketFrame()
		{
		}

		public WebSocketFrame(int version, int opcode, bool masked, byte[] data, int offset, int count, int maxFrameSize)
		{
			this.opcode = opcode;
			this.mask = masked;
			int first = maxFrameSize > 0 && count > maxFrameSize ? maxFrameSize : count;
			payload = Slice(data, offset, first);
			for (int done = first; done < count; done += maxFrameSize)
			{
				int size = Math.Min(maxFrameSize, count - done);
				WebSocketFrame part = new WebSocketFrame(version, 0, masked, data, offset + done, size, -1);
				part.fin = done + size >= count;
				fragments.Add(part);
			}
			fin = fragments.Count == 0;
		}

		private static byte[] Slice(byte[] data, int offset, int count)
		{
			byte[] result = new byte[Math.Max(count, 0)];
			if (data != null && count > 0) Array.Copy(data, offset, result, 0, count);
			return result;
		}

		public void V(bool compressed) { rsv1 = compressed; }

		public void D(bool final) { fin = final; }

		public int i() { return fragments.Count; }

		public WebSocketFrame Y(int index) { return fragments[index]; }

		/// <summary>The frame's bytes: FIN, RSV1 and the opcode, the mask bit and the length (7 bits, or 126 and two bytes,
		/// or 127 and eight), the masking key and the masked payload.</summary>
		public byte[] z()
		{
			ByteBuilder result = new ByteBuilder(payload.Length + 14);
			result.WriteByte((fin ? 0x80 : 0) | (rsv1 ? 0x40 : 0) | (opcode & 0x0F));
			int maskBit = mask ? 0x80 : 0;
			if (payload.Length < 126)
			{
				result.WriteByte(maskBit | payload.Length);
			}
			else if (payload.Length <= 0xFFFF)
			{
				result.WriteByte(maskBit | 126);
				result.WriteByte(payload.Length >> 8);
				result.WriteByte(payload.Length);
			}
			else
			{
				result.WriteByte(maskBit | 127);
				result.C(StringUtil2.TT(payload.Length));
			}
			if (!mask)
			{
				result.C(payload);
				return result.g();
			}
			byte[] key = System.Security.Cryptography.RandomNumberGenerator.GetBytes(4);
			result.C(key);
			byte[] masked = new byte[payload.Length];
			for (int k = 0; k < masked.Length; k++) masked[k] = (byte)(payload[k] ^ key[k & 3]);
			result.C(masked);
			return result.g();
		}

		/// <summary>Reads one whole frame from data at offset: the bytes used, 0 while it is incomplete (nothing is used).</summary>
		public int i(byte[] data, int offset)
		{
			if (complete)
			{
				complete = false;
			}
			int available = (data == null ? 0 : data.Length) - offset;
			if (available < 2) return 0;
			int first = data[offset];
			int second = data[offset + 1];
			int position = offset + 2;
			long length = second & 0x7F;
			if (length == 126)
			{
				if (available < 4) return 0;
				length = StringUtil2.ReadBigEndian(data, position, 2);
				position += 2;
			}
			else if (length == 127)
			{
				if (available < 10) return 0;
				length = StringUtil2.ga(data, position, 8);
				position += 8;
			}
			bool masked = (second & 0x80) != 0;
			byte[] key = null;
			if (masked)
			{
				if (data.Length - position < 4) return 0;
				key = Slice(data, position, 4);
				position += 4;
			}
			if (length < 0 || data.Length - position < length) return 0;
			byte[] body = Slice(data, position, (int)length);
			if (masked)
			{
				for (int k = 0; k < body.Length; k++) body[k] ^= key[k & 3];
			}
			fin = (first & 0x80) != 0;
			rsv1 = (first & 0x40) != 0;
			opcode = first & 0x0F;
			payload = body;
			if (opcode >= 8)
			{
				// A control frame stands alone between a message's fragments.
				complete = true;
				return position + (int)length - offset;
			}
			if (opcode != 0 || messageOpcode < 0)
			{
				messageOpcode = opcode;
				messageCompressed = rsv1;
			}
			message.C(body);
			complete = true;
			return position + (int)length - offset;
		}

		public bool n() { return complete && fin; }

		public bool q() { return complete && !fin; }

		public int U() { return opcode >= 8 ? opcode : messageOpcode; }

		public byte[] k() { return opcode >= 8 ? payload : message.g(); }

		public byte[] M() { return payload; }

		public bool b() { return messageCompressed; }

		/// <summary>After a fragment handed on: the next one continues the same message.</summary>
		public void J()
		{
			complete = false;
			message.Clear();
			payload = EmptyBytes.hmj;
		}

		/// <summary>A new message.</summary>
		public void a()
		{
			J();
			messageOpcode = -1;
			messageCompressed = false;
			opcode = 0;
			fin = true;
			rsv1 = false;
		}

		public static WebSocketFrame J(int version, int code, string reason, bool masked)
		{
			ByteBuilder body = new ByteBuilder();
			body.WriteByte(code >> 8);
			body.WriteByte(code);
			body.C(System.Text.Encoding.UTF8.GetBytes(reason ?? ""));
			byte[] bytes = body.g();
			return new WebSocketFrame(version, 8, masked, bytes, 0, bytes.Length, -1);
		}

		/// <summary>The meaning of a close code as RFC 6455 7.4.1 gives it ("" for another).</summary>
		public static string q(int code)
		{
			switch (code)
			{
				case 1000: return "Normal closure";
				case 1001: return "Going away";
				case 1002: return "Protocol error";
				case 1003: return "Unsupported data";
				case 1005: return "No status received";
				case 1006: return "Abnormal closure";
				case 1007: return "Invalid frame payload data";
				case 1008: return "Policy violation";
				case 1009: return "Message too big";
				case 1010: return "Mandatory extension";
				case 1011: return "Internal server error";
				case 1015: return "TLS handshake failure";
				default: return "";
			}
		}

		public static bool n(byte[] data, int offset, int count)
		{
			try
			{
				new System.Text.UTF8Encoding(false, true).GetString(data, offset, count);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public static long l(byte[] data, int offset, int count) { return StringUtil2.ga(data, offset, count); }
	}
}
