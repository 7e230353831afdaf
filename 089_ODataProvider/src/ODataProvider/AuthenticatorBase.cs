// AuthenticatorBase, the base of the driver's HTTP components (MessageHandler, OAuthClient, GisbSender, SharePointSamlAuthenticator,
// WebSocketClient), held by no part; 088's twin of MessageHandler is ServiceHeaderForwarder, over its ComponentBase.
// What MessageHandler calls (its ConnectionBase base and the HTTP client and socket
// members that SharePointSamlAuthenticator, WebSocketClient and OAuthClient need are in src/ODataProvider/ConnectionBase.Component.cs, AuthenticatorBase.Http.cs and AuthenticatorBase.Socket.cs):
// made with its owner and settings, Reset puts it back to its first state (ClearState), ReadArgument the settings hook, IA the
// TransferredHeaders setting, and the three events its subclass forwards to its owner.
namespace ODataProvider {
    internal abstract partial class AuthenticatorBase {
        protected readonly object owner;
        protected readonly object settings;
        private string transferredHeaders = "";

        // 088's ComponentBase(owner, context)
        protected AuthenticatorBase(object owner, object settings) : base(settings) {
            this.owner = owner;
            this.settings = settings;
        }

        // 088's ServiceHeaderForwarder.Release (its override): the component back to its first state
        public virtual void Reset() {
            ClearState();
        }

        // 088's ServiceHeaderForwarder.GetResponseText (the base's part): a setting asked or set that no subclass handled; the base knows none
        protected internal virtual string ReadArgument(ArgumentReader argument) {
            return "";
        }

        // 088's ServiceHeaderForwarder.Mh: the TransferredHeaders setting, the headers of the last transfer (no transfer is made
        // by any built caller, so it stays empty until one is)
        protected internal string IA() {
            return transferredHeaders;
        }

        // 088's ServiceHeaderForwarder.ForwardError: an event with a code and two texts (raised by nothing in this base)
        public virtual void SendNumeric(int code, string first, string second) {
        }

        // 088's ServiceHeaderForwarder.ForwardCode
        public virtual void SendCodedText(int code, string text) {
        }

        // 088's ServiceHeaderForwarder.ForwardFlags
        public virtual void SendFlags(string name, bool[] flags) {
        }

        // 088's ServiceHeaderForwarder.ResetFields (the base's part): the transfer's state dropped
        protected internal virtual void ClearState() {
            transferredHeaders = "";
        }
    }

    // 088's lPX: the owner's events that MessageHandler forwards (ServiceHeaderForwarder's KK, XB, KH, KQ, vX, vN in order)
    internal interface ITransportSink {
        void bM(string name, string contentType, byte[] data);
        void Ob(string part1, string part2, string part3, string part4, string part5, string part6);
        void bq(string name, string contentType, string text);
        void bJ(int code, string first, string second);
        void qG(int code, string text);
        void qb(string name, bool[] flags);
    }
}

namespace ODataProvider {
    internal partial class TemplateWriter {
        private bool flag;

        // 088's HexCodec.LQ, which 088's ServiceHeaderForwarder calls at the same place (codec.LQ(true) after format 3): strict,
        // set by MessageHandler's constructor; only decoding reads it (TemplateWriter.Decode.cs: a character outside the format)
        public void QJ(bool value) { flag = value; }
    }
}
