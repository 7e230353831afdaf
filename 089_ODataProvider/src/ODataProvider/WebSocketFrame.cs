// What WebSocketClient names beside its base; their readable twins are in 088:
// WebSocketFrame is 088's WebSocketFrame (src/WebSocketFrame.cs, an RFC 6455 frame that 088's
// WebSocketClient calls where 089's does) under 089's names; InflateDecoder is 088's Inflater (raw inflate over
// System.IO.Compression, the history kept between messages); WebSocketEvents is the owner's listener, with the
// events WebSocketClient raises on it (088's IWebSocketListener is named and not written).
using System;
using System.IO;

namespace ODataProvider {
    /// <summary>
    /// An RFC 6455 frame. Made to send: (13, the version; opcode; masked, as a client's frames are; the data, its offset and
    /// count; the largest frame or -1), the frame carrying at most that many bytes and d(i) the W() continuation frames after it
    /// (opcode 0, the last one final), sent after Q(), the frame's bytes; C(bool) sets RSV1 (a per-message-deflate message),
    /// N(bool) the final flag. N(13, code, reason, masked) is a close frame, f(code) the text of a close code, C(data, offset,
    /// count) whether bytes are UTF-8 text, N(data, offset, count) the big-endian number in bytes. To read: C(buffer, offset)
    /// takes one whole frame and gives the bytes it used (0 while incomplete); N() tells a final frame read, j() a fragment
    /// read; y() the message's opcode (a control frame's own), f() the message's payload gathered since the last v() or K(),
    /// R() the last frame's, A() whether the message is compressed; v() readies the next fragment, K() a new message.
    /// </summary>
    internal sealed class WebSocketFrame {
        private int opcode;
        private bool fin = true;
        private bool rsv1;
        private bool mask;
        private byte[] payload = Buffers.Empty2;
        private readonly System.Collections.Generic.List<WebSocketFrame> fragments = new System.Collections.Generic.List<WebSocketFrame>();
        private bool complete;
        private int messageOpcode = -1;
        private bool messageCompressed;
        private readonly MemoryStream message = new MemoryStream();

        // 088's WebSocketFrame(): a frame to read into
        public WebSocketFrame() {
        }

        // 088's WebSocketFrame(version, opcode, masked, data, offset, count, maxFrameSize)
        public WebSocketFrame(int version, int opcode, bool masked, byte[] data, int offset, int count, int maxFrameSize) {
            this.opcode = opcode;
            this.mask = masked;
            int first = maxFrameSize > 0 && count > maxFrameSize ? maxFrameSize : count;
            payload = Slice(data, offset, first);
            for (int done = first; done < count; done += maxFrameSize) {
                int size = Math.Min(maxFrameSize, count - done);
                WebSocketFrame part = new WebSocketFrame(version, 0, masked, data, offset + done, size, -1);
                part.fin = done + size >= count;
                fragments.Add(part);
            }
            fin = fragments.Count == 0;
        }

        private static byte[] Slice(byte[] data, int offset, int count) {
            byte[] result = new byte[Math.Max(count, 0)];
            if (data != null && count > 0) Array.Copy(data, offset, result, 0, count);
            return result;
        }

        // 088's V: RSV1
        public void C(bool compressed) { rsv1 = compressed; }

        // 088's D: the final flag
        public void N(bool final) { fin = final; }

        // 088's i() and Y(index): the continuation frames
        public int W() { return fragments.Count; }

        public WebSocketFrame d(int index) { return fragments[index]; }

        // 088's z: FIN, RSV1 and the opcode, the mask bit and the length (7 bits, or 126 and two bytes, or 127 and eight),
        // the masking key and the masked payload
        public byte[] Q() {
            MemoryStream result = new MemoryStream(payload.Length + 14);
            result.WriteByte((byte)((fin ? 0x80 : 0) | (rsv1 ? 0x40 : 0) | (opcode & 0x0F)));
            int maskBit = mask ? 0x80 : 0;
            if (payload.Length < 126) {
                result.WriteByte((byte)(maskBit | payload.Length));
            } else if (payload.Length <= 0xFFFF) {
                result.WriteByte((byte)(maskBit | 126));
                result.WriteByte((byte)(payload.Length >> 8));
                result.WriteByte((byte)payload.Length);
            } else {
                result.WriteByte((byte)(maskBit | 127));
                for (int shift = 56; shift >= 0; shift -= 8) result.WriteByte((byte)((long)payload.Length >> shift));
            }
            if (!mask) {
                result.Write(payload, 0, payload.Length);
                return result.ToArray();
            }
            byte[] key = System.Security.Cryptography.RandomNumberGenerator.GetBytes(4);
            result.Write(key, 0, 4);
            for (int k = 0; k < payload.Length; k++) result.WriteByte((byte)(payload[k] ^ key[k & 3]));
            return result.ToArray();
        }

        // 088's i(data, offset): one whole frame read from data at offset, the bytes used (0 while it is incomplete)
        public int C(byte[] data, int offset) {
            complete = false;
            int available = (data == null ? 0 : data.Length) - offset;
            if (available < 2) return 0;
            int first = data[offset];
            int second = data[offset + 1];
            int position = offset + 2;
            long length = second & 0x7F;
            if (length == 126) {
                if (available < 4) return 0;
                length = N(data, position, 2);
                position += 2;
            } else if (length == 127) {
                if (available < 10) return 0;
                length = N(data, position, 8);
                position += 8;
            }
            bool masked = (second & 0x80) != 0;
            byte[] key = null;
            if (masked) {
                if (data.Length - position < 4) return 0;
                key = Slice(data, position, 4);
                position += 4;
            }
            if (length < 0 || data.Length - position < length) return 0;
            byte[] body = Slice(data, position, (int)length);
            if (masked) {
                for (int k = 0; k < body.Length; k++) body[k] ^= key[k & 3];
            }
            fin = (first & 0x80) != 0;
            rsv1 = (first & 0x40) != 0;
            opcode = first & 0x0F;
            payload = body;
            complete = true;
            if (opcode >= 8) {
                // a control frame stands alone between a message's fragments
                return position + (int)length - offset;
            }
            if (opcode != 0 || messageOpcode < 0) {
                messageOpcode = opcode;
                messageCompressed = rsv1;
            }
            message.Write(body, 0, body.Length);
            return position + (int)length - offset;
        }

        // 088's n() and q(): a final frame read, a fragment read
        public bool N() { return complete && fin; }

        public bool j() { return complete && !fin; }

        // 088's U(), k(), M() and b()
        public int y() { return opcode >= 8 ? opcode : messageOpcode; }

        public byte[] f() { return opcode >= 8 ? payload : message.ToArray(); }

        public byte[] R() { return payload; }

        public bool A() { return messageCompressed; }

        // 088's J(): after a fragment handed on, the next one continues the same message
        public void v() {
            complete = false;
            message.SetLength(0);
            payload = Buffers.Empty2;
        }

        // 088's a(): a new message
        public void K() {
            v();
            messageOpcode = -1;
            messageCompressed = false;
            opcode = 0;
            fin = true;
            rsv1 = false;
        }

        // 088's J(version, code, reason, masked): a close frame
        public static WebSocketFrame N(int version, int code, string reason, bool masked) {
            byte[] text = System.Text.Encoding.UTF8.GetBytes(reason ?? "");
            byte[] bytes = new byte[text.Length + 2];
            bytes[0] = (byte)(code >> 8);
            bytes[1] = (byte)code;
            Array.Copy(text, 0, bytes, 2, text.Length);
            return new WebSocketFrame(version, 8, masked, bytes, 0, bytes.Length, -1);
        }

        // 088's q(code): the meaning of a close code as RFC 6455 7.4.1 gives it ("" for another)
        public static string f(int code) {
            switch (code) {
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

        // 088's n(data, offset, count): whether the bytes are UTF-8 text
        public static bool C(byte[] data, int offset, int count) {
            try {
                new System.Text.UTF8Encoding(false, true).GetString(data, offset, count);
                return true;
            } catch (ArgumentException) {
                return false;
            }
        }

        // 088's l(data, offset, count): the big-endian number in the bytes
        public static long N(byte[] data, int offset, int count) { return StringHelper.MG(data, offset, count); }
    }

    /// <summary>088's Inflater in WebSocketClient's form: one whole message in, all it inflates to out (raw deflate; the
    /// history is kept between messages until the decoder is dropped).</summary>
    internal sealed class InflateDecoder {
        private readonly InputQueue input = new InputQueue();
        private readonly System.IO.Compression.DeflateStream inflater;

        public InflateDecoder() {
            inflater = new System.IO.Compression.DeflateStream(input, System.IO.Compression.CompressionMode.Decompress, true);
        }

        // 088's Inflater.f(data, offset, count)
        public byte[] j(byte[] data, int offset, int count) {
            input.Add(data, offset, count);
            MemoryStream inflated = new MemoryStream();
            byte[] buffer = new byte[8192];
            int n;
            while ((n = inflater.Read(buffer, 0, buffer.Length)) > 0) inflated.Write(buffer, 0, n);
            return inflated.ToArray();
        }

        // the input given so far; it reads 0 when all is used, and goes on when more is given
        private sealed class InputQueue : ReadOnlyStream {
            private byte[] data = new byte[0];
            private int position;

            public void Add(byte[] buffer, int offset, int count) {
                byte[] joined = new byte[data.Length - position + count];
                Array.Copy(data, position, joined, 0, data.Length - position);
                Array.Copy(buffer, offset, joined, data.Length - position, count);
                data = joined;
                position = 0;
            }

            public override int Read(byte[] buffer, int offset, int count) {
                int n = Math.Min(count, data.Length - position);
                Array.Copy(data, position, buffer, offset, n);
                position += n;
                return n;
            }
        }
    }

    /// <summary>The owner of a WebSocketClient that hears its events (the client forwards each only when its owner is one).</summary>
    internal interface WebSocketEvents {
        // NotifyLog: a log line (level, message, source)
        void j(int level, string message, string source);

        // OnConnected: the connection complete (code, description)
        void p(int code, string description);

        // NotifyStatus: the connection's status (message, code, description)
        void K(string message, int code, string description);

        // NotifyMessage: a message or line received (opcode, data, complete, last part)
        void J(int opcode, byte[] data, bool complete, bool lastPart);

        // NotifyControlFrame: a ping's or pong's payload (pong)
        void L(byte[] data, bool pong);

        // OnDisconnected: the connection closed (code, description)
        void n(int code, string description);

        // NotifyError (code, description)
        void d(int code, string description);

        // NotifyWarning: a header of the response (name, value), 088's ye
        void f(string name, string value);

        // FlushPending: the queued data is out, once per connection (ready to send)
        void t();

        // NotifyRaw: a redirect (location, cancel), 088's yP
        void M(string location, bool[] cancel);

        // NotifyHandshake: a cookie (name, value, expires, domain, path, secure), 088's v
        void T(string name, string value, string expires, string domain, string path, bool secure);
    }
}
