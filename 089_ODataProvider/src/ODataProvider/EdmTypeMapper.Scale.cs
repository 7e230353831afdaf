// EdmTypeMapper.j, the scale that _EF_GET_SCALE_ gives a column of a System.Data.DbType code (087's
// SqlMetadataHelpers.NormalizeNumericTypeCode at the same function: 6 for Decimal and Double, 0 for
// any other type), and jbn, the foreign keys of a table none of whose columns references another (no
// key: an empty list, not null).
using System.Data;

namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        public static readonly EvdeFen.Sql.ForeignKeyInfo[] jbn = new EvdeFen.Sql.ForeignKeyInfo[0];

        public static int j(int dbType) {
            return dbType == (int)DbType.Decimal || dbType == (int)DbType.Double ? (int)DbType.DateTime : 0;
        }
    }
}
