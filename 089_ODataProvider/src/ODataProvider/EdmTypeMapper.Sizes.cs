// EdmTypeMapper.W(connection, type, size, precision, scale, key): the sizes {size, display size, scale} of a computed
// column (ModFormula's result type), 087's SqlMetadataHelpers.ComputeColumnSizes at the same call: the sizes of
// the type from the given size and scale texts (TypeNameResolver.A, 087's DataTypeSizing); a text key column is held
// to the connection's MaxKeyColumnSize (255 when unset). The connection's other size settings (default column size,
// decimal precision and scale, date/time sizes), which 087 reads from its settings object, are not applied here.
namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        public static int[] W(EvdeFen.Sql.IDataConnection connection, int dataType, string columnSize, string precision, string scale, bool isKey) {
            int[] sizes = TypeNameResolver.A(dataType, columnSize, scale);
            if (isKey && dataType == EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR) {
                int max = StringUtil.Tk(connection == null ? null : connection.GetConnectionProperty("MaxKeyColumnSize"), 255);
                sizes[0] = System.Math.Min(max, sizes[0]);
            }
            return sizes;
        }
    }
}
