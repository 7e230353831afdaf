/*
 * Fetches query pages in parallel. The first page is read directly. Each next-page link passed to
 * Accept becomes a RetryingRequest job. A WorkerPool runs these jobs while a PagePipeline buffers
 * their pages. IsFinished takes pages from the pipeline, waiting in 20 ms steps until one arrives
 * or every job has completed; any stored worker error is thrown from there. The IExecutionListener
 * callbacks give each worker root its own services and count completed jobs.
 */
using System;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class ParallelPageProvider : PageProviderBase, IExecutionListener
	{
		public override bool IsFinished()
		{
			// Returns false until StartParallelFetch, reached through FetchPage, has created
			// workerPool.
			if (this.workerPool == null)
			{
				return false;
			}
			if (this.pendingError != null)
			{
				throw this.pendingError;
			}
			bool flag = false;
			if (this.connectionContext != null)
			{
				int pageIndex = this.pipeline.GetNextPageIndex();
				TextBuilder builder = new TextBuilder();
				// The log shows the page's buffer slot and round. For example, index 120 with a
				// buffer size of 50 is slot 20, round 2.
				int slot = pageIndex % this.bufferSize;
				int round = pageIndex / this.bufferSize;
				builder.oS("[Read] prepare read page [").oS(pageIndex).oS(", ").oS(slot).oS("/").oS(round).oS("].");
				this.connectionContext.l(builder.ToString(), 2, "EXEC", "Page  ");
			}
			long tickCount = SystemHelpers.NowUnixMillis();
			do
			{
				this.result = this.pipeline.TakePage(tickCount);
				if (this.result == null)
				{
					// No page is ready and every queued job has completed, so the loop ends, the
					// pool is shut down and false ends the read.
					if (this.completedJobs == this.pendingPages.CM())
					{
						this.connectionContext.l("All the query job completed. Jobs count [" + this.pendingPages.CM() + "]", 2, "SQL ", "Transc");
						flag = true;
						break;
					}
					// Waits up to 20 ms on waitLock before polling the pipeline again.
					object obj = this.waitLock;
					lock (obj)
					{
						SyncHelper.WaitOn(this.waitLock, 20);
					}
				}
			}
			while (this.result == null);
			if (this.result == null)
			{
				if (flag)
				{
					this.workerPool.Shutdown();
				}
				return false;
			}
			// rowCount adds up the rows of every page returned, and GetName reports it as text.
			this.rowCount += this.result.CM();
			return true;
		}

		public override string GetName()
		{
			return StringUtil2.gN(this.rowCount);
		}

		protected internal override ItemList<DataRow2> FetchPage()
		{
			// The first call starts the parallel fetch and returns the page read directly. Later
			// calls return the page that IsFinished last took.
			if (this.workerPool == null)
			{
				this.StartParallelFetch();
			}
			return this.result;
		}

		public override void Accept(string nextPage)
		{
			try
			{
				// The request row copies the current values and adds "rows@next". Any failure is
				// kept in pendingError and thrown by the next IsFinished.
				DataRow2 row = this.services.Bq();
				StringUtil2.oy(this.services.BB(), row, false);
				row.pU("rows@next", nextPage);
				RetryingRequest request = new RetryingRequest(nextPage, row);
				this.AddPendingPage(request);
			}
			catch (Exception ex)
			{
				this.pendingError = ex;
			}
		}

		public void AddPendingPage(RetryingRequest page)
		{
			if (this.pendingPages == null)
			{
				this.pendingPages = new ItemList<IErrorReporter>();
			}
			this.pendingPages.Add(page);
		}

		public override void Prepare()
		{
			// Shuts down and drops both the pool and the pipeline, so the next FetchPage starts a
			// new parallel fetch.
			if (this.workerPool != null)
			{
				this.workerPool.Shutdown();
				this.workerPool = null;
			}
			if (this.pipeline != null)
			{
				this.pipeline.Flush();
				this.pipeline = null;
				this.connectionContext.l("Parallel page provider closed.", 2, "SQL ", "Messag");
			}
		}

		private void StartParallelFetch()
		{
			if (base.elapsedTicks == 0L)
			{
				base.elapsedTicks = SystemHelpers.NowUnixMillis();
			}
			IReaderStepper reader = this.executionContext.f(this.services, this.state, this.propertyBag);
			PageProviderBase.ExecuteLoader(this.connectionContext, reader);
			this.result = reader.GetRecords();
			if (this.pendingPages != null)
			{
				// PageBufferSize falls back to 50. ParallelLevel falls back to
				// connectionContext.yE(DbOptions.ParallelLevel, 2). A query with ORDER BY selects
				// pipeline mode 1; any other query selects mode 2.
				this.bufferSize = StringUtil2.z(this.connectionContext.GetConnectionProperty("PageBufferSize"), 50);
				int lastDegreeOfParallelism = StringUtil2.z(this.connectionContext.GetConnectionProperty("ParallelLevel"), this.connectionContext.yE(DbOptions.ParallelLevel, 2));
				int pipelineMode = 2;
				INamedLocks locks = (INamedLocks)this.services.UR("statestore");
				SqlQueryStatement @select = this.query.GetQuery().GetSelect();
				if (@select != null && @select.GetOrderBy().Size() > 0)
				{
					pipelineMode = 1;
				}
				this.workerPool = new WorkerPool(this, lastDegreeOfParallelism);
				this.pipeline = new PagePipeline(this.bufferSize, pipelineMode, this.connectionContext);
				// The pipeline is registered in the statestore under "chunkbuffer" before any job
				// is queued.
				locks.Register(ParallelPageProvider.chunkBufferName, this.pipeline);
				for (int num = 0; num < this.pendingPages.CM(); num++)
				{
					this.workerPool.Enqueue(this.pendingPages.hx(num));
				}
			}
		}

		public void OnStart(IStateHolder root)
		{
			// Each worker root gets its own executor and services, shares the statestore, and has
			// "pageprovider" pointing back at this object. A ProviderException is kept in
			// pendingError, and the context is set on the root in either case.
			ParallelPageProvider.JobContext context = new ParallelPageProvider.JobContext();
			context.State = this.state;
			context.Query = this.query;
			context.ElapsedTicks = this.elapsedTicks;
			context.Flags = this.flags;
			context.Operation = this.operation;
			context.Mode = ExecuteFlags.FeQueryExecute;
			context.Executor = this.executionContext.n();
			try
			{
				RequestOptions options = new RequestOptions(this.statement, context.Query, context.ElapsedTicks, context.Flags, context.State, context.Operation, context.Mode, null);
				context.Services = context.Executor.j(options, null);
				context.Services.SetRawProperty("statestore", this.services.UR("statestore"));
				context.Services.SetRawProperty("pageprovider", this);
			}
			catch (ProviderException ex)
			{
				this.pendingError = ex;
			}
			root.SetState(context);
		}

		public void OnComplete(IStateHolder root)
		{
		}

		public void OnFinish(IStateHolder root)
		{
		}

		public void OnBeforeCall(IStateHolder root, IErrorReporter job)
		{
			if (job is RetryingRequest)
			{
				((RetryingRequest)job).Initialize(this.connectionContext);
			}
		}

		public void OnAfterCall(IStateHolder root, IErrorReporter job)
		{
			this.connectionContext.l("Job [" + job.GetMessage() + "] completed.", 2, "SQL ", "Messag");
			// Interlocked is used because this callback may run on several worker threads while
			// IsFinished compares the count.
			Interlocked.Increment(ref this.completedJobs);
		}

		public void OnError(IStateHolder root, IErrorReporter job, Exception jex)
		{
			// The last reported job error wins and is thrown by the next IsFinished call.
			this.pendingError = jex;
		}

		private static string chunkBufferName = "chunkbuffer";

		internal sealed partial class JobContext
		{
		}
	}
}
