/*
 * Drives one data-channel transfer for an FtpClient, with the phase value choosing what happens.
 * In phase 2, ReadLoop pushes bytes from the source stream, optionally compressed. In phase 3,
 * received bytes go to the sink. In phase 1 they go to the client, and in phases 4 to 6 they
 * become listing text for client.ParseListing. Callers set the source, sink, offset and phase
 * before the transfer. Progress goes to client.OnChunkReceived as a running byte count, and
 * OnFinished clears the phase and releases the compressor.
 */
namespace DataAccess {
	using System;
	using System.Net.Sockets;
	using System.IO;
	internal sealed class LocalFileUpload : TransferBase {
		private FtpClient client;
		private long transferred;
		private int phase;
		private DataStream source;
		private DataStream sink;
		private bool autoResume;
		private StreamTransform compressor;
		private string partialLine;
		private int mode = 1;
		private bool aborted;
		public LocalFileUpload(FtpClient owner, object lockObject):base(lockObject) {
			client = owner;
			nA(true);
			Wt(65536);
		}
		/// <summary>
		/// The client is cleared first, so OnError stops forwarding after disposal, and any
		/// exception from the base dispose is swallowed.
		/// </summary>
		public override void Dispose(bool disposing) {
			client = null;
			try {
				base.Dispose(disposing);
			} catch(Exception) {
			}
		}
		public void Begin() {
			nS(client.GetReuseSslSession());
			if(client.GetReusePiSslSession()) {
				E(((ProtocolSession)client).M());
			}
			((ProtocolSession)this).f(client.GetDisconnectDiAfterSsl());
			if(!StringUtil2.TQ(client.cjz)) {
				eI(client.cG());
			}
			eF(false);
			autoResume = true;
			U(true, false);
		}
		public override void Complete(bool value) {
			nS(client.GetReuseSslSession());
			if(client.GetReusePiSslSession()) {
				E(((ProtocolSession)client).M());
			}
			((ProtocolSession)this).f(client.GetDisconnectDiAfterSsl());
			eI(client.cG());
			eF(false);
			// autoResume is only ever turned on here, never cleared, so a false value keeps an
			// earlier setting.
			if(value) {
				autoResume = true;
			}
			base.Complete(value);
		}
		public void ClearAutoResume() {
			autoResume = false;
		}
		public override void OnStatus(int value) {
			base.OnStatus(value);
		}
		public void SetSource(DataStream stream) {
			source = stream;
		}
		public void SetSink(DataStream stream) {
			sink = stream;
		}
		public void SetOffset(long offset) {
			transferred = offset;
		}
		public override void OnError(Exception error) {
			if(error != null && client != null) {
				client.vQ(error);
			}
		}
		public int GetPhase() {
			return phase;
		}
		public void SetPhase(int value) {
			phase = value;
			// Values other than 1 to 6 are stored without any further call.
			switch(value) {
				case 1:
				case 2:
				case 3:
				nA(false);
				WK(TransferConstants.hmj);
				break;
				case 4:
				case 5:
				case 6:
				WK(TransferConstants.hml);
				nA(true);
				break;
			}
		}
		public void StartProgress(bool enabled, int level) {
			if(enabled) {
				compressor = new StreamTransform();
				// The level is scaled by 6/9 and truncated, so level 9 gives 6 and level 5 gives
				// 3.
				compressor.q((int)(level / 9d * 6));
				nA(false);
				WK(TransferConstants.hmj);
				partialLine = null;
			} else {
				if(compressor != null) {
					compressor.U();
					compressor = null;
				}
			}
		}
		public bool IsAborted() {
			return aborted;
		}
		public void SetAborted(bool value) {
			aborted = value;
		}
		public int GetMode() {
			return mode;
		}
		public void SetMode(int value) {
			mode = value;
		}
		private void DeliverListing(byte[] data, int kind) {
			client.RawDirListData = data;
			String text = ((TransferConstants) client).a().i(data);
			// With a compressor active, the text is handled piece by piece. A final piece with no
			// trailing CRLF is held in partialLine and put in front of the first piece of the next
			// call, so a line split across two chunks is parsed whole.
			if(compressor != null) {
				String[] lines = StringUtil2.Gx(text, "\r\n");
				for(int index = 0; index < lines.Length; index++) {
					if(index == lines.Length - 1 && !text.EndsWith("\r\n", StringComparison.Ordinal)) {
						partialLine = lines[index];
					} else {
						if(index == 0 && partialLine != null) {
							lines[index] = partialLine + lines[index];
							partialLine = null;
						}
						client.ParseListing(lines[index], kind);
					}
				}
			} else {
				client.ParseListing(text, kind);
			}
		}
		protected internal override bool CanResume() {
			return !Wd();
		}
		protected internal override bool HandleConnection(Socket socket) {
			String address = DictionaryUtil.J(socket);
			// When the address matches client.Vr() but not client.cm() and PI SSL session reuse is
			// on, client.cm() is passed instead of the socket's own address.
			if(address.Equals(client.Vr()) && !address.Equals(client.cm()) && client.GetReusePiSslSession()) {
				vX(client.cm());
			} else {
				vX(address);
			}
			WW(DictionaryUtil.f(socket));
			w(false);
			yD(socket);
			U(true, false);
			return true;
		}
		public override void ReadLoop(int status, String text) {
			while(autoResume && Wd()) {
				uA();
			}
			if(!Wd()) {
				// Any nonzero status also clears the phase, so later data is no longer routed.
				if(status != 0) {
					phase = 0;
				}
				return;
			}
			// This branch runs only while clx is 0; setting it to 2 makes a later call with the
			// same LP() value go on to the phase handling.
			if(LP() == 2 && clx == 0) {
				clx = 2;
				nX(0);
				return;
			}
			if(client != null) {
				int currentPhase = phase;
				switch(currentPhase) {
					case 2:
						try {
							client.OnStarted(0);
							// A zero value from Va() falls back to a 64 KiB buffer.
							byte[] buffer = new byte[Va() == 0 ? 65536 : Va()];
							int read = 0;
							DigestState deadline = new DigestState().M(mode);
							bool keepWaiting = false;
							while((read = source.NQ(buffer, 0, buffer.Length)) > 0) {
								if(!Wd()) {
									break;
								}
								if(compressor != null) {
									byte[] packed = compressor.i(buffer, 0, read);
									Y(packed, 0, packed.Length, 3);
								} else {
									Y(buffer, 0, read, 3);
								}
								// The count grows by the bytes read from the source, not by the
								// compressed length sent.
								transferred += read;
								// While aborted is set, the reported position is -1 instead of the
								// byte count.
								client.OnChunkReceived(0, aborted ? -1 : transferred, TransferConstants.hmj);
								deadline = new DigestState().M(mode);
							}
							// If aborted is set, the source is read again for as long as
							// deadline.J(DigestState.U()) stays positive. Because deadline is
							// rebuilt after every chunk, each new chunk restarts that check, and
							// client.uA() runs between rounds.
							keepWaiting = aborted && read <= 0 && deadline.J(DigestState.U()) > 0;
							if(keepWaiting) {
								client.uA();
							}
							while(keepWaiting) {
								while((read = source.NQ(buffer, 0, buffer.Length)) > 0) {
									if(!Wd()) {
										break;
									}
									if(compressor != null) {
										byte[] packed = compressor.i(buffer, 0, read);
										Y(packed, 0, packed.Length, 3);
									} else {
										Y(buffer, 0, read, 3);
									}
									transferred += read;
									client.OnChunkReceived(0, aborted ? -1 : transferred, TransferConstants.hmj);
									deadline = new DigestState().M(mode);
								}
								keepWaiting = aborted && read <= 0 && deadline.J(DigestState.U()) > 0;
								if(keepWaiting) {
									client.uA();
								}
							}
							// The finally block still runs on this return, so the client always
							// gets OnFinished(0) for phase 2.
							return;
						} catch(IOException ex) {
							String message = "Could not read LocalFile: " + TransferException.J(ex);
							// Read failures reach the client as a TransferException with code 303,
							// while any other exception only becomes a 303 status message.
							client.vQ(new TransferException(303, message));
						} catch(Exception ex) {
							client.OnStatusMessage(303, ex.Message);
						} finally {
							client.OnFinished(0);
							U(false, false);
						}
						break;
					default:
						client.OnStarted(1);
						eF(true);
						break;
				}
			}
		}
		public override void OnFinished(int status, String text) {
			int currentPhase = phase;
			// Phase 2 has already reported OnFinished(0) from ReadLoop, so only the other phases
			// report here.
			if(currentPhase != 2) {
				client.OnFinished(1);
			}
			if(compressor != null) {
				compressor.U();
				compressor = null;
			}
			phase = 0;
		}
		public override void OnDataReceived(byte[] data, bool last) {
			if(compressor != null) {
				data = compressor.h(data, 0, data.Length);
			}
			// Decompression happens first, so the count is in uncompressed bytes. In phases with
			// no case below, the bytes are counted and then dropped.
			transferred += data.Length;
			switch(phase) {
				case 3:
					try {
						sink.Nu(data, 0, data.Length);
						client.OnChunkReceived(1, transferred, TransferConstants.hmj);
					} catch(IOException ex) {
						String message = "Can't write to LocalFile: " + TransferException.J(ex);
						// A failed write to the sink is rethrown to the caller as code 304 instead
						// of being passed to the client.
						throw new TransferException(304, message);
					}
					break;
				case 1:
					client.OnChunkReceived(1, transferred, data);
					break;
				case 4:
				case 5:
				case 6:
					DeliverListing(data, phase);
					break;
			}
		}
		public override void ForwardError(int code, String text) {
			client.OnStatusMessage(code, "[DI] " + text);
		}
		public override void ForwardStatus(int value) {
			client.rs(value);
			base.ForwardStatus(value);
		}
		public override void ForwardLog(string text) {
			client.Qd("[DI] " + text);
		}
	}
}
