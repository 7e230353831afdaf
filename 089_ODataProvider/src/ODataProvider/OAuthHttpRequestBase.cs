using System;
using System.Text;
using EvdeFen;
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class OAuthHttpRequestBase : CommandBase, IOperationListener, IResponseSink, SessionSettings {
        public void SendRequest(IStreamContext context, string postData, string requestType, string url, IOrderVisitor visitor, bool parseResponse, bool encodingSensitivePostData) {
            RequestConfig config = new RequestConfig(context.pe(), HashUtil.WJ(context));
            config.SetEncodingSensitivePostData(encodingSensitivePostData);
            config.SetContentType("application/json");
            config.SetUrl(url);
            this.transport = new MetadataRequest(config);
            this.transport.C(postData);
            this.transport.f((SessionSettings) this);
            if (parseResponse) {
                this.feedReader = new FeedReaderBase(context);
                this.feedReader.j(true);
                this.feedReader.y(FeedReaderBase.J);
                this.feedReader.K(false);
                this.feedReader.Nc(false);
                if (visitor != null) {
                    this.feedReader.NN(visitor);
                }
                this.feedReader.y(new ArgumentList(), "/json", true);
            }
            try {
                this.transport.N(requestType);
            }
            finally {
                this.transport.d();
            }
            if (this.feedReader != null) {
                this.feedReader.N();
            }
            if (this.pendingError != null) {
                throw new HttpRequestException(this.pendingError.Message, this.pendingError);
            }
        }

        public void Execute(IStreamContext context) {
            this.SendRequest(context, context.pp("postdata"), context.pp("requesttype"), context.pp("url"), null, true, false);
        }

        public void OnMessage(int code, string message) {
        }

        public void OnHeaderField(string name, int index, string value) {
        }

        public void OnRedirect(int code, string location) {
        }

        public void OnStatusCode(int status) {
        }

        public void OnWarning(int code, string message) {
        }

        public void OnMetadata(string name, string value) {
        }

        public void OnDetail(int code, string name, string value) {
        }

        public void OnFlagSet(string name, bool[] flags) {
        }

        public void OnFormField(string name, string value, string fileName, string contentType, string encoding, bool isFile) {
        }

        public void OnFileChunk(byte[] data, string name, string fileName, string contentType, bool[] flags) {
        }

        public void OnTextChunk(string text) {
        }

        public void OnProgress(int percent) {
        }

        public void OnRecordUpdate(string name, int index, string value) {
        }

        public void OnResponseData(int kind, long offset, int length, byte[] data) {
            if (this.feedReader != null && this.pendingError == null) {
                if (kind == 1 && this.transport.y() == 200) {
                    try {
                        this.responseBuffer.i(data);
                        this.feedReader.N(this.responseBuffer.ze());
                    }
                    catch (ConnectorException ex) {
                        this.pendingError = ex;
                    }
                }
            }
        }

        public void OnConnectionSettings(DataRow2 settings) {
        }

        public string GetResultText() {
            return "";
        }
        protected internal ValueList responseBuffer = new ValueList();
        protected internal MetadataRequest transport;
        private FeedReaderBase feedReader;
        private Exception pendingError;
    }

    internal class CookieLoginRequest : OAuthHttpRequestBase, CommandBase {
        public void Execute(IStreamContext context) {
            string url = context.pp("url");
            if ((url != null) && !url.EndsWith("/")) {
                url +="/";
            }

            url+="Login";

            SendRequest(context, "{" + StringUtil.rd("\"CompanyDB\": \"{0}\", \"UserName\": \"{1}\", \"Password\": \"{2}\"", new string[] {
                    context.pp("companydb"),
                    context.pp("user"),
                    context.pp("password")
                }) + "}", "POST", url, null, false, true);
            SqlStringBuilder cookies = new SqlStringBuilder();
            ArgumentList received = this.transport.f();
            KeyEnumerator keys = received.m();
            while (keys.OUI()) {
                string name = (string) keys.OUL();
                cookies.OGI((cookies.W() > 0) ? "\r\n" : "").OGI(name + "=" + received.B(name));
            }
            context.hz("cookies", cookies.ToString());
            context.pY();
        }

        public string GetResultText() {
            return "";
        }
    }

    internal class LogoutRequest : OAuthHttpRequestBase, CommandBase {
        public void Execute(IStreamContext context) {
            string url = context.pp("url");
            if ((url != null) && !url.EndsWith("/")) {
                url +="/";
            }

            url+="Logout";

            this.SendRequest(context, "", "POST", url, null, false, false);
        }

        public string GetResultText() {
            return "";
        }
    }
}
