// What ParallelPageReader and RetryingInvoker call, like their readable twins 087's ParallelPageProvider/PageProviderBase
// and 090's PagedQueryReader/RetryExecutor with its JobQueue and PagedResultBuffer. The five overrides are 087's
// PageProviderBase hooks (IsFinished, GetName, FetchPage, Accept, Prepare) under ParallelPageReader's names, abstract here.
// The job's state (PageJobContext) is 090's ExecutionContext: the request is StatementRequest (090's MirorelCallBinder, the
// same argument order), so Statement is the script or operation (w), DataAccess the entity provider that runs it (jcw,
// 090's MetadataSource) and ResultSet the run's context (K, 090's MIRORELContext).
using System;
using System.Collections.Generic;
using System.Threading;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class PageReaderBase {
        // 087's PageProviderBase fields: the connection, the data layer that makes the jobs, the script or operation,
        // its inputs, the request's statement, parameters, behaviour and method
        protected internal ODataConnection2 connection;
        protected internal DataConnectionBase provider;
        protected internal object statement;
        protected internal ArgumentList handlerOptions;
        protected internal IDataStatement queryId;
        protected internal QueryParameterCollection parameters;
        protected internal int headers;
        protected internal int behavior;

        // 087's PageProviderBase.services: the run's context (s)
        protected internal IStreamContext context { get { return s; } }

        // 087's PageProviderBase.query (V)
        protected internal SQLQuery dataStatement { get { return V; } }

        // 087's IsFinished
        public abstract bool ReadNextPage();

        // 087's GetName
        public abstract string FormatRowCount();

        // 087's FetchPage
        protected internal abstract ItemList2<DataRow2> GetCurrentPage();

        // 087's Accept (PageWriter's WriteTextLine hands the next page's token here)
        public abstract void QueueNextPage(string token);

        // 087's Prepare
        public abstract void Close();

        // 087's PageProviderBase.ExecuteLoader: the handler run through a retrying executor, its first error thrown
        protected internal static void CheckMessages(ODataConnection2 connection, IMessageSource handler) {
            RetryingRequestExecutor executor = new RetryingRequestExecutor(connection, handler);
            executor.Start();
            ItemList2<FilterRule> errors = executor.GetErrors();
            if (errors.Ux() > 0) {
                throw errors.VI(0);
            }
        }
    }

    internal partial class ParallelPageReader {
        private JobQueue jobQueue;
        private Exception failure;
        private PageBuffer pageBuffer;
        private int pageBufferSize;
        private ItemList2<DataRow2> currentPage;
        private int completedJobs;
        private ItemList2<IEventArgsWriter> jobs;
        private readonly object waitLock = new object();
        private int rowCount;
        private long startTime;
        internal static string ChunkBufferKey;

        // 090's PagedQueryReader constructor (087's PageProviderBase's): the reader puts itself in the run as "pageprovider"
        public ParallelPageReader(DataConnectionBase provider, ODataConnection2 connection, IStreamContext context, ArgumentList handlerOptions,
                IDataStatement queryId, SQLQuery query, object statement, int headers, QueryParameterCollection parameters, int behavior) {
            this.provider = provider;
            this.connection = connection;
            s = context;
            this.handlerOptions = handlerOptions;
            this.queryId = queryId;
            V = query;
            this.statement = statement;
            this.headers = headers;
            this.parameters = parameters;
            this.behavior = behavior;
            context.LU("pageprovider", this);
        }

        // IResultSet2 and ITextWriter are 087's IPageProvider, IRecordStatus and IIdentifierSink, in the order of 089's
        // PagedResultProvider and 087's: Accept, Prepare, IsFinished, GetName, GetRows (087's base hands FetchPage's page
        // on; the schema rows it splits off are GetFailed and GetResult, none here), GetException (none: a job's failure is
        // thrown by the next ReadNextPage)
        public override void WriteTextLine(string token) { QueueNextPage(token); }
        public override void Advance() { Close(); }
        public override bool HasRows() { return ReadNextPage(); }
        public override string GetCurrentText() { return FormatRowCount(); }
        public override ItemList2<DataRow2> GetRowsCurrent() { return GetCurrentPage(); }
        public override ItemList2<DataRow2> GetRowsNext() { return null; }
        public override ColumnSet GetResultRow() { return null; }
        public override Exception GetError() { return null; }

        // 090's ExecutionContext: what a worker's jobs run with
        internal sealed partial class PageJobContext {
            public object Statement;
            public SQLQuery DataStatement;
            public QueryParameterCollection Parameters;
            public int Headers;
            public int Behavior;
            public ConnectionStage Stage;
            public EntityProvider DataAccess;
            public IStreamContext ResultSet;

            // 090's ExecutionContext.d: the script or operation
            public object w { get { return Statement; } }

            // 090's ExecutionContext.e: the run's context
            public IStreamContext K { get { return ResultSet; } }

            // 090's ExecutionContext.N: the scripts of the request
            public EntityProvider jcw { get { return DataAccess; } }
        }
    }

    // 090's JobQueue (087's WorkerPool): jobs run by up to n worker threads in the order queued; Stop drops those not started
    internal sealed class JobQueue {
        private readonly IEventDispatcher listener;
        private readonly int maxThreads;
        private readonly Queue<IEventArgsWriter> queued = new Queue<IEventArgsWriter>();
        private int workers;
        private bool stopped;

        public JobQueue(IEventDispatcher listener, int maxThreads) {
            this.listener = listener;
            this.maxThreads = maxThreads < 1 ? 1 : maxThreads;
        }

        public void Enqueue(IEventArgsWriter job) {
            lock (queued) {
                if (stopped) {
                    return;
                }
                queued.Enqueue(job);
                if (workers >= maxThreads) {
                    return;
                }
                workers++;
            }
            JobWorker worker = new JobWorker();
            listener.OnStart(worker);
            new Thread(() => Work(worker)) { IsBackground = true, Name = job.GetEventName() }.Start();
        }

        public void Stop() {
            lock (queued) {
                stopped = true;
                queued.Clear();
            }
        }

        private void Work(JobWorker worker) {
            while (true) {
                IEventArgsWriter job;
                lock (queued) {
                    if (queued.Count == 0) {
                        workers--;
                        break;
                    }
                    job = queued.Dequeue();
                }
                listener.OnProgress(worker, job);
                try {
                    job.SetEventState(worker);
                }
                catch (Exception e) {
                    listener.OnFailure(worker, job, e);
                    continue;
                }
                listener.OnComplete(worker, job);
            }
            listener.OnFinish(worker);
        }

        // 090's ExecutionContext (087's WorkerPool.Worker): the state the listener gives a worker and its jobs read
        private sealed class JobWorker : IStateHolder {
            private object state;
            public object GetState() { return state; }
            public void SetState(object state) { this.state = state; }
        }
    }

    // 090's PagedResultBuffer: the pages the jobs give, read in sequence; in mode 2 pages are numbered as they come, in mode 1
    // by their index, so an ordered result keeps its order. Take gives the next page or none while it has not come.
    internal sealed class PageBuffer : ILifecycle {
        private readonly int mode;
        private readonly Dictionary<int, ItemList2<DataRow2>> pages = new Dictionary<int, ItemList2<DataRow2>>();
        private int readSequence;
        private int writeSequence;

        public PageBuffer(int size, int mode, ODataConnection2 connection) {
            this.mode = mode;
        }

        public void Initialize() { }

        // 090's PushPage
        public void Put(int index, ItemList2<DataRow2> rows) {
            lock (pages) {
                pages[mode == 2 ? writeSequence++ : index] = rows;
            }
        }

        // 090's ReadPage
        public ItemList2<DataRow2> Take(long startTime) {
            lock (pages) {
                ItemList2<DataRow2> rows;
                if (!pages.TryGetValue(readSequence, out rows)) {
                    return null;
                }
                pages.Remove(readSequence++);
                return rows;
            }
        }

        // 090's GetReadSequence
        public int GetPosition() { lock (pages) { return readSequence; } }

        // 090's Clear
        public void Close() { lock (pages) { pages.Clear(); } }
    }

    internal abstract partial class DataConnectionBase {
        // 090's DataAccessBase2.CreateRequest (P): the first page of a script or operation run in a context
        protected internal IMessageSource CreateJobHandler(IStreamContext context, object script, ArgumentList arguments) {
            return new SimplePageIterator(GetEntityProvider(), context, script, arguments);
        }

        // 090's DataAccessBase2.GetRequestContext (P()): the provider of the scripts that runs a job's request
        protected internal EntityProvider CreateDataAccess() { return GetEntityProvider(); }
    }
}

namespace ODataProvider {
    internal partial interface IStreamContext {
        // 090's MIRORELContext.CreateItem: a new row
        DataRow2 CreateRow() { return new ODataEntryReader(new ODataEntryDocument()); }

        // 090's MIRORELContext.GetInputItem: the run's input row
        DataRow2 GetCurrentRow() { return pe(); }

        // 090's MIRORELContext.GetObject/SetObject: the run's objects by name
        object GetAttribute(string name) { return DV(name); }

        void SetAttribute(string name, object value) { LU(name, value); }
    }

    internal static class PageJobNames {
        // 090's MetadataSource.D (CreateContext): the request run by the entity provider, its context given back
        public static IStreamContext Open(this EntityProvider provider, StatementRequest request, PendingChangeSet changes) {
            return provider.ExecuteStatement(request, changes);
        }

        // 090's MetadataSource.W (FindOperation): a script by name from every source
        public static ResourceLocation S(this EntityProvider provider, string name) { return provider.ResolveLocation(name); }
    }

    partial class ODataConnection2 {
        // 090's IConnection.bL: an integer driver option with its default
        public int GetOption(DbOptions option, int defaultValue) { return GetIntOption(option, defaultValue); }
    }

    public static partial class StringUtil {
        // 090's StringUtil2.TE: a count as text
        public static string FormatNumber(int value) { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }

        // 090's StringUtil2.Ji: a row's values copied into another (NI)
        public static void CopyRow(DataRow2 source, DataRow2 target, bool overwrite) { NI(source, target, overwrite); }
    }

    // 090's ThreadWaiter.H: a wait on a lock of at most so many milliseconds
    internal static class ThreadHelper {
        public static void Wait(object monitor, int milliseconds) { DictionaryHelper.A(monitor, milliseconds); }
    }
}
