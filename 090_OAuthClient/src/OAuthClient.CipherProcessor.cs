/*
 * Wraps a cipher engine behind a settings-driven API. The numeric algorithm id picks a cipher
 * name, and setters plus ProcessProperty gather the key, IV, modes, padding and AEAD options.
 * InitCipher turns these into engine options before any data moves. Data reaches Process either
 * straight from EncryptBytes/DecryptBytes or through ProcessStreams, which opens file, byte-array
 * or caller-supplied streams and feeds them in 256 KiB chunks. Process keeps processingState so a
 * run of non-final calls shares one cipher setup, and holds input in inputQueue so padding and
 * tags are handled on the final call. Setters for key, IV, input or paths clear that state so the
 * next call sets the cipher up again.
 */
using System;

namespace OAuthClient {
/// <summary>
/// Holds every cipher setting and all per-run state for one processor; the owner object is kept
/// only when it implements ILinkSink, which then receives progress and messages.
/// </summary>
internal class CipherProcessor:ConfigBase


	  {
        /// <summary>
        /// Fixed by the constructor; InitializeCipher maps it to algorithmName, and ids 6, 11 and
        /// 12 (rc4, chacha20, salsa20) are treated as stream ciphers by IsStreamCipher.
        /// </summary>
        private int algorithm = 0;

        /// <summary>
        /// Replaced with a new instance by InitializeCipher, set up by InitCipher for each run, and
        /// then fed data by Process.
        /// </summary>
        protected internal CryptoAlgorithm Engine = null;

        private int paddingMode = 0;

        private int cipherMode = 0;

        /// <summary>
        /// InitCipher overwrites this with aes-gcm or chacha20-poly1305 when an AEAD cipher is
        /// active, so the default key and block sizes are looked up under that name afterwards.
        /// </summary>
        private string algorithmName = "";

        /// <summary>
        /// IV as supplied by the caller, derived from a key password, or read from the front of the
        /// ciphertext when includeIv is on during decryption.
        /// </summary>
        protected internal ByteBuffer IvInput = new ByteBuffer();

        /// <summary>
        /// IV given to the engine for the current run; InitCipher refreshes it from IvInput, and on
        /// encryption with includeIv it is queued ahead of the ciphertext.
        /// </summary>
        protected internal ByteBuffer IvActive = new ByteBuffer();

        private DataStream inputStream = null;

        private DataStream outputStream = null;

        private ByteBuffer key = new ByteBuffer();

        private ByteBuffer inputData = new ByteBuffer();

        private ByteBuffer outputData = new ByteBuffer();

        private ByteBuffer inputFile = new ByteBuffer();

        private ByteBuffer outputFile = new ByteBuffer();

        private ByteBuffer keyPassword = new ByteBuffer();

        /// <summary>
        /// 0 = no cipher set up, 1 = decrypting with includeIv and still collecting IV bytes, 2 =
        /// encrypting, 3 = decrypting; the final Process call returns it to 0.
        /// </summary>
        private int processingState = 0;

        /// <summary>
        /// Stays -1 when OpenStreams cannot read the input length, which makes ReportProgress send
        /// -1 as the percentage.
        /// </summary>
        private long totalLength = 0;

        private long processedLength = 0;

        private ByteQueue outputQueue = new ByteQueue();

        private ByteQueue inputQueue = new ByteQueue();

        private bool overwrite = false;

        private long initialCounter = 0;

        private ByteBuffer additionalAuthData = new ByteBuffer();

        private ByteBuffer authTag = new ByteBuffer();

        private ByteBuffer additionalAuthDataHex = new ByteBuffer();

        private ByteBuffer authTagHex = new ByteBuffer();

        /// <summary>
        /// Key of the most recent AES-GCM encryption setup; InitCipher checks it so a key and IV
        /// pair is not used twice for GCM encryption.
        /// </summary>
        private ByteBuffer lastGcmKey = new ByteBuffer();

        private int teaVariant = 0;

        private int teaRounds = 0;

        private int xteaAlgorithm = 0;

        /// <summary>
        /// Decided per run by OpenStreams: true for a sink this class created itself, otherwise
        /// taken from closeOutputAfterProcessing.
        /// </summary>
        private bool closeOutput = false;

        private bool closeInputAfterProcessing = false;

        private bool closeOutputAfterProcessing = false;

        /// <summary>
        /// Length in bits; ResetState sets 128, and Process and InitCipher divide it by 8 to get
        /// tag bytes, e.g. 128 gives 16.
        /// </summary>
        private int authTagLength = 0;

        private int salsaVariant = 1;

        private bool chaChaAead = false;

        private int salsaRounds = 0;

        private int xtsDataUnitLength = 0;

        private long xtsInitialTweak = 0;

        private ILinkSink listener = null;

        private bool closeInput = false;

        private ByteBuffer keyPasswordAlgorithm = new ByteBuffer();

        private ByteBuffer keyPasswordSalt = new ByteBuffer();

        /// <summary>
        /// -1 after ResetState, meaning InitCipher picks the count: 10, or 10000 for HMAC digests.
        /// </summary>
        private int keyPasswordIterations = 0;

        private int blockSize = 0;

        private int keySize = 0;

        private bool includeIv = false;

        private bool includeAuthTag = false;

        /// <summary>
        /// 0 means raw bytes; IsEncoded checks for 2 only, while any nonzero value makes
        /// ProcessStreams run data through the CipherUtil encoding calls.
        /// </summary>
        private int encoding = 0;

        private bool usePlatformAes = false;

        private bool reservedFlag = false;

        /// <summary>
        /// Used as the IV length in bytes only for ChaCha20 (id 11), through GetIvSize.
        /// </summary>
        private int ivLength = 0;
        /// <summary>
        /// Order matters: InitializeCipher needs algorithm to choose algorithmName, and ResetState
        /// then clears buffers and sets run defaults such as authTagLength 128 and teaRounds 64.
        /// ResetState does not touch keyPasswordAlgorithm, includeIv, includeAuthTag, the close
        /// flags or the size fields, so the values set here survive it. An unknown algorithmId
        /// makes InitializeCipher throw error 101.
        /// </summary>
        public CipherProcessor(Object owner, Object config, int algorithmId)
            : base(config)
        {
            if (owner is ILinkSink)
            {
                listener = (ILinkSink)owner;
            }

            algorithm = algorithmId;
            this.includeIv = false;
            this.includeAuthTag = false;
            reservedFlag=false;
            usePlatformAes=false;
            this.chaChaAead = false;
            this.closeInputAfterProcessing = true;
            this.closeOutputAfterProcessing = true;
            this.blockSize = 0;
            this.keySize = 0;
            this.ivLength = 12;
            this.salsaRounds = 20;
            this.xtsDataUnitLength = 512;
            this.xtsInitialTweak = 0;

            // MD5 is the default digest for key passwords; it only matters once a key password is
            // set.
            SetKeyPasswordAlgorithm("MD5");
            InitializeCipher();
            ResetState();
            SetPaddingMode(0);
        }

        public void SetIv(byte[] value) {
            // Clearing processingState makes the next Process call run InitCipher with the new IV
            // instead of continuing the current run.
            ResetProcessingState();
            IvInput.H(value);
        }

        public void SetKey(byte[] value) {
            // Same reset as SetIv, so a new key takes effect on the next Process call.
            ResetProcessingState();
            key.H(value);
        }

        public int GetCipherMode() {

            return cipherMode;
        }

        public void SetCipherMode(int value) {

            cipherMode = value;
        }

        public int GetPaddingMode() {

            return paddingMode;
        }

        public void SetPaddingMode(int value) {

            paddingMode = value;
        }

        public int GetBlockSize() {
            // 0 means unset, so the default for the current algorithmName is returned; the value
            // is in bits, as Process and GetIvSize divide it by 8.
            if (blockSize != 0)
            {
                return blockSize;
            }
            return GetDefaultBlockSize();
        }

        public void SetBlockSize(int value) {

            blockSize = value;
        }

        public int GetKeySize() {
            // 0 means unset; InitCipher divides the result by 8 for key bytes, e.g. 256 gives 32.
            if (keySize != 0)
            {
                return keySize;
            }
            return GetDefaultKeySize();
        }

        public void SetKeySize(int value) {

            keySize = value;
        }

        public virtual int GetDefaultKeySize() {

            return CryptoAlgorithm.yP(algorithmName);
        }

        public void SetInput(byte[] value) {
            ResetProcessingState();
            inputData.H(value);
        }

        public byte[] GetOutput() {

            // Filled only by CloseStreams after a stream run whose output went to an in-memory
            // sink; EncryptBytes and DecryptBytes return their output directly and leave this
            // untouched.
            return outputData.u();
        }

        public void SetInputPath(String value) {
            ResetProcessingState();
            inputFile.B(value);
        }

        public void SetOutputPath(String value) {
            ResetProcessingState();
            outputFile.B(value);
        }

        public bool IsEncoded() {

            return encoding == 2;
        }

        public void SetEncoded(bool value) {
            // Setting false clears encoding only when it is 2, so other nonzero values set through
            // EncryptedDataEncoding remain in place.
            if (value)
            {
                encoding = 2;
            } else
            {
                if (IsEncoded()) {
                    encoding = 0;
                }

            }
        }

        public void SetOverwrite(bool value) {

            overwrite = value;
        }

        public bool GetIncludeIv() {

            return includeIv;
        }

        public void SetIncludeIv(bool value) {

            includeIv = value;
        }

        public bool GetIncludeAuthTag() {

            return includeAuthTag;
        }

        public void SetIncludeAuthTag(bool value) {

            includeAuthTag = value;
        }

        public void SetAuthTagLength(int value) {

            authTagLength = value;
        }

        public void SetKeyPassword(String value) {

            keyPassword.B(value);
        }

        public void SetTeaVariant(int value) {

            this.teaVariant = value;
            // Variants 0, 1 and 2 select xxtea, xtea and tea; any other value keeps the previous
            // algorithmName, and BuildCipherOptions reads teaVariant to choose its TEA options.
            if (this.teaVariant == 0)
            {
                algorithmName = "xxtea";
            } else
            {
                if (this.teaVariant == 1) {
                    algorithmName = "xtea";
                } else
                {
                    if (this.teaVariant == 2) {
                        algorithmName = "tea";
                    }

                }

            }

        }

        public void SetSalsaVariant(int value) {

            this.salsaVariant = value;
        }

        public int GetSalsaVariant() {

            return this.salsaVariant;
        }

        public void SetSalsaRounds(int value) {

            salsaRounds = value;
        }

        public void SetInitialCounter(long value) {

            initialCounter = value;
        }

        public long GetInitialCounter() {

            return initialCounter;
        }

        /// <summary>
        /// Defines the message digest algorithm to use for passwords.
        /// </summary>

        public void SetKeyPasswordAlgorithm(String value) {
            keyPasswordAlgorithm.B(value);
        }

        public virtual void SetAuthTag(byte[] value) {
            authTag.H(value);
        }

        public virtual byte[] GetAuthTag() {
            return authTag.u();
        }

        public void SetAuthTagHex(String value) {
            // authTag is emptied first and then filled by CipherUtil.o from the given text;
            // authTagHex is left as it is.
            authTag.o();
            CipherUtil.o(value, authTag);
        }

        public String GetAuthTagHex() {
            // For ChaCha20 with encoding 2, Process stores authTag already passed through
            // CipherUtil.E, the same call used below, so it is copied as is.
            if ((algorithm == 11) && IsEncoded()) {
                authTagHex.SL(authTag);
            }

            // The hex text is built only while authTagHex is empty, so after the first call it
            // stays until ResetState empties it.
            if ((authTagHex.N() <= 0) && (authTag.N() > 0)) {
                CipherUtil.E(authTag.u(), authTag.N(), authTagHex);
            }

            return authTagHex.P();
        }

        public void SetAdditionalAuthDataHex(String value) {
            additionalAuthDataHex.B(value);
        }

        public String GetAdditionalAuthDataHex() {
            // Builds the hex form from raw additionalAuthData only when none is set; InitCipher
            // goes the other way and fills additionalAuthData from the hex text.
            if ((additionalAuthDataHex.N() <= 0) && (additionalAuthData.N() > 0)) {
                CipherUtil.E(additionalAuthData.u(), additionalAuthData.N(), additionalAuthDataHex);
            }

            return additionalAuthDataHex.P();
        }

        /// <summary>
        /// Encrypts the configured input into the configured output.
        /// </summary>

        public void EncryptStreams() {
            // Input comes from SetInputSource if set, else SetInputPath, else SetInput; output
            // from SetOutputSink, else SetOutputPath, else an in-memory sink read through
            // GetOutput.
            this.ProcessStreams(true);
        }

        /// <summary>
        /// Decrypts the configured input into the configured output.
        /// </summary>

        public void DecryptStreams() {
            this.ProcessStreams(false);
        }

        /// <summary>
        /// Encrypt
        /// </summary>
        /// <param name="data"> the bytes to encrypt</param>
        /// <returns> byte[]</returns>

        public byte[] EncryptBytes(byte[] data, bool isFinal) {
            // With isFinal false, held-back block data and any AEAD tag stay queued for a later
            // call, so the result may be shorter than the input or empty; only the call with true
            // flushes padding and produces the tag.
            return this.Process(true, data, data.Length, isFinal);
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="data"> the bytes to decrypt</param>
        /// <returns> byte[]</returns>

        public byte[] DecryptBytes(byte[] data, bool isFinal) {
            return this.Process(false, data, data.Length, isFinal);
        }

        public virtual void Reset() {
            // Clears keys, IVs, buffers, mode and padding and closes owned streams; the algorithm
            // id, Engine and size settings stay.
            this.ResetState();
        }

        /// <summary>
        /// Used when encrypting or decrypting with BinaryData.
        /// </summary>
        /// <param name="value"> is InputStream with data to encrypt or decrypt</param>

        public void SetInputSource(DataStream value)
        {
            inputStream = value;
        }

        /// <summary>
        /// Used when encrypting or decrypting with BinaryData.
        /// </summary>
        /// <param name="value"> is OutputStream to write encrypted or decrypted data</param>

        public void SetOutputSink(DataStream value)
        {
            outputStream = value;
        }

        /// <summary>
        /// Each recognized name either returns its current value as text when setting.P() is true,
        /// or assigns from the setting and returns an empty string. Names it does not match go to
        /// ConfigBase. BlockSize is matched only for block ciphers, and IncludeIV only when the
        /// algorithm is not rc4, so for those algorithms these names fall through to the base
        /// class.
        /// </summary>
        protected internal override string ProcessProperty(SettingReader setting)
        {
            if (setting.a("CloseInputStreamAfterProcessing")) {
		if (setting.P()) {
		    return closeInputAfterProcessing.ToString() ?? "";
		}
		closeInputAfterProcessing = setting.l();
            } else if (setting.a("CloseOutputStreamAfterProcessing")) {
		if (setting.P()) {
		    return this.closeOutputAfterProcessing.ToString() ?? "";
		}
		this.closeOutputAfterProcessing = setting.l();
            } else if ((setting.a("BlockSize") && !IsStreamCipher())) {
		if (setting.P()) {
		    return this.GetBlockSize().ToString() ?? "";
		}
		this.SetBlockSize(setting.E());
	    } else if (setting.a("KeySize")) {
		if (setting.P()) {
		    return this.GetKeySize().ToString() ?? "";
		}
		this.SetKeySize(setting.E());
	    } else if ((setting.a("IncludeIV") && (algorithm != 6))) {
		if (setting.P()) {
		    return this.GetIncludeIv().ToString() ?? "";
		}
		this.SetIncludeIv(setting.l());
	    } else if (setting.a("IncludeAuthTag")) {
		if (setting.P()) {
		    return this.GetIncludeAuthTag().ToString() ?? "";
		}
		this.SetIncludeAuthTag(setting.l());
	    } else if (setting.a("TeaRounds")) {
		if (setting.P()) {
		    return this.teaRounds.ToString() ?? "";
		}
		this.teaRounds = setting.E();
	    } else if (setting.a("XTEAAlgorithm")) {
		if (setting.P()) {
		    return this.xteaAlgorithm.ToString() ?? "";
		}
		this.xteaAlgorithm = setting.E();
	    } else if (setting.a("KeyPasswordAlgorithm")) {
		if (setting.P()) {
		    return this.keyPasswordAlgorithm.P() ?? "";
		}
		this.SetKeyPasswordAlgorithm(setting.x());
	    } else if (setting.a("UseFIPSCompliantAPI")) {
		if (setting.P()) {
		    return base.ProcessProperty(setting);
		}
		base.ProcessProperty(setting);
	    } else if (setting.a("CipherMode")) {
		if (setting.P()) {
		    return this.GetCipherMode().ToString() ?? "";
		}
		this.SetCipherMode(setting.E());
	    } else if (setting.a("KeyPasswordSalt")) {
		if (setting.P()) {
		    return this.keyPasswordSalt.P() ?? "";
		}
                this.keyPasswordSalt.B(setting.x());
	    } else if (setting.a("DigestPasswordIterations") 
            || setting.a("KeyPasswordIterations")) {
		if (setting.P()) {
		    return this.keyPasswordIterations.ToString() ?? "";
		}
		this.keyPasswordIterations = setting.E();
	    } else if (setting.a("AdditionalAuthData")) {
		// Stored as hex text; InitCipher requires it to pass the CipherUtil.i hex check and
		// converts it when an AEAD cipher is set up.
		if (setting.P()) {
		    return this.GetAdditionalAuthDataHex() ?? "";
		}
		this.SetAdditionalAuthDataHex(setting.x());
	    } else if (setting.a("AuthTag")) {
		if (setting.P()) {
		    return this.GetAuthTagHex() ?? "";
		}
		this.SetAuthTagHex(setting.x());
	    } else if (setting.a("AuthTagLength")) {
		if (setting.P()) {
		    return this.authTagLength.ToString() ?? "";
		}
		this.authTagLength = setting.E();
	    } else if (setting.a("InitialCounter")) {
		if (setting.P()) {
		    return this.GetInitialCounter().ToString() ?? "";
		}
		SetInitialCounter(setting.g());
	    } else if (setting.a("IVLength")) {
		if (setting.P()) {
		    return this.ivLength.ToString() ?? "";
		}
		this.ivLength = setting.E();
	    } else if (setting.a("ChaChaAEAD")) {
		if (setting.P()) {
		    return this.chaChaAead.ToString() ?? "";
		}
		this.chaChaAead = setting.l();
	    } else if (setting.a("Salsa20Algorithm")) {
		if (setting.P()) {
		    return this.GetSalsaVariant().ToString() ?? "";
		}
		this.SetSalsaVariant(setting.E());
	    } else if (setting.a("SalsaRounds")) {
		if (setting.P()) {
		    return this.salsaRounds.ToString() ?? "";
		}
		this.SetSalsaRounds(setting.E());
	    } else if (setting.a("UsePlatformAES")) {
		if (setting.P()) {
		    return this.usePlatformAes.ToString() ?? "";
		}
		// The platform check runs before the assignment, so a refused request leaves
		// usePlatformAes unchanged, and asking for false never throws.
		if (!ConfigBase.g() && setting.l()) {
		    throw new CryptoException(702, "UsePlatformAES is not supported on this operating system.");
		}
		usePlatformAes = setting.l();
	    } else if (setting.a("XTSDataUnitLength")) {
		if (setting.P()) {
		    return this.xtsDataUnitLength.ToString() ?? "";
		}
		this.xtsDataUnitLength = setting.E();
	    } else if (setting.a("XTSInitialTweak")) {
		if (setting.P()) {
		    return this.xtsInitialTweak.ToString() ?? "";
		}
		this.xtsInitialTweak = setting.g();
	    } else if (setting.a("EncryptedDataEncoding")) {
		if (setting.P()) {
		    return this.encoding.ToString() ?? "";
		}
		// Any integer is accepted; only 2 counts for IsEncoded, while any nonzero value turns on
		// encoding in ProcessStreams.
		this.encoding = setting.E();
	    } else {
		return base.ProcessProperty(setting);
	    }
	    return "";
}

        /// <summary>
        /// Returns everything tied to one run, plus key material, mode, padding and TEA, Salsa and
        /// counter settings, to defaults. Block and key size, IV length, Salsa rounds, XTS, ChaCha
        /// AEAD, platform AES and the password digest are left alone. teaVariant goes to 0 without
        /// changing algorithmName.
        /// </summary>
        protected internal virtual void ResetState() {
            ResetProcessingState();
            inputData.o();
            outputData.o();
            inputFile.o();
            outputFile.o();
            outputQueue.i();
            inputQueue.i();
            key.o();
            IvInput.o();
            IvActive.o();
            lastGcmKey.o();
            keyPassword.o();
            keyPasswordSalt.o();
            additionalAuthData.o();
            authTag.o();
            additionalAuthDataHex.o();
            authTagHex.o();
            // Uses the close flags from the last OpenStreams, so only streams that run created, or
            // was told to close, are closed.
            CloseStreams();
            this.totalLength = this.processedLength = 0;
            authTagLength = 128;
            overwrite = false;
            this.encoding = 0;
            this.paddingMode = 0;
            this.cipherMode = 0;
            initialCounter = 0;
            this.xteaAlgorithm = 0;
            teaRounds = 64;
            this.teaVariant = 0;
            keyPasswordIterations = -1;
            salsaVariant = 1;
        }

        /// <summary>
        /// Ids 0 to 12 each map to an engine name, and any other id throws 101. For TEA (7), the
        /// name follows teaVariant, which is 0 during construction, so it starts as xxtea until
        /// SetTeaVariant changes it.
        /// </summary>
        protected internal virtual void InitializeCipher() {
            this.Engine = new CryptoAlgorithm();
            switch (algorithm) {
                case 0 :
                    algorithmName = "aes";
                    return;
                case 3 :
                    algorithmName = "des";
                    return;
                case 4 :
                    algorithmName = "idea";
                    return;
                case 5 :
                    algorithmName = "rc2";
                    return;
                case 6 :
                    algorithmName = "rc4";
                    return;
        		case 11 :
		        algorithmName = "chacha20";
    			return;
                case 8 :
                    algorithmName = "3des";
                    return;
                case 1 :
                    algorithmName = "blowfish";
                    return;
                case 9 :
                    algorithmName = "twofish";
                    return;
                case 2 :
                    algorithmName = "cast5";
                    return;
                case 7 :
                    // Only variants 0, 1 and 2 have names; anything else is reported as an
                    // unsupported algorithm.
                    if ((this.teaVariant == 0) || (this.teaVariant == 1) || (this.teaVariant == 2)) {
                        this.SetTeaVariant(this.teaVariant);
                        return;
                    }
                    throw new CryptoException(101, "Unsupported algorithm");
                case 10 :
                    algorithmName = "Rijndael";
                    return;
                case 12 :
                    algorithmName = "salsa20";
                    return;
                default :
                    throw new CryptoException(101, "Unsupported algorithm");

            }

        }

        /// <summary>
        /// Starts the engine option list with algorithm-specific entries; InitCipher appends
        /// BlockSize, FeedbackSize and XTS entries to the same buffer. TEA and Salsa20 are refused
        /// in FIPS mode.
        /// </summary>
        private ByteBuffer BuildCipherOptions() {
            ByteBuffer options = new ByteBuffer();
            if (algorithm == 7) {
                if (ConfigBase.gwl)
                {
                    throw new CryptoException("TEA is not supported in FIPS compliant mode.");
                }
                if (this.teaVariant == 0) {
                    // xxtea (variant 0) with a block size above 2048 bits rejects padding modes 0,
                    // 3 and 4, which MapPaddingMode turns into PKCS7, ANSIX923 and ISO10126.
                    if ((GetBlockSize() > 2048) && ((GetPaddingMode() == 0) || (GetPaddingMode() == 3) || (GetPaddingMode() == 4))) {
                        throw new CryptoException(119, "Invalid PaddingMode.");
                    }
                } else {
                    options.H("TeaRounds=%d,", new object[]{this.teaRounds});
                    if (this.teaVariant == 1) {
                        options.H("XTEAAlgorithm=%d,", new object[]{this.xteaAlgorithm});
                    }

                }
            } else {
                if (algorithm == 12) {
                    if (ConfigBase.gwl)
                    {
                        throw new CryptoException("Salsa20 is not supported in FIPS compliant mode.");
                    }
                    options.H("Salsa20Algorithm=%d,", new object[]{this.salsaVariant});
                    // Salsa20 rounds must be exactly 8, 12 or 20; the default is 20.
                    if ((((salsaRounds != 8) && (salsaRounds != 12)) && (salsaRounds != 20))) {
                        throw new CryptoException(130, "The number of rounds must be 8, 12, or 20.");
                    }
                    options.H("SalsaRounds=%d,", new object[]{salsaRounds});
                } else {
                    if (algorithm == 11) {
                        options.H("ChaChaInitialCounter=%lld,", new object[]{this.GetInitialCounter()});
                    }

                }

            }

            return options;
        }

        /// <summary>
        /// Output targets are checked before anything opens. Streams this method creates are marked
        /// for closing, while streams supplied by the caller follow the
        /// CloseInputStreamAfterProcessing and CloseOutputStreamAfterProcessing settings.
        /// </summary>
        private void OpenStreams() {
            totalLength = processedLength = 0;
            // Error 111 applies only to a path target, with no supplied sink, when overwrite is
            // off and CipherUtil.P is true for that path.
            if ((outputStream == null) && (outputFile.N() > 0) && !overwrite && CipherUtil.P(outputFile.P())) {
                throw new CryptoException(111, "OutputFile already exists and Overwrite is False.");
            }

            closeInput = false;
            closeOutput = false;
            bool fromFile = false;
            if (inputStream == null) {
                closeInput = true;
                if (inputFile.N() > 0) {
                    fromFile = true;
                    try {
                        inputStream = new FileReaderStream(inputFile.P());
                    } catch (System.IO.FileNotFoundException ex) {
                        // A missing input file becomes CryptoException 305, and output files
                        // become 306 below, so callers see one exception type.
                        throw new CryptoException(305, "An I/O exception has occurred: " + CryptoException.H(ex));
                    }

                } else {
                    inputStream = new ByteArraySource(inputData.u());
                }

            } else {
                this.closeInput = closeInputAfterProcessing;
            }

            try {
                // File input takes its length from the path, and other sources ask the stream; any
                // failure leaves totalLength at -1 instead of ending the run.
                if (fromFile) {
                    totalLength = CipherUtil.V(this.inputFile.P());
                } else {
                    totalLength = inputStream.vz();
                }
            } catch (Exception ) {
                totalLength = -1;
            }

            if (outputStream == null) {
                closeOutput = true;
                if (outputFile.N() > 0) {
                    try {
                        outputStream = new FileByteSink(outputFile.P());
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new CryptoException(306, "An I/O exception has occurred: " + CryptoException.H(ex));
                    }

                }
                else {
                    outputStream = new MemorySink();
                }

            } else {
                closeOutput = this.closeOutputAfterProcessing;
            }

        }

        /// <summary>
        /// Closed streams are set to null, so the next run opens new ones rather than reusing
        /// closed ones; an IOException while closing becomes error 304.
        /// </summary>
        private void CloseStreams() {
            try {
                if (closeInput && (inputStream != null)) {
                    inputStream.An();
                    inputStream = null;
                }

                if (this.closeOutput && (outputStream != null)) {
                    // For an in-memory sink, outputData is filled from the sink before it closes;
                    // this is what GetOutput later returns.
                    if (this.outputStream is MemorySink) {
                        outputData.H(((MemorySink)this.outputStream).F());
                    }
                    outputStream.An();
                    outputStream = null;
                }

            } catch (System.IO.IOException) {
                throw new CryptoException(304, "Error writing data.");
            }

        }

        /// <summary>
        /// Called once per run from Process. It validates FIPS rules, mode, padding and sizes,
        /// derives key and IV from a key password if one is set, and settles the IV. It then
        /// configures Engine for encryption or decryption. CryptographicException from the platform
        /// is wrapped in CryptoException.
        /// </summary>
        private void InitCipher(bool encrypt) {
            ValidateFipsCompliance();
            ByteBuffer options = BuildCipherOptions();
            bool isGcm = IsAesGcm();
            bool isAead = (GetAeadAlgorithm().Length > 0);
            int usePlatform = 0;
            // For AEAD, the engine name becomes aes-gcm or chacha20-poly1305, and only GCM may use
            // platform AES. Otherwise only AES (id 0) may; FIPS mode turns it off in both cases.
            if (isAead) {
                algorithmName = GetAeadAlgorithm();
                if (isGcm && !ConfigBase.gwl && usePlatformAes)
                {
                    usePlatform = 1;
                }

            } else {
                if ((algorithm == 0) && !ConfigBase.gwl && usePlatformAes)
                {
                    usePlatform = 1;
                }

            }

            // Mode 0 maps to 1 (CipherMode.CBC) and mode 1 to 2 (CipherMode.ECB); the mapped value
            // is cast to the .NET enum for the engine.
            int cipherModeValue = MapCipherMode(cipherMode);
            if (cipherModeValue < 0) {
                throw new CryptoException(101, "Invalid CipherMode.");
            }

            // MapPaddingMode returns -1 for values outside 0 to 4, which is reported here as error
            // 101.
            int paddingModeValue = MapPaddingMode(paddingMode);
            if (paddingModeValue < 0) {
                throw new CryptoException(101, "Invalid PaddingMode.");
            }

            // An explicit key size equal to the algorithm default is accepted without asking
            // CryptoAlgorithm.YE.
            if ((keySize > 0) && (keySize != GetDefaultKeySize()) && !CryptoAlgorithm.YE(algorithmName, keySize)) {
                throw new CryptoException(108, "Key size is not valid for this algorithm.");
            }

            // Only an explicit block size is checked and, when it differs from the default, passed
            // to the engine as BlockSize; the IV size for it is also applied to both IV buffers.
            if (blockSize > 0) {
                if (blockSize != GetDefaultBlockSize()) {
                    if (!CryptoAlgorithm.YQ(algorithmName, this.GetBlockSize())) {
                        throw new CryptoException(107, "Block size is not valid for this algorithm.");
                    }

                    options.H("BlockSize=%d,", new object[]{this.GetBlockSize()});
                }

                int ivSize = GetIvSize(blockSize);
                IvInput.Sn(ivSize);
                IvActive.Sn(ivSize);
            }

            try {
                // Example: keySize 256 with a 128-bit block gives 32 key bytes and 16 IV bytes;
                // under GCM the IV is 12 bytes whatever the block size.
                int keyBytes = GetKeySize() / 8;
                int ivBytes = GetIvSize(GetBlockSize());
                // With a key password, the derived bytes go into IvInput and key, so a password is
                // enough without SetKey or SetIv.
                if (keyPassword.N() > 0) {
                    byte[] derivedKey = new byte[keyBytes];
                    byte[] derivedIv = new byte[ivBytes];
                    ValidateKeyPasswordAlgorithm();
                    ByteBuffer digest = new ByteBuffer();
                    digest.B(keyPasswordAlgorithm.P());
                    digest.F("-", "");
                    digest.F("_", "");
                    digest.l();
                    int iterations = 0;
                    // With no explicit count, 10 iterations are used, or 10000 when the normalized
                    // digest name passes the HMAC test.
                    if (this.keyPasswordIterations == -1) {
                        iterations = 10;
                        if (digest.SC("HMAC") >= 0) {
                            iterations = 10000;
                        }

                    } else {
                        iterations = this.keyPasswordIterations;
                    }

                    ByteBuffer salt = new ByteBuffer();
                    // The salt is used only when it has at least two characters and CipherUtil.B
                    // accepts both of the first two; otherwise derivation runs without salt.
                    if (keyPasswordSalt.N() >= 2) {
                        if (CipherUtil.B(keyPasswordSalt.SH(0)) && CipherUtil.B(keyPasswordSalt.SH(1))) {
                            salt.H(StringUtil.r(8, keyPasswordSalt.u()));
                        }
                    }

                    // HMAC digests yield keyBytes + ivBytes in one output with the key first: for
                    // 32 and 16 that is 48 bytes, 0 to 31 for the key and 32 to 47 for the IV.
                    // Other digests go through Pbkdf1Generator, which FIPS mode refuses.
                    if (digest.SC("HMAC") >= 0) {
                        byte[] derived = CryptoAlgorithm.q(digest.P(), keyPassword.u(), salt.u(), iterations, keyBytes + ivBytes);
                        BufferCopier.H(derived, 0, derivedKey, 0, derivedKey.Length);
                        BufferCopier.H(derived, derivedKey.Length, derivedIv, 0, derivedIv.Length);
                    } else {
                        if (ConfigBase.gwl)
                        {
                            throw new CryptoException(4001, "PBKDF1 is not supported in FIPS approved mode");
                        }
                        Pbkdf1Generator generator = new Pbkdf1Generator();
                        if (salt.N() > 0) {
                            generator.M(salt.u());
                        }

                        generator.S(digest.P());
                        generator.g(keyPassword.P());
                        generator.c(iterations, derivedKey, derivedIv);
                    }

                    IvInput.P(derivedIv, ivBytes);
                    key.P(derivedKey, keyBytes);
                }

                // Runs before IvActive is refreshed from IvInput, so IvActive still holds the
                // previous run's IV; lastGcmKey is set only by GCM encryption further down.
                if ((isGcm && encrypt) && IvActive.c(IvInput.u(), IvInput.N()) && lastGcmKey.c(key.u(), key.N())) {
                    throw new CryptoException(129, "Cannot reuse IV for AES GCM encryption.");
                }

                // Checked after password derivation, so a derived key counts.
                if (key.N() <= 0) {
                    throw new CryptoException(102, "No Key specified.");
                }

                IvActive.SL(IvInput);
                // rc4, mode 1 (ECB) and mode 9 need no IV. For the rest, a missing IV is an error
                // when decrypting, while encryption calls CipherUtil.a on IvActive with ivBytes,
                // and includeIv can then carry that IV in the output.
                if ((((((algorithm != 6) && (GetCipherMode() != 1)) && (GetCipherMode() != 9)) && (IvActive.N() <= 0)))) {
                    if (!encrypt) {
                        throw new CryptoException(103, "IV must be specified.");
                    }

                    CipherUtil.a(IvActive, ivBytes);

                }

                if (IvActive.N() > 0) {
                    // ChaCha20-Poly1305 accepts only IV lengths of 8 or 12 bytes, as set through
                    // IVLength.
                    if (isAead && (algorithm == 11) && ((ivBytes != 8) && (ivBytes != 12))) {
                        throw new CryptoException(123, "Specified IV is not a valid size for this algorithm.");
                    }

                }

                // Modes 5 and 7 map to the same OFB and CFB values as 2 and 3 but with an 8-bit
                // feedback, while 2 and 3 feed back a full block.
                if ((cipherMode == 5) || (cipherMode == 7)) {
                    options.H("FeedbackSize=%d,", new object[]{8});
                } else {
                    if ((cipherMode == 2) || (cipherMode == 3)) {
                        options.H("FeedbackSize=%d,", new object[]{this.GetBlockSize()});
                    }

                }

                if (isAead) {
                    if (additionalAuthDataHex.N() > 0) {
                        if (!CipherUtil.i(additionalAuthDataHex.P())) {
                            throw new CryptoException(127, "AdditionalAuthData must be hex encoded.");
                        }

                        additionalAuthData.o();
                        CipherUtil.o(additionalAuthDataHex.P(), additionalAuthData);
                    }

                    // A negative tag length skips these checks.
                    if (authTagLength >= 0) {
                        if (isGcm) {
                            // GCM accepts 0, or 96 to 128 bits in steps of 8: 104 passes, 100 and
                            // 136 do not; ChaCha20-Poly1305 needs exactly 128.
                            if ((((authTagLength < 96) || (authTagLength > 128)) || ((authTagLength % 8) != 0)) && (authTagLength != 0)) {
                                throw new CryptoException(125, "Tag length is not valid.");
                            }

                        } else {
                            if ((algorithm == 11) && (authTagLength != 128)) {
                                throw new CryptoException(125, "Tag length is not valid.");
                            }

                        }

                    }

                    // lastGcmKey is recorded before the engine is set up, so the next GCM
                    // encryption with the same key and IV is refused by the check above.
                    if (encrypt) {
                        if (isGcm) {
                            this.lastGcmKey.B(key.P());
                        }

                        this.Engine.q(algorithmName, key.u(), IvActive.u(), false, (System.Security.Cryptography.CipherMode)cipherModeValue, (System.Security.Cryptography.PaddingMode)paddingModeValue, usePlatform, options.P());
                        Engine.a(IvActive.u(), authTagLength / 8, additionalAuthData.u());
                    } else {
                        Engine.q(algorithmName, key.u(), IvActive.u(), true, (System.Security.Cryptography.CipherMode)cipherModeValue, (System.Security.Cryptography.PaddingMode)paddingModeValue, usePlatform, options.P());
                        Engine.a(IvActive.u(), authTagLength / 8, additionalAuthData.u());
                    }

                }

                // XTS settings go to the engine as options; XTSDataUnitLength also becomes the
                // chunk size Process uses for mode 9.
                if (!isAead) {
                    if (IsAesXts()) {
                        options.H("AESXTSInitialTweak=%lld,", new object[]{xtsInitialTweak});
                        options.H("AESXTSDataUnitLength=%d,", new object[]{xtsDataUnitLength});
                    }

                    if (encrypt) {
                    Engine.q(algorithmName, key.u(), IvActive.u(), false, ((System.Security.Cryptography.CipherMode)cipherModeValue), ((System.Security.Cryptography.PaddingMode)paddingModeValue), usePlatform, options.P());
                    } else {
                        Engine.q(algorithmName, key.u(), IvActive.u(), true, ((System.Security.Cryptography.CipherMode)cipherModeValue), ((System.Security.Cryptography.PaddingMode)paddingModeValue), usePlatform, options.P());
                    }

                }

            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new CryptoException(ex);
            }

        }

        /// <summary>
        /// Returns whatever output is ready for this chunk, with the cipher set up on the first
        /// call of a run; a non-final call may return nothing while input is held back.
        /// </summary>
        private byte[] Process(bool encrypt, byte[] data, int length, bool isFinal) {
            
            int index = 0;
            int count = 0;
            int tagBytes = authTagLength / 8;
            IsAesGcm();
            bool streamCipher = IsStreamCipher();
            bool isAead = GetAeadAlgorithm().Length > 0;
            this.outputQueue.i();
            // Switching between encryption and decryption mid-run drops the old run so InitCipher
            // runs again.
            if ((this.processingState == 2) || (this.processingState == 3)) {
                if (this.processingState != (encrypt ? 2 : 3)) {
                    this.processingState = 0;
                }

            }

            // State 1 belongs to decryption only, so an encrypt call never continues IV
            // collection.
            if (encrypt && (this.processingState == 1)) {
                this.processingState = 0;
            }

            // Block size in bytes, e.g. 16 for 128 bits; under mode 9 the XTS data unit length is
            // used as is.
            int unitSize = this.GetBlockSize() / 8;
            if (GetCipherMode() == 9) {
                unitSize = xtsDataUnitLength;
            }

            int ivBytes = this.GetIvSize(this.GetBlockSize());
            byte[] result;
            if ((this.processingState == 0) || (this.processingState == 1)) {
                // Collects the leading ivBytes of ciphertext into IvInput across as many calls as
                // needed. With a 16-byte IV and calls of 10 and 30 bytes, the first returns
                // ConfigBase.Q and stays in state 1; the second advances index by 6 and passes the
                // other 24 bytes on.
                if (includeIv && !encrypt) {
                    if (this.processingState == 0) {
                        this.IvInput.o();
                        this.processingState = 1;
                    }

                    index = 0;
                    while ((this.IvInput.N() < ivBytes) && (index < length)) {
                        this.IvInput.F(data[index++]);
                    }

                    if (this.IvInput.N() < ivBytes) {
                        return ConfigBase.Q;
                    }

                    length -= index;
                    byte[] remaining = new byte[length];
                    ArrayHelper.V(data, index, remaining, 0, length);
                    data = remaining;
                }

                // Runs only once the IV is known; when encrypting with includeIv, the active IV is
                // queued ahead of the first ciphertext.
                this.InitCipher(encrypt);
                this.inputQueue.i();
                if (includeIv & encrypt) {
                    this.outputQueue.g(IvActive.u(), IvActive.N());
                }

                this.processingState = encrypt ? 2 : 3;
            }

            this.inputQueue.F(data, length);
            // With an included tag, the tag bytes are left out before holding back a unit: tag 16,
            // unit 16 and 50 queued give (34 / 16 - 1) * 16 = 16, leaving 34 for the final call.
            if (((isAead && !encrypt) && this.includeAuthTag)) {
                count = ((((inputQueue.q() - tagBytes) / unitSize) - 1) * unitSize);
            } else {
                // Stream ciphers, and mode 8 with padding 2 (PaddingMode.None), process everything
                // queued at once.
                if (streamCipher || ((GetCipherMode() == 8) && (GetPaddingMode() == 2))) {
                    count = inputQueue.q();
                } else {
                    // Block ciphers keep at least one full unit for the final call: 40 queued with
                    // 16-byte units gives (2 - 1) * 16 = 16 and 24 stay; 15 queued gives -16 and
                    // nothing runs yet.
                    count = ((inputQueue.q() / unitSize) - 1) * unitSize;
                }

            }

            if (count > 0) {
                try {
                    // The AEAD engine calls and the plain ones differ; all pass false here and
                    // true in the final step.
                    if (isAead) {
                        if (encrypt) {
                            result = Engine.q(inputQueue.g(), 0, count, false);
                        } else {
                            result = Engine.a(inputQueue.g(), 0, count, false);
                        }

                    } else {
                        if (encrypt) {
                            result = Engine.S(inputQueue.g(), 0, count, false);
                        } else {
                            result = Engine.i(inputQueue.g(), 0, count, false);
                        }

                    }

                } catch (Exception ex) {
                    throw new CryptoException(105, CryptoException.H(ex));
                }

                outputQueue.F(result, result.Length);
                inputQueue.mE(count);
            }

            if (isFinal) {
                // On AEAD decryption the tag must reach the engine at the end of the data: either
                // still in the queue (includeAuthTag) or added from the stored authTag.
                if (isAead && !encrypt) {
                    if (this.includeAuthTag) {
                        if (inputQueue.q() < tagBytes) {
                            throw new CryptoException(128, "No AuthTag found!");
                        }
                    } else {
                        if (authTag.N() > 0) {
                            // For ChaCha20 with encoding 2, the stored tag text goes through
                            // StringUtil first, matching how the encrypt path stored it.
                            if ((algorithm == 11) && IsEncoded()) {
                                inputQueue.j(StringUtil.r(8, StringUtil.aC(authTag.P())));
                            } else {
                                inputQueue.E(authTag.P());
                            }

                        } else {
                            // With no tag supplied, only a tag length of 0 lets decryption go on.
                            if (this.authTagLength > 0) {
                                throw new CryptoException(126, "AuthTag must be specified.");
                            }

                        }

                    }

                }

                count = inputQueue.q();
                try {
                    if (isAead) {
                        if (encrypt) {
                            result = Engine.q(inputQueue.g(), 0, count, true);
                        } else {
                            result = Engine.a(inputQueue.g(), 0, count, true);
                        }

                    } else {
                        if (encrypt) {
                            result = Engine.S(inputQueue.g(), 0, count, true);
                        } else {
                            result = Engine.i(inputQueue.g(), 0, count, true);
                        }

                    }

                } catch (Exception ex) {
                    // Engine error 2001 is reported as 128, Invalid cipher text; other errors keep
                    // their own code.
                    int errorCode = CryptoException.g(ex);
                    if (errorCode == 2001) {
                        throw new CryptoException(128, "Invalid cipher text.");
                    }

                    throw new CryptoException(errorCode, CryptoException.H(ex));
                }

                // The engine output ends with the tag: with a 36-byte result and 16 tag bytes,
                // bytes 20 to 35 become authTag and, without includeAuthTag, only the first 20
                // bytes are returned.
                if (isAead && encrypt) {
                    authTag.o();
                    byte[] tag = new byte[tagBytes];
                    BufferCopier.H(result, result.Length - tagBytes, tag, 0, tagBytes);
                    if ((algorithm == 11) && IsEncoded()) {
                        CipherUtil.E(tag, tagBytes, authTag);
                    } else {
                        authTag.H(tag);
                    }

                    if (!this.includeAuthTag) {
                        byte[] trimmed = new byte[result.Length - tagBytes];
                        BufferCopier.H(result, 0, trimmed, 0, result.Length - tagBytes);
                        result = trimmed;
                    }

                }

                outputQueue.j(result);
                // Back in state 0, the next call runs InitCipher again, even with the same key and
                // IV.
                ResetProcessingState();
            }

            return outputQueue.g();
        }

        private void ProcessStreams(bool encrypt) {

            // 256 KiB read buffer; each part read goes through Process with isFinal false.
            byte[] buffer = new byte[262144];
            byte[] chunk;
            int read = 0;
            OpenStreams();
            try {
                do {
                    read = inputStream.Tf(buffer);
                    if (read > 0) {
                        // Encrypted output is encoded after Process, while encoded input is
                        // decoded before it, so encoding wraps the ciphertext in both directions.
                        if (IsEncodingEnabled()) {
                            if (encrypt) {
                                byte[] processed = Process(encrypt, buffer, read, false);
                                chunk = CipherUtil.q(this.encoding, processed, 0, processed.Length);
                                outputStream.ms(chunk, 0, chunk.Length);
                            } else {
                                chunk = CipherUtil.P(this.encoding, buffer, 0, read);
                                outputStream.KJ(Process(encrypt, chunk, chunk.Length, false));
                            }

                        } else {
                            outputStream.KJ(Process(encrypt, buffer, read, false));
                        }

                    }

                    // Progress counts bytes as read, before encoding or decoding, and ignores the
                    // final read of 0.
                    this.ReportProgress(read);

                } while (read > 0);

                // Decryption that never reached state 3 saw no data, or with includeIv not even a
                // full IV, and fails with 112; rc4 is exempt.
                if (((read <= 0 && !encrypt) && (this.processingState != 3))
                && (algorithm != 6)) {
                            throw new CryptoException(112, "Input cannot be empty.");
                        }
                        // The final call with length 0 flushes held-back data, padding and any
                        // tag.
                        buffer = Process(encrypt, ConfigBase.Q, 0, true);

                if (IsEncodingEnabled() & encrypt) {
                    chunk = CipherUtil.q(this.encoding, buffer, 0, buffer.Length);
                } else {
                    chunk = buffer;
                }

                outputStream.ms(chunk, 0, chunk.Length);
            } catch (System.IO.IOException ex) {
                throw new CryptoException(104, "An I/O exception has occurred: " + CryptoException.H(ex));
            }
            finally
            {
                // Runs on failure too; CloseStreams also fills outputData when output went to
                // memory.
                CloseStreams();
            }

        }

        private void ResetProcessingState() {
            processingState = 0;
        }

        /// <summary>
        /// Maps to System.Security.Cryptography.PaddingMode: 0 gives PKCS7 (2), 1 gives Zeros (3),
        /// 2 gives None (1), 3 gives ANSIX923 (4), 4 gives ISO10126 (5), and anything else gives
        /// -1. It also resets processingState.
        /// </summary>
        private int MapPaddingMode(int value) {

            ResetProcessingState();
            int mapped = -1;
            if (value == 0) {
                mapped = 2;
            } else {
                if (value == 1) {
                    mapped = 3;
                } else {
                    if (value == 2) {
                        mapped = 1;
                    } else {
                        if (value == 3) {
                            mapped = 4;
                        } else {
                            if (value == 4) {
                                mapped = 5;
                            }

                        }

                    }

                }

            }

            return mapped;
        }

        /// <summary>
        /// Maps to CipherMode values: 0 gives CBC (1), 1 gives ECB (2), 2 and 5 give OFB (3), 3 and
        /// 7 give CFB (4), 4 gives CTS (5). 6, 8 and 9 give 0, 6 and 7, which are passed on as raw
        /// values. Unknown modes throw 101 here, and processingState is reset.
        /// </summary>
        private int MapCipherMode(int value) {

            ResetProcessingState();
            int mapped = 0;
            switch (value) {
                case 0 :
                    mapped = 1;
                    break;
                case 1 :
                    mapped = 2;
                    break;
                case 2 :
                case 5 :
                    mapped = 3;
                    break;
                case 3 :
                case 7 :
                    mapped = 4;
                    break;
                case 4 :
                    mapped = 5;
                    break;
                case 6 :
                    mapped = 0;
                    break;
                case 8 :
                    mapped = 6;
                    break;
                case 9 :
                    mapped = 7;
                    break;
                default :
                    throw new CryptoException(101, "Invalid CipherMode.");

            }

            return mapped;
        }

        /// <summary>
        /// Accepts a name that passes the hmac test together with one of ripemd160, sha1, md5,
        /// sha224, sha256, sha384 or sha512, or one that matches sha1, md5 or md2 on its own;
        /// anything else throws 101.
        /// </summary>
        private void ValidateKeyPasswordAlgorithm() {
            ByteBuffer name = new ByteBuffer();
            name.B(keyPasswordAlgorithm.P());
            name.B();
            if (name.SC("hmac") == 0) {
                if (((((((name.SC("ripemd160") >= 0) || (name.SC("sha1") >= 0)) || (name.SC("md5") >= 0)) || (name.SC("sha224") >= 0)) || (name.SC("sha256") >= 0)) || (name.SC("sha384") >= 0)) || (name.SC("sha512") >= 0)) {
                    return;
                }
            }

            if ((((name.i("sha1") || name.i("md5")) || name.i("md2")))) {
                return;
            }

            throw new CryptoException(101, "Invalid KeyPasswordAlgorithm.");
        }

        /// <summary>
        /// GCM always uses 12 bytes and ChaCha20 uses ivLength. Salsa20 uses 8 for variant 0 and 24
        /// for variant 1. Everything else, including other Salsa20 variants, uses the block size in
        /// bytes, e.g. 128 bits gives 16.
        /// </summary>
        internal int GetIvSize(int size) {

            if (IsAesGcm()) {
                return 12;
            }

            if (algorithm == 11) {
                return ivLength;
            }

            if (algorithm == 12) {
                if (this.salsaVariant == 0) {
                    return 8;
                } else {
                    if (this.salsaVariant == 1) {
                        return 24;
                    }

                }

            }

            return size / 8;
        }

        private bool IsAesGcm() {

            // Mode 6 counts as GCM only with AES (id 0); with any other algorithm it is not
            // treated as AEAD.
            return ((this.cipherMode == 6) && (algorithm == 0));
        }

        private bool IsAesXts() {

            return ((this.cipherMode == 9) && (algorithm == 0));
        }

        private String GetAeadAlgorithm() {

            // A non-empty result switches InitCipher and Process to the AEAD engine calls and tag
            // handling.
            if (IsAesGcm()) {
                return "aes-gcm";
            }

            if ((algorithm == 11) && this.chaChaAead) {
                return "chacha20-poly1305";
            }

            return "";
        }

        private bool IsEncodingEnabled() {

            return this.encoding != 0;
        }

        private bool IsStreamCipher() {

            // Stream ciphers skip block buffering in Process, and ProcessProperty does not match
            // BlockSize for them.
            return (algorithm == 6) || (algorithm == 11) || (algorithm == 12);
        }

        private int GetDefaultBlockSize() {

            return CryptoAlgorithm.yZ(this.algorithmName);
        }

        /// <summary>
        /// Does nothing when ConfigBase.gwl is false. Algorithms other than AES go through
        /// CipherUtil.W, except 3des when CryptoAlgorithm.yS(2) holds. CTS (mode 4) is refused, and
        /// a key password must use SHA1 or HMAC-SHA1/256/384/512.
        /// </summary>
        internal void ValidateFipsCompliance() {
            if (!ConfigBase.gwl)
            {
                return;
            }

            if (algorithm != 0) {
                if (algorithm != 8 || !CryptoAlgorithm.yS(2)) {
                    CipherUtil.W(this.algorithmName);
                }

            }

            if (this.cipherMode == 4) {
                throw new CryptoException(501, "CTS mode is not supported in FIPS compliant mode.");
            }

            if (((this.keyPassword.N() > 0) && !this.keyPasswordAlgorithm.q("HMAC-SHA1")) && (!this.keyPasswordAlgorithm.q("HMAC-SHA256") && (!this.keyPasswordAlgorithm.q("HMAC-SHA384") && (!this.keyPasswordAlgorithm.q("HMAC-SHA512") && !this.keyPasswordAlgorithm.q("SHA1"))))) {
                ByteBuffer message = new ByteBuffer();
                message.H("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[]{this.keyPasswordAlgorithm.P()});
                message.S("SHA1, ");
                message.S("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
                throw new CryptoException(501, message.P());
            }

        }

        /// <summary>
        /// Example: 500 of 2000 bytes gives 25 percent; results above 100 are capped, and an
        /// unknown total sends -1; reads of 0 or less are not counted.
        /// </summary>
        public virtual	void ReportProgress(long count) {
            if (count <= 0) {
                return;
            }

            processedLength += count;
            int percent = -1;
            if (totalLength > 0) {
                percent = (int)((processedLength * 100) / totalLength);
                if (percent > 100) {
                    percent = 100;
                }

            }

            OnProgress(processedLength, percent);
        }

        public override void ReportMessage(int code, String message) {
            // Passed on only when the owner given to the constructor implements ILinkSink;
            // otherwise the message is dropped.
            if (listener != null)
            {
                listener.Kp(code, message);
            }

        }

        public virtual void OnProgress(long bytesProcessed, int percent) {
            // Like ReportMessage, progress is only passed on to an ILinkSink owner.
            if (listener != null)
            {
                listener.KI(bytesProcessed, percent);
            }

        }

    }
}
