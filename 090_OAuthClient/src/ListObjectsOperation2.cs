/*
 * Lists objects in an S3 bucket and pushes one item for each object that passes the size, folder
 * and mask filters. Exec configures a ConnectionBase that reports each object back through
 * SetObjectOutput, sets the bucket, an optional prefix and a MaxObjects setting, and then calls
 * client.hj in a loop. With no MaxObject limit, the loop repeats while StringUtil2.Tk reports
 * false for client.W. Before each repeat, authentication is applied again from a copy of the input
 * item. Folder and FileMask are kept in fields so the callback can filter keys, and the logging
 * callbacks forward to S3RequestConfigurator.
 */
namespace OAuthClient {
    using System;
    using System.Security.Cryptography.X509Certificates;
    using MelmeTro;
    
    internal partial class ListObjectsOperation2 : S3OperationBase, MelmeTro.MIRORELOperation, IHttpCallbacks, IDriverLogSink {
        /// <summary>
        /// Used only in the pushed item text; the client receives the bucket through o.
        /// </summary>
        private string bucketName;
        /// <summary>
        /// Set in Exec to the Folder input, with one leading slash removed and a trailing slash
        /// ensured when StringUtil2.Tk reports false for it.
        /// </summary>
        private string folder;
        private MelmeTro.MIRORELContext context;
        public string Info() {
            return "";
        }
        /// <summary>
        /// Pattern from the FileMask input, matched by GlobMatcher.IsMatch against the whole key,
        /// folder part included.
        /// </summary>
        private string fileMask;
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            this.context = mirorelContext;
            // Filled from the input item on the first repeat only, and then reused for every later
            // authentication call.
            MelmeTro.MIRORELItem trigger = mirorelContext.CreateItem();
            bool isFirst = false;
            ConnectionBase client = new ConnectionBase((IHttpCallbacks)this);
            if (StringUtil2.V()) {
                StringUtil2.Eh(mirorelContext, null);
                client.dd("UsePlatformHTTPClient=true");
            }
            try {
                ConfigureClient(mirorelContext, client);
            }
            catch (Exception e) {
                throw new MIRORELException("S3ListObjects", StringUtil2.wZ(e));
            }
            client.N((IDriverLogSink)this);
            this.bucketName = mirorelContext.GetInput("Bucket");
            this.folder = mirorelContext.GetInput("Folder");
            // Example: Folder /reports becomes reports/, and reports/ stays as it is; keys are
            // then tested against it with StartsWith.
            if (!StringUtil2.Tk(this.folder)) {
                if (this.folder.StartsWith("/")) {
                    this.folder = StringHelper.S(this.folder, 1);
                }
                if (!this.folder.EndsWith("/")) {
                    this.folder += "/";
                }
            }
            // An ObjectPrefix goes to client.k. Without one, client.k receives an empty string
            // unless StringUtil2.kd reports true for the PushPrefix input with false as its second
            // argument.
            string prefix = mirorelContext.GetInput("ObjectPrefix");
            if (!(StringUtil2.Tk(prefix))) {
                client.k(prefix);
            } else {
                if (!(StringUtil2.kd(mirorelContext.GetInput("PushPrefix"), false))) {
                    client.k("");
                }
            }
            bool unlimited = false;
            int max;
            // A missing MaxObject gives -1, and any negative value marks the listing unlimited.
            // The number is sent as MaxObjects in every case, so MaxObject 100 gives
            // MaxObjects=100 and a single pass.
            if (StringUtil2.Tk(mirorelContext.GetInput("MaxObject"))) {
                max = -1;
            } else {
                max = MelmeTro.MIRORELUtils.GetAsInt(mirorelContext.GetInput("MaxObject"));
            }
            if (max < 0) {
                unlimited = true;
            }
            client.dd("MaxObjects=" + max.ToString());
            this.fileMask = mirorelContext.GetInput("FileMask");
            client.o(this.bucketName);
            S3RequestConfigurator.Configure(mirorelContext, client);
            // With a limit the body runs exactly once. Otherwise it repeats until StringUtil2.Tk
            // reports true for client.W, applying authentication to the connection again before
            // each repeat.
            do {
                client.hj();
                if (unlimited && !(StringUtil2.Tk(client.W()))) {
                    if (!(isFirst)) {
                        trigger.CopyFrom(mirorelContext.GetInputItem());
                        isFirst = true;
                    }
                    // The connection is the context object named connection, cast to IConnection.
                    AwsCredentialResolver.ConfigureAuthentication(trigger, ((IConnection)(mirorelContext.GetObject("connection"))));
                }
            } while (unlimited && !(StringUtil2.Tk(client.W())));
        }
        
        public void SetBucketOutput(string bucket, string created, string ownerId, string ownerName) {
        }
        
        public void OnPhase(int phase) {
        }
        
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
        
        public void SetObjectOutput(String bucket, String key, string dtServer, long size, String eTag, String ownerId, String 
                ownerName, String uploadId, String versionId, bool latest, bool deleted) {
            // Objects with size 0 or less produce no outputs or items, so zero-byte objects are
            // not listed.
            if (size > 0) {
                try {
                    context.SetOutput("ownerid", ownerId);
                    context.SetOutput("ownername", ownerName);
                    context.SetOutput("object", key);
                    context.SetOutput("bucket", bucket);
                    context.SetOutput("lastmod", dtServer);
                    // Outputs are set before the folder and mask filters run, so they can hold an
                    // object that was not pushed.
                    context.SetOutput("isDeleted", StringUtil2.Tc(deleted));
                    context.SetOutput("isLatest", StringUtil2.Tc(latest));
                    context.SetOutput("etag", eTag);
                    context.SetOutput("size", StringUtil2.Tj(size));
                    context.SetOutput("uploadId", uploadId);
                    context.SetOutput("versionId", versionId);
                    // Without a folder every key is considered; with one, only keys that start
                    // with it are. A FileMask then requires a glob match and a key not ending in
                    // /, while with no mask the key is pushed as it is.
                    if (StringUtil2.Tk(this.folder)) {
                        if (StringUtil2.Tk(this.fileMask)) {
                            context.PushItem(key, "Object " + key + " in bucket " + this.bucketName);
                        }
                        else {
                            if (GlobMatcher.IsMatch(key, this.fileMask) && !key.EndsWith("/")) {
                                context.PushItem(key, "Object " + key + " in bucket " + this.bucketName);
                            }
                        }
                    }
                    else {
                        if (key.StartsWith(this.folder)) {
                            if (StringUtil2.Tk(this.fileMask)) {
                                context.PushItem(key, "Object " + key + " in bucket " + this.bucketName);
                            }
                            else {
                                if (GlobMatcher.IsMatch(key, this.fileMask) && !key.EndsWith("/")) {
                                    context.PushItem(key, "Object " + key + " in bucket " + this.bucketName);
                                }
                            }
                        }
                    }
                }
                catch (MIRORELException) {
                    // Ignore if the engine chooses not to consume the item
                }
            }
        }
        
        public void OnObjectInfo(int index, String name, String value, long size, String tag, String id, String owner) {
        }
        
        public void OnPrefix(String bucket, String prefix) {
        }
        
        public void OnProgressBytes(int direction, long bytesTransferred, long totalBytes, int percent) {
        }
        
        public void OnLogMessage(String message) {
        }
        
        public void OnProgress(int direction) {
            // Progress is labelled S3 Request for direction 0 and S3 Response otherwise, as in the
            // bucket listing.
            S3RequestConfigurator.LogMessage(this.context, direction, 1, (direction == 0) ? "S3 Request" : "S3 Response", "Listing objects.");
        }
        
        public void OnDataChunk(int direction, long offset, int length, byte[] data) {
            S3RequestConfigurator.LogBytes(this.context, direction, 3, (direction == 0) ? "S3 Request" : "S3 Response", data);
        }
    }
}
