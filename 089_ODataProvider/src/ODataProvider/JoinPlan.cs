// The join planner's terms (EvdeFen.Sql.OperationPushdownImpl.cs, its ExpressionMap, CriteriaNode, SqlWhereOptimization1),
// like their readable twins in 087: JoinPlan (087's JoinPlan: per key column of a table, the criteria other tables or
// constants put on it), JoinSet (087's OrGroup: the OR of AND lists on one column), JoinTermList (AndGroup), WeightedJoinTerm
// (CriteriaTerm: a column or constant, its comparison and strength, and the rules that merge two range terms on one column),
// ColumnRef (ColumnReference: a plan's column, hashed by table alias and column name), GroupingClause (ColumnKeyComparer:
// constants by value, columns by name then alias) and JoinStrength (ColumnKind). The twins' names for the query context are
// IQueryContext's here: GetGroupBy the column comparer (087's GetExecutor), GetHaving the term comparer (GetFilterBuilder),
// GetJoin the column metadata (GetConfig, PlanContext). 089's short names lead to them: JoinPlan N(other, ..) IntersectWith,
// C(other, ..) UnionWith, N(strength) Prune, N(table, index) ShiftAliases; JoinSet T Conjoin, C(other) HasSameColumn,
// C() ToWhereText, d() IsEmpty.
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>How firmly a term ties a column, weakest first (087's ColumnKind; a term passes a level it is at least at):
    /// None, a subquery or outer-join term (087's Loose); One, the level at which the range terms of a column are merged
    /// (087's ONE: SqlWhereOptimization1 ANDs two filters at (JoinStrength)1, where 087's FilterCondition conjoins, and its
    /// empty result, which only the merge gives, settles the filter as false); Weak, a non-equality or OR term (Partial);
    /// Strong, an equality (Full); Required, a comparison with a constant (CriteriaNode.CreateJoinCriterion, 087's VALUE).</summary>
    internal enum JoinStrength {
        None,
        One,
        Weak,
        Strong,
        Required
    }

    /// <summary>The order of the plans' columns: two constants by value, else by column name, then by table alias, case ignored.</summary>
    internal sealed class GroupingClause : IComparer<ColumnRef> {
        private readonly IQueryContext context;

        public GroupingClause(IQueryContext context) {
            this.context = context;
        }

        public int Compare(ColumnRef x, ColumnRef y) {
            if (x == y) {
                return 0;
            }
            IRowSource2 left = x.GetItem();
            IRowSource2 right = y.GetItem();
            if (left.IsLeaf() && right.IsLeaf()) {
                return left.CompareTo(right, context);
            }
            int result = string.Compare(left.GetTableName(), right.GetTableName(), true);
            if (result != 0) {
                return result;
            }
            return string.Compare(ColumnRef.AliasOf(left), ColumnRef.AliasOf(right), true);
        }
    }

    /// <summary>A column (or constant) of a plan; its data type is loaded once from the metadata, int.MinValue until then.</summary>
    internal sealed class ColumnRef {
        private IRowSource2 item;
        private readonly GroupingClause comparer;
        private bool shifted;
        private int hashCode = -1;
        private int dataType = int.MinValue;

        public ColumnRef(IRowSource2 item, GroupingClause comparer) {
            this.item = item;
            this.comparer = comparer;
        }

        internal static string AliasOf(IRowSource2 node) {
            return node.GetTable() == null ? null : node.GetTable().GetAlias();
        }

        public IRowSource2 GetItem() {
            return item;
        }

        public bool TryLoadDataType(PlanContext metadata) {
            if (dataType != int.MinValue) {
                return true;
            }
            ColumnInfo info = metadata.ResolveColumn(item);
            if (info == null) {
                return false;
            }
            dataType = info.GetDataType();
            return true;
        }

        public int GetDataType() {
            return dataType;
        }

        /// <summary>Sets the type once (int.MinValue changes nothing) and converts a value of another type to it.</summary>
        public void ApplyDataType(int type, IQueryContext context) {
            if (dataType != int.MinValue || type == int.MinValue) {
                return;
            }
            dataType = type;
            if (type == item.GetSortIndex()) {
                return;
            }
            item.SetValue(context.GetValueConverter(true).GetValueAsObject(item.GetValue(), type, 0, null));
        }

        /// <summary>Moves the column's source position back by offset, once, on a copy, so the shared node keeps its own.</summary>
        public void ShiftOffset(int offset) {
            if (shifted) {
                return;
            }
            shifted = true;
            IRowSource2 copy = item.GetOption(item.GetSize(), item.GetMode());
            copy.SetCount(copy.GetCount() - offset);
            item = copy;
        }

        public string GetAlias2() {
            return AliasOf(item);
        }

        public bool IsStandalone() {
            return item.IsLeaf();
        }

        public int CompareTo(ColumnRef other) {
            return comparer.Compare(this, other);
        }

        /// <summary>Table alias and column name, lower-cased; a constant keeps -1.</summary>
        public override int GetHashCode() {
            if (hashCode == -1 && !IsStandalone()) {
                hashCode = (GetAlias2() + item.GetTableName()).ToLower().GetHashCode();
            }
            return hashCode;
        }

        public override bool Equals(object other) {
            return this == other || other != null && GetHashCode() == other.GetHashCode();
        }
    }

    /// <summary>One comparison on a plan's column: the other side (a column or a constant), the operator and the strength.</summary>
    internal sealed class WeightedJoinTerm {
        private readonly ColumnRef column;
        private readonly ComparisonType comparisonType;
        private readonly JoinStrength strength;

        public WeightedJoinTerm(ColumnRef column, ComparisonType comparison, JoinStrength strength) {
            this.column = column;
            this.comparisonType = comparison;
            this.strength = strength;
        }

        public ComparisonType GetComparisonType() {
            return comparisonType;
        }

        public bool IsAtLeast(JoinStrength other) {
            return strength.CompareTo(other) >= 0;
        }

        public ColumnRef GetColumn() {
            return column;
        }

        /// <summary>The constant as SQL (its own expression, else a literal of its value, NULL for none); null for a column.</summary>
        public SqlExpression ToSqlExpression() {
            IRowSource2 node = column.GetItem();
            if (!node.IsLeaf()) {
                return null;
            }
            SqlExpression expression = node.GetCondition();
            if (expression != null) {
                return expression;
            }
            return node.IsNull() ? new SqlValueExpression(SqlValue.GetNullValueInstance()) : new SqlValueExpression(new SqlValue(node.GetSortIndex(), node.GetValue(), null));
        }

        /// <summary>The operator's row and column in the merge table: &lt;, &lt;=, =, &gt;=, &gt;, any other.</summary>
        public int GetRank() {
            switch (comparisonType) {
                case ComparisonType.SMALLER: return 0;
                case ComparisonType.SMALLER_EQUAL: return 1;
                case ComparisonType.EQUAL: return 2;
                case ComparisonType.BIGGER_EQUAL: return 3;
                case ComparisonType.BIGGER: return 4;
                default: return 5;
            }
        }

        /// <summary>The terms that replace this one and other, both on constants of one column: none when they cannot both
        /// hold, one when it covers both, both when both are needed; both as they are when the type is not known.</summary>
        public WeightedJoinTerm[] MergeWith(WeightedJoinTerm other, int type, IQueryContext context) {
            if (type == int.MinValue) {
                return new WeightedJoinTerm[] { this, other };
            }
            this.column.ApplyDataType(type, context);
            other.column.ApplyDataType(type, context);
            return Rules[this.GetRank()][other.GetRank()](this, other);
        }

        private static int Cmp(WeightedJoinTerm a, WeightedJoinTerm b) { return a.column.CompareTo(b.column); }
        private static WeightedJoinTerm[] None() { return new WeightedJoinTerm[0]; }
        private static WeightedJoinTerm[] One(WeightedJoinTerm a) { return new WeightedJoinTerm[] { a }; }
        private static WeightedJoinTerm[] Both(WeightedJoinTerm a, WeightedJoinTerm b) { return new WeightedJoinTerm[] { a, b }; }

        // The rules of 087's merge table, each as (first, second); a swapped cell is the rule with the operands reversed.
        private static WeightedJoinTerm[] PassThrough(WeightedJoinTerm a, WeightedJoinTerm b) { return Both(a, b); }
        private static WeightedJoinTerm[] KeepIfEqual(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) != 0 ? None() : One(a); }
        private static WeightedJoinTerm[] KeepLarger(WeightedJoinTerm a, WeightedJoinTerm b) { return One(Cmp(a, b) >= 0 ? a : b); }
        private static WeightedJoinTerm[] KeepSmaller(WeightedJoinTerm a, WeightedJoinTerm b) { return One(Cmp(a, b) <= 0 ? a : b); }
        private static WeightedJoinTerm[] PickLarger(WeightedJoinTerm a, WeightedJoinTerm b) { return One(Cmp(a, b) <= 0 ? b : a); }
        private static WeightedJoinTerm[] PickSmaller(WeightedJoinTerm a, WeightedJoinTerm b) { return One(Cmp(a, b) < 0 ? a : b); }
        private static WeightedJoinTerm[] DropIfSmaller(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) < 0 ? None() : One(a); }
        private static WeightedJoinTerm[] DropIfLarger(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) > 0 ? None() : One(a); }
        private static WeightedJoinTerm[] DropIfNotLarger(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) <= 0 ? None() : One(a); }
        private static WeightedJoinTerm[] DropIfNotSmaller(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) >= 0 ? None() : One(a); }
        private static WeightedJoinTerm[] KeepBothIfSmaller(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) >= 0 ? None() : Both(a, b); }
        private static WeightedJoinTerm[] KeepBothIfNotLarger(WeightedJoinTerm a, WeightedJoinTerm b) { return Cmp(a, b) <= 0 ? None() : Both(a, b); }

        /// <summary>&gt;= against &lt;= on one value gives one "=" term at level One; a lower bound above the upper one gives none.</summary>
        private static WeightedJoinTerm[] ReduceToEqual(WeightedJoinTerm a, WeightedJoinTerm b) {
            int order = Cmp(a, b);
            if (order == 0) {
                return One(new WeightedJoinTerm(a.column, ComparisonType.EQUAL, JoinStrength.One));
            }
            return order >= 0 ? None() : Both(a, b);
        }

        private static Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]> Swapped(Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]> rule) {
            return (a, b) => rule(b, a);
        }

        private static readonly Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[][] Rules = {
            new Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[] { KeepSmaller, Swapped(PickSmaller), Swapped(DropIfNotSmaller), Swapped(KeepBothIfSmaller), Swapped(KeepBothIfSmaller), PassThrough },
            new Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[] { PickSmaller, KeepSmaller, Swapped(DropIfLarger), Swapped(ReduceToEqual), KeepBothIfNotLarger, PassThrough },
            new Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[] { DropIfNotSmaller, DropIfLarger, KeepIfEqual, DropIfSmaller, DropIfNotLarger, PassThrough },
            new Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[] { KeepBothIfSmaller, ReduceToEqual, Swapped(DropIfSmaller), KeepLarger, PickLarger, PassThrough },
            new Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[] { KeepBothIfSmaller, Swapped(KeepBothIfNotLarger), Swapped(DropIfNotLarger), Swapped(PickLarger), KeepLarger, PassThrough },
            new Func<WeightedJoinTerm, WeightedJoinTerm, WeightedJoinTerm[]>[] { PassThrough, PassThrough, PassThrough, PassThrough, PassThrough, PassThrough }
        };
    }

    /// <summary>Terms that all hold (AND).</summary>
    internal sealed class JoinTermList : ItemList2<WeightedJoinTerm> {
        /// <summary>The terms at least at the level, null when none is.</summary>
        public JoinTermList FilterByValue(JoinStrength strength) {
            JoinTermList result = null;
            foreach (WeightedJoinTerm term in this) {
                if (term.IsAtLeast(strength)) {
                    if (result == null) {
                        result = new JoinTermList();
                    }
                    result.Add(term);
                }
            }
            return result;
        }

        /// <summary>Terms the comparer rates equal (same node and operator) made one, the rest in its order.</summary>
        private void RemoveDuplicates(IComparer<WeightedJoinTerm> comparer) {
            if (Count < 2) {
                return;
            }
            SortedDictionary<WeightedJoinTerm, WeightedJoinTerm> sorted = new SortedDictionary<WeightedJoinTerm, WeightedJoinTerm>(comparer);
            foreach (WeightedJoinTerm term in this) {
                sorted[term] = term;
            }
            Clear();
            foreach (WeightedJoinTerm unique in sorted.Values) {
                Add(unique);
            }
        }

        /// <summary>The terms on constants merged pair by pair in order (087's Simplify): the other terms plus the merged ones;
        /// empty when they cannot all hold; this list itself when there is nothing to merge; null when a merge fails.</summary>
        public JoinTermList Simplify(ColumnRef column, PlanContext metadata, IQueryContext context) {
            JoinTermList others = null;
            JoinTermList standalone = null;
            if (metadata != null) {
                column.TryLoadDataType(metadata);
            }
            foreach (WeightedJoinTerm term in this) {
                if (term.GetColumn().IsStandalone()) {
                    if (standalone == null) {
                        standalone = new JoinTermList();
                    }
                    standalone.Add(term);
                } else {
                    if (others == null) {
                        others = new JoinTermList();
                    }
                    others.Add(term);
                }
            }
            if (standalone == null || standalone.Count < 2) {
                return this;
            }
            if (others == null) {
                others = new JoinTermList();
            }
            standalone.RemoveDuplicates(context.GetHaving());
            if (standalone.Count < 2) {
                others.AddRange(standalone);
                return others;
            }
            HashSet<WeightedJoinTerm> merged = new HashSet<WeightedJoinTerm>();
            WeightedJoinTerm current = standalone[0];
            for (int index = 1; index < standalone.Count; index++) {
                WeightedJoinTerm next = standalone[index];
                WeightedJoinTerm[] results = next.MergeWith(current, column.GetDataType(), context);
                if (results == null) {
                    return null;
                }
                if (results.Length == 0) {
                    others.Clear();
                    return others;
                }
                foreach (WeightedJoinTerm result in results) {
                    current = result;
                    merged.Add(result);
                }
                if (results.Length > 1) {
                    current = next;
                }
            }
            foreach (WeightedJoinTerm term in merged) {
                others.Add(term);
            }
            return others;
        }
    }

    /// <summary>AND lists on one column, any of which holds (OR).</summary>
    internal sealed class JoinSet : ItemList2<JoinTermList> {
        private readonly ColumnRef column;

        private JoinSet(ColumnRef column) {
            this.column = column;
        }

        public JoinSet(ColumnRef column, JoinTermList terms) {
            this.column = column;
            Add(terms);
        }

        public ColumnRef GetColumn() {
            return column;
        }

        private bool IsRangeComparison(WeightedJoinTerm term) {
            if (!column.Equals(term.GetColumn())) {
                return false;
            }
            switch (term.GetComparisonType()) {
                case ComparisonType.EQUAL:
                case ComparisonType.BIGGER_EQUAL:
                case ComparisonType.SMALLER_EQUAL:
                case ComparisonType.BIGGER:
                case ComparisonType.SMALLER:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Each list cut to the level (merged at One); a list without a term at the level makes it null; empty lists dropped.</summary>
        private JoinSet Reduce(JoinStrength strength, PlanContext metadata, IQueryContext context) {
            JoinSet result = null;
            foreach (JoinTermList terms in this) {
                JoinTermList filtered = terms.FilterByValue(strength);
                if (filtered == null) {
                    return null;
                }
                if (strength == JoinStrength.One) {
                    filtered = filtered.Simplify(column, metadata, context);
                }
                if (filtered != null) {
                    if (result == null) {
                        result = new JoinSet(column);
                    }
                    if (filtered.Count > 0) {
                        result.Add(filtered);
                    }
                }
                if (filtered == null && result != null && result.Count == 0) {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>The OR of both: every list of each cut to the level; one without a term at it makes it null.</summary>
        public JoinSet CombineWith(JoinSet other, JoinStrength strength, PlanContext metadata, IQueryContext context) {
            if (other == null) {
                return Reduce(strength, metadata, context);
            }
            JoinSet result = null;
            foreach (JoinSet side in new JoinSet[] { this, other }) {
                foreach (JoinTermList terms in side) {
                    JoinTermList filtered = terms.FilterByValue(strength);
                    if (filtered == null) {
                        return null;
                    }
                    if (result == null) {
                        result = new JoinSet(column, filtered);
                    } else {
                        result.Add(filtered);
                    }
                }
            }
            return result;
        }

        /// <summary>The AND of both: each list of this with each of other, the second's terms added to the first's (merged at One).</summary>
        public JoinSet T(JoinSet other, JoinStrength strength, PlanContext metadata, IQueryContext context) {
            if (other == null) {
                return Reduce(strength, metadata, context);
            }
            JoinSet result = null;
            foreach (JoinTermList terms in this) {
                foreach (JoinTermList otherTerms in other) {
                    JoinTermList filtered = terms.FilterByValue(strength);
                    JoinTermList otherFiltered = otherTerms.FilterByValue(strength);
                    JoinTermList combined;
                    if (filtered == null) {
                        combined = otherFiltered;
                    } else if (otherFiltered == null) {
                        combined = filtered;
                    } else {
                        combined = filtered;
                        combined.AddRange(otherFiltered);
                    }
                    if (combined != null) {
                        if (strength == JoinStrength.One) {
                            combined = combined.Simplify(column, metadata, context);
                        }
                        if (combined != null) {
                            if (result == null) {
                                result = new JoinSet(column);
                            }
                            if (combined.Count > 0) {
                                result.Add(combined);
                            }
                        }
                    }
                    if (combined == null && result != null && result.Count == 0) {
                        result = null;
                    }
                }
            }
            return result;
        }

        public bool C(JoinSet other) {
            return column.CompareTo(other.column) == 0;
        }

        /// <summary>The lists without their range comparisons on this column; one left with nothing (at the level) makes it null.</summary>
        public JoinSet Restrict(JoinStrength strength) {
            JoinSet result = null;
            foreach (JoinTermList terms in this) {
                JoinTermList remaining = null;
                foreach (WeightedJoinTerm term in terms) {
                    if (!IsRangeComparison(term)) {
                        if (remaining == null) {
                            remaining = new JoinTermList();
                        }
                        remaining.Add(term);
                    }
                }
                if (remaining == null || remaining.FilterByValue(strength) == null) {
                    return null;
                }
                if (result == null) {
                    result = new JoinSet(column, remaining);
                } else {
                    result.Add(remaining);
                }
            }
            return result;
        }

        /// <summary>"column op value" ANDed in a list and ORed between lists; null when a term has no SQL value.</summary>
        public string C() {
            SqlExpression columnExpression = column.GetItem().GetCondition();
            SqlConditionNode condition = null;
            SqlConditionNode disjunction = null;
            foreach (JoinTermList terms in this) {
                SqlConditionNode conjunction = null;
                foreach (WeightedJoinTerm term in terms) {
                    SqlExpression value = term.ToSqlExpression();
                    if (value == null) {
                        condition = null;
                        break;
                    }
                    condition = new SqlCriteria(columnExpression, term.GetComparisonType(), value);
                    conjunction = conjunction == null ? condition : new SqlCondition(conjunction, SqlLogicalOperator.And, condition);
                    condition = conjunction;
                }
                if (condition == null) {
                    break;
                }
                disjunction = disjunction == null ? condition : new SqlCondition(disjunction, SqlLogicalOperator.Or, condition);
                condition = disjunction;
            }
            return condition == null ? null : SqlBuilder.CreateBuilder().BuildCriteria(condition);
        }

        public bool d() {
            foreach (JoinTermList terms in this) {
                if (terms.Count > 0) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>A table's key columns, each with the criteria on it.</summary>
    internal sealed class JoinPlan : KeyValueMap<ColumnRef, JoinSet> {
        private readonly IQueryContext context;

        public JoinPlan(ColumnRef column, JoinSet set, IQueryContext context) {
            N(column, set);
            this.context = context;
        }

        public IQueryContext GetSettings() {
            return context;
        }

        /// <summary>The AND of this and other (other may be null: this cut to the level), Weak or Strong; null when nothing is left.</summary>
        public JoinPlan N(JoinPlan other, JoinStrength strength, PlanContext metadata) {
            return Combine(other, strength, metadata, true);
        }

        /// <summary>The OR of this and other, as N.</summary>
        public JoinPlan C(JoinPlan other, JoinStrength strength, PlanContext metadata) {
            return Combine(other, strength, metadata, false);
        }

        private JoinPlan Combine(JoinPlan other, JoinStrength strength, PlanContext metadata, bool and) {
            Assertions.Check(strength == JoinStrength.Weak || strength == JoinStrength.Strong);
            JoinPlan result = null;
            foreach (ColumnRef column in A()) {
                JoinSet otherSet = other != null && other.ContainsKey(column) ? other.N(column) : null;
                result = Put(result, column, and ? N(column).T(otherSet, strength, metadata, context) : N(column).CombineWith(otherSet, strength, metadata, context));
            }
            if (other != null) {
                foreach (ColumnRef column in other.A()) {
                    if (!ContainsKey(column)) {
                        JoinSet set = other.N(column);
                        result = Put(result, column, and ? set.T(null, strength, metadata, context) : set.CombineWith(null, strength, metadata, context));
                    }
                }
            }
            return result;
        }

        private JoinPlan Put(JoinPlan result, ColumnRef column, JoinSet set) {
            if (set == null) {
                return result;
            }
            if (result == null) {
                return new JoinPlan(column, set, context);
            }
            result.N(column, set);
            return result;
        }

        /// <summary>The columns of the table moved back by offset in every set and term of the plan.</summary>
        public void N(SqlTable table, int offset) {
            foreach (JoinSet set in Values) {
                ColumnRef column = set.GetColumn();
                if (string.Equals(column.GetAlias2(), table.GetAlias(), StringComparison.OrdinalIgnoreCase)) {
                    column.ShiftOffset(offset);
                }
                foreach (JoinTermList terms in set) {
                    foreach (WeightedJoinTerm term in terms) {
                        ColumnRef termColumn = term.GetColumn();
                        if (string.Equals(termColumn.GetAlias2(), table.GetAlias(), StringComparison.OrdinalIgnoreCase)) {
                            termColumn.ShiftOffset(offset);
                        }
                    }
                }
            }
        }

        /// <summary>The plan without the columns whose sets lose every list at the level; null when none is left.</summary>
        public JoinPlan N(JoinStrength strength) {
            ItemList2<ColumnRef> removed = null;
            foreach (ColumnRef column in A()) {
                JoinSet set = N(column);
                if (set.Count > 0 && set.Restrict(strength) == null) {
                    if (removed == null) {
                        removed = new ItemList2<ColumnRef>();
                    }
                    removed.Add(column);
                }
            }
            if (removed == null) {
                return this;
            }
            if (removed.Count == Count) {
                return null;
            }
            foreach (ColumnRef column in removed) {
                Remove(column);
            }
            return this;
        }
    }
}
