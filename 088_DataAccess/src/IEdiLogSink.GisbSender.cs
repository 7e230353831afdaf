namespace DataAccess
{
	// GisbSender's IEdiLogSink members under its readable names.
	internal sealed partial class GisbSender
	{
		void IEdiLogSink.LogMessage(string message) { NotifyMessage(message); }
		void IEdiLogSink.NotifyMultiValue(string name, string value, string[] values) { NotifyHeaders(name, value, values); }
		void IEdiLogSink.NotifyLoopStarted(string name, string value) { NotifyPair(name, value); }
		void IEdiLogSink.NotifyTransactionEnded(string name, string value, string detail) { NotifyTriple(name, value, detail); }
		void IEdiLogSink.NotifyNumeric(string name, int value) { NotifyCode(name, value); }
		void IEdiLogSink.NotifyFlags(long position, int sent, int left, bool[] cancel) { NotifyProgress(position, sent, left, cancel); }
	}
}
