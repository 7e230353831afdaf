namespace DataAccess
{
	// The HTTP request's events (IHttpContext) under the names of the listeners that receive them, one
	// line each. AnalyticsRequestHandler lists them in the interface's order; TimeoutLogSink in its own,
	// paired by argument shapes and by the request events it relays (header, redirect, cookie, status line,
	// data, start and end of a transfer; of its three (code, text) events the first is the connection's).
	internal partial class AnalyticsRequestHandler
	{
		void IHttpContext.uZ(int code, string text) { OnPageStarted(code, text); }
		void IHttpContext.QZ(string connectionEvent, int code, string text) { OnRequestSent(connectionEvent, code, text); }
		void IHttpContext.WO(int code, string text) { OnStatusLine(code, text); }
		void IHttpContext.Pe(int direction) { OnRetry(direction); }
		void IHttpContext.WX(int code, string text) { OnWarning(code, text); }
		void IHttpContext.WN(string name, string value) { OnHeaderReceived(name, value); }
		void IHttpContext.HO(int level, string text, string kind) { OnChunk(level, text, kind); }
		void IHttpContext.Wy(string location, bool[] accept) { OnCookies(location, accept); }
		void IHttpContext.XF(string name, string value, string expires, string domain, string path, bool secure) { OnFormPart(name, value, expires, domain, path, secure); }
		void IHttpContext.NI(byte[] certificate, string subject, string issuer, string status, bool[] accept) { OnBinaryPart(certificate, subject, issuer, status, accept); }
		void IHttpContext.Pu(string text) { OnTextPart(text); }
		void IHttpContext.PW(int direction) { OnFinished(direction); }
		void IHttpContext.HX(string version, int code, string description) { OnResponseStatus(version, code, description); }
		void IHttpContext.BW(int direction, long total, int length, byte[] data) { OnDataReceived(direction, total, length, data); }
	}

	partial class TimeoutLogSink
	{
		void IHttpContext.uZ(int code, string text) { WriteEntry(code, text); }
		void IHttpContext.QZ(string connectionEvent, int code, string text) { WriteEntryWithCode(connectionEvent, code, text); }
		void IHttpContext.WO(int code, string text) { WriteHeader(code, text); }
		void IHttpContext.Pe(int direction) { WriteStatus(direction); }
		void IHttpContext.WX(int code, string text) { WriteMarker(code, text); }
		void IHttpContext.WN(string name, string value) { WriteValue(name, value); }
		void IHttpContext.HO(int level, string text, string kind) { WriteTagged(level, text, kind); }
		void IHttpContext.Wy(string location, bool[] accept) { WriteFlags(location, accept); }
		void IHttpContext.XF(string name, string value, string expires, string domain, string path, bool secure) { WriteFields(name, value, expires, domain, path, secure); }
		void IHttpContext.NI(byte[] certificate, string subject, string issuer, string status, bool[] accept) { WriteBlob(certificate, subject, issuer, status, accept); }
		void IHttpContext.Pu(string text) { WriteName(text); }
		void IHttpContext.PW(int direction) { WriteCount(direction); }
		void IHttpContext.HX(string version, int code, string description) { WriteCounted(version, code, description); }
		void IHttpContext.BW(int direction, long total, int length, byte[] data) { WriteBinary(direction, total, length, data); }
	}
}
