namespace DataAccess
{
	/// <summary>
	/// The events of the SFTP server (SftpSubsystemServer, its one caller, takes its owner as the sink when the owner is one and
	/// calls it from each of its On*/Notify* members): the signatures are those of its calls; out values come back in the arrays.
	/// </summary>
	internal interface SftpEventSink
	{
		// OnAccepting(address, port, accept)
		void QK(string address, int port, bool[] accept);

		// OnLog(connectionId, level, message)
		void QH(string connectionId, int level, string message);

		// ForwardKeyboardInteractive: the authentication request
		void c(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDirectory, string keyAlgorithm);

		// NotifyChannelStatus(connectionId, message)
		void ed(string connectionId, string message);

		// NotifyChannelExtended(connectionId, level, message, logType)
		void BB(string connectionId, int level, string message, string logType);

		// NotifyRequestData
		void F(string connectionId, int code, string description, int[] results, string[] names, string[] values, string[] extra);

		// OnDisconnected(connectionId, code, description)
		void QQ(string connectionId, int code, string description);

		// NotifyFileOpen
		void Xj(string connectionId, string user, string path, int code, string[] values, int[] status);

		// NotifyDirectoryOpen
		void Ne(string connectionId, string user, string path, bool beforeExec, int[] status);

		// NotifyPathOperation
		void Nc(string connectionId, string user, string path, string newPath, int[] status);

		// NotifyAttributeChange: the attributes go out and come back in the arrays
		void O(string connectionId, string user, string path, int flags, int[] fileType, long[] size, string[] owner, string[] group, int[] permissions, long[] accessTime, long[] changeTime, long[] modifiedTime, int[] userId, int[] groupId, string[] extra, int[] status);

		// NotifyAttributeQuery
		void N(string connectionId, string user, string path, int fileType, long size, string owner, string group, int permissions, long accessTime, long changeTime, long modifiedTime, int userId, int groupId, string extra, bool beforeExec, int[] status);

		// NotifyEntryListing
		void Nu(string connectionId, string user, string path, bool beforeExec, int[] status);

		// NotifyAttributeSet
		void X(string connectionId, string user, string path, int fileType, long size, string owner, string group, int permissions, long accessTime, long changeTime, long modifiedTime, int userId, int groupId, string extra, bool beforeExec, int[] status);

		// NotifyFileCreate
		void O(string connectionId, string user, string path, int desiredAccess, int flags, int fileType, long size, string owner, string group, int permissions, long accessTime, long changeTime, long modifiedTime, int userId, int groupId, string extra, string[] handle, bool beforeExec, int[] status);

		// NotifyFileRead
		void XG(string connectionId, string user, string handle, long offset, int length, int[] status);

		// NotifyFileWrite
		void XI(string connectionId, string user, string handle, long offset, bool beforeExec, int[] status);

		// NotifyLinkOperation
		void A(string connectionId, string user, string path, string target, int linkType, bool beforeExec, int[] status);

		// NotifyPathCheck
		void NW(string connectionId, string user, string path, bool beforeExec, int[] status);
	}
}
