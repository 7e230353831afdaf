// SocketConnectionBase: the buffered socket under TcpConnection, whose readable twin is 088's BufferedSocketConnection (the
// base of 088's TcpSocket), holding only what TcpConnection calls: the engine (dsd) it reports to, the socket (Y), the
// receive ring (dsi with read/scan/write positions dsk/dsl/dsm), the connection state (dsn: 0 none, 1 up, 2 closing), the
// open/close (Fn), the delivery of buffered input in chunks (Ta) and the engine's events. Line mode and delimiters, which
// nothing in 089 sets, are not held here.
using System;
using System.Net.Sockets;
using System.Threading;

namespace ODataProvider {
    internal abstract class SocketConnectionBase : Buffers {
        // 088's Host: the owning engine
        protected ProtocolEngine dsd;
        // 088's CurrentSocket
        protected Socket Y;
        // 088's BaseSocket: a socket given at construction, used by the next connect
        protected Socket dse;
        // 088's WriteReady: a write may go on without blocking
        protected bool dsf;
        // 088's BlockingWrites
        protected bool e = true;
        // 088's AutoProcess: buffered input is delivered
        protected bool dsh = true;
        // 088's UserValue: the bytes the last send wrote
        protected int dsg;
        // 088's ReceiveBuffer (65537: one slot stays empty, so dsk == dsm means empty)
        protected byte[] dsi = new byte[65537];
        // 088's DirectBuffer
        protected byte[] dsj;
        // 088's ReadPos, ScanPos, WritePos
        protected int dsk, dsl, dsm;
        // 088's ConnectionState
        protected int dsn;
        // 088's DataReceived: no receive is in flight
        protected bool dso;
        // 088's Closing: a send is in progress
        protected bool O;
        // 088's WorkerThread: the thread of the send in progress
        protected Thread dsp;
        // 088's CloseReason
        protected ProtocolException dsq;
        // 088's IsClosed: close once the input is consumed
        protected bool dsr;
        // 088's DeferredClose
        protected bool dss;
        // 088's RateBytes, RateSampleStart
        protected long dsy, dtb;
        // 088's SinkBuffer, DataSink
        protected byte[] dth;
        protected ReceiveSink dtg;

        private int connectMode;
        private int readChunkSize = 2048;
        private bool processing;
        private bool ready;
        private bool reconnecting;
        private bool autoReceive = true;
        private long rateLimit;
        private long rateWindowStart;
        private long totalBytesReceived;

        // 088's BufferedSocketConnection(host, baseSocket, lockObject): the connection shares the engine's lock unless one is given
        protected SocketConnectionBase(ProtocolEngine engine, Socket socket, object syncRoot) : base(engine, syncRoot ?? engine.s) {
            dsd = engine;
            dse = socket;
        }

        // 088's Dispose(bool): the engine and the given socket dropped
        public virtual void ReleaseResources(bool disposing) {
            dsd = null;
            dse = null;
        }

        // 088's GetReady, GetReconnecting, GetAutoReceive
        protected bool na() { return ready; }

        protected bool nk() { return reconnecting; }

        protected bool nV() { return autoReceive; }

        // 088's IsConnected
        protected bool v() {
            lock (s) {
                return dsn == 1;
            }
        }

        // 088's HasData (TcpSocket.IsOpen, 089's IsDebugEnabled): unread input in the ring
        public new bool N() { return dsk != dsm; }

        // 088's GetFreeSpace: the contiguous free run after the write position
        protected int K() {
            if (dsm >= dsk) {
                return dsi.Length - dsm - (dsk == 0 ? 1 : 0);
            }
            return dsk - dsm - 1;
        }

        // 088's WrapIndex
        protected int C(int position, int delta) {
            int result = position + delta;
            if (result < 0) {
                result += dsi.Length;
            }
            else if (result >= dsi.Length) {
                result -= dsi.Length;
            }
            return result;
        }

        // 088's Connect(open, wait): opens (waiting for the connection unless wait is false) or closes it
        public void Fn(bool open, bool wait) {
            if (!open) {
                if (Y == null) {
                    return;
                }
                m();
                Yn(dsq);
                return;
            }
            connectMode = wait ? 0 : 1;
            dsf = false;
            try {
                Connect();
                if (connectMode == 0) {
                    while (!v()) {
                        if (Y == null) {
                            throw new ProtocolException(1120, "Connection dropped by remote host.");
                        }
                        dsd.ha();
                    }
                }
            }
            catch (ProtocolException) {
                bool notify = dsn == 2 && N();
                m();
                if (notify) {
                    Yn(dsq);
                }
                throw;
            }
        }

        // 088's ResetState: the sink dropped, the transport reset
        protected void m() {
            lock (s) {
                dtg = null;
                dth = null;
                Disconnect();
            }
        }

        // 088's CompleteClose: the connect done (a waiting Fn woken); reported to the engine, auto-processing on again (088's
        // ChannelBase sets it at each connect)
        protected void X() {
            if (connectMode == 0) {
                CollectionHelper.W(s);
            }
            dsd.Jh(0);
            dsh = true;
            dsd.OnConnected(0, "OK");
            if (Y != null) {
                TG();
            }
        }

        // 088's HandleError: a connect error, kept for a waiting Fn and reported
        protected void X(ProtocolException error) {
            if (connectMode == 0 && dsd.hdw == null) {
                dsd.hdw = error;
            }
            dsd.OnConnected(error == null ? 0 : error.m(), error == null ? "OK" : error.Message);
            CollectionHelper.W(s);
        }

        // 088's ThrottleReceive: waits while the receive rate is over the limit
        protected void Q() {
            long rate = CurrentRate();
            while (rate >= 0L && rate > rateLimit) {
                dsd.ha();
                rate = CurrentRate();
            }
        }

        // 088's GetCurrentRate: bytes per second over the window, -1 when no limit is set
        private long CurrentRate() {
            lock (s) {
                long now = Clock2.t();
                if (now - dtb > 60000L) {
                    rateWindowStart = dtb = now;
                    dsy = 0L;
                }
                if (rateLimit <= 0L) {
                    return -1L;
                }
                if (now - rateWindowStart <= 0) {
                    return 0L;
                }
                return (long)(Math.Max(dsy, 0L) / ((now - rateWindowStart) / 1000.0));
            }
        }

        // 088's OnBytesReceived: received bytes into the ring (or the sink), reported; 0 or less: the peer closed
        protected void E(int count) {
            try {
                if (count > 0) {
                    totalBytesReceived += count;
                    if (dtg != null) {
                        dtg.Feed(dth, 0, count);
                        count = 0;
                    }
                    else {
                        dsd.B(1, dsi, dsm, count);
                    }
                    dsm = C(dsm, count);
                    dso = true;
                }
                else if (dsn != 0) {
                    dsn = 2;
                }
                Ta();
            }
            catch {
            }
        }

        // 088's ProcessInput (ProcessBuffer(true)): the buffered input delivered in chunks; when closing and drained, the close is told
        protected void Ta() {
            if (dsn == 0) {
                return;
            }
            if (processing) {
                CollectionHelper.W(s);
                return;
            }
            processing = true;
            try {
                object socket = Y;
                while (socket == Y && dsh && N()) {
                    int length = Math.Min(C(dsm, -dsk), readChunkSize);
                    byte[] data = new byte[length];
                    for (int i = 0; i < length; i++) {
                        data[i] = dsi[C(dsk, i)];
                    }
                    dsk = dsl = C(dsk, length);
                    dsd.Jh(length);
                    dsd.OnDataReceived(data, false);
                }
            }
            finally {
                processing = false;
                if (dsr && dss && !N()) {
                    dss = false;
                    Fn(false, false);
                }
            }
            if (dsn == 2 && !N()) {
                m();
                Yn(dsq);
                dsq = null;
            }
            if (dsn == 1) {
                ReceiveData();
            }
        }

        // 088's TryReceive/BeginConnect/OnReset/StartSinkReceive/WriteBytes: the transport's part
        protected virtual void Connect() { throw new NotSupportedException(); }

        protected virtual void Disconnect() { throw new NotSupportedException(); }

        public virtual void ReceiveData() { throw new NotSupportedException(); }

        public virtual void SendData(byte[] buffer, int offset, int length, int mode, bool blocking) { throw new NotSupportedException(); }

        // 088's NotifyClosed (ChannelBase.Wi): the close told to the engine
        public virtual void Yn(ProtocolException error) {
            if (dsd != null) {
                dsd.OnDisconnected(error == null ? 0 : error.m(), error == null ? "OK" : error.Message);
                CollectionHelper.W(s);
            }
        }

        // 088's TcpSocket blocking state (IConnection.nO): whether a send waits until it is written
        public bool nO() { lock (s) { return Y != null ? Y.Blocking : e; } }

        // 088's NotifyFailure (ChannelBase.Wr): an error of a read or write told to the engine
        public virtual void YT(ProtocolException error) {
            dsd.OnError(error.m(), error.Message);
            CollectionHelper.W(s);
        }

        // 088's NotifyDisconnect (ChannelBase.rw): ready to send
        public virtual void TG() { dsd.OnReadyToSend(); }

        // 088's NotifyWouldBlock (ChannelBase.rD, empty)
        public virtual void l() { }

        // 088's NotifyOutput (ChannelBase.tH): the engine has no event for sent bytes
        public virtual void Fw(int count, byte[] data) { }
    }

    // 088's IDataSink as far as the socket calls it: whether it holds decoded data (YU), that data read out (VV), raw bytes fed
    internal interface ReceiveSink {
        bool YU();

        int VV(byte[] buffer, int offset, int count);

        void Feed(byte[] buffer, int offset, int count);
    }

    internal abstract partial class ProtocolEngine {
        private int lastCount;
        private string uiCulture = "";
        private string culture = "";

        // 088's ChannelBase.iV: whether the socket reads into a buffer of its own
        public bool SD;

        // 088's ChannelBase.XA: a log line
        public void OD(int level, string message, string type) { OnLog(level, message, type); }

        // 088's ChannelBase.VZ: whether the connection goes through a firewall; the engine keeps no firewall settings
        public bool UZ() { return false; }

        // 088's ChannelBase.k/q: the UI and formatting cultures of the component (nothing in 089 sets them)
        public string A() { return uiCulture; }

        public string P() { return culture; }

        // 088's ChannelBase.f(direction, data, offset, length): a trace hook of raw bytes; the base does nothing
        public virtual void B(int direction, byte[] data, int offset, int length) { }

        // 088's ChannelBase.rs: the byte count of the last transfer
        public void Jh(int count) { lastCount = count; }
    }

    internal partial class Buffers {
        // 088's EmptyBytes.k (IgnoreLocalBindFailure): a failed bind to port 0 is let through
        public static bool IgnoreLocalBindFailure;

        public static bool t() { return IgnoreLocalBindFailure; }
    }

    internal static partial class EmptyBytes {
        // 088's ByteConstants.l: the OS major version
        public static int A() { return Environment.OSVersion.Version.Major; }
    }

    internal static partial class CollectionHelper {
        // 088's DictionaryUtil.b: a host's address (a literal as is), of the family asked
        public static System.Net.IPAddress y(string host, bool ipv6) {
            if (System.Net.IPAddress.TryParse(host, out System.Net.IPAddress address)) {
                return address;
            }
            AddressFamily family = ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
            foreach (System.Net.IPAddress candidate in System.Net.Dns.GetHostAddresses(host)) {
                if (candidate.AddressFamily == family) {
                    return candidate;
                }
            }
            throw new ProtocolException(102, "No " + (ipv6 ? "IPv6" : "IPv4") + " address for " + host + ".");
        }
    }
}

namespace ODataProvider {
    internal abstract partial class ConnectionBase {
        // 088's ChannelBase.p (getLogFile), which TcpConnection's connect checks after an error 303: 089's components keep no log file
        public string H() { return ""; }
    }
}
