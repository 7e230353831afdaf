// What OftpSession (over ConnectionBase), OftpSession2 (over MailConnectionBase) and OftpHost (over ServerBase) call on the
// engine, like their twin 088's ChannelBase (src/ChannelBase.Twins.cs, ChannelBase.Settings.cs,
// OftpSession.Names.cs) and AmqpConnection's calls (ew/Jq its LogLevel, ek before an action).
using System.Net.Security;

namespace ODataProvider {
    internal abstract partial class ProtocolEngine {
        private int readLength;
        private int logLevel;
        private bool maskSensitive;

        // 088's ChannelBase.SetReadLength (Wt): the most bytes the next delivery to OnDataReceived holds (0: as they come)
        public void WA(int length) { readLength = length; }

        // the count of a read of the buffer's size under the read length
        internal int ReadCount(int bufferLength) { return readLength > 0 && readLength < bufferLength ? readLength : bufferLength; }

        // 088's ConnectionBase.GetLogLevel/setLogLevel (AmqpConnection's "LogLevel": ew, Jq)
        public int ew() { return logLevel; }

        public void Jq(int level) { logLevel = level; }

        // 088's ChannelBase.cc (GetHideSecrets): logged commands hide their secrets (OftpSession2: the SSID password)
        public bool LT() { return maskSensitive; }

        // 088's ChannelBase.GetCloseStreamAfterTransfer (N): a caller's stream is closed after its transfer
        public bool Lw() { return cfn; }

        // 088's ChannelBase.EnsureIdle: before an action the last one's errors are forgotten
        public void ek() { Z(); }

        // 088's ChannelBase.LZ (EndSecureLayer): the TLS layer told of the close before the socket closes
        public void TZ() {
            if (channel is SslStream ssl) {
                ssl.ShutdownAsync().GetAwaiter().GetResult();
            }
        }

        // 088's ChannelBase.cK (CloseSocket): the connection closed
        public virtual void Lq() { d(false, false); }
    }
}
