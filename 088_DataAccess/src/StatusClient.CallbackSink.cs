namespace DataAccess
{
	// ICallbackSink's members over StatusClient's methods of the same shape (StatusClient.cs is out of the build)
	internal partial class StatusClient
	{
		void ICallbackSink.Qd(string message) { OnError(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { OnMdnReceived(certificate, subject, issuer, status, accept); }
	}
}
