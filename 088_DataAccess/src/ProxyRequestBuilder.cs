/*
 * Subclasses HttpDownloader, passing its options cast as IHttpContext; the parameterless form
 * passes null.
 */
namespace DataAccess
{
	internal class ProxyRequestBuilder : HttpDownloader
	{
		public ProxyRequestBuilder() : this(null)
		{
		}

		public ProxyRequestBuilder(ICodecOptions options) : base((IHttpContext)options)
		{
		}
	}
}
