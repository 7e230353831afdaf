using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class SqlUtilities {
        /// <summary>The tables of a statement that the match accepts, as the engine's TableFinder collects them.</summary>
        public static SqlCollection<SqlTable> GetTables(SqlStatement statement, ITableMatch match) {
            return EvdeFen.Sql.SqlUtilities.GetTables(statement, match);
        }
    }
}
