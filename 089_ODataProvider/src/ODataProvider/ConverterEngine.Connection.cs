// The two converters of a connection, as ODataConnection2 makes them (088's CoreTypeConverter is the
// readable twin: CreateForConnection and CreateForDatabase): N, the converter that writes values for
// the connection, and C, the one that reads the source's values, each set up from the connection's
// properties as ConnectionWrapper sets up its own pair; TZ gives the culture, NJ the logger.
namespace ODataProvider {
    internal partial class ConverterEngine {
        private EvdeFen.Sql.ILogger logger;

        public static ConverterEngine N(IDataConnection2 connection) {
            ConverterEngine converter = CultureFormatter.Clone();
            converter.SetUseGmtForDates(connection.GetBoolProperty("UseGMTForDates", false));
            converter.SetReportsGmtTime(connection.GetBoolProperty("convertdatetimetogmt", false));
            converter.SetConvertToGmt(connection.GetBoolProperty("convertdatetimetogmt", false));
            converter.SetTimeZone(FindTimeZone("Current"));
            converter.SetDateTimeFormat(Or(connection.GetConnectionProperty("DateTimeStringFormat"), "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
            converter.SetDateFormat(Or(connection.GetConnectionProperty("DateStringFormat"), "yyyy-MM-dd"));
            converter.SetTimeFormat(Or(connection.GetConnectionProperty("TimeStringFormat"), "HH:mm:ss.fff"));
            converter.SetPreferredDateFormats(new string[0]);
            converter.SetDateHandling(DateHandling.Format);
            converter.SetBooleanAsBit(connection.GetBoolProperty("BooleanAsBit", false));
            return converter;
        }

        public static ConverterEngine C(IDataConnection2 connection) {
            ConverterEngine converter = CultureFormatter.Clone();
            converter.SetUseGmtForDates(connection.GetBoolProperty("UseGMTForDates", false));
            converter.SetConvertToGmt(connection.GetBoolProperty("convertdatetimetogmt", false));
            converter.SetReportsGmtTime(connection.GetBoolProperty("ReportsGMTTime", true));
            converter.SetPreferredDateFormats(new string[] { connection.GetConnectionProperty("PreferredDateFormats") });
            converter.SetDateTimeFormat(Or(connection.GetConnectionProperty("SourceDatetimeStringFormat"), ""));
            converter.SetDateFormat("yyyy-MM-dd");
            converter.SetReplaceInvalidDatesWithNull(connection.GetBoolProperty("replaceinvaliddateswithnull", false));
            converter.SetReplaceInvalidValuesWithNull(connection.GetBoolProperty("ReplaceInvalidValuesWithNull", false) || connection.GetBoolProperty("ReplaceInvalidTypesWithNull", false));
            converter.SetDateHandling(DateHandling.Parse);
            converter.SetDefaultTimestampScale(connection.GetIntProperty("defaulttimestampscale", 3));
            string empty = connection.GetConnectionProperty("EmptyDateValue");
            converter.SetEmptyDateValue(string.IsNullOrEmpty(empty) ? null : empty);
            return converter;
        }

        private static string Or(string value, string defaultValue) { return string.IsNullOrEmpty(value) ? defaultValue : value; }

        public void TZ(System.Globalization.CultureInfo value) { SetCulture(value); }

        public void NJ(EvdeFen.Sql.ILogger value) { logger = value; }
    }
}
