// EdmTypeMapper.S: the columns of the placeholder table DUAL (SchemaTableSource's SELECT without a real table), as
// 087's twin makes them (SqlMetadataHelpers.CreateDummyColumns): one nullable text column DUMMY of 255 characters.
namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        public static EvdeFen.Sql.ColumnInfo[] S(string catalog, string schema, string table) {
            return new EvdeFen.Sql.ColumnInfo[] {
                new EvdeFen.Sql.ColumnInfo(0, catalog, schema, table, table, "DUMMY", "DUMMY", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, 255, 0, 0, false, false, false, true, false, false, false, null, null, null)
            };
        }
    }
}
