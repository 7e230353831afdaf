/*
 * Tracks the parts of a multipart upload for ConcurrentUploadManager. Completed and failed parts
 * both raise one count atomically, so the waiting loop can compare it with the number of queued
 * parts. The failure is kept for rethrowing, and when several parts fail, the last stored one
 * remains.
 */
using System;

namespace OAuthClient {
	internal sealed partial class UploadPartListener : IJobListener {
		private System.Exception error;
		private int completedCount;
		
		public void OnJobStarted(ExecutionContext execution) {}
		public void OnJobResumed(ExecutionContext execution) {}
		public void OnJobFinished(ExecutionContext execution) {}
		public void OnPartStarted(ExecutionContext execution, IRowSourceNamed job) {}
		public void OnPartCompleted(ExecutionContext execution, IRowSourceNamed job) {
			System.Threading.Interlocked.Increment(ref completedCount);
		}
		public void OnPartFailed(ExecutionContext execution, IRowSourceNamed job, System.Exception failure) {
			System.Threading.Interlocked.Increment(ref completedCount);
			error = failure;
		}
		public System.Exception GetError() {
			return error;
		}
		public int GetCompletedCount() {
			return completedCount;
		}
	}
}
