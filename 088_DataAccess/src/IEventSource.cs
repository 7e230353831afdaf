namespace DataAccess
{
	// the owner that TransferClient raises its transfer events to (it takes its owner as one when it is one); each member
	// matches its one call in TransferClient's On* hooks (087's TransferCore raises the same to its ITransferEvents)
	internal partial interface IEventSource
	{
		void QP(int direction);
		void yv(int code, string text);
		void ye(string name, string value);
		void XA(int code, string message, string details);
		void Xy(int direction, long bytesTransferred, long total, int percent);
		void QZ(int direction);
		void Xt(int direction, long position, int length, byte[] data);
	}
}
