// OftpSession2's engine hooks routed to the names its overrides take (088's OftpSession2 overrides the engine's own: vr,
// vs, Qj, OnDataReceived, yA, OnStatusMessage, XA, under 089's ResetOnStart, CloseFileTransfers, GetOrSetOption, ...).
namespace ODataProvider {
    internal sealed partial class OftpSession2 {
        public override void ResetOnStart() { ResetSessionState(); }

        public override void CloseFileTransfers() { Shutdown(); }

        protected internal override string GetOrSetOption(ArgumentReader option) { return HandleProperty(option); }

        public override void OnDataReceived(byte[] data, bool complete) { ReceiveData(data, complete); }

        public override void OnDisconnected(int code, string description) { OnConnectionClosed(code, description); }

        public override void OnStatusMessage(int level, string message) { NotifyError(level, message); }

        public override void OnLog(int level, string message, string type) { NotifyLog(level, message, type); }
    }
}
