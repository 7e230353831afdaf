// TokenSplitter.A: a MySQL change-capture position ("mysql_cdc,binlog.000002,1234") split at its commas, as 087's
// twin of MaxValueResultSet (MaxKeyResultSet) splits it with BinlogResultSet.SplitKey.
namespace ODataProvider {
    internal static class TokenSplitter {
        public static string[] A(string position) { return position.Split(','); }
    }
}
