// The driver's date and time value: a DateTime that the SQL functions
// read by parts and move (P = year, j = month, K = day, C = add months, l = add years, W = add
// days; a long is taken as ticks), with its kind (1 = date only, 2 = time only, 0 = date and time).
using System;
using System.Globalization;

namespace ODataProvider {
    public partial class DateTimeParts : IComparable {
        private DateTime value;
        private int kind;

        public DateTimeParts() : this(DateTime.Now) { }

        public DateTimeParts(DateTime value) { this.value = value; }

        /// <summary>The time of the ticks (100 ns since 0001-01-01).</summary>
        public DateTimeParts(long ticks) : this(new DateTime(ticks)) { }

        /// <summary>From ticks, as SqlFunctions.DateValue reads them: Windows file ticks (UTC, made local) when asFileTicks is set.</summary>
        public DateTimeParts(long ticks, bool asFileTicks) : this(asFileTicks ? DateTime.FromFileTimeUtc(ticks).ToLocalTime() : new DateTime(ticks)) { }

        /// <summary>The engine's converter reads and gives dates as SqlFunctions.DateValue.</summary>
        public static implicit operator SqlFunctions.DateValue(DateTimeParts p) { return p == null ? null : new SqlFunctions.DateValue(p.value); }

        public static implicit operator DateTimeParts(SqlFunctions.DateValue v) { return v == null ? null : new DateTimeParts(v.GetTicks()); }

        public DateTimeParts(int year, int month, int day) : this(new DateTime(year, month, day)) {
            kind = 1;
        }

        public DateTimeParts(int year, int month, int day, int hour, int minute, int second) : this(new DateTime(year, month, day, hour, minute, second)) { }

        public DateTimeParts(int year, int month, int day, int hour, int minute, int second, int millisecond) : this(new DateTime(year, month, day, hour, minute, second, millisecond)) { }

        public static DateTimeParts Now() { return new DateTimeParts(); }
        public static DateTimeParts i() { return Now(); }

        public static DateTimeParts Parse(string text) { return new DateTimeParts(DateTime.Parse(text, CultureInfo.InvariantCulture)); }
        public static DateTimeParts S(string text) { return Parse(text); }
        public static DateTimeParts u(object value) { return value is DateTimeParts ? (DateTimeParts)value : value is DateTime ? new DateTimeParts((DateTime)value) : Parse(Convert.ToString(value, CultureInfo.InvariantCulture)); }

        /// <summary>Reads the text with the pattern (.NET custom format).</summary>
        public static DateTimeParts ParseExact(string text, string format) { return new DateTimeParts(DateTime.ParseExact(text, format, CultureInfo.InvariantCulture)); }
        public static DateTimeParts C(string text, string format) { return ParseExact(text, format); }

        /// <summary>Reads the text; as UTC when utc is set, else as local time.</summary>
        public static DateTimeParts N(string text, bool utc) {
            DateTimeStyles styles = utc ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.None;
            return new DateTimeParts(DateTime.Parse(text, CultureInfo.InvariantCulture, styles));
        }

        public static DateTimeParts d(string text, bool utc) { return N(text, utc); }

        /// <summary>The time at millis milliseconds after 1970-01-01 UTC, as UTC or local time.</summary>
        public static DateTimeParts H(long millis, bool utc) {
            DateTime t = DateTime.UnixEpoch.AddMilliseconds(millis);
            return new DateTimeParts(utc ? t : t.ToLocalTime());
        }

        public static DateTimeParts FromMilliseconds(long millis) { return H(millis, true); }
        public static DateTimeParts FromMilliseconds(long millis, bool utc) { return H(millis, utc); }

        /// <summary>The time zone of the id (local when none is given).</summary>
        public static TimeZoneInfo SD(string id) { return string.IsNullOrEmpty(id) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(id); }

        /// <summary>Reads the text as a time in the zone and gives it in UTC.</summary>
        public static DateTimeParts TJ(string text, string zone) {
            DateTime t = DateTime.Parse(text, CultureInfo.InvariantCulture);
            return new DateTimeParts(t.Kind == DateTimeKind.Unspecified ? TimeZoneInfo.ConvertTimeToUtc(t, SD(zone)) : t.ToUniversalTime());
        }

        public int P() { return value.Year; }
        public int j() { return value.Month; }
        public int K() { return value.Day; }
        public int GetYear() { return value.Year; }
        public int GetMonth() { return value.Month; }
        public int GetMonthOfYear() { return value.Month; }
        public int GetDay() { return value.Day; }
        public int GetDayOfMonth() { return value.Day; }
        public int GetDayOfYear() { return value.DayOfYear; }
        /// <summary>1 for Sunday to 7 for Saturday.</summary>
        public int GetDayOfWeek() { return (int)value.DayOfWeek + 1; }
        public int GetHour() { return value.Hour % 12 == 0 ? 12 : value.Hour % 12; }
        public int GetHour24() { return value.Hour; }
        public int GetMinute() { return value.Minute; }
        public int GetSecond() { return value.Second; }
        public int GetMillisecond() { return value.Millisecond; }
        public int GetWeekOfYear() { return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(value, CalendarWeekRule.FirstDay, DayOfWeek.Sunday); }
        public int GetIsoYear() { return ISOWeek.GetYear(value); }
        public int GetIsoWeek() { return ISOWeek.GetWeekOfYear(value); }
        public int GetIsoWeekday() { return value.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)value.DayOfWeek; }

        public int WV() { return kind; }
        public void SetKind(int kind) { this.kind = kind; }

        public void C(int months) { value = value.AddMonths(months); }
        public void l(int years) { value = value.AddYears(years); }
        public void W(int days) { value = value.AddDays(days); }
        public void o(long millis) { value = value.AddMilliseconds(millis); }
        public void AddYears(int n) { value = value.AddYears(n); }
        public void AddMonths(int n) { value = value.AddMonths(n); }
        public void AddDays(int n) { value = value.AddDays(n); }
        public void AddHours(int n) { value = value.AddHours(n); }
        public void AddMinutes(int n) { value = value.AddMinutes(n); }
        public void AddSeconds(long n) { value = value.AddSeconds(n); }
        public void AddMilliseconds(long n) { value = value.AddMilliseconds(n); }

        public DateTime ToDateTime() { return value; }
        public DateTime WB() { return value; }
        public long X() { return value.Ticks; }
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long WF() { return (long)(value.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds; }
        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public long WX() { return WF() / 1000; }
        public DateTimeParts zF() { return new DateTimeParts(value.ToUniversalTime()) { kind = kind }; }
        public DateTimeParts ToUniversalTime() { return zF(); }

        public string Oae(string format) { return value.ToString(format, CultureInfo.InvariantCulture); }
        public string ToFormattedString(string format) { return Oae(format); }
        public string FormatAs(string format) { return Oae(format); }
        public string Format(string format) { return Oae(format); }
        public string Format(string format, CultureInfo culture) { return value.ToString(format, culture ?? CultureInfo.InvariantCulture); }
        /// <summary>The text in the format, in UTC when utc is set.</summary>
        public string A(string format, bool utc) { return (utc ? value.ToUniversalTime() : value).ToString(format, CultureInfo.InvariantCulture); }

        public int Z(DateTimeParts other) { return value.CompareTo(other.value); }
        public int CompareTo(object other) { return Z((DateTimeParts)other); }

        /// <summary>How many whole units (0 day, 1 hour, 2 minute, 3 second, 4 millisecond, 5 week, 6 month, 7 quarter, 8 year) lie from start to this time.</summary>
        public long Diff(DateTimeParts start, int unit) {
            DateTime a = start.value, b = value;
            switch (unit) {
                case 0: return (long)(b.Date - a.Date).TotalDays;
                case 1: return (long)(new DateTime(b.Year, b.Month, b.Day, b.Hour, 0, 0) - new DateTime(a.Year, a.Month, a.Day, a.Hour, 0, 0)).TotalHours;
                case 2: return (long)(new DateTime(b.Year, b.Month, b.Day, b.Hour, b.Minute, 0) - new DateTime(a.Year, a.Month, a.Day, a.Hour, a.Minute, 0)).TotalMinutes;
                case 3: return (long)(b.AddTicks(-(b.Ticks % TimeSpan.TicksPerSecond)) - a.AddTicks(-(a.Ticks % TimeSpan.TicksPerSecond))).TotalSeconds;
                case 5: return (long)(b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7;
                case 6: return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case 7: return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case 8: return b.Year - a.Year;
                default: return (long)(b - a).TotalMilliseconds;
            }
        }

        public override bool Equals(object obj) { return obj is DateTimeParts && ((DateTimeParts)obj).value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(kind == 1 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
    }
}
