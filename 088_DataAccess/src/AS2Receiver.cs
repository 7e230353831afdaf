/*
 * Receives an inbound AS2 message and builds its MDN receipt. ProcessRequest gets the request
 * headers from the stream, from a RequestFile or from SetRequestHeaders, and may first spool a
 * resumable upload to a restart file. It then passes the body either to a CmsStreamFilter (signed
 * or pkcs7-mime content, or when signing or encryption is required) or reads it as a plain payload
 * while hashing it. Multipart/related bodies are split into EDI data and attachments, which are
 * copied into the incoming directory. Failures along the way set bits in processingStatus, and
 * BuildMdnMessage turns those bits into the MDN text, the Disposition field and
 * Received-Content-MIC, signing the receipt when asked. ProcessAndRespond runs both steps and
 * still sends a response after an EdiException from processing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;

namespace DataAccess
{
	internal partial class AS2Receiver : ConnectionBase, IConfigurableComponent, ICallbackSink, IEbmsSettings, IEventSink2, IProtocolContext
	{
		/// <summary>
		/// The Require* flags are checked by ValidateAndStoreAttachments after the body has been
		/// decoded. A miss sets status bit 64 (insufficient-message-security) and throws code 773;
		/// RequireAS2To is checked there too but sets no status bit.
		/// </summary>
		private bool requireSign;

		private bool requireEncrypt;

		private bool requireOaep;

		private bool requirePss;

		private bool useStatusCodeOnly;

		/// <summary>
		/// MDN Message-ID kept without angle brackets; FormatMessageId adds them back. Null means
		/// BuildResponseHeaders generates one from "@" plus the AS2-From value.
		/// </summary>
		private string mdnMessageId;

		/// <summary>
		/// Body source for the current request. ProcessRequest may replace it with a file stream, a
		/// CapturingStream for request logging or a DuplicatingStream for InSitu capture, each
		/// wrapping the stream it replaces, so the read order is unchanged.
		/// </summary>
		protected internal DataStream requestStream;

		protected internal DataStream responseStream;

		protected internal bool responseSent;

		private bool asyncMdnClientAuth;

		private int authScheme;

		protected internal bool assumeEncrypted;

		protected internal bool assumeSigned;

		/// <summary>
		/// Read by GetMicAlgorithm: values 2, 3 and 5 to 8 force a named algorithm and 4 forces
		/// none. 1 and 9 apply only when the partner's request yields no algorithm, and any other
		/// value defers to the request.
		/// </summary>
		public int mdnMicAlgorithm;

		/// <summary>
		/// 1 forces a signed receipt, 2 forces an unsigned one, and any other value follows the
		/// partner's signed-receipt-protocol (see GetReceiptSignatureProtocol).
		/// </summary>
		public int receiptSigningProtocol;

		/// <summary>
		/// 0, 1 and 2 select the action-mode prefix written by BuildDisposition; any other value
		/// leaves the prefix out.
		/// </summary>
		public int mdnSendingMode;

		/// <summary>
		/// Set to 1 when the filter reports a compression type, and the log summary then prints
		/// "Zlib". ProcessRequest resets it to 0 for each request.
		/// </summary>
		public int compressionType;

		/// <summary>
		/// MIC of the received content, held as the ASCII bytes of its Base64 text. It is set by
		/// the filter or the plain-payload reader, written to and reloaded from duplicate-marker
		/// files, and settable through the ReceivedFileHash option.
		/// </summary>
		private byte[] receivedFileHash;

		private bool isMultipartRelated;

		/// <summary>
		/// True when the decoded or plain content type names application/ediint-cert-exchange+xml.
		/// In that case attachment storage, MIME splitting and filename rules are skipped.
		/// </summary>
		private bool isCertificateExchange;

		protected internal LogFileWriter logWriter;

		protected internal GisbReceipt receipt;

		/// <summary>
		/// Bit mask matched against processingStatus bits. A set bit lets processing continue
		/// instead of throwing for that failure, but the bit still reaches the MDN unless
		/// errorReportingFlags masks it.
		/// </summary>
		private int errorProcessingFlags;

		/// <summary>
		/// Bits cleared from processingStatus before BuildMdnText and BuildDisposition test it. A
		/// masked failure therefore reads as success in the receipt.
		/// </summary>
		private int errorReportingFlags;

		private bool processChunkedEncoding;

		private bool acceptAnySignerCert;

		private CertificateHandle certificateChain;

		/// <summary>
		/// Passed to the CmsStreamFilter with certificateChain, and used to sign the MDN when
		/// signingCertificate is null; secondaryCertificate signs instead when signWithSecondary is
		/// set.
		/// </summary>
		private CertificateHandle certificate;

		private CertificateHandle secondaryCertificate;

		/// <summary>
		/// Expected signer certificates of the incoming message. When both are null,
		/// ProcessSecuredMessage may adopt the signer found in the message (see acceptAnySignerCert
		/// and signerCaCerts).
		/// </summary>
		private CertificateHandle signerCertificate;

		private CertificateHandle secondarySignerCertificate;

		private CertificateHandle signingCertificate;

		private CertificateHandle signingCertificateChain;

		private CertificateHandle sslCertificate;

		/// <summary>
		/// Server certificates that NotifyHash accepts by exact encoded-byte comparison.
		/// SetSignerCertificate and GetSignerCertificate pick one of the two by
		/// sslAcceptServerCertType.
		/// </summary>
		private CertificateHandle sslAcceptServerCert;

		private CertificateHandle secondarySslAcceptServerCert;

		private int sslCertificateType;

		private int signerCertType;

		private int certificateType;

		private int sslAcceptServerCertType;

		private bool acceptAnyServerCert;

		private bool signWithSecondary;

		private bool hashLogNames;

		private bool detectDuplicates;

		private bool warnOnMdnFailure;

		private string dataDirectory;

		private bool receiptSent;

		private bool useCryptoApi;

		private ComponentBase httpComponent;

		private ObjectNode mimeParser;

		private CmsStreamFilter cmsFilter;

		private bool normalizeMic;

		private bool logHeadersToSeparateFile;

		private IReceiverEvents eventSink;

		/// <summary>
		/// 0 ignores filename problems, 1 turns them into an MDN warning, and 2 rejects them with
		/// status bits 256, 512 or 1024 (see ReservedHookA).
		/// </summary>
		private int invalidFilenameMdnAction;

		/// <summary>
		/// 1 after a certificate-exchange request, 2 after a certificate-exchange response, and 0
		/// otherwise; ProcessRequest clears it for each request.
		/// </summary>
		private int requestType;

		private bool overwriteCemCerts;

		private int filenameSource;

		private bool usePss;

		private bool acceptAnyHashAlgorithm;

		private bool isStreaming;

		/// <summary>
		/// inSituDirectory is created only by the InSitu-Request-Dir option, and its presence
		/// switches on InSitu test handling in ProcessRequest. inSituFile holds the test case
		/// matched to the current request.
		/// </summary>
		protected InSituRequest inSituFile;

		protected InSituTestRunner inSituDirectory;

		private bool decodeQuotedPrintable = true;

		private string decodeTempDirectory = "";

		private string encryptionAlgorithm = "";

		private string encryptionPaddingScheme = "";

		private string incomingDirectory = "";

		private string logWarnings = "";

		private string requiredAs2To = "";

		private string restartDirectory = "";

		private string user = "";

		private string password = "";

		/// <summary>
		/// Static, so it is shared by every receiver in the process. Choosing a free "-duplicate-N"
		/// name and copying the file happen under it as one step, so two receivers cannot claim the
		/// same name.
		/// </summary>
		private static object fileLock = new object();

		protected internal bool isActive = true;

		protected internal string requestFile = "";

		/// <summary>
		/// A log-options string that contains this keyword enables every log category in SetDomain.
		/// </summary>
		protected internal static string allLogOption = "all";

		private string logOptions = allLogOption;

		public string as2Version = "1.2";

		public string as2From = "";

		public string as2To = "";

		public string receivedAs2Version = "";

		public string encodedMessageId = "";

		public string originalMessageId = "";

		public string dispositionNotificationTo = "";

		public string receiptDeliveryOption = "";

		public string subject = "";

		public string signatureProtocolRequested = "";

		public string micAlgorithmRequested = "";

		public string ediintFeatures = "";

		public string senderSignatureAlgorithm = "";

		public string senderSignatureScheme = "";

		/// <summary>
		/// Parallel lists: a name and its value share an index, which AppendCustomMdnField and
		/// BuildMdnReport rely on.
		/// </summary>
		private ObjectList3 customMdnFieldNames = new ObjectList3();

		private ObjectList3 customMdnFieldValues = new ObjectList3();

		private string mdnWarning = "";

		private string mdnReportingUa = "";

		private string mdnDisposition = "";

		/// <summary>
		/// Bit set of processing results: 1 decrypt, 2 decompress, 4 integrity, 8 authentication,
		/// 16 signature protocol, 32 MIC algorithm, 64 insufficient security, 128 unexpected,
		/// 256/512/1024 duplicate, illegal or empty filename, 2048 file write. 32768 means nothing
		/// processed yet; ProcessRequest sets 0 once headers are read.
		/// </summary>
		private int processingStatus = 32768;

		private bool processMimeHeaders = true;

		private bool quoteEncodedMessageId = true;

		private string detectDuplicatesFolder = "";

		private string encryptionType = "";

		private string signatureType = "";

		private string fileName = "";

		private string mimeFileName = "";

		private string ediFileName = "";

		private MimeContent ediData = new MimeContent();

		private CertificateExchangeMessage certExchange = new CertificateExchangeMessage();

		private string contentType = "";

		private string smtpSubject = "Message Disposition Notification";

		private string smtpServer = "";

		private string smtpFrom = "";

		private string debugInfo = "";

		private string inSituMyId = "";

		private string inSituRequestDir = "";

		private string inSituLogDir = "";

		private string inSituStatusDir = "";

		private string inSituArchiveDir = "";

		private string inSituPayloadDir = "";

		/// <summary>
		/// Parsed request headers. When this list is empty, ReadRequestHeaders reads them from the
		/// front of requestStream.
		/// </summary>
		protected internal ObjectList3 requestHeaders = new ObjectList3();

		protected internal byte[] signatureBytes = EmptyBytes.Empty;

		/// <summary>
		/// Header names for the AS2 identity headers. An empty headerAs2From makes
		/// ParseRequestHeaders skip AS2-From, AS2-To and AS2-Version, and makes
		/// BuildResponseHeaders emit no headers at all.
		/// </summary>
		protected internal string headerAs2From = "AS2-From";

		protected internal string headerAs2To = "AS2-To";

		protected internal string headerAs2Version = "AS2-Version";

		protected internal string headerEdiintFeatures = "EDIINT-Features";

		/// <summary>
		/// CA certificates as strings, filled by the SignerCACert option. A leading "+" appends to
		/// the list, otherwise the list is replaced; IsTrustedSigner tests signers against them.
		/// </summary>
		private ObjectList3 signerCaCerts = new ObjectList3();

		protected internal bool closeStreamAfterProcessing = true;

		protected internal bool bufferRequest = true;

		private ProxyConfig2 sslAcceptor = new ProxyConfig2();

		/// <summary>
		/// Directory for certificates received by certificate exchange. It is exposed through
		/// GetServer/SetServer and the CEMCertDir option; when empty, no certificate files are
		/// written.
		/// </summary>
		private string cemCertDir = "";

		private string customData = "";

		private bool wrapDigestInfo = true;

		private string alternateCharsetNames = "";

		private string requiredSignatureAlgorithms = "";

		private bool usePrintWriter = true;

		private string inSituErrorMessage = "";

		/// <summary>
		/// Creates the log writer, the MIME parser and the HTTP component, all bound to the given
		/// context. The events object is used only if it implements IReceiverEvents; otherwise
		/// every Fire/Notify method that checks eventSink does nothing.
		/// </summary>
		public AS2Receiver(object events, object context) : base(context)
		{
			logWriter = new LogFileWriter(this);
			mimeParser = new ObjectNode(context);
			httpComponent = CreateHttpComponent(this, context);
			if (events is IReceiverEvents)
			{
				eventSink = (IReceiverEvents)events;
			}
		}

		/// <summary>
		/// Replaces the event sink only when source implements IReceiverEvents; any other object
		/// leaves the current sink in place.
		/// </summary>
		public virtual void SetRequestSource(object source)
		{
			if (source is IReceiverEvents)
			{
				eventSink = (IReceiverEvents)source;
			}
		}

		public virtual void SetHttpClientSetting(string setting)
		{
			httpComponent.SetSetting(setting);
		}

		public virtual string GetHttpClientSetting()
		{
			return httpComponent.GetSetting();
		}

		/// <summary>
		/// Wraps the stored id in angle brackets. A null mdnMessageId concatenates as empty and
		/// yields "&lt;&gt;".
		/// </summary>
		public string FormatMessageId()
		{
			return "<" + mdnMessageId + ">";
		}

		public void SetMessageId(string messageId)
		{
			if (StringUtil2.IsNullOrEmpty(messageId))
			{
				return;
			}
			if (messageId.StartsWith("<", StringComparison.Ordinal))
			{
				messageId = StringUtil2.SubstringFrom(messageId, 1);
			}
			if (messageId.EndsWith(">", StringComparison.Ordinal))
			{
				messageId = StringUtil2.SubstringRange(messageId, 0, messageId.Length - 1);
			}
			if (messageId.StartsWith("@", StringComparison.Ordinal))
			{
				// Also contains '@', so the leading '@' is itself turned into '_'. The
				// SubstringFrom(…, 1) below drops that first character either way.
				char[] invalidChars = new char[16]
				{
					'"',
					'(',
					')',
					'<',
					'>',
					'[',
					']',
					':',
					';',
					'@',
					',',
					'.',
					' ',
					'\t',
					'\r',
					'\n'
				};
				for (int i = 0; i < invalidChars.Length; i++)
				{
					messageId = messageId.Replace(invalidChars[i], '_');
				}
				// If unique-id generation throws, the id becomes null, and FormatMessageId then
				// renders "<>".
				try
				{
					string uniqueId = StringUtil2.GenerateUniqueId();
					mdnMessageId = uniqueId + "@" + StringUtil2.SubstringFrom(messageId, 1);
				}
				catch (Exception)
				{
					mdnMessageId = null;
				}
			}
			else
			{
				mdnMessageId = messageId;
			}
		}

		public string GetReceivedAs2Version()
		{
			return receivedAs2Version;
		}

		public string GetAs2Version()
		{
			return as2Version;
		}

		public void SetAs2Version(string version)
		{
			as2Version = version;
		}

		public int GetErrorProcessingFlags()
		{
			return errorProcessingFlags;
		}

		public void SetErrorProcessingFlags(int flags)
		{
			errorProcessingFlags = flags;
		}

		public int GetErrorReportingFlags()
		{
			return errorReportingFlags;
		}

		public void SetErrorReportingFlags(int flags)
		{
			errorReportingFlags = flags;
		}

		public virtual void SetSslCertificate(CertificateHandle cert)
		{
			if (cert != null && !cert.HasPrivateKey())
			{
				throw new EdiException(10223, "SSLCert must have a private key.");
			}
			sslCertificate = cert;
		}

		public void SetSslCertificateType(int type)
		{
			sslCertificateType = type;
		}

		public string GetEncryptionType()
		{
			return encryptionType;
		}

		public string GetEncryptionAlgorithm()
		{
			return encryptionAlgorithm;
		}

		public string GetEncryptionPaddingScheme()
		{
			return encryptionPaddingScheme;
		}

		public string GetLogDirectory()
		{
			return logWriter.GetResolvedDirectory();
		}

		public void SetLogDirectory(string directory)
		{
			logWriter.SetDirectoryPattern(directory);
		}

		public string GetLogOptions()
		{
			return logOptions;
		}

		public void SetLogOptions(string options)
		{
			logOptions = options;
		}

		/// <summary>
		/// Reports whether a log category is enabled by substring search in logOptions; any
		/// occurrence of "all" enables everything. Example: with "status,errors",
		/// SetDomain("status") is true and SetDomain("payload") is false.
		/// </summary>
		protected internal bool SetDomain(string option)
		{
			if (logOptions.IndexOf(allLogOption, StringComparison.Ordinal) != -1)
			{
				return true;
			}
			if (logOptions.IndexOf(option, StringComparison.Ordinal) == -1)
			{
				return false;
			}
			return true;
		}

		public void SetIncomingDirectory(string directory)
		{
			incomingDirectory = directory;
		}

		public string GetServer()
		{
			return cemCertDir;
		}

		public void SetServer(string directory)
		{
			cemCertDir = directory;
		}

		public int GetMdnMicAlgorithm()
		{
			return mdnMicAlgorithm;
		}

		public void SetMdnMicAlgorithm(int algorithm)
		{
			mdnMicAlgorithm = algorithm;
		}

		/// <summary>
		/// Builds the Received-Content-MIC value "&lt;base64&gt;, &lt;algorithm&gt;\r\n". The
		/// algorithm is inferred from the decoded digest length, and GetMicAlgorithm is consulted
		/// only for an unusual length. A null or empty hash yields "", which suppresses the header.
		/// </summary>
		public string BuildReceivedContentMic()
		{
			if (receivedFileHash == null || receivedFileHash.Length == 0)
			{
				return "";
			}
			string mic = StringUtil2.BytesToAscii(receivedFileHash) + ", ";
			int hashLength = StringUtil2.DecodeBase64(receivedFileHash).Length;
			// Digest byte length identifies the hash. Example: a 44-character Base64 value decodes
			// to 32 bytes, giving "<base64>, sha-256\r\n".
			switch (hashLength)
			{
			case 16:
				mic += "md5";
				break;
			case 20:
				mic += "sha1";
				break;
			case 28:
				mic += "sha-224";
				break;
			case 32:
				mic += "sha-256";
				break;
			case 48:
				mic += "sha-384";
				break;
			case 64:
				mic += "sha-512";
				break;
			// Unknown length: a recognized configured or requested name is lower-cased and used;
			// anything else falls back to "sha1".
			default:
			{
				string algorithm = GetMicAlgorithm();
				if (StringUtil2.EqualsIgnoreCase(algorithm, "sha1") || StringUtil2.EqualsIgnoreCase(algorithm, "md5") || StringUtil2.EqualsIgnoreCase(algorithm, "sha-256") || StringUtil2.EqualsIgnoreCase(algorithm, "sha-384") || StringUtil2.EqualsIgnoreCase(algorithm, "sha-512") || StringUtil2.EqualsIgnoreCase(algorithm, "sha-224"))
				{
					mic += algorithm.ToLower(CultureInfo.InvariantCulture);
				}
				else
				{
					mic += "sha1";
				}
				break;
			}
			}
			return mic + "\r\n";
		}

		public string GetMdnReportingUa()
		{
			return mdnReportingUa;
		}

		public void SetMdnReportingUa(string reportingUa)
		{
			mdnReportingUa = reportingUa;
		}

		public int GetMdnSendingMode()
		{
			return mdnSendingMode;
		}

		public void SetMdnSendingMode(int mode)
		{
			mdnSendingMode = mode;
		}

		public string GetMdnWarning()
		{
			return mdnWarning;
		}

		public void SetMdnWarning(string warning)
		{
			mdnWarning = warning;
		}

		public void SetSenderSignatureAlgorithm(string algorithm)
		{
			senderSignatureAlgorithm = algorithm;
		}

		public string GetSenderSignatureAlgorithm()
		{
			return senderSignatureAlgorithm;
		}

		public string GetSenderSignatureScheme()
		{
			return senderSignatureScheme;
		}

		public bool GetAcceptAnySignerCert()
		{
			return acceptAnySignerCert;
		}

		public void SetAcceptAnySignerCert(bool accept)
		{
			acceptAnySignerCert = accept;
		}

		public int GetReceiptSigningProtocol()
		{
			return receiptSigningProtocol;
		}

		public void SetReceiptSigningProtocol(int protocol)
		{
			receiptSigningProtocol = protocol;
		}

		/// <summary>
		/// Supplies the request body from a byte array. The bytes are kept in signatureBytes and
		/// wrapped in a MemoryInputStream for ProcessRequest to read. Null or empty data leaves
		/// requestStream null, so ReadRequestHeaders raises the no-context error. Status returns to
		/// 32768 (nothing processed).
		/// </summary>
		public void SetSslCertificateBytes(byte[] data)
		{
			processingStatus = 32768;
			requestStream = null;
			signatureBytes = ((data != null) ? data : EmptyBytes.Empty);
			if (signatureBytes.Length != 0)
			{
				requestStream = new MemoryInputStream(data);
			}
		}

		public string GetRequestHeaders()
		{
			return HeaderParser2.FormatHeaders(requestHeaders);
		}

		/// <summary>
		/// Parses externally supplied headers into requestHeaders, marks the message as not yet
		/// processed, and re-derives the AS2 identity, Message-Id and disposition options from
		/// them. Because the list is then non-empty, ReadRequestHeaders will not read headers from
		/// the stream.
		/// </summary>
		public void SetRequestHeaders(string headers)
		{
			HeaderParser2.ParseHeaders(requestHeaders, headers);
			processingStatus = 32768;
			ParseRequestHeaders();
		}

		public string GetRequestedMicAlgorithms()
		{
			return micAlgorithmRequested;
		}

		public string GetRequestedSignatureProtocol()
		{
			return signatureProtocolRequested;
		}

		public string GetSignatureType()
		{
			return signatureType;
		}

		public virtual void SetSslAcceptor(ProxyConfig2 acceptor)
		{
			sslAcceptor = acceptor;
		}

		public virtual ProxyConfig2 GetSslAcceptor()
		{
			return sslAcceptor;
		}

		public string GetLogFileName()
		{
			return logWriter.GetFileNamePattern();
		}

		public void SetLogFileName(string name)
		{
			logWriter.SetFileNamePattern(name);
		}

		public void SetUsePss(bool value)
		{
			usePss = value;
		}

		protected internal virtual bool IsAsyncMdn()
		{
			return false;
		}

		/// <summary>
		/// Resolves a named field for log or marker-file names by appending it to buffer; an
		/// unknown field returns false and appends nothing. For "MessageId" it also stores the
		/// encoded form in encodedMessageId, which CheckDuplicate uses as the marker file name.
		/// </summary>
		public virtual bool TryGetMessageField(TextBuffer2 buffer, string field)
		{
			if (StringUtil2.EqualsIgnoreCase(field, "AS2From"))
			{
				buffer.Append(as2From);
			}
			else if (StringUtil2.EqualsIgnoreCase(field, "MessageId"))
			{
				string messageId = originalMessageId;
				if (messageId == null || messageId.Length == 0)
				{
					encodedMessageId = "NULL";
				}
				else
				{
					// Strips one leading "<" and one trailing ">" before encoding. Example:
					// "<abc@host>" encodes "abc@host", and with quoting on the buffer receives "{"
					// + encoded + "}".
					int start = 0;
					if (messageId.Length > 0 && messageId[0] == '<')
					{
						start++;
					}
					int end = messageId.Length;
					if (messageId[end - 1] == '>')
					{
						end--;
					}
					messageId = StringUtil2.SubstringRange(messageId, start, end);
					if (hashLogNames)
					{
						encodedMessageId = As2Sender.HashMessageId(messageId);
					}
					else
					{
						encodedMessageId = ProfileManager.EncodePartnerDirectory(messageId);
					}
				}
				// An empty original id has already become the literal "NULL", so it is quoted the
				// same way as real ids.
				if (quoteEncodedMessageId)
				{
					buffer.Append("{" + encodedMessageId + "}");
				}
				else
				{
					buffer.Append(encodedMessageId);
				}
			}
			else
			{
				if (!StringUtil2.EqualsIgnoreCase(field, "CustomData"))
				{
					return false;
				}
				buffer.Append(customData);
			}
			return true;
		}

		/// <summary>
		/// Does nothing when no log directory is configured. Otherwise a normal receipt creates a
		/// new log file, while IsAsyncMdn only clears the path, and a timestamp is written when
		/// status logging is on.
		/// </summary>
		private void InitializeLog()
		{
			if (!logWriter.IsDirectoryEmpty())
			{
				if (!IsAsyncMdn())
				{
					logWriter.CreateLogFile();
				}
				else
				{
					logWriter.ClearPath();
				}
				if (SetDomain(statusLogOption))
				{
					logWriter.WriteText(".log", As2Sender.BuildTimestampLog());
				}
			}
		}

		/// <summary>
		/// Appends the per-message summary to the .log file: signature, encryption, compression,
		/// file name, attachment count and accumulated warnings. It runs from ProcessRequest's
		/// finally block, so failed requests are summarized too.
		/// </summary>
		private void WriteLogSummary()
		{
			if (!SetDomain(statusLogOption))
			{
				return;
			}
			if (signatureType != null && signatureType.Length > 0)
			{
				logWriter.WriteText(".log", "\r\nSignature: " + signatureType + "\r\n");
			}
			if (encryptionType != null && encryptionType.Length > 0)
			{
				logWriter.WriteText(".log", "\r\nEncryption: " + encryptionType + "\r\n");
			}
			if (compressionType == 1)
			{
				logWriter.WriteText(".log", "\r\nCompression: Zlib\r\n");
			}
			if (fileName != null && fileName.Length > 0)
			{
				logWriter.WriteText(".log", "\r\nFilename: " + fileName + "\r\n");
			}
			if (mimeParser.GetParts().Count > 0)
			{
				logWriter.WriteText(".log", "\r\n\tWith " + mimeParser.GetParts().Count + " attachments.\r\n");
			}
			logWriter.WriteText(".log", logWarnings);
		}

		/// <summary>
		/// Writes the same error text to the .err file and the .log file, each gated by its own log
		/// option.
		/// </summary>
		private void LogError(string message)
		{
			if (SetDomain(errorsLogOption))
			{
				logWriter.WriteText(".err", "\r\nERROR: " + message + "\r\n");
			}
			if (SetDomain(statusLogOption))
			{
				logWriter.WriteText(".log", "\r\nERROR: " + message + "\r\n");
			}
		}

		public virtual void ThrowNoHttpContextError()
		{
			throw new EdiException(704, "There is not a current HTTP Context.");
		}

		private string GetHeader(string name)
		{
			return CmsMessage.GetHeaderValue(requestHeaders, name);
		}

		private bool HasHeader(string name)
		{
			return HeaderParser2.HasHeader(requestHeaders, name);
		}

		/// <summary>
		/// Copies header values into the public per-message fields. AS2 identity headers are read
		/// only while headerAs2From is non-empty. The two receipt options are taken from
		/// Disposition-Notification-Options by ExtractParameter.
		/// </summary>
		protected internal void ParseRequestHeaders()
		{
			if (!headerAs2From.Equals(""))
			{
				as2From = As2Sender.UnquoteHeaderValue(GetHeader(headerAs2From));
				as2To = As2Sender.UnquoteHeaderValue(GetHeader(headerAs2To));
				receivedAs2Version = GetHeader(headerAs2Version);
			}
			originalMessageId = GetHeader("Message-Id");
			dispositionNotificationTo = GetHeader("Disposition-Notification-To");
			receiptDeliveryOption = GetHeader("Receipt-delivery-option");
			subject = GetHeader("Subject");
			contentType = GetHeader("Content-Type");
			// Example: "signed-receipt-protocol=optional, pkcs7-signature;
			// signed-receipt-micalg=optional, sha-256" gives "optional, pkcs7-signature" and
			// "optional, sha-256"; a missing key gives "".
			string options = GetHeader("Disposition-Notification-Options");
			signatureProtocolRequested = ExtractParameter(options, 0, "signed-receipt-protocol=", ";\r");
			micAlgorithmRequested = ExtractParameter(options, 0, "signed-receipt-micalg=", ";\r");
			ediintFeatures = GetHeader("EDIINT-Features");
		}

		/// <summary>
		/// Dispatches a named option: a get returns the value as text, and a set stores it and
		/// returns "". Branches written as Matches(x) &amp;&amp; IsGet() are read-only, so a set
		/// falls through to later branches and finally to base.GetOrSetOption. Unmatched names also
		/// go to the base class.
		/// </summary>
		protected internal override string GetOrSetOption(SettingRequest request)
		{
			if (request.Matches("AcceptAnySignerCert"))
			{
				if (request.IsGet())
				{
					// Booleans are converted with + "", which gives "True" or "False".
					return GetAcceptAnySignerCert() + "";
				}
				SetAcceptAnySignerCert(request.GetBool());
			}
			else if (request.Matches("AcceptAnySSLServerCert") || request.Matches("AcceptAnyServerCert"))
			{
				if (request.IsGet())
				{
					return acceptAnyServerCert + "";
				}
				acceptAnyServerCert = request.GetBool();
			}
			else if (request.Matches("AssumeEncrypted"))
			{
				if (request.IsGet())
				{
					return assumeEncrypted + "";
				}
				assumeEncrypted = request.GetBool();
			}
			else if (request.Matches("AssumeSigned"))
			{
				if (request.IsGet())
				{
					return assumeSigned + "";
				}
				assumeSigned = request.GetBool();
			}
			else if (request.Matches("AsyncMDNClientAuth"))
			{
				if (request.IsGet())
				{
					return asyncMdnClientAuth + "";
				}
				asyncMdnClientAuth = request.GetBool();
			}
			else if (request.Matches("User"))
			{
				if (request.IsGet())
				{
					return user;
				}
				user = request.GetValue();
			}
			else if (request.Matches("Password"))
			{
				if (request.IsGet())
				{
					return password;
				}
				password = request.GetValue();
			}
			else if (request.Matches("AuthScheme"))
			{
				if (request.IsGet())
				{
					return authScheme + "";
				}
				authScheme = request.GetInt();
			}
			else if (request.Matches("MaxParts"))
			{
				if (request.IsGet())
				{
					return mimeParser.GetMaxParts() + "";
				}
				mimeParser.SetMaxParts(request.GetInt());
			}
			else if (request.Matches("AS2Version") || request.Matches("AS2VersionOutgoing"))
			{
				if (request.IsGet())
				{
					return GetAs2Version();
				}
				SetAs2Version(request.GetValue());
			}
			else if (request.Matches("AS2VersionIncoming") && request.IsGet())
			{
				return GetReceivedAs2Version();
			}
			else if (request.Matches("data-dir"))
			{
				dataDirectory = request.GetValue();
			}
			else if (request.Matches("debuginfo"))
			{
				return debugInfo;
			}
			else if (request.Matches("DecodeQuotedPrintable"))
			{
				if (request.IsGet())
				{
					return decodeQuotedPrintable + "";
				}
				decodeQuotedPrintable = request.GetBool();
			}
			else if (request.Matches("EncryptionAlgorithm") && request.IsGet())
			{
				return AlgorithmOidMap.ToName(GetEncryptionAlgorithm());
			}
			else if (request.Matches("EncryptionPaddingScheme") && request.IsGet())
			{
				return GetEncryptionPaddingScheme();
			}
			else if (request.Matches("EncryptionType") && request.IsGet())
			{
				return GetEncryptionType();
			}
			else if (request.Matches("ErrorProcessingFlags"))
			{
				if (request.IsGet())
				{
					return GetErrorProcessingFlags() + "";
				}
				SetErrorProcessingFlags(request.GetInt());
			}
			else if (request.Matches("ErrorReportingFlags"))
			{
				if (request.IsGet())
				{
					return GetErrorReportingFlags() + "";
				}
				SetErrorReportingFlags(request.GetInt());
			}
			else if (request.Matches("FileName") && request.IsGet())
			{
				return fileName;
			}
			else if (request.Matches("InSitu-Archive-Dir"))
			{
				inSituArchiveDir = request.GetValue();
			}
			else if (request.Matches("InSitu-Log-Dir"))
			{
				inSituLogDir = request.GetValue();
			}
			else if (request.Matches("InSitu-MyId"))
			{
				inSituMyId = request.GetValue();
			}
			else if (request.Matches("InSitu-Payload-Dir"))
			{
				inSituPayloadDir = request.GetValue();
			}
			else if (request.Matches("InSitu-Request-Dir"))
			{
				// Setting the request directory also creates the InSituTestRunner, which is what
				// enables InSitu handling in ProcessRequest.
				inSituRequestDir = request.GetValue();
				inSituDirectory = new InSituTestRunner();
			}
			else if (request.Matches("InSitu-Status-Dir"))
			{
				inSituStatusDir = request.GetValue();
			}
			else if (request.Matches("LogOptions"))
			{
				if (request.IsGet())
				{
					return GetLogOptions();
				}
				// Stored lower-cased because SetDomain matches category names case-sensitively.
				SetLogOptions(request.GetValue().ToLower(CultureInfo.InvariantCulture));
			}
			else if (request.Matches("MDNMessageId"))
			{
				if (request.IsGet())
				{
					return FormatMessageId();
				}
				SetMessageId(request.GetRawValue());
			}
			else if (request.Matches("MDNMICAlgorithm"))
			{
				if (request.IsGet())
				{
					return GetMdnMicAlgorithm() + "";
				}
				SetMdnMicAlgorithm(request.GetInt());
			}
			else if (request.Matches("MDNReportingUA"))
			{
				if (request.IsGet())
				{
					return GetMdnReportingUa();
				}
				SetMdnReportingUa(request.GetRawValue());
			}
			else if (request.Matches("MDNSendingMode"))
			{
				if (request.IsGet())
				{
					return GetMdnSendingMode() + "";
				}
				SetMdnSendingMode(request.GetInt());
			}
			else if (request.Matches("MDNWarning"))
			{
				if (request.IsGet())
				{
					return GetMdnWarning();
				}
				SetMdnWarning(request.GetRawValue());
			}
			else if (request.Matches("ProcessingError"))
			{
				if (request.IsGet())
				{
					// A get reports True for any non-zero status, including the initial 32768.
					// Setting True adds the unexpected-error bit 128; setting False clears every
					// bit, which makes the MDN report success.
					return (processingStatus != 0) + "";
				}
				if (request.GetBool())
				{
					processingStatus |= 128;
				}
				else
				{
					processingStatus = 0;
				}
			}
			else if (request.Matches("ProcessMIMEHeaders"))
			{
				if (request.IsGet())
				{
					return processMimeHeaders + "";
				}
				processMimeHeaders = request.GetBool();
			}
			else if (request.Matches("RequireAS2To"))
			{
				if (request.IsGet())
				{
					return requiredAs2To;
				}
				requiredAs2To = request.GetValue();
			}
			else if (request.Matches("ReceiptSigningProtocol"))
			{
				if (request.IsGet())
				{
					return GetReceiptSigningProtocol() + "";
				}
				SetReceiptSigningProtocol(request.GetInt());
			}
			else if (request.Matches("RequestFile"))
			{
				if (request.IsGet())
				{
					return requestFile ?? "";
				}
				requestFile = request.GetValue();
			}
			else if (request.Matches("RequestedMICAlgorithms") && request.IsGet())
			{
				return GetRequestedMicAlgorithms();
			}
			else if (request.Matches("RequestedSignatureProtocol") && request.IsGet())
			{
				return GetRequestedSignatureProtocol();
			}
			else if (request.Matches("RequireEncrypt"))
			{
				if (request.IsGet())
				{
					return requireEncrypt + "";
				}
				requireEncrypt = request.GetBool();
			}
			else if (request.Matches("RequireSign"))
			{
				if (request.IsGet())
				{
					return requireSign + "";
				}
				requireSign = request.GetBool();
			}
			else if (request.Matches("RequireOAEP"))
			{
				if (request.IsGet())
				{
					return requireOaep + "";
				}
				requireOaep = request.GetBool();
			}
			else if (request.Matches("RequirePSS"))
			{
				if (request.IsGet())
				{
					return requirePss + "";
				}
				requirePss = request.GetBool();
			}
			else if (request.Matches("SenderSignatureAlgorithm"))
			{
				if (request.IsGet())
				{
					return GetSenderSignatureAlgorithm();
				}
				SetSenderSignatureAlgorithm(request.GetValue());
			}
			else if (request.Matches("SenderSignatureScheme") && request.IsGet())
			{
				return GetSenderSignatureScheme();
			}
			else if (request.Matches("SignatureType") && request.IsGet())
			{
				return GetSignatureType();
			}
			else if (request.Matches("SignWithSecondary"))
			{
				if (request.IsGet())
				{
					return signWithSecondary + "";
				}
				signWithSecondary = request.GetBool();
			}
			else if (request.Matches("SMTPFrom"))
			{
				if (request.IsGet())
				{
					return smtpFrom;
				}
				smtpFrom = request.GetValue();
			}
			else if (request.Matches("SMTPServer"))
			{
				if (request.IsGet())
				{
					return smtpServer;
				}
				smtpServer = request.GetValue();
			}
			else if (request.Matches("SMTPSubject") || request.Matches("ResponseSubject"))
			{
				if (request.IsGet())
				{
					return smtpSubject;
				}
				smtpSubject = request.GetValue();
			}
			else if (request.Matches("UseCryptoAPI"))
			{
				if (request.IsGet())
				{
					return useCryptoApi + "";
				}
				useCryptoApi = request.GetBool();
			}
			else if (request.Matches("UseStatusCodeOnly"))
			{
				if (request.IsGet())
				{
					return useStatusCodeOnly + "";
				}
				useStatusCodeOnly = request.GetBool();
			}
			else if (request.Matches("DecodeTempDirectory"))
			{
				if (request.IsGet())
				{
					return decodeTempDirectory;
				}
				decodeTempDirectory = request.GetValue();
			}
			else if (request.Matches("CloseStreamAfterProcessing"))
			{
				if (request.IsGet())
				{
					return closeStreamAfterProcessing + "";
				}
				closeStreamAfterProcessing = request.GetBool();
			}
			else if (request.Matches("BufferRequest"))
			{
				if (request.IsGet())
				{
					return bufferRequest + "";
				}
				bufferRequest = request.GetBool();
			}
			else if (request.Matches("EncodedMessageId"))
			{
				if (request.IsGet())
				{
					return encodedMessageId ?? "";
				}
				encodedMessageId = request.GetValue();
			}
			else if (request.Matches("HashLogNames"))
			{
				if (request.IsGet())
				{
					return hashLogNames + "";
				}
				hashLogNames = request.GetBool();
			}
			else if (request.Matches("QuoteEncodedMessageId"))
			{
				if (request.IsGet())
				{
					return quoteEncodedMessageId + "";
				}
				quoteEncodedMessageId = request.GetBool();
			}
			else if (request.Matches("DetectDuplicates"))
			{
				if (request.IsGet())
				{
					return detectDuplicates + "";
				}
				detectDuplicates = request.GetBool();
			}
			else if (request.Matches("DetectDuplicatesFolder"))
			{
				if (request.IsGet())
				{
					return detectDuplicatesFolder;
				}
				detectDuplicatesFolder = request.GetRawValue();
			}
			else if (request.Matches("WarnOnMDNFailure"))
			{
				if (request.IsGet())
				{
					return warnOnMdnFailure + "";
				}
				warnOnMdnFailure = request.GetBool();
			}
			else if (request.Matches("NormalizeMIC"))
			{
				if (request.IsGet())
				{
					return normalizeMic + "";
				}
				normalizeMic = request.GetBool();
			}
			else if (request.Matches("LogDebug"))
			{
				if (request.IsGet())
				{
					return logWriter.GetEnabled() + "";
				}
				logWriter.SetEnabled(request.GetBool());
			}
			else if (request.Matches("LogHeadersToSeparateFile"))
			{
				if (request.IsGet())
				{
					return logHeadersToSeparateFile + "";
				}
				logHeadersToSeparateFile = request.GetBool();
			}
			else if (request.Matches("LogFilename"))
			{
				if (request.IsGet())
				{
					return GetLogFileName();
				}
				SetLogFileName(request.GetRawValue());
			}
			else if (request.Matches("ETag") && request.IsGet())
			{
				string etag = GetETag();
				if (etag != null)
				{
					return etag;
				}
				return "";
			}
			else if (request.Matches("CEMCertDir"))
			{
				if (request.IsGet())
				{
					return GetServer();
				}
				SetServer(request.GetValue());
			}
			else if (request.Matches("InvalidFilenameMDNAction"))
			{
				if (request.IsGet())
				{
					return invalidFilenameMdnAction + "";
				}
				invalidFilenameMdnAction = request.GetInt();
			}
			else if (request.Matches("SignerCertType"))
			{
				if (request.IsGet())
				{
					return signerCertType + "";
				}
				signerCertType = request.GetInt();
			}
			else if (request.Matches("CertificateType"))
			{
				if (request.IsGet())
				{
					return certificateType + "";
				}
				certificateType = request.GetInt();
			}
			else if (request.Matches("SSLAcceptServerCertType"))
			{
				if (request.IsGet())
				{
					return sslAcceptServerCertType + "";
				}
				sslAcceptServerCertType = request.GetInt();
			}
			else if (request.Matches("RequestType") && request.IsGet())
			{
				return requestType + "";
			}
			else if (request.Matches("CEMRequestId") && request.IsGet())
			{
				return certExchange.GetRequestId();
			}
			else if (request.Matches("CustomData"))
			{
				if (request.IsGet())
				{
					return customData;
				}
				customData = request.GetRawValue();
			}
			else if (request.Matches("OverwriteCEMCerts"))
			{
				if (request.IsGet())
				{
					return overwriteCemCerts + "";
				}
				overwriteCemCerts = request.GetBool();
			}
			else if (request.Matches("MDNDisposition"))
			{
				if (request.IsGet())
				{
					return mdnDisposition;
				}
				mdnDisposition = request.GetValue();
			}
			else if (request.Matches("FilenameSource"))
			{
				if (request.IsGet())
				{
					return filenameSource + "";
				}
				filenameSource = request.GetInt();
			}
			else if (request.Matches("ProxyAuthorization") || request.Matches("ProxyAuthScheme") || request.Matches("ProxyPassword") || request.Matches("ProxyPort") || request.Matches("ProxyServer") || request.Matches("ProxySSL") || request.Matches("ProxyUser") || request.Matches("FirewallData") || request.Matches("InBufferSize") || request.Matches("OutBufferSize") || request.Matches("SSLEnabledProtocols") || request.Matches("UseIPv6") || request.Matches("FollowRedirects") || request.Matches("UserAgent") || request.Matches("UsePlatformHTTPClient") || request.Matches("HttpVersion") || request.Matches("ReuseSSLSession") || request.Matches("SSLCipherStrength") || request.Matches("SSLIncludeCertChain") || request.Matches("SSLSecurityFlags") || request.Matches("SSLEnabledCipherSuites") || request.Matches("TLS12SignatureAlgorithms") || request.Matches("TLS12SupportedGroups") || request.Matches("TLS13SupportedGroups") || request.Matches("TLS13KeyShareGroups") || request.Matches("TLS13SignatureAlgorithms"))
			{
				// Proxy, TLS and transport options are handed unchanged to the HTTP component,
				// which reads or writes them itself; this method then returns "".
				httpComponent.GetOrSetOption(request);
			}
			else if (request.Matches("AsyncMDNTimeout"))
			{
				if (request.IsGet())
				{
					return httpComponent.GetTimeout() + "";
				}
				httpComponent.SetTimeout(request.GetInt());
			}
			else if (request.Matches("From"))
			{
				if (request.IsGet())
				{
					return httpComponent.GetFrom();
				}
				httpComponent.SetFrom(request.GetRawValue());
			}
			else if (request.Matches("WrapDigestInfo"))
			{
				if (request.IsGet())
				{
					return wrapDigestInfo + "";
				}
				wrapDigestInfo = request.GetBool();
			}
			else if (request.Matches("UsePSS"))
			{
				if (request.IsGet())
				{
					return usePss + "";
				}
				usePss = request.GetBool();
			}
			else if (request.Matches("AlternateCharsetNames"))
			{
				if (request.IsGet())
				{
					return alternateCharsetNames ?? "";
				}
				alternateCharsetNames = request.GetValue();
			}
			else if (request.Matches("UsePrintWriter"))
			{
				if (request.IsGet())
				{
					return usePrintWriter + "";
				}
				usePrintWriter = request.GetBool();
			}
			else if (request.Matches("AcceptAnyHashAlgorithm"))
			{
				if (request.IsGet())
				{
					return acceptAnyHashAlgorithm + "";
				}
				acceptAnyHashAlgorithm = request.GetBool();
			}
			else if (request.Matches("RequiredSignatureAlgorithms"))
			{
				if (request.IsGet())
				{
					return requiredSignatureAlgorithms ?? "";
				}
				requiredSignatureAlgorithms = request.GetValue();
			}
			else if (request.Matches("ProcessChunkedEncoding"))
			{
				if (request.IsGet())
				{
					return processChunkedEncoding + "";
				}
				processChunkedEncoding = request.GetBool();
			}
			else if (request.Matches("ReceivedFileHash"))
			{
				if (request.IsGet())
				{
					// Get and set convert between text and bytes without Base64 work, since the
					// field already holds the Base64 text.
					return StringUtil2.BytesToString(receivedFileHash);
				}
				receivedFileHash = StringUtil2.StringToBytes(request.GetRawValue());
			}
			else if (request.Matches("SignerCACert"))
			{
				if (request.IsGet())
				{
					return "";
				}
				// A "+" prefix appends the certificate to the CA list; any other value replaces
				// the whole list with that one certificate.
				string caCert = request.GetRawValue();
				if (caCert.StartsWith("+", StringComparison.Ordinal))
				{
					signerCaCerts.Add(StringUtil2.SubstringFrom(caCert, 1));
				}
				else
				{
					signerCaCerts.Clear();
					signerCaCerts.Add(caCert);
				}
			}
			else if (request.Matches("LazyCreateLogFile"))
			{
				if (request.IsGet())
				{
					return logWriter.GetCreateOnWrite() + "";
				}
				logWriter.SetCreateOnWrite(request.GetBool());
			}
			else if (request.Matches("IgnoreLoggingErrors"))
			{
				if (request.IsGet())
				{
					return logWriter.GetSuppressErrors() + "";
				}
				logWriter.SetSuppressErrors(request.GetBool());
			}
			else
			{
				return base.GetOrSetOption(request);
			}
			return "";
		}

		/// <summary>
		/// Stores the certificate as the secondary accepted server certificate when
		/// sslAcceptServerCertType is 1, and as the primary one otherwise; the getter reads the
		/// same slot.
		/// </summary>
		public virtual void SetSignerCertificate(CertificateHandle cert)
		{
			if (sslAcceptServerCertType == 1)
			{
				secondarySslAcceptServerCert = cert;
			}
			else
			{
				sslAcceptServerCert = cert;
			}
		}

		public virtual CertificateHandle GetSignerCertificate()
		{
			if (sslAcceptServerCertType == 1)
			{
				return secondarySslAcceptServerCert;
			}
			return sslAcceptServerCert;
		}

		public void SetRequestFileName(string directory)
		{
			restartDirectory = directory;
		}

		public void OnConnected(int statusCode, string description)
		{
		}

		public virtual void ReportEvent(string message, int code, string detail)
		{
		}

		public void OnDisconnected(int statusCode, string description)
		{
		}

		public virtual void NotifyChunk(int size)
		{
		}

		/// <summary>
		/// Forwards errors to the sink's OnError. ProcessCertificateExchange uses this for
		/// certificate-file problems (code 306) without stopping processing.
		/// </summary>
		public override void ReportEvent(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.OnError(code, message);
			}
		}

		public void FireCemRequest(string requestId, string partner)
		{
			if (eventSink != null)
			{
				eventSink.OnCemRequest(requestId, partner);
			}
		}

		public void FireCemResponse(string requestId, string partner)
		{
			if (eventSink != null)
			{
				eventSink.OnCemResponse(requestId, partner);
			}
		}

		/// <summary>
		/// Applies the filename policy for the incoming payload after the sink has had a chance to
		/// change the duplicate flag. Certificate exchanges and action 0 stop here. Action 1
		/// records an MDN warning, with duplicate taking precedence over illegal and illegal over
		/// empty. Action 2 sets a status bit and throws FileNameRejectedException unless that bit
		/// is present in errorProcessingFlags.
		/// </summary>
		public void ReservedHookA(string name, string path, bool isEmpty, bool isIllegal, bool isDuplicate)
		{
			// A one-element array lets the event handler overwrite the duplicate flag, which is
			// then read back.
			bool[] duplicateFlag = new bool[1] { isDuplicate };
			FireIncomingFileName(name, path, duplicateFlag);
			isDuplicate = duplicateFlag[0];
			if (isCertificateExchange || invalidFilenameMdnAction == 0)
			{
				return;
			}
			if (invalidFilenameMdnAction == 1)
			{
				if (isDuplicate)
				{
					SetMdnWarning("Duplicate-filename-encountered, unique filename generated");
					if (SetDomain(statusLogOption))
					{
						logWriter.WriteText(".log", "Duplicate document detected, unique filename generated.\r\n");
					}
				}
				else if (isIllegal)
				{
					SetMdnWarning("Illegal filename, unique filename generated");
					if (SetDomain(statusLogOption))
					{
						logWriter.WriteText(".log", "Illegal filename, unique filename generated.\r\n");
					}
				}
				else if (isEmpty)
				{
					SetMdnWarning("Filename for payload not provided, unique filename generated");
					if (SetDomain(statusLogOption))
					{
						logWriter.WriteText(".log", "Filename for payload not provided, unique filename generated.\r\n");
					}
				}
				return;
			}
			// Any action value other than 0, 1 or 2 accepts the name silently.
			if (invalidFilenameMdnAction != 2)
			{
				return;
			}
			if (isDuplicate)
			{
				processingStatus |= 256;
				if ((errorProcessingFlags & 0x100) == 0)
				{
					string message = "Duplicate filename.";
					throw new FileNameRejectedException(776, message);
				}
			}
			else if (isIllegal)
			{
				processingStatus |= 512;
				if ((errorProcessingFlags & 0x200) == 0)
				{
					string message = "Do not accept illegal filename.";
					throw new FileNameRejectedException(777, message);
				}
			}
			else
			{
				if (!isEmpty)
				{
					return;
				}
				processingStatus |= 1024;
				if ((errorProcessingFlags & 0x400) == 0)
				{
					string message = "Do not accept empty filename.";
					throw new FileNameRejectedException(778, message);
				}
			}
		}

		public void FireIncomingFileName(string name, string path, bool[] isDuplicate)
		{
			if (eventSink != null)
			{
				eventSink.OnIncomingFile(name, path, isDuplicate);
			}
		}

		public void ReservedHookB(string name, string value, string type, string detail)
		{
			if (eventSink != null)
			{
				eventSink.OnMessageEvent(name, value, type, detail);
			}
		}

		/// <summary>
		/// After the sink sees the payload, the current signer certificates are pushed to the
		/// filter again, so the filter uses the values as they stand after the event.
		/// ApplySignerCertificates dereferences cmsFilter, so this relies on ProcessSecuredMessage
		/// having created one.
		/// </summary>
		public void ForwardPayloadFile(string name, string path, string type, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.OnPayloadFile(name, path, type, data);
				ApplySignerCertificates();
			}
		}

		public virtual void OnHeader(string field, string value)
		{
		}

		public void OnLog(int level, string message, string type)
		{
		}

		public void OnRedirect(string location, bool[] accept)
		{
		}

		public void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
		}

		public virtual void NotifyStatus(int status)
		{
		}

		public void OnStatus(string httpVersion, int statusCode, string description)
		{
		}

		public virtual void NotifyData(int direction, long bytesTransferred, int percentDone, byte[] data)
		{
		}

		public virtual void NotifyFile(string message)
		{
			if (eventSink != null)
			{
				eventSink.OnSslStatus(message);
			}
		}

		/// <summary>
		/// Accepts a server certificate whose encoded bytes exactly equal the primary or secondary
		/// accepted certificate. The sink is called afterwards in either case and may still change
		/// accept[0].
		/// </summary>
		public virtual void NotifyHash(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			if (sslAcceptServerCert != null && StringUtil2.BytesEqual(certEncoded, sslAcceptServerCert.GetEncodedData()))
			{
				accept[0] = true;
			}
			if (!accept[0] && secondarySslAcceptServerCert != null && StringUtil2.BytesEqual(certEncoded, secondarySslAcceptServerCert.GetEncodedData()))
			{
				accept[0] = true;
			}
			if (eventSink != null)
			{
				eventSink.OnSslServerAuthentication(certEncoded, subject, issuer, status, accept);
			}
		}

		public virtual void NotifyFile(string name, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.OnPayloadLog(name, data);
			}
		}

		public virtual void ThrowNoHttpResponseError()
		{
			throw new EdiException(721, "There is no HTTP environment in which to send a response.");
		}

		/// <summary>
		/// Returns the text between prefix and the nearest terminator character, or to the end of
		/// the text; the prefix is found case-insensitively from startIndex. A missing prefix
		/// yields "".
		/// </summary>
		private static string ExtractParameter(string text, int startIndex, string prefix, string terminators)
		{
			int position = text.ToLower(CultureInfo.InvariantCulture).IndexOf(prefix.ToLower(CultureInfo.InvariantCulture), startIndex, StringComparison.Ordinal);
			if (position == -1)
			{
				return "";
			}
			int valueStart = position + prefix.Length;
			int valueEnd = text.Length;
			// Each terminator is searched separately and the smallest index wins. Example: with
			// ";\r" the value stops at whichever of ';' or CR comes first.
			for (int i = 0; i < terminators.Length; i++)
			{
				int terminatorIndex = text.IndexOf(terminators[i], valueStart);
				if (terminatorIndex != -1 && valueEnd > terminatorIndex)
				{
					valueEnd = terminatorIndex;
				}
			}
			return StringUtil2.SubstringRange(text, valueStart, valueEnd);
		}

		/// <summary>
		/// Restores the defaults for settings and per-message state and clears the request headers,
		/// certificates, streams and custom MDN fields. The MIME parser and HTTP component are
		/// rebuilt on syncRoot, which also drops any options passed to the old HTTP component.
		/// </summary>
		public virtual void ResetState()
		{
			requireSign = false;
			requireEncrypt = false;
			requirePss = false;
			requireOaep = false;
			useStatusCodeOnly = false;
			decodeQuotedPrintable = true;
			decodeTempDirectory = "";
			encryptionAlgorithm = "";
			encryptionPaddingScheme = "";
			incomingDirectory = "";
			logWarnings = "";
			mdnMessageId = null;
			requiredAs2To = "";
			restartDirectory = "";
			requestStream = null;
			responseStream = null;
			responseSent = false;
			asyncMdnClientAuth = false;
			user = "";
			password = "";
			authScheme = 0;
			isActive = true;
			assumeEncrypted = false;
			assumeSigned = false;
			requestFile = "";
			logOptions = allLogOption;
			mdnMicAlgorithm = 0;
			receiptSigningProtocol = 0;
			mdnSendingMode = 0;
			compressionType = 0;
			receivedFileHash = null;
			isMultipartRelated = false;
			as2Version = "1.2";
			as2From = "";
			as2To = "";
			receivedAs2Version = "";
			encodedMessageId = "";
			originalMessageId = "";
			dispositionNotificationTo = "";
			receiptDeliveryOption = "";
			subject = "";
			signatureProtocolRequested = "";
			micAlgorithmRequested = "";
			senderSignatureAlgorithm = "";
			senderSignatureScheme = "";
			logWriter.ClearPath();
			logWriter.SetDirectoryPattern("");
			logWriter.SetResolvedDirectory("");
			receipt = null;
			customMdnFieldNames = new ObjectList3();
			customMdnFieldValues = new ObjectList3();
			mdnWarning = "";
			mdnReportingUa = "";
			errorProcessingFlags = 0;
			errorReportingFlags = 0;
			processingStatus = 32768;
			acceptAnySignerCert = false;
			certificate = null;
			signingCertificate = null;
			signingCertificateChain = null;
			secondaryCertificate = null;
			signerCertificate = null;
			secondarySignerCertificate = null;
			sslCertificate = null;
			sslAcceptServerCert = null;
			secondarySslAcceptServerCert = null;
			acceptAnyServerCert = false;
			signWithSecondary = false;
			processMimeHeaders = true;
			hashLogNames = false;
			detectDuplicates = false;
			warnOnMdnFailure = false;
			encryptionType = "";
			signatureType = "";
			fileName = "";
			ediFileName = "";
			ediData = new MimeContent();
			dataDirectory = null;
			contentType = "";
			smtpSubject = "Message Disposition Notification";
			smtpServer = "";
			smtpFrom = "";
			debugInfo = "";
			inSituMyId = "";
			inSituRequestDir = "";
			inSituLogDir = "";
			inSituStatusDir = "";
			inSituArchiveDir = "";
			inSituPayloadDir = "";
			requestHeaders = new ObjectList3();
			signatureBytes = EmptyBytes.Empty;
			receiptSent = false;
			useCryptoApi = false;
			headerAs2From = "AS2-From";
			headerAs2To = "AS2-To";
			headerAs2Version = "AS2-Version";
			headerEdiintFeatures = "EDIINT-Features";
			closeStreamAfterProcessing = true;
			bufferRequest = true;
			sslAcceptor = new ProxyConfig2();
			httpComponent = null;
			mimeParser = null;
			cmsFilter = null;
			normalizeMic = false;
			isStreaming = false;
			mimeParser = new ObjectNode(syncRoot);
			httpComponent = CreateHttpComponent(this, syncRoot);
			signerCaCerts.Clear();
		}

		/// <summary>
		/// Sends the configured signer certificates, primary first, to the filter. An empty list is
		/// sent when neither is set, which lets the filter accept whatever signer it finds.
		/// </summary>
		private void ApplySignerCertificates()
		{
			ObjectList3 certificates = new ObjectList3();
			if (signerCertificate != null)
			{
				certificates.Add(signerCertificate);
			}
			if (secondarySignerCertificate != null)
			{
				certificates.Add(secondarySignerCertificate);
			}
			cmsFilter.SetSignerCertificates(certificates);
		}

		/// <summary>
		/// Decodes a signed, encrypted or compressed body with a CmsStreamFilter writing to output.
		/// Failures are mapped to status bits and error codes, but the detected encryption,
		/// compression and signature details are recorded before the error is rethrown, so logs and
		/// the MDN can report them. On success it stores the MIC, detects multipart/related and
		/// async-MDN content, and handles certificate exchanges.
		/// </summary>
		private void ProcessSecuredMessage(DataStream output)
		{
			cmsFilter = new CmsStreamFilter(this, syncRoot, output, true, requireEncrypt, requireSign);
			cmsFilter.SetRuntimeContext(GetRuntimeContext());
			string micAlgorithm = GetMicAlgorithm();
			bool hasMicAlgorithm = !micAlgorithm.Equals("");
			cmsFilter.SetProcessAll(true);
			cmsFilter.SetMicAlgorithm(hasMicAlgorithm ? GetMicAlgorithmCode(micAlgorithm) : 0);
			cmsFilter.SetCertificate(certificate);
			cmsFilter.SetCertificateChain(certificateChain);
			ApplySignerCertificates();
			cmsFilter.SetDecodeQuotedPrintable(decodeQuotedPrintable);
			// Decoded output goes to the decode temp directory when one is set, otherwise straight
			// to the incoming directory.
			cmsFilter.SetTempDirectory((decodeTempDirectory.Length > 0) ? decodeTempDirectory : incomingDirectory);
			cmsFilter.SetNormalizeMic(normalizeMic);
			cmsFilter.SetFilenameSource(filenameSource);
			cmsFilter.SetLogger(SetDomain(payloadLogOption) ? ((ILogger2)logWriter) : null);
			cmsFilter.SetAcceptAnyHashAlgorithm(acceptAnyHashAlgorithm);
			cmsFilter.SetRequiredSignatureAlgorithms(requiredSignatureAlgorithms);
			cmsFilter.SetProcessChunked(processChunkedEncoding);
			EdiException error = null;
			try
			{
				cmsFilter.Process(GetRequestHeaders(), requestStream);
				if (closeStreamAfterProcessing)
				{
					cmsFilter.CloseInput();
				}
				// The inner headers decide whether this is a certificate exchange; certificate
				// exchanges produce no EDI file or payload data.
				isCertificateExchange = cmsFilter.GetHeaders().IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0;
				if (!isCertificateExchange)
				{
					ediFileName = (fileName = cmsFilter.GetOutputFile());
					ediData.SetData(cmsFilter.GetData());
					ediData.SetContentType(cmsFilter.GetContentType());
					ediData.SetFileName(cmsFilter.GetFileName());
					ediData.SetContentDescription(ediFileName);
					ediData.SetRawContentId(fileName);
					// Charset remapping from a ';'-separated list of "from:to" pairs, compared in
					// lower case. Example: "latin:iso-8859-1" with a declared charset "latin"
					// replaces it with "iso-8859-1"; the first matching pair wins.
					if (!StringUtil2.IsNullOrEmpty(alternateCharsetNames) && !StringUtil2.IsNullOrEmpty(ediData.GetCharset()))
					{
						string charsetNames = alternateCharsetNames.ToLower(CultureInfo.InvariantCulture);
						string charset = ediData.GetCharset().ToLower(CultureInfo.InvariantCulture);
						if (charsetNames.Contains(charset))
						{
							string[] mappings = StringUtil2.Split(charsetNames, ";", true);
							for (int i = 0; i < mappings.Length; i++)
							{
								if (mappings[i].StartsWith(charset + ":", StringComparison.Ordinal))
								{
									ediData.SetCharset(StringUtil2.SubstringFrom(mappings[i], charset.Length + 1));
									break;
								}
							}
						}
					}
				}
			}
			catch (EdiException ex)
			{
				// On failure the rest of a captured request is read and discarded, so the
				// capturing wrapper sees the whole body. Any read error here is ignored.
				if (requestStream is CapturingStream)
				{
					try
					{
						byte[] buffer = new byte[262144];
						do
						{
						}
						while (requestStream.Read(buffer) > 0);
					}
					catch (Exception)
					{
					}
				}
				try
				{
					cmsFilter.CloseInput();
				}
				catch (Exception)
				{
				}
				// Deletes the partly written output file when decoding wrote to disk.
				if (decodeTempDirectory.Length > 0 || incomingDirectory.Length > 0)
				{
					if (cmsFilter.GetOutputFile().Length > 0)
					{
						new TempFile(cmsFilter.GetOutputFile()).Delete();
					}
				}
				string description = ex.GetDescription();
				int code = ex.GetCode();
				// Maps filter failures to status bits and error codes. Example: an integrity
				// failure (code 447) with errorProcessingFlags 4 sets bit 4 but raises no error,
				// so processing continues and the MDN still says integrity-check-failed unless
				// errorReportingFlags masks 4. Channel failures (bit 2) and non-447 session
				// failures raise an error regardless of the flags.
				if (ex is ScpSessionException)
				{
					if (code == 447)
					{
						processingStatus |= 1;
						if ((errorProcessingFlags & 1) == 0)
						{
							error = new EdiException(ex, 712, "Unable to decrypt data: Missing data (check content-length).");
						}
					}
					else
					{
						processingStatus |= 1;
						error = new EdiException(ex, 712, description);
					}
				}
				else if (ex is ScpChannelException)
				{
					processingStatus |= 2;
					error = new EdiException(ex, 712, description);
				}
				else if (ex is ScpFileException)
				{
					if (code == 10201)
					{
						processingStatus |= 8;
						if ((errorProcessingFlags & 8) == 0)
						{
							error = new EdiException(ex, 731, "Unable to authenticate signature: " + description);
						}
					}
					else if (code == 447)
					{
						processingStatus |= 4;
						if ((errorProcessingFlags & 4) == 0)
						{
							error = new EdiException(ex, 732, "Unable to verify content integrity: Missing data (check content-length).");
						}
					}
					else if (code == 304)
					{
						processingStatus |= 2048;
						if ((errorProcessingFlags & 0x800) == 0)
						{
							error = new EdiException(ex, 304, "Unable to write incoming file: " + description);
						}
					}
					else
					{
						processingStatus |= 4;
						if ((errorProcessingFlags & 4) == 0)
						{
							error = new EdiException(ex, 732, "Unable to verify content integrity: " + description);
						}
					}
				}
				else if (ex is FileNameRejectedException)
				{
					// Filename rejections already set their own status bit in ReservedHookA and
					// are passed on unchanged.
					error = ex;
				}
				else
				{
					processingStatus |= 128;
					error = new EdiException(ex);
				}
			}
			if (cmsFilter.GetEncryptionType().Length > 0)
			{
				encryptionAlgorithm = cmsFilter.GetEncryptionAlgorithm();
				encryptionPaddingScheme = cmsFilter.GetEncryptionPaddingScheme();
				encryptionType = "application/pkcs7-mime";
			}
			if (cmsFilter.GetCompressionType().Length > 0)
			{
				compressionType = 1;
			}
			string signedContentType = cmsFilter.GetSignedContentType();
			if (signedContentType.Length > 0)
			{
				senderSignatureAlgorithm = cmsFilter.GetSignatureAlgorithm();
				senderSignatureScheme = cmsFilter.GetSignatureScheme();
				// The protocol parameter is read starting at the multipart/signed match. Example:
				// protocol="application/pkcs7-signature" gives application/pkcs7-signature as
				// signatureType.
				int signedIndex = signedContentType.ToLower(CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal);
				if (signedIndex > 0)
				{
					signatureType = ExtractParameter(signedContentType, signedIndex, "protocol=\"", "\"");
					// With no configured signer, the message's own signer is adopted when any
					// signer is accepted, or when it was issued by a configured CA. Otherwise
					// status bit 128 is set and a 731 error is raised unless an earlier error is
					// already pending.
					if (signerCertificate == null && secondarySignerCertificate == null && acceptAnySignerCert)
					{
						signerCertificate = cmsFilter.GetSignerCertificate();
					}
					else if (signerCertificate == null && secondarySignerCertificate == null && !acceptAnySignerCert)
					{
						if (IsTrustedSigner(cmsFilter.GetSignerCertificate()))
						{
							signerCertificate = cmsFilter.GetSignerCertificate();
						}
						else
						{
							processingStatus |= 128;
							if (error == null)
							{
								string message = "Unable to authenticate signature: a signature was found in the request and SignerCert was not specified.";
								error = new EdiException(731, message);
							}
						}
					}
				}
			}
			// The error is thrown only after the encryption, compression and signature fields
			// above have been filled in.
			if (error != null)
			{
				throw error;
			}
			receivedFileHash = cmsFilter.GetMic();
			ObjectList3 innerHeaders = new ObjectList3();
			HeaderParser2.ParseHeaders(innerHeaders, cmsFilter.GetHeaders());
			string innerContentType = CmsMessage.GetHeaderValue(innerHeaders, "Content-Type");
			if (innerContentType.ToLower(CultureInfo.InvariantCulture).IndexOf("multipart/related", StringComparison.Ordinal) != -1)
			{
				isMultipartRelated = true;
			}
			if (innerContentType.ToLower(CultureInfo.InvariantCulture).IndexOf("disposition-notification", StringComparison.Ordinal) != -1)
			{
				logWarnings += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
			}
			if (isCertificateExchange)
			{
				ProcessCertificateExchange(cmsFilter.GetData(), cmsFilter.GetHeaders());
			}
		}

		/// <summary>
		/// True when the signer was issued by any certificate in signerCaCerts. A CA entry that
		/// fails to load or compare is skipped; a null list or signer gives false.
		/// </summary>
		private bool IsTrustedSigner(CertificateHandle signer)
		{
			if (signerCaCerts == null || signer == null)
			{
				return false;
			}
			for (int i = 0; i < signerCaCerts.Count; i++)
			{
				string caCert = (string)signerCaCerts[i];
				CertificateHandle caCertificate = new CertificateHandle(7, caCert, "", "*");
				try
				{
					if (CertificateHelper.IsIssuedBy(signer.GetRawCertificate(), caCertificate.GetRawCertificate()))
					{
						return true;
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// Converts an algorithm name to the filter's numeric code: sha1 1, md5 2, sha-224 3,
		/// sha-256 4, sha-384 5, sha-512 6, anything else 0. This numbering differs from the
		/// mdnMicAlgorithm values used by GetMicAlgorithm.
		/// </summary>
		private int GetMicAlgorithmCode(string algorithm)
		{
			if (algorithm.ToLower(CultureInfo.InvariantCulture).Equals("sha1"))
			{
				return 1;
			}
			if (algorithm.ToLower(CultureInfo.InvariantCulture).Equals("md5"))
			{
				return 2;
			}
			if (algorithm.ToLower(CultureInfo.InvariantCulture).Equals("sha-256"))
			{
				return 4;
			}
			if (algorithm.ToLower(CultureInfo.InvariantCulture).Equals("sha-384"))
			{
				return 5;
			}
			if (algorithm.ToLower(CultureInfo.InvariantCulture).Equals("sha-512"))
			{
				return 6;
			}
			if (algorithm.ToLower(CultureInfo.InvariantCulture).Equals("sha-224"))
			{
				return 3;
			}
			return 0;
		}

		/// <summary>
		/// Reads the header block from the stream only when no headers were supplied, then parses
		/// the identity fields if Message-Id is still empty. The second null check matters only if
		/// ThrowNoHttpContextError is overridden so that it returns.
		/// </summary>
		protected internal void ReadRequestHeaders()
		{
			if (requestStream == null)
			{
				ThrowNoHttpContextError();
			}
			if (requestStream == null)
			{
				throw new EdiException(704, "No request present.");
			}
			if (requestHeaders.Count == 0)
			{
				ByteBuilder headerBytes = new ByteBuilder();
				try
				{
					// Collects bytes until an empty line, CR LF CR LF, ends the headers. lineEnded
					// records that the last two bytes were CR LF; any other byte clears it.
					// Running out of stream, or going past 5000 bytes, fails with 702.
					bool lineEnded = false;
					while (true)
					{
						int value = requestStream.ReadByte();
						if (value == -1 || headerBytes.GetLength() > 5000)
						{
							throw new EdiException(702, "Invalid headers: no message headers.");
						}
						headerBytes.AppendByte(value);
						if (value == 13)
						{
							value = requestStream.ReadByte();
							headerBytes.AppendByte(value);
							if (value == 10)
							{
								if (lineEnded)
								{
									break;
								}
								lineEnded = true;
							}
							else
							{
								lineEnded = false;
							}
						}
						else
						{
							lineEnded = false;
						}
					}
				}
				catch (IOException ex)
				{
					string message = "Cannot read request stream: " + EdiException.FormatMessage(ex);
					throw new EdiException(703, message);
				}
				SetRequestHeaders(headerBytes.ToText());
			}
			if (StringUtil2.IsNullOrEmpty(originalMessageId))
			{
				ParseRequestHeaders();
			}
		}

		/// <summary>
		/// Removes a "-duplicate-N" marker from a file name so the name can be made unique again in
		/// another directory. Example: "order-duplicate-12.edi" becomes "order.edi"; a name without
		/// the marker is returned unchanged.
		/// </summary>
		private string StripDuplicateSuffix(string name)
		{
			int position = name.IndexOf("-duplicate-", StringComparison.Ordinal);
			if (position >= 0)
			{
				int digitsStart = position + StringLength("-duplicate-");
				int digitCount = 0;
				while (digitsStart + digitCount < StringLength(name) && char.IsDigit(name[digitsStart + digitCount]))
				{
					digitCount++;
				}
				return StringUtil2.SubstringRange(name, 0, position) + StringUtil2.SubstringFrom(name, digitsStart + digitCount);
			}
			return name;
		}

		/// <summary>
		/// Reduces name to its last path segment, treating backslashes as separators. An empty, "."
		/// or ".." name is replaced by defaultName. The result is the first path in directory that
		/// does not already exist.
		/// </summary>
		public static string BuildUniqueFilePath(string directory, string name, string defaultName)
		{
			if (!StringUtil2.IsNullOrEmpty(name))
			{
				name = Path.GetFileName(name.Replace('\\', '/'));
			}
			if (StringUtil2.IsNullOrEmpty(name) || name == "." || name == "..")
			{
				name = defaultName;
			}
			string basePath = "";
			string extension = "";
			// The split is at the first dot. Example: "a.b.c" gives base "a" and extension ".b.c",
			// so a clash produces "a-duplicate-1.b.c".
			int dotIndex = name.IndexOf(".", StringComparison.Ordinal);
			if (dotIndex > -1)
			{
				basePath = Path.Combine(directory, StringUtil2.SubstringRange(name, 0, dotIndex));
				extension = StringUtil2.SubstringFrom(name, dotIndex);
			}
			else
			{
				basePath = Path.Combine(directory, name);
				extension = "";
			}
			string path = basePath + extension;
			// If probing for a free name throws, the plain directory/name path is returned even
			// though it may already exist.
			try
			{
				path = FindUniquePath(basePath, extension);
			}
			catch (Exception)
			{
			}
			return path;
		}

		/// <summary>
		/// Probes basePath + extension, then "-duplicate-1", "-duplicate-2", and so on, until a
		/// path is free. Example: with "po.edi" present, the result is "po-duplicate-1.edi".
		/// </summary>
		private static string FindUniquePath(string basePath, string extension)
		{
			string path = basePath + extension;
			TempFile file = new TempFile(path);
			for (int i = 1; file.Exists() && i <= int.MaxValue; i++)
			{
				path = basePath + "-duplicate-" + i + extension;
				file = new TempFile(path);
			}
			return path;
		}

		/// <summary>
		/// Runs the post-decode policy checks in a fixed order (AS2-To, signature, encryption, PSS,
		/// OAEP), throwing 773 at the first failure. It then copies every attachment into the
		/// incoming directory. A part that fails to copy is skipped, but any shortfall in the
		/// stored count raises 774. The temporary .mime copy is deleted afterwards.
		/// </summary>
		private void ValidateAndStoreAttachments()
		{
			if (!requiredAs2To.Equals("") && !as2To.Equals(requiredAs2To))
			{
				string message = "Post to unkown trading partner " + as2To + ". Post was from " + as2From + ".";
				throw new EdiException(773, message);
			}
			if (requireSign && GetSignatureType().Equals(""))
			{
				processingStatus |= 64;
				string message = "A signature was expected and not provided.";
				throw new EdiException(773, message);
			}
			if (requireEncrypt && GetEncryptionType().Equals(""))
			{
				processingStatus |= 64;
				string message = "Encryption was expected, and an unencrypted message was received.";
				throw new EdiException(773, message);
			}
			if (requirePss && !"RSASSA-PSS".Equals(senderSignatureScheme))
			{
				processingStatus |= 64;
				string message = "RSASSA-PSS signature scheme was expected, and an " + (StringUtil2.IsNullOrEmpty(senderSignatureScheme) ? "unsigned" : (senderSignatureScheme + " scheme")) + " message was received.";
				throw new EdiException(773, message);
			}
			if (requireOaep && !"RSAES-OAEP".Equals(encryptionPaddingScheme))
			{
				processingStatus |= 64;
				string message = "RSAES-OAEP encryption padding scheme was expected, and an " + (StringUtil2.IsNullOrEmpty(encryptionPaddingScheme) ? "unencrypted" : (encryptionPaddingScheme + " scheme")) + " message was received.";
				throw new EdiException(773, message);
			}
			if (!incomingDirectory.Equals(""))
			{
				int storedCount = 0;
				ediData.GetContentId();
				try
				{
					ObjectList3 parts = mimeParser.GetParts();
					for (int i = 0; i < parts.Count; i++)
					{
						MimeEntity part = (MimeEntity)parts[i];
						string partPath = part.GetTextContent();
						string partName = part.GetFileName();
						try
						{
							// Finding a unique name and copying the file must happen together
							// under the shared lock, or two receivers could pick the same free
							// name.
							lock (fileLock)
							{
								string targetPath = BuildUniqueFilePath(incomingDirectory, partName, "_attachment.dat");
								TempFile source = new TempFile(partPath);
								TempFile target = new TempFile(targetPath);
								part.SetFileName(target.GetName());
								DictionaryUtil.CopyFile(source, target);
							}
							storedCount++;
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception inner)
				{
					string message = "Unable to write the incoming data to the directory specified in partner profile:" + EdiException.FormatMessage(inner);
					throw new EdiException(inner, 774, message);
				}
				// Per-part copy errors are swallowed above; this count comparison is what turns
				// them into a 774 error.
				if (storedCount != mimeParser.GetParts().Count)
				{
					string message = "Unable to write incoming data.";
					throw new EdiException(774, message);
				}
				new TempFile(mimeFileName).Delete();
			}
		}

		/// <summary>
		/// Returns the Etag header unquoted and without surrounding angle brackets; it names the
		/// restart file for resumable uploads.
		/// </summary>
		private string GetETag()
		{
			string etag = As2Sender.UnquoteHeaderValue(GetHeader("Etag"));
			if (etag.StartsWith("<", StringComparison.Ordinal))
			{
				etag = StringUtil2.SubstringFrom(etag, 1);
			}
			if (etag.EndsWith(">", StringComparison.Ordinal))
			{
				etag = StringUtil2.SubstringRange(etag, 0, etag.Length - 1);
			}
			return etag;
		}

		/// <summary>
		/// Main receive pipeline: clear per-message results, open the body, read headers, then
		/// optionally spool a restart upload or stop on a known duplicate. Next come InSitu setup,
		/// checks on the receipt options, decoding (secured, plain or certificate exchange), and
		/// splitting multipart/related payloads. The finally block writes reports, closes owned
		/// streams and logs a summary. Attachments are stored and the duplicate marker recorded
		/// only after the whole pipeline succeeds.
		/// </summary>
		public void ProcessRequest()
		{
			signWithSecondary = false;
			encryptionType = "";
			signatureType = "";
			compressionType = 0;
			mdnMessageId = null;
			requestType = 0;
			mimeFileName = "";
			if (!useCryptoApi)
			{
				senderSignatureAlgorithm = "";
			}
			senderSignatureScheme = "";
			bool ownsStream = false;
			bool logRequest;
			// A configured request file replaces the live stream; ownsStream records that this
			// method opened it and must close it.
			if (!StringUtil2.IsNullOrEmpty(requestFile))
			{
				try
				{
					requestStream = new FileReadStream2(requestFile);
					ownsStream = true;
				}
				catch (IOException ex)
				{
					throw new EdiException(751, EdiException.FormatMessage(ex));
				}
			}
			ReadRequestHeaders();
			// Status 0 marks that headers were read; later steps only add failure bits to it.
			processingStatus = 0;
			InitializeLog();
			logRequest = true;
			string headers = GetRequestHeaders();
			// Resumable upload: with an Etag, a restart directory and no request file, the body is
			// appended to a file named from the sanitized Etag. That file is then reopened as the
			// request, and the restart branch takes the place of the duplicate check.
			if (StringUtil2.IsNullOrEmpty(requestFile) && restartDirectory.Length > 0 && HasHeader("etag"))
			{
				string etag = GetETag();
				string contentRange = GetHeader("Content-Range");
				long offset = 0L;
				// Example: "Content-Range: bytes 100-199/500" takes the text between "bytes" and
				// the last '-', so offset is 100 and writing starts at byte 100 of the restart
				// file. Only the start value is used.
				if (contentRange.Length > 0)
				{
					int rangeStart = contentRange.IndexOf("bytes", StringComparison.Ordinal) + "bytes".Length;
					int dashIndex = contentRange.LastIndexOf("-", StringComparison.Ordinal);
					int slashIndex = contentRange.IndexOf("/", StringComparison.Ordinal);
					offset = StringUtil2.ParseLong(StringUtil2.SubstringRange(contentRange, rangeStart, dashIndex).Trim());
					StringUtil2.ParseLong(StringUtil2.SubstringRange(contentRange, dashIndex + 1, slashIndex).Trim());
					StringUtil2.ParseLong(StringUtil2.SubstringFrom(contentRange, slashIndex + 1).Trim());
				}
				TempFile restartFile = new TempFile(Path.Combine(restartDirectory, SanitizeName(etag, false)));
				FileWriter2 writer = null;
				try
				{
					TempFile directory = new TempFile(restartDirectory);
					if (!directory.Exists())
					{
						directory.CreateDirectories();
					}
					if (SetDomain(requestLogOption))
					{
						StartRequestLogging(ownsStream);
					}
					// Request logging was started here, so the later logging step must not wrap
					// the stream a second time.
					logRequest = false;
					try
					{
						writer = new FileWriter2(restartFile, "rw");
						if (contentRange.Length > 0 && offset > 0)
						{
							writer.Seek(offset);
						}
					}
					catch (IOException ex2)
					{
						string message = "Unable to open restart log file " + restartFile.GetName() + ": " + EdiException.FormatMessage(ex2);
						throw new EdiException(775, message);
					}
					int count = 0;
					byte[] buffer = new byte[65536];
					while ((count = requestStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						writer.Write(buffer, 0, count);
					}
				}
				catch (IOException ex3)
				{
					string message = "Unable to write log file " + restartFile.GetName() + ": " + EdiException.FormatMessage(ex3);
					throw new EdiException(701, message);
				}
				finally
				{
					// Only streams opened here, or logging wrappers, are closed; a caller-supplied
					// stream is left open.
					if (ownsStream || requestStream is CapturingStream)
					{
						try
						{
							requestStream.Close();
						}
						catch (Exception)
						{
							throw new EdiException(304, "Logging file failed to close.");
						}
					}
					if (writer != null)
					{
						try
						{
							writer.Close();
						}
						catch (Exception)
						{
						}
					}
				}
				// The complete restart file becomes the request, so this and later runs read the
				// assembled body from disk.
				requestFile = restartFile.GetFullPath();
				try
				{
					requestStream = new FileReadStream2(requestFile);
					ownsStream = true;
				}
				catch (IOException ex4)
				{
					throw new EdiException(751, EdiException.FormatMessage(ex4));
				}
			}
			else if (detectDuplicates && CheckDuplicate(false) == 1)
			{
				// A known duplicate ends processing without an error. Status stays 0, so the MDN
				// reads "processed/Warning: duplicate-document", and CheckDuplicate has already
				// loaded the earlier MIC into receivedFileHash.
				SetMdnWarning("duplicate-document");
				if (SetDomain(statusLogOption))
				{
					logWriter.WriteText(".log", "Duplicate document detected.\r\n");
				}
				return;
			}
			EdiException error = null;
			try
			{
				// InSitu mode: the runner gets its directories and the matching test case is
				// claimed. Its headers and body are teed to an upload file, and the test case may
				// name the signer certificate to expect.
				if (inSituDirectory != null)
				{
					inSituDirectory.SetInboxDirectory(inSituRequestDir);
					inSituDirectory.SetPayloadDirectory(inSituPayloadDir);
					inSituDirectory.SetAs2Recipient(inSituStatusDir);
					inSituDirectory.SetArchiveDirectory(inSituArchiveDir);
					inSituDirectory.SetSmtpRecipient(inSituLogDir);
					inSituDirectory.SetParticipantId(inSituMyId);
					inSituFile = GetInSituFile();
					if (inSituFile != null)
					{
						StartInSituCapture(ownsStream);
						if (inSituFile.SignerCertificateFile != null && inSituFile.SignerCertificateFile != "")
						{
							signerCertificate = new CertificateHandle(Path.Combine(inSituRequestDir, inSituFile.SignerCertificateFile));
						}
					}
				}
				// A requested signature protocol that does not mention pkcs7-signature sets bit
				// 16. It throws 733 unless errorProcessingFlags allows that bit.
				if (!StringUtil2.IsNullOrEmpty(signatureProtocolRequested) && signatureProtocolRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", StringComparison.Ordinal) == -1)
				{
					processingStatus |= 16;
					if ((errorProcessingFlags & 0x10) == 0)
					{
						string message = "Unsupported signature protocol " + signatureProtocolRequested + " requested.";
						throw new EdiException(733, message);
					}
				}
				// The MIC request must name at least one supported hash, with or without the
				// hyphen; otherwise bit 32 is set and 734 is thrown unless allowed. Example:
				// "optional, sha-256" passes.
				if (!StringUtil2.IsNullOrEmpty(micAlgorithmRequested) && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha1", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha-1", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("md5", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha-256", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha256", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha-384", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha384", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha-512", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha512", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha-224", StringComparison.Ordinal) == -1 && micAlgorithmRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("sha224", StringComparison.Ordinal) == -1)
				{
					processingStatus |= 32;
					if ((errorProcessingFlags & 0x20) == 0)
					{
						string message = "Unsupported MIC algorithm(s) requested.";
						throw new EdiException(734, message);
					}
				}
				string requestContentType = contentType.ToLower(CultureInfo.InvariantCulture);
				// Started after the option checks, so a request rejected above never has its body
				// captured.
				if (logRequest && SetDomain(requestLogOption))
				{
					StartRequestLogging(ownsStream);
				}
				if (requestContentType.StartsWith("multipart/encrypted", StringComparison.Ordinal))
				{
					string message = "The AS2 message was encrypted with an unknown protocol.";
					throw new EdiException(711, message);
				}
				// Signed or pkcs7-mime content, or a receiver that requires signing or encryption,
				// goes through the CMS filter. Its inner headers then replace the outer ones for
				// the MIME handling below.
				if (requestContentType.StartsWith("multipart/signed", StringComparison.Ordinal) || requestContentType.StartsWith("application/pkcs7-mime", StringComparison.Ordinal) || requireEncrypt || requireSign)
				{
					ProcessSecuredMessage(ediData.GetEncodedContent());
					headers = cmsFilter.GetHeaders();
				}
				else
				{
					if (requestContentType.IndexOf("multipart/related", StringComparison.Ordinal) != -1)
					{
						isMultipartRelated = true;
					}
					isCertificateExchange = requestContentType.IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0;
					// An unsecured certificate exchange must also be multipart/related; it is read
					// into memory and parsed directly.
					if (isMultipartRelated && isCertificateExchange)
					{
						byte[] payload = ReadCertificateExchangePayload(requestStream);
						ProcessCertificateExchange(payload, GetRequestHeaders());
					}
					else
					{
						if (requestContentType.IndexOf("disposition-notification", StringComparison.Ordinal) != -1)
						{
							logWarnings += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
						}
						ReadPlainPayload();
					}
				}
				signatureBytes = EmptyBytes.Empty;
				if (!isCertificateExchange)
				{
					mimeParser.ClearAllParts();
					// For multipart/related payloads not sent to a caller stream, the payload is
					// parsed as MIME. The first part becomes the EDI document and is removed from
					// the part list, so the parts that remain are the attachments.
					if (processMimeHeaders && isMultipartRelated && ediData.GetEncodedContent() == null)
					{
						mimeParser.SetContentDescription(headers);
						if (ediFileName.Length > 0)
						{
							TempFile source = new TempFile(fileName);
							TempFile mimeFile = new TempFile(fileName + ".mime");
							DictionaryUtil.CopyFile(source, mimeFile);
							fileName = mimeFile.GetFullPath();
							mimeFileName = fileName;
							mimeParser.SetBodyBytes(StringUtil2.StringToBytes(fileName));
							mimeParser.ProcessFileSource();
						}
						else
						{
							mimeParser.SetBodyBytes(ediData.GetData());
							mimeParser.ProcessBytesSource();
						}
						ObjectList3 parts = mimeParser.GetParts();
						if (parts.Count > 0)
						{
							MimeBodyPart firstPart = (MimeBodyPart)parts[0];
							parts.RemoveAt(0);
							ediData.SetContentType(firstPart.GetContentType());
							ediFileName = Path.Combine(incomingDirectory, firstPart.GetFileName());
							ediData.SetContentId(ediFileName);
							ediData.SetContentDescription(ediFileName);
							if (ediData.GetEncodedContent() != null)
							{
								firstPart.WriteTo(ediData.GetEncodedContent());
							}
							else if (incomingDirectory.Length > 0)
							{
								try
								{
									string partPath = firstPart.GetTextContent();
									string partName = firstPart.GetFileName();
									try
									{
										lock (fileLock)
										{
											string targetPath = BuildUniqueFilePath(incomingDirectory, partName, "edi.data");
											TempFile partFile = new TempFile(partPath);
											TempFile targetFile = new TempFile(targetPath);
											ediData.SetContentId(targetPath);
											DictionaryUtil.CopyFile(partFile, targetFile);
										}
									}
									catch (Exception)
									{
									}
								}
								catch (Exception ex6)
								{
									string message = "Unable to write the incoming data to the directory specified in partner profile:" + EdiException.FormatMessage(ex6);
									throw new EdiException(ex6, 774, message);
								}
							}
							else
							{
								ediData.SetData(firstPart.GetData());
								ediData.SetCharset(firstPart.GetBodyText());
							}
						}
					}
					else
					{
						// Moves a decoded file from a separate temp directory into the incoming
						// directory. The "-duplicate-N" suffix picked in the temp directory is
						// removed first, so the name is made unique again in the destination.
						if (decodeTempDirectory.Length > 0 && !decodeTempDirectory.Equals(incomingDirectory))
						{
							lock (fileLock)
							{
								TempFile tempFile = new TempFile(fileName);
								if (!StringUtil2.IsNullOrEmpty(fileName))
								{
									string baseName = StripDuplicateSuffix(tempFile.GetName());
									TempFile targetFile = new TempFile(BuildUniqueFilePath(incomingDirectory, baseName, "edi.data"));
									ediData.SetContentId(targetFile.GetFullPath());
									DictionaryUtil.CopyFile(tempFile, targetFile);
								}
							}
						}
						// The file name comes from the filename parameter of Content-Disposition,
						// after decoding, and replaces the temp file path recorded earlier.
						fileName = GetFileNameParameter(TextDecoder.Decode(StringUtil2.FindHeader(headers, "content-disposition")));
						ediFileName = fileName;
					}
				}
			}
			catch (EdiException ex7)
			{
				// Errors are logged and kept rather than thrown at once, so the finally block can
				// report, close and summarize first.
				LogError(EdiException.FormatMessage(ex7));
				error = ex7;
			}
			finally
			{
				// Runs for success and failure alike: the InSitu report (or a debug note), closing
				// streams this method owns, and the log summary. A failure to close becomes a 304
				// error only when processing had already failed.
				if (inSituFile != null)
				{
					WriteInSituReport(error);
				}
				else
				{
					debugInfo += "[AS2Receiver] Finished with ParseRequest. ";
				}
				if (ownsStream || requestStream is CapturingStream)
				{
					try
					{
						requestStream.Close();
					}
					catch (Exception)
					{
						if (error != null)
						{
							throw new EdiException(304, "Logging file failed to close.");
						}
					}
				}
				WriteLogSummary();
			}
			if (error != null)
			{
				throw error;
			}
			// Policy checks and attachment storage are skipped when an InSitu id is set. The
			// duplicate marker is written only after everything succeeded, so failed messages can
			// be resent.
			if (!isCertificateExchange)
			{
				if (inSituMyId.Equals(""))
				{
					ValidateAndStoreAttachments();
				}
				if (detectDuplicates)
				{
					CheckDuplicate(true);
				}
			}
		}

		/// <summary>
		/// Duplicate detection through marker files named by the encoded message id, kept in the
		/// log directory or in DetectDuplicatesFolder. Returns 1 when a marker exists (its stored
		/// MIC is loaded into receivedFileHash), 0 when record is true and a new marker was
		/// created, and 2 otherwise, including any I/O failure, in which case the marker is
		/// deleted.
		/// </summary>
		private int CheckDuplicate(bool record)
		{
			try
			{
				string folder = GetLogDirectory().Trim();
				if (!StringUtil2.IsNullOrEmpty(detectDuplicatesFolder))
				{
					folder = detectDuplicatesFolder;
				}
				if (folder.EndsWith("\\", StringComparison.Ordinal) || folder.EndsWith("/", StringComparison.Ordinal))
				{
					folder = StringUtil2.SubstringRange(folder, 0, folder.Length - 1);
				}
				TextBuffer2 path = new TextBuffer2();
				// One trailing separator was removed above, so exactly one is added back. Example:
				// "logs/" gives "logs/{encoded-id}" when quoting is on.
				path.Append(folder + TempFile.DirectorySeparator());
				if (TryGetMessageField(path, "MessageId"))
				{
					TempFile markerFile = new TempFile(path.GetText());
					if (markerFile.Exists())
					{
						FileReadStream2 reader = null;
						try
						{
							reader = new FileReadStream2(markerFile);
							byte[] buffer = new byte[256];
							ByteBuilder content = new ByteBuilder();
							for (int count = reader.Read(buffer, 0, buffer.Length); count > 0; count = reader.Read(buffer, 0, buffer.Length))
							{
								content.Append(buffer, 0, count);
							}
							receivedFileHash = content.ToArray();
							reader.Close();
							reader = null;
						}
						catch (Exception)
						{
							if (reader != null)
							{
								reader.Close();
							}
							markerFile.Delete();
							return 2;
						}
						return 1;
					}
					// CreateNewFile returning false means another request created the marker
					// first; that case falls through to 2. An empty MIC leaves an empty marker
					// that still counts as seen.
					if (record && markerFile.CreateNewFile())
					{
						FileByteStream writer = null;
						try
						{
							if (receivedFileHash != null && receivedFileHash.Length != 0)
							{
								writer = new FileByteStream(markerFile);
								writer.Write(receivedFileHash);
								writer.Flush();
								writer.Close();
								writer = null;
							}
						}
						catch (Exception)
						{
							if (writer != null)
							{
								writer.Close();
							}
							markerFile.Delete();
							return 2;
						}
						return 0;
					}
				}
			}
			catch (Exception)
			{
			}
			return 2;
		}

		/// <summary>
		/// Pads the header text until it ends with a blank line, then wraps requestStream so every
		/// byte read from it is also logged to ".req". The headers go to a separate ".headers" file
		/// or are written ahead of the body in the same log. closeSource decides whether closing
		/// the wrapper closes the inner stream.
		/// </summary>
		private void StartRequestLogging(bool closeSource)
		{
			string headers = GetRequestHeaders();
			while (!headers.EndsWith("\r\n\r\n", StringComparison.Ordinal))
			{
				headers += "\r\n";
			}
			if (logHeadersToSeparateFile)
			{
				logWriter.WriteText(".headers", headers);
			}
			requestStream = new CapturingStream(requestStream, logWriter, ".req", logHeadersToSeparateFile ? null : headers, closeSource);
		}

		/// <summary>
		/// Drops the disposition type before the first ';' and looks up the filename parameter.
		/// Example: "attachment; filename=po.edi" gives "po.edi".
		/// </summary>
		private string GetFileNameParameter(string disposition)
		{
			int separator = disposition.IndexOf(";", StringComparison.Ordinal);
			if (separator > 0)
			{
				disposition = StringUtil2.SubstringFrom(disposition, separator + 1);
			}
			return OptionPair.FindValue(OptionPair.ParseParameters(disposition), "filename");
		}

		/// <summary>
		/// Reads an unsecured body to its end through a hashing stream into the MIME payload
		/// writer, optionally teeing it to a payload log. The Base64 digest becomes
		/// receivedFileHash, defaulting to sha1 when no MIC algorithm applies.
		/// </summary>
		private void ReadPlainPayload()
		{
			try
			{
				DataStream payloadLog = null;
				if (SetDomain(payloadLogOption))
				{
					payloadLog = new PayloadLogStream(null, logWriter, ".dat");
				}
				MimePayloadWriter payloadWriter = new MimePayloadWriter((decodeTempDirectory.Length > 0) ? decodeTempDirectory : incomingDirectory, GetRequestHeaders(), false, payloadLog, ediData.GetEncodedContent(), this);
				HashingStream hasher = null;
				string algorithm = GetMicAlgorithm();
				if (StringUtil2.IsNullOrEmpty(algorithm))
				{
					algorithm = "sha1";
				}
				try
				{
					hasher = new HashingStream(algorithm, payloadWriter);
					int count = 0;
					byte[] buffer = new byte[4096];
					while ((count = requestStream.Read(buffer)) > 0)
					{
						hasher.Write(buffer, 0, count);
					}
					hasher.Close();
				}
				catch (Exception ex)
				{
					string message = "Cannot calculate MIC: " + EdiException.FormatMessage(ex);
					throw new EdiException(ex, 751, message);
				}
				receivedFileHash = StringUtil2.EncodeBase64(hasher.GetHash(), false);
				fileName = payloadWriter.GetOutputFile();
				ediFileName = fileName;
				ediData.SetData(payloadWriter.GetData());
				ediData.SetContentType(payloadWriter.GetContentType());
				ediData.SetFileName(payloadWriter.GetFileName());
				ediData.SetContentDescription(ediFileName);
				ediData.SetRawContentId(fileName);
			}
			catch (Exception inner)
			{
				// A file-write failure (304) sets bit 2048. Any other failure sets bit 128, but
				// only when no earlier bit is set, so a more specific cause is kept.
				if (inner is EdiException && (inner as EdiException).GetCode() == 304)
				{
					processingStatus |= 2048;
				}
				else if (processingStatus == 0)
				{
					processingStatus |= 128;
				}
				throw new EdiException(inner, EdiException.FormatMessage(inner));
			}
		}

		/// <summary>
		/// Reads a certificate-exchange body into memory: no directory and no caller stream are
		/// given to the writer, and the MIC is always SHA1.
		/// </summary>
		private byte[] ReadCertificateExchangePayload(DataStream source)
		{
			DataStream payloadLog = null;
			if (SetDomain(payloadLogOption))
			{
				payloadLog = new PayloadLogStream(null, logWriter, ".dat");
			}
			MimePayloadWriter payloadWriter = new MimePayloadWriter("", GetRequestHeaders(), false, payloadLog, null, this);
			HashingStream hasher = null;
			try
			{
				hasher = new HashingStream("SHA1", payloadWriter);
				int count = 0;
				byte[] buffer = new byte[4096];
				while ((count = source.Read(buffer)) > 0)
				{
					hasher.Write(buffer, 0, count);
				}
				hasher.Close();
			}
			catch (Exception inner)
			{
				string message = "Cannot calculate MIC: " + EdiException.FormatMessage(inner);
				throw new EdiException(inner, 751, message);
			}
			receivedFileHash = StringUtil2.EncodeBase64(hasher.GetHash(), false);
			return payloadWriter.GetData();
		}

		/// <summary>
		/// Parses a certificate-exchange message. The first XML part decides whether it is a
		/// request (1) or a response (2). Each certs-only pkcs7-mime part is handed to
		/// certExchange, with a local file when cemCertDir is set, and the matching request or
		/// response event is raised.
		/// </summary>
		private void ProcessCertificateExchange(byte[] data, string headers)
		{
			mimeParser.ClearAllParts();
			mimeParser.SetContentDescription(headers);
			mimeParser.SetBodyBytes(data);
			mimeParser.ProcessBytesSource();
			ObjectList3 parts = mimeParser.GetParts();
			int messageKind = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				MimeBodyPart part = (MimeBodyPart)parts[i];
				if (part.GetContentType().IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0)
				{
					messageKind = certExchange.ParseMessage(StringUtil2.BytesToString(part.GetData()));
					break;
				}
			}
			for (int i = 0; i < parts.Count; i++)
			{
				MimeBodyPart certPart = (MimeBodyPart)parts[i];
				if (!(certPart.GetContentType().IndexOf("application/pkcs7-mime", StringComparison.Ordinal) >= 0) || certPart.GetTypeParams().IndexOf("certs-only", StringComparison.Ordinal) < 0)
				{
					continue;
				}
				string certPath = "";
				if (cemCertDir.Length > 0)
				{
					// File names use the request id and the part's content id, sanitized and cut
					// at the first dot. Example: "R-1_<cid@x>" becomes "R-1_cid" plus ".cer".
					string certFileName = SanitizeName(certExchange.GetRequestId() + "_" + certPart.GetContentId(), true) + ".cer";
					certPath = Path.Combine(cemCertDir, certFileName);
					try
					{
						TempFile certFile = new TempFile(certPath);
						try
						{
							certPath = certFile.GetFullPath();
						}
						catch (Exception)
						{
						}
						// An existing file is reported with code 306 and not used unless
						// overwriting is enabled. Any failure here blanks certPath, but the
						// certificate content is still recorded.
						if (certFile.Exists())
						{
							if (!overwriteCemCerts)
							{
								ReportEvent(306, "Failed to create local certificate file \"" + certPath + "\": It already exists.");
								certPath = "";
							}
						}
						else if (!certFile.CreateNewFile())
						{
							ReportEvent(306, "Failed to create local certificate file \"" + certPath + "\".");
							certPath = "";
						}
					}
					catch (IOException ex)
					{
						ReportEvent(306, "Failed to create local certificate file \"" + certPath + "\": " + EdiException.FormatMessage(ex));
						certPath = "";
					}
				}
				try
				{
					certExchange.SetCertificateContent(certPart.GetContentId(), certPart.GetData(), certPath);
				}
				catch (EdiException ex2)
				{
					// If storing the certificate fails, the file created for it is deleted before
					// the error is rethrown.
					if (certPath.Length > 0)
					{
						try
						{
							new TempFile(certPath).Delete();
						}
						catch (Exception)
						{
						}
					}
					throw ex2;
				}
			}
			switch (messageKind)
			{
			case 1:
				requestType = 1;
				FireCemRequest(certExchange.GetRequestId(), as2From);
				break;
			case 2:
				requestType = 2;
				FireCemResponse(certExchange.GetRequestId(), as2From);
				break;
			}
		}

		/// <summary>
		/// Writes a caller-defined MDN field when one with this exact name exists and marks it
		/// used, so BuildMdnReport does not write it again. Returns whether it was found.
		/// </summary>
		private bool AppendCustomMdnField(string name, TextBuffer2 buffer, bool[] used)
		{
			int index = customMdnFieldNames.IndexOf(name);
			if (index != -1)
			{
				buffer.Append(name + ": " + (string)customMdnFieldValues[index] + "\r\n");
				used[index] = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps only letters, digits, '_' and '-'; with stopAtDot the result ends at the first
		/// '.'. Example: "a.b-c" gives "a" with stopAtDot and "ab-c" without.
		/// </summary>
		private static string SanitizeName(string value, bool stopAtDot)
		{
			string result = "";
			for (int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				if (ch == '.' && stopAtDot)
				{
					break;
				}
				if (ch == '_' || ch == '-' || char.IsLetterOrDigit(ch))
				{
					result += ch;
				}
			}
			return result;
		}

		/// <summary>
		/// Chooses the MIC algorithm name. mdnMicAlgorithm 2, 3 and 5 to 8 force a name and 4
		/// forces none, ahead of the partner's request. Otherwise a recognized request wins, and
		/// only then do 1 ("sha1") and 9 ("sha256") apply. Example: with 1 and a request for
		/// sha-256, the requested algorithm is used.
		/// </summary>
		private string GetMicAlgorithm()
		{
			string requested = null;
			if (!micAlgorithmRequested.Equals(""))
			{
				requested = As2Sender.DetectMicAlgorithm(micAlgorithmRequested, (string)null);
			}
			if (mdnMicAlgorithm == 3)
			{
				return "md5";
			}
			if (mdnMicAlgorithm == 2)
			{
				return "sha1";
			}
			if (mdnMicAlgorithm == 5)
			{
				return "sha-256";
			}
			if (mdnMicAlgorithm == 6)
			{
				return "sha-384";
			}
			if (mdnMicAlgorithm == 7)
			{
				return "sha-512";
			}
			if (mdnMicAlgorithm == 8)
			{
				return "sha-224";
			}
			if (mdnMicAlgorithm == 4)
			{
				return "";
			}
			if (requested != null)
			{
				return requested;
			}
			if (mdnMicAlgorithm == 1)
			{
				return "sha1";
			}
			if (mdnMicAlgorithm == 9)
			{
				return "sha256";
			}
			return "";
		}

		/// <summary>
		/// receiptSigningProtocol 1 or 2 overrides the partner; otherwise a pkcs7-signature request
		/// produces a signed receipt.
		/// </summary>
		private string GetReceiptSignatureProtocol()
		{
			int requested = 0;
			if (signatureProtocolRequested.ToLower(CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", StringComparison.Ordinal) != -1)
			{
				requested = 1;
			}
			if (receiptSigningProtocol == 1)
			{
				return "pkcs7-signature";
			}
			if (receiptSigningProtocol == 2)
			{
				return "";
			}
			if (requested == 1)
			{
				return "pkcs7-signature";
			}
			return "";
		}

		/// <summary>
		/// Human-readable MDN text built from the status left after errorReportingFlags is removed.
		/// Example: status 0x81 with reporting flags 0x80 leaves 0x01, so only "could not be
		/// decrypted" is listed. Filename bits have no sentence of their own and produce just the
		/// header line.
		/// </summary>
		private string BuildMdnText()
		{
			long status = processingStatus & ~errorReportingFlags;
			if (status == 0)
			{
				string text = "The incoming message from " + GetSenderName() + " to " + GetRecipientName() + " with Id " + originalMessageId + " was received successfully. This is not a guarantee that the message has been processed by the receiving translator.\r\n";
				if (!mdnWarning.Equals(""))
				{
					text = text + "\r\nA warning has occurred: " + mdnWarning;
				}
				return text;
			}
			// Nothing was processed (ProcessRequest never read the headers), so neither success
			// nor failure is reported.
			if (status == 32768)
			{
				return "No EDI data has been processed.";
			}
			string errorText = "The incoming message from " + as2From + " to " + as2To + " with Id " + originalMessageId + " was NOT processed successfully. The following error(s) have occurred:\r\n";
			if ((status & 0x10) != 0)
			{
				errorText += "\r\nAn unsupported signature protocol was requested.";
			}
			if ((status & 0x20) != 0)
			{
				errorText += "\r\nUnsupported MIC algorithms were requested.";
			}
			if ((status & 1) != 0)
			{
				errorText += "\r\nThe message could not be decrypted.";
			}
			if ((status & 8) != 0)
			{
				errorText += "\r\nThe sender could not be authenticated.";
			}
			if ((status & 4) != 0)
			{
				errorText += "\r\nThe message integrity check failed.";
			}
			if ((status & 2) != 0)
			{
				errorText += "\r\nThe message could not be decompressed.";
			}
			if ((status & 0x800) != 0)
			{
				errorText += "\r\nUnable to write incoming file.";
			}
			if ((status & 0x80) != 0)
			{
				errorText += "\r\nUnexpected processing error.";
			}
			return errorText + "\r\n";
		}

		/// <summary>
		/// Builds the Disposition field: action-mode prefix, then one result chosen by fixed
		/// priority. Example: status 0x14 reports "unsupported format" because bit 16 is tested
		/// before bit 4. A status of 32768 matches no bit and reports unexpected-processing-error.
		/// </summary>
		private string BuildDisposition()
		{
			string disposition = "";
			if (mdnSendingMode == 0)
			{
				disposition += "automatic-action/MDN-sent-automatically; ";
			}
			else if (mdnSendingMode == 1)
			{
				disposition += "manual-action/MDN-sent-automatically; ";
			}
			else if (mdnSendingMode == 2)
			{
				disposition += "manual-action/MDN-sent-manually; ";
			}
			long status = processingStatus & ~errorReportingFlags;
			if (status == 0L && StringUtil2.IsNullOrEmpty(mdnWarning))
			{
				return disposition + "processed";
			}
			if (status == 0)
			{
				return disposition + "processed/Warning: " + mdnWarning;
			}
			if ((status & 0x10) != 0)
			{
				return disposition + "failed/Failure: unsupported format";
			}
			if ((status & 0x20) != 0)
			{
				return disposition + "failed/Failure: unsupported MIC-algorithms";
			}
			if ((status & 1) != 0)
			{
				return disposition + "processed/Error: decryption-failed";
			}
			if ((status & 8) != 0)
			{
				return disposition + "processed/Error: authentication-failed";
			}
			if ((status & 4) != 0)
			{
				return disposition + "processed/Error: integrity-check-failed";
			}
			if ((status & 2) != 0)
			{
				return disposition + "processed/Error: decompression-failed";
			}
			if ((status & 0x40) != 0)
			{
				return disposition + "processed/Error: insufficient-message-security";
			}
			if ((status & 0x80) != 0)
			{
				return disposition + "processed/Error: unexpected-processing-error";
			}
			if ((status & 0x100) != 0)
			{
				return disposition + "failed/Failure: Duplicate-filename-encountered, payload rejected";
			}
			if ((status & 0x200) != 0)
			{
				return disposition + "failed/Failure: Illegal filename, payload rejected";
			}
			if ((status & 0x400) != 0)
			{
				return disposition + "failed/Failure: Filename for payload not provided, payload rejected";
			}
			if ((status & 0x800) != 0)
			{
				return disposition + "failed/Failure: Unable to write incoming file";
			}
			return disposition + "processed/Error: unexpected-processing-error";
		}

		/// <summary>
		/// The header is left out when no MIC algorithm applies or no MIC was computed; the value
		/// already ends with CRLF.
		/// </summary>
		private string BuildReceivedContentMicHeader()
		{
			if (GetMicAlgorithm().Equals(""))
			{
				return "";
			}
			string mic = BuildReceivedContentMic();
			if (!StringUtil2.IsNullOrEmpty(mic))
			{
				return "Received-Content-MIC: " + mic;
			}
			return "";
		}

		protected internal virtual string GetSenderName()
		{
			return as2From;
		}

		protected internal virtual string GetRecipientName()
		{
			return as2To;
		}

		/// <summary>
		/// Builds the message/disposition-notification body. Each standard field can be overridden
		/// by a caller-defined field of the same name. Custom fields not used for a standard field
		/// are appended at the end in insertion order.
		/// </summary>
		private string BuildMdnReport()
		{
			TextBuffer2 report = new TextBuffer2();
			bool[] used = new bool[customMdnFieldNames.Count];
			for (int i = 0; i < used.Length; i++)
			{
				used[i] = false;
			}
			if (!AppendCustomMdnField("Reporting-UA", report, used) && mdnReportingUa != null && !mdnReportingUa.Equals(""))
			{
				report.Append("Reporting-UA: " + mdnReportingUa + "\r\n");
			}
			AppendCustomMdnField("Reporting-UA", report, used);
			AppendCustomMdnField("MDN-Gateway", report, used);
			if (!AppendCustomMdnField("Original-Recipient", report, used))
			{
				report.Append("Original-Recipient: rfc822;" + As2Sender.QuoteHeaderValue(GetRecipientName()) + "\r\n");
			}
			if (!AppendCustomMdnField("Final-Recipient", report, used))
			{
				report.Append("Final-Recipient: rfc822;" + As2Sender.QuoteHeaderValue(GetRecipientName()) + "\r\n");
			}
			if (!AppendCustomMdnField("Original-Message-ID", report, used))
			{
				report.Append("Original-Message-ID: " + originalMessageId + "\r\n");
			}
			if (!AppendCustomMdnField("Disposition", report, used))
			{
				report.Append("Disposition: " + (StringUtil2.IsNullOrEmpty(mdnDisposition) ? BuildDisposition() : mdnDisposition) + "\r\n");
			}
			if (!AppendCustomMdnField("Received-Content-MIC", report, used))
			{
				report.Append(BuildReceivedContentMicHeader());
			}
			for (int i = 0; i < used.Length; i++)
			{
				if (!used[i])
				{
					report.Append(customMdnFieldNames[i] + ": " + customMdnFieldValues[i] + "\r\n");
				}
			}
			return report.GetText();
		}

		/// <summary>
		/// AS2-From and AS2-To are swapped relative to the request, because the receipt goes back
		/// to the sender. Each call re-runs SetMessageId, so an unset id is generated from "@" plus
		/// the sender id.
		/// </summary>
		private string BuildResponseHeaders()
		{
			string headers = "";
			if (headerAs2From != null && headerAs2From.Length > 0)
			{
				headers = headers + headerAs2From + ": " + As2Sender.QuoteHeaderValue(as2To) + "\r\n";
				headers = headers + headerAs2To + ": " + As2Sender.QuoteHeaderValue(as2From) + "\r\n";
				headers = headers + headerAs2Version + ": " + as2Version + "\r\n";
				headers = headers + headerEdiintFeatures + ": " + ediintFeaturesValue + "\r\n";
				headers = headers + "Subject: " + smtpSubject + "\r\n";
				headers += "Content-Description: MIME Message\r\n";
				if (mdnMessageId == null)
				{
					SetMessageId("@" + as2From);
				}
				else
				{
					SetMessageId(mdnMessageId);
				}
				headers = headers + "Message-ID: " + FormatMessageId() + "\r\n";
			}
			return headers;
		}

		/// <summary>
		/// Builds the receipt and stores it in receipt. A report starting with "@" is used verbatim
		/// without the '@'; any other report text is appended to the generated report. An empty
		/// text is replaced by BuildMdnText. Caller headers are appended after the generated ones.
		/// </summary>
		public virtual void BuildMdnMessage(string headers, string report, string text)
		{
			if (report != null && report.StartsWith("@", StringComparison.Ordinal))
			{
				report = StringUtil2.SubstringFrom(report, 1);
			}
			else
			{
				string mdnReport = BuildMdnReport();
				if (report != null && report.Length > 0)
				{
					mdnReport += report;
				}
				report = mdnReport;
			}
			if (text == null || text.Length == 0)
			{
				text = BuildMdnText();
			}
			if (headers == null)
			{
				headers = "";
			}
			// The MDN is a multipart/report with a text/plain explanation followed by the
			// machine-readable disposition part.
			MultipartMessage message = new MultipartMessage(null, syncRoot);
			message.SetFoldHeaders(true);
			message.GetParts().Add(new MimeEntity("Content-Type: text/plain", StringUtil2.ToUtf8Bytes(text)));
			message.GetParts().Add(new MimeEntity("Content-Type: message/disposition-notification", StringUtil2.ToUtf8Bytes(report)));
			message.AddHeaderLine("MDNBoundary");
			message.WriteBytesPart();
			string contentTypeHeader = "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"" + message.GetBoundary() + "\"\r\n";
			string signatureProtocol = GetReceiptSignatureProtocol();
			byte[] body = EmptyBytes.Empty;
			// Signing needs pkcs7-signature to be chosen and a certificate to be present.
			// signingCertificate and signingCertificateChain take precedence over the general
			// ones, and signWithSecondary uses secondaryCertificate alone. The hash is the MIC
			// algorithm in upper case.
			if (StringUtil2.EqualsIgnoreCase(signatureProtocol, "pkcs7-signature") && (certificate != null || signingCertificate != null))
			{
				CmsMessage signer = new CmsMessage(null, syncRoot);
				if (useCryptoApi)
				{
					signer.Config("UseCryptoAPI=true");
				}
				signer.SetUsePss(usePss);
				if (!signWithSecondary)
				{
					if (signingCertificate == null)
					{
						signer.SetCertificate(certificate);
					}
					else
					{
						signer.SetCertificate(signingCertificate);
					}
					if (signingCertificateChain == null)
					{
						signer.SetCertificateChain(certificateChain);
					}
					else
					{
						signer.SetCertificateChain(signingCertificateChain);
					}
				}
				else
				{
					signer.SetCertificate(secondaryCertificate);
				}
				signer.SetInputData(message.GetBodyBytes());
				signer.SetInputHeaders(contentTypeHeader);
				signer.SetHashAlgorithm(GetMicAlgorithm().ToUpper(CultureInfo.InvariantCulture));
				signer.SetWrapDigestInfo(wrapDigestInfo);
				signer.Sign();
				contentTypeHeader = signer.GetOutputHeaders();
				body = signer.GetOutputData();
			}
			else
			{
				body = message.GetBodyBytes();
			}
			// Order is generated AS2 headers, then Content-Type (replaced by the signer's output
			// headers when signed), then caller headers.
			headers = BuildResponseHeaders() + contentTypeHeader + headers;
			string mic = "";
			if (receivedFileHash != null && receivedFileHash.Length != 0)
			{
				mic = StringUtil2.BytesToAscii(receivedFileHash);
			}
			receipt = new GisbReceipt(As2Sender.UnfoldHeaderValue(headers), body, report, text, mic);
			// The unsigned receipt has already been stored when this error is thrown, so a
			// response can still be sent.
			if (StringUtil2.EqualsIgnoreCase(GetReceiptSignatureProtocol(), "pkcs7-signature") && certificate == null && signingCertificate == null)
			{
				string message2 = "The control has been configured to create a signed receipt, but a cert was not specified, or was not found.";
				throw new EdiException(741, message2);
			}
		}

		/// <summary>
		/// Processing errors are reported through FireError and do not prevent the MDN. MDN build
		/// failures that are not EdiExceptions are wrapped as 801. SendResponse is reached after
		/// either kind of reported error.
		/// </summary>
		public virtual void ProcessAndRespond()
		{
			try
			{
				ProcessRequest();
			}
			catch (EdiException ex)
			{
				FireError(ex);
			}
			try
			{
				BuildMdnMessage("", "", "");
			}
			catch (Exception ex2)
			{
				if (ex2 is EdiException)
				{
					FireError(ex2);
				}
				else
				{
					FireError(new EdiException(801, EdiException.FormatMessage(ex2)));
				}
			}
			SendResponse();
		}

		/// <summary>
		/// Creates the HTTP component used for transport options and async MDN delivery, set to
		/// HTTP/1.1 with a fixed user agent.
		/// </summary>
		private static ComponentBase CreateHttpComponent(AS2Receiver receiver, object context)
		{
			ComponentBase component = new ComponentBase(receiver, context);
			component.SetHttpVersion("1.1");
			component.SetUserAgent("IPWorks EDI AS2Receiver Component - www.edi-vendor.example");
			return component;
		}

		protected internal virtual InSituRequest GetInSituFile()
		{
			return FindInSituFile(as2From, as2To);
		}

		internal InSituRequest FindInSituFile(string from, string to)
		{
			return LocateInSituFile(from, to, true, inSituDirectory, ref debugInfo);
		}

		/// <summary>
		/// Scans the runner's inbox for *.xml test cases whose parties match this message and
		/// returns the newest. The match is substring-based; when receiving, the file's partner id
		/// is the sender. The chosen file is copied to the archive directory and deleted from the
		/// inbox. Files that fail to parse are logged and skipped, and no match returns null with
		/// nothing moved.
		/// </summary>
		internal static InSituRequest LocateInSituFile(string from, string to, bool receiving, InSituTestRunner runner, ref string log)
		{
			log += "[AS2Receiver, InSitu] Looking for InSitu File from " + from + ".\r\n";
			DirectoryInfo directoryInfo = new DirectoryInfo(runner.GetInboxDirectory());
			FileInfo[] files = directoryInfo.GetFiles("*.xml");
			long newestTicks = 0L;
			int newestIndex = -1;
			InSituRequest result = null;
			for (int i = 0; i < files.Length; i++)
			{
				FileInfo fileInfo = files[i];
				try
				{
					log = log + "[AS2Receiver, InSitu] Examining file in directory : " + fileInfo.FullName + "\r\n";
					InSituRequest candidate = runner.ParseTestCase(fileInfo.FullName);
					string fileFrom = (receiving ? candidate.PartnerId : candidate.LocalId);
					string fileTo = (receiving ? candidate.LocalId : candidate.PartnerId);
					log = log + "[AS2Receiver, InSitu] Looking for " + from + "; this file from " + fileFrom + " to " + fileTo + ".\r\n";
					// Containment, not equality. Example: a message from "PartnerX01" matches a
					// file whose PartnerId is "PartnerX".
					if (from.IndexOf(fileFrom, StringComparison.Ordinal) > -1 && to.IndexOf(fileTo, StringComparison.Ordinal) > -1)
					{
						DateTime lastWriteTime = fileInfo.LastWriteTime;
						log = log + "[AS2Receiver, InSitu] Timestamp is " + lastWriteTime.ToString("r", DateTimeFormatInfo.InvariantInfo) + ".\r\n";
						lastWriteTime = fileInfo.LastWriteTime;
						long ticks = lastWriteTime.Ticks;
						// Strictly newer timestamps replace the current pick, so among equal
						// timestamps the first file scanned wins.
						if (ticks > newestTicks)
						{
							newestTicks = ticks;
							newestIndex = i;
							result = candidate;
						}
					}
				}
				catch (Exception ex)
				{
					log = log + "[AS2Receiver, InSitu] An InSitu error has occured. " + ex.Message + "\r\n\r\nDebug info: \r\n" + runner.DebugLog;
				}
			}
			if (newestIndex == -1)
			{
				return null;
			}
			FileInfo selectedFile = files[newestIndex];
			log = log + "[AS2Receiver, InSitu] Returning the file " + selectedFile.FullName + ".\r\n";
			// The archive path is built by concatenation, so the archive directory setting must
			// end with a separator. Overwrite replaces an earlier archived copy of the same name.
			File.Copy(selectedFile.FullName, runner.GetArchiveDirectory() + selectedFile.Name, overwrite: true);
			File.Delete(selectedFile.FullName);
			return result;
		}

		private void WriteTextFile(string path, string content)
		{
			WriteBinaryFile(path, StringUtil2.ToUtf8Bytes(content));
		}

		/// <summary>
		/// Creates or truncates the file and writes the whole array; nothing is written to the file
		/// when the array is empty.
		/// </summary>
		private void WriteBinaryFile(string path, byte[] content)
		{
			FileStream fileStream = new FileStream(path, FileMode.Create);
			fileStream.Write(content, 0, content.Length);
			fileStream.Close();
		}

		/// <summary>
		/// A missing instruction never reports. An OnErrorOnly instruction reports only when
		/// processing failed; any other mode reports every time.
		/// </summary>
		private bool ShouldReport(ReportInstruction instruction, bool succeeded)
		{
			if (instruction == null)
			{
				return false;
			}
			if (succeeded && instruction.Mode == InstructionBase.OnErrorOnly)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the request headers and a CRLF to "&lt;name&gt;.uld" in the status directory,
		/// then tees the body into the same file as it is read. closeSource passes on whether the
		/// inner stream should close with the wrapper.
		/// </summary>
		private void StartInSituCapture(bool closeSource)
		{
			string statusDirectory = inSituDirectory.GetAs2Recipient();
			ReceiveInstructions instructions = inSituFile.Instructions;
			FileStream fileStream = new FileStream(statusDirectory + instructions.HeaderUpload.Name + ".uld", FileMode.Create);
			byte[] headerBytes = StringUtil2.ToUtf8Bytes(GetRequestHeaders());
			fileStream.Write(headerBytes, 0, headerBytes.Length);
			fileStream.Write(EmptyBytes.CrLf, 0, 2);
			requestStream = new DuplicatingStream(requestStream, fileStream, closeSource);
		}

		/// <summary>
		/// Writes the InSitu result files for this request. They are a status marker, the EDI
		/// payload and attachments as .uld files, pass/fail (_P/_N) reports for decryption,
		/// signature and decompression, and filename comparisons. Failed reports carry the error
		/// description.
		/// </summary>
		private void WriteInSituReport(EdiException error)
		{
			string message = "";
			if (error != null)
			{
				message = (inSituErrorMessage = error.GetDescription());
			}
			debugInfo = debugInfo + "[AS2Receiver, InSitu] After-parse report. Message: " + message + "\r\n";
			ReceiveInstructions instructions = inSituFile.Instructions;
			if (instructions == null)
			{
				return;
			}
			string reportDirectory = inSituDirectory.GetAs2Recipient();
			if (ShouldReport(instructions.StatusReport, true))
			{
				string statusPath = reportDirectory + instructions.StatusReport.Name + ".sts";
				WriteTextFile(statusPath, "");
			}
			bool succeeded = error == null;
			// The payload is written to ".wip" first and then renamed to ".uld", so the final file
			// appears only once fully written. Without in-memory data, the file stored under the
			// incoming directory is moved instead.
			if (ShouldReport((UploadInstruction)instructions.Uploads[0], succeeded))
			{
				string uploadPath = reportDirectory + ((UploadInstruction)instructions.Uploads[0]).Name + ".uld";
				string workPath = reportDirectory + ((UploadInstruction)instructions.Uploads[0]).Name + ".wip";
				if (ediData != null)
				{
					byte[] data = ediData.GetData();
					if (data != null && data.Length != 0)
					{
						WriteBinaryFile(workPath, ediData.GetData());
						File.Move(workPath, uploadPath);
					}
					else if (ediData.GetContentId().Length > 0)
					{
						File.Move(Path.Combine(incomingDirectory, ediData.GetContentId()), uploadPath);
					}
				}
			}
			// Attachments are delivered only when their count equals the number of upload
			// instructions after the first; upload i takes parsed part i-1.
			if (instructions.Uploads.Count > 1 && mimeParser.GetParts().GetCount() == instructions.Uploads.Count - 1)
			{
				for (int i = 1; i < instructions.Uploads.Count; i++)
				{
					UploadInstruction upload = (UploadInstruction)instructions.Uploads[i];
					if (!ShouldReport(upload, succeeded))
					{
						continue;
					}
					string attachmentPath = reportDirectory + upload.Name + ".uld";
					File.Move(((MimeBodyPart)mimeParser.GetParts().Get(i - 1)).GetTextContent(), attachmentPath);
				}
			}
			if (ShouldReport(instructions.DecryptionReport, succeeded) && !encryptionType.Equals(""))
			{
				bool passed = (processingStatus & 1) == 0;
				string reportPath = reportDirectory + instructions.DecryptionReport.Name + (passed ? "_P" : "_N") + ".sts";
				WriteTextFile(reportPath, passed ? "" : message);
			}
			if (ShouldReport(instructions.SignatureReport, succeeded) && !signatureType.Equals(""))
			{
				// Signature passes only when both the integrity bit 4 and the authentication bit 8
				// are clear (mask 0xC).
				bool passed = (processingStatus & 0xC) == 0;
				string reportPath = reportDirectory + instructions.SignatureReport.Name + (passed ? "_P" : "_N") + ".sts";
				WriteTextFile(reportPath, passed ? "" : message);
			}
			if (ShouldReport(instructions.DecompressionReport, succeeded) && compressionType != 0)
			{
				bool passed = (processingStatus & 2) == 0;
				string reportPath = reportDirectory + instructions.DecompressionReport.Name + (passed ? "_P" : "_N") + ".sts";
				WriteTextFile(reportPath, passed ? "" : message);
			}
			// Filename report 0 checks the EDI file name and report k checks attachment k-1. Both
			// sides are compared after trimming quotes and spaces.
			for (int k = 0; k < instructions.FileNameReports.Count; k++)
			{
				ReportInstruction fileNameReport = (ReportInstruction)instructions.FileNameReports[k];
				if (!ShouldReport(fileNameReport, succeeded))
				{
					continue;
				}
				string expectedName = (string)inSituFile.ExpectedFileNames[k];
				string receivedName = ((k != 0) ? ((MimeBodyPart)mimeParser.GetParts().Get(k - 1)).GetFileName().Trim('"', ' ') : ediFileName.ToString().Trim('"', ' '));
				bool matches = expectedName.Equals(receivedName);
				string reportPath = reportDirectory + fileNameReport.Name + (matches ? "_P" : "_N") + ".sts";
				WriteTextFile(reportPath, matches ? "" : ("Expected " + expectedName + "; received " + receivedName));
			}
		}

		/// <summary>
		/// Category keywords tested by SetDomain against logOptions.
		/// </summary>
		protected internal static string statusLogOption = "status";

		protected internal static string errorsLogOption = "errors";

		protected internal static string requestLogOption = "request";

		protected internal static string payloadLogOption = "payload";

		protected internal static string mdnLogOption = "mdn";

		/// <summary>
		/// Value sent in the EDIINT-Features header of every MDN response.
		/// </summary>
		private static string ediintFeaturesValue = "CEM, multiple-attachments";
	}
}
