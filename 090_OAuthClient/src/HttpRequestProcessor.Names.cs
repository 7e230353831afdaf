namespace OAuthClient
{
	/// <summary>The short names that HttpRequestProcessor's callers use, one line each.</summary>
	internal partial class HttpRequestProcessor
	{
		public void P(string body) { this.SetRequestBody(body); }

		/// <summary>The stream the response body is written to (DownloadFileOperation sets it when a content-disposition header names the file).</summary>
		public void VA(BinaryValue stream) { this.WriteStream(stream); }

		public void B(IOutputStream output) { this.SetListener(output); }

		public void l(IDataCommands commands) { this.SetAlternateListener(commands); }

		public void D(string name, string value) { this.AddFormField(name, value); }

		public void V(string method) { this.SendRequest(method); }

		public void Y() { this.CloseResources(); }

		public int ka() { return this.GetStatusCode(); }

		public void a() { this.Post(); }

		public void H() { this.Put(); }

		public void q(byte[] data) { this.SetBodyBytes(data); }

		public void t(string name, byte[] value) { this.AddFormBytes(name, value); }

		public string ks() { return this.GetRequestBody(); }

		public HeaderCollection N() { return this.GetCookies(); }

		public HeaderCollection i() { return this.GetResponseHeaders(); }

		/// <summary>The server certificate's issuer and subject (GetResponseUrl and GetResponseCharset give them).</summary>
		public string W() { return this.GetResponseUrl(); }

		public string F() { return this.GetResponseCharset(); }

		/// <summary>The status code as text.</summary>
		public string kk() { return this.GetStatusCode().ToString(); }

		/// <summary>Drops the listeners and gives the connection back (the callers close a download or a request stream with it).</summary>
		public void j() { this.ClearState(); }
	}

	/// <summary>The request headers as recorded in a test entry (ValidationRecorder's t).</summary>
	internal partial class TestOptions
	{
		public string t;
	}
}
