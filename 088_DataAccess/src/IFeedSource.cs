namespace DataAccess
{
	/// <summary>
	/// Where RssFeedProcessor reads its feed from: FileFeedSource, a feed file, implements it; RssFeedProcessor
	/// calls Load(context, false), the one member it calls, as 087's FileFeedSource answers its ICallbackInvoker's
	/// Execute(context, b) with Load(context, b).
	/// </summary>
	internal interface IFeedSource
	{
		void Load(ExecutionContext context, bool b);
	}
}
