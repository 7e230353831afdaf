// The HTTP exchange of the OData client (ODataClient.ExecuteRequest, AddRequestDigest), over
// System.Net.Http as MetadataRequest.Send.cs's y sends one: MetadataRequest's body C, send N(method), status y, response
// headers P (names in lower case: ExecuteRequest reads "etag", "odata-entityid" and ToLower()'d names), response
// Content-Type H and release d; for HttpGetOperation and HttpPostCommand its status text E, cookies f (Set-Cookie
// names and values), server certificate's issuer A and subject m, a form field N(name, value) or file part
// C(name, bytes) (multipart/form-data when the settings ask MULTIPARTFORMDATA), the body text Z (OAuth 1.0 signs it),
// a "file://" body sent as the file's bytes; HttpClient's W (the body's bytes), t (its text in a charset), N (the
// text of a request sent with the settings' method) and C()/N() (the last body the client read, as bytes and as
// text); ResponseHandler, which hands a response body to the IFeedSink reading it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace ODataProvider {
    internal partial class MetadataRequest {
        private string body = "";
        private int status;
        private string contentType;
        private ArgumentList headers = new ArgumentList();
        private HttpResponseMessage response;
        private readonly ArgumentList cookies = new ArgumentList();
        private readonly List<KeyValuePair<string, HttpContent>> parts = new List<KeyValuePair<string, HttpContent>>();
        private string issuer = "";
        private string subject = "";
        internal ResponseHandler Handler;

        public string Z() { return body; }
        public string E() { return "" + status; }
        public ArgumentList f() { return cookies; }
        public string A() { return issuer; }
        public string m() { return subject; }
        public void N(string name, string value) { parts.Add(new KeyValuePair<string, HttpContent>(name, new StringContent(value ?? ""))); }
        public void C(string name, byte[] data) { parts.Add(new KeyValuePair<string, HttpContent>(name, new ByteArrayContent(data))); }

        /// <summary>The body to send (ExecuteRequest hands it the post data, "" for none).</summary>
        public void C(string text) { body = text ?? ""; }

        /// <summary>The response's status code, 0 before one came.</summary>
        public int y() { return status; }

        /// <summary>The response's Content-Type, null before one came.</summary>
        public string H() { return contentType; }

        /// <summary>The response's headers by lower-case name.</summary>
        public ArgumentList P() { return headers; }

        /// <summary>Releases the response (ExecuteRequest's finally).</summary>
        public void d() {
            if (response != null) {
                response.Dispose();
                response = null;
            }
        }

        /// <summary>Sends the request; its body goes to the handler ExecuteRequest made for it.</summary>
        public void N(string method) { Send(null, method); }

        /// <summary>Sends with method and gives the response body; a status outside 2xx throws a ConnectorException
        /// with the server's message found at the settings' error paths (RequestConfig's errormessagepath), after the
        /// handler, if any, has read the body; no response (a network failure, the time-out) throws one with status
        /// 0. The exchange runs on a client of its own (to see the server
        /// certificate); the caller's client, if any, keeps the body it read (HttpClient.C()/N()).</summary>
        internal byte[] Send(HttpClient client, string method) {
            RequestConfig config = Config;
            HttpClientHandler handler = new HttpClientHandler();
            // The server certificate's names are kept (A, m); the platform's check decides as it does by default.
            handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => {
                issuer = certificate == null ? "" : certificate.Issuer;
                subject = certificate == null ? "" : certificate.Subject;
                return errors == SslPolicyErrors.None;
            };
            using HttpClient http = new HttpClient(handler);
            // The Timeout property: seconds, 0 to wait indefinitely (ExecuteRequest's time-out message).
            http.Timeout = config.GetTimeout() > 0 ? TimeSpan.FromSeconds(config.GetTimeout()) : System.Threading.Timeout.InfiniteTimeSpan;
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), config.GetUrl());
            if (parts.Count > 0 && StringUtil.TL(config.GetContentEncoding(), "MULTIPARTFORMDATA")) {
                MultipartFormDataContent form = new MultipartFormDataContent();
                foreach (KeyValuePair<string, HttpContent> part in parts) {
                    form.Add(part.Value, part.Key);
                }
                message.Content = form;
            } else if (body.StartsWith("file://")) {
                message.Content = new ByteArrayContent(System.IO.File.ReadAllBytes(body.Substring(7)));
            } else if (body.Length > 0) {
                message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
            }
            foreach (KeyValuePair<object, object> header in config.BuildHeaders()) {
                string value = header.Value == null ? "" : header.Value.ToString();
                if (!message.Headers.TryAddWithoutValidation(header.Key.ToString(), value) && message.Content != null) {
                    message.Content.Headers.TryAddWithoutValidation(header.Key.ToString(), value);
                }
            }
            try {
                response = http.Send(message);
            } catch (OperationCanceledException ex) {
                // "Timeout", as 090's HttpExchange (ExecuteRequest's time-out branch reads it with status 0).
                throw new ConnectorException("0", "Timeout", ex);
            } catch (HttpRequestException ex) {
                throw new ConnectorException("0", ex.InnerException != null ? ex.InnerException.Message : ex.Message, ex);
            }
            status = (int)response.StatusCode;
            headers = new ArgumentList();
            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers)) {
                headers.S(header.Key.ToLower(), string.Join(", ", header.Value));
            }
            contentType = headers.ContainsKey("content-type") ? (string)headers.B("content-type") : "";
            cookies.Clear();
            if (response.Headers.TryGetValues("Set-Cookie", out IEnumerable<string> setCookies)) {
                foreach (string cookie in setCookies) {
                    string pair = cookie.Split(';')[0];
                    int eq = pair.IndexOf('=');
                    if (eq > 0) {
                        cookies.S(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
                    }
                }
            }
            byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            if (client != null) {
                HttpClientNames.LastBodies.AddOrUpdate(client, data);
            }
            if (Handler != null) {
                Handler.Read(data, response.IsSuccessStatusCode);
            }
            if (listener != null) {
                listener.OnResponseData(1, 0, data.Length, data);
            }
            if (!response.IsSuccessStatusCode) {
                string text = Encoding.UTF8.GetString(data);
                string error = XmlNavigator.ApplyFilters(text, contentType, "" + status, "HTTP protocol error. " + status + " " + response.ReasonPhrase, config.GetErrorMessagePaths(), config.GetErrorCodePaths(), config.GetErrorRetryRules());
                throw new ConnectorException("" + status, error);
            }
            return data;
        }
    }

    internal static class HttpClientNames {
        /// <summary>The last body each client read (HttpGetOperation reads it back as C() or N()).</summary>
        internal static readonly ConditionalWeakTable<HttpClient, byte[]> LastBodies = new ConditionalWeakTable<HttpClient, byte[]>();

        public static byte[] C(this HttpClient client) { return LastBodies.TryGetValue(client, out byte[] data) ? data : new byte[0]; }

        public static string N(this HttpClient client) { return Encoding.UTF8.GetString(C(client)); }

        /// <summary>The response body's bytes (ExecuteRequest's count-only request: Data).</summary>
        public static byte[] W(this HttpClient client, MetadataRequest request, string method) { return request.Send(client, method); }

        /// <summary>The response body as text in charset, UTF-8 when none is given (ExecuteRequest's readText).</summary>
        public static string t(this HttpClient client, MetadataRequest request, string method, string charset) {
            byte[] data = request.Send(client, method);
            return (StringUtil.Nm(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset)).GetString(data);
        }

        /// <summary>The text of the request sent with its settings' method (RequestConfig.GetHttpMethod, POST).</summary>
        public static string N(this HttpClient client, MetadataRequest request) { return t(client, request, request.Config.GetHttpMethod(), null); }
    }

    /// <summary>Reads a response body for its IFeedSink (ExecuteRequest makes one per request that has a sink): the
    /// sink hears the charset the body is read in (the response's, else the one SetCharset gave), the OData version
    /// the response names (OData-Version, or DataServiceVersion before OData 4), the Content-Type, the body's
    /// characters and its end. A text/plain error body is kept as Error, whose message ExecuteRequest gives to the
    /// error it throws; a response without the header requireheader names (if any) gives an Error too.</summary>
    internal sealed partial class ResponseHandler {
        private readonly IFeedSink sink;
        private readonly MetadataRequest request;
        private readonly string requiredHeader;
        private string charset = "utf-8";

        public Exception Error;

        public ResponseHandler(IFeedSink sink, MetadataRequest request, string requiredHeader) {
            this.sink = sink;
            this.request = request;
            this.requiredHeader = requiredHeader;
            request.Handler = this;
        }

        public void SetCharset(string value) {
            if (!StringUtil.Nm(value)) {
                charset = value;
            }
        }

        internal void Read(byte[] data, bool success) {
            string type = request.H() ?? "";
            int at = type.ToLower().IndexOf("charset=");
            string encoding = at > -1 ? type.Substring(at + 8).Split(';')[0].Trim().Trim('"') : charset;
            string text = Encoding.GetEncoding(encoding).GetString(data);
            if (!success && type.Contains("text/plain")) {
                Error = new ConnectorException("" + request.y(), text);
                return;
            }
            if (success && !StringUtil.Nm(requiredHeader) && !request.P().ContainsKey(requiredHeader.ToLower())) {
                Error = new ConnectorException("" + request.y(), "The response has no " + requiredHeader + " header.");
                return;
            }
            sink.SetCharset(encoding);
            string version = request.P().ContainsKey("odata-version") ? (string)request.P().B("odata-version") : (string)request.P().B("dataserviceversion");
            if (!StringUtil.Nm(version)) {
                sink.SetVersion(version);
            }
            sink.SetContentType(type);
            char[] chars = text.ToCharArray();
            sink.Write(chars, 0, chars.Length);
            sink.End();
        }
    }
}
