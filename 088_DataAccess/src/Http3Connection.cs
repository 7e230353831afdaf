/*
 * Runs the HTTP/3 layer of a client connection over the transport held in cgt. Connect opens our
 * control, QPACK encoder and QPACK decoder unidirectional streams and announces our limits, and
 * each request uses a bidirectional stream that gets a HEADERS frame and then DATA frames.
 * Incoming bytes reach OnStreamData, which identifies peer unidirectional streams by their first
 * byte and buffers each stream's bytes in streamBuffers. It then routes the bytes to the
 * QpackCodec or to Http3Frame.Parse and HandleFrame, which hands headers, body bytes and
 * completion to the owning component. ResetState clears all per-connection ids, buffers and codec
 * state, so Connect runs it before opening any new streams.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
namespace DataAccess
{
	sealed partial class Http3Connection : ConnectionEventSink, ICallbackSink
	{
		/// <summary>
		/// Each id is -1 until the stream is opened or identified; GetStreamName compares incoming
		/// ids against these fields.
		/// </summary>
		private long controlStreamId = -1;
		private long peerControlStreamId = -1;
		private long encoderStreamId = -1;
		private long peerEncoderStreamId = -1;
		private long decoderStreamId = -1;
		private long peerDecoderStreamId = -1;
		/// <summary>
		/// Maps a peer push stream id to the push id read from that stream's header.
		/// </summary>
		private Hashtable pushStreams = new Hashtable();
		private long maxPushId = 2147483647;
		/// <summary>
		/// Our QPACK limits: Connect announces them in SETTINGS and hands them to the codec as
		/// local limits.
		/// </summary>
		private long qpackMaxTableCapacity = 1048576;
		private long qpackMaxBlockedStreams = 10;
		/// <summary>
		/// Taken from the peer's SETTINGS frame, and -1 when the peer did not send it.
		/// </summary>
		private long maxFieldSectionSize = -1;
		/// <summary>
		/// Reused for every PUSH_PROMISE and cleared before each decode, so it holds only the
		/// latest promise's headers.
		/// </summary>
		private ObjectList3 pushHeaders = new ObjectList3();
		/// <summary>
		/// Receive buffer per stream id; a stream's entry exists only after its first data has been
		/// handled, including any type byte.
		/// </summary>
		private Hashtable streamBuffers = new Hashtable();
		/// <summary>
		/// Set of request stream ids; each id maps to itself.
		/// </summary>
		private Hashtable requestStreams = new Hashtable();
		/// <summary>
		/// Connection-wide content-length from the most recently decoded header block; -1 when the
		/// header is absent.
		/// </summary>
		private long contentLength = -1;
		private ComponentBase component = null;
		private QpackCodec qpack = null;
		/// <summary>
		/// Read only in ResetState, so a change takes effect at the next Connect.
		/// </summary>
		private bool dynamicTableEnabled = false;
		/// <summary>
		/// The owner is stored first because InitializeTransport reads from it.
		/// </summary>
		public Http3Connection(ComponentBase owner)
		{
			component = owner;
			InitializeTransport();
		}

		public long GetMaxPushId()
		{
			return maxPushId;
		}
		public bool IsDynamicTableEnabled()
		{
			return dynamicTableEnabled;
		}
		public void SetDynamicTableEnabled(bool enabled)
		{
			dynamicTableEnabled = enabled;
		}

		public string GetNegotiatedProtocol()
		{
			return cgt.Kg();
		}
		public bool IsConnected()
		{
			return cgt.IsConnected();
		}
		public void SetConnected(bool connected)
		{
			if (connected)
			{
				Connect();
			}
			else
			{
				Disconnect();
			}
		}
		/// <summary>
		/// The order matters. ResetState runs before the transport connects, so a fresh codec and
		/// cleared ids are in place. The control stream then receives SETTINGS, plus MAX_PUSH_ID
		/// while the limit is positive, behind stream type 0 added by SendFrames. The local limits
		/// go to the codec last, and the codec uses them to accept the peer's encoder instructions.
		/// </summary>
		public void Connect()
		{
			ResetState();
			cgt.Qj("ConnectionTimeout=" + component.cW());
			cgt.u = component.uj();
			cgt.Connect(component.cm(), component.VX());
			controlStreamId = cgt.OpenUnidirectionalStream();
			ObjectList3 frames = new ObjectList3();
			SettingsFrame settings = new SettingsFrame();
			settings.SetQpackMaxTableCapacity(qpackMaxTableCapacity);
			settings.SetQpackMaxBlockedStreams(qpackMaxBlockedStreams);
			frames.Add(settings);
			if (GetMaxPushId() > 0)
			{
				MaxPushIdFrame maxPushIdFrame = new MaxPushIdFrame();
				maxPushIdFrame.SetMaxPushId(GetMaxPushId());
				frames.Add(maxPushIdFrame);
			}
			SendFrames(controlStreamId, frames, 0, false);
			encoderStreamId = cgt.OpenUnidirectionalStream();
			// Each QPACK stream begins with just its one-byte stream type: 2 for the encoder
			// stream, 3 for the decoder stream.
			cgt.SendStreamData(encoderStreamId, new byte[]{0x2}, 0, 1);
			decoderStreamId = cgt.OpenUnidirectionalStream();
			cgt.SendStreamData(decoderStreamId, new byte[]{0x3}, 0, 1);
			Log(3, "Open Our Encoder Stream(id=" + encoderStreamId + ")", "Info");
			Log(3, "Open Our Decoder Stream(id=" + decoderStreamId + ")", "Info");
			qpack.SetTableLimits(true, qpackMaxTableCapacity, qpackMaxBlockedStreams);
		}

		public void Disconnect()
		{
			cgt.DisconnectIfConnected();
		}
		public void Shutdown()
		{
			cgt.uA();
		}

		public string ApplyOption(SettingRequest option)
		{
			return cgt.GetTransportParameter(option);
		}

		/// <summary>
		/// Returns a flat list of alternating names and values, pseudo-headers first; for example,
		/// method "get" and path "/a" give :method GET, then :scheme, :path /a, and :authority
		/// built from two component values joined by a colon.
		/// </summary>
		public ObjectList3 BuildRequestHeaders(string scheme, string method, string path)
		{
			ObjectList3 headers = new ObjectList3();
			headers.Add(":method");
			headers.Add(method.ToUpper(CultureInfo.InvariantCulture));
			headers.Add(":scheme");
			headers.Add(scheme);
			headers.Add(":path");
			headers.Add(path);
			headers.Add(":authority");
			headers.Add(component.bb() + ":" + component.bM());
			// Each CRLF-separated line is split at its first colon and both parts are trimmed;
			// lines without a colon are dropped, and Host and Connection lines are not copied.
			string[] headerLines = StringUtil2.Gx(component.Y(method, false), "\r\n");
			foreach (string line in headerLines)
			{
				int colon = line.IndexOf(":", StringComparison.Ordinal);
				if (colon >= 0)
				{
					string name = StringUtil2.o(line, 0, colon).Trim();
					string value = StringUtil2.GO(line, colon + 1).Trim();
					if (!StringUtil2.Gd(name, "Host") && !StringUtil2.Gd(name, "Connection"))
					{
						headers.Add(name);
						headers.Add(value);
					}
				}
			}
			return headers;
		}

		/// <summary>
		/// Registering the id makes incoming data on this stream parse as frames and log as a
		/// request stream.
		/// </summary>
		public long OpenRequestStream()
		{
			long streamId = cgt.OpenBidirectionalStream();
			DictionaryUtil.h((IDictionary)requestStreams, streamId, streamId);
			return streamId;
		}

		/// <summary>
		/// Encoding may yield encoder-stream instructions, which are sent on our encoder stream
		/// before the HEADERS frame is queued on the request stream.
		/// </summary>
		public void SendHeadersFrame(long streamId, ObjectList3 headers, bool fin)
		{
			PacketBuffer3 fieldSection;
			fieldSection = new PacketBuffer3();
			PacketBuffer3 encoderInstructions;
			encoderInstructions = new PacketBuffer3();
			qpack.EncodeFieldSection(headers, encoderInstructions, fieldSection);
			if (encoderInstructions.GetDataLength() > 0)
			{
				cgt.SendStreamData(encoderStreamId, encoderInstructions.ToArray(), 0, encoderInstructions.GetDataLength());
			}
			HeadersFrame frame;
			frame = new HeadersFrame();
			frame.SetFieldSection(fieldSection.ToArray());
			Log(3, "==> stream id: " + streamId + ", frame: " + frame.ToString(), "Frame");
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			frame.WriteTo(buffer);
			cgt.QueueStreamWrite(streamId, buffer.ToArray(), 0, ((PacketBuffer3)buffer).GetDataLength(), fin);
		}
		/// <summary>
		/// Reads the body in 5 MiB chunks and sends each as a DATA frame, copying only a short
		/// final chunk. An empty DATA frame with fin set then ends the request. Failures are
		/// rethrown as EdiException code 151, and the body is closed afterwards when closeBody is
		/// set, ignoring IOException.
		/// </summary>
		public void SendBody(long streamId, DataStream body, bool closeBody)
		{
			try
			{
				component.iU("Sending Body", "Info");
				int read;
				read = 0;
				byte[] chunk;
				chunk = null;
				chunk = new byte[5242880];
				while (((read = body.NQ(chunk, 0, chunk.Length)) > 0))
				{
					if (component.uL() >= 3)
					{
						component.ii(StringUtil2.xE(StringUtil2.f(8, chunk, 0, read, true)), "RequestBody");
					}
					DataFrame frame;
					frame = new DataFrame();
					frame.SetData((read == chunk.Length) ? chunk : StringUtil2.a(chunk, 0, read));
					SendFrame(streamId, frame, -1, false);
				}
				DataFrame lastFrame;
				lastFrame = new DataFrame();
				lastFrame.SetData(new byte[0]);
				SendFrame(streamId, lastFrame, -1, true);
			}
			catch (Exception ex)
			{
				string message;
				message = "Failed to send body: " + EdiException.J(ex);
				throw new EdiException(ex, 151, message);
			}
			finally
			{
				try
				{
					if (closeBody)
					{
						body.uZ();
					}
				}
				catch (IOException)
				{
				}
				component.iU("Finished sending body", "Info");
			}
		}
		/// <summary>
		/// Resets the stream with code 256 and forgets the id, so later data on it is logged as
		/// unknown and ignored; 256 is also the close code that OnConnectionClosed does not report
		/// as an error.
		/// </summary>
		public void CloseRequestStream(long streamId)
		{
			cgt.ResetStream(streamId, 256L);
			requestStreams.Remove(streamId);
		}
		/// <summary>
		/// Creates the transport with this object as its event sink and then resets the HTTP/3
		/// state, because ResetState uses cgt.
		/// </summary>
		public void InitializeTransport()
		{
			cgt = new ConnectionCallbacks(this, component.q());
			cgt.Qj("KeepAlive=true");
			cgt.WriteLog("h3");
			cgt.Qj("MaxCloseDelay=0");
			ResetState();
		}
		public void Release()
		{
			component = null;
		}
		/// <summary>
		/// Replaces the QpackCodec, so dynamic table state never carries over from an earlier
		/// connection.
		/// </summary>
		private void ResetState()
		{
			qpack = new QpackCodec(this);
			cgt.rW(dynamicTableEnabled ? component.uL() : 0);
			controlStreamId = -1;
			peerControlStreamId = -1;
			encoderStreamId = -1;
			peerEncoderStreamId = -1;
			decoderStreamId = -1;
			peerDecoderStreamId = -1;
			pushStreams.Clear();
			streamBuffers.Clear();
			requestStreams.Clear();
			contentLength = -1;
		}
		/// <summary>
		/// Writes all frames into one buffer, preceded by a one-byte stream type when streamType is
		/// not negative, and queues them as a single write.
		/// </summary>
		private void SendFrames(long streamId, ObjectList3 frames, int streamType, bool fin)
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			if (streamType >= 0)
			{
				buffer.WriteInt8(streamType);
			}
			StringBuilder logText;
			logText = new StringBuilder();
			for (int index = 0; index < frames.Count; index++)
			{
				Http3Frame frame;
				frame = ((Http3Frame)frames[index]);
				frame.WriteTo(buffer);
				if (index > 0)
				{
					logText.Append("\r\n");
				}
				logText.Append("Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frame.ToString());
			}
			cgt.QueueStreamWrite(streamId, buffer.ToArray(), 0, ((PacketBuffer3)buffer).GetDataLength(), fin);
			Log(3, logText.ToString(), "Info");
		}
		/// <summary>
		/// Single-frame form of SendFrames; SendBody passes -1, so its DATA frames go out without a
		/// type byte.
		/// </summary>
		private void SendFrame(long streamId, Http3Frame frame, int streamType, bool fin)
		{
			PacketBuffer2 buffer;
			buffer = new PacketBuffer2();
			if (streamType >= 0)
			{
				buffer.WriteInt8(streamType);
			}
			frame.WriteTo(buffer);
			cgt.QueueStreamWrite(streamId, buffer.ToArray(), 0, ((PacketBuffer3)buffer).GetDataLength(), fin);
			Log(3, "Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
			Log(3, "==> " + frame.ToString(), "Frame");
		}
		/// <summary>
		/// Dispatches by frame type. DATA bytes go to the owner with code 2. HEADERS are decoded
		/// and passed on as name/value pairs with code 0, followed by code 1. SETTINGS record the
		/// peer's limits, and PUSH_PROMISE headers are decoded into pushHeaders. After DATA or
		/// HEADERS, code 3 is sent once IsResponseComplete holds; other frame types are only
		/// logged.
		/// </summary>
		private void HandleFrame(long streamId, Http3Frame frame)
		{
			Log(3, "Receiving (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
			Log(3, "<== " + frame.ToString(), "Frame");
			int frameType;
			frameType = (int)frame.GetFrameType();
			switch (frameType)
			{
			default:
			{
				return;
			}
			case 0:
			{
				component.o(2, ((DataFrame)frame).GetData());
				if (IsResponseComplete(streamId))
				{
					component.o(3, "");
					return;
				}
			}
			break;
			case 1:
			{
				ObjectList3 headers;
				headers = new ObjectList3();
				PacketBuffer2 decoderInstructions;
				decoderInstructions = new PacketBuffer2();
				qpack.DecodeFieldSection(((HeadersFrame)frame).GetFieldSection(), headers, streamId, decoderInstructions);
				// Section acknowledgements go out synchronously on our decoder stream.
				if (((PacketBuffer3)decoderInstructions).GetDataLength() > 0)
				{
					cgt.SendStreamDataSynchronously(decoderStreamId, decoderInstructions.ToArray(), 0, ((PacketBuffer3)decoderInstructions).GetDataLength(), false);
				}
				// The owner receives :status before every other header, wherever the peer placed
				// it.
				MoveStatusFirst(headers);
				ObjectList3 pair;
				pair = new ObjectList3();
				// The same pair list is cleared and refilled for each header; headers is walked
				// two entries at a time.
				for (int index = 0; index < headers.Count; index += 2)
				{
					pair.Clear();
					pair.Add(headers[index]);
					pair.Add(headers[index + 1]);
					component.o(0, pair);
				}
				// Content-length is recorded before code 1 so the completion check right after can
				// use it.
				ReadContentLength(headers);
				component.o(1, "");
				if (IsResponseComplete(streamId))
				{
					component.o(3, "");
					return;
				}
			}
			break;
			case 4:
			{
				SettingsFrame settings;
				settings = (SettingsFrame)frame;
				maxFieldSectionSize = settings.GetMaxFieldSectionSize();
				// The peer's limits go to the codec as remote limits, which the encoder uses.
				qpack.SetTableLimits(false, settings.GetQpackMaxTableCapacity(), settings.GetQpackMaxBlockedStreams());
				return;
			}
			case 5:
			{
				PacketBuffer2 decoderInstructions;
				decoderInstructions = new PacketBuffer2();
				pushHeaders.Clear();
				qpack.DecodeFieldSection(((PushPromiseFrame)frame).GetFieldSection(), pushHeaders, streamId, decoderInstructions);
				if (((PacketBuffer3)decoderInstructions).GetDataLength() > 0)
				{
					cgt.SendStreamDataSynchronously(decoderStreamId, decoderInstructions.ToArray(), 0, ((PacketBuffer3)decoderInstructions).GetDataLength(), false);
				}
			}
			break;
			}
		}
		/// <summary>
		/// Linear search of the transport's stream set; returns null once the stream is gone.
		/// </summary>
		private QuicStream FindStream(long streamId)
		{
			ObjectList3 streams = cgt.GetStreamSet();
			for (int index = 0; index < streams.Count; index++)
			{
				QuicStream stream = (QuicStream)(streams[index]);
				if (stream.GetStreamId() == streamId)
				{
					return stream;
				}
			}
			return null;
		}
		private string GetStreamName(long streamId)
		{
			if (streamId == controlStreamId)
			{
				return "Our Control Stream";
			}
			if (streamId == peerControlStreamId)
			{
				return "Peer Control Stream";
			}
			if (streamId == encoderStreamId)
			{
				return "Our Encoder Stream";
			}
			if (streamId == peerEncoderStreamId)
			{
				return "Peer Encoder Stream";
			}
			if (streamId == decoderStreamId)
			{
				return "Our Decoder Stream";
			}
			if (streamId == peerDecoderStreamId)
			{
				return "Peer Decoder Stream";
			}
			if (requestStreams.ContainsKey(streamId))
			{
				return "Request/Response Stream";
			}
			if (pushStreams.ContainsKey(streamId))
			{
				return "Push Stream";
			}
			return "Unknown stream";
		}
		/// <summary>
		/// The list is flat, so :status and its value are removed (the value first, keeping the
		/// name's index valid) and passed to yd with positions 0 and 1. An index of 0 (already
		/// first) or -1 (absent) leaves the list unchanged.
		/// </summary>
		private void MoveStatusFirst(ObjectList3 headers)
		{
			int index = headers.IndexOf(":status");
			if (index > 0)
			{
				string status = (string)(headers[index + 1]);
				headers.RemoveAt(index + 1);
				headers.RemoveAt(index);
				headers.yd(":status", 0);
				headers.yd(status, 1);
			}
		}
		/// <summary>
		/// Scans every header name, so when content-length appears more than once, the last value
		/// wins.
		/// </summary>
		private void ReadContentLength(ObjectList3 headers)
		{
			contentLength = -1;
			for (int index = 0; index < headers.Count; index += 2)
			{
				if (StringUtil2.Gd((string)(headers[index]), "content-length"))
				{
					contentLength = StringUtil2.xK((string)(headers[index + 1]));
				}
			}
		}
		/// <summary>
		/// Complete when the stream is gone, or when no unparsed bytes are buffered and either the
		/// stream reports its final frame or component.Mb() has reached a positive content-length;
		/// for example, with content-length 100 and Mb() at 100, the response completes before fin.
		/// </summary>
		private bool IsResponseComplete(long streamId)
		{
			QuicStream stream;
			stream = FindStream(streamId);
			if (stream == null)
			{
				return true;
			}
			PacketBuffer2 buffer;
			buffer = (PacketBuffer2)DictionaryUtil.Y(streamBuffers, streamId);
			if (buffer != null && ((PacketBuffer3)buffer).GetDataLength() > 0)
			{
				return false;
			}
			if (stream.IsFinalFrame())
			{
				return true;
			}
			if (contentLength > 0 && component.Mb() >= contentLength)
			{
				return true;
			}
			return false;
		}
		public void Log(int level, string message, string category)
		{
			component.XA(level, message, category);
		}
		public void OnStreamOpened(long streamId)
		{
		}
		/// <summary>
		/// On a stream's first data there is no buffer yet. For streams the transport reports as
		/// type 3, the first byte is read as the HTTP/3 stream type and skipped, and push streams
		/// also skip their push id. New bytes are appended after any left from earlier calls and
		/// the buffer is parsed from its start, so input split across calls completes later.
		/// </summary>
		public void OnStreamData(long streamId, byte[] data, int offset, int count)
		{
			try
			{
				PacketBuffer2 buffer;
				buffer = ((PacketBuffer2)(DictionaryUtil.Y(streamBuffers, streamId)));
				if (buffer == null)
				{
					if (FindStream(streamId).GetStreamType() == 3)
					{
						byte streamType = data[0];
						if (streamType == 0)
						{
							Log(3, "Peer Control Stream opened(id=" + streamId + ")", "Info");
							peerControlStreamId = streamId;
						}
						else if (streamType == 1)
						{
							PacketBuffer2 header;
							// The push id follows the type byte; the bytes it took are skipped
							// here, and the type byte is skipped below.
							header = new PacketBuffer2(StringUtil2.a(data, 1, (data.Length) - 1));
							long pushId = header.GetDataLength();
							DictionaryUtil.h(pushStreams, streamId, pushId);
							Log(3, "Peer Push Stream opened(id=" + streamId + ", push id=" + pushId + ")", "Info");
							offset += ((PacketBuffer3)header).GetPosition();
							count -= ((PacketBuffer3)header).GetPosition();
						}
						else if (streamType == 2)
						{
							Log(3, "Peer Encoder Stream opened(id=" + streamId + ")", "Info");
							peerEncoderStreamId = streamId;
						}
						else if (streamType == 3)
						{
							Log(3, "Peer Decoder Stream opened(id=" + streamId + ")", "Info");
							peerDecoderStreamId = streamId;
						}
						else
						{
							// No buffer is created for an unknown type, so the next data on this
							// stream goes through this identification again.
							OnConnectionError(202, "Unknown Server Initiated Unidirectional Stream: " + streamId + ", ignore the data: " + StringUtil2.xd(data));
							return;
						}
						offset++;
						count--;
					}
					buffer = new PacketBuffer2();
					DictionaryUtil.h(streamBuffers, streamId, buffer);
				}
				// Moves to the end of the buffered data so the new bytes are appended.
				buffer.SetPosition(((PacketBuffer3)buffer).GetDataLength());
				buffer.WriteRange(data, offset, count);
				// When only a type byte arrived, nothing is left to parse yet.
				if (((PacketBuffer3)buffer).GetDataLength() == 0)
				{
					return;
				}
				buffer.Rewind();
				if (streamId == peerEncoderStreamId)
				{
					PacketBuffer2 decoderInstructions;
					decoderInstructions = new PacketBuffer2();
					// The codec removes the instructions it consumed and writes an Insert Count
					// Increment to send back.
					qpack.ProcessEncoderInstructions(buffer, decoderInstructions);
					if (((PacketBuffer3)decoderInstructions).GetDataLength() > 0)
					{
						cgt.SendStreamDataSynchronously(decoderStreamId, decoderInstructions.ToArray(), 0, ((PacketBuffer3)decoderInstructions).GetDataLength(), false);
					}
				}
				else if (streamId == peerDecoderStreamId)
				{
					qpack.ProcessStreamData(buffer);
				}
				else if (streamId == peerControlStreamId || pushStreams.ContainsKey(streamId) || requestStreams.ContainsKey(streamId))
				{
					// Parse returns null on an incomplete frame and leaves its bytes buffered for
					// the next call.
					while (buffer.GetRemaining() > 0)
					{
						Http3Frame frame;
						frame = Http3Frame.Parse(buffer);
						if (frame != null)
						{
							HandleFrame(streamId, frame);
							continue;
						}
						break;
					}
				}
				else
				{
					Log(3, "Unknown stream(id=" + streamId + "), ignore the data", "Info");
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged at level 1 and passed to the owner instead of propagating
				// into the transport callback.
				Log(1, "Error: " + EdiException.J(ex), "Info");
				component.vQ(ex);
			}
		}
		/// <summary>
		/// Drops every piece of per-stream state, so the id no longer matches in later lookups.
		/// </summary>
		public void OnStreamClosed(long streamId)
		{
			Log(3, GetStreamName(streamId) + " is close(id=" + streamId + ")", "Info");
			if (requestStreams.ContainsKey(streamId))
			{
				requestStreams.Remove(streamId);
			}
			if (streamBuffers.ContainsKey(streamId))
			{
				streamBuffers.Remove(streamId);
			}
			if (pushStreams.ContainsKey(streamId))
			{
				pushStreams.Remove(streamId);
			}
		}
		public void OnMessage(string message)
		{
			component.aO(message);
		}
		public void OnTlsVerify(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			component.f(certificate, subject, issuer, status, accept);
		}
		public void OnNotification(int code, string message)
		{
			component.yF(code, message);
		}
		public void OnConnectionFailed(string host, int port, string message)
		{
			component.Xj(host, port, message, "");
		}
		/// <summary>
		/// A close code above zero other than 256 is first reported to the owner as an
		/// EdiException; every close is then passed on.
		/// </summary>
		public void OnConnectionClosed(int code, string message)
		{
			if (code > 0 && code != 256)
			{
				component.vQ(new EdiException(code, message));
			}
			component.yA(code, message);
		}
		public void OnConnectionError(int code, string message)
		{
			component.yv(code, message);
		}
		public void LogQuic(int level, string message, string category)
		{
			component.XA(level, "[QUIC]" + message, category);
		}
		public void OnStreamFinished(long streamId)
		{
		}
	}
}
