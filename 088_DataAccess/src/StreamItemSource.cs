namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		// 087's MirorelUtils.OpenResource(integration, url): the feed source of a URL resolved with no run (ResolveResource, AttributeKeys.i)
		public static IFeedSource x(string folder, string url) { return i(null, folder, url); }
	}

	/// <summary>
	/// The feed of an operation given as an object (RssFeedProcessor's third constructor), 087's OperationCall(OperationBase)
	/// as FeedCollector makes it: the operation run on the run's current items, its rows given out to the run's receiver.
	/// 087's result description and info mode (CommandResult) are not held by 088 and are left out.
	/// </summary>
	internal sealed class StreamItemSource : IFeedSource
	{
		private readonly CacheHandlerBase operation;

		public StreamItemSource(CacheHandlerBase operation) { this.operation = operation; }

		public void Load(ExecutionContext context, bool b) { operation.Execute(new EngineScriptContext(context)); }
	}
}
