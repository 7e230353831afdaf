/*
 * Runs the SSL 3.0 to TLS 1.3 handshake for either role, plus the record layer that carries it,
 * between a channel and an application listener. Incoming bytes enter through ReceiveRecords, are
 * cut into records by NextRecord, decrypted by DecryptRecord once a read state is active, and
 * dispatched by ProcessRecord to alert, ChangeCipherSpec, application-data or handshake handling.
 * ProcessHandshakeMessage routes each handshake message to a handler that checks the integer state
 * field and sends the next flight. Outgoing messages pass through SendHandshake, which also
 * appends them to the handshakeMessages transcript, then SendRecord and EncryptAndSend, and reach
 * the channel through Transmit, which collects a whole flight while outputBuffer is set.
 * pendingState holds what is being negotiated and currentState what protects records now;
 * ChangeCipherSpec or the TLS 1.3 key steps move values from the first to the second. The setters
 * only store options that the handshake reads when it runs.
 */
namespace SqlFunctions {
internal sealed class TlsHandshake : StreamFilter
{
    /// <summary>
    /// Bytes left from the previous ReceiveRecords call that did not yet form a complete record.
    /// KeepRemainder sets or clears it, and ReceiveRecords puts it in front of the next input.
    /// </summary>
    private byte[] pendingInput;
    /// <summary>
    /// Parameters applied to records right now. It stays null until the first ChangeCipherSpec is
    /// sent or received, or until TLS 1.3 handshake keys are derived; that is when SendRecord and
    /// ProcessRecord start encrypting and decrypting.
    /// </summary>
    private TlsHandshakeState currentState;
    /// <summary>
    /// Parameters being negotiated by the running handshake. CreateHandshakeState replaces them on
    /// each new ClientHello, except the second ClientHello of a TLS 1.3 HelloRetryRequest exchange.
    /// </summary>
    private TlsHandshakeState pendingState;
    /// <summary>
    /// Handshake progress code checked by the message handlers: 0 is a client waiting for
    /// ServerHello, 1 a client after a pre-1.3 ServerHello, 2 a server waiting for ClientHello, 3
    /// expecting Certificate, 4 after a Certificate, 8 expecting Finished, 10 established, 20
    /// closed, and 30 and 31 a client after a TLS 1.3 ServerHello and EncryptedExtensions.
    /// </summary>
    private int state;
    /// <summary>
    /// Transcript of handshake messages in wire order, fed by SendHandshake and
    /// AppendHandshakeMessage. CertificateVerify, Finished and the TLS 1.3 key derivation hash it,
    /// and FinishHandshake drops it once the handshake is over.
    /// </summary>
    private DataBuffer handshakeMessages;
    private bool requireClientCertificate;
    private Certificate localCertificate;
    /// <summary>
    /// Client-side session captured in SendChangeCipherSpec. CreateHandshakeState reuses it when
    /// reuse is allowed and its checks pass, and ProcessServerHello resumes it when the server
    /// echoes its session id.
    /// </summary>
    private ConnectionSecrets resumableSession;
    private bool readAllCertificates;
    /// <summary>
    /// True when a session was resumed. When a pre-1.3 Finished arrives, it decides which side
    /// still has to send ChangeCipherSpec and Finished.
    /// </summary>
    private bool abbreviatedHandshake;
    private ISessionStore sessionStore;
    private string serverName;
    /// <summary>
    /// Set only between BeginBuffering and FlushBuffer, so that a whole flight leaves in one
    /// channel write.
    /// </summary>
    private DataBuffer outputBuffer;
    /// <summary>
    /// Decrypted application data the channel did not accept yet. It is offered first when the next
    /// application-data record arrives or on close_notify, and it can also be pulled with
    /// ReadAppData.
    /// </summary>
    private byte[] unreadAppData;
    /// <summary>
    /// Start of a handshake message that continues in the next record; ProcessRecord joins it with
    /// that record's payload.
    /// </summary>
    private byte[] partialHandshake;
    /// <summary>
    /// Certificate validation options passed through to CertificateFactory unchanged. Bit
    /// 0x80000000 stops the client from passing serverName for the host name check.
    /// </summary>
    private int validationFlags;
    private bool allowWeakKeys;
    private bool debugLogging;
    private bool recordLogging;
    private bool checkRevocation;
    /// <summary>
    /// Set once TLS 1.3 is agreed: from ServerHello on the client, from supported_versions in
    /// ClientHello on the server. It switches record framing, message formats and the key schedule.
    /// </summary>
    private bool isTls13;
    /// <summary>
    /// Error that ended the handshake, stored by CompleteHandshake just before the host listener is
    /// given it; null after success.
    /// </summary>
    protected internal CngException pendingError;
    private IChannel channel;
    private IDataSink dataSink;
    private IClientHelloCallback clientHelloCallback;
    private bool quicMode;
    private byte[] clientHandshakeTrafficSecret;
    private byte[] serverHandshakeTrafficSecret;
    private byte[] clientTrafficSecret;
    private byte[] serverTrafficSecret;
    /// <summary>
    /// Raw extension 57 data taken from EncryptedExtensions and echoed in the ClientHello when in
    /// QUIC mode.
    /// </summary>
    private byte[] quicTransportParameters;
    private bool isClient = true;
    /// <summary>
    /// writeLock serialises WriteAppData callers. readLock guards only the joining of pendingInput
    /// with new input, so record processing itself runs outside any lock.
    /// </summary>
    private object writeLock = new object();
    private object readLock = new object();
    private bool allowSessionReuse = true;
    /// <summary>
    /// Two bits per protocol version, tested by IsSsl3Enabled (48), IsTls10Enabled (192),
    /// IsTls11Enabled (768), IsTls12Enabled (3072) and IsTls13Enabled (12288). The default 65535
    /// sets all of them.
    /// </summary>
    private int enabledVersions = 65535;
    /// <summary>
    /// Cipher suite filter handed to CipherSuite when offering or selecting suites. SetCipherFilter
    /// upper-cases it and turns null or empty into "*".
    /// </summary>
    private string cipherFilter = "*";
    private bool sendRenegotiationInfo = true;
    /// <summary>
    /// hash-signature pairs offered for TLS 1.2, turned into wire bytes by
    /// BuildSignatureAlgorithmList. A TLS 1.2 client also passes them to certificate validation.
    /// </summary>
    private string tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private string applicationProtocols = "";
    private string selectedProtocol = "";
    /// <summary>
    /// Size requested for the server's own ephemeral Diffie-Hellman group in
    /// SendServerDhKeyExchange.
    /// </summary>
    private int dhKeySize = 1024;
    private string supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private bool enableCipherPadding = true;
    private string certificateChainPath = "";
    private string crlPath = "";
    /// <summary>
    /// Versions the client placed in supported_versions; a TLS 1.3 ServerHello must pick one of
    /// them.
    /// </summary>
    private PathSegmentList offeredVersions = new PathSegmentList();
    /// <summary>
    /// Suites sent in the last ClientHello; a TLS 1.3 ServerHello must select one of them.
    /// </summary>
    private int[] offeredCipherSuites = new int[0];
    private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
    private string tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
    /// <summary>
    /// Groups for which the client creates a key share up front. BuildClientHelloExtensions tests
    /// membership with a substring search over this text, not an exact list match.
    /// </summary>
    private string keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    /// <summary>
    /// KeyAgreement objects created for the client's key shares, kept so that ProcessServerHello
    /// can pick the one whose group the server chose.
    /// </summary>
    private PathSegmentList keyShares = new PathSegmentList();
    private PathSegmentList offeredGroups = new PathSegmentList();
    /// <summary>
    /// Appended unchanged at the very end of the ClientHello extensions block.
    /// </summary>
    private byte[] extraClientHelloBytes = ChannelBase.N;
    private string certificatePolicyOids = "";
    /// <summary>
    /// The six negotiated values written by FinishHandshake and handed out by
    /// GetNegotiatedParameters.
    /// </summary>
    private System.Collections.Hashtable negotiatedParameters = new System.Collections.Hashtable(6);
    /// <summary>
    /// verify_data of the last Finished this side sent. BuildClientHelloExtensions sends it in
    /// renegotiation_info.
    /// </summary>
    private byte[] localVerifyData = ChannelBase.N;
    /// <summary>
    /// Single-entry list holding 0, written as the ec_point_formats list by both ClientHello and
    /// ServerHello; 0 is the uncompressed point format.
    /// </summary>
    public static int[] zeroPadding = new int[1];
    /// <summary>
    /// Turns text such as "sha256-rsa,sha1-dsa" into TLS 1.2 SignatureAndHashAlgorithm bytes: one
    /// hash byte and one signature byte per entry, in input order. Entries without exactly one
    /// dash, or with an unknown name on either side, are dropped silently, so "sha256-rsa,md4-rsa"
    /// yields only the pair 4,1. "all" maps to 255 on either side.
    /// </summary>
    internal static byte[] BuildSignatureAlgorithmList(string algorithms)
    {
      string[] entries = ByteUtility.k(algorithms, ",", true, true);
      ParameterSet2 result = new ParameterSet2();
      for (int i = 0; i < entries.Length; i++)
      {
        string[] parts = ByteUtility.k(entries[i], "-", true, true);
        if (parts.Length == 2)
        {
          int hash = -1;
          int signature = -1;
          string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          if (hashName.Equals("none"))
          {
            hash = 0;
          }
          else if (hashName.Equals("md5"))
          {
            hash = 1;
          }
          else if (hashName.Equals("sha1"))
          {
            hash = 2;
          }
          else if (hashName.Equals("sha224"))
          {
            hash = 3;
          }
          else if (hashName.Equals("sha256"))
          {
            hash = 4;
          }
          else if (hashName.Equals("sha384"))
          {
            hash = 5;
          }
          else if (hashName.Equals("sha512"))
          {
            hash = 6;
          }
          else if (hashName.Equals("all"))
          {
            hash = 255;
          }
          if (signatureName.Equals("anonymous"))
          {
            signature = 0;
          }
          else if (signatureName.Equals("rsa"))
          {
            signature = 1;
          }
          else if (signatureName.Equals("dsa"))
          {
            signature = 2;
          }
          else if (signatureName.Equals("ecdsa"))
          {
            signature = 3;
          }
          else if (signatureName.Equals("all"))
          {
            signature = 255;
          }
          // Both halves must be recognised; -1 still marks an unknown name and drops the entry.
          if (hash >= 0 && signature >= 0)
          {
            result.k(new byte[]{(byte)hash,(byte)signature});
          }
        }
      }
      return result.e();
    }
    /// <summary>
    /// Takes the hash code from the high byte of a two-byte TLS 1.2 scheme: 1025 (0x0401) gives 4,
    /// so "SHA256". Hash byte 0 and anything above 6 give an empty name, which
    /// ProcessCertificateVerify treats as "use the default hash".
    /// </summary>
    internal static string GetHashNameFromSignature(int scheme)
    {
      int hash = (scheme & 65280) >> 8;
      if (hash == 0)
      {
        return "";
      }
      if (hash == 1)
      {
        return "MD5";
      }
      if (hash == 2)
      {
        return "SHA1";
      }
      if (hash == 3)
      {
        return "SHA224";
      }
      if (hash == 4)
      {
        return "SHA256";
      }
      if (hash == 5)
      {
        return "SHA384";
      }
      if (hash == 6)
      {
        return "SHA512";
      }
      return "";
    }
    /// <summary>
    /// Returns true only when host is non-empty and fails to parse as an IP address. A DNS name
    /// gives true, and an IPv4 or IPv6 literal gives false. BuildClientHelloExtensions sends
    /// server_name only when this is true.
    /// </summary>
    internal static bool IsIpAddress(string host)
    {
      if (host == null || host.Length == 0)
      {
        return false;
      }
      try
      {
        System.Net.IPAddress.Parse(host);
        return false;
      }
      catch
      {
        return true;
      }
    }
    /// <summary>
    /// Builds a log text listing each suite as rendered by CipherSuite.X, one per line, separated
    /// by semicolons.
    /// </summary>
    internal static string DescribeCipherSuites(int[] suites)
    {
      BlobWriter writer = new BlobWriter();
      writer.NJ("Cipher Suites:\r\n    ");
      for (int i = 0; i < suites.Length; i++)
      {
        if (i > 0)
        {
          writer.NJ(";\r\n    ");
        }
        writer.NJ(CipherSuite.X(suites[i]));
      }
      return writer.e();
    }
    /// <summary>
    /// isClient fixes the role for the object's lifetime; validationFlags goes to certificate
    /// validation unchanged.
    /// </summary>
    public TlsHandshake(bool isClient, int validationFlags)
    {
      this.isClient = isClient;
      this.validationFlags = validationFlags;
    }
    public void SetLocalCertificate(Certificate certificate)
    {
      localCertificate = certificate;
    }
    public void SetRequireClientCertificate(bool value)
    {
      requireClientCertificate = value;
    }
    public object GetResumableSession()
    {
      return resumableSession;
    }
    /// <summary>
    /// Objects that are not ConnectionSecrets are ignored, leaving any earlier session in place.
    /// </summary>
    public void SetResumableSession(object session)
    {
      if (session is ConnectionSecrets)
      {
        resumableSession = (ConnectionSecrets)session;
      }
    }
    public void SetSessionStore(ISessionStore store)
    {
      sessionStore = store;
    }
    public void SetEnabledVersionFlags(int flags)
    {
      enabledVersions = flags;
    }
    public void SetEnableCipherPadding(bool value)
    {
      enableCipherPadding = value;
    }
    public void SetSupportedGroups(string groups)
    {
      supportedGroups = groups;
    }
    public void SetTls12SignatureAlgorithms(string algorithms)
    {
      tls12SignatureAlgorithms = algorithms;
    }
    public void SetTls13SignatureAlgorithms(string algorithms)
    {
      tls13SignatureAlgorithms = algorithms;
    }
    public void SetTls13SupportedGroups(string groups)
    {
      tls13SupportedGroups = groups;
    }
    public void SetKeyShareGroups(string groups)
    {
      keyShareGroups = groups;
    }
    public void SetRecordLogging(bool value)
    {
      recordLogging = value;
    }
    public void SetCertificateChainPath(string path)
    {
      certificateChainPath = path;
    }
    public void SetCrlPath(string path)
    {
      crlPath = path;
    }
    public void SetCheckRevocation(bool value)
    {
      checkRevocation = value;
    }
    public void SetApplicationProtocols(string protocols)
    {
      applicationProtocols = protocols;
    }
    public string GetSelectedProtocol()
    {
      return selectedProtocol;
    }
    public void SetAllowWeakKeys(bool value)
    {
      allowWeakKeys = value;
    }
    public void SetDhKeySize(int size)
    {
      dhKeySize = size;
    }
    public void SetCertificatePolicyOids(string oids)
    {
      certificatePolicyOids = oids;
    }
    public bool IsSsl3Enabled()
    {
      return (enabledVersions & 48) != 0;
    }
    /// <summary>
    /// Formats a version for the log. 771 down to 768 are named directly; any other value is
    /// checked against TlsHandshakeState.IsTls13Version on its low 16 bits before being reported as
    /// unknown.
    /// </summary>
    internal static string DescribeVersion(int version)
    {
      BlobWriter writer = new BlobWriter();
      writer.NJ("Selected TLS Version: ");
      switch (version)
      {
        case 771:
          writer.NJ("TLS1.2");
          break;
        case 770:
          writer.NJ("TLS1.1");
          break;
        case 769:
          writer.NJ("TLS1.0");
          break;
        case 768:
          writer.NJ("SSL3.0");
          break;
        default:
          if (TlsHandshakeState.IsTls13Version((short)(version & 65535)))
          {
            writer.NJ("TLS1.3");
          }
          else
          {
            writer.NJ("Unknown (" + version + ")");
          }
          break;
      }
      return writer.e();
    }
    public bool IsTls10Enabled()
    {
      return (enabledVersions & 192) != 0;
    }
    public bool IsTls11Enabled()
    {
      return (enabledVersions & 768) != 0;
    }
    public bool IsTls12Enabled()
    {
      return (enabledVersions & 3072) != 0;
    }
    public bool IsTls13Enabled()
    {
      return (enabledVersions & 12288) != 0;
    }
    public void SetServerName(string name)
    {
      serverName = name;
    }
    public string GetCipherFilter()
    {
      return cipherFilter;
    }
    public void SetCipherFilter(string filter)
    {
      if (filter == null || filter.Length == 0)
      {
        filter = "*";
      }
      cipherFilter = filter.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    }
    public void SetAllowSessionReuse(bool value)
    {
      allowSessionReuse = value;
    }
    public bool ShouldReadAllCertificates()
    {
      return readAllCertificates;
    }
    public void SetReadAllCertificates(bool value)
    {
      readAllCertificates = value;
    }
    public void SetSendRenegotiationInfo(bool value)
    {
      sendRenegotiationInfo = value;
    }
    public bool GetSendRenegotiationInfo()
    {
      return sendRenegotiationInfo;
    }
    public void SetExtraClientHelloBytes(byte[] data)
    {
      extraClientHelloBytes = data;
    }
    /// <summary>
    /// Every state other than 10 (established) and 20 (closed) counts as handshaking, so writers
    /// keep calling WaitForHandshake until one of those two is reached.
    /// </summary>
    public bool IsHandshaking()
    {
      return state != 10 && !(state == 20);
    }
    public object GetNoSessionToken()
    {
      return null;
    }
    public System.Collections.Hashtable GetNegotiatedParameters()
    {
      return negotiatedParameters;
    }
    /// <summary>
    /// Clears both parameter sets and the ALPN result. A client then sends its first ClientHello; a
    /// server moves to state 2 to wait for one. Any failure is reported through HandleError and
    /// rethrown wrapped in CngException.
    /// </summary>
    public void BeginHandshake(IChannel channel)
    {
      this.channel = channel;
      try
      {
        currentState = pendingState = null;
        selectedProtocol = "";
        if (isClient)
        {
          StartClientHandshake();
        }
        else
        {
          state = 2;
        }
      }
      catch (System.Exception ex)
      {
        HandleError(ex);
        throw new CngException(ex);
      }
    }
    /// <summary>
    /// The first call sends a warning-level close_notify (level 1, description 0), ignoring any
    /// send failure, and marks the connection closed. A call made when already closed only drops
    /// the channel reference.
    /// </summary>
    public void Shutdown()
    {
      if (state != 20)
      {
        try
        {
          SendAlert(1,0);
        }
        catch (System.Exception)
        {
        }
        state = 20;
      }
      else
      {
        channel = null;
      }
    }
    public bool HasUnreadAppData()
    {
      return unreadAppData != null;
    }
    /// <summary>
    /// Copies buffered application data out and requires HasUnreadAppData to be true. The count is
    /// clipped to the space after offset and to what is buffered. For example, 10 buffered bytes
    /// and count 4 return 4 and keep the last 6 for the next call.
    /// </summary>
    public int ReadAppData(byte[] buffer, int offset, int count)
    {
      count = System.Math.Min(buffer.Length - offset, count);
      count = System.Math.Min(unreadAppData.Length, count);
      ArrayHelper.b(unreadAppData, 0, buffer, offset, count);
      if (count < unreadAppData.Length)
      {
        unreadAppData = ByteUtility.H(unreadAppData, count, unreadAppData.Length - count);
      }
      else
      {
        unreadAppData = null;
      }
      return count;
    }
    /// <summary>
    /// Entry point for bytes from the network; empty input is ignored. The leftover partial record
    /// is joined with the new bytes under readLock, then every complete record is processed, and an
    /// incomplete tail goes back into pendingInput.
    /// </summary>
    public void ReceiveRecords(byte[] buffer, int offset, int count)
    {
      if (count == 0)
      {
        return;
      }
      System.Exception error = null;
      DataBuffer input = null;
      lock (readLock)
      {
        int pendingLength = pendingInput != null ? pendingInput.Length : 0;
        input = new DataBuffer(pendingLength + count);
        if (pendingLength > 0)
        {
          input.n(pendingInput);
        }
        input.a(buffer, offset, count);
      }
      try
      {
        ProcessRecords(input);
      }
      catch (System.Exception ex)
      {
        error = ex;
      }
      // Errors are reported to the channel and the listener, and end the handshake, before being
      // rethrown as CngException.
      if (error != null)
      {
        HandleError(error);
        if (error is CngException)
        {
          throw (CngException)error;
        }
        throw new CngException(error);
      }
      // A record that closed the connection, such as a close_notify, leads to the channel's DF
      // call with true after processing.
      if (state == 20 && channel != null)
      {
        channel.DF(true);
      }
    }
    /// <summary>
    /// Sends application data. Once the connection is closed, the bytes go to the channel's B call
    /// as they are, without record framing. Otherwise the caller waits for the handshake to finish
    /// and the data is framed and encrypted. All of this happens under writeLock, so records from
    /// different callers do not interleave.
    /// </summary>
    public void WriteAppData(byte[] buffer, int offset, int count, int mode)
    {
      lock (writeLock)
      {
        if (state == 20 && channel != null)
        {
          channel.B(buffer,offset,count,mode,count);
          return;
        }
        // The wait happens while writeLock is held, so other writers queue behind it.
        while (IsHandshaking())
        {
          WaitForHandshake();
        }
        try
        {
          SendAppData(buffer,offset,count,mode);
        }
        catch (System.Exception ex)
        {
          HandleError(ex);
          if (ex is CngException)
          {
            throw;
          }
          throw new CngException(ex);
        }
      }
    }
    /// <summary>
    /// One listener object may implement both interfaces and then fills both slots; objects
    /// implementing neither change nothing.
    /// </summary>
    public void SetListeners(object listener)
    {
      if (listener is IDataSink)
      {
        dataSink = (IDataSink)listener;
      }
      if (listener is IClientHelloCallback)
      {
        clientHelloCallback = (IClientHelloCallback)listener;
      }
    }
    /// <summary>
    /// Chooses between AlgorithmFactory.RR and AlgorithmFactory.Rj for the key-exchange signature
    /// hash. RR is used when the current or the pending state is at least TLS 1.0 but neither SSL
    /// 3.0 nor TLS 1.2; Rj is used otherwise.
    /// </summary>
    private System.Security.Cryptography.HashAlgorithm CreateHash(string name)
    {
      bool useTlsHash = (currentState != null && currentState.IsAtLeastTls10() && !currentState.IsSsl3() && !currentState.IsTls12());
      if (!useTlsHash)
      {
        useTlsHash = (pendingState != null && pendingState.IsAtLeastTls10() && !pendingState.IsSsl3() && !pendingState.IsTls12());
      }
      if (useTlsHash)
      {
        return AlgorithmFactory.RR(name);
      }
      return AlgorithmFactory.Rj(name);
    }
    /// <summary>
    /// Passes an error code and message to the channel and, when the listener is a ChannelBase, to
    /// the listener as well, without throwing or changing state.
    /// </summary>
    private void ReportError(int code, string message)
    {
      if (channel != null)
      {
        channel.Dt(new CngException(code,message));
      }
      if (dataSink != null)
      {
        ChannelBase host = dataSink as ChannelBase;
        if (host != null)
        {
          host.hK(code,message);
        }
      }
    }
    /// <summary>
    /// Shared failure path. It wraps errors that are not CngException, reports them to the channel
    /// and listener, and, unless the connection was already established, passes the exception to
    /// the host through CompleteHandshake.
    /// </summary>
    private void HandleError(System.Exception error)
    {
      CngException exception;
      if (error is CngException)
      {
        exception = (CngException)error;
      }
      else
      {
        exception = new CngException(error);
      }
      if (channel != null)
      {
        channel.Dt(exception);
      }
      if (dataSink != null)
      {
        ChannelBase host = dataSink as ChannelBase;
        if (host != null)
        {
          host.hK(exception.f(),error.Message);
        }
      }
      if (state != 10)
      {
        CompleteHandshake(exception);
      }
    }
    private void Log(string message)
    {
      if (dataSink != null)
      {
        dataSink.Ml(message);
      }
    }
    /// <summary>
    /// Lets the listener decide on the server certificate. accept[0] starts as true only for a
    /// clean status, and its value after the F call decides. A failing status is put in brackets in
    /// front of the message. Without a listener, only a clean status is accepted.
    /// </summary>
    private bool ConfirmServerCertificate(byte[] chain, Certificate certificate, uint status, string message)
    {
      if (dataSink != null)
      {
        bool[] accept = new bool[]{status == TlsUtilities.NoErrorCode};
        if (status != TlsUtilities.NoErrorCode)
        {
          message = "[" + ByteUtility.vr((int)status) + "] " + message;
        }
        dataSink.F(chain,certificate.HH(),certificate.Ha(),message,accept);
        return accept[0];
      }
      return status == TlsUtilities.NoErrorCode;
    }
    /// <summary>
    /// Stores the outcome (null for success), gives it to a ConnectionHost listener, then calls the
    /// channel's FK hook.
    /// </summary>
    private void CompleteHandshake(CngException error)
    {
      if (dataSink != null && dataSink is ConnectionHost)
      {
        ConnectionHost host = (ConnectionHost)dataSink;
        pendingError = error;
        host.iy(error);
      }
      if (channel != null)
      {
        channel.FK();
      }
    }
    /// <summary>
    /// The certificate arrays have one element each so that the callback can replace their
    /// contents; ProcessClientHello reads them back afterwards.
    /// </summary>
    private void RaiseClientHello(string cipherSuites, string signatureSchemes, int[] storeTypes, string[] storeNames, string[] passwords, string[] subjects)
    {
      if (clientHelloCallback != null)
      {
        clientHelloCallback.R("",cipherSuites,signatureSchemes,storeTypes,storeNames,passwords,subjects);
      }
    }
    /// <summary>
    /// Server-side counterpart of ConfirmServerCertificate for a client certificate, asking the
    /// ClientHello callback instead of the data listener.
    /// </summary>
    private bool ConfirmClientCertificate(byte[] chain, Certificate certificate, uint status, string message)
    {
      if (clientHelloCallback != null)
      {
        bool[] accept = new bool[]{status == TlsUtilities.NoErrorCode};
        if (status != TlsUtilities.NoErrorCode)
        {
          message = "[" + ByteUtility.vr((int)status) + "] " + message;
        }
        clientHelloCallback.h("",chain,certificate.HH(),certificate.Ha(),message,accept);
        return accept[0];
      }
      return status == TlsUtilities.NoErrorCode;
    }
    /// <summary>
    /// Calls the channel's FD hook only when a listener is set. Otherwise it returns at once, and
    /// the loops around it check IsHandshaking again straight away.
    /// </summary>
    private void WaitForHandshake()
    {
      if (dataSink != null)
      {
        channel.FD();
      }
    }
    /// <summary>
    /// Starts collecting outgoing bytes so that a handshake flight goes out in one channel call;
    /// 16384 is only the starting capacity.
    /// </summary>
    private void BeginBuffering()
    {
      outputBuffer = new DataBuffer(16384);
    }
    /// <summary>
    /// outputBuffer is cleared before Transmit so that the flush itself reaches the channel instead
    /// of going back into the buffer. The flight can include records already encrypted after
    /// ChangeCipherSpec, because Transmit carries ciphertext too.
    /// </summary>
    private void FlushBuffer()
    {
      DataBuffer buffered = outputBuffer;
      outputBuffer = null;
      Transmit(buffered);
    }
    /// <summary>
    /// Splits data into records of at most 16384 bytes, the TLS plaintext limit: 40000 bytes go out
    /// as 16384, 16384 and 7232. Mode 2 passes a copy of each sent chunk to the channel's DD call,
    /// mode 3 calls DD with null, and other modes skip it.
    /// </summary>
    private void SendAppData(byte[] data, int offset, int count, int mode)
    {
      int remaining = count;
      while (remaining > 0)
      {
        int chunk = System.Math.Min(16384, remaining);
        // A renegotiation started between chunks makes the remaining chunks wait until it
        // finishes.
        while (IsHandshaking())
        {
          WaitForHandshake();
        }
        SendRecord(23, currentState.ProtocolVersion, data, offset, chunk);
        if (mode == 2 && channel != null)
        {
          byte[] sent = ByteUtility.H(data, offset, chunk);
          channel.DD(sent);
        }
        else if (mode == 3 && channel != null)
        {
          channel.DD(null);
        }
        offset += chunk;
        remaining -= chunk;
      }
    }
    /// <summary>
    /// In QUIC mode, handshake bytes are passed on with no record header at all. Otherwise they are
    /// wrapped in a record of the given content type.
    /// </summary>
    private void SendMessage(byte contentType, short version, DataBuffer message)
    {
      if (quicMode)
      {
        Transmit(message);
        if (recordLogging)
        {
          LogRecord(message, null, true);
        }
      }
      else
      {
        SendRecord(contentType, version, message.d(), 0, message.L());
      }
    }
    /// <summary>
    /// Builds the record header and length, then either hands the record to EncryptAndSend under
    /// the current write state or sends it as it is. TLS 1.3 records always carry 771 as their
    /// legacy version.
    /// </summary>
    private void SendRecord(byte contentType, short version, byte[] data, int offset, int count)
    {
      if (isTls13)
      {
        version = 771;
      }
      DataBuffer record = CreateRecordHeader(contentType, version);
      record.P(count);
      record.a(data,offset,count);
      // Until a ChangeCipherSpec or a TLS 1.3 key switch makes a write state active, records,
      // including the hellos, go out unencrypted.
      if (currentState != null && currentState.IsWriteActive())
      {
        record.f();
        EncryptAndSend(record);
      }
      else
      {
        Transmit(record);
        if (recordLogging)
        {
          LogRecord(record, null, true);
        }
      }
    }
    /// <summary>
    /// Fills in the length and adds the message to the transcript before sending it, so that a
    /// Finished or CertificateVerify computed later covers it.
    /// </summary>
    private void SendHandshake(DataBuffer message)
    {
      SetHandshakeLength(message);
      handshakeMessages.n(message.d());
      SendMessage(22, pendingState.ProtocolVersion, message);
    }
    /// <summary>
    /// The handshake length excludes the four-byte header (type plus three-byte length). A 50-byte
    /// message gets 46 written after its type byte.
    /// </summary>
    private void SetHandshakeLength(DataBuffer message)
    {
      int length = message.L() - 4;
      message.e(1, length);
    }
    /// <summary>
    /// Sends a fatal alert with the given description and then throws, so callers can rely on
    /// execution not continuing past it.
    /// </summary>
    private void Fail(int alert, string message)
    {
      SendAlert(2, alert);
      throw new CngException(message);
    }
    /// <summary>
    /// Encrypts one plaintext record built by SendRecord and transmits it. The header is read back
    /// from the record, and the payload is then protected either on the AEAD branch (D.NC() true)
    /// or on the MAC-then-encrypt branch.
    /// </summary>
    private void EncryptAndSend(DataBuffer record)
    {
      byte contentType = record.X();
      byte innerType = contentType;
      short version = record.i();
      // TLS 1.3 hides the real type: the outer record is labelled application data (23), and the
      // inner type is appended after the payload.
      if (isTls13)
      {
        contentType = 23;
      }
      int length = record.i();
      DataBuffer plain = new DataBuffer();
      // D.a() sizes both the explicit IV and the block padding on the non-AEAD branch.
      int blockSize = currentState.WriteState.D.a();
      byte[] payload = record.yu(length);
      if (isTls13)
      {
        LogHexDump("AEAD plainText",payload);
        // No padding is added: paddingLength stays 0, so the inner plaintext is the payload plus
        // one type byte.
        int paddingLength = 0;
        byte[] padded = new byte[payload.Length+1+paddingLength];
        ArrayHelper.b(payload, 0, padded, 0, payload.Length);
        padded[payload.Length] = innerType;
        for (int i = 0; i < paddingLength; i++)
        {
          padded[payload.Length+i+1] = (byte)(0);
        }
        payload = padded;
        LogHexDump("AEAD plainTextWithPadding",padded);
      }
      DataBuffer output = CreateRecordHeader(contentType, version);
      if (currentState.WriteState.D.NC())
      {
        DataBuffer nonce = new DataBuffer();
        DataBuffer additionalData = new DataBuffer();
        long sequence = currentState.WriteState.c();
        // In TLS 1.3 the nonce is the write IV XORed with the sequence number. The additional data
        // is the outer header with the encrypted length, i.e. the plaintext plus D.e(), the size
        // DecryptRecord strips as the tag: 100 inner bytes with a 16-byte tag give 116.
        if (isTls13)
        {
          byte[] iv = currentState.WriteState.n();
          nonce.n(BuildNonce(iv,sequence));
          additionalData.f(contentType);
          additionalData.b(version);
          additionalData.P(payload.Length+currentState.WriteState.D.e());
        }
        else
        {
          // In TLS 1.2 AEAD the nonce is the write IV followed by the 8-byte sequence number,
          // which is also sent in clear before the ciphertext. The additional data covers
          // sequence, type, version and plaintext length.
          nonce.n(currentState.WriteState.n());
          nonce.yT(sequence);
          additionalData.yT(sequence);
          additionalData.f(contentType);
          additionalData.b(version);
          additionalData.P(length);
        }
        currentState.WriteState.D.r(nonce.m(),additionalData.m(),null);
        if (debugLogging)
        {
          LogHexDump("AEAD encrypt Nonce",nonce.m());
          LogHexDump("AEAD encrypt additional_data",additionalData.m());
          LogHexDump("AEAD encrypt Key",currentState.WriteState.D.X());
        }
        byte[] encrypted = currentState.WriteState.D.w(payload);
        LogHexDump("AEAD encrypted data+tag",encrypted);
        if (isTls13)
        {
          output.P(encrypted.Length);
          output.n(encrypted);
        }
        else
        {
          output.P(8+encrypted.Length);
          output.yT(sequence);
          output.n(encrypted);
        }
        Transmit(output);
      }
      else
      {
        // From TLS 1.1 on, on the branch where D.m() is false, an explicit IV of D.a() bytes from
        // AlgorithmFactory.Rl leads the plaintext. It is encrypted but not covered by the MAC.
        if (!currentState.WriteState.D.m() && currentState.IsAtLeastTls11())
        {
          byte[] explicitIv = AlgorithmFactory.Rl(blockSize);
          plain.n(explicitIv);
        }
        plain.n(payload);
        long sequenceNumber = currentState.WriteState.c();
        // The MAC covers only the payload, together with the sequence number and the outer content
        // type.
        AppendMac(payload,plain,sequenceNumber,contentType);
        if (!currentState.WriteState.D.m())
        {
          int plainLength = plain.L();
          // Padding fills the data plus one count byte up to a whole block, and every pad byte
          // holds the pad count. With D.a() of 16 and 37 plain bytes: 16 - 38 % 16 = 10, so ten
          // bytes of 10 plus a final 10 give 48. When data plus one already fills a block, the
          // computed value equals the block size and is cut to 0.
          int padding = blockSize - (plainLength + 1) % blockSize;
          if (padding == blockSize)
          {
            padding = 0;
          }
          for (int i = 0; i < padding; i++)
          {
            plain.v(padding);
          }
          plain.v(padding);
        }
        byte[] plainBytes = plain.m();
        LogHexDump("Plain",plainBytes);
        byte[] cipherText = currentState.WriteState.D.w(plainBytes);
        LogHexDump("Encrypted",cipherText);
        output.P(cipherText.Length);
        output.n(cipherText);
        Transmit(output);
      }
      // The log receives the plaintext record and the encrypted output together.
      if (recordLogging)
      {
        LogRecord(record, output, true);
      }
    }
    /// <summary>
    /// Builds the TLS 1.3 per-record nonce from the value ByteUtility.T returns for iv. Its last
    /// eight bytes are XORed with the big-endian sequence number, so sequence 1 flips only the
    /// lowest bit of the last byte, and sequence 0 leaves the bytes unchanged.
    /// </summary>
    internal byte[] BuildNonce(byte[] iv, long sequence)
    {
      byte[] nonce = ByteUtility.T(iv);
      for (int i = 0; i < 8; i++)
      {
        nonce[nonce.Length - i - 1] ^= (byte)(sequence >> i * 8 & 255L);
      }
      return nonce;
    }
    /// <summary>
    /// Writes the record to the channel when not buffering, or appends it to outputBuffer during a
    /// flight. With no channel and no buffer the bytes are dropped.
    /// </summary>
    private void Transmit(DataBuffer record)
    {
      byte[] data = record.d();
      int length = record.L();
      if (outputBuffer == null)
      {
        if (channel != null)
        {
          channel.B(data,0,length,1,length);
        }
      }
      else
      {
        outputBuffer.a(data,0,length);
      }
    }
    /// <summary>
    /// Starts a record with content type and version; callers append the two-byte length and the
    /// body.
    /// </summary>
    private DataBuffer CreateRecordHeader(byte contentType, short version)
    {
      DataBuffer header = new DataBuffer();
      header.f(contentType);
      header.b(version);
      return header;
    }
    /// <summary>
    /// Starts a handshake message with its type and a zero length placeholder, which
    /// SetHandshakeLength overwrites once the body is complete.
    /// </summary>
    private DataBuffer CreateHandshakeMessage(byte type)
    {
      DataBuffer message = new DataBuffer();
      message.f(type);
      message.s(0);
      return message;
    }
    /// <summary>
    /// Reads a length-prefixed list of fixed-width integers into values. sizeBytes (1 to 4) is the
    /// width of the total and intSize the width of each value; other widths throw. It returns the
    /// bytes consumed including the prefix: with prefix 1, intSize 2 and a total of 4 it reads two
    /// values and returns 5. Callers compare this result with the size they expected.
    /// </summary>
    private static int ReadIntList(DataBuffer buffer, int sizeBytes, int intSize, PathSegmentList values)
    {
      int read = 0;
      int total = 0;
      switch (sizeBytes)
      {
        case 1:
          total = buffer.X();
          break;
        case 2:
          total = buffer.i();
          break;
        case 3:
          total = buffer.z();
          break;
        case 4:
          total = buffer.wL();
          break;
        default:
          throw new CngException("Invalid sizeBytes="+sizeBytes);
      }
      while (read < total)
      {
        switch (intSize)
        {
          case 1:
            int byteValue = buffer.X();
            values.Add((object)byteValue);
            read += intSize;
            break;
          case 2:
            int shortValue = buffer.i();
            values.Add((object)shortValue);
            read += intSize;
            break;
          case 3:
            int mediumValue = buffer.z();
            values.Add((object)mediumValue);
            read += intSize;
            break;
          case 4:
            int intValue = buffer.wL();
            values.Add((object)intValue);
            read += intSize;
            break;
          default:
            read += intSize;
            throw new CngException("Invalid intSize="+intSize);
        }
      }
      return read+sizeBytes;
    }
    /// <summary>
    /// Reads a length-prefixed list of type-length-value items, such as TLS extensions. Each type
    /// goes into types (unless typeSize is 0) and each body into items. It returns the bytes
    /// consumed including the prefix: a two-byte total of 7 holding one item with a 2-byte type, a
    /// 2-byte length and 3 data bytes returns 9.
    /// </summary>
    private static int ReadTypedItems(DataBuffer buffer, int sizeBytes, int typeSize, int itemLenSize, PathSegmentList types, PathSegmentList items)
    {
      int read = 0;
      int total = 0;
      switch (sizeBytes)
      {
        case 1:
          total = buffer.X();
          break;
        case 2:
          total = buffer.i();
          break;
        case 3:
          total = buffer.z();
          break;
        case 4:
          total = buffer.wL();
          break;
        default:
          throw new CngException("Invalid sizeBytes="+sizeBytes);
      }
      read += sizeBytes;
      while (read < total + sizeBytes)
      {
        int type = 0;
        switch (typeSize)
        {
          case 1:
            type = buffer.X();
            types.Add((object)type);
            break;
          case 2:
            type = buffer.i();
            types.Add((object)type);
            break;
          case 3:
            type = buffer.z();
            types.Add((object)type);
            break;
          case 4:
            type = buffer.wL();
            types.Add((object)type);
            break;
          default:
            throw new CngException("Invalid typeSize="+typeSize);
          // typeSize 0 means items have no type field, so nothing is added to types.
          case 0:
            break;
         }
        read += typeSize;
        int itemLength = 0;
        switch (itemLenSize)
        {
          case 1:
            itemLength = buffer.X();
            break;
          case 2:
            itemLength = buffer.i();
            break;
          case 3:
            itemLength = buffer.z();
            break;
          case 4:
            itemLength = buffer.wL();
            break;
          default:
            throw new CngException("Invalid itemLenSize="+itemLenSize);
        }
        read += itemLenSize;
        byte[] item = buffer.yu(itemLength);
        read += itemLength;
        items.Add((object)item);
      }
      return read;
    }
    /// <summary>
    /// Client side: walks the TLS 1.3 EncryptedExtensions list. server_name acknowledgements are
    /// skipped, supported_groups is only length-checked, ALPN sets selectedProtocol, and QUIC
    /// transport parameters are kept. Every other type, named or unknown, ends the handshake with
    /// fatal alert 47. On success it moves to state 31 and returns the bytes consumed including the
    /// two-byte total.
    /// </summary>
    private int ReadEncryptedExtensions(DataBuffer buffer)
    {
      int total = buffer.i();
      int read = 0;
      while (read < total)
      {
        int type = buffer.i() & 65535;
        int length = buffer.i();
        // Each entry's full size (four header bytes plus body) is counted before it is handled, so
        // the final count can be compared with the message length.
        read += 4+length;
        switch (type)
        {
          case 0:
            buffer.w(length);
            break;
          case 1:
            buffer.w(length);
            Fail(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
            break;
          case 10:
            PathSegmentList groups = new PathSegmentList();
            if (ReadIntList(buffer, 2, 2, groups) != length)
            {
              Fail(50, "Invalid EXT_SUPPORTED_GROUPS size.");
            }
            break;
          case 14:
            buffer.w(length);
            Fail(47, "Unsupported extension: EXT_USE_SRTP");
            break;
          case 15:
            buffer.w(length);
            Fail(47, "Unsupported extension: EXT_HEARTBEAT");
            break;
          // ALPN: after the two-byte list length, each name has a one-byte length; several names
          // are joined with commas.
          case 16:
            buffer.i();
            int position = 2;
            selectedProtocol = "";
            while (position < length)
            {
              int nameLength = buffer.X() & 255;
              if (nameLength > 0 && selectedProtocol.Length > 0)
              {
                selectedProtocol += ",";
              }
              if (nameLength > 0)
              {
                selectedProtocol += ByteUtility.vT(buffer.yu(nameLength));
              }
              position += nameLength+1;
            }
            break;
          case 19:
            buffer.w(length);
            Fail(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
            break;
          case 42:
            buffer.w(length);
            Fail(47, "Unsupported extension: EXT_EARLY_DATA");
            break;
          case 57:
            quicTransportParameters = buffer.yu(length);
            break;
          default:
            buffer.w(length);
            Fail(47, "Unsupported extension: "+type);
            break;
        }
      }
      state = 31;
      return read+2;
    }
    /// <summary>
    /// Parses a TLS 1.3 NewSessionTicket only to check its size. Lifetime, age add, nonce, ticket
    /// and extensions are read and discarded, and the consumed byte count is returned for
    /// comparison with the message length.
    /// </summary>
    private int ReadNewSessionTicket(DataBuffer buffer)
    {
      int read = 0;
      buffer.wL();
      read += 4;
      buffer.wL();
      read += 4;
      int nonceLength = buffer.X();
      read += 1;
      buffer.yu(nonceLength);
      read += nonceLength;
      int ticketLength = buffer.i();
      read += 2;
      byte[] ticket = buffer.yu(ticketLength);
      read += ticket.Length;
      PathSegmentList types = new PathSegmentList();
      PathSegmentList items = new PathSegmentList();
      return read + ReadTypedItems(buffer, 2, 2, 2, types, items);
    }
    /// <summary>
    /// Handles one complete record: decrypts it when a read state is active, reassembles handshake
    /// messages split across records, and dispatches by content type. After close, each record's
    /// raw bytes go straight to the application.
    /// </summary>
    private void ProcessRecord(DataBuffer record)
    {
      DataBuffer buffer = record;
      DataBuffer encrypted = new DataBuffer();
      if (state == 20)
      {
        Deliver(buffer.d(),0,buffer.L());
        return;
      }
      byte contentType = buffer.O(0);
      // In TLS 1.3 only application-data records (23) are decrypted; records of other types arrive
      // unencrypted and pass through.
      if (currentState != null && currentState.IsReadActive() && (!isTls13 || contentType == 23))
      {
        if (recordLogging)
        {
          encrypted.n(record.m());
        }
        buffer = DecryptRecord(buffer);
      }
      // Before any parameters exist, this only checks that some version is enabled, because
      // GetHighestVersion throws when none is.
      if (currentState == null && pendingState == null)
      {
        GetHighestVersion();
      }
      int length = 0;
      // A saved fragment means this record continues a handshake message. Its data is joined to
      // the fragment and treated as handshake data whatever the record's own type.
      if (partialHandshake != null)
      {
        byte[] joined = TlsUtilities.ConcatTwo(partialHandshake, buffer.c(5));
        buffer = new DataBuffer(joined);
        contentType = 22;
        length = joined.Length;
        partialHandshake = null;
      }
      else
      {
        contentType = buffer.X();
        // The record version is skipped; length is the body size that follows.
        buffer.i();
        length = buffer.i();
      }
      if (recordLogging)
      {
        LogRecord(buffer, (encrypted.L() > 0 ? encrypted : null), false);
      }
      switch (contentType)
      {
      case 22:
        ProcessHandshakeRecord(buffer,length);
        break;
      case 21:
        ProcessAlert(buffer);
        break;
      case 20:
        // A server accepts ChangeCipherSpec only once pendingState.ServerRandom, the slot
        // GenerateMasterSecret and resumption fill with the master secret, has been set.
        if (!isClient && pendingState.ServerRandom == null)
        {
          UnexpectedMessage("ChangeCipherSpec");
        }
        SwitchReadContext();
        break;
      case 23:
        DeliverAppData(buffer, length);
        break;
      // Bytes that are not a known record type are legal only as an SSL 2.0 formatted ClientHello,
      // on a server still in state 2.
      default:
        if (state == 2)
        {
          ProcessSsl2Record(record);
          break;
        }
        throw new CngException(278, "SSL data packet with unknown Content Type");
      }
    }
    /// <summary>
    /// Accepts only an SSL 2.0 formatted ClientHello (message type 1). The 15-bit length excludes
    /// the two-byte header, and the transcript starts over with the message body taken from offset
    /// 2.
    /// </summary>
    private void ProcessSsl2Record(DataBuffer record)
    {
      record.f();
      int length = record.i() & 32767;
      byte messageType = record.X();
      if (messageType == 1)
      {
        handshakeMessages = new DataBuffer();
        AppendHandshakeMessage(messageType, record, 2, length);
        ProcessSsl2ClientHello(record);
        return;
      }
      throw new CngException(278, "SSL 2.0 not supported");
    }
    /// <summary>
    /// Adds raw message bytes to the transcript; type 0 (HelloRequest) is never included.
    /// </summary>
    private void AppendHandshakeMessage(byte type, DataBuffer buffer, int offset, int count)
    {
      if (type == 0)
      {
        return;
      }
      handshakeMessages.a(buffer.d(),offset,count);
    }
    /// <summary>
    /// Reverses EncryptAndSend for one record and returns a new plaintext record with its header.
    /// Every AEAD failure becomes fatal alert 20 with a generic message, and the other branch fails
    /// with the same alert on bad padding or a bad MAC.
    /// </summary>
    private DataBuffer DecryptRecord(DataBuffer record)
    {
      DataBuffer result = new DataBuffer();
      byte contentType = record.X();
      short version = record.i();
      int length = record.i();
      if (currentState.ReadState.D.NC())
      {
        DataBuffer nonce = new DataBuffer();
        DataBuffer additionalData = new DataBuffer();
        byte[] cipherText = ChannelBase.N;
        byte[] tag = ChannelBase.N;
        if (isTls13)
        {
          // The encrypted part must be longer than the tag; a record of exactly tag size has no
          // room for the inner content type.
          if (length <= currentState.ReadState.D.e())
          {
            SendAlert(2, 50);
            throw new CngException(286, "AEAD encrypted packet is too short.");
          }
          byte[] iv = currentState.ReadState.n();
          long sequence = currentState.ReadState.c();
          nonce.n(BuildNonce(iv,sequence));
          // The last D.e() bytes are the tag and the rest is ciphertext. The additional data is
          // the received header with the full encrypted length, matching what the sender
          // authenticated.
          cipherText = record.yu(record.a() - currentState.ReadState.D.e());
          tag = record.yu(currentState.ReadState.D.e());
          additionalData.f(contentType);
          additionalData.b(version);
          additionalData.P(length);
        }
        else
        {
          // TLS 1.2 AEAD records start with the 8-byte explicit nonce. For example, length 40 with
          // a 16-byte tag leaves 16 bytes of ciphertext, and that is also the plaintext length
          // placed in the additional data.
          if (length < 8+currentState.ReadState.D.e())
          {
            SendAlert(2, 50);
            throw new CngException(286, "AEAD encrypted packet is too short.");
          }
          long sequenceNumber = currentState.ReadState.c();
          byte[] explicitNonce = record.yu(8);
          int dataLength = length-8-currentState.ReadState.D.e();
          nonce.n(currentState.ReadState.D.L());
          nonce.n(explicitNonce);
          additionalData.yT(sequenceNumber);
          additionalData.f(contentType);
          additionalData.b(version);
          additionalData.P(dataLength);
          cipherText = record.yu(dataLength);
          tag = record.yu(currentState.ReadState.D.e());
        }
        try
        {
          currentState.ReadState.D.r(nonce.m(),additionalData.m(),tag);
          if (debugLogging)
          {
            LogHexDump("AEAD decrypt Nonce",nonce.m());
            LogHexDump("AEAD decrypt additional_data",additionalData.m());
            LogHexDump("AEAD decrypt tag",tag);
            LogHexDump("AEAD encrypt Key",currentState.ReadState.D.X());
            LogHexDump("AEAD encrypted data",cipherText);
          }
          byte[] plain = currentState.ReadState.D.c(cipherText);
          LogHexDump("PlainText from Decrypted",plain);
          if (isTls13)
          {
            // TLS 1.3 inner plaintext ends with the real content type followed by zero padding.
            // For ...'h','i',22,0,0 two zeros are counted, 22 becomes the record type and "hi" the
            // data.
            int zeroCount = 0;
            for (int i = plain.Length-1; i >= 0; i--)
            {
              if (plain[i] != 0)
              {
                break;
              }
              zeroCount++;
            }
            byte realType = plain[plain.Length-zeroCount-1];
            if (debugLogging)
            {
              LogDebug("Data realContentType:"+realType);
            }
            // The returned record carries the inner type and the plaintext without its type byte
            // and padding.
            plain = ByteUtility.H(plain,0,plain.Length-zeroCount-1);
            result.f(realType);
          }
          else
          {
            result.f(contentType);
          }
          result.b(version);
          LogHexDump("AEAD decrypted plaintext",plain);
          result.P(plain.Length);
          result.n(plain);
        }
        catch (System.Exception ex)
        {
          if (debugLogging)
          {
            LogDebug("AEAD decrypt failed. ("+CngException.v(ex)+")");
          }
          SendAlert(2, 20);
          throw new CngException(286, "AEAD decrypt failed.");
        }
      }
      else
      {
        result.f(contentType);
        result.b(version);
        byte[] encrypted = record.yu(length);
        LogHexDump("Encrypted data",encrypted);
        byte[] decrypted = currentState.ReadState.D.c(encrypted);
        LogHexDump("Decrypted data",decrypted);
        int decryptedLength = decrypted.Length;
        int padding = 0;
        int start = 0;
        if (!currentState.ReadState.D.m())
        {
          // The last decrypted byte is the pad count. A count not smaller than the decrypted
          // length is rejected before it is used to locate data.
          padding = decrypted[decryptedLength-1] & 255;
          if (padding >= decryptedLength)
          {
            SendAlert(2, 20);
            throw new CngException(286, "Invalid padding found in encrypted packet");
          }
          // TLS 1.1 and later carry an explicit IV of D.a() bytes at the front, which is skipped.
          if (currentState.IsAtLeastTls11())
          {
            start += currentState.ReadState.D.a();
          }
        }
        int macLength = currentState.ReadState.D.v();
        // Data ends before the MAC and, on the padded branch, before the pad bytes and their count
        // byte. For example, 48 decrypted bytes, a 20-byte MAC and pad count 10 give dataEnd 48 -
        // 20 - 11 = 17; with a 16-byte explicit IV the data is the single byte at index 16.
        int dataEnd = decryptedLength-macLength-(currentState.ReadState.D.m() ? 0 : padding+1);
        long sequence = currentState.ReadState.c();
        byte[] mac = ComputeMac(currentState.ReadState, decrypted, start, dataEnd-start, sequence, contentType);
        // From TLS 1.0 on, every pad byte must equal the count; the content of SSL 3.0 padding is
        // not compared.
        if (!currentState.ReadState.D.m() && currentState.IsAtLeastTls10())
        {
          for (int i = decryptedLength-2; i > decryptedLength-1-padding; i--)
          {
            if (decrypted[i] != padding)
            {
              SendAlert(2, 20);
              throw new CngException(286, "Invalid padding found in encrypted packet");
            }
          }
        }
        // The received MAC is compared byte by byte with the one just computed over the data.
        for (int i = 0; i < macLength; i++)
        {
          if (decrypted[dataEnd+i] != mac[i])
          {
            SendAlert(2, 20);
            throw new CngException(286, "Invalid MAC found in encrypted packet");
          }
        }
        result.P(dataEnd-start);
        result.a(decrypted,start,dataEnd-start);
      }
      result.f();
      return result;
    }
    /// <summary>
    /// Saves the unconsumed tail of buffer for the next ReceiveRecords call, or clears pendingInput
    /// when nothing is left.
    /// </summary>
    private void KeepRemainder(DataBuffer buffer, int offset)
    {
      if (buffer.L()-offset == 0)
      {
        pendingInput = null;
        return;
      }
      pendingInput = buffer.c(offset);
    }
    /// <summary>
    /// Cuts the next whole record out of buffer, or saves the tail and returns null when not enough
    /// bytes are there. A normal record needs its 5-byte header with the length at offset 3, so a
    /// length of 300 needs 305 bytes. Anything else is accepted only by a server, as an SSL 2.0
    /// record with a two-byte header whose top bit is masked: 0x80 0x2E means 46 bytes plus the
    /// header.
    /// </summary>
    private DataBuffer NextRecord(DataBuffer buffer, int offset)
    {
      int available = buffer.L()-offset;
      if (available < 5)
      {
        KeepRemainder(buffer,offset);
        return null;
      }
      int recordLength;
      if (TlsUtilities.IsRecordContentType(buffer.O(offset)))
      {
        // recordLength is the length field that follows type and version.
        recordLength = buffer.T(offset+3);
        if (available < recordLength+5)
        {
          KeepRemainder(buffer,offset);
          return null;
        }
        int totalLength = recordLength+5;
        return new DataBuffer(buffer.d(),offset,totalLength);
      }
      if (isClient)
      {
        throw new CngException(276, "Unrecognized SSL packet data received.");
      }
      int ssl2Length = buffer.T(0) & 32767;
      if (available < ssl2Length+2)
      {
        KeepRemainder(buffer,offset);
        return null;
      }
      return new DataBuffer(buffer.d(),offset,ssl2Length+2);
    }
    /// <summary>
    /// Processes records in order until NextRecord finds no complete one; that final call also sets
    /// or clears pendingInput.
    /// </summary>
    private void ProcessRecords(DataBuffer input)
    {
      int offset = 0;
      bool more = true;
      while (more)
      {
        DataBuffer record = NextRecord(input,offset);
        if (record != null && record.L() != 0)
        {
          // offset advances by the record's whole size, header included.
          offset += record.L();
          ProcessRecord(record);
        }
        else
        {
          more = false;
        }
      }
    }
    /// <summary>
    /// Hands decrypted application data to the channel, which may take only part of it. Older
    /// unread bytes go first. If they still do not all fit, the new data is queued behind them
    /// without being offered, so 5 unread bytes with 2 taken plus a 10-byte record leave 13 queued.
    /// Whatever the channel refuses stays in unreadAppData.
    /// </summary>
    private void DeliverAppData(DataBuffer record, int length)
    {
      if (channel != null)
      {
        int delivered = 0;
        int position = record.w();
        // position is where the body starts within the decrypted record.
        byte[] data = record.d();
        if (unreadAppData != null)
        {
          delivered = Deliver(unreadAppData,0,unreadAppData.Length);
          if (delivered < unreadAppData.Length)
          {
            DataBuffer combined = new DataBuffer(unreadAppData.Length-delivered+length);
            combined.a(unreadAppData, delivered, unreadAppData.Length-delivered);
            combined.a(data,position,length);
            unreadAppData = combined.d();
            return;
          }
        }
        delivered = Deliver(data,position,length);
        if (delivered < length)
        {
          unreadAppData = ByteUtility.H(data, position+delivered, length-delivered);
        }
        else
        {
          unreadAppData = null;
        }
      }
    }
    /// <summary>
    /// The return value of the channel's yo call is treated as the number of bytes delivered.
    /// Without a channel, all bytes count as delivered.
    /// </summary>
    private int Deliver(byte[] data, int offset, int count)
    {
      if (channel != null)
      {
        return channel.yo(data,offset,count);
      }
      return count;
    }
    /// <summary>
    /// Offers queued data once more before close; unreadAppData is left unchanged whatever the
    /// channel accepts.
    /// </summary>
    private void DeliverPendingAppData()
    {
      if (channel != null && unreadAppData != null)
      {
        Deliver(unreadAppData,0,unreadAppData.Length);
      }
    }
    /// <summary>
    /// Puts an alert's bytes into the transcript under type 21.
    /// </summary>
    private void AppendAlert(DataBuffer alert)
    {
      AppendHandshakeMessage(21, alert, 0, alert.L());
    }
    /// <summary>
    /// close_notify (0) is answered once with our own close_notify and moves to state 20 after
    /// queued data is offered. A fatal-level alert (2) fails the handshake through HandleError
    /// without throwing. Other alerts are only logged. In TLS 1.3, description 1 is also recorded
    /// in the transcript.
    /// </summary>
    private void ProcessAlert(DataBuffer alert)
    {
      byte level = alert.X();
      byte description = alert.X();
      string name = TlsUtilities.AlertName(description, isTls13);
      if (isTls13 && description == 1)
      {
        AppendAlert(alert);
      }
      if (description == 0)
      {
        DeliverPendingAppData();
        Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
        if (state != 20)
        {
          try
          {
            SendAlert(1,0);
          }
          catch (CngException)
          {
          }
        }
        state = 20;
        return;
      }
      if (level == 2)
      {
        HandleError(new CngException(286, "Received fatal alert: "+name));
        return;
      }
      Log("Warning Alert: "+name);
    }
    /// <summary>
    /// Switches decryption to the negotiated read state when ChangeCipherSpec arrives. If nothing
    /// was in force yet, the pending state becomes current outright; CopyFrom then brings over the
    /// rest of the pending parameters.
    /// </summary>
    private void SwitchReadContext()
    {
      if (currentState == null)
      {
        currentState = pendingState;
      }
      currentState.ReadState = pendingState.ReadState;
      currentState.ReadState.v();
      Log("ChangeCipherSpec message received. Switching read context");
      currentState.CopyFrom(pendingState);
      currentState.SelectMinorVersion();
    }
    /// <summary>
    /// Splits a handshake record into messages. Each message is its 4-byte header plus the size
    /// read at the byte after its type. A message that exactly fills the rest is processed in
    /// place. A shorter one is cut out and the loop continues, so a 100-byte record holding 40- and
    /// 60-byte messages runs twice. A longer one is saved in partialHandshake to finish with the
    /// next record.
    /// </summary>
    private void ProcessHandshakeRecord(DataBuffer record, int length)
    {
      while (length > 0)
      {
        int start = record.w();
        int messageLength = record.X(start+1) + 4;
        if (messageLength == length)
        {
          ProcessHandshakeMessage(record);
          partialHandshake = null;
          length -= messageLength;
        }
        else if (messageLength < length)
        {
          DataBuffer message = new DataBuffer(record.yu(messageLength));
          ProcessHandshakeMessage(message);
          partialHandshake = null;
          length -= messageLength;
        }
        else
        {
          // The fragment keeps the message header so it can be parsed once the rest arrives.
          partialHandshake = record.c(start);
          length = 0;
        }
      }
    }
    /// <summary>
    /// Dispatches one handshake message by type and keeps the transcript in step. Most messages are
    /// appended before their handler runs. CertificateVerify and Finished are appended after it,
    /// because their checks hash the transcript only up to the message before them.
    /// NewSessionTicket is never added.
    /// </summary>
    public void ProcessHandshakeMessage(DataBuffer message)
    {
      int start = message.w();
      byte type = message.X();
      int length = message.z();
      int total = length+4;
      switch (type)
      {
        case 4:
          if (debugLogging)
          {
            LogHexDump("NEW_SESSION_TICKET",message.k(start,total));
          }
          // The ticket is only checked for length; nothing is stored from it.
          if (ReadNewSessionTicket(message) != length)
          {
            Fail(50, "Invalid NEW_SESSION_TICKET length.");
          }
          break;
        case 8:
          if (debugLogging)
          {
            LogHexDump("EncryptedExtensions",message.k(start,total));
          }
          AppendHandshakeMessage(type, message, start, total);
          if (ReadEncryptedExtensions(message) != length)
          {
            Fail(50, "Invalid Encrypted Extensions length.");
          }
          break;
        case 1:
          // A ClientHello starts a fresh transcript, except the second ClientHello after a TLS 1.3
          // HelloRetryRequest, which must follow the synthetic hash entry already in place.
          if (!isTls13 || pendingState == null || !pendingState.IsPostHandshake)
          {
            handshakeMessages = new DataBuffer();
          }
          AppendHandshakeMessage(type, message, start, total);
          if (debugLogging)
          {
            LogHexDump("ClientHello",message.k(start,total));
          }
          ProcessClientHello(message,length);
          break;
        case 2:
          if (debugLogging)
          {
            LogHexDump("ServerHello",message.k(start,total));
          }
          AppendHandshakeMessage(type, message, start, total);
          ProcessServerHello(message,length);
          break;
        case 11:
          if (debugLogging)
          {
            LogHexDump("CERTIFICATE",message.k(start,total));
          }
          AppendHandshakeMessage(type, message, start, total);
          ProcessCertificate(message,length);
          break;
        case 12:
          AppendHandshakeMessage(type, message, start, total);
          ProcessServerKeyExchange(message,length);
          break;
        case 13:
          AppendHandshakeMessage(type, message, start, total);
          if (isTls13)
          {
            ProcessTls13CertificateRequest(message,length);
          }
          else
          {
            ProcessCertificateRequest(message,length);
          }
          break;
        case 15:
          if (debugLogging)
          {
            LogHexDump("CERTIFICATE_VERIFY",message.k(start,total));
          }
          // Verified first and only then appended, for the reason given on this method.
          ProcessCertificateVerify(message,length);
          AppendHandshakeMessage(type, message, start, total);
          break;
        case 14:
          AppendHandshakeMessage(type, message, start, total);
          ProcessServerHelloDone(length);
          break;
        case 16:
          AppendHandshakeMessage(type, message, start, total);
          ProcessClientKeyExchange(message,length);
          // The server derives its record keys as soon as the client key exchange has produced the
          // master secret.
          DeriveKeys(pendingState);
          break;
        case 20:
          if (debugLogging)
          {
            LogHexDump("FINISHED",message.k(start,total));
          }
          ProcessFinished(message,length);
          AppendHandshakeMessage(type, message, start, total);
          // TLS 1.3: a client derives application keys from the transcript through the server
          // Finished. It answers a CertificateRequest (which set SessionResumed) with Certificate
          // and CertificateVerify, then sends its own Finished. Both sides then switch to
          // application keys.
          if (isTls13)
          {
            if (pendingState.IsClient)
            {
              DeriveApplicationTrafficKeys(false);
              if (pendingState.SessionResumed)
              {
                SendCertificate();
                SendCertificateVerify();
              }
              SendFinished(pendingState);
            }
            ActivateApplicationTrafficKeys(pendingState);
          }
          else if ((isClient && abbreviatedHandshake) || (!isClient && !abbreviatedHandshake))
          {
            // Before TLS 1.3, the side that has not yet sent ChangeCipherSpec and Finished does so
            // now: the client in a resumed session, the server in a full handshake.
            SendChangeCipherSpec();
            SendFinished(pendingState);
          }
          FinishHandshake();
          break;
        case 0:
          ProcessHelloRequest(message, length);
          break;
        case 6:
          if (debugLogging)
          {
            LogHexDump("Tls_1_3_HELLO_RETRY_REQUEST",message.k(start,total));
          }
          AppendHandshakeMessage(type, message, start, total);
          ProcessHelloRetryRequest(message,length);
          break;
        default:
          Log("Unexpected Handshake message: "+type);
          break;
      }
    }
    /// <summary>
    /// Derives the TLS 1.3 application traffic secrets and the exporter secret from the master
    /// secret held in currentState.ServerRandom and the transcript hash through the server
    /// Finished. The client key and IV land in MasterSecret and ExpectedVerifyData, the server key
    /// and IV in PeerVerifyData and EarlySecret; ActivateApplicationTrafficKeys reads them back
    /// from those fields. The exporter secret goes into HandshakeHash.
    /// </summary>
    private void DeriveApplicationTrafficKeys(bool forServer)
    {
      byte[] messages = GetHandshakeMessages();
      LogHexDump("data for h4, hsMessages",messages);
      byte[] hash = currentState.ComputeHandshakeHash(messages);
      LogHexDump("h4",hash);
      CipherSuite profile = currentState.GetRecordProfile(forServer);
      clientTrafficSecret = CipherSuite.m(profile.Nv(),currentState.ServerRandom,TlsUtilities.ClientApplicationTrafficLabel,hash,TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ClientTrafficSecret",clientTrafficSecret);
      serverTrafficSecret = CipherSuite.m(profile.Nv(),currentState.ServerRandom,TlsUtilities.ServerApplicationTrafficLabel,hash,TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ServerTrafficSecret",serverTrafficSecret);
      currentState.HandshakeHash = CipherSuite.m(profile.Nv(),currentState.ServerRandom,TlsUtilities.ExporterMasterLabel,hash,TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ExportSecret",currentState.HandshakeHash);
      currentState.MasterSecret = CipherSuite.n(profile.Nv(),clientTrafficSecret,ByteUtility.vL("key"),ChannelBase.N,profile.w(),TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ClientTrafficKey",currentState.MasterSecret);
      currentState.ExpectedVerifyData = CipherSuite.n(profile.Nv(),clientTrafficSecret,ByteUtility.vL("iv"),ChannelBase.N,profile.a(),TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ClientTrafficIV",currentState.ExpectedVerifyData);
      currentState.PeerVerifyData = CipherSuite.n(profile.Nv(),serverTrafficSecret,ByteUtility.vL("key"),ChannelBase.N,profile.w(),TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ServerTrafficKey",currentState.PeerVerifyData);
      currentState.EarlySecret = CipherSuite.n(profile.Nv(),serverTrafficSecret,ByteUtility.vL("iv"),ChannelBase.N,profile.a(),TlsUtilities.EmptyBytes);
      LogHexDump("context.Tls13_ServerTrafficIV",currentState.EarlySecret);
    }
    /// <summary>
    /// Honoured only on an established connection and ignored during a handshake. With
    /// renegotiation disabled, the server gets warning alert 100 instead of a new ClientHello.
    /// </summary>
    private void ProcessHelloRequest(DataBuffer message, int length)
    {
      Log("HelloRequest message received; server wants to renegotiate connection");
      if (state != 10)
      {
        return;
      }
      if (!GetSendRenegotiationInfo())
      {
        Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
        SendAlert(1, 100);
      }
      else
      {
        SendClientHello();
      }
    }
    /// <summary>
    /// Client handling of a HelloRetryRequest that arrives as its own message type (6);
    /// IsPostHandshake marks that the one allowed retry has happened. It finds the key_share (51)
    /// extension, whose first two bytes name the group (0x00 0x1D gives 29), checks that the group
    /// is one this code knows, and sends a new ClientHello.
    /// </summary>
    private void ProcessHelloRetryRequest(DataBuffer message, int length)
    {
      if (pendingState.IsPostHandshake)
      {
        Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
      }
      pendingState.IsPostHandshake = true;
      message.i();
      int read = 2;
      PathSegmentList types = new PathSegmentList();
      PathSegmentList items = new PathSegmentList();
      if (read+ReadTypedItems(message, 2, 2, 2, types, items) != length)
      {
        Fail(50, "Invalid length of HELLO_RETRY_REQUEST");
      }
      int group = 0;
      for (int i = 0; i < types.Y(); i++)
      {
        if ((int)types.s(i) == 51)
        {
          byte[] data = (byte[])items.s(i);
          group = data[0]&255;
          group <<= 8;
          group |= data[1]&255;
          break;
        }
      }
      if (group == 0)
      {
        Fail(50, "Cannot find group id in HELLO_RETRY_REQUEST");
      }
      bool found = false;
      // The fixed list here is every TLS 1.3 group this code knows, not the configured
      // tls13SupportedGroups.
      string[] names = ByteUtility.k("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192",",",true,false);
      int index=0;
      while (index < names.Length)
      {
        string name = names[index];
        if (TlsUtilities.GroupFromName(name) == group)
        {
          found = true;
          break;
        }
        index++;
      }
      if (!found)
      {
        Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: "+group);
      }
      // PendingGroup makes BuildClientHelloExtensions create exactly one key share, for this
      // group.
      pendingState.PendingGroup = group;
      SendClientHello();
    }
    /// <summary>
    /// Server handling of ClientHello. It negotiates version, cipher suite, signature scheme and
    /// group, and lets the ClientHello callback swap the certificate. It then either sends a
    /// HelloRetryRequest or continues the server flight through ContinueServerHandshake.
    /// </summary>
    private void ProcessClientHello(DataBuffer message, int length)
    {
      Log("ClientHello message received");
      // A ClientHello on an established connection is a renegotiation request; it is refused with
      // a warning alert when renegotiation is disabled.
      if (state == 10 && !GetSendRenegotiationInfo())
      {
        Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
        SendAlert(1, 100);
        return;
      }
      if (state != 10 && state != 2)
      {
        UnexpectedMessage("ClientHello");
      }
      Log(DescribeEnabledVersions());
      if (!isTls13 || pendingState == null || !pendingState.IsPostHandshake)
      {
        pendingState = CreateHandshakeState();
      }
      // The legacy version is kept in RecordVersion, because ProcessClientRsaKeyExchange compares
      // the pre-master secret against it.
      short version = message.i();
      pendingState.RecordVersion = version;
      version = NegotiateVersion(version);
      pendingState.ProtocolVersion = version;
      // The client's 32 random bytes go into SessionId, and the echoed session id into a local
      // used for the resumption lookup.
      pendingState.SessionId = message.yu(32);
      byte[] sessionId = message.yu(message.X());
      // Without a session store, no session is found and none is resumed.
      ConnectionSecrets session = FindSession(sessionId);
      if (session != null)
      {
        Log("Resuming previous SSL session.");
      }
      int suiteCount = message.i()/2;
      int[] suites = new int[suiteCount];
      for (int i = 0; i < suiteCount; i++)
      {
        suites[i] = message.i() & 65535;
      }
      Log(DescribeCipherSuites(suites));
      // Only the null compression method (0) is accepted; if it is missing, the result is a fatal
      // handshake failure.
      byte[] compressionMethods = message.yu(message.X());
      int compression = -1;
      for (int i = 0; i < compressionMethods.Length; i++)
      {
        if (compressionMethods[i] == 0)
        {
          compression = compressionMethods[i];
          break;
        }
      }
      if (compression != 0)
      {
        SendAlert(2, 40);
        throw new CngException(278, "Could not agree on a compression method");
      }
      PathSegmentList extensionTypes = new PathSegmentList();
      PathSegmentList extensionData = new PathSegmentList();
      // Whatever remains is the extensions block, and its consumed count must match it exactly.
      int extensionsLength = message.a();
      if (extensionsLength > 0 && ReadTypedItems(message, 2, 2, 2, extensionTypes, extensionData) != extensionsLength)
      {
        Fail(50, "Invalid Extensions.");
      }
      PathSegmentList keyShareGroupIds = new PathSegmentList();
      PathSegmentList keyShareKeys = new PathSegmentList();
      PathSegmentList tls13Groups = new PathSegmentList();
      PathSegmentList ecGroups = new PathSegmentList();
      PathSegmentList signatureSchemes = new PathSegmentList();
      for (int i = 0; i < extensionTypes.Y(); i++)
      {
        int extensionType = (int)extensionTypes.s(i);
        byte[] data = (byte[])extensionData.s(i);
        switch (extensionType)
        {
        case 0:
          break;
        case 16:
          break;
        // supported_versions: versions are tried in the client's order. TLS 1.3 values are taken
        // directly when TLS 1.3 is enabled, and the rest must pass NegotiateVersion. The first
        // that works decides isTls13 and the protocol version.
        case 43:
          PathSegmentList versions = new PathSegmentList();
          ReadIntList(new DataBuffer(data), 1, 2, versions);
          for (int v = 0; v < versions.Y(); v++)
          {
            version = (short)(((int)versions.s(v))&65535);
            try
            {
              if (!TlsHandshakeState.IsTls13Version(version) || !IsTls13Enabled())
              {
                version = NegotiateVersion(version);
              }
              isTls13 = TlsHandshakeState.IsTls13Version(version);
              pendingState.ProtocolVersion = version;
              break;
            }
            catch (System.Exception)
            {
              continue;
            }
          }
          break;
        // supported_groups: each client group is sorted into the TLS 1.3 list and the classic
        // ECDHE list according to the configured names. A group may land in both lists or in
        // neither.
        case 10:
          PathSegmentList groups = new PathSegmentList();
          if (ReadIntList(new DataBuffer(data), 2, 2, groups) != data.Length)
          {
            Fail(50, "Invalid EXT_SUPPORTED_GROUPS");
          }
          string[] tls13Names = ByteUtility.k(tls13SupportedGroups,",",true,false);
          string[] groupNames = ByteUtility.k(supportedGroups,",",true,false);
          for (int g = 0; g < groups.Y(); g++)
          {
            int groupId = (int)groups.s(g);
            for (int n = 0; n < tls13Names.Length; n++)
            {
              if (TlsUtilities.GroupFromName(tls13Names[n]) == groupId)
              {
                tls13Groups.Add((object)groupId);
                break;
              }
            }
            for (int n = 0; n < groupNames.Length; n++)
            {
              if (TlsUtilities.GroupFromName(groupNames[n]) == groupId)
              {
                ecGroups.Add((object)groupId);
                break;
              }
            }
          }
          break;
        case 51:
          if (ReadTypedItems(new DataBuffer(data), 2, 2, 2, keyShareGroupIds, keyShareKeys) != data.Length)
          {
            Fail(50, "Invalid EXT_KEY_SHARE");
          }
          break;
        // psk_key_exchange_modes is only checked for a consistent length; its values are not used.
        case 45:
          DataBuffer modes = new DataBuffer(data);
          for (int count = modes.X(); count > 0; count--)
          {
            modes.X();
          }
          if (modes.a() != 0)
          {
            Fail(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
          }
          break;
        case 13:
          if (ReadIntList(new DataBuffer(data), 2, 2, signatureSchemes) != data.Length)
          {
            Fail(50, "Invalid EXT_SIG_ALG");
          }
          break;
        }
      }
      // The names passed to the callback leave out suites that CipherSuite.X reports as Unknown,
      // and signature schemes without a name (where the name equals the number).
      string suiteNames = "";
      for (int i = 0; i < suites.Length; i++)
      {
        string suiteName = CipherSuite.X(suites[i]);
        if (!suiteName.StartsWith("Unknown", System.StringComparison.Ordinal))
        {
          if (suiteNames.Length > 0)
          {
            suiteNames += ",";
          }
          suiteNames += suiteName;
        }
      }
      string schemeNames = "";
      for (int i = 0; i < signatureSchemes.Y(); i++)
      {
        string schemeName = TlsUtilities.SignatureSchemeName((int)signatureSchemes.s(i));
        if (!schemeName.Equals(""+(int)signatureSchemes.s(i)))
        {
          if (schemeNames.Length > 0)
          {
            schemeNames += ",";
          }
          schemeNames += schemeName;
        }
      }
      string storeName = localCertificate != null ? ByteUtility.vK(localCertificate.k()) : null;
      int[] storeTypes = new int[]{localCertificate != null ? localCertificate.f() : 0};
      string[] storeNames = new string[]{storeName};
      string[] passwords = new string[]{localCertificate != null ? localCertificate.X() : null};
      string[] subjects = new string[]{localCertificate != null ? localCertificate.HH() : null};
      RaiseClientHello(suiteNames, schemeNames, storeTypes, storeNames, passwords, subjects);
      // The callback's certificate is used only when all three strings come back non-null and
      // something differs from the current certificate; pendingState then gets it too.
      if (storeNames[0] != null && passwords[0] != null && subjects[0] != null)
      {
        if (localCertificate == null || storeTypes[0] != localCertificate.f() || !storeNames[0].Equals(storeName) || !passwords[0].Equals(localCertificate.X()) || !subjects[0].Equals(localCertificate.HH()))
        {
          localCertificate = new Certificate(storeTypes[0], storeNames[0], passwords[0], subjects[0]);
          pendingState.LocalCertificate = localCertificate;
          Log("The certificate is changed in the event SSLConnectionRequest.");
        }
      }
      // The first client-offered scheme the local certificate can sign with is chosen, in the
      // client's order; for TLS 1.3, finding none is a fatal handshake failure.
      int scheme = 0;
      if (signatureSchemes.Y() != 0)
      {
        PathSegmentList usable = GetUsableSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
        for (int i = 0; i < signatureSchemes.Y(); i++)
        {
          int offered = (int)signatureSchemes.s(i);
          for (int u = 0; u < usable.Y(); u++)
          {
            if (offered == (int)usable.s(u))
            {
              pendingState.SignatureScheme = offered;
              scheme = offered;
              break;
            }
          }
          if (scheme != 0)
          {
            pendingState.CurrentSignatureScheme = scheme;
            break;
          }
        }
        if (debugLogging)
        {
          LogDebug("Selected Tls13_PeerSignatureScheme:"+TlsUtilities.SignatureSchemeName(pendingState.SignatureScheme));
          LogDebug("Selected Tls13_OurSignatureScheme:"+TlsUtilities.SignatureSchemeName(pendingState.CurrentSignatureScheme));
        }
      }
      // 12288 is exactly the TLS 1.3 bit pair, so a TLS 1.3-only configuration rejects any other
      // version.
      if (enabledVersions == 12288 && !isTls13)
      {
        SendAlert(2, 40);
        throw new CngException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
      }
      if (isTls13 && scheme == 0)
      {
        Fail(40, "Cannot find a matching signature scheme.");
      }
      // Selection is delegated to CipherSuite.J with the client's suites in order, the
      // certificate, the group list for the protocol in use, and the local policy settings.
      CipherSuite selected = CipherSuite.J(suites, localCertificate, isTls13 ? tls13Groups : ecGroups, cipherFilter, requireClientCertificate, allowWeakKeys, isTls13, GetHighestVersion());
      if (selected == null)
      {
        SendAlert(2, 40);
        throw new CngException(278, "Could not agree on a cipher suite");
      }
      // If the chosen suite reports a version other than 772, the handshake falls back to that
      // version.
      if (isTls13 && selected.Nk() != 772)
      {
        isTls13 = false;
        version = (short)(selected.Nk() & 65535);
        pendingState.ProtocolVersion = version;
      }
      Log(DescribeVersion(version));
      Log("Selected Cipher Suite: "+selected);
      // When TLS 1.3 is enabled but an older version was chosen, the last bytes of the server
      // random (PskIdentity) are overwritten with the downgrade marker that a client checks for.
      if (IsTls13Enabled() && !TlsHandshakeState.IsTls13Version(version) && !isTls13)
      {
        byte[] marker = null;
        if (version == 771)
        {
          marker = TlsUtilities.DowngradeMarkerTls13;
        }
        else if (version == 770)
        {
          marker = TlsUtilities.DowngradeMarkerTls12;
        }
        if (marker != null)
        {
          ArrayHelper.b(marker, 0, pendingState.PskIdentity, pendingState.PskIdentity.Length-marker.Length, marker.Length);
        }
      }
      // TLS 1.3 key share: the first client share whose group is also in tls13Groups is used.
      if (isTls13)
      {
        byte[] selectedKeyShare = null;
        int group = 0;
        if (tls13Groups.Y() == 0)
        {
          SendAlert(2, 40);
          throw new CngException(278, "Could not agree on a group");
        }
        for (int i = 0; i < keyShareKeys.Y(); i++)
        {
          int shareGroup = (int)keyShareGroupIds.s(i);
          for (int g = 0; g < tls13Groups.Y(); g++)
          {
            if ((int)tls13Groups.s(g) == shareGroup)
            {
              selectedKeyShare = (byte[])keyShareKeys.s(i);
              group = shareGroup;
              break;
            }
          }
          if (selectedKeyShare != null)
          {
            break;
          }
        }
        Log("Selected Group: "+TlsUtilities.GroupName(group));
        if (selectedKeyShare == null)
        {
          // With no usable share and no retry yet, the transcript is replaced by a synthetic
          // message (type 254, two zero bytes, hash length, hash of the ClientHello), e.g. 254 0 0
          // 32 followed by a 32-byte hash. A HelloRetryRequest then asks for the first shared
          // group. Failing again after the retry is fatal.
          if (tls13Groups.Y() > 0 && !pendingState.IsPostHandshake)
          {
            pendingState.ClientRandom = sessionId;
            pendingState.ReadState.n(selected);
            pendingState.ReadState.r(compression);
            pendingState.SelectMinorVersion();
            byte[] hash = pendingState.ComputeHandshakeHash(handshakeMessages.d());
            handshakeMessages.P();
            handshakeMessages.v(254);
            handshakeMessages.n(new byte[2]);
            handshakeMessages.v(hash.Length);
            handshakeMessages.n(hash);
            SendHelloRetryRequest(pendingState, selected.Nw(), (int)tls13Groups.s(0));
            return;
          }
          else
          {
            Fail(50, "Invalid key share for DHE group.");
          }
        }
        KeyAgreement agreement;
        // Elliptic-curve groups use EcdhKeyAgreement and finite-field groups the other
        // KeyAgreement; the client's public share is loaded afterwards.
        if (IsEcdhGroup(group))
        {
          agreement = KeyAgreement.L();
          EcdhKeyAgreement ecdh = (EcdhKeyAgreement)agreement;
          ecdh.d(group, true);
          ecdh.j();
        }
        else
        {
          agreement = KeyAgreement.H();
          agreement.L(false, group, true);
        }
        pendingState.ExternalKeyProvider = agreement;
        LogHexDump("selectedKeyShare",selectedKeyShare);
        pendingState.ExternalKeyProvider.xE(selectedKeyShare);
      }
      else if (selected.NT())
      {
        int ecGroup;
        if (selected.NP())
        {
          ecGroup = EcdhKeyAgreement.Q(((EccKeyData)CertificateFactory.w(localCertificate)).apt);
        }
        else
        {
          if (ecGroups.Y() == 0)
          {
            SendAlert(2, 40);
            throw new CngException(278, "Could not agree on a group");
          }
          ecGroup = (int)ecGroups.s(0);
        }
        Log("Selected Group: "+TlsUtilities.GroupName(ecGroup));
        KeyAgreement ecdhAgreement = KeyAgreement.L();
        ((EcdhKeyAgreement)ecdhAgreement).d(ecGroup, false);
        pendingState.ExternalKeyProvider = ecdhAgreement;
      }
      // A full pre-1.3 handshake gets a new 32-byte session id, a resumed one keeps the client's,
      // and TLS 1.3 echoes whatever the client sent.
      if (!isTls13 && session == null)
      {
        sessionId = CreateSessionId();
      }
      pendingState.ClientRandom = sessionId;
      pendingState.ReadState.n(selected);
      pendingState.ReadState.r(compression);
      pendingState.WriteState.n(selected);
      pendingState.WriteState.r(compression);
      pendingState.SelectMinorVersion();
      ContinueServerHandshake(session);
    }
    /// <summary>
    /// Keeps the configured schemes that fit the certificate's key. HV() value 1 keeps schemes
    /// 1025, 1281, 1537 and 2052 to 2054. Value 3 keeps the one scheme matching the apt curve value
    /// (0, 1 and 2 give 1027, 1283 and 1539). Value 4 keeps 2055 or 2056 by curve. Without a
    /// certificate, or with another value, the list is empty.
    /// </summary>
    private static PathSegmentList GetUsableSignatureSchemes(Certificate certificate, string schemeNames)
    {
      string[] names = ByteUtility.k(schemeNames,",",true,false);
      int[] schemes = new int[names.Length];
      for (int i = 0; i < names.Length; i++)
      {
        schemes[i] = TlsUtilities.SignatureSchemeFromName(names[i]);
      }
      PathSegmentList result = new PathSegmentList();
      int keyType = 0;
      if (certificate != null)
      {
        keyType = certificate.HV();
      }
      if (keyType == 1)
      {
        for (int i = 0; i < schemes.Length; i++)
        {
          int scheme = schemes[i];
          switch (scheme)
          {
            case 1025:
              break;
            case 1281:
              break;
            case 1537:
              break;
            case 2052:
              break;
            default:
              if (scheme != 2053 && scheme != 2054)
              {
                continue;
              }
              break;
          }
          result.Add((object)scheme);
        }
      }
      else if (keyType == 3)
      {
        int curve = ((EccKeyData)CertificateFactory.w(certificate)).apt;
        for (int i = 0; i < schemes.Length; i++)
        {
          int scheme = schemes[i];
          if (curve == 0 && scheme == 1027)
          {
            result.Add((object)scheme);
          }
          else if (curve == 1 && scheme == 1283)
          {
            result.Add((object)scheme);
          }
          else if (curve == 2 && scheme == 1539)
          {
            result.Add((object)scheme);
          }
        }
      }
      else if (keyType == 4)
      {
        int curve = ((EccKeyData)CertificateFactory.a(certificate)).apt;
        for (int i = 0; i < schemes.Length; i++)
        {
          int scheme = schemes[i];
          if (curve == 3 && scheme == 2055)
          {
            result.Add((object)scheme);
          }
          else if (curve == 4 && scheme == 2056)
          {
            result.Add((object)scheme);
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Sends a HelloRetryRequest as a ServerHello whose random is TlsUtilities.EmptyByteArray, the
    /// value ProcessServerHello compares against to spot a retry. It carries the echoed session id,
    /// the suite, and only a key_share naming the wanted group plus supported_versions. The
    /// synthetic transcript prefix must already be in place.
    /// </summary>
    private void SendHelloRetryRequest(TlsHandshakeState handshake, int cipherSuite, int group)
    {
      DataBuffer request = null;
      request = CreateHandshakeMessage(2);
      request.P(771);
      request.n(TlsUtilities.EmptyByteArray);
      request.v(handshake.ClientRandom.Length);
      request.n(handshake.ClientRandom);
      request.P(cipherSuite);
      request.v(handshake.ReadState.b());
      DataBuffer extensions = new DataBuffer();
      extensions.P(51);
      extensions.P(2);
      extensions.P(group);
      extensions.P(43);
      extensions.P(2);
      extensions.b(handshake.ProtocolVersion);
      request.P(extensions.L());
      request.n(extensions.m());
      SendHandshake(request);
      Log("HelloRetryRequest message sent");
      handshake.IsPostHandshake = true;
    }
    /// <summary>
    /// SSL 2.0 formatted ClientHello: cipher specs are three bytes each, and the challenge becomes
    /// the client random after being brought to 32 bytes. Shorter challenges get leading zeros, so
    /// 16 bytes become 16 zeros followed by the challenge; longer ones keep their last 32 bytes.
    /// Challenges under 16 bytes are rejected, and a new session id is always created.
    /// </summary>
    private void ProcessSsl2ClientHello(DataBuffer message)
    {
      Log("ClientHello (SSL2) message received");
      short version = message.i();
      if (version < 768)
      {
        throw new CngException(278, "SSL2 not supported");
      }
      pendingState = CreateHandshakeState();
      pendingState.RecordVersion = version;
      version = NegotiateVersion(version);
      pendingState.ProtocolVersion = version;
      int suiteCount = message.i()/3;
      int sessionIdLength = message.i();
      int challengeLength = message.i();
      int[] suites = new int[suiteCount];
      for (int i = 0; i < suiteCount; i++)
      {
        suites[i] = message.z();
      }
      Log(DescribeCipherSuites(suites));
      CipherSuite selected = CipherSuite.J(suites,localCertificate,null,cipherFilter,requireClientCertificate,allowWeakKeys,false,GetHighestVersion());
      if (selected == null)
      {
        SendAlert(2, 40);
        throw new CngException(278, "Could not agree on a cipher suite");
      }
      Log(DescribeVersion(version));
      Log("Selected Cipher Suite: "+selected);
      message.yu(sessionIdLength);
      byte[] sessionId = CreateSessionId();
      byte[] challenge = message.yu(challengeLength);
      if (challengeLength < 16)
      {
        throw new CngException(278, "SSL2 ClientHello challenge too short");
      }
      if (challengeLength >= 16 && challengeLength < 32)
      {
        byte[] padded = new byte[32];
        ArrayHelper.b(challenge, 0, padded, padded.Length-challengeLength, challengeLength);
        challenge = padded;
      }
      else if (challengeLength > 32)
      {
        byte[] truncated = new byte[32];
        ArrayHelper.b(challenge, challenge.Length-truncated.Length, truncated, 0, truncated.Length);
        challenge = truncated;
      }
      pendingState.ClientRandom = sessionId;
      pendingState.SessionId = challenge;
      pendingState.ReadState.n(selected);
      pendingState.WriteState.n(selected);
      pendingState.ReadState.r(0);
      pendingState.WriteState.r(0);
      pendingState.SelectMinorVersion();
      ContinueServerHandshake(null);
    }
    /// <summary>
    /// Sends an EncryptedExtensions message whose extension list is always empty.
    /// </summary>
    private void SendEncryptedExtensions(TlsHandshakeState handshake)
    {
      DataBuffer message = CreateHandshakeMessage(8);
      DataBuffer extensions = new DataBuffer();
      message.P(extensions.L());
      message.n(extensions.m());
      SendHandshake(message);
      Log("Encrypted Extensions message sent");
    }
    /// <summary>
    /// Sends the rest of the server flight after ServerHello. In TLS 1.3 it switches to handshake
    /// keys, sends EncryptedExtensions, an optional CertificateRequest, Certificate,
    /// CertificateVerify and Finished, derives the application secrets, and waits for a client
    /// Certificate (state 3) or Finished (state 8). Before TLS 1.3, a resumed session sends
    /// ChangeCipherSpec and Finished at once. A full handshake buffers Certificate,
    /// ServerKeyExchange, CertificateRequest and ServerHelloDone into one write.
    /// </summary>
    private void ContinueServerHandshake(ConnectionSecrets session)
    {
      SendServerHello(pendingState);
      if (isTls13)
      {
        DeriveHandshakeTrafficKeys();
        SendEncryptedExtensions(pendingState);
        if (requireClientCertificate && !pendingState.ReadState.D.Nq())
        {
          SendTls13CertificateRequest();
        }
        SendCertificate();
        SendCertificateVerify();
        SendFinished(pendingState);
        DeriveApplicationTrafficKeys(true);
        state = (requireClientCertificate && !pendingState.ReadState.D.Nq()) ? 3 : 8;
      }
      else
      {
        state = 8;
        if (currentState == null)
        {
          currentState = CreateHandshakeState();
        }
        if (session != null)
        {
          pendingState.ServerRandom = session.r();
          abbreviatedHandshake = true;
          DeriveKeys(pendingState);
          SendChangeCipherSpec();
          SendFinished(pendingState);
        }
        else
        {
          BeginBuffering();
          try
          {
            if (localCertificate != null && !pendingState.ReadState.D.Nq())
            {
              SendCertificate();
            }
            SendServerKeyExchange();
            if (requireClientCertificate && !pendingState.ReadState.D.Nq())
            {
              SendCertificateRequest();
            }
            SendServerHelloDone();
          }
          finally
          {
            // The finally flushes whatever was built, even when a step throws.
            FlushBuffer();
          }
        }
      }
    }
    /// <summary>
    /// TLS 1.3 handshake key schedule, in the order its log labels name. It starts from the shared
    /// secret of the key agreement, then computes the early secret, the derived secret, the
    /// handshake secret, client and server handshake traffic secrets from the transcript hash
    /// through ServerHello, and their keys and IVs. Last come the master secret, stored in
    /// pendingState.ServerRandom, and both finished keys. The result then becomes, or is copied
    /// into, currentState, so records are protected from here on.
    /// </summary>
    private void DeriveHandshakeTrafficKeys()
    {
      // ServerPreMasterSecret is cleared first so that the check below always fills it freshly.
      pendingState.ServerPreMasterSecret = null;
      pendingState.ExternalKeyProvider.tV();
      byte[] sharedSecret = pendingState.ExternalKeyProvider.to();
      LogHexDump("dhSecret",sharedSecret);
      pendingState.SelectMinorVersion();
      CipherSuite suite = pendingState.ReadState.D;
      byte[] zeros = new byte[suite.v()];
      if (pendingState.ServerPreMasterSecret == null)
      {
        pendingState.ServerPreMasterSecret = zeros;
      }
      LogHexDump("PSK",pendingState.ServerPreMasterSecret);
      byte[] earlySecret = CipherSuite.v(suite.Nv(),pendingState.ServerPreMasterSecret,zeros);
      LogHexDump("Tls13_EarlySecret",earlySecret);
      byte[] emptyHash = AlgorithmFactory.Rj(suite.NR()).ComputeHash(ChannelBase.N);
      LogHexDump("h0",emptyHash);
      byte[] derived = CipherSuite.m(suite.Nv(),earlySecret,TlsUtilities.DerivedLabel,emptyHash,TlsUtilities.EmptyBytes);
      LogHexDump("preHandshakeSecret",derived);
      byte[] handshakeSecret = CipherSuite.v(suite.Nv(),derived,sharedSecret);
      LogHexDump("Tls13_HandshakeSecret",handshakeSecret);
      if (debugLogging)
      {
        LogHexDump("h2 bytes:",handshakeMessages.m());
      }
      byte[] hash = pendingState.ComputeHandshakeHash(handshakeMessages.m());
      LogHexDump("h2",hash);
      clientHandshakeTrafficSecret = CipherSuite.m(suite.Nv(),handshakeSecret,TlsUtilities.ClientHandshakeTrafficLabel,hash,TlsUtilities.EmptyBytes);
      LogHexDump("Tls13_ClientHandshakeTrafficSecret",clientHandshakeTrafficSecret);
      serverHandshakeTrafficSecret = CipherSuite.m(suite.Nv(),handshakeSecret,TlsUtilities.ServerHandshakeTrafficLabel,hash,TlsUtilities.EmptyBytes);
      LogHexDump("Tls13_ServerHandshakeTrafficSecret",serverHandshakeTrafficSecret);
      byte[] clientKey = CipherSuite.n(suite.Nv(),clientHandshakeTrafficSecret,ByteUtility.vL("key"),ChannelBase.N,suite.w(),TlsUtilities.EmptyBytes);
      LogHexDump("Tls13_ClientHandshakeKey",clientKey);
      byte[] clientIv = CipherSuite.n(suite.Nv(),clientHandshakeTrafficSecret,ByteUtility.vL("iv"),ChannelBase.N,suite.a(),TlsUtilities.EmptyBytes);
      LogHexDump("Tls13_ClientHandshakeIV",clientIv);
      byte[] serverKey = CipherSuite.n(suite.Nv(),serverHandshakeTrafficSecret,ByteUtility.vL("key"),ChannelBase.N,suite.w(),TlsUtilities.EmptyBytes);
      LogHexDump("Tls13_ServerHandshakeKey",serverKey);
      byte[] serverIv = CipherSuite.n(suite.Nv(),serverHandshakeTrafficSecret,ByteUtility.vL("iv"),ChannelBase.N,suite.a(),TlsUtilities.EmptyBytes);
      LogHexDump("Tls13_ServerHandshakeIV",serverIv);
      byte[] masterDerived = CipherSuite.m(suite.Nv(),handshakeSecret,TlsUtilities.DerivedLabel,emptyHash,TlsUtilities.EmptyBytes);
      pendingState.ServerRandom = CipherSuite.v(suite.Nv(),masterDerived,zeros);
      LogHexDump("MasterSecret",pendingState.ServerRandom);
      // The client key and IV go to ApplyWriteKeys, the server ones to ApplyReadKeys, and both
      // finished keys to InitializeEncryption, whichever role this object plays.
      pendingState.ApplyWriteKeys(clientKey, clientIv);
      pendingState.ApplyReadKeys(serverKey, serverIv);
      byte[] clientFinishedKey = CipherSuite.n(suite.Nv(),clientHandshakeTrafficSecret,TlsUtilities.FinishedLabel,ChannelBase.N,suite.v(),TlsUtilities.EmptyBytes);
      LogHexDump("client_finished_key",clientFinishedKey);
      byte[] serverFinishedKey = CipherSuite.n(suite.Nv(),serverHandshakeTrafficSecret,TlsUtilities.FinishedLabel,ChannelBase.N,suite.v(),TlsUtilities.EmptyBytes);
      LogHexDump("server_finished_key",serverFinishedKey);
      pendingState.InitializeEncryption(clientFinishedKey, serverFinishedKey);
      pendingState.InitializeDecryption(clientIv, serverIv);
      pendingState.ReadState.v();
      pendingState.WriteState.v();
      if (currentState == null)
      {
        currentState = pendingState;
        return;
      }
      currentState.CopyFrom(pendingState);
    }
    /// <summary>
    /// Client handling of ServerHello, allowed only in state 0. The 32 server random bytes go into
    /// PskIdentity; a random equal to TlsUtilities.EmptyByteArray marks a HelloRetryRequest, which
    /// is allowed once. A legacy version of 771 is replaced by the supported_versions value when
    /// that is present.
    /// </summary>
    private void ProcessServerHello(DataBuffer message, int length)
    {
      bool helloRetry = false;
      Log("ServerHello message received");
      if (state != 0)
      {
        UnexpectedMessage("ServerHello");
      }
      short version = message.i();
      if (!IsVersionEnabled(version))
      {
        throw new CngException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
      }
      length -= 2;
      pendingState.PskIdentity = message.yu(32);
      LogHexDump("ServerRandom",pendingState.PskIdentity);
      if (ByteUtility.j(pendingState.PskIdentity, TlsUtilities.EmptyByteArray))
      {
        if (pendingState.IsPostHandshake)
        {
          Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
        }
        helloRetry = true;
        pendingState.IsPostHandshake = true;
      }
      length -= 32;
      pendingState.ProtocolVersion = version;
      byte[] sessionId = null;
      if (version == 771)
      {
        int[] supported = new int[]{version};
        if (FindSupportedVersion(message, supported))
        {
          version = (short)(supported[0] & 65535);
          pendingState.ProtocolVersion = version;
        }
      }
      // TLS 1.3: the version and suite must be ones this client offered. The cookie (44) is kept
      // in PendingSecret for the retried ClientHello. key_share either names the group for a retry
      // or carries the server's share, matched against keyShares by group.
      isTls13 = TlsHandshakeState.IsTls13Version(version);
      if (isTls13)
      {
        bool versionOffered = false;
        for (int i = 0; i < offeredVersions.Y(); i++)
        {
          if (version == (int)offeredVersions.s(i))
          {
            versionOffered = true;
            break;
          }
        }
        if (!versionOffered)
        {
          Fail(70, "Invalid version.");
        }
        Log(DescribeVersion(version));
        pendingState.ClientRandom = message.yu(message.X());
        length -= pendingState.ClientRandom.Length+1;
        short suite = message.i();
        length -= 2;
        bool suiteOffered = false;
        for (int i = 0; i < offeredCipherSuites.Length; i++)
        {
          if (suite == offeredCipherSuites[i])
          {
            suiteOffered = true;
            break;
          }
        }
        if (!suiteOffered)
        {
          Fail(47, "Cipher suite invalid.");
        }
        Log("Selected cipher suite: "+CipherSuite.X((int)suite));
        pendingState.ReadState.i(suite);
        pendingState.WriteState.i(suite);
        byte compression = message.X();
        length--;
        pendingState.ReadState.r(compression);
        pendingState.WriteState.r(compression);
        if (length > 0)
        {
          int extensionsLength = message.i();
          short group = 0;
          short keyLength = 0;
          byte[] groupKey = null;
          int extensionLength = 0;
          for (; extensionsLength > 0; extensionsLength -= 4+extensionLength)
          {
            int extensionType = message.i();
            extensionLength = message.i();
            switch (extensionType)
            {
              case 41:
                message.i();
                Fail(47, "Unsupported EXT_PRE_SHARED_KEY.");
                break;
              case 44:
                // The cookie's own two-byte length is read from the extension body.
                pendingState.PendingSecret = message.yu(message.i());
                break;
              case 51:
                if (helloRetry)
                {
                  bool groupMatched = false;
                  int selectedGroup = message.i();
                  string[] groupNames = ByteUtility.k("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192",",",true,false);
                  for (int i = 0; i < groupNames.Length; i++)
                  {
                    if (selectedGroup == TlsUtilities.GroupFromName(groupNames[i]))
                    {
                      groupMatched = true;
                      break;
                    }
                  }
                  if (!groupMatched)
                  {
                    Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: "+selectedGroup);
                  }
                  pendingState.PendingGroup = selectedGroup;
                }
                else
                {
                  // A second server share in the same ServerHello is fatal.
                  if (pendingState.ExternalKeyProvider != null)
                  {
                    Fail(47, "The server sent more than one server_share entry.");
                  }
                  group = message.i();
                  Log("Selected Group: "+TlsUtilities.GroupName((int)group));
                  keyLength = message.i();
                  groupKey = message.yu(keyLength);
                  LogHexDump("group_key",groupKey);
                  for (int i = 0; i < keyShares.Y(); i++)
                  {
                    KeyAgreement share = (KeyAgreement)keyShares.s(i);
                    if (share.P() == group)
                    {
                      pendingState.ExternalKeyProvider = share;
                      break;
                    }
                  }
                  if (pendingState.ExternalKeyProvider == null)
                  {
                    Fail(47, "No matching group found.");
                  }
                }
                break;
              default:
                message.yu(extensionLength);
                break;
            }
          }
          // Once the server share is loaded, the handshake keys are derived at once, because
          // everything after ServerHello arrives encrypted.
          if (!helloRetry)
          {
            LogHexDump("group_key",groupKey);
            pendingState.ExternalKeyProvider.xE(groupKey);
            DeriveHandshakeTrafficKeys();
          }
        }
        // Retry: the transcript before this message is replaced by the synthetic hash entry, the
        // retry message is put back after it, and a new ClientHello is sent.
        if (helloRetry)
        {
          pendingState.ClientRandom = null;
          pendingState.SelectMinorVersion();
          byte[] messages = handshakeMessages.d();
          int helloOffset = messages.Length - (message.L()-4-1);
          byte[] hash = pendingState.ComputeHandshakeHash(handshakeMessages.k(0, helloOffset));
          handshakeMessages.P();
          handshakeMessages.v(254);
          handshakeMessages.n(new byte[2]);
          handshakeMessages.v(hash.Length);
          handshakeMessages.n(hash);
          handshakeMessages.a(messages, helloOffset, messages.Length-helloOffset);
          SendClientHello();
        }
        else
        {
          state = 30;
        }
      }
      else
      {
        // Pre-1.3 with TLS 1.3 enabled: if the last bytes of the server random equal the downgrade
        // marker for the chosen version, the handshake ends with alert 47.
        if (IsTls13Enabled())
        {
          byte[] marker = null;
          string warning = "";
          if (version == 771)
          {
            marker = TlsUtilities.DowngradeMarkerTls13;
            warning = "tls 1.2 downgrade attack detected.";
          }
          else
          {
            marker = TlsUtilities.DowngradeMarkerTls12;
            warning = "tls 1.1 downgrade attack detected.";
          }
          if (marker != null)
          {
            int markerStart = pendingState.PskIdentity.Length - marker.Length;
            int index = marker.Length-1;
            for (; index >= 0; index--)
            {
              if (marker[index] != pendingState.PskIdentity[markerStart+index])
              {
                break;
              }
            }
            if (index < 0)
            {
              Fail(47, warning);
            }
          }
        }
        sessionId = message.yu(message.X());
        length -= sessionId.Length+1;
        int cipherSuite = message.i() & 65535;
        byte compressionMethod = message.X();
        length -= 3;
        pendingState.ClientRandom = sessionId;
        pendingState.ReadState.i(cipherSuite);
        pendingState.ReadState.r(compressionMethod);
        pendingState.WriteState.i(cipherSuite);
        pendingState.WriteState.r(compressionMethod);
        pendingState.SelectMinorVersion();
        if (length > 0)
        {
          int extensionsLength = message.i();
          ReadServerHelloExtensions(message,extensionsLength);
        }
        Log(DescribeVersion(pendingState.ProtocolVersion));
        Log("Selected "+pendingState.ReadState.D+" cipher suite");
        state = 1;
        abbreviatedHandshake = false;
        // If resumableSession.G accepts the echoed session id, the handshake is abbreviated. Keys
        // come from the stored master secret, state 8 expects the server's ChangeCipherSpec and
        // Finished, and no key exchange messages follow.
        if (resumableSession != null && sessionId.Length != 0 && resumableSession.G(sessionId))
        {
          state = 8;
          DeriveKeys(pendingState);
          if (currentState == null)
          {
            currentState = pendingState;
          }
          else
          {
            currentState.CopyFrom(pendingState);
          }
          abbreviatedHandshake = true;
          Log("Resuming previous SSL session.");
          return;
        }
      }
    }
    /// <summary>
    /// Reads pre-1.3 ServerHello extensions, acting only on ALPN (16) and skipping every other type
    /// by its length.
    /// </summary>
    private void ReadServerHelloExtensions(DataBuffer message, int length)
    {
      while (length > 0)
      {
        int type = message.i();
        int extensionLength = message.i();
        if (type == 16)
        {
          int listLength = message.i();
          while (listLength > 0)
          {
            int nameLength = message.X();
            if (selectedProtocol.Length > 0)
            {
              selectedProtocol += ",";
            }
            selectedProtocol = ByteUtility.vT(message.yu(nameLength));
            listLength -= nameLength+1;
          }
        }
        else
        {
          message.yu(extensionLength);
        }
        length -= 4+extensionLength;
      }
    }
    /// <summary>
    /// Looks ahead for supported_versions without consuming anything: the read position is restored
    /// in finally whether or not the extension is found. It skips session id, suite and
    /// compression, walks the extensions, and returns the first two bytes of extension 43 in
    /// versions[0]. Any parse error gives false.
    /// </summary>
    private bool FindSupportedVersion(DataBuffer message, int[] versions)
    {
      int start = message.w();
      try
      {
        message.yu(message.X());
        message.i();
        message.X();
        if (message.a() > 2)
        {
          // end is the position just after the extensions block, computed from its two-byte
          // length.
          int end = message.i() + message.w();
          while (message.w() < end)
          {
            short type = message.i();
            int length = message.i();
            if (type == 43)
            {
              versions[0] = message.i();
              return true;
            }
            message.yu(length);
          }
        }
        return false;
      }
      catch (System.Exception)
      {
        return false;
      }
      finally
      {
        message.k(start);
      }
    }
    /// <summary>
    /// Reads the peer's certificate list; TLS 1.3 adds a request context and per-certificate
    /// extensions. Only the first certificate becomes PeerCertificate, and reading stops after it
    /// unless readAllCertificates is set. The chain is then validated, which may abort. Static ECDH
    /// suites (key exchange 13 or 14) take the key from the certificate. A server, or a TLS 1.3
    /// client, moves to state 4.
    /// </summary>
    private void ProcessCertificate(DataBuffer message, int length)
    {
      Log("Certificate message received");
      if (isTls13)
      {
        if (state != 3 && state != 31)
        {
          UnexpectedMessage("Certificate");
        }
      }
      else if ((isClient && state != 1) || (!isClient && state != 3))
      {
        UnexpectedMessage("Certificate");
      }
      if (isTls13)
      {
        int contextLength = message.X();
        message.yu(contextLength);
      }
      PathSegmentList certificates = new PathSegmentList();
      int listLength = message.z();
      int position = 0;
      while(position < listLength)
      {
        int certificateLength = message.z();
        position += 3;
        if (certificateLength > 0)
        {
          byte[] data = message.yu(certificateLength);
          certificates.Add((object)data);
          position += certificateLength;
          if (isTls13)
          {
            int extensionsLength = message.i();
            position += 2;
            if (extensionsLength > 0)
            {
              PathSegmentList types = new PathSegmentList();
              PathSegmentList items = new PathSegmentList();
              int read = ReadTypedItems(message, 2, 2, 2, types, items);
              position += read;
              if (extensionsLength != read)
              {
                Fail(50, "Invalid contentLen");
              }
            }
          }
          if (!ShouldReadAllCertificates())
          {
            break;
          }
        }
      }
      if (certificates.Y() > 0)
      {
        pendingState.PeerCertificate = new Certificate((byte[])certificates.s(0));
      }
      // A server that requires client certificates fails when the client sent an empty list.
      if (pendingState.PeerCertificate == null && !isClient && requireClientCertificate)
      {
        throw new CngException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
      }
      ValidateCertificate(pendingState.PeerCertificate,certificates);
      if (pendingState.ReadState.D.T() == 13 || pendingState.ReadState.D.T() == 14)
      {
        KeyAgreement agreement = KeyAgreement.L();
        EcdhKeyAgreement ecdh = (EcdhKeyAgreement)agreement;
        EccKeyData key = (EccKeyData)CertificateFactory.w(pendingState.PeerCertificate);
        ecdh.w(key);
        pendingState.ExternalKeyProvider = agreement;
      }
      if (!isClient || isTls13)
      {
        state = 4;
      }
    }
    /// <summary>
    /// Verifies the peer's CertificateVerify against the transcript up to the message before it.
    /// TLS 1.2 takes the hash from the scheme and TLS 1.3 keeps the whole scheme. Otherwise RSA
    /// keys use MD5SHA1 and other keys SHA1, with SHA256 or SHA384 for RSA when MinorVersion is 1
    /// or 2. Success moves to state 8, where Finished is expected.
    /// </summary>
    private void ProcessCertificateVerify(DataBuffer message, int length)
    {
      Log("CertificateVerify message received");
      if (state != 4)
      {
        UnexpectedMessage("CertificateVerify");
      }
      string hashName = "";
      if (pendingState.IsTls12() || pendingState.IsTls13())
      {
        int scheme = message.i();
        if (pendingState.IsTls13())
        {
          pendingState.SignatureScheme = scheme;
        }
        else
        {
          hashName = GetHashNameFromSignature(scheme);
        }
        if (debugLogging)
        {
          LogDebug("CertificateVerify SignatureScheme:"+TlsUtilities.SignatureSchemeName(scheme));
        }
      }
      byte[] signature = message.yu(message.i());
      LogHexDump("signature",signature);
      byte[] messages = GetHandshakeMessages();
      LogHexDump("data for h2 : hsMessages",messages);
      bool isRsa = pendingState.PeerCertificate.HV() == 1;
      if (hashName.Length == 0)
      {
        hashName = isRsa ? "MD5SHA1" : "SHA1";
        if (isRsa && pendingState.MinorVersion == 1)
        {
          hashName = "SHA256";
        }
        if (isRsa && pendingState.MinorVersion == 2)
        {
          hashName = "SHA384";
        }
      }
      byte[] toVerify = null;
      // SSL 3.0 hashes the transcript with the master secret, TLS 1.3 builds the signed content
      // through ComputeCertificateVerify, and other versions hash the transcript with the chosen
      // algorithm.
      if (pendingState.IsSsl3())
      {
        toVerify = ComputeSsl3Hash(null,pendingState.ServerRandom,messages);
      }
      else
      {
        if (pendingState.IsTls13())
        {
          hashName = TlsUtilities.SignatureHashName(pendingState.SignatureScheme);
          toVerify = pendingState.ComputeCertificateVerify(messages, false);
        }
        else
        {
          toVerify = AlgorithmFactory.RR(hashName).ComputeHash(messages);
        }
        LogHexDump("toVerify",toVerify);
      }
      if (!pendingState.VerifySignature(toVerify, signature, hashName))
      {
        Log("Could not validate client certificate verify message");
        throw new CngException(276, "Could not verify certificate verify signature");
      }
      state = 8;
    }
    /// <summary>
    /// Client routing of ServerKeyExchange by the suite's key exchange code. Codes 1 and 2 go to
    /// the RSA handler and 11, 12 and 15 to ECDHE. Codes 13 and 14, which take the key from the
    /// certificate, reject the message. Anything else goes to Diffie-Hellman.
    /// </summary>
    private void ProcessServerKeyExchange(DataBuffer message, int length)
    {
      Log("ServerKeyExchange message received");
      if (state != 1)
      {
        UnexpectedMessage("ServerKeyExchange");
      }
      int keyExchange = pendingState.ReadState.D.T();
      switch (keyExchange)
      {
        case 1:
        case 2:
          ProcessServerRsaKeyExchange(message,length);
          break;
        case 11:
        case 12:
        case 15:
          ProcessServerEcdhKeyExchange(message,length);
          break;
        case 13:
        case 14:
          UnexpectedMessage("ServerKeyExchange");
          break;
        default:
          ProcessServerDhKeyExchange(message,length);
          break;
      }
    }
    /// <summary>
    /// Client handling of a TLS 1.3 CertificateRequest after EncryptedExtensions. The request
    /// context is saved in ClientPreMasterSecret so that SendCertificate can echo it. From
    /// signature_algorithms, the first server-listed scheme the local certificate supports is
    /// chosen; finding none is fatal (alert 109). SessionResumed is set, which makes the Finished
    /// handler send Certificate and CertificateVerify.
    /// </summary>
    private void ProcessTls13CertificateRequest(DataBuffer message, int length)
    {
      Log("CertificateRequest message received");
      if (state != 31)
      {
        UnexpectedMessage("CertificateRequest");
      }
      byte contextLength = message.X();
      length--;
      pendingState.ClientPreMasterSecret = message.yu(contextLength);
      length -= contextLength;
      DataBuffer extension = new DataBuffer();
      // Each pass takes a block prefixed by a two-byte length and reads a type from its start; a
      // block longer than what is left is fatal.
      while (length > 0)
      {
        int extensionLength = message.i();
        extension.L(message.yu(extensionLength));
        length = length - 2 - extensionLength;
        if (length < 0)
        {
          Fail(40, "Failed to parse the extensions of CertificateRequest.");
          return;
        }
        int type = extension.i();
        if (type == 13)
        {
          // For signature_algorithms, the next two-byte value must equal the bytes left in the
          // block.
          if (extension.i() != extension.a())
          {
            Fail(40, "Invalid signature schemes: bad length.");
            return;
          }
          PathSegmentList offered = new PathSegmentList();
          ReadIntList(extension, 2, 2, offered);
          PathSegmentList usable = GetUsableSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
          if (usable.Y() == 0)
          {
            Fail(40, "Invalid signature schemes: "+tls13SignatureAlgorithms);
          }
          int selected = 0;
          for (int i = 0; i < offered.Y(); i++)
          {
            int scheme = (int)offered.s(i);
            for (int u = 0; u < usable.Y(); u++)
            {
              if (scheme == (int)usable.s(u))
              {
                selected = scheme;
                break;
              }
            }
            if (selected > 0)
            {
              break;
            }
          }
          if (selected == 0)
          {
            Fail(109, "No matching signature scheme.");
          }
          if (debugLogging)
          {
            LogDebug("Selected Tls13_OurSignatureScheme:"+TlsUtilities.SignatureSchemeName(selected));
          }
          pendingState.CurrentSignatureScheme = selected;
        }
        else
        {
          Log("Unknown extention \""+type+"\" in the CertificateRequest, ignore it.");
        }
      }
      state = 3;
      pendingState.SessionResumed = true;
    }
    /// <summary>
    /// Pre-1.3 CertificateRequest: the certificate types and authority names are read and
    /// discarded. Only SessionResumed is set, so that ProcessServerHelloDone sends Certificate and
    /// CertificateVerify.
    /// </summary>
    private void ProcessCertificateRequest(DataBuffer message, int length)
    {
      Log("CertificateRequest message received");
      if (state != 1)
      {
        UnexpectedMessage("CertificateRequest");
      }
      int typeCount = message.X() & 65535;
      int[] types = new int[typeCount];
      for (int i = 0; i < typeCount; i++)
      {
        types[i] = message.X();
      }
      int listLength = message.i();
      message.yu(listLength);
      pendingState.SessionResumed = true;
    }
    /// <summary>
    /// Reads an ECDHE ServerKeyExchange; only named curves (curve type 3) are accepted. The signed
    /// parameters run from the curve type through the point. For TLS 1.2, hash bytes 1 to 6 choose
    /// MD5 to SHA512, and otherwise the two bytes are read as an RSA-PSS scheme: 0x08 0x04 gives
    /// 2052, which means SHA256 with PSS.
    /// </summary>
    private void ProcessServerEcdhKeyExchange(DataBuffer message, int length)
    {
      KeyAgreement agreement = KeyAgreement.L();
      int start = message.w();
      byte curveType = message.X();
      if (curveType == 3)
      {
        int group = message.i() & 65535;
        Log("Selected Group: "+TlsUtilities.GroupName(group));
        byte[] point = message.yu(message.X() & 255);
        EcdhKeyAgreement ecdh = (EcdhKeyAgreement)agreement;
        ecdh.d(group, false);
        ecdh.xE(point);
      }
      else
      {
        throw new CngException("Unsupported curve type: " + curveType);
      }
      int parametersLength = message.w() - start;
      byte[] parameters = message.k(start, parametersLength);
      // No signature follows when D.Nq() is true, so nothing is verified then.
      if (!pendingState.ReadState.D.Nq())
      {
        bool pss = false;
        string hashName = pendingState.ReadState.D.Ny() ? "MD5SHA1" : "SHA1";
        if (pendingState.IsTls12())
        {
          int hash = message.X();
          int scheme = (hash << 8) | message.X();
          if (hash == 1)
          {
            hashName = "MD5";
          }
          else if (hash == 2)
          {
            hashName = "SHA1";
          }
          else if (hash == 3)
          {
            hashName = "SHA224";
          }
          else if (hash == 4)
          {
            hashName = "SHA256";
          }
          else if (hash == 5)
          {
            hashName = "SHA384";
          }
          else if (hash == 6)
          {
            hashName = "SHA512";
          }
          else if (scheme == 2052 || scheme == 2057)
          {
            hashName = "SHA256";
            pss = true;
          }
          else if (scheme == 2053 || scheme == 2058)
          {
            hashName = "SHA384";
            pss = true;
          }
          else if (scheme == 2054 || scheme == 2059)
          {
            hashName = "SHA512";
            pss = true;
          }
          else
          {
            Log("onServerECDHKeyExchange: Unknown hash algorithm value 0x"+ByteUtility.vr(scheme));
          }
        }
        VerifyKeyExchangeSignature(parameters,message,hashName,pss);
      }
      pendingState.ExternalKeyProvider = agreement;
    }
    /// <summary>
    /// Reads a DHE ServerKeyExchange: prime, generator and server public value, each with a
    /// two-byte length. Unless allowWeakKeys is set, a prime under 1024 bits is refused with alert
    /// 47: a 128-byte prime passes and a 96-byte one (768 bits) does not. TLS 1.2 schemes 513, 1025
    /// and 1537 pick SHA1, SHA256 or SHA512.
    /// </summary>
    private void ProcessServerDhKeyExchange(DataBuffer message, int length)
    {
      KeyAgreement agreement = KeyAgreement.T();
      int start = message.w();
      agreement.KR(message.yu(message.i()));
      agreement.xZ(message.yu(message.i()));
      agreement.xE(message.yu(message.i()));
      if (!allowWeakKeys && agreement.f().Length*8 < 1024)
      {
        SendAlert(2, 47);
        throw new CngException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
      }
      int parametersLength = message.w() - start;
      byte[] parameters = message.k(start, parametersLength);
      if (!pendingState.ReadState.D.Nq())
      {
        string hashName = pendingState.ReadState.D.Ny() ? "MD5SHA1" : "SHA1";
        if (pendingState.IsTls12())
        {
          int scheme = message.i();
          if (pendingState.ReadState.D.Ny())
          {
            hashName = "SHA256";
            if (pendingState.MinorVersion == 2)
            {
              hashName = "SHA384";
            }
          }
          if (scheme == 513)
          {
            hashName = "SHA1";
          }
          else if (scheme == 1025)
          {
            hashName = "SHA256";
          }
          else if (scheme == 1537)
          {
            hashName = "SHA512";
          }
          else
          {
            Log("onServerDHKeyExchange: Unknown hash algorithm value 0x"+ByteUtility.vr(scheme));
          }
        }
        VerifyKeyExchangeSignature(parameters,message,hashName,false);
      }
      pendingState.ExternalKeyProvider = agreement;
    }
    /// <summary>
    /// Reads a ServerKeyExchange that carries a temporary RSA modulus and exponent, verifies the
    /// signature over them, and stores them for encrypting the pre-master secret.
    /// </summary>
    private void ProcessServerRsaKeyExchange(DataBuffer message, int length)
    {
      System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();
      int start = message.w();
      rsaParameters.Modulus = message.yu(message.i());
      rsaParameters.Exponent = message.yu(message.i());
      int end = message.w();
      byte[] parameters = message.k(start, end-start);
      string hashName = pendingState.ReadState.D.Ny() ? "MD5SHA1" : "SHA1";
      if (pendingState.IsTls12())
      {
        int scheme = message.i();
        if (pendingState.ReadState.D.Ny())
        {
          hashName = "SHA256";
          if (pendingState.MinorVersion == 2)
          {
            hashName = "SHA384";
          }
        }
        if (scheme == 513)
        {
          hashName = "SHA1";
        }
        else if (scheme == 1025)
        {
          hashName = "SHA256";
        }
        else if (scheme == 1537)
        {
          hashName = "SHA512";
        }
        else
        {
          Log("onServerRSAKeyExchange: Unknown hash algorithm value 0x"+ByteUtility.vr(scheme));
        }
      }
      VerifyKeyExchangeSignature(parameters,message,hashName,false);
      pendingState.SetRsaParameters(rsaParameters);
    }
    /// <summary>
    /// The server flight is complete. The client buffers and sends Certificate if requested,
    /// ClientKeyExchange, CertificateVerify if requested, ChangeCipherSpec and Finished in one
    /// write, then waits in state 8 for the server's Finished.
    /// </summary>
    private void ProcessServerHelloDone(int length)
    {
      Log("ServerHelloDone message received");
      state = 8;
      BeginBuffering();
      try
      {
        if (pendingState.SessionResumed)
        {
          SendCertificate();
        }
        SendClientKeyExchange();
        if (pendingState.SessionResumed)
        {
          SendCertificateVerify();
        }
        // ChangeCipherSpec switches the write state, so the Finished after it is already encrypted
        // while still being collected in the buffer.
        SendChangeCipherSpec();
        SendFinished(pendingState);
      }
      finally
      {
        FlushBuffer();
      }
    }
    /// <summary>
    /// Checks the peer's Finished against verify data computed with the peer-side label over the
    /// transcript up to the previous message. It uses currentState, so a ChangeCipherSpec or a TLS
    /// 1.3 key switch must have come first. A mismatch is fatal alert 40.
    /// </summary>
    private void ProcessFinished(DataBuffer message, int length)
    {
      if (quicMode)
      {
        SwitchReadContext();
      }
      if (state != 8)
      {
        UnexpectedMessage("Finished");
      }
      byte[] theirVerify = message.yu(length);
      LogHexDump("theirVerify",theirVerify);
      byte[] label = currentState.GetFinishedLabel(false);
      LogHexDump("label",label);
      byte[] ourVerify = ComputeVerifyData(currentState,label,false);
      LogHexDump("ourVerify",ourVerify);
      if (!ByteUtility.j(ourVerify, theirVerify))
      {
        SendAlert(2, 40);
        throw new CngException(286, "Could not verify the Finished message received");
      }
      Log("Finished message received and verified successfully");
    }
    /// <summary>
    /// Server routing of ClientKeyExchange. State 4 is allowed after a client Certificate has been
    /// received, state 8 otherwise.
    /// </summary>
    private void ProcessClientKeyExchange(DataBuffer message, int length)
    {
      if (state != 8 && state != 4)
      {
        UnexpectedMessage("ClientKeyExchange");
      }
      int keyExchange = pendingState.ReadState.D.T();
      switch (keyExchange)
      {
        case 1:
        case 2:
          ProcessClientRsaKeyExchange(message,length);
          break;
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
          ProcessClientEcdhKeyExchange(message);
          break;
        default:
          ProcessClientDhKeyExchange(message,length);
          break;
      }
    }
    /// <summary>
    /// RSA key exchange: TLS 1.0 and later put a two-byte length before the encrypted value, while
    /// SSL 3.0 uses the whole message. The recovered pre-master secret must start with the client's
    /// legacy version bytes (771 gives 3, 3). Otherwise a fresh 48-byte secret from
    /// AlgorithmFactory.Rl replaces it and the handshake goes on, so the mismatch shows only when
    /// Finished does not verify.
    /// </summary>
    private void ProcessClientRsaKeyExchange(DataBuffer message, int length)
    {
      Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");
      int encryptedLength = length;
      if (pendingState.IsAtLeastTls10())
      {
        encryptedLength = message.i();
      }
      byte[] encrypted = message.yu(encryptedLength);
      // EncryptRsa is applied to the received bytes, and its result is used as the pre-master
      // secret.
      byte[] preMasterSecret = pendingState.EncryptRsa(encrypted);
      byte major = (byte)(pendingState.RecordVersion >> 8);
      byte minor = (byte)(pendingState.RecordVersion & 255);
      if (preMasterSecret[0] != major || preMasterSecret[1] != minor)
      {
        preMasterSecret = AlgorithmFactory.Rl(48);
        Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
      }
      GenerateMasterSecret(preMasterSecret);
      // The pre-master secret is zeroed once the master secret exists.
      Clear(preMasterSecret);
    }
    /// <summary>
    /// Client DHE public value with a two-byte length; an empty value is refused with a message
    /// that depends on whether a client certificate was sent.
    /// </summary>
    private void ProcessClientDhKeyExchange(DataBuffer message, int length)
    {
      Log("ClientKeyExchange with client's diffie-hellman public key received");
      byte[] publicKey = message.yu(message.i());
      if (publicKey.Length != 0)
      {
        pendingState.ExternalKeyProvider.xE(publicKey);
      }
      else
      {
        if (pendingState.PeerCertificate == null)
        {
          throw new CngException(276, "Client has no certificate and didn't provide DH keys");
        }
        throw new CngException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
      }
      byte[] sharedSecret = pendingState.ExternalKeyProvider.tW();
      // The leading zero is stripped from the shared secret before it becomes the pre-master
      // secret, and the raw array is zeroed afterwards.
      GenerateMasterSecret(TlsHandshakeState.StripLeadingZero(sharedSecret));
      Clear(sharedSecret);
    }
    /// <summary>
    /// Client ECDHE public point with a one-byte length. For static ECDH suites (13 and 14), the
    /// server's certificate key is loaded into the agreement before the shared secret is computed.
    /// </summary>
    private void ProcessClientEcdhKeyExchange(DataBuffer message)
    {
      Log("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
      int keyLength = message.X() & 255;
      byte[] publicKey = message.yu(keyLength);
      if (publicKey.Length != 0)
      {
        pendingState.ExternalKeyProvider.xE(publicKey);
      }
      else
      {
        if (pendingState.PeerCertificate == null)
        {
          throw new CngException(276, "Client has no certificate and didn't provide ECDH keys");
        }
        throw new CngException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
      }
      if (pendingState.ReadState.D.T() == 14 || pendingState.ReadState.D.T() == 13)
      {
        EccKeyData key = (EccKeyData)CertificateFactory.w(localCertificate);
        ((EcdhKeyAgreement)pendingState.ExternalKeyProvider).P(key);
      }
      byte[] sharedSecret = pendingState.ExternalKeyProvider.tW();
      GenerateMasterSecret(sharedSecret);
      Clear(sharedSecret);
    }
    /// <summary>
    /// Logs a summary, fills negotiatedParameters, drops the transcript and enters state 10, then
    /// reports success through CompleteHandshake(null). TLS 1.3 reports the group name where
    /// earlier versions report the suite's key exchange.
    /// </summary>
    private void FinishHandshake()
    {
      string summary = "Negotiated SSL parameters:";
      summary += " Protocol: ";
      string protocol = "";
      switch (currentState.ProtocolVersion)
      {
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
      CipherSuite suite = currentState.ReadState.D;
      summary = summary+" Cipher: "+suite.k()+" Cipher strength: "+(suite.w()*8);
      if (!suite.NC())
      {
        summary = summary+" Hash: "+suite.NR();
        summary = summary+" Hash Strength: "+ByteUtility.QI(suite.v(),4);
      }
      string keyExchange = "";
      if (isTls13)
      {
        keyExchange = TlsUtilities.GroupName(currentState.ExternalKeyProvider.P());
      }
      else
      {
        keyExchange = suite.P();
      }
      summary = summary+" Key exchange: "+keyExchange+" Key exchange strength: "+currentState.GetKeyBitLength();
      if (isTls13)
      {
        summary = summary+" Local Signature scheme: "+((currentState.CurrentSignatureScheme == 0) ? "None" : TlsUtilities.SignatureSchemeName(currentState.CurrentSignatureScheme));
        summary = summary+" Remote Signature scheme: "+((currentState.SignatureScheme == 0) ? "None" : TlsUtilities.SignatureSchemeName(currentState.SignatureScheme));
      }
      ArrayUtility.H(negotiatedParameters, "SSLNegotiatedVersion", protocol);
      ArrayUtility.H(negotiatedParameters, "SSLNegotiatedCipher", suite.k());
      ArrayUtility.H(negotiatedParameters, "SSLNegotiatedCipherSuite", suite.NG());
      ArrayUtility.H(negotiatedParameters, "SSLNegotiatedKeySize", (suite.w()*8)+"");
      ArrayUtility.H(negotiatedParameters, "SSLNegotiatedKeyExchange", keyExchange);
      ArrayUtility.H(negotiatedParameters, "SSLNegotiatedKeyExchangeSize", currentState.GetKeyBitLength()+"");
      Log(summary);
      handshakeMessages = null;
      state = 10;
      currentState.IsPostHandshake = false;
      CompleteHandshake(null);
    }
    /// <summary>
    /// Any message arriving in the wrong state gets fatal alert 10 and aborts with error 276.
    /// </summary>
    private void UnexpectedMessage(string name)
    {
      SendAlert(2, 10);
      Log("Unexpected "+name+" message received from peer. Aborting.");
      throw new CngException(276, name);
    }
    /// <summary>
    /// With SSL 3.0 enabled and TLS 1.3 disabled, the first hello uses the SSL 2.0 format.
    /// </summary>
    private void StartClientHandshake()
    {
      if (IsSsl3Enabled() && !IsTls13Enabled())
      {
        SendSsl2ClientHello();
        return;
      }
      SendClientHello();
    }
    /// <summary>
    /// Sends an SSL 2.0 formatted ClientHello. The header holds the body length with the top bit
    /// set: three suites and an empty session id give 1 + 2 + 6 + 9 + 16 = 34 bytes and the value
    /// 32802. The transcript receives the body without the two header bytes.
    /// </summary>
    private void SendSsl2ClientHello()
    {
      state = 0;
      partialHandshake = null;
      handshakeMessages = new DataBuffer();
      pendingState = CreateHandshakeState();
      DataBuffer hello = new DataBuffer();
      hello.P(0);
      hello.f((byte)1);
      pendingState.RecordVersion = GetHighestVersion();
      hello.b(pendingState.RecordVersion);
      Log(DescribeEnabledVersions());
      int[] suites = CipherSuite.n(cipherFilter, pendingState.RecordVersion, allowWeakKeys, enabledVersions, ChannelBase.e);
      byte[] sessionId = pendingState.ClientRandom;
      if (sessionId == null)
      {
        sessionId = ChannelBase.N;
      }
      hello.P(suites.Length * 3);
      hello.P(sessionId.Length);
      hello.P(16);
      for (int i = 0; i < suites.Length; i++)
      {
        hello.s(suites[i]);
      }
      Log(DescribeCipherSuites(suites));
      hello.n(sessionId);
      // The first 16 bytes of the random are zeroed and bytes 16 to 31 go out as the challenge, so
      // a server that left-pads the challenge to 32 bytes ends up with the same client random.
      for (int i = 0; i < 16; i++)
      {
        pendingState.SessionId[i] = 0;
      }
      hello.a(pendingState.SessionId, 16, 16);
      int recordLength = hello.L() - 2;
      recordLength = recordLength & 32767 | 32768;
      hello.P(0, (long)recordLength);
      handshakeMessages.a(hello.d(), 2, hello.L() - 2);
      Transmit(hello);
      Log("ClientHello (SSL2) message sent");
    }
    /// <summary>
    /// Sends a ClientHello. The transcript and pending state are reused only for the second hello
    /// of a TLS 1.3 retry. The legacy version is the highest enabled one (771 when TLS 1.3 is on),
    /// and suites are chosen for 772 when TLS 1.3 is enabled.
    /// </summary>
    private void SendClientHello()
    {
      state = 0;
      partialHandshake = null;
      if (handshakeMessages == null || !IsTls13Enabled() || pendingState != null && !pendingState.IsPostHandshake)
      {
        handshakeMessages = new DataBuffer();
        pendingState = CreateHandshakeState();
      }
      pendingState.RecordVersion = GetHighestVersion();
      // For a pre-1.3 client, the working version starts at the offered legacy version until
      // ServerHello changes it.
      if (!isTls13 && !pendingState.IsPostHandshake)
      {
        pendingState.ProtocolVersion = pendingState.RecordVersion;
      }
      int offeredVersion = IsTls13Enabled() ? 772 : pendingState.RecordVersion;
      offeredCipherSuites = CipherSuite.n(cipherFilter, offeredVersion, allowWeakKeys, enabledVersions, ChannelBase.e);
      Log(DescribeEnabledVersions());
      Log(DescribeCipherSuites(offeredCipherSuites));
      DataBuffer hello = BuildClientHello();
      if (debugLogging)
      {
        LogHexDump("ClientHello", hello.m());
      }
      SendHandshake(hello);
      Log("ClientHello message sent");
    }
    /// <summary>
    /// ClientHello body: the legacy version, the 32-byte random from SessionId, the session id to
    /// resume from ClientRandom (or an empty one), the offered suites, one compression method, and
    /// the extensions block.
    /// </summary>
    private DataBuffer BuildClientHello()
    {
      DataBuffer hello = CreateHandshakeMessage(1);
      hello.b(pendingState.RecordVersion);
      hello.n(pendingState.SessionId);
      if (pendingState.ClientRandom != null)
      {
        hello.v(pendingState.ClientRandom.Length);
        hello.n(pendingState.ClientRandom);
      }
      else
      {
        hello.v(0);
      }
      hello.P(offeredCipherSuites.Length * 2);
      for (int i = 0; i < offeredCipherSuites.Length; i++)
      {
        hello.P(offeredCipherSuites[i]);
      }
      // The compression list holds one method, null (0).
      hello.v(1);
      hello.v(0);
      DataBuffer extensions = BuildClientHelloExtensions();
      hello.P(extensions.L());
      if (extensions.L() > 0)
      {
        hello.n(extensions.m());
      }
      return hello;
    }
    /// <summary>
    /// Writes the type, an outer length, and an inner length of lengthSize (1 or 2) bytes before
    /// the data. For example, 4 data bytes with lengthSize 2 give type, 6, 4, then the data.
    /// </summary>
    private void WriteExtension(DataBuffer buffer, int type, byte[] data, int lengthSize)
    {
      buffer.P(type);
      buffer.P(data.Length + lengthSize);
      if (lengthSize == 1)
      {
        buffer.v(data.Length);
      }
      else
      {
        buffer.P(data.Length);
      }
      buffer.n(data);
    }
    /// <summary>
    /// Builds the ClientHello extensions. With TLS 1.3 enabled: supported_versions in descending
    /// order, every configured TLS 1.3 group, key shares, the cookie on a retry, and a
    /// psk_key_exchange_modes list with value 1. Then server_name, signature algorithms, ALPN,
    /// renegotiation_info, QUIC parameters and extraClientHelloBytes are added as configured.
    /// </summary>
    private DataBuffer BuildClientHelloExtensions()
    {
      DataBuffer extensions = new DataBuffer();
      if (IsTls13Enabled())
      {
        DataBuffer versions = new DataBuffer();
        // offeredVersions is rebuilt on every hello so that ServerHello is checked against the
        // list actually sent.
        offeredVersions.Clear();
        versions.P(772);
        offeredVersions.Add((object)772);
        if (IsTls12Enabled())
        {
          versions.P(771);
          offeredVersions.Add((object)771);
        }
        if (IsTls11Enabled())
        {
          versions.P(770);
          offeredVersions.Add((object)770);
        }
        if (IsTls10Enabled())
        {
          versions.P(769);
          offeredVersions.Add((object)769);
        }
        if (IsSsl3Enabled())
        {
          versions.P(768);
          offeredVersions.Add((object)768);
        }
        WriteExtension(extensions, 43, versions.m(), 1);
        DataBuffer groups = new DataBuffer();
        DataBuffer shares = new DataBuffer();
        string[] groupNames = ByteUtility.k(tls13SupportedGroups, ",", true, false);
        keyShares.Clear();
        offeredGroups.Clear();
        for (int i = 0; i < groupNames.Length; i++)
        {
          string groupName = groupNames[i];
          int groupId = TlsUtilities.GroupFromName(groupName);
          offeredGroups.Add((object)groupId);
          groups.P(groupId);
          // On a retry, only the group the server asked for gets a share, and the loop stops after
          // it. With the default keyShareGroups, the first hello carries shares for x25519,
          // secp256r1, secp384r1, ffdhe_2048 and ffdhe_3072.
          bool share = keyShareGroups.Contains(groupName);
          if (pendingState.IsPostHandshake)
          {
            share = groupId == pendingState.PendingGroup;
          }
          if (share)
          {
            KeyAgreement agreement;
            if (IsEcdhGroup(groupId))
            {
              agreement = KeyAgreement.L();
              EcdhKeyAgreement ecdh = (EcdhKeyAgreement)agreement;
              ecdh.d(groupId, true);
              ecdh.j();
            }
            else
            {
              agreement = KeyAgreement.T();
              agreement.L(false, groupId, true);
            }
            keyShares.Add((object)agreement);
            shares.P(groupId);
            byte[] publicKey = agreement.tE();
            shares.P(publicKey.Length);
            shares.n(publicKey);
            LogHexDump("send keyshare pbk", publicKey);
            if (pendingState.IsPostHandshake)
            {
              break;
            }
          }
        }
        WriteExtension(extensions, 10, groups.m(), 2);
        WriteExtension(extensions, 51, shares.m(), 2);
        // The cookie is echoed only in the retried hello.
        if (IsTls13Enabled() && pendingState.IsPostHandshake && pendingState.PendingSecret != null)
        {
          WriteExtension(extensions, 44, pendingState.PendingSecret, 2);
        }
        DataBuffer modes = new DataBuffer();
        modes.v(1);
        WriteExtension(extensions, 45, modes.m(), 1);
      }
      // server_name host_name entry: a 9-byte name gives an extension length of 14 and a list
      // length of 12, followed by name type 0 and the two-byte name length.
      if (IsIpAddress(serverName))
      {
        byte[] name = ByteUtility.vd(serverName);
        extensions.P(0);
        extensions.P(name.Length + 1 + 2 + 2);
        extensions.P(name.Length + 1 + 2);
        extensions.v(0);
        extensions.P(name.Length);
        extensions.n(name);
      }
      if (IsTls13Enabled())
      {
        DataBuffer schemes = new DataBuffer();
        string[] schemeNames = ByteUtility.k(tls13SignatureAlgorithms, ",", true, false);
        for (int i = 0; i < schemeNames.Length; i++)
        {
          schemes.P(TlsUtilities.SignatureSchemeFromName(schemeNames[i]));
        }
        WriteExtension(extensions, 13, schemes.m(), 2);
      }
      else
      {
        // Before TLS 1.3, groups and point formats are offered only when CipherSuite.b returns
        // true for the offered suites. signature_algorithms is sent when TLS 1.2 is enabled and
        // the configured list yields at least one pair.
        if (CipherSuite.b(offeredCipherSuites))
        {
          DataBuffer ecExtension = new DataBuffer();
          foreach (string groupName in ByteUtility.k(supportedGroups, ",", true, false))
          {
            int groupId = TlsUtilities.GroupFromName(groupName);
            ecExtension.P(groupId);
          }
          WriteExtension(extensions, 10, ecExtension.m(), 2);
          ecExtension.P();
          for (int i = 0; i < zeroPadding.Length; i++)
          {
            ecExtension.v(zeroPadding[i]);
          }
          WriteExtension(extensions, 11, ecExtension.m(), 1);
        }
        if (IsTls12Enabled() && !ByteUtility.vp(tls12SignatureAlgorithms))
        {
          byte[] algorithms = BuildSignatureAlgorithmList(tls12SignatureAlgorithms);
          if (algorithms.Length != 0)
          {
            extensions.P(13);
            extensions.P(algorithms.Length + 2);
            extensions.P(algorithms.Length);
            extensions.n(algorithms);
          }
        }
      }
      if (!ByteUtility.vp(applicationProtocols))
      {
        string[] protocols = ByteUtility.Qf(applicationProtocols, ",");
        if (protocols.Length != 0)
        {
          DataBuffer protocolList = new DataBuffer();
          for (int i = 0; i < protocols.Length; i++)
          {
            // ALPN names longer than 255 characters cannot carry a one-byte length and are
            // skipped.
            if (protocols[i].Length <= 255)
            {
              protocolList.f((byte)(protocols[i].Length & 255));
              protocolList.n(ByteUtility.vL(protocols[i]));
            }
          }
          byte[] protocolBytes = protocolList.m();
          extensions.P(16);
          extensions.P(protocolBytes.Length + 2);
          extensions.P(protocolBytes.Length);
          extensions.n(protocolBytes);
        }
      }
      // renegotiation_info carries the verify data of this side's last Finished.
      if (sendRenegotiationInfo && !IsTls13Enabled())
      {
        WriteExtension(extensions, 65281, localVerifyData, 1);
      }
      if (quicMode && quicTransportParameters != null)
      {
        extensions.P(57);
        extensions.P(quicTransportParameters.Length);
        extensions.n(quicTransportParameters);
      }
      if (extraClientHelloBytes != null && extraClientHelloBytes.Length != 0)
      {
        extensions.n(extraClientHelloBytes);
      }
      return extensions;
    }
    /// <summary>
    /// Builds ServerHello. TLS 1.3 sends legacy version 771 with the real version in
    /// supported_versions and the server's share in key_share; earlier versions add point formats
    /// for the suites CipherSuite.i accepts. The random comes from PskIdentity and the echoed
    /// session id from ClientRandom.
    /// </summary>
    private void SendServerHello(TlsHandshakeState handshake)
    {
      bool tls13Version = TlsHandshakeState.IsTls13Version(handshake.ProtocolVersion);
      DataBuffer hello = CreateHandshakeMessage(2);
      if (tls13Version)
      {
        hello.P(771);
      }
      else
      {
        hello.b(handshake.ProtocolVersion);
      }
      hello.n(handshake.PskIdentity);
      hello.v(handshake.ClientRandom.Length);
      hello.n(handshake.ClientRandom);
      int cipherSuite = handshake.ReadState.D.Nw();
      hello.P(cipherSuite);
      DataBuffer extensions = new DataBuffer();
      if (isTls13)
      {
        hello.v(handshake.ReadState.b());
        extensions.P(51);
        DataBuffer entry = new DataBuffer();
        entry.P(handshake.ExternalKeyProvider.P());
        byte[] publicKey = handshake.ExternalKeyProvider.tE();
        entry.P(publicKey.Length);
        entry.n(publicKey);
        extensions.P(entry.L());
        extensions.n(entry.m());
        entry.P();
        entry.b(handshake.ProtocolVersion);
        extensions.P(43);
        extensions.P(entry.L());
        extensions.n(entry.m());
      }
      else
      {
        hello.v(handshake.ReadState.b());
        if (CipherSuite.i(cipherSuite))
        {
          DataBuffer formats = new DataBuffer();
          for (int i = 0; i < zeroPadding.Length; i++)
          {
            formats.v(zeroPadding[i]);
          }
          WriteExtension(extensions, 11, formats.m(), 1);
        }
      }
      int extensionsLength = extensions.L();
      if (extensionsLength > 0)
      {
        hello.P(extensionsLength);
        hello.n(extensions.m());
      }
      SendHandshake(hello);
      if (debugLogging)
      {
        LogHexDump("ServerHello", hello.m());
      }
      Log("ServerHello message sent");
    }
    private void SendServerHelloDone()
    {
      DataBuffer message = CreateHandshakeMessage(14);
      SendHandshake(message);
      Log("ServerHelloDone message sent");
    }
    /// <summary>
    /// Pre-1.3 CertificateRequest: certificate types 1 and 2, TLS 1.2 pairs for sha256-rsa and
    /// sha1-dsa, and distinguished names from CaCertificateStore. Names are added only while the
    /// message stays within 16384 bytes. Moves to state 3 to wait for the client Certificate.
    /// </summary>
    private void SendCertificateRequest()
    {
      DataBuffer request = CreateHandshakeMessage(13);
      request.v(2);
      request.v(1);
      request.v(2);
      if (pendingState.IsTls12())
      {
        byte[] algorithms = BuildSignatureAlgorithmList("sha256-rsa,sha1-dsa");
        request.P(algorithms.Length);
        request.n(algorithms);
      }
      CaCertificateStore store = new CaCertificateStore();
      PathSegmentList authorities = store.i();
      // lengthPosition remembers where the two-byte total goes; it is patched once the names are
      // written.
      int lengthPosition = request.w();
      request.P(0);
      int total = 0;
      for (int i = 0; i < authorities.Y(); i++)
      {
        byte[] authority = (byte[])authorities.s(i);
        if (request.w() + authority.Length + 2 > 16384)
        {
          Log("CA certificates list exceeds 16K. The list will be truncated.");
          break;
        }
        request.P(authority.Length);
        request.n(authority);
        total += authority.Length + 2;
      }
      request.P(lengthPosition, (long)total);
      SendHandshake(request);
      state = 3;
      Log("CertificateRequest message sent");
    }
    /// <summary>
    /// TLS 1.3 CertificateRequest with the saved context and a signature_algorithms extension built
    /// from tls13SignatureAlgorithms, two bytes per name.
    /// </summary>
    private void SendTls13CertificateRequest()
    {
      DataBuffer request = CreateHandshakeMessage(13);
      int contextLength = pendingState.ClientPreMasterSecret != null ? pendingState.ClientPreMasterSecret.Length : 0;
      request.v(contextLength);
      if (contextLength > 0)
      {
        request.n(pendingState.ClientPreMasterSecret);
      }
      DataBuffer extensions = new DataBuffer();
      extensions.P(13);
      string[] schemeNames = ByteUtility.k(tls13SignatureAlgorithms, ",", true, false);
      extensions.P(schemeNames.Length * 2 + 2);
      extensions.P(schemeNames.Length * 2);
      for (int i = 0; i < schemeNames.Length; i++)
      {
        extensions.P(TlsUtilities.SignatureSchemeFromName(schemeNames[i]));
      }
      request.P(extensions.L());
      request.n(extensions.m());
      SendHandshake(request);
      Log("CertificateRequest message sent");
    }
    /// <summary>
    /// Sends ChangeCipherSpec (body 1) under the old write state, and only then switches writing to
    /// the pending keys. The session is saved: a client keeps it in resumableSession with
    /// serverName passed to its X call, and a server gives it to the session store. A server always
    /// makes pendingState current; a client does so only when nothing was current yet.
    /// </summary>
    private void SendChangeCipherSpec()
    {
      DataBuffer message = new DataBuffer();
      message.v(1);
      SendMessage(20, pendingState.ProtocolVersion, message);
      if (isClient)
      {
        resumableSession = pendingState.CreateConnectionSecrets();
        resumableSession.X(serverName);
      }
      else
      {
        StoreSession(pendingState.CreateConnectionSecrets());
      }
      if (!isClient || currentState == null)
      {
        currentState = pendingState;
      }
      currentState.WriteState = pendingState.WriteState;
      currentState.WriteState.v();
      Log("ChangeCipherSpec message sent. Switching write context");
    }
    /// <summary>
    /// The verify data is kept in localVerifyData for renegotiation_info.
    /// </summary>
    private void SendFinished(TlsHandshakeState handshake)
    {
      byte[] label = handshake.GetFinishedLabel(true);
      DataBuffer finished = CreateHandshakeMessage(20);
      localVerifyData = ComputeVerifyData(handshake, label, true);
      finished.n(localVerifyData);
      SendHandshake(finished);
      Log("Finished message sent");
    }
    /// <summary>
    /// Switches a TLS 1.3 state to the application keys that DeriveApplicationTrafficKeys stored,
    /// reading them back from the fields it used.
    /// </summary>
    private void ActivateApplicationTrafficKeys(TlsHandshakeState handshake)
    {
      handshake.ReadState.i(handshake.ReadState.D.Nw());
      handshake.WriteState.i(handshake.WriteState.D.Nw());
      handshake.ApplyWriteKeys(handshake.MasterSecret, handshake.ExpectedVerifyData);
      handshake.ApplyReadKeys(handshake.PeerVerifyData, handshake.EarlySecret);
      handshake.InitializeDecryption(handshake.ExpectedVerifyData, handshake.EarlySecret);
      handshake.ReadState.v();
      handshake.WriteState.v();
    }
    /// <summary>
    /// Uses the pending version while a handshake is in progress, else the current one; one of the
    /// two must exist.
    /// </summary>
    private void SendAlert(int level, int description)
    {
      DataBuffer alert = new DataBuffer(2);
      alert.v(level);
      alert.v(description);
      short version = pendingState != null ? pendingState.ProtocolVersion : currentState.ProtocolVersion;
      SendMessage(21, version, alert);
    }
    private byte[] GetHandshakeMessages()
    {
      return handshakeMessages.m();
    }
    /// <summary>
    /// Sends this side's Certificate; TLS 1.3 first echoes the request context. Without a
    /// certificate, an empty list is sent. Otherwise the chain from
    /// localCertificate.X(certificateChainPath) is sent, or the certificate alone if that call
    /// throws. The last element of a longer chain is left out, so a chain of three sends two. TLS
    /// 1.3 adds an empty extension block after each entry.
    /// </summary>
    private void SendCertificate()
    {
      DataBuffer message = CreateHandshakeMessage(11);
      if (isTls13)
      {
        message.v((pendingState.ClientPreMasterSecret == null ? 0 : pendingState.ClientPreMasterSecret.Length));
        if (pendingState.ClientPreMasterSecret != null)
        {
          message.n(pendingState.ClientPreMasterSecret);
        }
      }
      if (localCertificate == null)
      {
        message.s(0);
        if (pendingState.IsClient && pendingState.SessionResumed)
        {
          Log("Client certificate is not specified.");
        }
      }
      else
      {
        DataBuffer list = new DataBuffer();
        Certificate[] chain = null;
        try
        {
          chain = localCertificate.X(certificateChainPath);
        }
        catch (CngException)
        {
          ReportError(279, "Could not get certificate chain for our certificate");
          chain = new Certificate[]{localCertificate};
        }
        for (int i = 0; (chain != null && i < chain.Length); i++)
        {
          if (i == chain.Length-1 && i > 0)
          {
            break;
          }
          byte[] encoded = chain[i].c();
          if (encoded != null && encoded.Length != 0)
          {
            list.s(encoded.Length);
            list.n(encoded);
            if (isTls13)
            {
              int extensionsLength = 0;
              list.P(extensionsLength);
            }
          }
        }
        message.s(list.L());
        message.a(list.d(), 0, list.L());
      }
      SendHandshake(message);
      if (localCertificate != null)
      {
        Log("Certificate sent to peer");
      }
    }
    /// <summary>
    /// Sends ServerKeyExchange when the suite needs one: code 2 only when a temporary RSA key is
    /// needed, codes 5 to 10 Diffie-Hellman, codes 11, 12 and 15 ECDHE. Other codes send nothing.
    /// </summary>
    private void SendServerKeyExchange()
    {
      switch (pendingState.ReadState.D.T())
      {
        case 2:
          if (pendingState.NeedsTemporaryRsaKey())
          {
            SendServerRsaKeyExchange();
          }
          break;
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
          SendServerDhKeyExchange();
          break;
        case 11:
        case 12:
        case 15:
          SendServerEcdhKeyExchange();
          break;
      }
    }
    /// <summary>
    /// Temporary RSA key: modulus and exponent with leading zeros removed and two-byte lengths,
    /// signed with the local key.
    /// </summary>
    private void SendServerRsaKeyExchange()
    {
      System.Security.Cryptography.RSAParameters rsaParameters = TlsHandshakeState.GetTemporaryRsaParameters();
      byte[] modulus = TlsHandshakeState.StripLeadingZero(rsaParameters.Modulus);
      byte[] exponent = TlsHandshakeState.StripLeadingZero(rsaParameters.Exponent);
      pendingState.SetRsaParameters(rsaParameters);
      DataBuffer parametersBuffer = new DataBuffer(modulus.Length+exponent.Length+4);
      parametersBuffer.P(modulus.Length);
      parametersBuffer.n(modulus);
      parametersBuffer.P(exponent.Length);
      parametersBuffer.n(exponent);
      byte[] parameters = parametersBuffer.m();
      DataBuffer message = CreateHandshakeMessage(12);
      message.n(parameters);
      // When D.Ny() is true, the -rsa suffix is used with MD5SHA1 by default, or SHA256 or SHA384
      // under TLS 1.2 when MinorVersion is 1 or 2. Otherwise the -dsa pair is used with SHA1.
      bool shaBased = pendingState.ReadState.D.Ny();
      string hashName = shaBased ? "MD5SHA1" : "SHA1";
      if (pendingState.IsTls12())
      {
        string algorithm = "sha1";
        if (shaBased && pendingState.MinorVersion == 1)
        {
          algorithm = "sha256";
          hashName = "SHA256";
        }
        if (shaBased && pendingState.MinorVersion == 2)
        {
          algorithm = "sha384";
          hashName = "SHA384";
        }
        message.n(BuildSignatureAlgorithmList(algorithm+(shaBased ? "-rsa" : "-dsa")));
      }
      byte[] signature = SignKeyExchange(parameters, hashName);
      message.P(signature.Length);
      message.n(signature);
      SendHandshake(message);
      Log("ServerKeyExchange message with ephemeral RSA keys sent");
    }
    /// <summary>
    /// Generates server Diffie-Hellman parameters of dhKeySize, strips leading zeros from prime and
    /// public value, and sends prime, generator and public value, signed unless D.Nq() is true.
    /// </summary>
    private void SendServerDhKeyExchange()
    {
      KeyAgreement agreement = KeyAgreement.H();
      agreement.L(pendingState.ReadState.D.Na(), dhKeySize, false);
      byte[] prime = TlsHandshakeState.StripLeadingZero(agreement.f());
      byte[] generator = agreement.w();
      byte[] publicKey = TlsHandshakeState.StripLeadingZero(agreement.tl());
      DataBuffer parametersBuffer = new DataBuffer(prime.Length+generator.Length+publicKey.Length+6);
      parametersBuffer.P(prime.Length);
      parametersBuffer.n(prime);
      parametersBuffer.P(generator.Length);
      parametersBuffer.n(generator);
      parametersBuffer.P(publicKey.Length);
      parametersBuffer.n(publicKey);
      byte[] parameters = parametersBuffer.m();
      DataBuffer message = CreateHandshakeMessage(12);
      message.n(parameters);
      if (!pendingState.ReadState.D.Nq())
      {
        bool shaBased = pendingState.ReadState.D.Ny();
        string hashName = shaBased ? "MD5SHA1" : "SHA1";
        if (pendingState.IsTls12())
        {
          string algorithm = "sha1";
          if (shaBased && pendingState.MinorVersion == 1)
          {
            algorithm = "sha256";
            hashName = "SHA256";
          }
          if (shaBased && pendingState.MinorVersion == 2)
          {
            algorithm = "sha384";
            hashName = "SHA384";
          }
          message.n(BuildSignatureAlgorithmList(algorithm+(shaBased ? "-rsa" : "-dsa")));
        }
        byte[] signature = SignKeyExchange(parameters, hashName);
        message.P(signature.Length);
        message.n(signature);
      }
      pendingState.ExternalKeyProvider = agreement;
      SendHandshake(message);
      Log("ServerKeyExchange message with Diffie-Hellman keys sent");
    }
    /// <summary>
    /// Uses the ECDH agreement set up in ProcessClientHello: named-curve type 3, the group, and the
    /// point with a one-byte length. TLS 1.2 adds hash byte 4, 5 or 2 (MinorVersion 1, 2 or other)
    /// and signature byte 3 for key exchange 11, else 1.
    /// </summary>
    private void SendServerEcdhKeyExchange()
    {
      EcdhKeyAgreement agreement = (EcdhKeyAgreement)pendingState.ExternalKeyProvider;
      agreement.j();
      byte[] publicKey = agreement.tl();
      DataBuffer parametersBuffer = new DataBuffer();
      parametersBuffer.v(3);
      parametersBuffer.P(agreement.i());
      parametersBuffer.v(publicKey.Length);
      parametersBuffer.n(publicKey);
      byte[] parameters = parametersBuffer.m();
      DataBuffer message = CreateHandshakeMessage(12);
      message.n(parameters);
      if (!pendingState.ReadState.D.Nq())
      {
        string hashName = "MD5SHA1";
        if (pendingState.IsTls12())
        {
          int hash;
          if (pendingState.MinorVersion == 1)
          {
            hash = 4;
            hashName = "sha256";
          }
          else if (pendingState.MinorVersion == 2)
          {
            hash = 5;
            hashName = "sha384";
          }
          else
          {
            hash = 2;
            hashName = "sha1";
          }
          int signature;
          if (pendingState.ReadState.D.T() == 11)
          {
            signature = 3;
          }
          else
          {
            signature = 1;
          }
          message.v(hash);
          message.v(signature);
        }
        byte[] signed = SignKeyExchange(parameters,hashName);
        message.P(signed.Length);
        message.n(signed);
      }
      SendHandshake(message);
      Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
    }
    /// <summary>
    /// Sends the client key exchange chosen by the suite; each variant sets the master secret, and
    /// the record keys are then derived from it.
    /// </summary>
    private void SendClientKeyExchange()
    {
      int keyExchange = pendingState.WriteState.D.T();
      switch (keyExchange)
      {
        case 1:
        case 2:
          SendClientRsaKeyExchange();
          break;
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
          SendClientEcdhKeyExchange();
          break;
        default:
          SendClientDhKeyExchange();
          break;
      }
      // DeriveKeys must run after the branch above, because it reads the master secret that branch
      // produced.
      DeriveKeys(pendingState);
    }
    /// <summary>
    /// 48 bytes from AlgorithmFactory.Rl whose first two are the legacy version from the
    /// ClientHello, which is what ProcessClientRsaKeyExchange checks. The master secret is computed
    /// before encryption, and the plaintext is zeroed afterwards.
    /// </summary>
    private void SendClientRsaKeyExchange()
    {
      byte[] preMasterSecret = AlgorithmFactory.Rl(48);
      preMasterSecret[0] = (byte)(pendingState.RecordVersion >> 8);
      preMasterSecret[1] = (byte)(pendingState.RecordVersion & 255);
      GenerateMasterSecret(preMasterSecret);
      DataBuffer message = CreateHandshakeMessage(16);
      pendingState.EncryptPreMasterSecret(preMasterSecret, message);
      SendHandshake(message);
      Log("ClientKeyExchange message with encrypted pre-master-secret sent");
      Clear(preMasterSecret);
    }
    private void SendClientEcdhKeyExchange()
    {
      pendingState.ExternalKeyProvider.Q();
      byte[] publicKey = pendingState.ExternalKeyProvider.tl();
      int keyLength = publicKey.Length;
      DataBuffer message = CreateHandshakeMessage(16);
      message.v(keyLength);
      message.n(publicKey);
      SendHandshake(message);
      Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
      byte[] sharedSecret = pendingState.ExternalKeyProvider.tW();
      GenerateMasterSecret(sharedSecret);
      Clear(sharedSecret);
    }
    /// <summary>
    /// An odd-length public value loses its first byte, so 129 bytes go out as 128.
    /// </summary>
    private void SendClientDhKeyExchange()
    {
      pendingState.ExternalKeyProvider.Q();
      byte[] publicKey = pendingState.ExternalKeyProvider.tE();
      DataBuffer message = CreateHandshakeMessage(16);
      if ((publicKey.Length & 1) != 0)
      {
        message.P(publicKey.Length-1);
        message.a(publicKey,1,publicKey.Length-1);
      }
      else
      {
        message.P(publicKey.Length);
        message.n(publicKey);
      }
      SendHandshake(message);
      Log("ClientKeyExchange message with Diffie-Hellman public key sent");
      byte[] sharedSecret = pendingState.ExternalKeyProvider.tW();
      GenerateMasterSecret(TlsHandshakeState.StripLeadingZero(sharedSecret));
      Clear(sharedSecret);
    }
    /// <summary>
    /// Sends a CertificateVerify signing the transcript so far; without a local certificate nothing
    /// is sent. TLS 1.2 adds a sha1, sha256 or sha384 pair matching the key, and TLS 1.3 adds the
    /// scheme chosen earlier.
    /// </summary>
    private void SendCertificateVerify()
    {
      if (localCertificate == null)
      {
        return;
      }
      DataBuffer message = CreateHandshakeMessage(15);
      byte[] messages = GetHandshakeMessages();
      LogHexDump("Calc certificate verify, hsMessages:",messages);
      byte[] toSign = null;
      if (pendingState.IsSsl3())
      {
        toSign = ComputeSsl3Hash(null,pendingState.ServerRandom,messages);
      }
      else if (pendingState.IsTls13())
      {
        toSign = pendingState.ComputeCertificateVerify(messages, true);
      }
      else
      {
        // Pre-1.3 TLS: HV() value 1 signs the output of ComputeHandshakeHash, and other key types
        // sign a SHA1 digest of the transcript.
        toSign = (pendingState.LocalCertificate.HV() == 1) ? pendingState.ComputeHandshakeHash(messages) : AlgorithmFactory.RR("SHA1").ComputeHash(messages);
      }
      LogHexDump("Calc certificate verify, toVerify:",toSign);
      byte[] signature = pendingState.SignHash(toSign);
      LogHexDump("Calc certificate verify, signature:",signature);
      if (pendingState.IsTls12())
      {
        bool isRsa = pendingState.LocalCertificate.HV() == 1;
        string algorithm = "sha1";
        if (isRsa && pendingState.MinorVersion == 1)
        {
          algorithm = "sha256";
        }
        if (isRsa && pendingState.MinorVersion == 2)
        {
          algorithm = "sha384";
        }
        message.n(BuildSignatureAlgorithmList(algorithm+(isRsa ? "-rsa" : "-dsa")));
      }
      else if (pendingState.IsTls13())
      {
        message.P(pendingState.CurrentSignatureScheme);
      }
      message.P(signature.Length);
      message.n(signature);
      SendHandshake(message);
    }
    /// <summary>
    /// Computes Finished verify data over the transcript. SSL 3.0 uses the MD5/SHA1 construction
    /// with the label. TLS 1.3 applies the record profile for the given side to the transcript
    /// hash. TLS 1.0 to 1.2 run the labelled PRF on the master secret in handshake.ServerRandom,
    /// with output length suite.NL().
    /// </summary>
    private byte[] ComputeVerifyData(TlsHandshakeState handshake, byte[] label, bool forClient)
    {
      byte[] masterSecret = handshake.ServerRandom;
      byte[] messages = GetHandshakeMessages();
      LogHexDump("masterSecret",masterSecret);
      LogHexDump("data for hsMessages",messages);
      if (handshake.IsSsl3())
      {
        return ComputeSsl3Hash(label,masterSecret,messages);
      }
      else if (handshake.IsTls13())
      {
        byte[] hash = handshake.ComputeHandshakeHash(messages);
        LogHexDump("hash",hash);
        CipherSuite profile = handshake.GetRecordProfile(forClient);
        LogHexDump("cipher hmac base key",profile.H());
        return profile.r(hash);
      }
      else
      {
        byte[] hash = handshake.ComputeHandshakeHash(messages);
        CipherSuite suite = handshake.WriteState.D;
        // Falls back to the read suite when no write suite is set.
        if (suite == null)
        {
          suite = handshake.ReadState.D;
        }
        return currentState.ComputePrfWithLabel(masterSecret, label, hash, suite.NL());
      }
    }
    /// <summary>
    /// SSL 3.0 style hash: inner = hash(messages, label, secret, first pad), outer = hash(secret,
    /// second pad, inner). This is done with MD5 and with SHA1, and the two results are
    /// concatenated into 36 bytes.
    /// </summary>
    private byte[] ComputeSsl3Hash(byte[] label, byte[] masterSecret, byte[] messages)
    {
      System.Security.Cryptography.HashAlgorithm md5 = AlgorithmFactory.RR("MD5");
      System.Security.Cryptography.HashAlgorithm sha1 = AlgorithmFactory.RR("SHA1");
      DataBuffer data = new DataBuffer();
      data.n(messages);
      if (label != null)
      {
        data.n(label);
      }
      data.n(masterSecret);
      byte[] md5Hash = HashOuter(md5,masterSecret,CipherSuite.bop,HashInner(md5,data.m(),CipherSuite.boo));
      byte[] sha1Hash = HashOuter(sha1,masterSecret,CipherSuite.A,HashInner(sha1,data.m(),CipherSuite.l));
      return TlsUtilities.ConcatTwo(md5Hash, sha1Hash);
    }
    /// <summary>
    /// The master secret is stored in pendingState.ServerRandom, where DeriveKeys and
    /// ComputeVerifyData read it.
    /// </summary>
    private void GenerateMasterSecret(byte[] preMasterSecret)
    {
      LogHexDump("pre-master-secret",preMasterSecret);
      // SSL 3.0 uses its own seed without a label; TLS 1.0 and later use the labelled seed.
      pendingState.ServerRandom = pendingState.IsAtLeastTls10() ? ComputeTlsMasterSecret(preMasterSecret) : ComputeSsl3MasterSecret(preMasterSecret);
      LogHexDump("master-secret",pendingState.ServerRandom);
      Log("Master Secret Key generated");
    }
    /// <summary>
    /// TLS PRF over the pre-master secret with seed label + client random + server random,
    /// producing 48 bytes. The client random sits in SessionId and the server random in
    /// PskIdentity.
    /// </summary>
    private byte[] ComputeTlsMasterSecret(byte[] preMasterSecret)
    {
      byte[] label = TlsUtilities.MasterSecretLabel;
      byte[] clientRandom = pendingState.SessionId;
      LogHexDump("client-random",clientRandom);
      byte[] serverRandom = pendingState.PskIdentity;
      LogHexDump("server-random",serverRandom);
      byte[] seed = TlsUtilities.ConcatThree(label,clientRandom,serverRandom);
      return pendingState.ComputePrf(preMasterSecret, seed, 48);
    }
    private byte[] ComputeSsl3MasterSecret(byte[] preMasterSecret)
    {
      byte[] clientRandom = pendingState.SessionId;
      LogHexDump("client-random",clientRandom);
      byte[] serverRandom = pendingState.PskIdentity;
      LogHexDump("server-random",serverRandom);
      byte[] seed = TlsUtilities.ConcatTwo(clientRandom, serverRandom);
      return pendingState.ComputePrf(preMasterSecret, seed, 48);
    }
    /// <summary>
    /// Hashes data and then the pad; this is the inner step of ComputeSsl3Hash.
    /// </summary>
    private byte[] HashInner(System.Security.Cryptography.HashAlgorithm hash, byte[] data, byte[] pad)
    {
      hash.Initialize();
      hash.TransformBlock(data,0,data.Length,data,0);
      hash.TransformFinalBlock(pad,0,pad.Length);
      return AlgorithmFactory.O(hash);
    }
    private byte[] HashOuter(System.Security.Cryptography.HashAlgorithm hash, byte[] secret, byte[] pad, byte[] inner)
    {
      hash.Initialize();
      hash.TransformBlock(secret,0,secret.Length,secret,0);
      hash.TransformBlock(pad,0,pad.Length,pad,0);
      hash.TransformFinalBlock(inner,0,inner.Length);
      return AlgorithmFactory.O(hash);
    }
    /// <summary>
    /// Creates pending parameters for a new handshake: default version 769 and this side's
    /// certificate. For renegotiation it also copies the session id, peer certificate and master
    /// secret of the current state. A saved session that passes its O and w checks, with reuse
    /// allowed, replaces ClientRandom and ServerRandom. A new 32-byte random, ArrayHelper.b()/1000
    /// followed by 28 bytes from yw, goes into SessionId on a client and PskIdentity on a server.
    /// </summary>
    private TlsHandshakeState CreateHandshakeState()
    {
      TlsHandshakeState handshake = new TlsHandshakeState();
      handshake.ReadState.a(enableCipherPadding);
      handshake.WriteState.a(enableCipherPadding);
      handshake.IsClient = isClient;
      handshake.ProtocolVersion = 769;
      handshake.LocalCertificate = localCertificate;
      if (currentState != null)
      {
        handshake.ClientRandom = currentState.ClientRandom;
        handshake.PeerCertificate = currentState.PeerCertificate;
        handshake.ServerRandom = currentState.ServerRandom;
      }
      if (resumableSession != null && resumableSession.O() && allowSessionReuse && resumableSession.w(serverName))
      {
        handshake.ClientRandom = resumableSession.a();
        handshake.ServerRandom = resumableSession.r();
        Log("Resuming previous SSL session.");
      }
      DataBuffer random = new DataBuffer();
      random.yO(ArrayHelper.b()/1000L);
      random.yw(28);
      if (isClient)
      {
        handshake.SessionId = random.m();
      }
      else
      {
        handshake.PskIdentity = random.m();
      }
      return handshake;
    }
    /// <summary>
    /// Expands the master secret into record keys with seed server random + client random. AEAD
    /// suites take client and server keys plus 4-byte implicit IVs, so 16-byte keys need 2 * (16 +
    /// 4) = 40 bytes. Other suites take MAC keys, keys and IVs from a 256-byte block. When D.Na()
    /// is true, keys and IVs are derived again with their own labels over client + server random.
    /// </summary>
    private void DeriveKeys(TlsHandshakeState handshake)
    {
      byte[] masterSecret = handshake.ServerRandom;
      CipherSuite suite = handshake.ReadState.D;
      byte[] label = handshake.IsSsl3() ? ChannelBase.N : TlsUtilities.KeyExpansionLabel;
      byte[] seed = TlsUtilities.ConcatTwo(handshake.PskIdentity, handshake.SessionId);
      if (suite.NC())
      {
        byte[] keyBlock = handshake.ComputePrfWithLabel(masterSecret, label, seed, 2*(suite.w()+4));
        LogHexDump("Key Block",keyBlock);
        DataBuffer reader = new DataBuffer(keyBlock);
        byte[] clientKey = reader.yu(suite.w());
        byte[] serverKey = reader.yu(suite.w());
        byte[] clientIv = reader.yu(4);
        byte[] serverIv = reader.yu(4);
        handshake.ApplyWriteKeys(clientKey,ChannelBase.N);
        handshake.ApplyReadKeys(serverKey,ChannelBase.N);
        handshake.InitializeDecryption(clientIv,serverIv);
      }
      else
      {
        byte[] keyBlock = handshake.ComputePrfWithLabel(masterSecret, label, seed, 256);
        LogHexDump("Key Block",keyBlock);
        DataBuffer reader = new DataBuffer(keyBlock);
        byte[] clientMacKey = reader.yu(suite.v());
        LogHexDump("Client MAC Key",clientMacKey);
        byte[] serverMacKey = reader.yu(suite.v());
        LogHexDump("Server MAC Key",serverMacKey);
        byte[] clientKey = reader.yu(suite.w());
        byte[] serverKey = reader.yu(suite.w());
        if (suite.Na())
        {
          seed = TlsUtilities.ConcatTwo(handshake.SessionId,handshake.PskIdentity);
          clientKey = handshake.ComputePrfWithLabel(clientKey,TlsUtilities.ClientWriteKeyLabel,seed,suite.j());
          serverKey = handshake.ComputePrfWithLabel(serverKey,TlsUtilities.ServerWriteKeyLabel,seed,suite.j());
          reader = new DataBuffer(handshake.ComputePrfWithLabel(ChannelBase.N,TlsUtilities.IvBlockLabel,seed,suite.a()*2));
        }
        byte[] clientIv = reader.yu(suite.a());
        byte[] serverIv = reader.yu(suite.a());
        LogHexDump("Client Encryption Key",clientKey);
        LogHexDump("Server Encryption Key",serverKey);
        LogHexDump("Client IV",clientIv);
        LogHexDump("server IV",serverIv);
        handshake.InitializeEncryption(clientMacKey,serverMacKey);
        handshake.ApplyWriteKeys(clientKey,clientIv);
        handshake.ApplyReadKeys(serverKey,serverIv);
      }
    }
    /// <summary>
    /// 771 is also accepted when only TLS 1.3 is enabled, since a TLS 1.3 ServerHello carries 771
    /// as its legacy version.
    /// </summary>
    private bool IsVersionEnabled(short version)
    {
      if ((version == 768) && IsSsl3Enabled())
      {
        return true;
      }
      else if ((version == 769) && IsTls10Enabled())
      {
        return true;
      }
      else if ((version == 770) && IsTls11Enabled())
      {
        return true;
      }
      else if ((version == 771) && IsTls12Enabled())
      {
        return true;
      }
      else if (IsTls13Enabled() && (TlsHandshakeState.IsTls13Version(version) || (version == 771)))
      {
        return true;
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// Passes the peer chain and the settings to CertificateFactory.L, then lets the listener
    /// decide. A client passes serverName unless validation bit 0x80000000 is set, and under TLS
    /// 1.2 also the signature list. Status 280 aborts at once; other bad statuses are reported and
    /// may still be accepted by the listener. Rejection sends fatal alert 46 and throws.
    /// </summary>
    private bool ValidateCertificate(Certificate certificate, PathSegmentList chain)
    {
      string[] warning = new string[1];
      string[] errorMessage = new string[1];
      PathSegmentList encoded = new PathSegmentList();
      string pem = "";
      // The chain is also rendered as PEM text, one block per certificate joined by CRLF, for the
      // listener.
      for (int i = 0; i < chain.Y(); i++)
      {
        if (pem.Length > 0)
        {
          pem += "\r\n";
        }
        encoded.Add(ByteUtility.vT(ByteUtility.w((byte[])chain.s(i), "CERTIFICATE")));
        pem += (string)encoded.s(i);
      }
      uint status = CertificateFactory.L(certificate,encoded,crlPath,certificatePolicyOids,validationFlags,(isClient && (validationFlags & 2147483648L) == 0) ? serverName : "",(isClient && pendingState.IsTls12()) ? tls12SignatureAlgorithms : "",warning,errorMessage,checkRevocation);
      if ((checkRevocation && status == TlsUtilities.NoErrorCode))
      {
        Log("CRL check OK.");
      }
      if (!ByteUtility.vp(warning[0]))
      {
        ReportError(280, warning[0]);
      }
      if (status == 280)
      {
        Log(errorMessage[0]);
        throw new CngException(280, errorMessage[0]);
      }
      string peer = isClient ? "Server" : "Client";
      if (status != TlsUtilities.NoErrorCode)
      {
        string text = "Error verifying "+peer+" certificate: "+ByteUtility.z(status,4,true)+" "+errorMessage[0];
        Log(text);
        ReportError(280, text);
      }
      bool accepted = false;
      if (isClient)
      {
        accepted = ConfirmServerCertificate(ByteUtility.vL(pem),certificate,status,errorMessage[0]);
      }
      else
      {
        accepted = ConfirmClientCertificate(ByteUtility.vL(pem),certificate,status,errorMessage[0]);
      }
      if (!accepted)
      {
        SendAlert(2, 46);
        Log(peer+" certificate validation failed. Aborting connection...");
        throw new CngException(280, peer+" certificate validation failed. Connection aborted.");
      }
      return accepted;
    }
    private void AppendMac(byte[] data, DataBuffer output, long sequence, byte contentType)
    {
      byte[] mac = ComputeMac(currentState.WriteState,data,0,data.Length,sequence,contentType);
      output.n(mac);
    }
    /// <summary>
    /// The version of currentState picks the TLS or the SSL 3.0 MAC for both directions.
    /// </summary>
    private byte[] ComputeMac(CipherContext context, byte[] data, int offset, int count, long sequence, byte contentType)
    {
      if (currentState.IsAtLeastTls10())
      {
        return ComputeTlsMac(context,data,offset,count,sequence,contentType);
      }
      else
      {
        return ComputeSsl3Mac(context,data,offset,count,sequence,contentType);
      }
    }
    /// <summary>
    /// TLS MAC input: the 8-byte sequence number, type, version and 2-byte length (13 header bytes
    /// in all), then the data, fed to the suite's D.r call.
    /// </summary>
    private byte[] ComputeTlsMac(CipherContext context, byte[] data, int offset, int count, long sequence, byte contentType)
    {
      DataBuffer input = new DataBuffer(13+count);
      input.yT(sequence);
      input.f(contentType);
      input.b(currentState.ProtocolVersion);
      input.P(count);
      input.a(data,offset,count);
      return context.D.r(input.m());
    }
    /// <summary>
    /// SSL 3.0 MAC: hash(key, pad1, sequence, type, length, data), then hash(key, pad2, inner).
    /// Unlike the TLS MAC, the version is not included.
    /// </summary>
    private byte[] ComputeSsl3Mac(CipherContext context, byte[] data, int offset, int count, long sequence, byte contentType)
    {
      CipherSuite suite = context.D;
      byte[] macKey = suite.H();
      byte[] innerPad = suite.ND();
      DataBuffer input = new DataBuffer(macKey.Length+8+1+2+count+innerPad.Length);
      input.n(macKey);
      input.n(innerPad);
      input.yT(sequence);
      input.f(contentType);
      input.P(count);
      input.a(data,offset,count);
      string hashName = suite.NR();
      byte[] inner = Hash(hashName,input.m());
      byte[] outer = TlsUtilities.ConcatThree(macKey,suite.NO(),inner);
      return Hash(hashName,outer);
    }
    private static byte[] Hash(string name, byte[] data)
    {
      return AlgorithmFactory.RR(name).ComputeHash(data);
    }
    /// <summary>
    /// Checks a ServerKeyExchange signature over client random + server random + parameters, hashed
    /// with CreateHash(hashName); the signature follows with a two-byte length. Failure sends a
    /// warning-level alert 40 and throws.
    /// </summary>
    private void VerifyKeyExchangeSignature(byte[] parameters, DataBuffer message, string hashName, bool pss)
    {
      byte[] signed = TlsUtilities.ConcatThree(pendingState.SessionId, pendingState.PskIdentity, parameters);
      signed = CreateHash(hashName).ComputeHash(signed);
      byte[] signature = message.yu(message.i());
      if (!pendingState.VerifySignatureRaw(signed, signature, hashName, pss))
      {
        SendAlert(1, 40);
        throw new CngException(276, "Failed to verify key exchange signature");
      }
    }
    /// <summary>
    /// Server counterpart: hashes the same client random + server random + parameters and signs the
    /// digest with the local key.
    /// </summary>
    private byte[] SignKeyExchange(byte[] parameters, string hashName)
    {
      byte[] signed = TlsUtilities.ConcatThree(pendingState.SessionId, pendingState.PskIdentity, parameters);
      signed = CreateHash(hashName).ComputeHash(signed);
      return pendingState.SignHash(signed);
    }
    /// <summary>
    /// New session ids are 32 bytes from AlgorithmFactory.Rl.
    /// </summary>
    private byte[] CreateSessionId()
    {
      return AlgorithmFactory.Rl(32);
    }
    /// <summary>
    /// Overwrites key material in place so no copy of it stays in the array.
    /// </summary>
    private void Clear(byte[] data)
    {
      for (int i = 0; i < data.Length; i++)
      {
        data[i] = (byte)(0);
      }
    }
    private void StoreSession(ConnectionSecrets session)
    {
      if (sessionStore != null)
      {
        sessionStore.e(session);
      }
    }
    private ConnectionSecrets FindSession(byte[] sessionId)
    {
      if (sessionStore != null)
      {
        return sessionStore.j(sessionId);
      }
      return null;
    }
    /// <summary>
    /// Highest record-layer version to offer. TLS 1.3 counts as 771, because its real version
    /// travels in supported_versions.
    /// </summary>
    private short GetHighestVersion()
    {
      if (IsTls12Enabled() || IsTls13Enabled())
      {
        return 771;
      }
      else if (IsTls11Enabled())
      {
        return 770;
      }
      else if (IsTls10Enabled())
      {
        return 769;
      }
      else if (IsSsl3Enabled())
      {
        return 768;
      }
      else
      {
        throw new CngException(278, "No supported protocol versions enabled");
      }
    }
    private short GetLowestVersion()
    {
      if (IsSsl3Enabled())
      {
        return 768;
      }
      else if (IsTls10Enabled())
      {
        return 769;
      }
      else if (IsTls11Enabled())
      {
        return 770;
      }
      else if (IsTls12Enabled() || IsTls13Enabled())
      {
        return 771;
      }
      else
      {
        throw new CngException(278, "No supported protocol versions enabled");
      }
    }
    private string VersionName(short version)
    {
      switch (version)
      {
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
    /// Server choice for a client's offered version: caps it at 771, steps down past disabled
    /// versions, then refuses anything below the lowest enabled version. A client offering 771 with
    /// only TLS 1.0 and SSL 3.0 enabled gets 769. A client offering 769 when the lowest enabled
    /// version is 771 gets fatal alert 40.
    /// </summary>
    private short NegotiateVersion(short version)
    {
      if (version < 768)
      {
        throw new CngException(278, "SSL 2.0 not supported");
      }
      // Values above 771 are capped because TLS 1.3 is agreed through supported_versions, not
      // through this field.
      if (version > 771)
      {
        version = 771;
      }
      if (version > 770 && !IsTls12Enabled() && !IsTls13Enabled())
      {
        version = 770;
      }
      if (version > 769 && !IsTls11Enabled() && !IsTls12Enabled() && !IsTls13Enabled())
      {
        version = 769;
      }
      if (version > 768 && !IsTls10Enabled() && !IsTls11Enabled() && !IsTls12Enabled() && !IsTls13Enabled())
      {
        version = 768;
      }
      if (version == 768 && !IsSsl3Enabled())
      {
        SendAlert(2, 40);
        throw new CngException(276, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
      }
      if (version < GetLowestVersion())
      {
        SendAlert(2, 40);
        throw new CngException(276, "Client wants " + VersionName(version) + " protocol, but the lowest enabled protocol is " + VersionName(GetLowestVersion()));
      }
      return version;
    }
    /// <summary>
    /// Elliptic-curve named groups: 23, 24 and 25 (secp256r1, secp384r1, secp521r1), 29 (x25519)
    /// and 30 (x448). Every other group id is treated as finite-field.
    /// </summary>
    public static bool IsEcdhGroup(int group)
    {
      return (group == 23 || group == 24 || group == 25 || group == 29 || group == 30);
    }
    /// <summary>
    /// Checks a TLS 1.2 list before it is stored. Every comma-separated entry must be
    /// hash-signature using the names BuildSignatureAlgorithmList knows, or error 202 is thrown.
    /// Null or blank input gives an empty string; otherwise the trimmed input is returned.
    /// </summary>
    public static string ValidateSignatureAlgorithms(string algorithms)
    {
      if (algorithms == null)
      {
        return "";
      }
      algorithms = algorithms.Trim();
      if (algorithms.Length == 0)
      {
        return "";
      }
      string[] entries = ByteUtility.k(algorithms,",",true,false);
      for (int i = 0; i < entries.Length; i++)
      {
        string[] parts = ByteUtility.k(entries[i],"-",true,false);
        if (parts.Length == 2)
        {
          string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          // Hash and signature names are checked separately after trimming and lower-casing; an
          // unknown name on either side fails.
          if ((!hashName.Equals("none") && !hashName.Equals("md5") && !hashName.Equals("sha1") && !hashName.Equals("sha224")) && (!hashName.Equals("sha256") && !hashName.Equals("sha384") && !hashName.Equals("sha512") && !hashName.Equals("all")) || (!signatureName.Equals("anonymous") && !signatureName.Equals("rsa") && !signatureName.Equals("dsa") && !signatureName.Equals("ecdsa")) && !signatureName.Equals("all"))
          {
            throw new CngException(202, "Invalid TLS12SignatureAlgorithms value '"+entries[i]+"'.");
          }
        }
        else
        {
          throw new CngException(202, "Invalid TLS12SignatureAlgorithms value '"+entries[i]+"'.");
        }
      }
      return algorithms;
    }
    /// <summary>
    /// Each entry must occur within the fixed TLS 1.3 scheme list text, otherwise error 202 is
    /// thrown; null or blank input gives an empty string.
    /// </summary>
    public static string ValidateTls13SignatureAlgorithms(string algorithms)
    {
      if (algorithms == null)
      {
        return "";
      }
      algorithms = algorithms.Trim();
      if (algorithms.Length == 0)
      {
        return "";
      }
      string[] entries = ByteUtility.k(algorithms,",",true,false);
      for (int i = 0; i < entries.Length; i++)
      {
        if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(entries[i]))
        {
          throw new CngException(202, "Invalid TLS13SignatureAlgorithms value '"+entries[i]+"'.");
        }
      }
      return algorithms;
    }
    /// <summary>
    /// TLS 1.3 allows the ten listed groups and earlier versions only the three secp ECDHE curves;
    /// an entry not found in the allowed text throws 202.
    /// </summary>
    public static string ValidateSupportedGroups(string groups, bool tls13)
    {
      if (groups == null)
      {
        return "";
      }
      groups = groups.Trim();
      if (groups.Length == 0)
      {
        return "";
      }
      string[] entries = ByteUtility.k(groups,",",true,false);
      string allowed = tls13 ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
      for (int i = 0; i < entries.Length; i++)
      {
        if (!allowed.Contains(entries[i]))
        {
          throw new CngException(202, "Invalid TLSSupportedGroups value '"+entries[i]+"'.");
        }
      }
      return groups;
    }
    internal string DescribeEnabledVersions()
    {
      BlobWriter writer = new BlobWriter();
      writer.NJ("Enabling TLS versions: ");
      if (IsTls13Enabled())
      {
        writer.NJ("TLS1.3 ");
      }
      if (IsTls12Enabled())
      {
        writer.NJ("TLS1.2 ");
      }
      if (IsTls11Enabled())
      {
        writer.NJ("TLS1.1 ");
      }
      if (IsTls10Enabled())
      {
        writer.NJ("TLS1.0 ");
      }
      if (IsSsl3Enabled())
      {
        writer.NJ("SSL3.0");
      }
      return writer.e();
    }
    /// <summary>
    /// Logs only when debugLogging is set, prefixing the text with "==".
    /// </summary>
    internal void LogDebug(string message)
    {
      if (!debugLogging)
      {
        return;
      }
      Log("=="+message);
    }
    /// <summary>
    /// Debug hex dump: 16 bytes per line with an ASCII column, where bytes outside 32 to 126 show
    /// as dots. A short last line is padded with three spaces per missing byte; 20 bytes leave 4 on
    /// the last line and 36 spaces before its ASCII column.
    /// </summary>
    internal void LogHexDump(string label, byte[] data)
    {
      if (!debugLogging)
      {
        return;
      }
      string text = "=="+label+"=="+"("+data.Length+" bytes)\r\n";
      string hex = "0123456789ABCDEF";
      string ascii = "";
      for (int i = 0; i < data.Length; i++)
      {
        text = text+hex[(data[i]&255)>>4]+hex[data[i]&15]+" ";
        if (data[i] < 32 || data[i] > 126)
        {
          ascii += ".";
        }
        else
        {
          ascii += (char)data[i];
        }
        if ((i+1)%16 == 0)
        {
          text = text+"    "+ascii+"\r\n";
          ascii = "";
        }
      }
      if (ascii.Length > 0)
      {
        for (int i = 0; i < 16-ascii.Length; i++)
        {
          text = text+"   ";
        }
        text = text+"    "+ascii;
      }
      Log(text);
    }
    /// <summary>
    /// Describes a record for the log from byte 0 (content type) and, for handshake records, byte 5
    /// (the message type right after the 5-byte header). The size shown is the encrypted size when
    /// an encrypted copy is given, and that copy is dumped before the plaintext.
    /// </summary>
    internal void LogRecord(DataBuffer record, DataBuffer encrypted, bool outgoing)
    {
      if (!recordLogging)
      {
        return;
      }
      byte[] data = record.m();
      byte[] encryptedData = (encrypted != null) ? encrypted.m() : ChannelBase.N;
      ByteBuffer output = new ByteBuffer();
      ByteBuffer description = new ByteBuffer();
      int contentType = data[0];
      switch (contentType)
      {
      case 22:
        int messageType = data[5];
        switch (messageType)
        {
        case 1:
          description.Q("Handshake Protocol: Client Hello");
          break;
        case 2:
          description.Q("Handshake Protocol: Server Hello");
          break;
        case 11:
          description.Q("Handshake Protocol: Certificate");
          break;
        case 12:
          description.Q("Handshake Protocol: Server Key Exchange");
          break;
        case 13:
          description.Q("Handshake Protocol: Certificate Request");
          break;
        case 15:
          description.Q("Handshake Protocol: Certificate Verify");
          break;
        case 14:
          description.Q("Handshake Protocol: Server Hello Done");
          break;
        case 16:
          description.Q("Handshake Protocol: Client Key Exchange");
          break;
        case 20:
          description.Q("Handshake Protocol: Finished");
          break;
        case 0:
          description.Q("Handshake Protocol: Hello Request");
          break;
        case 6:
          description.Q("Handshake Protocol: Hello Retry Request");
          break;
        case 4:
          description.Q("Handshake Protocol: New Session Ticket");
          break;
        case 8:
          description.Q("Handshake Protocol: Encrypted Extensions");
          break;
        default:
          description.k("Handshake Protocol: Unknown (%d)", new object[]{messageType});
          break;
        }
        break;
      case 20:
        description.Q("ChangeCipherSpecProtocol: ChangeCipherSpec");
        break;
      case 21:
        description.Q("Alert");
        break;
      case 23:
        description.Q("Application Data Protocol: Application Data");
        break;
      default:
        description.k("Unknown SSL Content Type (%d)", new object[]{contentType});
        break;
      }
      output.k("[TLS] %s %s (%d bytes)\r\n", new object[]{outgoing ? "Outgoing" : "Incoming",description.s(),encryptedData.Length != 0 ? encryptedData.Length : data.Length});
      if (encrypted != null)
      {
        output.vW(encryptedData);
        output.i("\r\n-----Decrypted (%d bytes)-----\r\n", new object[]{data.Length});
      }
      output.vW(data);
      Log(output.s());
    }
  }
}
