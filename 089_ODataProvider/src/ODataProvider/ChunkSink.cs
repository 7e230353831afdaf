// ChunkSink, the CMS filter OftpSession and OftpSession2 run a received file through, like its twin 088's CmsStreamFilter
// (src/CmsStreamFilter.Oftp.cs): made with the log context, the lock and the stream the plain content goes
// to; the file's bytes come as blocks (ByteSinkStream's WriteChunk, the last with end set) or whole from a stream (u, whose
// header names the content's type), and are decrypted, decompressed and verified, the reverse of OFTP's sign, compress,
// encrypt (CmsEnvelope does the decryption and the verification, CompressedData the decompression).
using System.Formats.Asn1;
using System.IO;
using System.IO.Compression;

namespace ODataProvider {
    // 088's IProtocolContext: the log that SmimeLogger gives a CMS step
    internal interface ICmsContext {
        void Log(int level, string message);
        void LogHeader(string name, string value, string part, string text);
        void LogBinaryHeader(string name, string value, string part, byte[] data);
    }

    internal sealed class ChunkSink {
        private readonly ICmsContext context;
        private readonly ByteSink output;
        private readonly MemoryStream received = new MemoryStream();
        private readonly System.Collections.Generic.List<Envelope> signerCertificates = new System.Collections.Generic.List<Envelope>();
        private bool guiAvailable;
        private Envelope certificate;
        private Envelope secondaryCertificate;
        private bool decrypt;
        private bool decompress;
        private bool verify;
        private bool parseHeaders = true;

        public ChunkSink(ICmsContext context, object syncRoot, ByteSink output) : this(context, syncRoot, output, true) {
        }

        // 088's CmsStreamFilter(context, lock, output, flag): OftpSession2 passes true where OftpSession passes nothing
        public ChunkSink(ICmsContext context, object syncRoot, ByteSink output, bool flag) {
            this.context = context;
            this.output = output;
        }

        // 088's CmsStreamFilter.SetEngineContext: the session's GuiAvailable, kept; no step reads it
        public void Je(bool value) { guiAvailable = value; }

        // 088's CmsStreamFilter.SetDecrypt, SetDecompress, SetVerify: which layers to undo
        public void o(bool value) { decrypt = value; }

        public void C(bool value) { decompress = value; }

        public void SS(bool value) { verify = value; }

        // 088's CmsStreamFilter.SetCertificate and SetSecondaryCertificate, as CmsEnvelope's g and y
        public void g(Envelope value) { certificate = value; }

        public void W(Envelope value) { secondaryCertificate = value; }

        // 088's CmsStreamFilter.AddSignerCertificate: a certificate a signature may be checked with
        public void Sh(Envelope value) {
            if (value != null) {
                signerCertificates.Add(value);
            }
        }

        // 088's CmsStreamFilter.SetParseHeaders: whether the content starts with MIME headers (OFTP's files do not)
        public void i(bool value) { parseHeaders = value; }

        // 088's CmsStreamFilter.f: a block of the file; the last call (end) processes what came and writes the content out
        public void WriteChunk(byte[] data, int offset, int count, bool end) {
            received.Write(data, offset, count);
            if (end) {
                Process(received.ToArray(), false);
                received.SetLength(0);
            }
        }

        // 088's CmsStreamFilter.iV: closes the output
        public void Close() { output.Close(); }

        // 088's CmsStreamFilter.ProcessHeader: the whole input processed at once; a header naming compressed-data makes it
        // decompressed whatever the switches say
        public void u(string header, ByteSink input) {
            Process(input.ReadToEnd(), (header ?? "").IndexOf("compressed-data", System.StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void Process(byte[] data, bool compressed) {
            if (parseHeaders) {
                data = SkipHeaders(data);
            }
            if (decrypt) {
                CmsEnvelope message = new CmsEnvelope(context, null);
                message.St(data);
                message.g(certificate);
                message.y(secondaryCertificate);
                message.f();
                data = message.SL();
            }
            if (decompress || compressed) {
                data = CompressedData.Decode(data);
            }
            if (verify) {
                CmsEnvelope message = new CmsEnvelope(context, null);
                message.St(data);
                message.B().AddRange(signerCertificates);
                message.g();
                data = message.SL();
            }
            output.Write(data, 0, data.Length);
        }

        // 088's CmsStreamFilter.SkipHeaders: the content after a leading MIME header block (lines up to an empty one), when
        // it does not start as DER does
        internal static byte[] SkipHeaders(byte[] data) {
            if (data.Length == 0 || data[0] == 0x30) {
                return data;
            }
            int end = data.AsSpan().IndexOf(Buffers.hdo);
            return end < 0 ? data : data.AsSpan(end + Buffers.hdo.Length).ToArray();
        }
    }

    // CMS CompressedData (RFC 3274, zlib), which 088 reads with BouncyCastle's CmsCompressedData and writes with its
    // EncodedContentStream: a ContentInfo of id-ct-compressedData holding version 0, the zlib algorithm and the compressed
    // data content
    internal static class CompressedData {
        private const string ContentType = "1.2.840.113549.1.9.16.1.9";
        private const string Zlib = "1.2.840.113549.1.9.16.3.8";
        private const string Data = "1.2.840.113549.1.7.1";

        public static byte[] Encode(byte[] content) {
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true)) {
                zlib.Write(content, 0, content.Length);
            }
            AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
            using (writer.PushSequence()) {
                writer.WriteObjectIdentifier(ContentType);
                using (writer.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true))) {
                    using (writer.PushSequence()) {
                        writer.WriteInteger(0);
                        using (writer.PushSequence()) {
                            writer.WriteObjectIdentifier(Zlib);
                        }
                        using (writer.PushSequence()) {
                            writer.WriteObjectIdentifier(Data);
                            using (writer.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true))) {
                                writer.WriteOctetString(compressed.ToArray());
                            }
                        }
                    }
                }
            }
            return writer.Encode();
        }

        public static byte[] Decode(byte[] encoded) {
            try {
                AsnReader contentInfo = new AsnReader(encoded, AsnEncodingRules.BER).ReadSequence();
                if (contentInfo.ReadObjectIdentifier() != ContentType) {
                    throw new ProtocolException(301, "The data is not CMS compressed data.");
                }
                AsnReader compressedData = contentInfo.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadSequence();
                compressedData.ReadInteger();
                AsnReader algorithm = compressedData.ReadSequence();
                if (algorithm.ReadObjectIdentifier() != Zlib) {
                    throw new ProtocolException(301, "Unknown compression algorithm.");
                }
                AsnReader encapsulated = compressedData.ReadSequence();
                encapsulated.ReadObjectIdentifier();
                byte[] zlibData = encapsulated.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadOctetString();
                MemoryStream plain = new MemoryStream();
                using (ZLibStream zlib = new ZLibStream(new MemoryStream(zlibData), CompressionMode.Decompress)) {
                    zlib.CopyTo(plain);
                }
                return plain.ToArray();
            }
            catch (System.Exception ex) when (ex is AsnContentException || ex is InvalidDataException) {
                throw new ProtocolException(301, "Invalid CMS compressed data: " + ex.Message);
            }
        }
    }

    // 088's EncodedContentStream: the source stream read as CMS CompressedData (the compressed file OFTP sends); the name
    // and logger 088 takes are "" and null at both callers
    internal sealed class CompressingStream : ByteSink {
        private readonly ByteSink source;
        private MemoryStream encoded;

        public CompressingStream(ByteSink source, string name, object logger) { this.source = source; }

        private MemoryStream Encoded() {
            if (encoded == null) {
                encoded = new MemoryStream(CompressedData.Encode(source.ReadToEnd()));
            }
            return encoded;
        }

        public override int ReadByte() { return Encoded().ReadByte(); }

        public override int Read(byte[] buffer, int offset, int count) {
            int read = Encoded().Read(buffer, offset, count);
            return read == 0 && count > 0 ? -1 : read;
        }

        public override void Close() { source.Close(); }
    }
}
