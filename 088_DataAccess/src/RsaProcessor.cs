/*
 * Runs RSA operations over input taken from a caller's stream, a file path or an in-memory byte
 * buffer, and writes results to a file or an in-memory buffer. Signing and verifying first hash
 * the input with a separate hasher, or use a hash value the caller supplied. The key comes either
 * from KeyParts component buffers or from a certificate. Named settings are read and written as
 * strings through Qj. The remaining types match slash-separated paths with predicates against a
 * tree of PrefixMap nodes: PathMatcher parses the path into XPathStep objects and tracks progress
 * per subtree with MatchState as the caller reports parent/child pairs.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DataAccess {
    /// <summary>
    /// Keeps all inputs, keys and options in fields, so each operation works from whatever setters
    /// ran earlier, and ResetState returns it to the defaults. Stream fields exist only for the
    /// length of one call: OpenStreams fills them and CloseStreams releases them in a finally
    /// block.
    /// </summary>
    internal sealed class RsaProcessor : EmptyBytes {
        /// <summary>
        /// Shared RSA engine for the key loaded by LoadKey or LoadPublicKey. Qj replaces it when
        /// the FIPS setting changes, so any key loaded before then is not carried over.
        /// </summary>
        private CryptoService crypto;
        private int hashAlgorithm;
        private CertificateHandle keyCertificate;
        private CertificateHandle signerCertificate;
        private CertificateHandle recipientCertificate;
        private IProgressSink progressSink;
        /// <summary>
        /// When a caller sets this, OpenStreams uses it in place of inputFile or inputData, and
        /// closeInputAfterProcessing decides whether it is closed afterwards.
        /// </summary>
        protected internal DataStream inputStream;
        private DataStream outputStream;
        /// <summary>
        /// Progress counters. OpenStreams zeroes both, HashInput feeds processedBytes through
        /// UpdateProgress, and totalBytes is -1 when the input length could not be read.
        /// </summary>
        private long totalBytes;
        private long processedBytes;
        private bool overwrite;
        private bool base64Encoded;
        private bool useOaep;
        /// <summary>
        /// Recomputed from the modulus length each time a key is loaded. The constructor's 1024 is
        /// only what Qj reports before any key load.
        /// </summary>
        private int keySize;
        /// <summary>
        /// -1 is the starting value. It is passed unchanged to the sign and verify calls.
        /// </summary>
        private int saltLength;
        private bool usePss;
        private bool checkDigestInfo;
        private bool closeInput;
        private bool closeOutput;
        /// <summary>
        /// Apply only to streams the caller supplied. Streams that OpenStreams creates itself are
        /// always closed.
        /// </summary>
        private bool closeInputAfterProcessing;
        private bool closeOutputAfterProcessing;
        private KeyParts key = new KeyParts();
        private KeyParts recipientKey = new KeyParts();
        private KeyParts signerKey = new KeyParts();
        /// <summary>
        /// Cleared in ResetState. It is protected internal, so only derived or same-assembly code
        /// can reach it.
        /// </summary>
        protected internal DigestState pendingBuffer = new DigestState();
        private ByteBuffer2 signature = new ByteBuffer2();
        private ByteBuffer2 hashValue = new ByteBuffer2();
        /// <summary>
        /// The input source is picked by ComputeHash and OpenStreams in this order: inputStream,
        /// then inputFile if non-empty, then inputData.
        /// </summary>
        private ByteBuffer2 inputFile = new ByteBuffer2();
        private ByteBuffer2 outputFile = new ByteBuffer2();
        private DigestState inputData = new DigestState();
        private ByteBuffer2 outputData = new ByteBuffer2();
        private ByteBuffer2 oaepParams = new ByteBuffer2();
        private ByteBuffer2 mgf1HashAlgorithm = new ByteBuffer2();
        /// <summary>
        /// A sink object that is not an IProgressSink is ignored, and progress and status calls
        /// then do nothing.
        /// </summary>
        public RsaProcessor(object sink, object owner) : base(owner) {
            if (sink is IProgressSink) {
                progressSink = (IProgressSink)sink;
            }
            keySize = 1024;
            crypto = new CryptoService();
            // Set before ResetState runs. ResetState does not touch saltLength, keySize,
            // checkDigestInfo or the close-after flags, so these constructor values last until Qj
            // changes them.
            saltLength = -1;
            checkDigestInfo = true;
            closeInputAfterProcessing = true;
            closeOutputAfterProcessing = true;
            // ResetState calls crypto.FinishOperation, so crypto has to be created first.
            ResetState();
            // Set after ResetState because ResetState does not reset the MGF1 hash name. This is
            // its only default.
            mgf1HashAlgorithm.M("SHA256");
        }
        /// <summary>
        /// The value goes into hashValue, not into an input source. Clearing all three input
        /// sources means ComputeHash skips hashing and signs or verifies these bytes directly as
        /// the hash.
        /// </summary>
        public void SetInputData(byte[] value) {
            inputStream = null;
            inputData.o();
            inputFile.l();
            hashValue.b(value);
        }
        public byte[] GetSignature() {
            return signature.M();
        }
        public void SetSignature(byte[] value) {
            signature.b(value);
        }
        public void SetHashAlgorithm(int value) {
            hashAlgorithm = value;
        }
        public void SetUseOaep(bool value) {
            useOaep = value;
        }
        public void SetUsePss(bool value) {
            usePss = value;
        }
        /// <summary>
        /// Clearing hashValue means a hash set earlier cannot outlive a new data input. ComputeHash
        /// will rehash from inputData.
        /// </summary>
        public void SetRawData(byte[] value) {
            hashValue.l();
            inputData.PQ(value);
        }
        public byte[] GetOutputData() {
            return outputData.M();
        }
        /// <summary>
        /// Like SetRawData, this drops any stored hash, so the next sign or verify hashes the file.
        /// </summary>
        public void SetInputFilePath(string value) {
            hashValue.l();
            inputFile.M(value);
        }
        public void SetOutputFilePath(string value) {
            outputFile.M(value);
        }
        public void SetOverwrite(bool value) {
            overwrite = value;
        }
        public void SetBase64Encoded(bool value) {
            base64Encoded = value;
        }
        public string GetMgf1HashAlgorithm() {
            return mgf1HashAlgorithm.f();
        }
        public void SetMgf1HashAlgorithm(string value) {
            mgf1HashAlgorithm.M(value);
        }
        public string GetOaepParams() {
            return oaepParams.f();
        }
        public void SetOaepParams(string value) {
            oaepParams.M(value);
        }
        public void SetKeyCertificate(CertificateHandle value) {
            keyCertificate = value;
        }
        public CertificateHandle GetKeyCertificate() {
            return keyCertificate;
        }
        public void SetSignerCertificate(CertificateHandle value) {
            signerCertificate = value;
        }
        /// <summary>
        /// Reads or writes one named setting. For each recognised name, when request.S() is true
        /// the current value is returned as text; otherwise the field is assigned from the request
        /// and an empty string is returned. ExchangeAlgorithm and SignatureAlgorithm only have a
        /// read branch. Writing them falls through the name checks to base.Qj, as any unknown name
        /// does.
        /// </summary>
        protected internal override string Qj(SettingRequest request) {
            if (request.a("UseOAEP")) {
                if (request.S()) {
                    return useOaep.ToString() ?? "";
                }
                useOaep = request.b();
            } else if (request.a("UsePSS")) {
                if (request.S()) {
                    return usePss.ToString() ?? "";
                }
                usePss = request.b();
            } else if (request.a("SaltLength")) {
                if (request.S()) {
                    return saltLength.ToString();
                }
                saltLength = request.J();
            } else if (request.a("KeySize")) {
                if (request.S()) {
                    return keySize.ToString();
                }
                keySize = request.J();
            } else {
                // Fixed strings: this branch reports constants and stores nothing.
                if (request.a("ExchangeAlgorithm") && request.S()) {
                    return "RSA-PKCS1-KeyEx";
                }
                if (request.a("SignatureAlgorithm") && request.S()) {
                    return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                }
                if (request.a("CloseInputStreamAfterProcessing")) {
                    if (request.S()) {
                        return closeInputAfterProcessing.ToString() ?? "";
                    }
                    closeInputAfterProcessing = request.b();
                } else if (request.a("CloseOutputStreamAfterProcessing")) {
                    if (request.S()) {
                        return closeOutputAfterProcessing.ToString() ?? "";
                    }
                    closeOutputAfterProcessing = request.b();
                } else if (request.a("KeyFormat")) {
                    if (request.S()) {
                        return key.GetKeyFormat().ToString();
                    }
                    key.SetKeyFormat(request.J());
                    signerKey.SetKeyFormat(request.J());
                    recipientKey.SetKeyFormat(request.J());
                } else if (request.a("UseFIPSCompliantAPI")) {
                    if (request.S()) {
                        return base.Qj(request);
                    }
                    if (EmptyBytes.hmp != request.b()) {
                        base.Qj(request);
                        crypto = new CryptoService();
                    }
                } else if (request.a("MGF1HashAlgorithm")) {
                    if (request.S()) {
                        return GetMgf1HashAlgorithm() ?? "";
                    }
                    SetMgf1HashAlgorithm(request.T());
                } else if (request.a("OAEPparams")) {
                    if (request.S()) {
                        return GetOaepParams() ?? "";
                    }
                    SetOaepParams(request.T());
                } else if (request.a("CheckDigestInfo")) {
                    if (request.S()) {
                        return checkDigestInfo.ToString() ?? "";
                    }
                    checkDigestInfo = request.b();
                } else {
                    return base.Qj(request);
                }
            }
            return "";
        }
        /// <summary>
        /// Loads the key before opening streams, so a missing key fails without creating an output
        /// file. Reads the whole input into memory, converts it with Base64Encoder.U when
        /// base64Encoded is set, runs the RSA call with the OAEP flag, parameters and both hash
        /// names, and writes the bytes to the output stream. I/O failures become EdiException 104,
        /// and cryptographic failures are wrapped.
        /// </summary>
        public void Encrypt() {
            ByteBuffer2 input = new ByteBuffer2();
            ByteBuffer2 result = new ByteBuffer2();
            string hashName = Base64Encoder.V(hashAlgorithm);
            ByteBuffer2 parameters = new ByteBuffer2();
            // OAEP parameters are only converted when OAEP is on and the string is non-empty.
            // Otherwise an empty parameter buffer is passed.
            if (useOaep && oaepParams.k() > 0) {
                Base64Encoder.U(oaepParams.f(), parameters);
            }
            LoadKey();
            OpenStreams();
            try {
                ReadAllInput(input);
                if (base64Encoded) {
                    Base64Encoder.U(input.f(), result);
                    input.a(result.M(), result.k());
                    result.l();
                }
                result.q(crypto.RsaDecryptOaep(input.M(), useOaep, parameters.M(), hashName, mgf1HashAlgorithm.f()));
                outputStream.vr(result.M());
                return;
            } catch (System.IO.IOException ex) {
                throw new EdiException(104, "An I/O exception has occurred: " + EdiException.J(ex));
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(ex);
            } finally {
                // Runs on success and on failure. When output went to memory, this is the point
                // where GetOutputData receives the result.
                CloseStreams();
            }
        }
        /// <summary>
        /// Order matters: ComputeHash fills hashValue, or checks that one was given, before
        /// SignHash reads it.
        /// </summary>
        public void SignData() {
            ComputeHash();
            SignHash();
        }
        public bool VerifySignature() {
            ComputeHash();
            return VerifyHash();
        }
        /// <summary>
        /// Called by the constructor and available to derived code. It clears the keys, buffers and
        /// input sources, closes streams according to the current close flags, and restores the
        /// per-operation options. hashAlgorithm is set back to 2.
        /// </summary>
        protected internal void ResetState() {
            crypto.FinishOperation();
            pendingBuffer.o();
            key.ClearParts();
            recipientKey.ClearParts();
            signerKey.ClearParts();
            hashValue.l();
            signature.l();
            inputData.o();
            outputData.l();
            inputFile.l();
            outputFile.l();
            // Stream closing follows the closeInput/closeOutput flags left by the last
            // OpenStreams. Streams not marked for closing are kept.
            CloseStreams();
            hashAlgorithm = 2;
            useOaep = false;
            overwrite = false;
            base64Encoded = false;
            usePss = false;
            totalBytes = 0L;
            processedBytes = 0L;
        }
        /// <summary>
        /// Explicit key parts win over keyCertificate. The certificate is only read when key is
        /// empty. If a certificate read with private parts throws, it is read again public-only.
        /// keySize is then derived from the modulus.
        /// </summary>
        private void LoadKey() {
            bool hasCertificate = keyCertificate != null;
            // Fails with 102 only when there is neither a component key nor a certificate.
            if (key.IsEmpty() && !hasCertificate) {
                throw new EdiException(102, "No Key specified.");
            }
            var RSAParametersObj = new RSAParameters();
            if (hasCertificate && key.IsEmpty()) {
                try {
                    RSAParametersObj = ReadCertificateParameters(keyCertificate, false);
                } catch (System.Exception) {
                    RSAParametersObj = ReadCertificateParameters(keyCertificate, true);
                }
            } else {
                key.FillParameters(ref RSAParametersObj);
            }
            try {
                // The store-handle path is used only when the key came from the certificate,
                // EmptyBytes.x() is true, and the parameters have neither D with Modulus nor the
                // full P, Q and InverseQ set, meaning no usable private material was exported.
                if (hasCertificate && key.IsEmpty() && EmptyBytes.x()
                    && (RSAParametersObj.D == null || RSAParametersObj.Modulus == null)
                    && (RSAParametersObj.P == null || RSAParametersObj.Q == null || RSAParametersObj.InverseQ == null)) {
                    nint handle = keyCertificate.GetStoreHandle();
                    crypto.InitializeRsaFromHandle(handle);
                } else {
                    crypto.InitializeRsa(RSAParametersObj);
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(ex);
            }
            // Rounds the modulus byte length to the nearest multiple of 8 bytes and converts to
            // bits. A 256-byte modulus gives (256+4)/8 = 32, then 32*8*8 = 2048. A 257-byte
            // modulus with a leading zero gives 261/8 = 32, so also 2048.
            keySize = (RSAParametersObj.Modulus.Length + 4) / 8 * 8 * 8;
        }
        /// <summary>
        /// forRecipient selects the recipient key or certificate. Otherwise the signer's are used,
        /// and VerifyHash passes false. A certificate is always read public-only here, while
        /// explicit key parts are copied in full, including any private parts.
        /// </summary>
        private void LoadPublicKey(bool forRecipient) {
            bool hasSigner = signerCertificate != null;
            bool hasRecipient = recipientCertificate != null;
            if (forRecipient && recipientKey.IsEmpty() && !hasRecipient) {
                throw new EdiException(102, "No RecipientKey specified.");
            }
            if (!forRecipient && signerKey.IsEmpty() && !hasSigner) {
                throw new EdiException(102, "No SignerKey specified.");
            }
            var RSAParametersObj = new RSAParameters();
            if (forRecipient) {
                if (hasRecipient && recipientKey.IsEmpty()) {
                    RSAParametersObj = ReadCertificateParameters(recipientCertificate, true);
                } else {
                    recipientKey.FillParameters(ref RSAParametersObj);
                }
            } else if (hasSigner && signerKey.IsEmpty()) {
                RSAParametersObj = ReadCertificateParameters(signerCertificate, true);
            } else {
                signerKey.FillParameters(ref RSAParametersObj);
            }
            try {
                crypto.InitializeRsa(RSAParametersObj);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(ex);
            }
            // Same rounding as in LoadKey. This overwrites keySize with the public key's size.
            keySize = (RSAParametersObj.Modulus.Length + 4) / 8 * 8 * 8;
        }
        private void ComputeHash() {
            // Any input source present means the input is rehashed, and that replaces a hashValue
            // set directly. Only when no source exists must a hash already be present, or error
            // 113 is thrown.
            if (inputFile.k() > 0 || inputData.R() > 0 || inputStream != null) {
                HashInput(hashValue);
                // In base64 mode hashValue holds the encoded form of the digest, which SignHash
                // and VerifyHash convert back before use.
                if (base64Encoded) {
                    ByteBuffer2 encoded = new ByteBuffer2();
                    Base64Encoder.f(hashValue.M(), hashValue.k(), encoded);
                    hashValue.a(encoded.M(), encoded.k());
                    return;
                }
            } else if (hashValue.k() <= 0) {
                throw new EdiException(113, "Input data or HashValue must be specified.");
            }
        }
        /// <summary>
        /// publicOnly is passed to CertificateHelper.M. Any exception from reading or from
        /// CryptoFactory.Lg turns into error 121, which hides the cause. LoadKey depends on this
        /// throw to retry with publicOnly true.
        /// </summary>
        private System.Security.Cryptography.RSAParameters ReadCertificateParameters(CertificateHandle certificate, bool publicOnly) {
            try {
                var RSAParametersObj = (System.Security.Cryptography.RSAParameters)CertificateHelper.M(certificate, publicOnly);
                CryptoFactory.Lg(ref RSAParametersObj);
                return RSAParametersObj;
            } catch (System.Exception) {
                throw new EdiException(121, "The specified certificate is not suitable for this operation.");
            }
        }
        /// <summary>
        /// Prepares both streams for one operation and records which ones this call created, and so
        /// must close. The overwrite check comes first, so an existing output file is refused
        /// before anything is opened.
        /// </summary>
        private void OpenStreams() {
            totalBytes = processedBytes = 0L;
            // The check only runs when no output stream is attached and a path is set.
            // Base64Encoder.f applied to the path decides whether the error is raised.
            if (outputStream == null && outputFile.k() > 0 && !overwrite && Base64Encoder.f(outputFile.f())) {
                throw new EdiException(111, "OutputFile already exists and Overwrite is False.");
            }
            // Reset on every call, so flags from an earlier operation never cause closing a stream
            // this call did not open.
            closeInput = closeOutput = false;
            if (inputStream == null) {
                closeInput = true;
                if (inputFile.k() > 0) {
                    try {
                        inputStream = new FileReadStream2(inputFile.f());
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new EdiException(305, "An I/O exception has occurred: " + EdiException.J(ex));
                    }
                } else {
                    inputStream = new MemoryInputStream(inputData.i());
                }
            } else {
                // A caller-supplied stream is closed afterwards only if
                // CloseInputStreamAfterProcessing is true, which is the constructor default.
                closeInput = closeInputAfterProcessing;
            }
            // Any exception from inputStream.uP() leaves totalBytes at -1, and UpdateProgress then
            // reports percent as -1.
            try {
                totalBytes = inputStream.uP();
            } catch (System.Exception) {
                totalBytes = -1L;
            }
            // With no output path, results go to a MemoryOutputStream that CloseStreams later
            // copies into outputData.
            if (outputStream == null) {
                closeOutput = true;
                if (outputFile.k() > 0) {
                    try {
                        outputStream = new FileByteStream(outputFile.f());
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new EdiException(306, "An I/O exception has occurred: " + EdiException.J(ex));
                    }
                } else {
                    outputStream = new MemoryOutputStream();
                    return;
                }
            } else {
                closeOutput = closeOutputAfterProcessing;
            }
        }
        /// <summary>
        /// An IOException on close becomes error 304. Because this is called from finally blocks,
        /// such an error replaces any exception already in flight.
        /// </summary>
        private void CloseStreams() {
            try {
                if (closeInput && inputStream != null) {
                    inputStream.uZ();
                    inputStream = null;
                }
                if (closeOutput && outputStream != null) {
                    // The memory contents have to be taken before uZ() is called and the field
                    // cleared, or the result would be lost.
                    if (outputStream is MemoryOutputStream memoryOutput) {
                        outputData.b(memoryOutput.T());
                    }
                    outputStream.uZ();
                    outputStream = null;
                }
            } catch (System.IO.IOException) {
                throw new EdiException(304, "Error writing data.");
            }
        }
        /// <summary>
        /// Hashes the selected input in 262144-byte chunks with a fresh CryptoService, so the
        /// shared crypto instance and its loaded key are not touched. Each chunk's count goes to
        /// UpdateProgress. The stored hash is replaced only after a successful finish.
        /// </summary>
        private void HashInput(ByteBuffer2 result) {
            string hashName = Base64Encoder.V(hashAlgorithm);
            byte[] buffer = new byte[262144];
            int read = 0;
            // A separate instance, so hashing can run before LoadKey without disturbing the RSA
            // engine state.
            CryptoService hasher = new CryptoService();
            OpenStreams();
            try {
                hasher.InitializeHash(hashName);
                do {
                    read = inputStream.rG(buffer);
                    if (read > 0) {
                        hasher.AppendHashDataRange(buffer, 0, read, false);
                    }
                    UpdateProgress(read);
                } while (read > 0);
                // A zero-length final call with the flag set to true finishes the digest after the
                // loop has fed all data with the flag false.
                hasher.AppendHashDataRange(EmptyBytes.hmj, 0, 0, true);
                result.b(hasher.GetHashValue());
                return;
            } catch (System.IO.IOException ex) {
                throw new EdiException(104, "An I/O exception has occurred: " + EdiException.J(ex));
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(106, EdiException.J(ex));
            } finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// The hash-algorithm name is passed both as the digest name and as the PSS hash name, so
        /// the two always match. signature is cleared after LoadKey, so a key failure leaves the
        /// previous signature in place.
        /// </summary>
        private void SignHash() {
            string hashName = Base64Encoder.V(hashAlgorithm);
            LoadKey();
            signature.l();
            try {
                // In base64 mode the stored hash text is converted with Base64Encoder.U before
                // signing, and the raw signature is then encoded with Base64Encoder.f into
                // signature, so input and output stay in the same text form.
                if (base64Encoded) {
                    ByteBuffer2 signed = new ByteBuffer2();
                    ByteBuffer2 hash = new ByteBuffer2();
                    Base64Encoder.U(hashValue.f(), hash);
                    signed.b(crypto.RsaSignWithPadding(hash.M(), hashName, usePss, hashName, saltLength));
                    Base64Encoder.f(signed.M(), signed.k(), signature);
                } else {
                    signature.b(crypto.RsaSignWithPadding(hashValue.M(), hashName, usePss, hashName, saltLength));
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(ex);
            }
        }
        /// <summary>
        /// Checks the stored signature against hashValue using the signer key. The key is loaded
        /// before the signature check, so a missing key is reported ahead of a missing signature.
        /// checkDigestInfo is passed through to the verifier.
        /// </summary>
        private bool VerifyHash() {
            string hashName = Base64Encoder.V(hashAlgorithm);
            ByteBuffer2 hash = new ByteBuffer2();
            ByteBuffer2 signed = new ByteBuffer2();
            LoadPublicKey(false);
            if (signature.k() <= 0) {
                throw new EdiException(124, "HashSignature must be specified.");
            }
            // In base64 mode both the signature and the hash are converted from text. Otherwise
            // they are copied as they are.
            if (base64Encoded) {
                Base64Encoder.U(signature.f(), signed);
                Base64Encoder.U(hashValue.f(), hash);
            } else {
                hash.a(hashValue.M(), hashValue.k());
                signed.a(signature.M(), signature.k());
            }
            try {
                return crypto.RsaVerifyWithPadding(signed.M(), hash.M(), hashName, usePss, hashName, saltLength, checkDigestInfo);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiException(ex);
            }
        }
        /// <summary>
        /// Appends chunks until a read returns zero or less, so the whole input is held in memory.
        /// Unlike HashInput, it reports no progress.
        /// </summary>
        private void ReadAllInput(ByteBuffer2 result) {
            byte[] buffer = new byte[262144];
            int read = 0;
            do {
                read = inputStream.rG(buffer);
                if (read > 0) {
                    result.n(buffer, read);
                }
            } while (read > 0);
        }
        /// <summary>
        /// Zero or negative counts are ignored, including the final zero read from HashInput.
        /// Example: with totalBytes 1000 and a 250-byte chunk after 500 bytes, processedBytes
        /// becomes 750 and percent is 75. The value is capped at 100 in case more is read than
        /// totalBytes reported.
        /// </summary>
        public void UpdateProgress(long count) {
            if (count <= 0L) {
                return;
            }
            processedBytes += count;
            int percent = -1;
            if (totalBytes > 0L) {
                percent = (int)(processedBytes * 100L / totalBytes);
                if (percent > 100) {
                    percent = 100;
                }
            }
            ReportProgress(processedBytes, percent);
        }
        /// <summary>
        /// Forwards code and message to the sink. With no sink the call does nothing.
        /// </summary>
        public override void yv(int code, string message) {
            if (progressSink != null) {
                progressSink.vc(code, message);
            }
        }
        public void ReportProgress(long processed, int percent) {
            if (progressSink != null) {
                progressSink.vL(processed, percent);
            }
        }
    }
    /// <summary>
    /// Holds RSA key components as separate buffers and copies the non-empty ones into an
    /// RSAParameters value. extraPartA and extraPartB are cleared with the rest but are not used by
    /// IsEmpty or ApplyParameters.
    /// </summary>
    internal sealed class KeyParts : BaseCommand {
        private int keyFormat;
        private ByteBuffer2 exponent = new ByteBuffer2();
        private ByteBuffer2 modulus = new ByteBuffer2();
        private ByteBuffer2 primeP = new ByteBuffer2();
        private ByteBuffer2 primeQ = new ByteBuffer2();
        private ByteBuffer2 dp = new ByteBuffer2();
        private ByteBuffer2 dq = new ByteBuffer2();
        private ByteBuffer2 inverseQ = new ByteBuffer2();
        private ByteBuffer2 privateD = new ByteBuffer2();
        private ByteBuffer2 extraPartA = new ByteBuffer2();
        private ByteBuffer2 extraPartB = new ByteBuffer2();
        public KeyParts() {
            ClearParts();
            keyFormat = 0;
        }
        public byte[] GetExponent() {
            return ToBytes(exponent);
        }
        public byte[] GetModulus() {
            return ToBytes(modulus);
        }
        public byte[] GetPrimeQ() {
            return ToBytes(primeQ);
        }
        public byte[] GetPrimeP() {
            return ToBytes(primeP);
        }
        public byte[] GetDp() {
            return ToBytes(dp);
        }
        public byte[] GetDq() {
            return ToBytes(dq);
        }
        public byte[] GetInverseQ() {
            return ToBytes(inverseQ);
        }
        public byte[] GetPrivateD() {
            return ToBytes(privateD);
        }
        public int GetKeyFormat() {
            return keyFormat;
        }
        public void SetKeyFormat(int value) {
            keyFormat = value;
        }
        /// <summary>
        /// Always includes the private components. Callers that need only the public part use
        /// ApplyParameters with false.
        /// </summary>
        public void FillParameters(ref System.Security.Cryptography.RSAParameters parameters) {
            ApplyParameters(ref parameters, true);
        }
        /// <summary>
        /// Only non-empty buffers overwrite fields, so fields already set in parameters are kept
        /// when the matching buffer is empty. CryptoFactory.Lg runs on the result in every case.
        /// </summary>
        public void ApplyParameters(ref System.Security.Cryptography.RSAParameters parameters, bool includePrivate) {
            if (exponent.k() > 0) {
                parameters.Exponent = GetExponent();
            }
            if (modulus.k() > 0) {
                parameters.Modulus = GetModulus();
            }
            if (includePrivate) {
                if (privateD.k() > 0) {
                    parameters.D = GetPrivateD();
                }
                if (primeP.k() > 0) {
                    parameters.P = GetPrimeP();
                }
                if (primeQ.k() > 0) {
                    parameters.Q = GetPrimeQ();
                }
                if (dp.k() > 0) {
                    parameters.DP = GetDp();
                }
                if (dq.k() > 0) {
                    parameters.DQ = GetDq();
                }
                if (inverseQ.k() > 0) {
                    parameters.InverseQ = GetInverseQ();
                }
            }
            CryptoFactory.Lg(ref parameters);
        }
        public void ClearParts() {
            exponent.l();
            modulus.l();
            primeP.l();
            primeQ.l();
            dp.l();
            dq.l();
            inverseQ.l();
            privateD.l();
            extraPartA.l();
            extraPartB.l();
        }
        /// <summary>
        /// True only when all eight RSA component buffers are empty. A key with just a modulus
        /// counts as non-empty, so LoadKey prefers it over a certificate.
        /// </summary>
        public bool IsEmpty() {
            if (modulus.k() <= 0 && exponent.k() <= 0 && primeP.k() <= 0 && primeQ.k() <= 0 && dp.k() <= 0 && dq.k() <= 0 && inverseQ.k() <= 0 && privateD.k() <= 0) {
                return true;
            }
            return false;
        }
        private byte[] ToBytes(ByteBuffer2 buffer) {
            return buffer.M();
        }
        /// <summary>
        /// MemberwiseClone copies the buffer references, so the clone and the original share the
        /// same ByteBuffer2 objects.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Passes 7 to the base constructor, and SetMode forwards to the base ID method.
    /// </summary>
    internal sealed class DigestTransform : AsymmetricKeyBase {
        public DigestTransform(object owner, object settings) : base(owner, settings, 7) {
        }
        public void SetMode(int mode) {
            ID(mode);
        }
    }
    internal sealed partial class CipherTransform : AsymmetricKeyBase {
        /// <summary>
        /// Passes 8 to the base constructor and then calls x(192) on construction.
        /// </summary>
        public CipherTransform(object owner, object settings) : base(owner, settings, 8) {
            x(192);
        }
    }
    /// <summary>
    /// A node in the tree that PathMatcher walks. It holds a label, a primary list and an alternate
    /// list of key/value pairs, and an enabled flag and index that the caller manages. The key and
    /// value lists are added in pairs and searched by position.
    /// </summary>
    internal sealed class PrefixMap {
        private bool enabled;
        /// <summary>
        /// -1 after Reset means no index has been assigned.
        /// </summary>
        private int index;
        private StringList primaryKeys = new StringList();
        private StringList primaryValues = new StringList();
        private StringList alternateKeys = new StringList();
        private StringList alternateValues = new StringList();
        private ByteBuffer2 label = new ByteBuffer2();
        public PrefixMap() {
            Reset();
        }
        public void Reset() {
            primaryKeys.i();
            primaryValues.i();
            alternateKeys.i();
            alternateValues.i();
            label.l();
            enabled = false;
            index = -1;
        }
        public string GetLabel() {
            return label.f();
        }
        public void SetLabel(string value) {
            label.M(value);
        }
        public bool IsEnabled() {
            return enabled;
        }
        public void SetEnabled(bool value) {
            enabled = value;
        }
        /// <summary>
        /// Key and value are appended together, so the same position in both lists gives a pair. A
        /// repeated key is stored again, and lookups find the earlier entry first.
        /// </summary>
        public void AddPrimary(string key, string value) {
            primaryKeys.f(key);
            primaryValues.f(value);
        }
        public void AddAlternate(string key, string value) {
            alternateKeys.f(key);
            alternateValues.f(value);
        }
        public bool TryGetValue(string key, ByteBuffer2 result) {
            return Lookup(primaryKeys, primaryValues, key, result);
        }
        /// <summary>
        /// Scans keys in order and copies the value at the first position for which wanted.k
        /// accepts the key. result is left unchanged when nothing matches, and false is returned.
        /// The keys and values lists are assumed to be the same length.
        /// </summary>
        public static bool Lookup(StringList keys, StringList values, string key, ByteBuffer2 result) {
            ByteBuffer2 wanted = new ByteBuffer2();
            wanted.M(key);
            for (int k = 0; k < keys.Y(); k++) {
                if (wanted.k(keys.a(k))) {
                    result.M(values.a(k));
                    return true;
                }
            }
            return false;
        }
        public bool TryGetAlternate(string key, ByteBuffer2 result) {
            ByteBuffer2 wanted = new ByteBuffer2();
            wanted.M(key);
            for (int i = 0; i < alternateKeys.Y(); i++) {
                if (wanted.k(alternateKeys.a(i))) {
                    result.M(alternateValues.a(i));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Like TryGetAlternate, but the wanted name and each stored key are compared only after
        /// the text up to and including a colon is dropped, so a prefixed attribute name and an
        /// unprefixed one can match.
        /// </summary>
        public bool TryGetAlternateWithPrefix(string key, ByteBuffer2 result) {
            ByteBuffer2 wanted = new ByteBuffer2();
            ByteBuffer2 candidate = new ByteBuffer2();
            wanted.M(key);
            // When no colon is found, the whole name is compared.
            int colon = wanted.uC(":");
            if (colon >= 0) {
                wanted.S(colon + 1);
            }
            for (int k = 0; k < alternateKeys.Y(); k++) {
                candidate.M(alternateKeys.a(k));
                colon = candidate.uC(":");
                if (colon >= 0) {
                    candidate.S(colon + 1);
                }
                if (wanted.k(candidate.f())) {
                    result.M(alternateValues.a(k));
                    return true;
                }
            }
            return false;
        }
        public int GetIndex() {
            return index;
        }
        public void SetIndex(int value) {
            index = value;
        }
        public void CollectPrimary(StringList target) {
            CollectPrimaryInto(target, false);
        }
        /// <summary>
        /// Adds primary values that target does not already hold, so repeated calls do not
        /// duplicate entries. Primary keys are not added here.
        /// </summary>
        public void CollectMissingAlternates(StringList target) {
            for (int g = 0; g < primaryValues.Y(); g++) {
                if (target.S(primaryValues.a(g)) == -1) {
                    target.f(primaryValues.a(g));
                }
            }
        }
        /// <summary>
        /// With skipExisting false every key is appended, duplicates included. CollectPrimary uses
        /// that mode.
        /// </summary>
        public void CollectPrimaryInto(StringList target, bool skipExisting) {
            for (int h = 0; h < primaryKeys.Y(); h++) {
                if (!skipExisting || target.S(primaryKeys.a(h)) == -1) {
                    target.f(primaryKeys.a(h));
                }
            }
        }
        /// <summary>
        /// Appends without checking for duplicates, so calling it twice doubles the entries.
        /// </summary>
        public void CollectAlternateKeys(StringList target) {
            for (int g = 0; g < alternateKeys.Y(); g++) {
                target.f(alternateKeys.a(g));
            }
        }
        public override string ToString() {
            ByteBuffer2 text = new ByteBuffer2();
            text.M(label.ToString());
            text.x(": ");
            text.x(primaryKeys.ToString());
            return text.ToString();
        }
    }
    /// <summary>
    /// Namespace bookkeeping for one element: declared prefixes paired with URIs by position, plus
    /// a list of used prefixes kept free of duplicates.
    /// </summary>
    internal sealed class ElementScope {
        private int elementId;
        private StringList prefixes = new StringList();
        private StringList uris = new StringList();
        private StringList usedPrefixes = new StringList();
        public ElementScope() {
            Reset();
        }
        public void Reset() {
            usedPrefixes.i();
            elementId = -1;
            prefixes.i();
            uris.i();
        }
        public int GetElementId() {
            return elementId;
        }
        public void SetElementId(int value) {
            elementId = value;
        }
        /// <summary>
        /// Copies data from map into this scope: every primary key of map is appended to prefixes,
        /// and primary values not already present are added to uris.
        /// </summary>
        public void CopyNamespacesTo(PrefixMap map) {
            map.CollectPrimary(prefixes);
            map.CollectMissingAlternates(uris);
        }
        /// <summary>
        /// Resolves through the same first-match scan as PrefixMap, pairing prefixes[i] with
        /// uris[i].
        /// </summary>
        public bool TryResolve(string prefix, ByteBuffer2 result) {
            return PrefixMap.Lookup(prefixes, uris, prefix, result);
        }
        public bool IsUsed(string prefix) {
            ByteBuffer2 wanted = new ByteBuffer2();
            wanted.M(prefix);
            for (int e = 0; e < usedPrefixes.Y(); e++) {
                if (wanted.k(usedPrefixes.a(e))) {
                    return true;
                }
            }
            return false;
        }
        public int CountUsed() {
            return usedPrefixes.Y();
        }
        /// <summary>
        /// Checking first keeps usedPrefixes free of duplicates, so CountUsed counts distinct
        /// prefixes.
        /// </summary>
        public void MarkUsed(string prefix) {
            if (!IsUsed(prefix)) {
                usedPrefixes.f(prefix);
            }
        }
        public void UnmarkUsed(string prefix) {
            ByteBuffer2 wanted = new ByteBuffer2();
            wanted.M(prefix);
            // Scans from the end and removes only the last matching entry, then stops. An absent
            // prefix leaves the list unchanged.
            for (int e = usedPrefixes.Y() - 1; e >= 0; e--) {
                if (wanted.k(usedPrefixes.a(e))) {
                    usedPrefixes.i(e);
                    return;
                }
            }
        }
        /// <summary>
        /// Clears target first, unlike the PrefixMap collectors, which append.
        /// </summary>
        public void CollectUsed(StringList target) {
            target.i();
            for (int i = 0; i < usedPrefixes.Y(); i++) {
                target.f(usedPrefixes.a(i));
            }
        }
        public override string ToString() {
            ByteBuffer2 text = new ByteBuffer2();
            text.M("XmlElementId:");
            text.x(elementId.ToString());
            text.x(" UsedNS:");
            text.x(usedPrefixes.ToString());
            text.x(" EleNS:");
            text.x(prefixes.ToString());
            return text.ToString();
        }
    }
    /// <summary>
    /// One parsed path segment: a name, an optional 1-based position, and an optional attribute
    /// name/value test.
    /// </summary>
    internal sealed class XPathStep {
        private int position;
        private ByteBuffer2 attributeName = new ByteBuffer2();
        private ByteBuffer2 attributeValue = new ByteBuffer2();
        private ByteBuffer2 name = new ByteBuffer2();
        public XPathStep() {
            Reset();
        }
        public void Reset() {
            position = -1;
            attributeName.l();
            attributeValue.l();
            name.l();
        }
        private void Slice(ByteBuffer2 buffer, int start, int end) {
            buffer.h(start, end);
        }
        private void SliceFrom(ByteBuffer2 buffer, int start) {
            buffer.S(start);
        }
        public int Parse(string text) {
            Reset();
            ByteBuffer2 rest = new ByteBuffer2();
            rest.M(text);
            // A segment that starts with '@' is taken to be entirely an attribute test with no
            // name.
            if (rest.uq("@")) {
                return ParseAttribute(rest.f());
            }
            int open = rest.uC("[");
            int close = rest.uC("]");
            // The name is the text before '[' and the predicate is the text between the brackets,
            // both trimmed. For "item[2]" the name is "item" and the predicate is "2".
            if (open >= 0 && close > open) {
                ByteBuffer2 predicate = new ByteBuffer2();
                name.M(text);
                Slice(name, 0, open);
                name.q();
                predicate.M(text);
                Slice(predicate, open + 1, close);
                predicate.q();
                SliceFrom(rest, close + 1);
                rest.q();
                if (rest.k() > 0) {
                    name.l();
                    return 1;
                }
                if (predicate.uq("@")) {
                    return ParseAttribute(predicate.f());
                }
                return ParseIndex(predicate.f());
            }
            // With no brackets at all, the whole trimmed text is the name.
            if (open < 0 && close < 0) {
                name.M(text);
                name.q();
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Positions come from ParseIndex and are 1-based. A value of 0 or below means no position
        /// was given.
        /// </summary>
        public bool IsIndexed() {
            return position > 0;
        }
        public bool HasAttribute() {
            return attributeName.k() > 0 && attributeValue.k() > 0;
        }
        public bool HasName() {
            return name.k() > 0;
        }
        public string GetName() {
            return name.f();
        }
        public int GetPosition() {
            return position;
        }
        /// <summary>
        /// Looks up the attribute among the node's alternate pairs while ignoring any prefix, and
        /// then compares the found value with the expected one.
        /// </summary>
        public bool MatchesAttribute(PrefixMap map) {
            ByteBuffer2 value = new ByteBuffer2();
            return map.TryGetAlternateWithPrefix(attributeName.f(), value) && value.k(attributeValue.f());
        }
        /// <summary>
        /// Matches when the label passes the name comparison, or when the label is longer than ':'
        /// plus the name and ends with it. For the name "item", "ns:item" matches and "xitem" does
        /// not.
        /// </summary>
        public bool MatchesName(PrefixMap map) {
            if (name.k(map.GetLabel())) {
                return true;
            }
            ByteBuffer2 label = new ByteBuffer2();
            label.x(map.GetLabel());
            ByteBuffer2 suffix = new ByteBuffer2();
            suffix.x(":");
            suffix.x(name.f());
            if (suffix.k() < label.k() && label.ux(suffix.f())) {
                return true;
            }
            return false;
        }
        private int ParseAttribute(string text) {
            ByteBuffer2 source = new ByteBuffer2();
            source.M(text);
            if (source.uq("@")) {
                int equals = source.uo('=');
                if (equals > 0) {
                    attributeName.M(source.f());
                    attributeValue.M(source.f());
                    Slice(attributeName, 1, equals);
                    SliceFrom(attributeValue, equals + 1);
                    attributeName.q();
                    attributeValue.q();
                    // Quotes are removed only when the same kind opens and closes the value. A
                    // mixed pair such as "7' is kept as written.
                    if (attributeValue.uq("\"") && attributeValue.ux("\"")) {
                        attributeValue.uV('"');
                    } else if (attributeValue.uq("'") && attributeValue.ux("'")) {
                        attributeValue.uV('\'');
                    }
                    return 0;
                }
            }
            attributeName.l();
            attributeValue.l();
            return 1;
        }
        /// <summary>
        /// Only positive numbers are accepted. "[0]" and non-numeric text leave position at -1 and
        /// return 1.
        /// </summary>
        private int ParseIndex(string text) {
            ByteBuffer2 source = new ByteBuffer2();
            source.M(text);
            position = source.R();
            if (position > 0) {
                return 0;
            }
            position = -1;
            return 1;
        }
    }
    /// <summary>
    /// Progress of one partial match below currentNode. stepIndex is the next step to satisfy. Each
    /// child reported by Advance becomes lastNode and updates the two counters that positional
    /// predicates are checked against.
    /// </summary>
    internal sealed class MatchState {
        private PrefixMap currentNode;
        private PrefixMap lastNode;
        /// <summary>
        /// Counts every child reported since this state was created. Unnamed indexed steps are
        /// compared against it.
        /// </summary>
        private int advanceCount;
        /// <summary>
        /// Counts only children whose label matched pendingName. Named indexed steps are compared
        /// against it, so "item[2]" means the second item child, not the second child.
        /// </summary>
        private int nameMatchCount;
        private int stepIndex;
        private ByteBuffer2 pendingName = new ByteBuffer2();
        public MatchState() {
            Reset();
        }
        public void Reset() {
            pendingName.l();
            advanceCount = 0;
            nameMatchCount = 0;
            stepIndex = -1;
            currentNode = null;
            lastNode = null;
        }
        public int GetStepIndex() {
            return stepIndex;
        }
        public PrefixMap GetCurrentNode() {
            return currentNode;
        }
        public PrefixMap GetLastNode() {
            return lastNode;
        }
        public void SetStepIndex(int value) {
            stepIndex = value;
        }
        public void SetCurrentNode(PrefixMap node) {
            currentNode = node;
        }
        public void SetPendingName(string value) {
            pendingName.M(value);
        }
        /// <summary>
        /// Call this once for each child of currentNode, in document order, so that the counts act
        /// as 1-based positions.
        /// </summary>
        public void Advance(PrefixMap node) {
            lastNode = node;
            advanceCount++;
            if (pendingName.k() > 0 && NameMatches(node, pendingName.f())) {
                nameMatchCount++;
            }
        }
        /// <summary>
        /// Succeeds only for the child most recently passed to Advance, and only when its name,
        /// position and attribute tests all hold. For "item[2]", the node must be the latest child,
        /// named item, with nameMatchCount equal to 2.
        /// </summary>
        public bool Matches(PrefixMap node, XPathStep step) {
            if (lastNode != node) {
                return false;
            }
            if (step.HasName() && !NameMatches(node, step.GetName())) {
                return false;
            }
            // An unnamed indexed step compares against all children seen, and a named one compares
            // only against same-named children.
            if (step.IsIndexed()) {
                if (!step.HasName()) {
                    if (advanceCount != step.GetPosition()) {
                        return false;
                    }
                } else if (nameMatchCount != step.GetPosition()) {
                    return false;
                }
            }
            if (step.HasAttribute() && !step.MatchesAttribute(node)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same rule as XPathStep.MatchesName: the label comparison first, then a suffix test on
        /// ':' plus the expected name against a strictly longer label.
        /// </summary>
        private bool NameMatches(PrefixMap node, string expected) {
            ByteBuffer2 wanted = new ByteBuffer2();
            wanted.M(expected);
            if (wanted.k(node.GetLabel())) {
                return true;
            }
            ByteBuffer2 label = new ByteBuffer2();
            label.x(node.GetLabel());
            ByteBuffer2 suffix = new ByteBuffer2();
            suffix.x(":");
            suffix.x(wanted.f());
            if (suffix.k() < label.k() && label.ux(suffix.f())) {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Parses a path into a mode and steps, and then answers Accepts for each node. In mode 2 the
    /// caller must call AdvanceState for each parent/child pair before Accepts on that child,
    /// because Accepts reads the match state that AdvanceState builds.
    /// </summary>
    internal sealed class PathMatcher {
        /// <summary>
        /// 0 is a single attribute test, 1 a single name, 2 a rooted multi-step path, and 3 accepts
        /// every node. Reset sets 0.
        /// </summary>
        private int mode;
        private ByteBuffer2 path = new ByteBuffer2();
        private XPathStep singleStep = new XPathStep();
        private ObjectList3 steps = new ObjectList3();
        private ObjectList3 states = new ObjectList3();
        public PathMatcher() {
            Reset();
        }
        public void Reset() {
            mode = 0;
            path.l();
            singleStep.Reset();
            steps.Clear();
            states.Clear();
        }
        public string GetPath() {
            return path.f();
        }
        /// <summary>
        /// Returns 0 when parsing succeeds, or the failing step's code. path keeps the untrimmed
        /// text. The mode is only changed from 0 on success.
        /// </summary>
        public int ParsePath(string text) {
            Reset();
            ByteBuffer2 trimmed = new ByteBuffer2();
            trimmed.M(text);
            trimmed.q();
            path.M(text);
            int result = 0;
            // An empty path or a lone "/" accepts everything.
            if (trimmed.k() == 0 || trimmed.k("/")) {
                mode = 3;
            } else if (trimmed.uq("@")) {
                result = singleStep.Parse(text);
                if (result == 0) {
                    mode = 0;
                }
            } else if (trimmed.uq("/")) {
                ByteBuffer2 segment = new ByteBuffer2();
                PathStep tokenizer = new PathStep();
                tokenizer.f(text, "/");
                while (tokenizer.q()) {
                    segment.M(tokenizer.V());
                    segment.q();
                    if (segment.k() > 0) {
                        XPathStep step = new XPathStep();
                        result = step.Parse(segment.f());
                        if (result != 0) {
                            return result;
                        }
                        steps.Add(step);
                    }
                }
                if (result == 0) {
                    mode = 2;
                }
            } else {
                // A bare relative segment can only be a plain name. Predicates are refused with 1,
                // so mode 1 never carries a position or attribute test.
                result = singleStep.Parse(text);
                if (singleStep.HasAttribute() || singleStep.IsIndexed()) {
                    result = 1;
                }
                if (result == 0) {
                    mode = 1;
                }
            }
            return result;
        }
        /// <summary>
        /// In mode 2 the decision uses the state taken from states by CollectionHelper.f. A match
        /// on the last step accepts the node. A match on an earlier step pushes a new state rooted
        /// at this node for the next step, and false is returned for the current node.
        /// </summary>
        public bool Accepts(PrefixMap node) {
            if (mode == 3) {
                return true;
            }
            if (mode == 0) {
                return singleStep.MatchesAttribute(node);
            }
            if (mode == 1) {
                return singleStep.MatchesName(node);
            }
            if (mode == 2) {
                if (states.Count == 0) {
                    return false;
                }
                MatchState state = (MatchState)CollectionHelper.f(states);
                // No child has been advanced into this state yet. This happens at the root after
                // AdvanceState: for the one-step path "/root", a matching root gets stepIndex 1,
                // which equals the step count, so the root is accepted.
                if (state.GetLastNode() == null) {
                    if (state.GetStepIndex() >= steps.Count) {
                        return true;
                    }
                } else if (state.GetStepIndex() < steps.Count) {
                    XPathStep step = (XPathStep)steps[state.GetStepIndex()];
                    if (state.Matches(node, step)) {
                        if (state.GetStepIndex() == steps.Count - 1) {
                            return true;
                        }
                        // The new state belongs to the matched node's children and watches for the
                        // next step's name, so that its positional counts start fresh for that
                        // subtree.
                        MatchState next = new MatchState();
                        next.SetCurrentNode(node);
                        next.SetStepIndex(state.GetStepIndex() + 1);
                        if (steps.Count > state.GetStepIndex() + 1) {
                            XPathStep nextStep = (XPathStep)steps[state.GetStepIndex() + 1];
                            next.SetPendingName(nextStep.GetName());
                        }
                        states.Add(next);
                    }
                }
            } else {
                return false;
            }
            return false;
        }
        /// <summary>
        /// parent null marks a new root and restarts matching. For any other parent, each state
        /// whose currentNode is that parent advances to child, and states added after it are
        /// dropped, which discards matches from sibling subtrees already left.
        /// </summary>
        public void AdvanceState(PrefixMap parent, PrefixMap child) {
            if (mode != 2) {
                return;
            }
            if (parent == null) {
                states.Clear();
                MatchState state = new MatchState();
                state.SetCurrentNode(child);
                // Assumes at least one step, which every mode-2 path produced by ParsePath has.
                XPathStep first = (XPathStep)steps[0];
                bool matched = false;
                // A first step with a predicate stays at index 0, so Matches tests it later
                // against the root's children. A plain name is tested against the root here and,
                // if it matches, moves on to step 1.
                if (first.HasAttribute() || first.IsIndexed()) {
                    state.SetStepIndex(0);
                    matched = true;
                } else if (first.MatchesName(child)) {
                    state.SetStepIndex(1);
                    matched = true;
                }
                if (steps.Count > 1) {
                    XPathStep second = (XPathStep)steps[1];
                    state.SetPendingName(second.GetName());
                }
                // When the root does not match, states stays empty after the clear, so Accepts
                // returns false for everything below that root.
                if (matched) {
                    states.Add(state);
                    return;
                }
            } else {
                for (int j = 0; j < states.Count; j++) {
                    MatchState current = (MatchState)states[j];
                    if (current.GetCurrentNode() == parent) {
                        current.Advance(child);
                        // Removes states added after the advanced one, from the end, so earlier
                        // indexes stay valid while the outer loop continues.
                        for (int m = states.Count - 1; m > j; m--) {
                            states.RemoveAt(m);
                        }
                    }
                }
            }
        }
    }
}
