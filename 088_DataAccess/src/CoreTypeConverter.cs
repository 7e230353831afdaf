/*
 * Converts text into typed values chosen by an integer type code, and formats typed values back to
 * text, under per-instance settings for culture, date and time patterns, UTC handling, null
 * handling and decimal scale. ConvertTo and ConvertToType route each code to a private Parse
 * helper. Several of those helpers try more than one parse in turn, and most numeric ones accept
 * "true" and "false" as 1 and 0. Parse failures either become a ProviderException or, when
 * emptyStringAsNull is set, a null result. FormatForOutput picks a pattern by value kind and hands
 * it to FormatWithPattern. Settings are plain fields set through the Set methods before use;
 * defaultTicks and powersOfTen are filled lazily on first need.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using EvdeFen.Sql;

namespace DataAccess {
	#pragma warning disable  169,414,649

	// Specific type converter for a database
	//
	internal partial class CoreTypeConverter {
		/// <summary>
		/// Shared instance built by the static constructor. It is the only instance whose culture
		/// is set to the invariant culture there; instances from the private constructor start with
		/// a null culture until SetCulture or Clone assigns one.
		/// </summary>
		public static CoreTypeConverter Default;

		/// <summary>
		/// Passed as the useUTC argument when ConvertTo forwards to ConvertToType.
		/// </summary>
		private bool convertToGmt;

		/// <summary>
		/// When set, type 6 results are passed through dZ() after parsing. FormatWithPattern also
		/// uses it to append a fixed +00:00 zone.
		/// </summary>
		private bool convertFromGmt;

		private string[] dateFormats;

		private string[] timeFormats;

		private bool preferNetDateFormat;

		private bool preferNetTimeFormat;

		/// <summary>
		/// Fallback output pattern for FormatForOutput; dateFormat and timeFormat replace it only
		/// when they are set.
		/// </summary>
		private string dateTimeFormat;

		private string dateFormat;

		private string timeFormat;

		private CultureInfo culture;

		/// <summary>
		/// Decides whether an unmapped type code in ConvertToType yields null or the original
		/// string.
		/// </summary>
		private bool nullForUnmapped;

		/// <summary>
		/// Has two effects: an empty input string converts to null, and any exception during
		/// conversion in ConvertToType is turned into null instead of being thrown.
		/// </summary>
		private bool emptyStringAsNull;

		/// <summary>
		/// Read in ParseDateTimeCore to force useUTC for short values without a colon, and only
		/// when useTimeZone is false.
		/// </summary>
		private bool utcDates;

		private bool useTimeZoneForTime;

		private bool strictDates;

		private string binaryDataFormat;

		private static CultureInfo invariantCulture;

		private CoreTypeConverter.DateMode dateMode;

		private bool boolAsBit;

		private bool invariantDecimalString;

		/// <summary>
		/// Only values 0 to 2 have an effect; ParseDateTime then cuts the iE() part down to that
		/// many digits, and the default 3 leaves it untouched.
		/// </summary>
		private int timestampScale;

		/// <summary>
		/// Negative means not yet known. GetDefaultTicks replaces it on first call, and
		/// SetEmptyDateValue can reset it to -1.
		/// </summary>
		private long defaultTicks;

		/// <summary>
		/// 0 means no numeric time format; 1 and 2 are set by SetDateFormats and select the
		/// branches of ParseNumericTime and ParseNumericDateTime.
		/// </summary>
		private int numericTimeFormat;

		/// <summary>
		/// Selects which ParseTime branch runs: TimeValue results when true, DateTimeValue results
		/// marked with ic(2) when false.
		/// </summary>
		private bool parseAsTime;

		private bool skipScalePadding;

		/// <summary>
		/// Decimal zero padding needs this flag true and skipScalePadding false at the same time.
		/// </summary>
		private bool padDecimalScale;

		private TimeValue.ParseOptions timeSpanOptions;

		private EvdeFen.Sql.ILogger logger;

		/// <summary>
		/// Built once per instance on the first padding request in ParseDecimal, then reused.
		/// </summary>
		private decimal[] powersOfTen;

		static CoreTypeConverter() {
			CoreTypeConverter.invariantCulture = CultureInfo.InvariantCulture;
			// Default is created before its culture is assigned, because the private constructor
			// does not set culture at all.
			CoreTypeConverter.Default = new CoreTypeConverter();
			CoreTypeConverter.Default.culture = CoreTypeConverter.invariantCulture;
		}

		public static DateTimeValue CreateTimeOfDay(int d, int e, int g) {
			// The three arguments go straight to the DateTimeValue constructor, and ic(1) is
			// called on the new value before it is returned.
			DateTimeValue dateTime = new DateTimeValue(d, e, g);
			dateTime.ic(1);
			return dateTime;
		}

		public static DateTimeValue CreateFromDaysAndTime(int d, int e, int g, int h) {
			// d is split so the hour field stays below 24 and whole multiples go to q. For
			// example, d = 50 gives hour 2 on the 1970-01-01 base and q(2).
			DateTimeValue dateTime = new DateTimeValue(1970, 1, 1, d % 24, e, g, h);
			dateTime.q(d / 24);
			dateTime.ic(2);
			return dateTime;
		}

		private CoreTypeConverter() {
			this.convertToGmt = false;
			this.convertFromGmt = false;
			this.dateFormats = new string[0];
			this.timeFormats = new string[0];
			this.nullForUnmapped = false;
			// utcDates and binaryDataFormat come from application configuration, so every new
			// instance reads them again, including each copy made by Clone.
			this.utcDates = AppConfig.l.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseGMTForDates, false);
			this.useTimeZoneForTime = true;
			this.timeSpanOptions = TimeValue.CreateParseOptions();
			this.emptyStringAsNull = false;
			// With this pattern, FormatWithPattern's GMT path finds a trailing zzz run and appends
			// a literal +00:00 instead.
			this.dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			this.binaryDataFormat = AppConfig.l.GetConfigAsString(EvdeFen.Sql.DbOptions.BinaryDataFormat, "BASE64");
			this.timestampScale = 3;
			this.padDecimalScale = true;
			this.dateMode = DateMode.Default;
			this.boolAsBit = false;
			// -1 makes GetDefaultTicks load its value on first use.
			this.defaultTicks = -1L;
			this.numericTimeFormat = 0;
		}

		public CoreTypeConverter Clone() {
			// Only the fields assigned below are carried over. utcDates and binaryDataFormat are
			// read from configuration again by the constructor, and the other fields keep their
			// defaults. The arrays and the culture are shared by reference with the source
			// instance, not duplicated.
			CoreTypeConverter converter = new CoreTypeConverter();
			converter.convertToGmt = this.convertToGmt;
			converter.useTimeZoneForTime = this.useTimeZoneForTime;
			converter.timeSpanOptions = this.timeSpanOptions;
			converter.convertFromGmt = this.convertFromGmt;
			converter.dateFormats = this.dateFormats;
			converter.timeFormats = this.timeFormats;
			converter.culture = this.culture;
			converter.nullForUnmapped = this.nullForUnmapped;
			converter.emptyStringAsNull = this.emptyStringAsNull;
			converter.dateTimeFormat = this.dateTimeFormat;
			converter.binaryDataFormat = this.binaryDataFormat;
			converter.dateMode = this.dateMode;
			converter.boolAsBit = this.boolAsBit;
			converter.defaultTicks = this.defaultTicks;
			converter.numericTimeFormat = this.numericTimeFormat;
			return converter;
		}

		public void SetUtcDates(bool gMT) {
			this.utcDates = gMT;
		}

		public void SetUseTimeZoneForTime(bool useTimeZoneForReports) {
			this.useTimeZoneForTime = useTimeZoneForReports;
		}

		public void SetConvertToGmt(bool useUTC) {
			this.convertToGmt = useUTC;
		}

		public void SetConvertFromGmt(bool convertDateTimeToUTC) {
			this.convertFromGmt = convertDateTimeToUTC;
		}

		public void SetNullForUnmapped(bool replaceInvalidDatesWithNULL) {
			this.nullForUnmapped = replaceInvalidDatesWithNULL;
		}

		public void SetParseAsTime(bool useMIRORELTime) {
			this.parseAsTime = useMIRORELTime;
		}

		public void SetStrictDates(bool checkForNumericDateRanges) {
			this.strictDates = checkForNumericDateRanges;
		}

		public void SetTimeSpanOptions(TimeValue.ParseOptions timeZoneMapper) {
			this.timeSpanOptions = timeZoneMapper;
		}

		public void SetEmptyStringAsNull(bool replaceInvalidTypesWithNULL) {
			this.emptyStringAsNull = replaceInvalidTypesWithNULL;
		}

		public void SetDateFormats(string[] preferredDateFormats) {
			// The array is kept as given. numericTimeFormat is reset and then set from the first
			// marker found, so in ["UNIXMILIS", "TIMETICKS"] the value 2 wins because the loop
			// stops at the first match. A null array leaves it at 0.
			this.dateFormats = preferredDateFormats;
			this.numericTimeFormat = 0;
			if (preferredDateFormats != null) {
				int index = 0;
				int length = preferredDateFormats.Length;
				while (index < length) {
					if ("TIMETICKS".Equals(preferredDateFormats[index])) {
						this.numericTimeFormat = 1;
						return;
					}
					else {
						if ("UNIXMILIS".Equals(preferredDateFormats[index])) {
							this.numericTimeFormat = 2;
							return;
						}
						else {
							index++;
						}
					}
				}
			}
		}

		public void SetPreferNetDateFormat(bool preferNETDateFormat) {
			this.preferNetDateFormat = preferNETDateFormat;
		}

		public void SetTimeFormats(string[] preferredTimeFormats) {
			this.timeFormats = preferredTimeFormats;
		}

		public void SetPreferNetTimeFormat(bool preferNETTimeFormat) {
			this.preferNetTimeFormat = preferNETTimeFormat;
		}

		public void SetDateTimeFormat(string str) {
			this.dateTimeFormat = str;
		}

		public void SetDateFormat(string str) {
			this.dateFormat = str;
		}

		public void SetTimeFormat(string str) {
			this.timeFormat = str;
		}

		public void SetTimestampScale(int scale) {
			this.timestampScale = scale;
		}

		public void SetEmptyDateValue(string emptydate) {
			// An empty or unparsable value gives -1, which makes GetDefaultTicks fall back to its
			// built-in value.
			this.defaultTicks = CoreTypeConverter.ParseEmptyDate(emptydate);
		}

		public void SetDateMode(CoreTypeConverter.DateMode dateFormat) {
			this.dateMode = dateFormat;
		}

		public void SetCulture(CultureInfo cInfo) {
			this.culture = cInfo;
		}

		public void SetLogger(EvdeFen.Sql.ILogger logger) {
			this.logger = logger;
		}

		public void SetBoolAsBit(bool useBit) {
			this.boolAsBit = useBit;
		}

		public void SetInvariantDecimalString(bool useInvariant) {
			this.invariantDecimalString = useInvariant;
		}

		public void SetSkipScalePadding(bool useAttributesAsTZ) {
			this.skipScalePadding = useAttributesAsTZ;
		}

		public void SetPadDecimalScale(bool appendZeroes) {
			this.padDecimalScale = appendZeroes;
		}

		public object ConvertTo(string str, int dataType, int length) {
			// Uses the instance's convertToGmt as the UTC flag, so callers that need a different
			// flag per call go through ConvertToType directly.
			return this.ConvertToType(str, dataType, length, this.convertToGmt);
		}

		public object ConvertToType(string str, int dataType, int length, bool useUTC) {
			// Codes 16 and 23 return the input unchanged, even when it is null or empty, before
			// any null handling runs.
			if (dataType == 16 || dataType == 23) {
				return str;
			}
			// Null always converts to null. An empty string does so only under emptyStringAsNull;
			// otherwise the empty string reaches the parsers, and most of them map it to zero.
			if (str == null || (this.emptyStringAsNull && "".Equals(str))) {
				return null;
			}
			object result;
			try {
				object obj;
				switch (dataType) {
					case 8:
						obj = this.ParseDouble(str, length);
						break;
					case 9:
						obj = this.ParseGuid(str);
						break;
					case 10:
						obj = this.ParseShort(str);
						break;
					case 11:
						obj = this.ParseInt(str);
						break;
					case 12:
						obj = this.ParseLong(str);
						break;
					case 14:
						// ParseByte's result is cast to sbyte here, while code 2 below keeps it as
						// a byte.
						obj = (sbyte)this.ParseByte(str);
						break;
					case 15:
						float floatValue = this.ParseFloat(str, length);
						obj = floatValue;
						break;
					case 17:
						obj = this.ParseTime(str, this.timeFormats);
						break;
					case 18:
						// Codes 18, 19 and 20 reuse the signed parsers and cast the results to
						// unsigned types.
						obj = (ushort)this.ParseShort(str);
						break;
					case 19:
						obj = (uint)this.ParseInt(str);
						break;
					case 20:
						obj = (ulong)this.ParseLong(str);
						break;
					case 1001:
						obj = this.ParseType(str);
						break;
					default:
						// Unknown codes end here. The case order is irrelevant in a C# switch, so
						// codes 1 to 7 and 21 listed after default are still matched.
						if (this.nullForUnmapped) {
							obj = null;
						}
						else {
							obj = str;
						}
						break;
					case 1:
						byte[] bytes = this.ParseBinary(str);
						obj = bytes;
						break;
					case 2:
						obj = this.ParseByte(str);
						break;
					case 3:
						obj = CoreTypeConverter.ParseBool(str);
						break;
					case 5:
						try {
							// Type 5 parses with useTimeZone true and UTC off, and ignores the
							// useUTC argument. The nested ProviderException it throws is rethrown
							// unchanged by the outer catch.
							obj = this.ParseDateTime(str, false, this.dateFormats, true);
						}
						catch (ProviderException value) {
							throw new ProviderException("", ErrorFactory.a("Error parsing date value [{0}].", new object[] {
								str,
								value
							}));
						}
						break;
					case 6:
						try {
							// Type 6 honours useUTC and parses with useTimeZone false, so the
							// timestamp-scale trimming in ParseDateTime applies only here.
							obj = this.ParseDateTime(str, useUTC, this.dateFormats, false);
							if (this.convertFromGmt && obj != null) {
								obj = ((DateTimeValue)obj).dZ();
							}
						}
						catch (ProviderException inner) {
							throw new ProviderException("", ErrorFactory.a("Error parsing date value [{0}].", new object[] {
								str
							}), inner);
						}
						break;
					case 7:
					case 21:
						decimal decimalValue = this.ParseDecimal(str, length);
						obj = decimalValue;
						break;
				}
				result = obj;
			}
			catch (Exception exception) {
				// This check runs before the type test, so with emptyStringAsNull even a
				// ProviderException from a date case becomes null.
				if (this.emptyStringAsNull) {
					result = null;
				}
				else {
					if (exception is ProviderException) {
						throw;
					}
					// Any other exception, such as a FormatException from ParseGuid, is wrapped
					// with the text from StringUtil.sw.
					throw new ProviderException("CoreTypeConverter", StringUtil.sw(exception), exception);
				}
			}
			return result;
		}

		public string FormatForOutput(object value) {
			string text = this.dateTimeFormat;
			if (value is DateTimeValue) {
				// An ix() result of 1 selects dateFormat and 2 selects timeFormat, each only when
				// it is non-empty. Any other result keeps dateTimeFormat.
				int kind = ((DateTimeValue)value).ix();
				if (kind == 1) {
					if (!StringUtil.IsNullOrEmpty(this.dateFormat)) {
						text = this.dateFormat;
					}
				}
				else {
					if (kind == 2 && !StringUtil.IsNullOrEmpty(this.timeFormat)) {
						text = this.timeFormat;
					}
				}
			}
			else {
				if (value is TimeValue && !StringUtil.IsNullOrEmpty(this.timeFormat)) {
					text = this.timeFormat;
				}
			}
			return this.FormatWithPattern(value, text);
		}

		public string FormatWithPattern(object value, string f) {
			if (value == null) {
				return null;
			}
			if (value == System.DBNull.Value) {
				return null;
			}
			if (value is decimal) {
				// Decimals can be forced to the invariant culture, while float and double below
				// always use the instance culture.
				IFormatProvider formatProvider = this.invariantDecimalString ? CoreTypeConverter.invariantCulture.NumberFormat : this.culture.NumberFormat;
				return ((IFormattable)value).ToString(null, formatProvider);
			}
			if (value is float || value is double) {
				IFormatProvider formatProvider2 = this.culture.NumberFormat;
				return ((IFormattable)value).ToString(null, formatProvider2);
			}
			if (value is DateTimeValue) {
				DateTimeValue dateTime = (DateTimeValue)value;
				// Only values whose ix() result is 0 take this path. It scans the pattern from the
				// end to find where a trailing run of z or Z characters starts. For the default
				// pattern ending in zzz, zoneStart is the pattern length minus 3. The zone letters
				// are not used for formatting, and the fixed text +00:00 is appended instead.
				if (this.convertFromGmt && dateTime.ix() == 0) {
					DateTimeValue gmtDateTime = dateTime.dZ();
					int zoneStart = -1;
					int i = f.Length - 1;
					while (i >= 0) {
						char c = f[i];
						if (c != 'z' && c != 'Z') {
							break;
						}
						zoneStart = i;
						i--;
					}
					string format = (zoneStart > -1) ? StringSlicer.T(f, 0, zoneStart) : f;
					string text = gmtDateTime.D(format, false, this.culture);
					if (zoneStart != -1) {
						return text + "+00:00";
					}
					return text;
				}
				else {
					return dateTime.D(f, false, this.culture);
				}
			}
			else {
				if (value is TimeValue) {
					return ((TimeValue)value).ToString();
				}
				// Booleans become "0" or "1" only under boolAsBit; otherwise they fall through to
				// ToString.
				if (value is bool && this.boolAsBit) {
					if (!((bool)value)) {
						return "0";
					}
					return "1";
				}
				else {
					if (value is byte[]) {
						return StringUtil.Ms((byte[])value);
					}
					return value.ToString();
				}
			}
		}


		public DateTimeValue ParseDate(string str) {
			if (StringUtil.IsNullOrEmpty(str)) {
				return null;
			}
			DateTimeValue result;
			try {
				DateTimeValue parsed;
				try {
					// A first attempt parses with the time part cut off. If the cut text is
					// shorter than 6 characters, or that parse throws, the full string is parsed
					// instead. Only the J(), f() and b() parts of the result are kept in the new
					// DateTimeValue.
					string trimmed = CoreTypeConverter.TrimTimePart(str);
					if (trimmed.Length < 6) {
						throw new Exception("Trimmed date is invalid, try parsing without being trimmed in the catch block");
					}
					parsed = this.ParseDateTime(trimmed, false, this.dateFormats, true);
				}
				catch (Exception) {
					parsed = this.ParseDateTime(str, false, this.dateFormats, true);
				}
				result = new DateTimeValue(parsed.J(), parsed.f(), parsed.b());
			}
			catch (Exception inner) {
				// Any failure, including one from the second parse, is reported with the original
				// input and the inner error text.
				throw ErrorFactory.Y("CoreTypeConverter", "Error convert '{0}' value to Date. Details: {1}", new object[] {
					str,
					StringUtil.sw(inner)
				});
			}
			return result;
		}

		private static bool GetBoolProperty(EvdeFen.Sql.IDataConnection c, string str, bool defaultValue) {
			try {
				// Only ProviderException from GetConnectionProperty falls back to the default;
				// other exceptions propagate.
				return StringUtil.Id(c.GetConnectionProperty(str), defaultValue);
			}
			catch (ProviderException) {
			}
			return defaultValue;
		}

		private static int GetIntProperty(EvdeFen.Sql.IDataConnection c, string str, int defaultValue) {
			try {
				return StringUtil.Kh(c.GetConnectionProperty(str), defaultValue);
			}
			catch (ProviderException) {
			}
			return defaultValue;
		}

		/// <summary>
		/// Scans backwards for a cut point. It stops at a 'T', or at a whitespace after exactly two
		/// colons have been counted to its right. Otherwise it remembers the leftmost whitespace
		/// seen. For "2020-01-05 10:20:30" it stops at index 10. For "2020-01-05 10:20", only one
		/// colon is counted, so the loop runs out and falls back to the remembered space, also
		/// index 10. For "2020-01-05" no cut point is found and the trimmed string is returned
		/// whole.
		/// </summary>
		private static string TrimTimePart(string s) {
			s = s.Trim();
			int i = s.Length - 1;
			int colons = 0;
			int spacePos = -1;
			while (i >= 0) {
				char c = s[i];
				if (c == 'T') {
					break;
				}
				if (c == ':') {
					colons++;
				}
				else {
					if (char.IsWhiteSpace(c)) {
						if (colons == 2) {
							break;
						}
						spacePos = i;
					}
				}
				i--;
			}
			if (i == -1 && spacePos != -1) {
				i = spacePos;
			}
			// A cut point at index 0, as in a string starting with 'T', is ignored and the whole
			// string is returned.
			if (i > 0) {
				return StringSlicer.T(s, 0, i);
			}
			return s;
		}

		private int ParseInt(string value) {
			if (value == null || value.Equals("")) {
				return 0;
			}
			int result;
			try {
				int intValue;
				// Tries int, then uint, then a decimal rounded by Convert.ToInt32. Text from
				// 2147483648 up to 4294967295 is accepted through uint and cast to int, so it
				// comes back negative under unchecked arithmetic. "3.5" goes through decimal and
				// rounds to 4.
				if (int.TryParse(value, NumberStyles.Integer, this.culture, out intValue)) {
					result = intValue;
				}
				else {
					uint uintValue;
					if (uint.TryParse(value, NumberStyles.Integer, this.culture, out uintValue)) {
						intValue = (int)uintValue;
						result = intValue;
					}
					else {
						result = Convert.ToInt32(decimal.Parse(value, NumberStyles.Any, this.culture));
					}
				}
			}
			catch (Exception inner) {
				// Text that failed every numeric parse is checked against "true" and "false" here.
				// Other FormatExceptions become a parse error, while an OverflowException, for
				// example from "5000000000", is rethrown as is.
				if (StringUtil.Iq(value, "true")) {
					return 1;
				}
				if (StringUtil.Iq(value, "false")) {
					return 0;
				}
				if (inner is FormatException) {
					throw ErrorFactory.Y("ParseException", "Error parsing int value [{0}].", new object[] {
						value
					});
				}
				throw;
			}
			return result;
		}

		private long ParseLong(string value) {
			if (value == null || value.Equals("")) {
				return 0L;
			}
			long longValue;
			// Same order as ParseInt, but the last numeric fallback is double and accepts only
			// whole values. "12.0" gives 12, while "12.5" falls through to the true/false checks
			// and then to the error.
			if (long.TryParse(value, NumberStyles.Integer, this.culture, out longValue)) {
				return longValue;
			}
			ulong ulongValue;
			if (ulong.TryParse(value, NumberStyles.Integer, this.culture, out ulongValue)) {
				return (long)ulongValue;
			}
			double doubleValue;
			if (double.TryParse(value, NumberStyles.Number, this.culture, out doubleValue) && doubleValue % 1.0 == 0.0) {
				return Convert.ToInt64(doubleValue);
			}
			if (StringUtil.Iq(value, "true")) {
				return 1L;
			}
			if (StringUtil.Iq(value, "false")) {
				return 0L;
			}
			throw ErrorFactory.Y("ParseException", "Error parsing long value [{0}].", new object[] {
				value
			});
		}

		private static bool ParseBool(string value) {
			return StringUtil.Id(value, false);
		}

		/// <summary>
		/// Trims, parses with NumberStyles.Any and then adjusts the scale to length. Null or empty
		/// gives 0 with no scaling.
		/// </summary>
		private decimal ParseDecimal(string value, int length) {
			if (value != null) {
				value = value.Trim();
			}
			decimal number;
			if (value == null || value.Equals("")) {
				number = 0m;
			}
			else {
				if (!decimal.TryParse(value, NumberStyles.Any, this.culture, out number)) {
					if (StringUtil.Iq(value, "true")) {
						number = 1m;
					}
					else {
						if (StringUtil.Iq(value, "false")) {
							number = 0m;
						}
						else {
							throw ErrorFactory.Y("ParseException", "Error parsing decimal value [{0}].", new object[] {
								value
							});
						}
					}
				}
				// A length above 28 only logs a warning, when a logger is set, and leaves the
				// number as parsed. Negative lengths skip all scale handling.
				if (length > 28) {
					if (this.logger != null) {
						this.logger.Log(2, "CoreTypeConverter", StringUtil.Yh("Warning: Invalid scale {0}, the scale value should be less than or equal to 28.", length.ToString()));
					}
				}
				else {
					if (length > -1) {
						// Extra digits are rounded away: "2.567" with length 2 gives 2.57. Missing
						// digits are added as trailing zeroes: "2.5" with length 3 has scale 1, so
						// it is multiplied by the entry at index 2. Decimal multiplication adds
						// scales, so the result is 2.500.
						int scale = this.GetScale(number);
						if (scale > length) {
							number = Math.Round(number, length);
						}
						else {
							if (scale < length && !this.skipScalePadding && this.padDecimalScale) {
								if (this.powersOfTen == null) {
									this.powersOfTen = this.BuildPowersOfTen();
								}
								int missing = length - scale;
								number *= this.powersOfTen[missing];
							}
						}
					}
				}
			}
			return number;
		}

		private int GetScale(decimal d) {
			// The scale of a decimal sits in bits 16 to 23 of the fourth element of GetBits;
			// masking with 127 gives the 0 to 28 value.
			return (decimal.GetBits(d)[3] >> 16) & 127;
		}

		private decimal[] BuildPowersOfTen() {
			// Entry n is multiplied in by ParseDecimal to raise a value's scale by n. Entry 0 is
			// decimal.One, and entry 1 is 10 at scale 1, which equals 1.0. Indices run 0 to 28,
			// matching the largest decimal scale, and the 28 cap in ParseDecimal keeps the index
			// in range.
			decimal[] array = new decimal[29];
			array[0] = decimal.One;
			array[1] = new decimal(10, 0, 0, false, 1);
			array[2] = new decimal(100, 0, 0, false, 2);
			array[3] = new decimal(1000, 0, 0, false, 3);
			array[4] = new decimal(10000, 0, 0, false, 4);
			array[5] = new decimal(100000, 0, 0, false, 5);
			array[6] = new decimal(1000000, 0, 0, false, 6);
			array[7] = new decimal(10000000, 0, 0, false, 7);
			array[8] = new decimal(100000000, 0, 0, false, 8);
			array[9] = new decimal(1000000000, 0, 0, false, 9);
			array[10] = new decimal(1410065408, 2, 0, false, 10);
			array[11] = new decimal(1215752192, 23, 0, false, 11);
			array[12] = new decimal(-727379968, 232, 0, false, 12);
			array[13] = new decimal(1316134912, 2328, 0, false, 13);
			array[14] = new decimal(276447232, 23283, 0, false, 14);
			array[15] = new decimal(-1530494976, 232830, 0, false, 15);
			array[16] = new decimal(1874919424, 2328306, 0, false, 16);
			array[17] = new decimal(1569325056, 23283064, 0, false, 17);
			array[18] = new decimal(-1486618624, 232830643, 0, false, 18);
			array[19] = new decimal(-1981284352, -1966660860, 0, false, 19);
			array[20] = new decimal(1661992960, 1808227885, 5, false, 20);
			array[21] = new decimal(-559939584, 902409669, 54, false, 21);
			array[22] = new decimal(-1304428544, 434162106, 542, false, 22);
			array[23] = new decimal(-159383552, 46653770, 5421, false, 23);
			array[24] = new decimal(-1593835520, 466537709, 54210, false, 24);
			array[25] = new decimal(1241513984, 370409800, 542101, false, 25);
			array[26] = new decimal(-469762048, -590869294, 5421010, false, 26);
			array[27] = new decimal(-402653184, -1613725636, 54210108, false, 27);
			array[28] = new decimal(268435456, 1042612833, 542101086, false, 28);
			return array;
		}

		private Type ParseType(string value) {
			if (value == null || value.Equals("")) {
				return null;
			}
			int dataType;
			// A numeric string is handed to ColumnSizing.b; any non-numeric text maps to
			// typeof(string). This TryParse overload uses the current culture.
			if (int.TryParse(value, out dataType)) {
				return ColumnSizing.b(dataType);
			}
			return typeof(string);
		}

		private double ParseDouble(string value, int length) {
			if (value == null || value.Equals("")) {
				return 0.0;
			}
			double result;
			try {
				double number = 0.0;
				// A failed TryParse throws inside the try, so the catch below sees it. That is how
				// "true" and "false" still give 1.0 and 0.0.
				if (!double.TryParse(value, NumberStyles.Any, this.culture, out number)) {
					throw ErrorFactory.Y("ParseException", "Error parsing double value [{0}].", new object[] {
						value
					});
				}
				if (length <= 0) {
					result = number;
				}
				else {
					// Math.Round on a double accepts at most 15 digits, hence the cap; length 0 or
					// less skips rounding.
					result = Math.Round(number, Math.Min(Math.Max(0, length), 15));
				}
			}
			catch (Exception inner) {
				if (StringUtil.Iq(value, "true")) {
					return 1.0;
				}
				if (StringUtil.Iq(value, "false")) {
					return 0.0;
				}
				if (inner is FormatException) {
					throw ErrorFactory.Y("ParseException", "Error parsing double value [{0}].", new object[] {
						value
					});
				}
				throw;
			}
			return result;
		}

		private float ParseFloat(string value, int length) {
			if (value == null || value.Equals("")) {
				return 0f;
			}
			float result;
			try {
				float number;
				if (!float.TryParse(value, NumberStyles.Any, this.culture, out number)) {
					throw ErrorFactory.Y("ParseException", "Error parsing float value [{0}].", new object[] {
						value
					});
				}
				if (length <= 0) {
					result = number;
				}
				else {
					// Rounding is done in double with at most 7 digits, then cast back to float.
					result = (float)Math.Round((double)number, Math.Min(Math.Max(0, length), 7));
				}
			}
			catch (Exception inner) {
				if (StringUtil.Iq(value, "true")) {
					return 1f;
				}
				if (StringUtil.Iq(value, "false")) {
					return 0f;
				}
				if (inner is FormatException) {
					throw ErrorFactory.Y("ParseException", "Error parsing float value [{0}].", new object[] {
						value
					});
				}
				throw;
			}
			return result;
		}

		private short ParseShort(string value) {
			if (value == null || value.Equals("")) {
				return 0;
			}
			short result;
			try {
				short number;
				// Text that does not fit short is parsed as ushort and cast, so "40000" comes back
				// negative under unchecked arithmetic. ushort.Parse throws on failure, which leads
				// to the true/false checks below.
				if (short.TryParse(value, NumberStyles.Integer, this.culture, out number)) {
					result = number;
				}
				else {
					result = (short)ushort.Parse(value, NumberStyles.Integer, this.culture);
				}
			}
			catch (Exception inner) {
				if (StringUtil.Iq(value, "true")) {
					return 1;
				}
				if (StringUtil.Iq(value, "false")) {
					return 0;
				}
				if (inner is FormatException) {
					throw ErrorFactory.Y("ParseException", "Error parsing short value [{0}].", new object[] {
						value,
						inner
					});
				}
				throw;
			}
			return result;
		}

		private byte ParseByte(string value) {
			if (value == null || value.Equals("")) {
				return 0;
			}
			return StringUtil.J(value, 0, this.culture);
		}

		private DateTimeValue ParseDateTime(string value, bool useUTC, string[] preferredDateFormats, bool useTimeZone) {
			// Null or empty gives null, not an exception. The caller's case 6 checks for null
			// before calling dZ().
			if (value == null || value.Equals("")) {
				return null;
			}
			DateTimeValue dateTime;
			try {
				// If the main parser throws, DateValue.Parse is tried on the same text. Its own
				// failure propagates to the caller.
				dateTime = this.ParseDateTimeCore(value.ToString(), useUTC, preferredDateFormats, useTimeZone);
			}
			catch (Exception) {
				dateTime = new DateTimeValue(DateValue.Parse(value.ToString()).ToDateTime());
			}
			if (useTimeZone) {
				dateTime.ic(1);
			}
			else {
				dateTime.ic(0);
			}
			// Trimming applies only without useTimeZone and for scales 0 to 2. With scale 1 the
			// modulus is 100, so an iE() of 456 gives an excess of 56 and E receives -56.
			if (!useTimeZone && this.timestampScale > -1 && this.timestampScale < 3) {
				int excess = dateTime.iE() % (int)Math.Pow(10.0, (double)(3 - this.timestampScale));
				dateTime.E(0 - excess);
			}
			return dateTime;
		}

		private object ParseTime(string value, string[] preferredTimeFormats) {
			if (value == null || value.Equals("")) {
				return null;
			}
			// Each parser in this chain is tried in turn, its exceptions are swallowed, and the
			// first non-null result is returned. Only when all of them fail is a single parse
			// error thrown.
			if (this.parseAsTime) {
				TimeValue obj = null;
				// The numeric step runs only when SetDateFormats found a numeric marker.
				if (this.numericTimeFormat != 0) {
					try {
						obj = CoreTypeConverter.ParseNumericTime(value, this.numericTimeFormat);
					}
					catch (Exception) {
					}
				}
				if (obj == null) {
					try {
						obj = TimeValue.ParseWithOptions(value, this.timeSpanOptions);
					}
					catch (Exception) {
					}
				}
				if (obj == null) {
					try {
						obj = CoreTypeConverter.ParseDurationTime(value);
					}
					catch (Exception) {
					}
				}
				if (obj == null) {
					try {
						obj = this.ParseTimeValue(value.ToString(), preferredTimeFormats);
					}
					catch (Exception) {
					}
				}
				if (obj == null) {
					throw ErrorFactory.Y("ParseException", "Error parsing date value [{0}].", new object[] {
						value
					});
				}
				return obj;
			}
			else {
				// Same chain shape, but with DateTimeValue results built on GetDefaultTicks().
				// useTimeZoneForTime decides whether a trailing offset or am/pm is applied.
				DateTimeValue dateTime = null;
				if (this.numericTimeFormat != 0) {
					try {
						dateTime = CoreTypeConverter.ParseNumericDateTime(value, this.GetDefaultTicks(), this.numericTimeFormat);
					}
					catch (Exception) {
					}
				}
				if (dateTime == null) {
					try {
						dateTime = CoreTypeConverter.ParseTimeWithOffset(value, this.GetDefaultTicks(), this.useTimeZoneForTime);
					}
					catch (Exception) {
					}
				}
				if (dateTime == null) {
					try {
						dateTime = CoreTypeConverter.ParseDurationDateTime(value, this.GetDefaultTicks());
					}
					catch (Exception) {
					}
				}
				if (dateTime == null) {
					throw ErrorFactory.Y("ParseException", "Error parsing date value [{0}].", new object[] {
						value
					});
				}
				dateTime.ic(2);
				return dateTime;
			}
		}

		private byte[] ParseBinary(string value) {
			if (value == null) {
				return null;
			}
			// The format name comes from configuration, defaulting to "BASE64". Any name other
			// than BASE64 or HEXTEXT uses the last branch.
			if (StringUtil.Iq("BASE64", this.binaryDataFormat)) {
				return StringUtil.Me(value);
			}
			if (StringUtil.Iq("HEXTEXT", this.binaryDataFormat)) {
				return StringUtil.MM(StringUtil.Yu(value, "ISO-8859-1"));
			}
			return StringUtil.Yu(value, "ISO-8859-1");
		}

		public Guid ParseGuid(string value) {
			// The Guid constructor throws on malformed text, and ConvertToType then wraps the
			// error or returns null.
			return new Guid(value);
		}

		private DateTimeValue ParseDateTimeCore(string value, bool useUTC, string[] preferredDateFormats, bool useTimeZone) {
			DateTimeValue dateTime = null;
			DateTimeValue parser = DateTimeValue.Y();
			// A short value without a colon, up to 10 characters such as "2020-01-05", is parsed
			// with useUTC forced on. This happens only when utcDates is set, useTimeZone is false
			// and dateMode is Connection or Default.
			if (!useTimeZone && this.utcDates) {
				if (this.dateMode == DateMode.Connection || this.dateMode == DateMode.Default) {
					if (!StringUtil.IsNullOrEmpty(value) && value.Length <= 10 && value.IndexOf(':') == -1) {
						useUTC = true;
					}
				}
			}
			try {
				dateTime = parser.x(value, preferredDateFormats, useUTC, true, true, this.culture, useTimeZone, this.strictDates);
			}
			catch (Exception) {
				DateTime parsed;
				// When the main parse throws, the value is accepted only if, after StripTimeZone,
				// DateTime.TryParse gives exactly 9999-12-31 23:59:59. Every other failure is
				// rethrown.
				if (DateTime.TryParse(CoreTypeConverter.StripTimeZone(value), this.culture, DateTimeStyles.None, out parsed) && parsed.Year == 9999 && parsed.Month == 12 && parsed.Day == 31 && parsed.Hour == 23 && parsed.Minute == 59 && parsed.Second == 59) {
					if (useUTC) {
						return new DateTimeValue(parsed.ToUniversalTime());
					}
					return new DateTimeValue(parsed);
				}
				throw;
			}
			// A null from x, as opposed to an exception, gets a second try through a.
			if (dateTime == null) {
				dateTime = parser.a(value, useUTC, this.culture);
			}
			return dateTime;
		}

		private TimeValue ParseTimeValue(string value, string[] preferredTimeFormats) {
			TimeValue time = null;
			TimeValue parser = TimeValue.GetInstance();
			try {
				time = parser.ParseWithFormats(value, preferredTimeFormats, true, true, this.culture);
			}
			catch (Exception) {
				throw;
			}
			// A null from ParseWithFormats leads to the looser ParseTime; exceptions are not
			// retried.
			if (time == null) {
				time = parser.ParseTime(value, this.culture);
			}
			return time;
		}

		public long GetDefaultTicks() {
			// Any negative value, including the -1 set by the constructor or SetEmptyDateValue, is
			// replaced once by TypeNames.jfs and kept for later calls.
			if (this.defaultTicks < 0L) {
				this.defaultTicks = TypeNames.jfs;
			}
			return this.defaultTicks;
		}

		private static long ParseEmptyDate(string str) {
			if (StringUtil.IsNullOrEmpty(str)) {
				return -1L;
			}
			long ticks;
			try {
				ticks = DateTimeValue.i(str, "MMM/dd/yyyy").x();
			}
			catch (ProviderException) {
				ticks = -1L;
			}
			return ticks;
		}

		/// <summary>
		/// Reads [T]?[days.]hours[:minutes[:seconds[.fraction]]] followed by an optional space and
		/// an optional sign with offset or am/pm. The result is a tick count plus vrTZT. Empty
		/// input gives a DateTimeValue built from 1,1,1 and zeroes instead of an error, while input
		/// without a colon is an error.
		/// </summary>
		public static DateTimeValue ParseTimeWithOffset(string input, long vrTZT, bool normTZ) {
			if (StringUtil.IsNullOrEmpty(input)) {
				return new DateTimeValue(1, 1, 1, 0, 0, 0, 0);
			}
			int length = input.Length;
			int pos = 0;
			int hourEnd = input.IndexOf(':');
			if (hourEnd == -1) {
				throw ErrorFactory.Y("ParseException", "Error parsing date value [{0}].", new object[] {
					input
				});
			}
			pos = hourEnd + 1;
			// A dot before the first colon marks a day count, as in "1.10:20"; a later dot belongs
			// to the seconds.
			int dayEnd = input.IndexOf('.');
			if (dayEnd > hourEnd) {
				dayEnd = -1;
			}
			int minuteEnd = input.IndexOf(':', pos);
			if (minuteEnd > -1) {
				pos = minuteEnd + 1;
			}
			int secondEnd = -1;
			int fractionEnd = -1;
			// Scans digits after the last colon, remembering a dot, and stops at a space or any
			// non-digit. For "10:20:30.5 +05:30" this gives hourEnd 2, minuteEnd 5, secondEnd 8
			// and fractionEnd 10, and the offset text starts at 12 after the '+'.
			while (pos < length) {
				char c = input[pos];
				if (c == '.') {
					secondEnd = pos;
				}
				else {
					if (c == ' ' || c < '0' || c > '9') {
						break;
					}
				}
				pos++;
			}
			if (secondEnd != -1) {
				fractionEnd = pos;
			}
			else {
				// With a single colon, the digits after it are minutes: "10:20" sets minuteEnd to
				// the string length.
				if (minuteEnd == -1) {
					minuteEnd = pos;
				}
				else {
					secondEnd = pos;
				}
			}
			while (pos < length && input[pos] == ' ') {
				pos++;
			}
			char sign = '+';
			if (pos < length) {
				if (input[pos] == '-') {
					sign = '-';
					pos++;
				}
				else {
					if (input[pos] == '+') {
						pos++;
					}
				}
			}
			string text;
			if (pos < length) {
				text = StringSlicer.T(input, pos, length);
			}
			else {
				text = null;
			}
			pos = 0;
			int timeStart = input.IndexOf('T');
			// A 'T' before the hour colon is skipped, so ISO-style "T10:20" parses like "10:20".
			if (timeStart >= 0 && timeStart < hourEnd) {
				pos = timeStart + 1;
			}
			string minutesText = null;
			string secondsText = null;
			string fractionText = null;
			string daysText = null;
			if (dayEnd > 0) {
				daysText = StringSlicer.T(input, pos, dayEnd);
				pos = dayEnd + 1;
			}
			string hoursText = StringSlicer.T(input, pos, hourEnd);
			pos = hourEnd + 1;
			if (minuteEnd > 0) {
				minutesText = StringSlicer.T(input, pos, minuteEnd);
				pos = minuteEnd + 1;
			}
			if (secondEnd > 0) {
				secondsText = StringSlicer.T(input, pos, secondEnd);
				pos = secondEnd + 1;
			}
			if (fractionEnd > 0) {
				fractionText = StringSlicer.T(input, pos, fractionEnd);
				// The fraction is padded or cut to three digits, so "5" becomes "500" and "1234"
				// becomes "123".
				char[] array = new char[3];
				for (int i = 0; i < 3; i++) {
					if (i < fractionText.Length) {
						array[i] = fractionText[i];
					}
					else {
						array[i] = '0';
					}
				}
				fractionText = new string(array);
			}
			DateTimeValue result;
			try {
				int days = (daysText != null) ? int.Parse(daysText) : 0;
				// Days are folded into hours. Only hours % 24 goes into the ticks, and hours / 24
				// goes to q. For example, "1.10:20" gives 34 hours: 10 hours in ticks and q(1).
				// 10,000,000 ticks make one second here.
				int hours = int.Parse(hoursText) + days * 24;
				int minutes = (minutesText != null) ? int.Parse(minutesText) : 0;
				int seconds = (secondsText != null) ? int.Parse(secondsText) : 0;
				int millis = (fractionText != null) ? int.Parse(fractionText) : 0;
				DateTimeValue dateTime = new DateTimeValue(hours % 24 * 10000000L * 3600L + (long)minutes * 10000000L * 60L + (long)seconds * 10000000L + (long)millis * 10000L + vrTZT, false);
				dateTime.q(hours / 24);
				// Offsets are applied only with normTZ. "pm" goes to V(12), "am" changes nothing,
				// and "z" is read as offset 0000.
				if (normTZ && !StringUtil.IsNullOrEmpty(text)) {
					if (StringUtil.Iq("pm", text)) {
						dateTime.V(12);
					}
					else {
						if (!StringUtil.Iq("am", text)) {
							if (StringUtil.Iq("z", text)) {
								text = "0000";
							}
							text = StringUtil.CH(text, ":", "");
							// Offset text longer than 4 characters is rejected. An odd length gets
							// a leading zero, then the text is right-padded to 4, so "5" becomes
							// "0500" (5 h 0 m) and "530" becomes "0530". A '-' sign negates both
							// parts.
							if (text.Length > 4) {
								throw ErrorFactory.Y("ParseException", "Error parsing date value [{0}].", new object[] {
									input
								});
							}
							if (text.Length % 2 == 1) {
								text = "0" + text;
							}
							char[] offsetChars = new char[4];
							for (int j = 0; j < 4; j++) {
								if (j < text.Length) {
									offsetChars[j] = text[j];
								}
								else {
									offsetChars[j] = '0';
								}
							}
							text = new string(offsetChars);
							int offsetHours = int.Parse(StringSlicer.T(text, 0, 2));
							int offsetMinutes = int.Parse(StringSlicer.T(text, 2, 4));
							if (sign == '-') {
								offsetHours = -offsetHours;
								offsetMinutes = -offsetMinutes;
							}
							dateTime = dateTime.o(offsetHours, offsetMinutes, 0);
						}
					}
				}
				result = dateTime;
			}
			catch (Exception inner) {
				// Any failure in this block, such as int.Parse on non-digit text, is wrapped with
				// the original input.
				throw new ProviderException("", ErrorFactory.a("Error parsing date value [{0}].", new object[] {
					input
				}), inner);
			}
			return result;
		}

		private static DateTimeValue ParseNumericDateTime(string value, long base_date, int useTimeFormat) {
			long number;
			// NumberStyles.None accepts plain digits only, so signed or decorated text returns
			// null and the caller moves on to the next parser.
			if (!long.TryParse(value, NumberStyles.None, null, out number)) {
				return null;
			}
			if (1 == useTimeFormat) {
				number += base_date;
				return new DateTimeValue(number, false);
			}
			if (2 == useTimeFormat) {
				return DateTimeValue.x(number, true);
			}
			return null;
		}

		private static TimeValue ParseNumericTime(string value, int useTimeFormat) {
			long number;
			if (!long.TryParse(value, NumberStyles.None, null, out number)) {
				return null;
			}
			if (1 == useTimeFormat) {
				// Treats the number as ticks at 10,000 per millisecond. 370000000000 gives
				// 37000000 ms, so 37000 s: 10 hours, 16 minutes, 40 seconds, 0 ms. Hours are not
				// capped at 24.
				long totalMillis = number / 10000L;
				int hours = (int)(totalMillis / 1000L / 3600L);
				int minutes = (int)(totalMillis / 1000L % 3600L / 60L);
				int seconds = (int)(totalMillis / 1000L % 3600L % 60L);
				int millis = (int)(totalMillis % 1000L);
				return TimeValue.FromHmsSeconds(hours, minutes, seconds, millis);
			}
			if (2 == useTimeFormat) {
				return TimeValue.FromTimeSpan(TimeSpan.FromMilliseconds((double)number));
			}
			return null;
		}

		private static DateTimeValue ParseDurationDateTime(string value, long base_date) {
			// Only the hour, minute, second and millisecond parts, indices 4 to 7, are read.
			// Years, months, days and the sign from ParseDurationParts do not reach the result.
			long[] array = CoreTypeConverter.ParseDurationParts(value);
			int hours = (int)array[4];
			int minutes = (int)array[5];
			int seconds = (int)array[6];
			int millis = (int)array[7];
			DateTimeValue dateTime = new DateTimeValue(hours % 24 * 10000000L * 3600L + (long)minutes * 10000000L * 60L + (long)seconds * 10000000L + (long)millis * 10000L + base_date, false);
			dateTime.q(hours / 24);
			return dateTime;
		}

		private static TimeValue ParseDurationTime(string value) {
			long[] array = CoreTypeConverter.ParseDurationParts(value);
			int hours = (int)array[4];
			int minutes = (int)array[5];
			int seconds = (int)array[6];
			int millis = (int)array[7];
			return TimeValue.FromHmsSeconds(hours, minutes, seconds, millis);
		}

		public static CultureInfo GetCultureOrCurrent(string s) {
			return CoreTypeConverter.GetCulture(s, CultureInfo.CurrentCulture);
		}

		public static CultureInfo GetCultureOrInvariant(string s) {
			return CoreTypeConverter.GetCulture(s, CultureInfo.InvariantCulture);
		}

		private static CultureInfo GetCulture(string s, CultureInfo defval) {
			CultureInfo result;
			if (!StringUtil.IsNullOrEmpty(s)) {
				// Otherwise "invariant" matches in any letter case, and any other name goes to
				// CultureInfo.GetCultureInfo, which throws for unknown culture names.
				if (StringSlicer.o(s, "Current")) {
					result = CultureInfo.CurrentCulture;
				}
				else {
					if (s.ToLowerInvariant().Equals("invariant")) {
						result = CultureInfo.InvariantCulture;
					}
					else {
						result = CultureInfo.GetCultureInfo(s);
					}
				}
			}
			else {
				result = defval;
			}
			return result;
		}

		private static long[] ParseDurationParts(string s) {
			if (StringUtil.IsNullOrEmpty(s)) {
				throw ErrorFactory.Y("ParseException", "Error parsing date value [{0}].", new object[] {
					""
				});
			}
			// Expects an ISO 8601 style duration such as "PT1H30M2.5S", which gives hours 1,
			// minutes 30, seconds 2 and millis 500. The result array is ordered sign flag, years,
			// months, days, hours, minutes, seconds, millis.
			string text = s.Trim().ToUpper();
			if (!text.StartsWith("P") && !text.StartsWith("-P")) {
				throw ErrorFactory.Y("ParseException", "Error parsing date value [{0}].", new object[] {
					s
				});
			}
			int negative = 0;
			int years = 0;
			int months = 0;
			int days = 0;
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int millis = 0;
			bool inTime = false;
			TextBuffer buffer = new TextBuffer();
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				char c = chars[i];
				if (c == '-') {
					negative = 1;
				}
				else {
					if (c != 'P') {
						if (c == 'Y') {
							years = int.Parse(buffer.ToString());
							buffer.Remove(0, buffer.GetLength());
						}
						else {
							// 'M' means months before the 'T' designator and minutes after it.
							if (c == 'M' && !inTime) {
								months = int.Parse(buffer.ToString());
								buffer.Remove(0, buffer.GetLength());
							}
							else {
								if (c == 'D') {
									days = int.Parse(buffer.ToString());
									buffer.Remove(0, buffer.GetLength());
								}
								else {
									if (c == 'T') {
										inTime = true;
									}
									else {
										if (c == 'H') {
											hours = int.Parse(buffer.ToString());
											buffer.Remove(0, buffer.GetLength());
										}
										else {
											if (c == 'M' & inTime) {
												minutes = int.Parse(buffer.ToString());
												buffer.Remove(0, buffer.GetLength());
											}
											else {
												if (c == 'S') {
													string secondsText = buffer.ToString();
													int dot = secondsText.IndexOf(".");
													if (dot > -1) {
														seconds = int.Parse(StringSlicer.T(secondsText, 0, dot));
														// The fraction keeps its dot, so "0" + ".5" is
														// "0.5", which gives 500 ms, in the invariant culture.
														millis = (int)(1000.0 * double.Parse("0" + StringSlicer.T(secondsText, dot, secondsText.Length), CultureInfo.InvariantCulture));
													}
													else {
														seconds = int.Parse(secondsText);
													}
													buffer.Remove(0, buffer.GetLength());
												}
												else {
													// Digits and '.' collect in the buffer until a unit
													// letter consumes them. An unexpected letter such as
													// 'W' is appended too, so the next int.Parse throws.
													buffer.Append(c);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return new long[] {
				negative,
				(long)years,
				(long)months,
				(long)days,
				(long)hours,
				(long)minutes,
				(long)seconds,
				(long)millis
			};
		}

		private static string StripTimeZone(string input) {
			int zoneStart = -1;
			int i;
			// Scans from the end for the nearest zone marker: a Z, a '+' or '-' sign, or a t/T
			// that, at index 2 or later, StringUtil.f checks against "gmt" from two characters
			// earlier. The text before the marker is returned, or the whole input when none is
			// found.
			for (i = input.Length - 1; i >= 0; i--) {
				char c = input[i];
				if ('t' == c || 'T' == c) {
					if (i >= 2 && StringUtil.f(input, i - 2, "gmt", 0, 3)) {
						zoneStart = i - 2;
						break;
					}
				}
				if ('Z' == c || 'z' == c || '+' == c || '-' == c) {
					zoneStart = i;
					break;
				}
			}
			string result;
			if (zoneStart > -1) {
				result = StringSlicer.T(input, 0, zoneStart);
			}
			else {
				result = input;
			}
			return result;
		}
	}

	#pragma warning restore  169,414,649
}
