/*
 * Implements IStorage over one shared AzureBlobClient. Each path is split into a container, taken
 * as the first segment by PathResolver, and a blob name, and each operation passes the container
 * to the client before its calls. Downloads go out in inclusive ranges of at most RangeSize bytes,
 * with offset and lastByte kept between calls so a download to the same output object continues;
 * ResetRange clears them when the output changes or on Close. Listings page through blobs and
 * prefixes into a FilteredNodeList, and uploads use a fresh client when ChunkSize is -1 and
 * BlobChunkUploader otherwise.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;
    using System.Linq;
    
    internal partial class AzureBlobStorageProvider : StorageBase, IStorage {
        
        private readonly AzureBlobClient client;
        
        private readonly ConnectionContext context;
        
        /// <summary>
        /// Given to the client through SetHandler before downloads; it is also released in
        /// ReleaseListener and asked for captured headers in Close.
        /// </summary>
        private readonly HttpResponseHandler handler;
        
        /// <summary>
        /// Index of the last byte to request; zero means the size has not yet been fetched for the
        /// current output.
        /// </summary>
        private long lastByte;
        
        /// <summary>
        /// Next byte to request; it advances one range at a time and is reset by ResetRange.
        /// </summary>
        private long offset;
        
        /// <summary>
        /// The output stream, or the cache when there is none, that offset and lastByte belong to.
        /// </summary>
        private object currentOutput;
        
        public AzureBlobStorageProvider(ConnectionContext context, HttpResponseHandler handler) {
            this.context = context;
            this.handler = handler;
            this.client = new AzureBlobClient(context);
            // Recorded now, so the first ResetRange keeps the zeroed range state unless the
            // context output has changed by then.
            this.currentOutput = context.GetOutputStream();
            if (this.currentOutput == null) {
                this.currentOutput = context.GetCache();
            }
        }

        /// <summary>
        /// Resumable ranged download: after ResetRange, the size is fetched only when lastByte is
        /// zero, and ranges are requested until offset passes lastByte.
        /// </summary>
        public void DownloadFile(StorageItem item) {
            this.ResetRange(false);
            string path = item.l();
            string container = PathResolver.GetFirstSegment(path, this.context.GetConnection());
            if (StringUtil2.Tk(container) == true) {
                throw new TimeParseException("Could not find Blob container!");
            }
            // The blob name is the part of the path after the container, passed through uB with
            // '/'; a path naming only a container fails this check before any request.
            string blobName = StringUtil2.uB(StringHelper.S(path, container.Length), '/');
            if (StringUtil2.Tk(blobName) == true) {
                throw new TimeParseException("Could not find Blob path!");
            }
            this.handler.N(false);
            this.client.u(container);
            this.client.SetHandler(this.handler);
            if (this.lastByte == 0) {
                this.client.ly(blobName);
                // lastByte is H(0) minus one, read after ly is called for the blob; if H(0) gives
                // 2500000000, lastByte is 2499999999.
                this.lastByte = ((this.client.H(0) - 1));
            }
            try {
                while (this.offset <= this.lastByte) {
                    long start = this.offset;
                    // Each range is inclusive and capped at RangeSize. With lastByte 2499999999
                    // the requests are 0-1048575999, 1048576000-2097151999 and
                    // 2097152000-2499999999.
                    long end = System.Math.Min((this.offset + AzureBlobStorageProvider.RangeSize - 1), this.lastByte);
                    this.client.lS(string.Concat(start, "-", end));
                    this.client.lr(blobName);
                    this.offset = (end + 1);
                }
            }
            catch (System.Exception) {
                // On failure, offset moves forward by the number handler.GetHeaders() returns and
                // the exception is rethrown. Because offset and lastByte survive while the output
                // stays the same, the next DownloadFile starts from that point.
                this.offset = (this.offset + this.handler.GetHeaders());
                throw;
            }
            // Reached only after every range request has returned.
            this.handler.GetCapturedHeaders();
        }

        /// <summary>
        /// Lists the children of a folder path. A slash is appended to non-empty paths, the text
        /// after the container becomes the prefix, and "/" is passed to a. Each page adds blobs as
        /// items flagged true and prefixes as items flagged false, and pages repeat while H()
        /// returns a value Tk does not flag.
        /// </summary>
        public FilteredNodeList GetItemInfo(StorageItem item) {
            string path = item.l();
            if (((path.Length > 0) && (path.EndsWith("/") == false))) {
                path = (path + "/");
            }
            string container = PathResolver.GetFirstSegment(path, this.context.GetConnection());
            if (StringUtil2.Tk(container) == true) {
                throw new TimeParseException("Could not find Blob container!");
            }
            string prefix = StringUtil2.uB(StringHelper.S(path, container.Length), '/');
            this.client.u(container);
            this.client.ll(prefix);
            this.client.a("/");
            // StorePrefixList is switched on only for this listing and switched off again in the
            // finally block, even when a page request throws.
            this.client.dd("StorePrefixList=true");
            FilteredNodeList items = UriParser.BuildFileFilter(this.context);
            try {
                do {
                    this.client.i();
                    int blobCount = this.client.g();
                    int prefixCount = StringUtil2.kW(this.client.dd("PrefixCount"), 0);
                    // A page with exactly one blob, no prefixes and a blob name equal to the
                    // prefix, with or without its trailing slash, means the path names one blob
                    // rather than a folder. The loop then stops and the items collected so far are
                    // returned.
                    if ((((blobCount == 1) && (prefixCount == 0)) && ((prefix != null) && ((this.client.o(0).Equals(prefix) == true) || ((this.client.o(0) + "/").Equals(prefix) == true))))) {
                        break;
                    }
                    for (int l = 0; (l < blobCount); l++) {
                        // Names are made relative by cutting off the prefix length; a blob named
                        // exactly like the prefix gives an empty name and is skipped.
                        string name = ((prefix == null) ? this.client.o(l) : this.client.o(l).Substring(prefix.Length));
                        if ((StringUtil2.Tk(name) == false)) {
                            // Creation and modification times are -1 when the client returns an
                            // empty value at that index; otherwise DateParser.F parses them.
                            long created = ((StringUtil2.Tk(this.client.P(l)) == true) ? -1L : DateParser.F(this.client.P(l)).Ey());
                            long modified = ((StringUtil2.Tk(this.client.E(l)) == true) ? -1L : DateParser.F(this.client.E(l)).Ey());
                            items.Add(new StorageItem(this.context.GetConnectionType(), container + "/" + this.client.o(l), name, true, created, modified));
                        }
                    }
                    for (int s = 0; (s < prefixCount); s++) {
                        // Prefixes are read back by name as Prefix[0], Prefix[1] and so on, up to
                        // PrefixCount.
                        string prefixPath = this.client.dd(string.Concat("Prefix[", s, "]"));
                        string prefixName = ((prefix == null) ? prefixPath : StringHelper.S(prefixPath, prefix.Length));
                        if ((StringUtil2.Tk(prefixName) == false)) {
                            items.Add(new StorageItem(this.context.GetConnectionType(), container + "/" + prefixPath, prefixName, false));
                        }
                    }
                }
                while ((StringUtil2.Tk(this.client.H()) == false));
            }
            finally {
                this.client.dd("StorePrefixList=false");
            }
            return items;
        }
        
        public void ReleaseListener() {
            if (this.handler != null) {
                this.handler.j();
            }
            this.client.S();
        }
        
        /// <summary>
        /// Calls S and then g on the blob name under its container and returns true. Any exception
        /// from these calls is logged and turned into false.
        /// </summary>
        public bool Relocate(StorageItem item) {
            string path = item.l();
            string container = PathResolver.GetFirstSegment(path, this.context.GetConnection());
            string blobName = StringUtil2.ud(StringHelper.S(path, container.Length), "/");
            try {
                this.client.u(container);
                this.client.S(blobName, 0, "", 15);
                this.client.g(blobName, 0);
            }
            catch (System.Exception ex) {
                UriParser.LogError(this.context.GetLogger(), ex);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Copies one blob: source and target are each split into a container and a blob name, the
        /// source container goes to u, and the target blob and container go together to S.
        /// </summary>
        public void Copy(StorageItem source, StorageItem target) {
            string sourcePath = source.l();
            string sourceContainer = PathResolver.GetFirstSegment(sourcePath, this.context.GetConnection());
            string sourceBlob = StringUtil2.uB(StringHelper.S(sourcePath, sourceContainer.Length), '/');
            string targetContainer = PathResolver.GetFirstSegment(target.l(), this.context.GetConnection());
            string targetBlob = StringUtil2.uB(StringHelper.S(target.l(), targetContainer.Length), '/');
            this.client.u(sourceContainer);
            this.client.a("/");
            this.client.S(sourceBlob, targetBlob, targetContainer);
        }
        
        /// <summary>
        /// Always throws for this storage.
        /// </summary>
        public void MoveItem(StorageItem source, StorageItem target) {
            throw new TimeParseException("The \'MOVE\' operation is not supported for this storage.");
        }
        
        public void UploadStream(StorageItem item, BinaryValue stream) {
            string path = item.l();
            string container = PathResolver.GetFirstSegment(path, this.context.GetConnection());
            string blobName = StringUtil2.uB(StringHelper.S(path, container.Length), '/');
            // ChunkSize comes from the attribute, then the connection property, then 64. Only -1
            // selects a single upload through a separate client; any other value goes to
            // BlobChunkUploader, which multiplies it by 1024 * 1024.
            if (StringUtil2.kW(this.context.GetAttribute("ChunkSize"), StringUtil2.kW(this.context.GetConnectionProperty("ChunkSize"), 64)) == -1) {
                AzureBlobClient uploader = new AzureBlobClient(this.context);
                uploader.u(container);
                uploader.lw(true);
                uploader.lD(new System.IO.BufferedStream(((System.IO.Stream)(stream))));
                uploader.g(blobName, 0, 0L);
                return;
            }
            new BlobChunkUploader(this.context).UploadInChunks(container, blobName, stream);
        }
        
        /// <summary>
        /// Forces ResetRange so a later download starts from byte 0, asks the handler for captured
        /// headers, then disposes the shared client.
        /// </summary>
        public void Close() {
            this.ResetRange(true);
            if (this.handler != null) {
                this.handler.GetCapturedHeaders();
            }
            this.client.Dispose();
        }
        
        /// <summary>
        /// Clears the range state when forced, or when the context's current output (the stream, or
        /// else the cache) is a different object from the one recorded. The comparison is by
        /// reference, so a new stream object restarts at byte 0.
        /// </summary>
        private void ResetRange(bool force) {
            object output = this.context.GetOutputStream();
            if (output == null) {
                output = this.context.GetCache();
            }
            if ((force || (this.currentOutput != output))) {
                this.offset = 0;
                this.lastByte = 0;
                this.currentOutput = output;
            }
        }
        
        public static ConnectionType[] GetSupportedTypes() {
            return new ConnectionType[] {
                    ConnectionType.AzureBlob};
        }
        
        /// <summary>
        /// Largest byte count per range request, 1048576000, which is 1000 times 1048576.
        /// </summary>
        private static long RangeSize = 1048576000L;
    }
}
