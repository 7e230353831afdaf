namespace OAuthClient
{
	/// <summary>
	/// RequestBase's error check of a body that came with a success status (the handler counted no rows, or one): the
	/// reader made on the request processor, whose answer's content type it takes (RequestBase then calls Y and j).
	/// </summary>
	internal partial class ErrorHandler
	{
		public ErrorHandler(HttpRequestProcessor processor, HttpRequestSettings settings) : this(processor.GetContentType(), settings)
		{
		}
	}
}
