namespace DataAccess
{
	/// <summary>Events of the FTP server, under the names FtpServer calls on its owner (its OnLog and Raise* methods, in their
	/// order, with their parameter types; no implementer is in the repo), as ComponentClients' listeners are written.</summary>
	internal interface ServerEventSink
	{
		void ye(string connectionId, int level, string message);
		void NB(string connectionId, int level, string message, string type);
		void yu(string connectionId, int code, string text);
		void NK(string connectionId, string path, string name, string[] entries);
		void L(string connectionId, string path, string name, bool isDirectory, int[] codes, string[] texts);
		void Xt(string connectionId, string path, bool flag, int[] codes, string[] texts);
		void O(string connectionId, string path, string name, bool flag, string[] first, string[] second, int[] codes, string[] texts);
		void XB(string connectionId, string path, bool flag, int[] codes, string[] texts);
		void XK(string connectionId, string path, bool flag, int[] codes, string[] texts);
		void v(string connectionId, string path, long size, bool flag, string[] first, int[] codes, string[] texts);
		void s(string connectionId, string path, bool flag, string[] first, int[] codes, string[] texts);
		void j(string connectionId, string path, bool flag, string[] first, int[] codes, string[] texts);
		void G(string connectionId, string path, string name, bool flag, int[] codes, string[] texts);
		void X(string connectionId, string path, long size, bool first, bool second, bool third, string[] values, int[] codes, string[] texts);
		void X(string connectionId, string path, int mode, string first, string second, string[] values, string[] texts, bool[] flags);
		void cy(string connectionId);
		void ct(string connectionId);
		void yW(string connectionId, int code, bool[] accept);
		void yc(string connectionId, string command, int code);
		void XQ(string connectionId, string path, int direction, long position, byte[] data);
		void XH(string connectionId, string command, int code, int status, string text);
	}
}
