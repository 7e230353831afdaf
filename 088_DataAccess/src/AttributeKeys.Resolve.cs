namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>
		/// 087's MirorelUtils.ResolveResource over the feed sources 088 holds (ForNode's call, RssFeedProcessor, ExecutionContext.a):
		/// a file:// URL is read by FileFeedSource; remote URLs are refused as 087 refuses them, and the kinds whose sources 088
		/// does not hold (resource://, database://, compiled, script files, named operations) are refused as not loadable.
		/// </summary>
		public static IFeedSource i(ExecutionContext context, string folder, string url)
		{
			if (url == null || url.Length <= 0)
			{
				throw new ProviderException("mirorel:url_check", "The URL was null or empty.");
			}
			string lowerUrl = url.ToLower();
			int queryIndex = lowerUrl.IndexOf('?');
			if (queryIndex != -1)
			{
				lowerUrl = lowerUrl.Substring(0, queryIndex);
			}
			if (lowerUrl.StartsWith("http://") || lowerUrl.StartsWith("https://"))
			{
				throw new ProviderException("mirorel:engine", "This version of the MelmeTro Engine does not support remote (http) calls.");
			}
			if (lowerUrl.StartsWith("file://"))
			{
				return new FileFeedSource("file://" + ResolveRelativePath(context, folder, url.Substring("file://".Length, lowerUrl.Length - "file://".Length)));
			}
			throw new ProviderException("mirorel:call", "The operation " + url + " can not be loaded.");
		}
	}
}
