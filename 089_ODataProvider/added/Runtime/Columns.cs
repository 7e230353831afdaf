// Column helpers of the OData driver, written from their callers: ChangeCaptureAccess.GetTypeName
// (the .NET type name of one of ColumnInfo's data types, the SystemDataType attribute of a
// column), ConstantColumnChecker (the rule that tells constant select columns; OVw: whether a
// constant stands for a parameter) and StringHelper.ia (null or empty).
namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static string GetTypeName(int dataType) {
            switch (dataType) {
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BINARY: return "System.Byte[]";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TINYINT: return "System.Byte";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BOOLEAN: return "System.Boolean";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DATE:
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP: return "System.DateTime";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DECIMAL:
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_NUMERIC: return "System.Decimal";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DOUBLE: return "System.Double";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_FLOAT: return "System.Single";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_SMALLINT: return "System.Int16";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER: return "System.Int32";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BIGINT: return "System.Int64";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIME: return "System.TimeSpan";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_UUID: return "System.Guid";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_OBJECT: return "System.Object";
                default: return "System.String";
            }
        }
    }

    internal sealed class ConstantColumnChecker : ColumnRule {
        /// <summary>Whether the column is a constant that stands for a parameter marker.</summary>
        public bool OVw(EvdeFen.Sql.SqlColumn column) {
            EvdeFen.Sql.SqlValueExpression value = column.GetExpr() as EvdeFen.Sql.SqlValueExpression;
            return column is EvdeFen.Sql.SqlConstantColumn && value != null && value.GetParameterName() != null;
        }
    }

    internal static partial class StringHelper {
        public static bool ia(string s) { return string.IsNullOrEmpty(s); }
    }
}
