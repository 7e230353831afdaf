// SqlUtilities.BuildTempTable, the staging table of a table that the batch INSERT and UPDATE fill and
// read back, and GetSourceTables, the tables a statement reads (the driver's SqlUtilities shadows the
// engine's in its files): the engine's.
namespace ODataProvider {
    internal static partial class SqlUtilities {
        public static EvdeFen.Sql.SqlTable BuildTempTable(EvdeFen.Sql.SqlTable table) { return EvdeFen.Sql.SqlUtilities.BuildTempTable(table); }

        public static EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> GetSourceTables(EvdeFen.Sql.SqlStatement statement) { return EvdeFen.Sql.SqlUtilities.GetSourceTables(statement); }
    }
}
