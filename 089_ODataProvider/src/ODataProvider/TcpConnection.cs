/*
 * Manages one client TCP socket for the protocol engine. It stores host, port and socket-option
 * settings, resolves host names on worker threads, connects on a background thread, and moves data
 * with asynchronous receives and polled sends. Setters store a value and, when a socket exists,
 * also push it to that socket; ApplySocketOptions pushes every stored value once OnConnected finds
 * the socket connected. Connect chooses the addresses, using the nested HappyEyeballsConnector
 * when IPVersion is 3, and hands the socket to ConnectWorker, which binds, connects and calls
 * OnConnected. Sends, receives and their callbacks share flags and the socket in Y under lock s.
 * The background threads compare the socket they were started for with Y and stop when it has
 * changed.
 */
namespace ODataProvider
{
    /// <summary>
    /// Settings live in plain fields so they can be set before any socket exists. Most accessors
    /// take lock s; the IP version accessors do not.
    /// </summary>
    internal sealed class TcpConnection : SocketConnectionBase, IConnection
    {
        /// <summary>
        /// When above zero, SendData passes this to dsd.JL between failed write polls. At the
        /// default -1, or at zero, it calls dsd.ha instead.
        /// </summary>
        public int idleWaitSeconds = -1;

        /// <summary>
        /// Identity token for the current remote-name lookup. SetRemoteHost creates a new object
        /// for each lookup, and ResolveRemoteHost writes nothing unless it is handed this same
        /// object.
        /// </summary>
        private object remoteResolveToken;

        /// <summary>
        /// Remote address used by Connect. It stays null until SetRemoteHost parses or resolves a
        /// name, and Connect refuses to run while it is null.
        /// </summary>
        private System.Net.IPAddress remoteAddress;

        /// <summary>
        /// Identity token for the current local-name lookup, checked by ResolveLocalHost in the
        /// same way as the remote token.
        /// </summary>
        private object localResolveToken;

        /// <summary>
        /// Local bind address. Null means Connect picks the wildcard address of the chosen family.
        /// </summary>
        private System.Net.IPAddress localAddress;

        /// <summary>
        /// The name or literal given to SetRemoteHost. GetRemoteHost reports it when the socket has
        /// no end point, and Connect passes it to the HappyEyeballs connector.
        /// </summary>
        private string remoteHost = "";

        /// <summary>
        /// Created by SetIPVersion(3) and set to null for every other version. The HappyEyeballs
        /// branches in Connect and ConnectWorker run only when GetIPVersion() is 3, so they find it
        /// set.
        /// </summary>
        private TcpConnection.HappyEyeballsConnector happyEyeballs;

        private int remotePort;

        /// <summary>
        /// Chooses the address family: it decides the wildcard local address in Connect and which
        /// DNS answer the resolvers prefer. With IPVersion 2 it is overwritten from the resolved
        /// remote address's family.
        /// </summary>
        private bool useIPv6;

        /// <summary>
        /// Holds 0 to 3 as accepted by SetIPVersion; SetIPv6Enabled writes 1 or 0. Values 1 and 2
        /// turn useIPv6 on, 2 lets the remote address's family decide it, and 3 enables the
        /// HappyEyeballsConnector path.
        /// </summary>
        private int ipVersion;

        private int localPort;

        /// <summary>
        /// Seconds passed to LingerOption. With 0, both SetLinger(true) and ApplySocketOptions turn
        /// lingering off instead of lingering for zero seconds.
        /// </summary>
        private int lingerTime;

        /// <summary>
        /// Applied to the socket as the TCP NoDelay option by SetDebug and ApplySocketOptions. If
        /// applying it fails, the value is read back from NoDelay.
        /// </summary>
        private bool debugEnabled;

        private bool keepAlive;

        /// <summary>
        /// keepAliveTime and keepAliveInterval are milliseconds written into the KeepAliveValues
        /// control block by ApplyKeepAlive. Zero means that block uses 7200000 or 1000 instead.
        /// </summary>
        private int keepAliveTime;

        private int keepAliveInterval;

        /// <summary>
        /// True from the start of ConnectWorker until OnConnected runs. While it is set and the
        /// socket is not yet connected, Disconnect skips both Shutdown calls.
        /// </summary>
        private bool connecting;

        /// <summary>
        /// The defaults depend on EmptyBytes.A(). When it returns less than 6, both sizes are 65536
        /// bytes; otherwise receive is 1048576 and send is 262144. ApplySocketOptions applies them
        /// only when they exceed 2048.
        /// </summary>
        private int receiveBufferSize = (EmptyBytes.A() < 6) ? 65536 : 1048576;

        private int sendBufferSize = (EmptyBytes.A() < 6) ? 65536 : 262144;

        /// <summary>
        /// Defaults to true. Together with lingerTime 0, this produces LingerOption(false, 0) when
        /// applied.
        /// </summary>
        private bool linger = true;

        private string localHost = "";

        /// <summary>
        /// A single SocketAsyncEventArgs reused for every receive on one socket. Its UserToken
        /// records that socket, so EnsureReceiveArgs can tell when Y has been replaced.
        /// </summary>
        private System.Net.Sockets.SocketAsyncEventArgs receiveArgs;

        /// <summary>
        /// Microseconds passed to Socket.Poll in SendData's blocking write wait. The default 1000
        /// checks writability for 1 ms before yielding to dsd.
        /// </summary>
        public int pollTimeout = 1000;

        /// <summary>
        /// Disposes the receive event args before the base class releases the rest. Setting the
        /// field to null keeps Disconnect from disposing them a second time.
        /// </summary>
        public override void ReleaseResources(bool disposing)
        {
            if (receiveArgs != null)
            {
                receiveArgs.Dispose();
                receiveArgs = null;
            }
            base.ReleaseResources(disposing);
        }

        /// <summary>
        /// Handed to WaitForWritable. Socket is the socket current when the wait began, so the
        /// worker quits once Y changes. Cancelled starts as SendData's blocking flag and, while
        /// true, suppresses the dsd.JL and TG calls.
        /// </summary>
        private sealed class PollState
        {
            public object Socket;

            public bool Cancelled;

            public PollState(object socket, bool cancelled)
            {
                Socket = socket;
                Cancelled = cancelled;
            }
        }

        /// <summary>
        /// Remembers, for one pair of host strings, whether the address family has already been
        /// decided. SetAddresses decides at once when a literal address is involved; otherwise
        /// Connect calls TryConnect. ConnectWorker later records the outcome with SetResult and
        /// SetPreferIPv6, or clears it with Reset.
        /// </summary>
        private sealed class HappyEyeballsConnector
        {
            /// <summary>
            /// These are set only by a successful TryConnect and cleared by SetAddresses when the
            /// hosts change. Connect reuses them when they are present.
            /// </summary>
            public System.Net.IPAddress connectedLocalAddress;

            public System.Net.IPAddress connectedRemoteAddress;

            /// <summary>
            /// True when no trial connect is needed for the current hosts, so Connect skips
            /// TryConnect.
            /// </summary>
            private bool hasResult;

            private bool preferIPv6;

            private string localHost = "";

            private string remoteHost = "";

            private int attemptDelay = 300;

            public bool HasResult()
            {
                return hasResult;
            }

            public void SetResult(bool value)
            {
                hasResult = value;
            }

            public bool IsPreferIPv6()
            {
                return preferIPv6;
            }

            public void SetPreferIPv6(bool value)
            {
                preferIPv6 = value;
            }

            public System.Net.IPAddress GetLocalAddress()
            {
                return connectedLocalAddress;
            }

            public System.Net.IPAddress GetRemoteAddress()
            {
                return connectedRemoteAddress;
            }

            /// <summary>
            /// Does nothing when both strings equal the stored ones, so an earlier result survives
            /// repeated connects to the same hosts. For new hosts it drops the stored addresses and
            /// decides from literals. A literal IP on either side gives hasResult true, with
            /// preferIPv6 true only for an IPv6 remote literal. Names only, or an empty local host
            /// with a remote name, give hasResult false and preferIPv6 true, so Connect tries
            /// TryConnect. Example: empty local and an IPv6 literal remote give hasResult true and
            /// preferIPv6 true with no stored addresses, so Connect keeps its own remoteAddress.
            /// </summary>
            public void SetAddresses(string local, string remote)
            {
                if (!localHost.Equals(local) || !remoteHost.Equals(remote))
                {
                    localHost = local;
                    remoteHost = remote;
                    connectedLocalAddress = null;
                    connectedRemoteAddress = null;
                    bool localEmpty = local.Length == 0;
                    bool localIsIPv4 = IsIPv4Address(local);
                    bool localIsIPv6 = IsIPv6Address(local);
                    bool remoteIsIPv4 = IsIPv4Address(remote);
                    bool remoteIsIPv6 = IsIPv6Address(remote);
                    if (localEmpty && (remoteIsIPv4 || remoteIsIPv6))
                    {
                        hasResult = true;
                        preferIPv6 = remoteIsIPv6;
                    }
                    else if (!localEmpty && (localIsIPv4 || localIsIPv6 || remoteIsIPv4 || remoteIsIPv6))
                    {
                        hasResult = true;
                        preferIPv6 = remoteIsIPv6;
                    }
                    else
                    {
                        hasResult = false;
                        preferIPv6 = true;
                    }
                }
            }

            /// <summary>
            /// Also clears the stored host strings, so the next SetAddresses with non-empty hosts
            /// recomputes even when the hosts are unchanged.
            /// </summary>
            public void Reset()
            {
                hasResult = false;
                preferIPv6 = false;
                localHost = "";
                remoteHost = "";
            }

            /// <summary>
            /// Resolves both names through CollectionHelper.y with true, creates a stream socket of
            /// the remote's family and binds it to the local address (IPv6Any when localHost is
            /// empty). It then connects synchronously. On success it records both addresses, sets
            /// hasResult and preferIPv6 to true and returns the connected socket. Any exception
            /// from resolving, binding or connecting sets preferIPv6 to false and returns null, and
            /// Connect then resolves again with false.
            /// </summary>
            public System.Net.Sockets.Socket TryConnect(int localPort, int remotePort, bool reuseAddress)
            {
                System.Net.IPAddress local = System.Net.IPAddress.IPv6Any;
                System.Net.IPAddress remote = null;
                try
                {
                    if (!StringHelper.ia(localHost))
                    {
                        local = CollectionHelper.y(localHost, true);
                    }
                    remote = CollectionHelper.y(remoteHost, true);
                    System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(remote.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                    if (reuseAddress)
                    {
                        socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
                    }
                    socket.Bind((System.Net.EndPoint)new System.Net.IPEndPoint(local, localPort));
                    socket.Connect((System.Net.EndPoint)new System.Net.IPEndPoint(remote, remotePort));
                    preferIPv6 = true;
                    hasResult = true;
                    connectedLocalAddress = local;
                    connectedRemoteAddress = remote;
                    return socket;
                }
                catch (System.Exception)
                {
                    preferIPv6 = false;
                    return null;
                }
            }

            /// <summary>
            /// Empty or unparsable strings are not literals. A parsed address counts only if its
            /// family is InterNetworkV6.
            /// </summary>
            private bool IsIPv6Address(string value)
            {
                if (value.Length == 0)
                {
                    return false;
                }
                System.Net.IPAddress address = null;
                if (!System.Net.IPAddress.TryParse(value, out address))
                {
                    return false;
                }
                return address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
            }

            /// <summary>
            /// Same test as IsIPv6Address, but for the InterNetwork family.
            /// </summary>
            private bool IsIPv4Address(string value)
            {
                if (value.Length == 0)
                {
                    return false;
                }
                System.Net.IPAddress address = null;
                if (!System.Net.IPAddress.TryParse(value, out address))
                {
                    return false;
                }
                return address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
            }
        }

        /// <summary>
        /// Carries the owner and event args into a parameterless ThreadStart. It is used when
        /// ReceiveAsync completes synchronously and raises no Completed event.
        /// </summary>
        private sealed class ReceiveState
        {
            public System.Net.Sockets.SocketAsyncEventArgs Args;

            public TcpConnection owner;

            internal void RunReceive()
            {
                owner.OnReceiveCompleted(owner, Args);
            }
        }

        /// <summary>
        /// Carries the owner and poll token into the thread that SendData starts when a send must
        /// wait for the socket to become writable.
        /// </summary>
        private sealed class SendWaitState
        {
            public PollState Token;

            public TcpConnection owner;

            internal void RunWaitForWritable()
            {
                owner.WaitForWritable(Token);
            }
        }

        /// <summary>
        /// All setup happens in the base class. The fields above keep their defaults until the
        /// setters run.
        /// </summary>
        internal TcpConnection(ProtocolEngine engine, System.Net.Sockets.Socket socket, object state)
            : base(engine, socket, state)
        {
        }

        /// <summary>
        /// While the socket has a remote end point, returns that numeric address rather than the
        /// configured name. Otherwise it returns the string given to SetRemoteHost. Failures
        /// reading the end point are rethrown as ProtocolException.
        /// </summary>
        public string GetRemoteHost()
        {
            lock (s)
            {
                if (Y != null && Y.RemoteEndPoint != null)
                {
                    try
                    {
                        return ((System.Net.IPEndPoint)Y.RemoteEndPoint).Address.ToString();
                    }
                    catch (System.Exception ex)
                    {
                        throw new ProtocolException(ex);
                    }
                }
                return remoteHost;
            }
        }

        /// <summary>
        /// For a literal IP address no lookup is done. For a host name, the caller blocks in the
        /// dsd.ha() loop until ResolveRemoteHost sets remoteAddress or hdw records a failure.
        /// </summary>
        public void SetRemoteHost(string host)
        {
            lock (s)
            {
                // Any socket in Y, connected or still connecting, blocks the change with error
                // 101.
                if (Y != null)
                {
                    throw new ProtocolException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
                // Null is stored as empty. An empty host leaves remoteAddress null, which makes
                // Connect fail with error 102.
                remoteHost = ((host == null) ? "" : host);
                remoteAddress = null;
                if (remoteHost.Length == 0)
                {
                    return;
                }
                if (System.Net.IPAddress.TryParse(remoteHost, out remoteAddress))
                {
                    // With IPVersion 2, the literal's family decides useIPv6. A local address of
                    // the other family is dropped, so Connect falls back to the matching wildcard.
                    if (ipVersion == 2)
                    {
                        useIPv6 = remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
                        if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily)
                        {
                            localAddress = null;
                        }
                    }
                    return;
                }
                // TryParse leaves its out value null on failure; it is cleared explicitly here
                // before the wait loop tests it.
                remoteAddress = null;
                // A fresh token per lookup, read by the worker from the field. The finally clears
                // it once the wait ends, whether it ended by success or by an exception.
                remoteResolveToken = new object();
                try
                {
                    dsd.ek();
                    new System.Threading.Thread(new System.Threading.ThreadStart(ResolveRemoteHostWorker)).Start();
                    while (remoteAddress == null && dsd.hdw == null)
                    {
                        dsd.ha();
                    }
                }
                finally
                {
                    remoteResolveToken = null;
                }
            }
        }

        /// <summary>
        /// Port of the live remote end point when one exists, otherwise the stored value.
        /// </summary>
        public int GetRemotePort()
        {
            lock (s)
            {
                if (Y != null && Y.RemoteEndPoint != null)
                {
                    try
                    {
                        return ((System.Net.IPEndPoint)Y.RemoteEndPoint).Port;
                    }
                    catch (System.Exception ex)
                    {
                        throw new ProtocolException(ex);
                    }
                }
                return remotePort;
            }
        }

        /// <summary>
        /// Prefers the live local end point, then the configured local host. With neither, it
        /// returns the machine name from Dns.GetHostName.
        /// </summary>
        public string GetLocalHost()
        {
            lock (s)
            {
                if (Y != null && Y.LocalEndPoint != null)
                {
                    try
                    {
                        return ((System.Net.IPEndPoint)Y.LocalEndPoint).Address.ToString();
                    }
                    catch (System.Exception ex)
                    {
                        throw new ProtocolException(ex);
                    }
                }
                if (this.localHost.Length > 0)
                {
                    return this.localHost;
                }
                return System.Net.Dns.GetHostName();
            }
        }

        /// <summary>
        /// Works like SetRemoteHost for the local side. A socket in Y raises error 1119, and
        /// literals are parsed at once. A name is resolved by ResolveLocalHostWorker on a
        /// thread-pool task while this call loops on dsd.ha() until localAddress is set or dsd.hdw
        /// holds a failure.
        /// </summary>
        public void SetLocalHost(string host)
        {
            lock (s)
            {
                if (Y != null)
                {
                    string message = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new ProtocolException(1119, message);
                }
                if (host == null)
                {
                    host = "";
                }
                this.localHost = host;
                localAddress = null;
                if (this.localHost.Length == 0)
                {
                    return;
                }
                if (System.Net.IPAddress.TryParse(this.localHost, out localAddress))
                {
                    return;
                }
                localResolveToken = new object();
                try
                {
                    dsd.ek();
                    System.Threading.Tasks.Task.Run((System.Action)this.ResolveLocalHostWorker);
                    while (localAddress == null && dsd.hdw == null)
                    {
                        dsd.ha();
                    }
                }
                finally
                {
                    localResolveToken = null;
                }
            }
        }

        /// <summary>
        /// Port of the live local end point when one exists, otherwise the stored value.
        /// </summary>
        public int GetLocalPort()
        {
            lock (s)
            {
                if (Y != null && Y.LocalEndPoint != null)
                {
                    try
                    {
                        return ((System.Net.IPEndPoint)Y.LocalEndPoint).Port;
                    }
                    catch (System.Exception ex)
                    {
                        throw new ProtocolException(ex);
                    }
                }
                return localPort;
            }
        }

        /// <summary>
        /// The port is stored as given. An out-of-range value surfaces later, when ConnectWorker
        /// builds the remote IPEndPoint and the connect fails with error 700.
        /// </summary>
        public void SetRemotePort(int port)
        {
            lock (s)
            {
                if (Y == null)
                {
                    remotePort = port;
                    return;
                }
                string message = "Cannot change the RemotePort at this time. A connection is in progress.";
                throw new ProtocolException(100, message);
            }
        }

        /// <summary>
        /// A value of 0 lets ConnectWorker choose: either the port scan from 512 when na() is true,
        /// or a bind to port 0.
        /// </summary>
        public void SetLocalPort(int port)
        {
            lock (s)
            {
                if (Y != null)
                {
                    string message = "Cannot change the LocalPort at this time. A connection is in progress.";
                    throw new ProtocolException(106, message);
                }
                localPort = port;
            }
        }

        /// <summary>
        /// Maps onto IPVersion 1 or 0 without touching happyEyeballs. The HappyEyeballs branches
        /// test GetIPVersion() and so stay off.
        /// </summary>
        public void SetIPv6Enabled(bool value)
        {
            useIPv6 = value;
            ipVersion = (value ? 1 : 0);
        }

        public bool IsIPv6Enabled()
        {
            return useIPv6;
        }

        /// <summary>
        /// Accepts 0 to 3 and throws a plain System.Exception for anything else. Example: 2 sets
        /// useIPv6 true until a resolved remote address says otherwise. 3 sets it false and creates
        /// a fresh connector, discarding any earlier result.
        /// </summary>
        public void SetIPVersion(int value)
        {
            if (value != 0 && value != 1 && value != 2 && value != 2 && value != 3)
            {
                throw new System.Exception("Invalid IPVersion value.");
            }
            ipVersion = value;
            useIPv6 = value == 1 || value == 2;
            happyEyeballs = ((ipVersion == 3) ? new TcpConnection.HappyEyeballsConnector() : null);
        }

        public int GetIPVersion()
        {
            return ipVersion;
        }

        /// <summary>
        /// Returns the length of the dsi array, which SetReceiveBufferSize allocates, not a count
        /// read from the socket.
        /// </summary>
        public int GetReceiveAvailable()
        {
            lock (s)
            {
                return dsi.Length;
            }
        }

        /// <summary>
        /// Refused with error 0 only once the socket is connected; before that it also sets the
        /// option on the unconnected socket. It reallocates dsi and dth at the new size, so any
        /// bytes they held are discarded. Unlike ApplySocketOptions, it also applies sizes of 2048
        /// or less.
        /// </summary>
        public void SetReceiveBufferSize(int size)
        {
            lock (s)
            {
                if (Y != null && Y.Connected)
                {
                    throw new ProtocolException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
                }
                if (Y != null)
                {
                    Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, size);
                }
                this.receiveBufferSize = size;
                dsi = new byte[size];
                dth = new byte[size];
            }
        }

        /// <summary>
        /// Variant usable while connected. On the live socket, sizes of 2048 bytes or less and any
        /// socket errors are ignored, and the buffers are not reallocated. The stored size is
        /// updated either way for the next ApplySocketOptions.
        /// </summary>
        public void ApplyReceiveBufferSize(int size)
        {
            lock (s)
            {
                if (Y != null && Y.Connected)
                {
                    try
                    {
                        if (size > 2048)
                        {
                            Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, size);
                        }
                    }
                    catch
                    {
                    }
                }
                this.receiveBufferSize = size;
            }
        }

        public int GetReceiveBufferSize()
        {
            lock (s)
            {
                return this.receiveBufferSize;
            }
        }

        /// <summary>
        /// Send-side counterpart of ApplyReceiveBufferSize, with the same 2048-byte floor for the
        /// live socket and errors swallowed.
        /// </summary>
        public void ApplySendBufferSize(int size)
        {
            lock (s)
            {
                if (Y != null && Y.Connected)
                {
                    try
                    {
                        if (size > 2048)
                        {
                            Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, size);
                        }
                    }
                    catch
                    {
                    }
                }
                sendBufferSize = size;
            }
        }

        public int GetSendBufferSize()
        {
            lock (s)
            {
                return sendBufferSize;
            }
        }

        /// <summary>
        /// The value is not stored. It reaches the socket only if v() is true at the time of the
        /// call, and a failure raises error 202.
        /// </summary>
        public void SetOutOfBandInline(bool value)
        {
            lock (s)
            {
                if (v())
                {
                    try
                    {
                        Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, (value ? 1 : 0));
                    }
                    catch (System.Exception ex)
                    {
                        string message = "Could not set OutOfBand: " + ex.Message;
                        throw new ProtocolException(202, message);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the live option; returns false whenever v() is false.
        /// </summary>
        public bool GetOutOfBandInline()
        {
            lock (s)
            {
                if (v())
                {
                    return (int)Y.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline) != 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Translates the flag into a LingerOption. True with lingerTime 0 gives (false, 0), a
        /// normal close without lingering. True with lingerTime 5 gives (true, 5), so Close can
        /// wait up to 5 seconds for queued data. False gives (true, 0), so Close resets the
        /// connection and drops unsent data. Errors on the live socket are ignored, and the flag is
        /// stored for ApplySocketOptions either way.
        /// </summary>
        public void SetLinger(bool value)
        {
            lock (s)
            {
                if (Y != null && Y.Connected)
                {
                    try
                    {
                        System.Net.Sockets.LingerOption option = null;
                        if (value)
                        {
                            if (lingerTime == 0)
                            {
                                option = new System.Net.Sockets.LingerOption(false, 0);
                            }
                            else
                            {
                                option = new System.Net.Sockets.LingerOption(true, lingerTime);
                            }
                        }
                        else
                        {
                            option = new System.Net.Sockets.LingerOption(true, 0);
                        }
                        Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, (object)option);
                    }
                    catch
                    {
                    }
                }
                this.linger = value;
            }
        }

        public bool GetLinger()
        {
            lock (s)
            {
                return this.linger;
            }
        }

        /// <summary>
        /// Re-applies the current linger flag, so a new time takes effect at once on a connected
        /// socket.
        /// </summary>
        public void SetLingerTime(int value)
        {
            lingerTime = value;
            SetLinger(this.linger);
        }

        public int GetLingerTime()
        {
            lock (s)
            {
                return lingerTime;
            }
        }

        /// <summary>
        /// When Buffers.N() is true, value is true and a time or interval is positive, it writes
        /// the three 4-byte fields of the KeepAliveValues block: on flag, idle time and probe
        /// interval in milliseconds. Unset parts become 7200000 and 1000. Example: time 0 with
        /// interval 5000 writes 1, 7200000, 5000. Otherwise only the plain KeepAlive option is
        /// toggled. Socket errors are swallowed, and keepAlive is stored regardless.
        /// </summary>
        public void ApplyKeepAlive(bool value)
        {
            lock (s)
            {
                if (Y != null && Y.Connected)
                {
                    try
                    {
                        if ((Buffers.N() & value) && (keepAliveTime > 0 || keepAliveInterval > 0))
                        {
                            byte[] values = new byte[12];
                            System.BitConverter.GetBytes((uint)(value ? 1 : 0)).CopyTo(values, 0);
                            System.BitConverter.GetBytes((uint)((keepAliveTime > 0) ? keepAliveTime : 7200000)).CopyTo(values, 4);
                            System.BitConverter.GetBytes((uint)((keepAliveInterval > 0) ? keepAliveInterval : 1000)).CopyTo(values, 8);
                            Y.IOControl(System.Net.Sockets.IOControlCode.KeepAliveValues, values, null);
                        }
                        else
                        {
                            Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, (value ? 1 : 0));
                        }
                    }
                    catch
                    {
                    }
                }
                keepAlive = value;
            }
        }

        public bool IsKeepAliveEnabled()
        {
            lock (s)
            {
                return keepAlive;
            }
        }

        /// <summary>
        /// Any positive time or interval turns keep-alive on. Setting both back to 0 leaves it on
        /// if it was already on, because keepAlive is part of the condition. Example: keepAlive
        /// false, interval 0, time 60000 gives ApplyKeepAlive(true).
        /// </summary>
        public void SetKeepAliveTime(int value)
        {
            lock (s)
            {
                keepAliveTime = value;
                ApplyKeepAlive(value > 0 || keepAliveInterval > 0 || keepAlive);
            }
        }

        public int GetKeepAliveTime()
        {
            lock (s)
            {
                return keepAliveTime;
            }
        }

        /// <summary>
        /// Same rule as SetKeepAliveTime, applied after storing the interval.
        /// </summary>
        public void SetKeepAliveInterval(int value)
        {
            lock (s)
            {
                keepAliveInterval = value;
                ApplyKeepAlive(keepAliveTime > 0 || value > 0 || keepAlive);
            }
        }

        public int GetKeepAliveInterval()
        {
            lock (s)
            {
                return keepAliveInterval;
            }
        }

        /// <summary>
        /// The flag reaches the socket as the TCP NoDelay option; true turns off coalescing of
        /// small sends. Errors on the live socket are ignored.
        /// </summary>
        public void SetDebug(bool value)
        {
            lock (s)
            {
                if (Y != null && Y.Connected)
                {
                    try
                    {
                        Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.NoDelay, value);
                    }
                    catch
                    {
                    }
                }
                debugEnabled = value;
            }
        }

        public bool GetDebug()
        {
            lock (s)
            {
                return debugEnabled;
            }
        }

        /// <summary>
        /// Stores the mode in e, which ApplySocketOptions writes to the socket after connecting.
        /// The live socket changes only when v() is true.
        /// </summary>
        public void SetBlocking(bool value)
        {
            lock (s)
            {
                if (v())
                {
                    Y.Blocking = value;
                }
                e = value;
            }
        }

        /// <summary>
        /// Any socket in Y, connected or not, reports its own mode; otherwise the stored mode is
        /// returned.
        /// </summary>
        public bool GetBlocking()
        {
            lock (s)
            {
                if (Y != null)
                {
                    return Y.Blocking;
                }
                return e;
            }
        }

        /// <summary>
        /// Returns N(), not the debugEnabled field that GetDebug reports.
        /// </summary>
        public bool IsDebugEnabled()
        {
            return N();
        }

        /// <summary>
        /// dso gates the read and is cleared before a read starts, so a second call does nothing
        /// until dso is set again. K() gives the byte count to request, and nothing happens when it
        /// is 0 or less.
        /// </summary>
        public override void ReceiveData()
        {
            if (!dso)
            {
                return;
            }
            int length = K();
            if (length > 0)
            {
                dso = false;
                byte[] buffer = dsi;
                int offset = dsm;
                // When dtg is set and dtg.YU() is true, data come from dtg.VV into dsi at dsm
                // instead of from the socket. They are passed to dsd.B, dsm is advanced through C,
                // the gate is reopened and Ta() runs. When YU() is false, the socket read fills
                // the whole dth array instead of dsi.
                if (dtg != null)
                {
                    if (dtg.YU())
                    {
                        int count = dtg.VV(buffer, offset, length);
                        dsd.B(1, buffer, offset, count);
                        dsm = C(dsm, count);
                        dso = true;
                        Ta();
                        return;
                    }
                    buffer = dth;
                    offset = 0;
                    length = dth.Length;
                }
                try
                {
                    ReceiveState state = new ReceiveState();
                    state.owner = this;
                    // Reuses the event args unless Y was replaced after they were made.
                    EnsureReceiveArgs(Y);
                    state.Args = receiveArgs;
                    state.Args.SetBuffer(buffer, offset, length);
                    // ReceiveAsync returns false when it finished synchronously. Completed is then
                    // not raised, so the handler runs on a new thread.
                    if (!Y.ReceiveAsync(state.Args))
                    {
                        new System.Threading.Thread(new System.Threading.ThreadStart(state.RunReceive)).Start();
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    // A failure to start the read is reported through YT. Then dss is set when dsr
                    // and IsDebugEnabled() both hold; otherwise Fn(false, false) is called, and
                    // its errors are swallowed.
                    YT(new ProtocolException(ex));
                    try
                    {
                        if (dsr && IsDebugEnabled())
                        {
                            dss = true;
                        }
                        else
                        {
                            Fn(false, false);
                        }
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for null or empty data, or when v() is false. The bytes are sent with the
        /// OutOfBand flag, and a failure raises error 0.
        /// </summary>
        public void SendUrgentData(byte[] data)
        {
            if (data == null || data.Length == 0 || !v())
            {
                return;
            }
            try
            {
                Y.Send(data, 0, data.Length, System.Net.Sockets.SocketFlags.OutOfBand);
            }
            catch (System.Exception ex)
            {
                string message = "Error sending TCP urgent data: " + ex.Message;
                throw new ProtocolException(0, message);
            }
        }

        /// <summary>
        /// Sends length bytes from offset, looping over partial sends. Each round takes lock s to
        /// wait and check state, then calls Send outside the lock. dsg counts bytes sent by this
        /// call and O is true while it runs. dsp holds CollectionHelper.j(), which Disconnect
        /// compares against. With blocking false, it returns after the first successful Send, even
        /// a partial one.
        /// </summary>
        public override void SendData(byte[] buffer, int offset, int length, int mode, bool blocking)
        {
            dsg = 0;
            try
            {
                O = true;
                dsp = CollectionHelper.j();
                System.Net.Sockets.Socket socket = Y;
                while (length > 0)
                {
                    object sync = s;
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(sync, ref lockTaken);
                        // In blocking mode, polls for writability while no error is pending and Y
                        // is still the socket this call started with. Each failed poll yields to
                        // dsd.JL(idleWaitSeconds) or dsd.ha().
                        while (dsq == null & blocking && Y != null && socket == Y)
                        {
                            if (Y.Poll(pollTimeout, System.Net.Sockets.SelectMode.SelectWrite))
                            {
                                break;
                            }
                            if (idleWaitSeconds > 0)
                            {
                                dsd.JL(idleWaitSeconds);
                            }
                            else
                            {
                                dsd.ha();
                            }
                        }
                        // A pending error stored in dsq, for example by OnReceiveCompleted or
                        // ConnectWorker, is thrown here before anything is sent.
                        if (dsq != null)
                        {
                            throw dsq;
                        }
                        Q();
                        // A socket replaced or closed during the wait ends the send with error
                        // 1117.
                        if (socket != Y || Y == null)
                        {
                            throw new ProtocolException(1117, "Action impossible while not connected.");
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(sync);
                        }
                    }
                    try
                    {
                        int sent = Y.Send(buffer, offset, length, System.Net.Sockets.SocketFlags.None);
                        dsd.Jh(sent);
                        // Unless mode is 1, the sent bytes go to Fw. When sent is less than the
                        // whole buffer's length, Fw gets a copy of sent bytes from offset made by
                        // StringHelper.FD instead of the buffer itself.
                        if (mode != 1)
                        {
                            byte[] data = ((sent < buffer.Length) ? StringHelper.FD(buffer, offset, sent) : buffer);
                            Fw(sent, data);
                        }
                        dsg += sent;
                        offset += sent;
                        length -= sent;
                        sync = s;
                        lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(sync, ref lockTaken);
                            // dtb is set from Clock2.t() and dsy accumulates the sent bytes under
                            // the lock.
                            dtb = Clock2.t();
                            dsy += sent;
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(sync);
                            }
                        }
                        if (!blocking)
                        {
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Only a SocketException whose code from ProtocolException.X is 10035 is
                        // retried. Any other error clears O, disconnects a still-connected socket,
                        // is reported through Yn, and is rethrown wrapped.
                        if (!(ex is System.Net.Sockets.SocketException) || ProtocolException.X(ex) != 10035)
                        {
                            ProtocolException error = new ProtocolException(ex);
                            sync = s;
                            lockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(sync, ref lockTaken);
                                O = false;
                                if (Y != null && Y.Connected)
                                {
                                    Disconnect();
                                    Yn(error);
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    System.Threading.Monitor.Exit(sync);
                                }
                            }
                            throw error;
                        }
                        sync = s;
                        lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(sync, ref lockTaken);
                            // In the retry case a WaitForWritable thread is started, and its
                            // PollState gets Cancelled equal to blocking. In blocking mode that
                            // thread only sets dsf, which the loop below waits for. In
                            // non-blocking mode l() runs, error 135 is thrown, and the thread
                            // calls TG once the socket is writable.
                            SendWaitState waitState = new SendWaitState();
                            waitState.owner = this;
                            waitState.Token = new PollState(Y, blocking);
                            new System.Threading.Thread(new System.Threading.ThreadStart(waitState.RunWaitForWritable)).Start();
                            if (!blocking)
                            {
                                l();
                                throw new ProtocolException(135, "Operation would block.");
                            }
                            while (!dsf)
                            {
                                try
                                {
                                    dsd.ha();
                                    continue;
                                }
                                catch (System.Exception waitError)
                                {
                                    // If the wait throws, Cancelled is set to false before
                                    // rethrowing, so the still-running poll thread takes the
                                    // dsd.JL and TG paths from then on.
                                    waitState.Token.Cancelled = false;
                                    throw waitError;
                                }
                            }
                            // dsf is reset, so a later would-block round waits for a fresh signal
                            // from its own WaitForWritable thread.
                            dsf = false;
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(sync);
                            }
                        }
                    }
                }
                // Reached after the whole buffer is sent, or after one round in non-blocking mode,
                // leaving dsf true.
                dsf = true;
            }
            finally
            {
                // O and dsp are cleared on every exit, so Disconnect's wait loop can end.
                O = false;
                dsp = null;
            }
        }

        /// <summary>
        /// Prepares the addresses and a socket. An unconnected socket is handed to ConnectThread; a
        /// socket already connected, from dse or from TryConnect, goes straight to OnConnected.
        /// </summary>
        protected override void Connect()
        {
            // Clears any earlier lookup error and resets the counters dsk, dsl, dsm and dsn from a
            // previous connection.
            dsd.hdw = null;
            dsk = (dsl = (dsm = 0));
            dsn = 0;
            // Error 102 names the FirewallHost when dsd.UZ() is true, otherwise the RemoteHost.
            if (remoteAddress == null)
            {
                if (dsd.UZ())
                {
                    throw new ProtocolException(102, "The FirewallHost address is invalid.");
                }
                throw new ProtocolException(102, "The RemoteHost address is invalid.");
            }
            // Without a configured local address, binding uses the wildcard of the chosen family.
            // The two checks below swap a wildcard of the wrong family. Because IPAddress has no
            // == operator, they match only the Any and IPv6Any instances themselves, such as the
            // default assigned here.
            if (localAddress == null)
            {
                localAddress = ((!useIPv6) ? System.Net.IPAddress.Any : System.Net.IPAddress.IPv6Any);
            }
            if (localAddress == System.Net.IPAddress.IPv6Any && !useIPv6)
            {
                localAddress = System.Net.IPAddress.Any;
            }
            else if (localAddress == System.Net.IPAddress.Any && useIPv6)
            {
                localAddress = System.Net.IPAddress.IPv6Any;
            }
            // A socket already waiting in dse is adopted as is and dse is emptied, which skips
            // address selection and the ReuseAddress option.
            if (dse != null)
            {
                Y = dse;
                dse = null;
            }
            else
            {
                // With IPVersion 3 and a known result, the addresses from an earlier successful
                // TryConnect are reused if present; otherwise the already resolved addresses stay.
                // Without a result, TryConnect makes a synchronous trial connect.
                if (GetIPVersion() == 3)
                {
                    dsd.OD(3, "HappyEyeballs: Local Address: " + localHost + ", Remote Address: " + remoteHost, "Info");
                    happyEyeballs.SetAddresses(localHost, remoteHost);
                    if (happyEyeballs.HasResult())
                    {
                        if (happyEyeballs.GetRemoteAddress() != null)
                        {
                            remoteAddress = happyEyeballs.GetRemoteAddress();
                            localAddress = happyEyeballs.GetLocalAddress();
                        }
                        dsd.OD(3, "HappyEyeballs: Connect to remote host with " + (happyEyeballs.IsPreferIPv6() ? "IPv6" : "IPv4"), "Info");
                    }
                    else
                    {
                        // nk() decides ReuseAddress for both the trial socket and the socket
                        // created below.
                        Y = happyEyeballs.TryConnect(localPort, remotePort, nk());
                        if (Y == null)
                        {
                            dsd.OD(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");
                            try
                            {
                                // After a failed trial, the names are resolved again with false,
                                // and an empty localHost means IPv4 Any. Resolution errors are
                                // ignored, leaving the earlier addresses in place.
                                System.Net.IPAddress resolvedLocal = (StringHelper.ia(localHost) ? System.Net.IPAddress.Any : CollectionHelper.y(localHost, false));
                                System.Net.IPAddress resolvedRemote = CollectionHelper.y(remoteHost, false);
                                remoteAddress = resolvedRemote;
                                this.localAddress = resolvedLocal;
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            dsd.OD(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
                        }
                    }
                }
                // A connected trial socket is kept; otherwise a new socket of the remote address's
                // family is created.
                if (Y == null || !Y.Connected)
                {
                    Y = new System.Net.Sockets.Socket(remoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                }
                if (nk())
                {
                    Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
                }
            }
            // Unconnected sockets are bound and connected on a new thread, so Connect returns
            // without waiting.
            if (!Y.Connected)
            {
                new System.Threading.Thread(new System.Threading.ThreadStart(ConnectThread)).Start();
            }
            else
            {
                OnConnected(Y);
            }
        }

        /// <summary>
        /// Runs on the thread from ConnectThread and quits if the socket it was given is no longer
        /// Y. It binds and connects, recording failures in dsq instead of throwing, then calls
        /// OnConnected, which reports either success or the dsq error.
        /// </summary>
        private void ConnectWorker(object socket)
        {
            lock (s)
            {
                if (socket != Y)
                {
                    return;
                }
                connecting = true;
            }
            bool connected = false;
            try
            {
                if (!Y.Connected)
                {
                    // With no local port and na() true, it tries ports upward from a start between
                    // 512 and 811 (512 plus Clock2.t() modulo 300) up to 999, keeping the first
                    // that binds. Example: a remainder of 123 starts at 635 and allows up to 365
                    // tries. If none binds, dsq gets error 5001.
                    if (localPort == 0 && na())
                    {
                        bool bound = false;
                        int startPort = 512 + (int)(Clock2.t() % 300);
                        for (int port = startPort; !bound && port < 1000; port++)
                        {
                            try
                            {
                                Y.Bind((System.Net.EndPoint)new System.Net.IPEndPoint(localAddress, port));
                                bound = true;
                            }
                            catch (System.Net.Sockets.SocketException)
                            {
                                dsd.Jh(0);
                            }
                        }
                        if (!bound)
                        {
                            dsq = new ProtocolException(5001, "All addresses are in use at this moment.");
                        }
                    }
                    else
                    {
                        try
                        {
                            Y.Bind((System.Net.EndPoint)new System.Net.IPEndPoint(localAddress, localPort));
                        }
                        catch (System.Exception ex)
                        {
                            // A bind failure is recorded unless Buffers.t() is true and no local
                            // port was requested; in that case the connect goes ahead without the
                            // explicit bind.
                            if (!Buffers.t() || localPort != 0)
                            {
                                dsq = ((localPort != 0) ? new ProtocolException(ex, 5001, $"Could not bind to LocalAddress or LocalPort ({localAddress}:{localPort}). Error: {ex.Message}") : new ProtocolException(ex, 5001, $"Could not bind to LocalAddress ({localAddress}). Error: {ex.Message}"));
                            }
                        }
                    }
                    // The connect is attempted only when there is no bind error, and its failure
                    // becomes error 700.
                    if (dsq == null)
                    {
                        try
                        {
                            Y.Connect((System.Net.EndPoint)new System.Net.IPEndPoint(remoteAddress, remotePort));
                        }
                        catch (System.Exception ex2)
                        {
                            dsq = new ProtocolException(ex2, 700, "Connection failed: " + ex2.Message);
                        }
                    }
                }
                // dsj gets a buffer of dsi's length when dsd.SD is true, otherwise null.
                dsj = (dsd.SD ? new byte[dsi.Length] : null);
                // Captured before OnConnected runs and used below for the HappyEyeballs
                // bookkeeping.
                connected = Y.Connected;
                OnConnected(Y);
            }
            catch
            {
            }
            // With IPVersion 3, a success records the remote family as the preference for these
            // hosts, so the next Connect skips the trial. A failure clears the connector, so the
            // next Connect decides afresh.
            if (GetIPVersion() != 3)
            {
                return;
            }
            if (connected)
            {
                happyEyeballs.SetResult(true);
                happyEyeballs.SetPreferIPv6(remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
                dsd.OD(3, "HappyEyeballs: Connected to remote host with " + (happyEyeballs.IsPreferIPv6() ? "IPv6" : "IPv4") + " successfully", "Info");
            }
            else
            {
                dsd.OD(3, "Failed to connect to the remote host", "Info");
                happyEyeballs.Reset();
            }
        }

        /// <summary>
        /// Called from OnConnected under lock s once Y is connected, to push every stored setting
        /// to the socket. Each option is tried separately. When one fails, its field is overwritten
        /// with the socket's current value where that can be read, so the getters report what the
        /// socket really uses. Buffer sizes of 2048 or less keep the socket's default, and a
        /// failing linger option is ignored.
        /// </summary>
        private void ApplySocketOptions()
        {
            Y.Blocking = e;
            try
            {
                Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.NoDelay, debugEnabled ? 1 : 0);
            }
            catch
            {
                try
                {
                    debugEnabled = (int)Y.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.NoDelay) == 1;
                }
                catch
                {
                }
            }
            try
            {
                ApplyKeepAlive(keepAlive);
            }
            catch
            {
                try
                {
                    keepAlive = (int)Y.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive) == 1;
                }
                catch
                {
                }
            }
            try
            {
                if (this.receiveBufferSize > 2048)
                {
                    Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, this.receiveBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.receiveBufferSize = (int)Y.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer);
                }
                catch
                {
                }
            }
            try
            {
                if (sendBufferSize > 2048)
                {
                    Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, sendBufferSize);
                }
            }
            catch
            {
                try
                {
                    sendBufferSize = (int)Y.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer);
                }
                catch
                {
                }
            }
            System.Net.Sockets.LingerOption option = null;
            try
            {
                if (this.linger)
                {
                    option = ((lingerTime != 0) ? new System.Net.Sockets.LingerOption(true, lingerTime) : new System.Net.Sockets.LingerOption(false, 0));
                }
                else
                {
                    option = new System.Net.Sockets.LingerOption(true, 0);
                }
                Y.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, (object)option);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears dso and dsh first, so no new receive starts. The receive side is shut down unless
        /// a connect is still in progress on an unconnected socket. It then waits while a SendData
        /// is running with dsn neither 0 nor 2, unless CollectionHelper.j() returns the value
        /// SendData stored in dsp, before shutting down the send side. Errors are passed to YT
        /// rather than thrown here. The socket is then closed and dropped, the counters reset and
        /// the receive args disposed.
        /// </summary>
        protected override void Disconnect()
        {
            dso = (dsh = false);
            if (Y != null)
            {
                if (!connecting || Y.Connected)
                {
                    try
                    {
                        Y.Shutdown(System.Net.Sockets.SocketShutdown.Receive);
                    }
                    catch (System.Exception ex)
                    {
                        YT(new ProtocolException(ex));
                    }
                    while (O && dsn != 0 && dsn != 2 && CollectionHelper.j() != dsp)
                    {
                        dsd.ha();
                    }
                    try
                    {
                        Y.Shutdown(System.Net.Sockets.SocketShutdown.Send);
                    }
                    catch (System.Exception ex2)
                    {
                        YT(new ProtocolException(ex2));
                    }
                }
                try
                {
                    Y.Close();
                }
                catch (System.Exception ex3)
                {
                    YT(new ProtocolException(ex3));
                }
                Y = null;
            }
            dsk = (dsl = (dsm = 0));
            dsn = 0;
            if (receiveArgs != null)
            {
                receiveArgs.Dispose();
                receiveArgs = null;
            }
        }

        /// <summary>
        /// Runs on the task from SetLocalHost and holds lock s for the whole lookup. A token other
        /// than localResolveToken marks the request as stale, and nothing is written. It polls
        /// GetHostEntryAsync with dsd.JL(1) and takes the first address of the wanted family, or
        /// else the first address of any family. Errors, including an empty address list, go to
        /// dsd.hdw, which ends the setter's wait loop.
        /// </summary>
        private void ResolveLocalHost(object token)
        {
            lock (s)
            {
                if (token != localResolveToken)
                {
                    return;
                }
                try
                {
                    System.Threading.Tasks.Task<System.Net.IPHostEntry> lookup = System.Net.Dns.GetHostEntryAsync(localHost);
                    while (!lookup.IsCompleted)
                    {
                        dsd.JL(1);
                    }
                    System.Net.IPHostEntry result = lookup.Result;
                    localAddress = result.AddressList[0];
                    for (int i = 0; i < result.AddressList.Length; i++)
                    {
                        if (result.AddressList[i].AddressFamily == (useIPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork))
                        {
                            localAddress = result.AddressList[i];
                            break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    dsd.hdw = new ProtocolException(ex);
                }
                // Clears the token, so a second run with the same token writes nothing, and then
                // calls CollectionHelper.W(s).
                localResolveToken = null;
                CollectionHelper.W(s);
            }
        }

        /// <summary>
        /// Picks addresses like ResolveLocalHost: the first of the useIPv6 family, else the first.
        /// With IPVersion 2, the chosen address then sets useIPv6 and a local address of another
        /// family is dropped. Example: a name with only IPv4 answers under IPVersion 2 yields that
        /// IPv4 address and turns useIPv6 off.
        /// </summary>
        private void ResolveRemoteHost(object token)
        {
            lock (s)
            {
                if (token != remoteResolveToken)
                {
                    return;
                }
                try
                {
                    // The remote host is resolved synchronously. The waiting loop in SetRemoteHost
                    // checks remoteAddress and hdw, so a failure here ends it through hdw.
                    System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(remoteHost);
                    remoteAddress = hostEntry.AddressList[0];
                    for (int i = 0; i < hostEntry.AddressList.Length; i++)
                    {
                        if (hostEntry.AddressList[i].AddressFamily == (useIPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork))
                        {
                            remoteAddress = hostEntry.AddressList[i];
                            break;
                        }
                    }
                    if (ipVersion == 2)
                    {
                        useIPv6 = remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
                        if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily)
                        {
                            localAddress = null;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    dsd.hdw = new ProtocolException(ex);
                }
                CollectionHelper.W(s);
            }
        }

        /// <summary>
        /// Keeps the args while their UserToken is the given socket. Otherwise it unhooks and
        /// disposes the old ones and, for a non-null socket, creates new args wired to
        /// OnReceiveCompleted and tagged with that socket, so a completion can later be matched
        /// against Y.
        /// </summary>
        private void EnsureReceiveArgs(object socket)
        {
            if (receiveArgs != null && receiveArgs.UserToken == socket)
            {
                return;
            }
            if (receiveArgs != null)
            {
                receiveArgs.Completed -= new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
                receiveArgs.Dispose();
                receiveArgs = null;
            }
            if (socket != null)
            {
                receiveArgs = new System.Net.Sockets.SocketAsyncEventArgs();
                receiveArgs.SocketFlags = System.Net.Sockets.SocketFlags.None;
                receiveArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
                receiveArgs.UserToken = socket;
            }
        }

        /// <summary>
        /// Completion handler for ReceiveAsync, run on a pool thread or on the thread started by
        /// ReceiveData. It first sets the thread's UI and formatting cultures from dsd.A() and
        /// dsd.P() when they are non-empty, ignoring invalid names. Completions for a socket other
        /// than Y are dropped.
        /// </summary>
        private void OnReceiveCompleted(object sender, System.Net.Sockets.SocketAsyncEventArgs args)
        {
            lock (s)
            {
                try
                {
                    if (!StringHelper.ia(dsd.A()))
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(dsd.A());
                    }
                    if (!StringHelper.ia(dsd.P()))
                    {
                        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(dsd.P());
                    }
                }
                catch
                {
                }
                if (args.UserToken != Y)
                {
                    return;
                }
                int bytesTransferred = args.BytesTransferred;
                System.Net.Sockets.SocketException error = null;
                // Errors are examined only when nV() is true. Abort and reset errors are not
                // stored while no SendData is running (O false). Other errors, and these same
                // errors during a send, go into dsq for SendData to throw.
                if (args.SocketError != System.Net.Sockets.SocketError.Success && nV())
                {
                    error = new System.Net.Sockets.SocketException((int)args.SocketError);
                    System.Net.Sockets.SocketError socketError = args.SocketError;
                    if (socketError == System.Net.Sockets.SocketError.OperationAborted || socketError == System.Net.Sockets.SocketError.NetworkReset || socketError == System.Net.Sockets.SocketError.ConnectionAborted || socketError == System.Net.Sockets.SocketError.ConnectionReset)
                    {
                        if (!O)
                        {
                            error = null;
                        }
                    }
                    if (error != null)
                    {
                        dsq = new ProtocolException((System.Exception)error);
                    }
                }
                // E gets the transferred byte count on every path that reaches here, including
                // after an error.
                E(bytesTransferred);
            }
        }

        /// <summary>
        /// Runs on the thread started by SendData. While dsf is false it polls for 1 ms, calls
        /// CollectionHelper.t(s, 10) and, when not Cancelled, dsd.JL(1); poll errors are swallowed.
        /// It returns without signalling once Y is no longer the socket in the token. When the
        /// socket is writable it sets dsf, calls TG only when not Cancelled, and calls
        /// CollectionHelper.W(s).
        /// </summary>
        private void WaitForWritable(object token)
        {
            PollState state = (PollState)token;
            object socket = state.Socket;
            lock (s)
            {
                while (!dsf)
                {
                    if (Y == null || socket != Y)
                    {
                        return;
                    }
                    try
                    {
                        dsf = Y.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite);
                        CollectionHelper.t(s, 10);
                        if (!state.Cancelled)
                        {
                            dsd.JL(1);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (socket != Y)
                {
                    return;
                }
                dsf = true;
                if (!state.Cancelled)
                {
                    TG();
                }
                CollectionHelper.W(s);
            }
        }

        /// <summary>
        /// Finishes a connect attempt under lock s, and the outer catch swallows every exception.
        /// On a connected socket it applies the settings, sets dsn to 1, opens both dso and dsf,
        /// and calls X(). A ProtocolException whose m() is 303, while ((ConnectionBase)dsd).H() is
        /// non-empty and names no existing file, leads to m() and X(ex); any other
        /// ProtocolException skips the rest. If Y changed in the meantime, Ta() and
        /// CollectionHelper.W(s) are skipped. On a failed connect it calls m(), passes dsq to X and
        /// clears it.
        /// </summary>
        private void OnConnected(object socket)
        {
            try
            {
                lock (s)
                {
                    connecting = false;
                    if (Y != null && Y.Connected)
                    {
                        ApplySocketOptions();
                        dsn = 1;
                        dso = (dsf = true);
                        try
                        {
                            X();
                        }
                        catch (ProtocolException ex)
                        {
                            if (ex.m() == 303 && ((ConnectionBase)dsd).H().Length > 0 && !System.IO.File.Exists(((ConnectionBase)dsd).H()))
                            {
                                try
                                {
                                    m();
                                }
                                catch
                                {
                                }
                                X(ex);
                                return;
                            }
                            throw ex;
                        }
                        if (socket != Y)
                        {
                            return;
                        }
                        Ta();
                    }
                    else
                    {
                        m();
                        X(dsq);
                        dsq = null;
                    }
                    CollectionHelper.W(s);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ThreadStart adapter; it reads remoteResolveToken when the thread runs, not when the
        /// thread is created.
        /// </summary>
        private void ResolveRemoteHostWorker()
        {
            ResolveRemoteHost(remoteResolveToken);
        }

        /// <summary>
        /// Task adapter; it reads localResolveToken when the task runs.
        /// </summary>
        private void ResolveLocalHostWorker()
        {
            ResolveLocalHost(localResolveToken);
        }

        /// <summary>
        /// Passes Y as read when the thread runs to ConnectWorker, which compares it with Y under
        /// the lock.
        /// </summary>
        private void ConnectThread()
        {
            ConnectWorker(Y);
        }
    }
}
