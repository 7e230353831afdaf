// ServiceDocumentHandler keeps the service document's "@odata.context" in the connection's lasting map
// (HashUtil.WB), where ODataClient reads it back by eW: j puts a value under a key there.
namespace ODataProvider {
    internal static partial class HashUtil {
        public static void j(KeyValueMap<string, object> map, string key, object value) { map.N(key, value); }
    }
}
