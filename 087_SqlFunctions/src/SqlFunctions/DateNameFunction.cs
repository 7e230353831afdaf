/*
 * Implements a DATENAME-style function that returns one component of a parsed date as text. Invoke
 * checks that there are exactly two arguments and that the date part is non-empty, parses the
 * date, looks up the lowercased part name in a static alias table and switches on the resulting
 * index. Numeric parts come back as decimal text, month and weekday as the text of
 * DateValue.Format patterns, and the time zone offset part throws. The table is filled once by the
 * static constructor.
 */
namespace SqlFunctions {
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;

	/// <summary>
	/// Returns a character string that represents the specified date part of the specified date.
	/// </summary>
	internal class DateNameFunction : FunctionBase, TableLoader {
		/// <summary>
		/// Lowercase alias to case index; besides the usual parts it maps tzoffset and tz to 13 so
		/// that they reach their own error.
		/// </summary>
		private static SynchronizedHashtable datePartIndexes;

		static DateNameFunction() {
			datePartIndexes = new SynchronizedHashtable();
			datePartIndexes.Put("year", (object) 0);
			datePartIndexes.Put("yy", (object) 0);
			datePartIndexes.Put("yyyy", (object) 0);
			datePartIndexes.Put("quarter", (object) 1);
			datePartIndexes.Put("qq", (object) 1);
			datePartIndexes.Put("q", (object) 1);
			datePartIndexes.Put("month", (object) 2);
			datePartIndexes.Put("mm", (object) 2);
			datePartIndexes.Put("m", (object) 2);
			datePartIndexes.Put("dayofyear", (object) 3);
			datePartIndexes.Put("dy", (object) 3);
			datePartIndexes.Put("y", (object) 3);
			datePartIndexes.Put("day", (object) 4);
			datePartIndexes.Put("dd", (object) 4);
			datePartIndexes.Put("d", (object) 4);
			datePartIndexes.Put("week", (object) 5);
			datePartIndexes.Put("wk", (object) 5);
			datePartIndexes.Put("ww", (object) 5);
			datePartIndexes.Put("weekday", (object) 6);
			datePartIndexes.Put("dw", (object) 6);
			datePartIndexes.Put("hour", (object) 7);
			datePartIndexes.Put("hh", (object) 7);
			datePartIndexes.Put("minute", (object) 8);
			datePartIndexes.Put("mi", (object) 8);
			datePartIndexes.Put("n", (object) 8);
			datePartIndexes.Put("second", (object) 9);
			datePartIndexes.Put("ss", (object) 9);
			datePartIndexes.Put("s", (object) 9);
			datePartIndexes.Put("millisecond", (object) 10);
			datePartIndexes.Put("ms", (object) 10);
			datePartIndexes.Put("microsecond", (object) 11);
			datePartIndexes.Put("mcs", (object) 11);
			datePartIndexes.Put("nanosecond", (object) 12);
			datePartIndexes.Put("ns", (object) 12);
			datePartIndexes.Put("tzoffset", (object) 13);
			datePartIndexes.Put("tz", (object) 13);
		}

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='DATENAME(datepart , date)' desc='Returns the character string that represents the specified date part of the "
				+ "specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' "
				+ "desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), and TZoffset (tz).' "
				+ "req='true'/><input name='date' desc='The datetime expression.' req='true'/><output desc='The string that represents the specified date part of the "
				+ "specified date.' /></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The specified date part of the specified date.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length != 2) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Two parameters are required.", System.Array.Empty<object>());
			}
			// Null and empty date parts are rejected here, before the date is parsed, so the
			// ToLower calls below never run on null.
			if ((strParams[0] == null) || (strParams[0].Length <= 0)) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "The date part cannot be null.", System.Array.Empty<object>());
			}
			string strDateTime = strParams[1];
			DateValue dt;
			try {
				dt = DateValue.Parse(strDateTime);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Invalid date-time string.", System.Array.Empty<object>());
			}
			int iDateIndex = -1;
			// A name not in the table leaves the index at -1 and reaches the default case.
			if (datePartIndexes.ContainsKey(strParams[0].ToLower())) {
				iDateIndex = (int) datePartIndexes.GetValue(strParams[0].ToLower());
			}
			switch (iDateIndex) {
				case 0:
					return "" + dt.GetYear();
				case 1:
					// Quarter from month with integer division: months 1 to 3 give 1, month 8
					// gives (7 / 3) + 1 = 3, month 12 gives (11 / 3) + 1 = 4.
					return "" + (((dt.GetMonth() - 1) / 3) + 1);
				case 2:
					// Month is returned as the text of the "MMMM" pattern, not as a number.
					return dt.Format("MMMM");
				case 3:
					return "" + dt.GetDayOfYear();
				case 4:
					return "" + dt.GetDay();
				case 5:
					var cal = new GregorianCalendar();
					// Gregorian calendar, FirstDay rule, Sunday as first day: week 1 is the week
					// containing January 1, and each following Sunday starts a new week, so when
					// January 1 is not a Sunday the first Sunday of the year is already in week 2.
					return "" + cal.GetWeekOfYear(dt.GetDateTime(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
				case 6:
					// Weekday is returned as the text of the "dddd" pattern.
					return dt.Format("dddd");
				case 7:
					return "" + dt.GetHour();
				case 8:
					return "" + dt.GetMinute();
				case 9:
					return "" + dt.GetSecond();
				case 10:
					return "" + dt.GetMillisecond();
				case 11:
					return dt.Format("");
				case 12:
					return dt.Format("");
				case 13:
					throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "TZoffset is not yet supported.", System.Array.Empty<object>());
				default:
					// Raised directly as a LocalizedException, without the function name the other
					// errors here carry.
					throw new LocalizedException(LocalizedMessages.GetMessage("Invalid date-part string.", System.Array.Empty<object>()));
			}
		}
	}
}
