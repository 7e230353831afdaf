namespace SqlFunctions
{
	/// <summary>A MIRORELRootKeyWord that represents a CACHE loop in an MIROREL script.</summary>
	internal sealed class CacheTagHandler : IFeedBase
	{ void IFeedBase.Process(RequestContext context, AttributeItem item) { this.HandleRequest(context, item); }
		private FeedSink sink;
		public CacheTagHandler(FeedSink sink)
		{
			this.sink = sink;
		}
		public void HandleRequest(RequestContext context, AttributeItem mirorelBlock)
		{
			// Ignore anything in the escape cache.
			if (sink != null)
			{
				// The wrapper is marked writable before it is queued, so the sink receives the
				// block as output rather than skipping it.
				MirorelItemAdapter endBlock = new MirorelItemAdapter(mirorelBlock);
				endBlock.SetWritable(true);
				// <escape-cache> just acts as another <section-break> keyword.
				sink.AddStatement(endBlock);
			}
		}
	}
}
