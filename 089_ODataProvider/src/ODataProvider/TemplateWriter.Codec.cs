// TemplateWriter's instance side, like its twin 088's HexCodec (HexCodec.Instance.cs): a component that encodes
// data in one format, made with its listener and its owner. ProfileManager.EncodeDirectoryName calls it as 088's
// ProfileManager.EncodePartnerDirectory calls HexCodec: l the data (g), u the format (Lf: 1 Base64, 3 URL, 8 hex),
// Qx the action (LD: 2 encodes), A the encoded data (D). Format 6 is the MD5 hash, 8 is written in lower case (as
// DigestAuthenticator's response and nonce count are, RFC 2831).
namespace ODataProvider {
    internal partial class TemplateWriter {
        private int format = 1;
        private byte[] decoded = Buffers.Empty2;
        private byte[] encoded = Buffers.Empty2;

        // 088's HexCodec(listener, owner)
        public TemplateWriter(object listener, object owner) {
        }

        // 088's HexCodec.g (SetDecodedData)
        public void l(byte[] data) { decoded = data ?? Buffers.Empty2; }

        // 088's HexCodec.Lf (SetFormat)
        public void u(int value) { format = value; }

        // 088's HexCodec.D (GetEncodedData)
        public byte[] A() { return encoded; }

        // 088's HexCodec.LD: 1 decodes the encoded data (TemplateWriter.Decode.cs), 2 encodes the data in the format
        public void Qx(int action) {
            if (action == 1) {
                decoded = Decode(encoded);
                return;
            }
            if (action != 2) {
                throw new ProtocolException("Unknown action: " + action);
            }
            if (format == 6) {
                encoded = System.Security.Cryptography.MD5.HashData(decoded);
                return;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            switch (format) {
                case 1: sb.Append(System.Convert.ToBase64String(decoded, lineBreaks ? System.Base64FormattingOptions.InsertLineBreaks : System.Base64FormattingOptions.None)); break;
                case 3:
                    foreach (byte b in decoded) {
                        bool plain = (b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.' || b == '*';
                        sb.Append(plain ? ((char)b).ToString() : "%" + b.ToString("X2"));
                    }
                    break;
                case 8: sb.Append(System.Convert.ToHexString(decoded).ToLowerInvariant()); break;
                default: throw new ProtocolException("Unsupported format: " + format);
            }
            encoded = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
        }
    }
}
