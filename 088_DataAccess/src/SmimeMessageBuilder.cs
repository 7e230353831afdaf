/*
 * Builds an S/MIME message by wrapping a readable input DataStream in a chain of stages. The first
 * stages are an optional transfer-encoding stage and a digest-calculating stream. Optional
 * compression, signing (detached multipart or enveloping), compression after signing and
 * encryption follow, with logging and base64 layers placed between them. SmimeMessageBuilder holds
 * settings that callers set before WrapStream runs; WrapStream returns the outermost stream and
 * leaves that layer's MIME headers in contentHeaders. Compression and encryption stages receive
 * the current contentHeaders, and GetEncodedBytes and AddMimeHeader depend on the digest stream
 * that WrapStream creates. LoggingStream is a pass-through stream that copies its headers and
 * every byte read to the logger.
 */
using System;
using System.Globalization;
namespace DataAccess
{
    // SMIMEBuilderStream - implements a chain of input/output streams which perform all of the
    // steps required to construct a S/MIME email.
    internal sealed class SmimeMessageBuilder : ConnectionBase
    {
        /// <summary>
        /// Passed only to SignatureHelper, so it affects detached signatures alone.
        /// </summary>
        private bool includeCertificates = false;
        private bool compress = false;
        private bool encrypt = false;
        /// <summary>
        /// Passed to EnvelopedDataStream when encrypting.
        /// </summary>
        private bool useOaepPadding = false;
        private bool includeContentHint = false;
        private bool sign = false;
        /// <summary>
        /// Decides where compression sits: true compresses before signing, so the signature and
        /// digest cover the compressed entity; false compresses the already signed output.
        /// </summary>
        private bool compressOutput = false;
        private bool encodeTransfer = false;
        private bool omitAuthAttributes = false;
        /// <summary>
        /// Key length in bits, set by SetEncryptionAlgorithm from the algorithm name or identifier
        /// and passed to EnvelopedDataStream.
        /// </summary>
        private int keyLength = 0;
        /// <summary>
        /// Passed to both signing streams as an argument separate from the messageDigestCode that
        /// selects the MIC algorithm.
        /// </summary>
        private int digestCode = 0;
        private int encryptionMode = 0;
        private int signatureFlags = 0;
        private bool detachedSignature = true;
        private bool includeSigningTime = true;
        private bool includeCapabilities = true;
        private bool includeSigningCertificates = true;
        /// <summary>
        /// Goes to EnvelopedDataStream; the signature digest comes from messageDigestCode or
        /// hashAlgorithmName instead.
        /// </summary>
        private string digestAlgorithm = "sha256";
        private string keyIdentifier = string.Empty;
        private string keyLabel = string.Empty;
        private string contentFileName = string.Empty;
        private string encryptionAlgorithm = string.Empty;

        // ///////////////////////////////////////////////
        // MIME message parameters.
        // ///////////////////////////////////////////////
        private string contentHeaders = string.Empty;
        /// <summary>
        /// Passed to both signing streams as the content type identifier.
        /// </summary>
        private string contentTypeOid = "1.2.840.113549.1.7.1";
        /// <summary>
        /// Read only when WrapStream signs and receives a digest code of 0; an empty or unknown
        /// name then makes ParseHashAlgorithm throw.
        /// </summary>
        private string hashAlgorithmName = string.Empty;

        private ObjectList3 recipients = new ObjectList3(); // Stores the set of recipient certificates used if performing encryption.
        /// <summary>
        /// Index 0 holds the signer certificate and index 1 the one given to SetSecondCertificate;
        /// either slot may hold null padding.
        /// </summary>
        private ObjectList3 signingCertificates = new ObjectList3(); // Stores the set of sender signing certificate and chain certificates for the signed message. Also used if performing encryption.
        /// <summary>
        /// WrapStream replaces this with a stream over the compressed output when compression
        /// precedes signing.
        /// </summary>
        private MicCalculatingStream micStream = null; // Parses the headers of the input (MIME or raw) and stores them here.
        private ILogger2 logger = null;

        /// <summary>
        /// The argument goes straight to ConnectionBase.
        /// </summary>
        internal SmimeMessageBuilder(object x)
            : base(x)
        {
        }

        // Sets the values to defaults to allow for object reuse.
        public void Reset()
        {
            // Recipients gets a new list instead of being cleared, so a list handed in through
            // SetRecipients or out through GetRecipients keeps its entries; signingCertificates is
            // cleared in place. digestCode, encryptionMode, encodeTransfer and contentFileName
            // keep their values across Reset.
            includeCertificates = false;
            compress = false;
            detachedSignature = true;
            encrypt = false;
            useOaepPadding = false;
            includeSigningTime = true;
            includeCapabilities = true;
            includeContentHint = false;
            sign = false;
            compressOutput = false;
            includeSigningCertificates = true;
            digestAlgorithm = "sha256";
            keyIdentifier = string.Empty;
            keyLabel = string.Empty;
            omitAuthAttributes = false;
            encryptionAlgorithm = string.Empty;
            contentHeaders = string.Empty;
            keyLength = 0;
            hashAlgorithmName = string.Empty;
            recipients = new ObjectList3();
            signingCertificates.Clear();
            micStream = null;
            logger = null;
        }

        public byte[] GetEncodedBytes()
        {
            // micStream is null until WrapStream runs, so calling this earlier throws
            // NullReferenceException.
            return micStream.GetHashCopy();
        }

        public ObjectList3 GetRecipients()
        {
            return recipients;
        }

        public void SetRecipients(ObjectList3 value)
        {
            recipients = value;
        }

        public CertificateHandle GetSigningCertificate()
        {
            // An empty list gives null; if only SetSecondCertificate was called, index 0 is null
            // padding and null is returned as well.
            if (signingCertificates.Count == 0)
            {
                return null;
            }
            return (CertificateHandle)signingCertificates[0];
        }

        public void SetSecondCertificate(CertificateHandle value)
        {
            // A null argument leaves the list unchanged.
            if (value != null)
            {
                // Make sure the vector has two items.
                while (signingCertificates.Count < 2)
                {
                    signingCertificates.Add(null);
                }
                signingCertificates.V(value, 1);
            }
        }

        public void SetSigningCertificate(CertificateHandle value)
        {
            if (value != null)
            {
                // An empty list is appended to; otherwise V is called with index 0, so index 1
                // keeps any second certificate.
                if (signingCertificates.Count == 0)
                {
                    signingCertificates.Add(value);
                }
                else
                {
                    signingCertificates.V(value, 0);
                }
            }
        }

        public void SetDigestCode(int value)
        {
            digestCode = value;
        }

        public void SetEncryptionMode(int value)
        {
            encryptionMode = value;
        }

        public string GetCipherName()
        {
            // encryptionAlgorithm holds an identifier after SetEncryptionAlgorithm, so it is
            // mapped back to a name here.
            string name = AlgorithmOidMap.ToName(encryptionAlgorithm);
            if (!StringUtil2.TQ(name))
            {
                // For RC2 or AES names the mode and key length are appended: a mapped name of AES
                // with keyLength 256 gives AESCBC256. Other names are returned as mapped.
                if (StringUtil2.Gd(name, "AES") || StringUtil2.Gd(name, "RC2"))
                {
                    name += "CBC" + keyLength;
                }
            }
            return name;
        }

        public void SetEncryptionAlgorithm(string value)
        {
            // A null value throws NullReferenceException here; upper-casing makes names such as
            // aescbc256 match the constants below.
            value = value.ToUpper(CultureInfo.InvariantCulture);
            encryptionAlgorithm = StringUtil2.T(value);
            // Key length is chosen before ToOid because the names carry the length, for example
            // RC2CBC64 gives 64 and AESGCM192 gives 192. Any string not listed leaves keyLength at
            // 0.
            if (encryptionAlgorithm.Equals("RC2CBC40") || encryptionAlgorithm.Equals("1.2.840.113549.3.2"))
            {
                keyLength = 40;
            }
            else if (encryptionAlgorithm.Equals("RC2CBC64") || encryptionAlgorithm.Equals("1.2.840.113549.3.2"))
            {
                keyLength = 64;
            }
            else if (encryptionAlgorithm.Equals("RC2CBC128") || encryptionAlgorithm.Equals("1.2.840.113549.3.2"))
            {
                keyLength = 128;
            }
            else if (encryptionAlgorithm.Equals("AESCBC128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
            {
                keyLength = 128;
            }
            else if (encryptionAlgorithm.Equals("AESCBC192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22"))
            {
                keyLength = 192;
            }
            else if (encryptionAlgorithm.Equals("AESCBC256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
            {
                keyLength = 256;
            }
            else if (encryptionAlgorithm.Equals("AESGCM") || encryptionAlgorithm.Equals("AESGCM128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.6"))
            {
                keyLength = 128;
            }
            else if (encryptionAlgorithm.Equals("AESGCM192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.26"))
            {
                keyLength = 192;
            }
            else if (encryptionAlgorithm.Equals("AESGCM256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
            {
                keyLength = 256;
            }
            else
            {
                keyLength = 0;
            }
            encryptionAlgorithm = AlgorithmOidMap.ToOid(encryptionAlgorithm);

            // If we requested RC2 or AES and didn't specify a key length, fall back to
            // a key length of 128 bits.
            if (encryptionAlgorithm.Equals("1.2.840.113549.3.2"))
            {
                if (keyLength == 0)
                {
                    keyLength = 128;
                }
            }
            else if (encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
            {
                if (keyLength == 0)
                {
                    keyLength = 128;
                }
            }
        }

        public bool GetUseOaepPadding()
        {
            return useOaepPadding;
        }

        public void SetUseOaepPadding(bool value)
        {
            useOaepPadding = value;
        }

        public void SetEncodeTransfer(bool value)
        {
            encodeTransfer = value;
        }

        public void SetDigestAlgorithm(string value)
        {
            digestAlgorithm = value;
        }

        public void SetKeyIdentifier(string value)
        {
            keyIdentifier = value;
        }

        public void SetKeyLabel(string value)
        {
            keyLabel = value;
        }

        public void SetIncludeCertificates(bool value)
        {
            includeCertificates = value;
        }

        public void SetDetachedSignature(bool value)
        {
            detachedSignature = value;
        }

        public void SetIncludeSigningTime(bool value)
        {
            includeSigningTime = value;
        }

        public void SetIncludeCapabilities(bool value)
        {
            includeCapabilities = value;
        }

        public void SetIncludeContentHint(bool value)
        {
            includeContentHint = value;
        }

        public void SetHashAlgorithmName(string value)
        {
            hashAlgorithmName = value;
        }

        public void AddMimeHeader(string first, string second, string third, string fourth)
        {
            // Forwards to micStream, so WrapStream must have run first or this throws
            // NullReferenceException.
            micStream.SetMdnDetails(first, second, third, fourth);
        }

        public string GetContentHeaders()
        {
            // After WrapStream this holds the headers of the outermost stage only, ending in a
            // blank line; it is empty when no stage ran.
            return contentHeaders;
        }

        public bool GetCompressOutput()
        {
            return compressOutput;
        }

        public void SetCompressOutput(bool value)
        {
            compressOutput = value;
        }

        public void SetLogger(ILogger2 value)
        {
            logger = value;
        }

        public bool IsLoggingEnabled()
        {
            // WrapStream checks this while building the chain, so logger changes made later do not
            // add or remove LoggingStream layers.
            return logger != null && logger.GI();
        }

        public bool GetIncludeSigningCertificates()
        {
            return includeSigningCertificates;
        }

        public void SetIncludeSigningCertificates(bool value)
        {
            includeSigningCertificates = value;
        }

        public void SetOmitAuthAttributes(bool value)
        {
            omitAuthAttributes = value;
        }

        public bool GetOmitAuthAttributes()
        {
            return omitAuthAttributes;
        }

        public void SetContentFileName(string value)
        {
            contentFileName = value;
        }

        /// <summary>
        /// Builds the stream chain inside out: each stage wraps the current _out and returns a new
        /// one, so reading the returned stream pulls data through every stage in turn. Order is
        /// transfer decode, digest, compression if compressOutput, signing, compression otherwise,
        /// then encryption. Every flag may be false, in which case the digest stream itself is
        /// returned.
        /// </summary>
        public DataStream WrapStream(DataStream input, bool encryptContent, bool compressContent, bool signContent, string inputHeaders, bool base64Encode, int messageDigestCode)
        {
            if (!StringUtil2.TQ(inputHeaders))
            {
                LogMessage(logger, 2, "Input headers: " + inputHeaders);
            }

            bool useBase64 = base64Encode;
            encrypt = encryptContent;
            compress = compressContent;
            sign = signContent;

            if (signContent && messageDigestCode == 0)
            {
                // A caller's nonzero digest code takes precedence; only 0 falls back to parsing
                // hashAlgorithmName, which throws on unknown names.
                messageDigestCode = ParseHashAlgorithm(hashAlgorithmName);
            }

            if (IsLoggingEnabled())
            {
                input = new LoggingStream(input, logger, ".input", inputHeaders);
            }

            // Here inputHeaders must be non-null, or ToLower throws. The match is a
            // case-insensitive substring with exactly one space after the colon.
            if (encodeTransfer)
            {
                // We will check for the content transfer encoding.
                if (inputHeaders.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64"))
                {
                    input = new Base64EncodingStream(input);
                }
                else if (inputHeaders.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable"))
                {
                    input = new Base64Encoder(input);
                }
            }

            // The digest stream sits on the raw input, so without compression first the MIC covers
            // the input content with its headers.
            micStream = new MicCalculatingStream(input, inputHeaders, messageDigestCode);
            DataStream _out = micStream;

            // Initialize back to empty
            contentHeaders = string.Empty;
            if (compress && compressOutput)
            {
                LogMessage(logger, 2, "Compression enabled");
                LogMessage(logger, 1, "Beginning compression");
                _out = new EncodedContentStream(_out, contentHeaders, logger);
                // Base64 is applied here only when compressing is the last step; with signing or
                // encryption after it, the outer layer does the encoding. For example,
                // base64Encode true with sign true leaves this part binary.
                useBase64 = base64Encode && !sign && !encryptContent;
                contentHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                contentHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                contentHeaders += "Content-Transfer-Encoding: " + ((useBase64 ? "base64" : "binary") + "\r\n\r\n");
                if (useBase64)
                {
                    _out = new Base64EncodingStream(_out);
                }
                if (IsLoggingEnabled())
                {
                    _out = new LoggingStream(_out, logger, ".compress", contentHeaders);
                }
                // The digest stream is rebuilt over the compressed, possibly base64 and logged,
                // output with the compressed headers, so the signature and GetEncodedBytes cover
                // the compressed entity.
                micStream = new MicCalculatingStream(_out, contentHeaders, messageDigestCode);
            }
            if (signContent)
            {
                string micAlgorithm = GetMicAlgorithmName(messageDigestCode);

                // We will let the user selection of base64 processing take precedence when we do signing operations.
                useBase64 = base64Encode && !encryptContent && (!compress || compressOutput);

                LogMessage(logger, 1, "Beginning signing");
                if (detachedSignature)
                {
                    LogMessage(logger, 2, "Signature detached");
                    // The boundary appears in the multipart/signed header and is also given to
                    // SignatureHelper.
                    string boundary = GenerateBoundary();
                    LogMessage(logger, 2, "Generated boundary: " + boundary);
                    _out = new SignatureHelper(micStream, boundary, includeCertificates, includeSigningTime, includeCapabilities, includeContentHint, messageDigestCode, signingCertificates, includeSigningCertificates, omitAuthAttributes, digestCode);
                    ((SignatureHelper)_out).i(contentTypeOid);
                    ((SignatureHelper)_out).Y(signatureFlags != 0);
                    ((SignatureHelper)_out).U(contentFileName);
                    contentHeaders = "MIME-Version: 1.0\r\n";
                    // The micalg value comes from GetMicAlgorithmName; an unmapped code yields an
                    // empty micalg parameter.
                    contentHeaders += "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + micAlgorithm + "; boundary=\"" + boundary + "\"\r\n\r\n";
                }
                else
                {
                    LogMessage(logger, 2, "Signature non-detached");
                    _out = new SignedDataStream(micStream, includeSigningTime, includeCapabilities, includeContentHint, messageDigestCode, signingCertificates, includeSigningCertificates, omitAuthAttributes, digestCode, contentTypeOid, logger);
                    contentHeaders = "Mime-Version: 1.0\r\n";
                    contentHeaders += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
                    if (useBase64)
                    {
                        contentHeaders += "Content-Transfer-Encoding: base64\r\n";
                    }
                    // Every header block ends with an empty line, so later stages can treat it as
                    // a complete header section.
                    contentHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                    if (useBase64)
                    {
                        _out = new Base64EncodingStream(_out);
                    }
                }
                if (IsLoggingEnabled())
                {
                    _out = new LoggingStream(_out, logger, ".sign", contentHeaders);
                }
            }

            // Otherwise do the compression after the signing operation.
            if (compress && !compressOutput)
            {
                LogMessage(logger, 2, "Compression enabled");
                LogMessage(logger, 1, "Beginning compression");
                _out = new EncodedContentStream(_out, contentHeaders, logger);
                // Compression after signing base64 encodes unless encryption follows, which does
                // its own encoding.
                useBase64 = base64Encode && !encryptContent;
                contentHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                contentHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                contentHeaders += "Content-Transfer-Encoding: " + ((useBase64 ? "base64" : "binary") + "\r\n\r\n");
                if (useBase64)
                {
                    _out = new Base64EncodingStream(_out);
                }
                if (IsLoggingEnabled())
                {
                    _out = new LoggingStream(_out, logger, ".compress", contentHeaders);
                }
            }
            if (encryptContent)
            {
                LogMessage(logger, 1, "Beginning encryption");
                // The current contentHeaders, from signing or compression, are passed in with the
                // content; the recipient count is taken from the list itself.
                _out = new EnvelopedDataStream(_out, contentHeaders, recipients, recipients.Count, encryptionAlgorithm, keyLength, useOaepPadding, digestAlgorithm, keyIdentifier, keyLabel, encryptionMode, logger);
                contentHeaders = "Mime-Version: 1.0\r\n";
                contentHeaders += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
                // Unlike the inner stages, encryption uses base64Encode directly, since it is
                // always the last stage.
                if (base64Encode)
                {
                    contentHeaders += "Content-Transfer-Encoding: base64\r\n";
                }
                contentHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                // The three GCM identifiers accepted by SetEncryptionAlgorithm switch the
                // smime-type to authEnveloped-data by editing the header just built.
                if (encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.46")
                {
                    contentHeaders = contentHeaders.Replace("smime-type=enveloped-data", "smime-type=authEnveloped-data");
                }
                if (base64Encode)
                {
                    _out = new Base64EncodingStream(_out);
                }
                if (IsLoggingEnabled())
                {
                    _out = new LoggingStream(_out, logger, ".encrypt", contentHeaders);
                }
            }
            // The caller reads the message body from this stream and takes its top-level headers
            // from GetContentHeaders.
            return _out;
        }

        /// <summary>
        /// Names match without regard to case, but identifiers must match exactly: SHA-384 gives 5,
        /// while sha256 without a hyphen throws EdiException 10194. A null name throws
        /// NullReferenceException.
        /// </summary>
        private static int ParseHashAlgorithm(string name)
        {
            int code = 0;
            if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha1") || name.ToLower(CultureInfo.InvariantCulture).Equals("sha-1") || name.Equals("1.3.14.3.2.26"))
            {
                code = 1;
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).Equals("md5") || name.Equals("1.2.840.113549.2.5"))
            {
                code = 2;
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-256") || name.Equals("2.16.840.1.101.3.4.2.1"))
            {
                code = 4;
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-384") || name.Equals("2.16.840.1.101.3.4.2.2"))
            {
                code = 5;
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-512") || name.Equals("2.16.840.1.101.3.4.2.3"))
            {
                code = 6;
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-224") || name.Equals("2.16.840.1.101.3.4.2.4"))
            {
                code = 3;
            }
            else
            {
                throw new EdiException(10194, "Unrecognized hash algorithm.");
            }
            return code;
        }

        /// <summary>
        /// The inverse of ParseHashAlgorithm for codes 1 to 6; any other code, including 0, gives
        /// an empty string.
        /// </summary>
        private static string GetMicAlgorithmName(int code)
        {
            string name = string.Empty;
            if (code == 1)
            {
                name = "sha1";
            }
            else if (code == 2)
            {
                name = "md5";
            }
            else if (code == 4)
            {
                name = "sha-256";
            }
            else if (code == 5)
            {
                name = "sha-384";
            }
            else if (code == 6)
            {
                name = "sha-512";
            }
            else if (code == 3)
            {
                name = "sha-224";
            }
            return name;
        }

        private string GenerateBoundary()
        {
            // Seeded from this object's hash code rather than from random data.
            byte[] seed = StringUtil2.xM(GetHashCode());
            HexCodec codec = new HexCodec(null, new object());
            codec.g(seed);
            // An EdiException from these two calls is ignored, so a boundary is still returned.
            try
            {
                codec.Lf(1);
                codec.LD(2);
            }
            catch (EdiException)
            {
            }
            // The hex text from the codec is prefixed with boundary, giving a token that can be
            // quoted in the Content-Type header.
            return "boundary" + StringUtil2.xR(codec.D());
        }

        private static void LogMessage(ILogger2 target, int level, string message)
        {
            // A message is written only when Gm() returns at least the given level and GI() is
            // true; level 2 detail messages therefore need a higher Gm() value than level 1
            // progress messages.
            if (target != null && target.Gm() >= level && target.GI())
            {
                target.Bt(level, message, "INFO");
            }
        }
    }

    /// <summary>
    /// A read-side tee: it returns exactly what the inner stream returns and copies the headers and
    /// each byte read to the logger under one suffix, such as .sign.
    /// </summary>
    internal sealed class LoggingStream : DataStream
    {
        private ILogger2 logger = null;
        private DataStream inner = null;
        private string suffix = string.Empty;

        public LoggingStream(DataStream input, ILogger2 log, string name, string headers)
        {
            inner = input;
            logger = log;
            // A null name becomes empty so the logger always receives a string suffix.
            if (name == null)
            {
                name = "";
            }
            suffix = name;
            // Headers are logged once at construction, before any content, so the log shows the
            // header block first.
            LogHeaders(headers);
        }

        public override int Available()
        {
            return inner.Available();
        }

        public override int ReadByte()
        {
            int value = inner.ReadByte();
            // -1 marks end of stream and is not logged; other values are masked to one byte for
            // logging.
            if (value != -1)
            {
                byte[] single = new byte[] { (byte)(value & 0xFF) };
                LogData(single, 0, 1);
            }
            return value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            count = inner.Read(buffer, offset, count);
            // Only the bytes actually read are logged; a count of 0 or a negative result is
            // returned without logging.
            if (count > 0)
            {
                LogData(buffer, offset, count);
            }
            return count;
        }

        /// <summary>
        /// Closing forwards to the inner stream, so closing the outermost stream closes each stage
        /// in the chain that forwards Close.
        /// </summary>
        public override void Close()
        {
            inner.Close();
        }

        private void LogHeaders(string headers)
        {
            string text = headers;
            if (logger != null && logger.GI())
            {
                // Null or empty headers are not logged at all.
                if (text == null || text.Length == 0)
                {
                    return;
                }
                // Headers are completed to end with a blank line: A: b becomes A: b plus two line
                // breaks, and A: b ending in one line break gets one more.
                if (!text.EndsWith("\r\n\r\n", System.StringComparison.Ordinal))
                {
                    if (text.EndsWith("\r\n", System.StringComparison.Ordinal))
                    {
                        text += "\r\n";
                    }
                    else
                    {
                        text += "\r\n\r\n";
                    }
                }
                byte[] bytes = StringUtil2.xu(text);
                logger.yN(suffix, bytes, 0, bytes.Length);
            }
        }

        private void LogData(byte[] buffer, int offset, int count)
        {
            // The check is repeated on every write, so a logger whose GI() turns false stops
            // receiving data without the chain being rebuilt.
            if (logger != null && logger.GI())
            {
                logger.yN(suffix, buffer, offset, count);
            }
        }
    }
}
