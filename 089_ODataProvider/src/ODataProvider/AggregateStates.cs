// The running states Ay of the accumulators of CachedValueAggregate.cs, each like its 088 twin (088_DataAccess/src):
// US CloneableValueNode (a value reset to its first one), AU RankAccumulator (NTILE's bucket, I), Am AverageAccumulator
// (PERCENT_RANK, i), iO/iw/iG CountAccumulator/ConditionalCountAccumulator/AlwaysCountAccumulator (the rank counters, z),
// AP SumAccumulator (the running mean of VAR/STDEV beside the sum, K/B), AQ ConcatAccumulator (STRING_AGG, D) and AA
// ValueListAccumulator (MEDIAN's values, S). The short names are the calls' places in 088's twins of those calls. A reset
// (Ay.C, at a partition boundary) also clears the count of rows: NTILE, PERCENT_RANK and the rank counters read it as the
// rows seen in the partition.
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal sealed class US : Ay {
        private readonly object initialValue;

        public US(object value) : base(value) {
            initialValue = value;
        }

        protected override Ay Copy() {
            US copy = new US(initialValue);
            copy.SetValue(GetValue());
            return copy;
        }

        protected override void OnReset() {
            ClearCount();
            SetValue(initialValue);
        }
    }

    internal sealed class AU : Ay {
        private long remainder = -1;

        public AU(long start) : base(start) {
        }

        protected override void OnReset() {
            ClearCount();
            remainder = -1;
            SetValue(1L);
        }

        protected override Ay Copy() {
            return new AU((long)GetValue()) { remainder = remainder };
        }

        /// <summary>NTILE's bucket: the remainder is fixed on the first row after a reset, and the first `remainder` buckets
        /// take one row more (10 rows in 3 buckets: 4, 3 and 3).</summary>
        public void I(long buckets, int rowCount, bool reset) {
            if (reset) {
                C();
            }
            long bucketSize = rowCount / buckets;
            if (remainder < 0) {
                remainder = rowCount - bucketSize * buckets;
            }
            long counted = f();
            bool advance = counted > bucketSize;
            if (counted == bucketSize) {
                advance = remainder <= 0;
                if (remainder > 0) {
                    remainder--;
                }
            }
            if (advance) {
                SetValue((long)GetValue() + 1);
                ClearCount();
            }
            d();
        }
    }

    internal sealed class Am : Ay {
        public Am(double start) : base(start) {
        }

        protected override void OnReset() {
            ClearCount();
        }

        protected override Ay Copy() {
            return new Am((double)GetValue());
        }

        /// <summary>PERCENT_RANK: on the first row of a peer group, the rows before it over the partition's rows less one
        /// (0 for a partition of one row).</summary>
        public void i(int count, bool reset, bool finish) {
            if (reset) {
                C();
            }
            if (finish) {
                SetValue(count <= 1 ? 0d : (double)f() / (count - 1));
            }
            d();
        }
    }

    /// <summary>RANK's counter: the rows of a peer group wait as pending and count when the next group starts (1, 1, 3).</summary>
    internal class iO : Ay {
        private int pendingCount;

        public iO() : base(0L) {
        }

        protected override Ay Copy() {
            return new iO() { pendingCount = pendingCount };
        }

        protected override void OnReset() {
            ClearCount();
            pendingCount = 0;
        }

        public virtual void z(int value, bool reset, IQueryContext context) {
            if (reset) {
                pendingCount = 0;
            }
            if (value != 0) {
                d();
                for (; pendingCount > 0; pendingCount--) {
                    d();
                }
                return;
            }
            pendingCount++;
        }

        public override void SetValue(object value) {
        }

        public override object GetValue() {
            return f();
        }
    }

    /// <summary>DENSE_RANK's counter: one more per peer group (1, 1, 2).</summary>
    internal class iw : iO {
        protected override Ay Copy() {
            return new iw();
        }

        public override void z(int value, bool reset, IQueryContext context) {
            if (value != 0) {
                d();
            }
        }
    }

    /// <summary>ROW_NUMBER's counter: one more per row (1, 2, 3).</summary>
    internal sealed class iG : iw {
        protected override Ay Copy() {
            return new iG();
        }

        public override void z(int value, bool reset, IQueryContext context) {
            d();
        }
    }

    /// <summary>The sum of VAR/STDEV with its running mean K (B sets it), 0 as a double at the start.</summary>
    internal sealed class AP : Ay {
        private IRowValue total = new ValueHolder(0d);

        public AP() : base(null) {
        }

        protected override void OnReset() {
            ClearCount();
            total = new ValueHolder(0d);
            SetValue(null);
        }

        protected override Ay Copy() {
            AP copy = new AP();
            copy.SetValue(GetValue());
            copy.total = new ValueHolder(total.GetValue());
            return copy;
        }

        public IRowValue K() {
            return total;
        }

        public void B(IRowValue value) {
            total = value;
        }
    }

    /// <summary>STRING_AGG's text: the values joined by the first extra argument, a comma when there is none or it is null;
    /// a null value adds only its separator.</summary>
    internal sealed class AQ : Ay {
        private StringBuilder buffer;

        public AQ() : base(null) {
        }

        private static string ToText(IRowValue item, IQueryContext context) {
            if (item.IsNull()) {
                return null;
            }
            object value = item.GetValue();
            return value is string ? (string)value : context.GetSubQuery(true).Format(value);
        }

        public void D(IRowValue item, ItemList2<IRowValue> separators, IQueryContext context) {
            string text = ToText(item, context);
            if (buffer == null) {
                buffer = new StringBuilder();
            } else {
                string separator = separators != null && separators.Count > 0 ? ToText(separators[0], context) : null;
                buffer.Append(separator ?? ",");
            }
            buffer.Append(text);
        }

        protected override Ay Copy() {
            AQ copy = new AQ();
            if (buffer != null) {
                copy.buffer = new StringBuilder(buffer.ToString());
            }
            return copy;
        }

        /// <summary>Dropped: GroupedFormulaColumn resets the state at each new partition, whose first value then takes no
        /// separator and whose all-NULL rows give NULL, as the first partition's do.</summary>
        protected override void OnReset() {
            ClearCount();
            buffer = null;
        }

        public override bool IsNull() {
            return buffer == null;
        }

        public override void SetValue(object value) {
        }

        public override object GetValue() {
            return buffer == null ? null : buffer.ToString();
        }
    }

    /// <summary>MEDIAN's values (SetValue adds one) and S, their median as a decimal (type 7) or a double: the middle
    /// value, or the mean of the two middle ones.</summary>
    internal sealed class AA : Ay {
        private readonly List<IRowValue> values = new List<IRowValue>();

        public AA() : base(null) {
        }

        public void S(int dataType, IQueryContext context) {
            if (values.Count == 0) {
                return;
            }
            values.Sort((left, right) => left.CompareTo(right, context));
            IRowValue zero = new ValueHolder(dataType == 7 ? (object)0m : 0d);
            int count = values.Count;
            IRowValue result = AppConfig.A(zero, values[count / 2], context);
            if (count % 2 == 0) {
                IRowValue lower = AppConfig.A(zero, values[count / 2 - 1], context);
                result = AppConfig.A(zero, AppConfig.w(AppConfig.A(lower, result, context), 2), context);
            }
            values.Clear();
            base.SetValue(result.GetValue());
        }

        protected override Ay Copy() {
            AA copy = new AA();
            copy.values.AddRange(values);
            return copy;
        }

        protected override void OnReset() {
            ClearCount();
            values.Clear();
            base.SetValue(null);
        }

        /// <summary>Null while no value is held and no median is set.</summary>
        public override bool IsNull() {
            return values.Count == 0 && base.IsNull();
        }

        public override void SetValue(object value) {
            values.Add((IRowValue)value);
        }
    }
}
