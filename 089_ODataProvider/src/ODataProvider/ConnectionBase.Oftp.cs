// The hooks OftpSession overrides on ConnectionBase, under its names for 088's SecureConnection/ChannelBase hooks that its
// twin 088's OftpSession overrides (src/SecureConnection.Oftp.cs, SecureConnection.cs); OftpSession
// (src/ODataProvider/OftpSession.Hooks.cs) routes the engine's events to them, so the other components keep theirs.
using System.Net.Sockets;

namespace ODataProvider {
    internal abstract partial class ConnectionBase {
        // 088's SecureConnection.ConnectionId: the server's key of the connection
        public string bti { get { return f(); } }

        // 088's SecureConnection.SetUploadStream: the stream a file to send is read from; the base sends no files
        public virtual void SetUploadStream(ByteSink stream) { }

        // 088's SecureConnection.IsReadyToSend: whether the connection may send now; the base: while its socket is open
        public virtual bool IsReadyToSend() { return BlockingPolicy is AcceptedSocket accepted && accepted.Socket.Connected; }

        // 088's SecureConnection.ResetSessionFields: the per-file fields cleared; the base keeps none
        public virtual void ResetTransfer() { }

        // 088's ChannelBase.OnInterrupt: an action interrupted; the base runs none
        internal virtual void Interrupt() { }

        // 088's SecureConnection.HandleProperty: a setting asked or set; the base handles none, as ProcessProperty
        protected internal virtual string AccessProperty(ArgumentReader request) { return ""; }

        // 088's SecureConnection.SendGreeting: what a connection sends first once it is up; the base sends nothing
        public virtual void OnReady() { }

        // 088's ChannelBase.OnClose: the connection closed; the base tells no one (the server hears it from ReceiveLoop)
        public virtual void OnConnectionClosed(int code, string message) { }

        // 088's SecureConnection.NotifyHostLog: a log line; the base keeps none
        public virtual void LogMessage(int level, string message, string category) { }

        // 088's ChannelBase.SendBytes(data, mode): the bytes sent over the accepted socket
        public void Un(byte[] data, int mode) { qF(data); }

        // 088's ChannelBase.CloseSocket: the accepted socket shut, which ends ReceiveLoop (it tells the close)
        public override void Lq() {
            if (BlockingPolicy is AcceptedSocket accepted) {
                try {
                    accepted.Socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException) {
                }
                accepted.Socket.Close();
            }
        }
    }

    internal abstract partial class ProtocolEngine {
        // 088's ChannelBase.LengthOf: a text's length, 0 for none (OftpSession's and OftpSession2's, one for both bases)
        public int X(string text) { return text == null ? 0 : text.Length; }
    }
}
