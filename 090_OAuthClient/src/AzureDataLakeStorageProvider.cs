/*
 * Implements IStorage with HTTP requests built from the context's ADLGen2Domain, ADLGen2FileSystem
 * and ADLGen2Account settings, sent through one DataLakeRequest that keeps the last response.
 * Every item path is first combined with pathPrefix, which is non-empty only for OneLake
 * connections. Downloads stream into the handler, listings go to AdlsDirectoryLister, deletes loop
 * on continuation headers, uploads go to DataLakeUploader, and copy and move always throw.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;
    
    internal partial class AzureDataLakeStorageProvider : StorageBase, IStorage {
        
        private readonly ConnectionContext context;
        
        private readonly HttpResponseHandler handler;
        
        private readonly DataLakeRequest request;
        
        /// <summary>
        /// The last piece GetPathPrefix extracts from the context URI for OneLake connections, and
        /// empty for every other type.
        /// </summary>
        private readonly string pathPrefix;
        
        public AzureDataLakeStorageProvider(ConnectionContext context, HttpResponseHandler handler) {
            this.context = context;
            if (this.context != null) {
                // Registers the JSON paths of the error message and error code with the context
                // item through EB. This is skipped when the context is null, and GetPathPrefix
                // also returns empty in that case.
                StringUtil2.EB(this.context.GetItem(), new string[] {
                            "/json/error/message"}, new string[] {
                            "/json/error/code"});
            }
            this.handler = handler;
            this.request = new DataLakeRequest();
            this.pathPrefix = this.GetPathPrefix(context);
        }
        
        public void DownloadFile(StorageItem item) {
            string path = PathResolver.CombinePath(this.pathPrefix, item.l());
            string filePath = AdlsUrlHelper.BuildPath(this.context.GetUriSetting("ADLGen2FileSystem"), path, false);
            string url = (this.context.GetUriSetting("ADLGen2Domain") + filePath);
            // A GET on the domain plus the built file path, with the handler acting as the
            // response callback.
            this.request.Send(this.context.GetConnection(), this.context.GetItem(), ((IResponseCallback)(this.handler)), url, this.context.GetUriSetting("ADLGen2Account"), "GET", null);
        }

        public FilteredNodeList GetItemInfo(StorageItem item) {
            string path = PathResolver.CombinePath(this.pathPrefix, item.l());
            AdlsDirectoryLister lister = new AdlsDirectoryLister(this.request, this.context, this.pathPrefix);
            return lister.ListDirectory(path);
        }
        
        public void ReleaseListener() {
            if (this.handler != null) {
                this.handler.j();
            }
            this.request.Flush();
        }
        
        /// <summary>
        /// Deletes the path recursively. DELETE is sent again with each x-ms-continuation header
        /// value until a response has none; the method returns true after the last round and false,
        /// after logging, on any exception.
        /// </summary>
        public bool Relocate(StorageItem item) {
            try {
                string continuation = null;
                string path = PathResolver.CombinePath(this.pathPrefix, item.l());
                // A trailing slash is stripped so folder and file paths build the same URL.
                if (path.EndsWith("/") == true) {
                    path = StringHelper.S(path, 0, (path.Length - 1));
                }
                do {
                    string filePath = AdlsUrlHelper.BuildPath(this.context.GetUriSetting("ADLGen2FileSystem"), path, false);
                    string url = ((this.context.GetUriSetting("ADLGen2Domain") + filePath) + "?recursive=true");
                    // Timeout is appended to the query only when the attribute passes the Tk
                    // check.
                    if (StringUtil2.Tk(this.context.GetAttribute("Timeout")) == false) {
                        url = (url + ("&timeout=" + this.context.GetAttribute("Timeout")));
                    }
                    if (continuation != null) {
                        url = (url + ("&continuation=" + continuation));
                    }
                    this.request.Send(this.context.GetConnection(), this.context.GetItem(), url, this.context.GetUriSetting("ADLGen2Account"), "DELETE", null);
                    // Cleared before the headers are read, so a response without the header ends
                    // the loop.
                    continuation = null;
                    HeaderCollection headers = this.request.GetHeaders();
                    if (((headers != null) && headers.ContainsKey(((object)("x-ms-continuation"))))) {
                        continuation = ((string)(headers.k("x-ms-continuation")));
                    }
                }
                while ((continuation != null));
                return true;
            }
            catch (System.Exception ex) {
                UriParser.LogError(this.context.GetLogger(), ex);
                return false;
            }
        }
        
        public void Copy(StorageItem source, StorageItem target) {
            throw new TimeParseException("The \'COPY\' operation is not supported for this storage.");
        }
        
        public void MoveItem(StorageItem source, StorageItem target) {
            throw new TimeParseException("The \'MOVE\' operation is not supported for this storage.");
        }
        
        public void UploadStream(StorageItem item, BinaryValue stream) {
            string path = PathResolver.CombinePath(this.pathPrefix, item.l());
            new DataLakeUploader(this.context).Upload(path, stream);
        }
        
        /// <summary>
        /// Closing the request acts only if a request was ever sent.
        /// </summary>
        public void Close() {
            if (this.handler != null) {
                this.handler.GetCapturedHeaders();
            }
            this.request.Close();
        }

        public static ConnectionType[] GetSupportedTypes() {
            return new ConnectionType[] {
                    ConnectionType.AzureDataLakeGen2,
                    ConnectionType.AzureDataLakeGen2Ssl,
                    ConnectionType.OneLake};
        }
        
        /// <summary>
        /// For OneLake only: up to two leading segments of the context URI are passed with "/" to
        /// StringUtil2.i, and the last element of the result is returned, or empty when the array
        /// is empty.
        /// </summary>
        private string GetPathPrefix(ConnectionContext context) {
            if (((context == null) || (context.GetConnectionType() != ConnectionType.OneLake))) {
                return "";
            }
            string[] segments = StringUtil2.i(PathResolver.GetLeadingSegments(context.GetUri(), null, 2), true, "/", true);
            if ((segments.Length == 0)) {
                return "";
            }
            return segments[(segments.Length - 1)];
        }
    }
}
