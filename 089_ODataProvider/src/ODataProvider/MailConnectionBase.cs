// MailConnectionBase, the base of the driver's stream components (XmppAgent, DigestAuthenticator.cs's SmtpSession;
// OftpSession2), like its readable twin 088's StreamConnection over ChannelBase, with what XmppAgent calls (SmtpSession's
// in src/ODataProvider/MailConnectionBase.Smtp.cs): ResponseDecoder, the component's text codec (088's ConnectionBase.TextEncoder),
// J the last line or stanza received (088's pendingLine), the owner and disposal hooks, the settings hook, the connect and
// disconnect calls, and the connection's events under XmppAgent's names, each ending in a no-op as 088's chain does.
namespace ODataProvider {
    internal partial class MailConnectionBase : ProtocolEngine, System.IDisposable {
        // 088's ConnectionBase.TextEncoder
        protected internal readonly TextCharset ResponseDecoder = new TextCharset();

        // 088's StreamConnection.pendingLine: the last line or stanza received
        protected internal string J = "";

        private string localFile = "";

        // 088's StreamConnection(userref, parentLock)
        internal MailConnectionBase(object owner, object context) : base(owner, context) {
        }

        // 088's ChannelBase.vr: the component's first state, which Reset puts it back to (ResetSession under SmtpSession's name)
        public virtual void ResetOnStart() { ResetSession(); }

        public override void Reset() {
            base.Reset();
            ResetOnStart();
        }

        // 088's ChannelBase.vO (SetOwner): the owner that takes the component's events
        public virtual void Jp(object owner) { this.owner = owner; }

        // 088's ChannelBase.Dispose(bool): the connection closed
        public virtual void JG(bool disposing) {
            if (disposing) {
                d(false, false);
            }
        }

        public void Dispose() { JG(true); }

        // 088's StreamConnection.GetTargetPath/SetTargetPath: the local file of a transfer
        public virtual string GetLocalFile() { return localFile; }

        public virtual void SetLocalFile(string value) { localFile = value ?? ""; }

        // 088's ChannelBase.ReadProperty: the settings hook (SetOption hands each setting here); the base knows none of its own
        protected internal override string SetOption(ArgumentReader request) { return GetOrSetOption(request); }

        protected internal virtual string GetOrSetOption(ArgumentReader option) { return ReadOrWriteProperty(option); }

        // 088's EmptyBytes.Qj: a setting asked ("Name") or set ("Name=value") as text
        public string FL(string setting) { return FL(new ArgumentReader(setting)); }

        // 088's ChannelBase.es: the TLS certificate (NN)
        public void ch(Envelope certificate) { NN(certificate); }

        // 088's ChannelBase.nu: the SSL provider (0 automatic), kept as the setting; the platform's TLS (NH) is the only one here
        public void Hu(int provider) { sslProvider = provider; }

        private int sslProvider;

        // 088's ChannelBase.WW (Connect): connects with the component's settings
        public virtual void ConnectWithCurrentCredentials() { SetConnectedState(true); }

        // 088's ChannelBase.vB: Connected set to true or false
        public virtual void SetConnectedState(bool connected) { d(connected, true); }

        // 088's ChannelBase.cK: closes the connection
        public virtual void Disconnect() { d(false, false); }

        // 088's StreamConnection.eA/eP/vs: a file sent to a user, the stream that takes received files, closing the transfers; the
        // base has no transfers
        public virtual void SendFile(string jid) { }

        public virtual void SetFileDataSource(ByteSink stream) { }

        public virtual void CloseFileTransfers() { }

        // 088's ChannelBase.OnRemoteConnected (yA in XmppClient): the connect result
        public override void OnConnected(int code, string description) { OnStateChanged(code, description); }

        public virtual void OnStateChanged(int code, string description) { }

        // 088's ChannelBase.OnRemoteDisconnected (Wy in XmppClient): the connection closed
        public override void OnDisconnected(int code, string description) { OnSocketClosed(code, description); }

        public virtual void OnSocketClosed(int code, string description) { }

        // 088's ChannelBase.rw (Wy in XmppClient): ready to send
        public override void OnReadyToSend() { NotifyDisconnected(); }

        public virtual void NotifyDisconnected() { }

        // 088's ChannelBase.Xj: the connection's status (host, code, message, extra)
        public override void OnRemoteEvent(string text, int code, string description, string extra) { ReportWarning(text, code, description, extra); }

        public virtual void ReportWarning(string host, int code, string message, string extra) { OnServerResponse(host, code, message, extra); }

        // 088's ChannelBase.OnStatus: a protocol line sent (0) or received (1), or a status (2)
        public virtual void ReportStatus(int direction, string message) { }
    }

    // 088's TextCodec (ConnectionBase.TextEncoder): texts to bytes and back in the component's charset, Latin-1 while none is set
    internal sealed partial class TextCharset {
        private string charset = "";
        private string initialCharset = "";

        // 088's TextCodec.D: the charset
        public void m(string name) { charset = name ?? ""; }

        // 088's TextCodec.T: the charset a reset goes back to
        public void d(string name) { initialCharset = name ?? ""; }

        private System.Text.Encoding Resolve() {
            try {
                return charset.Length == 0 ? System.Text.Encoding.Latin1 : System.Text.Encoding.GetEncoding(charset);
            }
            catch (System.ArgumentException ex) {
                throw new ProtocolException(ex);
            }
        }

        // 088's TextCodec.S: a text's bytes
        public byte[] f(string text) { return Resolve().GetBytes(text ?? ""); }

        // 088's TextCodec.i: bytes as text
        public string l(byte[] data) { return Resolve().GetString(data); }
    }
}
