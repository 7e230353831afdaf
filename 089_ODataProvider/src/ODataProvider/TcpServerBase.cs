/*
 * Base for a TCP server that listens on a configurable host and port or port range, and hands each
 * accepted socket to a subclass through HandleConnection. SetListening(true) resolves the address,
 * creates the socket, applies the ReuseAddress choice and binds, walking the port range on
 * failure. It then starts AcceptLoop on its own thread and waits until that thread flags itself as
 * listening. AcceptLoop and StopListening share the lock object ((Buffers)this).s along with
 * isListening, listenerSocket and listenerThread. StopListening clears the flag and closes the
 * socket; AcceptLoop clears the socket and thread fields as it exits, which a waiting stop watches
 * for. Subclasses supply HasFreeConnectionSlot and HandleConnection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ODataProvider
{
    internal abstract class TcpServerBase : ProtocolEngine
    {
        /// <summary>
        /// Set when listening starts and cleared by AcceptLoop as it exits; StopListening(true)
        /// loops until it is null.
        /// </summary>
        public Thread listenerThread;

        private Socket listenerSocket;

        /// <summary>
        /// 0 makes SetListening pass the default of 50 pending connections to Listen.
        /// </summary>
        protected internal int backlog;

        /// <summary>
        /// Set to true by AcceptLoop on its own thread, not by SetListening, which spins until it
        /// sees the change.
        /// </summary>
        protected internal bool isListening;

        protected internal bool useDefaultHost;

        protected internal bool useDefaultAddress;

        private bool useBackgroundThread;

        /// <summary>
        /// When true the listener turns ReuseAddress off; when false it turns it on.
        /// </summary>
        protected internal bool bindExclusively = true;

        private string localPortRange = "";

        /// <summary>
        /// -1 means no port has been chosen from localPortRange yet, so FindAvailablePort starts at
        /// the range's first port.
        /// </summary>
        private int boundPort = -1;
        /// <summary>
        /// Called under the lock for each accepted socket. False rejects the socket: the rejection
        /// is logged and the socket closed.
        /// </summary>
        protected internal abstract bool HasFreeConnectionSlot();

        /// <summary>
        /// Called under the lock. Returning false makes AcceptLoop close the socket, while true
        /// leaves it with the handler. An exception thrown here is logged and passed to qU, and the
        /// loop keeps going.
        /// </summary>
        protected internal abstract bool HandleConnection(Socket socket);
        internal TcpServerBase(object first, object second) : base(first, second)
        {
        }
        internal TcpServerBase(object second)
            : this(null, second)
        {
        }
        /// <summary>
        /// Handles three named settings and passes any other name to base.FL. When pM() is true the
        /// current value comes back as text; otherwise pe() supplies the new value and "" is
        /// returned. ShareLocalPort is stored as the inverse of BindExclusively, so setting it to
        /// true sets bindExclusively to false.
        /// </summary>
        protected internal override string FL(ArgumentReader request)
        {
            if (request.pa("BindExclusively"))
            {
                if (request.pM())
                {
                    return this.GetBindExclusively().ToString() ?? "";
                }
                this.SetBindExclusively(request.pe());
            }
            else if (request.pa("ShareLocalPort"))
            {
                if (request.pM())
                {
                    if (!this.GetBindExclusively())
                    {
                        return "true";
                    }
                    return "false";
                }
                this.SetBindExclusively(!request.pe());
            }
            else if (request.pa("UseBackgroundThread"))
            {
                if (request.pM())
                {
                    return this.useBackgroundThread.ToString() ?? "";
                }
                this.useBackgroundThread = request.pe();
            }
            else
            {
                return base.FL(request);
            }
            return "";
        }
        /// <summary>
        /// Port and host cannot change while listening; both setters take the lock and throw (106
        /// and 107) instead.
        /// </summary>
        public override void cn(int port)
        {
            lock (((Buffers)this).s)
            {
                if (this.isListening)
                {
                    throw new ProtocolException(106, "Cannot change LocalPort when Listening is true.");
                }
                base.cn(port);
            }
        }

        public override void cY(string host)
        {
            lock (((Buffers)this).s)
            {
                if (this.isListening)
                {
                    throw new ProtocolException(107, "Cannot change LocalHost when Listening is true.");
                }
                this.O = host;
                // The host is stored in O before BlockingPolicy.IM is called, so Lk sees it even
                // when no socket is open.
                BlockingPolicy.IM(StringHelper.i(host));
            }
        }

        /// <summary>
        /// While listening the port is read from the open socket, so with a port range it reports
        /// the port actually bound; otherwise it falls back to base.Lp.
        /// </summary>
        public override int Lp()
        {
            lock (((Buffers)this).s)
            {
                return this.isListening ? CollectionHelper.S(this.listenerSocket) : base.Lp();
            }
        }

        /// <summary>
        /// Lookup order: the bound socket while listening, then a non-empty O, then GetDefaultHost
        /// when useDefaultHost is set, and "" otherwise. An empty result makes SetListening bind to
        /// the wildcard address.
        /// </summary>
        public override string Lk()
        {
            lock (((Buffers)this).s)
            {
                if (this.isListening)
                {
                    return CollectionHelper.R(this.listenerSocket);
                }
                if (this.O != null && this.O.Length > 0)
                {
                    return this.O;
                }
                if (this.useDefaultHost)
                {
                    return this.GetDefaultHost();
                }
                return "";
            }
        }

        protected internal virtual string GetDefaultHost()
        {
            return CollectionHelper.H();
        }

        /// <summary>
        /// Negative values are stored as 0, which the bind step turns into 50.
        /// </summary>
        public void SetBacklog(int value)
        {
            this.backlog = ((value > 0) ? value : 0);
        }

        public int GetBacklog()
        {
            return this.backlog;
        }

        public void SetBindExclusively(bool value)
        {
            this.bindExclusively = value;
        }

        public bool GetBindExclusively()
        {
            return this.bindExclusively;
        }

        public string GetLocalPortRange()
        {
            return this.localPortRange;
        }

        /// <summary>
        /// Changing the range resets boundPort to -1, so the next bind starts from the range's
        /// first port.
        /// </summary>
        public void SetLocalPortRange(string value)
        {
            this.boundPort = -1;
            this.localPortRange = ((value != null) ? value : "");
        }

        public int GetBoundPort()
        {
            return this.boundPort;
        }

        public void SetBoundPort(int value)
        {
            this.boundPort = value;
        }

        public bool IsListening()
        {
            return this.isListening;
        }

        /// <summary>
        /// Passing true while already listening stops the listener and starts it again. Passing
        /// false stops only a listener that is running.
        /// </summary>
        public virtual void SetListening(bool value)
        {
            if (value)
            {
                if (this.isListening)
                {
                    this.Stop();
                }
                this.hT();
                // When TW() is 0 or 1, a non-null NN() is required before any socket is made;
                // otherwise ProtocolException 282 is thrown.
                if (this.TW() == 1 || this.TW() == 0)
                {
                    if (this.NN() == null)
                    {
                        string message = "A valid certificate is required before the server can be activated.";
                        throw new ProtocolException(282, message);
                    }
                    this.Dj();
                    ProtocolEngine.TJ(this.o(), this.Np());
                }
                IPAddress address = null;
                string host = this.Lk();
                int port = this.Lp();
                Exception error = null;
                try
                {
                    // TC() picks the IPv6 or the IPv4 wildcard. A host that parses as an IP
                    // address is used directly. Otherwise the DNS results are scanned for the
                    // first address of the wanted family, falling back to the first entry.
                    address = (this.TC() ? IPAddress.IPv6Any : IPAddress.Any);
                    if (host.Length > 0)
                    {
                        IPHostEntry hostEntry = (!IPAddress.TryParse(host.Trim(), out address)) ? Dns.GetHostEntry(host) : null;
                        if (hostEntry != null && hostEntry.AddressList.Length != 0)
                        {
                            address = hostEntry.AddressList[0];
                            for (int i = 0; i < hostEntry.AddressList.Length; i++)
                            {
                                if (hostEntry.AddressList[i].AddressFamily == (this.TC() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                                {
                                    address = hostEntry.AddressList[i];
                                    break;
                                }
                            }
                        }
                    }
                    this.listenerSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                }
                catch (Exception createError)
                {
                    this.listenerSocket = null;
                    error = createError;
                }
                try
                {
                    // Only when creation failed and no host was given does useDefaultAddress allow
                    // a second try on AddressUtil.j(). The error reported is the last one caught.
                    if (this.listenerSocket == null && (host == null || host.Length == 0) && this.useDefaultAddress)
                    {
                        address = AddressUtil.j();
                        this.listenerSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    }
                }
                catch (Exception fallbackError)
                {
                    this.listenerSocket = null;
                    error = fallbackError;
                }
                if (this.listenerSocket == null)
                {
                    string createMessage = "Could not create server socket";
                    createMessage = ((error == null) ? (createMessage + ".") : (createMessage + ": " + ProtocolException.K(error)));
                    // Socket errors carry the code from ProtocolException.X; other errors carry 0.
                    throw new ProtocolException((error is SocketException) ? ProtocolException.X(error) : 0, createMessage);
                }
                try
                {
                    // The option is written only when it disagrees with the setting: with
                    // bindExclusively true and a current value of 1, it is set to 0.
                    bool reuseAddress = (int)this.listenerSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) == 1;
                    if (reuseAddress == this.bindExclusively)
                    {
                        this.listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, this.bindExclusively ? 0 : 1);
                    }
                }
                catch (Exception configureError)
                {
                    this.listenerSocket = null;
                    string configureMessage = "Could not configure server socket: " + ProtocolException.K(configureError);
                    throw new ProtocolException((configureError is SocketException) ? ProtocolException.X(configureError) : 0, configureMessage);
                }
                // With a range set, the start port comes from FindAvailablePort and replaces the
                // one from Lp().
                if (this.localPortRange != null && this.localPortRange.Length > 0)
                {
                    this.boundPort = TcpServerBase.FindAvailablePort(this.localPortRange, this.boundPort);
                    port = this.boundPort;
                }
                // firstPort marks where the search began, so a walk through the range stops after
                // one full cycle.
                int firstPort = this.boundPort;
                while (true)
                {
                    try
                    {
                        this.listenerSocket.Bind(new IPEndPoint(address, port));
                        this.listenerSocket.Listen((this.backlog == 0) ? 50 : this.backlog);
                        this.boundPort = port;
                    }
                    catch (Exception bindError)
                    {
                        int code = ProtocolException.X(bindError);
                        string bindMessage = "Could not bind server socket: " + ProtocolException.K(bindError);
                        // Without a range, or when no next port exists (-1), the bind error is
                        // thrown at once. With range "5000-5001" and 5000 busy, the next try is
                        // 5001. If that fails too, the search wraps to 5000, which equals
                        // firstPort, and the error is thrown.
                        if (this.localPortRange == null || this.localPortRange.Length == 0 || (this.boundPort = TcpServerBase.FindAvailablePort(this.localPortRange, this.boundPort)) == -1)
                        {
                            this.listenerSocket = null;
                            throw new ProtocolException(code, bindMessage);
                        }
                        if (this.boundPort == firstPort)
                        {
                            this.listenerSocket = null;
                            throw new ProtocolException(code, bindMessage);
                        }
                        port = this.boundPort;
                        // Each failed port is reported through VL before the next bind attempt.
                        this.VL(code, bindMessage);
                        continue;
                    }
                    break;
                }
                try
                {
                    this.listenerThread = new Thread(this.AcceptLoop);
                    this.listenerThread.IsBackground = this.useBackgroundThread;
                    this.listenerThread.Start();
                    // AcceptLoop sets isListening on its own thread, so this wait keeps the method
                    // from returning before accepting has begun.
                    while (!this.isListening)
                    {
                        JL(1);
                    }
                }
                catch (ProtocolException startError)
                {
                    this.Stop();
                    throw startError;
                }
            }
            else if (this.isListening)
            {
                this.Stop();
            }
        }

        /// <summary>
        /// Returns the next port after currentPort across parts written as "lower" or
        /// "lower-upper"; a trailing '-' means up to 65535. For parts "5000-5002" and "6000":
        /// currentPort -1 gives 5000, 5000 gives 5001, 5002 gives 6000, and 6000 wraps back to
        /// 5000. Parts that fail to parse are skipped, and with no parsable lower bound the result
        /// is -1.
        /// </summary>
        public static int FindAvailablePort(string range, int currentPort)
        {
            int firstPort = -1;
            string[] parts = StringHelper.MF(range, ",", true);
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0)
                {
                    continue;
                }
                if (parts[i].Trim().EndsWith("-", System.StringComparison.Ordinal))
                {
                    parts[i] += "65535";
                }
                string[] bounds = StringHelper.MF(parts[i], "-", true);
                int lower = 0;
                int upper = 0;
                try
                {
                    if (bounds.Length != 0)
                    {
                        lower = int.Parse(bounds[0]);
                        if (firstPort < 0)
                        {
                            firstPort = lower;
                        }
                        if (lower > currentPort)
                        {
                            return lower;
                        }
                    }
                    // A single-port part can be chosen only through the lower > currentPort test
                    // above.
                    if (bounds.Length <= 1)
                    {
                        continue;
                    }
                    upper = int.Parse(bounds[1]);
                    if (currentPort < upper)
                    {
                        return currentPort + 1;
                    }
                }
                catch (Exception)
                {
                }
            }
            return firstPort;
        }

        protected internal void Stop()
        {
            StopListening(true);
        }
        /// <summary>
        /// Returns at once when the server is neither listening nor has a thread, so repeated calls
        /// do nothing.
        /// </summary>
        protected internal virtual void StopListening(bool wait)
        {
            lock (((Buffers)this).s)
            {
                if (!this.isListening && this.listenerThread == null)
                {
                    return;
                }
                this.isListening = false;
                if (this.listenerSocket != null)
                {
                    try
                    {
                        // Shutdown is skipped when Buffers.N() is true. Close then releases the
                        // socket, so the Accept waiting in AcceptLoop fails and the loop sees the
                        // cleared flag.
                        if (!Buffers.N())
                        {
                            this.listenerSocket.Shutdown(SocketShutdown.Both);
                        }
                        this.listenerSocket.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
                CollectionHelper.W(((Buffers)this).s);
                // The wait depends on AcceptLoop setting listenerThread to null as it exits.
                if (wait)
                {
                    while (this.listenerThread != null)
                    {
                        CollectionHelper.t(((Buffers)this).s, 20);
                    }
                }
            }
        }
        /// <summary>
        /// Runs on listenerThread. It marks the server as listening, then accepts one socket per
        /// pass and deals with it under the lock until isListening turns false.
        /// </summary>
        protected internal virtual void AcceptLoop()
        {
            this.isListening = true;
            while (this.isListening)
            {
                lock (((Buffers)this).s)
                {
                    // The flag is checked again under the lock, so a stop that lands between
                    // passes ends the loop before another Accept.
                    if (!this.isListening)
                    {
                        break;
                    }
                }
                try
                {
                    // Accept blocks outside the lock, so stops and setters are not held up while
                    // the thread waits for a client.
                    Socket socket = this.listenerSocket.Accept();
                    lock (((Buffers)this).s)
                    {
                        if (!this.HasFreeConnectionSlot())
                        {
                            VL(0, "Out of connection slots.");
                            // Shutdown and Close each have their own try, so a failed shutdown
                            // still leads to a close.
                            try
                            {
                                socket.Shutdown(SocketShutdown.Both);
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                socket.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                if (!HandleConnection(socket))
                                {
                                    try
                                    {
                                        socket.Shutdown(SocketShutdown.Both);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        socket.Close();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // If the handler stopped the server, the fields are cleared and
                                // the thread exits here at once.
                                if (!this.isListening)
                                {
                                    this.listenerSocket = null;
                                    this.listenerThread = null;
                                    CollectionHelper.W(((Buffers)this).s);
                                    return;
                                }
                            }
                            catch (Exception handlerError)
                            {
                                try
                                {
                                    socket.Shutdown(SocketShutdown.Both);
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    socket.Close();
                                }
                                catch (Exception)
                                {
                                }
                                string message = "Listening error: " + ProtocolException.K(handlerError);
                                VL(0, message);
                                qU(handlerError);
                            }
                        }
                    }
                }
                catch (SocketException)
                {
                }
                catch (IOException)
                {
                }
                catch (Exception acceptError)
                {
                    // Socket and IO errors from Accept, such as those after Close, are ignored.
                    // Other errors are only logged, and the loop keeps accepting while isListening
                    // stays true.
                    VL(0, ProtocolException.K(acceptError));
                }
            }
            // On exit the socket is cleared under the lock. listenerThread is cleared last, which
            // releases a waiting StopListening(true).
            lock (((Buffers)this).s)
            {
                this.listenerSocket = null;
                CollectionHelper.W(((Buffers)this).s);
            }
            this.listenerThread = null;
        }
    }
}
