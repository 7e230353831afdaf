using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>The join-chain checks of NestedJoinNormalizer (their twin is 087's QueryAnalyzer).</summary>
    internal static partial class CollectionUtils {
        /// <summary>Whether the join chain of a table reaches a nested join (the right-hand chain only).</summary>
        public static bool E(SqlTable table) {
            if (table.IsNestedJoinTable()) {
                return true;
            }
            return table.HasJoin() && E(table.GetJoin().GetTable());
        }

        /// <summary>Whether a join chain can be made linear: each condition compares a column of the two tables
        /// it joins (or there is none) and the joins along the chain are of one type.</summary>
        public static bool u(SqlTable table) {
            if (table.IsNestedJoinTable() && !u(table.GetNestedJoin())) {
                return false;
            }
            if (!table.HasJoin()) {
                return true;
            }
            SqlJoin join = table.GetJoin();
            SqlTable left = table.IsNestedJoinTable() ? LastOfChain(table.GetNestedJoin()) : table;
            SqlTable right = join.GetTable();
            while (right.IsNestedJoinTable()) {
                right = right.GetNestedJoin();
            }
            bool condition = join.GetCondition() == null || JoinsBoth(join.GetCondition(), left, right);
            bool sameType = !right.HasJoin() || join.GetJoinType() == right.GetJoin().GetJoinType();
            return condition && sameType && u(right);
        }

        private static SqlTable LastOfChain(SqlTable table) {
            return table.HasJoin() ? LastOfChain(table.GetJoin().GetTable()) : table;
        }

        private static bool JoinsBoth(SqlConditionNode node, SqlTable t1, SqlTable t2) {
            if (!(node is SqlCriteria criteria) || !(criteria.GetLeft() is SqlGeneralColumn l) || !(criteria.GetRight() is SqlGeneralColumn r)) {
                return false;
            }
            return (StringUtil2.f(t1.GetValidName(), l.GetTableName()) && StringUtil2.f(t2.GetValidName(), r.GetTableName()))
                || (StringUtil2.f(t1.GetValidName(), r.GetTableName()) && StringUtil2.f(t2.GetValidName(), l.GetTableName()))
                || (StringUtil2.f(t1.GetAlias(), l.GetTable()?.GetAlias()) && StringUtil2.f(t2.GetAlias(), r.GetTable()?.GetAlias()))
                || (StringUtil2.f(t1.GetAlias(), r.GetTable()?.GetAlias()) && StringUtil2.f(t2.GetAlias(), l.GetTable()?.GetAlias()));
        }
    }

    internal static partial class ExpressionChecker {
        /// <summary>Adds to joins, in order, every join reached from a joined table: those inside its nested join,
        /// then its own chain.</summary>
        public static void LW(SqlCollection<SqlJoin> joins, SqlTable table) {
            if (table == null) {
                return;
            }
            if (table.IsNestedJoinTable()) {
                LW(joins, table.GetNestedJoin());
            }
            if (table.HasJoin()) {
                joins.Add(table.GetJoin());
                LW(joins, table.GetJoin().GetTable());
            }
        }
    }
}

namespace ODataProvider {
    internal static partial class CollectionUtils {
        /// <summary>Whether a column of the select list folds rows (DistinctRewriter's name for j).</summary>
        public static bool A(SqlCollection<SqlColumn> columns) { return j(columns); }
    }
}
