namespace DataAccess
{
	// the owner that OAuthAuthorizer raises its events to (it takes its owner as one when it is one); each member matches
	// its one call in OAuthAuthorizer's relays and On* overrides, which pass their arguments on unchanged
	internal interface oUU
	{
		void f(string path, string query, string[] headers, string[] body);
		void f(string[] urls, string[] commands);
		void L(int code, string description);
		void l(string name, int status, string description);
		void r(string name, bool[] accept);
		void K(int code, string description);
		void e(string name, string value);
		void Y(string first, string second, string third, string fourth, string fifth, bool flag);
		void b(int direction);
		void L(int direction, long bytesTransferred, int percentDone, byte[] text);
		void P(int direction);
		void V(int level, string message);
		void n(string location, int code, string description);
		void y(int code, string name, string value);
	}
}
