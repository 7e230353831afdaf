namespace DataAccess
{
	/// <summary>
	/// The events of the SCP client (ScpTransferClient, its one caller, takes its owner as the listener when the owner is one and
	/// fires them from its On*/Notify* members): the signatures are those of its calls.
	/// </summary>
	internal interface TransferListener
	{
		// OnConnected(code, description)
		void ej(int code, string description);

		// OnHeaderReceived(name, code, value, detail)
		void QX(string name, int code, string value);

		// OnDisconnected(code, description)
		void eG(int code, string description);

		// NotifyFileComplete(direction, localPath, remotePath, detail)
		void By(int direction, string localPath, string remotePath, string detail);

		// NotifyError(code, message, localPath, remotePath, detail)
		void Nr(int code, string message, string localPath, string remotePath, string detail);

		// NotifyFileStart(direction, localPath, remotePath, detail, extra)
		void Nv(int direction, string localPath, string remotePath, string detail, string[] extra);

		// NotifyProgress(direction, localPath, remotePath, detail, bytesTransferred, percentDone, data)
		void I(int direction, string localPath, string remotePath, string detail, long bytesTransferred, int percentDone, byte[] data);
	}
}
