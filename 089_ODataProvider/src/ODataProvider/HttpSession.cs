// HttpSession, the HTTP component that ConnectionSession pools, held by no part of 089,
// with the members ConnectionSession calls; its readable twin is 088's HttpDownloader (added/HttpDownloader.cs and
// src/HttpDownloader.Session.cs), which 088's PersistentConnectionSession calls in the same steps: settings as
// "Name=value" texts (Sm; a bare name reads one back, "ResetTransferredData" clears the data received), the URL, extra header
// lines and options, the listener (S; 088's IHttpContext is SessionSettings here), the request line, status line, response
// headers and data of the last exchange, and the resets of the request (P), of the response (TE) and of the connection (W).
// ConnectionSession sends nothing through it, so it holds no exchange.
using System;
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal class HttpSession {
        private SessionSettings listener;
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly StringBuilder otherHeaders = new StringBuilder();
        private readonly List<string> options = new List<string>();
        private readonly List<KeyValuePair<string, string>> responseHeaders = new List<KeyValuePair<string, string>>();
        private string url;
        private string host;
        private string scheme;
        private string requestLine;
        private string statusLine;
        private byte[] transferred = new byte[0];

        // 088's HttpDownloader(IHttpContext)
        public HttpSession(SessionSettings listener) {
            this.listener = listener;
        }

        // 088's HttpDownloader.Config (pa): sets a "Name=value" setting and gives its value; a bare name gives the value set
        public string Sm(string setting) {
            if (setting == null) return "";
            int eq = setting.IndexOf('=');
            if (eq < 0) {
                if (string.Equals(setting.Trim(), "ResetTransferredData", StringComparison.OrdinalIgnoreCase)) {
                    transferred = new byte[0];
                    return "";
                }
                string value;
                return settings.TryGetValue(setting.Trim(), out value) ? value : "";
            }
            settings[setting.Substring(0, eq).Trim()] = setting.Substring(eq + 1).Trim();
            return setting.Substring(eq + 1).Trim();
        }

        // 088's HttpDownloader.f: whether a connection is held (an exchange went out and was not closed since)
        public bool d() { return requestLine != null; }

        // 088's HttpDownloader.w: whether no exchange is running (none runs between calls)
        public bool E() { return true; }

        // 088's HttpDownloader.aO, ab and p: the data received as text, the request line and the status line
        public string TA() { return Encoding.UTF8.GetString(transferred); }

        public string Tm() { return requestLine; }

        public string Z() { return statusLine; }

        // 088's HttpDownloader.pC: the URL
        public void Sn(string address) { url = address; }

        // 088's HttpDownloader.pr: extra request header lines ("Name: value", one a line)
        public void SB(string header) {
            if (string.IsNullOrEmpty(header)) return;
            if (otherHeaders.Length > 0 && !header.StartsWith("\r\n")) otherHeaders.Append("\r\n");
            otherHeaders.Append(header.TrimEnd('\r', '\n'));
        }

        // 088's HttpDownloader.pf: an option of the request
        public void SD(string option) { options.Add(option); }

        // 088's HttpDownloader.Y: the listener told the exchange's data
        public void S(SessionSettings value) { listener = value; }

        // 088's HttpDownloader.C, pI and pw: the response headers' count, a name and a value
        public int y() { return responseHeaders.Count; }

        public string Sh(int index) { return responseHeaders[index].Key; }

        public string Su(int index) { return responseHeaders[index].Value; }

        // 088's HttpDownloader.U: the request forgotten (URL, options, extra headers)
        public void P() {
            url = null;
            options.Clear();
            otherHeaders.Clear();
        }

        // 088's HttpDownloader.at: the last response forgotten (status line, headers)
        public void TE() {
            statusLine = null;
            responseHeaders.Clear();
        }

        // 088's HttpDownloader.n: false closes the connection
        public void W(bool connected) {
            if (!connected) requestLine = null;
        }

        // 088's HttpDownloader.po and ph: the host and scheme of the URL
        public void SC(string value) { host = value; }

        public void So(string value) { scheme = value; }
    }
}
