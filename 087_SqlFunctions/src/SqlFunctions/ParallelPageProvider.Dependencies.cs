// What ParallelPageProvider and RetryingRequest (SqlWriteCommand.cs) call, like their readable twins 090's PagedQueryReader/
// RetryExecutor (JobQueue, PagedResultBuffer, ExecutionContext) and 089's ParallelPageReader/RetryingInvoker.
// 087's WorkerPool is the job queue and PagePipeline the page buffer. The request's parameters that each job's RequestOptions
// is bound with are the provider's own elapsedTicks (090's parameters), which hides the base's start time (base.elapsedTicks,
// 090's startTime).
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class ParallelPageProvider
	{
		// 090's PagedQueryReader fields: the job queue, the last error of a job, the page buffer and its page size
		private WorkerPool workerPool;
		private Exception pendingError;
		private PagePipeline pipeline;
		private int bufferSize;
		private int completedJobs;
		private ItemList<IErrorReporter> pendingPages;
		private readonly object waitLock = new object();
		private int rowCount;

		// 090's PagedQueryReader.parameters and S: the statement's parameters and operation each job's request is bound with
		protected internal new readonly QueryParameterCollection elapsedTicks;
		private readonly int operation;

		// 090's PagedQueryReader constructor: PageProviderBase's with the request's parameters and operation
		internal ParallelPageProvider(DataAccessBase executionContext, ProviderConnection2 connectionContext, ConnectionProperties services, SynchronizedHashtable propertyBag, IDataStatement statement, SQLQuery query, object state, int flags, QueryParameterCollection parameters, int operation)
			: base(executionContext, connectionContext, services, propertyBag, statement, query, state, flags)
		{
			this.elapsedTicks = parameters;
			this.operation = operation;
		}

		// 090's PagedQueryReader.ExecutionContext: what a worker's jobs run with
		internal sealed partial class JobContext
		{
			// 090's d: the script or operation
			public object State;

			// 090's jdh
			public SQLQuery Query;

			// 090's jdi: the request's parameters
			public QueryParameterCollection ElapsedTicks;

			// 090's jdg: the behaviour
			public int Flags;

			// 090's S: the operation (0 GET, 1 POST, ...)
			public int Operation;

			// 090's y
			public ExecuteFlags Mode;

			// 090's N: the request's scripts (MetadataSource)
			public MetadataCacheManager Executor;

			// 090's e: the worker's script context
			public ConnectionProperties Services;

			// 090's e, as RetryExecutor reads it
			public ConnectionProperties Target { get { return this.Services; } }

			// 090's N, as RetryExecutor reads it
			public MetadataCacheManager SchemaResolver { get { return this.Executor; } }
		}
	}

	internal static class ParallelPageProviderNames
	{
		// 090's DataAccessBase2.P() (GetRequestContext): the request's scripts
		public static MetadataCacheManager n(this DataAccessBase dataAccess) { return dataAccess.GetQueryExecutor(); }

		// 090's DataAccessBase2.P(context, state, parameters) (CreateRequest): the first page's request
		public static IReaderStepper f(this DataAccessBase dataAccess, ConnectionProperties request, object state, SynchronizedHashtable properties) { return dataAccess.CreateCommandTask(request, state, properties); }

		// 090's MetadataSource.W (FindOperation): a script by name from every source
		public static SchemaLocation Resolve(this MetadataCacheManager manager, string name) { return manager.FindFile(name); }

		// 090's IConnection.bL: an engine option as a number
		public static int yE(this ProviderConnection2 connection, DbOptions option, int defaultValue) { return connection.GetIntOptionFor(option, defaultValue); }

		extension(StringUtil2)
		{
			// 090's StringUtil2.Ji (087's oy): an item's values copied into another
			public static void CopyValues(DataRow2 source, DataRow2 target, bool overwrite) { StringUtil2.oy(source, target, overwrite); }

			// 089's StringUtil.Iq: the exception of the type among the exception and its causes (QW)
			public static Exception FindInnerException(Exception e, Type type) { return StringUtil2.QW(e, type); }
		}
	}
}
