namespace DataAccess
{
	/// <summary>
	/// The events of the SFTP client (SftpFileSystem, its one caller, takes its owner as the listener when the owner is one and
	/// fires them from its On*/Notify* members): the signatures are those of its calls.
	/// </summary>
	internal interface IFileSystemEvents
	{
		// OnProtocolMessage(code, message)
		void eA(int code, string message);

		// OnPrompt(source, code, message, detail)
		void Qy(string source, int code, string message);

		// AddDirectoryEntry: the entry's name, type, authoritative, TTL, data and cached flags
		void Xs(string name, string recordType, bool authoritative, long ttl, string data, bool cached);

		// OnWarning(code, message)
		void eP(int code, string message);

		// NotifyStatus(direction, localPath, remotePath)
		void Qt(int direction, string localPath, string remotePath);

		// NotifyError(code, message, localPath, remotePath)
		void Bt(int code, string message, string localPath, string remotePath);

		// NotifyTransferStart(direction, localPath, remotePath)
		void QB(int direction, string localPath, string remotePath);

		// NotifyTransferProgress: cancel[0] stops the transfer
		void m(int direction, string localPath, string remotePath, long bytesTransferred, int percentDone, byte[] data, bool[] cancel);
	}
}
