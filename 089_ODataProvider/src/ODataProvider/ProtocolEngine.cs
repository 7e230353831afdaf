// ProtocolEngine: the socket-component base of the driver's TCP components (TcpServerBase, MllpClientReceiver, MllpServer,
// AmqpConnection, ...), like its readable twin 088's ChannelBase (the base of 088's TcpListenerBase, MllpClient, ...) as
// TcpServerBase calls it: made with its owner and settings object, the local host and port, IPv6, the TLS start mode
// (0 automatic, 1 implicit, 2 explicit, 3 none), certificate, internal security API and enabled cipher suites, a wait
// cycle on the component's lock and the error kept for it. As in 088, the TLS values are kept only: no TLS layer reads them.
using System;
using System.Threading;

namespace ODataProvider {
    internal abstract partial class ProtocolEngine : Buffers {
        protected internal object owner;

        // 088's ChannelBase.cjz: the local host as set (TcpServerBase writes it)
        protected internal string O = "";

        // 088's ChannelBase.TraceSwitch: the engine's socket (null until one is made; TcpConnection implements IConnection)
        protected internal IConnection BlockingPolicy;

        private int localPort;
        private bool useIPv6;
        private int sslStartMode;
        private Envelope sslCert;
        private bool useInternalSecurityApi;
        private string sslEnabledCipherSuites = "";
        private ProtocolException pendingError;

        // 088's ChannelBase(userref, parentLock)
        internal ProtocolEngine(object owner, object context) : base(context) {
            this.owner = owner;
        }

        // 088's ChannelBase.em: sets the local port
        public virtual void cn(int port) { localPort = port; }

        // 088's ChannelBase.eI: sets the local host
        public virtual void cY(string host) { O = host ?? ""; }

        // 088's ChannelBase.GetIdleTimeout: the local port
        public virtual int Lp() { return localPort; }

        // 088's ChannelBase.GetConnectionTimeout: the local host
        public virtual string Lk() { return O; }

        // 088's ChannelBase.LY/nK: whether to use IPv6
        public bool TC() { return useIPv6; }

        public void TC(bool value) { useIPv6 = value; }

        // 088's ChannelBase.LP/nP: the TLS start mode
        public int TW() { return sslStartMode; }

        public void TW(int mode) { sslStartMode = mode; }

        // 088's ChannelBase.KY/es: the TLS certificate
        public Envelope NN() { return sslCert; }

        public void NN(Envelope certificate) { sslCert = certificate; }

        // 088's EmptyBytes.V (getSslContext): whether the internal security API is used
        public bool o() { return useInternalSecurityApi; }

        public void o(bool value) { useInternalSecurityApi = value; }

        // 088's ChannelBase.Ki (getSSLEnabledCipherSuites): the enabled cipher suites
        public string Np() { return sslEnabledCipherSuites; }

        public void Np(string value) { sslEnabledCipherSuites = value ?? ""; }

        // 088's ChannelBase.SetConnectionModeState (ResolveTlsMode): the TLS mode resolved before a start; the base has nothing to resolve
        internal virtual void hT() { }

        // no twin (087's ListenerBase and 088's TcpListenerBase go from the certificate check straight to the cipher check):
        // a hook before that check; the base has nothing to prepare
        internal virtual void Dj() { }

        // 088's ChannelBase.checkSSLSettings: a restricted list of cipher suites needs the internal security API
        public static void TJ(bool useInternalApi, string cipherSuites) {
            string suites = cipherSuites == null ? "" : cipherSuites.Trim();
            if (!useInternalApi && suites.Length > 0 && suites != "*") {
                throw new ProtocolException(278, "SSLEnabledCipherSuites requires UseInternalSecurityAPI.");
            }
        }

        // 088's ChannelBase.rj (ProcessEvents): one wait cycle of up to the given milliseconds on the component's lock and its
        // timer hook, then the kept error is thrown
        internal virtual void JL(int milliseconds) {
            CollectionHelper.t(s, milliseconds);
            CheckTimeouts(milliseconds);
            ProtocolException error = pendingError;
            if (error != null) {
                pendingError = null;
                throw error;
            }
        }

        // 088's ChannelBase.vQ: keeps an error that arose on the engine's thread (an accept or a receive) for the next wait
        public void qU(Exception error) { pendingError = error == null ? null : error as ProtocolException ?? new ProtocolException(error); }
    }

    // the engine's socket as TcpConnection is one: it has SetLocalHost(string)
    internal partial interface IConnection {
        void SetLocalHost(string host);
    }

    internal static class ConnectionCalls {
        // 088's TcpSocketNames.Le (TcpSocket.SetLocalHost): hands the local host to the socket, when one is made
        public static void IM(this IConnection socket, string host) {
            if (socket != null) {
                socket.SetLocalHost(host);
            }
        }
    }

    internal partial class Buffers {
        // 088's ChannelBase.syncRoot: the component's lock, which its waits and wake-ups use
        public readonly object s = new object();
    }

    internal static partial class CollectionHelper {
        // 088's LockHelper.f(obj, ms): waits up to so many milliseconds for a signal on the lock
        public static void t(object syncRoot, int milliseconds) {
            lock (syncRoot) {
                Monitor.Wait(syncRoot, milliseconds);
            }
        }

        // 088's LockHelper.f(obj): wakes every thread waiting on the lock
        public static void W(object syncRoot) {
            lock (syncRoot) {
                Monitor.PulseAll(syncRoot);
            }
        }

        // 088's DictionaryUtil.R: the default host, this machine's name
        public static string H() { return System.Net.Dns.GetHostName(); }

        // 088's DictionaryUtil.T: the local port of a bound socket
        public static int S(System.Net.Sockets.Socket socket) { return ((System.Net.IPEndPoint)socket.LocalEndPoint).Port; }

        // 088's DictionaryUtil.D: the local address of a bound socket
        public static string R(System.Net.Sockets.Socket socket) { return ((System.Net.IPEndPoint)socket.LocalEndPoint).Address.ToString(); }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.M: the text split at any separator character, no empty pieces
        public static string[] MF(string text, string separators, bool trim) { return StringUtil.TO(text, trim, separators); }

        // 088's StringUtil2.T: a text, "" for null
        public static string i(string text) { return text ?? ""; }
    }

    // 088's gSF.w: the wildcard address of a family the system supports
    internal static class AddressUtil {
        public static System.Net.IPAddress j() {
            return System.Net.Sockets.Socket.OSSupportsIPv4 ? System.Net.IPAddress.Any : System.Net.IPAddress.IPv6Any;
        }
    }
}
