/*
 * Wraps message bodies in PGP/MIME and builds and reads RNIF headers. PgpMimeProcessor rewrites
 * its payload and contentType in place: ProcessOutbound and ProcessSigned wrap them in
 * multipart/encrypted or multipart/signed, and VerifySignature unpacks a signed body and checks
 * the detached signature. Each call works on whatever an earlier call left behind, so the setters
 * must run before the processing call. RnifDocumentBase supplies the XML writing helpers and the
 * required-field reads that RnifPreamble uses to emit and parse a Preamble for RNIF versions 0 and
 * 1. RnifMessage keeps the preamble, delivery header, service header, CMS message and MIME
 * containers together, and RnifMessageFacade forwards setters and named settings to it.
 */
namespace DataAccess {
    // Signs, encrypts and verifies message bodies with PGP/MIME.
    internal sealed partial class PgpMimeProcessor : EmptyBytes, IEdiLogSink {
        /// <summary>
        /// Shared engine created in the constructor. Only VerifyDetachedSignature uses it, and the
        /// identity callbacks patch its key lists; encryption and signing build a fresh engine on
        /// each call instead.
        /// </summary>
        private PgpEngine engine;
        // Indicates whether the multipart boundary should be left without quotes.
        private bool dontQuoteBoundary;
        /// <summary>
        /// Passed to SetAllowBlankLine on every MultipartMessage this class builds or parses.
        /// </summary>
        private bool legacyFormat;
        // Flag to indicate whether or not the MIME headers should be included in the signed data.
        private bool normalizeSignedContent;
        // Flag to indicate whether or not the MIME headers should be included when verifying the signature.
        private bool normalizeOnVerify;
        // Key data used for the PGP keys.
        private byte[] signerKey;
        // Certificate data used for the PGP keys.
        private byte[] signerCertificate;
        /// <summary>
        /// Given to each engine through ConfigureEngine as the value of its a(...) call.
        /// </summary>
        private bool allowSignatureOnly;
        /// <summary>
        /// Given to each engine through ConfigureEngine as the value of its o(...) call.
        /// </summary>
        private bool useAsciiArmor;
        /// <summary>
        /// Set only when the constructor's first argument implements IEdiLogSink; while it is null,
        /// every callback below is dropped.
        /// </summary>
        private IEdiLogSink logSink;
        // Defines which encryption to perform FullMessageEncryption (0) or MultipartEncryptedMessage (1).
        private int cryptoMode = 1;
        private string statusText = "";
        // PGP provider name.
        private string providerName = "BribeNexGISBPGPProvider";
        private bool checkSignatureHeader = true;
        // Stores the binary data of the input message.
        private byte[] payload = new byte[0];
        // MIME Content-Type for input message.
        private string contentType = "";
        // Flag indicates to include mime header as part of PGP signature.
        private bool includeHeaders = true;
        // If true (default), the MIME headers of the message will be included when encrypting the data.
        private bool buildHeaderBlock = true;
        private string keyFile = "";
        private string recipientKeyOption = "";
        private string recipientUserId = "";
        private string signerUserId = "";
        // Message digest algorithm to use for computing the signature.
        private string hashAlgorithm = "sha256";
        private string secondarySetting = "";
        private string primarySetting = "";
        private string dsaHashSetting = "";
        /// <summary>
        /// Pushed to the shared engine by SetSecurityLevel and to every engine again in
        /// ConfigureEngine.
        /// </summary>
        private int securityLevel = 1;

        /// <summary>
        /// j goes to the base class and to the shared engine. This instance is the engine's sink,
        /// so engine events reach the On... methods below before they are passed on to logSink.
        /// </summary>
        public PgpMimeProcessor(object d, object j) : base(j) {
            statusText = "";
            engine = new PgpEngine(this, j);
            if (d is IEdiLogSink) {
                logSink = (IEdiLogSink)d;
            }
        }

        public int GetSecurityLevel() {
            return securityLevel;
        }

        /// <summary>
        /// Updates the shared engine immediately. Engines created later receive the level through
        /// ConfigureEngine.
        /// </summary>
        public void SetSecurityLevel(int d) {
            securityLevel = d;
            engine.im(securityLevel);
        }

        public void SetSignerKey(byte[] d) {
            signerKey = d;
        }

        public void SetSignerCertificate(byte[] d) {
            signerCertificate = d;
        }

        public byte[] GetPayload() {
            return payload;
        }

        public void SetPayload(byte[] d) {
            payload = d;
        }

        public string GetContentType() {
            return this.contentType;
        }

        public void SetContentType(string d) {
            this.contentType = d;
        }

        public void SetNoBoundaryQuotes(bool d) {
            dontQuoteBoundary = d;
        }

        public void SetLegacyFormat(bool d) {
            legacyFormat = d;
        }

        public bool GetIncludeHeaders() {
            return includeHeaders;
        }

        public void SetIncludeHeaders(bool d) {
            includeHeaders = d;
        }

        public bool GetBuildHeaderBlock() {
            return this.buildHeaderBlock;
        }

        public void SetBuildHeaderBlock(bool d) {
            this.buildHeaderBlock = d;
        }

        public int GetCryptoMode() {
            return cryptoMode;
        }

        /// <summary>
        /// Any non-zero value is stored without a range check and selects the multipart paths.
        /// </summary>
        public void SetCryptoMode(int d) {
            if (d == 0) {
                throw new EdiException(665, "It is not supported in the current platform.");
            }
            cryptoMode = d;
        }

        public bool GetCheckSignatureHeader() {
            return checkSignatureHeader;
        }

        public void SetCheckSignatureHeader(bool d) {
            checkSignatureHeader = d;
        }

        public bool GetNormalizeSignedContent() {
            return normalizeSignedContent;
        }

        public void SetNormalizeSignedContent(bool d) {
            normalizeSignedContent = d;
        }

        // Boolean value that indicates whether or not to include the MIME headers when verifying.
        public bool GetNormalizeOnVerify() {
            return normalizeOnVerify;
        }

        // Boolean value that indicates whether or not to include the MIME headers when verifying.
        public void SetNormalizeOnVerify(bool d) {
            normalizeOnVerify = d;
        }

        public bool GetAllowSignatureOnly() {
            return allowSignatureOnly;
        }

        public void SetAllowSignatureOnly(bool d) {
            allowSignatureOnly = d;
        }

        public bool GetUseAsciiArmor() {
            return useAsciiArmor;
        }

        public void SetUseAsciiArmor(bool d) {
            useAsciiArmor = d;
        }

        /// <summary>
        /// Throws on every call, whatever the argument.
        /// </summary>
        public void SetUnsupportedValue(string d) {
            throw new EdiException(665, "It is not supported in the current platform.");
        }

        public string GetStatusText() {
            return statusText;
        }

        /// <summary>
        /// Lower-cases with the invariant culture only for the comparison. "PGP-SHA1" gives "sha1"
        /// and "pgp-md5" gives "md5", but any other input comes back in its original casing, so
        /// "SHA256" stays "SHA256".
        /// </summary>
        private static string NormalizeHashAlgorithm(string d) {
            string j = d.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (j.Equals("pgp-sha1")) {
                return "sha1";
            } else if (j.Equals("pgp-md5")) {
                return "md5";
            }
            return d;
        }

        /* PGP */
        /// <summary>
        /// Encrypts the payload, optionally signing it as well.
        /// </summary>
        public void ProcessOutbound(bool d, bool j) {
            // d asks for the multipart/encrypted wrapper, and j picks sign-and-encrypt over
            // encrypt-only. The content-type header is given to the builder ahead of the payload
            // only when buildHeaderBlock and d are both true.
            ByteBuilder p = new ByteBuilder();
            if (this.buildHeaderBlock & d) {
                p.C(StringUtil2.xI(this.contentType));
                p.C(EmptyBytes.hml);
            }

            p.C(payload);
            byte[] s = p.g();
            // With cryptoMode 0 this reaches EncryptFullMessage, which throws error 665.
            byte[] u = cryptoMode == 0 ? EncryptFullMessage(s, j) : EncryptMessage(s, j);

            if (d)
            {
                // The two parts follow the PGP/MIME encrypted layout: a control part carrying
                // "Version: 1", then an application/octet-stream part carrying the engine output.
                MultipartMessage v = new MultipartMessage(null, this);
                v.SetUseLeadingCrlf(false);
                v.SetDontQuoteBoundary(dontQuoteBoundary);
                v.SetAllowBlankLine(legacyFormat);

                v.GetParts().Add((object)new MimeEntity("Content-Type: application/pgp-encrypted", 0, StringUtil2.xu("Version: 1\r\n")));
                v.GetParts().Add((object)new MimeEntity("Content-Type: application/octet-stream", 0, u));

                // Both parts must be added before this call; the body bytes and boundary read next
                // are taken after it.
                v.WriteBytesPart();

                // The wrapped body replaces payload, so a second call on the same instance would
                // encrypt the wrapper.
                payload = v.GetBodyBytes();
                // The boundary is quoted unless dontQuoteBoundary is set: boundary "abc" gives
                // boundary="abc", or boundary=abc when unquoted. Unlike ProcessSigned, no CRLF is
                // appended to this header.
                this.contentType = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" +
                    (!dontQuoteBoundary ? "\"" : "") + v.GetBoundary() + (!dontQuoteBoundary ? "\"" : "");
            } else {
                // Without the wrapper only payload changes; contentType keeps the caller's value.
                payload = StringUtil2.n(u);
            }
        }

        /// <summary>
        /// This method operates on the payload and computes the PGP signature.
        /// </summary>
        public void ProcessSigned(bool d) {
            // d asks for the multipart/signed wrapper. The bytes that get signed include the
            // content-type header only when normalizeSignedContent and d are both true. A verifier
            // rebuilds these bytes with normalizeOnVerify, so that flag must match this one for
            // the bytes to line up.
            ByteBuilder j = new ByteBuilder();
            if (normalizeSignedContent & d) {
                j.C(StringUtil2.xI(this.contentType));
                j.C(EmptyBytes.hml);
            }

            j.C(payload);
            byte[] p = j.g();
            // With cryptoMode 0 this reaches SignFullMessage, which throws error 665.
            byte[] s = cryptoMode == 0 ? SignFullMessage(p) : ComputeSignature(p);

            if (d) {
                MultipartMessage u = new MultipartMessage(null, this);
                u.SetUseLeadingCrlf(false);
                u.SetDontQuoteBoundary(dontQuoteBoundary);
                u.SetAllowBlankLine(legacyFormat);

                // The first part carries the original payload, headed by the original contentType
                // when includeHeaders is set. That choice is separate from whether the header was
                // signed.
                if (includeHeaders) {
                    u.GetParts().Add((object)new MimeEntity(this.contentType, 0, payload));
                } else {
                    // With includeHeaders off, the part is built with an empty header and its
                    // content type is cleared afterwards.
                    MimeEntity v = new MimeEntity("", -1, payload);
                    v.SetContentType("");
                    u.GetParts().Add((object)v);
                }

                // The second part holds the signature produced above.
                u.GetParts().Add((object)new MimeEntity("Content-Type: application/pgp-signature", 0, s));

                u.WriteBytesPart();

                // The signed multipart body replaces payload, and the next line replaces
                // contentType to match.
                payload = u.GetBodyBytes();
                // micalg takes hashAlgorithm as stored. With "sha256" the header reads
                // micalg=sha256; with "pgp-sha1" it reads micalg=pgp-sha1, while the engine was
                // given "sha1". This header ends in CRLF.
                this.contentType = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" +
                    this.hashAlgorithm + "; boundary=" + (!dontQuoteBoundary ? "\"" : "") + u.GetBoundary() + (!dontQuoteBoundary ? "\"" : "") + "\r\n";
            } else {
                // Without the wrapper only payload changes.
                payload = StringUtil2.n(s);
            }
        }

        /// <summary>
        /// This method operates on the payload and verifies the PGP signature.
        /// </summary>
        public bool VerifySignature() {
            // d will hold the signature bytes and j the rebuilt signed bytes. Both are filled
            // inside the try block so that any parsing failure is reported as error 665.
            byte[] d = null;
            byte[] j = null;
            try {
                MultipartMessage p = new MultipartMessage(null, this);
                p.SetDontQuoteBoundary(dontQuoteBoundary);
                p.SetAllowBlankLine(legacyFormat);

                // The check is case-insensitive because the text is lower-cased first. The
                // EdiException thrown here is caught below and rethrown as code 665 with the
                // "Unable to verify signature" prefix.
                if (this.contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                    "application/pgp-signature", System.StringComparison.Ordinal) == -1) {
                    throw new EdiException(0, "Data is not PGP signed data.");
                }

                // The outer content type supplies the boundary, and the part split happens in
                // ProcessBytesSource.
                p.SetContentDescription(this.contentType);
                p.SetBodyBytes(payload);
                p.ProcessBytesSource();

                // payload and contentType are replaced by the first part before the signature is
                // checked, so they stay replaced even if a later step throws.
                payload = p.GetPart(0).GetData();
                this.contentType = p.GetPart(0).GetHeaderText();
                // The second part's data is taken before its content type is checked.
                d = p.GetPart(1).GetData();

                if (p.GetPart(1).GetContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                    "application/pgp-signature", System.StringComparison.Ordinal) == -1) {
                    throw new EdiException(0, "Unable to find PGP signature.");
                }
                // Rebuilds the bytes the sender signed: with normalizeOnVerify the first part's
                // header text and EmptyBytes.hml come before its data, as ProcessSigned does when
                // normalizeSignedContent is set.
                ByteBuilder s = new ByteBuilder();
                if (normalizeOnVerify) {
                    s.C(StringUtil2.xI(this.contentType));
                    s.C(EmptyBytes.hml);
                }
                s.C(payload);
                j = s.g();
            } catch (System.Exception u) {
                // Walks down nested TargetInvocationException wrappers so that the message names
                // the innermost failure. The loop stops at the first exception of another type, or
                // at null.
                for (; u is System.Reflection.TargetInvocationException; u = u.InnerException) {
                }
                string v = "Unable to verify signature: " + EdiException.J(u);
                throw new EdiException(u, 665, v);
            }
            // Non-zero modes check the detached signature; mode 0 reaches DecryptAndVerify, which
            // throws error 665.
            if (cryptoMode != 0) {
                return this.VerifyDetachedSignature(d, j);
            }
            return this.DecryptAndVerify(d, j);
        }

        /// <summary>
        /// Performs full message encryption.
        /// </summary>
        private byte[] EncryptFullMessage(byte[] d, bool j) {
            throw new EdiException(665, "It is not supported in the current platform.");
        }

        /// <summary>
        /// Calculates the signature the input using the current signature properties.
        /// </summary>
        /// <param name="d">The data to generate a signature for.</param>
        private byte[] SignFullMessage(byte[] d) {
            throw new EdiException(665, "It is not supported in the current platform.");
        }

        /// <summary>
        /// Decrypt the attachment and verify detached signature.
        /// </summary>
        /// <param name="d">Signature data.</param>
        /// <param name="j">Message data.</param>
        private bool DecryptAndVerify(byte[] d, byte[] j) {
            throw new EdiException(665, "It is not supported in the current platform.");
        }

        /// <summary>
        /// Applies one set of key and option settings to an engine, and is called on every engine
        /// before it receives data. Settings given later here can replace earlier ones, as with the
        /// DSA hash option.
        /// </summary>
        private void ConfigureEngine(PgpEngine d) {
            d.LJ();
            d.Qj("AutoSelectDSASignatureHashAlgorithm=true");
            d.im(securityLevel);
            PgpKeyReference j, p;
            // Signer key bytes, when present and non-empty, take precedence over keyFile. The two
            // references are built from the same source.
            if (signerKey != null && signerKey.Length != 0) {
                j = new PgpKeyReference(signerKey, signerCertificate, "*");
                p = new PgpKeyReference(signerKey, signerCertificate, "*");
            } else {
                j = new PgpKeyReference(keyFile);
                p = new PgpKeyReference(keyFile);
            }
            // j gets the recipient options and goes into the Ln list; p gets the signer user ID
            // and is added to both the Li and LC lists.
            j.g(recipientKeyOption);
            j.i(recipientUserId);
            d.Ln().Add((object)j);
            p.i(signerUserId);
            d.Li().Add((object)p);
            d.LC().Add((object)p);
            d.Y(true);
            d.a(allowSignatureOnly);
            d.o(useAsciiArmor);
            // Each optional setting is applied only when StringUtil2.TQ reports false for it.
            if (!StringUtil2.TQ(primarySetting)) {
                d.U(primarySetting);
            }
            if (!StringUtil2.TQ(secondarySetting)) {
                d.E(secondarySetting);
            }
            if (!StringUtil2.TQ(this.hashAlgorithm)) {
                // The engine receives the normalized name, while micalg keeps the raw one.
                d.iH(NormalizeHashAlgorithm(this.hashAlgorithm));
            }
            // Coming after the earlier "=true" setting, a non-blank dsaHashSetting replaces that
            // value.
            if (!StringUtil2.TQ(dsaHashSetting)) {
                d.Qj("AutoSelectDSASignatureHashAlgorithm=" + dsaHashSetting);
            }
        }

        /// <summary>
        /// j: true to sign and encrypt, false to encrypt only. Any failure is rethrown as code 665,
        /// with the message naming the operation that was asked for.
        /// </summary>
        private byte[] EncryptMessage(byte[] d, bool j) {
            // j: true to sign and encrypt, false to encrypt only
            try {
                // A fresh engine on each call, sharing syncRoot; state from an earlier call
                // therefore does not carry over, and the identity callbacks do not reach this
                // engine.
                PgpEngine p = new PgpEngine(this, syncRoot);

                ConfigureEngine(p);
                // The data goes in only after ConfigureEngine, so the keys and options are already
                // in place.
                p.iU(d);

                if (j) {
                    p.LM();
                } else {
                    p.Lw();
                }
                // The engine output returned here becomes the octet-stream part or the bare
                // payload in ProcessOutbound.
                return p.La();
            } catch (System.Exception u) {
                string v = "Failure to " + (j ? "sign and encrypt" : "encrypt") + " message: " + EdiException.J(u);
                throw new EdiException(u, 665, v);
            }
        }

        /// <summary>
        /// Calculates the signature the input using the current signature properties.
        /// </summary>
        /// <param name="d">The data to generate a signature for.</param>
        /// <returns>The PGP signature.</returns>
        private byte[] ComputeSignature(byte[] d) {
            // Uses a fresh engine, as EncryptMessage does; errors are rethrown as code 665.
            try {
                PgpEngine j = new PgpEngine(this, syncRoot);
                ConfigureEngine(j);
                j.iU(d);
                j.q(true);
                j.Lh();
                return j.La();
            } catch (System.Exception s) {
                string u = "Unable to compute signature: " + EdiException.J(s);
                throw new EdiException(s, 665, u);
            }
        }

        /// <summary>
        /// Uses the shared engine, so OnSignerIdentity and OnVerifierIdentity can patch its key
        /// references during the check. It returns true only when nothing throws; a failed check
        /// surfaces as error 665, never as false.
        /// </summary>
        private bool VerifyDetachedSignature(byte[] d, byte[] j) {
            try {
                ConfigureEngine(engine);
                // The signature bytes are passed to the engine as text inside a setting string,
                // after going through StringUtil2.M(8, ...) and StringUtil2.xh.
                string p = "DetachedSignatureData=" + StringUtil2.xh(StringUtil2.M(8, d));
                engine.Qj(p);
                engine.q(true);
                engine.iU(j);
                // The message bytes are set before this call runs the check.
                engine.Xf();
                return true;
            } catch (System.Exception u) {
                string v = "Unable to decrypt: " + EdiException.J(u);
                throw new EdiException(u, 665, v);
            }
        }

        /// <summary>
        /// Forwards to logSink when one was given; otherwise the event is dropped.
        /// </summary>
        public void OnHeaderValues(string d, string j, string[] p) {
            if (logSink != null) {
                logSink.OnHeaderValues(d, j, p);
            }
        }

        /// <summary>
        /// When no recipient user ID was configured, the identity the engine reports (d) is written
        /// into the first Ln reference of the shared engine before the event is forwarded.
        /// </summary>
        public void OnSignerIdentity(string d, string j) {
            if (StringUtil2.TQ(recipientUserId) && engine.Ln().Count > 0) {
                ((PgpKeyReference)engine.Ln()[0]).i(d);
            }
            if (logSink != null) {
                logSink.OnSignerIdentity(d, j);
            }
        }

        /// <summary>
        /// When no signer user ID was configured, the reported identity d is written into the first
        /// LC reference of the shared engine, then the event is forwarded.
        /// </summary>
        public void OnVerifierIdentity(string d, string j, string p) {
            if (StringUtil2.TQ(signerUserId) && engine.LC().Count > 0) {
                ((PgpKeyReference)engine.LC()[0]).i(d);
            }
            if (logSink != null) {
                logSink.OnVerifierIdentity(d, j, p);
            }
        }

        public void OnStatus(string d, int j) {
            if (logSink != null) {
                logSink.OnStatus(d, j);
            }
        }

        public void OnMessage(string d) {
            if (logSink != null) {
                logSink.OnMessage(d);
            }
        }

        public void OnProgress(long d, int j, int p, bool[] s) {
            if (logSink != null) {
                logSink.OnProgress(d, j, p, s);
            }
        }
    }

    // RNIFPreamble
    internal sealed class RnifPreamble : RnifDocumentBase {
        /// <summary>
        /// 0 is written as "Test" and 1 as "Production"; any other value leaves GlobalUsageCode out
        /// of the version-0 output.
        /// </summary>
        private int usageCode;
        private ByteBuffer2 authorityCode = new ByteBuffer2();
        private ByteBuffer2 versionIdentifier = new ByteBuffer2();
        private ByteBuffer2 dateTimeStamp = new ByteBuffer2();
        /// <summary>
        /// Controls whether BuildDocument writes the XML declaration and DOCTYPE lines.
        /// </summary>
        private bool includeXmlDeclaration = true;

        /// <summary>
        /// Starts every value out empty, with usage code 0, through GetStringProcessingMode.
        /// </summary>
        public RnifPreamble(object j) : base(j, "Preamble") {
            this.GetStringProcessingMode();
        }

        /// <exclude/>
        protected internal void GetStringProcessingMode() {
            // The setters mark sectionChanged. The finally block runs FinishParsing even when an
            // EdiException is swallowed.
            try {
                SetAuthorityCode("");
                SetVersionIdentifier("");
                SetUsageCode(0);
                SetDateTimeStamp("");
                return;
            } catch (EdiException) {
                return;
            } finally {
                base.FinishParsing();
            }
        }

        /// <exclude/>
        protected internal override string BuildDocument() {
            // Example for version 1 with authority "ABC" and version "V1", leaving out the
            // declaration: "<Preamble>\r\n  <standardName>\r\n
            // <GlobalAdministeringAuthorityCode>ABC</GlobalAdministeringAuthorityCode>\r\n
            // </standardName>\r\n", then the same shape for standardVersion, ending with
            // "</Preamble>" and no trailing CRLF.
            ByteBuffer2 j = new ByteBuffer2();
            if (includeXmlDeclaration) {
                j.x("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                if (this.GetRnifVersion() == 1) {
                    j.x("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
                } else if (this.GetRnifVersion() == 0) {
                    j.x("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
                }
            }

            // Level 0 with a newline after the tag, so the child elements start on their own
            // lines.
            AppendOpenTag(j, "Preamble", 0, true);
            if (this.GetRnifVersion() == 1) {
                AppendNamedElement(j, "standardName", "GlobalAdministeringAuthorityCode", authorityCode, 1);
                AppendNamedElement(j, "standardVersion", "VersionIdentifier", versionIdentifier, 1);
            } else if (this.GetRnifVersion() == 0) {
                AppendElement(j, "DateTimeStamp", this.dateTimeStamp, 1);
                AppendElement(j, "GlobalAdministeringAuthorityCode", authorityCode, 1);
                // Version 0 writes DateTimeStamp first, followed by the authority code, the usage
                // code and the version, all flat at level 1.
                switch (usageCode) {
                    case 0:
                        AppendTextElement(j, "GlobalUsageCode", "Test", 1);
                        break;
                    case 1:
                        AppendTextElement(j, "GlobalUsageCode", "Production", 1);
                        break;
                }
                AppendElement(j, "VersionIdentifier", versionIdentifier, 1);
            }
            // A close tag at level 0 gets no trailing CRLF, because AppendCloseTag adds one only
            // when indented.
            AppendCloseTag(j, "Preamble", 0);
            return j.f();
        }

        /// <exclude/>
        protected internal override void ParseDocument() {
            // Each path is read as required, so a missing element throws error 3007 naming the
            // field. Version 1 reads nested paths, version 0 flat ones.
            if (this.GetRnifVersion() == 1) {
                AppendHeaderValue(authorityCode, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
                AppendHeaderValue(versionIdentifier, "/Preamble/standardVersion/VersionIdentifier", true);
                return;
            } else if (this.GetRnifVersion() == 0) {
                AppendHeaderValue(versionIdentifier, "/Preamble/VersionIdentifier", true);
                AppendHeaderValue(this.dateTimeStamp, "/Preamble/DateTimeStamp", true);
                AppendHeaderValue(authorityCode, "/Preamble/GlobalAdministeringAuthorityCode", true);
                // The usage code is read into a scratch buffer and matched against "test" and then
                // "production". Any other value throws error 3008, so a parse either sets
                // usageCode or fails.
                ByteBuffer2 j = new ByteBuffer2();
                AppendHeaderValue(j, "/Preamble/GlobalUsageCode", true);
                if (j.Y("test")) {
                    usageCode = 0;
                    return;
                } else if (j.Y("production")) {
                    usageCode = 1;
                    return;
                } else {
                    throw new EdiException(3008, "Unknown value for GlobalUsageCode.");
                }
            }
        }

        public bool GetIncludeXmlDeclaration() {
            return includeXmlDeclaration;
        }

        public void SetIncludeXmlDeclaration(bool j) {
            includeXmlDeclaration = j;
        }

        /// <exclude/>
        public void SetAuthorityCode(string j) {
            AppendValue(authorityCode, j);
        }

        /// <exclude/>
        public void SetVersionIdentifier(string j) {
            AppendValue(versionIdentifier, j);
        }

        /// <exclude/>
        public void SetUsageCode(int j) {
            // Marks the section changed directly, because this value does not pass through
            // AppendValue.
            usageCode = j;
            sectionChanged = true;
        }

        /// <exclude/>
        public void SetDateTimeStamp(string j) {
            AppendValue(this.dateTimeStamp, j);
        }
    }

    // Object to hold a name and a value.
    internal sealed class StringPair : BaseCommand {
        private string name = "";
        private string value = "";

        public StringPair() {
            // Empty constructor
        }

        public StringPair(string d, string g)
        {
            this.name = d;
            value = g;
        }

        public string GetName() {
            return this.name;
        }

        public string GetValue() {
            return value;
        }
    }


    // Object to hold each attachment in a message part.
    internal sealed class MimeAttachment : MimeEntity {
        private string fileLabel = "";
        private string contentLocation = "";
        private string outputDirectory = "";

        public MimeAttachment(bool d, MultipartMessage g) : base(d, g) {
        }

        public MimeAttachment() : this(ByteConstants.f, "", "", "", "") {
        }

        /// <summary>
        /// SetBoundary stores s as the content type, and SanitizeFileName stores p as the label
        /// that IsText returns. SetFileName(g) runs both first and last, after the other setters.
        /// </summary>
        public MimeAttachment(byte[] d, string g, string j, string p, string s) {
            SetContent(d);
            SetFileName(g);
            SetBoundary(s);
            this.SanitizeFileName(p);
            this.SetContentLocation(j);
            // The disposition is fixed to "attachment" for parts built through this constructor.
            this.SetEncodingIndex(2);
            SetDisposition("attachment");
            SetFileName(g);
        }

        public void SetContent(byte[] d) {
            SetData(d);
        }

        public void SanitizeFileName(string d) {
            fileLabel = d;
        }

        public string IsText() {
            return fileLabel;
        }

        public override void SetFileName(string d) {
            base.SetFileName(d);
            SetName(d);
        }

        /// <summary>
        /// Returns the stored name directly, without the redirect step that GetFileName performs.
        /// </summary>
        public string GetFilePath() {
            return base.GetFileName();
        }

        /// <summary>
        /// While IsLoaded is false, every call takes the part's text content as the source name,
        /// fills an empty FileName with it and, when outputDirectory is set, replaces FileName with
        /// a path under that directory. The getter therefore changes state each time it is called.
        /// </summary>
        public override string GetFileName() {
            if (!IsLoaded) {
                string d = this.GetTextContent();
                if (this.FileName.Length == 0) {
                    this.FileName = d;
                }
                if (this.outputDirectory.Length > 0) {
                    TempFile j = new TempFile(d);
                    // The target path joins outputDirectory with the Y() result of a TempFile
                    // built from the current FileName.
                    TempFile p = new TempFile(System.IO.Path.Combine(this.outputDirectory, (new TempFile(this.FileName)).Y()));
                    DictionaryUtil.a(j, p);
                    this.FileName = p.Pw();
                }
            }
            return base.GetFileName();
        }

        public void SetContentLocation(string d) {
            contentLocation = d;
        }

        public string GetContentLocation() {
            return contentLocation;
        }

        /// <summary>
        /// Despite its name, this stores d as the content type; GetName below reads it back.
        /// </summary>
        public void SetBoundary(string d) {
            SetContentType(d);
        }

        /// <summary>
        /// Returns the content type, not the name passed to SetName.
        /// </summary>
        public string GetName() {
            return this.GetContentType();
        }

        public void SetOutputDirectory(string d) {
            this.outputDirectory = d;
        }
    }

    /// <summary>
    /// Subclasses provide BuildDocument and ParseDocument. This base loads the XML, reads required
    /// paths with error reporting and writes indented tags into a ByteBuffer2.
    /// </summary>
    internal abstract class RnifDocumentBase : XmlTextParser {
        /// <summary>
        /// Set by the value setters and cleared by ProcessDocument, so a freshly loaded document
        /// does not count as edited.
        /// </summary>
        protected internal bool sectionChanged;
        protected internal abstract string BuildDocument();
        protected internal abstract void ParseDocument();
        protected internal string documentName = "";

        private string headerName = ""; // Holds the tag name for the header.
        /// <summary>
        /// Private and only ever initialized, so GetRnifVersion returns 1 for every instance of
        /// this class. Values 0 and 1 are the ones ValidateVersion accepts.
        /// </summary>
        private int rnifVersion = 1;

        public RnifDocumentBase(object j, string s) : base(null, j) {
            headerName = s;
        }

        protected internal virtual void OnReset() {
        }

        /// <summary>
        /// Returns the version of RNIF that the message ready to be sent or currently received is formatted for.
        /// </summary>
        protected internal int GetRnifVersion() {
            // Each read checks the range first; a value outside 0–1 throws error 3004.
            this.ValidateVersion();
            return rnifVersion;
        }

        private void ValidateVersion() {
            if (rnifVersion < 0 || rnifVersion >= 2) {
                throw new EdiException(3004, "Invalid RNIF version value.");
            }
        }

        /// <summary>
        /// Loads this object using a value.
        /// </summary>
        public void ProcessDocument(string j, bool s) {
            // Under syncRoot the previous state is finished, DOM building is turned on and the
            // text is loaded. ParseDocument then reads its paths from that DOM, and FinishParsing
            // runs only when s is true.
            lock (syncRoot) {
                Finish();
                this.SetBuildDom(true);
                documentName = j;
                this.AppendString(j);
                this.ParseDocument();
                if (s) {
                    base.FinishParsing();
                }
                // Cleared last, because the setter calls made during parsing would otherwise mark
                // the loaded values as edits.
                sectionChanged = false;
            }
        }

        /// <summary>
        /// Determines whether a field named 'fieldName' is present and has a non-null non-empty value, with checks and exceptions.
        /// </summary>
        /// <param name="j">The name of the required field. This must be the tag name, usually.</param>
        /// <param name="s">If true and the check fails, an error will be thrown.</param>
        protected internal bool TryReadHeader(string j, bool s) {
            // Returns true when the path exists, after ValidatePath has run on it. A missing path
            // returns false when s is false and throws 3007 when s is true, for example: Preamble
            // header is missing the required field "/Preamble/VersionIdentifier".
            lock (syncRoot) {
                if (this.HasPath(j)) {
                    this.ValidatePath(j);
                    return true;
                } else if (s) {
                    string message = this.headerName + " header is missing the required field \"" + j + "\".";
                    throw new EdiException(3007, message);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the text of a tag, with checks. Throws an error if value is empty (if required is set to true).
        /// </summary>
        protected internal void AppendHeaderValue(ByteBuffer2 j, string s, bool aa) {
            // An optional field that is missing writes an empty string into the buffer, so the
            // buffer still receives a value either way.
            j.M(this.TryReadHeader(s, aa) ? this.GetDomText() : "");
        }

        /// <summary>
        /// Gets the text of a tag and an attribute value, with checks.
        /// </summary>
        protected internal void AppendHeaderWithValue(ByteBuffer2 j, string s, string aa, bool ab) {
            // The tag follows aa; the attribute path in ab is always read as required.
            AppendHeaderValue(j, s, ab);
            this.TryReadHeader(aa, true);
        }

        /// <summary>
        /// Every value written through here marks the section changed.
        /// </summary>
        protected internal void AppendValue(ByteBuffer2 j, string s) {
            j.M(s);
            sectionChanged = true;
        }

        protected internal void AppendYesNo(ByteBuffer2 j, bool s) {
            // Write a boolean that is either Yes or No.
            AppendValue(j, s ? "Yes" : "No");
        }

        /// <summary>
        /// Writes an opening tag to a StringBuilder, optionally with attributes and new line.
        /// </summary>
        protected internal void AppendOpenTag(ByteBuffer2 j, string s, int aa, bool ab) {
            AppendOpenTagRaw(j, s, "", aa, ab);
        }

        /// <summary>
        /// Writes an opening tag to a StringBuilder, optionally with attributes and new line.
        /// </summary>
        protected internal void AppendOpenTagRaw(ByteBuffer2 j, string s, string aa, int ab, bool ac) {
            // Indents two spaces per level, so level 2 gives four spaces.
            for (int ad = 0; ad < ab; ad++) {
                j.x("  ");
            }

            j.x("<" + s);
            // The attribute text is added after a space only when EmptyBytes.k reports a positive
            // value for it.
            if (((EmptyBytes)this).k(aa) > 0) j.x(" " + aa);
            j.x(">" + (ac ? "\r\n" : ""));
        }

        protected internal void AppendCloseTag(ByteBuffer2 j, string s, int aa) {
            // A CRLF follows the close tag only when it is indented (level above 0).
            AppendCloseTagRaw(j, s, aa, (aa > 0)); // New line after indenting
        }

        protected internal void AppendCloseTagRaw(ByteBuffer2 j, string s, int aa, bool ab) // Writes a closing tag, by tag name.
        {
            for (int ac = 0; ac < aa; ac++) {
                j.x("  ");
            }
            j.x("</" + s + ">");
            if (ab) {
                j.x("\r\n");
            }
        }

        protected internal void AppendElement(ByteBuffer2 j, string s, ByteBuffer2 aa, int ab) {
            AppendTextElement(j, s, aa.f(), ab);
        }

        protected internal void AppendTextElement(ByteBuffer2 j, string s, string aa, int ab) {
            this.AppendElementWithText(j, s, "", aa, ab);
        }

        /// <summary>
        /// Writes a leaf element on one line: the indented open tag, then the text, then the close
        /// tag with no indent and a trailing CRLF.
        /// </summary>
        protected internal void AppendElementWithText(ByteBuffer2 j, string s, string aa, string ab, int ac) {
            AppendOpenTagRaw(j, s, aa, ac, false); // No new line
            j.x(ab);
            AppendCloseTagRaw(j, s, 0, true); // No indenting and new line
        }

        /// <summary>
        /// Writes an outer element that holds a single inner text element.
        /// </summary>
        protected internal void AppendNamedElement(ByteBuffer2 j, string s, string aa, ByteBuffer2 ab, int ac) {
            AppendNestedElement(j, s, aa, "", ab, ac);
        }

        /// <summary>
        /// Writes an outer element that holds a single inner text element with optional attributes.
        /// </summary>
        protected internal void AppendNestedElement(ByteBuffer2 j, string s, string aa, string ab, ByteBuffer2 ac, int ad) {
            // The inner element is written one level deeper than the outer tags.
            AppendOpenTag(j, s, ad, true);
            this.AppendElementWithText(j, aa, ab, ac.f(), ad + 1);
            AppendCloseTag(j, s, ad);
        }
    }

    /// <summary>
    /// Bundles the Preamble, delivery header and service header documents with a CMS message and
    /// two MIME containers. Most setters forward to one or two of them, so that values shared
    /// between the headers stay equal.
    /// </summary>
    internal sealed class RnifMessage : ConnectionBase {
        private RnifPreamble preamble;
        private DeliveryHeaderBuilder deliveryHeader;
        private ServiceHeaderSerializer serviceHeader;
        private CmsMessage cmsMessage;
        private MultipartMessage documentContainer; // DocumentContainer
        private RnifMimeBody serviceContent; // serviceContent
        private bool signed;
        private bool prependCrlf; // Used in preceding message with CRLF
        private bool requireEncryption; // requireEncryption
        private bool requireSignature; // requireSignature
        /// <summary>
        /// GetDigest returns EmptyBytes.hmj instead of null.
        /// </summary>
        private byte[] digest = EmptyBytes.hmj;
        /// <summary>
        /// SetEncryptionType accepts 0 to 2, and Reset sets it to 0.
        /// </summary>
        private int encryptionType = 2;
        private string messageOutputPath = "";
        private string attachmentOutputPath = "";
        private string extraValue = "";
        private int rnifVersion = 1;
        private byte[] encryptedBytes = EmptyBytes.hmj;
        private bool allowDifferentContentType = true;
        private string parsedServiceHeader = "";

        /// <summary>
        /// The sub-objects are created before Reset runs, because Reset clears each of them.
        /// </summary>
        public RnifMessage(object d) : base(d) {
            serviceHeader = new ServiceHeaderSerializer(d);
            deliveryHeader = new DeliveryHeaderBuilder(d);
            preamble = new RnifPreamble(d);
            cmsMessage = new CmsMessage(null, d);
            cmsMessage.bt(true);
            // The same call SetHashAlgorithm uses, seeded here with "sha-256".
            cmsMessage.bP("sha-256");
            documentContainer = new MultipartMessage(null, d);
            documentContainer.SetFoldHeaders(true);
            serviceContent = new RnifMimeBody(d);
            serviceContent.SetFoldHeaders(true);
            // Exceptions from Reset are swallowed, so construction does not fail because of them.
            try {
                Reset();
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Returns the service header's list itself, which Reset empties and the facade indexes by
        /// position.
        /// </summary>
        public ObjectList3 GetAttachments() {
            return serviceHeader.GetIgnoreBadAttributePrefixes();
        }

        public bool IsSigned() {
            return this.signed;
        }

        public void SetSigned(bool d) {
            this.signed = d;
        }

        public bool GetIncludeXmlDeclaration() {
            return preamble.GetIncludeXmlDeclaration();
        }

        public void SetStrictMode(bool d) {
            preamble.SetIncludeXmlDeclaration(d);
            serviceHeader.SetIncludeXmlDeclaration(d);
            deliveryHeader.SetIncludeXmlDeclaration(d);
        }

        private int GetVersion() {
            ValidateVersion();
            return rnifVersion;
        }

        public bool IsRequireEncryption() {
            return requireEncryption;
        }

        public void SetRequireEncryption(bool d) {
            requireEncryption = d;
        }

        public bool IsRequireSignature() {
            return requireSignature;
        }

        public void SetRequireSignature(bool d) {
            requireSignature = d;
        }

        public string GetSigningKeyId() {
            return cmsMessage.C();
        }

        public bool HasKeyMaterial() {
            return cmsMessage.Wa();
        }

        public void SetSigningEnabled(bool d) {
            cmsMessage.bV(d);
        }

        public byte[] GetDigest() {
            if (digest == null) {
                return EmptyBytes.hmj;
            }
            return digest;
        }

        /// <summary>
        /// This getter and the ones below return values from serviceHeader members whose names
        /// differ from theirs; the value comes from the member called.
        /// </summary>
        public string GetSenderId() {
            return serviceHeader.GetRnifVersion();
        }

        public string GetRecipientId() {
            return serviceHeader.GetTransactionCode();
        }

        public string GetFromPartnerCode() {
            return serviceHeader.GetSegmentText();
        }

        public string GetToPartnerCode() {
            return serviceHeader.GetTreatEntityAsText();
        }

        public string GetActionCode() {
            return serviceHeader.GetPreserveWhitespace();
        }

        public string GetDocumentCode() {
            return serviceHeader.GetUseRawNames();
        }

        public string GetFromPartnerClassification() {
            return serviceHeader.GetTokenText();
        }

        public string GetGlobalProcessCode() {
            return serviceHeader.GetStringProcessingMode();
        }

        public void SetMessageOutputPath(string d) {
            messageOutputPath = d;
        }

        /// <summary>
        /// Values outside 0 to 2 throw error 3004 and leave the current type unchanged.
        /// </summary>
        public void SetEncryptionType(int d) {
            if (d < 0 || d >= 3) {
                throw new EdiException(3004, "Invalid encryption type value.");
            }
            encryptionType = d;
        }

        public void SetKeyAlias(string d) {
            cmsMessage.i(d);
        }

        /// <summary>
        /// The list is cleared first, so it holds at most one certificate; null leaves it empty.
        /// </summary>
        public void SetSigningCertificate(CertificateHandle d) {
            cmsMessage.q().Clear();
            if (d != null) {
                cmsMessage.q().Add((object)d);
            }
        }

        /// <summary>
        /// null passes the check and is handed on, which is how Reset clears it; a certificate
        /// without a private key throws error 10223.
        /// </summary>
        public void SetEncryptionCertificate(CertificateHandle d) {
            if (d != null && !d.HasPrivateKey()) {
                throw new EdiException(10223, "Certificate must have a private key.");
            }
            cmsMessage.C(d);
        }

        public void SetCertificate(CertificateHandle d) {
            cmsMessage.x(d);
        }

        public void SetHashAlgorithm(string d) {
            cmsMessage.bP(d);
        }

        /// <summary>
        /// Input that StringUtil2.TQ accepts is ignored; any other input is parsed into the
        /// preamble, which is then finished.
        /// </summary>
        public void SetPreambleDocument(string d) {
            if (!StringUtil2.TQ(d)) {
                preamble.ProcessDocument(d, true);
            }
        }

        public void SetPreambleAuthorityCode(string d) {
            preamble.SetAuthorityCode(d);
        }

        public void SetPreambleVersion(string d) {
            preamble.SetVersionIdentifier(d);
        }

        public void SetKeyDocument(string d) {
            if (!StringUtil2.TQ(d)) {
                deliveryHeader.ProcessDocument(d, true);
            }
        }

        /// <summary>
        /// Version 0 returns the stored encrypted bytes, and version 1 returns the document
        /// container body.
        /// </summary>
        public byte[] GetEncryptedBytes() {
            if (this.GetVersion() == 0) {
                return encryptedBytes;
            } else {
                return documentContainer.GetBodyBytes();
            }
        }

        /// <summary>
        /// Only version 1 has a container content type; version 0 returns an empty string.
        /// </summary>
        public string GetEncryptedText() {
            if (this.GetVersion() == 1) {
                return documentContainer.GetContentType();
            }
            return "";
        }

        /// <summary>
        /// One timestamp is written into both the delivery header and the preamble, so the two stay
        /// equal.
        /// </summary>
        public void SetTimestamp(string d) {
            deliveryHeader.AddNamespace(d);
            preamble.SetDateTimeStamp(d);
        }

        /// <summary>
        /// Written to both the delivery header and the service header.
        /// </summary>
        public void SetDocumentId(string d) {
            deliveryHeader.SetReceiverIdentifier(d);
            serviceHeader.SetToPartnerId(d);
        }

        public void SetToPartnerClassification(string d) {
            serviceHeader.SetToPartnerClassification(d);
        }

        public void SetTransactionCode(string d) {
            serviceHeader.SetTransactionCode(d);
        }

        public void SetTransactionId(string d) {
            serviceHeader.SetTransactionInstanceId(d);
        }

        public void SetFromPartnerId(string d) {
            deliveryHeader.SetReceiverLocation(d);
        }

        public void SetAgreementId(string d) {
            deliveryHeader.SetSenderIdentifier(d);
            serviceHeader.SetFromPartnerId(d);
        }

        public void SetFromPartnerClassification(string d) {
            serviceHeader.SetFromPartnerClassification(d);
        }

        public void SetKeyName(string d) {
            deliveryHeader.SetSenderLocation(d);
        }

        public void SetRecipientId(string d) {
            deliveryHeader.SetTrackingId(d);
            serviceHeader.SetActionInstanceId(d);
        }

        public void SetKeyEnabled(bool d) {
            deliveryHeader.SetSecureTransportRequired(d);
        }

        public void SetAttachmentContentId(string d) {
            if (!StringUtil2.TQ(d)) {
                serviceHeader.ProcessDocument(d, true);
            }
        }

        public void SetRequireAcknowledge(bool d) {
            serviceHeader.SetUsesAction(d);
        }

        public void SetAttachmentFilename(string d) {
            serviceHeader.SetActionCode(d);
        }

        public void SetPayloadDescription(string d) {
            serviceHeader.SetServiceContentStandard(d);
        }

        public void SetPayloadType(string d) {
            serviceHeader.SetActionVersion(d);
        }

        public void SetPayloadChecksum(string d) {
            serviceHeader.SetActivityIdentifier(d);
        }

        public void SetCompressEnabled(bool d) {
            serviceHeader.SetUsesSignal(d);
        }

        public void SetPayloadCategory(string d) {
            serviceHeader.SetSignalCode(d);
        }

        public void SetPayloadName(string d) {
            serviceHeader.SetSignalVersion(d);
        }

        public void SetPayloadVersion(string d) {
            serviceHeader.SetFromRoleDescription(d);
        }

        public void SetPayloadCode(string d) {
            serviceHeader.SetFromServiceCode(d);
        }

        public void SetPayloadFlag(bool d) {
            serviceHeader.SetIsResponse(d);
        }

        public void SetProcessCode(string d) {
            serviceHeader.AddNamespace(d);
        }

        public void SetErrorCode(string d) {
            serviceHeader.SetResponseStandard(d);
        }

        public void SetErrorLocation(string d) {
            serviceHeader.SetResponseVersion(d);
        }

        public void SetErrorText(string d) {
            serviceHeader.SetResponseInstanceId(d);
        }

        public void SetErrorStatus(string d) {
            serviceHeader.SetToRoleCode(d);
        }

        public void SetErrorDetail(string d) {
            serviceHeader.SetToServiceCode(d);
        }

        /// <summary>
        /// The same integer goes to the service header and to the preamble, where 0 and 1 become
        /// Test and Production.
        /// </summary>
        public void SetRetryCount(int d) {
            serviceHeader.SetUsageCode(d);
            preamble.SetUsageCode(d);
        }

        public void SetErrorSource(string d) {
            serviceHeader.SetPartnerPayloadBindingId(d);
        }

        public void SetCorrelationId(string d) {
            serviceHeader.SetProcessIndicatorCode(d);
        }

        public void SetReplyTo(string d) {
            serviceHeader.SetProcessInstanceId(d);
        }

        public void SetDeliveryMode(string d) {
            serviceHeader.SetProcessVersion(d);
        }

        public void SetGlobalProcessCode(string d) {
            serviceHeader.SetProcessCode(d);
        }

        public void SetDeliveryReceipt(bool d) {
            serviceHeader.SetIsKnownPartner(d);
        }

        public void SetTrackingId(string d) {
            serviceHeader.SetInitiatingPartnerId(d);
        }

        public void SetGlobalLabel(string d) {
            serviceHeader.SetLocationId(d);
        }

        public void SetDocumentType(string d) {
            serviceHeader.SetPartnerUrl(d);
        }

        public void SetRoutingCode(string d) {
            serviceHeader.SetAcknowledgeAcceptanceDuration(d);
        }

        public void SetServiceCode(string d) {
            serviceHeader.SetAcknowledgeReceiptDuration(d);
        }

        public void SetServiceName(string d) {
            serviceHeader.SetPerformDuration(d);
        }

        public string GetAgreementId() {
            return serviceHeader.GetTextValue2();
        }

        /// <summary>
        /// Written to both the delivery header and the service header.
        /// </summary>
        public void SetAgreementName(string d) {
            deliveryHeader.SetMessageIdentifier(d);
            serviceHeader.SetTextValue(d);
        }

        public bool GetAllowDifferentContentType() {
            return allowDifferentContentType;
        }

        public void SetAllowDifferentContentType(bool d) {
            allowDifferentContentType = d;
        }

        public string GetParsedServiceHeader() {
            return parsedServiceHeader;
        }

        private void ValidateVersion() {
            if (rnifVersion < 0 || rnifVersion >= 2) {
                throw new EdiException(3004, "Invalid RNIF version value.");
            }
        }

        /// <summary>
        /// This provides control over features.
        /// </summary>
        protected internal override string Qj(SettingRequest d) {
            // Handles only "PrependMessageWithCRLF": when d.S() is true the flag is returned as
            // text, otherwise d.b() is stored. Any other name goes to the base class.
            if (d.a("PrependMessageWithCRLF")) {
                if (d.S()) {
                    return prependCrlf.ToString() ?? "";
                }
                prependCrlf = d.b();
            } else {
                return base.Qj(d);
            }
            return "";
        }

        public void SetAttachmentOutputPath(string d) {
            // Guarantees a trailing separator: "out" becomes "out\\" and "out/" is kept. A null
            // argument gives "\\", because null + "\\" is "\\" in C#.
            if (d != null && (d.EndsWith("/", System.StringComparison.Ordinal) || d.EndsWith("\\", System.StringComparison.Ordinal))) {
                attachmentOutputPath = d;
            } else {
                attachmentOutputPath = d + "\\";
            }
        }

        public string GetAttachmentOutputPath() {
            return attachmentOutputPath;
        }

        /// <summary>
        /// Sets the encryption type back to 0, empties both containers and the attachment list,
        /// clears all three certificates and finishes each header document.
        /// </summary>
        public void Reset() {
            this.SetEncryptionType(0);
            documentContainer.ClearParts();
            serviceContent.ClearParts();
            cmsMessage.T();
            SetEncryptionCertificate(null);
            SetCertificate(null);
            SetSigningCertificate(null);
            preamble.FinishParsing();
            deliveryHeader.FinishParsing();
            serviceHeader.FinishParsing();
            serviceHeader.GetIgnoreBadAttributePrefixes().Clear();
            parsedServiceHeader = "";
        }
    }

    // ServiceContent
    internal sealed class RnifMimeBody : MultipartMessage {
        public RnifMimeBody(object b) : base(null, b) {
        }

        /// <summary>
        /// Parts made while parsing are attachments bound to this body, which is what lets
        /// GetFileName redirect them.
        /// </summary>
        protected internal override MimeEntity CreateNewPart() {
            return new MimeAttachment(false, this);
        }
    }

    /// <summary>
    /// Front end that forwards setters to an RnifMessage, handles named settings through Qj and
    /// passes events to an EventHost when one was given.
    /// </summary>
    internal sealed class RnifMessageFacade : ConnectionBase {
        private PayloadHolder payload;
        private EventHost eventHost;
        private RnifMessage message;
        private bool normalizeCrlf;
        private int expectedVersion;
        private int defaultMode = 1;
        private int httpStatusCode = 200;
        private byte[] messageDigest = EmptyBytes.hmj;
        private string responseToFile = "";

        /// <summary>
        /// d goes to the base class and the message; b is kept only when it is an EventHost.
        /// </summary>
        public RnifMessageFacade(object b, object d) : base(d) {
            payload = new PayloadHolder();
            message = new RnifMessage(d);
            if (b is EventHost) {
                eventHost = (EventHost)b;
            }
        }

        /// <summary>
        /// Maps the CMS key identifier to an algorithm name through AlgorithmOidMap.
        /// </summary>
        public string GetSignatureAlgorithm() {
            return AlgorithmOidMap.ToName(message.GetSigningKeyId());
        }

        public void SetMessageOutputPath(string b) {
            message.SetMessageOutputPath(b);
        }

        public void SetKeyAlias(string b) {
            message.SetKeyAlias(b);
        }

        public void SetPreambleDocument(string b) {
            message.SetPreambleDocument(b);
        }

        public void SetPreambleAuthority(string b) {
            message.SetPreambleAuthorityCode(b);
        }

        public void SetPreambleVersion(string b) {
            message.SetPreambleVersion(b);
        }

        public void SetKeyDocument(string b) {
            message.SetKeyDocument(b);
        }

        public void SetTimestamp(string b) {
            message.SetTimestamp(b);
        }

        public void SetDocumentId(string b) {
            message.SetDocumentId(b);
        }

        public void SetFromPartnerId(string b) {
            message.SetFromPartnerId(b);
        }

        public void SetAgreementId(string b) {
            message.SetAgreementId(b);
        }

        public void SetKeyName(string b) {
            message.SetKeyName(b);
        }

        public void SetRecipientId(string b) {
            message.SetRecipientId(b);
        }

        public void SetKeyEnabled(bool b) {
            message.SetKeyEnabled(b);
        }

        public void SetAttachmentContentId(string b) {
            message.SetAttachmentContentId(b);
        }

        public void SetPayloadChecksum(string b) {
            message.SetPayloadChecksum(b);
        }

        public void SetRequireAcknowledge(bool b) {
            message.SetRequireAcknowledge(b);
        }

        public void SetAttachmentFilename(string b) {
            message.SetAttachmentFilename(b);
        }

        public void SetPayloadDescription(string b) {
            message.SetPayloadDescription(b);
        }

        public void SetPayloadType(string b) {
            message.SetPayloadType(b);
        }

        public void SetCompressEnabled(bool b) {
            message.SetCompressEnabled(b);
        }

        public void SetPayloadCategory(string b) {
            message.SetPayloadCategory(b);
        }

        public void SetPayloadName(string b) {
            message.SetPayloadName(b);
        }

        public void SetPayloadVersion(string b) {
            message.SetPayloadVersion(b);
        }

        public void SetPayloadCode(string b) {
            message.SetPayloadCode(b);
        }

        public void SetPayloadFlag(bool b) {
            message.SetPayloadFlag(b);
        }

        public void SetProcessCode(string b) {
            message.SetProcessCode(b);
        }

        public void SetErrorCode(string b) {
            message.SetErrorCode(b);
        }

        public void SetErrorLocation(string b) {
            message.SetErrorLocation(b);
        }

        public void SetErrorText(string b) {
            message.SetErrorText(b);
        }

        public void SetErrorStatus(string b) {
            message.SetErrorStatus(b);
        }

        public void SetErrorDetail(string b) {
            message.SetErrorDetail(b);
        }

        public void SetRetryCount(int b) {
            message.SetRetryCount(b);
        }

        public void SetErrorSource(string b) {
            message.SetErrorSource(b);
        }

        public void SetCorrelationId(string b) {
            message.SetCorrelationId(b);
        }

        public void SetReplyTo(string b) {
            message.SetReplyTo(b);
        }

        public void SetDeliveryMode(string b) {
            message.SetDeliveryMode(b);
        }

        public void SetDeliveryReceipt(bool b) {
            message.SetDeliveryReceipt(b);
        }

        public void SetTrackingId(string b) {
            message.SetTrackingId(b);
        }

        /// <summary>
        /// Forwards to message.SetGlobalLabel; SetGlobalLabel below forwards to
        /// message.SetDocumentType.
        /// </summary>
        public void SetGlobalProcessCode(string b) {
            message.SetGlobalLabel(b);
        }

        public void SetGlobalLabel(string b) {
            message.SetDocumentType(b);
        }

        public void SetTransferredData(byte[] b) {
            payload.SetBody(b);
        }

        public void SetTransferredHeaders(ObjectList3 b) {
            payload.SetHeaders(b);
        }

        public void SetTransferredHeaderText(string b) {
            // Parses the raw header text into a fresh list and replaces the stored headers with
            // it.
            ObjectList3 mimeValues = new ObjectList3();
            HeaderParser2.Y(mimeValues, b);
            SetTransferredHeaders(mimeValues);
        }

        /// <summary>
        /// Each branch returns the current value as text when b.S() is true and otherwise stores
        /// the new value, returning "". Names not listed fall through to the base class.
        /// </summary>
        protected internal override string Qj(SettingRequest b) {
            if (b.a("AttachmentOutputPath")) {
                if (b.S()) {
                    return message.GetAttachmentOutputPath();
                }
                message.SetAttachmentOutputPath(b.T());
            } else if (b.a("MessageDigest") && b.S()) {
                return StringUtil2.xh(messageDigest);
            } else if (b.a("SignatureAlgorithm")) {
                if (b.S()) {
                    return GetSignatureAlgorithm();
                }
                message.SetHashAlgorithm(b.T());
            } else if (b.a("NormalizeCRLF")) {
                if (b.S()) {
                    return normalizeCrlf.ToString() ?? "";
                }
                normalizeCrlf = b.b();
            } else if (b.a("ContentIdWithBrackets")) {
                if (b.S()) {
                    return message.IsSigned().ToString() ?? "";
                }
                message.SetSigned(b.b());
            } else if (b.a("IncludePrologueAndDTD")) {
                if (b.S()) {
                    return message.GetIncludeXmlDeclaration().ToString() ?? "";
                }
                message.SetStrictMode(b.b());
            } else if (b.a("TransferredHeaders")) {
                if (b.S()) {
                    return payload.GetHeaders().ToString();
                }
            } else if (b.a("TransferredData")) {
                if (b.S()) {
                    return StringUtil2.xh(payload.GetBody());
                }
            } else if (b.a("HTTPStatusCode")) {
                if (b.S()) {
                    return httpStatusCode.ToString();
                }
                httpStatusCode = b.J();
            } else if (b.a("GlobalProcessCode")) {
                if (b.S()) {
                    return message.GetGlobalProcessCode();
                }
                message.SetGlobalProcessCode(b.T());
            } else if (b.a("FromPartnerClassificationCode")) {
                if (b.S()) {
                    return message.GetFromPartnerClassification();
                }
                message.SetFromPartnerClassification(b.T());
            } else if (b.a("ToPartnerClassificationCode")) {
                // The read side returns message.GetSenderId, while the write side calls
                // SetToPartnerClassification.
                if (b.S()) {
                    return message.GetSenderId();
                }
                message.SetToPartnerClassification(b.T());
            } else if (b.a("TransactionCode")) {
                if (b.S()) {
                    return message.GetRecipientId();
                }
                message.SetTransactionCode(b.T());
            } else if (b.a("TransactionId")) {
                if (b.S()) {
                    return message.GetFromPartnerCode();
                }
                message.SetTransactionId(b.T());
            } else if (b.a("ExpectedVersion")) {
                if (b.S()) {
                    return expectedVersion.ToString();
                }
                expectedVersion = b.J();
            } else if (b.a("AllowDifferentContentType")) {
                if (b.S()) {
                    return message.GetAllowDifferentContentType().ToString() ?? "";
                }
                message.SetAllowDifferentContentType(b.b());
            } else if (b.a("RequireEncryption")) {
                if (b.S()) {
                    return message.IsRequireEncryption().ToString() ?? "";
                }
                message.SetRequireEncryption(b.b());
            } else if (b.a("RequireSignature")) {
                if (b.S()) {
                    return message.IsRequireSignature().ToString() ?? "";
                }
                message.SetRequireSignature(b.b());
            } else if (b.a("responseToFile")) {
                if (b.S()) {
                    return responseToFile ?? "";
                }
                responseToFile = b.p();
            } else if (b.a("ParsedServiceHeader")) {
                // Read-only; a write returns "" and leaves the value unchanged.
                if (b.S()) {
                    return message.GetParsedServiceHeader() ?? "";
                }
                return "";
            } else if (b.a("AttachmentFilename") && b.S()) {
                MimeAttachment attachment = (MimeAttachment)message.GetAttachments()[b.a()];
                if (attachment != null) {
                    return attachment.GetFilePath();
                }
                return "";
            } else {
                return base.Qj(b);
            }
            return "";
        }

        /// <summary>
        /// Forwards to eventHost when one was given; otherwise the event is dropped.
        /// </summary>
        public override void yv(int b, string d) {
            if (eventHost != null) {
                eventHost.rF(b, d);
            }
        }
    }
}
