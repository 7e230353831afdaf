/*
 * Reports S3 buckets as items. Either client.hW runs when the Buckets input is judged empty by
 * StringUtil2.Tk, or each bucket named in Buckets is checked in turn. Exec builds a ConnectionBase
 * that calls back into this object through IHttpCallbacks. SetBucketOutput turns each reported
 * bucket into outputs plus one pushed item. The error, message, progress and data-chunk callbacks
 * forward to S3RequestConfigurator logging through the context stored in Exec; the other callback
 * methods have empty bodies.
 */
namespace OAuthClient {
    using System;
    using System.Security.Cryptography.X509Certificates;
    using MelmeTro;
    
    internal partial class ListBucketsOperation2 : S3OperationBase, MelmeTro.MIRORELOperation, IHttpCallbacks, IDriverLogSink {
        public string Info() {
            return "";
        }
        /// <summary>
        /// Assigned first in Exec because the callbacks write outputs and log through it.
        /// </summary>
        private MelmeTro.MIRORELContext context;
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            this.context = mirorelContext;
            ConnectionBase client = new ConnectionBase((IHttpCallbacks)this);
            if (StringUtil2.V()) {
                StringUtil2.Eh(mirorelContext, null);
                client.dd("UsePlatformHTTPClient=true");
            }
            try {
                ConfigureClient(mirorelContext, client);
            }
            catch (Exception e) {
                throw new MIRORELException("S3ListBuckets", StringUtil2.wZ(e));
            }
            S3RequestConfigurator.Configure(mirorelContext, client);
            string buckets = mirorelContext.GetInput("Buckets");
            // The log sink is attached through client.N only in this branch; named buckets are
            // checked without it.
            if (StringUtil2.Tk(buckets)) {
                client.N((IDriverLogSink)this);
                client.hW();
            } else {
                // Each string StringUtil2.LN returns for the input and a comma is set on the
                // client with o, and it produces output only when k returns true.
                String[] arrBuckets = StringUtil2.LN(buckets, ",");
                foreach (String bucket in arrBuckets) {
                    client.o(bucket);
                    try {
                        if (client.k()) {
                            // Only the bucket name is known here, so the created and owner outputs
                            // are set to null.
                            SetBucketOutput(bucket, null, null, null);
                        }
                    } catch (Exception e) {
                        string msg = "Could not retrieve bucket '" + bucket + "'. Reason: " + StringUtil2.wZ(e);
                        throw new MIRORELException("S3ListBuckets", msg);
                    }
                }
            }
        }
        
        public void SetBucketOutput(string bucket, string created, string ownerId, string ownerName) {
            try {
                context.SetOutput("ownerid", ownerId);
                context.SetOutput("ownername", ownerName);
                context.SetOutput("bucket", bucket);
                context.SetOutput("created", created);
                context.PushItem("Bucket " + bucket, null);
            }
            catch (MIRORELException) {
                // Ignore if the engine chooses not to consume the item
            }
        }
        
        public void OnPhase(int phase) {
        }
        
        /// <summary>
        /// Errors are logged with direction -1 and level 1 under an Error title that carries the
        /// code; OnMessage uses level 2 and keeps the caller's title.
        /// </summary>
        public void AddMessage(int code, String description) {
            S3RequestConfigurator.LogMessage(this.context, -1, 1, "Error: " + code, description);
        }
        
        public void OnHeaders(int index, int count, bool[] values) {
        }
        
        public void OnStatusText(String name, String value) {
        }
        
        public void OnMessage(int level, String message, String title) {
            S3RequestConfigurator.LogMessage(this.context, -1, 2, title, message);
        }
        
        public void OnDebug(String name, String value) {
        }
        
        public void SetObjectOutput(String bucket, String key, String lastModified, long size, String eTag, String ownerId, String ownerName, String uploadId, String versionId, bool latest, 
                bool deleted) {
        }
        
        public void OnObjectInfo(int index, String name, String value, long size, String tag, String id, String owner) {
        }
        
        public void OnPrefix(String bucket, String prefix) {
        }
        
        public void OnProgressBytes(int direction, long bytesTransferred, long totalBytes, int percent) {
        }
        
        public void OnLogMessage(String message) {
        }
        
        /// <summary>
        /// A direction of 0 is labelled S3 Request and any other value S3 Response.
        /// </summary>
        public void OnProgress(int direction) {
            S3RequestConfigurator.LogMessage(this.context, direction, 1, (direction == 0) ? "S3 Request" : "S3 Response", "Listing buckets.");
        }
        
        public void OnDataChunk(int direction, long offset, int length, byte[] data) {
            // Raw bytes are logged at level 3 with the same direction labels as OnProgress.
            S3RequestConfigurator.LogBytes(this.context, direction, 3, (direction == 0) ? "S3 Request" : "S3 Response", data);
        }
    }
}
