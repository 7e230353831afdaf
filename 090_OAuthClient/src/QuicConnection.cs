/*
 * Runs one QUIC-style connection. Public calls such as Connect, QueueStreamData, ResetStream and
 * RequestDisconnect store their arguments in fields and run through RunAction under the gwt lock.
 * A background sender thread, started on connect, repeatedly queues flow-control and ack frames,
 * checks the loss timer and sends packets for the Initial, Handshake or application space.
 * Incoming datagrams go through ReceivePacket into ProcessPacket, which dispatches each frame by
 * type to the StreamManager in y, the SpaceManager in R, the AckManager in cvh and the send and
 * receive windows. Progress is held in cvl: 1 when connecting starts, 2 after a retry, 3 once a
 * Handshake packet arrives, 4 connected, 5 after a close is sent, 7 after close, and 0 to stop the
 * sender. InitializeState rebuilds all per-connection state, so Reset and every connect attempt
 * start fresh.
 */
using System;
using System.Collections;

namespace OAuthClient
{
	internal partial class QuicConnection : ConnectionBase2
	{
		/// <summary>
		/// Sets defaults before InitializeState runs. These include the window sizes cvv and U,
		/// which InitializeState passes to ReceiveWindow, a single 1500-byte buffer cwc that
		/// SendPacket reuses for every outgoing packet, and all logging flags on. The two
		/// CryptoReassemblers must exist here because InitializeState calls D on them. The sender
		/// is kept in cvd; a null sender makes IsServerSide true.
		/// </summary>
		public QuicConnection(object owner, object settings, IPacketSender sender)
			: base(owner, settings)
		{
			// cve is written into every Initial and Handshake packet through c(cve).
			cve = 1L;
			cvf = new TransportParameters();
			cvg = new KeyUpdateState();
			cvi = new CongestionController();
			cvo = true;
			h = new Hashtable();
			cvp = new DirEntryList();
			cvq = new DirEntryList();
			L = new DirEntryList();
			// A value of -1 in cvr, cvs and cvt means no idle timeout applies yet; OnTick,
			// ProcessPacket and SenderLoop act on these fields only when they are positive.
			cvr = -1L;
			cvs = -1L;
			cvt = -1L;
			cvu = ConfigBase.Q;
			cvv = 524288L;
			U = 15728640L;
			G = 524288L;
			cvw = 6291456L;
			cvy = true;
			cvz = true;
			cwa = true;
			v = true;
			m = true;
			cwb = true;
			n = 3;
			cwc = new BinaryBuffer(new byte[1500]);
			I = new CryptoReassembler();
			cwd = new CryptoReassembler();
			cwe = new DirEntryList();
			cwf = new DirEntryList();
			// SendPacket hands datagrams to cvd when it is set; a null value selects the path that
			// writes through a() instead.
			cvd = sender;
			InitializeState();
		}

		public DirEntryList GetStreams()
		{
			return y.F();
		}

		public bool IsConnected()
		{
			// State 4 is set in only one place: ProcessPacket, on frame type 30, when IsServerSide
			// is true.
			return cvl == 4;
		}

		public void Abort(string message)
		{
			w.Y(message);
		}

		public int GetInitialWindow()
		{
			return cvf.AckDelayExponent;
		}

		public long GetStreamWindowLimit()
		{
			return G;
		}

		public long GetMaxBufferSize()
		{
			return cvw;
		}

		public override void Reset()
		{
			// Clears the connection timeout and restores UseBidirectionalStream and MaxCloseDelay
			// to their constructor defaults. IdleTimeout in cvf and the logging flags keep their
			// values, because InitializeState does not touch them.
			O = 0;
			cwb = true;
			n = 3;
			InitializeState();
		}

		public void RequestDisconnect()
		{
			// On an object that is not connected this does nothing, so a close frame is sent only
			// from state 4.
			if (!IsConnected())
			{
				return;
			}
			RunAction(1);
		}

		public long OpenBidirectionalStream()
		{
			// Passes cwb where OpenUnidirectionalStream passes false, so with
			// UseBidirectionalStream off both methods make the same request; a null result is
			// raised as error 202.
			QuicStream stream = y.F(cwb, IsServerSide());
			if (stream == null)
			{
				throw new CryptoException(202, "The number of streams created exceeded the maximum allowed value");
			}
			return stream.i();
		}

		public long OpenUnidirectionalStream()
		{
			QuicStream stream = y.F(false, IsServerSide());
			if (stream == null)
			{
				throw new CryptoException(202, "The number of streams created exceeded the maximum allowed value");
			}
			return stream.i();
		}

		public void SendData(long streamId, byte[] data, int offset, int length)
		{
			// Null or empty buffers are ignored without error; offset and length are not checked
			// here.
			if (data == null || data.Length == 0)
			{
				return;
			}
			QueueStreamData(streamId, data, offset, length, false);
		}

		public void QueueStreamData(long streamId, byte[] data, int offset, int length, bool fin)
		{
			// The arguments reach RunAction case 2 through the fields cwg to cwk, which RunAction
			// reads after taking the gwt lock.
			cwg = streamId;
			cwh = data;
			cwi = offset;
			cwj = length;
			cwk = fin;
			RunAction(2);
		}

		public void SendStreamDataSynchronously(long streamId, byte[] data, int offset, int length, bool fin)
		{
			// cwl makes RunAction use SendStreamDataDirect, which writes once without waiting. The
			// finally block clears it even when sending throws.
			cwl = true;
			try
			{
				QueueStreamData(streamId, data, offset, length, fin);
			}
			finally
			{
				cwl = false;
			}
		}

		public void ResetStream(long streamId, long errorCode)
		{
			// cwg and cwm carry the stream id and error code to RunAction case 4.
			cwg = streamId;
			cwm = errorCode;
			RunAction(4);
		}

		public void Connect(string host, int port)
		{
			if (IsConnected())
			{
				return;
			}
			// Hands host to xw and port to xC, then runs the connect action, which blocks until
			// state 4 or a timeout.
			xw(host);
			xC(port);
			RunAction(0);
		}

		internal override void OnTick(int elapsed)
		{
			base.OnTick(elapsed);
			// Raises error 1005 once the current BufferCopier.Y() reading passes cvr + cvt. For
			// example, cvr 30000 and cvt 1000 throw when the reading exceeds 31000. cvt is zeroed
			// first, so later ticks do not throw again.
			if (cvr > 0L && cvt > 0 && cvr + cvt < BufferCopier.Y())
			{
				cvt = 0L;
				throw new CryptoException(1005, "Idle timeout");
			}
		}

		protected internal override string GetOrSetSetting(SettingReader setting)
		{
			// Every branch serves both directions: when setting.P() is true the stored value is
			// returned as a string, otherwise the value from setting is stored and the method
			// returns an empty string at the end. Boolean settings read back as "True" or "False".
			if (setting.a("ConnectionTimeout"))
			{
				if (setting.P())
				{
					return O.ToString();
				}
				// ConnectionTimeout in O is multiplied by 1000 to form the connect deadline in
				// RunAction; a value of 0 falls back to vC() and then to 60000.
				O = setting.E();
			}
			else if (setting.a("IdleTimeout"))
			{
				if (setting.P())
				{
					return cvf.MaxIdleTimeout.ToString();
				}
				// IdleTimeout lives in the local transport parameters cvf. SendHandshake passes
				// cvf to w.t, and ApplyPeerParameters combines this value with the peer's.
				cvf.MaxIdleTimeout = setting.E();
			}
			else if (setting.a("KeepAlive"))
			{
				if (setting.P())
				{
					return (!cvx) ? "False" : "True";
				}
				// KeepAlive in cvx lets SenderLoop force an application packet when less than 1000
				// remains before the idle deadline.
				cvx = setting.l();
			}
			else if (setting.a("LogCongestionControl"))
			{
				if (setting.P())
				{
					return (!cvy) ? "False" : "True";
				}
				// The Log* flags take effect only when duz is at least 3; see ShouldLogCongestion
				// and the related methods.
				cvy = setting.l();
			}
			else if (setting.a("LogFlowControl"))
			{
				if (setting.P())
				{
					return (!cvz) ? "False" : "True";
				}
				cvz = setting.l();
			}
			else if (setting.a("LogRTT"))
			{
				if (setting.P())
				{
					return (!cwa) ? "False" : "True";
				}
				cwa = setting.l();
			}
			else if (setting.a("LogLossDetection"))
			{
				if (setting.P())
				{
					return (!v) ? "False" : "True";
				}
				v = setting.l();
			}
			else if (setting.a("LogReceivedPackets"))
			{
				if (setting.P())
				{
					return (!m) ? "False" : "True";
				}
				m = setting.l();
			}
			else if (setting.a("UseBidirectionalStream"))
			{
				if (setting.P())
				{
					return (!cwb) ? "False" : "True";
				}
				cwb = setting.l();
			}
			else if (setting.a("MaxCloseDelay"))
			{
				if (setting.P())
				{
					return n.ToString();
				}
				// MaxCloseDelay in n is multiplied by 1000 to cap the wait in CloseConnection; a
				// negative value removes the cap.
				n = setting.E();
			}
			else
			{
				// The negotiated TLS values are read-only and come from the Hashtable returned by
				// w.rU(). A missing table or a missing key yields an empty string.
				// SSLNegotiatedCipherEncAlg is answered with the SSLNegotiatedCipher entry, and
				// every other name goes to the base class.
				if (setting.P() && (setting.a("SSLNegotiatedVersion") || setting.a("SSLNegotiatedCipher") || setting.a("SSLNegotiatedCipherEncAlg") || setting.a("SSLNegotiatedCipherSuite") || setting.a("SSLNegotiatedKeySize") || setting.a("SSLNegotiatedKeyExchange") || setting.a("SSLNegotiatedKeyExchangeSize")))
				{
					Hashtable hashtable = null;
					if (w != null)
					{
						hashtable = w.rU();
					}
					if (hashtable == null)
					{
						return "";
					}
					if (setting.a("SSLNegotiatedCipherEncAlg") && hashtable.ContainsKey("SSLNegotiatedCipher"))
					{
						return (string)ArrayHelper.i(hashtable, "SSLNegotiatedCipher");
					}
					if (!hashtable.ContainsKey(setting.c()))
					{
						return "";
					}
					return (string)ArrayHelper.i(hashtable, setting.c());
				}
				return base.GetOrSetSetting(setting);
			}
			return "";
		}

		protected internal bool IsServerSide()
		{
			// A connection built without a packet sender counts as server side.
			return cvd == null;
		}

		public override void ReceivePacket(byte[] data, string host, int port)
		{
			try
			{
				// Packets are parsed only when IsServerSide is true; otherwise only the calls to
				// xw and xC take effect.
				BinaryBuffer buffer = new BinaryBuffer(data);
				xw(host);
				xC(port);
				if (IsServerSide())
				{
					// Packets keep being parsed from the same buffer while buffer.x() is positive,
					// so one datagram can yield several packets.
					while (buffer.x() > 0)
					{
						if (!e)
						{
							// Until e is set, a datagram of type 224 while w.rT() is false, or of
							// type 64 while w.rs() is false, is saved whole in cwe or cwf and its
							// parsing stops. OnKeyAvailable later replays it through this method.
							int packetType = Packet.W(buffer);
							if (packetType == 224 && !w.rT())
							{
								cwe.Add(StringUtil.o(data));
								LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
								break;
							}
							if (packetType == 64 && !w.rs())
							{
								cwf.Add(StringUtil.o(data));
								LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
								break;
							}
						}
						Packet packet = null;
						try
						{
							// A parse failure is reported through FailConnection with the
							// exception's code, and the remaining bytes of the datagram are
							// abandoned.
							packet = Packet.S(buffer, w);
						}
						catch (Exception ex)
						{
							FailConnection(CryptoException.g(ex), "Failed to parse the received packet: " + CryptoException.H(ex));
							break;
						}
						ProcessPacket(packet);
					}
				}
			}
			catch (Exception ex2)
			{
				// Any other exception, including one thrown by ProcessPacket, is passed to Ky.
				Ky(ex2);
			}
		}

		private void RunAction(int action)
		{
			// Each action, and each SenderLoop pass, runs while holding gwt.
			lock (gwt)
			{
				vp();
				switch (action)
				{
				case 0:
				{
					if (IsConnected())
					{
						break;
					}
					LogInfo("Start to connect to the remote server");
					InitializeState();
					// The deadline uses the first positive value of O and vC(), each times 1000,
					// and otherwise 60000. For example, O = 5 gives BufferCopier.Y() + 5000.
					long deadline = BufferCopier.Y() + 60000;
					if (O > 0)
					{
						deadline = BufferCopier.Y() + O * 1000;
					}
					else if (vC() > 0)
					{
						deadline = BufferCopier.Y() + vC() * 1000;
					}
					// State 1 must be set before SendHandshake, which builds the Initial packet
					// only in states 1 and 2.
					cvl = 1;
					// The sender thread is started only when GL() is false; CloseConnection later
					// calls Af(false).
					if (!GL())
					{
						Af(true);
						StartSenderThread();
					}
					SendHandshake(null);
					// The Initial queued in L is sent by SenderLoop, not by this loop, which only
					// calls vO() until state 4 or the deadline and then raises error 201.
					while (!IsConnected() && BufferCopier.Y() < deadline)
					{
						vO();
					}
					if (!IsConnected())
					{
						throw new CryptoException(201, "Connection timeout");
					}
					LogInfo("Connected to the remote server successfully");
					break;
				}
				case 2:
				{
					// Requires state 4 and a known stream id. With cwl set, or vC() not positive,
					// the data is written once; otherwise SendStreamDataBlocking keeps going until
					// every byte is written.
					if (!IsConnected())
					{
						throw new CryptoException(1006, "Action impossible while not connected.");
					}
					QuicStream stream = y.x(cwg);
					if (stream == null)
					{
						throw new CryptoException(202, "invalid stream id");
					}
					if (cwl || vC() <= 0)
					{
						SendStreamDataDirect(stream, cwh, cwi, cwj, cwk);
					}
					else
					{
						SendStreamDataBlocking(stream, cwh, cwi, cwj, cwk);
					}
					break;
				}
				case 4:
				{
					// When stream.P() holds, the error code is set through stream.l and the stream
					// is scheduled; vO() is then called until y.x no longer finds the stream. In
					// every case y.P is called with the id afterwards.
					LogInfo("Close stream: " + cwg + ", Error: " + cwm);
					QuicStream stream = y.x(cwg);
					if (stream == null)
					{
						throw new CryptoException(202, "invalid stream id");
					}
					if (stream.P())
					{
						stream.l(cwm);
						ScheduleStream(stream);
						while (y.x(stream.i()) != null)
						{
							vO();
						}
					}
					y.P(stream.i());
					break;
				}
				case 1:
					LogInfo("Start to disconnect from the remote server");
					// Sends a close frame of type 29 with code 0, then waits out the close delay
					// inside CloseConnection.
					CloseConnection(sendClose: true, new CloseFrame(29, 0L, "", 0));
					LogInfo("Disconnect from the remote server successfully");
					break;
				}
			}
		}

		private void SendStreamDataBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
		{
			// sent grows by stream.q() after each write attempt. Error 135 from stream.Y makes the
			// method call vO() until stream.x() is true and then retry the remainder; any other
			// error propagates. For example, length 3000 with q() returning 1200, 1200 and 600
			// takes three writes. After that, the method calls vO() while stream.ER() holds.
			int sent = 0;
			while (true)
			{
				if (sent < length && !stream.B())
				{
					try
					{
						ScheduleStream(stream);
						stream.Y(data, offset + sent, length - sent, fin);
					}
					catch (CryptoException ex)
					{
						if (ex.H() != 135)
						{
							throw;
						}
						while (!stream.x())
						{
							vO();
						}
					}
					sent += stream.q();
				}
				else
				{
					if (!stream.ER())
					{
						break;
					}
					vO();
				}
			}
		}

		private void SendStreamDataDirect(QuicStream stream, byte[] data, int offset, int length, bool fin)
		{
			// The stream is scheduled before the write so that BuildAppPacket finds it in cvp.
			ScheduleStream(stream);
			stream.Y(data, offset, length, fin);
		}

		private void HandleRetryFailure(string message)
		{
		}

		private void CloseConnection(bool sendClose, CloseFrame closeFrame)
		{
			try
			{
				// wasConnected is read before StopSenderThread sets cvl to 0.
				bool wasConnected = IsConnected();
				StopSenderThread();
				if (sendClose)
				{
					SendPacket(CreateOneRttPacket(closeFrame));
					cvl = 5;
					// Waits three times the value cvi.S returns for the peer's MaxAckDelay (0
					// without peer parameters), capped at n*1000 when n is not negative. For
					// example, S returning 100 with n = 3 gives 300, which is under the 3000 cap.
					long delay = 3 * cvi.S(GetPeerParameters()?.MaxAckDelay ?? 0);
					if (n >= 0 && delay > n * 1000)
					{
						delay = n * 1000;
					}
					long deadline = delay + BufferCopier.Y();
					while (BufferCopier.Y() < deadline)
					{
						vO();
					}
				}
				else if (wasConnected)
				{
					// A close that arrives from the peer while connected is rethrown as a
					// CryptoException carrying the frame's code and text; the finally block still
					// runs.
					throw new CryptoException((int)closeFrame.X, closeFrame.fR());
				}
			}
			finally
			{
				try
				{
					// Teardown always runs: failures from y.D() and Af(false) are swallowed, then
					// the state becomes 7 and OnConnectionError receives the frame's code and
					// reason.
					y.D();
				}
				catch (Exception)
				{
				}
				try
				{
					Af(false);
				}
				catch (Exception)
				{
				}
				cvl = 7;
				OnConnectionError((int)closeFrame.X, StringUtil.bu(closeFrame.B));
			}
		}

		private void ProcessPacket(Packet packet)
		{
			if (vh() >= 2)
			{
				LogVerbose("<==" + packet.ToString());
			}
			if (packet is InitialPacket)
			{
				// Initial packets are dropped when they carry no frames or arrive after
				// DiscardKeys(0); otherwise initialPacket.E() is passed to cvg.SetNextKey.
				if (packet.W() == 0)
				{
					LogVerbose("Receive Initial packet without any frames, drop it");
					return;
				}
				if (B)
				{
					LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
					return;
				}
				InitialPacket initialPacket = (InitialPacket)packet;
				cvg.SetNextKey(initialPacket.E());
			}
			else if (packet is RetryPacket)
			{
				RetryPacket retryPacket = (RetryPacket)packet;
				// A retry is accepted only in state 1, so any later one fails the connection with
				// 1002.
				if (cvl != 1)
				{
					FailConnection(1002, "Ignore duplicated RETRY packet.");
					return;
				}
				byte[] retryData = retryPacket.c();
				byte[] integrityTag = retryPacket.D();
				byte[] key = cvg.GetNextKey();
				// The integrity tag is recomputed over the retry data with the original destination
				// connection id and compared with MemoryBuffer.hh; on mismatch nothing else in this method
				// runs.
				byte[] expectedTag = w.r(key, retryData);
				if (!MemoryBuffer.hh(integrityTag, expectedTag))
				{
					HandleRetryFailure("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
					return;
				}
				// After a verified retry, R is replaced with a fresh SpaceManager and cvu takes
				// retryPacket.E(), which BuildInitialPacket writes into each new Initial. The
				// state becomes 2, and SendHandshake queues a new Initial.
				cvg.SetNextKey(((PacketHeader)retryPacket).E());
				R = new SpaceManager(this);
				cvu = retryPacket.E();
				cvl = 2;
				SendHandshake(null);
				return;
			}
			else
			{
				if (packet is HandshakePacket)
				{
					// Handshake packets are dropped after DiscardKeys(1); otherwise the state
					// becomes 3, which makes SendHandshake build Handshake packets.
					if (C)
					{
						LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
						return;
					}
					cvl = 3;
				}
				else if (!(packet is OneRttPacket) && packet is VersionNegotiationPacket)
				{
					// Version negotiation ends processing here with error 1999, before any frame
					// or ack bookkeeping.
					FailConnection(0, "Version negotiate is not supported, drop the connect");
					throw new CryptoException(1999, "Unsupported QUIC version");
				}
			}
			// Frames are dispatched on frame.c(); types 0 and 1 are skipped.
			DirEntryList frames = packet.N();
			for (int i = 0; i < frames.Count; i++)
			{
				Frame frame = (Frame)frames[i];
				switch (frame.c())
				{
				case 0:
				case 1:
					break;
				case 2:
					// An ack received in a packet whose fR() is 1 sets T, which lets CanSendData
					// return true on the server side before e is set.
					if (packet.fR() == 1)
					{
						T = true;
					}
					R.E(packet.fR(), (AckFrame)frame, BufferCopier.Y());
					break;
				case 3:
					FailConnection(1999, "Receive unsupported frame: ACK_ECN");
					break;
				case 4:
				{
					ResetStreamFrame resetFrame = (ResetStreamFrame)frame;
					// A RESET_STREAM for an unknown id fails the connection but only breaks out of
					// this frame; the following frames are still processed.
					QuicStream stream = y.x(resetFrame.V);
					if (stream == null)
					{
						FailConnection(1001, "Received a RESET_STREAM for an unknow stream: " + resetFrame.V);
						break;
					}
					stream.W(resetFrame);
					break;
				}
				case 5:
				{
					StopSendingFrame stopFrame = (StopSendingFrame)frame;
					// R.W is queried before the stream lookup, but its packets are reported
					// through OnPacketsAcked only when the stream exists. The stream is then
					// removed from h and from the first matching entry in cvp.
					DirEntryList ackedPackets = R.W(stopFrame.N);
					QuicStream stream = y.x(stopFrame.N);
					if (stream == null)
					{
						FailConnection(1001, "Received a STOP_SENDING for an unknow stream: " + stopFrame.N);
						break;
					}
					OnPacketsAcked(ackedPackets);
					stream.B(stopFrame);
					h.Remove(stream.i());
					for (int j = 0; j < cvp.Count; j++)
					{
						if (((QuicStream)cvp[j]).i() == stream.i())
						{
							cvp.RemoveAt(j);
							break;
						}
					}
					break;
				}
				case 6:
				{
					CryptoFrame cryptoFrame = (CryptoFrame)frame;
					if (packet is InitialPacket || packet is HandshakePacket)
					{
						// CRYPTO data from Initial packets goes to reassembler I, and from
						// Handshake packets to cwd. A result of -1 or 1 only logs. Anything else
						// passes the assembled bytes to w.P, then triggers OnKeyAvailable(1) when
						// I.c() equals their length, or ApplyPeerParameters for Handshake data.
						CryptoReassembler reassembler = ((!(packet is InitialPacket)) ? cwd : I);
						int result = reassembler.E(cryptoFrame.d, cryptoFrame.n);
						if (result == -1)
						{
							LogVerbose("Duplicated Crypto frame: " + cryptoFrame.ToString());
						}
						else if (result == 1)
						{
							LogVerbose("Out of order Crypto frame: " + cryptoFrame.ToString());
						}
						else
						{
							byte[] cryptoData = reassembler.E();
							w.P(cryptoData);
							if (packet is InitialPacket && I.c() == cryptoData.Length)
							{
								OnKeyAvailable(1);
							}
							if (packet is HandshakePacket)
							{
								ApplyPeerParameters();
							}
						}
					}
					if (packet is ZeroRttPacket)
					{
						OnProtocolError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
					}
					break;
				}
				case 7:
				{
					// NEW_TOKEN is only logged when IsServerSide is true and reported as a
					// protocol error otherwise.
					if (IsServerSide())
					{
						LogVerbose("Receive NEW_TOKEN frame, ignore it");
					}
					else
					{
						OnProtocolError(1001, "Ignore NEW_TOKEN frame sent by the client.");
					}
					break;
				}
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				{
					StreamFrame streamFrame = (StreamFrame)frame;
					QuicStream stream = y.x(streamFrame.I);
					if (stream == null)
					{
						// Data for a stream that was already closed is dropped; later frames in
						// the same packet and the ack bookkeeping at the end still run.
						if (y.t(streamFrame.I))
						{
							LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.I + ", ignore it");
							break;
						}
						LogVerbose("Open stream: " + streamFrame.I);
						stream = y.Y(streamFrame.I);
						if (stream == null)
						{
							LogVerbose("Cannot create the stream for '" + streamFrame.I + "'");
							break;
						}
					}
					// OnStreamOpened fires when streamFrame.j() is false or cxb is 0.
					if (!streamFrame.j() || streamFrame.cxb == 0)
					{
						OnStreamOpened(streamFrame.I);
					}
					// A non-empty payload goes through stream.q, and any non-null result is
					// delivered whole to OnStreamData. The stream's u().vT then receives the
					// payload length, whether or not anything was delivered.
					if (streamFrame.x.Length > 0)
					{
						byte[] received = stream.q(streamFrame);
						if (received != null)
						{
							OnStreamData(streamFrame.I, received, 0, received.Length);
						}
						stream.u().vT(streamFrame.x.Length);
					}
					// The stream is closed and released in y when the frame's S() holds and
					// stream.D() is 3.
					if (streamFrame.S() && stream.D() == 3)
					{
						OnStreamClosed(streamFrame.I);
						y.P(streamFrame.I);
					}
					break;
				}
				case 16:
				{
					DataBlockedFrame dataBlocked = (DataBlockedFrame)frame;
					// Type 16 passes the frame's V value to cvk.q, the same call
					// ApplyPeerParameters makes with the peer's InitialMaxData.
					cvk.q(dataBlocked.V);
					break;
				}
				case 17:
				{
					MaxStreamDataFrame maxStreamData = (MaxStreamDataFrame)frame;
					QuicStream stream = y.x(maxStreamData.w);
					if (stream == null)
					{
						FailConnection(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamData.w);
						break;
					}
					// MAX_STREAM_DATA passes the frame's G value to the stream's u().q.
					stream.u().q(maxStreamData.G);
					break;
				}
				case 18:
				{
					MaxStreamsFrame maxStreams = (MaxStreamsFrame)frame;
					// Types 18 and 19 raise a limit only when L exceeds y.M() or y.S()
					// respectively; equal or lower values are logged and ignored, so these limits
					// never shrink here.
					if (maxStreams.L > y.M())
					{
						y.k(maxStreams.L);
					}
					else
					{
						LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
					}
					break;
				}
				case 19:
				{
					MaxStreamsFrame maxStreams = (MaxStreamsFrame)frame;
					if (maxStreams.L > y.S())
					{
						y.c(maxStreams.L);
					}
					else
					{
						LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
					}
					break;
				}
				case 20:
				{
					// When cvk.j() holds, a connection-level update is queued through
					// SendFlowControlUpdate.
					if (cvk.j())
					{
						SendFlowControlUpdate(forStream: false, -1L);
					}
					else
					{
						LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
					}
					break;
				}
				case 21:
				{
					StreamDataBlockedFrame streamBlocked = (StreamDataBlockedFrame)frame;
					QuicStream stream = y.x(streamBlocked.C);
					if (stream == null)
					{
						FailConnection(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + streamBlocked.C);
						break;
					}
					// When the stream's u().x() holds, a MaxStreamDataFrame is queued for it;
					// otherwise the frame is only logged.
					if (stream.u().x())
					{
						SendFlowControlUpdate(forStream: true, streamBlocked.C);
						break;
					}
					LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + streamBlocked.C + ", but the receive window is large enough, ignore it");
					break;
				}
				case 22:
				case 23:
					OnProtocolError(1999, "Received STREAMS_BLOCKED frame");
					break;
				case 24:
				{
					NewConnectionIdFrame newConnectionId = (NewConnectionIdFrame)frame;
					// The frame's Y and s values are stored as a pending key in cvg.
					cvg.AddPendingKey(newConnectionId.Y, newConnectionId.s);
					break;
				}
				case 25:
					FailConnection(1999, "Receive unsupported frame: RETIRE_CONN_ID");
					break;
				case 26:
					FailConnection(1999, "Receive unsupported frame: PATH_CHALLENGE");
					break;
				case 27:
					FailConnection(1999, "Receive unsupported frame: PATH_RESPONSE");
					break;
				case 28:
				case 29:
				{
					CloseFrame closeFrame = (CloseFrame)frame;
					// When connected, CloseConnection rethrows the peer's close, so the rest of
					// the frames and the ack bookkeeping below are skipped.
					CloseConnection(sendClose: false, closeFrame);
					break;
				}
				case 30:
				{
					if (IsServerSide())
					{
						// On the server side, HANDSHAKE_DONE completes the handshake and is the
						// only place where the state becomes 4; OnConnectionClosed then reports
						// code 0 with "OK".
						CompleteHandshake();
						cvl = 4;
						OnConnectionClosed(0, "OK");
					}
					else
					{
						OnProtocolError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
					}
					break;
				}
				}
			}
			// Every fully processed packet is passed to cvh.H. When an idle timeout is in force,
			// cvt and cvs restart from the current reading, so the next sent packet whose r() is
			// true moves cvt again and zeroes cvs.
			cvh.H(packet);
			if (cvr > 0)
			{
				cvt = BufferCopier.Y();
				cvs = cvt;
			}
		}

		public void FailConnection(int errorCode, string message)
		{
			// FailConnection itself neither closes nor throws; callers break or return after it.
			OnProtocolError(errorCode, message);
			LogInfo("ERROR: " + message);
		}

		/// <summary>
		/// Levels nest: a vh() of 3 shows DEBUG, VERB and INFO; 2 shows VERB and INFO; 1 shows INFO
		/// only.
		/// </summary>
		public void LogDebug(string message)
		{
			if (vh() >= 3)
			{
				WriteLog(3, message, "DEBUG");
			}
		}

		public void LogVerbose(string message)
		{
			if (vh() >= 2)
			{
				WriteLog(2, message, "VERB");
			}
		}

		public void LogInfo(string message)
		{
			if (vh() >= 1)
			{
				WriteLog(1, message, "INFO");
			}
		}

		/// <summary>
		/// Each category logs only when duz is at least 3 and its own flag, set through the
		/// matching Log* setting, is on.
		/// </summary>
		public bool ShouldLogCongestion()
		{
			return duz >= 3 && cvy;
		}

		public bool ShouldLogFlow()
		{
			return duz >= 3 && cvz;
		}

		public bool ShouldLogRtt()
		{
			return duz >= 3 && cwa;
		}

		public bool ShouldLogLoss()
		{
			return duz >= 3 && v;
		}

		public bool ShouldLogPackets()
		{
			return duz >= 3 && m;
		}

		private void StartSenderThread()
		{
			// The thread's IsBackground value is taken from X.
			cvm = new System.Threading.Thread(SenderLoop);
			cvm.IsBackground = X;
			cvm.Name = "QUIC-Sender-Thread";
			cvm.Start();
		}

		private void StopSenderThread()
		{
			// Setting cvl to 0 ends SenderLoop after its current pass. The method then calls vO()
			// under gwt until SenderLoop clears cvm on exit.
			cvl = 0;
			lock (gwt)
			{
				while (cvm != null)
				{
					vO();
				}
			}
		}

		private void SenderLoop()
		{
			// Each pass queues flow-control and ack frames and fires the loss timer if due, then
			// sends according to cvn. In mode 0 it tries Initial, then Handshake, then application
			// data once e is set (or a lone pending ack before that), and the || stops at the
			// first space that sent. Modes 1 to 3, set by ScheduleSend, force one space and are
			// reset to 0 afterwards.
			while (cvl != 0)
			{
				lock (gwt)
				{
					QueueFlowControlFrames();
					QueueAckFrames();
					CheckLossTimer();
					bool sent = false;
					switch (cvn)
					{
					case 0:
						sent = SendForSpace(0, force: false);
						sent = sent || SendForSpace(1, force: false);
						if (e)
						{
							sent = sent || SendForSpace(2, force: false);
						}
						else
						{
							sent = sent || SendPendingAck();
						}
						break;
					case 1:
						sent = SendForSpace(0, force: true);
						break;
					case 2:
						sent = SendForSpace(1, force: true);
						break;
					case 3:
						sent = SendForSpace(2, force: true);
						break;
					}
					cvn = 0;
					// With KeepAlive on, an idle pass within 1000 of cvr + cvt forces an
					// application packet or probe. For example, cvr 30000, cvt 1000 and a reading
					// of 30500 leave 500, so a packet is sent.
					if (!sent && cvr > 0L && cvt > 0 && cvx)
					{
						long remaining = cvr + cvt - BufferCopier.Y();
						if (remaining > 0L && remaining < 1000)
						{
							sent = SendForSpace(2, force: true);
						}
					}
					if (!sent)
					{
						// The thread sleeps through ArrayHelper.H on gwt only when nothing was
						// sent and GetSleepTime is positive.
						int sleepTime = GetSleepTime();
						if (sleepTime > 0)
						{
							ArrayHelper.H(gwt, sleepTime);
						}
					}
				}
			}
			LogDebug("Sender thread exited.");
			// cvm is cleared last; StopSenderThread waits on it.
			cvm = null;
		}

		/// <summary>
		/// Before handshake confirmation the loop never sleeps. Afterwards it waits at most 20 ms,
		/// less when the ack manager's alarm is due sooner. Example: an alarm 7 ms ahead gives 7.
		/// </summary>
		private int GetSleepTime()
		{
			if (!e)
			{
				return 0;
			}
			long alarmTime = cvh.H();
			if (alarmTime == 0)
			{
				return 20;
			}
			// An alarm already past gives a value of 0 or less, which SenderLoop treats as no
			// sleep.
			return System.Math.Min(20, (int)(alarmTime - BufferCopier.Y()));
		}

		private bool SendForSpace(int space, bool force)
		{
			// Spaces 0 and 1 send from queue L, and space 2 builds an application packet. When
			// nothing goes out and force is set, a PING probe is sent instead, so forced calls
			// always return true.
			bool sent = false;
			if (space == 0 || space == 1)
			{
				sent = SendHandshakePacket(space, force);
			}
			else if (space == 2)
			{
				sent = SendAppPacket();
			}
			if (sent)
			{
				return true;
			}
			if (!force)
			{
				return false;
			}
			SendProbe(space);
			return true;
		}

		private bool SendPendingAck()
		{
			AckFrame ackFrame = null;
			// Takes the last AckFrame in cvq, scanning from the end, and sends it in a 1-RTT
			// packet; other frames queued in cvq stay.
			for (int index = cvq.Count - 1; index >= 0; index--)
			{
				Frame frame = (Frame)cvq[index];
				if (frame is AckFrame)
				{
					ackFrame = (AckFrame)frame;
					cvq.RemoveAt(index);
					break;
				}
			}
			if (ackFrame == null)
			{
				return false;
			}
			Packet packet = CreateOneRttPacket(ackFrame);
			SendPacket(packet);
			return true;
		}

		private bool SendHandshakePacket(int space, bool force)
		{
			// Sends the first packet queued in L for the space. When none is queued and force is
			// set, it takes R.l(space)'s packet, removes that packet's last AckFrame and rebuilds
			// it with a new packet number. The rebuilt packet is appended to L, so index L.Count
			// points to it.
			int index = FindPacketIndex(L, space);
			if (index < 0)
			{
				if (!force)
				{
					return false;
				}
				SentPacket sentPacket = R.l(space);
				if (sentPacket == null)
				{
					return false;
				}
				index = L.Count;
				DirEntryList frames = sentPacket.P().N();
				for (int i = frames.Count - 1; i >= 0; i--)
				{
					if (frames[i] is AckFrame)
					{
						frames.RemoveAt(i);
						break;
					}
				}
				Packet resent = ((space != 0) ? ((Packet)BuildHandshakePacket(frames)) : ((Packet)BuildInitialPacket(frames)));
				if (ShouldLogLoss())
				{
					LogDebug("PTO timeout during handshake, resent an unacked packet: " + sentPacket.P().ToString());
				}
				L.Add(resent);
			}
			Packet packet = (Packet)L[index];
			L.RemoveAt(index);
			SendPacket(packet);
			return true;
		}

		private bool SendAppPacket()
		{
			OneRttPacket packet = BuildAppPacket();
			if (packet == null)
			{
				return false;
			}
			SendPacket(packet);
			return true;
		}

		private OneRttPacket BuildAppPacket()
		{
			// The packet is capped at 1200 bytes, or at cvj.V() when that is smaller; with no
			// window left, only a single AckFrame may go. For example, a window of 500 caps
			// maxSize at 500.
			int maxSize = 1200;
			int size = 0;
			DirEntryList frames = new DirEntryList();
			bool ackOnly = false;
			long window = cvj.V();
			if (window <= 0)
			{
				ackOnly = true;
			}
			else if (window < maxSize)
			{
				maxSize = (int)window;
			}
			// Queued frames are taken from the end of cvq, and the first one that does not fit
			// stops the scan.
			for (int i = cvq.Count - 1; i >= 0; i--)
			{
				Frame frame = (Frame)cvq[i];
				if (!ackOnly || frame is AckFrame)
				{
					int frameSize = frame.E();
					if (size + frameSize > maxSize)
					{
						break;
					}
					frames.Add(frame);
					size += frameSize;
					cvq.RemoveAt(i);
					if (ackOnly)
					{
						break;
					}
				}
			}
			// Stream data is added only while cvk.fv() is positive and at least 128 bytes remain.
			// Streams whose u().fv() is 0 are skipped, and the loop ends when no scheduled stream
			// has any left.
			if (cvk.fv() > 0 && !ackOnly && cvp.Count > 0)
			{
				while (cvp.Count > 0)
				{
					if (size + 128 > maxSize)
					{
						break;
					}
					int streamIndex = 0;
					QuicStream stream = (QuicStream)cvp[streamIndex];
					if (stream.u().fv() == 0L)
					{
						while (stream.u().fv() == 0L)
						{
							streamIndex++;
							if (streamIndex >= cvp.Count)
							{
								break;
							}
							stream = (QuicStream)cvp[streamIndex];
						}
						if (streamIndex >= cvp.Count)
						{
							break;
						}
					}
					// The chosen stream is removed and asked for a frame of up to the remaining
					// space. When it yields none and stream.B() holds, its closing frames are
					// appended and the stream is closed and released in y.
					cvp.RemoveAt(streamIndex);
					int available = maxSize - size;
					StreamFrame streamFrame = stream.N(available);
					if (streamFrame != null)
					{
						frames.Add(streamFrame);
						size += streamFrame.E();
					}
					else if (stream.B())
					{
						DirEntryList closeFrames = stream.M();
						for (int j = 0; j < closeFrames.Count; j++)
						{
							Frame closeFrame = (Frame)closeFrames[j];
							frames.Add(closeFrame);
							size += closeFrame.E();
						}
						OnStreamClosed(stream.i());
						y.P(stream.i());
					}
					// A stream goes back to the tail of cvp when it still has data (E true and B
					// false), or when B is set but it just produced a frame. Otherwise its id
					// leaves h, so ScheduleStream can queue it again later.
					if ((!stream.B() && stream.E()) || (stream.B() && streamFrame != null))
					{
						cvp.Add(stream);
					}
					else
					{
						h.Remove(stream.i());
					}
				}
			}
			if (frames.Count == 0)
			{
				return null;
			}
			return BuildOneRttPacket(frames);
		}

		private void SendProbe(int space)
		{
			// A PING plus padding: 1199 for Initial and 3 for the other spaces.
			DirEntryList frames = new DirEntryList();
			frames.Add(new PingFrame());
			Packet packet = null;
			switch (space)
			{
			case 0:
				frames.Add(new PaddingFrame(1199));
				packet = BuildInitialPacket(frames);
				break;
			case 1:
				frames.Add(new PaddingFrame(3));
				packet = BuildHandshakePacket(frames);
				break;
			case 2:
				frames.Add(new PaddingFrame(3));
				packet = BuildOneRttPacket(frames);
				break;
			}
			SendPacket(packet);
		}

		private void QueueFlowControlFrames()
		{
			// When cvk.P() holds, a MaxDataFrame carrying cvk.x() is queued. Each scheduled stream
			// whose u().P() holds queues a StreamDataBlockedFrame with its x() value.
			if (cvk.P())
			{
				EnqueueFrame(new MaxDataFrame(cvk.x()));
			}
			for (int i = 0; i < cvp.Count; i++)
			{
				QuicStream stream = (QuicStream)cvp[i];
				if (stream.u().P())
				{
					EnqueueFrame(new StreamDataBlockedFrame(stream.i(), ((StreamFlowControl)stream.u()).x()));
				}
			}
		}

		private void QueueAckFrames()
		{
			// Before e is set, acks for spaces 0 and 1 are wrapped in their own packets in L, with
			// the Initial padded to 1200. The application ack is queued in cvq for the next 1-RTT
			// packet.
			if (!e)
			{
				AckFrame initialAck = cvh.Y(0, true);
				if (initialAck != null)
				{
					L.Add(CreateInitialPacket(initialAck));
				}
				AckFrame handshakeAck = cvh.Y(1, true);
				if (handshakeAck != null)
				{
					L.Add(CreateHandshakePacket(handshakeAck));
				}
			}
			AckFrame appAck = cvh.Y(2, true);
			if (appAck != null)
			{
				EnqueueFrame(appAck);
			}
		}

		private void CheckLossTimer()
		{
			// R.fR() runs once the reading passes R.U; a U of 0 or less disables the check.
			long lossTime = R.U;
			if (lossTime > 0 && BufferCopier.Y() > lossTime)
			{
				R.fR();
			}
		}

		public void SendHandshake(byte[] cryptoData)
		{
			Packet packet = null;
			// In states 1 and 2, the CRYPTO frame holds w.t(cvf), any Initial ack is added, and
			// padding brings the frames to 1200. For example, a 300-byte hello with a 20-byte ack
			// pads 880. The Initial is passed to w.x and queued in L. State 3 uses cryptoData and,
			// on the server side, discards the Initial keys. State 4 sends a frameless 1-RTT
			// packet at once.
			switch (cvl)
			{
			case 1:
			case 2:
			{
				DirEntryList frames = new DirEntryList();
				cvf.InitialSourceConnectionId = cvg.GetCurrentKey();
				LogVerbose("Transport Parameter: " + cvf.ToString());
				byte[] clientHello = w.t(cvf);
				CryptoFrame cryptoFrame = new CryptoFrame(0L, clientHello);
				frames.Add(cryptoFrame);
				AckFrame ackFrame = cvh.Y(0, true);
				if (ackFrame != null)
				{
					frames.Add(ackFrame);
				}
				frames.Add(new PaddingFrame(1200 - clientHello.Length - ((ackFrame != null) ? ackFrame.E() : 0)));
				InitialPacket initialPacket = BuildInitialPacket(frames);
				w.x(initialPacket.c());
				L.Add(initialPacket);
				break;
			}
			case 3:
			{
				DirEntryList frames = new DirEntryList();
				CryptoFrame cryptoFrame = new CryptoFrame(0L, cryptoData);
				frames.Add(cryptoFrame);
				AckFrame ackFrame = cvh.Y(1, true);
				if (ackFrame != null)
				{
					frames.Add(ackFrame);
				}
				frames.Add(new PaddingFrame(1200 - cryptoData.Length - ((ackFrame != null) ? ackFrame.E() : 0)));
				HandshakePacket handshakePacket = BuildHandshakePacket(frames);
				L.Add(handshakePacket);
				if (IsServerSide())
				{
					DiscardKeys(0);
				}
				break;
			}
			case 4:
			{
				OneRttPacket oneRttPacket = new OneRttPacket();
				oneRttPacket.E(cvg.GetNextKey());
				oneRttPacket.V(R.j++);
				oneRttPacket.E(cvg.GetNextKey());
				packet = oneRttPacket;
				SendPacket(packet);
				break;
			}
			}
		}

		private void SendPacket(Packet packet)
		{
			try
			{
				// cwc is reset through AL, the packet is written into it with w, and the packet is
				// registered with R.S. With a sender, cwc.q() goes to cvd.r with xy() and xj().
				// Without one, the method waits on vO() while cvo is false and writes through a().
				// Error 135 clears cvo and retries once OnReady sets it again.
				cwc.AL();
				packet.yd(cwc, w);
				R.S(packet);
				if (vh() >= 2)
				{
					LogVerbose("==>" + packet.ToString());
				}
				if (cvd != null)
				{
					byte[] datagram = cwc.q();
					cvd.r(datagram, xy(), xj());
				}
				else
				{
					while (true)
					{
						try
						{
							while (!cvo)
							{
								vO();
							}
							a(cwc.a(), 0, cwc.j());
						}
						catch (CryptoException ex)
						{
							if (ex.H() != 135)
							{
								throw ex;
							}
							cvo = false;
							continue;
						}
						break;
					}
				}
				// Only the first send whose r() is true after a receive refreshes cvt, because cvs
				// is zeroed here.
				if (cvs > 0L && packet.r())
				{
					cvt = BufferCopier.Y();
					cvs = 0L;
				}
			}
			catch (Exception)
			{
				// Any failure is reported as 508 and not rethrown.
				OnProtocolError(508, "Failed to send packet.");
			}
		}

		private int FindPacketIndex(DirEntryList packets, int space)
		{
			// Returns the first index whose packet matches the space: InitialPacket for 0,
			// HandshakePacket for 1, OneRttPacket for 2. Any other space matches index 0, and -1
			// means an empty list or no match.
			if (packets == null || packets.Count == 0)
			{
				return -1;
			}
			int index = 0;
			for (; index < packets.Count; index++)
			{
				Packet packet = (Packet)packets[index];
				if (space == 0)
				{
					if (packet is InitialPacket)
					{
						break;
					}
				}
				else if (space == 1)
				{
					if (packet is HandshakePacket)
					{
						break;
					}
				}
				else if (space != 2 || packet is OneRttPacket)
				{
					break;
				}
			}
			if (index < packets.Count)
			{
				return index;
			}
			return -1;
		}

		private InitialPacket CreateInitialPacket(Frame frame)
		{
			// The padding is 1200 minus the frame's E() size.
			DirEntryList frames = new DirEntryList();
			frames.Add(frame);
			frames.Add(new PaddingFrame(1200 - frame.E()));
			return BuildInitialPacket(frames);
		}

		private InitialPacket BuildInitialPacket(DirEntryList frames)
		{
			// Each build takes the next Initial number from R.y; Handshake uses R.r and 1-RTT uses
			// R.j, so every space numbers its packets separately.
			InitialPacket initialPacket = new InitialPacket();
			initialPacket.c(cve);
			((PacketHeader)initialPacket).E(cvg.GetCurrentKey());
			initialPacket.D(cvg.GetNextKey());
			initialPacket.V(R.y++);
			initialPacket.E(cvu);
			for (int i = 0; i < frames.Count; i++)
			{
				Frame frame = (Frame)frames[i];
				initialPacket.M(frame);
			}
			return initialPacket;
		}

		private HandshakePacket CreateHandshakePacket(Frame frame)
		{
			DirEntryList frames = new DirEntryList();
			frames.Add(frame);
			return BuildHandshakePacket(frames);
		}

		private HandshakePacket BuildHandshakePacket(DirEntryList frames)
		{
			HandshakePacket handshakePacket = new HandshakePacket();
			handshakePacket.c(cve);
			handshakePacket.E(cvg.GetCurrentKey());
			handshakePacket.D(cvg.GetNextKey());
			handshakePacket.V(R.r++);
			handshakePacket.E(cvg.GetCurrentKey());
			handshakePacket.D(cvg.GetNextKey());
			for (int i = 0; i < frames.Count; i++)
			{
				Frame frame = (Frame)frames[i];
				handshakePacket.M(frame);
			}
			return handshakePacket;
		}

		private OneRttPacket CreateOneRttPacket(Frame frame)
		{
			DirEntryList frames = new DirEntryList();
			frames.Add(frame);
			return BuildOneRttPacket(frames);
		}

		private OneRttPacket BuildOneRttPacket(DirEntryList frames)
		{
			// Any pending application ack is appended to the caller's list, which this changes,
			// before the frames are copied into the packet.
			AckFrame ackFrame = cvh.Y(2, true);
			if (ackFrame != null)
			{
				frames.Add(ackFrame);
			}
			OneRttPacket oneRttPacket = new OneRttPacket();
			oneRttPacket.E(cvg.GetNextKey());
			oneRttPacket.V(R.j++);
			oneRttPacket.E(cvg.GetNextKey());
			for (int i = 0; i < frames.Count; i++)
			{
				oneRttPacket.M((Frame)frames[i]);
			}
			return oneRttPacket;
		}

		public bool CanSendData()
		{
			// The server side may send once e or T is set; the client side always may.
			if (IsServerSide())
			{
				return e || T;
			}
			return true;
		}

		public bool IsHandshakeConfirmed()
		{
			return e;
		}

		public bool IsReady()
		{
			return cvo;
		}

		public CryptoHandler GetCrypto()
		{
			return w;
		}

		public CongestionController GetCongestion()
		{
			return cvi;
		}

		public ReceiveWindow GetReceiveWindow()
		{
			return cvk;
		}

		public TransportParameters GetPeerParameters()
		{
			return b;
		}

		public long GetAvailableSendBytes()
		{
			// Zero while cvo is false; otherwise the smaller of cvj.V() and cvk.fv().
			if (!IsReady())
			{
				return 0L;
			}
			return System.Math.Min(cvj.V(), cvk.fv());
		}

		public void NotifyPacketSent(SentPacket sentPacket)
		{
			cvj.H(sentPacket.d);
		}

		public void OnPacketsAcked(DirEntryList sentPackets)
		{
			// cvj receives the whole list first. For 1-RTT packets, each StreamFrame then goes to
			// its stream's k and each AckFrame to cvh.l with the packet's fR(); Initial and
			// Handshake packets affect only cvj.
			cvj.g(sentPackets);
			for (int i = 0; i < sentPackets.Count; i++)
			{
				Packet packet = ((SentPacket)sentPackets[i]).P();
				if (packet is OneRttPacket)
				{
					DirEntryList frames = packet.N();
					for (int j = 0; j < frames.Count; j++)
					{
						Frame frame = (Frame)frames[j];
						if (frame is StreamFrame)
						{
							StreamFrame streamFrame = (StreamFrame)frame;
							QuicStream stream = y.x(streamFrame.I);
							if (stream != null)
							{
								stream.k(streamFrame);
							}
							else
							{
								LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
							}
						}
						else if (frame is AckFrame)
						{
							cvh.l(packet.fR(), (AckFrame)frame);
						}
					}
				}
			}
		}

		public void OnPacketsLost(DirEntryList sentPackets)
		{
			// Lost Initial and Handshake packets are renumbered from their space counter and
			// requeued whole in L. For example, a lost Initial numbered 4 with R.y at 9 goes out
			// again as 9. 1-RTT packets are split: stream frames return to their stream through r
			// and it is rescheduled, and other frames go back into cvq.
			cvj.q(sentPackets);
			for (int i = 0; i < sentPackets.Count; i++)
			{
				Packet packet = ((SentPacket)sentPackets[i]).P();
				long oldPacketNumber = packet.B();
				if (packet is InitialPacket)
				{
					packet.V(R.y++);
					L.Add(packet);
					LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.B() + ")");
				}
				else if (packet is HandshakePacket)
				{
					packet.V(R.r++);
					L.Add(packet);
					LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.B() + ")");
				}
				else if (packet is OneRttPacket)
				{
					DirEntryList frames = packet.N();
					for (int j = 0; j < frames.Count; j++)
					{
						Frame frame = (Frame)frames[j];
						if (frame is StreamFrame)
						{
							StreamFrame streamFrame = (StreamFrame)frame;
							QuicStream stream = y.x(streamFrame.I);
							if (stream == null) continue;
							stream.r(streamFrame);
							ScheduleStream(stream);
						}
						else
						{
							cvq.Add(frame);
						}
					}
				}
				else
				{
					FailConnection(-1, "Unhandled loss packet for: " + packet.q());
				}
			}
		}

		public void ScheduleSend(int space, bool isPtoTimeout)
		{
			lock (gwt)
			{
				// Sets cvn to 1, 2 or 3 for spaces 0, 1 and 2, so the next SenderLoop pass forces
				// that space. A non-PTO request for space 2 only fails the connection and leaves
				// cvn unchanged.
				if (!isPtoTimeout && space == 2)
				{
					FailConnection(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
				}
				else
				{
					switch (space)
					{
					case 0:
						cvn = 1;
						break;
					case 1:
						cvn = 2;
						break;
					case 2:
						cvn = 3;
						break;
					}
				}
			}
		}

		public void OnIdle()
		{
		}

		public void DiscardKeys(int space)
		{
			// The packets R.x returns for the space go to cvj.a, and queued packets of that space
			// are removed from L. Setting B or C makes ProcessPacket drop later Initial or
			// Handshake packets.
			DirEntryList discarded = R.x(space);
			cvj.a(discarded);
			for (int i = L.Count - 1; i >= 0; i--)
			{
				if (((Packet)L[i]).fR() == space)
				{
					L.RemoveAt(i);
				}
			}
			if (space == 0)
			{
				B = true;
				LogVerbose("Discard Initial Key");
			}
			else if (space == 1)
			{
				C = true;
				LogVerbose("Discard Handshake Key");
			}
		}

		public bool CanResumeZeroRtt()
		{
			return false;
		}

		public void SendFlowControlUpdate(bool forStream, long streamId)
		{
			// Connection-level updates queue a DataBlockedFrame with cvk.fA(); stream updates
			// queue a MaxStreamDataFrame with that stream's u().fA().
			if (!forStream)
			{
				EnqueueFrame(new DataBlockedFrame(cvk.fA()));
				return;
			}
			QuicStream stream = y.x(streamId);
			EnqueueFrame(new MaxStreamDataFrame(streamId, stream.u().fA()));
		}

		public void ApplyPeerParameters()
		{
			// Runs when Handshake CRYPTO data is delivered. The peer's parameters from w.rO() are
			// stored in b, which feeds GetPeerParameters and the close delay. For example, a local
			// idle timeout of 30000 and a peer value of 10000 give cvr 10000.
			b = w.rO();
			LogVerbose("Transport Parameter (Peer): " + b.ToString());
			cvk.q(b.InitialMaxData);
			// The idle timeout is the smaller of the two sides' values, and 0 (disabled) when both
			// are 0. If only one side sets it, that side's value is used.
			cvr = (b.MaxIdleTimeout == 0 || (cvf.MaxIdleTimeout != 0 && cvf.MaxIdleTimeout < b.MaxIdleTimeout)) ? cvf.MaxIdleTimeout : b.MaxIdleTimeout;
			// Local stream limits come from cvf through y.E and y.M; the peer's come from b
			// through y.k and y.c, the same calls MAX_STREAMS frames make.
			y.E(cvf.InitialMaxStreamsBidi);
			y.M(cvf.InitialMaxStreamsUni);
			y.k(b.InitialMaxStreamsBidi);
			y.c(b.InitialMaxStreamsUni);
		}

		public void OnHandshakeConfirmed()
		{
			// Replays queued application packets first. Only the client side completes the
			// handshake here; the server side does so on HANDSHAKE_DONE.
			OnKeyAvailable(2);
			if (!IsServerSide())
			{
				CompleteHandshake();
			}
		}

		public void CompleteHandshake()
		{
			// Setting e switches SenderLoop to application sending and lets it sleep. Both
			// reassemblers are cleared and the Handshake keys discarded.
			e = true;
			I.D();
			cwd.D();
			DiscardKeys(1);
		}

		public void EnqueueFrame(Frame frame)
		{
			cvq.Add(frame);
		}

		public void OnKeyAvailable(int keyType)
		{
			switch (keyType)
			{
			case 1:
			{
				LogDebug("Handshake key is available");
				// Each queued datagram is fed back through ReceivePacket, then P() is called. A
				// failure is reported and the rest still run, and the queue is cleared afterwards.
				if (cwe.Count <= 0)
				{
					break;
				}
				LogDebug("Pending Handshake packets count: " + cwe.Count + ", try to decrypt them");
				for (int i = 0; i < cwe.Count; i++)
				{
					try
					{
						ReceivePacket((byte[])cwe[i], xD(), xB());
						P();
					}
					catch (Exception ex)
					{
						FailConnection(CryptoException.g(ex), "Failed to parse the queued handshake packet: " + CryptoException.H(ex));
					}
				}
				cwe.Clear();
				break;
			}
			case 2:
			{
				LogDebug("App key is available");
				if (cwf.Count <= 0)
				{
					break;
				}
				LogDebug("Pending App packets count: " + cwf.Count + ", try to decrypt them");
				for (int i = 0; i < cwf.Count; i++)
				{
					try
					{
						ReceivePacket((byte[])cwf[i], xD(), xB());
						P();
					}
					catch (Exception ex2)
					{
						FailConnection(CryptoException.g(ex2), "Failed to parse the queued App packet: " + CryptoException.H(ex2));
					}
				}
				cwf.Clear();
				break;
			}
			}
		}

		private void ScheduleStream(QuicStream stream)
		{
			// h holds the ids of streams already in cvp, so a stream is queued at most once until
			// BuildAppPacket or a STOP_SENDING removes its id.
			if (ArrayHelper.i(h, stream.i()) == null)
			{
				ArrayHelper.S(h, stream.i(), stream.i());
				cvp.Add(stream);
			}
		}

		private void InitializeState()
		{
			// An existing CryptoHandler is reused through rP(). All other per-connection objects
			// are rebuilt, while the setting fields cvf, cvv, U, O, n and the flags keep their
			// values.
			if (w == null)
			{
				w = new CryptoHandler(this);
			}
			else
			{
				w.rP();
			}
			b = null;
			cvg = new KeyUpdateState();
			y = new StreamManager(this);
			R = new SpaceManager(this);
			cvh = new AckManager(this);
			cvi = new CongestionController();
			cvj = new SendWindow(this);
			cvk = new ReceiveWindow(this, cvv, U);
			cvn = 0;
			e = false;
			T = false;
			h = new Hashtable();
			cvp = new DirEntryList();
			cvq = new DirEntryList();
			L = new DirEntryList();
			B = false;
			C = false;
			cvr = -1L;
			cvs = -1L;
			cvt = -1L;
			cvu = ConfigBase.Q;
			// The reassemblers and the pending-packet queues are emptied, so packets saved in an
			// earlier attempt are never replayed.
			I.D();
			cwd.D();
			cwe.Clear();
			cwf.Clear();
		}

		/// <summary>
		/// Empty hooks for subclasses to override.
		/// </summary>
		public virtual void OnConnectionClosed(int code, string message)
		{
		}

		public virtual void OnLogMessage(string message, int level, string tag)
		{
		}

		public virtual void OnConnectionError(int code, string message)
		{
		}

		public override void OnProtocolError(int code, string message)
		{
		}

		/// <summary>
		/// Setting cvo releases SendPacket's wait after error 135 and makes GetAvailableSendBytes
		/// nonzero again.
		/// </summary>
		public override void OnReady()
		{
			cvo = true;
		}

		public virtual void WriteLog(int level, string message, string tag)
		{
		}

		public virtual void OnStreamCreated(long streamId)
		{
		}

		public virtual void OnStreamOpened(long streamId)
		{
		}

		public virtual void OnStreamData(long streamId, byte[] data, int offset, int length)
		{
		}

		public virtual void OnStreamClosed(long streamId)
		{
		}

		public virtual void OnMessage(string message)
		{
		}

		public virtual void OnCertificateVerify(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
		}

		public virtual void OnSessionTicket(string host, byte[] ticket, string cipher, string protocol, string alpn, bool[] accept)
		{
		}

		public virtual void OnHandshakeMessage(string type, string message)
		{
		}

		public virtual void OnSettingsUpdate(string host, string cipher, string protocol, int[] values, string[] names, string[] descriptions, string[] extras)
		{
		}
	}
}
