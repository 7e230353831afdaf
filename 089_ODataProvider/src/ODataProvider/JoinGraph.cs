// The join planner's column equivalences (EvdeFen.Sql.OperationPushdownImpl.cs), like 087's CriteriaPropagator and
// ColumnEquivalences: JoinGraph gathers, over the tables of the FROM clause, the columns that "=" join terms make equal to a
// key column of each table's plan at the merge level (JoinStrength.One); N gives them as a JoinContext, null when none,
// whose C finds the column of another table equal to a given one and N(table) the table's columns among them. (087's trace of the sets is not written: 089's callers
// trace elsewhere.)
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class JoinGraph {
        private readonly JoinContext equivalences;

        public JoinGraph(ItemList2<SqlTable> tables, ExpressionMap plans, PlanContext metadata) {
            JoinContext found = null;
            foreach (SqlTable table in tables) {
                JoinPlan plan = plans.GetLimitedPlan(table, -1, JoinStrength.One, metadata);
                if (plan == null) {
                    continue;
                }
                foreach (ColumnRef key in plan.A()) {
                    if (found == null) {
                        found = new JoinContext();
                    }
                    found.AddEquivalence(key, key);
                    foreach (JoinTermList terms in plan.N(key)) {
                        foreach (WeightedJoinTerm term in terms) {
                            ColumnRef column = term.GetColumn();
                            if (!column.IsStandalone() && term.GetComparisonType() == ComparisonType.EQUAL && key.CompareTo(column) != 0) {
                                found.AddEquivalence(column, key);
                            }
                        }
                    }
                }
            }
            if (found != null) {
                found.RemoveSingletons();
            }
            equivalences = found != null && found.Count != 0 ? found : null;
        }

        public JoinContext N() {
            return equivalences;
        }
    }

    /// <summary>Sets of columns known equal.</summary>
    internal sealed class JoinContext : ItemList2<HashSet<ColumnRef>> {
        /// <summary>Puts column in target's set (joining column's own set to it); with no set holding target, column starts one.</summary>
        public void AddEquivalence(ColumnRef column, ColumnRef target) {
            HashSet<ColumnRef> targetSet = Find(target);
            if (targetSet == null) {
                HashSet<ColumnRef> set = new HashSet<ColumnRef>();
                set.Add(column);
                Add(set);
                return;
            }
            HashSet<ColumnRef> columnSet = Find(column);
            if (columnSet != null && columnSet != targetSet) {
                targetSet.UnionWith(columnSet);
                Remove(columnSet);
            } else {
                targetSet.Add(column);
            }
        }

        private HashSet<ColumnRef> Find(ColumnRef column) {
            foreach (HashSet<ColumnRef> set in this) {
                if (set.Contains(column)) {
                    return set;
                }
            }
            return null;
        }

        /// <summary>Another column of the set holding node (matched by column name and table alias) that is of the table; null for none.</summary>
        public IRowSource2 C(IRowSource2 node, SqlTable table) {
            foreach (HashSet<ColumnRef> set in this) {
                foreach (ColumnRef member in set) {
                    IRowSource2 candidate = member.GetItem();
                    if (NameComparer.K(candidate.GetTableName(), node.GetTableName()) && NameComparer.K(ColumnRef.AliasOf(candidate), ColumnRef.AliasOf(node))) {
                        foreach (ColumnRef other in set) {
                            if (other.GetItem() != candidate && NameComparer.K(other.GetAlias2(), table.GetAlias())) {
                                return other.GetItem();
                            }
                        }
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>The columns of the table among the sets (by its alias), null for none: the nested-join planner checks them
        /// against the table's key columns (ImplHintValuesIfNeed), as it checks the join keys ConsiderJoinKeys finds.</summary>
        public ItemList2<IRowSource2> N(SqlTable table) {
            ItemList2<IRowSource2> columns = null;
            foreach (HashSet<ColumnRef> set in this) {
                foreach (ColumnRef member in set) {
                    if (NameComparer.K(member.GetAlias2(), table.GetAlias())) {
                        if (columns == null) {
                            columns = new ItemList2<IRowSource2>();
                        }
                        columns.Add(member.GetItem());
                    }
                }
            }
            return columns;
        }

        public void RemoveSingletons() {
            RemoveAll(set => set.Count < 2);
        }
    }
}

namespace ODataProvider {
    /// <summary>The nested join the planner chose, its outer and inner table (SetNestedJoinTarget); SqlQueryRewriter.ValidateTables
    /// hands it to ValidationException, whose message names its tables.</summary>
    internal sealed class NestedPlan {
        private readonly SqlTable outer;
        private readonly SqlTable inner;

        public NestedPlan(SqlTable outer, SqlTable inner) {
            this.outer = outer;
            this.inner = inner;
        }

        /// <summary>The two tables, outer first, as ValidationException's message names them.</summary>
        public override string ToString() {
            return (outer == null ? "" : outer.GetFullName()) + ", " + (inner == null ? "" : inner.GetFullName());
        }
    }
}
