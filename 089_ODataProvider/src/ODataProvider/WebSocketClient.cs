/*
 * WebSocket client built on AuthenticatorBase. SetOpen(true) sends the upgrade request, with
 * headers from WriteHandshakeHeaders, and checks the 101 response with IsHandshakeValid.
 * SetOpen(false) sends a close frame and pumps the connection until the peer's reply arrives.
 * Outgoing data from SendBytes, SendText and SendStream is optionally compressed with DeflateCodec
 * and wrapped in WebSocketFrame objects. These are sent either directly by SendFrame or queued in
 * m_MessageBufferOther by PrepareSend and drained by FlushPending. Incoming bytes reach
 * ProcessReceived, which parses frames, answers pings, completes close handshakes, inflates
 * compressed messages and reports to m_connection, the message sink or the line reader. State
 * moves through the WCSC_ values, and the base lock s serializes the send paths.
 */
using System.Globalization;
using System.IO;

namespace ODataProvider{
	using System;

	/// <summary>
	/// This class represents a client connection to a server using Websocket .
	/// </summary>
	internal class WebSocketClient : AuthenticatorBase {
		/// <summary>
		/// Values of State. IsOpen, SetOpen, ProcessReceived and HandleRemoteClose branch on them.
		/// </summary>
		private const int WCSC_HANDSHAKING = 0;
		private const int WCSC_CONNECTED = 1;
		private const int WCSC_DISCONNECTING = 2;
		private const int WCSC_DISCONNECTED = 3;

		/// <summary>
		/// Values of m_LineMode set by SetFrameMode. SendBytes maps them to opcodes 1 or 2, and any
		/// other value is sent as the opcode itself.
		/// </summary>
		private const int WSC_LM_NORMAL = 0;
		private const int WSC_LM_TEXT_LINE = 1;
		private const int WSC_LM_BINARY_LINE = 2;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebSocketClient"/> class.
		/// </summary>
		/// <param name="connection">The connection object that will be notified about events.</param>
		/// <param name="sync">Any object to be used for locking.</param>
		public WebSocketClient(object connection, object sync) : 
				base(connection, sync) {
			// Events are only forwarded when the connection object implements WebSocketEvents.
			// Otherwise m_connection stays null and every Notify and On method only does its local
			// work.
			if (connection is WebSocketEvents) {
				this.m_connection = (WebSocketEvents) connection;
			}
			this.Reset();
		}
		
		/// <summary>
		/// Initializes, or resets, all internal session variables.
		/// </summary>
		private void Reset() {
			this.State = WCSC_DISCONNECTED;
			this.m_LineMode = WSC_LM_NORMAL;
			this.m_Origin = "";
			this.m_protocol = "";
			
			// 128 * 1024 = 131072 bytes. It caps each fragment in the queued SendBytes path, sizes
			// the SendStream read buffer and is passed to WebSocketFrame for single-frame sends.
			this.m_MaxFrameSize = 128 * 1024;

			this.m_FrameParser.K();
			this.m_ReceiveBuffer.i();
			
			this.m_isSending = false;
			
			// 1000 is the WebSocket normal-closure code. These values go into the close frame
			// unless DisconnectStatusCode or DisconnectStatusDescription were set by the user.
			this.m_DisconnectStatusCode = 1000;
			this.m_DisconnectStatusDescription = WebSocketFrame.f(1000);
						
			// -1 means the user chose no close code, so SetOpen(false) falls back to 1000.
			this.m_DisconnectStatusCodeClient = -1;
			this.m_DisconnectStatusDescriptionClient = "";
			this.m_WebsocketKey = "";
			
			this.m_Writer = null;
			this.m_isMessageBuffering = false;
			this.m_sendPacketLength = 0;
			// In seconds or whatever unit Jc takes. SetOpen(false) applies it only while ex()
			// returns 0, so an existing timeout is never overridden.
			this.m_DisconnectTimeout = 60;
			this.m_MessageLength = 0;
			this.m_msgBufOther = 0;
			
			this.HH(1);
			
			this.bzw = this.fE = "WS";
			this.fp = "WSS";
			
			this.qT(true);			
		}

		private WebSocketEvents m_connection;
		private int m_LineMode;
		private bool m_isSending;
		private ByteSink m_Writer;
		private bool m_isMessageBuffering;
		/// <summary>
		/// Bytes of the current send counted so far. Every send resets it to 0, and GetBytesPending
		/// returns it.
		/// </summary>
		private int m_sendPacketLength;
		private bool m_isFlushing;
		/// <summary>
		/// When above 0, SendBytes treats that many bytes as one logical message across calls.
		/// m_msgBufOther counts how much of it has gone out.
		/// </summary>
		private int m_MessageLength;
		private int m_msgBufOther;
		/// <summary>
		/// Set at handshake start and after a send fails with code 135. FlushPending clears it and
		/// calls m_connection.t() once the queue has been sent.
		/// </summary>
		private bool m_DataReceiptCompletionRequired;
		public bool keepAlive;
		private int deflaterOption;
		private bool m_isCompressionEnabled;
		private InflateDecoder m_Inflater;
		private DeflateCodec m_Deflater;
		/// <summary>
		/// Holds compressed fragments until the final one arrives, so the whole message is inflated
		/// in one call.
		/// </summary>
		private ByteBuffer m_decompressBuffer;
		protected internal int State = WCSC_DISCONNECTED;
		private string m_Origin = "";
		private string m_protocol = "";
		private int m_MaxFrameSize = 128 * 1024;
		private WebSocketFrame m_FrameParser = new WebSocketFrame();
		private ByteBuffer m_ReceiveBuffer = new ByteBuffer();
		private byte[] m_LastPing = Buffers.Empty2;
		private int m_DisconnectStatusCode = 1000;
		private string m_DisconnectStatusDescription = WebSocketFrame.f(1000);
		private int m_DisconnectStatusCodeClient = -1;
		private string m_DisconnectStatusDescriptionClient = "";
		private string m_WebsocketKey = "";
		private int m_DisconnectTimeout = 60;
		/// <summary>
		/// Bytes queued by PrepareSend that the base connection has not yet taken. SendFrame and
		/// FlushPending push them out before any newer data.
		/// </summary>
		private ByteBuffer2 m_MessageBufferOther = new ByteBuffer2();
		/// <summary>
		/// While true, a new DeflateCodec or InflateDecoder is made for every message, so no
		/// compression state carries over. IsHandshakeValid may set the server flag false.
		/// </summary>
		private bool m_isNoContextTakeover_Client = true;
		private bool m_isNoContextTakeover_Server = true;
		/// <summary>
		/// When it has a delimiter, incoming payloads are delivered as lines via DrainLines. Its
		/// chunkSize is exposed as the MaxLineLength property.
		/// </summary>
		private DelimitedReader m_lineParser = new DelimitedReader();

		/// <summary>
		/// true if connected
		/// </summary>
		/// <returns></returns>
		public override bool IsOpen() {
			// During the handshake only the base connection counts. Afterwards the client must
			// also be CONNECTED, so a socket that is still open while closing reports false.
			if (this.State == WCSC_HANDSHAKING) {
				return base.IsOpen();
			}

			return base.IsOpen() && this.State == WCSC_CONNECTED;
		}

		/// <summary>
		/// Opens the connection and performs the handshake, or closes it with a close handshake.
		/// </summary>
		/// <param name="open">true to connect, false to disconnect.</param>
		public override void SetOpen(bool open) {
			if (open) {												
				// Only an open connection blocks reconnecting; calling again while handshaking or
				// closing starts a new handshake.
				if (this.State == WCSC_CONNECTED) {
					throw new ProtocolException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}

				this.m_sendPacketLength = 0;
				this.State = WCSC_HANDSHAKING;
				this.m_DataReceiptCompletionRequired = true;
				this.HH(1);
				this.qD(1);
				
				// Yd() is the response status line, also exposed as StatusLine. 101 is the HTTP
				// Switching Protocols code a successful upgrade returns.
				int parseStatusCode = ResponseParser.N(this.Kr(this.Yd()));
				string parseStatusDescription = this.KI(this.Yd());

				if (parseStatusCode == 101) {
					// A 101 whose headers fail the check is treated as a protocol error. Code 1002
					// is reported, a close frame carrying it is sent, and State becomes
					// DISCONNECTING so the peer's reply can finish the close.
					if (!this.IsHandshakeValid()) {
						parseStatusCode = 1002;
						parseStatusDescription = WebSocketFrame.f(1002);
						this.NotifyError(4003, "Invalid handshake packet.");
						this.NotifyStatus("Websocket connection broken.", parseStatusCode, parseStatusDescription, "");
						this.SendFrame(WebSocketFrame.N(13, parseStatusCode, parseStatusDescription, true));
						this.State = WCSC_DISCONNECTING;
						return;
					}

					this.m(false, this.UH());

					this.NotifyStatus("Websocket connection complete.", 0, "OK", "");

					// OnConnected runs before State becomes CONNECTED, so a handler that sends
					// from inside it gets the not-connected exception.
					this.OnConnected(0, "OK");
				
					this.State = WCSC_CONNECTED;
				
					// Now that State is CONNECTED, this empty call makes ProcessReceived parse
					// frame bytes that were stored in m_ReceiveBuffer during the handshake.
					this.ProcessReceived(Buffers.Empty2, false);

					this.cT(true);
				
					// Sends anything queued. Because m_DataReceiptCompletionRequired was set
					// above, it also fires m_connection.t().
					this.FlushPending();
				
					return;
				}

				// Any status other than 101 ends the attempt without an exception; callers learn
				// of it only through NotifyStatus.
				this.State = WCSC_DISCONNECTED;
					
				this.NotifyStatus("Websocket connection broken.", parseStatusCode, parseStatusDescription, "");

				return;
			}			

			// Closing an already closed or closing client does nothing.
			if (this.State == WCSC_DISCONNECTED || this.State == WCSC_DISCONNECTING) {
				return;
			}

			try
			{
				// A close requested mid-handshake first pumps ha() until State leaves HANDSHAKING.
				while (this.State == WCSC_HANDSHAKING) {
					this.ha();
				}				
				
				// Only a connected client sends a close frame. A failed handshake goes straight to
				// waiting, and the outer finally marks it DISCONNECTED.
				if (this.State == WCSC_CONNECTED) {
					this.State = WCSC_DISCONNECTING;
					
					// A user code of 0 or more wins over 1000. An empty user description is
					// replaced by the text WebSocketFrame.f gives for the chosen code.
					if (this.m_DisconnectStatusCodeClient > -1) {
						this.m_DisconnectStatusCode = m_DisconnectStatusCodeClient;
					} else {
						this.m_DisconnectStatusCode = 1000;
					}

					if (IsEmpty(this.m_DisconnectStatusDescriptionClient)) {
						this.m_DisconnectStatusDescription = WebSocketFrame.f(this.m_DisconnectStatusCode);
					} else {
						this.m_DisconnectStatusDescription = this.m_DisconnectStatusDescriptionClient;
					}

					// User values are used once, so the next close uses defaults unless they are
					// set again.
					this.m_DisconnectStatusCodeClient = -1;
					this.m_DisconnectStatusDescriptionClient = "";

					try
					{
						this.SendFrame(WebSocketFrame.N(13, this.m_DisconnectStatusCode, this.m_DisconnectStatusDescription, true));
					}
					catch(ProtocolException e)
					{
						// A failure while sending the close frame is rethrown as code 4002; the
						// finally still sets DISCONNECTED.
						throw new ProtocolException(4002, e.l());
					}
				}

				// The current ex() value is saved. Only when it is 0 and m_DisconnectTimeout is
				// positive is the disconnect timeout applied through Jc, and the inner finally
				// restores the saved value.
				int timeoutBackup = this.ex();
				bool connectionWaited = timeoutBackup == 0 && this.m_DisconnectTimeout > 0;
				if (connectionWaited) {
					this.Jc(this.m_DisconnectTimeout);
					base.Z();
				}
				
				try
				{
					// Keeps reading while the transport is open and no close reply has arrived.
					// ProcessReceived sets DISCONNECTED when the peer's close frame is handled.
					while (base.IsOpen() && this.State == WCSC_DISCONNECTING) {
						this.ha();
						base.y();
					}
				} finally {
					if (connectionWaited) {
						this.Jc(timeoutBackup);
					}
				}
				
				return;
			} finally {
				// Whether the close succeeds or throws, the client always ends DISCONNECTED.
				this.State = WCSC_DISCONNECTED;
			}
		}

		/// <summary>
		/// Sets how outgoing data is framed: 0 detects text or binary, 1 sends text, 2 sends binary, any other value is used as the opcode.
		/// </summary>
		public void SetFrameMode(int mode) {
			this.m_LineMode = mode;
		}

		/// <summary>
		/// Sends data to the target host.
		/// </summary>
		/// <param name="data">The data to be sent to the target host. Can be nothing/null.</param>
		/// <param name="offset">The starting point within the data buffer, where the data that will be sent.</param>
		/// <param name="length">The number of bytes that will be sent.</param>
		public override void SendBytes(byte[] data, int offset, int length) {
			// Null or empty input returns silently, before the connection check.
			if (data == null || data.Length == 0) { 
				return;
			}			

			if (this.State != WCSC_CONNECTED) {
				throw new ProtocolException(1117, "Action impossible while not connected.");
			}

			// base.s serializes senders; PrepareSend, SendFrame and FlushPending lock it too.
			lock (base.s) {
				int opcode = 2;

				switch (this.m_LineMode) {
				case WSC_LM_NORMAL:
					// Mode 0 sends text (opcode 1) when WebSocketFrame.C returns true for the
					// bytes, and binary (opcode 2) otherwise.
					if (WebSocketFrame.C(data, offset, length)) {
						opcode = 1;
					} else {
						opcode = 2;
					}
					break;
				case WSC_LM_TEXT_LINE:
					opcode = 1;
					break;
				case WSC_LM_BINARY_LINE:
					opcode = 2;
					break;
				default:
					opcode = this.m_LineMode;
					break;
				}

				this.m_sendPacketLength = 0;

				// With a non-zero ex(), the whole payload is one message sent through SendFrame.
				// When ex() is 0, the queued fragment path below is used instead.
				if (this.ex() > 0) {
					if (this.m_isCompressionEnabled) {
						if(m_Deflater == null)
						{
							m_Deflater = new DeflateCodec();
						}
						
						// Compress is called with complete false, so the codec stays usable.
						// StripTrailer then cuts the four-byte marker or appends a zero byte.
						data = m_Deflater.Compress(data, offset, length, false);
						data = DeflateCodec.StripTrailer(data);
						
						// Dropping the codec makes the next message start with a fresh
						// DeflateCodec and no shared history.
						if (m_isNoContextTakeover_Client == true) {
							m_Deflater = null;
						}
						
						// offset and length now describe the compressed array, so GetBytesPending
						// reports the compressed size on this path.
						offset = 0;
						length = data.Length;
					}
					
					WebSocketFrame message = new WebSocketFrame(13, opcode, true, data, offset, length, this.m_MaxFrameSize);
					message.C(this.m_isCompressionEnabled);

					this.SendFrame(message);
					
					this.m_sendPacketLength = length; 
					return;
				}

				// Anything still queued from earlier sends goes out before new fragments are
				// queued, so byte order is kept.
				PrepareSend(null, 0, 0);

				do {
					// Each pass takes at most m_MaxFrameSize bytes, and with MessageLength set, no
					// more than what is left of the logical message. Example: MessageLength 1000
					// with 700 already sent gives sendLength 300.
					int sendLength = System.Math.Min(length, this.m_MaxFrameSize);

					if (this.m_MessageLength > 0) {
						int remainingSpace = m_MessageLength - m_msgBufOther;
						if (remainingSpace < sendLength) {
							sendLength = remainingSpace;
						}
					}

					WebSocketFrame message = null;
					if (this.m_isCompressionEnabled) {
						if(m_Deflater == null)
						{
							m_Deflater = new DeflateCodec();
						}
						// Reads from offset plus the bytes already framed. Each fragment is
						// compressed separately and, with no context takeover, by its own codec.
						byte[] temp = m_Deflater.Compress(data, m_sendPacketLength + offset, sendLength, false);
						temp = DeflateCodec.StripTrailer(temp);
						
						if (m_isNoContextTakeover_Client == true) {
							m_Deflater = null;
						}
						
						// Once part of a logical message has gone out, later frames use opcode 0
						// (continuation). Without MessageLength, m_msgBufOther stays 0, so every
						// fragment carries the real opcode.
						message = new WebSocketFrame(13, ((this.m_msgBufOther > 0) ? 0 : opcode), true, temp, 0, temp.Length, -1);
						message.C(true);

					} else {
						message = new WebSocketFrame(13, ((this.m_msgBufOther > 0) ? 0 : opcode), true, data, this.m_sendPacketLength + offset, sendLength, -1);
					}
					
					this.m_sendPacketLength += sendLength;
					length -= sendLength;
					
					// With MessageLength set, frames get N(false) until the running count reaches
					// the length, then N(true), and the count wraps by modulo. Example: length
					// 1000, fragments 600 then 400; the second frame gets N(true) and the count
					// returns to 0.
					if (this.m_MessageLength > 0) {
						message.N(false);
						this.m_msgBufOther += sendLength;
						if (this.m_msgBufOther >= this.m_MessageLength) {
							this.m_msgBufOther %= this.m_MessageLength;
							message.N(true);
						}
					}

					// The bytes from Q() are queued rather than written directly. After a partial
					// send on error 135, the rest stays in m_MessageBufferOther.
					byte[] packet = message.Q();
					PrepareSend(packet, 0, packet.Length);
				} while (length > 0);
				
				FlushPending();
			}
		}

		/// <summary>
		/// Sets the subprotocol requested in the handshake. Must be set before connecting.
		/// </summary>
		public void SetSubProtocol(string protocol) {
			this.m_protocol = protocol;
		}

		/// <summary>
		/// Returns the number of bytes of the last message that were sent.
		/// </summary>
		public override int GetBytesPending() {
			return m_sendPacketLength;
		}

		/// <summary>
		/// Connects to the URL that is currently set.
		/// </summary>
		public override void ConnectToDefaultUrl() {
			ConnectTo(YA());
		}

		/// <summary>
		/// Connects to the given URL.
		/// </summary>
		public void ConnectTo(string url) {
			W("Connecting to: " + url, "Info");
			Ku(url);
			SetOpen(true);
		}

		/// <summary>
		/// Closes the connection, performing an orderly shutdown.
		/// </summary>
		public override void Disconnect() {
			SetOpen(false);
		}

		/// <summary>
		/// Sends a text message.
		/// </summary>
		public override void SendText(string text) {
			// Empty text returns silently. The whole text is always one frame, ignoring
			// MessageLength and without taking the base.s lock.
			if (IsEmpty(text)) {
				return;
			}

			if (this.State != WCSC_CONNECTED) {
				throw new ProtocolException(1117, "Action impossible while not connected.");
			}

			this.m_sendPacketLength = 0;

			byte[] data = StringHelper.EncodeUtf8(text);
			// The UTF-8 size before compression is kept, so GetBytesPending reports uncompressed
			// bytes here, unlike SendBytes.
			int length = data.Length;

			if (this.m_isCompressionEnabled) {
				if(m_Deflater == null)
				{
					m_Deflater = new DeflateCodec();
				}

				data = m_Deflater.Compress(data, 0, data.Length, false);
				data = DeflateCodec.StripTrailer(data);

				if (m_isNoContextTakeover_Client == true) {
					m_Deflater = null;
				}
			}

			// Opcode 1 always marks the frame as text, whatever SetFrameMode chose.
			WebSocketFrame message = new WebSocketFrame(13, 1, true, data, 0, data.Length, this.m_MaxFrameSize);
			message.C(this.m_isCompressionEnabled);

			this.SendFrame(message);

			this.m_sendPacketLength = length;
		}

		/// <summary>
		/// Sends a binary message.
		/// </summary>
		public override void SendBinary(byte[] data) {
			// Goes through SendBytes, so the opcode follows m_LineMode. In mode 0 it depends on
			// WebSocketFrame.C.
			SendBytes(data, 0, data.Length);
		}

		/// <summary>
		/// Sets the sink that receives a copy of every incoming message.
		/// </summary>
		public override void SetMessageSink(ByteSink sink) {
			this.m_Writer = sink;
		}

		public override void ResetSession() {
			// Base session state is reset first, then this class's fields, leaving State
			// DISCONNECTED.
			base.ResetSession();
			this.Reset();
		}

		/// <summary>
		/// Named settings read and written through one entry point. When pM() is true, the current
		/// value is returned as text; otherwise the value from parser is stored and "" is returned.
		/// Unknown names go to the base class.
		/// </summary>
		protected internal override string GetProperty(ArgumentReader parser) {
			if (parser.pa("StatusLine")) {
				if (parser.pM()) {
					return Yd();
				}
			} else if (parser.pa("TransferredData")) {
				if (parser.pM()) {
					return StringHelper.WN(IR());
				}
			} else if (parser.pa("MaxFrameSize")) {
				if (parser.pM()) {
					return string.Concat(m_MaxFrameSize);
				} else {
					m_MaxFrameSize = parser.ph();
				}
			} else if (parser.pa("DisconnectStatusCode")) {
				if (parser.pM()) {
					return string.Concat(m_DisconnectStatusCodeClient);
				} else {
					m_DisconnectStatusCodeClient = parser.ph();
				}
			} else if (parser.pa("DisconnectStatusDescription")) {
				if (parser.pM()) {
					return m_DisconnectStatusDescriptionClient;
				} else {
					m_DisconnectStatusDescriptionClient = parser.pq();
				}
			} else if (parser.pa("BufferMessage")) {
				if (parser.pM()) {
					return string.Concat(m_isMessageBuffering);
				} else {
					m_isMessageBuffering = parser.pe();
				}
			} else if (parser.pa("URL")) {
				if (parser.pM()) {
					return string.Concat(this.YA());
				}
			} else if (parser.pa("DisconnectTimeout")) {
				if (parser.pM()) {
					return string.Concat(m_DisconnectTimeout);
				} else {
					m_DisconnectTimeout = parser.ph();
				}
			} else if (parser.pa("MessageLength")) {
				if (parser.pM()) {
					return string.Concat(m_MessageLength);
				} else {
					m_MessageLength = parser.ph();
					// A new MessageLength restarts the count of bytes sent in the current logical
					// message.
					m_msgBufOther = 0;
				}
			} else if (parser.pa("MaxLineLength")) {
				if (parser.pM()) {
					return string.Concat(m_lineParser.chunkSize);
				} else {
					m_lineParser.chunkSize = parser.ph();
				}
			} else {
				return base.GetProperty(parser);
			}

			return "";
		}

		protected internal override void OnBeforeHandshake() {
			base.OnBeforeHandshake();
		}

		protected internal override void WriteHandshakeHeaders(EdiValueSink builder) {
			builder.pa("Upgrade: websocket").pa("\r\n");
			
			if (this.keepAlive) {
				builder.pa("Connection: Upgrade,Keep-Alive").pa("\r\n");
			} else {
				builder.pa("Connection: Upgrade").pa("\r\n");
			}
			
			// A new key is made on every handshake and kept in m_WebsocketKey, because
			// IsHandshakeValid derives the expected Sec-WebSocket-Accept value from it.
			this.m_WebsocketKey = StringHelper.j(RandomBytes.Nj(16));
			builder.pa("Sec-WebSocket-Key: " + this.m_WebsocketKey).pa("\r\n");
			builder.pa("Sec-WebSocket-Version: " + 13).pa("\r\n");
			
			if(!IsEmpty(this.m_protocol)) {
				builder.pa("Sec-WebSocket-Protocol: " + this.m_protocol).pa("\r\n");
			}
			
			// With no origin set, the header carries the literal text null.
			builder.pa("Origin: " + (IsEmpty(this.m_Origin) ? "null" : this.m_Origin)).pa("\r\n");
			
			// Compression is only offered when deflaterOption is non-zero. The offer always asks
			// both sides to drop context between messages.
			if(this.deflaterOption != 0)
			{
				this.m_isNoContextTakeover_Client = true;
				
				this.m_isNoContextTakeover_Server = true;
				
				builder.pa("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").pa("\r\n");	
			}
		}

		/// <summary>
		/// Processes data received from the target host.
		/// </summary>
		/// <param name="data">The received data.</param>
		/// <param name="endOfLine">Whether a line terminator follows the data.</param>
		public override void ProcessReceived(byte[] data, bool endOfLine) {
			try {
				int state = this.State;
				// While open or closing, data is appended to m_ReceiveBuffer and frames are parsed
				// from its start. This repeats until the parser consumes nothing or E() reaches 0.
				if (state == WCSC_CONNECTED || state == WCSC_DISCONNECTING) {
					this.m_ReceiveBuffer.H(data);

					int consumed = 0;
					do {
						// C reports how many bytes it used, and that count is passed to
						// m_ReceiveBuffer.K(0, consumed). A count of 0 ends the loop after this
						// pass.
						consumed = this.m_FrameParser.C(this.m_ReceiveBuffer.K(), 0);
						this.m_ReceiveBuffer.K(0, consumed);

						// If neither N() nor j() is true, there is nothing to act on yet and
						// parsing waits for the next call.
						if (!this.m_FrameParser.N() && !this.m_FrameParser.j()) {
							break;
						}

						// With BufferMessage on, only frames where N() is true are handled.
						// Otherwise partial data is delivered as it arrives.
						if (this.m_FrameParser.N() || !this.m_isMessageBuffering) {
							byte[] data2;
							int opcode = this.m_FrameParser.y();
							switch (opcode) {
							// Opcode 10 is a pong; its payload is kept as m_LastPing and reported
							// with isPong true.
							case 10:
								this.m_LastPing = this.m_FrameParser.f();
								this.NotifyControlFrame(this.m_LastPing, true);
								break;

							// Opcode 9 is a ping; the payload is reported and echoed back in an
							// opcode 10 frame.
							case 9:
								data2 = this.m_FrameParser.f();
								this.NotifyControlFrame(data2, false);
								this.SendFrame(new WebSocketFrame(13, 10, true, data2, 0, data2.Length, -1));
								break;

							// Opcode 8 is a close. If this client closed first, it is the reply,
							// so the stored code is reported and the connection torn down.
							// Otherwise the peer's code (first two bytes) and reason (the rest)
							// are read, a 1000 close is sent back and the connection torn down.
							case 8:
								if (this.State == WCSC_DISCONNECTING) {
									this.OnDisconnected(this.m_DisconnectStatusCode, this.m_DisconnectStatusDescription);
									this.State = WCSC_DISCONNECTED;
									this.d(false, false);
								} else {
									this.State = WCSC_DISCONNECTING;
									this.m_DisconnectStatusCode = 1000;
									this.m_DisconnectStatusDescription = WebSocketFrame.f(this.m_DisconnectStatusCode);
														
									data2 = this.m_FrameParser.f();
									// An empty close payload keeps 1000 and its text. A payload
									// without a reason gets the text WebSocketFrame.f gives for
									// the received code.
									if ((data2 != null) && (data2.Length != 0)) {
										this.m_DisconnectStatusCode = (int) WebSocketFrame.N(data2, 0, 2);
										this.m_DisconnectStatusDescription = StringHelper.ML(data2, 2, data2.Length - 2);
								
										if (IsEmpty(this.m_DisconnectStatusDescription)) {
											this.m_DisconnectStatusDescription = WebSocketFrame.f(this.m_DisconnectStatusCode);
										}
									}
														
									// A failure sending the reply is ignored, so OnDisconnected
									// and the teardown in finally always run.
									try {
										try {
											this.SendFrame(WebSocketFrame.N(13, 1000, WebSocketFrame.f(1000), true));
										}
										catch(Exception) {
										}
									} 
									finally {
										this.OnDisconnected(this.m_DisconnectStatusCode, this.m_DisconnectStatusDescription);
										this.State = WCSC_DISCONNECTED;
										this.d(false, false);
									}
								}
						
								break;

							default:

								byte[] message = null;

								// When N() is true the payload comes from f(), otherwise from R().
								if (this.m_FrameParser.N()) {
									message = this.m_FrameParser.f();
								} else {
									message = this.m_FrameParser.R();
								}

								// Compressed data, where A() is true with compression on, is
								// gathered until N() is true, then inflated as one message.
								if (this.m_isCompressionEnabled && this.m_FrameParser.A())
								{
									if (!this.m_FrameParser.N()) {
										if(m_decompressBuffer == null) {
											m_decompressBuffer = new ByteBuffer();
										}
								
										m_decompressBuffer.Ma(message, 0, message.Length);
										// This break leaves the switch without notifying anyone;
										// partial compressed data is delivered only after
										// inflation.
										break;
									}

									if (m_decompressBuffer != null)
									{
										m_decompressBuffer.Ma(message, 0, message.Length);
										message = m_decompressBuffer.K();
										m_decompressBuffer.i();
									}

									if(m_Inflater == null)
									{
										m_Inflater = new InflateDecoder();
									}
								
									// Puts back the four-byte marker that the sender stripped,
									// before InflateDecoder.j runs.
									message = DeflateCodec.AppendTrailer(message);
									message = m_Inflater.j(message, 0, message.Length);

									// Without server context takeover, each message is inflated by
									// a new InflateDecoder.
									if (m_isNoContextTakeover_Server == true) {
										m_Inflater = null;
									}
								}
						
								// Sink errors are passed to qU and do not stop frame processing or
								// message delivery.
								try {
									if (this.m_Writer != null) {
										this.m_Writer.qb(message);
									}
								} catch (Exception e) {
									this.qU(e);
								}
						
								int opCode = this.m_FrameParser.y();
								bool lastPacket = this.m_FrameParser.N();
								// Empty payloads are only delivered when N() is true.
								if (message.Length != 0 || lastPacket)
								{
									// With a delimiter, payloads feed the line reader and arrive
									// as lines with opcode 0. Otherwise the payload is passed with
									// its opcode and N() as isComplete.
									if (this.m_lineParser.HasDelimiter()) {
										this.m_lineParser.Append(message);
										this.DrainLines();
									} else {
										this.NotifyMessage(opCode, message, lastPacket, false);
									}
								}

								break;						
							}
					
							if (this.m_FrameParser.N()) {
								this.m_FrameParser.K();
							} else {
								this.m_FrameParser.v();
							}
						}

						if (consumed <= 0) {
							break;
						}
					} while (this.m_ReceiveBuffer.E() > 0);
				} else if (state == WCSC_HANDSHAKING && this.T == 3) {
					this.m_ReceiveBuffer.H(data);
					
					if (endOfLine) {
						this.m_ReceiveBuffer.H(Buffers.h);
					}
				} else {
					base.ProcessReceived(data, endOfLine);
				}
			}
			catch (Exception e) {
				// Every failure is handed to qU as a ProtocolException instead of being thrown to
				// the caller.
				this.qU((e is ProtocolException) ? (ProtocolException) e : new ProtocolException(e));
			}
		}
		
		/// <summary>
		/// Sends the content of a stream as one message, closing the stream afterwards if requested.
		/// </summary>
		public override void SendStream(ByteSink stream, bool shouldClose) {
			if (this.State != WCSC_CONNECTED) {
				throw new ProtocolException(1117, "Action impossible while not connected.");
			}

			try {
				// Reading a stream to its end needs blocking mode: BlockingPolicy.nO() must be
				// true or ex() non-zero, else error 702 is thrown.
				if (!BlockingPolicy.nO() && this.ex() == 0) {
					throw new ProtocolException(702, "This operation cannot be performed in a non-blocking manner.");
				}

				// Each uncompressed frame carries one read of at most m_MaxFrameSize bytes.
				byte[] inputBuffer = new byte[this.m_MaxFrameSize];
				int len = -1;
				WebSocketFrame msg = null;
				
				int opcode = 2;

				int lineMode = this.m_LineMode;
				// Mode 1 gives opcode 1 (text); modes 0 and 2, and any other mode, give binary
				// opcode 2.
				switch (lineMode) {
				case WSC_LM_NORMAL:
				case WSC_LM_BINARY_LINE:
					opcode = 2;
					break;
				case WSC_LM_TEXT_LINE:
					opcode = this.m_LineMode;
					break;
				}

				m_sendPacketLength = 0;					

				int sentTotal = 0;

				// With compression, the whole stream is collected here and compressed as one
				// message after the read loop.
				ByteBuffer compressionBuffer = new ByteBuffer(65536);
				while ((len = stream.rJ(inputBuffer,0,inputBuffer.Length)) > 0) {
					lock (base.s) {
						if (this.m_isCompressionEnabled) {
							compressionBuffer.Ma(inputBuffer,0,len);
						} else {
							// Each frame is held back one read, so earlier frames go out with
							// N(false) and the last gets N(true) after the loop. Frames after the
							// first use opcode 0.
							if (msg != null) {
								msg.N(false);
								SendFrame(msg);
								m_sendPacketLength += sentTotal;

								msg = null;
							}

							msg = new WebSocketFrame(13, opcode, true, inputBuffer, 0, len, -1);

							opcode = 0;
							sentTotal = len;
						}
					}
				}
				
				if (this.m_isCompressionEnabled) {
					if(m_Deflater == null)
					{
						m_Deflater = new DeflateCodec();
					}
					
					byte[] ab = m_Deflater.Compress(compressionBuffer.K(), 0, compressionBuffer.E(), false);
					ab = DeflateCodec.StripTrailer(ab);
					
					if (m_isNoContextTakeover_Client == true) {
						m_Deflater = null;
					}
					
					compressionBuffer.i();
					
					// Only a non-empty compressed result becomes the final frame, sent with the
					// original opcode.
					if(ab.Length != 0)
					{
						msg = new WebSocketFrame(13, opcode, true, ab, 0, ab.Length, this.m_MaxFrameSize);
						msg.C(true);
		
						sentTotal = ab.Length;
					}
				}
				
				if (msg != null) {
					msg.N(true);
					SendFrame(msg);
					m_sendPacketLength += sentTotal;
				}
			}
			catch (IOException e) {
				throw new ProtocolException(305, "Cannot read from stream: " + ProtocolException.K(e));
			}
			finally {
				// The stream is closed with hV() even when sending failed, and errors from closing
				// are ignored.
				try {
					if (shouldClose && stream != null) {
						stream.hV();
					}
				}
				catch (IOException) {
				}
			}
		}

		public override void NotifyLog(int level, string message, string source) {
			if(m_connection != null)
				m_connection.j(level, message, source);			
		}

		private void DrainLines() {
			// Delivers every piece the line reader can produce now, with lineComplete[0] telling
			// whether a delimiter ended it. Leftover bytes wait in the reader for the next
			// message.
			bool[] lineComplete = new bool[1];
			
			while(true) {
				byte[] line = m_lineParser.ReadNext(lineComplete);
				if (line == null) {
					return;
				}
				this.NotifyMessage(0, line, false, lineComplete[0]);
			}
		}

		/// <summary>
		/// Queues bytes, or with null only flushes, and hands the whole queue to the base
		/// connection.
		/// </summary>
		private void PrepareSend(byte[] data, int offset, int length) {
			lock (base.s) {
				// Only one flush runs at a time; others pump ha() until m_isFlushing clears in the
				// finally below.
				while (this.m_isFlushing) {
					this.ha();
				}

				try {
					this.m_isFlushing = true;

					if (data != null && length > 0) {
						this.m_MessageBufferOther.C(StringHelper.FD(data, offset, length));
					}

					if (this.m_MessageBufferOther.f() > 0) {
						try {
							byte[] pending = this.m_MessageBufferOther.C();
							// On success, d() clears the queue. On error 135,
							// base.GetBytesPending() is passed to NU and
							// m_DataReceiptCompletionRequired is set before the exception is
							// rethrown.
							base.SendBytes(pending, 0, pending.Length);
							this.m_MessageBufferOther.d();

							return;
						} 
						catch (ProtocolException e) {
							if(e.m() == 135) {
								int sent = base.GetBytesPending();
								if (sent > 0) {
									this.m_MessageBufferOther.NU(sent);
								}

								this.m_DataReceiptCompletionRequired = true;
							}

							throw e;
						}
					}
				} 
				finally {
					this.m_isFlushing = false;
				}
			}
		}

		/// <summary>
		/// Checks the 101 response headers. Upgrade must contain websocket and Connection must
		/// contain upgrade, compared in lowercase, and Sec-WebSocket-Accept must match the key. A
		/// returned subprotocol must be one that was requested, and Sec-WebSocket-Extensions
		/// decides compression.
		/// </summary>
		private bool IsHandshakeValid() {
			HttpHeader component = HttpHeaders.d(this.cal, "Upgrade");
			if (component == null) {
				return false;
			}

			string subVal = component.C().ToLower(CultureInfo.InvariantCulture);

			if (subVal.IndexOf("websocket", StringComparison.Ordinal) < 0) {
				return false;
			}

			component = HttpHeaders.d(this.cal, "Connection");
			if (component == null) {
				return false;
			}

			subVal = component.C().ToLower(CultureInfo.InvariantCulture);
			if (subVal.IndexOf("upgrade", StringComparison.Ordinal) < 0) {
				return false;
			}

			// The key is joined with the fixed GUID of the WebSocket protocol and passed through
			// StringHelper.d(7, ...) and StringHelper.j. The result is searched for in the
			// lowercased header.
			byte[] wsHash = StringHelper.WM(this.m_WebsocketKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
			wsHash = StringHelper.d(7, wsHash);

			component = HttpHeaders.d(this.cal, "Sec-WebSocket-Accept");
			if (component == null) {
				return false;
			}

			subVal = component.C().ToLower(CultureInfo.InvariantCulture);

			if (subVal.IndexOf(StringHelper.j(wsHash).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) {
				return false;
			}

			component = HttpHeaders.d(this.cal, "Sec-WebSocket-Protocol");
			if (component != null) {
				subVal = component.C().ToLower(CultureInfo.InvariantCulture);
				// A server subprotocol is accepted only if the requested string contains it;
				// m_protocol then takes the server's exact spelling.
				if (IsEmpty(this.m_protocol) || this.m_protocol.ToLower(CultureInfo.InvariantCulture).IndexOf(subVal, StringComparison.Ordinal) < 0) {
					return false;
				}

				this.m_protocol = component.C();
			}

			// Compression is turned off on every handshake. It is turned back on only if it was
			// offered and the server answered permessage-deflate, and the client side always drops
			// context.
			this.m_isCompressionEnabled = false;
			
			component = HttpHeaders.d(this.cal, "Sec-WebSocket-Extensions");
			if (component != null)
			{
				subVal = component.C().ToLower(CultureInfo.InvariantCulture);
				
				if (this.deflaterOption != 0)
				{
					if(subVal.Contains("permessage-deflate"))
					{
						this.m_isCompressionEnabled = true;
						this.m_isNoContextTakeover_Server = subVal.Contains("server_no_context_takeover");
						this.m_isNoContextTakeover_Client = true;
						NotifyLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
					}
				}
			}

			return true;
		}

		private void SendFrame(WebSocketFrame message) {
			if (message == null) {
				return;
			}

			// Queued bytes from the fragment path go first: Z() is called, ha() is pumped until
			// Ia() is true, then the queue is flushed, so this frame cannot overtake them.
			if (this.m_MessageBufferOther.f() > 0) {
				base.Z();
				
				while (!this.Ia()) {
					this.ha();
				}
				
				this.PrepareSend(null, 0, 0);
			}

			// Waits for another SendFrame to finish. m_isSending is set under the lock and cleared
			// in finally.
			while (this.m_isSending)
			{
				this.ha();
			}

			// guarantee order of execution in the event queue.
			lock (base.s) {
				this.m_isSending = true;
			}

			try {
				lock (base.s) {
					try {
						// The main frame from Q() goes out first, then each of the W() extra
						// frames from d(i). Any write error calls d(false, false) and is rethrown
						// as 4001.
						this.Un(message.Q(), 1);
					}
					catch (Exception e) {
						this.d(false, false);

						string errorDescription = "Error sending packet: " + ProtocolException.K(e);
						throw new ProtocolException(e, 4001, errorDescription);
					}
				}

				for (int i = 0; i < message.W(); i++) {
					lock (base.s) {
						try {
							this.Un(message.d(i).Q(), 1);
						}
						catch (Exception e) {
							this.d(false, false);

							string errorDescription = "Error sending packet: " + ProtocolException.K(e);
							throw new ProtocolException(e, 4001, errorDescription);
						}
					}
				}
			} 
			finally {
				this.m_isSending = false;
			}
		}

		/// <summary>
		/// Called when the connection to the service succeeds.
		/// </summary>
		/// <param name="ErrorCode">Result code (0 is success)</param>
		/// <param name="Description">Textual description of the result code</param>
		public virtual void OnConnected(int ErrorCode, string Description) {
			W("WebSocket Connection Complete", "Info");
			
			if (m_connection != null)
				m_connection.p(ErrorCode, Description);
		}

		public override void NotifyStatus(string message, int ErrorCode, string Description, string details) {
			if (m_connection != null)
				m_connection.K(message, ErrorCode, Description);
		}

		protected internal virtual void NotifyMessage(int opCode, byte[] buffer, bool isComplete, bool lastPacket) {
			if (m_connection != null)
				m_connection.J(opCode, buffer, isComplete, lastPacket);
		}

		protected internal virtual void NotifyControlFrame(byte[] bytes, bool isPong) {
			if (m_connection != null)
				m_connection.L(bytes, isPong);
		}

		/// <summary>
		/// Called when the connection closes.
		/// </summary>
		/// <param name="ErrorCode">Error Code</param>
		/// <param name="Description">Error Description</param>
		public virtual void OnDisconnected(int ErrorCode, string Description) {
			NotifyStatus("Websocket disconnected.", ErrorCode, Description, "");
			
			W("WebSocket Connection Closed: " + Description, "Info");

			if (m_connection != null)
				m_connection.n(ErrorCode, Description);
		}

		public override void HandleRemoteClose(int statusCode, string description) {
			// A close already in progress reports the stored code. An open or handshaking client
			// reports 1001 (going away), and a closed one reports nothing. State always ends
			// DISCONNECTED.
			if (this.State == WCSC_DISCONNECTING) {
				this.OnDisconnected(this.m_DisconnectStatusCode, this.m_DisconnectStatusDescription);
			} else if (this.State != WCSC_DISCONNECTED) {
				this.OnDisconnected(1001, WebSocketFrame.f(1001));
			}

			this.State = WCSC_DISCONNECTED;
		}

		public override void NotifyError(int ErrorCode, string Description) {
			if (m_connection != null)
				m_connection.d(ErrorCode, Description);
		}

		public override void NotifyWarning(string message, string Description) {
			if (m_connection != null)
				m_connection.f(message, Description);
		}

		public override void FlushPending() {
			// Works only while connected. Error 135 returns quietly with the rest still queued,
			// and other errors propagate. m_connection.t() fires once, and only after queued data
			// has been sent.
			if (this.State != WCSC_CONNECTED) {
				return;
			}

			lock (base.s) {
				if (m_MessageBufferOther != null && m_MessageBufferOther.f() > 0) {
					try {
						PrepareSend(null, 0, 0);
					}
					catch (ProtocolException e) {
						if(e.m() == 135) {
							return;
						} else {
							throw e;
						}
					}
				}
			}

			if (m_connection != null && this.m_DataReceiptCompletionRequired == true) {
				this.m_DataReceiptCompletionRequired = false;
				this.m_connection.t();
			}
		}

		public override void NotifyRaw(string info, bool[] cancel) {
			if (this.m_connection != null) {
				this.m_connection.M(info, cancel);
			}
		}

		public override void NotifyHandshake(string request, string requestType, string ipAddress, string browserIP, string userAgent, bool isSecuredConnection) {
			if (m_connection != null)
				m_connection.T(request, requestType, ipAddress, browserIP, userAgent, isSecuredConnection);
		}

		private static bool IsEmpty(string value) {
			return value == null || value.Length == 0;
		}
	}
}
