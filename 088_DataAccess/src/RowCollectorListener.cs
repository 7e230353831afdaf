namespace DataAccess
{
	/// <summary>
	/// The receiver that hands a run's items to a page handler (DirectPageResult, EngineContext: an ItemCollector; 087's
	/// ItemCollector as an IFeedBase, whose copy keeps the item from the script's later changes): each item is copied and
	/// given as a MirorelItemView, the ConnectionProperties2 that ItemCollector keeps.
	/// </summary>
	internal sealed class RowCollectorListener : IResultApplier
	{
		private readonly IPageHandler handler;

		public RowCollectorListener(IPageHandler handler)
		{
			this.handler = handler;
		}

		public void ApplyResult(ExecutionContext context, DataItem item)
		{
			this.handler.AddItem(new MirorelItemView(DataItem.Y(item, false)));
		}
	}

	internal partial class ExecutionContext
	{
		// 087's RequestContext.InsertCallback: a receiver under the calls, the one that items go to when no call entered takes them
		public void xC(IResultApplier receiver) { this.calls.Insert(0, receiver); }
	}
}
