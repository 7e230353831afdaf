// ChangeCaptureAccess's members under the short names the cache data accesses call them by, each at a place where 087's
// twins (MySqlDataAccess, RedshiftMetadata, OracleConnector over RealDbDataAccessBase) call the readable one: bD
// BuildTableName, vd TruncateTable, aof MaxIdentifierLength, aow RebuildOptions, m ExecuteNonQuery, vm ToBoolOrDefault, W
// ToInt32OrDefault,
// SchemaProvider the connection whose GetSchema collections they read (087: Connection.GetSchema at the same places),
// and Z NormalizeIdentifier, OracleDatabaseMetadata's NormalizeName (as there: a name trimmed and upper- or lower-cased as the cache database stores names).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal int aof { get { return maxIdentifierLength; } set { maxIdentifierLength = value; } }

        protected internal RebuildOptions aow { get { return rebuildOptions; } set { rebuildOptions = value; } }

        protected internal System.Data.Common.DbConnection SchemaProvider { get { return Connection; } }

        protected internal string bD(SqlTable table) { return BuildTableName(table); }

        protected internal static SqlTable vd(SqlTable table, int maxLength) { return TruncateTableName(table, maxLength); }

        protected internal void m(SQLQuery query, QueryParameterCollection parameters, int behaviorType) { ExecuteNonQuery(query, parameters, behaviorType); }

        public static int W(object value, int defaultValue) { return ToInt32(value, defaultValue); }

        public static bool vm(object value, bool defaultValue) { return ToBoolean(value, defaultValue); }

        protected internal string NormalizeName(string identifier) { return Z(identifier); }

        protected internal string Z(string identifier) {
            if (!string.IsNullOrEmpty(identifier)) {
                if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                    identifier = identifier.Trim().ToUpper();
                } else if (rebuildOptions.GetStoresLowercaseIdentifiers()) {
                    identifier = identifier.Trim().ToLower();
                }
            }
            return identifier;
        }
    }
}
