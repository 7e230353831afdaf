/*
 * Reads and checks one incoming ebMS 3 SOAP message: it parses the Messaging header, applies
 * WS-Security through a shared SoapSecurityProcessor, copies each payload part to a stream, file
 * or memory buffer, and builds an ebMS receipt. ReadMessage must run first: it resets the
 * processor, parses the raw message and reads the header, setting ReceiptStatus to 1 or keeping a
 * code 1201 error in PendingException. ParseMessage then checks duplicates, processes the security
 * header, parses the header again if an error was pending, enforces the signature and encryption
 * requirements, sets ReceiptStatus to 2 and calls ProcessPayloadParts, which can create the
 * receipt (ReceiptStatus 3). Header values live in protected fields that the parsers fill,
 * ResetState clears and the getters, setters and ConfigureProperty expose by name. When the log
 * path pattern uses the message id or sender, log files are moved once those values are known.
 */
using System;
using System.Text;
using System.IO;

namespace DataAccess {
#region Internal Interfaces
#pragma warning disable 108
  internal abstract partial class EbmsEdiComponent : ComponentBase, IEbmsSettings, IEbmsEngine {
    #region Fields
    // Protected Internal
    protected internal int ReceiveMode;
    /// <summary>
    /// Profile chosen by SetProfile; only 0 to 3 are accepted, and ResetState sets it back to 0.
    /// </summary>
    protected internal int ProfileId;
    /// <summary>
    /// When true, UpdateMessageId does not move the log files. ParseUserMessage clears it before
    /// each message id update.
    /// </summary>
    protected internal bool MessageIdAssigned;
    /// <summary>
    /// When true, the component closes PayloadStream and sets it to null: on a failed parse in
    /// ReadMessage and in the finally block of ParseMessage.
    /// </summary>
    protected internal bool OwnsPayloadStream;
    /// <summary>
    /// Log writer created in the constructor. Its directory and file name patterns also decide
    /// where duplicate marker files are looked for and where log files are moved.
    /// </summary>
    protected internal LogFileWriter FileStore;
    /// <summary>
    /// Raw input handed to the processor by ReadMessage; cleared by ResetState and, when owned,
    /// after parsing.
    /// </summary>
    protected internal DataStream PayloadStream;
    protected internal bool UseStatusCodeOnly;
    protected internal bool WarnOnReceiptFailure;
    /// <summary>
    /// Progress of the current message: 0 after reset, 1 once the header is read, 2 once parsing is
    /// done, 3 once a receipt exists. ParseMessage returns early at 2 or more and CreateReceipt
    /// returns early at 3 or more.
    /// </summary>
    protected internal int ReceiptStatus;
    /// <summary>
    /// Shared by every read, parse and receipt step; each ReadMessage starts by resetting it.
    /// </summary>
    protected internal SoapSecurityProcessor MessageProcessor;
    /// <summary>
    /// Holds a code 1201 header error from ReadMessage so ParseMessage can parse the header again
    /// after the security header has been processed.
    /// </summary>
    protected internal EdiException PendingException;
    protected internal string MessageId = "";
    /// <summary>
    /// Set to the MessageId read from the UserMessage, right after UpdateMessageId.
    /// </summary>
    protected internal string PreviousMessageId = "";
    protected internal string MessageTimestamp = "";
    protected internal string RefToMessageId = "";
    /// <summary>
    /// The Pull fields come from a PullRequest signal: id and timestamp from its MessageInfo, the
    /// rest from ParsePullRequest.
    /// </summary>
    protected internal string PullMessageId = "";
    protected internal string PullMessageTimestamp = "";
    protected internal string PullRefToMessageId = "";
    protected internal string PullConversationId = "";
    protected internal string PullAgreementRef = "";
    protected internal string PullService = "";
    protected internal string PullServiceType = "";
    protected internal string PullAction = "";
    /// <summary>
    /// Set from a SignalMessage that has neither an Error nor a PullRequest.
    /// </summary>
    protected internal string ReceiptMessageId = "";
    protected internal string ReceiptTimestamp = "";
    /// <summary>
    /// Set from a SignalMessage that holds at least one Error element.
    /// </summary>
    protected internal string ErrorRefMessageId = "";
    protected internal string ErrorTimestamp = "";
    protected internal string StoredMessageId = "";
    protected internal string StoredTimestamp = "";
    /// <summary>
    /// Each pair is a PartyId text (name) and its type attribute (value); the namespace URI slot
    /// holds the Role text.
    /// </summary>
    protected internal NameValueList FromParty = new NameValueList(true);
    protected internal NameValueList ToParty = new NameValueList(false);
    protected internal string AgreementRef = "";
    protected internal string AgreementRefType = "";
    protected internal string AgreementRefPMode = "";
    protected internal string ServiceName = "";
    protected internal string ServiceType = "";
    protected internal string ActionName = "";
    protected internal string ConversationId = "";
    /// <summary>
    /// When non-empty, the mpc attribute of a received UserMessage is compared with it; a
    /// PullRequest overwrites it with its own mpc.
    /// </summary>
    protected internal string ExpectedMpc = "";
    /// <summary>
    /// One NameValuePair per Property: name attribute, element text, and the type attribute kept in
    /// the prefix slot.
    /// </summary>
    protected internal ObjectList3 MessageProperties = new ObjectList3();
    /// <summary>
    /// One MimeAttachment2 per PartInfo. Several of its fields carry other data: ContentDescription
    /// holds the href, Boundary and ContentType the MimeType property, ContentDisposition the
    /// CompressionType property.
    /// </summary>
    protected internal ObjectList3 PayloadParts = new ObjectList3();

    /// <summary>
    /// ErrorDetail entries from received Error signals and from AddProcessingError;
    /// ThrowReceiveErrors turns them into an exception.
    /// </summary>
    protected internal ObjectList3 ErrorList = new ObjectList3();
    /// <summary>
    /// First is the built receipt XML, second the message id it answers. ProcessPayloadParts builds
    /// a receipt only while this is empty.
    /// </summary>
    protected internal TextPair ReceiptBody = new TextPair();
    /// <summary>
    /// First is the XML of a received Receipt signal; second is the RefToMessageId of its
    /// SignalMessage.
    /// </summary>
    protected internal TextPair ReceiptSignalData = new TextPair();

    // Private
    private int processingState;

    /// <summary>
    /// Enables marker files per message id; set by profile 1 or the DetectDuplicates setting, and
    /// needs a log directory.
    /// </summary>
    private bool detectDuplicates;
    /// <summary>
    /// Set by ParseMessage when a marker file for a received id already exists; the duplicate is
    /// logged, not rejected.
    /// </summary>
    private bool duplicateDetected;

    /// <summary>
    /// Short algorithm name kept by SetReferenceDigest, derived from what the processor accepted.
    /// </summary>
    private string referenceDigest = "SHA256";
    private CertificateHandle signingCertificate;
    private CertificateHandle encryptionCertificate;

    /// <summary>
    /// True after ParseUserMessage; gates the payload copy and receipt creation in
    /// ProcessPayloadParts. ClearReceiveState resets it.
    /// </summary>
    private bool hasUserMessage;

    private bool closeStreamAfterProcessing = true;

    /// <summary>
    /// Passed to the processor as its signed section filter on every SetLogOptions and at each
    /// ReadMessage.
    /// </summary>
    private string logOptions = "all";

    /// <summary>
    /// Highest level LogMessage writes: 0 error, 1 info, 2 debug. SetLogLevel rejects anything
    /// else.
    /// </summary>
    private int logLevel = 1;

    private byte[] payloadBuffer = EmptyBytes.Value;

    private string componentName = "";
    private string localId = "";
    /// <summary>
    /// When set, payloads with no stream of their own are written to unique files under this
    /// directory.
    /// </summary>
    private string payloadFilePath = "";
    private bool compressXmlPayloads = true;
    private string encryptionAlgorithm = "AES128GCM";
    private string keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
    private string keyAgreementMethod = "";
    private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
    private string concatKdfDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
    private string rsaHashAlgorithm = "SHA256";
    private string referenceHashAlgorithm = "SHA256";
    private string mgf1HashAlgorithm = "SHA256";
    private string oaepParams = "";
    /// <summary>
    /// Returned by GetHostName and used as the part after "@" in generated message ids.
    /// </summary>
    private string idRight = "nsoftware";

    /// <summary>
    /// Header text kept via HeaderParser2; ReadMessage passes its text form to LoadBoundaryParts.
    /// </summary>
    protected internal ObjectList3 EdiData = new ObjectList3();
    protected internal bool BufferRequest = true;
    protected internal string TempPath = "";

    private string soapPrefix = "soapenv";

    private string ebPrefix = "eb3";
    private bool requireEncryption = false;
    private bool requireSignature = false;

    private string soapAction = "";
    private int receiptCounter;
    private string receiptLayout = "";
    private bool useNonce = true;

    private string filenameProperty = "";
    private bool attachXmlFiles = true;
    /// <summary>
    /// Bit set of the kinds found: 1 PullRequest, 2 UserMessage, 4 Receipt, 8 Error. Bits are only
    /// added while parsing and cleared by ResetState, not by ClearReceiveState.
    /// </summary>
    private int messageFlags;
    /// <summary>
    /// When true, errors of severity 0 (warning) are left out of the exception built by
    /// ThrowReceiveErrors.
    /// </summary>
    private bool allowWarnings = false;

    private bool buildInclusiveNamespaces = true;
    /// <summary>
    /// When true, receipts copy canonicalized XML (exclusive C14N); when false, the raw text range
    /// of the source element.
    /// </summary>
    private bool transformReceipt = true;
    private bool normalizeIssuerSubject = true;
    private bool forceSigningCert = true;
    private int signingTokenFormat = 0;
    private int encryptionTokenFormat = 0;
    private bool quoteFilename = true;
    /// <summary>
    /// Content values from the processor, copied after the security header is processed.
    /// </summary>
    private ObjectList3 wsseHeaderPayloadNodes = new ObjectList3();
    private bool verifySignerCertChain;
    private int timeToLive;
    /// <summary>
    /// Names passed to the processor as the signer chain; the SignerCACert setting replaces the
    /// list, or appends when the value starts with "+".
    /// </summary>
    private ObjectList3 signerCaCerts = new ObjectList3();
    private bool signTimeToLive;
    private bool enableSendingSoap;
    private bool enableTokenReferenceTokenType;

    private bool useTransformedXmlAttachment = true;

    /// <summary>
    /// "Name=value" entries passed one by one to the processor's Config at each ReadMessage.
    /// </summary>
    private ObjectList3 debugSettings = new ObjectList3();
    /// <summary>
    /// When true, WriteLogBytes forwards log data to WriteLog.
    /// </summary>
    private bool writeLogFilesToEvent = false;
    private int contentTransferEncoding = 4;
#pragma warning restore 108

    #endregion
    #region Public Methods
    // Constructor
    public EbmsEdiComponent(string name, object owner, object context) : base(owner, context) {
      {
        // FileStore must exist before the processor gets it as its logger.
        componentName = name;
        FileStore = new LogFileWriter(this);
        MessageProcessor = new SoapSecurityProcessor(this, context);

        MessageProcessor.SetLogger(FileStore);
        SetVersion("1.1");
        SetAbout("IPWorks EDI " + componentName + " Component - www.nsoftware.example");


        // The defaults below are also restored by ResetState.
        ProfileId = 0;
        ebPrefix = "eb3";
        soapPrefix = "soapenv";
        enableSendingSoap = false;
      }
    }

    public int GetContentTransferEncoding() {
      {
        return contentTransferEncoding;
      }
    }

    public void SetContentTransferEncoding(int value) {
      {
        contentTransferEncoding = value;
      }
    }

    public string GetPullRefToMessageId() {
      {
        return PullRefToMessageId;
      }
    }

    public void SetPullRefToMessageId(string value) {
      {
        PullRefToMessageId = value;
      }
    }

    public string GetPullConversationId() {
      {
        return PullConversationId;
      }
    }

    public void SetPullConversationId(string value) {
      {
        PullConversationId = value;
      }
    }

    public string GetPullAgreementRef() {
      {
        return PullAgreementRef;
      }
    }

    public void SetPullAgreementRef(string value) {
      {
        PullAgreementRef = value;
      }
    }

    public string GetPullService() {
      {
        return PullService;
      }
    }

    public void SetPullService(string value) {
      {
        PullService = value;
      }
    }

    public string GetPullServiceType() {
      {
        return PullServiceType;
      }
    }

    public void SetPullServiceType(string value) {
      {
        PullServiceType = value;
      }
    }

    public string GetPullAction() {
      {
        return PullAction;
      }
    }

    public void SetPullAction(string value) {
      {
        PullAction = value;
      }
    }

    public int GetWsseHeaderPayloadNodesCount() {
      {
        return wsseHeaderPayloadNodes.Count;
      }
    }

    /// <summary>
    /// Resize lets callers grow or shrink the list before filling entries by index.
    /// </summary>
    public void SetWsseHeaderPayloadNodesCount(int count) {
      {
        wsseHeaderPayloadNodes.Resize(count);
      }
    }

    /// <summary>
    /// Out-of-range indexes return an empty string instead of throwing.
    /// </summary>
    public string GetWsseHeaderPayloadNode(int index) {
      {
        if (index >= 0 && index < wsseHeaderPayloadNodes.Count) {
          return (string)wsseHeaderPayloadNodes[index];
        }
        else {
          return "";
        }
      }
    }

    /// <summary>
    /// Out-of-range indexes are ignored, so the count must be set first.
    /// </summary>
    public void SetWsseHeaderPayloadNode(int index, string value) {
      {
        if (index >= 0 && index < wsseHeaderPayloadNodes.Count) {
          wsseHeaderPayloadNodes.SetAt(value, index);
        }
      }
    }

    public void SetQuoteFilename(bool value) {
      {
        quoteFilename = value;
      }
    }

    public bool GetQuoteFilename() {
      {
        return quoteFilename;
      }
    }

    public bool GetNormalizeIssuerSubject() {
      {
        return normalizeIssuerSubject;
      }
    }

    public void SetNormalizeIssuerSubject(bool value) {
      {
        normalizeIssuerSubject = value;
      }
    }

    public bool GetTransformReceipt() {
      {
        return transformReceipt;
      }
    }

    public void SetTransformReceipt(bool value) {

      {
        transformReceipt = value;
      }
    }


    public bool GetBuildInclusiveNamespaces() {
      {
        return buildInclusiveNamespaces;
      }
    }

    public void SetBuildInclusiveNamespaces(bool value) {
      {
        buildInclusiveNamespaces = value;
      }
    }

    public int GetSigningTokenFormat() {
      {
        return signingTokenFormat;
      }
    }

    public void SetSigningTokenFormat(int value) {
      {
        signingTokenFormat = value;
      }
    }

    public int GetEncryptionTokenFormat() {
      {
        return encryptionTokenFormat;
      }
    }

    public void SetEncryptionTokenFormat(int value) {
      {
        encryptionTokenFormat = value;
      }
    }

    public string GetLogOptions() {
      {
        return logOptions;
      }
    }

    /// <summary>
    /// The filter is pushed to the processor at once, and again at each ReadMessage.
    /// </summary>
    public void SetLogOptions(string value) {
      {
        logOptions = value;
        if (GetMessageProcessor() != null) {
          MessageProcessor.SetSignedSectionFilter(value);
        }
      }
    }

    /// <summary>
    /// Pattern of the log file name; UpdateMessageId and UpdateLogPathForSender look for tokens in
    /// it.
    /// </summary>
    public string GetFilenameTemplate() {
      {
        return FileStore.GetFileNamePattern();
      }
    }

    public void SetLocalId(string value) {
      {
        localId = value;
      }
    }

    public void SetExpectedMpc(string value) {
      {
        ExpectedMpc = value;
      }
    }

    public void SetProcessingState(int value) {
      {
        processingState = value;
      }
    }

    public void SetEncryptionAlgorithm(string value) {
      {
        encryptionAlgorithm = value;
      }
    }

    public void SetRsaHashAlgorithm(string value) {
      {
        rsaHashAlgorithm = value;
      }
    }

    public string GetRsaHashAlgorithm() {
      {
        return rsaHashAlgorithm;
      }
    }

    public string GetMgf1HashAlgorithm() {
      {
        return mgf1HashAlgorithm;
      }
    }

    public void SetMgf1HashAlgorithm(string value) {
      {
        mgf1HashAlgorithm = value;
      }
    }

    public void SetOaepParams(string value) {

      {
        oaepParams = value;
      }
    }

    public string GetOaepParams() {
      {
        return oaepParams;
      }
    }


    /// <summary>
    /// 2 lets a message that fails to parse pass and skips receipt creation; 1 lets it pass only
    /// when the root content is empty or "200 OK"; any other value fails on a parse error.
    /// </summary>
    public void SetReceiveMode(int value) {
      {
        ReceiveMode = value;
      }
    }

    public NameValueList GetFromParty() {
      {
        return FromParty;
      }
    }

    public NameValueList GetToParty() {
      {
        return ToParty;
      }
    }

    public CertificateHandle GetSigningCertificate() {
      {
        return signingCertificate;
      }
    }

    public void SetConversationId(string value) {
      {
        ConversationId = value;
      }
    }

    /// <summary>
    /// Values outside 0 to 3 throw 1219 and change nothing. Profile 0 only records the id; 1 to 3
    /// overwrite several settings in place, so later individual settings override the profile.
    /// </summary>
    public void SetProfile(int value) {
      {
        if (value != 0 && value != 1 && value != 2 && value != 3) {
          throw new EdiException(1219, "Invalid profile value: " + value);
        }
        ProfileId = value;

        // Profile 1 also turns on duplicate detection, which then needs a log directory.
        if (value == 1) {
          SetProcessingState(1);
          SetAttachXmlFiles(true);
          SetEncryptionAlgorithm("AES128GCM");

          detectDuplicates = true;

          SetReferenceDigest("SHA256");
          SetRsaHashAlgorithm("SHA256");
          SetReferenceHashAlgorithm("SHA256");
          SetMgf1HashAlgorithm("SHA256");
        } else if (value == 2) {
          SetProcessingState(1);
          SetAttachXmlFiles(true);
          SetEncryptionAlgorithm("AES128GCM");

          SetRequireEncryption(true);
          SetRequireSignature(true);

          SetReferenceDigest("SHA256");
          SetRsaHashAlgorithm("SHA256");
          SetReferenceHashAlgorithm("SHA256");
          SetMgf1HashAlgorithm("SHA256");

          SetEncryptionTokenFormat(1);
          SetSigningTokenFormat(1);
        } else if (value == 3) {
          SetProcessingState(1);
          SetAttachXmlFiles(true);
          SetRequireEncryption(true);
          SetEncryptionAlgorithm("AES128GCM");

          SetRequireSignature(true);
          SetReferenceDigest("ECDSA-SHA256");

          SetEncryptionTokenFormat(0);
          SetSigningTokenFormat(3);

          SetForceSigningCert(true);

          SetKeyEncryptionAlgorithm("http://www.w3.org/2001/04/xmlenc#kw-aes128");
          SetKeyAgreementMethod("http://www.w3.org/2009/xmlenc11#ECDH-ES");
          SetKeyDerivationMethod("http://www.w3.org/2009/xmlenc11#ConcatKDF");
          SetKeyDerivationConcatKdfDigestMethod("http://www.w3.org/2001/04/xmlenc#sha256");
        }
      }
    }

    public ObjectList3 GetErrorList() {
      {
        return ErrorList;
      }
    }

    public string GetMessageId() {
      {
        return MessageId;
      }
    }

    public void SetRefToMessageId(string value) {
      {
        RefToMessageId = value;
      }
    }

    public void SetServiceName(string value) {
      {
        ServiceName = value;
      }
    }

    public void SetServiceType(string value) {

      {
        ServiceType = value;
      }
    }

    public void SetActionName(string value) {

      {
        ActionName = value;
      }
    }

    public void SetAgreementRef(string value) {
      {
        AgreementRef = value;
      }
    }

    public string GetAgreementRefPMode() {
      {
        return AgreementRefPMode;
      }
    }

    public void SetAgreementRefPMode(string value) {
      {
        AgreementRefPMode = value;
      }
    }

    public string GetAgreementRefType() {
      {
        return AgreementRefType;
      }
    }

    public void SetAgreementRefType(string value) {
      {
        AgreementRefType = value;
      }
    }

    public void SetReferenceDigest(string value) {
      {
        bool prefixed = !value.StartsWith("http://", StringComparison.Ordinal);
        MessageProcessor.SetSignatureAlgorithm(value);
        string algName = MessageProcessor.GetSignatureAlgorithm();
        if (prefixed) {
          algName = algName.Substring(algName.IndexOf("#", StringComparison.Ordinal) + 1);
          algName = algName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          if (algName.StartsWith("RSA-", StringComparison.Ordinal)) {
            algName = algName.Substring(4);
          }
        }
        referenceDigest = algName;
      }
    }

    public void SetEncryptionCertificate(CertificateHandle value) {
      {
        encryptionCertificate = value;
      }
    }

    public CertificateHandle GetEncryptionCertificate() {
      {
        return encryptionCertificate;
      }
    }

    /// <summary>
    /// Text form of the EdiData header list, as HeaderParser2 renders it.
    /// </summary>
    public string GetEdiData() {
      {
        return HeaderParser2.GetText(EdiData);
      }
    }

    public void SetEdiData(string value) {
      {
        HeaderParser2.SetText(EdiData, value);
      }
    }

    public int GetMessageFlags() {
      {
        return messageFlags;
      }
    }

    public bool GetAttachXmlFiles() {
      {
        return attachXmlFiles;
      }
    }

    public void SetAttachXmlFiles(bool value) {
      {
        attachXmlFiles = value;
      }
    }

    public bool GetAllowWarnings() {
      {
        return allowWarnings;
      }
    }

    public void SetAllowWarnings(bool value) {
      {
        allowWarnings = value;
      }
    }

    public bool GetForceSigningCert() {
      {
        return forceSigningCert;
      }
    }

    public void SetForceSigningCert(bool value) {
      {
        forceSigningCert = value;
      }
    }
    public string GetReferenceHashAlgorithm() {
      {
        return referenceHashAlgorithm;
      }
    }

    public void SetReferenceHashAlgorithm(string value) {
      {
        referenceHashAlgorithm = value;
      }
    }

    public string GetKeyEncryptionAlgorithm() {
      {
        return keyEncryptionAlgorithm;
      }
    }

    /// <summary>
    /// Short names are matched case-insensitively and expanded to full algorithm identifiers; any
    /// other value, including a full identifier, is stored unchanged. Unlike key agreement, nothing
    /// is pushed to the processor here.
    /// </summary>
    public void SetKeyEncryptionAlgorithm(string value) {
      {
        if (StringUtil2.EqualsIgnoreCase(value, "RSA-v1.5")) {
          value = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "RSA-OAEP")) {
          value = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "RSA-OAEP-XMLENC11")) {
          value = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "kw-aes128")) {
          value = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "kw-aes256")) {
          value = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "kw-aes192")) {
          value = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
        }
        keyEncryptionAlgorithm = value;
      }
    }

    public string GetKeyAgreementMethod() {
      {
        return keyAgreementMethod;
      }
    }

    /// <summary>
    /// After mapping short names, the value stored is whatever the processor reports back, not
    /// necessarily the input.
    /// </summary>
    public void SetKeyAgreementMethod(string value) {
      {
        if (StringUtil2.EqualsIgnoreCase(value, "ECDH-ES")) {
          value = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "DH")) {
          value = "http://www.w3.org/2001/04/xmlenc#dh";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "DH-ES")) {
          value = "http://www.w3.org/2009/xmlenc11#dh-es";
        }
        MessageProcessor.SetKeyAgreementAlgorithm(value);
        keyAgreementMethod = MessageProcessor.GetKeyAgreementAlgorithm();
      }
    }

    public string GetKeyDerivationMethod() {
      {
        return keyDerivationMethod;
      }
    }

    /// <summary>
    /// ConcatKDF and pbkdf2 short names are expanded; the value is passed to the processor and
    /// stored as given.
    /// </summary>
    public void SetKeyDerivationMethod(string value) {
      {
        if (StringUtil2.EqualsIgnoreCase(value, "ConcatKDF")) {
          value = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        }
        else if (StringUtil2.EqualsIgnoreCase(value, "pbkdf2")) {
          value = "http://www.w3.org/2009/xmlenc11#pbkdf2";
        }
        MessageProcessor.SetKeyDerivationMethod(value);
        keyDerivationMethod = value;
      }
    }

    public string GetKeyDerivationConcatKdfDigestMethod() {
      {
        return concatKdfDigestMethod;
      }
    }

    public void SetKeyDerivationConcatKdfDigestMethod(string value) {
      {
        if (!value.StartsWith("http://", StringComparison.Ordinal)) {
          ByteBuffer2 er = new ByteBuffer2();
          DigestNameResolver resolver = new DigestNameResolver(null, new object());
          resolver.Resolve(value, er);
          string s = er.GetString();
          value = s;
        }
        MessageProcessor.SetKdfDigestAlgorithm(value);
        concatKdfDigestMethod = value;
      }
    }

    public LogFileWriter GetFileStore() {
      {
        return FileStore;
      }
    }

    public SoapSecurityProcessor GetMessageProcessor() {
      {
        return MessageProcessor;
      }
    }

    /// <summary>
    /// A session reset is a full ResetState.
    /// </summary>
    public override void ResetSession() {
      {
        ResetState();
      }
    }

    /// <summary>
    /// Once ReceiptStatus reaches 3, later calls only log, so a receipt is built at most once per
    /// message until reset.
    /// </summary>
    public void CreateReceipt(string messageId, string content, string securityPath) {
      {
        if (ReceiptStatus >= 3) {
          LogMessage(2, "The receipt is already created and will not be re-created.");
          return;
        }

        LogMessage(1, "Creating receipt.");

        BuildReceipt(messageId, content, securityPath);
        ReceiptStatus = 3;

        LogMessage(1, "Finished creating receipt.");
      }
    }

    /// <summary>
    /// Maps named settings to fields: a get returns the value as text, with booleans in .NET's
    /// "True"/"False" form, and a set returns "". Branches are tried in order and the first match
    /// wins; names not matched go to the base class.
    /// </summary>
    protected internal override string ConfigureProperty(SettingRequest request) {
      if (request.Matches("BufferRequest")) {
        if (request.IsGet()) {
          return BufferRequest + "";
        }
        else {
          BufferRequest = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("UseStatusCodeOnly")) {
        if (request.IsGet()) {
          return UseStatusCodeOnly + "";
        }
        else {
          UseStatusCodeOnly = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("WarnOnReceiptFailure")) {
        if (request.IsGet()) {
          return WarnOnReceiptFailure + "";
        }
        else {
          WarnOnReceiptFailure = request.GetBool();
          return "";
        }
      }

      else if (request.Matches("TempPath")) {
        if (request.IsGet()) {
          return TempPath + "";
        }
        else {
          TempPath = request.GetValue();
          return "";
        }
      }
      else if (request.Matches("LogOptions")) {
        if (request.IsGet()) {
          return GetLogOptions();
        }
        else {
          // Log options are lower-cased before being stored.
          SetLogOptions(request.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture));
          return "";
        }
      }
      else if (request.Matches("PullMessageId")) {
        // PullMessageId can only be read here; a set is accepted and ignored.
        if (request.IsGet()) {
          return GetPullMessageId();
        }
        else {
          return "";
        }
      }
      else if (request.Matches("CompressXmlPayloads")) {
        if (request.IsGet()) {
          return GetCompressXmlPayloads() + "";
        }
        else {
          SetCompressXmlPayloads(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("DetectDuplicates")) {
        if (request.IsGet()) {
          return detectDuplicates + "";
        }
        else {
          detectDuplicates = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("CloseStreamAfterProcessing")) {
        if (request.IsGet()) {
          return closeStreamAfterProcessing + "";
        }
        else {
          closeStreamAfterProcessing = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("IdRight")) {
        if (request.IsGet()) {
          return idRight + "";
        }
        else {
          idRight = request.GetValue();
          return "";
        }
      }
      else if (request.Matches("LogLevel")) {
        if (request.IsGet()) {
          return "" + logLevel;
        }
        else {
          // Goes through SetLogLevel, so values outside 0 to 2 throw 1223.
          SetLogLevel(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("RequireEncryption")) {
        if (request.IsGet()) {
          return requireEncryption + "";
        }
        else {
          SetRequireEncryption(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("RequireSignature")) {
        if (request.IsGet()) {
          return requireSignature + "";
        }
        else {
          SetRequireSignature(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("UseNonce")) {
        if (request.IsGet()) {
          return useNonce + "";
        }
        else {
          SetUseNonce(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("FilenameProperty")) {
        if (request.IsGet()) {
          return filenameProperty + "";
        }
        else {
          filenameProperty = request.GetRawValue();
          return "";
        }
      }
      else if (request.Matches("MessageType")) {
        if (request.IsGet()) {
          return messageFlags + "";
        }
        else {
          // Read-only.
          return "";
        }
      }
      else if (request.Matches("AttachXMLFiles")) {
        if (request.IsGet()) {
          return GetAttachXmlFiles() + "";
        }
        else {
          SetAttachXmlFiles(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("AllowWarnings")) {
        if (request.IsGet()) {
          return GetAllowWarnings() + "";
        }
        else {
          SetAllowWarnings(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("FromIdCount")) {
        if (request.IsGet()) {
          return "" + GetFromParty().GetCount();
        }
        else {
          GetFromParty().RemoveAt(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("FromId")) {
        // FromId and FromIdType read and write the name or type of one party entry selected by the
        // request index.
        int index = request.GetIndex();
        if (request.IsGet()) {
          return GetFromParty().GetName(index) + "";
        }
        else {
          GetFromParty().SetName(index, request.GetValue());
          return "";
        }
      }
      else if (request.Matches("FromIdType")) {
        int index = request.GetIndex();
        if (request.IsGet()) {
          return GetFromParty().GetValue(index) + "";
        }
        else {
          GetFromParty().SetValue(index, request.GetValue());
          return "";
        }
      }
      else if (request.Matches("ToIdCount")) {
        if (request.IsGet()) {
          return "" + GetToParty().GetCount();
        }
        else {
          GetToParty().RemoveAt(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("ToId")) {
        int index = request.GetIndex();
        if (request.IsGet()) {
          return GetToParty().GetName(index) + "";
        }
        else {
          GetToParty().SetName(index, request.GetValue());
          return "";
        }
      }
      else if (request.Matches("ToIdType")) {
        int index = request.GetIndex();
        if (request.IsGet()) {
          return GetToParty().GetValue(index) + "";
        }
        else {
          GetToParty().SetValue(index, request.GetValue());
          return "";
        }
      }
      else if (request.Matches("agreementRefPMode")) {
        if (request.IsGet()) {
          return GetAgreementRefPMode() + "";
        }
        else {
          SetAgreementRefPMode(request.GetValue());
          return "";
        }
      }

      else if (request.Matches("agreementRefType")) {
        if (request.IsGet()) {
          return GetAgreementRefType() + "";
        }
        else {
          SetAgreementRefType(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("RSAHashAlgorithm") || request.Matches("OAEPRSAHashAlgorithm")) {
        if (request.IsGet()) {
          return GetRsaHashAlgorithm() + "";
        }
        else {
          SetRsaHashAlgorithm(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("MGF1HashAlgorithm") || request.Matches("OAEPMGF1HashAlgorithm")) {
        if (request.IsGet()) {
          return GetMgf1HashAlgorithm() + "";
        }
        else {
          SetMgf1HashAlgorithm(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("OAEPParams")) {
        if (request.IsGet()) {
          return GetOaepParams() + "";
        }
        else {
          SetOaepParams(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("SigningSecurityTokenFormat")) {
        if (request.IsGet()) {
          return GetSigningTokenFormat() + "";
        }
        else {
          SetSigningTokenFormat(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("EncryptionSecurityTokenFormat")) {
        if (request.IsGet()) {
          return GetEncryptionTokenFormat() + "";
        }
        else {
          SetEncryptionTokenFormat(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("BuildInclusiveNamespaces")) {
        if (request.IsGet()) {
          return GetBuildInclusiveNamespaces() + "";
        }
        else {
          SetBuildInclusiveNamespaces(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("TransformReceipt")) {
        if (request.IsGet()) {
          return GetTransformReceipt() + "";
        }
        else {
          SetTransformReceipt(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("EBPrefix")) {
        if (request.IsGet()) {
          return GetEbPrefix() + "";
        }
        else {
          SetEbPrefix(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("SOAPPrefix")) {
        if (request.IsGet()) {
          return GetSoapPrefix() + "";
        }
        else {
          SetSoapPrefix(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("normalizeIssuerSubject")) {
        if (request.IsGet()) {
          return GetNormalizeIssuerSubject() + "";
        }
        else {
          SetNormalizeIssuerSubject(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("EDIDataPartId")) {
        // Reads or sets the href (kept as ContentDescription) of the payload part at the request
        // index; returns "" when the list yields null.
        int partIndex = request.GetIndex();
        MimeAttachment2 part = (MimeAttachment2)PayloadParts[partIndex];
        if (part != null) {
          if (request.IsGet()) {
            return part.GetContentDescription();
          }
          else {
            part.SetContentDescription(request.GetRawValue());
            return "";
          }
        }
        else {
          return "";
        }
      }
      else if (request.Matches("ForceSigningCert")) {
        if (request.IsGet()) {
          return GetForceSigningCert() + "";
        }
        else {
          SetForceSigningCert(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("ReferenceHashAlgorithm")) {
        if (request.IsGet()) {
          return GetReferenceHashAlgorithm() + "";
        }
        else {
          SetReferenceHashAlgorithm(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("KeyEncryptionAlgorithm")) {
        if (request.IsGet()) {
          return GetKeyEncryptionAlgorithm() + "";
        }
        else {
          SetKeyEncryptionAlgorithm(request.GetValue());
          return "";
        }
      }

      else if (request.Matches("KeyAgreementMethod")) {
        if (request.IsGet()) {
          return GetKeyAgreementMethod() + "";
        }
        else {
          SetKeyAgreementMethod(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("KeyDerivationMethod")) {
        if (request.IsGet()) {
          return GetKeyDerivationMethod() + "";
        }
        else {
          SetKeyDerivationMethod(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("KeyDerivationConcatKDFDigestMethod")) {
        if (request.IsGet()) {
          return GetKeyDerivationConcatKdfDigestMethod() + "";
        }
        else {
          SetKeyDerivationConcatKdfDigestMethod(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("QuoteFilename")) {
        if (request.IsGet()) {
          return GetQuoteFilename() + "";
        }
        else {
          SetQuoteFilename(request.GetBool());
          return "";
        }
      }
      else if (request.Matches("WsseHeaderPayloadNodesCount")) {
        if (request.IsGet()) {
          return "" + GetWsseHeaderPayloadNodesCount();
        }
        else {
          SetWsseHeaderPayloadNodesCount(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("WsseHeaderPayloadNode")) {
        int index = request.GetIndex();
        if (request.IsGet()) {
          return GetWsseHeaderPayloadNode(index) + "";
        }
        else {
          SetWsseHeaderPayloadNode(index, request.GetValue());
          return "";
        }
      }
      else if (request.Matches("PullRefToMessageId")) {
        if (request.IsGet()) {
          return GetPullRefToMessageId() + "";
        }
        else {
          SetPullRefToMessageId(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("PullConversationId")) {
        if (request.IsGet()) {
          return GetPullConversationId() + "";
        }
        else {
          SetPullConversationId(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("PullAgreementRef")) {
        if (request.IsGet()) {
          return GetPullAgreementRef() + "";
        }
        else {
          SetPullAgreementRef(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("PullService")) {
        if (request.IsGet()) {
          return GetPullService() + "";
        }
        else {
          SetPullService(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("PullServiceType")) {
        if (request.IsGet()) {
          return GetPullServiceType() + "";
        }
        else {
          SetPullServiceType(request.GetValue());
          return "";
        }
      }
      else if (request.Matches("PullAction")) {
        if (request.IsGet()) {
          return GetPullAction() + "";
        }
        else {
          SetPullAction(request.GetValue());
          return "";
        }
      }

      else if (request.Matches("ContentTransferEncoding")) {
        if (request.IsGet()) {
          return GetContentTransferEncoding() + "";
        }
        else {
          SetContentTransferEncoding(request.GetInt());
          return "";
        }
      }
      else if (request.Matches("SignerCACert")) {
        if (request.IsGet()) {
          return "";
        }
        else {
          // A leading "+" appends the rest of the value; any other value replaces the whole list
          // with that one entry. A get always returns "".
          string s = request.GetRawValue();
          if (s.StartsWith("+", StringComparison.Ordinal)) {
            signerCaCerts.Add(StringUtil2.Substring(s, 1));
          }
          else {
            signerCaCerts.Clear();
            signerCaCerts.Add(s);
          }
          return "";
        }
      }
      else if (request.Matches("VerifySignerCertChain")) {
        if (request.IsGet()) {
          return verifySignerCertChain + "";
        }
        else {
          verifySignerCertChain = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("TTL")) {
        if (request.IsGet()) {
          return timeToLive + "";
        }
        else {
          timeToLive = request.GetInt();
          return "";
        }
      }
      else if (request.Matches("signTTL")) {
        if (request.IsGet()) {
          return signTimeToLive + "";
        }
        else {
          signTimeToLive = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("DebugSymmetricKey")) {
        // Every request with this name appends an entry, get or set alike; entries are applied at
        // the next ReadMessage and cleared by ResetState.
        debugSettings.Add("DebugSymmetricKey=" + request.GetValue());
        return "";
      }
      else if (request.Matches("EnableSendingSoap")) {
        if (request.IsGet()) {
          return enableSendingSoap + "";
        }
        else {
          enableSendingSoap = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("EnableTokenReferenceTokenType")) {
        if (request.IsGet()) {
          return this.enableTokenReferenceTokenType + "";
        }
        else {
          this.enableTokenReferenceTokenType = request.GetBool();
          return "";
        }
      }

      else if (request.Matches("UseTransformedXMLAttachment")) {
        if (request.IsGet()) {
          return useTransformedXmlAttachment + "";
        }
        else {
          useTransformedXmlAttachment = request.GetBool();
          return "";
        }
      }
      else if (request.Matches("FireEDILogInEvent") || request.Matches("WriteLogFilesToEvent")) {
        if (request.IsGet()) {
          return writeLogFilesToEvent + "";
        }
        else {
          writeLogFilesToEvent = request.GetBool();

          return "";
        }
      }

      else {
        return base.ConfigureProperty(request);
      }
    }

    /// <summary>
    /// Code 1220 maps to the DecompressionFailure ebMS error in AddProcessingError.
    /// </summary>
    private void ThrowGzipError() {
      string s = "Bad GZIP format.";
      LogMessage(0, s);
      throw new EdiException(1220, s);
    }

    /// <summary>
    /// Copies every payload part of a UserMessage into a destination, then records duplicate
    /// markers, builds a receipt and logs errors. The destination is the part's own stream, else a
    /// unique file under payloadFilePath, else a memory buffer stored back into the part. The
    /// source is the SOAP body or the MIME part named by the href, optionally gunzipped. Streams
    /// opened here are closed in the finally block; a stream the part already had is left open.
    /// </summary>
    protected internal virtual void ProcessPayloadParts() {

      // The hasUserMessage test in the loop condition means signal-only messages copy no parts.
      for (int n = 0; hasUserMessage && n < PayloadParts.Count; n++) {
        MimeAttachment2 data = (MimeAttachment2) PayloadParts[n];

        // The part's modified flag is saved here and written back after the copy.
        bool gzip = data.IsModified();
        bool cleanupInfile = false;
        DataStream infile = data.GetPayload();

        try {
          // The directory is checked for access before a file name is built; the name comes from
          // the part's file name or "edi.data".
          if (infile == null && !StringUtil2.IsNullOrEmpty(GetPayloadFilePath())) {
            // Determine if file access is allowed
            TempFile dtry = new TempFile(payloadFilePath);
            dtry.ValidateAccess();

            // Creating file path
            string filePath = AS2Receiver.BuildUniqueFilePath(payloadFilePath, data.GetFileName(), "edi.data");
            // The chosen file path is recorded on the part so callers can find the written
            // payload.
            data.SetRawContentId(filePath);

            infile = new FileByteStream(filePath);
            cleanupInfile = true;
          }
          bool hasDataStream = false;
          // With neither a stream nor a file path, data goes to memory and is set on the part at
          // the end.
          if (infile == null) {
            infile = new MemoryOutputStream();
            cleanupInfile = true;
            hasDataStream = true;
          }


          string href = data.GetContentDescription();
          // An empty href or one starting with "#" means the payload is inside the SOAP body, so
          // the body bytes are written whole.
          if (StringUtil2.IsNullOrEmpty(href) || href.StartsWith("#", StringComparison.Ordinal)) {
            byte[] content = MessageProcessor.GetBodyBytes();

            infile.Write(content);
          }
          else {
            string id = href;
            // For example "cid:part1" is looked up as "part1"; other hrefs are looked up
            // unchanged.
            if (href.StartsWith("cid:", StringComparison.Ordinal)) {
              id = StringUtil2.Substring(href, 4);
            }


            MimePart part = MessageProcessor.FindPart(id);

            if (part == null) {
              throw new EdiException(1204, "Cannot find part href: " + href);
            }

            MimePartData partData = part.GetData();
            // Rewind makes the copy start at the first byte even if the part was read before.
            partData.Rewind();
            DataStream partStream = partData.GetStream();

            // ContentDisposition holds the CompressionType property; only "application/gzip" is
            // accepted and any other value throws 1220.
            if (!StringUtil2.IsNullOrEmpty(data.GetContentDisposition())) {
              if (StringUtil2.EqualsIgnoreCase(data.GetContentDisposition(), "application/gzip")) {
                // if compressionType is "application/gzip", then also mimeType is required.
                if (StringUtil2.IsNullOrEmpty(data.GetBoundary())) {
                  throw new EdiException(1245, "MIME type of the payload is required.");
                }

                try {
                  GzipDecompressStream gzipStream = new GzipDecompressStream(partStream);
                  gzipStream.SetFileName("");

                  partStream = gzipStream;
                }
                catch (System.Exception) {
                  ThrowGzipError();
                }
              }
              else {
                throw new EdiException(1220, "Unsupported compression type: " + data.GetContentDisposition());
              }
            }



            // Copies in 4096-byte chunks until Read returns zero or less.
            byte[] bytes = new byte[4096];
            while (true) {
              int numread = 0;

              try {
                numread = partStream.Read(bytes);
              }
              catch (EdiException readError) {
                // Read failures with codes 101 or 102 are reported as a bad GZIP format; other
                // codes pass through unchanged.
                if (readError.GetCode() == 102 || readError.GetCode() == 101) {
                  ThrowGzipError();
                }
                else {
                  throw readError;
                }
              }

              if (numread <= 0) {
                break;
              }
              else {
                infile.Write(bytes, 0, numread);
              }
            }
          }

          if (hasDataStream) {
            data.SetData(((MemoryOutputStream)infile).ToArray());
          }

          data.SetModified(gzip);
        }
        catch (IOException writeError) {
          LogMessage(0, "Error writing to stream: " + EdiException.GetMessage(writeError));
          throw new EdiException(writeError, 774, "Error writing to stream: " + EdiException.GetMessage(writeError));
        }
        finally {
          if (cleanupInfile) {
            if (infile != null) {
              try {
                infile.Close();
              }
              catch (IOException closeError) {
                LogMessage(0, "Error closing stream: " + EdiException.GetMessage(closeError));
              }
            }
          }
        }
      }


      // After a successful copy, marker files are created for the ids seen, so a later message
      // with the same id is flagged in ParseMessage. A failed creation is only logged.
      if (detectDuplicates) {
        if (!StringUtil2.IsNullOrEmpty(MessageId) && CheckMessageIdFile(true, "messageId", MessageProcessor.GetRootContent()) != 0) {
          LogMessage(0, "Creation of message id file failed for: " + MessageId);
        }
        if (!StringUtil2.IsNullOrEmpty(PullMessageId) && CheckMessageIdFile(true, "pullMessageId", MessageProcessor.GetRootContent()) != 0) {
          LogMessage(0, "Creation of message id file failed for: " + PullMessageId);
        }
        if (!StringUtil2.IsNullOrEmpty(ReceiptMessageId) && CheckMessageIdFile(true, "receiptMessageId", MessageProcessor.GetRootContent()) != 0) {
          LogMessage(0, "Creation of message id file failed for: " + ReceiptMessageId);
        }
      }

      // A receipt is made only for a UserMessage, only when ReceiveMode is not 2 and only if none
      // was built yet; it uses the signature references found by the processor.
      if (hasUserMessage && ReceiveMode != 2) {
        if (ReceiptBody == null || ReceiptBody.IsEmpty()) {
          string content = MessageProcessor.GetRootContent();

          ByteBuffer2 securityPath = new ByteBuffer2();
          MessageProcessor.CopySecurityPaths(securityPath);
          CreateReceipt(MessageId, content, securityPath.GetString());
        }
      }

      // Every collected error is written to the log at error level; none are thrown here.
      for (int n = 0; n < ErrorList.Count; n++) {
        ErrorDetail error = (ErrorDetail)ErrorList[n];
        LogMessage(0, error.ToString());
      }
    }

    /// <summary>
    /// Clears what a previous header parse left about signals, errors and receipts; called before
    /// each header parse that has content. messageFlags is kept.
    /// </summary>
    protected internal virtual void ClearReceiveState() {
      ReceiptMessageId = "";
      ReceiptTimestamp = "";
      ErrorRefMessageId = "";
      ErrorTimestamp = "";

      ErrorList.Clear();
      ReceiptBody.Clear();
      ReceiptSignalData.Clear();

      hasUserMessage = false;
    }

    /// <summary>
    /// Reports and logs every error, and throws 1213 with the selected ones joined by CRLF. An
    /// error is selected when the context is empty, matches its context or it is the only one, and
    /// it is not a warning while allowWarnings is on. For example, with allowWarnings on, context
    /// "A" and two errors, a warning for "A" and a failure for "B", neither is selected and nothing
    /// is thrown.
    /// </summary>
    protected internal void ThrowReceiveErrors(string context) {
      {
        if (GetErrorList() != null && ErrorList.Count > 0) {
          string message = "";
          for (int i = 0; i < ErrorList.Count; i++) {
            ErrorDetail error = (ErrorDetail)ErrorList[i];
            string text = error.ToString();
            ReportEvent(1213, text);
            LogMessage(0, "Receive error: " + text);
            if (StringUtil2.IsNullOrEmpty(context) || context.Equals(error.GetContext()) || ErrorList.Count == 1) {
              if (!allowWarnings || error.GetSeverity() != 0) {
                if (!StringUtil2.IsNullOrEmpty(message)) {
                  message += "\r\n";
                }
                message += text;
              }
            }
          }

          if (!StringUtil2.IsNullOrEmpty(message)) {
            throw new EdiException(1213, message);
          }
        }
      }
    }

    /// <summary>
    /// Restores the per-message state and most settings to their constructor defaults and resets
    /// the processor. Some settings keep their values across a reset, for example
    /// keyAgreementMethod, keyDerivationMethod, referenceDigest and the two certificates.
    /// </summary>
    public override void ResetState() {
      base.ResetState();
      ReceiptStatus = 0;
      PayloadStream = null;
      payloadBuffer = EmptyBytes.Value;
      MessageId = "";
      PreviousMessageId = "";
      MessageIdAssigned = false;
      this.MessageTimestamp = "";
      RefToMessageId = "";
      FromParty.Clear();
      ToParty.Clear();
      AgreementRef = "";
      AgreementRefType = "";
      AgreementRefPMode = "";
      ServiceName = "";
      ServiceType = "";
      ActionName = "";
      ConversationId = "";
      MessageProperties.Clear();
      PayloadParts.Clear();
      PullMessageId = "";
      PullMessageTimestamp = "";
      PullRefToMessageId = "";
      PullConversationId = "";
      PullAgreementRef = "";
      PullService = "";
      PullServiceType = "";
      PullAction = "";
      ReceiptMessageId = "";
      ReceiptTimestamp = "";
      ErrorRefMessageId = "";
      ErrorTimestamp = "";
      TempPath = "";
      ProfileId = 0;

      ErrorList.Clear();
      ReceiptBody.Clear();
      ReceiptSignalData.Clear();

      MessageProcessor.Reset();

      ReceiveMode = 0;

      processingState = 0;
      encryptionAlgorithm = "AES128GCM";
      keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
      rsaHashAlgorithm = "SHA256";
      referenceHashAlgorithm = "SHA256";
      mgf1HashAlgorithm = "SHA256";

      StoredMessageId = "";
      StoredTimestamp = "";
      ExpectedMpc = "";
      localId = "";
      payloadFilePath = "";
      compressXmlPayloads = true;

      detectDuplicates = false;
      duplicateDetected = false;
      closeStreamAfterProcessing = true;
      logLevel = 1;
      requireEncryption = false;
      requireSignature = false;
      soapAction = "";
      receiptCounter = 0;
      receiptLayout = "";
      useNonce = true;
      filenameProperty = "";
      messageFlags = 0;
      attachXmlFiles = true;
      allowWarnings = false;

      ebPrefix = "eb3";
      soapPrefix = "soapenv";

      signingTokenFormat = 0;
      encryptionTokenFormat = 0;

      buildInclusiveNamespaces = true;
      transformReceipt = true;
      normalizeIssuerSubject = true;
      forceSigningCert = true;

      debugSettings.Clear();
    }

    /// <summary>
    /// First step of receiving: configures a freshly reset processor, parses the raw message and
    /// reads the Messaging header. Debug settings and boundary parts are applied before the input
    /// stream is set and parsed.
    /// </summary>
    protected internal void ReadMessage() {
      MessageProcessor.Reset();

      MessageProcessor.SetSourceContent(TempPath);
      MessageProcessor.SetSecurityActor("ebms");
      MessageProcessor.SetSignedSectionFilter(GetLogOptions());
      MessageProcessor.SetLogLevel(GetLogLevel());

      if (debugSettings.Count > 0) {
        for (int i = 0; i < debugSettings.Count; i++) {
          string s = (string)debugSettings[i];
          MessageProcessor.Config(s);
        }
      }

      MessageProcessor.LoadBoundaryParts(GetEdiData());
      MessageProcessor.SetInputStream(PayloadStream);

      LogMessage(2, "Csoapsa: Starting to read message.");

      try {
        MessageProcessor.ParseMessage();
      }
      catch (System.Exception ex) {
        if (OwnsPayloadStream && PayloadStream != null) {
          try {
            PayloadStream.Close();
          }
          catch (System.Exception) {
          }
          PayloadStream = null;
          OwnsPayloadStream = false;
        }

        bool fail = true;
        // For example with ReceiveMode 1 and root content "200 OK", fail is false and the header
        // is still read.
        if (ReceiveMode == 2) {
          fail = false;
        }
        else if (ReceiveMode == 1) {
          fail = MessageProcessor.GetRootContent().Length > 0 && !StringUtil2.EqualsIgnoreCase(MessageProcessor.GetRootContent(), "200 OK");
        }

        if (fail) {
          LogMessage(0, "Invalid eb message (Unexpected data). " + EdiException.GetMessage(ex));
          // The error entry is added before throwing so it is available to a later error reply.
          AddProcessingError(1201);
          throw new EdiException(ex, 1201, "Invalid eb message (Unexpected data). " + EdiException.GetMessage(ex));
        }
      }

      // Header errors with code 1201 are deferred, since an encrypted header may only be readable
      // after ParseMessage has processed security.
      try {
        ParseMessagingHeader();

        ReceiptStatus = 1;
      }
      catch (EdiException headerError) {
        // The exception is kept and the header is parsed again after the security header is processed.
        if (headerError.GetCode() == 1201) {
          ReceiptStatus = 1;
          PendingException = headerError;
        }
        else if (headerError.GetCode() == 1246 || headerError.GetCode() == 1247) {
          // These must be returned immediately to avoid misinterpretation.
          throw new EdiException(headerError, 1201, headerError.GetDescription());
        }
        else {
          throw headerError;
        }
      }
    }

    /// <summary>
    /// Parses the decrypted header wrapped in a Header element, falling back to the whole envelope
    /// when no Messaging element is there, and throws 1201 when neither has one. An empty header
    /// leaves all state as it was. Each UserMessage and SignalMessage child is parsed in document
    /// order.
    /// </summary>
    private void ParseMessagingHeader() {
      SetSoapPrefix(MessageProcessor.GetSoapPrefix());

      string header = MessageProcessor.GetDecryptedHeader();

      if (header.Length > 0) {
        ClearReceiveState();

        XmlTextParser parser = new XmlTextParser(this, syncRoot);

        parser.SetBuildDom(true);
        parser.AppendString("<Header>" + header + "</Header>");

        if (!parser.HasPath("/Header/Messaging")) {
          // didn't find eb node so retry with the message body:
          parser.FinishParsing();
          parser.AppendString(MessageProcessor.GetRootContent());
          if (parser.HasPath("/Envelope/Header/Messaging")) {
            parser.ValidatePath("/Envelope/Header/Messaging");
          }
          else {
            throw new EdiException(1201, "There is no ebXML Messaging element.");
          }
        }
        else {
          parser.ValidatePath("/Header/Messaging");
        }

        // The prefix is taken from the parser after validating the Messaging path, with "eb3" when
        // empty; BuildReceipt uses it for the Receipt element.
        ebPrefix = parser.GetDomLocalName();
        if (StringUtil2.IsNullOrEmpty(ebPrefix)) {
          ebPrefix = "eb3";
        }

        ObjectList3 children = parser.GetSelectedNodes();
        // Signal messages are counted from 1 because the count becomes an XPath index in
        // CreateReceiptData.
        int SignalMessageCount = 0;
        for (int i = 0; i < children.Count; i++) {
          EdiDocumentNode child = (EdiDocumentNode)children[i];

          if (child.IsNamed("UserMessage")) {
            ParseUserMessage(parser, child);
          }
          else if (child.IsNamed("SignalMessage")) {
            SignalMessageCount++;
            ParseSignalMessage(parser, child, SignalMessageCount);
          }
        }
      }
    }

    /// <summary>
    /// Second step of receiving; needs ReadMessage first. It checks duplicates, processes the
    /// security header, reparses a deferred header, enforces the signature and encryption
    /// requirements, then copies the payloads. Each failure adds an ebMS error entry before being
    /// rethrown.
    /// </summary>
    protected internal void ParseMessage() {
      if (ReceiptStatus >= 2) {
        LogMessage(2, "The request is already parsed and will not be re-parsed.");
        return;
      }

      duplicateDetected = false;
      if (detectDuplicates) {
        // Duplicate checks look for marker files in the log directory, so an empty directory is
        // rejected with 1218.
        if (StringUtil2.IsNullOrEmpty(GetFileStoreDirectory())) {
          string s2 = "LogDirectory must be set if DetectDuplicates is enabled.";
          LogMessage(0, s2);
          AddProcessingError(1218);
          throw new EdiException(1218, s2);
        }
        // A marker that already exists (return 1) marks the message as a duplicate; processing
        // still goes on.
        if (!StringUtil2.IsNullOrEmpty(MessageId) && CheckMessageIdFile(false, "messageId", MessageProcessor.GetRootContent()) == 1) {
          duplicateDetected = true;
          string s3 = "Duplicate message detected with Id: " + MessageId;
          LogMessage(0, s3);
        }
        if (!StringUtil2.IsNullOrEmpty(PullMessageId) && CheckMessageIdFile(false, "pullMessageId", MessageProcessor.GetRootContent()) == 1) {
          duplicateDetected = true;
          string s4 = "Duplicate message detected with Id: " + PullMessageId;
          LogMessage(0, s4);
        }
        if (!StringUtil2.IsNullOrEmpty(ReceiptMessageId) && CheckMessageIdFile(false, "receiptMessageId", MessageProcessor.GetRootContent()) == 1) {
          duplicateDetected = true;
          string s5 = "Duplicate message detected with Id: " + ReceiptMessageId;
          LogMessage(0, s5);
        }
      }

      LogMessage(1, "Parsing eb message.");

      MessageProcessor.SetSourceContent(TempPath);
      MessageProcessor.SetEncryptionCert(GetSigningCertificate());
      MessageProcessor.SetSignerCert(GetEncryptionCertificate());
      MessageProcessor.SetSignerCertChainNames(signerCaCerts);
      MessageProcessor.SetValidateSignerChain(verifySignerCertChain);
      MessageProcessor.SetRequiredElement("/Envelope/Header/Messaging");
      MessageProcessor.SetCheckRevocation(useTransformedXmlAttachment);
      try {
        MessageProcessor.ProcessSecurityHeader();
        SetWsseHeaderPayloadNodesCount(MessageProcessor.ContentCount());
        for (int n = 0; n < GetWsseHeaderPayloadNodesCount(); n++) {
          SetWsseHeaderPayloadNode(n, MessageProcessor.GetContent(n));
        }

        // The deferred header error is cleared only when the second parse succeeds; a new failure
        // goes to the catch block.
        if (PendingException != null) {
          ParseMessagingHeader();
          PendingException = null;
        }
      }
      catch (EdiException ex) {
        AddProcessingError(ex.GetCode());
        throw ex;
      }
      finally {
        if (OwnsPayloadStream && PayloadStream != null) {
          try {
            PayloadStream.Close();
          }
          catch (System.Exception) {
          }
          PayloadStream = null;
          OwnsPayloadStream = false;
        }

        // When no encryption certificate was set, the signer certificate found in the message is
        // kept.
        if (GetEncryptionCertificate() == null) {
          SetEncryptionCertificate(MessageProcessor.GetSignerCert());
        }
      }

      // The signature and encryption requirements are checked only when a UserMessage was seen
      // (flag 2), not for signal-only messages.
      if ((GetMessageFlags() & 2) == 2) {
        if (requireSignature && !MessageProcessor.GetHasSignature()) {
          string s6 = "RequireSignature is set to 'True', but the message is not signed.";
          LogMessage(0, s6);
          AddProcessingError(1239);
          throw new EdiException(1239, s6);
        }
        if (requireEncryption && !MessageProcessor.GetHasDecrypted()) {
          string s7 = "RequireEncryption is set to 'True', but the message is not encrypted.";
          LogMessage(0, s7);
          AddProcessingError(1240);
          throw new EdiException(1240, s7);
        }
      }

      // Status 2 is set before the payload copy, so a failed copy cannot be retried by calling
      // ParseMessage again.
      ReceiptStatus = 2;

      try {
        ProcessPayloadParts();
      }
      catch (EdiException ex) {
        AddProcessingError(ex.GetCode());
        throw ex;
      }

      LogMessage(1, "Finished parsing eb message.");
    }

    /// <summary>
    /// Fills the user message fields from one UserMessage element. MessageInfo, PartyInfo and
    /// CollaborationInfo are required and may occur once each; a second one, or a missing one,
    /// throws. MessageProperties and PayloadInfo are optional; unknown children are logged and
    /// skipped.
    /// </summary>
    private void ParseUserMessage(XmlTextParser parser, EdiDocumentNode userMessage) {
      if (userMessage == null) {
        return;
      }
      ClearUserMessage();
      hasUserMessage = true;

      LogMessage(2, "Found UserMessage element.");

      messageFlags |= 2;

      // Check UserMessage
      if (!StringUtil2.IsNullOrEmpty(ExpectedMpc)) {
        string mpc = ReadAttribute(userMessage, "mpc", true);
        // An MPC mismatch is only logged, and ExpectedMpc then takes the received value.
        if (!StringUtil2.EqualsIgnoreCase(ExpectedMpc, mpc)) {
          string s = "The MPC in the response does not match the MPC in the request: expected: " + ExpectedMpc + ", but was: " + mpc;
          LogMessage(0, s);
          SetExpectedMpc(mpc);
        }
      }

      EdiDocumentNode partyInfo = null;
      EdiDocumentNode messageInfo = null;
      EdiDocumentNode collaborationInfo = null;

      for (int n = 0; n < userMessage.ChildCount(); n++) {

        EdiDocumentNode child = userMessage.GetChild(n);
        if (child.IsNamed("MessageInfo")) { // MessageInfo
          LogMessage(2, "Found MessageInfo element.");

          if (messageInfo != null) {
            string s = "Invalid eb message (MessageInfo element can only occur once).";
            LogMessage(0, s);
            AddProcessingError(1201);
            throw new EdiException(1201, s);
          }
          messageInfo = child;

          string id = ReadElementText(child, "MessageId", true);
          // Clearing the flag lets UpdateMessageId move the log files for the new id.
          MessageIdAssigned = false;
          UpdateMessageId(id);

          PreviousMessageId = id;
          MessageTimestamp = ReadElementText(child, "Timestamp", true);
          RefToMessageId = ReadElementText(child, "RefToMessageId", false);

          LogMessage(2, "\tMessageId: " + MessageId + ", Timestamp: " + MessageTimestamp);
          if (!StringUtil2.IsNullOrEmpty(RefToMessageId)) {
            LogMessage(2, "\tRefToMessageId: " + RefToMessageId);
          }
        }
        else if (child.IsNamed("PartyInfo")) { // PartyInfo
          LogMessage(2, "Found PartyInfo element.");


          if (partyInfo != null) {
            string s = "Invalid eb message (PartyInfo element can only occur once).";
            LogMessage(0, s);
            AddProcessingError(1201);
            throw new EdiException(1201, s);
          }
          partyInfo = child;

          EdiDocumentNode from = null;
          EdiDocumentNode to = null;

          for (int i = 0; i < partyInfo.ChildCount(); i++) {

            EdiDocumentNode partyInfoChild = partyInfo.GetChild(i);

            if (partyInfoChild.IsNamed("From")) { // From
              if (from != null) {
                string s = "Invalid eb message (From element can only occur once).";
                LogMessage(0, s);
                AddProcessingError(1201);
                // The error entry uses 1201, but the exception carries 1246 (1247 for To) so
                // ReadMessage rethrows it at once instead of deferring it.
                throw new EdiException(1246, s);
              }
              from = partyInfoChild;
              LogMessage(2, "Found From element in PartyInfo.");

              // The required Role text is stored in the party list's namespace URI slot; every
              // PartyId child adds one pair, type optional.
              FromParty.SetNamespaceUri(ReadElementText(from, "Role", true));

              for (int k = 0; k < from.ChildCount(); k++) {
                EdiDocumentNode partyId = from.GetChild(k);
                if (partyId.IsNamed("PartyId")) {
                  FromParty.AddPair(partyId.GetText(), ReadAttribute(partyId, "type", false));
                }
              }

              LogMessage(2, "\tPartyId: " + FromParty.GetFirstName() + ", Role: " + FromParty.GetNamespaceUri() + ", @type: " + FromParty.GetFirstValue());
            }
            else if (partyInfoChild.IsNamed("To")) { // To
              if (to != null) {
                string s = "Invalid eb message (To element can only occur once).";
                LogMessage(0, s);
                AddProcessingError(1201);
                throw new EdiException(1247, s);
              }
              to = partyInfoChild;
              LogMessage(2, "Found To element in PartyInfo.");

              ToParty.SetNamespaceUri(ReadElementText(to, "Role", true));
              for (int k = 0; k < to.ChildCount(); k++) {
                EdiDocumentNode partyId = to.GetChild(k);
                if (partyId.IsNamed("PartyId")) {
                  ToParty.AddPair(partyId.GetText(), ReadAttribute(partyId, "type", false));
                }
              }
              LogMessage(2, "\tPartyId: " + ToParty.GetFirstName() + ", Role: " + ToParty.GetNamespaceUri() + ", @type: " + ToParty.GetFirstValue());
            }
            else {
              // PartyInfo may hold only From and To; anything else throws 1201.
              string s = "Invalid eb message (unexpected element: " + partyInfoChild.GetName() + ").";
              LogMessage(0, s);
              AddProcessingError(1201);
              throw new EdiException(1201, s);
            }
          }

          if (from == null) {
            string s = "Invalid eb message (Cannot find From element).";
            LogMessage(0, s);
            AddProcessingError(1201);
            throw new EdiException(1201, s);
          }
          if (to == null) {
            string s = "Invalid eb message (Cannot find To element).";
            LogMessage(0, s);
            AddProcessingError(1201);
            throw new EdiException(1201, s);
          }

          // Both parties are known here, so the log path can be recomputed for a pattern using the
          // sender.
          UpdateLogPathForSender();
        }
        else if (child.IsNamed("CollaborationInfo")) { // CollaborationInfo
          LogMessage(2, "Found CollaborationInfo element.");
          if (collaborationInfo != null) {
            string s = "Invalid eb message (CollaborationInfo element can only occur once).";
            LogMessage(0, s);
            AddProcessingError(1201);
            throw new EdiException(1201, s);
          }
          collaborationInfo = child;

          // AgreementRef is optional; Service, Action and ConversationId are required and throw
          // 1201 when missing.
          EdiDocumentNode agreementRef = FindElement(collaborationInfo, "AgreementRef", false);
          if (agreementRef != null) {
            LogMessage(2, "Found AgreementRef element.");
            AgreementRef = agreementRef.GetText();
            AgreementRefType = ReadAttribute(agreementRef, "type", false);
            AgreementRefPMode = ReadAttribute(agreementRef, "pmode", false);
            LogMessage(2, "\tAgreementRef: " + AgreementRef + ", @type: " + AgreementRefType + ", @pmode: " + AgreementRefPMode);
          }

          EdiDocumentNode service = FindElement(child, "Service", true);
          LogMessage(2, "Found Service element.");
          ServiceName = service.GetText();
          ServiceType = ReadAttribute(service, "type", false);
          LogMessage(2, "\tService: " + ServiceName + ", @type: " + ServiceType);


          ActionName = ReadElementText(child, "Action", true);
          LogMessage(2, "Found Action element.");
          LogMessage(2, "\tAction: " + ActionName);

          ConversationId = ReadElementText(child, "ConversationId", true);
          LogMessage(2, "Found ConversationId element.");
          LogMessage(2, "\tConversationId: " + ConversationId);
        }
        else if (child.IsNamed("MessageProperties")) { // MessageProperties
          LogMessage(2, "Found MessageProperties element.");

          for (int i = 0; i < child.ChildCount(); i++) {
            EdiDocumentNode propertyObject = child.GetChild(i);
            if (propertyObject.IsNamed("Property")) {
              LogMessage(2, "Found Property element.");
              NameValuePair prop = new NameValuePair(ReadAttribute(propertyObject, "name", true), propertyObject.GetText(), ReadAttribute(propertyObject, "type", false));
              MessageProperties.Add(prop);

              LogMessage(2, "\tName: " + prop.GetName() + ", Value: " + prop.GetValue() + ", @type: " + prop.GetPrefix());
            }
          }
        }
        else if (child.IsNamed("PayloadInfo")) { // PayloadInfo
          LogMessage(2, "Found PayloadInfo element.");

          for (int i = 0; i < child.ChildCount(); i++) {
            EdiDocumentNode partInfoObject = child.GetChild(i);
            if (partInfoObject.IsNamed("PartInfo")) {
              LogMessage(2, "Found PartInfo element.");

              MimeAttachment2 data = new MimeAttachment2();

              // The href is optional; an empty one later means the payload is in the SOAP body.
              string href = ReadAttribute(partInfoObject, "href", false);
              data.SetContentDescription(href);
              PayloadParts.Add(data);

              bool mimeTypeFound = false;
              bool filenameFound = false;

              EdiDocumentNode partProperties = FindElement(partInfoObject, "PartProperties", false);

              if (partProperties != null) {
                LogMessage(2, "Found PartProperties element.");

                for (int i2 = 0; i2 < partProperties.ChildCount(); i2++) {
                  EdiDocumentNode property = partProperties.GetChild(i2);
                  if (property.IsNamed("Property")) {
                    LogMessage(2, "Found Property element.");
                    string name = ReadAttribute(property, "name", true);
                    string value = property.GetText();
                    LogMessage(2, "\tName: " + name + ", Value: " + value);

                    // MimeType is stored twice; ProcessPayloadParts tests Boundary when the part
                    // is gzip-compressed.
                    if (EdiHelper.EqualsIgnoreCase(name, "MimeType")) {
                      data.SetContentType(value);

                      data.SetBoundary(value);
                      mimeTypeFound = true;
                    }
                    else if (EdiHelper.EqualsIgnoreCase(name, "CompressionType")) {
                      data.SetContentDisposition(value);
                    }
                    else if (EdiHelper.EqualsIgnoreCase(name, filenameProperty)) {
                      data.SetContentId(value);

                      data.SetContentLocation(value);
                      filenameFound = true;
                    }
                    else {
                      // Any other part property is kept as an extra header on the part.
                      NameValuePair prop = new NameValuePair(name, value);

                      data.AddHeader(prop);
                    }
                  }
                }
              }

              MimePart attachment = null;
              // The MIME part is found the same way ProcessPayloadParts finds it, so its headers
              // can fill a missing MIME type or file name.
              if (StringUtil2.IsNullOrEmpty(href) || href.StartsWith("#", StringComparison.Ordinal)) {
                attachment = MessageProcessor.GetCurrentPart();
              }
              else if (data.GetContentDescription().StartsWith("cid:", StringComparison.Ordinal)) {
                attachment = MessageProcessor.FindPart(StringUtil2.Substring(data.GetContentDescription(), 4));
              }

              // Optionally retrieve the MIME type and filename from the attachment's headers:
              if (attachment != null) {

                // MimeType:
                if (!mimeTypeFound) {
                  ByteBuffer2 er = new ByteBuffer2();
                  attachment.GetContentType(er);
                  if (er.GetLength() > 0) {
                    data.SetContentType(er.GetString());
                  }
                }

                if (!filenameFound) {
                  // Filename:
                  ByteBuffer2 er = new ByteBuffer2();
                  attachment.GetDispositionFilename(er);
                  ByteBuffer2 ea = new ByteBuffer2();
                  attachment.GetContentLocation(ea);

                  if (er.GetLength() <= 0) {
                    er = ea; // Use the filename we extracted from Content-Location if there's no Content-Disposition
                  }
                  // Content location and raw content id take the Content-Location value even when
                  // the file name came from the disposition.
                  if (er.GetLength() > 0) {
                    data.SetFileName(er.GetString());
                    data.SetContentLocation(ea.GetString());
                    data.SetRawContentId(ea.GetString());
                  }
                }
              }

              // New parts start unmodified; ProcessPayloadParts saves and restores this flag.
              data.SetModified(false);
            }
          }
        }
        else { // Unknown
          LogMessage(2, "Unknown element " + child.GetName());
        }
      }

      if (partyInfo == null) {
        string s = "Invalid eb message (Cannot find PartyInfo element).";
        LogMessage(0, s);
        AddProcessingError(1201);
        throw new EdiException(1201, s);
      }
      if (messageInfo == null) {
        string s = "Invalid eb message (Cannot find MessageInfo element).";
        LogMessage(0, s);
        AddProcessingError(1201);
        throw new EdiException(1201, s);
      }
      if (collaborationInfo == null) {
        string s = "Invalid eb message (Cannot find CollaborationInfo element).";
        LogMessage(0, s);
        AddProcessingError(1201);
        throw new EdiException(1201, s);
      }
    }

    /// <summary>
    /// Reads the mpc attribute and the known child elements of a PullRequest; a repeated element
    /// overwrites the earlier value and unknown ones are ignored.
    /// </summary>
    private void ParsePullRequest(XmlTextParser parser, EdiDocumentNode pullRequest) {
      ExpectedMpc = EbmsHelper.GetAttribute(pullRequest, "mpc");

      for (int n = 0; n < pullRequest.ChildCount(); n++) {

        EdiDocumentNode child = pullRequest.GetChild(n);
        if (child.IsNamed("RefToMessageId")) {
          PullRefToMessageId = child.GetText();
        }
        else if (child.IsNamed("ConversationId")) {
          PullConversationId = child.GetText();
        }
        else if (child.IsNamed("AgreementRef")) {
          PullAgreementRef = child.GetText();
        }
        else if (child.IsNamed("Service")) {
          PullService = child.GetText();
          PullServiceType = EbmsHelper.GetAttribute(child, "type");
        }
        else if (child.IsNamed("Action")) {
          PullAction = child.GetText();
        }
      }
    }

    /// <summary>
    /// Replaces ReceiptSignalData on each call, so with several receipts the last one is kept. For
    /// signalIndex 1 and receiptIndex 2 the canonicalized path is
    /// "/Envelope/Header/Messaging/SignalMessage[1]/Receipt[2]".
    /// </summary>
    protected internal virtual TextPair CreateReceiptData(XmlTextParser parser, EdiDocumentNode receipt, int signalIndex, int receiptIndex) {
      ReceiptSignalData = new TextPair();

      if (GetTransformReceipt()) {
        ReceiptSignalData.SetFirst(EbmsHelper.Canonicalize(MessageProcessor.GetRootContent(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
      }
      else {
        ReceiptSignalData.SetFirst(parser.GetBufferRange(receipt.GetStartOffset(), receipt.GetEndOffset()));
      }
      return ReceiptSignalData;
    }

    /// <summary>
    /// Maps an Error element: origin to protocol, category to component, and the required errorCode
    /// and severity; refToMessageInError becomes the context, and Description and ErrorDetail texts
    /// are optional.
    /// </summary>
    private ErrorDetail ParseError(EdiDocumentNode node) {
      ErrorDetail error = new ErrorDetail();

      error.SetProtocol(ReadAttribute(node, "origin", false));
      error.SetComponent(ReadAttribute(node, "category", false));
      error.SetErrorCode(ReadAttribute(node, "errorCode", true));
      error.SetSeverity(ParseSeverity(ReadAttribute(node, "severity", true)));

      error.SetContext(ReadAttribute(node, "refToMessageInError", false));

      error.SetDescription(ReadElementText(node, "Description", false));
      error.SetCategory(ReadElementText(node, "ErrorDetail", false));
      error.SetShortDescription(ReadAttribute(node, "shortDescription", false));

      return error;
    }

    /// <summary>
    /// Adds an ErrorDetail for an internal code, with severity 1 and empty origin, choosing the
    /// ebMS error code, short description and category by code. For example code 1218 falls through
    /// to EBMS:0004 "Other". The reference is the current MessageId, except for 1242 which uses
    /// PullMessageId.
    /// </summary>
    private void AddProcessingError(int code) {
      {
        string errorCode = "";
        string origin = "";
        string shortDescription = "";
        string refToMessage = "";
        string category = "Communication";
        int severity = 1;

        ErrorDetail error;

        if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
          errorCode = "EBMS:0009";
          shortDescription = "InvalidHeader";
          category = "Unpackaging";
          refToMessage = GetMessageId();
        }
        else if (code == 1242) {
          errorCode = "EBMS:0101";
          shortDescription = "FailedAuthentication";
          category = "Processing";
          refToMessage = GetPullMessageId();
        }
        else if (code == 1230 || code == 1227 || code == 1229) {
          errorCode = "EBMS:0101";
          shortDescription = "FailedAuthentication";
          category = "Processing";
          refToMessage = GetMessageId();
        }
        else if (code == 1238 || code == 1236) {
          errorCode = "EBMS:0102";
          shortDescription = "FailedDecryption";
          category = "Processing";
          refToMessage = GetMessageId();
        }
        else if (code == 1220) {
          errorCode = "EBMS:0303";
          shortDescription = "DecompressionFailure";
          category = "Communication";
          refToMessage = GetMessageId();
        }
        else if (code == 1239 || code == 1240) {
          errorCode = "EBMS:0103";
          shortDescription = "PolicyNoncompliance";
          category = "Processing";
          refToMessage = GetMessageId();
        }
        else if (code == 1214 || code == 1240) {
          errorCode = "EBMS:0302";
          shortDescription = "InvalidReceipt";
          category = "Communication";
          refToMessage = GetMessageId();
        }
        else if (code == 1204) {
          errorCode = "EBMS:0011";
          shortDescription = "ExternalPayloadError";
          category = "Content";
          refToMessage = GetMessageId();
        }
        else {
          errorCode = "EBMS:0004";
          shortDescription = "Other";
          category = "Content";
          refToMessage = GetMessageId();
        }

        error = new ErrorDetail(errorCode, severity, origin, shortDescription);
        error.SetContext(refToMessage);
        error.SetComponent(category);
        ErrorList.Add(error);
      }
    }

    /// <summary>
    /// Builds the Receipt XML into ReceiptBody. When the message has signature references, it
    /// writes one MessagePartNRInformation per Reference under the security path; otherwise it
    /// copies the UserMessage element and throws 1205 if there is none.
    /// </summary>
    private void BuildReceipt(string messageId, string content, string securityPath) {
      {
        ReceiptBody = new TextPair();
        ReceiptBody.SetSecond(messageId);

        XmlEmitter writer = new XmlEmitter(this, syncRoot);
        // No indent or line breaks, so the output matches the copied XML byte for byte apart from
        // the wrapping elements.
        writer.SetIndent("");
        writer.SetLineBreak("");
        writer.StartElement(ebPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");

        XmlTextParser parser = new XmlTextParser(this, syncRoot);
        parser.SetBuildDom(true);
        parser.AppendString(content);

        // Without a path from the processor, the standard Security header location is used when
        // present.
        if (StringUtil2.IsNullOrEmpty(securityPath) && parser.HasPath("/Envelope/Header/Security")) {
          securityPath = "/Envelope/Header/Security";
        }

        string referencePath = securityPath + "/Signature/SignedInfo/Reference";
        if (!StringUtil2.IsNullOrEmpty(securityPath) && parser.HasPath(referencePath)) {
          EdiDocumentNode reference = parser.FindNode(referencePath);

          writer.StartElement("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");

          EdiDocumentNode signedInfo = reference.GetParent();
          int referenceCount = 0;
          for (int i = 0; i < signedInfo.ChildCount(); i++) {
            reference = signedInfo.GetChild(i);

            if (reference.IsNamed("Reference")) {
              // The 1-based count becomes the XPath index, e.g. the second Reference is read as
              // ".../Reference[2]".
              referenceCount++;

              writer.StartElement("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");

              if (GetTransformReceipt()) {
                writer.WriteRaw(EbmsHelper.CanonicalizeReference(content, referencePath + "[" + referenceCount + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
              }
              else {
                writer.WriteRaw(parser.GetBufferRange(reference.GetStartOffset(), reference.GetEndOffset()));
              }

              writer.EndElement();
            }
          }

          writer.EndElement();
        }
        else {
          EdiDocumentNode orginalMessage = parser.FindNode("/Envelope/Header/Messaging/UserMessage");
          if (orginalMessage == null) {
            LogMessage(0, "Unknown orginal message.");
            throw new EdiException(1205, "Unknown original message.");
          }

          if (GetTransformReceipt()) {
            writer.WriteRaw(EbmsHelper.Canonicalize(content, orginalMessage.GetPath(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
          }
          else {
            writer.WriteRaw(parser.GetBufferRange(orginalMessage.GetStartOffset(), orginalMessage.GetEndOffset()));
          }
        }

        writer.Finish();

        // The writer's output is UTF-8 bytes decoded into the receipt text.
        ReceiptBody.SetFirst(StringUtil2.FromUtf8(writer.GetOutput()));
      }
    }

    /// <summary>
    /// Returns 1 when the marker file already exists, 0 when create is true and a new file was
    /// made, and 2 in all other cases, including a name that cannot be built or any exception,
    /// which is logged at debug level. A trailing slash or backslash is removed, so "C:\logs\"
    /// becomes "C:\logs" plus the separator plus a name like "{id}".
    /// </summary>
    private int CheckMessageIdFile(bool create, string fieldName, string content) {
      {
        try {
          string path = GetFileStoreDirectory();

          path = path.Trim();
          if (path.EndsWith("\\", StringComparison.Ordinal) || path.EndsWith("/", StringComparison.Ordinal)) {
            path = StringUtil2.Substring(path, 0, path.Length - 1);
          }


          TextBuffer2 nameBuilder = new TextBuffer2();
          nameBuilder.Append(path + TempFile.GetSeparator());

          if (AppendMessageName(nameBuilder, fieldName)) {
            TempFile file = new TempFile(nameBuilder.GetText());

            if (file.Exists()) {
              return 1;
            }
            else if (create) {
              if (file.CreateNew()) {
                DataStream output = null;
                try {
                  if (!StringUtil2.IsNullOrEmpty(content)) {
                    output = new FileByteStream(file);
                    output.Write(StringUtil2.ToBytes(file.GetName()));
                    output.Flush();
                    output.Close();
                    output = null;
                  }
                }
                catch (System.Exception) {
                  // A failed write deletes the new marker so it does not count as a duplicate
                  // later.
                  if (output != null) {
                    output.Close();
                  }

                  file.Delete();
                  return 2;
                }

                return 0;
              }
            }
          }
        }
        catch (System.Exception ex) {
          LogMessage(2, EdiException.GetMessage(ex));
        }
        return 2;
      }
    }

    private string GenerateMessageId() {
      // A new unique id plus "@" and the IdRight setting.
      return EbmsHelper.NewUniqueId() + "@" + GetHostName();
    }

    /// <summary>
    /// Stores a new message id and moves the log files only when the id changed, a pattern contains
    /// "%messageid%" and MessageIdAssigned is false. A repeated id does nothing.
    /// </summary>
    private void UpdateMessageId(string messageId) {
      if (messageId.Equals(MessageId) || GetFileStore() == null) {
        return;
      }
      MessageId = messageId;

      string directoryPattern = FileStore.GetDirectoryPattern().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      string filenamePattern = GetFilenameTemplate();
      filenamePattern = filenamePattern.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (!directoryPattern.Contains("%messageid%") && !filenamePattern.Contains("%messageid%")) {
        return;
      }
      if (MessageIdAssigned) {
        return;
      }

      RelocateLogFiles();
    }

    /// <summary>
    /// Recomputes the log path from current values and, if the file name changed, moves every file
    /// whose name starts with the old name plus "." to the new name, replacing any file already
    /// there. The old directory is deleted when the directory changed.
    /// </summary>
    private void RelocateLogFiles() {
      string oldDirectory = GetFileStoreDirectory();
      string oldFilename = GetFileStoreFilename();
      FileStore.ClearPath();
      FileStore.CreateLogFile();
      if (!oldFilename.Equals(GetFileStoreFilename())) {
        TempFile newFile = new TempFile(GetFileStoreFilename());
        string newName = newFile.GetName();

        TempFile oldFolder = new TempFile(oldDirectory);
        string oldName = new TempFile(oldFilename).GetName();
        TempFile[] oldFiles = oldFolder.ListFiles();
        for (int i = 0; i < oldFiles.Length; i++) {
          string fileName = oldFiles[i].GetName();
          // Only the log files of this message, named after the old log path, are moved.
          if (!fileName.StartsWith(oldName + ".", StringComparison.Ordinal)) {
            continue;
          }
          // Each file keeps its text after the old name, for example "abc.log.txt" becomes the new
          // name plus ".log.txt", also when the name holds dots, as "{id@host.com}" does.
          string extension = StringUtil2.Substring(fileName, oldName.Length);

          TempFile target = new TempFile(GetFileStoreDirectory(), newName + extension);
          if (!target.GetName().Equals(fileName)) {
            if (target.Exists()) {
              target.Delete();
            }

            DictionaryUtil.MoveFile(oldFiles[i], target);
          }
        }

        if (!GetFileStoreDirectory().Equals(oldDirectory)) {
          oldFolder.Delete();
        }
      }
    }

    /// <summary>
    /// Moves the log files only when a pattern contains "%as4from%", because only then does the
    /// path depend on the sender.
    /// </summary>
    private void UpdateLogPathForSender() {
      string directoryPattern = FileStore.GetDirectoryPattern().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      string filenamePattern = GetFilenameTemplate();
      filenamePattern = filenamePattern.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (!directoryPattern.Contains("%as4from%") && !filenamePattern.Contains("%as4from%")) {
        return;
      }

      RelocateLogFiles();
    }

    /// <summary>
    /// Reads one SignalMessage. Its ids are stored by kind, in this priority: Error, then
    /// PullRequest, then receipt. A signal with both an Error and a Receipt still builds receipt
    /// data but stores its ids as the error reference.
    /// </summary>
    private void ParseSignalMessage(XmlTextParser parser, EdiDocumentNode signalMessage, int signalIndex) {
      if (signalMessage == null) {
        return;
      }
      LogMessage(2, "Found SignalMessage element.");

      string messageId = "";
      string timestamp = "";
      string refToMessageId = "";

      bool hasError = false;
      bool isPullRequest = false;

      int receiptCount = 0;

      TextPair receipt = null;

      for (int n = 0; n < signalMessage.ChildCount(); n++) {

        EdiDocumentNode child = signalMessage.GetChild(n);

        if (child.IsNamed("MessageInfo")) {
          LogMessage(2, "Found MessageInfo element.");

          messageId = ReadElementText(child, "MessageId", true);
          timestamp = ReadElementText(child, "Timestamp", true);
          refToMessageId = ReadElementText(child, "RefToMessageId", false);

          LogMessage(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
          if (!StringUtil2.IsNullOrEmpty(refToMessageId)) {
            LogMessage(2, "\tRefToMessageId: " + refToMessageId);
          }
        }
        else if (child.IsNamed("Error")) {
          messageFlags |= 8;
          hasError = true;

          LogMessage(2, "Found Error element.");

          ErrorDetail invalidError = ParseError(child);

          // The context starts as the RefToMessageId seen so far, which is empty if Error comes
          // before MessageInfo, and the element's refToMessageInError attribute overrides it when
          // present.
          invalidError.SetContext(refToMessageId);

          string refToMessageInError = ReadAttribute(child, "refToMessageInError", false);
          if (!StringUtil2.IsNullOrEmpty(refToMessageInError)) {
            invalidError.SetContext(refToMessageInError);
          }

          ErrorList.Add(invalidError);

          invalidError.SetRecoverable(false);

          LogMessage(2, "\t@errorCode: " + invalidError.GetErrorCode() + ", @severity: " + SeverityName(invalidError.GetSeverity()) + ", Description: " + invalidError.GetDescription());
        }
        else if (child.IsNamed("PullRequest")) {
          messageFlags |= 1;
          isPullRequest = true;

          ParsePullRequest(parser, child);
        }
        else if (child.IsNamed("Receipt")) {
          receiptCount++;
          messageFlags |= 4;

          receipt = CreateReceiptData(parser, child, signalIndex, receiptCount);
        }
        else { // Unknown
          LogMessage(2, "Unknown element " + child.GetName());
        }
      }

      if (hasError) {
        ErrorRefMessageId = messageId;
        ErrorTimestamp = timestamp;
      }
      else if (isPullRequest) {
        PullMessageId = messageId;
        PullMessageTimestamp = timestamp;
      }
      else {
        ReceiptMessageId = messageId;
        ReceiptTimestamp = timestamp;
        // A signal with no Error, PullRequest or Receipt leaves receipt null.
        if (receipt != null) {
          receipt.SetSecond(refToMessageId);
        }
      }
    }

    /// <summary>
    /// Clears only the user message fields, so signal values read earlier in the same header are
    /// kept.
    /// </summary>
    private void ClearUserMessage() {
      MessageId = "";
      PreviousMessageId = "";
      this.MessageTimestamp = "";
      RefToMessageId = "";
      FromParty.Clear();
      ToParty.Clear();
      AgreementRef = "";
      AgreementRefType = "";
      AgreementRefPMode = "";
      ServiceName = "";
      ServiceType = "";
      ActionName = "";
      ConversationId = "";
      MessageProperties.Clear();
      PayloadParts.Clear();
    }

    /// <summary>
    /// Writes to the ".log" file only when a FileStore exists and the processor allows "log";
    /// WriteLog gets every message within the level, prefixed with the component name.
    /// </summary>
    protected internal void LogMessage(int level, string message) {
      if (level <= GetLogLevel()) {
        if (GetFileStore() != null && MessageProcessor.ShouldLog("log")) {
          FileStore.WriteText(".log", "[" + LogLevelName(level) + "]" + message + "\r\n");
        }

        WriteLog(LogLevelName(level), "[" + componentName + "]" + message);
      }
    }

    protected internal string ReadElementText(EdiDocumentNode node, string name, bool required) {
      EdiDocumentNode element = FindElement(node, name, required);
      if (element == null) return "";
      return element.GetText();
    }

    /// <summary>
    /// A missing required element throws 1201 naming it; a missing optional one gives null.
    /// </summary>
    protected internal EdiDocumentNode FindElement(EdiDocumentNode node, string name, bool required) {

      EdiDocumentNode element = node.FindChild(name);

      if (element == null & required) {
        throw new EdiException(1201, "The " + name + " element is REQUIRED.");
      }
      else if (element == null) {
        return null;
      }
      else {
        return element;
      }
    }

    /// <summary>
    /// Uses the first attribute HasName matches; a missing required one throws 1201, a missing
    /// optional one gives "".
    /// </summary>
    protected internal string ReadAttribute(EdiDocumentNode node, string name, bool required) {

      HtmlAttribute attribute = null;
      for (int n = 0; n < node.Attributes.Count; n++) {
        if (((HtmlAttribute)node.Attributes[n]).HasName(name)) {
          attribute = (HtmlAttribute)node.Attributes[n];
          break;
        }
      }

      if (attribute == null & required) {
        throw new EdiException(1201, "The " + name + " attribute is REQUIRED.");
      }
      else if (attribute == null) {
        return "";
      }
      else {
        return attribute.GetValue();
      }
    }

    /// <summary>
    /// Levels outside 0 to 2 get an empty name.
    /// </summary>
    public static string LogLevelName(int level) {
      {
        switch (level) {
          case 2: return "DEBUG";
          case 1: return "INFO";
          case 0: return "ERROR";
          default: return "";
        }
      }
    }

    /// <summary>
    /// Only "failure", in any case, gives 1; "warning", a missing value or any other text gives 0.
    /// </summary>
    public static int ParseSeverity(string value) {
      {
        if (EdiHelper.EqualsIgnoreCase(value, "warning")) {
          return 0;
        }
        if (EdiHelper.EqualsIgnoreCase(value, "failure")) {
          return 1;
        }
        return 0;
      }
    }


    /// <summary>
    /// Reads bytes up to a line end, one char per byte. A CR ends the line and the byte after it is
    /// dropped, so CRLF is consumed whole; a lone LF also ends the line. At end of stream the text
    /// read so far is returned, or "" if none.
    /// </summary>
    protected internal static string ReadLine(DataStream stream) {
      {
        StringBuilder line = new StringBuilder();
        for (int i = stream.ReadByte(); i >= 0; i = stream.ReadByte()) {
          if (i == 13) {
            stream.ReadByte();
            break;
          }
          if (i == 10) {
            break;
          }
          line.Append((char)i);
        }
        return line.ToString();
      }
    }

    /// <summary>
    /// Does nothing here; subclasses override it to receive log lines.
    /// </summary>
    public virtual void WriteLog(string level, string message) {
    }

    public void WriteLogBytes(string level, byte[] data) {
      if (writeLogFilesToEvent) {
        WriteLog(level, StringUtil2.FromBytes(data));
      }
    }

    /// <summary>
    /// Handlers for certificate requests hand the stored certificates to the processor; the
    /// arguments are not used.
    /// </summary>
    public virtual void OnSigningCertificateNeeded(string a1, string a2, string a3, string a4) {
      MessageProcessor.SetEncryptionCert(GetSigningCertificate());
    }

    public virtual void OnEncryptionCertificateNeeded(string a1, string a2, string a3, byte[] a4) {
      MessageProcessor.SetSignerCert(GetEncryptionCertificate());
    }

    public virtual void OnTokenEvent(string a1, string[] a2, string a3, bool[] a4) {
    }

    public void SetEbPrefix(string value) {
      {
        ebPrefix = value;
      }
    }

    public string GetEbPrefix() {
      {
        return ebPrefix;
      }
    }

    public void SetSoapPrefix(string value) {
      {
        soapPrefix = value;
      }
    }

    public string GetSoapPrefix() {
      {
        return soapPrefix;
      }
    }

    /// <summary>
    /// Sets the pattern; GetFileStoreDirectory returns the resolved directory, which duplicate
    /// detection and relocation use.
    /// </summary>
    public void SetFileStoreDirectory(string value) {
      {
        FileStore.SetDirectoryPattern(value);
      }
    }

    public string GetFileStoreDirectory() {
      {
        return FileStore.GetResolvedDirectory();
      }
    }

    public string GetFileStoreFilename() {
      {
        return FileStore.GetCurrentPath();
      }
    }

    /// <summary>
    /// Appends the file name part for a field and returns true, or returns false for other field
    /// names. For "AS4From" the first PartyId is used with ":" turned into "_", e.g. "urn:a:b"
    /// gives "urn_a_b", or a new unique id when there is none. For "MessageId" (generated and
    /// stored if empty) and "receiptMessageId", surrounding angle brackets are removed and the
    /// encoded id is wrapped in braces, so "&lt;x@h&gt;" becomes "{" + encoded "x@h" + "}".
    /// </summary>
    public virtual bool AppendMessageName(TextBuffer2 builder, string fieldName) {
      {
        if (StringUtil2.EqualsIgnoreCase(fieldName, "AS4From")) {
          if (FromParty.GetCount() > 0) {
            string s = FromParty.GetName(0);
            s = s.Replace(":", "_");
            builder.Append(s);
          }
          else {
            builder.Append(EbmsHelper.NewUniqueId());
          }

          return true;
        }

        string s2 = null;
        if (StringUtil2.EqualsIgnoreCase(fieldName, "MessageId")) {
          if (StringUtil2.IsNullOrEmpty(MessageId)) {
            MessageId = GenerateMessageId();
          }
          s2 = MessageId;
        }

        if (StringUtil2.EqualsIgnoreCase(fieldName, "receiptMessageId")) {
          s2 = ReceiptMessageId;
        }

        if (!StringUtil2.IsNullOrEmpty(s2)) {
          int start = 0;
          if (s2.Length > 0 && s2[0] == '<') {
            start++;
          }

          int end = s2.Length;
          if (s2[end - 1] == '>') {
            end--;
          }

          s2 = StringUtil2.Substring(s2, start, end);

          builder.Append("{" + ProfileManager.EncodePartnerDirectory(s2) + "}");
          return true;
        }

        return false;
      }
    }

    public string GetPayloadFilePath() {
      {
        return payloadFilePath;
      }
    }

    public void SetPayloadFilePath(string value) {
      {
        payloadFilePath = value;
      }
    }

    public string GetPullMessageId() {
      {
        return PullMessageId;
      }
    }

    public bool GetCompressXmlPayloads() {
      {
        return compressXmlPayloads;
      }
    }

    public void SetCompressXmlPayloads(bool value) {
      {
        compressXmlPayloads = value;
      }
    }

    /// <summary>
    /// Returns the IdRight setting, used as the host part of generated ids.
    /// </summary>
    public string GetHostName() {
      {
        return idRight;
      }
    }

    public override int GetLogLevel() {
      return logLevel;
    }

    /// <summary>
    /// Values outside 0 to 2 throw 1223 before anything changes; a valid level is also pushed to
    /// the processor.
    /// </summary>
    public override void SetLogLevel(int level) {
      if (level < 0 || level > 2) {
        throw new EdiException(1223, "Only 0, 1 or 2 is valid for log level.");
      }

      logLevel = level;

      if (GetMessageProcessor() != null) {
        MessageProcessor.SetLogLevel(level);
      }
    }

    public void SetRequireEncryption(bool value) {
      {
        requireEncryption = value;
      }
    }

    public void SetRequireSignature(bool value) {
      {
        requireSignature = value;
      }
    }

    public void SetSoapAction(string value) {
      {
        soapAction = value;
      }
    }

    public void SetReceiptCounter(int value) {
      {
        receiptCounter = value;
      }
    }

    public void SetReceiptLayout(string value) {
      {
        receiptLayout = value;
      }
    }

    public void SetUseNonce(bool value) {
      {
        useNonce = value;
      }
    }
    #endregion
  }
#pragma warning restore 108

#endregion

}
