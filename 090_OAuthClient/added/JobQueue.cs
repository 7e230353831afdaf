using System.Collections.Generic;
using System.Threading;

namespace OAuthClient
{
	/// <summary>
	/// Told of each worker of a JobQueue and of each job it runs, like the readable twins 087's IExecutionListener and
	/// 088's ITransactionObserver (their WorkerPool): a worker made, on the queuing thread before its thread starts
	/// (PagedQueryReader's StartQuery gives it there the state its jobs read), its thread begun, its thread ended; a job
	/// started, completed, or failed (a failed job is told as failed only: the trackers count it there themselves). The
	/// names are DataLakeJobTracker's and UploadJobTracker's; the other implementers map theirs in one line each.
	/// </summary>
	internal interface IJobListener
	{
		void OnQueued(ExecutionContext context);

		void OnPaused(ExecutionContext context);

		void OnCancelled(ExecutionContext context);

		void OnJobStarted(ExecutionContext context, IRowSourceNamed job);

		void OnJobCompleted(ExecutionContext context, IRowSourceNamed job);

		void OnJobFailed(ExecutionContext context, IRowSourceNamed job, System.Exception error);
	}

	/// <summary>
	/// A worker of a JobQueue, as its listener and its jobs see it: the state the listener gives it (nbn) and its jobs
	/// read (nmX), like 087's WorkerPool.Worker (SetState, GetState).
	/// </summary>
	internal sealed class ExecutionContext
	{
		private object state;

		public object nmX()
		{
			return this.state;
		}

		public void nbn(object state)
		{
			this.state = state;
		}
	}

	/// <summary>
	/// The jobs of a concurrent upload or listing (DataLakeUploader, BlobChunkUploader, ConcurrentUploadManager,
	/// DropboxConcurrentUploader, PagedQueryReader), run by up to the given number of worker threads in the order
	/// queued (B); a worker ends when no job is left. r stops the queue: the jobs not started yet are dropped, the
	/// running ones end.
	/// </summary>
	internal sealed class JobQueue
	{
		private readonly IJobListener listener;
		private readonly int maxThreads;
		private readonly Queue<IRowSourceNamed> jobs = new Queue<IRowSourceNamed>();
		private int workers;
		private bool stopped;

		public JobQueue(IJobListener listener, int maxThreads)
		{
			this.listener = listener;
			this.maxThreads = maxThreads < 1 ? 1 : maxThreads;
		}

		public void B(IRowSourceNamed job)
		{
			lock (this.jobs)
			{
				if (this.stopped)
				{
					return;
				}
				this.jobs.Enqueue(job);
				if (this.workers >= this.maxThreads)
				{
					return;
				}
				this.workers++;
			}
			ExecutionContext worker = new ExecutionContext();
			this.listener.OnQueued(worker);
			new Thread(() => this.Work(worker)) { IsBackground = true, Name = job.GetRowSourceLabel() }.Start();
		}

		public void r()
		{
			lock (this.jobs)
			{
				this.stopped = true;
				this.jobs.Clear();
			}
		}

		private void Work(ExecutionContext worker)
		{
			this.listener.OnPaused(worker);
			while (true)
			{
				IRowSourceNamed job;
				lock (this.jobs)
				{
					if (this.jobs.Count == 0)
					{
						this.workers--;
						break;
					}
					job = this.jobs.Dequeue();
				}
				this.listener.OnJobStarted(worker, job);
				try
				{
					job.ApplyRowSource(worker);
				}
				catch (System.Exception e)
				{
					this.listener.OnJobFailed(worker, job, e);
					continue;
				}
				this.listener.OnJobCompleted(worker, job);
			}
			this.listener.OnCancelled(worker);
		}
	}

	internal sealed partial class UploadPartListener : IJobListener
	{
		void IJobListener.OnQueued(ExecutionContext context) { this.OnJobStarted(context); }
		void IJobListener.OnPaused(ExecutionContext context) { this.OnJobResumed(context); }
		void IJobListener.OnCancelled(ExecutionContext context) { this.OnJobFinished(context); }
		void IJobListener.OnJobStarted(ExecutionContext context, IRowSourceNamed job) { this.OnPartStarted(context, job); }
		void IJobListener.OnJobCompleted(ExecutionContext context, IRowSourceNamed job) { this.OnPartCompleted(context, job); }
		void IJobListener.OnJobFailed(ExecutionContext context, IRowSourceNamed job, System.Exception error) { this.OnPartFailed(context, job, error); }
	}

	internal sealed partial class UploadSessionTracker : IJobListener
	{
		void IJobListener.OnQueued(ExecutionContext context) { this.OnStarted(context); }
		void IJobListener.OnPaused(ExecutionContext context) { this.OnFinished(context); }
		void IJobListener.OnCancelled(ExecutionContext context) { this.OnReset(context); }
		void IJobListener.OnJobStarted(ExecutionContext context, IRowSourceNamed job) { this.OnJobQueued(context, job); }
	}
}
