// FilterNode, the BER (ASN.1) element that FilterParser builds an LDAP search filter into (RFC 4511, 4.5.1): a node
// gathers the encoded elements of its content; f adds an OCTET STRING (the attribute or the value), m bytes under a
// context tag (substrings' initial 128, any 129, final 130, present 135, extensible match 129..131), g a BOOLEAN under
// a tag (dnAttributes 132), HC a child node's content; Q(tag) makes the content one constructed element of the tag
// (and 160, or 161, not 162, equalityMatch 163, substrings 164, greaterOrEqual 165, lessOrEqual 166,
// approxMatch 168, extensibleMatch 169) and WF() one SEQUENCE (the substrings' list). Lengths in BER's definite form.
using System.IO;

namespace ODataProvider {
    internal sealed class FilterNode {
        private byte[] content = new byte[0];

        public void f(byte[] value) { m(value, 4); }

        public void m(byte[] value, int tag) { Append(Element(tag, value)); }

        public void g(bool value, int tag) { m(new byte[] { value ? (byte)0xFF : (byte)0 }, tag); }

        public void HC(FilterNode child) { Append(child.content); }

        public void Q(int tag) { content = Element(tag, content); }

        public void WF() { Q(0x30); }

        private void Append(byte[] bytes) {
            byte[] joined = new byte[content.Length + bytes.Length];
            content.CopyTo(joined, 0);
            bytes.CopyTo(joined, content.Length);
            content = joined;
        }

        private static byte[] Element(int tag, byte[] value) {
            MemoryStream element = new MemoryStream();
            element.WriteByte((byte)tag);
            int length = value.Length;
            if (length < 128) {
                element.WriteByte((byte)length);
            } else {
                int count = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
                element.WriteByte((byte)(0x80 | count));
                for (int i = count - 1; i >= 0; i--) element.WriteByte((byte)(length >> (8 * i)));
            }
            element.Write(value, 0, length);
            return element.ToArray();
        }
    }
}
