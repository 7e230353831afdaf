namespace DataAccess
{
	// The mappings of the FTP client's and the async connector's events on the AS3 connectors and StatusClient, apart from
	// ClientEventSink.cs so that the interfaces, which FtpClient needs, build without these classes.
	// The FTP client's events on the AS3 connectors. The 3- and 2-argument yv are the connectors' ReportEvent/ForwardEvent
	// and ReportEvent/ForwardWarning (SessionConnector names both ReportEvent, as FtpClient names both yv); tN is the other
	// (code, message) event; QZ (FtpClient's OnStarted) and QP (OnFinished) are AsyncSessionConnector's ForwardProgressStart
	// and ForwardProgressEnd, and SessionConnector's NotifyStatus and NotifyChunk at the same places of its order.
	internal sealed partial class SessionConnector
	{
		void ClientEventSink.yv(string name, int code, string message) { ReportEvent(name, code, message); }
		void ClientEventSink.QZ(int direction) { NotifyStatus(direction); }
		void ClientEventSink.Xt(int direction, long bytesTransferred, int percentDone, byte[] data) { NotifyData(direction, bytesTransferred, percentDone, data); }
		void ClientEventSink.QP(int direction) { NotifyChunk(direction); }
		void ClientEventSink.yv(int code, string message) { ReportEvent(code, message); }
		void ClientEventSink.tN(int code, string message) { NotifyMessage(code, message); }
		void ClientEventSink.Xy(string name, string path, bool isDirectory, long size, string details) { NotifyTransfer(name, path, isDirectory, size, details); }
	}

	internal sealed partial class AsyncSessionConnector
	{
		void ClientEventSink.yv(string name, int code, string message) { ForwardEvent(name, code, message); }
		void ClientEventSink.QZ(int direction) { ForwardProgressStart(direction); }
		void ClientEventSink.Xt(int direction, long bytesTransferred, int percentDone, byte[] data) { ForwardBlockRead(direction, bytesTransferred, percentDone, data); }
		void ClientEventSink.QP(int direction) { ForwardProgressEnd(direction); }
		void ClientEventSink.yv(int code, string message) { ForwardWarning(code, message); }
		void ClientEventSink.tN(int code, string message) { ForwardMessage(code, message); }
		void ClientEventSink.Xy(string name, string path, bool isDirectory, long size, string details) { ForwardTransfer(name, path, isDirectory, size, details); }
	}

	// The async connector's events on StatusClient's handlers, by signature; the two (int) and the two (code, text) events
	// pair in the order each file declares them (the callers settle no more).
	internal partial class StatusClient
	{
		void IAsyncSessionListener.OnEvent(string name, int code, string message) { OnFileReady(name, code, message); }
		void IAsyncSessionListener.OnWarning(int code, string message) { OnDetail(code, message); }
		void IAsyncSessionListener.OnTransfer(string name, string path, bool isDirectory, long size, string details) { OnStreamEnd(name, path, isDirectory, size, details); }
		void IAsyncSessionListener.OnProgressEnd(int value) { OnSignalCode(value); }
		void IAsyncSessionListener.OnMessage(int code, string message) { OnNoteText(code, message); }
		void IAsyncSessionListener.OnProgressStart(int value) { OnCounterValue(value); }
		void IAsyncSessionListener.OnBlockRead(int direction, long position, int length, byte[] data) { OnFrameData(direction, position, length, data); }
		void IAsyncSessionListener.OnSslParameters(string value) { OnError(value); }
		void IAsyncSessionListener.OnHash(byte[] data, string first, string second, string third, bool[] flags) { OnMdnReceived(data, first, second, third, flags); }
		void IAsyncSessionListener.OnPayloadLog(string name, byte[] data) { OnRawData(name, data); }
	}
}
