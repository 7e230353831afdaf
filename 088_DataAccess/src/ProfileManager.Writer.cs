namespace DataAccess
{
	/// <summary>
	/// ProfileManager's XML parser events under IEdiWriter's names, one line each: its twelve callbacks stand in
	/// IEdiWriter's order and shapes (vL text .. tt namespace prefix), so each name is the callback at its place (the
	/// parser's error yv reaches OnError through ComponentMaps.cs; the other eleven do nothing: "Only errors are forwarded
	/// to the listener").
	/// </summary>
	internal sealed partial class ProfileManager
	{
		void IEdiWriter.vL(string text) { OnStatusChanged(text); }
		void IEdiWriter.vI(string text) { OnWarning(text); }
		void IEdiWriter.XF(string uri, string localName, string qualifiedName, bool isEmpty) { OnMessageReceived(uri, localName, qualifiedName, isEmpty); }
		void IEdiWriter.vs(string uri) { OnMessageSent(uri); }
		void IEdiWriter.tB(string name, string[] values) { OnAttachmentsReceived(name, values); }
		void IEdiWriter.vj(string text) { OnAcknowledgmentReceived(text); }
		void IEdiWriter.vm(string text) { OnAcknowledgmentSent(text); }
		void IEdiWriter.vG(string text) { OnRetryScheduled(text); }
		void IEdiWriter.tK(string keyword, string text) { OnTransmissionCompleted(keyword, text); }
		void IEdiWriter.Xm(string uri, string localName, string qualifiedName, bool isEmpty) { OnMessageStored(uri, localName, qualifiedName, isEmpty); }
		void IEdiWriter.tt(string prefix, string uri) { OnMessageFailed(prefix, uri); }
	}
}
