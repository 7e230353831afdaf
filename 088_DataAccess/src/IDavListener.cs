namespace DataAccess
{
	// the owner that DavRequest raises its events to (it takes its owner as one when it is one); each member matches its
	// one call in DavRequest: the transfer (NL, as 087's HttpClientCore.RaiseTransferData), the connection-status, start/end
	// and error events, the header (QX), redirect (QN), status line (tF), log (tA), cookie (d), property names (Qy) and the
	// resources of a multistatus response (Z)
	internal interface IDavListener
	{
		void NL(int direction, long transferred, int percentDone, byte[] data);
		void tm(string name, int code, string text);
		void KZ(int code, string text);
		void QO(int code, string text);
		void QX(string name, string value);
		void QN(string location, bool[] accept);
		void tF(string version, int code, string reason);
		void tA(int level, string message, string source);
		void LO(int direction);
		void LX(int direction);
		void Qt(int code, string text);
		void d(string name, string value, string expires, string domain, string path, bool secure);
		void Qy(string href, string xml);
		void Z(string href, string displayName, string language, string length, string contentType, string lastModified);
	}
}
