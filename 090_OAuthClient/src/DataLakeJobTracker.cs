/*
 * Counts finished append jobs for DataLakeUploader, which polls GetCompletedCount until it reaches
 * the number of queued jobs and then checks GetError.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;
    
    internal sealed class DataLakeJobTracker : IJobListener {
        
        /// <summary>
        /// Incremented atomically on both success and failure, so it reaches the job count even
        /// when appends fail.
        /// </summary>
        private int completedCount;
        
        /// <summary>
        /// Each failure overwrites this field, so only the most recent exception is kept.
        /// </summary>
        private System.Exception error;
        
        /// <summary>
        /// Queue events other than completion and failure need no tracking.
        /// </summary>
        public void OnQueued(ExecutionContext context) {
        }
        
        public void OnPaused(ExecutionContext context) {
        }
        
        public void OnCancelled(ExecutionContext context) {
        }
        
        public void OnJobStarted(ExecutionContext context, IRowSourceNamed job) {
        }
        
        public void OnJobCompleted(ExecutionContext context, IRowSourceNamed job) {
            System.Threading.Interlocked.Increment(ref this.completedCount);
        }
        
        public void OnJobFailed(ExecutionContext context, IRowSourceNamed job, System.Exception exception) {
            System.Threading.Interlocked.Increment(ref this.completedCount);
            this.error = exception;
        }
        
        public System.Exception GetError() {
            return this.error;
        }
        
        public int GetCompletedCount() {
            return this.completedCount;
        }
    }
}
