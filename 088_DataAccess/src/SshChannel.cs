using System;
using DataAccess;


namespace DataAccess {
    /// <summary>
    /// Represents an SSH channel.
    /// </summary>
    internal class SshChannel : BaseCommand {
        private SshTransport currSSHConnection;
        private string currInternalChannelID;
        private int type;
        private int serverRecvWindow;
        private int serverRecvMaxPktSize;
        private long clientSendWindow;
        private int clientRecvWindow;
        private int clientSendMaxPktSize;
        private bool _closedBeforeConenct;
        private bool ackClose;
        private int estCloseTimeout;
        private bool bLastDataRaised;
        private int pendingWindow;
        private long receiveWindow;
        private int extendedDataStatus;
        private int sendWindow;
        private bool closed;
        private int requiredLength;
        public bool pendingFlag;

        public long GetReceiveWindow() {
            return receiveWindow;
        }

        public void SetReceiveWindow(long z) {
            receiveWindow = z;
        }

        public int GetPendingWindow() {
            return pendingWindow;
        }

        public void SetPendingWindow(int value) {
            pendingWindow = value;
        }

        public int GetRequiredLength() {
            return requiredLength;
        }

        public void SetRequiredLength(int value) {
            requiredLength = value;
        }

        public string GetDelimiter() {
            return delimiter;
        }

        public bool WasDelimiterMatched() {
            return closed;
        }

        public void SetDelimiter(string value) {
            delimiter = value;
        }

        /// <summary>
        /// Appends the data and dispatches it in blocks of the read threshold.
        /// </summary>
        /// <param name="data"></param>
        public void DispatchBuffered(byte[] data) {
            bLastDataRaised = true;
            try {
                if (data != null && data.Length != 0) {
                    resultBuffer.Append(data);
                }

                PacketBuffer3 packet = new PacketBuffer3();

                while (resultBuffer.GetLength() >= estCloseTimeout && resultBuffer.GetLength() > 0) {
                    if (estCloseTimeout > 0) {
                        data = resultBuffer.GetRange(0, estCloseTimeout);
                        resultBuffer = resultBuffer.RemoveRange(0, estCloseTimeout);
                    } else {
                        data = resultBuffer.ToArray();
                        resultBuffer.Clear();
                    }

                    packet.Clear();
                    packet.WriteBlock(data);
                    packet.Rewind();

                    if (currSSHConnection != null) {
                        currSSHConnection.OnChannelData(this, packet);
                    }
                }
            } finally {
                bLastDataRaised = false;
            }
        }

        /// <summary>
        /// Appends the data and dispatches it by required length or delimiter.
        /// </summary>
        /// <param name="data"></param>
        public void ProcessDelimited(byte[] data) {
            if (data != null && data.Length != 0) {
                resultBuffer.Append(data);
            }

            int len = -1;
            PacketBuffer3 packet = new PacketBuffer3();

            while (((requiredLength > 0) && (resultBuffer.GetLength() >= requiredLength) && resultBuffer.GetLength() > 0)
                || ((delimiter.Length > 0) && (len = resultBuffer.IndexOf(StringUtil2.GetBytes(delimiter))) >= 0)) {
                if (len >= 0) {
                    data = resultBuffer.GetRange(0, len);
                    resultBuffer = resultBuffer.RemoveRange(0, len + delimiter.Length);
                } else {
                    data = resultBuffer.ToArray();
                    resultBuffer.Clear();
                }

                closed = len >= 0;

                packet.Clear();
                packet.WriteBlock(data);
                packet.Rewind();

                if (currSSHConnection != null) {
                    currSSHConnection.OnChannelData(this, packet);
                }
            }
        }


        public int GetReadThreshold() {
            return estCloseTimeout;
        }


        private string serverChannelRequestType = "";
        private ByteBuilder tempBuffer = new ByteBuilder();
        private bool _active = true;
        private ByteBuilder resultBuffer = new ByteBuilder();
        private string delimiter = "";


        /// <summary>
        /// Initializes an object as SSHChannel.
        /// </summary>
        /// <param name="newSSHConnection"></param>
        /// <param name="newInternalChannelID"></param>
        /// <param name="newServerChannelRequestType"></param>
        internal SshChannel(SshTransport newSSHConnection, string newInternalChannelID, string newServerChannelRequestType) {
            currSSHConnection = newSSHConnection;
            currInternalChannelID = newInternalChannelID;
            serverChannelRequestType = newServerChannelRequestType;
        }

        /// <summary>
        /// Set channel info from the SSH server.
        /// </summary>
        /// <param name="newType"></param>
        /// <param name="newRecvWindow"></param>
        /// <param name="newRecvMaxPktSize"></param>
        public void SetWindow(int newType, int newRecvWindow, int newRecvMaxPktSize) {
            type = newType;
            clientRecvWindow = newRecvMaxPktSize;
            serverRecvWindow = newRecvWindow;
        }

        /// <summary>
        /// Set channel info from the SSH server.
        /// </summary>
        /// <param name="newRecvWindow"></param>
        /// <param name="newSendWindow"></param>
        /// <param name="newSendMaxPktSize"></param>
        public void SetChannelInfo(int newRecvWindow, long newSendWindow, int newSendMaxPktSize) {
            serverRecvMaxPktSize = newRecvWindow;
            clientSendMaxPktSize = newSendMaxPktSize;
            clientSendWindow = newSendWindow;
        }

        /// <summary>
        /// Checks whether the channel's buffer holds data.
        /// </summary>
        /// <returns></returns>
        public bool HasBufferedData() {
            lock (tempBuffer) {
                return tempBuffer.GetLength() > 0;
            }
        }

        /// <summary>
        /// Gets the total number of bytes in this channel
        /// </summary>
        /// <returns></returns>
        public int GetBufferedCount() {
            lock (tempBuffer) {
                return tempBuffer.GetLength();
            }
        }

        /// <summary>
        /// Acquire the buffer associated with this channel.
        /// </summary>
        /// <returns></returns>
        public byte[] GetBufferedBytes() {
            lock (tempBuffer) {
                return tempBuffer.GetBytes();
            }
        }

        /// <summary>
        /// Appends the specified data to the channel's tempBuffer.
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        public void Append(byte[] buff, int offset, int len) {
            lock (tempBuffer) {
                tempBuffer.AppendRange(buff, offset, offset + len);
            }
        }

        /// <summary>
        /// Remove 'nBytes' from the beginning of the channel's buffer
        /// </summary>
        /// <param name="nBytes"></param>
        public void Consume(int nBytes) {
            lock (tempBuffer) {
                if (nBytes == tempBuffer.GetLength()) {
                    tempBuffer.Clear();
                } else {
                    tempBuffer.RemoveRange(0, nBytes);
                }
            }
        }

        /// <summary>
        /// Gets the internal channel ID.
        /// </summary>
        /// <returns></returns>
        public string GetChannelType() {
            return currInternalChannelID;
        }

        /// <summary>
        /// Gets the server channel request type.
        /// </summary>
        /// <returns></returns>
        public string GetChannelName() {
            return serverChannelRequestType;
        }

        /// <summary>
        /// Gets an integer associated with the type of channel.
        /// </summary>
        /// <returns></returns>
        public int GetLocalId() {
            return type;
        }

        /// <summary>
        /// Gets a readonly receiving window size from this channel.
        /// </summary>
        /// <returns></returns>
        public int GetRemoteWindow() {
            return serverRecvWindow;
        }

        /// <summary>
        /// Gets a readonly maximum packet size for receiving from this channel.
        /// </summary>
        /// <returns></returns>
        public int GetRemotePacketSize() {
            return clientRecvWindow;
        }

        public int GetSendWindow() {
            return sendWindow;
        }

        public int GetChannelNumber() {
            return serverRecvMaxPktSize;
        }

        /// <summary>
        /// Get a readonly remote sending bytes size.
        /// </summary>
        /// <returns></returns>
        public long GetWindowSize() {
            return clientSendWindow;
        }

        /// <summary>
        /// Gets a readonly local sending bytes size.
        /// </summary>
        /// <returns></returns>
        public int GetRequestType() {
            return clientSendMaxPktSize;
        }

        /// <summary>
        /// Receiving window decrement for a channel.
        /// </summary>
        /// <param name="amount"></param>
        public void DecreaseRemoteWindow(int amount) {
            serverRecvWindow -= amount;
        }

        /// <summary>
        /// Sending window decrement for a channel.
        /// </summary>
        /// <param name="amount"></param>
        public void DecreaseWindowSize(int amount) {
            clientSendWindow -= amount;
        }

        /// <summary>
        /// Local receiving window increment.
        /// </summary>
        /// <param name="amount"></param>
        public void IncreaseRemoteWindow(int amount) {
            serverRecvWindow += amount;
        }

        /// <summary>
        /// Sending window increment for a channel.
        /// </summary>
        /// <param name="amount"></param>
        public void IncreaseWindowSize(int amount) {
            clientSendWindow += amount;
        }

        /// <summary>
        /// Sends a window adjust message for this channel to the SSH server.
        /// </summary>
        public void RemoveFromSession() {
            currSSHConnection.SendChannelWindowAdjust(this);
        }

        /// <summary>
        /// Sets whether the channel is active.
        /// </summary>
        /// <param name="checkRecvWindow"></param>
        public void SetActive(bool checkRecvWindow) {
            if (this._active == checkRecvWindow) {
                return;
            }

            if (currSSHConnection == null) {
                return;
            }

            if (currSSHConnection.IsKeyExchangeComplete() == true) {
                this._active = checkRecvWindow;

                if (this._active && this.GetRemoteWindow() <= 0) { //a readonly receiving window size from this channel.
                    this.RemoveFromSession();
                }
            }
        }

        /// <summary>
        /// Gets whether the channel is active.
        /// </summary>
        /// <returns></returns>
        public bool IsActive() {
            return _active;
        }

        /// <summary>
        /// Sends channel data to the SSH server.
        /// </summary>
        /// <param name="sendBytes"></param>
        public void SendData(byte[] sendBytes) {
            SendDataChunk(sendBytes, 0, sendBytes.Length);
        }

        /// <summary>
        /// Sends channel data from a buffer array to the SSH server.
        /// </summary>
        /// <param name="sendBytes"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        public void SendDataChunk(byte[] sendBytes, int offset, int len) {
            if (currSSHConnection != null) {
                if (currSSHConnection.GetWindowedSendMode() > 0) {
                    currSSHConnection.SendChannelDataWindowed(this, sendBytes, offset, len);
                } else {
                    currSSHConnection.TrySendChannelData(this, sendBytes, offset, len);
                }
            }
        }

        /// <summary>
        /// Sends channel data through the windowed send of the connection.
        /// </summary>
        /// <param name="sendBytes"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        public void SendExtendedData(byte[] sendBytes, int offset, int len) {
            if (currSSHConnection != null) {
                currSSHConnection.SendChannelDataWindowed(this, sendBytes, offset, len);
            }
        }

        public bool HasNoExtendedData() {
            return this.extendedDataStatus == 0;
        }

        public void SetSendWindow(int value) {
            sendWindow = value;
        }

        public int GetExtendedDataStatus() {
            return extendedDataStatus;
        }

        public void SetExtendedDataStatus(int value) {
            extendedDataStatus = value;
        }

        public bool IsEofSent() {
            return _closedBeforeConenct;
        }

        public void SetEofSent(bool value) {
            _closedBeforeConenct = value;
        }

        /// <summary>
        /// Sends message 97 for this channel once and detaches the channel from its connection.
        /// </summary>
        public void SendEof() {
            if (!_closedBeforeConenct) {
                if (currSSHConnection != null) {
                    SshTransport conn = currSSHConnection;
                    currSSHConnection = null;
                    _closedBeforeConenct = true;
                    PacketBuffer3 obj = SshRequestFormats.CreateMessage(97);
                    obj.WriteInt32(serverRecvMaxPktSize);

                    if (conn.IsConnected() == true) {
                        conn.SendPacket(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether a channel request is sent.
        /// </summary>
        /// <param name="value"></param>
        public void SetCloseSent(bool value) {
            ackClose = value;
        }

        /// <summary>
        /// Sends message 96 for this channel once.
        /// </summary>
        public void SendClose() {
            if (!ackClose) {
                if (currSSHConnection != null) {
                    PacketBuffer3 obj = SshRequestFormats.CreateMessage(96);
                    obj.WriteInt32(serverRecvMaxPktSize);

                    if (currSSHConnection.IsConnected() == true) {
                        currSSHConnection.SendPacket(obj);
                    }
                }
            }
            ackClose = true;
        }

        /// <summary>
        /// Sends a packet to the SSH connection
        /// </summary>
        /// <param name="packet"></param>
        public void SendMessage(PacketBuffer3 packet) {
            currSSHConnection.SendPacket(packet);
        }

        /// <summary>
        /// Cloning is not supported by an SSH channel; this always throws.
        /// </summary>
        /// <returns></returns>
        public override object Clone() {
            throw new EdiException(702, "Clone is not supported by SSHChannel.");
        }

        public int ComputeReadLength(int nBytes, int maxPkSize) {
            long num = 0;
            int temp = GetRequestType() - 48;

            if (temp < 0) {
                temp = maxPkSize - 48;
            }

            num = nBytes < temp ? (long)nBytes : (long)temp;
            num = num < GetWindowSize() ? num : GetWindowSize();

            return (int)num;
        }

        public void SetSession(SshTransport value) {
            currSSHConnection = value;
        }

        public SshTransport GetSession() {
            return currSSHConnection;
        }

        protected internal virtual void OnChannelMessage(PacketBuffer3 packet) {
        }
    }
}
