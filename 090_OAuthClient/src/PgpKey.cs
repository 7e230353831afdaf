/*
 * Wraps a public and a secret KeyPacketSet, optionally backed by its own KeyRingCollection, and
 * offers queries, signing, verification and session-key work over them. The keyring constructors
 * build a private keyring, import data, look up a user id and adopt the found key's packets, and
 * they throw when nothing matches. Most queries go through SelectKeyPacket, which prefers either
 * the secret or the public part. The secret part can be loaded lazily from a file named through
 * SetKeyringFileName on the first GetSecretKey call. A context receives key changes and load
 * errors, and a passphrase provider is asked for a passphrase before secret-key operations.
 */
namespace OAuthClient {
    internal sealed class PgpKey : PgpOperationBase
    {
        /// <summary>
        /// May be the same object as another PgpKey's after CopyFrom; GetOrCreatePublicKey fills it
        /// from the secret key when it is missing.
        /// </summary>
        private KeyPacketSet publicKey;

        /// <summary>
        /// SelectKeyPacket, HasKeyWithUserId and HasKeyWithKeyIdentifier read this field directly,
        /// while every other method goes through GetSecretKey, and only that path can trigger the
        /// deferred load.
        /// </summary>
        private KeyPacketSet secretKey;

        /// <summary>
        /// Set only by CreateKeyring. Without it, FindKey, ImportKeyRing and ImportKeyRingBytes
        /// throw code 508 and GetKeyById returns null.
        /// </summary>
        private KeyRingCollection keyring;

        private PgpOperationContext context;

        private IPassphraseProvider passphraseProvider;

        /// <summary>
        /// 0 means no deferred file, 1 a load still pending, 2 loaded, 4 that PgpUtilities.Et
        /// rejected the path, and 8 that a CryptoException occurred while loading. Only state 1
        /// makes LoadDeferredSecretKey do anything.
        /// </summary>
        private int secretKeyState;

        private ByteBuffer keyId = new ByteBuffer();

        /// <summary>
        /// Holds the user id of the last LoadKeyring, LoadKeyringBytes or keyring-based SelectKey
        /// lookup, and ResolveLookupId returns it for selection 99.
        /// </summary>
        private ByteBuffer lookupId = new ByteBuffer();

        private ByteBuffer description = new ByteBuffer();

        private ByteBuffer keyringFileName = new ByteBuffer();

        public PgpKey()
        {
            publicKey = null;
            secretKey = null;
            keyring = null;
            context = null;
            passphraseProvider = null;
            secretKeyState = 0;
        }

        public PgpKey(string keyringPath)
            : this(keyringPath, "*")
        {
        }

        /// <summary>
        /// No context exists yet, so CreateKeyring passes null to the new keyring, and a failed
        /// lookup throws out of the constructor.
        /// </summary>
        public PgpKey(string keyringPath, string userId)
        {
            LoadKeyring(keyringPath, null, null, userId);
        }

        public PgpKey(byte[] publicData, byte[] secretData, string userId)
        {
            // A null array is passed on with length 0.
            LoadKeyringBytes(publicData, publicData?.Length ?? 0, secretData, secretData?.Length ?? 0, userId);
        }

        /// <summary>
        /// Always starts a fresh keyring, replacing any earlier one, before importing and looking
        /// up userId. On a miss it throws code 114 and keeps its previous packets, although
        /// lookupId has already been changed.
        /// </summary>
        public void LoadKeyring(string keyringPath, string publicKeyring, string secretKeyring, string userId)
        {
            lookupId.B(userId);
            CreateKeyring();
            ImportKeyRing(keyringPath, publicKeyring, secretKeyring);
            PgpKey found = FindKey(userId);
            if (found == null)
            {
                throw new CryptoException(114, PgpUtilities.Ek(114));
            }
            CopyFrom(found);
        }

        public void LoadKeyringBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength, string userId)
        {
            lookupId.B(userId);
            CreateKeyring();
            ImportKeyRingBytes(publicData, publicLength, secretData, secretLength);
            PgpKey found = FindKey(userId);
            if (found == null)
            {
                throw new CryptoException(114, PgpUtilities.Ek(114));
            }
            CopyFrom(found);
        }

        public string GetLookupId()
        {
            return lookupId.P();
        }

        /// <summary>
        /// Writes nothing for an empty key. The id comes from the secret packets when present,
        /// otherwise from the public ones, and passes through PgpUtilities.t before being written.
        /// </summary>
        public void CopyPublicKeyTo(ByteBuffer target)
        {
            if (IsEmpty())
            {
                return;
            }
            ByteBuffer id = new ByteBuffer();
            SelectKeyPacket(preferSecret: true).B(id, true);
            PgpUtilities.t(id);
            target.N(id.P(), id.N());
        }

        public string GetKeyId()
        {
            return keyId.P();
        }

        public void SetKeyId(string value)
        {
            keyId.B(value);
        }

        public string GetUserId()
        {
            if (IsEmpty())
            {
                return "";
            }
            return SelectKeyPacket(preferSecret: true).S();
        }

        public int GetKeyCount()
        {
            if (IsEmpty())
            {
                return 0;
            }
            return SelectKeyPacket(preferSecret: true).o();
        }

        /// <summary>
        /// Goes through GetSecretKey, so it may load a pending deferred secret key first.
        /// </summary>
        public bool HasSecretKey()
        {
            return GetSecretKey() != null;
        }

        public bool HasPublicKey()
        {
            return publicKey != null;
        }

        public int GetSubkeyCount()
        {
            if (IsEmpty())
            {
                return 0;
            }
            return SelectKeyPacket(preferSecret: true).W(false);
        }

        public int GetPublicSubkeyCount()
        {
            if (IsEmpty())
            {
                return 0;
            }
            return SelectKeyPacket(preferSecret: false).Y();
        }

        public void WriteUserIds(ByteBuffer target)
        {
            if (!IsEmpty())
            {
                SelectKeyPacket(preferSecret: true).l(target);
            }
        }

        /// <summary>
        /// With a context, the request goes to context.ChangeKey, which in PgpConfiguration
        /// replaces that configuration's current key and leaves this object's packets as they were.
        /// With neither a context nor a keyring, nothing happens.
        /// </summary>
        public void SelectKey(string userId)
        {
            if (context != null)
            {
                context.ChangeKey(userId);
                return;
            }
            if (this.keyring != null)
            {
                lookupId.B(userId);
                PgpKey found = FindKey(userId);
                if (found == null)
                {
                    throw new CryptoException(114, PgpUtilities.Ek(114));
                }
                CopyFrom(found);
            }
        }

        public void WriteSecretKeyData(ByteBuffer target)
        {
            SelectKeyPacket(preferSecret: true).N(target);
        }

        public void WriteHashPrefs(ByteBuffer target)
        {
            SelectKeyPacket(preferSecret: true).k(target);
        }

        public void WriteCompressionPrefs(ByteBuffer target)
        {
            SelectKeyPacket(preferSecret: true).r(target);
        }

        public string GetPublicKeyText()
        {
            ByteBuffer text = new ByteBuffer();
            WritePublicKey(text);
            return text.P();
        }

        public void WritePublicKey(ByteBuffer target)
        {
            if (!IsEmpty())
            {
                SelectKeyPacket(preferSecret: false).j(target);
            }
        }

        public int GetKeyPacketCount()
        {
            if (IsEmpty())
            {
                return 0;
            }
            return SelectKeyPacket(preferSecret: false).i();
        }

        public string GetSecretKeyText()
        {
            ByteBuffer text = new ByteBuffer();
            WriteSecretKey(text);
            return text.P();
        }

        public void WriteSecretKey(ByteBuffer target)
        {
            if (!IsEmpty())
            {
                SelectKeyPacket(preferSecret: false).F(target);
            }
        }

        /// <summary>
        /// Calls GetSecretKey, so an emptiness check can trigger a pending secret key load.
        /// </summary>
        public bool IsEmpty()
        {
            if (GetSecretKey() == null)
            {
                return publicKey == null;
            }
            return false;
        }

        /// <summary>
        /// Like the other operations, this runs PrepareKeyPackets first and throws code 114 when
        /// the needed key part is missing; selection also picks the lookup id through
        /// ResolveLookupId.
        /// </summary>
        public void AddEncryptedSessionKey(byte algorithm, SymmetricCipherSpec cipher, int selection)
        {
            PrepareKeyPackets();
            if (!HasSecretKey())
            {
                throw new CryptoException(114, "The secret key is not available in the current key.");
            }
            GetSecretKey().Y(algorithm, cipher, ResolveLookupId(selection), selection);
        }

        /// <summary>
        /// A null algorithm returns quietly after the packets are prepared and before the secret
        /// key check, and the passphrase is obtained before the secret key signs.
        /// </summary>
        public void SignData(CryptoAlgorithm algorithm, byte hashAlgorithm, SignatureSpec signature, int selection, bool detached)
        {
            PrepareKeyPackets();
            if (algorithm == null)
            {
                return;
            }
            if (!HasSecretKey())
            {
                throw new CryptoException(114, "The secret key is not available in the current key.");
            }
            ByteBuffer passphrase = new ByteBuffer();
            WritePassphrase(passphrase);
            GetSecretKey().k(algorithm, hashAlgorithm, passphrase.P(), signature, ResolveLookupId(selection), selection, detached);
        }

        /// <summary>
        /// Returns false for null inputs, and when only a secret key is present the public part is
        /// derived through GetOrCreatePublicKey.
        /// </summary>
        public bool VerifySignature(SignatureSpec signature, string data, CryptoAlgorithm algorithm)
        {
            PrepareKeyPackets();
            if (signature == null || algorithm == null)
            {
                return false;
            }
            if (!HasPublicKey() && !HasSecretKey())
            {
                throw new CryptoException(114, "The public key is not available in the current key.");
            }
            return GetOrCreatePublicKey().D(signature, data, algorithm);
        }

        internal PgpKey GetKeyById(string id)
        {
            if (keyring == null)
            {
                return null;
            }
            return FindKey(id);
        }

        internal void ApplySignature(PublicKeyEncryptedSessionPacket packet)
        {
            PrepareKeyPackets();
            if (packet == null)
            {
                return;
            }
            if (!HasSecretKey())
            {
                throw new CryptoException(114, "The secret key is not available in the current key.");
            }
            ByteBuffer passphrase = new ByteBuffer();
            WritePassphrase(passphrase);
            GetSecretKey().W(packet, passphrase.P());
        }

        internal void VerifyKeySignature(PublicKeyEncryptedSessionPacket packet, int selection)
        {
            PrepareKeyPackets();
            if (packet == null)
            {
                return;
            }
            if (!HasPublicKey() && !HasSecretKey())
            {
                throw new CryptoException(114, "The public key is not available in the current key.");
            }
            GetOrCreatePublicKey().u(packet, ResolveLookupId(selection), selection);
        }

        /// <summary>
        /// The provider receives the user ids and the formatted key id, and whatever it leaves in
        /// passphrase[0] is given to the secret key and written to target.
        /// </summary>
        internal void WritePassphrase(ByteBuffer target)
        {
            PrepareKeyPackets();
            if (passphraseProvider != null)
            {
                target.B(GetKeyId());
                string[] passphrase = new string[1] { target.P() };
                ByteBuffer userId = new ByteBuffer();
                ByteBuffer keyIdText = new ByteBuffer();
                WriteUserIds(userId);
                CopyPublicKeyTo(keyIdText);
                passphraseProvider.RequestPassphrase(userId.P(), keyIdText.P(), passphrase);
                GetSecretKey().a(passphrase[0]);
                target.B(passphrase[0]);
            }
            else
            {
                GetSecretKey().a(GetKeyId());
                target.B(GetKeyId());
            }
        }

        /// <summary>
        /// Derives the public part from the secret key only once and then caches it, so
        /// HasPublicKey is true afterwards.
        /// </summary>
        internal KeyPacketSet GetOrCreatePublicKey()
        {
            if (publicKey == null && HasSecretKey())
            {
                publicKey = new KeyPacketSet();
                GetSecretKey().i(publicKey);
            }
            return publicKey;
        }

        internal void SetPublicKey(KeyPacketSet key)
        {
            publicKey = key;
        }

        /// <summary>
        /// A non-empty name arms the deferred secret key load by setting state 1, and an empty one
        /// sets 0, which turns it off.
        /// </summary>
        internal void SetKeyringFileName(string fileName)
        {
            keyringFileName.B(fileName);
            if (keyringFileName.N() > 0)
            {
                secretKeyState = 1;
            }
            else
            {
                secretKeyState = 0;
            }
        }

        /// <summary>
        /// Failed loads end in state 4 or 8 and are not retried until SetKeyringFileName is called
        /// again.
        /// </summary>
        internal KeyPacketSet GetSecretKey()
        {
            LoadDeferredSecretKey();
            return secretKey;
        }

        internal void SetSecretKey(KeyPacketSet key)
        {
            secretKey = key;
        }

        internal void SetContext(PgpOperationContext operationContext)
        {
            context = operationContext;
        }

        internal void SetPassphraseProvider(IPassphraseProvider provider)
        {
            passphraseProvider = provider;
        }

        /// <summary>
        /// This method and HasKeyWithKeyIdentifier read the fields directly, so neither test loads
        /// a pending deferred secret key.
        /// </summary>
        internal bool HasKeyWithUserId(string userId)
        {
            if (secretKey != null && secretKey.x(userId))
            {
                return true;
            }
            if (publicKey != null && publicKey.x(userId))
            {
                return true;
            }
            return false;
        }

        internal bool HasKeyWithKeyIdentifier(string identifier)
        {
            if (secretKey != null && secretKey.P(identifier))
            {
                return true;
            }
            if (publicKey != null && publicKey.P(identifier))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With preferSecret true it tries the secret part and then the public part; with false,
        /// the public part and then the secret part; with neither present it throws code 508. It
        /// reads secretKey directly, so callers such as GetUserId rely on IsEmpty having run
        /// GetSecretKey first.
        /// </summary>
        private KeyPacketSet SelectKeyPacket(bool preferSecret)
        {
            if (preferSecret && secretKey != null)
            {
                return secretKey;
            }
            if (publicKey != null)
            {
                return publicKey;
            }
            if (secretKey != null)
            {
                return secretKey;
            }
            throw new CryptoException(508, "No PGPKey.");
        }

        /// <summary>
        /// Any selection other than 99 gives "*", and 99 gives the stored lookupId.
        /// </summary>
        private string ResolveLookupId(int selection)
        {
            if (selection != 99)
            {
                return "*";
            }
            return GetLookupId();
        }

        /// <summary>
        /// Shares the other key's packet sets by reference rather than cloning them, and takes over
        /// its load state and file name. Context, passphrase provider, keyId, lookupId and keyring
        /// stay as they were.
        /// </summary>
        private void CopyFrom(PgpKey other)
        {
            SetSecretKey(other.secretKey);
            SetPublicKey(other.publicKey);
            secretKeyState = other.secretKeyState;
            keyringFileName.SL(other.keyringFileName);
        }

        /// <summary>
        /// Calls D on each packet set that exists; every signing, verification, session and
        /// passphrase method calls this first.
        /// </summary>
        private void PrepareKeyPackets()
        {
            if (publicKey != null)
            {
                publicKey.D();
            }
            if (secretKey != null)
            {
                secretKey.D();
            }
        }

        /// <summary>
        /// The path comes from publicKey.l. A CryptoException is reported to the context with code
        /// 117 and that path, and sets the state to 8; any other exception propagates and leaves
        /// the state at 1.
        /// </summary>
        private void LoadDeferredSecretKey()
        {
            if (secretKeyState != 1)
            {
                return;
            }
            ByteBuffer keyPath = new ByteBuffer();
            try
            {
                publicKey.l(keyringFileName.P(), keyPath);
                if (PgpUtilities.Et(keyPath.P()))
                {
                    secretKey = new KeyPacketSet();
                    secretKey.W(publicKey, keyPath.P(), keyringFileName.P());
                    secretKeyState = 2;
                }
                else
                {
                    secretKeyState = 4;
                }
            }
            catch (CryptoException ex)
            {
                if (context != null)
                {
                    ByteBuffer message = new ByteBuffer();
                    message.B("Failed to load GPG2 private key \"");
                    message.S(keyPath.P());
                    message.S("\". Error: ");
                    message.S(CryptoException.H(ex));
                    context.ReportError(117, message.P());
                }
                secretKeyState = 8;
            }
        }

        /// <summary>
        /// Passes the current context, which is null until SetContext has been called.
        /// </summary>
        internal void CreateKeyring()
        {
            keyring = new KeyRingCollection();
            keyring.P(context);
        }

        internal void ImportKeyRing(string keyringPath, string publicKeyring, string secretKeyring)
        {
            if (keyring == null)
            {
                throw new CryptoException(508, "keyring is null.");
            }
            keyring.Y(keyringPath, publicKeyring, secretKeyring);
        }

        internal void ImportKeyRingBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
        {
            if (keyring == null)
            {
                throw new CryptoException(508, "keyring is null.");
            }
            keyring.H(publicData, publicLength, secretData, secretLength);
        }

        internal PgpKey FindKey(string userId)
        {
            if (keyring == null)
            {
                throw new CryptoException(508, "keyring is null.");
            }
            return keyring.k(userId);
        }

        /// <summary>
        /// Empties the description buffer on each call, so the result never accumulates. It then
        /// adds the key id header and the requested secret and public sections, each printed
        /// through PacketPrinter.q with the verbose flag.
        /// </summary>
        public string Describe(bool verbose, bool includePublic, bool includeSecret)
        {
            description.o();
            description.S("[KeyId: ");
            CopyPublicKeyTo(description);
            description.S("]\r\n");
            if (includeSecret)
            {
                if (secretKey != null)
                {
                    description.S(">Secret Key:\r\n");
                    DirEntryList secretPackets = new DirEntryList();
                    KeyPacketSet.j(secretKey, false, secretPackets);
                    PacketPrinter.q(description, secretPackets, verbose);
                }
                else
                {
                    description.S(">No Secret Key\r\n");
                }
            }
            if (includePublic)
            {
                if (publicKey != null & includePublic)
                {
                    description.S(">Public Key:\r\n");
                    DirEntryList publicPackets = new DirEntryList();
                    KeyPacketSet.j(publicKey, false, publicPackets);
                    PacketPrinter.q(description, publicPackets, verbose);
                }
                else
                {
                    description.S(">No Public Key\r\n");
                }
            }
            return description.P();
        }

        /// <summary>
        /// Gives the verbose dump with both sections, which PgpConfiguration.WriteRawKeyData uses.
        /// </summary>
        public override string ToString()
        {
            return Describe(true, true, true);
        }
    }
}
