namespace DataAccess
{
	/// <summary>
	/// The owner that an EDI/MIME component raises its six log events on (EncryptedEdiWriter, GisbSender and PgpMimeProcessor
	/// each implement it and hand its events on to their own owner of this kind): a message, a name with values, a name with a
	/// text, a name with two texts, a name with a number, and the progress (position, sent, left, cancel). The members carry
	/// EncryptedEdiWriter's names; GisbSender and PgpMimeProcessor call the same six events under their own short names and
	/// implement them under their readable ones, so those names are the same members here (the shapes tell which is which).
	/// </summary>
	internal interface IEdiLogSink
	{
		void LogMessage(string message);
		void NotifyMultiValue(string name, string value, string[] values);
		void NotifyLoopStarted(string name, string value);
		void NotifyTransactionEnded(string name, string value, string detail);
		void NotifyNumeric(string name, int value);
		void NotifyFlags(long position, int sent, int left, bool[] cancel);

		// GisbSender's calls on its notifier
		void jF(string message) => LogMessage(message);
		void BB(string name, string value, string[] values) => NotifyMultiValue(name, value, values);
		void HX(string name, string value) => NotifyLoopStarted(name, value);
		void BK(string name, string value, string detail) => NotifyTransactionEnded(name, value, detail);
		void HN(string name, int value) => NotifyNumeric(name, value);
		void yt(long position, int sent, int left, bool[] cancel) => NotifyFlags(position, sent, left, cancel);

		// PgpMimeProcessor's calls on its log sink
		void OnMessage(string message) => LogMessage(message);
		void OnHeaderValues(string name, string value, string[] values) => NotifyMultiValue(name, value, values);
		void OnSignerIdentity(string name, string value) => NotifyLoopStarted(name, value);
		void OnVerifierIdentity(string name, string value, string detail) => NotifyTransactionEnded(name, value, detail);
		void OnStatus(string name, int value) => NotifyNumeric(name, value);
		void OnProgress(long position, int sent, int left, bool[] cancel) => NotifyFlags(position, sent, left, cancel);
	}

	/// <summary>The owner that EncryptedEdiWriter raises its error and payload events on (its calls give their shapes).</summary>
	internal interface IEdiErrorSink
	{
		void OnError(int code, string message);
		void OnPayload(string name, byte[] data);
	}

	internal sealed partial class GisbSender
	{
		void IEdiLogSink.LogMessage(string message) { NotifyMessage(message); }
		void IEdiLogSink.NotifyMultiValue(string name, string value, string[] values) { NotifyHeaders(name, value, values); }
		void IEdiLogSink.NotifyLoopStarted(string name, string value) { NotifyPair(name, value); }
		void IEdiLogSink.NotifyTransactionEnded(string name, string value, string detail) { NotifyTriple(name, value, detail); }
		void IEdiLogSink.NotifyNumeric(string name, int value) { NotifyCode(name, value); }
		void IEdiLogSink.NotifyFlags(long position, int sent, int left, bool[] cancel) { NotifyProgress(position, sent, left, cancel); }
	}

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
