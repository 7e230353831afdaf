// What DigestAuthenticator.cs calls on TemplateWriter (088's HexCodec) besides ProfileManager's members, like 090's
// CipherTransform (DigestMd5Support.cs), DigestMd5Session's twin codec: strict, line breaks, the encoded data set,
// its decoding (1 Base64, 8 hexadecimal) and the decoded data.
using System.Text;

namespace ODataProvider {
    internal partial class TemplateWriter {
        // off unless set, as 090's twin starts and as this codec's encoding was before: a SASL response (XmppAgent's DIGEST-MD5
        // in base64) is one line
        private bool lineBreaks;

        // 088's HexCodec.SetStrict (QJ): off, a character outside the format is skipped when decoding
        public void Qk(bool value) { QJ(value); }

        // 088's HexCodec.SetWrapLines: Base64 broken into lines of 76
        public void QF(bool value) { lineBreaks = value; }

        // 088's HexCodec.SetEncodedData
        public void E(byte[] data) { encoded = data ?? Buffers.Empty2; }

        // 088's HexCodec.GetDecodedData
        public byte[] P() { return decoded; }

        private byte[] Decode(byte[] data) {
            string digits = format == 1 ? "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=" : format == 8 ? "0123456789abcdefABCDEF" : null;
            if (digits == null) {
                throw new ProtocolException("Unsupported format: " + format);
            }
            StringBuilder kept = new StringBuilder();
            foreach (char c in Encoding.ASCII.GetString(data)) {
                if (digits.IndexOf(c) >= 0) {
                    kept.Append(c);
                }
                else if (flag && !char.IsWhiteSpace(c)) {
                    throw new ProtocolException("Invalid character in encoded data: '" + c + "'.");
                }
            }
            return format == 1 ? System.Convert.FromBase64String(kept.ToString()) : System.Convert.FromHexString(kept.ToString());
        }
    }
}
