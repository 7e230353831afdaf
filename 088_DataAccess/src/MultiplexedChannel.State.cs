namespace DataAccess
{
	/// <summary>
	/// MultiplexedChannel's state and the names it reads from its bases, as MultiplexedChannel.cs calls them: one default
	/// channel per ChannelType (0 shell, 1 exec, 2 SCP, 3 SFTP, as GetChannelTypeName numbers them), the session's channel
	/// table and counters under the short names OpenNewChannel uses where SftpFileSystem opens its channel with the long ones,
	/// the listener V (the owner, as SftpFileSystem takes its IFileSystemEvents) and IChannelContext's nine ends of operations.
	/// </summary>
	internal sealed partial class MultiplexedChannel
	{
		// the default channels of each ChannelType (RunOperation's cases 1, 3, 5/7 and 9-31)
		private ShellChannel J;
		private ExecChannel c;
		private ScpTransferSession x;
		private SftpChannel gyn;
		// the ChannelType RequireChannelType checks (0 SShell, 1 SExec, 2 SCP, 3 Sftp)
		private int gyl;
		// the counter of NextChannelId
		private int gym;
		// the entries ReportEntry keeps for the last listing (RunOperation clears it before a listing)
		private ObjectList3 gyo = new ObjectList3();
		// the pending operations by id (RunOperation adds, the Report*s of an end remove, CancelPending waits on them)
		private System.Collections.Hashtable n = new System.Collections.Hashtable();
		// the IgnoreEntries setting: record types ReportEntry skips
		private string[] q = new string[0];
		// the FileAttributes RunOperation reads (case 17) and writes (case 18)
		private SftpFileAttributes G;
		// the result of the exists check (RunOperation's case 16)
		private bool N;
		// IsClosed: the SCP disconnect has started (Disconnect, ChannelType 2)
		private bool O;
		// the SFTP disconnect has started (Disconnect, ChannelType 3)
		private bool X;

		// SshTransport's channel table, as SftpFileSystem's channel open probes and fills it (channels)
		private System.Collections.Hashtable gsf { get { return channels; } }
		// SshTransport's GetChannels (the table SessionChannelBase.Open adds a channel to)
		private System.Collections.Hashtable Xf() { return GetChannels(); }
		// SshTransport's next channel id (nextChannelId, as SftpFileSystem's channel open)
		private int P { get { return nextChannelId; } set { nextChannelId = value; } }
		// SshTransport's GetMaxChannelCount, the id's modulus in SftpFileSystem's channel open
		private int XT() { return GetMaxChannelCount(); }
		// SshTransport's GetMaxWindowSize, SetWindow's second argument in SftpFileSystem's channel open
		private int Xg() { return GetMaxWindowSize(); }
		// SshTransport's GetMaxPacketSize, SetWindow's third argument in SftpFileSystem's channel open
		private int XR() { return GetMaxPacketSize(); }
		// SshTransport's GetLogSftpFileData, DescribePacket's fourth argument in SftpFileSystem's log of a packet
		private new bool g() { return GetLogSftpFileData(); }

		// the listener: the owner when it takes the events (SftpFileSystem's IFileSystemEvents listener, ScpTransferClient's TransferListener)
		private IMultiplexedChannelEvents V { get { return owner as IMultiplexedChannelEvents; } }

		// the constructor's part: the four default channels, sized as OpenNewChannel sizes a new one
		protected internal override void OnInitialize()
		{
			base.OnInitialize();
			J = new ShellChannel("0");
			c = new ExecChannel("1");
			x = new ScpTransferSession("2");
			gyn = new SftpChannel("3");
			J.SetWindow(0, Xg(), XR());
			c.SetWindow(1, Xg(), XR());
			x.SetWindow(2, Xg(), XR());
			gyn.SetWindow(3, Xg(), XR());
		}

		// the ChannelType setting RequireChannelType asks for ("Set ChannelType and try again"), numbered as GetChannelTypeName
		protected internal override string HandleChannelRequest(SettingRequest request)
		{
			if (!request.a("ChannelType")) return base.HandleChannelRequest(request);
			if (request.S()) return gyl + "";
			gyl = request.J();
			return "";
		}

		// IChannelContext's ends of operations, paired with SftpChannel's Process* by the order of MultiplexedChannel's
		// Report* members (Execute, Download, Upload, Append, then CreateFile to UpdateFileAttributes as HandleRequest lists them);
		// Xu ends transfer type 4, which Upload starts (RunOperation 28: AwaitTransfer(true, ...)), XW type 5, AppendFile's
		void IChannelContext.NO(string operationId, int code, string message, string remotePath, string directory) { ReportFileMoved(operationId, code, message, remotePath, directory); }
		void IChannelContext.NX(string operationId, int code, string message, string remotePath, string directory) { ReportDirectoryEntry(operationId, code, message, remotePath, directory); }
		void IChannelContext.Ny(string operationId, int code, string message, string remotePath, string directory) { ReportFileTime(operationId, code, message, remotePath, directory); }
		void IChannelContext.NN(string operationId, int code, string message, string remotePath, string directory) { ReportLink(operationId, code, message, remotePath, directory); }
		void IChannelContext.Xc(string operationId, int code, string message, string remotePath, string directory, string newPath) { ReportSymLink(operationId, code, message, remotePath, directory, newPath); }
		void IChannelContext.Xu(string operationId, int code, string message, string localPath, string remotePath, string directory) { ReportFileWritten(operationId, code, message, localPath, remotePath, directory); }
		void IChannelContext.XW(string operationId, int code, string message, string localPath, string remotePath, string directory) { ReportFileRemoved(operationId, code, message, localPath, remotePath, directory); }
		void IChannelContext.tI(string operationId, int code, string message, string directory) { ReportDirectoryStatus(operationId, code, message, directory); }
		void IChannelContext.tG(string operationId, int code, string message, string directory) { ReportAttributes(operationId, code, message, directory); }
	}

	/// <summary>
	/// MultiplexedChannel's listener V, with the members it calls (no part holds the type): the session's status,
	/// disconnect and errors, a channel's stdout and stderr, directory entries, a transfer's start, progress and status,
	/// and the end of each operation.
	/// </summary>
	internal interface IMultiplexedChannelEvents
	{
		// OnStatusChanged
		void B(int code, string message);
		// ReportFileInfo
		void K(string operationId, int code, string message);
		// OnDisconnected
		void I(int code, string message);
		// ReportError, ReportStatus, ReportDetailedError
		void u(string operationId, int code, string message, string remotePath, string localPath);
		// ReportStreamData: a channel's stdout
		void Q(string operationId, byte[] data);
		// ReportExtendedData: a channel's stderr
		void N(string operationId, byte[] data);
		// ReportEntry: a directory entry
		void Y(string operationId, string name, string recordType, bool authoritative, long ttl, string data, bool cached);
		// ReportListEntry: a transfer's status (IChannelContext.XZ)
		void D(string operationId, int direction, string localPath, string remotePath, string directory);
		// ReportFileList: a transfer's start (IChannelContext.Xv)
		void B(string operationId, int direction, string localPath, string remotePath, string directory, string[] startInfo);
		// ReportFileData(WithAck): a transfer's progress (IChannelContext.H)
		void d(string operationId, int direction, string localPath, string remotePath, string directory, long bytesTransferred, int percentDone, byte[] data, bool[] cancel);
		// ReportFileResult: the end of an Execute with the exit status (ShellChannel, ExecChannel)
		void G(string operationId, int code, string message, int exitStatus);
		// ReportFileOpened: the end of a Download (ScpTransferSession.ReceiveFiles, IChannelContext.Xe)
		void I(string operationId, int code, string message, string localPath, string remotePath, string directory);
		// ReportFileWritten: the end of an Upload (ScpTransferSession.SendFiles, IChannelContext.Xu)
		void Q(string operationId, int code, string message, string localPath, string remotePath, string directory);
		// ReportFileRemoved: the end of an Append (IChannelContext.XW)
		void N(string operationId, int code, string message, string localPath, string remotePath, string directory);
		// ReportFileMoved: the end of a CreateFile (IChannelContext.NO)
		void y(string operationId, int code, string message, string remotePath, string directory);
		// ReportDirectoryEntry: the end of a DeleteFile (IChannelContext.NX)
		void K(string operationId, int code, string message, string remotePath, string directory);
		// ReportAttributes: the end of a ListDirectory (IChannelContext.tG)
		void x(string operationId, int code, string message, string directory);
		// ReportDirectoryStatus: the end of a MakeDirectory (IChannelContext.tI)
		void T(string operationId, int code, string message, string directory);
		// ReportLink: the end of a RemoveDirectory (IChannelContext.NN)
		void x(string operationId, int code, string message, string remotePath, string directory);
		// ReportSymLink: the end of a RenameFile (IChannelContext.Xc)
		void T(string operationId, int code, string message, string remotePath, string directory, string newPath);
		// ReportFileTime: the end of an UpdateFileAttributes (IChannelContext.Ny)
		void r(string operationId, int code, string message, string remotePath, string directory);
	}
}
