/*
 * Reads the pages of a result in parallel, one job per page. QueueNextPage and QueueJob collect
 * one job per next-page URL. The first GetCurrentPage call runs StartJobs, which loads the first
 * page through a job handler and then feeds the collected jobs to a JobQueue that shares a
 * PageBuffer. ReadNextPage then takes pages from that buffer. The IEventDispatcher callbacks
 * prepare each job's result set, count completed jobs and record failures, and ReadNextPage
 * rethrows any recorded failure.
 */
using System;


using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Reads the pages of a result in parallel, one job per page.
    /// </summary>
    internal partial class ParallelPageReader : PageReaderBase, IEventDispatcher
    {
        #region methods
        public override bool ReadNextPage()
        {
            // jobQueue is set only by StartJobs, and only when next-page jobs were queued. Before
            // GetCurrentPage, or when no next-page URL was queued, there is no further page.
            if (jobQueue == null)
            {
                return false;
            }
            // A failure recorded by QueueNextPage, OnStart or OnFailure is rethrown here, on the
            // reader's thread.
            if (failure != null)
            {
                throw failure;
            }

            bool noData = false;

            if (connection != null)
            {
                // These values are used only for the log line. Position 120 with a buffer size of
                // 50 gives idx 20 and part 2.
                int pos = pageBuffer.GetPosition();
                int idx = pos % pageBufferSize;
                int part = pos / pageBufferSize;
                connection.Log(2, LogModules.Read, "[Read] prepare read page [{0}, {1}/{2}].)", pos, idx, part);
            }

            // The same start time is passed to every Take attempt during this wait.
            long tStart = Clock.CurrentTimeMillis();
            do
            {
                currentPage = pageBuffer.Take(tStart);
                if (currentPage == null)
                {
                    // End of data is declared only when the buffer yields nothing and the
                    // completed-job count equals the number of jobs. Take is tried before this
                    // check, so pages already in the buffer are still returned first.
                    if (this.completedJobs == jobs.Count())
                    {
                        connection.Log(2, LogModules.Jobs, "All the query job completed. Jobs count [{0}]", jobs.Count());
                        noData = true;
                        break;
                    }
                    // Between empty takes the loop waits briefly on waitLock before retrying, so
                    // the poll does not spin.
                    lock (waitLock)
                    {
                        ThreadHelper.Wait(waitLock, 20);
                    }
                }
            } while (currentPage == null);
            if (currentPage != null)
            {
                // rowCount adds up rows across all pages read, and FormatRowCount reports it.
                rowCount += currentPage.Count();
            }

            // The loop only exits without a page through the noData break, so the queue is stopped
            // here.
            if (currentPage == null)
            {
                if (noData)
                {
                    jobQueue.Stop();
                }
                return false;
            }

            return true;
        }

        public override string FormatRowCount()
        {
            return StringUtil.FormatNumber(rowCount);
        }

        /// <summary>
        /// Returns the currently loaded data.
        /// </summary>
        protected internal override ItemList2<DataRow2> GetCurrentPage()
        {
            if (jobQueue == null)
            {
                // On the first call StartJobs loads the first page and launches the jobs. Later
                // calls return the page last taken by ReadNextPage.
                StartJobs();
            }
            return currentPage;
        }

        public override void QueueNextPage(string anUrl)
        {
            try
            {
                // The job gets its own copy of the context's current row, with "rows@next" set to
                // the URL. An error is stored in failure instead of being thrown, and the next
                // ReadNextPage raises it.
                DataRow2 row = context.CreateRow();
                StringUtil.CopyRow(context.GetCurrentRow(), row, false);
                row.Set("rows@next", anUrl);
                RetryingInvoker job = new RetryingInvoker(anUrl, row);
                QueueJob(job);
            }
            catch (Exception e)
            {
                failure = e;
            }
        }

        public void QueueJob(RetryingInvoker job)
        {
            // jobs stays null until a page is queued, and StartJobs uses that null to skip
            // parallel reading.
            if (jobs == null)
            {
                jobs = new ItemList2<IEventArgsWriter>();
            }
            jobs.Add(job);
        }

        public override void Close()
        {
            if (jobQueue != null)
            {
                // Both fields are nulled after stopping or closing, so a second Close does
                // nothing.
                jobQueue.Stop();
                jobQueue = null;
            }

            if (pageBuffer != null)
            {
                pageBuffer.Close();
                pageBuffer = null;
                connection.Log(2, LogModules.Parallel, "Parallel page provider closed.");
            }
        }
        #endregion

        #region internal methods
        private void StartJobs()
        {
            // startTime is set only on the first start.
            if (startTime == 0)
            {
                startTime = Clock.CurrentTimeMillis();
            }
            IMessageSource jobHandler = provider.CreateJobHandler(context, statement, handlerOptions);
            PageReaderBase.CheckMessages(connection, jobHandler);
            // The handler's messages become the first page before any parallel job runs.
            currentPage = jobHandler.GetMessages();
            if (jobs != null)
            {
                // Defaults: a buffer size of 50, and a parallel level from the connection option,
                // which falls back to 2.
                pageBufferSize = StringUtil.ToInt(connection.GetConnectionProperty("PageBufferSize"), 50);
                int parallelLevel = StringUtil.ToInt(connection.GetConnectionProperty("ParallelLevel"), connection.GetOption(DbOptions.ParallelLevel, 2));
                int sortLevel = 2;

                ILifecycleRegistry stateStore = (ILifecycleRegistry)context.GetAttribute("statestore");
                SqlQueryStatement selectQuery = dataStatement.GetQuery().GetSelect();
                if (selectQuery != null && selectQuery.GetOrderBy().Size() > 0)
                {
                    // If a sort has been applied, the consistency of the ordering between Pages must not be broken.
                    sortLevel = 1;
                }

                jobQueue = new JobQueue(this, parallelLevel);
                pageBuffer = new PageBuffer(pageBufferSize, sortLevel, connection);
                // The buffer is registered in the state store under ChunkBufferKey. OnStart passes
                // the same state store to every job's result set.
                stateStore.Register(ChunkBufferKey, pageBuffer);

                // Jobs are enqueued only after the queue and the buffer both exist.
                for (int i = 0; i < jobs.Count(); i++)
                {
                    jobQueue.Enqueue(jobs.Get(i));
                }
            }
        }
        #endregion

        #region Implements interface methods IEventDispatcher
        /// <summary>
        /// Prepares the state of a job before it runs.
        /// </summary>
        public void OnStart(IStateHolder holder)
        {
            PageJobContext jobContext = new PageJobContext();
            jobContext.Statement = statement;
            jobContext.DataStatement = dataStatement;
            jobContext.Parameters = parameters;
            jobContext.Headers = base.headers;
            jobContext.Behavior = behavior;
            jobContext.Stage = ConnectionStage.Query;
            // Each job gets its own data access from the provider and a result set opened with the
            // shared query id, parameters, headers and behavior.
            jobContext.DataAccess = provider.CreateDataAccess();

            try
            {
                StatementRequest request = new StatementRequest(queryId, jobContext.DataStatement, jobContext.Parameters, jobContext.Headers, jobContext.Statement, jobContext.Behavior, jobContext.Stage, null);
                jobContext.ResultSet = jobContext.DataAccess.Open(request, (PendingChangeSet)null);
                jobContext.ResultSet.SetAttribute("statestore", context.GetAttribute("statestore"));
                // The result set receives this reader as "pageprovider".
                jobContext.ResultSet.SetAttribute("pageprovider", this);
            }
            catch (ConnectorException e)
            {
                // An open failure is recorded rather than thrown, and the holder still gets the
                // context below.
                failure = e;
            }
            holder.SetState(jobContext);
        }

        public void OnFinish(IStateHolder holder)
        {
        }

        public void OnCancel(IStateHolder holder)
        {
            return;
        }

        public void OnProgress(IStateHolder holder, IEventArgsWriter eventArgs)
        {
            // Only RetryingInvoker jobs are initialized with the connection. Other event args pass
            // through unchanged.
            if (eventArgs is RetryingInvoker)
            {
                RetryingInvoker job = (RetryingInvoker)eventArgs;
                // Set Job-specific information such as Connection Pool to ResultSet.
                job.Initialize(connection);
            }
            return;
        }

        /// <summary>
        /// Is called when a job is finished.
        /// </summary>
        public void OnComplete(IStateHolder holder, IEventArgsWriter eventArgs)
        {
            connection.Log(2, LogModules.Parallel, "Job [{0}] completed.", eventArgs.GetEventName());
            // The count is incremented atomically because ReadNextPage compares it with the job
            // count from its own thread.
            System.Threading.Interlocked.Increment(ref this.completedJobs);
            return;
        }

        /// <summary>
        /// Is called if the job throws an exception
        /// </summary>
        public void OnFailure(IStateHolder holder, IEventArgsWriter eventArgs, Exception e)
        {
            // A later failure overwrites an earlier one, and the next ReadNextPage rethrows it.
            failure = e;
        }
        #endregion

        static ParallelPageReader()
        {
            // This is the key under which StartJobs registers the page buffer in the state store.
            ChunkBufferKey = "chunkbuffer";
        }

        internal sealed partial class PageJobContext
        {
            public PageJobContext()
            {
            }
        }
    }

}
