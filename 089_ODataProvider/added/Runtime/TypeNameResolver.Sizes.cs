// TypeNameResolver.A, the sizes of a declared column (DefinitionColumnSource): {length, size, scale} of
// one of the engine's data types (ColumnInfo.DATA_TYPE_*) from the declared length and scale texts, blank
// for the type's default. 088 (ColumnSizing.a, its caller CursorColumnAccessor's twin) and 087 make the
// same call, and the REST driver's OdbcProviderServices (090) holds the same tables: the integer types
// count a sign place in their length, not in their size; a size out of the type's range takes its maximum.
// K and Resolve give the size alone, the precision of a reported column. The rest of TypeNameResolver is in src/ODataProvider/TypeNameResolver.cs.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class TypeNameResolver {
        public static int[] A(int dataType, string lengthText, string scaleText) {
            int length;
            int size;
            if (string.IsNullOrEmpty(lengthText)) {
                length = DefaultLength(dataType);
                size = Size(dataType, length);
            } else {
                length = int.Parse(lengthText, System.Globalization.CultureInfo.InvariantCulture);
                size = dataType == ColumnInfo.DATA_TYPE_SMALLINT || dataType == ColumnInfo.DATA_TYPE_INTEGER || dataType == ColumnInfo.DATA_TYPE_BIGINT ? length - 1 : length;
            }
            int scale = string.IsNullOrEmpty(scaleText) ? DefaultScale(dataType) : int.Parse(scaleText, System.Globalization.CultureInfo.InvariantCulture);
            return new int[] { length, size, System.Math.Min(size, scale) };
        }

        /// <summary>
        /// The precision of a column of the type and size that a database reports (Vertica's and Redshift's
        /// K, SQL Server's Resolve; 087's DataTypeSizing.GetPrecision(type, size) at the same places).
        /// </summary>
        public static int K(int dataType, int size) { return Size(dataType, size); }

        public static int Resolve(int dataType, int size) { return Size(dataType, size); }

        private static int Size(int dataType, int length) {
            int size = length;
            switch (dataType) {
                case ColumnInfo.DATA_TYPE_BOOLEAN: return size > 0 && size <= 5 ? size : 1;
                case ColumnInfo.DATA_TYPE_TINYINT: return size > 0 && size <= 3 ? size : 3;
                case ColumnInfo.DATA_TYPE_SMALLINT: size--; return size > 0 && size <= 5 ? size : 5;
                case ColumnInfo.DATA_TYPE_TIME: return size > 0 && size <= 16 ? size : 16;
                case ColumnInfo.DATA_TYPE_DATE: return size > 0 && size <= 10 ? size : 10;
                case ColumnInfo.DATA_TYPE_TIMESTAMP: return size > 0 && size <= 33 ? size : 33;
                case ColumnInfo.DATA_TYPE_INTEGER: size--; return size > 0 && size <= 10 ? size : 10;
                case ColumnInfo.DATA_TYPE_BIGINT: size--; return size > 0 && size <= 19 ? size : 19;
                case ColumnInfo.DATA_TYPE_DECIMAL: return size > 0 && size <= 30 ? size : length;
                case ColumnInfo.DATA_TYPE_FLOAT: return size > 0 && size <= 7 ? size : 7;
                case ColumnInfo.DATA_TYPE_DOUBLE: return size > 0 && size <= 15 ? size : 15;
                case ColumnInfo.DATA_TYPE_VARCHAR: return size > 0 ? size : 255;
                default: return size >= 0 ? size : 255;
            }
        }

        private static int DefaultLength(int dataType) {
            switch (dataType) {
                case ColumnInfo.DATA_TYPE_BOOLEAN: return 1;
                case ColumnInfo.DATA_TYPE_TINYINT: return 4;
                case ColumnInfo.DATA_TYPE_SMALLINT: return 6;
                case ColumnInfo.DATA_TYPE_TIME: return 8;
                case ColumnInfo.DATA_TYPE_DATE: return 10;
                case ColumnInfo.DATA_TYPE_TIMESTAMP: return 25;
                case ColumnInfo.DATA_TYPE_INTEGER: return 11;
                case ColumnInfo.DATA_TYPE_BIGINT: return 20;
                case ColumnInfo.DATA_TYPE_DECIMAL: return 30;
                case ColumnInfo.DATA_TYPE_FLOAT: return 13;
                case ColumnInfo.DATA_TYPE_DOUBLE: return 22;
                default: return 2000;
            }
        }

        private static int DefaultScale(int dataType) {
            switch (dataType) {
                case ColumnInfo.DATA_TYPE_DECIMAL: return 6;
                case ColumnInfo.DATA_TYPE_TIMESTAMP:
                case ColumnInfo.DATA_TYPE_TIME: return 3;
                default: return 0;
            }
        }
    }
}
