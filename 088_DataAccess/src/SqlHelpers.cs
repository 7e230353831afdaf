/*
 * Builds, simplifies and renders per-column comparison criteria, and runs window-style and pivot
 * evaluation over joined rows. A Criteria2 pairs a column reference with a comparison and a match
 * level. Pairs of criteria are reduced through a 6x6 rule table indexed by comparison rank.
 * CriteriaGroup holds criteria joined by AND, and CriteriaDisjunction holds groups joined by OR
 * for one table column; AndWith, OrWith and FilterCriteria combine or filter them, and
 * BuildWhereClause turns the result into SQL text. EquivalenceClasses and EqualityPropagator
 * gather columns linked by equality criteria across joined tables. AggregatedColumn and
 * PivotColumn compute aggregate and pivot values row by row.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using EvdeFen.Sql;

namespace DataAccess {
    /// <summary>
    /// One comparison criterion. The base ValueHolder keeps the ColumnReference, which is cast to
    /// ValueHolder&lt;BoundarySpec&gt; wherever the boundary value is needed, so every column
    /// passed in must also be that type.
    /// </summary>
    internal class Criteria2 : ValueHolder<ColumnReference> {
        /// <summary>
        /// Comparison operator. Its rank from GetValue picks the row or column in RuleTable.
        /// </summary>
        private EvdeFen.Sql.ComparisonType op;
        /// <summary>
        /// Match level of this criterion, checked against a requested level in SetValue.
        /// </summary>
        private MatchLevel value;

        public Criteria2(ColumnReference k1, EvdeFen.Sql.ComparisonType o, MatchLevel n) : base(k1) {
            op = o;
            value = n;
        }

        public EvdeFen.Sql.ComparisonType GetComparison() {
            return op;
        }

        /// <summary>
        /// Stores nothing despite its name. It returns true when this criterion's level compares
        /// greater than or equal to n, and CriteriaGroup.FilterBy uses that to keep a criterion.
        /// </summary>
        public bool SetValue(MatchLevel n) {
            int r = value.CompareTo(n);
            return r >= 0;
        }

        public ColumnReference GetColumn() {
            return base.GetValue();
        }

        /// <summary>
        /// The receiver becomes k1 (the RuleTable row) and k2 becomes the column. Intersect passes
        /// the later sorted criterion as the receiver.
        /// </summary>
        public Criteria2[] Combine(Criteria2 k2, int t, IQueryContext c) {
            return RangeRule.Apply(this, k2, t, c);
        }

        /// <summary>
        /// Returns null when the boundary has no value expression, and BuildWhereClause then gives
        /// up on the whole clause. Otherwise it prefers the boundary's own main expression and only
        /// builds a literal (a NULL value or a value from length and data) when there is none.
        /// </summary>
        public EvdeFen.Sql.SqlExpression ToSqlExpression() {
            BoundarySpec g = ((ValueHolder<BoundarySpec>)GetColumn()).GetValue();
            if (!g.HasValueExpression()) {
                return null;
            }
            EvdeFen.Sql.SqlExpression e = g.GetMainExpression();
            if (e != null) {
                return e;
            }
            if (g.IsNull()) {
                e = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance());
            } else {
                e = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(g.GetLength(), g.GetValue(), (EvdeFen.Sql.SourceDataTimeFormats)null));
            }
            return e;
        }

        /// <summary>
        /// Ranks SMALLER..BIGGER as 0..4 and every other comparison as 5. The rank indexes
        /// RuleTable and breaks ties in CriteriaOrder, so for equal boundaries SMALLER sorts first
        /// and BIGGER last.
        /// </summary>
        public int GetValue() {
            switch (op) {
            case ComparisonType.SMALLER: return 0;
            case ComparisonType.SMALLER_EQUAL: return 1;
            case ComparisonType.EQUAL: return 2;
            case ComparisonType.BIGGER_EQUAL: return 3;
            case ComparisonType.BIGGER: return 4;
            default: return 5;
            }
        }

        /// <summary>
        /// Row is the rank of k1 and column the rank of k2. Row 5 and column 5 pass both criteria
        /// through unchanged. Example: k1 EQUAL (row 2) with k2 BIGGER (column 4) uses
        /// KeepIfPositiveRule, which keeps k1 only when k1's column compares above k2's and
        /// otherwise returns an empty array, meaning the pair cannot both hold.
        /// </summary>
        private static RangeRule[,] RuleTable = {
            { KeepSameOrLesserRule.Instance23, ReversedPickLesserRule.Instance15, ReversedKeepIfNegativeRule.Instance21, ReversedKeepBothIfLesserRule.Instance10, ReversedKeepBothIfNotNegativeRule.Instance14, PassThroughRule.Instance },
            { PickLesserRule.Instance5, KeepLesserRule.Instance22, ReversedKeepIfNotPositiveRule.Instance17, ReversedSplitOnEqualRule.Instance19, KeepBothIfGreaterRule.Instance12, PassThroughRule.Instance },
            { KeepIfNegativeRule.Instance20, KeepIfNotPositiveRule.Instance16, KeepIfEqualRule.Instance, KeepIfNotNegativeRule.Instance3, KeepIfPositiveRule.Instance6, PassThroughRule.Instance },
            { KeepBothIfLesserRule.Instance9, SplitOnEqualRule.Instance11, ReversedKeepIfNotNegativeRule.Instance4, KeepGreaterRule.Instance24, PreferSecondIfNotGreaterRule.Instance8, PassThroughRule.Instance },
            { KeepBothIfNotNegativeRule.Instance2, ReversedKeepBothIfGreaterRule.Instance13, ReversedKeepIfPositiveRule.Instance7, ReversedPreferSecondRule.Instance18, KeepSameOrGreaterRule.Instance25, PassThroughRule.Instance },
            { PassThroughRule.Instance, PassThroughRule.Instance, PassThroughRule.Instance, PassThroughRule.Instance, PassThroughRule.Instance, PassThroughRule.Instance },
        };

        /// <summary>
        /// Sort order for criteria: first by boundary spec under the query context, then by
        /// comparison rank. Intersect gets it through the context and SortUnique uses it.
        /// </summary>
        public sealed class CriteriaOrder : IKeyComparer, System.Collections.Generic.IComparer<Criteria2> {
            private IQueryContext context;

            public CriteriaOrder(IQueryContext c) {
                context = c;
            }

            public IQueryContext BuildSortContext() {
                return context;
            }

            public int Compare(Criteria2 k1, Criteria2 k2) {
                // Same instance shortcut, so no boundary comparison is made.
                if (k1 == k2) {
                    return 0;
                }
                BoundarySpec g1 = ((ValueHolder<BoundarySpec>)k1.GetColumn()).GetValue();
                BoundarySpec g2 = ((ValueHolder<BoundarySpec>)k2.GetColumn()).GetValue();
                int o = g1.CompareTo(g2, context);
                if (o != 0) {
                    return o;
                }
                // Ranks lie in 0..5, so the difference stays within -5..5 and cannot overflow.
                return k1.GetValue() - k2.GetValue();
            }
        }

        /// <summary>
        /// Strategy for reducing two criteria on one column. Each subclass exposes one static
        /// instance, referenced from RuleTable.
        /// </summary>
        protected abstract class RangeRule {
            protected abstract Criteria2[] Resolve(Criteria2 k1, Criteria2 k2);

            /// <summary>
            /// A data type of int.MinValue returns both criteria untouched and skips SetDataType.
            /// Otherwise both columns get the type before the table lookup, because every rule then
            /// compares the two column references, and that comparison depends on the type.
            /// </summary>
            public static Criteria2[] Apply(Criteria2 k1, Criteria2 k2, int d, IQueryContext c) {
                if (d == int.MinValue) {
                    return new Criteria2[] { k1, k2 };
                }
                k1.GetColumn().SetDataType(d, c);
                k2.GetColumn().SetDataType(d, c);
                RangeRule f = RuleTable[k1.GetValue(), k2.GetValue()];
                return f.Resolve(k1, k2);
            }
        }

        /// <summary>
        /// Keeps both criteria. Most rules derive from it only to reuse the RangeRule base and
        /// override Resolve.
        /// </summary>
        protected class PassThroughRule : RangeRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return new Criteria2[] { k1, k2 };
            }

            public static RangeRule Instance = new PassThroughRule();
        }

        /// <summary>
        /// Used when both are EQUAL. Equal columns keep k1 alone; different ones give an empty
        /// array, since one value cannot equal both.
        /// </summary>
        protected sealed class KeepIfEqualRule : RangeRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c != 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1 };
            }

            public static RangeRule Instance = new KeepIfEqualRule();
        }

        /// <summary>
        /// For two BIGGER_EQUAL bounds it keeps the larger one, and on a tie it keeps k1. Example:
        /// x&gt;=3 with x&gt;=7 keeps x&gt;=7.
        /// </summary>
        protected class KeepGreaterRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                // A tie (c == 0) selects k1.
                return new Criteria2[] { (c >= 0 ?
                    k1 : k2) };
            }

            public static RangeRule Instance24 = new KeepGreaterRule();
        }

        /// <summary>
        /// For two SMALLER_EQUAL bounds it keeps the smaller one, and on a tie it keeps k1.
        /// </summary>
        protected class KeepLesserRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                return new Criteria2[] { (c <= 0 ?
                    k1 : k2) };
            }

            public static RangeRule Instance22 = new KeepLesserRule();
        }

        /// <summary>
        /// Inherits Resolve unchanged and fills the BIGGER/BIGGER cell.
        /// </summary>
        protected sealed class KeepSameOrGreaterRule : KeepGreaterRule {
            public static RangeRule Instance25 = new KeepSameOrGreaterRule();
        }

        /// <summary>
        /// Inherits Resolve unchanged and fills the SMALLER/SMALLER cell.
        /// </summary>
        protected sealed class KeepSameOrLesserRule : KeepLesserRule {
            public static RangeRule Instance23 = new KeepSameOrLesserRule();
        }

        /// <summary>
        /// Fills EQUAL/BIGGER_EQUAL. Example: x=5 with x&gt;=3 keeps x=5; x=2 with x&gt;=3 gives an
        /// empty array.
        /// </summary>
        protected class KeepIfNotNegativeRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c < 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1 };
            }

            public static RangeRule Instance3 = new KeepIfNotNegativeRule();
        }

        /// <summary>
        /// Fills EQUAL/SMALLER_EQUAL: k1 is kept only when it does not compare above k2.
        /// </summary>
        protected class KeepIfNotPositiveRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c > 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1 };
            }

            public static RangeRule Instance16 = new KeepIfNotPositiveRule();
        }

        /// <summary>
        /// Fills EQUAL/BIGGER: k1 is kept only when it compares strictly above k2; equal values
        /// fail.
        /// </summary>
        protected class KeepIfPositiveRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c <= 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1 };
            }

            public static RangeRule Instance6 = new KeepIfPositiveRule();
        }

        /// <summary>
        /// Fills EQUAL/SMALLER: k1 is kept only when it compares strictly below k2.
        /// </summary>
        protected class KeepIfNegativeRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c >= 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1 };
            }

            public static RangeRule Instance20 = new KeepIfNegativeRule();
        }

        /// <summary>
        /// Used where the EQUAL criterion arrives as k2 (BIGGER_EQUAL/EQUAL). Swapping the operands
        /// lets the base test the equality value, and the survivor is the original k2.
        /// </summary>
        protected sealed class ReversedKeepIfNotNegativeRule : KeepIfNotNegativeRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance4 = new ReversedKeepIfNotNegativeRule();
        }

        /// <summary>
        /// Fills BIGGER_EQUAL/SMALLER_EQUAL. Equal bounds collapse to one EQUAL criterion, a lower
        /// bound above the upper bound gives an empty array, and otherwise both bounds stay.
        /// Example: x&gt;=3 with x&lt;=3 becomes x=3.
        /// </summary>
        protected class SplitOnEqualRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c == 0) {
                    // A new criterion is built on k1's column with EQUAL and MatchLevel.Exact;
                    // neither input is changed.
                    Criteria2 e = new Criteria2(k1.GetColumn(),
                        EvdeFen.Sql.ComparisonType.EQUAL, MatchLevel.Exact);
                    return new Criteria2[] { e };
                }
                if (c >= 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1, k2 };
            }

            public static RangeRule Instance11 = new SplitOnEqualRule();
        }

        /// <summary>
        /// Fills BIGGER_EQUAL/BIGGER. When k1 does not compare above k2, the strict bound k2 is
        /// tighter or equal and is kept; otherwise k1 is kept. Example: x&gt;=3 with x&gt;3 keeps
        /// x&gt;3; x&gt;=5 with x&gt;3 keeps x&gt;=5.
        /// </summary>
        protected class PreferSecondIfNotGreaterRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c <= 0) {
                    return new Criteria2[] { k2 };
                }
                return new Criteria2[] { k1 };
            }

            public static RangeRule Instance8 = new PreferSecondIfNotGreaterRule();
        }

        /// <summary>
        /// Fills BIGGER_EQUAL/SMALLER. Both stay only when k1 compares strictly below k2. Example:
        /// x&gt;=3 with x&lt;3 gives an empty array.
        /// </summary>
        protected class KeepBothIfLesserRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c >= 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1, k2 };
            }

            public static RangeRule Instance9 = new KeepBothIfLesserRule();
        }

        /// <summary>
        /// Fills SMALLER_EQUAL/EQUAL with the operands swapped, so the EQUAL criterion k2 is tested
        /// against the upper bound k1.
        /// </summary>
        protected sealed class ReversedKeepIfNotPositiveRule : KeepIfNotPositiveRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance17 = new ReversedKeepIfNotPositiveRule();
        }

        /// <summary>
        /// Fills SMALLER_EQUAL/BIGGER_EQUAL by swapping, so the lower bound comes first as
        /// SplitOnEqualRule expects.
        /// </summary>
        protected sealed class ReversedSplitOnEqualRule : SplitOnEqualRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance19 = new ReversedSplitOnEqualRule();
        }

        /// <summary>
        /// Fills SMALLER_EQUAL/BIGGER. Both stay only when the upper bound k1 compares strictly
        /// above the lower bound k2.
        /// </summary>
        protected class KeepBothIfGreaterRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c <= 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1, k2 };
            }

            public static RangeRule Instance12 = new KeepBothIfGreaterRule();
        }

        /// <summary>
        /// Fills SMALLER_EQUAL/SMALLER. It picks k1 only when strictly lower; a tie picks the
        /// strict k2. Example: x&lt;=3 with x&lt;3 keeps x&lt;3.
        /// </summary>
        protected class PickLesserRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                return new Criteria2[] { (c < 0 ?
                    k1 : k2) };
            }

            public static RangeRule Instance5 = new PickLesserRule();
        }

        /// <summary>
        /// Fills BIGGER/EQUAL by swapping, so the EQUAL criterion is tested to lie strictly above
        /// k1.
        /// </summary>
        protected sealed class ReversedKeepIfPositiveRule : KeepIfPositiveRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance7 = new ReversedKeepIfPositiveRule();
        }

        /// <summary>
        /// Fills BIGGER/BIGGER_EQUAL by swapping, so the BIGGER_EQUAL criterion is first as the
        /// base expects.
        /// </summary>
        protected sealed class ReversedPreferSecondRule : PreferSecondIfNotGreaterRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance18 = new ReversedPreferSecondRule();
        }

        /// <summary>
        /// Fills BIGGER/SMALLER_EQUAL by swapping, so the SMALLER_EQUAL bound is first.
        /// </summary>
        protected sealed class ReversedKeepBothIfGreaterRule : KeepBothIfGreaterRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance13 = new ReversedKeepBothIfGreaterRule();
        }

        /// <summary>
        /// Fills BIGGER/SMALLER. It returns an empty array when k1 compares at or above k2 and both
        /// criteria when k1 compares lower. Example: x&gt;3 with x&lt;3 gives an empty array.
        /// </summary>
        protected class KeepBothIfNotNegativeRule : PassThroughRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                int c = k1.GetColumn().CompareTo(k2.GetColumn());
                if (c >= 0) {
                    return new Criteria2[0];
                }
                return new Criteria2[] { k1, k2 };
            }

            public static RangeRule Instance2 = new KeepBothIfNotNegativeRule();
        }

        /// <summary>
        /// Fills SMALLER/EQUAL by swapping, so the EQUAL criterion must compare strictly below k1.
        /// </summary>
        protected sealed class ReversedKeepIfNegativeRule : KeepIfNegativeRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance21 = new ReversedKeepIfNegativeRule();
        }

        /// <summary>
        /// Fills SMALLER/BIGGER_EQUAL by swapping, so the lower bound comes first.
        /// </summary>
        protected sealed class ReversedKeepBothIfLesserRule : KeepBothIfLesserRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance10 = new ReversedKeepBothIfLesserRule();
        }

        /// <summary>
        /// Fills SMALLER/SMALLER_EQUAL by swapping. Because of that, a tie now selects the original
        /// k1, the strict bound.
        /// </summary>
        protected sealed class ReversedPickLesserRule : PickLesserRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance15 = new ReversedPickLesserRule();
        }

        /// <summary>
        /// Fills SMALLER/BIGGER by swapping, so the BIGGER criterion is first.
        /// </summary>
        protected sealed class ReversedKeepBothIfNotNegativeRule : KeepBothIfNotNegativeRule {
            protected override Criteria2[] Resolve(Criteria2 k1, Criteria2 k2) {
                return base.Resolve(k2, k1);
            }

            public static RangeRule Instance14 = new ReversedKeepBothIfNotNegativeRule();
        }
    }

    /// <summary>
    /// Criteria joined by AND.
    /// </summary>
    internal class CriteriaGroup : ItemList2<Criteria2> {
        /// <summary>
        /// Returns a new group, or null rather than an empty group when no criterion passes.
        /// Callers treat that null as "nothing at this level".
        /// </summary>
        public CriteriaGroup FilterBy(MatchLevel n) {
            CriteriaGroup l = null;
            using (ItemEnumerator<Criteria2> en = Iterator()) {
                while (en.MoveNext()) {
                    Criteria2 k2 = en.Current;
                    if (k2.SetValue(n)) {
                        if (l == null) {
                            l = new CriteriaGroup();
                        }
                        l.Add(k2);
                    }
                }
            }
            return l;
        }

        /// <summary>
        /// The comparer is cast to IComparer&lt;Criteria2&gt;, so it must implement both
        /// interfaces, as CriteriaOrder does. The list is rebuilt from the dictionary's Values, so
        /// the final order and what happens to criteria that compare equal are decided by
        /// GroupedDictionary under that comparer.
        /// </summary>
        private void SortUnique(IKeyComparer c) {
            // An empty or single-item list needs no rebuild.
            if (Size() < 2) {
                return;
            }
            GroupedDictionary<Criteria2, Criteria2> ua =
                new GroupedDictionary<Criteria2, Criteria2>((IComparer<Criteria2>)c);
            using (ItemEnumerator<Criteria2> en = Iterator()) {
                while (en.MoveNext()) {
                    Criteria2 k2 = en.Current;
                    ua.Put(k2, k2);
                }
            }
            Clear();
            foreach (Criteria2 k2 in ua.Values) {
                Add(k2);
            }
        }

        /// <summary>
        /// Splits the group: criteria on derived columns (j) are folded pairwise through the rule
        /// table, and all others (l) are kept as they are. When fewer than two derived criteria
        /// exist, the receiver itself is returned. The result is null if any combination returns
        /// null, and an emptied group if any pair cannot hold together.
        /// </summary>
        public CriteriaGroup Intersect(ColumnReference k, ColumnMetaCache s, IQueryContext c) {
            CriteriaGroup l = null;
            CriteriaGroup j = null;
            if (s != null) {
                // Loads the column's data type from the cache first, because k.GetDataType() is
                // passed into every Combine below.
                k.TryLoadDataType(s);
            }
            using (ItemEnumerator<Criteria2> en = Iterator()) {
                while (en.MoveNext()) {
                    Criteria2 k2 = en.Current;
                    if (k2.GetColumn().IsDerived()) {
                        if (j == null) {
                            j = new CriteriaGroup();
                        }
                        j.Add(k2);
                    } else {
                        if (l == null) {
                            l = new CriteriaGroup();
                        }
                        l.Add(k2);
                    }
                }
            }
            // Returns the original object, not a copy, so callers may receive the same group they
            // called on.
            if (j == null || j.Size() < 2) {
                return this;
            }
            if (l == null) {
                l = new CriteriaGroup();
            }
            j.SortUnique(c.GetOrdering());
            // Sorting left one derived criterion; it is appended and no combining is done.
            if (j.Size() < 2) {
                using (ItemEnumerator<Criteria2> en = j.Iterator()) {
                    while (en.MoveNext()) {
                        Criteria2 k2 = en.Current;
                        l.Add(k2);
                    }
                }
                return l;
            }
            HashSet<Criteria2> hs =
                new HashSet<Criteria2>();
            // t is the running criterion. Each next tt is combined with t, and tt is passed first,
            // so its comparison picks the RuleTable row.
            Criteria2 t = j.Get(0);
            for (int i = 1; i < j.Size(); i++) {
                Criteria2 tt = j.Get(i);
                Criteria2[] tta = tt.Combine(t, k.GetDataType(), c);
                if (tta == null) {
                    return null;
                }
                // An empty result means the criteria contradict each other. The whole group
                // becomes empty, which drops any non-derived criteria already collected in l as
                // well.
                if (tta.Length == 0) {
                    l.Clear();
                    return l;
                }
                // With one survivor, t becomes it. hs gathers every criterion returned at any
                // step, not only the final survivors, with duplicates removed by Criteria2
                // equality.
                foreach (Criteria2 tola in tta) {
                    t = tola;
                    hs.Add(tola);
                }
                // When both criteria survive, t is set to the later criterion tt for the next
                // step.
                if (tta.Length > 1) {
                    t = tt;
                }
            }
            // HashSet order is not defined, so the combined criteria are appended in no guaranteed
            // order.
            foreach (Criteria2 z in hs) {
                l.Add(z);
            }
            return l;
        }
    }

    /// <summary>
    /// Groups joined by OR, all for the column in Table.
    /// </summary>
    internal class CriteriaDisjunction : ItemList2<CriteriaGroup> {
        /// <summary>
        /// The column every criterion is compared against. BuildWhereClause takes its boundary's
        /// main expression as the left operand.
        /// </summary>
        public ColumnReference Table;

        /// <summary>
        /// Creates an empty disjunction, which Restrict and AndWith fill.
        /// </summary>
        private CriteriaDisjunction(ColumnReference k) {
            Table = k;
        }

        public CriteriaDisjunction(ColumnReference k, CriteriaGroup group) {
            Table = k;
            Add(group);
        }

        public ColumnReference GetTable() {
            return Table;
        }

        /// <summary>
        /// True only for a criterion on Table itself whose comparison, as an integer, lies in 1..5.
        /// The check uses the enum's numeric values, not its names.
        /// </summary>
        private bool IsBoundComparison(Criteria2 k) {
            bool bc = Table.Equals(k.GetColumn());
            if (!bc) {
                return false;
            }
            EvdeFen.Sql.ComparisonType o = k.GetComparison();
            int code = (int)o;
            return code >= 1 && code <= 5;
        }

        /// <summary>
        /// Filters each group to level n. It returns null as soon as any group has nothing at that
        /// level. At Exact level each group is also reduced by Intersect; groups it empties are
        /// dropped, and a null from it skips the group.
        /// </summary>
        private CriteriaDisjunction Restrict(MatchLevel n, ColumnMetaCache s, IQueryContext c) {
            CriteriaDisjunction w = null;
            using (ItemEnumerator<CriteriaGroup> en = Iterator()) {
                while (en.MoveNext()) {
                    CriteriaGroup l = en.Current.FilterBy(n);
                    if (l == null) {
                        return null;
                    }
                    if (l != null) {
                        if (n == MatchLevel.Exact) {
                            l = l.Intersect(GetTable(), s, c);
                        }
                        if (l != null) {
                            if (w == null) {
                                w = new CriteriaDisjunction(GetTable());
                            }
                            if (l.Size() > 0) {
                                w.Add(l);
                            }
                        }
                    }
                    // Reached only when Intersect returned null. If no group has been added yet, w
                    // is set back to null.
                    if (l == null && w != null) {
                        if (w.Size() == 0) {
                            w = null;
                        }
                    }
                }
            }
            return w;
        }

        /// <summary>
        /// With no other disjunction this is Restrict. Otherwise it concatenates the filtered
        /// groups of both sides without Intersect, and returns null if any group on either side has
        /// nothing at level n.
        /// </summary>
        public CriteriaDisjunction OrWith(CriteriaDisjunction o, MatchLevel n, ColumnMetaCache s, IQueryContext c) {
            if (o == null) {
                return Restrict(n, s, c);
            }
            CriteriaDisjunction w = null;
            using (ItemEnumerator<CriteriaGroup> en = Iterator()) {
                while (en.MoveNext()) {
                    CriteriaGroup l = en.Current.FilterBy(n);
                    if (l == null) {
                        return null;
                    }
                    if (w == null) {
                        w = new CriteriaDisjunction(GetTable(), l);
                    } else {
                        w.Add(l);
                    }
                }
            }
            using (ItemEnumerator<CriteriaGroup> en = o.Iterator()) {
                while (en.MoveNext()) {
                    CriteriaGroup l = en.Current.FilterBy(n);
                    if (l == null) {
                        return null;
                    }
                    if (w == null) {
                        w = new CriteriaDisjunction(GetTable(), l);
                    } else {
                        w.Add(l);
                    }
                }
            }
            // Fails when both disjunctions have no groups, since w is then never created.
            AssertHelper.AssertWithMessage(w != null, "wrong disjunction");
            return w;
        }

        /// <summary>
        /// With no other disjunction this is Restrict. Otherwise it forms the cross product: each
        /// left group is merged with each right group into one AND group. Example: (a OR b) AND (c
        /// OR d) gives groups ac, ad, bc and bd.
        /// </summary>
        public CriteriaDisjunction AndWith(CriteriaDisjunction od, MatchLevel n, ColumnMetaCache s, IQueryContext c) {
            if (od == null) {
                return Restrict(n, s, c);
            }
            CriteriaDisjunction w = null;
            using (ItemEnumerator<CriteriaGroup> en = Iterator()) {
                while (en.MoveNext()) {
                    CriteriaGroup left = en.Current;
                    using (ItemEnumerator<CriteriaGroup> en2 =
                        od.Iterator()) {
                        while (en2.MoveNext()) {
                            CriteriaGroup right = en2.Current;
                            // Both sides are filtered again for each pair. FilterBy returns fresh
                            // groups, so adding lm's criteria into ld does not alter the stored
                            // left group.
                            CriteriaGroup ld = left.FilterBy(n);
                            CriteriaGroup lm = right.FilterBy(n);
                            CriteriaGroup l;
                            // If only one side has criteria at level n, that side alone forms the
                            // group. If neither does, l is null and the pair is skipped.
                            if (ld == null) {
                                l = lm;
                            } else {
                                if (lm == null) {
                                    l = ld;
                                } else {
                                    l = ld;
                                    using (ItemEnumerator<Criteria2> en3 =
                                        lm.Iterator()) {
                                        while (en3.MoveNext()) {
                                            l.Add(en3.Current);
                                        }
                                    }
                                }
                            }
                            if (l != null) {
                                if (n == MatchLevel.Exact) {
                                    l = l.Intersect(GetTable(), s, c);
                                }
                                if (l != null) {
                                    if (w == null) {
                                        w = new CriteriaDisjunction(GetTable());
                                    }
                                    if (l.Size() > 0) {
                                        w.Add(l);
                                    }
                                }
                            }
                            if (l == null && w != null) {
                                if (w.Size() == 0) {
                                    w = null;
                                }
                            }
                        }
                    }
                }
            }
            return w;
        }

        /// <summary>
        /// Compares tables through CompareTo rather than Equals.
        /// </summary>
        public bool HasSameTable(CriteriaDisjunction o) {
            return Table.CompareTo(o.Table) == 0;
        }

        /// <summary>
        /// Removes bound comparisons on Table itself from each group and keeps the criteria on
        /// other columns, unfiltered. It returns null if any group ends up empty or has nothing at
        /// level n; FilterBy serves only as that test.
        /// </summary>
        public CriteriaDisjunction FilterCriteria(MatchLevel n) {
            CriteriaDisjunction w = null;
            using (ItemEnumerator<CriteriaGroup> en = Iterator()) {
                while (en.MoveNext()) {
                    CriteriaGroup zs = en.Current;
                    CriteriaGroup l = null;
                    using (ItemEnumerator<Criteria2> en2 = zs.Iterator()) {
                        while (en2.MoveNext()) {
                            Criteria2 criteria = en2.Current;
                            if (!IsBoundComparison(criteria)) {
                                if (l == null) {
                                    l = new CriteriaGroup();
                                }
                                l.Add(criteria);
                            }
                        }
                    }
                    if (l == null) {
                        return null;
                    }
                    if (l.FilterBy(n) == null) {
                        return null;
                    }
                    if (w == null) {
                        w = new CriteriaDisjunction(GetTable(), l);
                    } else {
                        w.Add(l);
                    }
                }
            }
            return w;
        }

        /// <summary>
        /// Each criterion becomes "e op value". Criteria in a group are chained with AND, nested to
        /// the left, and the groups are chained with OR. Example: groups [&gt;=3, &lt;7] and [=10]
        /// give ((e&gt;=3 AND e&lt;7) OR e=10). If any criterion has no SQL expression, no clause
        /// is built and null is returned.
        /// </summary>
        public string BuildWhereClause() {
            EvdeFen.Sql.SqlExpression e = ((ValueHolder<BoundarySpec>)GetTable()).GetValue().GetMainExpression();
            EvdeFen.Sql.SqlConditionNode c = null;
            EvdeFen.Sql.SqlConditionNode m = null;
            using (ItemEnumerator<CriteriaGroup> en = Iterator()) {
                while (en.MoveNext()) {
                    CriteriaGroup group = en.Current;
                    EvdeFen.Sql.SqlConditionNode cf = null;
                    using (ItemEnumerator<Criteria2> en2 =
                        group.Iterator()) {
                        while (en2.MoveNext()) {
                            Criteria2 criteria = en2.Current;
                            EvdeFen.Sql.SqlExpression r = criteria.ToSqlExpression();
                            if (r == null) {
                                // Clearing c makes the outer loop stop as well, so one
                                // unconvertible criterion cancels the whole clause.
                                c = null;
                                break;
                            }
                            c = new EvdeFen.Sql.SqlCriteria(e,
                                criteria.GetComparison(), r);
                            if (cf == null) {
                                cf = c;
                            } else {
                                c = new EvdeFen.Sql.SqlCondition(cf,
                                    EvdeFen.Sql.SqlLogicalOperator.And, c);
                                cf = c;
                            }
                        }
                    }
                    if (c == null) {
                        break;
                    }
                    if (m == null) {
                        m = c;
                    } else {
                        c = new EvdeFen.Sql.SqlCondition(m,
                            EvdeFen.Sql.SqlLogicalOperator.Or, c);
                        m = c;
                    }
                }
            }
            // After a full pass, c is the last OR node, which is the same node as m.
            if (c != null) {
                return EvdeFen.Sql.SqlBuilder.CreateBuilder()
                    .BuildCriteria(c);
            }
            return null;
        }

        /// <summary>
        /// True when there are no groups or every group is empty.
        /// </summary>
        public bool IsEmpty() {
            using (ItemEnumerator<CriteriaGroup> en = Iterator()) {
                while (en.MoveNext()) {
                    if (en.Current.Size() > 0) {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Disjoint sets of columns known to be equal, kept as a list of hash sets.
    /// </summary>
    internal class EquivalenceClasses : ItemList2<HashSet<ColumnReference>> {
        /// <summary>
        /// Finds the set holding k2. If one exists, the set holding k1 is merged into it, or k1 is
        /// added to it. If k2 is in no set, a new set with only k1 is created and k2 is not added.
        /// Collect therefore calls Unite(key, key) before Unite(k2, key). Example: {a} then
        /// Unite(b, a) gives {a, b}; if b was in {b, c}, the result is {a, b, c}.
        /// </summary>
        public void Unite(ColumnReference k1, ColumnReference k2) {
            HashSet<ColumnReference> h = null;
            using (ItemEnumerator<HashSet<ColumnReference>> en = Iterator()) {
                while (en.MoveNext()) {
                    HashSet<ColumnReference> set = en.Current;
                    if (set.Contains(k2)) {
                        h = set;
                        break;
                    }
                }
            }
            if (h != null) {
                HashSet<ColumnReference> hs = null;
                using (ItemEnumerator<HashSet<ColumnReference>> en = Iterator()) {
                    while (en.MoveNext()) {
                        HashSet<ColumnReference> set = en.Current;
                        if (set.Contains(k1)) {
                            hs = set;
                            break;
                        }
                    }
                }
                if (hs != null && hs != h) {
                    foreach (ColumnReference k in hs) {
                        h.Add(k);
                    }
                    // The merged set is removed from the list after its members have been copied
                    // into h.
                    Remove(hs);
                } else {
                    h.Add(k1);
                }
            } else {
                HashSet<ColumnReference> hs = new HashSet<ColumnReference>();
                hs.Add(k1);
                Add(hs);
            }
        }

        /// <summary>
        /// Finds the set containing a column whose name and table alias match g, then returns
        /// another member of that set whose table alias matches t. Returns null if either search
        /// fails.
        /// </summary>
        public BoundarySpec FindPeer(BoundarySpec g, EvdeFen.Sql.SqlTable t) {
            HashSet<ColumnReference> h = null;
            BoundarySpec m = null;
            using (ItemEnumerator<HashSet<ColumnReference>> en = Iterator()) {
                while (en.MoveNext()) {
                    HashSet<ColumnReference> set = en.Current;
                    foreach (ColumnReference k in set) {
                        BoundarySpec ga = ((ValueHolder<BoundarySpec>)k).GetValue();
                        if (SqlNames.NamesEqual(ga.GetColumnName(), g.GetColumnName()) &&
                            SqlNames.NamesEqual(ga.GetTable2().GetAlias(),
                                g.GetTable2().GetAlias())) {
                            h = set;
                            m = ga;
                            // This break leaves only the inner foreach, so a later set that also
                            // matches replaces h and m.
                            break;
                        }
                    }
                }
            }
            if (h == null) {
                return null;
            }
            foreach (ColumnReference k in h) {
                BoundarySpec ga = ((ValueHolder<BoundarySpec>)k).GetValue();
                // m != ga compares references, so the matched column itself is skipped.
                if (m != ga && SqlNames.NamesEqual(ga.GetTable2().GetAlias(), t.GetAlias())) {
                    return ga;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets with fewer than two columns are first collected and then removed, so the list is
        /// not changed while it is being enumerated.
        /// </summary>
        public void RemoveSingletons() {
            ItemList2<HashSet<ColumnReference>> h = null;
            using (ItemEnumerator<HashSet<ColumnReference>> en = Iterator()) {
                while (en.MoveNext()) {
                    HashSet<ColumnReference> set = en.Current;
                    if (set.Count < 2) {
                        if (h == null) {
                            h = new ItemList2<HashSet<ColumnReference>>();
                        }
                        h.Add(set);
                    }
                }
            }
            if (h != null) {
                using (ItemEnumerator<HashSet<ColumnReference>> en = h.Iterator()) {
                    while (en.MoveNext()) {
                        Remove(en.Current);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds column equivalence classes from the equality criteria of the given tables at
    /// construction time.
    /// </summary>
    internal class EqualityPropagator : ItemList2<PredicateMap> {
        /// <summary>
        /// Stays null when propagation is switched off or no class has at least two columns.
        /// </summary>
        private EquivalenceClasses classes;

        public EqualityPropagator(ItemList2<EvdeFen.Sql.SqlTable> c, TableFilterMap filters, ColumnMetaCache q) {
            Build(c, filters, q);
        }

        /// <summary>
        /// For a nested join it first collects from the nested join's table, then continues with
        /// the table of that nested join's join. Each key of the table's predicate map is put in a
        /// class, and each EQUAL criterion on a non-derived, different column merges that column
        /// into the key's class.
        /// </summary>
        private EquivalenceClasses Collect(EvdeFen.Sql.SqlTable t, TableFilterMap filters,
            ColumnMetaCache q, EquivalenceClasses d) {
            if (t.IsNestedJoinTable()) {
                t = t.GetNestedJoin();
                d = Collect(t, filters, q, d);
                t = t.GetJoin().GetTable();
            }
            // Asks for the table's predicate map at Exact level, passing -1; a null map adds
            // nothing.
            PredicateMap c = filters.ResolveFor(t, -1, MatchLevel.Exact, q);
            if (c == null) {
                return d;
            }
            foreach (ColumnReference key in c.Keys) {
                if (d == null) {
                    d = new EquivalenceClasses();
                }
                // Ensures the key already has a set before any Unite(k2, key), because Unite only
                // adds k1 to an existing set that holds k2.
                d.Unite(key, key);
                using (ItemEnumerator<CriteriaGroup> en =
                    c.Get(key).Iterator()) {
                    while (en.MoveNext()) {
                        using (ItemEnumerator<Criteria2> en2 =
                            en.Current.Iterator()) {
                            while (en2.MoveNext()) {
                                Criteria2 criteria = en2.Current;
                                ColumnReference k2 = criteria.GetColumn();
                                if (!k2.IsDerived()) {
                                    if (criteria.GetComparison().Equals(
                                        EvdeFen.Sql.ComparisonType.EQUAL) &&
                                        key.CompareTo(k2) != 0) {
                                        d.Unite(k2, key);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// Collects over all tables, drops single-column classes, and prints each remaining class
        /// when tracing is on.
        /// </summary>
        private void Build(ItemList2<EvdeFen.Sql.SqlTable> c, TableFilterMap filters, ColumnMetaCache q) {
            if (DataAccessBase3.DisableCriteriaPropagation) {
                return;
            }
            EquivalenceClasses d = null;
            using (ItemEnumerator<EvdeFen.Sql.SqlTable> en =
                c.Iterator()) {
                while (en.MoveNext()) {
                    d = Collect(en.Current, filters, q, d);
                }
            }
            if (d != null) {
                d.RemoveSingletons();
                if (DataAccessBase3.TraceEnabled) {
                    if (d.Size() > 0) {
                        Console.Out.WriteLine(
                            "ON criteria propagation (equal source " +
                            "columns) -->>");
                    }
                    using (ItemEnumerator<HashSet<ColumnReference>> en =
                        d.Iterator()) {
                        while (en.MoveNext()) {
                            HashSet<ColumnReference> set = en.Current;
                            TextBuffer sb = new TextBuffer();
                            foreach (ColumnReference column in set) {
                                sb.Append(column.GetValue()).Append(".")
                                    .Append(((ValueHolder<BoundarySpec>)column).GetValue().GetColumnName())
                                    .Append(" : ");
                            }
                            Console.Out.WriteLine(sb);
                        }
                    }
                }
            }
            this.classes = d == null || d.Size() == 0 ? null : d;
        }

        public EquivalenceClasses GetClasses() {
            return classes;
        }
    }

    /// <summary>
    /// Aggregate that is evaluated over windows. Bind must run first: it pulls the group-key and
    /// order-by arguments out into partitionKey and orderKey and creates their maps. InsertJoined
    /// then registers each joined row, and BuildJoin runs the final evaluation. LoadState feeds the
    /// current value, rank step, new-partition flag and partition size to the overridden base
    /// hooks.
    /// </summary>
    internal sealed class AggregatedColumn : FunctionColumn, IAggregateTarget, BoundaryEvaluator, IValueStore {
        /// <summary>
        /// Accumulator rows per partition key, created in Bind only when a group-key argument
        /// exists.
        /// </summary>
        private JoinResultSet partitions;
        private BoundaryEvaluator partitionKey;
        /// <summary>
        /// Rows keyed by order value, created in Bind only when an order-by argument exists.
        /// </summary>
        private JoinMatchIndex<IValueSink, IRowList> orderedRows;
        private BoundaryEvaluator orderKey;
        /// <summary>
        /// Shared accumulator row when there is neither a partition key nor an order key.
        /// </summary>
        private IRowList firstRow;
        /// <summary>
        /// Slot read from each source row as the current value; set by SetJoinSources.
        /// </summary>
        private int sourcePosition;
        private IRowItem currentValue;
        private int rankStep;
        private bool newPartition;
        private int partitionSize;

        public AggregatedColumn(EvdeFen.Sql.SqlFormulaColumn b,
            BoundaryEvaluator p) : base(b, p) {
            // With no parameters, a constant true value is added as the argument, so the function
            // always has one argument to evaluate.
            if (b.GetParameters() == null ||
                b.GetParameters().Size() == 0) {
                ReplaceArgument(null, new AliasedColumn(EvdeFen.Sql.SqlValueExpression
                    .GetTrueValueInstance(), this, ""));
            }
        }

        /// <summary>
        /// Removing and then inserting replaces the cell while keeping the row's length and the
        /// index of every other cell.
        /// </summary>
        private static void ReplaceAt(IRowList s,
            int index, IRowItem e) {
            s.RemoveAt(index);
            s.Insert(index, e);
        }

        /// <summary>
        /// Binds the arguments from k, reads the current value from b, and stores the three fields
        /// that GetArgumentCount, HasOrderClause and GetDefaultOffset return. Only then does
        /// GetValue(null) run, which reads currentValue through GetArgumentValue.
        /// </summary>
        private void LoadState(IRowList b, IRowList k, int h,
            bool o, int p) {
            BindArguments(k, GetColumnPosition(), false);
            currentValue = b.GetRowAt(sourcePosition);
            this.rankStep = h;
            this.newPartition = o;
            this.partitionSize = p;
            this.GetValue((IRowList)null);
        }

        public IRowItem JoinRows(IRowList c, IRowList n, int p) {
            this.SetPosition(p);
            BindArguments(n, p, true);
            return this.GetValue(c);
        }

        /// <summary>
        /// With no keys, every row accumulates into firstRow (the first row seen) and gets
        /// firstRow's cell copied in. With a partition key, a new key empties the row and stores it
        /// as that partition's accumulator, while an existing key accumulates into the stored row
        /// when there is no order key. With an order key, the row is also queued for BuildJoin.
        /// </summary>
        public void InsertJoined(IRowList c, int b) {
            if (partitionKey == null && orderKey == null) {
                EnableEvaluation();
                if (firstRow == null) {
                    firstRow = c;
                }
                this.LoadState(c, firstRow, 0, false, b);
                ReplaceAt(c, GetColumnPosition(),
                    firstRow.GetRowAt(GetColumnPosition()));
                return;
            }
            if (partitionKey != null) {
                bool h = orderKey == null;
                EnableEvaluation();
                ColumnKey v =
                    (ColumnKey)(object)partitionKey.Evaluate2(c);
                v.SetDescending(true);
                IRowList k = partitions.GetValueOrNull(v);
                if (k == null) {
                    // A new partition's first row is emptied before it is stored as the
                    // partition's accumulator.
                    c.TrimTo(0);
                    partitions.AddIfAbsent(v, (ColumnItem)(object)c);
                    if (h) {
                        this.LoadState(c, c, 0, true, b);
                    }
                    k = c;
                } else {
                    if (h) {
                        this.LoadState(c, k, 0, false, b);
                        ReplaceAt(c, GetColumnPosition(),
                            k.GetRowAt(GetColumnPosition()));
                    }
                }
                // Moves the partition's version up by one per inserted row. BuildJoin later reads
                // it as the partition size.
                k.TrimTo(k.GetVersion() + 1);
            }
            if (orderKey != null) {
                // Order keys are stored ascending (descending false), while partition keys are
                // compared with descending true.
                IValueSink v = (IValueSink)(object)orderKey.Evaluate2(c);
                v.SetDescending(false);
                orderedRows.Put(v, c);
            }
        }

        /// <summary>
        /// Without an order key it runs one final evaluation per partition, or on firstRow, and
        /// returns null. With one, it walks the rows in key order. o is 1 for the first row and for
        /// each new order value, and 0 for rows tied with the previous value. On a new value the
        /// previous accumulator is copied and evaluated and its counter cloned; the counter is
        /// reset when the partition changes. The rows come back in key order.
        /// </summary>
        public ItemList2<IRowList> BuildJoin(IQueryContext context) {
            EnableEvaluation();
            if (orderKey == null) {
                if (partitionKey == null) {
                    this.Evaluate2(firstRow);
                    return null;
                }
                foreach (ColumnItem s in partitions.GetValues()) {
                    this.Evaluate2(s);
                }
                partitions.Clear();
                return null;
            }
            ItemList2<IRowList> pt = new ItemList2<IRowList>();
            IRowList lt = null;
            IRowList pi = null;
            IValueSink ni = null;
            // Without a partition key, the size passed to LoadState is the number of distinct
            // order keys.
            int sz = orderedRows.GetKeys().Count;
            foreach (IValueSink k_x in orderedRows.GetKeys()) {
                IRowList key = orderedRows.Get(k_x);
                pt.Add(key);
                int o;
                if (ni == null) {
                    ni = k_x;
                    pi = key;
                    o = 1;
                } else {
                    // The descending flag is switched only for this comparison and put back in the
                    // finally block, so the stored key keeps its ascending order.
                    k_x.SetDescending(true);
                    try {
                        o = k_x.CompareRows(ni, context);
                        if (o != 0) {
                            ni = k_x;
                        }
                    } finally {
                        k_x.SetDescending(false);
                    }
                }
                bool scWI = false;
                if (o != 0) {
                    if (partitionKey != null) {
                        ColumnKey v =
                            (ColumnKey)(object)partitionKey.Evaluate2(key);
                        v.SetDescending(true);
                        IRowList s = partitions.GetValueOrNull(v);
                        if (s != lt) {
                            lt = s;
                            scWI = true;
                            // The partition size comes from the version counted in InsertJoined.
                            sz = s.GetVersion();
                        }
                    }
                    pi = pi.Copy();
                    SequenceCounter d =
                        ((SequenceCounter)(object)pi.GetRowAt(GetColumnPosition())).CloneCounter();
                    this.Evaluate2(pi);
                    if (scWI) {
                        // A new partition restarts the cloned counter and forces the rank step
                        // back to 1.
                        d.Reset();
                        o = 1;
                    }
                    ReplaceAt(pi, GetColumnPosition(), d);
                }
                this.LoadState(key, pi, o, scWI, sz);
                SequenceCounter current =
                    (SequenceCounter)(object)pi.GetRowAt(GetColumnPosition());
                // When per-row state is not needed, each row gets its own clone, so later updates
                // to pi's counter do not reach rows already placed.
                if (!this.NeedsPerRowState()) {
                    current = current.CloneCounter();
                }
                ReplaceAt(key, GetColumnPosition(), current);
            }
            if (pi != null) {
                this.Evaluate2(pi);
            }
            // Clears the queued rows so another pass starts empty.
            orderedRows.Clear();
            return pt;
        }

        public override ItemList2<CompositeNode> GetChildren() {
            return base.GetChildren();
        }

        /// <summary>
        /// Iterates a copy of the extra arguments, because ReplaceArgument removes each one from
        /// the argument list during the loop. If several group keys or order keys appear, the last
        /// of each wins. Evaluation stays disabled until InsertJoined or BuildJoin turns it back
        /// on.
        /// </summary>
        public override void Bind(IQueryContext c) {
            base.Bind(c);
            ItemList2<CompositeNode> ab = GetExtraArguments();
            if (ab != null) {
                ItemList2<CompositeNode> tp =
                    new ItemList2<CompositeNode>();
                tp.AddAll(ab);
                using (ItemEnumerator<CompositeNode> en = tp.Iterator()) {
                    while (en.MoveNext()) {
                        CompositeNode a = en.Current;
                        if (a.IsGroupKey()) {
                            partitions = new ExpressionMap(c);
                            partitionKey = a;
                        } else if (a.IsPartOfOrderBy()) {
                            orderedRows = new
                                ComparableDictionary<IValueSink, IRowList>(c);
                            this.orderKey = a;
                        }
                        ReplaceArgument(a, null);
                    }
                }
            }
            AccumulateRow(partitionKey, this.orderKey);
            this.DisableEvaluation();
        }

        protected override ItemList2<IRowItem> GetExtraValues(IRowList row) {
            return null;
        }

        protected override IRowItem ComputeValue(IRowList s) {
            return base.ComputeValue(s);
        }

        /// <summary>
        /// A null row means the call comes from LoadState, so the value it stored is used.
        /// </summary>
        protected override IRowItem GetArgumentValue(IRowList row) {
            if (row != null) {
                return base.GetArgumentValue(row);
            }
            return currentValue;
        }

        /// <summary>
        /// Returns the rank step stored by LoadState: 0 for a tie, 1 for a new order value or
        /// partition.
        /// </summary>
        protected override int GetArgumentCount() {
            return rankStep;
        }

        protected override bool HasOrderClause() {
            return newPartition;
        }

        protected override int GetDefaultOffset() {
            return partitionSize;
        }

        /// <summary>
        /// An empty list leaves sourcePosition unchanged.
        /// </summary>
        public void SetJoinSources(ItemList2<BoundaryEvaluator> c) {
            if (c.Size() > 0) {
                sourcePosition = c.Get(0).GetColumnPosition();
            }
        }

        public override bool IsDeterministic() {
            return false;
        }

        public override bool IsSortable() {
            return false;
        }

        public override bool HasWindowSpec() {
            return true;
        }
    }

    /// <summary>
    /// Pivot source: each pivot value becomes one output column, and a MaterializedResultSet is
    /// filled from the last row of each batch.
    /// </summary>
    internal sealed class PivotColumn : ResultSetRowSource {
        private bool countAggregation;
        private ItemList2<string> pivotValues;
        private MaterializedResultSet resultSet;

        public PivotColumn(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator parent, ItemList2<EvdeFen.Sql.SqlTable> tables) : base(formula.GetAlias(), parent) {
            this.LoadPivotValues(formula);
        }

        /// <summary>
        /// Parameter 0 names the aggregation and parameters 1..n name the pivot values, so fewer
        /// than two parameters throws. countAggregation is set when the aggregation name matches
        /// the reserved count marker.
        /// </summary>
        private void LoadPivotValues(EvdeFen.Sql.SqlFormulaColumn formula) {
            if (formula.GetParameters() == null || formula.GetParameters().Size() < 2) {
                throw new Exception("Wrong pivot data.");
            }
            this.pivotValues = new ItemList2<string>();
            for (int j = 1; j < formula.GetParameters().Size(); j++) {
                string name = ((EvdeFen.Sql.SqlColumn)(object)formula.GetParameters().Get(j)).GetColumnName();
                this.pivotValues.Add(name);
            }
            string aggregation = ((EvdeFen.Sql.SqlColumn)(object)formula.GetParameters().Get(0)).GetColumnName();
            countAggregation = SqlNames.NamesEqual(aggregation, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
        }

        /// <summary>
        /// A new child whose name matches a pivot value is ignored, so pivot values are never bound
        /// as child columns.
        /// </summary>
        public override void ReplaceChild(CompositeNode oldChild, CompositeNode newChild) {
            if (newChild != null) {
                using (ItemEnumerator<string> en = this.pivotValues.Iterator()) {
                    while (en.MoveNext()) {
                        string value = en.Current;
                        if (SqlNames.NamesEqual(newChild.GetName(), value)) {
                            return;
                        }
                    }
                }
            }
            base.ReplaceChild(oldChild, newChild);
        }

        /// <summary>
        /// The result set is created only after base binding, so it depends on that binding having
        /// run.
        /// </summary>
        public override void BindContext(IQueryContext context) {
            base.BindContext(context);
            resultSet = new MaterializedResultSet(GetNullWeights(), this.pivotValues, countAggregation);
        }

        protected override void Initialize(IQueryContext context) {
        }

        /// <summary>
        /// Metadata for every pivot column is copied from the first child source's column. Name and
        /// label are set to the pivot value, so all pivot columns share one data type. Throws when
        /// no source exists.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo[] GetColumnInfos() {
            BoundaryEvaluator[] sources = GetChildSources();
            if (sources == null || sources.Length < 1) {
                throw new Exception("Pivot column should be specified.");
            }
            EvdeFen.Sql.ColumnInfo source = sources[0].GetColumnInfo(sources[0].GetRowSlot(), 0);
            EvdeFen.Sql.ColumnInfo[] infos = new EvdeFen.Sql.ColumnInfo[this.pivotValues.Size()];
            int m = 0;
            using (ItemEnumerator<string> en = this.pivotValues.Iterator()) {
                while (en.MoveNext()) {
                    string value = en.Current;
                    EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.MetaInfo(MaxCost(), source.GetCatalogName(), source.GetSchemaName(), GetName(), GetName(), value, value, source.GetDataType(), source.GetBinaryDataType(), source.GetColumnSize(), source.GetPrecision(), source.GetScale(), source.GetIsDbGenerated(), source.GetIsOwnedByDB(), source.GetIsHidden(), source.GetIsNullable(), source.GetIsReadonly(), source.GetIsKey(), source.GetIsAutoIncrement(), null, null, null);
                    infos[m++] = info;
                }
            }
            return infos;
        }

        /// <summary>
        /// Reuses the single result set and loads only the last row of the list. The list must be
        /// non-empty.
        /// </summary>
        protected override EvdeFen.Sql.IResultSet OpenResultSet(IRowList rows) {
            resultSet.LoadRow(rows.GetRowAt(rows.Count - 1));
            return resultSet;
        }

        /// <summary>
        /// Reads the value at this index from the result set and casts it to a row item.
        /// </summary>
        protected override IRowItem CreateColumnSource(EvdeFen.Sql.IResultSet rs, int index) {
            return (IRowItem)rs.GetValue(index);
        }
    }
}
