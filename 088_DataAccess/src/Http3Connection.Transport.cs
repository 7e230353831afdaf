namespace DataAccess
{
	// Http3Connection's base (nothing else holds it): the QUIC connection it runs over (cgt).
	internal abstract class ConnectionEventSink
	{
		protected ConnectionCallbacks cgt;
	}

	// The QUIC client connection under Http3Connection (new ConnectionCallbacks(this, component.q())): a QuicConnection that
	// hands its events to the HTTP/3 layer, each to the method of Http3Connection at the same place and shape.
	internal sealed class ConnectionCallbacks : QuicConnection
	{
		private readonly Http3Connection sink;

		public ConnectionCallbacks(Http3Connection sink, object config) : base(sink, config, null)
		{
			this.sink = sink;
		}

		// the log level (Http3Connection passes the component's when the dynamic table is on)
		public void rW(int level) { SetLogLevel(level); }

		public override void OnConnectionClosed(int code, string description) { sink.OnConnectionClosed(code, description); }

		public override void OnStatusChanged(string host, int port, string description) { sink.OnConnectionFailed(host, port, description); }

		public override void OnDisconnected(int code, string description) { sink.OnNotification(code, description); }

		public override void OnError(int code, string description) { sink.OnConnectionError(code, description); }

		public override void OnLog(int level, string message, string logType) { sink.LogQuic(level, message, logType); }

		public override void OnStreamOpened(long streamId) { sink.OnStreamOpened(streamId); }

		public override void OnStreamDataReceived(long streamId, byte[] data, int offset, int length) { sink.OnStreamData(streamId, data, offset, length); }

		public override void OnStreamClosed(long streamId) { sink.OnStreamClosed(streamId); }

		public override void OnMessage(string message) { sink.OnMessage(message); }

		public override void OnVerifyCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { sink.OnTlsVerify(certificate, subject, issuer, status, accept); }
	}

	internal sealed partial class Http3Connection
	{
		void ICallbackSink.Qd(string message) { OnMessage(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { OnTlsVerify(certificate, subject, issuer, status, accept); }
	}
}
