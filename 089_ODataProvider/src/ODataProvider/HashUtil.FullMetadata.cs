// HashUtil.eo and UsesExactFilter, whether the QueryFullMetadata option names a kind of metadata
// (Tables, Columns, ...), which the sys_* listings call; the readable twin is 088's
// ProviderHelpers.QueryFullMetadataContains, which the same listings call at the same places: names
// compared ignoring case (StringUtil.TL, as ODataConnection2 reads the option); no option, no kind.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static bool eo(ODataConnection2 connection, string kind) {
            string[] kinds = connection.GetStringOptions(DbOptions.QueryFullMetadata, null);
            if (kinds == null) return false;
            foreach (string name in kinds) {
                if (StringUtil.TL(name, kind)) return true;
            }
            return false;
        }

        public static bool UsesExactFilter(ODataConnection2 connection, string kind) { return eo(connection, kind); }
    }
}
