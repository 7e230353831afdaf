namespace DataAccess
{
	// ICallbackSink's members (ga21e) over AS2Receiver's methods of the same shape (in the build with AS2Receiver.cs since ga22a)
	internal partial class AS2Receiver
	{
		void ICallbackSink.Qd(string message) { NotifyFile(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { NotifyHash(certificate, subject, issuer, status, accept); }
	}
}
