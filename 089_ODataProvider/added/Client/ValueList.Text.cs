// ValueList.ze, OAuthHttpRequestBase's response buffer read out: each body chunk is appended (i) and handed on to its
// feed reader as text (feedReader.N(text)), so ze gives the characters the bytes held make, once, and empties the
// buffer; a UTF-8 sequence cut at a chunk's end waits in the decoder for the next chunk.
using System.Text;

namespace ODataProvider {
    internal sealed partial class ValueList {
        private readonly Decoder textDecoder = Encoding.UTF8.GetDecoder();

        public string ze() {
            byte[] held = zq();
            zJ();
            char[] chars = new char[textDecoder.GetCharCount(held, 0, held.Length, false)];
            int count = textDecoder.GetChars(held, 0, held.Length, chars, 0, false);
            return new string(chars, 0, count);
        }
    }
}
