/*
 * Implements a DATEADD-style function over string arguments. Invoke checks the argument count,
 * parses the number and then the date, maps the lowercased date-part name through the static alias
 * table to an index, and switches on that index to call the matching DateValue add method on the
 * parsed date. The result is then produced from that same DateValue, either by its ToString or by
 * Format with the optional fourth argument as the pattern. The alias table is filled once by the
 * static constructor and only read by Invoke afterwards.
 */
namespace SqlFunctions {
	using System;
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Returns a new datetime value that results from adding a signed integer to a datepart of the specified date.
	/// </summary>
	internal class DateAddFunction : FunctionBase, TableLoader {
		/// <summary>
		/// Maps lowercase date-part names and aliases to the case index used by Invoke's switch.
		/// Values are boxed ints that Invoke unboxes with an int cast, so any new entry must also
		/// store an int.
		/// </summary>
		private static SynchronizedHashtable datePartIndexes;

		/// <summary>
		/// Keys must stay lowercase, because Invoke lowercases the caller's date part before the
		/// lookup; a key such as "Year" could never match.
		/// </summary>
		static DateAddFunction() {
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
		}

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding "
				+ "the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string "
				+ "/><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year "
				+ "(yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute "
				+ "(mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true"
				+ "/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The "
				+ "optional output date format.' /><output desc='The new date.' xs:type='date'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>A new datetime value that results from adding a signed integer to a datepart of the specified date.</returns>
		public override string Invoke(string[] strParams) {
			// Three or four arguments are accepted: date part, number, date, and an optional
			// output format.
			if (strParams.Length < 3) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You must set one parameter.", System.Array.Empty<object>());
			}
			if (strParams.Length > 4) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You must set one parameter.", System.Array.Empty<object>());
			}
			int iDiff = 0;
			try {
				// Int32.Parse accepts surrounding white space and a sign, so " -2 " gives -2,
				// while "2.5", an empty string or null all end in the exception below.
				iDiff = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You must provide an integer. Provided [{0}].", new string[] { strParams[1] });
			}
			DateValue dt;
			try {
				dt = DateValue.Parse(strParams[2]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "The value is not a valid datetime. Provided [{0}].", new string[] { strParams[2] });
			}
			string sOutFormat = null;
			if (strParams.Length > 3) {
				sOutFormat = strParams[3];
			}
			// A null date part becomes the empty string, which has no entry, so it reaches the
			// default case and throws the invalid date part error. The lookup runs after both
			// parses, so a bad number or date is reported before a bad date part.
			string sDatePart = ((strParams[0] == null) ? "" : strParams[0].ToLower());
			int iIndex = -1;
			if (datePartIndexes.ContainsKey(sDatePart)) {
				iIndex = (int) datePartIndexes.GetValue(sDatePart);
			}
			switch (iIndex) {
				case 0:
					dt.AddYears(iDiff);
					break;
				case 1:
					// A quarter is three months: "q" with 2 adds 6 months, and with -1 subtracts
					// 3.
					dt.AddMonths((iDiff * 3));
					break;
				case 2:
					dt.AddMonths(iDiff);
					break;
				// Day of year and day both add whole days, so "dy" and "dd" give the same result
				// for the same number.
				case 3:
				case 4:
					dt.AddDays(iDiff);
					break;
				case 5:
					// A week is seven days: "wk" with 3 adds 21 days.
					dt.AddDays((7 * iDiff));
					break;
				case 6:
					dt.AddDays(iDiff);
					break;
				case 7:
					dt.AddHours(iDiff);
					break;
				case 8:
					dt.AddMinutes(iDiff);
					break;
				case 9:
					dt.AddSeconds(iDiff);
					break;
				case 10:
					dt.AddMilliseconds(iDiff);
					break;
				// Microsecond and nanosecond are recognised names, which reach these cases and
				// throw instead of the generic invalid date part error.
				case 11:
					throw LocalizedMessages.CreateException("dateadd", "Microsecond is not yet supported.", System.Array.Empty<object>());
				case 12:
					throw LocalizedMessages.CreateException("dateadd", "Nanosecond is not yet supported.", System.Array.Empty<object>());
				default:
					throw LocalizedMessages.CreateException("dateadd", "Invalid date part string [{0}].", new string[] { sDatePart });
			}
			// The returned text is produced from dt after the switch has run. A fourth argument
			// that is null leaves sOutFormat null, so it is handled like an absent format and
			// ToString is used.
			if (sOutFormat == null) {
				return dt.ToString();
			}
			return dt.Format(sOutFormat);
		}
	}
}
