/*
 * Runs one QUIC connection endpoint on top of QuicConnectionBase. Public calls such as Connect,
 * SendStreamData and ResetStream store their arguments in fields and run a numbered action under
 * syncRoot, while a background sender thread keeps building and sending packets. Incoming
 * datagrams pass through ProcessDatagram into ProcessPacket, which updates the handshake state,
 * stream manager, flow-control windows, loss detector and ack manager frame by frame. Outgoing
 * data waits in three shared queues: pendingPackets for ready Initial and Handshake packets,
 * pendingFrames for loose frames, and events for streams waiting to send. Packet number spaces are
 * numbered 0 for Initial, 1 for Handshake and 2 for short-header packets throughout, and
 * ResetState must run before each connection attempt.
 */
using System;

namespace DataAccess {
    internal class QuicConnection : QuicConnectionBase {
        /// <summary>
        /// Written into every Initial and Handshake packet as its version; set to 1 in the
        /// constructor and not changed elsewhere in this class.
        /// </summary>
        private long routingId;
        private TransportParameters localParameters;
        private TransportParameters peerParameters;
        /// <summary>
        /// Holds the connection ids: GetBaseData supplies the source id and GetCurrentData the
        /// destination id of outgoing packets, and received Initial and Retry packets replace the
        /// current value.
        /// </summary>
        private CryptoState cryptoState;
        private TlsHandshake2 tls;
        private StreamManager streams;
        /// <summary>
        /// Recreated by ResetState and after a Retry; its SpareCounter1, SpareCounter2 and
        /// SpareCounter3 supply packet numbers for spaces 0, 1 and 2, so a new instance also
        /// restarts numbering.
        /// </summary>
        private LossDetector lossDetector;
        private AckManager ackManager;
        private RttEstimator rttEstimator;
        private CongestionController congestionController;
        private ConnectionReceiveWindow connectionWindow;
        /// <summary>
        /// Connection phase as set in this class: 1 while connecting, 2 after a Retry, 3 once a
        /// Handshake packet arrives, 4 when connected (the only value IsConnected accepts), 5 after
        /// a local close is sent, 7 after closing, and 0 to make SenderLoop exit.
        /// </summary>
        private int state;
        /// <summary>
        /// One-shot request for the sender thread: 0 means normal sending and 1 to 3 force a packet
        /// in space 0 to 2; SetSenderState sets it and SenderLoop resets it to 0 after each pass.
        /// </summary>
        private int senderRequest;
        /// <summary>
        /// Cleared by SendPacket when a write fails with code 135 and set again by OnReadyToSend;
        /// while false, SendPacket keeps waiting and GetAvailableSendWindow reports 0.
        /// </summary>
        private bool readyToSend;
        private bool handshakeConfirmed;
        private bool handshakeAckReceived;
        /// <summary>
        /// Ids of the streams currently in events; ScheduleStream checks it before appending, so
        /// the two collections have to change together.
        /// </summary>
        private System.Collections.Hashtable scheduledStreamIds;
        /// <summary>
        /// Queue of QuicStream objects that have data or closing frames to send; BuildAppPacket
        /// serves them from the front and appends those that still have data to the back.
        /// </summary>
        private ObjectList3 events;
        /// <summary>
        /// Loose frames for the next short-header packet, such as ACK, MAX_DATA, blocked frames and
        /// resent non-stream frames; BuildAppPacket and SendPendingAck take them from the end of
        /// the list.
        /// </summary>
        private ObjectList3 pendingFrames;
        /// <summary>
        /// Fully built Initial and Handshake packets waiting for SenderLoop; SendHandshakePacket
        /// sends the first one of the requested space.
        /// </summary>
        private ObjectList3 pendingPackets;
        private bool initialKeyDiscarded;
        private bool handshakeKeyDiscarded;
        /// <summary>
        /// Negotiated idle timeout set by ProcessPeerParameters; at -1 or 0 the idle check,
        /// keep-alive pings and activity time updates are all skipped.
        /// </summary>
        private long idleTimeout;
        /// <summary>
        /// Set on each received packet while idleTimeout is positive, then zeroed by the first
        /// ack-eliciting send after it, so only that first send moves lastActivityTime.
        /// </summary>
        private long lastReceiveTime;
        private long lastActivityTime;
        /// <summary>
        /// Placed in every Initial packet; a Retry packet replaces it and ResetState restores the
        /// default.
        /// </summary>
        private byte[] token;
        private long initialMaxData;
        private long maximumStreamDataLocal;
        private long initialStreamWindow;
        private long connectionWindowSize;
        /// <summary>
        /// In seconds; when positive it replaces the default 60 second connect deadline used by
        /// RunAction.
        /// </summary>
        private int connectionTimeout;
        private bool keepAlive;
        private bool logCongestionControl;
        private bool logFlowControl;
        private bool logRTT;
        private bool logLossDetection;
        private bool logReceivedPackets;
        private bool useBidirectionalStream;
        /// <summary>
        /// Upper bound in seconds on how long CloseConnection keeps running after sending
        /// CONNECTION_CLOSE; a negative value removes the cap.
        /// </summary>
        private int maxCloseDelay;
        /// <summary>
        /// Single 1500 byte buffer reused for every outgoing packet; SendPacket clears it first, so
        /// packets are encoded strictly one at a time.
        /// </summary>
        private PacketBuffer2 sendBuffer;
        /// <summary>
        /// Reassemble CRYPTO frame data by offset before it reaches tls, one instance for Initial
        /// and one for Handshake packets.
        /// </summary>
        private OffsetReassembler initialCryptoData;
        private OffsetReassembler handshakeCryptoData;
        /// <summary>
        /// Whole datagrams that arrived before their keys were ready; NotifyKeyAvailable replays
        /// them for key types 1 and 2.
        /// </summary>
        private ObjectList3 pendingHandshakePackets;
        private ObjectList3 pendingAppPackets;
        /// <summary>
        /// Null puts the object on the IsServer side; when set, SendPacket hands encoded packets to
        /// it instead of writing them through the base class.
        /// </summary>
        private ConnectionDispatcher dispatcher;
        /// <summary>
        /// Arguments of the last public stream call, stored in fields so RunAction can read them
        /// inside the lock.
        /// </summary>
        private long writeStreamId;
        private byte[] writeBuffer;
        private int writeOffset;
        private int writeLength;
        private bool writeFinished;
        /// <summary>
        /// True only while SendStreamDataSynchronously runs; makes action 2 queue the data without
        /// waiting for acknowledgement.
        /// </summary>
        private bool synchronousWrite;
        private long closeErrorCode;
        /// <summary>
        /// Set by StartSenderThread and cleared by SenderLoop itself on exit; StopSenderThread
        /// waits for it to become null.
        /// </summary>
        private System.Threading.Thread senderThread;

        /// <summary>
        /// Sets defaults and creates the objects that ResetState only resets or clears rather than
        /// recreates.
        /// </summary>
        public QuicConnection(object owner, object config, ConnectionDispatcher dispatcher) : base(owner, config) {
            routingId = 1;
            localParameters = new TransportParameters();
            cryptoState = new CryptoState();
            rttEstimator = new RttEstimator();
            readyToSend = true;
            scheduledStreamIds = new System.Collections.Hashtable();
            events = new ObjectList3();
            pendingFrames = new ObjectList3();
            pendingPackets = new ObjectList3();
            this.idleTimeout = -1;
            lastReceiveTime = -1;
            lastActivityTime = -1;
            token = EmptyBytes.hmj;
            // Default sizes in bytes: 524288 is 512 KiB, 15728640 is 15 MiB and 6291456 is 6 MiB;
            // initialMaxData and maximumStreamDataLocal feed the ConnectionReceiveWindow built in
            // ResetState.
            initialMaxData = 524288;
            maximumStreamDataLocal = 15728640;
            initialStreamWindow = 524288;
            connectionWindowSize = 6291456;
            logCongestionControl = true;
            logFlowControl = true;
            logRTT = true;
            logLossDetection = true;
            logReceivedPackets = true;
            useBidirectionalStream = true;
            maxCloseDelay = 3;
            sendBuffer = new PacketBuffer2(new byte[1500]);
            initialCryptoData = new OffsetReassembler();
            handshakeCryptoData = new OffsetReassembler();
            pendingHandshakePackets = new ObjectList3();
            pendingAppPackets = new ObjectList3();
            this.dispatcher = dispatcher;
            // Must come last, because ResetState calls Reset and Clear on the reassemblers and
            // pending datagram lists created above.
            this.ResetState();
        }

        public ObjectList3 GetStreamSet() { return streams.GetAllStreams(); }

        /// <summary>
        /// State 4 is reached through the HANDSHAKE_DONE branch of ProcessPacket, which is also
        /// what ends the wait in Connect.
        /// </summary>
        public bool IsConnected() { return state == 4; }

        public void WriteLog(string value) { tls.SetServerName(value); }

        /// <summary>
        /// Returns the local ackDelayExponent transport parameter.
        /// </summary>
        public int GetTransportLimit() { return localParameters.ackDelayExponent; }

        public long GetInitialStreamWindow() { return initialStreamWindow; }

        public long GetConnectionWindow() { return connectionWindowSize; }

        /// <summary>
        /// Restores connectionTimeout, useBidirectionalStream and maxCloseDelay to their defaults
        /// and rebuilds all per-connection state; keepAlive and the logging flags keep their
        /// values.
        /// </summary>
        public override void Reset() {
            this.connectionTimeout = 0;
            useBidirectionalStream = true;
            maxCloseDelay = 3;
            this.ResetState();
        }

        /// <summary>
        /// Does nothing unless state is 4; otherwise runs action 1, which sends CONNECTION_CLOSE
        /// and waits out the close delay.
        /// </summary>
        public void DisconnectIfConnected() {
            if (!this.IsConnected()) return;
            this.RunAction(1);
        }

        /// <summary>
        /// The stream is bidirectional only while UseBidirectionalStream is true; with the setting
        /// off this makes the same call as OpenUnidirectionalStream. A null from the stream manager
        /// becomes error 202.
        /// </summary>
        public long OpenBidirectionalStream() {
            QuicStream stream = streams.OpenStream(useBidirectionalStream, IsServer());
            if (stream == null) throw new EdiException(202, "The number of streams created exceeded the maximum allowed value");
            return stream.GetStreamId();
        }

        public long OpenUnidirectionalStream() {
            QuicStream stream = streams.OpenStream(false, IsServer());
            if (stream == null) throw new EdiException(202, "The number of streams created exceeded the maximum allowed value");
            return stream.GetStreamId();
        }

        /// <summary>
        /// Null or empty data returns without any error; otherwise the write never carries the
        /// finished flag.
        /// </summary>
        public void SendStreamData(long streamId, byte[] data, int offset, int length) {
            if (data == null || data.Length == 0) return;
            this.QueueStreamWrite(streamId, data, offset, length, false);
        }

        /// <summary>
        /// The stored write fields are read by action 2 of RunAction inside syncRoot.
        /// </summary>
        public void QueueStreamWrite(long streamId, byte[] data, int offset, int length, bool finished) {
            writeStreamId = streamId;
            writeBuffer = data;
            this.writeOffset = offset;
            writeLength = length;
            writeFinished = finished;
            this.RunAction(2);
        }

        /// <summary>
        /// The flag makes action 2 take the WriteStream path, which queues the data and returns
        /// without waiting for acknowledgements; the finally block clears it even when the write
        /// throws.
        /// </summary>
        public void SendStreamDataSynchronously(long streamId, byte[] data, int offset, int length, bool finished) {
            synchronousWrite = true;
            try {
                this.QueueStreamWrite(streamId, data, offset, length, finished);
            } finally {
                synchronousWrite = false;
            }
        }

        /// <summary>
        /// Runs action 4, which closes a stream that has sent data with the given error code and
        /// waits until the stream manager drops it.
        /// </summary>
        public void ResetStream(long streamId, long errorCode) {
            writeStreamId = streamId;
            closeErrorCode = errorCode;
            this.RunAction(4);
        }

        /// <summary>
        /// Passes host and port to iq and iV, then runs action 0, which blocks until connected or
        /// until the deadline passes and then throws error 201.
        /// </summary>
        public void Connect(string host, int port) {
            if (this.IsConnected()) return;
            iq(host);
            iV(port);
            this.RunAction(0);
        }

        /// <summary>
        /// Example: with idleTimeout 30000 and lastActivityTime L, the exception is thrown once
        /// ArrayUtil.o() exceeds L + 30000. lastActivityTime is zeroed before the throw, so the
        /// positive-value guard keeps the check from firing again until new activity is recorded.
        /// </summary>
        internal override void CheckIdleTimeout(int value) {
            base.CheckIdleTimeout(value);
            if (this.idleTimeout > 0 && lastActivityTime > 0 && this.idleTimeout + lastActivityTime < ArrayUtil.o()) {
                lastActivityTime = 0;
                throw new EdiException(1005, "Idle timeout");
            }
        }

        /// <summary>
        /// Reads or writes one named setting: when request.S() is true the current value is
        /// returned as text, otherwise the value is taken from the request and an empty string
        /// returned. Unknown names go to the base class; the SSLNegotiated names are answered from
        /// the TLS extensions table.
        /// </summary>
        protected internal override string GetTransportParameter(SettingRequest request) {
            if (request.a("ConnectionTimeout")) {
                if (request.S()) return "" + this.connectionTimeout;
                this.connectionTimeout = (int)request.J();
            } else if (request.a("IdleTimeout")) {
                if (request.S()) return "" + localParameters.maxIdleTimeout;
                localParameters.maxIdleTimeout = request.J();
            } else if (request.a("KeepAlive")) {
                if (request.S()) return keepAlive ? "True" : "False";
                keepAlive = request.b();
            } else if (request.a("LogCongestionControl")) {
                if (request.S()) return logCongestionControl ? "True" : "False";
                logCongestionControl = request.b();
            } else if (request.a("LogFlowControl")) {
                if (request.S()) return logFlowControl ? "True" : "False";
                logFlowControl = request.b();
            } else if (request.a("LogRTT")) {
                if (request.S()) return logRTT ? "True" : "False";
                logRTT = request.b();
            } else if (request.a("LogLossDetection")) {
                if (request.S()) return this.logLossDetection ? "True" : "False";
                this.logLossDetection = request.b();
            } else if (request.a("LogReceivedPackets")) {
                if (request.S()) return logReceivedPackets ? "True" : "False";
                logReceivedPackets = request.b();
            } else if (request.a("UseBidirectionalStream")) {
                if (request.S()) return useBidirectionalStream ? "True" : "False";
                useBidirectionalStream = request.b();
            } else if (request.a("MaxCloseDelay")) {
                if (request.S()) return "" + maxCloseDelay;
                maxCloseDelay = (int)request.J();
            } else {
                if (request.S()) {
                    if (request.a("SSLNegotiatedVersion") || request.a("SSLNegotiatedCipher") || request.a("SSLNegotiatedCipherEncAlg") || request.a("SSLNegotiatedCipherSuite") || request.a("SSLNegotiatedKeySize") || request.a("SSLNegotiatedKeyExchange") || request.a("SSLNegotiatedKeyExchangeSize")) {
                        System.Collections.Hashtable extensions = null;
                        if (tls != null) extensions = tls.GetExtensions();
                        if (extensions == null) return "";
                        // SSLNegotiatedCipherEncAlg is answered from the SSLNegotiatedCipher entry
                        // whenever that entry exists.
                        if (request.a("SSLNegotiatedCipherEncAlg") && extensions.ContainsKey("SSLNegotiatedCipher")) return (string)DictionaryUtil.Y(extensions, "SSLNegotiatedCipher");
                        // A missing key, a null tls and a null table all give an empty string.
                        if (!extensions.ContainsKey(request.D())) return "";
                        return (string)DictionaryUtil.Y(extensions, request.D());
                    }
                }
                return base.GetTransportParameter(request);
            }
            return "";
        }

        /// <summary>
        /// The role is taken only from whether a dispatcher was passed to the constructor.
        /// </summary>
        protected internal bool IsServer() { return dispatcher == null; }

        /// <summary>
        /// Parses packets only when IsServer is true; with a dispatcher only iq and iV are called.
        /// Any exception, including one thrown out of ProcessPacket, is passed to vQ.
        /// </summary>
        public override void ProcessDatagram(byte[] data, string host, int port) {
            try {
                PacketBuffer2 buffer = new PacketBuffer2(data);
                iq(host);
                iV(port);
                if (IsServer())
                    while (buffer.GetRemaining() > 0) {
                        QuicPacket packet;
                        // Before confirmation a packet whose keys are not ready is parked: header
                        // type 224 without handshake keys or 64 without app keys stores the whole
                        // datagram and stops parsing it, and NotifyKeyAvailable replays it later.
                        if (!handshakeConfirmed) {
                            int headerType = QuicPacket.PeekHeaderType(buffer);
                            if (headerType == 224 && !tls.HasHandshakeKeys()) {
                                pendingHandshakePackets.Add(StringUtil2.n(data));
                                LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
                                break;
                            } else if (headerType == 64 && !tls.HasAppKeys()) {
                                pendingAppPackets.Add(StringUtil2.n(data));
                                LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                        }
                        packet = null;
                        try {
                            // A parse failure is reported with the code taken from the exception,
                            // and the rest of the datagram is abandoned.
                            packet = QuicPacket.ParsePacket(buffer, tls);
                        } catch (Exception parseError) {
                            CloseWithError(EdiException.E(parseError), "Failed to parse the received packet: " + EdiException.J(parseError));
                            break;
                        }
                        ProcessPacket(packet);
                    }
            } catch (Exception ex) {
                vQ(ex);
            }
        }

        /// <summary>
        /// Serializes every public action on syncRoot. Codes: 0 connect, 1 disconnect, 2 write
        /// stream data, 4 reset stream; any other value does nothing.
        /// </summary>
        private void RunAction(int action) {
            lock (syncRoot) {
                uG();
                switch (action) {
                    case 0:
                        if (this.IsConnected()) return;
                        this.LogInfo("Start to connect to the remote server");
                        // A fresh connect rebuilds every helper, so packets, streams and frames
                        // left from an earlier attempt are dropped.
                        this.ResetState();
                        // Deadline choice: connectionTimeout 5 gives ArrayUtil.o() + 5000; with it
                        // at 0 and uj() at 10 the result is + 10000; otherwise the default 60000
                        // is added.
                        long deadline = ArrayUtil.o() + 60000;
                        if (this.connectionTimeout > 0) deadline = ArrayUtil.o() + this.connectionTimeout * 1000;
                        else if (uj() > 0) deadline = ArrayUtil.o() + uj() * 1000;
                        state = 1;
                        // The sender thread is started here only when sB() is false; SenderLoop is
                        // what sends the Initial packet that SendHandshakeData queues next.
                        if (!sB()) {
                            WG(true);
                            this.StartSenderThread();
                        }
                        this.SendHandshakeData(null);
                        while (!this.IsConnected() && ArrayUtil.o() < deadline) uA();
                        // State 4 is set only when a HANDSHAKE_DONE frame is processed, so the
                        // wait ends there or at the deadline.
                        if (!this.IsConnected()) throw new EdiException(201, "Connection timeout");
                        this.LogInfo("Connected to the remote server successfully");
                        break;
                    case 2:
                        if (!this.IsConnected()) throw new EdiException(1006, "Action impossible while not connected.");
                        QuicStream stream = streams.GetStream(writeStreamId);
                        if (stream == null) throw new EdiException(202, "invalid stream id");
                        // With synchronousWrite set or uj() not positive the data is only queued
                        // on the stream; otherwise SendBlocking returns after everything is
                        // written and acknowledged.
                        if (synchronousWrite || uj() <= 0) this.WriteStream(stream, writeBuffer, this.writeOffset, writeLength, writeFinished);
                        else this.SendBlocking(stream, writeBuffer, this.writeOffset, writeLength, writeFinished);
                        break;
                    case 4:
                        this.LogInfo("Close stream: " + writeStreamId + ", Error: " + closeErrorCode);
                        QuicStream closingStream = streams.GetStream(writeStreamId);
                        if (closingStream == null) throw new EdiException(202, "invalid stream id");
                        // Only a stream that has written data goes through the packet path; the
                        // loop ends when BuildAppPacket sends its closing frames and removes it
                        // from the stream manager.
                        if (closingStream.WasWritten()) {
                            closingStream.MarkClosed(closeErrorCode);
                            ScheduleStream(closingStream);
                            while (streams.GetStream(closingStream.GetStreamId()) != null) {
                                uA();
                            }
                        }
                        // Also reached for unwritten streams, which are removed without sending
                        // anything.
                        streams.RemoveStream(closingStream.GetStreamId());
                        break;
                    case 1:
                        this.LogInfo("Start to disconnect from the remote server");
                        // Frame type 29 is the second CONNECTION_CLOSE type handled in
                        // ProcessPacket; here with error code 0 and an empty reason.
                        ConnectionCloseFrame closeFrame = new ConnectionCloseFrame(29, 0, "", 0);
                        this.CloseConnection(true, closeFrame);
                        this.LogInfo("Disconnect from the remote server successfully");
                        break;
                }
            }
        }

        /// <summary>
        /// Writes in pieces until all length bytes are accepted or the stream closes, adding
        /// GetLastWriteCount after each attempt: length 10000 with 6000 accepted leaves 4000 for
        /// the next attempt at offset + 6000. Error 135 from Write leads to calling uA until
        /// CanSendMore is true; other errors propagate. Afterwards uA is called until no data is
        /// unacknowledged.
        /// </summary>
        private void SendBlocking(QuicStream stream, byte[] data, int offset, int length, bool finished) {
            int written = 0;
            while (written < length && !stream.IsClosed()) {
                try {
                    ScheduleStream(stream);
                    stream.Write(data, offset + written, length - written, finished);
                } catch (EdiException ex) {
                    if (ex.n() != 135) {
                        throw ex;
                    }
                    while (!stream.CanSendMore()) {
                        uA();
                    }
                }
                written += stream.GetLastWriteCount();
            }
            while (stream.HasUnackedData()) {
                uA();
            }
        }

        /// <summary>
        /// Schedules the stream before writing so BuildAppPacket will visit it; nothing waits for
        /// the data to leave.
        /// </summary>
        private void WriteStream(QuicStream stream, byte[] data, int offset, int length, bool finished) {
            ScheduleStream(stream);
            stream.Write(data, offset, length, finished);
        }

        /// <summary>
        /// Empty, so a failed Retry integrity check only ends processing of that one packet.
        /// </summary>
        private void ReportRetryFailure(string message) { }

        /// <summary>
        /// A local close sends CONNECTION_CLOSE, sets state 5 and keeps calling uA for the close
        /// delay. A peer close throws the frame's error code when the connection was established
        /// and otherwise returns quietly. In every case the finally block closes all streams, sets
        /// state 7 and raises OnDisconnected.
        /// </summary>
        private void CloseConnection(bool local, ConnectionCloseFrame frame) {
            try {
                bool wasConnected = this.IsConnected();
                // The sender thread is stopped first, so the close packet is sent directly by the
                // calling thread.
                this.StopSenderThread();
                if (local) {
                    SendPacket(CreateSingleFramePacket(frame));
                    state = 5;
                } else {
                    if (!wasConnected) return;
                    throw new EdiException((int)frame.ErrorCode, frame.GetDescription());
                }
                // Three PTO periods capped by maxCloseDelay: a PTO of 400 ms gives 1200 ms, kept
                // as is; a PTO of 1500 ms gives 4500 ms, cut to 3000 ms under the default cap of
                // 3. Without peer parameters a max ack delay of 0 is used.
                long delay = 3 * rttEstimator.GetPtoDuration(GetPeerTransportParameters() == null ? 0 : GetPeerTransportParameters().maxAckDelay);
                if (maxCloseDelay >= 0 && delay > maxCloseDelay * 1000) delay = maxCloseDelay * 1000;
                long deadline = delay + ArrayUtil.o();
                while (ArrayUtil.o() < deadline) uA();
            } finally {
                // Each cleanup step swallows its own exception so the remaining steps and the
                // OnDisconnected callback still run.
                try { streams.CloseAllStreams(); } catch (Exception) { }
                try { base.WG(false); } catch (Exception) { }
                state = 7;
                this.OnDisconnected((int)frame.ErrorCode, StringUtil2.xE(frame.ReasonBytes));
            }
        }

        /// <summary>
        /// The packet type first updates handshake state or drops the packet, then each frame is
        /// applied in order, and finally the ack manager records the packet so an ACK can be built
        /// for it.
        /// </summary>
        private void ProcessPacket(QuicPacket packet) {
            if (uL() >= 2) LogVerbose("<==" + packet.ToString());
            // Initial packets with no frames, or arriving after DiscardKeys(0), return before the
            // ack manager sees them, so they are never acknowledged.
            if (packet is InitialPacket) {
                if (packet.GetFrameCount() == 0) {
                    LogVerbose("Receive Initial packet without any frames, drop it");
                    return;
                }
                if (initialKeyDiscarded) {
                    LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
                    return;
                }
                InitialPacket initial = (InitialPacket)packet;
                // The peer's source connection id becomes the destination id of every later
                // outgoing packet.
                cryptoState.SetCurrentData(initial.GetSourceConnectionId());
            } else if (packet is RetryPacket) {
                RetryPacket retry = (RetryPacket)packet;
                // Accepted only while still in state 1; a second Retry finds state 2 and is
                // reported and ignored.
                if (state != 1) {
                    CloseWithError(1002, "Ignore duplicated RETRY packet.");
                    return;
                }
                byte[] retryHeader = retry.GetRetryHeader();
                byte[] integrityTag = retry.GetIntegrityTag();
                byte[] originalData = cryptoState.GetCurrentData();
                // The expected integrity tag is computed by tls over the original destination id
                // and the Retry header, then checked against the packet's tag with ByteBuilder.bP.
                byte[] expectedTag = tls.EncryptPayload(originalData, retryHeader);
                if (!ByteBuilder.bP(integrityTag, expectedTag)) {
                    this.ReportRetryFailure("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
                    return;
                }
                // Restarts the handshake toward the Retry's id with its token; the new
                // LossDetector forgets the first Initial packet and restarts packet numbering.
                cryptoState.SetCurrentData(retry.GetSourceConnectionId());
                lossDetector = new LossDetector(this);
                token = retry.GetToken();
                state = 2;
                SendHandshakeData(null);
                return;
            } else if (packet is HandshakePacket) {
                if (handshakeKeyDiscarded) {
                    LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
                    return;
                }
                // Any Handshake packet moves the connection to state 3, which makes
                // SendHandshakeData build Handshake packets.
                state = 3;
            } else if (packet is ShortHeaderPacket) {
            } else if (packet is VersionNegotiationPacket) {
                // The exception thrown next ends ProcessDatagram through its catch block.
                CloseWithError(0, "Version negotiate is not supported, drop the connect");
                throw new EdiException(1999, "Unsupported QUIC version");
            }
            ObjectList3 frames = packet.GetFrames();
            for (int frameIndex = 0; frameIndex < frames.Count; frameIndex++) {
                Frame frame = (Frame)frames[frameIndex];
                int frameType = frame.GetFrameType();
                switch (frameType) {
                    case 0: // PADDING
                        break;
                    case 1: // PING
                        break;
                    case 2: // ACK
                        // An ACK in space 1 lets CanProcessPackets return true on the IsServer
                        // side even before confirmation.
                        if (packet.GetPacketSpace() == 1) handshakeAckReceived = true;
                        lossDetector.OnAckReceived(packet.GetPacketSpace(), (AckFrame)frame, ArrayUtil.o());
                        break;
                    case 3: // ACK_ECN
                        CloseWithError(1999, "Receive unsupported frame: ACK_ECN");
                        break;
                    case 4: // RESET_STREAM
                        ResetStreamFrame resetFrame = (ResetStreamFrame)frame;
                        QuicStream resetTarget = streams.GetStream(resetFrame.StreamId);
                        if (resetTarget == null) {
                            CloseWithError(1001, "Received a RESET_STREAM for an unknow stream: " + resetFrame.StreamId);
                            break;
                        }
                        resetTarget.HandleStopSending(resetFrame);
                        break;
                    case 5: // STOP_SENDING
                        StopSendingFrame stopFrame = (StopSendingFrame)frame;
                        // Packets still in flight for the stopped stream are taken out of loss
                        // detection and passed to ProcessAckedPackets, so the congestion
                        // controller stops counting them; the stream is then reset and taken off
                        // the send queue.
                        ObjectList3 removedPackets = lossDetector.RemoveStreamPackets(stopFrame.StreamId);
                        QuicStream stopTarget = streams.GetStream(stopFrame.StreamId);
                        if (stopTarget == null) {
                            CloseWithError(1001, "Received a STOP_SENDING for an unknow stream: " + stopFrame.StreamId);
                            break;
                        }
                        ProcessAckedPackets(removedPackets);
                        stopTarget.ResetStream(stopFrame);
                        scheduledStreamIds.Remove(stopTarget.GetStreamId());
                        // Removes at most one entry, since ScheduleStream keeps a stream in events
                        // only once.
                        for (int i = 0; i < events.Count; i++) {
                            if (((QuicStream)events[i]).GetStreamId() == stopTarget.GetStreamId()) {
                                events.RemoveAt(i);
                                break;
                            }
                        }
                        break;
                    case 6: // CRYPTO
                        CryptoFrame cryptoFrame = (CryptoFrame)frame;
                        if (packet is InitialPacket || packet is HandshakePacket) {
                            // Initial and Handshake data use separate reassemblers because
                            // SendHandshakeData starts the CRYPTO offset at 0 in each space.
                            OffsetReassembler reassembler = packet is InitialPacket ? initialCryptoData : handshakeCryptoData;
                            int result = reassembler.ReceiveChunk(cryptoFrame.Offset, cryptoFrame.Data);
                            // ReceiveChunk returning -1 or 1 only logs; any other result hands the
                            // assembled data to tls.
                            if (result == -1) {
                                LogVerbose("Duplicated Crypto frame: " + cryptoFrame.ToString());
                            } else if (result == 1) {
                                LogVerbose("Out of order Crypto frame: " + cryptoFrame.ToString());
                            } else {
                                byte[] assembled = reassembler.GetAssembledData();
                                tls.ProcessHandshakeData(assembled);
                                // When the Initial data assembled so far reaches the next expected
                                // offset, handshake keys are treated as ready and parked Handshake
                                // datagrams are replayed; Handshake CRYPTO data also loads the
                                // peer transport parameters.
                                if (packet is InitialPacket && initialCryptoData.GetNextOffset() == assembled.Length) NotifyKeyAvailable(1);
                                if (packet is HandshakePacket) ProcessPeerParameters();
                            }
                        }
                        // CRYPTO in a 0-RTT packet is only reported; ZeroRttPacket is not one of
                        // the types that reach the reassemblers.
                        if (packet is ZeroRttPacket) OnError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
                        break;
                    case 7: // NEW_TOKEN
                        if (IsServer()) {
                            LogVerbose("Receive NEW_TOKEN frame, ignore it");
                            break;
                        }
                        OnError(1001, "Ignore NEW_TOKEN frame sent by the client.");
                        break;
                    case 8: // STREAM
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        StreamFrame streamFrame = (StreamFrame)frame;
                        // An unknown stream id is created on demand unless the manager remembers
                        // it as already closed; a null from CreateStream drops the frame.
                        QuicStream stream = streams.GetStream(streamFrame.StreamId);
                        if (stream == null) {
                            if (streams.HasClosedId(streamFrame.StreamId)) {
                                LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.StreamId + ", ignore it");
                                break;
                            }
                            LogVerbose("Open stream: " + streamFrame.StreamId);
                            stream = streams.CreateStream(streamFrame.StreamId);
                            if (stream == null) {
                                LogVerbose("Cannot create the stream for '" + streamFrame.StreamId + "'");
                                break;
                            }
                        }
                        // A frame without an offset or at offset 0 counts as the stream opening,
                        // so OnStreamOpened fires for the first frame and for any repeat of it.
                        if (!streamFrame.HasOffset() || streamFrame.Offset == 0) OnStreamOpened(streamFrame.StreamId);
                        if (streamFrame.Data.Length > 0) {
                            // ProcessStreamFrame may return null, in which case nothing is
                            // delivered; the receive window is credited by the frame length either
                            // way.
                            byte[] received = stream.ProcessStreamFrame(streamFrame);
                            if (received != null) this.OnStreamDataReceived(streamFrame.StreamId, received, 0, received.Length);
                            stream.GetFlowControl().OnBytesRead(streamFrame.Data.Length);
                        }
                        // A FIN closes and removes the stream here only when its stream type is 3.
                        if (streamFrame.IsFinished() && stream.GetStreamType() == 3) {
                            OnStreamClosed(streamFrame.StreamId);
                            streams.RemoveStream(streamFrame.StreamId);
                        }
                        break;
                    case 16: // MAX_DATA
                        MaxDataFrame maxDataFrame = (MaxDataFrame)frame;
                        connectionWindow.UpdateSendWindow(maxDataFrame.MaxData);
                        break;
                    case 17: // MAX_STREAM_DATA
                        MaxStreamDataFrame maxStreamDataFrame = (MaxStreamDataFrame)frame;
                        QuicStream maxDataTarget = streams.GetStream(maxStreamDataFrame.StreamId);
                        if (maxDataTarget == null) {
                            CloseWithError(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamDataFrame.StreamId);
                            break;
                        }
                        maxDataTarget.GetFlowControl().UpdateSendWindow(maxStreamDataFrame.MaxStreamData);
                        break;
                    case 18: // MAX_STREAMS (bidirectional)
                        MaxStreamsFrame bidiFrame = (MaxStreamsFrame)frame;
                        // MAX_STREAMS only ever raises the peer's limit; equal or smaller values
                        // are ignored.
                        if (bidiFrame.MaxStreams > streams.GetPeerBidiLimit()) {
                            streams.SetPeerBidiLimit(bidiFrame.MaxStreams);
                        } else {
                            LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                        }
                        break;
                    case 19: // MAX_STREAMS (unidirectional)
                        MaxStreamsFrame uniFrame = (MaxStreamsFrame)frame;
                        if (uniFrame.MaxStreams > streams.GetPeerUniLimit()) {
                            streams.SetPeerUniLimit(uniFrame.MaxStreams);
                        } else {
                            LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                        }
                        break;
                    case 20: // DATA_BLOCKED
                        // The MAX_DATA answer goes to pendingFrames and leaves with the next
                        // application packet.
                        if (connectionWindow.ShouldSendUpdate()) {
                            this.SendStreamLimit(false, -1);
                        } else {
                            LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
                        }
                        break;
                    case 21: // STREAM_DATA_BLOCKED
                        StreamDataBlockedFrame blockedFrame = (StreamDataBlockedFrame)frame;
                        QuicStream blockedStream = streams.GetStream(blockedFrame.StreamId);
                        if (blockedStream == null) {
                            CloseWithError(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + blockedFrame.StreamId);
                            break;
                        }
                        // AutoTuneReceiveWindow decides whether a MAX_STREAM_DATA update is queued
                        // for the blocked stream.
                        if (blockedStream.GetFlowControl().AutoTuneReceiveWindow()) {
                            this.SendStreamLimit(true, blockedFrame.StreamId);
                        } else {
                            LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.StreamId + ", but the receive window is large enough, ignore it");
                        }
                        break;
                    case 22: // STREAMS_BLOCKED (bidirectional)
                        OnError(1999, "Received STREAMS_BLOCKED frame");
                        break;
                    case 23: // STREAMS_BLOCKED (unidirectional)
                        OnError(1999, "Received STREAMS_BLOCKED frame");
                        break;
                    case 24: // NEW_CONNECTION_ID
                        NewConnectionIdFrame connectionIdFrame = (NewConnectionIdFrame)frame;
                        // The new connection id is stored together with its sequence number.
                        cryptoState.QueueChunk(connectionIdFrame.ConnectionId, connectionIdFrame.SequenceNumber);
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
                    case 28: // CONNECTION_CLOSE
                    case 29:
                        ConnectionCloseFrame closeFrame = (ConnectionCloseFrame)frame;
                        // A peer close throws the peer's error code out of ProcessDatagram when
                        // connected, or returns before that; the finally block in CloseConnection
                        // tears the connection down in both cases.
                        this.CloseConnection(false, closeFrame);
                        break;
                    case 30: // HANDSHAKE_DONE
                        if (IsServer()) {
                            // Reaching state 4 here is what lets Connect return.
                            this.MarkHandshakeDone();
                            state = 4;
                            this.OnConnectionClosed(0, "OK");
                        } else {
                            this.OnError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
                        }
                        break;
                }
            }
            // Every packet that reaches this point is recorded for acknowledgement, including ones
            // whose frames raised errors through CloseWithError.
            ackManager.OnPacketReceived(packet);
            // Receiving counts as activity only when an idle timeout was negotiated.
            if (this.idleTimeout > 0) {
                lastActivityTime = ArrayUtil.o();
                lastReceiveTime = lastActivityTime;
            }
        }

        /// <summary>
        /// Reports through OnError, which is empty in this class, and logs at INFO level; the
        /// caller keeps running after it.
        /// </summary>
        public void CloseWithError(int code, string message) {
            this.OnError(code, message);
            this.LogInfo("ERROR: " + message);
        }

        /// <summary>
        /// The three helpers emit through OnLog at levels 3, 2 and 1 with tags DEBUG, VERB and
        /// INFO, each only when uL() is at least that level.
        /// </summary>
        public void LogDebug(string message) { if (uL() >= 3) this.OnLog(3, message, "DEBUG"); }

        public void LogVerbose(string message) { if (uL() >= 2) this.OnLog(2, message, "VERB"); }

        public void LogInfo(string message) { if (uL() >= 1) this.OnLog(1, message, "INFO"); }

        /// <summary>
        /// The five checks all need dzx at 3 or more plus their own flag; the flags start true and
        /// can be changed by name through GetTransportParameter.
        /// </summary>
        public bool IsCongestionLogEnabled() { return dzx >= 3 && logCongestionControl; }

        public bool IsFlowControlLogEnabled() { return dzx >= 3 && logFlowControl; }

        public bool IsRttLogEnabled() { return dzx >= 3 && logRTT; }

        public bool IsLossLogEnabled() { return dzx >= 3 && this.logLossDetection; }

        public bool IsReceivedPacketLogEnabled() { return dzx >= 3 && logReceivedPackets; }

        /// <summary>
        /// The thread runs SenderLoop; its IsBackground value comes from bvg.
        /// </summary>
        private void StartSenderThread() {
            senderThread = new System.Threading.Thread(SenderLoop);
            senderThread.IsBackground = bvg;
            senderThread.Name = "QUIC-Sender-Thread";
            senderThread.Start();
        }

        /// <summary>
        /// Sets state 0, which SenderLoop checks at the top of each pass, then calls uA under
        /// syncRoot until SenderLoop has cleared senderThread on its way out; CloseConnection sets
        /// its own state right after.
        /// </summary>
        private void StopSenderThread() {
            state = 0;
            lock (syncRoot) {
                while (senderThread != null) {
                    uA();
                }
            }
        }

        /// <summary>
        /// Each pass under syncRoot queues blocked and ACK frames, runs the loss timer, sends at
        /// most one packet, and waits on syncRoot when nothing was sent.
        /// </summary>
        private void SenderLoop() {
            while (state != 0) {
                lock (syncRoot) {
                    QueueBlockedFrames();
                    this.QueueAckFrames();
                    this.CheckLossDetectionTimer();
                    bool sent = false;
                    switch (senderRequest) {
                        case 0:
                            // The || chain stops at the first space that sent something, so
                            // Initial data goes before Handshake data before application data, one
                            // packet per pass; before confirmation only a pending ACK frame may be
                            // sent in place of application data.
                            sent = this.SendForSpace(0, false);
                            sent = sent || this.SendForSpace(1, false);
                            if (handshakeConfirmed) {
                                sent = sent || this.SendForSpace(2, false);
                            } else {
                                sent = sent || this.SendPendingAck();
                            }
                            break;
                        case 1:
                            // Forced requests from SetSenderState send in exactly one space and
                            // fall back to a PING when nothing is queued there.
                            sent = this.SendForSpace(0, true);
                            break;
                        case 2:
                            sent = this.SendForSpace(1, true);
                            break;
                        case 3:
                            sent = this.SendForSpace(2, true);
                            break;
                    }
                    senderRequest = 0;
                    // Keep-alive: with idleTimeout 30000 and the last activity 29500 ms ago,
                    // remaining is 500, so a forced application packet, a PING if nothing else is
                    // queued, goes out before the timeout.
                    if (!sent && this.idleTimeout > 0 && lastActivityTime > 0 && keepAlive) {
                        long remaining = this.idleTimeout + lastActivityTime - ArrayUtil.o();
                        if (remaining > 0 && remaining < 1000) {
                            sent = this.SendForSpace(2, true);
                        }
                    }
                    if (!sent) {
                        // A wait of zero or less skips DictionaryUtil.V, so the loop runs again at
                        // once.
                        int wait = GetSenderWaitTime();
                        if (wait > 0) DictionaryUtil.V(syncRoot, wait);
                    }
                }
            }
            LogDebug("Sender thread exited.");
            senderThread = null;
        }

        /// <summary>
        /// Before confirmation returns 0 so the loop never pauses. Otherwise the wait is at most 20
        /// and shorter when the ack alarm is nearer: an alarm 5 ahead of ArrayUtil.o() gives 5, and
        /// a passed alarm gives a negative value that the caller skips.
        /// </summary>
        private int GetSenderWaitTime() {
            if (!handshakeConfirmed) {
                return 0;
            }
            long alarmTime = ackManager.GetAlarmTime();
            if (alarmTime == 0) {
                return 20;
            }
            return System.Math.Min(20, (int)(alarmTime - ArrayUtil.o()));
        }

        /// <summary>
        /// Spaces 0 and 1 send a queued Initial or Handshake packet and space 2 builds an
        /// application packet; with force set and nothing to send, a PING packet goes out and true
        /// is returned.
        /// </summary>
        private bool SendForSpace(int space, bool force) {
            bool sent = false;
            if (space == 0 || space == 1) sent = SendHandshakePacket(space, force);
            else if (space == 2) sent = this.SendAppPacket();
            if (sent) return true;
            if (!force) return false;
            SendPing(space);
            return true;
        }

        /// <summary>
        /// Searches from the end, so the most recently queued ACK frame is sent alone in a
        /// short-header packet, to which CreateShortPacket may still add a fresh ACK.
        /// </summary>
        private bool SendPendingAck() {
            AckFrame ack = null;
            for (int i = pendingFrames.Count - 1; i >= 0; i--) {
                Frame frame = (Frame)pendingFrames[i];
                if (frame is AckFrame) {
                    ack = (AckFrame)frame;
                    pendingFrames.RemoveAt(i);
                    break;
                }
            }
            if (ack == null) return false;
            QuicPacket packet = CreateSingleFramePacket(ack);
            SendPacket(packet);
            return true;
        }

        /// <summary>
        /// With no queued packet for the space and force set, an in-flight packet from the loss
        /// detector is rebuilt: its last ACK frame is removed, the other frames go into a new
        /// packet of the same type with a fresh packet number, and that packet is appended and sent
        /// at once.
        /// </summary>
        private bool SendHandshakePacket(int space, bool force) {
            int index = FindPacketIndex(pendingPackets, space);
            if (index < 0) {
                if (!force) return false;
                SentPacket unacked = lossDetector.TakeInFlightPacket(space);
                if (unacked == null) {
                    return false;
                }
                index = pendingPackets.Count;
                ObjectList3 frames = unacked.GetPacket().GetFrames();
                for (int i = frames.Count - 1; i >= 0; i--) {
                    if (frames[i] is AckFrame) {
                        frames.RemoveAt(i);
                        break;
                    }
                }
                QuicPacket resent;
                if (space == 0) resent = CreateInitialPacket(frames);
                else resent = CreateHandshakePacket(frames);
                if (IsLossLogEnabled()) LogDebug("PTO timeout during handshake, resent an unacked packet: " + unacked.GetPacket().ToString());
                pendingPackets.Add(resent);
            }
            QuicPacket packet = (QuicPacket)pendingPackets[index];
            pendingPackets.RemoveAt(index);
            SendPacket(packet);
            return true;
        }

        private bool SendAppPacket() {
            ShortHeaderPacket packet = this.BuildAppPacket();
            if (packet == null) return false;
            SendPacket(packet);
            return true;
        }

        /// <summary>
        /// Builds one packet of at most 1200 frame bytes, fewer when the congestion window is
        /// smaller (a window of 800 gives 800); with no window left only a single ACK frame may go.
        /// Loose frames are taken newest first until one no longer fits, then streams from events
        /// fill the remaining space while the connection window is open.
        /// </summary>
        private ShortHeaderPacket BuildAppPacket() {
            int maxSize = 1200, size = 0;
            ObjectList3 frames = new ObjectList3();
            bool ackOnly = false;
            long window = congestionController.GetAvailableWindow();
            if (window <= 0) ackOnly = true;
            else if (window < maxSize) maxSize = (int)window;
            for (int i = pendingFrames.Count - 1; i >= 0; i--) {
                Frame frame = (Frame)pendingFrames[i];
                if (!ackOnly || frame is AckFrame) {
                    int frameLength = frame.GetEncodedLength();
                    if (size + frameLength > maxSize) break;
                    frames.Add(frame);
                    size += frameLength;
                    pendingFrames.RemoveAt(i);
                    if (ackOnly) {
                        break;
                    }
                }
            }
            // Each stream needs at least 128 free bytes: with maxSize 1200 and 1100 already used,
            // no stream data is added.
            if (connectionWindow.GetAvailableWindow() > 0 && !ackOnly && events.Count > 0) {
                while (events.Count > 0) {
                    if (128 + size > maxSize) break;
                    int index = 0;
                    QuicStream stream = (QuicStream)events[index];
                    // Streams whose own flow window is 0 are skipped and stay in place; the first
                    // stream with window is served, and when none has any the loop ends.
                    if (stream.GetFlowControl().GetAvailableWindow() == 0) {
                        while (stream.GetFlowControl().GetAvailableWindow() == 0) {
                            index++;
                            if (index >= events.Count) {
                                break;
                            }
                            stream = (QuicStream)events[index];
                        }
                        if (index >= events.Count) break;
                    }
                    events.RemoveAt(index);
                    int available = maxSize - size;
                    // DequeueFrame is limited to the space left in the packet.
                    StreamFrame streamFrame = stream.DequeueFrame(available);
                    if (streamFrame != null) {
                        frames.Add(streamFrame);
                        size += streamFrame.GetEncodedLength();
                    } else if (stream.IsClosed()) {
                        ObjectList3 closingFrames = stream.GetPendingFrames();
                        for (int j = 0; j < closingFrames.Count; j++) {
                            Frame closingFrame = (Frame)closingFrames[j];
                            frames.Add(closingFrame);
                            size += closingFrame.GetEncodedLength();
                        }
                        OnStreamClosed(stream.GetStreamId());
                        streams.RemoveStream(stream.GetStreamId());
                    }
                    // An open stream with more data goes to the back of events for round-robin
                    // service; a closed stream stays queued only if it just produced a frame, so
                    // its closing frames follow on a later visit. Any other stream leaves events
                    // and scheduledStreamIds.
                    if (!stream.IsClosed() && stream.HasPendingData() || (stream.IsClosed() && streamFrame != null)) {
                        events.Add(stream);
                    } else {
                        scheduledStreamIds.Remove(stream.GetStreamId());
                    }
                }
            }
            // Null tells SendAppPacket and SendForSpace that nothing was sent.
            if (frames.Count == 0) return null;
            return CreateShortPacket(frames);
        }

        /// <summary>
        /// The Initial PING gets 1199 bytes of padding so that, with the 1-byte PING, its frames
        /// total 1200; the other spaces add 3 bytes.
        /// </summary>
        private void SendPing(int space) {
            ObjectList3 frames = new ObjectList3();
            frames.Add(new PingFrame());
            QuicPacket packet = null;
            switch (space) {
                case 0:
                    frames.Add(new PaddingFrame(1199));
                    packet = CreateInitialPacket(frames);
                    break;
                case 1:
                    frames.Add(new PaddingFrame(3));
                    packet = CreateHandshakePacket(frames);
                    break;
                case 2:
                    frames.Add(new PaddingFrame(3));
                    packet = CreateShortPacket(frames);
                    break;
            }
            SendPacket(packet);
        }

        /// <summary>
        /// Queues DATA_BLOCKED for the connection and STREAM_DATA_BLOCKED for each scheduled stream
        /// whenever TryUpdateBlockedAt reports true; the frames leave with the next application
        /// packet.
        /// </summary>
        private void QueueBlockedFrames() {
            if (connectionWindow.TryUpdateBlockedAt()) {
                QueueFrame(new DataBlockedFrame(connectionWindow.GetBlockedAt()));
            }
            for (int i = 0; i < events.Count; i++) {
                QuicStream stream = (QuicStream)events[i];
                if (stream.GetFlowControl().TryUpdateBlockedAt()) {
                    QueueFrame(new StreamDataBlockedFrame(stream.GetStreamId(), stream.GetFlowControl().GetBlockedAt()));
                }
            }
        }

        /// <summary>
        /// Before confirmation, Initial and Handshake ACKs become packets of their own in
        /// pendingPackets; the application ACK becomes a loose frame that BuildAppPacket or
        /// SendPendingAck sends.
        /// </summary>
        private void QueueAckFrames() {
            if (!handshakeConfirmed) {
                AckFrame initialAck = ackManager.BuildAck(0, true);
                if (initialAck != null) {
                    pendingPackets.Add(CreateInitialAckPacket(initialAck));
                }
                AckFrame handshakeAck = ackManager.BuildAck(1, true);
                if (handshakeAck != null) {
                    pendingPackets.Add(CreateHandshakeAckPacket(handshakeAck));
                }
            }
            AckFrame appAck = ackManager.BuildAck(2, true);
            if (appAck != null) {
                QueueFrame(appAck);
            }
        }

        /// <summary>
        /// Fires the loss detector's timeout once the timer is set and ArrayUtil.o() has passed it.
        /// </summary>
        private void CheckLossDetectionTimer() {
            long timer = lossDetector.LossDetectionTimer;
            if (timer > 0 && ArrayUtil.o() > timer) {
                lossDetector.OnLossDetectionTimeout();
            }
        }

        /// <summary>
        /// Builds the next handshake flight for the current state: states 1 and 2 queue an Initial
        /// packet carrying the TLS start message, state 3 queues a Handshake packet with the given
        /// data, and state 4 sends an empty short-header packet at once; other states do nothing.
        /// </summary>
        public void SendHandshakeData(byte[] data) {
            QuicPacket packet = null;
            switch (state) {
                case 1:
                case 2:
                    ObjectList3 initialFrames = new ObjectList3();
                    localParameters.initialSourceConnectionId = cryptoState.GetBaseData();
                    LogVerbose("Transport Parameter: " + localParameters.ToString());
                    byte[] clientHello = tls.BeginHandshake(localParameters);
                    CryptoFrame initialCrypto = new CryptoFrame(0, clientHello);
                    initialFrames.Add(initialCrypto);
                    AckFrame initialAck = ackManager.BuildAck(0, true);
                    if (initialAck != null) {
                        initialFrames.Add(initialAck);
                    }
                    // Pads the frames to 1200 bytes: a 300 byte hello with a 20 byte ACK gets 880
                    // bytes of padding.
                    initialFrames.Add(new PaddingFrame(1200 - clientHello.Length - (initialAck == null ? 0 : initialAck.GetEncodedLength())));
                    InitialPacket initial = CreateInitialPacket(initialFrames);
                    // Initial keys come from this packet's destination id, which after a Retry is
                    // the id the Retry supplied.
                    tls.DeriveInitialKeys(initial.GetDestinationConnectionId());
                    pendingPackets.Add(initial);
                    break;
                case 3:
                    ObjectList3 handshakeFrames = new ObjectList3();
                    CryptoFrame handshakeCrypto = new CryptoFrame(0, data);
                    handshakeFrames.Add(handshakeCrypto);
                    AckFrame handshakeAck = ackManager.BuildAck(1, true);
                    if (handshakeAck != null) {
                        handshakeFrames.Add(handshakeAck);
                    }
                    handshakeFrames.Add(new PaddingFrame(1200 - data.Length - (handshakeAck == null ? 0 : handshakeAck.GetEncodedLength())));
                    HandshakePacket handshake = CreateHandshakePacket(handshakeFrames);
                    pendingPackets.Add(handshake);
                    // On the IsServer side, once the Handshake flight is queued the Initial space
                    // is discarded with its keys and queued packets.
                    if (IsServer()) {
                        DiscardKeys(0);
                    }
                    break;
                case 4:
                    ShortHeaderPacket shortPacket = new ShortHeaderPacket();
                    shortPacket.SetDestinationConnectionId(cryptoState.GetCurrentData());
                    shortPacket.SetPacketNumber(lossDetector.SpareCounter3++);
                    shortPacket.SetDestinationConnectionId(cryptoState.GetCurrentData());
                    packet = shortPacket;
                    SendPacket(packet);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Encodes into the shared sendBuffer, registers the packet with the loss detector, then
        /// either hands the bytes to the dispatcher or passes them to b. A write failing with code
        /// 135 clears readyToSend and is retried after uA calls until OnReadyToSend sets it again.
        /// Any other failure ends in OnError 508 rather than an exception.
        /// </summary>
        private void SendPacket(QuicPacket packet) {
            try {
                sendBuffer.Clear();
                packet.WritePayload(sendBuffer, tls);
                lossDetector.OnPacketSent(packet);
                if (uL() >= 2) LogVerbose("==>" + packet.ToString());
                if (dispatcher != null) {
                    byte[] bytes = sendBuffer.ToArray();
                    dispatcher.ProcessInboundPacket(bytes, this.Kg(), this.KV());
                } else {
                    while (true) {
                        try {
                            while (!readyToSend) {
                                uA();
                            }
                            b(sendBuffer.GetBuffer(), 0, ((PacketBuffer3)sendBuffer).GetDataLength());
                            break;
                        } catch (EdiException ex) {
                            if (ex.n() == 135) {
                                readyToSend = false;
                                continue;
                            } else {
                                throw ex;
                            }
                        }
                    }
                }
                // Only the first ack-eliciting send after a receive updates lastActivityTime,
                // because lastReceiveTime is zeroed here and set again only by ProcessPacket.
                if (lastReceiveTime > 0 && packet.ContainsAckEliciting()) {
                    lastActivityTime = ArrayUtil.o();
                    lastReceiveTime = 0;
                }
            } catch (Exception) {
                OnError(508, "Failed to send packet.");
            }
        }

        /// <summary>
        /// Space 0 matches Initial, 1 Handshake and 2 short-header packets, while any other value
        /// matches the first packet; returns -1 for a null or empty list or when nothing matches.
        /// </summary>
        private int FindPacketIndex(ObjectList3 packets, int space) {
            if (packets == null || packets.Count == 0) return -1;
            int index = 0;
            for (; index < packets.Count; index++) {
                QuicPacket packet = (QuicPacket)packets[index];
                if (space == 0) {
                    if (packet is InitialPacket) break;
                } else if (space == 1) {
                    if (packet is HandshakePacket) break;
                } else if (space != 2 || packet is ShortHeaderPacket) {
                    break;
                }
            }
            if (index < packets.Count) return index;
            return -1;
        }

        /// <summary>
        /// Padding brings the frames to 1200 bytes: a 25 byte ACK gets 1175 bytes.
        /// </summary>
        private InitialPacket CreateInitialAckPacket(Frame frame) {
            ObjectList3 frames = new ObjectList3();
            frames.Add(frame);
            frames.Add(new PaddingFrame(1200 - frame.GetEncodedLength()));
            return CreateInitialPacket(frames);
        }

        /// <summary>
        /// Each space draws packet numbers from its own counter on lossDetector: SpareCounter1 for
        /// Initial, SpareCounter2 for Handshake and SpareCounter3 for short-header packets.
        /// </summary>
        private InitialPacket CreateInitialPacket(ObjectList3 frames) {
            InitialPacket packet = new InitialPacket();
            packet.SetVersion(routingId);
            packet.SetSourceConnectionId(cryptoState.GetBaseData());
            packet.SetDestinationConnectionId(cryptoState.GetCurrentData());
            packet.SetPacketNumber(lossDetector.SpareCounter1++);
            packet.SetToken(token);
            for (int i = 0; i < frames.Count; i++) {
                Frame frame = (Frame)frames[i];
                packet.AddFrame(frame);
            }
            return packet;
        }

        /// <summary>
        /// Handshake ACK packets carry no padding, unlike the Initial ones.
        /// </summary>
        private HandshakePacket CreateHandshakeAckPacket(Frame frame) {
            ObjectList3 frames = new ObjectList3();
            frames.Add(frame);
            return CreateHandshakePacket(frames);
        }

        private HandshakePacket CreateHandshakePacket(ObjectList3 frames) {
            HandshakePacket packet = new HandshakePacket();
            packet.SetVersion(routingId);
            packet.SetSourceConnectionId(cryptoState.GetBaseData());
            packet.SetDestinationConnectionId(cryptoState.GetCurrentData());
            packet.SetPacketNumber(lossDetector.SpareCounter2++);
            packet.SetSourceConnectionId(cryptoState.GetBaseData());
            packet.SetDestinationConnectionId(cryptoState.GetCurrentData());
            for (int i = 0; i < frames.Count; i++) {
                Frame frame = (Frame)frames[i];
                packet.AddFrame(frame);
            }
            return packet;
        }

        private ShortHeaderPacket CreateSingleFramePacket(Frame frame) {
            ObjectList3 frames = new ObjectList3();
            frames.Add(frame);
            return CreateShortPacket(frames);
        }

        /// <summary>
        /// Every short-header packet picks up a current application ACK when one is ready, so ACKs
        /// travel along with data, PINGs and close frames.
        /// </summary>
        private ShortHeaderPacket CreateShortPacket(ObjectList3 frames) {
            AckFrame ack = ackManager.BuildAck(2, true);
            if (ack != null) {
                frames.Add(ack);
            }
            ShortHeaderPacket packet = new ShortHeaderPacket();
            packet.SetDestinationConnectionId(cryptoState.GetCurrentData());
            packet.SetPacketNumber(lossDetector.SpareCounter3++);
            packet.SetDestinationConnectionId(cryptoState.GetCurrentData());
            for (int i = 0; i < frames.Count; i++) {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }

        /// <summary>
        /// The side with a dispatcher always processes; the IsServer side only after confirmation
        /// or a Handshake ACK.
        /// </summary>
        public bool CanProcessPackets() { return !IsServer() || (handshakeConfirmed || handshakeAckReceived); }

        public bool IsHandshakeConfirmed() { return handshakeConfirmed; }

        public bool IsReady() { return readyToSend; }

        public TlsHandshake2 GetCryptoContext() { return tls; }

        public RttEstimator GetPacketNumberSpace() { return rttEstimator; }

        public ConnectionReceiveWindow GetConnectionFlowControl() { return connectionWindow; }

        public TransportParameters GetPeerTransportParameters() { return peerParameters; }

        /// <summary>
        /// The smaller of the congestion and connection windows: 12000 and 5000 give 5000; 0 while
        /// readyToSend is false.
        /// </summary>
        public long GetAvailableSendWindow() {
            if (!IsReady()) return 0;
            return System.Math.Min(congestionController.GetAvailableWindow(), connectionWindow.GetAvailableWindow());
        }

        /// <summary>
        /// Passes only the packet size to the congestion controller's OnPacketSent.
        /// </summary>
        public void ProcessAckedPacket(SentPacket sent) { congestionController.OnPacketSent(sent.Size); }

        /// <summary>
        /// The congestion controller sees every acknowledged packet, but only short-header packets
        /// are opened: their STREAM frames are confirmed on streams that still exist and their ACK
        /// frames go to ackManager.ProcessSentAck with the packet's space.
        /// </summary>
        public void ProcessAckedPackets(ObjectList3 acked) {
            congestionController.OnPacketsAcked(acked);
            for (int i = 0; i < acked.Count; i++) {
                QuicPacket packet = ((SentPacket)acked[i]).GetPacket();
                if (packet is ShortHeaderPacket) {
                    ObjectList3 frames = packet.GetFrames();
                    for (int j = 0; j < frames.Count; j++) {
                        Frame frame = (Frame)frames[j];
                        if (frame is StreamFrame) {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream != null) stream.OnFrameAcked(streamFrame);
                            else LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
                        } else if (frame is AckFrame) {
                            ackManager.ProcessSentAck(packet.GetPacketSpace(), (AckFrame)frame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initial and Handshake packets are resent whole with a new number from their space's
        /// counter. Short-header packets are split: STREAM frames go back to their stream, which is
        /// rescheduled, and every other frame, ACK included, goes to pendingFrames for a fresh
        /// packet; frames for streams that no longer exist are dropped.
        /// </summary>
        public void ProcessLostPackets(ObjectList3 lost) {
            congestionController.OnPacketsLost(lost);
            for (int i = 0; i < lost.Count; i++) {
                QuicPacket packet = ((SentPacket)lost[i]).GetPacket();
                long oldNumber = packet.GetPacketNumber();
                if (packet is InitialPacket) {
                    packet.SetPacketNumber(lossDetector.SpareCounter1++);
                    pendingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                } else if (packet is HandshakePacket) {
                    packet.SetPacketNumber(lossDetector.SpareCounter2++);
                    pendingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                } else if (packet is ShortHeaderPacket) {
                    ObjectList3 frames = packet.GetFrames();
                    for (int j = 0; j < frames.Count; j++) {
                        Frame frame = (Frame)frames[j];
                        if (frame is StreamFrame) {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream == null) continue;
                            stream.OnFrameLost(streamFrame);
                            ScheduleStream(stream);
                        } else {
                            pendingFrames.Add(frame);
                        }
                    }
                } else {
                    // Packet types other than these three are reported with code -1.
                    CloseWithError(-1, "Unhandled loss packet for: " + packet.GetHeaderByte());
                }
            }
        }

        /// <summary>
        /// Records the request that makes the next SenderLoop pass force a packet in the given
        /// space; an application-space request without a PTO timeout is reported and not recorded.
        /// </summary>
        public void SetSenderState(int space, bool ptoTimeout) {
            lock (syncRoot) {
                if (!ptoTimeout && space == 2) {
                    CloseWithError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
                    return;
                }
                switch (space) {
                    case 0: senderRequest = 1; break;
                    case 1: senderRequest = 2; break;
                    case 2: senderRequest = 3; break;
                }
            }
        }

        public void OnIdle() { }

        /// <summary>
        /// Drops in-flight packets of the space from loss detection and the congestion controller,
        /// removes its queued packets, and sets the flag that makes ProcessPacket drop later
        /// packets of that type; spaces other than 0 and 1 set no flag.
        /// </summary>
        public void DiscardKeys(int space) {
            ObjectList3 discarded = lossDetector.DiscardSpace(space);
            congestionController.OnPacketsDiscarded(discarded);
            for (int i = pendingPackets.Count - 1; i >= 0; i--) {
                if (((QuicPacket)pendingPackets[i]).GetPacketSpace() == space) {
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

        public bool CanUseZeroRtt() { return false; }

        /// <summary>
        /// false queues MAX_DATA with the connection's next receive limit; true queues
        /// MAX_STREAM_DATA for the given stream.
        /// </summary>
        public void SendStreamLimit(bool forStream, long streamId) {
            if (!forStream) {
                QueueFrame(new MaxDataFrame(connectionWindow.GetReceiveWindowUpdate()));
            } else {
                QuicStream stream = streams.GetStream(streamId);
                QueueFrame(new MaxStreamDataFrame(streamId, stream.GetFlowControl().GetReceiveWindowUpdate()));
            }
        }

        /// <summary>
        /// Runs once Handshake CRYPTO data has been processed. The idle timeout takes the smaller
        /// nonzero value: local 30000 and peer 60000 give 30000, local 0 gives the peer value and
        /// peer 0 gives the local value. Stream limits are set in both directions from the matching
        /// parameters.
        /// </summary>
        public void ProcessPeerParameters() {
            peerParameters = tls.GetPeerTransportParams();
            LogVerbose("Transport Parameter (Peer): " + peerParameters.ToString());
            connectionWindow.UpdateSendWindow(peerParameters.initialMaxData);
            this.idleTimeout = peerParameters.maxIdleTimeout == 0 || (localParameters.maxIdleTimeout != 0 && localParameters.maxIdleTimeout < peerParameters.maxIdleTimeout) ? localParameters.maxIdleTimeout : peerParameters.maxIdleTimeout;
            streams.SetBidiLimit(localParameters.initialMaxStreamsBidi);
            streams.SetUniLimit(localParameters.initialMaxStreamsUni);
            streams.SetPeerBidiLimit(peerParameters.initialMaxStreamsBidi);
            streams.SetPeerUniLimit(peerParameters.initialMaxStreamsUni);
        }

        /// <summary>
        /// Replays parked application datagrams; only the side with a dispatcher marks the
        /// handshake done here, while the IsServer side waits for HANDSHAKE_DONE.
        /// </summary>
        public void ConfirmHandshake() {
            NotifyKeyAvailable(2);
            if (!IsServer()) this.MarkHandshakeDone();
        }

        /// <summary>
        /// After this SenderLoop sends application packets and may pause between passes, CRYPTO
        /// reassembly starts empty, and the Handshake space is discarded.
        /// </summary>
        public void MarkHandshakeDone() {
            handshakeConfirmed = true;
            initialCryptoData.Reset();
            handshakeCryptoData.Reset();
            DiscardKeys(1);
        }

        public void QueueFrame(Frame frame) { pendingFrames.Add(frame); }

        /// <summary>
        /// Type 1 replays datagrams parked under header type 224 and type 2 those parked under 64;
        /// each goes back through ProcessDatagram, a failing one is reported while the rest still
        /// run, and the list is cleared afterwards. Type 0 does nothing.
        /// </summary>
        public void NotifyKeyAvailable(int keyType) {
            if (keyType != 0) {
                if (keyType == 1) {
                    LogDebug("Handshake key is available");
                    if (pendingHandshakePackets.Count > 0) {
                        LogDebug("Pending Handshake packets count: " + pendingHandshakePackets.Count + ", try to decrypt them");
                        for (int i = 0; i < pendingHandshakePackets.Count; i++) {
                            try {
                                this.ProcessDatagram((byte[])pendingHandshakePackets[i], this.KD(), this.KM());
                                base.J();
                            } catch (Exception ex) {
                                CloseWithError(EdiException.E(ex), "Failed to parse the queued handshake packet: " + EdiException.J(ex));
                            }
                        }
                        pendingHandshakePackets.Clear();
                    }
                } else if (keyType == 2) {
                    LogDebug("App key is available");
                    if (pendingAppPackets.Count > 0) {
                        LogDebug("Pending App packets count: " + pendingAppPackets.Count + ", try to decrypt them");
                        for (int i = 0; i < pendingAppPackets.Count; i++) {
                            try {
                                this.ProcessDatagram((byte[])pendingAppPackets[i], this.KD(), this.KM());
                                base.J();
                            } catch (Exception ex) {
                                CloseWithError(EdiException.E(ex), "Failed to parse the queued App packet: " + EdiException.J(ex));
                            }
                        }
                        pendingAppPackets.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// scheduledStreamIds guards the append to events; BuildAppPacket and the STOP_SENDING
        /// branch remove the id when the stream leaves the queue.
        /// </summary>
        private void ScheduleStream(QuicStream stream) {
            if (DictionaryUtil.Y(scheduledStreamIds, stream.GetStreamId()) == null) {
                DictionaryUtil.h(scheduledStreamIds, stream.GetStreamId(), stream.GetStreamId());
                events.Add(stream);
            }
        }

        /// <summary>
        /// Rebuilds everything tied to one connection attempt: the TLS object is kept and reset,
        /// every other helper is recreated with fresh packet counters, windows and queues, and the
        /// settings fields are left as they are.
        /// </summary>
        private void ResetState() {
            if (tls == null) {
                tls = new TlsHandshake2(this);
            } else {
                tls.Reset();
            }
            peerParameters = null;
            cryptoState = new CryptoState();
            streams = new StreamManager(this);
            lossDetector = new LossDetector(this);
            ackManager = new AckManager(this);
            rttEstimator = new RttEstimator();
            congestionController = new CongestionController(this);
            // Receive limits are read from initialMaxData and maximumStreamDataLocal at the moment
            // of the reset.
            connectionWindow = new ConnectionReceiveWindow(this, initialMaxData, maximumStreamDataLocal);
            senderRequest = 0;
            handshakeConfirmed = false;
            handshakeAckReceived = false;
            scheduledStreamIds = new System.Collections.Hashtable();
            events = new ObjectList3();
            pendingFrames = new ObjectList3();
            pendingPackets = new ObjectList3();
            initialKeyDiscarded = false;
            handshakeKeyDiscarded = false;
            this.idleTimeout = -1;
            lastReceiveTime = -1;
            lastActivityTime = -1;
            token = EmptyBytes.hmj;
            initialCryptoData.Reset();
            handshakeCryptoData.Reset();
            pendingHandshakePackets.Clear();
            pendingAppPackets.Clear();
        }

        /// <summary>
        /// The event hooks from here on are empty in this class, so subclasses receive events only
        /// by overriding them; OnReadyToSend alone has a body.
        /// </summary>
        public virtual void OnConnectionClosed(int code, string description) { }

        public virtual void OnStatusChanged(string host, int port, string description) { }

        public virtual void OnDisconnected(int code, string description) { }

        /// <summary>
        /// Empty override, so error reports from CloseWithError and the frame handlers have no
        /// effect in this class beyond the logging CloseWithError does.
        /// </summary>
        public override void OnError(int code, string description) { }

        /// <summary>
        /// Ends the wait in SendPacket that starts when a write fails with code 135.
        /// </summary>
        public override void OnReadyToSend() { readyToSend = true; }

        public virtual void OnLog(int level, string message, string logType) { }

        public virtual void OnStreamCreated(long streamId) { }

        public virtual void OnStreamOpened(long streamId) { }

        public virtual void OnStreamDataReceived(long streamId, byte[] data, int offset, int length) { }

        public virtual void OnStreamClosed(long streamId) { }

        public virtual void OnMessage(string message) { }

        public virtual void OnVerifyCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

        public virtual void OnAuthenticate(string user, byte[] challenge, string realm, string method, string data, bool[] accept) { }

        public virtual void OnPeerNameResolved(string name, string address) { }

        public virtual void OnPolicyRecorded(string host, string subject, string issuer, int[] codes, string[] names, string[] values, string[] details) { }
    }
}
