/*
 * Converts string values for columns of data types 5, 6 and 17. Create picks the converter class
 * for the type and adjusts cloned formatters to suit it. Convert parses with Formatter and, for
 * output strings, renders the result again with ValueFormatter. For most targets, empty input
 * returns a default: either null or year 1, January 1, depending on settings and column
 * nullability.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class DateTimeConverter : ValueConverter
	{
		/// <summary>
		/// Year 1, January 1, midnight; it is returned for empty input when MinimumDateTime is on
		/// or the column is not nullable.
		/// </summary>
		private static DateTimeValue minimumDate = new DateTimeValue(1, 1, 1, 0, 0, 0, 0);

		private DateTimeValue defaultValue;

		protected internal bool keepRawTime;

		public static DateTimeConverter Create(IConnectionHost connection, ColumnInfo column)
		{
			if (connection == null)
			{
				throw new ArgumentException("Parameter conn is null");
			}
			CoreTypeConverter formatter = ValueConverter.GetOutputFormatter(connection);
			CoreTypeConverter parser = ValueConverter.GetParser(connection);
			bool flag = connection.GetBoolSetting("MinimumDateTime", false);
			DateTimeConverter converter = null;
			switch (column.GetDataType())
			{
			case 6:
				converter = new DateTimeConverter();
				converter.SetKeepRawStrings(connection.GetBoolOption(DbOptions.UseMIRORELTime, false));
				if (StringUtil.ToBoolean(column.GetExtraInfo("useIndependentTime"), false))
				{
					parser = parser.Clone();
					parser.SetConvertToGmt(false);
				}
				break;
			case 5:
				converter = new DateTimeConverter();
				formatter = formatter.Clone();
				formatter.SetDateTimeFormat("yyyy-MM-dd");
				formatter.SetDateFormat("yyyy-MM-dd");
				break;
			case 17:
				converter = new TimeConverter();
				formatter = formatter.Clone();
				formatter.SetDateTimeFormat("HH:mm:ss.fff");
				formatter.SetTimeFormat("HH:mm:ss.fff");
				// Raw time strings are kept only when TIME appears in the KeepRawStringDataTypes
				// list; TimeConverter reads this flag.
				converter.keepRawTime = ValueConverter.ListContains(connection.GetConnectionProperty("KeepRawStringDataTypes"), "TIME");
				break;
			}
			converter.Initialize(column, formatter, parser);
			// MinimumDateTime takes precedence over nullability; otherwise nullable columns
			// default to null and all other columns to the minimum date.
			if (flag)
			{
				converter.defaultValue = minimumDate;
				return converter;
			}
			if (column != null)
			{
				if (column.GetIsNullable())
				{
					converter.defaultValue = null;
					return converter;
				}
				converter.defaultValue = minimumDate;
			}
			return converter;
		}

		public override object Convert(string value, int targetType, int scale)
		{
			int dataType = base.Column.GetDataType();
			if (targetType == 16)
			{
				// Target 16 renders the result again through ValueFormatter, so the parsed value
				// comes back as a string in the output format.
				object obj = base.Formatter.ConvertTo(value, dataType, scale);
				return base.ValueFormatter.FormatForOutput(obj);
			}
			if (dataType == 6 && targetType == 17 && !StringUtil.IsNullOrEmpty(value))
			{
				DateTimeValue dateTime = (DateTimeValue)base.Formatter.ConvertTo(value, 6, scale);
				int hours = dateTime.GetHour();
				// Ticks are 10,000,000 per second and 10,000 per millisecond. For example,
				// 13:05:02.250 gives 468,000,000,000 + 3,000,000,000 + 20,000,000 + 2,500,000 =
				// 471,022,500,000, plus the formatter's default ticks. Whole days beyond 24 hours
				// move to the day offset.
				DateTimeValue time = new DateTimeValue(hours % 24 * 10000000L * 3600L + dateTime.GetMinute() * 10000000L * 60L + dateTime.GetSecond() * 10000000L + dateTime.GetMillisecond() * 10000L + base.Formatter.GetDefaultTicks(), false);
				time.SetDayOffset(hours / 24);
				time.SetKind(2);
				return time;
			}
			// Reached only for targets other than 16; empty input returns the default chosen in
			// Create.
			if (StringUtil.IsNullOrEmpty(value))
			{
				return defaultValue;
			}
			if (dataType == 5 && targetType == 6)
			{
				return base.Formatter.ConvertTo(value, 5, scale);
			}
			if (dataType == 17 && targetType == 6)
			{
				object obj2 = base.Formatter.ConvertTo(value, 17, scale);
				if (obj2 is DateTimeValue)
				{
					DateTimeValue dateTimeValue = (DateTimeValue)obj2;
					// Time values become date-times on 1900-01-01 that keep the clock fields.
					return new DateTimeValue(1900, 1, 1, dateTimeValue.GetHour(), dateTimeValue.GetMinute(), dateTimeValue.GetSecond(), dateTimeValue.GetMillisecond());
				}
				if (obj2 is TimeValue)
				{
					TimeValue timeValue = (TimeValue)obj2;
					return new DateTimeValue(1900, 1, 1, timeValue.GetHours(), timeValue.GetMinutes(), timeValue.GetSeconds(), timeValue.GetMilliseconds());
				}
				return obj2;
			}
			if (dataType == 17 && targetType == 5)
			{
				throw ErrorFactory.Create("ParseException", "The conversion from time to DATE is unsupported.", new object[0]);
			}
			return base.Formatter.ConvertTo(value, targetType, scale);
		}
	}
}
