namespace DataAccess
{
	/// <summary>
	/// ProgressTracker (StreamConnection.cs) under its callers' names (ga12a), one line each over its own: the total of the
	/// transfer is l (XmppClient sets a file transfer's size from the offer's "size") and total (the SMTP client before a
	/// send), where FileTransfer calls SetTotalBytes; the percent done is V(bytes) (Pop3Client, ImapClient, XmppClient's
	/// chunk events) and GetPercent(bytes) (the SMTP client's), where FileTransfer calls UpdatePercent.
	/// </summary>
	internal static class ProgressTrackerNames
	{
		extension(ProgressTracker tracker)
		{
			public long l { get { return tracker.totalBytes; } set { tracker.SetTotalBytes(value); } }

			public long total { get { return tracker.totalBytes; } set { tracker.SetTotalBytes(value); } }

			public int V(long bytesTransferred) { return tracker.UpdatePercent(bytesTransferred); }

			public int GetPercent(long bytesTransferred) { return tracker.UpdatePercent(bytesTransferred); }
		}
	}
}
