/*
 * Counts finished upload jobs and keeps a failure for DropboxConcurrentUploader, which polls
 * GetCompletedCount until it reaches the number of queued jobs. Failed jobs count as finished too,
 * and when several fail the last one recorded is kept.
 */
using System;
using System.Threading;

namespace OAuthClient
{
	internal sealed partial class UploadSessionTracker : IJobListener
	{
		private Exception failure;

		private int completed;

		public void OnStarted(ExecutionContext context)
		{
		}

		public void OnFinished(ExecutionContext context)
		{
		}

		public void OnReset(ExecutionContext context)
		{
		}

		public void OnJobQueued(ExecutionContext context, IRowSourceNamed job)
		{
		}

		public void OnJobCompleted(ExecutionContext context, IRowSourceNamed job)
		{
			// Interlocked keeps the count exact when jobs end on several threads at once.
			Interlocked.Increment(ref this.completed);
		}

		public void OnJobFailed(ExecutionContext context, IRowSourceNamed job, Exception error)
		{
			Interlocked.Increment(ref this.completed);
			this.failure = error;
		}

		public Exception GetFailure()
		{
			return this.failure;
		}

		public int GetCompletedCount()
		{
			return this.completed;
		}
	}
}
