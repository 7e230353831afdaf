using System.IO;

namespace ODataProvider {
    /// <summary>
    /// The JSON reader's stream side and file input, which only files out of the build call (JsonStream, JsonRowReader,
    /// CloudStorageStore.cs's UserDefinedViewReader, ResponseReader): the text in pieces of characters (X), the stack of the open
    /// elements while the events are told (m its size, l(i) the name at i, "{" or "[" with FireEventsOnBrackets, v(i) the
    /// position from 0 of the child of entry i being read, JsonStream's "first item" being 0), a file's text (K, then H),
    /// forgetting (Dispose) and the current node's XPath (P: "/json/a/[2]").
    /// </summary>
    internal partial class JsonParser {
        public void X(char[] buffer, int offset, int count) { d(new string(buffer, offset, count)); }
        public int m() { return tree.Depth; }
        public string l(int level) { return tree.NameAt(level); }
        public int v(int level) { return tree.CountAt(level) - 1; }
        public void K(string file) { d(File.ReadAllText(file)); }
        public void Dispose() { E(); }
        public string P() { return tree.Current == null ? "/json" : tree.Current.Path; }
    }
}
