// The short names XmlNavigator (reached by ODataClient.EvaluateBatchResponse and MetadataRequest's error text) calls,
// mapped to the members of ComponentWrapper and JsonParser at the same places: XmlNavigator's wrappers of
// ComponentWrapper come in ComponentWrapper's order (GetHeaderField is its GetHeaderPrefix, GetFieldText its
// GetFieldValue, GetFieldValue its GetFieldType, GetQualifiedName its GetPath, GetPath its GetCurrentName,
// GetChildCount its GetLogCount); JsonParser's W is asked before each S of the same path.
namespace ODataProvider {
    internal static class XmlNavigatorNames {
        public static string H(this ComponentWrapper reader, int index) { return reader.GetHeaderPrefix(index); }
        public static string g(this ComponentWrapper reader, int index) { return reader.GetFieldName(index); }
        public static string Q(this ComponentWrapper reader, int index) { return reader.GetFieldValue(index); }
        public static string S(this ComponentWrapper reader, int index) { return reader.GetFieldType(index); }
        public static string g(this ComponentWrapper reader) { return reader.GetText(); }
        public static string Q(this ComponentWrapper reader) { return reader.GetPath(); }
        public static string R(this ComponentWrapper reader) { return reader.GetCurrentName(); }
        public static int S(this ComponentWrapper reader) { return reader.GetLogCount(); }
    }

    internal partial class JsonParser {
        /// <summary>Whether the path exists (j), moving to it.</summary>
        public bool W(string path) { return j(path); }
    }
}
