/*
 * Represents WHERE-clause conditions as SQL text plus a three-valued known result, for filter
 * optimization. A ConditionSet2 holds alternatives joined by OR. And forms the cross product of
 * two sets, ANDing each pair. Or merges pairs where possible and keeps both sides where not.
 * Negate folds the list into one condition using De Morgan's laws. FilterCondition carries the
 * SQL, a nullable result where null means unknown, an isolation flag, and a JoinSet that AndWith
 * may merge into new SQL.
 */
namespace ODataProvider {
    internal class ConditionSet2 {
        private ItemList2<FilterCondition> conditions;
        private FilterCondition combined;
        private bool negated;
        /// <summary>
        /// The given list is stored as is, not copied.
        /// </summary>
        public ConditionSet2(ItemList2<FilterCondition> conditions, bool negated) {
            this.conditions = conditions;
            this.negated = negated;
        }
        public ConditionSet2(bool hasFilter, string sql, System.Nullable<bool> result, JoinSet joinSet) : this(hasFilter, sql, result, joinSet, false) {
        }
        public ConditionSet2(bool hasFilter, string sql, System.Nullable<bool> result, JoinSet joinSet, bool negated) : this(new FilterCondition(hasFilter, sql, result, false, joinSet), negated) {
        }
        private ConditionSet2(FilterCondition condition, bool negated) {
            conditions = new ItemList2<FilterCondition>();
            conditions.Add(condition);
            this.negated = negated;
        }
        public bool IsNegated() {
            return negated;
        }
        /// <summary>
        /// Each left condition is ANDed with each right condition, so sets of sizes 2 and 3 produce
        /// 6 conditions; the result is negated if either input is.
        /// </summary>
        public ConditionSet2 And(ConditionSet2 other, IQueryContext context) {
            ItemList2<FilterCondition> result = new ItemList2<FilterCondition>();
            using (ItemEnumerator<FilterCondition> left = conditions.A()) {
                while (left.MoveNext()) {
                    FilterCondition leftCondition = left.get_Current();
                    using (ItemEnumerator<FilterCondition> right = other.conditions.A()) {
                        while (right.MoveNext()) {
                            FilterCondition rightCondition = right.get_Current();
                            FilterCondition joined = leftCondition.AndWith(rightCondition, context);
                            result.Add(joined);
                        }
                    }
                }
            }
            return new ConditionSet2(result, negated || other.negated);
        }
        /// <summary>
        /// Pairs that OrWith cannot merge, because one side is isolated, contribute both sides
        /// instead. The HashSet drops repeats of the same object, and the output order follows the
        /// set's enumeration.
        /// </summary>
        public ConditionSet2 Or(ConditionSet2 other) {
            System.Collections.Generic.HashSet<FilterCondition> unique = new System.Collections.Generic.HashSet<FilterCondition>();
            ItemList2<FilterCondition> result;
            using (ItemEnumerator<FilterCondition> left = conditions.A()) {
                while (left.MoveNext()) {
                    FilterCondition leftCondition = left.get_Current();
                    using (ItemEnumerator<FilterCondition> right = other.conditions.A()) {
                        while (right.MoveNext()) {
                            FilterCondition rightCondition = right.get_Current();
                            FilterCondition joined = leftCondition.OrWith(rightCondition, false);
                            if (joined == null) {
                                unique.Add(leftCondition);
                                unique.Add(rightCondition);
                            } else {
                                unique.Add(joined);
                            }
                        }
                    }
                }
            }
            result = new ItemList2<FilterCondition>();
            foreach (FilterCondition condition in unique) {
                result.Add(condition);
            }
            return new ConditionSet2(result, negated || other.negated);
        }
        /// <summary>
        /// Not() alters each condition in place, so this set's own conditions change too. For
        /// example, conditions a and b yield NOT (a) AND NOT (b).
        /// </summary>
        public ConditionSet2 Negate(IQueryContext context) {
            FilterCondition result = conditions.VI(0).Not();
            for (int index = 1; index < conditions.Ux(); index++) {
                result = result.AndWith(conditions.VI(index).Not(), context);
            }
            return new ConditionSet2(result, negated);
        }
        /// <summary>
        /// Must run before IsUnknown or IsFalse, which read combined; the merge is forced, so
        /// isolated conditions are merged as well.
        /// </summary>
        public void Combine() {
            FilterCondition result = conditions.VI(0);
            for (int index = 1; index < conditions.Ux(); index++) {
                result = result.OrWith(conditions.VI(index), true);
            }
            combined = result;
        }
        public bool IsUnknown() {
            return combined.IsUnknown();
        }
        public bool IsFalse() {
            return combined.IsFalse();
        }
        public bool HasMultipleConditions() {
            return conditions.Ux() > 1;
        }
        public ItemList2<FilterCondition> GetConditions() {
            return conditions;
        }
    }
    internal class FilterCondition {
        private string sql;
        private System.Nullable<bool> result;
        private bool hasFilter;
        private bool isolated;
        private JoinSet joinSet;
        /// <summary>
        /// An SQL string for which NameComparer.P is true is replaced by 1=1.
        /// </summary>
        public FilterCondition(bool hasFilter, string sql, System.Nullable<bool> result, bool isolated, JoinSet joinSet) {
            this.hasFilter = hasFilter;
            this.sql = sql;
            if (NameComparer.P(this.sql)) {
                this.sql = "1=1";
            }
            this.result = result;
            this.isolated = isolated;
            this.joinSet = joinSet;
        }
        /// <summary>
        /// A side without a filter is written as 1=1. For example, a left side x&gt;1 and a right
        /// side with no filter, joined with AND, give (x&gt;1 AND 1=1).
        /// </summary>
        private static string JoinSql(FilterCondition left, FilterCondition right, string op) {
            return "(" + (left.HasFilter() ? left.GetSql() : "1=1") + op + (right.HasFilter() ? right.GetSql() : "1=1") + ")";
        }
        public System.Nullable<bool> GetResult() {
            return result;
        }
        public string GetSql() {
            return sql;
        }
        public bool HasFilter() {
            return hasFilter;
        }
        public bool IsUnknown() {
            return !result.HasValue;
        }
        public bool IsFalse() {
            return result.HasValue && result.Equals((object)false);
        }
        public bool IsTrue() {
            return result.HasValue && result.Equals((object)true);
        }
        /// <summary>
        /// Known results take a shortcut: true AND unknown returns the unknown operand itself, true
        /// AND a known value takes that value, and false on either side gives false. Two unknowns
        /// stay unknown.
        /// </summary>
        public FilterCondition AndWith(FilterCondition other, IQueryContext context) {
            System.Nullable<bool> value;
            value = default(System.Nullable<bool>);
            if (this.IsTrue()) {
                if (other.IsUnknown()) {
                    return other;
                }
                value = other.result;
            } else if (other.IsTrue()) {
                if (this.IsUnknown()) {
                    return this;
                }
                value = result;
            } else if (IsFalse() || other.IsFalse()) {
                value = new System.Nullable<bool>(false);
            }
            // The combined condition filters only if both sides do, and it is isolated if either
            // side is.
            bool filter = HasFilter() && other.HasFilter();
            bool isolatedResult = this.isolated || other.isolated;
            JoinSet joined = null;
            // Merging join sets is tried only when the result is unknown, both sides filter, both
            // join sets exist and joinSet.C(other.joinSet) holds.
            if (!value.HasValue & filter && joinSet != null && other.joinSet != null && joinSet.C(other.joinSet)) {
                joined = joinSet.T(other.joinSet, (JoinStrength)1, context.GetJoin(), context);
            }
            string text = null;
            if (joined != null) {
                // When joined.d() holds, the result is forced to false and the SQL falls back to
                // the plain AND text below.
                if (joined.d()) {
                    value = new System.Nullable<bool>(false);
                    if (DebugLog.aax) {
                        DebugLog.d("!!! WHERE optimization got empty filter !!!");
                    }
                } else {
                    // Otherwise the merged join set supplies the SQL; the debug branch only logs
                    // when that text differs from a plain AND of both sides in either order.
                    text = "(" + joined.C() + ")";
                    if (DebugLog.aax && text != null) {
                        string left = this.GetSql();
                        string right = other.GetSql();
                        string expected = "((" + left + ") AND (" + right + "))";
                        string swapped = "((" + right + ") AND (" + left + "))";
                        if (!NameComparer.K(text, expected) && !NameComparer.K(text, swapped)) {
                            DebugLog.d("!!! WHERE optimization created new filter '" + text + "' !!! (the old was: " + expected + ")");
                        }
                    }
                }
            }
            if (text == null) {
                text = JoinSql(this, other, " AND ");
            }
            // The merged join set, or null, is kept, so a later AndWith with this result can try
            // merging again.
            return new FilterCondition(filter, text, value, isolatedResult, joined);
        }
        /// <summary>
        /// Unless force is set, this returns null when either side is isolated. false OR unknown
        /// returns the other operand itself, and true on either side gives true. The result is
        /// never isolated and carries no join set.
        /// </summary>
        public FilterCondition OrWith(FilterCondition other, bool force) {
            if (!force) {
                if (this.isolated || other.isolated) {
                    return null;
                }
            }
            System.Nullable<bool> value;
            value = default(System.Nullable<bool>);
            if (IsFalse()) {
                if (other.IsUnknown()) {
                    return other;
                }
                value = other.GetResult();
            } else if (other.IsFalse()) {
                if (this.IsUnknown()) {
                    return this;
                }
                value = GetResult();
            } else if (this.IsTrue() || other.IsTrue()) {
                value = new System.Nullable<bool>(true);
            }
            bool filter = HasFilter() && other.HasFilter();
            string text = JoinSql(this, other, " OR ");
            return new FilterCondition(filter, text, value, false, null);
        }
        /// <summary>
        /// Mutates and returns this instance. The SQL is wrapped as NOT (...). A condition without
        /// a filter becomes known true whatever its previous result; otherwise true and false swap,
        /// and unknown stays unknown.
        /// </summary>
        public FilterCondition Not() {
            string negatedSql = sql != null ? "NOT (" + sql + ")" : null;
            sql = negatedSql;
            if (!HasFilter()) {
                result = new System.Nullable<bool>(true);
                return this;
            }
            if (this.IsTrue()) {
                result = new System.Nullable<bool>(false);
            } else if (IsFalse()) {
                result = new System.Nullable<bool>(true);
            }
            return this;
        }
    }
}
