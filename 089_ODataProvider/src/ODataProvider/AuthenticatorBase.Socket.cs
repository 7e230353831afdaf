// AuthenticatorBase as a socket component, the members that WebSocketClient overrides and
// calls. Their readable twins: 087's HttpClientCore (out of 087's build; an HTTP client over the component's own socket, whose
// ResponseState T walks status line 0, headers 1, body 2, done 3, and which keeps the connection after a 101 upgrade),
// 088's ComponentBase and ChannelBase members that 088's WebSocketClient calls at the same places (ComponentBase.Http.cs,
// ChannelBase.SocketEngine.cs: Wd, vB, NF, cF, WW, cK, eG, ej, eP, vr, Qj, WZ, vZ, yZ, tL and the events XA, Xj, yA, yv, ye, Wy, yP, v;
// eX the action, ab/am the parts of a status line, uj/rc the timeout, bh/ad the URL, iY a log line, E/J the start of an
// awaited action and its kept error, uA a wait cycle, tW a send, U the close, eF the automatic receive, Vt the read size).
// 088's ComponentBase sends over .NET's HttpClient, which keeps no connection after a 101: here the component opens its own
// TCP connection (TLS for the secure scheme fp), writes the request, reads the response line by line through ProcessReceived,
// and after a 101 keeps the connection, a receive thread handing what comes in to ProcessReceived under the lock s.
using System;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ODataProvider {
    internal abstract partial class AuthenticatorBase {
        // 087's HttpClientCore.ResponseState: 0 the status line awaited, 1 the headers, 2 the body, 3 the response read
        protected internal int T;

        // 088's ComponentBase W, XB and Xl: the URL schemes taken, plain (two names) and secure
        protected internal string bzw = "HTTP", fE = "HTTP", fp = "HTTPS";

        // the headers of the last response, an HttpHeader each (087's HttpClientCore keeps them so; WebSocketClient's handshake
        // check reads them with HttpHeaders.d)
        protected internal ObjectList2 cal = new ObjectList2();

        // 088's ChannelBase socket (TcpSocket; its blocking state nO): the component's connection while it is open
        protected internal IConnection BlockingPolicy;

        private TcpClient client;
        private Stream stream;
        private volatile bool open;
        private bool fallback;
        private bool autoReceive;
        private int maxReadLength;
        private int lastCount;
        private long bodyRemaining;
        private bool chunked;
        private long lastActivity = Environment.TickCount64;
        private Exception pendingError;
        private ByteSink responseSink, requestSource;
        private bool closeRequestSource;
        private readonly object sendLock = new object();

        // 088's ComponentBase.vF (set by WebSocketClient's constructor as 088's is; nothing reads it there either)
        public void qT(bool value) { fallback = value; }

        // 088's ComponentBase.bh/ad: the URL
        public string YA() { return url; }

        public void Ku(string value) { url = value ?? ""; }

        // 088's ComponentBase.iY: a log line of the given type, at the info level
        public void W(string message, string type) { NotifyLog(1, message, type); }

        // 088's ComponentBase.ab/am: the code and the reason of a status line ("HTTP/1.1 101 Switching Protocols")
        public string Kr(string line) {
            string[] parts = (line ?? "").Split(' ', 3);
            return parts.Length > 1 ? parts[1] : "";
        }

        public string KI(string line) {
            string[] parts = (line ?? "").Split(' ', 3);
            return parts.Length > 2 ? parts[2] : "";
        }

        // 088's EmptyBytes.vQ and J: an error that arose in the middle of the work, kept, and thrown once
        public void qU(Exception error) { pendingError = error == null ? null : error as ProtocolException ?? new ProtocolException(error); }

        public void y() {
            Exception error = pendingError;
            if (error != null) {
                pendingError = null;
                throw error;
            }
        }

        // 088's ConnectionBase.E (ChannelBase's EnsureIdle): an awaited action starts, the kept error forgotten, its time from now
        public void Z() {
            pendingError = null;
            lastActivity = Environment.TickCount64;
        }

        // 088's ChannelBase.uA: one wait cycle, the lock given up for up to 20 ms, then the timer hook JL (ConnectionBase's;
        // 088's CheckReceiveTimeouts, where OAuthClient serves the redirects queued for its thread); after the timeout without
        // traffic, 201
        public void ha() {
            lock (s) {
                Monitor.Wait(s, 20);
            }
            JL(20);
            if (ex() > 0 && Environment.TickCount64 - lastActivity > ex() * 1000L) {
                lastActivity = Environment.TickCount64;
                throw new ProtocolException(201, "Timeout.");
            }
        }

        // 088's ChannelBase.Vt: the most bytes one delivery holds (0: as they come)
        public int UH() { return maxReadLength; }

        // 087's HttpClientCore.SetReceiveState(lineMode, length): after the headers of a 101, data as it comes, at most length
        public void m(bool lineMode, long length) { maxReadLength = (int)length; }

        // 088's ChannelBase.eF: whether received data is handed on as it comes (starts the receive thread of an open connection)
        public void cT(bool value) {
            autoReceive = value;
            if (value && open && stream != null) {
                Stream current = stream;
                Thread reader = new Thread(() => Receive(current)) { IsBackground = true, Name = "AuthenticatorBase receive" };
                reader.Start();
            }
        }

        // whether a send can go out now: sends are written through, so nothing waits
        public bool Ia() { return true; }

        // 088's ChannelBase.tW: a whole buffer sent
        public void Un(byte[] data, int mode) { Write(data, 0, data.Length); }

        // 088's ChannelBase.U(open, wait): false closes the connection
        public void d(bool connect, bool wait) {
            if (connect) {
                Open();
                return;
            }
            open = false;
            Stream current = stream;
            stream = null;
            BlockingPolicy = null;
            try {
                if (current != null) current.Dispose();
                if (client != null) client.Dispose();
            } catch (IOException) {
            }
            client = null;
        }

        // 088's ChannelBase.Wd: whether the connection is open
        public virtual bool IsOpen() { return open; }

        // 088's ChannelBase.vB: opens (true) or closes the connection to the URL's host
        public virtual void SetOpen(bool connect) { d(connect, true); }

        // 088's ComponentBase.WW and cK
        public virtual void ConnectToDefaultUrl() { SetOpen(true); }

        public virtual void Disconnect() { SetOpen(false); }

        // 088's ChannelBase.NF: a range sent; cF the byte count of the last transfer
        public virtual void SendBytes(byte[] data, int offset, int length) { Write(data, offset, length); }

        public virtual int GetBytesPending() { return lastCount; }

        // 088's ChannelBase.eG and ej: text (in the component's encoding) and bytes sent
        public virtual void SendText(string text) { byte[] data = encoding.GetBytes(text ?? ""); SendBytes(data, 0, data.Length); }

        public virtual void SendBinary(byte[] data) { SendBytes(data, 0, data.Length); }

        // 088's ComponentBase.eP (vd): where the received body goes; tL (vP): the request body read from a stream, closed or not
        public virtual void SetMessageSink(ByteSink sink) { responseSink = sink; }

        public virtual void SendStream(ByteSink source, bool shouldClose) {
            requestSource = source;
            closeRequestSource = shouldClose;
        }

        // 088's ComponentBase.vr and WZ: the component back to its first state, the request state put back
        public virtual void ResetSession() { OnBeforeHandshake(); }

        protected internal virtual void OnBeforeHandshake() {
            url = authorization = statusLine = "";
            caa = null;
            responseBody = Buffers.Empty2;
            cal.Clear();
            requestSource = null;
            closeRequestSource = false;
            pendingError = null;
            ClearState();
        }

        // 088's ComponentBase.Qj: a setting asked or set, the settings chain of the component (Buffers' FL)
        protected internal virtual string GetProperty(ArgumentReader request) { return FL(request); }

        // 088's ComponentBase.vZ: the component's own request headers; the base adds none
        protected internal virtual void WriteHandshakeHeaders(EdiValueSink request) { }

        // the events (088's XA log, Xj status, yA the connection closed, yv error, ye a response header, Wy ready to send,
        // yP a redirect, v a cookie); the base raises ye for each header and yA when the peer closes, and hears none
        // (088's base hands each name on to the next, so a subclass takes an event under the name it overrides: OAuthClient's
        // names are OD, OY, Ua, VI, UO and c)
        public virtual void NotifyLog(int level, string message, string source) { OD(level, message, source); }

        public virtual void NotifyStatus(string message, int code, string description, string details) { OY(message, code, description, details); }

        public virtual void HandleRemoteClose(int code, string description) { Ua(code, description); }

        public virtual void NotifyError(int code, string description) { VL(code, description); }

        public virtual void NotifyWarning(string name, string value) { VI(name, value); }

        public virtual void FlushPending() { }

        public virtual void NotifyRaw(string location, bool[] cancel) { UO(location, cancel); }

        public virtual void NotifyHandshake(string name, string value, string expires, string domain, string path, bool secure) { c(name, value, expires, domain, path, secure); }

        // 087's HttpClientCore.OnReceiveData (088's yZ): the response read, a line at a time up to its headers: the status
        // line (0), then each header (1) to the empty line, after which a 1xx other than 101 waits for the next status line,
        // a 101, 204, 304 or an empty body ends the response (3), else the body (2) comes, Content-Length bytes or up to the close
        public virtual void ProcessReceived(byte[] data, bool endOfLine) {
            lastActivity = Environment.TickCount64;
            if (T == 0) {
                if (data.Length > 0) {
                    statusLine = Encoding.ASCII.GetString(data);
                    T = 1;
                }
            } else if (T == 1) {
                if (data.Length > 0) {
                    string line = Encoding.ASCII.GetString(data);
                    transferredHeaders += line + "\r\n";
                    int colon = line.IndexOf(':');
                    string name = colon > 0 ? line.Substring(0, colon).Trim() : line.Trim();
                    string value = colon > 0 ? line.Substring(colon + 1).Trim() : "";
                    cal.Add(new HttpHeader(name, value));
                    NotifyWarning(name, value);
                    return;
                }
                string code = Kr(statusLine);
                if (code.StartsWith("1") && code != "101") {
                    T = 0;
                    return;
                }
                HttpHeader length = HttpHeaders.d(cal, "Content-Length");
                HttpHeader encoding = HttpHeaders.d(cal, "Transfer-Encoding");
                chunked = encoding != null && encoding.C().IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
                bodyRemaining = length != null && !chunked ? long.Parse(length.C()) : -1;
                T = code == "101" || code == "204" || code == "304" || bodyRemaining == 0 ? 3 : 2;
            } else if (T == 2) {
                int count = bodyRemaining >= 0 ? (int)Math.Min(bodyRemaining, data.Length) : data.Length;
                byte[] body = new byte[responseBody.Length + count];
                Array.Copy(responseBody, body, responseBody.Length);
                Array.Copy(data, 0, body, responseBody.Length, count);
                responseBody = body;
                if (responseSink != null) responseSink.Write(data, 0, count);
                if (bodyRemaining >= 0 && (bodyRemaining -= count) <= 0) T = 3;
            }
        }

        // 087's HttpClientCore.PerformAction over the component's connection: 0 closes it, 4 forgets the last response, 1 GET,
        // 2 POST, 3 HEAD, 5 PUT, 6 DELETE send the request (the request line, Host, Authorization, Content-Type, the
        // component's own headers, else "Connection: close", the body set with Ka or read from the stream given to SendStream)
        // and read the response (a chunked body decoded), raising its status line (rM) and body (Fk, OV, Fs); the connection
        // stays open after a 101 and is closed after any other response; a status of 400 or more ends in 151, "HTTP protocol
        // error", as 088's eX
        public void qD(int action) {
            if (action == 0) {
                SetOpen(false);
                return;
            }
            if (action == 4) {
                statusLine = transferredHeaders = "";
                responseBody = Buffers.Empty2;
                cal.Clear();
                return;
            }
            string[] methods = { null, "GET", "POST", "HEAD", null, "PUT", "DELETE" };
            string method = action > 0 && action < methods.Length ? methods[action] : null;
            if (method == null) throw new ArgumentOutOfRangeException(nameof(action));
            d(false, false);
            Uri uri = Open();
            byte[] body = caa;
            if ((body == null || body.Length == 0) && requestSource != null) {
                MemoryStream buffer = new MemoryStream();
                byte[] chunk = new byte[8192];
                for (int n; (n = requestSource.rJ(chunk, 0, chunk.Length)) > 0;) buffer.Write(chunk, 0, n);
                body = buffer.ToArray();
                if (closeRequestSource) requestSource.hV();
            }
            EdiValueSink request = new EdiValueSink();
            request.pa(method + " " + uri.PathAndQuery + " HTTP/1.1\r\n").pa("Host: " + uri.Authority + "\r\n");
            string credentials = RequestAuthorization();
            if (credentials.Length > 0) request.pa("Authorization: " + credentials + "\r\n");
            if (contentType.Length > 0) request.pa("Content-Type: " + contentType + "\r\n");
            int start = request.pM();
            WriteHandshakeHeaders(request);
            if (request.pq().IndexOf("Connection:", start, StringComparison.OrdinalIgnoreCase) < 0) request.pa("Connection: close\r\n");
            if (body != null && (body.Length > 0 || action == 2 || action == 5)) request.pa("Content-Length: " + body.Length + "\r\n");
            request.pa("\r\n");
            byte[] head = Encoding.ASCII.GetBytes(request.pq());
            if (cab != null) {
                cab.i();
                cab.H(head);
            }
            statusLine = transferredHeaders = "";
            responseBody = Buffers.Empty2;
            cal.Clear();
            T = 0;
            Write(head, 0, head.Length);
            if (body != null && body.Length > 0) Write(body, 0, body.Length);
            chunked = false;
            ReadResponse(method == "HEAD");
            if (chunked) responseBody = Unchunk(responseBody);
            string code = Kr(statusLine);
            int number;
            int.TryParse(code, out number);
            rM(statusLine.Split(' ')[0], number, KI(statusLine));
            if (responseBody.Length > 0) {
                Fk(1);
                OV(1, responseBody.Length, 100, responseBody);
                Fs(1);
            }
            if (code != "101") {
                d(false, false);
            }
            int status;
            if (int.TryParse(code, out status) && status >= 400) {
                throw new ProtocolException(151, "HTTP protocol error. " + code + " " + KI(statusLine));
            }
        }

        // the response read on the caller's thread: lines up to the headers, then the body as it comes; what follows the
        // headers of a 101 is handed on as data (ProcessReceived with T 3)
        private void ReadResponse(bool headOnly) {
            byte[] buffer = new byte[8192];
            MemoryStream pending = new MemoryStream();
            while (true) {
                byte[] held = pending.ToArray();
                int start = 0;
                lock (s) {
                    while (T < 2) {
                        int end = IndexOfLineEnd(held, start);
                        if (end < 0) break;
                        byte[] line = new byte[end - start];
                        Array.Copy(held, start, line, 0, line.Length);
                        start = end + 2;
                        ProcessReceived(line, true);
                        if (T == 2 && headOnly) T = 3;
                    }
                    if (T >= 2 && start < held.Length) {
                        byte[] rest = new byte[held.Length - start];
                        Array.Copy(held, start, rest, 0, rest.Length);
                        ProcessReceived(rest, false);
                        start = held.Length;
                    }
                }
                pending.SetLength(0);
                pending.Write(held, start, held.Length - start);
                if (T == 3) return;
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n <= 0) {
                    if (T == 2 && bodyRemaining < 0) {
                        T = 3;
                        return;
                    }
                    throw new ProtocolException(302, "Connection closed before the response was read.");
                }
                pending.Write(buffer, 0, n);
            }
        }

        // a chunked body's chunks joined (each a hex size line, the bytes and CRLF; a size of 0 ends it)
        private static byte[] Unchunk(byte[] data) {
            MemoryStream body = new MemoryStream();
            int position = 0;
            while (position < data.Length) {
                int end = IndexOfLineEnd(data, position);
                if (end < 0) break;
                string sizeText = Encoding.ASCII.GetString(data, position, end - position).Split(';')[0].Trim();
                int size = sizeText.Length == 0 ? 0 : int.Parse(sizeText, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                position = end + 2;
                if (size == 0) break;
                body.Write(data, position, Math.Min(size, data.Length - position));
                position += size + 2;
            }
            return body.ToArray();
        }

        private static int IndexOfLineEnd(byte[] data, int from) {
            for (int i = from; i + 1 < data.Length; i++) {
                if (data[i] == 13 && data[i + 1] == 10) return i;
            }
            return -1;
        }

        // connects to the URL's host and port (TLS when its scheme is the secure one, fp), unless already connected
        private Uri Open() {
            Uri uri = new Uri(url);
            if (open) return uri;
            bool secure = string.Equals(uri.Scheme, fp, StringComparison.OrdinalIgnoreCase);
            int port = uri.Port > 0 ? uri.Port : secure ? 443 : 80;
            client = new TcpClient();
            client.ReceiveTimeout = ex() * 1000;
            client.Connect(uri.Host, port);
            Stream connection = client.GetStream();
            if (secure) {
                SslStream tls = new SslStream(connection, false);
                tls.AuthenticateAsClient(uri.Host);
                connection = tls;
            }
            stream = connection;
            BlockingPolicy = new ClientConnection(this);
            open = true;
            lastActivity = Environment.TickCount64;
            return uri;
        }

        private void Write(byte[] data, int offset, int length) {
            Stream current = stream;
            if (!open || current == null) throw new ProtocolException(1117, "Action impossible while not connected.");
            lock (sendLock) {
                current.Write(data, offset, length);
                current.Flush();
            }
            lastCount = length;
            lastActivity = Environment.TickCount64;
        }

        // the receive thread of an open connection: what comes in goes to ProcessReceived under the lock, at most UH() bytes a
        // time; when the peer closes, the connection is closed and HandleRemoteClose raised (not when the component closed it)
        private void Receive(Stream current) {
            byte[] buffer = new byte[65536];
            try {
                while (autoReceive) {
                    int n = current.Read(buffer, 0, maxReadLength > 0 ? Math.Min(maxReadLength, buffer.Length) : buffer.Length);
                    if (n <= 0) break;
                    byte[] data = new byte[n];
                    Array.Copy(buffer, data, n);
                    lock (s) {
                        ProcessReceived(data, false);
                        Monitor.PulseAll(s);
                    }
                }
            } catch (Exception error) when (error is IOException || error is ObjectDisposedException || error is SocketException) {
                if (stream != current) return;
                qU(error);
            }
            lock (s) {
                if (stream == current) {
                    d(false, false);
                    HandleRemoteClose(0, "Connection closed.");
                }
                Monitor.PulseAll(s);
            }
        }

        // 088's TcpSocket as the component's socket (BlockingPolicy): sends written through, always blocking
        private sealed class ClientConnection : IConnection {
            private readonly AuthenticatorBase owner;

            public ClientConnection(AuthenticatorBase owner) { this.owner = owner; }

            public void SendData(byte[] buffer, int offset, int length, int mode, bool blocking) { owner.Write(buffer, offset, length); }

            public void SetLocalHost(string host) { }

            public bool nO() { return true; }
        }
    }

    internal partial interface IConnection {
        // 088's TcpSocket blocking state (TcpSocketNames.setEnabled): whether a send waits until it is written
        bool nO();
    }

    internal static partial class HttpHeaders {
        // 088's HeaderParser2 lookup: the first header of the name (case ignored), null when none
        public static HttpHeader d(ObjectList2 headers, string name) {
            foreach (object item in headers) {
                HttpHeader header = item as HttpHeader;
                if (header != null && string.Equals(header.N(), name, StringComparison.OrdinalIgnoreCase)) return header;
            }
            return null;
        }
    }

    internal partial class Buffers {
        // 088's EmptyBytes.hml: the line terminator CRLF
        public static readonly byte[] h = { 13, 10 };
    }

    internal static partial class RandomBytes {
        // 088's CryptoFactory random bytes: count bytes from the system's generator
        public static byte[] Nj(int count) { return System.Security.Cryptography.RandomNumberGenerator.GetBytes(count); }
    }

    internal sealed partial class ByteBuffer {
        // a buffer made with room for capacity bytes
        public ByteBuffer(int capacity) { data = new byte[capacity]; }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2 append and drop: bytes added at the end; the first count bytes dropped (the part a send wrote)
        public void C(byte[] bytes) { E(bytes); }

        public void NU(int count) {
            byte[] rest = C();
            d();
            if (count < rest.Length) data.Write(rest, count, rest.Length - count);
        }
    }
}
