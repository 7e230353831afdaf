/*
 * Runs a TCP listening socket on its own thread for a connection host. SetActive resolves the
 * local address, creates and configures the socket, and binds it, stepping through a configured
 * port range on failure. It then starts Listen and waits until that thread raises isListening.
 * Listen accepts clients and passes each one to HandleConnection when HasFreeSlot allows, closing
 * rejected or failed sockets itself. StopInternal clears isListening and closes the socket, and
 * can wait for Listen to clear ListenThread on its way out. State shared between the two threads
 * is guarded by the channel's B lock.
 */
using System;
using System.Net;
using System.Threading;
using System.Net.Sockets;

namespace SqlFunctions {

internal abstract class ListenerBase : ConnectionHost {
    //access to this var must be in a lock
    public Thread ListenThread;
    private Socket serverSocket;
    /// <summary>
    /// Zero means Listen is given a backlog of 50.
    /// </summary>
    protected internal int backlog;
    /// <summary>
    /// Set true by the Listen thread when it starts and false by StopInternal; SetActive polls it
    /// after starting the thread.
    /// </summary>
    protected internal bool isListening;
    protected internal bool allowLocalFallback;
    protected internal bool useAnyAddress;
    private bool useBackgroundThread;
    protected internal abstract bool HasFreeSlot();
    protected internal abstract bool HandleConnection(Socket clientSocket);
    protected internal bool shareLocalPort = true;

    /// <summary>
    /// Parsed by NextPortInRange; an entry ending in "-" gets "65535" appended. When empty,
    /// SetActive binds only the configured port.
    /// </summary>
    private string localPortRange = "";
    /// <summary>
    /// Last port chosen from localPortRange. It is -1 before any choice, so NextPortInRange starts
    /// from the first entry.
    /// </summary>
    private int currentPort = -1;

    internal ListenerBase(object owner, object context) : base(owner, context) { }

    /// <summary>
    /// Reads or writes listener settings by name. In the branch where options.f() is true the
    /// current value is returned as text; otherwise the value is applied and "" is returned. Names
    /// not matched here go to the base class.
    /// </summary>
    protected internal override string GetOption(ConfigItem options) {
        if (options.e("BindExclusively")) {
            if (options.f()) {
                return GetShareLocalPort().ToString();
            }
            SetShareLocalPort(options.b());
        } else if (options.e("ShareLocalPort")) {
            if (options.f()) {
                if (GetShareLocalPort()) {
                    return "false";
                }
                return "true";
            }
            SetShareLocalPort(!options.b());
        } else if (options.e("UseBackgroundThread")) {
            if (options.f()) {
                return useBackgroundThread.ToString();
            }
            useBackgroundThread = options.b();
        } else {
            return base.GetOption(options);
        }
        return "";
    }

    public override void SetLocalPort(int port) {
        // Refused while listening because the socket is already bound; the lock keeps the check
        // and the change atomic with StopInternal and Listen.
        lock (((ChannelBase)this).B) {
            if (isListening) {
                throw new CngException(106, "Cannot change LocalPort when Listening is true.");
            }
            base.SetLocalPort(port);
        }
    }

    public override void SetLocalHost(string host) {
        lock (((ChannelBase)this).B) {
            if (isListening) {
                throw new CngException(107, "Cannot change LocalHost when Listening is true.");
            }
            // K is the stored host that GetLocalHost returns when not listening.
            K = host;
            bdr.DE(ByteUtility.v(host));
        }
    }

    public override int GetLocalPort() {
        lock (((ChannelBase)this).B) {
            if (isListening) {
                // While listening, the answer is derived from serverSocket rather than the stored
                // setting, which matters when a port range picked the port.
                return ArrayUtility.f(serverSocket);
            }
            return base.GetLocalPort();
        }
    }

    public override string GetLocalHost() {
        lock (((ChannelBase)this).B) {
            if (isListening) {
                return ArrayUtility.u(serverSocket);
            }
            // Precedence when not listening: the stored K if non-empty, then DefaultLocalHost when
            // allowLocalFallback is set, else an empty string, which SetActive treats as the
            // any-address default.
            if (K != null && K.Length > 0) {
                return K;
            }
            if (allowLocalFallback) {
                return DefaultLocalHost();
            }
            return "";
        }
    }
    protected internal virtual string DefaultLocalHost() {
        return ArrayUtility.s();
    }

    //
    // Some convenience getters/setters for Boolean variables
    //
    public void SetShareLocalPort(bool b) {
        shareLocalPort = b;
    }

    public bool GetShareLocalPort() {
        return shareLocalPort;
    }

    public bool IsListening() {
        return isListening;
    }

    /// <summary>
    /// True starts the listener, stopping a running one first so it restarts; false stops it if it
    /// is running.
    /// </summary>
    public virtual void SetActive(bool v) {
        if (v) {
            if (isListening) {
                Stop();
            }

            DV();

            if (Qb() == 1 || Qb() == 0) {
                if (tR() == null) {
                    // Can't activate the server
                    String errorMessage = "A valid certificate is required before the server can be activated.";
                    throw new CngException(282, errorMessage);
                }
                ConnectionHost.k(((ChannelBase)this).k(), QN());
            }

            IPAddress localIP = null;
            String lHost = GetLocalHost();
            int lPort = GetLocalPort();

            Exception lE = null;
            try {
                // by default accept connections on any interface
                localIP = QG() ? IPAddress.IPv6Any : IPAddress.Any;

                if (lHost.Length > 0) {
                    IPHostEntry ipE = null;
                    // A failed TryParse leaves localIP null, so an empty DNS result makes the
                    // Socket constructor line throw, and the failure is reported below.
                    if (!IPAddress.TryParse(lHost.Trim(), out localIP)) {
                        ipE = Dns.GetHostEntry(lHost);
                    }
                    if (ipE != null && ipE.AddressList.Length > 0) {
                        localIP = ipE.AddressList[0];
                        for (int i = 0; i < ipE.AddressList.Length; i++) {
                            if (ipE.AddressList[i].AddressFamily == (QG() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                                localIP = ipE.AddressList[i];
                                break;
                            }
                        }
                    }
                }
                serverSocket = new Socket(localIP.AddressFamily, SocketType.Stream,
                    ProtocolType.Tcp);
            } catch (Exception ex) {
                serverSocket = null;
                lE = ex;
            }

            // This second attempt runs only when no socket exists, no local host was given and
            // useAnyAddress is set; the address then comes from LocalAddressProvider.P().
            try {
                if (serverSocket == null) {
                    if (lHost == null || lHost.Length == 0) {
                        if (useAnyAddress) {
                            localIP = LocalAddressProvider.P();
                            serverSocket = new Socket(localIP.AddressFamily,
                                SocketType.Stream, ProtocolType.Tcp);
                        }
                    }
                }
            } catch (Exception ex) {
                serverSocket = null;
                lE = ex;
            }

            // The error code is taken from the exception only for a SocketException; otherwise it
            // is 0.
            if (serverSocket == null) {
                String errorMessage = "Could not create server socket";
                if (lE != null) {
                    errorMessage += ": " + CngException.v(lE);
                } else {
                    errorMessage += ".";
                }
                throw new CngException(
                    (lE is SocketException) ?
                        CngException.k(lE) : 0, errorMessage);
            }

            try {
                if ((((int)serverSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) != 1)) != shareLocalPort) {
                    // Only set the option if different from the current value.
                    serverSocket.SetSocketOption(SocketOptionLevel.Socket, 
                        SocketOptionName.ReuseAddress, (shareLocalPort ? 0 : 1));
                }
            } catch (Exception ex) {
                serverSocket = null;
                String errorMessage =
                    "Could not configure server socket: " +
                    CngException.v(ex);
                throw new CngException(
                    (ex is SocketException) ? CngException.k(ex) :
                        0, errorMessage);
            }

            // With a range, the first bind uses the port after currentPort, so a restart moves on
            // from the port last bound.
            if (localPortRange != null && localPortRange.Length > 0) {
                // Update bind port to use any available port within port range.
                currentPort = NextPortInRange(localPortRange, currentPort);
                lPort = currentPort;
            }

            //variable to hold starting port number
            int backupPort = currentPort;

            // Each failed bind advances through the range and reports the failure with hK. It
            // gives up when there is no range, when NextPortInRange returns -1, or when the walk
            // comes back to backupPort. Example with range "1000-1001" starting on 1000: a failure
            // moves to 1001, then a failure on 1001 wraps to 1000, which equals backupPort, so it
            // throws.
            while (true) {
                try {
                    serverSocket.Bind(new IPEndPoint(localIP,
                        lPort));
                    // A backlog of 0 is replaced by 50.
                    serverSocket.Listen(backlog == 0 ?
                        50 : backlog);

                    // store the current port
                    currentPort = lPort;

                    break;
                } catch (Exception ex) {

                    int errorCode = CngException.k(ex);
                    String errorMessage =
                        "Could not bind server socket: " +
                        CngException.v(ex);

                    if (localPortRange == null || localPortRange.Length == 0 ||
                            (currentPort = NextPortInRange(localPortRange, currentPort)) == -1) {
                        serverSocket = null;
                        throw new CngException(errorCode, errorMessage);
                    }

                    if (currentPort == backupPort) {
                        serverSocket = null;
                        throw new CngException(errorCode, errorMessage);
                    }
                    //set it to the next port in the port range
                    lPort = currentPort;
                    hK(errorCode, errorMessage);
                }
            }

            try {
                ListenThread = new Thread(new
                    ThreadStart(Listen));
                ListenThread.IsBackground = useBackgroundThread;
                ListenThread.Start();

                // Listen sets isListening as its first action, so this loop holds SetActive until
                // the thread is actually running.
                while (!isListening) {
                    MW(1);
                }
            } catch (CngException ex) {
                Stop();
                throw ex;
            }
        } else if (isListening) {
            Stop();
        }

    }

    /// <summary>
    /// Returns the next port to try after port. That is the start of the first entry beginning
    /// above port; else port + 1 when port is below that entry's end; else the start of the first
    /// entry, so the walk wraps. Example with ports "1000-1002" and "2000": -1 gives 1000, 1000
    /// gives 1001, 1002 gives 2000, and 2000 wraps to 1000. Empty or unparsable entries are
    /// skipped, and -1 comes back only when no entry start parsed.
    /// </summary>
    private static int NextPortInRange(String localPort, int port) {
        String[] ports = ByteUtility.v(localPort, ",", true);

        int beginPort = -1;
        // loop for the given port range
        for (int i = 0; i < ports.Length; i++) {
            if (ports[i].Length == 0) {
                continue;
            }
            // An open-ended entry such as "5000-" becomes "5000-65535".
            if (ports[i].Trim().EndsWith("-", StringComparison.Ordinal)) {
                ports[i] += "65535";
            }
            String[] range = ByteUtility.v(ports[i], "-", true);

            int bPort = 0;
            int ePort = 0;

            try {
                // check if the port falls with the current range of ports
                if (range.Length > 0) {
                    bPort = Int32.Parse(range[0]);
                    // set the absolute starting port
                    if (beginPort < 0) {
                        beginPort = bPort;
                    }
                    if (bPort > port) {
                        return bPort;
                    }
                }
                if (range.Length > 1) {
                    ePort = Int32.Parse(range[1]);
                    //current port still below current range
                    if (port < ePort) {
                        //move to the next port
                        return port + 1;
                    }
                }
            } catch (Exception) {
                //do nothing, just move to the next port
            }
        }
        return beginPort;
    }

    //Closes the server if open.
    protected internal void Stop() {
        StopInternal(true);
    }
    /// <summary>
    /// Clearing isListening and closing serverSocket lets the Listen thread leave its loop. With
    /// waitForClose, the caller then keeps calling ArrayUtility.r until that thread nulls
    /// ListenThread. The early return makes a second call return at once.
    /// </summary>
    protected internal virtual void StopInternal(bool waitForClose) {
        lock (((ChannelBase)this).B) {
            if (!isListening && (ListenThread == null)) {
                return;
            }

            isListening = false;

            if (serverSocket != null) {
                try {
                    if (!ChannelBase.O()) {
                        serverSocket.Shutdown(SocketShutdown.Both);
                    }
                    serverSocket.Close();
                } catch (System.IO.IOException) {
                }
            }

            ArrayUtility.n(((ChannelBase)this).B);

            if (waitForClose) {
                while (ListenThread != null) {
                    ArrayUtility.r(((ChannelBase)this).B, 20);
                }
            }
        }
    }

    //Passive listener thread.
    protected internal virtual void Listen() {
        isListening = true;

        // The flag is rechecked under the lock, so a Stop that ran between iterations ends the
        // loop before another Accept.
        while (isListening) {
            lock (((ChannelBase)this).B) {
                if (!isListening) {
                    break;
                }
            }

            try {
                // Accept blocks until a client arrives or StopInternal closes serverSocket. A
                // SocketException or IOException from this block is dropped silently; other
                // exceptions are reported through hK, and the loop goes on.
                Socket ls = serverSocket.Accept();
                lock (((ChannelBase)this).B) {
                    // With no free slot, the client is reported through hK and closed at once
                    // without reaching HandleConnection.
                    if (!HasFreeSlot()) {
                        hK(0, "Out of connection slots.");
                        try {
                            ls.Shutdown(SocketShutdown.Both);
                        } catch (Exception) {
                        }
                        try {
                            ls.Close();
                        } catch (Exception) {
                        }
                    } else {
                        try {
                            // A false result means the connection was not taken over, so its
                            // socket is closed here.
                            if (!HandleConnection(ls)) {
                                // the system may fail to close a socket on fatal errors
                                try {
                                    ls.Shutdown(SocketShutdown.Both);
                                } catch (Exception) {}
                                try {
                                    ls.Close();
                                } catch (Exception) {
                                }
                            }

                            if (!isListening) {
                                // An error raised while a connection is
                                // established stops the listener.
                                serverSocket = null;
                                ListenThread = null;
                                ArrayUtility.n(((ChannelBase)this).B);
                                return;
                            }
                        } catch (Exception ex) {
                            // the system may fail to close a socket on fatal errors
                            try {
                                ls.Shutdown(SocketShutdown.Both);
                            } catch (Exception) {}
                            try {
                                ls.Close();
                            } catch (Exception) {
                            }
                            // A failure inside HandleConnection closes the client, reports it
                            // through hK and passes the exception to f; the listener keeps running
                            // unless isListening was cleared.
                            String errorMessage =
                                "Listening error: " + CngException.v(ex);
                            hK(0, errorMessage);
                            f(ex);
                        }
                    }
                }
            } catch (SocketException) {
            } catch (System.IO.IOException) {
            } catch (Exception ex) {
                hK(0, CngException.v(ex));
            }
        }
        // On normal exit the socket reference is dropped under the lock before ListenThread is
        // cleared, which is what a waiting StopInternal watches for.
        lock (((ChannelBase)this).B) {
            serverSocket = null;
            ArrayUtility.n(((ChannelBase)this).B);
        }
        ListenThread = null;
    }
}
}
