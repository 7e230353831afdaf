namespace DataAccess
{
	// PgpMimeProcessor's IEdiLogSink members under its readable names.
	internal sealed partial class PgpMimeProcessor
	{
		void IEdiLogSink.LogMessage(string message) { OnMessage(message); }
		void IEdiLogSink.NotifyMultiValue(string name, string value, string[] values) { OnHeaderValues(name, value, values); }
		void IEdiLogSink.NotifyLoopStarted(string name, string value) { OnSignerIdentity(name, value); }
		void IEdiLogSink.NotifyTransactionEnded(string name, string value, string detail) { OnVerifierIdentity(name, value, detail); }
		void IEdiLogSink.NotifyNumeric(string name, int value) { OnStatus(name, value); }
		void IEdiLogSink.NotifyFlags(long position, int sent, int left, bool[] cancel) { OnProgress(position, sent, left, cancel); }
	}
}
