namespace DataAccess
{
	/// <summary>
	/// SftpFileSystem's members under the names its SftpChannel calls through IChannelContext, paired by signature: the
	/// label, error, progress, start, status and entry members are the only ones of their shape. The ten end-of-operation
	/// members are all empty in SftpFileSystem; they stand in the order of MultiplexedChannel's (by shape: 6, 6, 6, 5, 5, 4, 4, 5,
	/// 6, 5 arguments), whose first is Xe (ScpTransferSession ends its download with it), and are paired by shape so; which of
	/// the others is which no call shows, and each pairing does the same here (nothing). cL and yv come from the base (ChannelSession).
	/// </summary>
	internal sealed partial class SftpFileSystem
	{
		string IChannelContext.FX() { return GetSessionLabel(); }

		void IChannelContext.Xd(string operationId, int code, string message, string localPath, string remotePath) { ForwardError(operationId, code, message, localPath, remotePath); }

		void IChannelContext.H(string operationId, int direction, string localPath, string remotePath, string directory, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) { ForwardTransferProgress(operationId, direction, localPath, remotePath, directory, bytesTransferred, percentDone, data, cancel); }

		void IChannelContext.Xv(string operationId, int direction, string localPath, string remotePath, string directory, string[] startInfo) { ForwardTransferStart(operationId, direction, localPath, remotePath, directory, startInfo); }

		void IChannelContext.XZ(string operationId, int direction, string localPath, string remotePath, string directory) { ForwardStatus(operationId, direction, localPath, remotePath, directory); }

		void IChannelContext.eQ(string operationId, DnsRecord entry) { ForwardDirectoryEntry(operationId, entry); }

		void IChannelContext.Xc(string operationId, int code, string message, string remotePath, string directory, string newPath) { OnCertificatePrompt(operationId, code, message, remotePath, directory, newPath); }

		void IChannelContext.Xe(string operationId, int code, string message, string localPath, string remotePath, string directory) { OnHostKeyPrompt(operationId, code, message, localPath, remotePath, directory); }

		void IChannelContext.XW(string operationId, int code, string message, string localPath, string remotePath, string directory) { OnPasswordPrompt(operationId, code, message, localPath, remotePath, directory); }

		void IChannelContext.Xu(string operationId, int code, string message, string localPath, string remotePath, string directory) { OnTransferNotice(operationId, code, message, localPath, remotePath, directory); }

		void IChannelContext.NO(string operationId, int code, string message, string remotePath, string directory) { OnChannelData(operationId, code, message, remotePath, directory); }

		void IChannelContext.NX(string operationId, int code, string message, string remotePath, string directory) { OnAuthResult(operationId, code, message, remotePath, directory); }

		void IChannelContext.Ny(string operationId, int code, string message, string remotePath, string directory) { OnSessionNotice(operationId, code, message, remotePath, directory); }

		void IChannelContext.NN(string operationId, int code, string message, string remotePath, string directory) { OnFileNotice(operationId, code, message, remotePath, directory); }

		void IChannelContext.tI(string operationId, int code, string message, string directory) { OnDebugMessage(operationId, code, message, directory); }

		void IChannelContext.tG(string operationId, int code, string message, string directory) { OnPassiveEvent(operationId, code, message, directory); }
	}
}
