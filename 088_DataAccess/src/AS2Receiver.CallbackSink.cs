namespace DataAccess
{
	// ICallbackSink's members over AS2Receiver's methods of the same shape
	internal partial class AS2Receiver
	{
		void ICallbackSink.Qd(string message) { NotifyFile(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { NotifyHash(certificate, subject, issuer, status, accept); }
	}
}
