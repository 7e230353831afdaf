namespace DataAccess
{
	// ComponentBase's members that IdcrlClaimsProvider (and TransferClient) call beyond ComponentBase.Http.cs (twin: 087's
	// HttpClientCore): the capture of the request as sent, the follow-redirects setter and the cookies of the response
	internal partial class ComponentBase
	{
		// 087's HttpClientCore.TransferredRequestBuffer: the request headers as sent, kept while it is set; bW() tells whether it
		// is (087's HasTransferredCapture: TransferClient's RawRequest/RawResponse and its exchange trace need it)
		protected internal ByteBuilder cet;

		public bool bW() { return cet != null; }

		// 087's HttpClientCore.SetCaptureTransferredRequest: turns the capture on (IdcrlClaimsProvider, whose constructor does
		// so, logs cet after each request without testing it) or off
		public void ai(bool capture) { cet = capture ? cet ?? new ByteBuilder() : null; }

		// 087's HttpClientCore.SetFollowRedirects (1: always), as 090's SharePointOnlineClient sets it before the same cookie
		// request where IdcrlClaimsProvider calls OK(1)
		public void OK(int value) { SetFollowRedirects(value); }

		// the cookies of the last response, name=value of each Set-Cookie header (087's GetCookies/GetCookie: IdcrlClaimsProvider
		// reads the first as its SharePoint Online cookie)
		public int bx() { return ResponseCookies().Count; }

		public string Or(int index) { return ResponseCookies()[index]; }

		private System.Collections.Generic.List<string> ResponseCookies()
		{
			var cookies = new System.Collections.Generic.List<string>();
			foreach (string line in transferredHeaders.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				if (line.StartsWith("Set-Cookie:", System.StringComparison.OrdinalIgnoreCase))
					cookies.Add(line.Substring(11).Split(';')[0].Trim());
			}
			return cookies;
		}
	}
}
