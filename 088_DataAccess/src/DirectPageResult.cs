/*
 * Runs a page request straight through the engine context and collects the rows it produces.
 * RunBatch either resolves a string source to an object location or uses a CacheHandlerBase source
 * directly. For either kind it creates a collector and passes a RowCollectorListener over it to
 * the request, then starts the apply or store step. GetBatchResults later takes the collected
 * items.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class DirectPageResult : PageResultBase
	{
		private ItemCollector collector;

		public DirectPageResult(EngineContext context, CacheContext cacheContext, object pageSource, ColumnIndex options) : base(context, cacheContext, pageSource, options)
		{
		}

		public override void RunBatch()
		{
			ObjectLocation location = null;
			if (this.source is string)
			{
				location = pageFactory.ResolveObject((string)this.source);
			}
			if (location != null || this.source is CacheHandlerBase)
			{
				collector = new ItemCollector();
				((ListenerHost)this.request).Y().xC(new RowCollectorListener(collector));
			}
			if (this.source is CacheHandlerBase)
			{
				pageFactory.ApplyResultWithOptions(this.request, (CacheHandlerBase)this.source, parameters);
				return;
			}
			if (location != null)
			{
				pageFactory.StoreWithOptions(this.request, location, parameters);
			}
		}

		public override ItemList2<ConnectionProperties2> GetBatchResults()
		{
			ItemList2<ConnectionProperties2> items = null;
			if (collector != null)
			{
				items = collector.TakeItems();
			}
			// An empty list is returned when no collector was made or it had no items, so this
			// method never returns null.
			if (items == null)
			{
				return new ItemList2<ConnectionProperties2>();
			}
			return items;
		}
	}
}
