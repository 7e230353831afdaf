/*
 * Converts text read through a data connection into typed values chosen by an integer type code,
 * and formats such values back into text. The codes cover integers, decimals, floating point,
 * booleans, dates, times, binary data, GUIDs and types. CreateLegacy and CreateFromOptions clone
 * the shared Default instance and configure the clone from connection options and properties. The
 * parse and format methods then read those instance fields. ConvertValue and ConvertByTypeCode
 * dispatch to one Parse method per code, wrapping failures in ProviderException or returning null
 * when replaceInvalidTypesWithNull is set. Date results are DateValue objects tagged 0 for
 * datetime, 1 for date and 2 for time, and FormatObject later uses that tag to pick the matching
 * format string.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;
namespace SqlFunctions {
    /// <summary>
    /// A basic type converter.
    /// </summary>
    internal partial class ConnectionTypeConverter {

        // Static ------------------------------------------------------------
        static ConnectionTypeConverter() {
            // invariantCulture has to be assigned first, because Default's culture is taken from
            // it two lines later and FormatWithPattern reads it for invariant decimal strings.
            invariantCulture = CultureInfo.InvariantCulture;
            // Default is the template that CreateLegacy and CreateFromOptions clone; because Clone
            // copies culture, converters made from it start with the invariant culture set here
            // unless SetCulture is called later.
            Default = new ConnectionTypeConverter();
            Default.culture = invariantCulture;
        }

        /// <summary>
        /// Creates a new converter from the specified connection schema.
        /// </summary>
        /// <param name="conn">The connection to use.</param>
        public static ConnectionTypeConverter CreateLegacy(IDataContext conn) {
            // Working on a clone leaves the shared Default untouched; Clone copies only some
            // fields, and the setters below fill in the rest for this connection.
            ConnectionTypeConverter tc = ConnectionTypeConverter.Default.Clone();
            tc.SetUseGmtForDates(conn.GetBoolOptionFor(DbOptions.UseGMTForDates, false));
            tc.SetReportGmtTime(IsTrue(conn, "convertdatetimetogmt", false));
            tc.SetConvertToGmt(IsTrue(conn,"convertdatetimetogmt", false));
            string ds = conn.GetConnectionProperty("DateTimeStringFormat");
            // When StringUtil2.ge accepts the property value, the built-in pattern is used
            // instead; the same fallback is repeated for the date and time formats below.
            if (StringUtil2.ge(ds)) {
                ds = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
            }
            tc.SetDateTimeFormat(ds);
            ds = conn.GetConnectionProperty("DateStringFormat");
            if (StringUtil2.ge(ds)) {
                ds = "yyyy-MM-dd";
            }
            tc.SetDateFormat(ds);
            ds = conn.GetConnectionProperty("TimeStringFormat");
            if (StringUtil2.ge(ds)) {
                ds = "HH:mm:ss.fff";
            }
            tc.SetTimeFormat(ds);
            // An empty list resets numericDateType to 0, so ParseTimestamp on a legacy converter
            // never tries the TIMETICKS or UNIXMILIS numeric forms.
            tc.SetPreferredDateFormats(new string[0]);
            tc.SetPreferNetDateFormat(conn.GetBoolOptionFor(DbOptions.PreferNETDateFormat, true));
            // Legacy handling is one of the two modes in which ParseDateTime forces the time zone
            // flag on for short date-only text when useGmtForDates is set.
            tc.SetDateHandling(DateHandling.Legacy);
            tc.SetBooleanAsBit(IsTrue(conn, "BooleanAsBit", false));
            // A scale of 3 keeps every millisecond, because ParseDateValue truncates only for
            // scales 0 to 2.
            tc.SetTimestampScale(3);
            tc.SetInvariantDecimalString(IsTrue(conn, "invariantdecimalstring", false));
            tc.SetAppendZeroSuffixToDecimal(IsTrue(conn, "AppendZeroSuffixToDecimal", true));
            return tc;
        }

        /// <summary>
        /// Creates a new converter from the options of the specified connection.
        /// </summary>
        public static ConnectionTypeConverter CreateFromOptions(IDataContext conn) {
            // As in CreateLegacy, the clone keeps Default unchanged; every setting below goes to
            // this instance only.
            ConnectionTypeConverter tc = ConnectionTypeConverter.Default.Clone();

            tc.SetUseGmtForDates(conn.GetBoolOptionFor(DbOptions.UseGMTForDates, false));
            // useTimeZone has to be set before the builder options are derived from it at the end
            // of this method.
            tc.SetUseTimeZone(conn.GetBoolOptionFor(DbOptions.UseTimeZoneForTime, true));
            tc.SetConvertToGmt(IsTrue(conn, "convertdatetimetogmt", false));
            tc.SetReportGmtTime(conn.GetBoolOptionFor(DbOptions.ReportsGMTTime, true));
            // GetPreferredDateFormats may return null; SetPreferredDateFormats accepts that and
            // leaves numericDateType at 0.
            tc.SetPreferredDateFormats(GetPreferredDateFormats(conn));
            tc.SetPreferNetDateFormat(conn.GetBoolOptionFor(DbOptions.PreferNETDateFormat, true));
            tc.SetDateTimeFormat(conn.GetStringOption(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
            tc.SetDateFormat("yyyy-MM-dd");
            tc.SetReplaceInvalidDatesWithNull(IsTrue(conn, "replaceinvaliddateswithnull", false));
            tc.SetReplaceInvalidTypesWithNull(IsTrue(conn, "ReplaceInvalidTypesWithNull", false));
            // Source handling turns off ParseDateTime's short-text time zone guess, which applies
            // only to Legacy and Local.
            tc.SetDateHandling(DateHandling.Source);
            // The default of 3 keeps milliseconds; a property value of 0, 1 or 2 makes
            // ParseDateValue trim parsed datetimes to that many fractional digits.
            tc.SetTimestampScale(GetIntProperty(conn, "defaulttimestampscale", 3));
            // SetEmptyDateValue stores -1 when the text is rejected or fails to parse as
            // MMM/dd/yyyy, and GetTimeTicks then substitutes the Unix epoch ticks.
            tc.SetEmptyDateValue(StringUtil2.cB(conn.GetConnectionProperty("EmptyDateValue"),null));
            tc.SetUseMirorelTime(conn.GetBoolOptionFor(DbOptions.UseMIRORELTime, false));
            tc.SetCheckNumericDateRanges(conn.GetBoolOptionFor(DbOptions.CheckNumericDateRanges, true));
            tc.SetAppendZeroSuffixToDecimal(IsTrue(conn, "AppendZeroSuffixToDecimal", true));

            // Fresh builder options whose O flag is set to the inverse of useTimeZone;
            // ParseTimestamp hands them to TimeBase.b when reading MIROREL times.
            TimeBase.NetDateOptions io = TimeBase.H();
            io.O = !tc.useTimeZone;
            tc.SetDateTimeBuilder(io);

            return tc;
        }

        /// <summary>
        /// Returns a date value from year, month and day.
        /// </summary>
        public static DateValue CreateDate(int year, int month, int day) {
            // Tag 1 marks a date-only value, which FormatObject formats with dateFormat.
            DateValue tm = new DateValue(year, month, day);
            tm.SetTag(1);
            return tm;
        }

        /// <summary>
        /// Returns a time value from hour, minute, second and millisecond.
        /// </summary>
        public static DateValue CreateTime(int hour, int minute, int second, int millisecond) {
            // Hours wrap at 24 and whole days are added after construction, so hour 27 gives 03:00
            // on the day after the fixed anchor day.
            DateValue tm = new DateValue(1970, 1, 1, hour % 24, minute, second, millisecond);
            tm.AddDays(hour / 24);
            // Tag 2 marks a time value, which FormatObject formats with timeFormat.
            tm.SetTag(2);
            return tm;
        }

        /// <summary>
        /// A shared, mutable template for new converters; its settings reach new instances only
        /// through the fields that Clone copies.
        /// </summary>
        public static ConnectionTypeConverter Default;

        // Fields ------------------------------------------------------------

        /// <summary>
        /// Output dates as GMT.
        /// </summary>
        private bool reportGmtTime = false;

        /// <summary>
        /// Converts datetimes to GMT.
        /// </summary>
        private bool convertToGmt = false;

        /// <summary>
        /// The preferred date and time formats to use to parse dates which can not be parsed by DateTime.Parse().
        /// </summary>
        private string[] preferredDateFormats = new String[0];

        /// <summary>
        /// Ticks of the base day for time values; -1 means unset, and GetTimeTicks replaces it with
        /// the Unix epoch ticks on first use.
        /// </summary>
        private long emptyDateTicks = -1;

        /// <summary>
        /// Passed as the suffix flag to ParseTimeOfDay and, in CreateFromOptions, inverted into the
        /// builder options.
        /// </summary>
        private bool useTimeZone = true;

        /// <summary>
        /// Treats date values as GMT dates.
        /// </summary>
        private bool useGmtForDates;

        /// <summary>
        /// Appends trailing zeros to decimal values up to the scale.
        /// </summary>
        private bool appendZeroSuffixToDecimal = true;

        /// <summary>
        /// Options passed to TimeBase.b when ParseTimestamp reads MIROREL times.
        /// </summary>
        private TimeBase.NetDateOptions dateTimeBuilder;

        /// <summary>
        /// Replaces invalid types and zero-length strings with null.
        /// </summary>
        private bool replaceInvalidTypesWithNull = false;

        /// <summary>
        /// Replaces invalid dates with null.
        /// </summary>
        private bool replaceInvalidDatesWithNull = false;

        /// <summary>
        /// The .NET date format.
        /// </summary>
        private bool preferNetDateFormat;

        /// <summary>
        /// The format of date time values.
        /// </summary>
        private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

        /// <summary>
        /// The format of date values.
        /// </summary>
        private string dateFormat;

        /// <summary>
        /// The format of time values.
        /// </summary>
        private string timeFormat;

        /// <summary>
        /// The binary data format.
        /// </summary>
        private string binaryDataFormat;

        /// <summary>
        /// The culture used for all number and date parsing and for float, double and date
        /// formatting; Default sets it to the invariant culture.
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// The scale value.
        /// </summary>
        private int timestampScale = 3;

        /// <summary>
        /// Assigned once, by the static constructor.
        /// </summary>
        private static CultureInfo invariantCulture;

        /// <summary>
        /// Only Legacy and Local enable ParseDateTime's time zone guess for short texts.
        /// </summary>
        private DateHandling dateHandling = DateHandling.Local;

        /// <summary>
        /// When true, FormatWithPattern writes booleans as 0 or 1 instead of their ToString text.
        /// </summary>
        private bool booleanAsBit = false;

        /// <summary>
        /// Use invariant number strings.
        /// </summary>
        private bool invariantDecimalString;

        /// <summary>
        /// 0 means none, 1 means TIMETICKS and 2 means UNIXMILIS; SetPreferredDateFormats derives
        /// it and ParseTimestamp reads it.
        /// </summary>
        private int numericDateType = 0;

        /// <summary>
        /// Parse timestamp values as MIROREL times.
        /// </summary>
        private bool useMirorelTime;

        /// <summary>
        /// When true, ParseDecimal never pads a value up to the requested scale; rounding down to a
        /// smaller scale still happens.
        /// </summary>
        private bool skipDecimalScaling;

        /// <summary>
        /// Passed through to DateValue.ParseAnyFormat in ParseDateTime.
        /// </summary>
        private bool checkNumericDateRanges;

        /// <summary>
        /// ParseDecimal builds this on first need; entry n is the one used when a value lacks n
        /// digits of scale, for n from 0 to 28.
        /// </summary>
        private decimal[] powersOfTen;

        // Constructors ------------------------------------------------------

        private ConnectionTypeConverter() {
            // Instance defaults come from global configuration, read on every construction,
            // including the one inside Clone.
            this.useGmtForDates = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.UseGMTForDates, false);
            this.useTimeZone = true;
            this.dateTimeBuilder = TimeBase.H();
            // binaryDataFormat decides which branch ParseBinary takes; Clone then overwrites it
            // with the source converter's value.
            this.binaryDataFormat = ConfigHost.ConfigSource.GetConfigAsString(DbOptions.BinaryDataFormat, "BASE64");
        }

        // Methods -----------------------------------------------------------

        /// <summary>
        /// Clones this converter.
        /// </summary>
        public ConnectionTypeConverter Clone() {
            // The constructor runs again here, so fields not copied below keep the values the
            // constructor and field initializers give them, not the source's values.
            ConnectionTypeConverter tc = new ConnectionTypeConverter();
            tc.reportGmtTime = this.reportGmtTime;
            tc.useTimeZone = this.useTimeZone;
            tc.dateTimeBuilder = this.dateTimeBuilder;
            tc.convertToGmt = this.convertToGmt;
            // The array is shared, not copied, so both converters see later changes to its
            // elements; numericDateType is copied separately to stay in step with it.
            tc.preferredDateFormats = this.preferredDateFormats;
            tc.culture = this.culture;
            tc.replaceInvalidDatesWithNull = this.replaceInvalidDatesWithNull;
            tc.replaceInvalidTypesWithNull = this.replaceInvalidTypesWithNull;
            tc.dateTimeFormat = this.dateTimeFormat;
            tc.binaryDataFormat = this.binaryDataFormat;
            tc.dateHandling = this.dateHandling;
            tc.booleanAsBit = this.booleanAsBit;
            tc.emptyDateTicks = this.emptyDateTicks;
            tc.numericDateType = this.numericDateType;
            return tc;
        }

        /// <summary>
        /// True to treat date values as GMT dates.
        /// </summary>
        public void SetUseGmtForDates(bool value) {
            this.useGmtForDates = value;
        }
        /// <summary>
        /// True to use the time zone for time values.
        /// </summary>
        public void SetUseTimeZone(bool value) {
            this.useTimeZone = value;
        }
        /// <summary>
        /// True to report times as GMT.
        /// </summary>
        public void SetReportGmtTime(bool value) {
            this.reportGmtTime = value;
        }

        public void SetConvertToGmt(bool value) {
            this.convertToGmt = value;
        }

        /// <summary>
        /// True to replace invalid dates with null values.
        /// </summary>
        public void SetReplaceInvalidDatesWithNull(bool value) {
            this.replaceInvalidDatesWithNull = value;
        }

        /// <summary>
        /// True to parse timestamp values as MIROREL times.
        /// </summary>
        public void SetUseMirorelTime(bool value) {
            this.useMirorelTime = value;
        }

        /// <summary>
        /// True to check numeric dates against the allowed date ranges.
        /// </summary>
        public void SetCheckNumericDateRanges(bool value) {
            this.checkNumericDateRanges = value;
        }

        /// <summary>
        /// Sets the options used to parse time values.
        /// </summary>
        public void SetDateTimeBuilder(TimeBase.NetDateOptions value) {
            this.dateTimeBuilder = value;
        }

        /// <summary>
        /// True to replace invalid types with null values.
        /// </summary>
        public void SetReplaceInvalidTypesWithNull(bool value) {
            this.replaceInvalidTypesWithNull = value;
        }

        /// <summary>
        /// Defines the preferred date and time formats to use to parse dates which can not be parsed by DateTime.Parse().
        /// </summary>
        public void SetPreferredDateFormats(string[] value) {
            this.preferredDateFormats = value;
            // Resetting first means a null list, or one without a numeric marker, turns numeric
            // timestamp parsing off.
            this.numericDateType = 0;
            if (value != null) {
                // The first marker found wins: {"yyyyMMdd", "UNIXMILIS", "TIMETICKS"} gives 2. The
                // comparison is exact and case-sensitive, so "timeticks" is not a marker.
                for (int i = 0; i < value.Length; i++) {
                    if ("TIMETICKS".Equals(value[i])) {
                        this.numericDateType = 1;
                        break;
                    } else if ("UNIXMILIS".Equals(value[i])) {
                        this.numericDateType = 2;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// True to use the NET DateTime format.
        /// </summary>
        public void SetPreferNetDateFormat(bool value) {
            this.preferNetDateFormat = value;
        }

        /// <summary>
        /// The format of date time values.
        /// </summary>
        public void SetDateTimeFormat(string value) {
            this.dateTimeFormat = value;
        }

        /// <summary>
        /// The format of date values.
        /// </summary>
        public void SetDateFormat(string value) {
            this.dateFormat = value;
        }

        /// <summary>
        /// The format of time values.
        /// </summary>
        public void SetTimeFormat(string value) {
            this.timeFormat = value;
        }

        /// <summary>
        /// Sets the scale value for timestamps.
        /// </summary>
        public void SetTimestampScale(int value) {
            this.timestampScale = value;
        }

        /// <summary>
        /// Sets the value to use for the Empty Date Value.
        /// </summary>
        public void SetEmptyDateValue(string value) {
            // ParseEmptyDateValue yields -1 for unusable text, which GetTimeTicks treats as unset.
            this.emptyDateTicks = ParseEmptyDateValue(value);
        }

        public void SetDateHandling(DateHandling value) {
            this.dateHandling = value;
        }

        public void SetCulture(CultureInfo value) {
            this.culture = value;
        }

        /// <summary>
        /// True to output boolean values as 1 or 0.
        /// </summary>
        public void SetBooleanAsBit(bool value) {
            this.booleanAsBit = value;
        }

        /// <summary>
        /// True to use invariant number strings.
        /// </summary>
        public void SetInvariantDecimalString(bool value) {
            this.invariantDecimalString = value;
        }

        public void SetSkipDecimalScaling(bool value) {
            this.skipDecimalScaling = value;
        }

        /// <summary>
        /// True to append trailing zeros to decimal values up to the requested scale.
        /// Default is true.
        /// </summary>
        public void SetAppendZeroSuffixToDecimal(bool value) {
            this.appendZeroSuffixToDecimal = value;
        }


        /// <summary>
        /// Converts the specified source data inside format type and returns an object of the specified target type. 
        /// </summary>
        public object ConvertValue(string data, int type, int scale) {
            // reportGmtTime becomes the tz argument that ParseDateTime passes on to the date
            // parsers for datetime codes.
            return ConvertByTypeCode(data, type, scale, this.reportGmtTime);
        }

        /// <summary>
        /// Converts the specified source data inside format type and returns an object of the specified target type. 
        /// </summary>
        public object ConvertByTypeCode(string data, int type, int scale, bool useTimezone) {
            // Code 16 returns the text unchanged before the null and empty checks, so empty text
            // stays empty even when replaceInvalidTypesWithNull is set.
            if (type == 16) {
                return data;
            }

            // Null always gives null. Empty text gives null only with replaceInvalidTypesWithNull;
            // otherwise it reaches the parsers, where the numeric ones return 0 and the date and
            // timestamp ones return null.
            if (data == null || this.replaceInvalidTypesWithNull && "".Equals(data)) {
                return null;
            }

            object o = null;

            try {
                switch (type) {
                    // Unsigned codes parse as the matching signed type and cast back. For code 18,
                    // "65535" fails short.TryParse, becomes -1 through ushort.Parse, and the cast
                    // to ushort restores 65535, relying on C#'s default unchecked casts.
                    case 14:
                        o = (sbyte)ParseByte(data);
                        break;
                    case 18:
                        o = (ushort)ParseShort(data);
                        break;
                    case 19:
                        o = (uint)ParseInt(data);
                        break;
                    case 20:
                        o = (ulong)ParseLong(data);
                        break;
                    case 2:
                        o = ParseByte(data);
                        break;
                    case 10:
                        o = ParseShort(data);
                        break;
                    case 11:
                        o = ParseInt(data);
                        break;
                    case 12:
                        o = ParseLong(data);
                        break;
                    case 3:
                        o = ParseBool(data);
                        break;
                    case 7:
                    // Codes 7 and 21 both produce decimal values with the same scale handling.
                    case 21:
                        o = ParseDecimal(data, scale);
                        break;
                    case 8:
                        o = ParseDouble(data, scale);
                        break;
                    case 15:
                        o = ParseFloat(data, scale);
                        break;
                    case 5://date
                        // Date-only parsing always passes false as the time zone flag and tags the
                        // result 1.
                        try {
                            o = ParseDateValue(data, false, this.preferredDateFormats, true);
                        } catch (ProviderException tu) {
                            throw new ProviderException("", ErrorFactory2.b("Error parsing date value [{0}].", new object[] { data, tu }));
                        }
                        break;
                    case 6://datetime
                        try {
                            // convertToGmt converts only parsed datetimes of code 6, not dates or
                            // timestamps.
                            o = ParseDateValue(data, useTimezone, this.preferredDateFormats, false);
                            if (convertToGmt && o != null) {
                                o = ((DateValue)o).ToUtc();
                            }
                        } catch (ProviderException tu) {
                            throw new ProviderException("", ErrorFactory2.b("Error parsing date value [{0}].", new object[] { data }), tu);
                        }
                        break;
                    case 17://timestamp
                        // The result is a TimeBase or a tag-2 DateValue, depending on
                        // useMirorelTime.
                        o = ParseTimestamp(data);
                        break;
                    case 1001://Type
                        o = ParseType(data);
                        break;

                    case 1://Binary
                        o = ParseBinary(data);
                        break;
                    case 9://Guid
                        o = ParseGuid(data);
                        break;

                    default:
                        // Unknown codes never throw: the text is returned as it is unless
                        // replaceInvalidDatesWithNull is set.
                        if (this.replaceInvalidDatesWithNull) {
                            o = null;
                        } else {
                            o = data;
                        }
                        break;
                }
            } catch (Exception e) {
                // Any failure, including a ProviderException from the date branches, becomes null
                // when replaceInvalidTypesWithNull is set. Otherwise ProviderExceptions pass
                // through, and other exceptions, such as OverflowException from the integer
                // parsers, are wrapped.
                if (this.replaceInvalidTypesWithNull) {
                    return null;
                }
                if (e is ProviderException) {
                    throw;
                } else {
                    throw new ProviderException("CoreTypeConverter", StringUtil2.QA(e), e);
                }
            }

            return o;
        }

        /// <summary>
        /// Converts any object from this formatter's storage format to a string using the current connection's
        /// string date and time formats.
        /// </summary>
        public string FormatObject(object data) {
            // Starts from dateTimeFormat and switches to dateFormat for tag 1 or timeFormat for
            // tag 2; when StringUtil2.ge accepts the chosen field, dateTimeFormat is kept.
            string uE = this.dateTimeFormat;
            if (data is DateValue) {
                int type = ((DateValue)data).GetTag();
                if (type == 1) {
                    if (!StringUtil2.ge(this.dateFormat)) {
                        uE = this.dateFormat;
                    }
                } else if (type == 2) {
                    if (!StringUtil2.ge(this.timeFormat)){
                        uE = this.timeFormat;
                    }
                }
            } else if (data is TimeBase) {
                // TimeBase values pick timeFormat under the same check used for tag-2 dates.
                if (!StringUtil2.ge(this.timeFormat)) {
                    uE = this.timeFormat;
                }
            }
            return this.FormatWithPattern(data, uE);
        }

        /// <summary>
        /// Converts any object from this formatter's storage format to a string.
        /// </summary>
        public string FormatWithPattern(object data, string df) {
            // Null and DBNull both format as null, so callers cannot tell them apart from the
            // result.
            if (data == null) {
                return null;
            }

            if (data == DBNull.Value) {
                return null;
            }

            if (data is decimal) {
                // Only decimals honour invariantDecimalString; doubles and floats below always use
                // the converter's culture.
                IFormatProvider fp = this.invariantDecimalString ? invariantCulture.NumberFormat : this.culture.NumberFormat;
                return ((IFormattable)data).ToString(null, fp);
            } else if (data is float || data is double) {
                IFormatProvider fp = this.culture.NumberFormat;
                return ((IFormattable)data).ToString(null, fp);
            } else if (data is DateValue) {
                DateValue ct = (DateValue)data;
                // Only tag-0 datetimes are shifted to UTC; dates and times keep their stored
                // value.
                if (this.convertToGmt && ct.GetTag() == 0) {
                    DateValue ut = ct.ToUtc();
                    // The loop finds where a trailing run of 'z' or 'Z' begins. For the default
                    // 28-character pattern "yyyy-MM-dd'T'HH:mm:ss.fffzzz", ad ends at 25; when the
                    // pattern has no trailing z, it stays -1.
                    int ad = -1;
                    for (int i = df.Length - 1; i >= 0; i--) {
                        char c = df[i];
                        if (c != 'Z' && c != 'z') {
                            break;
                        }
                        ad = i;
                    }
                    // The offset letters are kept out of the pattern given to FormatInCulture;
                    // instead the literal +00:00 is appended afterwards, because the value is now
                    // UTC.
                    string a = ad > -1 ? StringHelper.e(df, 0, ad) : df;

                    string t = ut.FormatInCulture(a, false, this.culture);
                    if (ad != -1) {
                        t += "+00:00";
                    }
                    return t;
                }
                return ct.FormatInCulture(df, false, this.culture);
            } else if (data is TimeBase) {
                return ((TimeBase)data).ToString();
            } else if (data is bool && booleanAsBit) {
                if (((bool)data) == false) {
                    return "0";
                } else {
                    return "1";
                }
            } else if (data is byte[]) {
                return StringUtil2.oU((byte[])data);
            } else {
                return data.ToString();
            }
        }

        // Static Methods ----------------------------------------------------
        private static bool IsTrue(IDataConnection conn, string name, bool value) {
            // A ProviderException while reading the property falls back to the given default;
            // other exceptions still propagate.
            try {
                return StringUtil2.cS(conn.GetConnectionProperty(name), value);
            } catch (ProviderException) {
                return value;
            }
        }

        /// <summary>
        /// Returns the preferred date format strings for the specified connection. 
        /// Values are used in priority order.
        /// </summary>
        private static string[] GetPreferredDateFormats(IDataContext conn) {
            // Formats from the PreferredDateFormats connection property are written before the
            // option's entries, which matters because the list is tried in order.
            string[] df = conn.GetStringArrayOption(DbOptions.PreferredDateFormats, new String[0]);
            string s = conn.GetConnectionProperty("PreferredDateFormats");

            TextBuilder sb = new TextBuilder();
            sb.oS(s == null ? "" : s);

            for (int i = 0; i < df.Length; i++) {
                if (sb.P() > 0 && sb.L(sb.P() - 1) != ';') {
                    sb.oS(";");
                }
                sb.oS(df[i]);
            }

            // When sb.P() is 0 the method returns null instead of an array, which
            // SetPreferredDateFormats accepts.
            return sb.P() == 0 ? null : StringUtil2.SG(sb.ToString(), ";");
        }

        private static int GetIntProperty(IDataConnection conn, string property, int def) {
            try {
                return StringUtil2.z(conn.GetConnectionProperty(property), def);
            } catch (ProviderException) {
                return def;
            }
        }

        private int ParseInt(string data) {
            // Null or empty text means 0, not an error.
            if (data == null || data.Equals("")) {
                return 0;
            }
            try {
                int iv;
                // Three attempts in order: int; uint, cast so "4294967295" gives -1; then any
                // decimal form, rounded by Convert.ToInt32, which sends halves to the even
                // neighbour ("2.5" gives 2, "3.5" gives 4).
                if (int.TryParse(data, NumberStyles.Integer, this.culture, out iv)) {
                    return iv;
                }

                uint uit;
                if (uint.TryParse(data, NumberStyles.Integer, this.culture, out uit)) {
                    return (int)uit;
                }

                return Convert.ToInt32(Decimal.Parse(data, NumberStyles.Any, this.culture));
            } catch (Exception e) {
                // Decimal.Parse throws FormatException for text such as "true", which lands here;
                // text that StringUtil2.ch matches against "true" or "false" maps to 1 or 0. Other
                // FormatExceptions become parse errors, while OverflowException, as for "1e20", is
                // rethrown for ConvertByTypeCode to wrap.
                if (StringUtil2.ch(data,"true")) {
                    return 1;
                } else if (StringUtil2.ch(data,"false")) {
                    return 0;
                } else if (e is FormatException) {
                    throw ErrorFactory2.d("ParseException", "Error parsing int value [{0}].", new object[] { data });
                } else {
                    throw;
                }
            }
        }

        private long ParseLong(string data) {
            if (data == null || data.Equals("")) {
                return 0;
            }

            long llv;
            // Every step here is a TryParse, so failures end at the explicit throw at the bottom,
            // apart from Convert.ToInt64 overflowing.
            if (long.TryParse(data, NumberStyles.Integer, this.culture, out llv)) {
                return llv;
            }

            ulong ul;
            if(ulong.TryParse(data, NumberStyles.Integer, this.culture, out ul)) {
                // Values above long.MaxValue wrap to negatives: "18446744073709551615" gives -1.
                return (long)ul;
            }

            double d;
            // A double is accepted only without a fractional part, so "12.0" gives 12 while "12.5"
            // falls through. NumberStyles.Number allows separators and a sign but no exponent. A
            // whole 21-digit number fails both integer parses and makes Convert.ToInt64 throw
            // OverflowException.
            if (double.TryParse(data, NumberStyles.Number, culture, out d) && d % 1 == 0) {
                return Convert.ToInt64(d);
            }

            if (StringUtil2.ch(data,"true")) {
                return 1;
            } else if (StringUtil2.ch(data,"false")) {
                return 0;
            } else {
                throw ErrorFactory2.d("ParseException", "Error parsing long value [{0}].", new object[] { data });
            }
        }

        private bool ParseBool(string data) {
            return StringUtil2.cS(data, false);
        }

        private decimal ParseDecimal(string data, int scale) {
            if (data != null) {
                // Trimming before the empty check makes all-blank text give zero as well.
                data = data.Trim();
            }
            if (data == null || data.Equals("")) {
                return decimal.Zero;
            }

            // basic caps the rounding digits at 28, the most a decimal can hold; Math.Round
            // rejects more than that.
            int basic = Math.Min(scale, 28);

            decimal bd = new decimal();
            // NumberStyles.Any also accepts currency symbols, thousands separators, exponents and
            // parentheses of the converter's culture.
            if (!decimal.TryParse(data, NumberStyles.Any, this.culture, out bd)) {
                if (StringUtil2.ch(data,"true")) {
                    bd = decimal.One;
                } else if (StringUtil2.ch(data,"false")) {
                    bd = decimal.Zero;
                } else {
                    throw ErrorFactory2.d("ParseException", "Error parsing decimal value [{0}].", new object[] { data });
                }
            }

            // A scale of 0 or less leaves the value as parsed. Extra digits are rounded with
            // Math.Round's default to-even rule ("1.235" at scale 2 gives 1.24, "1.225" gives
            // 1.22). Missing digits are padded unless skipDecimalScaling is set or
            // appendZeroSuffixToDecimal is cleared.
            if (scale > 0) {
                int bdScale = GetScale(bd);
                if (bdScale > scale) {
                    bd = Math.Round(bd, basic);
                } else if (bdScale < scale && !this.skipDecimalScaling && this.appendZeroSuffixToDecimal) {
                    // Padding is refused for scales above 28, since a decimal cannot hold more
                    // digits; rounding needs no such check because basic already caps it.
                    if (scale > 28) {
                        throw ErrorFactory2.d("Converter", "The scale value should be less than or equal to {0}.", new object[] { 28 });
                    }
                    if (powersOfTen == null) {
                        this.powersOfTen = CreatePowersOfTen();
                    }
                    // exp counts the missing digits: "1.5" (scale 1) at requested scale 4 uses
                    // entry 3. Because the scale is at most 28 and bdScale at least 0, exp stays
                    // within the table's 29 entries.
                    int exp = scale - bdScale;
                    bd *= powersOfTen[exp];
                }
            }

            return bd;
        }

        private int GetScale(decimal d) {
            // Bits 16 to 23 of the fourth element returned by decimal.GetBits hold the scale, 0 to
            // 28; 1.50m gives 2.
            return (Decimal.GetBits(d)[3] >> 16) & 0x7F;
        }

        private decimal[] CreatePowersOfTen() {
            // Entry n is the one ParseDecimal multiplies by to raise a value's scale by n digits;
            // each converter builds the table on its own, and Clone does not copy it.
            return new decimal[] { decimal.One,
                new decimal(10, 0, 0, false, (byte)1),
                new decimal(100, 0, 0, false, (byte)2),
                new decimal(1000, 0, 0, false, (byte)3),
                new decimal(10000, 0, 0, false, (byte)4),
                new decimal(100000, 0, 0, false, (byte)5),
                new decimal(1000000, 0, 0, false, (byte)6),
                new decimal(10000000, 0, 0, false, (byte)7),
                new decimal(100000000, 0, 0, false, (byte)8),
                new decimal(1000000000, 0, 0, false, (byte)9),
                new decimal(1410065408, 2, 0, false, (byte)10),
                new decimal(1215752192, 23, 0, false, (byte)11),
                new decimal(-727379968, 232, 0, false, (byte)12),
                new decimal(1316134912, 2328, 0, false, (byte)13),
                new decimal(276447232, 23283, 0, false, (byte)14),
                new decimal(-1530494976, 232830, 0, false, (byte)15),
                new decimal(1874919424, 2328306, 0, false, (byte)16),
                new decimal(1569325056, 23283064, 0, false, (byte)17),
                new decimal(-1486618624, 232830643, 0, false, (byte)18),
                new decimal(-1981284352, -1966660860, 0, false, (byte)19),
                new decimal(1661992960, 1808227885, 5, false, (byte)20),
                new decimal(-559939584, 902409669, 54, false, (byte)21),
                new decimal(-1304428544, 434162106, 542, false, (byte)22),
                new decimal(-159383552, 46653770, 5421, false, (byte)23),
                new decimal(-1593835520, 466537709, 54210, false, (byte)24),
                new decimal(1241513984, 370409800, 542101, false, (byte)25),
                new decimal(-469762048, -590869294, 5421010, false, (byte)26),
                new decimal(-402653184, -1613725636, 54210108, false, (byte)27),
                new decimal(268435456, 1042612833, 542101086, false, (byte)28)
            };
        }

        private System.Type ParseType(string data) {
            // Numeric text goes to DataTypeSizing.gh, and any other non-empty text yields
            // typeof(string); this int.TryParse uses the current culture, not this.culture.
            if (data == null || data.Equals("")) {
                return null;
            }
            int i;
            if (int.TryParse(data, out i)) {
                return DataTypeSizing.gh(i);
            }

            return typeof(string);
        }

        private double ParseDouble(string data, int scale) {
            if (data == null || data.Equals("")) {
                return 0;
            }
            try {
                double d = 0;
                // Throwing inside the try sends the text into the catch, which still tests it
                // against "true" and "false".
                if (!double.TryParse(data, NumberStyles.Any, this.culture, out d)) {
                    throw ErrorFactory2.d("ParseException", "Error parsing double value [{0}].", new object[] { data });
                }
                // A scale of 0 or less returns the full value; otherwise the digits are clamped to
                // 15, the most Math.Round(double, int) accepts, so "3.14159" at scale 2 gives
                // 3.14.
                if (scale <= 0) {
                    return d;
                }
                return Math.Round(d, Math.Min(Math.Max(0, scale), 15));
            } catch (Exception e) {
                if (StringUtil2.ch(data,"true")) {
                    return 1;
                } else if (StringUtil2.ch(data,"false")) {
                    return 0;
                } else if (e is FormatException) {
                    throw ErrorFactory2.d("ParseException", "Error parsing double value [{0}].", new object[] { data });
                } else {
                    throw;
                }
            }
        }

        private float ParseFloat(string data, int scale) {
            if (data == null || data.Equals("")) {
                return 0;
            }

            try {

                float f;
                // Same flow as ParseDouble, but the rounding digits are clamped to 7, and the
                // float is rounded as a double and then narrowed back.
                if (!float.TryParse(data, NumberStyles.Any, this.culture, out f)) {
                    throw ErrorFactory2.d("ParseException", "Error parsing float value [{0}].", new object[] { data });
                }
                if (scale <= 0) {
                    return f;
                }
                return (float)Math.Round(f, Math.Min(Math.Max(0, scale), 7));
            } catch (Exception e) {
                if (StringUtil2.ch(data,"true")) {
                    return 1;
                } else if (StringUtil2.ch(data,"false")) {
                    return 0;
                } else if (e is FormatException) {
                    throw ErrorFactory2.d("ParseException", "Error parsing float value [{0}].", new object[] { data });
                } else {
                    throw;
                }
            }
        }

        private short ParseShort(string data) {
            if (data == null || data.Equals("")) {
                return 0;
            }
            try {
                short sv;
                // Values above short.MaxValue but within the ushort range wrap: "40000" gives
                // -25536. "70000" makes ushort.Parse throw OverflowException, which the catch
                // rethrows.
                if (short.TryParse(data, NumberStyles.Integer, this.culture, out sv)) {
                    return sv;
                }

                return (short)ushort.Parse(data, NumberStyles.Integer, this.culture);
            } catch (Exception e) {
                if (StringUtil2.ch(data,"true")) {
                    return 1;
                } else if (StringUtil2.ch(data,"false")) {
                    return 0;
                } else if (e is FormatException) {
                    throw ErrorFactory2.d("ParseException", "Error parsing short value [{0}].", new object[] { data, e });
                } else {
                    throw;
                }
            }
        }

        private byte ParseByte(string data) {
            // Null or empty text gives 0 before StringUtil2.m is called with a default of 0 and
            // the culture.
            if (data == null || data.Equals("")) {
                return 0;
            }
            return StringUtil2.m(data, 0, this.culture);
        }

        private DateValue ParseDateValue(string data, bool useTimezone, string[] pdf, bool date) {
            // Empty text gives null, so ConvertByTypeCode returns null for empty date or datetime
            // text.
            if (data == null || data.Equals("")) {
                return null;
            }
            DateValue ts = ParseDateTime(data.ToString(), useTimezone, pdf, date);
            // The tag records the kind of value for FormatObject: 1 for date-only, 0 for datetime.
            if (date) {
                ts.SetTag(1);
            } else {
                ts.SetTag(0);
            }

            // Datetimes are trimmed, not rounded, to timestampScale fractional digits when it is
            // 0, 1 or 2. At scale 1, 456 ms leaves a remainder of 456 % 100 = 56, so 400 ms stays;
            // at scale 0 all milliseconds go.
            if (!date && this.timestampScale > -1 && this.timestampScale < 3) {
                int remainder = ts.GetMillisecond() % (int)Math.Pow(10, 3 - this.timestampScale);

                ts.AddMilliseconds(0 - remainder);
            }

            return ts;
        }

        private Object ParseTimestamp(string data) {
            if (data == null || data.Equals("")) {
                return null;
            } else if (this.useMirorelTime) {
                TimeBase xr = null;
                // Each parser runs only if the previous one found nothing, and every exception is
                // swallowed so the next form is tried; numeric forms come first only when a
                // TIMETICKS or UNIXMILIS marker was among the preferred formats.
                if (numericDateType != 0) {
                    try {
                        xr = ParseNumericTime(data, this.numericDateType);

                    } catch (Exception) {
                    }
                }
                if(xr == null) {
                    //check standard formats
                    try {
                        // The second attempt is TimeBase.b with the builder options, and the third
                        // is a duration such as PT1H30M.
                        xr = TimeBase.b(data, this.dateTimeBuilder);
                    } catch (Exception) {
                    }
                }

                if (xr == null) {
                    //check custom formats
                    try {
                        xr = ParseDurationTime(data);
                    } catch (Exception) {
                    }
                }

                // The caller sees a parse error only when all attempts fail, and it carries the
                // original text.
                if (xr == null) {
                    throw ErrorFactory2.d("ParseException", "Error parsing date value [{0}].", new Object[] { data });
                }
                return xr;
            } else {
                // Without MIROREL time the result is a DateValue anchored on GetTimeTicks() and tagged
                // 2, so FormatObject later picks the time format for it.
                DateValue xc = null;
                if (numericDateType != 0) {
                    try {
                        // Numeric ticks are offset from GetTimeTicks, the empty-date base, so a
                        // tick count becomes a time on that base day.
                        xc = ParseNumericDate(data, GetTimeTicks(), this.numericDateType);
                    } catch (Exception) {
                    }
                }

                if (xc == null) {
                    try {
                        // this.useTimeZone becomes ParseTimeOfDay's suffix flag: when it is false,
                        // an AM/PM or offset suffix is read but not applied.
                        xc = ParseTimeOfDay(data, GetTimeTicks(), this.useTimeZone);
                    } catch (Exception) {
                    }
                }
                if (xc == null) {
                    try {
                        xc = ParseDurationDate(data, GetTimeTicks());
                    } catch (Exception) {
                    }
                }

                if (xc == null) {
                    throw ErrorFactory2.d("ParseException", "Error parsing date value [{0}].", new Object[] { data });
                }
                xc.SetTag(2);
                return xc;
            }
        }

        private byte[] ParseBinary(string data) {
            // Null passes through, though ConvertByTypeCode returns earlier for null and never
            // sends it here.
            if (data == null) {
                return null;
            }
            // The branch depends on binaryDataFormat from configuration: BASE64 and HEXTEXT,
            // compared through StringUtil2.ch, each have their own conversion, and any other value
            // takes the last branch.
            if (StringUtil2.ch("BASE64", this.binaryDataFormat)) {
                //base64
                return StringUtil2.oR(data);
            } else if (StringUtil2.ch("HEXTEXT", this.binaryDataFormat)) {
                return StringUtil2.ok(StringUtil2.QS(data, "ISO-8859-1"));
            } else {
                //hex or ascii
                return StringUtil2.QS(data, "ISO-8859-1");
            }
        }

        public System.Guid ParseGuid(string data) {
            // new Guid(string) throws FormatException for malformed text; ConvertByTypeCode wraps
            // it in a ProviderException, or returns null when replaceInvalidTypesWithNull is set.
            return new System.Guid(data);
        }
        // Datetime parsing -------------------------------------------------

        /// <summary>
        /// Returns a date-time from the specified string.
        /// </summary>
        private DateValue ParseDateTime(string s, bool tz, string[] pdf, bool date) {
            DateValue cdt = null;
            DateValue d = DateValue.GetCurrent();

            // Try to make a good guess as to which timezone the user specified a date in without an offset
            if (useGmtForDates) {
                // Applies only under Legacy or Local handling and only to texts of at most 10
                // characters with no ':', such as yyyy-MM-dd, which are then parsed with tz forced
                // on; CreateFromOptions sets Source, so its converters skip this step.
                if (dateHandling == DateHandling.Legacy || dateHandling == DateHandling.Local) {
                    if (!StringUtil2.ge(s) && s.Length <= 10 && s.IndexOf(':') == -1) {
                        tz = true;
                    }
                }
            }

            // Try to parse the dates using our usual method
            try {
                cdt = d.ParseAnyFormat(s, pdf, tz, true, true, this.culture, date, this.checkNumericDateRanges);
            }
            catch (Exception) {
                // Fallback: the text is passed through StripTimeZone to DateTime.TryParse, and
                // only 23:59:59 on the last day of year 9999 is accepted; anything else rethrows
                // the original exception. With tz set, ToUniversalTime treats an unspecified kind
                // as local time.
                DateTime rt;
                if (DateTime.TryParse(StripTimeZone(s), this.culture, DateTimeStyles.None, out rt)) {
                    if (rt.Year == 9999 && rt.Month == 12 && rt.Day == 31 && rt.Hour == 23 && rt.Minute == 59 && rt.Second == 59) {
                        if (tz) {
                            return new DateValue(rt.ToUniversalTime());
                        } else {
                            return new DateValue(rt);
                        }
                    }
                }
                throw;
            }

            // A null result from ParseAnyFormat, without an exception, sends the text, the tz flag
            // and the culture on to ParseWithFallbacks.
            if (cdt == null) {
                cdt = d.ParseWithFallbacks(s, tz, this.culture);
            }

            return cdt;
        }

        /// <summary>
        /// Gets the default date ticks used as the base for time values.
        /// </summary>
        public long GetTimeTicks() {
            // The first call with an unset value caches the Unix epoch ticks in the field, so this
            // getter changes state once and later calls return the same base.
            if (this.emptyDateTicks < 0) {
                emptyDateTicks = SqlMetadataHelpers.UnixEpochTicks;
            }
            return this.emptyDateTicks;
        }

        private static long ParseEmptyDateValue(string value) {
            // Only text that parses as MMM/dd/yyyy gives ticks; text that StringUtil2.ge accepts
            // and text that fails to parse both give -1, the unset marker.
            if(StringUtil2.ge(value)) {
                return -1;
            } else {
                try {
                    return DateValue.ParseFormat(value, "MMM/dd/yyyy").GetTicks();
                } catch (ProviderException) {
                    return -1;
                }
            }
            
        }

        /// <summary>
        /// Returns a new date value for the specified string with the given offset.
        /// </summary>
        /// <param name="s">The string to parse</param>
        /// <param name="off">The offset</param>
        /// <param name="date">True to apply an AM/PM or time zone suffix of the specified string</param>
        public static DateValue ParseTimeOfDay(string s, long off, bool date) {
            // Text that StringUtil2.ge accepts gives the smallest DateValue, and off is ignored.
            if (StringUtil2.ge(s)) {
                return new DateValue(1, 1, 1, 0, 0, 0, 0);
            }

            //split according to our allowed formats
            //yyyy-MM-dd HH:mm:ss.fff-+hh:mm[ PM|AM]
            //yyyy-MM-dd HH:mm-+hh:mm[ PM|AM] 
            //HH:mm:ss.fff-+hh:mm[ PM|AM]
            //HH:mm-+hh:mm[ PM|AM]
            int len = s.Length;
            int ix = 0;

            //split the time
            int co = s.IndexOf(':');
            // co is the first ':' and closes the hour field; text without any ':' is rejected.
            if (co == -1) {
                throw ErrorFactory2.d("ParseException", "Error parsing date value [{0}].", new object[] { s });
            }
            ix = co + 1;

            int period = s.IndexOf('.');
            // A '.' counts as a day separator only before the first ':', so "1.02:00" keeps period
            // = 1 and later adds 24 hours; a '.' after it is found again by the scan below as the
            // fraction point.
            if (period > co) {
                period = -1;
            }

            int co2 = s.IndexOf(':', ix);
            if (co2 > -1) {
                ix = co2 + 1;
            }

            int period2 = -1;
            int sub = -1;
            // The scan starts after the last ':' found, walks over digits and '.', and stops at
            // the first other character, which marks the end of the time part.
            while (ix < len) {
                char next = s[ix];
                if (next == '.') {
                    period2 = ix;
                } else if (next == ' ' || (next < '0' || next > '9')) {
                    break;
                }
                ix++;
            }
            // Without a fraction point, the stop position closes the last field: for "10:30" co2
            // becomes 5 and ends the minutes, and for "10:30:15" period2 becomes 8 and ends the
            // seconds. With a point, sub marks the end of the fraction digits.
            if (period2 == -1) {
                if (co2 == -1) {
                    co2 = ix;
                } else {
                    period2 = ix;
                }
            } else {
                sub = ix;
            }

            // Spaces before a suffix are skipped, a leading '-' or '+' sets gmp, and remainder is
            // set only when characters follow, null otherwise.
            while (ix < len && s[ix] == ' ') {
                ix++;
            }

            char gmp = '+';
            if (ix < len) {
                if (s[ix] == '-') {
                    gmp = '-';
                    ix++;
                } else if (s[ix] == '+') {
                    ix++;
                }
            }

            string remainder;
            if (ix < len) {
                remainder = StringHelper.e(s, ix, len);
            } else {
                remainder = null;
            }

            ix = 0;
            // A 'T' before the first ':' makes the hour start after it, so in text like
            // yyyy-MM-ddTHH:mm only the time is read and off supplies the day.
            int t = s.IndexOf('T');
            if (t > 0 && t < co) {
                ix = t + 1;
            }

            // hh, dd, millis and fraction hold the hour, minute, second and millisecond digits, as
            // the tick factors below show, and dayFraction holds a day count.
            string hh = null;
            string dayFraction = null;
            string dd = null;
            string millis = null;
            string fraction = null;

            if (period > 0) {
                dayFraction = StringHelper.e(s, ix, period);
                ix = period + 1;
            }

            hh = StringHelper.e(s, ix, co);
            ix = co + 1;

            if (co2 > 0) {
                dd = StringHelper.e(s, ix, co2);
                ix = co2 + 1;
            }

            if (period2 > 0) {
                millis = StringHelper.e(s, ix, period2);
                ix = period2 + 1;
            }

            // The fraction is cut or padded to three millisecond digits: "5" becomes 500 and
            // "1234" becomes 123.
            if (sub > 0) {
                fraction = StringHelper.e(s, ix, sub);
                char[] cs = new char[3];
                for (int i = 0; i < 3; i++) {
                    if (i < fraction.Length) {
                        cs[i] = fraction[i];
                    } else {
                        cs[i] = '0';
                    }
                }
                fraction = new string(cs);
            }

            try {
                // Trace for "14:05:09.5+02": co=2, co2=5, period2=8 and sub=10 give hour 14,
                // minute 5, second 9 and 500 ms, and the '+' leaves the rest for the offset step.
                int day = dayFraction == null ? 0 : int.Parse(dayFraction);
                int h = int.Parse(hh) + (day * 24);
                int d = dd == null ? 0 : int.Parse(dd);
                int times = millis == null ? 0 : int.Parse(millis);
                int millisecs = fraction == null ? 0 : int.Parse(fraction);

                // A tick is 100 ns, so an hour is 10,000,000 × 3600 ticks and a millisecond
                // 10,000. Hours wrap at 24 and whole days are added after, so day 1 with hour 2
                // gives h = 26, stored as 02:00 one day after off.
                DateValue ct = new DateValue((((h % 24) * 10000000L * 3600L) + (d * 10000000L * 60L) + (times * 10000000L) + (millisecs * 10000L) + off), false);
                ct.AddDays(h / 24);

                // Suffixes apply only when the flag is true: the pm branch adds 12 hours, am
                // changes nothing, and anything else is read as a UTC offset, with z taken as
                // zero.
                if (date && !StringUtil2.ge(remainder)) {
                    if (StringUtil2.ch("pm", remainder)) {
                        ct.AddHours(12);
                    } else if (!StringUtil2.ch("am", remainder)) {
                        if (StringUtil2.ch("z", remainder)) {
                            remainder = "0000";
                        }

                        remainder = StringUtil2.oT(remainder, ":", "");

                        // More than four characters left after StringUtil2.oT is an error, which
                        // the catch below wraps.
                        if (remainder.Length > 4) {
                            throw ErrorFactory2.d("ParseException", "Error parsing date value [{0}].", new object[] { s });
                        }

                        // An odd digit count gets a leading zero, then the offset is right-padded
                        // with zeros to four digits. Example: "+5" and "+05" become "0500", that is
                        // 5 hours and 0 minutes; "-0530" becomes -5 hours and -30 minutes.
                        if (remainder.Length % 2 == 1) {
                            remainder = "0" + remainder;
                        }
                        char[] cs = new char[4];
                        for (int i = 0; i < 4; i++) {
                            if (i < remainder.Length) {
                                cs[i] = remainder[i];
                            } else {
                                cs[i] = '0';
                            }
                        }
                        remainder = new string(cs);
                        int hours = int.Parse(StringHelper.e(remainder, 0, 2));
                        int minutes = int.Parse(StringHelper.e(remainder, 2, 4));
                        if (gmp == '-') {
                            hours = -hours;
                            minutes = -minutes;
                        }
                        ct = ct.ShiftByOffset(hours, minutes, 0);
                    }
                }

                return ct;
            } catch (Exception e) {
                // Every failure, including int.Parse errors and the explicit parse errors above,
                // leaves as a ProviderException wrapping the cause.
                throw new ProviderException("", ErrorFactory2.b("Error parsing date value [{0}].", new object[] { s }), e);
            }
        }

        private static DateValue ParseNumericDate(string data, long off, int type) {
            long t;
            // NumberStyles.None accepts digits only, with no sign or spaces; any other text
            // returns null so that ParseTimestamp moves on.
            if (!long.TryParse(data, NumberStyles.None, null, out t)) {
                return null;
            }

            // Ticks are added to off, the base day, so "600000000" is 60 seconds after it;
            // UNIXMILIS ignores off and goes through DateValue.FromUnixMilliseconds.
            if (1 == type) {
                //Ticks
                t += off;
                return new DateValue(t, false);
            } else if (2 == type) {
                //Unix millis
                return DateValue.FromUnixMilliseconds(t, true);
            } else {
                return null;
            }
        }

        private static TimeBase ParseNumericTime(string data, int type) {
            long t;
            // As in ParseNumericDate, only plain digit text is accepted, and a null return lets
            // ParseTimestamp try the next form.
            if (!Int64.TryParse(data, NumberStyles.None, null, out t)) {
                return null;
            }

            if (1 == type) {
                //Ticks
                long millis = t / 10000L;

                // Hours are not wrapped at 24: 37235000000 ticks give 3723500 ms, that is hour 1,
                // minute 2, second 3 and 500 ms, while 25 hours stay 25.
                int hour = (int)(millis / 1000 / 3600);
                int min = (int)(millis / 1000 % 3600) / 60;
                int sec = (int)(millis / 1000 % 3600) % 60;
                int ms = (int)(millis % 1000);
                return TimeBase.m(hour, min, sec, ms);
            } else if (2 == type) {
                //Unix millis
                return TimeBase.T(TimeSpan.FromMilliseconds(t));
            } else {
                return null;
            }
        }

        private static DateValue ParseDurationDate(string data, long off) {
            // ParseDuration returns sign, years, months, days, hours, minutes, seconds and
            // milliseconds; indices 4 to 7 are read here, so the locals day, hour, min and sec
            // carry hours, minutes, seconds and milliseconds, matching the tick factors.
            int[] nums = ParseDuration(data);

            int day = nums[4];
            int hour = nums[5];
            int min = nums[6];
            int sec = nums[7];

            // Hours wrap at 24 and whole days are added after, so PT25H30M gives 01:30 one day
            // after off.
            DateValue ct = new DateValue((((day % 24) * 10000000L * 3600L) + (hour * 10000000L * 60L) + (min * 10000000L) + (sec * 10000L) + off), false);
            ct.AddDays(day / 24);
            return ct;
        }

        private static TimeBase ParseDurationTime(string data) {
            // Reads the same four slots as ParseDurationDate and passes them to TimeBase.m in the
            // order ParseNumericTime also uses: hour, minute, second, millisecond.
            int[] nums = ParseDuration(data);

            int d = nums[4];
            int h = nums[5];
            int m = nums[6];
            int s = nums[7];

            return TimeBase.m(d, h, m, s);
        }

        public static CultureInfo GetCultureOrCurrent(string dc) {
            return GetCulture(dc, CultureInfo.CurrentCulture);
        }

        public static CultureInfo GetCultureOrInvariant(string dc) {
            return GetCulture(dc, CultureInfo.InvariantCulture);
        }

        private static CultureInfo GetCulture(string dc, CultureInfo i) {
            // Empty names fall back to i. "Current" is tested with StringHelper.n, "invariant"
            // matches in any letter case, and any other name goes to CultureInfo.GetCultureInfo,
            // which throws CultureNotFoundException for unknown names.
            if (!StringUtil2.ge(dc)) {
                if (StringHelper.n(dc, "Current")) {
                    return CultureInfo.CurrentCulture;
                } else if (dc.ToLowerInvariant().Equals("invariant")) {
                    return CultureInfo.InvariantCulture;
                } else {
                    return CultureInfo.GetCultureInfo(dc);
                }
            }
            return i;
        }

        private static int[] ParseDuration(string data) {
            // Both empty text and text not starting with P or -P, after trimming and upper-casing,
            // are parse errors.
            if (StringUtil2.ge(data)) {
                throw ErrorFactory2.d("ParseException", "Error parsing date value [{0}].", new object[] { "" });
            }

            string c = data.Trim().ToUpper();
            if (!c.StartsWith("P") && !c.StartsWith("-P")) {
                throw ErrorFactory2.d("ParseException", "Error parsing date value [{0}].", new object[] { data });
            }

            // Result slots in order: pj is the sign flag (1 after a '-'), yf years, an months, qX
            // days, be hours, crc minutes, bp seconds and df milliseconds.
            int pj = 0;
            int yf = 0;
            int an = 0;
            int qX = 0;
            int be = 0;
            int crc = 0;
            int bp = 0;
            int df = 0;
            bool doc = false;

            TextBuilder sb = new TextBuilder();
            // Digits before a designator are parsed when the designator arrives; 'M' means months
            // until 'T' sets doc, then minutes. Trace: "-P1DT2H3M4.25S" gives {1, 0, 0, 1, 2, 3,
            // 4, 250}.
            foreach (char i in c.ToCharArray()) {
                if (i == '-') {
                    pj = 1;
                } else if (i == 'P') {
                } else if (i == 'Y') {
                    yf = int.Parse(sb.ToString());
                    sb.b(0, sb.P());
                } else if (i == 'M' && !doc) {
                    an = int.Parse(sb.ToString());
                    sb.b(0, sb.P());
                } else if (i == 'D') {
                    qX = int.Parse(sb.ToString());
                    sb.b(0, sb.P());
                } else if (i == 'T') {
                    doc = true;
                } else if (i == 'H') {
                    be = int.Parse(sb.ToString());
                    sb.b(0, sb.P());
                } else if (i == 'M' & doc) {
                    crc = int.Parse(sb.ToString());
                    sb.b(0, sb.P());
                } else if (i == 'S') {
                    string s = sb.ToString();
                    int period = s.IndexOf(".");

                    //get seconds
                    if (period > -1) {
                        bp = int.Parse(StringHelper.e(s, 0, period));
                        // A '0' is prefixed to the fraction part, so "4.25" yields 4 seconds and
                        // (int)(1000 × 0.25) = 250 ms; the int cast drops digits beyond three, and
                        // InvariantCulture fixes '.' as the separator.
                        df = (int)(1000 * double.Parse("0" + StringHelper.e(s, period, s.Length), CultureInfo.InvariantCulture));
                    } else {
                        bp = int.Parse(s);
                    }
                    sb.b(0, sb.P());
                } else {
                    sb.oS(i);
                }
            }
            return new int[] { pj, yf, an, qX, be, crc, bp, df };
        }

        private static string StripTimeZone(string data) {
            // Scans from the end and cuts at the last 'Z', 'z', '+' or '-', or before a "gmt"
            // ending in 't' or 'T' as checked by StringUtil2.P, so "10:00:00+02:00" keeps
            // "10:00:00"; text with none of these is returned whole.
            int end = -1;
            for (int i = data.Length - 1; i >= 0; i--) {
                char tf = data[i];
                if ('t' == tf || 'T' == tf) {
                    if (i >= 2 && StringUtil2.P(data, i - 2, "gmt", 0, 3)) {
                        end = i - 2;
                        break;
                    }
                }
                if ('Z' == tf || 'z' == tf || '+' == tf || '-' == tf) {
                    end = i;
                    break;
                }
            }
            if (end > -1) {
                return StringHelper.e(data, 0, end);
            }
            return data;
        }
    }
}
