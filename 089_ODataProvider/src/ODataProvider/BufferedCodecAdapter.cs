/*
 * Thin subclass of HttpSession whose parameterless constructor passes null options to the base.
 */
namespace ODataProvider {
    internal class BufferedCodecAdapter : HttpSession {
        public BufferedCodecAdapter() : this(null) {
        }
        public BufferedCodecAdapter(CodecOptions options) : base(options) {
        }
    }
}
