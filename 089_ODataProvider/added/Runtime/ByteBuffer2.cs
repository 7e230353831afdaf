// The driver's text and byte builder (log lines, messages, key material):
// H replaces the content with a text (088's ByteBuffer2.M, at the same calls of the twins), N(text) and Z(char)
// append text (UTF-8), E and y(bytes, count) append bytes; N() reads
// what it holds as text, C/GetBytes as bytes, f/GetLength give its length in bytes, d/Clear empty it.
namespace ODataProvider {
    internal sealed partial class ByteBuffer2 {
        private readonly System.IO.MemoryStream data = new System.IO.MemoryStream();

        public void H(string text) { d(); N(text); }

        public void N(string text) {
            if (text == null) return;
            byte[] b = System.Text.Encoding.UTF8.GetBytes(text);
            data.Write(b, 0, b.Length);
        }

        public void Z(char c) { N(c.ToString()); }

        public void E(byte[] bytes) { data.Write(bytes, 0, bytes.Length); }

        public void y(byte[] bytes, int count) { data.Write(bytes, 0, count); }

        public string N() { return System.Text.Encoding.UTF8.GetString(data.GetBuffer(), 0, (int)data.Length); }

        public byte[] C() { return data.ToArray(); }
        public byte[] GetBytes() { return C(); }

        public int f() { return (int)data.Length; }
        public int GetLength() { return f(); }

        public void d() { data.SetLength(0); }
        public void Clear() { d(); }
    }
}
