// Type names of the OData driver's schema definitions read as its type codes (the codes of
// EvdeFen.Sql.ColumnInfo): m(name) is the inverse of
// EdmTypeMapper2.GetSimpleTypeName, takes the usual SQL spellings too and reads Edm names through
// EdmTypeMapper2.GetTypeCode; anything else is text (16).
namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        /// <summary>The day that time-of-day values (kind 2) stand on: 1970-01-01, in ticks.</summary>
        public static readonly long TimeBaseTicks = System.DateTime.UnixEpoch.Ticks;

        public static int m(string typeName) {
            if (string.IsNullOrEmpty(typeName)) return 16;
            if (typeName.StartsWith("Edm.", System.StringComparison.Ordinal)) return EdmTypeMapper2.GetTypeCode(typeName, true);
            switch (typeName.Trim().ToLowerInvariant()) {
                case "double": case "float": case "real": return 8;
                case "decimal": case "numeric": case "money": return 7;
                case "boolean": case "bool": case "bit": return 3;
                case "time": return 17;
                case "date": return 5;
                case "datetime": case "timestamp": case "datetimeoffset": return 6;
                case "integer": case "int": case "smallint": case "tinyint": return 11;
                case "long": case "bigint": return 12;
                case "binary": case "varbinary": case "blob": return 1;
                case "uuid": case "guid": case "uniqueidentifier": return 9;
                default: return 16;
            }
        }
    }
}
