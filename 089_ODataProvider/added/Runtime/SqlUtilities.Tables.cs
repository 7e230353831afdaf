using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class SqlUtilities {
        /// <summary>
        /// The tables of a statement's FROM clause, in order (the first table, then each joined one),
        /// as the match copies those it accepts; a nested join that the match unwinds gives its own
        /// tables instead. The kinds: a pivot, a table-valued function, a nested query, a nested join,
        /// the first simple table and the joined simple tables.
        /// </summary>
        public static SqlCollection<SqlTable> GetTables(SqlStatement statement, ITableMatch match) {
            SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
            AddTables(statement == null ? null : statement.GetTable(), match, tables);
            return tables;
        }

        private static void AddTables(SqlTable first, ITableMatch match, SqlCollection<SqlTable> tables) {
            for (SqlTable t = first; t != null; t = t.GetJoin() == null ? null : t.GetJoin().GetTable()) {
                TablePartType type = t.GetPivot() != null ? TablePartType.Pivot
                    : t.IsFunctionValueTable() ? TablePartType.TVF
                    : t.IsNestedQueryTable() ? TablePartType.NestedQuery
                    : t.IsNestedJoinTable() ? TablePartType.NestedJoin
                    : t == first ? TablePartType.SimpleTable : TablePartType.JoinPart;
                if (type == TablePartType.NestedJoin && match.Unwind(t, type)) {
                    AddTables(t.GetNestedJoin(), match, tables);
                } else if (match.Accept(t, type)) {
                    tables.Add(match.Create(t, type));
                }
            }
        }
    }
}
