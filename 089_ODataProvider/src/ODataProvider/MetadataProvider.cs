// MetadataProvider.u(), the one-row result of the placeholder table #DUMMY (SqlQueryRewriter.GetKeyColumns reads its columns
// as the dummy table's), 087's DummyResultSet.Create at the same place: a text column "id" of the table #DUMMY holding "1",
// here an InMemoryResultSet.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class MetadataProvider {
        public static IResultSet u() {
            InMemoryResultSet result = new InMemoryResultSet(new ColumnInfo[] { MetaInfo.CreateFrom(0, "#DUMMY", "#DUMMY", "id", "id", new ColumnInfo("id", 16, 0)) });
            result.AddRow(new object[] { "1" });
            return result;
        }
    }
}
