namespace DataAccess
{
	/// <summary>
	/// MultiplexedChannel's members under the names SftpChannel calls through IChannelContext, where a call shows the pairing:
	/// FX the new operation's id (NextChannelId, the ids CancelOperation looks up), H the progress with cancel
	/// (ReportFileDataWithAck, the one member of that shape), Xv the start (ReportFileList, as ScpTransferSession reports a
	/// directory's start), XZ the status (ReportListEntry, as ScpTransferSession reports a file's or directory's end, direction
	/// 1, local, remote, directory), Xe the end of a download (ReportFileOpened, as ScpTransferSession ends its download),
	/// Xd the error (ReportDetailedError, the other 5-argument member that does not end the operation), eQ an entry (ReportEntry).
	/// The other nine ends of operations (Xc, XW, Xu; NO, NX, Ny, NN; tI, tG) are in MultiplexedChannel.State.cs; cL and yv
	/// come from the base.
	/// </summary>
	internal sealed partial class MultiplexedChannel
	{
		string IChannelContext.FX() { return NextChannelId(); }

		void IChannelContext.H(string operationId, int direction, string localPath, string remotePath, string directory, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) { ReportFileDataWithAck(operationId, direction, localPath, remotePath, directory, bytesTransferred, percentDone, data, cancel); }

		void IChannelContext.Xv(string operationId, int direction, string localPath, string remotePath, string directory, string[] startInfo) { ReportFileList(operationId, direction, localPath, remotePath, directory, startInfo); }

		void IChannelContext.XZ(string operationId, int direction, string localPath, string remotePath, string directory) { ReportListEntry(operationId, direction, localPath, remotePath, directory); }

		void IChannelContext.Xe(string operationId, int code, string message, string localPath, string remotePath, string directory) { ReportFileOpened(operationId, code, message, localPath, remotePath, directory); }

		void IChannelContext.Xd(string operationId, int code, string message, string localPath, string remotePath) { ReportDetailedError(operationId, code, message, localPath, remotePath); }

		void IChannelContext.eQ(string operationId, DnsRecord entry) { ReportEntry(operationId, entry); }
	}
}
