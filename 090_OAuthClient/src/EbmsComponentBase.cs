/*
 * Reads and parses an inbound ebMS 3.0 SOAP message, keeps the parsed header values, payload
 * parts, errors and receipts, and builds the receipt to send back. A caller sets CurrentStream and
 * OwnsStream, then calls ReadMessage, which sets up the EdiEngine, hands it the stream and runs
 * ParseHeader to fill the UserMessage and SignalMessage fields. ParseMessage then checks for
 * duplicates, calls the engine again, enforces the signature and encryption requirements and runs
 * ProcessParts to copy each payload and create a receipt. ProcessingState records progress, so
 * ParseMessage and CreateReceipt skip work already done. Settings arrive through typed accessors
 * or by name through GetOrSetProperty.
 */
using System;

namespace OAuthClient
{
    abstract class EbmsComponentBase : ClientBase, ILogSink, IComponentEvents
    {
        /// <summary>
        /// Id of the parsed UserMessage. It is set through SetMessageId, which may also rename log
        /// files, and ResolveDuplicateKey fills it with a generated id when it is unset.
        /// </summary>
        protected internal string messageId = "";
        /// <summary>
        /// Keeps the MessageId exactly as read from MessageInfo, next to messageId.
        /// </summary>
        protected internal string originalMessageId = "";
        /// <summary>
        /// When true, SetMessageId stores a new id without renaming log files. ParseUserMessage
        /// clears it just before it sets the parsed id, so a parsed id can trigger renaming.
        /// </summary>
        protected internal bool MessageIdAssigned = false;
        protected internal string messageTimestamp = "";
        private string componentName = "";
        private string pendingText = "";
        /// <summary>
        /// Preset chosen through SetProfile, always 0 to 3. ResetState sets it back to 0 and
        /// restores many of the settings a profile changes, but it leaves signatureAlgorithm and
        /// the key agreement, derivation and digest settings as they are.
        /// </summary>
        protected internal int Profile = 0;
        protected internal string refToMessageId = "";
        /// <summary>
        /// Exposed only for reading, under the MessageTimestampSent setting name.
        /// </summary>
        protected internal string messageTimestampSent = "";
        private int sequence = 0;
        /// <summary>
        /// MessageId of a SignalMessage that carries a PullRequest. The Pull* fields below hold
        /// that PullRequest's child values, filled by ParsePullRequest.
        /// </summary>
        protected internal string pullMessageId = "";
        protected internal string pullTimestamp = "";
        protected internal string PullRefToMessageId2 = "";
        protected internal string PullConversationId = "";
        protected internal string PullAgreementRef2 = "";
        protected internal string PullService2 = "";
        protected internal string PullServiceType2 = "";
        protected internal string PullAction2 = "";
        /// <summary>
        /// MessageId and Timestamp of a SignalMessage that has neither an Error nor a PullRequest
        /// child. ProcessParts and ParseMessage use receiptId as a key for duplicate detection.
        /// </summary>
        protected internal string receiptId = "";
        protected internal string receiptTimestamp = "";
        /// <summary>
        /// MessageId and Timestamp of a SignalMessage that holds at least one Error child.
        /// </summary>
        protected internal string errorMessageId = "";
        protected internal string errorTimestamp = "";
        protected internal string auxiliaryText1 = "";
        protected internal string auxiliaryText2 = "";
        /// <summary>
        /// Parties read from the From and To elements of PartyInfo. ResetState and ClearUserMessage
        /// reset them through their g() call, and GetOrSetProperty exposes their ids through the
        /// FromId* and ToId* settings.
        /// </summary>
        protected internal PartyInfo fromParty = new PartyInfo(true);
        protected internal PartyInfo toParty = new PartyInfo(false);
        private string dataEncryptionAlgorithm = "AES128GCM";
        /// <summary>
        /// Default is the XML Encryption 1.1 RSA-OAEP identifier. ResetState restores the same
        /// value.
        /// </summary>
        private string keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
        private string keyAgreementMethod = "";
        private string rsaHashAlgorithm = "SHA256";
        private string referenceHashAlgorithm = "SHA256";
        private string mgf1HashAlgorithm = "SHA256";
        protected internal string agreementRef = "";
        protected internal string agreementRefType = "";
        protected internal string agreementRefPMode = "";
        protected internal string service = "";
        protected internal string serviceType = "";
        protected internal string action = "";
        protected internal string conversationId = "";
        private string oaepParams = "";
        protected internal string mpc = "";
        /// <summary>
        /// Message-level Property entries from MessageProperties, as EbmsProperty objects.
        /// </summary>
        protected internal DirEntryList PropertyList = new DirEntryList();
        /// <summary>
        /// One PayloadPart for each PartInfo, in document order. ProcessParts copies each part's
        /// content and the EDIDataPartId setting indexes into this list.
        /// </summary>
        protected internal DirEntryList PartList = new DirEntryList();
        /// <summary>
        /// EbmsError entries, from received Error signals and from AddProcessingError. ProcessParts
        /// logs each one, and CheckReceiveErrors turns them into an exception.
        /// </summary>
        protected internal DirEntryList ErrorList = new DirEntryList();
        /// <summary>
        /// receipt is built by BuildReceipt to be sent back; receivedReceipt holds the last Receipt
        /// element read by ParseReceipt.
        /// </summary>
        protected internal ReceiptData receipt = new ReceiptData();
        protected internal ReceiptData receivedReceipt = new ReceiptData();
        /// <summary>
        /// Set when a UserMessage is parsed and cleared by ClearReceiptState. ProcessParts copies
        /// parts and creates a receipt only while it is true.
        /// </summary>
        private bool hasUserMessage = false;
        private string signatureAlgorithm = "SHA256";
        /// <summary>
        /// Text after the '@' in ids made by GenerateMessageId.
        /// </summary>
        private string idRight = "nsoftware";
        private string soapPrefix = "soapenv";
        private string ebPrefix = "eb3";
        private IProgressHandler signingCertificate = null;
        private IProgressHandler payloadCertificate = null;
        /// <summary>
        /// detectDuplicates enables the id marker files checked in ParseMessage and written in
        /// ProcessParts. duplicateDetected records the outcome of the last check; it is cleared at
        /// the start of every ParseMessage.
        /// </summary>
        private bool detectDuplicates = false;
        private bool duplicateDetected = false;
        private bool closeStreamAfterProcessing = true;
        private string logOptions = "all";
        private int logLevel = 1;
        /// <summary>
        /// Input stream for ReadMessage. When OwnsStream is true, ReadMessage (on a read failure)
        /// and ParseMessage close it, set it to null and clear OwnsStream, and ignore any error
        /// from closing.
        /// </summary>
        protected internal DataStream CurrentStream = null;
        protected internal bool OwnsStream = false;
        private byte[] pendingBytes = ConfigBase.Q;
        /// <summary>
        /// Receipt message ids kept as a list. ReceiptMessageId converts it to and from a single
        /// string through HeaderFormatter, and ReadMessage passes that string to the engine.
        /// </summary>
        protected internal DirEntryList receiptMessageIds = new DirEntryList();
        protected internal bool BufferRequest = true;
        protected internal bool UseStatusCodeOnly = false;
        protected internal bool WarnOnReceiptFailure = false;
        protected internal string TempPath = "";
        private bool requireEncryption = false;
        private bool requireSignature = false;
        private string optionString = "";
        private int processingMode = 0;
        private string pendingValue = "";
        private bool useNonce = true;
        private string filenameProperty = "";
        /// <summary>
        /// Bit set of what the header contained: 1 for PullRequest, 2 for UserMessage, 4 for
        /// Receipt and 8 for Error. ClearReceiptState does not touch it; only ResetState sets it
        /// back to 0.
        /// </summary>
        private int messageFlags = 0;
        private bool attachXmlFiles = true;
        private bool allowWarnings = false;
        /// <summary>
        /// 0 means nothing has been read, 1 means the header was read, 2 means the message was
        /// parsed and 3 means a receipt was created.
        /// </summary>
        protected internal int ProcessingState = 0;
        protected internal EdiEngine Engine;
        /// <summary>
        /// A 1201 error from ParseHeader that ReadMessage postponed. When it is set, ParseMessage
        /// runs ParseHeader again after calling the engine and then clears it.
        /// </summary>
        protected internal CryptoException PendingException = null;
        /// <summary>
        /// When set, ProcessParts writes each part that has no stream of its own to a file whose
        /// path is built from this value.
        /// </summary>
        private string tempFileName = "";
        private bool compressXmlPayloads = true;
        private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        private string keyDerivationDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
        private int signingSecurityTokenFormat = 0;
        private int encryptionSecurityTokenFormat = 0;
        protected internal MessageStore Storage = null;
        private bool buildInclusiveNamespaces = true;
        private bool transformReceipt = true;
        private bool normalizeIssuerSubject = true;
        private bool forceSigningCert = true;
        private bool quoteFilename = true;
        /// <summary>
        /// Values read back from the engine in ParseMessage, exposed through the
        /// WsseHeaderPayloadNode settings.
        /// </summary>
        private DirEntryList wsseHeaderPayloadNodes = new DirEntryList();
        private int contentTransferEncoding = 4;
        /// <summary>
        /// Filled by the SignerCACert setting and passed to the engine in ParseMessage.
        /// </summary>
        private DirEntryList signerCaCerts = new DirEntryList();
        private bool useTransformedXmlAttachment = true;
        /// <summary>
        /// ReceiptMode 2 makes ReadMessage ignore engine read failures and makes ProcessParts skip
        /// receipt creation. ReceiptMode 1 makes ReadMessage ignore read failures unless the
        /// engine's r() text is non-empty and is not "200 OK".
        /// </summary>
        protected internal int ReceiptMode = 0;
        private bool verifySignerCertChain = false;
        protected internal bool EncryptMessaging = false;
        private int ttl = 0;
        private bool signTtl = false;
        private bool enableSendingSoap = false;
        private bool writeLogFilesToEvent = false;
        private bool enableTokenReferenceTokenType = false;
        /// <summary>
        /// Entries of the form "DebugSymmetricKey=value", added by GetOrSetProperty and passed one
        /// by one to the engine in ReadMessage.
        /// </summary>
        private DirEntryList debugSettings = new DirEntryList();
        /// <summary>
        /// aa is the component name used as the log prefix, and ab and af go to the base class. af
        /// is also passed to the EdiEngine. Storage is created first because the engine receives it
        /// through eN straight after the engine itself is built.
        /// </summary>
        public EbmsComponentBase(string aa, object ab, object af) : base(ab, af)
        {
            componentName = aa;
            Storage = new MessageStore(this);
            this.Engine = new EdiEngine(this, af);
            this.Engine.eN(Storage);
            xD("1.1");
            lF("IPWorks EDI " + aa + " Component - www.nsoftware.example");
            // These assignments give the same values as the field initializers, so a new instance
            // starts on profile 0 with the default prefixes.
            Profile = 0;
            ebPrefix = "eb3";
            this.soapPrefix = "soapenv";
            enableSendingSoap = false;
        }
        public int ContentTransferEncoding2()
        {
            return contentTransferEncoding;
        }
        public void ContentTransferEncoding2(int aa)
        {
            contentTransferEncoding = aa;
        }
        public string PullRefToMessageId()
        {
            return PullRefToMessageId2;
        }
        public void PullRefToMessageId(string aa)
        {
            PullRefToMessageId2 = aa;
        }
        public string PullConversationId2()
        {
            return PullConversationId;
        }
        public void PullConversationId2(string aa)
        {
            PullConversationId = aa;
        }
        public string PullAgreementRef()
        {
            return PullAgreementRef2;
        }
        public void PullAgreementRef(string aa)
        {
            PullAgreementRef2 = aa;
        }
        public string PullService()
        {
            return PullService2;
        }
        public void PullService(string aa)
        {
            PullService2 = aa;
        }
        public string PullServiceType()
        {
            return PullServiceType2;
        }
        public void PullServiceType(string aa)
        {
            PullServiceType2 = aa;
        }
        public string PullAction()
        {
            return this.PullAction2;
        }
        public void PullAction(string aa)
        {
            this.PullAction2 = aa;
        }
        public int WsseHeaderPayloadNodesCount()
        {
            return wsseHeaderPayloadNodes.Count;
        }
        /// <summary>
        /// The node list grows by one entry for each call. ParseMessage calls this once with the
        /// engine's H() value and then overwrites each index with the engine's V(i).
        /// </summary>
        public void AddWsseHeaderPayloadNode(int aa)
        {
            wsseHeaderPayloadNodes.W(aa);
        }
        /// <summary>
        /// Index out of range gives an empty string instead of an exception.
        /// </summary>
        public string GetWsseHeaderPayloadNode(int aa)
        {
            if (aa >= 0 && aa < wsseHeaderPayloadNodes.Count)
            {
                return (string)wsseHeaderPayloadNodes[aa];
            }
            return "";
        }
        /// <summary>
        /// Index out of range is ignored, so setting a node never grows the list.
        /// </summary>
        public void SetWsseHeaderPayloadNode(int aa, string ab)
        {
            if (aa >= 0 && aa < wsseHeaderPayloadNodes.Count)
            {
                wsseHeaderPayloadNodes.M(ab, aa);
            }
        }
        public void QuoteFilename2(bool aa)
        {
            quoteFilename = aa;
        }
        public bool QuoteFilename2()
        {
            return quoteFilename;
        }
        public bool NormalizeIssuerSubject2()
        {
            return normalizeIssuerSubject;
        }
        public void NormalizeIssuerSubject2(bool aa)
        {
            normalizeIssuerSubject = aa;
        }
        public bool TransformReceipt2()
        {
            return transformReceipt;
        }
        public void TransformReceipt2(bool aa)
        {
            transformReceipt = aa;
        }
        public bool BuildInclusiveNamespaces2()
        {
            return buildInclusiveNamespaces;
        }
        public void BuildInclusiveNamespaces2(bool aa)
        {
            buildInclusiveNamespaces = aa;
        }
        public int SigningSecurityTokenFormat2()
        {
            return signingSecurityTokenFormat;
        }
        public void SigningSecurityTokenFormat2(int aa)
        {
            signingSecurityTokenFormat = aa;
        }
        public int EncryptionSecurityTokenFormat2()
        {
            return encryptionSecurityTokenFormat;
        }
        public void EncryptionSecurityTokenFormat2(int aa)
        {
            encryptionSecurityTokenFormat = aa;
        }
        public string LogOptions()
        {
            return logOptions;
        }
        public void LogOptions(string aa)
        {
            logOptions = aa;
            // The new options also reach the engine when one is present. ReadMessage passes them
            // again before every read.
            if (Engine2() != null)
            {
                this.Engine.eA(aa);
            }
        }
        public string LogFileDirectory()
        {
            return Storage.j();
        }
        public void PendingText(string aa)
        {
            pendingText = aa;
        }
        public void SetMpc(string aa)
        {
            this.mpc = aa;
        }
        public void Sequence(int aa)
        {
            sequence = aa;
        }
        public void DataEncryptionAlgorithm2(string aa)
        {
            dataEncryptionAlgorithm = aa;
        }
        public void RSAHashAlgorithm(string aa)
        {
            rsaHashAlgorithm = aa;
        }
        public string RSAHashAlgorithm()
        {
            return rsaHashAlgorithm;
        }
        public string MGF1HashAlgorithm2()
        {
            return mgf1HashAlgorithm;
        }
        public void MGF1HashAlgorithm2(string aa)
        {
            mgf1HashAlgorithm = aa;
        }
        public void OAEPParams(string aa)
        {
            oaepParams = aa;
        }
        public string OAEPParams()
        {
            return oaepParams;
        }
        public void ReceiptMode2(int aa)
        {
            ReceiptMode = aa;
        }
        public PartyInfo FromParty()
        {
            return fromParty;
        }
        public PartyInfo ToParty()
        {
            return toParty;
        }
        public IProgressHandler SigningCertificate2()
        {
            return signingCertificate;
        }
        public void Action(string aa)
        {
            conversationId = aa;
        }
        /// <summary>
        /// Throws error 1219 for any value outside 0 to 3, before any field changes. Profiles 1 to
        /// 3 then apply their presets on top of the current settings, and profile 0 only stores the
        /// number. For example, profile 2 turns on both RequireEncryption and RequireSignature and
        /// sets both token formats to 1. Profile 3 switches to ECDSA-SHA256 signing and ECDH-ES key
        /// agreement with AES-128 key wrap. Choosing 0 afterwards does not undo a preset.
        /// </summary>
        public void SetProfile(int aa)
        {
            if (aa != 0 && aa != 1 && aa != 2 && aa != 3)
            {
                throw new CryptoException(1219, "Invalid profile value: " + aa);
            }
            Profile = aa;
            if (aa == 1)
            {
                Sequence(1);
                AttachXMLFiles(true);
                DataEncryptionAlgorithm2("AES128GCM");
                detectDuplicates = true;
                SignatureAlgorithm("SHA256");
                RSAHashAlgorithm("SHA256");
                ReferenceHashAlgorithm("SHA256");
                MGF1HashAlgorithm2("SHA256");
            }
            if (aa == 2)
            {
                Sequence(1);
                AttachXMLFiles(true);
                DataEncryptionAlgorithm2("AES128GCM");
                RequireEncryption2(true);
                RequireSignature2(true);
                SignatureAlgorithm("SHA256");
                RSAHashAlgorithm("SHA256");
                ReferenceHashAlgorithm("SHA256");
                MGF1HashAlgorithm2("SHA256");
                EncryptionSecurityTokenFormat2(1);
                SigningSecurityTokenFormat2(1);
            }
            if (aa == 3)
            {
                Sequence(1);
                AttachXMLFiles(true);
                RequireEncryption2(true);
                DataEncryptionAlgorithm2("AES128GCM");
                RequireSignature2(true);
                SignatureAlgorithm("ECDSA-SHA256");
                EncryptionSecurityTokenFormat2(0);
                SigningSecurityTokenFormat2(3);
                ForceSigningCert(true);
                KeyEncryptionAlgorithm("http://www.w3.org/2001/04/xmlenc#kw-aes128");
                KeyAgreementMethod("http://www.w3.org/2009/xmlenc11#ECDH-ES");
                KeyDerivationMethod("http://www.w3.org/2009/xmlenc11#ConcatKDF");
                KeyDerivationConcatKDFDigestMethod("http://www.w3.org/2001/04/xmlenc#sha256");
            }
        }
        public DirEntryList ErrorList2()
        {
            return ErrorList;
        }
        /// <summary>
        /// Returns the UserMessage id. AddProcessingError uses it as the referenced message for
        /// every code except 1242.
        /// </summary>
        public string Payload()
        {
            return messageId;
        }
        public void ConversationId(string aa)
        {
            refToMessageId = aa;
        }
        public void ServiceType(string aa)
        {
            service = aa;
        }
        public void Service(string aa)
        {
            serviceType = aa;
        }
        public void Action2(string aa)
        {
            action = aa;
        }
        public void AgreementRefType(string aa)
        {
            agreementRef = aa;
        }
        public string AgreementRefPMode()
        {
            return agreementRefPMode;
        }
        public void AgreementRefPMode(string aa)
        {
            agreementRefPMode = aa;
        }
        public string AgreementRefType()
        {
            return agreementRefType;
        }
        public void AgreementRefType2(string aa)
        {
            agreementRefType = aa;
        }
        public void SignatureAlgorithm(string aa)
        {
            bool af = !aa.StartsWith("http://", StringComparison.Ordinal);
            this.Engine.eG(aa);
            string ab = this.Engine.yo();
            if (af)
            {
                ab = StringUtil.hi(ab, ab.IndexOf("#", StringComparison.Ordinal) + 1);
                ab = ab.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (ab.StartsWith("RSA-", StringComparison.Ordinal))
                {
                    ab = StringUtil.hi(ab, 4);
                }
            }
            signatureAlgorithm = ab;
        }
        public void PayloadCertificate2(IProgressHandler aa)
        {
            payloadCertificate = aa;
        }
        public IProgressHandler PayloadCertificate2()
        {
            return payloadCertificate;
        }
        /// <summary>
        /// Converts the receiptMessageIds list to and from one string through HeaderFormatter, so
        /// the setter replaces the list contents.
        /// </summary>
        public string ReceiptMessageId()
        {
            return HeaderFormatter.N(receiptMessageIds);
        }
        public void ReceiptMessageId(string aa)
        {
            HeaderFormatter.V(receiptMessageIds, aa);
        }
        public int MessageFlags()
        {
            return messageFlags;
        }
        public bool AttachXMLFiles()
        {
            return attachXmlFiles;
        }
        public void AttachXMLFiles(bool aa)
        {
            attachXmlFiles = aa;
        }
        public bool AllowWarnings()
        {
            return allowWarnings;
        }
        public void AllowWarnings(bool aa)
        {
            allowWarnings = aa;
        }
        public bool ForceSigningCert()
        {
            return forceSigningCert;
        }
        public void ForceSigningCert(bool aa)
        {
            forceSigningCert = aa;
        }
        public string ReferenceHashAlgorithm()
        {
            return referenceHashAlgorithm;
        }
        public void ReferenceHashAlgorithm(string aa)
        {
            referenceHashAlgorithm = aa;
        }
        public string KeyEncryptionAlgorithm()
        {
            return keyEncryptionAlgorithm;
        }
        /// <summary>
        /// Short names that match through StringUtil.hm are replaced by their full XML Encryption
        /// URIs, tested in the order shown. Any other value, including a URI, is stored unchanged.
        /// </summary>
        public void KeyEncryptionAlgorithm(string aa)
        {
            if (StringUtil.hm(aa, "RSA-v1.5"))
            {
                aa = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
            }
            else if (StringUtil.hm(aa, "RSA-OAEP"))
            {
                aa = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
            }
            else if (StringUtil.hm(aa, "RSA-OAEP-XMLENC11"))
            {
                aa = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
            }
            else if (StringUtil.hm(aa, "kw-aes128"))
            {
                aa = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
            }
            else if (StringUtil.hm(aa, "kw-aes256"))
            {
                aa = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
            }
            else if (StringUtil.hm(aa, "kw-aes192"))
            {
                aa = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
            }
            keyEncryptionAlgorithm = aa;
        }
        public string KeyAgreementMethod()
        {
            return this.keyAgreementMethod;
        }
        /// <summary>
        /// Maps short names to URIs in the same way and passes the result to the engine through eP.
        /// The stored value is what the engine reports back through j(), so it can differ from the
        /// argument.
        /// </summary>
        public void KeyAgreementMethod(string aa)
        {
            if (StringUtil.hm(aa, "ECDH-ES"))
            {
                aa = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
            }
            else if (StringUtil.hm(aa, "DH"))
            {
                aa = "http://www.w3.org/2001/04/xmlenc#dh";
            }
            else if (StringUtil.hm(aa, "DH-ES"))
            {
                aa = "http://www.w3.org/2009/xmlenc11#dh-es";
            }
            this.Engine.eP(aa);
            this.keyAgreementMethod = this.Engine.j();
        }
        public string KeyDerivationMethod()
        {
            return keyDerivationMethod;
        }
        /// <summary>
        /// Maps "ConcatKDF" and "pbkdf2" to their URIs and passes the result to the engine. Unlike
        /// KeyAgreementMethod, it stores the mapped argument itself, not a value read back from the
        /// engine.
        /// </summary>
        public void KeyDerivationMethod(string aa)
        {
            if (StringUtil.hm(aa, "ConcatKDF"))
            {
                aa = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
            }
            else if (StringUtil.hm(aa, "pbkdf2"))
            {
                aa = "http://www.w3.org/2009/xmlenc11#pbkdf2";
            }
            this.Engine.ee(aa);
            keyDerivationMethod = aa;
        }
        public string KeyDerivationConcatKDFDigestMethod()
        {
            return keyDerivationDigestMethod;
        }
        public void KeyDerivationConcatKDFDigestMethod(string aa)
        {
            if (!aa.StartsWith("http://", StringComparison.Ordinal))
            {
                ByteBuffer ab = new ByteBuffer();
                AlgorithmResolver af = new AlgorithmResolver((object)null, new object());
                af.N(aa, ab);
                aa = ab.P();
            }
            this.Engine.eu(aa);
            keyDerivationDigestMethod = aa;
        }
        public MessageStore MessageStore()
        {
            return Storage;
        }
        public EdiEngine Engine2()
        {
            return this.Engine;
        }
        public override void Reset()
        {
            ResetState();
        }
        /// <summary>
        /// aa, ab and af are passed unchanged to BuildReceipt. Once ProcessingState reaches 3,
        /// later calls only log at debug level and keep the existing receipt. If BuildReceipt
        /// throws, the state stays below 3 and a later call can try again.
        /// </summary>
        public void CreateReceipt(string aa, string ab, string af)
        {
            if (ProcessingState >= 3)
            {
                this.Log(2, "The receipt is already created and will not be re-created.");
                return;
            }
            this.Log(1, "Creating receipt.");
            this.BuildReceipt(aa, ab, af);
            ProcessingState = 3;
            this.Log(1, "Finished creating receipt.");
        }
        /// <summary>
        /// Handles named settings. When aa.P() is true the current value is returned as text;
        /// otherwise the value read from aa is stored and the method returns an empty string. A
        /// name that matches none of the branches goes to the base class. Most setters go through
        /// the typed accessors, so their side effects also apply here, such as forwarding to the
        /// engine.
        /// </summary>
        protected internal override string GetOrSetProperty(SettingReader aa)
        {
            if (aa.a("BufferRequest"))
            {
                if (aa.P())
                {
                    return BufferRequest.ToString();
                }
                BufferRequest = aa.l();
            }
            else if (aa.a("UseStatusCodeOnly"))
            {
                if (aa.P())
                {
                    return UseStatusCodeOnly.ToString();
                }
                UseStatusCodeOnly = aa.l();
            }
            else if (aa.a("WarnOnReceiptFailure"))
            {
                if (aa.P())
                {
                    return WarnOnReceiptFailure.ToString();
                }
                WarnOnReceiptFailure = aa.l();
            }
            else if (aa.a("TempPath"))
            {
                if (aa.P())
                {
                    return this.TempPath ?? "";
                }
                this.TempPath = aa.H();
            }
            else if (aa.a("LogOptions"))
            {
                if (aa.P())
                {
                    return LogOptions();
                }
                // The value is lower-cased before it is stored.
                this.LogOptions(aa.H().ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (aa.a("PullMessageId"))
            {
                if (aa.P())
                {
                    return this.PullMessageId();
                }
            }
            else if (aa.a("CompressXmlPayloads"))
            {
                if (aa.P())
                {
                    return this.CompressXmlPayloads().ToString();
                }
                this.CompressXmlPayloads(aa.l());
            }
            else if (aa.a("DetectDuplicates"))
            {
                if (aa.P())
                {
                    return detectDuplicates.ToString();
                }
                detectDuplicates = aa.l();
            }
            else if (aa.a("CloseStreamAfterProcessing"))
            {
                if (aa.P())
                {
                    return closeStreamAfterProcessing.ToString();
                }
                closeStreamAfterProcessing = aa.l();
            }
            else if (aa.a("IdRight"))
            {
                if (aa.P())
                {
                    return this.idRight ?? "";
                }
                this.idRight = aa.H();
            }
            else if (aa.a("LogLevel"))
            {
                if (aa.P())
                {
                    return "" + logLevel;
                }
                // Values outside 0 to 2 throw 1223 through SetLogLevel.
                SetLogLevel(aa.E());
            }
            else if (aa.a("RequireEncryption"))
            {
                if (aa.P())
                {
                    return requireEncryption.ToString();
                }
                this.RequireEncryption2(aa.l());
            }
            else if (aa.a("RequireSignature"))
            {
                if (aa.P())
                {
                    return requireSignature.ToString();
                }
                this.RequireSignature2(aa.l());
            }
            else if (aa.a("UseNonce"))
            {
                if (aa.P())
                {
                    return useNonce.ToString();
                }
                this.UseNonce(aa.l());
            }
            else if (aa.a("FilenameProperty"))
            {
                if (aa.P())
                {
                    return filenameProperty ?? "";
                }
                filenameProperty = aa.x();
            }
            else if (aa.a("MessageType"))
            {
                if (aa.P())
                {
                    return "" + messageFlags;
                }
            }
            else if (aa.a("AttachXMLFiles"))
            {
                if (aa.P())
                {
                    return this.AttachXMLFiles().ToString();
                }
                this.AttachXMLFiles(aa.l());
            }
            else if (aa.a("AllowWarnings"))
            {
                if (aa.P())
                {
                    return this.AllowWarnings().ToString();
                }
                this.AllowWarnings(aa.l());
            }
            else if (aa.a("FromIdCount"))
            {
                if (aa.P())
                {
                    return "" + this.FromParty().W();
                }
                // The Count settings pass the number to the party's t(int) call. FromId,
                // FromIdType, ToId and ToIdType first read an index from aa.r() and use it for
                // both get and set.
                this.FromParty().t(aa.E());
            }
            else if (aa.a("FromId"))
            {
                int af = aa.r();
                if (aa.P())
                {
                    return this.FromParty().P(af) ?? "";
                }
                this.FromParty().t(af, aa.H());
            }
            else if (aa.a("FromIdType"))
            {
                int ag = aa.r();
                if (aa.P())
                {
                    return this.FromParty().j(ag) ?? "";
                }
                this.FromParty().S(ag, aa.H());
            }
            else if (aa.a("ToIdCount"))
            {
                if (aa.P())
                {
                    return "" + this.ToParty().W();
                }
                this.ToParty().t(aa.E());
            }
            else if (aa.a("ToId"))
            {
                int ai = aa.r();
                if (aa.P())
                {
                    return this.ToParty().P(ai) ?? "";
                }
                this.ToParty().t(ai, aa.H());
            }
            else if (aa.a("ToIdType"))
            {
                int aj = aa.r();
                if (aa.P())
                {
                    return this.ToParty().j(aj) ?? "";
                }
                this.ToParty().S(aj, aa.H());
            }
            else if (aa.a("agreementRefPMode"))
            {
                if (aa.P())
                {
                    return this.AgreementRefPMode() ?? "";
                }
                this.AgreementRefPMode(aa.H());
            }
            else if (aa.a("agreementRefType"))
            {
                if (aa.P())
                {
                    return this.AgreementRefType() ?? "";
                }
                this.AgreementRefType2(aa.H());
            }
            else if (aa.a("RSAHashAlgorithm") || aa.a("OAEPRSAHashAlgorithm"))
            {
                if (aa.P())
                {
                    return this.RSAHashAlgorithm() ?? "";
                }
                this.RSAHashAlgorithm(aa.H());
            }
            else if (aa.a("MGF1HashAlgorithm") || aa.a("OAEPMGF1HashAlgorithm"))
            {
                if (aa.P())
                {
                    return this.MGF1HashAlgorithm2() ?? "";
                }
                this.MGF1HashAlgorithm2(aa.H());
            }
            else if (aa.a("OAEPParams"))
            {
                if (aa.P())
                {
                    return this.OAEPParams() ?? "";
                }
                this.OAEPParams(aa.H());
            }
            else if (aa.a("SigningSecurityTokenFormat"))
            {
                if (aa.P())
                {
                    return "" + this.SigningSecurityTokenFormat2();
                }
                this.SigningSecurityTokenFormat2(aa.E());
            }
            else if (aa.a("EncryptionSecurityTokenFormat"))
            {
                if (aa.P())
                {
                    return "" + this.EncryptionSecurityTokenFormat2();
                }
                this.EncryptionSecurityTokenFormat2(aa.E());
            }
            else if (aa.a("BuildInclusiveNamespaces"))
            {
                if (aa.P())
                {
                    return this.BuildInclusiveNamespaces2().ToString();
                }
                this.BuildInclusiveNamespaces2(aa.l());
            }
            else if (aa.a("TransformReceipt"))
            {
                if (aa.P())
                {
                    return this.TransformReceipt2().ToString();
                }
                this.TransformReceipt2(aa.l());
            }
            else if (aa.a("EBPrefix"))
            {
                if (aa.P())
                {
                    return this.EbPrefix() ?? "";
                }
                this.SetEbPrefix(aa.H());
            }
            else if (aa.a("SOAPPrefix"))
            {
                if (aa.P())
                {
                    return this.SoapPrefix2() ?? "";
                }
                this.SetSoapPrefix(aa.H());
            }
            else if (aa.a("normalizeIssuerSubject"))
            {
                if (aa.P())
                {
                    return this.NormalizeIssuerSubject2().ToString();
                }
                this.NormalizeIssuerSubject2(aa.l());
            }
            else if (aa.a("EDIDataPartId"))
            {
                // The index comes from aa.r(). Both get and set act only when the PartList entry
                // at that index is non-null; otherwise an empty string is returned.
                int ak = aa.r();
                PayloadPart al = (PayloadPart)PartList[ak];
                if (al != null)
                {
                    if (aa.P())
                    {
                        return al.x();
                    }
                    al.S(aa.x());
                }
            }
            else if (aa.a("ForceSigningCert"))
            {
                if (aa.P())
                {
                    return this.ForceSigningCert().ToString();
                }
                this.ForceSigningCert(aa.l());
            }
            else if (aa.a("ReferenceHashAlgorithm"))
            {
                if (aa.P())
                {
                    return this.ReferenceHashAlgorithm() ?? "";
                }
                this.ReferenceHashAlgorithm(aa.H());
            }
            else if (aa.a("KeyEncryptionAlgorithm"))
            {
                if (aa.P())
                {
                    return this.KeyEncryptionAlgorithm() ?? "";
                }
                this.KeyEncryptionAlgorithm(aa.H());
            }
            else if (aa.a("KeyAgreementMethod"))
            {
                if (aa.P())
                {
                    return this.KeyAgreementMethod() ?? "";
                }
                this.KeyAgreementMethod(aa.H());
            }
            else if (aa.a("KeyDerivationMethod"))
            {
                if (aa.P())
                {
                    return this.KeyDerivationMethod() ?? "";
                }
                this.KeyDerivationMethod(aa.H());
            }
            else if (aa.a("KeyDerivationConcatKDFDigestMethod"))
            {
                if (aa.P())
                {
                    return this.KeyDerivationConcatKDFDigestMethod() ?? "";
                }
                this.KeyDerivationConcatKDFDigestMethod(aa.H());
            }
            else if (aa.a("QuoteFilename"))
            {
                if (aa.P())
                {
                    return this.QuoteFilename2().ToString();
                }
                this.QuoteFilename2(aa.l());
            }
            else if (aa.a("WsseHeaderPayloadNodesCount"))
            {
                if (aa.P())
                {
                    return "" + this.WsseHeaderPayloadNodesCount();
                }
                // Setting this count adds one node with the given int instead of resizing the
                // list.
                this.AddWsseHeaderPayloadNode(aa.E());
            }
            else if (aa.a("WsseHeaderPayloadNode"))
            {
                int am = aa.r();
                if (aa.P())
                {
                    return this.GetWsseHeaderPayloadNode(am) ?? "";
                }
                this.SetWsseHeaderPayloadNode(am, aa.H());
            }
            else if (aa.a("PullRefToMessageId"))
            {
                if (aa.P())
                {
                    return this.PullRefToMessageId() ?? "";
                }
                this.PullRefToMessageId(aa.H());
            }
            else if (aa.a("PullConversationId"))
            {
                if (aa.P())
                {
                    return this.PullConversationId2() ?? "";
                }
                this.PullConversationId2(aa.H());
            }
            else if (aa.a("PullAgreementRef"))
            {
                if (aa.P())
                {
                    return this.PullAgreementRef() ?? "";
                }
                this.PullAgreementRef(aa.H());
            }
            else if (aa.a("PullService"))
            {
                if (aa.P())
                {
                    return this.PullService() ?? "";
                }
                this.PullService(aa.H());
            }
            else if (aa.a("PullServiceType"))
            {
                if (aa.P())
                {
                    return this.PullServiceType() ?? "";
                }
                this.PullServiceType(aa.H());
            }
            else if (aa.a("PullAction"))
            {
                if (aa.P())
                {
                    return this.PullAction() ?? "";
                }
                this.PullAction(aa.H());
            }
            else if (aa.a("ContentTransferEncoding"))
            {
                if (aa.P())
                {
                    return "" + this.ContentTransferEncoding2();
                }
                this.ContentTransferEncoding2(aa.E());
            }
            else if (aa.a("SignerCACert"))
            {
                // Reading always gives an empty string. A value starting with "+" appends the text
                // after the "+" to the CA list; any other value replaces the whole list with that
                // one entry.
                if (aa.P())
                {
                    return "";
                }
                string an = aa.x();
                if (an.StartsWith("+", StringComparison.Ordinal))
                {
                    this.signerCaCerts.Add((object)StringUtil.hi(an, 1));
                }
                else
                {
                    this.signerCaCerts.Clear();
                    this.signerCaCerts.Add((object)an);
                }
            }
            else if (aa.a("VerifySignerCertChain"))
            {
                if (aa.P())
                {
                    return verifySignerCertChain.ToString();
                }
                verifySignerCertChain = aa.l();
            }
            else if (aa.a("TTL"))
            {
                if (aa.P())
                {
                    return "" + ttl;
                }
                ttl = aa.E();
            }
            else if (aa.a("signTTL"))
            {
                if (aa.P())
                {
                    return signTtl.ToString();
                }
                signTtl = aa.l();
            }
            else if (aa.a("DebugSymmetricKey"))
            {
                // Write-only: each set appends another entry, so repeated sets build up until
                // ResetState clears the list.
                debugSettings.Add((object)("DebugSymmetricKey=" + aa.H()));
            }
            else if (aa.a("EnableSendingSoap"))
            {
                if (aa.P())
                {
                    return enableSendingSoap.ToString();
                }
                enableSendingSoap = aa.l();
            }
            else if (aa.a("EnableTokenReferenceTokenType"))
            {
                if (aa.P())
                {
                    return this.enableTokenReferenceTokenType.ToString();
                }
                this.enableTokenReferenceTokenType = aa.l();
            }
            else if (aa.a("UseTransformedXMLAttachment"))
            {
                if (aa.P())
                {
                    return this.useTransformedXmlAttachment.ToString();
                }
                this.useTransformedXmlAttachment = aa.l();
            }
            else if (aa.a("FireEDILogInEvent") || aa.a("WriteLogFilesToEvent"))
            {
                if (aa.P())
                {
                    return writeLogFilesToEvent.ToString();
                }
                writeLogFilesToEvent = aa.l();
            }
            else if (aa.a("MessageTimestamp"))
            {
                if (aa.P())
                {
                    return messageTimestamp;
                }
            }
            else if (aa.a("MessageTimestampSent"))
            {
                if (aa.P())
                {
                    return this.messageTimestampSent;
                }
            }
            else if (aa.a("EncryptMessaging"))
            {
                if (aa.P())
                {
                    return EncryptMessaging.ToString();
                }
                EncryptMessaging = aa.l();
            }
            else
            {
                return base.GetOrSetProperty(aa);
            }
            // Every setter branch, and every getter branch that does not return, ends here with an
            // empty string.
            return "";
        }
        /// <summary>
        /// Logs at error level and throws 1220, the code that AddProcessingError maps to EBMS:0303
        /// DecompressionFailure.
        /// </summary>
        private void FailBadGzip()
        {
            string aa = "Bad GZIP format.";
            this.Log(0, aa);
            throw new CryptoException(1220, aa);
        }
        /// <summary>
        /// Runs only after a UserMessage was parsed. The loop condition tests hasUserMessage, so
        /// signal-only messages skip the copy. Each part's content goes to the part's own stream,
        /// or to a file under TempFileName when that is set, or else to memory handed to the part
        /// through W. Only sinks created here are closed, in the finally block. The part's own
        /// stream is left open. Afterwards, duplicate marker files are written, a receipt is
        /// created, and every entry in ErrorList is logged.
        /// </summary>
        protected internal virtual void ProcessParts()
        {
            for (int aa = 0; hasUserMessage && aa < PartList.Count; aa++)
            {
                PayloadPart ab = (PayloadPart)PartList[aa];
                // The part's H() flag is read before copying and passed back through u() after
                // copying succeeds.
                bool af = ab.H();
                bool ag = false;
                DataStream ai = ab.P();
                try
                {
                    // A file sink is used only when the part has no stream and a temp file name is
                    // set. The path is built from tempFileName, the part's c() value and
                    // "edi.data", and is stored on the part through a().
                    if (ai == null && !StringUtil.al(TempFileName()))
                    {
                        FileInfoPath cm = new FileInfoPath(tempFileName);
                        cm.EN();
                        string al = TempFileHelper.l(tempFileName, ab.c(), "edi.data");
                        ab.a(al);
                        ai = new FileByteSink(al);
                        ag = true;
                    }
                    bool aj = false;
                    if (ai == null)
                    {
                        ai = new MemorySink();
                        ag = true;
                        aj = true;
                    }
                    string ak = ab.x();
                    // An empty href or one starting with "#" takes the engine's yg() bytes in one
                    // write. Any other href is looked up as a MIME part, with a "cid:" prefix
                    // removed first.
                    if (StringUtil.al(ak) || ak.StartsWith("#", StringComparison.Ordinal))
                    {
                        byte[] am = this.Engine.yg();
                        ai.KJ(am);
                    }
                    else
                    {
                        string an = ak;
                        if (ak.StartsWith("cid:", StringComparison.Ordinal))
                        {
                            an = StringUtil.hi(ak, 4);
                        }
                        MimePart cb = this.Engine.eK(an);
                        if (cb == null)
                        {
                            throw new CryptoException(1204, "Cannot find part href: " + ak);
                        }
                        MimePartBody cc = cb.j();
                        cc.q();
                        DataStream ao = cc.F();
                        // When a CompressionType was given, only "application/gzip" is accepted,
                        // and it also needs the part's r() value, which the error text names as
                        // the payload MIME type. Any other compression type throws 1220. A failure
                        // to open the gzip stream is reported as "Bad GZIP format".
                        if (!StringUtil.al(ab.j()))
                        {
                            if (StringUtil.hm(ab.j(), "application/gzip"))
                            {
                                if (StringUtil.al(ab.r()))
                                {
                                    throw new CryptoException(1245, "MIME type of the payload is required.");
                                }
                                try
                                {
                                    GzipInputStream cd = new GzipInputStream(ao);
                                    cd.eb("");
                                    ao = cd;
                                }
                                catch (System.Exception)
                                {
                                    this.FailBadGzip();
                                }
                            }
                            else
                            {
                                throw new CryptoException(1220, "Unsupported compression type: " + ab.j());
                            }
                        }
                        // Copies in 4096-byte chunks until a read returns zero or less. Read
                        // errors with codes 101 or 102 are reported as bad gzip; other
                        // CryptoExceptions propagate unchanged.
                        byte[] @as = new byte[4096];
                        for(;;)
                        {
                            int ba = 0;
                            try
                            {
                                ba = ao.Tf(@as);
                            }
                            catch (CryptoException bd)
                            {
                                if (bd.H() == 102 || bd.H() == 101)
                                {
                                    this.FailBadGzip();
                                }
                                else
                                {
                                    throw bd;
                                }
                            }
                            if (ba <= 0)
                            {
                                break;
                            }
                            ai.ms(@as, 0, ba);
                        }
                    }
                    if (aj)
                    {
                        ab.W(((MemorySink)(object)ai).F());
                    }
                    ab.u(af);
                    continue;
                }
                catch (System.IO.IOException bg)
                {
                    this.Log(0, "Error writing to stream: " + CryptoException.H((System.Exception)bg));
                    // IO failures while writing are wrapped as error 774. The finally block still
                    // closes a sink created here.
                    throw new CryptoException((System.Exception)bg, 774, "Error writing to stream: " + CryptoException.H((System.Exception)bg));
                }
                finally
                {
                    if (ag && ai != null)
                    {
                        try
                        {
                            ai.An();
                        }
                        catch (System.IO.IOException bj)
                        {
                            this.Log(0, "Error closing stream: " + CryptoException.H((System.Exception)bj));
                        }
                    }
                }
            }
            // Each non-empty id gets a marker file written with the value of the engine's r() as
            // content. Any non-zero result from CheckDuplicateFile is logged as a failure but does
            // not stop processing.
            if (detectDuplicates)
            {
                if (!StringUtil.al(messageId) && this.CheckDuplicateFile(true, "messageId", this.Engine.r()) != 0)
                {
                    this.Log(0, "Creation of message id file failed for: " + messageId);
                }
                if (!StringUtil.al(pullMessageId) && this.CheckDuplicateFile(true, "pullMessageId", this.Engine.r()) != 0)
                {
                    this.Log(0, "Creation of message id file failed for: " + pullMessageId);
                }
                if (!StringUtil.al(receiptId) && this.CheckDuplicateFile(true, "receiptMessageId", this.Engine.r()) != 0)
                {
                    this.Log(0, "Creation of message id file failed for: " + receiptId);
                }
            }
            // No receipt is made when ReceiptMode is 2. Otherwise one is made when no receipt
            // object exists or its g() check holds, from messageId, the engine's r() text and the
            // text the engine writes through ef.
            if (hasUserMessage && ReceiptMode != 2)
            {
                if (this.receipt == null || this.receipt.g())
                {
                    string bk = this.Engine.r();
                    ByteBuffer bn = new ByteBuffer();
                    this.Engine.ef(bn);
                    this.CreateReceipt(messageId, bk, bn.P());
                }
            }
            for (int bq = 0; bq < ErrorList.Count; bq++)
            {
                this.Log(0, this.ErrorList[bq].ToString());
            }
        }
        /// <summary>
        /// Called by ParseHeader before a new header is read, so signal results from an earlier
        /// message do not carry over. messageFlags and the UserMessage fields are left unchanged.
        /// </summary>
        protected internal virtual void ClearReceiptState()
        {
            receiptId = "";
            receiptTimestamp = "";
            errorMessageId = "";
            errorTimestamp = "";
            ErrorList.Clear();
            receipt.H();
            receivedReceipt.H();
            hasUserMessage = false;
        }
        /// <summary>
        /// Every error is reported through bs with code 1213 and logged. An error also goes into
        /// the thrown message when aa is unset, when aa equals the error's S() value, or when it is
        /// the only error. With AllowWarnings on, errors whose severity i() is 0 (WARNING) are left
        /// out. For example, with AllowWarnings on and a single warning, nothing is thrown.
        /// Collected texts are joined with CRLF and thrown as 1213.
        /// </summary>
        protected internal void CheckReceiveErrors(string aa)
        {
            if (this.ErrorList2() != null && ErrorList.Count > 0)
            {
                string ab = "";
                for (int af = 0; af < ErrorList.Count; af++)
                {
                    EbmsError ag = (EbmsError)ErrorList[af];
                    string ai = ag.ToString();
                    this.bs(1213, ai);
                    this.Log(0, "Receive error: " + ai);
                    if (StringUtil.al(aa) || aa.Equals(ag.S()) || ErrorList.Count == 1)
                    {
                        if (!allowWarnings || ag.i() != 0)
                        {
                            if (!StringUtil.al(ab))
                            {
                                ab += "\r\n";
                            }
                            ab += ai;
                        }
                    }
                }
                if (!StringUtil.al(ab))
                {
                    throw new CryptoException(1213, ab);
                }
            }
        }
        /// <summary>
        /// Calls the base reset first and then clears every per-message field, the lists, both
        /// receipts and the engine state. Many settings return to their constructor defaults, so a
        /// reused instance behaves like a new one for those settings.
        /// </summary>
        protected internal override void ResetState()
        {
            base.ResetState();
            ProcessingState = 0;
            CurrentStream = null;
            pendingBytes = ConfigBase.Q;
            messageId = "";
            originalMessageId = "";
            MessageIdAssigned = false;
            messageTimestamp = "";
            refToMessageId = "";
            messageTimestampSent = "";
            fromParty.g();
            toParty.g();
            agreementRef = "";
            agreementRefType = "";
            agreementRefPMode = "";
            service = "";
            serviceType = "";
            action = "";
            conversationId = "";
            PropertyList.Clear();
            PartList.Clear();
            pullMessageId = "";
            pullTimestamp = "";
            PullRefToMessageId2 = "";
            PullConversationId = "";
            PullAgreementRef2 = "";
            PullService2 = "";
            PullServiceType2 = "";
            PullAction2 = "";
            receiptId = "";
            receiptTimestamp = "";
            errorMessageId = "";
            errorTimestamp = "";
            TempPath = "";
            Profile = 0;
            ErrorList.Clear();
            receipt.H();
            receivedReceipt.H();
            this.Engine.B();
            ReceiptMode = 0;
            sequence = 0;
            dataEncryptionAlgorithm = "AES128GCM";
            keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
            rsaHashAlgorithm = "SHA256";
            referenceHashAlgorithm = "SHA256";
            mgf1HashAlgorithm = "SHA256";
            auxiliaryText1 = "";
            auxiliaryText2 = "";
            mpc = "";
            pendingText = "";
            tempFileName = "";
            compressXmlPayloads = true;
            detectDuplicates = false;
            duplicateDetected = false;
            closeStreamAfterProcessing = true;
            logLevel = 1;
            requireEncryption = false;
            requireSignature = false;
            optionString = "";
            processingMode = 0;
            pendingValue = "";
            useNonce = true;
            filenameProperty = "";
            messageFlags = 0;
            attachXmlFiles = true;
            allowWarnings = false;
            ebPrefix = "eb3";
            this.soapPrefix = "soapenv";
            signingSecurityTokenFormat = 0;
            encryptionSecurityTokenFormat = 0;
            buildInclusiveNamespaces = true;
            transformReceipt = true;
            normalizeIssuerSubject = true;
            forceSigningCert = true;
            debugSettings.Clear();
            EncryptMessaging = false;
        }
        /// <summary>
        /// Must run before ParseMessage: it sets up the engine from the current settings, gives it
        /// CurrentStream and reads the header into the fields. An engine read failure is raised as
        /// 1201 unless ReceiptMode allows it; when it is allowed, header parsing still goes ahead.
        /// From ParseHeader, a 1201 is stored in PendingException to be retried after ParseMessage.
        /// The duplicate From and To codes 1246 and 1247 are raised again as 1201, and other errors
        /// propagate.
        /// </summary>
        protected internal void ReadMessage()
        {
            // The engine is reset and given every setting again on each read, so changes made
            // since the last message take effect.
            this.Engine.B();
            this.Engine.ey(this.TempPath);
            this.Engine.ue("ebms");
            this.Engine.eA(this.LogOptions());
            this.Engine.ed(this.LogLevel2());
            if (debugSettings.Count > 0)
            {
                for (int aa = 0; aa < debugSettings.Count; aa++)
                {
                    string ab = debugSettings[aa].ToString();
                    this.Engine.Ls(ab);
                }
            }
            this.Engine.eC(ReceiptMessageId());
            this.Engine.eo(CurrentStream);
            this.Log(2, "Csoapsa: Starting to read message.");
            try
            {
                this.Engine.l();
            }
            catch (System.Exception af)
            {
                // An owned stream is closed and dropped before the failure is examined, so it is
                // released whether or not the error is thrown again.
                if (OwnsStream && CurrentStream != null)
                {
                    try
                    {
                        CurrentStream.An();
                    }
                    catch (System.Exception)
                    {
                    }
                    CurrentStream = null;
                    OwnsStream = false;
                }
                // The read failure is raised by default. ReceiptMode 2 always ignores it.
                // ReceiptMode 1 raises it only when the engine's r() text is non-empty and does
                // not match "200 OK"; for example, a text of "200 OK" lets processing go on to
                // header parsing.
                bool ai = true;
                if (ReceiptMode == 2)
                {
                    ai = false;
                }
                else if (ReceiptMode == 1)
                {
                    ai = Engine.r().Length > 0 && !StringUtil.hm(this.Engine.r(), "200 OK");
                }
                if (ai)
                {
                    this.Log(0, "Invalid eb message (Unexpected data). " + CryptoException.H((System.Exception)af));
                    AddProcessingError(1201);
                    throw new CryptoException((System.Exception)af, 1201, "Invalid eb message (Unexpected data). " + CryptoException.H((System.Exception)af));
                }
            }
            try
            {
                ParseHeader();
                ProcessingState = 1;
            }
            catch (CryptoException aj)
            {
                // A 1201 error still sets ProcessingState to 1, so ParseMessage can run, and
                // ParseMessage parses the header again after calling the engine.
                if (aj.H() == 1201)
                {
                    ProcessingState = 1;
                    PendingException = aj;
                }
                else if (aj.H() == 1246 || aj.H() == 1247)
                {
                    throw new CryptoException((System.Exception)aj, 1201, aj.g());
                }
                else
                {
                    throw aj;
                }
            }
        }
        /// <summary>
        /// The header text is wrapped in a Header root so that it parses as one document. If it has
        /// no Messaging child, the engine's r() text is loaded and /Envelope/Header/Messaging is
        /// used instead; when neither exists, 1201 is thrown. If the header text is empty, nothing
        /// is read and no fields change.
        /// </summary>
        private void ParseHeader()
        {
            SetSoapPrefix(this.Engine.yi());
            string aa = this.Engine.yF();
            if (aa.Length > 0)
            {
                this.ClearReceiptState();
                XmlChars ab = new XmlChars(this, gwt);
                ab.gb(true);
                ab.AG("<Header>" + aa + "</Header>");
                if (!ab.gC("/Header/Messaging"))
                {
                    ab.GU();
                    ab.AG(this.Engine.r());
                    if (ab.gC("/Envelope/Header/Messaging"))
                    {
                        ab.gw("/Envelope/Header/Messaging");
                    }
                    else
                    {
                        throw new CryptoException(1201, "There is no ebXML Messaging element.");
                    }
                }
                else
                {
                    ab.gw("/Header/Messaging");
                }
                // The eb prefix found on the Messaging element is kept for later output, falling
                // back to "eb3" when none is found.
                ebPrefix = ab.SI();
                if (StringUtil.al(this.ebPrefix))
                {
                    this.ebPrefix = "eb3";
                }
                DirEntryList af = ab.SM();
                // Counts SignalMessage elements from 1 so that ParseReceipt can address the right
                // one by position. For example, the second SignalMessage is passed 2 and its
                // receipts are found under SignalMessage[2].
                int ag = 0;
                for (int ai = 0; ai < af.Count; ai++)
                {
                    NativeAttributeItem aj = (NativeAttributeItem)af[ai];
                    if (aj.a("UserMessage"))
                    {
                        ParseUserMessage(ab, aj);
                    }
                    else if (aj.a("SignalMessage"))
                    {
                        ag++;
                        ParseSignalMessage(ab, aj, ag);
                    }
                }
            }
        }
        /// <summary>
        /// Must follow ReadMessage, which fills the ids used for the duplicate check. It returns at
        /// once when ProcessingState is already 2 or more. A duplicate only sets duplicateDetected
        /// and logs; it does not stop parsing. Every CryptoException from the engine or from
        /// ProcessParts is first added to ErrorList through AddProcessingError and then thrown
        /// again.
        /// </summary>
        protected internal void ParseMessage()
        {
            if (ProcessingState >= 2)
            {
                this.Log(2, "The request is already parsed and will not be re-parsed.");
                return;
            }
            duplicateDetected = false;
            if (detectDuplicates)
            {
                // Duplicate detection stores marker files under the log directory, so an unset
                // directory fails with 1218 before anything else is checked.
                if (StringUtil.al(LogDirectory()))
                {
                    string aa = "LogDirectory must be set if DetectDuplicates is enabled.";
                    this.Log(0, aa);
                    AddProcessingError(1218);
                    throw new CryptoException(1218, aa);
                }
                // With a first argument of false the check only looks for an existing marker file;
                // only a result of 1 counts as a duplicate.
                if (!StringUtil.al(messageId) && this.CheckDuplicateFile(false, "messageId", this.Engine.r()) == 1)
                {
                    duplicateDetected = true;
                    string ab = "Duplicate message detected with Id: " + messageId;
                    this.Log(0, ab);
                }
                if (!StringUtil.al(pullMessageId) && this.CheckDuplicateFile(false, "pullMessageId", this.Engine.r()) == 1)
                {
                    duplicateDetected = true;
                    string af = "Duplicate message detected with Id: " + pullMessageId;
                    this.Log(0, af);
                }
                if (!StringUtil.al(receiptId) && this.CheckDuplicateFile(false, "receiptMessageId", this.Engine.r()) == 1)
                {
                    duplicateDetected = true;
                    string ag = "Duplicate message detected with Id: " + receiptId;
                    this.Log(0, ag);
                }
            }
            this.Log(1, "Parsing eb message.");
            this.Engine.ey(this.TempPath);
            this.Engine.x(this.SigningCertificate2());
            this.Engine.W(this.PayloadCertificate2());
            this.Engine.N(this.signerCaCerts);
            this.Engine.o(this.verifySignerCertChain);
            this.Engine.u("/Envelope/Header/Messaging");
            this.Engine.P(this.useTransformedXmlAttachment);
            try
            {
                Engine.yH();
                this.AddWsseHeaderPayloadNode(this.Engine.H());
                for (int ai = 0; ai < this.WsseHeaderPayloadNodesCount(); ai++)
                {
                    this.SetWsseHeaderPayloadNode(ai, this.Engine.V(ai));
                }
                // Runs the header parse again now that the engine has been called, so a header
                // that failed during ReadMessage can be read. A second failure propagates through
                // the catch below.
                if (PendingException != null)
                {
                    this.ParseHeader();
                    PendingException = null;
                }
            }
            catch (CryptoException aj)
            {
                this.AddProcessingError(aj.H());
                throw aj;
            }
            finally
            {
                // The owned stream is closed whether parsing succeeded or failed. The payload
                // certificate is taken from the engine's o() value only when none was set
                // beforehand.
                if (this.OwnsStream && CurrentStream != null)
                {
                    try
                    {
                        CurrentStream.An();
                    }
                    catch (System.Exception)
                    {
                    }
                    CurrentStream = null;
                    this.OwnsStream = false;
                }
                if (this.PayloadCertificate2() == null)
                {
                    this.PayloadCertificate2(this.Engine.o());
                }
            }
            // The signature and encryption requirements apply only when a UserMessage was found
            // (flag 2). Signal-only messages pass even when RequireSignature or RequireEncryption
            // is on. Failures are recorded as 1239 or 1240, which AddProcessingError maps to
            // EBMS:0103.
            if ((this.MessageFlags() & 2) == 2)
            {
                if (requireSignature && !Engine.yj())
                {
                    string al = "RequireSignature is set to 'True', but the message is not signed.";
                    this.Log(0, al);
                    AddProcessingError(1239);
                    throw new CryptoException(1239, al);
                }
                if (requireEncryption && !Engine.yB())
                {
                    string am = "RequireEncryption is set to 'True', but the message is not encrypted.";
                    this.Log(0, am);
                    AddProcessingError(1240);
                    throw new CryptoException(1240, am);
                }
            }
            // The state is set to 2 before ProcessParts, so a failure there is not retried by
            // calling ParseMessage again.
            ProcessingState = 2;
            try
            {
                this.ProcessParts();
            }
            catch (CryptoException an)
            {
                this.AddProcessingError(an.H());
                throw an;
            }
            this.Log(1, "Finished parsing eb message.");
        }
        /// <summary>
        /// Replaces all UserMessage fields with those of this element and sets flag 2. MessageInfo,
        /// PartyInfo and CollaborationInfo may each appear only once and must all be present,
        /// otherwise 1201 is recorded and thrown. Other unknown children are only logged at debug
        /// level.
        /// </summary>
        private void ParseUserMessage(XmlChars aa, NativeAttributeItem ab)
        {
            if (ab == null)
            {
                return;
            }
            this.ClearUserMessage();
            hasUserMessage = true;
            this.Log(2, "Found UserMessage element.");
            messageFlags |= 2;
            // When an MPC was configured, a different received MPC is logged at error level and
            // then adopted; it does not stop parsing.
            if (!StringUtil.al(mpc))
            {
                string ar = this.GetAttributeValue(ab, "mpc", true);
                if (!StringUtil.hm(mpc, ar))
                {
                    string @as = "The MPC in the response does not match the MPC in the request: expected: " + mpc + ", but was: " + ar;
                    this.Log(0, @as);
                    SetMpc(ar);
                }
            }
            NativeAttributeItem af = null;
            NativeAttributeItem ag = null;
            NativeAttributeItem ai = null;
            for (int aj = 0; aj < ab.yg(); aj++)
            {
                NativeAttributeItem ak = ab.yi(aj);
                if (ak.a("MessageInfo"))
                {
                    this.Log(2, "Found MessageInfo element.");
                    if (ag != null)
                    {
                        string al = "Invalid eb message (MessageInfo element can only occur once).";
                        this.Log(0, al);
                        AddProcessingError(1201);
                        throw new CryptoException(1201, al);
                    }
                    ag = ak;
                    string am = GetElementText(ak, "MessageId", true);
                    MessageIdAssigned = false;
                    this.SetMessageId(am);
                    this.originalMessageId = am;
                    messageTimestamp = GetElementText(ak, "Timestamp", true);
                    refToMessageId = GetElementText(ak, "RefToMessageId", false);
                    this.Log(2, "\tMessageId: " + messageId + ", Timestamp: " + messageTimestamp);
                    if (!StringUtil.al(refToMessageId))
                    {
                        this.Log(2, "\tRefToMessageId: " + refToMessageId);
                    }
                }
                else if (ak.a("PartyInfo"))
                {
                    this.Log(2, "Found PartyInfo element.");
                    if (af != null)
                    {
                        string an = "Invalid eb message (PartyInfo element can only occur once).";
                        this.Log(0, an);
                        AddProcessingError(1201);
                        throw new CryptoException(1201, an);
                    }
                    af = ak;
                    NativeAttributeItem ar = null;
                    NativeAttributeItem @as = null;
                    for (int ba = 0; ba < af.yg(); ba++)
                    {
                        NativeAttributeItem bd = af.yi(ba);
                        if (bd.a("From"))
                        {
                            if (ar != null)
                            {
                                string bg = "Invalid eb message (From element can only occur once).";
                                this.Log(0, bg);
                                AddProcessingError(1201);
                                // A second From or To element is recorded as 1201 but thrown as
                                // 1246 or 1247. ReadMessage converts these two codes back to 1201
                                // with the same message.
                                throw new CryptoException(1246, bg);
                            }
                            ar = bd;
                            this.Log(2, "Found From element in PartyInfo.");
                            fromParty.r(GetElementText(ar, "Role", true));
                            for (int bj = 0; bj < ar.yg(); bj++)
                            {
                                NativeAttributeItem bk = ar.yi(bj);
                                if (bk.a("PartyId"))
                                {
                                    fromParty.j(bk.yq(), GetAttributeValue(bk, "type", false));
                                }
                            }
                            this.Log(2, "\tPartyId: " + fromParty.S() + ", Role: " + fromParty.Y() + ", @type: " + fromParty.r());
                        }
                        else if (bd.a("To"))
                        {
                            if (@as != null)
                            {
                                string bn = "Invalid eb message (To element can only occur once).";
                                this.Log(0, bn);
                                AddProcessingError(1201);
                                throw new CryptoException(1247, bn);
                            }
                            @as = bd;
                            this.Log(2, "Found To element in PartyInfo.");
                            toParty.r(GetElementText(@as, "Role", true));
                            for (int bq = 0; bq < @as.yg(); bq++)
                            {
                                NativeAttributeItem bw = @as.yi(bq);
                                if (bw.a("PartyId"))
                                {
                                    toParty.j(bw.yq(), GetAttributeValue(bw, "type", false));
                                }
                            }
                            this.Log(2, "\tPartyId: " + toParty.S() + ", Role: " + toParty.Y() + ", @type: " + toParty.r());
                        }
                        else
                        {
                            string bx = "Invalid eb message (unexpected element: " + bd.S() + ").";
                            this.Log(0, bx);
                            AddProcessingError(1201);
                            throw new CryptoException(1201, bx);
                        }
                    }
                    if (ar == null)
                    {
                        string by = "Invalid eb message (Cannot find From element).";
                        this.Log(0, by);
                        AddProcessingError(1201);
                        throw new CryptoException(1201, by);
                    }
                    if (@as == null)
                    {
                        string bz = "Invalid eb message (Cannot find To element).";
                        this.Log(0, bz);
                        AddProcessingError(1201);
                        throw new CryptoException(1201, bz);
                    }
                    // Called only after both From and To were found, so the party ids are
                    // available if the log file name template uses them.
                    this.OnFromPartyParsed();
                }
                else if (ak.a("CollaborationInfo"))
                {
                    this.Log(2, "Found CollaborationInfo element.");
                    if (ai != null)
                    {
                        string ca = "Invalid eb message (CollaborationInfo element can only occur once).";
                        this.Log(0, ca);
                        AddProcessingError(1201);
                        throw new CryptoException(1201, ca);
                    }
                    ai = ak;
                    // AgreementRef is optional. Service, Action and ConversationId are required,
                    // and a missing one throws 1201 from the helper.
                    NativeAttributeItem cb = GetChildElement(ai, "AgreementRef", false);
                    if (cb != null)
                    {
                        this.Log(2, "Found AgreementRef element.");
                        agreementRef = cb.yq();
                        agreementRefType = GetAttributeValue(cb, "type", false);
                        agreementRefPMode = GetAttributeValue(cb, "pmode", false);
                        this.Log(2, "\tAgreementRef: " + agreementRef + ", @type: " + agreementRefType + ", @pmode: " + agreementRefPMode);
                    }
                    NativeAttributeItem cc = GetChildElement(ak, "Service", true);
                    this.Log(2, "Found Service element.");
                    service = cc.yq();
                    serviceType = GetAttributeValue(cc, "type", false);
                    this.Log(2, "\tService: " + service + ", @type: " + serviceType);
                    action = GetElementText(ak, "Action", true);
                    this.Log(2, "Found Action element.");
                    this.Log(2, "\tAction: " + action);
                    conversationId = GetElementText(ak, "ConversationId", true);
                    this.Log(2, "Found ConversationId element.");
                    this.Log(2, "\tConversationId: " + conversationId);
                }
                else if (ak.a("MessageProperties"))
                {
                    this.Log(2, "Found MessageProperties element.");
                    for (int cd = 0; cd < ak.yg(); cd++)
                    {
                        NativeAttributeItem ce = ak.yi(cd);
                        if (ce.a("Property"))
                        {
                            this.Log(2, "Found Property element.");
                            EbmsProperty cg = new EbmsProperty(GetAttributeValue(ce, "name", true), ce.yq(), GetAttributeValue(ce, "type", false));
                            PropertyList.Add(cg);
                            this.Log(2, "\tName: " + cg.F() + ", Value: " + cg.Y() + ", @type: " + cg.D());
                        }
                    }
                }
                else if (ak.a("PayloadInfo"))
                {
                    this.Log(2, "Found PayloadInfo element.");
                    for (int ch = 0; ch < ak.yg(); ch++)
                    {
                        NativeAttributeItem cj = ak.yi(ch);
                        if (cj.a("PartInfo"))
                        {
                            this.Log(2, "Found PartInfo element.");
                            PayloadPart cl = new PayloadPart();
                            string cm = GetAttributeValue(cj, "href", false);
                            cl.S(cm);
                            PartList.Add(cl);
                            bool cn = false;
                            bool co = false;
                            NativeAttributeItem cp = GetChildElement(cj, "PartProperties", false);
                            if (cp != null)
                            {
                                this.Log(2, "Found PartProperties element.");
                                for (int cq = 0; cq < cp.yg(); cq++)
                                {
                                    NativeAttributeItem cr = cp.yi(cq);
                                    if (cr.a("Property"))
                                    {
                                        this.Log(2, "Found Property element.");
                                        string cs = GetAttributeValue(cr, "name", true);
                                        string ct = cr.yq();
                                        this.Log(2, "\tName: " + cs + ", Value: " + ct);
                                        // MimeType, CompressionType and the property whose name
                                        // equals FilenameProperty are stored on the part itself.
                                        // Every other property is added to the part as an
                                        // EbmsProperty.
                                        if (EdiText.u(cs, "MimeType"))
                                        {
                                            cl.P(ct);
                                            cl.t(ct);
                                            cn = true;
                                        }
                                        else if (EdiText.u(cs, "CompressionType"))
                                        {
                                            cl.B(ct);
                                        }
                                        else if (EdiText.u(cs, this.filenameProperty))
                                        {
                                            cl.i(ct);
                                            cl.V(ct);
                                            co = true;
                                        }
                                        else
                                        {
                                            EbmsProperty cv = new EbmsProperty(cs, ct);
                                            cl.E(cv);
                                        }
                                    }
                                }
                            }
                            // When no MimeType or file name property was given, the values come
                            // from the MIME part matching the href: the engine's yr() part for an
                            // empty or "#" href, or the part looked up after removing "cid:". The
                            // NK() value is preferred and the Na() value is used when NK() gives
                            // nothing.
                            MimePart cu = null;
                            if (StringUtil.al(cm) || cm.StartsWith("#", StringComparison.Ordinal))
                            {
                                cu = Engine.yr();
                            }
                            else if (cl.x().StartsWith("cid:", StringComparison.Ordinal))
                            {
                                cu = Engine.eK(StringUtil.hi(cl.x(), 4));
                            }
                            if (cu != null)
                            {
                                if (!cn)
                                {
                                    ByteBuffer cw = new ByteBuffer();
                                    cu.r(cw);
                                    if (cw.N() > 0)
                                    {
                                        cl.P(cw.P());
                                    }
                                }
                                if (!co)
                                {
                                    ByteBuffer cx = new ByteBuffer();
                                    cu.NK(cx);
                                    ByteBuffer cy = new ByteBuffer();
                                    cu.Na(cy);
                                    if (cx.N() <= 0)
                                    {
                                        cx = cy;
                                    }
                                    if (cx.N() > 0)
                                    {
                                        cl.Y(cx.P());
                                        cl.V(cy.P());
                                        cl.a(cy.P());
                                    }
                                }
                            }
                            cl.u(false);
                        }
                    }
                }
                else
                {
                    this.Log(2, "Unknown element " + ak.S());
                }
            }
            if (af == null)
            {
                string cz = "Invalid eb message (Cannot find PartyInfo element).";
                this.Log(0, cz);
                AddProcessingError(1201);
                throw new CryptoException(1201, cz);
            }
            if (ag == null)
            {
                string ca = "Invalid eb message (Cannot find MessageInfo element).";
                this.Log(0, ca);
                AddProcessingError(1201);
                throw new CryptoException(1201, ca);
            }
            if (ai == null)
            {
                string cb = "Invalid eb message (Cannot find CollaborationInfo element).";
                this.Log(0, cb);
                AddProcessingError(1201);
                throw new CryptoException(1201, cb);
            }
        }
        /// <summary>
        /// The mpc attribute replaces the stored MPC. Recognised children overwrite their Pull*
        /// fields and unknown children are ignored. Fields are not cleared first, so a child
        /// missing here keeps the value from an earlier message until ResetState clears it.
        /// </summary>
        private void ParsePullRequest(XmlChars aa, NativeAttributeItem ab)
        {
            this.mpc = EbmsUtil.g(ab, "mpc");
            for (int aq = 0; aq < ab.yg(); aq++)
            {
                NativeAttributeItem ar = ab.yi(aq);
                if (ar.a("RefToMessageId"))
                {
                    this.PullRefToMessageId2 = ar.yq();
                }
                else if (ar.a("ConversationId"))
                {
                    this.PullConversationId = ar.yq();
                }
                else if (ar.a("AgreementRef"))
                {
                    this.PullAgreementRef2 = ar.yq();
                }
                else if (ar.a("Service"))
                {
                    this.PullService2 = ar.yq();
                    this.PullServiceType2 = EbmsUtil.g(ar, "type");
                }
                else if (ar.a("Action"))
                {
                    this.PullAction2 = ar.yq();
                }
            }
        }
        /// <summary>
        /// af is the 1-based SignalMessage position and ag the 1-based Receipt position within it.
        /// With TransformReceipt on, the receipt text is the exclusive-C14N form of that element
        /// found by XPath in the engine's r() text; for example, af 1 and ag 2 give
        /// "/Envelope/Header/Messaging/SignalMessage[1]/Receipt[2]". Otherwise the element is taken
        /// from the parsed document through l(). Each call replaces receivedReceipt.
        /// </summary>
        protected internal virtual ReceiptData ParseReceipt(XmlChars aa, NativeAttributeItem ab, int af, int ag)
        {
            this.receivedReceipt = new ReceiptData();
            if (this.TransformReceipt2())
            {
                this.receivedReceipt.H(EbmsUtil.q(this.Engine.r(), "/Envelope/Header/Messaging/SignalMessage[" + af + "]/Receipt[" + ag + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
            }
            else
            {
                this.receivedReceipt.H(aa.l(ab.H(), ab.g()));
            }
            return this.receivedReceipt;
        }
        /// <summary>
        /// errorCode and severity are required and throw 1201 when missing; the other attributes
        /// and elements default to empty.
        /// </summary>
        private EbmsError ParseError(NativeAttributeItem aa)
        {
            EbmsError ab = new EbmsError();
            ab.q(GetAttributeValue(aa, "origin", false));
            ab.V(GetAttributeValue(aa, "category", false));
            ab.l(GetAttributeValue(aa, "errorCode", true));
            ab.N(SeverityFromText(GetAttributeValue(aa, "severity", true)));
            ab.P(GetAttributeValue(aa, "refToMessageInError", false));
            ab.x(GetElementText(aa, "Description", false));
            ab.i(GetElementText(aa, "ErrorDetail", false));
            ab.g(GetAttributeValue(aa, "shortDescription", false));
            return ab;
        }
        /// <summary>
        /// Adds an EbmsError to ErrorList for the internal code aa, always with severity 1
        /// (FAILURE). It chooses the ebMS error code, short description and category; for example,
        /// 1239 gives EBMS:0103, PolicyNoncompliance and Processing. Codes not listed give
        /// EBMS:0004, Other and Content. The referenced message is Payload(), except for 1242,
        /// which uses PullMessageId.
        /// </summary>
        private void AddProcessingError(int aa)
        {
            string ab = "";
            string af = "";
            string ag = "";
            string ai = "";
            string aj = "Communication";
            int ak = 1;
            if (aa == 1225 || aa == 1201 || aa == 1226 || aa == 1231 || aa == 1232)
            {
                ab = "EBMS:0009";
                ag = "InvalidHeader";
                aj = "Unpackaging";
                ai = this.Payload();
            }
            else if (aa == 1242)
            {
                ab = "EBMS:0101";
                ag = "FailedAuthentication";
                aj = "Processing";
                ai = this.PullMessageId();
            }
            else if (aa == 1230 || aa == 1227 || aa == 1229)
            {
                ab = "EBMS:0101";
                ag = "FailedAuthentication";
                aj = "Processing";
                ai = this.Payload();
            }
            else if (aa == 1238 || aa == 1236)
            {
                ab = "EBMS:0102";
                ag = "FailedDecryption";
                aj = "Processing";
                ai = this.Payload();
            }
            else if (aa == 1220)
            {
                ab = "EBMS:0303";
                ag = "DecompressionFailure";
                aj = "Communication";
                ai = this.Payload();
            }
            else if (aa == 1239 || aa == 1240)
            {
                ab = "EBMS:0103";
                ag = "PolicyNoncompliance";
                aj = "Processing";
                ai = this.Payload();
            }
            else if (aa == 1214 || aa == 1240)
            {
                ab = "EBMS:0302";
                ag = "InvalidReceipt";
                aj = "Communication";
                ai = this.Payload();
            }
            else if (aa == 1204)
            {
                ab = "EBMS:0011";
                ag = "ExternalPayloadError";
                aj = "Content";
                ai = this.Payload();
            }
            else
            {
                ab = "EBMS:0004";
                ag = "Other";
                aj = "Content";
                ai = this.Payload();
            }
            EbmsError al = new EbmsError(ab, ak, af, ag);
            al.P(ai);
            al.V(aj);
            ErrorList.Add(al);
        }
        /// <summary>
        /// aa is the id being acknowledged, ab is the original message text and af an optional path
        /// to its Security header. With signature references, the receipt holds one
        /// MessagePartNRInformation for each Reference; otherwise it holds a copy of the original
        /// UserMessage. When no UserMessage exists either, 1205 is thrown. The output is written
        /// without newlines or indentation, and the final bytes become the receipt text.
        /// </summary>
        private void BuildReceipt(string aa, string ab, string af)
        {
            this.receipt = new ReceiptData();
            this.receipt.g(aa);
            XmlStreamWriter ag = new XmlStreamWriter(this, gwt);
            ag.SetNewLine("");
            ag.SetIndentString("");
            ag.WriteStartElement(this.ebPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            XmlChars ai = new XmlChars(this, gwt);
            ai.gb(true);
            ai.AG(ab);
            // When no path was given, the envelope's Security header is used if the message has
            // one.
            if (StringUtil.al(af))
            {
                if (ai.gC("/Envelope/Header/Security"))
                {
                    af = "/Envelope/Header/Security";
                }
            }
            string aj = af + "/Signature/SignedInfo/Reference";
            if (!StringUtil.al(af) && ai.gC(aj))
            {
                NativeAttributeItem ak = ai.gD(aj);
                ag.WriteStartElement("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
                NativeAttributeItem al = ak.Z();
                int an = 0;
                // Walks all children of the first Reference's parent but counts only Reference
                // elements, so the n-th XPath index matches the n-th Reference. For example, three
                // References give three entries addressed [1], [2] and [3].
                for (int ao = 0; ao < al.yg(); ao++)
                {
                    ak = al.yi(ao);
                    if (ak.a("Reference"))
                    {
                        an++;
                        ag.WriteStartElement("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
                        if (this.TransformReceipt2())
                        {
                            ag.WriteRaw(EbmsUtil.q(ab, aj + "[" + an + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
                        }
                        else
                        {
                            ag.WriteRaw(ai.l(ak.H(), ak.g()));
                        }
                        ag.WriteEndElement();
                    }
                }
                ag.WriteEndElement();
            }
            else
            {
                NativeAttributeItem ar = ai.gD("/Envelope/Header/Messaging/UserMessage");
                if (ar == null)
                {
                    this.Log(0, "Unknown orginal message.");
                    throw new CryptoException(1205, "Unknown original message.");
                }
                if (this.TransformReceipt2())
                {
                    ag.WriteRaw(EbmsUtil.q(ab, ar.D(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
                }
                else
                {
                    ag.WriteRaw(ai.l(ar.H(), ar.g()));
                }
            }
            ag.Flush();
            this.receipt.H(StringUtil.bu(ag.GetBytes()));
        }
        /// <summary>
        /// aa true writes the marker file, ab is the key name for ResolveDuplicateKey and af is the
        /// file content. It returns 1 when the marker file already exists, which ParseMessage
        /// treats as a duplicate. It returns 0 after the file was written, or when writing was
        /// requested but af is unset. Otherwise it returns 2, including any failure, which is
        /// logged at debug level. With aa false and no existing file the result is 2, which
        /// ParseMessage ignores because it tests only for 1.
        /// </summary>
        private int CheckDuplicateFile(bool aa, string ab, string af)
        {
            try
            {
                string ag = this.LogDirectory();
                // The directory is trimmed and one trailing slash or backslash is removed before
                // the separator from FileInfoPath is added.
                ag = ag.Trim();
                if (ag.EndsWith("\\", StringComparison.Ordinal) || ag.EndsWith("/", StringComparison.Ordinal))
                {
                    ag = StringUtil.c(ag, 0, ag.Length - 1);
                }
                HeaderWriter ai = new HeaderWriter();
                ai.dQ(ag + FileInfoPath.EE());
                if (this.ResolveDuplicateKey(ai, ab))
                {
                    FileInfoPath aj = new FileInfoPath(ai.V());
                    if (aj.q())
                    {
                        return 1;
                    }
                    if (aa && aj.EJ())
                    {
                        DataStream al = null;
                        try
                        {
                            if (!StringUtil.al(af))
                            {
                                al = new FileByteSink(aj);
                                al.KJ(StringUtil.aa(aj.t()));
                                al.fL();
                                al.An();
                                al = null;
                            }
                        }
                        catch (System.Exception)
                        {
                            // If writing fails, the half-written marker file is deleted so that a
                            // later run does not treat the message as a duplicate.
                            if (al != null)
                            {
                                al.An();
                            }
                            aj.N();
                            return 2;
                        }
                        return 0;
                    }
                }
            }
            catch (System.Exception an)
            {
                this.Log(2, CryptoException.H(an));
            }
            return 2;
        }
        /// <summary>
        /// Builds an id in the form "&lt;EbmsUtil.c() value&gt;@&lt;IdRight&gt;".
        /// </summary>
        private string GenerateMessageId()
        {
            return EbmsUtil.c() + "@" + this.IdRight();
        }
        /// <summary>
        /// Does nothing when the id is unchanged or there is no message store. The new id is stored
        /// before the template check. Log files are renamed only when the log file name or
        /// directory template contains %messageid% (compared in lower case) and MessageIdAssigned
        /// is false.
        /// </summary>
        private void SetMessageId(string aa)
        {
            if (aa.Equals(messageId) || this.MessageStore() == null)
            {
                return;
            }
            messageId = aa;
            string af = Storage.B().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string ab = this.LogFileDirectory();
            ab = ab.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (!af.Contains("%messageid%") && !ab.Contains("%messageid%"))
            {
                return;
            }
            if (MessageIdAssigned)
            {
                return;
            }
            this.RenameLogFiles();
        }
        /// <summary>
        /// Remembers the current log directory and file name, lets the store recompute them through
        /// g() and W(), and renames only when the file name changed. Each file in the old directory
        /// is renamed to the new name part ab plus its own text from the first '.'. For example,
        /// with ab "abc" a file "old.in.txt" becomes "abc.in.txt". An existing target is deleted
        /// first, and the old directory is deleted when the directory also changed.
        /// </summary>
        private void RenameLogFiles()
        {
            string aa = LogDirectory();
            string am = LogFileName();
            Storage.g();
            Storage.W();
            if (!am.Equals(LogFileName()))
            {
                FileInfoPath an = new FileInfoPath(LogFileName());
                string ab = an.t();
                FileInfoPath af = new FileInfoPath(aa);
                FileInfoPath[] ag = af.Em();
                for (int ai = 0; ai < ag.Length; ai++)
                {
                    string aj = ag[ai].t();
                    string ak = StringUtil.hi(aj, aj.IndexOf('.'));
                    FileInfoPath al = new FileInfoPath(LogDirectory(), ab + ak);
                    if (!al.t().Equals(aj))
                    {
                        if (al.q())
                        {
                            al.N();
                        }
                        ArrayHelper.D(ag[ai], al);
                    }
                }
                if (!LogDirectory().Equals(aa))
                {
                    af.N();
                }
            }
        }
        /// <summary>
        /// Renames log files once the parties are known, but only when the log file name or
        /// directory template contains %as4from%, compared in lower case.
        /// </summary>
        private void OnFromPartyParsed()
        {
            string ab = Storage.B().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string aa = this.LogFileDirectory();
            aa = aa.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (!ab.Contains("%as4from%") && !aa.Contains("%as4from%"))
            {
                return;
            }
            this.RenameLogFiles();
        }
        /// <summary>
        /// af is the 1-based position of this SignalMessage. The MessageInfo id and timestamp go to
        /// the error fields when any Error child exists, otherwise to the pull fields when a
        /// PullRequest exists, and otherwise to the receipt fields. For example, a signal holding
        /// both Error and Receipt sets errorMessageId, not receiptId.
        /// </summary>
        private void ParseSignalMessage(XmlChars aa, NativeAttributeItem ab, int af)
        {
            if (ab == null)
            {
                return;
            }
            this.Log(2, "Found SignalMessage element.");
            string ag = "";
            string ai = "";
            string aj = "";
            bool ak = false;
            bool al = false;
            int am = 0;
            ReceiptData an = null;
            for (int ao = 0; ao < ab.yg(); ao++)
            {
                NativeAttributeItem ar = ab.yi(ao);
                if (ar.a("MessageInfo"))
                {
                    this.Log(2, "Found MessageInfo element.");
                    ag = this.GetElementText(ar, "MessageId", true);
                    ai = this.GetElementText(ar, "Timestamp", true);
                    aj = this.GetElementText(ar, "RefToMessageId", false);
                    this.Log(2, "\tMessageId: " + ag + ", Timestamp: " + ai);
                    if (!StringUtil.al(aj))
                    {
                        this.Log(2, "\tRefToMessageId: " + aj);
                    }
                }
                else if (ar.a("Error"))
                {
                    messageFlags |= 8;
                    ak = true;
                    this.Log(2, "Found Error element.");
                    EbmsError @as = this.ParseError(ar);
                    // Each error points at the signal's RefToMessageId read so far, unless it
                    // carries its own refToMessageInError. An Error that comes before MessageInfo
                    // therefore gets an empty reference.
                    @as.P(aj);
                    string ba = GetAttributeValue(ar, "refToMessageInError", false);
                    if (!StringUtil.al(ba))
                    {
                        @as.P(ba);
                    }
                    ErrorList.Add(@as);
                    @as.M(false);
                    this.Log(2, "\t@errorCode: " + @as.H() + ", @severity: " + SeverityToText(@as.i()) + ", Description: " + @as.g());
                }
                else if (ar.a("PullRequest"))
                {
                    messageFlags |= 1;
                    al = true;
                    this.ParsePullRequest(aa, ar);
                }
                else if (ar.a("Receipt"))
                {
                    am++;
                    messageFlags |= 4;
                    an = this.ParseReceipt(aa, ar, af, am);
                }
                else
                {
                    this.Log(2, "Unknown element " + ar.S());
                }
            }
            if (ak)
            {
                errorMessageId = ag;
                errorTimestamp = ai;
            }
            else if (al)
            {
                pullMessageId = ag;
                pullTimestamp = ai;
            }
            else
            {
                receiptId = ag;
                receiptTimestamp = ai;
                // Only in the receipt case is the last parsed receipt given the signal's
                // RefToMessageId, through g().
                if (an != null)
                {
                    an.g(aj);
                }
            }
        }
        /// <summary>
        /// Clears only the UserMessage fields. Signal results, flags and settings are left
        /// unchanged.
        /// </summary>
        private void ClearUserMessage()
        {
            messageId = "";
            originalMessageId = "";
            messageTimestamp = "";
            refToMessageId = "";
            fromParty.g();
            toParty.g();
            agreementRef = "";
            agreementRefType = "";
            agreementRefPMode = "";
            service = "";
            serviceType = "";
            action = "";
            conversationId = "";
            PropertyList.Clear();
            PartList.Clear();
        }
        /// <summary>
        /// Messages above the current log level are dropped; for example, a level 2 (DEBUG) message
        /// is dropped while LogLevel is 1. Kept messages are appended to the store's ".log" output
        /// when the engine's eJ("log") check holds, and are always passed to WriteLog with the
        /// component name as a prefix.
        /// </summary>
        protected internal void Log(int aa, string ab)
        {
            if (aa <= this.LogLevel2())
            {
                if (this.MessageStore() != null && Engine2().eJ("log"))
                {
                    Storage.q(".log", "[" + LogLevelName(aa) + "]" + ab + "\r\n");
                }
                this.WriteLog(LogLevelName(aa), "[" + this.componentName + "]" + ab);
            }
        }
        /// <summary>
        /// Returns an empty string for a missing optional child. A missing required child throws
        /// 1201 from GetChildElement.
        /// </summary>
        protected internal string GetElementText(NativeAttributeItem aa, string ab, bool af)
        {
            NativeAttributeItem ag = this.GetChildElement(aa, ab, af);
            if (ag == null)
            {
                return "";
            }
            return ag.yq();
        }
        protected internal NativeAttributeItem GetChildElement(NativeAttributeItem aa, string ab, bool af)
        {
            NativeAttributeItem ag = aa.yS(ab);
            // The non-short-circuit & gives the same result here as &&, since both operands are
            // plain booleans.
            if (ag == null & af)
            {
                throw new CryptoException(1201, "The " + ab + " element is REQUIRED.");
            }
            return ag;
        }
        /// <summary>
        /// Uses the first attribute in the element's dlx list whose g() check matches the name. A
        /// missing required attribute throws 1201; a missing optional one gives an empty string.
        /// </summary>
        protected internal string GetAttributeValue(NativeAttributeItem aa, string ab, bool af)
        {
            NativeRecordItem ag = null;
            for (int ai = 0; ai < aa.dlx.Count; ai++)
            {
                if (((NativeRecordItem)aa.dlx[ai]).g(ab))
                {
                    ag = (NativeRecordItem)aa.dlx[ai];
                    break;
                }
            }
            if (ag == null & af)
            {
                throw new CryptoException(1201, "The " + ab + " attribute is REQUIRED.");
            }
            if (ag == null)
            {
                return "";
            }
            return ag.c();
        }
        public static string LogLevelName(int aa)
        {
            switch (aa)
            {
                case 2:
                    return "DEBUG";
                case 1:
                    return "INFO";
                case 0:
                    return "ERROR";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Only "failure" maps to 1. "warning" and any unrecognised or empty text map to 0, so
        /// CheckReceiveErrors treats unknown severities as warnings when AllowWarnings is on.
        /// </summary>
        public static int SeverityFromText(string aa)
        {
            if (EdiText.u(aa, "warning"))
            {
                return 0;
            }
            if (EdiText.u(aa, "failure"))
            {
                return 1;
            }
            return 0;
        }
        public static string SeverityToText(int aa)
        {
            switch (aa)
            {
                case 0:
                    return "WARNING";
                case 1:
                    return "FAILURE";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Reads values from aa.AQ() until a negative value, 13 or 10. After 13, one more value is
        /// read and dropped, which consumes the LF of a CRLF pair. Each value is appended as the
        /// char with that code, and the line ending is not included.
        /// </summary>
        protected internal static string ReadLine(DataStream aa)
        {
            System.Text.StringBuilder ab = new System.Text.StringBuilder();
            for (int af = aa.AQ(); af >= 0; af = aa.AQ())
            {
                if (af == 13)
                {
                    aa.AQ();
                    break;
                }
                if (af == 10)
                {
                    break;
                }
                ab.Append((char)af);
            }
            return ab.ToString();
        }
        /// <summary>
        /// Does nothing here, so log text reaches no handler unless a subclass overrides it.
        /// </summary>
        public virtual void WriteLog(string aa, string ab)
        {
        }
        /// <summary>
        /// Forwards byte content to WriteLog as text only when WriteLogFilesToEvent is on.
        /// </summary>
        public void WriteLogBytes(string aa, byte[] ab)
        {
            if (writeLogFilesToEvent)
            {
                this.WriteLog(aa, StringUtil.bx(ab));
            }
        }
        /// <summary>
        /// Ignores its arguments and passes the current signing certificate to the engine through
        /// x.
        /// </summary>
        public virtual void OnPartProperty(string aa, string ab, string af, string ag)
        {
            this.Engine.x(SigningCertificate2());
        }
        /// <summary>
        /// Ignores its arguments and passes the current payload certificate to the engine through
        /// W.
        /// </summary>
        public virtual void OnPartPropertyBytes(string aa, string ab, string af, byte[] ag)
        {
            this.Engine.W(PayloadCertificate2());
        }
        public virtual void OnPartPropertyFlags(string aa, string[] ab, string af, bool[] ag)
        {
        }
        public void SetEbPrefix(string aa)
        {
            ebPrefix = aa;
        }
        public string EbPrefix()
        {
            return this.ebPrefix;
        }
        public void SetSoapPrefix(string aa)
        {
            this.soapPrefix = aa;
        }
        public string SoapPrefix2()
        {
            return this.soapPrefix;
        }
        public void SetPendingText(string aa)
        {
            Storage.W(aa);
        }
        public string LogDirectory()
        {
            return Storage.x();
        }
        public string LogFileName()
        {
            return Storage.H();
        }
        /// <summary>
        /// Appends a file name for the key ab to aa and returns true, or returns false when no name
        /// applies. "AS4From" uses the first From party id with ':' replaced by '_', or an
        /// EbmsUtil.c() value when there are no ids. "MessageId" generates and stores an id when
        /// messageId is unset. The id loses one leading '&lt;' and one trailing '&gt;' and is
        /// encoded inside braces; for example, "&lt;a@b&gt;" becomes "{" plus the encoded "a@b"
        /// plus "}".
        /// </summary>
        public virtual bool ResolveDuplicateKey(HeaderWriter aa, string ab)
        {
            if (StringUtil.hm(ab, "AS4From"))
            {
                if (fromParty.W() > 0)
                {
                    string ag = fromParty.P(0);
                    ag = ag.Replace(":", "_");
                    aa.dQ(ag);
                }
                else
                {
                    aa.dQ(EbmsUtil.c());
                }
                return true;
            }
            string af = null;
            if (StringUtil.hm(ab, "MessageId"))
            {
                if (StringUtil.al(messageId))
                {
                    messageId = GenerateMessageId();
                }
                af = messageId;
            }
            if (StringUtil.hm(ab, "receiptMessageId"))
            {
                af = receiptId;
            }
            if (!StringUtil.al(af))
            {
                int ai = 0;
                if (af.Length > 0 && af[0] == '<')
                {
                    ++ai;
                }
                int aj = af.Length;
                if (af[aj - 1] == '>')
                {
                    --aj;
                }
                af = StringUtil.c(af, ai, aj);
                aa.dQ("{" + FileNameEncoder.H(af) + "}");
                return true;
            }
            return false;
        }
        public string TempFileName()
        {
            return tempFileName;
        }
        public void TempFileName(string aa)
        {
            tempFileName = aa;
        }
        public string PullMessageId()
        {
            return pullMessageId;
        }
        public bool CompressXmlPayloads()
        {
            return compressXmlPayloads;
        }
        public void CompressXmlPayloads(bool aa)
        {
            compressXmlPayloads = aa;
        }
        public string IdRight()
        {
            return this.idRight;
        }
        public override int LogLevel2()
        {
            return logLevel;
        }
        /// <summary>
        /// Accepts only 0 (ERROR), 1 (INFO) or 2 (DEBUG); anything else throws 1223 and leaves the
        /// level unchanged. A valid level is also forwarded to the engine.
        /// </summary>
        public override void SetLogLevel(int aa)
        {
            if (aa < 0 || aa > 2)
            {
                throw new CryptoException(1223, "Only 0, 1 or 2 is valid for log level.");
            }
            logLevel = aa;
            if (Engine2() != null)
            {
                Engine2().ed(aa);
            }
        }
        public void RequireEncryption2(bool aa)
        {
            requireEncryption = aa;
        }
        public void RequireSignature2(bool aa)
        {
            requireSignature = aa;
        }
        public void SetOptionString(string aa)
        {
            optionString = aa;
        }
        public void SetProcessingMode(int aa)
        {
            processingMode = aa;
        }
        public void SetPendingValue(string aa)
        {
            pendingValue = aa;
        }
        public void UseNonce(bool aa)
        {
            useNonce = aa;
        }
    }
}
