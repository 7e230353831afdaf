/*
 * Create chooses a converter from the column's type code: a DateTimeConverter for 5 or 6, and a
 * TimeConverter for 17. For 5 and 17 the writer is replaced by writer.r() before formats are set,
 * and for 6 the reader may be replaced by reader.r(). The value returned for empty input is the
 * shared MinimumValue (year 1, January 1, all time parts zero) when the session's MinimumDateTime
 * option is on or the column is not nullable, and null otherwise. ReadValue parses with Reader and
 * reshapes the result between the column's type code and the one requested.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class DateTimeConverter : ValueConverter2 {
		private DateParser emptyValue;

		protected internal Boolean KeepRawStrings;

		private static DateParser MinimumValue;

		public static DateTimeConverter Create(IDataSession session, ColumnInfo column) {
			if (session == null) {
				throw new ArgumentException("Parameter conn is null");
			}
			else {
				SessionSettings writer = ValueConverter2.GetWriter(session);
				SessionSettings reader = ValueConverter2.GetReader(session);
				Boolean useMinimum = session.GetBoolOption("MinimumDateTime", false);
				DateTimeConverter converter = null;
				Int32 num = column.GetDataType();
				if (num == 5) {
					converter = new DateTimeConverter();
					writer = writer.r();
					writer.hk("yyyy-MM-dd");
					writer.hr("yyyy-MM-dd");
				}
				else if (num == 6) {
					converter = new DateTimeConverter();
					converter.SetUseMirorelTime(session.GetDbOptionFlag(DbOptions.UseMIRORELTime, false));
					if (StringUtil2.kd(column.GetExtraInfo("useIndependentTime"), false)) {
						reader = reader.r();
						reader.o(false);
					}
				}
				else if (num == 17) {
					converter = new TimeConverter();
					writer = writer.r();
					writer.hk("HH:mm:ss.fff");
					writer.hZ("HH:mm:ss.fff");
					converter.KeepRawStrings = ValueConverter2.ContainsKeyword(session.GetConnectionProperty("KeepRawStringDataTypes"), "TIME");
				}
				converter.Initialize(column, writer, reader);
				if (useMinimum) {
					converter.emptyValue = DateTimeConverter.MinimumValue;
				}
				else if (column != null) {
					converter.emptyValue = (column.GetIsNullable() ? null : DateTimeConverter.MinimumValue);
				}
				return converter;
			}
		}

		public override Object ReadValue(String value, Int32 targetType, Int32 scale) {
			Int32 num = Column.GetDataType();
			// Target 16 parses with the column's own type code and passes the result to Writer.Dy.
			if (targetType == 16) {
				Object obj = Reader.x(value, num, scale);
				return Writer.Dy(obj);
			}
			if (num == 6 && targetType == 17) {
				DateParser dateTime = (DateParser)Reader.x(value, 6, scale);
				Int32 hours = dateTime.EG();
				// Builds 100 ns ticks from the parsed parts: 10,000,000 per second and 10,000 per
				// unit of Eq(), plus Reader.P(). Whole days of hours go to time.r. With hours 27,
				// 3 × 36,000,000,000 ticks go in and 27 / 24 = 1 goes to r.
				DateParser time = new DateParser((Int64)(hours % 24) * 10000000L * 3600L + (Int64)dateTime.Et() * 10000000L * 60L + (Int64)dateTime.EI() * 10000000L + (Int64)dateTime.Eq() * 10000L + Reader.P(), false);
				time.r(hours / 24);
				time.LS(2);
				return time;
			}
			// Empty input gets emptyValue only here, after the two branches above, so those two
			// still parse empty strings.
			if (StringUtil2.Tk(value)) {
				return emptyValue;
			}
			if (num == 5 && targetType == 6) {
				return Reader.x(value, 5, scale);
			}
			if (num == 17 && targetType == 5) {
				throw ErrorFactory.Y("ParseException", "The conversion from time to DATE is unsupported.", Array.Empty<Object>());
			}
			if (num != 17 || targetType != 6) {
				return Reader.x(value, targetType, scale);
			}
			// The parsed time, whether DateParser or TimeValue, is placed on 1900-01-01 with the
			// same hour, minute, second and millisecond parts. Any other result is returned as it
			// is.
			Object obj1 = Reader.x(value, 17, scale);
			if (obj1 is DateParser) {
				DateParser parsed = (DateParser)obj1;
				return new DateParser(1900, 1, 1, parsed.EG(), parsed.Et(), parsed.EI(), parsed.Eq());
			}
			if (obj1 is TimeValue) {
				TimeValue timeValue = (TimeValue)obj1;
				return new DateParser(1900, 1, 1, timeValue.GetHours(), timeValue.GetMinutes(), timeValue.GetSeconds(), timeValue.GetMilliseconds());
			}
			return obj1;
		}

		static DateTimeConverter() {
			DateTimeConverter.MinimumValue = new DateParser(1, 1, 1, 0, 0, 0, 0);
		}
	}
}
