/*
 * Uploads a stream to a blob in parallel parts. The chunk size in megabytes is read from the
 * context, and the stream is cut into buffers. Each buffer gets a generated block id that is
 * passed to a control client and is queued as a BlobUploadPartJob. Once UploadJobTracker has
 * counted every job, the control client is called once more with the blob name.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System.Linq;
    
    internal class BlobChunkUploader {
        
        private readonly ConnectionContext context;
        
        public BlobChunkUploader(ConnectionContext context) {
            this.context = context;
        }
        
        public void UploadInChunks(string container, string blobName, BinaryValue stream) {
            // ChunkSize is in megabytes with a default of 64, so 64 gives 67108864 bytes per part;
            // a value of 2048 or more exceeds the int range in this product.
            int chunkSize = (StringUtil2.kW(this.context.GetAttribute("ChunkSize"), StringUtil2.kW(this.context.GetConnectionProperty("ChunkSize"), 64)) * 1024 * 1024);
            AzureBlobClient client = new AzureBlobClient(this.context);
            client.u(container);
            client.lw(true);
            client.g(blobName, 0, ((long)(0)));
            int partCount = 0;
            UploadJobTracker tracker = new UploadJobTracker();
            // MaxThreads, default 5, is passed to the JobQueue together with the tracker.
            JobQueue queue = new JobQueue(tracker, StringUtil2.kW(this.context.GetConnectionProperty("MaxThreads"), 5));
            try {
                while (true) {
                    byte[] buffer = new byte[chunkSize];
                    int read = StringUtil2.B(stream, buffer);
                    if ((read <= 0)) {
                        break;
                    }
                    // A short final read is copied into an exact-length array so the part carries
                    // no unused bytes.
                    if ((read != chunkSize)) {
                        ByteBuffer2 trimmed = new ByteBuffer2();
                        trimmed.AppendRange(buffer, 0, read);
                        buffer = trimmed.ToArray();
                    }
                    // Each block id goes to the control client's H in read order before its job is
                    // queued, and part numbers count from 1.
                    string blockId = StringUtil2.Ef(StringUtil2.q());
                    client.H(blockId, 1);
                    queue.B(new BlobUploadPartJob((partCount = (partCount + 1)), container, blobName, blockId, buffer, this.context));
                }
                // Waits in steps, passing 20 to uP under WaitLock, until the completed count,
                // which includes failed jobs, reaches partCount; an empty stream still runs one
                // step.
                do {
                    lock(BlobChunkUploader.WaitLock) {
                        StringUtil2.uP(BlobChunkUploader.WaitLock, 20);
                    }
                }
                while ((tracker.GetCompletedCount() < partCount));
                // Only the last recorded failure is reported, and the finishing call is skipped
                // when any part failed.
                if ((tracker.GetError() != null)) {
                    throw new MIRORELException("AzureBlobConcurrentUploadManager", StringUtil2.wZ(tracker.GetError()));
                }
                client.i(blobName, "");
            }
            finally {
                // The queue is passed to r whether the upload succeeds or throws.
                queue.r();
            }
        }
        private static object WaitLock = new object();
    }
}
