/*
 * Keeps the settings for key generation, keyring file names and logging, owns a KeyRingCollection
 * and a current PgpKey, and relays key, subkey, signature, passphrase, message and error
 * notifications to an optional IPgpEventSink. The constructor applies defaults, passes itself to
 * keyring.P, and binds the current key to itself as both context and passphrase provider, so
 * SelectKey and passphrase prompts on that key come back here. ProcessSetting walks a chain of
 * name comparisons that either returns a value as text or stores one, and hands any name it does
 * not match to the base class. OnKeyFound, OnSubkeyFound and OnSignatureFound each write a detail
 * log line, pass a formatted key id to the sink and write a tab-separated line to records, while
 * logLevel gates messages at 1 for info, 2 for detail and 3 for trace.
 */
namespace OAuthClient {
    internal sealed class PgpConfiguration : PgpOperationContext
    {
        private ByteBuffer statusText = new ByteBuffer();

        /// <summary>
        /// Never null once the constructor has run, because SetCurrentKey swaps a null argument for
        /// an empty PgpKey; every key stored here is bound to this object as context and passphrase
        /// provider.
        /// </summary>
        private PgpKey currentKey;

        /// <summary>
        /// Starts at 1024 in SetDefaults, and ApplyFipsDefaults raises it to 2048 only while it
        /// still holds exactly 1024.
        /// </summary>
        private int publicKeyLength;

        private int dsaSubkeyLength;

        private int keyUsage;

        private int subkeyUsage;

        private int keyValidityTime;

        /// <summary>
        /// Compared with 1 by LogInfo, with 2 by LogDetail, LogPackets, LogPacketDump and
        /// LogKeyDescription, and with 3 by LogTrace, so 0 or any negative value silences all of
        /// them; IsLogLevelEnabled exposes the same comparison.
        /// </summary>
        private int logLevel;

        private bool importAllKeys;

        private bool autoSelectDsaHashAlgorithm;

        private bool createRsaSubkeyForEncrypt;

        private bool allowEmptyPassword;

        private bool unnamedOption;

        private int revocationCode;

        private int keySelectionMethod;
    
        /// <summary>
        /// Stays null when the constructor's sink argument does not implement IPgpEventSink, in
        /// which case every Notify method and ReportError do nothing.
        /// </summary>
        private IPgpEventSink eventSink;

        /// <summary>
        /// ChangeKey and FindKey search this collection by calling k with a user id; the
        /// ContinueOnInvalidKey setting is stored here rather than in a field of this class.
        /// </summary>
        private KeyRingCollection keyring = new KeyRingCollection();

        /// <summary>
        /// Receives one tab-separated line from AppendRecord for each key, subkey or signature
        /// reported through the On methods.
        /// </summary>
        private ByteBuffer records = new ByteBuffer();

        private ByteBuffer detailText = new ByteBuffer();

        private ByteBuffer signatureHashAlgorithm = new ByteBuffer();

        /// <summary>
        /// Starts as CAST5; switching FIPS mode on through either FIPS setting turns CAST5, and
        /// only CAST5, into AES128.
        /// </summary>
        private ByteBuffer keyEncryptionAlgorithm = new ByteBuffer();

        private ByteBuffer publicKeyAlgorithm = new ByteBuffer();

        private ByteBuffer subkeyAlgorithm = new ByteBuffer();

        private ByteBuffer curve = new ByteBuffer();

        private ByteBuffer subkeyCurve = new ByteBuffer();

        /// <summary>
        /// An empty buffer means the format-dependent default name is reported; see
        /// GetPublicKeyringFile and SetPublicKeyringFile.
        /// </summary>
        private ByteBuffer publicKeyringFile = new ByteBuffer();

        /// <summary>
        /// Follows the same empty-means-default rule as publicKeyringFile, with secring.gpg and
        /// private-keys-v1.d as the defaults.
        /// </summary>
        private ByteBuffer secretKeyringFile = new ByteBuffer();

        private ByteBuffer revocationReason = new ByteBuffer();

        /// <summary>
        /// 1 selects the .gpg default names; in the getters any other value selects pubring.kbx and
        /// private-keys-v1.d, but the setters only compare against the defaults for 1 and 2, so
        /// under any other value every name is stored.
        /// </summary>
        private int keyringFormat;

        /// <summary>
        /// SetDefaults runs before the current key is created, and keySelectionMethod and
        /// keyringFormat are set last, outside SetDefaults.
        /// </summary>
        public PgpConfiguration(object sink, object owner)
            : base(owner)
        {
            if (sink is IPgpEventSink)
            {
                eventSink = (IPgpEventSink)sink;
            }
            SetDefaults();
            keyring.P(this);
            currentKey = new PgpKey();
            currentKey.SetContext(this);
            currentKey.SetPassphraseProvider(this);
            keySelectionMethod = 2;
            keyringFormat = 1;
        }

        public PgpKey GetCurrentKey()
        {
            return currentKey;
        }

        /// <summary>
        /// Rebinding context and passphrase provider on each new key keeps its SelectKey and
        /// passphrase requests routed through this configuration, whichever keyring the key came
        /// from.
        /// </summary>
        public void SetCurrentKey(PgpKey key)
        {
            currentKey = key ?? new PgpKey();
            currentKey.SetContext(this);
            currentKey.SetPassphraseProvider(this);
        }

        public int GetKeySelectionMethod()
        {
            return keySelectionMethod;
        }

        public void SetKeySelectionMethod(int method)
        {
            keySelectionMethod = method;
        }

        public int GetCurrentKeyUsageFlags()
        {
            return currentKey.GetSubkeyCount();
        }

        /// <summary>
        /// Each named branch returns the current value as text when setting.P() is true, and
        /// otherwise stores the value from setting.E(), setting.l() or setting.x() and falls
        /// through to the empty string at the end. Integers come back as decimal text and booleans
        /// as True or False through string.Concat. CurrentKeyPrimaryKeyUsageFlags, RawKeyData, the
        /// three KeyPreferred names and Revoker have only a return guarded by P(), so when P() is
        /// false they match nothing later and reach base.ProcessSetting.
        /// </summary>
        protected internal override string ProcessSetting(SettingReader setting)
        {
            if (setting.a("PublicKeyLength"))
            {
                if (setting.P())
                {
                    return string.Concat(publicKeyLength);
                }
                publicKeyLength = setting.E();
        }
            else if (setting.a("DSAPublicSubKeyLength"))
            {
                if (setting.P())
                {
                    return string.Concat(dsaSubkeyLength);
                }
                dsaSubkeyLength = setting.E();
            }
            else if (setting.a("KeyUsage"))
            {
                if (setting.P())
                {
                    return string.Concat(keyUsage);
                }
                keyUsage = setting.E();
            }
            else if (setting.a("SubkeyUsage"))
            {
                if (setting.P())
                {
                    return string.Concat(subkeyUsage);
                }
                subkeyUsage = setting.E();
            }
            else {
                // This check sits ahead of the string settings; with P() false the name skips the
                // return and passes through the later comparisons without matching any of them.
                if (setting.P() && setting.a("CurrentKeyPrimaryKeyUsageFlags"))
                {
                    return string.Concat(GetCurrentKeyUsageFlags());
                }
                if (setting.a("PublicKeySignatureHashAlgorithm"))
                {
                    if (setting.P())
                    {
                        return signatureHashAlgorithm.P();
                    }
                    signatureHashAlgorithm.B(setting.x());
                }
                else if (setting.a("KeyEncryptionAlgorithm"))
                {
                    if (setting.P())
                    {
                        return keyEncryptionAlgorithm.P();
                    }
                    keyEncryptionAlgorithm.B(setting.x());
                }
                else if (setting.a("PublicKeyAlgorithm"))
                {
                    if (setting.P())
                    {
                        return publicKeyAlgorithm.P();
                    }
                    publicKeyAlgorithm.B(setting.x());
                }
                else if (setting.a("SubKeyAlgorithm"))
                {
                    if (setting.P())
                    {
                        return subkeyAlgorithm.P();
                    }
                    subkeyAlgorithm.B(setting.x());
                }
                else if (setting.a("Curve"))
                {
                    if (setting.P())
                    {
                        return curve.P();
                    }
                    curve.B(setting.x());
                }
                else if (setting.a("SubkeyCurve"))
                {
                    if (setting.P())
                    {
                        return subkeyCurve.P();
                    }
                    subkeyCurve.B(setting.x());
                }
                else if (setting.a("KeyValidityTime"))
                {
                    if (setting.P())
                    {
                        return string.Concat(keyValidityTime);
                    }
                    keyValidityTime = setting.E();
                }
                else {
                    if (setting.a("RawKeyData") && setting.P())
                    {
                        // A fresh buffer is filled on every read, so the text always reflects the
                        // keyring and current key at that moment.
                        ByteBuffer rawData = new ByteBuffer();
                        WriteRawKeyData(rawData);
                        return rawData.P();
                    }
                    if (setting.a("ImportAllKeys"))
                    {
                        if (setting.P())
                        {
                            return string.Concat(importAllKeys);
                        }
                        importAllKeys = setting.l();
                    }
                    else if (setting.a("PublicKeyringFile"))
                    {
                        if (setting.P())
                        {
                            return GetPublicKeyringFile();
                        }
                        SetPublicKeyringFile(setting.x());
                    }
                    else if (setting.a("SecretKeyringFile"))
                    {
                        if (setting.P())
                        {
                            return GetSecretKeyringFile();
                        }
                        SetSecretKeyringFile(setting.x());
                    }
                    else if (setting.a("VersionHeader"))
                    {
                        if (setting.P())
                        {
                            return PgpUtilities.q();
                        }
                        // VersionHeader is handled by static PgpUtilities calls, not by a field of
                        // this object.
                        PgpUtilities.c(setting.x());
                    }
                    else if (setting.a("KeyIdLength"))
                    {
                        if (setting.P())
                        {
                            return string.Concat(PgpUtilities.fqe);
                        }
                        // Only 8 is kept as given, and any other number, such as 16 or 0, is
                        // stored as 4. PgpUtilities.fqe is a static field, so the value is shared
                        // by every PgpConfiguration in the process.
                        PgpUtilities.fqe = setting.E() == 8 ? 8 : 4;
                    }
                    else {
                        if (setting.a("KeyPreferredSymmetricAlgorithms") && setting.P())
                        {
                            ByteBuffer symmetricPrefs = new ByteBuffer();
                            this.GetCurrentKey().WriteSecretKeyData(symmetricPrefs);
                            return PgpUtilities.EG(11, symmetricPrefs.u());
                        }
                        if (setting.a("KeyPreferredHashAlgorithms") && setting.P())
                        {
                            ByteBuffer hashPrefs = new ByteBuffer();
                            this.GetCurrentKey().WriteHashPrefs(hashPrefs);
                            return PgpUtilities.EG(21, hashPrefs.u());
                        }
                        if (setting.a("KeyPreferredCompressionAlgorithms") && setting.P())
                        {
                            ByteBuffer compressionPrefs = new ByteBuffer();
                            this.GetCurrentKey().WriteCompressionPrefs(compressionPrefs);
                            return PgpUtilities.EG(22, compressionPrefs.u());
                        }
                        if (setting.a("LogLevel"))
                        {
                            if (setting.P())
                            {
                                return string.Concat(logLevel);
                            }
                            logLevel = setting.E();
                        }
                        else if (setting.a("PreferredSymmetricAlgorithms"))
                        {
                            if (setting.P())
                            {
                                return StringUtil.bY(StringUtil.W(8, PgpUtilities.B()));
                            }
                            // The text is turned into a byte array that is passed to PgpUtilities
                            // together with its full length. None of the three preference lists is
                            // kept in a field of this object.
                            byte[] symmetricIds = StringUtil.r(8, StringUtil.aC(setting.x()));
                            PgpUtilities.c(symmetricIds, symmetricIds.Length);
                        }
                        else if (setting.a("PreferredHashAlgorithms"))
                        {
                            if (setting.P())
                            {
                                return StringUtil.bY(StringUtil.W(8, PgpUtilities.N()));
                            }
                            byte[] hashIds = StringUtil.r(8, StringUtil.aC(setting.x()));
                            PgpUtilities.E(hashIds, hashIds.Length);
                        }
                        else if (setting.a("PreferredCompressionAlgorithms"))
                        {
                            if (setting.P())
                            {
                                return StringUtil.bY(StringUtil.W(8, PgpUtilities.j()));
                            }
                            byte[] compressionIds = StringUtil.r(8, StringUtil.aC(setting.x()));
                            PgpUtilities.D(compressionIds, compressionIds.Length);
                        }
                        else if (setting.a("AutoSelectDSASignatureHashAlgorithm") || setting.a("EnsureValidDSASignatureHashAlgorithm"))
                        {
                            if (setting.P())
                            {
                                return string.Concat(autoSelectDsaHashAlgorithm);
                            }
                            autoSelectDsaHashAlgorithm = setting.l();
                        }
                        else if (setting.a("CreateRsaSubkeyForEncrypt"))
                        {
                            if (setting.P())
                            {
                                return string.Concat(createRsaSubkeyForEncrypt);
                            }
                            createRsaSubkeyForEncrypt = setting.l();
                        }
                        else if (setting.a("AllowEmptyPassword"))
                        {
                            if (setting.P())
                            {
                                return string.Concat(allowEmptyPassword);
                            }
                            allowEmptyPassword = setting.l();
                        }
                        else if (setting.a(""))
                        {
                            if (setting.P())
                            {
                                return string.Concat(unnamedOption);
                            }
                            unnamedOption = setting.l();
                        }
                        else {
                            if (setting.a("Revoker") && setting.P())
                            {
                                return this.GetCurrentKey().GetPublicKeyText();
                            }
                            if (setting.a("RevocationCode"))
                            {
                                if (setting.P())
                                {
                                    return string.Concat(this.GetCurrentKey().GetKeyPacketCount());
                                }
                                revocationCode = setting.E();
                            }
                            else if (setting.a("RevocationReason"))
                            {
                                if (setting.P())
                                {
                                    return this.GetCurrentKey().GetSecretKeyText();
                                }
                                revocationReason.B(setting.x());
                            }
                            else if (setting.a("UseFipsCompliantAlgorithms"))
                            {
                                if (setting.P())
                                {
                                    return string.Concat(PgpUtilities.i());
                                }
                                PgpUtilities.E(setting.l());
                                // AES128 replaces the key encryption algorithm only when
                                // PgpUtilities.i() is true after the change and the value is still
                                // CAST5. Other chosen algorithms are kept, and turning the mode
                                // off leaves the value as it is.
                                if (PgpUtilities.i() && keyEncryptionAlgorithm.q("CAST5"))
                                {
                                    keyEncryptionAlgorithm.B("AES128");
                                }
                            }
                            else if (setting.a("UseFIPSCompliantAPI"))
                            {
                                if (setting.P())
                                {
                                    // Reads of this name are answered entirely by the base class.
                                    return base.ProcessSetting(setting);
                                }
                                // The base handler runs only when the requested boolean differs
                                // from ConfigBase.gwl, so repeating the current value changes
                                // nothing. ApplyFipsDefaults follows only if ConfigBase.gwl is
                                // true afterwards, and switching off restores nothing.
                                if (ConfigBase.gwl != setting.l())
                                {
                                    base.ProcessSetting(setting);
    						        if (ConfigBase.gwl) ApplyFipsDefaults();
                                }
                            }
                            else if (setting.a("ContinueOnInvalidKey"))
                            {
                                if (setting.P())
                                {
                                    return string.Concat(keyring.c());
                                }
                                keyring.t(setting.l());
                            }
                            else if (setting.a("KeySelectionMethod"))
                            {
                                if (setting.P())
                                {
                                    return string.Concat(GetKeySelectionMethod());
                                }
                                SetKeySelectionMethod(setting.E());
                            }
                            else if (setting.a("KeyringFormat"))
                            {
                                if (setting.P())
                                {
                                    return string.Concat(keyringFormat);
                                }
                                // Changing the format later affects what the keyring file getters
                                // report only while no explicit file name is stored.
                                keyringFormat = setting.E();
                            }
                            else
                            {
                                // Every name not matched above, including writes aimed at the
                                // read-only names, is left to the base class.
                                return base.ProcessSetting(setting);
                            }
                        }
                    }
                }
            }
            // Every store falls through to here, so writes always return the empty string.
            return "";
        }

        /// <summary>
        /// Its only caller is the constructor. It sets SHA256 as the signature hash algorithm,
        /// CAST5 as the key encryption algorithm, RSA with 1024 bits for the public key, 365 for
        /// keyValidityTime and info-level logging, and turns importAllKeys,
        /// autoSelectDsaHashAlgorithm and createRsaSubkeyForEncrypt on.
        /// </summary>
        private void SetDefaults()
        {
            signatureHashAlgorithm.B("SHA256");
            keyEncryptionAlgorithm.B("CAST5");
            publicKeyAlgorithm.B("RSA");
            subkeyAlgorithm.o();
            curve.o();
            statusText.o();
            records.o();
            detailText.o();
            publicKeyringFile.o();
            secretKeyringFile.o();
            publicKeyLength = 1024;
            dsaSubkeyLength = 0;
            keyUsage = 15;
            subkeyUsage = 12;
            keyValidityTime = 365;
            logLevel = 1;
            importAllKeys = true;
            autoSelectDsaHashAlgorithm = true;
            createRsaSubkeyForEncrypt = true;
            allowEmptyPassword = false;
            unnamedOption = true;
            revocationCode = 0;
            revocationReason.o();
        }

        /// <summary>
        /// Only values still at their defaults are adjusted: CAST5 becomes AES128 and a 1024-bit
        /// length becomes 2048, while a length already set to 3072 or 512 stays as it is.
        /// </summary>
        private void ApplyFipsDefaults()
        {
            if (keyEncryptionAlgorithm.q("CAST5"))
            {
                keyEncryptionAlgorithm.B("AES128");
            }
            if (publicKeyLength == 1024)
            {
                publicKeyLength = 2048;
            }
        }

        /// <summary>
        /// Writes a separator-headed keyring section and then a key section; currentKey.ToString
        /// produces the verbose dump with both the public and the secret parts.
        /// </summary>
        private void WriteRawKeyData(ByteBuffer target)
        {
            target.S("=Keyring====================\r\n");
            target.S(keyring.ToString());
            if (currentKey != null)
            {
                target.S("=Key====================\r\n");
                target.S(currentKey.ToString());
            }
        }

        /// <summary>
        /// Zero fields write nothing, not even the line end. Tabs go only between consecutive
        /// fields, so three fields give field0, tab, field1, tab, field2 and then CRLF.
        /// </summary>
        private void AppendRecord(PathSegments fields)
        {
            if (fields.c() <= 0)
            {
                return;
            }
            for (int index = 0; index < fields.c(); index++)
            {
                records.N(fields.Y(index), fields.W(index));
                if (index < fields.c() - 1)
                {
                    records.u('\t');
                }
            }
            records.S("\r\n");
        }

        /// <summary>
        /// An empty stored name yields the default for keyringFormat: pubring.gpg for 1 and
        /// pubring.kbx for any other value.
        /// </summary>
        private string GetPublicKeyringFile()
        {
            if (publicKeyringFile.N() == 0)
            {
                if (keyringFormat == 1)
                {
                    return "pubring.gpg";
                }
                return "pubring.kbx";
            }
            return publicKeyringFile.P();
        }

        /// <summary>
        /// If E gives 0 for fileName against the current format's default name, publicKeyringFile
        /// is cleared instead of set, so the getter keeps following keyringFormat. With format 1,
        /// pubring.gpg is dropped, but pubring.kbx is stored and is still returned after a switch
        /// to format 2.
        /// </summary>
        private void SetPublicKeyringFile(string fileName)
        {
            if (keyringFormat == 1 && E("pubring.gpg", fileName) == 0 || (keyringFormat == 2 && E("pubring.kbx", fileName) == 0))
            {
                publicKeyringFile.o();
            }
            else
            {
                publicKeyringFile.B(fileName);
            }
        }

        /// <summary>
        /// Like GetPublicKeyringFile, an empty stored name gives secring.gpg for format 1 and
        /// private-keys-v1.d for any other value.
        /// </summary>
        private string GetSecretKeyringFile()
        {
            if (secretKeyringFile.N() == 0)
            {
                if (keyringFormat == 1)
                {
                    return "secring.gpg";
                }
                return "private-keys-v1.d";
            }
            return secretKeyringFile.P();
        }

        /// <summary>
        /// Applies the same rule as SetPublicKeyringFile: a name that E matches against the current
        /// format's default is cleared rather than stored.
        /// </summary>
        private void SetSecretKeyringFile(string fileName)
        {
            if (keyringFormat == 1 && E("secring.gpg", fileName) == 0 || (keyringFormat == 2 && E("private-keys-v1.d", fileName) == 0))
            {
                secretKeyringFile.o();
            }
            else
            {
                secretKeyringFile.B(fileName);
            }
        }

        /// <summary>
        /// Searches only this configuration's keyring and, unlike ChangeKey, writes no log line,
        /// throws nothing of its own and leaves the current key alone.
        /// </summary>
        public override PgpKey FindKey(string userId)
        {
            return keyring.k(userId);
        }

        /// <summary>
        /// A miss logs error 114 through LogError, which also reaches the sink, and then throws,
        /// leaving the current key unchanged. A hit replaces the current key and rebinds it to this
        /// object.
        /// </summary>
        public override void ChangeKey(string userId)
        {
            ByteBuffer message = new ByteBuffer();
            message.B("Changing current key to \"");
            message.S(userId);
            message.S("\"");
            LogInfo(message.P());
            PgpKey key = keyring.k(userId);
            if (key == null)
            {
                LogError(114, PgpUtilities.Ek(114));
                throw new CryptoException(114, PgpUtilities.Ek(114));
            }
            LogInfo("Finished changing key");
            SetCurrentKey(key);
        }

        /// <summary>
        /// The one-element passphrase array is the same object the caller holds, so a sink handler
        /// that replaces element 0 hands its answer back to PgpKey.WritePassphrase, which reads
        /// passphrase[0] after this returns.
        /// </summary>
        public override void RequestPassphrase(string userId, string keyId, string[] passphrase)
        {
            OnPassphraseTrial(userId, keyId, passphrase);
        }

        /// <summary>
        /// Forwarding to OnSubkeyFound means each reported subkey is logged, sent to the sink and
        /// recorded.
        /// </summary>
        public override void ReportSubkey(string keyId, string fingerprint, string algorithm, int keyLength, string curveName, int keyFlags, string usage, string creationTime, string expirationTime, bool revoked)
        {
            OnSubkeyFound(keyId, fingerprint, algorithm, keyLength, curveName, keyFlags, usage, creationTime, expirationTime, revoked);
        }

        /// <summary>
        /// Forwarding to OnSignatureFound means each reported signature is logged, sent to the sink
        /// and recorded.
        /// </summary>
        public override void ReportSignature(string userId, string issuerKeyId, string issuerUserId, string algorithm, string curveName, string hashAlgorithm, string creationTime, int signatureClass, int validity)
        {
            OnSignatureFound(userId, issuerKeyId, issuerUserId, algorithm, curveName, hashAlgorithm, creationTime, signatureClass, validity);
        }

        public override void LogInfo(string message)
        {
            if (logLevel >= 1)
            {
                NotifyMessage(message);
            }
        }

        public override void LogDetail(string message)
        {
            if (logLevel >= 2)
            {
                NotifyMessage(message);
            }
        }

        public override void LogTrace(string message)
        {
            if (logLevel >= 3)
            {
                NotifyMessage(message);
            }
        }

        /// <summary>
        /// Packet listings need level 2, and at level 3 the verbose flag passed to PacketPrinter.q
        /// becomes true.
        /// </summary>
        public override void LogPackets(DirEntryList packets)
        {
            if (logLevel >= 2)
            {
                ByteBuffer text = new ByteBuffer();
                PacketPrinter.q(text, packets, logLevel >= 3);
                NotifyMessage(text.P());
            }
        }

        /// <summary>
        /// At level 3 and above the packet's full ToString is sent; level 2 sends ly() instead.
        /// </summary>
        public override void LogPacketDump(PacketPrinter packet)
        {
            if (logLevel >= 2)
            {
                NotifyMessage((logLevel >= 3) ? packet.ToString() : packet.ly());
            }
        }

        /// <summary>
        /// Needs level 2, and at level 3 Describe is called with verbose set to true.
        /// </summary>
        public override void LogKeyDescription(PgpKey key, bool includePublic, bool includeSecret)
        {
            if (logLevel >= 2)
            {
                NotifyMessage(key.Describe(logLevel >= 3, includePublic, includeSecret));
            }
        }

        /// <summary>
        /// Lets callers skip building expensive text when the level is too low, using the same
        /// comparison as the Log methods.
        /// </summary>
        public override bool IsLogLevelEnabled(int level)
        {
            return logLevel >= level;
        }

        /// <summary>
        /// The detail-level log line shows the raw issuer key id, while the sink and the record get
        /// the id after it passes through PgpUtilities.t. A class outside 16 to 19 or a validity
        /// outside 1 to 3 leaves the text between the quotes empty. The record holds nine fields in
        /// the same order as the NotifySignature arguments.
        /// </summary>
        protected internal void OnSignatureFound(string userId, string issuerKeyId, string issuerUserId, string algorithm, string curveName, string hashAlgorithm, string creationTime, int signatureClass, int validity)
        {
            ByteBuffer formattedKeyId = new ByteBuffer();
            PathSegments fields = new PathSegments();
            ByteBuffer message = new ByteBuffer();
            message.B("Found signature info. User id is \"");
            message.S(userId);
            message.S("\", issuer key id is \"");
            message.S(issuerKeyId);
            message.S("\", issuer user id is \"");
            message.S(issuerUserId);
            message.S("\", public key algorithm is \"");
            message.S(algorithm);
            message.S("\", curve is \"");
            message.S(curveName);
            message.S("\", hash algorithm is \"");
            message.S(hashAlgorithm);
            message.S("\", creation time is \"");
            message.S(creationTime);
            message.S("\", signature class is \"");
            switch (signatureClass)
            {
                case 16:
                    message.S("Generic Signature");
                    break;
                case 17:
                    message.S("Personal Signature");
                    break;
                case 18:
                    message.S("Casual Signature");
                    break;
                case 19:
                    message.S("Positive Signature (self-signed)");
                    break;
            }
            message.S("\", validity status is \"");
            switch (validity)
            {
                case 1:
                    message.S("Invalid");
                    break;
                case 2:
                    message.S("Valid");
                    break;
                case 3:
                    message.S("Unknown (the issuer's public key could not be found)");
                    break;
            }
            message.S("\"");
            LogDetail(message.P());
            formattedKeyId.B(issuerKeyId);
            PgpUtilities.t(formattedKeyId);
            NotifySignature(userId, formattedKeyId.P(), issuerUserId, algorithm, curveName, hashAlgorithm, creationTime, signatureClass, validity);
            fields.B(userId);
            fields.B(formattedKeyId.P());
            fields.B(issuerUserId);fields.B(algorithm);
            fields.B(curveName);fields.B(hashAlgorithm);
            fields.B(creationTime);fields.E(signatureClass);
            fields.E(validity);
            AppendRecord(fields);
        }

        /// <summary>
        /// The log line says has or no for the secret key, while the record writes True or False.
        /// The record's seven fields follow the order of the NotifyKey arguments, with the
        /// formatted key id second.
        /// </summary>
        public void OnKeyFound(string userId, string keyId, string fingerprint, bool hasSecretKey, string algorithm, int keyLength, string curveName)
        {
            ByteBuffer formattedKeyId = new ByteBuffer();
            PathSegments fields = new PathSegments();
            ByteBuffer message = new ByteBuffer();
            message.B("Found a key.  User id is \"");
            message.S(userId);
            message.S("\", key id is \"");
            message.S(keyId);
            message.S("\", fingerprint is \"");
            message.S(fingerprint);
            message.S("\", ");
            message.S(hasSecretKey ? "has" : "no");
            message.S(" secret key, public key algorithm is \"");
            message.S(algorithm);
            message.S("\", key length is \"");
            message.Y(keyLength);
            message.S("\", curve is \"");
            message.S(curveName);
            message.S("\"");
            LogDetail(message.P());
            formattedKeyId.B(keyId);
            PgpUtilities.t(formattedKeyId);
            NotifyKey(userId, formattedKeyId.P(), fingerprint, hasSecretKey, algorithm, keyLength, curveName);
            fields.B(userId);
            fields.B(formattedKeyId.P());
            fields.B(fingerprint);
            fields.B(hasSecretKey ? "True" : "False");
            fields.B(algorithm);
            fields.E(keyLength);
            fields.B(curveName);
            AppendRecord(fields);
        }

        /// <summary>
        /// Logs at detail level with the raw key id and gives the sink the id passed through
        /// PgpUtilities.t, along with the same passphrase array the caller reads afterwards.
        /// Nothing is recorded.
        /// </summary>
        public void OnPassphraseTrial(string userId, string keyId, string[] passphrase)
        {
            ByteBuffer formattedKeyId = new ByteBuffer();
            ByteBuffer message = new ByteBuffer();
            message.B("Trying passphrase for key(");
            message.S(userId);
            message.S(", id=");
            message.S(keyId);
            message.S(")");
            LogDetail(message.P());
            formattedKeyId.B(keyId);
            PgpUtilities.t(formattedKeyId);
            NotifyPassphrase(userId, formattedKeyId.P(), passphrase);
        }

        /// <summary>
        /// The usage text is logged and sent to the sink but left out of the record. The record
        /// keeps nine fields: formatted id, fingerprint, algorithm, length, curve, flags, creation
        /// time, expiration time, and revoked as True or False.
        /// </summary>
        public void OnSubkeyFound(string keyId, string fingerprint, string algorithm, int keyLength, string curveName, int keyFlags, string usage, string creationTime, string expirationTime, bool revoked)
        {
            ByteBuffer formattedKeyId = new ByteBuffer();
            PathSegments fields = new PathSegments();
            ByteBuffer message = new ByteBuffer();
            message.B("Found a subkey. Key id is \"");
            message.S(keyId);
            message.S("\", fingerprint is \"");
            message.S(fingerprint);
            message.S("\", public key algorithm is \"");
            message.S(algorithm);
            message.S("\", key length is \"");
            message.Y(keyLength);
            message.S("\", curve is \"");
            message.S(curveName);
            message.S("\", key flags is \"");
            message.Y(keyFlags);
            message.S("\", key usage is \"");
            message.S(usage);
            message.S("\", creation time is \"");
            message.S(creationTime);
            message.S("\", expiration time is \"");
            message.S(expirationTime);
            message.S("\", revoked is \"");
            message.S(revoked ? "True" : "False");
            message.S("\"");
            LogDetail(message.P());
            formattedKeyId.B(keyId);
            PgpUtilities.t(formattedKeyId);
            NotifySubkey(formattedKeyId.P(), fingerprint, algorithm, keyLength, curveName, keyFlags, usage, creationTime, expirationTime, revoked);
            fields.B(formattedKeyId.P());
            fields.B(fingerprint);
            fields.B(algorithm);
            fields.E(keyLength);
            fields.B(curveName);
            fields.E(keyFlags);
            fields.B(creationTime);
            fields.B(expirationTime);
            fields.B(revoked ? "True" : "False");
            AppendRecord(fields);
        }

        /// <summary>
        /// The log line, for example Error[7]: text, appears only at logLevel 1 or more, but
        /// ReportError passes the code and description to the sink at every level.
        /// </summary>
        public void LogError(int code, string description)
        {
            ByteBuffer message = new ByteBuffer();
            message.B("Error[");
            message.Y(code);
            message.S("]: ");
            message.S(description);
            LogInfo(message.P());
            ReportError(code, description);
        }

        /// <summary>
        /// PgpKey.LoadDeferredSecretKey calls this through its context, so that error reaches the
        /// sink without any log line.
        /// </summary>
        public override void ReportError(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.RU(code, description);
            }
        }

        /// <summary>
        /// Each Notify method does nothing when no IPgpEventSink was supplied, so callers need no
        /// null checks of their own.
        /// </summary>
        public void NotifySignature(string userId, string issuerKeyId, string issuerUserId, string algorithm, string curveName, string hashAlgorithm, string creationTime, int signatureClass, int validity)
        {
            if (eventSink != null)
            {
                eventSink.L(userId, issuerKeyId, issuerUserId, algorithm, curveName, hashAlgorithm, creationTime, signatureClass, validity);
            }
        }

        public void NotifyKey(string userId, string keyId, string fingerprint, bool hasSecretKey, string algorithm, int keyLength, string curveName)
        {
            if (eventSink != null)
            {
                eventSink.h(userId, keyId, fingerprint, hasSecretKey, algorithm, keyLength, curveName);
            }
        }

        public void NotifyPassphrase(string userId, string keyId, string[] passphrase)
        {
            if (eventSink != null)
            {
                eventSink.Jp(userId, keyId, passphrase);
            }
        }

        public void NotifySubkey(string keyId, string fingerprint, string algorithm, int keyLength, string curveName, int keyFlags, string usage, string creationTime, string expirationTime, bool revoked)
        {
            if (eventSink != null)
            {
                eventSink.A(keyId, fingerprint, algorithm, keyLength, curveName, keyFlags, usage, creationTime, expirationTime, revoked);
            }
        }

        /// <summary>
        /// Every Log method ends here once its level check passes.
        /// </summary>
        public void NotifyMessage(string message)
        {
            if (eventSink != null)
            {
                eventSink.pm(message);
            }
        }
    }
}
