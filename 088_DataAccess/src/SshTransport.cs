namespace DataAccess {
    /// <summary>
    /// Every lock in this class is taken on syncRoot, inherited from ChannelBase, so the flags
    /// sendInProgress, waitingForPacket, rekeyInProgress and kexState are read and written under
    /// that one monitor. Because Monitor is re-entrant, a method that already holds syncRoot can
    /// call SendPacket, WaitForPacket or StartKeyExchange, which lock it again.
    /// </summary>
    internal abstract class SshTransport : ChannelBase {
        /// <summary>
        /// Version line sent by ExchangeVersions. SetLocalVersion accepts a new value only if
        /// MatchesAnyPattern finds it in versionPattern, which is the same pattern list that
        /// ExchangeVersions applies to the remote line.
        /// </summary>
        protected internal string localVersion;
        protected internal int nextChannelId;
        /// <summary>
        /// Key exchange progress. SendKexInit and OnDisconnected set 0. DispatchPacket sets 1 after
        /// it reads the peer's KEXINIT, and sets 4 on NEWKEYS, which it accepts only at 3.
        /// IsKeyExchangeComplete treats 4 as finished, and channel data, EXT_INFO and the rekey
        /// byte count all wait for that value.
        /// </summary>
        protected internal int kexState;
        /// <summary>
        /// When true, the NEWKEYS branch of DispatchPacket calls OnLocalKeysReady right after
        /// OnNewKeysReceived. The "SendLocalKeysAfterRemoteKeys" option in GetOrSetOption reads and
        /// writes it.
        /// </summary>
        protected internal bool sendLocalKeys;
        /// <summary>
        /// Set by ReadAlgorithmList when the peer's KEXINIT carries the true flag after its two
        /// skipped strings and either the negotiated kex name or the negotiated host key name fails
        /// the StringUtil2.Gd test against the peer's first listed entry. It is cleared at the
        /// start of every KEXINIT read.
        /// </summary>
        protected internal bool hostKeyMismatch;
        /// <summary>
        /// Bytes of packet length counted in both directions while kexState is 4:
        /// SendPacketInternal adds packetLength, without the MAC, and OnDataReceived adds
        /// inPacketLength. NEWKEYS resets it to 0, and only the receive path compares it with
        /// rekeyThreshold.
        /// </summary>
        private long bytesSinceRekey;
        /// <summary>
        /// Enables the LogDebugMessage hex dumps and state listings in OnDataReceived. It is
        /// toggled through the "LogDebug" option.
        /// </summary>
        private bool logDebug;
        /// <summary>
        /// Signing certificate for this side. SetHostKey accepts only certificates that hold a
        /// private key or null, and SelectHostKey may replace it with an entry from additionalKeys
        /// that matches the negotiated host key algorithm.
        /// </summary>
        private CertificateHandle hostKey;
        /// <summary>
        /// Diffie-Hellman working values. GenerateDhGroup sets dhPrime and dhGenerator, and
        /// BeginDhExchange stores dhPrivate. Code in this class reads localExchangeValue,
        /// remoteExchangeValue and sharedSecret but does not compute them. ComputeExchangeHash,
        /// DeriveKey and DeriveKeyFips use them, and ResetCryptoState clears them before a new
        /// connection.
        /// </summary>
        protected internal BigNumber dhPrime;
        protected internal BigNumber dhGenerator;
        protected internal BigNumber dhPrivate;
        protected internal BigNumber sharedSecret;
        protected internal BigNumber localExchangeValue;
        protected internal BigNumber remoteExchangeValue;
        protected internal BigNumber dhSecondValue;
        /// <summary>
        /// When true, the group-exchange part of both exchange-hash builders writes only
        /// dhPreferredGroupBits and leaves out the minimum and maximum sizes. Both sides must hash
        /// the same fields or the resulting exchange hash will not match.
        /// </summary>
        protected internal bool skipGroupSizes;
        /// <summary>
        /// Hash used for the exchange hash and for DeriveKey and DeriveKeyFips. GenerateDhGroup
        /// chooses SHA1, SHA256 or SHA512 from the algorithm name, and GetHashName turns it back
        /// into a name for the KDF path.
        /// </summary>
        protected internal System.Security.Cryptography.HashAlgorithm kexHashAlgorithm;
        /// <summary>
        /// Hash of the most recent key exchange. GetExchangeHash computes it lazily if it is still
        /// null.
        /// </summary>
        protected internal byte[] exchangeHash;
        /// <summary>
        /// Taken from the first exchange hash only. Later exchanges leave it untouched because both
        /// hash builders assign it only while it is null. ResetCryptoState nulls it so that a new
        /// connection starts a new session id.
        /// </summary>
        protected internal byte[] sessionId;
        /// <summary>
        /// The two KEXINIT payloads are written as length-prefixed blocks into the exchange hash,
        /// client first and then server. kexExtraData follows them and is set through
        /// SetKexExtraData.
        /// </summary>
        protected internal byte[] clientKexPayload;
        protected internal byte[] serverKexPayload;
        protected internal byte[] kexExtraData;
        /// <summary>
        /// True while one thread owns the outgoing path in SendPacketInternal. Other senders,
        /// CloseGracefully and the rekey trigger in OnDataReceived all wait for it or skip their
        /// work while it is set, so two packets are never interleaved on the wire.
        /// </summary>
        private bool sendInProgress;
        /// <summary>
        /// True while ReadUntilMatch is waiting for a reply. CloseGracefully waits for it to clear
        /// before it closes, so a pending request/response pair can finish.
        /// </summary>
        private bool waitingForPacket;
        /// <summary>
        /// Set by the first caller of CloseGracefully so that a nested call inside the close skips
        /// the wait for senders and readers.
        /// </summary>
        protected internal bool disconnectInProgress;
        /// <summary>
        /// Negotiated client-direction algorithms and their derived key material. DeriveKeys fills
        /// the IV, key and MAC key using letters A, C and E, and leaves the MAC key unchanged when
        /// the cipher is one of the AEAD names.
        /// </summary>
        protected internal string clientEncryptionAlgorithm;
        protected internal byte[] clientEncryptionKey;
        protected internal byte[] clientIv;
        protected internal string clientMacAlgorithm;
        protected internal byte[] clientMacKey;
        /// <summary>
        /// Counter or nonce blocks for each direction. CreateCipher sets them to a copy of the IV
        /// for CTR and GCM, or to the current sequence number for chacha20-poly1305, and leaves
        /// them null for CBC. TransformWithCounter and PacketCipher.TransformPacket then move them
        /// forward.
        /// </summary>
        protected internal byte[] inboundCounter;
        protected internal byte[] outboundCounter;
        public string clientCompressionAlgorithm;
        /// <summary>
        /// Server-direction counterparts of the client fields, filled by DeriveKeys with letters B,
        /// D and F.
        /// </summary>
        protected internal string serverEncryptionAlgorithm;
        protected internal byte[] serverEncryptionKey;
        protected internal byte[] serverIv;
        protected internal string serverMacAlgorithm;
        protected internal byte[] serverMacKey;
        protected internal SshKeyBlob ecdsaPublicKey;
        public string serverCompressionAlgorithm;
        /// <summary>
        /// Outgoing cipher transform. When it is a PacketCipher, SendPacketInternal switches to the
        /// AEAD framing with a 16-byte tag. encryptBlockSize comes from CryptoFactory.g and drives
        /// the padding, and ResetCryptoState sets it to 8 for the period before any cipher exists.
        /// </summary>
        private System.Security.Cryptography.ICryptoTransform encryptor;
        private int encryptBlockSize;
        private System.Security.Cryptography.ICryptoTransform decryptor;
        private int decryptBlockSize;
        /// <summary>
        /// Receive state for the packet being read. 0 starts a new packet; 1 reads a header block
        /// to be decrypted, 4 bytes for AEAD, otherwise decryptBlockSize; 4 reads the clear 4-byte
        /// length of an encrypt-then-MAC packet; 2 reads the body; 3 marks the body as complete
        /// while the MAC is collected.
        /// </summary>
        private int readState;
        /// <summary>
        /// Full packet length including its own 4-byte length field, computed as the decoded length
        /// plus 4, or taken from GetBufferLength for AEAD ciphers.
        /// </summary>
        private int inPacketLength;
        /// <summary>
        /// inReadCount counts bytes placed in inBuffer for the current packet, and inDecryptedCount
        /// counts how many of those are already plaintext. The gap between them is a tail shorter
        /// than one cipher block that waits for more data.
        /// </summary>
        private int inReadCount;
        private int inDecryptedCount;
        /// <summary>
        /// At most one of outMac and outUmac is set after SetupOutboundKeys, and both are null for
        /// "none". outMacLength is the number of tag bytes appended after the packet.
        /// </summary>
        private System.Security.Cryptography.KeyedHashAlgorithm outMac;
        private CryptoService outUmac;
        private System.Security.Cryptography.KeyedHashAlgorithm inMac;
        private CryptoService inUmac;
        private bool outEncryptThenMac;
        private bool inEncryptThenMac;
        private int outMacLength;
        private int inMacLength;
        /// <summary>
        /// Number of received MAC bytes already placed in inMacBuffer. A MAC split across several
        /// reads is completed when this reaches inMacLength.
        /// </summary>
        private int inMacIndex;
        /// <summary>
        /// Per-direction packet counters. They are fed into every HMAC and UMAC and into the
        /// chacha20 nonce. SendPacketInternal and OnDataReceived increment them once per packet,
        /// and Setup*Keys resets them to 0 at a key change only when strict key exchange was
        /// negotiated.
        /// </summary>
        private int outSequence;
        private int inSequence;
        /// <summary>
        /// zlib streams for each direction. The header flags make sure the two header bytes are
        /// written once, or checked once, per stream. Setup*Keys and EnableCompression start new
        /// streams.
        /// </summary>
        private DefaultDeflater compressor;
        private bool compressorHeaderWritten;
        private Inflater decompressor;
        private bool decompressorHeaderRead;
        /// <summary>
        /// When true, VerifySignature takes the whole blob as the signature and does not look for
        /// an algorithm-name prefix.
        /// </summary>
        private bool expectRawSignature;
        /// <summary>
        /// Passed to AlgorithmSizes.GetMacSize, so it changes the derived MAC key lengths for both
        /// directions.
        /// </summary>
        private bool useBugCompatibleHmac;
        /// <summary>
        /// Set by OnDataReceived when rekeyThreshold is crossed. While it is set,
        /// SendPacketInternal holds back ordinary senders and DispatchPacket declines everything
        /// except a KEXINIT, which clears the flag.
        /// </summary>
        protected internal bool rekeyInProgress;
        protected internal bool channelOpenAllowed;
        /// <summary>
        /// When true, a channel message naming an unknown channel id makes GetChannelFromMessage
        /// return null instead of throwing 1023, and each caller then skips the message.
        /// </summary>
        private bool ignoreInvalidPackets;
        /// <summary>
        /// Keep-alive settings and state. The interval is in seconds and is multiplied by 1000 when
        /// added to ArrayUtil.o(). keepAliveMissed counts requests sent since the last inbound
        /// packet, and keepAliveSending guards against re-entry.
        /// </summary>
        private int keepAliveInterval;
        protected internal long nextKeepAliveTime;
        protected internal int keepAliveMissed;
        private bool keepAliveSending;
        /// <summary>
        /// Idle timeout applied to channels the peer opens, through SetPendingWindow in
        /// DispatchPacket. A value of 0 leaves those channels without a deadline.
        /// </summary>
        private int defaultChannelIdleTimeout;
        /// <summary>
        /// Byte length of a Diffie-Hellman secret that was not kept in sharedSecret. The KDF paths
        /// of ComputeExchangeHash and DeriveKeyFips write it in place of the secret.
        /// </summary>
        private int sharedSecretLength;
        private bool logSftpFileData;
        private bool suppressReplies;
        /// <summary>
        /// True when the peer's kex list contains "ext-info-c". ReadAlgorithmList tests for that
        /// name whatever the value of base.f().
        /// </summary>
        protected internal bool remoteExtInfo;
        /// <summary>
        /// True when the peer's kex list carries the strict-kex marker of the opposite role. It
        /// changes sequence-number resets in Setup*Keys and makes IGNORE and DEBUG messages fatal
        /// before the exchange is complete.
        /// </summary>
        protected internal bool remoteStrictKex;
        /// <summary>
        /// Role-specific hooks implemented by subclasses. The Send* and Receive* members carry the
        /// actual key exchange messages, while the On* members receive channel and key events that
        /// DispatchPacket raises.
        /// </summary>
        public abstract void SendDhInit(BigNumber value);
        public abstract void SendDhReply(BigNumber value);
        public abstract void SendKexPayload(byte[] payload);
        public abstract void ReceiveKexReply(byte[] payload);
        public abstract void SendVersionString(string version);
        public abstract void ReceiveVersionString(string version);
        public abstract string ReadLine();
        public abstract void SendRawBytes(byte[] data);
        public abstract void ReceiveKexInitPayload(byte[] payload);
        public abstract void GenerateKexKeys();
        protected internal abstract void OnLocalKeysReady();
        protected internal abstract void OnNewKeysReceived();
        /// <summary>
        /// Must return one of the shared names or null. SelectAlgorithm turns null into error 1003
        /// and includes the peer's list in the message.
        /// </summary>
        protected internal abstract string NegotiateAlgorithm(string[] localAlgorithms, string[] remoteAlgorithms);
        protected internal abstract void OnChannelClosed(SshChannel channel);
        protected internal abstract void OnChannelData(SshChannel channel, PacketBuffer3 packet);
        /// <summary>
        /// The handler reports its decision through accepted[0]. HandleChannelOpen sends
        /// OPEN_FAILURE when it leaves the element false.
        /// </summary>
        protected internal abstract void OnChannelOpenRequest(string channelId, string channelType, byte[] extraData, bool[] accepted);
        protected internal abstract void OnChannelOpened(SshChannel channel);
        /// <summary>
        /// Same one-element out parameter as OnChannelOpenRequest. If accepted[0] ends up true,
        /// DispatchPacket sends CHANNEL_SUCCESS when a reply is wanted and then calls
        /// OnChannelRequestReply.
        /// </summary>
        protected internal abstract void OnChannelRequest(SshChannel channel, string requestType, PacketBuffer3 packet, bool[] accepted);
        protected internal abstract void OnChannelRequestReply(SshChannel channel, string requestType, PacketBuffer3 packet);
        protected internal abstract void LogMessage(string message);
        /// <summary>
        /// Returns true as soon as WildcardMatcher2.S returns true for value and one entry of the
        /// list that StringUtil2.M yields from patterns. It returns false for a list with no
        /// entries.
        /// </summary>
        public static bool MatchesAnyPattern(string value, string patterns) {
            string[] patternList = StringUtil2.M(patterns, ",", true);
            for (int i = 0; i < patternList.Length; i++) {
                if (WildcardMatcher2.S(value, patternList[i])) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Received payloads that DispatchPacket declined, kept in arrival order. WaitForPacket,
        /// ReadUntilMatch and ProcessQueuedPackets take from the head, and ResetCryptoState empties
        /// it.
        /// </summary>
        private ObjectList3 packetQueue = new ObjectList3();
        /// <summary>
        /// When false, ExchangeVersions reports a remote version line that fails versionPattern
        /// through sF and carries on instead of throwing 1002.
        /// </summary>
        protected internal bool failOnBadVersion = true;
        protected internal string kexAlgorithm = "";
        protected internal string serverHostKeyAlgorithm = "";
        /// <summary>
        /// Open channels keyed by the decimal string of their local id, for example "0" or "17".
        /// CreateChannel and HandleChannelOpen add entries, and the CHANNEL_CLOSE and OPEN_FAILURE
        /// paths remove them.
        /// </summary>
        protected internal System.Collections.Hashtable channels = new System.Collections.Hashtable();
        /// <summary>
        /// Defaults: a 1048576-byte (1 MiB) receive window, 32768-byte data chunks, and a rekey
        /// after 1073741824 bytes (1 GiB). maxWindowSize and maxPacketSize also set the largest
        /// inbound packet that CheckInboundPacketLength accepts.
        /// </summary>
        private int maxWindowSize = 1048576;
        private int maxPacketSize = 32768;
        private long rekeyThreshold = 1073741824L;
        private bool puttyCompatible = true;
        private bool openSshCompatible = true;
        /// <summary>
        /// Local preference lists, each passed through the matching AlgorithmNames filter when set.
        /// The getters for all of them except compression filter the list again when read, so
        /// GetOrSetOption and SendKexInit see the filtered form.
        /// </summary>
        private string[] kexAlgorithms = AlgorithmNames.AllKeyExchangeAlgorithms;
        private string[] publicKeyAlgorithms = AlgorithmNames.HostKeyAlgorithmOrder;
        private string[] encryptionAlgorithms = AlgorithmNames.CipherAlgorithmOrder;
        private string[] macAlgorithms = AlgorithmNames.MacAlgorithmOrder;
        private string[] compressionAlgorithms = AlgorithmNames.CompressionAlgorithmOrder;
        /// <summary>
        /// Group-exchange sizes in bits. dhPreferredGroupBits chooses the prime in GenerateDhGroup,
        /// and all three are written into the exchange hash unless skipGroupSizes is set. Under
        /// EmptyBytes.hmp, ResetCryptoState lowers dhMaxGroupBits to 4096.
        /// </summary>
        protected internal int dhPreferredGroupBits = 2048;
        protected internal int dhMinGroupBits = 1024;
        protected internal int dhMaxGroupBits = 8192;
        /// <summary>
        /// Identification lines hashed into the exchange hash after StripVersionPrefix removes any
        /// text before "SSH-". ResetCryptoState resets both to "".
        /// </summary>
        protected internal string localIdentification = "";
        protected internal string remoteIdentification = "";
        /// <summary>
        /// Token blocks written into the exchange hash for ECDH and curve exchanges, between the
        /// KEXINIT data and the shared secret.
        /// </summary>
        protected internal byte[] gssServerToken = EmptyBytes.hmj;
        protected internal byte[] gssClientToken = EmptyBytes.hmj;
        /// <summary>
        /// Receive assembly buffer, 65536 bytes to start with. The non-ETM path replaces it with a
        /// larger array when a packet is longer, and the ETM path replaces it with an array of
        /// exactly inPacketLength.
        /// </summary>
        private byte[] inBuffer = new byte[65536];
        private byte[] inMacBuffer = EmptyBytes.hmj;
        private byte[] compressBuffer = EmptyBytes.hmj;
        private byte[] decompressBuffer = EmptyBytes.hmj;
        /// <summary>
        /// Read by CloseChannel: when true it calls SendClose on the channel before SendEof, and
        /// when false it calls only SendEof.
        /// </summary>
        private bool sendEofBeforeClose = true;
        private int keepAliveCountMax = 5;
        /// <summary>
        /// Upper bound of channel ids. CreateChannel and HandleChannelOpen search for a free id
        /// modulo this value, so with 1024 the ids run from 0 to 1023.
        /// </summary>
        private int maxChannelCount = 1024;
        /// <summary>
        /// When false, DescribePacket leaves out the byte dump for CHANNEL_DATA packets while still
        /// logging their type line.
        /// </summary>
        private bool logChannelData = true;
        /// <summary>
        /// Verbosity. Level 1 passes LogInfo messages, level 2 adds packet type lines and algorithm
        /// lists, and level 3 also dumps packet bytes. The logging options in GetOrSetOption raise
        /// it to 3 or lower it to 1 or 2.
        /// </summary>
        private int logLevel = 1;
        /// <summary>
        /// Strict key exchange mode. 0 neither advertises nor checks the marker, and 1 advertises
        /// it and records whether the peer does. 2 also rejects chacha20-poly1305 and the listed
        /// ETM MACs when the peer lacks it, and 3 rejects any peer without it.
        /// </summary>
        private int strictKexMode = 1;
        /// <summary>
        /// Encrypted bytes of a packet that SendEncryptedPacket could not finish writing.
        /// FlushPendingSend writes them before the next packet so the byte stream stays in order.
        /// </summary>
        private ByteBuilder pendingSendBuffer = new ByteBuilder();
        private ByteBuilder pendingReceiveBuffer = new ByteBuilder();
        /// <summary>
        /// Comma-separated list that both SetLocalVersion and ExchangeVersions test through
        /// MatchesAnyPattern. It is changed through the "SSHVersionPattern" option and is kept by
        /// ResetFields.
        /// </summary>
        private string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
        /// <summary>
        /// Value of the peer's "server-sig-algs" extension, taken from EXT_INFO in DispatchPacket,
        /// or "" until such a message arrives.
        /// </summary>
        protected internal string remoteSignatureAlgorithms = "";
        protected internal string[] signatureAlgorithmList = AlgorithmNames.SignatureAlgorithmOrder;
        /// <summary>
        /// SendKexInit appends ",ext-info-c" to the advertised kex list only when this is true and
        /// base.f() returns true.
        /// </summary>
        protected internal bool extInfoEnabled = true;
        protected internal bool reexchangeAllowed = true;
        /// <summary>
        /// Extra host key candidates. SelectHostKey checks them in list order after hostKey.
        /// ClearAdditionalKeys empties the list, and ResetFields keeps it.
        /// </summary>
        private ObjectList3 additionalKeys = new ObjectList3();
        /// <summary>
        /// ResetFields runs before OnInitialize, so an override of OnInitialize sees default
        /// settings. Because a virtual call from a constructor runs before the subclass constructor
        /// body, subclass fields are still unassigned at that point.
        /// </summary>
        public SshTransport(object owner, System.Net.Sockets.Socket socket, object context) : base(owner, socket, context) {
            this.ResetFields();
            OnInitialize();
        }
        /// <summary>
        /// Restores connection state and most settings to their defaults, the same values the field
        /// initialisers give. strictKexMode, versionPattern, logChannelData, logSftpFileData,
        /// suppressReplies, additionalKeys, remoteStrictKex and remoteExtInfo keep their current
        /// values.
        /// </summary>
        private void ResetFields() {
            packetQueue = new ObjectList3();
            failOnBadVersion = true;
            localVersion = null;
            kexAlgorithm = "";
            serverHostKeyAlgorithm = "";
            channels = new System.Collections.Hashtable();
            nextChannelId = 0;
            maxWindowSize = 1048576;
            maxPacketSize = 32768;
            kexState = 0;
            sendLocalKeys = false;
            hostKeyMismatch = false;
            rekeyThreshold = 1073741824L;
            bytesSinceRekey = 0L;
            logDebug = false;
            puttyCompatible = true;
            openSshCompatible = true;
            kexAlgorithms = AlgorithmNames.AllKeyExchangeAlgorithms;
            publicKeyAlgorithms = AlgorithmNames.HostKeyAlgorithmOrder;
            encryptionAlgorithms = AlgorithmNames.CipherAlgorithmOrder;
            macAlgorithms = AlgorithmNames.MacAlgorithmOrder;
            this.compressionAlgorithms = AlgorithmNames.CompressionAlgorithmOrder;
            signatureAlgorithmList = AlgorithmNames.SignatureAlgorithmOrder;
            hostKey = null;
            dhPrime = null;
            dhGenerator = null;
            dhPrivate = null;
            sharedSecret = null;
            localExchangeValue = null;
            remoteExchangeValue = null;
            this.dhSecondValue = null;
            dhPreferredGroupBits = 2048;
            dhMinGroupBits = 1024;
            this.dhMaxGroupBits = 8192;
            skipGroupSizes = false;
            kexHashAlgorithm = null;
            this.exchangeHash = null;
            sessionId = null;
            localIdentification = "";
            remoteIdentification = "";
            clientKexPayload = null;
            serverKexPayload = null;
            kexExtraData = null;
            this.sendInProgress = false;
            this.waitingForPacket = false;
            disconnectInProgress = false;
            clientEncryptionAlgorithm = null;
            clientEncryptionKey = null;
            clientIv = null;
            clientMacAlgorithm = null;
            clientMacKey = null;
            inboundCounter = null;
            outboundCounter = null;
            clientCompressionAlgorithm = null;
            serverEncryptionAlgorithm = null;
            serverEncryptionKey = null;
            serverIv = null;
            gssServerToken = EmptyBytes.hmj;
            gssClientToken = EmptyBytes.hmj;
            serverMacAlgorithm = null;
            serverMacKey = null;
            serverCompressionAlgorithm = null;
            encryptor = null;
            encryptBlockSize = 0;
            decryptor = null;
            decryptBlockSize = 0;
            inBuffer = new byte[65536];
            readState = 0;
            inPacketLength = 0;
            inReadCount = 0;
            inDecryptedCount = 0;
            outMac = null;
            inMac = null;
            outEncryptThenMac = false;
            inEncryptThenMac = false;
            outMacLength = 0;
            inMacLength = 0;
            inMacBuffer = EmptyBytes.hmj;
            inMacIndex = 0;
            outSequence = 0;
            inSequence = 0;
            compressor = null;
            compressBuffer = EmptyBytes.hmj;
            compressorHeaderWritten = false;
            decompressor = null;
            decompressBuffer = EmptyBytes.hmj;
            decompressorHeaderRead = false;
            expectRawSignature = false;
            useBugCompatibleHmac = false;
            rekeyInProgress = false;
            sendEofBeforeClose = true;
            ignoreInvalidPackets = false;
            // Resets settings held by ChannelBase through its own setters before the keep-alive
            // and channel fields below are restored.
            this.M(false);
            this.Wt(65536);
            eF(false);
            this.WE(true);
            rc(60);
            nextKeepAliveTime = 0L;
            keepAliveInterval = 0;
            keepAliveCountMax = 5;
            keepAliveMissed = 0;
            keepAliveSending = false;
            maxChannelCount = 1024;
            this.defaultChannelIdleTimeout = 0;
            logLevel = 1;
            channelOpenAllowed = false;
        }
        /// <summary>
        /// Seconds between keep-alive requests. 0 turns them off, because CheckChannelTimeouts
        /// calls SendKeepAliveIfDue only when this is above 0.
        /// </summary>
        public int GetKeepAliveInterval() {
            return keepAliveInterval;
        }
        /// <summary>
        /// Number of consecutive unanswered keep-alives tolerated. 0 turns the limit off in
        /// SendKeepAliveIfDue.
        /// </summary>
        public int GetKeepAliveCountMax() {
            return keepAliveCountMax;
        }
        public string GetRemoteBanner() {
            return cm();
        }
        public int GetReadTimeout() {
            return this.VX();
        }
        public override int GetLogLevel() {
            return logLevel;
        }
        public bool GetLogSftpFileData() {
            return logSftpFileData;
        }
        /// <summary>
        /// Unlike the other *List getters, the compression list is joined as stored, without
        /// passing through a filter a second time.
        /// </summary>
        public string GetCompressionList() {
            return StringUtil2.Gk(",", this.GetCompressionAlgorithms());
        }
        public string GetEncryptionAlgorithmList() {
            return StringUtil2.Gk(",", GetEncryptionAlgorithms());
        }
        public string GetKexAlgorithmList() {
            return StringUtil2.Gk(",", this.GetKexAlgorithms());
        }
        public string GetMacAlgorithmList() {
            return StringUtil2.Gk(",", this.GetMacAlgorithms());
        }
        public string GetPublicKeyAlgorithmList() {
            return StringUtil2.Gk(",", GetPublicKeyAlgorithms());
        }
        public string GetSignatureAlgorithmList() {
            return StringUtil2.Gk(",", this.GetSignatureAlgorithms());
        }
        public string[] GetCompressionAlgorithms() {
            return this.compressionAlgorithms;
        }
        /// <summary>
        /// The filter is applied again on every read, so a name filtered out after it was stored is
        /// also dropped from negotiation and from the KEXINIT lists.
        /// </summary>
        public string[] GetEncryptionAlgorithms() {
            return AlgorithmNames.FilterCipherAlgorithms(encryptionAlgorithms);
        }
        public string[] GetKexAlgorithms() {
            return AlgorithmNames.FilterKeyExchangeAlgorithms(kexAlgorithms);
        }
        public string[] GetMacAlgorithms() {
            return AlgorithmNames.FilterMacAlgorithms(macAlgorithms);
        }
        public string[] GetPublicKeyAlgorithms() {
            return AlgorithmNames.FilterHostKeyAlgorithms(publicKeyAlgorithms);
        }
        public string[] GetSignatureAlgorithms() {
            return AlgorithmNames.FilterSignatureAlgorithms(signatureAlgorithmList);
        }
        public CertificateHandle GetHostKey() {
            return hostKey;
        }
        public string GetLocalVersion() {
            return localVersion;
        }
        public System.Collections.Hashtable GetChannels() {
            return channels;
        }
        public int GetMaxPacketSize() {
            return maxPacketSize;
        }
        public int GetMaxWindowSize() {
            return maxWindowSize;
        }
        public bool GetOpenSshCompatible() {
            return openSshCompatible;
        }
        /// <summary>
        /// True while a packet is being built or written in SendPacketInternal.
        /// </summary>
        public bool IsSendInProgress() {
            return this.sendInProgress;
        }
        public int GetMaxChannelCount() {
            return maxChannelCount;
        }
        public int GetChannelIdleTimeout() {
            return this.defaultChannelIdleTimeout;
        }
        public bool GetSuppressReplies() {
            return suppressReplies;
        }
        public bool IsRemoteStrictKex() {
            return remoteStrictKex;
        }
        /// <summary>
        /// The value is stored without a range check. It limits outgoing data chunks through
        /// ComputeReadLength and also raises or lowers the inbound packet length limit in
        /// CheckInboundPacketLength.
        /// </summary>
        public void SetMaxPacketSize(int size) {
            maxPacketSize = size;
        }
        public void SetKeepAliveInterval(int interval) {
            keepAliveInterval = interval;
        }
        public void SetKeepAliveCountMax(int count) {
            keepAliveCountMax = count;
        }
        public void SetBanner(string banner) {
            vX(banner);
        }
        public void SetChannelWindow(int size) {
            this.WW(size);
        }
        public override void SetLogLevel(int level) {
            logLevel = level;
        }
        public void SetLogChannelData(bool value) {
            logChannelData = value;
        }
        public void SetSuppressReplies(bool value) {
            suppressReplies = value;
        }
        public void SetStrictKexMode(int mode) {
            strictKexMode = mode;
        }
        /// <summary>
        /// The string setters hand StringUtil2.M's result for the comma-separated text to the array
        /// setters below, which filter it through AlgorithmNames.
        /// </summary>
        public void SetCompressionAlgorithms(string list) {
            SetCompressionList(StringUtil2.M(list, ",", true));
        }
        public void SetEncryptionAlgorithms(string list) {
            SetEncryptionList(StringUtil2.M(list, ",", true));
        }
        public void SetKexAlgorithms(string list) {
            SetKexList(StringUtil2.M(list, ",", true));
        }
        public void SetMacAlgorithms(string list) {
            SetMacList(StringUtil2.M(list, ",", true));
        }
        public void SetPublicKeyAlgorithms(string list) {
            SetPublicKeyList(StringUtil2.M(list, ",", true));
        }
        public void SetSignatureAlgorithms(string list) {
            SetSignatureList(StringUtil2.M(list, ",", true));
        }
        public void SetCompressionList(string[] list) {
            this.compressionAlgorithms = AlgorithmNames.FilterCompressionAlgorithms(list);
        }
        public void SetEncryptionList(string[] list) {
            encryptionAlgorithms = AlgorithmNames.FilterCipherAlgorithms(list);
        }
        public void SetKexList(string[] list) {
            kexAlgorithms = AlgorithmNames.FilterKeyExchangeAlgorithms(list);
        }
        public void SetMacList(string[] list) {
            macAlgorithms = AlgorithmNames.FilterMacAlgorithms(list);
        }
        public void SetPublicKeyList(string[] list) {
            publicKeyAlgorithms = AlgorithmNames.FilterHostKeyAlgorithms(list);
        }
        public void SetSignatureList(string[] list) {
            signatureAlgorithmList = AlgorithmNames.FilterSignatureAlgorithms(list);
        }
        public void SetReexchangeAllowed(bool value) {
            reexchangeAllowed = value;
        }
        /// <summary>
        /// A null certificate is accepted and clears the host key. A certificate without a private
        /// key is rejected with error 223 before hostKey changes.
        /// </summary>
        public void SetHostKey(CertificateHandle certificate) {
            if (certificate != null && !certificate.HasPrivateKey()) {
                throw new EdiException(223, "SSHCert must have a private key.");
            }
            hostKey = certificate;
        }
        /// <summary>
        /// Stores keys.Clone() rather than the caller's list object.
        /// </summary>
        public void SetAdditionalKeys(ObjectList3 keys) {
            additionalKeys = (ObjectList3)keys.Clone();
        }
        public void ClearAdditionalKeys() {
            additionalKeys.Clear();
        }
        /// <summary>
        /// The candidate string is tested against versionPattern before it is stored. A mismatch
        /// throws 1002 and leaves localVersion unchanged.
        /// </summary>
        public void SetLocalVersion(string version) {
            if (!MatchesAnyPattern(version, versionPattern)) {
                string message = "Unrecognized remote SSH version string format: " + version;
                throw new EdiException(1002, message);
            }
            localVersion = version;
        }
        public bool IsRekeyInProgress() {
            return rekeyInProgress;
        }
        /// <summary>
        /// ChannelBase resets first, and then every field listed in ResetFields returns to its
        /// default, including the channel table and packet queue.
        /// </summary>
        public override void ResetSession() {
            base.ResetSession();
            this.ResetFields();
        }
        /// <summary>
        /// After the base tick, channel idle timeouts and keep-alives are checked on the same
        /// timer.
        /// </summary>
        internal override void OnIdleTick(int elapsed) {
            base.OnIdleTick(elapsed);
            this.CheckChannelTimeouts();
        }
        /// <summary>
        /// Acts only once key exchange is complete and this.Wd() is true. The keep-alive step runs
        /// in its own lock section first, then the channel sweep. The sweep collects expired
        /// channels into a separate list before closing any, so the channels table is not used by
        /// close calls while it is being enumerated.
        /// </summary>
        protected internal void CheckChannelTimeouts() {
            if (IsKeyExchangeComplete() && this.Wd()) {
                object lockObject;
                bool lockTaken;
                if (this.GetKeepAliveInterval() > 0) {
                    lockObject = syncRoot;
                    lockTaken = false;
                    try {
                        System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                        this.SendKeepAliveIfDue();
                    } finally {
                        if (lockTaken) {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                }
                lockObject = syncRoot;
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                    System.Collections.IEnumerator keys = DictionaryUtil.h(channels);
                    ObjectList3 expired = new ObjectList3();
                    long now = ArrayUtil.o();
                    while (keys.MoveNext()) {
                        SshChannel channel = (SshChannel)DictionaryUtil.Y(channels, keys.Current);
                        // A channel expires when an idle timeout is set (GetPendingWindow() above
                        // 0), a deadline exists (GetReceiveWindow() above 0) and ArrayUtil.o() has
                        // passed it. The deadline is set to ArrayUtil.o() + GetPendingWindow() *
                        // bvh when data moves.
                        if (channel != null && channel.GetPendingWindow() > 0 && channel.GetReceiveWindow() > 0L && now > channel.GetReceiveWindow()) {
                            expired.Add(channel);
                        }
                    }
                    for (int i = 0; i < expired.Count; i++) {
                        // A failure while closing one channel is passed to sF and does not stop
                        // the remaining channels from being closed.
                        try {
                            this.CloseChannel((SshChannel)expired[i]);
                        } catch (EdiException ex) {
                            sF(ex);
                        }
                    }
                } finally {
                    if (lockTaken) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            }
        }
        public void SendKeepAlive(bool wantReply) {
            PacketBuffer3 packet = CreatePacket(80);
            packet.WriteString("keepalive@openssh.com");
            packet.WriteBool(wantReply);
            SendPacket(packet);
        }
        /// <summary>
        /// Sends at most one request per interval. With an interval of 30 the next one is due 30000
        /// ticks of ArrayUtil.o() later. keepAliveMissed is incremented before the limit test, so
        /// with keepAliveCountMax 5 the sixth due tick without inbound traffic reports error 1039
        /// and calls U(false, false) instead of sending.
        /// </summary>
        protected internal void SendKeepAliveIfDue() {
            if (!keepAliveSending && ArrayUtil.o() > nextKeepAliveTime) {
                nextKeepAliveTime = ArrayUtil.o() + this.GetKeepAliveInterval() * 1000;
                keepAliveSending = true;
                keepAliveMissed++;
                try {
                    if (GetKeepAliveCountMax() > 0 && keepAliveMissed > GetKeepAliveCountMax()) {
                        yv(1039, "SSH keep alive limit reached.");
                        this.U(false, false);
                    } else {
                        SendKeepAlive(true);
                    }
                    return;
                } catch (System.Exception ex) {
                    yv(EdiException.E(ex), EdiException.J(ex));
                    return;
                } finally {
                    keepAliveSending = false;
                }
            }
        }
        /// <summary>
        /// Each named option returns its current value as text when request.S() is true and
        /// otherwise stores a value taken from the request. Names not matched here go to
        /// base.GetOrSetOption, and a set returns "".
        /// </summary>
        protected internal override string GetOrSetOption(SettingRequest request) {
            if (request.a("X")) {
                if (request.S()) {
                    return GetDhPrivateValue();
                }
                // Setting "X" starts a Diffie-Hellman exchange at once, because SetDhPrivateValue
                // calls BeginDhExchange, which sends the init message.
                SetDhPrivateValue(request.T());
            } else if (request.a("SendLocalKeysAfterRemoteKeys")) {
                if (request.S()) {
                    return GetSendLocalKeys().ToString() ?? "";
                }
                SetSendLocalKeys(request.b());
            } else if (request.a("FailOnBadSSHVersion")) {
                if (request.S()) {
                    return failOnBadVersion.ToString() ?? "";
                }
                failOnBadVersion = request.b();
            } else if (request.a("SSHVersion")) {
                if (request.S()) {
                    return this.GetLocalVersion();
                }
                SetLocalVersion(request.T());
            } else if (request.a("KeyRenegotiationThreshold")) {
                if (request.S()) {
                    return string.Concat(this.GetRekeyThreshold());
                }
                SetRekeyThreshold(request.R());
            } else if (request.a("MaxWindowSize")) {
                if (request.S()) {
                    return string.Concat(maxWindowSize);
                }
                maxWindowSize = request.J();
            } else if (request.a("MaxPacketSize")) {
                if (request.S()) {
                    return string.Concat(maxPacketSize);
                }
                maxPacketSize = request.J();
            } else if (request.a("SSHKeyRenegotiate") && request.S()) {
                StartKeyExchange();
            } else if (request.a("SSHEncryptionAlgorithms")) {
                if (request.S()) {
                    return GetEncryptionAlgorithmList();
                }
                SetEncryptionAlgorithms(request.T());
            } else if (request.a("SSHMacAlgorithms")) {
                if (request.S()) {
                    return GetMacAlgorithmList();
                }
                SetMacAlgorithms(request.T());
            } else if (request.a("SSHCompressionAlgorithms")) {
                if (request.S()) {
                    return GetCompressionList();
                }
                SetCompressionAlgorithms(request.T());
            } else if (request.a("SSHKeyExchangeAlgorithms")) {
                if (request.S()) {
                    return this.GetKexAlgorithmList();
                }
                SetKexAlgorithms(request.T());
            } else if (request.a("SSHPublicKeyAlgorithms")) {
                if (request.S()) {
                    return GetPublicKeyAlgorithmList();
                }
                SetPublicKeyAlgorithms(request.T());
            } else if (request.a("PuttyCompatible")) {
                if (request.S()) {
                    return puttyCompatible.ToString() ?? "";
                }
                puttyCompatible = request.b();
            } else if (request.a("OpenSSHCompatible")) {
                if (request.S()) {
                    return openSshCompatible.ToString() ?? "";
                }
                openSshCompatible = request.b();
            } else if (request.a("LogSSHPackets")) {
                if (request.S()) {
                    return (logLevel > 1).ToString() ?? "";
                }
                if (request.b()) {
                    logLevel = 3;
                } else {
                    logLevel = logLevel < 1 ? logLevel : 1;
                }
            } else if (request.a("LogSSHPacketsBytes")) {
                if (request.S()) {
                    return (logLevel > 2).ToString() ?? "";
                }
                if (request.b()) {
                    logLevel = 3;
                } else {
                    logLevel = logLevel < 2 ? logLevel : 2;
                }
            } else if (request.a("LogSFTPPackets")) {
                if (request.S()) {
                    return (logLevel > 1).ToString() ?? "";
                }
                if (request.b()) {
                    logLevel = 3;
                } else {
                    logLevel = logLevel < 1 ? logLevel : 1;
                }
            } else if (request.a("LogSFTPFileData")) {
                if (request.S()) {
                    return logSftpFileData.ToString() ?? "";
                }
                logSftpFileData = request.b();
            } else if (request.a("LogDebug")) {
                if (request.S()) {
                    return logDebug.ToString() ?? "";
                }
                logDebug = request.b();
            } else if (request.a("ExpectRawSignature")) {
                if (request.S()) {
                    return expectRawSignature.ToString() ?? "";
                }
                expectRawSignature = request.b();
            } else if (request.a("UseBugCompatibleHMAC")) {
                if (request.S()) {
                    return useBugCompatibleHmac.ToString() ?? "";
                }
                useBugCompatibleHmac = request.b();
            } else {
                // "SSHHostIP" is read-only; a set request falls through to the branches below.
                if (request.a("SSHHostIP") && request.S()) {
                    return Vr();
                }
                if (request.a("SendEOFBeforeCloseChannel")) {
                    if (request.S()) {
                        return sendEofBeforeClose.ToString() ?? "";
                    }
                    sendEofBeforeClose = request.b();
                } else if (request.a("IgnoreInvalidPackets")) {
                    if (request.S()) {
                        return ignoreInvalidPackets.ToString() ?? "";
                    }
                    ignoreInvalidPackets = request.b();
                } else if (request.a("SSHKeepAliveInterval")) {
                    if (request.S()) {
                        return string.Concat(keepAliveInterval);
                    }
                    keepAliveInterval = request.J();
                } else if (request.a("SSHKeepAliveCountMax")) {
                    if (request.S()) {
                        return string.Concat(keepAliveCountMax);
                    }
                    keepAliveCountMax = request.J();
                } else if (request.a("MaxChannelCount")) {
                    if (request.S()) {
                        return string.Concat(maxChannelCount);
                    }
                    maxChannelCount = request.J();
                } else if (request.a("DefaultChannelIdleTimeout")) {
                    if (request.S()) {
                        return string.Concat(this.defaultChannelIdleTimeout);
                    }
                    this.defaultChannelIdleTimeout = request.J();
                } else if (request.a("LogLevel")) {
                    if (request.S()) {
                        return string.Concat(logLevel);
                    }
                    logLevel = request.J();
                } else if (request.a("AcceptData") && !StringUtil2.TQ(request.Y())) {
                    if (request.S()) {
                        return this.GetChannel(request.Y()).IsActive().ToString() ?? "";
                    }
                    this.GetChannel(request.Y()).SetActive(request.b());
                } else if (request.a("SSHVersionPattern")) {
                    if (request.S()) {
                        return versionPattern;
                    }
                    versionPattern = request.p();
                } else if (request.a("MaxChannelDataLength") && !StringUtil2.TQ(request.Y())) {
                    if (request.S()) {
                        return string.Concat(this.GetChannel(request.Y()).GetRequiredLength());
                    }
                    this.GetChannel(request.Y()).SetRequiredLength(request.J());
                } else if (request.a("ChannelDataEOL") && !StringUtil2.TQ(request.Y())) {
                    if (request.S()) {
                        return this.GetChannel(request.Y()).GetDelimiter();
                    }
                    this.GetChannel(request.Y()).SetDelimiter(request.T());
                } else {
                    if (request.a("ChannelDataEOLFound") && !StringUtil2.TQ(request.Y()) && request.S()) {
                        return this.GetChannel(request.Y()).WasDelimiterMatched().ToString() ?? "";
                    }
                    // Stores the mode that SendKexInit and ReadAlgorithmList read on the next key
                    // exchange. A change does not affect an exchange that is already finished.
                    if (request.a("UseStrictKeyExchange")) {
                        if (request.S()) {
                            return string.Concat(strictKexMode);
                        }
                        strictKexMode = request.J();
                    } else {
                        // Reports the outcome of the last negotiation, not the configured mode.
                        if (request.a("NegotiatedStrictKex") && request.S()) {
                            return IsRemoteStrictKex().ToString() ?? "";
                        }
                        return base.GetOrSetOption(request);
                    }
                }
            }
            return "";
        }
        public string ConvertBytesToString(byte[] data) {
            return SshRequestFormats.DecodeString(data);
        }
        public byte[] ConvertStringToBytes(string text) {
            return SshRequestFormats.EncodeString(text);
        }
        public static PacketBuffer3 CreatePacket(byte messageType) {
            return SshRequestFormats.CreateMessage(messageType);
        }
        /// <summary>
        /// Hook run at the end of the constructor, after ResetFields. The base version does
        /// nothing.
        /// </summary>
        protected internal virtual void OnInitialize() {
        }
        /// <summary>
        /// Ordinary send: waits until the key exchange is complete and no rekey is in progress.
        /// </summary>
        protected internal void SendPacket(PacketBuffer3 packet) {
            SendPacketWait(packet, false);
        }
        /// <summary>
        /// With ignoreKexState true the packet bypasses the key-exchange wait. SendKexInit uses
        /// this so its KEXINIT can go out while kexState is not 4.
        /// </summary>
        protected internal void SendPacketWait(PacketBuffer3 packet, bool ignoreKexState) {
            SendPacketInternal(packet, ignoreKexState, false);
        }
        protected internal virtual bool IsKeyExchangeComplete() {
            return kexState == 4;
        }
        /// <summary>
        /// Sends one packet in three phases: claim the sender slot under syncRoot, build and
        /// encrypt the packet outside the lock, then write it and update counters under the lock
        /// again. With nonBlocking true, every wait that would block is turned into an exception
        /// (1133 here, 135 or 1130 from lower down).
        /// </summary>
        protected internal void SendPacketInternal(PacketBuffer3 packet, bool ignoreKexState, bool nonBlocking) {
            byte[] output;
            int payloadLength, packetLength, paddingLength;
            // Senders are held here, one at a time, until sendInProgress clears. Unless
            // ignoreKexState is set, they are also held until the exchange is complete and no
            // rekey runs, so no application packet uses keys that are being replaced.
            object lockObject = syncRoot;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                while (this.sendInProgress) {
                    uA();
                }
                if (!ignoreKexState) {
                    while (!IsKeyExchangeComplete() || rekeyInProgress) {
                        if (nonBlocking) {
                            throw new EdiException(1133, "would block, reason: key reExchange");
                        }
                        uA();
                    }
                }
                this.sendInProgress = true;
            } finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            try {
                // Bytes left from an earlier partial write must go out before this packet. If that
                // fails, sendInProgress is cleared so that other senders are not stuck.
                this.FlushPendingSend(nonBlocking);
            } catch (EdiException flushError) {
                this.sendInProgress = false;
                throw flushError;
            }
            LogPacket(packet, true);
            output = null;
            // An outgoing PacketBuffer3 keeps 5 bytes in front for the length field and
            // padding-length byte, so the message type sits at offset 5 and GetDataLength()
            // includes those 5 bytes. payloadLength therefore means "5 + payload".
            payloadLength = packet.GetDataLength();
            packetLength = 0;
            paddingLength = 0;
            try {
                // Compression runs over the payload from offset 5 in chunks of at most 65530
                // bytes, and compressBuffer grows by 65536 whenever it fills up. A 100005-byte
                // packet is fed as 65530 and then 34470 bytes. Afterwards payloadLength becomes 5
                // plus the compressed size.
                if (compressor != null) {
                    int compressedLength = 0;
                    // The two zlibHeader bytes are written once per compression stream, ahead of
                    // the first compressed packet only.
                    if (!compressorHeaderWritten) {
                        ArrayUtil.C(zlibHeader, 0, compressBuffer, 0, zlibHeader.Length);
                        compressedLength += zlibHeader.Length;
                        compressorHeaderWritten = true;
                    }
                    byte[] source = packet.GetBuffer();
                    int sourceOffset = 5;
                    int chunk = 0;
                    while (sourceOffset < payloadLength) {
                        compressor.AN();
                        chunk = payloadLength - sourceOffset < 65530 ? payloadLength - sourceOffset : 65530;
                        compressor.g(source, sourceOffset, chunk);
                        do {
                            if (compressBuffer.Length == compressedLength) {
                                byte[] grown = new byte[compressedLength + 65536];
                                ArrayUtil.C(compressBuffer, 0, grown, 0, compressedLength);
                                compressBuffer = grown;
                            }
                            compressor.V();
                            compressedLength += compressor.Qs(compressBuffer, compressedLength, compressBuffer.Length - compressedLength);
                        } while (!compressor.g());
                        compressedLength += compressor.R(compressBuffer, compressedLength, compressBuffer.Length - compressedLength);
                        sourceOffset += chunk;
                    }
                    payloadLength = 5 + compressedLength;
                }
                // AEAD framing. The written length excludes both the 4-byte length field and the
                // 16-byte tag, and padding is what remains after payload and tag. The whole
                // buffer, length included, goes to PacketCipher.TransformPacket with
                // outboundCounter.
                if (IsOutboundAead()) {
                    packetLength = 4 + StringUtil2.GG(System.Math.Max(payloadLength + 4, 16), encryptBlockSize) + 16;
                    paddingLength = packetLength - payloadLength - 16;
                    output = new byte[packetLength];
                    StringUtil2.J((long)(packetLength - 4 - 16), output, 0, 4);
                    output[4] = (byte)paddingLength;
                    if (compressor != null) {
                        ArrayUtil.C(compressBuffer, 0, output, 5, payloadLength - 5);
                    } else {
                        packet.CopyTo(5, payloadLength - 5, output, 5);
                    }
                    CryptoFactory.i(output, packetLength - paddingLength - 16, paddingLength);
                    ((PacketCipher)encryptor).TransformPacket(outboundCounter, output, 0, output.Length, output, 0);
                } else {
                    // For encrypt-then-MAC the length field is left out of the StringUtil2.GG
                    // sizing and added back as the final 4, so the block alignment applies to the
                    // encrypted part only. The classic framing sizes the whole packet, including
                    // the length field.
                    if (outEncryptThenMac) {
                        packetLength = StringUtil2.GG(System.Math.Max(payloadLength - 4 + 4, 12), encryptBlockSize) + 4;
                    } else {
                        packetLength = StringUtil2.GG(System.Math.Max(payloadLength + 4, 16), encryptBlockSize);
                    }
                    // Because payloadLength already counts the 5 leading bytes, the difference is
                    // the padding alone. It is stored in the single byte at offset 4, so it has to
                    // fit in 0 to 255.
                    paddingLength = packetLength - payloadLength;
                    output = new byte[packetLength + outMacLength];
                    // The length field holds everything after itself, packetLength - 4. The MAC
                    // bytes are placed after packetLength and are not counted in it.
                    StringUtil2.J((long)(packetLength - 4), output, 0, 4);
                    output[4] = (byte)paddingLength;
                    if (compressor != null) {
                        ArrayUtil.C(compressBuffer, 0, output, 5, payloadLength - 5);
                    } else {
                        packet.CopyTo(5, payloadLength - 5, output, 5);
                    }
                    // CryptoFactory.i is applied to the padding region, the last paddingLength
                    // bytes before packetLength.
                    CryptoFactory.i(output, packetLength - paddingLength, paddingLength);
                    // In ETM mode the bytes after the length field are encrypted first, so the MAC
                    // below covers ciphertext and the length stays readable to the peer.
                    if (encryptor != null && outEncryptThenMac) {
                        TransformWithCounter(encryptor, outboundCounter, output, 4, packetLength - 4, output, 4);
                    }
                    // MAC input is the 4-byte outSequence from StringUtil2.Tx followed by packet
                    // bytes 0 to packetLength. Only the first outMacLength bytes of the result are
                    // appended, for example 12 bytes for a "-96" MAC.
                    if (outMac != null) {
                        outMac.Initialize();
                        byte[] sequence = StringUtil2.Tx(outSequence);
                        outMac.TransformBlock(sequence, 0, sequence.Length, sequence, 0);
                        outMac.TransformBlock(output, 0, packetLength, output, 0);
                        outMac.TransformFinalBlock(new byte[0], 0, 0);
                        ArrayUtil.C(CryptoFactory.S(outMac), 0, output, packetLength, outMacLength);
                    } else if (outUmac != null) {
                        outUmac.AddRandomEntropy(output, 0, packetLength);
                        outUmac.ReseedRandom(StringUtil2.TT(outSequence));
                        ArrayUtil.C(outUmac.GetRandomBytes(), 0, output, packetLength, outMacLength);
                    }
                    // In the classic order the packet is encrypted after the MAC is taken over
                    // plaintext. Only packetLength bytes are transformed, so the MAC bytes after
                    // them go out unencrypted.
                    if (encryptor != null && !outEncryptThenMac) {
                        TransformWithCounter(encryptor, outboundCounter, output, 0, packetLength, output, 0);
                    }
                }
            } catch (System.Exception encryptError) {
                // Any failure while compressing, framing or encrypting closes the connection
                // through U(false, false), clears sendInProgress under the lock so that waiting
                // senders can continue, and rethrows as 1014.
                string message = "Error encrypting packet: " + EdiException.J(encryptError);
                try {
                    this.U(false, false);
                } finally {
                    lockObject = syncRoot;
                    lockTaken = false;
                    try {
                        System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                        this.sendInProgress = false;
                        DictionaryUtil.Y(syncRoot);
                    } finally {
                        if (lockTaken) {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                }
                throw new EdiException(encryptError, 1014, message);
            }
            // Writing and bookkeeping happen under the lock. A nonBlocking write goes through
            // SendEncryptedPacket, which keeps the unwritten bytes. Its error 135 is held until
            // after the counters are updated, because those bytes will still be sent and the peer
            // must count this packet.
            lockObject = syncRoot;
            lockTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                EdiException pendingError = null;
                try {
                    if (nonBlocking) {
                        SendEncryptedPacket(output, packetLength + outMacLength);
                    } else {
                        this.Y(output, 0, packetLength + outMacLength, 1);
                    }
                } catch (System.Exception sendError) {
                    EdiException blocked = sendError as EdiException;
                    if (blocked != null && blocked.n() == 135) {
                        pendingError = blocked;
                    } else {
                        // Any other write failure is fatal: the connection is closed, the sender
                        // slot released, and the error rethrown as 1000.
                        try {
                            this.U(false, false);
                        } finally {
                            this.sendInProgress = false;
                        }
                        string message = "Error sending packet: " + EdiException.J(sendError);
                        throw new EdiException(sendError, 1000, message);
                    }
                }
                // outSequence advances for every packet whose bytes were written or stored, and
                // bytesSinceRekey grows by packetLength, without the MAC, only after the exchange
                // is complete.
                outSequence++;
                this.sendInProgress = false;
                if (kexState == 4) {
                    bytesSinceRekey += packetLength;
                }
                if (pendingError != null) {
                    throw pendingError;
                }
                DictionaryUtil.Y(syncRoot);
            } finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Does nothing when this.Wd() is false. The first caller marks the disconnect and waits
        /// until no packet is being sent and no ReadUntilMatch is waiting, so a request and its
        /// reply can finish before the base close runs.
        /// </summary>
        internal override void CloseGracefully() {
            if (!this.Wd()) {
                return;
            }
            lock (syncRoot) {
                if (!disconnectInProgress) {
                    disconnectInProgress = true;
                    while (this.sendInProgress || this.waitingForPacket) {
                        uA();
                    }
                }
                base.CloseGracefully();
                disconnectInProgress = false;
                DictionaryUtil.Y(syncRoot);
            }
        }
        /// <summary>
        /// Blocks until packetQueue holds a packet, calling uA in the loop and throwing 1001 if
        /// this.Wd() turns false. The finally removes the head after it has been chosen as the
        /// return value, so each queued packet is handed out once.
        /// </summary>
        protected internal PacketBuffer3 WaitForPacket() {
            lock (syncRoot) {
                while (packetQueue.Count == 0) {
                    uA();
                    if (!this.Wd()) {
                        string message = "Encountered error while waiting for packet: remote end disconnected.";
                        throw new EdiException(1001, message);
                    }
                }
                try {
                    return (PacketBuffer3)packetQueue[0];
                } finally {
                    packetQueue.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Message 1 carries the reason code, the description and an empty language string. It goes
        /// through SendPacket, so it waits until the key exchange is complete.
        /// </summary>
        protected internal void SendDisconnect(int reasonCode, string description) {
            this.LogInfo(string.Concat(new object[]{"Disconnecting: [", reasonCode, "] ", description}));
            PacketBuffer3 packet = CreatePacket(1);
            packet.WriteInt32(reasonCode);
            packet.WriteString(description);
            packet.WriteString("");
            SendPacket(packet);
        }
        /// <summary>
        /// Sends the disconnect message first and then closes the connection through U(false,
        /// false).
        /// </summary>
        protected internal void DisconnectWithReason(int reasonCode, string description) {
            SendDisconnect(reasonCode, description);
            this.U(false, false);
        }
        /// <summary>
        /// Unless expectRawSignature is set, the blob is an algorithm name followed by the
        /// signature block, and a non-empty algorithm must match that name exactly or 1010 is
        /// thrown. The hash name starts as SHA1 and changes to SHA256 or SHA512 for the rsa-sha2
        /// names.
        /// </summary>
        protected internal bool VerifySignature(CertificateHandle certificate, string algorithm, byte[] signatureBlob, byte[] data) {
            PacketBuffer3 reader = new PacketBuffer3(signatureBlob);
            byte[] signature = null;
            object keyParameters;
            string hashName;
            if (expectRawSignature) {
                signature = signatureBlob;
            } else {
                string foundAlgorithm = reader.ReadString();
                if (algorithm.Length > 0 && !algorithm.Equals(foundAlgorithm)) {
                    string message = "Cannot verify signature: found public key algorithm \"" + foundAlgorithm + "\" while parsing signature blob; expected \"" + algorithm + "\".";
                    throw new EdiException(1010, message);
                }
                signature = reader.ReadBlock();
            }
            keyParameters = ExtractKeyParameters(certificate, true);
            hashName = "SHA1";
            if (algorithm.Equals("rsa-sha2-256")) {
                hashName = "SHA256";
            } else if (algorithm.Equals("rsa-sha2-512")) {
                hashName = "SHA512";
            }
            // For SshKeyBlob keys, bmw chooses the hash: 0, 1 and 2 give SHA256, SHA384 and
            // SHA512, the same values CreateSignature maps to the nistp256, nistp384 and nistp521
            // names. When CC() is true, no hash name is passed.
            if (keyParameters is SshKeyBlob) {
                SshKeyBlob eccKey = (SshKeyBlob)keyParameters;
                if (eccKey.bmw == 0) {
                    hashName = "SHA256";
                } else if (eccKey.bmw == 1) {
                    hashName = "SHA384";
                } else if (eccKey.bmw == 2) {
                    hashName = "SHA512";
                }
                if (eccKey.CC()) {
                    hashName = null;
                } else {
                    // When CC() is false, the signature holds two inner blocks. Each is passed
                    // through SshKeyBlob.yj with eccKey.x(), and the two results are joined before
                    // verification.
                    PacketBuffer3 signatureReader = new PacketBuffer3(signature);
                    ByteBuilder builder = new ByteBuilder();
                    builder.C(SshKeyBlob.yj(signatureReader.ReadBlock(), eccKey.x()));
                    builder.C(SshKeyBlob.yj(signatureReader.ReadBlock(), eccKey.x()));
                    signature = builder.g();
                }
            }
            return CryptoFactory.V(keyParameters, signature, data, hashName);
        }
        /// <summary>
        /// Removes exactly one leading zero byte from value.k(), so a result of 00 80 01 becomes 80
        /// 01. Null input returns null.
        /// </summary>
        private static byte[] ToUnsignedBytes(BigNumber value) {
            if (value == null) {
                return null;
            }
            byte[] bytes = value.k();
            if (bytes[0] == 0) {
                bytes = StringUtil2.a(bytes, 1, bytes.Length - 1);
            }
            return bytes;
        }
        /// <summary>
        /// Builds platform key parameters from the certificate's key type: 1 gives RSAParameters, 3
        /// and 4 give the CertificateHelper.bb and bj results, and any other type is treated as
        /// DSA. With publicOnly false, a missing or unreadable private key returns null, and a null
        /// public key also returns null when no private key was read.
        /// </summary>
        public static object ExtractKeyParameters(CertificateHandle certificate, bool publicOnly) {
            RsaPrivateKey rsaPrivate;
            RsaKey rsaPublic;
            System.Security.Cryptography.RSAParameters rsaParameters;
            RsaCrtKey rsaCrt;
            if (certificate.GetKeyType() == 1) {
                rsaPrivate = null;
                // The private key is read through GetPublicKeyInfo() and cast. Any exception is
                // swallowed, so a certificate without that key leads to the null return below, not
                // a throw.
                if (!publicOnly) {
                    try {
                        rsaPrivate = (RsaPrivateKey)certificate.GetPublicKeyInfo();
                    } catch (System.Exception) {
                    }
                    if (rsaPrivate == null) {
                        return null;
                    }
                }
                rsaPublic = (RsaKey)certificate.GetKeyObject();
                if (rsaPrivate == null && rsaPublic == null) {
                    return null;
                }
                rsaParameters = default(System.Security.Cryptography.RSAParameters);
                if (rsaPublic != null) {
                    rsaParameters.Modulus = ToUnsignedBytes(rsaPublic.eG());
                    rsaParameters.Exponent = ToUnsignedBytes(rsaPublic.eI());
                }
                // When both keys exist, the private key's modulus overwrites the public one. The
                // public exponent is replaced only when the private key is an RsaCrtKey, which
                // also supplies P, Q, DP, DQ and InverseQ.
                if (rsaPrivate != null) {
                    rsaParameters.Modulus = ToUnsignedBytes(rsaPrivate.eG());
                    rsaParameters.D = ToUnsignedBytes(rsaPrivate.em());
                    if (rsaPrivate is RsaCrtKey) {
                        rsaCrt = (RsaCrtKey)rsaPrivate;
                        rsaParameters.Exponent = ToUnsignedBytes(rsaCrt.eF());
                        rsaParameters.P = ToUnsignedBytes(rsaCrt.eA());
                        rsaParameters.Q = ToUnsignedBytes(rsaCrt.eP());
                        rsaParameters.DP = ToUnsignedBytes(rsaCrt.ed());
                        rsaParameters.DQ = ToUnsignedBytes(rsaCrt.eZ());
                        rsaParameters.InverseQ = ToUnsignedBytes(rsaCrt.uO());
                    }
                }
                return rsaParameters;
            }
            EcdsaPrivateKey ecdsaPrivate;
            EcKey ecdsaPublic;
            if (certificate.GetKeyType() == 3) {
                ecdsaPrivate = null;
                if (!publicOnly) {
                    try {
                        ecdsaPrivate = (EcdsaPrivateKey)certificate.GetPublicKeyInfo();
                    } catch (System.Exception) {
                    }
                    if (ecdsaPrivate == null) {
                        return null;
                    }
                }
                ecdsaPublic = (EcKey)certificate.GetKeyObject();
                if (ecdsaPrivate == null && ecdsaPublic == null) {
                    return null;
                }
                return CertificateHelper.bb(ecdsaPrivate, ecdsaPublic);
            }
            EdPrivateKey edPrivate;
            EdKey edPublic;
            if (certificate.GetKeyType() == 4) {
                edPrivate = null;
                if (!publicOnly) {
                    try {
                        edPrivate = (EdPrivateKey)certificate.GetPublicKeyInfo();
                    } catch (System.Exception) {
                    }
                    if (edPrivate == null) {
                        return null;
                    }
                }
                edPublic = (EdKey)certificate.GetKeyObject();
                if (edPrivate == null && edPublic == null) {
                    return null;
                }
                return CertificateHelper.bj(edPrivate, edPublic);
            }
            DsaPrivateKey dsaPrivate = null;
            if (!publicOnly) {
                try {
                    dsaPrivate = (DsaPrivateKey)certificate.GetPublicKeyInfo();
                } catch (System.Exception) {
                }
                if (dsaPrivate == null) {
                    return null;
                }
            }
            DsaKey dsaPublic = (DsaKey)certificate.GetKeyObject();
            if (dsaPrivate == null && dsaPublic == null) {
                return null;
            }
            System.Security.Cryptography.DSAParameters dsaParameters;
            dsaParameters = default(System.Security.Cryptography.DSAParameters);
            // The DSA domain parameters come from the public key when it exists and from the
            // private key otherwise. Y is filled only from a public key, and X only from a private
            // key.
            DsaParameterSet parameterSet = null;
            if (dsaPublic != null) {
                dsaParameters.Y = ToUnsignedBytes(dsaPublic.uK());
                parameterSet = dsaPublic.ut();
            }
            if (dsaPrivate != null) {
                dsaParameters.X = ToUnsignedBytes(dsaPrivate.uB());
                if (dsaPublic == null) {
                    parameterSet = dsaPrivate.ut();
                }
            }
            if (parameterSet != null) {
                dsaParameters.P = ToUnsignedBytes(parameterSet.uX());
                dsaParameters.G = ToUnsignedBytes(parameterSet.uy());
                dsaParameters.Q = ToUnsignedBytes(parameterSet.uN());
            }
            return dsaParameters;
        }
        /// <summary>
        /// Signs data with hostKey and writes the result into packet as an outer 4-byte length, the
        /// algorithm name and the signature block. The private key parameters are tried first.
        /// Without them, a key held through the certificate's store handle may be used when
        /// EmptyBytes.x() is true. A CryptographicException becomes error 1013, and other
        /// exceptions pass through unchanged.
        /// </summary>
        protected internal void CreateSignature(PacketBuffer3 packet, byte[] data, string algorithm) {
            try {
                byte[] signature = null;
                object keyParameters = null;
                string hashName = "SHA1";
                keyParameters = ExtractKeyParameters(hostKey, false);
                if (keyParameters == null) {
                    keyParameters = ExtractKeyParameters(hostKey, true);
                }
                string signatureAlgorithm;
                // For EdDSA keys, bmw is 3 or 4 in the table further down, so the chain reaches
                // the CC() test and no hash name is used.
                if (keyParameters is SshKeyBlob) {
                    SshKeyBlob eccKey = (SshKeyBlob)keyParameters;
                    if (eccKey.bmw == 0) {
                        hashName = "SHA256";
                    } else if (eccKey.bmw == 1) {
                        hashName = "SHA384";
                    } else if (eccKey.bmw == 2) {
                        hashName = "SHA512";
                    } else if (eccKey.CC()) {
                        hashName = null;
                    }
                }
                if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com")) {
                    algorithm = "ssh-rsa";
                } else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-256")) {
                    hashName = "SHA256";
                    algorithm = "rsa-sha2-256";
                } else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-512")) {
                    hashName = "SHA512";
                    algorithm = "rsa-sha2-512";
                }
                bool signedWithStoreKey = false;
                if (keyParameters is System.Security.Cryptography.RSAParameters) {
                    // RSA parameters without a private exponent D can only be used through the
                    // store handle. The hash is computed first and then signed there, and
                    // otherwise error 1013 is thrown.
                    if (((System.Security.Cryptography.RSAParameters)keyParameters).D == null || ((System.Security.Cryptography.RSAParameters)keyParameters).D.Length == 0) {
                        if (EmptyBytes.x() && hostKey.GetStoreHandle() != System.IntPtr.Zero) {
                            System.IntPtr keyHandle = hostKey.GetStoreHandle();
                            CryptoService hasher = new CryptoService();
                            hasher.InitializeHash(hashName);
                            hasher.AppendHashData(data, true);
                            CryptoService signer = new CryptoService();
                            signer.InitializeRsaFromHandle(keyHandle);
                            signature = signer.RsaSignWithPadding(hasher.GetHashValue(), hashName, false, hashName, -1);
                            signedWithStoreKey = true;
                        } else {
                            throw new EdiException(1013, "Unable to sign data (No private keys)");
                        }
                    }
                }
                if (!signedWithStoreKey) {
                    // An SshKeyBlob without private material, R() false, goes through the store
                    // handle when that is available and CC() is false; otherwise error 1013 is
                    // thrown. Every other key signs in software with CryptoFactory.U.
                    if (keyParameters is SshKeyBlob && !((SshKeyBlob)keyParameters).R()) {
                        if (EmptyBytes.x() && hostKey.GetStoreHandle() != System.IntPtr.Zero && !((SshKeyBlob)keyParameters).CC()) {
                            System.IntPtr keyHandle = hostKey.GetStoreHandle();
                            CryptoService hasher = new CryptoService();
                            hasher.InitializeHash(hashName);
                            hasher.AppendHashData(data, true);
                            CryptoService signer = new CryptoService();
                            signer.InitializeEdDsaFromHandle(keyHandle);
                            signature = signer.EdDsaSignWithContext(hasher.GetHashValue(), 0);
                        } else {
                            throw new EdiException(1013, "Unable to sign data (No private keys)");
                        }
                    } else {
                        signature = CryptoFactory.U(keyParameters, data, hashName);
                    }
                }
                // For non-EdDSA curve keys the signature is split into two equal halves. Each half
                // is passed through CryptoFactory.LM and written as its own block, so a 64-byte
                // signature becomes two 32-byte parts.
                if (keyParameters is SshKeyBlob && !((SshKeyBlob)keyParameters).CC()) {
                    PacketBuffer3 encoded = new PacketBuffer3();
                    int half = signature.Length / 2;
                    encoded.WriteBlock(CryptoFactory.LM(StringUtil2.a(signature, 0, half)));
                    encoded.WriteBlock(CryptoFactory.LM(StringUtil2.a(signature, half, half)));
                    signature = encoded.ToArray();
                }
                // The advertised name comes from the key kind: the normalised RSA algorithm or
                // "ssh-rsa", a curve or EdDSA name picked by bmw, or for DSA the given algorithm
                // or "ssh-dss".
                signatureAlgorithm = "";
                if (keyParameters is System.Security.Cryptography.RSAParameters) {
                    if (!StringUtil2.TQ(algorithm)) {
                        signatureAlgorithm = algorithm;
                    } else {
                        signatureAlgorithm = "ssh-rsa";
                    }
                } else if (keyParameters is SshKeyBlob) {
                    SshKeyBlob eccKey = (SshKeyBlob)keyParameters;
                    if (eccKey.bmw == 0) {
                        signatureAlgorithm = "ecdsa-sha2-nistp256";
                    } else if (eccKey.bmw == 1) {
                        signatureAlgorithm = "ecdsa-sha2-nistp384";
                    } else if (eccKey.bmw == 2) {
                        signatureAlgorithm = "ecdsa-sha2-nistp521";
                    } else if (eccKey.bmw == 3) {
                        signatureAlgorithm = "ssh-ed25519";
                    } else if (eccKey.bmw == 4) {
                        signatureAlgorithm = "ssh-ed448";
                    }
                } else if (!StringUtil2.TQ(algorithm)) {
                    signatureAlgorithm = algorithm;
                } else {
                    signatureAlgorithm = "ssh-dss";
                }
                // The outer length counts the name, the signature and their two 4-byte length
                // prefixes. "ssh-rsa" with a 256-byte signature gives 7 + 256 + 8 = 271.
                // String.Length counts characters, which equals the byte count for these ASCII
                // names.
                packet.WriteInt32(signatureAlgorithm.Length + signature.Length + 8);
                packet.WriteString(signatureAlgorithm);
                packet.WriteBlock(signature);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = "Cannot sign data: " + EdiException.J(ex);
                throw new EdiException(1013, message);
            }
        }
        /// <summary>
        /// Sends one CHANNEL_DATA (94) with the peer's channel number and the bytes as a
        /// length-prefixed string, then charges length to the peer's window. When the channel has
        /// an idle timeout, its deadline moves forward to ArrayUtil.o() + GetPendingWindow() * bvh.
        /// </summary>
        protected internal virtual void SendChannelData(SshChannel channel, byte[] data, int offset, int length) {
            PacketBuffer3 packet = CreatePacket(94);
            packet.WriteInt32(channel.GetChannelNumber());
            packet.WriteLengthPrefixed(data, offset, length);
            SendPacket(packet);
            channel.DecreaseWindowSize(length);
            if (channel.GetPendingWindow() > 0) {
                channel.SetReceiveWindow(ArrayUtil.o() + channel.GetPendingWindow() * bvh);
            }
        }
        /// <summary>
        /// Blocking send. It waits while the peer's window is 0, throwing 1001 if the connection
        /// drops or EOF was already sent, and then sends one chunk per loop under syncRoot.
        /// ComputeReadLength sizes each chunk from the remaining length and maxPacketSize.
        /// </summary>
        protected internal virtual void SendChannelDataWindowed(SshChannel channel, byte[] data, int offset, int length) {
            int sent = 0;
            int chunk = 0;
            while (sent < length) {
                while (channel.GetWindowSize() == 0L) {
                    uA();
                    if (!this.Wd() || channel.IsEofSent()) {
                        string message = "Cannot send channel data: remote end disconnected before adjusting window.";
                        throw new EdiException(1001, message);
                    }
                }
                lock (syncRoot) {
                    chunk = channel.ComputeReadLength(length - sent, maxPacketSize);
                    SendChannelData(channel, data, offset + sent, chunk);
                    sent += chunk;
                }
            }
        }
        protected internal void SendChannelBytes(SshChannel channel, byte[] data) {
            SendChannelDataWindowed(channel, data, 0, data.Length);
        }
        /// <summary>
        /// Non-blocking send. SetSendWindow(0) starts a count of bytes handed off in this call, and
        /// each loop sends from data[offset + count]. Blocking conditions set bits in the extended
        /// data status: 1 for a zero window, 2 for key exchange, 4 for a write that would block.
        /// Each of them throws 135, which asks the caller to retry later.
        /// </summary>
        protected internal void TrySendChannelData(SshChannel channel, byte[] data, int offset, int length) {
            channel.SetSendWindow(0);
            // A channel whose status still has any bit set is refused at once with 135, before any
            // byte is sent.
            if (!channel.HasNoExtendedData()) {
                throw new EdiException(135, "The channel is blocked. Please try to send later.");
            }
            while (channel.GetSendWindow() < length) {
                if (!IsKeyExchangeComplete()) {
                    channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() | 2);
                    throw new EdiException(135, "The channel key-reexchange is started. Please try to send later.");
                }
                if (channel.GetWindowSize() == 0L) {
                    channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() | 1);
                    throw new EdiException(135, "The channel's remote window is 0. Please try to send later.");
                }
                int chunk = channel.ComputeReadLength(length - channel.GetSendWindow(), maxPacketSize);
                PacketBuffer3 packet = CreatePacket(94);
                packet.WriteInt32(channel.GetChannelNumber());
                packet.WriteLengthPrefixed(data, offset + channel.GetSendWindow(), chunk);
                try {
                    SendPacketInternal(packet, false, true);
                } catch (EdiException ex) {
                    // A 135 from the write means the packet was stored in pendingSendBuffer and
                    // will still reach the peer. The chunk is therefore counted as sent and the
                    // window charged before 135 is rethrown.
                    if (ex.n() == 135) {
                        channel.DecreaseWindowSize(chunk);
                        channel.SetSendWindow(channel.GetSendWindow() + chunk);
                        channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() | 4);
                    } else {
                        // 1133 (a rekey is under way) and 1130 (earlier bytes could not be
                        // flushed) are turned into 135 after setting bit 2 or bit 4. Other errors
                        // pass through unchanged.
                        if (ex.n() == 1133) {
                            channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() | 2);
                            throw new EdiException(135, "Operation would block");
                        }
                        if (ex.n() == 1130) {
                            channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() | 4);
                            throw new EdiException(135, "Operation would block.");
                        }
                    }
                    throw ex;
                }
                channel.DecreaseWindowSize(chunk);
                channel.SetSendWindow(channel.GetSendWindow() + chunk);
            }
        }
        /// <summary>
        /// Writes already-encrypted bytes through NF. When NF throws 135, every open channel gets
        /// status bit 4 and the bytes from offset this.cF() up to length are appended to
        /// pendingSendBuffer. The exception is rethrown in all cases.
        /// </summary>
        protected internal void SendEncryptedPacket(byte[] data, int length) {
            try {
                NF(data, 0, length);
            } catch (EdiException ex) {
                if (ex.n() == 135) {
                    System.Collections.IEnumerator keys = DictionaryUtil.h(channels);
                    while (keys.MoveNext()) {
                        SshChannel channel = (SshChannel)DictionaryUtil.Y(channels, keys.Current);
                        channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() | 4);
                    }
                    pendingSendBuffer.a(data, this.cF(), length - this.cF());
                }
                throw ex;
            }
        }
        /// <summary>
        /// Dispatches queued packets until one matches any of messageTypes, or until the first
        /// packet when the array is empty, and returns that one. Packets that do not match go
        /// through DispatchPacket again, and its return value is not used. The finally clears
        /// waitingForPacket and calls DictionaryUtil.Y(syncRoot) even when WaitForPacket throws.
        /// </summary>
        protected internal PacketBuffer3 ReadUntilMatch(byte[] messageTypes) {
            this.waitingForPacket = true;
            PacketBuffer3 packet = null;
            lock (syncRoot) {
                try {
                    while (this.waitingForPacket) {
                        packet = this.WaitForPacket();
                        if (packet != null) {
                            // The loop runs only while no match has been found yet, so
                            // waitingForPacket ends up false as soon as one listed type equals the
                            // packet's type.
                            for (int i = 0; i < messageTypes.Length && this.waitingForPacket; i++) {
                                this.waitingForPacket = GetMessageType(packet) != messageTypes[i];
                            }
                            if (messageTypes.Length == 0) {
                                this.waitingForPacket = false;
                            }
                            if (this.waitingForPacket) {
                                DispatchPacket(packet);
                            }
                        }
                    }
                } finally {
                    this.waitingForPacket = false;
                    DictionaryUtil.Y(syncRoot);
                }
            }
            return packet;
        }
        protected internal PacketBuffer3 ReadUntilByte(byte messageType) {
            return ReadUntilMatch(new byte[]{messageType});
        }
        protected internal PacketBuffer3 SendAndReadUntilByte(PacketBuffer3 packet, byte messageType) {
            return SendAndReadUntilBytes(packet, new byte[]{messageType});
        }
        /// <summary>
        /// syncRoot is held across the send and the wait, and because Monitor is re-entrant the
        /// nested locks in SendPacket and ReadUntilMatch succeed on the same thread.
        /// </summary>
        protected internal PacketBuffer3 SendAndReadUntilBytes(PacketBuffer3 packet, byte[] messageTypes) {
            lock (syncRoot) {
                SendPacket(packet);
                return ReadUntilMatch(messageTypes);
            }
        }
        /// <summary>
        /// Starts a new connection: clears the negotiated ciphers, MACs, compression, sequence
        /// numbers, key material, session id, channels and queued packets. It then calls uG,
        /// exchanges version lines and blocks in StartKeyExchange until the first exchange
        /// completes. A block size of 8 is used until a cipher sets its own.
        /// </summary>
        protected internal virtual void ResetCryptoState() {
            channelOpenAllowed = false;
            if (EmptyBytes.hmp && this.dhMaxGroupBits > 4096) {
                this.dhMaxGroupBits = 4096;
            }
            outSequence = 0;
            inSequence = 0;
            encryptor = null;
            decryptor = null;
            outMac = null;
            inMac = null;
            inEncryptThenMac = false;
            outEncryptThenMac = false;
            outMacLength = 0;
            inMacLength = 0;
            inMacIndex = 0;
            compressBuffer = EmptyBytes.hmj;
            decompressBuffer = EmptyBytes.hmj;
            inMacBuffer = EmptyBytes.hmj;
            compressor = null;
            decompressor = null;
            compressorHeaderWritten = false;
            decompressorHeaderRead = false;
            readState = 0;
            inPacketLength = 0;
            inReadCount = 0;
            inDecryptedCount = 0;
            encryptBlockSize = 8;
            decryptBlockSize = 8;
            dhPrime = null;
            dhGenerator = null;
            dhPrivate = null;
            localExchangeValue = null;
            remoteExchangeValue = null;
            sharedSecret = null;
            kexHashAlgorithm = null;
            this.exchangeHash = null;
            sessionId = null;
            localIdentification = "";
            remoteIdentification = "";
            clientKexPayload = null;
            serverKexPayload = null;
            kexExtraData = null;
            nextChannelId = 0;
            channels.Clear();
            packetQueue.Clear();
            remoteSignatureAlgorithms = "";
            this.remoteExtInfo = false;
            uG();
            this.ExchangeVersions();
            StartKeyExchange();
        }
        /// <summary>
        /// Sends the local version line and then reads lines of up to 1024 through yi, until one
        /// starts with "SSH-" or 65536 characters have been gathered. Earlier lines are kept and
        /// joined with CRLF, so "Hello" followed by "SSH-2.0-x" reaches ReceiveVersionString as
        /// "Hello\r\nSSH-2.0-x".
        /// </summary>
        protected internal void ExchangeVersions() {
            SendVersionString(localVersion);
            this.LogInfo("Sending local version: \"" + localVersion + "\".");
            yq(localVersion);
            string line = null;
            string received = "";
            while (true) {
                line = yi(1024);
                received += line;
                if (line.StartsWith("SSH-", System.StringComparison.Ordinal) || received.Length >= 65536) {
                    break;
                }
                received += "\r\n";
            }
            // The last line read is tested against versionPattern. A mismatch throws 1002 when
            // failOnBadVersion is true and otherwise is only reported through sF.
            if (!MatchesAnyPattern(line, versionPattern)) {
                string message = "Unrecognized remote SSH version string format: " + line;
                EdiException error = new EdiException(1002, message);
                if (failOnBadVersion) {
                    throw error;
                }
                sF(error);
            }
            this.LogInfo("Read remote version string: \"" + line + "\".");
            ReceiveVersionString(received);
            nA(false);
            this.WK(EmptyBytes.hmj);
        }
        /// <summary>
        /// Builds KEXINIT: 16 zero bytes, the kex list, host key list, cipher list and MAC list
        /// (each written twice, once per direction), the compression list twice, two empty strings,
        /// a false flag and a block from EmptyBytes.hmj. SendRawBytes receives the bytes from
        /// offset 5, the part starting at the type byte, before the packet is sent.
        /// </summary>
        protected internal void SendKexInit() {
            this.LogInfo("Preparing algorithm negotiation.");
            string kexList = this.GetKexAlgorithmList() + (base.f() && extInfoEnabled ? ",ext-info-c" : "");
            if (strictKexMode != 0) {
                kexList += base.f() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com";
            }
            string hostKeyList = GetPublicKeyAlgorithmList();
            string cipherList = GetEncryptionAlgorithmList();
            string macList = GetMacAlgorithmList();
            PacketBuffer3 packet = CreatePacket(20);
            packet.WriteZeros(16);
            packet.WriteString(kexList);
            packet.WriteString(hostKeyList);
            packet.WriteString(cipherList);
            packet.WriteString(cipherList);
            packet.WriteString(macList);
            packet.WriteString(macList);
            packet.WriteString(StringUtil2.GT(this.compressionAlgorithms, ","));
            packet.WriteString(StringUtil2.GT(this.compressionAlgorithms, ","));
            packet.WriteString("");
            packet.WriteString("");
            packet.WriteBool(false);
            packet.WriteBlock(EmptyBytes.hmj);
            SendRawBytes(packet.GetTail(5));
            // kexState returns to 0 before sending, so a KEXINIT from the peer is accepted in
            // DispatchPacket after ours. The packet bypasses the key-exchange wait because the
            // exchange is what is being started.
            kexState = 0;
            this.LogInfo("Sending local enabled algorithm list.");
            LogAlgorithms(true, StringUtil2.M(kexList, ",", true), StringUtil2.M(hostKeyList, ",", true), StringUtil2.M(cipherList, ",", true), StringUtil2.M(macList, ",", true), this.compressionAlgorithms);
            SendPacketWait(packet, true);
        }
        public void SetKexExtraData(byte[] data) {
            kexExtraData = data;
        }
        public BigNumber GetLocalExchangeValue() {
            return localExchangeValue;
        }
        public BigNumber GetRemoteExchangeValue() {
            return remoteExchangeValue;
        }
        /// <summary>
        /// Parses hexValue as base 16 and starts the exchange at once with that private value.
        /// </summary>
        public void SetDhPrivateValue(string hexValue) {
            BeginDhExchange(new BigNumber(hexValue, 16));
        }
        /// <summary>
        /// Returns the private value in base 16, or "" before one exists.
        /// </summary>
        public string GetDhPrivateValue() {
            if (dhPrivate == null) {
                return "";
            }
            return dhPrivate.iy(16);
        }
        /// <summary>
        /// Chooses the group, private value size and exchange hash from kexAlgorithm, then starts
        /// the exchange with a new private value. Fixed-group names use built-in primes with
        /// generator 2, and the private value is privateBits / 8 bytes from CryptoFactory.LV, for
        /// example 256 bytes for 2048 bits.
        /// </summary>
        public void GenerateDhGroup() {
            int privateBits = 0;
            try {
                if (kexAlgorithm.Equals(AlgorithmNames.KexDhGroup1Sha1)) {
                    dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
                    dhGenerator = new BigNumber("2", 10);
                    privateBits = 1024;
                    kexHashAlgorithm = CryptoFactory.i("SHA1");
                } else if (kexAlgorithm.Equals(AlgorithmNames.KexDhGroup14Sha1) || kexAlgorithm.Equals(AlgorithmNames.KexGssGroup14Sha1)) {
                    dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    dhGenerator = new BigNumber("2", 10);
                    privateBits = 2048;
                    kexHashAlgorithm = CryptoFactory.i("SHA1");
                } else if (kexAlgorithm.Equals(AlgorithmNames.KexDhGroup14Sha256) || kexAlgorithm.Equals(AlgorithmNames.KexGssGroup14Sha256)) {
                    dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    dhGenerator = new BigNumber("2", 10);
                    privateBits = 2048;
                    kexHashAlgorithm = CryptoFactory.i("SHA256");
                } else if (kexAlgorithm.Equals(AlgorithmNames.KexDhGroup16Sha512) || kexAlgorithm.Equals(AlgorithmNames.KexGssGroup16Sha512)) {
                    dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
                    dhGenerator = new BigNumber("2", 10);
                    privateBits = 4096;
                    kexHashAlgorithm = CryptoFactory.i("SHA512");
                } else if (kexAlgorithm.Equals(AlgorithmNames.KexDhGroup18Sha512)) {
                    dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
                    dhGenerator = new BigNumber("2", 10);
                    privateBits = 8192;
                    kexHashAlgorithm = CryptoFactory.i("SHA512");
                } else if (kexAlgorithm.Equals(AlgorithmNames.KexDhGexSha1) || kexAlgorithm.Equals(AlgorithmNames.KexDhGexSha256) || kexAlgorithm.Equals(AlgorithmNames.KexGssGexSha1)) {
                    int groupIndex = -1;
                    for (int i = 0; i < AlgorithmNames.DhKeySizes.Length; i++) {
                        if (AlgorithmNames.DhKeySizes[i] >= dhPreferredGroupBits) {
                            groupIndex = i;
                            break;
                        }
                    }
                    if (groupIndex < 0) {
                        groupIndex = dhPreferredGroupBits < 1024 ? 0 : AlgorithmNames.DhKeySizes.Length - 1;
                    }
                    while (EmptyBytes.hmp && AlgorithmNames.DhKeySizes[groupIndex] > 4096) {
                        groupIndex--;
                    }
                    dhPrime = new BigNumber(AlgorithmNames.DhGroupPrimes[groupIndex], 16);
                    dhGenerator = new BigNumber("2", 10);
                    // For group exchange the private value size is dhPrime.h() bits, divided by 8
                    // in the final call.
                    privateBits = dhPrime.h();
                    try {
                        if (kexAlgorithm.Equals(AlgorithmNames.KexDhGexSha256)) {
                            kexHashAlgorithm = CryptoFactory.i("SHA256");
                        } else {
                            kexHashAlgorithm = CryptoFactory.i("SHA1");
                        }
                    } catch (System.Security.Cryptography.CryptographicException hashError) {
                        string hashMessage = "Cannot set diffie-hellman group: " + EdiException.J(hashError);
                        throw new EdiException(1034, hashMessage);
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = "Cannot generate X: " + EdiException.J(ex);
                throw new EdiException(1006, message);
            }
            BeginDhExchange(new BigNumber(1, CryptoFactory.LV(privateBits / 8)));
        }
        /// <summary>
        /// Stores the private value and sends dhGenerator.a(dhPrivate, dhPrime) through SendDhInit,
        /// so this is what the peer receives as our exchange value.
        /// </summary>
        public void BeginDhExchange(BigNumber privateValue) {
            dhPrivate = privateValue;
            SendDhInit(dhGenerator.a(dhPrivate, dhPrime));
        }
        /// <summary>
        /// Parses the peer's KEXINIT after passing its whole payload to ReceiveKexInitPayload for
        /// the exchange hash. It skips the 16-byte prefix, reads eight name lists in their fixed
        /// order and negotiates each one with local preferences; the first list without a common
        /// name throws 1003.
        /// </summary>
        protected internal virtual void ReadAlgorithmList(PacketBuffer3 packet) {
            this.LogInfo("Reading remote enabled algorithm list.");
            ReceiveKexInitPayload(packet.ToArray());
            packet.ReadBytes(16);
            string[] remoteKex = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteHostKey = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteClientCipher = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteServerCipher = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteClientMac = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteServerMac = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteClientCompression = StringUtil2.Gx(packet.ReadString(), ",");
            string[] remoteServerCompression = StringUtil2.Gx(packet.ReadString(), ",");
            LogAlgorithms(false, remoteKex, remoteHostKey, remoteClientCipher, remoteClientMac, remoteClientCompression);
            this.remoteExtInfo = StringUtil2.Gw(remoteKex, "ext-info-c");
            kexAlgorithm = SelectAlgorithm(this.GetKexAlgorithms(), remoteKex, "key exchange");
            serverHostKeyAlgorithm = SelectAlgorithm(GetPublicKeyAlgorithms(), remoteHostKey, "server host key");
            clientEncryptionAlgorithm = SelectAlgorithm(GetEncryptionAlgorithms(), remoteClientCipher, "client encryption");
            serverEncryptionAlgorithm = SelectAlgorithm(GetEncryptionAlgorithms(), remoteServerCipher, "server encryption");
            // AEAD ciphers carry their own tag, so the MAC for that direction is set to "none"
            // without negotiation. DeriveKeys then skips the MAC key for it.
            if (this.IsAeadCipher(clientEncryptionAlgorithm)) {
                clientMacAlgorithm = "none";
            } else {
                clientMacAlgorithm = SelectAlgorithm(this.GetMacAlgorithms(), remoteClientMac, "client MAC");
            }
            if (this.IsAeadCipher(serverEncryptionAlgorithm)) {
                serverMacAlgorithm = "none";
            } else {
                serverMacAlgorithm = SelectAlgorithm(this.GetMacAlgorithms(), remoteServerMac, "server MAC");
            }
            clientCompressionAlgorithm = SelectAlgorithm(this.compressionAlgorithms, remoteClientCompression, "client compression");
            serverCompressionAlgorithm = SelectAlgorithm(this.compressionAlgorithms, remoteServerCompression, "server compression");
            // The peer's strict marker is the one for the opposite role of base.f(). Mode 2
            // rejects, for the inbound direction only, chacha20-poly1305 and the four listed ETM
            // MACs when the peer lacks the marker; mode 3 rejects any such peer. Both throw 1001.
            if (strictKexMode != 0) {
                this.remoteStrictKex = StringUtil2.Gw(remoteKex, base.f() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");
                if (remoteStrictKex) {
                    this.LogInfo("Remote host supports strict kex.");
                } else {
                    this.LogInfo("Remote host does not support strict kex.");
                    if (strictKexMode == 2) {
                        string inboundCipher = base.f() ? serverEncryptionAlgorithm : clientEncryptionAlgorithm;
                        string inboundMac = base.f() ? serverMacAlgorithm : clientMacAlgorithm;
                        if (inboundCipher.Equals("chacha20-poly1305@openssh.com")) {
                            throw new EdiException(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + inboundCipher + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                        if (inboundMac.Equals("umac-64-etm@openssh.com") || inboundMac.Equals("umac-128-etm@openssh.com") || inboundMac.Equals("hmac-sha2-256-etm@openssh.com") || inboundMac.Equals("hmac-sha2-512-etm@openssh.com")) {
                            throw new EdiException(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + inboundMac + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                    } else if (strictKexMode == 3) {
                        throw new EdiException(1001, "Remote host does not support strict kex.");
                    }
                }
            }
            // The two name lists that follow are read and discarded.
            packet.ReadString();
            packet.ReadString();
            hostKeyMismatch = false;
            if (packet.ReadBool()) {
                if (!StringUtil2.Gd(kexAlgorithm, remoteKex[0]) || !StringUtil2.Gd(serverHostKeyAlgorithm, remoteHostKey[0])) {
                    hostKeyMismatch = true;
                }
            }
            this.LogInfo("Algorithm negotiation complete.");
        }
        public void SetSendLocalKeys(bool value) {
            sendLocalKeys = value;
        }
        public bool GetSendLocalKeys() {
            return sendLocalKeys;
        }
        public void SetRekeyThreshold(long threshold) {
            rekeyThreshold = threshold;
        }
        public long GetRekeyThreshold() {
            return rekeyThreshold;
        }
        /// <summary>
        /// Throws 1001 when this.Wd() is false. Otherwise it sends KEXINIT, calls eF(true) and
        /// loops on uA while holding syncRoot until kexState is 4, throwing 1001 if the connection
        /// drops first.
        /// </summary>
        protected internal void StartKeyExchange() {
            if (!this.Wd()) {
                throw new EdiException(1001, "Action impossible while not connected.");
            }
            lock (syncRoot) {
                this.LogInfo("Beginning key exchange.");
                this.SendKexInit();
                eF(true);
                while (kexState != 4) {
                    if (!this.Wd()) {
                        string message = "Other end disconnected during key negotiation.";
                        throw new EdiException(1001, message);
                    }
                    uA();
                }
            }
        }
        /// <summary>
        /// When "SSH-" (found case-insensitively through ToUpper) starts after position 0, the
        /// result of StringUtil2.GO(identification, start) is returned. A string with "SSH-" at
        /// position 0, or without it, is returned unchanged.
        /// </summary>
        private string StripVersionPrefix(string identification) {
            int start = identification.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("SSH-", System.StringComparison.Ordinal);
            if (start > 0) {
                return StringUtil2.GO(identification, start);
            }
            return identification;
        }
        /// <summary>
        /// Builds the exchange hash. Curve exchanges require GenerateKexKeys to succeed. For
        /// Diffie-Hellman a failure there is tolerated: the secret is then recomputed here only to
        /// learn its byte length, and the hash is produced by DiffieHellmanKeys.DeriveSecretWithKdf
        /// from the exchange values instead of by hashing the secret.
        /// </summary>
        protected internal void ComputeExchangeHash() {
            bool isEcdh = AlgorithmNames.IsEcdhOrCurve25519(kexAlgorithm);
            bool haveSharedSecret = true;
            PacketBuffer3 hashData;
            if (isEcdh) {
                GenerateKexKeys();
            } else {
                try {
                    GenerateKexKeys();
                } catch {
                    haveSharedSecret = false;
                }
                if (!haveSharedSecret) {
                    BigNumber secret;
                    // With base.f() true, a secret whose byte length mod 8 is 7 throws 1200. The
                    // other role instead calls GenerateDhGroup, with a new private value, and
                    // recomputes until the length mod 8 is not 7.
                    if (base.f()) {
                        secret = remoteExchangeValue.a(dhPrivate, dhPrime);
                        this.sharedSecretLength = secret.k().Length;
                        if (this.sharedSecretLength % 8 == 7) {
                            throw new EdiException(1200, "key length mod 8 equals 7");
                        }
                    } else {
                        secret = localExchangeValue.a(dhPrivate, dhPrime);
                        this.sharedSecretLength = secret.k().Length;
                        while (this.sharedSecretLength % 8 == 7) {
                            this.GenerateDhGroup();
                            secret = localExchangeValue.a(dhPrivate, dhPrime);
                            this.sharedSecretLength = secret.k().Length;
                        }
                    }
                }
            }
            hashData = new PacketBuffer3();
            hashData.WriteString(StripVersionPrefix(localIdentification));
            hashData.WriteString(StripVersionPrefix(remoteIdentification));
            hashData.WriteBlock(clientKexPayload);
            hashData.WriteBlock(serverKexPayload);
            hashData.WriteBlock(kexExtraData);
            // Group exchange hashes the size request (min and max left out when skipGroupSizes is
            // set), the prime, the generator, both exchange values and then the secret. The order
            // is fixed, and both sides must use the same order.
            if (AlgorithmNames.IsGroupExchange(kexAlgorithm)) {
                if (!skipGroupSizes) {
                    hashData.WriteInt32(dhMinGroupBits);
                }
                hashData.WriteInt32(dhPreferredGroupBits);
                if (!skipGroupSizes) {
                    hashData.WriteInt32(this.dhMaxGroupBits);
                }
                hashData.WriteBlock(dhPrime.k());
                hashData.WriteBlock(dhGenerator.k());
                hashData.WriteBlock(localExchangeValue.k());
                hashData.WriteBlock(remoteExchangeValue.k());
                if (haveSharedSecret) {
                    hashData.WriteBlock(sharedSecret.k());
                } else {
                    hashData.WriteInt32(this.sharedSecretLength);
                    if (this.sharedSecretLength % 8 == 1) {
                        hashData.WriteInt8(0);
                    }
                }
            } else if (isEcdh) {
                hashData.WriteBlock(gssClientToken);
                hashData.WriteBlock(gssServerToken);
                hashData.WriteBlock(sharedSecret.k());
            } else {
                hashData.WriteBlock(localExchangeValue.k());
                hashData.WriteBlock(remoteExchangeValue.k());
                if (haveSharedSecret) {
                    hashData.WriteBlock(sharedSecret.k());
                } else {
                    hashData.WriteInt32(this.sharedSecretLength);
                    if (this.sharedSecretLength % 8 == 1) {
                        hashData.WriteInt8(0);
                    }
                }
            }
            try {
                // The non-short-circuit | evaluates both flags; either one being true means a
                // stored secret exists and the plain hash is used. Only the first exchange sets
                // sessionId.
                if (isEcdh | haveSharedSecret) {
                    this.exchangeHash = kexHashAlgorithm.ComputeHash(hashData.ToArray());
                } else if (base.f()) {
                    this.exchangeHash = DiffieHellmanKeys.DeriveSecretWithKdf(remoteExchangeValue, localExchangeValue, dhPrivate, dhPrime, dhGenerator, CngNativeMethods.bss, this.GetHashName(kexHashAlgorithm), hashData.ToArray(), null);
                } else {
                    this.exchangeHash = DiffieHellmanKeys.DeriveSecretWithKdf(localExchangeValue, remoteExchangeValue, dhPrivate, dhPrime, dhGenerator, CngNativeMethods.bss, this.GetHashName(kexHashAlgorithm), hashData.ToArray(), null);
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = "Failed to generate exchange hash: " + EdiException.J(ex);
                throw new EdiException(1011, message);
            }
            if (sessionId == null) {
                sessionId = this.exchangeHash;
            }
        }
        /// <summary>
        /// Names the hash for the KDF call by type, counting the platform SHA classes and the
        /// wrapper classes alike. Any other hash returns "UNKNOWN".
        /// </summary>
        private string GetHashName(System.Security.Cryptography.HashAlgorithm algorithm) {
            if (algorithm is System.Security.Cryptography.SHA1 || algorithm is Sha1Wrapper) {
                return "SHA1";
            }
            if (algorithm is System.Security.Cryptography.SHA256 || algorithm is Sha256Wrapper) {
                return "SHA256";
            }
            if (algorithm is System.Security.Cryptography.SHA384 || algorithm is Sha384Wrapper) {
                return "SHA384";
            }
            if (algorithm is System.Security.Cryptography.SHA512 || algorithm is Sha512Wrapper) {
                return "SHA512";
            }
            return "UNKNOWN";
        }
        /// <summary>
        /// Under EmptyBytes.hmp this defers to ComputeExchangeHash. Otherwise GenerateKexKeys must
        /// succeed, and the secret is always hashed directly. For a GSS exchange with null
        /// kexExtraData, a block from EmptyBytes.hmj is written in its place.
        /// </summary>
        protected internal void ComputeBasicExchangeHash() {
            if (EmptyBytes.hmp) {
                this.ComputeExchangeHash();
                return;
            }
            GenerateKexKeys();
            PacketBuffer3 hashData = new PacketBuffer3();
            hashData.WriteString(StripVersionPrefix(localIdentification));
            hashData.WriteString(StripVersionPrefix(remoteIdentification));
            hashData.WriteBlock(clientKexPayload);
            hashData.WriteBlock(serverKexPayload);
            if (AlgorithmNames.IsGssKeyExchange(kexAlgorithm) && kexExtraData == null) {
                hashData.WriteBlock(EmptyBytes.hmj);
            } else {
                hashData.WriteBlock(kexExtraData);
            }
            if (AlgorithmNames.IsGroupExchange(kexAlgorithm)) {
                if (!skipGroupSizes) {
                    hashData.WriteInt32(dhMinGroupBits);
                }
                hashData.WriteInt32(dhPreferredGroupBits);
                if (!skipGroupSizes) {
                    hashData.WriteInt32(this.dhMaxGroupBits);
                }
                hashData.WriteBlock(dhPrime.k());
                hashData.WriteBlock(dhGenerator.k());
                hashData.WriteBlock(localExchangeValue.k());
                hashData.WriteBlock(remoteExchangeValue.k());
                hashData.WriteBlock(sharedSecret.k());
            } else if (AlgorithmNames.IsEcdhOrCurve25519(kexAlgorithm) || AlgorithmNames.IsGssCurveExchange(kexAlgorithm)) {
                hashData.WriteBlock(gssClientToken);
                hashData.WriteBlock(gssServerToken);
                hashData.WriteBlock(sharedSecret.k());
            } else {
                hashData.WriteBlock(localExchangeValue.k());
                hashData.WriteBlock(remoteExchangeValue.k());
                hashData.WriteBlock(sharedSecret.k());
            }
            try {
                this.exchangeHash = kexHashAlgorithm.ComputeHash(hashData.ToArray());
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = "Failed to generate exchange hash: " + EdiException.J(ex);
                throw new EdiException(1011, message);
            }
            if (sessionId == null) {
                sessionId = this.exchangeHash;
            }
        }
        /// <summary>
        /// Computes the hash on first use, which also fixes sessionId if it is still unset.
        /// </summary>
        public byte[] GetExchangeHash() {
            if (this.exchangeHash == null) {
                this.ComputeBasicExchangeHash();
            }
            return this.exchangeHash;
        }
        public byte[] GetSessionId() {
            if (sessionId == null) {
                this.ComputeBasicExchangeHash();
            }
            return sessionId;
        }
        /// <summary>
        /// Derives six values, one letter each: A and B are the client and server IVs, C and D the
        /// keys, E and F the MAC keys. Lengths come from AlgorithmSizes. The MAC keys are skipped
        /// for AEAD ciphers and keep their earlier values.
        /// </summary>
        protected internal void DeriveKeys() {
            clientIv = DeriveKey('A', AlgorithmSizes.GetCipherBlockSize(clientEncryptionAlgorithm));
            clientEncryptionKey = DeriveKey('C', AlgorithmSizes.GetCipherKeySize(clientEncryptionAlgorithm));
            if (!this.IsAeadCipher(clientEncryptionAlgorithm)) {
                clientMacKey = DeriveKey('E', AlgorithmSizes.GetMacSize(clientMacAlgorithm, useBugCompatibleHmac));
            }
            serverIv = DeriveKey('B', AlgorithmSizes.GetCipherBlockSize(serverEncryptionAlgorithm));
            serverEncryptionKey = DeriveKey('D', AlgorithmSizes.GetCipherKeySize(serverEncryptionAlgorithm));
            if (!this.IsAeadCipher(serverEncryptionAlgorithm)) {
                serverMacKey = DeriveKey('F', AlgorithmSizes.GetMacSize(serverMacAlgorithm, useBugCompatibleHmac));
            }
        }
        /// <summary>
        /// Key derivation for the EmptyBytes.hmp mode. The first block covers secret, exchange
        /// hash, letter and sessionId, and each later block covers secret, exchange hash and the
        /// key built so far. When sharedSecret is null, the DiffieHellmanKeys KDF replaces the
        /// plain hash, taking the encoded secret length and each buffer.
        /// </summary>
        private byte[] DeriveKeyFips(char letter, int length) {
            bool useSharedSecret = sharedSecret != null;
            byte[] secretBytes = null;
            PacketBuffer3 secretEncoding = new PacketBuffer3();
            try {
                byte[] key = new byte[length];
                byte[] hash = GetExchangeHash();
                PacketBuffer3 buffer = new PacketBuffer3();
                if (useSharedSecret) {
                    secretBytes = sharedSecret.k();
                    buffer.WriteBlock(secretBytes);
                } else {
                    secretEncoding.WriteInt32(this.sharedSecretLength);
                    if (this.sharedSecretLength % 8 == 1) {
                        secretEncoding.WriteInt8(0);
                    }
                }
                buffer.WriteBytes(hash);
                buffer.WriteByte((byte)letter);
                buffer.WriteBytes(sessionId);
                byte[] digest = null;
                if (useSharedSecret) {
                    digest = kexHashAlgorithm.ComputeHash(buffer.ToArray());
                } else if (base.f()) {
                    digest = DiffieHellmanKeys.DeriveSecretWithKdf(remoteExchangeValue, localExchangeValue, dhPrivate, dhPrime, dhGenerator, CngNativeMethods.bss, this.GetHashName(kexHashAlgorithm), secretEncoding.ToArray(), buffer.ToArray());
                } else {
                    digest = DiffieHellmanKeys.DeriveSecretWithKdf(localExchangeValue, remoteExchangeValue, dhPrivate, dhPrime, dhGenerator, CngNativeMethods.bss, this.GetHashName(kexHashAlgorithm), secretEncoding.ToArray(), buffer.ToArray());
                }
                // Blocks are appended until the key is long enough. A 32-byte key with 20-byte
                // digests takes 20 bytes, then 12 of the next 20, and filled reaches 40, which
                // ends the loop.
                int filled = System.Math.Min(digest.Length, length);
                ArrayUtil.C(digest, 0, key, 0, filled);
                while (filled < key.Length) {
                    buffer = new PacketBuffer3();
                    if (useSharedSecret) {
                        buffer.WriteBlock(secretBytes);
                    }
                    buffer.WriteBytes(hash);
                    buffer.WriteRange(key, 0, filled);
                    if (useSharedSecret) {
                        digest = kexHashAlgorithm.ComputeHash(buffer.ToArray());
                    } else if (base.f()) {
                        digest = DiffieHellmanKeys.DeriveSecretWithKdf(remoteExchangeValue, localExchangeValue, dhPrivate, dhPrime, dhGenerator, CngNativeMethods.bss, this.GetHashName(kexHashAlgorithm), secretEncoding.ToArray(), buffer.ToArray());
                    } else {
                        digest = DiffieHellmanKeys.DeriveSecretWithKdf(localExchangeValue, remoteExchangeValue, dhPrivate, dhPrime, dhGenerator, CngNativeMethods.bss, this.GetHashName(kexHashAlgorithm), secretEncoding.ToArray(), buffer.ToArray());
                    }
                    ArrayUtil.C(digest, 0, key, filled, System.Math.Min(length - filled, digest.Length));
                    filled += digest.Length;
                }
                return key;
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = string.Concat("Failed to calculate key '", letter.ToString(), "': ", EdiException.J(ex));
                throw new EdiException(1012, message);
            }
        }
        /// <summary>
        /// Standard derivation with kexHashAlgorithm, using the same block chain as DeriveKeyFips
        /// but always from sharedSecret. Under EmptyBytes.hmp it hands anything except ECDH and
        /// curve exchanges to DeriveKeyFips. A CryptographicException becomes error 1012 naming the
        /// letter.
        /// </summary>
        public byte[] DeriveKey(char letter, int length) {
            if (EmptyBytes.hmp && !AlgorithmNames.IsEcdhOrCurve25519(kexAlgorithm)) {
                return DeriveKeyFips(letter, length);
            }
            try {
                byte[] key = new byte[length];
                byte[] hash = GetExchangeHash();
                byte[] secretBytes = sharedSecret.k();
                PacketBuffer3 buffer = new PacketBuffer3();
                buffer.WriteBlock(secretBytes);
                buffer.WriteBytes(hash);
                buffer.WriteByte((byte)letter);
                buffer.WriteBytes(sessionId);
                byte[] digest = kexHashAlgorithm.ComputeHash(buffer.ToArray());
                int filled = System.Math.Min(digest.Length, length);
                ArrayUtil.C(digest, 0, key, 0, filled);
                while (filled < key.Length) {
                    buffer = new PacketBuffer3();
                    buffer.WriteBlock(secretBytes);
                    buffer.WriteBytes(hash);
                    buffer.WriteRange(key, 0, filled);
                    digest = kexHashAlgorithm.ComputeHash(buffer.ToArray());
                    ArrayUtil.C(digest, 0, key, filled, System.Math.Min(length - filled, digest.Length));
                    filled += digest.Length;
                }
                return key;
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = string.Concat("Failed to calculate key '", letter.ToString(), "': ", EdiException.J(ex));
                throw new EdiException(1012, message);
            }
        }
        /// <summary>
        /// Installs the outgoing cipher, MAC and compression after a key exchange. The sequence
        /// number restarts at 0 only under strict kex, and outboundCounter is cleared so it holds
        /// only what CreateCipher sets for the new cipher. A CryptographicException becomes 1006.
        /// </summary>
        protected internal void SetupOutboundKeys(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compressionName) {
            try {
                if (remoteStrictKex) {
                    outSequence = 0;
                }
                outboundCounter = null;
                encryptor = CreateCipher(cipherName, 1, key, iv);
                encryptBlockSize = CryptoFactory.g(encryptor);
                // For arcfour the first 1536 bytes of keystream are used up by encrypting zeros,
                // and any error during that step is ignored.
                if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256")) {
                    try {
                        encryptor.TransformBlock(new byte[1536], 0, 1536, new byte[1536], 0);
                    } catch (System.Exception) {
                    }
                }
                if (macName.Equals("none")) {
                    outMac = null;
                    outMacLength = 0;
                } else {
                    // The hmacsha2 test below expects a name such as "hmac-sha2-512" to arrive
                    // here as "hmacsha2". The third part then gives "hmacsha512", and a missing
                    // third part or "256" gives "hmacsha256".
                    string[] parts = StringUtil2.Gx(macName, "-");
                    string macAlgorithm = StringUtil2.U("", parts, 0, 2);
                    if (macAlgorithm.Equals("hmacsha2")) {
                        if (parts.Length < 3 || parts[2].Equals("256")) {
                            macAlgorithm = "hmacsha256";
                        } else {
                            macAlgorithm = "hmacsha" + parts[2];
                        }
                    }
                    outEncryptThenMac = parts[parts.Length - 1].Equals("etm@openssh.com");
                    outMac = null;
                    outUmac = null;
                    // UMAC is refused under EmptyBytes.hmp. Otherwise its tag is 64 or 128 bits,
                    // chosen by the name prefix. The native provider is tried first for HMAC, with
                    // CryptoFactory.LL as the fallback.
                    if (macAlgorithm.StartsWith("umac", System.StringComparison.Ordinal)) {
                        if (EmptyBytes.hmp) {
                            throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                        }
                        outMacLength = macAlgorithm.StartsWith("umac64", System.StringComparison.Ordinal) ? 64 : 128;
                        outUmac = new CryptoService();
                        outUmac.AddRandomSeed(macKey, outMacLength);
                    } else {
                        if (CryptoProvider.i() is NativeCryptoProvider) {
                            try {
                                outMac = CryptoFactory.Lr(macAlgorithm, true);
                            } catch (System.Exception) {
                            }
                        }
                        if (outMac == null) {
                            outMac = CryptoFactory.LL(macAlgorithm);
                        }
                        CryptoFactory.i(outMac, macKey);
                        outMacLength = CryptoFactory.D(outMac);
                    }
                    // Lengths are in bits until the final division. A "-96" name gives 96 / 8 = 12
                    // bytes, umac-64 gives 8 bytes.
                    if (macName.IndexOf("-96", System.StringComparison.Ordinal) > -1) {
                        outMacLength = 96;
                    }
                    outMacLength /= 8;
                }
                if (compressionName.Equals("zlib")) {
                    compressor = new DefaultDeflater();
                    compressBuffer = new byte[65536];
                } else {
                    compressor = null;
                    compressBuffer = null;
                }
                compressorHeaderWritten = false;
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = "Error calculating encryption keyset: " + EdiException.J(ex);
                throw new EdiException(1006, message);
            }
        }
        /// <summary>
        /// Builds the transform for one direction, with 0 for inbound. GCM and chacha20-poly1305
        /// return a PacketCipher and set that direction's counter. CTR names lose their "-ctr"
        /// suffix, so "aes128-ctr" asks for "aes128", and run in ECB with no IV. Everything else
        /// runs in CBC with padding off, because the framing already pads to the block size.
        /// </summary>
        protected internal System.Security.Cryptography.ICryptoTransform CreateCipher(string algorithm, int direction, byte[] key, byte[] iv) {
            System.Security.Cryptography.SymmetricAlgorithm cipher = null;
            bool counterMode = false;
            byte[] cipherIv = iv;
            if (algorithm.EndsWith("-gcm@openssh.com", System.StringComparison.Ordinal) && algorithm.StartsWith("aes", System.StringComparison.Ordinal)) {
                if (direction == 0) {
                    inboundCounter = (byte[])iv.Clone();
                } else {
                    outboundCounter = (byte[])iv.Clone();
                }
                return new PacketCipher(key, cipherIv, 128, direction != 0, false);
            }
            if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com")) {
                if (EmptyBytes.hmp) {
                    throw new EdiException(702, "Could not create symmetric algorithm: " + algorithm + ". Not supported in FIPS mode.");
                }
                // The chacha20 counter starts from the current sequence number masked to 32 bits,
                // so an int of -1 becomes 4294967295.
                if (direction == 0) {
                    inboundCounter = StringUtil2.TT(inSequence & 4294967295L);
                } else {
                    outboundCounter = StringUtil2.TT(outSequence & 4294967295L);
                }
                return new PacketCipher(key, cipherIv, 128, direction != 0, true);
            }
            if (algorithm.EndsWith("-ctr", System.StringComparison.Ordinal)) {
                algorithm = StringUtil2.o(algorithm, 0, algorithm.Length - 4);
                if (CryptoProvider.i() is NativeCryptoProvider) {
                    try {
                        cipher = CryptoFactory.LK(algorithm, 2);
                    } catch (System.Exception) {
                    }
                }
                if (cipher == null) {
                    cipher = CryptoFactory.a(algorithm);
                }
                CryptoFactory.Y(cipher, System.Security.Cryptography.CipherMode.ECB);
                cipherIv = null;
                counterMode = true;
            } else {
                if (CryptoProvider.i() is NativeCryptoProvider) {
                    try {
                        cipher = CryptoFactory.LK(algorithm, 2);
                    } catch (System.Exception) {
                    }
                }
                if (cipher == null) {
                    cipher = CryptoFactory.a(algorithm);
                }
                CryptoFactory.Y(cipher, System.Security.Cryptography.CipherMode.CBC);
            }
            CryptoFactory.g(cipher, System.Security.Cryptography.PaddingMode.None);
            if (direction == 0) {
                // In CTR mode even the inbound side gets an encryptor. TransformWithCounter
                // encrypts counter blocks into keystream and XORs it, which undoes the sender's
                // XOR.
                if (counterMode) {
                    inboundCounter = (byte[])iv.Clone();
                    return cipher.CreateEncryptor(key, cipherIv);
                }
                inboundCounter = null;
                return cipher.CreateDecryptor(key, cipherIv);
            }
            if (counterMode) {
                outboundCounter = (byte[])iv.Clone();
            } else {
                outboundCounter = null;
            }
            return cipher.CreateEncryptor(key, cipherIv);
        }
        /// <summary>
        /// Inbound counterpart of SetupOutboundKeys: resets inSequence under strict kex, builds the
        /// decryptor, sizes the MAC, and allocates inMacBuffer to match inMacLength (0 bytes when
        /// the MAC is "none").
        /// </summary>
        protected internal void SetupInboundKeys(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compressionName) {
            try {
                if (remoteStrictKex) {
                    inSequence = 0;
                }
                inboundCounter = null;
                decryptor = CreateCipher(cipherName, 0, key, iv);
                decryptBlockSize = CryptoFactory.g(decryptor);
                if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256")) {
                    try {
                        decryptor.TransformBlock(new byte[1536], 0, 1536, new byte[1536], 0);
                    } catch (System.Exception) {
                    }
                }
                if (macName.Equals("none")) {
                    inMac = null;
                    inMacLength = 0;
                } else {
                    string[] parts = StringUtil2.Gx(macName, "-");
                    string macAlgorithm = StringUtil2.U("", parts, 0, 2);
                    if (macAlgorithm.Equals("hmacsha2")) {
                        if (parts.Length < 3 || parts[2].Equals("256")) {
                            macAlgorithm = "hmacsha256";
                        } else {
                            macAlgorithm = "hmacsha" + parts[2];
                        }
                    }
                    inEncryptThenMac = parts[parts.Length - 1].Equals("etm@openssh.com");
                    inMac = null;
                    inUmac = null;
                    if (macAlgorithm.StartsWith("umac", System.StringComparison.Ordinal)) {
                        if (EmptyBytes.hmp) {
                            throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                        }
                        inMacLength = macAlgorithm.StartsWith("umac64", System.StringComparison.Ordinal) ? 64 : 128;
                        inUmac = new CryptoService();
                        inUmac.AddRandomSeed(macKey, inMacLength);
                    } else {
                        if (CryptoProvider.i() is NativeCryptoProvider) {
                            try {
                                inMac = CryptoFactory.Lr(macAlgorithm, true);
                            } catch (System.Exception) {
                            }
                        }
                        if (inMac == null) {
                            inMac = CryptoFactory.LL(macAlgorithm);
                        }
                        CryptoFactory.i(inMac, macKey);
                        inMacLength = CryptoFactory.D(inMac);
                    }
                    if (macName.IndexOf("-96", System.StringComparison.Ordinal) > -1) {
                        inMacLength = 96;
                    }
                    inMacLength /= 8;
                }
                inMacBuffer = new byte[inMacLength];
                if (compressionName.Equals("zlib")) {
                    decompressor = new Inflater();
                    decompressBuffer = new byte[65536];
                } else {
                    decompressor = null;
                    decompressBuffer = null;
                }
                decompressorHeaderRead = false;
            } catch (System.Security.Cryptography.CryptographicException ex) {
                string message = "Error calculating decryption keyset: " + EdiException.J(ex);
                throw new EdiException(1006, message);
            }
        }
        /// <summary>
        /// With a counter, ceil(count / block) counter values are encrypted into keystream and
        /// XORed with the input. 40 bytes with a 16-byte counter use 3 blocks and advance the
        /// counter by 3, and the unused 8 keystream bytes are dropped, so callers pass whole blocks
        /// to keep both sides in step. Without a counter, the transform handles the bytes directly.
        /// </summary>
        protected internal int TransformWithCounter(System.Security.Cryptography.ICryptoTransform transform, byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            if (counter != null) {
                int blocks = (count + counter.Length - 1) / counter.Length;
                byte[] keystream = new byte[blocks * counter.Length];
                for (int block = 0; block < blocks; block++) {
                    ArrayUtil.C(counter, 0, keystream, counter.Length * block, counter.Length);
                    IncrementCounter(counter);
                }
                transform.TransformBlock(keystream, 0, keystream.Length, keystream, 0);
                for (int i = 0; i < count; i++) {
                    output[outputOffset + i] = (byte)(keystream[i] ^ input[inputOffset + i]);
                }
                return count;
            }
            return transform.TransformBlock(input, inputOffset, count, output, outputOffset);
        }
        /// <summary>
        /// Big-endian increment with carry. ...01 FF becomes ...02 00, and an all-FF counter wraps
        /// to all zeros.
        /// </summary>
        public static void IncrementCounter(byte[] counter) {
            for (int i = counter.Length - 1; i >= 0; i--) {
                if ((counter[i] & 255) == 255) {
                    counter[i] = 0;
                } else {
                    counter[i] = (byte)(counter[i] + 1);
                    return;
                }
            }
        }
        /// <summary>
        /// Returns 0 when there is no host key or it lacks a private key; otherwise the
        /// certificate's key type code.
        /// </summary>
        protected internal int GetHostKeyType() {
            if (hostKey == null || !hostKey.HasPrivateKey()) {
                return 0;
            }
            return hostKey.GetKeyType();
        }
        /// <summary>
        /// Encodes the public key in SSH wire form. RSA writes "ssh-rsa", the exponent and the
        /// modulus; EdDSA writes its name and the bytes in bmu; ECDSA writes "ecdsa-sha2-" plus the
        /// curve name, the curve name again and the point from R(false). The DSA branch writes a
        /// leading string followed by P, Q, G and Y.
        /// </summary>
        protected internal byte[] GetPublicKeyBlob(CertificateHandle certificate) {
            PacketBuffer3 blob = new PacketBuffer3();
            object keyParameters = ExtractKeyParameters(certificate, true);
            if (keyParameters is System.Security.Cryptography.RSAParameters) {
                System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)keyParameters;
                blob.WriteString("ssh-rsa");
                blob.WriteBlock(new BigNumber(1, rsaParameters.Exponent).k());
                blob.WriteBlock(new BigNumber(1, rsaParameters.Modulus).k());
            } else if (keyParameters is SshKeyBlob) {
                if (((SshKeyBlob)keyParameters).CC()) {
                    SshKeyBlob edKey = (SshKeyBlob)keyParameters;
                    blob.WriteString(edKey.bmw == 3 ? "ssh-ed25519" : "ssh-ed448");
                    blob.WriteBlock(edKey.bmu);
                } else {
                    SshKeyBlob ecdsaKey = (SshKeyBlob)keyParameters;
                    string curveName = EcCurveHelper.R(ecdsaKey.bmw);
                    blob.WriteString("ecdsa-sha2-" + curveName);
                    blob.WriteString(curveName);
                    blob.WriteBlock(ecdsaKey.R(false));
                }
            } else {
                System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)keyParameters;
                blob.WriteString("");
                blob.WriteBlock(new BigNumber(1, dsaParameters.P).k());
                blob.WriteBlock(new BigNumber(1, dsaParameters.Q).k());
                blob.WriteBlock(new BigNumber(1, dsaParameters.G).k());
                blob.WriteBlock(new BigNumber(1, dsaParameters.Y).k());
            }
            return blob.ToArray();
        }
        /// <summary>
        /// Tries hostKey and then each additional key, in that order, and adopts the first whose
        /// key type fits the algorithm. X.509 names match only certificates that are not
        /// self-signed. If nothing matches, hostKey stays as it was.
        /// </summary>
        protected internal byte[] SelectHostKey(string algorithm) {
            int index = 0;
            CertificateHandle candidate = null;
            for (; index < additionalKeys.Count + 1; index++) {
                candidate = index == 0 ? hostKey : (CertificateHandle)additionalKeys[index - 1];
                bool matches;
                if (candidate.GetKeyType() == 1) {
                    matches = algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512") || !candidate.IsSelfSigned() && algorithm.Equals("x509v3-sign-rsa");
                } else if (candidate.GetKeyType() == 3) {
                    matches = algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521");
                } else if (candidate.GetKeyType() == 4) {
                    matches = algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448");
                } else {
                    matches = algorithm.Equals("ssh-dss") || !candidate.IsSelfSigned() && algorithm.Equals("x509v3-sign-dss");
                }
                if (matches) {
                    break;
                }
                candidate = null;
            }
            if (candidate != null) {
                hostKey = candidate;
            }
            // The listed plain SSH names and ECDSA or EdDSA host keys are answered with an SSH
            // public key blob; any other case returns the raw certificate bytes.
            if (StringUtil2.Gd("ssh-rsa", algorithm) || StringUtil2.Gd("rsa-sha2-256", algorithm) || StringUtil2.Gd("rsa-sha2-512", algorithm) || StringUtil2.Gd("rsa-sha2-256-cert-v01@openssh.com", algorithm) || StringUtil2.Gd("rsa-sha2-512-cert-v01@openssh.com", algorithm) || StringUtil2.Gd("ssh-dss", algorithm) || GetHostKeyType() == 3 || GetHostKeyType() == 4) {
                return this.GetPublicKeyBlob(hostKey);
            }
            return this.GetHostKey().GetRawCertificate();
        }
        protected internal SshChannel OpenChannel(string channelType) {
            return this.OpenChannelWithArgs(channelType, null);
        }
        /// <summary>
        /// Registers the channel locally first, so the confirmation, which names it by its local
        /// id, finds it in the table.
        /// </summary>
        protected internal SshChannel OpenChannelWithArgs(string channelType, object[] args) {
            SshChannel channel = CreateChannel(channelType);
            this.SendChannelOpen(channel, args);
            return channel;
        }
        /// <summary>
        /// Sends CHANNEL_OPEN (90) with type, local id, window and packet size, plus four arguments
        /// for the TCP forwarding types, which args must supply as string, int, string, int. It
        /// then waits for confirmation (91) or failure (92), dispatching other packets meanwhile.
        /// </summary>
        public void SendChannelOpen(SshChannel channel, object[] args) {
            if (!this.Wd()) {
                throw new EdiException(1001, "Action impossible while not connected.");
            }
            string channelType = channel.GetChannelType();
            PacketBuffer3 request = CreatePacket(90);
            request.WriteString(channelType);
            request.WriteInt32(channel.GetLocalId());
            request.WriteInt32(channel.GetRemoteWindow());
            request.WriteInt32(channel.GetRemotePacketSize());
            if (StringUtil2.Gd(channelType, "direct-tcpip") || StringUtil2.Gd(channelType, "forwarded-tcpip")) {
                request.WriteString((string)args[0]);
                request.WriteInt32((int)args[1]);
                request.WriteString((string)args[2]);
                request.WriteInt32((int)args[3]);
            }
            PacketBuffer3 response = SendAndReadUntilBytes(request, new byte[]{91, 92});
            switch (GetMessageType(response)) {
            case 91:
                channel = GetChannelFromMessage(response, false);
                if (channel == null) {
                    return;
                }
                // From the confirmation it stores the peer's channel number, initial window and
                // maximum packet size, in that order, then runs the opened and ready hooks.
                channel.SetChannelInfo(response.ReadInt32(), response.ReadInteger(4), response.ReadInt32());
                this.LogInfo("Successfully opened \"" + channel.GetChannelType() + "\" channel [" + channel.GetChannelName() + "].");
                OnChannelOpened(channel);
                this.OnChannelReady(channel);
                return;
            case 92:
                channel = GetChannelFromMessage(response, false);
                if (channel == null) {
                    return;
                }
                // On failure the channel is removed from the table and 1020 is thrown. If the id
                // is unknown while ignoreInvalidPackets is set, the method returns quietly.
                channels.Remove(channel.GetChannelName());
                throw new EdiException(1020, "Could not open channel.");
            }
        }
        /// <summary>
        /// Finds a free id starting at nextChannelId, wrapping modulo GetMaxChannelCount, and
        /// throws 1020 after a full circle. With a limit of 1024 and id 1023 taken, the search
        /// continues at 0. nextChannelId is left on the id just used, so the next search steps past
        /// it.
        /// </summary>
        public virtual SshChannel CreateChannel(string channelType) {
            int channelId = nextChannelId;
            while (DictionaryUtil.Y(channels, string.Concat(channelId)) != null) {
                channelId = (channelId + 1) % GetMaxChannelCount();
                if (channelId == nextChannelId) {
                    throw new EdiException(1020, "No channels available.");
                }
            }
            nextChannelId = channelId;
            this.LogInfo(string.Concat(new object[]{"Attempting to open \"", channelType, "\" channel [", channelId, "]."}));
            SshChannel channel = CreateChannelInstance(this, channelType, string.Concat(channelId));
            channel.SetWindow(channelId, maxWindowSize, maxPacketSize);
            DictionaryUtil.h(channels, string.Concat(channelId), channel);
            return channel;
        }
        /// <summary>
        /// Handles an incoming CHANNEL_OPEN by picking a free local id the same way as
        /// CreateChannel and asking OnChannelOpenRequest. A refusal answers failure (92) with
        /// reason 2. Acceptance answers confirmation (91) with a 1048576-byte window and 16384-byte
        /// packets, which do not depend on maxWindowSize or maxPacketSize.
        /// </summary>
        protected internal virtual void HandleChannelOpen(PacketBuffer3 packet) {
            int channelId = nextChannelId;
            while (DictionaryUtil.Y(channels, string.Concat(channelId)) != null) {
                channelId = (channelId + 1) % GetMaxChannelCount();
                if (channelId == nextChannelId) {
                    throw new EdiException(1020, "No channels available.");
                }
            }
            nextChannelId = channelId;
            string channelType = packet.ReadString();
            int senderChannel = packet.ReadInt32();
            long initialWindow = packet.ReadInt32();
            int remotePacketSize = packet.ReadInt32();
            // All bytes after the four fixed fields are passed on unparsed as extraData, for the
            // handler to read type-specific arguments.
            byte[] extraData = packet.GetSlice(packet.GetPosition(), packet.GetDataLength() - packet.GetPosition());
            bool[] accepted = new bool[1];
            OnChannelOpenRequest(string.Concat(channelId), channelType, extraData, accepted);
            if (!accepted[0]) {
                packet = CreatePacket(92);
                packet.WriteInt32(senderChannel);
                packet.WriteInt32(2);
                packet.WriteString("Connection denied by software.");
                packet.WriteString("");
            } else {
                SshChannel channel = CreateChannelInstance(this, channelType, string.Concat(channelId));
                channel.SetWindow(nextChannelId, 1048576, 16384);
                channel.SetChannelInfo(senderChannel, initialWindow, remotePacketSize);
                DictionaryUtil.h(channels, string.Concat(channelId), channel);
                packet = CreatePacket(91);
                packet.WriteInt32(channel.GetChannelNumber());
                packet.WriteInt32(channel.GetLocalId());
                packet.WriteInt32(channel.GetRemoteWindow());
                packet.WriteInt32(channel.GetRemotePacketSize());
                OnChannelOpened(channel);
            }
            SendPacket(packet);
        }
        protected internal virtual SshChannel CreateChannelInstance(SshTransport transport, string channelType, string channelId) {
            return new SshChannel(transport, channelType, channelId ?? "");
        }
        protected internal SshChannel GetChannel(string channelId) {
            if (!channels.ContainsKey(channelId)) {
                throw new EdiException(1021, "Invalid channel id.");
            }
            return (SshChannel)DictionaryUtil.Y(channels, channelId);
        }
        /// <summary>
        /// Reads the recipient channel number, which also moves the packet position past it, and
        /// looks it up. When consumeWindow is set, the whole message length from GetDataLength() is
        /// charged to our receive window, and an adjust is sent once it reaches 0 or below, but not
        /// during a rekey or before the exchange completes, or for an inactive channel.
        /// </summary>
        protected internal SshChannel GetChannelFromMessage(PacketBuffer3 packet, bool consumeWindow) {
            string channelKey = string.Concat(packet.ReadInt32());
            SshChannel channel;
            if (!channels.ContainsKey(channelKey)) {
                if (ignoreInvalidPackets) {
                    return null;
                }
                string message = "Received channel message with an invalid channel id.";
                throw new EdiException(1023, message);
            }
            channel = (SshChannel)DictionaryUtil.Y(channels, channelKey);
            if (consumeWindow) {
                int length = packet.GetDataLength();
                channel.DecreaseRemoteWindow(length);
                if (channel.GetRemoteWindow() <= 0 && !rekeyInProgress && IsKeyExchangeComplete() && channel.IsActive()) {
                    this.SendChannelWindowAdjust(channel);
                }
            }
            return channel;
        }
        /// <summary>
        /// Raises the window back up to maxWindowSize. With a 1048576 limit and a window of 0, the
        /// increment is 1048576. The local count is raised only after the message has been sent.
        /// </summary>
        protected internal void SendChannelWindowAdjust(SshChannel channel) {
            int increment = maxWindowSize - channel.GetRemoteWindow();
            PacketBuffer3 packet = CreatePacket(93);
            packet.WriteInt32(channel.GetChannelNumber());
            packet.WriteInt32(increment);
            SendPacket(packet);
            channel.IncreaseRemoteWindow(increment);
        }
        public void CloseChannel(SshChannel channel) {
            if (sendEofBeforeClose) {
                channel.SendClose();
            }
            channel.SendEof();
        }
        /// <summary>
        /// Sends SERVICE_REQUEST (5) and blocks until SERVICE_ACCEPT (6) arrives, dispatching other
        /// packets meanwhile.
        /// </summary>
        protected internal void RequestService(string serviceName) {
            this.LogInfo("Requesting service: \"" + serviceName + "\".");
            PacketBuffer3 packet = CreatePacket(5);
            packet.WriteString(serviceName);
            this.SendAndReadUntilByte(packet, 6);
            this.LogInfo("Service request \"" + serviceName + "\" accepted.");
        }
        /// <summary>
        /// Delegates the choice to NegotiateAlgorithm, turns null into 1003 listing the peer's
        /// names, and logs the name it picked.
        /// </summary>
        private string SelectAlgorithm(string[] localAlgorithms, string[] remoteAlgorithms, string purpose) {
            string selected = NegotiateAlgorithm(localAlgorithms, remoteAlgorithms);
            if (selected == null) {
                string message = "Could not negotiate " + purpose + " algorithm. Remote host supports the following algorithms: \"" + StringUtil2.GT(remoteAlgorithms, ",") + "\".";
                throw new EdiException(1003, message);
            }
            this.LogInfo("Selected " + purpose + " algorithm: \"" + selected + "\".");
            return selected;
        }
        /// <summary>
        /// Local preference decides. The first preferred name that StringUtil2.Gd pairs with any
        /// available name wins, and null means there is no overlap.
        /// </summary>
        protected internal static string FindFirstCommon(string[] preferred, string[] available) {
            for (int i = 0; i < preferred.Length; i++) {
                for (int j = 0; j < available.Length; j++) {
                    if (StringUtil2.Gd(preferred[i], available[j])) {
                        return preferred[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reads byte 0, which is where received payloads keep their type. Packets built with
        /// CreatePacket for sending keep it at offset 5, as DescribePacket shows, so this applies
        /// to received packets.
        /// </summary>
        public static int GetMessageType(PacketBuffer3 packet) {
            return packet.GetByte(0);
        }
        /// <summary>
        /// Adds the increment to the send window and immediately sends any data the channel had
        /// buffered. If the window is still positive and uj() returns 0, status bit 1 is cleared;
        /// -2 keeps every bit except 1. The ready hook runs once no status bit remains.
        /// </summary>
        protected internal virtual void OnWindowAdjust(SshChannel channel, int increment) {
            channel.IncreaseWindowSize(increment);
            FlushBufferedChannelData(channel);
            if (channel.GetWindowSize() > 0L && uj() == 0) {
                channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() & -2);
                if (channel.HasNoExtendedData()) {
                    this.OnChannelReady(channel);
                }
            }
        }
        /// <summary>
        /// Sends the channel's buffered bytes in chunks sized by ComputeReadLength, stops when a
        /// chunk size of 0 or less comes back, and then calls Consume for all bytes sent.
        /// </summary>
        private void FlushBufferedChannelData(SshChannel channel) {
            int sent = 0;
            while (sent <= channel.GetBufferedCount()) {
                int chunk = channel.ComputeReadLength(channel.GetBufferedCount() - sent, maxPacketSize);
                if (chunk <= 0) {
                    break;
                }
                SendChannelData(channel, channel.GetBufferedBytes(), sent, chunk);
                sent += chunk;
            }
            if (sent > 0) {
                channel.Consume(sent);
            }
        }
        /// <summary>
        /// Writes bytes left over from an earlier partial send. On the non-blocking path the buffer
        /// is emptied first so that SendEncryptedPacket can store whatever remains unwritten, and a
        /// 135 from that write is reported as 1130.
        /// </summary>
        private void FlushPendingSend(bool nonBlocking) {
            if (pendingSendBuffer.U() > 0) {
                if (nonBlocking) {
                    try {
                        byte[] pending = pendingSendBuffer.g();
                        pendingSendBuffer.x();
                        SendEncryptedPacket(pending, pending.Length);
                    } catch (EdiException ex) {
                        if (ex.n() == 135) {
                            throw new EdiException(1130, "operation would block");
                        }
                        throw ex;
                    }
                } else {
                    this.tW(pendingSendBuffer.g(), 1);
                    pendingSendBuffer.x();
                }
            }
        }
        /// <summary>
        /// Clears one status bit on every channel after its blocking cause ends: reason 1 clears
        /// bit 4 (mask -5), reason 2 clears bit 2 (mask -3). Channels left with no bits get
        /// OnChannelReady. If leftover bytes still cannot be flushed, it returns before touching
        /// any channel.
        /// </summary>
        internal void UpdateChannelsFlags(int reason) {
            System.Collections.IEnumerator keys;
            try {
                this.FlushPendingSend(true);
            } catch (EdiException ex) {
                if (ex.n() == 135) {
                    return;
                }
                throw ex;
            }
            keys = DictionaryUtil.h(channels);
            while (keys.MoveNext()) {
                SshChannel channel = (SshChannel)DictionaryUtil.Y(channels, keys.Current);
                if (reason == 1) {
                    channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() & -5);
                } else if (reason == 2) {
                    channel.SetExtendedDataStatus(channel.GetExtendedDataStatus() & -3);
                }
                if (channel.HasNoExtendedData()) {
                    this.OnChannelReady(channel);
                }
            }
        }
        /// <summary>
        /// Handles one received payload. It returns true when the message was consumed and false
        /// when it should wait in packetQueue for a reader. Any inbound packet postpones the next
        /// keep-alive and resets keepAliveMissed.
        /// </summary>
        protected internal virtual bool DispatchPacket(PacketBuffer3 packet) {
            SshChannel channel = null;
            nextKeepAliveTime = ArrayUtil.o() + this.GetKeepAliveInterval() * 1000;
            keepAliveMissed = 0;
            // While our rekey is in progress, everything except the peer's KEXINIT is declined.
            // That KEXINIT resets kexState to 0 and ends the rekey flag, so it is then read
            // normally below.
            if (rekeyInProgress && GetMessageType(packet) == 20) {
                kexState = 0;
                rekeyInProgress = false;
            } else if (rekeyInProgress) {
                return false;
            }
            int messageType = GetMessageType(packet);
            switch (messageType) {
            case 94:
                // Channel data is declined until the exchange is complete. After that it goes to
                // the first matching mode: DispatchBuffered when a read threshold is set,
                // ProcessDelimited when a required length or delimiter is set, OnChannelMessage
                // when pendingFlag is set, and OnChannelData otherwise.
                if (kexState != 4) {
                    return false;
                }
                channel = GetChannelFromMessage(packet, true);
                if (channel != null) {
                    if (channel.GetPendingWindow() > 0) {
                        channel.SetReceiveWindow(ArrayUtil.o() + channel.GetPendingWindow() * bvh);
                    }
                    if (channel.GetReadThreshold() > 0) {
                        channel.DispatchBuffered(packet.ReadBlock());
                    } else if (channel.GetRequiredLength() > 0 || channel.GetDelimiter().Length > 0) {
                        channel.ProcessDelimited(packet.ReadBlock());
                    } else if (channel.pendingFlag) {
                        channel.OnChannelMessage(packet);
                    } else {
                        OnChannelData(channel, packet);
                    }
                }
                break;
            case 93:
                channel = GetChannelFromMessage(packet, false);
                if (channel != null) {
                    OnWindowAdjust(channel, packet.ReadInt32());
                }
                break;
            case 98:
                channel = GetChannelFromMessage(packet, true);
                if (channel != null) {
                    string requestType = packet.ReadString();
                    bool wantReply = packet.ReadBool();
                    bool[] accepted = new bool[1];
                    bool isKeepAlive = StringUtil2.Gd(requestType, "keepalive@openssh.com");
                    if (puttyCompatible && StringUtil2.Gd(requestType, "winadj@putty.projects.tartarus.org")) {
                        rekeyThreshold = 0L;
                    } else if (isKeepAlive) {
                        accepted[0] = true;
                    } else {
                        OnChannelRequest(channel, requestType, packet, accepted);
                    }
                    if (wantReply) {
                        PacketBuffer3 reply = null;
                        if (accepted[0]) {
                            reply = CreatePacket(99);
                        } else {
                            reply = CreatePacket(100);
                        }
                        reply.WriteInt32(channel.GetChannelNumber());
                        channel.SendMessage(reply);
                    }
                    if (accepted[0] && !isKeepAlive) {
                        OnChannelRequestReply(channel, requestType, packet);
                    }
                }
                break;
            case 95:
                channel = GetChannelFromMessage(packet, true);
                if (channel != null) {
                    OnChannelExtendedData(channel, packet);
                }
                break;
            case 96:
                channel = GetChannelFromMessage(packet, false);
                if (channel != null) {
                    this.LogInfo("Reached end of data channel [" + channel.GetChannelName() + "].");
                    OnChannelEof(channel);
                }
                break;
            case 20:
                // A KEXINIT that arrives after completion means the peer started a rekey, so ours
                // is sent back first. Any state other than 0 or 4 is a protocol error, 13003.
                if (kexState == 4) {
                    this.LogInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
                    this.SendKexInit();
                } else if (kexState != 0) {
                    string unexpectedKexInit = "Received unexpected message SSH_MSG_KEXINIT during kex exchange.";
                    throw new EdiException(13003, unexpectedKexInit);
                }
                ReadAlgorithmList(packet);
                kexState = 1;
                break;
            case 21:
                System.Collections.IEnumerator openChannels;
                if (kexState != 3) {
                    string unexpectedNewKeys = "Received unexpected message SSH_MSG_NEWKEYS.";
                    throw new EdiException(13003, unexpectedNewKeys);
                }
                OnNewKeysReceived();
                if (sendLocalKeys) {
                    this.OnLocalKeysReady();
                }
                this.LogInfo("Key exchange complete.");
                if (channelOpenAllowed && serverCompressionAlgorithm.Equals("zlib@openssh.com")) {
                    this.EnableCompression();
                }
                kexState = 4;
                bytesSinceRekey = 0L;
                UpdateChannelsFlags(2);
                openChannels = DictionaryUtil.C(channels.Values);
                while (openChannels.MoveNext()) {
                    SshChannel openChannel = (SshChannel)openChannels.Current;
                    if (openChannel.GetRemoteWindow() <= 0) {
                        this.SendChannelWindowAdjust(openChannel);
                    }
                }
                ProcessQueuedPackets();
                break;
            case 97:
                // A CHANNEL_CLOSE from the peer runs CloseChannel on our side, removes the channel
                // from the table by its local id and then raises OnChannelClosed.
                channel = GetChannelFromMessage(packet, false);
                if (channel != null) {
                    this.CloseChannel(channel);
                    channels.Remove(string.Concat(channel.GetLocalId()));
                    this.LogInfo("SSH channel [" + channel.GetChannelName() + "] closed.");
                    OnChannelClosed(channel);
                }
                break;
            case 1:
                int reasonCode = packet.ReadInt32();
                string description = packet.ReadString();
                packet.ReadString();
                this.LogInfo(string.Concat(new object[]{"Disconnected: [", reasonCode, "] ", description}));
                this.U(false, false);
                break;
            // Peer-initiated opens are ignored (queued) until channelOpenAllowed. Afterwards the
            // new channel sits at nextChannelId. When the open was refused, no channel exists
            // under that id, so GetChannel throws 1021, the error goes to sF, and the ready hook
            // is skipped.
            case 90:
                if (!channelOpenAllowed) {
                    return false;
                }
                HandleChannelOpen(packet);
                try {
                    channel = this.GetChannel(string.Concat(nextChannelId));
                    if (this.GetChannelIdleTimeout() > 0) {
                        channel.SetPendingWindow(this.GetChannelIdleTimeout());
                        channel.SetReceiveWindow(ArrayUtil.o() + channel.GetPendingWindow() * bvh);
                    }
                } catch (EdiException ex) {
                    sF(ex);
                }
                if (channel != null) {
                    this.OnChannelReady(channel);
                }
                break;
            case 2:
            case 4:
                // IGNORE and DEBUG are dropped silently, except during a strict key exchange
                // before completion, where they throw 1024.
                if (remoteStrictKex && kexState != 4) {
                    string unexpectedIgnore = "Received unexpected message SSH_MSG_IGNORE.";
                    throw new EdiException(1024, unexpectedIgnore);
                }
                break;
            case 80:
                int requestStart = packet.GetPosition();
                string globalRequest = packet.ReadString();
                bool globalWantReply = packet.ReadBool();
                // A keep-alive global request is answered with REQUEST_FAILURE (82) when a reply
                // is wanted. Any other global request has its read position restored and is
                // declined, so a reader finds the packet unread.
                if (StringUtil2.Gd(globalRequest, "keepalive@openssh.com")) {
                    if (globalWantReply) {
                        PacketBuffer3 failure = CreatePacket(82);
                        SendPacket(failure);
                    }
                } else {
                    packet.SetPosition(requestStart);
                    return false;
                }
                break;
            case 7:
                // EXT_INFO is accepted only after completion. Of its name and value pairs, only
                // "server-sig-algs" is kept, and it is logged at level 2 or above.
                if (kexState != 4) {
                    string unexpectedExtInfo = "Received unexpected message SSH_MSG_EXT_INFO.";
                    throw new EdiException(13003, unexpectedExtInfo);
                }
                int extensionCount = packet.ReadInt32();
                for (int extensionIndex = 0; extensionIndex < extensionCount; extensionIndex++) {
                    string extensionName = packet.ReadString();
                    string extensionValue = packet.ReadString();
                    if (extensionName.Equals("server-sig-algs")) {
                        remoteSignatureAlgorithms = extensionValue;
                        if (logLevel >= 2) {
                            string[] signatureAlgorithms = StringUtil2.M(remoteSignatureAlgorithms, ",", true);
                            WriteLog(2, "Reading remote enabled public key signature algorithms: \r\n        " + StringUtil2.GT(signatureAlgorithms, ",\r\n        "));
                        }
                    }
                }
                break;
            default:
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replays packets queued during key exchange in order. It stops at the first packet
        /// DispatchPacket declines, unless that packet is REQUEST_FAILURE (82). The finally removes
        /// the head on every pass, including the pass that stops the loop.
        /// </summary>
        private void ProcessQueuedPackets() {
            lock (syncRoot) {
                while (packetQueue.Count > 0) {
                    try {
                        PacketBuffer3 packet = (PacketBuffer3)packetQueue[0];
                        if (!DispatchPacket(packet) && GetMessageType(packet) != 82) {
                            return;
                        }
                    } finally {
                        packetQueue.RemoveAt(0);
                    }
                }
            }
        }
        protected internal void EnableCompression() {
            decompressor = new Inflater();
            decompressBuffer = new byte[65536];
            decompressorHeaderRead = false;
            compressor = new DefaultDeflater();
            compressBuffer = new byte[65536];
            compressorHeaderWritten = false;
            if (pendingReceiveBuffer.U() > 0) {
                OnDataReceived(pendingReceiveBuffer.g(), false);
                pendingReceiveBuffer.x();
            }
            eF(true);
        }
        /// <summary>
        /// Appends received bytes to inBuffer. AEAD ciphers take everything not yet processed.
        /// Other ciphers decrypt in place only whole blocks, so with a 16-byte block and 37 pending
        /// bytes, 32 are decrypted and 5 wait. A failed copy becomes 1015, and a failed decrypt
        /// also becomes 1015.
        /// </summary>
        private void ReadAndDecrypt(byte[] data, int offset, int count) {
            try {
                ArrayUtil.C(data, offset, inBuffer, inReadCount, count);
            } catch (System.Exception ex) {
                string message = "Packet processing failed: " + EdiException.J(ex);
                throw new EdiException(ex, 1015, message);
            }
            inReadCount += count;
            if (IsInboundAead()) {
                inDecryptedCount += ((PacketCipher)decryptor).TransformPacket(inboundCounter, inBuffer, inDecryptedCount, inReadCount - inDecryptedCount, inBuffer, inDecryptedCount);
                return;
            }
            if (decryptor != null) {
                int blockBytes = (inReadCount - inDecryptedCount) / decryptBlockSize * decryptBlockSize;
                if (blockBytes > 0) {
                    try {
                        inDecryptedCount += TransformWithCounter(decryptor, inboundCounter, inBuffer, inDecryptedCount, blockBytes, inBuffer, inDecryptedCount);
                    } catch (System.Exception decryptError) {
                        string decryptMessage = "Packet decryption failed: " + EdiException.J(decryptError);
                        throw new EdiException(1015, decryptMessage);
                    }
                }
            }
        }
        /// <summary>
        /// Feeds raw bytes through the receive state machine; one call may finish several packets
        /// or only part of one. Nothing is processed while Lj() is true. Any exception, including a
        /// bad length or a failed MAC check, goes to vQ as an EdiException and is not rethrown to
        /// the caller.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool buffered) {
            try {
                if (logDebug) {
                    LogDebugMessage(string.Concat(new object[]{"Received ", data.Length, " bytes:\r\n", HexDump(data)}));
                    LogDebugMessage(string.Concat(new object[]{"Parameters:\r\n  SingleLineMode:  ", Lj().ToString(), "\r\n  ProcessState:    ", readState, "\r\n  InRead:          ", inReadCount, "\r\n  InDecrypted:     ", inDecryptedCount, "\r\n  InPacketLength:  ", inPacketLength, "\r\n  BlockSize:       ", decryptBlockSize, "\r\n  InMacLength:     ", inMacLength, "\r\n  InMacIndex:      ", inMacIndex, "\r\n"}));
                }
                if (Lj()) {
                    return;
                }
                int remaining = data.Length;
                int offset = 0;
                while (remaining > 0) {
                    int count = 0;
                    // At the start of a packet all counters reset. ETM packets start their MAC
                    // with the sequence number and read a clear length (state 4), and other
                    // packets read an encrypted header block (state 1).
                    if (readState == 0) {
                        inMacIndex = 0;
                        inDecryptedCount = 0;
                        inReadCount = 0;
                        inPacketLength = 0;
                        if (inEncryptThenMac) {
                            if (inMac != null) {
                                inMac.Initialize();
                                byte[] sequence = StringUtil2.Tx(inSequence);
                                inMac.TransformBlock(sequence, 0, sequence.Length, sequence, 0);
                            }
                            readState = 4;
                        } else {
                            readState = 1;
                        }
                    }
                    // The 4 length bytes of an ETM packet are not encrypted, so they count as both
                    // read and decrypted and go into the MAC. HashAlgorithm.TransformBlock also
                    // copies them into inBuffer. The buffer is then replaced with one of exactly
                    // the packet length.
                    if (readState == 4) {
                        int headerCount = System.Math.Min(4 - inReadCount, remaining);
                        if (inUmac != null) {
                            inUmac.AddRandomEntropy(data, offset, headerCount);
                            ArrayUtil.C(data, offset, inBuffer, inReadCount, headerCount);
                        } else if (inMac != null) {
                            inMac.TransformBlock(data, offset, headerCount, inBuffer, inReadCount);
                        }
                        inReadCount += headerCount;
                        inDecryptedCount += headerCount;
                        remaining -= headerCount;
                        offset += headerCount;
                        if (inReadCount < 4) {
                            continue;
                        }
                        inPacketLength = StringUtil2.GM(inBuffer, 0) + 4;
                        if (logDebug) {
                            LogDebugMessage(string.Concat(new object[]{"ETM Header Read(", inReadCount, ") bytes, Packet Length: ", inPacketLength}));
                        }
                        CheckInboundPacketLength(inPacketLength);
                        byte[] packetBuffer = new byte[inPacketLength];
                        ArrayUtil.C(inBuffer, 0, packetBuffer, 0, 4);
                        inBuffer = packetBuffer;
                        readState = 2;
                    } else if (readState == 1) {
                        int headerSize = IsInboundAead() ? 4 : decryptBlockSize;
                        count = System.Math.Min(remaining, headerSize - inReadCount);
                        ReadAndDecrypt(data, offset, count);
                        offset += count;
                        remaining -= count;
                        if (inReadCount < headerSize) {
                            continue;
                        }
                        if (IsInboundAead()) {
                            inPacketLength = ((PacketCipher)decryptor).GetBufferLength();
                        } else {
                            inPacketLength = StringUtil2.GM(inBuffer, 0) + 4;
                        }
                        if (logDebug) {
                            LogDebugMessage(string.Concat(new object[]{"Header Read(", inReadCount, ") bytes, Decrypted(", inDecryptedCount, ") bytes:\r\n", HexDump(inBuffer, 0, inReadCount), "\r\nPacket Length: ", inPacketLength}));
                        }
                        CheckInboundPacketLength(inPacketLength);
                        if (inPacketLength > inBuffer.Length) {
                            byte[] grown = new byte[inPacketLength];
                            ArrayUtil.C(inBuffer, 0, grown, 0, inReadCount);
                            inBuffer = grown;
                        }
                        readState = 2;
                    }
                    // In ETM mode the MAC covers the ciphertext, so the body is fed to it before
                    // ReadAndDecrypt decrypts it. The loop leaves and waits for more input until
                    // the full inPacketLength has arrived.
                    if (readState == 2) {
                        count = System.Math.Min(remaining, inPacketLength - inReadCount);
                        if (inEncryptThenMac) {
                            if (inUmac != null) {
                                inUmac.AddRandomEntropy(data, offset, count);
                            } else if (inMac != null) {
                                inMac.TransformBlock(data, offset, count, data, offset);
                            }
                        }
                        ReadAndDecrypt(data, offset, count);
                        offset += count;
                        remaining -= count;
                        if (logDebug) {
                            LogDebugMessage(string.Concat(new object[]{"Body Read(", inReadCount, ") bytes, Decrypted(", inDecryptedCount, ") bytes:\r\n", HexDump(inBuffer, 0, inReadCount)}));
                        }
                        if (inReadCount < inPacketLength) {
                            continue;
                        }
                        readState = 3;
                    }
                    // Collects the MAC, which may be split across calls, into inMacBuffer. With
                    // inMacLength 0, the index test below passes at once.
                    if (inMacLength > 0) {
                        count = System.Math.Min(remaining, inMacLength - inMacIndex);
                        ArrayUtil.C(data, offset, inMacBuffer, inMacIndex, count);
                        inMacIndex += count;
                        offset += count;
                        remaining -= count;
                    }
                    if (inMacIndex >= inMacLength) {
                        // In non-ETM mode both checks cover the decrypted packet. The HMAC is
                        // restarted with the sequence number for this, while the ETM MAC was fed
                        // during reading. A mismatch in any of the first inMacLength bytes throws
                        // 1015 naming the sequence number.
                        if (inUmac != null) {
                            if (!inEncryptThenMac) {
                                inUmac.AddRandomEntropy(inBuffer, 0, inPacketLength);
                            }
                            inUmac.ReseedRandom(StringUtil2.TT(inSequence));
                            if (!ByteBuilder.bP(inUmac.GetRandomBytes(), inMacBuffer)) {
                                string umacMessage = string.Concat("SSH packet verification failed: UMAC mismatch (sequence number ", inSequence, ").");
                                throw new EdiException(1015, umacMessage);
                            }
                        } else if (inMac != null) {
                            byte[] expectedMac;
                            if (!inEncryptThenMac) {
                                inMac.Initialize();
                                byte[] sequence = StringUtil2.Tx(inSequence);
                                inMac.TransformBlock(sequence, 0, sequence.Length, sequence, 0);
                                inMac.TransformBlock(inBuffer, 0, inPacketLength, inBuffer, 0);
                            }
                            inMac.TransformFinalBlock(EmptyBytes.hmj, 0, 0);
                            expectedMac = CryptoFactory.S(inMac);
                            for (int i = 0; i < inMacLength; i++) {
                                if (expectedMac[i] != inMacBuffer[i]) {
                                    string hmacMessage = string.Concat("SSH packet verification failed: HMAC mismatch (sequence number ", inSequence, ").");
                                    throw new EdiException(1015, hmacMessage);
                                }
                            }
                        }
                        inSequence++;
                        // The payload starts after the length and padding-length bytes and ends
                        // before the padding and, for AEAD, the 16-byte tag. With inPacketLength
                        // 32, padding 10 and no tag, 17 bytes remain.
                        byte[] payload = StringUtil2.a(inBuffer, 5, inPacketLength - 5 - (inBuffer[4] & 255) - (IsInboundAead() ? 16 : 0));
                        int payloadOffset = 0;
                        if (decompressor != null) {
                            int decompressedLength;
                            // The first compressed payload must start with a valid zlib header:
                            // method 8 in the low nibble, a first byte no higher than 127, no
                            // preset dictionary bit (32), and (first * 256 + second) divisible by
                            // 31. The zlibHeader bytes 120 and 156 pass, because 120 & 15 = 8, 156
                            // & 32 = 0 and 30876 = 31 * 996.
                            if (!decompressorHeaderRead) {
                                string headerError = null;
                                int compressionMethod = payload[payloadOffset++] & 255;
                                int flags = payload[payloadOffset++] & 255;
                                if ((compressionMethod & 15) != 8) {
                                    headerError = "Unsupported compression algorithm, or stream is not in zlib format.";
                                } else if (compressionMethod > 127) {
                                    headerError = "Unsupported LZ77 window size.";
                                } else if ((flags & 32) == 32) {
                                    headerError = "Dictionaries are not supported.";
                                } else if (((compressionMethod << 8) + flags) % 31 != 0) {
                                    headerError = "FCHECK value is incorrect.";
                                }
                                if (headerError != null) {
                                    throw new EdiException(1016, headerError);
                                }
                                decompressorHeaderRead = true;
                            }
                            decompressor.C(payload, payloadOffset, payload.Length - payloadOffset);
                            decompressedLength = 0;
                            // Output is drained until decompressor.h() reports 0, and
                            // decompressBuffer grows by 65536 each time it fills.
                            do {
                                if (decompressBuffer.Length == decompressedLength) {
                                    byte[] grownBuffer = new byte[decompressedLength + 65536];
                                    ArrayUtil.C(decompressBuffer, 0, grownBuffer, 0, decompressedLength);
                                    decompressBuffer = grownBuffer;
                                }
                                decompressedLength += decompressor.k(decompressBuffer, decompressedLength, decompressBuffer.Length - decompressedLength);
                            } while (decompressor.h() > 0);
                            payload = StringUtil2.a(decompressBuffer, 0, decompressedLength);
                        }
                        // readState is reset before dispatch, so a handler that sends or waits
                        // does not see a half-finished receive state. ReadByte consumes the type
                        // so handlers read the fields next. Declined messages are queued, and
                        // DictionaryUtil.Y(syncRoot) runs after every message.
                        readState = 0;
                        PacketBuffer3 message = new PacketBuffer3(payload);
                        message.ReadByte();
                        LogPacket(message, false);
                        if (!DispatchPacket(message)) {
                            packetQueue.Add(message);
                        }
                        DictionaryUtil.Y(syncRoot);
                        if (packetQueue.Count > 0 && serverCompressionAlgorithm.Equals("zlib@openssh.com") && GetMessageType(message) == 52) {
                            if (remaining > 0) {
                                pendingReceiveBuffer.S(data, offset, data.Length);
                            }
                            eF(false);
                            return;
                        }
                        // Only the receive path starts a threshold rekey, and only when the
                        // threshold is above 0 and no send or rekey is running. It marks the rekey
                        // and sends our KEXINIT, and SendKexInit returns kexState to 0.
                        if (kexState == 4) {
                            bytesSinceRekey += inPacketLength;
                            if (bytesSinceRekey >= rekeyThreshold && rekeyThreshold > 0L && !rekeyInProgress && !this.sendInProgress) {
                                rekeyInProgress = true;
                                kexState = 4;
                                this.LogInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
                                this.SendKexInit();
                            }
                        }
                    }
                }
            } catch (System.Exception ex) {
                vQ(ex as EdiException ?? new EdiException(ex));
            }
        }
        /// <summary>
        /// Accepts lengths from 5 up to the larger of maxWindowSize and maxPacketSize plus 65536.
        /// With the defaults that is 1048576 + 65536 = 1114112. Anything outside throws 1015 before
        /// a buffer is sized from the value.
        /// </summary>
        private void CheckInboundPacketLength(int length) {
            long limit = (long)System.Math.Max(System.Math.Max(maxWindowSize, maxPacketSize), 0) + 65536L;
            if (length < 5 || length > limit) {
                throw new EdiException(1015, string.Concat("SSH packet verification failed: invalid packet length ", length, "."));
            }
        }
        private bool IsOutboundAead() {
            return encryptor is PacketCipher;
        }
        private bool IsInboundAead() {
            return decryptor is PacketCipher;
        }
        /// <summary>
        /// The names for which ReadAlgorithmList sets the MAC to "none" and DeriveKeys skips MAC
        /// keys.
        /// </summary>
        private bool IsAeadCipher(string algorithm) {
            return algorithm.Equals("aes128-gcm@openssh.com") || algorithm.Equals("aes256-gcm@openssh.com") || algorithm.Equals("chacha20-poly1305@openssh.com");
        }
        /// <summary>
        /// Returns a copy of a USERAUTH_REQUEST with the password bytes replaced by '*' (42), used
        /// only for log output. Requests with no method, or with a method other than "password",
        /// return the original array unchanged.
        /// </summary>
        private byte[] MaskPassword(byte[] data, int start) {
            byte[] copy = new byte[data.Length];
            ArrayUtil.C(data, 0, copy, 0, copy.Length);
            PacketBuffer3 reader = new PacketBuffer3(copy);
            reader.ReadBytes(start);
            reader.ReadByte();
            reader.ReadString();
            reader.ReadString();
            if (reader.GetRemaining() == 0) {
                return data;
            }
            if (!reader.ReadString().Equals("password")) {
                return data;
            }
            reader.ReadBool();
            for (int length = reader.ReadInt32(), i = 0; i < length; i++) {
                copy[reader.GetPosition() + i] = 42;
            }
            return copy;
        }
        /// <summary>
        /// Packet lines appear only above level 1, and level 3 adds a byte dump.
        /// </summary>
        private void LogPacket(PacketBuffer3 packet, bool outgoing) {
            if (logLevel > 1) {
                this.XA(logLevel, DescribePacket(packet, outgoing, logLevel == 3), "Info");
            }
        }
        /// <summary>
        /// At level 2 or above, writes the five negotiation lists one name per line. Only the local
        /// list also adds the signature algorithms.
        /// </summary>
        private void LogAlgorithms(bool local, string[] kexList, string[] hostKeyList, string[] cipherList, string[] macList, string[] compressionList) {
            if (logLevel >= 2) {
                string text = local ? "Local Algorithms: " : "Remote Algorithms: ";
                text = text + "\r\n    Key exchange algorithms: \r\n        " + StringUtil2.GT(kexList, ",\r\n        ");
                text = text + "\r\n    Server host key algorithms: \r\n        " + StringUtil2.GT(hostKeyList, ",\r\n        ");
                text = text + "\r\n    Encryption algorithms: \r\n        " + StringUtil2.GT(cipherList, ",\r\n        ");
                text = text + "\r\n    MAC algorithms: \r\n        " + StringUtil2.GT(macList, ",\r\n        ");
                text = text + "\r\n    Compression algorithms: \r\n        " + StringUtil2.GT(compressionList, ",\r\n        ");
                if (local) {
                    string[] signatureList = StringUtil2.Gx(GetSignatureAlgorithmList(), ",");
                    text = text + "\r\n    Public key signature algorithms: \r\n        " + StringUtil2.GT(signatureList, ",\r\n        ");
                }
                WriteLog(2, text);
            }
        }
        /// <summary>
        /// The type byte is at offset 5 for outgoing packets and 0 for incoming ones.
        /// USERAUTH_REQUEST bytes are masked before any dump. During a GSS key exchange, types 30
        /// to 34, 40 and 41 get GSS names instead.
        /// </summary>
        private string DescribePacket(PacketBuffer3 packet, bool outgoing, bool includeBytes) {
            ByteBuffer2 text = new ByteBuffer2();
            int typeIndex = outgoing ? 5 : 0;
            byte[] bytes = packet.GetBuffer();
            if (bytes[typeIndex] == 50) {
                bytes = MaskPassword(bytes, typeIndex);
            }
            string typeName = "Unknown";
            switch (bytes[typeIndex]) {
            case 1:
                typeName = "SSH_MSG_DISCONNECT";
                break;
            case 2:
                typeName = "SSH_MSG_IGNORE";
                break;
            case 3:
                typeName = "SSH_MSG_UNIMPLEMENTED";
                break;
            case 4:
                typeName = "SSH_MSG_DEBUG";
                break;
            case 5:
                typeName = "SSH_MSG_SERVICE_REQUEST";
                break;
            case 6:
                typeName = "SSH_MSG_SERVICE_ACCEPT";
                break;
            case 7:
                typeName = "SSH_MSG_EXT_INFO";
                break;
            case 20:
                typeName = "SSH_MSG_KEXINIT";
                break;
            case 21:
                typeName = "SSH_MSG_NEWKEYS";
                break;
            case 30:
                typeName = "SSH_MSG_KEXDH_INIT";
                break;
            case 31:
                typeName = "SSH_MSG_KEXDH_REPLY";
                break;
            case 32:
                typeName = "SSH_MSG_KEX_DH_GEX_INIT";
                break;
            case 33:
                typeName = "SSH_MSG_KEX_DH_GEX_REPLY";
                break;
            case 34:
                typeName = "SSH_MSG_KEX_DH_GEX_REQUEST";
                break;
            case 50:
                typeName = "SSH_MSG_USERAUTH_REQUEST";
                break;
            case 51:
                typeName = "SSH_MSG_USERAUTH_FAILURE";
                break;
            case 52:
                typeName = "SSH_MSG_USERAUTH_SUCCESS";
                break;
            case 53:
                typeName = "SSH_MSG_USERAUTH_BANNER";
                break;
            case 60:
                typeName = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)";
                break;
            case 61:
                typeName = "SSH_MSG_USERAUTH_INFO_RESPONSE";
                break;
            case 63:
                typeName = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
                break;
            case 64:
                typeName = "SSH_MSG_USERAUTH_GSSAPI_ERROR";
                break;
            case 65:
                typeName = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
                break;
            case 66:
                typeName = "SSH_MSG_USERAUTH_GSSAPI_MIC";
                break;
            case 80:
                typeName = "SSH_MSG_GLOBAL_REQUEST";
                break;
            case 81:
                typeName = "SSH_MSG_REQUEST_SUCCESS";
                break;
            case 82:
                typeName = "SSH_MSG_REQUEST_FAILURE";
                break;
            case 90:
                typeName = "SSH_MSG_CHANNEL_OPEN";
                break;
            case 91:
                typeName = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
                break;
            case 92:
                typeName = "SSH_MSG_CHANNEL_OPEN_FAILURE";
                break;
            case 93:
                typeName = "SSH_MSG_CHANNEL_WINDOW_ADJUST";
                break;
            case 94:
                typeName = "SSH_MSG_CHANNEL_DATA";
                break;
            case 95:
                typeName = "SSH_MSG_CHANNEL_EXTENDED_DATA";
                break;
            case 96:
                typeName = "SSH_MSG_CHANNEL_EOF";
                break;
            case 97:
                typeName = "SSH_MSG_CHANNEL_CLOSE";
                break;
            case 98:
                typeName = "SSH_MSG_CHANNEL_REQUEST";
                break;
            case 99:
                typeName = "SSH_MSG_CHANNEL_SUCCESS";
                break;
            case 100:
                typeName = "SSH_MSG_CHANNEL_FAILURE";
                break;
            }
            if (kexAlgorithm.Length > 0 && AlgorithmNames.IsGssKeyExchange(kexAlgorithm)) {
                switch (bytes[typeIndex]) {
                case 30:
                    typeName = "SSH_MSG_KEXGSS_INIT";
                    break;
                case 31:
                    typeName = "SSH_MSG_KEXGSS_CONTINUE";
                    break;
                case 32:
                    typeName = "SSH_MSG_KEXGSS_COMPLETE";
                    break;
                case 33:
                    typeName = "SSH_MSG_KEXGSS_HOSTKEY";
                    break;
                case 34:
                    typeName = "SSH_MSG_KEXGSS_ERROR";
                    break;
                case 40:
                    typeName = "SSH_MSG_KEXGSS_GROUPREQ";
                    break;
                case 41:
                    typeName = "SSH_MSG_KEXGSS_GROUP";
                    break;
                }
            }
            if (bytes[typeIndex] == 94 && !logChannelData) {
                includeBytes = false;
            }
            // Pads the type number to three columns: type 5 gets two spaces, type 20 one, type 100
            // none.
            string spacing = bytes[typeIndex] >= 100 ? "" : bytes[typeIndex] >= 10 ? " " : "  ";
            text.l("[SSH] %s packet type (%d)%s%s.", new object[]{outgoing ? "Outgoing" : "Incoming", bytes[typeIndex], spacing, typeName});
            if (includeBytes) {
                text.x("\r\n");
                text.Qd(bytes, typeIndex, bytes.Length - typeIndex);
            }
            return text.f();
        }
        /// <summary>
        /// Writes only when logDebug is true, adds a trailing CRLF if missing, and prefixes
        /// "[Debug] ".
        /// </summary>
        private void LogDebugMessage(string message) {
            if (logDebug) {
                if (!message.EndsWith("\r\n", System.StringComparison.Ordinal)) {
                    message += "\r\n";
                }
                LogMessage("[Debug] " + message);
            }
        }
        private string HexDump(byte[] data) {
            return HexDump(data, 0, data.Length);
        }
        /// <summary>
        /// Writes 16 bytes per line, each followed by a space, and never reads past the end of data
        /// even when count asks for more.
        /// </summary>
        private string HexDump(byte[] data, int start, int count) {
            TextBuffer2 text = new TextBuffer2();
            int index = start;
            int end = System.Math.Min(data.Length, start + count);
            while (index < end) {
                for (int column = 0; column < 16 && index < end; column++, index++) {
                    text.Py(StringUtil2.h((long)data[index], 1, true));
                    text.Py(" ");
                }
                text.Py("\r\n");
            }
            return text.S();
        }
        /// <summary>
        /// Messages at level 1, shown unless logLevel is 0 or below.
        /// </summary>
        public void LogInfo(string message) {
            WriteLog(1, message);
        }
        /// <summary>
        /// The level check applies only to XA through LogWithLevel. LogMessage receives every
        /// message whatever the level.
        /// </summary>
        public void WriteLog(int level, string message) {
            this.LogWithLevel(level, message, "Info");
            LogMessage(message);
        }
        public void LogWithLevel(int level, string message, string category) {
            if (level > logLevel) {
                return;
            }
            this.XA(level, message, category);
        }
        /// <summary>
        /// Returns false when StringUtil2.TQ is true for the name, and otherwise true only for the
        /// two x509v3 signing names.
        /// </summary>
        protected internal static bool IsX509Algorithm(string algorithm) {
            if (StringUtil2.TQ(algorithm)) {
                return false;
            }
            return StringUtil2.Gd(algorithm, "x509v3-sign-rsa") || StringUtil2.Gd(algorithm, "x509v3-sign-dss");
        }
        /// <summary>
        /// After a disconnect, kexState goes back to 0, so IsKeyExchangeComplete is false and
        /// senders wait or fail until a new exchange runs.
        /// </summary>
        public override void OnDisconnected(int code, string description) {
            base.OnDisconnected(code, description);
            keepAliveMissed = 0;
            kexState = 0;
        }
        public override void OnTimeoutReset(int code, string description) {
            base.OnTimeoutReset(code, description);
            keepAliveMissed = 0;
        }
        /// <summary>
        /// Tries once more to flush leftover bytes and clears status bit 4 on every channel,
        /// raising OnChannelReady for channels that have no status bits left.
        /// </summary>
        public override void OnSessionClosing() {
            UpdateChannelsFlags(1);
        }
        /// <summary>
        /// Default hooks do nothing; subclasses override them to handle EOF, extended data and
        /// channel readiness.
        /// </summary>
        protected internal virtual void OnChannelEof(SshChannel channel) {
        }
        protected internal virtual void OnChannelExtendedData(SshChannel channel, PacketBuffer3 packet) {
        }
        protected internal virtual void OnChannelReady(SshChannel channel) {
        }
        /// <summary>
        /// The two zlib header bytes written once before the first compressed outgoing packet. They
        /// meet the header checks that OnDataReceived applies to received streams.
        /// </summary>
        private static byte[] zlibHeader = new byte[]{120, 156};
    }
}
