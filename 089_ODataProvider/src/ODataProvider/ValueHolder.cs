// ValueHolder, a value of a row as the query engine holds it (IRowValue): made
// with a value alone or with its data type and whether the query aggregates (ConstantValue calls the type
// its sort index: GetSortIndex gives it back, -99 when none is given, as the other IRowValues answer), bound
// anew by Bind/BindValue (ConstantValue keeps its shared value by overriding Bind), and compared with another
// value: null first, numbers by value, texts ordinally, else by their text.
using System;

namespace ODataProvider {
    internal partial class ValueHolder : IRowValue {
        private object value;
        private int sortIndex;
        private bool aggregated;

        public ValueHolder(object value) : this(value, -99, false) {
        }

        public ValueHolder(object value, int dataType, bool aggregated) {
            this.value = value;
            this.sortIndex = dataType;
            this.aggregated = aggregated;
        }

        public object GetValue() {
            return value;
        }

        public virtual void Bind(object value) {
            this.value = value;
        }

        public virtual void BindValue(object value) {
            Bind(value);
        }

        public void SetValue(object value) {
            Bind(value);
        }

        public void SetRawValue(object value) {
            this.value = value;
        }

        public bool IsNull() {
            return value == null;
        }

        public bool IsAggregated() {
            return aggregated;
        }

        public int GetKeyIndex() {
            return AppConfig.KeyKind.Of(value);
        }

        public int GetSortIndex() {
            return sortIndex;
        }

        public virtual int CompareTo(IRowValue other, IQueryContext context) {
            object left = value;
            object right = other == null ? null : other.GetValue();
            if (left == null || right == null) {
                return left == null ? (right == null ? 0 : -1) : 1;
            }
            if (IsNumber(left) && IsNumber(right)) {
                return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
            }
            if (left is string || right is string) {
                return string.CompareOrdinal(Convert.ToString(left), Convert.ToString(right));
            }
            if (left.GetType() == right.GetType() && left is IComparable) {
                return ((IComparable)left).CompareTo(right);
            }
            return string.CompareOrdinal(Convert.ToString(left), Convert.ToString(right));
        }

        private static bool IsNumber(object value) {
            return value is byte || value is short || value is int || value is long || value is decimal
                || (value is double && !double.IsNaN((double)value) && !double.IsInfinity((double)value))
                || (value is float && !float.IsNaN((float)value) && !float.IsInfinity((float)value));
        }

        public override string ToString() {
            return value == null ? null : value.ToString();
        }
    }
}
