// HttpHeader, a header of an HTTP message (GisbSender reads a response's headers into them; HttpBodyBuffer keeps a
// request's): N its name, C its value. ContentStore, the header entries HttpBodyBuffer keeps beside a body: N
// empties it, W adds a name and its value, C gives the entries held (as HttpHeader items, in the order added).
namespace ODataProvider {
    internal sealed class HttpHeader {
        private readonly string name;
        private readonly string value;

        public HttpHeader(string name, string value) {
            this.name = name;
            this.value = value;
        }

        public string N() { return name; }

        public string C() { return value; }
    }

    internal sealed class ContentStore {
        private readonly ObjectList2 entries = new ObjectList2();

        public void N() { entries.Clear(); }

        public void W(string name, string value) { entries.Add(new HttpHeader(name, value)); }

        public ObjectList2 C() { return entries; }
    }
}
