// AuthenticatorBase as an HTTP client component, the members that SharePointSamlAuthenticator
// calls, like their readable twin 088's ComponentBase (src/ComponentBase.Http.cs and src/ComponentBase.Clients.cs, 087's
// HttpClientCore), which 088's IdcrlClaimsProvider calls at the same places: the request body (aS), follow-redirects (OK),
// the charset (EmptyBytes.a), the Authorization header (QA), the URL (rv), a GET (U), the cookies of the response (bx/Or),
// the capture of the request headers (ai, cet), the status line (bT) and the body (bZ) of the response. 088's ComponentBase
// derives from 088's ConnectionBase and EmptyBytes, as AuthenticatorBase now derives from 089's ConnectionBase and Buffers
// (Buffers is 088's EmptyBytes; ConnectionBase.Component.cs): its settings hook FL and its error event ReportError come
// from there.
using System;
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal abstract partial class AuthenticatorBase : ConnectionBase {
        // 088's url (rv/uc)
        protected internal string url = "";

        // 088's ces: the request body
        protected internal byte[] caa;

        // 088's cet: the request line and headers as sent, kept while the capture is on (Kq)
        protected internal ByteBuffer cab;

        // 088's authorization, followRedirects, statusLine, responseBody
        protected internal string authorization = "";
        protected internal int followRedirects;
        protected internal string statusLine = "";
        protected internal byte[] responseBody = Buffers.Empty2;

        // 088's EmptyBytes.encoding: the text encoding of the component
        protected internal Encoding encoding = Encoding.UTF8;

        // 088's ComponentBase.aS: the request body
        public void Ka(byte[] data) { caa = data; }

        // 088's ComponentBase.OK (SetFollowRedirects; 1: always)
        public void HH(int value) { followRedirects = value; }

        // 088's EmptyBytes.a(encodingName)
        public void E(string encodingName) { encoding = Encoding.GetEncoding(encodingName); }

        // 088's ComponentBase.QA: the Authorization header's value
        public void Fw(string value) { authorization = value ?? ""; }

        // 088's ComponentBase.rv: the request URL
        public virtual void JF(string value) { url = value ?? ""; }

        // 088's IdcrlClaimsProvider.U (087's HttpClientCore.Get): a GET of the URL
        public void u(string targetUrl) { JF(targetUrl); Send("GET"); }

        // 088's ComponentBase.ai: the capture of the request headers on (true) or off
        public void Kq(bool capture) { cab = capture ? cab ?? new ByteBuffer() : null; }

        // 088's ComponentBase.bT and bZ: the status line and body of the last response
        public string Yd() { return statusLine; }

        public byte[] IR() { return responseBody; }

        // 088's ComponentBase.bx/Or: the cookies of the last response, name=value of each Set-Cookie header
        public int IU() { return ResponseCookies().Count; }

        public string Hc(int index) { return ResponseCookies()[index]; }

        private List<string> ResponseCookies() {
            List<string> cookies = new List<string>();
            foreach (string line in IA().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
                if (line.StartsWith("Set-Cookie:", StringComparison.OrdinalIgnoreCase))
                    cookies.Add(line.Substring(11).Split(';')[0].Trim());
            }
            return cookies;
        }

        // 088's ComponentBase.eX (087's HttpClientCore.PerformAction) for one method: the request sent over .NET's HttpClient
        // with its body and Authorization, the response's status line, headers and body kept; an error status ends in 151
        protected internal void Send(string method) {
            statusLine = transferredHeaders = "";
            responseBody = Buffers.Empty2;
            using (var request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method), url)) {
                if (caa != null && (caa.Length > 0 || method == "POST")) request.Content = new System.Net.Http.ByteArrayContent(caa);
                if (authorization.Length > 0) request.Headers.TryAddWithoutValidation("Authorization", authorization);
                if (cab != null) {
                    cab.i();
                    cab.H(encoding.GetBytes(method + " " + request.RequestUri.PathAndQuery + " HTTP/1.1\r\nHost: " + request.RequestUri.Authority + "\r\n"
                        + (authorization.Length > 0 ? "Authorization: " + authorization + "\r\n" : "") + "\r\n"));
                }
                using (var handler = new System.Net.Http.HttpClientHandler { AllowAutoRedirect = followRedirects != 0, UseCookies = false })
                using (var client = new System.Net.Http.HttpClient(handler))
                using (var response = client.Send(request)) {
                    statusLine = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    StringBuilder headers = new StringBuilder();
                    foreach (var header in System.Linq.Enumerable.Concat(response.Headers, response.Content.Headers)) {
                        foreach (string value in header.Value) headers.Append(header.Key).Append(": ").Append(value).Append("\r\n");
                    }
                    transferredHeaders = headers.ToString();
                    responseBody = method == "HEAD" ? Buffers.Empty2 : response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        throw new ProtocolException(151, "HTTP protocol error. " + (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
        }
    }

    // 088's SsoContext: the owner SharePointSamlAuthenticator is made for (its constructor keeps its owner as one; nothing else
    // of it is read)
    internal interface ClientSettings {
    }

    internal sealed partial class AudienceCollection {
        // 088's StringList.Y and a(index): the count and a text
        public int i() { return items.Count; }

        public string j(int index) { return items[index]; }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.xE: bytes as UTF-8 text, as Wj (Runtime/Columns.cs)
        public static string DecodeUtf8(byte[] data) { return Wj(data); }
    }
}
