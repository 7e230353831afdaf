// The result stream of a script or operation that runs on a worker thread (EntityProvider's OpenResultStream and
// OpenErrorStream, read by PagedResultSet.cs's page iterators), like its readable twin, 087's MirorelIterator:
// S makes one over a context (SourceHost) for an operation (CommandBase) or a script (FileResource), with the request
// values as the run's input and a sink that sees each row first, and starts the worker; the run goes on a child of
// the context (its objects and options copied, the stream itself the run's sink) and puts each row it gives out in a
// queue (a row of a read-only run taken as it is, or with flag 40 copied and emptied for the run to fill again; other
// rows copied), an error of the run after them; d sets the queue's size (5000 by default; a full queue blocks the run
// with overflow policy 1 (f(1)), drops the row with 0), P the timeout in seconds since the last read (-1: none; 087
// compares the seconds with the milliseconds it keeps, so it sets it nearly always, as here), A(PageSettings) the
// listener of its states (0 not started, 1 running, 2 stop asked, 3 finished), f() whether it has finished with
// nothing left, m(wait) waits up to wait milliseconds (-1: no limit) for a row and tells whether one is there, A()
// takes the next row (an error of the run is thrown there instead). 087 also hands the run a cancel signal under
// "cancellation", which no operation of the driver reads, and copies the items its options name into the child, which
// the driver's run options do not hold.
using System;
using System.Collections;
using System.Threading;

namespace ODataProvider {
    /// <summary>What listens to a result stream's states (087's IPageEventSink, whose implementer PageSlot names the notice OnStateChanged).</summary>
    internal partial interface PageSettings {
        void OnStateChanged(int state);
    }

    internal sealed class PageProvider : IPageLimiter {
        private Thread worker;
        private readonly Queue queue = new Queue(5000);
        private readonly object syncRoot = new object();
        private int queueSize = 5000;
        private int overflowPolicy = 1;
        private int timeout = 120000;
        private int state;
        private ConnectorException stopException;
        private long lastReadTime;
        private readonly RequestContext context;
        private readonly CommandBase operation;
        private readonly FileResource script;
        private readonly int callType;
        private IPageLimiter feed;
        private PageSettings stateListener;

        private PageProvider(SourceHost owner, CommandBase operation, FileResource script, int callType) {
            context = CreateContext(owner.N(), this);
            this.operation = operation;
            this.script = script;
            this.callType = callType;
        }

        public static PageProvider S(SourceHost owner, object call, DataRow2 item, ArgumentList input, IPageLimiter caller, bool start) {
            if (owner == null) {
                throw new ConnectorException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
            }
            PageProvider iterator;
            if (call is CommandBase) {
                iterator = new PageProvider(owner, (CommandBase)call, null, 1);
            }
            else if (call is FileResource) {
                iterator = new PageProvider(owner, null, (FileResource)call, 2);
            }
            else {
                throw new ConnectorException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
            }
            if (input != null) {
                EventHost.j(iterator.context, input);
            }
            iterator.feed = caller;
            if (start) {
                iterator.WaitForItems(0);
            }
            return iterator;
        }

        public void d(int size) {
            if (size <= 0) {
                throw new ConnectorException("mirorel:iterator", "Invalid queue size.");
            }
            lock (syncRoot) {
                queueSize = size;
                Monitor.PulseAll(syncRoot);
            }
        }

        public void f(int policy) {
            if (policy != 0 && policy != 1) {
                throw new ConnectorException("mirorel:iterator", "Unknown overflow policy.");
            }
            lock (syncRoot) {
                overflowPolicy = policy;
                Monitor.PulseAll(syncRoot);
            }
        }

        public void P(int seconds) {
            if (timeout != seconds) {
                lock (syncRoot) {
                    timeout = seconds * 1000;
                }
            }
        }

        public void A(PageSettings listener) {
            stateListener = listener;
        }

        public bool f() {
            return state == 3 && queue.Count <= 0;
        }

        public bool m(int waitTime) {
            CheckTimeout(false);
            WaitForItems(waitTime);
            return queue.Count > 0;
        }

        public DataRow2 A() {
            CheckTimeout(false);
            WaitForItems(-1);
            object entry;
            lock (syncRoot) {
                if (queue.Count <= 0) {
                    throw new ConnectorException("mirorel:iterator", "No available item.");
                }
                entry = queue.Dequeue();
                MarkRead();
                Monitor.PulseAll(syncRoot);
            }
            if (entry is ConnectorException) {
                throw (ConnectorException)entry;
            }
            return new ODataEntryReader((ODataEntryDocument)entry);
        }

        public void EmitItem(RequestContext caller, ODataEntryDocument record) {
            if (feed != null) {
                feed.EmitItem(caller, record);
            }
            ODataEntryDocument item;
            if (caller.I != null && caller.I.G) {
                if (FeatureFlags.C(40)) {
                    item = record.Duplicate();
                    record.OUk("*");
                }
                else {
                    item = record;
                }
            }
            else {
                item = record.Duplicate();
            }
            Enqueue(item);
            if (state == 2) {
                if (stopException == null) {
                    stopException = new ConnectorException("mirorel:iterator", "The iterator was stopped.");
                }
                throw stopException;
            }
        }

        private static long Now() {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private void MarkRead() {
            lock (syncRoot) {
                lastReadTime = timeout > 0 ? Now() : 0;
            }
        }

        private void CheckTimeout(bool skipQueuedErrors) {
            if (lastReadTime > 0 && timeout > 0 && Now() - lastReadTime > timeout) {
                if (!skipQueuedErrors) {
                    lock (syncRoot) {
                        foreach (object entry in queue) {
                            if (entry is ConnectorException) {
                                throw (ConnectorException)entry;
                            }
                        }
                    }
                }
                throw new ConnectorException("mirorel:iterator", "Timeout.");
            }
        }

        private void Enqueue(object entry) {
            try {
                CheckTimeout(true);
                lock (syncRoot) {
                    if (queue.Count < queueSize || entry is ConnectorException) {
                        queue.Enqueue(entry);
                        Monitor.PulseAll(syncRoot);
                    }
                    else if (overflowPolicy == 1) {
                        while (queue.Count >= queueSize && state != 2) {
                            Monitor.Wait(syncRoot, 20);
                            CheckTimeout(true);
                        }
                        queue.Enqueue(entry);
                        Monitor.PulseAll(syncRoot);
                    }
                }
            }
            catch (ConnectorException ex) {
                if (entry is ConnectorException) {
                    lock (syncRoot) {
                        queue.Enqueue(entry);
                        Monitor.PulseAll(syncRoot);
                    }
                }
                Stop(ex);
            }
        }

        private void Stop(ConnectorException ex) {
            if (state != 1) {
                return;
            }
            lock (syncRoot) {
                stopException = ex;
            }
            SetState(2);
            lock (syncRoot) {
                long started = Now();
                while (state != 3) {
                    Monitor.Wait(syncRoot, 20);
                    if (Now() - started > 2000) {
                        worker.Interrupt();
                        worker = null;
                        SetState(3);
                        return;
                    }
                }
            }
        }

        private void WaitForItems(int waitTime) {
            if (queue.Count > 0) {
                return;
            }
            lock (syncRoot) {
                if (worker == null) {
                    worker = new Thread(RunOperation);
                    worker.IsBackground = true;
                    SetState(1);
                    MarkRead();
                    worker.Start();
                }
                if (waitTime == 0) {
                    return;
                }
                long deadline = waitTime > 0 ? Now() + waitTime : 0;
                while (queue.Count <= 0 && state != 3 && (deadline == 0 || deadline > Now())) {
                    CheckTimeout(false);
                    Monitor.Wait(syncRoot, 20);
                }
            }
        }

        private void SetState(int value) {
            lock (syncRoot) {
                state = value;
                Monitor.PulseAll(syncRoot);
                if (stateListener != null) {
                    stateListener.OnStateChanged(state);
                }
            }
        }

        private void RunOperation() {
            try {
                if (state == 2) {
                    return;
                }
                if (callType == 1) {
                    context.ExecuteCallable(operation, null, null, null, null);
                }
                else {
                    script.OUp(context);
                }
            }
            catch (ConnectorException ex) {
                if (ex != stopException) {
                    Enqueue(ex);
                }
            }
            catch (Exception ex) {
                Enqueue(new ConnectorException("mirorel:iterator", ex.Message, ex));
            }
            finally {
                SetState(3);
            }
        }

        private static RequestContext CreateContext(RequestContext parent, IPageLimiter caller) {
            RequestContext child = new RequestContext(caller);
            parent.CopyObjectsTo(child);
            child.I.jnl = parent.I.jnl;
            child.I.G = parent.I.G;
            return child;
        }
    }

    internal sealed partial class RequestContext {
        /// <summary>Puts this run's objects in another run (087's CreateChildContext).</summary>
        public void CopyObjectsTo(RequestContext child) {
            foreach (var entry in objects) {
                child.objects[entry.Key] = entry.Value;
            }
        }
    }
}
