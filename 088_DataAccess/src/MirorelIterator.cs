using System;
using System.Collections.Generic;
using System.Collections;

namespace DataAccess
{
    internal sealed class MirorelIterator : IResultApplier
    {
        /// <summary>
        /// Wait slice in milliseconds between checks of state and queue while blocked.
        /// </summary>
        private const int NOTIFYWAIT = 20;
        private const int POLICY_DROP = 0;
        private const int POLICY_BLOCK = 1;

        private System.Threading.Thread thread;

        // 0 iter is uninitialized, 1 is running, 2 is stopping, 3 is finished
        private int state = 0;

        /// <summary>
        /// Reads check Count outside the lock in some places, so those counts are only hints. All
        /// changes to the queue happen under syncRoot.
        /// </summary>
        private System.Collections.Queue queue = new System.Collections.Queue(5000);

        private readonly object syncRoot = new object();

        /// <summary>
        /// The buffer size of the queue
        /// </summary>
        private int queueSize = 5000;

        /// <summary>
        /// Overflow Policy for the queue:
        /// POLICY_BLOCK is the default option and it blocks writing to the underlying queue when it gets full.
        /// POLICY_DROP: if selected, the publisher will not be blocked but the item will be dropped when the queue is full.
        /// </summary>
        private int overflowPolicy = 1;

        private ProviderException stopError;

        /// <summary>
        /// Stored in milliseconds. SetTimeout takes seconds and GetTimeout returns seconds.
        /// </summary>
        private int timeout = 120000; // by default we time out after 2 minutes

        /// <summary>
        /// Keep track of the last time we read something from the queue.
        /// </summary>
        private long lastReadTime = 0;


        private ShutdownFlag shutdownFlag;

        private ExecutionContext context;

        private string query;

        private CacheHandlerBase command;

        private MirorelScriptRunner scriptRunner;

        private ConnectionProperties2 sample;
        // the record init item taken from the sample.
        private DataItem initItem;

        // Determines what kind of call this is: query, command or script.
        private int callType;

        private IResultApplier callback;

        private MirorelIterator(ListenerHost d, string h, ConnectionProperties2 j) // For a query
        {
            shutdownFlag = new ShutdownFlag();
            // Each iterator runs on its own copy of the context, with this iterator receiving
            // results and shutdownFlag used to cancel.
            context = CloneContext(d.Y(), this, shutdownFlag);
            callType = 0;
            query = h;
            sample = j;
        }

        private MirorelIterator(ListenerHost d, CacheHandlerBase h, ConnectionProperties2 j)
        {
            shutdownFlag = new ShutdownFlag();
            context = CloneContext(d.Y(), this, shutdownFlag);
            callType = 1;
            this.command = h;
            sample = j;
        }

        private MirorelIterator(ListenerHost d, MirorelScriptRunner h, ConnectionProperties2 j)
        {
            shutdownFlag = new ShutdownFlag();
            context = CloneContext(d.Y(), this, shutdownFlag);
            callType = 2; // readFile
            scriptRunner = h;
            sample = j;
        }

        private void BindMetadata(ColumnIndex d)
        {
            if (d != null)
            {
                ContextBinder.a(context, d);
            }
        }

        private void SetCallback(IResultApplier d) {
            callback = d;
        }

        /// <summary>
        /// Get the size of the buffer.
        /// </summary>
        /// <returns> the maximum buffer size. </returns>
        public int GetQueueSize() {
            lock(this.syncRoot) {
                return this.queueSize;
            }
        }
        /// <summary>
        /// Set the size of the buffer.
        /// </summary>
        /// <param name="d"> The size of the buffer. The value must be greater than zero or an exception is thrown. </param>
        public void SetQueueSize(int d) {
            if (d <= 0) {
                throw new ProviderException("mirorel:iterator", "Invalid queue size.");
            }
            // Waiters are woken so a producer blocked on a full queue sees the new limit.
            if (this.queueSize!=d) {
                lock(this.syncRoot) {
                    this.queueSize = d;
                    ThreadSync.k(this.syncRoot);
                }
            }
        }

        /// <summary>
        /// Get the overflow policy.
        /// </summary>
        /// <returns> the overflow policy. </returns>
        public int GetOverflowPolicy() {
            lock(this.syncRoot) {
                return overflowPolicy;
            }
        }

        /// <summary>
        /// Set the overflow policy
        /// </summary>
        /// <param name="d"> The overflow policy.  Valid values are POLICY_DROP and POLICY_BLOCK. </param>
        public void SetOverflowPolicy(int d) {
            if (d != 0 && d != 1) {
                throw new ProviderException("mirorel:iterator", "Unknown overflow policy.");
            }
            if (overflowPolicy != d) {
                lock(this.syncRoot) {
                    overflowPolicy = d;
                    ThreadSync.k(this.syncRoot);
                }
            }
        }

        /// <summary>
        /// Get the read timeout
        /// </summary>
        /// <returns> the number of seconds to wait while reading data from the queue before a timeout occurs. </returns>
        public int GetTimeout() {
            lock(this.syncRoot) {
                return timeout / 1000;
            }
        }

        /// <summary>
        /// Set the read timeout.
        /// </summary>
        /// <param name="d"> Specify the number of seconds to wait while reading data from the queue.  Specify zero to
        ///      wait indefinitely. </param>
        public void SetTimeout(int d) {
            // This compares seconds with the stored milliseconds, so the comparison only
            // short-circuits when both are zero.
            if (timeout != d) {
                lock(this.syncRoot){
                    timeout = d*1000;
                }
            }
        }

        /// <summary>
        /// Determine if the iterator is done and there are no more items in the queue.
        /// </summary>
        /// <returns> true if the iterator is done and if there are no more items in the queue. </returns>
        public bool IsFinished() {
            // Errors queued after the last item count as remaining items, so the reader still
            // receives them.
            return state == 3 && !(queue.Count > 0);
        }

        private IPageQueueSink listener;
        // Register a status call back callable function for this reader.
        public void SetListener(IPageQueueSink d) {
            listener = d;
        }


        public ConnectionProperties2 GetState() {
            DataItem d=context.Y();
            d.jN("state", "" + state);
            d.jN("isrunning", state == 1 ? "True" : "False");
            d.jN("isfinished", IsFinished() ? "True" : "False");
            d.jN("timeout", "" + timeout);
            d.jN("overflowpolicy", "" + overflowPolicy);
            d.jN("sizeofqueue", "" + this.queueSize);
            d.jN("lastreadtime", "" + lastReadTime);
            d.jN("countofqueue", "" + queue.Count);
            if (callType == 0) {
                d.jN("operation", query);
            } else if (callType == 1) {
                d.jN("operation", this.command.ToString());
            } else if (callType == 2) {
                d.jN("operation", "MIRORELFileExec");
            } else {
                d.jN("operation", "Unknown type: " + callType);
            }

            MirorelItemView ret = new MirorelItemView(d);
            return ret;
        }


        // next is blocking.
        public bool HasItems(int d) {
            CheckTimeout(false);

            // ensure we are running and start the thread if we aren't
            this.EnsureRunning(d);

            // Returns false once the worker has finished and the queue is empty.
            return queue.Count > 0;
        }

        public ConnectionProperties2 ReadItem()
        {
            DataItem[] d=new DataItem[1];
            // The count read is not checked. ReadInto throws when nothing is available.
            int h=ReadInto(d, 0, 1);
            MirorelItemView j=new MirorelItemView(d[0]);
            j.SetWritable(true);
            return j;
        }

        public ConnectionProperties2 PeekItem()
        {
            MirorelItemView d=new MirorelItemView(PeekQueue());
            d.SetWritable(true);
            return d;
        }

        public void FetchInto(CacheContext d)
        {
            FetchCount(d, 1);
        }

        public int FetchCount(CacheContext d, int h)
        {
            if (h==0)
            {
                return 0;
            }
            if (d==null)
            {
                throw new ProviderException("mirorel:iterator", "The mirorelContext must be set.");
            }
            this.EnsureRunning(-1);
            ExecutionContext k=((ListenerHost) d).Y();
            
            // A negative count reads all the queued items.
            h = h<0 ?queue.Count : h ;
            h = h<=0 ? 1 : h;
            DataItem[] l=new DataItem[h];
            int m=ReadInto(l, 0, l.Length);
            if (ExecutionFlags.V(41)) {
                DataItem p=k.C();
                // Only the m slots that were read are passed on.
                for(int r=0;r<m;r++){
                    p.U(l[r], false);
                    k.xF(p);
                }
            } else {
                for(int t=0;t<m;t++){
                    k.xF(l[t]);
                }
            }
            return m;
        }

        public void Stop(ProviderException d) {
            // Only a running iterator can be stopped. Later calls do nothing.
            if (state != 1) {
                return;
            }
            shutdownFlag.RequestShutdown();
            SetStopError(d);
            SetState(2); // Stopping

            // The worker thread cannot wait for itself; it finishes once the call unwinds.
            if (System.Threading.Thread.CurrentThread == thread) {
                return;
            }

            lock (this.syncRoot) {
                long k=Clock.Y();
                // Waits up to about 2000 ms for Run to reach the finished state before forcing it.
                while (state != 3) { // Finished.
                    ThreadSync.Y(this.syncRoot, NOTIFYWAIT);
                    if (Clock.Y() - k > 2000) {
                        // Interrupt the thread if it still didn't finish.
                        thread.Interrupt();
                        thread = null;
                        SetState(3); // Finished.
                        return; // no need to continue
                    }
                }
            }
        }

        // Callback for each result item.
        public void ApplyResult(ExecutionContext d, DataItem h)
        {
            if (callback != null) {
                callback.ApplyResult(d, h);
            }

            // We copy the item because, if we share it (eg. don't copy), we will get sync error if we add another item.
            DataItem j=null;
            if (d.jxy != null && d.jxy.jql && ExecutionFlags.V(40)) {
                j = DataItem.i(h, false);
                h.XtL("*");
            } else {
                // Need to copy the original item because the 'h' item can be filtered
                j = DataItem.Y(h, false);
            }
            // Enqueue can block under POLICY_BLOCK until the reader makes room or the iterator
            // starts stopping.
            this.Enqueue(j);

            // If we are stopping, throw to release the caller thread.
            if (state == 2)
            {
                if (stopError==null) {
                    stopError=new BreakException(null);
                }
                // Throwing here unwinds the producer's call. Run recognises stopError and does not
                // queue it.
                throw stopError;
            }
        }

        /// <summary>
        /// Keep track of the time the last time an item was read from the queue.
        /// </summary>
        private void UpdateLastReadTime()
        {
            lock(this.syncRoot) {
                // A zero timeout stores 0, which turns off CheckTimeout.
                lastReadTime = timeout > 0 ? Clock.Y() : 0;
            }
        }

        /// <summary>
        /// Throw a timeout error if the time is exhausted.
        /// </summary>
        private void CheckTimeout(bool d)
        {
            // With d false, an error already in the queue is reported before the generic timeout,
            // so the reader sees the real cause.
            if (lastReadTime > 0 && timeout > 0 && Clock.Y() - lastReadTime > timeout)
            {
                if (!d) {
                    lock(this.syncRoot) {
                        foreach (object l in queue) {
                            if (l is ProviderException) {
                                throw (ProviderException) l;
                            }
                        }
                    }
                }
                throw new ProviderException("mirorel:iterator", "Timeout.");
            }
        }

        /// <summary>
        /// Get the next available items.
        /// </summary>
        /// <returns> The number of items read. </returns>
        private int ReadInto(DataItem[] d, int h, int j)
        {
            if (d == null || d.Length == 0 || j <= 0) {
                return 0;
            }
            if ((h + j) > d.Length) {
                j = d.Length - h;
            }
            if (j <= 0) {
                return 0;
            }


            CheckTimeout(false);

            // ensure we are running and start the thread if we aren't
            this.EnsureRunning(-1);

            int k=0;
            ProviderException l=null;
            lock(this.syncRoot) {
                if (queue.Count <= 0) {
                    throw new ProviderException("mirorel:iterator", "No available item.");
                }
                object q=null;
                while (queue.Count > 0 && j > k && l==null) {
                    q = queue.Peek();
                    // Stops at the first non-item once items have been read, so a batch never
                    // hides a following error. That error is returned by the next read.
                    if (!(q is DataItem) && k != 0) {
                        break;
                    }

                    if (q is DataItem) {
                        d[h + k++] = (DataItem) q;
                    } else if (q is ProviderException) {
                        l = (ProviderException) q;
                    } else {
                        l = new ProviderException("mirorel:iterator", "Unknown object.  Should not happen. " + q);
                    }
                    // The error is removed too, so it is reported only once.
                    queue.Dequeue();
                }
                // The read timeout starts again from here.
                UpdateLastReadTime();
                ThreadSync.k(this.syncRoot);
            }

            if (l!=null) {
                throw l;
            }

            return k;
        }

        /// <summary>
        /// Get the next available item without removing it from the queue.
        /// </summary>
        private DataItem PeekQueue()
        {
            CheckTimeout(false);

            // ensure we are running and start the thread if we aren't
            this.EnsureRunning(-1);

            object d=null;
            lock(this.syncRoot) {
                if (queue.Count <= 0) {
                   throw new ProviderException("mirorel:iterator", "No available item.");
                }
                // The front entry stays queued. An error at the front therefore throws again on
                // every peek.
                d=queue.Peek();
                // The read timeout starts again from here.
                UpdateLastReadTime();
                ThreadSync.k(this.syncRoot);
            }
            if (d == null) {
                throw new ProviderException("mirorel:iterator", "Null item.  Should not happen.");
            }
            if (d is ProviderException) {
                throw (ProviderException) d;
            }
            return (DataItem) d;
        }
        // Add an object to the queue.
        private void Enqueue(object d)
        {
            try {
                // Timeouts are ignored here so errors are thrown to the reader instead of the thread.
                CheckTimeout(true);
                lock(this.syncRoot) {
                    // Errors bypass the size limit so the reader is always told how the run ended.
                    if (queue.Count >= this.queueSize && !(d is ProviderException)) {
                        switch (overflowPolicy) {
                            case POLICY_DROP:
                                // ignore the element
                                return ;
                            case POLICY_BLOCK:
                                // The wait ends once the iterator starts stopping, so that item is
                                // still added even if it goes past the limit.
                                while (queue.Count >= this.queueSize && state != 2) {
                                    ThreadSync.Y(this.syncRoot, NOTIFYWAIT);
                                    CheckTimeout(true);
                                }
                                break;
                            default:
                                throw new ProviderException("mirorel:iterator", "Unknown overflow policy.");
                        }
                    }
                    queue.Enqueue(d);
                    ThreadSync.k(this.syncRoot);
                }
            } catch (ProviderException e) {
                // If d was an error then we must set it, otherwise there is no notification of completion.
                if (d is ProviderException) {
                    try {
                        lock(this.syncRoot) {
                            queue.Enqueue(d);
                            ThreadSync.k(this.syncRoot);
                        }
                    } catch (System.Exception ex) {
                        // Ignore
                    }
                }

                // Any failure while adding, such as a timeout, stops the iterator.
                Stop(e);
            }
        }

        /// <summary>
        /// Start the iterator thread if it has not started and wait for data.
        /// </summary>
        /// <param name="d"> How many milliseconds to wait for data; 0 means do not wait and a negative value means wait until
        ///      there is data or the iterator has finished. </param>
        private void EnsureRunning(int d)
        {
            // This fast path skips starting the thread, which is fine because the queue only fills
            // after the thread starts.
            if (queue.Count > 0) {
                return; // we are done.
            }

            lock(this.syncRoot) {
                // The thread is created once. A stopped iterator whose thread is nulled is not
                // started again.
                if (thread == null && state == 0)
                {
                    if (sample != null)
                    {
                        DataItem d1=((MirorelItemView) sample).GetRow();
                        // We use the * because the user might have another way of filtering the output.
                        this.initItem = d1.jr("*", true);
                    }
                    thread = new System.Threading.Thread(Run);
                    thread.IsBackground = true;
                    SetState(1); // Started!
                    // Resets the timeout clock so the first read is timed from the start.
                    UpdateLastReadTime();
                    thread.Start();
                }

                if (d == 0)
                {
                    return;
                }

                // Wait until we have data or we are done.  
                long h=d > 0 ? Clock.Y() + d : 0;
                // A zero deadline means waiting with no limit.
                while (queue.Count <= 0 && state != 3 && (h == 0 || h > Clock.Y())) // 3 is FINISHED
                {
                    CheckTimeout(false);

                    ThreadSync.Y(this.syncRoot, NOTIFYWAIT);
                }
            }
        }

        private void SetStopError(ProviderException d)
        {
            lock(this.syncRoot) {
                stopError = d;
            }
        }

        private void SetState(int d)
        {
            lock(this.syncRoot) {
                state = d;

                // Notify things are changing for those waiting.
                ThreadSync.k(this.syncRoot);

                if (listener!=null){
                    listener.XNI(state);
                } 
            }
        }

        private void Run() {
            try {
                ThreadSync.x().Name= "MelmeTro op iterator caller";

                // We may enter the thread and stop immediately.
                if (state == 2) { // Stopping
                    return;
                }

                if (callType == 0)
                {
                    context.a(query, this.initItem, null, null, null);

                }
                else if (callType == 1)
                {
                    context.g(command, this.initItem, null, null, null);

                }
                else if (callType == 2)
                { // read file
                    try {
                        if (this.initItem != null) {
                            context.xO(this.initItem);
                        }
                        scriptRunner.BindRecord(context);
                    } finally {
                        if (this.initItem != null) {
                            context.o();
                        }
                    }
                }
                else
                {
                    throw new ProviderException("mirorel:iterator", "Unknown call type: " + callType + ".");
                }
                return ;
            } catch (ProviderException e) {
                if (!e.Equals(stopError)) {
                    // Added after every item so the reader receives it last. Errors from Stop are
                    // not queued again.
                    this.Enqueue(e); // It must be at the end
                }
                return;
            } finally {
                // Always runs, so waiters in Stop and EnsureRunning are released however Run ends.
                SetState(3);
            }
        }


        /// <summary>
        /// Get a copy of the context suitable to be used in an iterator function.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="h"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        private static ExecutionContext CloneContext(ExecutionContext d, IResultApplier h, ShutdownFlag j) {
            if (d == null) {
                return null;
            }

            // We create a new context retaining some of the states of the previous context.
            DataItem p=null;
            ExecutionContext k=d.x(h, d.jyc, d.L, p);

            k.jxy = ExecutionFlags.w(d.jxy);

            k.O = d.O;
   
            // Copies only the parameters listed in the flags that have a value in the original
            // context.
            for (int m = 0; m < k.jxy.B.f(); m++) {
                string r = (string) d.jxy.B.f(m);
                if (d.N.T(r) != null) {
                    k.N.Y(r, d.N.T(r));
                }
            }

            // The cancellation flag used to stop the running call.
            k.x("cancellation", j);

            return k;
        }

        /// <summary>
        /// Create an iterator for a query, a command or a script.
        /// </summary>
        /// <param name="d"> The context object. </param>
        /// <param name="h"> The query, command or script to run. </param>
        /// <param name="j"> An item from which values are taken to initialize the call. </param>
        /// <param name="k"> Metadata to bind to the context. </param>
        /// <param name="l"> A callback invoked for each result item. </param>
        /// <param name="m"> Start the iterator thread immediately. </param>
        /// <returns> the iterator. </returns>
        public static MirorelIterator Create(ListenerHost d, object h, ConnectionProperties2 j, ColumnIndex k, IResultApplier l, bool m)
        {
            if (d == null)
            {
                throw new ProviderException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
            }

            MirorelIterator p=null;
            // A null call is treated as a query.
            if (h == null || h is string) {
                p = new MirorelIterator(d, (string) h, j);
            } else if (h is CacheHandlerBase) {
                p = new MirorelIterator(d, (CacheHandlerBase) h, j);
            } else if (h is MirorelScriptRunner) {
                p = new MirorelIterator(d, (MirorelScriptRunner) h, j);
            } else {
                throw new ProviderException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
            }
            if (k != null) {
                p.BindMetadata(k);
            }
            if (l != null) {
                p.SetCallback(l);
            }
            if (m) {
                // Starts the thread without waiting for data.
                p.EnsureRunning(0);
            }
            return p;
        }
    }
}
