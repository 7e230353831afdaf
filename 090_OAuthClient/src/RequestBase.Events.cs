namespace OAuthClient
{
	/// <summary>RequestBase's names for the listener's events (the order of ResponseCollector's), one line each.</summary>
	partial class RequestBase
	{
		public void AT(int code, string text) { this.OnStatusLine(code, text); }

		public void Uw(string name, int code, string text) { this.OnStartElement(name, code, text); }

		public void AK(int code, string text) { this.OnInfo(code, text); }

		public void dL(int direction) { this.OnStateChanged(direction); }

		public void Am(int code, string text) { this.OnWarning(code, text); }

		public void Ab(string name, string value) { this.OnHeader(name, value); }

		public void Ub(int level, string message, string type) { this.OnNotify(level, message, type); }

		public void AR(string location, bool[] accept) { this.OnValues(location, accept); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { this.OnFieldData(name, value, expires, domain, path, secure); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.OnBinaryPart(certificate, subject, issuer, status, accept); }

		public void dT(string message) { this.OnText(message); }

		public void dK(int direction) { this.OnFinish(direction); }

		public void UJ(string version, int code, string text) { this.OnProgress(version, code, text); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.OnChunkReceived(direction, bytesTransferred, percentDone, data); }
	}
}
