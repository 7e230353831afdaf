namespace OAuthClient
{
	/// <summary>
	/// What FederatedAuth (src/OAuthClient.ListViewsAndXPath.cs) calls: GetHostPart the host of a site's URL, DecodeValue a cookie's name or
	/// value percent-decoded, Send the form posted.
	/// </summary>
	public static partial class StringUtil2
	{
		public static string GetHostPart(string url)
		{
			System.Uri uri;
			return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri) ? uri.Host : url;
		}

		public static string DecodeValue(object value)
		{
			return value == null ? null : DecodeText(value.ToString());
		}
	}

	internal partial class HttpRequestProcessor
	{
		public void Send() { this.SendRequest("post"); }
	}
}
