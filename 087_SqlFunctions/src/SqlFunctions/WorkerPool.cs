using System;
using System.Threading;

namespace SqlFunctions
{

    /// <summary>
    /// Runs queued tasks on at most numTasks threads; state goes 0 before any worker runs, 1 once a
    /// worker has started, and 2 after Shutdown, when new tasks are dropped.
    /// </summary>
    internal class WorkerPool
    {
        /// <summary>
        /// Volatile so that Enqueue's unlocked limit check sees increments made under cbackLock on
        /// other threads.
        /// </summary>
        private volatile int workerCount;           // workerCount marks the number of spawned threads
        private volatile int state;

        // numTasks: the maximum number of worker threads.
        private int numTasks;

        // tasks: contains a queue of pending scheduled tasks.
        ItemList<IErrorReporter> tasks;

        // workers: a collection of WorkerThreads that have been spawned.
        private ItemList<Worker> workers;

        // This is the callback object invoked when execute excuted.
        private IExecutionListener callback;

        /// <summary>
        /// Read and written only under busyLock; Shutdown checks it there so a second call returns
        /// at once.
        /// </summary>
        bool shutdown;

        // busyLock: synchronizes the queue of pending tasks.
        private object busyLock;

        // cbackLock: synchronizes access to the spawned workers.
        private object cbackLock;

        public WorkerPool(IExecutionListener cb, int maxThreads)
        {
            callback = cb;
            numTasks = maxThreads;
            workerCount = 0;
            state = 0;
            workers = new ItemList<Worker>();
            tasks = new ItemList<IErrorReporter>();

            busyLock = new object();
            cbackLock = new object();
        }

        /// <summary>
        /// Adds a Pending task to queue of Pending tasks.
        /// </summary>
        /// <param name="task">
        /// Pending task that has been scheduled to execute.
        /// </param>
        public void Enqueue(IErrorReporter task)
        {
            Worker w = null;

            // The count is read without the lock, so two callers racing here can both pass the
            // check and spawn one thread beyond numTasks.
            if (workerCount < numTasks && state <= 1)
            {
                w = createWorker(task);
            }

            // A task that arrives after Shutdown (state 2) is neither run nor queued; it is
            // silently dropped.
            if (w == null && state <= 1)
            {
                // The pool has reached the limit of tasks that it can execute
                // at any one point, so the task is counted as pending and
                // added to the queue of pending tasks.
                //
                // As soon as any task has finished, and there are pending tasks
                // then the pending tasked will be given to that Worker to execute.
                addPendingTask(task);

                if (IsTracing())
                {
                    log("add {0}", task.GetMessage());
                }
            }
        }

        /// <summary>
        /// Shuts down all threads in the Pool, shuts them down.
        /// </summary>
        public void Shutdown()
        {
            if (IsTracing())
            {
                log("begin shutdown", "");
            }

            lock (busyLock)
            {
                if (shutdown)
                {
                    return;
                }

                // State 2 is set before the queue is cleared so that addPendingTask, which checks
                // the state under the same lock, cannot add anything afterwards.
                state = 2;
                shutdown = true;
                tasks.Clear();
                // Wakes every worker blocked in TakePendingTask; each sees shutdown and returns
                // null, which ends its run loop.
                Monitor.PulseAll(busyLock);
            }

            // Workers are stopped after busyLock is released, because Stop waits on threads that
            // may themselves need busyLock to leave TakePendingTask.
            lock (cbackLock)
            {
                using (ItemEnumerator2<Worker> c = workers.i())
                {
                    while (c.MoveNext())
                    {
                        // Each Stop may block for up to ten seconds, so a pool with n stuck
                        // workers can take about n times ten seconds to shut down.
                        c.Current.Stop();
                    }
                }

                workers.Clear();
            }

            if (IsTracing())
            {
                log("end shutdown", "");
            }
        }

        /// <summary>
        /// returns true if the ThreadPool has been configured to display trace statements.
        /// </summary>
        internal bool IsTracing()
        {
            // Tracing is always off, so every log call guarded by IsTracing is dead code.
            return false;
        }

        /// <summary>
        /// Returns the pool callback object.
        /// </summary>
        private IExecutionListener c()
        {
            return callback;
        }

        // PRIVATE-----------------------------------------------------------------------

        /// <summary>
        /// Queues the pending task.
        /// </summary>
        private void addPendingTask(IErrorReporter t)
        {
            lock (busyLock)
            {
                // Re-checked under the lock because Enqueue tested the state without it and
                // Shutdown may have run in between.
                if (state <= 1)
                {
                    tasks.Add(t);
                    // inform that there is another pending task, so that if
                    // there is a waiting worker then it will be woken up with
                    // this task.
                    MonitorHelper.PulseMonitor(busyLock);
                }
            }
        }

        /// <summary>
        /// Waits for a pending task and removes it from the queue.
        /// </summary>
        /// <returns>
        /// The next pending task, or null once the pool is shut down.
        /// </returns>
        private IErrorReporter TakePendingTask(Worker w)
        {
            lock (busyLock)
            {
                if (shutdown)
                {
                    return null;
                }

                // The wait is repeated after a pulse or an interrupt until a task is queued or the
                // pool is shut down.
                while (tasks.CM() <= 0 && !shutdown)
                {
                    if (IsTracing())
                    {
                        log("[{0}] {1}", w.GetThreadName(), " <wait> ");
                    }

                    MonitorHelper.WaitMonitor(busyLock);
                }

                // Null here means the wake came from Shutdown; the caller's worker then exits
                // instead of waiting again.
                if (tasks.CM() <= 0)
                {
                    return null;
                }

                // Takes the oldest entry, so pending tasks run in first-in, first-out order.
                IErrorReporter next = tasks.hx(0);
                tasks.Remove(next);

                if (IsTracing())
                {
                    log("[{0}] {1}", w.GetThreadName(), " <get> ");
                }

                return next;
            }
        }

        /// <summary>
        /// Creates and starts a new WorkerThread and assigns it the pending
        /// task to execute.
        /// </summary>
        /// <param name="t">
        /// The task that can be executed on the new thread.
        /// </param>
        /// <returns>
        /// A reference to the new WorkerThread that was created.
        /// </returns>
        private Worker createWorker(IErrorReporter t)
        {
            // The thread is registered and counted before it starts, so Shutdown, which also locks
            // cbackLock, always sees every running worker.
            lock (cbackLock)
            {
                Worker w = new Worker(this, t);
                Thread thread = new Thread(new ThreadStart(w.Run));
                // Background threads do not keep the process alive if Shutdown is never called.
                thread.IsBackground = true;
                w.AttachThread(thread);
                workers.Add(w);
                ++workerCount;
                // StartThread invokes OnStart on this, the enqueuing thread, while cbackLock is
                // still held.
                w.StartThread();

                if (IsTracing())
                {
                    log("add worker {0} with {1}", w.GetThreadName(), t.GetMessage());
                }

                return w;
            }
        }

        /// <summary>
        /// Writes the formatted message to the console.
        /// </summary>
        private void log(string msg, string arg)
        {
            // Both log overloads pass their arguments to StringUtil2.QG as an array in positional
            // order.
            System.Console.Out.WriteLine(StringUtil2.QG(msg, new string[1]{arg}));
        }

        /// <summary>
        /// Writes the formatted message to the console.
        /// </summary>
        private void log(string msg, string arg1, string arg2)
        {
            System.Console.Out.WriteLine(StringUtil2.QG(msg, new string[2]{arg1, arg2}));
        }

        /// <summary>
        /// Represents a thread in the ThreadPool.
        /// </summary>
        internal sealed class Worker : IStateHolder
        {
            /// <summary>
            /// Null until AttachThread is called; StartThread and Stop rely on it having been set.
            /// </summary>
            private Thread globalScope;
            private IErrorReporter task;
            private WorkerPool pool;
            private IExecutionListener callback;
            private object schedule;
            private bool trace;
            private string threadName;

            /// <summary>
            /// synchronizes access to run
            /// </summary>
            private object blkRun = new object();

            /// <summary>
            /// Constructs a WorkerThread in a ThreadPool.
            /// </summary>
            /// <param name="p">The Pool that the new thread should be a member of.</param>
            /// <param name="run">The new initial task that the WorkerThread.run().</param>
            public Worker(WorkerPool p, IErrorReporter run)
            {
                pool = p;
                task = run;
                callback = pool.c();
                trace = pool.IsTracing();
            }

            /// <summary>
            /// Starts the Thread.
            /// <remarks>
            /// The start callback is invoked before the thread starts.
            /// </remarks>
            /// </summary>
            public void StartThread()
            {
                BeginInvoke();
                globalScope.Start();
            }

            /// <summary>
            /// Assigns the thread that runs this worker.
            /// </summary>
            public void AttachThread(Thread t)
            {
                globalScope = t;
                // The thread has not been given a name, so Name is null and this becomes "[]".
                this.threadName = "[" + globalScope.Name + "]";
            }

            /// <summary>
            /// Thread ID of this worker thread.
            /// </summary>
            public string GetThreadName()
            {
                return this.threadName;
            }

            /// <summary>
            /// worker thread body.
            /// </summary>
            public void Run()
            {
                // The first worker moves the pool to state 1; it is written without a lock, so a
                // worker starting late could overwrite a 2 set by Shutdown.
                pool.state = 1;

                // signal that we are starting.
                Started();

                // The loop stops after the current task once Shutdown sets state 2; a null from
                // TakePendingTask also ends it.
                while (task != null && pool.state != 2)
                {
                    if (trace)
                    {
                        pool.log("[{0}] <begin> {1}", this.threadName, task.GetMessage());
                    }

                    try
                    {
                        Task(this, task);

                        if (trace)
                        {
                            pool.log("[{0}] <end> {1}", this.threadName, task.GetMessage());
                        }

                        // if there are pending tasks, and this thread is not busy.
                        task = pool.TakePendingTask(this); 
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                }

                // signal that we are leaving.
                Ended();

                if (trace)
                {
                    pool.log("[{0}] <exit>", this.threadName);
                }
            }

            /// <summary>
            /// Waits for the thread to exit and aborts it if it is still alive after ten seconds.
            /// </summary>
            public void Stop()
            {
                // Polls IsAlive about every 20 ms and aborts the thread if it is still running
                // after ten seconds, for example 10000 ms at 20 ms per pass is roughly 500 checks.
                try
                {
                    object obj = new object();
                    bool isAlive = globalScope.IsAlive;
                    // Ten-second deadline measured in Unix milliseconds from the first check.
                    long exitTime = SystemHelpers.NowUnixMillis() + 10000;

                    while (isAlive)
                    {
                        if (SystemHelpers.NowUnixMillis() > exitTime)
                        {
                            // kill the thread using ThreadAbortException if it is still alive.
                            globalScope.Abort();
                            break;
                        }

                        StringUtil2.c(obj, 20);
                        isAlive = globalScope.IsAlive;
                    }

                    if (pool.IsTracing())
                    {
                        pool.log("[{0}] interrupt", this.threadName);
                    }
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (System.Exception)
                {
                    ;
                }
            }

            /// <summary>
            /// returns the user object assigned to this thread.
            /// </summary>
            public object GetState()
            {
                return schedule;
            }

            /// <summary>
            /// assigns the user object on the current thread.
            /// </summary>
            public void SetState(object s)
            {
                this.schedule = s;
            }

            /// <summary>
            /// Executes a task object.
            /// </summary>
            /// <param name="t">Pending task object that is to be performed.</param>
            private void Task(IStateHolder th, IErrorReporter t)
            {
                // blkRun serializes task execution on this worker, so OnBeforeCall, OnError and
                // OnAfterCall all run inside the lock.
                lock (blkRun)
                {
                    TaskStarted(t);

                    try
                    {
                        if (pool.IsTracing())
                        {
                            // This logs the field task rather than the parameter t; Run always
                            // passes the field, so the two are the same.
                            pool.log("[{0}] <exe> {1}", this.threadName, task.GetMessage());
                        }

                        t.Report(this);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        // The finally block still runs, so OnAfterCall is invoked even on abort.
                        return; // no need to notify of shutdown.
                    }
                    catch (System.Exception e)
                    {
                        // Task exceptions other than an abort are passed to the listener rather
                        // than thrown, so the worker stays alive for the next task.
                        TaskError(t, e);
                    }
                    finally
                    {
                        TaskEnded(t);
                    }
                }
            }

            // CALL BACKS-------------------------------------------------------------

            private void BeginInvoke()
            {
                if (callback != null)
                {
                    // called in auxthread
                    callback.OnStart(this);
                }
            }


            /// <summary>
            /// Despite the callback's name, OnComplete marks the start of the worker thread, before
            /// its first task.
            /// </summary>
            private void Started()
            {
                if (callback != null)
                {
                    // called in the worker thread.
                    callback.OnComplete(this);
                }
            }


            /// <summary>
            /// Runs on the worker thread after its loop has ended on shutdown.
            /// </summary>
            private void Ended()
            {
                if (callback != null)
                {
                    callback.OnFinish(this);
                }
            }


            private void TaskStarted(IErrorReporter task)
            {
                if (callback != null)
                {
                    callback.OnBeforeCall(this, task);
                }
            }

            private void TaskEnded(IErrorReporter task)
            {
                // called within the lock.
                if (callback != null)
                {
                    callback.OnAfterCall(this, task);
                }
            }

            private void TaskError(IErrorReporter task, System.Exception e)
            {
                // called within the lock.
                if (callback != null)
                {
                    callback.OnError(this, task, e);
                }
            }
        }

        /// <summary>
        /// Wraps Monitor calls; the caller must already hold the lock on the object passed in.
        /// </summary>
        internal static class MonitorHelper
        {
            public static void PulseMonitor(object a)
            {
                Monitor.Pulse(a);
            }

            /// <summary>
            /// An interrupt during the wait is swallowed, so the caller must recheck its condition
            /// after returning.
            /// </summary>
            public static void WaitMonitor(object a)
            {
                try
                {
                    Monitor.Wait(a);
                }
                catch (ThreadInterruptedException)
                {
                }
            }
        }
    }
}
