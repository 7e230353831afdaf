/*
 * Reads one incoming SOAP message, either a bare envelope or a MIME multipart whose root part is
 * named by the start parameter, and checks its WS-Security header. LoadBoundaryParts takes the
 * start and boundary values from the content type, SetInputStream supplies the bytes, ParseMessage
 * fills the message text and calls ParseEnvelope, and ProcessSecurityHeader then checks the
 * UsernameToken, decrypts EncryptedData nodes and verifies each Signature. Decryption edits the
 * message text and reparses it, so the parser DOM, securityPath and the header and body copies are
 * rebuilt after each edit. Key ids, key paths and decrypted keys are parallel lists indexed
 * together, as are the three binary token lists. Reset clears per-message state so one instance
 * can read several messages in turn.
 */
using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// Reads an incoming SOAP message, plain or MIME multipart, and processes its WS-Security header.
	/// </summary>
	internal sealed partial class SoapSecurityProcessor : EmptyBytes
	{
		/** The root part of a multipart message. */
		private MimePart bodyPart;

		/** The source input stream from which the SOAP is read. */
		private DataStream inputStream;
		/** The input filter. */
		private BoundarySearchStream boundaryStream;
		private DataStream sharedStream;

		private bool initialized = false;

		/** True to canonicalize the header payload. */
		private bool transformHeaderPayload = false;

		/** True to canonicalize the body payload. */
		private bool transformBodyPayload = false;

		/// <summary>
		/// Holds the DOM of the current message text. ParseEnvelope rebuilds it from scratch each
		/// time the text changes, and ValidatePath calls move its cursor, so code that walks
		/// GetSelectedNodes has to select its path again after any call that parses or queries
		/// elsewhere.
		/// </summary>
		private XmlTextParser parser;

		private XmlEmitter emitter;

		/** True if the message has been decrypted. */
		private bool decrypted = false;

		/** True if the message is signed. */
		private bool signed = false;

		private bool chainBuilt = false;

		private int keyFormat = 0;

		private int signingTokenFormat = 0;

		private int encryptionTokenFormat = 0;

		private bool normalizeIssuerSubject = false;
		private bool validateSignerChain = false;
		private int nonceAge = 0;

		private bool signTtl = false;

		/** True to exclude the Id attribute for the Body node. */
		private bool excludeBodyId = false;

		/** True to enable sending SOAP.*/
		private bool enableSendingSoap = false;

		/** True to skip heading empty lines.*/
		private bool skipHeadingEmptyLines = false;

		/// <summary>
		/// Signer certificate used to check signature values. When it is null at verification time,
		/// NotifySignerKey may fill it from a BinarySecurityToken, and only a certificate obtained
		/// that way is then passed to VerifySignerChain.
		/// </summary>
		private CertificateHandle signerCert;

		/// <summary>
		/// Certificate whose private key decrypts EncryptedKey values; DecryptElement fails with
		/// 1238 when it is null, unless debug symmetric keys are in use.
		/// </summary>
		private CertificateHandle encryptionCert;

		/** The protocol log for this message. */
		private LogFileWriter logger;

		/// <summary>
		/// Callback target for key notifications, user authentication and log messages. It is set
		/// only when the owner given to the constructor implements IEbmsEngine, and every call site
		/// checks it for null.
		/// </summary>
		private IEbmsEngine engine;

		private int lastError = 0;

		/// <summary>
		/// Log threshold: debug text needs 2 or more, info 1 or more, errors 0 or more. Values of 2
		/// or more also enable debug symmetric keys and the dump of the decrypted message.
		/// </summary>
		private int logLevel = 1;

		/** The first line of the message. */
		private byte[] firstLine = EmptyBytes.hmj;

		/** The complete incoming message. */
		private ByteBuilder message = new ByteBuilder();

		/** IANA character encoding. */
		private string charset = "UTF-8";
		/// <summary>
		/// MIME parts read from the stream so far, other than the root part held in bodyPart;
		/// FindPart appends to it and Reset clears it.
		/// </summary>
		private ObjectList3 parts = new ObjectList3();

		private ByteBuffer2 contentType = new ByteBuffer2();

		/** The start content reference of the multipart message. */
		private ByteBuffer2 startId = new ByteBuffer2();

		/** The boundary identifier of the multipart message. */
		private ByteBuffer2 boundary = new ByteBuffer2();

		/** The content of the headers of the SOAP message. */
		private ByteBuilder headerXml = new ByteBuilder();

		/// <summary>
		/// Id of the last non-Security header child seen by ParseEnvelope. SetHeaderXml first
		/// writes the header's own Id here, and the wsu:Id read right after it overwrites that
		/// value.
		/// </summary>
		private ByteBuffer2 signedElementId = new ByteBuffer2();

		/** Whether needs to sign the soap header payload*/
		private bool signHeaderPayload = true;

		/** The soap body buffer. */
		private ByteBuilder bodyContent = new ByteBuilder();

		/** The SigningSoapBodyPayloadChildId*/
		private string signingBodyChildId = "";

		/** Whether needs to encrypt the soap body payload */
		private bool encryptBodyPayload = true;

		/** Path of the Security node. */
		private ByteBuffer2 securityPath = new ByteBuffer2();

		/** Path of the UsernameToken. */
		private ByteBuffer2 usernameTokenPath = new ByteBuffer2();

		// Encrypted key ids.
		private ObjectList3 encryptedKeyIds = new ObjectList3();
		// Encrypted key paths.
		private ObjectList3 encryptedKeyPaths = new ObjectList3();
		// Decrypted symmetric keys.
		private ObjectList3 decryptedKeys = new ObjectList3();

		// Debug symmetric key ids.
		private ObjectList3 debugKeyIds = new ObjectList3();
		// Debug symmetric keys.
		private ObjectList3 debugKeys = new ObjectList3();

		// Binary tokens id.
		private ObjectList3 tokenIds = new ObjectList3();
		// Binary tokens value types.
		private ObjectList3 tokenValueTypes = new ObjectList3();
		// Binary tokens content.
		private ObjectList3 tokenValues = new ObjectList3();

		/// <summary>
		/// Role or actor value of the chosen Security header. When securityRole.k() is above zero
		/// before parsing, ParseEnvelope selects the Security element by that value; otherwise the
		/// header scan may store here the first role it finds.
		/// </summary>
		private ByteBuffer2 securityRole = new ByteBuffer2();

		/// <summary>
		/// 1 for the SOAP 1.1 envelope namespace and 2 for any other. It picks actor (1) or role
		/// (2) as the attribute that names the recipient of a Security header.
		/// </summary>
		private int soapVersion = 2;

		/** Soap prefix. */
		private string soapPrefix = "soapenv";

		private string wssePrefix = "wsse";
		private string wsuPrefix = "wsu";

		/// <summary>
		/// Default only; SetDataEncryptionAlgorithm turns short names and OIDs into URIs before
		/// storing them here.
		/// </summary>
		private string dataEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
		private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		private string keyAgreementAlgorithm = "";
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private string kdfAlgorithmId = "";
		private string kdfPartyUInfo = "";
		private string kdfPartyVInfo = "";
		private string kdfDigestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string hashName = "SHA256";

		private string digestName = "SHA1";

		private string keyName = "";

		private string encryptionDigestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";

		private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

		/// <summary>
		/// Passed to every MimePart this class creates and to the MimePartData used for attachment
		/// diagnostics.
		/// </summary>
		private ByteBuffer2 sourceContent = new ByteBuffer2();

		private string signingKeyRef = "";
		private string encryptionKeyRef = "";
		private string securityActor = "";
		/** True to include a nonce and a timestamp.*/
		private bool usePasswordNonce = true;
		private ByteBuffer2 signedElementList = new ByteBuffer2();

		private string timestampId = "";

		private bool buildInclusiveNamespaces = true;
		/// <summary>
		/// Raw text of the Security children other than Signature, BinarySecurityToken,
		/// EncryptedKey and EncryptedData, filled by ProcessSecurityHeader and read through
		/// ContentCount and GetContent.
		/// </summary>
		private ObjectList3 contents = new ObjectList3();
		private int timestampTtl = 4;
		/// <summary>
		/// References to CA certificates. When the list is not empty, VerifySignerChain checks the
		/// signer against them even if validateSignerChain is false.
		/// </summary>
		private ObjectList3 trustedCaCerts = new ObjectList3();
		/// <summary>
		/// XPath of an element the message has to contain. When it is absent, ProcessSecurityHeader
		/// decrypts EncryptedData under its parent and throws 1201 if the element still does not
		/// appear.
		/// </summary>
		private string requiredElement = "";

		/// <summary>
		/// Its negation is handed to each attachment digest computation in VerifySignature.
		/// </summary>
		private bool checkRevocation = true;

		private bool textTransform = true;

		private ObjectList3 extraParts = new ObjectList3();

		/// <summary>
		/// Case-insensitive substring filter checked by ShouldLog; Reset restores it to "all".
		/// </summary>
		private string logFilter = "all";

		/// <summary>
		/// Keeps the owner as engine only if it implements IEbmsEngine. The parser and emitter are
		/// built with the same owner and context.
		/// </summary>
		public SoapSecurityProcessor(object owner, object context) : base(context) {
			if (owner is IEbmsEngine) {
				engine = (IEbmsEngine)owner;
			}
			parser = new XmlTextParser(owner, context);
			emitter = new XmlEmitter(owner, context);
			emitter.n("");
			emitter.f("");
		}

		public void SetCheckRevocation(bool value) {
			checkRevocation = value;
		}

		public void SetRequiredElement(string value) {
			requiredElement = value;
		}

		public void SetValidateSignerChain(bool value) {
			validateSignerChain = value;
		}

		/// <summary>
		/// Replaces the trusted CA reference list with the given names rather than adding to it.
		/// </summary>
		public void SetSignerCertChainNames(ObjectList3 names) {
			trustedCaCerts.Clear();
			trustedCaCerts.AddRange(names);
		}

		public int ContentCount() {
			return contents.Count;
		}

		/// <summary>
		/// Indexes outside 0 to ContentCount() - 1 give an empty string instead of throwing.
		/// </summary>
		public string GetContent(int index) {
			if (index >= 0 && index < contents.Count) {
				return (string)contents[index];
			}
			return "";
		}

		public bool GetNormalizeIssuerSubject() {
			return normalizeIssuerSubject;
		}

		public void SetNormalizeIssuerSubject(bool value) {
			normalizeIssuerSubject = value;
		}

		public int GetSigningTokenFormat() {
			return signingTokenFormat;
		}

		public void SetSigningTokenFormat(int value) {
			signingTokenFormat = value;
		}

		public int GetEncryptionTokenFormat() {
			return encryptionTokenFormat;
		}

		public void SetEncryptionTokenFormat(int value) {
			encryptionTokenFormat = value;
		}

		public CertificateHandle GetEncryptionCert() {
			return encryptionCert;
		}

		public void SetEncryptionCert(CertificateHandle cert) {
			encryptionCert = cert;
		}

		public CertificateHandle GetSignerCert() {
			return signerCert;
		}

		public void SetSignerCert(CertificateHandle cert) {
			signerCert = cert;
		}


		public void SetDataEncryptionAlgorithm(string algorithm) {
			if (algorithm.StartsWith("http://", System.StringComparison.Ordinal)) {
				dataEncryptionAlgorithm = algorithm;
				return;
			}

			var cur = algorithm.ToUpper(CultureInfo.InvariantCulture);
			cur = StringUtil2.T(cur);
			if (cur.Equals("AESCBC128") || cur.Equals("AES") || cur.Equals("2.16.840.1.101.3.4.1.2")) {
				cur = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
			} else if (cur.Equals("AESCBC192") || cur.Equals("2.16.840.1.101.3.4.1.22")) {
				cur = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
			} else if (cur.Equals("AESCBC256") || cur.Equals("2.16.840.1.101.3.4.1.42")) {
				cur = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
			} else if (cur.Equals("3DES")) {
				cur = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
			} else if (cur.Equals("DES")) {
				cur = "http://www.w3.org/2001/04/xmlenc#des-cbc";
			} else if (cur.Equals("AESGCM128") || cur.Equals("AES128GCM") || cur.Equals("2.16.840.1.101.3.4.1.6")) {
				cur = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
			} else if (cur.Equals("AESGCM192") || cur.Equals("AES192GCM") || cur.Equals("2.16.840.1.101.3.4.1.26")) {
				cur = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
			} else if (cur.Equals("AESGCM256") || cur.Equals("AES256GCM") || cur.Equals("2.16.840.1.101.3.4.1.46")) {
				cur = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
			} else {
				cur = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
			}
			dataEncryptionAlgorithm = cur;
		}

		public string GetKeyAgreementAlgorithm() {
			return keyAgreementAlgorithm;
		}

		public void SetKeyAgreementAlgorithm(string algorithm) {
			// Fail logs the text and throws EdiException, so the assignment below runs only when
			// this check lets the value through.
			if (!(StringUtil2.TQ(algorithm) || StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, ""))) {
				Fail(1248, "Invalid KeyAgreementAlgorithm: " + algorithm);
			}
			keyAgreementAlgorithm = algorithm;
		}

		public void SetKeyDerivationMethod(string method) {
			if (!(StringUtil2.TQ(method) || StringUtil2.Gd(method, "") || StringUtil2.Gd(method, ""))) {
				Fail(1235, "Invalid KeyDerivationMethod: " + method);
			}
			keyDerivationMethod = method;
		}

		public void SetKdfDigestAlgorithm(string algorithm) {
			if (!(StringUtil2.TQ(algorithm) || StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, ""))) {
				Fail(1235, "Invalid KeyDerivationMethod: " + algorithm);
			}
			kdfDigestAlgorithm = algorithm;
		}

		/**
		 * Set the input stream from which the message is read.
		 */

		public void SetInputStream(DataStream stream) {
			inputStream = stream;
		}

		/// <summary>
		/// Handles one setting by name. For each known name, a request for which request.S() holds
		/// gets the current value back as text; any other request stores the value taken from the
		/// request, after which the method returns an empty string. Names not listed here go to the
		/// base class. Boolean values come back through bool.ToString, so they read "True" or
		/// "False".
		/// </summary>
		protected internal override string Qj(SettingRequest request) {
			if (request.a("SOAPPrefix")) {
				if (request.S()) {
                    return GetSoapPrefix() ?? "";
				} else {
					SetSoapPrefix(request.p());
				}
			} else if (request.a( "SignerCACert")) {
				if ( request.S()) {
					return "" ;
				}else  {
					// A value starting with "+" is added to the trusted CA list (the text from
					// index 1 on, through StringUtil2.GO), so several CAs can be given one per
					// call. Any other value replaces the whole list with that one entry. For
					// example, "caA" followed by "+caB" leaves two entries.
					string refs = request.T();
					if(refs.StartsWith("+", StringComparison.Ordinal) ) {
						trustedCaCerts.Add( StringUtil2.GO( refs, 1 ) );
					}else {
						trustedCaCerts.Clear();
						trustedCaCerts.Add( refs );
					}
				}
			} else if (request.a( "DebugSymmetricKey")) {
				if ( request.S()) {
					return "" ;
				}else  {
					// The value is split at its first "|" into a key id and a key, as in
					// "k1|keytext". The two lists each get one entry, so they stay aligned by
					// index, and DecryptElement relies on that alignment when it looks keys up by
					// id.
					var value = request.T();
					var index = value.IndexOf( "|", StringComparison.Ordinal);
					var keyid = StringUtil2.o( value, 0, index );
					var key = StringUtil2.GO( value, index + 1);
					this.debugKeyIds.Add( (object)keyid);
					this.debugKeys.Add( (object)key);
				}
			} else if ( request.a( "TransformSoapHeaderPayload")) {
				if ( request.S()) {
                    return transformHeaderPayload.ToString() ?? "";
				} else {
					transformHeaderPayload = request.b();
				}
			} else if ( request.a( "TransformSoapBodyPayload")) {
				if ( request.S()) {
                    return transformBodyPayload.ToString() ?? "";
				} else {
					transformBodyPayload = request.b();
				}
			} else if ( request.a( "SignSoapHeaderPayload")) {
				if ( request.S()) {
                    return signHeaderPayload.ToString() ?? "";
				} else {
					signHeaderPayload = request.b();
				}
			} else if ( request.a( "EncryptSoapBodyPayload")) {
				if ( request.S()) {
                    return encryptBodyPayload.ToString() ?? "";
				} else {
					encryptBodyPayload = request.b();
				}
			} else if ( request.a( "NormalizeIssuerSubject")) {
				if ( request.S()) {
					return GetNormalizeIssuerSubject().ToString() ?? "";
				} else {
					this.SetNormalizeIssuerSubject( request.b());
				}
			}
            else if (request.a("RootSoapContent")) {
                // This setting and rootSoapEncoding have no write side; a write request for either
                // falls through and returns an empty string.
                if (request.S()) {
                    return GetRootContent() ?? "";
                }
            }
            else if (request.a("rootSoapEncoding")) {
                if (request.S()) {
                    return charset ?? "";
				}
			}  else if ( request.a( "requiredElement")) {
				if ( request.S()) {
					return requiredElement ?? "";
				} else  {
					requiredElement = request.p();
				}
			}  else if ( request.a( "SigningSecurityTokenFormat")) {
				if ( request.S()) {
					return string.Concat (GetSigningTokenFormat());
				} else  {
					SetSigningTokenFormat( request.J());
				}
			}  else if ( request.a( "EncryptionSecurityTokenFormat")) {
				if ( request.S()) {
					return string.Concat (GetEncryptionTokenFormat());
				} else  {
					SetEncryptionTokenFormat( request.J());
				}
			}  else if ( request.a( "SoapVer")) {
				if ( request.S()) {
					return string.Concat (GetSoapVersion());
				} else  {
					SetSoapVersion( request.J());
				}
			} else if ( request.a( "UsePasswordNonce")) {
				if ( request.S()) {
					return GetUsePasswordNonce().ToString() ;
				} else  {
					SetUsePasswordNonce( request.b());
				}
			}else if ( request.a( "SigningSoapBodyPayloadChildId")) {
				if ( request.S()) {
					return this.signingBodyChildId ?? "";
				} else  {
					this.signingBodyChildId = request.p();
				}
			}else if ( request.a( "signTTL")) {
				if ( request.S()) {
					return signTtl.ToString() ;
				} else  {
					signTtl = request.b();
				}
			}
			else if ( request.a( "buildInclusiveNamespaces")) {
				if ( request.S()) {
					return buildInclusiveNamespaces.ToString() ;
				} else  {
					buildInclusiveNamespaces = request.b();
				}
			} else if ( request.a( "ExcludeBodyIdForUnsignedMsg")) {
				if ( request.S()) {
					return excludeBodyId.ToString() ;
				} else  {
					excludeBodyId = request.b();
				}
			}else if ( request.a( "EnableSendingSoap")) {
				if ( request.S()) {
					return enableSendingSoap.ToString() ;
				} else  {
					enableSendingSoap = request.b();
				}
			}else if ( request.a( "SkipHeadingEmptyLines")) {
				if ( request.S()) {
					return skipHeadingEmptyLines.ToString() ;
				} else  {
					skipHeadingEmptyLines = request.b();
				}
			}
			else {
				return base.Qj( request);
			}
			return "";
		}

		public void SetSignedSectionFilter(string value) {
			logFilter = value;
		}

		/** Reset the processor so that a new message can be read. */

		public void Reset() {
			// Only per-message state is cleared. Certificates, algorithm choices, requiredElement,
			// securityRole, the trusted CA list and normalizeIssuerSubject keep their values.
			// Options that Qj can set go back to their defaults, including signHeaderPayload,
			// encryptBodyPayload, usePasswordNonce, the payload transform flags, the token
			// formats, signTTL, the log level and the log filter, so callers have to set those
			// again after each Reset.
			lastError = 0;
			// C() is called on every held part and then on the body part before the references are
			// dropped, so no part of the previous message stays reachable through FindPart.
			for (int i=0; i<parts.Count; i++) {
				((MimePart)parts[i]).C();
			}
			parts.Clear();
			if (bodyPart != null) {
				bodyPart.C();
				bodyPart = null;
			}
			firstLine = EmptyBytes.hmj;
			message.x( );
			charset = "UTF-8";
			inputStream = null;

			boundaryStream = null;
			sharedStream = null;

			contentType.l();
			startId.l();
			boundary.l();
			headerXml.x( );

			signedElementId.l();

			initialized = false;
			signHeaderPayload = true;
			bodyContent.x( );

			encryptBodyPayload = true;

			securityPath.l();
			usernameTokenPath.l();

			encryptedKeyIds.Clear();
			this.encryptedKeyPaths.Clear();
			decryptedKeys.Clear();

			this.tokenIds.Clear();
			this.tokenValueTypes.Clear();
			this.tokenValues.Clear();
			parser.FinishParsing( );

			logLevel = 1;

			logFilter = "all";

			decrypted = false;

			signed = false;

			signingKeyRef = "";
			securityActor = "";
			timestampId = "";

			chainBuilt = false;

			usePasswordNonce = true;

			wssePrefix = "wsse";

			wsuPrefix = "wsu";

			signedElementList.l();
			signingTokenFormat = 0;
			encryptionTokenFormat = 0;

			SetSoapPrefix("soapenv");

			buildInclusiveNamespaces = true;

			this.debugKeyIds.Clear();
			debugKeys.Clear();

			transformHeaderPayload = false;
			transformBodyPayload = false;

			excludeBodyId = false;

			nonceAge = 0;
			signTtl = false;
		}

		/// <summary>
		/// Returns the current message text. After ProcessSecurityHeader has decrypted parts of it,
		/// this text holds the plaintext in place of the EncryptedData elements.
		/// </summary>
		public string GetRootContent() {
			return message.C();
		}

		public void SetLogger(LogFileWriter writer) {
			logger = writer;
		}

		private bool ReadPartHeaders(MimePart part) {
			return EbmsHelper.g(part, firstLine, hms);
		}

		// Reads the content type of the message and prepares the multipart decoding.

		public void LoadBoundaryParts( string type) {

			// firstLine is filled from contentType, so ParseMessage later skips reading a first
			// chunk from the stream. ReadPartHeaders then reads the header values into a temporary
			// part.
			contentType.M(type);
			firstLine = contentType.M();

			MimePart entity = null;
			try {
				try {
					entity = new MimePart();
					entity.f(sourceContent.f());
				} catch (System.IO.IOException ioe) {
					FailWith( 1224, ioe );
				}
				ReadPartHeaders( entity );

				var dd = new ByteBuffer2();
				entity.LD(dd);
				// The header parameters are scanned in order: "start" sets the content id of the
				// root part that ParseMessage looks for, and "boundary" sets the separator used
				// for every later part.
				var args = OptionPair.ParseParameters(dd.f());
				for (int i=0; i<args.Count; i++) {
					var po = (OptionPair)args[i];
					if (po.MatchesKey("start")) {
						startId.M(HeaderParser2.S(po.GetValue()));
						if (startId.uq("<")&& startId.ux(">")) {
							startId.S(1);
							startId.qq(startId.k() - 1);
						}
					} else if (po.MatchesKey("boundary")) {
						boundary.M(po.GetValue());
					}
				}
			} finally {
				// The temporary part is only used to read parameters, so C() is called on it in
				// the finally block, even after FailWith has thrown.
				if (entity != null) {
					entity.C();
				}
			}
		}

		public void ParseMessage() {
			// When the "Incoming" section is logged, the raw stream is wrapped so its bytes go to
			// the log with the ".in" suffix as they are read.
			DataStream stream = inputStream;
			if (ShouldLog("Incoming")) {
				stream = new LoggingStream(stream, logger, ".in", contentType.f());
			}
			boundaryStream = new BoundarySearchStream(stream, EmptyBytes.e);
			var ss = boundaryStream;

			// No content type was loaded, so the first chunk is read from the stream instead. With
			// skipHeadingEmptyLines set, the loop strips leading empty lines before firstLine is
			// taken.
			if (firstLine.Length == 0) {
				var cc = new ByteBuilder();
				cc.g(ss.ReadAllBytes());
				if (skipHeadingEmptyLines) {
					while (cc.Y(EmptyBytes.hml)) {
						cc.a(0, 2);
					}
				}
				cc.C(EmptyBytes.hml);
				firstLine = cc.g();
			}
			message.x(charset);
			// There are three cases. A first line starting with '<' (0x3C) is a bare envelope, and
			// message is filled from it alone. An empty boundary means a single body, read to the
			// end of the stream in 1024-byte chunks. Otherwise the multipart path finds the root
			// part by startId and loads it into message.
			if (firstLine[0] == 0x3C) { // Plain SOAP envelope, no MIME parts.
				message.g(firstLine);
			} else if (boundary.k() == 0) {
				// The message is not multipart: read its whole content.
				ss.SetStrictBoundary( false);
				ss.SetBoundary(EmptyBytes.hmj );
				byte[] buffer = new byte[1024];
				while (true) {
					try {
						int bytesRead = ss.rG( buffer);
						if (bytesRead <= 0) {
							break;
						}
						message.S( buffer, 0, bytesRead);
					} catch (System.IO.IOException ioe) {
						FailWith( 1224, ioe);
					}
				}
				LogInfo( "Read Only one part:");
				LogInfo( message.C());
			} else { 
				// Prepare multipart decoding.
				ss.SetStrictBoundary( true);
				// The search boundary is "--" plus the declared boundary, so boundary=abc gives
				// "--abc". FindPart reads parts until one matches startId, and a missing root part
				// fails with 1225.
				ss.SetBoundary(StringUtil2.xu("--" + boundary.f()));
				ss.ReadAllText(hms);
				bodyPart = FindPart(startId.f());
				if (bodyPart == null) {
					Fail( 1225, "Cannot find body part.");
				}
				// When bodyPart.f() is false, the root part's content is first copied from the
				// stream, as FindPart does for held parts, and only then loaded into message.
				if (!bodyPart.f()) {
					try {
						CopyPartContent(bodyPart, boundaryStream, boundary);
					} catch (System.IO.IOException ioe) {
						FailWith( 1224, ioe);
					}
				}
				try {
					bodyPart.La( message);
				} catch (System.IO.IOException ioe) {
					FailWith( 1224, ioe);
				}
			}
			// The envelope is parsed only once the message text is complete. Parsing sets the
			// Security and UsernameToken paths that ProcessSecurityHeader needs.
			ParseEnvelope();

			if (ShouldLog("IncomingMessage")) {
				logger.WriteBytes( ".ieb", message.g());
			}
		}

		/// <summary>
		/// Rebuilds the DOM from the current message text, then recomputes the SOAP version, the
		/// UsernameToken and Security paths, the saved header and the body copy. Every decryption
		/// step calls it again, so all of these follow the edited text. Any failure while loading
		/// the text is reported as 1226.
		/// </summary>
		private void ParseEnvelope() { // Called only on received message to process it.
			parser.FinishParsing();
            parser.SetBuildDom(true);

			try {
				if (logLevel >= 2) {
					LogDebug( "Loading root soap:" + message.C());
				}
				parser.AppendString( message.C());
			}
			catch (System.Exception e) {
				FailWith( 1226, e);
			}
			// Find the envelope prefix
			parser.ValidatePath( "/Envelope");
			SetSoapPrefix( parser.GetDomLocalName());

			// The version comes from the namespace bound to the envelope prefix: the SOAP 1.1
			// envelope URI gives 1 and any other bound URI gives 2. If no binding matches,
			// soapVersion keeps its earlier value.
			if (!StringUtil2.TQ( soapPrefix)) {
				// Find which uri is defined to this prefix
				for (int i = 0; i < parser.GetNamespaces().Count; i++) {
					var binding = (NamespaceBinding)parser.GetNamespaces()[i];
					if (binding.q().Equals( soapPrefix)) {
						if (binding.x().Equals( "http://schemas.xmlsoap.org/soap/envelope/")) {
							soapVersion = 1;
							break;
						} else {
							soapVersion = 2;
							break;
						}
					}
				}
			}

			if (parser.HasPath( "/Envelope/Header")) {
				parser.ValidatePath( "/Envelope/Header");

				// Example: with SOAP 1.1 and securityActor "urn:a", the path tried is
				// /Envelope/Header/Security[@actor="urn:a"]/UsernameToken. If it exists,
				// usernameTokenPath holds the path of the Security element, not of the token.
				string roleattrname = soapVersion == 1 ? "actor" : "role";

				usernameTokenPath.l();
				securityPath.l();

				if (securityActor.Length > 0) {
					string get = "/Envelope/Header/Security[@" + roleattrname + "=\"" + securityActor + "\"]";
					if (parser.HasPath( get + "/UsernameToken")) {
						usernameTokenPath.M( get);
					}
				}

				// When no match by actor was found, the first UsernameToken under any Security
				// element is used.
				if (usernameTokenPath.k() <= 0) {
					string get = "/Envelope/Header/Security/UsernameToken";
					if (parser.HasPath( get)) {
						EdiDocumentNode tokenNode = parser.FindNode( get).b();
						usernameTokenPath.M( tokenNode.g());
					}
				}

				bool hassec = false;
				// A preset role selects the Security element by exact role match; otherwise the
				// header children are scanned one by one.
				if (securityRole.k() > 0) {
					string get = "/Envelope/Header/Security[@" + roleattrname + "=\"" + securityRole.f() + "\"]";
					if (parser.HasPath( get)) {
						securityPath.M( get);
					}
				} else {
					string nodename = "/Envelope/Header";
					parser.ValidatePath( nodename);
					ObjectList3 children = parser.GetSelectedNodes();
					// count is the 1-based position of the current Security child among its
					// Security siblings, which the positional XPath below needs; for example, the
					// second Security child gives /Envelope/Header/Security[2].
					int count = 0;
					bool foundname = false;
					for (int i = 0; i < children.Count; i++) {
						EdiDocumentNode child = (EdiDocumentNode)children[i];
						if (child.o( "Security")) {
							hassec = true;
							count++;
							// Only the first Security child for which child.U("UsernameToken") is
							// null is examined. Its role or actor attribute, when present, is
							// copied into securityRole, and the branch below then picks the
							// element either by its position or by that role value.
							if (!foundname && child.U("UsernameToken") == null) {
								string recip = null;
								for (int j = 0; j < child.L.Count; j++) {
									HtmlAttribute attribute = (HtmlAttribute) child.L[j];
									if (attribute.R( roleattrname)) {
										recip = attribute.f();
										securityRole.M( recip);
										break;
									}
								}
								if (StringUtil2.TQ( recip) ) {
									foundname = true;
									nodename += "/Security[" + count + "]";
									securityPath.M( nodename);
								} else {
									if (usernameTokenPath.k() <= 0) { // don't reset for username token
										nodename = "/Envelope/Header/Security[@" + roleattrname + "=\"" + securityRole.f() + "\"]";
										if (parser.HasPath( nodename)) {
											securityPath.M( nodename);
										}
									}
								}
							}
						} else { // not Security, save the rest
							// Each non-Security child replaces the saved header and the signed
							// element id, so the last such child before the loop stops wins. With
							// transformHeaderPayload set, the message is run through exclusive
							// canonicalization at this child's path to add missing namespace
							// declarations, then reparsed, and only the content under /Header/ is
							// kept.
							if (transformHeaderPayload) { // Add missing namespaces for canonical header.
								string normalizedheader = EbmsHelper.x( message.C(), parser.GetLastXPath(),
										"http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
								var headerParser = new XmlTextParser( null, new object());
								headerParser.SetBuildDom( true);
								headerParser.AppendString( normalizedheader);
								headerParser.ValidatePath("/Header/");
								SetHeaderXml( headerParser.GetDomContent());
							} else {
								SetHeaderXml( parser.GetBufferRange( child.n(), child.q()));
							}
							signedElementId.M( EbmsHelper.x( child, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
						}
						// The scan stops early once a Security element was chosen by position and
						// some header content has been saved; otherwise it runs through every
						// child.
						if (foundname && headerXml.U() > 0) {
							break;
						}
					}
				}

				// Fails only when a Security element exists but neither a UsernameToken path nor a
				// Security path was found. A header without any Security element passes, and
				// ProcessSecurityHeader then returns at once.
				if (hassec && usernameTokenPath.k() <= 0 && securityPath.k() <= 0) {
					Fail( 1201, "Cannot find valid Securty node or UsernameToken.");
				}

			}

			if (parser.HasPath( "/Envelope/Body")) {
				parser.ValidatePath( "/Envelope/Body");
				// With transformBodyPayload set, the body is canonicalized the same way as the
				// header and reparsed, so the stored copy carries the namespace declarations it
				// uses.
				if (transformBodyPayload) {
					// Add missing namespaces for canonical body.
					string bodystr = EbmsHelper.x(message.C(), parser.GetLastXPath(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
					var bodyParser = new XmlTextParser( null, new object());
					bodyParser.SetBuildDom(true);
					bodyParser.AppendString(bodystr);
					bodyParser.ValidatePath("/Body/");
					SetBodyContent(bodyParser.GetDomContent());
				} else {
					SetBodyContent(parser.GetDomContent());
				}
			}
		}

		/// <summary>
		/// Copies one part's bytes from the stream into the part, up to the next "--" boundary. In
		/// MIME the line break before a boundary belongs to the delimiter, so a chunk ending in CR
		/// LF has those two bytes cut, and EmptyBytes.hml is written in their place only if more
		/// data follows. The method returns true whenever it ends normally; read errors propagate
		/// to the caller.
		/// </summary>
		public static bool CopyPartContent(MimePart part, BoundarySearchStream stream, ByteBuffer2 partBoundary) {
			stream.SetStrictBoundary( false);
			stream.SetBoundary( EmptyBytes.e);
			stream.SetStrictBoundary( true);
			stream.SetBoundary(StringUtil2.xu("--" + partBoundary.f()));

			byte[] buffer = new byte[4096];
			byte[] dangled = null;
			while (true) {
				int bytesRead = stream.rG( buffer);
				if (bytesRead <= 0) {
					break;
				} else {
					if (dangled != null) {
						part.Y(dangled, 0, dangled.Length);
						dangled = null;
					}
					// Example: a 10-byte read ending in CR LF writes 8 bytes now and holds the
					// pair back. If the next read returns 0, the pair is dropped; otherwise
					// EmptyBytes.hml is written before that next chunk.
					if (bytesRead > 1 && buffer[bytesRead-2] == 0x0d && buffer[bytesRead-1] == 0x0a) {
						// Found the stripped off \r\n
						dangled = EmptyBytes.hml;
						bytesRead -= 2;
					} else if (bytesRead == buffer.Length && buffer[bytesRead-1] == 0x0d) {
						byte[] oneByte = new byte[1];
						if (stream.ReadRange( oneByte, 0, oneByte.Length) > 0) {
							int value = oneByte[0] & 0xff;
							if (value == 0x0a) {
								dangled = EmptyBytes.hml;
								bytesRead--;
							} else {
								byte[] test = new byte[bytesRead+1];
								ArrayUtil.C(buffer, 0, test, 0, bytesRead);
								test[bytesRead] = (byte) (value & 0xff);
								part.Y(test, 0, bytesRead+1);
								continue;
							}
						}
					}
					part.Y(buffer, 0, bytesRead);
				}
			}
			part.i(true);
			part.E();
			return true;
		}

		private bool HasLeadingLineBreak() {
			return false;
		}

		/** Reads the next boundary line; returns false at the end of the message. */
		private bool ReadNextBoundary() {

			// Reads the line that follows a part. A line that ByteBuilder.o matches with "--" is
			// the final delimiter and returns false. A line matched with EmptyBytes.hml is rebuilt
			// into firstLine for ReadPartHeaders. Any other line clears firstLine. The result is
			// whether firstLine ended up non-empty.
			BoundarySearchStream ss = boundaryStream;
			ss.SetStrictBoundary( false);
			ss.SetBoundary( EmptyBytes.e);
			byte[] line = ss.ReadAllBytes();

			if(line.Length == 0 && HasLeadingLineBreak()) {
				line = ss.ReadAllBytes();
				if(line.Length != 0 && !ByteBuilder.o( line, StringUtil2.xu("--")) && !ByteBuilder.o( line, EmptyBytes.hml)) {
					ByteBuilder tmp = new ByteBuilder(EmptyBytes.hml);
					tmp.C( line);
					line = tmp.g();
				}
			}

			if(ByteBuilder.o( line, StringUtil2.xu("--")) ) {
				// That means we are reaching the end.
				return false;
			} else if(ByteBuilder.o( line, EmptyBytes.hml)) {
				ByteBuilder lb = new ByteBuilder();
				lb.a( line, 2, line.Length - 2);
				lb.C(EmptyBytes.hml );
				firstLine = lb.g();
			} else {
				firstLine = EmptyBytes.hmj;
			}
			return firstLine.Length != 0;
		}


		/// <summary>
		/// Checks one ds:Signature in two stages: first the SignatureValue over the canonicalized
		/// SignedInfo, with any exception reported as 1227, then each Reference digest, with a
		/// mismatch reported as 1229. signaturePath has to be the XPath of this same Signature,
		/// because SignedInfo is taken from the message text at that path, not from the node.
		/// </summary>
		private void VerifySignature( EdiDocumentNode signature, string signaturePath) {

			EdiDocumentNode canonicalization = EbmsHelper.w( signature, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");

			string canonicalizationAlgorithm = EbmsHelper.q( canonicalization, "Algorithm");
			string signatureMethod = EbmsHelper.h( signature, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
			string signatureValue = EbmsHelper.n( signature, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
			string prefixList = EbmsHelper.h( canonicalization, "InclusiveNamespaces",
				"http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
			var keyInfo = EbmsHelper.w( signature, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
			// Recorded before NotifySignerKey, which may fill the signer certificate from a
			// BinarySecurityToken. The chain is checked only in that case, so a certificate set by
			// the caller is never passed to VerifySignerChain.
			var keyinfoqueried = GetSignerCert() == null;
			NotifySignerKey(keyInfo);
			var signedInfo = TransformSignature(canonicalizationAlgorithm, prefixList, signaturePath, "", null);
			try {
				EbmsHelper.x( signedInfo, GetSignerCert(), signatureMethod, signatureValue);
				if(keyinfoqueried && GetSignerCert() != null) {
					VerifySignerChain();
				}
			} catch(System.Exception e) {
				FailWith( 1227, e);
			}
			var envelope = parser.FindNode( "/Envelope");
			var references = EbmsHelper.S( signature, "Reference", "http://www.w3.org/2000/09/xmldsig#");
			for(int i=0; i<references.Count; i++) {
				var reference = (EdiDocumentNode)references[i];
				string uri1 = EbmsHelper.q( reference, "URI");
				LogDebug( "Verify ref uri=" + uri1);

				string dm1 = EbmsHelper.h( reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");

				string expecteddigest = EbmsHelper.n( reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");

				string tr1 = EbmsHelper.h( reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");

				string pref = EbmsHelper.h( reference, "InclusiveNamespaces",
						"http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");

				MimePart attachentity = null;
				string actualhash = "";
				ByteBuffer2 plain = new ByteBuffer2(); // Content that doesn't have to be canonicalized.

				// "#id" references are digested from the element whose Id or id equals the
				// fragment. "cid:" references are looked up as MIME parts, reading further parts
				// from the stream if needed. Any other URI fails with 1228.
				if(uri1.StartsWith("#", StringComparison.Ordinal)) {
					string rid1 = StringUtil2.GO( uri1, 1);
					actualhash = ComputeReferenceDigest( message.C(), rid1, tr1, pref, dm1, envelope.w(), envelope.x());
				} else if(uri1.StartsWith("cid:", StringComparison.Ordinal)) {
					string attachment_cid = StringUtil2.GO( uri1, 4);
					attachentity = FindPart( attachment_cid);
					if(attachentity == null) {
						Fail( 1225, "Cannot find part with id: " + attachment_cid + " to verify.");
					}
					string algorim = StringUtil2.GO( dm1, dm1.IndexOf('#') + 1);
					attachentity.Lf( algorim);
					attachentity.LV( tr1);

					ByteBuffer2 cfg = new ByteBuffer2();
					try {
						attachentity.i( cfg, false, plain, !checkRevocation);
					} catch(System.IO.IOException ioe) {
						FailWith( 1224, ioe);
					}
					actualhash = StringUtil2.h( cfg.M());
				} else {
					Fail( 1228, "Unknown reference: " + uri1);
				}
				// Line breaks are removed from both values, so base64 text wrapped over several
				// lines still compares equal.
				expecteddigest = expecteddigest.Replace( "\n", "");
				expecteddigest = expecteddigest.Replace( "\r", "");
				actualhash = actualhash.Replace( "\n", "");
				actualhash = actualhash.Replace( "\r", "");
				LogDebug( "Verify ref DigestValue=" + expecteddigest);
				LogDebug( "Verify ref ActualDigest=" + actualhash);

				bool matched = expecteddigest.Equals( actualhash);
				// The digest may also match the content without canonicalization.
				if(!matched && plain.k() > 0) {
					LogError( "ExcC14n digest match failed. Checking digest with no canonicalization.");
					matched = expecteddigest.Equals( StringUtil2.h( plain.M()));
				}
				// Before failing, an attachment mismatch logs the transform and the transformed
				// headers and content, so the log shows what was actually digested.
				if(!matched) {
					if(attachentity != null) {
						LogError( "Attachment Uri:" + uri1);
						LogError( "Attachment transform:" + attachentity.M());

						var ee = new ByteBuffer2();
						attachentity.a( ee);
						LogError( "Attachment transformed headers:" + ee.f());

						LogError( "Attachment transformed content:");
						try {
							var tempbuf = new ByteBuilder();
							var entity = new MimePartData( sourceContent.f(), "");
							LogErrorStream(attachentity.Y( false, entity, tempbuf, false));
						}
						catch( System.IO.IOException temp)
						{
						LogError( "Not able to read transformed content." + EdiException.J(temp));
						}
					}

					Fail( 1229, "Digest verification failed for: " + uri1 + ", Expected: " + expecteddigest + ", but was: " + actualhash);
				}
			}
		}

		/// <summary>
		/// Builds a store from the trusted CA references and verifies the signer certificate
		/// against it when validateSignerChain is set or any CA is listed; with neither, nothing is
		/// checked. A non-zero result throws EdiException with that code, and VerifySignature's
		/// catch turns it into a 1227 failure with the same text.
		/// </summary>
		private void VerifySignerChain() {
			var cd = new ObjectList3();
			int i;
			for(i=0; i<trustedCaCerts.Count; i++) {
				string trustca = (string)trustedCaCerts[i];
				var ca = new CertificateHandle( 7, trustca, "", "*");
				cd.Add( ca);
			}

			if(validateSignerChain || cd.Count > 0) {
				var certval = new CertificateStore();
				certval.SetStore( cd);

				var errcode = certval.Verify( GetSignerCert());
				if(errcode != 0) {
					throw new EdiException( errcode, "The signature value is ok, but the signer cert chain is not trusted. Code: " + errcode);
				}
			}
		}

		/// <summary>
		/// Decrypts one xenc:EncryptedData node with the symmetric key named in its KeyInfo.
		/// Encrypted keys are decrypted on first use and cached in decryptedKeys at the same index
		/// as encryptedKeyIds, so several elements sharing one key need a single key decryption.
		/// Inline CipherValue data comes back as text in the message charset; cid CipherReference
		/// data is decrypted inside the MIME part, and an empty string is returned.
		/// </summary>
		private string DecryptElement(EdiDocumentNode node) {

			string id = EbmsHelper.q( node, "Id");

			string mimeType = EbmsHelper.q( node, "MimeType");
			string dataType = EbmsHelper.q( node, "Type");
			string algorithm = EbmsHelper.h( node, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");

			string refkeyid = "";
			EdiDocumentNode keyInfo = EbmsHelper.w( node, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
			if(keyInfo != null) {
				// The wsse:Reference URI is looked up in the WSS 1.0 namespace, then in the 1.1
				// namespace. A missing id fails with 1230, as does one not starting with "#".
				// Otherwise the "#" is removed, so "#EK-1" is matched as "EK-1".
				refkeyid = EbmsHelper.h( keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");
				if(StringUtil2.TQ( refkeyid)) {
					refkeyid = EbmsHelper.h( keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
				}
				if(StringUtil2.TQ( refkeyid)) {
					Fail( 1230, "Could not find key id for: " + id);
				}
				if(!refkeyid.StartsWith("#", StringComparison.Ordinal)) {
					Fail( 1230, "Invalid key reference id: " + refkeyid);
				}
				refkeyid = StringUtil2.GO( refkeyid, 1);
			}
			// Get the decrypted key; an empty key id matches all available keys
			var key = new DigestState();
			int keyindex = -1;

			// Unless the StringUtil2.TQ check holds for the reference, keys with another id are
			// skipped. A matching id sets keyindex, and the loop stops once that key is ready.
			for(int i=0; i<encryptedKeyIds.Count; i++) {
				if(!StringUtil2.TQ( refkeyid)&& !encryptedKeyIds[i].Equals( (object)refkeyid)) {
					continue;
				}
				if(encryptedKeyIds[i].Equals( (object)refkeyid)) {
					keyindex = i;
				}
				// Keep the decrypted key because more than one element may use it
				key = (DigestState)decryptedKeys[i];
				if(key == null) {
					LogDebug( "Decrypting Key: " + refkeyid);
					var keyData = ReadEncryptedKey( parser, encryptedKeyPaths[i].ToString());
					NotifyRecipientKey(i, algorithm);
					if(GetEncryptionCert() == null) {
						// Debug symmetric keys are used only when no encryption certificate is
						// set, logLevel is 2 or more and at least one key was given through
						// DebugSymmetricKey. A single debug key is used whatever its id; with
						// several, the one whose id matches the reference is used.
						if(logLevel >= 2 && debugKeys.Count > 0) {
							LogDebug( "It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
						} else {
							Fail( 1238, "Cannot decrypt key. No certificate is specified.");
						}
					}

					key = new DigestState();
					try {
						LogDebug( "doDecryptKey now");
						if(GetEncryptionCert() == null && logLevel >= 2 && debugKeys.Count > 0) {
							LogDebug( "It seems that we are debugging, Certificate is null, try use debug symmetric key");
							if(debugKeys.Count == 1) {
								LogDebug( "There is only one debug symmetric key, just use it: " + debugKeys[0]);
								if(this.debugKeyIds.Count == 1) {
									LogDebug( "There is only one debug symmetric key, its key id is: " + this.debugKeyIds[0]);
								}
								key.PQ( StringUtil2.xj( debugKeys[0].ToString()));
							} else {
								LogDebug( "Try to find debug symmetric key, by key id: " + refkeyid);
								for(int s=0; s<this.debugKeyIds.Count; s++) {
									if(StringUtil2.Gd( this.debugKeyIds[s].ToString(), refkeyid )) {
										string keyinb64 = debugKeys[s].ToString();
										LogDebug( "OK, found debug symmetric key: " + keyinb64);
										key.PQ( StringUtil2.xj( keyinb64));
										break;
									}
								}
							}
						}
						// The certificate-based DecryptKey runs only when key.R() is still 0 after
						// the debug lookup.
						if(key.R() == 0) {
							DecryptKey( keyData, this.GetEncryptionCert(), algorithm, key);
						}

						// At logLevel 2 or more the decrypted key is logged, once alone and once
						// as "DebugSymmetricKey=" followed by the id, "|" and the key text.
						if(logLevel >= 2) {
							LogDebug( "decrypted symmetric key:" + StringUtil2.xd( key.i()));
							LogDebug( "DebugSymmetricKey=" + refkeyid + "|" + StringUtil2.xd( key.i()));
						}
						decryptedKeys.V(key,i);
					} catch(EdiException ex) {
						var x509idn = (EdiDocumentNode)parser.FindNode(encryptedKeyPaths[i].ToString());
						var certissuer = EbmsHelper.n( x509idn, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
						var certsn = EbmsHelper.n( x509idn, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");

						string info = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
						if(!StringUtil2.TQ( certissuer)) {
							var curcert = GetEncryptionCert();
							if(!certissuer.Equals( curcert.GetSubjectName())) {
								info += " The required certificate's issuer is: '" + certissuer  + "' but the specified certificate's issuer is '" + curcert.GetSubjectName() + "'.";
							}
							if(!certsn.Equals( curcert.GetSignatureAlgorithm())) {
								string dec = curcert.GetSignatureAlgorithm();
								var hex = CertificateTrustEntry.HexToDecimal( dec);
								info += " The required certificate's serial number is: '" + certsn + "' but the specified certificate's serial number is '" + hex + "' (Hex:'" + dec + "').";
							}
						}
						info += " Inner Exception: " + ex.q();
						Fail( 1238, info);
					}
				}
				if(keyindex >= 0) {
					break;
				}
			}        // loop shared keys

			// If no key matched, the StringUtil2.TQ check on the reference decides between falling
			// back to the first decrypted key and failing with 1230.
			if(keyindex < 0) {
				if (StringUtil2.TQ( refkeyid) && decryptedKeys.Count > 0){
					keyindex = 0;
					key = (DigestState)decryptedKeys[keyindex];
				} else {
					Fail( 1230, "Cannot find key for id: " + refkeyid);
				}
			}

			// Fails with 1231 when neither a CipherReference nor CipherValue content is present.
			// Only "cid:" CipherReference URIs are accepted (1232), and an empty cid fails with
			// 1226.
			var xenc_encdata = EbmsHelper.w( node, "CipherData", "http://www.w3.org/2001/04/xmlenc#");
			var xenc_attref = EbmsHelper.w( xenc_encdata, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");

			string b64enc = EbmsHelper.n( xenc_encdata, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");

			if(xenc_attref == null && StringUtil2.TQ( b64enc)) {
				Fail( 1231, "No CipherReference or CipherValue node found in: " + id);
			}
			if(xenc_attref != null) {
				string enc_ref = EbmsHelper.q( xenc_attref, "URI");
				// Retrieve attachment
				if(!enc_ref.StartsWith("cid:", StringComparison.Ordinal)) {
					Fail( 1232, "Only cid references are supported.");
				}

				string part = StringUtil2.GO( enc_ref, 4);
				if(StringUtil2.TQ( part)) {
						Fail( 1226, "Bad format, the cid is empty.");
				}

				EbmsHelper.h(xenc_attref, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
				var attachment = FindPart( part);
				if(attachment == null) {
					Fail( 1225, "Cannot find part with id: " + part);
				}
				// The attachment is decrypted in place with the same key and algorithm, and its
				// MIME type is replaced by the EncryptedData MimeType attribute when one is given.
				// Read failures are reported as 1236.
				try {
					attachment.LS( true);
					attachment.Lg(dataType);
					attachment.i( key, algorithm, boundary);
				} catch(System.IO.IOException ioe) {
					FailWith( 1236, ioe);
				}
				if(!StringUtil2.TQ( mimeType)) {
					attachment.M( mimeType);
				}
			} else {
				// Inline data: the CipherValue is decrypted with the key and turned into text in
				// the message charset, which the caller splices into the message in place of the
				// EncryptedData element.
				return StringUtil2.Gh(EbmsHelper.p( b64enc, algorithm, key), charset);
			}
			return "";
		}



		/// <summary>
		/// Chooses between key agreement and key transport. When keyData.X passes IsKeyWrap, only
		/// the ECDH-ES agreement method is accepted, and any other fails with 1248. All other keys
		/// go to EbmsHelper.x with the cipher value, digest method, certificate, MGF and OAEP
		/// parameters read by ReadEncryptedKey. The result is written into the key object passed
		/// in.
		/// </summary>
		private void DecryptKey( EncryptedKeyData keyData, CertificateHandle cert, string algorithm, DigestState key) {
			if (!StringUtil2.TQ( keyData.X) && IsKeyWrap(keyData.X)) {
				if (StringUtil2.Gd( keyData.B, "http://www.w3.org/2009/xmlenc11#ECDH-ES")) {
					DecryptKeyAgreement( keyData, cert, algorithm, key);
				} else {
					Fail( 1248, "Not supported for KeyAgreementMethod: " + keyData.B);
				}
				return;
			}
			EbmsHelper.x( keyData.O, keyData.N, cert, keyData.y, keyData.t, key);
		}

		/// <summary>
		/// Rebuilds the sender's EC public key from keyData.r and checks its curve against the
		/// curve named in the key data. It then derives the shared secret from cert's private key
		/// and that public key. With a key-wrap algorithm, the secret unwraps the AES-wrapped key
		/// in keyData.O, and a failure there is 712; otherwise the secret itself becomes the
		/// content key.
		/// </summary>
		private void DecryptKeyAgreement( EncryptedKeyData keyData, CertificateHandle cert, string algorithm, DigestState key) {

			byte[] publicKeyBytes = StringUtil2.C( keyData.r);
			var peerKey = new PublicKeyInfo2();
			CertificateHelper.be( peerKey, StringUtil2.xh( StringUtil2.S( publicKeyBytes, "EC PUBLIC KEY")));
			SshKeyBlob peerBlob = peerKey.bwv;
			// The curve name is lower-cased and its "urn:oid:" prefix dropped, so "urn:oid:1.2.3"
			// is compared as "1.2.3". A mismatch with the peer key's curve fails with 1238.
			string curve = keyData.H.ToLower(CultureInfo.InvariantCulture);
			if (curve.StartsWith("urn:oid:", StringComparison.Ordinal)) {
				curve = StringUtil2.GO(curve, 8);
			}
			if (!StringUtil2.Gd(curve, peerBlob.w())) {
				Fail(1238, "curve oid not matching");
			}
			// Client public key
			var peerContainer = new KeyContainer();
			peerContainer.LoadFrom( peerBlob, false );

			// Own private key
			var ownContainer = new KeyContainer();
			ownContainer.LoadFrom( (SshKeyBlob)CertificateHelper.p(cert), true);

			byte[] sharedKey = this.DeriveKey(ownContainer, peerContainer, keyData.X, algorithm, keyData.K, keyData.Q);

			var keyBytes = new ByteBuffer2();
			if (IsKeyWrap(keyData.X)) {
				var keyWrap = new AesKeyWrap();
				var wrappedKey = StringUtil2.C(keyData.O);
				try {
					keyBytes.b(keyWrap.n( sharedKey, wrappedKey, 0, wrappedKey.Length));
				}
				catch( System.Exception)
				{
					Fail( 712, "Error decrypting: Failed to unwrap AES key.");
				}
		} else {
				keyBytes.b(sharedKey);
			}

			key.PW( keyBytes);
		}

		/** Reads the parameters of the EncryptedKey node at the given path. */
		private EncryptedKeyData ReadEncryptedKey(XmlTextParser objfile, string refkeyid) {
			// Moves the parser cursor to the EncryptedKey at the given path. Key-wrap keys are
			// read by reparsing the node through XmlDocumentLoader; other keys get their OAEP
			// parameters, MGF and digest method from EncryptionMethod. The CipherValue is read in
			// both cases.
			objfile.ValidatePath(refkeyid);
			var encdata = objfile.GetDomCursor();
			var ee = EbmsHelper.w( encdata, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
			string ee_algorithm = EbmsHelper.q( ee, "Algorithm");
			LogDebug( "Algorithm: " + ee_algorithm);
			var keyData = new EncryptedKeyData();

			if (IsKeyWrap(ee_algorithm)) {
				string keyXml = objfile.GetDomValue();
				var sxr = new XmlDocumentLoader( null, new object());
				sxr.SetBuildDom( true);
				sxr.AppendString( keyXml);
				keyData = sxr.a;
			} else {
				string p1 = EbmsHelper.n( ee, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
				var buffer = new ByteBuffer2();
				if(!StringUtil2.TQ( p1)) {
					LogDebug( "OAEPparaams: " + p1);
					buffer.M( p1);
					buffer.o();
					buffer.J();
				}
				keyData.t = buffer.f();

				string mm = EbmsHelper.h( ee, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");
				// For rsa-oaep-mgf1p and xmlenc11 rsa-oaep, mm is replaced by the MGF1-SHA1 URI
				// when it passes the StringUtil2.TQ check; for other algorithms it is stored as
				// read.
				if (ee_algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || ee_algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep" )) {
					if(StringUtil2.TQ( mm)) {
						mm = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
					}
					LogDebug( "MGF:" + mm );
				}
				keyData.y = mm;

				string dig = EbmsHelper.h( ee, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
				LogDebug( "DigestMethod: " + dig);
				keyData.N = dig;
			}
			string a8 = EbmsHelper.n( EbmsHelper.w( encdata, "CipherValue", "http://www.w3.org/2001/04/xmlenc#"), "CipherValue", "http://www.w3.org/2001/04/xmlenc#");

			LogDebug( "CipherValue: " + a8);
			keyData.O = a8;
			return keyData;
		}

		/** Checks the UsernameToken of the message. */
		private void VerifyUsernameToken() {
			// Looks for the token under the stored path in the WSS 1.0 namespace, then in 1.1. A
			// missing token or Password fails with 1201, and only Base64Binary nonces are
			// accepted. The engine judges plain passwords through AuthenticateUser; with no engine
			// the result stays false, so such a token is rejected with 1242.
			if (usernameTokenPath.k() <= 0) {
				return;
			}
			string ns = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
			var token = EbmsHelper.w( parser.FindNode( usernameTokenPath.f() ), "UsernameToken", ns);
			if ( token == null ) {
				ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
				token = EbmsHelper.w( parser.FindNode( usernameTokenPath.f() ), "UsernameToken", ns);
			}

			if(token == null) {
				Fail( 1201, "UsernameToken not found.");
			}
			string getusername = EbmsHelper.n( token, "Username", ns);
			var password1 = EbmsHelper.w( token, "Password", ns);
			if(password1 == null) {
				Fail( 1201, "Password node not found.");
			}
			byte[] nonce = EmptyBytes.hmj;
			var nonce04 = EbmsHelper.w( token, "Nonce", ns);
			if(nonce04 != null) {
				string nonceb64 = EbmsHelper.n( token, "Nonce", ns);
				if(!StringUtil2.TQ( nonceb64)) {
					string nonceenc = EbmsHelper.q( nonce04, "EncodingType");
					if(StringUtil2.Gd(nonceenc, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")) {
						nonce = StringUtil2.C( nonceb64);
					} else {
						Fail( 1201, "Not supported nonce encoding type:" + nonceenc);
					}
				}
			}
			string passwordtype = EbmsHelper.q( password1, "Type");
			var rawpassword = EbmsHelper.n( token, "Password", ns);
			// One-element arrays act as in-out slots for the engine callback, which can set
			// authresults[0] and replace passwords[0].
			var passwords = new string[1];
			passwords[0] = rawpassword;
			var authresults = new bool[1];
			AuthenticateUser( getusername, passwords, passwordtype, authresults);
			string errinfo = "UsernameToken not accepted.";
			// For PasswordDigest the engine's answer is not used. The digest of nonce, Created and
			// passwords[0], as it stands after the callback, is compared with the received value
			// instead, so the engine has to put the stored password into passwords[0].
			if(StringUtil2.Gd(passwordtype, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest")) {
				string created = EbmsHelper.n( token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
				var converteddigest = new ByteBuffer2();
				try {
					ComputePasswordDigest( nonce, created, passwords[0], converteddigest);
				} catch(System.Security.Cryptography.CryptographicException) {
					Fail( 1237, "Cannot calculate password digest.");
				}
				authresults[0] = converteddigest.ToString().Equals(rawpassword);
				errinfo = "Password digest does not match, probably the password is incorrect.";
			}
			if (!authresults[0]) {
				Fail( 1242, errinfo);
			}
		}

		/** Decrypts the EncryptedData nodes below the given path, also nested ones. */
		private string DecryptHeader(string path) {
			// Scans the children of path for EncryptedData. The first one found is decrypted, its
			// text replaced in the message and the envelope reparsed, and the scan restarts
			// because the old nodes and offsets no longer match the text. Other children are
			// searched recursively, and a result from that call also counts as a decryption and
			// restarts the scan. Returns the value at path once anything was decrypted.
			if (!parser.HasPath(path)) {
				return "";
			}
			bool found = false;
			bool repeat = false;
			do {
				repeat = false;
				parser.ValidatePath( path);
				for (int i = 0; i < parser.GetDomDepth(); i++) {
					var objnode = (EdiDocumentNode)parser.GetSelectedNodes()[i];
					
					// Find the first EncryptedData node
					if (objnode.o("EncryptedData")) {
						if (logLevel >= 2) {
							LogDebug( "Found:" + objnode.g() );
						}

						int beforeoffset = objnode.n();
						int afteroffset = objnode.q();
						if(logLevel >= 2) {
							LogDebug( "Before decrypt:" + objnode.g() + ":" + parser.GetBufferRange( beforeoffset, afteroffset ));
						}
						string decryptedText = DecryptElement(objnode);

						if(logLevel >= 2) {
							LogDebug( "After decrypt:" + objnode.g() + ":" + decryptedText);
						}

						string body = message.C();
						body = body.Replace( parser.GetBufferRange( beforeoffset, afteroffset), decryptedText);
						message.U( body);

						// Now, parse it again because there can be nested EncryptedData nodes
						decrypted = true;
						ParseEnvelope();
						repeat = true;
						found = true;
						break;
					}

					else if (!StringUtil2.TQ(DecryptHeader(objnode.g())))
					{
						decrypted = true;
						repeat = true;
						found = true;
						break;
					} else {
						// The recursive call moved the parser cursor, so path is selected again
						// before the loop reads the next child.
						parser.ValidatePath( path);
					}
				}
			} while (repeat);

			if (found) {
				parser.ValidatePath( path); // Set the node back for further query functions.
				return parser.GetDomValue();
			}
			return "";
		}

		/** Decrypts every EncryptedData node found at the given path. */
		private void DecryptAll(string path) {
			// Decrypts the first node at path, writes the result over its text and reparses,
			// repeating until no node is left there. A cid reference returns an empty string, so
			// its EncryptedData element is removed from the text, and the loop still ends.
			while (true) {
				if (!parser.HasPath( path)) {
					break;
				}
				var objnode = (EdiDocumentNode)parser.FindNode( path);
				LogDebug("Decrypt " + objnode.g());
				
				string decryptedText = DecryptElement(objnode);

				string body = message.C();
				body = body.Replace( parser.GetBufferRange( objnode.n(), objnode.q()), decryptedText);
				message.U( body);
				// Now, parse it again because there can be nested EncryptedData nodes
				decrypted = true;
				ParseEnvelope();
			}
		}


		/** Processes the Security header: UsernameToken, encrypted keys and data, signatures. */
		public void ProcessSecurityHeader() {
			// Tokens and encrypted keys are collected before any decryption, because
			// DecryptElement and GetTokenCertificate read those lists. Decryption runs before the
			// signature checks, so references that point into decrypted content can be found in
			// the text.
			if (usernameTokenPath.k() > 0) {
				VerifyUsernameToken();
			}

			if (securityPath.k() <= 0) {
				return;
			}

			this.tokenIds.Clear();
			tokenValueTypes.Clear();
			this.tokenValues.Clear();
			// The three token lists are filled in parallel from each BinarySecurityToken, with its
			// wsu:Id, ValueType and text; GetTokenCertificate later matches them by id.
			var tokens = EbmsHelper.S(parser.FindNode(securityPath.f()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			for(int i=0; i<tokens.Count; i++)
			{
				var token = (EdiDocumentNode)tokens[i];
				var tokenId = EbmsHelper.x( token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
				var valueType = EbmsHelper.q( token, "ValueType");
				var value = token.z();
				this.tokenIds.Add(tokenId);
				tokenValueTypes.Add(valueType);
				this.tokenValues.Add(value);
			}
			encryptedKeyIds.Clear();
			decryptedKeys.Clear();
			this.encryptedKeyPaths.Clear();
			var encryptedKeys = EbmsHelper.S(parser.FindNode(securityPath.f()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
			for(int i=0; i<encryptedKeys.Count; i++) {
				var item = (EdiDocumentNode)encryptedKeys[i];
				// The key path uses the 1-based XPath index, so the first key becomes the Security
				// path plus /EncryptedKey[1]. A null entry in decryptedKeys marks a key not yet
				// decrypted.
				string keyPath = securityPath.f() + "/EncryptedKey[" + (i + 1) + "]";
				this.encryptedKeyPaths.Add( keyPath );
                encryptedKeyIds.Add(EbmsHelper.q(item, "Id"));
				decryptedKeys.Add( null); // Will be populated by DecryptElement
			}

			// Decrypt the required element if it is encrypted.
			if (!StringUtil2.TQ(requiredElement))
			{
				if(!parser.HasPath( requiredElement))
				{
					LogDebug( "The " + requiredElement + "is not found, let's try decrypt it" );
					// Example: "/Envelope/Body/Order/" loses its trailing slash to give
					// "/Envelope/Body/Order", and its parent "/Envelope/Body" is taken. Every
					// /Envelope/Body/EncryptedData is then decrypted before the element is looked
					// for again, and if it is still absent the result is 1201.
					string uptopath = requiredElement;
					int i = uptopath.LastIndexOf( "/", StringComparison.Ordinal);
					while( i == uptopath.Length-1) {
						uptopath = StringUtil2.o( uptopath, 0, i);
						i = uptopath.LastIndexOf( "/", StringComparison.Ordinal);
					}
					string enc_xp ="";
					if( i >= 0) {
						enc_xp = StringUtil2.o( uptopath, 0, i);
					}

					if(!StringUtil2.TQ(enc_xp )) {
						DecryptAll( enc_xp + "/EncryptedData");
						if(!parser.HasPath( requiredElement)) {
							LogDebug( "Cannot decrypt for " + requiredElement + " node");

							throw new EdiException( 1201, "There is no " + requiredElement + " element.");
						}							
					}
				} 
				string dh = DecryptHeader(requiredElement);
				if(logLevel >= 2) {
					LogDebug( "decryptedHeader:" + dh);
				}
			}

			// Decrypt the EncryptedData nodes.
			DecryptAll("/Envelope/EncryptedData");
			DecryptAll("/Envelope/Body/EncryptedData");
			DecryptAll(securityPath.f() + "/EncryptedData");

			if(logLevel >= 2) {
				logger.WriteBytes( ".decrypted", message.g());
			}

			// Walks the Security children after decryption. Each Signature is verified with its
			// 1-based position, so the second becomes the Security path plus /Signature[2], and
			// the message is marked as signed. Tokens, keys and encrypted data are skipped, and
			// everything else is kept in contents.
			parser.ValidatePath( securityPath.f());
			contents.Clear();
			int x = 0;
			// Verify the signatures, keep the other nodes
			for(int i=0; i<parser.GetDomDepth(); i++) {
				var objnode = (EdiDocumentNode)parser.GetSelectedNodes()[i];
				if(objnode.o("Signature")) {
					x++;
					string refkeyid = securityPath.f() + "/Signature[" + x + "]";
					VerifySignature( objnode, refkeyid);
					signed = true;
				} else if (objnode.o("BinarySecurityToken")
						|| objnode.o("EncryptedKey")
						|| objnode.o("EncryptedData")) {
					continue;
				} else {
					contents.Add( parser.GetBufferRange( objnode.n(), objnode.q()));
				}
			}
		}

		/** Finds the MIME part with the given content id, reading further parts as needed. */
		public MimePart FindPart(string id) {
			// Looks the id up in the root part and then in the held parts. A held part whose
			// content was not yet copied is copied on the way, so the stream moves past it before
			// new parts are read. New parts are then read one by one until one matches; null comes
			// back when the boundary or header read fails. A root part read before bodyPart is set
			// is not added to parts, and ParseMessage keeps it in bodyPart instead.
			if (bodyPart != null && bodyPart.S(id)) {
				return bodyPart;
			} else {
				for (int i=0; i<parts.Count; i++) {
					MimePart existing = (MimePart)parts[i];
					if (existing.S(id)) {
						return existing;
					} else if(!existing.f()) {
						try {
							CopyPartContent(existing, boundaryStream, boundary);
						} catch (System.IO.IOException ioe) {
							FailWith( 1224, ioe);
						}
					}
				}
				MimePart entity;
				do {
					entity = null;
					try {
						entity = new MimePart();
						entity.f(sourceContent.f());
					} catch(System.IO.IOException ioe) {
						FailWith( 1224, ioe);
					}
					if(ReadNextBoundary() && ReadPartHeaders(entity)) {
						try {
							CopyPartContent(entity, boundaryStream, boundary);
						} catch(System.IO.IOException ioe) {
							FailWith( 1224, ioe);
						}
						if(bodyPart != null || !entity.S(startId.f())) {
							parts.Add( entity);
						}
					} else {
						return null;
					}
				} while(!entity.S(id));
				return entity;
			}
		}

		public string GetDecryptedHeader() {
			return headerXml.C();
		}

		public void SetHeaderXml(string header) {
			// The header text is stored and reparsed to read its Id attribute, trying "Id", "ID"
			// and "id" in turn; the value becomes the signed element id.
			headerXml.x(charset);
			headerXml.U(header);
			if (!StringUtil2.TQ(header)) {
				var headerParser = new XmlTextParser(null, new object());
				headerParser.SetBuildDom(true);
				headerParser.AppendString(header);
				string id = EbmsHelper.q(headerParser.FindNode("/"), "Id");
				if (StringUtil2.TQ(id)) {
					id = EbmsHelper.q(headerParser.FindNode("/"), "ID");
				}
				if (StringUtil2.TQ(id)) {
					id = EbmsHelper.q(headerParser.FindNode("/"), "id");
				}
				AddSignedElementId(id);
			}
		}

		public byte[] GetBodyBytes() {
			return bodyContent.g();
		}

		public void SetBodyContent(string body) {
			bodyContent.x(charset);
			bodyContent.U(body);
		}

		public void CopySecurityPaths(ByteBuffer2 target) {
			target.ub(securityPath);
		}

		public void SetSourceContent(string content) {
			sourceContent.M(content);
		}

		public void AddSignedElementId(string id) {
			signedElementId.M(id);
		}

		public string GetSoapPrefix() {
			return soapPrefix;
		}

		public void SetSoapPrefix(string prefix) {
			soapPrefix = prefix;
		}

		public int GetSoapVersion() {
			return soapVersion;
		}

		public void SetSoapVersion(int version) {
			soapVersion = version;
		}

		public void SetEncryptionDigestAlgorithm(string algorithm) {
			// URIs are kept as given; other names are resolved to a URI through
			// DigestNameResolver.n before being stored.
			if (algorithm.StartsWith("http://", StringComparison.Ordinal)) {
				encryptionDigestAlgorithm = algorithm;
				return;
			}
			var uri = new ByteBuffer2();
			var resolver = new DigestNameResolver((object)null, new object());
			resolver.n(algorithm, uri);
			encryptionDigestAlgorithm = uri.f();
		}

		public string GetSignatureAlgorithm() {
			return signatureAlgorithm;
		}

		public void SetSignatureAlgorithm(string algorithm) {
			string name = algorithm;
			if (name.StartsWith("http://", StringComparison.Ordinal)) {
				signatureAlgorithm = name;
				return;
			}
			name = name.ToLower(CultureInfo.InvariantCulture);
			if (name.Equals("")) {
				name = "";
			} else if (name.Equals("sha1") || name.Equals("sha-1") || name.Equals("1.3.14.3.2.26")) {
				name = "RSA-SHA1";
			} else if (name.Equals("md5") || name.Equals("1.2.840.113549.2.5")) {
				name = "RSA-MD5";
			} else if (name.Equals("sha-256") || name.Equals("sha256") || name.Equals("2.16.840.1.101.3.4.2.1")) {
				name = "RSA-SHA256";
			} else if (name.Equals("sha-384") || name.Equals("sha384") || name.Equals("2.16.840.1.101.3.4.2.2")) {
				name = "RSA-SHA384";
			} else if (name.Equals("sha-512") || name.Equals("sha512") || name.Equals("2.16.840.1.101.3.4.2.3")) {
				name = "RSA-SHA512";
			} else if (name.Equals("sha-224") || name.Equals("sha224") || name.Equals("2.16.840.1.101.3.4.2.4")) {
				name = "RSA-SHA224";
			}
			var uri = new ByteBuffer2();
			var resolver = new DigestNameResolver((object)null, new object());
			resolver.b(name, uri);
			if (uri.k() == 0) {
				throw new EdiException(601, "Unsupported signature algorithm.");
			}
			signatureAlgorithm = uri.f();
		}

		/// <summary>
		/// Canonicalizes the element whose Id equals refId, retrying with id, using the reference's
		/// transform and prefix list. The result is encoded in the message charset and hashed with
		/// the algorithm named after '#' in the DigestMethod URI. A hash error fails with 1237.
		/// </summary>
		private string ComputeReferenceDigest(string content, string refId, string transform, string prefixes, string digestMethod, string rootName, string rootNamespace) {
			LogDebug("RefDigest, rid=" + refId);
			LogDebug("RefDigest, transform=" + transform);
			LogDebug("RefDigest, pref=" + prefixes);
			string transformed = EbmsHelper.D(content, "@Id=" + refId, transform, prefixes);
			if (StringUtil2.TQ(transformed)) {
				transformed = EbmsHelper.D(content, "@id=" + refId, transform, prefixes);
			}
			LogDebug("RefDigest, transformedref=" + transformed);
			string hash = null;
			try {
				hash = EbmsHelper.x(StringUtil2.GL(transformed, charset), StringUtil2.GO(digestMethod, digestMethod.IndexOf('#') + 1));
			} catch (System.Security.Cryptography.CryptographicException ex) {
				FailWith(1237, ex);
			}
			LogDebug("RefDigest, hash=" + hash);
			return hash;
		}

		/// <summary>
		/// Canonicalizes the SignedInfo child of the Signature at signaturePath, taken from the
		/// current message text rather than from the DOM.
		/// </summary>
		private string TransformSignature(string transform, string prefixes, string signaturePath, string signMethod, CertificateHandle cert) {
			LogDebug("TransformSignature, transform=" + transform);
			LogDebug("TransformSignature, pref=" + prefixes);
			string transformed = null;
			LogDebug("TransformSignature, path2Signature=" + signaturePath);
			LogDebug("TransformSignature, signMethod=" + signMethod);
			transformed = EbmsHelper.D(message.C(), signaturePath + "/SignedInfo", transform, prefixes);
			LogDebug("TransformSignature, tranformedSig=" + transformed);
			if (StringUtil2.TQ(signMethod)) {
				return transformed;
			}
			try {
				return EbmsHelper.Y(transformed, cert, signMethod);
			} catch (System.Exception ex) {
				FailWith(1233, ex);
				return "";
			}
		}

		/// <summary>
		/// Computes the UsernameToken password digest: SHA-1 over the nonce bytes, then the Created
		/// text, then the password, in that order, written into result.
		/// </summary>
		private static void ComputePasswordDigest(byte[] nonce, string created, string password, ByteBuffer2 result) {
			var input = new ByteBuffer2();
			input.q(nonce);
			input.q(StringUtil2.xW(created));
			input.q(StringUtil2.xW(password));
			result.M(EbmsHelper.x(input.M(), "SHA1"));
		}

		private static int GetKeyWrapLength(string algorithm) {
			if (StringUtil2.Gd(algorithm, "")) {
				return 16;
			}
			if (StringUtil2.Gd(algorithm, "")) {
				return 32;
			}
			if (StringUtil2.Gd(algorithm, "")) {
				return 24;
			}
			return 0;
		}

		/// <summary>
		/// The key length feeds SuppPubInfo in DeriveKey. For key-wrap agreement it is the wrap key
		/// size; otherwise it is the content algorithm's key size from EbmsHelper.p.
		/// </summary>
		private static int GetKeyLength(string wrapAlgorithm, string dataAlgorithm) {
			if (IsKeyWrap(wrapAlgorithm)) {
				return GetKeyWrapLength(wrapAlgorithm);
			}
			return EbmsHelper.p(dataAlgorithm);
		}

		/// <summary>
		/// Derives the shared key with the key-derivation transform (operation 13) from the own
		/// private key and the peer public key. AlgorithmID, PartyUInfo and PartyVInfo all get the
		/// same one-byte buffer, and SuppPubInfo carries the key length in bits as four big-endian
		/// bytes. A derivation method the check does not accept fails with 1249.
		/// </summary>
		private byte[] DeriveKey(KeyContainer ownKey, KeyContainer peerKey, string wrapAlgorithm, string dataAlgorithm, string kdfMethod, string kdfDigest) {
			var transform = new KeyedCryptoTransform(null, new object());
			if (StringUtil2.Gd(kdfMethod, "")) {
				transform.SetOperation(13);
				if (!StringUtil2.TQ(kdfDigest)) {
					var resolver = new DigestNameResolver();
					var hash = new ByteBuffer2();
					resolver.T(kdfDigest, hash);
					transform.SetConcatHashName(hash.ToString());
				}
			} else {
				Fail(1249, "Not supported KeyDerivationMethod: " + kdfMethod);
			}
			var empty = new ByteBuffer2();
			empty.qq(1);
			empty.S(0, '\0');
			transform.SetConcatAlgorithmData(empty.M());
			transform.SetConcatPartyUData(empty.M());
			transform.SetConcatPartyVData(empty.M());
			int keyLength = GetKeyLength(wrapAlgorithm, dataAlgorithm);
			var suppPub = new byte[4];
			// Example: a 32-byte key gives 256 bits, so suppPub is 00 00 01 00; a 16-byte key
			// gives 00 00 00 80.
			int bits = keyLength * 8;
			suppPub[0] = (byte)(bits >> 24 & 255);
			suppPub[1] = (byte)(bits >> 16 & 255);
			suppPub[2] = (byte)(bits >> 8 & 255);
			suppPub[3] = (byte)(bits & 255);
			transform.SetConcatSuppPubData(suppPub);
			transform.SetConcatSuppPrivData(null);
			transform.SetEncryptionKey(ownKey);
			transform.SetRecipientKey(peerKey);
			transform.Decrypt();
			return transform.GetOutput();
		}

		private static bool IsKeyWrap(string algorithm) {
			return StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, "") || StringUtil2.Gd(algorithm, "");
		}

		/// <summary>
		/// Returns false when no logger is set. Otherwise it returns true when the lower-cased
		/// filter contains "all" or the lower-cased section name. Because this is a substring test,
		/// the filter "IncomingMessage" also enables the "Incoming" section.
		/// </summary>
		public bool ShouldLog( string section) {
			string name = section;
			if (logger == null) {
				return false;
			} else {
				name = name.ToLower(CultureInfo.InvariantCulture);
				string filter = logFilter.ToLower(CultureInfo.InvariantCulture);
				string alltag = "all".ToLower(CultureInfo.InvariantCulture);
				return (filter.IndexOf(alltag, System.StringComparison.Ordinal) != -1) ||
					(filter.IndexOf(name, System.StringComparison.Ordinal) != -1);
			}
		}

		public void SetLogLevel( int level) {
			logLevel = level;
		}

		public bool GetHasSignature() {
			return signed;
		}

		public bool GetHasDecrypted() {
			return decrypted;
		}

		public MimePart GetCurrentPart() {
			return bodyPart;
		}

		public void SetSigningKeyRef(string value) {
			signingKeyRef = value;
		}

		public void SetEncryptionKeyRef(string value) {
			encryptionKeyRef = value;
		}

		public void SetSecurityActor(string value) {
			securityActor = value;
		}

		public void SetKeyFormat(int value) {
			keyFormat = value;
		}

		public bool GetUsePasswordNonce() {
			return usePasswordNonce;
		}

		public void SetUsePasswordNonce( bool value) {
			usePasswordNonce = value;
		}

		/// <summary>
		/// Each level writes to the ".log" text only if the "log" section passes ShouldLog, but
		/// still forwards the text to the engine.
		/// </summary>
		private void LogDebug(string text) {
			if(logLevel < 2 ) {
				return;
			}
			if(ShouldLog( "log")) {
				logger.WriteText( ".log", "[DEBUG]" + text + "\r\n");
			}
			Notify( "DEBUG", text);
		}

		private void LogInfo(string text) {
			if(logLevel < 1) {
				return;
			}
			if(ShouldLog( "log")) {
				logger.WriteText( ".log", "[INFO]" + text + "\r\n");
			}
			Notify( "INFO", text);
		}

		private void LogError(string text) {
			if(logLevel < 0) {
				return;
			}
			if(ShouldLog("log")) {
				logger.WriteText( ".log", "[ERROR]" + text + "\r\n");
			}
			Notify( "ERROR", text);
		}

		/// <summary>
		/// Reads the stream in 3072-byte chunks while data is returned and stream.uP() stays above
		/// zero, then logs all of it as one error entry.
		/// </summary>
		private void LogErrorStream(DataStream stream) {
			if(logLevel < 0) {
				return;
			}
			string txt = "";
			if(stream != null) {
				var buffer = new byte[3072];
				do {
					var numread = stream.rG( buffer);
					if ( numread <= 0 ) {
						break;
					}
					txt += StringUtil2.h( buffer);
				} while(stream.uP() > 0 );
			}
			if(ShouldLog( "log")) {
				logger.WriteText( ".log", "[ERROR]\r\n" + txt + "\r\n");
			}
			Notify( "ERROR", txt);
		}

		/// <summary>
		/// Always throws after logging, so code after a Fail call runs only when the condition
		/// guarding it was false.
		/// </summary>
		private void Fail(int code, string text) {
			LogError( text);
			throw new EdiException( code, text);
		}

		/// <summary>
		/// Only the exception message is carried over into the EdiException raised.
		/// </summary>
		private void FailWith(int code, System.Exception error) {
			Fail(code, error.Message);
		}

		/** Logs an error message and reports it.
		 */
		public void ReportError(int code, string text) {
			// Builds "Error[code]: text", so code 1225 gives "Error[1225]: Cannot find body
			// part.", logs it at info level, then passes code and text to yv.
			var bb = new ByteBuffer2();
			bb.M("Error[");
			bb.R(code);
			bb.x("]: ");
			bb.x(text);
			LogInfo(bb.f());
			yv(code, text);
		}


		/// <summary>
		/// Reads the wsse:KeyIdentifier in the 1.1 namespace, then in 1.0, and accepts only
		/// Base64Binary encoding (otherwise 1244). Returns an empty string when there is no KeyInfo
		/// or identifier.
		/// </summary>
		private string GetKeyIdentifier(EdiDocumentNode keyInfo) {
            var keyId = "";
			if (keyInfo == null) {
				return keyId;
			}
			var identifier = EbmsHelper.w( keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
			if ( identifier == null) {
				identifier = EbmsHelper.w( keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			}
			if(identifier != null) {
				string value = identifier.z( );
				string encoding = EbmsHelper.q(identifier, "EncodingType");
				if(!encoding.Equals( "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")) {
					Fail( 1244, "KeyIdentifier encoding type not supported:" + encoding);
				}
                var encoded = new ByteBuffer2();
				byte[] bytes = StringUtil2.C(value);
				Base64Encoder.f(bytes, bytes.Length, encoded);
				keyId = encoded.f();
			}
			return keyId;
		}



		/// <summary>
		/// Resolves a wsse:Reference "#id" in KeyInfo to a BinarySecurityToken collected by
		/// ProcessSecurityHeader, so it finds tokens only after that collection. The reference and
		/// token value types are each limited to X509v3 or X509PKIPathv1 and are checked against
		/// each other, with failures reported as 1238. Returns null when KeyInfo has no Reference
		/// in the WSS 1.0 namespace.
		/// </summary>
		private CertificateHandle GetTokenCertificate(EdiDocumentNode keyInfo) {
			var reference = EbmsHelper.w( keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			if(reference == null) {
				return null;
			}
			string uri = EbmsHelper.q(reference, "URI");
			string valueType = EbmsHelper.q( reference, "ValueType");
			if(!uri.StartsWith("#", StringComparison.Ordinal)) {
				Fail( 1238, "The key reference URI is not supported: " + uri);
			}
			if(!StringUtil2.TQ(valueType)&& !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType)&& !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType)) {
				Fail( 1238, "The key reference type is not supported: " + valueType);
			}
			string tokenValue = null;
            var tokenValueType = "";
			string tokenId = StringUtil2.GO( uri, 1); // Skip the "#"
			for(int i=0; i<tokenIds.Count; i++) {
				if(this.tokenIds[i].Equals( (object)tokenId)) {
					tokenValue = (string)tokenValues[i];
					tokenValueType = (string)tokenValueTypes[i];
					break;
				}
			}
			if(StringUtil2.TQ( tokenValue)) {
				Fail( 1238, "Cannot find the binary token for id: " + tokenId);
			}
			if ( !StringUtil2.TQ( tokenValueType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals( tokenValueType ) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals( tokenValueType) ) {
				Fail( 1238, "The key reference type is not supported: " + tokenValueType);
			}
			if ( !StringUtil2.TQ( valueType ) && !valueType.Equals ( tokenValueType) ) {
				Fail( 1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenValueType);
			}
			if ( StringUtil2.TQ( valueType ) && StringUtil2.TQ( tokenValueType) ) {
				Fail( 1238, "The key reference type is not specified.");
			}
			// Support x509 tokens that use the PKIPath format
			var certBytes = StringUtil2.C(tokenValue);
			// A PKIPath token is turned into a certificate handle through CertificateHelper.jM;
			// any other token is used as a single encoded certificate.
			if ( "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals( valueType ) ) {
				return new CertificateHandle( 7, CertificateHelper.jM( certBytes), "", "*");
			} else {
				return new CertificateHandle( certBytes);
			}
		}

		/// <summary>
		/// Tells the engine which certificate the sender encrypted for. Issuer and serial come from
		/// a referenced BinarySecurityToken when there is one, otherwise from X509IssuerName and
		/// X509SerialNumber in the KeyInfo.
		/// </summary>
		private void NotifyRecipientKey( int index, string algorithm) {
            var keyInfo = EbmsHelper.w( parser.FindNode( encryptedKeyPaths[index].ToString()), "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
			LogDebug("Recipient Key info:");
			LogDebug(parser.GetBufferRange(keyInfo.n(), keyInfo.q()));
			var cert = GetTokenCertificate(keyInfo);
			if (engine != null) {
                string issuer = EbmsHelper.n( keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                string serial = EbmsHelper.n( keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
				if( cert != null ) {
					issuer = cert.GetSubjectName();
					serial = cert.GetSignatureAlgorithm();
				}

				engine.NZ( issuer, serial, GetKeyIdentifier( keyInfo), algorithm);
			}
		}

		/// <summary>
		/// Does the same lookup for the signer and also passes the token's encoded certificate,
		/// which is empty without a token. The token certificate becomes the signer certificate
		/// only when an engine is present and no signer certificate was set.
		/// </summary>
		private void NotifySignerKey(EdiDocumentNode keyInfo) {
			LogDebug("Signer Key info:");
			LogDebug(parser.GetBufferRange(keyInfo.n(), keyInfo.q()));
			var cert = GetTokenCertificate(keyInfo);
			if (engine != null) {
                string issuer = EbmsHelper.n( keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                string serial = EbmsHelper.n( keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
				byte[] certBytes = EmptyBytes.hmj;
				if( cert != null ) {
					issuer = cert.GetSubjectName();
					serial = cert.GetSignatureAlgorithm();
					certBytes = cert.GetEncodedData();
				}

				engine.yO( issuer, serial, GetKeyIdentifier( keyInfo), certBytes);
				if ( GetSignerCert() == null) {
					SetSignerCert( cert);
				}
			}
		}

		/// <summary>
		/// With no engine the results array is left unchanged.
		/// </summary>
		private void AuthenticateUser(string user, string[] passwords, string passwordType, bool[] results) {
			if(engine != null) {
				engine.yX( user, passwords, passwordType, results);
			}
		}

		private void Notify(string level, string text) {
			if(engine != null) {
				engine.Qd( level, text);
			}
		}
	}
}
