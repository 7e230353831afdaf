/*
 * Sends one HTTP request at a time through an HttpRequestProcessor built by
 * AzureStorageRequest.CreateRequest. The latest processor is kept, so GetHeaders, Flush and Close
 * act on the last request sent. Each send passes its processor to Y in a finally block, and the
 * next send replaces it.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    
    internal sealed class DataLakeRequest {
        
        private HttpRequestProcessor processor;
        
        /// <summary>
        /// Bodyless variant that returns the string result.
        /// </summary>
        public string Send(IDataConnection connection, MIRORELItem item, string url, string account, string method, HeaderCollection headers) {
            return this.RequestWithBody(connection, item, url, account, method, headers, null);
        }
        
        public string RequestWithBody(IDataConnection connection, MIRORELItem item, string url, string account, string method, HeaderCollection headers, byte[] body) {
            // The body length is passed to CreateRequest, or -1 when there is no body.
            HttpRequestSettings settings = AzureStorageRequest.CreateRequest(connection, item, url, account, method, headers, (body != null ? body.Length : -1));
            this.processor = new HttpRequestProcessor(settings);
            if (body != null) {
                this.processor.q(body);
            }
            try {
                return new EventAdapter().c(this.processor, method);
            }
            finally {
                // Y runs even when the request throws, and the processor stays stored for
                // GetHeaders.
                this.processor.Y();
            }
        }
        
        /// <summary>
        /// Streaming variant: the callback is cast to IOutputStream and given to the processor
        /// through B, so a callback without that interface throws InvalidCastException before the
        /// request is sent.
        /// </summary>
        public void Send(IDataConnection connection, MIRORELItem item, IResponseCallback callback, string url, string account, string method, HeaderCollection headers) {
            HttpRequestSettings settings = AzureStorageRequest.CreateRequest(connection, item, url, account, method, headers, -1);
            this.processor = new HttpRequestProcessor(settings);
            this.processor.B(((IOutputStream)(callback)));
            try {
                this.processor.V(method);
            }
            finally {
                this.processor.Y();
            }
        }
        
        /// <summary>
        /// Headers of the most recent request, or null if nothing has been sent yet.
        /// </summary>
        public HeaderCollection GetHeaders() {
            if (this.processor != null) {
                return this.processor.i();
            }
            return null;
        }
        
        public void Close() {
            if (this.processor != null) {
                this.processor.Y();
            }
        }
        
        public void Flush() {
            if (this.processor != null) {
                this.processor.j();
            }
        }
    }
}
