/*
 * Replays a saved feed into the context. The URL is the base plus the suffix; a mem URL is looked
 * up through context.X.k, and a disk URL is loaded through a FeedDeduplicator. The first item's
 * attributes go to the header item, and each later item is sent through one reused current item.
 */
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class CachedFeedCall : OperationHandler
	{
		private string feedUrl;
		private string pathSuffix = "";
		private string baseUrl = "";
		public CachedFeedCall(string url)
		{
			this.baseUrl = url;
		}
		public void SetPathSuffix(string suffix)
		{
			this.pathSuffix = suffix;
		}
		public void PlayCachedItems(ExecutionContext2 context, bool option)
		{
			this.feedUrl = this.baseUrl + this.pathSuffix;
			ItemList2 items = null;
			if (this.feedUrl.IndexOf("rsbcache://local/mem/") != -1)
			{
				items = (ItemList2)context.X.k(this.feedUrl);
			}
			else
			{
				if (this.feedUrl.IndexOf("rsbcache://local/disk/") == -1)
				{
					throw new MIRORELException("mirorel:saved_feed", "The URL specified '" + this.feedUrl + "', is not a valid MelmeTro saved feed URL.");
				}
				// The text after the disk prefix is URL-decoded and used both as the
				// deduplicator's path and as its tag.
				string path = StringHelper.S(this.feedUrl, "rsbcache://local/disk/".Length);
				int mode = FeedDeduplicator.ModeSingle;
				FeedDeduplicator deduplicator = new FeedDeduplicator((string)context.U.a(), ResourceHelper.UrlDecode(path))
				{
					tag = ResourceHelper.UrlDecode(path),
					initialMode = mode,
					currentMode = FeedDeduplicator.ModeLatest
				};
				deduplicator.ProcessEmpty(context);
				items = deduplicator.GetItems();
			}
			if (items != null)
			{
				if (items.D() > 0)
				{
					// For three items, item 0 merges into the header, and items 1 and 2 each clear
					// and refill current before context.EG, so EG runs twice. An empty list emits
					// nothing, while a null list throws.
					Item header = context.Z();
					Item current = context.cd();
					header.MergeFrom((Item)items.q(0), true);
					for (int i = 1; i < items.D(); i++)
					{
						Item item = (Item)items.q(i);
						current.RemoveAttributes("*");
						current.MergeFrom(item, true);
						context.EG(current);
					}
					return;
				}
				return;
			}
			else
			{
				throw new MIRORELException("mirorel:saved_feed", "The feed '" + this.feedUrl + "' is not one of the saved feeds.");
			}
		}
		public CacheInfo GetInfo(ExecutionContext2 context)
		{
			throw new MIRORELException("info_not_available", "Info is not available for cached calls.");
		}
	}
}
