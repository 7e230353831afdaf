namespace ODataProvider {
    internal static class ComponentWrapperPrefixes {
        // H(index): an attribute's namespace prefix; RecordReader writes H(j) + ":" + GetHeaderName(j) where 088's
        // XmlRecordParser writes its tokenizer's prefix S(index) + ":" + name a(index).
        public static string H(this ComponentWrapper reader, int index) { return reader.GetHeaderPrefix(index); }
    }
}
