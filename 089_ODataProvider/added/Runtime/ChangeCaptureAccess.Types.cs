// The type helpers of ChangeCaptureAccess that SqlTableHelper.ToColumnDefinition (ReplicationOptions.cs) calls,
// as its readable twin in 087 has them (TableOperations2.ToColumnDefinition with TableOperations.
// PromoteUnsignedType): g(type, unsigned), the type that holds an unsigned value of the type (TINYINT in a
// SMALLINT, SMALLINT in an INTEGER, INTEGER in a BIGINT; the type itself when it is signed), and KL(type), the
// SQL type name of a column definition (the engine's SqlUtilities.GetSqlType). StringUtil.NV, an option value
// without the quotes around it, is the engine's StringUtil2.og, which 087's twin of ParseOptionsInto calls.
namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static int g(int dataType, bool isUnsigned) {
            if (!isUnsigned) {
                return dataType;
            }
            switch (dataType) {
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TINYINT: return EvdeFen.Sql.ColumnInfo.DATA_TYPE_SMALLINT;
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_SMALLINT: return EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER;
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER: return EvdeFen.Sql.ColumnInfo.DATA_TYPE_BIGINT;
                default: return dataType;
            }
        }

        public static string KL(int dataType) {
            return EvdeFen.Sql.SqlUtilities.GetSqlType(dataType);
        }
    }

    public static partial class StringUtil {
        public static string NV(string value) {
            return SqlFunctions.StringUtil2.og(value);
        }
    }
}
