namespace DataAccess
{
	// The events of OftpSession2 (its owner implements them), with the arguments OftpSession2 raises them; 089's OftpSession2
	// raises the same set on its listener (names from 089's Notify* methods)
	internal interface IOftpEventSink
	{
		// an end-to-end response: file, timestamp, destination, originator, creator, reason code and text, payload, secondary payload, direction (089: NotifyFileReceiving)
		void v(string fileName, string timestamp, string destination, string originator, string creator, int reasonCode, string reasonText, string[] payload, string secondaryPayload, int direction);
		// an error: code and message (089: NotifyError)
		void rI(int code, string message);
		// a transfer ended: direction, file, virtual file, timestamp, destination, originator, reason code and text, bytes, content, accept (089: NotifyFileCompleted)
		void t(int direction, string fileName, string virtualFile, string timestamp, string destination, string originator, int reasonCode, string reasonText, long byteCount, string content, bool[] accept);
		// a transfer starts: direction, files, virtual file, timestamp, destination, originator (089: NotifyFileOffer)
		void Xy(int direction, string[] fileNames, string virtualFile, string timestamp, string destination, string originator);
		// transfer progress: direction, file, virtual file, timestamp, destination, originator, bytes, data (089: NotifyDataChunk)
		void t(int direction, string fileName, string virtualFile, string timestamp, string destination, string originator, long byteCount, byte[] chunk);
		// a file's code (089: NotifyFileAttributes)
		void rm(string fileName, int code);
		// a file offered: virtual file, timestamp, destination, originator, accept, file names, overwrite, reason code and text (089: NotifyFileNegotiation)
		void t(string virtualFile, string timestamp, string destination, string originator, bool[] accept, string[] fileNames, bool[] overwrite, int[] reasonCode, string[] reasonText);
		// a packet sent or received: direction, data, packet type, packet name (089: NotifyRawPacket)
		void tt(int direction, byte[] data, int packetType, string packetName);
		// a log line: level, message, source (089: NotifyLog)
		void KO(int level, string message, string source);
	}
}
