namespace OAuthClient
{
	/// <summary>
	/// SharePointRequest's names for what RequestBase holds, at the places where RequestBase's own PrepareRequest and
	/// OnChunkReceived use them by their readable names, and the file operations' names for its calls (H, j, a, v; they
	/// run a SharePointRequest as RequestBase runs itself): A the context, Q the request settings, hiv the response handler,
	/// hix the response body kept for the error check, u its cap, hiw the error kept while reading, OK the content type
	/// applied (the step of PrepareRequest before the authorization, which SharePointRequest then sets from its token).
	/// </summary>
	partial class RequestBase
	{
		protected internal MelmeTro.MIRORELContext A { get { return this.context; } set { this.context = value; } }

		protected internal HttpRequestSettings Q { get { return this.settings; } set { this.settings = value; } }

		protected internal CsvOperationBase2 hiv { get { return this.handler; } set { this.handler = value; } }

		protected internal ByteBuffer2 hix { get { return this.responseBuffer; } }

		protected internal System.Exception hiw { get { return this.lastError; } set { this.lastError = value; } }

		protected internal int u() { return this.bufferLimit; }

		protected internal void OK() { this.ApplyContentType(); }

		/// <summary>The request processor (the file operations read its status ka, headers i, and set its body q).</summary>
		public HttpRequestProcessor v { get { return this.requestClient; } }

		/// <summary>ConfigureRequest: the settings for the URL, then the client with the body.</summary>
		public void H(string body, string url) { this.ConfigureRequest(body, url); }

		/// <summary>SendRequest of the method.</summary>
		public void j(string method) { this.SendRequest(method); }

		/// <summary>GetBytes: the body of a request of the method.</summary>
		public byte[] a(string method) { return this.GetBytes(method); }
	}

	/// <summary>SharePointRequest's streaming transport's name for the output row's switch (SetEmit: false, the body goes to its sink).</summary>
	partial class StreamTransportBase
	{
		public void D(bool emit) { this.SetEmit(emit); }
	}
}
