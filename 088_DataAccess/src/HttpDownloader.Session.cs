namespace DataAccess
{
	/// <summary>
	/// The pooled session's calls on its HTTP component, under the names HttpRequestConfig calls, following 090's
	/// HttpExchange (D, o, q, Eq, P), which 089's ConnectionSession and 087's TestSession call in the same steps: f whether a
	/// connection is held (an exchange went out on the shared client and it was not closed since), w whether no exchange is
	/// running (Send runs to its end on the caller's thread, so between calls none is), U forgets the request (URL, options,
	/// extra headers), at the last response (status line, headers), n(false) closes the connection.
	/// </summary>
	internal partial class HttpDownloader
	{
		public bool f() { return requestLine != null; }

		public bool w() { return true; }

		public void U()
		{
			url = null;
			options.Clear();
			otherHeaders.Clear();
		}

		public void at()
		{
			statusLine = null;
			responseHeaders.Clear();
		}

		public void n(bool connected)
		{
			if (!connected)
			{
				requestLine = null;
			}
		}
	}
}
