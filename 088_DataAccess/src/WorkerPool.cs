/*
 * Runs statements on up to maxWorkers background threads. Enqueue hands a statement to a new
 * worker while under the limit, and otherwise appends it to a FIFO queue. Each worker runs its
 * first statement, then repeatedly takes the next from the queue, waiting on the queueLock monitor
 * until one arrives or the pool shuts down. runState goes from 0 (new) to 1 when a worker loop
 * starts and to 2 on shutdown. Shutdown clears the queue, wakes waiting workers and gives each
 * thread up to 10 seconds before aborting it. The observer hears of each worker's lifecycle and
 * each statement's start, end and failure.
 */
using System;
using System.Threading;

using EvdeFen.Sql;

namespace DataAccess {
internal class WorkerPool
{
	/// <summary>
	/// One worker thread. The observer is told OnBegin before the thread starts, OnCommit when its
	/// loop begins and OnRollback when the loop exits.
	/// </summary>
	internal sealed class PoolWorker : IContext
	{
		private Thread thread;

		private IStatementVisitor statement;

		private WorkerPool pool;

		private ITransactionObserver observer;

		private object state;

		private bool diagnostics;

		private string label;

		/// <summary>
		/// Serializes RunStatement for this worker.
		/// </summary>
		private object executeLock = new object();

		public PoolWorker(WorkerPool pool, IStatementVisitor statement)
		{
			this.pool = pool;
			this.statement = statement;
			observer = this.pool.GetObserver();
			diagnostics = this.pool.IsDiagnosticsEnabled();
		}

		/// <summary>
		/// AttachThread must have been called first, or thread is null here.
		/// </summary>
		public void Start()
		{
			NotifyBegin();
			thread.Start();
		}

		public void AttachThread(Thread thread)
		{
			this.thread = thread;
			label = "[" + this.thread.Name + "]";
		}

		public String GetLabel()
		{
			return label;
		}

		/// <summary>
		/// Runs statements until TakeNext returns null or the pool is shut down. The first worker
		/// to run moves runState from 0 to 1 under queueLock.
		/// </summary>
		public void WorkLoop()
		{
			lock (pool.queueLock)
			{
				if (pool.runState == 0)
				{
					pool.runState = 1;
				}
			}
			NotifyCommit();
			while (statement != null && pool.runState != 2)
			{
				if (diagnostics)
				{
					pool.WriteDiagnostic("[{0}] <begin> {1}", label, statement.GetStatementText());
				}
				try
				{
					RunStatement(this, statement);
					if (diagnostics)
					{
						pool.WriteDiagnostic("[{0}] <end> {1}", label, statement.GetStatementText());
					}
					statement = pool.TakeNext(this);
				}
				catch (ThreadAbortException)
				{
				}
			}
			NotifyRollback();
			if (diagnostics)
			{
				pool.WriteDiagnostic("[{0}] <exit>", label);
			}
		}

		/// <summary>
		/// Polls IsAlive, pausing with StringUtil.a(obj, 20) between checks, and calls Abort once
		/// 10000 ms have passed. Other exceptions are swallowed so Shutdown can go on to the next
		/// worker.
		/// </summary>
		public void StopThread()
		{
			try
			{
				object obj = new object();
				bool num = thread.IsAlive;
				long num2 = Clock.UnixTimeMillis() + 10000;
				while (num)
				{
					if (Clock.UnixTimeMillis() > num2)
					{
						thread.Abort();
						break;
					}
					StringUtil.a(obj, 20);
					num = thread.IsAlive;
				}
				if (pool.IsDiagnosticsEnabled())
				{
					pool.WriteDiagnostic("[{0}] interrupt", label);
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception)
			{
				return;
			}
		}

		public object GetState()
		{
			return state;
		}

		public void SetState(object state)
		{
			this.state = state;
		}

		/// <summary>
		/// A failing statement is reported to the observer and not rethrown, so the worker moves on
		/// to the next statement. The end notification always fires from finally.
		/// </summary>
		private void RunStatement(IContext context, IStatementVisitor current)
		{
			lock (executeLock)
			{
				NotifyStatementStart(current);
				try
				{
					if (pool.IsDiagnosticsEnabled())
					{
						pool.WriteDiagnostic("[{0}] <exe> {1}", label, statement.GetStatementText());
					}
					current.VisitStatement(this);
					return;
				}
				catch (ThreadAbortException)
				{
					return;
				}
				catch (Exception ex)
				{
					this.NotifyStatementFailed(current, ex);
					return;
				}
				finally
				{
					NotifyStatementEnd(current);
				}
			}
		}

		private void NotifyBegin()
		{
			if (observer != null)
			{
				observer.OnBegin(this);
			}
		}

		private void NotifyCommit()
		{
			if (observer != null)
			{
				observer.OnCommit(this);
			}
		}

		private void NotifyRollback()
		{
			if (observer != null)
			{
				observer.OnRollback(this);
			}
		}

		private void NotifyStatementStart(IStatementVisitor current)
		{
			if (observer != null)
			{
				observer.OnStatementStart(this, current);
			}
		}

		private void NotifyStatementEnd(IStatementVisitor current)
		{
			if (observer != null)
			{
				observer.OnStatementEnd(this, current);
			}
		}

		private void NotifyStatementFailed(IStatementVisitor current, Exception exception)
		{
			if (observer != null)
			{
				observer.OnStatementFailed(this, current, exception);
			}
		}
	}

	/// <summary>
	/// Monitor.Pulse and Wait need the caller to hold the lock on target. Both call sites hold
	/// queueLock.
	/// </summary>
	internal static class ThreadSignal
	{
		public static void PulseWaiters(object target)
		{
			Monitor.Pulse(target);
		}

		public static void WaitForSignal(object target)
		{
			// An interrupt ends the wait quietly. The caller's loop then re-checks the queue and
			// the shutdown flag.
			try
			{
				Monitor.Wait(target);
			}
			catch (ThreadInterruptedException)
			{
				return;
			}
		}
	}

	private int maxWorkers;

	/// <summary>
	/// 0 new, 1 running, 2 shut down. It is volatile because Enqueue and WorkLoop read it outside
	/// any lock.
	/// </summary>
	private volatile int runState;

	/// <summary>
	/// Incremented under workerLock in StartWorker and read without a lock in Enqueue.
	/// </summary>
	private volatile int workerCount;

	private object queueLock = new object();

	private object workerLock = new object();

	private ItemList2<PoolWorker> workers;

	private ItemList2<IStatementVisitor> queue;

	private ITransactionObserver observer;

	/// <summary>
	/// Guarded by queueLock. It makes a second Shutdown return early and makes TakeNext return
	/// null.
	/// </summary>
	private bool isShutdown;

	public WorkerPool(ITransactionObserver observer, int maxWorkers)
	{
		this.observer = observer;
		this.maxWorkers = maxWorkers;
		workerCount = 0;
		runState = 0;
		workers = new ItemList2<PoolWorker>();
		queue = new ItemList2<IStatementVisitor>();
	}

	/// <summary>
	/// With maxWorkers 2, the first two calls start workers and a third is queued. Once runState is
	/// 2 the statement is silently dropped.
	/// </summary>
	public void Enqueue(IStatementVisitor statement)
	{
		PoolWorker worker = null;
		if (workerCount < maxWorkers && runState <= 1)
		{
			worker = StartWorker(statement);
		}
		if (worker == null && runState <= 1)
		{
			AddToQueue(statement);
			if (IsDiagnosticsEnabled())
			{
				WriteDiagnostic("add {0}", statement.GetStatementText());
			}
		}
	}

	/// <summary>
	/// Two phases. Under queueLock it marks shutdown, drops queued statements and wakes all waiters
	/// so their TakeNext returns null. It releases that lock before stopping workers, because woken
	/// workers must re-acquire queueLock to exit. Workers are then stopped one by one under
	/// workerLock.
	/// </summary>
	public void Shutdown()
	{
		if (IsDiagnosticsEnabled())
		{
			WriteDiagnostic("begin shutdown", "");
		}
		object obj = queueLock;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (isShutdown)
			{
				return;
			}
			runState = 2;
			isShutdown = true;
			queue.Clear();
			Monitor.PulseAll(queueLock);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
		obj = workerLock;
		lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			using (ItemEnumerator<PoolWorker> enumerator = workers.GetCursor())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.StopThread();
				}
			}
			workers.Clear();
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
		if (IsDiagnosticsEnabled())
		{
			WriteDiagnostic("end shutdown", "");
		}
	}

	/// <summary>
	/// Always false, so every diagnostic write in the pool is skipped.
	/// </summary>
	internal bool IsDiagnosticsEnabled()
	{
		return false;
	}

	private ITransactionObserver GetObserver()
	{
		return observer;
	}

	private void AddToQueue(IStatementVisitor statement)
	{
		lock (queueLock)
		{
			// The re-check under the lock keeps a statement from being queued after Shutdown has
			// cleared the queue.
			if (runState <= 1)
			{
				queue.Add(statement);
				ThreadSignal.PulseWaiters(queueLock);
			}
		}
	}

	/// <summary>
	/// Returns the oldest queued statement, removing it from the queue. It returns null once shut
	/// down, which ends the calling worker's loop.
	/// </summary>
	private IStatementVisitor TakeNext(PoolWorker worker)
	{
		lock (queueLock)
		{
			if (isShutdown)
			{
				return null;
			}
			while (queue.GetCount() <= 0 && !isShutdown)
			{
				if (IsDiagnosticsEnabled())
				{
					WriteDiagnostic("[{0}] {1}", worker.GetLabel(), " <wait> ");
				}
				// Waits until a statement is queued or the pool shuts down. If the queue is empty
				// after that, the null return ends this worker.
				ThreadSignal.WaitForSignal(queueLock);
			}
			if (queue.GetCount() <= 0)
			{
				return null;
			}
			IStatementVisitor next = queue.GetAt(0);
			queue.Remove(next);
			if (IsDiagnosticsEnabled())
			{
				WriteDiagnostic("[{0}] {1}", worker.GetLabel(), " <get> ");
			}
			return next;
		}
	}

	/// <summary>
	/// The worker is registered and counted before its thread starts. A background thread does not
	/// keep the process alive.
	/// </summary>
	private PoolWorker StartWorker(IStatementVisitor statement)
	{
		lock (workerLock)
		{
			PoolWorker worker = new PoolWorker(this, statement);
			Thread thread = new Thread(worker.WorkLoop);
			thread.IsBackground = true;
			worker.AttachThread(thread);
			workers.Add(worker);
			workerCount++;
			worker.Start();
			if (IsDiagnosticsEnabled())
			{
				WriteDiagnostic("add worker {0} with {1}", worker.GetLabel(), statement.GetStatementText());
			}
			return worker;
		}
	}

	private void WriteDiagnostic(string format, string arg)
	{
		Console.Out.WriteLine(StringUtil.YR(format, arg));
	}

	private void WriteDiagnostic(string format, string arg1, string arg2)
	{
		Console.Out.WriteLine(StringUtil.YR(format, arg1, arg2));
	}
}
}
