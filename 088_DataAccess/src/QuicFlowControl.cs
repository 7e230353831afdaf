namespace DataAccess
{
	/// <summary>
	/// The connection-level flow control of a QUIC connection (CongestionControl.cs's FlowController, as 089's
	/// ConnectionFlowController over its FlowController): the receive window starts at the connection's initial max data
	/// and may be tuned up to the given maximum; the send window is the peer's MAX_DATA (UpdateSendWindow).
	/// </summary>
	internal sealed class ConnectionReceiveWindow : FlowController
	{
		public ConnectionReceiveWindow(QuicConnection connection, long initialWindow, long maxWindow)
			: base(connection)
		{
			this.ReceiveWindow2 = initialWindow;
			this.ReceiveWindowSize = initialWindow;
			this.MaxReceiveWindowSize = maxWindow;
		}
	}

	/// <summary>
	/// The flow control of one QUIC stream: its receive window starts at the connection's initial stream window and may be
	/// tuned up to the given maximum, its send window is the peer's initial max stream data for the stream's kind, raised
	/// by MAX_STREAM_DATA. A stream's bytes also count against the connection's limits (RFC 9000, 4.1), so what a stream
	/// sends or reads is told to the connection's window too.
	/// </summary>
	internal sealed class StreamFlowControl : FlowController
	{
		public StreamFlowControl(QuicConnection connection, long streamId, long initialWindow, long maxWindow, long sendWindow)
			: base(connection)
		{
			this.ReceiveWindow2 = initialWindow;
			this.ReceiveWindowSize = initialWindow;
			this.MaxReceiveWindowSize = maxWindow;
			this.SendWindow2 = sendWindow;
		}

		// The answer the connection asks on STREAM_DATA_BLOCKED: as on DATA_BLOCKED for the connection's window
		// (ShouldSendUpdate), true when a MAX_STREAM_DATA is due; false is logged as "the receive window is large enough".
		public new bool AutoTuneReceiveWindow() { return ShouldSendUpdate(); }

		public override void OnBytesSent(long count)
		{
			base.OnBytesSent(count);
			this.connection.GetConnectionFlowControl().OnBytesSent(count);
		}

		public override void OnBytesRead(long count)
		{
			base.OnBytesRead(count);
			this.connection.GetConnectionFlowControl().OnBytesRead(count);
		}
	}
}
