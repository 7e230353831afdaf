// ProtocolEngine's socket engine as XmppAgent calls it, like
// its readable twin 088's ChannelBase (src/ChannelBase.SocketEngine.cs, ChannelBase.Tls.cs, ChannelBase.Sasl.cs,
// ChannelBase.Gssapi.cs): the remote host and port, a TCP connection opened and closed by d(open, wait), TLS put over it
// by NH (SslStream, the system's certificate check), bytes sent by Wo, and ha, one wait cycle: up to 20 ms for input, which
// goes to OnDataReceived, then the error that ends the wait (YT) or, after Jc seconds without traffic, 201 "Timeout.".
// The connection's events go to OnConnected/OnDisconnected (ProtocolEngine.Receiver.cs).
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace ODataProvider {
    internal abstract partial class ProtocolEngine {
        private Socket socket;
        private Stream channel;
        private bool connected;
        private string remoteHost = "";
        private int remotePort;
        private int timeoutSeconds;
        private bool linger = true;
        private bool secure;
        private long lastActivity = Environment.TickCount64;
        private ProtocolException interrupting;
        private NegotiateAuthentication saslContext;

        // 088's ChannelBase.clx: the TLS state of the connection (XmppAgent's login sets 0)
        protected internal int cgs;

        // 088's ChannelBase.clz (connectionState): the mode state before a connect (XmppAgent's OnSslChanged sets 3)
        protected internal int cgu;

        // 088's ChannelBase.H: an int setting that XmppAgent's defaults set to 2; nothing reads it
        protected internal int cfa;

        // 088's ConnectionBase.a: the long XmppAgent resets to 0 after each exchange and its logout
        protected internal long brn;

        // 088's ChannelBase.N (getAutoClose): whether a caller's streams close after a transfer
        protected internal bool cfn;

        // 088's ChannelBase.Wd: whether the connection is up
        public virtual bool Lr() { return connected; }

        // 088's ChannelBase.cm (GetRemoteHost)
        public string LD() { return remoteHost; }

        // 088's ChannelBase.SetHost (vX): the remote host
        public void JD(string host) { remoteHost = host ?? ""; }

        // 088's ChannelBase.VX (GetRemotePort)
        public int NO() { return remotePort; }

        // 088's ChannelBase.SetPort: the remote port
        public void Wi(int port) { remotePort = port; }

        // 088's ChannelBase.rc (setTimeout): the timeout in seconds, 0 none
        public void Jc(int seconds) { timeoutSeconds = seconds; }

        // 088's ChannelBase.nP: the TLS start mode (TW)
        public void HT(int mode) { TW(mode); }

        // 088's ChannelBase.WA (TcpSocket.SetLingerEnabled): on (the default), a close shuts the connection down gracefully; off, it aborts it
        public void Wg(bool value) { linger = value; }

        // 088's ChannelBase.Lc/nD: the secure (TLS) mode
        public bool TG() { return secure; }

        public void TG(bool value) { secure = value; }

        // 088's ChannelBase.O: the error kept for the end of the action (qU keeps it)
        protected internal ProtocolException hdw { get { return pendingError; } set { pendingError = value; } }

        // 088's ChannelBase.J: throws the kept error once
        public void y() {
            ProtocolException error = pendingError;
            if (error != null) {
                pendingError = null;
                throw error;
            }
        }

        // 088's ChannelBase.sF: ends the current wait with the error
        public void YT(ProtocolException error) {
            interrupting = error;
            CollectionHelper.W(s);
        }

        // 088's ChannelBase.us: after an action no wait stays pending
        public void es() { interrupting = null; }

        // 088's ChannelBase.EnsureIdle (ConnectionBase.E): before an action the last one's errors are forgotten and its time starts
        internal virtual void Z() {
            interrupting = null;
            pendingError = null;
            lastActivity = Environment.TickCount64;
        }

        // 088's ChannelBase.SetConnectionModeState: the mode state before a connect (XmppAgent sets cgu there)
        internal virtual void OnSslChanged() { }

        // 088's ChannelBase.U: opens (true) or closes the connection; a connect waits for its result, a failed one throws
        public void d(bool open, bool wait) {
            if (!open) {
                CloseSocket(0, "");
                return;
            }
            if (connected) {
                return;
            }
            interrupting = null;
            OnSslChanged();
            Socket tcp = new Socket(TC() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try {
                if (O.Length > 0 || Lp() > 0) {
                    tcp.Bind(new IPEndPoint(O.Length > 0 ? IPAddress.Parse(O) : (TC() ? IPAddress.IPv6Any : IPAddress.Any), Lp()));
                }
                tcp.LingerState = new LingerOption(!linger, 0);
                if (receiveBufferSize > 0) {
                    tcp.ReceiveBufferSize = receiveBufferSize;
                }
                tcp.Connect(remoteHost, remotePort);
            }
            catch (SocketException ex) {
                tcp.Dispose();
                OnConnected((int)ex.SocketErrorCode, ex.Message);
                throw new ProtocolException((int)ex.SocketErrorCode, ex.Message);
            }
            socket = tcp;
            channel = new NetworkStream(tcp, false);
            connected = true;
            lastActivity = Environment.TickCount64;
            OnConnected(0, "");
            OnReadyToSend();
        }

        // 088's ChannelBase.Kf: TLS over the connection as its client, the server's certificate checked by the system
        public void NH() {
            if (!connected) {
                throw new ProtocolException(1117, "Action impossible while not connected.");
            }
            SslStream ssl = new SslStream(channel, false);
            try {
                ssl.AuthenticateAsClient(remoteHost);
            }
            catch (Exception ex) when (ex is IOException || ex is System.Security.Authentication.AuthenticationException) {
                throw new ProtocolException(270, "TLS negotiation failed: " + ex.Message);
            }
            channel = ssl;
            cgs = 3;
        }

        // 088's ChannelBase.Li: NH under XmppAgent's StartTls name
        public void TV() { NH(); }

        // 088's ChannelBase.WH: bytes sent over the connection
        public void Wo(byte[] data) {
            if (!connected) {
                throw new ProtocolException(1117, "Action impossible while not connected.");
            }
            try {
                channel.Write(data, 0, data.Length);
                channel.Flush();
            }
            catch (IOException ex) {
                CloseSocket(1, ex.Message);
                throw new ProtocolException(1, ex.Message);
            }
            lastActivity = Environment.TickCount64;
        }

        // 088's ChannelBase.uA: one wait cycle (input up to 20 ms, the timer hook, then the interrupting error or the timeout)
        public void ha() {
            if (connected && socket.Poll(20000, SelectMode.SelectRead)) {
                byte[] buffer = new byte[32768];
                int count;
                try {
                    count = channel.Read(buffer, 0, ReadCount(buffer.Length));
                }
                catch (IOException ex) {
                    CloseSocket(1, ex.Message);
                    count = -1;
                }
                if (count == 0) {
                    CloseSocket(0, "");
                }
                else if (count > 0) {
                    lastActivity = Environment.TickCount64;
                    byte[] data = new byte[count];
                    Buffer.BlockCopy(buffer, 0, data, 0, count);
                    OnDataReceived(data, false);
                }
            }
            else if (!connected) {
                CollectionHelper.t(s, 20);
            }
            CheckTimeouts(20);
            if (interrupting != null) {
                throw interrupting;
            }
            if (timeoutSeconds > 0 && Environment.TickCount64 - lastActivity > timeoutSeconds * 1000L) {
                lastActivity = Environment.TickCount64;
                interrupting = new ProtocolException(201, "Timeout.");
                throw interrupting;
            }
        }

        private void CloseSocket(int code, string description) {
            if (!connected) {
                return;
            }
            connected = false;
            try {
                channel.Dispose();
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ObjectDisposedException) {
            }
            socket.Dispose();
            socket = null;
            channel = null;
            OnDisconnected(code, description);
        }

        // 088's ChannelBase.rw: the connection is ready to send (after the connect)
        public virtual void OnReadyToSend() { }

        // 088's ChannelBase.cs: the service principal for Kerberos; none set, the caller makes "SERVICE/host"
        public virtual string Ls() { return ""; }

        // 088's ChannelBase.b: the next base64 token of an NTLM or Kerberos sign-in over .NET's NegotiateAuthentication (an empty
        // challenge starts it; with no user the process's credentials); a refused step is error 607
        public string u(string mechanism, string user, string password, string target, string challenge) {
            challenge = (challenge ?? "").Trim();
            if (challenge.Length == 0 || saslContext == null) {
                saslContext?.Dispose();
                saslContext = new NegotiateAuthentication(new NegotiateAuthenticationClientOptions {
                    Package = mechanism,
                    TargetName = target,
                    Credential = string.IsNullOrEmpty(user) ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(user, password),
                });
            }
            string token = saslContext.GetOutgoingBlob(challenge.Length == 0 ? null : challenge, out NegotiateAuthenticationStatusCode status);
            if (status != NegotiateAuthenticationStatusCode.Completed && status != NegotiateAuthenticationStatusCode.ContinueNeeded) {
                throw new ProtocolException(607, mechanism + " authentication failed: " + status + ".");
            }
            return token ?? "";
        }

        // 088's ChannelBase.V: GSSAPI's last step (RFC 4752 3.1): the server's offer unwrapped, no security layer (1) chosen
        // with the user as authorization identity, wrapped and in base64
        public string P(string challenge, string user) {
            if (saslContext == null) {
                throw new ProtocolException(607, "GSSAPI authentication failed: no security context.");
            }
            System.Buffers.ArrayBufferWriter<byte> offer = new System.Buffers.ArrayBufferWriter<byte>();
            NegotiateAuthenticationStatusCode status = saslContext.Unwrap(Convert.FromBase64String((challenge ?? "").Trim()), offer, out bool wasEncrypted);
            if (status != NegotiateAuthenticationStatusCode.Completed || offer.WrittenCount < 4) {
                throw new ProtocolException(607, "GSSAPI authentication failed: " + status + ".");
            }
            byte[] identity = System.Text.Encoding.UTF8.GetBytes(user ?? "");
            byte[] answer = new byte[4 + identity.Length];
            answer[0] = 1;
            Array.Copy(identity, 0, answer, 4, identity.Length);
            System.Buffers.ArrayBufferWriter<byte> wrapped = new System.Buffers.ArrayBufferWriter<byte>();
            status = saslContext.Wrap(answer, wrapped, false, out bool isEncrypted);
            if (status != NegotiateAuthenticationStatusCode.Completed) {
                throw new ProtocolException(607, "GSSAPI authentication failed: " + status + ".");
            }
            return Convert.ToBase64String(wrapped.WrittenSpan);
        }
    }
}
