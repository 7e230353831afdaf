/*
 * Runs the client side of a QUIC connection. Public calls store their arguments in the pending
 * fields and go through Communicate, which holds the shared lock s. A background sender thread
 * (ProcessSend) loops while the state is not idle. On each pass it builds Initial, Handshake and
 * short-header packets from pendingPackets, pendingFrames and pendingStreams and sends them
 * through GenerateAndSendPacket. Incoming datagrams enter ReceivePacket. Packets whose keys are
 * not ready yet are queued; the rest are parsed and passed to Recv, which handles each frame by
 * its type code. InitializeTransport rebuilds the per-connection collaborators, each of which is
 * given this connection, and it runs on every connect.
 */
using System;
using System.Collections;
using System.Threading;

namespace ODataProvider {


	/// <summary>
	/// A QUIC connection implementation
	/// </summary>
	internal class QuicClientConnection : ConnectionBase3 {

		/// <summary>
		/// Values held in the state field. IsConnected tests only StateConnected, and setting
		/// StateIdle is what ends the ProcessSend loop.
		/// </summary>
		private const int StateIdle = 0;
		private const int StateConnecting = 1;
		private const int StateRetry = 2;
		private const int StateHandshaking = 3;
		private const int StateConnected = 4;
		private const int StateClosing = 5;
		private const int StateClosed = 7;

		/// <summary>
		/// Action codes that Communicate switches on. Each action reads the pending* fields, so
		/// those fields must be written before Communicate is called.
		/// </summary>
		private const int ActionConnect = 0;
		private const int ActionDisconnect = 1;
		private const int ActionSendStream = 2;
		private const int ActionCloseStream = 4;

		/// <summary>
		/// Written into every Initial and Handshake packet header built by GenerateInitialPacket
		/// and GenerateHandshackPacket.
		/// </summary>
		private long version;
		private ConnectionSettings localSettings;
		private ConnectionSettings peerSettings;
		private ConnectionIds connectionIds;
		private RttEstimator rttEstimator;
		private bool sendReady;
		/// <summary>
		/// Holds the ids of the streams currently in pendingStreams. ScheduleStream uses it so a
		/// stream is not queued twice, so any removal from one collection must also be made in the
		/// other.
		/// </summary>
		private Hashtable pendingStreamIds;
		/// <summary>
		/// Streams with outgoing work. CanSendAppData takes them from the front and puts them back
		/// at the end while they still have data.
		/// </summary>
		private ObjectList2 pendingStreams;
		/// <summary>
		/// Single frames (ACKs, flow-control updates, non-stream frames from lost packets) waiting
		/// for a short-header packet. The readers scan this list from the end.
		/// </summary>
		private ObjectList2 pendingFrames;
		/// <summary>
		/// Fully built Initial and Handshake packets waiting for CanSendHandShake, which picks the
		/// first one of the requested space.
		/// </summary>
		private ObjectList2 pendingPackets;
		/// <summary>
		/// Stays -1 until ApplyPeerTransportParameters runs. The idle checks and the keep-alive act
		/// only while the value is above zero.
		/// </summary>
		private long idleTimeout;
		/// <summary>
		/// Set on each received packet. The next sent packet for which packet.f() holds moves
		/// lastActivityTime forward and clears this field, so only one send per receive refreshes
		/// the timer.
		/// </summary>
		private long idleTimerRestart;
		private long lastActivityTime;
		/// <summary>
		/// Token taken from a Retry packet and placed into every later Initial packet.
		/// InitializeTransport resets it to Buffers.Empty2.
		/// </summary>
		private byte[] retryToken;
		/// <summary>
		/// The initial and maximum windows are handed to ConnectionFlowController. The two window
		/// sizes after them are only returned by their getters in this class.
		/// </summary>
		private long initialFlowWindow;
		private long maxFlowWindow;
		private long streamWindowSize;
		private long connectionWindowSize;
		/// <summary>
		/// Each of these flags is combined with dun &gt;= 3 in its Is*LogEnabled method, and each
		/// can be changed through HandleParameter.
		/// </summary>
		private bool logCongestion;
		private bool logFlowControl;
		private bool logRtt;
		private bool logLossDetection;
		private bool logReceivedPackets;
		private bool useBidiStream;
		private bool keepAlive;
		/// <summary>
		/// Seconds. CloseConnection caps its wait at this value; a negative value removes the cap.
		/// </summary>
		private int maxCloseDelay;
		/// <summary>
		/// One 1500-byte buffer reused for every outgoing packet, so each packet is fully sent
		/// before the next one is encoded.
		/// </summary>
		private PacketBuffer sendBuffer;
		/// <summary>
		/// Reassemble CRYPTO frame data separately for the Initial and the Handshake packets.
		/// </summary>
		private CryptoStreamBuffer initialCryptoBuffer;
		private CryptoStreamBuffer handshakeCryptoBuffer;
		/// <summary>
		/// Raw datagrams that arrived before their decryption keys were ready. OnKeyAvailable
		/// replays them.
		/// </summary>
		private ObjectList2 queuedHandshakePackets;
		private ObjectList2 queuedAppPackets;
		/// <summary>
		/// When this is null the connection acts as a client (see IsClient) and sends through the
		/// base class. Otherwise every datagram goes through this sender.
		/// </summary>
		private DatagramSender datagramSender;
		private CryptoContext crypto;
		private StreamManager streams;
		private PacketSpaceManager packetSpaces;
		private FrameScheduler frameScheduler;
		private CongestionController congestionController;
		private ConnectionFlowController connectionFlow;
		/// <summary>
		/// 0 means a normal send pass. 1, 2 and 3 force a probe in space 0, 1 or 2;
		/// SetSenderCommand sets these, and ProcessSend resets the field to 0 after each pass.
		/// </summary>
		private int senderCommand;
		private bool handshakeConfirmed;
		private bool handshakeAcked;
		private bool initialKeyDiscarded;
		private bool handshakeKeyDiscarded;
		private int state;
		private int connectTimeout;
		/// <summary>
		/// ProcessSend sets this to null when it exits, and StopSenderThread waits for exactly
		/// that.
		/// </summary>
		private Thread senderThread;
		/// <summary>
		/// While true, Communicate takes the non-blocking send path.
		/// </summary>
		private bool internalSend;
		/// <summary>
		/// Argument slots filled by the public methods and read by Communicate under the lock.
		/// </summary>
		private long pendingStreamId;
		private byte[] pendingData;
		private int pendingOffset;
		private int pendingLength;
		private bool pendingFin;
		private long pendingErrorCode;

		/// <summary>
		/// The crypto buffers and queued-packet lists must exist before InitializeTransport runs,
		/// because it clears them.
		/// </summary>
		public QuicClientConnection(object sharedLock, object connection, DatagramSender quicTransport) : base(sharedLock, connection){
			version = 1;
			localSettings = new ConnectionSettings();
			connectionIds = new ConnectionIds();
			rttEstimator = new RttEstimator();
			sendReady = true;
			pendingStreamIds = new System.Collections.Hashtable();
			pendingStreams = new ObjectList2();
			pendingFrames = new ObjectList2();
			pendingPackets = new ObjectList2();
			idleTimeout = -1;
			idleTimerRestart = -1;
			lastActivityTime = -1;
			retryToken = Buffers.Empty2;
			// In bytes: 524,288 for the initial window and 15,728,640 for the maximum, both passed
			// to ConnectionFlowController.
			initialFlowWindow = 512 * 1024;
			maxFlowWindow = 15 * 1024 * 1024;
			streamWindowSize = 512 * 1024;
			connectionWindowSize = 6 * 1024 * 1024;
			logCongestion = true;
			logFlowControl = true;
			logRtt = true;
			logLossDetection = true;
			logReceivedPackets = true;
			useBidiStream = true;
			maxCloseDelay = 3;
			sendBuffer = new PacketBuffer(new byte[1500]);
			initialCryptoBuffer = new CryptoStreamBuffer();
			handshakeCryptoBuffer = new CryptoStreamBuffer();
			queuedHandshakePackets = new ObjectList2();
			queuedAppPackets = new ObjectList2();
			datagramSender = quicTransport;
			InitializeTransport();
		}

		/// <summary>
		/// Get all created stream by this connection
		/// </summary>
		public ObjectList2 GetStreamSnapshot() {
			// Reads from the StreamManager that InitializeTransport created most recently. Each
			// connect replaces that manager.
			return streams.W();
		}

		/// <summary>
		/// The connection has successfully to remote server
		/// </summary>
		public bool IsConnected() {
			// StateClosing and StateRetry also count as not connected, so Disconnect and sends are
			// refused in those states.
			return state == StateConnected;
		}

		/// <summary>
		/// Set the SNI value
		/// </summary>
		public void SetServerName(string name) {
			// crypto is created in the constructor, so the server name can be set before Connect.
			crypto.W(name);
		}

		/// <summary>
		/// Get the Max Number of Simultaneous Streams
		/// </summary>
		public int GetStreamLimit() {
			return localSettings.Q;
		}

		/// <summary>
		/// Get the stream level receive window size
		/// </summary>
		public long GetStreamWindowSize() {
			return streamWindowSize;
		}

		/// <summary>
		/// Get the Connection level receive window size
		/// </summary>
		public long GetConnectionWindowSize() {
			return connectionWindowSize;
		}

		/// <summary>
		/// Restores connectTimeout, useBidiStream and maxCloseDelay to their defaults and rebuilds
		/// the transport state. The log flags and keepAlive are left as they are.
		/// </summary>
		public override void ResetForReconnect() {
			connectTimeout = 0;
			useBidiStream = true;
			maxCloseDelay = 3;
			InitializeTransport();
		}

		/// <summary>
		/// Try to close the connection if it is active.
		/// </summary>
		public void Disconnect() {
			// Returns without error when the connection is not connected, so calling this a second
			// time does nothing.
			if (!IsConnected()) {
				return;
			}
			Communicate(ActionDisconnect);
		}

		/// <summary>
		/// Create a stream, bidirectional when enabled
		/// </summary>
		public long OpenBidirectionalStream() {
			// A null result from the stream manager is turned into ProtocolException 202. When
			// useBidiStream is false, this method asks for the same kind of stream as
			// OpenUnidirectionalStream.
			QuicStream bidiStream = streams.j(useBidiStream, IsClient());
			if (bidiStream == null) {
				throw new ProtocolException(202, "The number of streams created exceeded the maximum allowed value");
			}
			return bidiStream.X();
		}

		/// <summary>
		/// Create a unidirectional stream
		/// </summary>
		public long OpenUnidirectionalStream() {
			QuicStream uniStream = streams.j(false, IsClient());
			if (uniStream == null) {
				throw new ProtocolException(202, "The number of streams created exceeded the maximum allowed value");
			}
			return uniStream.X();
		}


		/// <summary>
		///  Write (append) quic data to the connection.
		/// </summary>
		/// <param name="streamID">The stream that the data will sent with</param>
		/// <param name="data">The data to send</param>
		/// <param name="offset">The offset of the data to be sent</param>
		/// <param name="length">The length to send from the offset</param>
		public void SendStreamData(long streamID, byte[] data, int offset, int length) {
			// A null or empty array is ignored without any error. offset and length are not
			// checked here.
			if (data == null || data.Length == 0) {
				return;
			}
			QueueStreamData(streamID, data, offset, length, false);
		}

		/// <summary>
		/// The arguments go into the shared pending fields, and Communicate reads them after it
		/// takes the lock.
		/// </summary>
		public void QueueStreamData(long streamID, byte[] data, int offset, int length, bool fin) {
			pendingStreamId = streamID;
			pendingData = data;
			pendingOffset = offset;
			pendingLength = length;
			// True if the sent data is the last piece
			pendingFin = fin;
			Communicate(ActionSendStream);
		}

		/// <summary>
		/// Forces the non-blocking path for this one call. The finally block clears the flag even
		/// if the send throws.
		/// </summary>
		public void SendStreamDataFlagged(long streamID, byte[] data, int offset, int length, bool fin) {
			internalSend = true;
			try
			{
				QueueStreamData(streamID, data, offset, length, fin);
			}
			finally
			{
				internalSend = false;
			}
		}

		/// <summary>
		/// Close the specified stream
		/// </summary>
		/// <param name="streamID">The stream id that is going to close</param>
		/// <param name="errorCode">The error code sent with the close</param>
		public void ResetStream(long streamID, long errorCode) {
			// Only the id and the error code are stored. Communicate does the work and may wait
			// for the peer.
			pendingStreamId = streamID;
			pendingErrorCode = errorCode;
			Communicate(ActionCloseStream);
		}

		/// <summary>
		/// Connect to the remote server
		/// </summary>
		public void Connect(string host, int port) {
			// Communicate repeats this connected check under the lock.
			if (IsConnected()) return;
			fp(host);
			fT(port);
			Communicate(ActionConnect);
		}

		/// <summary>
		/// Throws 1005 once the time since the last activity passes idleTimeout. Example:
		/// idleTimeout 30000 and lastActivityTime 1000 throw when Now2() passes 31000.
		/// lastActivityTime is set to 0 first, so later checks skip until new activity.
		/// </summary>
		internal override void CheckIdleTimeout(int nSocketTimeout) {
			base.CheckIdleTimeout(nSocketTimeout);
			if (idleTimeout > 0 && lastActivityTime > 0) {
				if (idleTimeout + lastActivityTime < Clock2.Now2()) {
					lastActivityTime = 0;
					throw new ProtocolException(1005, "Idle timeout");
				}
			}
		}

		/// <summary>
		/// Get the property value of the connection
		/// </summary>
		protected internal override string HandleParameter(ArgumentReader booleanMessage) {
			// For each known name, when pM() holds the current value is returned as text.
			// Otherwise the value from ph() or pe() is stored and an empty string is returned.
			if (booleanMessage.pa("ConnectionTimeout")) {
				if (booleanMessage.pM()) {
					return "" + connectTimeout;
				}
				connectTimeout = booleanMessage.ph();
			} else if (booleanMessage.pa("IdleTimeout")) {
				if (booleanMessage.pM()) {
					// This is the local idle value. ApplyPeerTransportParameters combines it with
					// the peer's value to set idleTimeout.
					return "" + localSettings.N;
				}
				localSettings.N = booleanMessage.ph();
			} else if (booleanMessage.pa("KeepAlive")) {
				if (booleanMessage.pM()) {
					return keepAlive ? "True" : "False";
				}
				keepAlive = booleanMessage.pe();
			} else if (booleanMessage.pa("LogCongestionControl")) {
				if (booleanMessage.pM()) {
					return logCongestion ? "True" : "False";
				}
				logCongestion = booleanMessage.pe();
			} else if (booleanMessage.pa("LogFlowControl")) {
				if (booleanMessage.pM()) {
					return logFlowControl ? "True" : "False";
				}
				logFlowControl = booleanMessage.pe();
			} else if (booleanMessage.pa("LogRTT")) {
				if (booleanMessage.pM()) {
					return logRtt ? "True" : "False";
				}
				logRtt = booleanMessage.pe();
			} else if (booleanMessage.pa("LogLossDetection")) {
				if (booleanMessage.pM()) {
					return logLossDetection ? "True" : "False";
				}
				logLossDetection = booleanMessage.pe();
			} else if (booleanMessage.pa("LogReceivedPackets")) {
				if (booleanMessage.pM()) {
					return logReceivedPackets ? "True" : "False";
				}
				logReceivedPackets = booleanMessage.pe();
			} else if (booleanMessage.pa("UseBidirectionalStream")) {
				if (booleanMessage.pM()) {
					return useBidiStream ? "True" : "False";
				}
				useBidiStream = booleanMessage.pe();
			} else if (booleanMessage.pa("MaxCloseDelay")) {
				if (booleanMessage.pM()) {
					return "" + maxCloseDelay;
				}
				maxCloseDelay = booleanMessage.ph();
			} else {
				// Unknown names go to the base class, except for reads of the SSL result names,
				// which are answered from the table crypto.LW() returns. A missing table or a
				// missing entry gives an empty string.
				if (booleanMessage.pM()) {
					if (booleanMessage.pa("SSLNegotiatedVersion") || booleanMessage.pa("SSLNegotiatedCipher") || booleanMessage.pa("SSLNegotiatedCipherEncAlg") || booleanMessage.pa("SSLNegotiatedCipherSuite") || booleanMessage.pa("SSLNegotiatedKeySize") || booleanMessage.pa("SSLNegotiatedKeyExchange") || booleanMessage.pa("SSLNegotiatedKeyExchangeSize")) {
						Hashtable sslInfo = null;
						if (crypto != null) {
							sslInfo = crypto.LW();
						}
						if (sslInfo == null) {
							return "";
						}
						// SSLNegotiatedCipherEncAlg is answered from the SSLNegotiatedCipher entry
						// when that entry exists.
						if (booleanMessage.pa("SSLNegotiatedCipherEncAlg") && sslInfo.ContainsKey("SSLNegotiatedCipher")) {
							return (string) CollectionHelper.i(sslInfo, "SSLNegotiatedCipher");
						}
						if (!sslInfo.ContainsKey(booleanMessage.pJ())) {
							return "";
						}
						return (string) CollectionHelper.i(sslInfo, booleanMessage.pJ());
					}
				}
				return base.HandleParameter(booleanMessage);
			}
			return "";
		}

		/// <summary>
		/// A connection built without a datagram sender is treated as the client.
		/// </summary>
		protected internal bool IsClient() {
			return datagramSender == null;
		}

		/// <summary>
		/// One datagram can carry several packets, so the loop parses while the buffer still has
		/// bytes. When the connection is not a client, nothing after the address update runs.
		/// </summary>
		public override void ReceivePacket(byte[] wire, string toAddr, int toPort) {
			try {
				PacketBuffer packetParser = new PacketBuffer(wire);
				fp(toAddr);
				fT(toPort);
				if (IsClient()) {
					while (packetParser.g() > 0) {
						Packet packet;
						// Before confirmation, a packet of type 0xE0 or 0x40 whose key is not
						// ready causes the whole datagram to be saved for OnKeyAvailable, and
						// parsing stops.
						if (!handshakeConfirmed) {
							int nextType = Packet.K(packetParser);
							if (nextType == 0xE0 && !crypto.Li()) {
								// Handshake packet, save it for later decryption
								queuedHandshakePackets.Add(StringHelper.g(wire));
								LogDebug("Queueing handshake packet (" + wire.Length + "bytes) for later decryption");
								break;
							} else if (nextType == 0x40 && !crypto.Ly()) {
								// App packet, save it for later decryption
								queuedAppPackets.Add(StringHelper.g(wire));
								LogDebug("Queueing app packet (" + wire.Length + "bytes) for later decryption");
								break;
							}
						}
						packet = null;
						try {
							// A parse failure is reported with the code taken from the exception,
							// and parsing of the datagram stops. Any other exception goes to qU.
							packet = Packet.S(packetParser, crypto);
						} catch (Exception e) {
							CloseWithError(ProtocolException.X(e), "Failed to parse the received packet: " + ProtocolException.K(e));
							break;
						}
						Recv(packet);
					}
				}
			} catch(Exception ex) {
				qU(ex);
			}
		}

		/// <summary>
		/// Every action runs inside lock s after ek(), so only one action is processed at a time.
		/// </summary>
		private void Communicate(int nAction) {
			lock (s) {
				ek();
				switch (nAction) {
				case ActionConnect: {
					// Start the handshake procedure
					if (IsConnected()) return;
					LogInfo("Start to connect to the remote server");
					InitializeTransport();
					// The connect deadline defaults to 60 seconds. connectTimeout, or else a
					// positive ex(), is treated as seconds. Example: connectTimeout 10 gives
					// Now2() + 10000.
					long tickExpire = Clock2.Now2() + 60000L;
					if (connectTimeout > 0) {
						tickExpire = Clock2.Now2() + connectTimeout * 1000;
					} else if (ex() > 0) {
						tickExpire = Clock2.Now2() + ex() * 1000;
					}
					state = StateConnecting;
					// The sender thread is started only when YJ() is false. ProcessHandshakeState
					// then queues the first Initial packet, and the sender thread sends it.
					if (!YJ()) {
						hI(true);
						StartSenderThread();
					}
					ProcessHandshakeState(null);
					// The wait ends when Recv handles HANDSHAKE_DONE and sets StateConnected. On
					// timeout the sender is stopped and error 201 is thrown.
					while (!IsConnected() && Clock2.Now2() < tickExpire) {
						ha();
					}
					if (!IsConnected()) {
						StopSenderThread();
						hI(false);
						throw new ProtocolException(201, "Connection timeout");
					}
					LogInfo("Connected to the remote server successfully");
				} break;
				case ActionSendStream: {
					// Send data in a specific stream
					if (!IsConnected()) throw new ProtocolException(1006, "Action impossible while not connected.");
					QuicStream targetStream = streams.l(pendingStreamId);
					if (targetStream == null) {
						throw new ProtocolException(202, "invalid stream id");
					}
					// SendStreamDataFlagged callers, and configurations where ex() is not
					// positive, hand the data over in one call. All others go through the blocking
					// loop.
					if (internalSend || ex() <= 0) {
					    SendStreamData(targetStream, pendingData, pendingOffset, pendingLength, pendingFin);
					} else {
					    BlockingSendStreamData(targetStream, pendingData, pendingOffset, pendingLength, pendingFin);
					}
				}
				break;
				case ActionCloseStream: {
					// Close specified stream
					LogInfo("Close stream: " + pendingStreamId + ", Error: " + pendingErrorCode);
					QuicStream targetStream = streams.l(pendingStreamId);
					if (targetStream == null) {
						throw new ProtocolException(202, "invalid stream id");
					}
					// When Pb() holds, the error code is passed to the stream and the stream is
					// scheduled. The call then waits until the stream manager no longer returns
					// the stream, and the stream is removed by id either way.
					if (targetStream.Pb()) {
						targetStream.y(pendingErrorCode);
						ScheduleStream(targetStream);
						// Wait until it has been closed by remote
						while (streams.l(targetStream.X()) != null) {
							ha();
						}
					}
					streams.H(targetStream.X());
				}
				break;
				case ActionDisconnect: {
					LogInfo("Start to disconnect from the remote server");
					// Frame type 0x1D is case 29 in Recv, the application close, sent here with
					// error code 0 and an empty reason.
					ConnectionCloseFrame connclose = new ConnectionCloseFrame(0x1D, 0L, "", 0);
					CloseConnection(true, connclose);
					LogInfo("Disconnect from the remote server successfully");
				} break;
				}
			}
		}

		/// <summary>
		/// stOffset counts the bytes already handed to the stream. Example: if t() reports 1200
		/// after a 3000-byte call, the next call passes offset+1200 and 1800 bytes.
		/// </summary>
		private void BlockingSendStreamData(QuicStream targetStream, byte[] streamData, int offset, int length, bool fin) {
			int stOffset = 0;
			while (true) {
				if (stOffset < length && !targetStream.C()) {
					try {
						ScheduleStream(targetStream);
						targetStream.H(streamData, offset + stOffset, length - stOffset, fin);
					} catch (ProtocolException e) {
						// Error 135 means the stream cannot take more data now. The loop waits
						// until y() holds and then tries again; any other error is rethrown.
						if (e.m() != 135) {
							throw e;
						}
						while (!targetStream.y()) {
							ha();
						}
					}
					stOffset += targetStream.t();
				} else {
					// After all data is handed over, or once C() holds, the method keeps calling
					// ha while PP() holds and returns when it no longer does.
					if (!targetStream.PP()) {
						break;
					}
					ha();
				}
			}
		}

		/// <summary>
		/// Schedules the stream, then hands all the bytes over in one call. Exceptions reach the
		/// caller.
		/// </summary>
		private void SendStreamData(QuicStream targetStream, byte[] streamData, int offset, int length, bool fin) {
			ScheduleStream(targetStream);
			targetStream.H(streamData, offset, length, fin);
		}

		/// <summary>
		/// Messages passed here are dropped, including the Retry integrity failure.
		/// </summary>
		private void Trace(string message) {
		}

		/// <summary>
		/// bTx true is a local close: the close frame is sent directly and the method waits before
		/// cleanup. bTx false means the peer sent the close.
		/// </summary>
		private void CloseConnection(bool bTx, ConnectionCloseFrame connclose) {
			try {
				// Read before StopSenderThread, because StopSenderThread sets the state to idle.
				bool wasConnected = IsConnected();
				StopSenderThread();
				if (bTx) {
					GenerateAndSendPacket(GeneralPacketFromFrame(connclose));
					state = StateClosing;
				}
				else {
					// When the connection was already down, a peer close returns quietly.
					// Otherwise the peer's code is thrown. In both cases the finally block still
					// runs.
					if (!wasConnected) {
						return;
					}
					throw new ProtocolException((int) connclose.ErrorCode, connclose.ErrorDescription());
				}

				// Waits three PTO periods, capped at maxCloseDelay seconds. Example: a PTO of 400
				// gives 1200, and maxCloseDelay 1 caps that at 1000.
				long endTime = 3L * rttEstimator.GetPto(GetPeerSettings() == null ? 0 : GetPeerSettings().w);
				if (maxCloseDelay >= 0 && endTime > maxCloseDelay * 1000) {
					endTime = maxCloseDelay * 1000;
				}
				long exceedTime = endTime + Clock2.Now2();
				while(Clock2.Now2() < exceedTime) {
					ha();
				}
			}
			finally {
				try {
					// Each cleanup step has its own catch, so a failing step cannot stop the state
					// change to closed and the OnDisconnected callback.
					streams.m();
				}
				catch (Exception) {
				}
				try {
					hI(false);
				}
				catch (Exception) {
				}
				state = StateClosed;
				OnDisconnected((int) connclose.ErrorCode, StringHelper.DecodeUtf8(connclose.ReasonPhrase));
			}
		}

		/// <summary>
		/// Checks the packet type first and may drop the packet, then handles its frames, then
		/// updates the ack scheduler and the idle timer.
		/// </summary>
		private void Recv(Packet packet) {
			if (ew() >= 2) {
				LogVerbose("<==" + packet.ToString());
			}

			if (packet is InitialPacket) {
				// An Initial packet without frames, or one that arrives after the Initial key is
				// discarded, is dropped. Otherwise its destination id is recorded.
				if (packet.K() == 0) {
					LogVerbose("Receive Initial packet without any frames, drop it");
					return;
				}
				if (initialKeyDiscarded) {
					LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
					return;
				}
				InitialPacket intialPacket = (InitialPacket) packet;
				connectionIds.A(intialPacket.GetDestinationId());
			}
			else if (packet is RetryPacket) {
				RetryPacket retryPacket = (RetryPacket) packet;
				// A Retry is accepted only while connecting. A second Retry is reported with 1002
				// and ignored.
				if (state != StateConnecting) {
					CloseWithError(1002, "Ignore duplicated RETRY packet.");
					return;
				}
				byte[] originalConnectionID = retryPacket.N();
				byte[] retryIntegrityTag = retryPacket.d();
				byte[] destinationConnectionID = connectionIds.N();
				// verify Retry Integrity Tag which is last 128 bits of the Retry Packet
				byte[] hmacResult = crypto.N(destinationConnectionID, originalConnectionID);
				if (!ByteBuffer.Q(retryIntegrityTag, hmacResult)) {
					Trace("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
					return;
				}
				// After a valid Retry, the connection records the new id and token, replaces the
				// packet-space manager and queues a new Initial packet through
				// ProcessHandshakeState. A Retry packet has no frames to handle.
				connectionIds.A(retryPacket.GetDestinationId());
				packetSpaces = new PacketSpaceManager(this);
				retryToken = retryPacket.C();
				state = StateRetry;
				ProcessHandshakeState(null);
				return;
			}
			else if (packet is HandshakePacket) {
				if (handshakeKeyDiscarded) {
					LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
					return;
				}
				state = StateHandshaking;
			}
			else if (packet is VersionNegotiationPacket) {
				// Version negotiation is reported and then thrown, which ends the handling of this
				// datagram.
				CloseWithError(0, "Version negotiate is not supported, drop the connect");
				throw new ProtocolException(1999, "Unsupported QUIC version");
			}

			ObjectList2 frames = packet.GetFrames();
			for (int i = 0; i < frames.Count; i++) {
				Frame frame = (Frame) frames[i];
				int ftType = frame.S();
				switch (ftType) {
				case 0: // Padding
					break;
				case 1: // PING
					break;
				case 2: // ACK
					// An ACK in a packet whose type code is 1 sets handshakeAcked. Type code 1 is
					// the same space DiscardKeys(1) clears, and IsHandshakeReady reads this flag.
					if (packet.PacketTypeCode() == 1) {
						this.handshakeAcked = true;
					}
					packetSpaces.S(packet.PacketTypeCode(), (StreamFrame) frame, Clock2.Now2());
					break;
				case 3: // ACK ECN
					// CloseWithError only reports the problem, so the remaining frames of the
					// packet are still handled. The same holds for the other unsupported frames
					// below.
					CloseWithError(1999, "Receive unsupported frame: ACK_ECN");
					break;
				case 4: // RESET_STREAM
					ResetStreamFrame gtRST = (ResetStreamFrame) frame;
					QuicStream gtRestTargetStream = streams.l(gtRST.J);
					if (gtRestTargetStream == null) {
						CloseWithError(1001, "Received a RESET_STREAM for an unknow stream: " + gtRST.J);
						break;
					}
					else {
						gtRestTargetStream.P(gtRST);
					}
					break;
				case 5: // STOP_SENDING
					StopSendingFrame gtTOPSEN = (StopSendingFrame) frame;
					// Before the stream is stopped, the records packetSpaces.g returns for this
					// stream go through ProcessAckedPackets. The stream is then taken out of both
					// pending collections so nothing more is scheduled for it.
					ObjectList2 nlostFrame_gt = packetSpaces.g(gtTOPSEN.r);
					QuicStream gtstopTargetStream = streams.l(gtTOPSEN.r);
					if (gtstopTargetStream == null) {
						CloseWithError(1001, "Received a STOP_SENDING for an unknow stream: " + gtTOPSEN.r);
						break;
					}
					else {
						ProcessAckedPackets(nlostFrame_gt);
						gtstopTargetStream.l(gtTOPSEN);
						pendingStreamIds.Remove(gtstopTargetStream.X());
						for (int j = 0; j < pendingStreams.Count; j++) {
							if (((QuicStream) pendingStreams[j]).X() == gtstopTargetStream.X()) {
								pendingStreams.RemoveAt(j);
								break;
							}
						}
					}
					break;
				case 6: // CRYPTO
					CryptoFrame cFrame = (CryptoFrame) frame;
					if (packet is InitialPacket || packet is HandshakePacket) {
						CryptoStreamBuffer cryptoStream = packet is InitialPacket ? initialCryptoBuffer : handshakeCryptoBuffer;
						// A result of -1 means a duplicate and 1 means an out-of-order frame.
						// Anything else means contiguous data is ready and is fed to crypto.
						int ob = cryptoStream.A(cFrame.r, cFrame.cvk);
						if (ob == -1) {
							LogVerbose("Duplicated Crypto frame: " + cFrame);
						} else if (ob == 1) {
							LogVerbose("Out of order Crypto frame: " + cFrame);
						} else {
							byte[] cryptoData = cryptoStream.A();
							crypto.l(cryptoData);
							// When the data read covers the whole Initial buffer, the Handshake
							// key is treated as available, and the queued Handshake packets are
							// replayed.
							if (packet is InitialPacket && initialCryptoBuffer.R() == cryptoData.Length) {
								OnKeyAvailable(1);
							}
							// CRYPTO data in a Handshake packet carries the peer's transport
							// parameters, which are applied at once.
							if (packet is HandshakePacket) {
								ApplyPeerTransportParameters();
							}
						}
					}
					if (packet is ZeroRttPacket) {
						OnConnectionError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
					}
					break;
				case 7: // NEW_TOKEN
					if (IsClient()) {
						LogVerbose("Receive NEW_TOKEN frame, ignore it");
					}
					else {
						OnConnectionError(1001, "Ignore NEW_TOKEN frame sent by the client.");
					}
					break;
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15: // STREAM
					global::StreamFrame stream = (global::StreamFrame) frame;
					QuicStream targetStream = streams.l(stream.r);
					if (targetStream == null) {
						// A frame for a stream the manager reports as already seen is skipped. An
						// unknown id opens a new stream, and a failure to create one skips the
						// frame.
						if (streams.X(stream.r)) {
							LogVerbose("Recv STREAM frame for an old stream: " + stream.r + ", ignore it");
							// A frame for a stream that is already closed is skipped; later frames
							// in the packet are still handled.
							break;
						} else {
							LogVerbose("Open stream: " + stream.r);
							targetStream = streams.m(stream.r);
						}
						if (targetStream == null) {
							LogVerbose("Cannot create the stream for '" + stream.r + "'");
							break;
						}
					}
					if (!stream.R() || stream.S == 0) {
						OnStreamReceived(stream.r);
					}
					// Non-empty payloads go through the stream, which may return null when nothing
					// can be delivered yet. The receive flow controller is credited with the full
					// payload length either way.
					if (stream.s.Length != 0) {
						byte[] streamData = targetStream.t(stream);
						if (streamData != null) {
							OnStreamData(stream.r, streamData, 0, streamData.Length);
						}
						targetStream.E().OnBytesRead(stream.s.Length);
					}
					// When K() holds and the stream's R() is 3, the end is reported and the stream
					// is removed.
					if (stream.K() && targetStream.R() == 3) {
						OnStreamEnd(stream.r);
						streams.H(stream.r);
					}
					break;
				case 16: // MAX_DATA
					MaxDataFrame gtMax = (MaxDataFrame) frame;
					((FlowController) this.connectionFlow).UpdateSendWindow(gtMax.MaxData);
					break;
				case 17: // MAX_STREAM_DATA
					MaxStreamDataFrame gtMSData = (MaxStreamDataFrame) frame;
					QuicStream maxDataTargetStream = streams.l(gtMSData.StreamId);
					if (maxDataTargetStream == null) {
						CloseWithError(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + gtMSData.StreamId);
						break;
					}
					maxDataTargetStream.E().UpdateSendWindow(gtMSData.MaxStreamData);
					break;
				case 18: // MAX_STREAMS (bidi)
					MaxStreamsFrame gtMStream = (MaxStreamsFrame) frame;
					// Only an increase is applied. An equal or lower MAX_STREAMS value is logged
					// and ignored.
					if (gtMStream.MaxStreams > streams.o()) {
						streams.t(gtMStream.MaxStreams);
					} else {
						LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
					}
					break;
				case 19: // MAX_STREAMS (unidi)
					MaxStreamsFrame gtMStreamUn = (MaxStreamsFrame) frame;
					if (gtMStreamUn.MaxStreams > streams.N()) {
						streams.Q(gtMStreamUn.MaxStreams);
					} else {
						LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
					}
					break;
				case 20: // DATA_BLOCKED
					// When the connection flow controller's K() holds, the reply is a MAX_DATA
					// frame with a new window; otherwise the frame is only logged.
					if (connectionFlow.K()) {
						SendFlowControlBlocked(false, -1L); 
					} else {
						LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
					}
					break;
				case 21: // STREAM_DATA_BLOCKED
					StreamDataBlockedFrame gtDataBlock = (StreamDataBlockedFrame) frame;
					QuicStream blockTargetStream = streams.l(gtDataBlock.StreamId);
					if (blockTargetStream == null) {
						CloseWithError(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + gtDataBlock.StreamId);
						break;
					}
					// Same rule as DATA_BLOCKED, using the stream's own flow controller, so the
					// reply is MAX_STREAM_DATA.
					if (blockTargetStream.E().A()) {
						SendFlowControlBlocked(true, gtDataBlock.StreamId);
					} else {
						LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + gtDataBlock.StreamId + ", but the receive window is large enough, ignore it");
					}
					break;
				case 22: // STREAMS_BLOCKED (Bidi)
					OnConnectionError(1999, "Received STREAMS_BLOCKED frame");
					break;
				case 23: // STREAMS_BLOCKED (Uni)
					OnConnectionError(1999, "Received STREAMS_BLOCKED frame");
					break;
				case 24: // NEW_CONNECTION_ID
					NewConnectionIdFrame gtNewConn = (NewConnectionIdFrame) frame;
					// The new id is stored with its sequence number. Nothing is sent back here.
					connectionIds.B(gtNewConn.ConnectionId, gtNewConn.SequenceNumber);
					break;
				case 25: // RETIRE_CONNECTION_ID
					CloseWithError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
					break;
				case 26: // PATH_CHALLENGE
					CloseWithError(1999, "Receive unsupported frame: PATH_CHALLENGE");
					break;
				case 27: // PATH_RESPONSE
					CloseWithError(1999, "Receive unsupported frame: PATH_RESPONSE");
					break;
				case 28: // Transport Connection Close 
				case 29: // App Connection Close
					ConnectionCloseFrame gtchtcc = (ConnectionCloseFrame) frame;
					// When the connection is up, CloseConnection(false) throws. That skips the
					// remaining frames and reaches the catch in ReceivePacket.
					CloseConnection(false, gtchtcc);
					break;
				case 30: // HANDSHAKE_DONE
					if (IsClient()) {
						// The client confirms the handshake, which discards the Handshake keys,
						// and moves to StateConnected. That ends the wait in the connect branch of
						// Communicate.
						MarkHandshakeConfirmed();
						this.state = StateConnected;
						OnHandshakeSucceeded(0, "OK");
					}
					else {
						OnConnectionError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
					}
					break;
				}
			}

			// Runs after the frames are handled, so frames that close the connection by throwing
			// never reach this call.
			frameScheduler.eb(packet);
			// Receiving restarts the idle window and arms idleTimerRestart so the next qualifying
			// send restarts it too.
			if (idleTimeout > 0) {
				lastActivityTime = Clock2.Now2();
				idleTimerRestart = lastActivityTime;
			}
		}

		/// <summary>
		/// Call the error callback and write the log
		/// </summary>
		public void CloseWithError(int code, string message) {
			// Only reports the error and logs it; the connection state is not changed here.
			// OnConnectionError is empty in this class.
			OnConnectionError(code, message);
			LogInfo("ERROR: " + message);
		}

		public void LogDebug(string msg) {
			// Levels: DEBUG needs ew() of at least 3, VERB at least 2 and INFO at least 1.
			if (ew() >= 3) {
				OnLog(3, msg, "DEBUG");
			}
		}

		public void LogVerbose(string msg) {
			if (ew() >= 2) {
				OnLog(2, msg, "VERB");
			}
		}

		public void LogInfo(string msg) {
			if (ew() >= 1) {
				OnLog(1, msg, "INFO");
			}
		}

		public bool IsCongestionLogEnabled() {
			// Each category needs both dun of at least 3 and its own flag, which is true by
			// default.
			return dun >= 3 && logCongestion;
		}

		public bool IsFlowLogEnabled() {
			return dun >= 3 && logFlowControl;
		}

		public bool IsRttLogEnabled() {
			return dun >= 3 && logRtt;
		}

		public bool IsLossLogEnabled() {
			return dun >= 3 && logLossDetection;
		}

		public bool IsReceivedLogEnabled() {
			return dun >= 3 && logReceivedPackets;
		}

		private void StartSenderThread() {
			senderThread = new System.Threading.Thread(new System.Threading.ThreadStart(ProcessSend));
			// Whether the thread is a background thread comes from brm. The thread runs
			// ProcessSend.
			senderThread.IsBackground = brm;
			senderThread.Name = "QUIC-Sender-Thread";
			senderThread.Start();
		}

		private void StopSenderThread() {
			// The state becomes idle before the wait, so the ProcessSend loop can leave. The wait
			// then calls ha until ProcessSend has cleared senderThread.
			state = StateIdle;
			lock (s) {
				while (senderThread != null) {
					ha();
				}
			}
		}

		private void ProcessSend() {
			// Each pass holds lock s while it queues blocked signals and ACKs, checks the loss
			// timer and sends at most one packet, except that the keep-alive may add a ping.
			while (state != StateIdle) {
				lock (s) {
					CheckBlockedFlow();
					QueuePendingAcks(); 
					PreprocessSendLoop();
					bool hasPacket = false;
					switch (senderCommand) {
					// Because of the || operators, only the first send that succeeds happens:
					// Initial, then Handshake, then App data once confirmed, or before that a
					// retransmitted frame.
					case 0:
						hasPacket = CanSendAckEliciting(0, false);
						hasPacket = hasPacket || CanSendAckEliciting(1, false);
						if (handshakeConfirmed) {
							hasPacket = hasPacket || CanSendAckEliciting(2, false);
						} else {
							hasPacket = hasPacket || CanSendRetransmitData();
						}
						break;
					// Commands 1 to 3 are probes. CanSendAckEliciting with isPTO true always sends
					// something, using a PING packet when nothing else is queued.
					case 1:
						hasPacket = CanSendAckEliciting(0, true);
						break;
					case 2:
						hasPacket = CanSendAckEliciting(1, true);
						break;
					case 3:
						hasPacket = CanSendAckEliciting(2, true);
						break;
					}
					senderCommand = 0;
					// send ping if connection idle timeout close to idle time
					if (!hasPacket && idleTimeout > 0 && lastActivityTime > 0 && keepAlive) {
						long timeout = idleTimeout + lastActivityTime - Clock2.Now2();
						if (timeout > 0 && timeout < 1000) {
							hasPacket = CanSendAckEliciting(2, true);
						}
					}
					// With nothing sent, a positive delay from CheckSendDataInflight is passed to
					// CollectionHelper.t together with the lock.
					if (!hasPacket) {
						int nextSend = CheckSendDataInflight();
						if (nextSend > 0) {
							CollectionHelper.t(s, nextSend);
						}
					}
				}
			}
			LogDebug("Sender thread exited.");
			senderThread = null;
		}

		/// <summary>
		/// Returns 0 before confirmation. After that it returns 20 when Ie() is 0, or otherwise
		/// min(20, Ie() - Now2()). Example: Ie() = Now2() + 7 gives 7, and a deadline already
		/// passed gives a value of zero or less.
		/// </summary>
		private int CheckSendDataInflight() {
			if (!handshakeConfirmed) {
				return 0;
			}
			long inFightTimeout = frameScheduler.Ie();
			if (inFightTimeout == 0) {
				return 20;
			} else {
				return System.Math.Min(20, (int) (inFightTimeout - Clock2.Now2()));
			}
		}

		/// <summary>
		/// Spaces 0 and 1 send queued long-header packets and space 2 sends App data. Only a probe
		/// falls back to a PING packet when nothing was found.
		/// </summary>
		private bool CanSendAckEliciting(int ngPN, bool bIsPTO) {
			bool bFound = false;
			if (ngPN == 0 || ngPN == 1) {
				bFound = CanSendHandShake(ngPN, bIsPTO); 
			} else if (ngPN == 2) {
				bFound = CanSendAPP();
			}

			if (bFound) {
				return true;
			}
			
			if (!bIsPTO) {
				return false;
			}
			
			SendEmptyAckEliciting(ngPN);
			return true;
		}

		/// <summary>
		/// Takes the last entry in pendingFrames of this namespace's StreamFrame type and sends it
		/// alone in a short-header packet. That type is the one ACK frames are cast to in Recv, not
		/// global::StreamFrame.
		/// </summary>
		private bool CanSendRetransmitData() {
			StreamFrame lostFrame = null;
			for (int i = pendingFrames.Count - 1; i >= 0; i--) {
				Frame maybeLostFrame = (Frame) pendingFrames[i];
				if (maybeLostFrame is StreamFrame) {
					lostFrame = (StreamFrame) maybeLostFrame;
					pendingFrames.RemoveAt(i);
					break;
				}
			}
			if (lostFrame == null) {
				return false;
			}
			Packet packet_ld = GeneralPacketFromFrame(lostFrame);
			GenerateAndSendPacket(packet_ld);
			return true;
		}

		private bool CanSendHandShake(int ngPN, bool bIsPTO) {
			// A packet already queued for the space goes first. Only a probe with nothing queued
			// rebuilds the packet that packetSpaces.u returns.
			int ptoRetransmit = FindPacketIndex(pendingPackets, ngPN);
			Packet packet;
			if (ptoRetransmit < 0) {
				if (!bIsPTO) {
					return false;
				}
				SentPacket crytoAckLeft = packetSpaces.u(ngPN);
				if (crytoAckLeft == null) {
					return false;
				}
				// The packet count is saved before the Add, so it becomes the index of the rebuilt
				// packet.
				ptoRetransmit = pendingPackets.Count;
				ObjectList2 clearedPacketFrames = crytoAckLeft.C().GetFrames();
				// Removes the last ACK-type frame from the old packet's frame list, and the
				// remaining frames are put into a new packet with a new number.
				for (int i = clearedPacketFrames.Count - 1; i >= 0; i--) {
					if (clearedPacketFrames[i] is StreamFrame) {
						clearedPacketFrames.RemoveAt(i);
						break;
					}
				}
				Packet newPacket;
				if (ngPN != 0) {
					newPacket = GenerateHandshackPacket(clearedPacketFrames);
				} else {
					newPacket = GenerateInitialPacket(clearedPacketFrames); 
				}
				if (IsLossLogEnabled()){ 
					LogDebug("PTO timeout during handshake, resent an unacked packet: " + crytoAckLeft.C().ToString());
				}
				pendingPackets.Add(newPacket);
			}
			packet = (Packet) pendingPackets[ptoRetransmit];
			pendingPackets.RemoveAt(ptoRetransmit);
			GenerateAndSendPacket(packet);
			return true;
		}

		private bool CanSendAPP() {
			ShortHeaderPacket packet = CanSendAppData();
			if (packet == null) {
				return false;
			}
			GenerateAndSendPacket(packet);
			return true;
		}

		/// <summary>
		/// The size limit is 1200 bytes, lowered to the congestion window when that is smaller;
		/// example: a window of 800 gives a limit of 800. With no window left, only one ACK-type
		/// frame may be sent.
		/// </summary>
		private ShortHeaderPacket CanSendAppData() {
			int maximumPacketSize = 1200; // minimum quic packet size 1200
			int datasize = 0;
			ObjectList2 dataList = new ObjectList2();
			bool bLimitData = false;
			long nAllowedData = congestionController.GetAvailableCongestionWindow();
			if (nAllowedData <= 0) {
				bLimitData = true;
			} else if (nAllowedData < maximumPacketSize) {
				maximumPacketSize = (int) nAllowedData;
			}
			for (int i = pendingFrames.Count - 1; i >= 0; i--) {
				Frame maybeLostFrame = (Frame) pendingFrames[i];
				if (!bLimitData || maybeLostFrame is StreamFrame) {
					int frameSize = maybeLostFrame.y();
					// The scan stops at the first frame that does not fit and does not look for
					// smaller ones.
					if (datasize + frameSize > maximumPacketSize) {
						// No more available space, break the loop
						break;
					}
					dataList.Add(maybeLostFrame);
					datasize += frameSize;
					pendingFrames.RemoveAt(i);
					if (bLimitData) {
						break;
					}
				}
			}
			// Stream data is added only when the connection flow window is open and the congestion
			// window is not exhausted.
			if (connectionFlow.GetAvailableWindow() > 0 && !bLimitData && pendingStreams.Count > 0) {
				while (pendingStreams.Count > 0) {
					// At least 128 bytes must be free. Example: after 900 bytes of frames, 128+900
					// is at most 1200, so the stream gets 300 bytes; with 1150 used, the loop
					// stops.
					if (128 + datasize > maximumPacketSize) {
						break;
					}
					int pendingStreamPos = 0;
					QuicStream pendingStream = (QuicStream) pendingStreams[pendingStreamPos];
					// Skip the streams that have no send window available
					if (pendingStream.E().GetAvailableWindow() == 0) {
						while (pendingStream.E().GetAvailableWindow() == 0) {
							pendingStreamPos++;
							if (pendingStreamPos >= pendingStreams.Count) {
								break;
							}
							pendingStream = (QuicStream) pendingStreams[pendingStreamPos];
						}
						if (pendingStreamPos >= pendingStreams.Count) {
							break;
						}
					}
					pendingStreams.RemoveAt(pendingStreamPos);
					int availableSpace = maximumPacketSize - datasize;
					global::StreamFrame streamFrame = pendingStream.o(availableSpace);
					if (streamFrame != null) {
						dataList.Add(streamFrame);
						datasize += streamFrame.y();
					} else if (pendingStream.C()) {
						ObjectList2 unConsumedFrames = pendingStream.K();
						for (int i = 0; i < unConsumedFrames.Count; i++) {
							Frame frame = (Frame) unConsumedFrames[i];
							dataList.Add(frame);
							datasize += frame.y();
						}
						OnStreamEnd(pendingStream.X());
						streams.H(pendingStream.X());
					}
					// A stream that still has data goes back at the end of the list, so streams
					// take turns. Otherwise its id is removed so ScheduleStream can queue it again
					// later.
					if (!pendingStream.C() && pendingStream.P() || pendingStream.C() && streamFrame != null) {
						// More data for sending, put it back to the list
						pendingStreams.Add(pendingStream);
					} else {
						// No more data available, remove it from stream list
						pendingStreamIds.Remove(pendingStream.X());
					}
				}
			}
			if (dataList.Count == 0) {
				return null;
			}
			return GenerateAPPPacket(dataList);
		}

		/// <summary>
		/// Builds a PING plus padding for the given space and sends it directly. The padding
		/// argument is 1199 for Initial and 3 for the others.
		/// </summary>
		private void SendEmptyAckEliciting(int ngPN) {
			ObjectList2 packetFrames = new ObjectList2();
			packetFrames.Add(new PingFrame());
			Packet packet = null;
			switch (ngPN) {
			case 0:
				packetFrames.Add(new PaddingFrame(1199));
				packet = GenerateInitialPacket(packetFrames);
				break;
			case 1:
				packetFrames.Add(new PaddingFrame(3));
				packet = GenerateHandshackPacket(packetFrames);
				break;
			case 2:
				packetFrames.Add(new PaddingFrame(3));
				packet = GenerateAPPPacket(packetFrames);
				break;
			}
			GenerateAndSendPacket(packet);
		}

		private void CheckBlockedFlow() {
			// Each sender pass queues DATA_BLOCKED and STREAM_DATA_BLOCKED frames whenever t()
			// holds on the connection or on a pending stream's flow controller.
			if (connectionFlow.t()) {
				QueueFrame(new DataBlockedFrame(connectionFlow.GetBlockedOffset()));
			}
			for (int i = 0; i < pendingStreams.Count; i++) {
				QuicStream stream = (QuicStream) pendingStreams[i];
				if (stream.E().t()) {
					QueueFrame(new StreamDataBlockedFrame(stream.X(), stream.E().GetBlockedOffset()));
				}
			}
		}

		private void QueuePendingAcks() {
			// Before confirmation, Initial and Handshake ACKs each get their own packet, and the
			// Initial one is padded. App ACKs are queued as single frames.
			if (!handshakeConfirmed) {
				StreamFrame initialAck = frameScheduler.B(0, true);
				if (initialAck != null) {
					pendingPackets.Add(GenerateInitialPacket(initialAck));
				}
				StreamFrame handshakeAck = frameScheduler.B(1, true);
				if (handshakeAck != null) {
					pendingPackets.Add(GenerateHandshackPacket(handshakeAck));
				}
			}
			StreamFrame appAck = frameScheduler.B(2, true);
			if (appAck != null) {
				QueueFrame(appAck);
			}
		}

		private void PreprocessSendLoop() {
			long timerExpire = packetSpaces.r;
			// Calls packetSpaces.u() once the timer in packetSpaces.r is set and has passed.
			if (timerExpire > 0 && Clock2.Now2() > timerExpire) {
				packetSpaces.u();
			}
		}

		/// <summary>
		/// The argument is read only in StateHandshaking. The connecting and retry branches build
		/// the first Initial packet from local settings.
		/// </summary>
		public void ProcessHandshakeState(byte[] connServerTransportParam) { 
			Packet packet = null;
			switch (state) {
			case StateConnecting:
			case StateRetry: {
					ObjectList2 packetFrames = new ObjectList2();
					// The local settings get the value from connectionIds.H() before they are
					// encoded into the transport parameters.
					localSettings.T = connectionIds.H();
					LogVerbose("Transport Parameter: " + localSettings.ToString());
					byte[] transParam = crypto.g(localSettings);
					CryptoFrame firstCryptoFrame = new CryptoFrame(0L, transParam);
					packetFrames.Add(firstCryptoFrame);
					// Also need ACK
					StreamFrame lastAck = frameScheduler.B(0, true);
					if (lastAck != null) {
						packetFrames.Add(lastAck);
					}
					// The padding fills the packet to 1200 minus the parameter bytes and the ACK
					// size. Example: 300 bytes of parameters and no ACK give PaddingFrame(900).
					packetFrames.Add(new PaddingFrame(1200 - transParam.Length - (lastAck == null ? 0 : lastAck.y())));
					InitialPacket packetToSend = GenerateInitialPacket(packetFrames);
					crypto.m(packetToSend.S());
					pendingPackets.Add(packetToSend);
					return;
				}
			case StateHandshaking: {
				ObjectList2 packetFrames = new ObjectList2();
				// Add crypto data
				CryptoFrame firstCryptoFrame = new CryptoFrame(0L, connServerTransportParam);
				packetFrames.Add(firstCryptoFrame);

				StreamFrame lastAck = frameScheduler.B(1, true);
				if (lastAck != null) {
					packetFrames.Add(lastAck);
				}
				packetFrames.Add(new PaddingFrame(1200 - connServerTransportParam.Length - (lastAck == null ? 0 : lastAck.y())));
				HandshakePacket clientResponsePacket = GenerateHandshackPacket(packetFrames);
				pendingPackets.Add(clientResponsePacket);
				// A client stops using the Initial space once it sends its Handshake packet, so
				// DiscardKeys(0) drops the queued and in-flight Initial packets.
				if (IsClient()) {
					DiscardKeys(0);
					return;
				}
				break;
			}
			// Sends an empty short-header packet at once instead of queuing it.
			case StateConnected:{
				ShortHeaderPacket shortPacket = new ShortHeaderPacket();
				shortPacket.N(connectionIds.N());
				shortPacket.i(packetSpaces.N++);
				shortPacket.N(connectionIds.N());
				packet = shortPacket;
				GenerateAndSendPacket(packet);
				break;
				}
			}
		}

		private void GenerateAndSendPacket(Packet packet) {
			try {
				// Every packet is encoded into the shared buffer, then recorded in packetSpaces
				// before it leaves.
				sendBuffer.hJ();
				packet.Up(sendBuffer, crypto);
				packetSpaces.S(packet);
				if (ew() >= 2) {
					LogVerbose("==>" + packet.ToString());
				}
				if (datagramSender != null) {
					byte[] datagram = sendBuffer.W();
					datagramSender.N(datagram, pg(), pm());
				} else {
					while (true) {
						try {
							while (!sendReady) {
								ha();
							}
							N(sendBuffer.y(), 0, ((AmqpBuffer) sendBuffer).S());
							break;
						} catch (ProtocolException e) {
							// Error 135 marks the socket as not ready. The loop waits until
							// OnSendReadyChanged sets sendReady again and then retries the same
							// bytes.
							if (e.m() == 135) {
								sendReady = false;
							} else {
								throw e;
							}
						}
					}
				}
				// The first sent packet for which f() holds after a receive restarts the idle
				// window.
				if (idleTimerRestart > 0 && packet.f()) {
					lastActivityTime = Clock2.Now2();
					idleTimerRestart = 0;
				}
			} catch (Exception) {
				// Any failure is reported as 508 and not rethrown, so callers go on as if the
				// packet was sent.
				OnConnectionError(508, "Failed to send packet.");
			}
		}

		/// <summary>
		/// Returns the index of the first packet matching the space: 0 matches Initial, 1 matches
		/// Handshake and 2 matches short-header packets. Any other space matches the first packet.
		/// Example: [Handshake, Initial] with space 0 gives 1; no match or an empty list gives -1.
		/// </summary>
		private int FindPacketIndex(ObjectList2 packets, int space) {
			if (packets == null || packets.Count == 0) {
				return -1;
			}
			int index = 0;
			for (; index < packets.Count; index++) {
				Packet packet = (Packet) packets[index];
				if (space == 0) {
					if (packet is InitialPacket) {
						break;
					}
				} else if (space == 1) {
					if (packet is HandshakePacket) {
						break;
					}
				} else if (space != 2 || packet is ShortHeaderPacket) {
					break;
				}
			}
			if (index < packets.Count) {
				return index;
			}
			return -1;
		}

		private InitialPacket GenerateInitialPacket(Frame frame) {
			ObjectList2 packetFrames = new ObjectList2();
			packetFrames.Add(frame);
			// Pads to 1200 minus the frame size. Example: a 40-byte ACK gets PaddingFrame(1160).
			packetFrames.Add(new PaddingFrame(1200 - frame.y()));
			return GenerateInitialPacket(packetFrames);
		}

		private InitialPacket GenerateInitialPacket(ObjectList2 packetFrames) {
			InitialPacket packet = new InitialPacket();
			packet.B(version);
			packet.A(connectionIds.H());
			packet.v(connectionIds.N());
			// The Initial packet number is taken from cuw when the packet is built, not when it is
			// sent.
			packet.i(packetSpaces.cuw++);
			packet.t(retryToken);
			for (int i = 0; i < packetFrames.Count; i++) {
				Frame frame = (Frame) packetFrames[i];
				((Packet) packet).t(frame);
			}
			return packet;
		}

		private HandshakePacket GenerateHandshackPacket(Frame frame) {
			ObjectList2 packetFrames = new ObjectList2();
			packetFrames.Add(frame);
			return GenerateHandshackPacket(packetFrames);
		}

		private HandshakePacket GenerateHandshackPacket(ObjectList2 packetFrames) {
			HandshakePacket packet = new HandshakePacket();
			packet.B(version);
			packet.A(connectionIds.H());
			packet.v(connectionIds.N());
			// Handshake packet numbers come from packetSpaces.T.
			packet.i(packetSpaces.T++);
			packet.A(connectionIds.H());
			packet.v(connectionIds.N());
			for (int i = 0; i < packetFrames.Count; i++) {
				Frame frame = (Frame) packetFrames[i];
				packet.t(frame);
			}
			return packet;
		}

		/// <summary>
		/// Wraps one frame in a short-header packet. It is used for close frames and for
		/// retransmitted frames.
		/// </summary>
		private ShortHeaderPacket GeneralPacketFromFrame(Frame frame) {
			ObjectList2 packetFrames = new ObjectList2();
			packetFrames.Add(frame);
			return GenerateAPPPacket(packetFrames);
		}

		private ShortHeaderPacket GenerateAPPPacket(ObjectList2 packetFrames) {
			// Any pending App ACK is added to the caller's own frame list, so each App packet
			// carries the latest acknowledgement.
			StreamFrame ack = frameScheduler.B(2, true);
			if (ack != null) {
				packetFrames.Add(ack);
			}
			ShortHeaderPacket packet = new ShortHeaderPacket();
			packet.N(connectionIds.N());
			packet.i(packetSpaces.N++);
			packet.N(connectionIds.N());
			for (int i = 0; i < packetFrames.Count; i++) {
				packet.t((Frame) packetFrames[i]);
			}
			return packet;
		}

		public bool IsHandshakeReady() {
			// A server is always ready. A client is ready after HANDSHAKE_DONE or after an ACK in
			// a type-1 packet.
			return !IsClient() || (handshakeConfirmed || handshakeAcked);
		}

		public bool IsHandshakeConfirmed() {
			return handshakeConfirmed;
		}

		public bool IsSendReady() {
			return sendReady;
		}

		public CryptoContext GetTlsHandler() {
			return crypto;
		}

		public RttEstimator GetRttEstimator() {
			return rttEstimator;
		}

		public ConnectionFlowController GetConnectionFlow() {
			return connectionFlow;
		}

		public ConnectionSettings GetPeerSettings() {
			return peerSettings;
		}

		public long GetAvailableSendWindow() {
			// Returns 0 while the socket is not ready, and otherwise the smaller of the congestion
			// and flow windows. Example: 20000 and 8000 give 8000.
			if (!IsSendReady()) {
				return 0;
			}
			return System.Math.Min(congestionController.GetAvailableCongestionWindow(), connectionFlow.GetAvailableWindow());
		}

		public void OnPacketAcked(SentPacket sentPacket) {
			congestionController.OnPacketSent(sentPacket.V);
		}

		public void ProcessAckedPackets(ObjectList2 ackedPackets) {
			// The congestion controller sees every acked packet. Frames are handled only for
			// short-header packets: stream data goes to its stream, and other ACK-type frames go
			// to the ack scheduler.
			congestionController.OnPacketsAcked(ackedPackets);
			for (int i = 0; i < ackedPackets.Count; i++) {
				Packet packet = ((SentPacket) ackedPackets[i]).C();
				if (packet is ShortHeaderPacket) {
					ObjectList2 frames = packet.GetFrames();
					for (int j = 0; j < frames.Count; j++) {
						Frame frame = (Frame) frames[j];
						if (frame is global::StreamFrame) {
							global::StreamFrame streamFrame = (global::StreamFrame) frame;
							QuicStream stream = streams.l(streamFrame.r);
							if (stream != null) {
								stream.S(streamFrame);
							} else {
								LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
							}
						} else if (frame is StreamFrame) {
							frameScheduler.A(packet.PacketTypeCode(), (StreamFrame) frame);
						}
					}
				}
			}
		}

		public void RetransmitLostPackets(ObjectList2 lostPackets) {
			// Initial and Handshake packets are renumbered and queued again whole. Short-header
			// packets are split into their frames.
			congestionController.C(lostPackets);
			for (int i = 0; i < lostPackets.Count; i++) {
				Packet packet = ((SentPacket) lostPackets[i]).C();
				long oldPacketNumber = packet.u();
				if (packet is InitialPacket) {
					packet.i(packetSpaces.cuw++);
					pendingPackets.Add(packet);
					LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.u() + ")");
				} else if (packet is HandshakePacket) {
					packet.i(packetSpaces.T++);
					pendingPackets.Add(packet);
					LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.u() + ")");
				} else if (packet is ShortHeaderPacket) {
					ObjectList2 frames = packet.GetFrames();
					for (int j = 0; j < frames.Count; j++) {
						Frame frame = (Frame) frames[j];
						// Stream data goes back to its stream, which is scheduled again; data for
						// streams that no longer exist is dropped. Other frames go to
						// pendingFrames.
						if (frame is global::StreamFrame) {
							global::StreamFrame streamFrame = (global::StreamFrame) frame;
							QuicStream stream = streams.l(streamFrame.r);
							if (stream == null) continue;
							stream.H(streamFrame);
							ScheduleStream(stream);
						} else {
							pendingFrames.Add(frame);
						}
					}
				} else {
					CloseWithError(-1, "Unhandled loss packet for: " + packet.S());
				}
			}
		}

		public void SetSenderCommand(int space, bool isPto) {
			lock (s) {
				// An App space request is accepted only as a probe. Spaces 0, 1 and 2 map to
				// commands 1, 2 and 3, and other values are ignored.
				if (!isPto && space == 2) {
					CloseWithError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
					return;
				}
				switch (space) {
				case 0:
					senderCommand = 1;
					return;
				case 1:
					senderCommand = 2;
					return;
				case 2:
					senderCommand = 3;
					return;
				}
			}
		}

		public void OnStateChanged() {
		}

		public void DiscardKeys(int space) {
			// Packets already sent in this space are passed to OnPacketsDiscarded, and queued
			// packets of the same type code are removed. The flags for spaces 0 and 1 make Recv
			// drop later packets of those spaces.
			ObjectList2 sentOutPackets = packetSpaces.K(space);
			congestionController.OnPacketsDiscarded(sentOutPackets);
			for (int i = pendingPackets.Count - 1; i >= 0; i--) {
				if (((Packet) pendingPackets[i]).PacketTypeCode() == space) {
					pendingPackets.RemoveAt(i);
				}
			}
			if (space == 0) {
				initialKeyDiscarded = true;
				LogVerbose("Discard Initial Key");
			} else if (space == 1) {
				handshakeKeyDiscarded = true;
				LogVerbose("Discard Handshake Key");
			}
		}

		public bool IsZeroRttRejected() {
			return false;
		}

		public void SendFlowControlBlocked(bool isStream, long streamID) {
			// A connection-level request queues MAX_DATA. A stream-level request looks up the
			// stream and queues MAX_STREAM_DATA with the stream's window update.
			if (!isStream) {
				QueueFrame(new MaxDataFrame(connectionFlow.GetWindowUpdate()));
				return;
			}
			QuicStream stream = streams.l(streamID);
			QueueFrame(new MaxStreamDataFrame(streamID, stream.E().GetWindowUpdate()));
		}

		public void ApplyPeerTransportParameters() {
			peerSettings = crypto.LX();
			LogVerbose("Transport Parameter (Peer): " + peerSettings.ToString());
			((FlowController) connectionFlow).UpdateSendWindow(peerSettings.g);
			// Uses the smaller of the two idle values, or the only non-zero one. Examples: 30000
			// local and 10000 peer give 10000; 0 local and 10000 peer give 10000; both 0 give 0,
			// which turns the checks off.
			if (peerSettings.N != 0 || localSettings.N != 0) {
				// The smaller of the local and peer idle timeouts is used, or the non-zero one when
				// only one side sets a value.
				idleTimeout = peerSettings.N == 0 || (localSettings.N != 0 && localSettings.N < peerSettings.N) ? localSettings.N : peerSettings.N;
			} else {
				idleTimeout = 0;
			}
			// The local limits are set from localSettings.p and m, and the peer limits from
			// peerSettings.p and m.
			streams.v(localSettings.p);
			streams.i(localSettings.m);
			streams.t(peerSettings.p);
			streams.Q(peerSettings.m);
		}

		public void OnHandshakeComplete() {
			// The App key becomes available, so queued App packets are replayed. Only a server
			// confirms here; a client waits for HANDSHAKE_DONE.
			OnKeyAvailable(2);
			if (!IsClient()) {
				MarkHandshakeConfirmed();
			}
		}

		public void MarkHandshakeConfirmed() {
			// After this, ReceivePacket stops queuing packets and ProcessSend sends App data. The
			// crypto buffers are cleared and the Handshake keys are discarded.
			handshakeConfirmed = true;
			initialCryptoBuffer.K();
			handshakeCryptoBuffer.K();
			DiscardKeys(1);
		}

		public void QueueFrame(Frame frame) {
			pendingFrames.Add(frame);
		}

		public void OnKeyAvailable(int space) {
			if (space == 1) {
				LogDebug("Handshake key is available");
				if (queuedHandshakePackets.Count > 0) {
					LogDebug("Pending Handshake packets count: " + queuedHandshakePackets.Count + ", try to decrypt them");
					// Each queued datagram goes through ReceivePacket again. A failure is reported
					// and the loop moves on, and the list is cleared afterwards.
					for (int i = 0; i < queuedHandshakePackets.Count; i++) {
						try {
							ReceivePacket((byte[]) queuedHandshakePackets[i], pv(), pn());
							y();
						} catch (Exception e) {
							CloseWithError(ProtocolException.X(e), "Failed to parse the queued handshake packet: " + ProtocolException.K(e));
						}
					}
					queuedHandshakePackets.Clear();
				}
			} else if (space == 2) {
				LogDebug("App key is available");
				if (queuedAppPackets.Count > 0) {
					LogDebug("Pending App packets count: " + queuedAppPackets.Count + ", try to decrypt them");
					for (int i = 0; i < queuedAppPackets.Count; i++) {
						try {
							ReceivePacket((byte[]) queuedAppPackets[i], pv(), pn());
							y();
						} catch (Exception e) {
							CloseWithError(ProtocolException.X(e), "Failed to parse the queued App packet: " + ProtocolException.K(e));
						}
					}
					queuedAppPackets.Clear();
				}
			}
		}

		private void ScheduleStream(QuicStream stream) {
			// Adds the stream only when its id is not in pendingStreamIds yet, so repeated calls
			// leave one entry.
			if (CollectionHelper.i(pendingStreamIds, stream.X()) == null) {
				CollectionHelper.d(pendingStreamIds, stream.X(), stream.X());
				pendingStreams.Add(stream);
			}
		}

		private void InitializeTransport() {
			// crypto is created once and afterwards only calls LZ(). Every other collaborator is
			// created new, and each is given this connection.
			if (crypto == null) {
				crypto = new CryptoContext(this);
			} else {
				crypto.LZ();
			}
			peerSettings = null;
			connectionIds = new ConnectionIds();
			streams = new StreamManager(this);
			packetSpaces = new PacketSpaceManager(this);
			frameScheduler = new FrameScheduler(this);
			rttEstimator = new RttEstimator();
			congestionController = new CongestionController(this);
			connectionFlow = new ConnectionFlowController(this, initialFlowWindow, maxFlowWindow);
			// Only the transport state is reset here. The state field and the sender thread are
			// left alone; Communicate sets the state after this call.
			senderCommand = 0;
			handshakeConfirmed = false;
			handshakeAcked = false;
			pendingStreamIds = new System.Collections.Hashtable();
			pendingStreams = new ObjectList2();
			pendingFrames = new ObjectList2();
			pendingPackets = new ObjectList2();
			initialKeyDiscarded = false;
			handshakeKeyDiscarded = false;
			idleTimeout = -1;
			idleTimerRestart = -1;
			lastActivityTime = -1;
			retryToken = Buffers.Empty2;
			initialCryptoBuffer.K();
			handshakeCryptoBuffer.K();
			queuedHandshakePackets.Clear();
			queuedAppPackets.Clear();
		}

		/// <summary>
		/// The callbacks below do nothing in this class. Subclasses override them to receive
		/// events.
		/// </summary>
		public virtual void OnHandshakeSucceeded(int code, string message) {

		}

		public virtual void OnTlsEvent(string name, int code, string message) {}

		/// <summary>
		/// Notify the transport has closed the connection and stopped the sender thread
		/// </summary>
		/// <param name="code">The connection close error code</param>
		/// <param name="message">The reason phrase of the close</param>
		public virtual void OnDisconnected(int code, string message) {
		
		}

		/// <summary>
		/// Notified to driver when receiving a ERROR
		/// </summary>
		/// <param name="code">The error code</param>
		/// <param name="message">The error message</param>
		public override void OnConnectionError(int code, string message) {
		}

		/// <summary>
		/// Lets the send loop in GenerateAndSendPacket resume after a 135 error.
		/// </summary>
		public override void OnSendReadyChanged() {
			sendReady = true;
		}

		/// <summary>
		/// Report the debug log
		/// </summary>
		/// <param name="loglevel">The debug level of the log message</param>
		/// <param name="message">The log message</param>
		/// <param name="prefix">The log message appended prefix like: VERB/INFO/DEBUG...</param>
		public virtual void OnLog(int loglevel, string message, string prefix) {}
		
		public virtual void OnStreamRemoved(long streamID) {}
		
		/// <summary>
		/// Called from Recv for incoming STREAM frames before their data is delivered.
		/// </summary>
		public virtual void OnStreamReceived(long streamID) {}

		/// <summary>
		/// Will be fired multiple times when some data are received
		/// for one stream.
		/// </summary>
		/// <param name="streamID">The stream that contains the data</param>
		/// <param name="data">A portion of data that are received</param>
		/// <param name="offset">The offset of the data in the data</param>
		/// <param name="length">The length of the data</param>
		public virtual void OnStreamData(long streamID, byte[] data, int offset, int length) {}
		
		/// <summary>
		/// Called when a received stream finishes, or when CanSendAppData retires a stream it sent.
		/// </summary>
		public virtual void OnStreamEnd(long streamID) {}
		
		public virtual void OnMessage(string message) {}

		public virtual void OnHandshakeData(byte[] data, string name, string value, string type, bool[] isFin) {} 

		public virtual void OnSessionData(string name, byte[] data, string value, string type, string action, bool[] isFin) {}

		public virtual void OnReport(string code, string reason) {}

		public virtual void OnRequestDetails(string connectionid, string apiname, string disconnectedText, int[] apiid, string[] detailinfo, string[] exceptionname, string[] exceptionmessage) {}
		
	}
	
}
