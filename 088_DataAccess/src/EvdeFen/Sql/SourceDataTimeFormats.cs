/*
 * Groups four optional date and time patterns that QueryParameter uses when turning values into
 * text; a null or empty pattern makes it use its default instead.
 */
namespace EvdeFen.Sql
{
    public class SourceDataTimeFormats {
        public readonly string DateTimeFormat;
        public readonly string DateTimeFormatForQueryParameter; // "yyyy-MM-dd HH:mm:ss" (no use time zone)
        public readonly string DateFormat;
        public readonly string TimeFormat;

        public SourceDataTimeFormats(string dateTimeFormat, string dateTimeFormatForQP, string dateFormat, string timeFormat) {
            this.DateTimeFormat = dateTimeFormat;
            this.DateTimeFormatForQueryParameter = dateTimeFormatForQP;
            this.DateFormat = dateFormat;
            this.TimeFormat = timeFormat;
        }
    }
}
