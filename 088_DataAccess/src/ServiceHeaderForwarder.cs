/*
 * Relays callbacks to an owning lPX object and holds per-request settings: request, session,
 * message name, endpoint, and a list of header sets that are edited through a selected index. The
 * constructor keeps the owner only when the source is an lPX. Every Forward method passes its
 * arguments straight to that owner and does nothing when there is no owner. GetResponseText
 * returns either the stored response text or a transferred-headers value. Release returns the
 * fields to their starting state through ResetFields.
 */
namespace DataAccess {
    internal sealed class ServiceHeaderForwarder : ComponentBase {
        /// <summary>
        /// Stays null when the constructor's source is not an lPX, which turns every Forward call
        /// into a no-op. ResetFields does not clear it, so the owner survives Release.
        /// </summary>
        private lPX owner;
        private string requestId;
        private string sessionId;
        private string messageName;
        private string endpoint;
        private CertificateHandle certificate;
        private string response;
        private HexCodec codec;
        private ObjectList3 receivedHeaders = new ObjectList3();
        private ObjectList3 headerSets = new ObjectList3();
        /// <summary>
        /// -1 means nothing is selected. The SetSelectedHeader methods compare this index with
        /// headerSets.Count and skip any value outside 0 to Count-1.
        /// </summary>
        private int selectedHeaderSet = -1;
        public ServiceHeaderForwarder(object source, object context) : base(source, context) {
            // The codec is configured once here with Lf(3) and LQ(true). ResetFields never touches
            // it, so this setup survives Release.
            codec = new HexCodec(null, context);
            codec.Lf(3);
            codec.LQ(true);
            if (source is lPX) {
                owner = (lPX)source;
            }
        }
        public void SetRequestId(string value) {
            this.requestId = value;
        }
        public void SetSessionId(string value) {
            sessionId = value;
        }
        public void SetMessageName(string value) {
            messageName = value;
        }
        public void AddHeaderSet(int count) {
            headerSets.f(count);
        }
        /// <summary>
        /// No range check happens here. An index that is out of range when a setter runs is ignored
        /// by that setter rather than rejected.
        /// </summary>
        public void SelectHeaderSet(int index) {
            selectedHeaderSet = index;
        }
        public void SetSelectedHeaderValue(string value) {
            // With two sets, an index of 2 or -1 skips the write. The entry is cast to HeaderSet,
            // so whatever headerSets.f placed at that index must be one, or the cast throws.
            if (selectedHeaderSet < headerSets.Count && selectedHeaderSet >= 0) {
                ((ServiceHeaderForwarder.HeaderSet)headerSets[selectedHeaderSet]).SetValue(value);
            }
        }
        public void SetSelectedHeaderName(string value) {
            if (selectedHeaderSet < headerSets.Count && selectedHeaderSet >= 0) {
                ((ServiceHeaderForwarder.HeaderSet)headerSets[selectedHeaderSet]).SetName(value);
            }
        }
        public void SetSelectedHeaderAddress(string value) {
            if (selectedHeaderSet < headerSets.Count && selectedHeaderSet >= 0) {
                ((ServiceHeaderForwarder.HeaderSet)headerSets[selectedHeaderSet]).SetAddress(value);
            }
        }
        public void SetEndpoint(string value) {
            this.endpoint = value;
        }
        public override void Release() {
            ResetFields();
        }
        /// <summary>
        /// The order of checks matters. "TransferredHeaders" is answered from Mh only when
        /// request.S() also holds. Otherwise the request falls through to the "Response" test and,
        /// failing that, to the base class.
        /// </summary>
        protected internal override string GetResponseText(SettingRequest request) {
            if (request.a("TransferredHeaders") && request.S()) {
                return Mh();
            }
            if (request.a("Response")) {
                // For "Response", S() selects reading the stored text. Otherwise request.T()
                // replaces the stored response and an empty string is returned.
                if (request.S()) {
                    return response;
                }
                response = request.T();
            } else {
                return base.GetResponseText(request);
            }
            return "";
        }
        public void ForwardBinary(string name, string type, byte[] data) {
            if (owner != null) {
                owner.KK(name, type, data);
            }
        }
        public void ForwardRecord(string first, string second, string third, string fourth, string fifth, string sixth) {
            if (owner != null) {
                owner.XB(first, second, third, fourth, fifth, sixth);
            }
        }
        public void ForwardMessage(string name, string type, string text) {
            if (owner != null) {
                owner.KH(name, type, text);
            }
        }
        public override void ForwardError(int code, string message, string detail) {
            if (owner != null) {
                owner.KQ(code, message, detail);
            }
        }
        public override void ForwardCode(int code, string message) {
            if (owner != null) {
                owner.vX(code, message);
            }
        }
        public override void ForwardFlags(string name, bool[] flags) {
            if (owner != null) {
                owner.vN(name, flags);
            }
        }
        protected internal override void ResetFields() {
            // The base fields are reset first. The two lists get new instances instead of being
            // emptied, so a list reference taken earlier keeps its old entries. owner and codec
            // are kept as they are.
            base.ResetFields();
            this.requestId = null;
            sessionId = null;
            this.receivedHeaders = new ObjectList3();
            messageName = null;
            headerSets = new ObjectList3();
            selectedHeaderSet = -1;
            this.endpoint = null;
            certificate = null;
            response = null;
        }
        /// <summary>
        /// A single header entry whose value, name and address start as empty strings rather than
        /// null.
        /// </summary>
        private sealed class HeaderSet {
            private string value;
            private string name;
            private string address;
            private ObjectList3 items = new ObjectList3();
            public HeaderSet() {
                this.value = "";
                name = "";
                address = "";
            }
            public void SetName(string text) {
                name = text;
            }
            public void SetValue(string text) {
                this.value = text;
            }
            public void SetAddress(string text) {
                address = text;
            }
        }
    }
}
