/*
 * Provides the shared transfer layer for HTTP components: it holds request settings (headers, form
 * parameters, range, local file or streams, encryption key material) and turns them into
 * downloads, fragmented uploads and encrypted or decrypted files. A download is set up by
 * PrepareResume and PrepareDownload, which pick the body destination and start progress. After the
 * request, CompleteDownload decrypts or copies the data and FinishTransfer undoes the per-transfer
 * settings. Uploads pass through PrepareUpload and UploadFragments, which cut the source into
 * FragmentSize slices for the overridable SendFragment. Start, data and end events from the base
 * client go to an owner implementing ITransferEvents and also drive a progress state machine that
 * throttles percentages by ProgressStep.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Derived classes must supply SendData, OnError and OnComplete, and can override SendFragment,
    /// ConfigureUrl, OnHeadFailed, CleanupTransfer and OnFragmentComplete to shape requests and
    /// uploads.
    /// </summary>
    abstract class TransferCore : HttpClientCore
    {
        // Fields
        public static byte[] Utf8Bom = new byte[] { 0xef, 0xbb, 0xbf };

        protected internal bool AccumulatePages;

        protected internal PathSegmentList FormParameters = new PathSegmentList();

        /// <summary>
        /// Range text such as "100-199" or "100-", read by BuildRangeHeader and by the resume
        /// tests, where an empty value or exactly "0-" counts as no resume.
        /// </summary>
        protected internal ByteBuffer Range = new ByteBuffer();

        protected internal ByteBuffer RawRequest = new ByteBuffer();

        protected internal ByteBuffer RawResponse = new ByteBuffer();

        /// <summary>
        /// When true, RaiseTransferData calls ResetTransferredData before forwarding each chunk to
        /// the owner; set through the AllowTransferEventOnly config item and cleared by Initialize.
        /// </summary>
        bool allowTransferEventOnly;

        protected internal bool LogTransactions;

        long progressCurrent;

        /// <summary>
        /// Stored here and pushed to the base client only by ApplyTransferLimit(true) in
        /// PrepareDownload; FinishTransfer pushes 0 back, so the limit holds only between those two
        /// calls.
        /// </summary>
        protected internal long TransferredDataLimit;

        protected internal int EncryptionAlgorithm;

        /// <summary>
        /// Upload slice size in bytes, 1 or more; Initialize sets 10485760 (10 × 1024 × 1024).
        /// UploadFragments divides by it, so it must not be zero.
        /// </summary>
        protected internal int FragmentSize;

        /// <summary>
        /// Owner cast at construction when it implements ITransferEvents; when null, the Raise
        /// methods fire no events, though start, data and end calls still update progress.
        /// </summary>
        ITransferEvents events;

        /// <summary>
        /// Count of fragments sent so far, passed to OnFragmentComplete after each increment;
        /// UploadFragments starts it at StartByte / FragmentSize so a resumed upload reports its
        /// real position.
        /// </summary>
        int fragmentIndex;

        /// <summary>
        /// When true, a Range alone stops counting as a resume in CheckOverwrite, PrepareResume and
        /// PrepareDownload; StartByte above 0 still counts.
        /// </summary>
        protected internal bool NoResume;

        protected internal ByteBuffer ReceivedData = new ByteBuffer();

        /// <summary>
        /// Progress state: 0 idle, 1 upload begun and awaiting its start event, 2 upload running, 3
        /// download begun and awaiting its start event, 4 download running. UpdateProgress moves 1
        /// to 2 and 3 to 4; EndProgress returns it to 0.
        /// </summary>
        int progressState;

        protected internal bool UsePlatformHash;

        protected internal bool AllowRedirect;

        int fragmentCount;

        protected internal bool ProgressAbsolute;

        /// <summary>
        /// Bytes counted before the current request: StartByte when ProgressAbsolute, else 0, plus,
        /// in fragmented uploads, the counts of finished fragments that UpdateProgress folds in on
        /// each end event. progressCurrent holds the running count of the current request.
        /// </summary>
        long progressBase;

        /// <summary>
        /// Last percentage reported; reset to -1 so a first report of 0% passes a ProgressStep of 1
        /// (0 - (-1) = 1).
        /// </summary>
        int lastPercent;

        long progressTotal;

        protected internal bool Overwrite;

        protected internal int ProgressStep;

        /// <summary>
        /// Resume offset for uploads and downloads; it shapes the Range header, the skip into the
        /// upload source and the progress base. UploadFragments sets it back to 0 after a full
        /// pass.
        /// </summary>
        protected internal long StartByte;

        protected internal ByteBuffer TempPath = new ByteBuffer();

        /// <summary>
        /// Path that holds an encrypted download before decryption; PrepareDownload generates one
        /// from TempPath when empty, and CompleteDownload deletes the file and clears this after
        /// decrypting.
        /// </summary>
        protected internal ByteBuffer DownloadTempFile = new ByteBuffer();

        protected internal ByteBuffer EncryptionIV = new ByteBuffer();

        protected internal ByteBuffer EncryptionKey = new ByteBuffer();

        protected internal ByteBuffer Password = new ByteBuffer();

        protected internal RequestUrl LocalFile = new RequestUrl();

        protected internal IDataStream DownloadStream;

        protected internal IDataStream UploadStream;

        protected internal PathSegmentList Headers = new PathSegmentList();

        /// <summary>
        /// Nesting counter for BeginUploadProgress so only the outermost call resets counters;
        /// EndProgress decrements it and resets everything once it reaches 0 or below.
        /// </summary>
        int progressDepth;

        bool interrupted;

        // Constructors
        public TransferCore(object owner, object parent) : base(owner, parent) { if (owner is ITransferEvents) { events = (ITransferEvents)owner; } Initialize(); }

        /// <summary>
        /// SendText passes -1 as length, with the body already converted to bytes by Config.P.
        /// </summary>
        protected internal abstract void SendData(string target, int action, byte[] data, int length, bool complete);
        protected internal abstract void OnError(ByteBuffer response);
        protected internal abstract void OnComplete(ByteBuffer response);

        /// <summary>
        /// Restores the transfer settings to their defaults; called by the constructor and by
        /// Reset. ResetProgress runs with progressDepth already 0, so the decrement drops it below
        /// zero and EndProgress puts all progress counters back to their idle values.
        /// </summary>
        void Initialize()
        {
            AccumulatePages = true;
            LogTransactions = false;
            DownloadStream = null;
            TransferredDataLimit = 0;
            EncryptionAlgorithm = 0;
            fragmentCount = 0;
            fragmentIndex = 0;
            FragmentSize = 10485760;
            interrupted = false;
            Overwrite = false;
            ProgressAbsolute = true;
            progressDepth = 0;
            ProgressStep = 1;
            NoResume = false;
            StartByte = 0;
            UploadStream = null;
            UsePlatformHash = true;
            AllowRedirect = false;
            ResetProgress();
            ClearRawTransaction();
            mR(1048576);
            DownloadTempFile.v();
            EncryptionIV.v();
            EncryptionKey.v();
            Password.v();
            LocalFile.w();
            FormParameters.Clear();
            Headers.Clear();
            Range.v();
            ReceivedData.v();
            TempPath.v();
            O("AlwaysFireStartTransfer=True");
            allowTransferEventOnly = false;
            Config.L("utf-8");
            Config.s("utf-8");
        }

        public void SetEncryptionAlgorithm(int algorithm)
        {
            // The range 0 to 12 matches the algorithm numbers CreateDecryptor handles when
            // ChannelBase.e is not set; any other value throws 202 and keeps the old setting.
            if (algorithm < 0 || algorithm > 12) { throw new CngException(202, "Invalid encryption algorithm."); }
            EncryptionAlgorithm = algorithm;
        }

        /// <summary>
        /// Returns the EncryptionIV buffer as text; GetOrSetConfig uses it as the EncryptionIV
        /// getter and Post as the setter.
        /// </summary>
        public string ProcessPending()
        {
            return EncryptionIV.s();
        }

        public void Post(string value)
        {
            EncryptionIV.Q(value);
        }

        public string GetEncryptionKey()
        {
            return EncryptionKey.s();
        }

        public void SetEncryptionKey(string value)
        {
            EncryptionKey.Q(value);
        }

        /// <summary>
        /// Returns FragmentSize unchanged; GetOrSetConfig uses it as the FragmentSize getter.
        /// </summary>
        public int ResetSession()
        {
            return FragmentSize;
        }

        public void SetFragmentSize(int size)
        {
            // Zero or negative sizes throw 202; they would break the fragment count and index
            // divisions in UploadFragments.
            if (size < 1 || size > 2147483647) { throw new CngException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive."); }
            FragmentSize = size;
        }

        /// <summary>
        /// Returns the local file path, the same value as GetBytesTransferred; PrepareDownload
        /// hands it to Get when downloading to the local file.
        /// </summary>
        public string GetResponseState()
        {
            return GetBytesTransferred();
        }

        public void SetLocalFile(string path)
        {
            LocalFile.H(path);
            // After the path is stored, a non-zero LocalFile.X() nulls both streams, so a local
            // file and a stream are not kept side by side.
            if (LocalFile.X() != 0) { SetDownloadStream(null); SetUploadStream(null); }
        }

        /// <summary>
        /// Returns the local file path held in LocalFile; the file checks, cipher setup and upload
        /// source selection read the path through this method.
        /// </summary>
        public string GetBytesTransferred()
        {
            return LocalFile.i();
        }

        protected internal virtual void ConfigureUrl(RequestUrl url)
        {
        }

        public bool GetXPath()
        {
            return Overwrite;
        }

        public void SetOverwrite(bool overwrite)
        {
            Overwrite = overwrite;
        }

        /// <summary>
        /// Returns ProgressStep; GetOrSetConfig uses it as the ProgressStep getter.
        /// </summary>
        public int IsTrue()
        {
            return ProgressStep;
        }

        public void SetProgressStep(int step)
        {
            // With 0, ReportProgress fires on every update; with 10, a report at 20% is followed
            // next at 30% or later, besides the 100% and unknown-total reports.
            if (step < 0 || step > 99) { throw new CngException(202, "Valid values for ProgressStep are 0 to 99, inclusive."); }
            ProgressStep = step;
        }

        /// <summary>
        /// Order: base state first, then the transfer limit on the base client is set to 0, then
        /// Initialize restores this class's defaults.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SetTransferredDataLimit(0);
            Initialize();
        }

        /// <summary>
        /// Dispatches on the item name via item.e. For a matched name, item.f() true returns the
        /// current value as text and false stores the item's value and returns "". Unknown names go
        /// to the base class. FragmentSize and ProgressStep are stored through their validating
        /// setters, so bad values throw here too.
        /// </summary>
        protected internal override string GetOrSetConfig(ConfigItem item)
        {
            if (item.e("AccumulatePages"))
            {
                if (item.f())
                {
                    return AccumulatePages ? "True" : "False";
                }
                else
                {
                    AccumulatePages = item.b();
                }
            }
            else if (item.e("AllowTransferEventOnly"))
            {
                if (item.f())
                {
                    return allowTransferEventOnly ? "True" : "False";
                }
                else
                {
                    allowTransferEventOnly = item.b();
                }
            }
            else if (item.e("DownloadTempFile"))
            {
                if (item.f())
                {
                    return DownloadTempFile.s();
                }
                else
                {
                    DownloadTempFile.Q(item.u());
                }
            }
            else if (item.e("EncryptionIV"))
            {
                if (item.f())
                {
                    return ProcessPending();
                }
                else
                {
                    Post(item.u());
                }
            }
            else if (item.e("EncryptionKey"))
            {
                if (item.f())
                {
                    return GetEncryptionKey();
                }
                else
                {
                    SetEncryptionKey(item.u());
                }
            }
            else if (item.e("FragmentSize"))
            {
                if (item.f())
                {
                    return ResetSession() + "";
                }
                else
                {
                    SetFragmentSize(item.z());
                }
            }
            else if (item.e("Interrupt"))
            {
                // Interrupt acts only when item.f() is true and calls base.MarkInterrupted
                // directly, so this class's interrupted field is not set on this path.
                if (item.f())
                {
                    base.MarkInterrupted();
                }
            }
            else if (item.e("ProgressAbsolute"))
            {
                if (item.f())
                {
                    return ProgressAbsolute ? "True" : "False";
                }
                else
                {
                    ProgressAbsolute = item.b();
                }
            }
            else if (item.e("ProgressStep"))
            {
                if (item.f())
                {
                    return IsTrue() + "";
                }
                else
                {
                    SetProgressStep(item.z());
                }
            }
            else if (item.e("RawRequest") || item.e("FullRequest"))
            {
                // Both raw capture items need HasTransferredCapture and throw 602 without it,
                // whether read or written; a write is otherwise ignored and returns "".
                if (!HasTransferredCapture()) { throw new CngException(602, "You must set TransferredRequest to On first."); }
                if (item.f()) return RawRequest.s();
            }
            else if (item.e("RawResponse") || item.e("FullResponse"))
            {
                if (!HasTransferredCapture()) { throw new CngException(602, "You must set TransferredRequest to On first."); }
                if (item.f()) return RawResponse.s();
            }
            else if (item.e("TempPath"))
            {
                if (item.f())
                {
                    return TempPath.s();
                }
                else
                {
                    TempPath.Q(item.u());
                }
            }
            else if (item.e("TransferredDataLimit"))
            {
                if (item.f())
                {
                    return TransferredDataLimit + "";
                }
                else
                {
                    // Only stored; it reaches the base client when ApplyTransferLimit(true) runs
                    // in PrepareDownload.
                    TransferredDataLimit = item.xn();
                }
            }
            else if (item.e("UsePlatformHash"))
            {
                if (item.f())
                {
                    return UsePlatformHash ? "True" : "False";
                }
                else
                {
                    UsePlatformHash = item.b();
                }
            }
            else
            {
                return base.GetOrSetConfig(item);
            }
            return "";
        }

        /// <summary>
        /// Records the flag locally before passing it on to the base class.
        /// </summary>
        public override void MarkInterrupted()
        {
            interrupted = true;
            base.MarkInterrupted();
        }

        /// <summary>
        /// A non-null stream gives up the local file through LocalFile.w(), mirroring SetLocalFile,
        /// which nulls both streams; null leaves LocalFile as it is.
        /// </summary>
        public void SetDownloadStream(IDataStream stream)
        {
            DownloadStream = stream;
            if (DownloadStream != null) { LocalFile.w(); }
        }

        public void SetUploadStream(IDataStream stream)
        {
            UploadStream = stream;
            if (UploadStream != null) { LocalFile.w(); }
        }

        /// <summary>
        /// Maps action codes to method names; 4 and anything outside 1 to 8 throw 202.
        /// PerformRequest sends codes 7 and 8 as 5 with PATCH or MOVE as an override.
        /// </summary>
        protected internal void GetActionName(int action, ByteBuffer name)
        {
            switch (action)
            {
                case 1: name.Q("GET"); break;
                case 2: name.Q("POST"); break;
                case 3: name.Q("HEAD"); break;
                case 5: name.Q("PUT"); break;
                case 6: name.Q("DELETE"); break;
                case 7: name.Q("PATCH"); break;
                case 8: name.Q("MOVE"); break;
                default: throw new CngException(202, "Invalid HTTP action.");
            }
        }

        /// <summary>
        /// No stream or a negative position returns quietly, so the -1 that GetUploadPosition
        /// returns without a stream can be passed back unchecked. An IOException from the seek
        /// becomes 612.
        /// </summary>
        protected internal void SeekUploadStream(long position)
        {
            if (UploadStream == null || position < 0) { return; }
            try
            {
                UploadStream.U.Seek(position, System.IO.SeekOrigin.Begin);
            }
            catch (System.IO.IOException ex)
            {
                throw new CngException(612, CngException.v(ex));
            }
        }

        /// <summary>
        /// Returns -1 without an upload stream; a stream whose tg() is false throws 612 instead of
        /// returning a position.
        /// </summary>
        protected internal long GetUploadPosition()
        {
            if (UploadStream == null) { return -1; }
            if (UploadStream.tg() == false) { throw new CngException(612, "Upload stream must support seeking."); }
            return UploadStream.U.Position;
        }

        /// <summary>
        /// true pushes the stored TransferredDataLimit to the base client, false pushes 0.
        /// </summary>
        protected internal void ApplyTransferLimit(bool enable)
        {
            SetTransferredDataLimit(enable ? TransferredDataLimit : 0);
        }

        /// <summary>
        /// True when any of Password, EncryptionIV or EncryptionKey has a positive a();
        /// PrepareResume and PrepareDownload use it to decide whether a download is decrypted.
        /// </summary>
        protected internal bool ConfigurePrimary()
        {
            return Password.a() > 0 || EncryptionIV.a() > 0 || EncryptionKey.a() > 0;
        }

        /// <summary>
        /// Runs a whole-file cipher pass through CipherModeSelector. Encrypting writes to file,
        /// overwriting it, and reads from stream, else non-empty data, else the local file.
        /// Decrypting reads file and writes to the local file when one is set, honouring Overwrite
        /// via GetXPath; otherwise the cipher output is copied into data. Password takes precedence
        /// over key and IV, which otherwise both pass through DecodeKeyValue.
        /// </summary>
        protected internal void ProcessEncryption(string file, bool encrypt, ChunkBuffer data, IDataStream stream)
        {
            // Throws 508 when data is null and no local file path is set.
            if (data == null && j(GetBytesTransferred()) == 0) { throw new CngException(508, "Must provide either a file or data to encrypt/decrypt."); }
            CipherModeSelector cipher = new CipherModeSelector(null, B);
            if (encrypt)
            {
                cipher.SetOverwrite(true);
                cipher.SetOutputFile(file);
                if (stream != null)
                {
                    // The QA() result is passed on as the cipher's close-input-after-processing
                    // flag.
                    cipher.SetCloseInputAfterProcessing(QA());
                    cipher.SetDataStream(stream);
                }
                else if (data != null && data.n() > 0)
                {
                    cipher.SetInputData(data.u());
                }
                else
                {
                    cipher.SetInputFile(GetBytesTransferred());
                }
            }
            else
            {
                cipher.SetInputFile(file);
                if (j(GetBytesTransferred()) > 0)
                {
                    cipher.SetOverwrite(GetXPath());
                    cipher.SetOutputFile(GetBytesTransferred());
                }
            }
            cipher.SetMode(EncryptionAlgorithm);
            if (Password.a() > 0)
            {
                cipher.SetKeyPassword(Password.s());
            }
            else
            {
                ByteBuffer iv = new ByteBuffer();
                ByteBuffer key = new ByteBuffer();
                DecodeKeyValue(EncryptionIV.e(), iv);
                DecodeKeyValue(EncryptionKey.e(), key);
                cipher.SetIv(iv.e());
                cipher.SetKey(key.e());
            }
            if (encrypt) { cipher.EncryptFile(); }
            else { cipher.DecryptFile(); if (j(GetBytesTransferred()) == 0) { data.L(cipher.GetCipherOutput()); } }
        }

        /// <summary>
        /// Called by CleanupTransfer with the body stream it detached; for a DecryptingStream, and
        /// only when QA() is false, tU() runs and any failure becomes 2801.
        /// </summary>
        void FinishDecryption(IDataStream stream)
        {
            if (stream == null) { return; }
            if (stream is DecryptingStream && !QA()) { try { stream.tU(); } catch (System.Exception ex) { throw new CngException(ex, 2801, "Error during decryption."); } }
        }

        /// <summary>
        /// Builds the decrypting transform for PrepareDownload's DecryptingStream from the key and
        /// IV given by DeriveKeyAndIv. When ChannelBase.e is set, only algorithms 0 (AES) and 8
        /// (TripleDES) are built through AlgorithmFactory; otherwise each number 0 to 12 maps to
        /// its own transform, each given CBC mode and PKCS7 padding.
        /// </summary>
        protected internal System.Security.Cryptography.ICryptoTransform CreateDecryptor()
        {
            ByteBuffer key = new ByteBuffer();
            ByteBuffer iv = new ByteBuffer();
            DeriveKeyAndIv(key, iv);
            if (ChannelBase.e)
            {
                try
                {
                    if (EncryptionAlgorithm == 0)
                    {
                        System.Security.Cryptography.SymmetricAlgorithm algorithm = AlgorithmFactory.d("AES");
                        AlgorithmFactory.f(algorithm, System.Security.Cryptography.CipherMode.CBC);
                        AlgorithmFactory.m(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
                        algorithm.FeedbackSize = 128;
                        return algorithm.CreateDecryptor(key.e(), iv.e());
                    }
                    else if (EncryptionAlgorithm == 8)
                    {
                        System.Security.Cryptography.SymmetricAlgorithm algorithm = AlgorithmFactory.d("tripledes");
                        AlgorithmFactory.f(algorithm, System.Security.Cryptography.CipherMode.CBC);
                        AlgorithmFactory.m(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
                        algorithm.FeedbackSize = 64;
                        return algorithm.CreateDecryptor(key.e(), iv.e());
                    }
                    else
                    {
                        throw new CngException("FIPS does not support this algorithm.");
                    }
                }
                catch (System.Exception ex)
                {
                    // This catch also rewraps the rejection thrown just above, keeping only its
                    // message.
                    throw new CngException(ex.Message);
                }
            }
            else
            {
                switch (EncryptionAlgorithm)
                {
                    case 0: return new AesTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128);
                    case 1: return new BlowfishModeTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 2: return new Rc2Transform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 3: return new DesTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 4: return new BlowfishTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 5: return new TwofishTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 6: return new Rc4Transform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                    case 7: return new SkipjackTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 8: return new CastTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                    case 9: return new SerpentTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128);
                    case 10: return new RijndaelTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 16, 128);
                    case 11: return new ChaChaTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 0);
                    case 12:
                        try
                        {
                            return new ThreeFishTransform(key.e(), iv.e(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 0, 0x14, 1);
                        }
                        catch (AlgorithmException ex)
                        {
                            // An AlgorithmException from the ThreeFish transform becomes 2801.
                            throw new CngException(2801, CngException.v(ex));
                        }
                    default: throw new CngException(2801, "Error when creating decryptor.");
                }
            }
        }

        /// <summary>
        /// When both EncryptionKey and EncryptionIV are set they are decoded and used as given, and
        /// Password is ignored; if only one is set, both come from Password instead. Sizes follow
        /// the configured algorithm: key bytes are GetKeySize() / 8, so a 256-bit key gives 32
        /// bytes, and IV bytes come from GetIvSize(GetBlockSize()).
        /// </summary>
        protected internal void DeriveKeyAndIv(ByteBuffer key, ByteBuffer iv)
        {
            KeyDerivation derivation = new KeyDerivation();
            byte[] keyBytes = null;
            byte[] ivBytes = null;
            if (EncryptionKey.a() > 0 && EncryptionIV.a() > 0)
            {
                DecodeKeyValue(EncryptionKey.e(), key);
                DecodeKeyValue(EncryptionIV.e(), iv);
                return;
            }
            CipherModeSelector cipher = new CipherModeSelector(null, B);
            cipher.SetMode(EncryptionAlgorithm);
            keyBytes = new byte[cipher.GetKeySize() / 8];
            ivBytes = new byte[cipher.GetIvSize(cipher.GetBlockSize())];

            derivation.i(Password.s());
            // Any failure while deriving is reported as 2801 with a fixed message; the original
            // exception is dropped.
            try { derivation.i(10, keyBytes, ivBytes, false); key.X(keyBytes); iv.X(ivBytes); }
            catch (System.Exception) { throw new CngException(2801, "Error when generating Key and IV."); }
        }

        /// <summary>
        /// Passes value through an Asn1Writer and writes the result to output; ProcessEncryption
        /// and DeriveKeyAndIv use it for both key and IV.
        /// </summary>
        protected internal void DecodeKeyValue(byte[] value, ByteBuffer output)
        {
            Asn1Writer writer = new Asn1Writer(null, B);
            writer.v(false);
            writer.w(value);
            writer.P(8);
            try { writer.O(); }
            catch (CngException) { output.X(ChannelBase.N); }
            output.X(writer.j());
        }

        /// <summary>
        /// When H[1].D is zero, calls e() on a JsonDocument for the local file path; an IOException
        /// there becomes 611.
        /// </summary>
        protected internal void EnsureLocalFile()
        {
            if (H[1].D == 0)
            {
                try { new JsonDocument(GetBytesTransferred()).e(); }
                catch (System.IO.IOException ex) { throw new CngException(611, CngException.v(ex)); }
            }
        }

        /// <summary>
        /// A null or empty path returns at once and any exception from the delete is swallowed, so
        /// a failed cleanup does not replace the caller's outcome.
        /// </summary>
        protected internal void DeleteFileQuietly(string path)
        {
            if (path == null || path.Length == 0) { return; }
            try { new JsonDocument(path).O(); }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Builds a temp file name from TempPath into output; PrepareDownload uses it to fill
        /// DownloadTempFile when empty.
        /// </summary>
        protected internal void CreateTempFileName(ByteBuffer output)
        {
            string path = JsonDocument.P(TempPath.s()).v();
            output.Q(path);
        }

        /// <summary>
        /// An empty path returns 0 without touching the file system.
        /// </summary>
        protected internal long GetFileLength(string path)
        {
            if (j(path) > 0) { return new JsonDocument(path).P(); }
            return 0;
        }

        /// <summary>
        /// Picks the size by source: stream, then local file, then data. For a stream it is what
        /// remains from the current position: Length 1000 and Position 200 give 800.
        /// </summary>
        protected internal long GetUploadLength(ChunkBuffer data)
        {
            if (UploadStream != null) { return UploadStream.U.Length - UploadStream.U.Position; }
            if (LocalFile.X() != 0) { return new JsonDocument(GetBytesTransferred()).P(); }
            if (data.n() != 0) { return data.n(); }
            return 0;
        }

        /// <summary>
        /// Throws 611 when a local file is set and the JsonDocument check u() fails for its path.
        /// </summary>
        protected internal void CheckLocalFileReadable()
        {
            if (LocalFile.X() > 0 && new JsonDocument(GetBytesTransferred()).u() == false) { throw new CngException(611, "Cannot open file \"" + GetBytesTransferred() + "\" for reading."); }
        }

        /// <summary>
        /// Refuses to replace an existing local file unless Overwrite is true or the download
        /// resumes. Resume means StartByte above 0, or NoResume false with a Range that is
        /// non-empty and not "0-". Example: Overwrite false, file exists, StartByte 0: Range "100-"
        /// passes, Range "0-" throws 608.
        /// </summary>
        protected internal void CheckOverwrite()
        {
            if (LocalFile.X() > 0)
            {
                bool exists = new JsonDocument(GetBytesTransferred()).u();
                if (!Overwrite & exists && StartByte == 0) { if (NoResume || Range.a() == 0 || Range.vn("0-")) { throw new CngException(608, "LocalFile exists and Overwrite is set to False."); } }
            }
        }

        /// <summary>
        /// Writes the Range header value into header, or leaves it cleared. Without StartByte the
        /// Range text is used as is: "100-199" gives "bytes=100-199". With StartByte, the first
        /// byte is StartByte plus the number before Range's dash, and text after the dash becomes
        /// the last byte; StartByte 100 with no Range gives "bytes=100-".
        /// </summary>
        protected internal void BuildRangeHeader(ByteBuffer header)
        {
            header.v();
            if (StartByte <= 0 && Range.a() > 0)
            {
                header.Q("bytes=");
                header.Y(Range.s());
                return;
            }
            if (StartByte > 0)
            {
                long first = StartByte;
                long last = -1;
                if (Range.a() > 0)
                {
                    int dash = Range.vi('-');
                    // dash <= 0 rejects both a Range with no dash and one starting with '-', since
                    // a start offset is needed to add StartByte to.
                    if (dash <= 0) { throw new CngException(202, "The Range property's value is not formatted correctly."); }
                    header.vS(Range);
                    header.Q(0, dash);
                    first += header.j();
                    if (Range.a() > dash + 1)
                    {
                        header.Q(Range.vR(dash + 1));
                        last = header.j();
                        // first must stay below last: StartByte 150 with Range "0-100" gives first
                        // 150, not below 100, and throws 202.
                        if (first >= last) { throw new CngException(202, "The StartByte property must be less than the size of the byte range specified by the Range property."); }
                    }
                }
                header.Q("bytes=");
                header.u(first);
                header.f('-');
                if (last > -1) { header.u(last); }
            }
        }

        /// <summary>
        /// Uses the same resume test as CheckOverwrite. Plain downloads call SetAppend(true) when a
        /// local file is set. Decrypted downloads cannot resume into a stream (609) and call
        /// SetAppend(true) only when DownloadTempFile is set.
        /// </summary>
        protected internal void PrepareResume(bool decrypt)
        {
            if (StartByte > 0 || !NoResume && Range.a() > 0 && !Range.vn("0-"))
            {
                if (decrypt == false || ConfigurePrimary() == false) { if (LocalFile.X() > 0) { SetAppend(true); } }
                else
                {
                    if (DownloadStream != null) { throw new CngException(609, "Resuming a download of an encrypted file to a stream is not supported."); }
                    if (DownloadTempFile.a() > 0) { SetAppend(true); }
                }
            }
        }

        protected internal void PrepareDownload(bool decrypt)
        {
            PrepareDownload(decrypt, -1);
        }

        protected internal void PrepareDownload(bool decrypt, long total)
        {
            PrepareDownload(decrypt, total, true);
        }

        /// <summary>
        /// Sets up a download before the request: overwrite check for a local file, the transfer
        /// limit, then the destination. Decrypted downloads to a stream are wrapped in a
        /// DecryptingStream; to a file they go to DownloadTempFile, generated if empty but required
        /// when resuming, for CompleteDownload to decrypt. Plain downloads go to the stream or the
        /// local file; with neither, CompleteDownload copies the response data. total -1 leaves the
        /// total unknown until the start event.
        /// </summary>
        protected internal void PrepareDownload(bool decrypt, long total, bool startProgress)
        {
            if (DownloadStream == null && LocalFile.X() > 0) { CheckOverwrite(); }
            ApplyTransferLimit(true);
            if (decrypt && ConfigurePrimary())
            {
                if (DownloadStream != null) { SetRequestBody(new DecryptingStream(DownloadStream, CreateDecryptor())); }
                else
                {
                    if (DownloadTempFile.a() == 0)
                    {
                        if (StartByte > 0 || !NoResume && Range.a() > 0 && !Range.vn("0-")) { throw new CngException(610, "DownloadTempFile must be specified when resuming download of an encrypted file."); }
                        CreateTempFileName(DownloadTempFile);
                    }
                    Get(DownloadTempFile.s());
                }
            }
            else if (DownloadStream != null) { SetRequestBody(DownloadStream); }
            else if (LocalFile.X() > 0) { Get(GetResponseState()); }
            if (startProgress) { BeginDownloadProgress(total); }
        }

        /// <summary>
        /// Undoes the settings of PrepareDownload and PrepareResume: progress, append mode and the
        /// transfer limit, then runs CleanupTransfer.
        /// </summary>
        protected internal void FinishTransfer()
        {
            ResetProgress();
            SetAppend(false);
            ApplyTransferLimit(false);
            CleanupTransfer();
        }

        /// <summary>
        /// Without a temp file to decrypt, data goes to the caller's buffer when there is neither
        /// stream nor local file, and a local file goes through EnsureLocalFile. With decryption
        /// and a temp file, the temp file is decrypted to the local file or data, deleted, and
        /// DownloadTempFile cleared.
        /// </summary>
        protected internal void CompleteDownload(ChunkBuffer data, bool decrypt)
        {
            if (decrypt == false || DownloadTempFile.a() == 0) { if (DownloadStream == null) { if (LocalFile.X() == 0) { CopyResponseData(data); } else { EnsureLocalFile(); } } }
            if (decrypt && DownloadTempFile.a() > 0) { ProcessEncryption(DownloadTempFile.s(), false, data, null); DeleteFileQuietly(DownloadTempFile.s()); DownloadTempFile.v(); }
        }

        /// <summary>
        /// Chooses the upload source: an explicit file first, then UploadStream, then the local
        /// file. Returns true when none is set, false when a source was configured.
        /// </summary>
        protected internal bool PrepareUpload(string file)
        {
            if (j(file) > 0) { v(file); }
            else if (UploadStream != null) { DeleteWithBody(UploadStream); }
            else if (LocalFile.X() > 0) { v(GetBytesTransferred()); }
            else { return true; }
            return false;
        }

        /// <summary>
        /// Fills fragment with the next slice from StartByte: size is the smaller of FragmentSize
        /// and total - StartByte, e.g. total 25 MiB, StartByte 20 MiB and FragmentSize 10 MiB give
        /// 5 MiB. Stream and file sources loop until size bytes are read, writing each read at
        /// offset size - remaining; in-memory data is taken from offset StartByte.
        /// </summary>
        void ReadFragment(IDataStream source, ChunkBuffer data, bool fromFile, long total, ChunkBuffer fragment)
        {
            int size = (int)(total - StartByte > FragmentSize ? FragmentSize : total - StartByte);
            if (UploadStream != null | fromFile)
            {
                fragment.II(size);
                int remaining = size;
                while (remaining > 0)
                {
                    try
                    {
                        remaining -= source.yS(fragment.a(), size - remaining, remaining);
                    }
                    catch (System.IO.IOException ex)
                    {
                        fragment.c();
                        if (fromFile) { throw new CngException(611, "Error when reading file: " + CngException.v(ex)); }
                        else { throw new CngException(612, "Error when reading stream: " + CngException.v(ex)); }
                    }
                }
            }
            else { fragment.m(data.e((int)StartByte), size); }
        }

        /// <summary>
        /// Drives a fragmented upload. An empty upload fires a 0% and a 100% progress event and
        /// returns without sending. Otherwise the source is opened and moved to StartByte, count
        /// and starting index are computed, and each fragment is read, passed to SendFragment and
        /// reported to OnFragmentComplete, which can cancel with 606. On success StartByte and the
        /// counters go back to 0 and the source is closed.
        /// </summary>
        protected internal void UploadFragments(long total, ChunkBuffer data, string file)
        {
            if (total == 0)
            {
                // Both progress events are best-effort: exceptions from the owner's handler are
                // swallowed.
                try { RaiseProgress(0, 0, 0, 0); } catch (System.Exception) { }
                try { RaiseProgress(0, 0, 0, 100); } catch (System.Exception) { }
                return;
            }
            bool fromFile = false;
            FileReadStream fileStream = null;
            // A file source is used for an explicit file, or for the local file when no
            // UploadStream is set.
            if (j(file) > 0 || UploadStream == null && LocalFile.X() > 0)
            {
                string path = j(file) > 0 ? file : GetBytesTransferred();
                try
                {
                    fileStream = new FileReadStream(path);
                    if (StartByte > 0) { fileStream.xo(StartByte); }
                }
                catch (System.Exception) { if (fileStream != null) { try { fileStream.tF(); } catch (System.IO.IOException) { } } throw new CngException(611, "Cannot open file \"" + path + "\" for reading."); }
                fromFile = true;
            }
            else if (UploadStream != null && StartByte > 0)
            {
                try { UploadStream.xo(StartByte); }
                catch (System.Exception) { throw new CngException(612, "Could not seek upload stream to StartByte."); }
            }
            // Ceiling division: total 26214400 with FragmentSize 10485760 gives 2 + 1 = 3; an
            // exact multiple adds nothing.
            fragmentCount = (int)(total / FragmentSize) + (total % FragmentSize == 0 ? 0 : 1);
            // Resuming at StartByte 10485760 with that size starts the index at 1, so the first
            // OnFragmentComplete reports 2 of 3.
            fragmentIndex = (int)(StartByte / FragmentSize);
            if (StartByte < total)
            {
                BeginUploadProgress(total);
                try
                {
                    ChunkBuffer fragment = new ChunkBuffer();
                    // Nothing in this loop itself advances StartByte; it ends when an override of
                    // SendFragment raises StartByte to total, or when an exception leaves it.
                    while (StartByte < total)
                    {
                        ReadFragment(!fromFile ? UploadStream : fileStream, data, fromFile, total, fragment);
                        SendFragment(fragment, total);
                        fragmentIndex++;
                        // The one-element array lets OnFragmentComplete hand back a cancel flag.
                        bool[] cancel = new bool[1];
                        OnFragmentComplete(fragmentIndex, fragmentCount, cancel);
                        if (cancel[0]) { throw new CngException(606, "Upload was aborted by user."); }
                    }
                }
                catch (CngException)
                {
                    // Only a CngException closes the file here before rethrowing; the finally
                    // still ends the progress scope opened by BeginUploadProgress.
                    if (fromFile) { try { fileStream.tF(); } catch (System.IO.IOException) { } }
                    throw;
                }
                finally { ResetProgress(); }
            }
            // Cleared so a later upload starts from the beginning unless StartByte is set again.
            StartByte = 0;
            fragmentIndex = fragmentCount = 0;
            // The upload stream is closed here only when QA() is true.
            if (UploadStream != null && QA())
            {
                try { UploadStream.tF(); }
                catch (System.Exception ex) { throw new CngException(612, "Error when closing stream: " + CngException.v(ex)); }
            }
            if (fromFile)
            {
                try { fileStream.tF(); }
                catch (System.IO.IOException ex) { throw new CngException(611, "Error when closing file: " + CngException.v(ex)); }
            }
        }

        /// <summary>
        /// Empty here; the loop in UploadFragments depends on an override moving StartByte forward.
        /// </summary>
        protected internal virtual void SendFragment(ChunkBuffer fragment, long total)
        {
        }

        /// <summary>
        /// Percent from progressBase + progressCurrent over progressTotal. An unknown total (-1)
        /// gives -1. With nothing done, an empty total gives 100 once running (state 2 or 4),
        /// otherwise 0. Otherwise the ratio is truncated: 2500 of 10000 gives 25, 9999 of 10000
        /// gives 99, and only an exact match reaches 100.
        /// </summary>
        int ComputePercent()
        {
            long done = progressBase + progressCurrent;
            if (progressTotal == -1) { return -1; }
            if (done == 0) { if (progressTotal == 0) { if (progressState == 2 || progressState == 4) { return 100; } } return 0; }
            if (done == progressTotal) return 100;
            return (int)((double)done / (double)progressTotal * 100);
        }

        /// <summary>
        /// Starts download progress in state 3. With ProgressAbsolute, counts include StartByte:
        /// StartByte 1000 of a 5000-byte file starts at base 1000 and total 5000; without it base
        /// is 0 and total 4000. A negative total leaves progressTotal at -1 for UpdateProgress to
        /// fill at the start event.
        /// </summary>
        protected internal void BeginDownloadProgress(long total)
        {
            ResetProgress();
            progressBase = ProgressAbsolute ? StartByte : 0;
            progressCurrent = 0;
            if (total >= 0)
            {
                progressTotal = total;
                if (ProgressAbsolute == false) { progressTotal -= StartByte; }
            }
            progressState = 3;
        }

        /// <summary>
        /// Only the outermost call, at progressDepth 0, resets counters and enters state 1; nested
        /// calls just raise the depth, so the outer totals stay and each ResetProgress unwinds one
        /// level.
        /// </summary>
        protected internal void BeginUploadProgress(long total)
        {
            if (progressDepth == 0)
            {
                ResetProgress();
                progressDepth++;
                progressBase = ProgressAbsolute ? StartByte : 0;
                progressCurrent = 0;
                progressTotal = total;
                if (ProgressAbsolute == false) { progressTotal -= StartByte; }
                progressState = 1;
                return;
            }
            progressDepth++;
        }

        /// <summary>
        /// Reports when the total is unknown (-1), at 100, or when the percent has grown by at
        /// least ProgressStep since the last report: with step 5 and last 20, 24 is skipped and 25
        /// is sent.
        /// </summary>
        void ReportProgress(int direction)
        {
            int percent = ComputePercent();
            if (percent == -1 || percent == 100 || percent - lastPercent >= ProgressStep)
            {
                lastPercent = percent;
                RaiseProgress(direction, progressBase + progressCurrent, progressTotal, lastPercent);
            }
        }

        protected internal void ResetProgress()
        {
            EndProgress(false);
        }

        /// <summary>
        /// force ends the scope regardless of nesting; UpdateProgress uses it when the count
        /// reaches the total. After the reset, ComputePercent sees total -1 and returns -1.
        /// </summary>
        void EndProgress(bool force)
        {
            progressDepth--;
            if (force || progressDepth <= 0)
            {
                progressDepth = 0;
                progressState = 0;
                progressBase = progressCurrent = progressTotal = -1;
                lastPercent = -1;
            }
        }

        /// <summary>
        /// Advances the state machine from the base client's events: bytes is -1 for a start event,
        /// -2 for an end event, otherwise the base's byte count. State 0 ignores all events, states
        /// 1 and 2 accept only direction 0, and states 3 and 4 only direction 1.
        /// </summary>
        void UpdateProgress(int direction, long bytes)
        {
            if (progressState == 0 || ((progressState <= 2 && direction != 0) || (progressState >= 3 && direction != 1))) { return; }
            switch (progressState)
            {
                // The first upload event reports the starting percent; the state moves to 2 even
                // if the owner's handler throws.
                case 1:
                    try
                    {
                        ReportProgress(direction);
                    }
                    finally { progressState = 2; }
                    break;
                case 2:
                    if (bytes != -1)
                    {
                        // An end event inside a fragmented upload: unless the total is reached,
                        // the request's count is folded into progressBase and the next request
                        // counts from 0, so after a 10485760-byte fragment the base grows by
                        // 10485760.
                        if (bytes == -2)
                        {
                            if (progressBase + progressCurrent == progressTotal) { bytes = 0; }
                            else
                            {
                                progressBase += progressCurrent;
                                progressCurrent = 0;
                                return;
                            }
                        }
                        else if (progressBase + bytes > progressTotal) { bytes = progressTotal - progressBase; }
                        // Counts beyond what remains were clamped just above so progress cannot
                        // pass the total; reaching it ends the scope with force.
                        if (bytes >= 0) { progressCurrent = bytes; }
                        try
                        {
                            ReportProgress(direction);
                        }
                        finally { if (progressBase + progressCurrent == progressTotal) { EndProgress(true); } }
                    }
                    break;
                case 3:
                    // An unknown total is filled at the start event from H[1].D, plus StartByte
                    // when ProgressAbsolute; it stays -1 when base.GetResponseState() and
                    // GetBodyMode() both return 2.
                    if (progressTotal < 0)
                    {
                        if (base.GetResponseState() != 2 || GetBodyMode() != 2) { progressTotal = H[1].D; if (ProgressAbsolute) { progressTotal += StartByte; } }
                        else { progressTotal = -1; }
                    }
                    try
                    {
                        ReportProgress(direction);
                    }
                    finally { progressState = 4; }
                    break;
                case 4:
                    // An end event with an unknown total ends progress at once, without a final
                    // report.
                    if (bytes == -2)
                    {
                        if (progressBase + progressCurrent == progressTotal) { bytes = 0; }
                        else if (progressTotal == -1) { EndProgress(true); return; }
                    }
                    if (bytes >= 0) { progressCurrent = bytes; }
                    try
                    {
                        ReportProgress(direction);
                    }
                    finally { if (progressBase + progressCurrent == progressTotal) { EndProgress(true); } }
                    break;
            }
        }

        protected internal void SendText(string target, int action, string body)
        {
            SendText(target, action, body, true);
        }

        /// <summary>
        /// The body is converted through Config.P and sent with length -1.
        /// </summary>
        protected internal void SendText(string target, int action, string body, bool complete)
        {
            SendData(target, action, Config.P(body), -1, complete);
        }

        /// <summary>
        /// Clears the per-request lists and body settings. The body stream from P() is captured
        /// before SetRequestBody(null) so FinishDecryption can still finish a DecryptingStream
        /// after it is detached.
        /// </summary>
        protected internal virtual void CleanupTransfer()
        {
            FormParameters.Clear();
            Headers.Clear();
            Get("");
            v("");
            IDataStream stream = P();
            SetRequestBody(null);
            DeleteWithBody(null);
            FinishDecryption(stream);
        }

        /// <summary>
        /// Converts the response bytes to text; when they begin with Utf8Bom those bytes are left
        /// out of the conversion.
        /// </summary>
        protected internal void ReadResponseText(ByteBuffer text)
        {
            byte[] data = GetTransferredData();
            if (ParameterSet2.n(data, Utf8Bom)) { text.Q(Config.m(data, Utf8Bom.Length, data.Length - Utf8Bom.Length)); return; }
            text.Q(Config.r(data));
        }

        protected internal virtual void OnHeadFailed()
        {
        }

        protected internal void CopyResponseData(ChunkBuffer data)
        {
            data.L(GetTransferredData());
        }

        /// <summary>
        /// Runs one request and routes its result. PATCH (7) and MOVE (8) go out as action 5 with
        /// the method name overridden, and the override is cleared in finally even on failure. A
        /// failure with a non-empty response goes to OnError unless error.f() is 301 or 201; those
        /// and failures without a body are rethrown, a HEAD failure calling OnHeadFailed first.
        /// With complete, OnComplete then gets the response text.
        /// </summary>
        protected internal void PerformRequest(int action, bool complete)
        {
            CngException error = null;
            try
            {
                if (action == 7) { SetRequestUrlOverride("PATCH"); action = 5; }
                else if (action == 8) { SetRequestUrlOverride("MOVE"); action = 5; }
                PerformAction(action);
            }
            catch (CngException ex)
            {
                error = ex;
            }
            finally { SetRequestUrlOverride(""); }
            ByteBuffer response = new ByteBuffer();
            if (error != null)
            {
                ReadResponseText(response);
                if (response.a() > 0 && error.f() != 301 && error.f() != 201) { OnError(response); }
                else
                {
                    if (action == 3) { OnHeadFailed(); }
                    throw error;
                }
            }
            if (complete)
            {
                ReadResponseText(response);
                OnComplete(response);
            }
        }

        /// <summary>
        /// Request capture joins the bytes in SentRequestBytes, when present, with
        /// TransferredRequestBuffer; both methods throw 602 when capture is off.
        /// </summary>
        void AppendRawRequest(ByteBuffer output)
        {
            if (HasTransferredCapture() == false) { throw new CngException(602, "You must set TransferredRequest to ON first."); }
            output.Y((SentRequestBytes != null ? ByteUtility.vK(SentRequestBytes) : "") + ByteUtility.vK(TransferredRequestBuffer.e()));
        }

        void AppendRawResponse(ByteBuffer output)
        {
            if (HasTransferredCapture() == false) { throw new CngException(602, "You must set TransferredRequest to ON first."); }
            output.Y(GetStatusLine() + "\r\n" + GetTransferredHeaders() + "\r\n" + ByteUtility.vT(GetTransferredData()));
        }

        /// <summary>
        /// Returns the value of the first request header whose entry matches name through n(), or
        /// "" when none does.
        /// </summary>
        protected internal string GetRequestHeader(string name)
        {
            PathSegmentList headers = this.GetRequestHeaders();
            for (int i = 0; i < headers.Y(); i++)
            {
                HeaderEntry entry = (HeaderEntry)headers.s(i);
                if (entry.n(name)) { return entry.s(); }
            }
            return "";
        }

        /// <summary>
        /// Appends this transaction's request and response to RawRequest and RawResponse when
        /// capture is on, with begin and end markers when LogTransactions is set. Failures are
        /// swallowed, so a failure partway may leave the request logged without its response.
        /// </summary>
        protected internal void CaptureRawTransaction()
        {
            if (HasTransferredCapture() == false) { return; }
            try
            {
                if (LogTransactions) { RawRequest.Y("*********BEGIN REQUEST*********\r\n"); }
                AppendRawRequest(RawRequest);
                if (LogTransactions)
                {
                    RawRequest.Y("\r\n*********END REQUEST*********\r\n");
                    RawResponse.Y("*********BEGIN RESPONSE*********\r\n");
                }
                this.AppendRawResponse(RawResponse);
                if (LogTransactions) { RawResponse.Y("\r\n*********END RESPONSE*********\r\n"); }
            }
            catch (System.Exception) { }
        }

        protected internal void ClearRawTransaction()
        {
            RawRequest.v();
            RawResponse.v();
        }

        /// <summary>
        /// Form parameters allow duplicate names, so repeated calls append; headers replace by name
        /// instead.
        /// </summary>
        protected internal void AddParameter(string name, string value)
        {
            AddEntry(FormParameters, name, value, true);
        }

        protected internal void AddParameterIfNotEmpty(string name, string value)
        {
            if (value != null && j(value) > 0) { AddParameter(name, value); }
        }

        /// <summary>
        /// Integer-valued variant; like the string form, it replaces an existing header of the same
        /// name.
        /// </summary>
        protected internal void AddHeader(string name, int value)
        {
            SortKey entry = new SortKey();
            entry.SetPrimaryKey(name);
            entry.InitSecondaryCapacity(value);
            AddOrReplaceEntry(Headers, entry, false);
        }

        protected internal void AddHeader(string name, string value)
        {
            AddEntry(Headers, name, value, false);
        }

        protected internal void AddEntry(PathSegmentList list, string name, string value, bool allowDuplicates)
        {
            SortKey entry = new SortKey();
            entry.SetPrimaryKey(name);
            entry.SetSecondaryKey(value);
            AddOrReplaceEntry(list, entry, allowDuplicates);
        }

        /// <summary>
        /// An empty name is dropped. With allowDuplicates the entry is appended; otherwise an
        /// existing entry found by FindEntry keeps its position and only takes the new value.
        /// </summary>
        void AddOrReplaceEntry(PathSegmentList list, SortKey entry, bool allowDuplicates)
        {
            if (j(entry.GetPrimaryKey()) == 0) { return; }
            int index = allowDuplicates ? -1 : this.FindEntry(list, entry.GetPrimaryKey());
            if (index >= 0) { ((SortKey)list.s(index)).SetSecondaryKey(entry.GetSecondaryKey()); return; }
            list.Add(entry);
        }

        protected internal void AddHeaderIf(bool condition, string name, int value)
        {
            if (condition) { AddHeader(name, value); }
        }

        protected internal void AddHeaderIf(bool condition, string name, string value)
        {
            if (condition) { AddHeader(name, value); }
        }

        protected internal void AddHeaderIfNotEmpty(string name, string value)
        {
            AddHeaderIf(value != null && j(value) > 0, name, value);
        }

        protected internal bool ContainsEntry(PathSegmentList list, string name)
        {
            return FindEntry(list, name) >= 0;
        }

        /// <summary>
        /// Linear search returning the first index whose primary key compares as 0 with name
        /// through v, or -1.
        /// </summary>
        protected internal int FindEntry(PathSegmentList list, string name)
        {
            for (int i = 0; i < list.Y(); i++)
            {
                SortKey entry = (SortKey)list.s(i);
                if (this.v(name, entry.GetPrimaryKey()) == 0) { return i; }
            }
            return -1;
        }

        protected internal void SplitList(string text, string separators, StringList list)
        {
            SplitList(text, separators, list, true, false, false);
        }

        /// <summary>
        /// Adds tokens from text split on separators. With trim, item.i() runs and, unless
        /// keepEmpty, an empty result is skipped; unless allowDuplicates, a token list.n already
        /// finds is not added again. Empty text returns before list is touched.
        /// </summary>
        protected internal void SplitList(string text, string separators, StringList list, bool trim, bool keepEmpty, bool allowDuplicates)
        {
            if (j(text) == 0) { return; }
            StringTokenizer tokenizer = new StringTokenizer(text, separators, false);
            tokenizer.m(keepEmpty == false);
            list.i();
            ByteBuffer item = new ByteBuffer();
            while (tokenizer.G())
            {
                item.Q(tokenizer.L());
                if (trim) { item.i(); if (keepEmpty == false && item.a() == 0) { continue; } }
                if (allowDuplicates || list.n(item.s()) < 0) { list.v(item.s()); }
            }
        }

        protected internal void RequireValue(string value, string message)
        {
            RequireValue(value, message, false);
        }

        /// <summary>
        /// A null or empty value throws 604 when missing is true, otherwise 202; the two-argument
        /// form uses 202.
        /// </summary>
        protected internal void RequireValue(string value, string message, bool missing)
        {
            if (value == null || j(value) == 0) { throw new CngException(missing ? 604 : 202, message); }
        }

        /// <summary>
        /// Owner first, then -2 to UpdateProgress, which folds in a finished fragment or ends the
        /// progress run.
        /// </summary>
        public override void RaiseEndTransfer(int direction)
        {
            if (events != null) { events.FK(direction); }
            UpdateProgress(direction, -2);
        }

        public override void RaiseError(int code, string description)
        {
            if (events != null) { events.CI(code, description); }
        }

        public virtual void OnFragmentComplete(int index, int count, bool[] cancel)
        {
        }

        public override void RaiseHeader(string field, string value)
        {
            if (events != null) { events.Cq(field, value); }
        }

        public override void RaiseLog(int level, string message, string logType)
        {
            if (events != null) { events.yA(level, message, logType); }
        }

        public void RaiseProgress(int direction, long transferred, long total, int percent)
        {
            if (events != null) { events.Jt(direction, transferred, total, percent); }
        }

        /// <summary>
        /// -1 marks a start event for UpdateProgress, moving state 1 to 2 or 3 to 4.
        /// </summary>
        public override void RaiseStartTransfer(int direction)
        {
            if (events != null) { events.FD(direction); }
            UpdateProgress(direction, -1);
        }

        /// <summary>
        /// With AllowTransferEventOnly set, ResetTransferredData runs before the owner sees the
        /// chunk; progress then uses the base's byte count rather than length.
        /// </summary>
        public override void RaiseTransferData(int direction, long position, int length, byte[] data)
        {
            if (allowTransferEventOnly) { ResetTransferredData(); }
            if (events != null) { events.JF(direction, position, length, data); }
            UpdateProgress(direction, base.GetBytesTransferred());
        }
    }
}
