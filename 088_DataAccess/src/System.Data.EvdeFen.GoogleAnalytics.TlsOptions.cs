/*
 * Holds TLS settings for a connection and relays TLS events to an optional listener. The
 * constructor keeps the sink only when it implements ITlsEventSink, then ResetDefaults fills the
 * core settings, which the Set methods can later overwrite one at a time. HandleOption reads or
 * writes a second group of settings by name and passes names it does not handle to the base class.
 * The callback and Notify methods forward data, alerts, handshake, certificate and message events
 * to the sink when one exists. OnHandshakeStart sets the handshakeInProgress flag and
 * OnHandshakeEnd clears it, even when there is no sink.
 */
namespace DataAccess {
    using System.Data;
    using System.Data.CData;
    using System.Data.Common;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Net.Security;
    using System.Net.Sockets;
    internal sealed partial class TlsOptionsHandler : ConnectionBase, IConnection2, ICallbackSink {
        /// <summary>
        /// Field initializers run before base(owner), so the HandleOption settings already hold
        /// their declared defaults here. When sink does not implement ITlsEventSink, including when
        /// it is null, eventSink stays null and every forwarding method below does nothing.
        /// </summary>
        public TlsOptionsHandler(object sink, object owner): base(owner) {
            if ((sink is ITlsEventSink)) {
                this.eventSink = ((ITlsEventSink)(sink));
            }
            // Called last, so a new handler starts with handshakeInProgress false, certificate
            // null and the core lists filled.
            this.ResetDefaults();
        }
        /// <summary>
        /// These setters store the value as given, with no checks, so null strings or any integer
        /// such as a zero record size are kept. isClientSide also decides which sink method
        /// DispatchCertificates calls.
        /// </summary>
        public void SetIsClientSide(bool value) {
            this.isClientSide = value;
        }
        public void SetSkipVerification(bool value) {
            this.skipVerification = value;
        }
        public void SetAllowedHosts(string value) {
            this.allowedHosts = value;
        }
        public void SetSignatureAlgorithms(string value) {
            this.signatureAlgorithms = value;
        }
        public void SetEcdheCurves(string value) {
            this.ecdheCurves = value;
        }
        public void SetKeyExchangeGroups(string value) {
            this.keyExchangeGroups = value;
        }
        public void SetSignatureSchemes(string value) {
            this.signatureSchemes = value;
        }
        public void SetNamedGroups(string value) {
            this.namedGroups = value;
        }
        public void SetMaxRecordSize(int value) {
            this.maxRecordSize = value;
        }
        /// <summary>
        /// Resets only the core fields from isClientSide through certificate. Values set through
        /// HandleOption, such as allowPlatformAes or hostName, keep their current values when this
        /// runs again.
        /// </summary>
        public void ResetDefaults() {
            this.isClientSide = true;
            this.skipVerification = false;
            this.allowedHosts = "*";
            // Each list is a single comma-separated string, and nothing in this class splits or
            // checks it.
            this.signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            this.ecdheCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            this.keyExchangeGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            this.signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            this.namedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            this.maxRecordSize = 65535;
            // Clearing the flag here also ends any handshake state recorded by OnHandshakeStart.
            this.handshakeInProgress = false;
            this.certificate = null;
        }
        /// <summary>
        /// Names are tested in a fixed order, and the first match wins. A query returns the current
        /// value as text: booleans through bool.ToString as "True" or "False", and integers through
        /// string concatenation. A set stores the new value, leaves the chain and returns the empty
        /// string at the end.
        /// </summary>
        protected internal override string HandleOption(SettingRequest request) {
            if (request.Matches("AllowPlatformAES")) {
                if (request.IsQuery()) {
                    return this.allowPlatformAes.ToString();
                }
                this.allowPlatformAes = request.GetBool();
            }
            else {
                if (request.Matches("AllowWeakDHKeys")) {
                    if (request.IsQuery()) {
                        return this.allowWeakDhKeys.ToString();
                    }
                    this.allowWeakDhKeys = request.GetBool();
                }
                else {
                    if (request.Matches("ReuseSSLSession")) {
                        if (request.IsQuery()) {
                            return this.reuseSslSession.ToString();
                        }
                        this.reuseSslSession = request.GetBool();
                    }
                    else {
                        if (request.Matches("SSLIncludeCertChain")) {
                            if (request.IsQuery()) {
                                return this.includeCertChain.ToString();
                            }
                            this.includeCertChain = request.GetBool();
                        }
                        else {
                            if (request.Matches("LogSSLPackets")) {
                                if (request.IsQuery()) {
                                    return this.logSslPackets.ToString();
                                }
                                this.logSslPackets = request.GetBool();
                            }
                            else {
                                if (request.Matches("DebugEnabled")) {
                                    if (request.IsQuery()) {
                                        return this.debugEnabled.ToString();
                                    }
                                    this.debugEnabled = request.GetBool();
                                }
                                else {
                                    if (request.Matches("EnableRenegotiation")) {
                                        if (request.IsQuery()) {
                                            return this.enableRenegotiation.ToString();
                                        }
                                        this.enableRenegotiation = request.GetBool();
                                    }
                                    else {
                                        if (request.Matches("PreferredDHGroupBits")) {
                                            if (request.IsQuery()) {
                                                // With the field default, this query returns "2048".
                                                return ("" + this.preferredDhGroupBits);
                                            }
                                            this.preferredDhGroupBits = request.GetInt();
                                        }
                                        else {
                                            if (request.Matches("SSLSecurityFlags")) {
                                                if (request.IsQuery()) {
                                                    // securityFlags starts at zero, so a query before
                                                    // any set returns "0".
                                                    return ("" + this.securityFlags);
                                                }
                                                this.securityFlags = request.GetInt();
                                            }
                                            else {
                                                if (request.Matches("ALPNExtension")) {
                                                    if (request.IsQuery()) {
                                                        return this.alpnExtension;
                                                    }
                                                    this.alpnExtension = request.GetString();
                                                }
                                                else {
                                                    // This name is only answered as a query. A set
                                                    // request with this name fails this test and moves
                                                    // on down the chain, where it ends in
                                                    // base.HandleOption unless a later name matches it.
                                                    if ((request.Matches("RecvALPNExtension") && request.IsQuery())) {
                                                        // When no handshake object exists, the answer is the
                                                        // empty string rather than null.
                                                        if ((this.handshake != null)) {
                                                            return this.handshake.GetNegotiatedProtocol();
                                                        }
                                                        return "";
                                                    }
                                                    else {
                                                        if (request.Matches("CACertFilePaths")) {
                                                            if (request.IsQuery()) {
                                                                return this.caCertFilePaths;
                                                            }
                                                            this.caCertFilePaths = request.GetString();
                                                        }
                                                        else {
                                                            if (request.Matches("SSLServerCACerts")) {
                                                                if (request.IsQuery()) {
                                                                    return this.serverCaCerts;
                                                                }
                                                                this.serverCaCerts = request.GetString();
                                                            }
                                                            else {
                                                                if (request.Matches("SSLCACerts")) {
                                                                    if (request.IsQuery()) {
                                                                        return this.caCerts;
                                                                    }
                                                                    this.caCerts = request.GetString();
                                                                }
                                                                else {
                                                                    if (request.Matches("HostName")) {
                                                                        if (request.IsQuery()) {
                                                                            return this.hostName;
                                                                        }
                                                                        this.hostName = request.GetString();
                                                                    }
                                                                    else {
                                                                        // This is also query-only, like RecvALPNExtension.
                                                                        // It reads the "SSLNegotiatedKeyExchange" entry from
                                                                        // the handshake's connection info and casts it to
                                                                        // string. It returns "" when there is no handshake
                                                                        // or no such key.
                                                                        if ((request.Matches("CheckTrustedAuthType") && request.IsQuery())) {
                                                                            if ((this.handshake != null)) {
                                                                                System.Collections.Hashtable info = this.handshake.GetConnectionInfo();
                                                                                if (info.ContainsKey("SSLNegotiatedKeyExchange")) {
                                                                                    return ((string)(DictionaryUtil.GetValue(info, "SSLNegotiatedKeyExchange")));
                                                                                }
                                                                            }
                                                                            return "";
                                                                        }
                                                                        else {
                                                                            // Any unknown name goes to the base class, and its
                                                                            // result is returned directly instead of the
                                                                            // trailing empty string.
                                                                            return base.HandleOption(request);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached after every set handled in this class.
            return "";
        }
        /// <summary>
        /// This and the next forwarding methods drop the event when no sink was given at
        /// construction.
        /// </summary>
        public override void OnAlertReceived(int code, string description) {
            if ((this.eventSink != null)) {
                this.eventSink.OnAlert(code, description);
            }
        }
        public void OnDataReceived(byte[] buffer, int offset, int count) {
            if ((this.eventSink != null)) {
                this.eventSink.OnDataReceived(buffer, offset, count);
            }
        }
        public void OnDataSent(byte[] buffer, int offset, int count) {
            if ((this.eventSink != null)) {
                this.eventSink.OnDataSent(buffer, offset, count);
            }
        }
        /// <summary>
        /// The flag is set before the sink is told, so it is true even when eventSink is null.
        /// </summary>
        public void OnHandshakeStart() {
            this.handshakeInProgress = true;
            if ((this.eventSink != null)) {
                this.eventSink.OnHandshakeStart();
            }
        }
        /// <summary>
        /// Clears the flag first, and then tells the sink that the handshake ended.
        /// </summary>
        public void OnHandshakeEnd() {
            this.handshakeInProgress = false;
            if ((this.eventSink != null)) {
                this.eventSink.OnHandshakeEnd();
            }
        }
        /// <summary>
        /// The certificate event goes to one of two sink methods depending on isClientSide. As a
        /// client (the default after ResetDefaults) this handler reports the server's certificate;
        /// otherwise it reports the client's. The accept array is handed over as the same
        /// reference, so any value the sink writes into it can be read by the caller afterwards.
        /// </summary>
        public void DispatchCertificates(byte[] encoded, string subject, string issuer, string status, bool[] accept) {
            if ((this.eventSink != null)) {
                if (this.isClientSide) {
                    this.eventSink.OnServerCertificate(encoded, subject, issuer, status, accept);
                }
                else {
                    this.eventSink.OnClientCertificate(encoded, subject, issuer, status, accept);
                }
            }
        }
        public void ForwardMessage(string message) {
            if ((this.eventSink != null)) {
                this.eventSink.OnMessage(message);
            }
        }
        /// <summary>
        /// Incoming bytes are reported through OnDataReceived. The method returns count in every
        /// case, so the caller always sees the whole range as taken, even when no sink exists.
        /// </summary>
        public int WriteBytes(byte[] buffer, int offset, int count) {
            this.OnDataReceived(buffer, offset, count);
            return count;
        }
        /// <summary>
        /// Outgoing bytes are reported through OnDataSent, and only buffer, offset and count are
        /// passed on.
        /// </summary>
        public void WriteBuffer(byte[] buffer, int offset, int count, int extra1, int extra2) {
            this.OnDataSent(buffer, offset, count);
        }
        public void HandleEmptyRecord(byte[] record) {
        }
        /// <summary>
        /// The status object is turned into the alert path by passing its code and description to
        /// OnAlertReceived.
        /// </summary>
        public void OnStatusReceived(EdiException status) {
            this.OnAlertReceived(status.GetCode(), status.GetDescription());
        }
        /// <summary>
        /// The Notify methods route through the On methods so that both entry paths update
        /// handshakeInProgress the same way.
        /// </summary>
        public void NotifyHandshakeStart() {
            this.OnHandshakeStart();
        }
        /// <summary>
        /// Both values of state end up in OnHandshakeEnd, which clears handshakeInProgress and
        /// forwards the end event.
        /// </summary>
        public void NotifyHandshakeStateChanged(bool state) {
            this.OnHandshakeEnd();
        }
        /// <summary>
        /// Closing is handed to CloseConnection with no sink event sent from here.
        /// </summary>
        public void NotifyClosed() {
            this.CloseConnection();
        }
        /// <summary>
        /// HandleOption reads this for the ALPN and key-exchange queries and checks it for null
        /// each time.
        /// </summary>
        private TlsHandshake handshake;
        private bool isClientSide;
        private bool skipVerification;
        private string allowedHosts;
        private string signatureAlgorithms;
        private string ecdheCurves;
        private string keyExchangeGroups;
        private string signatureSchemes;
        private string namedGroups;
        private int maxRecordSize;
        private CertificateHandle certificate;
        /// <summary>
        /// True from OnHandshakeStart until OnHandshakeEnd or ResetDefaults.
        /// </summary>
        private bool handshakeInProgress;
        private ITlsEventSink eventSink;
        /// <summary>
        /// Unlike the core fields, these defaults come from initializers and are not restored by
        /// ResetDefaults. allowPlatformAes and enableRenegotiation start true, and the other
        /// booleans start false.
        /// </summary>
        private bool allowPlatformAes = true;
        private bool allowWeakDhKeys;
        private bool reuseSslSession;
        private bool includeCertChain;
        private bool logSslPackets;
        private bool debugEnabled;
        private bool enableRenegotiation = true;
        private int securityFlags;
        private int preferredDhGroupBits = 2048;
        /// <summary>
        /// The string options start empty, so queries return "" until a value is set.
        /// </summary>
        private string alpnExtension = "";
        private string caCertFilePaths = "";
        private string serverCaCerts = "";
        private TlsOptions options = new TlsOptions();
        private string caCerts = "";
        private string hostName = "";
    }
}
