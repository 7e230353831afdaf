// AppConfig.KeyKind, the kinds of a value that IRowValue.GetKeyIndex gives, under the short names of its callers.
// Each kind's S() is the engine's data type code of the value's .NET type: the sum and count aggregates read
// J, u and oz as byte, short and int (they widen them to int and long), the kind-widening rule maps 2 to 11
// and 10 and 11 to 12, and X is the kind of no typed value (the object code). v, O, B and h are the other
// numeric kinds that the MIN/MAX aggregate tracks with these; only their being numeric is read, so which
// of long, decimal, double and float each one names is not shown by the callers and they are given in
// that order.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class AppConfig {
        internal sealed class KeyKind {
            public static readonly KeyKind X = new KeyKind(ColumnInfo.DATA_TYPE_OBJECT);
            public static readonly KeyKind J = new KeyKind(ColumnInfo.DATA_TYPE_TINYINT);
            public static readonly KeyKind u = new KeyKind(ColumnInfo.DATA_TYPE_SMALLINT);
            public static readonly KeyKind oz = new KeyKind(ColumnInfo.DATA_TYPE_INTEGER);
            public static readonly KeyKind v = new KeyKind(ColumnInfo.DATA_TYPE_BIGINT);
            public static readonly KeyKind O = new KeyKind(ColumnInfo.DATA_TYPE_DECIMAL);
            public static readonly KeyKind B = new KeyKind(ColumnInfo.DATA_TYPE_DOUBLE);
            public static readonly KeyKind h = new KeyKind(ColumnInfo.DATA_TYPE_FLOAT);

            private readonly int code;

            private KeyKind(int code) {
                this.code = code;
            }

            public int S() {
                return code;
            }

            /// <summary>The kind of a value: the code of its .NET type, X for null.</summary>
            public static int Of(object value) {
                return value == null ? X.code : ChangeCaptureAccess.GetDataType(value.GetType());
            }
        }
    }
}
