// AppConfig's value arithmetic as the aggregates of CachedValueAggregate.cs call it (SUM, AVG, VAR, STDEV, MEDIAN): A adds,
// Q subtracts, w divides by a count, like 087's DataValue.Add/Subtract/Divide (088's ColumnValueHelper at the same places).
// Two numbers add and subtract as .NET promotes them (int, long, float, double), a decimal on either side in decimal; two
// texts concatenate; a null, or a pair that 087 does not reckon with (a text and a number, dates), gives null. w gives a
// double, a decimal for a decimal, null for a null, a non-number or a zero count.
using System;

namespace ODataProvider {
    internal static partial class AppConfig {
        public static IRowValue A(IRowValue left, IRowValue right, IQueryContext context) {
            object a = left.GetValue(), b = right.GetValue();
            if (a is string && b is string) {
                return new ValueHolder((string)a + (string)b);
            }
            return new ValueHolder(Reckon(a, b, false));
        }

        public static IRowValue Q(IRowValue left, IRowValue right, IQueryContext context) {
            return new ValueHolder(Reckon(left.GetValue(), right.GetValue(), true));
        }

        public static IRowValue w(IRowValue value, long count) {
            object a = value == null ? null : value.GetValue();
            if (count == 0 || !IsNumber(a)) {
                return new ValueHolder(null);
            }
            return new ValueHolder(a is decimal ? (object)((decimal)a / count) : Convert.ToDouble(a) / count);
        }

        private static bool IsNumber(object value) {
            return value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal;
        }

        private static object Reckon(object a, object b, bool subtract) {
            if (!IsNumber(a) || !IsNumber(b)) {
                return null;
            }
            if (a is decimal || b is decimal) {
                decimal x = Convert.ToDecimal(a), y = Convert.ToDecimal(b);
                return subtract ? x - y : x + y;
            }
            if (a is double || b is double) {
                double x = Convert.ToDouble(a), y = Convert.ToDouble(b);
                return subtract ? x - y : x + y;
            }
            if (a is float || b is float) {
                float x = Convert.ToSingle(a), y = Convert.ToSingle(b);
                return subtract ? x - y : x + y;
            }
            if (a is long || b is long) {
                long x = Convert.ToInt64(a), y = Convert.ToInt64(b);
                return subtract ? x - y : x + y;
            }
            int i = Convert.ToInt32(a), j = Convert.ToInt32(b);
            return subtract ? i - j : i + j;
        }
    }
}
