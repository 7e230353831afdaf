// DataAccessBase.BuildUpsertStatement, the merge statement under the name its subclass SingleStoreProvider overrides (the
// same four arguments: target, source, columns, key positions, and the same MySQL form); MergeTable asks it, and by default
// it is DataAccessBase's own BuildMergeSql (MergeTable's call reads BuildUpsertStatement).
namespace ODataProvider {
    internal partial class DataAccessBase {
        protected internal virtual string BuildUpsertStatement(string targetTable, string sourceTable, ItemList2<string> columns, int[] keyIndexes) {
            return BuildMergeSql(targetTable, sourceTable, columns, keyIndexes);
        }
    }
}
