// Small pieces of the OData driver's schema and rules:
// SchemaEntry2, an annotation of the service's metadata (its term, its other attributes and the
// enum members it lists); IColumnRule, a rule that may replace a column of a statement by another
// expression; IntervalValue, a time of day held in milliseconds; Localizer.Format, the text of an
// engine message with its arguments.
namespace ODataProvider {
    internal sealed class SchemaEntry2 {
        public string Name;
        public KeyValueMap<string, string> Attributes = new KeyValueMap<string, string>();
        public ItemList<string> Keys;
    }

    internal interface IColumnRule {
        bool CanSubstitute(EvdeFen.Sql.SqlColumn expression);
        EvdeFen.Sql.SqlExpression Substitute(EvdeFen.Sql.SqlColumn expression);
    }

    internal sealed class IntervalValue {
        private readonly long total;

        public IntervalValue(long totalMilliseconds) { total = totalMilliseconds; }

        public static IntervalValue FromTime(int hour, int minute, int second, int millisecond) {
            return new IntervalValue(((hour * 60L + minute) * 60L + second) * 1000L + millisecond);
        }

        /// <summary>The interval in milliseconds.</summary>
        public long GetTotal() { return total; }

        public override string ToString() { return System.TimeSpan.FromMilliseconds(total).ToString("c", System.Globalization.CultureInfo.InvariantCulture); }
    }

    internal static class Localizer {
        public static string Format(string message, params object[] args) { return ErrorFactory.Format(message, args); }
    }
}
