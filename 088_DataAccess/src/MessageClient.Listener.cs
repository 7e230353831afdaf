namespace DataAccess
{
	// The listener of MessageClient (the AS2 sender's events, in MessageClient's order) and the event interface MessageClient is
	// listed under, with the members the calls name, as ComponentClients.cs holds ReceiptClient's (no implementer is in the repo;
	// no caller names a member of MessageClientBase, so it stays empty).
	internal interface MessageClientBase
	{
	}

	internal interface IMessageListener
	{
		// OnTransferStatus, OnProcessed, OnCompleted, OnPartHeader
		void f(int code, string text);
		void L(int code, string text);
		void f(int code);
		void K(int code, string text);
		// OnSubject, OnContentBlock
		void V(string name, string value);
		void e(string name, byte[] data);
		// OnSignedMessage, OnReceiptBody, OnMdnReceived
		void f(string first, string second, string third, string fourth, string fifth, bool flag);
		void f(string first, string second, string third, byte[] data);
		void Y(byte[] data, string first, string second, string third, bool[] flags);
		// OnError, OnCountChange, OnDataChunk
		void L(string message);
		void K(int count);
		void L(int code, long position, int length, byte[] data);
	}
}
