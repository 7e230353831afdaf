/*
 * Keeps the send and receive state for one stream of a QuicConnection held in dbk, with flow
 * control in dbj. Outgoing bytes go from Write into sendBuffer and leave as StreamFrame objects
 * through DequeueFrame. They sit in inFlight until OnFrameAcked or OnFrameLost, and lost frames
 * are resent ahead of new data. Incoming frames pass through an OffsetReassembler, and
 * GetPendingFrames produces the closing FIN, reset and stop-sending frames; the low two bits of
 * the id give streamType, which sets direction rules and windows.
 */
namespace DataAccess {
  internal sealed partial class QuicStream : BaseCommand {
    private System.Collections.Hashtable inFlight = new System.Collections.Hashtable();
    private int streamType;
    private long streamId;
    private int unackedBytes;
    private int lastWriteCount;
    private long sendOffset;
    private bool resetReceived;
    private bool stopSending;
    private bool closed;
    private bool blocked;
    private bool written;
    private bool finishRequested;
    private long errorCode;
    private bool finalFrame;
    private ByteBuffer4 sendBuffer = new ByteBuffer4();
    private ObjectList3 lostFrames = new ObjectList3();
    private OffsetReassembler reassembler = new OffsetReassembler();

    public QuicStream() {
    }

    /// <summary>
    /// Types 0 and 1 take a bidirectional peer limit: BidiRemote for type 0 on a server or type 1
    /// on a client, and BidiLocal otherwise. Types 2 and 3 use the unidirectional limit.
    /// </summary>
    public QuicStream(QuicConnection connection, long id) {
      this.streamType = (int) (id & 3);
      this.streamId = id;
      dbk = connection;
      TransportParameters peerParams = connection.GetCryptoContext().GetPeerTransportParams();

      long window = peerParams.initialMaxStreamDataUni;
      if (this.streamType == 0 || this.streamType == 1) {
        window = (this.streamType == 0) && connection.IsServer() || (this.streamType == 1) && !connection.IsServer() ? peerParams.initialMaxStreamDataBidiRemote : peerParams.initialMaxStreamDataBidiLocal;
      }

      dbj = new StreamFlowControl(connection, this.streamId, connection.GetInitialStreamWindow(), connection.GetConnectionWindow(), window);
    }

    /// <summary>
    /// Buffers only what ComputeSendWindow allows. On a short write the accepted bytes stay
    /// buffered and counted in unackedBytes, and lastWriteCount holds their number. Error 135 is
    /// then thrown without setting written or finishRequested. Example: count 5000 with a window of
    /// 3000 buffers 3000 and throws.
    /// </summary>
    public int Write(byte[] buffer, int offset, int count, bool finished) {
      ValidateWritable();
      this.lastWriteCount = (int) System.Math.Min((long) count, ComputeSendWindow());
      if (this.lastWriteCount > 0) {
        sendBuffer.Write(buffer, offset, this.lastWriteCount);
      }
      unackedBytes += this.lastWriteCount;
      if (this.lastWriteCount < count) {
        // When blocked is set, the next OnFrameAcked reports the stream again through
        // dbk.OnStreamCreated.
        blocked = (dbk.uj() == 0);
        throw new EdiException(135, "Operation would block.");
      }
      written = true;
      finishRequested = finished;
      return this.lastWriteCount;
    }

    /// <summary>
    /// finalFrame follows every frame, duplicates included. The result is null unless this frame
    /// let the reassembler release contiguous bytes, because ReceiveChunk clears the assembled data
    /// first.
    /// </summary>
    public byte[] ProcessStreamFrame(StreamFrame pHeader) {
      written = true;
      finalFrame = pHeader.IsFinished();
      long offset = pHeader.HasOffset() ? pHeader.Offset : 0L;

      switch (reassembler.ReceiveChunk(offset, pHeader.Data)) {
        case -1:
          dbk.LogDebug("Duplicated Stream Frame received: stream id: " + pHeader.StreamId + ", offset: " + offset + ", expected offset: " + reassembler.GetNextOffset());
          break;
        case 1:
          dbk.LogDebug("Out of order Stream Frame received: stream id: " + pHeader.StreamId + ", offset: " + offset + ", expected offset: " + reassembler.GetNextOffset());
          break;
        default:
          break;
      }

      return reassembler.GetAssembledData();
    }

    /// <summary>
    /// Discards all queued, lost and in-flight send data and blocks further writes through
    /// stopSending. Receive state is untouched.
    /// </summary>
    public void ResetStream(StopSendingFrame pReset) {
      sendBuffer = new ByteBuffer4();
      lostFrames.Clear();
      this.inFlight.Clear();
      unackedBytes = 0;
      stopSending = true;
    }

    /// <summary>
    /// Drops all reassembly state, including nextOffset, so the receive side starts over at offset
    /// 0.
    /// </summary>
    public void HandleStopSending(ResetStreamFrame pStop) {
      reassembler.Reset();
      resetReceived = true;
    }

    public void MarkClosed(long pErrorCode) {
      resetReceived = true;
      stopSending = true;
      closed = true;
      errorCode = pErrorCode;
    }

    /// <summary>
    /// Lost frames are resent first; otherwise new bytes are read from sendBuffer at sendOffset.
    /// Either way the frame's bytes are charged to dbj, and the frame stays in inFlight until it is
    /// acked or lost. FIN is set only on a frame returned while sendBuffer is empty after a
    /// finished write.
    /// </summary>
    public StreamFrame DequeueFrame(int pRequested) {
      if (this.IsClosed() || !HasPendingData()) {
        return null;
      }
      if (pRequested > dbj.GetAvailableWindow()) {
        pRequested = (int) dbj.GetAvailableWindow();
      }
      StreamFrame frame = null;
      if (lostFrames.Count > 0) {
        for (int i = 0; i < lostFrames.Count; i++) {
          StreamFrame candidate = (StreamFrame) lostFrames[i];

          // The first lost frame that fits whole in the clamped request is taken, and larger ones
          // wait. If none fits and sendBuffer is empty, null is returned.
          if (pRequested >= candidate.Data.Length) {
            lostFrames.RemoveAt(i);
            frame = candidate;
            break;
          }
        }
      }

      if (frame == null && sendBuffer.GetBufferedLength() > 0) {
        byte[] data = sendBuffer.Read(pRequested);

        frame = new StreamFrame(streamId, sendOffset, data.Length, data, false);
        sendOffset += data.Length;
      }
      if (frame != null) {
        dbj.OnBytesSent(frame.Data.Length);
        DictionaryUtil.h(this.inFlight, frame.Offset, frame);
      }
      if (frame != null && finishRequested && sendBuffer.GetBufferedLength() == 0) {
        frame.SetFinished(true);
      }
      return frame;
    }

    public bool HasPendingData() {
      return (sendBuffer.GetBufferedLength() > 0 || lostFrames.Count > 0);
    }

    public int GetPendingLength() {
      int total = sendBuffer.GetBufferedLength();
      if (lostFrames.Count > 0) {
        for (int i = 0; i < lostFrames.Count; i++) {
          StreamFrame frame = (StreamFrame) lostFrames[i];

          total += frame.Data.Length;
        }
      }
      return total;
    }

    public ObjectList3 GetPendingFrames() {
      ObjectList3 frames = new ObjectList3();

      // A zero errorCode ends the stream with an empty FIN frame at sendOffset. A non-zero code
      // produces a reset frame carrying errorCode and sendOffset.
      if (this.ShouldSendFin()) {
        if (errorCode == 0) {
          frames.Add(new StreamFrame(streamId, sendOffset, 0, EmptyBytes.hmj, true));
        }
        else {
          frames.Add(new ResetStreamFrame(streamId, errorCode, sendOffset));
        }
      }

      if (ShouldSendStopSending()) {
        frames.Add(new StopSendingFrame(streamId, errorCode));
      }

      return frames;
    }

    /// <summary>
    /// unackedBytes was raised in Write, so it is lowered here by the acked frame's length, which
    /// frees room in ComputeSendWindow.
    /// </summary>
    public void OnFrameAcked(StreamFrame frame) {
      this.inFlight.Remove(frame.Offset);
      unackedBytes -= frame.Data.Length;
      if (blocked) {
        blocked = false;
        dbk.OnStreamCreated(streamId);
      }
    }

    /// <summary>
    /// The frame's bytes are refunded to flow control and charged again when DequeueFrame resends
    /// it. unackedBytes stays unchanged because the data is still unacknowledged.
    /// </summary>
    public void OnFrameLost(StreamFrame frame) {
      this.inFlight.Remove(frame.Offset);

      lostFrames.Add(frame);
      dbj.OnBytesSent((-1 * frame.Data.Length));
    }

    public StreamFlowControl GetFlowControl() {
      return dbj;
    }

    public long GetStreamId() {
      return streamId;
    }

    public int GetStreamType() {
      return this.streamType;
    }

    public int GetLastWriteCount() {
      return this.lastWriteCount;
    }

    public bool IsClosed() {
      return closed;
    }

    public bool CanSendMore() {
      if (!(dbk.IsReady())) {
        return false;
      }

      return (ComputeSendWindow() > 0);
    }

    public bool WasWritten() {
      return written;
    }

    public bool HasUnackedData() {
      return (unackedBytes > 0);
    }

    public bool IsFinalFrame() {
      return finalFrame;
    }

    /// <summary>
    /// Returns false once a finished write was requested. Otherwise it returns true for types 0 and
    /// 1, for type 2 on a server and for type 3 on a client.
    /// </summary>
    private bool ShouldSendFin() {
      if (finishRequested) {
        return false;
      }

      if (this.streamType == 0 || this.streamType == 1) {
        return true;
      }

      if (this.streamType == 2) {
        return (dbk.IsServer());
      }

      return (this.streamType == 3) && !dbk.IsServer();
    }

    private bool ShouldSendStopSending() {
      if (this.streamType == 0 || this.streamType == 1) {
        return true;
      }

      if (this.streamType == 2) {
        return !dbk.IsServer();
      }

      return (this.streamType == 3) && dbk.IsServer();
    }

    /// <summary>
    /// Types 2 and 3 are writable only when dbk.IsServer() is true. Types 0 and 1 pass once the
    /// stream is neither closed nor stopped.
    /// </summary>
    private void ValidateWritable() {
      if (closed) {
        throw new EdiException(1003, "Cannot write to a closed stream");
      }

      if (stopSending) {
        throw new EdiException(1003, "Cannot write to a stop sending stream");
      }

      switch (this.streamType) {
        case 2:
          if (!dbk.IsServer()) {
            throw new EdiException(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
          }
          break;
        case 3:
          if (!dbk.IsServer()) {
            throw new EdiException(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
          }
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Takes the smaller of the stream and connection windows, less the bytes already queued or
    /// awaiting resend. That is capped by the room left in the 1048576-byte unacked budget and
    /// floored at 0. Example: flow 10000, connection 8000, pending 3000 and 1046576 unacked give
    /// 8000 - 3000 = 5000, then the cap of 2000 yields 2000.
    /// </summary>
    public long ComputeSendWindow() {
      long flowWindow = dbj.GetAvailableWindow();
      long pendingWriteBytes = GetPendingLength();
      long unackedRoom = 1048576 - unackedBytes;
      long connectionWindow = dbk.GetAvailableSendWindow();

      long window = System.Math.Min(flowWindow, connectionWindow);

      window = window - pendingWriteBytes;

      window = System.Math.Min(window, unackedRoom);

      long max = System.Math.Max(window, 0);

      return max;
    }
  }
}
