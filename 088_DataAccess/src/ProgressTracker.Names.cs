namespace DataAccess
{
	/// <summary>
	/// ProgressTracker (StreamConnection.cs) under its callers' names, one line each over its own: the total of the
	/// transfer is l (XmppClient sets a file transfer's size from the offer's "size") and total (the SMTP client before a
	/// send), where FileTransfer calls SetTotalBytes; the percent done is V(bytes) (Pop3Client, ImapClient, XmppClient's
	/// chunk events) and GetPercent(bytes) (the SMTP client's), where FileTransfer calls UpdatePercent.
	/// </summary>
	internal partial class ProgressTracker
	{
		public long l { get { return totalBytes; } set { SetTotalBytes(value); } }

		public long total { get { return totalBytes; } set { SetTotalBytes(value); } }

		public int V(long bytesTransferred) { return UpdatePercent(bytesTransferred); }

		public int GetPercent(long bytesTransferred) { return UpdatePercent(bytesTransferred); }
	}
}
