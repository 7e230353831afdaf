// The hooks OftpSession2 overrides on MailConnectionBase, under its names for 088's ChannelBase hooks that its twin 088's
// OftpSession2 overrides (vr, vs, Qj, OnDataReceived, yA, OnStatusMessage, XA); OftpSession2 (src/ODataProvider/OftpSession2.Hooks.cs)
// routes the engine's hooks to them, so the other components keep theirs.
namespace ODataProvider {
    internal partial class MailConnectionBase {
        // 088's ChannelBase.vr: the first state (the base's, ResetSession)
        public virtual void ResetSessionState() { ResetSession(); }

        // 088's ChannelBase.vs (CloseFileTransfers): the session's action ended; the base, as CloseFileTransfers', has none
        public virtual void Shutdown() { }

        // 088's ChannelBase.Qj: a setting asked or set (the base's, ReadOrWriteProperty)
        protected internal virtual string HandleProperty(ArgumentReader request) { return ReadOrWriteProperty(request); }

        // 088's ChannelBase.OnDataReceived: the bytes received (the base's, kept for line reads)
        public virtual void ReceiveData(byte[] data, bool complete) { input.H(data); }

        // 088's ChannelBase.yA: the connection closed (the base's, OnSocketClosed)
        public virtual void OnConnectionClosed(int code, string description) { OnSocketClosed(code, description); }

        // 088's StreamConnection.OnStatusMessage: an error or warning (the base, as its OnStatusMessage, does nothing)
        public virtual void NotifyError(int code, string message) { }

        // 088's ChannelBase.XA: a log line (the base's, OnLog)
        public virtual void NotifyLog(int level, string message, string source) { base.OnLog(level, message, source); }

        // 088's StreamConnection.localStream: the stream a received file goes to instead of a file
        protected internal ByteSink cek;

        // 088's RuntimeSettings.GuiAvailable: whether the thread has a synchronization context
        public bool eD() { return System.Threading.SynchronizationContext.Current != null; }

        // 088's ChannelBase.eF: whether received data is handed on as it comes; the engine's wait cycle (ha) always hands it on
        public void cT(bool value) { }

        // 088's ChannelBase.WH: the bytes sent over the connection
        public void A(byte[] data) { Wo(data); }

        // 088's ChannelBase.LengthOf (X) is ProtocolEngine's, as ConnectionBase's (src/ODataProvider/ConnectionBase.Oftp.cs)
    }
}
