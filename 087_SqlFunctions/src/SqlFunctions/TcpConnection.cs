using System;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace SqlFunctions {
    /// <summary>
    /// TCP client connection.
    /// </summary>
    internal sealed class TcpConnection : BufferedSocket, ISocketConnection {
        SocketAsyncEventArgs receiveArgs;
        object remoteLookupToken;
        string remoteHost = "";
        System.Net.IPAddress remoteAddress;
        int remotePort;

        object localLookupToken;
        string localHost = "";
        System.Net.IPAddress localAddress;
        int localPort;
        
        /// <summary>
        /// Larger defaults are used when PlatformInfo.n() is 6 or higher.
        /// </summary>
        int receiveBufferSize = PlatformInfo.n() < 6 ? 65536 : 1048576;
        int sendBufferSize = PlatformInfo.n() < 6 ? 65536 : 262144;
        bool debugEnabled;

        int ipVersion = 0; // 0=IPv4, 1=IPv6, 2=Both

        bool useIPv6 = false;
        bool connecting;

        internal TcpConnection(ConnectionHost connectionHost, System.Net.Sockets.Socket existingSocket, object context)
            : base(connectionHost, existingSocket, context) {
        }

        /// <summary>
        /// Gets or sets a timeout used while writing.
        /// </summary>
        public int Timeout=1000;

        public int PollMilliseconds = -1;
        bool lingerEnabled = true;
        bool keepAlive=false;
        int lingerTime=0;
        int keepAliveTime=0;
        int keepAliveInterval=0;

        /// <summary>
        /// Disposes the internal resources for this instance
        /// </summary>
        /// <param name="disposing">True to close the connection</param>
        public override void Dispose(bool disposing) {
            if (receiveArgs != null) {
                receiveArgs.Dispose();
                receiveArgs = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the remote host for the connection.
        /// </summary>
        public string GetRemoteHost() {
            lock (((ChannelBase)this).B) {
                if (socket != null && socket.RemoteEndPoint != null)
                {
                    try 
                    { return ((System.Net.IPEndPoint) socket.RemoteEndPoint).Address.ToString(); }
                    catch (Exception ex) { throw new CngException(ex); }
                }
                return remoteHost;
            }
        }
        /// <summary>
        /// Sets the remote host for the connection. This property cannot be changed 
        /// while a connection is in progress.
        /// </summary>
        public void SetRemoteHost(string value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    string message = "Cannot change the RemoteHost at this time. A connection is in progress.";
                    throw new CngException(101, message);
                }
                remoteHost = value != null ? value : "";
                remoteAddress = null;

                if (remoteHost.Length == 0) { 
                    return; 
                }

                // see if it is an IP address
                if (System.Net.IPAddress.TryParse(remoteHost, out remoteAddress)) {
                    // A literal address is used as given; when both versions are allowed it picks
                    // the IP version, as a resolved name would.
                    if (ipVersion == 2) {
                        useIPv6 = remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
                        if (localAddress != null) {
                            if (localAddress.AddressFamily != remoteAddress.AddressFamily) {
                                localAddress = null;
                            }
                        }
                    }
                    return;
                }

                // start asynch
                remoteAddress = null;
                remoteLookupToken = new object();
                try {
                    host.DD();
                    new Thread(new ThreadStart(ResolveRemoteHostThread)).Start();
                    // The lookup runs on another thread that takes the same lock; the host pump
                    // must let it in, and the loop ends once remoteAddress is set or the lookup
                    // thread stores an error in host.coo.
                    while (remoteAddress == null && host.coo == null) { ((JsonReaderBase)host).b(); }
                } finally {
                    // Clearing the token makes any lookup thread that starts late return at once
                    // without writing results.
                    remoteLookupToken = null;
                }
            }
        }
        /// <summary>
        /// Gets the remote port for the socket connection
        /// </summary>
        public int GetRemotePort() {
            lock (((ChannelBase)this).B) {
                if ((socket != null) && (socket.RemoteEndPoint != null)) {
                    try { return ((System.Net.IPEndPoint) socket.RemoteEndPoint).Port; }
                    catch (Exception ex) { throw new CngException(ex); }
                }
                return remotePort;
            }
        }
        /// <summary>
        /// Gets the local host for the socket connection.
        /// </summary>
        public string GetLocalHost() {
            lock (((ChannelBase)this).B) {
                if ((socket != null) && (socket.LocalEndPoint != null)) {
                    try { return ((System.Net.IPEndPoint) socket.LocalEndPoint).Address.ToString(); }
                    catch (Exception ex) { throw new CngException(ex); }
                }
                if (localHost.Length > 0) { return localHost; }
                return System.Net.Dns.GetHostName();
            }
        }

        /// <summary>
        /// Sets the local host for the connection. This property cannot be changed
        /// while a connection is in progress.
        /// 
        /// If no local host is set then the connection will bind to any IP that the local machine uses.
        /// </summary>
        public void SetLocalHost(string value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    string message = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new CngException(1119, message);
                }
                if (value == null) value = "";
                localHost = value;
                localAddress = null;
                if (localHost.Length == 0) return; // done
                if (System.Net.IPAddress.TryParse(localHost, out localAddress)) return; // it was an IP address - done
                
                localLookupToken = new Object();
                try {
                    host.DD();
                    System.Threading.Tasks.Task.Run(() => ResolveLocalHostThread());
                    // Like the remote lookup, this loop also ends when the lookup thread stores an
                    // error in host.coo.
                    while (localAddress == null && host.coo == null) { ((JsonReaderBase)host).b(); }
                } finally {
                    localLookupToken = null;
                }
            }
        }

        /// <summary>
        /// Gets the local port for the socket connection.
        /// </summary>
        public int GetLocalPort() {
            lock (((ChannelBase)this).B) {
                if ((socket != null) && (socket.LocalEndPoint != null)) {
                    try { return ((System.Net.IPEndPoint) socket.LocalEndPoint).Port; }
                    catch (Exception ex) { throw new CngException(ex); }
                }
                return localPort;
            }
        }
        /// <summary>
        /// Sets the remote port for the socket connection. This property cannot be
        /// changed while a connection is in progress.
        /// </summary>
        public void SetRemotePort(int value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    string message = "Cannot change the RemotePort at this time. A connection is in progress.";
                    throw new CngException(100, message);
                }
                remotePort = value;
            }
        }
        /// <summary>
        /// Sets the local port for the socket connection. This property cannot be
        /// changed while a connection is in progress.
        /// </summary>
        public void SetLocalPort(int value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    string message = "Cannot change the LocalPort at this time. A connection is in progress.";
                    throw new CngException(106, message);
                }
                localPort = value;
            }
        }
        /// <summary>
        /// Determines if an IPv4 or IPv6 connection will be used.
        /// </summary>
        public void SetUseIPv6(bool value) {
            useIPv6 = value;
            ipVersion = value ? 1 : 0;
        }

        /// <summary>
        /// Gets a value determining if an IPv4 or IPv6 connection will be used.
        /// </summary>
        public bool GetUseIPv6() {
            return useIPv6;
        }
        /// <summary>
        /// Sets the IP protocol version to be used by the connection.
        /// </summary>
        /// <remarks>
        /// The values that may be set are:
        /// IPv4 = 0
        /// IPv6 = 1
        /// IPv4 or IPv6 = 2
        /// </remarks>
        public void SetIPVersion(int value) {
            if (value!=0 && value!=1 && value!=2) { throw new System.Exception("Invalid IPVersion value."); }
            ipVersion=value;
            useIPv6 = (value==1 || value==2);
        }
        /// <summary>
        /// Gets the IP protocol version of the connection.
        /// </summary>
        public int GetIPVersion() {
            return ipVersion;
        }
        /// <summary>
        /// Gets the size of the data (in bytes) that can be received at a time.
        /// </summary>
        public int GetReceiveBufferLength() {
            lock (((ChannelBase)this).B) { return receiveBuffer.Length; }
        }

        /// <summary>
        /// Sets the size of the data (in bytes) that will be read at a time.
        /// </summary>
        public void SetReceiveBufferSize(int value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    if (socket.Connected) {
                        string message = "Cannot change the RecvBufferSize at this time. A connection is in progress.";
                        throw new CngException(0, message);
                    }
                    socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value);
                }
                receiveBufferSize = value;
                // The receive and filter buffers are reallocated at the new size, which is why
                // resizing is refused while connected.
                receiveBuffer = new byte[value];
                filterBuffer = new byte[value];
            }
        }
        /// <summary>
        /// Sets the size of the data (in bytes) that will be read at a time. This
        /// property is for internal use only.
        /// </summary>
        public void ApplyReceiveBufferSize(int value) {
            lock (((ChannelBase)this).B) {
                if (!(socket == null))
                    if (socket.Connected)
                        try {
                            // Values of 2048 or less are stored but never applied to the socket,
                            // here and in ApplySocketOptions.
                            if (value > 2048) socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value);
                        } catch { }
                receiveBufferSize = value;
            }
        }

        /// <summary>
        /// Gets the size of the data (in bytes) that will be read at a time.
        /// </summary>
        public int GetReceiveBufferSize() {
            lock (((ChannelBase)this).B) { return receiveBufferSize; }
        }
        /// <summary>
        /// Sets the size of the data (in bytes) that will be sent at a time. This
        /// property is for internal use only.
        /// </summary>
        public void SetSendBufferSize(int value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    if (socket.Connected) {
                        try {
                            if (value > 2048) socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, value);
                        } catch { }
                    }
                }
                sendBufferSize = value;
            }
        }

        /// <summary>
        /// Gets the size of the data (in bytes) that will be sent at a time.
        /// </summary>
        public int GetSendBufferSize() {
            lock (((ChannelBase)this).B) { return sendBufferSize; }
        }

        /// <summary>
        /// Enables the receipt of OutOfBand data to be received inline with normal data.
        /// </summary>
        /// <remarks>
        /// Set to 1 to enable OOB, set to 0 to disable OOB. When the socket is configured
        /// transmit both urgent (out of band) and normal data on the same connection.
        /// </remarks>
        public void SetOutOfBandInline(bool value) {
            lock (((ChannelBase)this).B) {
                if (base.IsConnectedState()) {
                    try {
                        socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, value ? 1 : 0);
                    }
                    catch (Exception ex) {
                        string message = "Could not set OutOfBand: " + ex.Message;
                        throw new CngException(202, message);
                    }
                }
            }
        }
        /// <summary>
        /// Gets whether out of band data will be sent on the connection.
        /// </summary>
        public bool GetOutOfBandInline() {
            lock (((ChannelBase)this).B) {
                if (base.IsConnectedState()) {
                    return ((int) socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline)) != 0;
                }
                return false;
            }
        }
        /// <summary>
        /// Sets whether the connection lingers on close to transmit pending data.
        /// </summary>
        public void SetLingerEnabled(bool value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    if (socket.Connected) {
                        try {

                            // configure linger option to ensure that any pending outgoing data will be transmitted, or it will be discarded on disconnect
                            System.Net.Sockets.LingerOption LO = null;
                            if (value) {
                                // A linger time of zero with lingering enabled means plain close,
                                // with no linger; disabled means linger 0, which resets the
                                // connection and discards unsent data.
                                if (lingerTime == 0) { LO = new System.Net.Sockets.LingerOption(false, 0); }
                                else { LO = new System.Net.Sockets.LingerOption(true, lingerTime); }
                            }
                            else { LO = new System.Net.Sockets.LingerOption(true, 0); }
                            socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, LO);
                        }
                        catch { }
                    }
                }
                lingerEnabled = value;
            }
        }
        /// <summary>
        /// Gets whether the connection lingers on close to transmit pending data.
        /// </summary>
        public bool GetLingerEnabled() {
            lock (((ChannelBase)this).B) {
                return lingerEnabled;
            }
        }
        public void SetLingerTime(int value) {
            lingerTime = value;
            // Reapplies linger to a connected socket so the new time takes effect at once.
            SetLingerEnabled(lingerEnabled);
        }
        public int GetLingerTime() {
            lock (((ChannelBase)this).B) {
                return lingerTime;
            }
        }
        public void SetKeepAlive2(bool value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    if (socket.Connected) {
                        try {
                            // set the 'Keep Alive' flag
                            if (value && (keepAliveTime > 0 || keepAliveInterval > 0)) { // non-default value
                                byte[] keepAliveValues = new byte[12];
                                BitConverter.GetBytes((uint)(value ? 1 : 0)).CopyTo(keepAliveValues, 0);
                                BitConverter.GetBytes((uint)(keepAliveTime > 0 ? keepAliveTime : 7200000)).CopyTo(keepAliveValues, 4);
                                BitConverter.GetBytes((uint)(keepAliveInterval > 0 ? keepAliveInterval : 1000)).CopyTo(keepAliveValues, 8);
                                socket.IOControl(IOControlCode.KeepAliveValues, keepAliveValues, null);
                            } else {
                                socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, value ? 1 : 0);
                            }
                        }
                        catch { }
                    }
                }
                keepAlive = value;
            }
        }
        public bool GetKeepAlive() {
            lock (((ChannelBase)this).B) {
                return keepAlive;
            }
        }
        public void SetKeepAliveTime(int value) {
            lock (((ChannelBase)this).B) {
                keepAliveTime = value;
                // Setting a time or interval turns keep-alive on, but a zero time does not turn it
                // off while the interval or the flag is still set.
                SetKeepAlive2((value > 0) || (keepAliveInterval > 0) || keepAlive);
            }
        }
        public int GetKeepAliveTime() {
            lock (((ChannelBase)this).B) {
                return keepAliveTime;
            }
        }
        public void SetKeepAliveInterval(int value) {
            lock (((ChannelBase)this).B) {
                keepAliveInterval = value;
                SetKeepAlive2((keepAliveTime > 0) || (value > 0) || keepAlive);
            }
        }
        public int GetKeepAliveInterval() {
            lock (((ChannelBase)this).B) {
                return keepAliveInterval;
            }
        }
        public void SetDebug(bool value) {
            lock (((ChannelBase)this).B) {
                if (socket != null) {
                    if (socket.Connected) {
                        try { socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, value); }
                        catch { }
                    }
                }
                debugEnabled = value;
            }
        }
        public bool GetDebug() {
            lock (((ChannelBase)this).B) {
                return debugEnabled;
            }
        }
        /// <summary>
        /// Sets whether the socket operates in blocking mode.
        /// </summary>
        public void SetBlocking(bool value) { 
            lock (((ChannelBase)this).B) {
                if (base.IsConnectedState()) { socket.Blocking = value; } // When a socket is in blocking mode, calls like Send and Receive will block until the operation completes. When a socket is in non-blocking mode, those calls will return immediately.
                blockingMode = value;
            } 
        }
        /// <summary>
        /// Indicates whether the socket will wait for an operation to complete before returning.
        /// </summary>
        public bool GetBlocking() {
            lock (((ChannelBase)this).B) { 
                return socket != null ? socket.Blocking : blockingMode; 
            } 
        }

        public bool IsUsingFirewall() {
            return base.HasPendingData();
        }
        /// <summary>
        /// Starts an asynchronous receive on the connection.
        /// </summary>
        public override void StartReceiving() {
            if (!dataAvailable) return;
            int length = base.GetFreeSpace();
            if (length > 0)
            {
                dataAvailable = false;
                byte[] buffer = receiveBuffer; // recycle buffer (NOTE: resized at this point)
                int offset = writeEnd;
                // see if we should be decompressing the data
                if (filter!=null) {
                    // When the filter already holds inflated data it is written straight into the
                    // ring buffer and another receive pump follows, with no socket read.
                    if (filter.Fy()) {
                        // decompress the data
                        int inflated = filter.yx(buffer, offset, length);
                        host.L(1, buffer, offset, inflated);
                        writeEnd = WrapIndex(writeEnd, inflated);
                        dataAvailable = true;
                        PumpReceive();
                        return; // done - will asynch receive again 
                    } else {
                        // Compressed data is read into filterBuffer from offset 0, not into the
                        // ring buffer.
                        buffer = filterBuffer; offset = 0; length = filterBuffer.Length; // temp buffer
                    }
                }

                try {
                    var runner = new ReceiveCallbackRunner();
                    runner.Owner = this;
                    PrepareReceiveArgs(socket);
                    runner.Args = receiveArgs;
                    runner.Args.SetBuffer(buffer, offset, length);
                    var res = socket.ReceiveAsync(runner.Args);
                    // ReceiveAsync returns false when it completed synchronously; Completed is
                    // then not raised, so the runner must invoke the handler itself or the
                    // received bytes would be lost.
                    if (!res) new Thread(new ThreadStart(runner.Run)).Start();
                }
                catch (Exception ex) {
                    ReportError(new CngException(ex)); // notify exception
                    try { if (autoClose && IsUsingFirewall()) { closePending=true; } else { ChangeConnection(false,false); } }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Sends urgent (Out Of Band) data to the client
        /// </summary>
        public void SendUrgentData(byte[] data) {
            if (data==null || data.Length==0) return;
            if (base.IsConnectedState()) {
                try { socket.Send(data, 0, data.Length, System.Net.Sockets.SocketFlags.OutOfBand); }
                catch (Exception ex) { string message="Error sending TCP urgent data: " + ex.Message; throw new CngException(0, message); }
            }
        }
        
        /// <summary>
        /// Sends data on the connection.
        /// </summary>
        public override void WriteThrough(byte[] buffer, int offset, int count, int mode, bool wait) {
            sequenceNumber=0;
            try {
                closing = true;
                ioThread = ArrayUtility.m();
                System.Net.Sockets.Socket sendSocket= socket;

                // send all of the data
                while (count>0) {
                    lock (((ChannelBase)this).B) {
                        // Waits, with the lock released by the host pump, until the socket is
                        // writable, an error is pending, or the socket is replaced; with wait
                        // false it goes straight to the send.
                        while ((pendingError==null) & wait && (socket!=null && sendSocket==socket) && !sendSocket.Poll(Timeout, System.Net.Sockets.SelectMode.SelectWrite)) {
                            if (this.PollMilliseconds > 0) { host.MW(this.PollMilliseconds); }
                            else { ((JsonReaderBase)host).b(); }
                        }
                        if (pendingError!=null) { throw pendingError; }
                        ThrottleWait();
                        // The socket captured at entry is compared again after the wait, so data
                        // is never sent on a socket that was swapped or closed while waiting.
                        if ((sendSocket!=socket) || (socket==null)) { throw new CngException(1117, "Action impossible while not connected."); }
                    }
                    try {
                        int sent=socket.Send(buffer, offset, count, System.Net.Sockets.SocketFlags.None);
                        host.k(sent);
                        if (mode!=1) {
                            byte[] sentData;
                            // Only the bytes actually sent are passed on; a partial send of 100
                            // out of 4096 bytes at offset 0 copies 100 bytes.
                            if (sent < buffer.Length) { sentData = ByteUtility.H(buffer, offset, sent); }
                            else { sentData=buffer; }
                            SendWithCode(sent, sentData);
                        }
                        sequenceNumber += sent;
                        offset += sent;
                        count -= sent;
                        lock (((ChannelBase)this).B) { 
                            windowStart = ArrayHelper.b();
                            bytesInWindow += sent; 
                        }
                        if (!wait) { break; }
                    } catch (Exception ex) {
                        // 10035 is the would-block code of a non-blocking socket; any other
                        // failure detaches the socket and rethrows.
                        if (!(ex is System.Net.Sockets.SocketException) || CngException.k(ex)!=10035) {
                            // other exception - stop
                            CngException error=new CngException(ex);
                            lock (((ChannelBase)this).B) {
                                closing=false;
                                if ((socket!=null) && socket.Connected) {
                                    // disconnect - ignore errors
                                    OnDetach();
                                    NotifyClosed(error);
                                }
                            }
                            throw error;
                        } else {
                            // would block - start another thread to wait
                            lock (((ChannelBase)this).B) {
                                // start thread to detect if the socket has been sent
                                // the thread will terminate when the send finishes
                                WritePollRunner runner=new WritePollRunner();
                                runner.Owner=this;
                                runner.State=new PollState(socket,wait);
                                // The poll thread sets operationReady once the socket is writable;
                                // in blocking mode this thread pumps until then, in non-blocking
                                // mode the caller gets error 135 and is released later through
                                // ReleaseSocket.
                                new Thread(new ThreadStart(runner.Run)).Start();

                                if (wait) {
                                    // blocking - wait for the event to fire
                                    while (! operationReady) { // need to step out of the lock to allow other thread to talk
                                        try { ((JsonReaderBase)host).b(); }
                                        catch (Exception waitError) {
                                            // Clearing Blocking makes the poll thread treat the
                                            // wait as abandoned, so it releases the socket instead
                                            // of leaving a waiter.
                                            runner.State.Blocking=false; // release other thread (it will exit)
                                            throw waitError; // continue with exception
                                        }
                                    }
                                    operationReady=false;
                                } else {
                                    // non-blocking, so release the lock and throw
                                    base.OnWouldBlock();
                                    throw new CngException(135, "Operation would block.");
                                }
                            } // LOCK
                        }
                    }
                } // while > 0
                // Set after the whole buffer is sent so the next WriteThrough starts in the ready
                // state.
                operationReady=true;
            } finally { 
                closing=false;
                ioThread=null;
            }
        }

        /// <summary>
        /// Called from the thread to wait until the socket can be written to.
        /// </summary>
        void WaitForWritable(object value) {
            PollState pollState=(PollState) value;
            object pollSocket=pollState.SocketHandle;
            lock (((ChannelBase)this).B) {
                while (!operationReady) {
                    // The loop ends as soon as the socket it was started for is no longer the
                    // current one, so a stale poll thread cannot signal a new connection.
                    if ((socket==null) || (pollSocket!=socket)) { return; }
                    try {
                        operationReady=socket.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite);
                        ArrayUtility.r(((ChannelBase)this).B, 10);
                        if (!pollState.Blocking) {
                            // wait some more
                            host.MW(1);
                        }
                    }
                    catch (Exception) {}
                }
                if (pollSocket!=socket) {return;}
                operationReady=true;
                if (! pollState.Blocking) {
                    ReleaseSocket(); // send/recv thread is waiting - release it
                }
                ArrayUtility.n(((ChannelBase)this).B);
            }
        }

        /// <summary>
        /// Internal use only - called to setup the SEND/RECV thread.
        /// </summary>
        void CompleteConnect(object value) {
            try {
                lock (((ChannelBase)this).B) {
                    connecting=false;
                    if ((socket!=null) && socket.Connected) {
                        // it connected!
                        ApplySocketOptions();
                        state=1;
                        operationReady=dataAvailable=true;
                        try { OnClosed(); }
                        catch (CngException error) {
                            // Any setup error, such as error 303 for a missing log file, ends
                            // setup through HandleError.
                            try { DetachFilter(); }
                            catch {} // ignore
                            base.HandleError(error);
                            return;
                        }

                        // Setup may replace the socket through OnClosed; receiving starts only if
                        // the socket connected here is still current.
                        if (value!=socket) { return; }
                        // setup to receive
                        PumpReceive();
                    } else {
                        // either timed-out OR it failed
                        DetachFilter();
                        // notify error
                        base.HandleError(pendingError);
                        pendingError=null;
                    }
                    ArrayUtility.n(((ChannelBase)this).B);
                } // LOCK
            }
            catch {}
        }
        /// <summary>
        /// Update the properties of the newly-allocated socket according 
        /// to the current connection parameters.
        /// </summary>
        void ApplySocketOptions() {
            // Each option falls back to reading the socket's actual value when setting fails, so
            // the stored fields reflect what the socket really uses.
            socket.Blocking=blockingMode;

            // set the 'Debug' flag
            try { socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, debugEnabled ? 1 : 0); }
            catch {
                try { debugEnabled = ((int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug)) == 1; }
                catch { }
            }

            // set the 'Keep Alive' flag
            try { SetKeepAlive2(keepAlive); }
            catch 
            {
                try { keepAlive = ((int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive)) == 1; }
                catch { }
            }

            // set our socket's 'Receive Buffer Size'
            try { if (receiveBufferSize>2048) socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket , System.Net.Sockets.SocketOptionName.ReceiveBuffer, receiveBufferSize); }
            catch { try { receiveBufferSize= ((int) socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer)); } catch { } }

            // set our socket's 'Send Buffer Size'
            try { if (sendBufferSize>2048) socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, sendBufferSize); }
            catch { try { sendBufferSize= ((int) socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer)); } catch { } }

            // set linger option
            System.Net.Sockets.LingerOption LO = null;
            try {
                if (lingerEnabled) {
                    if (lingerTime == 0) LO = new System.Net.Sockets.LingerOption(false, 0); // linger -> off
                    else LO = new System.Net.Sockets.LingerOption(true, lingerTime); // linger -> timeout (seconds)
                }
                else LO = new System.Net.Sockets.LingerOption(true, 0); // linger -> 0 (false close)
                socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, LO);
            } catch { }
        }

        /// <summary>
        /// Shuts down the internal socket
        /// </summary>
        protected override void OnDetach() {
            dataAvailable=pumpEnabled=false;
            if (socket!=null) {
                // A socket still in the middle of connecting is closed without shutdown, since
                // shutting down an unconnected socket throws.
                if (!connecting || socket.Connected) {
                    try { socket.Shutdown(System.Net.Sockets.SocketShutdown.Receive); }
                    catch (Exception ex) { this.ReportError(new CngException(ex)); }

                    // wait for the session to close down (not a very elegant solution, but works)
                    while (closing && (state!=0 && state!=2)) {
                        // The thread that owns the send in progress would wait on itself forever
                        // here, so it stops waiting.
                        if (ioThread==ArrayUtility.m()) {
                            // don't block the owner thread (it won't behave very well)
                            break;
                        }
                        ((JsonReaderBase)host).b();
                    }

                    // kill off socket
                    // & potentially throw
                    try { socket.Shutdown(System.Net.Sockets.SocketShutdown.Send); }
                    catch (Exception ex) { this.ReportError(new CngException(ex)); }
                }
                try { socket.Close(); }
                catch (Exception ex) { this.ReportError(new CngException(ex)); }
                socket=null;
            } // if != null
            // The buffer indexes and state are reset so a later connect starts with an empty
            // receive buffer.
            readStart=readCursor=writeEnd=0;
            state=0;
        }
        /// <summary>
        /// Used internally to resolve the local host name
        /// </summary>
        void ResolveLocalHost(object token) {
            lock (((ChannelBase)this).B) {
                // A token that no longer matches means this lookup was superseded or abandoned, so
                // its result is discarded.
                if (token != localLookupToken) {
                    return;
                }

                try {

                    // must block main thread while looking up
                    var task = System.Net.Dns.GetHostEntryAsync(localHost);
                    while (!task.IsCompleted) host.MW(1);
                    var hostinfo = task.Result;
                    localAddress = hostinfo.AddressList[0];

                    for (int i=0; i<hostinfo.AddressList.Length; i++)
                    {
                        // 23 and 2 are the integer values of AddressFamily.InterNetworkV6 and
                        // InterNetwork; the first address of the wanted family wins, otherwise the
                        // first entry stays.
                        if ((int)hostinfo.AddressList[i].AddressFamily==(useIPv6 ? 23 : 2)) {
                            localAddress=hostinfo.AddressList[i];
                            break;
                        }
                    }
                }
                catch (Exception ex) {
                    host.coo=new CngException(ex);
                }
                localLookupToken=null;
                ArrayUtility.n(((ChannelBase)this).B);
            }
        }
        /// <summary>
        /// Used internally to resolve the remote host name
        /// </summary>
        void ResolveRemoteHost(object token) {
            lock (((ChannelBase)this).B) {
                if (token != remoteLookupToken) {
                    return;
                }

                try {
                    // must block main thread while looking up
                    System.Net.IPHostEntry hostinfo=System.Net.Dns.GetHostEntry(remoteHost);
                    remoteAddress=hostinfo.AddressList[0];

                    for (int i=0; i<hostinfo.AddressList.Length; i++) {
                        if ((int)hostinfo.AddressList[i].AddressFamily==(useIPv6 ? 23 : 2)) {
                            remoteAddress=hostinfo.AddressList[i];
                            break;
                        }
                    }

                    // when both IP versions are allowed, follow the family of the resolved address
                    if (ipVersion==2) {
                        useIPv6=remoteAddress.AddressFamily==System.Net.Sockets.AddressFamily.InterNetworkV6;
                        if (localAddress!=null) {
                            if (localAddress.AddressFamily!=remoteAddress.AddressFamily) {
                                localAddress=null;
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    host.coo=new CngException(ex);
                }

                ArrayUtility.n(((ChannelBase)this).B);
            }
        }

        void PrepareReceiveArgs(object token) {
            // The args object is reused while the socket is the same; a new socket gets fresh args
            // so a stale completion cannot carry the new socket's token.
            if (receiveArgs != null && receiveArgs.UserToken == token) return;

            // clean up old handler if used with a different socket instance
            if (receiveArgs != null) {
                // The handler is detached before disposal so the old args can no longer call back
                // into this instance.
                receiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                receiveArgs.Dispose();
                receiveArgs = null;
            }

            if (token != null) {
                receiveArgs = new SocketAsyncEventArgs();
                receiveArgs.SocketFlags = System.Net.Sockets.SocketFlags.None;
                receiveArgs.Completed += new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                receiveArgs.UserToken = token;
            }
        }

        /// <summary>
        /// Used internally to connect the socket to the remote host
        /// </summary>
        protected override void OnConnect() {
            host.coo = null;
            readStart = readCursor = writeEnd = 0;
            state = 0;

            // create the socket
            // got to an address?
            if (remoteAddress == null) {
                if (host.GH()) throw new CngException(102, "The FirewallHost address is invalid.");
                throw new CngException(102, "The RemoteHost address is invalid.");
            }

            if (localAddress == null) {
                localAddress = useIPv6 ? IPAddress.IPv6Any : IPAddress.Any;
            }

            // The wildcard local address must match the socket's family, or Bind fails with an
            // address-family error.
            if (localAddress == IPAddress.IPv6Any && !useIPv6) {
                localAddress = IPAddress.Any;
            } else if (localAddress == IPAddress.Any && useIPv6) {
                localAddress = IPAddress.IPv6Any;
            }

            if (pendingSocket != null) {
                socket = pendingSocket;
                pendingSocket = null;
            }
            else {
                socket = new System.Net.Sockets.Socket(remoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                IsKeepAlive();
            }
            // A socket that is still unconnected is connected on its own thread; an already
            // connected one skips straight to setup.
            if (!socket.Connected) new Thread(new ThreadStart(ConnectThread)).Start();
            else CompleteConnect(socket);
        }
        /// <summary>
        /// Update when connecting - called from the connect thread.
        /// </summary>
        void ConnectSocket(object value) {
            lock (((ChannelBase)this).B) {
                // Only the socket current when the thread started is connected; a replacement made
                // meanwhile makes this thread exit.
                if (value!=socket) { return; }
                connecting=true;
            }
            try {
                if (! socket.Connected) {
                    // bind to local host & port
                    if (localPort==0 && IsSuspended()) {
                        // bind to an unused port address
                        bool bound=false;
                        // Tries ports 512 to 999, starting at an offset of 0 to 299 from the
                        // current time value, so successive connections spread over the range;
                        // e.g. a value of 1234 starts at 512 + 34 = 546.
                        for (int port=512 + (int)(ArrayHelper.b() % 300L); !bound && port < 1000;port++) {
                            try {
                                socket.Bind(new System.Net.IPEndPoint(localAddress,port));
                                bound=true;
                            }
                            catch (System.Net.Sockets.SocketException) {
                                host.k(0);
                            }
                        }
                        if (! bound) {
                            pendingError=new CngException(5001, "All addresses are in use at this moment.");
                        }
                    }
                    else
                    {
                        try { socket.Bind(new System.Net.IPEndPoint(localAddress, localPort)); }
                        catch (Exception ex)
                        {
                            // A bind failure on port 0 is ignored when ChannelBase.i() is true;
                            // the connect then proceeds on an unbound socket.
                            if (!ChannelBase.i() || localPort != 0)
                            {
                                if (localPort == 0)
                                {
                                    pendingError = new CngException(ex, 5001, String.Format("Could not bind to LocalAddress ({0}). Error: {1}", localAddress, ex.Message));
                                }
                                else
                                {
                                    pendingError = new CngException(ex, 5001, String.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", localAddress, localPort, ex.Message));
                                }
                            }
                        }
                    }
                    
                    // connect to the host
                    if (pendingError==null) { // no errors
                        try { socket.Connect(new System.Net.IPEndPoint (remoteAddress, remotePort)); }
                        catch (Exception ex) { pendingError = new CngException(ex, 700, "Connection failed: " + ex.Message); }
                    } // pendingError == null
                } // Not Connected
                directBuffer=host.bfx?new byte[receiveBuffer.Length]:null;
                CompleteConnect(socket);
            }
            catch {
            }
        }

#region Asynchronous Socket Event Handlers Pool

        void OnReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            lock (((ChannelBase)this).B)
            {
                // Each args object is tagged with the socket it was prepared for; a completion
                // from a replaced or closed socket is dropped here instead of being written into
                // the current buffers.
                if (e.UserToken != socket) return; // supplied socket is no longer the one in use by the network manager

                int received = e.BytesTransferred;
                System.Net.Sockets.SocketException socketError = null;

                if (e.SocketError != SocketError.Success && IsAutoFlush())
                {
                    socketError = new SocketException((int)e.SocketError);

                    // Reset and abort codes become an error only while a send is in progress
                    // (closing is set by WriteThrough); otherwise the zero-byte receive alone
                    // reports the close.
                    switch ((int)e.SocketError) // ignored unless a send is in progress
                    {
                        case 995:   // ERROR_OPERATION_ABORTED
                        case 10052: // WSAENETRESET
                        case 10053: // WSAECONNABORTED
                        case 10054: // WSAECONNRESET
                            if (!closing) socketError = null;
                            break;
                        default:
                            break;
                    }

                    if (socketError != null) pendingError = new CngException(socketError);
                }
                OnDataReceived(received); // exit receive handler with received count (0 = error)
            }
        }

        #endregion

        void ResolveRemoteHostThread() {
            ResolveRemoteHost(remoteLookupToken);
        }

        void ResolveLocalHostThread() {
            ResolveLocalHost(localLookupToken);
        }

        void ConnectThread() {
            ConnectSocket(socket);
        }

        sealed class PollState
        {
            public object SocketHandle;
            public bool Blocking;
            public PollState(object socketHandle, bool blocking)
            {
                this.SocketHandle = socketHandle;
                this.Blocking = blocking;
            }
        }

        sealed class ReceiveCallbackRunner
        {
            public SocketAsyncEventArgs Args;
            public TcpConnection Owner;

            internal void Run()
            {
                Owner.OnReceiveCompleted(Owner, Args);
            }
        }

        sealed class WritePollRunner
        {
            public PollState State;
            public TcpConnection Owner;

            internal void Run()
            {
                Owner.WaitForWritable(State);
            }
        }
    }
}
