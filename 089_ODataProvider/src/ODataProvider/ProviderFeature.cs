// The operations a connection may be denied (the Permissions list that ODataConnection2 reads, a
// comma list of names, "-name" taking one away), one bit each, and HashUtil.eX, the bit of a name,
// whose readable twin is 088's ProviderHelpers.ParseTypeCode, which
// gives the names their bits in this order: ddl 1, insert 2, update 4, upsert 8, delete 16, execute 32,
// replicate 64, cache 128, sysconnectionprops 256, selectinto 512, loggingtofile 1024, createschema
// 2048, localviewddl 4096, diskio 8192, all every bit. The statements test the bit of what they do
// (w: CREATE/ALTER/DROP, R and Insert: INSERT, S and Update: UPDATE, c: UPSERT, m: DELETE,
// StoredProcedures: EXECUTE, F: REPLICATE, q: CACHE, T: sys_connection_props, p: a log file,
// g and CreateSchema: a schema file, X: a local view).
namespace ODataProvider {
    internal static class ProviderFeature {
        public const uint I = 0xffffffff;
        public const uint w = 1;
        public const uint R = 2;
        public const uint Insert = R;
        public const uint S = 4;
        public const uint Update = S;
        public const uint c = 8;
        public const uint m = 16;
        public const uint StoredProcedures = 32;
        public const uint F = 64;
        public const uint q = 128;
        public const uint T = 256;
        public const uint SelectInto = 512;
        public const uint p = 1024;
        public const uint g = 2048;
        public const uint CreateSchema = g;
        public const uint X = 4096;
        public const uint DiskIo = 8192;
    }

    internal static partial class HashUtil {
        private static readonly string[] OperationNames = {
            "ddl", "insert", "update", "upsert", "delete", "execute", "replicate", "cache",
            "sysconnectionprops", "selectinto", "loggingtofile", "createschema", "localviewddl", "diskio"
        };

        /// <summary>The bit of an operation name; all for "all", the default for an empty or unknown name.</summary>
        public static uint eX(string name, uint defaultValue) {
            if (string.IsNullOrEmpty(name)) return defaultValue;
            if (name.Equals("all")) return ProviderFeature.I;
            int index = System.Array.IndexOf(OperationNames, name);
            return index < 0 ? defaultValue : 1u << index;
        }
    }
}
