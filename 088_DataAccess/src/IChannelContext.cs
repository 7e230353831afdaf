namespace DataAccess
{
	/// <summary>
	/// What SftpChannel, its one caller, reports to the session that runs it (SftpFileSystem, MultiplexedChannel; the
	/// channel takes the transport as its context when it is one, or the MultiplexedChannel that opens it): the operation's
	/// start, progress, status, error and directory entries, its end per operation type, a warning (yv), the label of a new
	/// operation (FX) and whether a transfer closes the caller's stream when it ends (cL). The signatures are those of the calls.
	/// </summary>
	internal interface IChannelContext
	{
		// the id of a new operation (CreateOperation: request.gpg)
		string FX();

		// ProcessUpload/ProcessDownload: whether the stream given for the transfer is closed at its end (request.gox)
		bool cL();

		// a warning (a skipped start offset, a statvfs failure, a file time not set)
		void yv(int code, string message);

		// an operation failed
		void Xd(string operationId, int code, string message, string localPath, string remotePath);

		// a transfer or listing starts
		void Xv(string operationId, int direction, string localPath, string remotePath, string directory, string[] startInfo);

		// a transfer's progress; cancel[0] stops it
		void H(string operationId, int direction, string localPath, string remotePath, string directory, long bytesTransferred, int percentDone, byte[] data, bool[] cancel);

		// a transfer's or listing's status at its end
		void XZ(string operationId, int direction, string localPath, string remotePath, string directory);

		// ProcessListDirectory: one entry
		void eQ(string operationId, DnsRecord entry);

		// the end of an operation: open (NO), delete (NX), set attributes (Ny), remove directory (NN)
		void NO(string operationId, int code, string message, string remotePath, string directory);

		void NX(string operationId, int code, string message, string remotePath, string directory);

		void Ny(string operationId, int code, string message, string remotePath, string directory);

		void NN(string operationId, int code, string message, string remotePath, string directory);

		// the end of a rename
		void Xc(string operationId, int code, string message, string remotePath, string directory, string newPath);

		// the end of a download (Xe) or an upload (XW, Xu)
		void Xe(string operationId, int code, string message, string localPath, string remotePath, string directory);

		void XW(string operationId, int code, string message, string localPath, string remotePath, string directory);

		void Xu(string operationId, int code, string message, string localPath, string remotePath, string directory);

		// the end of a make directory (tI) or a directory listing (tG)
		void tI(string operationId, int code, string message, string directory);

		void tG(string operationId, int code, string message, string directory);
	}
}
