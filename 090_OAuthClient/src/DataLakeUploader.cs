/*
 * Uploads a stream to a Data Lake file in three phases. A PUT creates the file, chunks are queued
 * as DataLakeAppendJob items with their byte positions, and once DataLakeJobTracker has counted
 * every job a PATCH flush at the total length follows. ChunkSize is in megabytes with a default of
 * 10, and the thread count comes from the context.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System.Linq;
    
    internal sealed class DataLakeUploader {
        
        private readonly ConnectionContext context;
        
        public DataLakeUploader(ConnectionContext context) {
            this.context = context;
        }
        
        public void Upload(string path, BinaryValue stream) {
            int chunkSize = (StringUtil2.kW(this.context.GetAttribute("ChunkSize"), StringUtil2.kW(this.context.GetConnectionProperty("ChunkSize"), 10)) * 1024 * 1024);
            string filePath = AdlsUrlHelper.BuildPath(this.context.GetUriSetting("ADLGen2FileSystem"), path, false);
            string url = (this.context.GetUriSetting("ADLGen2Domain") + filePath);
            DataLakeRequest request = new DataLakeRequest();
            // The file is created before any append is queued; if this request throws, no queue is
            // created.
            request.Send(this.context.GetConnection(), this.context.GetItem(), url + "?resource=file&timeout=901", this.context.GetUriSetting("ADLGen2Account"), "PUT", null);
            long position = ((long)(0));
            int jobCount = 0;
            DataLakeJobTracker tracker = new DataLakeJobTracker();
            JobQueue queue = new JobQueue(tracker, this.context.GetMaxThreads());
            try {
                while (true) {
                    byte[] buffer = new byte[chunkSize];
                    int read = StringUtil2.B(stream, buffer);
                    if ((read <= 0)) {
                        break;
                    }
                    if ((read != chunkSize)) {
                        ByteBuffer2 trimmed = new ByteBuffer2();
                        trimmed.AppendRange(buffer, 0, read);
                        buffer = trimmed.ToArray();
                    }
                    // Positions follow read order: with 10 MB chunks and a 25 MB stream, the jobs
                    // get 0, 10485760 and 20971520, and position ends at 26214400.
                    queue.B(new DataLakeAppendJob((jobCount = (jobCount + 1)), url, buffer, position, this.context));
                    position = (position + ((long)(read)));
                }
                // Waits in steps, passing 20 to uP under WaitLock, until the tracker count reaches
                // jobCount; an empty stream leaves after one step with jobCount 0.
                do {
                    lock(DataLakeUploader.WaitLock) {
                        StringUtil2.uP(DataLakeUploader.WaitLock, 20);
                    }
                }
                while ((tracker.GetCompletedCount() < jobCount));
                // Any failed append skips the flush, and the last recorded error is rethrown
                // inside a MIRORELException.
                if ((tracker.GetError() != null)) {
                    throw new MIRORELException("AzureDataLakeGen2ConcurrentUploadManager", StringUtil2.wZ(tracker.GetError()));
                }
                // The flush position is the total byte count, which is 0 for an empty stream.
                request.Send(this.context.GetConnection(), this.context.GetItem(), string.Concat(new object[] {
                                url,
                                "?action=flush&position=",
                                position,
                                "&retainUncommittedData=false&timeout=901"}), this.context.GetUriSetting("ADLGen2Account"), "PATCH", null);
            }
            finally {
                // The queue is passed to r whether the upload finishes or throws.
                queue.r();
            }
        }
        private static object WaitLock = new object();
    }
}
