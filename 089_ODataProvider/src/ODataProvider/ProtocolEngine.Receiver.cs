// What MllpClientReceiver calls on ProtocolEngine and its helpers, like its readable twin 088's MllpClient over 088's
// ChannelBase: the settings hook under its name, the reset, the timer hook of a wait cycle, the connection's events (the
// base does nothing with them, as 088's chain ends in no-ops), a send over the engine's socket, and the ten events of its
// owner (088's MllpClientComponent).
namespace ODataProvider {
    internal abstract partial class ProtocolEngine {
        // 088's ChannelBase.ConfigureParameter: MllpClientReceiver's name for the settings hook; FL, the component's hook, hands each setting to it
        protected internal override string FL(ArgumentReader request) { return SetOption(request); }

        // 088's ChannelBase.ConfigureParameter: the base handles no setting of its own, it hands it to Buffers'
        protected internal virtual string SetOption(ArgumentReader request) { return base.FL(request); }

        // 088's ChannelBase.ResetState: the component back to its first state (the kept error dropped)
        public virtual void Reset() { pendingError = null; }

        // 088's ChannelBase.CheckReceiveTimeout: the timer hook each wait cycle (JL) runs; the base has no timer
        internal virtual void CheckTimeouts(int milliseconds) { }

        // 088's ChannelBase.OnDataReceived: data the engine's socket received
        public virtual void OnDataReceived(byte[] data, bool complete) { }

        // 088's ChannelBase.OnRemoteConnected: the connect result
        public virtual void OnConnected(int code, string description) { }

        // 088's ConnectionBase.OnTransferEvent: an event of the remote side
        public virtual void OnRemoteEvent(string text, int code, string description, string extra) { }

        // 088's ChannelBase.OnWarning: an error of the protocol told to the owner
        public virtual void OnError(int code, string description) { }

        // 088's ChannelBase.OnRemoteDisconnected: the connection closed
        public virtual void OnDisconnected(int code, string description) { }

        // 088's ChannelBase.OnLog: a log line
        public virtual void OnLog(int level, string message, string type) { }

        // 088's ChannelBase.WH (Connection().Send, BufferedSocketConnection.SendRange): the bytes sent over the engine's socket
        public void qF(byte[] data) {
            if (BlockingPolicy == null) {
                throw new ProtocolException(1117, "Action impossible while not connected.");
            }
            BlockingPolicy.SendData(data, 0, data.Length, 1, true);
        }
    }

    internal partial interface IConnection {
        // 088's BufferedSocketConnection.WriteData (TcpConnection overrides its base's SendData)
        void SendData(byte[] buffer, int offset, int length, int mode, bool blocking);
    }

    // 088's MllpClientComponent: the owner MllpClientReceiver raises its events on
    internal interface ReceiverEvents {
        // FireConnected
        void Jn(int code, string message);

        // FireError
        void Gx(string methodName, int error, string errorDescription);

        // FireWarning
        void Jw(int code, string message);

        // FireDisconnected
        void JT(int code, string message);

        // FireLog
        void Gk(int logLevel, string logMessage, string logType);

        // FireAcknowledgement
        void TD(bool positive);

        // FireCommit
        void Tz(bool[] commit);

        // FireStartTransfer
        void sr();

        // FireTransfer
        void Js(long position, byte[] data);

        // FireEndTransfer
        void sO();
    }

    internal sealed partial class ByteBuffer {
        // 088's ByteBuffer.Clear (Reset): empties the buffer
        public void o() { i(); }

        // 088's ByteBuffer.Append (AppendBytes): adds bytes
        public ByteBuffer u(byte[] bytes) { return H(bytes); }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.ToHex: the bytes in lower-case hex
        public static string WF(byte[] data) { return System.Convert.ToHexString(data).ToLowerInvariant(); }

        // 088's StringUtil2.BytesEqual: the same bytes
        public static bool o(byte[] a, byte[] b) { return System.Linq.Enumerable.SequenceEqual(a, b); }
    }
}
