/*
 * Sends AS2 messages over HTTP and checks the MDN receipts that come back. BuildMessage collects
 * the document, any attachments or a certificate-exchange body, then signs, encrypts or compresses
 * it through CryptoEngine and records the MIC of what was sent. Send passes that stream to
 * Transmit, which posts it and hands the reply to VerifyMdn. An asynchronous MDN instead enters
 * through ParseMdn or LoadMdnFile and is then checked with the same VerifyMdn. Shared fields carry
 * state between these steps: MessageId, OriginalMic, micAlgorithm, ReceivedMessage and
 * OutgoingHeaders. A resend mode stores each built message under a key in a directory and later
 * posts only the bytes the server still lacks.
 */
using System;
using System.IO;

namespace DataAccess{
  internal partial class As2Sender:ComponentBase, IEbmsSettings, IEventSink2, IProtocolContext{
    /// <summary>
    /// Text bytes of the MIC for the last outgoing message, without the algorithm suffix.
    /// CheckMdnDisposition compares their string form with the MIC value in the receipt, and
    /// micAlgorithm records which hash produced them. BuildMessage nulls this at the start of every
    /// build. PostToFile, Transmit and ResendStoredMessage fill it from
    /// CryptoEngine.GetEncodedBytes when it is still null afterwards.
    /// </summary>
    protected internal byte[] OriginalMic;
    /// <summary>
    /// Receipt being checked. ParseMdn sets it for an asynchronous MDN and Transmit sets it from
    /// the HTTP reply. VerifyMdn and CheckMdnDisposition read it.
    /// </summary>
    protected internal GisbReceipt ReceivedMessage;
    /// <summary>
    /// When true, request headers are written to a ".headers" log and the ".req" capture holds only
    /// the body.
    /// </summary>
    private bool logHeadersToSeparateFile;
    protected internal LogFileWriter Logger;

    /// <summary>
    /// 0 sends uncompressed and 1 compresses. SetCompressionFormat rejects any other value, but
    /// this public field can also be written directly.
    /// </summary>
    public int CompressionFormat;
    /// <summary>
    /// Certificate used to verify receipt signatures. VerifyMdn overwrites it with the signer
    /// certificate the verifier reports, so after a signed MDN it holds that signer, which may be
    /// null.
    /// </summary>
    public CertificateHandle PrimaryCert;
    private CertificateHandle secondaryCert;
    /// <summary>
    /// When 1, SetReceiptSignerCert stores into secondaryCert instead of PrimaryCert. It is set
    /// through the "ReceiptSignerCertType" setting.
    /// </summary>
    private int receiptSignerCertType;
    private bool hashLogNames;
    /// <summary>
    /// True only when a caller gave a complete message id to SetMessageId. Every generated or
    /// regenerated id clears it.
    /// </summary>
    protected internal bool messageIdIsExplicit;
    private bool binarySignature;
    protected internal bool ApplyBase64Encoding;
    private bool acceptAnySignerCert;
    /// <summary>
    /// When 1, SetCertificate and GetCertificate work on the base class's sslServerCert slot
    /// instead of the base client certificate.
    /// </summary>
    private int sslAcceptServerCertType;
    /// <summary>
    /// Reused multipart builder. BuildAttachmentsStream fills its parts for each message and clears
    /// them again when it finishes.
    /// </summary>
    private MultipartMessage attachmentMessage;
    protected internal SmimeMessageBuilder CryptoEngine;
    /// <summary>
    /// Temp file that BufferPayload creates when EncodeToTempDir is set. PostToFile and Transmit
    /// delete it once the send is over.
    /// </summary>
    private TempFile encodeTempFile;
    /// <summary>
    /// Byte count read by the last BufferPayload call. PostToFile uses it as the Content-Length
    /// value.
    /// </summary>
    private long encodedLength;
    /// <summary>
    /// 0 for an ordinary document, 1 for a certificate-exchange request, 2 for a response. Only the
    /// "PostToFile" setting changes it, and it puts the value back to 0 afterwards.
    /// </summary>
    private int cemMode;
    private bool allowMdnWarnings;
    private bool normalizeMic;
    private bool acceptAnyHashAlgorithm;
    /// <summary>
    /// Created by VerifyMdn for each signed receipt. If one exists, SetReceiptSignerCert pushes its
    /// updated certificate list into it. Reset drops it.
    /// </summary>
    private CmsStreamFilter signatureVerifier;
    private EventSink eventSink;
    /// <summary>
    /// Hash code for OriginalMic: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512, 0
    /// none. SetOriginalMic, GetOriginalMicString, SelectMicAlgorithm and CheckMdnDisposition all
    /// share this numbering, and it is passed to CryptoEngine.WrapStream.
    /// </summary>
    private int micAlgorithm;
    /// <summary>
    /// Copies of the HTTP reply, filled by ForwardResponseBody and ForwardResponseHeaders. Transmit
    /// creates the header buffer on every send, but the body buffer only when an InSitu test
    /// request is active. WriteInSituFile reads both.
    /// </summary>
    protected internal ByteBuilder ResponseBodyBuffer, ResponseHeaderBuffer;
    protected InSituRequest InSituTestRequest;
    protected InSituTestRunner InSituInfo;
    /// <summary>
    /// True only while VerifyMdn is handling an asynchronous MDN. WriteInSituFile uses it to choose
    /// what status content to write.
    /// </summary>
    private bool asyncMdnMode;

    public MimeContent OutgoingDocument=new MimeContent();
    private CertificateExchangeMessage cemMessage=new CertificateExchangeMessage();
    private string statusText="", statusDetail="";
    protected internal bool ProcessingEnabled=true;
    /// <summary>
    /// The default options name sha-256 before sha1. So when no SignatureAlgorithm is set,
    /// DetectMicAlgorithm picks sha-256.
    /// </summary>
    public string As2From="", As2To="", As2Version="1.2", DispositionNotificationTo="", DispositionNotificationOptions="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1", ReceiptDeliveryOption="", MultipartContentType="";
    protected internal GisbReceipt PendingMessage=new GisbReceipt();
    /// <summary>
    /// Log level list that IsLogLevelEnabled matches by substring. The default "all" turns every
    /// level on.
    /// </summary>
    private string logOptions=LogLevelAll;
    public string SignatureAlgorithm="", EncryptionCertPath="", ResendDirectory="";
    /// <summary>
    /// Extra MimeBodyPart items. When the list is not empty, BuildMessage sends a multipart/related
    /// body with the document as its first part.
    /// </summary>
    private ObjectList3 attachments=new ObjectList3();
    /// <summary>
    /// Id used by the previous build. BuildMessage gives the message a new local part when
    /// MessageId still equals this, so a repeated send never reuses an id.
    /// </summary>
    private string lastMessageId="";
    public string EncodedMessageId="", MessageId="";
    private bool quoteEncodedMessageId=true;
    /// <summary>
    /// Parallel lists of user headers: entry i of one list pairs with entry i of the other.
    /// FindHeaderIndex searches the names without regard to case.
    /// </summary>
    private ObjectList3 headerNames=new ObjectList3(), headerValues=new ObjectList3();
    public string Subject="";
    protected internal string DebugInfo="", As2FromHeaderName="AS2-From", As2ToHeaderName="AS2-To", As2VersionHeaderName="AS2-Version", EdiintFeaturesHeaderName="EDIINT-Features", EdiintFeatures="CEM, multiple-attachments, AS2-Reliability";
    /// <summary>
    /// Sized for exactly the sixteen names InitReservedHeaders writes. Adding another name there
    /// without growing the array throws IndexOutOfRangeException.
    /// </summary>
    private string[] reservedHeaderNames=new string[16];
    protected internal string OutgoingHeaders="";
    /// <summary>
    /// Base file name of the stored message in ResendDirectory. While it is empty, the next
    /// ResendStoredMessage stores a new message instead of resuming one.
    /// </summary>
    private string resendFileKey="", encodeTempDir="";
    private bool sendContentTransferEncoding=true, includeHeaders=true;
    private string messageHeaders="", customData="";
    private bool useQuotesInHeaders=true;
    private string requiredSignatureAlgorithms="", rsaHashAlgorithm="sha256", mgf1HashAlgorithm="", oaepParams="";
    protected internal string InSituMyId="", InSituDataDir="", InSituRequestDir="", InSituLogDir="", InSituStatusDir="", InSituArchiveDir="", InSituPayloadDir="";

    /// <summary>
    /// Tokens matched by IsLogLevelEnabled. Each one guards one group of log writes: status lines
    /// (.log), errors (.err), request capture (.req), payload capture (.dat), receipt copies (.mdn)
    /// and the resend key (.etag).
    /// </summary>
    protected internal static string LogLevelAll="all";
    protected internal static string LogLevelStatus="status";
    protected internal static string LogLevelErrors="errors";
    protected internal static string LogLevelRequest="request";
    protected internal static string LogLevelPayload="payload";
    protected internal static string LogLevelMdn="mdn";
    protected internal static string LogLevelEtag="etag";

    public As2Sender(object owner, object context) : base(owner, context){
      // Events reach a listener only when the owner implements EventSink. Otherwise every Forward*
      // override drops them.
      if(owner is EventSink) eventSink=(EventSink)owner;
      Logger=new LogFileWriter(this);
      attachmentMessage=new MultipartMessage(null, context);
      CryptoEngine=new SmimeMessageBuilder(context);
      // An id exists from construction on, so a send without SetMessageId still carries a
      // Message-Id header.
      GenerateMessageId();
      // Reserved names are taken from the header-name fields as they stand at this point.
      InitReservedHeaders();
      SetHttpVersion("1.1");
      SetUserAgent("IPWorks EDI AS2Sender Component - www.vendor.example");
      // 262144 bytes is 256 KiB.
      SetBufferSize(262144);
      Logger.SetFileNamePattern("%Timestamp%-sent");
    }

    /// <summary>
    /// The names written here are never copied from the user header lists by BuildMessageHeaders.
    /// This class writes them itself, or ApplyStandardHeaders routes them to HTTP setters. The AS2
    /// names are read from the header-name fields at call time, so changing those fields later
    /// leaves the old names in the array.
    /// </summary>
    protected internal virtual void InitReservedHeaders(){
      int index=0;
      reservedHeaderNames[index++]="Accept";
      reservedHeaderNames[index++]="From";
      reservedHeaderNames[index++]="Referer";
      reservedHeaderNames[index++]="Pragma";
      reservedHeaderNames[index++]="Date";
      reservedHeaderNames[index++]=As2ToHeaderName;
      reservedHeaderNames[index++]=As2FromHeaderName;
      reservedHeaderNames[index++]=As2VersionHeaderName;
      reservedHeaderNames[index++]=EdiintFeaturesHeaderName;
      reservedHeaderNames[index++]="Subject";
      reservedHeaderNames[index++]="Message-Id";
      reservedHeaderNames[index++]="Disposition-Notification-To";
      reservedHeaderNames[index++]="Disposition-Notification-Options";
      reservedHeaderNames[index++]="Receipt-Delivery-Option";
      reservedHeaderNames[index++]="Host";
      reservedHeaderNames[index++]="Content-Length";
    }

    /// <summary>
    /// Restores the per-message fields to their defaults and creates a fresh message id.
    /// logOptions, micAlgorithm, PrimaryCert, secondaryCert, the attachments list, the InSitu
    /// directories and flags such as hashLogNames are left as they are.
    /// </summary>
    public override void Reset(){
      base.ResetProperties();
      InSituTestRequest=null;
      OriginalMic=null;
      OutgoingDocument=new MimeContent();
      As2From="";
      As2To="";
      As2Version="1.2";
      DispositionNotificationTo="";
      DispositionNotificationOptions="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
      ReceiptDeliveryOption="";
      CompressionFormat=0;
      ReceivedMessage=null;
      lastMessageId="";
      SignatureAlgorithm="";
      MessageId="";
      messageIdIsExplicit=false;
      Subject="";
      resendFileKey="";
      encodeTempDir="";
      SetPostData(null);
      statusText="";
      statusDetail="";
      headerNames=new ObjectList3();
      headerValues=new ObjectList3();
      // Only the reused multipart builder is emptied here; the attachments list keeps its items.
      attachmentMessage.ClearAllParts();
      sendContentTransferEncoding=true;
      includeHeaders=true;
      messageHeaders="";
      // A new id is made rather than leaving MessageId empty, which BuildMessageHeaders would
      // write as "<>".
      GenerateMessageId();
      Logger.SetFileNamePattern("%Timestamp%-sent");
      CryptoEngine.Reset();
      signatureVerifier=null;
    }

    public void SetAs2From(string value){As2From=value;}
    public void SetAs2To(string value){As2To=value;}

    public string GetAs2Version(){return As2Version;}
    public void SetAs2Version(string value){As2Version=value;}

    public int GetCompressionFormat(){return CompressionFormat;}
    public void SetCompressionFormat(int value){
      // Only 0 and 1 are accepted; for example, 2 throws code 511.
      if(value!=0 && value!=1) throw new EdiException(511, "Unsupported compression format.");
      CompressionFormat=value;
    }

    public MimeContent GetOutgoingDocument(){return OutgoingDocument;}
    public string GetEncryptionAlgorithm(){return CryptoEngine.GetCipherName();}
    public void SetEncryptionAlgorithm(string value){CryptoEngine.SetEncryptionAlgorithm(value);}

    public void SetLoggerPath(string value){Logger.SetDirectoryPattern(value);}

    public string GetLogOptions(){return logOptions;}
    public void SetLogOptions(string value){logOptions=value;}

    /// <summary>
    /// "all" anywhere in logOptions turns on every level; otherwise the token must occur somewhere
    /// in logOptions. With "status,errors", LogLevelStatus is on and LogLevelMdn is off. Because
    /// the test is by substring, any option text that contains "all" counts as all.
    /// </summary>
    protected internal bool IsLogLevelEnabled(string value){return logOptions.IndexOf(LogLevelAll, System.StringComparison.Ordinal)!=-1 || !(logOptions.IndexOf(value, System.StringComparison.Ordinal)==-1);}
    public string EncryptionCertFile(){return EncryptionCertPath;}

    /// <summary>
    /// Treats the value as a directory. It is resolved to a full path, given a trailing separator
    /// and created if it does not exist, so "certs" becomes the full path of certs plus the
    /// separator. An empty value clears the setting. Any failure is rethrown as code 614.
    /// BuildMessage passes this path on only when a receipt delivery option is also set.
    /// </summary>
    public void SetEncryptionCertFile(string value){
      EncryptionCertPath="";
      if(value.Equals("")) return;
      try {
        EncryptionCertPath=(new TempFile(value)).GetFullPath();
        if(!EncryptionCertPath.EndsWith(TempFile.GetSeparator().ToString() ?? "", System.StringComparison.Ordinal)) EncryptionCertPath+=TempFile.GetSeparator().ToString();
        if(!(new TempFile(EncryptionCertPath)).Exists()) (new TempFile(EncryptionCertPath)).CreateDirectory();
      } catch(Exception ex){
        throw new EdiException(614, EdiException.Describe(ex));
      }
    }

    public string GetReceiptDeliveryOption(){return ReceiptDeliveryOption;}
    public void SetReceiptDeliveryOption(string value){ReceiptDeliveryOption=value;}

    public string GetDispositionOptions(){return DispositionNotificationOptions;}

    /// <summary>
    /// Short hash names, in any case, expand to the full option string naming just that hash. For
    /// example, "SHA-1" becomes the string ending "signed-receipt-micalg=optional, sha1". Any other
    /// value is stored as it is. That lets ResendStoredMessage restore a full option string read
    /// from an .info file.
    /// </summary>
    public void SetDispositionOptionsFromHash(string value){
      if(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1")) value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
      else if(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5")) value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
      else if(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256")) value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
      else if(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384")) value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
      else if(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512")) value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
      else if(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224")) value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
      DispositionNotificationOptions=value;
    }

    public void SetDispositionNotificationTo(string value){DispositionNotificationTo=value;}
    public virtual string GetMessageId(){return MessageId;}

    public void SetMessageId(string value){
      // Cleared first, so only the verbatim branch leaves it true.
      messageIdIsExplicit=false;
      if(value.Equals("")){
        RegenerateMessageId();
        return;
      }
      if(value.StartsWith("@", System.StringComparison.Ordinal)){
        value=StringUtil2.Tail(value, 1);
        char[] invalidChars={'"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n'};
        for(int i=0; i<invalidChars.Length; i++)
          value=value.Replace(invalidChars[i], '_');
        // RegenerateMessageId next swaps everything before the '@' for a unique id, so only the
        // domain built here survives.
        MessageId="x@"+value;
        RegenerateMessageId();
      }
      else{
        MessageId=value;
        messageIdIsExplicit=true;
      }
    }

    /// <summary>
    /// Parses text in the form GetOriginalMicString writes: CRLF-separated lines of "value,
    /// algorithm". The suffix sets micAlgorithm and the text before it becomes OriginalMic. For
    /// example, "abc=, sha-256" gives micAlgorithm 4 and OriginalMic "abc=". A later line
    /// overwrites an earlier one, and an unknown suffix throws 524. An empty value clears the MIC
    /// but leaves micAlgorithm as it was.
    /// </summary>
    public void SetOriginalMic(string value){
      if(value.Equals("")){OriginalMic=null; return;}
      TokenReader lines=new TokenReader(value, "\r\n");
      while(lines.HasMore()){
        string line=lines.Next();
        // The suffix test is case-sensitive, while the cut position is found in a lowercased copy.
        // The two agree for lowercase input.
        if(line.EndsWith(", sha1", System.StringComparison.Ordinal)){micAlgorithm=1;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha1", System.StringComparison.Ordinal)));}
        else if(line.EndsWith(", sha-1", System.StringComparison.Ordinal)){micAlgorithm=1;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-1", System.StringComparison.Ordinal)));}
        else if(line.EndsWith(", md5", System.StringComparison.Ordinal)){micAlgorithm=2;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", md5", System.StringComparison.Ordinal)));}
        else if(line.EndsWith(", sha-256", System.StringComparison.Ordinal)){micAlgorithm=4;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-256", System.StringComparison.Ordinal)));}
        else if(line.EndsWith(", sha-384", System.StringComparison.Ordinal)){micAlgorithm=5;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-384", System.StringComparison.Ordinal)));}
        else if(line.EndsWith(", sha-512", System.StringComparison.Ordinal)){micAlgorithm=6;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-512", System.StringComparison.Ordinal)));}
        else if(line.EndsWith(", sha-224", System.StringComparison.Ordinal)){micAlgorithm=3;OriginalMic=StringUtil2.GetBytes(StringUtil2.Slice(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-224", System.StringComparison.Ordinal)));}
        else{
          string message="Unrecognized or absent hashing algorithm name in MIC value "+line;
          throw new EdiException(524, message);
        }
      }
    }

    /// <summary>
    /// Inverse of SetOriginalMic. Adds the algorithm name and a CRLF to the MIC text, so "abc="
    /// with code 1 gives "abc=, sha1\r\n". Returns "" when there is no MIC, and the bare value when
    /// micAlgorithm is 0. ResendStoredMessage writes this result into the .info file.
    /// </summary>
    public string GetOriginalMicString(){
      string result="";
      if(OriginalMic!=null){
        result+=StringUtil2.GetString(OriginalMic);
        if(micAlgorithm==2) result+=", md5\r\n";
        else if(micAlgorithm==1) result+=", sha1\r\n";
        else if(micAlgorithm==4) result+=", sha-256\r\n";
        else if(micAlgorithm==5) result+=", sha-384\r\n";
        else if(micAlgorithm==6) result+=", sha-512\r\n";
        else if(micAlgorithm==3) result+=", sha-224\r\n";
      }
      return result;
    }

    /// <summary>
    /// Which slot is filled depends on ReceiptSignerCertType. A verifier that already exists is
    /// given a new list: the primary and secondary certificates, or, when neither is set, the first
    /// CryptoEngine recipient. VerifyMdn uses the same rule.
    /// </summary>
    public void SetReceiptSignerCert(CertificateHandle value){
      if(receiptSignerCertType==1){secondaryCert=value;}
      else{PrimaryCert=value;}
      if(signatureVerifier!=null){
        ObjectList3 certificates=new ObjectList3();
        if(PrimaryCert!=null || secondaryCert!=null){
          if(PrimaryCert!=null) certificates.Add(PrimaryCert);
          if(secondaryCert!=null) certificates.Add(secondaryCert);
        }
        else{
          if(CryptoEngine.GetRecipients().Count>0) certificates.Add(CryptoEngine.GetRecipients()[0]);
        }
        signatureVerifier.SetCertificates(certificates);
      }
    }

    /// <summary>
    /// With SSLAcceptServerCertType 1, the value becomes the accepted server certificate instead of
    /// the client certificate.
    /// </summary>
    public override void SetCertificate(CertificateHandle value){
      if(sslAcceptServerCertType==1){base.sslServerCert=value;}
      else{base.SetCertificate(value);}
    }

    public override CertificateHandle GetCertificate(){
      if(sslAcceptServerCertType==1){return base.sslServerCert;}
      else{return base.GetCertificate();}
    }

    /// <summary>
    /// Loads an asynchronously received MDN without verifying it; the caller runs VerifyMdn
    /// afterwards. The partner ids are swapped: the MDN's AS2-From becomes As2To, because the
    /// receipt travels back from the partner. MessageId becomes the original id the MDN refers to,
    /// ready for the id check. A parse failure is logged according to logOptions and rethrown as
    /// code 611, and an empty id also gives 611.
    /// </summary>
    public void ParseMdn(GisbReceipt value){
      ReceivedMessage=value;
      try {
        ObjectList3 headers=new ObjectList3();
        HeaderParser2.Parse(headers, ReceivedMessage.GetHeaders());
        As2To=UnquoteHeaderValue(CmsMessage.GetHeaderValue(headers, As2FromHeaderName));
        As2From=UnquoteHeaderValue(CmsMessage.GetHeaderValue(headers, As2ToHeaderName));
        // InSitu setup must come after the swap, because GetInSituRequest looks the test up by
        // As2To and As2From.
        if(InSituMyId != null && InSituMyId.Length > 0) InitInSitu();
        MessageId=ReceivedMessage.GetOriginalMessageId();
        // With HashLogNames, the log-name token is the SHA-1 form of the id.
        if(hashLogNames){EncodedMessageId=HashMessageId(MessageId);}
      } catch(Exception ex){
        // A log file is created only when a log directory is configured and no file is open yet.
        if(!Logger.IsDirectoryEmpty() && !Logger.HasPath()) Logger.CreateLogFile();
        string message="Could not parse incoming message as an MDN: "+EdiException.Describe(ex);
        if(IsLogLevelEnabled(LogLevelStatus)) Logger.WriteText(".log", message);
        if(IsLogLevelEnabled(LogLevelErrors)) Logger.WriteText(".err", message);
        if(IsLogLevelEnabled(LogLevelMdn)){
          Logger.WriteBytes(".mdn", StringUtil2.EncodeText(ReceivedMessage.GetHeaders()+"\r\n"));
          Logger.WriteBytes(".mdn", ReceivedMessage.GetContent());
        }
        string error="Message was not a valid Message Disposition Notification.";
        throw new EdiException(611, error);
      }

      if(MessageId==null || MessageId.Equals("")){
        string message="Could not parse Message Id in MDN.";
        if(!Logger.IsDirectoryEmpty() && !Logger.HasPath()) Logger.CreateLogFile();
        if(IsLogLevelEnabled(LogLevelStatus)) Logger.WriteText(".log", message);
        if(IsLogLevelEnabled(LogLevelErrors)) Logger.WriteText(".err", message);
        if(IsLogLevelEnabled(LogLevelMdn)){
          Logger.WriteBytes(".mdn", StringUtil2.EncodeText(ReceivedMessage.GetHeaders()+"\r\n"));
          Logger.WriteBytes(".mdn", ReceivedMessage.GetContent());
        }
        string error="Was not able to find a MessageId.";
        throw new EdiException(611, error);
      }
    }

    public ObjectList3 GetSigningCerts(){
      return CryptoEngine.GetRecipients();
    }

    public string GetSignatureAlgorithm(){
      return SignatureAlgorithm;
    }

    /// <summary>
    /// A normalization error becomes code 601. A non-empty result also rewrites
    /// DispositionNotificationOptions to ask for the same MIC algorithm, so custom options must be
    /// set after this call.
    /// </summary>
    public void SetSignatureAlgorithm(string value){
      try {
        SignatureAlgorithm=EdiHelper.NormalizeAlgorithm(value);
      } catch(EdiException){
        throw new EdiException(601, "Unsupported signature algorithm.");
      }
      if(SignatureAlgorithm.Length>0){
        SetDispositionOptionsFromHash(SignatureAlgorithm);
      }
    }

    public CertificateHandle GetSigningCert(){
      return CryptoEngine.GetSigningCertificate();
    }

    /// <summary>
    /// Null turns signing off. A non-null certificate without a private key throws 10223.
    /// </summary>
    public void SetSigningCert(CertificateHandle value){
      if(value!=null && !value.HasPrivateKey())
        throw new EdiException(10223, "SigningCert must have a private key.");
      CryptoEngine.SetSigningCertificate(value);
    }

    public bool GetAcceptAnySignerCert(){
      return acceptAnySignerCert;
    }

    public void SetAcceptAnySignerCert(bool value){
      acceptAnySignerCert=value;
    }

    /// <summary>
    /// Maps to the same CryptoEngine switch as the "UsePSS" setting.
    /// </summary>
    public void SetUsePss(bool value){
      CryptoEngine.SetOmitAuthAttributes(value);
    }

    public void SetUseOaep(bool value){
      CryptoEngine.SetUseOaepPadding(value);
    }

    public string GetSubject(){
      return Subject;
    }

    public void SetSubject(string value){
      Subject=value;
    }

    public ObjectList3 GetAttachmentList(){
      return attachments;
    }

    public void SetResendFileKey(string value){
      resendFileKey=value;
    }

    public void SetResendDirectory(string value){
      ResendDirectory=value;
    }

    public string GetLogFilename(){
      return Logger.GetFileNamePattern();
    }

    public void SetLogFilename(string value){
      Logger.SetFileNamePattern(value);
    }

    public void SetRsaHashAlgorithm(string value){
      rsaHashAlgorithm=value;
    }

    public string GetRsaHashAlgorithm(){
      return rsaHashAlgorithm;
    }

    public string GetMgf1HashAlgorithm(){
      return mgf1HashAlgorithm;
    }

    public void SetMgf1HashAlgorithm(string value){
      mgf1HashAlgorithm=value;
    }

    public void SetOaepParams(string value){
      oaepParams=value;
    }

    public string GetOaepParams(){
      return oaepParams;
    }

    /// <summary>
    /// Both halves are new unique ids, giving "u1@u2".
    /// </summary>
    private void GenerateMessageId(){
      string localPart=StringUtil2.NewUniqueId();
      string domainPart=StringUtil2.NewUniqueId();
      MessageId=localPart+"@"+domainPart;
      messageIdIsExplicit=false;
    }

    private void RegenerateMessageId(){
      try {
        string localPart=StringUtil2.NewUniqueId();
        MessageId=localPart+StringUtil2.Tail(MessageId, MessageId.IndexOf('@'));
        messageIdIsExplicit=false;
      } catch(Exception){
        GenerateMessageId();
      }
    }

    /// <summary>
    /// This and the Forward* methods below pass the event on only when the constructor found an
    /// EventSink owner.
    /// </summary>
    public override void ForwardError(int code, string message){
      if(eventSink!=null){
        eventSink.FireError(code, message);
      }
    }

    public override void ForwardNotice(int code, string message){
      if(eventSink!=null){
        eventSink.FireNotice(code, message);
      }
    }

    public override void ForwardWarning(int code, string message){
      if(eventSink!=null){
        eventSink.FireWarning(code, message);
      }
    }

    public override void ForwardSignal(string name, string message){
      if(eventSink!=null){
        eventSink.FireSignal(name, message);
      }
    }

    public override void ForwardProgressStart(int value){
      if(eventSink!=null){
        eventSink.FireProgressStart(value);
      }
    }

    public override void ForwardProgressEnd(int value){
      if(eventSink!=null){
        eventSink.FireProgressEnd(value);
      }
    }

    public override void ForwardBlockRead(int value, long position, int length, byte[] data){
      if(eventSink!=null){
        eventSink.FireBlockRead(value, position, length, data);
      }
    }

    public virtual void ForwardPayloadLog(string value, byte[] data){
      if(eventSink!=null){
        eventSink.FirePayloadLog(value, data);
      }
    }

    /// <summary>
    /// Base logging always runs. Only the text from "Negotiated SSL parameters" onward also goes to
    /// the status log, and only when this component's connection is the active one.
    /// </summary>
    public override void LogSslParameters(string message){
      base.LogSslParameters(message);
      if(((ConnectionBase)this).Connection!=null && (object)DictionaryUtil.GetActiveConnection()==(object)((ConnectionBase)this).Connection && IsLogLevelEnabled(LogLevelStatus) && message.Contains("Negotiated SSL parameters")){
        int start=message.IndexOf("Negotiated SSL parameters", System.StringComparison.Ordinal);
        message=StringUtil2.Tail(message, start);
        this.Logger.WriteText(".log", "\r\n" + message + "\r\n");
      }
    }

    /// <summary>
    /// Both hooks have empty bodies, so calls to them have no effect.
    /// </summary>
    public void ReservedHookA(string first, string second, bool flagA, bool flagB, bool flagC){}
    public void ReservedHookB(string first, string second, string third, string fourth){}
    public void ForwardPayloadFile(string first, string second, string third, byte[] data){
      if(eventSink!=null){
        eventSink.FirePayloadFile(first, second, third, data);
      }
    }

    /// <summary>
    /// The reply headers are copied into the buffer, plus a line terminator when asked, and then
    /// passed to the base.
    /// </summary>
    public override void ForwardResponseHeaders(byte[] data, bool addTerminator){
      if(ResponseHeaderBuffer!=null){
        ResponseHeaderBuffer.Append(data);
        if(addTerminator){
          ResponseHeaderBuffer.Append(GetLineTerminator());
        }
      }
      base.ForwardResponseHeaders(data, addTerminator);
    }

    /// <summary>
    /// The body copy exists only while ResponseBodyBuffer is set, which Transmit does just for
    /// InSitu tests.
    /// </summary>
    public override void ForwardResponseBody(int length, byte[] data){
      if(ResponseBodyBuffer!=null){
        ResponseBodyBuffer.Append(data);
      }
      base.ForwardResponseBody(length, data);
    }

    /// <summary>
    /// Returns the first name that matches without regard to case, or -1. With duplicate names,
    /// Date and ApplyStandardHeaders use only the first, while BuildMessageHeaders writes every
    /// non-reserved duplicate.
    /// </summary>
    public int FindHeaderIndex(string value){
      for(int i=0; i<headerNames.Count; i++){
        if(StringUtil2.EqualsIgnoreCase(value, (string)headerNames[i])) return i;
      }
      return -1;
    }

    private bool IsReservedHeader(string value){
      for(int i=0; i<reservedHeaderNames.Length; i++){
        if(StringUtil2.EqualsIgnoreCase(value, reservedHeaderNames[i])) return true;
      }
      return false;
    }

    /// <summary>
    /// These four names are reserved, so BuildMessageHeaders skips them. Their values go to the
    /// HTTP request setters instead.
    /// </summary>
    private void ApplyStandardHeaders(){
      int index;

      if((index=FindHeaderIndex("Accept"))!=-1)            SetAccept((string)headerValues[index]);
      if((index=FindHeaderIndex("From"))!=-1)              SetFrom((string)headerValues[index]);
      if((index=FindHeaderIndex("Referer"))!=-1)           SetReferer((string)headerValues[index]);
      if((index=FindHeaderIndex("Pragma"))!=-1)            SetPragma((string)headerValues[index]);
    }

    /// <summary>
    /// With an empty As2ToHeaderName, the AS2 identity headers, Date, Subject and Message-Id are
    /// all left out. Ids containing a space, quote or backslash are quoted, as in AS2-From: "My
    /// Co". Message-Id gets angle brackets. The MDN options and delivery option are added only when
    /// an MDN address is set, and non-reserved user headers follow in order.
    /// </summary>
    public string BuildMessageHeaders(){
      string result="";
      if(!As2ToHeaderName.Equals("")){
        result+=CmsMessage.FormatHeader(As2ToHeaderName, QuoteHeaderValue(As2To));
        result+=CmsMessage.FormatHeader(As2FromHeaderName, QuoteHeaderValue(As2From));
        result+=CmsMessage.FormatHeader(As2VersionHeaderName, As2Version);
        result+=CmsMessage.FormatHeader(EdiintFeaturesHeaderName, EdiintFeatures);
        int index=FindHeaderIndex("Date");
        // A user-supplied Date header takes the place of the current time.
        if(index==-1) result+=CmsMessage.FormatHeader("Date", GetHttpDate());
        else result+=CmsMessage.FormatHeader("Date", (string)headerValues[index]);
        result+=CmsMessage.FormatHeader("Subject", Subject);
        result+=CmsMessage.FormatHeader("Message-Id", "<"+MessageId+">");
      }
      result+=CmsMessage.FormatHeader("Disposition-Notification-To", DispositionNotificationTo);
      if(!DispositionNotificationTo.Equals("")){
        result+=CmsMessage.FormatHeader("Disposition-Notification-Options", DispositionNotificationOptions);
        result+=CmsMessage.FormatHeader("Receipt-delivery-option", ReceiptDeliveryOption);
      }

      for(int i=0; i<headerNames.Count; i++){
        if(!IsReservedHeader((string)headerNames[i])){
          result+=CmsMessage.FormatHeader((string)headerNames[i], (string)headerValues[i]);
        }
      }
      return result;
    }

    /// <summary>
    /// An empty algorithm becomes the first hash named in the MDN options, or sha-256 if none is
    /// named. The result is lowercased because SelectMicAlgorithm matches exact lowercase names.
    /// </summary>
    private void EnsureSignatureAlgorithm(){
      if(SignatureAlgorithm.Equals("")){
        SignatureAlgorithm=DetectMicAlgorithm(DispositionNotificationOptions, "sha-256");
      }
      SignatureAlgorithm=SignatureAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Lowercases the text and returns the hash whose name occurs earliest in it, finding both
    /// hyphenated and unhyphenated spellings. With the default options, sha-256 comes before sha1
    /// and wins. Null, empty or no match returns defaultValue.
    /// </summary>
    public static string DetectMicAlgorithm(string value, string defaultValue){
      if(value==null || value.Length<=0) return defaultValue;
      value=value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      int sha1Index=value.IndexOf("sha1", System.StringComparison.Ordinal);
      if(sha1Index<0) sha1Index=value.IndexOf("sha-1", System.StringComparison.Ordinal);
      int md5Index=value.IndexOf("md5", System.StringComparison.Ordinal);
      int sha256Index=value.IndexOf("sha-256", System.StringComparison.Ordinal);
      if(sha256Index==-1) sha256Index=value.IndexOf("sha256", System.StringComparison.Ordinal);
      int sha384Index=value.IndexOf("sha-384", System.StringComparison.Ordinal);
      if(sha384Index==-1) sha384Index=value.IndexOf("sha384", System.StringComparison.Ordinal);
      int sha512Index=value.IndexOf("sha-512", System.StringComparison.Ordinal);
      if(sha512Index==-1) sha512Index=value.IndexOf("sha512", System.StringComparison.Ordinal);
      int sha224Index=value.IndexOf("sha-224", System.StringComparison.Ordinal);
      if(sha224Index==-1) sha224Index=value.IndexOf("sha224", System.StringComparison.Ordinal);
      // Starting from int.MaxValue makes any found index smaller. When nothing is found, first
      // stays int.MaxValue, equals none of the -1 indexes and falls through to the default.
      int first=sha1Index;
      if(first==-1) first=int.MaxValue;
      if(md5Index!=-1) first=System.Math.Min(first, md5Index);
      if(sha256Index!=-1) first=System.Math.Min(first, sha256Index);
      if(sha384Index!=-1) first=System.Math.Min(first, sha384Index);
      if(sha512Index!=-1) first=System.Math.Min(first, sha512Index);
      if(sha224Index!=-1) first=System.Math.Min(first, sha224Index);

      if(first==-1) return defaultValue;
      if(first==sha1Index) return "sha1";
      if(first==md5Index) return "md5";
      if(first==sha256Index) return "sha-256";
      if(first==sha384Index) return "sha-384";
      if(first==sha512Index) return "sha-512";
      if(first==sha224Index) return "sha-224";
      return defaultValue;
    }

    private void SelectMicAlgorithm(){
      micAlgorithm=0;
      // A MIC is chosen only when signing, or when an MDN is requested with options; && binds
      // tighter than ||. An unknown algorithm name leaves the code at 0.
      if(GetSigningCert()!=null || !DispositionNotificationTo.Equals("") && !DispositionNotificationOptions.Equals("")){
        string algorithm=SignatureAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if(algorithm.Equals("sha1")){micAlgorithm=1; return;}
        if(algorithm.Equals("md5")){micAlgorithm=2; return;}
        if(algorithm.Equals("sha-256")){micAlgorithm=4; return;}
        if(algorithm.Equals("sha-384")){micAlgorithm=5; return;}
        if(algorithm.Equals("sha-512")){micAlgorithm=6; return;}
        if(algorithm.Equals("sha-224")){micAlgorithm=3;}
      }
    }

    /// <summary>
    /// Separator line for the .log file, holding the formatted time and the thread id.
    /// </summary>
    internal static string BuildTimestampLog(){
      string result="";
      result+="---TIMESTAMP "+DateFormatter.x("")+" ["+ArrayUtil.GetThreadId()+"]---\r\n";
      return result;
    }

    internal static string GetHttpDate(){
      // The "r" pattern gives the RFC 1123 form used by HTTP, in UTC with invariant culture.
      return System.DateTime.UtcNow.ToString("r", (System.IFormatProvider)System.Globalization.DateTimeFormatInfo.InvariantInfo);
    }

    /// <summary>
    /// Checks in this order: failed, processed/error, processed/failure, no "processed" at all,
    /// then the MIC, the message id and warnings. The first problem throws. The disposition text is
    /// stored through SetSignatureLabel, so the "MDNDisposition" setting can report it even after a
    /// failure.
    /// </summary>
    private void CheckMdnDisposition(bool checkMic, bool checkMessageId){
        ObjectList3 headers=new ObjectList3();
        HeaderParser2.Parse(headers, ReceivedMessage.GetDispositionText());
        string disposition=CmsMessage.GetHeaderValue(headers, "Disposition");
        ReceivedMessage.SetSignatureLabel(disposition);
        string lowerDisposition=disposition.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        int errorIndex;
        int failedIndex=lowerDisposition.IndexOf("failed/", System.StringComparison.Ordinal);
        if(failedIndex!=-1){
          // "failed/" is seven characters, so the tail begins at the modifier text. For example,
          // "...; failed/Failure: unsupported format" gives "Failure: unsupported format", which
          // throws 600.
          string failure=StringUtil2.Tail(disposition, failedIndex+7);
          if(StringUtil2.EqualsIgnoreCase(failure, "Failure: unsupported format")) throw new EdiException(600, "MDN Error: Unsupported signing protocol");
          else if(StringUtil2.EqualsIgnoreCase(failure, "Failure: unsupported MIC-algorithms")) throw new EdiException(601, "MDN Error: Unsupported MIC algorithms");
          else throw new EdiException(602, "MDN Error: "+failure);
        }
        errorIndex=lowerDisposition.IndexOf("processed/error", System.StringComparison.Ordinal);
        if(errorIndex!=-1){
          // Ten is the length of "processed/". So "processed/Error: decryption-failed" gives
          // "Error: decryption-failed", which throws 611.
          string error=StringUtil2.Tail(disposition, errorIndex+10);
          if(StringUtil2.EqualsIgnoreCase(error, "Error: decryption-failed"))
            throw new EdiException(611, "MDN Error: Decryption failed.");
          else if(StringUtil2.EqualsIgnoreCase(error, "Error: authentication-failed"))
            throw new EdiException(612, "MDN Error: Authentication failed.");
          else if(StringUtil2.EqualsIgnoreCase(error, "Error: integrity-check-failed"))
            throw new EdiException(613, "MDN Error: Could not verify content integrity.");
          else if(StringUtil2.EqualsIgnoreCase(error, "Error: unexpected-processing-error"))
            throw new EdiException(614, "MDN Error: Unexpected processing error.");
          else
            throw new EdiException(615, "MDN Error: "+error);
        }
        int failureIndex=lowerDisposition.IndexOf("processed/failure", System.StringComparison.Ordinal);
        if(failureIndex!=-1){
          // The same ten-character offset, so the message starts at the failure text.
          string failure=StringUtil2.Tail(disposition, failureIndex+10);
          throw new EdiException(602, "MDN Error: "+failure);
        }
        // A disposition that got past the checks above without containing "processed" cannot be
        // read.
        if(lowerDisposition.IndexOf("processed", System.StringComparison.Ordinal)==-1)
          throw new EdiException(611, "Unable to parse MDN. Disposition: "+disposition);

        if(checkMic){
          string receivedMic=CmsMessage.GetHeaderValue(headers, "Received-Content-MIC");
          if(receivedMic.Equals(""))
            throw new EdiException(521, "A Message Integrity Check was requested, but not provided in the MDN.");
          // The header has the form "value, algorithm". For example, "abc=, sha-256" splits into
          // the value "abc=" and the algorithm "sha-256".
          int commaIndex=receivedMic.IndexOf(',');
          if(commaIndex==-1)
            throw new EdiException(523, "Unable to parse Message Integrity Check.");
          string algorithm=StringUtil2.Tail(receivedMic, commaIndex+1).Trim();
          algorithm=algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
          string receivedValue=StringUtil2.Slice(receivedMic, 0, commaIndex).Trim();
          string expectedValue="<not calculated for this algorithm>";
          // Eight-character names starting with "sha2_" become hyphenated: "sha2_256" turns into
          // "sha-256".
          if(algorithm.Length==8 && algorithm.StartsWith("sha2_", System.StringComparison.Ordinal)){
            algorithm=algorithm.Replace("sha2_", "sha-");
          }
          // Each algorithm is accepted only when the stored MIC was made with the same one. A
          // different algorithm throws 524 even if the digests happen to match.
          if(StringUtil2.EqualsIgnoreCase(algorithm, "sha1") || StringUtil2.EqualsIgnoreCase(algorithm, "sha-1")){
            if(OriginalMic==null || micAlgorithm!=1)
              throw new EdiException(524, "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)");
            else
              expectedValue=StringUtil2.GetString(OriginalMic);
          }
          else if(StringUtil2.EqualsIgnoreCase(algorithm, "md5")){
            if(OriginalMic==null || micAlgorithm!=2)
              throw new EdiException(524, "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)");
            else
              expectedValue=StringUtil2.GetString(OriginalMic);
          }
          else if(StringUtil2.EqualsIgnoreCase(algorithm, "sha-256") || StringUtil2.EqualsIgnoreCase(algorithm, "sha256")){
            if(OriginalMic==null || micAlgorithm!=4)
              throw new EdiException(524, "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)");
            else
              expectedValue=StringUtil2.GetString(OriginalMic);
          }
          else if(StringUtil2.EqualsIgnoreCase(algorithm, "sha-384") || StringUtil2.EqualsIgnoreCase(algorithm, "sha384")){
            if(OriginalMic==null || micAlgorithm!=5)
              throw new EdiException(524, "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)");
            else
              expectedValue=StringUtil2.GetString(OriginalMic);
          }
          else if(StringUtil2.EqualsIgnoreCase(algorithm, "sha-512") || StringUtil2.EqualsIgnoreCase(algorithm, "sha512")){
            if(OriginalMic==null || micAlgorithm!=6)
              throw new EdiException(524, "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)");
            else
              expectedValue=StringUtil2.GetString(OriginalMic);
          }
          else if(StringUtil2.EqualsIgnoreCase(algorithm, "sha-224") || StringUtil2.EqualsIgnoreCase(algorithm, "sha224")){
            if(OriginalMic==null || micAlgorithm!=3)
              throw new EdiException(524, "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)");
            else
              expectedValue=StringUtil2.GetString(OriginalMic);
          }
          else{
            throw new EdiException(524, "Unsupported "+algorithm+" hashing algorithm used.");
          }

          // Exact string comparison; only the received value was trimmed of surrounding
          // whitespace.
          if(!expectedValue.Equals(receivedValue)){
            string message="The Message Integrity Check returned by the server is incorrect. Expected: "+
                                     expectedValue+"; Received : "+receivedValue;
            throw new EdiException(522, message);
          }
        }

        if(checkMessageId){
          // Angle brackets are removed and the result must equal MessageId exactly, case included.
          string originalId=CmsMessage.GetHeaderValue(headers, "Original-Message-ID");
          if(originalId.StartsWith("<", System.StringComparison.Ordinal)){
            originalId=StringUtil2.Tail(originalId, 1);
          }
          if(originalId.EndsWith(">", System.StringComparison.Ordinal)){
            originalId=StringUtil2.Slice(originalId, 0, originalId.Length-1);
          }

          if(!originalId.Equals(this.MessageId)){
            string message="The Message ID returned by the server does not match. Expected: "+
                                     MessageId+"; Received: "+originalId;
            throw new EdiException(522, message);
          }
        }

        // "duplicate-document" warnings always pass. Other warnings throw 621 or 622 unless
        // AllowMDNWarnings is on; the tail again starts after "processed/".
        if(!allowMdnWarnings){
          int warningIndex=lowerDisposition.IndexOf("processed/warning", System.StringComparison.Ordinal);
          if(warningIndex!=-1){
            string warning=StringUtil2.Tail(disposition, warningIndex+10);
            if(!StringUtil2.EqualsIgnoreCase(warning, "Warning: duplicate-document")){
              if(StringUtil2.EqualsIgnoreCase(warning, "Warning: authentication-failed, processing continued"))
                throw new EdiException(621, "MDN Warning: Authentication failed, processing continued by receiver.");
              else
                throw new EdiException(622, "MDN Warning: "+warning);
            }
          }
        }
    }

    /// <summary>
    /// Reads the whole file, splits it at the first header terminator and passes both halves to
    /// ParseMdn, which does not verify. A file whose terminator is at offset 0, with no headers, is
    /// rejected as 305. Read errors become 305, while EdiException passes through unchanged.
    /// </summary>
    private void LoadMdnFile(string path){
      DataStream input=null;
      ByteBuilder content=new ByteBuilder();

      try {
        input=new FileReadStream2(path);

        byte[] buffer=new byte[4096];
        int count=input.Read(buffer);
        while(count>0){
          content.Append(buffer, 0, count);
          count=input.Read(buffer);
        }
      } catch(EdiException ex){
        throw ex;
      }
        catch(Exception ex){
        throw new EdiException(305, "Failed to process MDN file ("+EdiException.Describe(ex)+").");
      } finally{
        if (input != null)
        {
            try
            {
                input.Close();
                input = null;
            }
            catch (Exception)
            {
            }
        }
      }
      int separatorIndex=content.IndexOf(EmptyBytes.HeaderTerminator);

      if(separatorIndex>0){
        string headers=StringUtil2.DecodeText(content.GetRange(0, separatorIndex));
        byte[] body=content.GetTail(separatorIndex+EmptyBytes.HeaderTerminator.Length);
        ParseMdn(new GisbReceipt(headers, body, false));
      } else{
        throw new EdiException(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
      }
    }

    private void VerifyMdn(bool asyncMdn){
        VerifyMdn(asyncMdn, false);
    }

    /// <summary>
    /// Errors from the signature and disposition checks are collected in error, not thrown at once,
    /// so InSitu reports can be written first; they are thrown at the end. An unsupported signature
    /// protocol throws right away. asyncMdnMode is set for the whole run and cleared before the
    /// throw.
    /// </summary>
    private void VerifyMdn(bool asyncMdn, bool skipMicCheck){
      EdiException error=null;
      asyncMdnMode=asyncMdn;

      if(IsLogLevelEnabled(LogLevelMdn)){
        this.Logger.WriteText(".log", BuildTimestampLog());
        this.Logger.WriteBytes(".mdn", StringUtil2.EncodeText(ReceivedMessage.GetHeaders()+"\r\n"));
        this.Logger.WriteBytes(".mdn", ReceivedMessage.GetContent());
      }

      // A synchronous MDN is expected when an MDN address is set and no receipt delivery option
      // is; an asynchronous call always expects one.
      bool mdnExpected=asyncMdn || (!DispositionNotificationTo.Equals("") && ReceiptDeliveryOption.Equals(""));
      bool signedExpected=mdnExpected && DispositionNotificationOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", System.StringComparison.Ordinal)!=-1;
      // The MIC is checked only for a signed receipt, when a signed receipt and a micalg were both
      // requested and skipMicCheck is false.
      bool checkMic=(!skipMicCheck && ReceivedMessage.IsSignedMessage()) & signedExpected && (DispositionNotificationOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-micalg", System.StringComparison.Ordinal)!=-1);

      if(ReceivedMessage.IsSignedMessage()){
        string protocol=ReceivedMessage.GetProtocol();
        if(!StringUtil2.EqualsIgnoreCase(protocol, "application/pkcs7-signature") && !StringUtil2.EqualsIgnoreCase(protocol, "application/x-pkcs7-signature"))
          throw new EdiException(502, "The receipt is signed with an unsupported signature format: "+ReceivedMessage.GetProtocol());

        try {
          signatureVerifier = new CmsStreamFilter((IProtocolContext)this, syncRoot, new MemoryOutputStream(), true);
          signatureVerifier.SetProvider(GetCryptoProvider());
          signatureVerifier.SetNormalizeMic(normalizeMic);
          signatureVerifier.SetAcceptAnyHash(acceptAnyHashAlgorithm);
          signatureVerifier.SetRequiredAlgorithms(requiredSignatureAlgorithms);
          ObjectList3 certificates=new ObjectList3();
          if(PrimaryCert!=null || secondaryCert!=null){
            if(PrimaryCert!=null) certificates.Add(PrimaryCert);
            if(secondaryCert!=null) certificates.Add(secondaryCert);
          }
          else{
            if(CryptoEngine.GetRecipients().Count>0) certificates.Add(CryptoEngine.GetRecipients()[0]);
          }
          signatureVerifier.SetCertificates(certificates);
          signatureVerifier.Verify(ReceivedMessage.GetHeaders(),
                    new MemoryInputStream(ReceivedMessage.GetContent()));
          // If verification used only a certificate carried in the response, the receipt gets
          // error 532 unless AcceptAnySignerCert is on or a receipt certificate was configured.
          if(PrimaryCert==null && secondaryCert==null && signatureVerifier.GetSignerCertificate()==null && !acceptAnySignerCert){
            string message="Signature could be verified using the certificate included in the response, but authenticity could not be established.";
            error=new EdiException(532, message);
          }
          // Stores the signer certificate in PrimaryCert for later use.
          PrimaryCert=signatureVerifier.GetSignerCertificate();
        } catch(EdiException ex){
          string message="The receipt signature could not be verified: "+ex.GetErrorText();
          error=new EdiException(ex, 532, message);
        }
      }
      else if(signedExpected){
        string message="The receipt was unsigned, and a signed receipt was expected.";
        error=new EdiException(531, message);
      }

      // The disposition is checked only when the signature passed, and then only if an MDN address
      // is set or the MDN is asynchronous.
      if(error==null){
        if(ReceivedMessage.GetDispositionText().Length>0){
          if(!DispositionNotificationTo.Equals("") | asyncMdn){
            try {
              CheckMdnDisposition(checkMic, true);
            } catch(EdiException ex){
              error=ex;
            }
          }
        }
        else if(mdnExpected){
          string message="An MDN was expected in the HTTP reply, but was not returned.";
          error=new EdiException(533, message);
        }
      }

      DebugInfo+="[AS2Sender] Doing InSitu? "+(InSituTestRequest==null).ToString()+"\r\n";

      string errorText=error==null ? "" : error.GetErrorText();
      // InSitu receive reports are written only when an MDN was expected; the error report only if
      // the test defines one.
      if(InSituTestRequest!=null & mdnExpected){
        WriteInSituFile(errorText, InSituTestRequest.ReceiveInstructions.StatusReport, true);
        WriteInSituFile(errorText, (ReportInstruction)InSituTestRequest.ReceiveInstructions.MdnUpload, true);
        if(InSituTestRequest.ReceiveInstructions.ErrorReport!=null) WriteInSituFile(errorText, InSituTestRequest.ReceiveInstructions.ErrorReport, false);
      }
      if(InSituTestRequest!=null){
        // The final report and archive move happen when no further asynchronous MDN is pending for
        // this message.
        if(asyncMdn || ReceiptDeliveryOption.Equals("") || DispositionNotificationOptions.Equals("")){
          WriteInSituFile(errorText, InSituTestRequest.FinalReport, false);
          DebugInfo+="[AS2Sender, InSitu] Results of moving file: "+InSituInfo.MoveFileToArchive(InSituTestRequest);
        }
      }
      asyncMdnMode=false;
      if(error!=null) throw error;
    }

    protected internal virtual InSituRequest GetInSituRequest(){
      return LookupInSituRequest(As2To, As2From);
    }

    /// <summary>
    /// Finds the InSitu request by recipient and sender; the lookup appends its trace to DebugInfo.
    /// </summary>
    internal InSituRequest LookupInSituRequest(string recipient, string sender){
      return AS2Receiver.FindInSituRequest(recipient, sender, false, InSituInfo, ref DebugInfo);
    }

    /// <summary>
    /// Builds a runner from the directory fields. The status directory is stored through
    /// SetAs2Recipient, and WriteInSituFile reads it back as its output path prefix. If the test
    /// request names a certificate file, it is loaded from the request directory as PrimaryCert,
    /// replacing any configured receipt certificate.
    /// </summary>
    private void InitInSitu(){
      InSituInfo=new InSituTestRunner();
      InSituInfo.SetConfigDirectory(InSituDataDir);
      InSituInfo.SetInboxDirectory(InSituRequestDir);
      InSituInfo.SetPayloadDirectory(InSituPayloadDir);
      InSituInfo.SetAs2Recipient(InSituStatusDir);
      InSituInfo.SetArchiveDirectory(InSituArchiveDir);
      InSituInfo.SetSmtpRecipient(InSituLogDir);
      InSituInfo.SetParticipantId(InSituMyId);
      InSituTestRequest=GetInSituRequest();
      if(InSituTestRequest!=null){
        DebugInfo+="[AS2Sender, InSitu] Found an InSitu test request.\r\n";
        if(InSituTestRequest.CertificateFile!=null && InSituTestRequest.CertificateFile!=""){
          PrimaryCert=new CertificateHandle(System.IO.Path.Combine(InSituRequestDir, InSituTestRequest.CertificateFile));
        }
      }
    }

    public virtual void PrepareSend(){}

    public static string ReplaceText(string value, string oldText, string newText){
      return value.Replace(oldText, newText);
    }

    /// <summary>
    /// Joins folded header lines: "a\r\n b" becomes "a b", and a CRLF before a tab leaves just the
    /// tab.
    /// </summary>
    public static string UnfoldHeaderValue(string value){
      return ReplaceText(ReplaceText(value, "\r\n ", " "), "\r\n\t", "\t");
    }

    /// <summary>
    /// Values without a space, backslash or quote come back unchanged. Others are escaped and put
    /// in quotes: My Co becomes "My Co".
    /// </summary>
    public static string QuoteHeaderValue(string value){
      if(value==null || value.Length==0) return value;
      int spaceIndex=value.IndexOf(" ", System.StringComparison.Ordinal);
      int backslashIndex=value.IndexOf("\\", System.StringComparison.Ordinal);
      int quoteIndex=value.IndexOf("\"", System.StringComparison.Ordinal);
      if(spaceIndex==-1 && backslashIndex==-1 && quoteIndex==-1) return value;

      // Backslashes are doubled before quotes are escaped, so the backslashes added for quotes are
      // not doubled again: a"b becomes "a\"b".
      string escaped=ReplaceText(value, "\\", "\\\\");
      escaped=ReplaceText(escaped, "\"", "\\\"");
      return "\""+escaped+"\"";
    }

    /// <summary>
    /// Inverse of QuoteHeaderValue; a value that does not start with a quote is returned as it is.
    /// For example, "\"My Co\"" gives My Co. When there is no closing quote, only the opening one
    /// is dropped.
    /// </summary>
    public static string UnquoteHeaderValue(string value){
      if(value==null || value.Length==0) return value;
      if(value[0]!='"') return value;

      string result=value.Trim();
      if(value[value.Length-1]=='"')
        result=StringUtil2.Slice(result, 1, result.Length-1);
      else
        result=StringUtil2.Slice(result, 1, result.Length);
      result=ReplaceText(result, "\\\"", "\"");
      result=ReplaceText(result, "\\\\", "\\");
      return result;
    }

    protected internal virtual string GetOriginatorId(){
      return As2From;
    }

    protected internal virtual string GetRecipientId(){
      return As2To;
    }

    /// <summary>
    /// Dispatches string-keyed settings. A get returns the current value as text; a set applies it
    /// and reaches the final return "". Keys joined with &amp;&amp; value.IsGet() are read-only
    /// here: setting them falls through to base.ProcessSetting, as do unknown keys.
    /// </summary>
    protected internal override string ProcessSetting(SettingRequest value){
      if(value.Is("AS2Version")){
        if(value.IsGet()) return this.GetAs2Version();
        this.SetAs2Version(value.GetValue());
      }
      else if(value.Is("AuthScheme")){
        if(value.IsGet()) return ""+this.GetAuthScheme();
        this.SetAuthScheme(value.GetInt());
      }
      else if(value.Is("BinarySignature")){
        if(value.IsGet()) return binarySignature.ToString();
        binarySignature=value.GetBool();
      }
      else if(value.Is("Data-Dir")){
        // For this key and the other InSitu directory keys, the value is stored whether the
        // request is a get or a set.
        InSituDataDir=value.GetValue();
      }
      else if(value.Is("DebugInfo")){
        return DebugInfo;
      }
      else if(value.Is("AcceptAnySignerCert")){
        if(value.IsGet()) return this.GetAcceptAnySignerCert().ToString();
        SetAcceptAnySignerCert(value.GetBool());
      }
      else if(value.Is("FollowRedirects")){
        if(value.IsGet()) return ""+this.GetFollowRedirects();
        SetFollowRedirects(value.GetInt());
      }
      else if(value.Is("From")){
        if(value.IsGet()) return this.GetFrom();
        SetFrom(value.GetString());
      }
      else if(value.Is("GetSSLUrl")){
        if(value.IsGet()) return "";
        RetrieveSslCertificate(value.GetString());
      }
      else if(value.Is("InSitu-Archive-Dir")){
        InSituArchiveDir=value.GetValue();
      }
      else if(value.Is("InSitu-File")){
        // Builds a new runner from the directory fields before loading the test case, so those
        // keys must be set before "InSitu-File".
        InSituInfo=new InSituTestRunner();
        InSituInfo.SetParticipantId(InSituMyId);
        InSituInfo.SetConfigDirectory(InSituDataDir);
        InSituInfo.SetInboxDirectory(InSituRequestDir);
        InSituInfo.SetPayloadDirectory(InSituPayloadDir);
        InSituInfo.SetAs2Recipient(InSituStatusDir);
        InSituInfo.SetArchiveDirectory(InSituArchiveDir);
        InSituInfo.SetSmtpRecipient(InSituLogDir);
        InSituInfo.LoadTestCase(value.GetValue());
        DebugInfo+="[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n"+InSituInfo.DebugLog;
      }
      else if(value.Is("InSitu-Log-Dir")){
        InSituLogDir=value.GetValue();
      }
      else if(value.Is("InSitu-MyId")){
        InSituMyId=value.GetValue();
      }
      else if(value.Is("InSitu-Originator")){
        // Needs InSituInfo, set by "InSitu-File" or SetInSituInfo; the same applies to
        // "InSitu-Recipient".
        return InSituInfo.GetTestCaseSender();
      }
      else if(value.Is("InSitu-Payload-Dir")){
        InSituPayloadDir=value.GetValue();
      }
      else if(value.Is("InSitu-Recipient")){
        return InSituInfo.GetTestCaseRecipient();
      }
      else if(value.Is("InSitu-Request-Dir")){
        InSituRequestDir=value.GetValue();
      }
      else if(value.Is("InSitu-Start")){
        DebugInfo+="[AS2Sender, InSitu] Starting InSitu test.";
        if(InSituInfo==null){throw new EdiException(0, "InSituInfo is null.");}
        return InSituInfo.RunTest(this);
      }
      else if(value.Is("InSitu-Status-Dir")){
        InSituStatusDir=value.GetValue();
      }
      else if(value.Is("LogOptions")){
        if(value.IsGet()) return this.GetLogOptions();
        // Lowercased because IsLogLevelEnabled compares the lowercase tokens by ordinal.
        SetLogOptions(value.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture));
      }
      else if(value.Is("Password")){
        if(value.IsGet()) return this.GetPassword();
        SetPassword(value.GetString());
      }
      else if(value.Is("PostToFile")){
        if(value.IsGet()) return "";
        string path=value.GetValue();
        string mode="";
        // The value has the form "path;mode": "out.bin;cemreq" gives the path out.bin and cemMode
        // 1. The index must be above 0, so a leading ';' stays part of the path.
        int separatorIndex=path.IndexOf(";", System.StringComparison.Ordinal);
        if(separatorIndex>0){
          mode=StringUtil2.Tail(path, separatorIndex+1);
          path=StringUtil2.Slice(path, 0, separatorIndex);
        }
        if(StringUtil2.EqualsIgnoreCase(mode, "cemreq")) cemMode=1;
        else if(StringUtil2.EqualsIgnoreCase(mode, "cemres")) cemMode=2;
        try {
          PostToFile(path);
        } finally{
          // cemMode is reset even when the post fails, so a later ordinary send builds a document
          // body.
          cemMode=0;
        }
      }
      else if(value.Is("IncludeHeaders")){
        if(value.IsGet()){ return includeHeaders ? "True": "False"; }
        includeHeaders=value.GetBool();
      }
      else if(value.Is("MDNFile")){
        if(value.IsGet()) return "";
        // Parses the MDN file but does not verify it.
        LoadMdnFile(value.GetValue());
      }
      else if(value.Is("MessageHeaders") && value.IsGet()){
        return messageHeaders;
      }
      else if(value.Is("Subject")){
        if(value.IsGet()) return this.GetSubject();
        SetSubject(value.GetString());
      }
      else if(value.Is("User")){
        if(value.IsGet()) return this.GetUser();
        SetUser(value.GetString());
      }
      else if(value.Is("UserAgent")){
        if(value.IsGet()) return this.GetUserAgent();
        SetUserAgent(value.GetString());
      }
      else if(value.Is("EncodedMessageId")){
        if(value.IsGet()) return EncodedMessageId;
        EncodedMessageId=value.GetString();
      }
      else if(value.Is("HashLogNames")){
        if(value.IsGet()) return ""+hashLogNames;
        hashLogNames=value.GetBool();
      }
      else if(value.Is("QuoteEncodedMessageId")){
        if(value.IsGet()) return ""+quoteEncodedMessageId;
        quoteEncodedMessageId=value.GetBool();
      }
      else if(value.Is("EncodeToTempDir")){
        if(value.IsGet()) return encodeTempDir;
        encodeTempDir=value.GetString();
      }
      else if(value.Is("LogFilename")){
        if(value.IsGet()) return this.GetLogFilename();
        SetLogFilename(value.GetString());
      }
      else if(value.Is("SendContentTransferEncoding")){
        if(value.IsGet()) return ""+sendContentTransferEncoding;
        sendContentTransferEncoding=value.GetBool();
      }
      else if(value.Is("CompressFirst")){
        if(value.IsGet()) return CryptoEngine.GetCompressOutput()+"";
        CryptoEngine.SetCompressOutput(value.GetBool());
      }
      else if(value.Is("UsePSS")){
        if(value.IsGet()) return CryptoEngine.GetOmitAuthAttributes()+"";
        CryptoEngine.SetOmitAuthAttributes(value.GetBool());
      }
      else if(value.Is("LogDebug")){
        if(value.IsGet()) return this.Logger.GetEnabled()+"";
        this.Logger.SetEnabled(value.GetBool());
      }
      else if(value.Is("LogHeadersToSeparateFile")){
        if(value.IsGet()) return logHeadersToSeparateFile+"";
        logHeadersToSeparateFile=value.GetBool();
      }
      else if(value.Is("CEMRequestId") && value.IsGet()){
        return cemMessage.GetRequestId();
      }
      else if(value.Is("CEMNormalizeIssuer")){
        if(value.IsGet()) return cemMessage.IsTrustEnabled()+"";
        cemMessage.SetTrustEnabled(value.GetBool());
      }
      else if(value.Is("SSLAcceptServerCertType")){
        if(value.IsGet()) return ""+sslAcceptServerCertType;
        sslAcceptServerCertType=value.GetInt();
      }
      else if(value.Is("ReceiptSignerCertType")){
        if(value.IsGet()) return ""+receiptSignerCertType;
        receiptSignerCertType=value.GetInt();
      }
      else if(value.Is("CustomData")){
        if(value.IsGet()) return customData;
        customData=value.GetString();
      }
      else if(value.Is("MDNDisposition") && value.IsGet()){
        if(ReceivedMessage!=null) return ReceivedMessage.GetSignatureLabel();
        return "";
      }
      else if(value.Is("AllowMDNWarnings")){
        if(value.IsGet()) return allowMdnWarnings+"";
        allowMdnWarnings=value.GetBool();
      }
      else if(value.Is("WrapDigestInfo")){
        if(value.IsGet()) return CryptoEngine.GetIncludeSigningCertificates()+"";
        CryptoEngine.SetIncludeSigningCertificates(value.GetBool());
      }
      else if(value.Is("UseOAEP")){
        if(value.IsGet()) return CryptoEngine.GetUseOaepPadding()+"";
        CryptoEngine.SetUseOaepPadding(value.GetBool());
      }
      else if(value.Is("NormalizeMIC")){
        if(value.IsGet()) return normalizeMic+"";
        normalizeMic=value.GetBool();
      }
      else if(value.Is("RSAHashAlgorithm") || value.Is("OAEPRSAHashAlgorithm")){
        if(value.IsGet()) return this.GetRsaHashAlgorithm()+"";
        SetRsaHashAlgorithm(value.GetValue());
      }
      else if(value.Is("MGF1HashAlgorithm") || value.Is("OAEPMGF1HashAlgorithm")){
        if(value.IsGet()) return GetMgf1HashAlgorithm()+"";
        SetMgf1HashAlgorithm(value.GetValue());
      }
      else if(value.Is("OAEPParams")){
        if(value.IsGet()) return GetOaepParams()+"";
        SetOaepParams(value.GetValue());
      }
      else if(value.Is("ApplyB64Encoding")){
        if(value.IsGet()) return ApplyBase64Encoding+"";
        ApplyBase64Encoding=value.GetBool();
      }
      else if(value.Is("AcceptAnyHashAlgorithm")){
        if(value.IsGet()) return ""+acceptAnyHashAlgorithm;
        acceptAnyHashAlgorithm = value.GetBool();
      }
      else if(value.Is("RequiredSignatureAlgorithms")){
        if(value.IsGet()) return requiredSignatureAlgorithms;
        requiredSignatureAlgorithms=value.GetValue();
      }
      else if(value.Is("UseQuotesInHeaders")){
        if(value.IsGet()) return useQuotesInHeaders+"";
        useQuotesInHeaders=value.GetBool();
      }
      else if(value.Is("LazyCreateLogFile")){
        if(value.IsGet()) return this.Logger.GetCreateOnWrite()+"";
        this.Logger.SetCreateOnWrite(value.GetBool());
        // These two keys return "" right after a set; falling through would give the same result.
        return "";
      }
      else if(value.Is("IgnoreLoggingErrors")){
        if(value.IsGet()) return this.Logger.GetSuppressErrors()+"";
        this.Logger.SetSuppressErrors(value.GetBool());
        return "";
      }
      else{
        return base.ProcessSetting(value);
      }
      return "";
    }

    /// <summary>
    /// Reads the input to its end so that its length is known. With no EncodeToTempDir, it collects
    /// the bytes in memory in 64 KiB chunks; otherwise it writes them to a temp file in that
    /// directory in 4 KiB blocks. The input is always closed. Only IOException is wrapped, as 751.
    /// The caller deletes the temp file.
    /// </summary>
    private DataStream BufferPayload(DataStream input){
      encodeTempFile=null;
      DataStream tempOutput=null;
      int count=0;
      encodedLength=0L;

      try {
        if(encodeTempDir==null || encodeTempDir.Length==0) {
          ByteBuilder buffer=new ByteBuilder();
          byte[] chunk = new byte[65536];
          while((count=input.Read(chunk, 0, chunk.Length))>0)
          {
              buffer.Append(chunk, 0, count);
              encodedLength+=count;
          }
          return new MemoryInputStream(buffer.GetBuffer(), 0, buffer.GetLength());
        }
        encodeTempFile=TempFile.CreateTemp(encodeTempDir);
        tempOutput=new FileByteStream(encodeTempFile, false);
        byte[] block=new byte[4096];
        while((count=input.Read(block, 0, block.Length))>0)
        {
            tempOutput.Write(block, 0, count);
            encodedLength+=count;
        }
        tempOutput.Flush();
        // Closed before being reopened for reading; the second Close in finally is guarded.
        tempOutput.Close();
        return new FileReadStream2(encodeTempFile);
      } catch(IOException ex) {
          throw new EdiException(751, EdiException.Describe(ex));
      }
      finally
      {
          if (tempOutput != null)
          {
              try
              {
                  tempOutput.Close();
                  tempOutput = null;
              }
              catch (IOException)
              {
              }
          }
          if (input != null)
          {
              try
              {
                  input.Close();
                  input = null;
              }
              catch (IOException)
              {
              }
          }
      }
    }

    /// <summary>
    /// Serializes the main document and then the attachments as one multipart body, and sets
    /// MultipartContentType for BuildMessage's Content-Type header. A null input throws 613. The
    /// input is closed and the builder's parts cleared whether or not this succeeds.
    /// </summary>
    private DataStream BuildAttachmentsStream(DataStream input){
      if(input==null){
        throw new EdiException(613, "EDI Data not specified.");
      }

      byte[] body=null;
      try{
        MimeEntity mainPart=new MimeEntity(input);
        // Quoting follows UseQuotesInHeaders: a file a.edi gives attachment; name="a.edi";
        // filename="a.edi".
        if(useQuotesInHeaders) mainPart.SetDisposition("attachment; name=\""+OutgoingDocument.GetFileName()+"\"; filename=\""+OutgoingDocument.GetFileName()+"\"");
        else mainPart.SetDisposition("attachment; name="+OutgoingDocument.GetFileName()+"; filename="+OutgoingDocument.GetFileName());
        if(OutgoingDocument.GetContentType()!=null && !OutgoingDocument.GetContentType().Equals("")) mainPart.SetContentType(OutgoingDocument.GetContentType());
        else mainPart.SetContentType("application/octet-stream");

        ObjectList3 parts=attachmentMessage.GetParts();
        parts.Clear();
        parts.Add(mainPart);
        for(int i=0; i<attachments.Count; i++){
          MimeBodyPart attachment=(MimeBodyPart)attachments[i];
          MimeEntity part=new MimeEntity();
          // When a transfer encoding value is present, it is passed to InitSource and the file
          // name to SetFileName; otherwise the file name goes to SetText.
          if(attachment.GetTransferEncoding()!=null){
            part.InitSource(attachment.GetTransferEncoding());
            part.SetFileName(attachment.GetFileName());
            part.SetDisposition("attachment");
          }
          else{
            part.SetText(attachment.GetFileName());
          }

          // A part name also serves as the file name when none is set yet.
          if(!StringUtil2.IsNullOrEmpty(attachment.GetName())){
            part.SetName(attachment.GetName());
            if(StringUtil2.IsNullOrEmpty(part.GetFileName())){
              part.SetFileName(attachment.GetName());
            }
          }

          string contentType=attachment.GetContentType();
          if(contentType!=null && contentType.Length>0){
            part.SetContentType(attachment.GetContentType());
          }
          parts.Add(part);
        }

        // Content ids follow the part order: the main part gets "<mime-part-0>", the first
        // attachment "<mime-part-1>". Encoding index 2 is used when ApplyB64Encoding is on,
        // otherwise 4.
        for(int i=0; i<parts.Count; i++){
          MimeEntity part=(MimeEntity)parts[i];
          part.SetTypeParams("");
          part.SetContentId("<mime-part-"+i+">");
          if(ApplyBase64Encoding)
            part.SetEncodingIndex(2);
          else
            part.SetEncodingIndex(4);
        }
        attachmentMessage.WriteBytesPart();
        if(useQuotesInHeaders){
          // start names the main part's content id and type gives its content type.
          MultipartContentType="multipart/related;  boundary=\""+attachmentMessage.GetBoundary()+"\";  start=\""+mainPart.GetContentId()+"\";  type=\""+mainPart.GetContentType()+"\"";
        }
        else{
          MultipartContentType="multipart/related;  boundary="+attachmentMessage.GetBoundary()+";  start="+mainPart.GetContentId()+";  type="+mainPart.GetContentType();
        }
        body=attachmentMessage.GetBodyBytes();
      } finally{
        try{
          input.Close();
        }catch(System.IO.IOException){}
        attachmentMessage.ClearParts();
      }

      int offset=0;
      // A leading CR LF (bytes 13 and 10) is skipped, so the returned stream starts after it.
      if(body[0]==13 && body[1]==10){
        offset=2;
      }

      return new MemoryInputStream(body, offset, body.Length-offset);
    }

    /// <summary>
    /// Returns the boundary through the one-element array so BuildMessage can put it in
    /// Content-Type. The XML part is a request or response according to cemMode, built after the
    /// trading partner name is set to As2From. Certificate parts are attached only for requests.
    /// </summary>
    private DataStream BuildCemStream(string[] boundary){
      bool isRequest=(cemMode == 1);
      ObjectList3 certificates=cemMessage.GetCertificates();
      cemMessage.SetTradingPartnerName(As2From);

      string xml=isRequest ? cemMessage.BuildRequestXml() : cemMessage.BuildResponseXml();
      MultipartMessage message=new MultipartMessage(null, new object());

      ObjectList3 parts=message.GetParts();
      message.SetUseLeadingCrlf(false);
      MimeEntity xmlPart=new MimeEntity();
      xmlPart.SetData(StringUtil2.EncodeUtf8(xml));
      xmlPart.SetContentType("application/ediint-cert-exchange+xml");
      xmlPart.SetContentId("<"+CertificateExchangeMessage.NewMessageId()+".xml>");
      xmlPart.SetTransferEncoding("");
      parts.Add(xmlPart);

      for(int i=0; isRequest && i<certificates.Count; i++){
        CertificateTrustEntry entry=(CertificateTrustEntry)certificates[i];
        MimeEntity part=new MimeEntity();
        part.SetData(entry.GetCertData());
        part.SetContentType("application/pkcs7-mime; smime-type=certs-only");
        part.SetContentId("<"+entry.GetContentId()+">");
        part.SetTransferEncoding("");
        parts.Add(part);
      }
      message.WriteBytesPart();

      boundary[0]=message.GetBoundary();
      return new MemoryInputStream(message.GetBodyBytes());
    }

    /// <summary>
    /// Supplies values for the tokens AS2To, MessageId and CustomData, and returns false for any
    /// other name. For MessageId, angle brackets are stripped, then the id is hashed (HashLogNames)
    /// or encoded with EncodePartnerDirectory. The result is kept in EncodedMessageId and wrapped
    /// in braces unless QuoteEncodedMessageId is off. For example, "&lt;abc@host&gt;" gives "{...}"
    /// built from "abc@host". An empty id gives NULL.
    /// </summary>
    public virtual bool ProvideHeaderValue(TextBuffer2 output, string name){
      if(StringUtil2.EqualsIgnoreCase(name, "AS2To")){
        output.Append(this.As2To);
      }
      else if(StringUtil2.EqualsIgnoreCase(name, "MessageId")){
        string id=this.MessageId;
        if(id==null || id.Length==0){
          EncodedMessageId = "NULL";
        }
        else{
          int start=0;
          if(id.Length>0 && id[0]=='<')
            start++;
          int end=id.Length;
          if(id[end-1]=='>')
            end--;
          id=StringUtil2.Slice(id, start, end);
          if(hashLogNames){
            EncodedMessageId=HashMessageId(id);
          }
          else{
            EncodedMessageId=ProfileManager.EncodePartnerDirectory(id);
          }
        }
        if(quoteEncodedMessageId){
          output.Append("{"+EncodedMessageId+"}");
        }
        else{
          output.Append(EncodedMessageId);
        }
      }
      else if(StringUtil2.EqualsIgnoreCase(name, "CustomData")){
        output.Append(customData);
      }
      else return false;
      return true;
    }

    /// <summary>
    /// SHA-1 of the id bytes, turned into text by StringUtil2.Encode, so the same id always maps to
    /// the same name. Any error is wrapped in EdiException.
    /// </summary>
    public static string HashMessageId(string value){
      try {
        byte[] hash=CryptoFactory.CreateHash("sha1").ComputeHash(StringUtil2.GetBytes(value));
        value=StringUtil2.DecodeText(StringUtil2.Encode(8, hash));
      } catch(Exception ex){
        throw new EdiException(ex);
      }
      return value;
    }

    /// <summary>
    /// Builds the message with request logging on. The returned stream is the body; its headers are
    /// left in OutgoingHeaders.
    /// </summary>
    public DataStream PrepareMessage(){return BuildMessage(true);}

    /// <summary>
    /// Builds the body stream and sets OutgoingHeaders. The order matters: validation, payload,
    /// algorithm choice, message id, then headers, then wrapping and logging.
    /// </summary>
    private DataStream BuildMessage(bool logRequest){
      // The MIC and post data are cleared so values from the previous send cannot carry over.
      OriginalMic=null; SetPostData(null);
      DebugInfo+="[ --- CAS2Sender --- ]\r\n";
      DebugInfo+=" AS2From = "+As2From+"\r\n";
      DebugInfo+=" AS2To = "+As2To+"\r\n";
      DebugInfo+=" URL: "+GetUrl()+"\r\n";
      if(!Logger.IsDirectoryEmpty()) Logger.CreateLogFile();
      else Logger.ClearPath();
      // The AS2 ids are required only when their header names are non-empty.
      if(!As2FromHeaderName.Equals("") && As2From.Equals(""))
        throw new EdiException(651, "You must set AS2From before posting.");
      if(!As2ToHeaderName.Equals("") && As2To.Equals(""))
        throw new EdiException(651, "You must set AS2To before posting.");

      // InSitu upload reports for the send are written before the message is built.
      if(InSituTestRequest!=null && InSituTestRequest.SendInstructions.Uploads != null){
        for(int i=0; i<InSituTestRequest.SendInstructions.Uploads.Count; i++){
          UploadInstruction upload = (UploadInstruction)InSituTestRequest.SendInstructions.Uploads[i];
          WriteInSituFile("", (ReportInstruction)upload, false);
        }
      }

      DataStream payload=null;
      string[] boundary={""};
      if(cemMode==0){
        // Source precedence: decoded content first, then the file named by GetContentId, then
        // in-memory data. With attachments present and no source found, BuildAttachmentsStream
        // throws 613.
        payload=OutgoingDocument.GetDecodedContent();
        if(payload==null){
          if(OutgoingDocument.GetContentId()!=null && OutgoingDocument.GetContentId().Length>0){
            try {
              payload=new FileReadStream2(OutgoingDocument.GetContentId());
            } catch(IOException ex){
              string message="Could not open EDI data file: "+EdiException.Describe(ex);
              throw new EdiException(ex, 303, message);
            }
          }
          else if(OutgoingDocument.GetData()!=null){
            payload=new MemoryInputStream(OutgoingDocument.GetData());
          }
        }
        if(attachments.Count>0){
          payload=BuildAttachmentsStream(payload);
        }
      }
      else{
        payload=BuildCemStream(boundary);
      }

      // EnsureSignatureAlgorithm must run first, because SelectMicAlgorithm reads the algorithm it
      // may fill in.
      EnsureSignatureAlgorithm();
      SelectMicAlgorithm();
      SetContentType(null);
      SetStartByte(0L);
      // Sending twice with the same id gives the second build a new local part.
      if(this.lastMessageId.Equals(MessageId))
        RegenerateMessageId();
      this.lastMessageId=MessageId;
      // Must come before BuildMessageHeaders so that reserved user headers reach the HTTP setters.
      ApplyStandardHeaders();
      OutgoingHeaders=BuildMessageHeaders();
      // Encryption needs both recipient certificates and an algorithm name; signing needs a
      // signing certificate; compression needs format 1.
      bool encrypt=GetSigningCerts().Count>0 && !GetEncryptionAlgorithm().Equals("");
      bool sign=GetSigningCert()!=null;
      bool compress=GetCompressionFormat()==1;
      DebugInfo = DebugInfo + "[AS2Sender] Sign: " + sign.ToString() + " Encrypt: " + encrypt.ToString() + " Compress: " + compress.ToString() + "\r\n";

      if(this.IsLogLevelEnabled(LogLevelStatus)){
        if(!GetUrl().Equals(""))
          this.Logger.WriteText(".log", "OUTGOING TRANSMISSION TO "+GetUrl()+"\r\n");
        this.Logger.WriteText(".log", "Originator: "+this.GetOriginatorId()+"\r\n");
        this.Logger.WriteText(".log", "Recipient: "+this.GetRecipientId()+"\r\n");
        this.Logger.WriteText(".log", "Signature: "+ (sign ? "on ("+GetSignatureAlgorithm()+")" : "off")+"\r\n");
        this.Logger.WriteText(".log", "Encryption: "+ (encrypt ? "on ("+GetEncryptionAlgorithm()+")" : "off")+"\r\n");
        this.Logger.WriteText(".log", "Compression: "+ (compress ? "on" : "off")+"\r\n");
        this.Logger.WriteText(".log", "Filename: "+OutgoingDocument.GetFileName()+"\r\n");
        this.Logger.WriteText(".log", "MDN Requested: ");
        if(!DispositionNotificationTo.Equals("") && ReceiptDeliveryOption.Equals(""))
          this.Logger.WriteText(".log", "Synchronous\r\n");
        else if(!DispositionNotificationTo.Equals(""))
          this.Logger.WriteText(".log", "Asynchronous: "+ReceiptDeliveryOption+"\r\n");
        else
          this.Logger.WriteText(".log", "None\r\n");
        if(!DispositionNotificationTo.Equals(""))
          this.Logger.WriteText(".log", "MDN Signature: " +
                             ((DispositionNotificationOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", System.StringComparison.Ordinal)!=-1) ?
                                "on" : "off"));
      }

      CryptoEngine.SetLogger(this.IsLogLevelEnabled(LogLevelPayload) ? this.Logger : null);
      CryptoEngine.SetDigestAlgorithm(this.GetRsaHashAlgorithm());
      CryptoEngine.SetKeyIdentifier(GetMgf1HashAlgorithm());
      CryptoEngine.SetKeyLabel(GetOaepParams());
      if(IsLogLevelEnabled(LogLevelPayload))
        payload=new CapturingStream(payload, this.Logger, ".dat");

      // Plain path: nothing is signed, encrypted or compressed.
      if(!sign && !encrypt && !compress){
        if(ApplyBase64Encoding){
          // In base64-only mode, the MIC is computed over the payload and stored with code 1,
          // base64-encoded. The wrapper's content type is appended to the headers.
          MicCalculatingStream micStream=new MicCalculatingStream(payload, "", 1);
          MemoryOutputStream encoded=new MemoryOutputStream();
          MultipartMessage wrapper=new MultipartMessage(null, syncRoot);
          MimeEntity part=new MimeEntity();
          part.SetEncodingIndex(2);
          if(MultipartContentType.Equals("")){
            part.SetContentType(OutgoingDocument.GetContentType());
          }
          else{
            part.SetContentType(MultipartContentType);
          }
          part.InitSource(micStream);
          wrapper.GetParts().Add(part);
          wrapper.SetPendingStream(encoded);
          OutgoingHeaders=OutgoingHeaders + wrapper.GetContentType();

          micAlgorithm=1;
          OriginalMic=StringUtil2.Base64Encode(micStream.GetHash(), false);
          payload=ReadEncodedStream(encoded);
        }
        else{
          // A pass-through wrap with no operations that still computes the MIC. The document
          // headers are added at the outer level, since there is no inner entity.
          payload=CryptoEngine.WrapStream(payload, false, false, false, "", false, micAlgorithm);
          if(cemMode==0){
            if(!OutgoingDocument.GetFileName().Equals("")){
              if(useQuotesInHeaders){
                OutgoingHeaders=OutgoingHeaders + CmsMessage.FormatHeader("Content-Disposition", "Attachment; filename=\""+OutgoingDocument.GetFileName()+"\"");
              }
              else{
                OutgoingHeaders=OutgoingHeaders + CmsMessage.FormatHeader("Content-Disposition", "Attachment; filename="+OutgoingDocument.GetFileName());
              }
            }
            if(MultipartContentType.Equals("")){
              OutgoingHeaders=OutgoingHeaders + CmsMessage.FormatHeader("Content-Type", OutgoingDocument.GetContentType());
            }
            else{
              OutgoingHeaders=OutgoingHeaders + CmsMessage.FormatHeader("Content-Type", MultipartContentType);
            }
          } else{
            if(useQuotesInHeaders){
              OutgoingHeaders=OutgoingHeaders + CmsMessage.FormatHeader("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\""+boundary[0]+"\"");
            }
            else{
              OutgoingHeaders=OutgoingHeaders + CmsMessage.FormatHeader("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary="+boundary[0]);
            }
          }
        }
      }
      else{
        // Headers for the inner MIME entity. They go into WrapStream so they end up inside the
        // signed or encrypted content.
        string contentHeaders="";
        if(cemMode==0){
          if(MultipartContentType.Equals("")){
            if(useQuotesInHeaders){
              contentHeaders=CmsMessage.FormatHeader("Content-Type", OutgoingDocument.GetContentType()) +
                            (sendContentTransferEncoding ? CmsMessage.FormatHeader("Content-Transfer-Encoding", "binary") : "")
                            +CmsMessage.FormatHeader("Content-Disposition", "Attachment; filename=\""+OutgoingDocument.GetFileName()+"\"");
            }
            else{
              contentHeaders=CmsMessage.FormatHeader("Content-Type", OutgoingDocument.GetContentType()) +
                            (sendContentTransferEncoding ? CmsMessage.FormatHeader("Content-Transfer-Encoding", "binary") : "")
                            +CmsMessage.FormatHeader("Content-Disposition", "Attachment; filename="+OutgoingDocument.GetFileName());
            }
          }
          else{
            // A multipart body gets only a Content-Type header here, followed by an extra CRLF.
            contentHeaders=CmsMessage.FormatHeader("Content-Type", MultipartContentType)+"\r\n";
          }
        }
        else{
          if(useQuotesInHeaders){
            contentHeaders+=CmsMessage.FormatHeader("Content-Type",
                            "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\""+boundary[0]+"\"");
          }
          else{
            contentHeaders+=CmsMessage.FormatHeader("Content-Type",
                            "multipart/related; type=application/ediint-cert-exchange+xml; boundary="+boundary[0]);
          }
        }

        // The BinarySignature setting turns on certificate inclusion in the signature.
        if(binarySignature) CryptoEngine.SetIncludeCertificates(true);
        CryptoEngine.SetHashAlgorithmName(this.SignatureAlgorithm);
        payload=CryptoEngine.WrapStream(payload, encrypt, compress, sign, contentHeaders, ApplyBase64Encoding, micAlgorithm);
        string wrappedHeaders=CryptoEngine.GetContentHeaders();
        // When quoting is off, every quote in the wrapped headers is removed.
        if(!useQuotesInHeaders){
          wrappedHeaders=wrappedHeaders.Replace("\"", "");
        }
        OutgoingHeaders=OutgoingHeaders + UnfoldHeaderValue(wrappedHeaders);
      }

      // For an asynchronous MDN with an encryption certificate directory, a MIME header carrying
      // the encoded message id and custom data is added.
      if(!this.EncryptionCertFile().Equals("") && !this.GetReceiptDeliveryOption().Equals("")){
        EncodedMessageId=this.MessageId;
        if(hashLogNames){EncodedMessageId=HashMessageId(EncodedMessageId);}
        CryptoEngine.AddMimeHeader(this.EncryptionCertFile(), this.GetDispositionOptions(), EncodedMessageId, customData);
      }
      if(logRequest && IsLogLevelEnabled(LogLevelRequest)){
        string loggedHeaders=OutgoingHeaders;
        // Pads the headers until they end in CRLFCRLF, so the .req capture reads as an HTTP
        // message: text ending in one CRLF gets one more.
        while(!loggedHeaders.EndsWith("\r\n\r\n", System.StringComparison.Ordinal)){
          loggedHeaders+="\r\n";
        }

        if(logHeadersToSeparateFile){
          this.Logger.WriteText(".headers", loggedHeaders);
        }
        payload=new CapturingStream(payload, this.Logger, ".req", logHeadersToSeparateFile ? null : loggedHeaders, true);
      }

      return payload;
    }

    /// <summary>
    /// Writes the prepared message to a file instead of posting it. Failures become 614. The MIC is
    /// taken from the crypto engine when not set yet, so a later MDN can be checked.
    /// </summary>
    private void PostToFile(string path){
      DataStream payload=PrepareMessage();
      FileByteStream output=null;

      try {
        output=new FileByteStream(new TempFile(path));
        // With headers, the payload is buffered first to learn its length, then the request head
        // is written, then the body.
        if(includeHeaders){
          payload=BufferPayload(payload);
          SetOtherHeaders("Content-Length: "+encodedLength+"\r\n"+OutgoingHeaders);
          output.WriteAll(BuildRequestHeaders("POST"));
          byte[] buffer=new byte[4096];
          int count=0;

          while((count=payload.Read(buffer, 0, buffer.Length))>0)
          {
            output.Write(buffer, 0, count);
          }
        }
        else{
          byte[] buffer=new byte[4096];
          int count=0;
          long total=0;
          while((count=payload.Read(buffer, 0, buffer.Length))>0)
          {
            output.Write(buffer, 0, count);
            total+=count;
          }
          SetOtherHeaders("Content-Length: "+total+"\r\n"+OutgoingHeaders);
          messageHeaders=BuildRequestHeaderText("POST");
        }
      } catch(Exception ex){
        throw new EdiException(614, EdiException.Describe(ex));
      }
      finally{
        try{
          if(OriginalMic==null){
            OriginalMic=CryptoEngine.GetEncodedBytes();
          }

          payload.Close();
          if(encodeTempFile!=null){
            try{
              encodeTempFile.Delete();
              encodeTempFile=null;
            }catch(Exception){}
          }
        }catch(IOException){}
        try{
          if(output!=null) output.Close();
        }
        catch(IOException){}
      }
    }

    public void Send(){
      // With a resend directory, the key is cleared so ResendStoredMessage stores a new message
      // first and then posts it.
      if(ResendDirectory.Length>0){
        resendFileKey="";
        ResendStoredMessage();
      }
      else{
        DataStream payload=PrepareMessage();
        Transmit(payload);
      }
    }

    /// <summary>
    /// Lowercase two-digit hex: bytes 0x0A and 0xFF give "0aff".
    /// </summary>
    private string ToHex(byte[] value) {
      System.Text.StringBuilder builder = new System.Text.StringBuilder(value.Length*2);
      foreach (byte item in value)
        builder.AppendFormat("{0:x2}", item);
      return builder.ToString();
    }

    /// <summary>
    /// Has two modes. With an empty key, it builds the message and stores .url, .headers, .body and
    /// .info files under a new key. With a key set, it reloads those files. In both cases it then
    /// asks the server with a HEAD request how much it holds, and posts the remainder with
    /// Content-Range. Returns the key.
    /// </summary>
    public string ResendStoredMessage(){
      string headers="";
      if(resendFileKey.Length==0){
        TempFile resendDir=new TempFile(ResendDirectory);
        if(!resendDir.Exists()){
          resendDir.CreateDirectory();
        }
        // Temp files are created inside ResendDirectory so the later moves stay within that
        // directory.
        TempFile urlTemp=TempFile.CreateTemp(ResendDirectory);
        TempFile headersTemp=TempFile.CreateTemp(ResendDirectory);
        TempFile bodyTemp=TempFile.CreateTemp(ResendDirectory);
        TempFile infoTemp=TempFile.CreateTemp(ResendDirectory);
        // Request logging is skipped in the build because the transmission at the end logs what is
        // actually sent.
        DataStream message=BuildMessage(false);
        FileByteStream bodyFile=null;
        FileByteStream headersFile=null;
        FileByteStream urlFile=null;
        FileByteStream infoFile=null;
        try {
          bodyFile=new FileByteStream(bodyTemp);
          byte[] buffer=new byte[4096];
          int count=0;
          while((count=message.Read(buffer, 0, buffer.Length))>0){
            bodyFile.Write(buffer, 0, count);
          }

          headersFile=new FileByteStream(headersTemp);
          headers=OutgoingHeaders;
          headersFile.WriteAll(StringUtil2.GetBytes(headers));

          urlFile=new FileByteStream(urlTemp);
          urlFile.WriteAll(StringUtil2.GetBytes(GetUrl()));

          if(OriginalMic==null){
            OriginalMic=CryptoEngine.GetEncodedBytes();
          }

          // Small XML record read back by the resume branch below: id, MDN address, MIC string,
          // MDN options and optional custom data.
          TextBuffer2 info=new TextBuffer2();
          info.Append("<RestartMDNVerificationData>\n");
          info.Append("<MessageId>"+this.MessageId+"</MessageId>\n");
          info.Append("<MDNTo>"+DispositionNotificationTo+"</MDNTo>\n");
          info.Append("<OriginalContentMIC>"+this.GetOriginalMicString()+"</OriginalContentMIC>\n");
          info.Append("<OriginalMDNOptions>"+GetDispositionOptions()+"</OriginalMDNOptions>\n");
          if(!StringUtil2.IsNullOrEmpty(customData)){
            info.Append("<CustomData>"+customData+"</CustomData>\n");
          }
          info.Append("</RestartMDNVerificationData>\n");

          infoFile=new FileByteStream(infoTemp);
          infoFile.WriteAll(StringUtil2.EncodeText(info.GetText()));
        }
        catch(Exception ex){
          headersTemp.Delete();
          bodyTemp.Delete();
          urlTemp.Delete();
          infoTemp.Delete();
          throw new EdiException(614, EdiException.Describe(ex));
        }
        finally {
          // Makes sure a MIC exists for the key. If the crypto engine has none, the SHA-1 of a
          // unique id keeps the key unique.
          if (OriginalMic==null) {
            OriginalMic=CryptoEngine.GetEncodedBytes();
            if(OriginalMic==null) {
              string seed=StringUtil2.NewUniqueId();
              OriginalMic=HashComputer.ComputeSha1(StringUtil2.EncodeText(seed));
            }
          }

          try{
            if(message!=null){
              message.Close();
            }
          }catch(IOException){}

          try{
            if(urlFile!=null){
              urlFile.Close();
            }
          }catch(IOException){}

          try{
            if(bodyFile!=null){
              bodyFile.Close();
            }
          }catch(IOException){}

          try{
            if(headersFile!=null){
              headersFile.Close();
            }
          }catch(IOException){}

          try{
            if(infoFile!=null){
              infoFile.Close();
            }
          }catch(IOException){}

          // Key is hex of As2To, then "_", then ToHex of the MIC. The same partner and MIC give
          // the same key, and the moves below replace any older files with it.
          resendFileKey=StringUtil2.HexEncode(StringUtil2.GetBytes(this.As2To)) + "_" + this.ToHex(OriginalMic);
          if(IsLogLevelEnabled(LogLevelEtag)){
            this.Logger.WriteBytes(".etag", StringUtil2.GetBytes(resendFileKey));
          }
          string basePath=System.IO.Path.Combine(ResendDirectory, resendFileKey);
          TempFile urlTarget=new TempFile(basePath+".url");
          if(urlTarget.Exists()){
            urlTarget.Delete();
          }
          DictionaryUtil.MoveFile(urlTemp, urlTarget);

          TempFile headersTarget=new TempFile(basePath+".headers");
          if(headersTarget.Exists()){
            headersTarget.Delete();
          }
          DictionaryUtil.MoveFile(headersTemp, headersTarget);

          TempFile bodyTarget=new TempFile(basePath+".body");
          if(bodyTarget.Exists()){
            bodyTarget.Delete();
          }
          DictionaryUtil.MoveFile(bodyTemp, bodyTarget);

          TempFile infoTarget=new TempFile(basePath+".info");
          if(infoTarget.Exists()){
            infoTarget.Delete();
          }
          DictionaryUtil.MoveFile(infoTemp, infoTarget);
        }
      }
      else{
        // Resume mode: state is restored from the .info file. Any parse error is ignored, so the
        // resend goes ahead with the current settings.
        TempFile infoPath=new TempFile(System.IO.Path.Combine(ResendDirectory, resendFileKey+".info"));
        try {
          if(infoPath.Exists()){
            XmlTextParser parser=new XmlTextParser(null, this);
            parser.SetBuildDom(true);
            parser.ParseFile(infoPath.GetFullPath());
            if(parser.SelectPath("/RestartMDNVerificationData/CustomData"))
                customData=parser.GetDomText();
            parser.ValidatePath("/RestartMDNVerificationData/OriginalContentMIC");
            string originalMic=parser.GetDomText();
            if(originalMic!=null) this.SetOriginalMic(originalMic);
            parser.ValidatePath("/RestartMDNVerificationData/OriginalMDNOptions");
            string mdnOptions=parser.GetDomText();
            if(mdnOptions!=null) this.SetDispositionOptionsFromHash(mdnOptions);
            parser.ValidatePath("/RestartMDNVerificationData/MDNTo");
            string mdnTo=parser.GetDomText();
            if(mdnTo!=null) this.SetDispositionNotificationTo(mdnTo);
            parser.ValidatePath("/RestartMDNVerificationData/MessageId");
            string messageId=parser.GetDomText();
            // A stored verbatim id is marked explicit by SetMessageId.
            if(messageId!=null) this.SetMessageId(messageId);
          }
        }
        catch(Exception){}

        if(!Logger.IsDirectoryEmpty()) Logger.CreateLogFile();
        else Logger.ClearPath();

        FileReadStream2 headersInput=null;
        FileReadStream2 urlInput=null;
        try {
          headersInput=new FileReadStream2(System.IO.Path.Combine(ResendDirectory, resendFileKey+".headers"));
          ByteBuilder content=new ByteBuilder();
          byte[] buffer=new byte[4096];
          int count=0;

          while((count=headersInput.Read(buffer))>0){
            content.Append(buffer, 0, count);
          }
          headers=content.GetText();

          // The stored URL is used only when no URL is set.
          if(GetUrl().Length==0){
            urlInput=new FileReadStream2(System.IO.Path.Combine(ResendDirectory, resendFileKey+".url"));
            content.Clear();
            while((count=urlInput.Read(buffer))>0){
              content.Append(buffer, 0, count);
            }
            SetUrl(content.GetText());
          }
        }
        catch(Exception ex){
          throw new EdiException(303, EdiException.Describe(ex));
        }
        finally{
          try{
            if(headersInput!=null){
              headersInput.Close();
            }
          }catch(IOException){}

          try{
            if(urlInput!=null){
              urlInput.Close();
            }
          }catch(IOException){}
        }
      }

      // The Etag header carries the key, so both requests name the same stored transfer.
      headers=CmsMessage.FormatHeader("Etag", "\""+resendFileKey+"\"")+headers;
      SetOtherHeaders(headers);

      bool keepAlive=this.GetKeepAlive();
      // Keep-alive is turned off for the HEAD request and restored afterwards.
      SetKeepAlive(false);
      try {
        SendHeadRequest(GetUrl());
      } finally{
        SetKeepAlive(keepAlive);
      }

      ObjectList3 responseHeaders=new ObjectList3();
      HeaderParser2.Parse(responseHeaders, GetResponseHeaders());

      long offset=0L;
      // The response Content-Length is taken as the number of bytes the server already holds; a
      // negative value counts as 0.
      string contentLength=CmsMessage.GetHeaderValue(responseHeaders, "Content-Length");
      if(contentLength!=null && !contentLength.Equals("")){
        offset=StringUtil2.ParseLong(contentLength);
      }
      if(offset<0L){
        offset=0L;
      }

      DataStream body=null;
      try {
        TempFile bodyPath=new TempFile(System.IO.Path.Combine(ResendDirectory, resendFileKey+".body"));
        long total=bodyPath.GetLength();
        long last=total-1L;

        // For total 1000 and a reported 400, the header is "bytes 400-999/1000" and reading seeks
        // to 400. A reported 1500 is clamped to 999. An empty body gives "bytes 0-0/0".
        if(offset>=total){
          offset=last;
        }
        if(total==0L){
          offset=0L;
          last=0L;
        }

        body=new FileReadStream2(bodyPath);
        headers=CmsMessage.FormatHeader("Content-Range", "bytes "+offset+"-"+last+"/"+total)+headers;
        if(offset>0L){
          body.Seek(offset);
        }
        OutgoingHeaders=headers;
        if(IsLogLevelEnabled(LogLevelRequest)){
          if(logHeadersToSeparateFile){
            this.Logger.WriteText(".headers", OutgoingHeaders);
          }
          body=new CapturingStream(body, this.Logger, ".req", logHeadersToSeparateFile ? null : OutgoingHeaders, true);
        }
        // Transmit posts the remaining bytes with OutgoingHeaders and verifies the reply.
        Transmit(body);
      } catch(EdiException ex){
        throw ex;
      } catch(Exception ex){
        throw new EdiException(303, EdiException.Describe(ex));
      } finally{
        try{
          body.Close();
        }catch(Exception){}
      }

      return resendFileKey;
    }

    /// <summary>
    /// Posts the body and verifies the synchronous reply. Any failure, or a pending error from the
    /// base class, is logged, reported to InSitu and rethrown after the payload and temp file are
    /// cleaned up.
    /// </summary>
    private void Transmit(DataStream payload){
      bool reported=false;
      if(InSituTestRequest!=null) ResponseBodyBuffer=new ByteBuilder();
      ResponseHeaderBuffer=new ByteBuilder();
      EdiException error=null;

      try {
        // Chunked transfer streams the payload directly. Otherwise it is buffered first, so its
        // full length is known before posting.
        if(this.IsChunkedTransfer()){
          this.SetPostStream(payload);
        }
        else{
          payload=BufferPayload(payload);
          this.SetPostStream(payload);
        }
        SetOtherHeaders(OutgoingHeaders);
        Post(GetUrl());
        // With a resend directory, the MIC was already set when the message was stored or
        // reloaded, so it is filled here only for normal sends and CEM posts.
        if(ResendDirectory.Length==0 || cemMode==1 || cemMode==2){
          if(OriginalMic==null){
            OriginalMic=CryptoEngine.GetEncodedBytes();
          }
        }
        if(IsLogLevelEnabled(LogLevelStatus)){
          this.Logger.WriteText(".log", "\r\nTransmission was successful.\r\n");
        }
        if(InSituTestRequest!=null){
          reported=true;
          WriteInSituFile("", InSituTestRequest.SendInstructions.StatusReport, false);
          if(InSituTestRequest.SendInstructions.MdnReport!=null){
            WriteInSituFile("", (ReportInstruction)InSituTestRequest.SendInstructions.MdnReport, false);
          }
        }

        // The HTTP reply becomes the receipt and is verified as a synchronous MDN.
        this.ReceivedMessage=new GisbReceipt(GetResponseHeaders(), GetResponseBody(), false);
        VerifyMdn(false);
        if(IsLogLevelEnabled(LogLevelStatus)){
          if(!DispositionNotificationTo.Equals("") && ReceiptDeliveryOption.Equals("")){
            if(DispositionNotificationOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", System.StringComparison.Ordinal)!=-1)
              this.Logger.WriteText(".log", "The MDN was signed and was successfully verified.");
            else
              this.Logger.WriteText(".log", "The MDN was successfully verified.");
          }
          else if(!ReceiptDeliveryOption.Equals("")){
            this.Logger.WriteText(".log", "Verification of receipt is pending an asynchronous MDN.");
          }
        }
      } catch(Exception ex){
        // Every exception is wrapped so the finally block handles it the same way.
        error=new EdiException(ex);
      } finally{
        this.SetPostStream((DataStream)null);
        if(payload!=null){
          try{
            payload.Close();
            payload=null;
          }catch(IOException){}
        }
        if(encodeTempFile!=null){
          try{
            encodeTempFile.Delete();
            encodeTempFile=null;
          }catch(Exception){}
        }
        // An error held by the base class takes the place of any local one.
        if(base.PendingError!=null) error=base.PendingError;
        if(error!=null){
          string errorText=error.GetErrorText();
          DebugInfo+="[AS2Sender] ERROR: "+errorText+"\r\n";

          if(IsLogLevelEnabled(LogLevelStatus)){
            this.Logger.WriteText(".log", "\r\n\r\nFAILURE: "+errorText);
          }
          if(IsLogLevelEnabled(LogLevelErrors)){
            this.Logger.WriteText(".err", "FAILURE: "+errorText);
          }

          // Failure reports are written only when the success reports were not, so a test never
          // receives both.
          if(InSituTestRequest!=null && !reported){
            if(InSituTestRequest.SendInstructions.Uploads!=null){
              for(int i=0; i<InSituTestRequest.SendInstructions.Uploads.Count; i++){
                UploadInstruction upload=(UploadInstruction)InSituTestRequest.SendInstructions.Uploads[i];
                WriteInSituFile(errorText, (ReportInstruction)upload, false);
              }
            }
            if(InSituTestRequest.SendInstructions.MdnReport != null)
                WriteInSituFile(errorText, (ReportInstruction)InSituTestRequest.SendInstructions.MdnReport, false);
            WriteInSituFile(errorText, InSituTestRequest.FinalReport, false);
            DebugInfo+="[AS2Sender, InSitu] Results of moving file: "+InSituInfo.MoveFileToArchive(InSituTestRequest);
          }
        }
        if(error!=null) throw error;
      }
    }

    /// <summary>
    /// Flushes the buffer and returns its bytes as a readable stream; an IOException becomes 751.
    /// </summary>
    public DataStream ReadEncodedStream(MemoryOutputStream value){
      try{
        value.Flush();
        return new MemoryInputStream(value.ToArray());
      }catch(IOException ex){
        throw new EdiException(ex, 751, "Error reading stream.");
      }
    }

    /// <summary>
    /// Returns false without writing when the data is empty or the encoding names neither gzip nor
    /// deflate. For gzip, it checks and skips the header; deflate data is inflated from offset 0.
    /// </summary>
    public static bool DecompressPayload(byte[] data, string encoding, MemoryOutputStream output){
      if(data==null || data.Length==0 || StringUtil2.IsNullOrEmpty(encoding)) return false;
      encoding=encoding.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if(!(encoding.Contains("gzip") || encoding.Contains("deflate"))) return false;

      int position=0;
      if(encoding.Contains("gzip")){
        byte[] header=data;
        // The first three bytes must match the constant gzip header values, or 102 is thrown.
        if(header[position++]!=31 || header[position++]!=139 || header[position++]!=8)
          throw new EdiException(102, "The GZIP header is invalid.");

        int flags=header[position++];

        if((flags & 208)!=0)
          throw new EdiException(102, "The GZIP header is invalid.");
        // Skips the header's constant-length fields: four bytes, then one, then one.
        position+=4;
        position++;
        position++;
        if((flags & 4)!=0){
          byte lowByte=header[position++];
          if(lowByte==-1)
            throw new EdiException(102, "The GZIP header is invalid.");
          byte low=(byte)(lowByte & 0xff);

          byte highByte=header[position++];
          if(highByte==-1)
            throw new EdiException(102, "The GZIP header is invalid.");
          int high=(byte)(highByte & 0xff);

          // Little-endian length: bytes 5 and 1 give 5 + 256 = 261 bytes to skip.
          int extraLength=(low + (high << 8));
          for(int i=0; i<extraLength; i++){
            position++;
          }
        }

        // Fields ending in a zero byte are skipped up to and including that zero, stopping at the
        // end of the data.
        if((flags & 8) !=0)
          do {
            if(position>=header.Length) break;
          } while(header[position++] !=0);

        if((flags & 16) !=0)
          do {
            if(position>=header.Length) break;
          } while(header[position++] !=0);

        if((flags & 2) !=0){
          position++;
          position++;
        }
      }

      Inflater inflater=new Inflater();
      byte[] buffer=new byte[65536];
      int count=0;
      inflater.SetInput(data, position, data.Length-position);
      // Inflates 64 KiB at a time into output until no input remains.
      do {
        count=inflater.Inflate(buffer, 0, buffer.Length);
        output.Write(buffer, 0, count);
      } while(inflater.GetRemaining()>0);
      return true;
    }

    public void SetInSituTest(InSituRequest value){
      InSituTestRequest=value;
    }
    public void SetInSituInfo(InSituTestRunner value){
      InSituInfo=value;
    }
    /// <summary>
    /// Writes one InSitu report file. Its path is the status directory plus the instruction suffix,
    /// "_send" when sending to oneself, and an extension. For example, suffix "_mdn" with no error
    /// and no status flag gives "&lt;dir&gt;_mdn_P.sts". An Ignore instruction with no error writes
    /// nothing.
    /// </summary>
    protected void WriteInSituFile(string errorText, ReportInstruction instruction, bool isStatus){
      string path=InSituInfo.GetAs2Recipient();
      if(instruction.Kind==InstructionBase.Ignore && errorText.Equals("")) return;
      path+=instruction.FileSuffix;

      if(As2From.Equals(this.As2To) && !As2From.Equals(""))
        path+="_send";
      if(instruction is UploadInstruction)
        path+=".uld";
      else if(isStatus)
        path+=".sts";
      else
        path+=errorText.Equals("") ? "_P.sts" : "_N.sts";

      byte[] content;
      // Upload content is the reply body for ThisPayload; otherwise it is the indexed payload file
      // (when the test has several), the in-memory document or the document file.
      if(instruction is UploadInstruction && !isStatus){
        if(((UploadInstruction)instruction).Kind==InstructionBase.ThisPayload){
          content=ResponseBodyBuffer.ToArray();
        }
        else if(InSituTestRequest.PayloadFiles.Count>1){
          try{
            // PayloadIndex counts from 1, so index 1 reads the first payload file.
            int index=((UploadInstruction)instruction).PayloadIndex-1;
            string fileName=(string)InSituTestRequest.PayloadFiles[index];
            System.IO.FileStream input = new System.IO.FileStream(System.IO.Path.Combine(InSituPayloadDir, fileName), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            content=new byte[input.Length];
            input.Read(content, 0, (int)input.Length);
            input.Close();
          }catch{
            content=null;
          }
        }
        else if(OutgoingDocument.GetData()!=null && OutgoingDocument.GetData().Length!=0){
          content=OutgoingDocument.GetData();
        }
        else if(OutgoingDocument.GetContentId()!=null){
          System.IO.FileStream input = new System.IO.FileStream(OutgoingDocument.GetContentId(), System.IO.FileMode.Open, System.IO.FileAccess.Read);
          content=new byte[input.Length];
          input.Read(content, 0, (int)input.Length);
          input.Close();
        }
        else content=null;
      }
      else if(instruction is UploadInstruction & isStatus && !asyncMdnMode)
      {
        if(((UploadInstruction)instruction).Kind==InstructionBase.ThisPayload){
          content=ResponseHeaderBuffer.ToArray();
        }
        else{
          content=StringUtil2.EncodeText(this.ReceivedMessage.GetDispositionText());
        }
      }
      else if(instruction is UploadInstruction & isStatus && asyncMdnMode)
      {
        ByteBuilder buffer=new ByteBuilder();
        if(((UploadInstruction)instruction).Kind == InstructionBase.ThisPayload){
          buffer.Append(StringUtil2.EncodeText(ReceivedMessage.GetHeaders()+"\r\n"));
        }
        buffer.Append(ReceivedMessage.GetContent());
        content=buffer.ToArray();
      } else{
        // For every other report, the content is the error text, which is empty on success.
        content=StringUtil2.EncodeText(errorText);
      }
      if(content!=null){
        // FileMode.Create replaces an earlier report at the same path.
        System.IO.FileStream output = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
        output.Write(content, 0, content.Length);
        output.Close();
      }
    }
  }
}
