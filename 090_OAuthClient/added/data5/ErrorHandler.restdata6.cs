namespace OAuthClient
{
	/// <summary>
	/// RequestBase's error check of a body that came with a success status (the handler counted no rows, or one): the
	/// reader made on the request processor, whose answer's content type it takes; j reads the whole body (r over all its
	/// bytes). Y sets what 087's ResponseParser, the readable twin, sets on the readers it makes for the body (JsonNavigator
	/// e(true), its SetBuildDom, and the XML reader's O(true)): the body read as a whole document. This port always reads it
	/// so, so the flag changes nothing here.
	/// </summary>
	internal partial class ErrorHandler
	{
		public ErrorHandler(HttpRequestProcessor processor, HttpRequestSettings settings) : this(processor.GetContentType(), settings)
		{
		}

		public void Y(bool wholeDocument)
		{
		}

		public FilterCondition j(byte[] body)
		{
			return this.r(body, 0, body.Length);
		}
	}
}
