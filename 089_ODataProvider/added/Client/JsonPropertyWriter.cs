// What FeedParser infers a JSON feed's property types with (090's TypeDetectionCache
// plays the same role there: a column's type guessed from its text values): JsonPropertyWriter keeps one sample value
// per property (Put; FeedParser puts only single-valued ones), GetValue gives it back (null for none), and
// EdmTypeMapper.GetTypeCode(sample) is the type code of that text (the codes FeedParser.ToEdmType turns into Edm names:
// 3 boolean, 11/12 integer/long, 8 double, 17 time of day, 5 date, 6 date and time; text and no sample 16).
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ODataProvider {
    internal sealed class JsonPropertyWriter : KeyValueMap<string, string> {
        public string GetValue(string name) { return Get(name); }
    }

    internal static partial class EdmTypeMapper {
        // 090's TypeDetector time pattern (H:M:S, optional fraction); a date as OData writes it; OData 2's "/Date(ms)/".
        private static readonly Regex TimeText = new Regex("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$");
        private static readonly Regex DateText = new Regex("^[0-9]{4}-[0-9]{2}-[0-9]{2}$");
        private static readonly Regex LegacyDateText = new Regex("^/Date\\(-?[0-9]+([+-][0-9]{4})?\\)/$");

        /// <summary>The type code of a sample value's text, tried in 090's TypeDetector order (boolean, integer, long,
        /// double, time, date, date and time); anything else, and no sample, is text.</summary>
        public static int GetTypeCode(string value) {
            if (string.IsNullOrEmpty(value)) return 16;
            if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase)) return 3;
            if (int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _)) return 11;
            if (long.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _)) return 12;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return 8;
            if (TimeText.IsMatch(value)) return 17;
            if (DateText.IsMatch(value) && DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) return 5;
            if (LegacyDateText.IsMatch(value)) return 6;
            if (value.Length > 10 && value[10] == 'T' && DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) return 6;
            return 16;
        }
    }
}
