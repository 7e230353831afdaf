namespace DataAccess
{
	// ICallbackSink's members (TlsHandshake's calls: a log line, the peer's certificate) over each implementer's method of
	// the same shape.
	internal sealed partial class NullCallbackSink
	{
		void ICallbackSink.Qd(string message) { DiscardFile(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { DiscardHash(certificate, subject, issuer, status, accept); }
	}

	internal partial class XmppAgentWrapper
	{
		void ICallbackSink.Qd(string message) { OnStatusM(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { OnStatusL(certificate, subject, issuer, status, accept); }
	}
}
