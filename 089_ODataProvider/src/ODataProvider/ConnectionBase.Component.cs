// ConnectionBase derives from ProtocolEngine (: Buffers), as 088's SecureConnection derives from ChannelBase:
// MllpServer.CreateConnection returns its MllpConnectionReceiver as a ProtocolEngine (src/ODataProvider/ConnectionBase.Socket.cs).
// ConnectionBase as the component base between Buffers and the components, as its twin
// 088's ConnectionBase (src/ConnectionBase.cs) stands between EmptyBytes and 088's components: AuthenticatorBase
// derives from it, since OAuthClient casts itself to ConnectionBase for the milliseconds of a second (V) and reads the thread
// its events are bound to (bro, 088's J), and its waits read the timeout Jc sets (ex).
namespace ODataProvider {
    internal abstract partial class ConnectionBase : ProtocolEngine {
        // 088's ConnectionBase.J: the thread the component's events are bound to (null: the thread that raises them)
        public System.Threading.Thread bro;

        // 088's ChannelBase.bvh: milliseconds per second (OAuthClient's browser timeout is in seconds)
        public int V { get { return 1000; } }

        // 088's ComponentBase.uj: the timeout in seconds set with Jc, 0 for none
        public int ex() { return timeout; }
    }
}
