// Ay, the running state of an aggregate or window function (AT's CreateState makes one, its Evaluate folds a row into it,
// its Accumulate finishes it), like 088's SequenceCounter: a value, read and set as an IRowValue so the state stands in
// the row at the column's index, and a count of the rows seen. Its short names as CachedValueAggregate.cs and
// GroupedFormulaColumn.cs call them: d adds a row to the count (TypedAggregate, RowIndexFunction, after each value),
// f gives the count (the divisor of CachedValueAggregate, RowIndexFunction's row number), N a copy for a new peer group
// (GroupedFormulaColumn keeps the group's state and gives each row its copy; the count goes with it), C a reset at a partition boundary (what
// it clears, the count among it, each state's OnReset says). Each state kind (US, AA, AU, Am, iO, iw, iG, AQ, AP) defines OnReset and Copy.
namespace ODataProvider {
    internal abstract class Ay : IRowValue {
        private object value;
        private long count;

        protected Ay(object value) {
            this.value = value;
        }

        public virtual object GetValue() { return value; }

        public virtual void SetValue(object value) { this.value = value; }

        public void SetRawValue(object value) { this.value = value; }

        public virtual bool IsNull() { return GetValue() == null; }

        /// <summary>The state's value compared as a held value is (ValueHolder: null first, numbers by value, texts ordinally).</summary>
        public int CompareTo(IRowValue other, IQueryContext context) {
            return new ValueHolder(GetValue()).CompareTo(other, context);
        }

        public int GetKeyIndex() { return AppConfig.KeyKind.Of(GetValue()); }

        /// <summary>-99: a state carries no declared type, as a ValueHolder made from a value alone.</summary>
        public int GetSortIndex() { return -99; }

        public void d() { count++; }

        public long f() { return count; }

        protected void ClearCount() { count = 0; }

        public void C() { OnReset(); }

        protected abstract void OnReset();

        /// <summary>The state's own copy (Copy) with the count of rows seen: RANK, NTILE and PERCENT_RANK count on.</summary>
        public Ay N() { Ay copy = Copy(); copy.count = count; return copy; }

        protected abstract Ay Copy();

        public override string ToString() {
            object held = GetValue();
            return held == null ? null : held.ToString();
        }
    }
}
