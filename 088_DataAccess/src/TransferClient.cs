/*
 * Runs the client side of a file transfer over HTTP, covering uploads in fragments, downloads to a
 * stream, a local file or memory, resumed byte ranges, optional symmetric encryption of the
 * payload, hashing of the payload, header lists and progress reporting. Public setters and
 * GetOrSetOption fill shared fields such as TargetUrl, the two streams, StartByte, Range and the
 * encryption material. A download goes through PrepareResume, StartTransfer, ExecuteRequest,
 * WriteResult and FinishTransfer, and an upload goes through ReceiveFragments. The event overrides
 * at the end forward each event to the owner and feed UpdateProgress, which turns byte counts into
 * percent events. StartTransfer or BeginProgress must arm the progress state before any event can
 * report.
 */
using System;
using System.IO;

namespace DataAccess {
    internal abstract partial class TransferClient : ComponentBase
    {
        /// <summary>
        /// ReadResponseBody compares the start of a response body with this array and skips that
        /// many bytes when it matches.
        /// </summary>
        public static byte[] Utf8Preamble = new byte[]{239,187,191}; // Byte Order Mark(BOM)
        protected internal bool AccumulatePages;
        /// <summary>
        /// Read and written through the AllowTransferEventOnly option; when true, OnData calls MM()
        /// before it forwards each data event.
        /// </summary>
        private bool allowTransferEventOnly;
        /// <summary>
        /// Holds a temporary file path for encrypted downloads: StartTransfer writes the ciphertext
        /// there and WriteResult decrypts it into the target and then deletes it.
        /// </summary>
        protected internal ByteBuffer2 DownloadTempFile = new ByteBuffer2();
        /// <summary>
        /// BeginTransfer(true) passes this value to ON, and every other reset passes 0 instead.
        /// </summary>
        protected internal long TransferredDataLimit;
        protected internal ByteBuffer2 EncryptionIV = new ByteBuffer2();
        protected internal ByteBuffer2 EncryptionKey = new ByteBuffer2();
        /// <summary>
        /// Index from 0 to 12 into the cases of CreateCipher; SetEncryptionAlgorithm enforces the
        /// same range.
        /// </summary>
        protected internal int EncryptionAlgorithm;
        /// <summary>
        /// 0 selects the KeyDeriver branch of DeriveKeyAndIv and 1 selects the PBKDF2 branch.
        /// </summary>
        protected internal int EncryptionKdf;
        protected internal ByteBuffer2 EncryptionPassword = new ByteBuffer2();
        /// <summary>
        /// Upper bound in bytes for each piece that ReadFragment produces during ReceiveFragments.
        /// </summary>
        protected internal int FragmentSize;
        protected internal TargetUrl TargetUrl = new TargetUrl();
        protected internal ByteBuffer2 Range = new ByteBuffer2();
        protected internal bool Overwrite;
        protected internal bool ProgressAbsolute;
        protected internal int ProgressStep;
        protected internal ByteBuffer2 RawRequest = new ByteBuffer2();
        protected internal ByteBuffer2 RawResponse = new ByteBuffer2();
        protected internal bool TraceEnabled;
        protected internal DataStream DownloadStream;
        /// <summary>
        /// Byte offset where an upload or a download resumes. It shifts the Range header, the
        /// progress base and the first fragment, and ReceiveFragments sets it back to 0 once the
        /// upload finishes.
        /// </summary>
        protected internal long StartByte;
        protected internal DataStream UploadStream;
        protected internal ByteBuffer2 TempPath = new ByteBuffer2();
        protected internal bool UsePlatformHash;
        protected internal bool RequestTransferred;
        /// <summary>
        /// fragmentCount and fragmentIndex are used only while ReceiveFragments runs, and they are
        /// passed to OnFragmentProgress as "n of m".
        /// </summary>
        private int fragmentCount;
        private int fragmentIndex;
        protected internal ObjectList3 RequestHeaders = new ObjectList3();
        protected internal ObjectList3 CustomHeaders = new ObjectList3();
        protected internal bool IgnoreRange;
        /// <summary>
        /// Progress phase: 0 is idle, 1 and 2 are set up by BeginProgress (first report pending,
        /// then running), and 3 and 4 are set up by StartProgress in the same way. UpdateProgress
        /// lets only direction 0 events through in states 1 and 2, and only direction 1 events in
        /// states 3 and 4.
        /// </summary>
        private int progressState;
        /// <summary>
        /// progressBase plus progressCurrent is the count of bytes done that GetPercent compares
        /// with progressTotal. A progressTotal of -1 means the size is unknown.
        /// </summary>
        private long progressBase;
        /// <summary>
        /// Last percent that was reported; ReportProgress skips updates that are smaller than
        /// ProgressStep from here. EndProgress sets it to -1, so the first 0% report always passes.
        /// </summary>
        private int lastPercent;
        private long progressCurrent;
        /// <summary>
        /// Nesting counter for BeginProgress. ResetProgress clears the state only when this counter
        /// drops to 0 or below.
        /// </summary>
        private int progressDepth;
        /// <summary>
        /// Set by Interrupt and consumed once by ThrowIfInterrupted.
        /// </summary>
        private bool interrupted;
        private long progressTotal;
        /// <summary>
        /// The owner when it implements IEventSource, otherwise null. Every On* forwarder checks
        /// for null, so without such an owner the events are dropped.
        /// </summary>
        private IEventSource eventSource;
        protected internal ByteBuffer2 AuxBuffer = new ByteBuffer2();
        /// <summary>
        /// Cached hash instance, reused by ComputeHash while hashAlgorithmName stays the same.
        /// SetPlatformHash drops it whenever the provider choice changes.
        /// </summary>
        private System.Security.Cryptography.HashAlgorithm hashAlgorithm;
        private string hashAlgorithmName;

        /// <summary>
        /// Only an owner that implements IEventSource receives the transfer events; afterwards
        /// every field is set to its default.
        /// </summary>
        public TransferClient(object owner, object context) : base(owner, context) {
            if (owner is IEventSource)
                eventSource = (IEventSource)owner;
            // The same routine runs again from ResetState, so the defaults apply both at
            // construction and after a reset.
            InitProperties();
        }

        // init property values
        private void InitProperties() {
            // Sets every option back to its default. After SetPlatformHash(true) the cached hash
            // instance is dropped only if UsePlatformHash was false before.
            AccumulatePages = true;
            TraceEnabled = false;
            DownloadStream = null;
            TransferredDataLimit = 0;
            EncryptionAlgorithm = 0;
            EncryptionKdf = 0;
            fragmentCount = 0;
            fragmentIndex = 0;
            // The default fragment is 10 * 1048576 bytes, so a 25 MB upload of 26214400 bytes is
            // sent as 3 fragments.
            FragmentSize = 10485760;
            interrupted = false;
            Overwrite = false;
            ProgressAbsolute = true;
            progressDepth = 0;
            ProgressStep = 1;
            IgnoreRange = false;
            StartByte = 0;
            UploadStream = null;
            SetPlatformHash(true);
            RequestTransferred = false;

            // Called with progressDepth at 0, ResetProgress takes the counter to -1, and
            // EndProgress then sets the fields back to idle and the depth back to 0.
            ResetProgress();
            ResetTrace();
            vt(1048576);

            hashAlgorithmName = "";
            DownloadTempFile.l();
            EncryptionIV.l();
            EncryptionKey.l();
            EncryptionPassword.l();
            TargetUrl.q();
            RequestHeaders.Clear();
            CustomHeaders.Clear();
            Range.l();
            AuxBuffer.l();
            TempPath.l();

            // Goes through the base string overload, so the base class stores this option and not
            // the SettingRequest switch below.
            base.GetOrSetOption("AlwaysFireStartTransfer=True");

            allowTransferEventOnly = false;

            TextEncoder.D("utf-8");
            TextEncoder.T("utf-8");
        }

        protected internal abstract void Dispatch(string p0, int p1, byte[] p2, int p3, bool p4);

        // public properties

        public void SetEncryptionAlgorithm(int algorithm) {
            // The accepted range 0 to 12 matches the case labels of CreateCipher one for one, so
            // its default branch is reached only when the field is assigned directly.
            if (algorithm < 0 || algorithm > 12 ) { 
                throw new EdiException(202, "Invalid encryption algorithm.");
            }
            EncryptionAlgorithm = algorithm;
        }

        public string GetEncryptionIV() {
            return EncryptionIV.f();
        }
        public void SetEncryptionIV(string value) {
            EncryptionIV.M(value);
        }
        public string GetEncryptionKey() {
            return EncryptionKey.f();
        }
        public void SetEncryptionKey(string value) {
            EncryptionKey.M(value);
        }
        public void SetEncryptionPassword(string value) {
            EncryptionPassword.M(value);
        }
        public int GetEncryptionKdf() {
            return EncryptionKdf;
        }
        public void SetEncryptionKdf(int kdf) {
            // Only the two values that DeriveKeyAndIv handles are accepted.
            if (kdf < 0 || kdf > 1) { 
                throw new EdiException(202, "Invalid KDF algorithm.");
            }
            EncryptionKdf = kdf;
        }
        public virtual int GetFragmentSize() {
            return FragmentSize;
        }
        public virtual void SetFragmentSize(int size) {
            if (size < 1 || size > int.MaxValue)  
                throw new EdiException(202,"Valid values for FragmentSize are 1 to 2147483647, inclusive.");
            FragmentSize = size;
        }
        public string GetUrl() {
            return GetUrlText();
        }
        /// <summary>
        /// When the new target gives a non-zero TargetUrl.o(), both streams are dropped.
        /// SetDownloadStream and SetUploadStream in turn call TargetUrl.q() when they get a
        /// non-null stream, so a file target and a stream displace each other.
        /// </summary>
        public void SetUrl(string url) {
            TargetUrl.q(url);
            if (TargetUrl.o() != 0) {
                SetDownloadStream(null);
                SetUploadStream(null);
            }
        }
        public string GetUrlText() {
            return TargetUrl.J();
        }
        public TargetUrl GetTarget() {
            return TargetUrl;
        }
        /// <summary>
        /// Same rule as SetUrl, but this copies from an existing TargetUrl instance through h.
        /// </summary>
        public void SetTarget(TargetUrl target) {
            TargetUrl.h(target);
            if (TargetUrl.o() != 0) {
                SetDownloadStream(null);
                SetUploadStream(null);
            }
        }
        protected internal virtual void ApplyTarget(TargetUrl target) {
        }
        public void SetOverwrite(bool value) {
            Overwrite = value;
        }
        public int GetProgressStep() {
            return ProgressStep;
        }
        public void SetProgressStep(int step) {
            // With 0, ReportProgress fires on every update; with 5, it fires only after the
            // percent has grown by at least 5 since the last report.
            if (step < 0 || step > 99) {
                throw new EdiException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
            }
            ProgressStep = step;
        }
        public void SetStartByte(long value) {
            // Negative values are clamped to 0, so StartByte > 0 always means a resumed transfer.
            StartByte = (value < 0) ? 0 : value;
        }
        public void SetRequestTransferred(bool value) {
            RequestTransferred = value;
        }
        public void SetPlatformHash(bool value) {
            // Changing the provider drops the cached hash instance, so the next ComputeHash builds
            // one from the new provider.
            if (value != UsePlatformHash) {
                hashAlgorithm = null;
                UsePlatformHash = value;
            }
        }

        /// <summary>
        /// ON(0) clears the data limit before InitProperties puts every option back to its default.
        /// </summary>
        public override void ResetState() {
            base.ResetState();
            ON(0);
            InitProperties();
        }

        /// <summary>
        /// Each option name is matched in turn with request.a. When request.S() is true the current
        /// value is returned as text; otherwise the value carried by the request is stored through
        /// the setter, which validates it, and control falls to the final return "". Names not
        /// listed here go to the base class.
        /// </summary>
        protected internal override string GetOrSetOption(SettingRequest request) {
            if (request.a("AccumulatePages"))
                if (request.S())
                    return AccumulatePages ? "True" : "False";
                else
                    AccumulatePages = request.b();
            else if (request.a("AllowTransferEventOnly"))
                if (request.S())
                    return allowTransferEventOnly ? "True" : "False";
                else
                    allowTransferEventOnly = request.b();
            else if (request.a("DownloadTempFile"))
                if (request.S())
                    return DownloadTempFile.f();
                else
                    DownloadTempFile.M(request.T());
            else if (request.a("EncryptionIV"))
                if (request.S())
                    return GetEncryptionIV();
                else
                    SetEncryptionIV(request.T());
            else if (request.a("EncryptionKey"))
                if (request.S())
                    return GetEncryptionKey();
                else
                    SetEncryptionKey(request.T());
            else if (request.a("EncryptionPasswordKDF"))
                if (request.S())
                    return GetEncryptionKdf().ToString();
                else
                    SetEncryptionKdf(request.J());
            else if (request.a("FragmentSize"))
                if (request.S())
                    return GetFragmentSize().ToString();
                else
                    SetFragmentSize(request.J());
            else if (request.a("Interrupt")) {
                // The Interrupt option acts only in the branch where request.S() is true, and it
                // changes no stored value.
                if (request.S())
                    base.Interrupt();
            } else if (request.a("ProgressAbsolute"))
                if (request.S())
                    return ProgressAbsolute ? "True" : "False";
                else
                    ProgressAbsolute = request.b();
            else if (request.a("ProgressStep"))
                if (request.S())
                    return GetProgressStep().ToString();
                else
                    SetProgressStep(request.J());
            else if (request.a("RawRequest") || request.a("FullRequest")) {
                // The trace buffers can only be read, and only while bW() is true; a set request
                // passes the check and then returns "".
                if (!bW())
                    throw new EdiException(602, "You must set TransferredRequest to On first.");
                if (request.S()) {
                    return RawRequest.f();
                }
            } else if (request.a("RawResponse") || request.a("FullResponse")) {
                if (!bW())
                    throw new EdiException(602, "You must set TransferredRequest to On first.");
                if( request.S())
                    return RawResponse.f();
            } else if (request.a("TempPath"))
                if (request.S())
                    return TempPath.f();
                else
                    TempPath.M(request.T());
            else if (request.a("TransferredDataLimit"))
                if (request.S())
                    return TransferredDataLimit.ToString();
                else
                    TransferredDataLimit = request.R();
            else if (request.a("UsePlatformHash"))
                if (request.S())
                    return UsePlatformHash ? "True" : "False";
                else
                    SetPlatformHash(request.b());
            else
                return base.GetOrSetOption(request);

            // Every branch that stores a value ends here with an empty string.
            return "";
        }

        /// <summary>
        /// The flag lets ThrowIfInterrupted stop loops in this class in addition to whatever
        /// base.Interrupt does.
        /// </summary>
        public override void Interrupt() {
            interrupted = true;
            base.Interrupt();
        }

        public void SetDownloadStream(DataStream stream) {
            DownloadStream = stream;
            if (DownloadStream != null)
                TargetUrl.q();
        }
        public void SetUploadStream(DataStream stream) {
            UploadStream = stream;
            if (UploadStream != null)
                TargetUrl.q();
        }

        protected internal void ThrowIfInterrupted() {
            // The flag is cleared before the throw, so one interrupt aborts one operation and the
            // next transfer starts without it.
            if (interrupted) {
                interrupted = false;
                throw new EdiException(301, "Interrupted.");
            }
        }

        /// <summary>
        /// Maps action codes to verbs: 1 GET, 2 POST, 3 HEAD, 5 PUT, 6 DELETE, 7 PATCH, 8 MOVE.
        /// Code 4 and any other value throw 202.
        /// </summary>
        protected internal void WriteHttpMethod(int action, ByteBuffer2 method) {
            switch (action) {
                case 1:
                    method.M("GET");
                    break;
                case 2:
                    method.M("POST");
                    break;
                case 3:
                    method.M("HEAD");
                    break;
                case 5:
                    method.M("PUT");
                    break;
                case 6:
                    method.M("DELETE");
                    break;
                case 7:
                    method.M("PATCH");
                    break;
                case 8:
                    method.M("MOVE");
                    break;
                default:
                    throw new EdiException(202, "Invalid HTTP action.");
            }
        }
        protected internal bool IsProgressActive() {
            // True from BeginProgress or StartProgress until EndProgress puts the state back to 0.
            return progressState != 0;
        }
        protected internal void SeekUploadStream(long position) {
            // A negative position, such as the -1 that GetUploadPosition returns when there is no
            // stream, is ignored, so the two methods can be paired without checks.
            if (UploadStream == null || position < 0)
                return;
            try {
                UploadStream.C.Seek(position, System.IO.SeekOrigin.Begin);
            } catch (System.IO.IOException ex) {
                // An IO failure while seeking becomes error 612, the code used for upload stream
                // problems.
                throw new EdiException(612, EdiException.J(ex));
            }
        }
        /// <summary>
        /// Returns -1 when there is no upload stream and throws 612 when UploadStream.LK() is
        /// false, so ComputeHash always has a position to restore.
        /// </summary>
        protected internal long GetUploadPosition() {
            if (UploadStream == null)
                return -1;
            if (!UploadStream.LK())
                throw new EdiException(612, "Upload stream must support seeking.");
            return UploadStream.C.Position;
        }
        protected internal void BeginTransfer(bool limitData) {
            // Only limitData true applies TransferredDataLimit; FinishTransfer passes false to set
            // the limit back to 0.
            ON(limitData ? TransferredDataLimit : 0);
        }

        // Helper Functions
        protected internal void ComputeHash(string algorithm, string filePath, DigestState data, DigestState fallbackData, bool closeStream, bool encode, ByteBuffer2 result) {
            // Hashes the first source that is present, in this order: data, filePath, the upload
            // stream, the local target file and fallbackData. The digest goes into result either
            // through StringUtil2 when encode is true or as raw bytes.
            byte[] digest;
            
            try {
                // The instance is rebuilt when none is cached or when a different algorithm name
                // is asked for; otherwise Initialize resets it for reuse. The provider number
                // comes from the same three-way choice every time.
                if (hashAlgorithm == null || !algorithm.Equals(hashAlgorithmName)) {
                    if (EmptyBytes.hmp)
                        hashAlgorithm = CryptoFactory.LV(algorithm, 2); // FIPS
                    else if (UsePlatformHash)
                        hashAlgorithm = CryptoFactory.LV(algorithm, 3); // Platform
                    else
                        hashAlgorithm = CryptoFactory.LV(algorithm, 1); // .NET
                    hashAlgorithmName = algorithm;
                } else
                    hashAlgorithm.Initialize();
            } catch (System.Security.Cryptography.CryptographicException ex) {
                // A provider that cannot build the algorithm surfaces as error 2801.
                throw new EdiException(2801, ex.Message);
            }

            digest = null;
            DataStream fileStream = null;
            try {
                if (data != null)
                    digest = hashAlgorithm.ComputeHash(data.T(), 0, data.R());
                else if (filePath.Length > 0) { // first, as it can be set when putting files as well
                    fileStream = new FileReadStream2(filePath);
                    digest = hashAlgorithm.ComputeHash((Stream)fileStream);
                } else if (UploadStream != null) {
                    long position;
                    // The position is read before hashing because ComputeHash reads the stream to
                    // its end. Restoring it lets the same stream be uploaded afterwards, and an
                    // unseekable stream throws 612 here before any bytes are read.
                    position = GetUploadPosition(); // remember original position
                    digest = hashAlgorithm.ComputeHash((Stream)UploadStream);
                    SeekUploadStream(position); // restore position 
                    // closeStream makes the hash the last use of the stream, so the field is also
                    // set to null and later calls do not touch a closed stream.
                    if (closeStream) {
                        UploadStream.uZ();
                        UploadStream = null;
                    }
                } else if (TargetUrl.o() > 0) {
                    // With no stream, the hash is taken over the local file named by TargetUrl.
                    fileStream = new FileReadStream2(GetUrlText());
                    digest = hashAlgorithm.ComputeHash((Stream)fileStream);
                } else {
                    digest = hashAlgorithm.ComputeHash(fallbackData.T(), 0, fallbackData.R());
                }
            } catch (Exception ex) {
                throw new EdiException(ex);
            } finally {
                // A file that ComputeHash opened itself is always closed, and close errors are
                // ignored so that they cannot replace a hashing error.
                if (fileStream != null) {
                    try {
                        fileStream.uZ();
                    } catch (Exception) { }
                }
            }

            if (encode)
                result.M(StringUtil2.xR(StringUtil2.x(digest, false)));
            else {
                result.l();
                result.qo(digest);
                result.g();
            }
        }
        
        protected internal bool HasPendingData() {
            // True when any encryption password, IV or key has been set; StartTransfer,
            // PrepareResume and WriteResult use it to decide whether a download must be decrypted.
            return EncryptionPassword.k() > 0 || EncryptionIV.k() > 0 || EncryptionKey.k() > 0;
        }
        /// <summary>
        /// Turns an int which represents the algorithm into a SymmetricAlgorithm.
        /// </summary>
        protected internal System.Security.Cryptography.SymmetricAlgorithm CreateCipher(int algorithm) {
            // Every value that SetEncryptionAlgorithm accepts has a case here. A provider failure
            // while building the cipher becomes error 601, the same code as an unknown index.
            try {
                switch (algorithm)
                {
                    case 0: // Aes
                        return CryptoFactory.a("aes");
                    case 3: // DES
                        return CryptoFactory.a("des");
                    case 4: // IDEA
                        return CryptoFactory.a("idea");
                    case 5: // RC2
                        {
                            System.Security.Cryptography.SymmetricAlgorithm rc2 = CryptoFactory.a("rc2");
                            CryptoFactory.M(rc2, 128);
                            return rc2;
                        }
                    case 6: // RC4
                        {
                            System.Security.Cryptography.SymmetricAlgorithm rc4 = CryptoFactory.a("rc4");
                            CryptoFactory.M(rc4, 2048);
                            return rc4;
                        }
                    case 11: // ChaCha20
                        return CryptoFactory.a("chacha20");
                    case 8: // TripleDES
                        {
                            System.Security.Cryptography.SymmetricAlgorithm tripleDes = CryptoFactory.a("3des");
                            CryptoFactory.M(tripleDes, 192);
                            return tripleDes;
                        }
                    case 1: // Blowfish
                        {
                            System.Security.Cryptography.SymmetricAlgorithm blowfish = CryptoFactory.a("blowfish");
                            CryptoFactory.M(blowfish, 448);
                            return blowfish;
                        }
                    case 9: // TwoFish
                        return CryptoFactory.a("twofish");
                    case 2: // CAST5
                        return CryptoFactory.a("cast5");
                    case 7: // XXTEA
                        return CryptoFactory.a("xxtea");
                    case 10: // Rijndael
                        return CryptoFactory.a("Rijndael");
                    case 12: // salsa20
                        return CryptoFactory.a("salsa20");
                    default:
                        throw new EdiException(601, "Unsupported algorithm");
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(601, ex.Message);
            }
        }
        internal int GetKeySize(int algorithm, int blockSize) {
            // Despite the name, the result is used as the IV or nonce length in DeriveKeyAndIv.
            // For block ciphers it is the block size in bytes, so a 128-bit block gives 16.
            if (algorithm == 11) // ChaCha20
                return 12; // Fixed nonce: 12 bytes
            if (algorithm == 12) // Salsa20
                return 24; // Fixed nonce: 24 bytes
            return blockSize / 8;
        }
        /// <summary>
        /// Encrypts or decrypts the provided file path or byte array.
        /// </summary>
        /// <param name="path">File path to encrypt or decrypt.</param>
        /// <param name="encrypt">Encrypt or decrypt.</param>
        /// <param name="data">Byte array to encrypt or decrypt.</param>
        /// <param name="stream">Stream to encrypt or decrypt.</param>
        protected internal void ProcessCipher(string path, bool encrypt, DigestState data, DataStream stream) {
            // Data to work on must come from the data argument or from a non-empty URL text; the
            // path argument alone does not pass this check.
            if (data == null && ((EmptyBytes)this).k(GetUrlText()) == 0)
                throw new EdiException(508, "Must provide either a file or data to encrypt/decrypt.");

            System.Security.Cryptography.SymmetricAlgorithm cipher = CreateCipher(this.EncryptionAlgorithm);
            // Mode and padding are set before the key and IV and before the transform is created,
            // so they apply to the transform used below.
            CryptoFactory.Y(cipher, System.Security.Cryptography.CipherMode.CBC);
            CryptoFactory.g(cipher, System.Security.Cryptography.PaddingMode.PKCS7);
            DataStream input, output;
            bool closeInput = true; // do we need to close the input stream
            bool closeOutput = true; // do we need to close the output stream
            // Algorithms 6, 11 and 12 are treated as stream ciphers: their data is transformed as
            // it arrives, without holding back a block.
            bool isStreamCipher = EncryptionAlgorithm == 6 || EncryptionAlgorithm == 11 || EncryptionAlgorithm == 12;

            // Encrypting reads from the stream, the data or the URL file and writes to path.
            // Decrypting reads from path and writes to the URL file, or to memory when no URL is
            // set.
            if (encrypt) {
                try {   output = new FileByteStream(path);   }
                catch (System.IO.FileNotFoundException ex) {
                    throw new EdiException(306, "An I/O exception has occurred: " + EdiException.J(ex));                    
                }
                if (stream != null) {
                    input = stream;
                    // A stream the caller supplied is closed at the end only when cL() returns
                    // true.
                    closeInput = cL();
                } else if (data != null && data.R() > 0)
                    input = new MemoryInputStream(data.i());
                else {
                    try {   input = new FileReadStream2(GetUrlText());   }
                    catch (System.IO.FileNotFoundException ex) {
                        throw new EdiException(305, "An I/O exception has occurred: " + EdiException.J(ex));
                    }
                }
            } else {
                try {   input = new FileReadStream2(path);   }
                catch (System.IO.FileNotFoundException ex) {
                    throw new EdiException(305, "An I/O exception has occurred: " + EdiException.J(ex));
                }
                if (((EmptyBytes)this).k(GetUrlText()) > 0)
                    try {   output = new FileByteStream(GetUrlText());   }
                    catch (System.IO.FileNotFoundException ex) {
                        throw new EdiException(306, "An I/O exception has occurred: " + EdiException.J(ex));
                    }
                else
                    output = new MemoryOutputStream();
            }

            // The key and IV come from the explicit EncryptionKey and EncryptionIV when both are
            // set, and are otherwise derived from the password. See DeriveKeyAndIv.
            ByteBuffer2 key = new ByteBuffer2(), iv = new ByteBuffer2();
            this.DeriveKeyAndIv(key, iv);

            try {
                CryptoFactory.w(cipher, iv.M());
                CryptoFactory.D(cipher, key.M());
            } catch (System.Security.Cryptography.CryptographicException) {
                throw new EdiException(2801, "Error when generating Key and IV.");
            }
            
            int bytesRead;
            byte[] readBuffer;
            // Each read takes up to 256K; bytes are kept in pending until enough of them fit whole
            // blocks.
            readBuffer = new byte[262144]; // 256K
            bytesRead = 0;
            DigestState outputBuffer, pending;
            // mode is set only after at least one read returns bytes, which lets the check after
            // the loop detect input that was empty from the start.
            int mode = 0;
            outputBuffer = new DigestState();
            pending = new DigestState();
            System.Security.Cryptography.ICryptoTransform cryptoTransform = null;
            try {
                if (encrypt) // encrypt
                    cryptoTransform = cipher.CreateEncryptor();
                else // decrypt
                    cryptoTransform = cipher.CreateDecryptor();
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(ex);
            }
            try {
                while (true) {
                    bytesRead = input.rG(readBuffer);
                    if (bytesRead > 0) {
                        pending.p(readBuffer, bytesRead);
                        outputBuffer.o();
                        // CryptoFactory.Y(cipher) is divided by 8 for a block length in bytes. It
                        // is read inside the loop but does not change for a given cipher.
                        int blockSize = CryptoFactory.Y(cipher) / 8;
                        mode = encrypt ? 2 : 3;

                        int count = 0;
                        if (isStreamCipher)
                            count = pending.R();
                        else
                            count = (pending.R() / blockSize - 1) * blockSize;
                        if (count > 0) {
                            try {
                                byte[] transformed = new byte[count];
                                int written = cryptoTransform.TransformBlock(pending.i(), 0, count, transformed, 0);
                                outputBuffer.p(transformed, written);
                            } catch (Exception ex) {
                                throw new EdiException(EdiException.J(ex));
                            }
                            // Runs only when count > 0, so the bytes held back stay in pending for
                            // the next read or for the final block.
                            pending.PI(count);
                        }
                        
                        output.vr(outputBuffer.i());
                    }
                    if (bytesRead <= 0)
                        break;
                }
                // Decrypting input that produced no bytes at all is rejected, except for algorithm
                // 6, which goes on to an empty final transform. Encrypting empty input still
                // writes a final block.
                if (bytesRead <= 0 && !encrypt && mode != 3 && EncryptionAlgorithm != 6)
                    throw new EdiException("Input cannot be empty.");
                byte[] finalBlock;
                try {
                    // Whatever is left in pending, always less than two blocks for block ciphers,
                    // is padded when encrypting or unpadded when decrypting. Wrong keys or damaged
                    // data usually fail here.
                    finalBlock = cryptoTransform.TransformFinalBlock(pending.i(), 0, pending.R());
                } catch (System.Exception ex) {
                    throw new EdiException(EdiException.E(ex), EdiException.J(ex));
                }
                output.vr(finalBlock);
            } catch (IOException ex) {
                throw new EdiException(305, "An I/O exception has occurred: " + EdiException.J(ex));
            } finally {
                try {
                    if (closeInput && input != null) {
                        input.uZ();
                        input = null;
                    }
                    if (closeOutput && output != null) {
                        // When decrypting into memory because no URL was given, the plaintext is
                        // handed back through data before the memory stream is closed. Reading it
                        // after closing could lose it.
                        if (output is MemoryOutputStream && !encrypt && ((EmptyBytes)this).k(GetUrlText()) == 0) {
                            data.PQ(((MemoryOutputStream)output).T());
                        }
                        output.uZ();
                        output = null;
                    }
                } catch (System.IO.IOException) {
                    // A failure while closing either stream is reported as 304, replacing any
                    // exception that was already in flight.
                    throw new EdiException(304, "Error writing data.");
                }
            }
        }

        private void FinishDecryption(DataStream stream) {
            // Only a decrypting wrapper that this client installed, and only when cL() is false,
            // gets LB called. Failures there become 2801, which is where final-block errors of a
            // downloaded ciphertext show up.
            if (null != stream && stream is CryptoStream && !cL()) {
                try {
                    stream.LB();
                } catch (Exception ex) {
                    throw new EdiException(ex, 2801, "Error during decryption.");
                }
            }
        }

        /// <summary>
        /// Creates the transform that decrypts the download.
        /// </summary>
        protected internal System.Security.Cryptography.ICryptoTransform CreateDecryptor() {
            ByteBuffer2 key = new ByteBuffer2();
            ByteBuffer2 iv = new ByteBuffer2();
            // The key and IV are derived before the FIPS check, so a derivation error takes
            // precedence over the unsupported-algorithm error.
            DeriveKeyAndIv(key, iv); // generate key and IV       
            if (EmptyBytes.hmp) { // FIPS
                // Under the EmptyBytes.hmp flag only algorithm indexes 0 and 8 are allowed.
                if (EncryptionAlgorithm != 0 && EncryptionAlgorithm != 8) { // only allows AES and TripleDES
                    throw new EdiException("FIPS does not support this algorithm.");
                }
            }

            try {
                System.Security.Cryptography.SymmetricAlgorithm cipher = CreateCipher(EncryptionAlgorithm);
                CryptoFactory.Y(cipher, System.Security.Cryptography.CipherMode.CBC);
                CryptoFactory.g(cipher, System.Security.Cryptography.PaddingMode.PKCS7);
                // Uses the same mode and padding as ProcessCipher, so a file encrypted by
                // ProcessCipher can be decrypted on the fly during a download.
                System.Security.Cryptography.ICryptoTransform decryptor = cipher.CreateDecryptor(key.M(), iv.M());
                return decryptor;
            } catch (Exception ex) {
                throw new EdiException(ex.Message);
            }

        }

        protected internal void DeriveKeyAndIv(ByteBuffer2 key, ByteBuffer2 iv) {
            // Both the key and the IV must be set to bypass derivation; with only one of them set,
            // both are derived from the password.
            if (EncryptionKey.k() > 0 && EncryptionIV.k() > 0) {
                UnwrapKey(EncryptionKey.M(), key);
                UnwrapKey(EncryptionIV.M(), iv);
            } else {
                // Under the EmptyBytes.hmp flag, KDF 0 is refused with 601 before any key material
                // is built.
                if (EmptyBytes.hmp && EncryptionKdf == 0)
                    throw new EdiException(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
                try {
                    System.Security.Cryptography.SymmetricAlgorithm cipher = CreateCipher(EncryptionAlgorithm);
                    // The key length comes from CryptoFactory.V(cipher) divided by 8, and the IV
                    // length from GetKeySize, so both match the chosen cipher.
                    int keyLength = CryptoFactory.V(cipher) / 8;
                    int ivLength = GetKeySize(EncryptionAlgorithm, CryptoFactory.Y(cipher));
                    byte[] keyBytes = new byte[keyLength];
                    byte[] ivBytes = new byte[ivLength];
                    if (EncryptionKdf == 0) { // PBKDF1
                        KeyDeriver deriver = new KeyDeriver();
                        deriver.q(EncryptionPassword.f());
                        deriver.q(10, keyBytes, ivBytes, false);
                    } else if (EncryptionKdf == 1/* PBKDF2 */) {
                        byte[] salt = CryptoFactory.Le("sha256", EncryptionPassword.M());
                        // The PBKDF2 output is split in two: the first keyLength bytes become the
                        // key and the next ivLength bytes the IV. For a 32-byte key and a 16-byte
                        // IV, 48 bytes are derived.
                        byte[] derived = CryptoFactory.U(1000, "HMACSHA256", EncryptionPassword.M(), salt, keyLength + ivLength);
                        ArrayUtil.C(derived, 0, keyBytes, 0, keyBytes.Length);
                        ArrayUtil.C(derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                    }
                    key.b(keyBytes);
                    iv.b(ivBytes);
                } catch (Exception ) {
                    // Any failure during derivation, including a cipher that cannot be created,
                    // becomes the single error 2801.
                    throw new EdiException(2801, "Error when generating Key and IV.");
                }
            }
        }

        protected internal void UnwrapKey(byte[] value, ByteBuffer2 result) {
            HexCodec codec = new HexCodec(null, syncRoot);
            codec.V(false);
            codec.w(value);
            codec.Lf(8);
            try {
                // A decode failure does not propagate; result is filled from EmptyBytes.hmj
                // instead, so DeriveKeyAndIv always gets a value.
                codec.Y();
                result.b(codec.w());
            } catch (EdiException) {
                result.b(EmptyBytes.hmj);
            }
        }

        protected internal void CreateLocalFile() {
            // The local target file is created here only when cjm[1].l is 0.
            if (cjm[1].l == 0) {
                try {
                    new TempFile(GetUrlText()).Ph();
                } catch (System.IO.IOException ex) {
                    // IO errors while creating the local file are reported as 611.
                    throw new EdiException(611, EdiException.J(ex));
                }
            }
        }
        protected internal void DeleteFileQuietly(string path) {
            // Used for cleanup in finally blocks, so empty paths and any delete failure are
            // ignored.
            if (path == null || path.Length == 0)
                return;
            try {
                new TempFile(path).M();
            } catch (Exception ) {
            }
        }

        protected internal void GetTempFileName(ByteBuffer2 result) {
            // The name is built under TempPath and written into the caller's buffer; StartTransfer
            // passes DownloadTempFile to it.
            string fileName = TempFile.p(TempPath.f()).Pw();
            result.M(fileName);
        }
        protected internal long GetFileLength(string path) {
            // An empty path gives 0 without touching the file system.
            if (((EmptyBytes)this).k(path) > 0)
                return new TempFile(path).a();
            else
                return (long)0;
        }
        protected internal long GetRemainingLength(DigestState data) {
            // Same source order as ComputeHash, minus the data-first rule. An upload stream
            // reports its bytes past the current position, so a stream already positioned at byte
            // 100 of 400 gives 300.
            if (UploadStream != null)
                return UploadStream.C.Length - UploadStream.C.Position;
            else if (TargetUrl.o() != 0)
                return new TempFile(GetUrlText()).a();
            else if (data.R() != 0)
                return data.R();
            else
                return (long)0;
        }
        protected internal void CheckFileReadable() {
            // Checks only that a local target exists through TempFile.w() and throws 611
            // otherwise.
            if (TargetUrl.o() > 0 && !new TempFile(GetUrlText()).w()) {
                throw new EdiException(611, "Cannot open file \"" + GetUrlText() + "\" for reading.");
            }
        }
        protected internal void CheckOverwrite() {
            if (TargetUrl.o() > 0) {
               bool exists = new TempFile(GetUrlText()).w();
                // An existing file is protected only for a fresh download. A nonzero StartByte or
                // a Range that is used and for which Range.uq("0-") is false means a resume, which
                // may write into the existing file.
                if (!Overwrite && exists && StartByte == 0 && (IgnoreRange || Range.k() == 0 || Range.uq("0-")))
                    throw new EdiException(608, "LocalFile exists and Overwrite is set to False.");
            }
        }
        protected internal void BuildRangeHeader(ByteBuffer2 result)
        {
            result.l();
            // Without StartByte, a non-empty Range is sent as it stands after "bytes=".
            if (StartByte <= 0 && Range.k() > 0) {
                result.M("bytes=");
                result.x(Range.f());
                return;
            }
            // StartByte is treated as an offset inside Range: the range's start value is added to
            // it, and if the range has an end the shifted start must stay below it. Range 100-499
            // with StartByte 50 gives bytes=150-499, and StartByte 450 gives 550 >= 499, so 202 is
            // thrown.
            if (StartByte > 0) {
                long start = StartByte;
                long end = -1;
                if (Range.k() > 0) {
                    int dash = Range.uo('-');
                    // A dash at position 0 or no dash at all means there is no start value to
                    // shift, so this form is rejected.
                    if (dash <= 0) {
                        throw new EdiException(202, "The Range property's value is not formatted correctly.");
                    }
                    // result is used as scratch space for parsing the range start and end, then
                    // filled with the header text.
                    result.ub(Range);
                    result.h(0, dash);
                    start += result.D();
                    if (Range.k() > dash + 1) {
                        result.M(Range.uY(dash + 1));
                        end = result.D();
                        if (start >= end) {
                            throw new EdiException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
                        }
                    }
                }
                result.M("bytes=");
                result.a(start);
                result.V('-');
                // An open range such as "100-" leaves end at -1, giving a header like bytes=150- .
                if (end > -1) {
                    result.a(end);
                }
            }
        }
        protected internal void PrepareResume(bool decrypt) {
            // Acts only on a resume: a nonzero StartByte, or a Range that is used and not from
            // byte 0.
            if (StartByte > 0 || (!IgnoreRange && Range.k() > 0 && !Range.uq("0-"))) {
                // A plain download, or one without key material, calls base.f(true) only when the
                // target is a local file. An encrypted resume needs a temp file for this call and
                // cannot go to a stream.
                if (!decrypt || !HasPendingData()) {
                    if (TargetUrl.o() > 0) {
                        base.f(true);
                        return;
                    }
                } else {
                    if (DownloadStream != null)
                        throw new EdiException(609, "Resuming a download of an encrypted file to a stream is not supported.");
                    if (DownloadTempFile.k() > 0)
                        base.f(true);
                }
            }
        }
        protected internal void DownloadTo(bool decrypt) {
            // -1 as total leaves progressTotal unknown; UpdateProgress fills it in on the first
            // direction 1 event.
            StartDownloadFrom(decrypt, -1);
        }
        protected internal void StartDownloadFrom(bool decrypt, long total) {
            StartTransfer(decrypt, total, true);
        }
        protected internal void StartTransfer(bool decrypt, long total, bool startProgress) {
            // The overwrite check applies only when the output is the local file.
            if (DownloadStream == null && TargetUrl.o() > 0) {
                CheckOverwrite();
            }
            BeginTransfer(true);
            // An encrypted download to a stream is decrypted on the fly through a CryptoStream. To
            // a file, the ciphertext lands in DownloadTempFile and WriteResult decrypts it later.
            if (decrypt && HasPendingData()) {
                if (DownloadStream != null) {
                    base.vd(new CryptoStream(DownloadStream, this.CreateDecryptor()));
                } else {
                    if (DownloadTempFile.k() == 0) {
                        // A temp file name is generated only for a fresh download. Resuming needs
                        // the partial ciphertext from the previous attempt, so the caller must
                        // name it.
                        if (StartByte > 0 || ((!IgnoreRange && Range.k() > 0) && !Range.uq("0-"))) {
                            throw new EdiException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
                        }
                         GetTempFileName(DownloadTempFile);
                    }
                    base.vN(DownloadTempFile.f());
                }
            } else if (DownloadStream != null) {
                base.vd(DownloadStream);
            } else if (TargetUrl.o() > 0) {
                // The unencrypted file download uses the URL text as the output path.
                base.vN(GetUrl());
            }
            if (startProgress) {
                StartProgress(total);
            }
        }

        /// <summary>
        /// Must follow every StartTransfer: progress is cleared, base.f(false) balances
        /// PrepareResume, the data limit is set back to 0 and ClearResponse detaches the output.
        /// </summary>
        protected internal void FinishTransfer() {
            ResetProgress();
            base.f(false);
            BeginTransfer(false);
            ClearResponse();
        }

        protected internal void WriteResult(DigestState data, bool decrypt) { 
            // Without a temp file to decrypt, the body is copied into data only when there is
            // neither a stream nor a local target, and a local target is created when needed.
            if (!decrypt || DownloadTempFile.k() == 0) {
                if (DownloadStream == null) {
                    if (TargetUrl.o() == 0)
                    {
                        ReadResponseInto(data);
                    }
                    else
                    {
                        CreateLocalFile();
                    }
                }
            }
            if (decrypt && DownloadTempFile.k() > 0) {
                try {
                    // The temp ciphertext is decrypted into the URL file, or into data when there
                    // is no URL. The temp file is deleted and its name cleared even when
                    // decryption fails, so a later transfer does not pick up a stale file.
                    ProcessCipher(DownloadTempFile.f(), false, data, null);
                } finally {
                    DeleteFileQuietly(DownloadTempFile.f());
                    DownloadTempFile.l();
                }
            }
        }

        protected internal bool ProcessLocalPath(string path) {
            // An explicit path wins over the upload stream, which wins over the TargetUrl file.
            // True means no source was found.
            if (((EmptyBytes)this).k(path) > 0) {
                i(path);
            }
            else if (UploadStream != null) {
                base.vP(UploadStream);
            }
            else if (TargetUrl.o() > 0) {
                i(GetUrlText());
            }
            else {
                return true;
            }
            return false;
        }
        private void ReadFragment(DataStream source, DigestState data, bool fromFile, long total, DigestState fragment) {
            // The length is the smaller of FragmentSize and the bytes left past StartByte, so it
            // always fits an int. With total 26214400, StartByte 20971520 and FragmentSize
            // 10485760, the last fragment is 5242880 bytes.
            int length = (int)( (total - StartByte > FragmentSize) ? FragmentSize : total - StartByte );

            if (UploadStream != null || fromFile) {
                fragment.PG(length);
                int remaining = length;
                // A single read may return fewer bytes than asked, so reads repeat at offset
                // length - remaining until the fragment is full.
                while (remaining > 0) {
                    try {   remaining -= source.NQ(fragment.T(), length - remaining, remaining);  }
                    catch (IOException ex) {
                        // The partly filled fragment is handled with fragment.o() before the error
                        // is rethrown: as 611 for files and 612 for streams.
                        fragment.o();
                        if (fromFile)
                            throw new EdiException(611, "Error when reading file: " + EdiException.J(ex));
                        throw new EdiException(612, "Error when reading stream: " + EdiException.J(ex));
                    }
                }
            } else
                fragment.S(data.PL((int)StartByte), length);
        }
        protected internal void ReceiveFragments(long total, DigestState data, string filePath) {
            // An empty upload still sends a 0% and a 100% event; errors from those event handlers
            // are ignored.
            if (total == 0) {
                try {
                    OnProgressUpdate(0, 0, 0, 0);
                } catch (Exception) { }
                try {
                    OnProgressUpdate(0, 0, 0, 100);
                } catch (Exception) { }
                return;
            }
            bool fromFile = false;
            FileReadStream2 file = null;
            // A file is read when filePath is given, or when there is no upload stream and the
            // target is a local file. filePath takes precedence over the URL.
            if (((EmptyBytes)this).k(filePath) > 0 || (UploadStream == null && TargetUrl.o() > 0)) {
                string path = ((EmptyBytes)this).k(filePath) > 0 ? filePath : GetUrlText();
                try {
                    file = new FileReadStream2(path);
                    if (StartByte > 0) {
                        file.uy(StartByte);
                    }
                } catch (Exception) {
                    // A file opened before a failure is closed before the single 611 error is
                    // thrown.
                    if (file != null) {
                        try {
                            file.uZ();
                        }
                        catch (IOException) { }
                    }
                    throw new EdiException(611, "Cannot open file \"" + path + "\" for reading.");
                }
                fromFile = true;
            }
            else if (UploadStream != null && StartByte > 0) {
                try {
                    UploadStream.uy(StartByte);
                } catch (Exception) {
                    throw new EdiException(612, "Could not seek upload stream to StartByte.");
                }
            }
            // Rounds up. total 26214400 with FragmentSize 10485760 gives 2 + 1 = 3. fragmentIndex
            // then counts the fragments already skipped: a StartByte of 10485760 starts at 1.
            fragmentCount = (int)( total / FragmentSize + ((total % FragmentSize == 0) ? 0 : 1) );
            fragmentIndex = (int)(StartByte / FragmentSize);
            if (StartByte < total) {
                // A StartByte already at or past total skips the loop and its progress, but the
                // cleanup below still runs.
                BeginProgress(total);
                try {
                    DigestState fragment = new DigestState();
                    while (StartByte < total) {
                        ReadFragment(!fromFile ? UploadStream : file, data, fromFile, total, fragment);
                        OnFragmentReceived(fragment, total);
                        fragmentIndex++;
                        // A single-element array lets OnFragmentProgress handlers ask for an
                        // abort, which is reported as 606.
                        bool[] abort = new bool[1];
                        OnFragmentProgress(fragmentIndex, fragmentCount, abort);
                        if (abort[0])
                            throw new EdiException(606, "Upload was aborted by user.");
                    }
                } catch (EdiException ) {
                    // On an error the local file is closed here before the rethrow, because the
                    // closing code after the loop is not reached.
                    if (fromFile) {
                        try   {   file.uZ();   }
                        catch (IOException ) {}
                    }
                    throw;
                } finally {
                    // Always ends the progress opened by BeginProgress, whether the loop completes
                    // or throws.
                    ResetProgress();
                }
            }
            // The resume offset and counters are cleared only after a complete upload, so a failed
            // upload keeps StartByte for a retry.
            StartByte = 0;
            fragmentIndex = fragmentCount = 0;
            // The upload stream is closed only when cL() is true; the local file this method
            // opened is always closed.
            if (UploadStream != null && cL()) {
                try {   UploadStream.uZ();   }
                catch (Exception ex) {
                    throw new EdiException(612, "Error when closing stream: " + EdiException.J(ex));
                }
            }
            if (fromFile) {
                try {   file.uZ();        }
                catch (IOException ex) {
                    throw new EdiException(611, "Error when closing file: " + EdiException.J(ex));
                }
            }
        }
        protected internal virtual void OnFragmentReceived(DigestState fragment, long total) { }
        private int GetPercent() {
            // Percent of done over progressTotal, truncated: 25 of 200 gives 12. -1 means unknown
            // size, and a zero-byte total already running counts as 100.
            long done = progressBase + progressCurrent;
            if (progressTotal == -1) {
                return -1;
            }
            if (done == 0) {
                if (progressTotal == 0 && (progressState == 2 || progressState == 4)) {
                    return 100;
                }
                return 0;
            }
            if (done == progressTotal) {
                return 100;
            }
            // The value is cast to int only after the double division, so large byte counts do not
            // overflow.
            return (int)((double)done / (double)progressTotal * 100);
        }
        protected internal void StartProgress(long total) {
            ResetProgress();
            // With ProgressAbsolute, a resumed download counts the bytes already present.
            // StartByte 100 and total 400 give base 100 over 400, whereas the relative form gives
            // base 0 over 300.
            progressBase = ProgressAbsolute ? StartByte : 0;
            progressCurrent = 0;
            // A negative total leaves progressTotal as ResetProgress set it, -1, and state 3 works
            // out the value later.
            if (total >= 0) {
                progressTotal = total;
                if (!ProgressAbsolute) {
                    progressTotal -= StartByte;
                }
            }
            progressState = 3;
        }
        protected internal void BeginProgress(long total) {
            // Only the outermost call sets up the counters; nested calls only raise the depth, so
            // the matching ResetProgress calls unwind without clearing an active upload.
            if (progressDepth == 0) {
                ResetProgress();
                progressDepth++;
                progressBase = ProgressAbsolute ? StartByte : 0;
                progressCurrent = 0;
                progressTotal = total;
                if (!ProgressAbsolute) {
                    progressTotal -= StartByte;
                }
                progressState = 1;
                return;
            }
            progressDepth++;
        }
        private void ReportProgress(int direction) {
            int percent = GetPercent();
            // Unknown size and 100% always report. Otherwise a report needs at least ProgressStep
            // points of change: with step 5 and last 10, 14 is skipped and 15 is sent.
            if (percent == -1 || percent == 100 || percent - lastPercent >= ProgressStep) {
                lastPercent = percent;
                OnProgressUpdate(direction, progressBase + progressCurrent, progressTotal, lastPercent);
            }
        }
        protected internal void ResetProgress() {
            EndProgress(false);
        }
        private void EndProgress(bool force) {
            // A plain reset only takes off one nesting level. Forced ends, used when done equals
            // progressTotal, clear the state at any depth.
            progressDepth--;
            if (force || progressDepth <= 0) {
                progressDepth = 0;
                progressState = 0;
                // All three counters become -1, the "unknown" marker that GetPercent and state 3
                // test for.
                progressBase = (progressCurrent = progressTotal = -1);
                lastPercent = -1;
            }
        }
        private void UpdateProgress(int direction, long value) {
            // Events from the other direction are ignored, so states 1 and 2 accept only direction
            // 0 and states 3 and 4 accept only direction 1.
            if (progressState == 0 || (progressState <= 2 && direction != 0) || (progressState >= 3 && direction != 1)) {
                return;
            }
            switch (progressState) {
                case 1: {
                    // The first event only reports the starting percent; the state moves on even
                    // if the event handler throws.
                    try {   ReportProgress(direction);  }
                    finally { progressState = 2;  }
                    break;
                }
                case 2: {
                    // Value -1, from OnDataRead, never changes state 2.
                    if (value != -1) {
                        // Value -2, from OnStatusChanged, closes a fragment: its bytes are folded
                        // into progressBase and progressCurrent restarts at 0. After a first
                        // fragment of 10485760 bytes, base becomes 10485760 and current 0.
                        if (value == -2) {
                            if (progressBase + progressCurrent == progressTotal) {
                                value = 0;
                            }
                            else {
                                progressBase += progressCurrent;
                                progressCurrent = 0;
                                return;
                            }
                        }
                        else if (progressBase + value > progressTotal) {
                            value = progressTotal - progressBase;
                        }
                        if (value >= 0) {
                            progressCurrent = value;
                        }
                        try {   ReportProgress(direction);  }
                        finally {   if (progressBase + progressCurrent == progressTotal) {   EndProgress(true);   }   }
                    }
                    break;
                }
                case 3: {
                    if (progressTotal < 0) {
                        // An unknown total is set to -1 when base.C() and l() are both 2, and
                        // otherwise to cjm[1].l, to which the resume offset is added when progress
                        // is absolute.
                        if (base.C() == 2 && l() == 2) {
                            progressTotal = -1;
                        }
                        else {
                            progressTotal = cjm[1].l;
                            if (ProgressAbsolute) {
                                progressTotal += StartByte;
                            }
                        }
                    }
                    try {   ReportProgress(direction);  }
                    finally {   progressState = 4;    }
                    break;
                }
                case 4: {
                    // A status change with the total reached reports 100%; with an unknown total
                    // it ends progress without reporting.
                    if (value == -2) {
                        if (progressBase + progressCurrent == progressTotal) {
                            value = 0;
                        }
                        else if (progressTotal == -1L) {
                            EndProgress(true);
                            return;
                        }
                    }
                    if (value >= 0) {
                        progressCurrent = value;
                    }
                    try {   ReportProgress(direction);  }
                    finally {   if (progressBase + progressCurrent == progressTotal) {   EndProgress(true);   }    }
                    break;
                }
                default: {
                    break;
                }
            }
        }
        protected internal void SendFile(string url, int action, string body) {
            SendFileWith(url, action, body, true);
        }
        protected internal void SendFileWith(string url, int action, string body, bool flag) {
            // The body text is encoded through TextEncoder.S before being passed to Dispatch,
            // together with -1 and the flag; SendFile always passes true.
            Dispatch(url, action, TextEncoder.S(body), -1, flag);
        }
        protected internal virtual void ClearResponse() {
            RequestHeaders.Clear();
            CustomHeaders.Clear();
            base.vN("");
            i("");
            // The current stream is captured before vd(null) detaches it, so FinishDecryption can
            // still act on the decrypting wrapper.
            DataStream stream = this.R();
            base.vd(null);
            base.vP(null);
            FinishDecryption(stream);
        }

        protected internal void ReadResponseBody(ByteBuffer2 result) {
            // The UTF-8 preamble is removed before decoding so that it does not appear as a
            // character at the start of the text.
            byte[] body = bZ();
            // Strip byte order mark(BOM)
            if (ByteBuilder.o(body, Utf8Preamble))
                result.M(TextEncoder.x(body, Utf8Preamble.Length, body.Length - Utf8Preamble.Length));
            else
                result.M(TextEncoder.i(body));
        }

        protected internal virtual void OnRequestDone() {}

        protected internal void ReadResponseInto(DigestState data) {
            // Copies the response body into data without decoding, for in-memory downloads.
            data.PQ(bZ());
        }

        protected internal void ExecuteRequest(int action, bool readBody) {
            EdiException error = null;
            try {
                // PATCH and MOVE are sent through the PUT path with the verb text passed to OE.
                // The finally block passes "" to OE whether eX succeeds or throws, so the verb
                // does not leak into the next request.
                if (action == 7/* Patch */) {
                    OE("PATCH");
                    action = 5/* Put */;
                }
                else if (action == 8/* Move */) {
                    OE("MOVE");
                    action = 5/* Put */;
                }
                eX(action);
            }
            catch (EdiException ex) {
                error = ex;
            } finally {
                OE("");
            }
            ByteBuffer2 body = new ByteBuffer2();
            // A request error is held back until the response body has been read. A non-empty body
            // is passed to ReportErrorBody unless error.n() is 301 or 201; 301 is also the code
            // ThrowIfInterrupted uses.
            if (error != null) {
                ReadResponseBody(body);
                if (body.k() > 0 && error.n() != 301 && error.n() != 201) {
                    ReportErrorBody(body);
                    throw error;
                }
                // action was remapped above, so only a real HEAD reaches OnRequestDone here; the
                // error is rethrown afterwards either way.
                if (action == 3/* Head */) {
                    OnRequestDone();
                }
                throw error;
            }
            else if (readBody) {
                ReadResponseBody(body);
                ReceiveBody(body);
            }
        }

        protected internal abstract void ReceiveBody( ByteBuffer2 body);
        protected internal abstract void ReportErrorBody(ByteBuffer2 body);

        private void WriteRequestTrace(ByteBuffer2 result) {
            // Callers must enable the trace through bW() first; TraceExchange checks this before
            // it calls here.
            if (!bW()) {
                throw new EdiException(602, "You must set TransferredRequest to ON first.");
            }
            result.x((ces != null ? StringUtil2.xh(ces) : "") + StringUtil2.xh(cet.g()));
        }
        private void WriteResponseTrace(ByteBuffer2 result) {
            if (!bW()) {
                throw new EdiException(602, "You must set TransferredRequest to ON first.");
            }
            result.x(bT() + "\r\n" + Mh() + "\r\n" + StringUtil2.xR(bZ()));
        }

        protected internal string GetHeaderValue( string name) {
            ObjectList3 headers = bK();
            // Returns the first header for which Matches(name) is true, and "" when none does.
            for (int index = 0; index < headers.Count; ++index) {
                CommandLine2 header = (CommandLine2)headers[index];
                if (header.Matches(name))  
                    return header.GetText();
            }
            return "";
        }

        protected internal void TraceExchange() {
            // Does nothing unless tracing through bW() is on. Text is appended, so successive
            // exchanges accumulate until ResetTrace. With TraceEnabled the text is wrapped in
            // BEGIN and END markers.
            if (!bW()) {
                return;
            }
            try {
                if (TraceEnabled) {
                    RawRequest.x("*********BEGIN REQUEST*********\r\n");
                }
                WriteRequestTrace(RawRequest);
                if (TraceEnabled) {
                    RawRequest.x("\r\n*********END REQUEST*********\r\n");
                    RawResponse.x("*********BEGIN RESPONSE*********\r\n");
                }
                WriteResponseTrace(RawResponse);
                if (TraceEnabled) {
                    RawResponse.x("\r\n*********END RESPONSE*********\r\n");
                }
            }
            catch (Exception ) { }
        }
        protected internal void ResetTrace() {
            RawRequest.l();
            RawResponse.l();
        }
        protected internal void AddRequestHeader(string name, string value) {
            // Request headers are appended without a duplicate check; custom headers replace an
            // entry with the same name.
            UpsertHeader(RequestHeaders, name, value, true);
        }
        protected internal void SetHeaderInt(string name, int value) {
            HeaderEntry entry = new HeaderEntry();
            entry.Y(name);
            entry.U(value);
            AddHeaderEntry(RequestHeaders, entry, true);
        }
        protected internal void SetHeaderLong(string name, long value) {
            HeaderEntry entry = new HeaderEntry();
            entry.Y(name);
            entry.q(value);
            AddHeaderEntry(RequestHeaders, entry, true);
        }
        protected internal void AddHeaderIfValid(string name, string value) {
            // Null and empty values are skipped instead of sending an empty header.
            if (value != null && ((EmptyBytes)this).k(value) > 0)
                AddRequestHeader(name, value);
        }
        protected internal void SetCustomIntHeader(string name, int value) {
            HeaderEntry entry = new HeaderEntry();
            entry.Y(name);
            entry.U(value);
            AddHeaderEntry(CustomHeaders, entry, false);
        }
        protected internal void SetCustomLongHeader(string name, long value) {
            HeaderEntry entry = new HeaderEntry();
            entry.Y(name);
            entry.q(value);
            AddHeaderEntry(CustomHeaders, entry, false);
        }
        protected internal void SetCustomHeader(string name, string value) {
            UpsertHeader(CustomHeaders, name, value, false);
        }
        protected internal void UpsertHeader( ObjectList3 headers, string name, string value, bool append ) {
            HeaderEntry entry = new HeaderEntry();
            entry.Y(name);
            entry.i(value);
            AddHeaderEntry(headers, entry, append);
        }
        private void AddHeaderEntry(ObjectList3 headers, HeaderEntry entry, bool append) {
            // Entries whose name is empty are never stored.
            if (((EmptyBytes)this).k(entry.f()) == 0)
                return;
            // With append true the lookup is skipped and the entry is always added. Otherwise the
            // first entry whose name compares equal through ((EmptyBytes)this).i gets the new
            // value.
            int index = append ? -1 : FindHeaderIndex(headers, entry.f());
            if (index >= 0)
                ((HeaderEntry)headers[index]).i(entry.V());
            else
                headers.Add(entry);
        }
        protected internal void AddIntHeaderIf(bool condition, string name, int value) {
            if (condition)
                SetCustomIntHeader(name, value);
        }
        protected internal void AddHeaderIf(bool condition, string name, string value) {
            if (condition)
                SetCustomHeader(name, value);
        }
        protected internal void SetHeaderIfNotEmpty(string name, string value) {
            // Same filter as AddHeaderIfValid, but it writes to CustomHeaders, where the value
            // replaces one with the same name.
            AddHeaderIf(value != null && ((EmptyBytes)this).k(value) > 0, name, value);
        }
        protected internal bool ContainsHeader(ObjectList3 headers, string name) {
            return FindHeaderIndex(headers, name) >= 0;
        }
        protected internal int FindHeaderIndex(ObjectList3 headers, string name) {
            for (int index = 0; index < headers.Count; ++index) {
                HeaderEntry entry = (HeaderEntry)headers[index];
                // A name is taken as a match when ((EmptyBytes)this).i returns 0.
                if (((EmptyBytes)this).i(name, entry.f()) == 0)
                    return index;
            }
            return -1;
        }
        protected internal void WriteHttpDate(ByteBuffer2 result) {
            result.M(StringUtil2.S());
        }

        protected internal void JoinValues(StringList values, string separator, ByteBuffer2 result) {
	        // result is cleared first, so an empty list yields an empty string. The separator goes
	        // only between items: a, b, c with "," gives "a,b,c".
	        result.l();
	        if (values.Y() == 0) {
                return;
            }
	        for (int index = 0; index < values.Y(); ++index) {
		        if (index > 0) {
                    result.x(separator);
                }
		        result.x(values.a(index));
	        }
        }

        protected internal void SplitInto(string text, string separators, StringList result) {
            // Uses the common defaults: tokens are trimmed, empty ones dropped and duplicates
            // rejected.
            SplitTokens(text, separators, result, true, false, false);
        }
        protected internal void SplitTokens(string text, string separators, StringList result, bool trim, bool keepEmpty, bool allowDuplicates) {
            // An empty text returns before result.i() is reached, so result is left as it was.
            if (((EmptyBytes)this).k(text) == 0) {
                return;
            }
            PathStep tokenizer = new PathStep(text, separators, false);
            tokenizer.f(!keepEmpty);
            result.i();
            ByteBuffer2 token = new ByteBuffer2();
            while (tokenizer.q()) {
                token.M(tokenizer.i());
                if (trim) { // trimWhitespace
                    token.q();
                    // With keepEmpty false, a token that trims down to empty is dropped, even when
                    // the tokenizer returned it.
                    if (!keepEmpty && token.k() == 0) {
                        continue;
                    }
                }
                // Unless duplicates are allowed, a token is added only when result.S returns a
                // negative index for it.
                if ( allowDuplicates /* dontRequireUnique */|| result.S(token.f()) < 0) {
                    result.f(token.f());
                }
            }
        }

        public static void SplitPath(string path, ByteBuffer2 head, ByteBuffer2 tail, bool fromStart) {
            head.M(path);
            // When splitting from the start, a leading "/" is removed first so that it does not
            // count as the separator.
            if (fromStart && head.uq("/")) {
                head.S(1);
            }
            // The cut uses uC when fromStart is true and uT otherwise. When the slash is the last
            // character, tail is left as it was and head loses the slash.
            int slash = fromStart ? head.uC("/") : head.uT("/");
            if (slash > -1) {
                if (slash < head.k() - 1) {
                    tail.M(head.uY(slash + 1));
                }
                head.h(0, slash);
                return;
            }
            // With no slash and fromStart false, the whole path goes to tail and head becomes
            // empty. With fromStart true, head keeps the path and tail is not touched.
            if (!fromStart) {
                tail.M(head.f());
                head.M("");
            }
        }
        protected internal void RequireNonEmpty(string value, string message) {
            CheckNonEmpty(value, message, false);
        }
        protected internal void CheckNonEmpty(string value, string message, bool missing) {
            if (value == null || ((EmptyBytes)this).k(value) == 0) {
                // missing selects error 604 over 202, which is what RequireNonEmpty uses.
                throw new EdiException(missing ? 604 : 202, message);
            }
        }
        public override void OnStatusChanged(int direction)
        {
            if (eventSource != null) {
                eventSource.QP(direction);
            }
            // -2 tells UpdateProgress a status boundary, which folds completed fragment bytes into
            // the base or finishes progress.
            UpdateProgress(direction , -2);
        }
        public override void OnStatusText(int code, string text) {
            if (eventSource != null) {
                eventSource.yv(code, text);
            }
        }
        public virtual void OnFragmentProgress(int index, int count, bool[] abort) { }
        public override void OnHeader(string name, string value)
        {
            if (eventSource != null)
                eventSource.ye(name, value);
        }
        public override void OnError(int code, string message, string details)
        {
            if (eventSource != null)
                eventSource.XA(code, message, details);
        }
        public void OnProgressUpdate(int direction, long bytesTransferred, long total, int percent) {
            if (eventSource != null)
                eventSource.Xy(direction, bytesTransferred, total, percent);
        }
        public override void OnDataRead(int direction) {
            if (eventSource != null)
                eventSource.QZ(direction);
            // -1 reaches UpdateProgress, which in state 2 ignores it and in other states only
            // reports the current percent.
            UpdateProgress(direction, -1);
        }
        public override void OnData(int direction, long position, int length, byte[] buffer) {
            // With AllowTransferEventOnly set, MM() is called before the event is forwarded.
            if (allowTransferEventOnly)
                MM();
            if (eventSource != null)
                eventSource.Xt(direction, position, length, buffer);
            // The value from M() becomes the new progressCurrent, clamped to the total in state 2.
            UpdateProgress(direction, M());
        }
    }
}
