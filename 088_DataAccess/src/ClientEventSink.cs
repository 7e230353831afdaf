namespace DataAccess
{
	/// <summary>The FTP client's events, under the names FtpClient calls on its sink (its ForwardError, OnStarted,
	/// OnChunkReceived, OnFinished, OnStatusMessage, OnStatus and AddEntry hand them on); SessionConnector and
	/// AsyncSessionConnector take them.</summary>
	internal interface ClientEventSink
	{
		void yv(string name, int code, string message);
		void QZ(int direction);
		void Xt(int direction, long bytesTransferred, int percentDone, byte[] data);
		void QP(int direction);
		void yv(int code, string message);
		void tN(int code, string message);
		void Xy(string name, string path, bool isDirectory, long size, string details);
	}

	/// <summary>The events AsyncSessionConnector hands its listener (in its order); StatusClient takes them.</summary>
	internal interface IAsyncSessionListener
	{
		void OnEvent(string name, int code, string message);
		void OnWarning(int code, string message);
		void OnTransfer(string name, string path, bool isDirectory, long size, string details);
		void OnProgressEnd(int value);
		void OnMessage(int code, string message);
		void OnProgressStart(int value);
		void OnBlockRead(int direction, long position, int length, byte[] data);
		void OnSslParameters(string value);
		void OnHash(byte[] data, string first, string second, string third, bool[] flags);
		void OnPayloadLog(string name, byte[] data);
	}

	/// <summary>The events SessionConnector hands its listener (in its order); DocumentClient is declared to take them.</summary>
	internal interface ISessionListener
	{
		void OnEvent(string name, int code, string message);
		void OnEvent(int code, string message);
		void OnTransfer(string name, string path, bool isDirectory, long size, string details);
		void OnChunk(int value);
		void OnFile(string name, byte[] data);
		void OnMessage(int code, string message);
		void OnStatus(int value);
		void OnData(int direction, long position, int length, byte[] data);
		void OnFile(string name);
		void OnHash(byte[] data, string first, string second, string third, bool[] flags);
	}

	/// <summary>Listener of StatusClient (the async session connector's events, in StatusClient's order; no implementer is in
	/// the repo), as ComponentClients' IDocumentListener is DocumentClient's.</summary>
	internal interface IStatusListener
	{
		void f(string name, int code, string text);
		void f(string name, string path, bool flag, long size, string text);
		void Y(int code);
		void Y(int code, string text);
		void i(string name, byte[] data);
		void U(int code, string text);
		void L(byte[] data, string first, string second, string third, bool[] flags);
		void i(string message);
		void U(int value);
		void Y(int code, long position, int length, byte[] data);
	}
}
