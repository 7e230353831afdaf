using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Data;
using System.Resources;

namespace DataAccess
{
    /// <summary>Abstract base class for a buffered, connection-oriented socket.</summary>
    internal abstract partial class BufferedSocketConnection : EmptyBytes, IConnection2
    {
        /// <summary>The owning channel</summary>
        protected ChannelBase Host;
        /// <summary>The underlying socket object</summary>
        protected System.Net.Sockets.Socket CurrentSocket;
        /// <summary>The socket supplied at construction or by ReplaceSocket</summary>
        protected System.Net.Sockets.Socket BaseSocket;
        /// <summary>True when a write may proceed without blocking</summary>
        protected bool WriteReady;
        /// <summary>The blocking mode used for writes and restored on the socket</summary>
        protected bool BlockingWrites = true;
        /// <summary>True if buffered input is processed and delivered automatically.</summary>
        protected bool AutoProcess = true;
        /// <summary>True if read notifications are desired and false otherwise</summary>
        protected bool AutoReceive = true;
        /// <summary>Zero when Connect waits until the connection is established</summary>
        private int connectMode;
        /// <summary>The chunk size used when delivering data</summary>
        private int readChunkSize = 2048;
        /// <summary>A value set by SendTagged and passed on by SendStored</summary>
        protected int UserValue;
        /// <summary>The input buffer.</summary>
        protected byte[] ReceiveBuffer;
        /// <summary>An optional external buffer that receives delivered data.</summary>
        protected byte[] DirectBuffer;
        /// <summary>The read position in the input buffer.</summary>
        protected int ReadPos;
        /// <summary>The scan position in the input buffer.</summary>
        protected int ScanPos;
        /// <summary>The write position in the input buffer.</summary>
        protected int WritePos;
        /// <summary>The connection state (0 = not connected, 1 = connected, 2 = closing).</summary>
        protected int ConnectionState;
        /// <summary>True once data has been received.</summary>
        protected bool DataReceived;
        protected bool Closing;
        /// <summary>Read thread</summary>
        protected System.Threading.Thread WorkerThread;
        /// <summary>The error reported when the connection closes</summary>
        protected EdiException CloseReason;
        /// <summary>True to close once all buffered input has been consumed</summary>
        protected bool IsClosed;
        /// <summary>True when a full close of our connection is pending</summary>
        protected bool DeferredClose;
        protected bool IsReconnecting;
        private bool ready;
        private bool paused;
        /// <summary>True to deliver line terminated data</summary>
        private bool lineMode;
        /// <summary>The maximum length of delivered data</summary>
        private int maxReadLength;
        /// <summary>The termination pattern</summary>
        private byte[] delimiter = EmptyBytes.hmj;
        private bool suspended;
        /// <summary>The byte count used for the current rate.</summary>
        protected long RateBytes;
        /// <summary>The total number of bytes received.</summary>
        protected long TotalBytesReceived;
        private long rateLimit;
        private long rateWindowStart;
        protected long RateSampleStart;
        private bool processing;
        private int lastTerminator = -1;
        private bool closeOnDrain;
        private bool closeSinkOnRelease;
        protected bool SinkUsesBuffer;
        protected bool SinkDetachPending;
        protected IDataSink DataSink;
        protected byte[] SinkBuffer;
        private Hashtable savedState;
        
        /// <summary>Constructor method.</summary>
        /// <param name="host">The owning channel</param>
        /// <param name="baseSocket">An existing socket, or null</param>
        /// <param name="lockObject">The object used for synchronization</param>
        public BufferedSocketConnection(ChannelBase host, System.Net.Sockets.Socket baseSocket, object lockObject) : base(lockObject)
        {
            this.Host = host;
            this.BaseSocket = baseSocket;
            // 65537 bytes hold 65536 of data, because one slot always stays empty so that ReadPos
            // == WritePos can only mean the ring is empty.
            this.ReceiveBuffer = new byte[65537];
        }
        
        /// <summary>Overridden. Releases the channel and the socket.</summary>
        /// <param name="disposing">Garbage collection flag</param>
        public override void Dispose(bool disposing)
        {
            // The host and base socket references are dropped, so no host callback can be made
            // through them afterwards.
            this.Host = null;
            this.BaseSocket = null;
            base.Dispose(disposing);
        }
        
        /// <summary>Closes the connection and replaces the socket.</summary>
        /// <param name="socket">The new socket</param>
        public void ReplaceSocket(object socket)
        {
            // The current connection is closed first, so the close is reported for the old socket
            // before the new one is stored.
            Connect(false, false);
            this.CurrentSocket = null;
            this.BaseSocket = (System.Net.Sockets.Socket)socket;
        }
        
        /// <summary>Get the underlying socket object</summary>
        /// <returns>Socket handle</returns>
        public object GetSocket()
        {
            return this.CurrentSocket;
        }
        
        /// <summary>Sets whether buffered input is processed automatically.</summary>
        /// <param name="autoProcess">Whether to enable or disable processing</param>
        public void SetAutoProcess(bool autoProcess)
        {
            lock (syncRoot)
            {
                this.AutoProcess = autoProcess;
                if (autoProcess)
                    ProcessInput();
            }
        }

        /// <summary>Gets the ready flag.</summary>
        /// <returns>The ready flag</returns>
        public bool GetReady()
        {
            return this.ready;
        }
        
        /// <summary>Sets the ready flag.</summary>
        /// <param name="ready">The ready flag</param>
        public void SetReady(bool ready)
        {
            this.ready = ready;
        }
        
        /// <summary>Gets the paused flag.</summary>
        /// <returns>The paused flag</returns>
        public bool GetPaused()
        {
            return this.paused;
        }
        
        /// <summary>Sets the paused flag.</summary>
        /// <param name="paused">The paused flag</param>
        public void SetPaused(bool paused)
        {
            this.paused = paused;
        }
        
        /// <summary>Whether data is delivered line by line</summary>
        /// <returns>True to deliver line terminated data</returns>
        public bool GetLineMode()
        {
            return this.lineMode;
        }
        
        /// <summary>Sets whether data is delivered line by line</summary>
        /// <param name="lineMode">True to deliver line terminated data</param>
        public void SetLineMode(bool lineMode)
        {
            lock (syncRoot)
            {
                this.lineMode = lineMode;
                if (this.AutoProcess)
                    ProcessInput();
            }
        }
        
        /// <summary>Get the current termination pattern used to determine complete commands.</summary>
        /// <returns>The termination pattern</returns>
        public byte[] GetDelimiter()
        {
            lock (syncRoot)
            {
                return this.delimiter;
            }
        }
        
        /// <summary>Sets a termination pattern. This patterns marks the end of a command.</summary>
        /// <param name="delimiter">The termination pattern</param>
        public void SetDelimiter(byte[] delimiter)
        {
            lock (syncRoot)
            {
                this.delimiter = delimiter;
                if (this.AutoProcess)
                    ProcessInput();
            }
        }
        
        /// <summary>Gets the chunk size used when delivering data.</summary>
        /// <returns>The chunk size</returns>
        public int GetReadChunkSize()
        {
            lock (syncRoot)
            {
                return this.readChunkSize;
            }
        }
        
        /// <summary>Sets the chunk size, enlarging the input buffer if needed.</summary>
        /// <param name="size">Chunk size</param>
        public void SetReadChunkSize(int size)
        {
            lock (syncRoot)
            {
                // The ring must be larger than one chunk because one slot always stays empty, so
                // the size becomes size + 1. The buffer is replaced and never shrunk.
                if (size >= this.ReceiveBuffer.Length)
                {
                    byte[] larger = new byte[size + 1];
                    int unread = WrapIndex(this.WritePos, -this.ReadPos);
                    int scanned = WrapIndex(this.ScanPos, -this.ReadPos);
                    CopyFromBuffer(larger, unread);
                    this.ReceiveBuffer = larger;
                    this.ReadPos = 0;
                    this.ScanPos = scanned;
                    this.WritePos = unread;
                }
                this.readChunkSize = size;
                if (this.AutoProcess)
                    ProcessInput();
            }
        }
        
        /// <summary>Gets the maximum length of delivered data.</summary>
        /// <returns>The maximum length</returns>
        public int GetMaxReadLength()
        {
            lock (syncRoot)
            {
                return this.maxReadLength;
            }
        }
        
        /// <summary>Sets the maximum length of delivered data.</summary>
        /// <param name="maxReadLength">The maximum length</param>
        public void SetMaxReadLength(int maxReadLength)
        {
            lock (syncRoot)
            {
                this.maxReadLength = maxReadLength;
                if (this.AutoProcess)
                    ProcessInput();
            }
        }
        
        /// <summary>Whether the connection closes once all buffered input has been consumed.</summary>
        /// <returns>True to close after the input is consumed</returns>
        public bool GetIsClosed()
        {
            return this.IsClosed;
        }
        
        /// <summary>Defines the approach to closing</summary>
        /// <param name="isClosed">True to close after the input is consumed</param>
        public void SetClosed(bool isClosed)
        {
            this.DeferredClose = false;
            this.IsClosed = isClosed;
        }
        
        /// <summary>Gets the reconnecting flag.</summary>
        /// <returns>The reconnecting flag</returns>
        public bool GetReconnecting()
        {
            return this.IsReconnecting;
        }
        
        /// <summary>Sets the reconnecting flag.</summary>
        /// <param name="isReconnecting">The reconnecting flag</param>
        public void SetReconnecting(bool isReconnecting)
        {
            this.IsReconnecting = isReconnecting;
        }
        
        /// <summary>Gets the value set by SendTagged.</summary>
        /// <returns>The value</returns>
        public int GetUserValue()
        {
            return this.UserValue;
        }
        
        /// <summary>Gets the suspended flag.</summary>
        /// <returns>The suspended flag</returns>
        public bool GetSuspended()
        {
            return this.suspended;
        }
        
        /// <summary>Sets the suspended flag.</summary>
        /// <param name="suspended">The suspended flag</param>
        public void SetSuspended(bool suspended)
        {
            this.suspended = suspended;
        }
        
        /// <summary>Gets the maximum bytes per second (throttle).</summary>
        /// <returns>The maximum bytes per second</returns>
        public long GetRateLimit()
        {
            return this.rateLimit;
        }
        
        /// <summary>Sets the maximum bytes per second (throttle).</summary>
        /// <param name="rateLimit">The maximum bytes per second</param>
        public void SetRateLimit(long rateLimit)
        {
            this.rateLimit = rateLimit;
        }
        
        /// <summary>Gets whether read notifications are enabled.</summary>
        /// <returns>True if read notifications are enabled</returns>
        public bool GetAutoReceive()
        {
            return this.AutoReceive;
        }
        
        /// <summary>Sets whether read notifications are enabled.</summary>
        /// <param name="autoReceive">True to enable read notifications</param>
        public void SetAutoReceive(bool autoReceive)
        {
            this.AutoReceive = autoReceive;
        }
        
        /// <summary>Gets the state saved from the data sink.</summary>
        /// <returns>The saved state</returns>
        public Hashtable TakeSavedState()
        {
            if (this.DataSink != null)
            {
                // The state is read fresh from an attached sink. Otherwise the state captured when
                // the sink was released is returned.
                this.savedState = this.DataSink.Ld();
            }
            return this.savedState;
        }
        
        /// <summary>Processes the buffered input.</summary>
        public void ProcessInput()
        {
            ProcessBuffer(true);
        }
        
        /// <summary>Opens or closes the connection.</summary>
        /// <param name="open">True to open the connection, false to close it</param>
        /// <param name="wait">True to wait until the connection is established</param>
        public void Connect(bool open, bool wait)
        {
            if (open)
            {
                // connectMode 0 means waiting. CompleteClose and HandleError check it to decide
                // whether a waiting Connect must be woken or given the error.
                this.connectMode = wait ? 0 : 1;
                this.WriteReady = false;
                try
                {
                    BeginConnect();
                    if (this.connectMode == 0)
                    {
                        // A null CurrentSocket while waiting means the connection was dropped
                        // during setup, which is reported as error 1120.
                        while (!IsConnected())
                        {
                            if (this.CurrentSocket == null)
                            {
                                throw new EdiException(1120, "Connection dropped by remote host.");
                            }
                            Host.uA();
                        }
                    }
                }
                catch (EdiException error)
                {
                    // The notify decision is taken before ResetState, because ResetState may
                    // change the state it reads. A close is only reported when the peer was
                    // closing and data was still buffered.
                    bool notify = this.ConnectionState == 2 && HasData();
                    ResetState();
                    if (notify)
                        NotifyClosed(this.CloseReason);
                    throw error;
                }
            }
            else
            {
                // Closing a connection that has no socket does nothing and sends no close
                // notification.
                if (this.CurrentSocket == null)
                {
                    return;
                }
                ResetState();
                NotifyClosed(this.CloseReason);
            }
        }
        
        /// <summary>Write data to the connection</summary>
        /// <param name="data">Data to send</param>
        public void Send(byte[] data)
        {
            SendRange(data, 0, data.Length);
        }
        
        /// <summary>Write data to the connection</summary>
        /// <param name="data">Bytes to send</param>
        /// <param name="offset">Starting offset in the byte array</param>
        /// <param name="count">Count of bytes to send</param>
        public void SendRange(byte[] data, int offset, int count)
        {
            // Only the socket check is made under the lock. The write itself runs outside it.
            lock (this.syncRoot)
            {
                // Cannot send if we are not connected.
                if (this.CurrentSocket == null)
                {
                    throw new EdiException(1117, "Action impossible while not connected.");
                }
            }
            WriteData(data, offset, count, 1, this.BlockingWrites);
        }
        
        /// <summary>Write data to the connection, allowing it to block</summary>
        /// <param name="data">Data to send</param>
        /// <param name="offset">Starting offset in the byte array</param>
        /// <param name="count">Bytes to send</param>
        /// <param name="mode">The mode passed on to the writer</param>
        public void SendBuffered(byte[] data, int offset, int count, int mode)
        {
            WriteData(data, offset, count, mode, true);
        }
        
        /// <summary>Writes data through the data sink, if any, or the socket</summary>
        /// <param name="data">Data to send</param>
        /// <param name="offset">Starting offset in the byte array</param>
        /// <param name="count">Bytes to send</param>
        /// <param name="mode">The mode passed on to the writer</param>
        /// <param name="allowBlocking">True to write even when the connection is not ready for writing</param>
        public void WriteData(byte[] data, int offset, int count, int mode, bool allowBlocking)
        {
            lock (syncRoot)
            {
                // A write that is not allowed to block fails with error 135 when the connection is
                // not write-ready, after the host is told that the write would block.
                if (!this.WriteReady && !allowBlocking)
                {
                    NotifyWouldBlock();
                    throw new EdiException(135, "Operation would block.");
                }
                // WriteReady is cleared for every write, so the next non-blocking write fails
                // until the flag is set again.
                this.WriteReady = false;
            }
            // Outgoing data is reported to the host (code 0) before it goes to the sink or the
            // socket.
            this.Host.f(0, data, offset, count);
            if (this.DataSink != null)
            {
                this.DataSink.XZ(data, offset, count, mode);
            }
            else
                WriteBytes(data, offset, count, mode, allowBlocking);
        }
        
        /// <summary>Copies data from the input buffer</summary>
        /// <param name="destination">Destination buffer</param>
        /// <param name="length">Length</param>
        protected void CopyFromBuffer(byte[] destination, int length)
        {
            // When WritePos is ahead of ReadPos, the unread data is one contiguous run and a
            // single copy is enough.
            if (this.WritePos > this.ReadPos)
            {
                System.Array.Copy((System.Array)this.ReceiveBuffer, this.ReadPos, (System.Array)destination, 0, length);
                return;
            }
            if (this.ReadPos + length <= this.ReceiveBuffer.Length)
            {
                System.Array.Copy((System.Array)this.ReceiveBuffer, this.ReadPos, (System.Array)destination, 0, length);
                return;
            }
            // The data wraps, so it is copied in two parts. With a length of 65537, ReadPos 65530
            // and length 20, 7 bytes come from the end and 13 from index 0.
            System.Array.Copy((System.Array)this.ReceiveBuffer, this.ReadPos, (System.Array)destination, 0, this.ReceiveBuffer.Length - this.ReadPos);
            int remainder = length - (this.ReceiveBuffer.Length - this.ReadPos);
            System.Array.Copy((System.Array)this.ReceiveBuffer, 0, (System.Array)destination, this.ReceiveBuffer.Length - this.ReadPos, remainder);
        }
        
        /// <summary>Search for the user defined terminator.</summary>
        /// <param name="pattern">Terminator pattern to search for</param>
        /// <param name="complete">True if entire command packet has been delivered.</param>
        /// <returns>Command data packet or null</returns>
        protected byte[] FindDelimited(byte[] pattern, ref bool complete)
        {
            // ScanPos persists between calls, so bytes already scanned are not searched again when
            // more input arrives.
            int next = this.ScanPos;
            int skip = 0;
            int patternLength = pattern.Length;
            byte[] result = null;
            int chunk = GetReadChunkSize();
            // A positive maximum read length caps the chunk size; zero or less leaves the chunk
            // size unchanged.
            if (GetMaxReadLength() > 0)
                chunk = System.Math.Min(GetMaxReadLength(), chunk);
            // The first pass uses skip 0 to test the byte at ScanPos itself; later passes use skip
            // 1. Each candidate position needs at least patternLength bytes after it, otherwise
            // the scan waits.
            while ((next = TryAdvance(this.ScanPos, skip, patternLength)) != -1)
            {
                this.ScanPos = next;
                // When no delimiter is found within chunk bytes of ReadPos, exactly chunk bytes
                // are delivered and complete stays false. ScanPos stays at the chunk boundary so
                // ProcessBuffer moves ReadPos there.
                if (chunk > 0 && WrapIndex(this.ScanPos, -this.ReadPos) == chunk)
                {
                    // DirectBuffer can be longer than the data, so the real length is passed
                    // through Host.cmk instead of the array length.
                    if (this.DirectBuffer != null)
                    {
                        result = this.DirectBuffer;
                        this.Host.cmk = chunk;
                    }
                    else
                        result = new byte[chunk];
                    CopyFromBuffer(result, chunk);
                    break;
                }
                int pos = this.ScanPos;
                int matched;
                // The comparison wraps around the end of the ring, so a delimiter may straddle the
                // buffer boundary.
                for (matched = 0; matched < patternLength && this.ReceiveBuffer[pos] == pattern[matched]; pos = WrapIndex(pos, 1), matched++)
                    ;
                if (matched == patternLength)
                {
                    // We found a match
                    int length = WrapIndex(pos, -this.ReadPos) - patternLength;
                    if (this.DirectBuffer != null)
                    {
                        result = this.DirectBuffer;
                        this.Host.cmk = length;
                    }
                    else
                        result = new byte[length];
                    CopyFromBuffer(result, length);
                    // ScanPos moves past the delimiter, so the delimiter is consumed but not
                    // delivered.
                    this.ScanPos = pos;
                    complete = true;
                    break;
                }
                skip = 1;
            }
            return result;
        }
        
        /// <summary>Advances a buffer position if enough data follows it.</summary>
        /// <param name="position">A buffer position</param>
        /// <param name="skip">The number of bytes to skip</param>
        /// <param name="needed">The number of bytes needed after the new position</param>
        /// <returns>The new position (-1 = not enough data)</returns>
        protected int TryAdvance(int position, int skip, int needed)
        {
            // WrapIndex(WritePos, -next) is the count of unread bytes from next up to WritePos.
            // Returns -1 when fewer than needed bytes follow, so the caller stops scanning and
            // waits for more input.
            int next = WrapIndex(position, skip);
            if (WrapIndex(this.WritePos, -next) < needed)
            {
                return -1;
            }
            return next;
        }
        
        /// <summary>Wrap buffer offset.</summary>
        /// <param name="position">Buffer offset</param>
        /// <param name="delta">Integer to add to the offset.</param>
        /// <returns>New offset.</returns>
        protected int WrapIndex(int position, int delta)
        {
            // Only a single wrap is corrected, so the delta must lie within plus or minus the
            // buffer length. With a length of 65537, position 65530 plus 10 gives 3, and position
            // 5 minus 10 gives 65532.
            int result = position + delta;
            if (result < 0)
            {
                result += this.ReceiveBuffer.Length;
            }
            else if (result >= this.ReceiveBuffer.Length)
            {
                result -= this.ReceiveBuffer.Length;
            }
            return result;
        }
        
        /// <summary>Scans for a line terminated by LF or CR.</summary>
        /// <returns>The line or null if more data is needed</returns>
        protected byte[] ReadLine()
        {
            int next = this.ScanPos;
            int skip = 0;
            byte[] result = null;
            while ((next = TryAdvance(this.ScanPos, skip, 1)) != -1)
            {
                this.ScanPos = next;
                int current = this.ReceiveBuffer[this.ScanPos];
                // Both LF (10) and CR (13) end a line. The terminator is left out of the returned
                // data.
                if (current == 10 || current == 13)
                {
                    // Found
                    this.ScanPos = WrapIndex(this.ScanPos, 1);
                    int length = WrapIndex(this.ScanPos, -this.ReadPos) - 1;
                    if (this.DirectBuffer != null)
                    {
                        result = this.DirectBuffer;
                        this.Host.cmk = length;
                    }
                    else
                        result = new byte[length];
                    CopyFromBuffer(result, length);
                    // The CR is remembered so that ProcessBuffer can drop a following LF, even one
                    // that only arrives in a later receive, instead of delivering an empty line.
                    this.lastTerminator = current;
                    break;
                }
                skip = 1;
            }
            return result;
        }
        
        /// <summary>Extracts a chunk of input, or the remainder when no terminator is set.</summary>
        /// <returns>The data or null</returns>
        protected byte[] ReadAvailable()
        {
            byte[] result;
            int chunk = GetReadChunkSize();
            if (GetMaxReadLength() > 0)
                chunk = System.Math.Min(GetMaxReadLength(), chunk);
            // Whole chunks are delivered first, whatever the delimiter setting.
            if (WrapIndex(this.WritePos, -this.ReadPos) >= chunk)
            {
                // Return amount requested by chunk size
                if (this.DirectBuffer != null)
                {
                    result = this.DirectBuffer;
                    this.Host.cmk = chunk;
                }
                else
                    result = new byte[chunk];
                CopyFromBuffer(result, chunk);
                this.ScanPos = WrapIndex(this.ReadPos, chunk);
                return result;
            }
            // With a delimiter set, a partial chunk is held back until the delimiter or a full
            // chunk arrives. With no delimiter, everything buffered is delivered.
            if (this.delimiter.Length == 0)
            {
                // Return remainder
                int length = WrapIndex(this.WritePos, -this.ReadPos);
                if (this.DirectBuffer != null)
                {
                    result = this.DirectBuffer;
                    this.Host.cmk = length;
                }
                else
                    result = new byte[length];
                CopyFromBuffer(result, length);
                this.ScanPos = this.WritePos;
                return result;
            }
            return null;
        }
        
        /// <summary>Gets the contiguous free space after the write position.</summary>
        protected int GetFreeSpace()
        {
            // Returns only the contiguous run after WritePos, not all free space, because callers
            // copy into the ring in a single Array.Copy.
            int free;
            if (this.WritePos >= this.ReadPos)
            {
                free = this.ReceiveBuffer.Length - this.WritePos;
                // When ReadPos is 0, filling to the end would move WritePos onto ReadPos, which
                // would read as empty, so one byte is held back. With a length of 65537, WritePos
                // 65000 and ReadPos 0 give 536.
                if (this.ReadPos == 0)
                {
                    free--;
                }
            }
            else
            {
                // WritePos is behind ReadPos, so the gap is bounded by ReadPos minus the reserved
                // slot. ReadPos 100 and WritePos 50 give 49.
                free = this.ReadPos - this.WritePos - 1;
            }
            return free;
        }
        
        /// <summary>Indicates more unread data in the input buffer.</summary>
        /// <returns>Available input data</returns>
        protected bool HasData()
        {
            return !(this.ReadPos == this.WritePos);
        }
        
        /// <summary>Indicates whether the connection is established.</summary>
        /// <returns>True while connected.</returns>
        protected bool IsConnected()
        {
            lock (syncRoot)
            {
                return this.ConnectionState == 1;
            }
        }
        
        /// <summary>Releases the data sink and resets the transport.</summary>
        protected void ResetState()
        {
            lock (this.syncRoot)
            {
                if (DataSink != null)
                {
                    // LZ is called only when the state is neither 0 nor 2. Saved state is taken
                    // from the sink before the sink is dropped, so TakeSavedState still has it
                    // afterwards.
                    if (this.ConnectionState != 0 && this.ConnectionState != 2)
                    {
                        DataSink.LZ();
                    }
                    this.savedState = this.DataSink.Ld();
                    this.DataSink = null;
                    this.SinkBuffer = null;
                    this.SinkDetachPending = this.SinkUsesBuffer = false;
                }
                OnReset();
            }
        }
        
        /// <summary>Completes the connection.</summary>
        protected void CompleteClose()
        {
            if (connectMode == 0)
                DictionaryUtil.Y(this.syncRoot);

            Host.rs(0);
            this.SetError(null);
            if (this.CurrentSocket != null)
                NotifyDisconnect();
        }
        
        /// <summary>Reports an error from the communications layer.</summary>
        /// <param name="error">The error</param>
        protected void HandleError(EdiException error)
        {
            // While a Connect is waiting, only the first error is kept in Host.O.
            if (connectMode == 0 && Host.O == null)
            {
                Host.O = error;
            }
            this.SetError(error);
            DictionaryUtil.Y(this.syncRoot);
        }
        
        /// <summary>Process throttling.</summary>
        protected void ThrottleReceive()
        {
            // A negative rate means no limit is set, so nothing is throttled.
            long rate = this.GetCurrentRate();
            if (rate < 0L)
                return;
            // The loop blocks the receive path until the average rate falls to the limit.
            while (rate > this.rateLimit)
            {
                // Slow data transfer down a bit
                Host.uA();
                rate = this.GetCurrentRate();
            }
        }
        
        /// <summary>Accounts for received bytes and processes them</summary>
        /// <param name="count">Bytes received</param>
        protected void OnBytesReceived(int count)
        {
            try
            {
                // A count of zero or less means the peer shut down gracefully. The state moves to
                // 2 so that buffered data is drained and then closed.
                if (count > 0)
                {
                    this.TotalBytesReceived += count;
                    if (this.DataSink != null)
                    {
                        // The first sink receive after attaching with no data yet received landed
                        // in ReceiveBuffer at ReadPos. Later receives use SinkBuffer.
                        if (this.SinkUsesBuffer)
                        {
                            this.DataSink.yN(this.ReceiveBuffer, this.ReadPos, count);
                            this.SinkUsesBuffer = false;
                        }
                        else
                        {
                            this.DataSink.yN(this.SinkBuffer, 0, count);
                        }
                        // Data taken by the sink never enters the ring, so count is set to 0
                        // before WritePos advances.
                        count = 0;
                    }
                    // A pending detach hands the bytes held in SinkBuffer back into the ring at
                    // WritePos, then drops the sink and its saved state.
                    if (this.SinkDetachPending)
                    {
                        if (this.SinkBuffer != null)
                        {
                            System.Array.Copy((System.Array)this.SinkBuffer, 0, (System.Array)this.ReceiveBuffer, this.WritePos, count);
                        }
                        else
                        {
                            // With no SinkBuffer there is nothing to hand back, so nothing is
                            // added to the ring.
                            count = 0;
                        }
                        this.SinkDetachPending = false;
                        this.savedState = null;
                        this.DataSink = null;
                        this.SinkBuffer = null;
                    }
                    // Data handled by the data sink is not reported here
                    if (this.DataSink == null)
                    {
                        Host.f(1, this.ReceiveBuffer, this.WritePos, count);
                    }
                    // WritePos advances only after the bytes are in place and reported.
                    this.WritePos = WrapIndex(this.WritePos, count);
                    this.DataReceived = true;
                }
                else if (this.ConnectionState != 0)
                {
                    // Graceful shutdown request
                    this.ConnectionState = 2;
                }
                ProcessInput();
            }
            catch
            {
                // Connection closed
            }
        }
        
        /// <summary>Delivers the buffered input.</summary>
        /// <param name="checkState">True to skip when not connected and to handle closing and ready notifications</param>
        private void ProcessBuffer(bool checkState)
        {
            if (checkState && this.ConnectionState == 0)
            {
                return;
            }
            // This guards against re-entry from delivery callbacks, and against running on a
            // thread other than the host's J thread when J is set. In both cases the waiters on
            // syncRoot are only signalled.
            if (this.processing || (((ConnectionBase)this.Host).J != null && Thread.CurrentThread != ((ConnectionBase)this.Host).J))
            {
                DictionaryUtil.Y(this.syncRoot);
                return;
            }
            this.processing = true;
            try
            {
                // Delivery callbacks may close or replace the socket, and the loop stops as soon
                // as CurrentSocket changes.
                object socket = this.CurrentSocket;
                while (socket == this.CurrentSocket)
                {
                    if (this.lastTerminator != -1)
                    {
                        // A line was delivered; skip the LF that follows a CR
                        if (!HasData())
                        {
                            break;
                        }
                        // This completes the CR LF pair left by ReadLine. Both ReadPos and ScanPos
                        // move past the LF.
                        if (this.lastTerminator == 13 && this.ReceiveBuffer[this.ScanPos] == 10)
                        {
                            this.ReadPos = this.ScanPos = TryAdvance(this.ScanPos, 1, 0);
                        }
                        this.lastTerminator = -1;
                    }
                    if (!AutoProcess)
                    {
                        break;
                    }
                    byte[] data;
                    if (HasData())
                    {
                        // Line mode comes first. If no full line is buffered, the delimiter path
                        // and then the chunk path are still tried.
                        if (GetLineMode())
                        {
                            data = this.ReadLine();
                            if (data != null)
                            {
                                // ReadPos must advance before delivery, because the handler may
                                // re-enter and read the buffer positions.
                                this.ReadPos = this.ScanPos;
                                // Host.rs receives the true data length. For DirectBuffer that is
                                // Host.cmk, not the array length.
                                this.Host.rs(data == this.DirectBuffer ? this.Host.cmk : data.Length);
                                this.DeliverData(data, true);
                                continue;
                            }
                        }
                        if (this.delimiter.Length != 0)
                        {
                            bool complete = false;
                            data = this.FindDelimited(this.delimiter, ref complete);
                            if (data != null)
                            {
                                this.ReadPos = this.ScanPos;
                                this.Host.rs(data == this.DirectBuffer ? this.Host.cmk : data.Length);
                                this.DeliverData(data, complete);
                                continue;
                            }
                        }
                        data = this.ReadAvailable();
                        if (data != null)
                        {
                            this.ReadPos = this.ScanPos;
                            this.Host.rs(data == this.DirectBuffer ? this.Host.cmk : data.Length);
                            this.DeliverData(data, false);
                            continue;
                        }
                    }
                    if (!checkState || this.ConnectionState != 2)
                    {
                        // Done with this cycle
                        break;
                    }
                    // Discard what is left when closing
                    this.ReadPos = this.ScanPos = this.WritePos;
                    break;
                }
            }
            finally
            {
                this.processing = false;
                // A deferred close runs only once both IsClosed and DeferredClose are set and all
                // input has been consumed.
                if (this.IsClosed && this.DeferredClose && !HasData())
                {
                    this.DeferredClose = false;
                    this.Connect(false, false);
                }
            }
            // The final close runs once the peer has shut down and the ring is empty. CloseReason
            // is cleared afterwards so it is not reported a second time.
            if (checkState && this.ConnectionState == 2 && !HasData())
            {
                // Final close
                ResetState();
                this.NotifyClosed(this.CloseReason);
                this.CloseReason = null;
            }
            // Sink receiving restarts only while the connection state is 1.
            if (checkState && this.ConnectionState == 1)
            {
                StartSinkReceive();
            }
        }
        
        /// <summary>Computes the current bytes per second rate</summary>
        private long GetCurrentRate()
        {
            lock (syncRoot)
            {
                long now = ArrayUtil.o();
                // Both windows restart after 60 seconds without a sample reset. This happens even
                // when throttling is off.
                if (now - this.RateSampleStart > 60000L)
                {
                    // Reset
                    this.rateWindowStart = this.RateSampleStart = now;
                    this.RateBytes = 0L;
                }
                if (this.rateLimit <= 0L)
                {
                    // Not throttling right now
                    return -1L;
                }
                // Zero elapsed time would divide by zero, so the rate is reported as 0.
                if (now - this.rateWindowStart <= 0)
                {
                    return 0L;
                }
                if (this.RateBytes < 0L)
                {
                    this.RateBytes = 0L;
                }
                // This gives bytes per second over the window. For example, 30000 bytes over 15000
                // ms gives 2000.
                return (long)(this.RateBytes / ((now - this.rateWindowStart) / 1000.0));
            }
        }
        
        /// <summary>Receives data from the transport.</summary>
        protected virtual bool TryReceive()
        {
            throw new System.NotSupportedException();
        }
        
        /// <summary>Starts establishing the connection.</summary>
        protected virtual void BeginConnect()
        {
            throw new System.NotSupportedException();
        }
        
        /// <summary>Resets the transport.</summary>
        protected virtual void OnReset()
        {
            throw new System.NotSupportedException();
        }
        
        /// <summary>Starts receiving for the data sink.</summary>
        public virtual void StartSinkReceive()
        {
            throw new System.NotSupportedException();
        }
        
        /// <summary>Writes the data to the transport.</summary>
        /// <param name="data">Bytes to send</param>
        /// <param name="offset">Starting offset in the byte array</param>
        /// <param name="count">Bytes to send</param>
        /// <param name="mode">The mode passed on to the writer</param>
        /// <param name="allowBlocking">True to allow a blocking write</param>
        public virtual void WriteBytes(byte[] data, int offset, int count, int mode, bool allowBlocking)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>Reports the connection result.</summary>
        /// <param name="error">The error, or null</param>
        public virtual void SetError(EdiException error)
        {
            Host.Wj(error);
        }

        /// <summary>Reports the close of the connection.</summary>
        /// <param name="error">The error, or null</param>
        public virtual void NotifyClosed(EdiException error)
        {
            if (Host != null)
            {
                Host.Wi(error);
            }
        }

        /// <summary>Delivers received data.</summary>
        /// <param name="data">Data which was read</param>
        /// <param name="complete">True if the data ended with the terminator</param>
        public virtual void DeliverData(byte[] data, bool complete)
        {
            Host.f(data, complete);
        }
        
        /// <summary>Reports a failure.</summary>
        /// <param name="error">The error</param>
        public virtual void NotifyFailure(EdiException error)
        {
            Host.Wr(error);
        }
        
        /// <summary>Reports the disconnect to the channel.</summary>
        public virtual void NotifyDisconnect()
        {
            Host.rw();
        }
        
        /// <summary>Reports that a write would block.</summary>
        public virtual void NotifyWouldBlock()
        {
            Host.rD();
        }
        
        /// <summary>Passes output to the channel.</summary>
        /// <param name="value">The value</param>
        /// <param name="data">The data</param>
        public virtual void NotifyOutput(int value, byte[] data)
        {
            Host.tH(value, data);
        }
        
        /// <summary>Load data in to the input buffer</summary>
        /// <param name="data">The data</param>
        /// <param name="offset">Starting offset in the byte array</param>
        /// <param name="count">Bytes to load</param>
        /// <returns>Bytes loaded</returns>
        public int EnqueueData(byte[] data, int offset, int count)
        {
            // Only the contiguous free space is filled. The returned count may be less than count,
            // and the caller must enqueue the rest later.
            int loaded = System.Math.Min(count, GetFreeSpace());
            System.Array.Copy((System.Array)data, offset, (System.Array)this.ReceiveBuffer, this.WritePos, loaded);
            // Incoming bytes are reported to the host (code 1) before they are processed.
            this.Host.f(1, data, offset, loaded);
            this.WritePos = WrapIndex(this.WritePos, loaded);
            ProcessInput();
            return loaded;
        }
        
        /// <summary>Writes data and stores a value for SendStored.</summary>
        /// <param name="data">Bytes to send</param>
        /// <param name="offset">Starting offset in the byte array</param>
        /// <param name="count">Bytes to send</param>
        /// <param name="mode">The mode passed on to the writer</param>
        /// <param name="userValue">The value to store</param>
        public void SendTagged(byte[] data, int offset, int count, int mode, int userValue)
        {
            // The value is stored after the write, so SendStored passes on the value of the most
            // recent SendTagged.
            WriteBytes(data, offset, count, mode, true);
            this.UserValue = userValue;
        }
        
        /// <summary>Passes data to the channel with the stored value</summary>
        /// <param name="data">The data</param>
        public void SendStored(byte[] data)
        {
            NotifyOutput(this.UserValue, data);
        }
        
        /// <summary>Does nothing.</summary>
        /// <param name="error">The error</param>
        public void OnFailure(EdiException error)
        {
        }
        
        /// <summary>Does nothing.</summary>
        public void OnIdle()
        {
        }
        
        /// <summary>Detaches the data sink once pending data has been handled</summary>
        /// <param name="close">True to close the connection if close on drain is set</param>
        public void DetachDataSink(bool close)
        {
            lock (syncRoot)
            {
                // The detach is completed by OnBytesReceived, which hands any bytes still in
                // SinkBuffer back into the ring.
                SinkDetachPending = true;
                SinkUsesBuffer = false;
                if (DataSink != null)
                {
                    savedState = DataSink.Ld();
                    DataSink = null;
                }
                DictionaryUtil.Y(syncRoot);
            }
            // Setting the state to 2 makes ProcessBuffer drain the input and then close.
            if (close && closeOnDrain)
            {
                this.ConnectionState = 2;
            }
        }
        
        /// <summary>
        /// Runs one host wait cycle on behalf of the caller.
        /// </summary>
        public void PumpReceive()
        {
            Host.uA();
        }
        
        /// <summary>Gets the current data sink.</summary>
        /// <returns>The data sink</returns>
        public IDataSink GetDataSink()
        {
            return this.DataSink;
        }
        
        /// <summary>Sets whether the connection closes when the data sink is detached</summary>
        /// <param name="closeOnDrain">True to close</param>
        public void SetCloseOnDrain(bool closeOnDrain)
        {
            this.closeOnDrain = closeOnDrain;
        }
        
        /// <summary>Gets whether the connection closes when the data sink is detached</summary>
        /// <returns>True to close</returns>
        public bool GetCloseOnDrain()
        {
            return this.closeOnDrain;
        }
        
        /// <summary>Sets whether releasing the data sink closes it</summary>
        /// <param name="closeSinkOnRelease">True to close the data sink</param>
        public void SetCloseSinkOnRelease(bool closeSinkOnRelease)
        {
            this.closeSinkOnRelease = closeSinkOnRelease;
        }
        
        /// <summary>Gets whether releasing the data sink closes it</summary>
        /// <returns>True to close the data sink</returns>
        public bool GetCloseSinkOnRelease()
        {
            return this.closeSinkOnRelease;
        }
        
        /// <summary>Switch processing over to a data sink and switch the underlying socket to blocking mode.</summary>
        /// <param name="dataSink">The data sink</param>
        public void AttachDataSink(IDataSink dataSink)
        {
            // The sink reads synchronously, so the socket is switched to blocking mode.
            // CurrentSocket must not be null here.
            CurrentSocket.Blocking = true;
            this.SinkBuffer = new byte[20480];
            // If nothing has been received yet, the first sink receive uses the ring at ReadPos
            // instead of SinkBuffer.
            this.SinkUsesBuffer = !this.DataReceived;
            this.SinkDetachPending = false;
            this.DataSink = dataSink;
            this.DataSink.WK(this);
            if (this.DataReceived)
            {
                // The processing flag is cleared so a later ProcessBuffer is not treated as
                // re-entry.
                this.processing = false;
                StartSinkReceive();
            }
        }
        
        /// <summary>Releases the data sink and restores the socket's blocking mode.</summary>
        public void ReleaseDataSink()
        {
            lock (syncRoot)
            {
                if (this.DataSink != null)
                {
                    if (closeSinkOnRelease)
                    {
                        this.DataSink.LZ();
                    }
                    else
                    {
                        this.savedState = this.DataSink.Ld();
                        this.DataSink = null;
                        this.SinkDetachPending = true;
                        this.SinkUsesBuffer = false;
                    }
                }
                // This waits, pumping the host, until the sink is gone. With closeSinkOnRelease
                // set, that depends on LZ leading to DataSink being cleared.
                while (this.DataSink != null)
                {
                    Host.uA();
                }
            }
            if (CurrentSocket != null)
            {
                // Restores the blocking mode used for writes, which AttachDataSink overrode.
                this.CurrentSocket.Blocking = this.BlockingWrites;
            }
        }
        
        /// <summary>Gets whether data has been received</summary>
        /// <returns>True if data has been received</returns>
        public bool GetDataReceived()
        {
            return this.DataReceived;
        }
        
        /// <summary>Sets whether data has been received.</summary>
        /// <param name="dataReceived">True if data has been received</param>
        public void SetDataReceived(bool dataReceived)
        {
            this.DataReceived = dataReceived;
        }
    }
}
