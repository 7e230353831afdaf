// OftpHost, the OFTP server whose accepted connections are OftpSessions, with what OftpSession calls of it, like its
// readable twin 088's OftpServer (src/OftpServer.cs, over SecureServer as OftpHost is over ServerBase): its settings at
// their defaults (nothing in 089 sets them: OftpServer's setters and its config stay with 088), its certificate slots (none), and
// the session's events raised on its owner when the owner takes them (IOftpHostListener, 088's OftpServer.EventSink).
using System.Net.Sockets;

namespace ODataProvider {
    internal sealed class OftpHost : ServerBase {
        private readonly IOftpHostListener listener;

        public OftpHost(object owner, object context) : base(owner, context) {
            listener = owner as IOftpHostListener;
        }

        // 088's OftpServer.CreateConnection: a session for the accepted socket, sharing the server's lock (base.s: the lock, which OftpHost.s, an event, hides)
        protected internal override ProtocolEngine CreateConnection(Socket socket, string connectionId) {
            return new OftpSession(this, socket, base.s, connectionId);
        }

        // 088's OftpServer.GetCertificateSlot: the server's certificate for a session's slot; no setting fills them here
        public Envelope j(int slot) { return null; }

        // 088's OftpServer.ValidateCertificate: a certificate checked against the trusted list; as 088's CertificateValidator2
        // with an empty list (no setting fills it here) nothing is checked
        public void N(Envelope certificate) { }

        // 088's OftpServer.GetVirtualFileDateFormat
        public string we() { return "MM/dd/yyyy HH:mm:ss"; }

        // 088's OftpServer.Stop (FireEndResponseOnSend)
        public bool wI() { return true; }

        // 088's OftpServer.GetDisconnectAfterEndSession
        public bool wY() { return true; }

        // 088's OftpServer.GetSecureAuthentication (its default 2)
        public int wk() { return 2; }

        // 088's OftpServer.GetAllowRouting
        public bool wn() { return true; }

        // 088's OftpServer.GetSimplifyTransferEvent
        public bool wT() { return false; }

        // 088's OftpServer.GetSendCdAfterEfpa
        public bool ww() { return false; }

        // 088's OftpServer.GetDeleteOnError
        public bool wx() { return true; }

        // 088's OftpServer.GetFriendlyLogFormat
        public bool ws() { return true; }

        // 088's OftpServer.OnClosed: a session is ready to send
        public void cq(string connectionId) { listener?.ReadyToSend(connectionId); }

        // 088's OftpServer.RaiseFileStartEvent: a client's start of session (SSID, password, version) to accept
        public void i(string connectionId, string ssid, string password, int version, int[] versionOut, bool[] accept, int[] errorCode, string[] errorText) {
            listener?.AcceptConnect(connectionId, ssid, password, version, versionOut, accept, errorCode, errorText);
        }

        // 088's OftpServer.RaiseFileEndEvent: a file offered, to accept
        public void I(string connectionId, string fileName, string timestamp, string destination, string originator, bool[] accept, string[] localPaths, bool[] overwrite, int[] errorCode, string[] errorText) {
            listener?.AcceptFile(connectionId, fileName, timestamp, destination, originator, accept, localPaths, overwrite, errorCode, errorText);
        }

        // 088's OftpServer.RaiseDataEvent: a packet sent or received
        public void S(string connectionId, int direction, byte[] data, int command, string description) {
            listener?.Packet(connectionId, direction, data, command, description);
        }

        // 088's OftpServer.RaiseAnswerEvent: a session's log line
        public void R(string connectionId, int level, string message, string category) {
            listener?.Log(connectionId, level, message, category);
        }

        // 088's OftpServer.RaiseStartSessionEvent: a transfer starts
        public void S(string connectionId, int direction, string[] localPaths, string fileName, string timestamp, string destination, string originator) {
            listener?.StartTransfer(connectionId, direction, localPaths, fileName, timestamp, destination, originator);
        }

        // 088's OftpServer.RaiseEndFileEvent: transfer progress
        public void s(string connectionId, int direction, string localPath, string fileName, string timestamp, string destination, string originator, long bytes, byte[] data) {
            listener?.Transfer(connectionId, direction, localPath, fileName, timestamp, destination, originator, bytes, data);
        }

        // 088's OftpServer.RaiseFileHeaderEvent: a transfer ended
        public void r(string connectionId, int direction, string localPath, string fileName, string timestamp, string destination, string originator, int reasonCode, string reasonText, long bytes, string content, bool[] confirm) {
            listener?.EndTransfer(connectionId, direction, localPath, fileName, timestamp, destination, originator, reasonCode, reasonText, bytes, content, confirm);
        }

        // 088's OftpServer.RaiseEndSessionEvent: an end-to-end response, raised while no error is kept
        public void I(string connectionId, string fileName, string timestamp, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hashes, string signature, int direction) {
            if (hdw == null) {
                listener?.EndResponse(connectionId, fileName, timestamp, destination, originator, creator, reasonCode, reasonText, hashes, signature, direction);
            }
        }

        // 088's OftpServer.NotifyFileAcceptance: a received file's virtual file name code
        public void A(string connectionId, string localPath, int code) { listener?.FileCode(connectionId, localPath, code); }
    }

    // 088's OftpServer.EventSink: the events OftpHost raises on its owner, with the session's arguments
    internal interface IOftpHostListener {
        void ReadyToSend(string connectionId);
        void AcceptConnect(string connectionId, string ssid, string password, int version, int[] versionOut, bool[] accept, int[] errorCode, string[] errorText);
        void AcceptFile(string connectionId, string fileName, string timestamp, string destination, string originator, bool[] accept, string[] localPaths, bool[] overwrite, int[] errorCode, string[] errorText);
        void Packet(string connectionId, int direction, byte[] data, int command, string description);
        void Log(string connectionId, int level, string message, string category);
        void StartTransfer(string connectionId, int direction, string[] localPaths, string fileName, string timestamp, string destination, string originator);
        void Transfer(string connectionId, int direction, string localPath, string fileName, string timestamp, string destination, string originator, long bytes, byte[] data);
        void EndTransfer(string connectionId, int direction, string localPath, string fileName, string timestamp, string destination, string originator, int reasonCode, string reasonText, long bytes, string content, bool[] confirm);
        void EndResponse(string connectionId, string fileName, string timestamp, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hashes, string signature, int direction);
        void FileCode(string connectionId, string localPath, int code);
    }
}
