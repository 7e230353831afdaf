// PrecisionCalculator.Calculate, the type of a column that sys_tablecolumns reports
// (RdsConnection.BuildColumnInfos; 087's DataTypeDescriptor.GetResultType(type, size, precision, scale, key) at the same
// place), in its plainest form: a part not given takes the type's default (TypeNameResolver.A), a text column has no
// precision or scale and a text key column is held to MaxKeyColumnSize (default 255) as GetDisplaySize holds it.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class PrecisionCalculatorExtensions {
        public static ResultDataType Calculate(this PrecisionCalculator calculator, int dataType, int columnSize, string precision, string scale, bool isKey) {
            int[] defaults = TypeNameResolver.A(dataType, null, null);
            int size = columnSize == -1 ? defaults[0] : columnSize;
            if (dataType == ColumnInfo.DATA_TYPE_VARCHAR) {
                return new ResultDataType(dataType, isKey ? calculator.GetDisplaySize(dataType, size, true) : size, 0, 0);
            }
            int p = StringUtil.ToInt(precision, -1);
            int s = StringUtil.ToInt(scale, -1);
            return new ResultDataType(dataType, size, p == -1 ? TypeNameResolver.K(dataType, size) : p, s == -1 ? defaults[2] : s);
        }
    }
}
