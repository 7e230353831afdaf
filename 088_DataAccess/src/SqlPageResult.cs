/*
 * Starts a page request for a named source through the engine context and drains the resulting
 * iterator. RunBatch resolves the name to a location, supplies empty options when none were given,
 * and creates and configures the iterator with the result applier. GetBatchResults reads items
 * until the iterator finishes or has none left. Unlike IteratorPageResult, it takes no semaphore
 * or slot.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class SqlPageResult : PageResultBase
	{
		private IResultApplier resultApplier;

		private MirorelIterator iterator;

		public SqlPageResult(EngineContext context, CacheContext cacheContext, object pageSource, ColumnIndex options, IResultApplier applier) : base(context, cacheContext, pageSource, options)
		{
			resultApplier = applier;
		}

		public override void RunBatch()
		{
			// The source must be a string or null, since any other type makes this cast throw.
			ObjectLocation location = pageFactory.ResolveObject((string)source);
			if (location != null)
			{
				ColumnIndex options = parameters;
				if (options == null)
				{
					options = new ColumnIndex();
				}
				iterator = pageFactory.CreateRequest(request, location, options, resultApplier);
			}
			if (iterator != null)
			{
				iterator.SetOverflowPolicy(1);
				iterator.SetTimeout(-1);
				if (resultApplier is IPageQueueSink)
				{
					iterator.SetListener((IPageQueueSink)resultApplier);
				}
			}
		}

		public override ItemList2<ConnectionProperties2> GetBatchResults()
		{
			ItemList2<ConnectionProperties2> items = new ItemList2<ConnectionProperties2>();
			if (iterator == null)
			{
				return items;
			}
			while (!iterator.IsFinished() && iterator.HasItems(-1))
			{
				items.Add(iterator.ReadItem());
			}
			return items;
		}
	}
}
