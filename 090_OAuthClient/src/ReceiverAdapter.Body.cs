namespace OAuthClient
{
	/// <summary>
	/// RequestBase's two reads of a response through a ReceiverAdapter: S, the body of a request of the method as text
	/// in the charset given (GetTextWithCharset, "utf-8" from GetText); D, the body as bytes (GetBytes; HttpGetOperation
	/// runs it for the request alone and reads the body after with H or g).
	/// </summary>
	internal partial class ReceiverAdapter
	{
		public string S(HttpRequestProcessor processor, string method, string charset)
		{
			this.Run(processor, method);
			return StringUtil2.uy(this.g(), charset);
		}

		public new byte[] D(HttpRequestProcessor processor, string method)
		{
			this.Run(processor, method);
			return this.g();
		}
	}
}
