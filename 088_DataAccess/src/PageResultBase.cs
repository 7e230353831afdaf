/*
 * Base for batch runners that hold a page request, its source and its options. The provider
 * connection is read from the engine context once, at construction. Subclasses implement RunBatch
 * to start work and GetBatchResults to collect rows.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal abstract class PageResultBase : IBatchRunner
	{
		protected internal ProviderConnection dataConnection;

		protected internal EngineContext pageFactory;

		protected internal CacheContext request;

		protected internal object source;

		protected internal ColumnIndex parameters;

		protected internal PageResultBase(EngineContext context, CacheContext cacheContext, object pageSource, ColumnIndex options)
		{
			request = cacheContext;
			source = pageSource;
			parameters = options;
			pageFactory = context;
			dataConnection = pageFactory.GetProvider();
		}

		public abstract void RunBatch();

		public abstract ItemList2<ConnectionProperties2> GetBatchResults();

		public ProviderConnection GetConnection()
		{
			return dataConnection;
		}
	}
}
