/*
 * Runs a WebSocket client over ComponentBase: it adds upgrade headers to the HTTP request, checks
 * the server's reply, frames outgoing data and parses incoming frames. Events go to the owner when
 * it implements IWebSocketListener. state drives the flow: 3 before connecting and after closing,
 * 0 during the handshake, 1 while open, 2 once a close frame has been sent or received. Writes go
 * through SendFrame or SendRaw, which keep unsent bytes in pendingBuffer and serialize writers
 * under syncRoot. yZ decodes received frames, inflates compressed messages and delivers them whole
 * or cut into lines by LineBuffer.
 */
using System;
using System.Runtime.CompilerServices;
namespace DataAccess
{
	internal class WebSocketClient:ComponentBase
	{
		/// <summary>
		/// Set only in the constructor; every callback method checks it for null, so events are
		/// dropped when the owner is not a listener.
		/// </summary>
		private IWebSocketListener listener = null;
		protected internal int state = 3;
		private int frameMode = 0;
		private string origin = "";
		private string subprotocol = "";
		/// <summary>
		/// Size cap for outgoing frames and the read chunk size in tL; 131072 equals the 128 * 1024
		/// that ResetState restores.
		/// </summary>
		private int maxFrameSize = 131072;
		private WebSocketFrame frame = new WebSocketFrame();
		private ByteBuilder receiveBuffer = new ByteBuilder();
		private bool sending = false;
		private DataStream dataStream = null;
		/// <summary>
		/// When true, yZ skips dispatch until frame.n() is true, letting the frame object keep
		/// collecting.
		/// </summary>
		private bool bufferMessage = false;
		private int transferred = 0;
		private byte[] lastPong = EmptyBytes.hmj;
		private int closeCode = 1000;
		private string closeReason = WebSocketFrame.q(1000);
		/// <summary>
		/// -1 means unset; a close in vB uses it once and resets it, so each value set applies to
		/// one close only.
		/// </summary>
		private int disconnectStatusCode = - 1;
		private string disconnectStatusDescription = "";
		private string secKey = "";
		private int disconnectTimeout = 60;
		/// <summary>
		/// Holds bytes a non-blocking write could not send yet; SendFrame and Wy flush it before
		/// anything new goes out.
		/// </summary>
		private ByteBuffer2 pendingBuffer = new ByteBuffer2();
		private bool flushing = false;
		/// <summary>
		/// Makes Wy call listener.G() once; it is raised at connect and whenever a send hits error
		/// 135.
		/// </summary>
		private bool notifyReadyToSend;
		/// <summary>
		/// clientNoContextTakeover makes senders drop deflater after each use, and
		/// serverNoContextTakeover drops inflater after each incoming message. Both are forced true
		/// again when deflate is offered.
		/// </summary>
		private bool clientNoContextTakeover = true;
		private bool serverNoContextTakeover = true;
		public bool keepAlive = false;
		private int deflateRequested = 0;
		/// <summary>
		/// When above 0, NF groups sends into messages of exactly this many bytes across calls;
		/// messageOffset counts bytes already sent in the current message.
		/// </summary>
		private int messageLength = 0;
		private int messageOffset = 0;
		private LineBuffer lineBuffer = new LineBuffer();
		private bool deflateEnabled;
		private DeflateCodec deflater;
		private Inflater inflater;
		/// <summary>
		/// Collects compressed payloads of non-final frames until the final frame arrives.
		/// </summary>
		private ByteBuilder deflateFragments;
		public WebSocketClient(object owner, object context)
			: base(owner, context)
		{
			
			if (owner is IWebSocketListener)
				this.listener = ((IWebSocketListener) owner);
			this.ResetState();
		}
		/// <summary>
		/// Restores per-connection defaults and is called from the constructor and vr. Deflate
		/// settings, lastPong, keepAlive and lineBuffer are left as they are.
		/// </summary>
		private void  ResetState()
		{
			this.state = 3;
			this.frameMode = 0;
			this.origin = "";
			this.subprotocol = "";
			this.maxFrameSize = 128 * 1024;
			this.frame.a();
			this.receiveBuffer.x();
			this.sending = false;
			this.closeCode = 1000;
			this.closeReason = WebSocketFrame.q(1000);
			this.disconnectStatusCode = - 1;
			this.disconnectStatusDescription = "";
			this.secKey = "";
			this.dataStream = null;
			this.bufferMessage = false;
			this.transferred = 0;
			this.disconnectTimeout = 60;
			this.messageLength = 0;
			this.messageOffset = 0;
			this.OK(1);
			this.W = this.XB = "WS";
			this.Xl = "WSS";
			this.vF(true);
		}
		/// <summary>
		/// During the handshake (state 0) only the base check counts; otherwise the connection must
		/// also be open.
		/// </summary>
		public  override bool Wd()
		{
			if (this.state == 0)
				return base.Wd();
			return base.Wd() && this.state == 1;
		}
		public  override void  vB(bool connect)
		{
			if (connect)
			{
				if (this.state == 1)
					throw new EdiException(104, "Already connected. If you want to reconnect, close the current connection first.");
				this.transferred = 0;
				this.state = 0;
				
				this.notifyReadyToSend = true;
				this.OK(1);
				this.eX(1);
				// 101 is the HTTP Switching Protocols status a server must return to accept a
				// WebSocket upgrade.
				int status = lzc.f(this.ab(bT()));
				System.String description = this.am(bT());
				
				if (status == 101)
				{
					// On a bad handshake the client reports error 4003, sends a close frame with
					// protocol error 1002 and moves to closing state 2.
					if (!this.ValidateHandshake())
					{
						status = 1002;
						description = WebSocketFrame.q(1002);
						this.yv(4003, "Invalid handshake packet.");
						this.Xj("Websocket connection broken.", status, description, "");
						this.SendFrame(WebSocketFrame.J(13, status, description, true));
						this.state = 2;
					}
					else
					{
						this.f(false, (System.Int64) this.Vt());
						this.Xj("Websocket connection complete.", 0, "OK", "");
						this.OnConnected(0, "OK");
						// state must be 1 before yZ runs, so the call takes the frame branch and
						// parses frame bytes kept in receiveBuffer since the handshake.
						this.state = 1;
						this.yZ(EmptyBytes.hmj, false);
						this.eF(true);
						this.Wy();
					}
				}
				else
				{
					// Any status other than 101 leaves the client closed.
					this.state = 3;
					this.Xj("Websocket connection broken.", status, description, "");
				}
			}
			else
			{
				// Closing a connection that is already closing or closed does nothing.
				if (this.state == 3 || this.state == 2)
					return ;
				try
				{
					// A close during the handshake first pumps uA until the handshake ends.
					while (this.state == 0)
						this.uA();
					
					if (this.state == 1)
					{
						this.state = 2;
						
						// A disconnectStatusCode above -1 replaces 1000, so 0 is accepted. An
						// empty description falls back to the text for the chosen code. Both
						// settings are then reset so the next close starts from defaults.
						this.closeCode = (this.disconnectStatusCode > - 1)?this.disconnectStatusCode:1000;
						this.closeReason = (IsEmpty(this.disconnectStatusDescription))?WebSocketFrame.q(this.closeCode):this.disconnectStatusDescription;
						this.disconnectStatusCode = - 1;
						this.disconnectStatusDescription = "";
						
						try
						{
							this.SendFrame(WebSocketFrame.J(13, this.closeCode, this.closeReason, true));
						}
						catch (EdiException e)
						{
							throw new EdiException(4002, e.q());
						}
					}
					
					int oldTimeout = this.uj();
					
					// When uj reports 0 and disconnectTimeout is positive, rc applies
					// disconnectTimeout for the wait below, and the finally block puts the old
					// value back.
					bool timeoutSwitch = oldTimeout == 0 && this.disconnectTimeout > 0;
					if (timeoutSwitch)
					{
						this.rc(this.disconnectTimeout);
						this.E();
					}
					
					
					try
					{
						// Pumps until the server's close frame, handled in yZ, sets state 3 or the
						// base connection ends.
						while (base.Wd() && this.state == 2)
						{
							this.uA();
							this.J();
						}
					}
					finally
					{
						if (timeoutSwitch)
							this.rc(oldTimeout);
					}
				}
				finally
				{
					
					// Whatever happens, the client ends closed.
					this.state = 3;
				}
			}
		}
		public  void  SetFrameMode(int mode)
		{
			this.frameMode = mode;
		}
		public  override void  NF(byte[] data, int offset, int count)
		{
			if (data == null || data.Length == 0)
				return ;
			if (this.state != 1)
				throw new EdiException(1117, "Action impossible while not connected.");
			
			
			
			lock (syncRoot)
			{
				int opcode = 2;
				// frameMode 0 picks opcode 1 when WebSocketFrame.n accepts the bytes and 2
				// otherwise. Modes 1 and 2 force text or binary, and any other mode is used
				// directly as the opcode.
				switch (this.frameMode)
				{
					
					case 0: 
						opcode = (WebSocketFrame.n(data, offset, count))?1:2;
						break;
					
					case 1: 
						opcode = 1;
						break;
					
					case 2: 
						opcode = 2;
						break;
					
					default: 
						opcode = frameMode;
						break;
					
				}
				
				this.transferred = 0;
				// With uj above 0, the whole buffer goes out as one WebSocketFrame built with
				// maxFrameSize, which SendFrame writes along with its parts. transferred then
				// holds count, which after compression is the compressed length.
				if (this.uj() > 0)
				{
					if (this.deflateEnabled)
					{
						if (this.deflater == null)
							this.deflater = new DeflateCodec();
						data = deflater.Compress(data, offset, count, false);
						data = DeflateCodec.RemoveTrailer(data);
						if (this.clientNoContextTakeover)
							this.deflater = null;
						offset = 0;
						count = data.Length;
					}
					
					WebSocketFrame packet = new WebSocketFrame(13, opcode, true, data, offset, count, this.maxFrameSize);
					packet.V(this.deflateEnabled);
					
					this.SendFrame(packet);
					this.transferred = count;
					return ;
				}
				
				// Pending bytes are flushed first so new frames follow them in order.
				this.SendRaw(null, 0, 0);
				
				do 
				{
					// Each turn sends at most maxFrameSize bytes and, with messageLength set,
					// stops at the message boundary. Example: messageLength 100, messageOffset 60,
					// a 60-byte call. It first sends 40 bytes with opcode 0, messageOffset wraps
					// to 0 and D(true) is applied. It then sends the last 20 with the chosen
					// opcode, leaving messageOffset at 20.
					int length = (int) System.Math.Min(count, this.maxFrameSize);
					if (this.messageLength > 0)
					{
						int l = this.messageLength - this.messageOffset;
						if (l < length)
							length = l;
					}
					WebSocketFrame packet = null;
					// Each chunk is compressed on its own; with clientNoContextTakeover the codec
					// is discarded after every chunk.
					if (this.deflateEnabled)
					{
						if (deflater == null)
							this.deflater = new DeflateCodec();
						byte[] cm = deflater.Compress(data, this.transferred + offset, length, false);
						cm = DeflateCodec.RemoveTrailer(cm);
						if (this.clientNoContextTakeover)
							this.deflater = null;
						// Opcode 0 marks a continuation of a message begun by an earlier frame.
						packet = new WebSocketFrame(13, (this.messageOffset > 0)?0:opcode, true, cm, 0, cm.Length, - 1);
						packet.V(true);
					}
					else
						packet = new WebSocketFrame(13, (this.messageOffset > 0)?0:opcode, true, data, this.transferred + offset, length, - 1);
					
					this.transferred += length;
					count -= length;
					
					if (this.messageLength > 0)
					{
						packet.D(false);
						this.messageOffset += length;
						if (this.messageOffset >= this.messageLength)
						{
							this.messageOffset %= this.messageLength;
							packet.D(true);
						}
					}
					
					byte[] frameBytes = packet.z();
					this.SendRaw(frameBytes, 0, frameBytes.Length);
				}
				while (count > 0);
				
				// Wy flushes anything still pending and may signal readiness to the listener.
				this.Wy();
			}
		}
		public  void  SetSubprotocol(System.String protocol)
		{
			this.subprotocol = protocol;
		}
		public  override int cF()
		{
			return this.transferred;
		}
		public  override void  WW()
		{
			this.Connect(this.bh());
		}
		public  void  Connect(System.String url)
		{
			this.iY("Connecting to: " + url, "Info");
			this.ad(url);
			this.vB(true);
		}
		public  override void  cK()
		{
			this.vB(false);
		}
		public  override void  eG(System.String text)
		{
			if (IsEmpty(text))
				return ;
			if (this.state != 1)
				throw new EdiException(1117, "Action impossible while not connected.");
			
			this.transferred = 0;
			
			byte[] cm = StringUtil2.xW(text);
			int size = cm.Length;
			
			if (this.deflateEnabled)
			{
				if (this.deflater == null)
					this.deflater = new DeflateCodec();
				cm = this.deflater.Compress(cm, 0, cm.Length, false);
				cm = DeflateCodec.RemoveTrailer(cm);
				if (this.clientNoContextTakeover)
					this.deflater = null;
			}
			
			// Unlike NF, text always goes out as a single opcode-1 frame built with maxFrameSize,
			// whatever uj returns.
			WebSocketFrame packet = new WebSocketFrame(13, 1, true, cm, 0, cm.Length, this.maxFrameSize);
			packet.V(this.deflateEnabled);
			
			this.SendFrame(packet);
			// transferred reports the byte length of the text before compression.
			this.transferred = size;
		}
		public  override void  ej(byte[] data)
		{
			this.NF(data, 0, data.Length);
		}
		public  override void  eP(DataStream stream)
		{
			this.dataStream = stream;
		}
		public  override void vr()
		{
			base.vr();
			this.ResetState();
		}
		/// <summary>
		/// For a known name, returns the current value when request.S() is true and otherwise takes
		/// the new value from the request. StatusLine, TransferredData and URL only return values.
		/// Unknown names go to the base class, and any assignment returns an empty string.
		/// </summary>
		protected internal  override System.String Qj(SettingRequest request)
		{
			if (request.a("StatusLine"))
			{
				if (request.S())
					return this.bT();
			}
			else if (request.a("TransferredData"))
			{
				if (request.S())
					return StringUtil2.xh(this.bZ());
			}
			else if (request.a("MaxFrameSize"))
			{
				if (request.S())
					return "" + this.maxFrameSize;
				this.maxFrameSize = request.J();
			}
			else if (request.a("DisconnectStatusCode"))
			{
				if (request.S())
					return "" + this.disconnectStatusCode;
				this.disconnectStatusCode = request.J();
			}
			else if (request.a("DisconnectStatusDescription"))
			{
				if (request.S())
					return this.disconnectStatusDescription;
				this.disconnectStatusDescription = request.T();
			}
			else if (request.a("BufferMessage"))
			{
				if (request.S())
					return this.bufferMessage.ToString() ?? "";
				this.bufferMessage = request.b();
			}
			else if (request.a("URL"))
			{
				if (request.S())
					return this.bh() ?? "";
			}
			else if (request.a("DisconnectTimeout"))
			{
				if (request.S())
					return "" + this.disconnectTimeout;
				this.disconnectTimeout = request.J();
			}
			else if (request.a("MessageLength"))
			{
				if (request.S())
					return "" + this.messageLength;
				this.messageLength = request.J();
				// Changing MessageLength restarts the offset so the next send begins a new
				// message.
				this.messageOffset = 0;
			}
			else if (request.a("MaxLineLength"))
			{
				if (request.S())
					return "" + this.lineBuffer.maxLineLength;
				this.lineBuffer.maxLineLength = request.J();
			}
			else
				return base.Qj(request);
			return "";
		}
		protected internal  override void  WZ()
		{
			base.WZ();
		}
		protected internal  override void  vZ(TextBuffer2 request)
		{
			request.Py("Upgrade: websocket").Py("\r\n");
			
			if (this.keepAlive)
				request.Py("Connection: Upgrade,Keep-Alive").Py("\r\n");
			else
				request.Py("Connection: Upgrade").Py("\r\n");
			// secKey is regenerated for each handshake and kept so ValidateHandshake can check
			// Sec-WebSocket-Accept against it.
			this.secKey = StringUtil2.h(CryptoFactory.LV(16));
			request.Py("Sec-WebSocket-Key: " + this.secKey).Py("\r\n");
			request.Py("Sec-WebSocket-Version: " + 13).Py("\r\n");
			if (!IsEmpty(this.subprotocol))
				request.Py("Sec-WebSocket-Protocol: " + this.subprotocol).Py("\r\n");
			// An empty origin is sent as the literal text null.
			request.Py("Origin: " + ((IsEmpty(this.origin))?"null":this.origin)).Py("\r\n");
			
			if (this.deflateRequested != 0)
			{
				
				// The offer asks for no context takeover in both directions, so both flags are
				// forced true.
				this.clientNoContextTakeover = true;
				this.serverNoContextTakeover = true;
				request.Py("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").Py("\r\n");
			}
		}
		public  override void  yZ(byte[] data, bool lineEnd)
		{
			try
			{
				
				switch (this.state)
				{
					
					case 0: 
						// During the handshake with ccv equal to 3, raw bytes are held in
						// receiveBuffer, with EmptyBytes.hml after each line end, instead of going
						// to the base class. vB calls yZ again after setting state 1, and that
						// call parses them.
						if (this.ccv == 3)
						{
							
							this.receiveBuffer.C(data);
							if (lineEnd)
								this.receiveBuffer.C(EmptyBytes.hml);
						}
						else
							base.yZ(data, lineEnd);
						break;
					
					case 1: 
					case 2: 
						this.receiveBuffer.C(data);
						int cm;
						do 
						{
							// frame.i reads from the start of receiveBuffer and returns a count,
							// which is then removed. The loop stops when the frame reports neither
							// n() nor q(), or when no bytes remain.
							cm = this.frame.i(this.receiveBuffer.g(), 0);
							this.receiveBuffer.a(0, cm);
							
							if (!(this.frame.n() || this.frame.q()))
								break;
							// With bufferMessage set, a frame without n() is not dispatched.
							// continue jumps straight to the loop condition and skips the reset at
							// the end, so the frame keeps its state.
							if (!(this.frame.n() || !this.bufferMessage))
								continue;
							
							int messageType = this.frame.U();
							
							switch (messageType)
							{
								
								// Opcodes 10, 9 and 8 are the WebSocket pong, ping and close
								// frames; a ping is answered with a pong carrying the same
								// payload.
								case 10: 
									byte[] pongData = this.frame.k();
									this.lastPong = pongData;
									this.OnControlFrame(lastPong, true);
									break;
								
								
								case 9: 
									byte[] pingData = this.frame.k();
									this.OnControlFrame(pingData, false);
									this.SendFrame(new WebSocketFrame(13, 10, true, pingData, 0, pingData.Length, - 1));
									break;
								
								
								case 8: 
									// State 2 means this client sent close first, so this frame is
									// the reply; the stored code and reason are reported and the
									// connection is ended.
									if (this.state == 2)
									{
										
										this.OnDisconnected(this.closeCode, this.closeReason);
										
										this.state = 3;
										((ChannelBase) this).U(false, false);
									}
									else
									{
										// On a close begun by the peer, the code comes from the
										// first two payload bytes and the reason from the rest.
										// Both default to 1000 and its text when the payload is
										// empty. A failure sending the 1000 reply is ignored, so
										// the disconnect callback and state 3 still happen.
										this.state = 2;
										this.closeCode = 1000;
										this.closeReason = WebSocketFrame.q(this.closeCode);
										byte[] closeData = this.frame.k();
										if (closeData != null && closeData.Length != 0)
										{
											this.closeCode = (int) WebSocketFrame.l(closeData, 0, 2);
											this.closeReason = StringUtil2.z(closeData, 2, closeData.Length - 2);
											if (IsEmpty(this.closeReason))
												this.closeReason = WebSocketFrame.q(this.closeCode);
										}
										
										try
										{
											this.SendFrame(WebSocketFrame.J(13, 1000, WebSocketFrame.q(1000), true));
										}
										catch (System.Exception)
										{
											
											;
										}
										finally
										{
											
											this.OnDisconnected(this.closeCode, this.closeReason);
											
											this.state = 3;
											((ChannelBase) this).U(false, false);
										}
									}
									break;
								
								
								default: 
									byte[] payload = null;
									// n() selects k() for the payload, otherwise M() is used.
									if (this.frame.n())
										payload = this.frame.k();
									else
										payload = this.frame.M();
									
									
									// Compressed frames without n() are only collected; the break
									// leaves the switch, not the loop, so nothing is delivered
									// yet. The final frame's payload is joined with earlier
									// fragments, given its trailer back and inflated.
									if (this.deflateEnabled && this.frame.b())
									{
										if (!this.frame.n())
										{
											if (this.deflateFragments == null)
												this.deflateFragments = new ByteBuilder();
											this.deflateFragments.S(payload, 0, payload.Length);
											break;
										}
										
										if (this.deflateFragments != null)
										{
											this.deflateFragments.S(payload, 0, payload.Length);
											payload = this.deflateFragments.g();
											this.deflateFragments.x();
										}
										if (this.inflater == null)
											this.inflater = new Inflater();
										payload = DeflateCodec.AddTrailer(payload);
										payload = this.inflater.f(payload, 0, payload.Length);
										// serverNoContextTakeover drops the inflater after each
										// message.
										if (this.serverNoContextTakeover)
											this.inflater = null;
									}
									
									try
									{
										// Exceptions from dataStream are reported through vQ and
										// do not stop delivery to the listener.
										if (this.dataStream != null)
											this.dataStream.vr(payload);
									}
									catch (System.Exception e)
									{
										this.vQ(e);
									}
									
									int messageType2 = this.frame.U();
									bool fin = this.frame.n();
									// An empty payload is delivered only on a final frame. With a
									// line delimiter set, bytes go through lineBuffer instead of
									// straight to OnData.
									if (payload.Length != 0 || fin)
									{
										
										if (this.lineBuffer.HasDelimiter())
										{
											this.lineBuffer.Append(payload);
											this.DeliverLines();
										}
										else
											this.OnData(messageType2, payload, fin, false);
									}
									break;
								
							}
							
							
							// Depending on n(), the frame is reset with a() or kept for the next
							// fragment with J().
							if (this.frame.n())
								this.frame.a();
							else
								this.frame.J();
						}
						while (cm > 0 && this.receiveBuffer.U() > 0);
						break;
					
					default: 
						base.yZ(data, lineEnd);
						break;
					
				}
			}
			catch (System.Exception error)
			{
				// Errors are reported through vQ, wrapped as EdiException when needed, instead of
				// being thrown.
				this.vQ((error is EdiException)?((EdiException) error):new EdiException(error));
			}
		}
		
		public  override void  tL(DataStream stream, bool closeStream)
		{
			if (this.state != 1)
				throw new EdiException(1117, "Action impossible while not connected.");
			try
			{
				// Stream sending needs a nonzero uj timeout unless TraceSwitch.sP() is true;
				// otherwise it throws code 702.
				if (!TraceSwitch.sP() && this.uj() == 0)
					throw new EdiException(702, "This operation cannot be performed in a non-blocking manner.");
				
				
				byte[] buffer = new byte[this.maxFrameSize];
				int bytesRead = - 1;
				WebSocketFrame packet = null;
				int fflag = 2;
				
				
				int mthd = this.frameMode;
				// Mode 1 sends text frames; modes 0, 2 and any other value send binary.
				switch (mthd)
				{
					
					case 0: 
						fflag = 2;
						break;
					
					case 2: 
						fflag = 2;
						break;
					
					case 1: 
						fflag = frameMode;
						break;
					
				}
				
				
				this.transferred = 0;
				int prevlen = 0;
				ByteBuilder msg = new ByteBuilder(64 * 1024);
				while ((bytesRead = stream.NQ(buffer, 0, buffer.Length)) > 0)
				{
					lock (syncRoot)
					{
						if (this.deflateEnabled)
						{
							// With deflate on, the whole stream is gathered in msg and compressed
							// once after the loop.
							msg.S(buffer, 0, bytesRead);
						}
						else {
							// One frame is held back: each new chunk first sends the previous
							// frame with D(false), so only the last frame gets D(true) after the
							// loop. fflag becomes 0 after the first frame, making the rest
							// continuations.
							if (packet != null)
							{
								packet.D(false);
								this.SendFrame(packet);
								this.transferred += prevlen;
								packet = null;
							}
							packet = new WebSocketFrame(13, fflag, true, buffer, 0, bytesRead, - 1);
							fflag = 0;
							prevlen = bytesRead;
						}
					}
				}
				if (this.deflateEnabled)
				{
					
					if (deflater == null)
						this.deflater = new DeflateCodec();
					
					byte[] cm = deflater.Compress(msg.g(), 0, msg.U(), false);
					cm = DeflateCodec.RemoveTrailer(cm);
					
					if (this.clientNoContextTakeover)
						this.deflater = null;
					msg.x();
					
					if (cm.Length != 0)
					{
						packet = new WebSocketFrame(13, fflag, true, cm, 0, cm.Length, this.maxFrameSize);
						packet.V(true);
						prevlen = cm.Length;
					}
				}
				
				// If nothing was read without deflate, or compression produced no bytes, packet
				// stays null and nothing is sent.
				if (packet != null)
				{
					packet.D(true);
					this.SendFrame(packet);
					this.transferred += prevlen;
				}
			}
			catch (System.IO.IOException e)
			{
				// Read failures become EdiException 305. The finally block closes the stream when
				// closeStream is set, ignoring IOException from closing.
				throw new EdiException(305, "Cannot read from stream: " + EdiException.J(e));
			}
			finally
			{
				try
				{
					if (closeStream && stream != null)
						stream.uZ();
				}
				catch (System.IO.IOException)
				{
					;
				}
			}
		}
		public  override void XA(int level, System.String message, System.String source)
		{
			if (this.listener != null)
				this.listener.C(level, message, source);
		}
		
		/// <summary>
		/// Drains lineBuffer, passing each piece with opcode 0, isFinal false and the piece's
		/// delimiter flag as lineEnd.
		/// </summary>
		private void  DeliverLines()
		{
			System.Boolean[] isFinal = new bool[1];
			
			for (; ; )
			{
				byte[] msg = this.lineBuffer.ReadLine(isFinal);
				if (msg == null)
					break;
				
				this.OnData(0, msg, false, isFinal[0]);
			}
		}
		private void  SendRaw(byte[] data, int offset, int count)
		{
			lock (this.syncRoot)
			{
				// Only one flush runs at a time; other callers pump uA while flushing is set.
				while (this.flushing)
					this.uA();
				try
				{
					
					this.flushing = true;
					
					if (data != null && count > 0)
						this.pendingBuffer.q(StringUtil2.a(data, offset, count));
					
					if (this.pendingBuffer.k() > 0)
					{
						try
						{
							byte[] pending = this.pendingBuffer.M();
							base.NF(pending, 0, pending.Length);
							this.pendingBuffer.l();
						}
						catch (EdiException e)
						{
							// On error 135, base.cF() gives the count the base accepted, which is
							// passed to pendingBuffer.qR. notifyReadyToSend is raised so Wy
							// signals once the queue drains, and the error is still rethrown.
							if (e.n() == 135)
							{
								int param = base.cF();
								if (param > 0)
									this.pendingBuffer.qR(param);
								
								this.notifyReadyToSend = true;
							}
							throw e;
						}
					}
				}
				finally
				{
					this.flushing = false;
				}
			}
		}
		
		private bool ValidateHandshake()
		{
			
			// Header checks are case-insensitive substring matches: Upgrade must contain
			// websocket, and Connection must contain upgrade.
			CommandLine2 hdrs = HeaderParser2.U(this.L, "Upgrade");
			if (hdrs == null)
				return false;
			System.String headerValue = hdrs.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (headerValue.IndexOf("websocket", System.StringComparison.Ordinal) < 0)
				return false;
			
			hdrs = HeaderParser2.U(this.L, "Connection");
			if (hdrs == null)
				return false;
			headerValue = hdrs.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (headerValue.IndexOf("upgrade", System.StringComparison.Ordinal) < 0)
				return false;
			
			// The expected accept value is built from the key sent in vZ plus the fixed GUID of
			// the WebSocket handshake. It is encoded with StringUtil2.h and matched in lower case
			// as a substring.
			byte[] expected = StringUtil2.xu(this.secKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
			expected = StringUtil2.M(7, expected);
			
			hdrs = HeaderParser2.U(this.L, "Sec-WebSocket-Accept");
			if (hdrs == null)
				return false;
			headerValue = hdrs.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (headerValue.IndexOf(StringUtil2.h(expected).ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) < 0)
				return false;
			
			hdrs = HeaderParser2.U(this.L, "Sec-WebSocket-Protocol");
			// A returned subprotocol is accepted only if one was requested and the requested text
			// contains it; the server's spelling then replaces subprotocol.
			if (hdrs != null)
			{
				
				headerValue = hdrs.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (IsEmpty(this.subprotocol) || this.subprotocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(headerValue, System.StringComparison.Ordinal) < 0)
					return false;
				subprotocol = hdrs.GetText();
			}
			
			// Deflate stays off unless it was requested and the extension header names
			// permessage-deflate. serverNoContextTakeover follows the server's reply, while
			// clientNoContextTakeover stays true.
			this.deflateEnabled = false;
			
			
			hdrs = HeaderParser2.U(this.L, "Sec-WebSocket-Extensions");
			if (hdrs != null)
			{
				
				headerValue = hdrs.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (this.deflateRequested != 0 && headerValue.Contains("permessage-deflate"))
				{
					
					this.deflateEnabled = true;
					this.serverNoContextTakeover = headerValue.Contains("server_no_context_takeover");
					this.clientNoContextTakeover = true;
					this.XA(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
				}
			}
			
			return true;
		}
		private void  SendFrame(WebSocketFrame packet)
		{
			if (packet == null)
				return ;
			
			
			// Queued bytes leave before a new frame: E() is called, uA pumps until cA() is true,
			// and SendRaw flushes.
			if (this.pendingBuffer.k() > 0)
			{
				this.E();
				while (!this.cA())
					this.uA();
				
				this.SendRaw(null, 0, 0);
			}
			
			// The sending flag is claimed under syncRoot, pumping uA between tries, so frames from
			// different callers are not interleaved; finally clears it.
			while (true)
			{
				lock (this.syncRoot)
				{
					if (!this.sending)
					{
						this.sending = true;
						break;
					}
				}
				this.uA();
			}
			try
			{
				lock (this.syncRoot)
				{
					try
					{
						// The frame and each of its packet.i() parts are written separately. Any
						// write failure calls U(false, false) and throws EdiException 4001.
						this.tW(packet.z(), 1);
					}
					catch (System.Exception e)
					{
						this.U(false, false);
						System.String description = "Error sending packet: " + EdiException.J(e);
						throw new EdiException(e, 4001, description);
					}
				}
				for (int i = 0; i < packet.i(); i++)
				{
					lock (this.syncRoot)
					{
						try
						{
							this.tW(packet.Y(i).z(), 1);
						}
						catch (System.Exception e)
						{
							this.U(false, false);
							System.String description = "Error sending packet: " + EdiException.J(e);
							throw new EdiException(e, 4001, description);
						}
					}
				}
			}
			finally
			{
				this.sending = false;
			}
		}
		
		public  virtual void  OnConnected(int code, System.String description)
		{
			this.iY("WebSocket Connection Complete", "Info");
			if (this.listener != null)
				this.listener.T(code, description);
		}
		public  override void  Xj(System.String message, int code, System.String description, System.String extra)
		{
			if (this.listener != null)
				this.listener.S(message, code, description);
		}
		protected internal  virtual void  OnData(int opcode, byte[] data, bool isFinal, bool lineEnd)
		{
			if (this.listener != null)
				this.listener.Q(opcode, data, isFinal, lineEnd);
		}
		protected internal  virtual void  OnControlFrame(byte[] data, bool isPong)
		{
			if (this.listener != null)
				this.listener.X(data, isPong);
		}
		public  virtual void  OnDisconnected(int code, System.String reason)
		{
			this.Xj("Websocket disconnected.", code, reason, "");
			
			this.iY("WebSocket Connection Closed: " + reason, "Info");
			if (this.listener != null)
				this.listener.W(code, reason);
		}
		/// <summary>
		/// A closing client reports its stored close code, and an open or connecting one reports
		/// 1001. A closed one reports nothing, which avoids a second callback after yZ has handled
		/// a close frame.
		/// </summary>
		public  override void  yA(int code, System.String reason)
		{
			if (this.state == 2)
				this.OnDisconnected(this.closeCode, this.closeReason);
			else if (this.state != 3)
				this.OnDisconnected(1001, WebSocketFrame.q(1001));
			this.state = 3;
		}
		public  override void  yv(int code, System.String message)
		{
			if (this.listener != null)
				this.listener.l(code, message);
		}
		public  override void  ye(System.String name, System.String value)
		{
			if (this.listener != null)
				this.listener.V(name, value);
		}
		/// <summary>
		/// Only an open connection flushes. If the flush still hits error 135 it returns without
		/// notifying, so listener.G() fires only after pending data is gone and notifyReadyToSend
		/// was set.
		/// </summary>
		public  override void  Wy()
		{
			if (this.state != 1)
				return ;
			
			
			lock (this.syncRoot)
			{
				if (this.pendingBuffer != null && this.pendingBuffer.k() > 0)
				{
					try
					{
						
						this.SendRaw(null, 0, 0);
					}
					catch (EdiException e)
					{
						if (e.n() == 135)
							return ;
						throw e;
					}
				}
			}
			
			if (this.listener != null)
			{
				if (this.notifyReadyToSend)
				{
					this.notifyReadyToSend = false;
					this.listener.G();
				}
			}
		}
		public  override void  yP(System.String text, bool[] flags)
		{
			if (this.listener != null)
				this.listener.d(text, flags);
		}
		public  override void  v(System.String first, System.String second, System.String third, System.String fourth, System.String fifth, bool flag)
		{
			if (this.listener != null)
				this.listener.s(first, second, third, fourth, fifth, flag);
		}
		
		private static bool IsEmpty(System.String text)
		{
			return text == null || !(text.Length > 0);
		}
	}
}
