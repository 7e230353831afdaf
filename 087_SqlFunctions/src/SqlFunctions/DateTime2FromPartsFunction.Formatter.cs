/*
 * Implements a DATETIME2FROMPARTS-style function. Invoke parses eight integer arguments, builds a
 * DateValue from the first six, formats it with the "yyyy-MM-dd HH:mm:ss" pattern, and appends the
 * fraction as digits sized to the given precision. The parses run in argument order, so the first
 * non-integer argument is the one reported. Only integer syntax is checked here; component ranges
 * are not tested before the DateValue constructor is called.
 */
namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the specified datetime value for the specified year, month, and day.
	/// </summary>
	internal class DateTime2FromPartsFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, "
				+ "integer_fractions, integer_precision)' desc='Returns the datetime value for the specified year, month, and day.'><ns "
				+ "prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression "
				+ "specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' "
				+ "desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the "
				+ "hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' "
				+ "desc='The integer expression specifying the seconds.' req=true/><input name='fractions' desc='The integer expression specifying "
				+ "the fractions of the second.' req=true/><input name='precision' desc='The integer expression specifying the precision "
				+ "of the fraction.' req=true/><output desc='The datetime value for the specified date and time and with the specified precision.' "
				+ "xs:type='datetime'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The datetime value for the specified year, month, and day.</returns>
		public override string Invoke(string[] strParams) {
			// Arguments: year, month, day, hour, minute, seconds, fraction, precision.
			if (strParams.Length != 8) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Eight parameters are required.", System.Array.Empty<object>());
			}
			int year;
			try {
				year = Int32.Parse(strParams[0]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Year is not a valid value.", System.Array.Empty<object>());
			}
			int month;
			try {
				month = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Month is not a valid value.", System.Array.Empty<object>());
			}
			int day;
			try {
				day = Int32.Parse(strParams[2]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Day is not a valid value.", System.Array.Empty<object>());
			}
			int hour;
			try {
				hour = Int32.Parse(strParams[3]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Hour is not a valid value.", System.Array.Empty<object>());
			}
			int minute;
			try {
				minute = Int32.Parse(strParams[4]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Minutes is not a valid value.", System.Array.Empty<object>());
			}
			int seconds;
			try {
				seconds = Int32.Parse(strParams[5]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Seconds is not a valid value.", System.Array.Empty<object>());
			}
			int fraction;
			try {
				fraction = Int32.Parse(strParams[6]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Fraction is not valid.", System.Array.Empty<object>());
			}
			int precision;
			try {
				precision = Int32.Parse(strParams[7]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Precision parameter is not valid.", System.Array.Empty<object>());
			}
			// Fraction and precision play no part in the DateValue; they only shape the text
			// appended after it.
			string sOutput = new DateValue(year, month, day, hour, minute, seconds).Format("yyyy-MM-dd HH:mm:ss");
			string sFrac = "" + fraction;
			// The fraction's decimal digits are padded with zeros on the right, or cut from the
			// right, to exactly precision digits: fraction 5 with precision 3 gives "500",
			// appended as ".500", and fraction 12345 with precision 2 gives "12".
			if (precision > sFrac.Length) {
				for (var i = (precision - sFrac.Length); i > 0; i--) {
					sFrac = sFrac + "0";
				}
			}
			else if (precision <= 0) {
				// A precision of zero or less drops the fraction, so no decimal point is written.
				sFrac = "";
			}
			else {
				// When precision equals the digit count the substring is the whole string, so
				// fraction 75 with precision 2 stays "75".
				sFrac = sFrac.Substring(0, precision);
			}
			// sFrac always holds at least one digit before the branches, so it is empty here only
			// when precision was zero or less.
			if (sFrac.Length > 0) {
				sOutput = ((sOutput + ".") + sFrac);
			}
			return sOutput;
		}
	}
}
