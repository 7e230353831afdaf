using System.Collections.Generic;
using System.Threading;

namespace OAuthClient
{
	/// <summary>
	/// Told of each job that a JobQueue runs: its start, its end and its failure (the upload managers' trackers count
	/// both ends, so their wait loops end). The implementers' three members of the context alone (OnQueued/OnPaused/
	/// OnCancelled, OnJobStarted/OnJobResumed/OnJobFinished, OnStarted/OnFinished/OnReset) are named for different
	/// moments by each of them and called by no code: they are not part of it.
	/// </summary>
	internal interface IJobListener
	{
		void OnJobStarted(ExecutionContext context, IRowSourceNamed job);

		void OnJobCompleted(ExecutionContext context, IRowSourceNamed job);

		void OnJobFailed(ExecutionContext context, IRowSourceNamed job, System.Exception error);
	}

	/// <summary>
	/// The jobs of a concurrent upload or listing (DataLakeUploader, BlobChunkUploader, ConcurrentUploadManager,
	/// DropboxConcurrentUploader, PagedQueryReader), run by up to the given number of worker threads in the order
	/// queued (B); each is told to the listener when it starts and when it ends or fails. r stops the queue: the jobs
	/// not started yet are dropped, the running ones end.
	/// </summary>
	internal sealed class JobQueue
	{
		private readonly IJobListener listener;
		private readonly int maxThreads;
		private readonly Queue<IRowSourceNamed> jobs = new Queue<IRowSourceNamed>();
		private readonly ExecutionContext context = ExecutionContext.Capture();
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
			new Thread(this.Work) { IsBackground = true, Name = job.GetRowSourceLabel() }.Start();
		}

		public void r()
		{
			lock (this.jobs)
			{
				this.stopped = true;
				this.jobs.Clear();
			}
		}

		private void Work()
		{
			while (true)
			{
				IRowSourceNamed job;
				lock (this.jobs)
				{
					if (this.jobs.Count == 0)
					{
						this.workers--;
						return;
					}
					job = this.jobs.Dequeue();
				}
				this.listener.OnJobStarted(this.context, job);
				try
				{
					job.ApplyRowSource(this.context);
				}
				catch (System.Exception e)
				{
					this.listener.OnJobFailed(this.context, job, e);
					continue;
				}
				this.listener.OnJobCompleted(this.context, job);
			}
		}
	}

	internal sealed partial class UploadPartListener : IJobListener
	{
		void IJobListener.OnJobStarted(ExecutionContext context, IRowSourceNamed job) { this.OnPartStarted(context, job); }
		void IJobListener.OnJobCompleted(ExecutionContext context, IRowSourceNamed job) { this.OnPartCompleted(context, job); }
		void IJobListener.OnJobFailed(ExecutionContext context, IRowSourceNamed job, System.Exception error) { this.OnPartFailed(context, job, error); }
	}

	internal sealed partial class UploadSessionTracker : IJobListener
	{
		void IJobListener.OnJobStarted(ExecutionContext context, IRowSourceNamed job) { this.OnJobQueued(context, job); }
	}
}
