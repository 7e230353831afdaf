/*
 * Bridges a QuicConnection, held in dce, to a TlsHandshake engine and owns the packet protection
 * keys for each encryption level. BeginHandshake configures the engine and returns its first
 * output, ProcessHandshakeData feeds it peer bytes, and the engine's callbacks are forwarded to
 * dce. Keys come in stages: DeriveInitialKeys from a connection id, then DeriveHandshakeKeys and
 * DeriveAppKeys once the engine exposes the secrets. RotateKeys, StartKeyUpdate and EndKeyUpdate
 * manage application key updates.
 */
namespace DataAccess {
  internal sealed partial class TlsHandshake2 : IConnection2, ICallbackSink, IServerEvents {
    public static byte[] SeedBytesA = new byte[] {204, 206, 24, 126, 208, 154, 9, 208, 87, 40, 21, 90, 108, 185, 107, 225};
    public static byte[] SeedBytesB = new byte[] {229, 73, 48, 249, 127, 33, 54, 240, 83, 10, 140, 28};
    public static byte[] SeedBytesC = new byte[] {77, 50, 236, 219, 42, 33, 51, 200, 65, 228, 4, 61, 242, 125, 68, 48};
    public static byte[] SeedBytesD = new byte[] {77, 22, 17, 208, 85, 19, 165, 82, 197, 135, 213, 117};
    public static byte[] SeedBytesE = new byte[] {195, 238, 247, 18, 199, 46, 187, 90, 17, 167, 210, 67, 43, 180, 99, 101, 190, 249, 245, 2};
    public static byte[] HandshakeSaltBytes = new byte[] {190, 12, 105, 11, 159, 102, 87, 90, 29, 118, 107, 84, 227, 104, 200, 78};
    public static byte[] RetrySaltBytes = new byte[] {70, 21, 153, 211, 93, 99, 43, 242, 35, 152, 37, 187};
    public static byte[] InitialSaltBytes = new byte[] {56, 118, 44, 247, 245, 89, 52, 179, 77, 23, 154, 230, 164, 200, 12, 173, 204, 187, 127, 10};
    private static byte[] LegacySaltBytes = new byte[] {175, 191, 236, 40, 153, 147, 210, 76, 158, 151, 134, 241, 156, 97, 17, 224, 67, 144, 168, 153};
    private bool clientMode = true;
    private byte[] bufferA = EmptyBytes.hmj;
    private byte[] bufferB = EmptyBytes.hmj;
    private string applicationProtocols = "";
    private TransportParameters transportParams = null;
    private TlsHandshake tls = null;
    /// <summary>
    /// Salt for the initial secret in DeriveInitialKeys; Reset restores it to InitialSaltBytes.
    /// </summary>
    private byte[] initialSalt = InitialSaltBytes;
    private ByteBuilder handshakeBuffer = new ByteBuilder();
    private ByteBuilder secondaryBuffer = new ByteBuilder();
    /// <summary>
    /// Holds 0 after construction or Reset, 1 while BeginHandshake runs, and 2 once its first
    /// output has been collected. OnHandshakeData uses it to choose between buffering and sending.
    /// </summary>
    private int handshakeState = 0;
    private PacketProtectionKeys initialKeys = null;
    private PacketProtectionKeys clientInKeys = null;
    private PacketProtectionKeys serverInKeys = null;
    private PacketProtectionKeys localHandshakeKeys = null;
    private PacketProtectionKeys remoteHandshakeKeys = null;
    private PacketProtectionKeys localAppKeys = null;
    private PacketProtectionKeys remoteAppKeys = null;
    /// <summary>
    /// Key and nonce for EncryptPayload, both restored by Reset.
    /// </summary>
    private byte[] retryKey = HandshakeSaltBytes;
    private byte[] retryNonce = RetrySaltBytes;
    private byte[] lastConnectionId = EmptyBytes.hmj;
    private bool keyUpdating = false;
    private int keyPhase = 0;
    private long keyUpdateDeadline = 0;
    /// <summary>
    /// Remote application keys from before the last RotateKeys, held until EndKeyUpdate.
    /// </summary>
    private PacketProtectionKeys previousKeys;
    private long keyUpdatePacketNumber = -1;
    private bool acceptAnyCertificate;
    private CertificateHandle trustedCertificate;
    private CertificateHandle peerCertificate;
    public TlsHandshake2(QuicConnection connection) {
      dce = connection;
    }

    public PacketProtectionKeys GetInitialKeys() {
      return initialKeys;
    }

    public PacketProtectionKeys GetInitialKeysSnapshot() {
      return initialKeys;
    }

    public PacketProtectionKeys GetClientInKeys() {
      return clientInKeys;
    }

    public PacketProtectionKeys GetServerInKeys() {
      return serverInKeys;
    }

    public PacketProtectionKeys GetLocalHandshakeKeys() {
      return localHandshakeKeys;
    }

    public PacketProtectionKeys GetRemoteHandshakeKeys() {
      return remoteHandshakeKeys;
    }

    public PacketProtectionKeys GetLocalAppKeys() {
      return localAppKeys;
    }

    public PacketProtectionKeys GetRemoteAppKeys() {
      return remoteAppKeys;
    }

    /// <summary>
    /// The value is stored as applicationProtocols and reaches the engine through
    /// SetApplicationProtocols in BeginHandshake. The engine's server name comes from dce.Kw()
    /// instead.
    /// </summary>
    public void SetServerName(string value) {
      applicationProtocols = value;
    }

    public int GetKeyPhase() {
      return keyPhase;
    }

    public bool IsKeyUpdating() {
      return keyUpdating;
    }

    public long GetKeyUpdatePacketNumber() {
      return keyUpdatePacketNumber;
    }

    public PacketProtectionKeys GetPreviousKeys() {
      return previousKeys;
    }

    public long GetKeyUpdateDeadline() {
      return keyUpdateDeadline;
    }

    /// <summary>
    /// Requires BeginHandshake to have created the engine.
    /// </summary>
    public System.Collections.Hashtable GetExtensions() {
      return tls.GetConnectionInfo();
    }

    /// <summary>
    /// Decodes a fresh TransportParameters on every call from the bytes the engine returns, and
    /// returns null while the engine has none. The engine must exist.
    /// </summary>
    public TransportParameters GetPeerTransportParams() {
      byte[] encoded = tls.GetSessionTicket();
      if (encoded == null) {
        return null;
      }
      TransportParameters parameters = new TransportParameters();
      parameters.Decode(encoded);

      return parameters;
    }

    /// <summary>
    /// Levels 0, 1 and 2 pick the initial, handshake and application key sets, and the chosen keys
    /// must already exist. A server with local true and a client with local false both get the
    /// client-side set: clientInKeys, localHandshakeKeys or localAppKeys. The other two
    /// combinations get the server-side set.
    /// </summary>
    public void SetKeyPacketNumber(int level, bool local, long packetNumber) {
      PacketProtectionKeys keys = null;
      switch (level) {
        case 0:
          if (local) {
            keys = (dce.IsServer()) ? GetClientInKeys() : GetServerInKeys();
          }
          else {
            keys = (dce.IsServer()) ? GetServerInKeys() : GetClientInKeys();
          }
          break;
        case 1:
          if (local) {
            keys = (dce.IsServer()) ? GetLocalHandshakeKeys() : GetRemoteHandshakeKeys();
          }
          else {
            keys = (dce.IsServer()) ? GetRemoteHandshakeKeys() : GetLocalHandshakeKeys();
          }
          break;
        case 2:
          if (local) {
            keys = (dce.IsServer()) ? GetLocalAppKeys() : GetRemoteAppKeys();
          }
          else {
            keys = (dce.IsServer()) ? GetRemoteAppKeys() : GetLocalAppKeys();
          }
          break;
        default:
          break;
      }

      keys.packetNumber = packetNumber;
    }

    /// <summary>
    /// Needs both directions' handshake secrets, and HasAppKeys needs both traffic secrets. Both
    /// require the engine to exist.
    /// </summary>
    public bool HasHandshakeKeys() {
      return (tls.GetClientHandshakeSecret() != null && tls.GetServerHandshakeSecret() != null);
    }

    public bool HasAppKeys() {
      return (tls.GetClientTrafficSecret() != null && (tls.GetServerTrafficSecret() != null));
    }

    /// <summary>
    /// Guarded by ByteBuilder.bP on connectionId and lastConnectionId. Initial keys use the
    /// null-suite defaults of PacketProtectionKeys.Create with 32-byte client and server secrets.
    /// Handshake and application keys are cleared so DeriveHandshakeKeys and DeriveAppKeys build
    /// them again. Any exception is swallowed and leaves lastConnectionId unchanged, so a later
    /// call retries, while keys assigned before the failure remain.
    /// </summary>
    public void DeriveInitialKeys(byte[] connectionId) {
      if (!ByteBuilder.bP(connectionId, lastConnectionId)) {
        try {
          byte[] initialSecret = CipherState.o(3, initialSalt, connectionId);

          byte[] clientSecret = PacketProtectionKeys.HkdfExpandLabel(3, initialSecret, "client in", 32);

          byte[] serverSecret = PacketProtectionKeys.HkdfExpandLabel(3, initialSecret, "server in", 32);

          clientInKeys = PacketProtectionKeys.Create(clientSecret, null);

          serverInKeys = PacketProtectionKeys.Create(serverSecret, null);

          lastConnectionId = connectionId;

          localHandshakeKeys = null;
          remoteHandshakeKeys = null;

          localAppKeys = null;
          remoteAppKeys = null;
        }
        catch (System.Exception) {
        }
      }
    }

    /// <summary>
    /// Runs once per key set, because a non-null localHandshakeKeys skips it. Local keys come from
    /// the client secret and remote keys from the server secret, both with the engine's active
    /// cipher; DeriveAppKeys follows the same pattern with the traffic secrets.
    /// </summary>
    public void DeriveHandshakeKeys() {
      if ((localHandshakeKeys == null)) {
        localHandshakeKeys = PacketProtectionKeys.Create(tls.GetClientHandshakeSecret(), tls.GetActiveCipher());
        remoteHandshakeKeys = PacketProtectionKeys.Create(tls.GetServerHandshakeSecret(), tls.GetActiveCipher());
      }
    }

    public void DeriveAppKeys() {
      if ((localAppKeys == null)) {
        localAppKeys = PacketProtectionKeys.Create(tls.GetClientTrafficSecret(), tls.GetActiveCipher());
        remoteAppKeys = PacketProtectionKeys.Create(tls.GetServerTrafficSecret(), tls.GetActiveCipher());
      }
    }

    /// <summary>
    /// Every failure from the engine reaches the caller wrapped in EdiException.
    /// </summary>
    public void ProcessHandshakeData(byte[] data) {
      try {
        tls.ProcessHandshakeBytes(data);
      }
      catch (System.Exception ex) {
        throw new EdiException(ex);
      }
    }

    /// <summary>
    /// Output the engine writes during StartHandshake is buffered by OnHandshakeData because
    /// handshakeState is 1, then taken from handshakeBuffer as the return value; later output goes
    /// straight to dce. The suite list holds the three names PacketProtectionKeys.Create accepts,
    /// and the local transport parameters go in through SetSessionTicket. Any exception returns
    /// null and leaves handshakeState at 1.
    /// </summary>
    public byte[] BeginHandshake(TransportParameters parameters) {
      try {
        handshakeState = 1;
        tls = new TlsHandshake(clientMode, 0);
        tls.SetServerName(dce.Kw());
        tls.SetListener(this);
        tls.SetUsesChangeCipherSpec(true);
        tls.SetEnabledVersions(12288);
        tls.SetHostNameFilter("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256");
        tls.SetTls13Groups("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
        tls.SetApplicationProtocols(applicationProtocols);
        tls.SetSessionTicket(parameters.Encode());
        tls.StartHandshake(this);
        byte[] output = handshakeBuffer.g();
        handshakeBuffer.x();
        handshakeState = 2;
        return output;
      }
      catch (System.Exception) {
        return null;
      }
    }

    /// <summary>
    /// Lays out the original connection id's length as one byte, then the id and the packet. That
    /// sequence goes with retryKey and retryNonce to a newly created AES-128 suite, so no cipher
    /// state carries over between calls. Any exception yields EmptyBytes.hmj.
    /// </summary>
    public byte[] EncryptPayload(byte[] originalConnectionId, byte[] packet) {
      try {
        PacketBuffer3 pseudoPacket = new PacketBuffer3();
        pseudoPacket.WriteInt8(originalConnectionId.Length);
        pseudoPacket.WriteBytes(originalConnectionId);
        pseudoPacket.WriteBytes(packet);
        CipherState cipher = PacketProtectionKeys.CreateAes128Suite();

        if ((cipher.T() is INonceReuseGuard)) {
          ((INonceReuseGuard)(object) cipher.T()).Y(false);
        }

        cipher.h(retryKey, EmptyBytes.hmj);
        cipher.n(retryNonce, pseudoPacket.ToArray(), null);
        return cipher.n(EmptyBytes.hmj);
      }
      catch (System.Exception) {
        return EmptyBytes.hmj;
      }
    }

    /// <summary>
    /// Requires application keys to exist. Both directions move to the next generation, and the
    /// remote keys in use before the call stay in previousKeys.
    /// </summary>
    public void RotateKeys() {
      localAppKeys = PacketProtectionKeys.RotateKeys(localAppKeys);
      previousKeys = remoteAppKeys;
      remoteAppKeys = PacketProtectionKeys.RotateKeys(remoteAppKeys);
    }

    /// <summary>
    /// Calls must alternate with EndKeyUpdate, so a second start throws. The deadline is
    /// ArrayUtil.o() plus the value from the packet number space, and the update's packet number
    /// and phase are recorded.
    /// </summary>
    public void StartKeyUpdate(long packetNumber, int phase) {

      if (keyUpdating) {
        throw new EdiException("startKeyUpdating: IsKeyUpdating is true");
      }

      keyUpdating = true;
      keyUpdateDeadline = ArrayUtil.o() + dce.GetPacketNumberSpace().x(0);
      keyUpdatePacketNumber = packetNumber;
      keyPhase = phase;

      dce.LogVerbose("KeyUpdate Start: PktNum(" + packetNumber + "), KeyPhase(" + phase + ")");
    }

    /// <summary>
    /// Throws unless an update is in progress, then clears the deadline, packet number and
    /// previousKeys.
    /// </summary>
    public void EndKeyUpdate() {
      if (!keyUpdating) {
        throw new EdiException("endKeyUpdating: IsKeyUpdating is false");
      }

      keyUpdating = false;
      keyUpdateDeadline = 0;
      keyUpdatePacketNumber = -1;
      previousKeys = null;

      dce.LogVerbose("KeyUpdate End");
    }

    /// <summary>
    /// clientMode, applicationProtocols, acceptAnyCertificate and trustedCertificate are not
    /// touched, so they carry over into the next handshake.
    /// </summary>
    public void Reset() {
      bufferA = EmptyBytes.hmj;
      bufferB = EmptyBytes.hmj;
      transportParams = null;
      tls = null;

      handshakeBuffer.x();
      secondaryBuffer.x();

      handshakeState = 0;
      initialKeys = null;
      clientInKeys = null;
      serverInKeys = null;
      localHandshakeKeys = null;
      remoteHandshakeKeys = null;
      localAppKeys = null;
      remoteAppKeys = null;

      initialSalt = InitialSaltBytes;
      retryKey = HandshakeSaltBytes;
      retryNonce = RetrySaltBytes;
      lastConnectionId = EmptyBytes.hmj;
      keyUpdating = false;
      keyPhase = 0;
      keyUpdateDeadline = 0;
      previousKeys = null;
      keyUpdatePacketNumber = -1;
      peerCertificate = null;
    }

    public int PeekAvailable(byte[] buffer, int offset, int count) {
      return 0;
    }

    /// <summary>
    /// While handshakeState is 2, output is sent at once through dce.SendHandshakeData; before that
    /// it is collected for BeginHandshake. level and flags are not used.
    /// </summary>
    public void OnHandshakeData(byte[] data, int offset, int count, int level, int flags) {

      if (handshakeState == 2) {
        dce.SendHandshakeData(data);
      }
      else
        handshakeBuffer.C(data);
    }

    public void OnSessionTicket(byte[] ticket) {
    }

    public void OnError(EdiException error) {
    }

    public void OnHandshakeComplete() {

      dce.ConfirmHandshake();
    }

    public void OnEarlyData(bool accepted) {
    }

    public void OnHandshakeDone() {
    }

    public void OnProtocolSelected(string protocol) {

      dce.OnMessage(protocol);
    }

    /// <summary>
    /// accept[0] is both input and output, and acceptAnyCertificate forces it true. Otherwise, with
    /// a trusted certificate whose bytes are non-empty and accept[0] still false, it becomes true
    /// when StringUtil2.z matches TlsHelper.AnyLabel. Failing that, it takes the result of
    /// StringUtil2.C on the trusted and presented bytes. The certificate is then kept in
    /// peerCertificate, and the array goes on to dce.OnVerifyCertificate with this decision already
    /// in it.
    /// </summary>
    public void ValidateCertificate(byte[] certBytes, string subject, string issuer, string status, bool[] accept) {

      CertificateHandle certificate = new CertificateHandle(certBytes);

      if (acceptAnyCertificate) {
        accept[0] = true;
      }
      else if (trustedCertificate != null) {
        byte[] trustedBytes = trustedCertificate.GetCertificateBytes();
        if (!accept[0] && trustedBytes.Length != 0) {
          if (StringUtil2.z(trustedBytes, TlsHelper.AnyLabel)) {
            accept[0] = true;
          }
          else
            accept[0] = StringUtil2.C(trustedBytes, certificate.GetCertificateBytes());
        }
      }
      peerCertificate = certificate;

      dce.OnVerifyCertificate(certBytes, subject, issuer, status, accept);

    }

    public void ForwardCertificateRequest(string requestName, byte[] requestData, string text1, string text2, string text3, bool[] result) {

      dce.OnAuthenticate(requestName, requestData, text1, text2, text3, result);
    }

    public void OnTransportParam(string name, string value) {

      dce.OnPeerNameResolved(name, value);
    }

    public void OnCertificateChain(string chainId, string subject, string issuer, int[] flags, string[] names, string[] values, string[] extras) {

      dce.OnPolicyRecorded(chainId, subject, issuer, flags, names, values, extras);
    }
  }
}
