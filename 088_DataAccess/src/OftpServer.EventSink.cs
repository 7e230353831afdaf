namespace DataAccess
{
	/// <summary>
	/// The owner a component raises its events on (the object that made it, when it implements this). OftpServer's
	/// Raise/On methods give the shapes of B file start, e file end, KN accepting, KX closing, Ky disconnected, Kt log,
	/// N file header, Xm data, tB answer, IB closed, L start of session, B end of file, KB file acceptance, B end of session;
	/// As2Sender's Forward methods those of the Fire events.
	/// </summary>
	internal interface EventSink
	{
		void B(string connectionId, string localId, string remoteId, int count, int[] codes, bool[] flags, int[] types, string[] values);
		void e(string connectionId, string localId, string remoteId, string fileName, string description, bool[] flags, string[] values, bool[] options, int[] codes, string[] texts);
		void KN(string address, int port, bool[] accept);
		void KX(string connectionId, int code, string description);
		void Ky(string connectionId, int code, string description);
		void Kt(string connectionId, int level, string message);
		void N(string connectionId, int direction, string localId, string remoteId, string fileName, string description, string dateTime, int recordFormat, string origin, long size, string destination, bool[] accept);
		void Xm(string connectionId, int direction, byte[] data, int length, string text);
		void tB(string connectionId, int code, string command, string text);
		void IB(string connectionId);
		void L(string connectionId, int direction, string[] values, string localId, string remoteId, string password, string description);
		void B(string connectionId, int direction, string localId, string remoteId, string fileName, string dateTime, string destination, long size, byte[] hash);
		void KB(string connectionId, string fileName, int code);
		void B(string connectionId, string localId, string remoteId, string fileName, string dateTime, string destination, int code, string text, string[] values, string origin, int count);
		void FireError(int code, string message);
		void FireNotice(int code, string message);
		void FireWarning(int code, string message);
		void FireSignal(string name, string message);
		void FireProgressStart(int value);
		void FireProgressEnd(int value);
		void FireBlockRead(int value, long position, int length, byte[] data);
		void FirePayloadLog(string value, byte[] data);
		void FirePayloadFile(string first, string second, string third, byte[] data);
	}
}
