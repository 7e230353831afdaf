/*
 * Streams a CMS SignedData encoding around content read from a MicCalculatingStream, chunk by
 * chunk. The constructor encodes the structure once with placeholder content and a placeholder
 * digest of the algorithm's length, and keeps the bytes before the content offset as header. Fill
 * runs a state machine: it emits the header, then source chunks each wrapped as an OCTET STRING.
 * At the end of the source it re-encodes with the source's hash and emits the bytes after the
 * content offset as the trailer.
 */
namespace DataAccess {
    internal sealed class SignedDataStream : DataStream {
        private MicCalculatingStream source;
        private int hashAlgorithm;
        private int signerMode;
        private bool signerFlag;
        private bool includeCertificates;
        private bool signerFlag2;
        private bool includeChain;
        private bool signerFlag3;
        private int length;
        private byte[] buffer;
        private byte[] header;
        private byte[] trailer;
        private int position;
        private int state;
        private ObjectList3 certificates;
        private ILogger2 logger;
        private string contentType = "1.2.840.113549.1.7.1";

        internal SignedDataStream(MicCalculatingStream source, bool signerFlag, bool includeCertificates, bool includeChain, int hashAlgorithm, ObjectList3 certificates, bool signerFlag2, bool signerFlag3, int signerMode, string contentType, ILogger2 logger) {
            this.source = source;
            this.signerFlag = signerFlag;
            this.includeCertificates = includeCertificates;
            this.includeChain = includeChain;
            this.hashAlgorithm = hashAlgorithm;
            this.certificates = certificates;
            this.signerFlag2 = signerFlag2;
            this.signerFlag3 = signerFlag3;
            this.signerMode = signerMode;
            this.contentType = contentType;
            this.logger = logger;
            byte[] placeholderHash = null;
            // The placeholder is sized per algorithm code; for example, code 4 gives 32 bytes. Any
            // other code, including 0, passes null.
            if (hashAlgorithm == 1) {
                placeholderHash = new byte[20];
            } else if (hashAlgorithm == 2) {
                placeholderHash = new byte[16];
            } else if (hashAlgorithm == 4) {
                placeholderHash = new byte[32];
            } else if (hashAlgorithm == 5) {
                placeholderHash = new byte[48];
            } else if (hashAlgorithm == 6) {
                placeholderHash = new byte[64];
            } else if (hashAlgorithm == 3) {
                placeholderHash = new byte[28];
            }
            BuildSignature(placeholderHash);
        }

        public override int ReadByte() {
            // Length 0 after Fill means every state is finished.
            if (position >= length) {
                Fill();
                if (length == 0) {
                    return -1;
                }
            }
            return buffer[position++];
        }

        public override int ReadAll(byte[] data) {
            return Read(data, 0, data.Length);
        }

        /// <summary>
        /// Calls Fill until count bytes are copied or the stream ends, so one call can span the
        /// header, several chunks and the trailer. Unlike ReadByte, it returns 0 rather than -1 at
        /// the end.
        /// </summary>
        public override int Read(byte[] data, int offset, int count) {
            int total = 0;
            while (total < count) {
                if (position >= length) {
                    Fill();
                }
                if (length <= 0) {
                    break;
                }
                int chunk = System.Math.Min(count - total, length - position);
                ArrayUtil.Copy(buffer, position, data, offset + total, chunk);
                total += chunk;
                position += chunk;
            }
            return total;
        }

        public override int Available() {
            // Counts buffered bytes plus what the source reports; the trailer that is not yet
            // built is not counted. A negative result is clamped to 0.
            int count = length - position + source.Available();
            if (count <= 0) {
                return 0;
            }
            return count;
        }

        public override void Close() {
            source.Close();
        }

        private void Fill() {
            // Each call starts a fresh buffer. The states run 0 for the header, 1 for content
            // chunks and 4 for done, where the default case leaves length 0.
            position = length = 0;
            switch (state) {
            case 0:
                buffer = StringUtil2.CopyOf(header);
                length = buffer.Length;
                state = 1;
                return;
            case 1:
                // A chunk holds at most 65536 bytes, whose length needs 3 length bytes. The 6
                // spare bytes therefore always cover the tag and length written in front.
                buffer = new byte[65536];
                length = source.Read(buffer);
                if (length > 0) {
                    byte[] chunk = new byte[length + 6];
                    int headerLength = WriteOctetStringHeader(chunk, length);
                    ArrayUtil.Copy(buffer, 0, chunk, headerLength, length);
                    buffer = chunk;
                    length += headerLength;
                    return;
                }
                // An empty read ends the content and falls through to build the trailer in the
                // same call.
                state = 3;
                break;
            case 3:
                break;
            default:
                return;
            }
            byte[] hash = null;
            if (hashAlgorithm != 0) {
                // The hash is taken only after the source has returned its last byte. With
                // algorithm code 0, the signature is built with no hash.
                hash = source.GetHash();
            }
            BuildSignature(hash);
            // Only the trailer of this second encoding is emitted. The streamed header came from
            // the placeholder build, so the bytes before ContentOffset must come out the same in
            // both builds.
            buffer = StringUtil2.CopyOf(trailer);
            length = buffer.Length;
            state = 4;
            Log(logger, 1, "Signing complete", "INFO");
        }

        private void BuildSignature(byte[] hash) {
            // header is null only during the constructor's call. As a result, the first build logs
            // the hash algorithm and the second logs each signing certificate.
            bool isFinal = header != null;
            SignedCms signed = CreateSignedData(null, hash, signerFlag, includeCertificates, includeChain, hashAlgorithm, certificates, signerFlag2, signerFlag3, signerMode, contentType, isFinal, logger);
            header = StringUtil2.SubArray(signed.Encoded, 0, signed.ContentOffset);
            trailer = StringUtil2.SubArray(signed.Encoded, signed.ContentOffset, signed.Encoded.Length - signed.ContentOffset);
        }

        private static SignedCms CreateSignedData(byte[] content, byte[] hash, bool signerFlag, bool includeCertificates, bool includeChain, int hashAlgorithm, ObjectList3 certificates, bool signerFlag2, bool signerFlag3, int signerMode, string contentType, bool isFinal, ILogger2 logger) {
            HashSpec hashSpec = SignatureHelper.GetHashSpec(hashAlgorithm);
            SignedDocument document = new SignedDocument();
            document.Version.Value = 1;
            document.DigestAlgorithms.Add(hashSpec);
            document.EncapContentInfo.ContentType.Value = contentType;
            // Both calls in this class pass null, so a placeholder stands where the streamed
            // chunks later go between header and trailer.
            if (content == null) {
                document.EncapContentInfo.Content.Value = new NullContent();
            } else {
                document.EncapContentInfo.Content.Value = new Asn1OctetString(content);
            }
            document.EncapContentInfo.Content.SetEnabled(true);
            document.Certificates.SetEnabled(includeCertificates);
            if (!isFinal) {
                Log(logger, 1, "Using signature hash algorithm: " + hashSpec.Algorithm.Oid + " (" + HashOids.GetHashName(hashSpec.Algorithm.Oid) + ")", "SIGN");
            }
            CertificateSet certificateSet = new CertificateSet();
            // Adds one signer per certificate, all sharing the same hash and flags. When
            // includeCertificates is set, each certificate is added to one shared set, with
            // includeChain passed through.
            for (int index = 0; index < certificates.Count; index++) {
                CertificateHandle certificate = (CertificateHandle)certificates[index];
                if (isFinal) {
                    Log(logger, 1, "Signing with certificate \"" + CertificateHelper.FormatName(certificate.GetSubjectName()) + "\"", "SIGN");
                }
                SignerParams signerParams = SignatureHelper.GetSignerParams(certificate);
                if (includeCertificates) {
                    SignatureHelper.AddCertificates(certificateSet, certificate, signerParams, includeChain);
                }
                document.SignerInfos.Add(SignatureHelper.CreateSignerInfo(hash, hashSpec, signerFlag, signerParams, certificate, signerFlag2, signerFlag3, signerMode, ""));
            }
            if (includeCertificates) {
                document.Certificates = certificateSet;
            }
            SignatureEvents.ReportSigners(logger, "SIGN", document);
            SignatureEvents.ReportCertificates(logger, "SIGN", document);
            CertBundleBuilder contentInfo = new CertBundleBuilder();
            contentInfo.ContentType.Value = "1.2.840.113549.1.7.2";
            contentInfo.Content.Value = document;
            return contentInfo.ToEncodedNode();
        }

        private static int WriteOctetStringHeader(byte[] data, int contentLength) {
            int index = 0;
            data[index++] = 4;
            // Writes tag 4 and a DER length. A length below 128 takes one byte; otherwise the
            // first byte is 128 plus the count of length bytes, followed by those bytes
            // big-endian. For example, 300 gives 4, 130, 1, 44 and returns 4.
            if (contentLength < 128) {
                data[index++] = (byte)contentLength;
            } else {
                int byteCount = 0;
                for (int shift = 0; shift < 4; shift++) {
                    if (contentLength >> 8 * shift != 0) {
                        byteCount = shift + 1;
                    }
                }
                data[index++] = (byte)(byteCount | 128);
                for (int remaining = byteCount; remaining > 0; remaining--) {
                    data[index++] = (byte)((contentLength >> (8 * remaining - 8)) & 255);
                }
            }
            return index;
        }

        private static void Log(ILogger2 logger, int level, string message, string category) {
            // Logs only when a logger exists, is enabled and its level is at least the message
            // level.
            if (logger != null && logger.GetLogLevel() >= level && logger.IsEnabled()) {
                logger.Log(level, message, category);
            }
        }
    }
}
