// OftpSession's engine events routed to the names its overrides take (088's SecureConnection: a connect of code 0 sends
// the greeting, OnDataReceived is read as is, the close and log lines under OnClose and NotifyHostLog).
namespace ODataProvider {
    internal sealed partial class OftpSession {
        protected internal override string ProcessProperty(ArgumentReader request) { return AccessProperty(request); }

        public override void OnConnected(int code, string description) {
            if (code == 0) {
                OnReady();
            }
        }

        public override void OnDisconnected(int code, string description) { OnConnectionClosed(code, description); }

        public override void OnLog(int level, string message, string type) { LogMessage(level, message, type); }
    }
}
