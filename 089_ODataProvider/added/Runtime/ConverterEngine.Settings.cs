// The settings of a converter, as ConnectionWrapper gives them to the two converters of a connection
// (the primary one writes values as text for the service, DateHandling.Format; the secondary one reads
// the service's values, DateHandling.Parse): the date, time and timestamp patterns, the patterns tried
// first when reading dates, the time zone of local times, whether dates are taken as GMT (UseGMTForDates),
// converted to GMT when written (convertdatetimetogmt), reported by the service in GMT (ReportsGMTTime),
// whether booleans are written as 1/0 (BooleanAsBit), whether a date or any value that cannot be read
// becomes null, the text that stands for an empty date and the scale of timestamps written without one.
using System;
using System.Globalization;

namespace ODataProvider {
    internal partial class ConverterEngine {
        public enum DateHandling { Format, Parse }

        private DateHandling dateHandling = DateHandling.Format;
        private string dateTimeFormat;
        private string dateFormat;
        private string timeFormat;
        private string[] preferredDateFormats = new string[0];
        private TimeZoneInfo timeZone = TimeZoneInfo.Local;
        private bool useGmtForDates;
        private bool convertToGmt;
        private bool reportsGmtTime;
        private bool booleanAsBit;
        private bool replaceInvalidDatesWithNull;
        private bool replaceInvalidValuesWithNull;
        private string emptyDateValue;
        private int defaultTimestampScale = 3;

        public ConverterEngine Clone() { return (ConverterEngine)MemberwiseClone(); }

        /// <summary>The time zone of the name: "Current" (or empty) is the machine's, else a system zone id.</summary>
        public static TimeZoneInfo FindTimeZone(string name) {
            if (string.IsNullOrEmpty(name) || string.Equals(name, "Current", StringComparison.OrdinalIgnoreCase)) return TimeZoneInfo.Local;
            return TimeZoneInfo.FindSystemTimeZoneById(name);
        }

        /// <summary>The culture of a name: "Current" the machine's, none the invariant one (the client culture and the Culture property).</summary>
        public static CultureInfo NE(string name) {
            if (string.IsNullOrEmpty(name)) return CultureInfo.InvariantCulture;
            return string.Equals(name, "Current", StringComparison.OrdinalIgnoreCase) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(name);
        }

        public static CultureInfo Ny(string name) { return NE(name); }

        public void SetDateHandling(DateHandling value) { dateHandling = value; }
        public void SetDateTimeFormat(string value) { dateTimeFormat = value; }
        public void SetDateFormat(string value) { dateFormat = value; }
        public void SetTimeFormat(string value) { timeFormat = value; }
        public void SetPreferredDateFormats(string[] value) { preferredDateFormats = value ?? new string[0]; }
        public void SetTimeZone(TimeZoneInfo value) { timeZone = value ?? TimeZoneInfo.Local; }
        public void SetUseGmtForDates(bool value) { useGmtForDates = value; }
        public void SetConvertToGmt(bool value) { convertToGmt = value; }
        public void SetReportsGmtTime(bool value) { reportsGmtTime = value; }
        public void SetBooleanAsBit(bool value) { booleanAsBit = value; }
        public void SetReplaceInvalidDatesWithNull(bool value) { replaceInvalidDatesWithNull = value; }
        public void SetReplaceInvalidValuesWithNull(bool value) { replaceInvalidValuesWithNull = value; }
        public void SetEmptyDateValue(string value) { emptyDateValue = value; }
        public void SetDefaultTimestampScale(int value) { defaultTimestampScale = value; }

        /// <summary>A value written by the settings: booleans as 1/0, dates and times by their patterns.</summary>
        private bool FormatSetting(object value, out string text) {
            text = null;
            if (value is bool && booleanAsBit) {
                text = (bool)value ? "1" : "0";
                return true;
            }
            if (value is DateTime && !string.IsNullOrEmpty(dateTimeFormat)) {
                DateTime date = (DateTime)value;
                if (convertToGmt && date.Kind != DateTimeKind.Utc) {
                    date = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), timeZone);
                }
                text = date.ToString(dateTimeFormat, culture);
                return true;
            }
            if (value is TimeSpan && !string.IsNullOrEmpty(timeFormat)) {
                text = (DateTime.MinValue + (TimeSpan)value).ToString(timeFormat, culture);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A date or time read by the settings: the empty-date text is null, the preferred patterns and
        /// then the converter's own are tried, a date given in GMT is read as UTC; a value that cannot be
        /// read is null when the settings ask for it.
        /// </summary>
        private bool ParseSetting(string text, int dataType, int scale, out object value) {
            value = null;
            bool isDate = dataType == EvdeFen.Sql.ColumnInfo.DATA_TYPE_DATE || dataType == EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP;
            if (isDate && emptyDateValue != null && text == emptyDateValue) return true;
            if (isDate) {
                DateTimeStyles styles = useGmtForDates || reportsGmtTime ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
                foreach (string pattern in new[] { dateTimeFormat, dateFormat }) {
                    if (string.IsNullOrEmpty(pattern)) continue;
                    DateTime parsed;
                    if (DateTime.TryParseExact(text, pattern, culture, styles, out parsed)) { value = parsed; return true; }
                }
                foreach (string pattern in preferredDateFormats) {
                    DateTime parsed;
                    if (!string.IsNullOrEmpty(pattern) && DateTime.TryParseExact(text, pattern, culture, styles, out parsed)) { value = parsed; return true; }
                }
                DateTime any;
                if (DateTime.TryParse(text, culture, styles, out any)) { value = any; return true; }
                if (replaceInvalidDatesWithNull || replaceInvalidValuesWithNull) return true;
                return false;
            }
            if (replaceInvalidValuesWithNull) {
                try {
                    value = ConvertPlain(text, dataType, scale);
                } catch (FormatException) {
                    value = null;
                } catch (OverflowException) {
                    value = null;
                }
                return true;
            }
            return false;
        }
    }
}
