/*
 * Implements a DATEDIFF-style function. Invoke requires exactly three arguments, parses the second
 * and third as the start and end dates, and resolves the lowercased date-part name through a
 * static alias table to an index. Only day, hour, minute, second and millisecond produce a value,
 * by calling DifferenceIn on the end date with the start date and a unit code; every other known
 * part, and any unknown name, throws. The alias table is built once by the static constructor and
 * only read by Invoke.
 */
namespace SqlFunctions {
	using System;
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.
	/// </summary>
	internal class DateDiffFunction : FunctionBase, TableLoader {
		/// <summary>
		/// Lowercase alias-to-index table, holding boxed ints that Invoke unboxes with an int cast.
		/// </summary>
		private static SynchronizedHashtable datePartIndexes;

		/// <summary>
		/// Entries for parts that Invoke rejects are still needed, so that those names reach their
		/// own "not yet supported" message instead of the generic invalid date part error.
		/// </summary>
		static DateDiffFunction() {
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
			return "<mirorel:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified "
				+ "time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string "
				+ "/><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date "
				+ "and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond "
				+ "(ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' "
				+ "desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The difference between two dates.</returns>
		public override string Invoke(string[] strParams) {
			// Arguments are date part, start date and end date, in that order.
			if (strParams.Length != 3) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You must set three parameters.", System.Array.Empty<object>());
			}
			DateValue dtDate1;
			try {
				// The start date is parsed before the end date, so when both are invalid the error
				// names the start value.
				dtDate1 = DateValue.Parse(strParams[1]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "The value is not a valid datetime. Provided [{0}].", new string[] { strParams[1] });
			}
			DateValue dtDate2;
			try {
				dtDate2 = DateValue.Parse(strParams[2]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "The value is not a valid datetime. Provided [{0}].", new string[] { strParams[2] });
			}
			// A null date part becomes the empty string and falls to the default case. The lookup
			// comes after both parses, so date errors are reported before date part errors.
			string sDatePart = ((strParams[0] == null) ? "" : strParams[0].ToLower());
			int iIndex = -1;
			if (datePartIndexes.ContainsKey(sDatePart)) {
				iIndex = (int) datePartIndexes.GetValue(sDatePart);
			}
			switch (iIndex) {
				case 0:
					throw LocalizedMessages.CreateException("datediff", "Year is not yet supported.", System.Array.Empty<object>());
				case 1:
					throw LocalizedMessages.CreateException("datediff", "Quarter is not yet supported.", System.Array.Empty<object>());
				case 2:
					throw LocalizedMessages.CreateException("datediff", "Month is not yet supported.", System.Array.Empty<object>());
				case 3:
					throw LocalizedMessages.CreateException("datediff", "Dayofyear is not yet supported.", System.Array.Empty<object>());
				case 4:
					// The second argument to DifferenceIn is a unit code separate from the table
					// index: day 0, hour 1, minute 2, second 3, millisecond 4. For example "hh"
					// maps to index 7 and calls DifferenceIn with code 1. The call is made on the
					// end date with the start date as its argument, and its result is turned into
					// text by string concatenation.
					return "" + dtDate2.DifferenceIn(dtDate1, 0);
				case 5:
					throw LocalizedMessages.CreateException("datediff", "Week is not yet supported.", System.Array.Empty<object>());
				case 6:
					throw LocalizedMessages.CreateException("datediff", "Weekday is not yet supported.", System.Array.Empty<object>());
				case 7:
					return "" + dtDate2.DifferenceIn(dtDate1, 1);
				case 8:
					return "" + dtDate2.DifferenceIn(dtDate1, 2);
				case 9:
					return "" + dtDate2.DifferenceIn(dtDate1, 3);
				case 10:
					return "" + dtDate2.DifferenceIn(dtDate1, 4);
				case 11:
					throw LocalizedMessages.CreateException("datediff", "Microsecond is not yet supported.", System.Array.Empty<object>());
				case 12:
					throw LocalizedMessages.CreateException("datediff", "Nanosecond is not yet supported.", System.Array.Empty<object>());
				default:
					// Names missing from the table, including the empty string from a null date
					// part, end here.
					throw LocalizedMessages.CreateException("DataException", "Invalid date part string [{0}].", new string[] { sDatePart });
			}
		}
	}
}
