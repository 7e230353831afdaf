/*
 * Implements IStorage for WebHdfs connections, with only reads supported. DownloadFile builds an
 * Open operation URL from the context, the base URL and the item path, and streams a GET into the
 * handler. GetItemInfo hands listing to GoogleDriveFileLister with the same base URL. Relocate,
 * Copy, MoveItem and UploadStream always throw, and ReleaseListener and Close touch only the
 * handler.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    
    internal sealed partial class HttpStorageProvider : StorageBase, IStorage {
        
        private readonly ConnectionContext context;
        
        private readonly HttpResponseHandler handler;
        
        /// <summary>
        /// Read once from the baseUrl URI setting and used for both downloads and listings.
        /// </summary>
        private readonly string baseUrl;
        
        internal HttpStorageProvider(ConnectionContext context, HttpResponseHandler handler) {
            this.context = context;
            // Registers the JSON paths of the RemoteException message and exception with the
            // context item through EB; the context must not be null here.
            StringUtil2.EB(this.context.GetItem(), new string[] {
                        "/json/RemoteException/message"}, new string[] {
                        "/json/RemoteException/exception"});
            this.baseUrl = context.GetUriSetting("baseUrl");
            this.handler = handler;
        }
        
        public static ConnectionType[] GetSupportedTypes() {
            return new ConnectionType[] {
                    ConnectionType.WebHdfs,
                    ConnectionType.WebHdfsSsl};
        }
        
        public void DownloadFile(StorageItem item) {
            OperationParameters parameters = new OperationParameters();
            // Parameters are loaded for the Open operation before the base URL and path are set,
            // and BuildUrl then produces the request URL.
            parameters.LoadFrom(this.context.GetContext(), OperationNames.OperationKind.Open);
            parameters.SetBaseUrl(this.baseUrl);
            parameters.SetPath(item.l());
            parameters.AddParameters(new string[0], new string[0]);
            HttpRequestSettings settings = new HttpRequestSettings(this.context.GetItem(), ProviderUtilities.GetLogger(this.context.GetContext()));
            settings.SetUrl(parameters.BuildUrl());
            settings.SetContentType(null);
            // The content type is cleared, and the transfer limit is 10000000 bytes, the same
            // value AzureBlobClient sends as TransferredDataLimit.
            settings.SetTransferDataLimitBytes(10000000);
            HttpRequestProcessor processor = new HttpRequestProcessor(settings);
            // The handler is cast to IOutputStream, so it must implement that interface; Y runs on
            // the processor even when the GET throws.
            processor.B(((IOutputStream)(this.handler)));
            try {
                processor.V("GET");
            }
            finally {
                processor.Y();
            }
        }

        public FilteredNodeList GetItemInfo(StorageItem item) {
            GoogleDriveFileLister lister = new GoogleDriveFileLister();
            return lister.ListDirectory(this.context, item.l(), this.baseUrl);
        }
        
        /// <summary>
        /// Only the handler is released, because this provider keeps no request object.
        /// </summary>
        public void ReleaseListener() {
            if (this.handler != null) {
                this.handler.j();
            }
        }
        
        public bool Relocate(StorageItem item) {
            throw new TimeParseException("The \'MOVE\' operation is not supported for this storage.");
        }
        
        public void Copy(StorageItem source, StorageItem target) {
            throw new TimeParseException("The \'COPY\' operation is not supported for this storage.");
        }
        
        public void MoveItem(StorageItem source, StorageItem target) {
            throw new TimeParseException("The \'MOVE\' operation is not supported for this storage.");
        }
        
        public void UploadStream(StorageItem item, BinaryValue stream) {
            throw new TimeParseException("The \'UPLOAD\' operation is not supported for this storage.");
        }
        
        public void Close() {
            if (this.handler != null) {
                this.handler.GetCapturedHeaders();
            }
        }
    }
}
