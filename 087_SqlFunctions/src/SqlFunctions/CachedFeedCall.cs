/*
 * Replays a saved feed into the current request. The URL is baseUrl plus the suffix from
 * SetUrlSuffix, so the suffix must be set before Execute. A memory URL reads the entry list from
 * the context's variables. A disk URL loads it through a FeedCollector built from a path derived
 * from the URL. The first entry merges into the current data item. Each later entry is merged into
 * a cleared output item and passed to the callback.
 */
using System;
namespace SqlFunctions
{
	/// <summary> A cached service object
	/// </summary>
	internal sealed class CachedFeedCall:ICallbackInvoker
	{
		private System.String url;
		private System.String urlSuffix="";
		private System.String baseUrl="";

		public CachedFeedCall(System.String a) : base()
		{
            this.baseUrl = a;
		}
		
		public void SetUrlSuffix(System.String a)
		{
			urlSuffix=a;
		}

		/// <summary> Executes the MelmeTro service</summary>
		public void Execute(RequestContext context, bool b)
		{
			url=(this.baseUrl + this.urlSuffix);
			ObjectList entries=null;
			System.String path="";
			var mode = 0;
			// IndexOf is used, so the prefix may appear anywhere in the URL, not only at its
			// start.
			if (url.IndexOf("rsbcache://local/mem/") != - 1)
			{
				entries = ((ObjectList) context.variables.f(url));
			}
            else if (url.IndexOf("rsbcache://local/disk/") != - 1)
			{
				path = StringHelper.Y(url, "rsbcache://local/disk/".Length);
				mode = FeedCollector.ModeUnused;

                FeedCollector collector = new FeedCollector((System.String)context.hostCallbacks.H(), MirorelUtils.DecodeText(path)){Title = MirorelUtils.DecodeText(path), CurrentMode = mode, Mode = FeedCollector.ModeReplace};
                collector.RunEmpty(context);
				entries = collector.GetEntries();
			}
			else
			{
				throw new ProviderException("mirorel:saved_feed", "The URL specified '" + url + "', is not a valid MelmeTro saved feed URL.");
			}
			// A memory URL with no stored variable yields null and ends in the not-saved error
			// below.
			if (entries != null)
			{
				if (entries.GetCount() > 0)
				{
					AttributeItem data = context.GetCurrentData();
					AttributeItem output = context.GetCurrentOutput();
					// An empty list passes this check but merges and calls back nothing.
					data.MergeFrom((AttributeItem) entries.Fetch(0), true);
					// Starts at 1 because entry 0 already went into the data item; a feed with one
					// entry raises no callback.
					for (var h = 1; h < entries.GetCount(); h++)
					{
						AttributeItem entry= (AttributeItem) entries.Fetch(h);
						// Clearing first keeps attributes of the previous entry out of this
						// callback.
						output.RemoveAttributes("*");
						output.MergeFrom(entry, true);
						context.InvokeCallback(output);
					}
				}
			}
			else
			{
				throw new ProviderException("mirorel:saved_feed", "The feed '" + url + "' is not one of the saved feeds.");
			}
		}
		
		/// <summary> Returns information about the MelmeTro service
		/// 
		/// </summary>
		/// <returns> 
		/// </returns>
		/// <throws>  MIRORELException </throws>
		public CommandResult GetInfo(RequestContext context)
		{
			throw new ProviderException("info_not_available", "Info is not available for cached calls.");
		}
	}
}
