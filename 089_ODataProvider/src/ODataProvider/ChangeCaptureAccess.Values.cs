// A schema table's cell as a number or a flag, its default when the cell is null or DBNull (SqlServerDataAccess reads
// the reader's column metadata so), like 088's RealDbDataAccess.ToInt32OrDefault/ToBooleanOrDefault, which 088's
// OracleProvider calls at the same place.
using System;

namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static int ToInt32(object value, int defaultValue) {
            return value == null || value == DBNull.Value ? defaultValue : Convert.ToInt32(value);
        }

        public static bool ToBoolean(object value, bool defaultValue) {
            return value == null || value == DBNull.Value ? defaultValue : Convert.ToBoolean(value);
        }
    }
}
