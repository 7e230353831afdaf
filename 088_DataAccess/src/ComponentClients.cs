namespace DataAccess
{
	// The listeners of two component wrappers (ReceiptClient over AS2Receiver, DocumentClient over SessionConnector) and the
	// event interface ReceiptClient is listed under, with the members the calls name, as WrapperListeners.cs holds those of
	// src/DataAccess.Wrappers.cs's wrappers (no implementer is in the repo; where no caller names a member the interface stays empty).

	/// <summary>Events of the receipt wrapper ReceiptClient (no caller names them).</summary>
	internal interface ReceiptClientBase
	{
	}

	/// <summary>Listener of ReceiptClient (the AS2 receiver's events, in ReceiptClient's order).</summary>
	internal interface IReceiptListener
	{
		void Q(string name, string value);
		void P(string name, string value);
		void v(string name, string value, bool[] flags);
		void e(int code, string text);
		void d(string name, byte[] data);
		void l(string first, string second, string third, string fourth);
		void n(string first, string second, string third, byte[] data);
		void l(byte[] data, string first, string second, string third, bool[] flags);
		void P(string message);
	}

	/// <summary>Listener of DocumentClient (the session connector's events, in DocumentClient's order).</summary>
	internal interface IDocumentListener
	{
		void E(string name, int code, string text);
		void f(string name, string path, bool flag, long size, string text);
		void f(int count);
		void f(int code, string text);
		void L(string name, byte[] data);
		void K(int code, string text);
		void f(string first, string second, string third, byte[] data);
		void L(byte[] data, string first, string second, string third, bool[] flags);
		void L(string message);
		void K(int value);
		void L(int code, long position, int length, byte[] data);
	}
}
