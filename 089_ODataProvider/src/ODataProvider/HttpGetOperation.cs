/*
 * Performs an HTTP GET built from the context's inputs and passes the response to context.hz under
 * fixed keys. Execute runs HttpOps.ValidateRequest before calling zk; ExecuteCore builds settings
 * and a RequestConfig through HttpOps, may add an Authorization header, sends the request with
 * HttpClient, and then hands status, body, certificate fields, cookies and headers to the context.
 * The cookies and headers fields carry the lists read back from the request between the send and
 * the HttpOps output helpers.
 */
using System;
namespace ODataProvider
{
    internal class HttpGetOperation : HttpOperationBase, CommandBase
    {
        public string GetDescription() {
            // The description is assembled from HttpOps.CommonSchema, InputSchema and
            // OAuthInputSchema, followed by the GET-specific inputs, so edits to those shared
            // strings show up here too.
            return "<mirorel:info desc='Get a document from the Web using the HTTP get method.'>" + HttpOps.CommonSchema + HttpOps.InputSchema + HttpOps.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The URL to retrieve. It is required. Default is empty'/><input name=ifmodifiedsince     desc='The if-modified-since date and time to use as a filter for the results retrieved (for example: Sat, 25 Feb 2006 04:11:47 GMT)' /><input name=localfile           desc='If specified, the results of the get will be written to this file' /></mirorel:info>";
        }
        public void Execute(IStreamContext context) {
            // Validation runs before zk is reached, so an enumerated input outside its allowed
            // words throws HttpRequestException first.
            HttpOps.ValidateRequest(context);
            this.zk(context);
        }
        protected override void ExecuteCore(IStreamContext context) {
            if (StringUtil.f()) {
                StringUtil.IT(context, new string[] {"localfile"});
            }
            htw = context;
            DataRow2 settings = HttpOps.CreateSettings(context);
            // This must run before CreateRequestContext: when followredirects is NOTHROW it
            // rewrites the setting to false, so the RequestConfig built from these settings sees
            // false. The returned flag is kept for the catch below.
            bool noThrowRedirects = HttpOps.DisableThrowingRedirects(settings);
            RequestConfig config = HttpOps.CreateRequestContext(context, settings);
            bool base64Encode = StringUtil.Tx(context.pp("Base64EncodeResponse"), false);
            string version = context.pp("version");
            string localFile;
            MetadataRequest request;
            HttpClient client;
            string content;
            // Only the exact strings 1.0 and 2.0 add an Authorization header. Equals is
            // case-sensitive, and Disabled, which ValidateRequest also accepts, sends none.
            if (!StringUtil.Nm(version)) {
                if (version.Equals("1.0") || version.Equals("2.0")) {
                    OAuthSettings oauth = OAuthSettings.FromSettings(context);
                    config.AddHeader("Authorization", AuthHelper.y(oauth, "GET", config.GetUrl()));
                }
            }
            localFile = context.pp("localfile");
            if (!StringUtil.Nm(localFile)) {
                config.SetLocalFile(context.pz(localFile));
            }
            request = new MetadataRequest(config);
            client = new HttpClient();
            try {
                client.W(request, "GET");
            } catch (ConnectorException) {
                // The exception is swallowed only when noThrowRedirects is true and
                // IsRedirectStatus holds, for example NOTHROW with status 302. With status 404, or
                // with followredirects TRUE, it is rethrown.
                if (!(!noThrowRedirects? false : HttpOps.IsRedirectStatus(request))) {
                    throw;
                }
            } finally {
                // request.d() runs on the success path, on the swallowed path and on the rethrow
                // path alike.
                request.d();
            }
            cookies = request.f();
            headers = request.P();
            content = null;
            // Base64EncodeResponse has false as its fallback; when true the body comes from
            // client.C() through StringUtil.Id, otherwise from client.N().
            if (base64Encode) {
                content = StringUtil.Id(client.C());
            } else {
                content = client.N();
            }
            context.hz("statuscode", request.E());
            context.hz("rss:guid", HttpOps.EncodeAsciiText(content));
            // Certificate issuer and subject are written only when request.A() and request.m()
            // both differ from the empty string.
            if (!request.A().Equals("") && !request.m().Equals("")) {
                context.hz("ssl:issuer", request.A());
                context.hz("ssl:subject", request.m());
            }
            HttpOps.AddCookieHeaders(context, cookies);
            HttpOps.AddHeaderValues(context, headers);
            context.hz("content", content);
            context.La("Get " + context.pp("url"), content);
        }
        /// <summary>
        /// Replaced on every ExecuteCore run by the lists from request.f() and request.P() after
        /// the send.
        /// </summary>
        private ArgumentList cookies = new ArgumentList();
        private ArgumentList headers = new ArgumentList();
    }
}
