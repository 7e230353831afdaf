using System;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// A parameter of a SOAP call (SoapRequest's list, written into the method element by BuildEnvelope): S its element
	/// name, W the attributes text written in its start tag (the type of AddNamedParam, e.g. xsi:type="xsd:string"; none
	/// for the others), x the length of its value in bytes, l the value as text, hh a range of its bytes (the envelope is
	/// written in chunks of 64 KB when values go raw). A text value is kept as its UTF-8 bytes. The int of a binary value
	/// (AddBinaryParam's type) is read by no caller here and is not kept.
	/// </summary>
	internal sealed class SoapParam
	{
		private readonly string name;
		private readonly string attributes;
		private readonly byte[] value;

		public SoapParam(string name, string value) : this(name, null, value)
		{
		}

		public SoapParam(string name, string attributes, string value)
		{
			this.name = name;
			this.attributes = attributes;
			this.value = Encoding.UTF8.GetBytes(value ?? "");
		}

		public SoapParam(string name, byte[] value, int type)
		{
			this.name = name;
			this.value = value ?? Array.Empty<byte>();
		}

		public string S() { return this.name; }

		public string W() { return this.attributes; }

		public int x() { return this.value.Length; }

		public string l() { return Encoding.UTF8.GetString(this.value); }

		public byte[] hh(int offset, int count)
		{
			byte[] part = new byte[count];
			Buffer.BlockCopy(this.value, offset, part, 0, count);
			return part;
		}
	}

	/// <summary>
	/// SoapRequest's names of the HTTP exchange's events (src/SoapRequest.cs got the word partial): a response header is
	/// its OnFaultCode (SharePoint's "sharepointerror: 0" header fails a download), the response data its OnDataChunk, the
	/// server certificate its OnBinaryData, a log line OnFaultDetail, a redirect OnFlagInfo, a cookie OnElementInfo, the SSL
	/// status OnText. The other seven events go to its empty handlers in the order both list them (connected, connection
	/// status, disconnected, error, status line, start and end of a body): these do nothing whichever way they pair.
	/// </summary>
	internal partial class SoapRequest
	{
		void IOutputStream.AT(int code, string text) { this.OnStatusInfo(code, text); }
		void IOutputStream.Uw(string name, int code, string text) { this.OnNamedInfo(name, code, text); }
		void IOutputStream.AK(int code, string text) { this.OnWarning(code, text); }
		void IOutputStream.Am(int code, string text) { this.OnAttribute(code, text); }
		void IOutputStream.Ab(string name, string value) { this.OnFaultCode(name, value); }
		void IOutputStream.Ub(int level, string message, string type) { this.OnFaultDetail(level, message, type); }
		void IOutputStream.AR(string location, bool[] accept) { this.OnFlagInfo(location, accept); }
		void IOutputStream.ne(string name, string value, string expires, string domain, string path, bool secure) { this.OnElementInfo(name, value, expires, domain, path, secure); }
		void IOutputStream.UJ(string version, int code, string text) { this.OnNamedValue(version, code, text); }
		void IOutputStream.dK(int direction) { this.OnEndElement(direction); }
		void IOutputStream.dL(int direction) { this.OnIndex(direction); }
		void IOutputStream.wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.OnDataChunk(direction, bytesTransferred, percentDone, data); }
		void IOutputStream.dT(string message) { this.OnText(message); }
		void IOutputStream.mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.OnBinaryData(certificate, subject, issuer, status, accept); }
	}
}
