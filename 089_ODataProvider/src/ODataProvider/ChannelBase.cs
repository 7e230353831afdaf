// ChannelBase: the base of the SSH session channels (SessionChannel, ExecChannel, ShellChannel), like its readable twin
// 088's SessionChannelBase over SshChannel, keeping the members the channels call: the connection that owns the channel,
// its state (phase, error, non-blocking mode, operation id), the lock its waiters wait on, its sends (data, EOF, close)
// and the hooks the connection calls as messages arrive, which do nothing in the base as in 088.
namespace ODataProvider {
    internal class ChannelBase {
        private SshConnection session;
        private bool eofSent;
        private bool closeSent;

        // 088's SshChannel.GetChannelName: the channel's name (the id it was made with)
        public readonly string Name;

        // 088's SshChannel.GetChannelNumber: the server's number for the channel, set by the connection when it opens it
        protected internal int RemoteChannel;

        // 088's SessionChannelBase.gyp: the connection the channel was started on, until it is released
        protected internal SshConnection Owner;

        // 088's SessionChannelBase.subsystemName: the id of the current operation ("" until a non-blocking run takes one)
        protected internal string ChannelId = "";

        // 088's SessionChannelBase.exitCode: the step a run is at
        protected internal int Phase;

        // 088's SessionChannelBase.lastError
        protected internal ProtocolException LastError;

        // 088's SessionChannelBase.isActive: a run takes one step per call instead of running to its end
        protected internal bool IsNonBlocking;

        // 088's SessionChannelBase.lockObject: the connection's lock, which OnClose wakes
        protected internal object Requests;

        public ChannelBase(string n) {
            Name = n;
        }

        // 088's SessionChannelBase.Open: starts the channel on a connection and opens it there
        public virtual void Start(SshConnection n) {
            Owner = n;
            session = n;
            Requests = n.SyncRoot;
            eofSent = false;
            closeSent = false;
            n.OpenChannel(this);
        }

        // 088's SessionChannelBase.OnStart: the per-run state cleared
        public virtual void Reset() { }

        // 088's SessionChannelBase.OnAttached: settings taken from another channel
        public virtual void CopyFrom(ChannelBase n) { }

        // 088's SessionChannelBase.OnClosed, which the connection calls on its channels each event cycle: the next step of a
        // non-blocking run; the base runs none
        public virtual void Flush() { }

        // 088's SessionChannelBase.OnRequest: a channel request of the server; q[0] tells whether it succeeds
        public virtual void OnRequest(string n, AmqpBuffer p, bool[] q) { }

        // 088's SessionChannelBase.OnMessage: SSH_MSG_CHANNEL_EXTENDED_DATA
        public virtual void OnExtendedData(AmqpBuffer n) { }

        // 088's SessionChannelBase.OnPacketReceived: SSH_MSG_CHANNEL_DATA
        public virtual void OnData(AmqpBuffer n) { }

        // 088's SessionChannelBase.OnIdle: SSH_MSG_CHANNEL_CLOSE
        public virtual void OnClose() { }

        // 088's SshChannel.GetSession: the connection the channel sends on (none once it is closed)
        public SshConnection GetSession() { return session; }

        // 088's SshChannel.SendDataChunk: data sent on the channel
        public void Send(byte[] data, int offset, int length) {
            if (session != null) {
                session.SendChannelData(this, data, offset, length);
            }
        }

        // 088's SshChannel.SendData
        public void Write(byte[] data) { Send(data, 0, data.Length); }

        // 088's SshChannel.SendClose (message 96): no more data from this side, sent once
        public void SendEof() {
            if (!eofSent && session != null) {
                session.SendChannelMessage(this, 96);
            }
            eofSent = true;
        }

        // 088's SshChannel.SendEof (message 97): the channel closed, sent once, and the channel detached from its connection
        public void CloseChannel() {
            if (!closeSent && session != null) {
                SshConnection connection = session;
                session = null;
                closeSent = true;
                connection.SendChannelMessage(this, 97);
            }
        }

        // 088's SessionChannelBase.GetBufferedBytes: the channel detached and its state cleared, so it can be started again
        public void ReleaseChannel() {
            IsNonBlocking = false;
            Phase = 0;
            Owner = null;
            session = null;
            Requests = null;
            LastError = null;
        }
    }
}
