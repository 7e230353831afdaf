namespace DataAccess
{
	// The event listeners of the protocol components, which no part declares and no class of the first commit
	// implements: each component takes its owner as its listener when the owner is one ("owner is IX") and tells it its
	// events, so each interface holds the events its component raises, with the arguments it passes (a bool[] is the
	// listener's answer, written into its first item: accept a certificate or a connection, a duplicate file, ...).

	/// <summary>The events of SecureServer (a client connecting, data sent, a connection closing or closed, its log).</summary>
	internal interface IServerCallbacks
	{
		void onAccepting(string clientIpAddress, int clientPort, bool[] accept);
		void onClosing(string id, int logLevel, string events);
		void onDataSent(string id, byte[] data, bool flag);
		void onDisconnected(string id, int logLevel, string events);
		void onClosed(string id);
		void onLog(string id, int logLevel, string message);
	}

	/// <summary>The events of the mail transfer component (GoogleAnalyticsConnectorBusinessObject.cs): its trace, a
	/// transfer's start, chunks (with the percent done) and end, status messages and the server's response lines.</summary>
	internal interface IMailEventSink
	{
		void Trace(string text, int level, string source);
		void Started(int direction);
		void ChunkReceived(int direction, long count, int percent, byte[] data);
		void Finished(int direction);
		void Status(int direction, string message);
		void StatusMessage(int code, string message);
		void ResponseLine(string line);
	}

	/// <summary>The events of the TLS session (System.Data.EvdeFen.GoogleAnalytics.TlsOptions.cs): alerts, data in and out,
	/// the handshake's start and end, the server's and the client's certificate to accept, messages.</summary>
	internal interface ITlsEventSink
	{
		void OnAlert(int code, string description);
		void OnDataReceived(byte[] buffer, int offset, int count);
		void OnDataSent(byte[] buffer, int offset, int count);
		void OnHandshakeStart();
		void OnHandshakeEnd();
		void OnServerCertificate(byte[] encoded, string subject, string issuer, string status, bool[] accept);
		void OnClientCertificate(byte[] encoded, string subject, string issuer, string status, bool[] accept);
		void OnMessage(string message);
	}

	/// <summary>The events of the AS2 receiver: errors, CEM requests and responses, incoming and payload files, message
	/// events, the SSL status and the server certificate to accept, the payload's log.</summary>
	internal interface IReceiverEvents
	{
		void OnError(int code, string message);
		void OnCemRequest(string requestId, string partner);
		void OnCemResponse(string requestId, string partner);
		void OnIncomingFile(string name, string path, bool[] isDuplicate);
		void OnMessageEvent(string name, string value, string type, string detail);
		void OnPayloadFile(string name, string path, string type, byte[] data);
		void OnSslStatus(string message);
		void OnSslServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool[] accept);
		void OnPayloadLog(string name, byte[] data);
	}

	/// <summary>The events of the remote command channel (ExecChannel2): status, messages, errors and the command's
	/// error and output data.</summary>
	internal interface ExecOutputSink
	{
		void OnStatus(int code, string text);
		void OnMessage(int code, string text);
		void OnError(int code, string text);
		void OnErrorData(byte[] data);
		void OnOutputData(byte[] data);
	}

	/// <summary>The events of the AS4 client (System.Data.EvdeFen.Googleanalytics.As4Adapters.cs): its log, the signing and
	/// encryption certificates it needs, errors, warnings, steps, progress, information, the message sent, chunks
	/// received, the response code and the security tokens.</summary>
	internal interface IAs4ClientListener
	{
		void OnLog(string name, string text);
		void OnSigningCertificateNeeded(string a, string b, string c, string d);
		void OnEncryptionCertificateNeeded(string a, string b, string c, byte[] data);
		void OnError(int code, string message);
		void OnWarning(int code, string message);
		void OnStepCompleted(int step);
		void OnProgress(int progress, string message);
		void OnInfo(string name, string message);
		void OnMessageSent(string a, string b, string c, string d, string e, bool flag);
		void OnCodeReceived(int code);
		void OnChunkReceived(int direction, long total, int count, byte[] data);
		void OnTokenEvent(string name, string[] values, string text, bool[] flags);
	}

	/// <summary>The events of the AS4 server: its log, the certificates it needs, progress and the security tokens.</summary>
	internal interface IAs4ServerListener
	{
		void OnLog(string name, string text);
		void OnSigningCertificateNeeded(string a, string b, string c, string d);
		void OnEncryptionCertificateNeeded(string a, string b, string c, byte[] data);
		void OnProgress(int progress, string message);
		void OnTokenEvent(string name, string[] values, string text, bool[] flags);
	}
}
