namespace DataAccess
{
	/// <summary>
	/// The owner MllpClient raises its events on (the component that made it); MllpClient's calls give each event's shape,
	/// as 089's MllpClientReceiver raises the same ten on its ReceiverEvents owner.
	/// </summary>
	internal interface MllpClientComponent
	{
		void FireConnected(int code, string message);
		void FireError(string methodName, int error, string errorDescription);
		void FireWarning(int code, string message);
		void FireDisconnected(int code, string message);
		void FireLog(int logLevel, string logMessage, string logType);
		void FireAcknowledgement(bool positive);
		void FireCommit(bool[] commit);
		void FireStartTransfer();
		void FireTransfer(long position, byte[] data);
		void FireEndTransfer();
	}

	internal partial class ChannelBase
	{
		// An error caught in a receive callback (MllpClient's and MllpConnection's OnDataReceived): told as the error event, not thrown (FireError).
		public void HandleException(System.Exception error) { FireError(error); }
	}

	internal partial class ByteBuffer
	{
		// MllpClient's and MllpConnection's names: Clear empties the buffer (Reset), Append adds bytes (AppendBytes).
		public void Clear() { Reset(); }

		public ByteBuffer Append(byte[] bytes) { return AppendBytes(bytes); }
	}
}
