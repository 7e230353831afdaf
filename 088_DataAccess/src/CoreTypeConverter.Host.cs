using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using EvdeFen.Sql;

namespace DataAccess {
	// The converters of a connection and of a database and their preferred formats, which take the connection as
	// IConnectionHost (DataAccess.StructsAndInterfaces.cs).
	internal partial class CoreTypeConverter {
		public static CoreTypeConverter CreateForConnection(IConnectionHost d) {
			// Each connection gets its own copy of the shared default, so the settings below never
			// change Default.
			CoreTypeConverter converter = CoreTypeConverter.Default.Clone();
			converter.SetUtcDates(d.GetBoolOption(EvdeFen.Sql.DbOptions.UseGMTForDates, false));
			converter.SetConvertToGmt(CoreTypeConverter.GetBoolProperty(d, "convertdatetimetogmt", false));
			// Reads the same property as the line above, so one setting drives both directions of
			// GMT conversion.
			converter.SetConvertFromGmt(CoreTypeConverter.GetBoolProperty(d, "convertdatetimetogmt", false));
			string connectionProperty = d.GetConnectionProperty("DateTimeStringFormat");
			if (StringUtil.IsNullOrEmpty(connectionProperty)) {
				connectionProperty = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			}
			converter.SetDateTimeFormat(connectionProperty);
			connectionProperty = d.GetConnectionProperty("DateStringFormat");
			if (StringUtil.IsNullOrEmpty(connectionProperty)) {
				connectionProperty = "yyyy-MM-dd";
			}
			converter.SetDateFormat(connectionProperty);
			connectionProperty = d.GetConnectionProperty("TimeStringFormat");
			if (StringUtil.IsNullOrEmpty(connectionProperty)) {
				connectionProperty = "HH:mm:ss.fff";
			}
			converter.SetTimeFormat(connectionProperty);
			converter.SetDateFormats(new string[0]);
			converter.SetPreferNetDateFormat(d.GetBoolOption(EvdeFen.Sql.DbOptions.PreferNETDateFormat, true));
			converter.SetTimeFormats(new string[0]);
			converter.SetPreferNetTimeFormat(d.GetBoolOption(EvdeFen.Sql.DbOptions.PreferNETTimeFormat, true));
			converter.SetDateMode(DateMode.Connection);
			converter.SetBoolAsBit(CoreTypeConverter.GetBoolProperty(d, "BooleanAsBit", false));
			converter.SetTimestampScale(3);
			converter.SetParseAsTime(d.GetBoolOption(EvdeFen.Sql.DbOptions.UseMIRORELTime, false));
			converter.SetInvariantDecimalString(CoreTypeConverter.GetBoolProperty(d, "invariantdecimalstring", false));
			converter.SetPadDecimalScale(CoreTypeConverter.GetBoolProperty(d, "AppendZeroSuffixToDecimal", true));
			return converter;
		}

		public static CoreTypeConverter CreateForDatabase(IConnectionHost d) {
			CoreTypeConverter converter = CoreTypeConverter.Default.Clone();
			converter.SetUtcDates(d.GetBoolOption(EvdeFen.Sql.DbOptions.UseGMTForDates, false));
			converter.SetUseTimeZoneForTime(d.GetBoolOption(EvdeFen.Sql.DbOptions.UseTimeZoneForTime, true));
			converter.SetConvertFromGmt(CoreTypeConverter.GetBoolProperty(d, "convertdatetimetogmt", false));
			converter.SetConvertToGmt(d.GetBoolOption(EvdeFen.Sql.DbOptions.ReportsGMTTime, true));
			converter.SetDateFormats(CoreTypeConverter.GetPreferredDateFormats(d));
			converter.SetTimeFormats(CoreTypeConverter.GetPreferredTimeFormats(d));
			converter.SetPreferNetDateFormat(d.GetBoolOption(EvdeFen.Sql.DbOptions.PreferNETDateFormat, true));
			converter.SetPreferNetTimeFormat(d.GetBoolOption(EvdeFen.Sql.DbOptions.PreferNETTimeFormat, true));
			converter.SetDateFormat("yyyy-MM-dd");
			converter.SetNullForUnmapped(CoreTypeConverter.GetBoolProperty(d, "replaceinvaliddateswithnull", false));
			converter.SetEmptyStringAsNull(CoreTypeConverter.GetBoolProperty(d, "ReplaceInvalidTypesWithNull", false));
			converter.SetDateMode(DateMode.Database);
			// A scale below 3 truncates milliseconds in ParseDateTime; 3 keeps them as parsed.
			converter.SetTimestampScale(CoreTypeConverter.GetIntProperty(d, "defaulttimestampscale", 3));
			converter.SetEmptyDateValue(StringUtil.II(d.GetConnectionProperty("EmptyDateValue"), null));
			converter.SetParseAsTime(d.GetBoolOption(EvdeFen.Sql.DbOptions.UseMIRORELTime, false));
			converter.SetStrictDates(d.GetBoolOption(EvdeFen.Sql.DbOptions.CheckNumericDateRanges, true));
			converter.SetPadDecimalScale(CoreTypeConverter.GetBoolProperty(d, "AppendZeroSuffixToDecimal", true));
			TimeValue.ParseOptions options = TimeValue.CreateParseOptions();
			// The time parser ignores zone offsets when time-zone handling for time values is off.
			options.IgnoreOffset = !converter.useTimeZoneForTime;
			converter.SetTimeSpanOptions(options);
			return converter;
		}

		private static string[] GetPreferredDateFormats(IConnectionHost c) {
			string[] source = c.GetListOption(EvdeFen.Sql.DbOptions.PreferredDateFormats, new string[0]);
			string text = c.GetConnectionProperty("PreferredDateFormats");
			TextBuffer buffer = new TextBuffer();
			buffer.Append(text == null ? "" : text);
			foreach (string current in source) {
				// The connection property comes first and option entries are appended with ';'
				// separators. An empty result gives null rather than an empty list.
				if (buffer.GetLength() > 0 && buffer.Y(buffer.GetLength() - 1) != ';') {
					buffer.Append(";");
				}
				buffer.Append(current);
			}
			if (buffer.GetLength() == 0) {
				return null;
			}
			return StringUtil.Yd(buffer.ToString(), ";");
		}

		private static string[] GetPreferredTimeFormats(IConnectionHost c) {
			string[] source = c.GetListOption(EvdeFen.Sql.DbOptions.PreferredTimeFormats, new string[0]);
			string text = c.GetConnectionProperty("PreferredTimeFormats");
			TextBuffer buffer = new TextBuffer();
			buffer.Append(text == null ? "" : text);
			foreach (string current in source) {
				if (buffer.GetLength() > 0 && buffer.Y(buffer.GetLength() - 1) != ';') {
					buffer.Append(";");
				}
				buffer.Append(current);
			}
			if (buffer.GetLength() == 0) {
				return null;
			}
			return StringUtil.Yd(buffer.ToString(), ";");
		}
	}
}
