/*
 * Runs one side of an SSL 3.0 to TLS 1.3 connection, as client or server according to the
 * constructor flag. Raw bytes from ProcessIncomingData are cut into records, decrypted with
 * activeContext and routed by DispatchHandshakeMessage to On* handlers, which answer through Send*
 * methods. Two HandshakeContext objects are shared: pendingContext collects the parameters and
 * keys of the handshake in progress, and activeContext holds the keys applied to records now, with
 * PrimaryCipher on the read side and SecondaryCipher on the write side. Every handshake message
 * sent or received is appended to handshakeMessages, whose hash feeds CertificateVerify, Finished
 * and TLS 1.3 key derivation, so append order must match wire order. The integer state field
 * decides which message is accepted next; 10 marks a finished handshake and 20 a closed
 * connection.
 */
using System;

namespace DataAccess {
	internal sealed partial class TlsHandshake : IDataSink {
		/// <summary>
		/// Bytes from earlier calls that did not yet form a whole record (or, in
		/// ProcessHandshakeBytes, a whole handshake message). They are put in front of the next
		/// input under readLock.
		/// </summary>
		private byte[] pendingInput;

		/// <summary>
		/// Context whose ciphers are applied to records right now. It stays null until
		/// SwitchReadContext, SendChangeCipherSpec, DeriveHandshakeSecrets or SendServerHandshake
		/// assigns it, so any code that reaches through it before then throws.
		/// </summary>
		private HandshakeContext activeContext;

		/// <summary>
		/// Context for the handshake being negotiated. CreateContext replaces it on each new hello,
		/// except during a TLS 1.3 HelloRetryRequest exchange, where it is kept so that IsResumed
		/// and ExpectedKeySize survive.
		/// </summary>
		private HandshakeContext pendingContext;

		/// <summary>
		/// Values used in this file: 0 client waits for ServerHello, 1 TLS 1.2-or-lower client
		/// after ServerHello, 2 server waits for ClientHello, 3 Certificate expected, 4
		/// CertificateVerify or ClientKeyExchange expected, 8 Finished expected, 10 handshake
		/// complete, 20 closed, 30 set after a TLS 1.3 ServerHello, 31 TLS 1.3 after
		/// EncryptedExtensions without a PSK.
		/// </summary>
		private int state;

		/// <summary>
		/// True while a second handshake runs on an established connection. WriteApplicationData
		/// and SendApplicationData keep sending during it instead of waiting.
		/// </summary>
		private bool renegotiating;

		/// <summary>
		/// Transcript of handshake messages in wire order. Its hash feeds Finished,
		/// CertificateVerify, extended master secret and TLS 1.3 secrets. FinishHandshake sets it
		/// to null, so nothing may append to it after the handshake completes.
		/// </summary>
		private PacketBuffer3 handshakeMessages;

		private bool requireClientAuth;

		private CertificateHandle localCertificate;

		private TlsSession session;

		/// <summary>
		/// Reported by IsResumed and set only from outside. OnCertificate stops collecting
		/// certificates after the first one while it is true.
		/// </summary>
		private bool resumed;

		/// <summary>
		/// True when the handshake reuses an earlier session, by PSK in TLS 1.3 or by session ID in
		/// older versions. It decides who sends ChangeCipherSpec and Finished after a Finished
		/// arrives, and whether a TLS 1.3 server skips Certificate and CertificateVerify.
		/// </summary>
		private bool pskAccepted;

		/// <summary>
		/// Server-side cache searched by FindSession and filled by StoreSession. With no store set,
		/// no session ID ever resumes on the server.
		/// </summary>
		private ServerOptions sessionStore;

		private string serverName;

		/// <summary>
		/// When non-null, Transmit appends outgoing bytes here instead of writing them, so a whole
		/// flight goes out in one write at FlushBatch.
		/// </summary>
		private PacketBuffer3 outputBatch;

		/// <summary>
		/// Decrypted application bytes that the connection did not accept yet. HasPendingData and
		/// DrainPendingData expose them, and DeliverApplicationData sends them before any newer
		/// data.
		/// </summary>
		private byte[] pendingAppData;

		/// <summary>
		/// Start of a handshake message that did not fit in its record. ProcessRecord joins the
		/// next record's payload to it and treats the result as handshake content.
		/// </summary>
		private byte[] partialHandshake;

		/// <summary>
		/// Passed to certificate validation. When bit 31 (2147483648) is set, a client does not
		/// pass serverName to the check.
		/// </summary>
		private int validationFlags;

		private bool allowWeakKeys;

		private bool debugEnabled;

		private bool traceEnabled;

		/// <summary>
		/// Set from the negotiated version. It switches the record layer to TLS 1.3 framing: an
		/// outer type of 23, the inner type at the end of the plaintext, and legacy version 771 on
		/// the wire.
		/// </summary>
		private bool isTls13;

		/// <summary>
		/// Written right after the ticket identity in the client's pre_shared_key extension;
		/// PreparePskBinder takes it from session.C().
		/// </summary>
		private long ticketAgeAdd;

		/// <summary>
		/// True only when options.cmq is set and the peer sent extension 23. DeriveTlsMasterSecret
		/// then seeds the PRF with the transcript hash instead of the two randoms.
		/// </summary>
		private bool extendedMasterSecret;

		/// <summary>
		/// True when the peer has shown renegotiation_info support, either by the extension or by
		/// suite 255. It decides whether renegotiation_info is written in hellos.
		/// </summary>
		private bool secureRenegotiation;

		protected internal EdiException lastError;

		private IConnection2 connection;

		private ICallbackSink callbacks;

		private IServerEvents serverEvents;

		/// <summary>
		/// When true, SendRecord hands handshake bytes to Transmit with no record header and no
		/// encryption, and OnFinished switches the read context itself, since no ChangeCipherSpec
		/// record will arrive.
		/// </summary>
		private bool rawHandshake;

		/// <summary>
		/// Handshake and application traffic secrets, kept only for the public getters and the key
		/// log.
		/// </summary>
		private byte[] clientHandshakeSecret;

		private byte[] serverHandshakeSecret;

		private byte[] clientTrafficSecret;

		private byte[] serverTrafficSecret;

		/// <summary>
		/// Sent raw in extension 57 by a client in raw mode, and overwritten by a ticket received
		/// in EncryptedExtensions.
		/// </summary>
		private byte[] sessionTicket;

		private bool clientMode = true;

		/// <summary>
		/// writeLock serializes WriteApplicationData. readLock guards only the joining of
		/// pendingInput with new bytes; records themselves are processed outside it.
		/// </summary>
		private object writeLock = new object();

		private object readLock = new object();

		private bool allowSessionResume = true;

		/// <summary>
		/// Each protocol version owns two bits of this mask (see SupportsSsl3 and the others).
		/// 65535 sets every bit, so every version starts enabled.
		/// </summary>
		private int enabledVersions = 65535;

		/// <summary>
		/// Cipher filter handed to CipherState suite selection. It is stored in upper case, and "*"
		/// is used when no filter is given.
		/// </summary>
		private string cipherFilter = "*";

		private bool renegotiationEnabled = true;

		/// <summary>
		/// Comma-separated hash-signature pairs. ParseSignatureAlgorithms turns each pair into two
		/// bytes for the TLS 1.2 signature_algorithms extension.
		/// </summary>
		private string tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";

		private string applicationProtocols = "";

		private string negotiatedProtocol = "";

		private int dhKeySize = 2048;

		private string tls12Groups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

		/// <summary>
		/// Handed to both cipher contexts of every context CreateContext builds.
		/// </summary>
		private bool strictPadding = true;

		private string certChainPolicy = "";

		private string revocationUrl = "";

		/// <summary>
		/// When non-empty, each derived secret is appended as one line to this file by WriteKeyLog.
		/// </summary>
		private string keyLogFile = "";

		/// <summary>
		/// Signature scheme descriptions used in the TLS 1.2-or-lower summary line. TLS 1.3 uses
		/// the scheme IDs stored in the context instead.
		/// </summary>
		private string remoteSignatureScheme = "";

		private string localSignatureScheme = "";

		private TlsOptions options = new TlsOptions();

		/// <summary>
		/// Versions the client put in supported_versions. A TLS 1.3 ServerHello must pick one of
		/// them.
		/// </summary>
		private ObjectList3 offeredVersions = new ObjectList3();

		/// <summary>
		/// Suites the client offered. A TLS 1.3 ServerHello must pick one of them.
		/// </summary>
		private int[] offeredCipherSuites = new int[0];

		private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";

		private string tls13Groups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";

		/// <summary>
		/// Groups for which the client creates a key share up front. Groups only in tls13Groups are
		/// listed in supported_groups without a share.
		/// </summary>
		private string keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";

		/// <summary>
		/// KeyExchange objects whose public keys went into key_share. They are kept across
		/// BuildClientHello calls so the PSK binder and the sent hello carry the same shares, and
		/// OnServerHello picks the one whose group the server chose.
		/// </summary>
		private ObjectList3 keyShares = new ObjectList3();

		private ObjectList3 supportedGroupIds = new ObjectList3();

		/// <summary>
		/// Binder written at the end of pre_shared_key. PreparePskBinder first fills it with zeros
		/// of hash length so that the hello has its final length, then replaces it with the
		/// computed value.
		/// </summary>
		private byte[] pskBinder = EmptyBytes.hmj;

		/// <summary>
		/// On the server, the index of the PSK identity whose binder verified, or -1.
		/// SendServerHello echoes it in pre_shared_key.
		/// </summary>
		private int selectedPsk = -1;

		/// <summary>
		/// PSK material for DeriveHandshakeSecrets: the secret from a verified ticket on the
		/// server, or the session's values on the client.
		/// </summary>
		private byte[] resumptionSecret = EmptyBytes.hmj;

		private byte[] resumptionNonce = EmptyBytes.hmj;

		/// <summary>
		/// Raw bytes appended to the client extensions, so they must already be complete extension
		/// encodings.
		/// </summary>
		private byte[] extraExtensions = EmptyBytes.hmj;

		private string crlPath = "";

		/// <summary>
		/// Negotiated values stored under fixed key names, filled by FinishHandshake and
		/// ValidateServerCertificate.
		/// </summary>
		private System.Collections.Hashtable connectionInfo = new System.Collections.Hashtable(6);

		/// <summary>
		/// verify_data of the last Finished messages, which renegotiation_info carries. Both are
		/// cleared when a client signals an initial handshake.
		/// </summary>
		private byte[] clientVerifyData = EmptyBytes.hmj;

		private byte[] serverVerifyData = EmptyBytes.hmj;

		private bool checkRevocation = true;

		/// <summary>
		/// Point formats for the TLS 1.2 EC extension; one element, 0 by default.
		/// </summary>
		public static int[] ecPointFormats = new int[1];

		/// <summary>
		/// Static, so one value serves every instance in the process. The first 16 bytes are the
		/// AES ticket key and the last 16 the HMAC key, so tickets only verify within the process
		/// that issued them.
		/// </summary>
		private static byte[] ticketKey = CryptoService.GenerateRandomBytes(32);

		public TlsHandshake(bool clientMode, int validationFlags) {
			this.clientMode = clientMode;
			this.validationFlags = validationFlags;
		}

		public void SetCheckRevocation(bool value) {
			checkRevocation = value;
		}

		/// <summary>
		/// Returns clientMode as it is. SendFinished and OnFinished use it to choose which
		/// verify-data field they fill.
		/// </summary>
		public bool IsServer() {
			return clientMode;
		}

		public void SetLocalCertificate(CertificateHandle certificate) {
			localCertificate = certificate;
		}

		public void SetRequireClientAuth(bool value) {
			this.requireClientAuth = value;
		}

		public object GetSession() {
			return this.session;
		}

		/// <summary>
		/// Values that are not TlsSession are ignored, and the current session stays.
		/// </summary>
		public void SetSession(object value) {
			if (value is TlsSession) {
				this.session = (TlsSession)value;
			}
		}

		public void SetSessionStore(ServerOptions store) {
			sessionStore = store;
		}

		public void SetEnabledVersions(int versions) {
			enabledVersions = versions;
		}

		public void SetStrictPadding(bool value) {
			strictPadding = value;
		}

		public void SetKeyLogFile(string path) {
			keyLogFile = path;
		}

		public void SetTls12Groups(string groups) {
			tls12Groups = groups;
		}

		public void SetTls12SignatureAlgorithms(string algorithms) {
			tls12SignatureAlgorithms = algorithms;
		}

		public void SetTls13SignatureAlgorithms(string algorithms) {
			tls13SignatureAlgorithms = algorithms;
		}

		public void SetTls13Groups(string groups) {
			tls13Groups = groups;
		}

		public void SetKeyShareGroups(string groups) {
			keyShareGroups = groups;
		}

		public void SetTraceEnabled(bool value) {
			traceEnabled = value;
		}

		public void SetCertChainPolicy(string policy) {
			certChainPolicy = policy;
		}

		public void SetRevocationUrl(string url) {
			revocationUrl = url;
		}

		public void SetOptions(TlsOptions value) {
			options = value;
		}

		public void SetApplicationProtocols(string protocols) {
			applicationProtocols = protocols;
		}

		public string GetNegotiatedProtocol() {
			return negotiatedProtocol;
		}

		public void SetAllowWeakKeys(bool value) {
			allowWeakKeys = value;
		}

		public void SetDhKeySize(int size) {
			dhKeySize = size;
		}

		public void SetCrlPath(string path) {
			crlPath = path;
		}

		/// <summary>
		/// Each check tests a two-bit slice of enabledVersions, and either bit of the pair enables
		/// that version: 48 (bits 4-5) for SSL 3.0, 192 for TLS 1.0, 768 for TLS 1.1, 3072 for TLS
		/// 1.2 and 12288 (bits 12-13) for TLS 1.3.
		/// </summary>
		public bool SupportsSsl3() {
			return (enabledVersions & 48) != 0;
		}

		public bool SupportsTls10() {
			return (enabledVersions & 192) != 0;
		}

		public bool SupportsTls11() {
			return (enabledVersions & 768) != 0;
		}

		public bool SupportsTls12() {
			return (enabledVersions & 3072) != 0;
		}

		public bool SupportsTls13() {
			return (enabledVersions & 12288) != 0;
		}

		public void SetServerName(string name) {
			this.serverName = name;
		}

		public string GetHostNameFilter() {
			return cipherFilter;
		}

		/// <summary>
		/// Null or empty becomes "*". Any value is stored upper-cased with the invariant culture,
		/// so "aes" is kept as "AES".
		/// </summary>
		public void SetHostNameFilter(string filter) {
			if (filter == null || filter.Length == 0) {
				filter = "*";
			}
			cipherFilter = filter.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}

		public void SetAllowSessionResume(bool value) {
			allowSessionResume = value;
		}

		public bool IsResumed() {
			return resumed;
		}

		public void SetResumed(bool value) {
			resumed = value;
		}

		public void SetRenegotiationEnabled(bool value) {
			this.renegotiationEnabled = value;
		}

		public bool IsRenegotiationEnabled() {
			return this.renegotiationEnabled;
		}

		public void SetExtraExtensions(byte[] extensions) {
			extraExtensions = extensions;
		}

		/// <summary>
		/// True in every state but 10 and 20, including state 0 before StartHandshake. Writers
		/// therefore wait until a handshake completes or the connection closes.
		/// </summary>
		public bool IsHandshaking() {
			return state != 10 && !(state == 20);
		}

		public object GetUnusedState() {
			return null;
		}

		public System.Collections.Hashtable GetConnectionInfo() {
			return connectionInfo;
		}

		/// <summary>
		/// Needs activeContext; before the first context switch it is null and this throws.
		/// </summary>
		public CipherState GetActiveCipher() {
			return activeContext.PrimaryCipher.dnq;
		}

		public byte[] GetClientHandshakeSecret() {
			return clientHandshakeSecret;
		}

		public byte[] GetServerHandshakeSecret() {
			return serverHandshakeSecret;
		}

		public byte[] GetClientTrafficSecret() {
			return clientTrafficSecret;
		}

		public byte[] GetServerTrafficSecret() {
			return serverTrafficSecret;
		}

		public void SetUsesChangeCipherSpec(bool value) {
			rawHandshake = value;
		}

		public byte[] GetSessionTicket() {
			return sessionTicket;
		}

		public void SetSessionTicket(byte[] ticket) {
			sessionTicket = ticket;
		}

		/// <summary>
		/// Resets per-handshake fields before starting. A client sends its hello right away, while
		/// a server only moves to state 2 and waits for ClientHello. Any failure is reported
		/// through HandleError and then thrown as EdiException.
		/// </summary>
		public void StartHandshake(IConnection2 target) {
			connection = target;
			try {
				activeContext = pendingContext = null;
				negotiatedProtocol = "";
				extendedMasterSecret = false;
				renegotiating = false;
				remoteSignatureScheme = localSignatureScheme = "";
				if (clientMode) {
					secureRenegotiation = this.renegotiationEnabled;
					SendInitialHello();
				} else {
					secureRenegotiation = false;
					state = 2;
				}
			} catch (System.Exception ex) {
				this.HandleError(ex);
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// The first call sends close_notify (ignoring send errors) and marks state 20 but keeps
		/// the connection. Only a second call, made once state is already 20, drops the connection
		/// reference.
		/// </summary>
		public void Close2() {
			if (state != 20) {
				try {
					SendCloseNotify();
				} catch (System.Exception) {
				}
				state = 20;
				return;
			}
			connection = null;
		}

		public bool HasPendingData() {
			return pendingAppData != null;
		}

		/// <summary>
		/// Requires pendingAppData to be non-null (see HasPendingData). Example: 10 bytes pending
		/// and room for 4 in the buffer copies 4 and keeps the remaining 6 for the next call.
		/// </summary>
		public int DrainPendingData(byte[] buffer, int offset, int count) {
			// The count is clamped first to the space left in the buffer, then to the pending
			// length.
			count = System.Math.Min(buffer.Length - offset, count);
			count = System.Math.Min(pendingAppData.Length, count);
			ArrayUtil.C(pendingAppData, 0, buffer, offset, count);
			if (count < pendingAppData.Length) {
				pendingAppData = StringUtil2.a(pendingAppData, count, pendingAppData.Length - count);
			} else {
				pendingAppData = null;
			}
			return count;
		}

		/// <summary>
		/// Joins leftover bytes and new bytes into a fresh buffer, lets ProcessRecords consume
		/// whole records and keep any tail, and reports failures through HandleError before
		/// throwing them as EdiException.
		/// </summary>
		public void ProcessIncomingData(byte[] data, int offset, int count) {
			// A zero-length call returns before anything else, so pendingInput is untouched.
			if (count == 0) {
				return;
			}
			System.Exception failure = null;
			PacketBuffer3 buffer = null;
			lock (readLock) {
				int pendingLength = pendingInput != null ? pendingInput.Length : 0;
				buffer = new PacketBuffer3(pendingLength + count);
				if (pendingLength > 0) {
					buffer.WriteBytes(pendingInput);
				}
				buffer.WriteRange(data, offset, count);
			}
			try {
				this.ProcessRecords(buffer);
			} catch (System.Exception ex) {
				failure = ex;
			}
			if (failure != null) {
				this.HandleError(failure);
				if (failure is EdiException) {
					throw (EdiException)failure;
				}
				throw new EdiException(failure);
			}
			// A close_notify processed in this batch leaves state at 20; the connection is then
			// told through uL(true).
			if (state == 20 && connection != null) {
				connection.uL(true);
			}
		}

		/// <summary>
		/// Sends application data under writeLock. Once state is 20 the bytes go straight to
		/// connection.XO without the record layer; otherwise it waits for the handshake and then
		/// encrypts.
		/// </summary>
		public void WriteApplicationData(byte[] data, int offset, int count, int mode) {
			lock (writeLock) {
				if (state == 20 && connection != null) {
					connection.XO(data, offset, count, mode, count);
					return;
				}
				while (IsHandshaking() && !renegotiating) {
					WaitForHandshake();
				}
				try {
					this.SendApplicationData(data, offset, count, mode);
				} catch (System.Exception ex) {
					this.HandleError(ex);
					if (ex is EdiException) {
						throw;
					}
					throw new EdiException(ex);
				}
			}
		}

		/// <summary>
		/// The listener may implement either interface or both; each matching one is stored.
		/// </summary>
		public void SetListener(object listener) {
			if (listener is ICallbackSink) {
				callbacks = (ICallbackSink)listener;
			}
			if (listener is IServerEvents) {
				serverEvents = (IServerEvents)listener;
			}
		}

		/// <summary>
		/// Uses CryptoFactory.Lf when either context is TLS 1.0 or 1.1 (TLS 1.0 or later, but
		/// neither SSL 3.0 nor TLS 1.2), and CryptoFactory.i in every other case.
		/// </summary>
		private System.Security.Cryptography.HashAlgorithm CreateHash(string name) {
			bool legacy = activeContext != null && activeContext.IsTls10OrLater() && !activeContext.IsSsl30() && !activeContext.IsTls12();
			if (!legacy) {
				legacy = pendingContext != null && pendingContext.IsTls10OrLater() && !pendingContext.IsSsl30() && !pendingContext.IsTls12();
			}
			if (legacy) {
				return CryptoFactory.Lf(name);
			}
			return CryptoFactory.i(name);
		}

		/// <summary>
		/// Warnings reach the connection as an EdiException. The callback sink hears of them only
		/// when it is also an EmptyBytes instance.
		/// </summary>
		private void ReportWarning(int code, string message) {
			if (connection != null) {
				connection.uc(new EdiException(code, message));
			}
			if (callbacks != null) {
				EmptyBytes listener = callbacks as EmptyBytes;
				if (listener != null) {
					listener.yv(code, message);
				}
			}
		}

		/// <summary>
		/// Turns any exception into an EdiException, tells the connection and a listener that is an
		/// EmptyBytes instance, and, unless the handshake already completed (state 10), ends the
		/// handshake with this error so that waiters are released.
		/// </summary>
		private void HandleError(System.Exception ex) {
			EdiException error;
			if (ex is EdiException) {
				error = (EdiException)ex;
			} else {
				error = new EdiException(ex);
			}
			if (connection != null) {
				connection.uc(error);
			}
			if (callbacks != null) {
				EmptyBytes listener = callbacks as EmptyBytes;
				if (listener != null) {
					listener.yv(error.n(), ex.Message);
				}
			}
			if (state != 10) {
				this.CompleteHandshake(error);
			}
		}

		private void Log(string message) {
			if (callbacks != null) {
				callbacks.Qd(message);
			}
		}

		/// <summary>
		/// The listener decides whether the server chain is accepted. accept starts as true only
		/// when status equals TlsHelper.ZeroCounter, and a non-zero status is put in brackets in
		/// front of the message. The key exchange name is recorded first, from the TLS 1.3 group or
		/// from the pending suite.
		/// </summary>
		private bool ValidateServerCertificate(byte[] chain, CertificateHandle certificate, uint status, string message) {
			if (callbacks != null) {
				string keyExchange = isTls13 ? TlsHelper.GroupNameFromId(activeContext.KeyBitsProvider.Y()) : pendingContext.PrimaryCipher.dnq.n();
				DictionaryUtil.h(connectionInfo, "SSLNegotiatedKeyExchange", keyExchange);
				bool[] accept = new bool[]{status == TlsHelper.ZeroCounter};
				if (status != TlsHelper.ZeroCounter) {
					message = "[" + StringUtil2.xs((int)status) + "] " + message;
				}
				callbacks.v(chain, certificate.GetIssuerName(), certificate.GetSubjectName(), message, accept);
				return accept[0];
			}
			return status == TlsHelper.ZeroCounter;
		}

		/// <summary>
		/// lastError is recorded only when the callback sink is a ChannelBase. The connection is
		/// told in every case through Lu().
		/// </summary>
		private void CompleteHandshake(EdiException error) {
			if (callbacks != null && callbacks is ChannelBase) {
				ChannelBase channel = (ChannelBase)callbacks;
				lastError = error;
				channel.ve(error);
			}
			if (connection != null) {
				connection.Lu();
			}
		}

		/// <summary>
		/// Lets server event handlers see the offered suites and schemes and change the certificate
		/// store, password or subject through the one-element arrays.
		/// </summary>
		private void RaiseConnectionRequest(string cipherSuites, string signatureSchemes, int[] storeType, string[] store, string[] password, string[] subject) {
			if (serverEvents != null) {
				serverEvents.Q("", cipherSuites, signatureSchemes, storeType, store, password, subject);
			}
		}

		/// <summary>
		/// Server-side counterpart of ValidateServerCertificate; the serverEvents handler decides
		/// through accept[0].
		/// </summary>
		private bool ValidateClientCertificate(byte[] chain, CertificateHandle certificate, uint status, string message) {
			if (serverEvents != null) {
				bool[] accept = new bool[]{status == TlsHelper.ZeroCounter};
				if (status != TlsHelper.ZeroCounter) {
					message = "[" + StringUtil2.xs((int)status) + "] " + message;
				}
				serverEvents.e("", chain, certificate.GetIssuerName(), certificate.GetSubjectName(), message, accept);
				return accept[0];
			}
			return status == TlsHelper.ZeroCounter;
		}

		/// <summary>
		/// Calls connection.LW() only when a callback sink is set.
		/// </summary>
		private void WaitForHandshake() {
			if (callbacks != null) {
				connection.LW();
			}
		}

		private void BeginBatch() {
			outputBatch = new PacketBuffer3(16384);
		}

		/// <summary>
		/// The field is cleared before Transmit so that the batch is written to the connection
		/// instead of being appended to itself.
		/// </summary>
		private void FlushBatch() {
			PacketBuffer3 batch = outputBatch;
			outputBatch = null;
			this.Transmit(batch);
		}

		/// <summary>
		/// Splits data into records of at most 16384 bytes. Example: 40000 bytes go out as 16384,
		/// 16384 and 7232, and the handshake wait is checked before each one.
		/// </summary>
		private void SendApplicationData(byte[] data, int offset, int count, int mode) {
			int remaining = count;
			while (remaining > 0) {
				int chunk = System.Math.Min(16384, remaining);
				while (IsHandshaking() && !renegotiating) {
					WaitForHandshake();
				}
				WriteRecord(23, activeContext.ProtocolVersion, data, offset, chunk);
				// Mode 2 hands a copy of each sent chunk to connection.uW, and mode 3 passes null
				// after each chunk.
				if (mode == 2 && connection != null) {
					byte[] sent = StringUtil2.a(data, offset, chunk);
					connection.uW(sent);
				} else if (mode == 3 && connection != null) {
					connection.uW(null);
				}
				offset += chunk;
				remaining -= chunk;
			}
		}

		/// <summary>
		/// In raw mode the message goes to Transmit with no header or encryption and is traced when
		/// tracing is on. Otherwise it becomes a record through WriteRecord.
		/// </summary>
		private void SendRecord(byte type, short version, PacketBuffer3 message) {
			if (rawHandshake) {
				this.Transmit(message);
				if (traceEnabled) {
					LogRecord(message, null, true);
					return;
				}
			} else {
				WriteRecord(type, version, message.GetBuffer(), 0, message.GetDataLength());
			}
		}

		/// <summary>
		/// Builds a plaintext record (type, version, 16-bit length, body). When a write cipher is
		/// active, the record is rewound and EncryptAndSend reads its header back and sends the
		/// protected form instead.
		/// </summary>
		private void WriteRecord(byte type, short version, byte[] data, int offset, int count) {
			// TLS 1.3 records always carry legacy version 771 in the header, whatever version the
			// caller passes.
			if (isTls13) {
				version = 771;
			}
			PacketBuffer3 record = CreateRecordHeader(type, version);
			record.WriteUInt16(count);
			record.WriteRange(data, offset, count);
			if (activeContext != null && activeContext.HasSecondaryCipher()) {
				record.Rewind();
				EncryptAndSend(record);
				return;
			}
			this.Transmit(record);
			if (traceEnabled) {
				LogRecord(record, null, true);
			}
		}

		/// <summary>
		/// Fixes the length, appends the message to the transcript, then sends it. Callers that
		/// hash the transcript for a Finished or CertificateVerify must do so before calling this.
		/// </summary>
		private void SendHandshakeMessage(PacketBuffer3 message) {
			this.FixHandshakeLength(message);
			handshakeMessages.WriteBytes(message.GetBuffer());
			this.SendRecord(22, pendingContext.ProtocolVersion, message);
		}

		/// <summary>
		/// The handshake header is one type byte plus a 24-bit length that excludes those 4 bytes.
		/// Example: a 42-byte message gets 38 written at offset 1.
		/// </summary>
		private void FixHandshakeLength(PacketBuffer3 message) {
			int length = message.GetDataLength() - 4;
			message.SetInt24(1, length);
		}

		/// <summary>
		/// Sends a fatal (level 2) alert with the given description and throws, so code after a
		/// call never runs.
		/// </summary>
		private void FailWithAlert(int alert, string message) {
			SendAlert(2, alert);
			throw new EdiException(message);
		}

		/// <summary>
		/// Protects one plaintext record built by WriteRecord and sends it, using SecondaryCipher
		/// (the write side) of activeContext.
		/// </summary>
		private void EncryptAndSend(PacketBuffer3 record) {
			byte type = record.ReadByte();
			byte innerType = type;
			short version = record.ReadInt16();
			// TLS 1.3 hides the real type: the outer type becomes 23 and the original type, kept
			// in innerType, is appended as the last plaintext byte.
			if (isTls13) {
				type = 23;
			}
			int length = record.ReadInt16();
			PacketBuffer3 plain = new PacketBuffer3();
			int blockSize = activeContext.SecondaryCipher.dnq.M();
			byte[] content = record.ReadBytes(length);
			PacketBuffer3 output;
			if (isTls13) {
				LogBytes("AEAD plainText", content);
				byte[] padded = new byte[content.Length + 1];
				ArrayUtil.C(content, 0, padded, 0, content.Length);
				padded[content.Length] = innerType;
				content = padded;
				LogBytes("AEAD plainTextWithPadding", padded);
			}
			output = CreateRecordHeader(type, version);
			// Branch logged as AEAD: the nonce and additional data are built per version, the tag
			// comes out of the cipher, and no MAC or padding is added.
			if (activeContext.SecondaryCipher.dnq.HT()) {
				PacketBuffer3 nonce = new PacketBuffer3();
				PacketBuffer3 additionalData = new PacketBuffer3();
				long sequence = activeContext.SecondaryCipher.g();
				byte[] encrypted;
				// TLS 1.3 nonce is the write IV mixed with the sequence number (ComputeNonce). The
				// additional data is the outer header with the final length, plaintext plus tag
				// size HV().
				if (isTls13) {
					byte[] iv = activeContext.SecondaryCipher.S();
					nonce.WriteBytes(this.ComputeNonce(iv, sequence));
					additionalData.WriteByte(type);
					additionalData.WriteInt16(version);
					additionalData.WriteUInt16(content.Length + activeContext.SecondaryCipher.dnq.HV());
				} else {
					nonce.WriteBytes(activeContext.SecondaryCipher.S());
					nonce.WriteInt64(sequence);
					additionalData.WriteInt64(sequence);
					additionalData.WriteByte(type);
					additionalData.WriteInt16(version);
					additionalData.WriteUInt16(length);
				}
				activeContext.SecondaryCipher.dnq.n(nonce.ToArray(), additionalData.ToArray(), (byte[])null);
				if (debugEnabled) {
					LogBytes("AEAD encrypt Nonce", nonce.ToArray());
					LogBytes("AEAD encrypt additional_data", additionalData.ToArray());
					LogBytes("AEAD encrypt Key", activeContext.SecondaryCipher.dnq.p());
				}
				encrypted = activeContext.SecondaryCipher.dnq.n(content);
				LogBytes("AEAD encrypted data+tag", encrypted);
				if (isTls13) {
					output.WriteUInt16(encrypted.Length);
					output.WriteBytes(encrypted);
				} else {
					// The 8-byte explicit nonce (the sequence) goes in front of the ciphertext, so
					// the record length is 8 plus the ciphertext length.
					output.WriteUInt16(8 + encrypted.Length);
					output.WriteInt64(sequence);
					output.WriteBytes(encrypted);
				}
				this.Transmit(output);
			} else {
				long sequence;
				byte[] plainBytes, encrypted;
				// From TLS 1.1 on, and when HU() is false, an explicit IV block of blockSize bytes
				// from CryptoFactory.LV starts the plaintext.
				if (!activeContext.SecondaryCipher.dnq.HU() && activeContext.IsTls11OrLater()) {
					byte[] explicitIv = CryptoFactory.LV(blockSize);
					plain.WriteBytes(explicitIv);
				}
				plain.WriteBytes(content);
				sequence = activeContext.SecondaryCipher.g();
				// The MAC covers only the content, not the explicit IV, and uses the outer record
				// type and the current write sequence.
				AppendMac(content, plain, sequence, type);
				if (!activeContext.SecondaryCipher.dnq.HU()) {
					int size = plain.GetDataLength();
					// Padding makes size plus padding plus the length byte a multiple of the block
					// size. Example: block 16, size 37 gives (38 % 16) = 6, padding 10, so 11
					// bytes of value 10 are added, 48 in all. Size 47 gives padding 16, which is
					// cut to 0, so only the length byte is added.
					int padding = blockSize - (size + 1) % blockSize;
					if (padding == blockSize) {
						padding = 0;
					}
					for (int i = 0; i < padding; i++) {
						plain.WriteInt8(padding);
					}
					plain.WriteInt8(padding);
				}
				plainBytes = plain.ToArray();
				LogBytes("Plain", plainBytes);
				encrypted = activeContext.SecondaryCipher.dnq.n(plainBytes);
				LogBytes("Encrypted", encrypted);
				output.WriteUInt16(encrypted.Length);
				output.WriteBytes(encrypted);
				this.Transmit(output);
			}
			if (traceEnabled) {
				LogRecord(record, output, true);
			}
		}

		/// <summary>
		/// With no batch open, the bytes go to the connection. With neither a batch nor a
		/// connection, they are not written anywhere.
		/// </summary>
		private void Transmit(PacketBuffer3 message) {
			byte[] data = message.GetBuffer();
			int length = message.GetDataLength();
			if (outputBatch == null) {
				if (connection != null) {
					connection.XO(data, 0, length, 1, length);
					return;
				}
			} else {
				outputBatch.WriteRange(data, 0, length);
			}
		}

		/// <summary>
		/// Writes only type and version; the caller adds the 16-bit length.
		/// </summary>
		private PacketBuffer3 CreateRecordHeader(byte type, short version) {
			PacketBuffer3 record = new PacketBuffer3();
			record.WriteByte(type);
			record.WriteInt16(version);
			return record;
		}

		/// <summary>
		/// The 24-bit length starts at zero and is filled in later by FixHandshakeLength.
		/// </summary>
		private PacketBuffer3 CreateHandshakeHeader(byte type) {
			PacketBuffer3 message = new PacketBuffer3();
			message.WriteByte(type);
			message.WriteUInt24(0);
			return message;
		}

		/// <summary>
		/// Reads a length-prefixed list of fixed-size integers and returns the bytes consumed,
		/// including the prefix, so callers compare the result with the field length. Example: 00
		/// 04 00 17 00 18 read with sizes (2, 2) adds 23 and 24 and returns 6. If the total is not
		/// a multiple of intSize, the loop reads past it and the result no longer matches.
		/// </summary>
		private static int ReadIntList(PacketBuffer3 buffer, int sizeBytes, int intSize, ObjectList3 values) {
			int read = 0;
			int total = 0;
			switch (sizeBytes) {
			case 1:
				total = buffer.ReadByte();
				break;
			case 2:
				total = buffer.ReadInt16();
				break;
			case 3:
				total = buffer.ReadInt24();
				break;
			case 4:
				total = buffer.ReadInt32();
				break;
			default:
				throw new EdiException("Invalid sizeBytes=" + sizeBytes);
			}
			while (read < total) {
				int value;
				switch (intSize) {
				case 1:
					value = buffer.ReadByte();
					break;
				case 2:
					value = buffer.ReadInt16();
					break;
				case 3:
					value = buffer.ReadInt24();
					break;
				case 4:
					value = buffer.ReadInt32();
					break;
				default:
					throw new EdiException("Invalid intSize=" + intSize);
				}
				values.Add(value);
				read += intSize;
			}
			return read + sizeBytes;
		}

		/// <summary>
		/// Reads a length-prefixed list of (type, length, data) entries into two parallel lists and
		/// returns the bytes consumed, including the prefix. A typeSize of 0 means entries have no
		/// type field. Example: 00 06 00 2B 00 02 03 04 read with sizes (2, 2, 2) adds type 43 with
		/// data 03 04 and returns 8.
		/// </summary>
		private static int ReadExtensionList(PacketBuffer3 buffer, int sizeBytes, int typeSize, int itemLenSize, ObjectList3 types, ObjectList3 items) {
			int read = 0;
			int total = 0;
			switch (sizeBytes) {
			case 1:
				total = buffer.ReadByte();
				break;
			case 2:
				total = buffer.ReadInt16();
				break;
			case 3:
				total = buffer.ReadInt24();
				break;
			case 4:
				total = buffer.ReadInt32();
				break;
			default:
				throw new EdiException("Invalid sizeBytes=" + sizeBytes);
			}
			read += sizeBytes;
			while (read < total + sizeBytes) {
				int type = 0;
				switch (typeSize) {
				case 1:
					type = buffer.ReadByte();
					types.Add(type);
					break;
				case 2:
					type = buffer.ReadInt16();
					types.Add(type);
					break;
				case 3:
					type = buffer.ReadInt24();
					types.Add(type);
					break;
				case 4:
					type = buffer.ReadInt32();
					types.Add(type);
					break;
				default:
					throw new EdiException("Invalid typeSize=" + typeSize);
				case 0:
					break;
				}
				read += typeSize;
				int itemLength = 0;
				switch (itemLenSize) {
				case 1:
					itemLength = buffer.ReadByte();
					break;
				case 2:
					itemLength = buffer.ReadInt16();
					break;
				case 3:
					itemLength = buffer.ReadInt24();
					break;
				case 4:
					itemLength = buffer.ReadInt32();
					break;
				default:
					throw new EdiException("Invalid itemLenSize=" + itemLenSize);
				}
				read += itemLenSize;
				byte[] item = buffer.ReadBytes(itemLength);
				read += itemLength;
				items.Add(item);
			}
			return read;
		}

		/// <summary>
		/// Parses TLS 1.3 EncryptedExtensions on the client. server_name is skipped,
		/// supported_groups is only length-checked, ALPN fills negotiatedProtocol, extension 57
		/// becomes the session ticket, and every other type ends the handshake with alert 47. The
		/// return value includes the 2-byte list length so the caller can compare it with the
		/// message length.
		/// </summary>
		private int ParseEncryptedExtensions(PacketBuffer3 buffer) {
			int total = buffer.ReadInt16();
			int read = 0;
			while (read < total) {
				int extensionType = buffer.ReadInt16() & 65535;
				int extensionLength = buffer.ReadInt16();
				read += 4 + extensionLength;
				switch (extensionType) {
				case 0:
					buffer.Advance(extensionLength);
					break;
				case 1:
					buffer.Advance(extensionLength);
					FailWithAlert(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
					break;
				case 10: {
						ObjectList3 groups = new ObjectList3();
						if (ReadIntList(buffer, 2, 2, groups) != extensionLength) {
							FailWithAlert(50, "Invalid EXT_SUPPORTED_GROUPS size.");
						}
						break;
					}
				case 14:
					buffer.Advance(extensionLength);
					FailWithAlert(47, "Unsupported extension: EXT_USE_SRTP");
					break;
				case 15:
					buffer.Advance(extensionLength);
					FailWithAlert(47, "Unsupported extension: EXT_HEARTBEAT");
					break;
				case 16: {
						// The ALPN list length is skipped and position starts at 2 to count it.
						// Each name has a one-byte length, and several names are joined with
						// commas.
						buffer.ReadInt16();
						int position = 2;
						negotiatedProtocol = "";
						while (position < extensionLength) {
							int nameLength = buffer.ReadByte() & 255;
							if (nameLength > 0 && negotiatedProtocol.Length > 0) {
								negotiatedProtocol += ",";
							}
							if (nameLength > 0) {
								negotiatedProtocol += StringUtil2.xR(buffer.ReadBytes(nameLength));
							}
							position += nameLength + 1;
						}
						break;
					}
				case 19:
					buffer.Advance(extensionLength);
					FailWithAlert(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
					break;
				case 42:
					buffer.Advance(extensionLength);
					FailWithAlert(47, "Unsupported extension: EXT_EARLY_DATA");
					break;
				case 57:
					sessionTicket = buffer.ReadBytes(extensionLength);
					break;
				default:
					buffer.Advance(extensionLength);
					FailWithAlert(47, "Unsupported extension: " + extensionType);
					break;
				}
			}
			// With a PSK the server sends no Certificate, so Finished is expected next (8).
			// Otherwise Certificate or CertificateRequest is expected (31).
			state = pskAccepted ? 8 : 31;
			return read + 2;
		}

		/// <summary>
		/// Stores a received ticket in session and returns the bytes consumed, which the caller
		/// compares with the header length. session must already exist: FinishHandshake creates it
		/// for TLS 1.3, and SendChangeCipherSpec does so on a client for older versions.
		/// </summary>
		private int ParseNewSessionTicket(PacketBuffer3 buffer, bool tls13) {
			int start = buffer.GetPosition();
			if (tls13) {
				// TLS 1.3 layout: 4-byte lifetime, 4-byte age add, nonce with a one-byte length,
				// ticket with a two-byte length, then extensions, which are read and dropped.
				long lifetime = buffer.ReadInteger(4);
				long ageAdd = buffer.ReadInteger(4);
				byte[] nonce = buffer.ReadBytes(buffer.ReadByte());
				byte[] ticket = buffer.ReadBytes(buffer.ReadInt16());
				ObjectList3 types = new ObjectList3();
				ObjectList3 items = new ObjectList3();
				ReadExtensionList(buffer, 2, 2, 2, types, items);
				this.session.a(activeContext.SessionId, activeContext.ServerVerifyData, ticket, lifetime, ageAdd, nonce, this.serverName, activeContext.PrimaryCipher.dnq.Hz());
			} else {
				// Older layout: lifetime and ticket only. When the server sent no session ID, one
				// from GenerateSessionId is used as the session's key.
				long lifetime = buffer.ReadInteger(4);
				byte[] ticket = buffer.ReadBytes(buffer.ReadInt16());
				byte[] sessionId = pendingContext.SessionId == null || pendingContext.SessionId.Length == 0 ? this.GenerateSessionId() : pendingContext.SessionId;
				this.session.f(sessionId, pendingContext.ServerRandom, ticket, lifetime, this.serverName);
			}
			return buffer.GetPosition() - start;
		}

		/// <summary>
		/// Issues one TLS 1.3 ticket from a server after the handshake. It goes through SendRecord,
		/// not SendHandshakeMessage, because FinishHandshake has already cleared the transcript.
		/// </summary>
		private void SendNewSessionTicket(bool send) {
			if (send) {
				PacketBuffer3 message = CreateHandshakeHeader(4);
				// The ticket seals the suite, the resumption secret that FinishHandshake put in
				// activeContext.ServerVerifyData, and StringUtil2.Y() as the issue value.
				// ValidatePreSharedKey later accepts it while StringUtil2.Y() minus that value is
				// at most 604800.
				byte[] ticket = EncryptTicket(activeContext.PrimaryCipher.dnq.Hz(), activeContext.ServerVerifyData, StringUtil2.Y());
				// Lifetime of 604800 seconds (seven days), a 4-byte age add from
				// GenerateRandomBytes, an empty nonce, the ticket, and an empty extension list.
				message.WriteInt32(604800);
				message.WriteBytes(CryptoService.GenerateRandomBytes(4));
				message.WriteInt8(0);
				message.WriteUInt16(ticket.Length);
				message.WriteBytes(ticket);
				message.WriteUInt16(0);
				this.FixHandshakeLength(message);
				this.SendRecord(22, pendingContext.ProtocolVersion, message);
				this.Log("NewSessionTicket message sent");
			}
		}

		/// <summary>
		/// Handles one complete record. It decrypts when a read cipher is active, joins a pending
		/// partial handshake message, and routes by content type.
		/// </summary>
		private void ProcessRecord(PacketBuffer3 record) {
			PacketBuffer3 packet = record;
			PacketBuffer3 encrypted = new PacketBuffer3();
			// After close the bytes are not parsed at all; they go to the connection as they are.
			if (state == 20) {
				DeliverToConnection(packet.GetBuffer(), 0, packet.GetDataLength());
				return;
			}
			byte type = packet.GetByte(0);
			if (activeContext != null && activeContext.HasPrimaryCipher()) {
				// In TLS 1.3 only type-23 records are protected, so other records such as
				// ChangeCipherSpec are read as plaintext even when keys are active.
				if (!isTls13 || type == 23) {
					if (traceEnabled) {
						encrypted.WriteBytes(record.ToArray());
					}
					packet = this.DecryptRecord(packet);
				}
			}
			if (activeContext == null && pendingContext == null) {
				// Called only for its check: it throws when no protocol version is enabled.
				GetHighestVersion();
			}
			int length = 0;
			if (partialHandshake != null) {
				// GetTail(5) drops this record's 5-byte header, so the joined buffer starts at the
				// saved message header and is treated as handshake data of its full length.
				byte[] combined = TlsHelper.ConcatBytes(partialHandshake, packet.GetTail(5));
				packet = new PacketBuffer3(combined);
				type = 22;
				length = combined.Length;
				partialHandshake = null;
			} else {
				type = packet.ReadByte();
				packet.ReadInt16();
				length = packet.ReadInt16();
			}
			if (traceEnabled) {
				LogRecord(packet, encrypted.GetDataLength() > 0 ? encrypted : null, false);
			}
			switch (type) {
			case 22:
				ProcessHandshakeRecord(packet, length);
				return;
			case 21:
				this.ProcessAlert(packet);
				return;
			case 20:
				// A server that gets ChangeCipherSpec before the master secret exists (kept in
				// ServerRandom) rejects it as unexpected.
				if (!clientMode && pendingContext.ServerRandom == null) {
					UnexpectedMessage("ChangeCipherSpec");
				}
				SwitchReadContext();
				return;
			case 23:
				DeliverApplicationData(packet, length);
				return;
			default:
				// In state 2 a server still waits for its first hello, so a byte that is no record
				// type is read as an SSL 2.0 header.
				if (state == 2) {
					this.ProcessSsl2Record(record);
					return;
				}
				throw new EdiException(278, "SSL data packet with unknown Content Type");
			}
		}

		/// <summary>
		/// Reads an SSL 2.0 record: the top bit of the 2-byte length is masked off, and only
		/// message type 1 (client hello) is accepted. The transcript restarts with the bytes after
		/// the length field.
		/// </summary>
		private void ProcessSsl2Record(PacketBuffer3 record) {
			record.Rewind();
			int length = record.ReadInt16() & 32767;
			byte type = record.ReadByte();
			if (type == 1) {
				handshakeMessages = new PacketBuffer3();
				AppendHandshakeData(type, record, 2, length);
				this.OnSsl2ClientHello(record);
				return;
			}
			throw new EdiException(278, "SSL 2.0 not supported");
		}

		/// <summary>
		/// Type 0 (HelloRequest) is never added to the transcript.
		/// </summary>
		private void AppendHandshakeData(byte type, PacketBuffer3 message, int offset, int length) {
			if (type == 0) {
				return;
			}
			handshakeMessages.WriteRange(message.GetBuffer(), offset, length);
		}

		/// <summary>
		/// XORs the 64-bit sequence number, big-endian, into the last 8 bytes of the array returned
		/// by StringUtil2.n(iv). Example: sequence 0x0102 XORs 0x02 into the last byte and 0x01
		/// into the one before it.
		/// </summary>
		internal byte[] ComputeNonce(byte[] iv, long sequence) {
			byte[] nonce = StringUtil2.n(iv);
			for (int i = 0; i < 8; i++) {
				nonce[nonce.Length - i - 1] ^= (byte)(sequence >> i * 8 & 255L);
			}
			return nonce;
		}

		/// <summary>
		/// Reverses EncryptAndSend with PrimaryCipher (the read side) and returns a rewound record
		/// with a plaintext header and body. Any tag, padding or MAC failure sends fatal alert 20
		/// and throws.
		/// </summary>
		private PacketBuffer3 DecryptRecord(PacketBuffer3 record) {
			PacketBuffer3 result = new PacketBuffer3();
			byte type = record.ReadByte();
			short version = record.ReadInt16();
			int length = record.ReadInt16();
			if (activeContext.PrimaryCipher.dnq.HT()) {
				PacketBuffer3 nonce = new PacketBuffer3();
				PacketBuffer3 additionalData = new PacketBuffer3();
				byte[] cipherText = EmptyBytes.hmj;
				byte[] tag = EmptyBytes.hmj;
				if (isTls13) {
					// A TLS 1.3 record must be longer than the tag, since at least the inner type
					// byte is inside.
					if (length <= activeContext.PrimaryCipher.dnq.HV()) {
						SendAlert(2, 50);
						throw new EdiException(286, "AEAD encrypted packet is too short.");
					}
					byte[] iv = activeContext.PrimaryCipher.S();
					long sequence = activeContext.PrimaryCipher.g();
					nonce.WriteBytes(this.ComputeNonce(iv, sequence));
					// Everything but the last HV() bytes is ciphertext, and the additional data is
					// the outer header exactly as received.
					cipherText = record.ReadBytes(record.GetRemaining() - activeContext.PrimaryCipher.dnq.HV());
					tag = record.ReadBytes(activeContext.PrimaryCipher.dnq.HV());
					additionalData.WriteByte(type);
					additionalData.WriteInt16(version);
					additionalData.WriteUInt16(length);
				} else {
					// Earlier versions need room for the 8-byte explicit nonce and the tag. The
					// additional data uses the plaintext length, which is the record length minus
					// both.
					if (length < 8 + activeContext.PrimaryCipher.dnq.HV()) {
						SendAlert(2, 50);
						throw new EdiException(286, "AEAD encrypted packet is too short.");
					}
					long sequence = activeContext.PrimaryCipher.g();
					byte[] explicitNonce = record.ReadBytes(8);
					int cipherLength = length - 8 - activeContext.PrimaryCipher.dnq.HV();
					nonce.WriteBytes(activeContext.PrimaryCipher.dnq.z());
					nonce.WriteBytes(explicitNonce);
					additionalData.WriteInt64(sequence);
					additionalData.WriteByte(type);
					additionalData.WriteInt16(version);
					additionalData.WriteUInt16(cipherLength);
					cipherText = record.ReadBytes(cipherLength);
					tag = record.ReadBytes(activeContext.PrimaryCipher.dnq.HV());
				}
				try {
					activeContext.PrimaryCipher.dnq.n(nonce.ToArray(), additionalData.ToArray(), tag);
					if (debugEnabled) {
						LogBytes("AEAD decrypt Nonce", nonce.ToArray());
						LogBytes("AEAD decrypt additional_data", additionalData.ToArray());
						LogBytes("AEAD decrypt tag", tag);
						LogBytes("AEAD encrypt Key", activeContext.PrimaryCipher.dnq.p());
						LogBytes("AEAD encrypted data", cipherText);
					}
					byte[] plainText = activeContext.PrimaryCipher.dnq.l(cipherText);
					LogBytes("PlainText from Decrypted", plainText);
					// Trailing zero bytes are padding, and the last non-zero byte is the real
					// content type. Example: 'h' 'i' 0x17 00 00 gives type 0x17 and content "hi".
					// If every byte is zero, the index becomes -1 and the catch below turns the
					// failure into alert 20.
					if (isTls13) {
						int zeroPadding = 0;
						byte realContentType;
						for (int i = plainText.Length - 1; i >= 0; i--) {
							if (plainText[i] != 0) {
								break;
							}
							zeroPadding++;
						}
						realContentType = plainText[plainText.Length - zeroPadding - 1];
						if (debugEnabled) {
							this.LogDebug("Data realContentType:" + realContentType);
						}
						plainText = StringUtil2.a(plainText, 0, plainText.Length - zeroPadding - 1);
						result.WriteByte(realContentType);
					} else {
						result.WriteByte(type);
					}
					result.WriteInt16(version);
					LogBytes("AEAD decrypted plaintext", plainText);
					result.WriteUInt16(plainText.Length);
					result.WriteBytes(plainText);
				} catch (System.Exception ex) {
					if (debugEnabled) {
						this.LogDebug("AEAD decrypt failed. (" + EdiException.J(ex) + ")");
					}
					SendAlert(2, 20);
					throw new EdiException(286, "AEAD decrypt failed.");
				}
			} else {
				result.WriteByte(type);
				result.WriteInt16(version);
				byte[] encryptedData = record.ReadBytes(length);
				LogBytes("Encrypted data", encryptedData);
				byte[] decrypted = activeContext.PrimaryCipher.dnq.l(encryptedData);
				LogBytes("Decrypted data", decrypted);
				int decryptedLength = decrypted.Length;
				int padding = 0;
				int start = 0;
				// Block branch: the last byte is the padding length and must be smaller than the
				// decrypted data. From TLS 1.1 on, the first block is the explicit IV and is
				// skipped.
				if (!activeContext.PrimaryCipher.dnq.HU()) {
					padding = decrypted[decryptedLength - 1] & 255;
					if (padding >= decryptedLength) {
						SendAlert(2, 20);
						throw new EdiException(286, "Invalid padding found in encrypted packet");
					}
					if (activeContext.IsTls11OrLater()) {
						start += activeContext.PrimaryCipher.dnq.M();
					}
				}
				int macLength = activeContext.PrimaryCipher.dnq.R();
				// Content ends before the MAC and, for block ciphers, before padding plus its
				// length byte. Example: 48 bytes, MAC 20, padding 10, TLS 1.1 block 16 gives
				// content from 16 to 17, so one byte.
				int contentEnd = decryptedLength - macLength - (activeContext.PrimaryCipher.dnq.HU() ? 0 : padding + 1);
				long sequence = activeContext.PrimaryCipher.g();
				byte[] mac = ComputeMac(activeContext.PrimaryCipher, decrypted, start, contentEnd - start, sequence, type);
				// The padding content is checked only from TLS 1.0 on. It walks down from the byte
				// before the length byte and compares each byte with the padding value.
				if (!activeContext.PrimaryCipher.dnq.HU() && activeContext.IsTls10OrLater()) {
					for (int i = decryptedLength - 2; i > decryptedLength - 1 - padding; i--) {
						if (decrypted[i] != (byte)padding) {
							SendAlert(2, 20);
							throw new EdiException(286, "Invalid padding found in encrypted packet");
						}
					}
				}
				for (int i = 0; i < macLength; i++) {
					if (decrypted[contentEnd + i] != mac[i]) {
						SendAlert(2, 20);
						throw new EdiException(286, "Invalid MAC found in encrypted packet");
					}
				}
				result.WriteUInt16(contentEnd - start);
				result.WriteRange(decrypted, start, contentEnd - start);
			}
			result.Rewind();
			return result;
		}

		/// <summary>
		/// Keeps the unconsumed tail for the next call, or clears pendingInput when nothing is
		/// left.
		/// </summary>
		private void SaveRemainder(PacketBuffer3 buffer, int offset) {
			if (buffer.GetDataLength() - offset == 0) {
				pendingInput = null;
				return;
			}
			pendingInput = buffer.GetTail(offset);
		}

		/// <summary>
		/// Returns the record that starts at offset as a view over the same buffer, or null after
		/// saving the rest when it is not complete yet. Known TLS content types use the 16-bit
		/// length at offset+3 plus the 5-byte header.
		/// </summary>
		private PacketBuffer3 ExtractRecord(PacketBuffer3 buffer, int offset) {
			int available = buffer.GetDataLength() - offset;
			if (available < 5) {
				SaveRemainder(buffer, offset);
				return null;
			}
			int recordLength, totalLength;
			if (TlsHelper.IsRecordContentType(buffer.GetByte(offset))) {
				recordLength = buffer.GetShort(offset + 3);
				if (available < recordLength + 5) {
					SaveRemainder(buffer, offset);
					return null;
				}
				totalLength = recordLength + 5;
				return new PacketBuffer3(buffer.GetBuffer(), offset, totalLength);
			}
			// A client accepts only TLS records; a server treats anything else as an SSL 2.0
			// record with a 15-bit length after 2 header bytes.
			if (clientMode) {
				throw new EdiException(276, "Unrecognized SSL packet data received.");
			}
			int ssl2Length = buffer.GetShort(0) & 32767;
			if (available < ssl2Length + 2) {
				SaveRemainder(buffer, offset);
				return null;
			}
			return new PacketBuffer3(buffer.GetBuffer(), offset, ssl2Length + 2);
		}

		/// <summary>
		/// Consumes records until ExtractRecord returns null, which also stores or clears the
		/// unconsumed tail.
		/// </summary>
		private void ProcessRecords(PacketBuffer3 buffer) {
			int offset = 0;
			bool more = true;
			while (more) {
				PacketBuffer3 record = ExtractRecord(buffer, offset);
				if (record != null && record.GetDataLength() != 0) {
					offset += record.GetDataLength();
					ProcessRecord(record);
				} else {
					more = false;
				}
			}
		}

		/// <summary>
		/// Delivers decrypted data in order. Any backlog goes first; if the connection still cannot
		/// take all of it, the new data is appended to the backlog instead of being offered.
		/// </summary>
		private void DeliverApplicationData(PacketBuffer3 record, int length) {
			if (connection != null) {
				int delivered = 0;
				int position = record.GetPosition();
				byte[] data = record.GetBuffer();
				if (pendingAppData != null) {
					delivered = DeliverToConnection(pendingAppData, 0, pendingAppData.Length);
					if (delivered < pendingAppData.Length) {
						PacketBuffer3 combined = new PacketBuffer3(pendingAppData.Length - delivered + length);
						combined.WriteRange(pendingAppData, delivered, pendingAppData.Length - delivered);
						combined.WriteRange(data, position, length);
						pendingAppData = combined.GetBuffer();
						return;
					}
				}
				delivered = DeliverToConnection(data, position, length);
				// Whatever the connection did not accept is kept in pendingAppData for later
				// delivery.
				if (delivered < length) {
					pendingAppData = StringUtil2.a(data, position + delivered, length - delivered);
					return;
				}
				pendingAppData = null;
			}
		}

		/// <summary>
		/// Returns how many bytes the connection took. Without a connection the whole count is
		/// reported as consumed.
		/// </summary>
		private int DeliverToConnection(byte[] data, int offset, int count) {
			if (connection != null) {
				return connection.Nd(data, offset, count);
			}
			return count;
		}

		/// <summary>
		/// Offers the backlog once before closing. pendingAppData is not changed, whatever the
		/// connection takes.
		/// </summary>
		private void FlushPendingAppData() {
			if (connection != null && pendingAppData != null) {
				DeliverToConnection(pendingAppData, 0, pendingAppData.Length);
			}
		}

		/// <summary>
		/// Appends the whole alert record to the transcript under type 21.
		/// </summary>
		private void AppendAlert(PacketBuffer3 record) {
			AppendHandshakeData(21, record, 0, record.GetDataLength());
		}

		/// <summary>
		/// Warning level 1 with description 0.
		/// </summary>
		private void SendCloseNotify() {
			SendAlert(1, 0);
		}

		/// <summary>
		/// Reads level and description. close_notify flushes pending data, answers with
		/// close_notify unless already closed, and sets state 20. A fatal alert goes to HandleError
		/// without throwing, and anything else is only logged.
		/// </summary>
		private void ProcessAlert(PacketBuffer3 record) {
			byte level = record.ReadByte();
			byte description = record.ReadByte();
			string alertName = TlsHelper.AlertName(description, isTls13);
			// In TLS 1.3, an alert with description 1 is appended to the handshake transcript.
			if (isTls13 && description == 1) {
				this.AppendAlert(record);
			}
			if (description == 0) {
				FlushPendingAppData();
				this.Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
				if (state != 20) {
					try {
						SendCloseNotify();
					} catch (EdiException) {
					}
				}
				state = 20;
				return;
			}
			if (level == 2) {
				this.HandleError(new EdiException(286, "Received fatal alert: " + alertName));
				return;
			}
			this.Log("Warning Alert: " + alertName);
		}

		/// <summary>
		/// Called on ChangeCipherSpec. The pending read cipher becomes active and o() is called on
		/// it, then the rest of the pending context is copied over. On the first switch
		/// activeContext is the pending object itself.
		/// </summary>
		private void SwitchReadContext() {
			if (activeContext == null) {
				activeContext = pendingContext;
			}
			activeContext.PrimaryCipher = pendingContext.PrimaryCipher;
			activeContext.PrimaryCipher.o();
			this.Log("ChangeCipherSpec message received. Switching read context");
			activeContext.CopyFrom(pendingContext);
			activeContext.SetHashFromVersion();
		}

		/// <summary>
		/// Splits one record's handshake payload into messages by their 24-bit lengths. A message
		/// equal to the rest is dispatched in place, a shorter one is copied out and dispatched,
		/// and a longer one is saved in partialHandshake to be joined with the next record.
		/// Example: 100 bytes holding messages of 60 and 40 dispatch the 60 as a copy and the 40 in
		/// place.
		/// </summary>
		private void ProcessHandshakeRecord(PacketBuffer3 record, int length) {
			while (length > 0) {
				int position = record.GetPosition();
				int messageLength = record.GetInt24(position + 1) + 4;
				if (messageLength == length) {
					this.DispatchHandshakeMessage(record);
					partialHandshake = null;
					length -= messageLength;
				} else if (messageLength < length) {
					PacketBuffer3 message = new PacketBuffer3(record.ReadBytes(messageLength));
					this.DispatchHandshakeMessage(message);
					partialHandshake = null;
					length -= messageLength;
				} else {
					partialHandshake = record.GetTail(position);
					length = 0;
				}
			}
		}

		/// <summary>
		/// Takes handshake messages without record framing, sharing pendingInput for carry-over. It
		/// dispatches each message once its full 4-byte header plus body is present and stores the
		/// rest.
		/// </summary>
		public void ProcessHandshakeBytes(byte[] data) {
			PacketBuffer3 buffer = null;
			lock (readLock) {
				int pendingLength = pendingInput != null ? pendingInput.Length : 0;
				buffer = new PacketBuffer3(pendingLength + data.Length);
				if (pendingLength > 0) {
					buffer.WriteBytes(pendingInput);
				}
				buffer.WriteBytes(data);
			}
			buffer.Rewind();
			while (buffer.GetRemaining() > 4) {
				int messageLength = StringUtil2.C(buffer.GetSlice(buffer.GetPosition() + 1, 3), 0, 3);
				if (buffer.GetRemaining() < messageLength + 4) {
					break;
				}
				PacketBuffer3 message = new PacketBuffer3(buffer.ReadBytes(messageLength + 4));
				this.DispatchHandshakeMessage(message);
			}
			lock (readLock) {
				pendingInput = buffer.ReadBytes(buffer.GetRemaining());
			}
		}

		/// <summary>
		/// Routes one handshake message by type. Most types go into the transcript before their
		/// handler so that hashes taken there include them; CertificateVerify and Finished go in
		/// after, because verifying them hashes the transcript without themselves.
		/// </summary>
		public void DispatchHandshakeMessage(PacketBuffer3 message) {
			int start = message.GetPosition();
			byte type = message.ReadByte();
			int length = message.ReadInt24();
			int fullLength = length + 4;
			switch (type) {
			case 4:
				if (debugEnabled) {
					LogBytes("NEW_SESSION_TICKET", message.GetSlice(start, fullLength));
				}
				// A TLS 1.3 NewSessionTicket comes after the handshake and stays out of the
				// transcript.
				if (!isTls13) {
					AppendHandshakeData(type, message, start, fullLength);
				}
				if (ParseNewSessionTicket(message, isTls13) != length) {
					FailWithAlert(50, "Invalid NEW_SESSION_TICKET length.");
					return;
				}
				break;
			case 8:
				if (debugEnabled) {
					LogBytes("EncryptedExtensions", message.GetSlice(start, fullLength));
				}
				AppendHandshakeData(type, message, start, fullLength);
				if (this.ParseEncryptedExtensions(message) != length) {
					FailWithAlert(50, "Invalid Encrypted Extensions length.");
					return;
				}
				break;
			case 1:
				// A ClientHello starts a new transcript, except the second hello after a TLS 1.3
				// HelloRetryRequest, which must follow the synthetic message hash already written.
				if (!isTls13 || pendingContext == null || !pendingContext.IsResumed) {
					handshakeMessages = new PacketBuffer3();
				}
				AppendHandshakeData(type, message, start, fullLength);
				if (debugEnabled) {
					LogBytes("ClientHello", message.GetSlice(start, fullLength));
				}
				OnClientHello(message, length);
				return;
			case 2:
				if (debugEnabled) {
					LogBytes("ServerHello", message.GetSlice(start, fullLength));
				}
				AppendHandshakeData(type, message, start, fullLength);
				OnServerHello(message, length);
				return;
			case 11:
				if (debugEnabled) {
					LogBytes("CERTIFICATE", message.GetSlice(start, fullLength));
				}
				AppendHandshakeData(type, message, start, fullLength);
				OnCertificate(message, length);
				return;
			case 12:
				AppendHandshakeData(type, message, start, fullLength);
				OnServerKeyExchange(message, length);
				return;
			case 13:
				AppendHandshakeData(type, message, start, fullLength);
				if (isTls13) {
					OnTls13CertificateRequest(message, length);
					return;
				}
				OnCertificateRequest(message, length);
				return;
			case 15:
				if (debugEnabled) {
					LogBytes("CERTIFICATE_VERIFY", message.GetSlice(start, fullLength));
				}
				OnCertificateVerify(message, length);
				AppendHandshakeData(type, message, start, fullLength);
				return;
			case 14:
				AppendHandshakeData(type, message, start, fullLength);
				this.OnServerHelloDone(length);
				return;
			case 16:
				AppendHandshakeData(type, message, start, fullLength);
				OnClientKeyExchange(message, length);
				// The master secret exists once the ClientKeyExchange handler returns, so record
				// keys are derived right away.
				this.DeriveKeys(pendingContext);
				return;
			case 20:
				if (debugEnabled) {
					LogBytes("FINISHED", message.GetSlice(start, fullLength));
				}
				OnFinished(message, length);
				AppendHandshakeData(type, message, start, fullLength);
				// TLS 1.3: a client derives application secrets from the transcript through the
				// server Finished, sends its certificate and CertificateVerify if they were
				// requested, then its Finished. Both sides then switch to application keys.
				if (isTls13) {
					if (pendingContext.IsClient) {
						DeriveApplicationSecrets(false);
						if (pendingContext.UseExtendedMasterSecret) {
							SendCertificate();
							SendCertificateVerify();
						}
						this.SendFinished(pendingContext);
					}
					ActivateTrafficKeys(pendingContext);
				} else if (clientMode && pskAccepted || !clientMode && !pskAccepted) {
					SendChangeCipherSpec();
					this.SendFinished(pendingContext);
				}
				FinishHandshake();
				if (isTls13 && !pendingContext.IsClient) {
					this.SendNewSessionTicket(true);
					return;
				}
				break;
			case 0:
				OnHelloRequest(message, length);
				return;
			case 6:
				if (debugEnabled) {
					LogBytes("Tls_1_3_HELLO_RETRY_REQUEST", message.GetSlice(start, fullLength));
				}
				AppendHandshakeData(type, message, start, fullLength);
				OnHelloRetryRequest(message, length);
				return;
			default:
				this.Log("Unexpected Handshake message: " + type);
				break;
			}
		}

		/// <summary>
		/// Derives TLS 1.3 application secrets from the transcript hash and the master secret kept
		/// in activeContext.ServerRandom. The keys and IVs go into context fields that
		/// ActivateTrafficKeys reads later.
		/// </summary>
		private void DeriveApplicationSecrets(bool sending) {
			byte[] messages = this.GetHandshakeMessages();
			LogBytes("data for h4, hsMessages", messages);
			byte[] hash = activeContext.ComputeHandshakeHash(messages);
			LogBytes("h4", hash);
			CipherState cipher = activeContext.GetCipherState(sending);
			clientTrafficSecret = CipherState.a(cipher.Hn(), activeContext.ServerRandom, TlsHelper.ClientAppTrafficLabel, hash, TlsHelper.EmptyBytes);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("CLIENT_TRAFFIC_SECRET_0", activeContext.ClientRandom, clientTrafficSecret);
			}
			LogBytes("context.Tls13_ClientTrafficSecret", clientTrafficSecret);
			serverTrafficSecret = CipherState.a(cipher.Hn(), activeContext.ServerRandom, TlsHelper.ServerAppTrafficLabel, hash, TlsHelper.EmptyBytes);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("SERVER_TRAFFIC_SECRET_0", activeContext.ClientRandom, serverTrafficSecret);
			}
			LogBytes("context.Tls13_ServerTrafficSecret", serverTrafficSecret);
			// The exporter secret is kept in ClientFinishedVerify. Below, the client key goes to
			// ServerFinishedVerify, the client IV to PremasterSecret, the server key to
			// EarlyDataSecret and the server IV to HandshakeHash.
			activeContext.ClientFinishedVerify = CipherState.a(cipher.Hn(), activeContext.ServerRandom, TlsHelper.ExporterMasterLabel, hash, TlsHelper.EmptyBytes);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("EXPORTER_SECRET", activeContext.ClientRandom, activeContext.ClientFinishedVerify);
			}
			LogBytes("context.Tls13_ExportSecret", activeContext.ClientFinishedVerify);
			activeContext.ServerFinishedVerify = CipherState.A(cipher.Hn(), clientTrafficSecret, StringUtil2.xI("key"), EmptyBytes.hmj, cipher.b(), TlsHelper.EmptyBytes);
			LogBytes("context.Tls13_ClientTrafficKey", activeContext.ServerFinishedVerify);
			activeContext.PremasterSecret = CipherState.A(cipher.Hn(), clientTrafficSecret, StringUtil2.xI("iv"), EmptyBytes.hmj, cipher.M(), TlsHelper.EmptyBytes);
			LogBytes("context.Tls13_ClientTrafficIV", activeContext.PremasterSecret);
			activeContext.EarlyDataSecret = CipherState.A(cipher.Hn(), serverTrafficSecret, StringUtil2.xI("key"), EmptyBytes.hmj, cipher.b(), TlsHelper.EmptyBytes);
			LogBytes("context.Tls13_ServerTrafficKey", activeContext.EarlyDataSecret);
			activeContext.HandshakeHash = CipherState.A(cipher.Hn(), serverTrafficSecret, StringUtil2.xI("iv"), EmptyBytes.hmj, cipher.M(), TlsHelper.EmptyBytes);
			LogBytes("context.Tls13_ServerTrafficIV", activeContext.HandshakeHash);
		}

		/// <summary>
		/// Handled only once the handshake is complete. With renegotiation disabled it answers with
		/// warning alert 100; otherwise it starts a new handshake with a ClientHello.
		/// </summary>
		private void OnHelloRequest(PacketBuffer3 message, int length) {
			this.Log("HelloRequest message received; server wants to renegotiate connection");
			if (state != 10) {
				return;
			}
			if (!IsRenegotiationEnabled()) {
				this.Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			SendClientHello();
		}

		/// <summary>
		/// Client handling of a type-6 retry message. pendingContext.IsResumed marks that a retry
		/// already happened, so a second one fails. The group from the key_share entry must be a
		/// known TLS 1.3 group; it is stored in ExpectedKeySize so that the next hello carries only
		/// that share.
		/// </summary>
		private void OnHelloRetryRequest(PacketBuffer3 message, int length) {
			if (pendingContext.IsResumed) {
				FailWithAlert(10, "HELLO_RETRY_REQUEST can only be sent once.");
			}
			pendingContext.IsResumed = true;
			message.ReadInt16();
			int headerLength = 2;
			ObjectList3 types = new ObjectList3();
			ObjectList3 items = new ObjectList3();
			if (headerLength + ReadExtensionList(message, 2, 2, 2, types, items) != length) {
				FailWithAlert(50, "Invalid length of HELLO_RETRY_REQUEST");
			}
			int groupId = 0;
			bool found;
			for (int i = 0; i < types.Count; i++) {
				if ((int)types[i] == 51) {
					byte[] item = (byte[])items[i];
					// The first two bytes of the key_share data are read big-endian as the group
					// ID.
					groupId = item[0] & 255;
					groupId <<= 8;
					groupId |= item[1] & 255;
					break;
				}
			}
			if (groupId == 0) {
				FailWithAlert(50, "Cannot find group id in HELLO_RETRY_REQUEST");
			}
			found = false;
			foreach (string group in StringUtil2.E("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false)) {
				if (TlsHelper.GroupIdFromName(group) == groupId) {
					found = true;
					break;
				}
			}
			if (!found) {
				FailWithAlert(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId);
			}
			pendingContext.ExpectedKeySize = groupId;
			SendClientHello();
		}

		/// <summary>
		/// Server handling of a ClientHello. It picks the version, suite, signature scheme and key
		/// exchange, then calls SendServerHandshake. Failures end with a fatal alert and an
		/// exception.
		/// </summary>
		private void OnClientHello(PacketBuffer3 message, int length) {
			this.Log("ClientHello message received");
			// When a renegotiation attempt arrives with renegotiation disabled, warning alert 100
			// is sent and the hello is ignored.
			if (state == 10 && !IsRenegotiationEnabled()) {
				this.Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			if (state != 10 && state != 2) {
				UnexpectedMessage("ClientHello");
			}
			this.Log(FormatEnabledVersions());
			// The context is kept for the second hello after a HelloRetryRequest so that IsResumed
			// stays set.
			if (!isTls13 || pendingContext == null || !pendingContext.IsResumed) {
				pendingContext = CreateContext();
			}
			ClientHelloReader reader = new ClientHelloReader();
			reader.T(message.GetBuffer(), new int[]{message.GetPosition()});
			message.ReadInt16();
			// The client's legacy version is kept in CipherSuiteId; OnClientRsaKeyExchange checks
			// the pre-master secret against it.
			pendingContext.CipherSuiteId = (short)reader.l;
			short version = SelectVersion(reader);
			isTls13 = HandshakeContext.IsTls13Version(version);
			pendingContext.ProtocolVersion = version;
			pendingContext.ClientRandom = message.ReadBytes(32);
			byte[] sessionId = message.ReadBytes(message.ReadByte());
			// A session ID found in sessionStore makes this an abbreviated handshake (older
			// versions only).
			TlsSession previousSession = this.FindSession(sessionId);
			if (previousSession != null) {
				this.Log("Resuming previous SSL session.");
			}
			int suiteCount = message.ReadInt16() / 2;
			int[] cipherSuites = new int[suiteCount];
			for (int i = 0; i < suiteCount; i++) {
				cipherSuites[i] = message.ReadInt16() & 65535;
			}
			this.Log(FormatCipherSuites(cipherSuites));
			byte[] compressionMethods = message.ReadBytes(message.ReadByte());
			int compression = -1;
			// Only the null method (0) is accepted; a hello that does not list it gets fatal alert
			// 40.
			for (int i = 0; i < compressionMethods.Length; i++) {
				if (compressionMethods[i] == 0) {
					compression = compressionMethods[i];
					break;
				}
			}
			if (compression != 0) {
				SendAlert(2, 40);
				throw new EdiException(278, "Could not agree on a compression method");
			}
			ObjectList3 extensionTypes = new ObjectList3();
			ObjectList3 extensionData = new ObjectList3();
			int extensionsLength = message.GetRemaining();
			// The extension block must parse to exactly the remaining bytes.
			if (extensionsLength > 0 && ReadExtensionList(message, 2, 2, 2, extensionTypes, extensionData) != extensionsLength) {
				FailWithAlert(50, "Invalid Extensions.");
			}
			ObjectList3 shareGroups = new ObjectList3();
			ObjectList3 shareKeys = new ObjectList3();
			ObjectList3 tls13Candidates = new ObjectList3();
			ObjectList3 tls12Candidates = new ObjectList3();
			ObjectList3 signatureSchemes = new ObjectList3();
			this.selectedPsk = -1;
			for (int i = 0; i < extensionTypes.Count; i++) {
				int extensionType = (int)extensionTypes[i] & 65535;
				byte[] data = (byte[])extensionData[i];
				switch (extensionType) {
				case 0:
					continue;
				case 16:
					continue;
				case 10: {
						// Keeps the client's groups that also appear in the configured lists, in
						// client order. TLS 1.3 names outside the listed subset are skipped when
						// EmptyBytes.hmp is set.
						ObjectList3 groups = new ObjectList3();
						if (ReadIntList(new PacketBuffer3(data), 2, 2, groups) != data.Length) {
							FailWithAlert(50, "Invalid EXT_SUPPORTED_GROUPS");
						}
						string[] tls13Names = StringUtil2.E(tls13Groups, ",", true, false);
						string[] tls12Names = StringUtil2.E(tls12Groups, ",", true, false);
						for (int g = 0; g < groups.Count; g++) {
							int groupId = (int)groups[g];
							for (int n = 0; n < tls13Names.Length; n++) {
								if (!EmptyBytes.hmp || "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(tls13Names[n])) {
									if (TlsHelper.GroupIdFromName(tls13Names[n]) == groupId) {
										tls13Candidates.Add(groupId);
										break;
									}
								}
							}
							for (int n = 0; n < tls12Names.Length; n++) {
								if (TlsHelper.GroupIdFromName(tls12Names[n]) == groupId) {
									tls12Candidates.Add(groupId);
									break;
								}
							}
						}
						continue;
					}
				case 51:
					if (ReadExtensionList(new PacketBuffer3(data), 2, 2, 2, shareGroups, shareKeys) == data.Length) {
						continue;
					}
					FailWithAlert(50, "Invalid EXT_KEY_SHARE");
					continue;
				case 45: {
						// psk_key_exchange_modes is only length-checked: the count byte plus that
						// many modes must use the whole extension.
						PacketBuffer3 modes = new PacketBuffer3(data);
						for (int count = modes.ReadByte(); count > 0; count--) {
							modes.ReadByte();
						}
						if (modes.GetRemaining() == 0) {
							continue;
						}
						FailWithAlert(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
						continue;
					}
				case 13:
					if (ReadIntList(new PacketBuffer3(data), 2, 2, signatureSchemes) == data.Length) {
						continue;
					}
					FailWithAlert(50, "Invalid EXT_SIG_ALG");
					continue;
				case 65281: {
						PacketBuffer3 info = new PacketBuffer3(data);
						// An empty renegotiation_info marks an initial handshake. A non-empty one
						// must be 12 or 36 bytes and pass StringUtil2.z against clientVerifyData,
						// and in state 10 it starts a renegotiation.
						int infoLength = info.ReadByte();
						if (infoLength == 0) {
							clientVerifyData = serverVerifyData = EmptyBytes.hmj;
						} else {
							if (infoLength != 12 && infoLength != 36) {
								SendAlert(2, 47);
								throw new EdiException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}
							if (!StringUtil2.z(info.ReadBytes(infoLength), clientVerifyData)) {
								SendAlert(2, 47);
								throw new EdiException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}
							if (state == 10) {
								renegotiating = true;
								this.Log("Rehandshake start");
							}
						}
						secureRenegotiation = true;
						continue;
					}
				case 41: {
						// The binder check covers the hello bytes from this slice;
						// ValidatePreSharedKey returns the PSK and the index of the identity that
						// verified, or -1.
						byte[] helloBytes = message.GetSlice(5, length + 4);
						int[] index = new int[]{-1};
						resumptionSecret = ValidatePreSharedKey(data, helloBytes, index);
						resumptionNonce = EmptyBytes.hmj;
						this.selectedPsk = index[0];
						pskAccepted = this.selectedPsk >= 0;
						continue;
					}
				case 23:
					if (options.cmq) {
						extendedMasterSecret = true;
					}
					continue;
				default:
					continue;
				}
			}
			string suiteNames = "";
			string schemeNames = "";
			for (int i = 0; i < cipherSuites.Length; i++) {
				// Suite 255 in the list also signals renegotiation_info support and clears both
				// verify-data fields.
				if (cipherSuites[i] == 255) {
					secureRenegotiation = true;
					serverVerifyData = clientVerifyData = EmptyBytes.hmj;
				}
				string suiteName = CipherState.C(cipherSuites[i]);
				if (!suiteName.StartsWith("Unknown", System.StringComparison.Ordinal)) {
					if (suiteNames.Length > 0) {
						suiteNames += ",";
					}
					suiteNames += suiteName;
				}
			}
			for (int i = 0; i < signatureSchemes.Count; i++) {
				string schemeName = TlsHelper.SignatureSchemeName((int)signatureSchemes[i]);
				if (!schemeName.Equals(((int)signatureSchemes[i]).ToString())) {
					if (schemeNames.Length > 0) {
						schemeNames += ",";
					}
					schemeNames += schemeName;
				}
			}
			string store = StringUtil2.xh(localCertificate.GetStoreBytes());
			int[] storeType = new int[]{localCertificate.GetStoreType()};
			string[] storeValue = new string[]{store};
			string[] password = new string[]{localCertificate.GetPassword()};
			string[] subject = new string[]{localCertificate.GetIssuerName()};
			RaiseConnectionRequest(suiteNames, schemeNames, storeType, storeValue, password, subject);
			// A new certificate handle is made only when the handler left all three strings
			// non-null and changed at least one value.
			if (storeValue[0] != null && password[0] != null && subject[0] != null) {
				if (storeType[0] != localCertificate.GetStoreType() || !storeValue[0].Equals(store) || !password[0].Equals(localCertificate.GetPassword()) || !subject[0].Equals(localCertificate.GetIssuerName())) {
					localCertificate = new CertificateHandle(storeType[0], storeValue[0], password[0], subject[0]);
					pendingContext.LocalCertificate = localCertificate;
					this.Log("The certificate is changed in the event SSLConnectionRequest.");
				}
			}
			int selectedScheme = 0;
			if (signatureSchemes.Count != 0) {
				// Picks the first client scheme, in client order, that the local certificate can
				// sign with. It is stored as both the peer's and our own scheme.
				ObjectList3 usable = GetUsableSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
				for (int i = 0; i < signatureSchemes.Count; i++) {
					int scheme = (int)signatureSchemes[i];
					for (int j = 0; j < usable.Count; j++) {
						if (scheme == (int)usable[j]) {
							pendingContext.SignatureSchemeCode = scheme;
							selectedScheme = scheme;
							break;
						}
					}
					if (selectedScheme != 0) {
						pendingContext.CertificateSchemeId = selectedScheme;
						break;
					}
				}
				if (debugEnabled) {
					this.LogDebug("Selected Tls13_PeerSignatureScheme:" + TlsHelper.SignatureSchemeName(pendingContext.SignatureSchemeCode));
					this.LogDebug("Selected Tls13_OurSignatureScheme:" + TlsHelper.SignatureSchemeName(pendingContext.CertificateSchemeId));
				}
			}
			// A mask of exactly 12288 (only TLS 1.3 enabled) rejects any lower negotiated version.
			if (enabledVersions == 12288 && !isTls13) {
				SendAlert(2, 40);
				throw new EdiException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
			}
			if (isTls13 && selectedScheme == 0) {
				FailWithAlert(40, "Cannot find a matching signature scheme.");
			}
			CipherState cipher = CipherState.H(cipherSuites, localCertificate, isTls13 ? tls13Candidates : tls12Candidates, cipherFilter, this.requireClientAuth, allowWeakKeys, isTls13, version);
			if (cipher == null) {
				SendAlert(2, 40);
				throw new EdiException(278, "Could not agree on a cipher suite");
			}
			// If the chosen suite is not TLS 1.3 (Hi() is not 772), the handshake falls back to
			// that suite's version.
			if (isTls13 && cipher.Hi() != 772) {
				isTls13 = false;
				version = (short)(cipher.Hi() & 65535);
				pendingContext.ProtocolVersion = version;
			}
			this.Log(FormatSelectedVersion(version));
			this.Log("Selected Cipher Suite: " + cipher);
			// When TLS 1.3 is enabled but an older version is negotiated, a downgrade marker is
			// copied into the last bytes of the server random, which lives in MasterSecret here.
			// 771 uses DowngradeMarkerTls13 and 770 uses DowngradeMarkerTls12.
			if (SupportsTls13() && !HandshakeContext.IsTls13Version(version) && !isTls13) {
				byte[] marker = null;
				if (version == 771) {
					marker = TlsHelper.DowngradeMarkerTls13;
				} else if (version == 770) {
					marker = TlsHelper.DowngradeMarkerTls12;
				}
				if (marker != null) {
					ArrayUtil.C(marker, 0, pendingContext.MasterSecret, pendingContext.MasterSecret.Length - marker.Length, marker.Length);
				}
			}
			if (isTls13) {
				byte[] selectedShare = null;
				int selectedGroup = 0;
				if (tls13Candidates.Count == 0) {
					SendAlert(2, 40);
					throw new EdiException(278, "Could not agree on a group");
				}
				KeyExchange keyExchange;
				// Takes the first key share, in the client's order, whose group is also a
				// candidate.
				for (int i = 0; i < shareKeys.Count; i++) {
					int groupId = (int)shareGroups[i];
					for (int j = 0; j < tls13Candidates.Count; j++) {
						if ((int)tls13Candidates[j] == groupId) {
							selectedShare = (byte[])shareKeys[i];
							selectedGroup = groupId;
							break;
						}
					}
					if (selectedShare != null) {
						break;
					}
				}
				this.Log("Selected Group: " + TlsHelper.GroupNameFromId(selectedGroup));
				if (selectedShare == null) {
					// With no usable share, one HelloRetryRequest naming the first candidate is
					// sent. The transcript is replaced by type 254, two zero bytes, the hash
					// length and the hash of the hello so far, as TLS 1.3 requires.
					if (tls13Candidates.Count > 0 && !pendingContext.IsResumed) {
						pendingContext.SessionId = sessionId;
						pendingContext.PrimaryCipher.q(cipher);
						pendingContext.PrimaryCipher.p(compression);
						pendingContext.SetHashFromVersion();
						byte[] helloHash = pendingContext.ComputeHandshakeHash(handshakeMessages.GetBuffer());
						handshakeMessages.Clear();
						handshakeMessages.WriteInt8(254);
						handshakeMessages.WriteBytes(new byte[2]);
						handshakeMessages.WriteInt8(helloHash.Length);
						handshakeMessages.WriteBytes(helloHash);
						SendHelloRetryRequest(pendingContext, cipher.Hz(), (int)tls13Candidates[0]);
						return;
					}
					FailWithAlert(50, "Invalid key share for DHE group.");
				}
				// Named curves get an EC exchange and other groups a finite-field one. The
				// client's share is then loaded into it with uG().
				if (IsNamedCurve(selectedGroup)) {
					keyExchange = KeyExchange.J();
					EcdhKeyExchange curve = (EcdhKeyExchange)keyExchange;
					curve.Y(selectedGroup, true);
					curve.Y();
				} else {
					keyExchange = KeyExchange.x();
					keyExchange.Y(false, selectedGroup, true);
				}
				pendingContext.KeyBitsProvider = keyExchange;
				LogBytes("selectedKeyShare", selectedShare);
				pendingContext.KeyBitsProvider.uG(selectedShare);
			} else if (cipher.YU()) {
				int groupId;
				if (cipher.YT()) {
					groupId = EcdhKeyExchange.q(((SshKeyBlob)CertificateHelper.p(localCertificate)).bmw);
				} else {
					if (tls12Candidates.Count == 0) {
						SendAlert(2, 40);
						throw new EdiException(278, "Could not agree on a group");
					}
					groupId = (int)tls12Candidates[0];
				}
				this.Log("Selected Group: " + TlsHelper.GroupNameFromId(groupId));
				KeyExchange ecdh = KeyExchange.J();
				((EcdhKeyExchange)ecdh).Y(groupId, false);
				pendingContext.KeyBitsProvider = ecdh;
			}
			// A full handshake before TLS 1.3 gets a new session ID; TLS 1.3 echoes the client's,
			// and a resumed session keeps it.
			if (!isTls13 && previousSession == null) {
				sessionId = this.GenerateSessionId();
			}
			pendingContext.SessionId = sessionId;
			pendingContext.PrimaryCipher.q(cipher);
			pendingContext.PrimaryCipher.p(compression);
			pendingContext.SecondaryCipher.q(cipher);
			pendingContext.SecondaryCipher.p(compression);
			pendingContext.SetHashFromVersion();
			this.SendServerHandshake(previousSession);
		}

		/// <summary>
		/// Returns the configured scheme IDs, in configured order, that fit the certificate key.
		/// RSA (key type 1) allows 2052 to 2054. Key type 3 allows one of 1027, 1283 or 1539 chosen
		/// by the curve indicator bmw (0, 1 or 2). Key type 4 allows 2055 for bmw 3 and 2056 for
		/// bmw 4.
		/// </summary>
		private static ObjectList3 GetUsableSignatureSchemes(CertificateHandle certificate, string algorithms) {
			string[] names = StringUtil2.E(algorithms, ",", true, false);
			int[] ids = new int[names.Length];
			ObjectList3 usable;
			int keyType;
			for (int i = 0; i < names.Length; i++) {
				ids[i] = TlsHelper.SignatureSchemeId(names[i]);
			}
			usable = new ObjectList3();
			keyType = 0;
			if (certificate != null) {
				keyType = certificate.GetKeyType();
			}
			if (keyType == 1) {
				for (int i = 0; i < ids.Length; i++) {
					int id = ids[i];
					if (id == 2052 || id == 2053 || id == 2054) {
						usable.Add(id);
					}
				}
			} else if (keyType == 3) {
				int curve = ((SshKeyBlob)CertificateHelper.p(certificate)).bmw;
				for (int i = 0; i < ids.Length; i++) {
					int id = ids[i];
					if (curve == 0 && id == 1027) {
						usable.Add(id);
					} else if (curve == 1 && id == 1283) {
						usable.Add(id);
					} else if (curve == 2 && id == 1539) {
						usable.Add(id);
					}
				}
			} else if (keyType == 4) {
				int curve = ((SshKeyBlob)CertificateHelper.x(certificate)).bmw;
				for (int i = 0; i < ids.Length; i++) {
					int id = ids[i];
					if (curve == 3 && id == 2055) {
						usable.Add(id);
					} else if (curve == 4 && id == 2056) {
						usable.Add(id);
					}
				}
			}
			return usable;
		}

		/// <summary>
		/// Sends the retry as a ServerHello (type 2) whose random is TlsHelper.NoBytes. It carries
		/// only key_share with the chosen group and supported_versions, then marks the context so
		/// that a second retry fails.
		/// </summary>
		private void SendHelloRetryRequest(HandshakeContext context, int cipherSuite, int groupId) {
			PacketBuffer3 message = null;
			message = CreateHandshakeHeader(2);
			message.WriteUInt16(771);
			message.WriteBytes(TlsHelper.NoBytes);
			message.WriteInt8(context.SessionId.Length);
			message.WriteBytes(context.SessionId);
			message.WriteUInt16(cipherSuite);
			message.WriteInt8(context.PrimaryCipher.n());
			PacketBuffer3 extensions = new PacketBuffer3();
			extensions.WriteUInt16(51);
			extensions.WriteUInt16(2);
			extensions.WriteUInt16(groupId);
			extensions.WriteUInt16(43);
			extensions.WriteUInt16(2);
			extensions.WriteInt16(context.ProtocolVersion);
			message.WriteUInt16(extensions.GetDataLength());
			message.WriteBytes(extensions.ToArray());
			SendHandshakeMessage(message);
			this.Log("HelloRetryRequest message sent");
			context.IsResumed = true;
		}

		/// <summary>
		/// Handles a client hello in SSL 2.0 framing that asks for SSL 3.0 or newer. Suites are 3
		/// bytes each, the client's session ID is skipped, and a new ID is generated.
		/// </summary>
		private void OnSsl2ClientHello(PacketBuffer3 message) {
			this.Log("ClientHello (SSL2) message received");
			short version = message.ReadInt16();
			if (version < 768) {
				throw new EdiException(278, "SSL2 not supported");
			}
			pendingContext = CreateContext();
			pendingContext.CipherSuiteId = version;
			version = this.NegotiateVersion(version);
			pendingContext.ProtocolVersion = version;
			int suiteCount = message.ReadInt16() / 3;
			int sessionIdLength = message.ReadInt16();
			int challengeLength = message.ReadInt16();
			int[] cipherSuites = new int[suiteCount];
			CipherState cipher;
			byte[] sessionId, challenge;
			for (int i = 0; i < suiteCount; i++) {
				cipherSuites[i] = message.ReadInt24();
			}
			this.Log(FormatCipherSuites(cipherSuites));
			cipher = CipherState.H(cipherSuites, localCertificate, null, cipherFilter, this.requireClientAuth, allowWeakKeys, false, version);
			if (cipher == null) {
				SendAlert(2, 40);
				throw new EdiException(278, "Could not agree on a cipher suite");
			}
			this.Log(FormatSelectedVersion(version));
			this.Log("Selected Cipher Suite: " + cipher);
			message.ReadBytes(sessionIdLength);
			sessionId = this.GenerateSessionId();
			challenge = message.ReadBytes(challengeLength);
			// A challenge of 16 to 31 bytes is right-aligned in a 32-byte zeroed random; a longer
			// one keeps its last 32 bytes. Example: a 16-byte challenge becomes 16 zero bytes
			// followed by it.
			if (challengeLength < 16) {
				throw new EdiException(278, "SSL2 ClientHello challenge too short");
			}
			if (challengeLength >= 16 && challengeLength < 32) {
				byte[] padded = new byte[32];
				ArrayUtil.C(challenge, 0, padded, padded.Length - challengeLength, challengeLength);
				challenge = padded;
			} else if (challengeLength > 32) {
				byte[] trimmed = new byte[32];
				ArrayUtil.C(challenge, challenge.Length - trimmed.Length, trimmed, 0, trimmed.Length);
				challenge = trimmed;
			}
			pendingContext.SessionId = sessionId;
			pendingContext.ClientRandom = challenge;
			pendingContext.PrimaryCipher.q(cipher);
			pendingContext.SecondaryCipher.q(cipher);
			pendingContext.PrimaryCipher.p(0);
			pendingContext.SecondaryCipher.p(0);
			pendingContext.SetHashFromVersion();
			this.SendServerHandshake(null);
		}

		/// <summary>
		/// Always sends an empty extension list.
		/// </summary>
		private void SendEncryptedExtensions(HandshakeContext context) {
			PacketBuffer3 message = CreateHandshakeHeader(8);
			PacketBuffer3 extensions = new PacketBuffer3();
			message.WriteUInt16(extensions.GetDataLength());
			message.WriteBytes(extensions.ToArray());
			SendHandshakeMessage(message);
			this.Log("Encrypted Extensions message sent");
		}

		/// <summary>
		/// Sends the server's first flight. TLS 1.3: ServerHello, then handshake keys so that the
		/// rest is encrypted, EncryptedExtensions, CertificateRequest if needed, Certificate and
		/// CertificateVerify unless a PSK was accepted, Finished, then application secrets.
		/// </summary>
		private void SendServerHandshake(TlsSession previousSession) {
			SendServerHello(pendingContext);
			if (isTls13) {
				DeriveHandshakeSecrets();
				SendEncryptedExtensions(pendingContext);
				if (!pskAccepted) {
					if (this.requireClientAuth && !pendingContext.PrimaryCipher.dnq.YV()) {
						SendTls13CertificateRequest();
					}
					SendCertificate();
					SendCertificateVerify();
				}
				this.SendFinished(pendingContext);
				DeriveApplicationSecrets(true);
				// State 3 waits for the client's certificate; state 8 waits directly for its
				// Finished.
				state = this.requireClientAuth && !pendingContext.PrimaryCipher.dnq.YV() ? 3 : 8;
				return;
			}
			state = 8;
			if (activeContext == null) {
				// An empty context is made so that later sends have an activeContext; with no
				// write cipher set, records still go out in plaintext.
				activeContext = CreateContext();
			}
			// Resumption before TLS 1.3: the cached master secret is reused, and ChangeCipherSpec
			// and Finished follow ServerHello directly.
			if (previousSession != null) {
				pendingContext.ServerRandom = previousSession.g();
				pskAccepted = true;
				this.DeriveKeys(pendingContext);
				SendChangeCipherSpec();
				this.SendFinished(pendingContext);
				return;
			}
			// Full handshake: Certificate, ServerKeyExchange, optional CertificateRequest and
			// ServerHelloDone go out in one write through the batch.
			BeginBatch();
			try {
				if (localCertificate != null && !pendingContext.PrimaryCipher.dnq.YV()) {
					SendCertificate();
				}
				SendServerKeyExchange();
				if (this.requireClientAuth && !pendingContext.PrimaryCipher.dnq.YV()) {
					SendCertificateRequest();
				}
				this.SendServerHelloDone();
			} finally {
				FlushBatch();
			}
		}

		/// <summary>
		/// Runs the TLS 1.3 key schedule up to handshake keys, using the shared secret from
		/// KeyBitsProvider (LF() then LG()) and the transcript hash through ServerHello. The
		/// handshake keys, finished keys and master secret end up in pendingContext, which is then
		/// made active.
		/// </summary>
		private void DeriveHandshakeSecrets() {
			pendingContext.ExportKeyMaterial = null;
			pendingContext.KeyBitsProvider.LF();
			byte[] sharedSecret = pendingContext.KeyBitsProvider.LG();
			LogBytes("dhSecret", sharedSecret);
			pendingContext.SetHashFromVersion();
			CipherState cipher = pendingContext.PrimaryCipher.dnq;
			byte[] zeros = new byte[cipher.R()];
			// ExportKeyMaterial holds the PSK for the early-secret extract. With a PSK it is
			// derived from resumptionSecret and resumptionNonce; without one it is the zero array
			// of hash length.
			if (pskAccepted) {
				pendingContext.ExportKeyMaterial = CipherState.A(cipher.Hn(), resumptionSecret, StringUtil2.xI("resumption"), resumptionNonce, cipher.R(), TlsHelper.EmptyBytes);
			} else if (pendingContext.ExportKeyMaterial == null) {
				pendingContext.ExportKeyMaterial = zeros;
			}
			LogBytes("PSK", pendingContext.ExportKeyMaterial);
			byte[] earlySecret = CipherState.o(cipher.Hn(), zeros, pendingContext.ExportKeyMaterial);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("CLIENT_EARLY_TRAFFIC_SECRET", pendingContext.ClientRandom, earlySecret);
			}
			LogBytes("Tls13_EarlySecret", earlySecret);
			byte[] emptyHash = CryptoFactory.i(cipher.HM()).ComputeHash(EmptyBytes.hmj);
			LogBytes("h0", emptyHash);
			byte[] preHandshakeSecret = CipherState.a(cipher.Hn(), earlySecret, TlsHelper.DerivedLabel, emptyHash, TlsHelper.EmptyBytes);
			LogBytes("preHandshakeSecret", preHandshakeSecret);
			byte[] handshakeSecret = CipherState.o(cipher.Hn(), preHandshakeSecret, sharedSecret);
			LogBytes("Tls13_HandshakeSecret", handshakeSecret);
			if (debugEnabled) {
				LogBytes("h2 bytes:", handshakeMessages.ToArray());
			}
			byte[] helloHash = pendingContext.ComputeHandshakeHash(handshakeMessages.ToArray());
			LogBytes("h2", helloHash);
			clientHandshakeSecret = CipherState.a(cipher.Hn(), handshakeSecret, TlsHelper.ClientHandshakeTrafficLabel, helloHash, TlsHelper.EmptyBytes);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("CLIENT_HANDSHAKE_TRAFFIC_SECRET", pendingContext.ClientRandom, clientHandshakeSecret);
			}
			LogBytes("Tls13_ClientHandshakeTrafficSecret", clientHandshakeSecret);
			serverHandshakeSecret = CipherState.a(cipher.Hn(), handshakeSecret, TlsHelper.ServerHandshakeTrafficLabel, helloHash, TlsHelper.EmptyBytes);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("SERVER_HANDSHAKE_TRAFFIC_SECRET", pendingContext.ClientRandom, serverHandshakeSecret);
			}
			LogBytes("Tls13_ServerHandshakeTrafficSecret", serverHandshakeSecret);
			byte[] clientKey = CipherState.A(cipher.Hn(), clientHandshakeSecret, StringUtil2.xI("key"), EmptyBytes.hmj, cipher.b(), TlsHelper.EmptyBytes);
			LogBytes("Tls13_ClientHandshakeKey", clientKey);
			byte[] clientIv = CipherState.A(cipher.Hn(), clientHandshakeSecret, StringUtil2.xI("iv"), EmptyBytes.hmj, cipher.M(), TlsHelper.EmptyBytes);
			LogBytes("Tls13_ClientHandshakeIV", clientIv);
			byte[] serverKey = CipherState.A(cipher.Hn(), serverHandshakeSecret, StringUtil2.xI("key"), EmptyBytes.hmj, cipher.b(), TlsHelper.EmptyBytes);
			LogBytes("Tls13_ServerHandshakeKey", serverKey);
			byte[] serverIv = CipherState.A(cipher.Hn(), serverHandshakeSecret, StringUtil2.xI("iv"), EmptyBytes.hmj, cipher.M(), TlsHelper.EmptyBytes);
			LogBytes("Tls13_ServerHandshakeIV", serverIv);
			byte[] derived = CipherState.a(cipher.Hn(), handshakeSecret, TlsHelper.DerivedLabel, emptyHash, TlsHelper.EmptyBytes);
			// The TLS 1.3 master secret is stored in the ServerRandom field, where
			// DeriveApplicationSecrets and FinishHandshake read it.
			pendingContext.ServerRandom = CipherState.o(cipher.Hn(), derived, zeros);
			LogBytes("MasterSecret", pendingContext.ServerRandom);
			// Read keys come from the client handshake secret and write keys from the server one.
			// The finished keys go through SetFixedIvs.
			pendingContext.SetReadKeys(clientKey, clientIv);
			pendingContext.SetWriteKeys(serverKey, serverIv);
			byte[] clientFinishedKey = CipherState.A(cipher.Hn(), clientHandshakeSecret, TlsHelper.FinishedLabel, EmptyBytes.hmj, cipher.R(), TlsHelper.EmptyBytes);
			LogBytes("client_finished_key", clientFinishedKey);
			byte[] serverFinishedKey = CipherState.A(cipher.Hn(), serverHandshakeSecret, TlsHelper.FinishedLabel, EmptyBytes.hmj, cipher.R(), TlsHelper.EmptyBytes);
			LogBytes("server_finished_key", serverFinishedKey);
			pendingContext.SetFixedIvs(clientFinishedKey, serverFinishedKey);
			pendingContext.SetKeySecrets(clientIv, serverIv);
			pendingContext.PrimaryCipher.o();
			pendingContext.SecondaryCipher.o();
			if (activeContext == null) {
				activeContext = pendingContext;
				return;
			}
			activeContext.CopyFrom(pendingContext);
		}

		/// <summary>
		/// Client handling of ServerHello. It checks the version, detects a retry by its special
		/// random, and then follows either the TLS 1.3 path (keys, shares, cookie) or the older one
		/// (downgrade check, suite, resumption).
		/// </summary>
		private void OnServerHello(PacketBuffer3 message, int length) {
			bool helloRetry = false;
			this.Log("ServerHello message received");
			if (state != 0) {
				UnexpectedMessage("ServerHello");
			}
			short version = message.ReadInt16();
			if (!this.IsVersionEnabled(version)) {
				throw new EdiException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			length -= 2;
			// The 32-byte server random is kept in the MasterSecret field.
			pendingContext.MasterSecret = message.ReadBytes(32);
			LogBytes("ServerRandom", pendingContext.MasterSecret);
			if (StringUtil2.z(pendingContext.MasterSecret, TlsHelper.NoBytes)) {
				if (pendingContext.IsResumed) {
					FailWithAlert(10, "HELLO_RETRY_REQUEST can only be sent once.");
				}
				helloRetry = true;
				pendingContext.IsResumed = true;
			}
			length -= 32;
			pendingContext.ProtocolVersion = version;
			byte[] sessionId = null;
			// A legacy version of 771 may hide TLS 1.3; supported_versions, when present, gives
			// the real version.
			if (version == 771) {
				int[] supportedVersion = new int[]{version};
				if (TryGetSupportedVersion(message, supportedVersion)) {
					version = (short)(supportedVersion[0] & 65535);
					pendingContext.ProtocolVersion = version;
				}
			}
			isTls13 = HandshakeContext.IsTls13Version(version);
			if (isTls13) {
				bool versionOffered = false;
				for (int i = 0; i < offeredVersions.Count; i++) {
					if (version == (int)offeredVersions[i]) {
						versionOffered = true;
						break;
					}
				}
				if (!versionOffered) {
					FailWithAlert(70, "Invalid version.");
				}
				this.Log(FormatSelectedVersion(version));
				pendingContext.SessionId = message.ReadBytes(message.ReadByte());
				length -= pendingContext.SessionId.Length + 1;
				short cipherSuite = message.ReadInt16();
				length -= 2;
				bool suiteOffered = false;
				for (int i = 0; i < offeredCipherSuites.Length; i++) {
					if (cipherSuite == offeredCipherSuites[i]) {
						suiteOffered = true;
						break;
					}
				}
				if (!suiteOffered) {
					FailWithAlert(47, "Cipher suite invalid.");
				}
				this.Log("Selected cipher suite: " + CipherState.C(cipherSuite));
				pendingContext.PrimaryCipher.a(cipherSuite);
				pendingContext.SecondaryCipher.a(cipherSuite);
				byte compression = message.ReadByte();
				length--;
				pendingContext.PrimaryCipher.p(compression);
				pendingContext.SecondaryCipher.p(compression);
				pskAccepted = false;
				if (length > 0) {
					int extensionsLength = message.ReadInt16();
					short groupId = 0;
					short keyLength = 0;
					byte[] groupKey = null;
					int extensionLength = 0;
					for (; extensionsLength > 0; extensionsLength -= 4 + extensionLength) {
						int extensionType = message.ReadInt16();
						extensionLength = message.ReadInt16();
						switch (extensionType) {
						case 41:
							// The selected PSK index must be 0, since the client sends at most one
							// identity.
							if (message.ReadInt16() == 0) {
								pskAccepted = true;
							} else {
								FailWithAlert(47, "Invalid EXT_PRE_SHARED_KEY.");
							}
							break;
						case 44:
							// The cookie is kept in TrafficSecret and echoed in the next
							// ClientHello.
							pendingContext.TrafficSecret = message.ReadBytes(message.ReadInt16());
							break;
						case 51:
							if (helloRetry) {
								bool found = false;
								int selectedGroup = message.ReadInt16();
								string[] groupNames = StringUtil2.E("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
								for (int i = 0; i < groupNames.Length; i++) {
									if (selectedGroup == TlsHelper.GroupIdFromName(groupNames[i])) {
										found = true;
										break;
									}
								}
								if (!found) {
									FailWithAlert(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + selectedGroup);
								}
								pendingContext.ExpectedKeySize = selectedGroup;
							} else {
								// A second server share would find KeyBitsProvider already set and
								// is rejected. The share must match a group the client generated.
								if (pendingContext.KeyBitsProvider != null) {
									FailWithAlert(47, "The server sent more than one server_share entry.");
								}
								groupId = message.ReadInt16();
								this.Log("Selected Group: " + TlsHelper.GroupNameFromId(groupId));
								keyLength = message.ReadInt16();
								groupKey = message.ReadBytes(keyLength);
								LogBytes("group_key", groupKey);
								for (int i = 0; i < keyShares.Count; i++) {
									KeyExchange share = (KeyExchange)keyShares[i];
									if (share.Y() == groupId) {
										pendingContext.KeyBitsProvider = share;
										break;
									}
								}
								if (pendingContext.KeyBitsProvider == null) {
									FailWithAlert(47, "No matching group found.");
								}
							}
							break;
						default:
							message.ReadBytes(extensionLength);
							break;
						}
					}
					if (!helloRetry) {
						LogBytes("group_key", groupKey);
						pendingContext.KeyBitsProvider.uG(groupKey);
						DeriveHandshakeSecrets();
					}
				}
				// After a retry the transcript is rebuilt. The first ClientHello is replaced by
				// its synthetic message hash, the retry message just appended stays after it, and
				// a new ClientHello is sent.
				if (helloRetry) {
					pendingContext.SessionId = null;
					pendingContext.SetHashFromVersion();
					byte[] messages = handshakeMessages.GetBuffer();
					int helloLength = messages.Length - (message.GetDataLength() - 4 - 1);
					byte[] helloHash = pendingContext.ComputeHandshakeHash(handshakeMessages.GetSlice(0, helloLength));
					handshakeMessages.Clear();
					handshakeMessages.WriteInt8(254);
					handshakeMessages.WriteBytes(new byte[2]);
					handshakeMessages.WriteInt8(helloHash.Length);
					handshakeMessages.WriteBytes(helloHash);
					handshakeMessages.WriteRange(messages, helloLength, messages.Length - helloLength);
					SendClientHello();
					return;
				}
				state = 30;
				return;
			}
			int selectedSuite;
			byte compressionMethod;
			// With TLS 1.3 enabled, an older ServerHello whose random ends in the downgrade marker
			// for its version is rejected with fatal alert 47.
			if (SupportsTls13()) {
				byte[] marker = null;
				string warning = "";
				if (version == 771) {
					marker = TlsHelper.DowngradeMarkerTls13;
					warning = "tls 1.2 downgrade attack detected.";
				} else {
					marker = TlsHelper.DowngradeMarkerTls12;
					warning = "tls 1.1 downgrade attack detected.";
				}
				if (marker != null) {
					int offset = pendingContext.MasterSecret.Length - marker.Length;
					int index = marker.Length - 1;
					for (; index >= 0; index--) {
						if (marker[index] != pendingContext.MasterSecret[offset + index]) {
							break;
						}
					}
					if (index < 0) {
						FailWithAlert(47, warning);
					}
				}
			}
			sessionId = message.ReadBytes(message.ReadByte());
			length -= sessionId.Length + 1;
			selectedSuite = message.ReadInt16() & 65535;
			compressionMethod = message.ReadByte();
			length -= 3;
			pendingContext.SessionId = sessionId;
			pendingContext.PrimaryCipher.a(selectedSuite);
			pendingContext.PrimaryCipher.p(compressionMethod);
			pendingContext.SecondaryCipher.a(selectedSuite);
			pendingContext.SecondaryCipher.p(compressionMethod);
			pendingContext.SetHashFromVersion();
			if (length > 0) {
				int extensionsLength = message.ReadInt16();
				ParseServerHelloExtensions(message, extensionsLength);
			}
			this.Log(FormatSelectedVersion(pendingContext.ProtocolVersion));
			this.Log("Selected " + pendingContext.PrimaryCipher.dnq + " cipher suite");
			state = 1;
			pskAccepted = false;
			// A session ID matching the cached session means the server resumed it: keys are
			// derived from the cached master secret, and the server's ChangeCipherSpec and
			// Finished are expected next (state 8).
			if (this.session != null && sessionId.Length != 0 && this.session.f(sessionId)) {
				state = 8;
				this.DeriveKeys(pendingContext);
				if (keyLogFile.Length > 0 && pendingContext.ProtocolVersion != 772) {
					WriteKeyLog("CLIENT_RANDOM", pendingContext.ClientRandom, pendingContext.ServerRandom);
				}
				if (activeContext == null) {
					activeContext = pendingContext;
				} else {
					activeContext.CopyFrom(pendingContext);
				}
				pskAccepted = true;
				this.Log("Resuming previous SSL session.");
				return;
			}
		}

		/// <summary>
		/// Reads older-version ServerHello extensions: ALPN into negotiatedProtocol, extended
		/// master secret when options.cmq allows it, and anything else skipped.
		/// </summary>
		private void ParseServerHelloExtensions(PacketBuffer3 message, int length) {
			int extensionType, extensionLength = 0;
			for (; length > 0; length -= 4 + extensionLength) {
				extensionType = message.ReadInt16();
				extensionLength = message.ReadInt16();
				switch (extensionType) {
				case 16: {
						int listLength = message.ReadInt16();
						while (listLength > 0) {
							int nameLength = message.ReadByte();
							if (negotiatedProtocol.Length > 0) {
								negotiatedProtocol += ",";
							}
							negotiatedProtocol = StringUtil2.xR(message.ReadBytes(nameLength));
							listLength -= nameLength + 1;
						}
						break;
					}
				case 23:
					if (options.cmq) {
						extendedMasterSecret = true;
					}
					break;
				default:
					message.ReadBytes(extensionLength);
					break;
				}
			}
		}

		/// <summary>
		/// Peeks at supported_versions without consuming the message; the finally block restores
		/// the read position. The session ID, suite and compression are skipped to reach the
		/// extensions, and any parse error returns false.
		/// </summary>
		private bool TryGetSupportedVersion(PacketBuffer3 message, int[] version) {
			int position = message.GetPosition();
			try {
				message.ReadBytes(message.ReadByte());
				message.ReadInt16();
				message.ReadByte();
				if (message.GetRemaining() > 2) {
					int end = message.ReadInt16() + message.GetPosition();
					while (message.GetPosition() < end) {
						short extensionType = message.ReadInt16();
						int extensionLength = message.ReadInt16();
						if (extensionType == 43) {
							version[0] = message.ReadInt16();
							return true;
						}
						message.ReadBytes(extensionLength);
					}
				}
				return false;
			} catch (System.Exception) {
				return false;
			} finally {
				message.SetPosition(position);
			}
		}

		/// <summary>
		/// Reads the peer certificate list. The first entry becomes the peer certificate, and the
		/// whole chain is validated before the handshake goes on.
		/// </summary>
		private void OnCertificate(PacketBuffer3 message, int length) {
			this.Log("Certificate message received");
			// TLS 1.3 accepts it after a CertificateRequest (3) or after EncryptedExtensions (31).
			// Earlier versions accept it on a client in state 1 and on a server in state 3.
			if (isTls13) {
				if (state != 3 && state != 31) {
					UnexpectedMessage("Certificate");
				}
			} else if (clientMode && state != 1 || !clientMode && state != 3) {
				UnexpectedMessage("Certificate");
			}
			ObjectList3 certificates;
			int listLength, read;
			if (isTls13) {
				int contextLength = message.ReadByte();
				message.ReadBytes(contextLength);
			}
			certificates = new ObjectList3();
			listLength = message.ReadInt24();
			read = 0;
			while (read < listLength) {
				int certificateLength = message.ReadInt24();
				read += 3;
				if (certificateLength > 0) {
					byte[] certificate = message.ReadBytes(certificateLength);
					certificates.Add(certificate);
					read += certificateLength;
					if (isTls13) {
						int extensionsLength = message.ReadInt16();
						read += 2;
						if (extensionsLength > 0) {
							ObjectList3 types = new ObjectList3();
							ObjectList3 items = new ObjectList3();
							int extensionsRead = ReadExtensionList(message, 2, 2, 2, types, items);
							read += extensionsRead;
							if (extensionsLength != extensionsRead) {
								FailWithAlert(50, "Invalid contentLen");
							}
						}
					}
					if (this.IsResumed()) {
						break;
					}
				}
			}
			if (certificates.Count > 0) {
				pendingContext.PeerCertificate = new CertificateHandle((byte[])certificates[0]);
			}
			if (pendingContext.PeerCertificate == null && !clientMode && this.requireClientAuth) {
				throw new EdiException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
			}
			ValidateCertificateChain(pendingContext.PeerCertificate, certificates);
			// For key exchange kinds 13 and 14 the ECDH key comes from the certificate's public
			// key.
			if (pendingContext.PrimaryCipher.dnq.i() == 13 || pendingContext.PrimaryCipher.dnq.i() == 14) {
				KeyExchange keyExchange = KeyExchange.J();
				EcdhKeyExchange curve = (EcdhKeyExchange)keyExchange;
				SshKeyBlob key = (SshKeyBlob)CertificateHelper.p(pendingContext.PeerCertificate);
				curve.i(key);
				pendingContext.KeyBitsProvider = keyExchange;
			}
			// A server, or any TLS 1.3 peer, next expects CertificateVerify (state 4). A TLS
			// 1.2-or-lower client stays in state 1 for ServerKeyExchange.
			if (!clientMode || isTls13) {
				state = 4;
			}
			remoteSignatureScheme = pendingContext.PeerCertificate.GetKeyOid();
		}

		/// <summary>
		/// Checks the peer's signature over the transcript so far, which does not yet include this
		/// message.
		/// </summary>
		private void OnCertificateVerify(PacketBuffer3 message, int length) {
			this.Log("CertificateVerify message received");
			if (state != 4) {
				UnexpectedMessage("CertificateVerify");
			}
			string hashName = "";
			byte[] signature, messages;
			bool rsa;
			byte[] toVerify;
			// TLS 1.2 takes the hash from the high byte of the scheme, and TLS 1.3 stores the
			// whole scheme. GetHashName returns "" for unknown high bytes, which leaves the
			// defaults below in effect.
			if (pendingContext.IsTls12() || pendingContext.IsTls13()) {
				int scheme = message.ReadInt16();
				if (pendingContext.IsTls13()) {
					pendingContext.SignatureSchemeCode = scheme;
				} else {
					hashName = GetHashName(scheme);
				}
				if (debugEnabled) {
					this.LogDebug("CertificateVerify SignatureScheme:" + TlsHelper.SignatureSchemeName(scheme));
				}
			}
			signature = message.ReadBytes(message.ReadInt16());
			LogBytes("signature", signature);
			messages = this.GetHandshakeMessages();
			LogBytes("data for h2 : hsMessages", messages);
			rsa = pendingContext.PeerCertificate.GetKeyType() == 1;
			// Default hash: RSA uses "MD5SHA1", or SHA256 or SHA384 when HashAlgorithmIndex is 1
			// or 2; other keys use SHA1.
			if (hashName.Length == 0) {
				hashName = rsa ? "MD5SHA1" : "SHA1";
				if (rsa && pendingContext.HashAlgorithmIndex == 1) {
					hashName = "SHA256";
				}
				if (rsa && pendingContext.HashAlgorithmIndex == 2) {
					hashName = "SHA384";
				}
			}
			toVerify = null;
			if (pendingContext.IsSsl30()) {
				toVerify = this.ComputeSsl3Hash(null, pendingContext.ServerRandom, messages);
			} else {
				if (pendingContext.IsTls13()) {
					hashName = TlsHelper.SignatureHashName(pendingContext.SignatureSchemeCode);
					toVerify = pendingContext.ComputeCertificateVerify(messages, false);
				} else {
					toVerify = CryptoFactory.Lf(hashName).ComputeHash(messages);
				}
				LogBytes("toVerify", toVerify);
			}
			if (!pendingContext.VerifySignature(toVerify, signature, hashName)) {
				this.Log("Could not validate client certificate verify message");
				throw new EdiException(276, "Could not verify certificate verify signature");
			}
			remoteSignatureScheme = FormatSignatureScheme(pendingContext.PeerCertificate, hashName, false);
			state = 8;
		}

		/// <summary>
		/// Picks the parser by the key exchange kind from dnq.i(). Kinds 13 and 14 never carry a
		/// ServerKeyExchange, so receiving one is treated as unexpected.
		/// </summary>
		private void OnServerKeyExchange(PacketBuffer3 message, int length) {
			this.Log("ServerKeyExchange message received");
			if (state != 1) {
				UnexpectedMessage("ServerKeyExchange");
			}
			int keyExchangeKind = pendingContext.PrimaryCipher.dnq.i();
			switch (keyExchangeKind) {
			case 1:
			case 2:
				OnServerRsaKeyExchange(message, length);
				return;
			case 11:
			case 12:
			case 15:
				OnServerEcdhKeyExchange(message, length);
				return;
			case 13:
			case 14:
				UnexpectedMessage("ServerKeyExchange");
				return;
			default:
				OnServerDhKeyExchange(message, length);
				return;
			}
		}

		/// <summary>
		/// Handles a TLS 1.3 CertificateRequest, accepted only after EncryptedExtensions without a
		/// PSK. The request context is stored in RecordIv and echoed by SendCertificate.
		/// UseExtendedMasterSecret is set as the flag that a client certificate is requested.
		/// </summary>
		private void OnTls13CertificateRequest(PacketBuffer3 message, int length) {
			this.Log("CertificateRequest message received");
			if (state != 31) {
				UnexpectedMessage("CertificateRequest");
			}
			byte contextLength = message.ReadByte();
			length--;
			pendingContext.RecordIv = message.ReadBytes(contextLength);
			length -= contextLength;
			PacketBuffer3 extensions = new PacketBuffer3();
			int extensionsLength = message.ReadInt16();
			length -= 2;
			extensions.SetData(message.ReadBytes(extensionsLength));
			if (length < extensionsLength) {
				FailWithAlert(40, "Failed to parse the extensions of CertificateRequest.");
				return;
			}
			bool certSchemeSelected = false;
			while (length > 0) {
				int extensionType = extensions.ReadInt16();
				length -= 2;
				int extensionLength = extensions.ReadInt16();
				length = length - 2 - extensionLength;
				if (extensionLength > extensions.GetRemaining()) {
					FailWithAlert(40, "Invalid extension: bad length.");
					return;
				}
				// Both signature_algorithms (13) and signature_algorithms_cert (50) select the
				// first offered scheme our certificate supports. A choice from 50 is not
				// overwritten by a later 13.
				if (extensionType == 13 || extensionType == 50) {
					ObjectList3 offered = new ObjectList3();
					ReadIntList(extensions, 2, 2, offered);
					ObjectList3 usable = GetUsableSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
					if (usable.Count == 0) {
						FailWithAlert(40, "Invalid signature schemes: " + tls13SignatureAlgorithms);
					}
					int selected = 0;
					for (int i = 0; i < offered.Count; i++) {
						int scheme = (int)offered[i];
						for (int j = 0; j < usable.Count; j++) {
							if (scheme == (int)usable[j]) {
								selected = scheme;
								break;
							}
						}
						if (selected > 0) {
							break;
						}
					}
					if (selected == 0) {
						FailWithAlert(109, "No matching signature scheme.");
					}
					if (extensionType == 50) {
						if (debugEnabled) {
							this.LogDebug("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + TlsHelper.SignatureSchemeName(selected));
						}
						certSchemeSelected = true;
						pendingContext.CertificateSchemeId = selected;
					} else if (!certSchemeSelected) {
						if (debugEnabled) {
							this.LogDebug("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + TlsHelper.SignatureSchemeName(selected));
						}
						pendingContext.CertificateSchemeId = selected;
					}
				} else {
					extensions.Advance(extensionLength);
					this.Log("Unknown extention \"" + extensionType + "\" in the CertificateRequest, ignore it.");
				}
			}
			state = 3;
			pendingContext.UseExtendedMasterSecret = true;
		}

		/// <summary>
		/// Older-version CertificateRequest: the certificate types and the authority list are read
		/// and dropped, and the request is only recorded in UseExtendedMasterSecret.
		/// </summary>
		private void OnCertificateRequest(PacketBuffer3 message, int length) {
			this.Log("CertificateRequest message received");
			if (state != 1) {
				UnexpectedMessage("CertificateRequest");
			}
			int typeCount = message.ReadByte() & 65535;
			int authoritiesLength;
			for (int i = 0; i < typeCount; i++) {
				message.ReadByte();
			}
			authoritiesLength = message.ReadInt16();
			message.ReadBytes(authoritiesLength);
			pendingContext.UseExtendedMasterSecret = true;
		}

		/// <summary>
		/// Reads ECDHE parameters for named curves only (curve type 3). The bytes from start to the
		/// end of the public key are what the server signed.
		/// </summary>
		private void OnServerEcdhKeyExchange(PacketBuffer3 message, int length) {
			KeyExchange keyExchange = KeyExchange.J();
			int start = message.GetPosition();
			byte curveType = message.ReadByte();
			int paramsLength;
			byte[] serverParams;
			if (curveType == 3) {
				int groupId = message.ReadInt16() & 65535;
				this.Log("Selected Group: " + TlsHelper.GroupNameFromId(groupId));
				byte[] publicKey = message.ReadBytes(message.ReadByte() & 255);
				EcdhKeyExchange curve = (EcdhKeyExchange)keyExchange;
				curve.Y(groupId, false);
				curve.uG(publicKey);
			} else {
				throw new EdiException("Unsupported curve type: " + curveType);
			}
			paramsLength = message.GetPosition() - start;
			serverParams = message.GetSlice(start, paramsLength);
			if (!pendingContext.PrimaryCipher.dnq.YV()) {
				bool pss = false;
				string hashName = pendingContext.PrimaryCipher.dnq.YH() ? "MD5SHA1" : "SHA1";
				if (pendingContext.IsTls12()) {
					// The TLS 1.2 hash byte 1 to 6 names the hash directly. Otherwise the full
					// 16-bit scheme is matched against the PSS codes. Example: 0x0403 gives
					// SHA256, and 0x0804 (2052) gives SHA256 with PSS.
					int hashId = message.ReadByte();
					int scheme = hashId << 8 | message.ReadByte();
					if (hashId == 1) {
						hashName = "MD5";
					} else if (hashId == 2) {
						hashName = "SHA1";
					} else if (hashId == 3) {
						hashName = "SHA224";
					} else if (hashId == 4) {
						hashName = "SHA256";
					} else if (hashId == 5) {
						hashName = "SHA384";
					} else if (hashId == 6) {
						hashName = "SHA512";
					} else if (scheme == 2052 || scheme == 2057) {
						hashName = "SHA256";
						pss = true;
					} else if (scheme == 2053 || scheme == 2058) {
						hashName = "SHA384";
						pss = true;
					} else if (scheme == 2054 || scheme == 2059) {
						hashName = "SHA512";
						pss = true;
					} else {
						this.Log("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil2.xs(scheme));
					}
				}
				VerifyKeyExchangeSignature(serverParams, message, hashName, pss);
				remoteSignatureScheme = FormatSignatureScheme(pendingContext.PeerCertificate, hashName, pss);
			}
			pendingContext.KeyBitsProvider = keyExchange;
		}

		/// <summary>
		/// Reads finite-field DH parameters as three length-prefixed fields and rejects, with fatal
		/// alert 47, a U() value under 1024 bits unless weak keys are allowed. Example: a 96-byte
		/// value is 768 bits and is rejected.
		/// </summary>
		private void OnServerDhKeyExchange(PacketBuffer3 message, int length) {
			KeyExchange keyExchange = KeyExchange.E();
			int start = message.GetPosition();
			keyExchange.i(message.ReadBytes(message.ReadInt16()));
			keyExchange.Y(message.ReadBytes(message.ReadInt16()));
			keyExchange.uG(message.ReadBytes(message.ReadInt16()));
			if (!allowWeakKeys && keyExchange.U().Length * 8 < 1024) {
				SendAlert(2, 47);
				throw new EdiException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			int paramsLength = message.GetPosition() - start;
			byte[] serverParams = message.GetSlice(start, paramsLength);
			if (!pendingContext.PrimaryCipher.dnq.YV()) {
				bool pss = false;
				string hashName = pendingContext.PrimaryCipher.dnq.YH() ? "MD5SHA1" : "SHA1";
				if (pendingContext.IsTls12()) {
					int scheme = message.ReadInt16();
					if (pendingContext.PrimaryCipher.dnq.YH()) {
						hashName = "SHA256";
						if (pendingContext.HashAlgorithmIndex == 2) {
							hashName = "SHA384";
						}
					}
					// Known hash-signature pairs: 513 is 0x0201, 1025 is 0x0401 and 1537 is
					// 0x0601. The 2052-2054 and 2057-2059 codes select PSS.
					if (scheme == 513) {
						hashName = "SHA1";
					} else if (scheme == 1025) {
						hashName = "SHA256";
					} else if (scheme == 1537) {
						hashName = "SHA512";
					} else if (scheme == 2052 || scheme == 2057) {
						hashName = "SHA256";
						pss = true;
					} else if (scheme == 2053 || scheme == 2058) {
						hashName = "SHA384";
						pss = true;
					} else if (scheme == 2054 || scheme == 2059) {
						hashName = "SHA512";
						pss = true;
					} else {
						this.Log("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil2.xs(scheme));
					}
				}
				VerifyKeyExchangeSignature(serverParams, message, hashName, pss);
				remoteSignatureScheme = FormatSignatureScheme(pendingContext.PeerCertificate, hashName, pss);
			}
			pendingContext.KeyBitsProvider = keyExchange;
		}

		/// <summary>
		/// Reads a temporary RSA modulus and exponent, checks the server's signature over them, and
		/// keeps them for encrypting the pre-master secret.
		/// </summary>
		private void OnServerRsaKeyExchange(PacketBuffer3 message, int length) {
			System.Security.Cryptography.RSAParameters parameters;
			parameters = default(System.Security.Cryptography.RSAParameters);
			int start = message.GetPosition();
			parameters.Modulus = message.ReadBytes(message.ReadInt16());
			parameters.Exponent = message.ReadBytes(message.ReadInt16());
			int end = message.GetPosition();
			byte[] serverParams = message.GetSlice(start, end - start);
			bool pss = false;
			string hashName = pendingContext.PrimaryCipher.dnq.YH() ? "MD5SHA1" : "SHA1";
			if (pendingContext.IsTls12()) {
				int scheme = message.ReadInt16();
				if (pendingContext.PrimaryCipher.dnq.YH()) {
					hashName = "SHA256";
					if (pendingContext.HashAlgorithmIndex == 2) {
						hashName = "SHA384";
					}
				}
				if (scheme == 513) {
					hashName = "SHA1";
				} else if (scheme == 1025) {
					hashName = "SHA256";
				} else if (scheme == 1537) {
					hashName = "SHA512";
				} else if (scheme == 2052 || scheme == 2057) {
					hashName = "SHA256";
					pss = true;
				} else if (scheme == 2053 || scheme == 2058) {
					hashName = "SHA384";
					pss = true;
				} else if (scheme == 2054 || scheme == 2059) {
					hashName = "SHA512";
					pss = true;
				} else {
					this.Log("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + StringUtil2.xs(scheme));
				}
			}
			VerifyKeyExchangeSignature(serverParams, message, hashName, pss);
			pendingContext.SetRsaParameters(parameters);
			remoteSignatureScheme = FormatSignatureScheme(pendingContext.PeerCertificate, hashName, pss);
		}

		/// <summary>
		/// Sends the client's second flight in one batch: Certificate if requested,
		/// ClientKeyExchange (which derives the keys), CertificateVerify if requested,
		/// ChangeCipherSpec and Finished. State 8 then waits for the server's Finished.
		/// </summary>
		private void OnServerHelloDone(int length) {
			this.Log("ServerHelloDone message received");
			state = 8;
			BeginBatch();
			try {
				if (pendingContext.UseExtendedMasterSecret) {
					SendCertificate();
				}
				this.SendClientKeyExchange();
				if (pendingContext.UseExtendedMasterSecret) {
					SendCertificateVerify();
				}
				SendChangeCipherSpec();
				this.SendFinished(pendingContext);
			} finally {
				FlushBatch();
			}
		}

		/// <summary>
		/// Checks the peer's Finished against verify data computed with the peer's label over the
		/// transcript, which does not include this message yet. The value is kept for
		/// renegotiation_info.
		/// </summary>
		private void OnFinished(PacketBuffer3 message, int length) {
			if (rawHandshake) {
				SwitchReadContext();
			}
			if (state != 8) {
				UnexpectedMessage("Finished");
			}
			byte[] theirVerify = message.ReadBytes(length);
			LogBytes("theirVerify", theirVerify);
			byte[] label = activeContext.GetFinishedLabel(false);
			LogBytes("label", label);
			byte[] ourVerify = ComputeVerifyData(activeContext, label, false);
			LogBytes("ourVerify", ourVerify);
			if (!StringUtil2.z(ourVerify, theirVerify)) {
				SendAlert(2, 40);
				throw new EdiException(286, "Could not verify the Finished message received");
			}
			if (IsServer()) {
				serverVerifyData = theirVerify;
			} else {
				clientVerifyData = theirVerify;
			}
			this.Log("Finished message received and verified successfully");
		}

		/// <summary>
		/// A server accepts it in state 8, or in state 4 after a client Certificate, and dispatches
		/// by key exchange kind.
		/// </summary>
		private void OnClientKeyExchange(PacketBuffer3 message, int length) {
			if (state != 8 && state != 4) {
				UnexpectedMessage("ClientKeyExchange");
			}
			int keyExchangeKind = pendingContext.PrimaryCipher.dnq.i();
			switch (keyExchangeKind) {
			case 1:
			case 2:
				OnClientRsaKeyExchange(message, length);
				return;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				this.OnClientEcdhKeyExchange(message);
				return;
			default:
				OnClientDhKeyExchange(message, length);
				return;
			}
		}

		/// <summary>
		/// RSA key exchange on the server. Decryption failure and a wrong version prefix are
		/// handled the same way, with 48 replacement bytes from CryptoFactory.LV and no error here,
		/// so a bad value only shows up as a Finished mismatch.
		/// </summary>
		private void OnClientRsaKeyExchange(PacketBuffer3 message, int length) {
			this.Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			int encryptedLength = length;
			// TLS wraps the encrypted value in a 2-byte length; SSL 3.0 uses the whole message
			// body.
			if (pendingContext.IsTls10OrLater()) {
				encryptedLength = message.ReadInt16();
			}
			byte[] encrypted = message.ReadBytes(encryptedLength);
			byte[] preMasterSecret = null;
			try {
				preMasterSecret = pendingContext.EncryptWithPublicKey(encrypted);
			} catch (System.Exception) {
			}
			short major = (byte)(pendingContext.CipherSuiteId >> 8);
			short minor = (byte)(pendingContext.CipherSuiteId & 255);
			if (preMasterSecret == null || preMasterSecret[0] != major || preMasterSecret[1] != minor) {
				preMasterSecret = CryptoFactory.LV(48);
				this.Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			this.ComputeMasterSecret(preMasterSecret);
			this.Wipe(preMasterSecret);
		}

		/// <summary>
		/// A client DH public key is required, because fixed-DH certificates are not supported. The
		/// shared secret is stripped of one leading zero before master-secret derivation and wiped
		/// afterwards.
		/// </summary>
		private void OnClientDhKeyExchange(PacketBuffer3 message, int length) {
			this.Log("ClientKeyExchange with client's diffie-hellman public key received");
			byte[] publicKey = message.ReadBytes(message.ReadInt16());
			if (publicKey.Length != 0) {
				pendingContext.KeyBitsProvider.uG(publicKey);
			} else {
				if (pendingContext.PeerCertificate == null) {
					throw new EdiException(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new EdiException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			byte[] sharedSecret = pendingContext.KeyBitsProvider.Lj();
			this.ComputeMasterSecret(HandshakeContext.StripLeadingZero(sharedSecret));
			this.Wipe(sharedSecret);
		}

		private void OnClientEcdhKeyExchange(PacketBuffer3 message) {
			this.Log("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
			int keyLength = message.ReadByte() & 255;
			byte[] publicKey = message.ReadBytes(keyLength);
			if (publicKey.Length != 0) {
				pendingContext.KeyBitsProvider.uG(publicKey);
			} else {
				if (pendingContext.PeerCertificate == null) {
					throw new EdiException(276, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new EdiException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			byte[] sharedSecret;
			// For kinds 13 and 14 the server's own certificate key takes part in the exchange.
			if (pendingContext.PrimaryCipher.dnq.i() == 14 || pendingContext.PrimaryCipher.dnq.i() == 13) {
				SshKeyBlob key = (SshKeyBlob)CertificateHelper.p(localCertificate);
				((EcdhKeyExchange)pendingContext.KeyBitsProvider).Y(key);
			}
			sharedSecret = pendingContext.KeyBitsProvider.Lj();
			this.ComputeMasterSecret(sharedSecret);
			this.Wipe(sharedSecret);
		}

		/// <summary>
		/// Closes the handshake: it logs a summary, fills connectionInfo, derives the TLS 1.3
		/// resumption secret, clears the transcript, sets state 10 and signals completion.
		/// </summary>
		private void FinishHandshake() {
			string summary = "Negotiated SSL parameters:";
			summary += " Protocol: ";
			string protocol = "";
			switch (activeContext.ProtocolVersion) {
			case 768:
				protocol = "SSL3";
				break;
			case 769:
				protocol = "TLS1";
				break;
			case 770:
				protocol = "TLS1.1";
				break;
			case 771:
				protocol = "TLS1.2";
				break;
			case 772:
				protocol = "TLS1.3";
				break;
			default:
				protocol = "";
				break;
			}
			summary += protocol;
			CipherState cipher = activeContext.PrimaryCipher.dnq;
			summary = summary + " Cipher: " + cipher.U() + " Cipher strength: " + cipher.b() * 8;
			if (!cipher.HT()) {
				summary = summary + " Hash: " + cipher.HM();
				summary = summary + " Hash Strength: " + StringUtil2.GV(cipher.R(), 4);
			}
			string keyExchange = "";
			if (isTls13) {
				keyExchange = TlsHelper.GroupNameFromId(activeContext.KeyBitsProvider.Y());
			} else {
				keyExchange = cipher.n();
			}
			summary = summary + " Key exchange: " + keyExchange + " Key exchange strength: " + activeContext.GetKeyBits();
			if (isTls13) {
				summary = summary + " Local Signature scheme: " + (activeContext.CertificateSchemeId == 0 ? "None" : TlsHelper.SignatureSchemeName(activeContext.CertificateSchemeId));
				summary = summary + " Remote Signature scheme: " + (activeContext.SignatureSchemeCode == 0 ? "None" : TlsHelper.SignatureSchemeName(activeContext.SignatureSchemeCode));
			} else {
				summary = summary + " Local Signature scheme: " + (localSignatureScheme.Length == 0 ? "None" : localSignatureScheme);
				summary = summary + " Remote Signature scheme: " + (remoteSignatureScheme.Length == 0 ? "None" : remoteSignatureScheme);
			}
			DictionaryUtil.h(connectionInfo, "SSLNegotiatedVersion", protocol);
			DictionaryUtil.h(connectionInfo, "SSLNegotiatedCipher", cipher.U());
			DictionaryUtil.h(connectionInfo, "SSLNegotiatedCipherSuite", cipher.Hp());
			DictionaryUtil.h(connectionInfo, "SSLNegotiatedKeySize", (cipher.b() * 8).ToString());
			DictionaryUtil.h(connectionInfo, "SSLNegotiatedKeyExchange", keyExchange);
			DictionaryUtil.h(connectionInfo, "SSLNegotiatedKeyExchangeSize", activeContext.GetKeyBits().ToString());
			// The TLS 1.3 resumption master secret is derived from the master secret and the
			// transcript through the client Finished and stored in ServerVerifyData. A session
			// object is created so that later tickets can be stored.
			if (isTls13) {
				try {
					byte[] hash = activeContext.ComputeHandshakeHash(handshakeMessages.ToArray());
					activeContext.ServerVerifyData = CipherState.a(activeContext.PrimaryCipher.dnq.Hn(), activeContext.ServerRandom, TlsHelper.ResMasterLabel, hash, TlsHelper.EmptyBytes);
				} catch (System.Exception ex) {
					throw new EdiException(ex);
				}
				if (this.session == null) {
					this.session = new TlsSession(EmptyBytes.hmj, EmptyBytes.hmj);
				}
			}
			this.Log(summary);
			handshakeMessages = null;
			state = 10;
			activeContext.IsResumed = false;
			// When options.cmr is set and the session was not resumed, completion is signalled
			// with error 293 instead of success.
			if (options.cmr && !pskAccepted) {
				this.CompleteHandshake(new EdiException(293, "TLS session is not resumed"));
				return;
			}
			// The end of a renegotiation does not signal completion again.
			if (renegotiating) {
				renegotiating = false;
				this.Log("Rehandshake done");
				return;
			}
			this.CompleteHandshake(null);
		}

		/// <summary>
		/// Sends fatal alert 10 and throws with the message name.
		/// </summary>
		private void UnexpectedMessage(string messageName) {
			SendAlert(2, 10);
			this.Log("Unexpected " + messageName + " message received from peer. Aborting.");
			throw new EdiException(276, messageName);
		}

		/// <summary>
		/// The SSL 2.0-framed hello is used only when SSL 3.0 is enabled and TLS 1.3 is not.
		/// </summary>
		private void SendInitialHello() {
			if (this.SupportsSsl3() && !SupportsTls13()) {
				this.SendSsl2ClientHello();
				return;
			}
			SendClientHello();
		}

		/// <summary>
		/// Builds an SSL 2.0-framed client hello. The 15-bit length has its top bit set, suites are
		/// 3 bytes each, and the 16-byte challenge is the second half of ClientRandom, whose first
		/// half is zeroed so both sides use the same 32-byte random.
		/// </summary>
		private void SendSsl2ClientHello() {
			state = 0;
			partialHandshake = null;
			handshakeMessages = new PacketBuffer3();
			pendingContext = CreateContext();
			PacketBuffer3 message = new PacketBuffer3();
			message.WriteUInt16(0);
			message.WriteByte(1);
			pendingContext.CipherSuiteId = GetHighestVersion();
			message.WriteInt16(pendingContext.CipherSuiteId);
			this.Log(FormatEnabledVersions());
			int[] cipherSuites = CipherState.Y(cipherFilter, pendingContext.CipherSuiteId, allowWeakKeys, enabledVersions, EmptyBytes.hmp);
			byte[] sessionId = pendingContext.SessionId;
			if (sessionId == null) {
				sessionId = EmptyBytes.hmj;
			}
			message.WriteUInt16(cipherSuites.Length * 3);
			message.WriteUInt16(sessionId.Length);
			message.WriteUInt16(16);
			int recordLength;
			for (int i = 0; i < cipherSuites.Length; i++) {
				message.WriteUInt24(cipherSuites[i]);
			}
			this.Log(FormatCipherSuites(cipherSuites));
			message.WriteBytes(sessionId);
			for (int i = 0; i < 16; i++) {
				pendingContext.ClientRandom[i] = 0;
			}
			message.WriteRange(pendingContext.ClientRandom, 16, 16);
			recordLength = message.GetDataLength() - 2;
			// Example: 46 bytes after the header gives 46 | 32768 = 0x802E.
			recordLength = recordLength & 32767 | 32768;
			message.SetShort(0, recordLength);
			handshakeMessages.WriteRange(message.GetBuffer(), 2, message.GetDataLength() - 2);
			this.Transmit(message);
			this.Log("ClientHello (SSL2) message sent");
		}

		/// <summary>
		/// Sends a ClientHello. Transcript and context are kept only for the retry after a
		/// HelloRetryRequest. Groups and shares are cleared so that BuildClientExtensions makes
		/// them again, once, and PreparePskBinder and the final build then reuse them.
		/// </summary>
		private void SendClientHello() {
			state = 0;
			partialHandshake = null;
			if (handshakeMessages == null || !SupportsTls13() || pendingContext != null && !pendingContext.IsResumed) {
				handshakeMessages = new PacketBuffer3();
				pendingContext = CreateContext();
			}
			// The legacy version field holds at most 771; TLS 1.3 is offered through
			// supported_versions.
			pendingContext.CipherSuiteId = GetHighestVersion();
			if (!isTls13 && !pendingContext.IsResumed) {
				pendingContext.ProtocolVersion = pendingContext.CipherSuiteId;
			}
			int maxVersion;
			if (!SupportsTls13()) {
				maxVersion = pendingContext.CipherSuiteId;
			} else {
				maxVersion = 772;
			}
			offeredCipherSuites = CipherState.Y(cipherFilter, maxVersion, allowWeakKeys, enabledVersions, EmptyBytes.hmp);
			this.Log(FormatEnabledVersions());
			this.Log(FormatCipherSuites(offeredCipherSuites));
			supportedGroupIds.Clear();
			keyShares.Clear();
			if (SupportsTls13() && CanResumeSession() && this.session.i().Length != 0 && this.session.D()) {
				this.PreparePskBinder();
			}
			PacketBuffer3 message = this.BuildClientHello();
			if (debugEnabled) {
				LogBytes("ClientHello", message.ToArray());
			}
			SendHandshakeMessage(message);
			this.Log("ClientHello message sent");
		}

		/// <summary>
		/// Assembles the hello body: version, random, session ID, suites, a single null compression
		/// method, then the extension block.
		/// </summary>
		private PacketBuffer3 BuildClientHello() {
			PacketBuffer3 message = CreateHandshakeHeader(1);
			message.WriteInt16(pendingContext.CipherSuiteId);
			message.WriteBytes(pendingContext.ClientRandom);
			if (pendingContext.SessionId != null) {
				message.WriteInt8(pendingContext.SessionId.Length);
				message.WriteBytes(pendingContext.SessionId);
			} else {
				message.WriteInt8(0);
			}
			message.WriteUInt16(offeredCipherSuites.Length * 2);
			PacketBuffer3 extensions;
			for (int i = 0; i < offeredCipherSuites.Length; i++) {
				message.WriteUInt16(offeredCipherSuites[i]);
			}
			message.WriteInt8(1);
			message.WriteInt8(0);
			extensions = this.BuildClientExtensions();
			message.WriteUInt16(extensions.GetDataLength());
			if (extensions.GetDataLength() > 0) {
				message.WriteBytes(extensions.ToArray());
			}
			return message;
		}

		/// <summary>
		/// Writes type, total length, then the data with its own 1- or 2-byte length prefix.
		/// Example: 4 bytes of data with lengthSize 1 gives type, 5, 4, then the data.
		/// </summary>
		private void WriteExtension(PacketBuffer3 target, int extensionType, byte[] data, int lengthSize) {
			target.WriteUInt16(extensionType);
			target.WriteUInt16(data.Length + lengthSize);
			if (lengthSize == 1) {
				target.WriteInt8(data.Length);
			} else {
				target.WriteUInt16(data.Length);
			}
			target.WriteBytes(data);
		}

		private PacketBuffer3 BuildClientExtensions() {
			PacketBuffer3 extensions = new PacketBuffer3();
			// TLS 1.3 offers: supported_versions listing 772 first and then each lower enabled
			// version, supported_groups, key_share, the cookie on a retry, and
			// psk_key_exchange_modes.
			if (SupportsTls13()) {
				PacketBuffer3 versions = new PacketBuffer3();
				offeredVersions.Clear();
				versions.WriteUInt16(772);
				offeredVersions.Add(772);
				if (this.SupportsTls12()) {
					versions.WriteUInt16(771);
					offeredVersions.Add(771);
				}
				if (SupportsTls11()) {
					versions.WriteUInt16(770);
					offeredVersions.Add(770);
				}
				if (SupportsTls10()) {
					versions.WriteUInt16(769);
					offeredVersions.Add(769);
				}
				if (this.SupportsSsl3()) {
					versions.WriteUInt16(768);
					offeredVersions.Add(768);
				}
				WriteExtension(extensions, 43, versions.ToArray(), 1);
				PacketBuffer3 groups, shares;
				if (keyShares.Count == 0 || supportedGroupIds.Count == 0) {
					foreach (string groupName in StringUtil2.E(tls13Groups, ",", true, false)) {
						if (!EmptyBytes.hmp || "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(groupName)) {
							int groupId = TlsHelper.GroupIdFromName(groupName);
							supportedGroupIds.Add(groupId);
							bool sendShare = keyShareGroups.Contains(groupName);
							// On a retry only the group the server asked for gets a share, and the
							// loop stops there, so later groups are left out of supported_groups
							// as well.
							if (pendingContext.IsResumed) {
								sendShare = groupId == pendingContext.ExpectedKeySize;
							}
							if (sendShare) {
								KeyExchange share;
								if (IsNamedCurve(groupId)) {
									share = KeyExchange.J();
									EcdhKeyExchange curve = (EcdhKeyExchange)share;
									curve.Y(groupId, true);
									curve.Y();
								} else {
									share = KeyExchange.E();
									share.Y(false, groupId, true);
								}
								keyShares.Add(share);
								if (pendingContext.IsResumed) {
									break;
								}
							}
						}
					}
				}
				groups = new PacketBuffer3();
				shares = new PacketBuffer3();
				for (int i = 0; i < supportedGroupIds.Count; i++) {
					groups.WriteUInt16((int)supportedGroupIds[i]);
				}
				for (int i = 0; i < keyShares.Count; i++) {
					KeyExchange share = (KeyExchange)keyShares[i];
					shares.WriteUInt16(share.Y());
					byte[] publicKey = share.Lm();
					shares.WriteUInt16(publicKey.Length);
					shares.WriteBytes(publicKey);
					LogBytes("send keyshare pbk", publicKey);
				}
				WriteExtension(extensions, 10, groups.ToArray(), 2);
				WriteExtension(extensions, 51, shares.ToArray(), 2);
				if (SupportsTls13() && pendingContext.IsResumed && pendingContext.TrafficSecret != null) {
					WriteExtension(extensions, 44, pendingContext.TrafficSecret, 2);
				}
				{
					PacketBuffer3 modes = new PacketBuffer3();
					modes.WriteInt8(1);
					WriteExtension(extensions, 45, modes.ToArray(), 1);
				}
			}
			// IsIpAddress returns true only for strings that do not parse as an address, so a host
			// name gets a server_name extension and a literal address does not.
			if (IsIpAddress(this.serverName)) {
				byte[] hostBytes = StringUtil2.xW(this.serverName);
				extensions.WriteUInt16(0);
				extensions.WriteUInt16(hostBytes.Length + 1 + 2 + 2);
				extensions.WriteUInt16(hostBytes.Length + 1 + 2);
				extensions.WriteInt8(0);
				extensions.WriteUInt16(hostBytes.Length);
				extensions.WriteBytes(hostBytes);
			}
			if (SupportsTls13()) {
				PacketBuffer3 schemes = new PacketBuffer3();
				string[] schemeNames = StringUtil2.E(tls13SignatureAlgorithms, ",", true, false);
				for (int i = 0; i < schemeNames.Length; i++) {
					schemes.WriteUInt16(TlsHelper.SignatureSchemeId(schemeNames[i]));
				}
				WriteExtension(extensions, 13, schemes.ToArray(), 2);
			} else {
				// Without TLS 1.3, EC groups and point formats are added only when an offered
				// suite passes CipherState.CX. TLS 1.2 adds its hash-signature pairs.
				if (CipherState.CX(offeredCipherSuites)) {
					PacketBuffer3 groups = new PacketBuffer3();
					foreach (string groupName in StringUtil2.E(tls12Groups, ",", true, false)) {
						int groupId = TlsHelper.GroupIdFromName(groupName);
						groups.WriteUInt16(groupId);
					}
					WriteExtension(extensions, 10, groups.ToArray(), 2);
					groups.Clear();
					for (int i = 0; i < ecPointFormats.Length; i++) {
						groups.WriteInt8(ecPointFormats[i]);
					}
					WriteExtension(extensions, 11, groups.ToArray(), 1);
				}
				if (this.SupportsTls12() && !StringUtil2.TQ(tls12SignatureAlgorithms)) {
					byte[] algorithms = ParseSignatureAlgorithms(tls12SignatureAlgorithms);
					if (algorithms.Length != 0) {
						extensions.WriteUInt16(13);
						extensions.WriteUInt16(algorithms.Length + 2);
						extensions.WriteUInt16(algorithms.Length);
						extensions.WriteBytes(algorithms);
					}
				}
			}
			if (!StringUtil2.TQ(applicationProtocols)) {
				string[] protocols = StringUtil2.Gx(applicationProtocols, ",");
				if (protocols.Length != 0) {
					PacketBuffer3 protocolList = new PacketBuffer3();
					byte[] protocolBytes;
					for (int i = 0; i < protocols.Length; i++) {
						// Protocol names longer than 255 characters are skipped, since each name
						// has a one-byte length.
						if (protocols[i].Length <= 255) {
							protocolList.WriteByte((byte)(protocols[i].Length & 255));
							protocolList.WriteBytes(StringUtil2.xI(protocols[i]));
						}
					}
					protocolBytes = protocolList.ToArray();
					extensions.WriteUInt16(16);
					extensions.WriteUInt16(protocolBytes.Length + 2);
					extensions.WriteUInt16(protocolBytes.Length);
					extensions.WriteBytes(protocolBytes);
				}
			}
			if (options.cmq) {
				extensions.WriteBytes(new byte[]{0, 23, 0, 0});
			}
			if (secureRenegotiation && !SupportsTls13()) {
				WriteExtension(extensions, 65281, clientVerifyData, 1);
			}
			if (rawHandshake && sessionTicket != null) {
				extensions.WriteUInt16(57);
				extensions.WriteUInt16(sessionTicket.Length);
				extensions.WriteBytes(sessionTicket);
			}
			if (extraExtensions != null && extraExtensions.Length != 0) {
				extensions.WriteBytes(extraExtensions);
			}
			// pre_shared_key is written last, because the binder is computed over everything
			// before it. Without a PSK-capable session, a ticket goes in session_ticket (35), and
			// with no session an empty session_ticket is sent.
			if (CanResumeSession() && this.session.i().Length != 0) {
				if (this.session.D()) {
					byte[] ticket = this.session.i();
					PacketBuffer3 psk = new PacketBuffer3();
					psk.WriteUInt16(2 + ticket.Length + 4);
					psk.WriteUInt16(ticket.Length);
					psk.WriteBytes(ticket);
					psk.WriteUInt32(ticketAgeAdd);
					psk.WriteUInt16(1 + pskBinder.Length);
					psk.WriteInt8(pskBinder.Length);
					psk.WriteBytes(pskBinder);
					extensions.WriteUInt16(41);
					extensions.WriteUInt16(psk.GetDataLength());
					extensions.WriteBytes(psk.ToArray());
				} else {
					extensions.WriteUInt16(35);
					extensions.WriteUInt16(this.session.i().Length);
					extensions.WriteBytes(this.session.i());
				}
			} else {
				extensions.WriteBytes(new byte[]{0, 35, 0, 0});
			}
			return extensions;
		}

		/// <summary>
		/// In TLS 1.3, legacy version 771 goes in the header and the real version in
		/// supported_versions, next to key_share and the chosen PSK index. Older versions add point
		/// formats for EC suites, renegotiation_info and extended master secret when negotiated.
		/// </summary>
		private void SendServerHello(HandshakeContext context) {
			bool tls13Version = HandshakeContext.IsTls13Version(context.ProtocolVersion);
			PacketBuffer3 message = CreateHandshakeHeader(2);
			if (tls13Version) {
				message.WriteUInt16(771);
			} else {
				message.WriteInt16(context.ProtocolVersion);
			}
			// The server random, with a downgrade marker if one was set, comes from the
			// MasterSecret field.
			message.WriteBytes(context.MasterSecret);
			message.WriteInt8(context.SessionId.Length);
			message.WriteBytes(context.SessionId);
			int cipherSuite = context.PrimaryCipher.dnq.Hz();
			message.WriteUInt16(cipherSuite);
			PacketBuffer3 extensions = new PacketBuffer3();
			int extensionsLength;
			if (isTls13) {
				message.WriteInt8(context.PrimaryCipher.n());
				extensions.WriteUInt16(51);
				PacketBuffer3 share = new PacketBuffer3();
				share.WriteUInt16(context.KeyBitsProvider.Y());
				byte[] publicKey = context.KeyBitsProvider.Lm();
				share.WriteUInt16(publicKey.Length);
				share.WriteBytes(publicKey);
				extensions.WriteUInt16(share.GetDataLength());
				extensions.WriteBytes(share.ToArray());
				share.Clear();
				share.WriteInt16(context.ProtocolVersion);
				extensions.WriteUInt16(43);
				extensions.WriteUInt16(share.GetDataLength());
				extensions.WriteBytes(share.ToArray());
				if (this.selectedPsk >= 0) {
					extensions.WriteUInt16(41);
					extensions.WriteUInt16(2);
					extensions.WriteUInt16(this.selectedPsk);
				}
			} else {
				message.WriteInt8(context.PrimaryCipher.n());
				if (CipherState.Ck(cipherSuite)) {
					PacketBuffer3 formats = new PacketBuffer3();
					for (int i = 0; i < ecPointFormats.Length; i++) {
						formats.WriteInt8(ecPointFormats[i]);
					}
					WriteExtension(extensions, 11, formats.ToArray(), 1);
				}
				if (secureRenegotiation) {
					// The first handshake echoes an empty renegotiation_info. A renegotiation
					// echoes the value StringUtil2.GS builds from the client and server verify
					// data.
					if (clientVerifyData.Length == 0) {
						WriteExtension(extensions, 65281, EmptyBytes.hmj, 1);
					} else {
						WriteExtension(extensions, 65281, StringUtil2.GS(clientVerifyData, serverVerifyData), 1);
					}
				}
				if (extendedMasterSecret) {
					extensions.WriteBytes(new byte[]{0, 23, 0, 0});
				}
			}
			extensionsLength = extensions.GetDataLength();
			if (extensionsLength > 0) {
				message.WriteUInt16(extensionsLength);
				message.WriteBytes(extensions.ToArray());
			}
			SendHandshakeMessage(message);
			if (debugEnabled) {
				LogBytes("ServerHello", message.ToArray());
			}
			this.Log("ServerHello message sent");
		}

		private void SendServerHelloDone() {
			PacketBuffer3 message = CreateHandshakeHeader(14);
			SendHandshakeMessage(message);
			this.Log("ServerHelloDone message sent");
		}

		/// <summary>
		/// Requests a client certificate for TLS 1.2 or lower. It lists types 1 and 2, the
		/// hash-signature pairs for TLS 1.2, and authority names from CertificateStore, stopping
		/// once the message would exceed 16384 bytes. State 3 then waits for the client's
		/// Certificate.
		/// </summary>
		private void SendCertificateRequest() {
			PacketBuffer3 message = CreateHandshakeHeader(13);
			message.WriteInt8(2);
			message.WriteInt8(1);
			message.WriteInt8(2);
			ObjectList3 authorities;
			int lengthPosition, authoritiesLength;
			if (pendingContext.IsTls12()) {
				byte[] algorithms = ParseSignatureAlgorithms("sha256-rsa,sha1-dsa");
				message.WriteUInt16(algorithms.Length);
				message.WriteBytes(algorithms);
			}
			CertificateStore store = new CertificateStore();
			authorities = store.GetCertificates();
			lengthPosition = message.GetPosition();
			// A zero placeholder for the authorities length; it is patched once the list is
			// written.
			message.WriteUInt16(0);
			authoritiesLength = 0;
			for (int i = 0; i < authorities.Count; i++) {
				byte[] authority = (byte[])authorities[i];
				if (message.GetPosition() + authority.Length + 2 > 16384) {
					this.Log("CA certificates list exceeds 16K. The list will be truncated.");
					break;
				}
				message.WriteUInt16(authority.Length);
				message.WriteBytes(authority);
				authoritiesLength += authority.Length + 2;
			}
			message.SetShort(lengthPosition, authoritiesLength);
			SendHandshakeMessage(message);
			state = 3;
			this.Log("CertificateRequest message sent");
		}

		/// <summary>
		/// Sends the TLS 1.3 request with the context from RecordIv (empty when null) and a
		/// signature_algorithms extension built from the configured list.
		/// </summary>
		private void SendTls13CertificateRequest() {
			PacketBuffer3 message = CreateHandshakeHeader(13);
			int contextLength = pendingContext.RecordIv != null ? pendingContext.RecordIv.Length : 0;
			message.WriteInt8(contextLength);
			if (contextLength > 0) {
				message.WriteBytes(pendingContext.RecordIv);
			}
			PacketBuffer3 extensions = new PacketBuffer3();
			extensions.WriteUInt16(13);
			string[] schemeNames = StringUtil2.E(tls13SignatureAlgorithms, ",", true, false);
			extensions.WriteUInt16(schemeNames.Length * 2 + 2);
			extensions.WriteUInt16(schemeNames.Length * 2);
			for (int i = 0; i < schemeNames.Length; i++) {
				extensions.WriteUInt16(TlsHelper.SignatureSchemeId(schemeNames[i]));
			}
			message.WriteUInt16(extensions.GetDataLength());
			message.WriteBytes(extensions.ToArray());
			SendHandshakeMessage(message);
			this.Log("CertificateRequest message sent");
		}

		/// <summary>
		/// Sends ChangeCipherSpec under the current write keys, saves the session (kept on a
		/// client, stored in the cache on a server), and only then activates the pending write
		/// cipher so that the next record is protected.
		/// </summary>
		private void SendChangeCipherSpec() {
			PacketBuffer3 message = new PacketBuffer3();
			message.WriteInt8(1);
			this.SendRecord(20, pendingContext.ProtocolVersion, message);
			if (clientMode) {
				this.session = new TlsSession(pendingContext.SessionId, pendingContext.ServerRandom);
				this.session.l(this.serverName);
			} else {
				this.StoreSession(new TlsSession(pendingContext.SessionId, pendingContext.ServerRandom));
			}
			// A server, or a client on its first handshake, makes the pending context active. A
			// renegotiating client only swaps the write cipher.
			if (!clientMode || activeContext == null) {
				activeContext = pendingContext;
			}
			activeContext.SecondaryCipher = pendingContext.SecondaryCipher;
			activeContext.SecondaryCipher.o();
			this.Log("ChangeCipherSpec message sent. Switching write context");
		}

		/// <summary>
		/// Computes verify data with our own label over the transcript, before SendHandshakeMessage
		/// appends this Finished. The value is kept for renegotiation_info.
		/// </summary>
		private void SendFinished(HandshakeContext context) {
			byte[] label = context.GetFinishedLabel(true);
			PacketBuffer3 message = CreateHandshakeHeader(20);
			if (IsServer()) {
				clientVerifyData = ComputeVerifyData(context, label, true);
				message.WriteBytes(clientVerifyData);
			} else {
				serverVerifyData = ComputeVerifyData(context, label, true);
				message.WriteBytes(serverVerifyData);
			}
			SendHandshakeMessage(message);
			this.Log("Finished message sent");
		}

		/// <summary>
		/// Switches TLS 1.3 traffic to application keys. The suite is re-applied to both cipher
		/// contexts, then keys and IVs come from the fields DeriveApplicationSecrets filled.
		/// </summary>
		private void ActivateTrafficKeys(HandshakeContext context) {
			context.PrimaryCipher.a(context.PrimaryCipher.dnq.Hz());
			context.SecondaryCipher.a(context.SecondaryCipher.dnq.Hz());
			context.SetReadKeys(context.ServerFinishedVerify, context.PremasterSecret);
			context.SetWriteKeys(context.EarlyDataSecret, context.HandshakeHash);
			context.SetKeySecrets(context.PremasterSecret, context.HandshakeHash);
			context.PrimaryCipher.o();
			context.SecondaryCipher.o();
		}

		private void SendAlert(int level, int description) {
			PacketBuffer3 alert = new PacketBuffer3(2);
			alert.WriteInt8(level);
			alert.WriteInt8(description);
			// Needs at least one context; the pending one wins when both exist.
			short version = pendingContext != null ? pendingContext.ProtocolVersion : activeContext.ProtocolVersion;
			this.SendRecord(21, version, alert);
		}

		private byte[] GetHandshakeMessages() {
			return handshakeMessages.ToArray();
		}

		/// <summary>
		/// Sends the local chain, or an empty list when there is no certificate. A chain of more
		/// than one certificate is sent without its last element; example: three certificates send
		/// the first two. TLS 1.3 adds the request context and empty per-certificate extensions.
		/// </summary>
		private void SendCertificate() {
			PacketBuffer3 message = CreateHandshakeHeader(11);
			if (isTls13) {
				message.WriteInt8(pendingContext.RecordIv == null ? 0 : pendingContext.RecordIv.Length);
				if (pendingContext.RecordIv != null) {
					message.WriteBytes(pendingContext.RecordIv);
				}
			}
			if (localCertificate == null) {
				message.WriteUInt24(0);
				if (pendingContext.IsClient && pendingContext.UseExtendedMasterSecret) {
					this.Log("Client certificate is not specified.");
				}
			} else {
				PacketBuffer3 certificates = new PacketBuffer3();
				CertificateHandle[] chain = null;
				try {
					chain = localCertificate.GetChain(certChainPolicy);
				} catch (EdiException) {
					ReportWarning(279, "Could not get certificate chain for our certificate");
					chain = new CertificateHandle[]{localCertificate};
				}
				for (int i = 0; chain != null && i < chain.Length; i++) {
					if (i == chain.Length - 1 && i > 0) {
						break;
					}
					byte[] encoded = chain[i].GetRawCertificate();
					if (encoded != null && encoded.Length != 0) {
						certificates.WriteUInt24(encoded.Length);
						certificates.WriteBytes(encoded);
						if (isTls13) {
							certificates.WriteUInt16(0);
						}
					}
				}
				message.WriteUInt24(certificates.GetDataLength());
				message.WriteRange(certificates.GetBuffer(), 0, certificates.GetDataLength());
				localSignatureScheme = localCertificate.GetKeyOid();
			}
			SendHandshakeMessage(message);
			if (localCertificate != null) {
				this.Log("Certificate sent to peer");
			}
		}

		/// <summary>
		/// Picks the ServerKeyExchange by key exchange kind. Kind 2 sends one only when
		/// NeedsLargeRsaKey holds, kinds 5 to 10 use DH, kinds 11, 12 and 15 use ECDHE, and the
		/// rest send nothing.
		/// </summary>
		private void SendServerKeyExchange() {
			switch (pendingContext.PrimaryCipher.dnq.i()) {
			case 2:
				if (pendingContext.NeedsLargeRsaKey()) {
					this.SendRsaServerKeyExchange();
				}
				return;
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
				SendDhServerKeyExchange();
				return;
			case 11:
			case 12:
			case 15:
				this.SendEcdhServerKeyExchange();
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Sends a temporary RSA key signed over both randoms plus the parameters. TLS 1.2 names
		/// the hash-signature pair picked by HashAlgorithmIndex.
		/// </summary>
		private void SendRsaServerKeyExchange() {
			System.Security.Cryptography.RSAParameters parameters = HandshakeContext.GetDefaultRsaParameters();
			byte[] modulus = HandshakeContext.StripLeadingZero(parameters.Modulus);
			byte[] exponent = HandshakeContext.StripLeadingZero(parameters.Exponent);
			pendingContext.SetRsaParameters(parameters);
			PacketBuffer3 keyParams = new PacketBuffer3(modulus.Length + exponent.Length + 4);
			keyParams.WriteUInt16(modulus.Length);
			keyParams.WriteBytes(modulus);
			keyParams.WriteUInt16(exponent.Length);
			keyParams.WriteBytes(exponent);
			byte[] serverParams = keyParams.ToArray();
			PacketBuffer3 message = CreateHandshakeHeader(12);
			message.WriteBytes(serverParams);
			bool rsa = pendingContext.PrimaryCipher.dnq.YH();
			string hashName = rsa ? "MD5SHA1" : "SHA1";
			byte[] signature;
			if (pendingContext.IsTls12()) {
				string algorithm = "sha1";
				if (rsa && pendingContext.HashAlgorithmIndex == 1) {
					algorithm = "sha256";
					hashName = "SHA256";
				}
				if (rsa && pendingContext.HashAlgorithmIndex == 2) {
					algorithm = "sha384";
					hashName = "SHA384";
				}
				message.WriteBytes(ParseSignatureAlgorithms(algorithm + (rsa ? "-rsa" : "-dsa")));
			}
			signature = SignKeyExchange(serverParams, hashName);
			message.WriteUInt16(signature.Length);
			message.WriteBytes(signature);
			SendHandshakeMessage(message);
			this.Log("ServerKeyExchange message with ephemeral RSA keys sent");
			localSignatureScheme = FormatSignatureScheme(pendingContext.LocalCertificate, hashName, false);
		}

		/// <summary>
		/// Generates DH parameters of dhKeySize and sends prime, generator and public value, each
		/// stripped of one leading zero. The message is signed unless the suite is anonymous
		/// (YV()).
		/// </summary>
		private void SendDhServerKeyExchange() {
			KeyExchange keyExchange = KeyExchange.x();
			keyExchange.Y(pendingContext.PrimaryCipher.dnq.Ys(), dhKeySize, false);
			byte[] prime = HandshakeContext.StripLeadingZero(keyExchange.U());
			byte[] generator = keyExchange.i();
			byte[] publicKey = HandshakeContext.StripLeadingZero(keyExchange.LI());
			PacketBuffer3 keyParams = new PacketBuffer3(prime.Length + generator.Length + publicKey.Length + 6);
			keyParams.WriteUInt16(prime.Length);
			keyParams.WriteBytes(prime);
			keyParams.WriteUInt16(generator.Length);
			keyParams.WriteBytes(generator);
			keyParams.WriteUInt16(publicKey.Length);
			keyParams.WriteBytes(publicKey);
			byte[] serverParams = keyParams.ToArray();
			PacketBuffer3 message = CreateHandshakeHeader(12);
			message.WriteBytes(serverParams);
			if (!pendingContext.PrimaryCipher.dnq.YV()) {
				bool rsa = pendingContext.PrimaryCipher.dnq.YH();
				string hashName = rsa ? "MD5SHA1" : "SHA1";
				byte[] signature;
				if (pendingContext.IsTls12()) {
					string algorithm = "sha1";
					if (rsa && pendingContext.HashAlgorithmIndex == 1) {
						algorithm = "sha256";
						hashName = "SHA256";
					}
					if (rsa && pendingContext.HashAlgorithmIndex == 2) {
						algorithm = "sha384";
						hashName = "SHA384";
					}
					message.WriteBytes(ParseSignatureAlgorithms(algorithm + (rsa ? "-rsa" : "-dsa")));
				}
				signature = SignKeyExchange(serverParams, hashName);
				message.WriteUInt16(signature.Length);
				message.WriteBytes(signature);
				localSignatureScheme = FormatSignatureScheme(pendingContext.LocalCertificate, hashName, false);
			}
			pendingContext.KeyBitsProvider = keyExchange;
			SendHandshakeMessage(message);
			this.Log("ServerKeyExchange message with Diffie-Hellman keys sent");
		}

		/// <summary>
		/// Sends the ECDHE public key for the curve chosen in OnClientHello as named-curve
		/// parameters. TLS 1.2 names hash ID 4, 5 or 2 by HashAlgorithmIndex, and signature 3 for
		/// kind 11 or 1 otherwise.
		/// </summary>
		private void SendEcdhServerKeyExchange() {
			EcdhKeyExchange curve = (EcdhKeyExchange)pendingContext.KeyBitsProvider;
			curve.Y();
			byte[] publicKey = curve.LI();
			PacketBuffer3 keyParams = new PacketBuffer3();
			keyParams.WriteInt8(3);
			keyParams.WriteUInt16(curve.i());
			keyParams.WriteInt8(publicKey.Length);
			keyParams.WriteBytes(publicKey);
			byte[] serverParams = keyParams.ToArray();
			PacketBuffer3 message = CreateHandshakeHeader(12);
			message.WriteBytes(serverParams);
			if (!pendingContext.PrimaryCipher.dnq.YV()) {
				string hashName = "MD5SHA1";
				byte[] signature;
				if (pendingContext.IsTls12()) {
					int hashId;
					if (pendingContext.HashAlgorithmIndex == 1) {
						hashId = 4;
						hashName = "sha256";
					} else if (pendingContext.HashAlgorithmIndex == 2) {
						hashId = 5;
						hashName = "sha384";
					} else {
						hashId = 2;
						hashName = "sha1";
					}
					int signatureId;
					if (pendingContext.PrimaryCipher.dnq.i() == 11) {
						signatureId = 3;
					} else {
						signatureId = 1;
					}
					message.WriteInt8(hashId);
					message.WriteInt8(signatureId);
				}
				signature = SignKeyExchange(serverParams, hashName);
				message.WriteUInt16(signature.Length);
				message.WriteBytes(signature);
				localSignatureScheme = FormatSignatureScheme(pendingContext.LocalCertificate, hashName, false);
			}
			SendHandshakeMessage(message);
			this.Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
		}

		/// <summary>
		/// Chooses the message by the write cipher's key exchange kind. Every variant sets the
		/// master secret, so DeriveKeys can run right after.
		/// </summary>
		private void SendClientKeyExchange() {
			int keyExchangeKind = pendingContext.SecondaryCipher.dnq.i();
			switch (keyExchangeKind) {
			case 1:
			case 2:
				SendRsaClientKeyExchange();
				break;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				SendEcdhClientKeyExchange();
				break;
			default:
				SendDhClientKeyExchange();
				break;
			}
			this.DeriveKeys(pendingContext);
		}

		/// <summary>
		/// The 48-byte pre-master secret carries the offered version in its first two bytes, as the
		/// server checks.
		/// </summary>
		private void SendRsaClientKeyExchange() {
			byte[] preMasterSecret = CryptoFactory.LV(48);
			preMasterSecret[0] = (byte)(pendingContext.CipherSuiteId >> 8);
			preMasterSecret[1] = (byte)(pendingContext.CipherSuiteId & 255);
			PacketBuffer3 message = CreateHandshakeHeader(16);
			pendingContext.WritePublicKeyEncrypted(preMasterSecret, message);
			SendHandshakeMessage(message);
			this.Log("ClientKeyExchange message with encrypted pre-master-secret sent");
			this.ComputeMasterSecret(preMasterSecret);
			this.Wipe(preMasterSecret);
		}

		private void SendEcdhClientKeyExchange() {
			pendingContext.KeyBitsProvider.q();
			byte[] publicKey = pendingContext.KeyBitsProvider.LI();
			int keyLength = publicKey.Length;
			PacketBuffer3 message = CreateHandshakeHeader(16);
			message.WriteInt8(keyLength);
			message.WriteBytes(publicKey);
			SendHandshakeMessage(message);
			this.Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
			byte[] sharedSecret = pendingContext.KeyBitsProvider.Lj();
			this.ComputeMasterSecret(sharedSecret);
			this.Wipe(sharedSecret);
		}

		private void SendDhClientKeyExchange() {
			pendingContext.KeyBitsProvider.q();
			byte[] publicKey = pendingContext.KeyBitsProvider.Lm();
			PacketBuffer3 message = CreateHandshakeHeader(16);
			// An odd-length public value loses its first byte. Example: 257 bytes are sent as 256.
			if ((publicKey.Length & 1) != 0) {
				message.WriteUInt16(publicKey.Length - 1);
				message.WriteRange(publicKey, 1, publicKey.Length - 1);
			} else {
				message.WriteUInt16(publicKey.Length);
				message.WriteBytes(publicKey);
			}
			SendHandshakeMessage(message);
			this.Log("ClientKeyExchange message with Diffie-Hellman public key sent");
			byte[] sharedSecret = pendingContext.KeyBitsProvider.Lj();
			this.ComputeMasterSecret(HandshakeContext.StripLeadingZero(sharedSecret));
			this.Wipe(sharedSecret);
		}

		/// <summary>
		/// Signs the transcript so far. SSL 3.0 uses its MD5/SHA1 construction, TLS 1.3 the
		/// CertificateVerify content, and otherwise the transcript hash for RSA or SHA1 for other
		/// keys. Nothing is sent without a local certificate.
		/// </summary>
		private void SendCertificateVerify() {
			if (localCertificate == null) {
				return;
			}
			PacketBuffer3 message = CreateHandshakeHeader(15);
			byte[] messages = this.GetHandshakeMessages();
			LogBytes("Calc certificate verify, hsMessages:", messages);
			byte[] toSign = null;
			if (pendingContext.IsSsl30()) {
				toSign = this.ComputeSsl3Hash(null, pendingContext.ServerRandom, messages);
			} else if (pendingContext.IsTls13()) {
				toSign = pendingContext.ComputeCertificateVerify(messages, true);
			} else {
				toSign = pendingContext.LocalCertificate.GetKeyType() == 1 ? pendingContext.ComputeHandshakeHash(messages) : CryptoFactory.Lf("SHA1").ComputeHash(messages);
			}
			LogBytes("Calc certificate verify, toVerify:", toSign);
			byte[] signature = pendingContext.SignHash(toSign);
			LogBytes("Calc certificate verify, signature:", signature);
			if (pendingContext.IsTls12()) {
				bool rsa = pendingContext.LocalCertificate.GetKeyType() == 1;
				string algorithm = "sha1";
				if (rsa && pendingContext.HashAlgorithmIndex == 1) {
					algorithm = "sha256";
				}
				if (rsa && pendingContext.HashAlgorithmIndex == 2) {
					algorithm = "sha384";
				}
				message.WriteBytes(ParseSignatureAlgorithms(algorithm + (rsa ? "-rsa" : "-dsa")));
				localSignatureScheme = FormatSignatureScheme(pendingContext.LocalCertificate, algorithm, false);
			} else if (pendingContext.IsTls13()) {
				message.WriteUInt16(pendingContext.CertificateSchemeId);
			}
			message.WriteUInt16(signature.Length);
			message.WriteBytes(signature);
			SendHandshakeMessage(message);
		}

		/// <summary>
		/// Finished verify data. SSL 3.0 uses its own construction, TLS 1.3 takes an HMAC of the
		/// transcript hash with the finished key of the chosen side, and TLS 1.0-1.2 derive YF()
		/// bytes from the master secret (ServerRandom field), label and transcript hash.
		/// </summary>
		private byte[] ComputeVerifyData(HandshakeContext context, byte[] label, bool sending) {
			byte[] masterSecret = context.ServerRandom;
			byte[] messages = this.GetHandshakeMessages();
			LogBytes("masterSecret", masterSecret);
			LogBytes("data for hsMessages", messages);
			if (context.IsSsl30()) {
				return this.ComputeSsl3Hash(label, masterSecret, messages);
			}
			byte[] hash;
			CipherState finishedCipher;
			if (context.IsTls13()) {
				hash = context.ComputeHandshakeHash(messages);
				LogBytes("hash", hash);
				finishedCipher = context.GetCipherState(sending);
				LogBytes("cipher hmac base key", finishedCipher.HY());
				return finishedCipher.o(hash);
			}
			byte[] digest = context.ComputeHandshakeHash(messages);
			CipherState cipher = context.SecondaryCipher.dnq;
			if (cipher == null) {
				cipher = context.PrimaryCipher.dnq;
			}
			return activeContext.DeriveSecret(masterSecret, label, digest, cipher.YF());
		}

		/// <summary>
		/// SSL 3.0 construction: an inner hash of messages, optional label, master secret and the
		/// first pad, then an outer hash of master secret, second pad and inner result. MD5 and
		/// SHA1 results are concatenated.
		/// </summary>
		private byte[] ComputeSsl3Hash(byte[] label, byte[] masterSecret, byte[] messages) {
			System.Security.Cryptography.HashAlgorithm md5 = CryptoFactory.Lf("MD5");
			System.Security.Cryptography.HashAlgorithm sha1 = CryptoFactory.Lf("SHA1");
			PacketBuffer3 data = new PacketBuffer3();
			data.WriteBytes(messages);
			if (label != null) {
				data.WriteBytes(label);
			}
			data.WriteBytes(masterSecret);
			byte[] md5Hash = HashOuter(md5, masterSecret, CipherState.X, HashInner(md5, data.ToArray(), CipherState.dix));
			byte[] sha1Hash = HashOuter(sha1, masterSecret, CipherState.t, HashInner(sha1, data.ToArray(), CipherState.diy));
			return TlsHelper.ConcatBytes(md5Hash, sha1Hash);
		}

		/// <summary>
		/// Stores the 48-byte master secret in the ServerRandom field and, with a key log, writes a
		/// CLIENT_RANDOM line.
		/// </summary>
		private void ComputeMasterSecret(byte[] preMasterSecret) {
			LogBytes("pre-master-secret", preMasterSecret);
			pendingContext.ServerRandom = pendingContext.IsTls10OrLater() ? this.DeriveTlsMasterSecret(preMasterSecret) : DeriveSsl3MasterSecret(preMasterSecret);
			if (keyLogFile.Length > 0) {
				WriteKeyLog("CLIENT_RANDOM", pendingContext.ClientRandom, pendingContext.ServerRandom);
			}
			LogBytes("master-secret", pendingContext.ServerRandom);
			this.Log("Master Secret Key generated");
		}

		private byte[] DeriveTlsMasterSecret(byte[] preMasterSecret) {
			// With extended master secret, the seed is the label plus the hash of the transcript
			// through ClientKeyExchange. Otherwise it is label, client random, then server random
			// (the MasterSecret field).
			if (extendedMasterSecret) {
				this.Log("Use extended master secret");
				byte[] messages = this.GetHandshakeMessages();
				byte[] sessionHash = pendingContext.ComputeHandshakeHash(messages);
				byte[] seed = TlsHelper.ConcatThreeBytes(TlsHelper.ExtendedMasterSecretLabel, sessionHash, EmptyBytes.hmj);
				LogBytes("calc Session hash, hsMessages", messages);
				LogBytes("seed", seed);
				return pendingContext.PrfByVersion(preMasterSecret, seed, 48);
			}
			byte[] label = TlsHelper.MasterSecretLabel;
			byte[] clientRandom = pendingContext.ClientRandom;
			LogBytes("client-random", clientRandom);
			byte[] serverRandom = pendingContext.MasterSecret;
			LogBytes("server-random", serverRandom);
			byte[] masterSeed = TlsHelper.ConcatThreeBytes(label, clientRandom, serverRandom);
			return pendingContext.PrfByVersion(preMasterSecret, masterSeed, 48);
		}

		private byte[] DeriveSsl3MasterSecret(byte[] preMasterSecret) {
			byte[] clientRandom = pendingContext.ClientRandom;
			LogBytes("client-random", clientRandom);
			byte[] serverRandom = pendingContext.MasterSecret;
			LogBytes("server-random", serverRandom);
			byte[] seed = TlsHelper.ConcatBytes(clientRandom, serverRandom);
			return pendingContext.PrfByVersion(preMasterSecret, seed, 48);
		}

		private byte[] HashInner(System.Security.Cryptography.HashAlgorithm hash, byte[] data, byte[] pad) {
			hash.Initialize();
			hash.TransformBlock(data, 0, data.Length, data, 0);
			hash.TransformFinalBlock(pad, 0, pad.Length);
			return CryptoFactory.S(hash);
		}

		private byte[] HashOuter(System.Security.Cryptography.HashAlgorithm hash, byte[] secret, byte[] pad, byte[] inner) {
			hash.Initialize();
			hash.TransformBlock(secret, 0, secret.Length, secret, 0);
			hash.TransformBlock(pad, 0, pad.Length, pad, 0);
			hash.TransformFinalBlock(inner, 0, inner.Length);
			return CryptoFactory.S(hash);
		}

		/// <summary>
		/// Starts a handshake context at version 769 with our certificate. It copies the session,
		/// peer and master secret from an active context, or from a resumable session for
		/// serverName. The 32-byte random is 4 bytes from ArrayUtil.o() / 1000 plus 28 random
		/// bytes, stored as ClientRandom on a client and in the MasterSecret field on a server.
		/// </summary>
		private HandshakeContext CreateContext() {
			HandshakeContext context = new HandshakeContext();
			context.PrimaryCipher.Y(strictPadding);
			context.SecondaryCipher.Y(strictPadding);
			context.IsClient = clientMode;
			context.ProtocolVersion = 769;
			context.LocalCertificate = localCertificate;
			if (activeContext != null) {
				context.SessionId = activeContext.SessionId;
				context.PeerCertificate = activeContext.PeerCertificate;
				context.ServerRandom = activeContext.ServerRandom;
			}
			if (this.session != null && this.session.n() && allowSessionResume && this.session.n(this.serverName)) {
				context.SessionId = this.session.J();
				context.ServerRandom = this.session.g();
				this.Log("Resuming previous SSL session.");
			}
			PacketBuffer3 random = new PacketBuffer3();
			random.WriteUInt32(ArrayUtil.o() / 1000L);
			random.WriteBytes(CryptoService.GenerateRandomBytes(28));
			if (clientMode) {
				context.ClientRandom = random.ToArray();
			} else {
				context.MasterSecret = random.ToArray();
			}
			return context;
		}

		/// <summary>
		/// Expands the master secret into record keys with a seed of server random then client
		/// random. The key block is split into MAC keys (through SetFixedIvs), cipher keys and IVs.
		/// </summary>
		private void DeriveKeys(HandshakeContext context) {
			byte[] masterSecret = context.ServerRandom;
			CipherState cipher = context.PrimaryCipher.dnq;
			byte[] label = context.IsSsl30() ? EmptyBytes.hmj : TlsHelper.KeyExpansionLabel;
			byte[] seed = TlsHelper.ConcatBytes(context.MasterSecret, context.ClientRandom);
			if (cipher.HT()) {
				// For the HT() ciphers the block holds two keys and two 4-byte implicit IVs.
				// Example: a 16-byte key gives 2 * (16 + 4) = 40 bytes.
				byte[] aeadBlock = context.DeriveSecret(masterSecret, label, seed, 2 * (cipher.b() + 4));
				LogBytes("Key Block", aeadBlock);
				PacketBuffer3 aeadReader = new PacketBuffer3(aeadBlock);
				byte[] clientWriteKey = aeadReader.ReadBytes(cipher.b());
				byte[] serverWriteKey = aeadReader.ReadBytes(cipher.b());
				byte[] clientWriteIv = aeadReader.ReadBytes(4);
				byte[] serverWriteIv = aeadReader.ReadBytes(4);
				context.SetReadKeys(clientWriteKey, EmptyBytes.hmj);
				context.SetWriteKeys(serverWriteKey, EmptyBytes.hmj);
				context.SetKeySecrets(clientWriteIv, serverWriteIv);
				return;
			}
			byte[] keyBlock = context.DeriveSecret(masterSecret, label, seed, 256);
			LogBytes("Key Block", keyBlock);
			PacketBuffer3 reader = new PacketBuffer3(keyBlock);
			byte[] clientMacKey = reader.ReadBytes(cipher.R());
			LogBytes("Client MAC Key", clientMacKey);
			byte[] serverMacKey = reader.ReadBytes(cipher.R());
			LogBytes("Server MAC Key", serverMacKey);
			byte[] clientKey = reader.ReadBytes(cipher.b());
			byte[] serverKey = reader.ReadBytes(cipher.b());
			// For Ys() suites the keys and IVs are derived again with the write-key and IV labels
			// over client random then server random.
			if (cipher.Ys()) {
				seed = TlsHelper.ConcatBytes(context.ClientRandom, context.MasterSecret);
				clientKey = context.DeriveSecret(clientKey, TlsHelper.ClientWriteKeyLabel, seed, cipher.l());
				serverKey = context.DeriveSecret(serverKey, TlsHelper.ServerWriteKeyLabel, seed, cipher.l());
				reader = new PacketBuffer3(context.DeriveSecret(EmptyBytes.hmj, TlsHelper.IvBlockLabel, seed, 2 * cipher.M()));
			}
			byte[] clientIv = reader.ReadBytes(cipher.M());
			byte[] serverIv = reader.ReadBytes(cipher.M());
			LogBytes("Client Encryption Key", clientKey);
			LogBytes("Server Encryption Key", serverKey);
			LogBytes("Client IV", clientIv);
			LogBytes("server IV", serverIv);
			context.SetFixedIvs(clientMacKey, serverMacKey);
			context.SetReadKeys(clientKey, clientIv);
			context.SetWriteKeys(serverKey, serverIv);
		}

		/// <summary>
		/// With TLS 1.3 enabled, 771 is accepted even when TLS 1.2 is off, because a TLS 1.3
		/// ServerHello carries it as legacy version.
		/// </summary>
		private bool IsVersionEnabled(short version) {
			if (version == 768 && this.SupportsSsl3()) {
				return true;
			}
			if (version == 769 && SupportsTls10()) {
				return true;
			}
			if (version == 770 && SupportsTls11()) {
				return true;
			}
			if (version == 771 && this.SupportsTls12()) {
				return true;
			}
			return SupportsTls13() && (HandshakeContext.IsTls13Version(version) || version == 771);
		}

		/// <summary>
		/// Validates the peer chain after joining it as PEM. The server name is checked only by a
		/// client without bit 31 in validationFlags. Status 280 is fatal at once; any other
		/// non-zero status is reported and the listener decides, and a rejection sends fatal alert
		/// 46.
		/// </summary>
		private bool ValidateCertificateChain(CertificateHandle certificate, ObjectList3 encodedCertificates) {
			string[] warning = new string[1];
			string[] errorMessage = new string[1];
			ObjectList3 pemCertificates = new ObjectList3();
			string pemChain = "";
			int revocationMode;
			uint status;
			string side;
			bool accepted;
			for (int i = 0; i < encodedCertificates.Count; i++) {
				if (pemChain.Length > 0) {
					pemChain += "\r\n";
				}
				pemCertificates.Add(StringUtil2.xR(StringUtil2.S((byte[])encodedCertificates[i], "CERTIFICATE")));
				pemChain += (string)pemCertificates[i];
			}
			revocationMode = options.Y();
			status = CertificateHelper.M(certificate, pemCertificates, revocationUrl, options.cms, crlPath, validationFlags, clientMode && (validationFlags & 2147483648L) == 0L ? this.serverName : "", clientMode && pendingContext.IsTls12() ? tls12SignatureAlgorithms : "", warning, errorMessage, revocationMode, checkRevocation, "");
			if (revocationMode != 0 && status == TlsHelper.ZeroCounter) {
				this.Log("OCSP/CRL check OK.");
			}
			if (!StringUtil2.TQ(warning[0])) {
				ReportWarning(280, warning[0]);
			}
			if (status == 280u) {
				this.Log(errorMessage[0]);
				throw new EdiException(280, errorMessage[0]);
			}
			side = clientMode ? "Server" : "Client";
			if (status != TlsHelper.ZeroCounter) {
				string message = "Error verifying " + side + " certificate: " + StringUtil2.h((long)status, 4, true) + " " + errorMessage[0];
				this.Log(message);
				ReportWarning(280, message);
			}
			accepted = false;
			if (clientMode) {
				accepted = ValidateServerCertificate(StringUtil2.xI(pemChain), certificate, status, errorMessage[0]);
			} else {
				accepted = ValidateClientCertificate(StringUtil2.xI(pemChain), certificate, status, errorMessage[0]);
			}
			if (!accepted) {
				SendAlert(2, 46);
				this.Log(side + " certificate validation failed. Aborting connection...");
				throw new EdiException(280, side + " certificate validation failed. Connection aborted.");
			}
			return accepted;
		}

		private void AppendMac(byte[] content, PacketBuffer3 target, long sequence, byte type) {
			byte[] mac = ComputeMac(activeContext.SecondaryCipher, content, 0, content.Length, sequence, type);
			target.WriteBytes(mac);
		}

		private byte[] ComputeMac(CipherContext cipherContext, byte[] data, int offset, int count, long sequence, byte type) {
			if (activeContext.IsTls10OrLater()) {
				return ComputeHmac(cipherContext, data, offset, count, sequence, type);
			}
			return ComputeSsl3Mac(cipherContext, data, offset, count, sequence, type);
		}

		/// <summary>
		/// MAC input is sequence (8), type (1), version (2), length (2), then the data, so 13 +
		/// count bytes.
		/// </summary>
		private byte[] ComputeHmac(CipherContext cipherContext, byte[] data, int offset, int count, long sequence, byte type) {
			PacketBuffer3 macInput = new PacketBuffer3(13 + count);
			macInput.WriteInt64(sequence);
			macInput.WriteByte(type);
			macInput.WriteInt16(activeContext.ProtocolVersion);
			macInput.WriteUInt16(count);
			macInput.WriteRange(data, offset, count);
			return cipherContext.dnq.o(macInput.ToArray());
		}

		/// <summary>
		/// SSL 3.0 MAC: hash of key, first pad, sequence, type, length and data, then hash of key,
		/// second pad and that inner hash. It has no version field.
		/// </summary>
		private byte[] ComputeSsl3Mac(CipherContext cipherContext, byte[] data, int offset, int count, long sequence, byte type) {
			CipherState cipher = cipherContext.dnq;
			byte[] macKey = cipher.HY();
			byte[] innerPad = cipher.Hb();
			PacketBuffer3 macInput = new PacketBuffer3(macKey.Length + 8 + 1 + 2 + count + innerPad.Length);
			macInput.WriteBytes(macKey);
			macInput.WriteBytes(innerPad);
			macInput.WriteInt64(sequence);
			macInput.WriteByte(type);
			macInput.WriteUInt16(count);
			macInput.WriteRange(data, offset, count);
			string hashName = cipher.HM();
			byte[] innerHash = ComputeDigest(hashName, macInput.ToArray());
			byte[] outerInput = TlsHelper.ConcatThreeBytes(macKey, cipher.Hl(), innerHash);
			return ComputeDigest(hashName, outerInput);
		}

		private static byte[] ComputeDigest(string hashName, byte[] data) {
			return CryptoFactory.Lf(hashName).ComputeHash(data);
		}

		/// <summary>
		/// The signed content is client random, server random (MasterSecret field) and the
		/// parameter bytes, hashed with CreateHash. A failed check sends warning-level alert 40 and
		/// throws.
		/// </summary>
		private void VerifyKeyExchangeSignature(byte[] serverParams, PacketBuffer3 message, string hashName, bool pss) {
			byte[] hash = TlsHelper.ConcatThreeBytes(pendingContext.ClientRandom, pendingContext.MasterSecret, serverParams);
			hash = this.CreateHash(hashName).ComputeHash(hash);
			byte[] signature = message.ReadBytes(message.ReadInt16());
			if (!pendingContext.VerifySignatureHashed(hash, signature, hashName, pss)) {
				SendAlert(1, 40);
				throw new EdiException(276, "Failed to verify key exchange signature");
			}
		}

		private byte[] SignKeyExchange(byte[] serverParams, string hashName) {
			byte[] hash = TlsHelper.ConcatThreeBytes(pendingContext.ClientRandom, pendingContext.MasterSecret, serverParams);
			hash = this.CreateHash(hashName).ComputeHash(hash);
			return pendingContext.SignHash(hash);
		}

		/// <summary>
		/// Builds the key algorithm name, an underscore, the upper-cased hash and "_PSS" when PSS
		/// is used. Example: key algorithm "X" with "sha256" gives "X_SHA256".
		/// </summary>
		private string FormatSignatureScheme(CertificateHandle certificate, string hashName, bool pss) {
			if (certificate == null) {
				return "";
			}
			return certificate.GetKeyAlgorithm() + "_" + hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + (pss ? "_PSS" : "");
		}

		private byte[] GenerateSessionId() {
			return CryptoFactory.LV(32);
		}

		private void Wipe(byte[] secret) {
			for (int i = 0; i < secret.Length; i++) {
				secret[i] = 0;
			}
		}

		private void StoreSession(TlsSession value) {
			if (sessionStore != null) {
				sessionStore.f(value);
			}
		}

		private TlsSession FindSession(byte[] sessionId) {
			if (sessionStore != null) {
				return sessionStore.V(sessionId);
			}
			return null;
		}

		/// <summary>
		/// TLS 1.3 also gives 771, because the legacy version field never exceeds it. With nothing
		/// enabled it throws.
		/// </summary>
		private short GetHighestVersion() {
			if (this.SupportsTls12() || SupportsTls13()) {
				return 771;
			}
			if (SupportsTls11()) {
				return 770;
			}
			if (SupportsTls10()) {
				return 769;
			}
			if (this.SupportsSsl3()) {
				return 768;
			}
			throw new EdiException(278, "No supported protocol versions enabled");
		}

		/// <summary>
		/// The lowest enabled version, used only in the error message of NegotiateVersion.
		/// </summary>
		private short GetLowestVersion() {
			if (this.SupportsSsl3()) {
				return 768;
			}
			if (SupportsTls10()) {
				return 769;
			}
			if (SupportsTls11()) {
				return 770;
			}
			if (this.SupportsTls12() || SupportsTls13()) {
				return 771;
			}
			throw new EdiException(278, "No supported protocol versions enabled");
		}

		private string VersionName(short version) {
			switch (version) {
			case 768:
				return "SSL3.0";
			case 769:
				return "TLS1.0";
			case 770:
				return "TLS1.1";
			case 771:
				return "TLS1.2";
			case 772:
				return "TLS1.3";
			default:
				return "Unknown SSL/TLS version";
			}
		}

		/// <summary>
		/// Picks the highest enabled version not above the client's. Example: client 770 with TLS
		/// 1.2 and 1.1 enabled gives 770; client 769 with only TLS 1.2 enabled gets fatal alert 40.
		/// </summary>
		private short NegotiateVersion(short version) {
			if (version < 768) {
				throw new EdiException(278, "SSL 2.0 not supported");
			}
			if (this.SupportsTls12() || SupportsTls13()) {
				if (version >= 771) {
					return 771;
				}
			}
			if (SupportsTls11() && version >= 770) {
				return 770;
			}
			if (SupportsTls10() && version >= 769) {
				return 769;
			}
			if (this.SupportsSsl3() && version >= 768) {
				return 768;
			}
			SendAlert(2, 40);
			throw new EdiException(276, "Client wants " + VersionName(version) + " protocol, but the lowest enabled protocol is " + VersionName(GetLowestVersion()));
		}

		/// <summary>
		/// Takes the first version in the list from reader.E() that is enabled. If none is, it
		/// sends fatal alert 40 and names the requested versions in the error.
		/// </summary>
		private short SelectVersion(ClientHelloReader reader) {
			if (reader.l < 768) {
				throw new EdiException(278, "SSL 2.0 not supported");
			}
			int[] versions = reader.E();
			string requested = "";
			for (int i = 0; i < versions.Length; i++) {
				int version = versions[i];
				if (version == 772 && SupportsTls13() || (version == 771 && this.SupportsTls12() || (version == 770 && SupportsTls11() || (version == 769 && SupportsTls10() || version == 768 && this.SupportsSsl3())))) {
					return (short)version;
				}
				if (requested.Length > 0) {
					requested += ",";
				}
				requested += VersionName((short)version);
			}
			SendAlert(2, 40);
			throw new EdiException(276, "Negotiate SSL version failed: client wants " + requested);
		}

		private bool CanResumeSession() {
			return allowSessionResume && this.session != null && this.session.n();
		}

		/// <summary>
		/// Builds a throwaway hello whose binder is zero-filled to hash length so the length is
		/// final, then computes the real binder over it. The later real build gives the same bytes
		/// apart from the binder, because the random, shares and groups persist.
		/// </summary>
		private void PreparePskBinder() {
			try {
				HandshakeContext context = new HandshakeContext { ProtocolVersion = 772 };
				context.PrimaryCipher.a(this.session.k());
				context.SetHashFromVersion();
				CipherState cipher = context.PrimaryCipher.dnq;
				pskBinder = new byte[cipher.R()];
				ticketAgeAdd = this.session.C();
				PacketBuffer3 hello = this.BuildClientHello();
				this.FixHandshakeLength(hello);
				pskBinder = this.ComputePskBinder(hello.ToArray(), cipher, this.session.g(), this.session.f());
				resumptionNonce = this.session.f();
				resumptionSecret = this.session.g();
			} catch (System.Exception ex) {
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// Drops the binders from the hello: 3 bytes of lengths plus one binder of hash length.
		/// Example: with SHA-256 the last 35 bytes go. The binder key is derived from the PSK, and
		/// the result is an HMAC of the truncated hello's hash with the finished key.
		/// </summary>
		private byte[] ComputePskBinder(byte[] clientHello, CipherState cipher, byte[] resumption, byte[] nonce) {
			LogBytes("CalcPSKBinder ClientHello", clientHello);
			LogBytes("CalcPSKBinder Cipher", StringUtil2.xI(cipher.U()));
			LogBytes("CalcPSKBinder ResumptionSecret", resumption);
			LogBytes("CalcPSKBinder Nonce", nonce);
			PacketBuffer3 truncated = new PacketBuffer3(clientHello, 0, clientHello.Length - (3 + cipher.R()));
			byte[] psk = CipherState.A(cipher.Hn(), resumption, TlsHelper.ResumptionLabel, nonce, cipher.R(), TlsHelper.EmptyBytes);
			byte[] earlySecret = CipherState.o(cipher.Hn(), new byte[cipher.R()], psk);
			byte[] binderKey = CipherState.a(cipher.Hn(), earlySecret, TlsHelper.ResBinderLabel, ComputeDigest(cipher.HM(), EmptyBytes.hmj), TlsHelper.EmptyBytes);
			byte[] helloHash = ComputeDigest(cipher.HM(), truncated.ToArray());
			byte[] finishedKey = CipherState.A(cipher.Hn(), binderKey, TlsHelper.FinishedLabel, EmptyBytes.hmj, cipher.R(), TlsHelper.EmptyBytes);
			CryptoService hmac = new CryptoService();
			hmac.InitializeKeyedHash(CipherState.q(cipher.Hn()), finishedKey);
			hmac.AppendKeyedHashData(helloHash, true);
			return hmac.GetKeyedHashValue();
		}

		/// <summary>
		/// Parses identities with their ages and the binders, whose counts must match. Each ticket
		/// is tried in order; one that fails to decrypt, is older than 604800, or has a wrong
		/// binder is skipped. The first that passes sets the index and returns its secret.
		/// </summary>
		private byte[] ValidatePreSharedKey(byte[] extension, byte[] clientHello, int[] selectedIndex) {
			try {
				ObjectList3 identities = new ObjectList3();
				ObjectList3 ages = new ObjectList3();
				ObjectList3 binders = new ObjectList3();
				PacketBuffer3 reader = new PacketBuffer3(extension);
				int remaining = reader.ReadInt16();
				while (remaining > 0) {
					int identityLength = reader.ReadInt16();
					identities.Add(reader.ReadBytes(identityLength));
					ages.Add(reader.ReadInt32());
					remaining -= 2 + identityLength + 4;
				}
				remaining = reader.ReadInt16();
				while (remaining > 0) {
					int binderLength = reader.ReadByte();
					binders.Add(reader.ReadBytes(binderLength));
					remaining -= 1 + binderLength;
				}
				if (identities.Count != binders.Count) {
					throw new EdiException(276, "Invalid Pre-Shared Key extension");
				}
				for (int i = 0; i < identities.Count; i++) {
					int[] cipherSuite = new int[1];
					long[] issued = new long[1];
					byte[] secret = EmptyBytes.hmj;
					try {
						secret = DecryptTicket((byte[])identities[i], cipherSuite, issued);
					} catch (System.Exception) {
						continue;
					}
					if (StringUtil2.Y() - issued[0] <= 604800L) {
						HandshakeContext context = new HandshakeContext { ProtocolVersion = 772 };
						context.PrimaryCipher.a(cipherSuite[0]);
						context.SetHashFromVersion();
						CipherState cipher = context.PrimaryCipher.dnq;
						if (StringUtil2.z(this.ComputePskBinder(clientHello, cipher, secret, new byte[0]), (byte[])binders[i])) {
							selectedIndex[0] = i;
							return secret;
						}
					}
				}
			} catch (System.Exception ex) {
				throw new EdiException(ex);
			}
			selectedIndex[0] = -1;
			return EmptyBytes.hmj;
		}

		/// <summary>
		/// Plaintext is 772, suite, secret length, secret and a 4-byte issue value. The ticket is
		/// the 16-byte label, a random 16-byte IV, the ciphertext with a 2-byte length, then a
		/// 32-byte HMAC-SHA256 over everything before it.
		/// </summary>
		private byte[] EncryptTicket(int cipherSuite, byte[] resumption, long issued) {
			byte[] encryptionKey = StringUtil2.a(ticketKey, 0, 16);
			byte[] macKey = StringUtil2.a(ticketKey, 16, 16);
			byte[] iv = CryptoService.GenerateRandomBytes(16);
			PacketBuffer3 state13 = new PacketBuffer3();
			state13.WriteUInt16(772);
			state13.WriteUInt16(cipherSuite);
			state13.WriteUInt16(resumption.Length);
			state13.WriteBytes(resumption);
			state13.WriteUInt32(issued);
			CryptoService aes = new CryptoService();
			aes.InitializeSymmetric("AES", encryptionKey, iv, false, (System.Security.Cryptography.CipherMode)6, System.Security.Cryptography.PaddingMode.None, 0, "");
			byte[] encrypted = aes.SymmetricDecrypt(state13.ToArray(), 0, state13.GetDataLength(), true);
			PacketBuffer3 ticket = new PacketBuffer3();
			ticket.WriteBytes(StringUtil2.xI("TLS13 Ticket Key"));
			ticket.WriteBytes(iv);
			ticket.WriteUInt16(encrypted.Length);
			ticket.WriteBytes(encrypted);
			CryptoService hmac = new CryptoService();
			hmac.InitializeKeyedHash("HMACSHA256", macKey);
			hmac.AppendKeyedHashData(ticket.ToArray(), true);
			ticket.WriteBytes(hmac.GetKeyedHashValue());
			return ticket.ToArray();
		}

		private byte[] DecryptTicket(byte[] ticket, int[] cipherSuite, long[] issued) {
			byte[] encryptionKey = StringUtil2.a(ticketKey, 0, 16);
			byte[] macKey = StringUtil2.a(ticketKey, 16, 16);
			PacketBuffer3 reader = new PacketBuffer3(ticket, 0, ticket.Length);
			reader.ReadBytes(16);
			byte[] iv = reader.ReadBytes(16);
			byte[] encrypted = reader.ReadBytes(reader.ReadInt16());
			byte[] mac = reader.ReadBytes(32);
			// 34 = label (16) + IV (16) + length (2), so the MAC covers exactly what EncryptTicket
			// signed.
			byte[] signedPart = StringUtil2.a(ticket, 0, 34 + encrypted.Length);
			CryptoService hmac = new CryptoService();
			hmac.InitializeKeyedHash("HMACSHA256", macKey);
			hmac.AppendKeyedHashData(signedPart, true);
			if (!StringUtil2.z(hmac.GetKeyedHashValue(), mac)) {
				throw new EdiException("Invalid ticket mac");
			}
			CryptoService aes = new CryptoService();
			aes.InitializeSymmetric("AES", encryptionKey, iv, false, (System.Security.Cryptography.CipherMode)6, System.Security.Cryptography.PaddingMode.None, 0, "");
			reader = new PacketBuffer3(aes.SymmetricDecrypt(encrypted, 0, encrypted.Length, true));
			reader.ReadInt16();
			cipherSuite[0] = reader.ReadInt16();
			byte[] resumption = reader.ReadBytes(reader.ReadInt16());
			issued[0] = reader.ReadInt32();
			return resumption;
		}

		/// <summary>
		/// Appends one line in the form label, space, hex client random, space, hex secret,
		/// newline, creating the file if it is missing.
		/// </summary>
		private void WriteKeyLog(string label, byte[] clientRandom, byte[] secret) {
			if (!System.IO.File.Exists(keyLogFile)) {
				System.IO.File.Create(keyLogFile).Close();
			}
			System.IO.FileStream stream = System.IO.File.Open(keyLogFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
			stream.Write(StringUtil2.xI(label), 0, label.Length);
			stream.WriteByte(32);
			stream.Write(StringUtil2.xC(clientRandom), 0, 2 * clientRandom.Length);
			stream.WriteByte(32);
			stream.Write(StringUtil2.xC(secret), 0, 2 * secret.Length);
			stream.WriteByte(10);
			stream.Close();
		}

		/// <summary>
		/// Returns false for null, empty or any string that parses as an address, and true for
		/// everything else.
		/// </summary>
		internal static bool IsIpAddress(string host) {
			if (host == null || host.Length == 0) {
				return false;
			}
			try {
				System.Net.IPAddress.Parse(host);
				return false;
			} catch {
				return true;
			}
		}

		/// <summary>
		/// Turns "hash-signature" pairs into two bytes each. Example: "sha256-rsa,sha1-dsa" gives
		/// 04 01 02 02. Entries without exactly one dash, or with an unknown part, are dropped.
		/// </summary>
		internal static byte[] ParseSignatureAlgorithms(string algorithms) {
			string[] entries = StringUtil2.E(algorithms, ",", true, true);
			ByteBuilder result = new ByteBuilder();
			for (int i = 0; i < entries.Length; i++) {
				string[] parts = StringUtil2.E(entries[i], "-", true, true);
				if (parts.Length == 2) {
					int hashId = -1;
					int signatureId = -1;
					string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (hashName.Equals("none")) {
						hashId = 0;
					} else if (hashName.Equals("md5")) {
						hashId = 1;
					} else if (hashName.Equals("sha1")) {
						hashId = 2;
					} else if (hashName.Equals("sha224")) {
						hashId = 3;
					} else if (hashName.Equals("sha256")) {
						hashId = 4;
					} else if (hashName.Equals("sha384")) {
						hashId = 5;
					} else if (hashName.Equals("sha512")) {
						hashId = 6;
					} else if (hashName.Equals("all")) {
						hashId = 255;
					}
					if (signatureName.Equals("anonymous")) {
						signatureId = 0;
					} else if (signatureName.Equals("rsa")) {
						signatureId = 1;
					} else if (signatureName.Equals("dsa")) {
						signatureId = 2;
					} else if (signatureName.Equals("ecdsa")) {
						signatureId = 3;
					} else if (signatureName.Equals("all")) {
						signatureId = 255;
					}
					if (hashId >= 0 && signatureId >= 0) {
						result.C(new byte[]{(byte)hashId, (byte)signatureId});
					}
				}
			}
			return result.g();
		}

		/// <summary>
		/// Reads the hash from the scheme's high byte. Example: 0x0401 gives "SHA256", while 0x0804
		/// has high byte 8 and gives "".
		/// </summary>
		internal static string GetHashName(int scheme) {
			int hashId = (scheme & 65280) >> 8;
			if (hashId == 0) {
				return "";
			}
			if (hashId == 1) {
				return "MD5";
			}
			if (hashId == 2) {
				return "SHA1";
			}
			if (hashId == 3) {
				return "SHA224";
			}
			if (hashId == 4) {
				return "SHA256";
			}
			if (hashId == 5) {
				return "SHA384";
			}
			if (hashId == 6) {
				return "SHA512";
			}
			return "";
		}

		internal static string FormatCipherSuites(int[] cipherSuites) {
			TextBuffer2 text = new TextBuffer2();
			text.Py("Cipher Suites:\r\n    ");
			for (int i = 0; i < cipherSuites.Length; i++) {
				if (i > 0) {
					text.Py(";\r\n    ");
				}
				text.Py(CipherState.C(cipherSuites[i]));
			}
			return text.S();
		}

		internal static string FormatSelectedVersion(int version) {
			TextBuffer2 text = new TextBuffer2();
			text.Py("Selected TLS Version: ");
			switch (version) {
			case 771:
				text.Py("TLS1.2");
				break;
			case 770:
				text.Py("TLS1.1");
				break;
			case 769:
				text.Py("TLS1.0");
				break;
			case 768:
				text.Py("SSL3.0");
				break;
			default:
				if (HandshakeContext.IsTls13Version((short)(version & 65535))) {
					text.Py("TLS1.3");
				} else {
					text.Py("Unknown (" + version + ")");
				}
				break;
			}
			return text.S();
		}

		internal string FormatEnabledVersions() {
			TextBuffer2 text = new TextBuffer2();
			text.Py("Enabling TLS versions: ");
			if (SupportsTls13()) {
				text.Py("TLS1.3 ");
			}
			if (this.SupportsTls12()) {
				text.Py("TLS1.2 ");
			}
			if (SupportsTls11()) {
				text.Py("TLS1.1 ");
			}
			if (SupportsTls10()) {
				text.Py("TLS1.0 ");
			}
			if (this.SupportsSsl3()) {
				text.Py("SSL3.0");
			}
			return text.S();
		}

		internal void LogDebug(string message) {
			if (!debugEnabled) {
				return;
			}
			this.Log("==" + message);
		}

		/// <summary>
		/// Hex dump with 16 bytes per line and a printable-ASCII column. Example: 20 bytes give one
		/// full line, then 4 bytes padded with 12 three-space gaps so the column lines up.
		/// </summary>
		internal void LogBytes(string label, byte[] data) {
			if (!debugEnabled) {
				return;
			}
			string dump = "==" + label + "==(" + data.Length + " bytes)\r\n";
			string hexDigits = "0123456789ABCDEF";
			string ascii = "";
			for (int i = 0; i < data.Length; i++) {
				dump = dump + hexDigits[(data[i] & 255) >> 4].ToString() + hexDigits[data[i] & 15].ToString() + " ";
				if (data[i] < 32 || data[i] > 126) {
					ascii += ".";
				} else {
					ascii += ((char)data[i]).ToString();
				}
				if ((i + 1) % 16 == 0) {
					dump = dump + "    " + ascii + "\r\n";
					ascii = "";
				}
			}
			if (ascii.Length > 0) {
				for (int i = 0; i < 16 - ascii.Length; i++) {
					dump += "   ";
				}
				dump = dump + "    " + ascii;
			}
			this.Log(dump);
		}

		/// <summary>
		/// Byte 5 is the handshake type, right after the 5-byte record header. The size shown is
		/// the encrypted size when an encrypted copy is given.
		/// </summary>
		internal void LogRecord(PacketBuffer3 record, PacketBuffer3 encrypted, bool outgoing) {
			if (!traceEnabled) {
				return;
			}
			byte[] plainBytes = record.ToArray();
			byte[] encryptedBytes = encrypted != null ? encrypted.ToArray() : EmptyBytes.hmj;
			ByteBuffer2 text = new ByteBuffer2();
			ByteBuffer2 description = new ByteBuffer2();
			int contentType = plainBytes[0];
			if (contentType == 22) {
				int handshakeType = plainBytes[5];
				switch (handshakeType) {
				case 1:
					description.M("Handshake Protocol: Client Hello");
					break;
				case 2:
					description.M("Handshake Protocol: Server Hello");
					break;
				case 11:
					description.M("Handshake Protocol: Certificate");
					break;
				case 12:
					description.M("Handshake Protocol: Server Key Exchange");
					break;
				case 13:
					description.M("Handshake Protocol: Certificate Request");
					break;
				case 15:
					description.M("Handshake Protocol: Certificate Verify");
					break;
				case 14:
					description.M("Handshake Protocol: Server Hello Done");
					break;
				case 16:
					description.M("Handshake Protocol: Client Key Exchange");
					break;
				case 20:
					description.M("Handshake Protocol: Finished");
					break;
				case 0:
					description.M("Handshake Protocol: Hello Request");
					break;
				case 6:
					description.M("Handshake Protocol: Hello Retry Request");
					break;
				case 4:
					description.M("Handshake Protocol: New Session Ticket");
					break;
				case 8:
					description.M("Handshake Protocol: Encrypted Extensions");
					break;
				default:
					description.o("Handshake Protocol: Unknown (%d)", new object[]{handshakeType});
					break;
				}
			} else if (contentType == 20) {
				description.M("ChangeCipherSpecProtocol: ChangeCipherSpec");
			} else if (contentType == 21) {
				description.M("Alert");
			} else if (contentType == 23) {
				description.M("Application Data Protocol: Application Data");
			} else {
				description.o("Unknown SSL Content Type (%d)", new object[]{contentType});
			}
			text.o("[TLS] %s %s (%d bytes)\r\n", new object[]{outgoing ? "Outgoing" : "Incoming", description.f(), encryptedBytes.Length != 0 ? encryptedBytes.Length : plainBytes.Length});
			if (encrypted != null) {
				text.qC(encryptedBytes);
				text.l("\r\n-----Decrypted (%d bytes)-----\r\n", new object[]{plainBytes.Length});
			}
			text.qC(plainBytes);
			this.Log(text.f());
		}

		/// <summary>
		/// Groups 23, 24 and 25 (NIST curves) and 29 and 30 (X25519, X448) are curves; every other
		/// group is handled as finite-field DH.
		/// </summary>
		public static bool IsNamedCurve(int groupId) {
			return groupId == 23 || groupId == 24 || groupId == 25 || groupId == 29 || groupId == 30;
		}

		/// <summary>
		/// Accepts the same names ParseSignatureAlgorithms knows, but throws error 202 for any bad
		/// entry instead of dropping it. Null or blank gives "".
		/// </summary>
		public static string ValidateTls12SigAlgs(string value) {
			if (value == null) {
				return "";
			}
			value = value.Trim();
			if (value.Length == 0) {
				return "";
			}
			string[] entries = StringUtil2.E(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++) {
				string[] parts = StringUtil2.E(entries[i], "-", true, false);
				if (parts.Length == 2) {
					string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (!hashName.Equals("none") && !hashName.Equals("md5") && !hashName.Equals("sha1") && !hashName.Equals("sha224") && !hashName.Equals("sha256") && !hashName.Equals("sha384") && !hashName.Equals("sha512") && !hashName.Equals("all") || !signatureName.Equals("anonymous") && !signatureName.Equals("rsa") && !signatureName.Equals("dsa") && !signatureName.Equals("ecdsa") && !signatureName.Equals("all")) {
						throw new EdiException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
					}
				} else {
					throw new EdiException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// Null or blank gives "". Each entry is tested with Contains against the list of known
		/// scheme names, and a miss throws error 202.
		/// </summary>
		public static string ValidateTls13SigAlgs(string value) {
			if (value == null) {
				return "";
			}
			value = value.Trim();
			if (value.Length == 0) {
				return "";
			}
			string[] entries = StringUtil2.E(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++) {
				if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(entries[i])) {
					throw new EdiException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// TLS 1.3 allows the full group list; TLS 1.2 allows only the three NIST curves. A miss
		/// throws error 202.
		/// </summary>
		public static string ValidateSupportedGroups(string value, bool tls13) {
			if (value == null) {
				return "";
			}
			value = value.Trim();
			if (value.Length == 0) {
				return "";
			}
			string[] entries = StringUtil2.E(value, ",", true, false);
			string allowed = tls13 ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			for (int i = 0; i < entries.Length; i++) {
				if (!allowed.Contains(entries[i])) {
					throw new EdiException(202, "Invalid TLSSupportedGroups value '" + entries[i] + "'.");
				}
			}
			return value;
		}
	}
}
