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
}
