namespace DataAccess
{
	// ICallbackSink's members over MessageClient's methods of the same shape, as AS2Receiver.CallbackSink.cs maps AS2Receiver's
	internal partial class MessageClient
	{
		void ICallbackSink.Qd(string message) { OnError(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { OnMdnReceived(certificate, subject, issuer, status, accept); }
	}
}
